/*
 * Marks as 0 in DeletePiece the ring of cells at distance two around cell i, skipping the four far
 * corners; i itself and its eight neighbours are left untouched. Act lifts the cells in xs[0] at
 * once and plays their particles simultaneously, and AfterEachAnimation is left empty.
 */
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	using UnityEngine;

	public class RandomDeleteCircumference : RandomDeleteShape
	{
		public override void Delete(int i, int j)
		{
			if (i - 2 * Grid.height >= 0)
			{
				if (i % Grid.height != 0)
				{
					// Unlike the block and circle shapes, this shape sets cells to 0 outright
					// rather than capping them.
					DeletePiece[i - 2 * Grid.height - 1] = 0;
				}
				if (i % Grid.height != Grid.height - 1)
				{
					DeletePiece[i - 2 * Grid.height + 1] = 0;
				}

				DeletePiece[i - 2 * Grid.height] = 0;
			}

			if (i < (Grid.width - 2) * Grid.height)
			{
				if (i % Grid.height != 0)
				{
					DeletePiece[i + 2 * Grid.height - 1] = 0;
				}
				if (i % Grid.height != Grid.height - 1)
				{
					DeletePiece[i + 2 * Grid.height + 1] = 0;
				}	

				DeletePiece[i + 2 * Grid.height] = 0;
			}

			// i % Grid.height >= 2 keeps i - 2 and the diagonal offsets within the same column.
			if (i % Grid.height >= 2)
			{
				if (i - Grid.height >= 0)
				{
					DeletePiece[i - Grid.height - 2] = 0;
				}
				if (i < (Grid.width - 1) * Grid.height)
				{		
					DeletePiece[i + Grid.height - 2] = 0;
				}

				DeletePiece[i - 2] = 0;
			}

			if (i % Grid.height < Grid.height - 2)
			{
				if (i - Grid.height >= 0)
				{
					DeletePiece[i - Grid.height + 2] = 0;
				}
				if (i < (Grid.width - 1) * Grid.height)
				{		
					DeletePiece[i + Grid.height + 2] = 0;
				}

				DeletePiece[i + 2] = 0;
			}
		}

		public override void Act()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[0], xs[0].Length);
			SkillAnimationmanager.GetComponent<ParticleManager> ().SimultaneousPlayParticle (xs[0], xs[0].Length, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
		}

		public override int SetParticleTime()
		{
			return 1;
		}
	}
}
