/*
 * Runs a boss that loses one Hp per hit of any kind and, at certain Hp values, puts random board
 * pieces to sleep at the end of that turn. sozai[4] holds a skill-wait countdown set by SkillWait.
 * While it is above zero, hits still cost Hp but trigger nothing, and EndOfTurn counts it down.
 * Damage raises bossFlag, BeginOfTurn clears it, and EndOfTurn reads it, so a flagged attack runs
 * in the same turn's EndOfTurn.
 */
using System;
using System.Collections;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Arakida : Gimmick
	{
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.SaySomething();
			this.Container.isBoss = true;
			this.bossChild.Init(this, true);
			this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
		}

		public void SaySomething()
		{
			Debug.LogError("Arakida say");
		}

		public override void SkillWait(int round)
		{
			this.sozai[4] = round;
			Debug.Log("スキルWait");
			this.bossChild.SkillWait(2);
		}

		public override void GimmickDamage(Piece piece)
		{
			this.Damage();
		}

		public override void SkillDamage()
		{
			this.Damage();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.Damage();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.Damage();
		}

		public override void BeginOfTurn()
		{
			this.bossFlag = false;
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
				// Reaching zero ends the wait: the idle display is restored and no attack runs
				// this turn.
				if (this.sozai[4] == 0)
				{
					this.DamageIdleReturn();
					return;
				}
			}
			else if (this.bossFlag)
			{
				this.BossAnimation(0, this.NumberSleep);
			}
		}

		private void Damage()
		{
			this.Hp--;
			this.bossChild.Damage(this.Hp, true);
			Debug.Log("Arakida Hp" + this.Hp);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
			if (this.Hp <= 0)
			{
				// dead keeps the gimmick from being deleted again when further hits arrive at or
				// below zero Hp.
				if (this.dead)
				{
					return;
				}
				this.dead = true;
				this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
				base.GimDelete(this.Id, true, 56);
			}
			if (this.sozai[4] > 0)
			{
				return;
			}
			this.DamageIdleReturn();
			// Hp divisible by 3 asks for two sleeping pieces, and at 5 or below the next check
			// raises that to three. Example: Hp 6 gives 2, Hp 3 gives 3.
			if (this.Hp % 3 == 0)
			{
				this.bossFlag = true;
				this.NumberSleep = 2;
			}
			if (this.Hp <= 5)
			{
				this.bossFlag = true;
				this.NumberSleep = 3;
			}
		}

		private void Skill0(int num)
		{
			Debug.Log("ArakidaSleep Sleep");
			int x = 0;
			int y = 0;
			int width = this.Witdh;
			int tries = 0;
			while (num > 0)
			{
				x = UnityEngine.Random.Range(0, width);
				// Rows are drawn from 0 to 6 and columns from 0 to Witdh - 1; the lookup uses x *
				// Witdh + y.
				y = UnityEngine.Random.Range(0, 7);
				if (PieceManager.isPiece(x, y))
				{
					Piece piece = PieceManager.PieceMap[x * width + y];
					if (piece.State != PieceManager.PieceState.sle && piece.situation == PieceManager.PieceSituation.Ready && piece.powerType == PieceManager.PowerType.none)
					{
						piece.ChangeState(PieceManager.PieceState.sle, piece.Type, 1);
						PieceManager.action.InstantiateParticle(new Vector2((float)x, (float)y), this.Pa[0], -5f, null);
						num--;
					}
				}
				tries++;
				// Caps the search at 161 draws so that a board with too few eligible pieces ends
				// the loop; fewer than num pieces may then sleep.
				if (tries > 160)
				{
					break;
				}
			}
		}

		private void DamageIdleReturn()
		{
			this.bossChild.Damage(this.Hp, false);
		}

		private void BossAnimation(int skill = 0, int num = 0)
		{
			this.bossSkill = skill;
			this.bossNum = num;
			this.Container.runCortian(new Piece.FuncTest(this.BossAnimationStart));
		}

		private IEnumerator BossAnimationStart()
		{
			this.Situation = PieceManager.PieceSituation.Action;
			this.bossChild.ChildTrigger();
			yield return new WaitForSeconds(0.9f);
			this.PlaySound(0, 0);
			this.Skill0(this.bossNum);
			yield return new WaitForSeconds(0.15f);
			// Returns to Ready only if nothing changed the situation during the waits.
			if (this.Situation == PieceManager.PieceSituation.Action)
			{
				this.Situation = PieceManager.PieceSituation.Ready;
			}
			yield break;
		}

		private int NumberSleep;
	}
}
