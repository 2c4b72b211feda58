// Stand-in for UnityEngine's Random: seeded from the GAME_SEED setting (default 0) so runs repeat (headless engine; see README).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int s) ? s : 0);

        // Max is exclusive; an empty range gives min.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
    }
}
