using System;
using System.IO;
using System.Linq;
using multi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 1-8 (start-up, account, home, shop), run as the Player runs them against the stand-in server.</summary>
    public class StartupTests : EngineTest, IDisposable
    {
        Server.GameServer server = new Server.GameServer();

        public StartupTests()
        {
            server.Start();
            // Built outside the repo (--artifacts-path), the engine can't find the game's Resources folder from its own place.
            if (!Directory.Exists(Settings.ResourcesFolder)) Settings.ResourcesFolder = Path.Combine(Repo(), "Resources");
            // The game keeps this across scenes, as one app run; a test is a fresh app run.
            Title.TitleManager.NotUsuallogin = false;
            // The dialogue debug tool (another test's scene) leaves the dialogue loader reading local debug scripts.
            Dialogue.mDialogueHelper.isDebug = false;
        }

        public void Dispose() { server.Stop(); }

        static string Repo([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..")); }

        static string Scene { get { return SceneManager.GetActiveScene().name; } }
        static bool Active(string path) { return Find(path).activeInHierarchy; }
        static string Text(string path) { return Find(path).GetComponent<Text>().text; }
        /// <summary>Whether one of Home's screen buttons can be reached (a window over Home covers them).</summary>
        static bool HomeButtons() { return new[] { "MapButton", "PartyButton", "Present/PresentButton" }.Any(b => Reachable("Home/" + b)); }

        /// <summary>The kinds of the log lines written while the action runs.</summary>
        static System.Collections.Generic.List<LogType> LogKinds(Action run)
        {
            var kinds = new System.Collections.Generic.List<LogType>();
            var sink = Debug.Sink;
            Debug.Sink = (type, text) => { lock (kinds) kinds.Add(type); sink(type, text); };
            try { run(); }
            finally { Debug.Sink = sink; }
            lock (kinds) return kinds.ToList();
        }

        /// <summary>A new install up to the Title: Splash, DLSplash, Prologue, then the two opening dialogues (one tap each).</summary>
        void NewInstallToTitle()
        {
            Boot(server.BaseUrl, "Splash");
            Run("wait 30");
            Run("tap 640,360");
            Run("wait 3");
            Run("tap 640,360");
            Run("wait 8");
        }

        /// <summary>A device whose player finished the tutorial: Splash, Movie, Title, Tap to Start, Home.</summary>
        void SavedPlayerToHome(string uid)
        {
            PlayerPrefs.SetString("uid", uid);
            PlayerPrefs.SetInt("istutorial", 5);
            PlayerPrefs.Save();
            Boot(server.BaseUrl, "Splash");
            Run("wait 3");
            Run("tap Movie/Start");
            Run("wait 8");
            Run("tap Title/TapToStartButton");
            // The download (one file a frame or more) then Home, until homeAPI has answered and Home's own calls are back.
            if (PuzzleTests.Until(() => Scene == "Home" && HomeSceneManager.isFinish, 60)) Run("wait 3");
        }

        void Restart()
        {
            EngineLoop.Reset();
            PlayerPrefs.Reload();
            Title.TitleManager.NotUsuallogin = false;
        }

        /// <summary>The server keeps its players in a folder; a later run of it reads them back.</summary>
        string KeepServerState()
        {
            server.StateFolder = Path.Combine(Settings.DataFolder, "server");
            return server.StateFolder;
        }

        void RestartServer(string folder)
        {
            server.Stop();
            server = new Server.GameServer { StateFolder = folder };
            server.Start();
        }

        // Job 1: Splash picks the next scene from the saved state.
        [Fact]
        public void Job1_SplashPicksDLSplashForANewInstallAndMovieForAFinishedTutorial()
        {
            Boot(server.BaseUrl, "Splash");
            for (int i = 0; i < 300 && Scene == "Splash"; i++) Run("frames 1");
            Assert.Equal("DLSplash", Scene);

            Restart();
            PlayerPrefs.SetString("uid", "100001");
            PlayerPrefs.SetInt("istutorial", 5);
            Boot(server.BaseUrl, "Splash");
            for (int i = 0; i < 300 && Scene == "Splash"; i++) Run("frames 1");
            Assert.Equal("Movie", Scene);
        }

        // Job 2: manifest, maintenance check, CSV tables and asset files land in the data folder.
        [Fact]
        public void Job2_StartUpDownloadFillsTheCacheFolder()
        {
            Boot(server.BaseUrl, "Splash");
            Run("wait 30");
            Assert.Equal(2, PlayerPrefs.GetInt("updateFileTable"));
            Assert.Equal("Non", PlayerPrefs.GetString("Android_cachePath"));
            foreach (string file in new[] { "updateFileTable", "scenarioList", "stockDataTable", "dl_bg", "hero1_n1", "main0_1a" })
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, file)), file);
            Assert.True(DLManager.FileTableContaints("home_bg_1"));
        }

        // Job 2: a manifest that can't be fetched (the server stopped) shows the update window, whose OK quits the app; the download
        // stopped with it (StopAllCoroutines) leaves DLSplash waiting, as in Unity, so no Prologue and no exception follow.
        [Fact]
        public void Job2_AFailedDownloadShowsTheUpdateWindowWhoseOKQuits()
        {
            server.Stop();
            Assert.DoesNotContain(LogType.Exception, LogKinds(() => { Boot(server.BaseUrl, "Splash"); Run("wait 20"); }));
            Assert.Equal("DLSplash", Scene);
            Assert.True(Active("SceneDataManager/checkUpadateWin/checkWin"));
            Run("tap SceneDataManager/checkUpadateWin/checkWin/OK");
            Assert.True(EngineLoop.QuitRequested);
        }

        // Job 2: cache delete from Home's options empties the cache folder and resets the cache folder choice.
        [Fact]
        public void Job2_CacheDeleteFromHomeOptionsEmptiesTheCacheFolder()
        {
            SavedPlayerToHome("100001");
            string bundle = Path.Combine(Application.persistentDataPath, "home_bg_1");
            File.WriteAllText(bundle, "cached");
            Run("tap Home/OptionButton");
            Run("tap Home/Option/OptionWin/CacheButton");
            Assert.False(Reachable("Home/Option/OptionWin/Close"));   // the cache window covers the options
            Run("tap Home/Option/Cache/CacheWin/Game");
            Run("wait 1");
            string[] cacheButtons = { "Game", "Scenario", "Close" };
            Assert.DoesNotContain(cacheButtons, b => Reachable("Home/Option/Cache/CacheWin/" + b));   // the confirm covers the cache window
            Run("tap Home/Option/Cache/Confirm/ConfirmWin/OK");
            Assert.False(Reachable("Home/Option/Cache/Confirm/ConfirmWin/Cancel"));   // the delete's progress covers the confirm
            Run("wait 3");
            Assert.False(File.Exists(bundle));
            Assert.True(Active("Home/Option/Cache/Confirm/FinishWin"));
            Assert.False(Reachable("Home/Option/Cache/Confirm/ConfirmWin/Cancel"));   // so does the finish window, until its OK
            Run("tap Home/Option/Cache/Confirm/FinishWin/OK");
            Run("wait 1");
            Assert.All(cacheButtons, b => Assert.True(Reachable("Home/Option/Cache/CacheWin/" + b)));
            Assert.Equal("Non", PlayerPrefs.GetString("Android_cachePath"));
        }

        // Job 3: the prologue dialogues play on taps, then the Title; after first login the chain goes on to the movie and the puzzle.
        [Fact]
        public void Job3_PrologueDialoguesMovieAndTutorialStepsChain()
        {
            Boot(server.BaseUrl, "Splash");
            Run("wait 30");
            Assert.Equal("PrologueDialogue", Scene);
            Run("tap 640,360");
            Run("wait 3");
            Run("tap 640,360");
            Run("wait 8");
            Assert.Equal("Title", Scene);

            FirstLogin("taro");
            Run("wait 5");
            Assert.Equal("PrologueDialogue", Scene);
            Run("tap 640,360");
            Run("wait 5");
            Assert.Equal("Movie", Scene);
            Run("tap Movie/Start");
            Run("wait 10");
            Assert.Equal("PrologueDialogue", Scene);
            Run("tap 640,360");
            Run("wait 10");
            Assert.Equal("Puzzle", Scene);
        }

        // Run 1: a new player plays the tutorial puzzle (stage 0), then from Home the gacha and team-select tutorials, to istutorial 5.
        [Fact]
        public void NewPlayerPlaysTheTutorialThroughToFive()
        {
            NewInstallToTitle();
            FirstLogin("taro");
            Run("wait 5");
            Run("tap 640,360");
            Run("wait 5");
            Run("tap Movie/Start");
            Run("wait 10");
            Run("tap 640,360");
            Run("wait 10");
            Assert.Equal("Puzzle", Scene);
            for (int i = 0; i < 5; i++) { Run("tap 640,360"); Run("wait 3"); }
            Assert.Equal(GameScene.Manager.GameState.Playing, GameScene.Manager.GameManager.curState);
            PuzzleTests.Drag((2, 1, 2, 0));
            // The clear: leftover moves, the result and its tutorial bubbles (a tap each), then OK.
            var result = Find("Manager/ClearWindow").GetComponent<GameClearProcess>();
            for (int i = 0; i < 30 && !result.OKButton.enabled; i++) { Run("tap 640,360"); Run("wait 3"); }
            Run("tap Manager/ClearWindow/KizunaWindow/OKButton");
            for (int i = 0; i < 3; i++) { Run("tap 640,360"); Run("wait 3"); }
            Run("wait 5");
            Assert.Equal("Home", Scene);
            Assert.Equal(1, server.Player(PlayerPrefs.GetString("uid")).Progress(0).Clear);
            Assert.True(Active("Home/HomeTutorialObject0"));

            Run("tap Home/GachaButton");
            Run("wait 2");
            Run("tap Home/gachaWindow/selecter/Panel0/SingleButton");
            Run("wait 1");
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 45");
            Run("tap 375,667");
            Run("wait 3");
            Run("tap 375,667");
            Run("wait 8");
            Assert.Equal(("Home", 3), (Scene, PlayerPrefs.GetInt("istutorial")));
            Assert.True(Active("Home/PartyTutorial"));

            Run("tap Home/PartyButton");
            Run("wait 8");
            for (int i = 0; i < 8 && Scene == "PartySelect"; i++) { Run("tap 640,360"); Run("wait 3"); }
            Run("wait 5");
            Assert.Equal(("Home", 5), (Scene, PlayerPrefs.GetInt("istutorial")));
            Assert.Contains(com.adjust.sdk.Adjust.Tracked, e => e == AdjustManager.tutorial);
        }

        void FirstLogin(string nick)
        {
            Run("tap Title/TapToStartButton");
            Run("wait 1");
            // The curtain covers the title's buttons (a second tap would start a second login) while the windows' own act.
            foreach (string b in new[] { "TapToStartButton", "KiyakuButton", "TransferButton" }) { Assert.False(Reachable("Title/" + b)); Run("tap Title/" + b); }
            Assert.True(Reachable("Title/FirstLogin/NameSetWin/OK"));
            Run("type Title/FirstLogin/NameSetWin/LastName Yamada");
            Run("type Title/FirstLogin/NameSetWin/FirstName Taro");
            Run("type Title/FirstLogin/NameSetWin/NickName " + nick);
            Run("tap Title/FirstLogin/NameSetWin/OK");
            Run("wait 1");
            // Untouched, the fields show 「月」「日」, and OK waits for a choice.
            Run("tap Title/FirstLogin/BirthSetWin/OK");
            Assert.Equal(("月", "日", ""), (Text("Title/FirstLogin/BirthSetWin/Month/Text"), Text("Title/FirstLogin/BirthSetWin/Day/Text"), Text("Title/FirstLogin/ConfirmWin/ConfirmBirth")));
            Run("type Title/FirstLogin/BirthSetWin/Month 4");
            Run("type Title/FirstLogin/BirthSetWin/Day 12");
            Run("tap Title/FirstLogin/BirthSetWin/OK");
            Run("wait 1");
            Run("tap Title/FirstLogin/ConfirmWin/OK");
            Run("wait 3");
        }

        // Job 4: names and birthday make a user on the server; its uid is saved.
        [Fact]
        public void Job4_FirstLoginCreatesAUserAndSavesItsUid()
        {
            NewInstallToTitle();
            var requests = new System.Collections.Generic.List<string>();
            server.Requested += r => { lock (requests) requests.Add(r); };
            FirstLogin("taro");
            lock (requests) Assert.Single(requests, r => r.EndsWith("loginAPI"));

            string uid = PlayerPrefs.GetString("uid");
            Assert.False(string.IsNullOrEmpty(uid));
            var p = server.Player(uid);
            Assert.Equal(("Taro", "Yamada", "taro", 4, 12), (p.FirstName, p.LastName, p.Nick, p.BirthMonth, p.BirthDay));
            Assert.Equal("taro", PlayerPrefs.GetString("nick"));
            Assert.Equal(3, SceneDataManager.Instance.PartyData.PartyInfo.Length);
            // The download's stock lists (FileMoveWatcher) are set up with the new user.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Card.bytes")));
        }

        // Job 4 (restart): a saved uid logs in at the Title and reaches Home with the server's data.
        [Fact]
        public void Job4_RestartWithSavedUidGoesThroughTitleToHome()
        {
            server.Player("100001").Nick = "hanako";
            server.Player("100001").Crystal = 42;
            SavedPlayerToHome("100001");

            Assert.Equal("Home", Scene);
            Assert.Equal("hanako", Text("Home/NickName"));
            Assert.Equal("42", Text("Home/Crystal"));
            Assert.Equal("100001", PlayerPrefs.GetString("uid"));
            // The start-up download's indicator cycles its own text, not the connecting indicator's.
            Assert.StartsWith("Connecting", Text("SceneDataManager/downloadWin/NowLoadingText"));

            // The Android back key opens the quit window: Cancel closes it, OK quits the app.
            Run("key Escape");
            Run("wait 1");
            Assert.True(Active("SceneDataManager/QuitWindow/quitWin"));
            Assert.False(Reachable("Home/MapButton"));   // the resident quit window covers the scene
            Run("tap SceneDataManager/QuitWindow/quitWin/Cancel");
            Run("wait 1");
            Assert.False(Active("SceneDataManager/QuitWindow"));
            Assert.True(Reachable("Home/MapButton"));
            Run("key Escape");
            Run("wait 1");
            Run("tap SceneDataManager/QuitWindow/quitWin/OK");
            Assert.True(EngineLoop.QuitRequested);
        }

        // Run 2: the server keeps its players in its folder, so on the next run (the server's and the app's) the saved uid
        // logs in, after the manifest as DLSplash loads it, and Home shows that player.
        [Fact]
        public void ReturningPlayerIsTheSamePlayerOnTheNextRun()
        {
            string folder = KeepServerState();
            NewInstallToTitle();
            FirstLogin("taro");
            string uid = PlayerPrefs.GetString("uid");

            Restart();
            RestartServer(folder);
            var requests = new System.Collections.Generic.List<string>();
            server.Requested += r => { lock (requests) requests.Add(r); };
            SavedPlayerToHome(uid);
            Assert.Equal("Home", Scene);
            Assert.Equal("taro", Text("Home/NickName"));
            lock (requests) Assert.StartsWith("POST test.game-api.example/", requests.Find(r => r.EndsWith("loginAPI")));
        }

        // Job 5: set an ID and password from Home, then take the account over on a new device.
        // (Run 3: a new data folder on the server's folder, one wrong password refused.)
        [Fact]
        public void Job5_TransferSetFromHomeThenTakenOverOnANewDevice()
        {
            string folder = KeepServerState();
            SavedPlayerToHome("100001");
            Run("tap Home/OptionButton");
            Run("tap Home/Option/OptionWin/BackUpButton");
            Run("type Home/Option/BackUp/IDinput abcdef");
            Run("type Home/Option/BackUp/Pswdinput secret1");
            Run("tap Home/Option/BackUp/OptOKButton");
            Run("wait 1");
            Assert.Equal(("abcdef", "secret1"), (server.Player("100001").TransferId, server.Player("100001").TransferPassword));
            Assert.True(Active("Home/Option/BackUpResult/SccessWin"));
            Assert.False(Reachable("Home/Option/BackUp/BackUpOKButton"));   // the result covers the transfer window
            Run("tap Home/Option/BackUpResult/SccessWin/OK");   // the result window's OK goes back to the options
            Assert.False(Active("Home/Option/BackUpResult") || Active("Home/Option/BackUp"));

            // A new device: fresh data folder, the same server folder.
            Restart();
            RestartServer(folder);
            Settings.DataFolder = Settings.DataFolder + "-device2";
            PlayerPrefs.Reload();
            NewInstallToTitle();
            Run("tap Title/KiyakuButton");   // the terms of use, beside the transfer button
            Run("wait 1");
            Assert.True(Active("Title/Kiyaku/win"));
            Assert.False(Reachable("Title/TransferButton") || Reachable("Title/TapToStartButton"));   // the terms cover the title's buttons
            Run("tap Title/Kiyaku/win/Close");
            Run("wait 1");
            Assert.False(Active("Title/Kiyaku/win"));
            Run("tap Title/TransferButton");
            Assert.False(Reachable("Title/KiyakuButton") || Reachable("Title/TapToStartButton"));   // so does the transfer window
            Run("tap Title/TransferWin/Close");
            Run("wait 1");
            Run("tap Title/TransferButton");
            Run("type Title/TransferWin/ID abcdef");
            Run("type Title/TransferWin/Pswd secret2");
            Run("tap Title/TransferWin/OK");
            Run("wait 3");
            Assert.True(Active("SceneDataManager/ErrorWindow"));
            Assert.Equal(("Title", ""), (Scene, PlayerPrefs.GetString("uid")));
            Run("tap SceneDataManager/ErrorWindow/button");
            Run("tap Title/TransferButton");
            Run("type Title/TransferWin/ID abcdef");
            Run("type Title/TransferWin/Pswd secret1");
            Run("tap Title/TransferWin/OK");
            Run("wait 10");

            Assert.Equal("Home", Scene);
            Assert.Equal("100001", PlayerPrefs.GetString("uid"));
            Assert.Equal(5, PlayerPrefs.GetInt("istutorial"));
        }

        // Job 6: rename, volume and replay settings are saved.
        [Fact]
        public void Job6_RenameVolumeAndReplayAreSaved()
        {
            SavedPlayerToHome("100001");
            Run("tap Home/OptionButton");
            Assert.False(HomeButtons());   // the options window and each of its own windows cover what is under them
            Run("tap Home/Option/OptionWin/NameButton");
            Assert.False(Reachable("Home/Option/OptionWin/Close"));
            Run("type Home/Option/Name/LastName Sato");
            Run("type Home/Option/Name/FirstName Hanako");
            Run("type Home/Option/Name/NickName hanako");
            Run("tap Home/Option/Name/OK");
            Assert.False(Reachable("Home/Option/Name/OK"));
            Run("tap Home/Option/NameConfirm/OK");
            Run("wait 1");
            Assert.Equal(("Hanako", "Sato", "hanako"), (server.Player("100001").FirstName, server.Player("100001").LastName, server.Player("100001").Nick));
            Assert.Equal(("Hanako", "Sato", "hanako"), (PlayerPrefs.GetString("first"), PlayerPrefs.GetString("last"), PlayerPrefs.GetString("nick")));
            // The confirm's Cancel closes it (back to the options) and puts the saved name back in the fields.
            Run("tap Home/Option/OptionWin/NameButton");
            Run("type Home/Option/Name/LastName Suzuki");
            Run("tap Home/Option/Name/OK");
            Run("tap Home/Option/NameConfirm/Cancel");
            Assert.Equal((false, "Sato"), (Active("Home/Option/NameConfirm"), Find("Home/Option/Name/LastName").GetComponent<InputField>().text));

            // The BGM slider (0.3 at first, 100 wide) dragged 5 to the left: 0.25.
            Run("tap Home/Option/OptionWin/VolumeButton");
            Assert.False(Reachable("Home/Option/OptionWin/Close"));
            Vector2 at = Camera.main.WorldToScreenPoint(Find("Home/Option/Volume/BGMVol").transform.position);
            Run("drag Home/Option/Volume/BGMVol " + (at.x - 5).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + at.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Run("tap Home/Option/Volume/OK");
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("bgm"), 3);

            int before = PlayerPrefs.GetInt("ispuzzlereplay", SceneDataManager.Instance.PlayerData.isPuzzleReplay);
            Run("tap Home/Option/OptionWin/ReplayButton");
            Assert.False(Reachable("Home/Option/OptionWin/Close"));
            Run("tap Home/Option/Replay/Switch");
            Run("tap Home/Option/Replay/OK");
            Assert.Equal(1 - before, PlayerPrefs.GetInt("ispuzzlereplay"));

            Run("tap Home/Option/OptionWin/InfoButton");
            Run("wait 1");
            Assert.True(Active("Home/infowin"));
            Assert.Equal("サーバーのお知らせ", Text("Home/infowin/ContentTransform/ElementObj(Clone)/Title"));
            // The notices are their own window, closed by their own Close (the present box stays shut).
            Assert.False(Active("Home/Present/winAnim"));
            Assert.False(HomeButtons());
            Run("tap Home/infowin/Close");
            Run("wait 1");
            Assert.False(Active("Home/infowin"));
            Assert.True(Reachable("Home/MapButton"));
        }

        // Job 7: the present box lists, claims one and claims all; hearts come back; an interrupted puzzle is offered.
        [Fact]
        public void Job7_PresentBoxClaimsOneThenAll()
        {
            SavedPlayerToHome("100001");
            var p = server.Player("100001");
            Run("tap Home/Present/PresentButton");
            Run("wait 2");
            // While the box is open its curtain covers the screen's buttons.
            foreach (string b in new[] { "GachaButton", "eventInfo", "MapButton", "OptionButton", "Present/PresentButton" }) Assert.False(Reachable("Home/" + b));
            int unclaimed = Unclaimed(p);   // the start's five and a card of each kind the player lacks
            Assert.Equal(5 + Server.Catalog.Cards.Length - 6, unclaimed);
            Assert.Equal(unclaimed, Find("Home/Present/winAnim/PresentWin/ContentTransform").transform.childCount - 1);

            // The first present in the list: 300 evi.
            Run("tap Home/Present/winAnim/PresentWin/ContentTransform/PresentElementObj(Clone)/Button");
            Run("tap Home/Present/winAnim/DetailReceiveButton");
            Run("wait 2");
            Assert.Equal(unclaimed - 1, Unclaimed(p));
            // The received window covers the box's rows, claim-all and Close until its OK.
            string[] box = { "PresentWin/ContentTransform/PresentElementObj(Clone)/Button", "ReceiveButton", "Close" };
            Assert.DoesNotContain(box, b => Reachable("Home/Present/winAnim/" + b));
            Run("tap Home/Present/ReceivedWindow/OK");
            Run("wait 1");
            Assert.All(box, b => Assert.True(Reachable("Home/Present/winAnim/" + b)));

            Run("tap Home/Present/winAnim/ReceiveButton");
            Run("wait 3");
            Assert.Equal(0, Unclaimed(p));
            Assert.Equal((70, 800, 13), (p.Crystal, p.Evi, p.Heart));
            Assert.Equal("70", Text("Home/Crystal"));

            // Reopened after the claim-all, the box takes a tap on a (claimed) message; its greyed receive buttons post nothing.
            Assert.True(PuzzleTests.Until(() => !Active("Home/Present/NoticeButton"), 30));   // the claim-all has finished
            Run("tap Home/Present/ReceivedWindow/OK");
            Run("wait 1");
            Assert.True(Reachable("Home/MapButton"));   // the box closed with it and took its curtain
            Run("tap Home/Present/PresentButton");
            Run("wait 2");
            Run("tap Home/Present/winAnim/PresentWin/ContentTransform/PresentElementObj(Clone)/Button");
            Assert.Equal("ログインボーナス", Text("Home/Present/winAnim/DetailWindow_Title"));
            var requests = new System.Collections.Generic.List<string>();
            server.Requested += r => { lock (requests) requests.Add(r); };
            Run("tap Home/Present/winAnim/DetailReceiveButton");
            Run("tap Home/Present/winAnim/ReceiveButton");
            Run("wait 2");
            lock (requests) Assert.Empty(requests);
        }

        static int Unclaimed(Server.PlayerState p) { return p.Presents.Count + p.Messages.FindAll(m => m.Claimed == 0).Count; }

        [Fact]
        public void Job7_HeartsRegenerateThroughCureHeartTimeAPI()
        {
            var p = server.Player("100001");
            p.Heart = 5;
            p.HeartCureTime = DateTime.Now.AddSeconds(-2 * Server.PlayerState.HeartCureSeconds - 10);
            SavedPlayerToHome("100001");
            Run("wait 6");
            Assert.Equal(7, p.Heart);
            Assert.Equal("7", Text("Home/Heart"));
            Assert.Equal(7, SceneDataManager.Instance.PlayerData.CurHeart);
        }

        [Fact]
        public void Job7_InterruptedPuzzleIsOfferedForResume()
        {
            SavedPlayerToHome("100001");
            Assert.False(Active("Home/restartWin/normalWin"));

            SaveInterruptedPuzzle();
            Restart();
            SavedPlayerToHome("100001");
            Assert.True(Active("Home/restartWin/normalWin"));
            Assert.False(HomeButtons());   // the resume window covers Home
            Assert.Equal(101, TorretroSaveDataSchema.instance.saveData.stageId);

            Run("tap Home/restartWin/normalWin/No");
            Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "test.csda")));

            // A saved stage whose .stg isn't served: the resume opens the load-fail window, whose button goes to the Title.
            SaveInterruptedPuzzle(999);
            Restart();
            SavedPlayerToHome("100001");
            Run("tap Home/restartWin/normalWin/Yes");
            Run("wait 2");
            Assert.True(Active("Home/restartWin/loadFailWin"));
            Assert.False(HomeButtons());
            Run("tap Home/restartWin/loadFailWin/OK");
            Run("wait 3");
            Assert.Equal("Title", Scene);
        }

        /// <summary>What the puzzle leaves behind when it is interrupted (a stage of map 1, 101 by default): test.csda with its checksum.</summary>
        static void SaveInterruptedPuzzle(int stage = 101)
        {
            var pieces = new TorretroSaveDataSchema._piece[81];
            for (int i = 0; i < 81; i++) pieces[i] = new TorretroSaveDataSchema._piece(1, 1, 0, default(GameScene.Manager.PieceManager.PieceState), new int[5], 0);
            var save = new TorretroSaveDataSchema._torretroSaveData(stage, 1, 12, 900, 3, 0, new TorretroSaveDataSchema._target[3], new int[4], pieces, new Vector3[2], new int[81]);
            typeof(TorretroSaveDataSchema).GetMethod("saveStageData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { save });
        }

        // Yes on the resume window starts the saved stage (its party's cards from the login's party list) and spends no heart.
        [Fact]
        public void Job7_ResumingAnInterruptedPuzzleSpendsNoHeart()
        {
            SavedPlayerToHome("100001");
            SaveInterruptedPuzzle();
            Restart();
            SavedPlayerToHome("100001");
            Run("tap Home/restartWin/normalWin/Yes");
            Assert.True(PuzzleTests.Until(() => GameScene.Manager.GameManager.GameStartFlag, 30), "the resumed stage never started");
            Assert.Equal(101, SceneDataManager.Instance.StageData.stageID);
            Assert.Equal((10, 10), (server.Player("100001").Heart, SceneDataManager.Instance.PlayerData.CurHeart));
        }

        /// <summary>The sub story's way in: the five opening dialogues (UtageDialogue), a tap a page, until ScenarioSelect.</summary>
        static void ThroughOpeningDialogues()
        {
            Run("wait 3");
            for (int tap = 0; tap < 40 && Scene == "UtageDialogue"; tap++) { Run("tap 640,360"); Run("wait 1"); }
            Run("wait 3");
        }

        // Job 7: Home's buttons lead to the world map (its areas fill two containers, a swipe pages) and back, and to the sub story and back.
        [Fact]
        public void Job7_HomeButtonsLeadToTheWorldMapAndBackAndToTheSubStoryAndBack()
        {
            SavedPlayerToHome("100001");
            Run("tap Home/MapButton");
            Run("wait 6");
            Assert.Equal("WorldMap", Scene);
            var containers = WorldMapManager.manager.Creator.ContainerObjs;
            Assert.Equal(2, containers.Count);
            Run("drag WorldMap/ContainerParent 100,360");
            Run("wait 3");
            Assert.Equal((0f, 1f), (containers[0].GetComponent<CanvasGroup>().alpha, containers[1].GetComponent<CanvasGroup>().alpha));

            Run("tap WorldMap/HomeButton");
            Run("wait 6");
            Assert.Equal("Home", Scene);
            Run("tap Home/StoryButton");
            ThroughOpeningDialogues();
            Assert.Equal("ScenarioSelect", Scene);
            Run("wait 3");
            // The running event's opening dialogue (the list's first visit) holds its curtain up until it is tapped through.
            for (int tap = 0; tap < 10 && UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>() != null; tap++) { Run("tap 640,360"); Run("wait 1"); }
            Run("tap SubStory/ScenarioWindow/BackButton");   // the opened character's scenarios, back to the carousel, whose back button leads Home
            Run("wait 2");
            Run("tap SubStory/CharacterView/BackButton");
            Run("wait 6");
            Assert.Equal("Home", Scene);
        }

        // Job 7: the event info button plays the event's slides; a banner tap goes where its type says (1 world map, 2 gacha, 3 story).
        [Fact]
        public void Job7_EventInfoSlidesAndBannersLeadWhereTheirDataSays()
        {
            SavedPlayerToHome("100001");
            Run("tap Home/eventInfo");
            Run("wait 1");
            Assert.True(Active("Home/eventSlides"));
            Assert.StartsWith("event_info_1", Find("Home/eventSlides/SlideImage").GetComponent<Image>().sprite.name);
            Assert.False(HomeButtons());   // the slides cover the screen's buttons, the gacha list all Home's but the shop's
            Run("tap 640,360");
            Assert.False(Active("Home/eventSlides"));

            Run("drag Home/eventBanner 100,360");   // a swipe left shows the next banner: gacha 1
            Run("wait 2");
            Run("tap Home/eventBanner");
            Run("wait 2");
            Assert.True(Active("Home/gachaWindow"));
            Assert.True(!HomeButtons() && Reachable("Home/Shop/heartButton"));
            Run("tap Home/gachaWindow/Close");
            Run("wait 1");   // the list covers the banner until its close ends
            Run("drag Home/eventBanner 100,360");   // then character 2's story
            Run("wait 2");
            Run("tap Home/eventBanner");
            ThroughOpeningDialogues();
            Assert.Equal(("ScenarioSelect", 2), (Scene, PlayerPrefs.GetInt("substoryCharacterID")));

            Restart();
            SavedPlayerToHome("100001");
            Run("tap Home/eventBanner");   // the first banner: map 2's event
            Run("wait 6");
            Assert.Equal(("WorldMap", 2), (Scene, SceneDataManager.Instance.StageData.MapId));
        }

        // Job 6: on a character's birthday (the server's date) Home opens that character's birthday window; a tap closes it.
        [Fact]
        public void Job6_BirthdayWindowOpensOnACharactersBirthdayAndClosesOnATap()
        {
            server.Today = new DateTime(2025, 8, 8);
            SavedPlayerToHome("100001");
            Assert.True(Active("Home/birthWin/win"));
            Assert.False(HomeButtons());   // the birthday window covers Home until its tap
            Assert.StartsWith("2_birth", Find("Home/birthWin/win/charaImg").GetComponent<Image>().sprite.name);
            Run("tap Home/birthWin/win/charaImg");
            Run("wait 1");
            Assert.Throws<ArgumentException>(() => Find("Home/birthWin"));
            Assert.True(Reachable("Home/MapButton"));
        }

        // Jobs 7 and 30: Home shows the home character's Live2D model in its home state and sends the analytics event.
        [Fact]
        public void Job7_HomeCharacterModelShownAndItsEventSent()
        {
            int analytics = UnityEngine.Analytics.Analytics.Recorded.Count;
            SavedPlayerToHome("100001");
            Assert.True(Live2dController.Instance.IsFinish);
            Assert.NotNull(Live2dController.Instance.Live2dModel);
            Assert.Equal("朝倉", Text("Home/Live2dModel/kanjiName"));
            var sent = UnityEngine.Analytics.Analytics.Recorded.Skip(analytics).Single(e => e.Key == "Home Character");
            Assert.Equal("hero1_n1", sent.Value["Character"]);
        }

        // Job 8: crystal exchanges one after another (the windows made once and shown again) until the crystals run short.
        [Fact]
        public void Job8_ExchangesInARowEndInTheShortageWindow()
        {
            SavedPlayerToHome("100001");
            var p = server.Player("100001");
            string[] shops = { "heart", "ebi", "heart", "ebi" };   // 20 crystals each, from 60
            for (int i = 0; i < shops.Length; i++)
            {
                Run("tap Home/Shop/" + shops[i] + "Button");
                Run("wait 2");
                Run("tap Home/Shop/" + (shops[i] == "heart" ? "Heart" : "Evidence") + "ShopWindow(Clone)/content/itemPrefab(Clone)");
                Run("wait 1");
                Run("tap Home/Shop/PurchaseCheckWindow(Clone)/decitionButton");
                Run("wait 2");
                if (i == 0) Assert.False(Reachable("Home/MapButton"));   // the purchase-complete window covers the screen
                if (i < 3) Run("tap Home/Shop/PurchaseCompleteWindow(Clone)/decitionButton");
            }
            Assert.Equal((0, 20, 1100), (p.Crystal, p.Heart, p.Evi));
            Assert.Equal("0", Text("Home/Crystal"));
            Assert.True(Active("Home/Shop/ShortageWindow(Clone)"));
            Assert.False(Reachable("Home/MapButton"));   // so does the shortage window
            // The shortage window's OK opens the crystal shop above it, and the shop's curtain covers the screen.
            Run("tap Home/Shop/ShortageWindow(Clone)/decitionButton");
            Run("wait 2");
            Assert.True(Reachable("Home/Shop/CristalShopWindow(Clone)/closeButton"));
            Assert.False(Reachable("Home/MapButton"));
        }

        // Each shop window closes by its close button (its Close state's CloseWindow event), none left open behind.
        // The shop's own curtain, not the present box's, is up while a window is open.
        [Fact]
        public void ShopWindowsCloseByTheirCloseButtons()
        {
            SavedPlayerToHome("100001");
            string[] buttons = { "heart", "ebi", "cristal" }, windows = { "Heart", "Evidence", "Cristal" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Run("tap Home/Shop/" + buttons[i] + "Button");
                Run("wait 2");
                Assert.True(Active("Home/Shop/curtain"));
                Assert.False(Active("Home/Present/winAnim/Curtain"));
                // The shop's curtain covers the screen's buttons until the window closes.
                foreach (string b in new[] { "GachaButton", "Present/PresentButton", "OptionButton", "MapButton" }) Assert.False(Reachable("Home/" + b));
                Run("tap Home/Shop/" + windows[i] + "ShopWindow(Clone)/closeButton");
                Run("wait 1");
                Assert.False(Active("Home/Shop/curtain"));
                Assert.True(Reachable("Home/MapButton"));
            }
            Assert.Empty(Find("Home/Shop").GetComponentsInChildren<utage.Window>());
        }

        // A direct start (--scene puzzle_debug) first gets what the Title leaves (file tables, kept-files lists), so the stage
        // plays with no exception.
        [Fact]
        public void DirectStartOfTheDebugPuzzleLogsNoException()
        {
            Assert.DoesNotContain(LogType.Exception, LogKinds(() =>
            {
                Boot(server.BaseUrl, "puzzle_debug", true);
                Assert.True(PuzzleTests.Until(() => GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing, 60));
                PuzzleTests.Drag(PuzzleTests.Swap(true));
            }));
        }

        // A prologue past the tutorial (a direct start: play reaches it only as a new player) plays its dialogues from the DialogueSet prefab, then Home.
        [Fact]
        public void PrologueOfAPlayerPastTheTutorialPlaysItsDialoguesThenHome()
        {
            PlayerPrefs.SetString("uid", "100001");
            PlayerPrefs.SetInt("istutorial", 5);
            Boot(server.BaseUrl, "Prologue", true);
            for (int i = 0; i < 20 && Scene == "Prologue"; i++) { Run("tap 640,360"); Run("wait 3"); }
            Assert.Equal("Home", Scene);
        }

        // Rules the jobs rest on.

        [Fact]
        public void FirstLoginRefusesAnEmptyNameAndAnNGWord()
        {
            NewInstallToTitle();
            Run("tap Title/TapToStartButton");
            Run("wait 1");
            Run("type Title/FirstLogin/NameSetWin/LastName Yamada");
            Run("type Title/FirstLogin/NameSetWin/FirstName Taro");
            Run("tap Title/FirstLogin/NameSetWin/OK");
            Run("wait 1");
            Assert.True(Active("Title/FirstLogin/NameSetWin"));
            Assert.False(Active("Title/FirstLogin/BirthSetWin"));

            Run("type Title/FirstLogin/NameSetWin/NickName myBadWord");
            Run("tap Title/FirstLogin/NameSetWin/OK");
            Run("wait 1");
            Assert.True(Active("Title/FirstLogin/NG_words"));
            Assert.False(Active("Title/FirstLogin/BirthSetWin"));
            Assert.Equal("", PlayerPrefs.GetString("uid"));
        }

        [Fact]
        public void TransferRulesRefuseShortCredentialsAndAWrongId()
        {
            SavedPlayerToHome("100001");
            Run("tap Home/OptionButton");
            Run("tap Home/Option/OptionWin/BackUpButton");
            Run("type Home/Option/BackUp/IDinput abcde");
            Run("type Home/Option/BackUp/Pswdinput secret1");
            Run("tap Home/Option/BackUp/OptOKButton");
            Run("wait 1");
            Assert.True(Active("Home/Option/BackUp/Warning"));
            Assert.Null(server.Player("100001").TransferId);

            Restart();
            Settings.DataFolder = Settings.DataFolder + "-device2";
            PlayerPrefs.Reload();
            NewInstallToTitle();
            Run("tap Title/TransferButton");
            Run("type Title/TransferWin/ID nosuchid");
            Run("type Title/TransferWin/Pswd secret1");
            Run("tap Title/TransferWin/OK");
            Run("wait 3");
            Assert.Equal("Title", Scene);
            Assert.Equal("", PlayerPrefs.GetString("uid"));
            Assert.True(Active("SceneDataManager/ErrorWindow"));
        }

        [Fact]
        public void MaintenanceStopsANewInstallAtDLSplashAndALoginAtAnErrorWindow()
        {
            server.Maintenance = true;
            Boot(server.BaseUrl, "Splash");
            Run("wait 10");
            Assert.Equal("DLSplash", Scene);

            Restart();
            SavedPlayerToHome("100001");
            Assert.Equal("Title", Scene);
            Assert.True(Active("SceneDataManager/ErrorWindow"));
            Assert.Contains("メンテナンス", Text("SceneDataManager/ErrorWindow/message"));
        }

        [Fact]
        public void ShopRulesShortageOpensShortageWindowAndUnpaidStorePurchaseCreditsNothing()
        {
            var p = server.Player("100001");
            p.Crystal = 2;
            SavedPlayerToHome("100001");
            Run("tap Home/Shop/heartButton");
            Run("wait 2");
            Run("tap Home/Shop/HeartShopWindow(Clone)/content/itemPrefab(Clone)");
            Run("wait 1");
            Run("tap Home/Shop/PurchaseCheckWindow(Clone)/decitionButton");
            Run("wait 2");
            Assert.NotNull(Find("Home/Shop/ShortageWindow(Clone)"));
            Assert.Equal((2, 10), (p.Crystal, p.Heart));

            Run("tap Home/Shop/ShortageWindow(Clone)/closeButton");
            Run("wait 1");
            Run("tap Home/Shop/cristalButton");
            Run("wait 2");
            Run("tap Home/Shop/CristalShopWindow(Clone)/content/itemPrefab(Clone)");
            Run("wait 2");
            Assert.Single(p.Transactions);
            Assert.Equal(2, p.Crystal);
            Assert.Equal("2", Text("Home/Crystal"));
        }

        // Job 33: the debug menu's gacha preview names each field left empty; with a character, a rarity and a voice ID, it takes the
        // character's puzzle voice and its card's cut-in, name and lines pictures from the cache.
        [Fact]
        public void TheDebugMenusGachaPreviewNamesEmptyFieldsThenShowsTheCardsVoiceAndPictures()
        {
            Boot(server.BaseUrl, "pre_puzzle_debug", true);
            Run("tap Menu/Gacha/Start");
            Assert.Equal("SubVoiceIDが入力されていません。\nキャラクターが選択されていません\nレア度が選択されていません\n", Text("Menu/Gacha/Error"));
            foreach (string field in new[] { "Character hero1", "Rarity n", "SubVoiceID 2" }) Run("type Menu/Gacha/" + field);
            Run("tap Menu/Gacha/Start");
            Run("wait 1");
            Assert.Equal("hero1_puzzle2", Find("Menu/Gacha/Voice").GetComponent<AudioSource>().clip.name);
            Assert.Equal(new[] { "hero1_n1_cutin", "hero1_n1_name", "hero1_n1_lines" }, new[] { "CutIn", "Name", "Lines" }.Select(i => Find("Menu/Gacha/" + i).GetComponent<Image>().sprite.name));
        }

        // Job 34: the debug menu's background preview asks for an ID; with one picked from backgroundTable's, it sets the ID's six
        // pictures, each file the file table doesn't list named on its picture.
        [Fact]
        public void TheDebugMenusBackgroundPreviewSetsThePicturesOfTheIDPicked()
        {
            Boot(server.BaseUrl, "pre_puzzle_debug", true);
            Run("wait 1");   // backgroundTable's IDs into the Dropdown
            Run("tap Menu/Background/Start");
            Assert.Equal("IDが選択されていません。\n", Text("Menu/Background/Error"));
            Run("type Menu/Background/ID 2");
            Run("tap Menu/Background/Start");
            Run("wait 1");
            Assert.Equal("home_bg_2_m", Find("Menu/Background/Morning").GetComponent<Image>().sprite.name);
            Assert.Equal("FileTableに存在しない : home_bg_2_e", Text("Menu/Background/Evening/Text"));
        }

        // Job 32: the debug menu's Home button clears both debug flags (as a debug puzzle leaves them) and loads Home.
        [Fact]
        public void TheDebugMenusHomeButtonLoadsHomeWithTheDebugFlagsOff()
        {
            Boot(server.BaseUrl, "pre_puzzle_debug", true);
            StageDataManager stage = SceneDataManager.Instance.StageData;
            stage.isDebug = stage.isLeaderSkillDebug = true;
            Run("tap Menu/Home");
            Assert.True(PuzzleTests.Until(() => Scene == "Home" && HomeSceneManager.isFinish, 60), "no Home");
            Assert.False(stage.isDebug || stage.isLeaderSkillDebug);
        }

        // Job 6: the volume window reopened after a cancel shows the saved SE volume, not the cancelled drag's.
        [Fact]
        public void Job6_TheVolumeWindowReopenedAfterACancelShowsTheSavedVolume()
        {
            SavedPlayerToHome("100001");
            PlayerDataManager player = SceneDataManager.Instance.PlayerData;
            float se = player.SEVolume;
            Run("tap Home/OptionButton");
            Run("tap Home/Option/OptionWin/VolumeButton");
            foreach (string slider in new[] { "BGMVol", "SEVol" })
            {
                Vector2 at = Camera.main.WorldToScreenPoint(Find("Home/Option/Volume/" + slider).transform.position);
                Run(FormattableString.Invariant($"drag Home/Option/Volume/{slider} {at.x - 5},{at.y}"));
            }
            Assert.NotEqual(se, player.SEVolume);
            Run("tap Home/Option/Volume/Cancel");
            Run("tap Home/Option/OptionWin/VolumeButton");
            Assert.Equal((se, se), (player.SEVolume, Find("Home/Option/Volume/SEVol").GetComponent<Slider>().value));
        }

        // Job 7: with only text notices, claiming one lowers the badge; claiming the rest closes the box (no received window to
        // close it) and frees Home's buttons.
        [Fact]
        public void Job7_PresentBoxWithOnlyTextNoticesClaimsOneThenAll()
        {
            SavedPlayerToHome("100001");
            var p = server.Player("100001");
            p.Presents.Clear();
            p.Messages.RemoveAll(m => m.Type != 0);
            p.Messages.Add(new Server.Present { Uuid = p.NextPresent++, Type = 0, Title = "メンテナンス", Desc = "お知らせです。", Time = DateTime.Now });
            Run("tap Home/Present/PresentButton");
            Run("wait 2");
            Assert.Equal("2", Text("Home/Present/NoticeButton/NoticeNumText"));
            Run("tap Home/Present/winAnim/PresentWin/ContentTransform/PresentElementObj(Clone)/Button");
            Run("tap Home/Present/winAnim/DetailReceiveButton");
            Run("wait 2");
            Assert.Equal("1", Text("Home/Present/NoticeButton/NoticeNumText"));

            Run("tap Home/Present/winAnim/ReceiveButton");
            Assert.True(PuzzleTests.Until(() => !Active("Home/Present/NoticeButton"), 30));   // the claim-all has finished
            Run("wait 1");
            Assert.Equal(0, Unclaimed(p));
            Assert.False(Active("Home/Present/winAnim"));
            Assert.True(Reachable("Home/MapButton"));
        }
    }
}
