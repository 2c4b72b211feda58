/*
 * Clears a V around each chosen cell in three stages. The cell is stage 0. The cells one column to
 * either side and one row position higher are stage 1. The cells two columns to either side and
 * two row positions higher are stage 2.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteV : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			// The row-position tests keep the +2 and +1 offsets inside the same column.
			if (i % Grid.height < Grid.height - 2)
			{
				if (i - 2 * Grid.height >= 0 && this.DeletePiece[i - 2 * Grid.height + 2] > 2)
				{
					this.DeletePiece[i - 2 * Grid.height + 2] = 2;
				}
				if (i < (Grid.width - 2) * Grid.height && this.DeletePiece[i + 2 * Grid.height + 2] > 2)
				{
					this.DeletePiece[i + 2 * Grid.height + 2] = 2;
				}
			}
			if (i % Grid.height < Grid.height - 1)
			{
				if (i - Grid.height >= 0 && this.DeletePiece[i - Grid.height + 1] > 1)
				{
					this.DeletePiece[i - Grid.height + 1] = 1;
				}
				if (i < (Grid.width - 1) * Grid.height && this.DeletePiece[i + Grid.height + 1] > 1)
				{
					this.DeletePiece[i + Grid.height + 1] = 1;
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
