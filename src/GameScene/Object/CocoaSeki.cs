/*
 * A friendly piece (Container.isFriend) whose health bar is driven through bossChild. Every damage
 * route calls the private Damage method, which updates the bar. If no attack is pending and some
 * cocoaMag_nasi piece exists, it also starts the boss animation. Animation event 8003 then sends a
 * gimmick hit to one random cocoaMag_nasi piece and clears the attack flag. At each end of turn, a
 * coroutine moves the piece one step to a random neighbouring cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class CocoaSeki : Gimmick
	{
		/// <summary>
		/// Set while an attack animation is pending. It is cleared in AnimCallFunc, or straight
		/// away when no target exists, so hits during the animation only update the bar.
		/// </summary>
		private bool attack;
		private PieceManager.PieceState COCOA_NASHI = PieceManager.PieceState.cocoaMag_nasi;
		private PieceManager.PieceState COCOA_ARU = PieceManager.PieceState.cocoaMag_aru;
		public CocoaSeki()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Container.isFriend = true;
			this.bossChild.Init(this, false);
			this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
		}

		public override void SkillDamage()
		{
			this.Damage();
		}

		public override void SkillDamage(int num)
		{
			this.Damage();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.Damage();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.Damage();
		}

		public override void Damage(int x, int y)
		{
			this.Damage();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
			this.Container.runCortian(new Piece.FuncTest(this.SekiMove));
		}

		private void Damage()
		{
			// Hp is not lowered in this class, so the bar receives the current value.
			this.bossChild.Damage(this.Hp, false);
			if (this.attack)
			{
				return;
			}
			this.attack = true;
			// The integer Range excludes its upper bound, so the sound index is 0, 1 or 2.
			int index = Random.Range(0, 3);
			this.PlaySound(0, index);
			if (this.CheckMag())
			{
				this.BossAnimation();
				return;
			}
			else
			{
				this.attack = false;
			}
		}

		private void Skill0()
		{
			bool flag = false;
			List<Piece> list = PieceManager.GetRandomPiece(this.COCOA_NASHI, 1, false, Grid.Height);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i])
				{
					// Passes this container as the source, so the target can inspect the piece
					// that hit it.
					list[i].GimmickDamage(this.Container);
					flag = true;
					// Stops after the first valid entry, so one attack affects at most one piece.
					break;
				}
			}
			if (flag)
			{
				this.PlaySound(1, 3);
			}
		}

		private bool CheckMag()
		{
			List<Piece> list = PieceManager.GetRandomPiece(this.COCOA_NASHI, 1, false, Grid.Height);
			if (list.Count > 0)
			{
				return true;
			}
			return false;
		}

		private IEnumerator SekiMove()
		{
			this.Situation = PieceManager.PieceSituation.Moving;
			int num = 0;
			while (num < 1)
			{
				// nilVector3 means no cell was found, which ends the loop without moving.
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(this.LastPos, true);
				if (nextPos != PieceManager.nilVector3)
				{
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
					// Swaps only into an empty cell or onto a piece whose drop flag is set.
					// Otherwise it picks another random cell without counting a step.
					if (!gim || (gim && gim.drop))
					{
						PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.4f, 0f, false);
					}
					else
					{
						continue;
					}
					num++;
					// Waits a little longer than the 0.4-second swap before finishing.
					yield return new WaitForSeconds(0.42f);
					continue;
				}
				break;
			}
			// Resets only if the situation is still Moving, so a situation set elsewhere during
			// the move is kept.
			if (this.Situation == PieceManager.PieceSituation.Moving)
			{
				this.Situation = PieceManager.PieceSituation.Ready;
			}
			yield break;
		}

		private void DamageIdleReturn()
		{
			this.bossChild.Damage(this.Hp, false);
		}

		private void BossAnimation()
		{
			this.Situation = PieceManager.PieceSituation.Action;
			this.bossChild.ChildTrigger();
		}

		public override void AnimCallFunc(int param)
		{
			// Only event 8003 is handled. Other params are ignored.
			if (param == 8003)
			{
				PieceManager.action.InstantiateParticle(this.Position, 74, -40f, null);
				this.Skill0();
				if (this.Situation == PieceManager.PieceSituation.Action)
				{
					this.Situation = PieceManager.PieceSituation.Ready;
				}
				this.attack = false;
			}
		}
	}
}
