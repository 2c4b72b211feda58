/*
 * Runs a snow gimmick with hit points whose sprite is mySprites[Hp - 1]; each hit costs one point
 * and replays the CloudAppear animation. At zero Hp it flies to the first snow_cannon on the
 * board. The animation event 99 on arrival then feeds the cannon and removes the snow; if no
 * cannon exists, the snow is removed at once. While left at 1 Hp it counts turns in sozai[0], and
 * at three it freezes a nearby normal piece and turns itself into piece data 81.
 */
using UnityEngine;

using GameScene.Manager;
using GameScene.Utility;
namespace GameScene.Object{
	public class Snow : Gimmick{
		Piece cannon;
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
		}

		public override void SaveDataFukki ()
		{
			AnimCallBack ();
		}
		public override void SkillDelete ()
		{
			Hp = 0;
			DeleteSnow ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			getDamage ();
		}
		public override void Damage (int x, int y)
		{
			getDamage ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			getDamage ();
		}
		public void getDamage(){
			Hp -= 1;
			if (Hp == 1) {
				Container.CheckTarget (false, Id, true, false);
			}
			PieceManager.action.InstantiateParticle (Position, 15, -5f);
			PlaySound (0, 0);
			if(Hp <= 0){
				if (dead) {
					dead = true;
				}
				JudgeCannon ();
			}else{
				Animator.SetTrigger ("CloudAppear");
			}
		}
		public override void EndOfTurn ()
		{
			if (Hp == 1) {
				sozai [0]++;
			}
			// For example, staying at Hp 1 for three EndOfTurn calls takes sozai[0] from 0 to 3,
			// and the third call freezes and converts.
			if (sozai [0] >= 3) {
				Piece gim = PieceManager.GetNearPiece (Position, PieceManager.PieceState.normal, true);
				if (gim) {
					gim.ChangeState (PieceManager.PieceState.frozen_piece, 1);
				}
				Container.ChooseClass (Container.Position, PieceDataManager.GetPieceData (81), false, false);
			}
		}
		public override void AnimCallFunc (int i)
		{
			if (i == 99) {
				if(cannon){
					cannon.GimmickDamage (Container);
				}
				DeleteSnow ();
			}
		}
		public override void AnimCallBack ()
		{
			if (Hp <= 0) {
				return;
			}
			Render.sprite = mySprites [Hp - 1];
		}
		void DeleteSnow(){
			Container.ScaleAndDestroy (false, false, .3f);
		}
		void JudgeCannon(){
			// Scans the 81 cells in index order, so the lowest-index cannon is chosen.
			for (int i = 0; i < 81; i++) {
				Piece gim = PieceManager.PieceMap [i];
				if (gim && gim.State == PieceManager.PieceState.snow_cannon) {
					cannon = gim;
					PieceManager.action.InstantiateParticle (gim.Position, 85, -5f);
					Util.MoveTo (Container, gim.Position, 1f, -2f);
					return;
				}
			}
			DeleteSnow ();
		}
	}
}
