/*
 * Ornament that breaks on its first hit of any kind. If a piece in the xmass_tree state exists, it
 * moves to a random one; when AnimCallFunc later receives 99, it damages that tree and destroys
 * itself. With no tree, it falls back to the container's target check or destroys itself.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using GameScene.Utility;

	public class XmasBall : Gimmick {

		Piece tree;
		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
		}

		override public void SkillDelete() {
			DamageProcess();
		}
		override public void GimmickDamage(Piece gim = null) {
			DamageProcess();
		}
		override public void PowerDamage(PieceManager.PieceState powerState) {
			DamageProcess();
		}
		override public void Damage(int matchX, int matchY) {
			DamageProcess();
		}

		private void DamageProcess() {
			// Once dead is set, any later hit during the move does nothing.
			if (dead) { return; }
			dead = true;
			PlaySound(1, 0);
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
