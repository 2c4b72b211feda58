using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, as in Unity: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts each test in an empty world with its own data folder.</summary>
    public abstract class EngineTest
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            Settings.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", GetType().Name + "-" + System.Guid.NewGuid().ToString("N"));
            PlayerPrefs.Reload();
        }
    }
}
