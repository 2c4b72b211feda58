/*
 * Loads a map's stage layout JSON and merges it with the player's progress JSON into a MapData,
 * then builds the map's UI from it. The layout text comes from a bundled Resources text asset, or
 * from an HTTP download when no bundled asset exists or when an override file name is set. The
 * text is handed over through mapDLString. CreateMap waits each frame until that field is filled,
 * builds MapData, and on success runs four coroutines that create the backgrounds, stage buttons,
 * block buttons and dotted trails. Once all four have finished, it loads the BGM and event sprites
 * and raises the finish flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using SimpleJSON;
using multi;
using torretroLib;

public class MapCreator : MonoBehaviour
{
    /// <summary>
    /// The map BGM.
    /// </summary>
    [Header("BGM")]
    public AudioSource MapBGM;
    public AudioSource Celebrate;
    /// <summary>
    /// The map BG parent.
    /// </summary>
    [Header("背景オブジェクト")]
    public Transform MapBGParent;
    public Image MapBGImg;
    /// <summary>
    /// Suffixes appended to eventCurrency in setEventSprite, in order; for currency "c" the sprites
    /// loaded are "c_1", "c_2" and "c_achieve_text", which go into EventImg_1, EventImg_2 and
    /// EventImg_3.
    /// </summary>
    string[] event_ImgName =
        new string[] { "_1", "_2", "_achieve_text" };

    /// <summary>
    /// The stage button.
    /// </summary>
    [Header("ステージアイコン")]
    public StageButton stageButton;
    public BlockButton blockButton;
    public GameObject PointObj;
    public Sprite[] PointSprite;
    /// <summary>
    /// Filled by CreateStages in the order of Stages, so a list index equals the stage's idx;
    /// emptied by ClearAllContents.
    /// </summary>
    private List<StageButton> stageObjList = new List<StageButton>();
    /// <summary>
    /// Holds only the first BlockNum blocks, in block order; GetBlockObj reads it with a one-based
    /// index.
    /// </summary>
    private List<BlockButton> blockObjList = new List<BlockButton>();

    /// <summary>
    /// The map button parent.
    /// </summary>
    [Header("ステージコンテントを格納する場所")]
    public Transform MapButtonParent;
    public Transform MapBossParent;
    public Transform MapNumParent;
    public Transform PointParent;

    //イベント表示用
    [Header("イベント通貨画像")]
    public Sprite EventImg_1;
    public Sprite EventImg_2;
    public Sprite EventImg_3;
    /// <summary>
    /// Set to false at the start of CreateMap and to true only when the Zip of all four generation
    /// coroutines has emitted.
    /// </summary>
    private bool isLoadFinish = false;

    private MapData mapData;

    /// <summary>
    /// Handoff between the loaders and CreateMap: null while a download is pending, the JSON text
    /// on success, or the literal "failed" after an error or timeout.
    /// </summary>
    private string mapDLString;

    // ゲームデータを読み込む
    void Awake()
    {
        // A non-empty updateJson names a replacement file, which is downloaded even when a bundled
        // asset exists.
        if (!string.IsNullOrEmpty(SceneDataManager.Instance.StageData.updateJson)) {
            getMapDataFromAWS(SceneDataManager.Instance.StageData.updateJson);

            Debug.LogError($"MapCreator: 緊急用ファイルを読み込んできます :{SceneDataManager.Instance.StageData.updateJson}");
        } else {
            string fileName = "map_data_" + SceneDataManager.Instance.StageData.MapId;
            // アプリ内テストマップ（Resourcesから読み込み）
            TextAsset apText = Resources.Load<TextAsset>("MapData/" + fileName);
            // The download uses the same "map_data_<MapId>" name, and only when Resources has no
            // asset under "MapData/".
            if (apText == null) {
                getMapDataFromAWS("map_data_" + SceneDataManager.Instance.StageData.MapId);
            }
            else {
                Debug.Log("MapCreator: ローカルにデータが存在しました");
                // The bundled text is stored at once, so CreateMap's first per-frame check already
                // finds it.
                mapDLString = apText.text;
            }
        }

    }


    /// <summary>
    /// Starts an asynchronous GET of fileName + ".json" under MapUtil.MAPDATA_PATH and shows the
    /// loading indicator; the result arrives later in mapDLString.
    /// </summary>
    void getMapDataFromAWS(string fileName) {
        // AWSダウンロード
        SceneDataManager.Instance.NowLoadingAppear();
        string url = MapUtil.MAPDATA_PATH + fileName + ".json";
        // Appends a local-time stamp in yyyyMMddHHmmss format as the "t" parameter, using "&" if
        // the URL already has a query, so each request URL differs from the last.
        url = url + (url.Contains("?") ? "&" : "?") + "t=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        Debug.Log("<color=\"green\">Get MapData: " + url + "</color>");
        ObservableWWW.Get(url)
            .Select((string www) => www)
            .Timeout(TimeSpan.FromSeconds(15))
            .CatchIgnore((WWWErrorException ex) =>
            {
                // CatchIgnore swallows WWWErrorException and completes the stream, so an HTTP
                // failure ends here with "failed" and the success handler never runs.
                Debug.LogError($"MapCreator: データ取得に失敗しました :{ex.RawErrorMessage} {url}");
                mapDLString = "failed";
            })
            .Subscribe(
                (string www) =>
                {
                    mapDLString = www;
                    Debug.Log("<color=\"green\">Get MapData Sucess</color>");
                }
            ,
                _ =>
                {
                    // Reached for exceptions other than WWWErrorException, such as the
                    // TimeoutException after 15 seconds; setting "failed" lets CreateMap take its
                    // failure branch.
                    Debug.LogError("MapCreator: データ取得に失敗しました(タイムアウト？) :");
                    mapDLString = "failed";
                }
            );
    }

    public bool GenerateMapFinish
    {
        get
        {
            return this.isLoadFinish;
        }
    }

    public MapData Map
    {
        get
        {
            return this.mapData;
        }
        set
        {
            this.mapData = value;
        }
    }

    /// <summary>
    /// Merged map model: layout, styling and event settings come from the master JSON, and progress
    /// fields come from the user JSON. The two are matched by array position.
    /// </summary>
    public class MapData
    {
        /// <summary>
        /// Set to 1 only at the end of SetUpMapData; stays 0 if either JSON is null or fails to
        /// parse. CreateMap checks it before generating.
        /// </summary>
        public int isLoadSuceed;

        //マップID
        public int MapID;
        //イベントマップかどうか
        public int MapType;
        public string BGMFileName;
        public string BackGroundFileName;
        public int StageNumInMap;

        // ラストに進んだステージの情報
        public MapStage LastestStage;
        public MapStage[] Stages;

        public MapBlock[] Blocks;
        // 全てクリアしてる場合はtrue
        public bool isAllCleared;
        // マップを初めてクリア通知の場合はtrue
        public bool isCelebrate;

        //キャラクターID
        public int characterId;
        //イベント通貨画像
        public string eventCurrency;
        //追加のためのポイント
        public int eventPointAll;
        //現在のポイント
        public int eventPointCurrent;

        //イベントのマップ
        public MapEventClass eventList;

        public int isRanking;
        public int isAchieve;
        public int isAtlas;

        /// <summary>
        /// MapAPIData is the user-progress JSON and mapJsonText is the layout master; both parse
        /// into MapAPIClass. Any early return leaves isLoadSuceed at 0.
        /// </summary>
        public MapData(string MapAPIData, string mapJsonText, int mapID)
        {
            this.MapID = mapID;
            isLoadSuceed = 0;

            MapAPIClass mapDataMaster = new MapAPIClass();
            MapAPIClass mapDataParse = new MapAPIClass();

            // JsonUtility throws on malformed text; the catch logs the error and returns without
            // setting up data.
            try {
                // Mapののマスターデータ
                mapDataParse = JsonUtility.FromJson(MapAPIData, typeof(MapAPIClass)) as MapAPIClass;
                if (mapDataParse == null) {
                    return;
                }

                if (mapJsonText != null) {
                    mapDataMaster = JsonUtility.FromJson(mapJsonText, typeof(MapAPIClass)) as MapAPIClass;
                }
                else {
                    return;
                }
            }
            catch {
                Debug.LogError("CreateMap: MapののJsonデータが不正です 正しいデータを上げなおしてください");
                return;
            }

            SetUpMapData(mapDataParse, mapDataMaster);
        }

        // マスターデータとユーザーの進行状況を合わせる
        private void SetUpMapData(MapAPIClass mapAPIParse, MapAPIClass mapData)
        {
            MapType = mapData.map.map_type;
            BGMFileName = mapData.map.bgm;
            BackGroundFileName = mapData.map.background;
            StageNumInMap = mapData.map.stage_count;
            characterId = mapData.map.character_id;
            // isAtlas is 0 only for event maps whose is_long_bg is not 1, which makes
            // SetMapBackGround load one sprite per file name; every other map loads a single
            // atlas. For example, an event map with is_long_bg 0 gives 0, and a map of type 1
            // gives 1.
            isAtlas = IsEventMap && mapData.map.is_long_bg != 1 ? 0 : 1;
            // Stages holds the master's stage objects, and the loop writes progress fields into
            // those same objects.
            Stages = mapData.map.stage;

            bool isFoundLastest = false;
            for (int i = 0; i < Stages.Length; i++)
            {
                // The progress array may be shorter than the layout; master stages past its end
                // are left as the master JSON gave them.
                if (i >= mapAPIParse.map.stage.Length)
                {
                    break;
                }

                Stages[i].isClear = mapAPIParse.map.stage[i].isClear;
                Stages[i].hiScore = mapAPIParse.map.stage[i].hiScore;
                Stages[i].star = mapAPIParse.map.stage[i].star;
                Stages[i].is_bonus = mapAPIParse.map.stage[i].is_bonus;
                // idx records the array position; LastestStage.idx, phases and the button lists
                // all rely on it.
                Stages[i].idx = i;

                // LastestStage is the first uncleared stage in order; with isClear values 1,1,0,0
                // it is index 2.
                if (!isFoundLastest && Stages[i].isClear == 0)
                {
                    isFoundLastest = true;
                    LastestStage = Stages[i];
                }
            }

            // When every matched stage is cleared, the map counts as fully cleared and the latest
            // stage is the last one.
            if (!isFoundLastest)
            {
                isAllCleared = true;
                LastestStage = Stages[Stages.Length - 1];
            }

            // Blocks stays null unless both JSONs carry block arrays; BlockNum then reports 0 and
            // GetBlockInfo returns null.
            if (mapData.map.block != null && mapAPIParse.map.block != null)
            {
                Blocks = mapData.map.block;
                for (int i = 0; i < Blocks.Length; i++)
                {
                    if (i >= mapAPIParse.map.block.Length)
                    {
                        break;
                    }

                    Blocks[i].isRelease = mapAPIParse.map.block[i].isRelease;
                }
            }

            // Event data is taken only for event maps that have event lists in both JSONs, and
            // only from each list's first entry.
            if (IsEventMap && mapData.eventList != null && mapAPIParse.eventList != null)
            {
                eventList = mapData.eventList[0];
                eventCurrency = eventList.eventImage;
                eventList.event_group_map_in = mapAPIParse.eventList[0].event_group_map_in;
                isRanking = mapData.map.isRanking;
                isAchieve = mapData.map.isAchieve;
                // Writes the event's default puzzle background and BGM into the shared stage data
                // for use outside this class.
                SceneDataManager.Instance.StageData.EventPuzzleBGName = mapData.eventList[0].default_bg;
                SceneDataManager.Instance.StageData.PuzzleBGMName = mapData.eventList[0].default_bgm;
                eventPointAll = mapAPIParse.eventList[0].eventPoint;
                // Remaining points are the total earned minus the cost spent; for example, 500
                // earned and 120 spent leaves 380.
                eventPointCurrent = eventPointAll - mapAPIParse.eventList[0].costEventPoint;
                Debug.Log(eventPointCurrent);
            }

            // IconPos writes to SceneDataManager's MapIconPos, so this seeds the shared icon
            // position from the PlayerPrefs key "mappos_<MapID>", defaulting to 0.
            IconPos = PlayerPrefs.GetInt("mappos_" + MapID, 0);
            // Must run after LastestStage and Blocks are set, because it may step LastestStage
            // back by one.
            CheckLastStageInfo();
            isLoadSuceed = 1;
        }

        /// <summary>
        /// Counts the blocks that have been reached: all of them when the map is cleared, otherwise
        /// the cleared check-point stages from 0 through the latest stage. For example, with the
        /// latest stage at idx 5 and stages 1 and 3 as cleared check points, the count is 2. It is
        /// recomputed on each read, so it changes when LastestStage moves.
        /// </summary>
        public int BlockNum
        {
            get
            {
                if (Blocks == null)
                {
                    return 0;
                }

                int idx = 0;
                if (isAllCleared)
                {
                    idx = Blocks.Length;
                }
                else
                {
                    for (int i = 0; i < LastestStage.idx + 1; i++)
                    {
                        if (Stages[i].next_check_point == 1 && Stages[i].isClear == 1)
                        {
                            idx++;
                        }
                    }
                }

                return idx;
            }
        }

        public int StageNum
        {
            get
            {
                return Stages.Length;
            }
        }

        /// <summary>
        /// This is the latest stage's index, not a count; stages 0 through this value are playable.
        /// </summary>
        public int ActiveStageNum
        {
            get
            {
                return LastestStage.idx;
            }
        }
        /// <summary>
        /// Returns the block for the most recently reached check point, or null when none has been
        /// reached.
        /// </summary>
        public MapBlock LastestBlockInfo
        {
            get
            {
                if (BlockNum == 0)
                {
                    return null;
                }
                else
                {
                    return GetBlockInfo(BlockNum - 1);
                }
            }
        }

        public int NowMapPhase
        {
            get
            {
                return GetMapPhase(IconPos);
            }
        }

        public int IconPos
        {
            get
            {
                return SceneDataManager.Instance.StageData.MapIconPos;
            }
            set
            {
                SceneDataManager.Instance.StageData.MapIconPos = value;
            }
        }

        /// <summary>
        /// True when the latest stage lies past the stored icon position, meaning the icon has to
        /// move forward.
        /// </summary>
        public bool IsIconAnimation
        {
            get
            {
                int idx = this.IconPos;
                if (LastestStage.idx > idx)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True when the latest stage is in a later phase than the icon. For example, with
        /// StageNumInMap 10, an icon at 8 is in phase 1 and a latest stage at 12 is in phase 2,
        /// which gives true.
        /// </summary>
        public bool IsMapAnimation
        {
            get
            {
                int iconPhase = GetMapPhase(IconPos);
                int nextPhase = GetMapPhase(LastestStage.idx);
                if (nextPhase > iconPhase)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsEventMap
        {
            get
            {
                // This works out to MapType != 1: any map type other than 1 counts as an event
                // map.
                return (this.MapType == 1 ? 0 : 1) == 0 ? false : true;
            }
        }

        /// <summary>
        /// Sums the stars of stages 0 through the latest stage inclusive.
        /// </summary>
        public int AllStarNum
        {
            get
            {
                int starNum = 0;
                for (int i = 0; i < LastestStage.idx + 1; i++)
                {
                    starNum += Stages[i].star;
                }

                return starNum;
            }
        }

        /// <summary>
        /// Phases are 1-based windows of StageNumInMap consecutive stages. With 10 per window, idx
        /// 0–9 is phase 1 and idx 10–19 is phase 2. An idx beyond the last window returns the
        /// number of windows. StageNumInMap must be positive for the loop to advance.
        /// </summary>
        public int GetMapPhase(int idx)
        {
            int phase = 0;
            int i = 0;
            while (i < Stages.Length)
            {
                phase++;
                if (i <= idx && idx < i + StageNumInMap)
                {
                    return phase;
                }

                i += StageNumInMap;
            }

            return phase;
        }

        /// <summary>
        /// Linear search for the stage whose no matches; returns that stage's idx, or 0 when none
        /// matches, the same result as stage 0.
        /// </summary>
        public int GetIdxFormNo(int no)
        {
            int i = 0;
            while (i < Stages.Length)
            {
                if (no == Stages[i].no)
                {
                    return Stages[i].idx;
                }
                i++;
            }
            return 0;
        }

        /// <summary>
        /// Moves the latest stage forward one position and marks the block of the now-latest check
        /// point as released, which reverses the step back taken in CheckLastStageInfo.
        /// LastestStage must change first, because LastestBlockInfo is computed from it. Returns
        /// false when the map is already cleared.
        /// </summary>
        public bool LastBlockRelease()
        {
            if (isAllCleared)
            {
                return false;
            }

            // Requires a stage after the current latest one.
            int idx = LastestStage.idx + 1;
            LastestStage = Stages[idx];
            LastestBlockInfo.isRelease = 1;
            isCelebrate = false;

            return true;
        }

        public bool IsStageActive(int idx)
        {
            if(idx > LastestStage.idx)
            {
                return false;
            }

            return true;
        }

        public MapBlock GetBlockInfo(int idx)
        {
            if (Blocks == null)
            {
                return null;
            }

            if (idx >= Blocks.Length)
            {
                return null;
            }

            return Blocks[idx];
        }

        /// <summary>
        /// When the latest reached block is not yet released, steps the latest stage back one
        /// (unless the map is cleared) and flags the celebration. Trace: stage 4 is a cleared check
        /// point and stage 5 is uncleared, so the latest stage is 5, BlockNum is 1 and block 0 has
        /// isRelease 0. The latest stage becomes 4, which still counts that check point, and
        /// isCelebrate becomes true.
        /// </summary>
        public void CheckLastStageInfo()
        {
            if (LastestBlockInfo != null)
            {
                if (LastestBlockInfo.isRelease == 0)
                {
                    if (!isAllCleared)
                    {
                        LastestStage = Stages[LastestStage.idx - 1];
                    }

                    Debug.Log("MapCreator: Is not Released");
                    isCelebrate = true;
                }
            }
        }
    }

    /// <summary>
    /// An index at or beyond the list's count falls back to the first stage button.
    /// </summary>
    public StageButton GetStageObj(int idx)
    {
        if (stageObjList.Count <= idx)
        {
            idx = 0;
        }
        return stageObjList[idx];
    }

    /// <summary>
    /// Uses a one-based index: block n is element n-1. An index of 0, or one larger than the count,
    /// falls back to the first block.
    /// </summary>
    public BlockButton GetBlockObj(int idx)
    {
        if (idx == 0 || blockObjList.Count < idx)
        {
            idx = 1;
        }
        return blockObjList[idx - 1];
    }

    /// <summary>
    /// Creates the map.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="MapID">Map ID.</param>
    public void CreateMap(JSONNode data, int MapID)
    {
        // The progress JSON is passed in, while the layout text comes from mapDLString, which
        // Awake fills. Earlier generated objects are destroyed first.
        isLoadFinish = false;

        this.ClearAllContents();

        // マップデータの取得を待ってから生成する
        this.UpdateAsObservable()
            .Where(_ => !string.IsNullOrEmpty(mapDLString))
            .Timeout(TimeSpan.FromSeconds(15))
            .Take(1)
            .Subscribe(_ =>
            {
                // Runs on the first frame mapDLString is non-empty, and only once. If nothing
                // arrives within 15 seconds, the error handler below runs instead.
                if (!mapDLString.Equals("failed"))
                {
                    //マップがちゃんと作られたりしたか確認
                    this.Map = new MapData(data.ToString(), mapDLString, MapID);
                    // data.ToString() turns the progress node back into JSON text for JsonUtility.
                    if (this.Map.isLoadSuceed == 1)
                    {
                        this.GenerateMapCo(this.mapData);
                    }
                    else
                    {
                        Debug.LogError("CreateMap: Map生成に失敗しました");
                    }
                }
                else
                {
                    Debug.LogError("CreateMap: Mapデータの取得に失敗しています");
                    SceneDataManager.Instance.NowLoadingAppear();
                }
            },
            _ =>
            {
                SceneDataManager.Instance.NowLoadingAppear();
                Debug.LogError("CreateMap: Mapデータが見つからず\u3000処理を書いてね");
            });
    }

    /// <summary>
    /// Clips are cleared before their sources are dropped; afterwards PlayBGM, PlayCelebrate and
    /// generation need these references assigned again.
    /// </summary>
    public void ClearMapDatas()
    {
        this.Map = null;
        ClearAllContents();
        EventImg_1 = null;
        EventImg_2 = null;
        EventImg_3 = null;
        MapBGM.clip = null;
        MapBGM = null;
        Celebrate.clip = null;
        Celebrate = null;
        stageButton = null;
        blockButton = null;
        MapBGImg = null;
    }

    public void PlayBGM()
    {
        Debug.Log("<color=\"green\">Play</color>");
        MapBGM.Stop();
        // DOKill stops any running volume tween on the source, so it cannot override the volume
        // reset below.
        MapBGM.DOKill();
        MapBGM.volume = 1;
        MapBGM.Play();
    }

    public void PlayCelebrate()
    {
        Celebrate.Stop();
        Celebrate.volume = 1;
        Celebrate.Play();
    }

    //AWSからデータのダウンロードが終わったタイミングから、ここを呼び出してください
    private void GenerateMapCo(MapData map)
    {
        // Volume 0 means PlayBGM has not run yet; the BGM load callback starts playback only if
        // PlayBGM has since set the volume back to 1.
        MapBGM.volume = 0;
        if (map.isCelebrate)
        {
                // The celebration clip is loaded only when MapData flagged a not-yet-released
                // block; PlayCelebrate plays it.
                AssetBundleRx.LoadBundleAudio("boss_clear",
                (AudioClip clip) =>
                {
                    Celebrate.clip = clip;
                }
                );
        }

        //マップに現れる背景のセットアップ
        IObservable<Unit> settingBG = Observable.FromCoroutine(() => SetMapBackGround(map), false);


        /* ステージと接続点のインスタンス生成 */

        IObservable<Unit> settingStage = Observable.FromCoroutine(() => CreateStages(map), false);

        // With the false argument, each coroutine runs only when the Zip below subscribes, and
        // each emits once, when it finishes.
        IObservable<Unit> blockStage = Observable.FromCoroutine(() => CreateBlocks(map), false);

        /* 中間地点 */
        IObservable<Unit> settingPoint = Observable.FromCoroutine(() => StagePoints(map), false);

        /**取得したデータを設定反映させる**/
        Observable.Zip(settingBG, settingStage, blockStage, settingPoint)
            .Subscribe(_ =>
            {
                // Runs once Zip has seen all four coroutines finish; an error from any of them
                // goes to the error handler instead.
                AssetBundleRx.LoadBundleAudio(map.BGMFileName,
                 (AudioClip clip) =>
                 {
                     this.MapBGM.clip = clip;
                     if (MapBGM.volume == 1)
                     {
                         MapBGM.Play();
                     }
                 },
                 null);
                if (map.IsEventMap && !string.IsNullOrEmpty(Map.eventCurrency))
                {
                    StartCoroutine(setEventSprite(map.eventCurrency));
                }
                // Set before the BGM and event sprites finish loading; those arrive later through
                // their callbacks.
                isLoadFinish = true;
            }
            ,
            _ =>
            {
                Debug.Log("MapCreator: Fail to Create Map");
            }
            ).AddTo(this);
    }

    private IEnumerator CreateStages(MapData data)
    {
        this.stageObjList.Clear();
        // ステージを作る
        foreach (var m_data in data.Stages)
        {
            var m_stageB = Instantiate<StageButton>(this.stageButton);
            m_stageB.transform.SetParent(this.MapButtonParent, false);
            // A button is active only when its stage index is at or before the latest stage.
            m_stageB.InitButton(m_data, data.IsEventMap, data.IsStageActive(m_data.idx));
            stageObjList.Add(m_stageB);
        }
        yield return null;
    }

    private IEnumerator CreateBlocks(MapData data)
    {
        this.blockObjList.Clear();
        if (data.Blocks == null)
        {
            yield break;
        }
        
        MapBlock[] blocks = data.Blocks;
        int blockCounter = 0;
        // Only blocks up to BlockNum get buttons, so a list position matches the block index.
        while (blockCounter < data.BlockNum)
        {
            MapBlock m_data = blocks[blockCounter];
            var m_BlockB = Instantiate<BlockButton>(this.blockButton);
            m_BlockB.transform.SetParent(this.MapButtonParent, false);
            m_BlockB.InitButton(data.IsEventMap, m_data);
            this.blockObjList.Add(m_BlockB);
            blockCounter++;
        }
        yield return null;
    }

    /// <summary>
    /// Draws dots between each pair of consecutive stages, from stage 0 up to the latest stage. The
    /// dots are spaced 50 units apart along the straight line between the two stages.
    /// </summary>
    private IEnumerator StagePoints(MapData data)
    {
        int interval = 50;
        for (int stageCount = 0; stageCount < data.ActiveStageNum; stageCount++)
        {
            // The last stage has no following stage to connect to.
            if (data.Stages.Length - 1 == stageCount)
            {
                break;
            }

            MapStage curStage = data.Stages[stageCount];
            MapStage nextStage = data.Stages[stageCount + 1];

            float x;
            float y = 0;

            float x0 = curStage.posX;
            float y0 = curStage.posY;

            // No dots are drawn leading away from a check-point stage.
            if (curStage.next_check_point == 1)
            {
                continue;
            }

            float x1 = nextStage.posX;
            float y1 = nextStage.posY;

            // 2点A(x0, y0), B(x1, y1)を結ぶベクトルと単位ベクトルを用意
            var v = new Vector2(x1 - x0, y1 - y0);
            // Trace for stages at (0,0) and (0,300): the start moves to y 50, and dots are placed
            // at y 100, 150, 200 and 250. The loop stops when the remaining distance is 50.
            v.Normalize();

            // 次のステップからドッド表示を開始
            x0 += v.x * interval;
            y0 += v.y * interval;

            x = x0;
            y = y0;

            // Caps each segment at 500 dots.
            int avoidLoop = 0;
            while (Mathf.Sqrt((x1 - x) * (x1 - x) + (y1 - y) * (y1 - y)) > interval && avoidLoop < 500)
            {
                x += v.x * interval;
                y += v.y * interval;

                GameObject point = Instantiate(PointObj);
                point.transform.SetParent(PointParent, false);
                point.GetComponent<RectTransform>().localPosition = new Vector3(x, y);
                // Sprite 1 is used on event maps and sprite 0 on other maps.
                point.GetComponent<Image>().sprite = PointSprite[data.IsEventMap ? 1 : 0];
                point.SetActive(true);

                avoidLoop++;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Destroys the generated children under each parent, keeping the children named like the
    /// prefab templates and the one named "CharaIcon". Destroy takes effect at the end of the
    /// frame.
    /// </summary>
    private void ClearAllContents()
    {
        // prefabコピー分を削除する
        foreach (Transform child in this.MapButtonParent)
        {
            if (child.name != stageButton.name && child.name != blockButton.name)
            {
                var go = child.gameObject;
                Destroy(go);
                go = null;
            }


        }

        foreach (Transform child in this.PointParent)
        {
            if (child.name != PointObj.name)
            {
                var go = child.gameObject;
                Destroy(go);
                go = null;
            }
        }

        foreach (Transform child in this.MapBGParent)
        {
            var go = child.gameObject;
            Destroy(go);
            go = null;


        }

        foreach (Transform child in MapNumParent)
        {
            if (child.name != "CharaIcon")
            {
                var go = child.gameObject;
                Destroy(go);
                go = null;
            }
        }

        foreach (Transform child in this.MapBossParent)
        {
            var go = child.gameObject;
            Destroy(go);
            go = null;
        }

        this.stageObjList.Clear();
        this.blockObjList.Clear();
    }

    //特殊背景をセットアップする
    private IEnumerator SetMapBackGround(MapData data)
    {
        // BackGroundFileName is a comma-separated list; ","[0] is the ',' character.
        string[] mapBGs = data.BackGroundFileName.Split(","[0]);
        var BGNum = mapBGs.Length;
        // One Image is created per file name, each filled by its own sprite load; every failed
        // load adds three curtain images.
        if (data.isAtlas == 0)
        {
            for (int mapBGCount = 0; mapBGCount < mapBGs.Length; ++mapBGCount)
            {
                string filename = mapBGs[mapBGCount];

                Image eventBG = Instantiate<Image>(MapBGImg);
                eventBG.transform.SetParent(MapBGParent, false);
                eventBG.gameObject.SetActive(true);

                void setImage(Sprite sprite)
                {
                    eventBG.sprite = sprite;
                }

                void failed()
                {
                    this.backGroundLoadFailure();
                }

                AssetBundleRx.LoadBundleSprite(filename,
                    setImage,
                    failed,
                    true);

            }
        }
        else
        {
            // On failure, adds three curtain images for each listed background name; for example,
            // two names give six curtains.
            AssetBundleRx.LoadBundleScriptable<MapBGAtlas>("map_atlas_" + data.MapID,
                atlas =>
                {
                    for (int i = 0; i < atlas.MapBGs.Length; i++)
                    {
                        var eventBG = Instantiate<Image>(MapBGImg);
                        eventBG.transform.SetParent(MapBGParent, false);
                        eventBG.gameObject.SetActive(true);
                        eventBG.sprite = atlas.MapBGs[i];
                    }

                },
                () =>
                {
                    for (int i = 0; i < BGNum; i++)
                    {
                        this.backGroundLoadFailure();
                    }
                });
        }
        // Ends right after the loads are requested, so Zip can complete before the sprites arrive.
        yield return null;
    }

    /// <summary>
    /// Adds three images showing the Resources sprite "Sprite/Curtain".
    /// </summary>
    private void backGroundLoadFailure()
    {
        for (int i = 0; i < 3; ++i)
        {
            var eventBG = Instantiate<Image>(this.MapBGImg);
            eventBG.transform.SetParent(this.MapBGParent, false);
            eventBG.gameObject.SetActive(true);
            eventBG.sprite = Resources.Load<Sprite>("Sprite/Curtain");
        }
    }

    /// <summary>
    /// Waits one frame, then requests the three event sprites; each field is set when its load
    /// completes, and no failure callback is given.
    /// </summary>
    private IEnumerator setEventSprite(string currency)
    {
        yield return null;
        string name1 = currency + event_ImgName[0];
        AssetBundleRx.LoadBundleSprite(name1,
            (Sprite sprite) =>
            {
                EventImg_1 = sprite;
                Debug.Log("Event Loaded");
            }
            ,
            null,
            true);

        // pngをAWSからダウンロード
        string name2 = currency + event_ImgName[1];
        AssetBundleRx.LoadBundleSprite(name2,
            (Sprite sprite) =>
            {
                EventImg_2 = sprite;
            }
            ,
            null,
            true);

        // pngをAWSからダウンロード
        string name3 = currency + event_ImgName[2];
        AssetBundleRx.LoadBundleSprite(name3,
            (Sprite sprite) =>
            {
                EventImg_3 = sprite;
            },
        null,
            true);
    }
}
