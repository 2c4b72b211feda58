/*
 * Loads and runs the map scene: Awake caches the shared data managers and sibling components,
 * registers the scene load and unload callbacks, and starts setUpMaps. setUpMaps posts the party
 * and map requests, waits until both callbacks have raised their phase flags, then has MapCreator
 * build the map. When the creator reports it has finished, loading ends, the event buttons are
 * configured and the icon animation runs, with DontAllowTouch blocking input during each of these
 * steps. Button handlers open windows that are created from Resources on first use, and
 * GoPuzzleSceneButton downloads the stage file and posts the puzzle-start request before the game
 * scene loads. MapUtil holds the prefab paths, API names and request-form builders these steps
 * use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

using System;
using System.Collections;

using torretroLib;
using multi;

using AlnoLix;
using UniRx;

using VersionCheck = multi.VersionCheck;



/// <summary>
/// マップシーン管理
/// </summary>
public class MapSceneManager : MonoBehaviour
{
    #region spDatas
    /// <summary>
    /// Static handle assigned in Awake and set back to null in ClearMapAssets, so other classes see
    /// null once the scene's unload callback has run.
    /// </summary>
    public static MapSceneManager manager;

    /// <summary>
    /// Shared data holders taken from SceneDataManager in Awake. The API callbacks fill the party
    /// and card data, and StartPuzzleAPI writes the stage data that the game scene reads.
    /// </summary>
    PlayerDataManager playerData;
    PartyDataManager partyData;
    DataManager.CardDataManager cardData;
    StageDataManager stageData;
    #endregion




    /// <summary>
    /// Full-screen blocker. setUpMaps, SwitchMap, the celebrate wait, the event dialogue and scene
    /// changes switch it on. iconAnimationFinish, the dialogue's end and a failed puzzle request
    /// switch it off.
    /// </summary>
    [Header("マップに触らせない")]
    public GameObject DontAllowTouch;
    [Header("ウインドウオブジェクト")]
    public Transform MapWindowParent;
    public StageWindow stageWin;
    public EventButtonCtrl eventButtons;
    public WindowAnimation MapErrorWindow;
    /// <summary>
    /// Windows created on first use by the Open methods through MapUtil.CreatePrefab and destroyed
    /// in ClearMapAssets. Each stays null if its prefab cannot be loaded.
    /// </summary>
    BlockWindow blockWin;
    RankingWindow rankWin;
    BounsWindow bonusWin;
    AchieveWindow achieveWin;
    MapEndrollManager endrollWin;
    PartySelectScene.SkillExplanationWindow skillCheckWin;

	/// <summary>
	/// 生成したマップのManager
	/// </summary>
    [NonSerialized]
    public MapCreator mapCreator;
    /// <summary>
    /// Sibling components fetched with GetComponent in Awake, so they must sit on the same
    /// GameObject as this manager.
    /// </summary>
    MapViewAnim mapAnim;
    IconAnimation iconAnim;
    /// <summary>
    /// Stage passed to the last StageButtonClick. GoPuzzleSceneButton and StartPuzzleAPI read it,
    /// so a stage must be chosen before a puzzle is started.
    /// </summary>
    MapStage nextPuzzleStage;


    /// <summary>
    /// Raw map response kept by mapLoadFinish and handed to CreateMap by each generateMap call,
    /// including those from SwitchMap. It is cleared in ClearMapAssets.
    /// </summary>
    SimpleJSON.JSONNode mapAPIData;


    /// <summary>
    /// Copied from the event's event_group_map_in in setUpEventContents. The opening dialogue runs
    /// only while it is 0, which is also its starting value.
    /// </summary>
    int isMapInFirst = 0;

    string eventDialogueSheetName = string.Empty;

    /// <summary>
    /// phase1 is raised by partyLoadFinish and phase2 by mapLoadFinish. When a response fails its
    /// API error check, its flag stays false and the wait loop in setUpMaps keeps yielding.
    /// </summary>
    bool phase1 = false;
    bool phase2 = false;

    //バージョンチェック
    public GameObject VerCheck;
    /// <summary>
    /// Set together with updateVersion when the server reports a newer version. updateVersion is
    /// cleared again on the success path once the map has finished.
    /// </summary>
    string URL;
    bool updateVersion;

    /// <summary>
    /// Gate for iconAnimationCo. It is raised at the end of generateMap and by
    /// BlockReleaseAnimation, and lowered when generateMap starts and by iconAnimationFinish.
    /// </summary>
    bool generateMapFinish = false;
    /// <summary>
    /// Raised by mapSceneLoadFinish. iconAnimationCo checks it before replaying the BGM when the
    /// volume is below full.
    /// </summary>
    bool isSceneLoadFinish = false;
    int ranking_eventId;
    

	/// <summary>
	/// Guard shared by the puzzle and scene-change buttons, so a second tap is ignored. Only a
	/// failed puzzle request or a failed stage download clears it again.
	/// </summary>
	bool goPuzzleTap = false;
	/// <summary>
	/// Raised when the stage file's bytes arrive. StartPuzzleAPI polls it each frame before sending
	/// anything.
	/// </summary>
	bool isStageDataOK = false;

    void Awake()
    {
        // With vSync off, targetFrameRate takes effect and caps this scene at 30 frames per
        // second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;

        manager = this;
        playerData = SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData;
        cardData = SingletonMonoBehaviour<SceneDataManager>.Instance.CardData;
        partyData = SingletonMonoBehaviour<SceneDataManager>.Instance.PartyData;
        stageData = SingletonMonoBehaviour<SceneDataManager>.Instance.StageData;

        mapCreator = GetComponent<MapCreator>();
        mapAnim = GetComponent<MapViewAnim>();
        iconAnim = GetComponent<IconAnimation>();


        // mapSceneLoadFinish runs when the scene load reports completion. The unload callback
        // tears down the windows through ClearMapAssets.
        SingletonMonoBehaviour<SceneLoadManager>.Instance.StartLoadScene(mapSceneLoadFinish);

        SingletonMonoBehaviour<SceneLoadManager>.Instance.SceneUnLoadCallBack(() =>
        {
            ClearMapAssets();
        });
        StartCoroutine(setUpMaps());
    }

    System.Collections.IEnumerator setUpMaps()
    {
        // Resets the stored event id to -1. StartPuzzleAPI writes the real id only when a puzzle
        // starts on an event map that has an event list.
        PlayerPrefs.SetInt("event_id", -1);
        DontAllowTouch.SetActive(true);
        int mapID = SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.MapId;

        // The party request is fired without waiting while the map request is awaited. The two can
        // complete in either order, so the loop below is the point where both are joined.
        StartCoroutine(NetworkManager.Post(partyLoadFinish, MapUtil.PartyListAPIForm, MapUtil.PARTY_API, 0));
        yield return StartCoroutine(NetworkManager.Post(mapLoadFinish, MapUtil.MapAPIForm(mapID), MapUtil.MAP_API, 0));

        while (!phase1 || !phase2)
        {
            Debug.Log(phase1 + " " + phase2 + " ");
            yield return null;
        }
        // generateMap is started but not awaited; the observer below follows the creator's finish
        // flag instead.
        StartCoroutine(generateMap(mapID));

        // Watches the creator's finish flag once per frame; if it does not turn true within 15
        // seconds, the error branch shows the error window instead of the map.
        mapCreator.ObserveEveryValueChanged(c => c.GenerateMapFinish)
                  .Timeout(TimeSpan.FromSeconds(15))
                  .Where(c => c == true)
                  .Take(1)
                  .Subscribe(_ =>
                  {
                      // Success path: it runs once, on the first frame the creator's flag is true.
                      SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingHide();
                      stageWin.mapPartySelect.LoadMapPartyData();

                      // setUpEventContents must run before SetEventButtons and the dialogue check,
                      // because it fills isRanking, isAchieve and isMapInFirst.
                      if (mapCreator.Map.IsEventMap) setUpEventContents();
                      eventButtons.SetEventButtons(mapCreator.Map.IsEventMap);

                      MapUtil.MapGCCollect();
                      SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene(false);

                      // On an event map the dialogue and the icon animation coroutines run at the
                      // same time, and each toggles DontAllowTouch.
                      if (mapCreator.Map.IsEventMap && isMapInFirst == 0) StartCoroutine(eventDialogueCo());

                      StartCoroutine(iconAnimationCo());

                      if (updateVersion) updateVersion = false;

                  }, _ =>
                  {
                      // Timeout path. DontAllowTouch, still active from setUpMaps, is turned black
                      // so it hides the unfinished map behind the error window.
                      SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingHide();
                      Debug.LogError("MapSceneManager: 生成処理失敗の処理を書いてね");

                      DontAllowTouch.GetComponent<Image>().color = Color.black;
                      SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene(false);

                      MapErrorWindow.WindowOpenAnimation();
                  });

    }


    #region API読み込み終了
    /// <summary>
    /// On an API error it returns before touching the party and card data, so phase1 stays false.
    /// </summary>
    void partyLoadFinish(SimpleJSON.JSONNode data)
    {
        if (!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Map, string.Empty, "PartyList")) return;

        partyData.Init(data["party"]);
        cardData.Init(data["cardList"]);

        phase1 = true;
    }

    /// <summary>
    /// Keeps the whole response for generateMap, then compares the server's version_no with the
    /// local version through VersionCheck.
    /// </summary>
    void mapLoadFinish(SimpleJSON.JSONNode data)
    {
        if (!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Map, string.Empty, "MapNormal")) return;

        this.mapAPIData = data;

        //ばーゆCheck
        int version = data["version"]["version_no"].AsInt;
        if (VersionCheck.CheckLatestVersion(version))
        {
            string lastestURL = string.Empty;
            // On a newer version the release store address is stored in URL and the VerCheck
            // object is shown.
            lastestURL = "https://play.google.com/store/apps/details?id=com.velmevik.standMyHeroes";
            UnityEngine.Debug.Log("there is new version");
            VerCheck.SetActive(true);

            URL = lastestURL;
            updateVersion = true;
        }

        // phase2 is raised whether or not a newer version was found.
        phase2 = true;
    }

    void setUpEventContents()
    {
        // The server sends these as integers; only the value 1 turns the ranking and achievement
        // buttons on.
        eventButtons.isRanking = mapCreator.Map.isRanking == 1;
        eventButtons.isAchieve = mapCreator.Map.isAchieve == 1;

        var map = mapCreator.Map;

        // When eventList is null the earlier values stay: on first load that means isMapInFirst 0,
        // an empty sheet name and ranking_eventId 0.
        if(map.eventList != null)
        {
            isMapInFirst = map.eventList.event_group_map_in;
            eventDialogueSheetName = map.eventList.event_dialogue;
            ranking_eventId = map.eventList.id;
        }
    }
    #endregion


    /// <summary>
    /// マップ生成
    /// </summary>
    /// <param name="mapID">Map identifier.</param>
    IEnumerator generateMap(int mapID)
    {
        // Lowered first so that any iconAnimationCo already waiting holds until this build
        // completes.
        generateMapFinish = false;

        SpeedCalculator.Start("generate Map");
        // CreateMap starts the build, and the loop below yields one frame at a time until the
        // creator's own flag is raised.
        mapCreator.CreateMap(mapAPIData,mapID);
        while (!mapCreator.GenerateMapFinish)
        {
            yield return null;
        }
        //stageNoに-1 が入っていたら、ClearStageの最大を入れてあげる
        if(stageData.stageNo == -1) stageData.stageNo = mapCreator.Map.LastestStage.no;

        // The stage number is turned into an index, and the index into a map phase, which selects
        // the scroll position. For example, a stage in phase 2 places the view at MapViewPos[1].
        mapAnim.SetScrollViewPos(mapCreator.Map.GetMapPhase(mapCreator.Map.GetIdxFormNo(stageData.stageNo)));

        Debug.Log("MapSceneManager: Map LoadFinish");

        generateMapFinish = true;

        SpeedCalculator.Stop();
    }


    /// <summary>
    /// Prepares the icons for normal or event mode, waits for generateMapFinish, registers
    /// iconAnimationFinish, then runs the icon animation. On a celebrating map it plays the
    /// celebration first and restarts the BGM afterwards.
    /// </summary>
    IEnumerator iconAnimationCo()
    {
        iconAnim.IconInit(mapCreator.Map.IsEventMap);
        while (!generateMapFinish) yield return null;

        iconAnim.IconAnimFinishCallBack(iconAnimationFinish);

        if (mapCreator.Map.isCelebrate)
        {
            mapCreator.PlayCelebrate();
            // Marks the current block object as celebrating before the icon animation starts.
            mapCreator.GetBlockObj(mapCreator.Map.BlockNum).IsCelebrate();


        }
        yield return StartCoroutine(iconAnim.IconAnimProcess(mapCreator.Map));

        if (mapCreator.Map.isCelebrate)
        {
            // Blocks input while the celebration clip finishes; a 10-second clip gives a 7-second
            // wait after the icon animation.
            DontAllowTouch.SetActive(true);
            if (mapCreator.Celebrate.clip != null) yield return new WaitForSeconds(mapCreator.Celebrate.clip.length - 3);
            mapCreator.PlayBGM();

            DontAllowTouch.SetActive(false);
        }

        // Replays the BGM if the scene has loaded but the music is not at full volume after the
        // animation.
        if(isSceneLoadFinish && mapCreator.MapBGM.volume < 1.0f) // なぜか固まる時があるので、念のため
        {
            mapCreator.PlayBGM();
        }
    }

    /// <summary>
    /// Lowering generateMapFinish makes the next iconAnimationCo wait for a new generateMap or for
    /// BlockReleaseAnimation to raise it again.
    /// </summary>
    void iconAnimationFinish()
    {
        DontAllowTouch.SetActive(false);
        generateMapFinish = false;
    }

    /// <summary>
    /// Skips the BGM on a celebrating map, because iconAnimationCo starts it after the celebration
    /// wait. When the map does not exist yet, the BGM starts right away.
    /// </summary>
    void mapSceneLoadFinish()
    {
        isSceneLoadFinish = true;
        if(mapCreator.Map != null && mapCreator.Map.isCelebrate)
        {
            return;
        }
        mapCreator.PlayBGM();
    }


    /// <summary>
    /// The event's opening dialogue, on the first entry to its map (event_group_map_in 0).
    /// </summary>
    IEnumerator eventDialogueCo()
    {
        yield return null;
        DontAllowTouch.SetActive(true);
        // Fades the map music to silence for the dialogue; FadeBGM(1f) below restarts it and fades
        // it back in.
        FadeBGM(0);

        // Loads the DialogueSet prefab from Resources, runs the sheet named by the event, and
        // destroys the instance once the dialogue coroutine ends.
        GameObject DialoguePrefab = Instantiate(Resources.Load<GameObject>("DialogueSet"));
        yield return StartCoroutine(DialoguePrefab.GetComponent<Dialogue.mDialogueManager>().StartDialogue(eventDialogueSheetName));
        Destroy(DialoguePrefab);

        FadeBGM(1f);
        DontAllowTouch.SetActive(false);
    }

    /// <summary>
    /// マップをカレントマップを外して、新しいマップを生成し直す
    /// </summary>
    /// <returns>The map.</returns>
    /// <param name="mapID">Map I.</param>
    public IEnumerator SwitchMap(int mapID)
    {
        // Stores the new id in the stage data, then rebuilds through generateMap. No request is
        // sent, so CreateMap gets the mapAPIData kept from the last map response.
        DontAllowTouch.SetActive(true);
        stageData.MapId = mapID;

        yield return StartCoroutine(generateMap(mapID));

        StartCoroutine(iconAnimationCo());

        // isMapInFirst still holds the value from the last setUpEventContents, because SwitchMap
        // does not call it.
        if (mapCreator.Map.IsEventMap && isMapInFirst == 0) StartCoroutine(eventDialogueCo());
    }

    #region ボタン押し込み時
    /// <summary>
    /// ステージボタンを押したとき
    /// </summary>
    /// <param name="data">ステージの情報</param>
    /// <param name="iconImg">ステージのアイコン</param>
    public void StageButtonClick(MapStage data, Sprite iconImg)
    {
        stageWin.StageWindowSetting(data, iconImg);
        // Starts a coroutine on the stage window's party selector that checks the chosen stage
        // against the party list and card data.
        StartCoroutine(stageWin.GetComponentInChildren<MapPartySelect>().CheckGimmickAvailable(partyData.PartyInfo, cardData, data));
        // Remembers the stage for GoPuzzleSceneButton.
        nextPuzzleStage = data;
    }


    public void BlockButtonOpen(MapBlock info)
    {
        // Lazy creation: the second null check covers CreatePrefab returning null when the prefab
        // is missing.
        if (blockWin == null) blockWin = MapUtil.CreatePrefab<BlockWindow>(MapUtil.BLOCK_WIN, MapWindowParent);
        if(blockWin != null) blockWin.BlockWindow_Active(info,mapCreator.Map.AllStarNum);
    }

    public void OpenSkillCheckWin(PartyInfo party = null)
    {
        if (skillCheckWin == null) skillCheckWin = MapUtil.CreatePrefab<PartySelectScene.SkillExplanationWindow>(MapUtil.SKILLCHECK_WIN, MapWindowParent);
        if(skillCheckWin != null)
        {
            // Without an argument the window opens on the selected party index; with a party it
            // shows that party's skills using the card data.
            if (party == null) skillCheckWin.OpenWindow(partyData.SelectedParty);
            else skillCheckWin.OpenSkillWindow(party, cardData);
        } 
    }

    public void OpenEndrollWin(UnityAction callback)
    {
        // Created with sibling index 1000 instead of the default 100, so it is placed further down
        // the parent's child order than the other windows.
        if (endrollWin == null) endrollWin = MapUtil.CreatePrefab<MapEndrollManager>(MapUtil.ENDROLL_WIN, MapWindowParent, 1000);
        if (endrollWin != null)
        {
            // Adds the caller's callback to the endroll's finish event, then starts the endroll.
            endrollWin.endrollFinish.AddListener(callback);
            endrollWin.StartEndroll();
        }
    }

    public void OpenAchieveWin()
    {
        // Does nothing unless setUpEventContents marked the event as having achievements.
        if (!eventButtons.isAchieve) return;
        if (achieveWin == null)   achieveWin = MapUtil.CreatePrefab<AchieveWindow>(MapUtil.ACHIEVE_WIN, MapWindowParent);
        if(achieveWin != null) achieveWin.SetWindow_Active();
    }

    /// <summary>
    /// ブロックウインドウ中のランキングウインドウ
    /// </summary>
    public void OpenRankingWin()
    {
        if (!eventButtons.isRanking) return;
        if (rankWin == null)  rankWin = MapUtil.CreatePrefab<RankingWindow>(MapUtil.RANKING_WIN, MapWindowParent);
        if(rankWin != null)  rankWin.RankingWindow_Active(ranking_eventId);
    }

    /// <summary>
    /// ブロックウインドウのボーナスウインドウ
    /// </summary>
    public void OpenBonusWin()
    {
        // The bonus window shares the ranking flag and the ranking event id.
        if (!eventButtons.isRanking) return;
        if (bonusWin == null)  bonusWin = MapUtil.CreatePrefab<BounsWindow>(MapUtil.BONUS_WIN, MapWindowParent);
        if(bonusWin != null) bonusWin.BonusWindow_Active(ranking_eventId);
    }
    #endregion

    /// <summary>
    /// ブロック開放
    /// </summary>
    public void BlockRelease()
    {
        // Releases the current block's object first, then asks the map data whether the last block
        // has been released. If so, the latest stage's object is enabled.
        mapCreator.GetBlockObj(mapCreator.Map.BlockNum).BlockRelease();

        bool go_next = mapCreator.Map.LastBlockRelease();

        if (go_next)
        {
            Debug.Log("Go Next Map");
            mapCreator.GetStageObj(mapCreator.Map.LastestStage.idx).StageEnabled();
        }
    }


    /// <summary>
    /// ブロック開放アニメーションイベント
    /// </summary>
    public void BlockReleaseAnimation()
    {
        // Raising generateMapFinish lets iconAnimationCo pass its wait at once, since no map build
        // runs here. Fully cleared maps skip the animation.
        if (mapCreator.Map.isAllCleared) return;
        generateMapFinish = true;
        DontAllowTouch.SetActive(true);
        StartCoroutine(iconAnimationCo());

    }


    /// <summary>
    /// パズル開始ボタンを押したとき
    /// </summary>
    public void GoPuzzleSceneButton()
    {

        if (goPuzzleTap) return;
        goPuzzleTap = true;
		// Cleared so that StartPuzzleAPI waits for this download and not an earlier one.
		isStageDataOK = false;
        DontAllowTouch.SetActive(true);
        SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingAppear();

		//ステージデータ読み込み開始
		getStageData(nextPuzzleStage.id);

		//パズル開始を叩く
		StartCoroutine(StartPuzzleAPI());
       
    }


	IEnumerator StartPuzzleAPI()
	{
		while(!isStageDataOK)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);

        stageData.stageID = nextPuzzleStage.id;
        // The selected party is the index into PartyInfo that is sent with the request.
        stageData.party = partyData.PartyInfo[partyData.SelectedParty];
        stageData.isClear = nextPuzzleStage.isClear;
        stageData.MapId = mapCreator.Map.MapID;

        stageData.ConstHeart = nextPuzzleStage.costHeart;
        stageData.ContinueCrystal = nextPuzzleStage.continue_crystal;
        stageData.ContinueMove = nextPuzzleStage.restart_turn;
        stageData.StageType = nextPuzzleStage.type;
        stageData.isRestart = nextPuzzleStage.isRestart;
		stageData.stageNo = nextPuzzleStage.no;
		stageData.isConversation = nextPuzzleStage.isConversation;
        stageData.SetDialogueName(mapCreator.Map.MapID, nextPuzzleStage.no);

        // Normal maps clear the event background and use the default puzzle music. Event maps
        // leave those stage-data fields as they were and store the event id in PlayerPrefs.
        if (!mapCreator.Map.IsEventMap)
        {
            stageData.EventPuzzleBGName = string.Empty;
            stageData.PuzzleBGMName = MapUtil.DEFAULT_PUZZLE_MUSIC;
        }
        else
        {
            if(mapCreator.Map.eventList != null) PlayerPrefs.SetInt("event_id", mapCreator.Map.eventList.id);
        }

        playerData.PointCurrencyName = mapCreator.Map.eventCurrency;

        // Exactly four member uuids are sent, so the selected party must have at least four
        // members.
        int[] api_party = new int[4];
        for (int i = 0; i < 4; i++)
        {
            api_party[i] = stageData.party.member[i].uuid;
        }



		// The params value is a JSON object built from the party uuids, the map and stage ids, and
		// retry 0, sent beside the uid field.
		var form = new WWWForm();
		var multipartFormSectionParam = new Hashtable()
		{
			{ "party", api_party },
			{ "mapId", stageData.MapId },
			{ "stageId", stageData.stageID },
			{ "retry", 0 },
		};

		form.AddField("uid", playerData.Uid);
		form.AddField("params", LitJson.JsonMapper.ToJson(multipartFormSectionParam));
		StartCoroutine(NetworkManager.Post(PuzzleAPIFinish, form, MapUtil.PUZZLE_API, 0));// <= リトライ回数0
    }

    /// <summary>
    /// On an API error the guard and the blocker are released so the player can tap again.
    /// </summary>
    void PuzzleAPIFinish(SimpleJSON.JSONNode data)
    {
        if (!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Map, string.Empty, MapUtil.PUZZLE_API))
        {
            goPuzzleTap = false;
            DontAllowTouch.SetActive(false);
            return;
        }

        //マップデータのユーザーのHeart数を更新
        playerData.CurHeart = data["player"]["heart"].AsInt;
        // The full response is kept for the game scene before the scene change.
        stageData.puzzleData = data;

        Debug.Log("go next scene: " + stageData.stageID + "  partyNo: " + stageData.party.no+" MAPID: "+ stageData.MapId);

        SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Game);
    }


    public void GoHomeScene()
    {
        // These handlers share the tap guard with the puzzle button; it is not cleared on success
        // because the scene changes.
        if (goPuzzleTap) return;
        goPuzzleTap = true;
        SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Home);
    }

    public void GoWorldMapScene()
    {
        if (goPuzzleTap) return;
        goPuzzleTap = true;
        SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.WorldMap);
    }

    public void GoScenarioScene()
    {
        if (goPuzzleTap) return;
        goPuzzleTap = true;

		// The character is passed both through SubstoryDataSender's static fields and through
		// PlayerPrefs.
		SubstoryDataSender.characterIsSpecified = true;
		SubstoryDataSender.characterId = mapCreator.Map.characterId;
		SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Normal;

		PlayerPrefs.SetInt("substoryCharacterID", mapCreator.Map.characterId);

        SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.ScenarioSelect);
    }


	void getStageData(int stageID)
    {
        // The URL is the stage path plus the id and ".stg". The "t=" query is the local time as
        // yyyyMMddHHmmss, added after "?" because the path has none, so the URL changes every
        // second and a URL-keyed cache will not return an older copy.
        var url = MapUtil.STAGEDATA_PATH + stageID + ".stg";
        url += ((!url.Contains("?")) ? "?" : "&") + "t=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
        Debug.Log("<color=\"green\">Get StageData: " + url + "</color>");
        // WWW errors go to CatchIgnore, which reports them and ends the stream. A 15-second
        // timeout reaches the second Subscribe handler instead.
        ObservableWWW.GetWWW(url)
                    .Select(www => www)
                    .Timeout(TimeSpan.FromSeconds(15))
                    .CatchIgnore((UniRx.WWWErrorException ex) =>
                     {
                         stageLoadError("MapSceneManager: データ取得に失敗しました :" + ex.RawErrorMessage+" "+url);
                     })
                    .Subscribe(www =>
                    {
                        stageData.stageDataBytes = www.bytes;
                        isStageDataOK = true;
                        
                    }, _ =>
                    {
                        stageLoadError("MapSceneManager: データ取得に失敗しました(タイムアウト)");
                    });
    }

	/// <summary>
	/// Logs the message, hides the loading display, opens the error window and clears the tap
	/// guard.
	/// </summary>
	void stageLoadError(string error)
    {
        Debug.LogError(error);
        SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingHide();
        MapErrorWindow.WindowOpenAnimation();
        goPuzzleTap = false;
    }
    #region 他クラスで使用する演出関数
    // 現在使用してないが、後々使いそうなので消さないでください
    public void FadeBGM(float volume)
    {
		UnityEngine.Debug.Log("<color=\"green\">" + volume + "</color>");
        // Kills any running tween on the BGM source without completing it, so fades don't stack.
        // Fading to 1 restarts playback, then the volume moves over one second.
        DOTween.Kill(mapCreator.MapBGM, false);
        if (volume == 1) mapCreator.MapBGM.Play();
        mapCreator.MapBGM.DOFade(volume, 1);
    }
    #endregion
    #region リスナー破棄
    public void ClearMapAssets()
    {
        // Clears the map data and the stored response, then destroys every window. The stage
        // window and event buttons are destroyed without a null check; the lazily created windows
        // only if present.
        mapCreator.ClearMapDatas();
        mapAPIData = null;

        stageWin.ClearStageWindow();
        Destroy(stageWin.gameObject);
		stageWin = null;

        Destroy(eventButtons.gameObject);
        eventButtons = null;

        if (blockWin != null) Destroy(blockWin.gameObject);
        blockWin = null;
        if (rankWin != null) Destroy(rankWin.gameObject);
        rankWin = null;
        if (achieveWin != null) Destroy(achieveWin.gameObject);
        achieveWin = null;
        if (endrollWin != null) Destroy(endrollWin.gameObject);
        endrollWin = null;
        if (skillCheckWin != null) Destroy(skillCheckWin.gameObject);
        skillCheckWin = null;

        manager = null;
        Debug.Log(" Map Cleared ");
    }
    #endregion
}

/// <summary>
/// Static helpers shared by the map scenes: Resources prefab paths, API names, asset name prefixes,
/// data paths and request-form builders. Every member shown is static or const.
/// </summary>
public class MapUtil : MonoBehaviour
{
    public const string BLOCK_WIN = "Map/BlockWindow";
    public const string RANKING_WIN = "Map/RankingWindowParent";
    public const string BONUS_WIN = "Map/BonusWindowParent";
    public const string ACHIEVE_WIN = "Map/AchieveWindowParent";
    public const string ENDROLL_WIN = "Map/EndrollParent";
    public const string MAPTUTORIAL_WIN = "Map/MapTutorialParent";
    public const string SKILLCHECK_WIN = "SkillCheck";
    public const string TUTORIAL_WIN = "TutorialParent";


    public const string WORLD_BUTTON = "WorldMap/WorldMapButton";
    public const string WORLD_CONTAINER = "WorldMap/WorldMapButtonContainer";
    public const string WORLD_BANNER = "WorldMap/WorldMapBanner";

    //API読み込み用名前
    public const string PARTY_API = "partyListAPI";
    public const string MAP_API = "mapAPI";
    public const string PUZZLE_API = "puzzleStartAPI";
    public const string WORLD_API = "worldMapAPI";
    //アトラス名
    public const string MAPBG_ATLAS = "map_atlas_";// atlas
    //画像名
    public const string WORLDBUTTON_IMG = "world_button_";
    public const string WORLDTAG_IMG = "world_tag_";
    public const string WORLDMAP_BG = "worldmap_bg";


    public const string DEFAULT_PUZZLE_MUSIC = "norinori3";
    public const string WORLDMAP_BGM = "norinori3";
    //データパス
    public const string MAPDATA_PRODUCT_PATH = "https://cdn.puzzle-data.example/map_data/";
    public const string MAPDATA_DEV_PATH = "https://cdn.puzzle-data.example/map_data/dev/";
    public const string MAPDATA_NAME = "map_data_";
    public const string STAGEDATA_PRODUCT_PATH = "https://cdn.puzzle-data.example/puzzle_data/stage/stage";
    public const string STAGEDATA_DEV_PATH = "https://dev.puzzle-data.example/Stages/stage";

    public static string MAPDATA_PATH
    {
        get
        {
            // Builds whose bundle identifier matches the release identifier get the product path;
            // any other build gets the dev path.
            if (Application.bundleIdentifier.Equals("com.velmevik.standMyHeroes")) return MAPDATA_PRODUCT_PATH;
            else return MAPDATA_DEV_PATH;
        }
    }
    public static string STAGEDATA_PATH
    {
        get
        {
            if (Application.bundleIdentifier.Equals("com.velmevik.standMyHeroes")) return STAGEDATA_PRODUCT_PATH;
            else return STAGEDATA_DEV_PATH;
        }
    }
    #region 動的にウインドウを生成するとき
    /// <summary>
    /// ウインドウ一つ生成
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    /// <param name="fileName">File name.</param>
    /// <param name="t">T.</param>
    /// <param name="sibling">Sibling.</param>
    public static T CreatePrefab<T>(string fileName, Transform t, int sibling = 100) where T : UnityEngine.Object
    {
        // Returns null and logs an error when the prefab is missing. Otherwise it instantiates the
        // prefab under t, keeping its local layout, sets its sibling index and returns its
        // component of type T, or null if it has none.
        GameObject prefab = Resources.Load<GameObject>(fileName);

        if (prefab == null)
        {
            Debug.LogError("<color=\"red\">Fail to Load " + fileName + "</color>");
            return null;
        }

        GameObject factory = UnityEngine.Object.Instantiate(prefab);
        factory.transform.SetParent(t, false);
        factory.transform.SetSiblingIndex(sibling);
        return factory.GetComponent<T>();
    }
    #endregion

    #region API
    /// <summary>
    /// Each access builds a new form: the player's uid and a params object whose single entry has
    /// an empty key and an empty value.
    /// </summary>
    public static WWWForm PartyListAPIForm
    {
        get
        {
            WWWForm form = new WWWForm();
            LitJson.JsonData data = new LitJson.JsonData();
            data[string.Empty] = string.Empty;
            form.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
            form.AddField("params", data.ToJson());
            return form;
        }
    }

    /// <summary>
    /// For mapID 3 the params field is {"mapId":3}.
    /// </summary>
    public static WWWForm MapAPIForm(int mapID)
    {
        WWWForm form = new WWWForm();
        LitJson.JsonData data = new LitJson.JsonData();
        data["mapId"] = mapID;
        form.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
        form.AddField("params", data.ToJson());
        return form;
    }
    public static WWWForm RankingAPIForm(int eventID)
    {
        WWWForm form = new WWWForm();
        LitJson.JsonData data = new LitJson.JsonData();
        data["eventId"] = eventID;
        form.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
        form.AddField("params", data.ToJson());
        return form;
    }
    public static WWWForm HeartAPIForm
    {
        get
        {
            WWWForm form = new WWWForm();
            LitJson.JsonData data = new LitJson.JsonData();
            data[string.Empty] = string.Empty;
            form.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
            form.AddField("params", data.ToJson());
            return form;
        }
    }

    public static WWWForm PuzzleAPIForm()
    {
        return null;
    }

    public static WWWForm WorldAPIForm
    {
        get
        {
            WWWForm form = new WWWForm();
            LitJson.JsonData data = new LitJson.JsonData();
            data[string.Empty] = string.Empty;
            form.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
            form.AddField("params", data.ToJson());
            return form;
        }
    }
    #endregion
    #region その他Util
    /// <summary>
    /// ガベージコレクト
    /// </summary>
    public static void MapGCCollect()
    {
        // Unloads unused assets, then collects, waits for finalizers and collects again, so
        // objects released by the finalizers are reclaimed in the second pass.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }
    #endregion


}
