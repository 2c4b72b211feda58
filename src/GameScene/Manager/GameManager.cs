/*
 * Runs one puzzle stage. It loads player, stage and card data, gets the stage's FlatBuffers bytes
 * (from the saved stage's download or a debug download) and passes them to StageManager. It then
 * builds the grid, plays optional dialogue and tutorials, shows the target window and sets the
 * shared state to Playing. During play it keeps the move-or-time counter, the evi count and the
 * puzzle score; setting any of them adds to the value and refreshes its on-screen Text.
 * ClearJudgement and Lost decide the end: a clear runs a coroutine that turns leftover moves into
 * bonus pieces and score before the clear window opens. Other classes reach this component through
 * the static `action`, which Awake assigns, and share the static game state through SetState and
 * CheckState.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using LitJson;
using SimpleJSON;
using System;
using DG.Tweening;
using UnityEngine.UI;
using GameScene.Object;
using multi;
using DataManager;
using UnityEngine.Networking;
using FlatBuffers = Google.FlatBuffers;



namespace GameScene.Manager
{
    public class GameManager : MonoBehaviour
    {
        ///// <summary>
        ///// ゲームに入った時のゲーム開始フラグ
        ///// ClearFlagとは関係なく、ゲームが始まるとONになります。
        ///// </summary>
        public static bool IsGameStart = false;
        //////////////////////// PRIVATE DATA

        const float waitStartTime = 3f;


        /// <summary>
        /// LoadData fills this from SceneDataManager at Start, so any value set in the Inspector is
        /// not kept.
        /// </summary>
        [System.NonSerialized]
        public PlayerDataManager player;        //　プレイヤー情報
        public StageDataManager stageData;       //　ステージ情報

        /// <summary>
        /// Supplies the leader card's SystemName in GameStart, and is passed to the skill and
        /// sub-skill setup.
        /// </summary>
        DataManager.CardDataManager cardData;    //　カードデータ管理クラス
        /// <summary>
        /// Copied from stageData in LoadData. GameStart treats member[0] as the leader whose Live2D
        /// model and analytics name are used.
        /// </summary>
        private PartyInfo party;                 //　パーティー情報

        public TutorialManager tutorialCtrl;          //　チュートリアルを管理するシステム
        public PuzzleTutorial puzzleTutorialwin;
        /// <summary>
        /// Start activates it, and PuzzleMaskDelete hides it once the dialogue ends or is skipped.
        /// </summary>
        public GameObject PuzzleMask;                 //　パズルシーン専用のマスク　チュートリアルデータ受信の役割もあり！

        /// <summary>
        /// Holds the stage BGM loaded from the cache bundle. A dialogue can parent its own BGM
        /// object under it; Continue and BGMFadeOut then act on that first child instead of this
        /// source.
        /// </summary>
        public AudioSource BGMObj;

        public Image PuzzleBackGround;                //  The Sprite For Background Image.

        public GameObject DialogueSet;          //　会話に使うPrefab
        public ButtonAnimation GimTutorialButton;
        //	Skill Manager
        [SerializeField]
        private SkillManager skill;

        /// <summary>
        /// Awake sets this to the newest instance. The static PushContinue property and other
        /// classes go through it, so they need Awake to have run first; with action still null,
        /// PushContinue throws a NullReferenceException.
        /// </summary>
        public static GameManager action = null;

        private bool pushContinue = false;

        /// <summary>
        /// Start clears this, and gameStart sets it to true just before the state becomes Playing.
        /// </summary>
        public static bool GameStartFlag = false;

        /// <summary>
        /// GameStart resets this. ClearCleanProcess sets it after the first power-piece pass and
        /// before leftover moves become bonus pieces.
        /// </summary>
        public static bool BonusBefore = false;

        /// <summary>
        /// GameStart resets this. After a clear, ClearCleanProcess waits while it stays true, for
        /// about 10 s at most.
        /// </summary>
        public static bool LeaderSkillWatch = false;

        public static bool FreeContinue = false;

        private TextAsset stage;

        /// <summary>
        /// Indexed by sub-skill slot (0–3). GameStart fills each entry with a voice file name from
        /// the party JSON, and readSeFile loads that name into the same slot of subVoiceSE.
        /// </summary>
        public static string[] subVoice = new string[4];

        [SerializeField]
        public bool SubskillRepeat = false;

        /** use by attack leader skill **/
        [System.NonSerialized]
        public int RestOfTurn;
        /** end */

        //////////////////////// MOVE
        [SerializeField]
        private Text moveRender;

        /// <summary>
        /// In move stages this holds the moves left; in time and evi stages it holds the seconds
        /// left, which gameTimer lowers by one each second.
        /// </summary>
        private int moveCount;
        public static bool PushContinue
        {
            get
            {
                return action.pushContinue;
            }
            set
            {
                action.pushContinue = value;
            }
        }
        /// <summary>
        /// The setter adds rather than assigns: MoveCount = -1 spends one, and MoveCount =
        /// StageManager.MoveCount adds the stage's count to whatever is held. Example: held 3, set
        /// -5 gives -2, which is clamped to 0.
        /// </summary>
        public int MoveCount
        {
            set
            {
                moveCount += value;
                if (moveCount < 0)
                {
                    moveCount = 0;
                }
                // Only a decrement of exactly one that leaves the counter empty calls Lost, and
                // only while PieceManager.action.Kujo is true. The positive additions in GameStart
                // and Continue never trigger it.
                if (value == -1 && moveCount <= 0 && PieceManager.action.Kujo)
                {
                    Lost();
                }
                moveRender.text = moveCount.ToString();
                // After a clear the setter stops here and plays no warning motion.
                // ClearCleanProcess counts moveCount down by writing the field directly.
                if (clearFlag)
                    return;
                // The warning motion plays whenever the setter lands exactly on 5 (move stages,
                // state not Playing) or on 15 (other stage types), in either direction. For
                // example, a Continue that brings a time stage from 0 to 15 also plays it.
                if (StageManager.CurStageType == StageManager.StageType.move)
                {
                    if (moveCount == 5 && curState != GameState.Playing)
                    {
                        torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.MotionChange("mostGameOver");
                    }
                }
                else
                {
                    if (moveCount == 15)
                    {
                        torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.MotionChange("mostGameOver");
                    }
                }
            }

            get
            {
                return moveCount;
            }
        }
        //////////////////////// EVI
        [SerializeField]
        private Text eviRender;
        private int eviCount;
        /// <summary>
        /// Whole-number multiplier for evi gains. callEndOfTurn sets it back to 1 when eviTurn
        /// counts down to zero; eviRate is never reset here.
        /// </summary>
        public int eviPer = 1;
        public float eviRate = 1f;

        public int eviTurn = 0;

        /// <summary>
        /// Holds the fractional part of evi gains between calls, so rates such as 1.5 are not lost
        /// to flooring.
        /// </summary>
        private float EviRest = 0f;
        public int EviCount
        {
            set
            {
                // Adds the floored scaled gain now and keeps the fraction in EviRest, adding one
                // extra unit each time the fraction reaches 1. Example with eviPer 1, eviRate 1.5
                // and value 1: the first call adds 1 and leaves 0.5; the second adds 1 plus 1
                // carried, for 3 in total. Setting 0 adds nothing and only refreshes the text.
                eviCount += (int)Math.Floor(eviPer * eviRate * value);
                EviRest += (eviPer * eviRate * value) % 1f;
                if (EviRest >= 1f)
                {
                    eviCount++;
                    EviRest -= 1f;
                }
                eviRender.text = eviCount.ToString();
            }
            get
            {
                return eviCount;
            }
        }

        //////////////////////// SCORE
        [SerializeField]
        private Text scoreRender;
        private int puzScore;
        /// <summary>
        /// Makes sure the target-reached sound for score stages plays only once per run.
        /// </summary>
        private int audioScoreflag = 0;
        public int puzScoPer = 1;
        public float puzScoRate = 1f;

        /// <summary>
        /// Turns left on a boosted puzScoPer; callEndOfTurn sets the multiplier back to 1 when this
        /// reaches zero.
        /// </summary>
        public int puzScoTurn = 0;

        /// <summary>
        /// One-shot flags for the three star-threshold sounds in scoreStarSE.
        /// </summary>
        private int score1 = 0;
        private int score2 = 0;
        private int score3 = 0;
        public int PuzzleScore
        {
            get
            {
                return puzScore;
            }
            // Adds to the score. It adds the scaled value plus a chain bonus of ChainNum ×
            // multiplier × factor, where the factor is 1.5, 2.5, 3.5 and 5 for chains 2, 3, 4 and
            // 5 or more. Example: chain 3, puzScoPer 1, puzScoRate 1, value 100 gives floor(7.5 +
            // 100) = 107.
            set
            {
                Debug.Log("Score value " + value);
                // Chains above 7 use factor 5 and also raise maxchain on each call. The special
                // chainMax sounds play only while maxchain is still 0, 1 or 2.
                if (chain > 7)
                {
                    puzScore += (int)Math.Floor(puzScoPer * puzScoRate * ChainNum * 5f + puzScoPer * puzScoRate * value);
                    if (maxchain == 0)
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.chainMax1, 1f);
                    if (maxchain == 1)
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.chainMax2, 1f);
                    if (maxchain == 2)
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.chainMax3, 1f);
                    maxchain++;
                }
                else if (chain == 2)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 1.5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain2, 1f);
                }
                else if (chain == 3)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 2.5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain3, 1f);
                }
                else if (chain == 4)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 3.5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain4, 1f);
                }
                else if (chain == 5)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain5, 1f);
                }
                else if (chain == 6)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain6, 1f);
                }
                else if (chain == 7)
                {
                    puzScore += (int)Math.Floor(ChainNum * puzScoPer * puzScoRate * 5f + puzScoPer * puzScoRate * value);
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.chain7, 1f);
                }
                else
                {
                    // Chain 0, 1 or anything not listed adds only the scaled value. The chain1
                    // sound plays only when the running total is positive, so GameStart's
                    // PuzzleScore = 0 on a fresh run stays silent.
                    puzScore += (int)Math.Floor(puzScoPer * puzScoRate * value);
                    if (puzScore > 0)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.chain1, 1f);
                    }
                }
                int temp = puzScore;
                scoreRender.text = temp.ToString();
                // In score stages the target sound plays the first time the score strictly exceeds
                // StageManager.TargetScore.
                if (StageManager.CurClearType == StageManager.ClearType.score && audioScoreflag == 0)
                {
                    if (StageManager.TargetScore < puzScore)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.targetClear, 1f);
                        audioScoreflag = 1;
                    }
                }
                // Star sounds and the score gauge are updated on every addition, including the
                // 500-point bonuses given after a clear.
                scoreStarSE(puzScore);
                Gauge.scoreGage.ChangeGauge(PuzzleScore);

            }
        }

        /// <summary>
        /// Counts down the turns left on the boosted evi and score multipliers. When a count
        /// reaches zero the matching Per value goes back to 1. Counts already at zero are left
        /// alone.
        /// </summary>
        public void callEndOfTurn()
        {
            if (eviTurn > 0)
            {
                eviTurn--;
                if (eviTurn == 0)
                {
                    eviPer = 1;
                }
            }

            if (puzScoTurn > 0)
            {
                puzScoTurn--;
                if (puzScoTurn == 0)
                {
                    puzScoPer = 1;
                }

            }
        }

        /// <summary>
        /// Reads StageManager.StarScore indices 0 to 2 and checks the highest threshold first. A
        /// single jump past every threshold therefore plays only scoreGet3. Each band's sound plays
        /// at most once, guarded by its score flag.
        /// </summary>
        private void scoreStarSE(int score)
        {
            if (score > StageManager.StarScore[2])
            {
                if (score3 == 0)
                {
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.scoreGet3, 1f);
                    score3 = 1;
                }
            }
            else if (score > StageManager.StarScore[1])
            {
                if (score2 == 0)
                {
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.scoreGet12, 1f);
                    score2 = 1;
                }
            }
            else if (score > StageManager.StarScore[0])
            {
                if (score1 == 0)
                {
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.scoreGet12, 1f);
                    score1 = 1;
                }
            }
        }

        /// <summary>
        /// Written through ChainNum and read by the PuzzleScore setter to choose the chain bonus.
        /// Set it before adding score.
        /// </summary>
        private int chain;
        /// <summary>
        /// Counts the calls made with chain above 7; it picks which chainMax sound to play.
        /// </summary>
        private int maxchain;
        public int ChainNum
        {
            set
            {
                chain = value;
            }
            get
            {
                return chain;
            }
        }
        public int MaxChain
        {
            set
            {
                maxchain = value;
            }
            get
            {
                return maxchain;
            }

        }
        //　Win Lose ウインドウ
        [SerializeField]
        [Header("ウインドウオブジェクト")]
        private GameObject TargetWindow;
        [SerializeField]
        private GameObject GameOverWindow;
        [SerializeField]
        private GameObject ClearWindow;

        //　Clear　TypeImg 
        [SerializeField]
        private Image clearTypeImg;
        [SerializeField]
        private Sprite[] clearTypeImgs;

        public AudioClip[] subVoiceSE = new AudioClip[4];

        //　ゲームの状態 
        static GameState gameState;
        /// <summary>
        /// Static, so the state is shared by every GameManager and can be read with no instance.
        /// SetState, CheckState and skillTriggering all go through this.
        /// </summary>
        public static GameState curState
        {
            get { return gameState; }
            set { gameState = value; }
        }
        //////////////////////// PUBLIC

        public bool isDebug;

        public bool isSubSkillDebug;

        public int stageNumber;

        //	Save System
        TorretroSaveDataSchema saveSys;

        bool isDialogue;

        /// <summary>
        /// Stops Lost from running twice. It is set even when Lost returns early after the first
        /// guard, and only Continue clears it.
        /// </summary>
        public bool loseFlag;

        // ClearFlag は外部からいじれません。外部からは get プロパティを使ってください
        private bool clearFlag;

        /// <summary>
        /// Read-only outside this class. Only Clear sets the field, and Awake resets it.
        /// </summary>
        public bool ClearFlag
        {
            get { return clearFlag; }
        }

        //　コルーチン中に必要な情報
        private bool cleaningPowerPiece = false;
        /// <summary>
        /// ClearPowerProcess sets this after 45 scanning passes. It then ends the power loops in
        /// both ClearPowerProcess and ClearCleanProcess.
        /// </summary>
        private bool ForceFinish = false;


        /// <summary>
        /// Runs before Start, so `action`, the Pause state and a cleared ClearFlag are in place
        /// before any coroutine or other script uses them.
        /// </summary>
        void Awake()
        {
            action = this;

            PushContinue = false;
            curState = GameState.Pause;

            // スクリプト再起動時にクリアフラグが残っている場合はfalseに戻す
            clearFlag = false;

            // 垂直同期待ちを無しにする　かつ　フレーム数を60fpsで安定させる
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Copies references from SceneDataManager. This must run before Start reads stageData or
        /// GameStart uses party and cardData.
        /// </summary>
        private void LoadData()
        {
            player = SceneDataManager.Instance.PlayerData;
            stageData = SceneDataManager.Instance.StageData;
            cardData = SceneDataManager.Instance.CardData;
            stageNumber = stageData.DebugStageNum;
            isDebug = stageData.isDebug;
            isSubSkillDebug = stageData.isSkillDebug;
            party = stageData.party;
        }

        /// <summary>
        /// Waits each frame until the piece factory and piece info are ready, then reads piece info
        /// and the save data. A saved game takes priority over the debug download. When there is
        /// neither, the stage bytes already held in stageData are used as they are.
        /// </summary>
        IEnumerator Start()
        {
            GameStartFlag = false;
            AudioManager.Init();
            PuzzleMask.SetActive(true);
            LoadData();
            while (!PieceFactroy.loadComplete || !PieceInfoDataSchema.instance.aru)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);
            PieceDataManager.read.ReadPieceInfo();
            yield return new WaitForSeconds(0.1f);

            saveSys = TorretroSaveDataSchema.instance;
            saveSys.LoadData();

            // Auto-advance moves to the next stage ID first. If a save exists, the saved ID
            // replaces it just below.
            if (StageDataManager.isAutomaticSusumu)
            {
                SceneDataManager.Instance.StageData.stageID++;
            }

            if (saveSys.aru)
            {
                // stageID is assigned twice (through stageData and through SceneDataManager); the
                // value downloaded next is saved.StageId.
                stageData.stageID = saveSys.saveData.stageId;
                stageData.stageNo = saveSys.saveData.StageNo;
                SceneDataManager.Instance.StageData.MapId = saveSys.saveData.MapId;
                SceneDataManager.Instance.StageData.stageID = saveSys.saveData.StageId;
                yield return StartCoroutine(getStageData(stageData.stageID));
                // If the download fails and no stage bytes are held, Start ends here, as on the
                // debug path.
                if (stageData.stageDataBytes == null)
                {
                    yield break;
                }
            }
            else if (isDebug)
            {
                // Debug stages are fetched by DebugStageNum with a time-stamped query. If the
                // download fails, Start ends and no stage is started.
                string filepath = "https://files.example/u/Stages/stage";
                string url = urlBuilder(filepath + stageData.DebugStageNum + ".stg");
                using (var www = new WWW(url))
                {
                    var time = Time.time;
                    while (!www.isDone)
                    {
                        yield return null;
                    }
                    if (string.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        stageData.stageDataBytes = www.bytes;
                        Debug.LogError("GameManager : StageData - DownloadSucess");
                    }
                    else
                    {
                        yield break;
                    }
                }
            }
            Debug.Log(stageData.stageDataBytes);
            // StageManager.InitSTG must finish before GameStart, because GameStart reads
            // StageManager's drop table, targets, counts and sub-skills.
            FlatBuffers.ByteBuffer bBuffer = new FlatBuffers.ByteBuffer(stageData.stageDataBytes);
            TorretroStageData.gameStageData myStageData = TorretroStageData.gameStageData.GetRootAsgameStageData(bBuffer);
            StageManager.InitSTG(myStageData);
            GameStart(stageData.puzzleData);
            yield return null;
        }

        /// <summary>
        /// Appends "t=" plus the local time to the second, joined with "?" or "&amp;" depending on
        /// whether a query already exists. Example: "stage5.stg" becomes "stage5.stg?t=…", and
        /// "a.stg?x=1" becomes "a.stg?x=1&amp;t=…". The URL therefore differs from one second to
        /// the next.
        /// </summary>
        private string urlBuilder(string url)
        {
            url += url.Contains("?") ? "&" : "?";
            url += "t=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
            return url;
        }

        /// <summary>
        /// Downloads a fixed stage file, polling once a frame. It gives up when progress is still 0
        /// after 100 × 100 = 10000 s of real time, then parses the bytes and initialises
        /// StageManager the same way Start does.
        /// </summary>
        IEnumerator getStg(string name)
        {
            using (WWW www = new WWW("https://files.example/u/stgstagetest.stg"))
            {
                float startTime = Time.realtimeSinceStartup;
                while (!www.isDone)
                {
                    yield return 0;
                    if (www.progress == 0f && Time.realtimeSinceStartup - startTime > 100f * 100f) { print("TimeOut"); break; }
                }

                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    Debug.Log("IsLoadSuccess");
                    FlatBuffers.ByteBuffer bBuffer = new FlatBuffers.ByteBuffer(www.bytes);
                    if (bBuffer != null)
                    {
                        Debug.Log("bBuffer : " + bBuffer.Get(0));
                    }
                    else
                    {
                        Debug.Log("bBufferがない");
                    }
                    TorretroStageData.gameStageData myStageData = TorretroStageData.gameStageData.GetRootAsgameStageData(bBuffer);
                    StageManager.InitSTG(myStageData);
                }
            }
        }
        /// <summary>
        /// Downloads "stage&lt;id&gt;.stg" and stores the bytes in stageData on success. On an
        /// error it leaves stageDataBytes as it was, and Start then checks it for null.
        /// </summary>
        IEnumerator getStageData(int stageNumber)
        {
            string curStage = stageNumber.ToString();
            string filepath = "https://stages.example/puzzle_data/stage/stage";
            string url = urlBuilder(filepath + curStage + ".stg");

            using (var www = new WWW(url))
            {
                var time = Time.time;
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    stageData.stageDataBytes = www.bytes;
                    Debug.LogError("GameManager SaveData : StageData - DownloadSucess");
                }
                else
                {
                    yield break;
                }
            }
        }

        IEnumerator readSeFile(string file, int counter = 0)
        {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
            {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                if (bundle != null)
                {
                    subVoiceSE[counter] = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", file));
                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("SubVoice: " + file);
                    print("Fail to Load: " + file);
                }
            }

        }

        /// <summary>
        /// ゲームを実際に始めるメソッド
        /// </summary>
        /// <param name="data"></param>
        public void GameStart(JSONNode data)
        {
            // Resets the static flags a previous run may have left set, before the grid and skills
            // are rebuilt.
            GridManager.mapCreate = false;
            BonusBefore = false;
            LeaderSkillWatch = false;
            // The party JSON supplies only the per-character wave and voice file names. The
            // leader's ID comes from the party held in stageData.
            JSONNode partyData = data["party"];
            int uuid = party.member[0].uuid;

            //出撃キャラのユニークネームを取得
            string uName = cardData.GetCard(uuid).SystemName;

            ClearWindow.GetComponent<GameClearProcess>().SetExp(party);

            torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.SetLive2d(uName, Live2dState.Game, false);
            UnityAnalytics.LeaderCharacterEvent(uName);
            // Sub-skills must exist before the loop below, which matches each of the four party
            // JSON entries to a StageManager.SubSkill slot by character name.
            StageManager.SubSkillInit(party, cardData, isSubSkillDebug);
            SkillStart();

            //name
            for (int i = 0; i < 4; i++)
            {
                string waveFile = (string)partyData[i]["skill_wave_file"];
                string charaname = (string)partyData[i]["systemName"];
                // The first slot with a matching name gets the wave file and voice. Its voice load
                // starts as a coroutine that is not awaited. A party entry with no matching slot
                // is skipped.
                for (int k = 0; k < 4; k++)
                {
                    if (charaname.Equals(StageManager.SubSkill[k].charaname))
                    {
                        StageManager.SubSkill[k].waveFile = waveFile;
                        subVoice[k] = (string)partyData[i]["sub_voice"];
                        StartCoroutine(readSeFile(subVoice[k], k));

                        break;
                    }
                }

            }

            // Rebuilds the drop table as id → probability from StageManager before the grid is
            // created, so new pieces follow this stage's drop rates.
            int len = StageManager.PieceDrop.Length;
            StageManager.pieceDrop[] pieceDrop = StageManager.PieceDrop;
            PieceManager.dropPiece.Clear();
            for (int i = 0; i < len; i++)
            {
                PieceManager.dropPiece.Add(pieceDrop[i].id, pieceDrop[i].probability);
            }
            GridManager.create.gridCreate();

            //　Set Target Score
            TargetWindow.GetComponent<TargetWindow>().SetTargetWindow(StageManager.CurStageType);

            //GameClear
            _clearType = (ClearType)StageManager.CurClearType;

            // The gauge's full value is the top star score (index 2). setTargetScores needs
            // _clearType, which is set just above.
            Gauge.scoreGage.FillValue = StageManager.StarScore[2];
            setTargetScores();

            // Move stages put their move count and time stages their time count into the same
            // counter. Because the setter adds, a fresh run starts from 0 plus this value.
            if (StageManager.CurStageType == StageManager.StageType.move)
            {
                clearTypeImg.sprite = clearTypeImgs[0];
                MoveCount = StageManager.MoveCount;
            }
            else
            {
                clearTypeImg.sprite = clearTypeImgs[1];
                MoveCount = StageManager.TimeCount;
            }
            // These assignments add zero; they only refresh the evi and score texts. ChainNum is
            // reset first so the zero score takes the plain branch.
            EviCount = 0;
            ChainNum = 0;
            PuzzleScore = 0;

            // Outside debug, an isConversation of 0 means no dialogue, plus the event background
            // if one is named. Otherwise the dialogue plays on a replay (isPuzzleReplay 1) or when
            // the stage is not yet cleared, and the background is loaded instead when it does not.
            // In debug there is no dialogue.
            if (!isDebug)
            {
                if (stageData.isConversation == 0)
                {
                    isDialogue = false;
                    Debug.Log("<color=\"blue\">YES</color>");
                    if (!string.IsNullOrEmpty(stageData.EventPuzzleBGName))
                        StartCoroutine(SetBGSprite());
                }
                else //会話発生フラグが1なら無条件で会話を挿入する
                {
                    //会話を再生するかどうか
                    if ((SceneDataManager.Instance.PlayerData.isPuzzleReplay == 1) || stageData.isClear == 0)
                    {
                        isDialogue = true;
                        PuzzleMask.SetActive(true);
                    }
                    else
                    {
                        isDialogue = false;
                        if (!string.IsNullOrEmpty(stageData.EventPuzzleBGName))
                            StartCoroutine(SetBGSprite());
                    }
                }
            }
            else
            {
                isDialogue = false;
            }
            // The start sequence runs as a coroutine, while the scene loader is told right away
            // that loading has finished.
            StartCoroutine(gameStart());
            SceneLoadManager.Instance.FinishLoadScene();

        }
        /// <summary>
        /// コルーチンバージョン
        /// </summary>
        /// <returns></returns>
        IEnumerator gameStart()
        {

            // With dialogue, the background, BGM and mask removal come from the dialogue's
            // callbacks. Without it, the mask is removed and the bundle BGM is loaded and awaited
            // directly.
            if (isDialogue)
            {
                Dialogue.mDialogueManager dialogueset = Resources.Load<Dialogue.mDialogueManager>("DialogueSet");
                if (dialogueset != null)
                {
                    Dialogue.mDialogueManager dialogue = Instantiate(dialogueset) as Dialogue.mDialogueManager;
                    // A dialogue BGM object that has a clip is parented under BGMObj, where
                    // Continue and BGMFadeOut look for it. Otherwise the stage's own bundle BGM is
                    // loaded.
                    dialogue.PuzzleBGAction += (Sprite sprite) =>
                    {
                        if (sprite != null)
                        {
                            PuzzleBackGround.sprite = sprite;
                        }
                    };
                    dialogue.PuzzleBGMAction += (GameObject bgm) => {
                        if (bgm != null && bgm.GetComponent<AudioSource>().clip != null)
                        {
                            bgm.transform.SetParent(BGMObj.gameObject.transform);
                        }
                        else
                        {
                            StartCoroutine(SetBundleBGM());
                        }
                    };
                    dialogue.DialogueFinish += () => {
                        PuzzleMaskDelete();
                    };

                    // The rest of the start sequence waits until the dialogue coroutine finishes.
                    yield return StartCoroutine(dialogue.StartDialogue(StageManager.dialogueFileA, true, false, false));

                }
            }
            else
            {
                PuzzleMaskDelete();
                yield return StartCoroutine(SetBundleBGM());
            }
            // Saved board data is applied only after the grid exists and before pieces finish
            // creation.
            if (saveSys.aru)
            {
                saveSys.SetDataToGame();
            }

            //　生成終了
            for (int i = 0; i < 81; i++)
            {
                // Empty slots are skipped; each existing piece in the first 81 map entries
                // finishes its creation step.
                Piece piece = PieceManager.PieceMap[i];
                if (piece)
                    piece.EndCreateGrid();
            }
            // The board is saved once it is fully built, before any tutorial runs.
            TorretroSaveDataSchema.instance.SaveData();

            // Auto-advance runs skip all tutorials. The basic tutorial runs until isTutorial is 5.
            // The gimmick tutorial runs on uncleared stages outside auto-play, and a stage without
            // gimmicks greys out the gimmick tutorial button instead.
            if (!StageDataManager.isAutomaticSusumu)
            {
                if (SceneDataManager.Instance.PlayerData.isTutorial != 5)
                {
                    puzzleTutorialwin.gameObject.SetActive(true);
                    yield return StartCoroutine(puzzleTutorialwin.PuzzleStartTutorialCo());
                }

                if (StageManager.gimTutorial.Count > 0 && stageData.isClear != 1 && !StageDataManager.isAutomaticPlay)
                {
                    SetState(GameState.Tutorial);
                    yield return StartCoroutine(tutorialCtrl.StartGimmickTutorial(StageManager.gimTutorial));
                }
                else if(StageManager.gimTutorial.Count == 0)
                {
                    GimTutorialButton.realDisable = true;
                    GimTutorialButton.GrayColor();
                }
            }


            // The target window stays up in the Pause state for waitStartTime (3 s) before play
            // begins.
            TargetWindow.SetActive(true);

            SetState(GameState.Pause);

            yield return new WaitForSeconds(waitStartTime);
            TargetWindow.SetActive(false);

            PieceManager.action.InstantiateParticle(new Vector2(4f, 4f), 70, -5f);

            AudioManager.PlaySoundEffect(AudioManager.GameSe.balloon_break, 1f);

            // The timer coroutine is started for time and evi stage types (a move stage spends its
            // moves on swaps, as Continue shows). It spends seconds only while playing, then
            // handles running out.
            if ((StageManager.CurStageType == StageManager.StageType.time) || (StageManager.CurStageType == StageManager.StageType.evi))
                StartTimer();
            // GameStartFlag turns on just before the state becomes Playing.
            GameStartFlag = true;
            SetState(GameState.Playing);

            // When resuming a save, a saved swap whose first x is not -2 is replayed at map index
            // x × 9 + y; for example (3, 5) gives 32. Every usual piece is then rule-checked so
            // matches on the restored board resolve.
            if (saveSys.aru)
            {
                Vector3 swapPos1 = TorretroSaveDataSchema.instance.saveData.SwapPiece[0];
                Vector3 swapPos2 = TorretroSaveDataSchema.instance.saveData.SwapPiece[1];
                if (swapPos1.x != -2)
                {
                    GameObject swapPiece1 = PieceManager.PieceMap[(int)swapPos1.x * 9 + (int)swapPos1.y].gameObject;
                    GameObject swapPiece2 = PieceManager.PieceMap[(int)swapPos2.x * 9 + (int)swapPos2.y].gameObject;
                    PieceManager.action.RuleChecker(swapPiece1, swapPiece2);
                }
                for (int i = 0; i < PieceManager.PieceMap.Length; i++)
                {
                    Piece pp = PieceManager.PieceMap[i];
                    if (pp && pp.pieceClass == PieceManager.PieceClass.UsualPiece)
                    {
                        pp.RuleCheck();
                    }
                }
            }

            UnityAnalytics.StageLoadEvent(stageData.stageID.ToString());

            yield return null;
        }

        /// <summary>
        /// Loads the stage BGM bundle from the cache, takes "&lt;PuzzleBGMName&gt;.mp3", plays it
        /// on BGMObj and unloads the bundle while keeping the clip. On an error only a log is
        /// written and no music starts.
        /// </summary>
        IEnumerator SetBundleBGM()
        {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + stageData.PuzzleBGMName))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        BGMObj.clip = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", stageData.PuzzleBGMName));
                        BGMObj.Play();
                        Debug.Log(BGMObj.clip);
                        bundle.Unload(false);
                    }
                }
                else
                {
                    Debug.LogError("GameManager: ");
                    print("Fail to Load: " + stageData.PuzzleBGMName);
                }
            }

        }

        /// <summary>
        /// Uses the cached bundle when the file exists and downloads it through DLManager
        /// otherwise. In both cases it tries the "&lt;name&gt;.png" sprite first and
        /// "&lt;name&gt;.jpg" when that returns null. A failed download leaves the background
        /// unchanged.
        /// </summary>
        IEnumerator SetBGSprite()
        {
            Debug.Log("パズルステージの背景を設定します");
            if (System.IO.File.Exists(SceneDataManager.Instance.GameData.CachePath + stageData.EventPuzzleBGName))
            {
                Debug.Log("ここです2");
                using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + stageData.EventPuzzleBGName))
                {
                    yield return www;
                    Debug.Log("ここです3");
                    if (string.IsNullOrEmpty(www.error))
                    {
                        AssetBundle bundle = www.assetBundle;
                        if (bundle != null)
                        {
                            PuzzleBackGround.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", stageData.EventPuzzleBGName));
                            if (PuzzleBackGround.sprite == null)
                            {
                                PuzzleBackGround.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.jpg", stageData.EventPuzzleBGName));
                            }
                            Debug.Log("<color=\"blue\">" + PuzzleBackGround.sprite + "</color>");
                            bundle.Unload(false);
                        }
                        else
                        {
                            Debug.LogError("GameManager: ");
                            print("Fail to Load:" + stageData.EventPuzzleBGName);
                        }
                    }
                    else
                    {
                        Debug.LogError("GameManager: ");
                        print("Fail to Load:" + stageData.EventPuzzleBGName);
                    }

                }
            }
            else
            {
                Debug.Log("キャッシュに無いため、ダウンロードしてきます。(DeleteFlag1の対応策)");
                String fullPath = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(stageData.EventPuzzleBGName));
                using (WWW www = new WWW(fullPath))
                {
                    yield return www;
                    while (!www.isDone)
                    {
                        yield return 0;
                    }
                    if (string.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        Debug.Log(www.text);
                        Debug.Log(www.ToString());
                        Debug.Log(www.url);
                        AssetBundle bundle = www.assetBundle;

                        PuzzleBackGround.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", stageData.EventPuzzleBGName));

                        if (PuzzleBackGround.sprite == null)
                            PuzzleBackGround.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.jpg", stageData.EventPuzzleBGName));

                        bundle.Unload(false);
                    }
                    else
                    {
                        yield break;
                    }

                }

            }
            yield break;
        }

        /// <summary>
        /// Needs party and cardData from LoadData; GameStart calls this right after the sub-skill
        /// setup.
        /// </summary>
        public void SkillStart()
        {
            SkillManager.skillMana.Init(party, cardData);
        }

        /// <summary>
        /// Sets the shared state to Skill; skillName does not affect the result.
        /// </summary>
        public static void skillTriggering(string skillName)
        {
            curState = GameState.Skill;
        }

        public static bool CheckState(GameState state)
        {
            return curState == state;
        }

        public static void SetState(GameState state)
        {
            curState = state;
        }

        /// <summary>
        /// GameStart casts StageManager.CurClearType to this enum, so the numbers must match that
        /// type. ClearJudgement has no case for SLATE or GIMMICK and returns false for them.
        /// </summary>
        public enum ClearType
        {
            PIECE = 1,
            SLATE = 2,
            SCORE = 3,
            GIMMICK = 4,
            EVI = 5,
        }

        /// <summary>
        /// Tracks one piece-count target. disappearVal counts down from the required count and
        /// never goes below zero; targetID selects the number shown in the target window.
        /// </summary>
        public class TargetScore
        {
            public int targetID;
            private int clearValue;
            public int disappearVal;
            private GameObject win;
            private Transform targetPos;
            private AudioSource Audio;
            private int audioflag;

            public TargetScore(int id, int val, GameObject obj, Transform _trans)
            {
                targetID = id;
                clearValue = val;
                disappearVal = val;
                win = obj;
                targetPos = _trans;
                audioflag = 0;
            }


            /// <summary>
            /// While the count is above zero it subtracts num, clamps at 0, plays a sound and
            /// updates the window; 2 minus 3 gives 0. DropPiece(0.38f) runs even when the target
            /// was already at zero.
            /// </summary>
            public void SubstructVal(int num = 1)
            {
                if (disappearVal > 0)
                {
                    disappearVal -= num;
                    if (disappearVal < 0)
                        disappearVal = 0;
                    AudioManager.PlaySoundEffect(AudioManager.GameSe.targetCount, 1f);
                    win.GetComponent<targetNumber>().SetNumberRenderNums(targetID, disappearVal);
                }
                PieceManager.action.DropPiece(0.38f);
            }

            public Vector3 TargetPos()
            {
                return targetPos.position;
            }

            /// <summary>
            /// True once the count reaches zero. The clear sound plays only on the first true
            /// result.
            /// </summary>
            public bool JudgeIsClear()
            {
                if (disappearVal == 0)
                {
                    if (audioflag == 0)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.targetClear, 1f);
                        audioflag = 1;
                    }
                    return true;
                }
                return false;
            }

        }

        //GameClear
        public ClearType _clearType;

        /// <summary>
        /// Copied from StageManager.TargetScore; the score must be strictly greater to clear.
        /// </summary>
        public int ScoreClearValue;

        /// <summary>
        /// One entry per StageManager target, built for PIECE stages in setTargetScores.
        /// </summary>
        public TargetScore[] TargetScores;

        /// <summary>
        /// The order matters. Auto-play continues instead of losing, and a run already won is
        /// ignored. If a clear condition holds right now, ClearJudgement clears instead. A stage
        /// that does not allow restarts quits, and only after all these does the game-over window
        /// open. A Lost call made from inside ClearJudgement returns at once because loseFlag is
        /// already set.
        /// </summary>
        public void Lost()
        {
            if (loseFlag == true)
                return;

            loseFlag = true;

            if (StageDataManager.isAutomaticPlay)
            {
                Continue();
                return;
            }

            if (ClearFlag == true)
            {
                return;
            }

            if (ClearJudgement() == true)
            {
                return;
            }

            if (stageData.isRestart == 0)
            {
                Debug.Log("NORESTART");
                GameOverProcess.action.QuitGame();
                return;
            }

            BGMFadeOut();
            SetState(GameState.Lose);
            GameOverWindow.GetComponent<GameOverProcess>().goGameOverProcess();
        }

        /// <summary>
        /// Runs once. RestOfTurn records the remaining moves before ClearCleanProcess spends them
        /// as bonus.
        /// </summary>
        public void Clear()
        {
            if (clearFlag == true)
                return;
            clearFlag = true;
            Debug.Log("GameClear");
            SetState(GameState.Win);
            RestOfTurn = MoveCount;
            StartCoroutine(ClearCleanProcess());
        }
        /// <summary>
        /// The clear sequence: power pieces are resolved first, then a wait for the leader skill;
        /// leftover moves become evi pieces and evi gains; the pieces explode for score; power
        /// pieces are resolved again until the board is still; and finally the clear window opens,
        /// or auto-play retries.
        /// </summary>
        IEnumerator ClearCleanProcess()
        {
            int height = GameScene.Object.Grid.Height;
            int width = GameScene.Object.Grid.Width;

            yield return new WaitForSeconds(0.8f);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.clear, 1f);
            ClearWindow.GetComponent<GameClearProcess>().PreClearProcess();
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(ClearPowerProcess());
            BonusBefore = true;
            if (LeaderSkillWatch)
            {
                // Time.deltaTime is summed each frame, so the wait ends after about 10 s even if
                // LeaderSkillWatch is never cleared.
                float time = 0f;
                while (LeaderSkillWatch)
                {
                    time += Time.deltaTime;
                    yield return 0;
                    if (time > 10f)
                        break;
                }
            }
            yield return new WaitForSeconds(1.0f);
            while (cleaningPowerPiece)
            {
                yield return new WaitForSeconds(.7f);
            }
            TorretroSaveDataSchema.instance.SaveData();


            //駒を消す処理をここに
            int eviCounter = 0;
            // eviCounter is incremented before each write, so index 0 is never used and entries
            // run from 1 upward.
            int[] BufferX = new int[90];
            int[] BufferY = new int[90];

            if (!StageManager.timeSpeed)
                yield return new WaitForSeconds(0.5f);

            // leftPiece is capped at the moves remaining. Yielding the int only waits one frame.
            int leftPiece = PieceManager.NormalPieceLeft();
            yield return leftPiece;
            if (leftPiece >= MoveCount)
                leftPiece = moveCount;
            int luckyNum = 0;
            int luckyNum2 = 0;
            // At 13 or more pieces the delay between conversions starts at 0.4 s and drops by 0.03
            // s each time; once it falls to 0.1 or below it is held at 0.12 s. Otherwise each
            // conversion waits 0.3 s.
            if (leftPiece >= 13)
                luckyNum2 = 2;
            float tim = 0.4f;
            int[] randomMap = RandomManager.GetRandom(width * height);
            for (int i = 0; i < randomMap.Length; i++)
            {
                if (leftPiece <= 0)
                    break;
                // Slots are visited in the order GetRandom returns. Only normal pieces are
                // converted, one move each, until leftPiece runs out.
                Piece Piece = PieceManager.PieceMap[randomMap[i]];
                if (Piece && Piece.State == PieceManager.PieceState.normal)
                {
                    eviCounter++;
                    // The map index splits into a 9-column position; for example 32 becomes (3,
                    // 5). Both the particle and the later explosion use this position.
                    BufferX[eviCounter] = randomMap[i] / 9;
                    BufferY[eviCounter] = randomMap[i] % 9;
                    AudioManager.GameSe clearBounsSe = AudioManager.GameSe.clearBonus1;
                    // The bonus sound cycles clearBonus1, clearBonus2, clear_bonus3 through
                    // luckyNum % 3, and the cycle carries on in the next loop.
                    switch (luckyNum % 3)
                    {
                        case 0: break;
                        case 1: clearBounsSe = AudioManager.GameSe.clearBonus2; break;
                        case 2: clearBounsSe = AudioManager.GameSe.clear_bonus3; break;
                    }
                    luckyNum++;
                    AudioManager.PlaySoundEffect(clearBounsSe, 1f);
                    Piece.ChangeState(PieceManager.PieceState.eviPiece, Piece.Type);
                    PieceManager.action.InstantiateParticle(new Vector2(BufferX[eviCounter], BufferY[eviCounter]), 48, -5f);
                    moveCount--;
                    moveRender.text = moveCount.ToString();
                    leftPiece--;
                    switch (luckyNum2)
                    {
                        case 0:
                            yield return new WaitForSeconds(0.3f); break;
                        case 1:
                            yield return new WaitForSeconds(0.09f); break;
                        case 2:
                            if (tim <= 0.1)
                                tim = 0.12f;
                            yield return new WaitForSeconds(tim);
                            tim -= 0.03f;
                            break;
                    }
                }
            }
            // Each move still left after the conversions becomes one EviCount addition, scaled by
            // eviPer and eviRate, with a spawn every 0.2 s. moveCount is written directly so the
            // setter's Lost and motion checks are skipped.
            while (moveCount > 0)
            {
                moveCount--;
                moveRender.text = moveCount.ToString();
                AudioManager.GameSe clearBounsSe = AudioManager.GameSe.clearBonus1;
                switch (luckyNum % 3)
                {
                    case 0: break;
                    case 1: clearBounsSe = AudioManager.GameSe.clearBonus2; break;
                    case 2: clearBounsSe = AudioManager.GameSe.clear_bonus3; break;
                }
                luckyNum++;
                AudioManager.PlaySoundEffect(clearBounsSe, 1f);
                PieceManager.action.GenerateMarco(new Vector3(-5, 7), this.transform.rotation, 2);
                GameManager.action.EviCount = 1;
                yield return new WaitForSeconds(0.2f);
            }
            if (!StageManager.timeSpeed)
                yield return new WaitForSeconds(0.7f);


            // Recorded pieces explode from last to first. Each adds 500 through PuzzleScore, so
            // any nonzero ChainNum also adds its chain bonus.
            while (eviCounter > 0)
            {
                Piece Piece = PieceManager.PieceMap[BufferX[eviCounter] * width + BufferY[eviCounter]];
                if (Piece) PieceManager.bombAround4(new Vector3(BufferX[eviCounter], BufferY[eviCounter]), PieceManager.PieceState.eviPiece, Piece);
                PuzzleScore = 500;
                eviCounter--;
            }

            AudioManager.PlaySoundEffect(AudioManager.GameSe.donutGet, 1f);
            PieceManager.action.DropPiece();
            if (!StageManager.timeSpeed)
                yield return new WaitForSeconds(0.5f);


            // The power loop starts only after drops and the end check have settled, polling every
            // 0.1 s.
            while (PieceManager.action.pieceDropRunning || PieceManager.action.owariCheck)
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Repeats power cleaning until no power piece is left and the board is still, or until
            // ForceFinish is set while the board is still.
            while (true)
            {
                //PowerPieceがある時の処理
                if (CheckPowerPiece())
                {
                    yield return StartCoroutine(ClearPowerProcess());
                }
                else
                {
                    break;
                }
                yield return new WaitForSeconds(0.5f);
                while (cleaningPowerPiece)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                if ((CheckPowerPiece() == false && PieceManager.action.pieceDropRunning == false) && PieceManager.action.owariCheck == false)
                    break;
                if (((ForceFinish == true) && PieceManager.action.pieceDropRunning == false) && PieceManager.action.owariCheck == false)
                    break;
            }
            PieceManager.action.InstantiateParticle(new Vector2(4f, 4f), 70, -5f);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.balloon_break, 1f);
            yield return new WaitForSeconds(1.1f);

            // Auto-play retries the stage instead of opening the clear window.
            if(StageDataManager.isAutomaticPlay)
            {
            GameOverProcess.action.Retry();
            yield break;
            }
            ClearWindow.GetComponent<GameClearProcess>().GoGameClearProcess();
        }

        /// <summary>
        /// The outer loop runs while power pieces remain or the board is busy, unless ForceFinish
        /// is set. Each inner pass scans the grid. Rainbow pieces fire PowerProcess with a random
        /// piece type in [0, PieceLimit), and every power piece except exprosionBomb is destroyed.
        /// Passes repeat while the last one found something.
        /// </summary>
        IEnumerator ClearPowerProcess()
        {
            //PowerPieceを処理する処理
            cleaningPowerPiece = true;
            ForceFinish = false;
            int height = GameScene.Object.Grid.Height;
            int width = GameScene.Object.Grid.Width;
            bool powerCheck = false;
            int count = 0;
            while (!ForceFinish && (CheckPowerPiece() || PieceManager.action.pieceDropRunning || PieceManager.action.owariCheck))
            {
                Debug.Log("Cleaning PowerPiece");
                powerCheck = false;
                yield return new WaitForSeconds(0.7f);
                while (!powerCheck)
                {
                    count++; //強制終了用
                    for (int i = 0; i < width; i++)
                    {
                        for (int j = 0; j < height; j++)
                        {
                            Piece piece = PieceManager.PieceMap[(i * width) + j];
                            if (piece != null && piece.powerType > 0)
                            {
                                if (piece.powerType == PieceManager.PowerType.rainbow)
                                {
                                    int Rainb = UnityEngine.Random.Range(0, StageManager.PieceLimit);
                                    PieceManager.action.PowerProcess(PieceManager.PowerType.rainbow, piece.Position, (PieceManager.PieceType)Rainb);
                                }
                                if (piece.powerType != PieceManager.PowerType.exprosionBomb)
                                {
                                    piece.Destory(false, false, false, false);
                                    powerCheck = true;
                                    Debug.Log("PowerPiece Find in :" + piece.Position);
                                }
                                yield return new WaitForSeconds(0.1f);
                            }
                        }
                    }
                    if (powerCheck)
                    {
                        powerCheck = false;
                        yield return new WaitForSeconds(0.4f);
                    }
                    else
                    {
                        powerCheck = true;
                    }
                    // count is never reset during this call, so it counts every inner pass. The
                    // 45th pass forces the finish and ends both loops.
                    if (count >= 45)
                    {
                        Debug.LogError("FORCE GAME CLEAR");
                        ForceFinish = true;
                        powerCheck = true;
                    }
                }

            }
            // Cleared at the end so ClearCleanProcess's wait loops can move on.
            cleaningPowerPiece = false;
        }


        /// <summary>
        /// Returns at the first piece with a powerType above zero among the first Width × Height
        /// map slots.
        /// </summary>
        bool CheckPowerPiece()
        {

            for (int i = 0; i < Grid.Width * Grid.Height; i++)
            {
                Piece piece = PieceManager.PieceMap[i];
                if (piece != null && piece.powerType > 0)
                {
                    Debug.Log("PowerPiece Find in :" + piece.Position);
                    return true;
                }
            }

            return false;

        }


        /// <summary>
        /// Restarts whichever BGM source is in use at full volume, undoing BGMFadeOut. Because
        /// MoveCount adds, ContinueMoveCount is added to the current counter, and auto-play adds 40
        /// more on top. Time and evi stages also restart the timer.
        /// </summary>
        public void Continue()
        {
            torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.MotionChange("continue");
            if (BGMObj.gameObject.transform.childCount != 0)
            {
                AudioSource bgm = BGMObj.gameObject.transform.GetChild(0).GetComponent<AudioSource>();
                bgm.Stop();
                bgm.volume = 1;
                bgm.Play();
            }
            else
            {
                BGMObj.Stop();
                BGMObj.volume = 1;
                BGMObj.Play();
            }

            if (StageManager.CurStageType == StageManager.StageType.move)
                MoveCount = StageManager.ContinueMoveCount;
            else
            {
                MoveCount = StageManager.ContinueMoveCount;
                StartTimer();
            }

            if (StageDataManager.isAutomaticPlay)
                MoveCount = 40;

            SkillManager.skillMana.ContinueSubskills();
            SetState(GameState.Playing);
            PushContinue = true;
            // loseFlag is cleared last so Lost can run again on the next failure; the state is
            // then saved.
            loseFlag = false;

            TorretroSaveDataSchema.instance.SaveData();
        }

        public bool ClearJudgement()
        {

            // SCORE clears when the score strictly exceeds ScoreClearValue. Otherwise, in a move
            // stage with no moves left and the game not won, it calls Lost. EVI returns true
            // without calling Clear. PIECE clears only when every target is met, and at once if
            // there are no targets.
            switch (_clearType)
            {
                case ClearType.SCORE:
                    if (PuzzleScore > ScoreClearValue)
                    {
                        Clear();
                        return true;
                    }
                    else
                    {
                        if (StageManager.CurStageType == StageManager.StageType.move && MoveCount == 0 && curState != GameState.Win)
                        {
                            Lost();
                        }
                        return false;
                    }

                case ClearType.EVI:
                    return true;

                case ClearType.PIECE:
                    for (int i = 0; i < TargetScores.Length; i++)
                    {
                        if (TargetScores[i].JudgeIsClear() == false)
                        {
                            return false;
                        }
                    }
                    Debug.Log("クリア");
                    Clear();
                    return true;

                default:
                    return false;
            }
        }
        //Debug 用 画面上書きを行わないパターン
        public bool ClearJudgementBool()
        {
            // Checks the same conditions without calling Clear or Lost. A counter at zero also
            // counts as finished. EVI with moves left and no clear falls through to false.
            switch (_clearType)
            {
                case ClearType.SCORE:
                    if (MoveCount <= 0)
                        return true;

                    if (PuzzleScore > ScoreClearValue)
                    {
                        return true;
                    }
                    return false;

                case ClearType.EVI:
                    if (MoveCount <= 0)
                        return true;
                    if (ClearFlag == true)
                        return true;
                    break;

                case ClearType.PIECE:
                    if (MoveCount <= 0)
                        return true;
                    for (int i = 0; i < TargetScores.Length; i++)
                    {
                        if (TargetScores[i].JudgeIsClear() == false)
                        {
                            return false;
                        }
                    }
                    return true;
            }
            return false;
        }
        private void setTargetScores()
        {
            // SCORE copies the target score. PIECE builds one TargetScore per target, using
            // targetBG[i] as its position, so the target window needs at least targetCnt entries.
            // Other types set nothing.
            switch (_clearType)
            {
                case ClearType.SCORE:
                    ScoreClearValue = StageManager.TargetScore;
                    break;
                case ClearType.PIECE:
                    int tCnt = StageManager.targetCnt;
                    TargetScores = new TargetScore[tCnt];


                    for (int i = 0; i < tCnt; i++)
                    {
                        TargetScores[i] = new TargetScore(StageManager.Target[i].id, StageManager.Target[i].count, TargetWindow,
                            TargetWindow.GetComponent<TargetWindow>().targetBG[i]);
                    }
                    break;
            }
        }
        /// <summary>
        /// Only score stages react. The shared StageManager.TargetScore is lowered, ScoreClearValue
        /// is recopied and the window is redrawn.
        /// </summary>
        public void SubstructTargetScore(int value)
        {
            if (_clearType == ClearType.SCORE)
            {
                StageManager.TargetScore -= value;
                setTargetScores();
                TargetWindow.GetComponent<TargetWindow>().SetTargetWindow(StageManager.CurStageType);
            }

        }


        void PlayBGM()
        {
            BGMObj.Play();
        }

        public void PuzzleMaskDelete()
        {
            PuzzleMask.SetActive(false);
        }

        /// <summary>
        /// Fades to silence over 1 s, on the dialogue's child BGM when one exists and on BGMObj
        /// otherwise; Continue sets the volume back to 1.
        /// </summary>
        public void BGMFadeOut()
        {
            if (BGMObj.gameObject.transform.childCount != 0)
            {
                BGMObj.gameObject.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 1f);
            }
            else
            {
                BGMObj.DOFade(0, 1f);
            }
        }
        /// <summary>
        /// 他に何かしているメソッドがゲーム終了フェイズに移行した際に読み出されるメソッド、スワップ時など
        /// </summary>
        public void StartTimer()
        {
            // Each call starts its own gameTimer coroutine; two running together would each take
            // one second off the counter every second.
            StartCoroutine(gameTimer());
        }
        /// <summary>
        /// Waits the given time before starting a new timer; gameTimer uses it to resume a time
        /// stage after time was added.
        /// </summary>
        public IEnumerator StartDelayTimer(float time = 0.1f)
        {
            yield return new WaitForSeconds(time);
            StartCoroutine(gameTimer());
        }

        IEnumerator gameTimer()
        {
            // Loops while time is left or PieceManager.action.timeClockUp is above zero. It spends
            // one unit per second only in Playing or DropAndSpawn before a clear, and otherwise
            // polls every 0.4 s. Example: a counter of 3 in Playing ends after three ticks, about
            // 3 s.
            while (MoveCount > 0 || PieceManager.action.timeClockUp > 0)
            {
                if (MoveCount > 0)
                {
                    if ((curState == GameState.Playing || curState == GameState.DropAndSpawn) && ClearFlag == false)
                    {
                        MoveCount = -1;
                        yield return new WaitForSeconds(1f);
                        continue;
                    }
                }

                yield return new WaitForSeconds(0.4f);
            }

            // An evi clear type counts running out of time as a clear.
            if (StageManager.CurClearType == StageManager.ClearType.evi)
            {
                Clear();
                yield break;
            }


            // Any other clear type is set to Lose; only time stages go on to the settle-and-lose
            // wait below.
            SetState(GameState.Lose);
            Debug.Log("Move count" + MoveCount);
            if (StageManager.CurStageType == StageManager.StageType.time)
            {
                // Time stages wait for drops to settle before losing. If time was added
                // meanwhile, the board is refilled and the timer restarts after 0.05 s.
                while (true)
                {
                    Debug.Log("koko 1");
                    yield return new WaitForSeconds(0.2f);
                    if (MoveCount > 0)
                    {
                        PieceManager.action.DropPiece();
                        SetState(GameState.DropAndSpawn);
                        StartCoroutine(StartDelayTimer(0.05f));
                        yield break;
                    }
                    else if (!(PieceManager.action.pieceDropRunning || PieceManager.action.owariCheck))
                    {
                        yield return new WaitForSeconds(0.65f);
                        Debug.Log("koko 2");
                        SetState(GameState.Lose);
                        Lost();
                        yield break;
                    }
                }
            }


        }

        /// <summary>
        /// Replays the tutorials on request from the gimmick tutorial button.
        /// </summary>
        public void StartGimTutorial()
        {
            StartCoroutine(GimTutorialWiew());
        }

        //　ゲームの中から基本移動処理を除いたチュートリアル
        IEnumerator GimTutorialWiew()
        {
            // The same tutorial steps as at the start, but without the cleared-stage and auto-play
            // conditions; a stage without gimmicks just hides the basic tutorial window.
            if (SceneDataManager.Instance.PlayerData.isTutorial != 5)
            {
                puzzleTutorialwin.gameObject.SetActive(true);
                yield return StartCoroutine(puzzleTutorialwin.PuzzleStartTutorialCo());
            }
            if (StageManager.gimTutorial.Count > 0)
            {
                SetState(GameState.Tutorial);
                yield return StartCoroutine(tutorialCtrl.StartGimmickTutorial(StageManager.gimTutorial));
            }
            else
            {
                puzzleTutorialwin.gameObject.SetActive(false);
            }
        }
    }
}
