/*
 * ScriptableObject asset that holds the player's currencies, stamina timer, progress and profile
 * names. Init overwrites these from a server JSON node. When PlayerPrefs has no recorded name yet,
 * it asks the scene data manager to save the names.
 */
using SimpleJSON;

using torretroLib;
using multi;

using UnityEngine;


[CreateAssetMenu]
public class PlayerDataManager : ScriptableObject {

	public string Did = string.Empty;
	public string Uid = string.Empty;

	public int isPuzzleReplay = 0;
	public int isInfo = 0;
	[Header("状態")]
	public int CurCrystal = 0;
	public int CurEvi = 0;
	public int CurHeart = 0;
	public int HeartCurSeconds = 0;
	public int StageNow = 0;
	public int CurStar = 0;
	public int CurEventPoint;
	public string PointCurrencyName;
	public int TotalEventPoint;
	public int isTransfer = 0;
	public int isUtageLoadEnd = 0;
	public int isTutorial = 0;

	[Header("ユーザー設定")]
	public string LastName = string.Empty;
	public string FirstName = string.Empty;
	public string NickName = string.Empty;
	public string BirthDay = string.Empty;

	/// <summary>
	/// All three volumes start at half.
	/// </summary>
	public float BGMVolume = 0.5f;
	public float SEVolume = 0.5f;
	public float VoiceVolume = 0.5f;

	public string homeChara = "aoyama_n1";

	public string HeartCurTime = string.Empty;
	public void Init(JSONNode data) {
		

		FirstName = (string)data["firstName"];
		LastName = (string)data["lastName"];
		NickName = (string)data["name"];

		CurCrystal = data["crystal"].AsInt;
		CurEvi = data["evi"].AsInt;
		CurHeart = data["heart"].AsInt;

		// Stored as the spendable balance; for example, eventPoint 500 with costEventPoint 120
		// gives 380.
		CurEventPoint = data["eventPoint"].AsInt - data["costEventPoint"].AsInt;

		HeartCurSeconds = data["heartCureSeconds"].AsInt;
		HeartCurTime = (string)data["heartCureTime"];

		StageNow = data["stageNow"].AsInt;
		CurStar = data["start"].AsInt;
		
		// Joins month and day with the Japanese month and day markers; for example, 4 and 12 give
		// "4月12日".
		BirthDay = (string)data["birthMonth"] + "月" + (string)data["birthDay"] + "日";

		// Saves the names when the "uid" or "first" preference is missing or empty, which covers a
		// first launch.
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("uid", string.Empty)) ||
			string.IsNullOrEmpty(PlayerPrefs.GetString("first", string.Empty)) ||
			!PlayerPrefs.HasKey("first")) {
			Debug.Log("<color=\"red\">Saved</color>");
			torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.SaveName(FirstName, LastName, NickName);
		}

	}
}
