/*
 * Runs a festival boss with two attack triggers. Every fifth EndOfTurn it turns its neighbouring
 * pieces into wataame1. When Hp lands exactly on 20, 15 or 10, it hits every kingyo piece, and at
 * 15 it also removes every shatekiGun piece. sozai[4] is a skill-wait countdown from SkillWait
 * that suspends both triggers and is decremented once per turn. BossAnimation stores the chosen
 * skills in fields that the BossAnimationStart coroutine reads after a 0.9 s delay.
 */
using System;
using System.Collections;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class ArakidaFes : Gimmick
	{
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Container.isBoss = true;
			// Particles 9 and 56 are preloaded because the skills spawn 9 and the death deletion
			// passes 56.
			PieceManager.action.LoadParticle(9);
			PieceManager.action.LoadParticle(56);
			this.bossChild.Init(this, true);
			this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
		}

		public override void SkillWait(int round)
		{
			this.sozai[4] = round;
			Debug.Log("スキルWait");
			this.bossChild.SkillWait(2);
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.Damage();
		}

		public override void SkillDamage()
		{
			this.Damage();
		}

		public override void SkillDamage(int num)
		{
			// Adds one back because Damage subtracts one, so the net loss is num. Example: Hp 20
			// and num 3 give 18 here, then 17 after Damage.
			this.Hp = this.Hp - num + 1;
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
			this.ikkai = false;
		}

		public override void EndOfTurn()
		{
			// ikkai, cleared in BeginOfTurn, limits the countdown and turn counting below to the
			// first EndOfTurn call of each turn.
			if (this.ikkai)
			{
				return;
			}
			this.ikkai = true;
			if (this.sozai[4] > 0)
			{
				this.sozai[4]--;
				if (this.sozai[4] < 0)
				{
					this.sozai[4] = 0;
				}
				if (this.sozai[4] == 0)
				{
					this.DamageIdleReturn();
					return;
				}
			}
			else
			{
				this.turncount++;
				// The counter only advances outside a skill wait. From 0 it reaches 5 on the fifth
				// such turn, then resets and starts the neighbour skill.
				if (this.turncount >= 5)
				{
					this.turncount = 0;
					this.BossAnimation(0, 0, 0);
				}
			}
		}

		private void Damage()
		{
			this.Hp--;
			Debug.Log("Arakida Hp" + this.Hp);
			this.bossChild.Damage(this.Hp, true);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
			if (this.Hp <= 0)
			{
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
			int skill = 0;
			// These are equality tests, so a multi-point SkillDamage that jumps past 20, 15 or 10
			// starts no attack.
			if (this.Hp == 15)
			{
				skill = 2;
				this.BossAnimation(1, skill, 0);
			}
			if (this.Hp == 20 || this.Hp == 10)
			{
				this.BossAnimation(1, skill, 0);
			}
		}

		private void Skill0()
		{
			Debug.Log("ArakidaSleep Wataame");
			Vector3 vector = this.LastPos;
			int baseX = (int)vector.x;
			int baseY = (int)this.LastPos.y;
			for (int i = -1; i < 2; i++)
			{
				for (int j = -1; j < 2; j++)
				{
					// For offsets in -1..1 this test holds for every pair. Together with the
					// centre check below, the loop covers all eight surrounding cells that lie on
					// the board.
					if (i * j < 2 && i * j > -2)
					{
						if (i != 0 || j != 0)
						{
							if (baseX + i >= 0 && baseX + i < Grid.Width && baseY + j >= 0 && baseY + j < Grid.Height)
							{
								Piece piece = PieceManager.PieceMap[(baseX + i) * Grid.Width + baseY + j];
								if (piece) piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)PieceManager.SummonType.wataame1), false, false);
							}
						}
					}
				}
			}
		}

		private void Skill1()
		{
			Debug.Log("Arakida Wataame");
			for (int i = 0; i < Grid.Height; i++)
			{
				for (int j = 0; j < Grid.Width; j++)
				{
					// The loops walk rows then columns, but the map index is still column *
					// Grid.Width + row.
					Piece piece = PieceManager.PieceMap[j * Grid.Width + i];
					if (piece && piece.state == PieceManager.PieceState.kingyo)
					{
						piece.GimmickDamage(this.Container);
						PieceManager.action.InstantiateParticle(new Vector2((float)j, (float)i), 9, -5f, null);
					}
				}
			}
		}

		private void Skill2()
		{
			Debug.Log("Arakida Destroy Shateki");
			for (int i = 0; i < Grid.Height; i++)
			{
				for (int j = 0; j < Grid.Width; j++)
				{
					Piece piece = PieceManager.PieceMap[j * Grid.Width + i];
					if (piece && piece.state == PieceManager.PieceState.shatekiGun)
					{
						piece.SkillDelete();
						PieceManager.action.InstantiateParticle(new Vector2((float)j, (float)i), 9, -5f, null);
					}
				}
			}
		}

		private void DamageIdleReturn()
		{
			this.bossChild.Damage(this.Hp, false);
		}

		private void BossAnimation(int skill = 0, int skill2 = 0, int num = 0)
		{
			this.bossSkill = skill;
			this.bossSkill2 = skill2;
			this.bossNum = num;
			this.Container.runCortian(new Piece.FuncTest(this.BossAnimationStart));
		}

		private IEnumerator BossAnimationStart()
		{
			this.Situation = PieceManager.PieceSituation.Action;
			this.bossChild.ChildTrigger();
			yield return new WaitForSeconds(0.9f);
			this.PlaySound(0, 0);
			if (this.bossSkill == 0)
			{
				this.Skill0();
			}
			if (this.bossSkill == 1)
			{
				this.Skill1();
			}
			// bossSkill2 is checked on its own, so at Hp 15 both Skill1 and Skill2 run in one
			// animation.
			if (this.bossSkill2 == 2)
			{
				this.Skill2();
			}
			yield return new WaitForSeconds(0.15f);
			if (this.Situation == PieceManager.PieceSituation.Action)
			{
				this.Situation = PieceManager.PieceSituation.Ready;
			}
			yield break;
		}

		private bool ikkai;

		private int turncount;
	}
}
