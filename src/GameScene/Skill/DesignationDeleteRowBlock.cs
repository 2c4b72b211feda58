/*
 * Clears each chosen cell and the cells just before and after it in the same column, all at stage
 * j, with one stage per chosen target.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteRowBlock : DesignationDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i % Grid.height != 0)
			{
				this.DeletePiece[i - 1] = j;
			}
			if (i % Grid.height != Grid.height - 1)
			{
				this.DeletePiece[i + 1] = j;
			}
			this.DeletePiece[i] = j;
		}

		public override int SetParticleTime(int i)
		{
			return i;
		}
	}
}
