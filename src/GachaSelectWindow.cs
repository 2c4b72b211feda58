/*
 * Runs the home-screen gacha selection window. GachaSelectWindowInit stores the gacha list from a
 * checked API response, and SetWindow_Active opens the window and passes that list to the
 * selecter. ConfirmWinDisplay records the chosen GachaData and shows its price against the
 * matching currency, and GOGachaScene posts the draw request to gachaStartAPI. OnFinish either
 * closes the windows and allows another tap, or stores the response and new currency totals in
 * shared data and loads the gacha scene. The tutorial stage decides which guide objects appear and
 * which gacha is drawn.
 */
#pragma warning disable 0219

using System;
using torretroLib;
using DG.Tweening;
using LitJson;
using multi;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GachaSelectWindow : MonoBehaviour
{
    public GameObject GachaSelectWinParent;

    public GachaSelecter selecter;

    public GachaConfirm confirmwin;

    public WindowAnimation win;

    [NonSerialized] public bool phase3;

    public GameObject[] HomeTutorialObjects;
    
    public GameObject[] Arrows;

    public GameObject[] Curtains;

    [SerializeField] private GameObject Crystal25Yajirushi;
    
    public GameObject GachaButton;

    [SerializeField] private SimpleJSON.JSONNode gachaJson;

    private GachaData gachaData;

    public PlayerDataManager player;

    private bool isTap; //多重タップ用

    /// <summary>
    /// After this, selecter and confirmwin are null, so the window must not be opened or confirmed
    /// again.
    /// </summary>
    public void ClearGachaData()
    {
        selecter.ClearGachaSelecter();
        selecter = null;
        confirmwin = null;
    }

    private void Awake()
    {
        confirmwin.gameObject.SetActive(false);
    }

    public void GachaSelectWindowInit(SimpleJSON.JSONNode data)
    {
        var json = data;
        // On an API error nothing is stored; if no earlier response succeeded, gachaJson stays
        // null and SetWindow_Active does nothing.
        if (!torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.checkError.APIErrorCheck(json,
                SceneState.Home, string.Empty, string.Empty))
            return;
        gachaJson = json["gacha"];
        phase3 = true;
    }

    /// <summary>
    ///     ガチャウインドウ起動
    /// </summary>
    public void SetWindow_Active()
    {
        if (gachaJson == null)
            return;
        // Hides the first four home tutorial objects, so that array needs at least four entries;
        // Arrows and Curtains need two each.
        HomeTutorialObjects[0].SetActive(false);
        HomeTutorialObjects[1].SetActive(false);
        HomeTutorialObjects[2].SetActive(false);
        HomeTutorialObjects[3].SetActive(false);
        Crystal25Yajirushi.SetActive(false);
        if (torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.isTutorial >= 3)
        {
            Arrows[0].SetActive(true);
            Arrows[1].SetActive(true);
        }
        // At tutorial stage 2, curtain 0 and the crystal arrow are shown, and the gacha button
        // moves to the first sibling slot, which draws it beneath its siblings.
        if (torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.isTutorial == 2)
        {
            Curtains[0].SetActive(true);
            Curtains[1].SetActive(false);
            Crystal25Yajirushi.SetActive(true);
            GachaButton.transform.SetAsFirstSibling();
        }
        gameObject.SetActive(true);
        win.Init();
        win.WindowOpenAnimation();
        // 2 is the gacha id given to the selecter when none is passed in.
        selecter.Init(gachaJson, 2);
    }

    /// <summary>
    /// Opens straight to the given gacha id, without the null check or tutorial setup of the
    /// overload above.
    /// </summary>
    public void SetWindow_Active(int id)
    {
        gameObject.SetActive(true);
        Debug.Log(gachaJson);
        win.Init();
        win.WindowOpenAnimation();
        selecter.Init(gachaJson, id);
    }

    /// <summary>
    ///     ガチャウインドウ終了
    /// </summary>
    public void SetWindow_InActive()
    {
        GetComponent<AudioPlayer>()
            .AudioPlay(AudioPlayer.SoundType.close);
        win.WindowCloseAnimation();
    }

    /// <summary>
    ///     ガチャ確認ウィンドウ起動
    /// </summary>
    public void ConfirmWinDisplay(GachaData data)
    {
        gachaData = data;
        // Type 1 is priced against Evi and type 2 against crystals; any other type shows no
        // confirmation.
        if (data.gachaType == 1)
            confirmwin.OnDisplay(data.gachaType, data.frequency, player.CurEvi, data.price);
        else if (data.gachaType == 2)
            confirmwin.OnDisplay(data.gachaType, data.frequency, player.CurCrystal, data.price);
    }

    public void GOGachaScene()
    {
        // isTap blocks repeat taps while the request is in flight. It is cleared only when
        // OnFinish sees an error, since a success leaves the scene.
        if (isTap)
            return;
        isTap = true;
        Debug.Log("GoGacha");
        confirmwin.setInteractive(false);
        // Copied into the static Gacha2DataManager so the values outlast the scene change made in
        // OnFinish.
        Gacha2DataManager.Id = gachaData.gachaId;
        Gacha2DataManager.gachaType = gachaData.gachaType;
        Gacha2DataManager.frequency = gachaData.frequency;
        Gacha2DataManager.price_1 = gachaData.price_1;
        Gacha2DataManager.price_10 = gachaData.price_10;
        Debug.Log(Gacha2DataManager.Id + " " + Gacha2DataManager.gachaType + " " + Gacha2DataManager.frequency);

        var data = new JsonData();
        // Every stage other than 5, including values above it, sends id 2.
        if(player.isTutorial!=5)
            data["gachaId"] = 2;                    //チュートリアル時はガチャ250を引く(IDは2になってる)
        else
            data["gachaId"] = gachaData.gachaId;    //チュートリアルじゃない場合は通常の動きをするように
        data["type"] = gachaData.gachaType;
        data["frequency"] = gachaData.frequency;
        var www = new WWWForm();
        www.AddField("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
        www.AddField("params", data.ToJson());

        StartCoroutine(NetworkManager.Post(OnFinish, www, "gachaStartAPI"));
    }

    public void OnFinish(SimpleJSON.JSONNode data)
    {
        var json = data;
        if (!torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.checkError.APIErrorCheck(json,
                SceneState.Home, string.Empty, string.Empty))
        {
            confirmwin.Close();
            SetWindow_InActive();
            isTap = false;
            return;
        }

        Gacha2DataManager.response = data;
        Gacha2DataManager.repeated = false;
        // Currency totals are replaced with the server's values rather than having the price
        // subtracted locally.
        torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.CurEventPoint =
            data["player"]["eventPoint"].AsInt;
        torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.CurCrystal =
            data["player"]["crystal"].AsInt;
        torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.CurEvi =
            data["player"]["evi"].AsInt;
        // Stages 2 and below are set to 3, both on player and in saved PlayerPrefs, so the change
        // outlives this session.
        if (player.isTutorial <= 2)
        {
            PlayerPrefs.SetInt("istutorial", 3);
            player.isTutorial = 3;
            PlayerPrefs.Save();
        }

        torretroLib.SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.LoadNextScene(SceneState.Gacha);
    }
}
