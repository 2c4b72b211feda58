using System;
using System.Linq;
using multi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 9-11: world map, map, start a puzzle; booted as the Player boots them (--scene WorldMap).</summary>
    public class MapTests : EngineTest, IDisposable
    {
        const string Uid = "100001";
        const string Buttons = "WorldMap/ContainerParent/WorldMapButtonContainer(Clone)/";
        const string Window = "Map/MapWindowParent/StageWindowParent/StageWindow";
        readonly Server.GameServer server = new Server.GameServer();

        public MapTests()
        {
            server.Start();
            PlayerPrefs.SetString("uid", Uid);
        }

        public void Dispose() { server.Stop(); }

        static string TextOf(string path) { return Program.Find(path).GetComponent<Text>().text; }

        /// <summary>The world map comes up (its buttons fade in), then a tap on map 1 and its first stage.</summary>
        void OpenStage(string worldMapTap)
        {
            Program.Boot(server.BaseUrl, "WorldMap");
            Program.Run("wait 3");
            Program.Run("tap " + worldMapTap);
            Program.Run("wait 3");
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Read();   // an event's opening dialogue, on the first entry: the touch block is up until it ends
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(Program.Find(Window + "/PuzzleButton")));   // closed until a stage is picked
            Program.Run("tap Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)");
            Program.Run("wait 1");
        }

        [Fact]
        public void Job9_WorldMap_AreasBannerAndALockedArea()
        {
            Program.Boot(server.BaseUrl, "WorldMap");
            Program.Run("wait 3");
            Assert.True(Program.Find(Buttons + "WorldMapButton_3/LockIcon").activeSelf);
            Assert.True(Program.Find(Buttons + "WorldMapButton_2/NewIcon").activeSelf);
            Assert.Equal(2, WorldMapManager.manager.Creator.World.MapDatas.Single().map_id);
            Program.Run("tap " + Buttons + "WorldMapButton_3");
            Program.Run("wait 2");
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            Program.Run("tap WorldMap/EventBanner/WorldMapBanner(Clone)");
            Program.Run("wait 2");
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Equal(2, SceneDataManager.Instance.StageData.MapId);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>());   // the event's opening dialogue, on the first entry
        }

        /// <summary>Event map 2: stages laid out, the stage window, the ranking, rewards and achievements windows, the parties swiped, a recommended party set.</summary>
        [Fact]
        public void Job10_EventMap_StagesWindowEventWindowsPartySwipedAndRecommended()
        {
            server.Player(Uid).EventPoint = 600;   // past both achievements
            server.Player(Uid).CostEventPoint = 120;
            OpenStage("WorldMap/EventBanner/WorldMapBanner(Clone)");
            Assert.Equal("480", TextOf("Map/EventButtons/eventPointPanel/EventPoint"));   // the points panel, earned less spent
            var numbers = Program.Find("Map/ScrollView/ScrollDisplay/MapNumParent").GetComponentsInChildren<Text>().Select(t => t.text);
            Assert.Equal(new[] { "1", "2", "3" }, numbers);
            Assert.Equal("1", TextOf(Window + "/StageNumText"));
            Assert.Equal("8", TextOf(Window + "/Target1obj/target1/targetNum/Text"));
            Assert.False(Program.Find(Window + "/second").activeSelf);   // the window's second panel, hidden at the opening
            // The open window's curtain covers the map's buttons; a tap on it closes the window, and they act again.
            string[] screen = { "Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)#2", "Map/WorldMapButton", "Map/EventButtons/SwitchButton", "Map/ShopButtons/heartButton" };
            Assert.DoesNotContain(screen, Reachable);
            Program.Run("tap " + Window + "/Curtainobj");
            Program.Run("wait 1");
            Assert.All(screen, b => Assert.True(Reachable(b), b));

            // The switch button slides the event buttons out (no tap reaches them meanwhile) and back, switching its sprite;
            // the map's background keeps its own.
            const string Events = "Map/EventButtons/";
            var panel = Program.Find(Events + "MapButtons").GetComponent<RectTransform>();
            Program.Run("tap " + Events + "SwitchButton");
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(Program.Find(Events + "MapButtons/rankingButton")));
            Program.Run("wait 1");
            Assert.Equal(208f, panel.anchoredPosition.x);
            Assert.Equal("Sprite1", Program.Find(Events + "SwitchButton").GetComponent<Image>().sprite.name);
            Program.Run("tap " + Events + "SwitchButton");
            Program.Run("wait 1");
            Assert.Equal(0f, panel.anchoredPosition.x);
            Assert.Null(Program.Find("Map/ScrollView/ScrollDisplay/MapBGImg").GetComponent<Image>().sprite);

            const string Ranking = "Map/MapWindowParent/RankingWindowParent(Clone)/win/", Bonus = "Map/MapWindowParent/BonusWindowParent(Clone)/win/";
            // Each event window covers the map's buttons (screen[0], a stage button) until it closes.
            // The ranking switches to my rank (one row: the player), and each event window closes by its CloseButton;
            // the ranking and the rewards open, page and close again in the same visit.
            for (int visit = 0; visit < 2; visit++)
            {
                Program.Run("tap " + Events + "MapButtons/rankingButton");
                Program.Run("wait 2");
                Assert.Equal("ライバルA", TextOf(Ranking + "RankParentTrans/RankBoxObj(Clone)/NameText"));
                Assert.False(Reachable(screen[0]));
                Program.Run("tap " + Ranking + "MyRankButton");
                Program.Run("wait 1");
                Assert.Equal(server.Player(Uid).Nick, TextOf(Ranking + "RankParentTrans/RankBoxObj(Clone)/NameText"));
                Program.Run("tap " + Ranking + "CloseButton");
                Program.Run("wait 1");
                Program.Run("tap " + Events + "MapButtons/rankingBonusButton");
                Program.Run("wait 2");
                Assert.Equal(new[] { "1", "2〜100" }, Program.Find(Bonus + "BoxParentTrans").GetComponentsInChildren<Text>().Where(t => t.name == "RankingNum").Select(t => t.text));
                Assert.False(Reachable(screen[0]));
                Program.Run("tap " + Bonus + "CloseButton");
                Program.Run("wait 1");
            }
            Program.Run("tap " + Events + "MapButtons/achieveButton");
            Program.Run("wait 2");
            Assert.Equal(new[] { "100", "500" }, Program.Find("Map/MapWindowParent/AchieveWindowParent(Clone)/AchieveBoxTrans").GetComponentsInChildren<Text>().Where(t => t.transform.parent.name == "AchieveBoxObj(Clone)").Select(t => t.text));
            // The passed rewards' marks pop in when the window opens and hide when it closes.
            var marks = Program.Find("Map/MapWindowParent/AchieveWindowParent(Clone)/AchieveBoxTrans").GetComponentsInChildren<Image>(true).Where(i => i.name == "GetImg" && i.transform.parent.name == "AchieveBoxObj(Clone)").ToArray();
            Assert.Equal(2, marks.Count(m => m.gameObject.activeSelf));
            Assert.False(Reachable(screen[0]));
            Program.Run("tap Map/MapWindowParent/AchieveWindowParent(Clone)/CloseButton");
            Program.Run("wait 1");
            Assert.DoesNotContain(marks, m => m.gameObject.activeSelf);
            Assert.DoesNotContain(new[] { Ranking, Bonus, "Map/MapWindowParent/AchieveWindowParent(Clone)/" }, w => Program.Find(w.TrimEnd('/')).activeSelf);
            Assert.True(Reachable(screen[0]));

            // The parties swiped (screen pixels = canvas units): 80 to the right shows the previous party, 25 springs back.
            Program.Run("tap Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)");
            Program.Run("wait 1");
            Program.Run("drag " + Window + "/Party 455,667");
            Program.Run("wait 1");
            Assert.Equal(2, SceneDataManager.Instance.PartyData.SelectedParty);
            Program.Run("drag " + Window + "/Party 400,667");
            Program.Run("wait 1");
            Assert.Equal(2, SceneDataManager.Instance.PartyData.SelectedParty);
            Program.Run("drag " + Window + "/Party 295,667");
            Program.Run("wait 1");
            Assert.Equal(0, SceneDataManager.Instance.PartyData.SelectedParty);

            Program.Run("tap " + Window + "/AutoPartyButton");
            Program.Run("wait 1");
            // The recommendation covers the stage window (its buttons and, drawn after them, SkillCheckButton) until it closes.
            Assert.False(Reachable(Window + "/PuzzleButton") || Reachable(Window + "/AutoPartyButton") || Reachable(Window + "/SkillCheckButton"));
            // Re-recommend proposes another party (four of the five cards, at random); skill check shows it; close closes the window.
            const string Recommend = Window + "/Recommend/", Check = "Map/MapWindowParent/SkillCheck(Clone)/win/";
            string Icons(string path, int from) { return string.Join(",", Enumerable.Range(from, 4).Select(n => Program.Find(path + n).GetComponent<Image>().sprite.name)); }
            string first = Icons(Recommend + "Card", 1);
            for (int i = 0; i < 10 && Icons(Recommend + "Card", 1) == first; i++) { Program.Run("tap " + Recommend + "ReRecommendButton"); Program.Run("wait 1"); }
            Assert.NotEqual(first, Icons(Recommend + "Card", 1));
            Program.Run("tap " + Recommend + "SkillCheckButton");
            Program.Run("wait 2");
            Assert.Equal(Icons(Recommend + "Card", 1), Icons(Check + "Icon", 0));
            Assert.False(Reachable(Recommend + "CloseButton"));   // the skill check covers the recommendation until it closes
            Program.Run("tap " + Check + "Close");
            Program.Run("wait 1");
            Program.Run("tap " + Recommend + "CloseButton");
            Program.Run("wait 1");
            Assert.False(Program.Find(Window + "/Recommend").activeSelf);
            Assert.True(Reachable(Window + "/PuzzleButton") && Reachable(Window + "/AutoPartyButton"));
            Program.Run("tap " + Window + "/AutoPartyButton");
            Program.Run("wait 1");
            Program.Run("tap " + Recommend + "ChangeButton");
            Program.Run("wait 1");
            int[] party = server.Player(Uid).Parties[0];
            Assert.Equal(4, party.Distinct().Count());
            Assert.Equal(party, SceneDataManager.Instance.PartyData.PartyInfo[0].member.Select(m => m.uuid));

            // The skill check: the shown party's leader skill, then each member's sub skill.
            Program.Run("tap " + Window + "/SkillCheckButton");
            Program.Run("wait 2");
            var cards = SceneDataManager.Instance.CardData;
            Assert.Equal(cards.GetCard(party[0]).LeaderSkill.Name, TextOf("Map/MapWindowParent/SkillCheck(Clone)/win/Frame/LeaderSkill/Name"));
            Assert.Equal(cards.GetCard(party[3]).SubSkill.Name, TextOf("Map/MapWindowParent/SkillCheck(Clone)/win/Sub3/Name"));
            Assert.False(Reachable(Window + "/PuzzleButton") || Reachable(Window + "/AutoPartyButton"));
            Program.Run("tap Map/MapWindowParent/SkillCheck(Clone)/win/Close");
            Program.Run("wait 1");
            Assert.False(Program.Find("Map/MapWindowParent/SkillCheck(Clone)/win").activeSelf);
            Assert.True(Reachable(Window + "/PuzzleButton"));
        }

        [Fact]
        public void Job11_StartPuzzle_StageFileHeartAndPuzzleScene()
        {
            OpenStage(Buttons + "WorldMapButton_1");
            Program.Run("tap " + Window + "/PuzzleButton");
            Program.Run("wait 3");
            var stage = SceneDataManager.Instance.StageData;
            Assert.Equal(101, stage.stageID);
            Assert.NotEmpty(stage.stageDataBytes);
            Assert.Equal(9, server.Player(Uid).Heart);
            Assert.Equal(9, SceneDataManager.Instance.PlayerData.CurHeart);
            Assert.Equal("Puzzle", SceneManager.GetActiveScene().name);
            Assert.Equal("9", TextOf("Manager/ShopButtons/Numbers/heart_num_text"));   // the puzzle's counters
        }

        /// <summary>A leader whose sub skill copes with none of the stage's gimmicks (an SR's, gimmick 60, on stage 101) makes
        /// PuzzleButton open the warning, which covers the stage window until its Cancel closes it.</summary>
        [Fact]
        public void StageWindow_TheSkillWarningCoversItUntilCancelled()
        {
            var p = server.Player(Uid);
            p.Parties[0][0] = p.AddCard(6).Uuid;
            OpenStage(Buttons + "WorldMapButton_1");
            Program.Run("tap " + Window + "/PuzzleButton");
            Program.Run("wait 1");
            Assert.True(Program.Find(Window + "/WarningWin").activeSelf);
            Assert.False(Reachable(Window + "/PuzzleButton") || Reachable(Window + "/AutoPartyButton"));
            Program.Run("tap " + Window + "/WarningWin/Cancel");
            Program.Run("wait 1");
            Assert.False(Program.Find(Window + "/WarningWin").activeSelf);
            Assert.True(Reachable(Window + "/PuzzleButton") && Reachable(Window + "/AutoPartyButton"));
        }

        /// <summary>The guerrilla stage: stage 102 started from map 1 and cleared offers it after the result; Yes fetches its stage, spends its heart and starts it after its dialogue.</summary>
        [Fact]
        public void Job10_ClearingStage102OffersTheGuerrillaStage()
        {
            var p = Cleared(101, 0);
            PlayerPrefs.SetInt("istutorial", 5);   // past the first puzzle's tutorial
            OpenMainMap();
            Tap<StageButton>(2);
            Program.Run("tap " + Window + "/PuzzleButton");
            Assert.True(PuzzleTests.Until(() => GameScene.Manager.GridManager.mapCreate && GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing, 60), "stage 102 never became playable");
            var game = GameScene.Manager.GameManager.action;
            for (int i = 0; i < 30 && !game.ClearFlag; i++) PuzzleTests.Drag(PuzzleTests.Swap(true));
            Assert.True(game.ClearFlag, "targets left: " + game.TargetScores[0].disappearVal);
            Assert.True(PuzzleTests.Until(() => { Input.SetPointer(Vector3.zero, true); return UnityEngine.Object.FindObjectOfType<GuerrillaStageWindow>()?.win.gameObject.activeSelf == true; }, 120), "no guerrilla window");
            Input.SetPointer(Vector3.zero, false);
            // Its entrance once open (its clip's event): GuerillaBG slides in with the first sound, then the mark with the second.
            var source = UnityEngine.Object.FindObjectOfType<GuerrillaStageWindow>().GetComponent<AudioSource>();
            Program.Run("wait 1.5");
            Assert.Equal((0f, "guerilla_se1"), (Program.Find("Manager/ClearWindow/ResultPanel/GuerillaStageParent(Clone)/win/GuerillaBG").GetComponent<RectTransform>().anchoredPosition.x, source.clip?.name));
            Program.Run("wait 1.5");
            Assert.Equal("guerilla_se2", source.clip?.name);
            int hearts = p.Heart;
            // The window, and its load-fail window over it (a stage that isn't served), cover the bond window's OK and Retry;
            // the load-fail window's Retry fetches again.
            const string Guerrilla = "Manager/ClearWindow/ResultPanel/GuerillaStageParent(Clone)/", OK = "Manager/ClearWindow/KizunaWindow/OKButton";
            Assert.False(Reachable(OK) || Reachable("Manager/ClearWindow/KizunaWindow/RetryButton"));
            var stageId = typeof(GuerrillaStageWindow).GetField("StageID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            stageId.SetValue(source.GetComponent<GuerrillaStageWindow>(), 999);
            Program.Run("tap " + Guerrilla + "win/Yes");
            Program.Run("wait 2");
            Assert.False(Reachable(Guerrilla + "win/Yes") || Reachable(OK));
            stageId.SetValue(source.GetComponent<GuerrillaStageWindow>(), 901);
            Program.Run("tap " + Guerrilla + "loadFailWin/Retry");
            Assert.True(PuzzleTests.Until(() => UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>() != null, 60), "no guerrilla dialogue");
            Assert.Contains("guerrilla_901a：", Read());
            Assert.True(PuzzleTests.Until(() => GameScene.Manager.GameManager.action != game && GameScene.Manager.GridManager.mapCreate && GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing, 60), "the guerrilla stage didn't start");
            Assert.Equal(901, SceneDataManager.Instance.StageData.stageID);
            Assert.Equal(hearts - 1, p.Heart);
        }

        /// <summary>Starts the stage of the number from map 1 and waits until it can be played.</summary>
        static GameScene.Manager.GameManager StartStage(int number)
        {
            Tap<StageButton>(number);
            Program.Run("tap " + Window + "/PuzzleButton");
            Assert.True(PuzzleTests.Until(() => GameScene.Manager.GridManager.mapCreate && GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing, 60), "the stage never became playable");
            return GameScene.Manager.GameManager.action;
        }

        static bool Shown(string path) { return Program.Find(path).activeInHierarchy; }

        /// <summary>Job 16: stage 1 cleared by swaps; its result opens the dropped card (a tap closes it), counts the score up to the total
        /// with its stars, then the bond window, whose OK plays the stage's closing dialogue and goes back to the map, where stage 2 is started.</summary>
        [Fact]
        public void Job16_TheResultShowsScoreStarsAndCard_OKGoesBackToTheMapForTheNextStage()
        {
            PlayerPrefs.SetInt("istutorial", 5);
            OpenMainMap();
            var game = StartStage(1);
            for (int i = 0; i < 20 && !game.ClearFlag; i++) PuzzleTests.Drag(PuzzleTests.Swap(true));
            Assert.True(PuzzleTests.Until(() => Shown("Manager/ClearWindow/DropPanel/Card"), 120), "no dropped card");
            Assert.Equal("hero1_n1_card", Program.Find("Manager/ClearWindow/DropPanel/Card").GetComponent<Image>().sprite.name);
            Program.Run("wait 3");
            Program.Run("tap 375,667");
            Assert.True(PuzzleTests.Until(() => Shown("Manager/ClearWindow/ResultWindow/TapToNextImg"), 20), "the score never finished counting");
            Assert.Equal(game.PuzzleScore.ToString(), TextOf("Manager/ClearWindow/ResultWindow/TotalScore"));
            Assert.All(new[] { 1, 2, 3 }, n => Assert.True(Shown("Manager/ClearWindow/ResultWindow/Star" + n)));
            Assert.Equal("hero1_n1_icons", Program.Find("Manager/ClearWindow/ResultWindow/Rewards/Reward(Clone)").GetComponent<Image>().sprite.name);

            Program.Run("wait 1");
            Program.Run("tap 375,667");
            Assert.True(PuzzleTests.Until(() => Program.Find("Manager/ClearWindow/KizunaWindow/OKButton").GetComponent<ButtonAnimation>().enabled, 20));
            Program.Run("tap Manager/ClearWindow/KizunaWindow/OKButton");
            Assert.True(PuzzleTests.Until(() => UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>() != null, 10), "no closing dialogue");
            Assert.Contains("dia1_1b：", Read());   // a first clear's
            Assert.True(PuzzleTests.Until(() => SceneManager.GetActiveScene().name == "Map", 20), "OK didn't go back to the map");
            Program.Run("wait 4");
            StartStage(2);
            Assert.Equal(102, SceneDataManager.Instance.StageData.stageID);
        }

        /// <summary>Job 18: the pause window's skill list shows the party's leader and sub skills and closes; its map window goes back to it.</summary>
        [Fact]
        public void Job18_ThePauseWindowOpensTheSkillListAndItsMapWindowGoesBack()
        {
            PlayerPrefs.SetInt("istutorial", 5);
            OpenMainMap();
            StartStage(1);
            const string Pause = "Manager/Pause/";
            Program.Run("wait 3");   // the leader's cut-in covers the screen
            Program.Run("tap Manager/PauseButton");
            Program.Run("tap " + Pause + "pauseWinAnim/SkillCheckButton");
            Program.Run("wait 2");
            Assert.True(Shown(Pause + "skillcheck/win"));
            Assert.Equal("スコアアップ", TextOf(Pause + "skillcheck/win/Frame/LeaderSkill/Name"));
            Assert.Equal("横一列消し", TextOf(Pause + "skillcheck/win/Sub1/Name"));
            Program.Run("tap " + Pause + "skillcheck/win/Close");
            Program.Run("wait 1");
            Assert.False(Shown(Pause + "skillcheck/win"));

            Program.Run("tap " + Pause + "pauseWinAnim/Map");
            Program.Run("wait 1");
            Program.Run("tap " + Pause + "mapWinAnim/Back");
            Program.Run("wait 1");
            Assert.True(Shown(Pause + "pauseWinAnim"));
            Assert.False(Shown(Pause + "mapWinAnim"));
            Assert.Equal(GameScene.Manager.GameState.Pause, GameScene.Manager.GameManager.curState);
        }

        /// <summary>The stages of map 1 up to the given one cleared (one star each) on the server, its first blocks opened.</summary>
        Server.PlayerState Cleared(int lastStage, int blocks)
        {
            var p = server.Player(Uid);
            for (int id = 101; id <= lastStage; id++) { p.Progress(id).Clear = 1; p.Progress(id).Star = 1; }
            for (int b = 1; b <= blocks; b++) p.Blocks.Add("1-" + b);
            return p;
        }

        /// <summary>Map 1 opened after what the title's login leaves.</summary>
        void OpenMainMap()
        {
            Program.Boot(server.BaseUrl, "WorldMap");
            TitleDownload();
            Program.Run("wait 3");
            Program.Run("tap " + Buttons + "WorldMapButton_1");
            Program.Run("wait 4");
        }

        /// <summary>Taps the stage button showing the number, or the block button of the index, after closing the stage window
        /// if it is open (the icon's walk to a new stage opens it; its curtain covers the map).</summary>
        static void Tap<T>(int numberOrIndex) where T : Component
        {
            if (Reachable(Window + "/Curtainobj")) { Program.Run("tap " + Window + "/Curtainobj"); Program.Run("wait 1"); }
            var all = Program.Find("Map/ScrollView/ScrollDisplay/MapButtonParent").GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            T button = typeof(T) == typeof(StageButton) ? all.Single(b => (b as StageButton).StageNumberText.text == numberOrIndex.ToString()) : all[numberOrIndex];
            Assert.True(UnityEngine.EventSystems.PointerDriver.Tap(button.gameObject), "not reachable: " + button.name);
            Program.Run("wait 1");
        }

        /// <summary>Stage 106's window: its gimmick button shows the cloud's slide, which a tap closes.</summary>
        [Fact]
        public void Job10_StageWindow_GimmickButtonShowsTheStagesSlides()
        {
            Cleared(105, 1);
            Program.Boot(server.BaseUrl, "WorldMap", true);   // after the start-up download: the tutorial table is cached
            Program.Run("wait 3");
            Program.Run("tap " + Buttons + "WorldMapButton_1");
            Program.Run("wait 7");   // the block icon's walk holds the touch block
            Tap<StageButton>(6);
            Program.Run("tap " + Window + "/GimmickButton");
            Program.Run("wait 1");
            Assert.Equal("gimmick_tutorial_cloud", Program.Find("Map/MapWindowParent/TutorialParent(Clone)/SlideRoot/SlideImage").GetComponent<Image>().sprite.name);
            Assert.False(Reachable(Window + "/PuzzleButton"));   // the slides cover the screen and the stage window
            Program.Run("tap 375,667");
            Assert.False(Program.Find("Map/MapWindowParent/TutorialParent(Clone)/SlideRoot").activeSelf);
            Assert.True(Reachable(Window + "/PuzzleButton"));
        }

        /// <summary>Reads the dialogue on screen to its end, one tap a line; gives the lines shown.</summary>
        static string Read()
        {
            string shown = "";
            Dialogue.mDialogueManager m;
            for (int taps = 0; (m = UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>()) != null && taps < 20; taps++)
            {
                shown += string.Concat(m.GetComponentsInChildren<Text>().Select(t => t.text));
                Program.Run("tap 640,360");
                Program.Run("wait 1");
            }
            return shown;
        }

        /// <summary>Map 1 as far as its first block: stage 3's dialogue, the block opened with crystals and its dialogue;
        /// then, three stages on, the last block opened with stars, its dialogue and the credits.</summary>
        [Fact]
        public void Job10_MainMap_DialoguesBlocksAndCredits()
        {
            var p = Cleared(103, 0);
            OpenMainMap();
            Assert.Equal("3", TextOf(Window + "/StageNumText"));   // the icon walked on to stage 3 and opened its window
            Program.Run("tap " + Window + "/DialogueButton");
            Program.Run("wait 2");
            // The dialogue's curtain covers the window's PuzzleButton and the map's WorldMapButton while it plays.
            Assert.False(Reachable(Window + "/PuzzleButton"));
            Assert.False(Reachable("Map/WorldMapButton"));
            string read = Read() + Read();   // part a, then part b
            Assert.Contains("dia1_3a：", read);
            Assert.Contains("dia1_3b：", read);
            Program.Run("wait 1");
            Assert.False(Program.Find(Window + "/StoryCurtain").activeSelf);
            Assert.True(Reachable(Window + "/PuzzleButton"));

            // The block window's curtain keeps taps from the stage buttons; its check and crystal windows close by their own buttons, with it.
            const string Block = "Map/MapWindowParent/BlockWindow(Clone)/";
            var stage = Program.Find("Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)");
            Tap<BlockButton>(0);
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(stage));
            Program.Run("tap " + Block + "CheckWin/CloseButton");
            Program.Run("wait 1");
            Assert.True(UnityEngine.EventSystems.PointerDriver.Reachable(stage));
            Tap<BlockButton>(0);
            Program.Run("tap " + Block + "CheckWin/CrystalButton");
            Program.Run("wait 1");
            Program.Run("tap " + Block + "CrystalWin/CancelButton");
            Program.Run("wait 1");
            Assert.True(UnityEngine.EventSystems.PointerDriver.Reachable(stage));

            Tap<BlockButton>(0);
            Program.Run("tap " + Block + "CheckWin/CrystalButton");
            Program.Run("wait 1");
            Program.Run("tap " + Block + "CrystalWin/OKButton");
            Program.Run("wait 2");
            Assert.Equal(50, p.Crystal);
            Assert.Equal(50, SceneDataManager.Instance.PlayerData.CurCrystal);
            Assert.Equal("50", TextOf("Map/ShopButtons/Numbers/crystal_num_text"));   // the map's counters follow
            Assert.Contains("check1_1：", Read());
            Program.Run("wait 7");   // the touch block is up until the icon has walked on
            // The opened block's window: its replay plays the dialogue again, and it closes by its own button.
            Tap<BlockButton>(0);
            Program.Run("tap " + Block + "CheckedWin/ReplayButton");
            Program.Run("wait 2");
            Assert.Contains("check1_1：", Read());
            Program.Run("tap " + Block + "CheckedWin/CloseButton");
            Program.Run("wait 1");
            Assert.True(UnityEngine.EventSystems.PointerDriver.Reachable(stage));

            Cleared(106, 1);   // six stars open the last block; its dialogue ends in the credits
            Program.Run("tap Map/WorldMapButton");
            Program.Run("wait 3");
            Program.Run("tap " + Buttons + "WorldMapButton_1");
            Program.Run("wait 7");   // the touch block is up until the icon has walked to the new block
            Tap<BlockButton>(1);
            Program.Run("tap Map/MapWindowParent/BlockWindow(Clone)/CheckWin/StarButton");
            Program.Run("wait 2");
            Assert.Equal(new[] { "1-1", "1-2" }, p.Blocks.OrderBy(b => b));
            Assert.Contains("check1_2：", Read());
            Program.Run("wait 5");
            Assert.True(Program.Find("Map/MapWindowParent/EndrollParent(Clone)").activeSelf);
            Program.Run("wait 70");
            Program.Run("tap 640,360");
            Program.Run("wait 10");
            Assert.False(Program.Find("Map/MapWindowParent/EndrollParent(Clone)").activeSelf);
            Assert.False(Program.Find("Map/DontAllowTouch").activeSelf);
        }

        /// <summary>The rules these jobs rest on: a block's crystals and a stage's hearts must be there, else the server refuses, nothing changes and the shortage window opens.</summary>
        [Fact]
        public void Refused_BlockWithTooFewCrystals_PuzzleWithNoHeartsLeft()
        {
            var p = Cleared(103, 0);
            p.Crystal = 5;
            p.Heart = 0;
            OpenMainMap();
            Tap<BlockButton>(0);
            Program.Run("tap Map/MapWindowParent/BlockWindow(Clone)/CheckWin/CrystalButton");
            Program.Run("wait 1");
            Program.Run("tap Map/MapWindowParent/BlockWindow(Clone)/CrystalWin/OKButton");
            Program.Run("wait 0.3");
            Assert.Equal(5, p.Crystal);
            Assert.Empty(p.Blocks);
            Assert.Equal("クリスタルが不足しています\n購入しますか？", TextOf("Map/Shop/ShortageWindow(Clone)/text"));
            // Its OK, over the block window's curtain (fading out), opens the crystal shop, whose curtain covers the map until it closes.
            Assert.True(Program.Find("Map/MapWindowParent/BlockWindow(Clone)/Curtain").activeSelf);
            Program.Run("tap Map/Shop/ShortageWindow(Clone)/decitionButton");
            Program.Run("wait 2");
            string[] screen = { "Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)", "Map/WorldMapButton", "Map/ShopButtons/heartButton" };
            Assert.True(Reachable("Map/Shop/CristalShopWindow(Clone)/closeButton"));
            Assert.DoesNotContain(screen, Reachable);
            Program.Run("tap Map/Shop/CristalShopWindow(Clone)/closeButton");
            Program.Run("wait 1");
            Assert.All(screen, b => Assert.True(Reachable(b), b));

            Tap<StageButton>(1);
            Program.Run("tap " + Window + "/PuzzleButton");
            Program.Run("wait 3");
            Assert.Equal(0, p.Heart);
            Assert.Equal(0, p.PlayingStage);
            Assert.Equal("Map", SceneManager.GetActiveScene().name);
            Assert.Equal("ハートが不足しています\n購入しますか？", TextOf("Map/Shop/ShortageWindow(Clone)/text"));
            Assert.False(Reachable(Window + "/PuzzleButton"));   // the shortage window covers the stage window
            // Its OK opens the heart shop above the stage window, whose buttons act again once the shop is closed.
            Program.Run("tap Map/Shop/ShortageWindow(Clone)/decitionButton");
            Program.Run("wait 2");
            Assert.True(Reachable("Map/Shop/HeartShopWindow(Clone)/closeButton"));
            Assert.False(Reachable(Window + "/PuzzleButton"));
            Program.Run("tap Map/Shop/HeartShopWindow(Clone)/closeButton");
            Program.Run("wait 1");
            Assert.True(Reachable(Window + "/PuzzleButton"));
        }

        /// <summary>Job 10: with only three gimmick-0 cards and two whose gimmick (60) stage 1 lacks, the recommended party still opens
        /// with four members, the fourth from the other owned cards.</summary>
        [Fact]
        public void Job10_RecommendedPartyOfFourFromCardsThatDontMatchTheStage()
        {
            var cards = server.Player(Uid).Cards;
            cards[3].CardId = 6;   // rarity 3: sub skill gimmick 60
            cards[4].CardId = 8;
            OpenStage("WorldMap/EventBanner/WorldMapBanner(Clone)");
            Program.Run("tap " + Window + "/AutoPartyButton");
            Program.Run("wait 1");
            Assert.True(Program.Find(Window + "/Recommend").activeSelf);
            var icons = Enumerable.Range(1, 4).Select(n => Program.Find(Window + "/Recommend/Card" + n).GetComponent<Image>().sprite.name).ToArray();
            Assert.Contains(icons[0], new[] { "hero3_sr1_icons", "hero2_sr1_icons" });   // sorted by rarity
            Assert.Equal(new[] { "hero1_n1_icons", "hero2_n1_icons", "hero3_n1_icons" }, icons.Skip(1).OrderBy(n => n));
        }
    }
}
