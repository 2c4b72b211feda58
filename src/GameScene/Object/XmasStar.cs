/*
 * Star ornament that works like XmasBall but stays inert until armed, and hits before then only
 * play a sound. Once armed, the next hit sends it to an xmass_tree piece, which is damaged on
 * AnimCallFunc(99) before the star is destroyed.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using GameScene.Utility;

	public class XmasStar : Gimmick {

		bool active;
		Piece tree;
		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
		}
		override public void SkillDelete() {
			DamageProcess();
		}
		override public void GimmickDamage(Piece gim = null) {
			// Arming sticks, because later calls from other pieces cannot clear it. A tree's call
			// arms the star but never destroys it.
			active |= gim.State == PieceManager.PieceState.xmass_tree;
		}
		override public void PowerDamage(PieceManager.PieceState powerState) {
			DamageProcess();
		}
		override public void Damage(int matchX, int matchY) {
			DamageProcess();
		}

		private void DamageProcess() {
			if (!active) {
				PlaySound(1, 4);
				return;
			}
			if (dead) { return; }
			dead = true;
			PlaySound(1, 3);
			if (CheckTree()) { return; }
			if (Container.CheckTarget()) { return; }
			Container.ScaleAndDestroy();
		}
		private bool CheckTree() {
			var target = PieceManager.GetRandomPiece(PieceManager.PieceState.xmass_tree, 1);
			if (target.Count > 0) {
				PlaySound(0, 1);
				tree = target[0];
				Util.MoveTo(Container, target[0].Position, 1, -2);
				return true;
			}
			return false;
		}
		public override void AnimCallFunc(int i) {
			if (i == 99) {
				if (tree) {
					PlaySound(1, 2);
					tree.GimmickDamage(Container);
				}
				Container.ScaleAndDestroy();
			}
		}
	}
}
