/*
 * A static hand-off read by the sub-story select scene; its values outlive scene loads because
 * they are static fields.
 */
using UnityEngine;

/// <summary>
/// サブストーリー選択シーンへ渡す情報。どのキャラクターのどのシナリオを開いて起動するか。
/// </summary>
public static class SubstoryDataSender
{
	public enum ScenarioType
	{
		Normal,
		Kizuna,
		Event
	}

	/// <summary>キャラクターを指定して起動するか</summary>
	public static bool characterIsSpecified;
	/// <summary>指定するキャラクター</summary>
	public static int characterId;
	/// <summary>開くシナリオの種類</summary>
	public static ScenarioType scenarioType;

	/// <summary>
	/// 最後に選んだキャラクター(PlayerPrefs "substoryCharacterID")を読み込み、指定を解除する。
	/// キャラクターを指定して戻る時は、呼び出し側がこの後で characterIsSpecified を立てる。
	/// </summary>
	public static void Fetch()
	{
		// Falls back to character 1 when nothing has been saved; scenarioType is left as it was.
		characterId = PlayerPrefs.GetInt("substoryCharacterID", 1);
		characterIsSpecified = false;
	}

	/// <summary>
	/// 現在の内容をログに出す
	/// </summary>
	public static void Display()
	{
		Debug.Log("SubstoryDataSender: characterIsSpecified = " + characterIsSpecified + ", characterId = " + characterId + ", scenarioType = " + scenarioType);
	}
}
