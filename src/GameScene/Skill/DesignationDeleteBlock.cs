/*
 * Clears a 3x3 block around each chosen cell in three stages: the cell itself at stage 0, its four
 * orthogonal neighbours at stage 1 and its four diagonals at stage 2.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteBlock : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			// Each write only lowers a stage, so where blocks overlap a cell keeps its earliest
			// stage. The modulo tests stop the block wrapping into a neighbouring column at row
			// position 0 or Grid.height - 1.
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
			}
			if (i % Grid.height != 0 && this.DeletePiece[i - 1] > 1)
			{
				this.DeletePiece[i - 1] = 1;
			}
			if (i % Grid.height != Grid.height - 1 && this.DeletePiece[i + 1] > 1)
			{
				this.DeletePiece[i + 1] = 1;
			}
			this.DeletePiece[i] = 0;
		}

		public override int SetParticleTime(int i)
		{
			return 3;
		}
	}
}
