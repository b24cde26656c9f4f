/*
 * Stateless float and vector helpers. Intersect builds on Cross, and the vector SnapTo and
 * threshold Approximately overloads apply their float versions to each component.
 */
using SmartLocalization;
using UnityEngine;

public class Util
{
    /// <summary>
    /// rh must be nonzero because int % 0 throws; a negative rh gives results in rh+1..0, for
    /// example Mod(5, -3) = -1.
    /// </summary>
    public static int Mod(int lh, int rh)
    {
        // Wraps any lh into 0..rh-1: Mod(-1, 4) = 3, Mod(-5, 4) = 3.
        return ((lh % rh) + rh) % rh;
    }

    public static Vector3 SmoothStep(Vector3 from, Vector3 to, float t)
    {
        Vector3 v;

        v.x = Mathf.SmoothStep(from.x, to.x, t);
        v.y = Mathf.SmoothStep(from.y, to.y, t);
        v.z = Mathf.SmoothStep(from.z, to.z, t);

        return v;
    }
    /// <summary>
    /// Cubic Bezier from s to e with control points st and et, written in power form: t = 0 gives
    /// s, and t = 1 gives e because the other terms cancel.
    /// </summary>
    public static Vector3 Bezier3(Vector3 s, Vector3 st, Vector3 et, Vector3 e, float t)
    {
        return
            (-s + 3 * (st - et) + e) * t * t * t
            + (3 * (s + et) - 6 * st) * t * t
            + 3 * (st - s) * t
            + s;
    }

    public static Vector2 Bezier3(Vector2 s, Vector2 st, Vector2 et, Vector2 e, float t)
    {
        return
            (-s + 3 * (st - et) + e) * t * t * t
            + (3 * (s + et) - 6 * st) * t * t
            + 3 * (st - s) * t
            + s;
    }

    /// <summary>
    /// Intersects the lines p + t·r and q + u·s using t = Cross(q - p, s) / Cross(r, s). For
    /// example, p=(0,0), r=(1,0), q=(1,-1), s=(0,1) gives Cross(r,s)=1, t=1 and the point (1,0).
    /// </summary>
    public static Vector2 Intersect(Vector2 p, Vector2 r, Vector2 q, Vector2 s)
    {
        float t = Cross(q - p, s / Cross(r, s));

        // Cross(r, s) is zero for parallel directions, which can make t NaN; in that case the
        // result is p if the start points coincide, and otherwise the midpoint of p and q.
        if (float.IsNaN(t))
        {
            if (p == q)
                return p;
            else
                return (p + q) / 2;
        }

        return p + r * t;
    }
    public static float Cross(Vector2 v, Vector2 w)
    {
        return v.x * w.y - v.y * w.x;
    }

    /// <summary>
    /// Rotates v a quarter turn clockwise: (1,0) becomes (0,-1).
    /// </summary>
    public static Vector2 Orthogonal(Vector2 v)
    {
        return new Vector2(v.y, -v.x);
    }

    /// <summary>
    /// Rounds to the nearest multiple of fraction: SnapTo(0.37, 0.25) = Round(1.48) * 0.25 = 0.25.
    /// </summary>
    public static float SnapTo(float value, float fraction)
    {
        return (Mathf.Round(value / fraction)) * fraction;
    }

    public static Vector2 SnapTo(Vector2 value, float fraction)
    {
        return new Vector2(SnapTo(value.x, fraction), SnapTo(value.y, fraction));
    }

    public static Vector3 SnapTo(Vector3 value, float fraction)
    {
        return new Vector3(SnapTo(value.x, fraction), SnapTo(value.y, fraction), SnapTo(value.z, fraction));
    }

    /// <summary>
    /// The test is strictly less-than, so a difference equal to threshold does not count as close.
    /// </summary>
    public static bool Approximately(float a, float b, float threshold)
    {
        return (Mathf.Abs(a - b) < threshold);
    }

    public static bool Approximately(Vector2 a, Vector2 b)
    {
        return (Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y));
    }
    public static bool Approximately(Vector3 a, Vector3 b)
    {
        return (Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z));
    }


    public static bool Approximately(Vector2 a, Vector2 b, float threshold)
    {
        return (Approximately(a.x, b.x, threshold) && Approximately(a.y, b.y, threshold));
    }

    public static bool Approximately(Vector3 a, Vector3 b, float threshold)
    {
        return (Approximately(a.x, b.x, threshold) && Approximately(a.y, b.y, threshold) && Approximately(a.z, b.z, threshold));
    }
}
