/*
 * Drives a boss-style gimmick that reacts to every kind of hit the same way. Each hit plays a
 * random hit sound, refreshes the bossChild display and spawns a particle. It also starts a boss
 * animation unless one is already running. The animation later calls back AnimCallFunc with 8003,
 * which fires the skill effect and clears the attack flag.
 */
using System;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class AoyamaDealer : Gimmick
	{
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.bossChild.Init(this, false);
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

		public override void Damage(int matchX, int matchY)
		{
			this.Damage();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
			// Only acts when the second Tg entry equals 2; any other value leaves the piece where
			// it is.
			if (base.Tg[1] == 2)
			{
				base.StartPieceMove(1, 0.35f);
			}
		}

		private void Damage()
		{
			// Range with int bounds excludes the upper one, so the sound index is 0, 1 or 2.
			int soundIndex = UnityEngine.Random.Range(0, 3);
			this.PlaySound(0, soundIndex);
			this.bossChild.Damage(this.Hp, false);
			PieceManager.action.InstantiateParticle(this.Position, this.Pa[1], -5f, null);
			// attack stays true from here until the 8003 event, so hits in between still show
			// feedback but start no second animation.
			if (this.attack)
			{
				return;
			}
			this.attack = true;
			this.BossAnimation();
		}

		private void Skill0(int num)
		{
			PieceManager.action.GetNearMaseXPiece(this.LastPos, PieceManager.PieceState.normal, this.Acquisition, this.Container.limit, base.Tg[0], this.Pa[2]);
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
				PieceManager.action.InstantiateParticle(this.Position, this.Pa[0], -40f, null);
				this.Skill0(1);
				this.PlaySound(1, 3);
				if (this.Situation == PieceManager.PieceSituation.Action)
				{
					this.Situation = PieceManager.PieceSituation.Ready;
				}
				this.attack = false;
			}
		}

		private bool attack;
	}
}
