/*
 * Runs the gimmick tutorials and the story dialogue that the stage window on the same GameObject
 * starts. Gimmick tutorials take their file names from StageWindow.TutorialList, either for every
 * ID in the stage's comma-separated stage_gimic_id or for one target's list. They play through a
 * TutorialManager that is created on first use under the map window parent. The story dialogue
 * plays two dialogue files for the current map and stage behind a curtain. The private isTap flag
 * lets only one of these run at a time, and changeFlag locks and unlocks the stage window's
 * buttons around each run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// マップシーンでのストーリー説明、ギミック説明を行うクラスです。
/// </summary>
public class StartMapTutorial : MonoBehaviour
{
    /// <summary>
    /// プレハブがくっついてないです。後でスクリプトで置きます。
    /// </summary>
    [Header("Dialogueとチュートリアルが書いてあるよ！")]
    private TutorialManager MapTutorialManager;
    /// <summary>
    /// ストーリー説明で使うカーテンのImageです。
    /// </summary>
    public Image Curtain;
    /// <summary>
    /// ストーリー説明とギミック説明の呼び出し先です。
    /// </summary>
    private StageWindow stagewindow;
    /// <summary>
    /// ボタン等へのタップを制御するフラグです。
    /// </summary>
    private bool isTap;

    /// <summary>
    /// 事前処理に使う関数です。
    /// </summary>
    void Start ()
    {
        // Cached here; the other methods also fetch it lazily in case they run before Start.
        this.stagewindow = GetComponent<StageWindow>();
    }

    /// <summary>
    /// チュートリアルのファイルが存在するかどうかを返します。
    /// </summary>
    /// <returns>ファイルがあるかどうか。</returns>
    public bool isFileExist()
    {
        if (this.stagewindow == null)
        {
            this.stagewindow = GetComponent<StageWindow>();
        }

        // "3,7" gives {"3","7"}, and the loop returns true as soon as one ID has an entry in
        // TutorialList.
        string[] stageGimicID = this.stagewindow.m_stageInfo.stage_gimic_id.Split(',');

        if (stageGimicID.Length == 0)
        {
            return false;
        }
        // A parse failure, such as an empty or non-numeric ID, or a null TutorialList, lands in
        // catch and returns false.
        try
        {
            string[] filenames;
            for (int i = 0; i < stageGimicID.Length; i++)
            {
                if (this.stagewindow.TutorialList.TryGetValue(int.Parse(stageGimicID[i]), out filenames))
                {
                    return true;
                }
            }
        }
        catch
        {
            return false;
        }
        return false;
    }
    /// <summary>
    /// ギミック説明の呼び出し関数です。
    /// </summary>
    public void StartGimmickTutorial()
    {
        // The buttons are locked before the coroutine runs. It unlocks them when it ends or finds
        // no tutorial; they stay locked only if the tutorial manager cannot be created.
        this.changeFlag(false);
        StartCoroutine(ExecuteTargetTutorial());
    }
    /// <summary>
    /// ギミック説明の始めに呼ばれる関数です。ステージ情報から使用するチュートリアルのファイルを探して読み込みます
    /// </summary>
    /// <returns>処理を待機させます。</returns>
    public IEnumerator ExecuteTargetTutorial()
    {
        if (isTap)
        {
            yield break;
        }
        // Set before the first yield, so a second start in the same frame exits at the check
        // above.
        this.isTap = true;
        if (this.stagewindow == null)
        {
            this.stagewindow = GetComponent<StageWindow>();
        }

        string[] stageGimicID = this.stagewindow.m_stageInfo.stage_gimic_id.Split(',');
        if (stageGimicID.Length == 0)
        {
            // This exit and the one when the tutorial manager cannot be created leave isTap true,
            // which blocks later tutorials and dialogues from this component.
            yield break;
        }

        List<string> fileList = new List<string>();
        try
        {
            string[] filenames;
            // Files are collected in the order of the IDs, then in each CSV row's order; "3,7"
            // with 3 mapped to {a} and 7 to {b,c} plays a, b, c.
            for (int i = 0; i < stageGimicID.Length; i++)
            {
                if (this.stagewindow.TutorialList.TryGetValue(int.Parse(stageGimicID[i]), out filenames))
                {
                    for (int j = 0; j < filenames.Length; j++)
                    {
                        fileList.Add(filenames[j]);
                        Debug.Log("MapTutorial: filename: " + filenames[j]);
                    }
                }
            }
        }
        catch
        {
            Debug.Log("StartMapTutorial: Fail to Parse tutorialList");
            this.changeFlag(true);
            this.isTap = false;
            yield break;
        }
        // When no ID has tutorial files, the buttons are unlocked at once and nothing plays.
        if (fileList.Count == 0)
        {
            this.changeFlag(true);
            this.isTap = false;
            yield break;
        }
        if (this.MapTutorialManager == null)
        {
            // The manager is created once and reused by later runs of either overload.
            this.MapTutorialManager = MapUtil.CreatePrefab<TutorialManager>(
                "TutorialParent",
                MapSceneManager.manager.MapWindowParent,
                100);
        }
        if (this.MapTutorialManager == null)
        {
            yield break;
        }
        yield return StartCoroutine(this.MapTutorialManager.StartTutorial(fileList));
        // Frees assets the finished tutorial left without references.
        Resources.UnloadUnusedAssets();

        this.changeFlag(true);
        this.isTap = false;
    }
    /// <summary>
    /// 指定されたチュートリアルファイルでギミック説明を起動させます。
    /// </summary>
    /// <param name="file">ファイルネームを組み込んだstring配列</param>
    /// <returns></returns>
    public IEnumerator ExecuteTargetTutorial(string[] file)
    {
        if (isTap)
        {
            yield break;
        }
        this.isTap = true;
        // This overload locks the buttons itself, while the overload without parameters relies on
        // StartGimmickTutorial to lock them.
        this.changeFlag(false);

        List<string> fileList = new List<string>();
        for (int i = 0; i < file.Length; i++)
        {
            fileList.Add(file[i]);
        }
        if (this.MapTutorialManager == null)
        {
            this.MapTutorialManager = MapUtil.CreatePrefab<TutorialManager>(
                "TutorialParent",
                MapSceneManager.manager.MapWindowParent,
                100);
        }
        if (this.MapTutorialManager == null)
        {
            // This exit leaves isTap true and the buttons locked.
            yield break;
        }
        yield return StartCoroutine(this.MapTutorialManager.StartTutorial(fileList));
        Resources.UnloadUnusedAssets();

        this.changeFlag(true);
        this.isTap = false;
    }
    /// <summary>
    /// ストーリー説明を呼び出す関数です。
    /// </summary>
    public void StartDialogue()
    {
        // The buttons are locked before the coroutine runs; if another run holds isTap,
        // DialogueExecute exits at once and the buttons stay locked until that run unlocks them.
        this.changeFlag(false);
        StartCoroutine(DialogueExecute());
    }
    /// <summary>
    /// ストーリー説明のダイアログを呼び出してテキストを表示させます。
    /// </summary>
    /// <returns></returns>
    private IEnumerator DialogueExecute()
    {
        if (isTap)
        {
            yield break;
        }
        this.isTap = true;
        if (this.stagewindow == null)
        {
            this.stagewindow = GetComponent<StageWindow>();
        }

        int MapID = MapSceneManager.manager.mapCreator.Map.MapID;

        // SetDialogueName fills dialogueFileA and dialogueFileB, so it must run before they are
        // read below.
        multi.SceneDataManager.Instance.StageData.SetDialogueName(MapID, this.stagewindow.m_stageInfo.no);

        string fileNameA = multi.SceneDataManager.Instance.StageData.dialogueFileA;
        string fileNameB = multi.SceneDataManager.Instance.StageData.dialogueFileB;
        // Music is faded to 0 and the curtain fades in over 0.5 seconds; one frame is waited
        // before the first dialogue is created.
        MapSceneManager.manager.FadeBGM(0f);
        this.Curtain.gameObject.SetActive(true);
        this.Curtain.DOFade(1.0f, 0.5f);
        yield return new WaitForEndOfFrame();

        Dialogue.mDialogueManager objA = Instantiate(Resources.Load<Dialogue.mDialogueManager>("DialogueSet")) as Dialogue.mDialogueManager;
        // Dialogue A runs to its end before dialogue B is created.
        yield return StartCoroutine(objA.StartDialogue(fileNameA, false, false, false));
        Dialogue.mDialogueManager objB = Instantiate(Resources.Load<Dialogue.mDialogueManager>("DialogueSet")) as Dialogue.mDialogueManager;
        // Unlocking is tied to B's DialogueFinish event, so the buttons and isTap come back only
        // when that event fires.
        objB.DialogueFinish += () =>
        {
            // The curtain fades out over 0.2 seconds, and CurtainDestory then hides it.
            this.Curtain.DOFade(0f, 0.2f).OnComplete(CurtainDestory);
            MapSceneManager.manager.FadeBGM(1f);
            this.changeFlag(true);
            this.isTap = false;
        };
        yield return StartCoroutine(objB.StartDialogue(fileNameB, false, false, false));
    }
    /// <summary>
    /// カーテンを消す処理を行います。
    /// </summary>
    void CurtainDestory()
    {
        Curtain.gameObject.SetActive(false);
    }

    /// <summary>
    /// ボタン等へのフラグを操作します。
    /// </summary>
    /// <param name="flag">フラグ。</param>
    private void changeFlag(bool flag)
    {
        if (this.stagewindow == null)
        {
            this.stagewindow = GetComponent<StageWindow>();
        }
        // Needs a StageWindow on this GameObject and a CanvasGroup on its window. The
        // CanvasGroup's interactable flag blocks the window's UI, while the three buttons'
        // animations and the curtain's Button are switched separately.
        GetComponent<StageWindow>().win.GetComponent<CanvasGroup>().interactable = flag;
        this.stagewindow.DialogueButton.GetComponent<ButtonAnimation>().enabled = flag;
        this.stagewindow.GimmickButton.GetComponent<ButtonAnimation>().enabled = flag;
        this.stagewindow.AutoPartyButton.GetComponent<ButtonAnimation>().enabled = flag;
        this.stagewindow.Curtainobj.GetComponent<Button>().enabled = flag;
    }
}
