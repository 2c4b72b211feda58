// Stand-in server state: one player per uid (kept between runs by State.cs).
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Server
{
    public class OwnedCard
    {
        public int Uuid, CardId, Level = 1, Exp, OverlapCount, Favorite;
        public DateTime Created;
        [JsonIgnore] public CardDef Def { get { return Catalog.Card(CardId); } }
    }

    public class Present
    {
        public int Uuid, Type, Id, Count, Claimed;
        public string Title, Desc, SystemName = "", JpnName = "";
        public DateTime Time;
    }

    public class StageProgress { public int Clear, HiScore, Star; }

    public class PlayerState
    {
        public const int HeartMax = 10;
        public const int HeartCureSeconds = 300;

        public string Uid, Did, FirstName = "", LastName = "", Nick = "";
        public int BirthMonth = 1, BirthDay = 1;
        public int Crystal = 60, Evi = 500, Heart = HeartMax, EventPoint, CostEventPoint;
        public DateTime HeartCureTime = DateTime.Now;
        public string TransferId, TransferPassword;
        public int HomeCharacterId = 1, BackgroundId = 1;
        public string HomeCharacterName = "hero1_n1";
        public List<OwnedCard> Cards = new List<OwnedCard>();
        public int[][] Parties = new int[3][];
        public List<Present> Messages = new List<Present>();
        public List<Present> Presents = new List<Present>();
        public Dictionary<int, StageProgress> Stages = new Dictionary<int, StageProgress>();
        public HashSet<string> Blocks = new HashSet<string>();
        /// <summary>Events whose map the player has opened (the first visit plays the event's opening dialogue).</summary>
        public HashSet<int> EventsSeen = new HashSet<int>();
        /// <summary>Events whose opening dialogue the character list has had (characterAPI's event_group_character_in: 0 on the first visit).</summary>
        public HashSet<int> CharacterEventsSeen = new HashSet<int>();
        public HashSet<int> StoriesBought = new HashSet<int>(), StoriesRead = new HashSet<int>();
        public Dictionary<int, int> Intimacy = new Dictionary<int, int>();
        /// <summary>storyAPI asks for a review (review 1) until the player has finished an episode.</summary>
        public bool ReviewAsked;
        public Dictionary<string, int> Transactions = new Dictionary<string, int>();
        public int PlayingStage, NextUuid = 1, NextPresent = 1, NextTransaction = 1;
        /// <summary>Between the tutorial puzzle's clear and the tutorial's free draw (gacha 2): only then is that draw offered.</summary>
        public bool InGachaTutorial;
        [JsonIgnore] public Random Rng;

        /// <summary>A player read back from the server's file.</summary>
        public PlayerState() { }

        public PlayerState(string uid, int seed)
        {
            Uid = uid;
            Rng = new Random(seed);
            for (int id = 1; id <= 5; id++) AddCard(id);
            Parties[0] = new[] { 1, 2, 3, 4 };
            Parties[1] = new[] { 2, 3, 4, 5 };
            Parties[2] = new[] { 3, 4, 5, 1 };
            var now = DateTime.Now;
            Messages.Add(new Present { Uuid = NextPresent++, Type = 0, Title = "ようこそ", Desc = "お知らせです。", Time = now });
            Messages.Add(new Present { Uuid = NextPresent++, Type = 3, Count = 10, Title = "ログインボーナス", Desc = "クリスタル10個", Time = now });
            Presents.Add(new Present { Uuid = NextPresent++, Type = 2, Count = 300, Title = "エビ", Desc = "開始記念", Time = now });
            Presents.Add(new Present { Uuid = NextPresent++, Type = 4, Count = 3, Title = "ハート", Desc = "開始記念", Time = now });
            Presents.Add(new Present { Uuid = NextPresent++, Type = 1, Id = 6, Count = 1, Title = "カード", Desc = "開始記念",
                SystemName = "hero3_sr1_icons", JpnName = Catalog.Card(6).Name, Time = now });
        }

        public OwnedCard AddCard(int cardId)
        {
            var c = new OwnedCard { Uuid = NextUuid++, CardId = cardId, Created = DateTime.Now };
            Cards.Add(c);
            return c;
        }

        /// <summary>Each catalogue card the player has neither held nor been sent waits in the present box.</summary>
        public void SendCards()
        {
            foreach (var d in Catalog.Cards)
                if (!Cards.Exists(c => c.CardId == d.Id) && !Presents.Exists(m => m.Type == 1 && m.Id == d.Id))
                    Presents.Add(new Present { Uuid = NextPresent++, Type = 1, Id = d.Id, Count = 1, Title = "カード", Desc = "カード図鑑",
                        SystemName = d.SystemName + "_icons", JpnName = d.Name, Time = DateTime.Now });
        }

        public OwnedCard Card(int uuid) { foreach (var c in Cards) if (c.Uuid == uuid) return c; return null; }

        /// <summary>Hearts come back one per HeartCureSeconds up to HeartMax.</summary>
        public void CureHearts()
        {
            var now = DateTime.Now;
            if (Heart >= HeartMax) { HeartCureTime = now; return; }
            int n = (int)((now - HeartCureTime).TotalSeconds / HeartCureSeconds);
            if (n <= 0) return;
            Heart = Math.Min(HeartMax, Heart + n);
            HeartCureTime = Heart >= HeartMax ? now : HeartCureTime.AddSeconds(n * HeartCureSeconds);
        }

        public void SpendHeart(int n)
        {
            CureHearts();
            if (Heart >= HeartMax) HeartCureTime = DateTime.Now;
            Heart -= n;
        }

        public StageProgress Progress(int stageId)
        {
            StageProgress p;
            if (!Stages.TryGetValue(stageId, out p)) Stages[stageId] = p = new StageProgress();
            return p;
        }

        /// <summary>Gives a claimed present's contents.</summary>
        public void Grant(Present p)
        {
            switch (p.Type)
            {
                case 1: case 5: for (int i = 0; i < p.Count; i++) AddCard(p.Id); break;
                case 2: Evi += p.Count; break;
                case 3: Crystal += p.Count; break;
                case 4: CureHearts(); Heart += p.Count; break;
            }
        }
    }
}
