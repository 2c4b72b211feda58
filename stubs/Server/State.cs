// Stand-in server's storage: its players kept in a file of a folder (a setting), read at start and written after each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Server
{
    public partial class GameServer
    {
        /// <summary>The folder of the players' file (state.json); null keeps them in memory for the run.</summary>
        public string StateFolder { get; set; }

        static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        class Saved
        {
            public int NextUid;
            public Dictionary<string, PlayerState> Players;
            public Dictionary<string, string> Dids;
        }

        string StateFile { get { return Path.Combine(StateFolder, "state.json"); } }

        void LoadState()
        {
            if (StateFolder == null || !File.Exists(StateFile)) return;
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(StateFile), StateJson);
            nextUid = saved.NextUid;
            foreach (var p in saved.Players)
            {
                p.Value.Rng = new Random(Seed(p.Key) + p.Value.NextUuid);
                players[p.Key] = p.Value;
            }
            foreach (var d in saved.Dids) didToUid[d.Key] = d.Value;
        }

        void SaveState()
        {
            if (StateFolder == null) return;
            Directory.CreateDirectory(StateFolder);
            string text = JsonSerializer.Serialize(new Saved { NextUid = nextUid, Players = players, Dids = didToUid }, StateJson);
            File.WriteAllText(StateFile + ".new", text);
            File.Move(StateFile + ".new", StateFile, true);
        }
    }
}
