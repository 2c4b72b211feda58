/*
 * A one-shot gimmick. The first skill-delete, gimmick, power, match or plain hit sets dead. It
 * then spawns a marco of kind 1 with Acquisition at the piece's position and deletes the
 * container. The dead flag makes repeated hits in the same chain do nothing, so only one marco is
 * spawned.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
	public class Clock : Gimmick
	{
		public Clock()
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
			this.GenerateTime();
		}

		private void GenerateTime()
		{
			PieceManager.action.GenerateMarco(this.Position, default(Quaternion), 1, this.Acquisition);
			this.Container.Delete();
		}
	}
}
