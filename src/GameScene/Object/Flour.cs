/*
 * A gimmick that reacts only once to any damage. If a bowl piece is on the board, it flies to the
 * bowl; when animation event 99 fires, it damages that bowl and is destroyed. Otherwise it is
 * destroyed, unless Container.CheckTarget returns true.
 */
using UnityEngine;
using GameScene.Utility;

using GameScene.Manager;

namespace GameScene.Object
{
	public class Flour : Gimmick
	{
		Piece tree = null;

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
		}

		public override void SkillDelete ()
		{
			DamageProcess ();
		}

		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess ();
		}

		public override void PowerDamage (GameScene.Manager.PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}

		public override void Damage (int matchX, int matchY)
		{
			DamageProcess ();
		}

		private void DamageProcess()
		{
			if (dead) {
				return;
			}
			dead = true;
			PlaySound (1, 0);
			if (CheckTree ())
				return;
			if (Container.CheckTarget (true, 0, false, false)) {
				return;
			}
			Container.ScaleAndDestroy (false, false);
		}

		private bool CheckTree()
		{
			// Takes the first bowl found while scanning PieceMap entries 0 to 80, and removes this
			// piece from the list before easing it there over one second.
			for (int id = 0; id < 81; id++) {
				Piece target = PieceManager.PieceMap [id];
				if (target) {
					if (target.state == PieceManager.PieceState.bowl) {
						PlaySound (0, 1);
						tree = target;
						Container.RemoveFromList ();
						Util.MoveToEase (Container, target.Position, 1f, -2f);
						return true;
					}
				}
			}
			return false;
		}

		public override void AnimCallFunc (int i)
		{
			if (i == 99) {
				if(tree)
				{
					tree.GimmickDamage (Container);
				}
				Container.ScaleAndDestroy (false, false);
			}
		}
	}
}
