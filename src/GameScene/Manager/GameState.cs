namespace GameScene.Manager
{
	/// <summary>
	/// State of the puzzle scene, held in GameManager.curState. Swaps are taken only in Playing;
	/// Win and Lose stop the turn hooks and the timer.
	/// </summary>
	public enum GameState
	{
		Playing,
		Skill,                  //スキル演出中
		Lose,
		Win,
		DropAndSpawn,           //時間切れ後、落下と補充が終わるのを待つ
		Pause,
		WaitingInputInSkill,    //スキルの対象をタップ・ドラッグで選択中
		Tutorial,
	}
}
