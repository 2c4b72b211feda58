using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, as in Unity: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts each test as a fresh run of the app: an empty world, the game's static fields as they start, its own data folder.</summary>
    public abstract class EngineTest
    {
        static List<(FieldInfo field, object value)> initial;

        protected EngineTest() { FreshRun(); }

        /// <summary>What the title's login leaves behind (TitleManager.prepareDownLoad): the start-up download under way and the kept-files lists.</summary>
        protected static void TitleDownload()
        {
            multi.DLManager.Instance.StartCoroutine(Steps(multi.DLManager.Instance.LoadManifest(), multi.DLManager.Instance.StartDLProcess(), multi.DLManager.Instance.StartDownLoad()));
            multi.FileMoveWatcher.SetStockProcess();
        }

        static IEnumerator Steps(params IEnumerator[] steps) { foreach (var step in steps) yield return step; }

        /// <summary>Whether the Player's pointer can reach the object at the path (no curtain over it, see PointerDriver.Reachable).</summary>
        protected static bool Reachable(string path) { return UnityEngine.EventSystems.PointerDriver.Reachable(Player.Program.Find(path)); }

        /// <summary>The app started again: an empty world, fresh statics and data folder.</summary>
        protected void FreshRun()
        {
            EngineLoop.Reset();
            RestoreStatics();
            Settings.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", GetType().Name + "-" + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Reload();
        }

        /// <summary>The game keeps state in static fields for the life of the app; each test gets them as the app starts.</summary>
        static void RestoreStatics()
        {
            if (initial == null)
            {
                initial = new List<(FieldInfo, object)>();
                foreach (Type t in typeof(multi.SceneDataManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
                    {
                        try { initial.Add((f, Copy(f.GetValue(null)))); } catch (TargetInvocationException) { } catch (TypeInitializationException) { }
                    }
                return;
            }
            foreach (var (f, value) in initial)
            {
                object fresh = Copy(value);
                if (!f.IsInitOnly) f.SetValue(null, fresh);
                else if (f.GetValue(null) is IList list && !(list is Array) && fresh is IList items) { list.Clear(); foreach (object o in items) list.Add(o); }
                else if (f.GetValue(null) is IDictionary map && fresh is IDictionary entries) { map.Clear(); foreach (DictionaryEntry e in entries) map.Add(e.Key, e.Value); }
            }
        }

        static object Copy(object value)
        {
            if (value is Array a) return a.Clone();
            if ((value is IList || value is IDictionary) && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
            return value;
        }
    }
}
