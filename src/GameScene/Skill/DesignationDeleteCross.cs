/*
 * Clears the whole row and the whole column through each chosen cell.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteCross : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			int num = i % Grid.height;
			// Along the row, column k gets stage k. Along the column, stages run from Grid.height
			// - 1 down to 0. Where they overlap, the smaller stage is kept.
			for (int k = 0; k < Grid.width; k++)
			{
				if (this.DeletePiece[num + k * Grid.height] > k)
				{
					this.DeletePiece[num + k * Grid.height] = k;
				}
			}
			num = i / Grid.height;
			for (int l = 0; l < Grid.height; l++)
			{
				if (this.DeletePiece[num * Grid.height + l] > Grid.height - l - 1)
				{
					this.DeletePiece[num * Grid.height + l] = Grid.height - l - 1;
				}
			}
		}

		public override int SetParticleTime(int i)
		{
			return (Grid.width <= Grid.height) ? Grid.height : Grid.width;
		}
	}
}
