// Stand-in for the Unity engine (UnityEngine.Random): seedable xorshift128 generator with Unity's range rules.
using System;

namespace UnityEngine
{
    public static class Random
    {
        // Generator state; saving and restoring it repeats the sequence.
        [Serializable]
        public struct State
        {
            public int s0;
            public int s1;
            public int s2;
            public int s3;
        }

        static uint s0, s1, s2, s3;
        static int lastSeed;

        static Random()
        {
            // Like Unity, a fresh run starts from an arbitrary seed unless InitState is called.
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            lastSeed = seed;
            // Spread the seed over the four words with a multiplicative step; never all zero.
            uint v = (uint)seed;
            s0 = v;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
        }

        [Obsolete("Use InitState (as in Unity).")]
        public static int seed
        {
            get { return lastSeed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { return new State { s0 = (int)s0, s1 = (int)s1, s2 = (int)s2, s3 = (int)s3 }; }
            set { s0 = (uint)value.s0; s1 = (uint)value.s1; s2 = (uint)value.s2; s3 = (uint)value.s3; }
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1, both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        // Float range: min and max both included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Int range: min included, max excluded; min when equal; for min > max the result is in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            if (min > max) return (int)(min - (long)(Next() % (ulong)((long)min - max)));
            return min;
        }

        // Uniform point inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

        // Uniform point on the sphere of radius 1.
        public static Vector3 onUnitSphere
        {
            get
            {
                float zc = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = Mathf.Sqrt(Math.Max(0f, 1f - zc * zc));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), zc);
            }
        }

        // Uniform point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.AngleAxis(Range(0f, 360f), onUnitSphere); }
        }
    }
}
