/*
 * Every damage route here (skill, skill action, power, match and gimmick) runs the same routine.
 * It spawns a particle, plays a sound, sends the current Hp to bossChild and starts a coroutine on
 * the container. Hp is passed on unchanged because nothing in this class lowers it. The coroutine
 * runs Container.limit rounds. Each round takes one random piece whose state is cast from Tg[0]
 * and starts moving that piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Chime : Gimmick
	{
		public Chime()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.bossChild.Init(this, false);
		}

		public override void SkillDamage()
		{
			this.DamageProcess();
		}

		public override void SkillAction()
		{
			this.DamageProcess();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.DamageProcess();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.DamageProcess();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.DamageProcess();
		}

		private void DamageProcess()
		{
			PieceManager.action.InstantiateParticle(this.Position, this.Pa[0], -5f, null);
			this.PlaySound(0, 0);
			this.bossChild.Damage(this.Hp, true);
			this.Container.runCortian(new Piece.FuncTest(this.SelectAndMovePiece));
		}

		private IEnumerator SelectAndMovePiece()
		{
			int count = 0;
			// The number of rounds comes from the container's limit, so a limit of 0 moves
			// nothing. With a limit of 3, moves start at 0, 0.1 and 0.2 seconds.
			while (count < this.Container.limit)
			{
				List<Piece> piece = PieceManager.GetRandomPiece((PieceManager.PieceState)this.Tg[0], 1, false, Grid.Height);
				for (int j = 0; j < piece.Count; j++)
				{
					// Unity's bool conversion skips entries that are null or already destroyed.
					if (piece[j])
					{
						PieceManager.action.InstantiateParticle(piece[j].Position, this.Pa[1], -5f, null);
						piece[j].theOne.StartPieceMove(this.Acquisition, 0.35f);
					}
				}
				yield return new WaitForSeconds(0.1f);
				count++;
			}
			yield break;
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
		}
	}
}
