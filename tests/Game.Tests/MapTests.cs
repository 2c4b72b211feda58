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
        }

        [Fact]
        public void Job10_Map_StagesWindowRankingAndRecommendedParty()
        {
            OpenStage("WorldMap/EventBanner/WorldMapBanner(Clone)");
            var numbers = Program.Find("Map/ScrollView/ScrollDisplay/MapNumParent").GetComponentsInChildren<Text>().Select(t => t.text);
            Assert.Equal(new[] { "1", "2", "3" }, numbers);
            Assert.Equal("1", TextOf(Window + "/StageNumText"));
            Assert.Equal("8", TextOf(Window + "/Target1obj/target1/targetNum/Text"));

            Program.Run("tap Map/EventButtons/rankingButton");
            Program.Run("wait 2");
            Assert.Equal("ライバルA", TextOf("Map/MapWindowParent/RankingWindowParent(Clone)/RankParentTrans/RankBoxObj(Clone)/NameText"));

            Program.Run("tap " + Window + "/AutoPartyButton");
            Program.Run("wait 1");
            Program.Run("tap " + Window + "/Recommend/ChangeButton");
            Program.Run("wait 1");
            int[] party = server.Player(Uid).Parties[0];
            Assert.Equal(4, party.Distinct().Count());
            Assert.Equal(party, SceneDataManager.Instance.PartyData.PartyInfo[0].member.Select(m => m.uuid));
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
        }
    }
}
