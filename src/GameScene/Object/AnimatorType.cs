namespace GameScene.Object
{
	/// <summary>
	/// Indexes into PieceManager's animator list, for PieceManager.GetAnimator.
	/// </summary>
	public static class AnimatorType
	{
		public const int CUBE = 0;        //cube_controller
		public const int CRACKER = 8;     //cracker_controller
		public const int DONUTEATER = 10; //footmark_controller: the eater walks to the donut marks
	}

	public static class AnimatorId
	{
		public const int Bike = 5;        //bike_controller
	}

	/// <summary>
	/// Animators of the gimmicks that fill and empty ("FeedIn"/"FeedOut") or drop a beam.
	/// </summary>
	public enum PlugType
	{
		throne = 3,     //beam_controller
		sink_out = 11,  //water_controller
	}
}
