/*
 * A piece with Hp that loses one per hit. At zero it runs the ChampagneDelete coroutine once,
 * which strikes the column from its row upward plus five cells beside and below it, then destroys
 * itself. Skill damage and skill action set Hp to 1 so they always finish it, and skill delete
 * sets Hp to 0.
 */
namespace GameScene.Object{
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;

public class Champagne : Gimmick {
	private const int SE_CHAMPAGNE_DAMAGE = 0;
	private const int SE_CHAMPAGNE_DEL = 1;

	public Champagne(){
	}
	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		bossChild.Init (null,false);
		Render.sprite = mySprites [1];
	}

	public override void SaveDataFukki(){
		if (Hp <= 0) {
		}
	}

	public override void GimmickDamage(Piece gim = null){
		DamageProcess ();
	}

	public override void Damage(int matchX, int matchY){
		DamageProcess ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		DamageProcess ();
	}

	public override void SkillDamage(){
		Hp = 1;
		DamageProcess ();
	}

	public override void SkillDamage(int num){
		// Together with DamageProcess's own decrement, the total loss is num.
		Hp -= num - 1;
		DamageProcess ();
	}

	public override void SkillAction(){
		Hp = 1;
		DamageProcess ();
	}

	public override void SkillDelete(){
		//完全削除
		Hp = 0;
		DamageProcess ();
	}

	private void DamageProcess(){
		Hp -= 1;
		PieceManager.action.InstantiateParticle (Position,249,-5,null);
		if (Hp <= 0) {
			if (dead) {
				return;
			}
			dead = true;
			// The dead flag keeps the coroutine from starting twice.
			Container.runCortian (ChampagneDelete);
		} else {
			//spriteを変更
			bossChild.Damage (Hp,true);
			PlaySound (0, SE_CHAMPAGNE_DAMAGE);
		}
	}

	private IEnumerator ChampagneDelete(){
		//パーティクル
		PieceManager.action.InstantiateParticle (Position,250,-5,null);
		//spriteを変更
		Render.sprite = mySprites [0];
		PlaySound (1, SE_CHAMPAGNE_DEL);
		yield return new WaitForSeconds (0.15f);
		//十字削除
		Vector3 po = Position;
		int posY = (int)po.y;
		int posX = (int)Position.x;
		// Strikes y from posY up to Grid.Height - 1; for example, posY 3 and a height of 9 give
		// rows 3 to 8.
		for (int i = 0; i < Grid.Height - posY; i++) {
			PieceManager.strikeBlock (posX,posY + i,Container);
		}
		// Then left and right at posY, and the three cells at posY - 1; its own cell was already
		// struck by the loop.
		PieceManager.strikeBlock (posX - 1, posY,Container);
		PieceManager.strikeBlock (posX + 1, posY,Container);
		PieceManager.strikeBlock (posX, posY - 1,Container);
		PieceManager.strikeBlock (posX - 1, posY - 1,Container);
		PieceManager.strikeBlock (posX + 1, posY - 1,Container);
		//消滅
		Container.ScaleAndDestroy (false,false,0.3f);
	}
		
}
}
