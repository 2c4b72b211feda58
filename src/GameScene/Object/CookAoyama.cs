/*
 * A friendly piece (Container.isFriend) whose health bar is driven through bossChild. Every damage
 * route calls the private Damage method, which updates the bar. If no attack is pending and a
 * miss_dish piece exists, it also starts the boss animation. Animation event 8003 turns one random
 * miss_dish piece into a randomly weighted donut summon and clears the attack flag. At each end of
 * turn, AoyamaMove steps the piece once to a random neighbouring cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class CookAoyama : Gimmick
	{
		/// <summary>
		/// Set while an attack animation is pending. It is cleared in AnimCallFunc, or straight
		/// away when no dish exists, so hits during the animation only update the bar.
		/// </summary>
		private bool attack;
		public CookAoyama()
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
			this.Container.runCortian(new Piece.FuncTest(this.AoyamaMove));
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
			if (this.CheckDish())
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
			List<Piece> list = PieceManager.GetRandomPiece(PieceManager.PieceState.miss_dish, 1, false, Grid.Height);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i])
				{
					PieceManager.action.InstantiateParticle(list[i].Position, 230, -5f, null);
					// The summon type is cast to a piece data id. SummonDonutType rolls a new
					// value on every read.
					list[i].ChooseClass(Vector2.zero, PieceDataManager.GetPieceData((int)this.SummonDonutType), false, false);
					flag = true;
					// Only the first valid dish is converted per attack.
					break;
				}
			}
			if (flag)
			{
				this.PlaySound(1, 3);
			}
		}

		private bool CheckDish()
		{
			List<Piece> list = PieceManager.GetRandomPiece(PieceManager.PieceState.miss_dish, 1, false, Grid.Height);
			int num = 0;
			// The body returns on its first pass, so the result is true exactly when the list is
			// non-empty.
			while (num < list.Count)
			{
				return true;
			}
			return false;
		}

		private IEnumerator AoyamaMove()
		{
			this.Situation = PieceManager.PieceSituation.Moving;
			int num = 0;
			while (num < 1)
			{
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(this.LastPos, true);
				if (nextPos != PieceManager.nilVector3)
				{
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
					// Swaps only into an empty cell or onto a piece with drop set. Otherwise it
					// retries without counting a step.
					if (!gim || (gim && gim.drop))
					{
						PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.4f, 0f, false);
					}
					else
					{
						continue;
					}
					num++;
					// Waits slightly longer than the 0.4-second swap.
					yield return new WaitForSeconds(0.42f);
					continue;
				}
				break;
			}
			// Resets only if the situation is still Moving, so a situation set elsewhere is kept.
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

		private PieceManager.SummonType SummonDonutType
		{
			get
			{
				// For example, 5 to 9 give donut_1 (50%), 2 to 4 give donut_3 (30%) and 0 to 1
				// give donut_5 (20%).
				int num = Random.Range(0, 10);
				if (num > 4)
				{
					return PieceManager.SummonType.donut_1;
				}
				if (2 <= num && num <= 4)
				{
					return PieceManager.SummonType.donut_3;
				}
				return PieceManager.SummonType.donut_5;
			}
		}
	}
}
