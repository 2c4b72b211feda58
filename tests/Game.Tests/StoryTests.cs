using System;
using System.Collections.Generic;
using System.Linq;
using multi;
using SubStorySelectScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 28-31: sub story, dialogue scripts, Live2D, analytics; booted as the Player boots them.</summary>
    public class StoryTests : EngineTest, IDisposable
    {
        const string Uid = "100001";
        readonly Server.GameServer server = new Server.GameServer();
        readonly List<string> log = new List<string>();
        readonly List<string> shown = new List<string>();
        readonly Action<LogType, string> sink = Debug.Sink;
        readonly string resources = Settings.ResourcesFolder;

        static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return file; }

        public StoryTests()
        {
            // The game's Resources folder, found from this source file (the test runs from its build folder).
            Settings.ResourcesFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Here()), "../../Resources"));
            server.Start();
            Debug.Sink = (type, text) => { lock (log) log.Add(type + ": " + text); };
            PlayerPrefs.SetString("uid", Uid);
        }

        public void Dispose()
        {
            // The debug dialogue tool's static switches would outlive this test, as would the tool's folder.
            Dialogue.mDialogueHelper.isDebug = false;
            Dialogue.mDialogueHelper.isLocalResource = false;
            Settings.ResourcesFolder = resources;
            Debug.Sink = sink;
            server.Stop();
        }

        bool Logged(string part) { lock (log) return log.Any(l => l.Contains(part)); }

        static GameObject[] Children(string path) { return Program.Find(path).transform.Cast<Transform>().Select(t => t.gameObject).ToArray(); }

        /// <summary>The opening dialogues (the download step first, then a tap a line) and the sub story on the saved character's scenarios.</summary>
        void OpenScenarios(int characterId)
        {
            PlayerPrefs.SetInt("substoryCharacterID", characterId);
            FileMoveWatcher.SetStockProcess();   // as the title screen does before any dialogue (TitleManager)
            Program.Boot(server.BaseUrl, "UtageDialogue");
            for (int tap = 0; tap < 40 && SceneManager.GetActiveScene().name == "UtageDialogue"; tap++) { Program.Run("tap 640,360"); Program.Run("wait 1"); }
            Program.Run("wait 3");
            Assert.Equal("ScenarioSelect", SceneManager.GetActiveScene().name);
            Login();
        }

        /// <summary>What the title screen's login leaves behind: its download, and the player's data from loginAPI.</summary>
        static void Login()
        {
            TitleDownload();
            Program.Run("wait 4");
            var form = new WWWForm();
            form.AddField("uid", Uid);
            SceneDataManager.Instance.StartCoroutine(NetworkManager.Post(data => SceneDataManager.Instance.PlayerData.Init(data["player"]), form, "loginAPI"));
            Program.Run("frames 3");
        }

        /// <summary>Taps the scenario banner, then an episode button (the Player's tap, which a locked episode's button ignores); gives the episode.</summary>
        StoryInfo OpenEpisode(int index)
        {
            // ScenarioButton's tap guard is static and freed by a 500 ms wall-clock timer: an earlier test's tap may still hold it.
            System.Threading.Thread.Sleep(600);
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/mContentsParent/prefab(Clone)");
            Program.Run("wait 2");
            GameObject episode = Children("SubStory/StoryWindow/StoryPanel/mContentsParent")[index];
            UnityEngine.EventSystems.PointerDriver.Tap(episode);
            Program.Run("frames 2");
            return episode.GetComponent<StoryButton>().mStoryInfo;
        }

        [Fact]
        public void Job28_SubStory_CharacterScenarioEpisodeRead()
        {
            OpenScenarios(2);
            Assert.True(Logged("target id = 2"));
            var banner = Children("SubStory/ScenarioWindow/ScenarioPanel/mContentsParent").Single().GetComponent<ScenarioButton>();
            Assert.Equal(21, banner.MScenarioInfo.Id);

            StoryInfo episode = OpenEpisode(0);
            Assert.Equal(3, Children("SubStory/StoryWindow/StoryPanel/mContentsParent").Length);
            Assert.Equal(episode.Cost.ToString(), Program.Find("SubStory/MiniStoryWindow/text_costValue").GetComponent<Text>().text);
            Assert.Equal("日向の日常", Program.Find("SubStory/StoryWindow/mScenarioTitleText").GetComponent<Text>().text);
            // The mini window shows the episode's title over its own filter; the intro shows its background and name.
            Assert.Equal("story_title01", Sprite("SubStory/MiniStoryWindow/image_storyTitle"));
            Assert.True(Program.Find("SubStory/MiniStoryWindow/filter").GetComponent<RawImage>().enabled);

            Program.Run("tap SubStory/MiniStoryWindow/button_OK");
            Program.Run("wait 1");
            Assert.Equal(("story_" + episode.Id, "cover_title_story01"), (Sprite("SubStory/UtageStarter/background"), Sprite("SubStory/UtageStarter/storyName")));
            Program.Run("wait 3");
            Assert.Contains(episode.Id, server.Player(Uid).StoriesBought);
            Assert.Equal(500 - episode.Cost, server.Player(Uid).Evi);
            Assert.Equal("story_" + episode.Id, SceneDataManager.Instance.NovelData.StartFile);
            Assert.Equal("Novel", SceneManager.GetActiveScene().name);

            // In the novel: the menu's home button asks first (no stays); the pages turn a tap each, and the last one reports the
            // episode read and offers the next; back goes to this character's scenarios.
            Program.Run("tap Novel/MainGame/HomeButton");
            Assert.Equal("isOpen", Program.Find("Novel/BackHome").GetComponent<Animator>().lastTrigger);
            Program.Run("tap Novel/BackHome/No");
            // The menu's config view shows the reader's settings and saves them on back.
            Program.Run("tap Novel/MainGame/ConfigButton");
            Assert.True(Program.Find("Novel/Config").activeSelf);
            Assert.False(Program.Find("Novel/MainGame").activeSelf);
            Assert.Equal(0.5f, Program.Find("Novel/Config/sliderMessageSpeed").GetComponent<Slider>().value);
            Program.Run("tap Novel/Config/Back");
            Assert.True(Program.Find("Novel/MainGame").activeSelf);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("UTAGEmessageSpeed"));
            var page = UnityEngine.Object.FindObjectOfType<Utage.AdvPage>();
            var pages = new List<string>();
            for (int tap = 0; tap < 5 && !page.IsEnd; tap++)
            {
                pages.Add(page.TextData);
                Program.Run("tap Novel/TouchArea");
                Program.Run("wait 1");
            }
            Assert.Equal(new[] { "日向の日常 第1話 1/3", "日向の日常 第1話 2/3", "日向の日常 第1話 3/3" }, pages);
            Program.Run("wait 2");
            Assert.Contains(episode.Id, server.Player(Uid).StoriesRead);
            // The server asks for a review at the player's first finished episode: its window comes first, and its no opens read-next.
            Assert.Equal("isOpen", Program.Find("Novel/Review").GetComponent<Animator>().lastTrigger);
            Assert.Null(Program.Find("Novel/ReadNext").GetComponent<Animator>().lastTrigger);
            Program.Run("tap Novel/Review/No");
            Assert.Equal("isOpen", Program.Find("Novel/ReadNext").GetComponent<Animator>().lastTrigger);
            Program.Run("tap Novel/ReadNext/BackSelect");
            Program.Run("wait 4");
            Assert.Equal("ScenarioSelect", SceneManager.GetActiveScene().name);
            Assert.Equal(21, Children("SubStory/ScenarioWindow/ScenarioPanel/mContentsParent").Single().GetComponent<ScenarioButton>().MScenarioInfo.Id);
        }

        /// <summary>After an episode, read-next goes on to the next one: still unread, it shows its cost first (window 12), then is paid and read.</summary>
        [Fact]
        public void ReadNext_PaysForTheNextEpisodeAndReadsIt()
        {
            OpenScenarios(2);
            // Asked for a review before (Job28 has it): read-next comes straight after the episode, not the review window.
            server.Player(Uid).ReviewAsked = true;
            StoryInfo episode = OpenEpisode(0);
            Program.Run("tap SubStory/MiniStoryWindow/button_OK");
            Program.Run("wait 4");
            for (int tap = 0; tap < 3; tap++) { Program.Run("tap Novel/TouchArea"); Program.Run("wait 1"); }
            Program.Run("wait 2");
            Program.Run("tap Novel/ReadNext/Continue");
            Assert.Equal("10", Program.Find("Novel/ReadByEvi/text_costValue").GetComponent<Text>().text);
            // Back returns to read-next and pays nothing.
            Program.Run("tap Novel/ReadByEvi/Back");
            Program.Run("wait 1");
            Assert.Equal(("isClose", "isOpen"), (Program.Find("Novel/ReadByEvi").GetComponent<Animator>().lastTrigger, Program.Find("Novel/ReadNext").GetComponent<Animator>().lastTrigger));
            Assert.Equal(500, server.Player(Uid).Evi);
            Program.Run("tap Novel/ReadNext/Continue");
            Program.Run("tap Novel/ReadByEvi/Read");
            Program.Run("wait 4");
            Assert.Contains(episode.Id + 1, server.Player(Uid).StoriesBought);
            Assert.Equal(490, server.Player(Uid).Evi);
            Assert.Equal("日向の日常 第2話 1/3", UnityEngine.Object.FindObjectOfType<Utage.AdvPage>().TextData);
        }

        /// <summary>The novel's menu slides out; auto turns a page with no tap (its image on); the backlog shows the pages read,
        /// and its back returns to a page that takes taps.</summary>
        [Fact]
        public void NovelMenu_AutoTurnsAPage_BacklogAndBack()
        {
            OpenScenarios(2);
            OpenEpisode(0);
            Program.Run("tap SubStory/MiniStoryWindow/button_OK");
            Program.Run("wait 4");
            var page = UnityEngine.Object.FindObjectOfType<Utage.AdvPage>();
            Program.Run("tap Novel/MainGame/mSankaku");
            Program.Run("tap Novel/MainGame/mNew_Menu/AutoToggle");
            Program.Run("wait 2");
            Assert.Equal(0f, Program.Find("Novel/MainGame/mNew_Menu").GetComponent<RectTransform>().anchoredPosition.x);
            Assert.Equal("auto_on", Sprite("Novel/MainGame/mNew_Menu/AutoToggle"));
            Assert.Equal("日向の日常 第1話 2/3", page.TextData);
            Program.Run("tap Novel/MainGame/mNew_Menu/AutoToggle");
            Program.Run("tap Novel/MainGame/mNew_Menu/BackLogButton");
            Assert.Equal("日向の日常 第1話 1/3\n日向の日常 第1話 2/3", Program.Find("Novel/Backlog").GetComponent<Text>().text);
            Program.Run("tap Novel/Backlog/Back");
            // The config covers the page; its transparency slider shows in the preview at once (alpha 1 - value).
            Program.Run("tap Novel/MainGame/ConfigButton");
            Program.Run("tap Novel/TouchArea");
            Assert.Equal("日向の日常 第1話 2/3", page.TextData);
            Program.Find("Novel/Config/sliderMessageWindowTransparency").GetComponent<Slider>().value = 0.25f;
            Assert.Equal(0.75f, Program.Find("Novel/Config/mPreviewWindow").GetComponent<Image>().color.a);
            Program.Run("tap Novel/Config/Back");
            Program.Run("tap Novel/TouchArea");
            Assert.Equal("日向の日常 第1話 3/3", page.TextData);
        }

        /// <summary>Plays a dialogue scene to its end: one screen tap a line, until the DialogueSet is gone.</summary>
        int PlayDialogue(string scene)
        {
            FileMoveWatcher.SetStockProcess();   // as the title screen does before any dialogue (TitleManager)
            Program.Boot(server.BaseUrl, scene);
            Program.Run("wait 2");
            int taps = 0;
            Dialogue.mDialogueManager manager;
            while ((manager = UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>()) != null && taps < 40)
            {
                foreach (Text t in manager.GetComponentsInChildren<Text>()) if (!string.IsNullOrEmpty(t.text) && !shown.Contains(t.text)) shown.Add(t.text);
                Program.Run("tap 640,360");
                Program.Run("wait 1");
                taps++;
            }
            return taps;
        }

        [Fact]
        public void Job29_DialogueScript_PlayedToItsEndByTaps()
        {
            int taps = PlayDialogue("DialogueDebug");
            Assert.InRange(taps, 3, 39);
            // Each tap showed the next rows: balloon (name placeholder filled), info row, the cut-in's line.
            Assert.Equal(new[] { "アオイ", "おはよう、玲（名前）さん。", "放課後の教室", "……！" }, shown);
            Assert.True(Logged("mDialogueManager: ダイアログを開始します: dialogue_sample"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>());
        }

        static string Trigger(string path) { return Program.Find(path).GetComponent<Animator>().lastTrigger; }

        static string Sprite(string path) { return Program.Find(path).GetComponent<Image>().sprite.name; }

        /// <summary>Back from the saved character's scenarios to the carousel, a second character picked by hand: its profile, then its
        /// gallery, whose read still is put in front and saved as a screenshot; each window closed again.</summary>
        [Fact]
        public void Job28_SecondCharacterByHand_ProfileGalleryAndStillScreenshot()
        {
            OpenScenarios(1);
            server.Player(Uid).StoriesRead.UnionWith(new[] { 211, 212, 213 });   // hero2's first scenario read: its still (episode 3) is open
            Program.Run("tap SubStory/ScenarioWindow/BackButton");
            Program.Run("wait 2");
            Assert.Equal("isClose", Trigger("SubStory/ScenarioWindow"));
            // hero1 went back to the end of the carousel: the first button is hero2's.
            Program.Run("tap SubStory/CharacterView/mViewPort/mParent/characterButton(Clone)");
            Program.Run("wait 3");
            Assert.Equal(2, SelectedObjectManager.Instance.MCharacter.GetComponent<Character>().Id);
            Assert.Equal(21, Children("SubStory/ScenarioWindow/ScenarioPanel/mContentsParent").Single().GetComponent<ScenarioButton>().MScenarioInfo.Id);

            Program.Run("tap SubStory/MSelectedCharaParent/characterButton(Clone)");
            Program.Run("wait 1");
            Assert.Equal("isOpen", Trigger("SubStory/ProfileWindow"));
            Assert.Equal("hero2_chara_profiles", Sprite("SubStory/ProfileWindow/profileImage"));
            Program.Run("tap SubStory/ProfileWindow/BackButton");
            Assert.Equal("isClose", Trigger("SubStory/ProfileWindow"));
            Assert.Equal("isVisualize", Trigger("SubStory/ScenarioWindow"));

            System.Threading.Thread.Sleep(600);   // ScenarioButton's wall-clock tap guard (see OpenEpisode)
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/mContentsParent/prefab(Clone)");
            Program.Run("wait 2");
            // All read: the bulk-buy button's image is off, the gallery's new badge on (a read episode has a still).
            Assert.False(Program.Find("SubStory/StoryWindow/BulkBuyButton").GetComponent<Image>().enabled);
            Assert.True(Program.Find("SubStory/StoryWindow/StoryPanel/StillGalleryButton/mStillGalleryButtonIsNewImage").GetComponent<Image>().enabled);
            Program.Run("tap SubStory/StoryWindow/StoryPanel/StillGalleryButton");
            Program.Run("wait 1");
            Assert.Equal("isOpen", Trigger("SubStory/GalleryWindow"));
            Assert.Equal("still_213", Sprite("SubStory/GalleryWindow/BoxOfPrefab/still(Clone)"));   // one episode of three has a still
            Program.Run("tap SubStory/GalleryWindow/BoxOfPrefab/still(Clone)");
            Assert.Equal("isOpen", Trigger("SubStory/FrontImageWindow"));
            Assert.Equal("still_213", Sprite("SubStory/FrontImageWindow/mFrontImage"));
            // A tap on the still slides its menu up, a second one down again.
            var menu = Program.Find("SubStory/FrontImageWindow/mMenuAnimation").GetComponent<Animator>();
            Program.Run("tap SubStory/FrontImageWindow/mFrontImage");
            Program.Run("wait 1");
            Assert.Equal("G_Menu_Up", menu.state);
            Program.Run("tap SubStory/FrontImageWindow/mFrontImage");
            Program.Run("wait 1");
            Assert.Equal("G_Menu_Down", menu.state);

            // Save: the buttons hide for the capture, the album plugin gets the file, and the buttons come back.
            Program.Run("tap SubStory/FrontImageWindow/saveButton");
            Assert.False(Program.Find("SubStory/FrontImageWindow/exitButton").activeSelf);
            Program.Run("wait 3");
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png")));
            Assert.True(Logged("SaveSceenshot.setImage(" + Application.persistentDataPath + "/screenshot.png)"));
            Assert.True(Program.Find("SubStory/FrontImageWindow/exitButton").activeSelf);
            Program.Run("tap SubStory/FrontImageWindow/exitButton");
            Assert.Equal("isClose", Trigger("SubStory/FrontImageWindow"));
            Program.Run("tap SubStory/GalleryWindow/BackButton");
            Program.Run("frames 1");
            Assert.Equal("isClose", Trigger("SubStory/GalleryWindow"));
            Assert.Empty(Children("SubStory/GalleryWindow/BoxOfPrefab"));
            Assert.True(Program.Find("SubStory/StoryWindow/StoryPanel/StillGalleryButton").GetComponent<Button>().interactable);   // the gallery's close turns it back on
            Program.Run("tap SubStory/StoryWindow/BackButton");
            Assert.Equal(("isClose", "isVisualize"), (Trigger("SubStory/StoryWindow"), Trigger("SubStory/ScenarioWindow")));
            Assert.False(Logged("Exception"));
        }

        /// <summary>Job 29 as a player meets it: from Home (a saved player), the story button plays the opening story dialogues first; the first,
        /// downloaded at start-up, holds a row of every kind, and each controller shows or plays its own, seen frame by frame in the
        /// Player's scene dump and on the dialogue's images.</summary>
        [Fact]
        public void Job29_OpeningDialogue_EveryRowKindRunsItsController()
        {
            PlayerPrefs.SetInt("istutorial", 5);
            PlayerPrefs.Save();
            Program.Boot(server.BaseUrl, "Splash");
            Program.Run("wait 3");
            Program.Run("tap Movie/Start");
            Program.Run("wait 20");
            Program.Run("tap Title/TapToStartButton");
            // The download (one file a frame or more) then Home, until homeAPI has answered.
            if (PuzzleTests.Until(() => SceneManager.GetActiveScene().name == "Home" && HomeSceneManager.isFinish, 60)) Program.Run("wait 3");
            Program.Run("tap Home/StoryButton");
            var seen = new HashSet<string>();
            for (int tap = 0; tap < 15 && !Logged("ダイアログを開始します: utage_dialogue2"); tap++)
            {
                for (int frame = 0; frame < 30; frame++)
                {
                    Program.Run("frames 1");
                    var set = UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>();
                    if (set == null) continue;
                    seen.UnionWith(Program.Describe().Split('\n').Select(l => l.Trim()));
                    seen.UnionWith(set.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name));
                }
                Program.Run("tap 640,360");
            }
            Assert.True(Logged("ダイアログを開始します: utage_dialogue1"));
            Assert.True(Logged("DialogueFinished"));
            // Background, character and cut-in images; BGM, voice and SE clips; balloon, info and both poem lines.
            Assert.Subset(seen, new HashSet<string> { "bg_classroom", "aoi_normal", "cutin_aoi_main" });
            Assert.Contains(seen, l => l.EndsWith("[AudioSource] plays bgm_daily"));
            Assert.Contains(seen, l => l.EndsWith("plays voice_aoi_01"));
            Assert.Contains(seen, l => l.EndsWith("plays se_door"));
            Assert.Subset(seen, new HashSet<string> { "name [Text] \"アオイ\"", "Info1 [Text] \"放課後の教室\"", "PoemObj(Clone) [Text,CanvasGroup] \"はじまりの日。\"",
                "PoemObj(Clone) [Text,CanvasGroup] \"桜の下で。\"" });
            Assert.False(Logged("Exception"));
        }

        [Fact]
        public void DialogueNamingAMissingCharacterImage_IsLoggedAndStillEnds()
        {
            int taps = PlayDialogue("DialogueMissingChara");
            Assert.True(Logged("FileTablePathにnobody_smile存在しない"));
            Assert.True(Logged("DialogueFinished"));
            Assert.True(taps < 40);
        }

        [Fact]
        public void EpisodesOpenInOrder_ALockedOnesButtonIgnoresTaps()
        {
            OpenScenarios(1);
            OpenEpisode(2);
            Assert.False(Children("SubStory/StoryWindow/StoryPanel/mContentsParent")[2].GetComponent<Button>().interactable);
            Assert.Null(SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>());   // no episode selected
            Assert.NotEqual("isOpen", Program.Find("SubStory/MiniStoryWindow").GetComponent<Animator>().lastTrigger);
            // The closed mini window's OK takes no tap (with no episode selected, MiniStoryButton.OnTap would throw).
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(Program.Find("SubStory/MiniStoryWindow/button_OK")));
        }

        [Fact]
        public void LockedEpisode_EviShortHeldLocally_OpensTheShortageWindowAndSendsNothing()
        {
            OpenScenarios(1);
            server.Player(Uid).StoriesRead.Add(111);   // episode 1 read before: episode 2 (10 evi) is the next open one
            SceneDataManager.Instance.PlayerData.CurEvi = 5;
            StoryInfo episode = OpenEpisode(1);
            Assert.True(episode.Cost > 5);
            Program.Run("tap SubStory/MiniStoryWindow/button_OK");
            Program.Run("wait 1");
            Assert.True(Logged("エビの不足"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ShortageWindow>());
            Assert.Empty(server.Player(Uid).StoriesBought);
            // The mini window's filter covers the shop's buttons; the shortage window's OK opens the evi shop above, over the shop's
            // curtain, which covers the mini window until the shop closes.
            Assert.False(Reachable("SubStory/ShopButtons/heartButton"));
            Program.Run("tap SubStory/Shop/ShortageWindow(Clone)/decitionButton");
            Program.Run("wait 1");
            Assert.True(Reachable("SubStory/Shop/EvidenceShopWindow(Clone)/closeButton"));
            Assert.False(Reachable("SubStory/MiniStoryWindow/button_cancel"));
            Program.Run("tap SubStory/Shop/EvidenceShopWindow(Clone)/closeButton");
            Program.Run("wait 1");
            Assert.True(Reachable("SubStory/MiniStoryWindow/button_cancel"));
            // The screen's own shop: the heart button opens its window over the curtain, which covers the story window's back button.
            Program.Run("tap SubStory/MiniStoryWindow/button_cancel");
            Program.Run("wait 1");
            Program.Run("tap SubStory/ShopButtons/heartButton");
            Program.Run("wait 1");
            Assert.True(Program.Find("SubStory/Shop/curtain").activeSelf);
            Assert.False(Reachable("SubStory/StoryWindow/BackButton"));
            Program.Run("tap SubStory/Shop/HeartShopWindow(Clone)/closeButton");
            Program.Run("wait 1");
            Assert.True(Reachable("SubStory/StoryWindow/BackButton"));
        }

        [Fact]
        public void LockedEpisode_ServerRefusesWhenEviShort()
        {
            OpenScenarios(1);
            server.Player(Uid).StoriesRead.Add(111);
            server.Player(Uid).Evi = 5;
            OpenEpisode(1);
            Program.Run("tap SubStory/MiniStoryWindow/button_OK");
            Program.Run("wait 2");
            Assert.True(Logged("storyStartReadingAPI"));
            Assert.Empty(server.Player(Uid).StoriesBought);
            Assert.Equal(5, server.Player(Uid).Evi);
            Assert.Equal("ScenarioSelect", SceneManager.GetActiveScene().name);
        }

        /// <summary>The first character's two main scenarios, oldest first, then newest first by the sort window; the event tab lists its event scenario.</summary>
        [Fact]
        public void Scenarios_SortWindowReordersThem_EventTabListsTheEventScenario()
        {
            OpenScenarios(1);
            Func<int[]> shown = () => Children("SubStory/ScenarioWindow/ScenarioPanel/mContentsParent").Select(g => g.GetComponent<ScenarioButton>().MScenarioInfo.Id).ToArray();
            Assert.Equal(new[] { 11, 14 }, shown());
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/SortWindowButton");
            Program.Run("tap SubStory/ScenarioSortWindow/mSortByTimeButton");
            Program.Run("frames 1");
            Assert.Equal(new[] { 14, 11 }, shown());
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/EventButton");
            Program.Run("frames 1");
            Assert.Equal(new[] { 13 }, shown());
        }

        [Fact]
        public void BulkBuy_PaysEveryUnboughtEpisodeOfTheScenario()
        {
            OpenScenarios(1);
            OpenEpisode(0);
            Program.Run("tap SubStory/MiniStoryWindow/button_cancel");
            // The confirm starts closed: its OK takes no tap before bulk buy is opened.
            Program.Run("tap SubStory/BulkBuyConfirmWindow/win/OKButton");
            Program.Run("wait 1");
            Assert.Equal(500, server.Player(Uid).Evi);
            Program.Run("tap SubStory/StoryWindow/BulkBuyButton");
            Assert.True(Program.Find("SubStory/BulkBuyWindow/curtain").GetComponent<RawImage>().enabled);
            Assert.Equal("朝倉の日常\n〜全話〜", Program.Find("SubStory/BulkBuyWindow/scenarioTitle").GetComponent<Text>().text);
            // Its curtain covers the story window's buttons until its back button closes it.
            var storyBack = Program.Find("SubStory/StoryWindow/BackButton");
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(storyBack));
            Program.Run("tap SubStory/BulkBuyWindow/BackButton");
            Program.Run("wait 1");
            Assert.Equal("isClose", Trigger("SubStory/BulkBuyWindow"));
            Assert.True(UnityEngine.EventSystems.PointerDriver.Reachable(storyBack));
            Program.Run("tap SubStory/StoryWindow/BulkBuyButton");
            Program.Run("tap SubStory/BulkBuyWindow/OKButton");
            Program.Run("tap SubStory/BulkBuyConfirmWindow/win/BackButton");
            Program.Run("wait 1");
            Assert.False(Program.Find("SubStory/BulkBuyConfirmWindow/win").activeSelf);
            Program.Run("tap SubStory/BulkBuyWindow/OKButton");
            Assert.Equal("エビを <color=#E8107BFF>20</color> コ消費します\nよろしいですか？", Program.Find("SubStory/BulkBuyConfirmWindow/win/eviText").GetComponent<Text>().text);
            Program.Run("tap SubStory/BulkBuyConfirmWindow/win/OKButton");
            Program.Run("wait 2");
            Assert.True(Program.Find("SubStory/BulkBuyFinishWindow/win").activeSelf);
            Assert.Equal(new[] { 111, 112, 113 }, server.Player(Uid).StoriesBought.OrderBy(x => x));
            Assert.Equal(480, server.Player(Uid).Evi);
            Assert.Equal(480, SceneDataManager.Instance.PlayerData.CurEvi);
            Assert.Equal("480", Program.Find("SubStory/ShopButtons/Numbers/evi_num_text").GetComponent<Text>().text);   // the counters follow
        }

        /// <summary>The mini window's anyway button on an unread episode starts reading it (storyStartReadingAPI) and opens the finish
        /// window, not bulk buy's confirm; the finish window's OK reloads the list (storyAPI) and closes the windows.</summary>
        [Fact]
        public void AnywayButton_OpensTheFinishWindow_ItsOKReloadsTheList()
        {
            OpenScenarios(1);
            StoryInfo episode = OpenEpisode(0);
            Program.Run("tap SubStory/MiniStoryWindow/anywayButton");
            Program.Run("wait 2");
            Assert.Contains(episode.Id, server.Player(Uid).StoriesBought);
            Assert.True(Program.Find("SubStory/FinishWindow/win").activeSelf);
            Assert.False(Program.Find("SubStory/BulkBuyConfirmWindow/win").activeSelf);
            Program.Run("tap SubStory/FinishWindow/win/OKButton");
            Program.Run("wait 2");
            lock (log) Assert.Equal(2, log.Count(l => l.Contains("game/storyAPI</color>")));
            Assert.False(Program.Find("SubStory/FinishWindow/win").activeSelf);
            Assert.Equal("isClose", Trigger("SubStory/MiniStoryWindow"));
            Assert.Equal(3, Children("SubStory/StoryWindow/StoryPanel/mContentsParent").Length);
            Assert.False(Logged("Exception"));
        }

        /// <summary>The running event's opening dialogue plays over the character list's curtain on the first visit only (characterAPI's
        /// event_group_character_in), and taps play it through; back at Home and in again, it doesn't play.</summary>
        [Fact]
        public void CharacterList_EventDialoguePlaysOnTheFirstVisitOnly()
        {
            PlayerPrefs.SetInt("istutorial", 5);
            OpenScenarios(1);
            var curtain = Program.Find("SubStory/EventDialogue/curtain").GetComponent<Image>();
            Assert.True(Logged("ダイアログを開始します: event_1_in"));
            Assert.True(curtain.enabled);
            // The scenario window opened under it takes no tap until the dialogue ends.
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/BondsButton");
            Assert.False(Logged("WindowCtrl.OnTapBonds()"));
            for (int tap = 0; tap < 10 && UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>() != null; tap++) { Program.Run("tap 640,360"); Program.Run("wait 1"); }
            Assert.Null(UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>());
            Assert.False(curtain.enabled);
            Program.Run("tap SubStory/ScenarioWindow/ScenarioPanel/BondsButton");
            Assert.True(Logged("WindowCtrl.OnTapBonds()"));
            Program.Run("tap SubStory/ScenarioWindow/BackButton");
            Program.Run("wait 2");
            Program.Run("tap SubStory/CharacterView/BackButton");
            Program.Run("wait 5");
            Program.Run("tap Home/StoryButton");
            Program.Run("wait 6");
            Assert.Equal("ScenarioSelect", SceneManager.GetActiveScene().name);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>());
            lock (log) Assert.Equal(2, log.Count(l => l.Contains("game/characterAPI</color>")));
            lock (log) Assert.Single(log, l => l.Contains("ダイアログを開始します: event_1_in"));
        }

        /// <summary>Stage 101 started from map 1 by a player past the tutorial, after what the title's login leaves.</summary>
        void StartStage101()
        {
            PlayerPrefs.SetInt("istutorial", 5);
            Program.Boot(server.BaseUrl, "WorldMap");
            TitleDownload();
            Until(() => multi.DLManager.isDLFinish, 300);
            Program.Run("tap WorldMap/ContainerParent/WorldMapButtonContainer(Clone)/WorldMapButton_1");
            Program.Run("wait 3");
            Program.Run("tap Map/ScrollView/ScrollDisplay/MapButtonParent/stageButton(Clone)");
            Program.Run("wait 1");
            Program.Run("tap Map/MapWindowParent/StageWindowParent/StageWindow/PuzzleButton");
            Program.Run("wait 3");
            Assert.True(Until(() => GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing, 60), "the stage never became playable");
        }

        /// <summary>The leader's card shown in the puzzle (GameManager: SetLive2d), and a motion with its voice.</summary>
        [Fact]
        public void Job30_Live2dCard_ShownAndItsMotionChanged()
        {
            StartStage101();
            var live2d = Live2dController.Instance;
            Assert.True(live2d.IsFinish);
            Assert.NotNull(live2d.Live2dModel);
            live2d.MotionChange("result");
            Program.Run("frames 2");
            Assert.Equal("hero1_result", live2d.GetComponent<AudioSource>().clip.name);
        }

        static bool Until(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++) Program.Run("frames 1");
            return done();
        }

        [Fact]
        public void Job31_StageStartAndClear_AnalyticsRecorded_AdjustOnlyForMilestoneStages()
        {
            int analytics = UnityEngine.Analytics.Analytics.Recorded.Count, adjust = com.adjust.sdk.Adjust.Tracked.Count;
            StartStage101();
            var game = GameScene.Manager.GameManager.action;
            for (int i = 0; i < 20 && !game.ClearFlag; i++) PuzzleTests.Drag(PuzzleTests.Swap(true));
            Assert.True(Until(() => server.Player(Uid).Progress(101).Clear == 1, 120), "no puzzleResultAPI");
            Program.Run("wait 2");

            var events = UnityEngine.Analytics.Analytics.Recorded.Skip(analytics).ToList();
            Assert.Equal(new[] { "Leader Character", "Puzzle Load", "Puzzle Clear", "Stage101 Clear" }, events.Select(e => e.Key));
            var clear = events.Single(e => e.Key == "Stage101 Clear").Value;
            Assert.Equal(game.PuzzleScore, clear["score"]);
            Assert.Equal("stage101", events.Single(e => e.Key == "Puzzle Clear").Value["stageNumber"]);
            Assert.Equal(adjust, com.adjust.sdk.Adjust.Tracked.Count);   // stage 101 is no milestone (50, 100, 150)
        }

        /// <summary>Job 29: one tap held for several frames advances the dialogue by one line only; the right-side balloon row
        /// (dialogue_sample's row 5, loud) gets the right-hand loud sprite (BalloonImgs[6]).</summary>
        [Fact]
        public void Job29_DialogueScript_AHeldTapAdvancesOneLine_ARightBalloonGetsTheRightSprite()
        {
            FileMoveWatcher.SetStockProcess();   // as the title screen does before any dialogue (TitleManager)
            Program.Boot(server.BaseUrl, "DialogueDebug");
            Assert.True(Until(() => Program.Find("DialogueSet(Clone)/BalloonCtrl").transform.childCount > 1, 30), "the dialogue never started");
            Program.Run("wait 1");
            Program.Run("tap 640,360");   // order 1: background, BGM, character
            Program.Run("wait 2");
            Program.Run("hold 640,360 0.5");
            Program.Run("wait 2");
            Dialogue.mDialogueManager manager = UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>();
            var texts = manager.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToArray();
            Assert.Equal(new[] { "アオイ", "おはよう、玲（名前）さん。" }, texts);
            for (int tap = 0; tap < 3; tap++) { Program.Run("tap 640,360"); Program.Run("wait 2"); }
            Image balloon = manager.GetComponentsInChildren<mDialogueBalloonObj>().Single(b => b.GetComponentsInChildren<Text>().Any(t => t.text == "……！")).GetComponent<Image>();
            Assert.Equal("Sprite6", balloon.sprite.name);
        }
    }
}
