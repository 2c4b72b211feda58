// The Unity player's part: starts the stand-in server, boots the first scene, runs frames and takes typed commands.
using System;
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
            var server = new Server.GameServer();
            server.Start();
            try
            {
                Boot(server.BaseUrl, first);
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

        /// <summary>Points the engine at the server, reads the scene table and loads the first scene.</summary>
        public static void Boot(string serverUrl, string firstScene)
        {
            Settings.ServerUrl = serverUrl;
            Console.WriteLine("[player] server " + serverUrl + ", data " + Settings.DataFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "scenes"), "*.txt").OrderBy(f => f)) SceneTable.Load(file);
            SceneManager.BuildScenes = SceneTable.Scenes.ToList();
            SceneTable.BuildResident();
            SceneManager.Load(firstScene);
            EngineLoop.Frame();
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
                    case "wait": EngineLoop.RunSeconds(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "tap":
                        {
                            // A tap presses the screen (Input) and reaches the object under it (EventSystems).
                            GameObject target = words[1].Contains(",") && !words[1].Contains("/") ? null : Find(words[1]);
                            Vector3 at = target == null ? (Vector3)Point(words[1]) : Camera.main != null ? Camera.main.WorldToScreenPoint(target.transform.position) : target.transform.position;
                            Input.SetPointer(at, true);
                            EngineLoop.Frame();
                            if (target != null && !PointerDriver.Tap(target)) Console.WriteLine("not reachable: " + words[1]);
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
                            if (!Find(words[1]).GetComponent<InputField>().Type(words.Length > 2 ? words[2] : "")) Console.WriteLine("read-only: " + words[1]);
                            EngineLoop.Frame();
                            break;
                        }
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            return true;
        }

        static Vector2 Point(string text)
        {
            string[] xy = text.Split(',');
            return new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>An object by its path from a root (inactive ones too); `name[n]` in a path is the n-th child of that name.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in EngineLoop.RootObjects().Where(r => r.name == parts[0]))
            {
                if (parts.Length == 1) return root;
                Transform t = root.transform;
                foreach (string part in parts[1].Split('/'))
                {
                    // `name[n]`: the n-th child (from 0) of that name, where siblings share a name.
                    var nth = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)\[(\d+)\]$");
                    t = t == null ? null : !nth.Success ? t.Find(part) : t.Cast<Transform>().Where(c => c.name == nth.Groups[1].Value).Skip(int.Parse(nth.Groups[2].Value)).FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            throw new ArgumentException("no object " + path);
        }

        /// <summary>The active scene and its objects, with their texts, images' sprites and active state.</summary>
        public static string Describe()
        {
            var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            foreach (GameObject root in EngineLoop.RootObjects()) Describe(root.transform, 1, text);
            if (GameScene.Manager.PieceManager.action != null) text.Append(Board());
            return text.ToString();
        }

        /// <summary>The puzzle board, top row first: each cell's catalogue id, with the power it holds (h/v arrow, b bomb, r rainbow); . is empty.</summary>
        public static string Board()
        {
            var text = new StringBuilder("board\n");
            for (int y = 8; y >= 0; y--)
            {
                for (int x = 0; x < 9; x++)
                {
                    GameScene.Object.Piece p = GameScene.Manager.PieceManager.PieceMap[x * 9 + y];
                    string power = p == null ? "" : p.powerType switch { GameScene.Manager.PieceManager.PowerType.arrowHorizontal => "h",
                        GameScene.Manager.PieceManager.PowerType.arrowVertical => "v", GameScene.Manager.PieceManager.PowerType.initiatingBomb => "b",
                        GameScene.Manager.PieceManager.PowerType.rainbow => "r", _ => "" };
                    text.Append((p == null ? "." : p.id + power).PadLeft(4));
                }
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
            Text label = t.GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(label.text)) text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite) text.Append(" <").Append(image.sprite.name).Append('>');
            text.Append('\n');
            foreach (Transform child in t) Describe(child, depth + 1, text);
        }
    }
}
