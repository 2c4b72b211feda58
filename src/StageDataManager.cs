/*
 * ScriptableObject asset that carries the settings of the stage about to be played: ids, costs,
 * debug switches, dialogue file names, party and raw stage data. InitStageData resets most of them
 * before a new stage is set up. SetDialogueName derives the two dialogue file names from a map id
 * and a number.
 */
using SimpleJSON;

using torretroLib;
using multi;

using UnityEngine;

using LitJson;

[CreateAssetMenu]
public class StageDataManager : ScriptableObject {

	public int stageID = 0;
	public int isClear = 0;
	public int isConversation = 0;
	public int MapId = 1;
	public int MapIconPos = 0;
	public int DebugStageNum = 0;

	public string EventPuzzleBGName = string.Empty;
	public string PuzzleBGMName = string.Empty;

	public bool isFukki = false;
	public bool isDebug = false;
	public bool isSkillDebug = false;
	public bool isLeaderSkillDebug = false;
	/// <summary>
	/// These two switches are static, so they are shared by every instance rather than stored per
	/// asset.
	/// </summary>
	public static bool isAutomaticPlay = false;
	public static bool isAutomaticSusumu = false;

	public int ConstHeart = 1;
	public int isRestart = 1;

	public int stageNo = 1;   //  Stage番号

	public int ContinueCrystal = 1;
	public int ContinueMove = 1;

	public int StageType = 1;
	[Header("デバッグ用")]
	public int[] partyDebug = new int[4];
	public string dialogueFileA;
	public string dialogueFileB;

	public JSONNode puzzleData;

	public byte[] stageDataBytes;

	public string updateJson;

	public PartyInfo party;
	public string leaderskill;
	public int leaderskillnumber;
	/// <summary>
	/// Several reset values differ from the initializers: ConstHeart, ContinueCrystal and StageType
	/// become 0, and isFukki becomes true. isRestart, ContinueMove, party, puzzleData, leaderskill
	/// and updateJson are left as they were.
	/// </summary>
	public void InitStageData() {

		MapId = 1;
		stageID = 0;
		isClear = 0;
		ConstHeart = 0;

		ContinueCrystal = 0;

		StageType = 0;
		MapIconPos = 0;
		DebugStageNum = 0;

		isConversation = 0;

		stageNo = 0;

		isDebug = false;
		isSkillDebug = false;
		isLeaderSkillDebug = false;
		isAutomaticPlay = false;
		isAutomaticSusumu = false;

		dialogueFileA = string.Empty;
		dialogueFileB = string.Empty;

		EventPuzzleBGName = string.Empty;

		isFukki = true;
		PuzzleBGMName = "norinori3";
		stageDataBytes = null;
	}

	/// <summary>
	/// For example, MapID 2 and No 15 give "dia2_15a" and "dia2_15b".
	/// </summary>
	public void SetDialogueName(int MapID, int No){
		dialogueFileA = "dia" + MapID + "_" + No + "a";
		dialogueFileB = "dia" + MapID + "_" + No + "b";
	}
}
