using System;
using System.Linq;
using Gacha;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 25-27 (gacha list, draw, team select), run as the Player runs them from a saved player's Home; then the rules they
    /// rest on (the gacha tutorial's free draw, the favourites limit).</summary>
    public class GachaTeamTests : EngineTest, IDisposable
    {
        const string Uid = "100001";
        const string Selecter = "Home/gachaWindow/selecter/";
        readonly Server.GameServer server = new Server.GameServer();

        public GachaTeamTests()
        {
            server.Start();
            Title.TitleManager.NotUsuallogin = false;
        }

        public void Dispose() { server.Stop(); }

        static string Scene { get { return SceneManager.GetActiveScene().name; } }
        static string Text(string path) { return Find(path).GetComponent<Text>().text; }

        void ToHome()
        {
            PlayerPrefs.SetString("uid", Uid);
            PlayerPrefs.SetInt("istutorial", 5);
            PlayerPrefs.Save();
            Boot(server.BaseUrl, "Splash");
            Run("wait 3");
            Run("tap Movie/Start");
            Run("wait 20");
            Run("tap Title/TapToStartButton");
            // The download (one file a frame or more) then Home, until homeAPI has answered.
            if (PuzzleTests.Until(() => SceneManager.GetActiveScene().name == "Home" && HomeSceneManager.isFinish, 60)) Run("wait 3");
            Assert.Equal("Home", Scene);
        }

        /// <summary>The list opens on the evi draw (the tutorial's free draw is not offered past the tutorial), a tab turns to draw 1,
        /// and its x10 button asks to confirm.</summary>
        void OpenTenDrawConfirm()
        {
            ToHome();
            Run("tap Home/GachaButton");
            Run("wait 2");
            Assert.Equal("100", Text(Selecter + "Panel0/SingleButton/num"));
            Run("tap " + Selecter + "Tab1");
            Run("wait 1");
            Assert.Equal(("5", "50"), (Text(Selecter + "Panel1/SingleButton/num"), Text(Selecter + "Panel1/10Ren/num")));
            Run("tap " + Selecter + "Panel1/10Ren");
            Run("wait 1");
        }

        /// <summary>Job 25: a drag past 20 units turns to the next draw, a tap on its banner opens the detail page in the web view,
        /// and a tap on its x10 button asks to confirm, and only that: the banner's panel behind it takes no tap.</summary>
        [Fact]
        public void Job25_GachaList_SwipeDetailPageAndConfirm()
        {
            ToHome();
            Run("tap Home/GachaButton");
            Run("wait 2");
            Run("drag " + Selecter + "Panel0 330,667");
            Run("wait 1");
            Assert.Equal("50", Text(Selecter + "Panel1/10Ren/num"));
            var web = Find(Selecter + "webView").GetComponent<WebViewObject>();
            Run("tap " + Selecter + "Panel1");
            Run("wait 1");
            Assert.True(web.Visible);
            Assert.EndsWith("gacha_data/gacha_1.html", web.Url);
            Assert.Contains("10回 50 クリスタル", web.Text);
            Run("tap " + Selecter + "webView/gachaDetailUI/Back");
            Assert.False(web.Visible);
            Run("tap " + Selecter + "Panel1/10Ren");
            Run("wait 1");
            Assert.False(web.Visible);
            const string Confirm = "Home/gachaWindow/confirmwin/";
            Assert.Equal(("クリスタル", "10回", "60", "50", "10"),
                (Text(Confirm + "typeText"), Text(Confirm + "freqText"), Text(Confirm + "ownedText"), Text(Confirm + "priceText"), Text(Confirm + "afterText")));
            Assert.True(Find(Confirm + "okButton").GetComponent<Button>().interactable);
        }

        /// <summary>Job 26: x10 for 50 crystals, the draw scene, results; duplicates raise a card past its story level, whose kizuna
        /// window asks for the story download; x10 again is refused (10 crystals), x1 draws again and the next confirm shows the balance left;
        /// only the drawn card stands in the results.</summary>
        [Fact]
        public void Job26_DrawTen_KizunaStoryThenDrawAgain()
        {
            OpenTenDrawConfirm();
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 3");
            Assert.Equal("Gacha3", Scene);
            Run("wait 40");
            Assert.Equal("GachaResult", Scene);
            Assert.Equal((10, 10), (Gacha2Manager.resultNum, server.Player(Uid).Crystal));
            var kizuna = Find("GachaResult/kizunaStoryWin").GetComponent<Gacha2KizunaStoryOpenWin>();
            Assert.True(kizuna.gameObject.activeSelf);
            Assert.StartsWith("kizuna_", kizuna.StoryName.text);
            string[] results = { "GachaResult/Back", "GachaResult/Single", "GachaResult/Juren" };
            Assert.DoesNotContain(results, Reachable);   // the kizuna window, the download and the confirm cover the results
            Run("tap GachaResult/kizunaStoryWin/Go");
            Assert.False(Reachable("GachaResult/kizunaStoryWin/Close"));   // the download, over the kizuna window
            Assert.True(Find("GachaResult/storyDownloadWin").activeSelf);
            Assert.Equal(kizuna.CharaID, PlayerPrefs.GetInt("substoryCharacterID"));
            Run("tap GachaResult/storyDownloadWin/downloadWin/Cancel");
            Run("wait 1");
            Assert.False(Find("GachaResult/storyDownloadWin/downloadWin").activeSelf);
            Assert.False(UnityEngine.EventSystems.PointerDriver.Reachable(Find("GachaResult/storyDownloadWin/downloadWin/OK")));
            for (int i = 0; i < 12 && kizuna.gameObject.activeSelf; i++) { Run("tap GachaResult/kizunaStoryWin/Close"); Run("wait 1"); }
            Assert.False(kizuna.gameObject.activeSelf);
            Assert.All(results, b => Assert.True(Reachable(b), b));

            // The shop's curtain covers the results while a shop window is open: 12 hearts for 45 crystals is refused (10 held), the
            // shortage's OK opens the crystal shop above it, whose close gives the results back.
            Run("tap GachaResult/Shop/heartButton");
            Run("wait 2");
            Assert.False(Reachable("GachaResult/Single") || Reachable("GachaResult/Back") || Reachable("GachaResult/list/Party0"));
            Run("tap GachaResult/Shop/HeartShopWindow(Clone)/content/itemPrefab(Clone)#2");
            Run("tap GachaResult/Shop/PurchaseCheckWindow(Clone)/decitionButton");
            Run("wait 2");
            Assert.False(Reachable("GachaResult/Back"));   // the shortage window covers the results
            Run("tap GachaResult/Shop/ShortageWindow(Clone)/decitionButton");
            Run("wait 2");
            Assert.True(Reachable("GachaResult/Shop/CristalShopWindow(Clone)/closeButton"));
            Assert.False(Reachable("GachaResult/Single") || Reachable("GachaResult/Back"));
            Run("tap GachaResult/Shop/CristalShopWindow(Clone)/closeButton");
            Run("wait 2");
            Assert.True(Reachable("GachaResult/Single") && Reachable("GachaResult/Back"));

            Run("tap GachaResult/Juren");
            Run("wait 1");
            Assert.True(Find("GachaResult/confirm/shortage").activeSelf);
            Assert.False(Find("GachaResult/confirm/okButton").GetComponent<Button>().interactable);
            Assert.DoesNotContain(results, Reachable);
            Run("tap GachaResult/confirm/Cancel");
            Run("wait 1");
            Assert.All(results, b => Assert.True(Reachable(b), b));
            Run("tap GachaResult/Single");
            Run("wait 1");
            Run("tap GachaResult/confirm/okButton");
            Run("wait 40");
            Assert.Equal("GachaResult", Scene);
            Assert.Equal((1, 5), (Gacha2Manager.resultNum, server.Player(Uid).Crystal));
            Assert.Equal("5", Text("GachaResult/Shop/Numbers/crystal_num_text"));   // the result's counters
            Assert.False(Find("GachaResult/parties/Party1").activeInHierarchy);
            Run("tap GachaResult/Single");
            Run("wait 1");
            Assert.Equal("5", Text("GachaResult/confirm/ownedText"));
            Run("tap GachaResult/confirm/Cancel");
            Run("wait 1");
            Run("tap GachaResult/Back");
            Run("wait 5");
            Assert.Equal("Home", Scene);
        }

        /// <summary>Job 26, the cards: x10 shows each card's art in the draw and in the results, each result its own mark (new or
        /// duplicate) and name tag; a card's detail page shows its skills, its big card opens and closes.</summary>
        [Fact]
        public void Job26_DrawTen_EachCardsArtMarkAndDetail()
        {
            OpenTenDrawConfirm();
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 45");
            Assert.Equal("GachaResult", Scene);
            for (int i = 0; i < 10; i++)
            {
                var party = Find("GachaResult/list/Party" + i).GetComponent<Gacha2Party>();
                string card = Gacha2PartyManager.GetCardFromId(Gacha2Manager.result[i].ID).SystemName;
                Assert.Equal((card + "_iconl", card + "_iconl_name"), (party.GetComponent<Image>().sprite.name, party.nameTag.sprite.name));
                Assert.NotNull(Gacha2LoadManager.CardCutin[card + "_cutin"]);
                bool duplicate = Gacha2Manager.result[i].IsOverlap == 1;
                Assert.Equal((duplicate, !duplicate), (party.kizuna.activeSelf, party.newww.activeSelf));
            }
            for (int i = 0; i < 12 && Find("GachaResult/kizunaStoryWin").activeSelf; i++) { Run("tap GachaResult/kizunaStoryWin/Close"); Run("wait 1"); }
            Run("tap GachaResult/list/Party0");
            Run("wait 2");
            var shown = Gacha2Manager.cardList.First(c => c.Id == Gacha2Manager.result[0].ID);
            Assert.Equal((shown.Name, shown.SubSkill.Name, shown.LeaderSkill.Name),
                (Text("Detail/data/characterName"), Text("Detail/data/subSkill/Name"), Text("Detail/data/leaderSkill/Name")));
            Assert.Equal(shown.SubSkill.icon, Find("Detail/data/subSkill/Image").GetComponent<Image>().sprite.name);
            var big = Find("Detail/bigImagePanel").GetComponent<CanvasGroup>();
            Run("tap Detail/characterImage");
            Run("wait 1");
            Assert.Equal((1f, shown.SystemName + "_card"), (big.alpha, Find("Detail/bigImagePanel/bigImage").GetComponent<Image>().sprite.name));
            Run("tap Detail/bigImagePanel/bigImage");
            Run("wait 1");
            Assert.Equal((0f, false), (big.alpha, big.blocksRaycasts));
        }

        /// <summary>A draw of type 1 (the list opens on it) is paid in evi, as its confirm window says; crystals are left alone.</summary>
        [Fact]
        public void EviGacha_CostsEvi()
        {
            ToHome();
            Run("tap Home/GachaButton");
            Run("wait 2");
            Run("tap " + Selecter + "Panel0/SingleButton");
            Run("wait 1");
            const string Confirm = "Home/gachaWindow/confirmwin/";
            Assert.Equal(("エビ", "500", "100"), (Text(Confirm + "typeText"), Text(Confirm + "ownedText"), Text(Confirm + "priceText")));
            Run("tap " + Confirm + "okButton");
            Run("wait 3");
            Assert.Equal("Gacha3", Scene);
            Assert.Equal((400, 60), (server.Player(Uid).Evi, server.Player(Uid).Crystal));
        }

        /// <summary>The draw's files that the cache has lost (here deleted) are fetched from the file server, shown and kept again.</summary>
        [Fact]
        public void Draw_FilesMissingFromTheCacheAreDownloaded()
        {
            OpenTenDrawConfirm();
            string cache = multi.DLManager.CachePath;
            foreach (string f in System.IO.Directory.GetFiles(cache, "*_cutin")) System.IO.File.Delete(f);
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 45");
            string card = Gacha2PartyManager.GetCardFromId(Gacha2Manager.result[0].ID).SystemName;
            Assert.Equal(card + "_cutin", Gacha2LoadManager.CardCutin[card + "_cutin"].name);
            Assert.True(System.IO.File.Exists(cache + card + "_cutin"));
        }

        /// <summary>The gacha tutorial: a player at its step (istutorial 0, as the tutorial puzzle's clear leaves it) on a device that has the
        /// files, at Home. Whatever draw is chosen the free draw 2 is sent; the step moves to 3; the results play the tutorial dialogue,
        /// then its overlay, and a tap goes home.</summary>
        [Fact]
        public void GachaTutorial_SendsTheFreeDrawThenItsDialogueAndOverlay()
        {
            ToHome();
            EngineLoop.Reset();
            PlayerPrefs.Reload();
            PlayerPrefs.SetInt("istutorial", 0);
            PlayerPrefs.Save();
            server.Player(Uid).InGachaTutorial = true;
            Boot(server.BaseUrl, "Home");
            Run("wait 10");
            Run("tap Home/GachaButton");
            Run("wait 2");
            Run("tap " + Selecter + "Tab1");
            Run("wait 1");
            Run("tap " + Selecter + "Panel1/SingleButton");
            Run("wait 1");
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 45");
            Assert.Equal("GachaResult", Scene);
            Assert.Equal((60, 3), (server.Player(Uid).Crystal, PlayerPrefs.GetInt("istutorial")));
            Assert.False(Find("GachaResult/tutorial/Gacha2TutorialObject/BlackCurtain").activeSelf);
            Run("tap 375,667");
            Run("wait 3");
            Assert.True(Find("GachaResult/tutorial/Gacha2TutorialObject/BlackCurtain").activeSelf);
            Run("tap 375,667");
            Run("wait 5");
            Assert.Equal("Home", Scene);
        }

        /// <summary>Favourites stop at 100: in favourite mode a tap on one more card opens the warning and marks nothing.</summary>
        [Fact]
        public void Favourites_TheHundredAndFirstIsRefusedWithAWarning()
        {
            for (int i = 0; i < 100; i++) server.Player(Uid).AddCard(6).Favorite = 1;
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/Panel0/hero2_n1");
            Run("wait 2");
            Run("tap PartySelect/Member/FavouriteBtn");
            Run("wait 1");
            Run("tap PartySelect/Member/parent/hero1_r1");
            Run("wait 1");
            Assert.True(Find("PartySelect/Member/affilicationWarningWin/curtain").activeSelf);
            Assert.Equal(0, Find("PartySelect").GetComponent<TeamSelect.TeamListAPIManager>().CheckFavoriteCard(4));
            Assert.False(Reachable("PartySelect/Member/FavouriteBtn") || Reachable("PartySelect/Member/parent/hero1_n1"));
            Run("tap PartySelect/Member/affilicationWarningWin/OK");
            Run("wait 1");
            Assert.True(Reachable("PartySelect/Member/FavouriteBtn"));
        }

        /// <summary>A tap on the sort window's curtain (outside the window) closes it with no pick made; a pick closes it too, and a second
        /// pick while it closes changes nothing (SelectWindow turns the buttons' raycasts off).</summary>
        [Fact]
        public void SortWindow_ClosesByItsCurtain_AndTakesOnePick()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/Panel0/hero2_n1");
            Run("wait 2");
            foreach (string window in new[] { "Sort", "Affiliation" })
            {
                Run("tap PartySelect/Member/" + window + "Switch");
                Run("wait 2");
                Assert.False(Reachable("PartySelect/Member/ReturnBtn") || Reachable("PartySelect/Member/SkillChange") || Reachable("PartySelect/Member/parent/hero1_r1"));
                Run("tap PartySelect/Member/" + window + "Win/curtain");
                Run("wait 1");
                Assert.False(Find("PartySelect/Member/" + window + "Win/win").activeSelf);
                Assert.True(Reachable("PartySelect/Member/ReturnBtn"));
            }
            Assert.Equal(0, PlayerPrefs.GetInt("sort"));
            Run("tap PartySelect/Member/SortSwitch");
            Run("wait 2");
            Run("tap PartySelect/Member/SortWin/win/Btn2");
            Run("tap PartySelect/Member/SortWin/win/Btn1");
            Assert.Equal(2, PlayerPrefs.GetInt("sort"));
        }

        /// <summary>Job 27: a drag across the team screen turns to the team on the left; a card held 0.5 s opens its detail, whose voice
        /// button plays the card's skill voice, whose level shows on its own texts, and whose card zooms over the detail's curtain and back.</summary>
        [Fact]
        public void Job27_TeamSelect_SwipeTeamsAndHoldACardForItsDetail()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("drag PartySelect/Team/Panel0 675,400");
            Run("wait 2");
            Assert.Equal(new Vector2(0, -170), Find("PartySelect/Team/Panel2").GetComponent<RectTransform>().anchoredPosition);
            string held = Find("PartySelect/Team/Panel2").transform.GetChild(0).name;
            Run("hold PartySelect/Team/Panel2/" + held + " 0.6");
            Run("wait 2");
            Assert.Equal(Catalog(held).Name, Text("PartySelect/Detail/charaName"));
            // The emblem of the card's affiliation.
            Assert.Equal(new[] { "matori", "police", "revel" }[Catalog(held).Affiliation - 1], Find("PartySelect/Detail/affilicationImg").GetComponent<Image>().sprite.name);
            Run("tap PartySelect/Detail/Voice");
            Assert.Equal(held + "_skill", Find("PartySelect/Detail").GetComponent<AudioSource>().clip.name);
            const string Level = "PartySelect/Detail/levelDatail/";
            Assert.Equal(("1", (20 + 10 * Catalog(held).Rarity).ToString(), "0/100"), (Text(Level + "levelCur"), Text(Level + "levelMax"), Text(Level + "gaugeLevel")));
            var curtain = Find("PartySelect/Detail/curtain");
            Run("tap PartySelect/Detail/Card");
            Run("wait 1");
            Assert.True(curtain.activeSelf);
            Assert.False(Reachable("PartySelect/Detail/Return") || Reachable("PartySelect/Detail/Story"));
            Assert.True(Reachable("PartySelect/Detail/BigCard"));
            Run("tap PartySelect/Detail/BigCard");
            Run("wait 1");
            Assert.False(curtain.activeSelf);
            Assert.True(Reachable("PartySelect/Detail/Return"));
            Assert.True(Find("PartySelect/TutorialWinObj/Curtain").activeSelf);
        }

        /// <summary>Job 27: the skills window (SkillBtn) shows the team's skills while open, and its close button hides them with it.</summary>
        [Fact]
        public void Job27_TeamSelect_SkillsWindowShowsItsTextsOnlyWhileOpen()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/SkillBtn");
            Run("wait 2");
            var skill = Find("PartySelect/Team/disWin/win/leader/sk0");
            Assert.True(skill.activeInHierarchy);
            Assert.Equal("縦一列消し", skill.GetComponent<Text>().text);
            Assert.False(Reachable("PartySelect/Team/ReturnBtn") || Reachable("PartySelect/Team/TeamBtn1") || Reachable("PartySelect/Team/Panel0/hero2_n1"));
            Run("tap PartySelect/Team/disWin/win/closeBtn");
            Run("wait 2");
            Assert.False(skill.activeInHierarchy);
            Assert.True(Reachable("PartySelect/Team/ReturnBtn"));
        }

        static Server.CardDef Catalog(string systemName) { return Server.Catalog.CardBySystemName(systemName); }

        /// <summary>Job 27: the second background thumbnail (the second object of its name) is picked and sent as the home background.</summary>
        [Fact]
        public void Job27_TeamSelect_ChangeTheBackground()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            // The member list, detail and background screens, hidden under Team, take no tap.
            Assert.False(Reachable("PartySelect/Member/FavouriteBtn") || Reachable("PartySelect/Detail/Return") || Reachable("PartySelect/Background/ChoiceBg"));
            Run("tap PartySelect/Team/BgBtn");
            Run("wait 3");
            Run("tap PartySelect/Background/parent/image_parent(Clone)/bg_image(Clone)#2");
            Run("wait 2");
            Assert.Contains("「海辺」へ", Text("PartySelect/Background/window/win/text"));
            Assert.False(Reachable("PartySelect/Background/ReturnBtn") || Reachable("PartySelect/Background/parent/image_parent(Clone)/bg_image(Clone)#1"));
            Run("tap PartySelect/Background/window/win/OK");
            Run("wait 3");
            Assert.Equal((2, 2), (server.Player(Uid).BackgroundId, PlayerPrefs.GetInt("bgId")));
            Assert.True(Reachable("PartySelect/Background/ReturnBtn"));
        }

        /// <summary>A new home character whose texture isn't cached: back at Home it is fetched with LoadManga's gauge counting it; the next
        /// team select's change-character window shows it as the current one.</summary>
        [Fact]
        public void Job27_TeamSelect_NewHomeCharactersTextureFetchedWithTheGauge()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/HomeCharaBtn");
            Run("wait 3");
            Run("tap PartySelect/Member/parent/hero1_r1");
            Run("wait 2");
            Run("tap PartySelect/Member/changeCharaWin/win/OK");
            Run("wait 3");
            Run("tap PartySelect/Team/ReturnBtn");
            Run("wait 8");
            Assert.Equal("1/1", Text("SceneDataManager/LoadManga/loadBg/loadText"));
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/HomeCharaBtn");
            Run("wait 3");
            Run("tap PartySelect/Member/parent/hero1_n1");
            Run("wait 2");
            Assert.Equal(Catalog("hero1_r1").Name, Text("PartySelect/Member/changeCharaWin/win/before/charName"));
        }

        [Fact]
        public void Job27_TeamSelect_ReplaceAMember()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Assert.Equal("PartySelect", Scene);
            Run("tap PartySelect/Team/Panel0/hero2_n1");
            Run("wait 2");
            Run("tap PartySelect/Member/parent/hero1_r1");
            Run("wait 2");
            Assert.False(Reachable("PartySelect/Member/parent/hero1_n1") || Reachable("PartySelect/Member/ReturnBtn"));
            Run("tap PartySelect/Member/changeCharaWin/win/OK");
            Run("wait 3");
            Assert.True(Reachable("PartySelect/Team/ReturnBtn"));
            // hero1_r1 (uuid 4) takes hero2_n1's place (uuid 2), which moves to the slot hero1_r1 had.
            Assert.Equal(new[] { 1, 4, 3, 2 }, server.Player(Uid).Parties[0]);
        }

        /// <summary>A member change that the stopped server can't answer shows the network error (ErrorProcess), whose button leads to Title.</summary>
        [Fact]
        public void Job27_TeamSelect_AFailedRequestShowsTheNetworkError()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/Panel0/hero2_n1");
            Run("wait 2");
            Run("tap PartySelect/Member/parent/hero1_r1");
            Run("wait 2");
            server.Stop();
            Run("tap PartySelect/Member/changeCharaWin/win/OK");
            Run("wait 3");
            Assert.StartsWith("通信エラーが発生しました", Text("SceneDataManager/ErrorWindow/message"));
            Assert.False(Reachable("PartySelect/Member/changeCharaWin/win/OK"));   // the resident error window covers the scene
            Run("tap SceneDataManager/ErrorWindow/button");
            Run("wait 3");
            Assert.Equal("Title", Scene);
        }

        /// <summary>Job 27: a second team tab tapped while the first one's slide runs is taken when it ends: its team in the centre,
        /// the others in their own slots, and only its tab marked.</summary>
        [Fact]
        public void Job27_TeamSelect_ATabTappedDuringASlideIsTakenWhenItEnds()
        {
            ToHome();
            Run("tap Home/PartyButton");
            Run("wait 5");
            Run("tap PartySelect/Team/TeamBtn1");
            Run("frames 3");
            Run("tap PartySelect/Team/TeamBtn2");
            Run("wait 2");
            Assert.Equal(new[] { 800f, -800f, 0f }, Enumerable.Range(0, 3).Select(i => Find("PartySelect/Team/Panel" + i).GetComponent<RectTransform>().anchoredPosition.x));
            Assert.Equal(new[] { "Sprite0", "Sprite0", "Sprite1" }, Enumerable.Range(0, 3).Select(i => Find("PartySelect/Team/TeamBtn" + i).GetComponent<Image>().sprite.name));
        }

        /// <summary>After the opening story has downloaded its character, each return Home from the story fetches the home character's
        /// texture (lost from the cache) with LoadManga's gauge counting it alone: 1/1 each time.</summary>
        [Fact]
        public void HomeCharactersTextureGaugeAfterAStoryCharacterDownload()
        {
            ToHome();
            string cache = multi.DLManager.CachePath;
            System.IO.File.Delete(cache + "aoi_normal");
            for (int trip = 0; trip < 2; trip++)
            {
                System.IO.File.Delete(cache + "tex_hero1_n1");
                Run("tap Home/StoryButton");
                for (int i = 0; i < 30 && (Scene != "ScenarioSelect" || UnityEngine.Object.FindObjectOfType<Dialogue.mDialogueManager>() != null); i++) { Run("tap 640,360"); Run("wait 1"); }
                Run("wait 3");
                Run("tap SubStory/ScenarioWindow/BackButton");
                Run("wait 2");
                Run("tap SubStory/CharacterView/BackButton");
                Run("wait 5");
                Assert.True(System.IO.File.Exists(cache + "tex_hero1_n1"));
                Assert.Equal("1/1", Text("SceneDataManager/LoadManga/loadBg/loadText"));
            }
        }
    }
}
