// Stand-in game API, second part: world map, map, puzzle, gacha and story handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameServer
    {
        #region map
        static JsonObject WorldMap()
        {
            return Ok(new JsonObject { ["world_map"] = Arr(Catalog.Maps.Select((m, i) => (JsonNode)new JsonObject
            {
                ["map_id"] = m.Id, ["is_open"] = 3, ["map_type"] = m.Type == 1 ? 2 : 4, ["sort_order"] = i + 1,
                ["banner_name"] = m.Type == 1 ? "" : "event_banner_" + m.EventId, ["is_new"] = m.Type == 1 ? 0 : 1, ["update_json"] = "",
            }).Concat(Enumerable.Range(Catalog.Maps.Length + 1, 2).Select(id => (JsonNode)new JsonObject   // areas not open yet: is_open 0 (their buttons do nothing); the fourth fills a second container
            {
                ["map_id"] = id, ["is_open"] = 0, ["map_type"] = 4, ["sort_order"] = id,
                ["banner_name"] = "", ["is_new"] = 0, ["update_json"] = "",
            }))) });
        }

        /// <summary>The player's progress on a map; the layout itself is map_data_&lt;id&gt;.json.</summary>
        int storeVersion = 100;

        JsonObject MapState(PlayerState p, int mapId)
        {
            var map = Catalog.Map(mapId);
            if (map == null) return Err(BadValue);
            var stages = Arr(map.Stages.Select(s =>
            {
                var pr = p.Progress(s.Id);
                return (JsonNode)new JsonObject { ["id"] = s.Id, ["isClear"] = pr.Clear, ["hiScore"] = pr.HiScore, ["star"] = pr.Star, ["is_bonus"] = 0 };
            }));
            var blocks = Arr(map.Blocks.Select((b, i) => (JsonNode)new JsonObject { ["id"] = i + 1, ["isRelease"] = p.Blocks.Contains(mapId + "-" + (i + 1)) ? 1 : 0 }));
            var o = new JsonObject { ["map"] = new JsonObject { ["id"] = mapId, ["stage"] = stages, ["block"] = blocks }, ["version"] = new JsonObject { ["version_no"] = storeVersion } };
            o["eventList"] = map.EventId == 0 ? new JsonArray() : new JsonArray(new JsonObject { ["id"] = map.EventId,
                ["event_group_map_in"] = p.EventsSeen.Add(map.EventId) ? 0 : 1,
                ["eventPoint"] = p.EventPoint, ["costEventPoint"] = p.CostEventPoint });
            return Ok(o);
        }

        /// <summary>params {mapId, blockId, isCrystal}: with isCrystal the block's crystals are spent, else its stars are needed.</summary>
        static JsonObject BlockRelease(PlayerState p, JsonNode prm)
        {
            var map = Catalog.Map(I(prm, "mapId"));
            int block = I(prm, "blockId");
            if (map == null || block < 1 || block > map.Blocks.Length) return Err(BadValue);
            var need = map.Blocks[block - 1];
            if (I(prm, "isCrystal") == 1)
            {
                if (p.Crystal < need[1]) return Err(BlockCrystalShort);
                p.Crystal -= need[1];
            }
            else if (map.Stages.Sum(s => p.Progress(s.Id).Star) < need[0]) return Err(BadValue);
            p.Blocks.Add(map.Id + "-" + block);
            return Ok(new JsonObject { ["player"] = PlayerJson(p) });
        }
        #endregion

        #region puzzle
        /// <summary>params {party[4 uuid], mapId, stageId, retry}: spends the stage's hearts, except on a resume (retry 1).</summary>
        static JsonObject PuzzleStart(PlayerState p, JsonNode prm)
        {
            var stage = Catalog.Stage(I(prm, "stageId"));
            if (stage == null) return Err(BadValue);
            if (I(prm, "retry") != 1)
            {
                if (p.Heart < stage.CostHeart) return Err(HeartShort);
                p.SpendHeart(stage.CostHeart);
            }
            p.PlayingStage = stage.Id;
            var party = Ints(prm, "party").Select(u => p.Card(u)).Where(c => c != null).Select(c => (JsonNode)CardJson(c));
            return Ok(new JsonObject { ["player"] = PlayerJson(p), ["party"] = Arr(party), ["stageId"] = stage.Id });
        }

        /// <summary>params {party, mapId, stageId, score, evi}: stars from the score, crystals for new stars, exp and a first-clear card.</summary>
        static JsonObject PuzzleResult(PlayerState p, JsonNode prm)
        {
            var stage = Catalog.Stage(I(prm, "stageId"));
            if (stage == null) return Err(BadValue);
            int score = I(prm, "score"), evi = I(prm, "evi");
            var pr = p.Progress(stage.Id);
            int star = stage.Stars.Count(s => score >= s);
            if (star == 0) star = 1;
            int before = pr.Star, crystals = Math.Max(0, star - before);
            bool first = pr.Clear == 0, hi = score > pr.HiScore;
            pr.Clear = 1; pr.Star = Math.Max(before, star); pr.HiScore = Math.Max(pr.HiScore, score);
            if (first && stage == Catalog.Tutorial) p.InGachaTutorial = true;
            p.Crystal += crystals;
            int dropEvi = 10 * star;
            p.Evi += evi + dropEvi;
            var drops = new JsonArray(new JsonObject { ["type"] = 1, ["id"] = "0", ["count"] = dropEvi });
            var def = Catalog.CardBySystemName(stage.DropCard);
            if (first && def != null)
                drops.Add(new JsonObject { ["type"] = 2, ["id"] = p.AddCard(def.Id).Uuid.ToString(), ["count"] = 1 });
            var party = new JsonArray();
            foreach (int u in Ints(prm, "party"))
            {
                var c = p.Card(u);
                if (c == null) continue;
                int lvBefore = c.Level, gain = 30 * star;
                c.Exp += gain;
                c.Level = Math.Min(20 + 10 * c.Def.Rarity, 1 + c.Exp / 100);
                party.Add(new JsonObject { ["uuid"] = u, ["exp"] = gain, ["levelUp"] = new JsonObject { ["level_before"] = lvBefore,
                    ["level"] = c.Level, ["exp"] = c.Exp, ["expNext"] = c.Level * 100, ["expStart"] = (c.Level - 1) * 100 } });
            }
            var map = Catalog.Map(stage.MapId);
            int eventPoint = map != null && map.EventId != 0 ? score / 100 : 0;
            p.EventPoint += eventPoint;
            // Achievements crossed by this clear go to the present box.
            var achieved = Catalog.Achieves.Where(a => eventPoint > 0 && p.EventPoint - eventPoint < a[1] && p.EventPoint >= a[1]).ToList();
            foreach (var a in achieved)
                p.Presents.Add(new Present { Uuid = p.NextPresent++, Type = a[2], Id = a[4], Count = a[3], Title = "イベント達成報酬", Desc = a[1] + "pt達成",
                    SystemName = a[4] != 0 ? Catalog.Card(a[4]).SystemName + "_icons" : "", JpnName = a[4] != 0 ? Catalog.Card(a[4]).Name : "", Time = DateTime.Now });
            p.PlayingStage = 0;
            var result = new JsonObject
            {
                ["get_crystal"] = crystals, ["star"] = before, ["starNow"] = star, ["party"] = party, ["dropItem"] = drops,
                ["isHiScore"] = hi ? 1 : 0, ["cure_heart"] = 0, ["getEventPoint"] = eventPoint, ["skill_bonus"] = 0,
                ["achieveList"] = Arr(achieved.Select(AchieveJson)), ["is_guerrilla"] = stage == Catalog.Guerrilla ? 1 : 0,
                ["guerrilla_prob"] = stage.Id != Catalog.GuerrillaAfter ? new JsonArray() : new JsonArray(new JsonObject
                    { ["stage_name"] = "ゲリラステージ", ["cost_heart"] = Catalog.Guerrilla.CostHeart.ToString(), ["stage_id"] = Catalog.Guerrilla.Id }),
            };
            return Ok(new JsonObject { ["result"] = result, ["player"] = PlayerJson(p), ["cardList"] = Arr(p.Cards.Select(c => (JsonNode)CardJson(c))) });
        }

        static JsonObject PuzzleContinue(PlayerState p)
        {
            var stage = Catalog.Stage(p.PlayingStage);
            int cost = stage != null ? stage.ContinueCrystal : 5;
            if (p.Crystal < cost) return Err(ContinueCrystalShort);
            p.Crystal -= cost;
            return Ok(new JsonObject { ["player"] = PlayerJson(p) });
        }
        #endregion

        #region gacha
        /// <summary>params {gachaId, type, frequency}: draws 1 or 10 cards for evi (a gacha of type 1) or crystals (type 2); a card already owned counts as overlap.</summary>
        static JsonObject Gacha(PlayerState p, JsonNode prm)
        {
            var g = Catalog.Gachas.FirstOrDefault(x => x.Id == I(prm, "gachaId"));
            if (g == null) return Err(BadValue);
            if (g.Id == 2) p.InGachaTutorial = false;
            int n = I(prm, "frequency", 1) >= 10 ? 10 : 1;
            int cost = n == 10 ? g.Price10 : g.Price1;
            if (g.Type == 1)
            {
                if (p.Evi < cost) return Err(EviShort);
                p.Evi -= cost;
            }
            else
            {
                if (p.Crystal < cost) return Err(GachaCrystalShort);
                p.Crystal -= cost;
            }
            var result = new JsonArray();
            var levelUp = new JsonArray();
            for (int i = 0; i < n; i++)
            {
                var def = Catalog.Card(g.Cards[p.Rng.Next(g.Cards.Length)]);
                // A card already owned is not added again: the owned one gains levels (its bond may open a story).
                var had = p.Cards.FirstOrDefault(c => c.CardId == def.Id);
                var card = had ?? p.AddCard(def.Id);
                if (had != null)
                {
                    levelUp.Add(new JsonObject { ["uuid"] = had.Uuid, ["level_before_levelup"] = had.Level });
                    had.OverlapCount++;
                    had.Level = Math.Min(20 + 10 * def.Rarity, had.Level + 5);
                    had.Exp = Math.Max(had.Exp, (had.Level - 1) * 100);
                }
                result.Add(new JsonObject { ["id"] = card.Uuid, ["uuid"] = card.Uuid, ["rarity"] = def.Rarity, ["systemName"] = def.SystemName,
                    ["linesFile"] = def.SystemName, ["waveFile"] = def.SystemName + "_gacha_voice", ["isOverlap"] = had != null ? 1 : 0 });
            }
            return Ok(new JsonObject { ["player"] = PlayerJson(p), ["result"] = result, ["levelUp"] = levelUp,
                ["cardList"] = Arr(p.Cards.Select(c => (JsonNode)CardJson(c))) });
        }
        #endregion

        #region story
        /// <summary>The characters, and the running event (the event map's) with its opening dialogue, which the list plays on its first visit.</summary>
        static JsonObject CharacterList(PlayerState p)
        {
            var ev = Catalog.Maps.FirstOrDefault(m => m.EventId != 0);
            return Ok(new JsonObject
            {
                ["character"] = Arr(Catalog.Characters.Select(c => (JsonNode)new JsonObject { ["id"] = c.Id, ["systemName"] = c.SystemName,
                    ["storyStatus"] = p.Cards.Any(x => x.Def.CharacterId == c.Id) ? 1 : 0, ["sort_order"] = c.Id, ["isNew"] = 0 })),
                ["eventList"] = ev == null ? new JsonArray() : new JsonArray(new JsonObject { ["event_dialogue"] = "event_" + ev.EventId + "_in",
                    ["event_group_character_in"] = p.CharacterEventsSeen.Add(ev.EventId) ? 0 : 1 }),
            });
        }

        static int ScenarioIntimacy(PlayerState p, int scenarioId) { int v; return p.Intimacy.TryGetValue(scenarioId, out v) ? v : 0; }

        static JsonObject ScenarioList(PlayerState p, int characterId)
        {
            Func<ScenarioDef, JsonNode> row = s => new JsonObject
            {
                ["id"] = s.Id, ["title"] = s.Title, ["titleJpn"] = s.Title, ["popular"] = 0, ["intimacy"] = ScenarioIntimacy(p, s.Id),
                ["fileName"] = s.FileName, ["galleryCharacter"] = Catalog.Characters[s.CharacterId - 1].SystemName, ["backgroundFile"] = "story_bg_1",
                ["galleryCount"] = 3, ["deliveryTime"] = Stamp(DateTime.Now.Date), ["isNew"] = 0, ["summary"] = s.Title + "のお話。", ["isOpen"] = 1,
            };
            var mine = Catalog.Scenarios.Where(s => s.CharacterId == characterId).ToList();
            return Ok(new JsonObject { ["scenario"] = new JsonObject { ["main"] = Arr(mine.Where(s => s.Kind == 0).Select(row)),
                ["bonds"] = Arr(mine.Where(s => s.Kind == 1).Select(row)), ["event"] = Arr(mine.Where(s => s.Kind == 2).Select(row)) } });
        }

        static JsonObject EventStoryPoint(PlayerState p) { return new JsonObject { ["event_point"] = p.EventPoint, ["cost_event_point"] = p.CostEventPoint }; }

        static JsonObject StoryList(PlayerState p, int scenarioId)
        {
            var stories = Catalog.Stories.Where(s => s.ScenarioId == scenarioId).Select(s => (JsonNode)new JsonObject
            {
                ["id"] = s.Id, ["no"] = s.No, ["type"] = 1, ["cost"] = p.StoriesBought.Contains(s.Id) ? 0 : s.Cost, ["costType"] = 1,
                ["isRead"] = p.StoriesRead.Contains(s.Id) ? 1 : 0,
                // Episodes open in order: an unread one is new (readable) once the one before it is read; otherwise it is locked.
                ["isNew"] = !p.StoriesRead.Contains(s.Id) && (s.No == 1 || p.StoriesRead.Contains(s.Id - 1)) ? 1 : 0, ["isStill"] = s.No == 3 ? 1 : 0, ["intimacy"] = 10 * s.No,
                ["cost_file_name"] = "evi_icon", ["cost_file_name_jp"] = "エビ", ["stillFile"] = "still_" + s.Id, ["startFile"] = s.StartFile, ["show_flag"] = 1,
            });
            return Ok(new JsonObject { ["story"] = Arr(stories), ["event_story_point"] = EventStoryPoint(p), ["review"] = p.ReviewAsked ? 0 : 1,
                ["player"] = new JsonObject { ["evi"] = p.Evi, ["event_point"] = p.EventPoint, ["costEventPoint"] = p.CostEventPoint } });
        }

        /// <summary>params {scenarioId, storyId}: an unbought episode costs its evi.</summary>
        static JsonObject StoryStart(PlayerState p, JsonNode prm)
        {
            var s = Catalog.Story(I(prm, "storyId"));
            if (s == null) return Err(BadValue);
            if (!p.StoriesBought.Contains(s.Id))
            {
                if (p.Evi < s.Cost) return Err(StoryEviShort);
                p.Evi -= s.Cost;
                p.StoriesBought.Add(s.Id);
            }
            return Ok(new JsonObject { ["player"] = PlayerJson(p), ["event_story_point"] = EventStoryPoint(p),
                ["story"] = new JsonObject { ["id"] = s.Id, ["startFile"] = s.StartFile, ["intimacy"] = ScenarioIntimacy(p, s.ScenarioId) } });
        }

        /// <summary>params {characterId, scenarioId, storyId, intimacy}: marks the episode read and adds the intimacy once.</summary>
        static JsonObject StoryFinish(PlayerState p, JsonNode prm)
        {
            var s = Catalog.Story(I(prm, "storyId"));
            if (s == null) return Err(BadValue);
            if (p.StoriesRead.Add(s.Id)) p.Intimacy[s.ScenarioId] = ScenarioIntimacy(p, s.ScenarioId) + I(prm, "intimacy", 10);
            p.ReviewAsked = true;   // the review storyAPI asked for is shown at this end, the player's first finished episode
            return Ok(new JsonObject { ["player"] = PlayerJson(p), ["story"] = new JsonObject { ["id"] = s.Id, ["intimacy"] = ScenarioIntimacy(p, s.ScenarioId) } });
        }

        static JsonObject StoryBulkBuy(PlayerState p, JsonNode prm)
        {
            int sc = I(prm, "scenarioId");
            var todo = Catalog.Stories.Where(s => s.ScenarioId == sc && !p.StoriesBought.Contains(s.Id)).ToList();
            int cost = todo.Sum(s => s.Cost);
            if (Catalog.Scenario(sc) == null) return Err(BadValue);
            if (p.Evi < cost) return Err(EviShort);
            p.Evi -= cost;
            foreach (var s in todo) p.StoriesBought.Add(s.Id);
            return Ok(new JsonObject { ["player"] = PlayerJson(p), ["story_bulk_buy"] = new JsonObject { ["scenario_intimacy"] = ScenarioIntimacy(p, sc), ["cost"] = cost } });
        }
        #endregion
    }
}
