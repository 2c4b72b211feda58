/*
 * Debug screen inside the puzzle scene that fires one sub skill on demand. The skill name is
 * loaded as a prefab and instantiated. The shared settings in StageManager.SubSkill[0] are then
 * filled in before SubSkillPerformance plays the skill. Allowed names come from a text list with
 * one name per line. A subscription checks the game state every frame and, three seconds after a
 * win, clears caches and loads pre_puzzle_debug. isSkillDebugProcess allows one performance at a
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using multi;
using LoadAsset;
using torretroLib;
using GameScene.Skill;
using GameScene.Manager;


public class PuzzleSubSkillDebug : MonoBehaviour
{
	public TextAsset SkillList;
	public Text SubSkillName;
	public Text StageIdText;
	public Text ErrorText;

	[Header("サブスキル関係")]
	public GameObject SkillAnimationManager;
	public SubSkillPerformance SubSkillPerform;

	private bool isSkillDebugProcess = false;
	private string errorMessage="スキルが読み込めませんでした： ";
	private string errorMessage2 = "サブスキルリストに登録されていませんでした：　";
	/// <summary>
	/// Maps each skill name to its default effect value; every listed name maps to 10.
	/// </summary>
	private Dictionary<string, int> subskillList;
	private SubSkill DebugSubSkill;

	[SerializeField]
	UnityEngine.UI.InputField EffectValueField;

	void Start () 
	{
		if (SkillList != null)
		{
			subSkillListConstructer();
		}

		ErrorText.text = string.Empty;
		StageIdText.text = "Stage"+SceneDataManager.Instance.StageData.DebugStageNum.ToString();

		//debug用　puzzleシーンに戻す
		this.UpdateAsObservable()
			.Select(_=>GameManager.curState)
			.Where(state=>state == GameState.Win)
			.Delay(TimeSpan.FromSeconds(3))
			.Subscribe(_=> GoBackDebugScene())
			.AddTo(this);

        if (EffectValueField != null) {
            // Restricts typing to integers, matching the int.Parse of this field in
            // setUpSubSkillInfo.
            EffectValueField.contentType = InputField.ContentType.IntegerNumber;
        }
    }
	
	public void GoSkillDebug()
	{
		if (isSkillDebugProcess)
			return;

		isSkillDebugProcess = true;
		ErrorText.text = string.Empty;

		StartCoroutine(SubSkillDebugProcessCo());
	}

	public void GoBackDebugScene()
	{
		// Releases particles, sound effects, caches, Live2D and save data before the scene
		// changes.
		PieceManager.action.DeleteParticle();
		AudioManager.audioManager.SeUnload();

		//メモリ開放
		PieceManager.action.DeleteCache();	
		Live2dController.Instance.DeleteLive2D();
		TorretroSaveDataSchema.instance.DeleteData();

		SceneManager.LoadScene("pre_puzzle_debug");
	}

	private IEnumerator SubSkillDebugProcessCo ()
	{
		string selectedSubSkillName = SubSkillName.text;

		// Sets DebugSubSkill, or sets it to null and logs an error when the prefab or its SubSkill
		// component is missing.
		loadSubSkillObj(selectedSubSkillName);

		if (DebugSubSkill == null)
		{
			isSkillDebugProcess = false;
			yield break;
		}
		
		setUpSubSkillInfo(selectedSubSkillName);
		// setUpSubSkillInfo reports an unlisted name only through ErrorText, which GoSkillDebug
		// cleared, so any text here stops the run.
		if(!string.IsNullOrEmpty(ErrorText.text))
		{
			isSkillDebugProcess = false;
			yield break;
		}
		//performance開始
		yield return StartCoroutine(SubSkillPerform.SubSkillPerformanceStart(DebugSubSkill,0));

		isSkillDebugProcess = false;
	}	

	private void subSkillListConstructer()
	{
		subskillList = new Dictionary<string, int>();
		// Carriage returns are stripped so that CRLF line endings do not end up in the keys.
		// Duplicate lines keep one entry, and an empty line becomes a key.
		string [] targets = SkillList.text.Replace("\r", string.Empty).Split('\n');

		for (var i = 0; i < targets.Length; i++)
		{
			if (!subskillList.ContainsKey(targets[i]))			
				subskillList.Add(targets[i],10);
		}
	}

	private void loadSubSkillObj(string subskillName)
	{
		GameObject obj = Resources.Load<GameObject> ("Prefabs/subSkill/" + subskillName);
		if(obj)
		{
			var monoObj = obj.GetComponent<GameScene.Skill.SubSkill>();
			if(monoObj)
			{
				// Instantiate clones the prefab's object, so the prefab asset is left unchanged.
				// The clone receives the scene's animation manager.
				DebugSubSkill = GameObject.Instantiate(monoObj);
				DebugSubSkill.SkillAnimationmanager = SkillAnimationManager;
			}
			else
			{
				ErrorText.text += errorMessage + subskillName;
				DebugSubSkill = null;
			}
		}
		else
		{
			ErrorText.text += errorMessage + subskillName;
			DebugSubSkill = null;
		}
	}

	private void setUpSubSkillInfo(string subskillName)
	{
		if(subskillList.ContainsKey(subskillName))
		{
			// Slot 0 is overwritten with a fixed character name and a display name built from the
			// skill name.
			StageManager.SubSkill[0].charaname = "aoyama_ssr1";
            StageManager.SubSkill[0].subSkillName ="デバッグスキル発動！：" + subskillName;
			// 効果値入力されていない場合はデフォルト値
			if(EffectValueField != null && !string.IsNullOrEmpty(EffectValueField.text))
				StageManager.SubSkill[0].efValue = int.Parse(EffectValueField.textComponent.text);
			else
				StageManager.SubSkill[0].efValue = subskillList[subskillName];
		}
		else
		{
			// No slot is changed for an unlisted name.
			ErrorText.text += errorMessage2 + subskillName;
		}
	}
}
