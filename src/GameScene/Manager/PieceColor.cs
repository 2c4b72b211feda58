namespace GameScene.Manager
{
	/// <summary>
	/// Piece states grouped by kind, to compare with Piece.State. The doughnuts are the four
	/// doughnut states; a rainbow can't be swapped with them because they have no colour.
	/// </summary>
	public static class PieceColor
	{
		public const PieceManager.PieceState Doughnut1 = PieceManager.PieceState.dount;
		public const PieceManager.PieceState Doughnut2 = PieceManager.PieceState.donutCube;
		public const PieceManager.PieceState Doughnut3 = PieceManager.PieceState.donutEater;
		public const PieceManager.PieceState Doughnut4 = PieceManager.PieceState.donutMark;
	}
}
