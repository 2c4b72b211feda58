/*
 * Clears a heart shape around each chosen cell in three stages. It is the radius-2 diamond without
 * the cells at i + 1 and i + 2. The cell is stage 0 and its three remaining orthogonal neighbours
 * are stage 1. The four diagonals, the cells two columns away and the cell at i - 2 are stage 2.
 * Act gives stage 0 a heart particle and the other two stages hit particles.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDeleteHeart : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - Grid.height >= 0)
			{
				if (i % Grid.height != 0 && this.DeletePiece[i - Grid.height - 1] > 2)
				{
					this.DeletePiece[i - Grid.height - 1] = 2;
				}
				if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i - Grid.height + 1] > 2)
				{
					this.DeletePiece[i - Grid.height + 1] = 2;
				}
				if (this.DeletePiece[i - Grid.height] > 1)
				{
					this.DeletePiece[i - Grid.height] = 1;
				}
				if (i - 2 * Grid.height >= 0 && this.DeletePiece[i - 2 * Grid.height] > 2)
				{
					this.DeletePiece[i - 2 * Grid.height] = 2;
				}
			}
			if (i < (Grid.width - 1) * Grid.height)
			{
				if (i % Grid.height != 0 && this.DeletePiece[i + Grid.height - 1] > 2)
				{
					this.DeletePiece[i + Grid.height - 1] = 2;
				}
				if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i + Grid.height + 1] > 2)
				{
					this.DeletePiece[i + Grid.height + 1] = 2;
				}
				if (this.DeletePiece[i + Grid.height] > 1)
				{
					this.DeletePiece[i + Grid.height] = 1;
				}
				if (i < (Grid.width - 2) * Grid.height && this.DeletePiece[i + 2 * Grid.height] > 2)
				{
					this.DeletePiece[i + 2 * Grid.height] = 2;
				}
			}
			// Only the side toward lower row positions is filled, which makes the shape lopsided.
			if (i % Grid.height != 0)
			{
				if (this.DeletePiece[i - 1] > 1)
				{
					this.DeletePiece[i - 1] = 1;
				}
				if (i % Grid.height != 1 && this.DeletePiece[i - 2] > 2)
				{
					this.DeletePiece[i - 2] = 2;
				}
			}
			this.DeletePiece[i] = 0;
		}

		public override void Act()
		{
			// Stage 0 goes alone to the heart particle as a one-stage array, while stages 1 and 2
			// form a separate two-stage array for the hit particle.
			int[][] array = new int[1][];
			array[0] = this.xs[0];
			int[][] array2 = new int[2][];
			array2[0] = this.xs[1];
			array2[1] = this.xs[2];
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(array, 1, this, ParticleManager.SkillParticle.heart);
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(array2, 2, this, ParticleManager.SkillParticle.hit);
		}

		public override int SetParticleTime(int i)
		{
			return 3;
		}
	}
}
