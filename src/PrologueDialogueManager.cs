using UnityEngine;
using System.Collections;
using multi;
using Dialogue;
using SimpleJSON;

/// <summary>
/// Driver of the PrologueDialogue scene, which tutorial steps 1, 4 and 6 of
/// SceneLoadManager.LoadTutorial enter: plays that step's part of the opening story, then goes on
/// to the next step (Title, Movie, Puzzle).
/// </summary>
public class PrologueDialogueManager : MonoBehaviour
{
	/// <summary>
	/// The sheets PrologueManager plays in one go for a returning player, split over the steps.
	/// </summary>
	private string[] getSheets(int progress)
	{
		switch (progress)
		{
			case 1: return new string[] { "main0_1a", "main0_1a1" };
			case 4: return new string[] { "main0_1b" };
			case 6: return new string[] { "main0_1b1" };
		}
		return new string[0];
	}

	IEnumerator Start()
	{
		int progress = SceneLoadManager.Instance.tutorialProgress;
		SceneLoadManager.Instance.FinishLoadScene(false);

		mDialogueManager dialogueSet = Resources.Load<mDialogueManager>("DialogueSet");
		foreach (string sheet in getSheets(progress))
		{
			if (dialogueSet == null)
			{
				break;
			}
			mDialogueManager dialogue = Instantiate(dialogueSet);
			yield return StartCoroutine(dialogue.StartDialogue(sheet, false));
			DestroyImmediate(dialogue.gameObject);
		}

		if (progress == 6)
		{
			// On an API error the error window is open and step 7 does not start.
			yield return StartCoroutine(setUpTutorialStage());
			if (!stageReady)
			{
				yield break;
			}
		}

		SceneLoadManager.Instance.tutorialProgress = progress + 1;
		SceneLoadManager.Instance.LoadTutorial();
	}

	// Set when step 7's stage is ready to play.
	private bool stageReady;

	/// <summary>
	/// Step 7 plays the tutorial stage (stage 0, the id StageDataManager.InitStageData leaves), set up as the map
	/// sets up a stage: party and cards (partyListAPI), the stage file, then puzzleStartAPI.
	/// </summary>
	IEnumerator setUpTutorialStage()
	{
		StageDataManager stageData = SceneDataManager.Instance.StageData;
		PartyDataManager partyData = SceneDataManager.Instance.PartyData;
		JSONNode answer = null;
		yield return StartCoroutine(NetworkManager.Post(data => answer = data, MapUtil.PartyListAPIForm, MapUtil.PARTY_API, 0));
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(answer, SceneState.None, string.Empty, MapUtil.PARTY_API))
		{
			yield break;
		}
		partyData.Init(answer["party"]);
		SceneDataManager.Instance.CardData.Init(answer["cardList"]);

		stageData.stageID = 0;
		using (WWW www = new WWW(MapUtil.STAGEDATA_PATH + stageData.stageID + ".stg"))
		{
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				SceneDataManager.Instance.checkError.NetWorkErrorCheck(www.error);
				yield break;
			}
			stageData.stageDataBytes = www.bytes;
		}
		stageData.party = partyData.PartyInfo[partyData.SelectedParty];
		stageData.isClear = 0;
		stageData.isConversation = 1;
		stageData.MapId = 1;
		stageData.EventPuzzleBGName = string.Empty;
		stageData.PuzzleBGMName = MapUtil.DEFAULT_PUZZLE_MUSIC;

		int[] party = new int[4];
		for (int i = 0; i < 4; i++)
		{
			party[i] = stageData.party.member[i].uuid;
		}
		Hashtable param = new Hashtable() { { "party", party }, { "mapId", stageData.MapId }, { "stageId", stageData.stageID }, { "retry", 0 } };
		WWWForm form = new WWWForm();
		form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
		form.AddField("params", LitJson.JsonMapper.ToJson(param));
		answer = null;
		yield return StartCoroutine(NetworkManager.Post(data => answer = data, form, MapUtil.PUZZLE_API, 0));
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(answer, SceneState.None, string.Empty, MapUtil.PUZZLE_API))
		{
			yield break;
		}
		SceneDataManager.Instance.PlayerData.CurHeart = answer["player"]["heart"].AsInt;
		stageData.puzzleData = answer;
		stageReady = true;
	}
}
