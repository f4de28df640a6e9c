// Stand-in for the engine's Random: the engine's xorshift128 generator, seeded with 0 at start so a run repeats.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s_X;
        static uint s_Y;
        static uint s_Z;
        static uint s_W;
        static int s_Seed;

        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        static uint NextUInt()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = (s_W ^ (s_W >> 19)) ^ (t ^ (t >> 8));
            return s_W;
        }

        // 23 random bits over 2^23 - 1, so both 0 and 1 can come out.
        static float NextFloat()
        {
            return (NextUInt() & 0x007FFFFFu) * (1f / 8388607f);
        }

        public static float value { get { return NextFloat(); } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextFloat();
            return t * minInclusive + (1f - t) * maxInclusive;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                uint dif = (uint)(maxExclusive - minInclusive);
                return (int)(minInclusive + NextUInt() % dif);
            }
            if (minInclusive > maxExclusive)
            {
                uint dif = (uint)(minInclusive - maxExclusive);
                return (int)(minInclusive - NextUInt() % dif);
            }
            return minInclusive;
        }

        [Obsolete("Use Random.Range instead")]
        public static float RandomRange(float min, float max)
        {
            return Range(min, max);
        }

        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float theta = Range(0f, 2f * MathF.PI);
                float radius = MathF.Sqrt(Range(0f, 1f));
                return new Vector2(radius * MathF.Cos(theta), radius * MathF.Sin(theta));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, 2f * MathF.PI);
                float r = MathF.Sqrt(1f - z * z);
                return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                return dir * MathF.Pow(Range(0f, 1f), 1f / 3f);
            }
        }

        public static Quaternion rotation { get { return rotationUniform; } }

        // Shoemake's uniform random rotation.
        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = NextFloat();
                float u2 = NextFloat() * 2f * MathF.PI;
                float u3 = NextFloat() * 2f * MathF.PI;
                float a = MathF.Sqrt(1f - u1);
                float b = MathF.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3)));
            }
        }

        public static Color ColorHSV()
        {
            return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax)
        {
            return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
