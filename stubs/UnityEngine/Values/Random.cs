// Stand-in for UnityEngine's Random: seeded from the GAME_SEED setting (default 0) so runs repeat (headless engine; see README).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(Settings.Seed);
        // A fresh world (EngineLoop.Reset) draws the same numbers again.
        static Random() { EngineLoop.Resetting += () => rng = new System.Random(Settings.Seed); }

        // Max is exclusive; an empty range gives min.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
    }
}
