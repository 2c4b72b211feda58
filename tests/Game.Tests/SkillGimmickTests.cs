using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameScene.Manager;
using GameScene.Object;
using GameScene.Skill;
using multi;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Program = Player.Program;

namespace Game.Tests
{
    /// <summary>Jobs 20-24: leader and sub skills, moving and fixed gimmicks, piece states and tutorials, in the Puzzle scene as the Player boots it;
    /// each family runs every concrete class through the path the game itself takes (SkillManager's selection, the skill button, the catalogue).</summary>
    public class SkillGimmickTests : EngineTest, IDisposable
    {
        readonly Server.GameServer server = new Server.GameServer();
        readonly List<string> log = new List<string>();
        readonly Action<LogType, string> sink = Debug.Sink;
        readonly ITestOutputHelper output;

        static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = "") { return file; }

        public SkillGimmickTests(ITestOutputHelper output)
        {
            this.output = output;
            Settings.ResourcesFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Here()), "../../Resources"));
            server.Start();
            Debug.Sink = (type, text) => { lock (log) log.Add(type + ": " + text); };
        }

        public void Dispose() { Debug.Sink = sink; server.Stop(); }

        static bool Until(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++) EngineLoop.Frame();
            return done();
        }

        /// <summary>The debug stage straight from the Player (--scene puzzle_debug), played up to the first move.</summary>
        void Puzzle()
        {
            Program.Boot(server.BaseUrl, "puzzle_debug");
            Assert.True(Until(() => GridManager.mapCreate && GameManager.curState == GameState.Playing, 60), "the puzzle never reached Playing");
            Program.Run("wait 1");
        }

        /// <summary>A stage the Player starts as `--scene puzzle_debug` with GAME_PUZZLE_STAGE set, played up to the first move
        /// (a tap for each of its gimmick tutorial's slides).</summary>
        void Puzzle(int stage)
        {
            Boot(stage);
            Assert.True(Until(() => GridManager.mapCreate && GameManager.GameStartFlag || GameManager.curState == GameState.Tutorial, 60), "stage " + stage + " never started");
            for (int tap = 0; tap < 20 && GameManager.curState == GameState.Tutorial; tap++) { Program.Run("wait 0.5"); Program.Run("tap 640,360"); }
            Assert.True(Until(() => GameManager.GameStartFlag && GameManager.curState == GameState.Playing, 30), "stage " + stage + " never reached Playing");
        }

        void Boot(int stage)
        {
            Environment.SetEnvironmentVariable("GAME_PUZZLE_STAGE", stage.ToString());
            try { Program.Boot(server.BaseUrl, "puzzle_debug"); }
            finally { Environment.SetEnvironmentVariable("GAME_PUZZLE_STAGE", null); }
        }

        /// <summary>Exceptions logged since mark (runs or calls that threw).</summary>
        string[] Thrown(int mark) { lock (log) return log.Skip(mark).Where(l => l.StartsWith("Exception")).ToArray(); }

        static Type[] Concrete<T>() { return typeof(T).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(T)) && !t.IsAbstract && !t.IsNested).OrderBy(t => t.Name).ToArray(); }

        /// <summary>What a player could see change: the board, the managers' plain fields and statics, the skill slots and the drop weights.</summary>
        static Dictionary<string, string> Snap()
        {
            var d = new Dictionary<string, string>();
            void Fields(string tag, Type t, object o)
            {
                var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | (o == null ? BindingFlags.Static : BindingFlags.Instance);
                foreach (FieldInfo f in t.GetFields(flags).Where(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)))
                    d[tag + f.Name] = Convert.ToString(f.GetValue(o));
            }
            foreach (Type t in new[] { typeof(GameManager), typeof(PieceManager), typeof(StageManager), typeof(SkillManager), typeof(SupportManager) }) Fields(t.Name + ".", t, null);
            Fields("gm.", typeof(GameManager), GameManager.action);
            Fields("pm.", typeof(PieceManager), PieceManager.action);
            Fields("sm.", typeof(SkillManager), SkillManager.skillMana);
            for (int i = 0; i < 4; i++) d["sub" + i] = StageManager.SubSkill[i].recastTurn + "/" + StageManager.SubSkill[i].restTurn + "/" + StageManager.SubSkill[i].efValue;
            foreach (var kv in PieceManager.dropPiece) d["drop" + kv.Key] = kv.Value.ToString();
            for (int i = 0; i < PieceManager.PieceMap.Length; i++)
            {
                Piece p = PieceManager.PieceMap[i];
                d["cell" + i] = p == null ? "" : p.id + "/" + p.state + "/" + p.type + "/" + p.powerType;
            }
            foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) d["text " + text.transform.parent?.name + "/" + text.name] = text.text;
            for (int i = 0; i < GimmickManager.fixGimmicks.Length; i++) d["fix" + i] = GimmickManager.fixGimmicks[i] == null ? "" : GimmickManager.fixGimmicks[i].state.ToString();
            return d;
        }

        static string[] Changed(Dictionary<string, string> a, Dictionary<string, string> b, ICollection<string> noise)
        {
            return a.Keys.Union(b.Keys).Where(k => !noise.Contains(k) && (!a.ContainsKey(k) || !b.ContainsKey(k) || a[k] != b[k])).ToArray();
        }

        /// <summary>Keys that change while nobody plays (timers, counters).</summary>
        static HashSet<string> Noise(float seconds)
        {
            var a = Snap();
            EngineLoop.RunSeconds(seconds);
            var b = Snap();
            return new HashSet<string>(Changed(a, b, new string[0]));
        }

        static void Call(Action act, List<string> log)
        {
            try { act(); } catch (Exception e) { lock (log) log.Add("Exception: " + e); }
        }

        /// <summary>Job 20: the leader's skill (card 1: AttributeScoreUp 10) is applied once the board is up.</summary>
        [Fact]
        public void Job20_LeaderSkill_AppliedAtStart()
        {
            Puzzle();
            Assert.True(TorretroSaveDataSchema.instance.leadSkillActivated);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<AttributeScoreUp>());
            Assert.Empty(Thrown(0).Where(l => l.Contains("GameScene.Skill")));
        }

        /// <summary>Job 20: the leader card's skill, from its prefab with the values it holds, changes what a swap scores: the same first
        /// swap on the same board (same seed) under 朝倉's score up (two members of her attribute) and under 日向's evi up.</summary>
        [Fact]
        public void Job20_TwoLeaderSkillsScoreTheSameSwapDifferently()
        {
            int Score(int leader)
            {
                FreshRun();
                Program.Boot(server.BaseUrl, "puzzle_debug");
                var members = SceneDataManager.Instance.StageData.party.member;
                int at = Array.FindIndex(members, m => m.uuid == leader);
                (members[0].uuid, members[at].uuid) = (members[at].uuid, members[0].uuid);
                Assert.True(Until(() => GridManager.mapCreate && GameManager.curState == GameState.Playing, 60));
                Program.Run("wait 5");
                PuzzleTests.Drag(PuzzleTests.Swap(true));
                return GameManager.action.PuzzleScore;
            }
            int scoreUp = Score(1), eviUp = Score(2);
            Assert.True(scoreUp > eviUp, scoreUp + " vs " + eviUp);
        }

        /// <summary>Every leader skill, chosen by name through SkillManager.Init (the debug selection the stage-select screen uses), runs its
        /// start-of-stage action without an exception and marks the leader skill as used.</summary>
        [Fact]
        public void LeaderSkills_EveryClass_ThroughSkillManagerSelection()
        {
            Puzzle();
            var noise = Noise(3);
            var failed = new List<string>();
            var quiet = new List<string>();
            StageDataManager stage = SceneDataManager.Instance.StageData;
            foreach (Type t in Concrete<LeaderSkill>())
            {
                stage.isLeaderSkillDebug = true;
                stage.leaderskill = t.Name;
                stage.leaderskillnumber = 10;
                TorretroSaveDataSchema.instance.leadSkillActivated = false;
                int mark = log.Count;
                var before = Snap();
                Call(() => GameManager.action.SkillStart(), log);
                bool ran = Until(() => TorretroSaveDataSchema.instance.leadSkillActivated && GameManager.curState == GameState.Playing, 10);
                EngineLoop.RunSeconds(0.5f);
                string[] thrown = Thrown(mark).Where(l => !l.Contains("FileMoveWatcher")).ToArray();
                if (!ran || thrown.Length > 0) failed.Add(t.Name + (ran ? "" : " (never applied)") + " " + string.Join(" | ", thrown.Take(1)));
                else if (Changed(before, Snap(), noise).Length == 0) quiet.Add(t.Name);
                if (GameManager.curState != GameState.Playing) GameManager.SetState(GameState.Playing);
            }
            output.WriteLine("leader skills: " + Concrete<LeaderSkill>().Length + ", failed " + failed.Count + ", no visible change " + quiet.Count + ": " + string.Join(", ", quiet));
            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }

        /// <summary>A member slot's skill button (Skill1-3 of the Puzzle table, ButtonManage with its slot number).</summary>
        static ButtonManage SkillButton(int slot) { return Program.Find("Manager/Skill" + slot).GetComponent<ButtonManage>(); }

        /// <summary>The screen point of a board cell (x * 9 + y).</summary>
        static Vector3 At(int cell) { return Camera.main.WorldToScreenPoint(GridManager.create.GetPieceParent.TransformPoint(new Vector3(cell / 9, cell % 9, 0))); }

        /// <summary>A player's answer to a skill that waits for input: taps on distinct cells, then a stroke down a column and one along a row.</summary>
        static void Answer()
        {
            foreach (int cell in new[] { 40, 20, 60, 11, 69, 31, 49, 2, 78 })
            {
                if (GameManager.curState != GameState.WaitingInputInSkill) return;
                Input.SetPointer(At(cell), true); EngineLoop.Frame(); EngineLoop.Frame();
                Input.SetPointer(At(cell), false); EngineLoop.Frame();
            }
            foreach (int[] stroke in new[] { new[] { 36, 37, 38, 39, 40 }, new[] { 4, 13, 22, 31, 40 }, new[] { 40, 41 } })
            {
                if (GameManager.curState != GameState.WaitingInputInSkill) return;
                foreach (int cell in stroke) { Input.SetPointer(At(cell), true); EngineLoop.Frame(); EngineLoop.Frame(); }
                Input.SetPointer(At(stroke.Last()), false); EngineLoop.Frame();
            }
        }

        /// <summary>Puts the skill class in a member's slot as the card's subSkill.effect would, lets SkillManager.Init load its prefab, presses
        /// that member's skill button and plays it out (answering its input); gives whether it was loaded and fired, its exceptions, and
        /// whether the puzzle came back to Playing.</summary>
        (bool loaded, bool fired, string[] thrown, bool done) Fire(Type skill, int value)
        {
            var subs = StageManager.SubSkill;
            subs[1].systemName = skill.Name;
            subs[1].efValue = value;
            subs[1].restTurn = 0;
            if (GameManager.action.MoveCount < 20) GameManager.action.MoveCount = 20;
            int mark = log.Count, before = UnityEngine.Object.FindObjectsOfType(skill).Length;
            Call(() => GameManager.action.SkillStart(), log);
            EngineLoop.Frame();
            bool loaded = UnityEngine.Object.FindObjectsOfType(skill).Length > before;
            if (!Until(() => GameManager.curState == GameState.Playing, 2)) GameManager.SetState(GameState.Playing);
            if (UnityEngine.Object.FindObjectOfType<ButtonManage>() == null) return (loaded, false, new string[0], false);   // the game has quit the stage
            Call(SkillButton(1).skillact, log);
            bool fired = GameManager.curState != GameState.Playing;
            if (Until(() => GameManager.curState == GameState.WaitingInputInSkill || GameManager.curState == GameState.Playing, 4) && GameManager.curState == GameState.WaitingInputInSkill) Answer();
            bool done = Until(() => GameManager.curState == GameState.Playing, 4);
            Until(() => PieceManager.PieceMap.All(p => p && p.situation == PieceManager.PieceSituation.Ready), 3);   // its drop and turn end
            EngineLoop.RunSeconds(0.3f);
            if (GameManager.curState != GameState.Playing) GameManager.SetState(GameState.Playing);
            foreach (Component clone in UnityEngine.Object.FindObjectsOfType(skill)) UnityEngine.Object.Destroy(clone.gameObject);
            EngineLoop.Frame();   // gone before the next count
            return (loaded, fired, Thrown(mark).Where(l => !l.Contains("FileMoveWatcher")).ToArray(), done);
        }

        /// <summary>Every sub skill is loaded by SkillManager.Init from its prefab (Prefabs/subSkill/&lt;effect&gt;) and fired from the skill button
        /// through SkillManager.IconSubSkill and SubSkillPerformance. Asserted: each is loaded and fired; the ones that throw or don't come
        /// back to Playing are listed (chained skills need their prefab children).</summary>
        [Fact]
        public void SubSkills_EveryClass_FiredFromTheSkillButton()
        {
            void Start()
            {
                Puzzle();
                GameManager.action.TargetScores[0].disappearVal = 100000;   // a target the sweep can't meet: the stage must not clear mid-way
                SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
                SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
            }
            Start();
            var missed = new List<string>();
            var unclean = new List<string>();
            foreach (Type t in Concrete<SubSkill>())
            {
                var (loaded, fired, thrown, done) = Fire(t, 3);
                if (!fired && UnityEngine.Object.FindObjectOfType<GameManager>() == null)
                {
                    // Skills before it left a board with no move that no shuffle mends, and the game quit to the map: the stage again.
                    FreshRun();
                    Start();
                    (loaded, fired, thrown, done) = Fire(t, 3);
                }
                if (!loaded || !fired) missed.Add(t.Name + (loaded ? " (not fired)" : " (not loaded)"));
                else if (!done || thrown.Length > 0) unclean.Add(t.Name + (done ? "" : " (never ended)") + " " + string.Join("", thrown.Take(1)).Split('\n').Take(2).Last().Trim());
            }
            output.WriteLine("sub skills: " + Concrete<SubSkill>().Length + ", unclean " + unclean.Count + "\n" + string.Join("\n", unclean));
            Assert.True(missed.Count == 0, string.Join("\n", missed));
        }

        /// <summary>The catalogue id (PieceInfoDataSchema, read from the server's pieceinfo file) of the first entry that matches.</summary>
        static int Catalogue(Func<PieceInfoDataSchema._pieceInfo, bool> match)
        {
            return PieceInfoDataSchema.instance.info.PieceInfo.Where(e => e.Id != -2 && match(e)).Select(e => e.Id).DefaultIfEmpty(-1).First();
        }

        /// <summary>Turns the piece in a cell into a catalogue entry the way the game's regeneration does (Piece.ChooseClass), or makes
        /// one there as the board is built (PieceManager.PieceInstantiate) when the cell stays empty.</summary>
        static Piece Place(int cell, int id)
        {
            Until(() => PieceManager.PieceMap[cell] != null, 3);
            Piece piece = PieceManager.PieceMap[cell];
            if (piece == null) return PieceManager.action.PieceInstantiate(cell / 9, cell % 9, GridManager.create.GetPieceParent, id);
            piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(id));
            return piece;
        }

        /// <summary>Job 22: a scripted super piece (catalogue 200, SPInfo 200) hit beside it runs its damage script: hp down, hp check;
        /// at hp 0 a sound and its death (the script's last step), which clears it from the board.</summary>
        [Fact]
        public void Job22_SuperPiece_RunsItsDamageScript()
        {
            Puzzle();
            Piece piece = Place(40, 200);
            Assert.IsType<SuperPiece>(piece.theOne);
            int hp = piece.hp;
            GridManager.GridObjDamage(3, 4);
            Assert.Equal(hp - 1, piece.hp);
            Assert.IsType<SuperPiece>(PieceManager.PieceMap[40].theOne);
            GridManager.GridObjDamage(3, 4);
            EngineLoop.RunSeconds(2);
            Assert.False(PieceManager.PieceMap[40]?.theOne is SuperPiece, "the super piece outlived hp 0");
            Assert.Empty(Thrown(0).Where(l => l.Contains("SuperPiece") || l.Contains("ReadPieceAction")));
        }

        /// <summary>A sloth's yawn (SlothAkubi on sloth_controller) ends with the clip's event that puts a piece to sleep
        /// (AnimCallFunc(1) through the piece animator's receiver), which sets the sloth Ready again.</summary>
        [Fact]
        public void Sloth_YawnEvent_PutsAPieceToSleep()
        {
            Puzzle();
            Piece sloth = Place(40, 108);
            int asleep = PieceManager.PieceMap.Count(p => p && p.state == PieceManager.PieceState.sle);
            PieceManager.callEndOfTurn();
            Assert.Equal(PieceManager.PieceSituation.Moving, sloth.situation);
            EngineLoop.RunSeconds(2);
            Assert.Equal(PieceManager.PieceSituation.Ready, sloth.situation);
            Assert.Equal(asleep + 1, PieceManager.PieceMap.Count(p => p && p.state == PieceManager.PieceState.sle));
        }

        /// <summary>Every moving gimmick is made from its catalogue entry's path (Piece.ChooseType_Gimmick, by reflection) and then hit beside
        /// it (GridManager.GridObjDamage), given a turn's end and start and a second of frames. Asserted: each is reachable and made; the
        /// ones whose hooks throw are listed.</summary>
        [Fact]
        public void Gimmicks_EveryClass_CreatedFromCataloguePath()
        {
            Puzzle();
            var notMade = new List<string>();
            var threw = new List<string>();
            const int cell = 40;
            foreach (Type t in Concrete<Gimmick>())
            {
                int id = Catalogue(e => e.Path == t.FullName);
                int mark = log.Count;
                Call(() => Place(cell, id), log);
                if (PieceManager.PieceMap[cell]?.theOne?.GetType() != t) notMade.Add(t.Name + " (id " + id + ")");
                Call(() => GridManager.GridObjDamage(3, 4), log);
                Call(() => { PieceManager.callEndOfTurn(); PieceManager.callBeginOfTurn(); }, log);
                EngineLoop.RunSeconds(1);
                if (Thrown(mark).Length > 0) threw.Add(t.Name + " " + Thrown(mark)[0].Split('\n').Take(2).Last().Trim());
                if (GameManager.curState != GameState.Playing) GameManager.SetState(GameState.Playing);
                Call(() => Place(cell, 1), log);
            }
            output.WriteLine("gimmicks: " + Concrete<Gimmick>().Length + ", threw " + threw.Count + "\n" + string.Join("\n", threw));
            Assert.True(notMade.Count == 0, string.Join("\n", notMade));
        }

        /// <summary>Job 21: a member's sub skill charges over turns (SkillManager.SetSubSkillTurn) and fires from its button
        /// (a random deletion, RandomDelete 5), clears pieces and spends its recast.</summary>
        [Fact]
        public void Job21_SubSkill_ChargedAndFired()
        {
            Puzzle();
            SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
            SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
            var subs = StageManager.SubSkill;
            subs[1].systemName = "RandomDelete";
            subs[1].efValue = 5;
            subs[1].restTurn = 2;
            Call(() => GameManager.action.SkillStart(), log);
            SkillManager.skillMana.SetSubSkillTurn();
            SkillManager.skillMana.SetSubSkillTurn();
            Assert.Equal(0, subs[1].restTurn);
            Assert.True(Program.Find("Manager/Skill1/Ready").activeSelf);
            string board = Program.Board();
            SkillButton(1).skillact();
            Assert.Equal(GameState.Skill, GameManager.curState);
            Assert.Equal(GameManager.action.SubskillRepeat ? subs[1].recastTurn : -1, subs[1].restTurn);
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 8));
            EngineLoop.RunSeconds(2);
            Assert.NotEqual(board, Program.Board());
            Assert.Empty(Thrown(0).Where(l => l.Contains("GameScene.Skill")));
        }

        /// <summary>Job 21: the small cross skills stop at the board's top edge. On a board asleep but for cell 8 (and 9), fired at 8 (tapped,
        /// or the random pick's only candidate) they leave cell 9, the next column's bottom, untouched; spreading colours, they leave 8 too.</summary>
        [Fact]
        public void Job21_CrossSkills_StopAtTheTopEdge()
        {
            foreach (Type skill in new[] { typeof(DesignationDeleteCrossSmall), typeof(RandomDeleteCrossSmall), typeof(RandomInfectionTypeCross) })
            {
                FreshRun();
                Puzzle();
                SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
                SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
                bool infection = skill == typeof(RandomInfectionTypeCross);
                int sleep = Catalogue(e => e.Class == 0 && e.State == (int)PieceManager.PieceState.sle);   // the red one; the next five are the other colours, laid so no two alike meet
                for (int cell = 0; cell < 81; cell++) Place(cell, cell == 8 ? 2 : cell == 9 && infection ? 3 : sleep + (cell / 9 + cell % 9 * 2) % 6);
                string Cell(int i) { Piece p = PieceManager.PieceMap[i]; return p.state + "/" + p.type + "/" + p.situation; }
                string eight = Cell(8), nine = Cell(9);
                var subs = StageManager.SubSkill;
                subs[1].systemName = skill.Name;
                subs[1].efValue = 2;
                subs[1].restTurn = 0;
                Call(() => GameManager.action.SkillStart(), log);
                Until(() => GameManager.curState == GameState.Playing, 2);
                SkillButton(1).skillact();
                if (Until(() => GameManager.curState == GameState.WaitingInputInSkill || GameManager.curState == GameState.Playing, 4) && GameManager.curState == GameState.WaitingInputInSkill)
                {
                    Input.SetPointer(At(8), true); EngineLoop.Frame(); EngineLoop.Frame();
                    Input.SetPointer(At(8), false);
                }
                Assert.True(Until(() => GameManager.curState == GameState.Playing, 4), skill.Name + " never ended");
                Assert.Equal(nine, Cell(9));
                if (infection) Assert.Equal(eight, Cell(8));
            }
        }

        /// <summary>Job 21: a multiplied deletion with effect value 0 fizzles, on its first use, without an exception and clears nothing.</summary>
        [Fact]
        public void Job21_MultiplyDeletes_WithValue0_ClearNothing()
        {
            Puzzle();
            SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
            SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
            foreach (Type skill in new[] { typeof(MultiplyRandomDelete), typeof(MultiplyPieceColorDelete) })
            {
                string board = Program.Board();
                var (_, fired, thrown, done) = Fire(skill, 0);
                Assert.True(thrown.Length == 0 && fired && done, skill.Name + " " + string.Join(" | ", thrown.Take(1)).Split('\n').Take(2).Last().Trim());
                Assert.Equal(board, Program.Board());
            }
        }

        /// <summary>Job 21: BeamYakuzaCrossDelete, loaded once for the stage and used twice, hits on its second use only the lines of the beam
        /// then on the board (cell 8's: cell 7 goes), not the first beam's (cell 40's: cell 76 on its row stays).</summary>
        [Fact]
        public void Job21_BeamCross_SecondUse_HitsOnlyItsOwnLines()
        {
            Puzzle();
            GameManager.action.TargetScores[0].disappearVal = 100000;   // the stage must not clear between the uses
            SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
            SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
            var subs = StageManager.SubSkill;
            subs[1].systemName = nameof(BeamYakuzaCrossDelete);
            subs[1].efValue = 1;
            subs[1].restTurn = 0;
            Call(() => GameManager.action.SkillStart(), log);
            Until(() => GameManager.curState == GameState.Playing, 2);
            int beam = Catalogue(e => e.Path == typeof(BeamDrop).FullName);
            Place(40, beam);
            SkillButton(1).skillact();
            Assert.True(Until(() => GameManager.curState == GameState.Playing && PieceManager.PieceMap.All(p => p && p.situation == PieceManager.PieceSituation.Ready), 15), "the first use never settled");
            Place(40, 1);
            Place(8, beam);
            subs[1].restTurn = 0;
            SkillButton(1).skillact();
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 4), "the second use never ended");
            Assert.Equal(new[] { PieceManager.PieceSituation.Dead, PieceManager.PieceSituation.Ready }, new[] { PieceManager.PieceMap[7].situation, PieceManager.PieceMap[76].situation });
        }

        /// <summary>Job 21: the sub skills that pick plain pieces (TurnDecreaseAndPieceDelete deletes them, coffeeMake turns them into the
        /// catalogue's 204, SwapPieces rotates the tapped ones) find them on the stage's plain board: each, fired from the skill button,
        /// changes the board without an exception.</summary>
        [Fact]
        public void Job21_SkillsThatPickPlainPieces_FindThemOnAPlainBoard()
        {
            Puzzle();
            GameManager.action.TargetScores[0].disappearVal = 100000;   // the stage must not clear between the skills
            SceneDataManager.Instance.StageData.isLeaderSkillDebug = true;
            SceneDataManager.Instance.StageData.leaderskill = nameof(AntiDynamite);
            string Cells() { return string.Join(" ", PieceManager.PieceMap.Select(p => p ? p.id + "/" + p.state + "/" + p.type : ".")); }
            foreach (Type skill in new[] { typeof(TurnDecreaseAndPieceDelete), typeof(coffeeMake), typeof(SwapPieces) })
            {
                string board = Cells();
                int coffee = PieceManager.PieceMap.Count(p => p && p.id == 204);
                var (_, fired, thrown, _) = Fire(skill, 3);
                Assert.True(fired && thrown.Length == 0, skill.Name + " " + string.Join(" | ", thrown.Take(1)).Split('\n').Take(2).Last().Trim());
                if (skill == typeof(coffeeMake)) Assert.Equal(coffee + 3, PieceManager.PieceMap.Count(p => p && p.id == 204));
                Assert.True(board != Cells(), skill.Name + " left the board as it was");
            }
        }

        /// <summary>Job 23: every fixed cell kind (FixCore) made by GimmickManager.InstanceFixGimmick from a catalogue entry of class 2 (or none
        /// for a plain cell), and every piece state (UsualPiece) made by Piece.ChooseClass from a catalogue entry of class 0, through turns.</summary>
        [Fact]
        public void FixedCellsAndPieceStates_EveryClass_FromTheCatalogue()
        {
            Puzzle();
            var failed = new List<string>();
            Transform parent = Program.Find("Manager/fixGimmickParent").transform;
            var fixState = new Dictionary<Type, int> { { typeof(Board), 42 }, { typeof(KeyHole), 15 }, { typeof(Wall), 17 }, { typeof(IceFloor), 150 }, { typeof(Warp), 239 } };
            foreach (Type t in Concrete<FixCore>())
            {
                int id = t == typeof(FixCell) ? -2 : Catalogue(e => e.Class == 2 && fixState.TryGetValue(t, out int s) && e.State == s);
                int mark = log.Count;
                Call(() => GimmickManager.InstanceFixGimmick(4, 4, id, parent), log);
                Call(() => { GimmickManager.callBeginOfTurn(); GimmickManager.callFixGimmickEndOfTurn(); }, log);
                EngineLoop.RunSeconds(0.5f);
                FixCore made = GimmickManager.fixGimmicks[40].theOne;
                if (made == null || made.GetType() != t || Thrown(mark).Length > 0) failed.Add(t.Name + " " + made?.GetType().Name + " " + string.Join(" | ", Thrown(mark).Take(1)));
            }
            var pieceState = new Dictionary<Type, PieceManager.PieceState> {
                { typeof(NormalState), PieceManager.PieceState.normal }, { typeof(ArrowHorizontalState), PieceManager.PieceState.arrowHorizontal },
                { typeof(ArrowVerticalState), PieceManager.PieceState.arrowVertical }, { typeof(BombPieceState), PieceManager.PieceState.bomb },
                { typeof(RainbowPieceState), PieceManager.PieceState.rainbow }, { typeof(EviPieceState), PieceManager.PieceState.eviPiece },
                { typeof(SleepPieceState), PieceManager.PieceState.sle }, { typeof(DynamitePieceState), PieceManager.PieceState.dynaPiece },
                { typeof(FashionPiece), PieceManager.PieceState.fashion_piece }, { typeof(DrunkPieceState), PieceManager.PieceState.drunk_Piece } };
            foreach (Type t in Concrete<UsualPiece>())
            {
                int id = Catalogue(e => e.Class == 0 && pieceState.TryGetValue(t, out var s) && e.State == (int)s);
                int mark = log.Count;
                Piece piece = null;
                Call(() => piece = Place(40, id), log);
                bool made = piece != null && piece.theOne != null && piece.theOne.GetType() == t;
                Call(() => { PieceManager.callEndOfTurn(); PieceManager.callBeginOfTurn(); }, log);
                EngineLoop.RunSeconds(0.5f);
                if (!made || Thrown(mark).Length > 0) failed.Add(t.Name + " (id " + id + ") " + piece?.theOne?.GetType().Name + " " + string.Join(" | ", Thrown(mark).Take(1)));
                if (GameManager.curState != GameState.Playing) GameManager.SetState(GameState.Playing);
            }
            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }

        /// <summary>Exceptions and missing catalogue ids logged since mark, but for the direct start's own (no start-up download:
        /// no kept-files lists for the skill icons, no Live2D model file).</summary>
        string[] Faults(int mark)
        {
            lock (log) return log.Skip(mark).Where(l => (l.StartsWith("Exception") || l.Contains("Puzzle Id Fail")) && !l.Contains("FileMoveWatcher") && !l.Contains("modelJsonRead"))
                .Select(l => string.Join(" ", l.Split('\n').Take(2))).Distinct().ToArray();
        }

        /// <summary>Jobs 22-23: the debug stages (GAME_PUZZLE_STAGE 701 on, 801-803), each started as the Player starts it and played for
        /// some matching swaps: between them their boards hold every moving gimmick class, fixed cell kind and piece state, and none
        /// throws, asks for a catalogue id that isn't there or is lost in them.</summary>
        [Fact]
        public void DebugStages_HoldEveryGimmickCellAndPieceState_AndPlayClean()
        {
            var seen = new HashSet<Type>();
            var faults = new List<string>();
            foreach (Server.StageDef stage in Server.Catalog.DebugStages)
            {
                FreshRun();
                int mark = log.Count;
                Puzzle(stage.Id);
                foreach (Piece p in PieceManager.PieceMap) if (p && p.theOne != null) seen.Add(p.theOne.GetType());
                foreach (FixGimmick f in GimmickManager.fixGimmicks) if (f && f.theOne != null) seen.Add(f.theOne.GetType());
                if (stage.Id == 801) Assert.Contains("|164", Program.Board());
                for (int i = 0; i < 5 && GameManager.curState == GameState.Playing; i++)
                {
                    try { PuzzleTests.Drag(PuzzleTests.Swap(true)); }
                    catch (InvalidOperationException) { Program.Run("key W"); Program.Run("wait 3"); }   // no matching swap: the shuffle key
                }
                if (GameManager.curState == GameState.Lose) faults.Add(stage.Id + ": lost in its first swaps");   // e.g. a little_kuma taking plain pieces for junkies
                faults.AddRange(Faults(mark).Select(f => stage.Id + ": " + f));
            }
            string[] missing = Concrete<Gimmick>().Concat(Concrete<FixCore>()).Concat(Concrete<UsualPiece>()).Where(t => !seen.Contains(t)).Select(t => t.Name).ToArray();
            Assert.True(missing.Length == 0, "on no board: " + string.Join(", ", missing));
            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }

        /// <summary>A boss's action ends by its clip's event (boss_controller's EndAnim, AnimCallFunc(8003)): TeacherMakoto
        /// (stage 714), at the end of a turn, puts pieces to sleep and is Ready again, well before the turn's 30 s watchdog.</summary>
        [Fact]
        public void BossAction_EndsByItsAnimationEvent()
        {
            Puzzle(714);
            Piece boss = PieceManager.PieceMap.First(p => p && p.theOne is TeacherMakoto);
            boss.theOne.EndOfTurn();
            Assert.True(Until(() => boss.situation == PieceManager.PieceSituation.Ready, 2), "the boss stayed in " + boss.situation);
            Assert.Contains(PieceManager.PieceMap, p => p && p.State == PieceManager.PieceState.sle);
        }

        /// <summary>A friend boss that clears a kind of piece (FriendImaoji2 flame, FriendKyousuke spirit, FriendMaki milk), hit
        /// beside it and given its own turn's end (Maki drinks after its walk), clears it while another cell of the board is empty
        /// (mid-cascade), without an exception.</summary>
        [Fact]
        public void FriendBosses_ClearTheirPiece_WithAnEmptyCellOnTheBoard()
        {
            Puzzle();
            foreach (var (boss, kind) in new[] { (typeof(FriendImaoji2), PieceManager.PieceState.flame),
                (typeof(FriendKyousuke), PieceManager.PieceState.spirit), (typeof(FriendMaki), PieceManager.PieceState.milk) })
            {
                Piece friend = Place(40, Catalogue(e => e.Path == boss.FullName));
                Assert.Equal(kind, Place(76, Catalogue(e => e.State == (int)kind)).state);
                PieceManager.PieceMap[4].Delete(true);
                int mark = log.Count;
                Call(() => { GridManager.GridObjDamage(3, 4); friend.theOne.EndOfTurn(); }, log);
                EngineLoop.RunSeconds(3);
                Assert.Empty(Thrown(mark));
                Assert.DoesNotContain(PieceManager.PieceMap, p => p && p.state == kind);
            }
        }

        /// <summary>FriendMaki hit in a turn with no milk on the board ends its turn's walk Ready, so the drop does not wait on it.</summary>
        [Fact]
        public void FriendMaki_HitWithNoMilkOnTheBoard_IsReadyAfterItsWalk()
        {
            Puzzle();
            Piece maki = Place(40, Catalogue(e => e.Path == typeof(FriendMaki).FullName));
            Call(() => { GridManager.GridObjDamage(3, 4); maki.theOne.EndOfTurn(); }, log);
            Assert.True(Until(() => maki.situation == PieceManager.PieceSituation.Ready, 2), "Maki stayed in " + maki.situation);
        }

        /// <summary>ArakidaFes (stage 705) turns its neighbours into candy floss at every fifth turn's end (Skill0) and, hit down to
        /// Hp 15, reads every cell for goldfish and shooting galleries (Skill1, Skill2), while a neighbour's cell is empty, without an exception.</summary>
        [Fact]
        public void ArakidaFes_ActsWithAnEmptyCellBesideIt()
        {
            Puzzle();
            Piece boss = Place(40, Catalogue(e => e.Path == typeof(ArakidaFes).FullName));
            PieceManager.PieceMap[39].Delete(true);
            int mark = log.Count;
            for (int turn = 0; turn < 5; turn++) Call(() => { boss.theOne.BeginOfTurn(); boss.theOne.EndOfTurn(); }, log);
            EngineLoop.RunSeconds(2);
            Assert.Equal((int)PieceManager.SummonType.wataame1, PieceManager.PieceMap[41].id);
            boss.theOne.Hp = 16;
            Call(() => GridManager.GridObjDamage(3, 4), log);
            EngineLoop.RunSeconds(2);
            Assert.Equal(15, boss.theOne.Hp);
            Assert.Empty(Thrown(mark));
        }

        /// <summary>A ghost (stage 703) deleted during its fade still ends the fade, whose callback (Piece.AlphaChange) calls back
        /// the pooled piece's theOne, now null: as DOTween's safe mode, that is a warning, and another piece's fade ends in the same frame.</summary>
        [Fact]
        public void GhostDeletedMidFade_OtherFadesStillEnd()
        {
            Puzzle();
            Piece ghost = Place(40, Catalogue(e => e.Path == typeof(Ghost).FullName)), other = PieceManager.PieceMap[0];
            ghost.AlphaChange(1);
            float end = other.render.material.color.a - 1f;
            other.AlphaChange(1, true);
            ghost.Delete(true);
            int mark = log.Count;
            Assert.True(Until(() => { lock (log) return log.Skip(mark).Any(l => l.Contains("NullReferenceException")); }, 2), "the ghost's fade never ended");
            Assert.Equal(end, other.render.color.a);
            Assert.Empty(Thrown(mark));
        }

        /// <summary>A hit measure (stage 711) lays a segment, the catalogue's entry 314, on the cell beyond it.</summary>
        [Fact]
        public void Measure_LaysItsSegmentFromTheCatalogue()
        {
            Puzzle(711);
            int at = Array.FindIndex(PieceManager.PieceMap, p => p && p.theOne is Measure);
            PieceManager.PieceMap[at].theOne.Damage(0, 0);
            Program.Run("wait 1");
            Assert.Equal(314, PieceManager.PieceMap[at + 1].id);
        }

        /// <summary>The fashion monster's attack (stage 708, its animation's event 8003) turns plain pieces into fashion pieces,
        /// the catalogue's entries 303-308 by colour.</summary>
        [Fact]
        public void FashionMonster_TurnsPiecesIntoTheCataloguesFashionPieces()
        {
            Puzzle(708);
            PieceManager.PieceMap.First(p => p && p.theOne is FashionMonster).theOne.AnimCallFunc(8003);
            Piece[] turned = PieceManager.PieceMap.Where(p => p && p.State == PieceManager.PieceState.fashion_piece).ToArray();
            Assert.NotEmpty(turned);
            Assert.All(turned, p => Assert.Equal(303 + (int)p.Type, p.id));
        }

        /// <summary>Job 13: an evi piece (stage 802), when it goes, adds its acquisition to the stage's evi and its counter.</summary>
        [Fact]
        public void EviPiece_AddsItsAcquisitionToTheEvi()
        {
            Puzzle(802);
            Piece evi = PieceManager.PieceMap.First(p => p && p.theOne is EviPieceState);
            evi.theOne.PieceAction();
            Assert.Equal(evi.theOne.Acquisition, GameManager.action.EviCount);
            Assert.Equal(evi.theOne.Acquisition.ToString(), Program.Find("Manager/eviRender").GetComponent<UnityEngine.UI.Text>().text);
        }

        /// <summary>Job 15: every weather, as a skill or boss sets it (PieceManager.SetTenki), on stage 803's board of water, snow and
        /// frozen pieces: each changes pieces into catalogue entries that exist, without an exception.</summary>
        [Fact]
        public void Weathers_EveryKind_ChangePiecesIntoCatalogueEntries()
        {
            Puzzle(803);
            var quiet = new List<string>();
            int mark = log.Count;
            string[] kinds = (string[])typeof(PieceManager).GetField("tenkiList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PieceManager.action);
            for (int kind = 1; kind < kinds.Length; kind++)
            {
                string before = Program.Board();
                Call(() => PieceManager.action.SetTenki(kind), log);
                Until(() => GameManager.curState == GameState.Playing && PieceManager.PieceMap.All(p => p && p.situation == PieceManager.PieceSituation.Ready), 10);
                if (Program.Board() == before) quiet.Add(kinds[kind]);
            }
            Assert.Empty(quiet);
            Assert.Empty(Faults(mark));
        }

        /// <summary>Job 24: a player short of the tutorial's last step gets the first puzzle's tutorial (PuzzleTutorial) before play: the
        /// how-to slide, then the guide's two lines, a tap each.</summary>
        [Fact]
        public void Job24_PuzzleTutorial_BeforeTheFirstPuzzle()
        {
            Program.Boot(server.BaseUrl, "puzzle_debug");
            SceneDataManager.Instance.PlayerData.isTutorial = 0;
            Assert.True(Until(() => Program.Find("Manager/puzzleTutorialwin").activeSelf, 60), "no tutorial");
            var said = new List<string>();
            for (int tap = 0; tap < 6; tap++)
            {
                EngineLoop.RunSeconds(1.5f);
                if (!Program.Find("Manager/puzzleTutorialwin").activeSelf) break;
                said.Add(Program.Find("Manager/puzzleTutorialwin/win/ChibiCharaTrans/serif").GetComponent<UnityEngine.UI.Text>().text);
                Program.Run("tap 640,360");
            }
            Assert.Equal(new[] { "", "ピースを入れかえて3つ並べよう", "目標をそろえたらクリアだよ" }, said);
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 30), "the puzzle never started");
        }

        /// <summary>Jobs 18 and 24: a stage with gimmicks names its tutorial slides (stage 106: the cloud's); they show before its
        /// first move, a tap each, and again from the pause window's gimmick tutorial button; a stage with none greys that button.</summary>
        [Fact]
        public void Job24_GimmickTutorial_BeforePlayAndFromThePauseWindow()
        {
            Boot(106);
            GameObject slides = Program.Find("Manager/tutorialCtrl/SlideRoot");
            Assert.True(Until(() => slides.activeSelf, 60), "no slides before play");
            Assert.Equal(new[] { "gimmick_tutorial_cloud" }, StageManager.gimTutorial);
            Program.Run("wait 0.5");
            Assert.False(Reachable("Manager/ShopButtons/heartButton") || Reachable("Manager/PauseButton"));   // the slides cover the screen
            Program.Run("tap 640,360");
            Assert.False(slides.activeSelf);
            Assert.True(Until(() => GameManager.curState == GameState.Playing, 30));

            Program.Run("wait 3");   // the leader's cut-in covers the screen
            Assert.True(Reachable("Manager/ShopButtons/heartButton"));
            Program.Run("tap Manager/PauseButton");
            Program.Run("tap Manager/Pause/pauseWinAnim/GimmickTutorial");
            Program.Run("wait 0.5");
            Assert.True(slides.activeSelf);
            Assert.Equal(GameState.Tutorial, GameManager.curState);
            Assert.False(Reachable("Manager/Pause/pauseWinAnim/Resume"));
            Program.Run("tap 640,360");
            Assert.False(slides.activeSelf);
            Program.Run("tap Manager/Pause/pauseWinAnim/Resume");
            Assert.Equal(GameState.Playing, GameManager.curState);

            FreshRun();
            Puzzle(101);
            Assert.True(Program.Find("Manager/Pause/pauseWinAnim/GimmickTutorial").GetComponent<ButtonAnimation>().realDisable);
        }

        /// <summary>Kujyo (stage 711), hit to hp 25, sends at its turn's end five donuts (PieceManager.Black, BlackDonutsMove)
        /// to the move count, each taking a move; hit to hp 20 at 3 moves, they take the last and lose the stage. No donut stays on the board.</summary>
        [Fact]
        public void Kujyo_DonutsTakeMoves_AndLoseTheStageAtZero()
        {
            Puzzle(711);
            Piece boss = PieceManager.PieceMap.First(p => p && p.theOne is Kujyo);
            int moves = GameManager.action.MoveCount;
            boss.theOne.Damage(0, 0);
            boss.theOne.EndOfTurn();
            EngineLoop.RunSeconds(4);
            Assert.Equal(moves - 5, GameManager.action.MoveCount);
            boss.theOne.BeginOfTurn();
            boss.theOne.Hp = 21;
            boss.theOne.Damage(0, 0);
            GameManager.action.MoveCount = 3 - GameManager.action.MoveCount;
            boss.theOne.EndOfTurn();
            EngineLoop.RunSeconds(4);
            Assert.Equal(GameState.Lose, GameManager.curState);
            Assert.DoesNotContain(GridManager.create.GetPieceParent.Cast<Transform>(), t => t.name.StartsWith("Black"));
        }

        /// <summary>Job 22: Santa steps toward the house at each tonakai that reaches it (Tonakai.MoveToLocation), the second too: its swap's
        /// end (EndSwapAnimation) and its step's end free it for the next.</summary>
        [Fact]
        public void Santa_StepsTowardTheHouse_AtEachTonakai()
        {
            Puzzle();
            Piece santa = Place(36, Catalogue(e => e.Path == typeof(Santa).FullName));
            Place(44, Catalogue(e => e.Path == typeof(House).FullName));
            foreach (int step in new[] { 37, 38 })
            {
                Place(10, Catalogue(e => e.Path == typeof(Tonakai).FullName));
                GridManager.GridObjDamage(1, 2);
                EngineLoop.RunSeconds(3);
                Assert.Same(santa, PieceManager.PieceMap[step]);
            }
        }

        /// <summary>Job 22: Kaname, hit from Hp 11 to 10, spills two oil pieces at its animation's event (8003); a second hit in the same
        /// turn spills no more.</summary>
        [Fact]
        public void Kaname_SpillsItsOilOnce_AtHp10()
        {
            Puzzle();
            Piece boss = Place(40, Catalogue(e => e.Path == typeof(Kaname).FullName));
            boss.theOne.Hp = 11;
            for (int hit = 0; hit < 2; hit++) { GridManager.GridObjDamage(3, 4); EngineLoop.RunSeconds(2); }
            Assert.Equal(9, boss.theOne.Hp);
            Assert.Equal(2, PieceManager.PieceMap.Count(p => p && p.theOne is Oil));
        }

        /// <summary>Job 22: a frozen tile (catalogue 233) in column 7 melts into a normal piece at the turn's end beside a flame in column 8.</summary>
        [Fact]
        public void FrozenTile_MeltsBesideAFlameInTheLastColumn()
        {
            Puzzle();
            Place(7, 233);
            Place(8, 161);
            PieceManager.callEndOfTurn();
            EngineLoop.RunSeconds(1);
            Assert.Equal(PieceManager.PieceState.normal, PieceManager.PieceMap[7].state);
        }

        /// <summary>Job 22: pieces bosses turn at their animation's event (Miyase's magma at its fifth turn's end, Maki's dynamite at Hp 30, id 56,
        /// which the catalogue lacks: 44 stands in; Otani's heart bombs, Makoto's clouds) keep their own cell's Position, not the boss's.</summary>
        [Fact]
        public void Bosses_PiecesTheyTurn_KeepTheirOwnCell()
        {
            Puzzle();
            foreach (Type t in new[] { typeof(Miyase), typeof(Maki), typeof(Otani), typeof(Makoto) })
            {
                Piece boss = Place(40, Catalogue(e => e.Path == t.FullName));
                boss.theOne.Hp = 31;
                for (int turn = 0; turn < 5; turn++)
                {
                    PieceManager.callBeginOfTurn();
                    if (turn == 0) GridManager.GridObjDamage(3, 4);
                    PieceManager.callEndOfTurn();
                    EngineLoop.RunSeconds(2);
                }
                Until(() => PieceManager.PieceMap.All(p => !p || p.situation == PieceManager.PieceSituation.Ready), 3);
                foreach (int i in Enumerable.Range(0, 81).Where(i => PieceManager.PieceMap[i]))
                    Assert.True(PieceManager.PieceMap[i].Position == new Vector3(i / 9, i % 9), t.Name + ": cell " + i + " at " + PieceManager.PieceMap[i].Position);
                Place(Array.IndexOf(PieceManager.PieceMap, boss), 1);
            }
        }

        /// <summary>Job 22: bosses that act on a plain piece find one on the stage's plain board: the witch, at every second turn's end
        /// (ImameMove), hops onto one; Miyase, hit from Hp 11 to 10, puts plain pieces to sleep at its animation's event (RandomSleepPiece).</summary>
        [Fact]
        public void Bosses_ActOnPlainPieces()
        {
            Puzzle();
            Piece witch = Place(40, Catalogue(e => e.Path == typeof(Witch).FullName));
            for (int turn = 0; turn < 2; turn++) { PieceManager.callBeginOfTurn(); PieceManager.callEndOfTurn(); EngineLoop.RunSeconds(2); }
            Assert.NotEqual(40, Array.IndexOf(PieceManager.PieceMap, witch));
            Place(Array.IndexOf(PieceManager.PieceMap, witch), 1);

            Piece miyase = Place(40, Catalogue(e => e.Path == typeof(Miyase).FullName));
            int asleep = PieceManager.PieceMap.Count(p => p && p.state == PieceManager.PieceState.sle);
            miyase.theOne.Hp = 11;
            GridManager.GridObjDamage(3, 4);
            EngineLoop.RunSeconds(2);
            Assert.True(PieceManager.PieceMap.Count(p => p && p.state == PieceManager.PieceState.sle) > asleep, "no piece went to sleep");
        }

        /// <summary>Job 22: the cherry boss's bar (stage 706, BigBossRender) shows its one-digit Hp, 1, on the ones digit, the tens hidden.</summary>
        [Fact]
        public void BossCherry_ShowsAOneDigitHpOnTheOnesDigit()
        {
            Puzzle(706);
            Transform bar = PieceManager.PieceMap.First(p => p && p.theOne is BossCherry).GetComponentInChildren<BigBossRender>().transform;
            Assert.Equal("Sprite1", bar.Find("num2").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(Vector3.zero, bar.Find("num1").localScale);
        }

        /// <summary>The bowl's and the cacao tree's counters (stage 706: particles 239 and 217, HotelNumRender) show the
        /// items each needs (sprite n, then 6 + n); a flour that reaches the bowl (the flight's end, AnimCallFunc(99)) lowers the bowl's.</summary>
        [Fact]
        public void Collectors_ShowTheItemsTheyNeed_OnTheirCounters()
        {
            Puzzle(706);
            string Shown<T>() where T : Gimmick
            {
                Transform n = PieceManager.PieceMap.First(p => p && p.theOne is T).GetComponentInChildren<HotelNumRender>().transform;
                return n.Find("num1").GetComponent<SpriteRenderer>().sprite.name + " " + n.Find("num2").GetComponent<SpriteRenderer>().sprite.name;
            }
            Assert.Equal("Sprite3 Sprite9", Shown<CacaoTree>());
            Assert.Equal("Sprite5 Sprite11", Shown<Bowl>());
            Piece flour = Place(46, Catalogue(e => e.Path == typeof(Flour).FullName));
            flour.theOne.Damage(0, 0);
            EngineLoop.RunSeconds(1.5f);   // its flight to the bowl
            Assert.Equal("Sprite4 Sprite11", Shown<Bowl>());
        }
    }
}
