namespace GameScene.Object
{
	/// <summary>
	/// Piece data ids (as in PieceManager.SummonType) that gimmicks turn a cell into.
	/// </summary>
	public enum PieceSpecial
	{
		normal = 1, //通常ピース(ao); randomPiece falls back to the same id
		magma = 82, //LavaFloor
	}
}
