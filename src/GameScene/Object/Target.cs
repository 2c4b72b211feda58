namespace GameScene.Object
{
	//Tg(ターゲット)の添字
	public enum Target
	{
		a,
		b,
	}

	//Pa(パーティクル)の添字: Pa[0] is the hit particle
	public enum Particle
	{
		flame = 1,
	}

	//se(効果音)の添字: the first of audioClipFiles
	public enum Bgm
	{
		damage,
	}
}
