// Stand-in for UnityEngine.Random (Unity engine): a seedable generator; int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        // 0 to 1, both included.
        public static float value { get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Like Unity, gives min when max is not above it.
        public static int Range(int min, int max) { return max > min ? min + generator.Next(max - min) : min; }

        public static Quaternion rotation
        {
            get
            {
                // A uniformly random rotation (Shoemake's method).
                double u1 = generator.NextDouble(), u2 = generator.NextDouble() * 2 * Math.PI, u3 = generator.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
