using GameScene.Object;


namespace GameScene.Skill
{
	using UnityEngine;

	public class RandomDeleteCircle : RandomDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - Grid.height >= 0)
			{
				if (i % Grid.height != 0)
				{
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

				// Nested in the previous-column check, since a column two back can exist only if
				// one back does.
				if (i - 2 * Grid.height >= 0)
				{
					if (DeletePiece[i - 2 * Grid.height] > 2)
					{
						DeletePiece[i - 2 * Grid.height] = 2;
					}
				}
			}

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

				if (i < (Grid.width - 2) * Grid.height)
				{
					if (DeletePiece[i + 2 * Grid.height] > 2)
					{
						DeletePiece[i + 2 * Grid.height] = 2;
					}
				}
			}

			if (i % Grid.height != 0)
			{
				if (DeletePiece[i - 1] > 1)
				{
					DeletePiece[i - 1] = 1;
				}
				// Together with the outer check, this requires i % Grid.height to be at least 2,
				// so i - 2 stays in the same column.
				if (i % Grid.height != 1)
				{
					if (DeletePiece[i - 2] > 2)
					{
						DeletePiece[i - 2] = 2;
					}
				}
			}

			if (i % Grid.height != Grid.height - 1)
			{
				if (DeletePiece[i + 1] > 1)
				{
					DeletePiece[i + 1] = 1;
				}
				// Mirrors the check above: i % Grid.height must be at most Grid.height - 3 for i +
				// 2.
				if (i % Grid.height != Grid.height - 2)
				{
					if (DeletePiece[i + 2] > 2)
					{
						DeletePiece[i + 2] = 2;
					}
					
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
