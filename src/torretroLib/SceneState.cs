// SceneStateは名前空間を読み込まないファイルからも使われるので、全体で読み込む
global using torretroLib;

namespace torretroLib
{
	/// <summary>
	/// シーンの種類。SceneLoadManager.LoadNextSceneがシーン名に変換する。
	/// </summary>
	public enum SceneState
	{
		/// <summary>
		/// None is the zero value, so an unset SceneState field reads as None.
		/// </summary>
		None,
		Home,
		Load,
		Game,
		Gacha,
		Map,
		PartySelect,
		ScenarioSelect,
		Title,
		Prologue,
		Novel,
		UtageDialogue,
		Movie,
		DLSplash,
		WorldMap
	}
}
