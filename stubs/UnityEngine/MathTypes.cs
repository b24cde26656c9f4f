// Stand-in for the UnityEngine math value types and helpers: Vector2/3/4, Quaternion,
// Color, Rect, Mathf, Random and AnimationCurve (only the members the scripts use).
// Conventions follow the engine: left-handed axes, angles in degrees, Euler order Z, X, Y.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 right => new Vector2(1f, 0f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized
        {
            get
            {
                Vector2 v = this;
                v.Normalize();
                return v;
            }
        }

        public void Normalize()
        {
            float m = magnitude;
            if (m > 1e-5f)
            {
                x /= m;
                y /= m;
            }
            else
            {
                x = 0f;
                y = 0f;
            }
        }

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object other) => other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
        public override int GetHashCode() => HashCode.Combine(x, y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized
        {
            get
            {
                Vector3 v = this;
                v.Normalize();
                return v;
            }
        }

        public void Normalize()
        {
            float m = magnitude;
            if (m > 1e-5f)
            {
                x /= m;
                y /= m;
                z /= m;
            }
            else
            {
                x = 0f;
                y = 0f;
                z = 0f;
            }
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float SqrMagnitude(Vector3 v) => v.sqrMagnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Vector4 one => new Vector4(1f, 1f, 1f, 1f);

        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);

    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        // Rotates around Z first, then X, then Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
                return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler(): rotation matrix R = Ry * Rx * Rz.
                double sx = 2.0 * (w * x - y * z);
                double ex, ey, ez;
                if (Math.Abs(sx) < 0.999999)
                {
                    ex = Math.Asin(sx);
                    ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                    ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
                }
                else
                {
                    ex = Math.PI * 0.5 * Math.Sign(sx);
                    ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
                    ez = 0.0;
                }
                return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
            }
        }

        static float WrapDegrees(double radians)
        {
            double d = radians * (180.0 / Math.PI) % 360.0;
            if (d < 0.0)
                d += 360.0;
            return d >= 360.0 ? 0f : (float)d;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2(u x (u x v)), with u = (x, y, z)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        // Same rotation (q and -q included) counts as equal.
        public static bool operator ==(Quaternion a, Quaternion b) => Math.Abs(Dot(a, b)) > 0.999999f;
        /// <summary>
        /// The == above differs from Unity, whose == compares the raw dot product without Abs, so
        /// there q and -q count as unequal even though they rotate a vector alike; here they are
        /// equal.
        /// </summary>
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) => other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        // Setting one edge keeps the opposite edge where it is.
        public float xMin
        {
            get { return x; }
            set { float oldMax = xMax; x = value; width = oldMax - x; }
        }

        public float yMin
        {
            get { return y; }
            set { float oldMax = yMax; y = value; height = oldMax - y; }
        }

        public float xMax
        {
            get { return x + width; }
            set { width = value - x; }
        }

        public float yMax
        {
            get { return y + height; }
            set { height = value - y; }
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
            set { x = value.x - width / 2f; y = value.y - height / 2f; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);

        public override bool Equals(object other) => other is Rect r && this == r;
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value)
        {
            if (a == b)
                return 0f;
            return Clamp01((value - a) / (b - a));
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }

        // Shortest signed difference between two angles in degrees, in (-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float d = (target - current) % 360f;
            if (d < 0f)
                d += 360f;
            if (d > 180f)
                d -= 360f;
            return d;
        }
    }

    // Seeded so that runs repeat.
    public static class Random
    {
        /// <summary>
        /// Unity seeds its generator differently at each start unless Random.InitState is called;
        /// this fixed seed makes every run produce the same sequence.
        /// </summary>
        static readonly System.Random rng = new System.Random(12345);

        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can return both 0 and 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        // Max is exclusive, as in the engine.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Evaluates by straight lines between keys (sorted by time), flat outside them.
    public class AnimationCurve
    {
        /// <summary>
        /// The constructor sorts the caller's array in place and keeps that array, so writing to an
        /// element changes the curve and is not re-sorted. In Unity, the constructor copies the
        /// keys, and the keys property hands out a copy that must be assigned back.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// Unity interpolates between keys using each key's tangents, and a Keyframe built from
        /// time and value has zero tangents, so Unity eases flat into and out of every key. Here
        /// keys are joined by straight lines, so the values between keys differ. For example, with
        /// keys (0,0) and (1,1), time 0.25 gives 0.25 here but 0.15625 in Unity (3t² - 2t³).
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe p = keys[i - 1];
                    Keyframe q = keys[i];
                    float span = q.time - p.time;
                    float t = span > 0f ? (time - p.time) / span : 1f;
                    return p.value + (q.value - p.value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
