/*
 * On a match, gimmick or power hit, plays a sound and calls PieceAction on the first sle piece
 * found in a random scan of the board, then drops pieces; Hp is not changed here.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Coffee : Gimmick
	{
		public Coffee()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
		}

		public override void Damage(int matchX, int matchY)
		{
			this.DamageProcess();
		}

		public override void GimmickDamage(Piece gim)
		{
			this.DamageProcess();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.DamageProcess();
		}

		private void DamageProcess()
		{
			this.PlaySound(0, 0);
			// The map is scanned in the order of these indices; with no sle piece on the board, a
			// hit only plays its sound and particle.
			int[] random = RandomManager.GetRandom((int)(Grid.Width * Grid.Height));
			PieceManager.action.InstantiateParticle(this.Position, 115, -5f, null);
			for (int i = 0; i < random.Length; i++)
			{
				Piece piece = PieceManager.PieceMap[random[i]];
				if (piece && piece.State == PieceManager.PieceState.sle)
				{
					PieceManager.action.InstantiateParticle(piece.Position, 116, -55f, null);
					PieceManager.PieceMap[random[i]].theOne.PieceAction();
					PieceManager.action.DropPiece(0.38f);
					// Returning here means one hit acts on at most one sle piece.
					return;
				}
			}
		}
	}
}
