// Stand-in for the Unity engine's math: left-handed axes (x right, y up, z forward) and degrees,
// handing quaternion work on to System.Numerics.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 up = new(0, 1, 0), down = new(0, -1, 0), right = new(1, 0, 0),
            forward = new(0, 0, 1), back = new(0, 0, -1);

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
        public static Vector3 operator /(Vector3 a, float k) => a * (1 / k);

        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 Project(Vector3 v, Vector3 onNormal)
        {
            float d = Dot(onNormal, onNormal);
            return d < float.Epsilon ? default : onNormal * (Dot(v, onNormal) / d);
        }
    }

    public struct Quaternion
    {
        Numerics.Quaternion q;
        Quaternion(Numerics.Quaternion q) { this.q = q; }

        public static Quaternion identity => new(Numerics.Quaternion.Identity);

        // Turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            new(Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        /// <summary>
        /// Takes radians here, unlike Unity's Quaternion.AngleAxis, which takes degrees.
        /// </summary>
        internal static Quaternion AngleAxis(float radians, Vector3 axis) =>
            new(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(new(axis.x, axis.y, axis.z)), radians));

        public static Quaternion Inverse(Quaternion a) => new(Numerics.Quaternion.Inverse(a.q));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(Numerics.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t)));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);

        public static Vector3 operator *(Quaternion a, Vector3 v)
        {
            var r = Numerics.Vector3.Transform(new(v.x, v.y, v.z), a.q);
            return new(r.X, r.Y, r.Z);
        }

        // Each angle in 0..360, read from the normalized quaternion.
        public Vector3 eulerAngles
        {
            get
            {
                var n = Numerics.Quaternion.Normalize(q);
                return new(Degrees(MathF.Asin(Math.Clamp(2 * (n.W * n.X - n.Y * n.Z), -1, 1))),
                    Degrees(MathF.Atan2(2 * (n.X * n.Z + n.W * n.Y), 1 - 2 * (n.X * n.X + n.Y * n.Y))),
                    Degrees(MathF.Atan2(2 * (n.X * n.Y + n.W * n.Z), 1 - 2 * (n.X * n.X + n.Z * n.Z))));
            }
        }

        static float Degrees(float radians) => Mathf.Repeat(radians * Mathf.Rad2Deg, 360);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Asin(float f) => MathF.Asin(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Exp(float f) => MathF.Exp(f);
        public static float Log(float f) => MathF.Log(f);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float LerpAngle(float a, float b, float t)
        {
            float d = Repeat(b - a, 360);
            return Lerp(a, a + (d > 180 ? d - 360 : d), t);
        }

        internal static float Clamp01(float t) => Math.Clamp(t, 0, 1);
        internal static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
        public static readonly Color cyan = new(0, 1, 1), red = new(1, 0, 0);
    }
}
