namespace GameScene.Skill
{
	/// <summary>
	/// Particle numbers of the leader skill effects, for InstantiateParticle and LoadParticle
	/// (the same numbers as LeaderSkill.ParticleNumber).
	/// </summary>
	public static class PARTICLE
	{
		public const int GET = 35;  //良い効果
		public const int UP = 83;   //パワーアップ
		public const int BAD = 58;  //悪い効果
		public const int HEAL = 43; //回復
	}
}
