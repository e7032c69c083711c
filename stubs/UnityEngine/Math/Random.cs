// Stand-in for the Unity engine type UnityEngine.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        // 0..1 with both ends included.
        private static float Value01()
        {
            lock (rng) return rng.NextInt64(0, (1L << 24) + 1) / (float)(1 << 24);
        }

        // Max is excluded; when max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (rng)
            {
                if (minInclusive < maxExclusive)
                    return (int)(minInclusive + rng.NextInt64((long)maxExclusive - minInclusive));
                return (int)(maxExclusive + 1 + rng.NextInt64((long)minInclusive - maxExclusive));
            }
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * Value01();
        }
    }
}
