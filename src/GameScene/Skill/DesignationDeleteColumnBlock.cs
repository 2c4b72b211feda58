/*
 * Clears each chosen cell plus the cells at the same row position in the two adjacent columns, all
 * at stage j. Later selections overwrite earlier stages.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteColumnBlock : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - Grid.height >= 0)
			{
				this.DeletePiece[i - Grid.height] = j;
			}
			if (i < (Grid.width - 1) * Grid.height)
			{
				this.DeletePiece[i + Grid.height] = j;
			}
			this.DeletePiece[i] = j;
		}

		public override int SetParticleTime(int i)
		{
			return i;
		}
	}
}
