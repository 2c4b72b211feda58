// Stand-in server data: debug stages on no map (played with --scene puzzle_debug and GAME_PUZZLE_STAGE) that between them hold every
// moving gimmick class of the piece catalogue, every fixed cell kind and piece state, and the weathers; and the gimmick tutorial slides.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public static partial class Catalog
    {
        /// <summary>The piece catalogue the server serves (pieceinfow*.ssk), by id.</summary>
        static readonly Dictionary<int, JsonNode> Pieces = PieceCatalog.List().ToDictionary(e => (int)e["id"], e => e);

        /// <summary>
        /// 701 on: the moving gimmicks, the lowest catalogue id of each class, twelve a stage in columns 0, 2, 4 and 6 of rows 1, 4
        /// and 7 (a gimmick that lays parts puts them beside it). 801: the fixed cells, a key above the key hole, and the limousine
        /// (its cars take the three cells to its left); 802: the piece states; 803: freezing wind over water, snow and frozen pieces;
        /// 805: the collectors and their items.
        /// </summary>
        public static readonly List<StageDef> DebugStages = BuildDebugStages();

        static List<StageDef> BuildDebugStages()
        {
            var stages = new List<StageDef>();
            int limousine = Id("GameScene.Object.Limousine"), key = Id("GameScene.Object.Key");
            // 82 is the lava (PieceManager.SummonType.magma) that Miyase lays; the magma class keeps its own entry 505 on the stages.
            int[] gimmicks = Pieces.Values.Where(e => (int)e["class"] == 1 && (int)e["id"] != 82).GroupBy(e => (string)e["path"])
                .Select(g => g.Min(e => (int)e["id"])).Where(id => id != limousine).OrderBy(id => id).ToArray();
            int[] slots = { 1, 4, 7, 19, 22, 25, 37, 40, 43, 55, 58, 61 };
            for (int i = 0; i * slots.Length < gimmicks.Length; i++)
            {
                int[] these = gimmicks.Skip(i * slots.Length).Take(slots.Length).ToArray();
                stages.Add(DebugStage(701 + i, these.Select((id, k) => new[] { slots[k], -1, id, -2 }), these));
            }
            // Board, glass, ice floor and wall in row 1; a key hole and a warp's two ends in row 7; the limousine at the end of row 4.
            stages.Add(DebugStage(801, new[] { new[] { 10, 0, -1, 160 }, new[] { 28, 0, -1, 109 }, new[] { 46, 0, -1, 150 }, new[] { 64, 0, -1, 111 },
                new[] { 16, 0, -1, 164 }, new[] { 17, -1, key, -2 }, new[] { 43, 0, -1, 165 }, new[] { 61, 0, -1, 146 }, new[] { 76, -1, limousine, -2 } },
                new[] { 160, 150, 111, 164, 165, limousine }));
            // Sleeping, dynamite, fashion, drunk and evi pieces, and one of each power piece.
            int[] states = { 44, 45, 50, 51, 162, 163, 26, 30, 7, 14, 21, 25 };
            stages.Add(DebugStage(802, states.Select((id, k) => new[] { slots[k], id, -1, -2 }), new[] { 44, 50, 162, 163 }));
            // The freezing wind turns plain pieces into frozen ones and water into frozen water.
            var weather = DebugStage(803, new[] { new[] { 4, -1, 81, -2 }, new[] { 40, -1, 242, -2 }, new[] { 76, -1, 233, -2 }, new[] { 22, -1, 257, -2 } },
                new[] { 81, 242, 233, 257 });
            weather.Weather = 2;
            stages.Add(weather);
            // 805, collectors: a bowl, a cacao tree, a Christmas tree and a hotel in column 1, each with its item two columns right
            // (flour, cacao, a ball, stuff), which a hit sends flying to it; the hotel (which starts at nothing needed, and whose first
            // stuff raises a floor that needs three) has a second stuff in column 5 of row 5.
            int[][] collectors = { new[] { 421, 460 }, new[] { 423, 422 }, new[] { 571, 569 }, new[] { 485, 550 } };
            stages.Add(DebugStage(805, collectors.SelectMany((c, k) => new[] { new[] { 10 + 2 * k, -1, c[0], -2 }, new[] { 28 + 2 * k, -1, c[1], -2 } })
                .Append(new[] { 50, -1, 550, -2 }), new int[0]));
            // 804, no move: the six kinds in diagonals, so no swap lines up three (the game's own check reshuffles it at the start).
            stages.Add(DebugStage(804, Enumerable.Range(0, 81).Select(i => new[] { i, (i / 9 + i % 9) % 6 + 1, -1, -2 }), new int[0]));
            return stages;
        }

        static StageDef DebugStage(int id, IEnumerable<int[]> cells, int[] gimmickIds)
        {
            return new StageDef { Id = id, MapId = 1, No = id % 100, Moves = 30, TargetScore = 100000, TargetId = 0, PieceLimit = 6,
                Cells = cells.ToArray(), GimmickIds = string.Join(",", gimmickIds) };
        }

        static int Id(string path) { return Pieces.Values.Where(e => (string)e["path"] == path).Min(e => (int)e["id"]); }

        /// <summary>A gimmick's tutorial slide (a bundle of the start-up download): gimmick_tutorial_ and its catalogue system name.</summary>
        public static string Slide(int gimmickId) { return "gimmick_tutorial_" + (string)Pieces[gimmickId]["systemName"]; }

        /// <summary>The slides a stage names (its .stg's GimmickTutorial, the map's tutorial list): one per gimmick id it lists.</summary>
        public static string[] Slides(StageDef s)
        {
            return s.GimmickIds.Split(',').Where(g => g.Length > 0).Select(g => Slide(int.Parse(g))).ToArray();
        }
    }
}
