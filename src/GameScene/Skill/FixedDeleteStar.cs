/*
 * Fixed pattern whose table holds only 0 and 9. With nine waves, 0 to 8, every 9 is skipped and
 * the zero cells all fall in the first wave.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class FixedDeleteStar : FixedDelete
	{
		/// <summary>
		/// Read by index up to Grid.width * Grid.height, so the grid must not exceed 81 cells.
		/// </summary>
		int[] DeletePiece = new int[81]{ 9, 9, 9, 9, 9, 0, 9, 9, 9, 0, 0, 9, 9, 0, 0, 9, 9, 9, 9, 0, 0, 0, 9, 0, 9, 9, 9, 9, 0, 9, 9, 9, 9, 0, 0, 9, 9, 9, 0, 9, 9, 9, 9, 9, 0, 9, 0, 9, 9, 9, 9, 0, 0, 9, 9, 0, 0, 0, 9, 0, 9, 9, 9, 0, 0, 9, 9, 0, 0, 9, 9, 9, 9, 9, 9, 9, 9, 0, 9, 9, 9 };

		public FixedDeleteStar ()
		{
		}

		protected override int ParticlePopTime {
			get {
				return 9;
			}
		}

		protected override int[] Delete()
		{
			return DeletePiece;
		}
	}
}
