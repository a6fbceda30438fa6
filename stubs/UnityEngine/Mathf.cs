// Stand-in for the engine's Mathf (UnityEngine): float math helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public const float Epsilon = float.Epsilon;

        public static float Abs(float f)
        {
            return MathF.Abs(f);
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }

        public static float Sin(float f)
        {
            return MathF.Sin(f);
        }

        public static float Cos(float f)
        {
            return MathF.Cos(f);
        }

        public static float Atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }

        public static float Floor(float f)
        {
            return MathF.Floor(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)MathF.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)MathF.Round(f, MidpointRounding.ToEven);
        }

        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            return value > 1f ? 1f : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static bool Approximately(float a, float b)
        {
            return MathF.Abs(b - a) < MathF.Max(1e-6f * MathF.Max(MathF.Abs(a), MathF.Abs(b)), Epsilon * 8f);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
        }

        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }
    }
}
