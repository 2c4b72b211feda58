namespace multi
{
	/// <summary>
	/// Where a Live2D model is shown; picks the "home" or "game" motion set and the idle behaviour.
	/// </summary>
	[System.Flags]
	public enum Live2dState
	{
		Home = 1,
		Game = 2
	}
}
