using System;
using Gacha;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 25-27 (gacha list, draw, team select), run as the Player runs them from a saved player's Home.</summary>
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
            Run("wait 20");
            Assert.Equal("Home", Scene);
        }

        /// <summary>The list opens on the tutorial draw (free), a tab turns to draw 1, and its x10 button asks to confirm.</summary>
        void OpenTenDrawConfirm()
        {
            ToHome();
            Run("tap Home/GachaButton");
            Run("wait 2");
            Assert.Equal("0", Text(Selecter + "Panel0/SingleButton/num"));
            Run("tap " + Selecter + "Tab1");
            Run("wait 1");
            Assert.Equal(("5", "50"), (Text(Selecter + "Panel1/SingleButton/num"), Text(Selecter + "Panel1/10Ren/num")));
            Run("tap " + Selecter + "Panel1/10Ren");
            Run("wait 1");
        }

        [Fact]
        public void Job25_GachaList_TabAndConfirm()
        {
            OpenTenDrawConfirm();
            const string Confirm = "Home/gachaWindow/confirmwin/";
            Assert.Equal(("クリスタル", "10回", "60", "50", "10"),
                (Text(Confirm + "typeText"), Text(Confirm + "freqText"), Text(Confirm + "ownedText"), Text(Confirm + "priceText"), Text(Confirm + "afterText")));
            Assert.True(Find(Confirm + "okButton").GetComponent<Button>().interactable);
        }

        [Fact]
        public void Job26_DrawTen_ResultsThenTooFewCrystals()
        {
            OpenTenDrawConfirm();
            Run("tap Home/gachaWindow/confirmwin/okButton");
            Run("wait 3");
            Assert.Equal("Gacha3", Scene);
            Run("wait 40");
            Assert.Equal("GachaResult", Scene);
            Assert.Equal(10, Gacha2Manager.resultNum);
            Assert.Equal(10, server.Player(Uid).Crystal);
            Run("tap GachaResult/Juren");
            Run("wait 1");
            Assert.True(Find("GachaResult/confirm/shortage").activeSelf);
            Assert.False(Find("GachaResult/confirm/okButton").GetComponent<Button>().interactable);
            Run("tap GachaResult/Back");
            Run("wait 5");
            Assert.Equal("Home", Scene);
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
            Run("tap PartySelect/Member/changeCharaWin/OK");
            Run("wait 3");
            // hero1_r1 (uuid 4) takes hero2_n1's place (uuid 2), which moves to the slot hero1_r1 had.
            Assert.Equal(new[] { 1, 4, 3, 2 }, server.Player(Uid).Parties[0]);
        }
    }
}
