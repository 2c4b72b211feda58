namespace GameScene.Object
{
	/// <summary>
	/// Slots of a gimmick's sozai array. sozai[skill] holds the turns a skill keeps the gimmick
	/// waiting (the same slot 4 that FrozenWater and the bosses use).
	/// </summary>
	public static class SozaiType
	{
		public const int skill = (int)Sozai.skill;
	}

	public enum Sozai
	{
		skill = 4,
	}
}
