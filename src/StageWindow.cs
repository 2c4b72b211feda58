/*
 * Fills and shows the stage information window on the map. Awake starts a coroutine that loads a
 * CSV from a cached asset bundle into TutorialList, which maps an ID to tutorial file names.
 * StageWindowSetting copies the stage number, limit type, stars, high score, heart cost and
 * mission targets from a MapStage into the UI, picks which buttons show, and opens the window.
 * setTargetObj binds each mission target to its tutorial files, and StartMapTutorial on the same
 * object reads m_stageInfo and TutorialList for the gimmick and story buttons. GoPuzzleButton
 * either starts the puzzle or shows the SkillWarningWin, and ClearStageWindow tears everything
 * down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Dialogue;
using multi;
using torretroLib;

/// <summary>
/// マップシーンのバトルの説明ウィンドウに関するすべての処理を行うクラスです。
/// </summary>
public class StageWindow : MonoBehaviour
{
    /// <summary>
    /// 現戦闘の情報を格納するクラスです。
    /// </summary>
    [System.NonSerialized]
    public MapStage m_stageInfo;
    /// <summary>
    /// パーティ選択パーツを制御するクラスです。
    /// </summary>
    public MapPartySelect mapPartySelect;
    /// <summary>
    /// ウィンドウのアニメーションを制御するクラスです。
    /// </summary>
    public WindowAnimation win;
    /// <summary>
    /// チュートリアルファイルが記入されたcsvファイル。
    /// </summary>
    [Header("tutorial")]
    public TextAsset TutorialFileList;
    /// <summary>
    /// マップチュートリアルファイルが記入されたcsvファイル。
    /// </summary>
    public TextAsset TargetFileList;
    /// <summary>
    /// ギミック説明ボタンに対応するオブジェクトです。
    /// </summary>
    public GameObject GimmickButton;
    /// <summary>
    /// ストーリー説明ボタンに対応するオブジェクトです。
    /// </summary>
    public GameObject DialogueButton;
    /// <summary>
    /// スキャンパーティボタンに対応するオブジェクトです。
    /// </summary>
    public GameObject AutoPartyButton;
    /// <summary>
    /// パズル開始ボタンに対応するオブジェクトです。
    /// </summary>
    public GameObject PuzzleButton;
    /// <summary>
    /// カードドロップ情報に対応するオブジェクトです。
    /// </summary>
    public GameObject DropCardImg;
    /// <summary>
    /// ミッション文を表示するオブジェクトです。
    /// </summary>
    [Header("StageWindow Obj")]
    public GameObject Target1obj;
    /// <summary>
    /// 考え方がわからないので、場合別でOBJを用意しています。
    /// </summary>
    public GameObject Target2obj;
    /// <summary>
    /// 上の↑と同じです。
    /// </summary>
    public GameObject Target3obj;
    /// <summary>
    /// カーテンオブジェクトです(ストーリーチュートリアルで使用)。
    /// </summary>
    public GameObject Curtainobj;
    /// <summary>
    /// ゲームタイプを表示するオブジェクトです。
    /// </summary>
    public GameObject StageTypePrefab;
    /// <summary>
    /// ハイスコアを表示するオブジェクトです。
    /// </summary>
    public GameObject ScorePrefab;
    /// <summary>
    /// ゲームタイプを表現するスプライトです。
    /// </summary>
    [Header("StageWindow Img")]
    public Sprite[] StageTypeImg;
    /// <summary>
    /// 長押しを表現するImageです。
    /// </summary>
    public Image LongTapImg;
    /// <summary>
    /// ステージを表示するオブジェクトのテキストです。
    /// </summary>
    [Header("Font")]
    public Text StageNumText;
    /// <summary>
    /// ゲームタイプを表示するオブジェクトのテキストです。
    /// </summary>
    public Text GameTypeText;
    /// <summary>
    /// ハイスコアを表示するオブジェクトのテキストです。
    /// </summary>
    public Text HighScoreText;
    /// <summary>
    /// ステージのハートを表示するオブジェクトのテキストです。
    /// </summary>
    public Text ConstHertText;
    /// <summary>
    /// ステージウィンドウの二番目のアニメーションです。
    /// </summary>
    [Header("SecondAnimation")]
    public CanvasGroup second;
    /// <summary>
    /// ギミックを使うカードの一覧窓を制御するクラスです。
    /// </summary>
    [Header("Check Gimmicks")]
    public SkillWarningWin warningWin;
    /// <summary>
    /// targetIDに対応したスプライトを格納するための入れ物です。
    /// </summary>
    private Dictionary<int, Sprite> targetBox;
    /// <summary>
    /// プレイヤー情報が格納してあるクラスです。
    /// </summary>
    private PlayerDataManager playerData;
    /// <summary>
    /// 戦闘に必要なスタミナです。
    /// </summary>
    private int need_heart;
    /// <summary>
    /// チュートリアル情報が格納してあるDictionaryです。
    /// </summary>
    public Dictionary<int, string[]> TutorialList;
    /// <summary>
    /// チュートリアルファイル名のリストです。
    /// </summary>
    private List<string> TutorialFileNames = new List<string>();

    /// <summary>
    /// 3秒だけ処理を待機させるための共通の変数です。
    /// </summary>
    private WaitForSeconds threeWait = new WaitForSeconds(3);

    /// <summary>
    /// 内容を非同期で読み込みします。
    /// </summary>
    private void Awake()
    {
        this.transform.parent.gameObject.SetActive(true);
        // TutorialList stays null until this coroutine's bundle request finishes, and setTargetObj
        // calls TryGetValue on it, so StageWindowSetting must not run before then.
        StartCoroutine(this.tyingTargetID2Img());
        // The warning window stays hidden until GoPuzzleButton finds gimmick cards in the selected
        // party.
        this.warningWin.gameObject.SetActive(false);
        playerData = SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData;
    }
    /// <summary>
    /// ターゲットIDとスプライトを結びつけます。
    /// </summary>
    /// <returns></returns>
    private IEnumerator tyingTargetID2Img()
    {
        //コレクションの作成
        string tutorialFileName = "tutorial_list";
        // The bundle "tutorial_list" is read from CachePath and is expected to hold
        // "tutorial_list.csv".
        using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + tutorialFileName))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                TutorialFileList = bundle.LoadAsset<TextAsset>(string.Format("{0}.csv", tutorialFileName));
                // Unload(false) keeps the loaded TextAsset usable after the bundle is released.
                bundle.Unload(false);
            }
            else
            {
                // On failure TutorialFileList keeps its inspector value, and that value is parsed
                // below instead.
                Debug.LogError("StageWindow: ");
                print("Fail to Load: " + tutorialFileName);
            }
        }
        // A fresh dictionary is built each run; with no CSV at all it stays empty rather than
        // null.
        TutorialList = new Dictionary<int, string[]>();
        if (this.TutorialFileList != null)
        {
            // Each CSV line is id,file1,...,fileN, plus one last field that is dropped. "5,a,b,"
            // gives key 5 with {a,b}. Blank lines are skipped. A non-numeric id makes
            // int.Parse throw, and a repeated id makes Add throw, which stops the rest of the
            // table from loading.
            foreach (string tutorialFile in TutorialFileList.text.Split('\n'))
            {
                string[] filename = tutorialFile.Split(',');
                // A line with only one field, such as a blank line, is skipped.
                if (filename.Length < 2)
                {
                    continue;
                }
                string[] addFile = new string[filename.Length - 2];
                for (int j = 1; j < filename.Length - 1; j++)
                {
                    if (filename[j] != null)
                    {
                        addFile[j - 1] = filename[j];
                    }
                }
                this.TutorialList.Add(int.Parse(filename[0]), addFile);
            }
        }
        else
        {
            Debug.LogWarning("StageWindow: TutorialFileList is null");
        }
    }

    /// <summary>
    /// 新しいステージの情報を読み込んで、ウィンドウに反映させる処理を行います。
    /// </summary>
    /// <param name="stageData">新しいステージ情報が格納されたクラスです。</param>
    public void StageWindowSetting(MapStage stageData, Sprite iconImg = null)
    {
        this.PuzzleButton.GetComponent<ButtonAnimation>().enabled = false;
        // m_stageInfo must be set before isFileExist below, which reads stage_gimic_id from it.
        this.m_stageInfo = stageData;
        this.setStageWindowNum(stageData.no);
        this.setGameTypeObj(stageData.type, stageData.limit);
        this.setTargetObj(stageData.target);
        this.setHighScoreObj(stageData.star, stageData.hiScore);
        this.ConstHertText.text = stageData.costHeart.ToString();
        // need_heart keeps the cost as a number alongside the text shown in ConstHertText.
        this.need_heart = stageData.costHeart;
        // The gimmick button shows only when at least one gimmick ID of this stage has an entry in
        // TutorialList.
        GimmickButton.SetActive(GetComponent<StartMapTutorial>().isFileExist());
        // Shown only when both values are nonzero; isClear 1 with isConversation 0 hides it, and
        // so does any stage with isClear 0.
        DialogueButton.SetActive(!(stageData.isClear == 0 || stageData.isConversation == 0));
        // The drop-card icon is optional; a null sprite hides the whole drop display.
        if (iconImg != null)
        {
            DropCardImg.SetActive(true);
            DropCardImg.transform.FindChild("icon").GetComponent<UnityEngine.UI.Image>().sprite = iconImg;
        }
        else
        {
            DropCardImg.SetActive(false);
        }
        StageWindow_Active();
    }

    /// <summary>
    /// ウィンドウを表示する処理を行います。
    /// </summary>
    public void StageWindow_Active()
    {
        // The long-press hint is made fully transparent and the second panel hidden, so each
        // opening starts in the same state; LongTapWait brings the hint back after three seconds.
        this.LongTapImg.color = new Color(1, 1, 1, 0);
        this.second.gameObject.SetActive(false);
        if (this.win == null)
        {
            // Falls back to a WindowAnimation on the same GameObject when none was assigned.
            this.win = GetComponent<WindowAnimation>();
        }
        this.win.Init();
        this.win.WindowOpenAnimation();
        StartCoroutine(LongTapWait());
    }

    /// <summary>
    /// ウィンドウを隠す処理を行います。
    /// </summary>
    public void StageWindow_Inactive()
    {
        this.win.WindowCloseAnimation();
        // Kill with false stops the looping fade without jumping it to its end value.
        DG.Tweening.DOTween.Kill(LongTapImg, false);
    }

    /// <summary>
    /// パズルを開始するボタンから呼ばれます。
    /// 次のシーンに関する処理を行います。
    /// </summary>
    public void GoPuzzleButton()
    {
        // The choice depends on the selected party's gimmick cards. TapStartFlag(false) is called
        // only on this direct path; the warning window's OK button calls GoPuzzleSceneButton
        // alone.
        if (this.warningWin.IsNoWarning())
        {
            this.mapPartySelect.TapStartFlag(false);
            MapSceneManager.manager.GoPuzzleSceneButton();
        }
        else
        {
            this.warningWin.SetWindow_Active();
        }
    }

    /// <summary>
    /// オブジェクトへステージ番号の値をセットする処理を行います。
    /// </summary>
    /// <param name="stage">stageNumの値。</param>
    private void setStageWindowNum(int stage)
    {
        this.StageNumText.text = stage.ToString();
    }

    /// <summary>
    /// オブジェクトへ戦闘の制限に関する値セットする処理を行います。
    /// </summary>
    /// <param name="type">ゲームタイプ。1なら一つ目のスプライト、それ以外なら二つ目のスプライトを使います。</param>
    /// <param name="limit">制限の値。</param>
    private void setGameTypeObj(int type ,int limit)
    {
        string text = limit.ToString();
        // Type 1 with limit 20 shows StageTypeImg[0] and "20"; any other type shows
        // StageTypeImg[1] with the same limit text.
        if (type == 1)
        {
            this.StageTypePrefab.GetComponent<UnityEngine.UI.Image>().sprite = StageTypeImg[0];
        }
        else
        {
            this.StageTypePrefab.GetComponent<UnityEngine.UI.Image>().sprite = StageTypeImg[1];
        }
        this.GameTypeText.text = text;
    }

    /// <summary>
    /// オブジェクトへハイスコアに関する値をセットします。
    /// </summary>
    /// <param name="score">星の数</param>
    /// <param name="highscore">ハイスコア</param>
    private void setHighScoreObj(int score, int highscore)
    {
        string text = highscore.ToString();
        // Each star is switched on, then off again when its number exceeds score: score 2 shows
        // star1 and star2 and hides star3, 0 hides all three, and 3 or more shows all.
        for (int i = 1; i <= 3; i++)
        {
            this.ScorePrefab.transform.FindChild("star"+ i.ToString()).gameObject.SetActive(true);
            if (i > score)
            {
                this.ScorePrefab.transform.FindChild("star" + i.ToString()).gameObject.SetActive(false);   
            }
        }
        this.HighScoreText.text = text;
    }

    /// <summary>
    /// ミッションのオブジェクトへターゲットに関する値をセットします。
    /// </summary>
    /// <param name="targets">ターゲットの情報が入っているクラス。</param>
    private void setTargetObj(MapTarget[] targets)
    {
        TutorialFileNames.Clear();
        int tarLength = targets.Length;
        GameObject targetParentObj = null;
        // One prepared container exists per target count, and only the matching one is switched
        // on. A count of 0 or above 3 leaves all three as they were and returns below.
        switch (tarLength)
        {
            case 1:
                targetParentObj = this.Target1obj;
                Target1obj.SetActive(true);
                Target2obj.SetActive(false);
                Target3obj.SetActive(false);
                break;
            case 2:
                targetParentObj = this.Target2obj;
                Target2obj.SetActive(true);
                Target1obj.SetActive(false);
                Target3obj.SetActive(false);
                break;
            case 3:
                targetParentObj = this.Target3obj;
                Target3obj.SetActive(true);
                Target2obj.SetActive(false);
                Target1obj.SetActive(false);
                break;
        }
        if (targetParentObj == null)
        {
            return;
        }
        int index = 0;
        // Each child of the container takes the next target in order, so the container must not
        // have more children than there are targets, or targets[index] throws
        // IndexOutOfRangeException.
        foreach (Transform targetbackground in targetParentObj.transform)
        {
            string[] tutorialFileName;
            // targetID is declared inside the loop, so each failure callback logs its own target's
            // ID.
            int targetID = targets[index].id;
            // The target sprite arrives through callbacks: success sets it at native size, failure
            // substitutes the dummy sprite from Resources.
            AssetBundleRx.LoadBundleSprite(
                "map_target_" + targetID,
                sprite =>
                {
                    targetbackground.FindChild("target").GetComponent<Image>().sprite = sprite;
                    targetbackground.FindChild("target").GetComponent<Image>().SetNativeSize();
                },
                () =>
                {
                    Debug.LogWarning("Fail To Load : mapTarget ID: " + targetID);
                    targetbackground.FindChild("target").GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/dummy_target");
                    targetbackground.FindChild("target").GetComponent<Image>().SetNativeSize();
                },
                true
            );
            // TutorialList must already be loaded here; a null dictionary throws before the
            // target's button is set.
            if (this.TutorialList.TryGetValue(targets[index].id, out tutorialFileName))
            {
                // Old listeners are removed first, so reopening the window for another stage does
                // not stack one listener per stage shown.
                targetbackground.GetComponent<ButtonAnimation>().Event.RemoveAllListeners();
                // The array overload of ExecuteTargetTutorial plays only this target's files and
                // returns at once while another tutorial or dialogue holds StartMapTutorial's
                // isTap.
                targetbackground.GetComponent<ButtonAnimation>().Event.AddListener(() => StartCoroutine(GetComponent<StartMapTutorial>().ExecuteTargetTutorial(tutorialFileName)));
                targetbackground.GetComponent<ButtonAnimation>().enabled = true;
            }
            else
            {
                Debug.Log("TargetList None");
                targetbackground.GetComponent<ButtonAnimation>().enabled = false;   // ボタンを無効化
            }
            // With a single target, ID 0 is shown as a score goal in scoreNum and any other ID in
            // targetNum; a single target with ID 0 and value 5000 shows "5000" in scoreNum.
            if (targets.Length == 1)
            {
                if (targets[index].id == 0)
                {
                    targetbackground.FindChild("targetNum").gameObject.SetActive(false);
                    targetbackground.FindChild("scoreNum").gameObject.SetActive(true);
                    targetbackground.FindChild("scoreNum/Text").GetComponent<Text>().text = targets[index].value.ToString();
                }
                else
                {
                    targetbackground.FindChild("scoreNum").gameObject.SetActive(false);
                    targetbackground.FindChild("targetNum").gameObject.SetActive(true);
                    targetbackground.FindChild("targetNum/Text").GetComponent<Text>().text = targets[index].value.ToString();
                }
            }
            else
            {
                // With two or three targets only the targetNum text is written; the active states
                // of targetNum and scoreNum are left as the prefab has them.
                targetbackground.FindChild("targetNum/Text").GetComponent<Text>().text = targets[index].value.ToString();
            }
            ++index;
        }
    }

    /// <summary>
    /// ステージ情報をフェードインさせ処理を行ないます。
    /// </summary>
    public void FadeInSecond()
    {
        // Alpha is reset before activation so the panel does not flash at full opacity before its
        // 0.2 second fade.
        this.second.alpha = 0;
        this.second.gameObject.SetActive(true);
        this.second.DOFade(1.0f, 0.2f);
    }

    /// <summary>
    /// 長押しの画像が出るのを少し待ちます。
    /// </summary>
    /// <returns></returns>
    private IEnumerator LongTapWait()
    {
        // threeWait is a single WaitForSeconds shared by every call.
        yield return threeWait;
        if (this.LongTapImg != null)
        {
            // The hint starts at 0.6 alpha, and the yoyo loop then fades it between 0.6 and 1
            // without end (SetLoops -1) until the tween is killed in StageWindow_Inactive or
            // ClearStageWindow.
            this.LongTapImg.color = new Color(1, 1, 1, 0.6f);
        }
        if (this.LongTapImg != null)
        {
            this.LongTapImg.DOFade(1.0f, 1.0f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// 破棄する際のメソッドです。
    /// </summary>
    public void ClearStageWindow()
    {
        // Party data is unloaded before its GameObject is destroyed; Destroy takes effect at the
        // end of the frame.
        this.mapPartySelect.UnLoadMPartyData();
        Destroy(mapPartySelect.gameObject);
        mapPartySelect = null;
        // The endless fade on LongTapImg is killed before the reference is dropped, so the tween
        // does not keep running on the image.
        DG.Tweening.DOTween.Kill(LongTapImg, false);
        // After this the methods above that use these fields throw NullReferenceException, so the
        // window must not be set or shown again.
        LongTapImg = null;
        PuzzleButton = null;
        this.Target1obj = null;
        this.Target2obj = null;
        this.Target3obj = null;
        this.StageTypePrefab = null;
        this.ScorePrefab = null;
        this.DropCardImg = null;
        this.AutoPartyButton = null;
        this.DialogueButton = null;
        this.GimmickButton = null;
        this.TargetFileList = null;
        this.TutorialFileList = null;
        this.win = null;
        this.second = null;
        this.warningWin = null;
        this.StageTypeImg = null;
    }
}
