/*
 * Holds plain data assets: mainStory is the row table a dialogue script is loaded into, and
 * GameDataManager keeps paths, bundle references and server settings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// mDialogueManager treats rows with order 0 as BGM headers, reading type as a BGM name and wait as
/// its number.
/// </summary>
public class mainStory : ScriptableObject
{
	[System.Serializable]
	public class Param
	{
		public int order;
		public string position;
		public string type;
		public string templateName;
		public string animation;
		public double wait;
		public string text;
		public string talker;
	}
	public List<Param> param = new List<Param>();
}
/// <summary>
/// ゲーム内のデータを管理する
/// </summary>
[CreateAssetMenu]
public class GameDataManager : ScriptableObject
{
	public string					Path { get; set; }

	public string NowHourName;
	public string CachePath;
	public string DLURLPath;
	public int		Review			= 0; // レビュー用に、ダウンロード速度を上げる

	public List<LoadAsset.BundleFileRef> BundleFile = new List<LoadAsset.BundleFileRef>();
	public List<string> KeyNames = new List<string>();

	/// <summary>
	/// APIのURL
	/// </summary>
	public string APIURL = "https://api-dev.example/index.php/game/";
	// ディレクトリ先指定
	public bool loadToUtage = false;
	/// <summary>
	/// 開発用サーバーに使用するバージョン
	/// </summary>
	public string DebugAppVersion = "1.1.0";

	/// <summary>
	/// 開発サーバー用かどうか
	/// </summary>
	public bool StateDev
	{
		get
		{
			Debug.Log("API : " + APIURL);
			// True only while APIURL still equals its initial value; each read also writes the URL
			// to the log.
			if (APIURL == "https://api-dev.example/index.php/game/") { return true; }
			return false;
		}
	}

	public string GetBgName()
	{
		string bgName = "Bg";
		// A NowHourName of noon maps to morning, giving Bgmorning, while night gives Bgnight.
		bgName = bgName + (NowHourName == "noon" ? "morning" : NowHourName);

		return bgName;
	}
}
