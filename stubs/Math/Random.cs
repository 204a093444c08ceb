// Stand-in for the Unity engine: Random.
using System;

namespace UnityEngine
{
    // xorshift128, seeded through splitmix32 so that nearby seeds give unrelated sequences.
    public static class Random
    {
        internal const int DefaultSeed = 0x2545F491;

        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            uint z = (uint)seed;
            s0 = SplitMix(ref z);
            s1 = SplitMix(ref z);
            s2 = SplitMix(ref z);
            s3 = SplitMix(ref z);
            if ((s0 | s1 | s2 | s3) == 0)
            {
                s0 = 1;
            }
        }

        private static uint SplitMix(ref uint z)
        {
            z += 0x9E3779B9;
            uint r = z;
            r = (r ^ (r >> 16)) * 0x85EBCA6B;
            r = (r ^ (r >> 13)) * 0xC2B2AE35;
            return r ^ (r >> 16);
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0 to 1, both ends included.
        public static float value => (NextUInt() >> 8) * (1f / 16777215f);

        // min to max, both included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        // min up to but not including max; min when they are equal; for min > max, max excluded and min included.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            long low = Math.Min(minInclusive, maxExclusive);
            ulong span = (ulong)Math.Abs((long)maxExclusive - minInclusive);
            ulong r = NextUInt() % span;
            return minInclusive < maxExclusive ? (int)(low + (long)r) : (int)(minInclusive - (long)r);
        }
    }
}
