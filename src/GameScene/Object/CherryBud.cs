/*
 * A bud that, when hit, switches to Acquisition 1 and sends a gimmick hit to every piece of state
 * Tg[0]. It then ignores hits until EndOfTurn has counted five turns. At that point it returns to
 * Acquisition 0 and can be hit again.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;

public class CherryBud : Gimmick {
	public CherryBud(){
	}
	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
	}

	public override void SkillDamage(){
		Damage ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		Damage ();
	}

	public override void GimmickDamage(Piece gim = null){
		Damage ();
	}

	public override void Damage(int matchX,int matchY){
		Damage ();
	}

	public override void EndOfTurn(){
		if (Acquisition == 1) {
			//花になっている蕾
			sozai [0]++;
			if (sozai [0] >= 5) {
				//開花する
				PlaySound (1, 1);
				sozai [0] = 0;
				Acquisition = 0;
				// Acquisition doubles as the sprite index, 0 or 1.
				Render.sprite = mySprites [Acquisition];
			}
		}
	}

	private void Damage(){
		//spriteを変更
		if (Acquisition == 1) {
			return;
		}
		Acquisition = 1;
		// sozai[0] restarts so that each hit gets the full five turns.
		sozai [0] = 0;
		PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
		PlaySound (0, 0);
		Render.sprite = mySprites [Acquisition];
		//花びらをランダムで設置する。きれいに敷き詰めるように指定
		List<Piece> p = PieceManager.GetRandomPiece ((PieceManager.PieceState)Tg [0], 81,false,6);
		for (int i = 0; i < p.Count; i++) {
			if (p [i]) {
				p [i].GimmickDamage (Container);
			}
		}
	}
}
}
