/*
 * Holds static lookup tables that turn a character index into resource paths for its cut-in, name
 * and lines sprites and into a rarity, and turn a rarity into a last-scene name and a flash-sprite
 * path, plus a table of party sprite paths. The first Awake of any instance fills every table
 * once, guarded by a static flag, so all instances share the data and it survives scene loads. The
 * Add methods extend the tables afterwards. Each getter returns the entry for its key, or logs an
 * error and returns the entry for index 0 or RareLevel.N when the key is missing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gacha
{
    public class Gacha2Dictionaries : MonoBehaviour
    {
        /// <summary>
        /// Numbering starts at 1, so R is 2, SR 3, SSR 4 and UR 5, and casting 0 to RareLevel gives
        /// no named member.
        /// </summary>
        public enum RareLevel
        {
            N = 1, R, SR, SSR, UR
        }

        /// <summary>
        /// The tables are static, so every component instance reads and writes the same
        /// dictionaries.
        /// </summary>
        private static Dictionary<int, string> characterpath = new Dictionary<int, string>();
        private static Dictionary<int, string> namepath = new Dictionary<int, string>();
        private static Dictionary<int, string> linepath = new Dictionary<int, string>();
        /// <summary>
        /// Keys 0 and 1 both map to N, so two character indexes share the lowest rarity.
        /// </summary>
        private static Dictionary<int, RareLevel> rareLevelName = new Dictionary<int, RareLevel>();
        /// <summary>
        /// UR maps to an empty string here and in particlepath, so a UR lookup finds its key and
        /// returns "" rather than the N fallback.
        /// </summary>
        private static Dictionary<RareLevel, string> lastscenepath = new Dictionary<RareLevel, string>();
        private static Dictionary<RareLevel, string> particlepath = new Dictionary<RareLevel, string>();
        private static Dictionary<int, string> partypath = new Dictionary<int, string>();
        /// <summary>
        /// Static, so only the first Awake in the whole process fills the tables; later instances
        /// skip the block.
        /// </summary>
        static private bool sett = false;

        private void Awake()
        {
            // Without this guard a second instance's Awake would call Dictionary.Add with keys
            // that already exist and throw ArgumentException.
            if (!sett)
            {
                characterpath.Add(0, "Gacha/Sprites/Character/character0");
                characterpath.Add(1, "Gacha/Sprites/Character/character1");
                characterpath.Add(2, "Gacha/Sprites/Character/natsume_r1_cutin");
                characterpath.Add(3, "Gacha/Sprites/Character/natsume_sr1_cutin");
                characterpath.Add(4, "Gacha/Sprites/Character/seki_r1_cutin");
                characterpath.Add(5, "Gacha/Sprites/Character/seki_r2_cutin");

                namepath.Add(0, "Gacha/Sprites/Charactername/name01");
                namepath.Add(1, "Gacha/Sprites/Charactername/name01");
                namepath.Add(2, "Gacha/Sprites/Charactername/name01");
                namepath.Add(3, "Gacha/Sprites/Charactername/name01");
                namepath.Add(4, "Gacha/Sprites/Charactername/name01");
                namepath.Add(5, "Gacha/Sprites/Charactername/name01");

                linepath.Add(0, "Gacha/Sprites/Lines/aoyama_sr1_lines");
                linepath.Add(1, "Gacha/Sprites/Lines/aoyama_sr2_lines");
                linepath.Add(2, "Gacha/Sprites/Lines/aoyama_ssr1_lines");
                linepath.Add(3, "Gacha/Sprites/Lines/asagiri_sr1_lines");
                linepath.Add(4, "Gacha/Sprites/Lines/asagiri_sr2_lines");
                linepath.Add(5, "Gacha/Sprites/Lines/asagiri_ssr1_lines");

                rareLevelName.Add(0, RareLevel.N);
                rareLevelName.Add(1, RareLevel.N);
                rareLevelName.Add(2, RareLevel.R);
                rareLevelName.Add(3, RareLevel.SR);
                rareLevelName.Add(4, RareLevel.SSR);
                rareLevelName.Add(5, RareLevel.UR);

                lastscenepath.Add(RareLevel.N, "LastSceneNormal");
                lastscenepath.Add(RareLevel.R, "LastSceneRare");
                lastscenepath.Add(RareLevel.SR, "LastSceneSuperRare");
                lastscenepath.Add(RareLevel.SSR, "LastSceneUltraRare");
                lastscenepath.Add(RareLevel.UR, string.Empty);

                particlepath.Add(RareLevel.N, "Gacha/Sprites/normal_flash/N_000");
                particlepath.Add(RareLevel.R, "Gacha/Sprites/rare_flash/R_000");
                particlepath.Add(RareLevel.SR, "Gacha/Sprites/srare_flash/SR_000");
                particlepath.Add(RareLevel.SSR, "Gacha/Sprites/ssrare_flash/SSR_000");
                particlepath.Add(RareLevel.UR, string.Empty);

                partypath.Add(0, "Gacha/Sprites/Party/0");
                partypath.Add(1, "Gacha/Sprites/Party/1");
                partypath.Add(2, "Gacha/Sprites/Party/2");
                partypath.Add(3, "Gacha/Sprites/Party/3");
                partypath.Add(4, "Gacha/Sprites/Party/4");
                partypath.Add(5, "Gacha/Sprites/Party/5");
                partypath.Add(6, "Gacha/Sprites/Party/6");
                partypath.Add(7, "Gacha/Sprites/Party/7");
                partypath.Add(8, "Gacha/Sprites/Party/8");
                partypath.Add(9, "Gacha/Sprites/Party/9");
                partypath.Add(10, "Gacha/Sprites/Party/10");
                partypath.Add(11, "Gacha/Sprites/Party/11");
                // Set only after every Add has run; if an Add* call made before this Awake already
                // inserted one of these keys, Add throws first and the flag stays false.
                sett = true;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on an existing key, so these methods can only
        /// add new keys, and they must run after Awake, because Awake adds keys 0 to 5 (0 to 11 for
        /// party paths) itself.
        /// </summary>
        public static void AddCharacterpath(int i, string str)
        {
            characterpath.Add(i, str);
        }

        public static void AddNamepath(int i, string str)
        {
            namepath.Add(i, str);
        }

        public static void AddRareLevelName(int i, RareLevel level)
        {
            rareLevelName.Add(i, level);
        }

        public static void AddLastscenepath(RareLevel level, string str)
        {
            lastscenepath.Add(level, str);
        }

        public static void AddParticlepath(RareLevel level, string str)
        {
            particlepath.Add(level, str);
        }

        public static void AddPartypath(int i, string str)
        {
            partypath.Add(i, str);
        }

        /// <summary>
        /// Only logs an error and does not throw, so the calling getter goes on to return its
        /// fallback entry.
        /// </summary>
        private static void NoKeyExcep(string str)
        {
            Debug.LogError("Dictionary " + str + " does not contain the key");
        }

        /// <summary>
        /// Characterpath(9) logs "Dictionary characterpath does not contain the key" and returns
        /// the entry for 0. If key 0 is also absent, the indexer throws KeyNotFoundException.
        /// </summary>
        public static string Characterpath(int i)
        {
            if (characterpath.ContainsKey(i))
            {
                return characterpath[i];
            }
            else
            {
                NoKeyExcep("characterpath");
                return characterpath[0];
            }
        }

        public static string Namepath(int i)
        {
            if (namepath.ContainsKey(i))
            {
                return namepath[i];
            }
            else
            {
                NoKeyExcep("namepath");
                return namepath[0];
            }
        }

        /// <summary>
        /// linepath has no Add method in this class, so it only ever holds the six entries that
        /// Awake adds.
        /// </summary>
        public static string Linepath(int i)
        {
            if (linepath.ContainsKey(i))
            {
                return linepath[i];
            }
            else
            {
                NoKeyExcep("linepath");
                return linepath[0];
            }
        }

        /// <summary>
        /// A missing index falls back to the rarity of index 0, which Awake sets to N.
        /// </summary>
        public static RareLevel RareLevelName(int i)
        {
            if (rareLevelName.ContainsKey(i))
            {
                return rareLevelName[i];
            }
            else
            {
                NoKeyExcep("rareLevelName");
                return rareLevelName[0];
            }
        }

        /// <summary>
        /// Only a level that was never added falls back to the N scene name. UR is present and
        /// returns its empty string.
        /// </summary>
        public static string Lastscenepath(RareLevel level)
        {
            if (lastscenepath.ContainsKey(level))
            {
                return lastscenepath[level];
            }
            else
            {
                NoKeyExcep("lastscenepath");
                return lastscenepath[RareLevel.N];
            }
        }

        public static string Particlepath(RareLevel level)
        {
            if (particlepath.ContainsKey(level))
            {
                return particlepath[level];
            }
            else
            {
                NoKeyExcep("particlepath");
                return particlepath[RareLevel.N];
            }
        }

        /// <summary>
        /// Awake fills keys 0 to 11, so Partypath(12) logs an error and returns the path for 0.
        /// </summary>
        public static string Partypath(int i)
        {
            if (partypath.ContainsKey(i))
            {
                return partypath[i];
            }
            else
            {
                NoKeyExcep("partypath");
                return partypath[0];
            }
        }
    }
}
