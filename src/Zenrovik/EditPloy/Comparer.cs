using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Tolerant comparisons shared by the modeller. Two positions closer than kEpsilon on every
    /// axis are the same position.
    /// </summary>
    public static class Comparer
    {
        public const float kEpsilon = 0.0001f;

        public static bool IsEquivalent(float a, float b)
        {
            return Mathf.Abs(a - b) < kEpsilon;
        }

        public static bool IsEquivalent(float a, float b, float epsilon)
        {
            return Mathf.Abs(a - b) < epsilon;
        }

        public static bool IsEquivalent(Vector2 a, Vector2 b)
        {
            return IsEquivalent(a.x, b.x) && IsEquivalent(a.y, b.y);
        }

        public static bool IsEquivalent(Vector2 a, Vector2 b, float epsilon)
        {
            return IsEquivalent(a.x, b.x, epsilon) && IsEquivalent(a.y, b.y, epsilon);
        }

        public static bool IsEquivalent(Vector3 a, Vector3 b)
        {
            return IsEquivalent(a.x, b.x) && IsEquivalent(a.y, b.y) && IsEquivalent(a.z, b.z);
        }

        public static bool IsEquivalent(Vector3 a, Vector3 b, float epsilon)
        {
            return IsEquivalent(a.x, b.x, epsilon) && IsEquivalent(a.y, b.y, epsilon) && IsEquivalent(a.z, b.z, epsilon);
        }

        public static bool IsEquivalent(Color a, Color b)
        {
            return IsEquivalent(a.r, b.r) && IsEquivalent(a.g, b.g) && IsEquivalent(a.b, b.b) && IsEquivalent(a.a, b.a);
        }
    }

    /// <summary>
    /// The same tolerant comparisons written as extension methods (value.IsEquivalent(other)).
    /// </summary>
    public static class ComparerExtensions
    {
        public static bool IsEquivalent(this float a, float b)
        {
            return Comparer.IsEquivalent(a, b);
        }

        public static bool IsEquivalent(this Vector2 a, Vector2 b)
        {
            return Comparer.IsEquivalent(a, b);
        }

        public static bool IsEquivalent(this Vector3 a, Vector3 b)
        {
            return Comparer.IsEquivalent(a, b);
        }
    }

    /// <summary>
    /// Orders positions axis by axis (x, then y, then z); positions within Comparer.kEpsilon on an
    /// axis count as equal on it, so equivalent positions share one key of a sorted dictionary.
    /// </summary>
    public class Vector3Comparer : IComparer<Vector3>
    {
        public int Compare(Vector3 a, Vector3 b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (!Comparer.IsEquivalent(a[i], b[i]))
                    return a[i] < b[i] ? -1 : 1;
            }
            return 0;
        }
    }

    public class Vector2Comparer : IComparer<Vector2>
    {
        public int Compare(Vector2 a, Vector2 b)
        {
            for (int i = 0; i < 2; i++)
            {
                if (!Comparer.IsEquivalent(a[i], b[i]))
                    return a[i] < b[i] ? -1 : 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Orders edges by their start point, then their end point: an edge and its inverse are
    /// different keys.
    /// </summary>
    public class EdgeComparer : IComparer<Edge>
    {
        static readonly Vector3Comparer posComparer = new Vector3Comparer();

        public int Compare(Edge a, Edge b)
        {
            Vector3 a0 = a.p0, a1 = a.p1, b0 = b.p0, b1 = b.p1;
            int c = posComparer.Compare(a0, b0);
            if (c != 0)
                return c;
            return posComparer.Compare(a1, b1);
        }
    }
}
