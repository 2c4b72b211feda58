/*
 * A card with Hp that loses one per hit of any kind. With Acquisition 0 it first turns itself into
 * a random card picked from Tg; otherwise it shows the sprite at index Container.limit.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class CasinoCard : Gimmick {

	public CasinoCard(){
	}
	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		if (Acquisition == 0) {
			RandomSelect ();
		} else {
			Render.sprite = mySprites[Container.limit];
		}
	}

	private void RandomSelect(){
		int i = 0;
		while (true) {
			// The loop only ends on a nonzero Tg entry, so Tg needs at least one.
			i = Random.Range (0, Tg.Length);
			if (Tg [i] != 0) {
				break;
			}
		}
		Container.ChooseClass (Position, PieceDataManager.GetPieceData (Tg [i]), false, false);
	}

	public override void FinishMove(){
		Container.ResetScale (true);
	}

	public override void SkillDelete(){
		// Hp 0 becomes -1 in getDamage, so a skill delete always removes the card.
		Hp = 0;
		getDamage ();
	}

	public override void SkillDamage(){
		getDamage ();
	}

	public override void SkillDamage(int num){
		// Together with getDamage's own decrement, the total loss is num.
		Hp -= (num - 1);
		getDamage ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		getDamage ();
	}

	public override void Damage(int matchX, int matchY){
		getDamage ();
	}

	public override void GimmickDamage(Piece gim = null){
		getDamage ();
	}

	public void getDamage(){
		Hp -= 1;
		PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
		if (Hp <= 0) {
			PlaySound (1, 1);
			// If CheckTarget on Tg[0] returns false, CheckTargetDie removes the card.
			if (!Container.CheckTarget (true,Tg[0], true, false)) {
				Container.CheckTargetDie (true,0,1);
			}
		} else {
			if (Hp <= 0) {
				return;
			}
			// The sprite tracks the remaining Hp; for example, going from Hp 3 to 2 selects
			// mySprites[1].
			Render.sprite = mySprites [Hp - 1];
			PlaySound (0, 0);
		}
	}
}
}
