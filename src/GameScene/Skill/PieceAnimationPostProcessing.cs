namespace GameScene.Skill
{
	/// <summary>
	/// Called by JumpAnimation and ShakeAnimation after the last piece's animation when no skill
	/// is attached to them.
	/// </summary>
	public delegate void PieceAnimationPostProcessing();
}
