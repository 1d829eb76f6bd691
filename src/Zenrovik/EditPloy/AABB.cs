/*
 * Keeps a box as min and max corners. An empty box meets nothing in the queries. Contains and
 * IsIntersectBox widen every face by Comparer.kEpsilon, so points and boxes exactly on the
 * boundary count as inside or touching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Axis-aligned box. A reset box (min above max) is empty and grows with Add.
    /// </summary>
    [Serializable]
    public class AABB
    {
        public Vector3 min;
        public Vector3 max;

        public AABB()
        {
            Reset();
        }

        public AABB(Vector3 _min, Vector3 _max)
        {
            min = _min;
            max = _max;
        }

        public void Reset()
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        }

        public bool IsEmpty()
        {
            return min.x > max.x || min.y > max.y || min.z > max.z;
        }

        /// <summary>
        /// After Reset, Add((1, 2, 3)) leaves min and max both at (1, 2, 3), because the point
        /// beats the float extremes on every axis.
        /// </summary>
        public void Add(Vector3 pos)
        {
            min = Vector3.Min(min, pos);
            max = Vector3.Max(max, pos);
        }

        /// <summary>
        /// 2D points go in at z = 0, so after such an Add the box's z range includes 0.
        /// </summary>
        public void Add(Vector2 pos)
        {
            Add(new Vector3(pos.x, pos.y, 0.0f));
        }

        public void Add(AABB box)
        {
            // Skipping an empty box matters: adding its min and max would stretch this box out to
            // the float extremes.
            if (box == null || box.IsEmpty())
                return;
            Add(box.min);
            Add(box.max);
        }

        public Vector3 GetCenter()
        {
            return (min + max) * 0.5f;
        }

        public Vector3 GetSize()
        {
            return max - min;
        }

        public AABB Clone()
        {
            return new AABB(min, max);
        }

        /// <summary>
        /// A copy grown by offset on every side.
        /// </summary>
        public AABB Expand(float offset)
        {
            Vector3 o = new Vector3(offset, offset, offset);
            return new AABB(min - o, max + o);
        }

        public bool Contains(Vector3 pos)
        {
            return pos.x >= min.x - Comparer.kEpsilon && pos.x <= max.x + Comparer.kEpsilon &&
                   pos.y >= min.y - Comparer.kEpsilon && pos.y <= max.y + Comparer.kEpsilon &&
                   pos.z >= min.z - Comparer.kEpsilon && pos.z <= max.z + Comparer.kEpsilon;
        }

        /// <summary>
        /// True when the boxes overlap or touch (within the comparison tolerance).
        /// </summary>
        public bool IsIntersectBox(AABB box)
        {
            if (box == null || IsEmpty() || box.IsEmpty())
                return false;
            for (int i = 0; i < 3; i++)
            {
                // The boxes are apart only when one lies wholly beyond the other on some axis, by
                // more than the tolerance.
                if (min[i] > box.max[i] + Comparer.kEpsilon || box.min[i] > max[i] + Comparer.kEpsilon)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Slab test of the ray against the box; t is the entry distance (0 when the origin is
        /// inside).
        /// </summary>
        public bool RayHit(Ray ray, out float t)
        {
            t = 0.0f;
            if (IsEmpty())
                return false;
            float tmin = float.MinValue;
            float tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i];
                float d = ray.direction[i];
                // A ray parallel to this axis hits only if its origin lies between the two faces,
                // tested without tolerance.
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < min[i] || o > max[i])
                        return false;
                }
                else
                {
                    float t1 = (min[i] - o) / d;
                    float t2 = (max[i] - o) / d;
                    // Example: origin (-1, 0.5, 0.5), direction (1, 0, 0), box 0 to 1 on every
                    // axis. The x slab gives t1 = 1 and t2 = 2; the other axes are parallel with
                    // the origin inside, so tmin is 1, tmax is 2 and t = 1.
                    if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; }
                    if (t1 > tmin) tmin = t1;
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax)
                        return false;
                }
            }
            // A box lying wholly behind the origin is a miss, even though the line through the ray
            // crosses it.
            if (tmax < 0.0f)
                return false;
            t = tmin < 0.0f ? 0.0f : tmin;
            return true;
        }

        /// <summary>
        /// The corners, edge middles, face middles and centre of the box (each distinct point once;
        /// a flat box gives its 9 points in the plane).
        /// </summary>
        public List<Vector3> GetMajorPoints()
        {
            List<Vector3> points = new List<Vector3>();
            if (IsEmpty())
                return points;
            Vector3 center = GetCenter();
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    for (int z = 0; z < 3; z++)
                    {
                        Vector3 p = new Vector3(
                            x == 0 ? min.x : (x == 1 ? center.x : max.x),
                            y == 0 ? min.y : (y == 1 ? center.y : max.y),
                            z == 0 ? min.z : (z == 1 ? center.z : max.z));
                        // Each of the 27 grid candidates is checked against every point kept so
                        // far with Comparer.IsEquivalent.
                        if (!points.Exists(q => Comparer.IsEquivalent(q, p)))
                            points.Add(p);
                    }
            return points;
        }

        public override string ToString()
        {
            return "AABB(" + min.ToString() + ", " + max.ToString() + ")";
        }
    }
}
