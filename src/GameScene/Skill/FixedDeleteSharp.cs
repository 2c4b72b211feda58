/*
 * Builds a pattern of two columns and two rows from the four public positions. Each column cell
 * gets wave height - 1 - row, and each row cell gets its column index. Unset cells get 9 and are
 * skipped.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class FixedDeleteSharp: FixedDelete
	{
		public int UpperLinePosition = 7;
		public int UnderLinePosition = 1;
		public int LeftLinePosition = 1;
		public int RightLinePosition = 7;

		public FixedDeleteSharp ()
		{
		}

		protected override int ParticlePopTime {
			get {
				return 9;
			}
		}

		protected override int[] Delete()
		{
			int[] tmp = new int[Grid.height * Grid.width];
			for (int i = 0; i < Grid.width*Grid.height; i++) {
				tmp [i] = ParticlePopTime;
			}
			for (int i = Grid.height - 1; i >= 0; i--) {
				tmp [Grid.height * LeftLinePosition + i] = Grid.height - 1 - i;
				tmp [Grid.height * RightLinePosition + i] = Grid.height - 1 - i;
			}
			for (int i = 0; i < Grid.width; i++) {
				if (tmp [Grid.height * i + UpperLinePosition] > i) {
					tmp [Grid.height * i + UpperLinePosition] = i;
				}
				// A crossing keeps the smaller wave: with a height of 9, column 1 row 1 gets 7
				// from the column pass, then 1 here.
				if (tmp [Grid.height * i + UnderLinePosition] > i) {
					tmp [Grid.height * i + UnderLinePosition] = i;
				}
			}
			return tmp;
		}
	}
}
