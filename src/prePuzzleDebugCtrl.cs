/*
 * Debug screen that prepares and launches a puzzle stage. It reads the stage ID, leader skill,
 * Live2D character and rarity, and substitutes defaults for any that are missing. It requests the
 * stage file over HTTP, then builds the stage's API data by filling two text templates and parsing
 * the result as JSON. That data and the debug flags are stored in the shared SceneDataManager
 * stage data before puzzle_debug loads. isStart blocks overlapping starts and is cleared on each
 * failure path; isOK collects failures across the steps of one run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torretroLib;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using multi;

public class prePuzzleDebugCtrl : MonoBehaviour
{
	
	[Header("パズルデータ関係")]
	public TextAsset PuzzleAPITemplate;
	public TextAsset LeaderTemplate;
	public TextAsset SkillList;

	/// <summary>
	/// Placeholders in the text templates. The class slot and Live2D name are in the API template;
	/// the skill name and value are in the leader template.
	/// </summary>
	const string LEADERSKILL_CLASS = "#LEADERSKILL#";
	const string LEADERSKILL_NAME = "#LEADERSKILL_NAME#";
	const string LEADERSKILL_TYPE = "#LEADERSKILL_TYPE#";
	const string LEADERSKILL_VALUE = "#LEADERSKILL_VALUE#";
	const string LIVE2D_NAME = "#LIVE2DNAME#";

	[Header("入力関係")]
	public UnityEngine.UI.InputField StageIDInput;
	public Text LeaderSkillInput;
	public InputField LeaderSkillValue;
	public Text Live2dInput;
	public Text RarityInput;
	public Text RarityIdxInput;
	[Header("その他")]
	public Text ErrorLog;
	public GameObject GoPuzzleText;

	private bool isStart = false;
	private Dictionary<string, int> leaderSkillList;

	private bool isOK = true;
		
	void Start ()
    {
		// Restores the last stage ID that parsed successfully.
		StageIDInput.text = PlayerPrefs.GetString("debug_puzzle", string.Empty);

		if(SkillList != null)
		{
			leaderSkillListConstructer();
		}
		// Frees unused assets and runs two collections with a finalizer wait between them, so
		// objects released by finalizers are also collected.
		Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
	}

	private void OnEnable()
	{
		ErrorLog.text = string.Empty;
		isStart = false;
	}

	public void PuzzleStart()
	{
		if (isStart)
			return;
		isStart = true;
		ErrorLog.text = string.Empty;

		string StageID = string.Empty;
		string LeaderSKill = string.Empty;
		string Live2d = string.Empty;
        string rarity=string.Empty;

		if(string.IsNullOrEmpty(StageIDInput.text))
		{
			// An empty stage ID falls back to 1. The note stays in the log even though the run
			// continues.
			ErrorLog.text += "StageIdが入力されていません。1を選択します。" + "\n";
			StageID = "1";
		}
		else
		{
			StageID = StageIDInput.text;
		}

		// This is only a warning. An unlisted name is caught later when puzzleAPIMaker returns
		// null, while the placeholder "LeaderSkill" passes there as no skill.
		if(!leaderSkillList.ContainsKey(LeaderSkillInput.text))
		{
			ErrorLog.text += "leaderSkillが登録されていないようです。" + "\n";
		}

		if(Live2dInput.text.Equals("CharacterName"))
		{
			ErrorLog.text += "Live2dキャラクターが選択されていません。aoyamaを選択します。" + "\n";
			Live2d = "aoyama";
		}
		else
		{
			Live2d = Live2dInput.text;
		}

        if (RarityInput.text.Equals("Rarity"))
        {
            ErrorLog.text += "レア度が選択されていません。nを選択します。" + "\n";
            // Without a rarity, the prefix n is used with the selected index; for example, index
            // "1" gives "n1".
            rarity = "n" +RarityIdxInput.text ;
        }
        else
        {
            rarity = RarityInput.text + RarityIdxInput.text;
        }

        // Every input has a default, so the coroutine always starts.
        StartCoroutine(puzzleStartProcess(StageID, Live2d,rarity));
    }

	private IEnumerator puzzleStartProcess(string stageId, string characterName, string rarity)
	{		
		isOK = true;
		int stageID = 0;
		
		// For example, ID "12" gives "stage12.stg". The Live2D name joins the character and rarity
		// with an underscore.
		string stageName = "stage" + stageId +".stg";
        string live2dName = characterName + "_" + rarity;
        
		//puzzle読み込み
		yield return StartCoroutine (loadPuzzleData (stageName));

		// The ID is parsed only after the stage request, and it is saved for the next Start only
		// when it parses.
		try
		{
			stageID = int.Parse(stageId);
			PlayerPrefs.SetString("debug_puzzle",stageId);
		}
		catch
		{
			isOK = false;
			ErrorLog.text += "stageIDは数値を入力してください。" + "\n";
		}

		// isOK is false if either the stage request or the parse failed.
		if (isOK)
		{
			JSONNode apiJson = puzzleAPIMaker(LeaderSkillInput.text, live2dName);
			if (apiJson != null)
			{
				GoPuzzleText.SetActive(true);
				// The go-to-puzzle text shows for one second before the scene changes. isStart
				// stays set because the scene is left.
				yield return new WaitForSeconds(1f);
				GoPuzzleScene(stageID, apiJson, LeaderSkillInput.text);
			}
			else
			{
				ErrorLog.text += "予期せぬエラーです" + "\n";
				isStart = false;
			}
		}
		else
		{
			isStart = false;
		}
	}

	private IEnumerator loadPuzzleNeedData (string fileName)
	{
		// Opens the cached bundle for fileName and checks that it holds fileName plus ".json". A
		// missing file or asset clears isOK.
		using (WWW www = new WWW ("file://"+SceneDataManager.Instance.GameData.CachePath + fileName))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				var bundle = www.assetBundle;
				TextAsset data = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", fileName));
				if (data == null)
				{
					ErrorLog.text += fileName + " が見つかりませんでした" + "\n";
					isOK = false;
				}
				bundle.Unload(false);
			}
			else
			{
				ErrorLog.text += fileName + " が見つかりませんでした" + "\n";
				isOK = false;
			}
		}
	}

	private IEnumerator loadPuzzleData(string fileName)
	{
		// ステージ
		using (WWW www1 = new WWW("https://stages.example/Stages/" + fileName))
		{
			yield return www1;
			// Only the request's success is checked; the response body is not kept.
			if (!string.IsNullOrEmpty(www1.error))
			{
				ErrorLog.text += fileName + " が見つかりませんでした" + "\n";
				isOK = false;
			}
		}
	}

	private void leaderSkillListConstructer()
	{
		leaderSkillList = new Dictionary<string, int>();
		// One skill name per line, each with the default value 10. Duplicate lines are ignored,
		// and an empty line becomes its own key.
		string [] targets = SkillList.text.Replace("\r", string.Empty).Split('\n');
		for (var i = 0; i < targets.Length; i++)
		{
			if (!leaderSkillList.ContainsKey(targets[i]))			
				leaderSkillList.Add(targets[i],10);
		}
	}

	private JSONNode puzzleAPIMaker(string LeaderSkillName, string live2dName)
    {
        // Returns null for a name that is neither the placeholder "LeaderSkill" nor in the list.
        if (!LeaderSkillName.Equals("LeaderSkill") && !leaderSkillList.ContainsKey(LeaderSkillName)) return null;

        string template = PuzzleAPITemplate.text;
        string leaderSkill = LeaderTemplate.text;

        if (LeaderSkillName.Equals("LeaderSkill"))
        {
            // The placeholder means no leader skill, so the class slot becomes the JSON literal
            // null.
            leaderSkill = "null";
        }
        else
        {
            leaderSkill = leaderSkill.Replace(LEADERSKILL_NAME, LeaderSkillName);
            // The value written here is always the list default of 10. The number typed in
            // LeaderSkillValue is stored separately by GoPuzzleScene.
            leaderSkill = leaderSkill.Replace(LEADERSKILL_VALUE, leaderSkillList[LeaderSkillName].ToString());
        }

        template = template.Replace(LIVE2D_NAME, live2dName);
        // The leader text is inserted after the Live2D name is replaced, so a Live2D placeholder
        // inside the leader template stays unreplaced.
        template = template.Replace (LEADERSKILL_CLASS, leaderSkill);

        JSONNode json = JSONNode.Parse (template);

        return json;
    }


	private PartyInfo DefaultPartyInfo()
	{
		MemberInfo[] default_member = new MemberInfo[4]; 
		// Four members with character IDs 1, 8, 15 and 22. The second MemberInfo argument is 1
		// only for the first member.
		int[] default_charaId = new int[]{1,8,15,22}; 
		for(int i =0; i<4; ++i)
		{
			default_member[i] =  new MemberInfo(default_charaId[i], i==0 ? 1 : 0);             
		}
		
		return new PartyInfo (1, default_member);
	}


    public void partyLoadFinish(JSONNode data)
    {
        // A non-zero status is logged, but the party and card data are still applied.
        if (data["status"].AsInt != 0)
            Debug.LogError("fail to load Party");
            
        //パーティーデータセット
        SceneDataManager.Instance.PartyData.Init(data["party"]);
        
        //カードリストセット
        SceneDataManager.Instance.CardData.Init(data["cardList"]);
    }
   
    void GoPuzzleScene(int stageId, JSONNode apiData, string leaderSkillName)
    {
        SceneDataManager.Instance.StageData.isDebug = true;
        SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
        SceneDataManager.Instance.StageData.leaderskill = leaderSkillName;
       	// リーダースキル入力されていない場合はデフォルト値
      	if(string.IsNullOrEmpty(LeaderSkillValue.text))
      	{
    		// With no typed value, a listed skill gets its default of 10. An unlisted name,
    		// including "LeaderSkill", leaves leaderskillnumber unchanged.
    		if(leaderSkillList.ContainsKey(leaderSkillName))
    			SceneDataManager.Instance.StageData.leaderskillnumber = int.Parse(leaderSkillList[leaderSkillName].ToString());
      	}
       	else
    		SceneDataManager.Instance.StageData.leaderskillnumber = int.Parse(LeaderSkillValue.text);

        SceneDataManager.Instance.StageData.isClear = 1;
        SceneDataManager.Instance.StageData.DebugStageNum = stageId;
        SceneDataManager.Instance.StageData.puzzleData = apiData;
        // An existing party is kept; the default party is used only when none is set.
        if (SceneDataManager.Instance.StageData.party == null)
        {
            SceneDataManager.Instance.StageData.party = DefaultPartyInfo();
        }
        SceneManager.LoadScene("puzzle_debug");
    }
}
