/*
 * Plays five dialogue sets in order when the scene starts, after hiding the scene-transition
 * effect. Each set is made from the DialogueSet prefab, its mDialogueManager.StartDialogue
 * coroutine is awaited, and the copy is destroyed before the next one is made. When all five have
 * finished, the story is marked as seen in PlayerPrefs and in the player data held in memory.
 * Substory data is then fetched and the scenario select scene is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dialogue;


public class UtageDialogueManager : MonoBehaviour
{
	private bool finisheLoad = false;
    [SerializeField]
    private GameObject canvas;

    [SerializeField]
    private GameObject DialogueSet;

    public string SheetName = "main0_1b";


    void Start()
	{
		// 画面遷移エフェクトを隠す
		multi.SceneLoadManager.Instance.FinishLoadScene (false);

        Debug.Log("UtageDialogueManager: Start");

		// ダイアログの再生開始
		StartCoroutine(StartDialogue ());
	}

	// ダイアログを順次再生
	IEnumerator StartDialogue ()
	{		
        // Every sheet gets a fresh copy, and DestroyImmediate removes it at once so that two sets
        // never exist together.
        GameObject dia_1 = GameObject.Instantiate(DialogueSet);
        yield return StartCoroutine(dia_1.GetComponent<mDialogueManager>().StartDialogue("utage_dialogue1", false, false, false));
        GameObject.DestroyImmediate(dia_1);

        GameObject dia_2 = GameObject.Instantiate(DialogueSet);
        yield return StartCoroutine(dia_2.GetComponent<mDialogueManager>().StartDialogue("utage_dialogue2", false, false, false));
        GameObject.DestroyImmediate(dia_2);

        GameObject dia_3 = GameObject.Instantiate(DialogueSet);
        yield return StartCoroutine(dia_3.GetComponent<mDialogueManager>().StartDialogue("utage_dialogue3", false, false, false));
        GameObject.DestroyImmediate(dia_3);

        GameObject dia_4 = GameObject.Instantiate(DialogueSet);
        yield return StartCoroutine(dia_4.GetComponent<mDialogueManager>().StartDialogue("utage_dialogue4", false, false, false));
        GameObject.DestroyImmediate(dia_4);

        GameObject dia_5 = GameObject.Instantiate(DialogueSet);
        yield return StartCoroutine(dia_5.GetComponent<mDialogueManager>().StartDialogue("utage_dialogue5", false, false, false));
        GameObject.DestroyImmediate(dia_5);


        // ストーリー閲覧済みにセットし保存しておく
        PlayerPrefs.SetInt ("isutageloadend", 1);
        // This is reached only after all five dialogues end, so leaving the scene earlier stores
        // no flag.
        multi.SceneDataManager.Instance.PlayerData.isUtageLoadEnd = 1;
        Debug.Log("ストーリーのデータを書き込んだ");


        // チュートリアル後はシナリオ選択シーンに飛ばす
        SubstoryDataSender.Fetch();
        // Fetch is called before the scene change, and the flag is set for the next scene to read.
        SubstoryDataSender.characterIsSpecified = true;
        multi.SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
	}
}
