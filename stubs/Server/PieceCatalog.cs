// Stand-in piece catalogue file (pieceinfow*.ssk): the game's Resources/stage/pieceInfo.json written as the marshalled record PieceInfoDataSchema reads.
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    /// <summary>
    /// The record is 8 checksum ints, then 500 entries of 624 bytes (sequential layout, 1-byte chars):
    /// id, class, systemName[25], path[120], (pad to 156) hp, type, state, move, drop, acquisition, limit,
    /// image 9x[21], clip 6x[35], (pad to 584) particle[6], target[4]. Entries past the JSON hold -2s, as the game's own rebuild does.
    /// </summary>
    public static class PieceCatalog
    {
        const int Entries = 500, EntrySize = 624;

        /// <summary>The game's pieceInfo.json, then the hot-fix gimmick (stubs/HotFix, served as DLLProject&lt;ver&gt;.dll): its path names the class
        /// as "namespace#class", which Piece.ChooseType_Gimmick joins for PieceFactroy.getDllGimmickInstace.</summary>
        public static JsonArray List()
        {
            var list = JsonNode.Parse(Encoding.UTF8.GetString(GameServer.Resource("pieceInfo.json")))["pieceInfo"].AsArray();
            list.Add(JsonNode.Parse("{\"id\":574,\"class\":1,\"systemName\":\"hotfix_block\",\"path\":\"HotFix.#Block\",\"hp\":1,\"type\":-1,\"state\":19,\"move\":0,\"drop\":0,\"acquisition\":0,\"limit\":0}"));
            return list;
        }

        public static byte[] Ssk()
        {
            var list = List();
            var data = new byte[32 + Entries * EntrySize];
            long idSum = 0, typeSum = 0, stateSum = 0;
            for (int i = 0; i < Entries; i++)
            {
                var n = i < list.Count ? list[i] : null;
                int at = 32 + i * EntrySize;
                int id = Int(n, "id"), cls = Int(n, "class"), type = Int(n, "type"), state = Int(n, "state");
                idSum += (long)(cls + 1) * id; typeSum += type; stateSum += state;
                Put(data, at, id); Put(data, at + 4, cls);
                Str(data, at + 8, 25, Text(n, "systemName", "-2")); Str(data, at + 33, 120, Text(n, "path", "-2"));
                Put(data, at + 156, Int(n, "hp")); Put(data, at + 160, type); Put(data, at + 164, state); Put(data, at + 168, Int(n, "move"));
                Put(data, at + 172, Int(n, "drop")); Put(data, at + 176, Int(n, "acquisition")); Put(data, at + 180, Int(n, "limit"));
                for (int k = 0; k < 9; k++) Str(data, at + 184 + 21 * k, 21, Item(n, "image", k));
                for (int k = 0; k < 6; k++) Str(data, at + 373 + 35 * k, 35, Item(n, "clip", k, "dummy"));
                for (int k = 0; k < 6; k++) Put(data, at + 584 + 4 * k, Num(n, "part", k));
                for (int k = 0; k < 4; k++) Put(data, at + 608 + 4 * k, Num(n, "target", k));
            }
            // The checksum of PieceInfoDataSchema._pieceInfoData.countValue.
            long t = stateSum + idSum * idSum * Entries - typeSum * typeSum;
            var check = new int[8];
            for (int i = 0; i < 8; i++)
            {
                long curr = t % 255;
                if (t < 255) { check[i] += (int)(t + 7 - i); check[(i + 5) % 8] += (int)(t + 7 - i); t = 0; }
                else { check[i] += (int)(curr + 7 - i); check[(i + 5) % 8] = (int)(curr + 7 - i); }
                t /= 255;
            }
            for (int i = 0; i < 8; i++) Put(data, 4 * i, check[i]);
            return data;
        }

        static int Int(JsonNode n, string k) { var v = n?[k]; return v == null ? -2 : (int)v; }
        static string Text(JsonNode n, string k, string d) { var v = n?[k]; return v == null ? d : (string)v; }

        /// <summary>An image or clip slot; an empty one is "-" (no image), or for a clip "dummy" (AudioManager's default sound, served blank).</summary>
        static string Item(JsonNode n, string k, int i, string none = "-")
        {
            var a = n?[k] as JsonArray;
            string s = a != null && i < a.Count ? (string)a[i] : null;
            return string.IsNullOrEmpty(s) ? none : s;
        }

        /// <summary>Every clip the catalogue names, and "dummy".</summary>
        public static string[] Clips()
        {
            return List().SelectMany(e => (e["clip"] as JsonArray ?? new JsonArray()).Select(c => (string)c)).Where(c => !string.IsNullOrEmpty(c)).Append("dummy").Distinct().ToArray();
        }

        static int Num(JsonNode n, string k, int i) { var a = n?[k] as JsonArray; return a != null && i < a.Count ? (int)a[i] : 0; }

        static void Put(byte[] d, int at, int v) { BitConverter.TryWriteBytes(new Span<byte>(d, at, 4), v); }

        /// <summary>A fixed-size, zero-terminated string (at most size-1 bytes kept).</summary>
        static void Str(byte[] d, int at, int size, string s)
        {
            var b = Encoding.UTF8.GetBytes(s);
            Array.Copy(b, 0, d, at, Math.Min(b.Length, size - 1));
        }
    }
}
