/*
 * Clears a diamond of radius 2 around each chosen cell in three stages. The cell is stage 0 and
 * its four orthogonal neighbours are stage 1. The four diagonals, plus the four cells two steps
 * away along a row or column, are stage 2. Writes only lower a stage, so overlapping diamonds keep
 * the earliest one.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteCircle : DesignationDeleteShape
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
				// Needs its own bound, because being at least one column in does not guarantee
				// two.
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
			if (i % Grid.height != 0)
			{
				if (this.DeletePiece[i - 1] > 1)
				{
					this.DeletePiece[i - 1] = 1;
				}
				// Row position 1 has room for i - 1 but not for i - 2, which would land in the
				// previous column.
				if (i % Grid.height != 1 && this.DeletePiece[i - 2] > 2)
				{
					this.DeletePiece[i - 2] = 2;
				}
			}
			if (i % Grid.height != Grid.height - 1)
			{
				if (this.DeletePiece[i + 1] > 1)
				{
					this.DeletePiece[i + 1] = 1;
				}
				// The same guard on the other side: row position Grid.height - 2 has room for i +
				// 1 but not i + 2.
				if (i % Grid.height != Grid.height - 2 && this.DeletePiece[i + 2] > 2)
				{
					this.DeletePiece[i + 2] = 2;
				}
			}
			this.DeletePiece[i] = 0;
		}

		public override int SetParticleTime(int i)
		{
			return 3;
		}
	}
}
