// Stand-in server data: a small catalogue made here (characters, cards, maps, stages, gacha, stories, shop).
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public class CharacterDef { public int Id, BirthMonth, BirthDay; public string SystemName, Name; }

    public class CardDef
    {
        public int Id, CharacterId, Rarity, Affiliation;
        public string SystemName, Name;
        public string SubName, SubEffect; public int SubValue, SubRecast;
        public string LeaderName, LeaderEffect; public int LeaderValue;
        public int ScenarioLevel = 5, VoiceLevel = 10;
    }

    /// <summary>A stage: its place on the map and what its .stg file holds.</summary>
    public class StageDef
    {
        public int Id, MapId, No, CostHeart = 1, ContinueCrystal = 5, RestartTurn = 5, Checkpoint;
        public int Moves = 20, Time, TargetScore, PieceLimit = 5, TargetId = 1, TargetCount = 10, Weather = -1;
        /// <summary>Catalogue state and type of the target (the icon); -1 means a normal piece's (0, id-1).</summary>
        public int TargetState = -1, TargetType = -1;
        /// <summary>Cells other than a random piece: {index (column*9+row), piece, move gimmick, fix gimmick}.</summary>
        public int[][] Cells = new int[0][];
        public string GimmickIds = "";
        public int[] Stars = { 1000, 3000, 6000 };
        public string DropCard = "";
    }

    public class MapDef
    {
        public int Id, Type = 1, CharacterId = 1, EventId;
        public string Bgm = "norinori3", Background = "map_bg_1";
        public List<StageDef> Stages = new List<StageDef>();
        /// <summary>Block i opens the stages after the i-th checkpoint: (stars needed, crystals to skip).</summary>
        public int[][] Blocks = new int[0][];
    }

    public class GachaDef { public int Id, Type = 2, Price1, Price10, Tab = 1; public string FileName, Detail; public int[] Cards; }
    public class ShopDef { public int Id, Goods, Count, Price; }
    public class StoryDef { public int Id, ScenarioId, No, Cost; public string StartFile; }
    public class ScenarioDef { public int Id, CharacterId, Kind; public string Title, FileName; }

    public static partial class Catalog
    {
        public static readonly CharacterDef[] Characters =
        {
            new CharacterDef { Id = 1, SystemName = "hero1", Name = "朝倉", BirthMonth = 4, BirthDay = 2 },
            new CharacterDef { Id = 2, SystemName = "hero2", Name = "日向", BirthMonth = 8, BirthDay = 8 },
            new CharacterDef { Id = 3, SystemName = "hero3", Name = "夕凪", BirthMonth = 12, BirthDay = 24 },
        };

        public static readonly CardDef[] Cards = new[]
        {
            new CardDef { Id = 1, CharacterId = 1, Rarity = 1, Affiliation = 1, SystemName = "hero1_n1", Name = "朝倉 [通常]",
                SubName = "縦一列消し", SubEffect = "DesignationDeleteColumn", SubValue = 1, SubRecast = 8,
                LeaderName = "スコアアップ", LeaderEffect = "AttributeScoreUp", LeaderValue = 10 },
            new CardDef { Id = 2, CharacterId = 2, Rarity = 1, Affiliation = 2, SystemName = "hero2_n1", Name = "日向 [通常]",
                SubName = "横一列消し", SubEffect = "DesignationDeleteRow", SubValue = 1, SubRecast = 8,
                LeaderName = "エビアップ", LeaderEffect = "AttributeEviUp", LeaderValue = 10 },
            new CardDef { Id = 3, CharacterId = 3, Rarity = 1, Affiliation = 3, SystemName = "hero3_n1", Name = "夕凪 [通常]",
                SubName = "ピース消し", SubEffect = "DesignationDelete", SubValue = 1, SubRecast = 6,
                LeaderName = "ターンアップ", LeaderEffect = "AttributeTurnUp", LeaderValue = 200 },
            new CardDef { Id = 4, CharacterId = 1, Rarity = 2, Affiliation = 1, SystemName = "hero1_r1", Name = "朝倉 [休日]",
                SubName = "ランダム縦消し", SubEffect = "RandomDeleteV", SubValue = 2, SubRecast = 10,
                LeaderName = "スコアアップ", LeaderEffect = "AttributeScoreUp", LeaderValue = 20 },
            new CardDef { Id = 5, CharacterId = 2, Rarity = 2, Affiliation = 2, SystemName = "hero2_r1", Name = "日向 [休日]",
                SubName = "ランダム斜め消し", SubEffect = "RandomDeleteX", SubValue = 2, SubRecast = 10,
                LeaderName = "クリアエビアップ", LeaderEffect = "ClearEviUp", LeaderValue = 20 },
            new CardDef { Id = 6, CharacterId = 3, Rarity = 3, Affiliation = 3, SystemName = "hero3_sr1", Name = "夕凪 [祭]",
                SubName = "全消し", SubEffect = "AllDelete", SubValue = 1, SubRecast = 15,
                LeaderName = "タイムアップ", LeaderEffect = "AttributeTimeUp", LeaderValue = 1000 },
            // Drawn from the gacha: more leader and sub skills to field (values as the skills read them: percent, moves, turns).
            new CardDef { Id = 7, CharacterId = 1, Rarity = 2, Affiliation = 1, SystemName = "hero1_r2", Name = "朝倉 [制服]",
                SubName = "十字消し", SubEffect = "DesignationDeleteCross", SubValue = 1, SubRecast = 8,
                LeaderName = "ターンプラス", LeaderEffect = "TurnUp", LeaderValue = 3 },
            new CardDef { Id = 8, CharacterId = 2, Rarity = 3, Affiliation = 2, SystemName = "hero2_sr1", Name = "日向 [祭]",
                SubName = "ランダム消し", SubEffect = "RandomDelete", SubValue = 5, SubRecast = 6,
                LeaderName = "スコアブースト", LeaderEffect = "ScoreUp", LeaderValue = 30 },
            new CardDef { Id = 9, CharacterId = 3, Rarity = 2, Affiliation = 3, SystemName = "hero3_r1", Name = "夕凪 [休日]",
                SubName = "シャッフル", SubEffect = "PieceShuffle", SubValue = 1, SubRecast = 5,
                LeaderName = "スキルチャージ", LeaderEffect = "AttributeRecastDown", LeaderValue = 3 },
        }.Concat(SkillCards()).ToArray();

        /// <summary>Every leader skill class (Prefabs/leaderSkill/&lt;effect&gt;) with the value it reads (percent, moves, turns, count; 100 for a
        /// chance that always holds), and every sub skill (Prefabs/subSkill/&lt;effect&gt;, value 3, recast 2).</summary>
        const string LeaderSkills = "AllSkillDown:50 AntiDynamite:1 AntiMoveGimmick:1 AntiTrafficker:1 ArrowRegeneration:1 AttributeCanSkill:100 AttributeEviUp:10 " +
            "AttributeRainbow:50 AttributeRandomInvokeSubSkill:50 AttributeRecastDecrease:300 AttributeRecastDown:3 AttributeScoreUp:10 AttributeSkillUp:50 " +
            "AttributeTargetDown:10 AttributeTimeUp:1000 AttributeTurnUp:200 BombRegeneration:1 CanSkill:100 CanSkillAll:100 ChangeEvi:100 ClearEviUp:20 " +
            "doubleCreateArrow:100 DountUp:1 DropDown:50 DropDownStatePiece:50 DropUp:50 EviBonusUp:50 EviDown:100 EviPieceUp:1 EviUp:20 InvokeSubSkill:3 " +
            "LastBonusUp:3 LeaderSkillForTest:10 LeaderSkillUp:50 PowerPieceUpStartForArrow:3 PowerPieceUpStartForBomb:3 PowerPieceUpStartForRainbow:3 " +
            "RandomInvokeSubSkill:100 RecastDecrease:3 RecastDown:3 RecastDownOther:3 RecastUp:2 RecastUpAll:2 RecastUpAllBan:100 RecastUpBan:100 " +
            "RestorationSkill:1 Revival:100 ScoreDown:20 ScoreUp:30 SkillDown:50 StartConvertGimmickDouble:3 StartDamageGimmick:1 StartDamageGimmickDouble:1 " +
            "StartWaitBoss:3 StartWaitGimmick:3 TargetDown:20 TargetUp:20 TimeDown:3 TimeUp:3 TurnDown:3 TurnUp:3 WeatherSet:1";
        const string SubSkills = "AttributeDesignationDelete BoneDelete DeleteAsDrawn DesignationCreateMoveGimmick DesignationDelete DesignationDeleteBlock " +
            "DesignationDeleteBlock2 DesignationDeleteCircle DesignationDeleteCircumference DesignationDeleteColumn DesignationDeleteColumnBlock " +
            "DesignationDeleteCross DesignationDeleteCrossSmall DesignationDeleteHeart DesignationDeleteRow DesignationDeleteRowBlock DesignationDeleteV " +
            "DesignationDeleteX DesignationPowerForArrow DesignationPowerForBomb DesignationPowerForRainbow SelectDeleteVertAndSuganoFire SmallShuffle " +
            "SwapPiece SwapPieces Absorb AllDelete ArrowCracker AttributeRandomDelete AttributeRandomDeleteParcent AttributeTimeRecover " +
            "AttributeTurnRecover AttributeVariationRandomDelete BatDelete BeamYakuzaCrossDelete BossAttack BossDelay BossIntimidation BossPieceAttack " +
            "ChangeFrozenForArrow ChangeGimmickPieceToPiece ChangePieceState ChangePieceToGimmick ChangePieceType ConvertPiece ConvertPieceToGimmick " +
            "ConvertPieceTypeToGimmick Counter Cracker CreateBeamDrop CreateBoard CreateBombAndHanetsuki CreateCandy CreateCracker CreateGimmickColor " +
            "CreateGimmickLineRange CreateHeartBomb CreateMato CreateMoveGimmick CreatePowerPiece CreatePresentBox CreateRainbowAndLaunch " +
            "CreateRandomGimmick CubeDamage CubeDelete DeleteAndRecover DeletePieceAndGenerateWater DeletePieceAndWaterGeneration DonutDelete " +
            "DonutsSummon EviCreate EviDouble EviGet EviPlus FindFoot FixGimmickDelete FixedBigVShape FixedDeleteMiddleCircle FixedDeleteSharp " +
            "FixedDeleteStar FixedDeleteV FixedTopLineDelete FixedUnderLineDelete FlameToBomb GhostDelete GimmickPieceDamage GimmickPieceDelete " +
            "GimmickPieceDeleteAll GimmickPieceDeleteForSecondSkill GimmickPieceWait GimmickSummon GimmickWaitNumAndRecover HealLeaderRecast " +
            "HealOthersRecast HeartBombOn IgnitionPieceAction InuAttackAndFixUnder KaraokeSuport LaunchPowerPieces MilkDeleteAndFixDeleteSharp " +
            "MochiActionAndTurnRecover MoveCountDecrease MoveGimmickAction MoveGimmickActionAndPresent MoveGimmickActionBoss MoveGimmickActionDouble " +
            "MoveGimmickAndPieceDelete MoveGimmickDamage MoveGimmickDamageAll MoveGimmickDamageAndFixCircleDelete MoveGimmickDamageAndLineDelete " +
            "MoveGimmickDelete MoveGimmickDeleteAndBossDamage MoveGimmickDoubleDelete MoveGimmickWaitNum MoveGimmickWaitNumDouble MovementPiece " +
            "MultiplyChangeState MultiplyPieceColorDelete MultiplyRandomDelete NewMoveCountRecover NewRandomDelete NewScoreIncrease ParticularPieceDelete " +
            "PieceColorChange PieceColorDelete PieceDeleteAndBossDelay PieceDeleteAndGimmicDamage PieceDeleteAndGimmickAction PieceDeleteAndGimmickDelete " +
            "PieceShuffle PieceSummon PlateDelete PowerInfection PreferentiallyChangeState PreferentiallyParticularGimmickPieceDelete Present Present2 " +
            "PresentLeader PresentLeaderTest RandomCircleDelete RandomConvertPieceToHeartBomb RandomCreateThunder RandomCrossDelete RandomDelete " +
            "RandomDeleteBlock RandomDeleteCircle RandomDeleteCircumference RandomDeleteColumn RandomDeleteCross RandomDeleteCrossSmall RandomDeleteHeart " +
            "RandomDeleteLine RandomDeleteRow RandomDeleteV RandomDeleteX RandomHeartBombMake RandomInfectionTypeCross RandomPowerForArrow " +
            "RandomPowerForBomb RandomPowerForRainbow ScoreDouble ScoreIncrease SelectPieceColorChange SelectPieceCreateGimmick SelectPieceDelete " +
            "SelectPieceDeleteCross SelectPieceDeleteVertical SelectPieceIgnitionAction ShuffleS ShuffleW SkillForTest SleepAndIceToNormal StateDelete " +
            "StateDeleteAndRandomDelete SubSkillGadgetManager TimeRecover TurnDecreaseAndDonutSummon TurnDecreaseAndPieceDelete TurnRecover " +
            "TypeBaseBossAttack TypeChange TypeDelete WakeUp WakeUpAndAnotherSkill WeedAndBonesDamage XmasBallDamageAndPresent YakuzaCrossAndScoreUp " +
            "coffeeMake newFixedSharpDelete";

        /// <summary>Card 10 + i: sub skill i, with leader skill i (after the last, from the first again); its character and attribute in turn.</summary>
        static IEnumerable<CardDef> SkillCards()
        {
            string[] subs = SubSkills.Split(' '), leaders = LeaderSkills.Split(' ');
            for (int i = 0; i < subs.Length; i++)
            {
                string[] l = leaders[i % leaders.Length].Split(':');
                int c = 1 + i % 3;
                yield return new CardDef { Id = 10 + i, CharacterId = c, Rarity = 1 + i % 2, Affiliation = c, SystemName = "hero" + c + "_s" + (10 + i),
                    Name = Characters[c - 1].Name + " [" + subs[i] + "]", SubName = subs[i], SubEffect = subs[i], SubValue = 3, SubRecast = 2,
                    LeaderName = l[0], LeaderEffect = l[0], LeaderValue = int.Parse(l[1]) };
            }
        }

        /// <summary>Map 1: the main map (two checkpoints). Map 2: an event map with a ranking.</summary>
        public static readonly MapDef[] Maps = BuildMaps();

        static MapDef[] BuildMaps()
        {
            var m1 = new MapDef { Id = 1, Type = 1, CharacterId = 1, Blocks = new[] { new[] { 3, 10 }, new[] { 6, 20 } } };
            m1.Stages.Add(new StageDef { Id = 101, No = 1, Moves = 20, TargetId = 1, TargetCount = 10, PieceLimit = 4, DropCard = "hero1_n1" });
            m1.Stages.Add(new StageDef { Id = 102, No = 2, Moves = 20, TargetId = 2, TargetCount = 15 });
            m1.Stages.Add(new StageDef { Id = 103, No = 3, Moves = 18, TargetScore = 3000, TargetId = 0, Checkpoint = 1 });
            m1.Stages.Add(new StageDef { Id = 104, No = 4, Moves = 0, Time = 60, TargetId = 3, TargetCount = 20, DropCard = "hero2_n1" });
            m1.Stages.Add(new StageDef { Id = 105, No = 5, Moves = 0, Time = 45, TargetId = 0, TargetCount = 0, Weather = 5 });
            // Stage 106: clouds (moving gimmick 60) along the top row and boards (fix gimmick 160) in the middle.
            var cells = new List<int[]>();
            for (int c = 2; c <= 6; c++) cells.Add(new[] { c * 9, -1, 60, -2 });
            for (int c = 3; c <= 5; c++) for (int r = 3; r <= 5; r++) cells.Add(new[] { c * 9 + r, 0, -1, 160 });
            m1.Stages.Add(new StageDef { Id = 106, No = 6, Moves = 25, TargetId = 60, TargetState = 19, TargetType = -1, TargetCount = 5,
                Checkpoint = 1, Cells = cells.ToArray(), GimmickIds = "60" });
            m1.Stages.Add(new StageDef { Id = 107, No = 7, Moves = 25, TargetScore = 8000, TargetId = 0, Stars = new[] { 3000, 8000, 12000 } });
            var m2 = new MapDef { Id = 2, Type = 2, CharacterId = 2, EventId = 1, Bgm = "norinori3", Background = "map_bg_2" };
            m2.Stages.Add(new StageDef { Id = 201, No = 1, Moves = 15, TargetId = 1, TargetCount = 8 });
            m2.Stages.Add(new StageDef { Id = 202, No = 2, Moves = 15, TargetScore = 2500, TargetId = 0, Weather = 6 });
            // Stage 203: super pieces (id 200, scripted by SPInfo.json) in the corners, an ice floor in the centre.
            m2.Stages.Add(new StageDef { Id = 203, No = 3, Moves = 0, Time = 30, TargetId = 5, TargetCount = 10, DropCard = "hero3_n1",
                Cells = new[] { new[] { 0, -1, 200, -2 }, new[] { 8, -1, 200, -2 }, new[] { 72, -1, 200, -2 }, new[] { 80, -1, 200, -2 }, new[] { 40, 0, -1, 150 } }, GimmickIds = "200,150" });
            foreach (var m in new[] { m1, m2 }) foreach (var s in m.Stages) s.MapId = m.Id;
            return new[] { m1, m2 };
        }

        /// <summary>Event achievements: {id, points, bonus type (3 crystal, 1 card), count, card id}.</summary>
        public static readonly int[][] Achieves = { new[] { 1, 100, 3, 5, 0 }, new[] { 2, 500, 1, 1, 3 } };

        public static MapDef Map(int id) { foreach (var m in Maps) if (m.Id == id) return m; return null; }

        /// <summary>A guerrilla stage: on no map; clearing stage GuerrillaAfter offers it. Its score target is out of reach of its moves: it is lost.</summary>
        public static readonly StageDef Guerrilla = new StageDef { Id = 901, MapId = 1, No = 1, Moves = 10, TargetScore = 40000, TargetId = 0, Weather = 7 };
        public const int GuerrillaAfter = 102;

        /// <summary>The tutorial stage (tutorial step 7), on no map: no heart; the first swap, (2,1) down to (2,0), lines up its three targets.</summary>
        public static readonly StageDef Tutorial = new StageDef { Id = 0, MapId = 1, No = 0, CostHeart = 0, Moves = 10, TargetId = 1, TargetCount = 3, PieceLimit = 4,
            Cells = new[] { new[] { 0, 1, -1, -2 }, new[] { 9, 1, -1, -2 }, new[] { 19, 1, -1, -2 } }, Stars = new[] { 100, 300, 600 } };

        public static StageDef Stage(int id)
        {
            foreach (var m in Maps) foreach (var s in m.Stages) if (s.Id == id) return s;
            return id == Guerrilla.Id ? Guerrilla : id == Tutorial.Id ? Tutorial : DebugStages.Find(s => s.Id == id);
        }

        public static CardDef Card(int id) { foreach (var c in Cards) if (c.Id == id) return c; return null; }
        public static CardDef CardBySystemName(string n) { foreach (var c in Cards) if (c.SystemName == n) return c; return null; }

        /// <summary>Gacha 2 is the tutorial draw (free); gacha 1 costs crystals, gacha 3 (type 1) evi.</summary>
        public static readonly GachaDef[] Gachas =
        {
            new GachaDef { Id = 1, Price1 = 5, Price10 = 50, FileName = "gacha_banner_1", Detail = "gacha_1.html", Cards = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 } },
            new GachaDef { Id = 2, Price1 = 0, Price10 = 0, Tab = 2, FileName = "gacha_banner_2", Detail = "gacha_2.html", Cards = new[] { 4, 5, 6 } },
            new GachaDef { Id = 3, Type = 1, Price1 = 100, Price10 = 1000, Tab = 3, FileName = "gacha_banner_3", Detail = "gacha_3.html", Cards = new[] { 1, 2, 3 } },
        };

        /// <summary>Goods: 1 heart, 2 evi (both bought with crystals), 3 crystal (real money, price in yen).</summary>
        public static readonly ShopDef[] Shop =
        {
            new ShopDef { Id = 1, Goods = 1, Count = 5, Price = 20 },
            new ShopDef { Id = 2, Goods = 1, Count = 12, Price = 45 },
            new ShopDef { Id = 3, Goods = 2, Count = 600, Price = 20 },
            new ShopDef { Id = 4, Goods = 2, Count = 1500, Price = 45 },
            new ShopDef { Id = 5, Goods = 3, Count = 10, Price = 120 },
            new ShopDef { Id = 6, Goods = 3, Count = 50, Price = 480 },
        };

        /// <summary>Per character: a main scenario (kind 0) and a bond scenario (kind 1), three episodes each; the first character also has
        /// an event scenario (kind 2) and a second main one.</summary>
        public static readonly List<ScenarioDef> Scenarios = new List<ScenarioDef>();
        public static readonly List<StoryDef> Stories = new List<StoryDef>();

        static Catalog()
        {
            foreach (var c in Characters)
                for (int kind = 0; kind < 2; kind++)
                    AddScenario(c.Id * 10 + kind + 1, c.Id, kind, c.Name + (kind == 0 ? "の日常" : "との絆"));
            AddScenario(13, 1, 2, "朝倉の夏祭り");
            AddScenario(14, 1, 0, "朝倉の放課後");
        }

        static void AddScenario(int id, int characterId, int kind, string title)
        {
            var sc = new ScenarioDef { Id = id, CharacterId = characterId, Kind = kind, Title = title, FileName = "scenario_banner_" + id };
            Scenarios.Add(sc);
            for (int no = 1; no <= 3; no++)
                Stories.Add(new StoryDef { Id = sc.Id * 10 + no, ScenarioId = sc.Id, No = no, Cost = no == 1 ? 0 : 10,
                    StartFile = "story_" + (sc.Id * 10 + no) });
        }

        public static ScenarioDef Scenario(int id) { foreach (var s in Scenarios) if (s.Id == id) return s; return null; }
        public static StoryDef Story(int id) { foreach (var s in Stories) if (s.Id == id) return s; return null; }

        /// <summary>Asset files of the start-up download table: name, type.</summary>
        public static readonly string[][] AssetFiles =
        {
            new[] { "dl_bg", "Load" }, new[] { "aoyama_chara", "Load" }, new[] { "kaname_chara", "Load" },
            new[] { "load_last_chara", "Load" }, new[] { "tutorial_list", "puzzle_tutorial" },
            new[] { "hero1_n1_icons", "card_icons" }, new[] { "hero2_n1_icons", "card_icons" }, new[] { "hero3_n1_icons", "card_icons" },
            new[] { "hero1_r1_icons", "card_icons" }, new[] { "hero2_r1_icons", "card_icons" }, new[] { "hero3_sr1_icons", "card_icons" },
            new[] { "hero1_n1_card", "Card" }, new[] { "home_bg_1", "background" }, new[] { "1_home_bg_mini", "background" },
            new[] { "hero1_n1", "Live2d" }, new[] { "hero2_n1", "Live2d" }, new[] { "hero3_n1", "Live2d" }, new[] { "hero3_sr1", "Live2d" },
            new[] { "gacha_banner_1", "gacha" }, new[] { "gacha_banner_2", "gacha" }, new[] { "gacha_banner_3", "gacha" }, new[] { "event_banner_1", "banner" },
            new[] { "hero2_n1_card", "Card" }, new[] { "hero3_n1_card", "Card" }, new[] { "hero1_r1_card", "Card" }, new[] { "hero2_r1_card", "Card" }, new[] { "hero3_sr1_card", "Card" },
            new[] { "DesignationDeleteColumn_icon", "skill_icon" }, new[] { "DesignationDeleteRow_icon", "skill_icon" }, new[] { "DesignationDelete_icon", "skill_icon" },
            new[] { "RandomDeleteV_icon", "skill_icon" }, new[] { "RandomDeleteX_icon", "skill_icon" }, new[] { "AllDelete_icon", "skill_icon" }, new[] { "AttributeScoreUp_icon", "skill_icon" },
            new[] { "AttributeEviUp_icon", "skill_icon" }, new[] { "AttributeTurnUp_icon", "skill_icon" }, new[] { "ClearEviUp_icon", "skill_icon" }, new[] { "AttributeTimeUp_icon", "skill_icon" },
            new[] { "hero1_r2_icons", "card_icons" }, new[] { "hero2_sr1_icons", "card_icons" }, new[] { "hero3_r1_icons", "card_icons" },
            new[] { "hero1_r2_card", "Card" }, new[] { "hero2_sr1_card", "Card" }, new[] { "hero3_r1_card", "Card" },
            new[] { "DesignationDeleteCross_icon", "skill_icon" }, new[] { "RandomDelete_icon", "skill_icon" }, new[] { "PieceShuffle_icon", "skill_icon" },
            new[] { "TurnUp_icon", "skill_icon" }, new[] { "ScoreUp_icon", "skill_icon" }, new[] { "AttributeRecastDown_icon", "skill_icon" },
            // One card's Live2D model (Live2dController.modelJsonRead): moc prefab, texture, atlas layout, motions, voices.
            new[] { "moc_hero1_n1_prefab", "Live2d" }, new[] { "tex_hero1_n1", "Live2d" }, new[] { "hero1_n1_layout", "Live2d" },
            new[] { "hero1_n1_idle", "Live2d" }, new[] { "hero1_n1_result", "Live2d" }, new[] { "hero1_skill", "Live2d" }, new[] { "hero1_result", "Live2d" },
            new[] { "main0_1a", "dialogue_script" }, new[] { "main0_1a1", "dialogue_script" }, new[] { "main0_1b", "dialogue_script" }, new[] { "main0_1b1", "dialogue_script" },
            new[] { "dia1_3a", "dialogue_script" }, new[] { "dia1_3b", "dialogue_script" }, new[] { "check1_1", "dialogue_script" }, new[] { "check1_2", "dialogue_script" },
            // The gacha tutorial (Gacha2Tutorial): its dialogue and the two sprites of its overlay.
            new[] { "tutorial3", "dialogue_script" }, new[] { "seki_fukidashi_tutorial", "tutorial" }, new[] { "tap_to_next_tutorial", "tutorial" },
            // Home: the story banner, the event info slide (HomeEventInfoManager), each character's birthday image, the home motion and its voice.
            new[] { "story_banner_2", "banner" }, new[] { "event_info_1", "tutorial" },
            new[] { "1_birth", "birth" }, new[] { "2_birth", "birth" }, new[] { "3_birth", "birth" }, new[] { "hero1_n1_tap", "Live2d" }, new[] { "hero1_tap", "Live2d" },
            // The tutorial puzzle (PuzzleTutorial, the stage's dialogues) and the team-select tutorial (Tutorial_PartySelect).
            new[] { "tutorial1", "dialogue_script" }, new[] { "tutorial2", "dialogue_script" }, new[] { "npuzzle01_tutorial", "tutorial" },
            new[] { "result01_tutorial", "tutorial" }, new[] { "aoyama_fukidashi_tutorial", "tutorial" },
            new[] { "tutorial6", "dialogue_script" }, new[] { "imaoji_fukidashi_tutorial", "tutorial" }, new[] { "finger_tutorial", "tutorial" },
            // The world map (WorldMapCreator, WorldMapButton: world_button_<map_type>, WorldMapManager's BGM), the result's BGM
            // (GameClearProcess.setResultBGM), team select's background icons (TeamScreen: "bg" + bgId + "_icons") and minis.
            new[] { "worldmap_bg", "worldmap" }, new[] { "world_button_2", "worldmap" }, new[] { "world_button_4", "worldmap" }, new[] { "norinori3", "bgm" },
            new[] { "result", "bgm" }, new[] { "bg1_icons", "background" }, new[] { "bg2_icons", "background" }, new[] { "2_home_bg_mini", "background" }, new[] { "home_bg_2_m", "background" },
            // A checkpoint's fanfare, the guerrilla window's sounds and the credits' images.
            new[] { "boss_clear", "bgm" }, new[] { "guerilla_se1", "se" }, new[] { "guerilla_se2", "se" }, new[] { "endroll_1", "endroll" }, new[] { "endroll_2", "endroll" },
        };
    }
}
