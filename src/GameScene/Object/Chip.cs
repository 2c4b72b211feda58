/*
 * A multi-hit gimmick whose damage entries all go through getDamage. That method lowers Hp by one
 * and shows a particle unless noPar is set. It then swaps to the sprite that matches the remaining
 * Hp. At zero Hp it plays the break sound and passes Tg[0] and Acquisition to
 * Container.CheckTargetDie.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Chip : Gimmick
	{
		public Chip()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}

		public override void SkillDelete()
		{
			// Setting Hp to 0 makes getDamage's decrement go negative, which still takes the
			// zero-Hp branch.
			this.Hp = 0;
			this.getDamage();
		}

		public override void SkillDamage()
		{
			this.getDamage();
		}

		public override void SkillDamage(int num)
		{
			// Subtracting num - 1 here, plus the one inside getDamage, removes num in total. For
			// example, num 3 on Hp 5 leaves 2.
			this.Hp -= num - 1;
			this.getDamage();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.getDamage();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.getDamage();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.getDamage();
		}

		public void getDamage()
		{
			this.Hp--;
			if (!this.noPar)
			{
				PieceManager.action.InstantiateParticle(this.Position, this.Pa[0], -5f, null);
			}
			if (this.Hp <= 0)
			{
				this.PlaySound(1, 1);
				this.Container.CheckTargetDie(true, this.Tg[0], this.Acquisition);
				return;
			}
			// The sprite index is Hp - 1, so Hp 2 shows mySprites[1]. mySprites therefore needs at
			// least (starting Hp - 1) entries.
			this.Render.sprite = this.mySprites[this.Hp - 1];
			this.PlaySound(0, 0);
		}
	}
}
