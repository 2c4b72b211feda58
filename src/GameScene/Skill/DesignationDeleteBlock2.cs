/*
 * Clears a 3x3 block around each chosen cell, giving the cells of the j-th block stage j, so the
 * blocks play out one after another in selection order.
 */
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDeleteBlock2 : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			// The target cell always takes j. A diagonal is reassigned only while its stage is
			// above 2, and an orthogonal neighbour only while it is above 1, so a neighbour
			// already given stage 0 or 1 by an earlier block keeps it.
			if (i - Grid.height >= 0)
			{
				if (i % Grid.height != 0 && this.DeletePiece[i - Grid.height - 1] > 2)
				{
					this.DeletePiece[i - Grid.height - 1] = j;
				}
				if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i - Grid.height + 1] > 2)
				{
					this.DeletePiece[i - Grid.height + 1] = j;
				}
				if (this.DeletePiece[i - Grid.height] > 1)
				{
					this.DeletePiece[i - Grid.height] = j;
				}
			}
			if (i < (Grid.width - 1) * Grid.height)
			{
				if (i % Grid.height != 0 && this.DeletePiece[i + Grid.height - 1] > 2)
				{
					this.DeletePiece[i + Grid.height - 1] = j;
				}
				if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i + Grid.height + 1] > 2)
				{
					this.DeletePiece[i + Grid.height + 1] = j;
				}
				if (this.DeletePiece[i + Grid.height] > 1)
				{
					this.DeletePiece[i + Grid.height] = j;
				}
			}
			if (i % Grid.height != 0 && this.DeletePiece[i - 1] > 1)
			{
				this.DeletePiece[i - 1] = j;
			}
			if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i + 1] > 1)
			{
				this.DeletePiece[i + 1] = j;
			}
			this.DeletePiece[i] = j;
		}

		/// <summary>
		/// One stage per chosen target: with three targets, ParticleTime is 3.
		/// </summary>
		public override int SetParticleTime(int i)
		{
			return i;
		}
	}
}
