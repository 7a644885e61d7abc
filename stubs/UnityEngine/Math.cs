// Plain stand-in for Unity's UnityEngine (math types), written for this project: only the members the game calls.
using System;
using static System.FormattableString;
using static UnityEngine.Mathf;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static readonly Vector2 zero = new(0, 0), one = new(1, 1), up = new(0, 1), down = new(0, -1),
            right = new(1, 0);
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => Sqrt(sqrMagnitude);
        public Vector2 normalized => ((Vector3)this).normalized;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Clamp01(t);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
        public static Vector2 operator /(Vector2 a, float f) => new(a.x / f, a.y / f);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static readonly Vector3 zero = new(0, 0, 0), one = new(1, 1, 1), up = new(0, 1, 0),
            left = new(-1, 0, 0), right = new(1, 0, 0), forward = new(0, 0, 1), back = new(0, 0, -1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Clamp01(t);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 ClampMagnitude(Vector3 v, float m) => v.sqrMagnitude > m * m ? v.normalized * m : v;
        public static float Angle(Vector3 a, Vector3 b) => Atan2(Cross(a, b).magnitude, Dot(a, b)) * Rad2Deg;
        public static float SignedAngle(Vector3 a, Vector3 b, Vector3 axis) =>
            Angle(a, b) * Sign(Dot(axis, Cross(a, b)));
        public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float time, float maxSpeed = Infinity) =>
            SmoothDamp(c, t, ref v, time, maxSpeed, Time.deltaTime);
        public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float time, float maxSpeed, float dt) =>
            new Vector3(Mathf.SmoothDamp(c.x, t.x, ref v.x, time, maxSpeed, dt),
                Mathf.SmoothDamp(c.y, t.y, ref v.y, time, maxSpeed, dt), Mathf.SmoothDamp(c.z, t.z, ref v.z, time, maxSpeed, dt));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override string ToString() => Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new(0, 0, 0, 1);
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float h = angle * Deg2Rad / 2;
            Vector3 n = axis.normalized * Sin(h);
            return new(n.x, n.y, n.z, Cos(h));
        }
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
        public Vector3 eulerAngles
        {
            get
            {
                float s = 2 * (w * x - y * z), xx = 1 - 2 * x * x;
                if (Abs(s) > 0.99999f) return new(W(Sign(s) * PI / 2), W(Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z))), 0);
                return new(W(MathF.Asin(s)), W(Atan2(2 * (x * z + w * y), xx - 2 * y * y)), W(Atan2(2 * (x * y + w * z), xx - 2 * z * z)));
            }
        }
        static float W(float rad) => Repeat(rad * Rad2Deg, 360) % 360;
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
            if (f == Vector3.zero) return identity;
            Quaternion q = Euler(-MathF.Asin(Clamp(f.y, -1, 1)) * Rad2Deg, Atan2(f.x, f.z) * Rad2Deg, 0);
            Vector3 c = q * Vector3.right;
            return r.sqrMagnitude < 1e-12f ? q
                : AngleAxis(Atan2(Vector3.Dot(f, Vector3.Cross(c, r)), Vector3.Dot(c, r)) * Rad2Deg, f) * q;
        }
        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        static Quaternion Mix(Quaternion a, Quaternion b, float sa, float sb)
        {
            var q = new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
            float m = Sqrt(Dot(q, q));
            return m < 1e-6f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Clamp01(t);
            return Mix(a, b, 1 - t, Sign(Dot(a, b)) * t);
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float d = Dot(a, b), th = MathF.Acos(Min(Abs(d), 1));
            t = Clamp01(t);
            if (th < 1e-3f) return Lerp(a, b, t);
            return Mix(a, b, Sin((1 - t) * th), Sign(d) * Sin(t * th));
        }
        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Min(Abs(Dot(a, b)), 1);
            return d > 0.999999f ? 0 : MathF.Acos(d) * 2 * Rad2Deg;
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static readonly Color white = new(1, 1, 1), black = new(0, 0, 0), red = new(1, 0, 0), green = new(0, 1, 0),
            gray = new(.5f, .5f, .5f);
        public static Color Lerp(Color p, Color q, float t) =>
            new(Mathf.Lerp(p.r, q.r, t), Mathf.Lerp(p.g, q.g, t), Mathf.Lerp(p.b, q.b, t), Mathf.Lerp(p.a, q.a, t));
        public override string ToString() => Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public static class Mathf
    {
        public const float PI = MathF.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI, Infinity = float.PositiveInfinity;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float Repeat(float t, float n) => Clamp(t - MathF.Floor(t / n) * n, 0, n);
        public static float DeltaAngle(float a, float b) => Repeat(b - a + 180, 360) - 180;
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float SmoothDamp(float c, float t, ref float v, float time, float maxSpeed, float dt)
        {
            time = Max(1e-4f, time);
            float o = 2 / time, k = o * dt, e = 1 / (1 + k + 0.48f * k * k + 0.235f * k * k * k);
            float d = Clamp(c - t, -maxSpeed * time, maxSpeed * time), tmp = (v + o * d) * dt, r = c - d + (d + tmp) * e;
            v = (v - o * tmp) * e;
            if (t - c > 0 == r > t) { r = t; v = 0; }
            return r;
        }
        public static float SmoothDampAngle(float c, float t, ref float v, float time, float maxSpeed = Infinity) =>
            SmoothDampAngle(c, t, ref v, time, maxSpeed, Time.deltaTime);
        public static float SmoothDampAngle(float c, float t, ref float v, float time, float maxSpeed, float dt) =>
            SmoothDamp(c, c + DeltaAngle(c, t), ref v, time, maxSpeed, dt);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        /// <summary>
        /// Seeding makes the sequence repeatable, but the values come from System.Random and so
        /// differ from what Unity gives for the same seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>
        /// Lies in [0, 1) here, while Unity's value can also be exactly 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// Can never return max here, whereas Unity's float Range includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
        public static Vector2 insideUnitCircle =>
            (Vector2)(Quaternion.AngleAxis(value * 360, Vector3.forward) * Vector3.right) * Sqrt(value);
    }
}
