/*
 * Marks an X-shaped deletion pattern around cell i in the DeletePiece wave table: the centre gets
 * wave 0, its four diagonal neighbours wave 1, and the cells two diagonal steps out wave 2. A
 * value is only ever lowered, so overlapping calls keep the earliest wave.
 */
using UnityEngine;
using GameScene.Object;

namespace GameScene.Skill
{
	public class DesignationDeleteX: DesignationDeleteShape
	{
		public DesignationDeleteX ()
		{
		}
	
		public override void Delete(int i, int j)
		{
			// Cells are indexed column * Grid.height + row. This guard keeps row + 2 inside the
			// column, and the inner checks keep the column two steps away on the grid. For
			// example, with a height of 9, cell 40 (column 4, row 4) marks 24 and 60 here at wave
			// 2.
			if (i % Grid.height < Grid.height - 2) {
				if (i - 2 * Grid.height >= 0 && DeletePiece [i - 2 * Grid.height + 2] > 2) {
					DeletePiece [i - 2 * Grid.height + 2] = 2;
				}
				if (i < (Grid.width - 2) * Grid.height && DeletePiece [i + 2 * Grid.height + 2] > 2) {
					DeletePiece [i + 2 * Grid.height + 2] = 2;
				}
			}
			if (i % Grid.height < Grid.height - 1) {
				if (i - Grid.height >= 0 && DeletePiece [i - Grid.height + 1] > 1) {
					DeletePiece [i - Grid.height + 1] = 1;
				}
				if (i < (Grid.width - 1) * Grid.height && DeletePiece [i + Grid.height + 1] > 1) {
					DeletePiece [i + Grid.height + 1] = 1;
				}
			}
			DeletePiece [i] = 0;
			if (i % Grid.height > 1) {
				if (i - 2 * Grid.height >= 0 && DeletePiece [i - 2 * Grid.height - 2] > 2) {
					DeletePiece [i - 2 * Grid.height - 2] = 2;
				}
				if (i < (Grid.width - 2) * Grid.height && DeletePiece [i + 2 * Grid.height - 2] > 2) {
					DeletePiece [i + 2 * Grid.height - 2] = 2;
				}
			}
			if (i % Grid.height > 0) {
				if (i - Grid.height >= 0 && DeletePiece [i - Grid.height - 1] > 1) {
					DeletePiece [i - Grid.height - 1] = 1;
				}
				if (i < (Grid.width - 1) * Grid.height && DeletePiece [i + Grid.height - 1] > 1) {
					DeletePiece [i + Grid.height - 1] = 1;
				}
			}
		}

		public override int SetParticleTime(int i)
		{
			// Returns three waves whatever i is, matching the values 0, 1 and 2 that Delete
			// writes.
			return 3;
		}
	}
}
