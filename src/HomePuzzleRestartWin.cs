/*
 * Resumes an interrupted puzzle from the local save on the home screen. SetWindow_Active posts a
 * world-map request, and checkStageIsActive opens the resume window only if the saved map id is in
 * the returned list; otherwise it deletes the save. GoPuzzleButton then downloads the stage file
 * through getStageData, setUpPuzzleData fills the shared StageDataManager and posts the
 * puzzle-start request, and puzzleAPIFinish stores the response and loads the Game scene.
 * SetWindow_Active must run first, because it caches stageData for the later callbacks.
 */
using torretroLib;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;
using SimpleJSON;
using torretroLib;
using UnityEngine.UI;
using multi;
using UniRx;
using System;
using UnityEngine.SocialPlatforms.Impl;

public class HomePuzzleRestartWin : MonoBehaviour {

    public 		WindowAnimation 	normalWin;
    public 		Text 				normalWinText;

    public 		WindowAnimation 	loadFailWin;

    private 	StageDataManager 	stageData;
    /// <summary>
    /// Set on the first tap of GoPuzzleButton so repeated taps are ignored. It is cleared when the
    /// resume window opens and when the puzzle-start response fails its error check.
    /// </summary>
    private 	bool 				goPuzzleTap 	= false;

    private string NORMAL_TEXT = "パズルが正常終了されませんでした\n\n途中から<color=#ED3AA4FF>再開</color>しますか？\n<size=25>※ハートは消費されません</size>";
    /// <summary>
    /// Replaces the label text when the save fails isSafe; the resume flow that follows is the
    /// same.
    /// </summary>
    private string FILEBREAK_TEXT = "<size=50>パズルが正常終了されませんでした</size>\n\nセーブデータが破損しているため、\n最初からのプレイになりますがよろしいですか？\n※ハートは消費されません";

    public void SetWindow_Active() {
        stageData = SceneDataManager.Instance.StageData;
        if (!TorretroSaveDataSchema.instance.saveData.isSafe())
        {
            normalWinText.text = FILEBREAK_TEXT;
        }
        // The window is not opened here; checkStageIsActive opens it once the map list confirms
        // the saved map.
        StartCoroutine(
            NetworkManager.Post(
                checkStageIsActive,
                MapUtil.WorldAPIForm,
                "worldMapAPI"
            )
        );
    }

    public void SetWindow_InActive() {
        // Discards the interrupted run: the flag is cleared and the local save is deleted after
        // the close animation starts.
        HomeSceneManager.manager.isPuzzleDataExist = false;
        normalWin.WindowCloseAnimation();

        TorretroSaveDataSchema.instance.DeleteData();
    }

    /// <summary>
    /// パズル画面へボタンタップ時の処理
    ///いきなりパズル画面へとばずに、staradialjsonとpuzzlejsonを引く
    /// </summary>
    public void GoPuzzleButton() {
        if (goPuzzleTap) return;
        goPuzzleTap = true;
        getStageData(TorretroSaveDataSchema.instance.saveData.stageId);
    }

    /// <summary>
    /// タイトルへ戻るボタンタップ時の処理
    /// </summary>
    public void ReturnToTitle() {
        SceneLoadManager.Instance.LoadNextScene(SceneState.Title);
    }

    void checkStageIsActive(SimpleJSON.JSONNode data) {
        //エラー判定
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, "WorldMap")) {
            return;
        }

        var worldMap = JsonUtility.FromJson<WorldMapJsonUtility>(data.ToString());
        int mapId = TorretroSaveDataSchema.instance.saveData.MapId;
        // Linear search by map id, and the first match wins.
        for (int i = 0; i < worldMap.world_map.Length; i++)
        {
            if (worldMap.world_map[i].map_id == mapId)
            {
                goPuzzleTap = false;
                stageData.updateJson = worldMap.world_map[i].update_json;
                // The window is hidden first, then re-initialised and animated open.
                normalWin.gameObject.SetActive(false);
                normalWin.Init();
                normalWin.WindowOpenAnimation();
                return;
            }
        }
        // No matching map means the stage is treated as out of period, so the save is dropped and
        // no window is shown.
        HomeSceneManager.manager.isPuzzleDataExist = false;
        Debug.LogError("このステージは期間外です");
        TorretroSaveDataSchema.instance.DeleteData();
    }

    /// <summary>
    /// puzzleStarAPIを通信して、APIから受け取ったjsonを
    /// StageDataManager用のクラスにセットし、パズル画面へと遷移
    /// </summary>
    void setUpPuzzleData()
    {
        // The stored party index defaults to 0 and indexes PartyInfo directly.
        int selectedParty = PlayerPrefs.GetInt("selectedparty", 0);
        stageData.stageID = TorretroSaveDataSchema.instance.saveData.stageId;
        stageData.stageNo = TorretroSaveDataSchema.instance.saveData.StageNo;
        stageData.party = SceneDataManager.Instance.PartyData.PartyInfo[selectedParty];
        stageData.isClear = 1;
        stageData.MapId = TorretroSaveDataSchema.instance.saveData.MapId;
        stageData.ConstHeart = TorretroSaveDataSchema.instance.saveData.ConstHeart;
        stageData.ContinueCrystal = TorretroSaveDataSchema.instance.saveData.ContinueCrystal;
        stageData.ContinueMove = TorretroSaveDataSchema.instance.saveData.ContinueMove;
        stageData.isRestart = TorretroSaveDataSchema.instance.saveData.IsRestart;

        //現在のメンバーのUUIDだけ抽出
        int[] uuidNode = new int[4];
        // With no party the array stays {0,0,0,0}; otherwise exactly four members are read.
        if (stageData.party != null) {
            for (int i = 0; i < 4; i++)
            {
                uuidNode[i] = stageData.party.member[i].uuid;
            }
        }
        
        
        WWWForm post = new WWWForm();
        IDictionary postData;
        postData = new Hashtable();
        postData.Add("party",uuidNode);
        postData.Add("mapId", stageData.MapId);
        postData.Add("stageId", stageData.stageID);
        
        // Flags this start request as a resume of the saved run.
        postData.Add("retry",1);
        

        post.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
        //添付をJsonに変換
        post.AddField("params", LitJson.JsonMapper.ToJson(postData));

        StartCoroutine(NetworkManager.Post(puzzleAPIFinish, post, "puzzleStartAPI"));
    }

    void puzzleAPIFinish(SimpleJSON.JSONNode data) {
        //エラー判定
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Map, string.Empty, "puzzleStartAPI")) {
            goPuzzleTap = false;
            return;
        }

        
        // The server's heart count overwrites the local one before the scene changes.
        SceneDataManager.Instance.PlayerData.CurHeart = data["player"]["heart"].AsInt;
       
        stageData.puzzleData = data;
        
        
        SceneLoadManager.Instance.LoadNextScene(SceneState.Game);
    }

    void OpenLoadFailWin()
    {
        loadFailWin.Init();
        loadFailWin.WindowOpenAnimation();
    }

    /// <summary>
    /// パズルに必要なデータを取得
    /// </summary>
    void getStageData(int stageID)
    {
        string url;
        // For stageID 12 this builds the path plus "12.stg?t=" and the local time as
        // yyyyMMddHHmmss. "&" is used instead when the path already has a query, and the timestamp
        // makes each second's URL distinct.
        url = MapUtil.STAGEDATA_PATH + stageID + ".stg";
        url += (!url.Contains("?")) ? "?" : "&";
        url += "t=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        Debug.Log("<color=\"green\">Get StageData: " + url + "</color>");

        ObservableWWW.GetWWW(url)
            .Select(www => {
                return www;
            })
            .Timeout(TimeSpan.FromSeconds(10))
            .CatchIgnore((WWWErrorException ex) => {
                Debug.LogError("MapSceneManager: データ取得に失敗しました :" + ex.RawErrorMessage + " " + url);
                OpenLoadFailWin();
            })
            .Subscribe(
                (www) => {
                    // The stage bytes must be stored before setUpPuzzleData posts the start
                    // request.
                    stageData.stageDataBytes = www.bytes;
                    setUpPuzzleData();
                },
                (Exception _) => {
                    Debug.LogError("MapSceneManager: データ取得に失敗しました(タイムアウト)");
                    OpenLoadFailWin();
                }
            );
    }

}
