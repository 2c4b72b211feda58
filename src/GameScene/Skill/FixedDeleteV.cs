/*
 * Fills every cell with 3, which lies outside waves 0 to 2 and is skipped, then sets thirteen
 * cells to wave 0. These are column 4 in row 0, columns 3 and 5 in row 1, columns 2 and 6 in rows
 * 2 and 3, and columns 1 and 7 in rows 4 to 6.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class FixedDeleteV : FixedDelete
	{
		public FixedDeleteV ()
		{
		}

		protected override int ParticlePopTime {
			get {
				return 3;
			}
		}

		protected override int[] Delete()
		{
			int[] tmp = new int[Grid.height * Grid.width];
			for (int i = 0; i < Grid.width*Grid.height; i++) {
				tmp [i] = ParticlePopTime;
			}
			tmp [Grid.height * 4] = 0;
			tmp [Grid.height * 3 + 1] = 0;
			tmp [Grid.height * 5 + 1] = 0;
			tmp [Grid.height * 2 + 2] = 0;
			tmp [Grid.height * 6 + 2] = 0;
			tmp [Grid.height * 2 + 3] = 0;
			tmp [Grid.height * 6 + 3] = 0;
			tmp [Grid.height * 1 + 4] = 0;
			tmp [Grid.height * 7 + 4] = 0;
			tmp [Grid.height * 1 + 5] = 0;
			tmp [Grid.height * 7 + 5] = 0;
			tmp [Grid.height * 1 + 6] = 0;
			tmp [Grid.height * 7 + 6] = 0;
			return tmp;
		}
	}
}
