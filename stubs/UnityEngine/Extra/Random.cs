// Stand-in for parts of Unity's UnityEngine API, written for this project (members the closet code calls).
namespace UnityEngine
{
    /// <summary>
    /// Pseudo-random numbers, as Unity's Random: Range(int, int) excludes max, Range(float, float)
    /// includes it.
    /// </summary>
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }
    }
}
