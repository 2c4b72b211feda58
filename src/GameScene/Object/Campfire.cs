/*
 * Places three companion pieces, kept in vally, in nearby cells when it is created and when it is
 * restored, and styles them by sozai[1]. The cells are one step along y, one step back in x, and
 * the diagonal between them. A bomb power hit or skill damage switches it once into the sozai[1]
 * == 4 state, which changes every sprite and passes this piece to each companion's GimmickDamage.
 * Match damage, gimmick damage and the turn hooks do nothing.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class Campfire : Gimmick {
	Piece[] vally = new Piece[3];
	public Campfire(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		CreateParts ();
	}

	public override void EndSetFukki(){
		CreateParts ();
	}

	private void CreateParts(){
		Piece pc;
		int _x;
		// Cells are indexed x * Witdh + y. A piece at y 8 or x 0 returns early, which leaves later
		// vally slots null and skips SetSprite.
		if ((int)LastPos.y < 8) {
			_x = ((int)LastPos.x ) * Witdh + (int)LastPos.y + 1;
			pc = PieceManager.PieceMap [_x];
			vally[0] = PieceManager.RegenGim ((PieceManager.SummonType)(Tg [0]),_x);
		} else {
			return;
		}
		if ((int)LastPos.x > 0) {
			_x = ((int)LastPos.x - 1) * Witdh + (int)LastPos.y;
			pc = PieceManager.PieceMap [_x];
			vally[1] = PieceManager.RegenGim ((PieceManager.SummonType)(Tg [0]),_x);
		} else {
			return;
		}
		_x = ((int)LastPos.x - 1) * Witdh + (int)LastPos.y + 1;
		pc = PieceManager.PieceMap [_x];
		vally[2] = PieceManager.RegenGim ((PieceManager.SummonType)(Tg [0]),_x);
		SetSprite ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		if (powerState == PieceManager.PieceState.bomb) {
			Damage ();
		}
	}

	public override void SkillDamage(){
		Damage ();
	}

	public override void SkillDamage(int num){
		// Damage leaves Hp alone, so this lowers Hp by num - 1.
		Hp = Hp - num + 1;
		Damage ();
	}
		

	public override void GimmickDamage(Piece gim = null){
	}

	public override void Damage(int matchX,int matchY){
	}

	public override void BeginOfTurn(){
	}

	public override void EndOfTurn(){
	}

	private void Damage(){
		if (sozai [1] == 4) {
			///既にアトランダムです
			return;
		}
		sozai [1] = 4;
		Render.sprite = mySprites [4];
		for (int i = 0; i < vally.Length; i++) {
			if (vally [i] != null) {
				// The sprite index is i + 1 + sozai[1]: 1, 2 and 3 in the base state, and 5, 6 and
				// 7 once sozai[1] is 4.
				vally [i].render.sprite = mySprites [i + 1 + sozai[1]];
				vally [i].GimmickDamage (Container);
			}
			//SEを流す
			PlaySound(0,0);
			PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
			Container.CheckTarget (false,Id,true, false);
		}
	}

	private void SetSprite(){
		Render.sprite = mySprites [0];
		//既にアトランダムならばアトランダムスプライトを先にセット
		if (sozai [1] == 4) {
			Render.sprite = mySprites [4];
		}
		for (int i = 0; i < vally.Length; i++) {
			vally [i].render.sprite = mySprites [i + 1 + sozai[1]];
			vally [i].GimmickDamage (Container);
		}
	}
}
}
