using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameScene;
using GameScene.Manager;
using GameScene.Object;
using multi;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 12-19 (the puzzle), as the Player runs them: the debug stage straight from the Player (--scene puzzle_debug,
    /// stage 101 unless a test picks another), swaps dragged through Input, against the stand-in server; then the rules they rest on.</summary>
    public class PuzzleTests : EngineTest, IDisposable
    {
        readonly Server.GameServer server = new Server.GameServer();
        readonly List<string> log = new List<string>();
        readonly Action<LogType, string> sink = Debug.Sink;

        static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return file; }

        public PuzzleTests()
        {
            Settings.ResourcesFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here()), "../../Resources"));
            // The game keeps the catalogue versions across scenes, as one app run; a test is a fresh app run (no cached catalogue).
            foreach (string f in new[] { "infoVer", "spiVer", "dllVer" })
                typeof(PieceFactroy).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "1");
            server.Start();
            Debug.Sink = (type, text) => { lock (log) log.Add(text); sink?.Invoke(type, text); };
        }

        public void Dispose() { Debug.Sink = sink; server.Stop(); }

        bool Logged(string text) { lock (log) return log.Any(l => l.Contains(text)); }

        internal static bool Until(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++) EngineLoop.Frame();
            return done();
        }

        static string SavePath { get { return Application.temporaryCachePath + "/test.csda"; } }
        static GameManager Game { get { return GameManager.action; } }

        /// <summary>Boots the debug stage (the table's data, or another stage id set before GameManager starts) and waits until it can be played.</summary>
        void Play(int stage = 0, bool direct = false)
        {
            Program.Boot(server.BaseUrl, "puzzle_debug", direct);
            if (stage != 0) SceneDataManager.Instance.StageData.DebugStageNum = SceneDataManager.Instance.StageData.stageID = stage;
            Assert.True(Until(() => GridManager.mapCreate && GameManager.GameStartFlag && GameManager.curState == GameState.Playing, 60), "the stage never became playable");
        }

        static int Kind(int x, int y)
        {
            Piece p = x < 0 || y < 0 || x > 8 || y > 8 ? null : PieceManager.PieceMap[x * 9 + y];
            return p && p.pieceClass == PieceManager.PieceClass.UsualPiece && p.move && p.powerType == PieceManager.PowerType.none ? (int)p.Type : -1;
        }

        static bool Line(int[,] g, int x, int y)
        {
            int t = g[x, y], h = 1, v = 1;
            if (t < 0) return false;
            for (int i = x - 1; i >= 0 && g[i, y] == t; i--) h++;
            for (int i = x + 1; i < 9 && g[i, y] == t; i++) h++;
            for (int j = y - 1; j >= 0 && g[x, j] == t; j--) v++;
            for (int j = y + 1; j < 9 && g[x, j] == t; j++) v++;
            return h >= 3 || v >= 3;
        }

        /// <summary>The first adjacent swap of plain pieces that lines up three (matching) or that doesn't.</summary>
        internal static (int x, int y, int x2, int y2) Swap(bool matching)
        {
            var g = new int[9, 9];
            for (int x = 0; x < 9; x++) for (int y = 0; y < 9; y++) g[x, y] = Kind(x, y);
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                    foreach (var (x2, y2) in new[] { (x + 1, y), (x, y + 1) })
                    {
                        if (x2 > 8 || y2 > 8 || g[x, y] < 0 || g[x2, y2] < 0 || g[x, y] == g[x2, y2]) continue;
                        (g[x, y], g[x2, y2]) = (g[x2, y2], g[x, y]);
                        bool lines = Line(g, x, y) || Line(g, x2, y2);
                        (g[x, y], g[x2, y2]) = (g[x2, y2], g[x, y]);
                        if (lines == matching) return (x, y, x2, y2);
                    }
            throw new InvalidOperationException("no such swap on the board");
        }

        static string Screen(int x, int y)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(GridManager.create.GetPieceParent.TransformPoint(new Vector3(x, y, 0)));
            return FormattableString.Invariant($"{s.x},{s.y}");
        }

        /// <summary>Drags a piece onto another cell with the Player's drag command, then lets the turn play out.</summary>
        internal static void Drag((int x, int y, int x2, int y2) m)
        {
            Program.Run("drag " + Screen(m.x, m.y) + " " + Screen(m.x2, m.y2));
            Until(() => GameManager.curState == GameState.Playing && PieceManager.PieceMap.All(p => p && p.situation == PieceManager.PieceSituation.Ready)
                || GameManager.curState == GameState.Win || GameManager.curState == GameState.Lose, 40);
        }

        static string Board() { return Program.Board(); }

        /// <summary>The screen's shop and pause buttons, which a window's curtain covers while it is on.</summary>
        const string HeartButton = "Manager/ShopButtons/heartButton", PauseButton = "Manager/PauseButton";
        /// <summary>The clear's bond window's buttons, which the clear's own windows cover while open.</summary>
        const string OKButton = "Manager/ClearWindow/KizunaWindow/OKButton", RetryButton = "Manager/ClearWindow/KizunaWindow/RetryButton";
        static bool Made(string path) { try { return Program.Find(path) != null; } catch (ArgumentException) { return false; } }

        /// <summary>Job 12: the catalogue comes from the version file and pieceinfow<ver>.ssk (checksum checked), cached and read back at the next start.</summary>
        [Fact]
        public void PieceCatalogueLoadsFromTheServerAndIsCached()
        {
            Play();
            Assert.True(PieceFactroy.loadComplete && PieceInfoDataSchema.instance.aru);
            Assert.Equal("arrow_h_red", PieceDataManager.GetPieceData(7).SystemName);
            Assert.Equal((int)PieceManager.PieceState.arrowHorizontal, PieceDataManager.GetPieceData(7).State);
            Assert.True(File.Exists(Application.temporaryCachePath + "/pieceinfow.ssk"));
            Assert.Contains("inf#1.1.0#8", File.ReadAllText(Application.temporaryCachePath + "/puzVer.txt"));

            // The next start on the same data folder takes the catalogue, the super pieces and the hot-fix assembly from the cache.
            string folder = Settings.DataFolder;
            FreshRun();
            Settings.DataFolder = folder;
            PlayerPrefs.Reload();
            lock (log) log.Clear();
            Play();
            Assert.True(Logged("Version already UptoDate") && Logged("HotFIx準備完了"));
            Assert.False(Logged("PieceInfo LoadSucess from Server") || Logged("dll - LoadSucess") || Logged("spi - LoadSucess"));
        }

        /// <summary>Job 13: the stage's board, a matching swap (a move spent, score, refill), one that swaps back and a diagonal drag.</summary>
        [Fact]
        public void DraggingPiecesSwapsMatchesAndRefillsTheBoard()
        {
            Play();
            Assert.Equal(20, Game.MoveCount);
            Assert.Equal(81, PieceManager.PieceMap.Count(p => p && p.id >= 1 && p.id <= 4));
            Assert.Contains("board", Program.Describe());

            string before = Board();
            Drag((0, 0, 1, 1));
            Assert.Equal(before, Board());
            Drag(Swap(false));
            Assert.Equal(before, Board());
            Assert.Equal(20, Game.MoveCount);

            Drag(Swap(true));
            Assert.Equal(19, Game.MoveCount);
            Assert.True(Game.PuzzleScore >= 180, "score " + Game.PuzzleScore);
            Assert.NotEqual(before, Board());
            Assert.Equal(81, PieceManager.PieceMap.Count(p => p && p.situation == PieceManager.PieceSituation.Ready));
        }

        /// <summary>Job 16: swaps until the targets are met; the clear (its triggers on its own Animator) plays the leftover moves and sends
        /// puzzleResultAPI (stars, crystals, first clear); after the dropped card and the score, the leader's level 5 opens its bond story's
        /// window with the leader's icon (a direct start, so the icons are downloaded).</summary>
        [Fact]
        public void MeetingTheTargetsClearsTheStageOnTheServer()
        {
            Play(direct: true);
            // The leader is 10 exp short of level 5, where its bond story opens.
            var leader = server.Player("puzzle-player").Card(1);
            (leader.Level, leader.Exp) = (4, 390);
            SceneDataManager.Instance.CardData.GetCard(1).CardScenarioLevel = 5;
            for (int i = 0; i < 20 && !Game.ClearFlag; i++) Drag(Swap(true));
            Assert.True(Game.ClearFlag, "targets left: " + Game.TargetScores[0].disappearVal);
            Assert.True(Until(() => server.Player("puzzle-player").Progress(101).Clear == 1, 120), "no puzzleResultAPI");
            Assert.Equal(GameState.Win, GameManager.curState);
            Assert.True(server.Player("puzzle-player").Crystal > 60);
            Assert.True(Until(() => !File.Exists(SavePath), 10), "the save outlived the clear");
            Assert.Equal("clear", Program.Find("Manager/ClearWindow").GetComponent<Animator>().lastTrigger);

            Assert.True(Until(() => Program.Find("Manager/ClearWindow/DropPanel/Card").activeInHierarchy, 20), "no dropped card");
            Assert.True(Program.Find("Manager/ClearWindow/DropPanel/dropcard_par(Clone)").activeInHierarchy);
            Assert.False(Reachable(HeartButton) || Reachable(PauseButton), "the card drop's curtain let a tap through");
            Program.Run("wait 3");
            Program.Run("tap 375,667");
            Assert.True(Until(() => Program.Find("Manager/ClearWindow/ResultWindow/TapToNextImg").activeInHierarchy, 20));
            Assert.True(Reachable(HeartButton) && Reachable(PauseButton));
            Program.Run("wait 1");
            Program.Run("tap 375,667");
            Assert.True(Until(() => Program.Find("Manager/ClearWindow/KizunaStoryWin").activeSelf, 20), "no bond story window");
            Assert.Equal("hero1_n1_icons", Program.Find("Manager/ClearWindow/KizunaStoryWin/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.NotEqual("hero1_n1_icons", Program.Find("Manager/TargetWindow/Icons1/icon").GetComponent<UnityEngine.UI.Image>().sprite?.name);
            // The bond story's window, its download window (Go, the stories not downloaded) and the retry confirm cover the
            // bond window's OK and Retry until they close.
            Assert.False(Reachable(OKButton) || Reachable(RetryButton));
            Program.Run("tap Manager/ClearWindow/KizunaStoryWin/Go");
            Program.Run("wait 1");
            Assert.False(Reachable("Manager/ClearWindow/KizunaStoryWin/Close") || Reachable(OKButton) || Reachable(RetryButton));
            Program.Run("tap Manager/ClearWindow/KizunaStoryWin/storyDownloadWin/downloadWin/Cancel");
            Program.Run("wait 1");
            Program.Run("tap Manager/ClearWindow/KizunaStoryWin/Close");
            Program.Run("wait 1");
            Assert.True(Reachable(OKButton) && Reachable(RetryButton));
            Program.Run("tap " + RetryButton);
            Program.Run("wait 1");
            Assert.False(Reachable(OKButton) || Reachable(RetryButton));
            Program.Run("tap Manager/ClearWindow/RetryConfirm/Cancel");
            Program.Run("wait 1");
            Assert.True(Reachable(OKButton) && Reachable(RetryButton));
        }

        /// <summary>A clear of an event map's stage that crosses an achievement (100 points) opens its window under the result,
        /// which covers the bond window's OK and Retry until its own OK.</summary>
        [Fact]
        public void AnEventAchievementsWindowCoversTheResultUntilItsOK()
        {
            Play(201);
            server.Player("puzzle-player").EventPoint = 99;
            for (int i = 0; i < 20 && !Game.ClearFlag; i++) Drag(Swap(true));
            const string Bonus = "Manager/ClearWindow/ResultPanel/EventBonusParent(Clone)";
            Assert.True(Until(() => { Input.SetPointer(Vector3.zero, true); return Made(Bonus + "/OKButton") && Reachable(Bonus + "/OKButton"); }, 120), "no achievements window");
            Input.SetPointer(Vector3.zero, false);
            Assert.False(Reachable(OKButton) || Reachable(RetryButton));
            Program.Run("tap " + Bonus + "/OKButton");
            Program.Run("wait 1");
            Assert.True(Reachable(OKButton) && Reachable(RetryButton));
        }

        /// <summary>Job 17: the last move spent loses (its curtain covers the screen's buttons); continue buys moves with crystals (puzzleContinueAPI); losing again and quitting goes to the map.</summary>
        [Fact]
        public void RunningOutOfMovesLosesThenContinuesOrQuits()
        {
            Play();
            Game.MoveCount = 1 - Game.MoveCount;
            Drag(Swap(true));
            Assert.True(Until(() => Program.Find("Manager/GameOver/ContinueWindow").activeInHierarchy, 10));
            Assert.Equal(GameState.Lose, GameManager.curState);
            // The player's crystals, the cost and the moves, as the map leaves them and the server applies them.
            Assert.Equal(new[] { "60", "5", "5" }, new[] { "crystal_num", "crystal_num_need", "move_num_need" }
                .Select(t => Program.Find("Manager/GameOver/ContinueWindow/" + t).GetComponent<UnityEngine.UI.Text>().text));
            Assert.False(Reachable(HeartButton) || Reachable(PauseButton), "the loss's curtain let a tap through");

            Program.Run("tap Manager/GameOver/ContinueWindow/Yes");
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 5));
            Program.Run("wait 1");
            Assert.True(Reachable(HeartButton) && Reachable(PauseButton));
            Assert.Equal(5, Game.MoveCount);
            Assert.Equal(55, server.Player("puzzle-player").Crystal);

            Game.MoveCount = 1 - Game.MoveCount;
            Drag(Swap(true));
            Assert.True(Until(() => Program.Find("Manager/GameOver/ContinueWindow").activeInHierarchy, 10));
            Program.Run("tap Manager/GameOver/ContinueWindow/No");
            Program.Run("tap Manager/GameOver/RetryWindow/Quit");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Map", 10));
            Assert.False(File.Exists(SavePath));
        }

        /// <summary>Job 17, a time stage: its clock running out loses it (the continue window), as the last move does a move stage.</summary>
        [Fact]
        public void RunningOutOfTimeLoses()
        {
            Play(104);
            Assert.Equal(StageManager.StageType.time, StageManager.CurStageType);
            Game.MoveCount = 1 - Game.MoveCount;
            Assert.True(Until(() => Program.Find("Manager/GameOver/ContinueWindow").activeInHierarchy, 10), "the clock ran out and the stage went on");
            Assert.Equal(GameState.Lose, GameManager.curState);
        }

        /// <summary>Job 17 by play: the guerrilla stage's score target is out of its moves' reach, so it is lost; a continue buys moves,
        /// the next is refused for want of crystals (the shop's shortage window, whose OK opens the crystal shop above it), and quitting sends puzzleGameOrverAPI and goes to the map.</summary>
        [Fact]
        public void TheGuerrillaStageIsLostContinuedThenRefusedForCrystalsAndQuit()
        {
            Play(Server.Catalog.Guerrilla.Id);
            var p = server.Player("puzzle-player");
            for (int round = 0; round < 2; round++)
            {
                for (int i = 0; i < 30 && GameManager.curState != GameState.Lose; i++) Drag(Swap(true));
                Assert.True(Until(() => Program.Find("Manager/GameOver/ContinueWindow").activeInHierarchy, 10), "never lost");
                Assert.False(Game.ClearFlag);
                Program.Run("tap Manager/GameOver/ContinueWindow/Yes");
                Program.Run("wait 2");
                if (round == 0) { Assert.Equal(55, p.Crystal); p.Crystal = 4; }
            }
            Assert.Equal(4, p.Crystal);
            Assert.Contains("クリスタルが不足", Program.Find("Manager/Shop/ShortageWindow(Clone)/text").GetComponent<UnityEngine.UI.Text>().text);
            // Its OK opens the crystal shop above the continue window, with the shop's own curtain over that window.
            Program.Run("tap Manager/Shop/ShortageWindow(Clone)/decitionButton");
            Assert.True(Until(() => Made("Manager/Shop/CristalShopWindow(Clone)"), 5), "no crystal shop");
            Assert.True(Program.Find("Manager/Shop/curtain").activeSelf, "the crystal shop raised another curtain");
            Assert.True(Reachable("Manager/Shop/CristalShopWindow(Clone)/closeButton"));
            Assert.False(Reachable("Manager/GameOver/ContinueWindow/No") || Reachable(HeartButton));
            Program.Run("tap Manager/Shop/CristalShopWindow(Clone)/closeButton");
            Program.Run("tap Manager/GameOver/ContinueWindow/No");
            Program.Run("tap Manager/GameOver/RetryWindow/Quit");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Map", 10));
            Assert.True(Logged("GameOverProcess: GameOver"));
        }

        /// <summary>Job 19: each move saves test.csda; a new start resumes its stage, board and moves from it.</summary>
        [Fact]
        public void AStartedStageResumesFromItsSave()
        {
            Play();
            Drag(Swap(true));
            Assert.True(File.Exists(SavePath));
            string board = Board();
            int moves = Game.MoveCount, score = Game.PuzzleScore;

            EngineLoop.Reset();
            Play(105);
            Assert.Equal(101, SceneDataManager.Instance.StageData.stageID);
            Assert.Equal(board, Board());
            Assert.Equal(moves, Game.MoveCount);
            Assert.Equal(score, Game.PuzzleScore);
        }
        /// <summary>Job 14: a hint wobbles a possible swap after 5 s idle; W reshuffles under its overlay; the three hidden scrollbars switch auto-play on, and its button off again.</summary>
        [Fact]
        public void IdleHintsReshuffleAndAutoPlay()
        {
            Play();
            Program.Run("wait 6");
            Assert.True(UnityEngine.Object.FindObjectsOfType<Piece>().Count(p => p.transform.rotation.eulerAngles.z != 0) >= 3, "no hint");

            string before = Board();
            UnityEngine.UI.Image Img(string path) => Program.Find("Manager/" + path).GetComponent<UnityEngine.UI.Image>();
            Assert.False(Img("shuffelImage").enabled || Img("shuffelBackGround").enabled);
            Input.PressKey(KeyCode.W);
            Assert.True(Until(() => Logged("Shuffle"), 1) && Img("shuffelImage").enabled && Img("shuffelBackGround").enabled);
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 10));
            Assert.NotEqual(before, Board());
            Assert.True(!Img("shuffelImage").enabled && Img("PuzzleBackGround").enabled, "the reshuffle's overlay stayed, or took the board's background");
            Swap(true);

            // The auto-play button does nothing before the gesture, and switches auto-play off and on after it.
            Program.Run("tap Manager/Auto/ResetButton");
            Assert.False(StageDataManager.isAutomaticPlay);
            foreach (string bar in new[] { "scroll1", "scroll2", "scroll3" })
            {
                Vector3 at = Camera.main.WorldToScreenPoint(Program.Find("Manager/Auto/" + bar).transform.position);
                Program.Run(FormattableString.Invariant($"drag Manager/Auto/{bar} {at.x + 80},{at.y}"));
            }
            Assert.True(StageDataManager.isAutomaticPlay);
            Program.Run("tap Manager/Auto/ResetButton");
            Assert.False(StageDataManager.isAutomaticPlay);
        }

        /// <summary>Job 15 (and the time limit of job 13): stage 105 is a time stage with no target (an evi stage) and sunny weather:
        /// the clock runs down and the weather fires at the end of a turn.</summary>
        [Fact]
        public void ATimeStageRunsItsClockAndItsWeather()
        {
            Play(105);
            Assert.Equal(StageManager.StageType.evi, StageManager.CurStageType);
            int clock = Game.MoveCount;
            Program.Run("wait 3");
            Assert.InRange(Game.MoveCount, clock - 4, clock - 2);
            for (int i = 0; i < 10 && !Logged("tenki :sun"); i++) Drag(Swap(true));
            Assert.True(Logged("tenki :sun"), "the weather never fired");
        }

        /// <summary>Job 15: stage 202 (map 2) has rain: at the end of a turn it fires and turns plain pieces into water or puddles
        /// (catalogue 81 and 103).</summary>
        [Fact]
        public void AWeatherStageChangesPiecesAtATurnsEnd()
        {
            Play(202);
            bool Rain() => Logged("tenki :rain");
            for (int i = 0; i < 15 && !Rain(); i++) Drag(Swap(true));
            Assert.True(Rain(), "the rain never fell");
            Assert.Contains(PieceManager.PieceMap, p => p && (p.theOne is Water || p.theOne is MuddyWater));
            Assert.False(Logged("Puzzle Id Fail"));
        }

        /// <summary>Job 18: the pause menu stops play and resumes it (its curtain, like an open shop window's, covers the screen's buttons); retry from it starts the stage again for its hearts (puzzleStartAPI).</summary>
        [Fact]
        public void ThePauseMenuResumesAndRetries()
        {
            Play();
            Program.Run("wait 3");   // the leader's cut-in
            // An open shop window's curtain covers the pause button until the window closes.
            Program.Run("tap " + HeartButton);
            Assert.True(Until(() => Made("Manager/Shop/HeartShopWindow(Clone)"), 5), "no heart shop");
            Assert.False(Reachable(PauseButton), "the shop's curtain let a tap through");
            int moves = Game.MoveCount;
            Drag(Swap(true));
            Assert.Equal(moves, Game.MoveCount);
            Program.Run("tap Manager/Shop/HeartShopWindow(Clone)/closeButton");
            Assert.True(Reachable(PauseButton));

            Program.Run("tap Manager/PauseButton");
            Assert.Equal(GameState.Pause, GameManager.curState);
            Assert.True(Program.Find("Manager/Pause/pauseWinAnim").activeInHierarchy);
            Assert.False(Reachable(HeartButton) || Reachable(PauseButton), "the pause's curtain let a tap through");
            Program.Run("tap Manager/Pause/pauseWinAnim/Resume");
            Assert.Equal(GameState.Playing, GameManager.curState);
            Program.Run("wait 1");
            Assert.True(Reachable(HeartButton) && Reachable(PauseButton));

            Program.Run("tap Manager/PauseButton");
            Program.Run("tap Manager/Pause/pauseWinAnim/Retry");
            Program.Run("tap Manager/Pause/retryWinAnim/OK");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Puzzle", 10));
            Assert.Equal(9, server.Player("puzzle-player").Heart);
            Assert.True(Until(() => GridManager.mapCreate && GameManager.curState == GameState.Playing, 60));
            Assert.Equal(20, Game.MoveCount);
        }

        /// <summary>Jobs 24 and 21: the first puzzle's tutorial window and a sub skill's cut-in cover the screen's buttons with their
        /// curtains while they are on.</summary>
        [Fact]
        public void TheTutorialAndTheSkillCutInCoverTheScreensButtons()
        {
            Program.Boot(server.BaseUrl, "puzzle_debug");
            SceneDataManager.Instance.PlayerData.isTutorial = 0;
            Assert.True(Until(() => Program.Find("Manager/puzzleTutorialwin").activeSelf, 60), "no tutorial");
            Assert.False(Reachable(HeartButton) || Reachable(PauseButton), "the tutorial's curtain let a tap through");
            for (int tap = 0; tap < 6 && Program.Find("Manager/puzzleTutorialwin").activeSelf; tap++) { Program.Run("wait 1.5"); Program.Run("tap 640,360"); }
            Assert.True(Until(() => GameManager.curState == GameState.Playing && !Program.Find("Manager/puzzleTutorialwin").activeSelf, 30));
            // Then the leader's cut-in (its skill's start), whose curtain covers them until it has faded out.
            GameObject curtain = Program.Find("Manager/subPerform/CurtainObj");
            Assert.True(curtain.activeSelf && !Reachable(HeartButton), "no leader's cut-in");
            Assert.True(Until(() => !curtain.activeSelf, 5));
            Assert.True(Reachable(HeartButton) && Reachable(PauseButton));

            // A member's sub skill: its cut-in's curtain covers them and the other skill buttons.
            StageManager.SubSkill[1].restTurn = 0;
            Program.Run("tap Manager/Skill1");
            Assert.True(Until(() => curtain.activeSelf, 5), "no cut-in");
            Assert.False(Reachable(HeartButton) || Reachable(PauseButton) || Reachable("Manager/Skill2"), "the cut-in's curtain let a tap through");
            Assert.True(Until(() => !curtain.activeSelf, 5));
            Assert.True(Reachable(HeartButton) && Reachable(PauseButton));
        }

        /// <summary>Match finding: the lines RuleChecker gathers for a swap reach three only for a swap that lines up three.</summary>
        [Fact]
        public void ASwapMatchesWhenItsRowOrColumnReachesThree()
        {
            Play();
            foreach (bool matching in new[] { true, false })
            {
                var m = Swap(matching);
                Piece pp = PieceManager.PieceMap[m.x * 9 + m.y], ss = PieceManager.PieceMap[m.x2 * 9 + m.y2];
                int a = GameScene.Utility.Util.ListPlus(pp.GetCollumn(ss.Position, pp.Type), pp.GetRaw(ss.Position, pp.Type), pp).Count;
                int b = GameScene.Utility.Util.ListPlus(ss.GetCollumn(pp.Position, ss.Type), ss.GetRaw(pp.Position, ss.Type), ss).Count;
                Assert.Equal(matching, a >= 3 || b >= 3);
            }
        }

        /// <summary>Power-piece choice: four in a line give an arrow, five a rainbow, an L of five a bomb.</summary>
        [Fact]
        public void TheShapeOfAMatchChoosesItsPowerPiece()
        {
            Play();
            var choose = typeof(PieceManager).GetMethod("instancePowerPiece", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            PieceManager.PowerType Of(params (int x, int y)[] cells) => (PieceManager.PowerType)choose.Invoke(PieceManager.action,
                new object[] { cells.Select(c => { var p = new GameObject("Piece").AddComponent<Piece>(); p.LastPos = new Vector3(c.x, c.y); return p; }).ToList(), new Vector2(cells[0].x, cells[0].y) });
            Assert.Equal(PieceManager.PowerType.arrowVertical, Of((0, 0), (1, 0), (2, 0), (3, 0)));
            Assert.Equal(PieceManager.PowerType.arrowHorizontal, Of((0, 0), (0, 1), (0, 2), (0, 3)));
            Assert.Equal(PieceManager.PowerType.rainbow, Of((2, 0), (0, 0), (1, 0), (3, 0), (4, 0)));
            Assert.Equal(PieceManager.PowerType.initiatingBomb, Of((0, 0), (1, 0), (2, 0), (0, 1), (0, 2)));
        }

        /// <summary>Power-piece placement: a swap that lines up four with a power piece of their colour among them (a red vertical
        /// arrow) makes the new power piece on the first plain piece of the line, not on the swapped cell.</summary>
        [Fact]
        public void AMatchHoldingAPowerPiecePutsTheNewOneOnAPlainPieceOfTheLine()
        {
            Play();
            // Blue, green and yellow laid so no three alike meet; row 4 starts red arrow (13), red, gap, red, with a red above the gap.
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                {
                    int id = (x, y) == (0, 4) ? 13 : (x, y) == (1, 4) || (x, y) == (3, 4) || (x, y) == (2, 5) ? 1 : 2 + (x + y) % 3;
                    Piece p = PieceManager.PieceMap[x * 9 + y];
                    p.ChooseClass(p.Position, PieceDataManager.GetPieceData(id));
                }
            // The match is resolved as the drag ends, before any refill: the first plain piece of the line is (1, 4); the swapped cell is (2, 4).
            Program.Run("drag " + Screen(2, 5) + " " + Screen(2, 4));
            Assert.Equal((PieceManager.PowerType.arrowVertical, PieceManager.PowerType.none),
                (PieceManager.PieceMap[1 * 9 + 4].powerType, PieceManager.PieceMap[2 * 9 + 4].powerType));
        }

        /// <summary>Refill weights: the drop table's weights set how often each piece falls in; a weight of 0 never does.</summary>
        [Fact]
        public void RefillsFollowTheDropTableWeights()
        {
            var table = new Dictionary<int, int> { { 1, 10 }, { 2, 30 }, { 3, 0 } };
            var drawn = Enumerable.Range(0, 4000).Select(_ => GameScene.Utility.ProbabilityCalclator.DetermineFromDict(table)).ToList();
            Assert.DoesNotContain(3, drawn);
            Assert.InRange(drawn.Count(d => d == 2) / 4000f, 0.72f, 0.78f);
        }

        /// <summary>Target counting: each counted piece takes one off the target and its number; at 0 (never below) the target is met.</summary>
        [Fact]
        public void TargetsCountDownToZero()
        {
            Play();
            GameManager.TargetScore target = Game.TargetScores[0];
            target.SubstructVal(4);
            Assert.Equal(6, target.disappearVal);
            Assert.Equal("6", Program.Find("Manager/TargetWindow/Nums1/a").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(target.JudgeIsClear());
            target.SubstructVal(10);
            Assert.Equal(0, target.disappearVal);
            Assert.True(target.JudgeIsClear());
        }

        /// <summary>The save's checksum: a saved game reads back; the same file with its move count edited is rejected and deleted.</summary>
        [Fact]
        public void AnEditedSaveFailsItsChecksum()
        {
            Play();
            Drag(Swap(true));
            byte[] saved = File.ReadAllBytes(SavePath);
            TorretroSaveDataSchema.instance.readStageData(saved);
            Assert.True(TorretroSaveDataSchema.instance.aru);
            Assert.Equal(19, TorretroSaveDataSchema.instance.saveData.MoveCount);

            saved[(int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(TorretroSaveDataSchema._torretroSaveData), "moveCount")] += 10;
            TorretroSaveDataSchema.instance.readStageData(saved);
            Assert.False(TorretroSaveDataSchema.instance.aru);
            Assert.False(File.Exists(SavePath));
        }

        static string Text(string path) { return Program.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

        /// <summary>Job 32: the debug menu's puzzle form (--scene pre_puzzle_debug) refuses letters for a stage and stays usable; then
        /// stage 701 in puzzle_debug with the leader skill picked (AttributeScoreUp at 50: two 朝倉 members, the score rate doubled).</summary>
        [Fact]
        public void TheDebugMenusPuzzleFormRefusesLettersThenPlaysTheStageWithThePickedLeaderSkill()
        {
            Program.Boot(server.BaseUrl, "pre_puzzle_debug", true);
            Program.Run("type Menu/Puzzle/StageID abc");
            Program.Run("tap Menu/Puzzle/Start");
            Program.Run("wait 1");
            Assert.EndsWith("stageIDは数値を入力してください。\n", Text("Menu/Puzzle/Error"));
            foreach (string field in new[] { "StageID 701", "LeaderSkill AttributeScoreUp", "LeaderSkillValue 50", "Character hero1", "Rarity n" })
                Program.Run("type Menu/Puzzle/" + field);
            Program.Run("tap Menu/Puzzle/Start");
            Program.Run("wait 0.5");
            Assert.True(Program.Find("Menu/Puzzle/GoPuzzleText").activeSelf);
            Assert.True(Until(() => GameManager.GameStartFlag && GameManager.curState == GameState.Playing, 60), "the stage never became playable");
            Assert.Equal(701, SceneDataManager.Instance.StageData.DebugStageNum);
            Assert.Equal(2f, Game.puzScoRate);
        }

        /// <summary>Job 32: the form with no leader skill picked (its caption) and a value plays stage 701 at the base score rate
        /// (no skill prefab loads for the caption's name).</summary>
        [Fact]
        public void TheDebugMenusPuzzleFormWithNoLeaderSkillPlaysTheStageAtTheBaseRate()
        {
            Program.Boot(server.BaseUrl, "pre_puzzle_debug", true);
            foreach (string field in new[] { "StageID 701", "LeaderSkillValue 50", "Character hero1", "Rarity n" })
                Program.Run("type Menu/Puzzle/" + field);
            Program.Run("tap Menu/Puzzle/Start");
            Assert.True(Until(() => GameManager.GameStartFlag && GameManager.curState == GameState.Playing, 60), "the stage never became playable");
            Assert.Equal((30, 1f), (Game.MoveCount, Game.puzScoRate));
            Assert.False(Logged("Exception"));
        }

        /// <summary>Job 32: the form with no leader skill picked and no value typed still loads stage 701 in puzzle_debug
        /// (the caption has no default value to look up).</summary>
        [Fact]
        public void TheDebugMenusPuzzleFormWithNoLeaderSkillNorValueLoadsTheStage()
        {
            Program.Boot(server.BaseUrl, "pre_puzzle_debug", true);
            foreach (string field in new[] { "StageID 701", "Character hero1", "Rarity n" })
                Program.Run("type Menu/Puzzle/" + field);
            Program.Run("tap Menu/Puzzle/Start");
            Assert.True(Until(() => GameManager.GameStartFlag && GameManager.curState == GameState.Playing, 60), "the stage never became playable");
            Assert.Equal(701, SceneDataManager.Instance.StageData.DebugStageNum);
            Assert.False(Logged("Exception"));
        }

        /// <summary>Jobs 32 and 18 in puzzle_debug: the pause menu's skill check shows the party's skills (SceneDataManager.PartyData); the
        /// sub-skill trial refuses a skill SkillList lacks, plays DesignationDeleteRow at 1 (its card's cut-in) on the row drawn along, which is cleared, and
        /// three seconds after a win loads the debug menu again.</summary>
        [Fact]
        public void TheSubSkillTrialClearsTheRowDrawnAndAfterAWinReturnsToTheMenu()
        {
            Play(0, true);   // after the start-up download, which caches the trial card's cut-in
            Program.Run("wait 3");   // the leader's cut-in
            Program.Run("tap " + PauseButton);
            Program.Run("tap Manager/Pause/pauseWinAnim/SkillCheckButton");
            Assert.Equal("スコアアップ", Text("Manager/Pause/skillcheck/win/Frame/LeaderSkill/Name"));
            Program.Run("tap Manager/Pause/skillcheck/win/Close");
            Program.Run("tap Manager/Pause/pauseWinAnim/Resume");
            Program.Run("wait 1");

            Program.Run("tap Manager/SkillDebugButton");
            Program.Run("type Manager/SkillDebug/SubSkill SkillForTest");
            Program.Run("tap Manager/SkillDebug/Start");
            Assert.Equal("サブスキルリストに登録されていませんでした：　SkillForTest", Text("Manager/SkillDebug/Error"));
            Program.Run("type Manager/SkillDebug/SubSkill DesignationDeleteRow");
            Program.Run("type Manager/SkillDebug/Value 1");
            Program.Run("tap Manager/SkillDebug/Start");
            Assert.True(Until(() => GameManager.curState == GameState.WaitingInputInSkill, 5), "no input asked");
            Assert.Equal("aoyama_ssr1_cutin", Program.Find("Manager/subPerform/CutinObj/CutInChara").GetComponent<UnityEngine.UI.Image>().sprite.name);
            int[] above = Enumerable.Range(0, 9).Select(x => PieceManager.PieceMap[x * 9 + 5].id).ToArray();
            Program.Run("drag " + Screen(0, 4) + " " + Screen(8, 4));
            Assert.True(Until(() => GameManager.curState == GameState.Playing && PieceManager.PieceMap.All(p => p && p.situation == PieceManager.PieceSituation.Ready), 5));
            // The row is cleared and the pieces above it fall into it.
            Assert.Equal(above, Enumerable.Range(0, 9).Select(x => PieceManager.PieceMap[x * 9 + 4].id));

            for (int i = 0; i < 20 && !Game.ClearFlag; i++) Drag(Swap(true));
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "pre_puzzle_debug", 10), "no return to the menu");
        }
    }
}
