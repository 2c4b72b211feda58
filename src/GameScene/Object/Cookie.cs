/*
 * A one-shot gimmick. The first hit of any listed kind sets dead and shows a particle. It then
 * spawns a marco of kind 0 with a fixed amount of 3, plays a sound and reports death through
 * CheckTargetDie(true, 0, 1). The dead flag makes later hits do nothing.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Cookie : Gimmick
	{
		public Cookie()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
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
			if (this.dead)
			{
				return;
			}
			this.dead = true;
			PieceManager.action.InstantiateParticle(this.Position, 248, -5f, null);
			this.CookieDelete();
		}

		private void CookieDelete()
		{
			// Unlike Choco, which passes Acquisition, the amount here is always 3.
			PieceManager.action.GenerateMarco(this.Position, default(Quaternion), 0, 3);
			this.PlaySound(0, 0);
			this.Container.CheckTargetDie(true, 0, 1);
		}
	}
}
