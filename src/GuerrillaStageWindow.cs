/*
 * Shows a time-limited stage offer. SetWindow_Active fills the stage name and heart cost from a
 * JSON node, keeps the player's heart count and the shortage note in sync every frame, and opens
 * the window after it loads two sound clips from cached asset bundles. GoGuerillaOpen plays the
 * slide-in and mark animation with those clips. ButtonTapHai downloads the stage file once with a
 * 15 s timeout, writes it into the shared StageDataManager and posts the puzzle start API.
 * PuzzleAPIFinish then stores the heart count and loads the Game scene, and isTap blocks
 * overlapping taps and is cleared on each failure path.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using DG.Tweening;

using multi;

public class GuerrillaStageWindow : MonoBehaviour
{
    public WindowAnimation win;
    public WindowAnimation loadFailWin;

    [Header("調節")]
    public float FirstPosX = -1300;
    public float SlideInTime = 1f;
    /// <summary>
    /// Extra delay after the slide. With both defaults at 1, the mark pops in at 2 s and starts
    /// pulsing at 3 s.
    /// </summary>
    public float ImgAppearAfterTime = 1f;

    [Header("ゲリラオブジェクト")]
    public Text StageNameText;
    public Text HeartNumText;
    public Text MyHeartNumText;
    public GameObject OpenHeartDesc;
    public RectTransform SpecialStageImg;
    public RectTransform MarkImg;
    public RectTransform GuerillaBG;
    public GameObject failCurtain;
    [System.NonSerialized]
    public bool isClose;

    private int CostHeartNum;
    private int StageID;
    private AudioClip openSe;
    private AudioClip markSe;
    private AudioSource source;
    private bool isTap = false;
    /// <summary>
    /// Keeps the downloaded stage, so tapping again after a failed API call posts without
    /// downloading again.
    /// </summary>
    private bool isStageGet = false;

    public void SetWindow_Active(SimpleJSON.JSONNode guerilla)
    {
        source = GetComponent<AudioSource>();
        GuerillaBG.anchoredPosition = new Vector2(FirstPosX, 0);

        StageNameText.text = (string)guerilla["stage_name"];
        HeartNumText.text = (string)guerilla["cost_heart"];
        MyHeartNumText.text = SceneDataManager.Instance.PlayerData.CurHeart.ToString();
        CostHeartNum = guerilla["cost_heart"].AsInt;
        StageID = guerilla["stage_id"].AsInt;
        // This only shows the note. The per-frame subscription below hides it once hearts reach
        // the cost and never shows it again.
        if (CostHeartNum > SceneDataManager.Instance.PlayerData.CurHeart)
        {
            OpenHeartDesc.SetActive(true);
        }

        // The selected value is ignored: each frame the subscriber reads CurHeart directly.
        // AddTo(this) disposes the subscription with this GameObject.
        this.UpdateAsObservable()
            .Select(_ => SceneDataManager.Instance.PlayerData.CurHeart)
            .Subscribe(_ =>
            {
                MyHeartNumText.text = SceneDataManager.Instance.PlayerData.CurHeart.ToString();
                if(SceneDataManager.Instance.PlayerData.CurHeart >= CostHeartNum)
                {
                    OpenHeartDesc.SetActive(false);
                }
            }).AddTo(this);

        StartCoroutine(WindowSetUpCo());
    }

    /// <summary>
    /// Both clips are loaded before the window opens, so the sounds in GoGuerillaOpen have their
    /// clips.
    /// </summary>
    private IEnumerator WindowSetUpCo()
    {
        yield return StartCoroutine(loadSE("guerilla_se1", "guerilla_se2"));
        win.Init();
        win.WindowOpenAnimation();
    }

    /// <summary>
    /// Setting isTap makes ButtonTapHai ignore taps while the window closes, and the object is
    /// destroyed once the close animation finishes.
    /// </summary>
    public void SetWindo_InActive()
    {
        isTap = true;
        isClose = true;
        win.closeFinish.AddListener(() => { Destroy(this.gameObject); });
        win.WindowCloseAnimation();
    }

    public void GoGuerillaOpen()
    {
        MarkImg.localScale = new Vector2(0, 0);
        GuerillaBG.DOAnchorPosX(0, SlideInTime).SetEase(Ease.OutQuart).OnPlay(() => {
            source.clip = openSe;
            source.Play(); });
        MarkImg.DOScale(Vector2.one, 0.5f).SetDelay(ImgAppearAfterTime + SlideInTime).SetEase(Ease.InOutElastic).OnPlay(() => {
            source.clip = markSe;
            source.Play();
        });
        // After the pop-in, the mark pulses between scale 1 and 1.1 every 2 s without end, since
        // -1 loops forever.
        MarkImg.DOScale(new Vector2(1.1f, 1.1f), 2f).SetDelay(ImgAppearAfterTime + SlideInTime + 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InQuart);
    }

    public void ButtonTapHai()
    {
        if (isTap)
            return;
        isTap = true;
        // When the player taps again from the failure window, that window and its curtain are
        // hidden first.
        if (loadFailWin.gameObject.activeInHierarchy)
        {
            loadFailWin.gameObject.SetActive(false);
            failCurtain.SetActive(false);
        }
        if (!isStageGet)
        {
            string url = MapUtil.STAGEDATA_PATH + StageID + ".stg";
            // The timestamp query gives each request a distinct URL, so a cached copy is not
            // returned.
            url += (!url.Contains("?") ? "?" : "&") + "t=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
            Debug.Log("<color=\"green\">Get StageData: " + url + "</color>");
            // CatchIgnore handles HTTP errors (WWWErrorException) by showing the failure window
            // and completing. Other errors, such as the timeout, reach the onError handler at the
            // end.
            ObservableWWW.GetWWW(url)
                .Select(www => www)
                .Timeout(System.TimeSpan.FromSeconds(15))
                .CatchIgnore((WWWErrorException ex) =>
                {
                    Debug.LogError("データ取得に失敗しました :" + ex.RawErrorMessage + " "+ url);
                    isTap = false;
                    loadFailWin.Init();
                    loadFailWin.WindowOpenAnimation();
                }).Subscribe(www =>
                {
                    StageDataManager stageData = SceneDataManager.Instance.StageData;
                    stageData.stageDataBytes = www.bytes;
                    stageData.stageID = StageID;
                    stageData.isConversation = 1;
                    stageData.isClear = 0;
                    // The dialogue names come from the stage ID; for example, ID 12 gives
                    // "guerrilla_12a" and "guerrilla_12b".
                    stageData.dialogueFileA = "guerrilla_" + StageID.ToString() + "a";
                    stageData.dialogueFileB = "guerrilla_" + StageID.ToString() + "b";
                    stageData.ConstHeart = CostHeartNum;
                    isStageGet = true;
                    PuzzleAPIStart();
                }, _ =>
                {
                    isTap = false;
                    Debug.LogError("データ取得に失敗しました(タイムアウト)");
                    loadFailWin.Init();
                    loadFailWin.WindowOpenAnimation();
                });
        }
        else
        {
            PuzzleAPIStart();
        }
    }

    /// <summary>
    /// Falls back to the first saved party when none is set, and posts the uuids of its first four
    /// members with map, stage and retry 0.
    /// </summary>
    void PuzzleAPIStart()
    {
        StageDataManager stageData = SceneDataManager.Instance.StageData;
        int[] puzzleParty = new int[4];
        if (stageData.party == null) stageData.party = SceneDataManager.Instance.PartyData.PartyInfo[0];
        for (int i = 0; i < 4; i++)
        {
            puzzleParty[i] = stageData.party.member[i].uuid;

        }
        WWWForm header = new WWWForm();
        IDictionary dic = new Hashtable();
        dic.Add("party", puzzleParty);
        dic.Add("mapId", stageData.MapId);
        dic.Add("stageId", stageData.stageID);
        dic.Add("retry", 0);
        header.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
        header.AddField("params", LitJson.JsonMapper.ToJson(dic));
        StartCoroutine(NetworkManager.Post(PuzzleAPIFinish,
                                            header,
                                            "puzzleStartAPI", 0));
    }

    private void PuzzleAPIFinish(SimpleJSON.JSONNode apiData)
    {
        // isTap is cleared only on failure; on success the scene changes.
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(apiData, SceneState.Map, string.Empty, "puzzleStartAPI"))
        {
            isTap = false;
            return;
        }

        SceneDataManager.Instance.PlayerData.CurHeart = apiData["player"]["heart"].AsInt;
        GameScene.Manager.PieceManager.action.DeleteParticle();
        GameScene.Manager.AudioManager.audioManager.SeUnload();
        GameScene.Manager.PieceManager.action.DeleteCache();
        Live2dController.Instance.DeleteLive2D();
        SceneLoadManager.Instance.LoadNextScene(SceneState.Game);
    }

    /// <summary>
    /// Each name is loaded as an asset bundle from CachePath, and the clip "&lt;name&gt;.mp3" is
    /// taken from it. Unload(false) frees the bundle but keeps the loaded clip. A failed load is
    /// logged and leaves that clip unset.
    /// </summary>
    private IEnumerator loadSE(string openName, string markName)
    {
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + openName))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                var bundle = www.assetBundle;
                if (bundle != null)
                {
                    openSe = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", openName));
                    bundle.Unload(false);
                }
            }
            else
            {
                Debug.LogError("AudioResourceManager: Fail to Load: " + openName);
            }
        }
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + markName))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                var bundle = www.assetBundle;
                if (bundle != null)
                {
                    markSe = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", markName));
                    bundle.Unload(false);
                }
            }
            else
            {
                Debug.LogError("AudioResourceManager: Fail to Load: " + markName);
            }
        }
    }
}
