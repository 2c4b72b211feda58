/*
 * A fountain worn down by match damage and by gimmick hits from pieces whose state equals Tg[0].
 * When Hp reaches zero, it calls GetNearMaseXPiece with Tg[1] and Pa[2] and is destroyed; the dead
 * flag keeps this from running twice.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Fountain : Gimmick
	{

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
		}

		public override void GimmickDamage (Piece gim = null)
		{
			if (gim && (int)gim.State == Tg [0]) {
				Damage ();
			}
		}

        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn ()
		{
		}

		public override void Damage (int matchX, int matchY)
		{
			Damage ();
		}

		private void Damage()
		{
			Hp -= 1;
			if (Hp <= 0) {
				if (dead) {
					return;
				}
				dead = true;
				PieceManager.action.InstantiateParticle (Position, Pa [1], -5);
				PlaySound (1, 1);
				PieceManager.action.GetNearMaseXPiece ( LastPos, PieceManager.PieceState.normal, 81, 3, Tg [1], Pa [2]);
					Container.ScaleAndDestroy (false, false);
			}
			// Runs on every hit, including the one that empties Hp.
			PlaySound (0, 0);
			PieceManager.action.InstantiateParticle (Position, Pa [0], -5);
		}
	}
}
