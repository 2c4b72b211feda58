/*
 * A one-shot gimmick whose initial particle is chosen by whether Acquisition is 1. The first
 * damage of any kind sets dead and writes Acquisition into StageManager.TimeCount. It then spawns
 * a marco of kind 0 with that Acquisition, plays a sound and reports death through CheckTargetDie.
 * The dead flag turns every later hit into a no-op.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object 
{
	public class Choco : Gimmick
	{
		public Choco()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			if (this.Acquisition == 1)
			{
				PieceManager.action.InstantiateParticle(this.Position, 224, -5f, null);
			}
			else
			{
				PieceManager.action.InstantiateParticle(this.Position, 225, -5f, null);
			}
		}

		public override void SkillDelete()
		{
			this.DamageProcess();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.DamageProcess();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.DamageProcess();
		}

		public override void MatchDamage(int x, int y)
		{
			this.DamageProcess();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.DamageProcess();
		}

		private void DamageProcess()
		{
			// Several damage routes can reach the same piece. This guard keeps TimeCount from
			// being written, and the marco from being spawned, more than once.
			if (this.dead)
			{
				return;
			}
			this.dead = true;
			PieceManager.action.InstantiateParticle(this.Position, 223, -5f, null);
			// This assigns the value rather than adding to it, so an earlier value is replaced.
			StageManager.TimeCount = this.Acquisition;
			this.GenerateChocolate();
		}

		private void GenerateChocolate()
		{
			PieceManager.action.GenerateMarco(this.Position, default(Quaternion), 0, this.Acquisition);
			if (this.Acquisition == 1)
			{
				this.PlaySound(0, 0);
			}
			else
			{
				// Unity's integer Random.Range excludes the upper bound, so the sound index is 1,
				// 2 or 3.
				int num = Random.Range(1, 4);
				this.PlaySound(1, num);
			}
			this.Container.CheckTargetDie(true, 0, 1);
		}
	}
}
