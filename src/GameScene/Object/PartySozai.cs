/*
 * An ingredient that flies to a matching target piece once its HP runs out. DamageProcess costs
 * one HP per hit; at zero, CheckTree looks for a piece whose state equals Tg[0], removes this
 * piece from the list and eases it there over one second. Animation event 99 then feeds the stored
 * tree through GimmickDamage and destroys this piece. Without a tree, CheckTarget may take over;
 * otherwise the piece is simply destroyed.
 */
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene.Object
{
	public class PartySozai : Gimmick {
		/// <summary>
		/// Target found by CheckTree, kept until event 99 arrives.
		/// </summary>
		private Piece tree;

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}

		public override void SkillDelete()
		{
			DamageProcess();
		}
		public override void GimmickDamage(Piece gim = null)
		{
			DamageProcess();
		}
		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			DamageProcess();
		}
		public override void Damage(int matchX, int matchY)
		{
			DamageProcess();
		}

		private void DamageProcess()
		{
			Hp -= 1;
			PlaySound(0, 0);
			PieceManager.action.InstantiateParticle(Position, Pa[0]);
			if (Hp <= 0)
			{
				if (dead)
					return;
				
				dead = true;
				if (CheckTree()) return;
				
				if (Container.CheckTarget(true)) return;
				
				Container.ScaleAndDestroy();
			}
		}

		private bool CheckTree()
		{
			// Scans the first 81 map entries and takes the first match.
			for (int i = 0; i < 81; i++)
			{
				Piece gim = PieceManager.PieceMap[i];
				if (gim && (int) gim.state == Tg[0])
				{
					tree = gim;

					Container.RemoveFromList();
					Util.MoveToEase(Container, gim.Position, 1f);
					return true;
				}
			}

			return false;
		}

		public override void AnimCallFunc(int i)
		{
			if (i == 99)
			{
				// Rechecks that the tree still exists and still has the target state, since it may
				// have changed during the flight.
				if (tree && (int) tree.State == Tg[0])
				{
					PlaySound(1, 1);
					tree.GimmickDamage(Container);
				}

				Container.ScaleAndDestroy();
			}
		}
	}
}
