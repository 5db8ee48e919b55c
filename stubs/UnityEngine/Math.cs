// Stand-in for the Unity engine (UnityEngine math types): Mathf. Vectors are in MathVector.cs, Quaternion and
// Matrix4x4 in MathQuaternion.cs, Color/Color32 in MathColor.cs, Rect/Ray/Bounds in MathGeometry.cs.
using System;

namespace UnityEngine
{
    /// <summary>Unity's float maths helpers, with Unity's conventions (degrees helpers, banker's rounding, Sign(0) = 1).</summary>
    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        /// <summary>Smallest positive float (denormals are not flushed on .NET).</summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        /// <summary>Unity rounds half to even, like Math.Round.</summary>
        public static float Round(float f) => (float)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static bool Approximately(float a, float b) =>
            Abs(b - a) < Max(0.000001f * Max(Abs(a), Abs(b)), Epsilon * 8f);

        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

        /// <summary>Shortest difference between two angles in degrees, in [-180, 180].</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f) delta -= 360f;
            return delta;
        }

    }

    /// <summary>Number formatting for the math types' ToString: invariant culture, and no "-0.0" for values that
    /// round to zero (as Unity's Mono runtime prints them).</summary>
    internal static class MathFormat
    {
        public static string F(float value, string format)
        {
            string s = value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            return s.Length > 1 && s[0] == '-' && s.IndexOfAny("123456789".ToCharArray()) < 0 && !float.IsInfinity(value) ? s.Substring(1) : s;
        }
    }
}
