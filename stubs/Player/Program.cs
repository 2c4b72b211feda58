// The Unity player's part: starts the stand-in server, boots the first scene, runs frames and takes typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null, first = "Splash";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) first = args[++i];
            }
            // The server keeps its players in a folder (GAME_SERVER_DIR, default <data folder>/server), so a later run knows them.
            string serverDir = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
            var server = new Server.GameServer { StateFolder = Path.GetFullPath(string.IsNullOrEmpty(serverDir) ? Path.Combine(Settings.DataFolder, "server") : serverDir) };
            server.Start();
            try
            {
                Boot(server.BaseUrl, first, first != "Splash");
                TextReader input = script != null ? new StreamReader(script) : Console.In;
                string line;
                while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
                {
                    if (script != null) Console.WriteLine("> " + line);
                    if (!Run(line)) break;
                }
            }
            finally { PlayerPrefs.Save(); server.Stop(); }
            return 0;
        }

        /// <summary>Points the engine at the server, reads the scene table and loads the first scene; a direct start
        /// (another scene than Splash, from the command line) first gets what the Title leaves to the scenes after it.</summary>
        public static void Boot(string serverUrl, string firstScene, bool direct = false)
        {
            Settings.ServerUrl = serverUrl;
            Console.WriteLine("[player] server " + serverUrl + ", data " + Settings.DataFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "scenes"), "*.txt").OrderBy(f => f)) SceneTable.Load(file);
            SceneManager.BuildScenes = SceneTable.Scenes.ToList();
            SceneTable.BuildResident(firstScene);
            if (direct) TitleSetUp();
            SceneManager.Load(firstScene);
            EngineLoop.Frame();
        }

        /// <summary>What the Title's login leaves (TitleManager.prepareDownLoad): the manifest, the file tables and the downloaded
        /// files, and the kept-files lists.</summary>
        static void TitleSetUp()
        {
            var dl = multi.DLManager.Instance;
            bool done = false;
            dl.StartCoroutine(Steps(() => done = true, dl.LoadManifest(), dl.StartDLProcess(), dl.StartDownLoad()));
            for (int i = 0; i < 3600 && !done; i++) EngineLoop.Frame();
            multi.FileMoveWatcher.SetStockProcess();
        }

        static System.Collections.IEnumerator Steps(Action done, params System.Collections.IEnumerator[] steps)
        {
            foreach (var step in steps) yield return step;
            done();
        }

        /// <summary>Runs one typed command; false ends the player.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "scene": Console.Write(Describe()); break;
                    case "frames": EngineLoop.RunFrames(int.Parse(words[1])); break;
                    case "key": Input.PressKey(Enum.Parse<KeyCode>(words[1], true)); EngineLoop.RunFrames(2); break;
                    case "wait": EngineLoop.RunSeconds(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "tap":
                    case "hold":
                        {
                            // A tap presses the screen (Input) and reaches the object under it (EventSystems); a hold keeps it pressed for its seconds.
                            // What the press reaches is decided as it lands, before the frame's scripts see it (a slide that a press closes still covers).
                            GameObject target = words[1].Contains(",") && !words[1].Contains("/") ? null : Find(words[1]);
                            Vector3 at = target == null ? (Vector3)Point(words[1]) : Camera.main != null ? Camera.main.WorldToScreenPoint(target.transform.position) : target.transform.position;
                            float hold = words[0] == "hold" ? float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture) : 0f;
                            bool reachable = target != null && PointerDriver.Reachable(target);
                            Input.SetPointer(at, true);
                            EngineLoop.Frame();
                            if (target == null) EngineLoop.RunSeconds(hold);
                            else if (!reachable || !PointerDriver.Tap(target, hold)) Console.WriteLine("not reachable: " + words[1]);
                            Input.SetPointer(at, false);
                            EngineLoop.Frame();
                            break;
                        }
                    case "drag":
                        {
                            string[] rest = (words[1] + " " + (words.Length > 2 ? words[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            GameObject target = rest[0].Contains(",") && !rest[0].Contains("/") ? null : Find(rest[0]);
                            Vector2 from = target == null ? Point(rest[0]) : Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
                            PointerDriver.Drag(target, from, Point(rest[1]), 5);
                            EngineLoop.Frame();
                            break;
                        }
                    case "type":
                        {
                            string text = words.Length > 2 ? words[2] : "";
                            GameObject field = Find(words[1]);
                            // On a Dropdown, picks the option of that text.
                            if (field.GetComponent<Dropdown>() is Dropdown drop)
                            {
                                int pick = drop.options.FindIndex(o => o.text == text);
                                if (pick < 0 || !drop.IsActive() || !drop.IsInteractable()) Console.WriteLine("no option " + text + ": " + words[1]);
                                else drop.value = pick;
                            }
                            else if (!field.GetComponent<InputField>().Type(text)) Console.WriteLine("read-only: " + words[1]);
                            EngineLoop.Frame();
                            break;
                        }
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e); }
            return true;
        }

        static Vector2 Point(string text)
        {
            string[] xy = text.Split(',');
            return new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>An object by its path from a root (inactive ones too); `name#N` in a path is the N-th (from 1) of the objects of that name there.</summary>
        public static GameObject Find(string path)
        {
            Transform found = Find(EngineLoop.RootObjects().Select(r => r.transform), path.Trim('/').Split('/'), 0);
            if (found == null) throw new ArgumentException("no object " + path);
            return found.gameObject;
        }

        static Transform Find(IEnumerable<Transform> level, string[] parts, int i)
        {
            string name = parts[i];
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            var named = level.Where(t => t && t.name == name);
            foreach (Transform t in n > 0 ? named.Skip(n - 1).Take(1) : named)
            {
                Transform found = i == parts.Length - 1 ? t : Find(t.Cast<Transform>(), parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The active scene and its objects, with their texts, images, Animator states and active state.</summary>
        public static string Describe()
        {
            var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            foreach (GameObject root in EngineLoop.RootObjects()) Describe(root.transform, 1, text);
            if (GameScene.Manager.PieceManager.action != null) text.Append(Board());
            return text.ToString();
        }

        /// <summary>The puzzle board, top row first: each cell's catalogue id, with the power it holds (h/v arrow, b bomb, r rainbow),
        /// then the piece's state where it is no plain or power piece (":sle", ":dynaPiece", a gimmick's ":cloud"...) and the cell's
        /// fixed gimmick ("|160" for its catalogue id); . is empty.</summary>
        public static string Board()
        {
            var cells = new string[81];
            for (int i = 0; i < 81; i++)
            {
                GameScene.Object.Piece p = GameScene.Manager.PieceManager.PieceMap[i];
                string power = p == null ? "" : p.powerType switch { GameScene.Manager.PieceManager.PowerType.arrowHorizontal => "h",
                    GameScene.Manager.PieceManager.PowerType.arrowVertical => "v", GameScene.Manager.PieceManager.PowerType.initiatingBomb => "b",
                    GameScene.Manager.PieceManager.PowerType.rainbow => "r", _ => "" };
                string state = p == null || p.state == GameScene.Manager.PieceManager.PieceState.normal || power != "" ? "" : ":" + p.state;
                GameScene.Object.FixGimmick fix = GameScene.Manager.GimmickManager.fixGimmicks?[i];
                cells[i] = (p == null ? "." : p.id + power + state) + (fix != null && fix.Id > 0 ? "|" + fix.Id : "");
            }
            int width = cells.Max(c => c.Length) + 1;
            var text = new StringBuilder("board\n");
            for (int y = 8; y >= 0; y--)
            {
                for (int x = 0; x < 9; x++) text.Append(cells[x * 9 + y].PadLeft(Math.Max(4, width)));
                text.Append('\n');
            }
            return text.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder text)
        {
            text.Append(new string(' ', depth * 2)).Append(t.name);
            if (!t.gameObject.activeSelf) text.Append(" (inactive)");
            string kinds = string.Join(",", t.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name));
            if (kinds.Length > 0) text.Append(" [").Append(kinds).Append(']');
            if (t.GetComponent<Graphic>() is Graphic graphic && !graphic.enabled) text.Append(" (off)");
            Image picture = t.GetComponent<Image>();
            Sprite sprite = picture != null ? picture.sprite : t.GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null) text.Append(" <").Append(sprite.name).Append('>');
            Text label = t.GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            foreach (Animator anim in t.GetComponents<Animator>().Where(a => a.state != "")) text.Append(" state ").Append(anim.state).Append(anim.Hidden ? " (hidden)" : "");
            foreach (AudioSource audio in t.GetComponents<AudioSource>().Where(a => a.clip != null)) text.Append(audio.isPlaying ? " plays " : " holds ").Append(audio.clip.name);
            text.Append('\n');
            foreach (Transform child in t) Describe(child, depth + 1, text);
        }
    }
}
