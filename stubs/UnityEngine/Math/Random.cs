// Stand-in for the Unity engine: Random (seeded, repeatable random numbers).
namespace UnityEngine
{
    public static class Random
    {
        private const int DefaultSeed = 12345;
        /// <summary>
        /// Unlike Unity, which seeds differently each run, this stub starts from a fixed seed, and
        /// any seed yields other numbers than Unity's generator.
        /// </summary>
        private static System.Random rng = new System.Random(DefaultSeed);

        internal static void Reset()
        {
            rng = new System.Random(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return rng.Next(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return (int)(minInclusive - rng.NextInt64(0, (long)minInclusive - maxExclusive));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
