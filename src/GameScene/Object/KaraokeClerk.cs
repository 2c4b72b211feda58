/*
 * A gimmick that, at each end of turn, has a 15 in 100 chance to switch to its alternate form
 * (Acquisition 1, with a new sprite and State kara_tenin). Only in that form does power damage
 * remove it. Both the switch and the removal report a sing_seki gimmick damage.
 */
using UnityEngine;
using System;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class KaraokeClerk : Gimmick {
		public KaraokeClerk () : base (){}
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
		}
		// アクセスエリア
		public override void Damage(int x,int y){
			PlaySound (0, 0);
		}
		public override void GimmickDamage(Piece gim = null){
		}
		public override void PowerDamage (PieceManager.PieceState powerState) {
			if (Acquisition == 1) {
				Damage ();
			}
		}
		private void Damage () {
			PieceManager.action.GimmickDamage (PieceManager.PieceState.sing_seki,Container,1, 0);
			State = PieceManager.PieceState.hotel_finish;
			PieceManager.action.InstantiateParticle (Position,Pa[0], -5f);
			PlaySound (2, 2);
			Container.ScaleAndDestroy (false,false);
		}
		public override void EndOfTurn(){
			if (Acquisition == 1) {
				return;
			}
			int randomN = UnityEngine.Random.Range (0,100);
			// Range(0,100) gives 0 to 99, so the values 0 to 14 pass. Once Acquisition is 1, no
			// more rolls happen.
			if (randomN <= 14) {
				PlaySound (1, 1);
				PieceManager.action.InstantiateParticle (Position,Pa[1], -5f);
				Acquisition = 1;
				Render.sprite = mySprites[Acquisition];
				PieceManager.action.GimmickDamage (PieceManager.PieceState.sing_seki,Container,1, 0);
				State = PieceManager.PieceState.kara_tenin;
			}
		}

	}
}
