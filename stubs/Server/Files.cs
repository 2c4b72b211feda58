// Stand-in file servers: version manifest, CSV master tables, map data, stage files, puzzle files, gacha pages, assets.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Google.FlatBuffers;

namespace Server
{
    public partial class GameServer
    {
        /// <summary>The app version PieceFactroy applies, which puzVer.txt's lines name: the one the manifest was asked for (a debug build's 1.1.0 before).</summary>
        string appVersion = "1.1.0";

        /// <summary>The file a GET names, by its file name (the folders before it vary by build); null is a 404.</summary>
        byte[] GetFile(string host, string path, string name, out string type)
        {
            type = "text/plain; charset=utf-8";
            Match m;
            if (name.StartsWith("Manifest_") && name.EndsWith(".txt"))
            {
                // The app version asked for here is the one mapAPI reports as the store's ("1.1.0" -> 110: no update prompt).
                int v;
                appVersion = name.Substring(9, name.Length - 13);
                if (int.TryParse(appVersion.Replace(".", ""), out v)) storeVersion = v;
                // API base, storage base, update table "name-era", scenario list "name-era" (era 2: the first character's event and second main
                // scenarios, so a list cached at era 1 is fetched again); LF only.
                return Text(BaseUrl + "api.example/index.php/game/\n" + BaseUrl + "storage.example/\nupdateFileTable-2\nscenarioList-2");
            }
            if (name.EndsWith("_manifest.txt")) return Text("1");
            if (name.EndsWith(".csv")) { var csv = Csv(Regex.Replace(name.Substring(0, name.Length - 4), "-[0-9]+$", "")); return csv == null ? null : Text(csv); }
            if ((m = Regex.Match(name, @"^map_data_([0-9]+)\.json$")).Success)
            {
                var map = Catalog.Map(int.Parse(m.Groups[1].Value));
                type = "application/json";
                return map == null ? null : Text(MapData(map).ToJsonString(JsonOut));
            }
            if ((m = Regex.Match(name, @"^(story_[0-9]+)\.txt$")).Success && path.Contains("utage/")) return Scenario(m.Groups[1].Value);
            if (name == "stgstagetest.stg") name = "stage101.stg";   // GameManager's test-stage path
            if ((m = Regex.Match(name, @"^stage([0-9]+)\.stg$")).Success)
            {
                var stage = Catalog.Stage(int.Parse(m.Groups[1].Value));
                type = "application/octet-stream";
                return stage == null ? null : StageFile(stage);
            }
            // "kind#app version#file version" (PieceFactroy.SetVer reads a cached one back): the piece catalogue, the super-piece scripts and
            // the hot-fix assembly (stubs/HotFix), each newer than the app's built-in "1". The catalogue is at 8 since its cacao and
            // Christmas trees have their own states (192, 141), which their items look for, so a cached earlier one is fetched again.
            if (name == "puzVer.txt") return Text(string.Concat(new[] { "inf#8", "spi#3", "dll#3" }.Select(k => k.Replace("#", "#" + appVersion + "#") + "\n")));
            if (Regex.IsMatch(name, @"^DLLProject.*\.dll$")) { type = "application/octet-stream"; return Resource("Server.DLLProject.dll"); }
            if (Regex.IsMatch(name, @"^pieceinfow.*\.ssk$")) { type = "application/octet-stream"; return PieceCatalog.Ssk(); }
            if (name == "SPInfo.json" || Regex.IsMatch(name, @"^SPIinfo.*\.json$")) return Resource("SPInfo.json");
            if (path.Contains("gacha_data/")) { type = "text/html; charset=utf-8"; return Gacha(name); }
            if (host == "assets-cdn.example")
            {
                // A bundle holds one asset's raw bytes: text assets get their text, art and audio a blank body.
                type = "application/octet-stream";
                string file = Regex.Replace(Path.GetFileNameWithoutExtension(name), "_[0-9]+$", "");
                if (!path.Contains("/")) return null;   // the platform folder itself (a name missing from the file table)
                // Each gimmick id a stage lists, with its slides ("id,slide,", no blank line: StageWindow parses every line).
                if (file == "tutorial_list")
                    return Text(string.Join("\n", Catalog.Maps.SelectMany(m => m.Stages).Append(Catalog.Guerrilla).Concat(Catalog.DebugStages)
                        .SelectMany(st => st.GimmickIds.Split(',')).Where(g => g.Length > 0).Distinct()
                        .Select(g => g + "," + Catalog.Slide(int.Parse(g)) + ",")));
                if (path.StartsWith("Android/dialogue_script/")) return Text(Dialogue(file));
                // A map's background atlas (MapBGAtlas, filled from JSON): the map's background sprite.
                if (path.StartsWith("Android/map/map_atlas_")) return Text("{\"MapBGs\":[\"" + Catalog.Map(int.Parse(file.Substring(10))).Background + "\"]}");
                if (path.StartsWith("Android/dialogue_list/")) return Resource(file + ".json");
                // A model's atlas layout, and its motions in the text motion format (the Cubism 2 stand-in reads "$fps" and tracks).
                if (path.StartsWith("Android/Live2d/") && file.EndsWith("_layout"))
                    return Text("{\"width\":512,\"height\":512,\"frames\":[{\"srcWidth\":256,\"srcHeight\":256,\"x\":0,\"y\":0,\"trimX\":0,\"trimY\":0}]}");
                if (path.StartsWith("Android/Live2d/") && (m = Regex.Match(file, "^(.+)_(idle|" + string.Join("|", Motions) + ")$")).Success && Catalog.CardBySystemName(m.Groups[1].Value) != null)
                    return Text("$fps=30\nPARAM_ANGLE_X=0,15,30,15,0\n");
                var card = Catalog.CardBySystemName(file);
                if (card != null) return Text(Live2dJson(card));
                return Encoding.UTF8.GetBytes("placeholder:" + file);
            }
            return null;
        }

        /// <summary>A model's motion groups: Home's ("every" hour: tap) and the puzzle's (GameManager, GameClearProcess), each a motion of its name.</summary>
        static readonly string[] Motions = { "tap", "result", "chainDouble", "chainMax", "chargeSkill", "lose", "continue" };

        /// <summary>The character file a card's Live2D model starts from (Live2dController.SetLive2d reads every key): its character's model
        /// (the first card's) in the card's texture.</summary>
        static string Live2dJson(CardDef c)
        {
            string chara = Catalog.Characters[c.CharacterId - 1].SystemName;
            Func<string, string, JsonArray> group = (g, f) => new JsonArray(new JsonObject { ["file"] = f, ["sound"] = f, ["script"] = "" });
            var game = new JsonObject();
            foreach (var g in Motions.Skip(1)) game[g] = group(g, g);
            return new JsonObject
            {
                ["modelName"] = chara + "_n1", ["textures"] = c.SystemName, ["idle"] = "idle", ["charaName"] = chara, ["skill"] = "skill",
                ["pose"] = "", ["idleMotion"] = 0, ["kanjiName"] = Catalog.Characters[c.CharacterId - 1].Name,
                ["motions"] = new JsonObject { ["game"] = game, ["home"] = new JsonObject { ["every"] = group("every", "tap") } },   // home: "every" hour
            }.ToJsonString(JsonOut);
        }

        /// <summary>An episode's novel scenario, in the Utage stand-in's text form: three pages, a line each.</summary>
        static byte[] Scenario(string startFile)
        {
            var s = Catalog.Stories.FirstOrDefault(x => x.StartFile == startFile);
            return s == null ? null : Text(string.Join("\n", new[] { 1, 2, 3 }.Select(i => Catalog.Scenario(s.ScenarioId).Title + " 第" + s.No + "話 " + i + "/3")));
        }

        /// <summary>A dialogue script (mainStory): one line, shown on one tap. The first opening story dialogue holds a row of each kind
        /// mDialogueManager reads (order 0 declares BGM number 1; the audio names are dialogueaudiolist's keys).</summary>
        static string Dialogue(string file)
        {
            var rows = file != "utage_dialogue1" ? new[] { Row(1, "左", "吹き出し", "normal", "", 0, file + "：はじまりの日。", "？？？") } : new[]
            {
                Row(0, "", "日常", "", "", 1, "", ""),
                Row(1, "", "背景", "bg_classroom", "", 0, "", ""), Row(1, "", "BGM", "", "", 1, "", ""), Row(1, "左", "キャラクター", "normal", "", 0, "aoi", ""),
                Row(2, "左", "吹き出し", "normal", "", 0, "おはよう、＊名前＊さん。", "アオイ"), Row(2, "", "ボイス", "アオイ01", "", 0, "", ""),
                Row(3, "", "情報", "info1", "", 0, "放課後の教室", ""),
                Row(4, "", "SE", "ドア", "", 0, "", ""), Row(4, "右", "カットイン", "main", "", 0, "aoi", ""),
                Row(5, "", "ポエム", "", "", 0, "はじまりの日。\n桜の下で。", ""),
                Row(6, "", "吹き出し", "", "clear", 0, "", ""), Row(6, "", "BGM", "", "stop", 0, "", ""),
            };
            return new JsonObject { ["param"] = new JsonArray(rows) }.ToJsonString(JsonOut);
        }

        static JsonNode Row(int order, string position, string type, string template, string animation, double wait, string text, string talker)
        {
            return new JsonObject { ["order"] = order, ["position"] = position, ["type"] = type, ["templateName"] = template, ["animation"] = animation,
                ["wait"] = wait, ["text"] = text, ["talker"] = talker };
        }

        static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        internal static byte[] Resource(string name)
        {
            using (var s = typeof(GameServer).Assembly.GetManifestResourceStream(name))
            using (var ms = new MemoryStream()) { s.CopyTo(ms); return ms.ToArray(); }
        }

        static byte[] Gacha(string name)
        {
            var g = Catalog.Gachas.FirstOrDefault(x => x.Detail == name) ?? Catalog.Gachas[0];
            var cards = string.Join("", g.Cards.Select(id => "<li>" + Catalog.Card(id).Name + " (★" + Catalog.Card(id).Rarity + ")</li>"));
            return Text("<html><head><meta charset=\"utf-8\"><title>ガチャ詳細</title></head><body><h1>ガチャ " + g.Id + "</h1><p>1回 " + g.Price1 +
                " / 10回 " + g.Price10 + (g.Type == 1 ? " エビ" : " クリスタル") + "</p><ul>" + cards + "</ul></body></html>");
        }

        /// <summary>MasterTable CSVs: a header of property names, then comma-split rows.</summary>
        static string Csv(string table)
        {
            var sb = new StringBuilder();
            switch (table)
            {
                case "updateFileTable":
                    sb.Append("FileName,Path,Version,Type,DeleteFlag\n");
                    // A card's Live2D character file is at version 2 since it names its character's model, so a cache of version 1 is fetched again.
                    foreach (var f in Catalog.AssetFiles)
                        sb.Append(f[0] + "," + f[1] + "/" + f[0] + "_1," + (f[1] == "Live2d" && Catalog.CardBySystemName(f[0]) != null ? 2 : 1) + "," + f[1] + ",0\n");
                    // The novel's start images (UtageStarterCtrl): each episode's background and the main episodes' titles.
                    foreach (var s in Catalog.Stories.Select(s => s.StartFile).Concat(new[] { 1, 2, 3 }.Select(no => "cover_title_story0" + no)))
                        sb.Append(s + ",story/" + s + "_1,1,story,0\n");
                    // The sub story's stills (episodes 3, as storyAPI says) and profiles; the opening story dialogues and what their rows load.
                    foreach (var f in Catalog.Stories.Where(s => s.No == 3).Select(s => new[] { "still_" + s.Id, "still" })
                        .Concat(Catalog.Characters.Select(c => new[] { c.SystemName + "_chara_profiles", "chara_profiles" }))
                        .Concat(new[] { 1, 2, 3, 4, 5 }.Select(i => new[] { "utage_dialogue" + i, "dialogue_script" }))
                        .Concat(new[] { new[] { "bg_classroom", "dialogue_background" }, new[] { "aoi_normal", "dialogue_character" }, new[] { "cutin_aoi_main", "dialogue_cutin" },
                            new[] { "bgm_daily", "dialogue_sound" }, new[] { "se_door", "dialogue_sound" }, new[] { "voice_aoi_01", "dialogue_sound" } }))
                        sb.Append(f[0] + "," + f[1] + "/" + f[0] + "_1,1," + f[1] + ",0\n");
                    // The sub story's art, read from the cache (CharacterViewCtrl's titles, each character's button and gallery figure, the
                    // scenario banners, the episode buttons and their new ("b") forms, the cost icon, the gallery background), and the
                    // dialogues' character positions and audio names (mDialogueHelper; the same lists as the game's Resources fallback).
                    foreach (var f in Enumerable.Range(1, 13).Select(i => "story_title" + i.ToString("00"))
                        .Concat(Catalog.Characters.SelectMany(c => new[] { c.SystemName, c.SystemName + "_select" })).Concat(Catalog.Scenarios.Select(s => s.FileName))
                        .Concat(new[] { 1, 2, 3 }.SelectMany(no => new[] { "story0" + no, "story0" + no + "b" })).Concat(new[] { "evi_icon", "story_bg_1" }))
                        sb.Append(f + ",story/" + f + "_1,1,story,0\n");
                    foreach (var f in new[] { "charaposlist", "dialogueaudiolist" }) sb.Append(f + ",dialogue_list/" + f + "_1,1,dialogue_list,0\n");
                    // The draw scene's files (Gacha2Manager.LoadAll: balloons, balls, each card's cut-in, name, result icon and its name,
                    // lines and voice) and each card's skill voice (DetailScreen.getVoice): blank art and audio. A skill card's (10 on), but
                    // its cut-in, are fetched when first shown (DeleteFlag 1). The sub-skill trial's card (PuzzleSubSkillDebug) has a cut-in only.
                    foreach (var g in Enumerable.Range(1, 6).Select(i => "gacha_kikyu_" + i).Concat(Catalog.Cards.Select(c => "gacha_tama_" + c.Rarity).Distinct())
                            .Concat(new[] { "aoyama_ssr1_cutin" }).Select(f => new[] { f, "0" })
                        .Concat(Catalog.Cards.SelectMany(c => new[] { "_cutin", "_name", "_iconl", "_iconl_name", "_lines", "_gacha_voice" }
                            .Select(x => new[] { c.SystemName + x, c.Id >= 10 && x != "_cutin" ? "1" : "0" }))))
                        sb.Append(g[0] + ",gacha/" + g[0] + "_1,1,gacha," + g[1] + "\n");
                    foreach (var c in Catalog.Cards) sb.Append(c.SystemName + "_skill,voice/" + c.SystemName + "_skill_1,1,voice,0\n");
                    // Each character's puzzle voices 1-3 (<chara>_puzzle<n>, which the debug menu's gacha preview plays).
                    foreach (var v in Catalog.Characters.SelectMany(ch => new[] { 1, 2, 3 }.Select(n => ch.SystemName + "_puzzle" + n)))
                        sb.Append(v + ",voice/" + v + "_1,1,voice,0\n");
                    // The gimmick tutorial slides of the maps' stages (TutorialManager reads them from the cache).
                    foreach (var slide in Catalog.Maps.SelectMany(m => m.Stages).SelectMany(Catalog.Slides).Distinct())
                        sb.Append(slide + ",puzzle_tutorial/" + slide + "_1,1,puzzle_tutorial,0\n");
                    // The debug stages' slides, fetched when asked (DeleteFlag 1: not in the start-up download, TutorialManager fetches them).
                    foreach (var slide in Catalog.DebugStages.SelectMany(Catalog.Slides).Distinct().Except(Catalog.Maps.SelectMany(m => m.Stages).SelectMany(Catalog.Slides)))
                        sb.Append(slide + ",puzzle_tutorial/" + slide + "_1,1,puzzle_tutorial,1\n");
                    // The puzzle's sounds (PieceManager.LoadSECo reads them from the cache): the weathers', each catalogue clip and "dummy", a clip of no sound.
                    foreach (var se in new[] { "sunny", "santa", "cold_wave", "blizzard", "snow", "warm_day", "rain", "sakura" }.Select(w => w + "_weather1_puzzlese")
                        .Concat(new[] { "warm_day", "cold_wave", "snow" }.Select(w => w + "_weather2_puzzlese")).Concat(PieceCatalog.Clips()))
                        sb.Append(se + ",puzzle_se/" + se + "_1,1,puzzle_se,0\n");
                    // Each card's sub skill voice (GameManager), each map's background atlas (MapCreator), each map stage's target icon (StageWindow)
                    // and closing dialogue (GameClearProcess, on a first clear), and the guerrilla stage's two dialogues (GuerrillaStageWindow).
                    foreach (var c in Catalog.Cards) sb.Append(c.SystemName + "_sub,voice/" + c.SystemName + "_sub_1,1,voice,0\n");
                    // Each card's icons, card art, skill icons, Live2D character file and texture; each character's model (its first card's:
                    // moc prefab, atlas layout, idle and motions, Live2dController.modelJsonRead) and voices. Card art, skill icons, a card's
                    // character file and texture are fetched when first shown (DeleteFlag 1).
                    foreach (var f in Catalog.Cards.SelectMany(c => new[] { new[] { c.SystemName + "_icons", "card_icons", "0" }, new[] { c.SystemName + "_card", "Card", "1" },
                            new[] { c.SubEffect + "_icon", "skill_icon", "1" }, new[] { c.LeaderEffect + "_icon", "skill_icon", "1" },
                            new[] { c.SystemName, "Live2d", "1" }, new[] { "tex_" + c.SystemName, "Live2d", "1" } })
                        .Concat(Catalog.Characters.SelectMany(ch => new[] { "moc_" + ch.SystemName + "_n1_prefab" }.Concat(new[] { "layout", "idle" }.Concat(Motions)
                            .Select(x => ch.SystemName + "_n1_" + x)).Concat(new[] { "skill" }.Concat(Motions).Select(x => ch.SystemName + "_" + x)).Select(x => new[] { x, "Live2d", "0" })))
                        .GroupBy(f => f[0]).Select(g => g.First()).Where(f => Catalog.AssetFiles.All(a => a[0] != f[0])))
                        sb.Append(f[0] + "," + f[1] + "/" + f[0] + "_1,1," + f[1] + "," + f[2] + "\n");
                    foreach (var m in Catalog.Maps) sb.Append("map_atlas_" + m.Id + ",map/map_atlas_" + m.Id + "_1,1,map,0\n");
                    foreach (int t in Catalog.Maps.SelectMany(m => m.Stages).Where(s => s.TargetId > 0).Select(s => s.TargetId).Distinct())
                        sb.Append("map_target_" + t + ",map/map_target_" + t + "_1,1,map,0\n");
                    foreach (var d in Catalog.Maps.SelectMany(m => m.Stages).Select(s => "dia" + s.MapId + "_" + s.No + "b")
                        .Concat(new[] { "a", "b" }.Select(x => "guerrilla_" + Catalog.Guerrilla.Id + x)).Where(d => Catalog.AssetFiles.All(f => f[0] != d)))
                        sb.Append(d + ",dialogue_script/" + d + "_1,1,dialogue_script,0\n");
                    // An event map's images (MapCreator.setEventSprite, the result's point icon, the puzzle's background) and its opening dialogue (MapSceneManager).
                    foreach (var e in Catalog.Maps.Where(m => m.EventId != 0).SelectMany(m => new[] { "_1", "_2", "_achieve_text", "_icon" }
                        .Select(x => new[] { "event_point_" + m.EventId + x, "map" }).Concat(new[] { new[] { "event_bg_" + m.EventId, "map" }, new[] { "event_" + m.EventId + "_in", "dialogue_script" } })))
                        sb.Append(e[0] + "," + e[1] + "/" + e[0] + "_1,1," + e[1] + ",0\n");
                    break;
                case "scenarioList":
                    // Keyed by scenario id (ScenarioButton reads NovelData.scenarioPath[scenario id] as the scenario title).
                    sb.Append("ID,Path\n");
                    foreach (var s in Catalog.Scenarios) sb.Append(s.Id + ",scenario_" + s.Id + "\n");
                    break;
                case "backgroundTable":
                    sb.Append("Id,Morning_file,Evening_file,Night_file,Midnight_file,Jpn_name,Mini_name,Sample_name\n");
                    sb.Append("1,home_bg_1,home_bg_1,home_bg_1,home_bg_1,街角,1_home_bg_mini,home_bg_1\n");
                    sb.Append("2,home_bg_2_m,home_bg_2_e,home_bg_2_n,home_bg_2_mn,海辺,2_home_bg_mini,home_bg_2_m\n");
                    break;
                case "stockDataTable":
                    // One row per FileMoveWatcher list, in its order.
                    sb.Append("FileName,StockCount\nlive2d_texture,30\nCard,40\nskill_icon,50\ncard_icons,50\ndialogue_character,60\n");
                    break;
                default: return null;
            }
            return sb.ToString();
        }

        /// <summary>The master layout read by MapCreator (MapAPIClass shape); progress comes from mapAPI.</summary>
        static JsonObject MapData(MapDef map)
        {
            var stages = new JsonArray();
            for (int i = 0; i < map.Stages.Count; i++)
            {
                var s = map.Stages[i];
                var target = new JsonArray();
                if (s.TargetId > 0) target.Add(new JsonObject { ["id"] = s.TargetId, ["value"] = s.TargetCount });
                stages.Add(new JsonObject
                {
                    ["id"] = s.Id, ["posX"] = (i % 2 == 0 ? -150 : 150), ["posY"] = 200 + 300 * i, ["no"] = s.No,
                    ["type"] = s.Moves > 0 ? 1 : 2, ["limit"] = s.Moves > 0 ? s.Moves : s.Time, ["costHeart"] = s.CostHeart,
                    ["isClear"] = 0, ["isConversation"] = s.Id == 103 ? 1 : 0, ["continue_crystal"] = s.ContinueCrystal, ["isRestart"] = 1,   // stage 103 has a dialogue (dia1_3a/b)
                    ["restart_turn"] = s.RestartTurn, ["hiScore"] = 0, ["star"] = 0, ["dropCard"] = s.DropCard, ["target"] = target,
                    ["is_bonus"] = 0, ["boss_name"] = "", ["next_check_point"] = s.Checkpoint, ["target_message"] = "",
                    ["stage_gimic_id"] = s.GimmickIds, ["main_gimic_id"] = 0, ["idx"] = i,
                });
            }
            var blocks = new JsonArray();
            for (int i = 0; i < map.Blocks.Length; i++)
                blocks.Add(new JsonObject { ["id"] = i + 1, ["posX"] = 0, ["posY"] = 1000 * (i + 1), ["star"] = map.Blocks[i][0],
                    ["crystal"] = map.Blocks[i][1], ["isRelease"] = 0, ["isConversation"] = 0, ["conversationFile"] = "", ["bgm"] = map.Bgm, ["isEndroll"] = map.Id == 1 && i == map.Blocks.Length - 1 ? 1 : 0 });   // map 1 ends with the credits
            var events = new JsonArray();
            if (map.EventId != 0)
                events.Add(new JsonObject { ["id"] = map.EventId, ["eventImage"] = "event_point_" + map.EventId, ["eventPoint"] = 0, ["costEventPoint"] = 0,
                    ["event_dialogue"] = "event_" + map.EventId + "_in", ["event_group_id"] = map.EventId, ["event_group_map_in"] = 0,
                    ["default_bg"] = "event_bg_" + map.EventId, ["default_bgm"] = map.Bgm,
                    ["achieve"] = Arr(Catalog.Achieves.Select(AchieveJson)) });
            return new JsonObject
            {
                ["map"] = new JsonObject { ["map_type"] = map.Type, ["bgm"] = map.Bgm, ["background"] = map.Background, ["stage_count"] = 3,
                    ["character_id"] = map.CharacterId, ["is_long_bg"] = 1, ["isRanking"] = map.EventId != 0 ? 1 : 0, ["isAchieve"] = map.EventId != 0 ? 1 : 0,
                    ["stage"] = stages, ["block"] = blocks },
                ["eventList"] = events, ["status"] = 0,
            };
        }

        static JsonNode AchieveJson(int[] a)
        {
            var card = Catalog.Card(a[4]);
            return new JsonObject { ["id"] = a[0], ["achieve_from"] = a[1], ["bonus_name"] = card != null ? card.Name : "クリスタル",
                ["bonus_desc"] = a[1] + "pt達成", ["bonus_type"] = a[2], ["card_icon_name"] = card != null ? card.SystemName + "_icons" : "", ["bonus_count"] = a[3] };
        }

        /// <summary>
        /// A stage as a FlatBuffer, root table gameStageData (13 int/vector slots; /tmp/brief/stage-layout.md):
        /// 0 MoveCount, 1 TimeCount, 2 TargetScore, 3 StarScore[], 4 ExpRate[], 5 Target[], 6 PieceDrop[], 7 PieceMap[],
        /// 8 Tenkis[], 9 ContinueNum, 10 PieceLimit, 11 DynaCount, 12 GimmickTutorial[].
        /// </summary>
        static byte[] StageFile(StageDef s)
        {
            var b = new FlatBufferBuilder(1024);
            Func<int[], int> table = vals =>
            {
                b.StartTable(vals.Length);
                for (int i = 0; i < vals.Length; i++) b.AddInt(i, vals[i], 0);
                return b.EndTable();
            };
            Func<int[], bool, int> vector = (items, offsets) =>
            {
                b.StartVector(4, items.Length, 4);
                for (int i = items.Length - 1; i >= 0; i--) { if (offsets) b.AddOffset(items[i]); else b.AddInt(items[i]); }
                return b.EndVector().Value;
            };
            // Board: 81 cells, column-major; a plain cell is (piece 0 = random, move gimmick -1, fix gimmick -2).
            var cells = Enumerable.Range(0, 81).Select(i => table((s.Cells.FirstOrDefault(c => c[0] == i) ?? new[] { i, 0, -1, -2 }).Skip(1).ToArray())).ToArray();
            int map = vector(cells, true);
            int drops = vector(Enumerable.Range(1, s.PieceLimit).Select(id => table(new[] { id, 0, id - 1, 20 })).ToArray(), true);
            int targets = vector(s.TargetId > 0 ? new[] { table(new[] { s.TargetId, Math.Max(0, s.TargetState), s.TargetState < 0 ? s.TargetId - 1 : s.TargetType, s.TargetCount }) } : new int[0], true);
            int tenkis = vector(s.Weather >= 0 ? new[] { table(new[] { 0, 20 }), table(new[] { s.Weather, 30 }) } : new int[0], true);
            int stars = vector(s.Stars, false);
            int exps = vector(new[] { 100, 120, 150 }, false);
            int slides = vector(Catalog.Slides(s).Select(n => b.CreateString(n).Value).ToArray(), true);
            b.StartTable(13);
            b.AddInt(0, s.Moves, 0);
            b.AddInt(1, s.Time, 0);
            b.AddInt(2, s.TargetScore, 0);
            b.AddOffset(3, stars, 0);
            b.AddOffset(4, exps, 0);
            b.AddOffset(5, targets, 0);
            b.AddOffset(6, drops, 0);
            b.AddOffset(7, map, 0);
            b.AddOffset(8, tenkis, 0);
            b.AddInt(9, 5, 0);
            b.AddInt(10, s.PieceLimit, 0);
            b.AddInt(11, 10, 0);   // DynaCount: a dynamite piece starts at 10 to 15 turns (DynamitePieceState)
            b.AddOffset(12, slides, 0);
            b.Finish(b.EndTable());
            return b.SizedByteArray();
        }
    }
}
