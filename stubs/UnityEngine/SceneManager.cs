// Stand-in for UnityEngine.SceneManagement: scenes are built by the Player's table (EngineLoop.SceneBuilder), not from scene files.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        /// <summary>The scene names in build order (the Player sets them); index 0 is the first scene.</summary>
        public static List<string> BuildScenes = new List<string>();


        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(BuildScenes[sceneBuildIndex]); }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.doneWhen = () => !pending.Any(p => p.op == op);
            op.progressOf = () => op.isDone ? 1f : 0.9f;
            pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>Loads the queued scenes at the end of the frame: unloads what is not DontDestroyOnLoad, then builds the new scene.</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var next = pending[0];
                if (!next.op.allowSceneActivation) return;
                pending.RemoveAt(0);
                Load(next.name, next.mode);
            }
        }

        /// <summary>Loads a scene at once (the Player's start).</summary>
        public static void Load(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Debug.Log("[scene] load " + sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineLoop.RootObjects()) if (!go.dontDestroy) go.DestroyNow();
                active = new Scene { name = sceneName, buildIndex = BuildScenes.IndexOf(sceneName) };
            }
            EngineLoop.SceneBuilder?.Invoke(sceneName);
        }
    }
}
