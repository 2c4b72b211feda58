/*
 * Marks a 3x3 block around cell i in DeletePiece: the centre gets 0, the four side neighbours at
 * most 1 and the corners at most 2.
 */
using GameScene.Object;


namespace GameScene.Skill
{
	using UnityEngine;

	public class RandomDeleteBlock : RandomDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - Grid.height >= 0)
			{
				// An i % Grid.height of 0 or Grid.height - 1 puts i at an end of its column, so
				// neighbours past that end are skipped instead of wrapping.
				if (i % Grid.height != 0)
				{
					// Values are only lowered, never raised, so overlapping blocks keep the
					// smallest value per cell.
					if (DeletePiece[i - Grid.height - 1] > 2)
					{
						DeletePiece[i - Grid.height - 1] = 2;
					}
				}
				if (i % Grid.height != Grid.height - 1)
				{
					if (DeletePiece[i - Grid.height + 1] > 2)
					{
						DeletePiece[i - Grid.height + 1] = 2;
					}

				}
				if (DeletePiece[i - Grid.height] > 1)
				{
					DeletePiece[i - Grid.height] = 1;
				}
			}

			// Skipped for the last column, where i is at least (Grid.width - 1) * Grid.height.
			if (i < (Grid.width - 1) * Grid.height)
			{
				if (i % Grid.height != 0)
				{
					if (DeletePiece[i + Grid.height - 1] > 2)
					{
						DeletePiece[i + Grid.height - 1] = 2;
					}

				}
				if (i % Grid.height != Grid.height - 1)
				{
					if (DeletePiece[i + Grid.height + 1] > 2)
					{
						DeletePiece[i + Grid.height + 1] = 2;
					}

				}
				if (DeletePiece[i + Grid.height] > 1)
				{
					DeletePiece[i + Grid.height] = 1;
				}
			}

			if (i % Grid.height != 0)
			{
				if (DeletePiece[i - 1] > 1)
				{
					DeletePiece[i - 1] = 1;
				}
			}

			if (i % Grid.height != Grid.height - 1)
			{
				if (DeletePiece[i + 1] > 1)
				{
					DeletePiece[i + 1] = 1;
				}
			}

			DeletePiece[i] = 0;
		}

		public override int SetParticleTime()
		{
			return 3;
		}
	}
}
