/*
 * Fixed pattern whose table holds only 0 and 9. With four waves, only the zero cells are
 * collected, all in the first wave.
 */
using GameScene.Object;

namespace GameScene.Skill
{
	public class FixedDeleteMiddleCircle : FixedDelete
	{
		/// <summary>
		/// Has 81 entries, so the grid must have no more than 81 cells.
		/// </summary>
		int[] DeletePiece = new int[81]{ 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 0, 0, 0, 9, 9, 9, 9, 9, 0, 9, 9, 9, 0, 9, 9, 9, 9, 0, 9, 9, 9, 0, 9, 9, 9, 9, 0, 9, 9, 9, 0, 9, 9, 9, 9, 9, 0, 0, 0, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };

		public FixedDeleteMiddleCircle ()
		{

		}

		protected override int ParticlePopTime {
			get {
				return 4;
			}
		}

		protected override int[] Delete()
		{
			return DeletePiece;
		}
	}
}
