/*
 * Clears a ring of cells exactly two steps from each chosen cell: three cells on each side, two
 * columns or two row positions away, without the corners. The chosen cell and its inner neighbours
 * are left untouched. Every ring cell is set straight to stage 0 and there is a single stage, so
 * Act raises the ring and plays one simultaneous hit before the shared AfterAnimation destroys it.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDeleteCircumference : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - 2 * Grid.height >= 0)
			{
				if (i % Grid.height != 0)
				{
					this.DeletePiece[i - 2 * Grid.height - 1] = 0;
				}
				if (i % Grid.height != Grid.height - 1)
				{
					this.DeletePiece[i - 2 * Grid.height + 1] = 0;
				}
				this.DeletePiece[i - 2 * Grid.height] = 0;
			}
			if (i < (Grid.width - 2) * Grid.height)
			{
				if (i % Grid.height != 0)
				{
					this.DeletePiece[i + 2 * Grid.height - 1] = 0;
				}
				if (i % Grid.height != Grid.height - 1)
				{
					this.DeletePiece[i + 2 * Grid.height + 1] = 0;
				}
				this.DeletePiece[i + 2 * Grid.height] = 0;
			}
			// A row position of at least 2 keeps i - 2 inside the same column; the inner tests
			// keep the column-offset cells on the board.
			if (i % Grid.height >= 2)
			{
				if (i - Grid.height >= 0)
				{
					this.DeletePiece[i - Grid.height - 2] = 0;
				}
				if (i < (Grid.width - 1) * Grid.height)
				{
					this.DeletePiece[i + Grid.height - 2] = 0;
				}
				this.DeletePiece[i - 2] = 0;
			}
			if (i % Grid.height < Grid.height - 2)
			{
				if (i - Grid.height >= 0)
				{
					this.DeletePiece[i - Grid.height + 2] = 0;
				}
				if (i < (Grid.width - 1) * Grid.height)
				{
					this.DeletePiece[i + Grid.height + 2] = 0;
				}
				this.DeletePiece[i + 2] = 0;
			}
		}

		public override void Act()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(this.xs[0], this.xs[0].Length);
			SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(this.xs[0], this.xs[0].Length, this, ParticleManager.SkillParticle.hit);
		}

		/// <summary>
		/// Left empty because Act has already raised every ring piece.
		/// </summary>
		public override void AfterEachAnimation(int i)
		{
		}

		public override int SetParticleTime(int i)
		{
			return 1;
		}
	}
}
