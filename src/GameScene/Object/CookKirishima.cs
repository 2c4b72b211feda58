/*
 * A boss (Container.isBoss) whose health bar is driven through bossChild. Damage lowers Hp by one,
 * and at zero it sets dead and removes the boss with GimDelete. Otherwise it plays the hit sound.
 * Unless a skill wait is running, it also resets the bar to idle and starts the attack animation.
 * Animation event 8003 turns up to two random normal pieces into piece data 332. SkillWait stores
 * a round count in sozai[4]. While that count is above zero, end of turn counts it down instead of
 * moving. Otherwise end of turn makes up to two random moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class CookKirishima : Gimmick
	{
		private bool attack;
		public CookKirishima()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Container.isBoss = true;
			this.bossChild.Init(this, true);
			this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
		}

		public override void SkillWait(int round)
		{
			// sozai[4] is the countdown read by EndOfTurn and Damage.
			this.sozai[4] = round;
			Debug.Log("スキルWait");
			this.bossChild.SkillWait(2);
		}

		public override void SkillDamage()
		{
			this.Damage();
		}

		public override void SkillDamage(int num)
		{
			// Subtracting num - 1 here, plus the one inside Damage, removes num in total.
			this.Hp = this.Hp - num + 1;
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

		public override void Damage(int matchX, int matchY)
		{
			this.Damage();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
			if (this.sozai[4] > 0)
			{
				this.sozai[4]--;
				if (this.sozai[4] < 0)
				{
					this.sozai[4] = 0;
				}
				// On the turn the count reaches zero, the bar returns to idle and the boss does
				// not move. For example, after SkillWait(2), turn 1 leaves 1 and returns, turn 2
				// reaches 0 and goes idle, and turn 3 moves.
				if (this.sozai[4] != 0)
				{
					return;
				}
				this.DamageIdleReturn();
				return;
			}
			else
			{
				this.Container.runCortian(new Piece.FuncTest(this.MiyaseMove));
			}
		}

		private void Damage()
		{
			this.Hp--;
			this.bossChild.Damage(this.Hp, true);
			if (this.Hp <= 0)
			{
				// Once Hp is at or below zero, further hits return here, so GimDelete runs only
				// once.
				if (this.dead)
				{
					return;
				}
				this.dead = true;
				this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
				base.GimDelete(this.Id, true, 56);
				return;
			}
			AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
			// During a skill wait, hits only update the bar and start no attack.
			if (this.sozai[4] > 0)
			{
				return;
			}
			this.DamageIdleReturn();
			// The attack flag stays set until the attack animation ends, so hits meanwhile do not
			// restart it.
			if (this.attack)
			{
				return;
			}
			this.attack = true;
			int index = Random.Range(0, 3);
			this.PlaySound(0, index);
			this.BossAnimation();
		}

		private IEnumerator MiyaseMove()
		{
			this.Situation = PieceManager.PieceSituation.Moving;
			int num = 0;
			// Up to two steps per turn. A missing free cell ends the loop early.
			while (num < 2)
			{
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(this.LastPos, true);
				if (nextPos != PieceManager.nilVector3)
				{
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if (!gim || (gim && gim.drop))
					{
						PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.4f, 0f, false);
					}
					else
					{
						continue;
					}
					num++;
					yield return new WaitForSeconds(0.42f);
					continue;
				}
				break;
			}
			if (this.Situation == PieceManager.PieceSituation.Moving)
			{
				this.Situation = PieceManager.PieceSituation.Ready;
			}
			yield break;
		}

		private void RandomFashonPiece()
		{
			this.PlaySound(1, 3);
			// Asks for two random normal pieces. Null or destroyed entries are skipped below.
			List<Piece> list = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 2, true, Grid.Height);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i])
				{
					PieceManager.action.InstantiateParticle(list[i].Position, 231, -5f, null);
					list[i].ChooseClass(list[i].Position, PieceDataManager.GetPieceData(332), false, false);
				}
			}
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
			if(param == 8003)
			{
				PieceManager.action.InstantiateParticle(this.Position, 74, -40f, null);
				this.RandomFashonPiece();
				this.attack = false;
				if (this.Situation == PieceManager.PieceSituation.Action)
				{
					this.Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
