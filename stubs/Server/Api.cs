// Stand-in game API: each handler reads the form's uid/did and params JSON and answers from the player's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameServer
    {
        readonly Dictionary<string, PlayerState> players = new Dictionary<string, PlayerState>();
        readonly Dictionary<string, string> didToUid = new Dictionary<string, string>();
        int nextUid = 100001;

        // Statuses the game's GameErrorProcess knows.
        const int TransferIdWrong = 20000, TransferPasswordWrong = 20001, TransferIdUsed = 20002, BadValue = 30000,
            EviShort = 30001, CrystalShort = 30002, ContinueCrystalShort = 40001, StoryEviShort = 50001,
            HeartShort = 60001, GachaCrystalShort = 60002, BlockCrystalShort = 60004, MaintenanceStatus = 99999;

        /// <summary>Finds the player of a uid; an unknown uid (a saved one from an earlier run) gets a new player.</summary>
        public PlayerState Player(string uid)
        {
            PlayerState p;
            if (!players.TryGetValue(uid, out p)) players[uid] = p = new PlayerState(uid, Seed(uid));
            return p;
        }

        static int Seed(string s) { int h = 17; foreach (char c in s) h = h * 31 + c; return h; }

        PlayerState NewPlayer()
        {
            string uid = (nextUid++).ToString();
            while (players.ContainsKey(uid)) uid = (nextUid++).ToString();
            return Player(uid);
        }

        JsonObject CallApi(string name, Dictionary<string, string> form)
        {
            if (Maintenance)
                return new JsonObject { ["status"] = MaintenanceStatus, ["manite_flag"] = 1, ["maintenanceDesc"] = "ただいまメンテナンス中です。",
                    ["maintenanceOpenedTime"] = Stamp(DateTime.Now.Date), ["maintenanceClosedTime"] = Stamp(DateTime.Now.Date.AddDays(1)) };
            string text;
            JsonNode prm = null;
            if (form.TryGetValue("params", out text) && !string.IsNullOrEmpty(text))
                try { prm = JsonNode.Parse(text); } catch (Exception) { }
            string uid;
            form.TryGetValue("uid", out uid);
            string did;
            form.TryGetValue("did", out did);
            if (name == "maintenanceAPI") return Ok(new JsonObject { ["manite_flag"] = 0 });
            // homeAPI: not posted by the first commit's code; the same home data as loginAPI for a known uid.
            if (name == "loginAPI" || name == "homeAPI") return Login(uid, did, prm);
            if (name == "transferAPI") return Transfer(did, prm);
            if (string.IsNullOrEmpty(uid)) return Err(BadValue);
            var p = Player(uid);
            p.CureHearts();
            switch (name)
            {
                case "transferSettingAPI": return TransferSetting(p, prm);
                case "playerNameAPI":
                    p.Nick = S(prm, "playerName"); p.LastName = S(prm, "lastName"); p.FirstName = S(prm, "firstName");
                    return Ok(new JsonObject { ["player"] = PlayerJson(p) });
                case "partyListAPI": return PartyList(p);
                case "partyAPI": return SetParty(p, prm);
                case "favoriteAPI": return Favorite(p, prm);
                case "homeBackgroundAPI":
                    p.BackgroundId = I(prm, "backgroundId", p.BackgroundId);
                    return Ok(new JsonObject { ["player"] = PlayerJson(p) });
                case "homeCharacterAPI":
                    // The game sends the card's name and its character's id; partyListAPI answers the home card's id (the owned card's uuid).
                    p.HomeCharacterName = S(prm, "characterCardName"); p.HomeCharacterId = p.Cards.First(c => c.Def.SystemName == p.HomeCharacterName).Uuid;
                    return Ok(new JsonObject { ["player"] = PlayerJson(p) });
                case "cureHeartTimeAPI": return Ok(new JsonObject { ["player"] = PlayerJson(p) });
                case "manageListAPI": return Ok(new JsonObject { ["manageList"] = Arr(p.Messages.Select(m => PresentJson(m, true))) });
                case "presentListAPI": return Ok(new JsonObject { ["presentList"] = Arr(p.Presents.Select(m => PresentJson(m, false))) });
                case "manageGetAPI": return ClaimMessages(p, prm);
                case "presentGetAPI": return ClaimPresents(p, prm);
                case "eventRankingAPI": return Ranking(p, prm);
                case "shopAPI": return ShopList(prm);
                case "paymentBeforeAPI": return PaymentBefore(p, prm);
                case "paymentAPI": return Payment(p, prm);
                case "worldMapAPI": return WorldMap();
                case "mapAPI": return MapState(p, I(prm, "mapId", 1));
                case "blockReleaseAPI": return BlockRelease(p, prm);
                case "puzzleStartAPI": return PuzzleStart(p, prm);
                case "puzzleResultAPI": return PuzzleResult(p, prm);
                case "puzzleContinueAPI": return PuzzleContinue(p);
                case "puzzleGameOrverAPI": p.PlayingStage = 0; return Ok(new JsonObject { ["player"] = PlayerJson(p) });
                case "gachaStartAPI": return Gacha(p, prm);
                case "characterAPI": return CharacterList(p);
                case "scenarioAPI": return ScenarioList(p, I(prm, "characterId", 1));
                case "storyAPI": return StoryList(p, I(prm, "scenarioId"));
                case "storyStartReadingAPI": return StoryStart(p, prm);
                case "storyFinishReadingAPI": return StoryFinish(p, prm);
                case "storyBulkBuyAPI": return StoryBulkBuy(p, prm);
            }
            return Err(BadValue);
        }

        #region helpers
        static JsonObject Ok(JsonObject o = null) { o = o ?? new JsonObject(); o["status"] = 0; return o; }
        static JsonObject Err(int status) { return new JsonObject { ["status"] = status }; }
        static JsonArray Arr(IEnumerable<JsonNode> items) { var a = new JsonArray(); foreach (var i in items) a.Add(i); return a; }
        static string Stamp(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        static int I(JsonNode n, string k, int d = 0)
        {
            var v = (n as JsonObject)?[k];
            int r;
            return v != null && int.TryParse(v.ToString(), out r) ? r : d;
        }

        static string S(JsonNode n, string k) { return (n as JsonObject)?[k]?.ToString() ?? ""; }

        static List<int> Ints(JsonNode n, string k)
        {
            var l = new List<int>();
            var v = (n as JsonObject)?[k];
            int r;
            if (v is JsonArray a) { foreach (var x in a) if (x != null && int.TryParse(x.ToString(), out r)) l.Add(r); }
            else if (v != null && int.TryParse(v.ToString(), out r)) l.Add(r);
            return l;
        }

        static JsonObject PlayerJson(PlayerState p)
        {
            int stars = p.Stages.Values.Sum(s => s.Star);
            return new JsonObject
            {
                ["uid"] = p.Uid, ["firstName"] = p.FirstName, ["lastName"] = p.LastName, ["name"] = p.Nick,
                ["birthMonth"] = p.BirthMonth.ToString(), ["birthDay"] = p.BirthDay.ToString(),
                ["crystal"] = p.Crystal, ["evi"] = p.Evi, ["heart"] = p.Heart, ["heart_cure_now"] = Math.Min(p.Heart, PlayerState.HeartMax),
                ["heartCureTime"] = Stamp(p.HeartCureTime), ["heartCureSeconds"] = PlayerState.HeartCureSeconds,
                ["eventPoint"] = p.EventPoint, ["costEventPoint"] = p.CostEventPoint, ["event_point"] = p.EventPoint,
                ["stageNow"] = p.Stages.Count(s => s.Value.Clear == 1), ["start"] = stars,
                ["homeCharacterName"] = p.HomeCharacterName, ["homeCharacterId"] = p.HomeCharacterId, ["backgroundId"] = p.BackgroundId,
            };
        }

        static JsonObject Skill(int id, string name, string effect, int value, int recast, int type, string gimmicks = null)
        {
            var o = new JsonObject { ["id"] = id, ["name"] = name, ["desc"] = name + " (" + value + ")", ["level"] = 1, ["effect"] = effect,
                ["type"] = type, ["value"] = value, ["recast"] = recast, ["icon"] = effect + "_icon" };
            // Sub skills: the stage gimmicks (stage_gimic_id) the skill copes with; "0" copes with any stage.
            if (gimmicks != null) o["gimic_id"] = gimmicks;
            return o;
        }

        /// <summary>A card as the game reads it; "id" and "uuid" are both the card's unique number.</summary>
        static JsonObject CardJson(OwnedCard c)
        {
            var d = c.Def;
            return new JsonObject
            {
                ["uuid"] = c.Uuid, ["id"] = c.Uuid, ["createdTime"] = Stamp(c.Created).Replace('-', '/'), ["affiliation"] = d.Affiliation,
                ["name"] = d.Name, ["systemName"] = d.SystemName, ["characterId"] = d.CharacterId, ["storyStatus"] = 1,
                ["rarity"] = d.Rarity, ["level"] = c.Level, ["levelMax"] = 20 + 10 * d.Rarity, ["exp"] = c.Exp,
                ["expNext"] = c.Level * 100, ["expStart"] = (c.Level - 1) * 100, ["overlapCount"] = c.OverlapCount,
                ["subSkill"] = Skill(d.Id, d.SubName, d.SubEffect, d.SubValue, d.SubRecast, 1, d.Rarity >= 3 ? "60" : "0"),
                ["leaderSkill"] = Skill(d.Id, d.LeaderName, d.LeaderEffect, d.LeaderValue, 0, 2),
                ["skill_wave_file"] = d.SystemName + "_skill", ["sub_voice"] = d.SystemName + "_sub",
                ["card_scenario_level"] = d.ScenarioLevel, ["card_scenario_title"] = "kizuna_" + d.SystemName,
                ["voice_scenario_level"] = d.VoiceLevel, ["voice_scenario_title"] = "voice_" + d.SystemName,
                ["favorite"] = c.Favorite, ["event_icon_name"] = "", ["event_skill_id"] = 0,
            };
        }

        static JsonArray PartiesJson(PlayerState p)
        {
            var a = new JsonArray();
            for (int i = 0; i < p.Parties.Length; i++)
                a.Add(new JsonObject { ["no"] = i + 1, ["member"] = Arr(p.Parties[i].Select((u, j) => (JsonNode)new JsonObject { ["uuid"] = u, ["isLeader"] = j == 0 ? 1 : 0 })) });
            return a;
        }
        #endregion

        #region account and home
        JsonObject Login(string uid, string did, JsonNode prm)
        {
            PlayerState p;
            string known;
            if (!string.IsNullOrEmpty(uid)) p = Player(uid);
            else if (!string.IsNullOrEmpty(did) && didToUid.TryGetValue(did, out known)) p = Player(known);
            else
            {
                p = NewPlayer();
                p.FirstName = S(prm, "firstName"); p.LastName = S(prm, "lastName"); p.Nick = S(prm, "playerName");
                p.BirthMonth = I(prm, "birthMonth", 1); p.BirthDay = I(prm, "birthDay", 1);
            }
            if (!string.IsNullOrEmpty(did)) { p.Did = did; didToUid[did] = p.Uid; }
            p.CureHearts();
            p.SendCards();
            return Ok(new JsonObject
            {
                ["uid"] = p.Uid, ["did"] = p.Did ?? "", ["player"] = PlayerJson(p),
                ["gacha"] = Arr(Catalog.Gachas.Where(g => g.Id != 2 || p.InGachaTutorial).Select(g => (JsonNode)new JsonObject { ["id"] = g.Id, ["type"] = g.Type, ["fileName"] = g.FileName,
                    ["detail"] = g.Detail, ["price1"] = g.Price1, ["price10"] = g.Price10, ["tab"] = g.Tab })),
                ["events"] = new JsonArray(
                    new JsonObject { ["fileName"] = "event_banner_1", ["transitionId"] = 2, ["type"] = 1, ["is_decoration"] = 0, ["eventImage"] = "event_point_1", ["event_info"] = "event_info_1" },
                    new JsonObject { ["fileName"] = "gacha_banner_1", ["transitionId"] = 1, ["type"] = 2, ["is_decoration"] = 0, ["eventImage"] = "", ["event_info"] = "" },
                    new JsonObject { ["fileName"] = "story_banner_2", ["transitionId"] = 2, ["type"] = 3, ["is_decoration"] = 0, ["eventImage"] = "", ["event_info"] = "" }),
                ["birthCharacterId"] = BirthCharacter(),
                ["notice"] = new JsonArray(new JsonObject { ["id"] = 1, ["type"] = 1, ["defect_flag"] = 0, ["title"] = "サーバーのお知らせ",
                    ["detail"] = "スタンドインのサーバーです。", ["fileName"] = "", ["openedTime"] = Stamp(DateTime.Now.Date), ["sub_title"] = "", ["web_url"] = "" }),
            });
        }

        /// <summary>The server's date for the characters' birthdays: setting GAME_SERVER_DATE (yyyy-MM-dd), or today.</summary>
        public DateTime Today { get; set; } = DateTime.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_DATE"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : DateTime.Today;

        /// <summary>The character whose birthday is the server's date, or -1.</summary>
        int BirthCharacter()
        {
            var c = Catalog.Characters.FirstOrDefault(x => x.BirthMonth == Today.Month && x.BirthDay == Today.Day);
            return c == null ? -1 : c.Id;
        }

        JsonObject Transfer(string did, JsonNode prm)
        {
            string id = S(prm, "transferId"), pw = S(prm, "password");
            var p = players.Values.FirstOrDefault(x => x.TransferId != null && x.TransferId == id);
            if (p == null) return Err(TransferIdWrong);
            if (p.TransferPassword != pw) return Err(TransferPasswordWrong);
            if (p.Did != null) didToUid.Remove(p.Did);
            p.Did = did;
            if (!string.IsNullOrEmpty(did)) didToUid[did] = p.Uid;
            return Ok(new JsonObject { ["uid"] = p.Uid, ["player"] = PlayerJson(p) });
        }

        JsonObject TransferSetting(PlayerState p, JsonNode prm)
        {
            string id = S(prm, "transferId"), pw = S(prm, "password");
            if (id.Length < 6 || pw.Length < 6) return Err(TransferPasswordWrong);
            if (players.Values.Any(x => x != p && x.TransferId == id)) return Err(TransferIdUsed);
            p.TransferId = id; p.TransferPassword = pw;
            return Ok(new JsonObject { ["transferId"] = id });
        }

        JsonObject PartyList(PlayerState p)
        {
            return Ok(new JsonObject
            {
                ["party"] = PartiesJson(p), ["cardList"] = Arr(p.Cards.Select(c => (JsonNode)CardJson(c))),
                ["backgroundList"] = new JsonArray(new JsonObject { ["id"] = 1 }, new JsonObject { ["id"] = 2 }),
                ["homeCharacter"] = new JsonObject { ["id"] = p.HomeCharacterId, ["systemName"] = p.HomeCharacterName },
                ["favorite"] = Arr(p.Cards.Where(c => c.Favorite == 1).Select(c => (JsonNode)c.Uuid)),
            });
        }

        /// <summary>params {party:[{no, member:[{uuid,isLeader}]}]}; a party's leader is stored first.</summary>
        JsonObject SetParty(PlayerState p, JsonNode prm)
        {
            var parties = (prm as JsonObject)?["party"] as JsonArray;
            if (parties == null) return Err(BadValue);
            for (int i = 0; i < parties.Count && i < p.Parties.Length; i++)
            {
                var members = parties[i]?["member"] as JsonArray;
                if (members == null) continue;
                var list = new List<int>();
                foreach (var m in members)
                {
                    int u = I(m, "uuid");
                    if (p.Card(u) == null) continue;
                    if (I(m, "isLeader") == 1) list.Insert(0, u); else list.Add(u);
                }
                if (list.Count == 4) p.Parties[i] = list.ToArray();
            }
            return PartyList(p);
        }

        /// <summary>params {member:[ids]}: each listed card's favourite mark is switched.</summary>
        JsonObject Favorite(PlayerState p, JsonNode prm)
        {
            foreach (int u in Ints(prm, "member"))
            {
                var c = p.Card(u);
                if (c != null && (c.Favorite == 1 || p.Cards.Count(x => x.Favorite == 1) < 100)) c.Favorite = 1 - c.Favorite;
            }
            return Ok(new JsonObject { ["favorite"] = Arr(p.Cards.Where(c => c.Favorite == 1).Select(c => (JsonNode)c.Uuid)) });
        }

        static JsonObject PresentJson(Present m, bool message)
        {
            var o = new JsonObject { ["uuid"] = m.Uuid, ["id"] = m.Id, ["type"] = m.Type, ["count"] = m.Count, ["title"] = m.Title,
                ["desc"] = m.Desc, ["system_name"] = m.SystemName, ["jpn_name"] = m.JpnName };
            if (message) { o["isPresent"] = m.Claimed; o["openedTime"] = Stamp(m.Time); }
            else o["grantTime"] = Stamp(m.Time);
            return o;
        }

        /// <summary>Messages stay in the list, marked received; their contents are given once.</summary>
        JsonObject ClaimMessages(PlayerState p, JsonNode prm)
        {
            bool all = I(prm, "isAll") == 1;
            var ids = Ints(prm, "uuid");
            foreach (var m in p.Messages)
                if (m.Claimed == 0 && (all || ids.Contains(m.Uuid))) { m.Claimed = 1; p.Grant(m); }
            return Ok(new JsonObject { ["player"] = PlayerJson(p) });
        }

        /// <summary>Presents leave the box when claimed.</summary>
        JsonObject ClaimPresents(PlayerState p, JsonNode prm)
        {
            bool all = I(prm, "isAll") == 1;
            var ids = Ints(prm, "uuid");
            foreach (var m in p.Presents.Where(m => all || ids.Contains(m.Uuid)).ToList()) { p.Grant(m); p.Presents.Remove(m); }
            return Ok(new JsonObject { ["player"] = PlayerJson(p) });
        }

        JsonObject Ranking(PlayerState p, JsonNode prm)
        {
            var rows = players.Values.Select(x => (uid: x.Uid, name: x.Nick, pt: x.EventPoint, sys: x.HomeCharacterName, me: x == p)).ToList();
            rows.Add(("900001", "ライバルA", 5000, "hero2_n1", false));
            rows.Add(("900002", "ライバルB", 1200, "hero3_n1", false));
            rows = rows.OrderByDescending(r => r.pt).ToList();
            Func<int, JsonNode> row = i => new JsonObject { ["rank"] = i + 1, ["uid"] = int.TryParse(rows[i].uid, out int n) ? n : 0, ["playerName"] = rows[i].name,
                ["icon"] = 1, ["eventPoint"] = rows[i].pt.ToString(), ["systemName"] = rows[i].sys, ["isMy"] = rows[i].me ? 1 : 0 };
            int mine = rows.FindIndex(r => r.me);
            return Ok(new JsonObject
            {
                ["eventId"] = I(prm, "eventId"),
                ["top"] = Arr(Enumerable.Range(0, Math.Min(10, rows.Count)).Select(row)),
                ["my"] = new JsonArray(row(mine)),
                ["bonus"] = new JsonArray(
                    new JsonObject { ["rankFrom"] = 1, ["rankTo"] = 1, ["bonusName"] = "夕凪 [祭]", ["bounsDesc"] = "1位の報酬", ["bonusId"] = 6, ["bonusType"] = 1, ["bonusCount"] = 1, ["systemName"] = "hero3_sr1" },
                    new JsonObject { ["rankFrom"] = 2, ["rankTo"] = 100, ["bonusName"] = "クリスタル", ["bounsDesc"] = "2位から100位の報酬", ["bonusId"] = 0, ["bonusType"] = 3, ["bonusCount"] = 10, ["systemName"] = "" }),
            });
        }
        #endregion

        #region shop
        /// <summary>params {goods}: 3 heart shop, 2 evi shop, 1 crystal shop (PurchaseController's numbering).</summary>
        static JsonObject ShopList(JsonNode prm)
        {
            int goods = I(prm, "goods");
            int itemGoods = goods == 3 ? 1 : goods == 2 ? 2 : 3;
            return Ok(new JsonObject { ["shop"] = Arr(Catalog.Shop.Where(s => s.Goods == itemGoods).Select(s => (JsonNode)new JsonObject
                { ["id"] = s.Id, ["goods"] = s.Goods, ["count"] = s.Count, ["price"] = s.Price, ["sale"] = 0 })) });
        }

        static JsonObject PaymentBefore(PlayerState p, JsonNode prm)
        {
            var item = Catalog.Shop.FirstOrDefault(s => s.Id == I(prm, "shopId"));
            if (item == null || item.Goods != 3) return Err(BadValue);
            string tid = "T" + p.Uid + "-" + p.NextTransaction++;
            p.Transactions[tid] = item.Id;
            return Ok(new JsonObject { ["transactionId"] = tid, ["shopId"] = item.Id });
        }

        /// <summary>Hearts and evi cost crystals; crystals need a transaction the store reported paid.</summary>
        JsonObject Payment(PlayerState p, JsonNode prm)
        {
            var item = Catalog.Shop.FirstOrDefault(s => s.Id == I(prm, "shopId"));
            if (item == null) return Err(BadValue);
            if (item.Goods == 3)
            {
                string tid = S(prm, "transactionId");
                int shop;
                if (!StorePaid || !p.Transactions.TryGetValue(tid, out shop) || shop != item.Id) return Err(BadValue);
                p.Transactions.Remove(tid);
                p.Crystal += item.Count;
            }
            else
            {
                if (p.Crystal < item.Price) return Err(CrystalShort);
                p.Crystal -= item.Price;
                if (item.Goods == 1) p.Heart += item.Count; else p.Evi += item.Count;
            }
            return Ok(new JsonObject { ["player"] = PlayerJson(p) });
        }
        #endregion
    }
}
