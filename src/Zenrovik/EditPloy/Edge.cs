using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A directed segment between two local positions, with the texture coordinates of its ends.
    /// </summary>
    [Serializable]
    public class Edge
    {
        Vector3 p0_;
        Vector3 p1_;
        public Vector2 Uv0;
        public Vector2 Uv1;

        public Edge()
        {
        }

        public Edge(Vector3 _p0, Vector3 _p1)
        {
            p0_ = _p0;
            p1_ = _p1;
        }

        public Edge(Vector3 _p0, Vector3 _p1, Vector2 _uv0, Vector2 _uv1)
        {
            p0_ = _p0;
            p1_ = _p1;
            Uv0 = _uv0;
            Uv1 = _uv1;
        }

        public Vector3 p0 { get { return p0_; } set { p0_ = value; } }
        public Vector3 p1 { get { return p1_; } set { p1_ = value; } }

        public Vector3 this[int index]
        {
            get { return index == 0 ? p0_ : p1_; }
            set
            {
                if (index == 0)
                    p0_ = value;
                else
                    p1_ = value;
            }
        }

        public float Length { get { return Vector3.Distance(p0_, p1_); } }

        public Edge Clone()
        {
            return new Edge(p0_, p1_, Uv0, Uv1);
        }

        /// <summary>
        /// Swaps the ends (and their UVs) of this edge and returns it.
        /// </summary>
        public Edge Invert()
        {
            Vector3 t = p0_;
            p0_ = p1_;
            p1_ = t;
            Vector2 u = Uv0;
            Uv0 = Uv1;
            Uv1 = u;
            return this;
        }

        public Vector3 GetDir()
        {
            return (p1_ - p0_).normalized;
        }

        public Vector3 GetCenter()
        {
            return (p0_ + p1_) * 0.5f;
        }

        /// <summary>
        /// True when both ends match, in either direction.
        /// </summary>
        public bool IsEquivalent(Edge edge)
        {
            if (edge == null)
                return false;
            return (Comparer.IsEquivalent(p0_, edge.p0_) && Comparer.IsEquivalent(p1_, edge.p1_)) ||
                   (Comparer.IsEquivalent(p0_, edge.p1_) && Comparer.IsEquivalent(p1_, edge.p0_));
        }

        /// <summary>
        /// True when both ends match in the same direction.
        /// </summary>
        public bool IsEquivalentDirected(Edge edge)
        {
            return edge != null && Comparer.IsEquivalent(p0_, edge.p0_) && Comparer.IsEquivalent(p1_, edge.p1_);
        }

        /// <summary>
        /// True when the edges share an end point.
        /// </summary>
        public bool IsConnected(Edge edge)
        {
            if (edge == null)
                return false;
            return Comparer.IsEquivalent(p0_, edge.p0_) || Comparer.IsEquivalent(p0_, edge.p1_) ||
                   Comparer.IsEquivalent(p1_, edge.p0_) || Comparer.IsEquivalent(p1_, edge.p1_);
        }

        public bool IsPoint()
        {
            return Comparer.IsEquivalent(p0_, p1_);
        }

        public bool IsSameDir(Edge edge)
        {
            return Vector3.Dot(GetDir(), edge.GetDir()) > 0.0f;
        }

        public bool IsParallel(Edge edge)
        {
            return Mathf.Abs(Mathf.Abs(Vector3.Dot(GetDir(), edge.GetDir())) - 1.0f) < Comparer.kEpsilon;
        }

        public bool HasPos(Vector3 pos)
        {
            return Comparer.IsEquivalent(p0_, pos) || Comparer.IsEquivalent(p1_, pos);
        }

        /// <summary>
        /// True when pos lies on the segment (ends included).
        /// </summary>
        public bool Contains(Vector3 pos)
        {
            Vector3 closest;
            bool clamped;
            FindClosestPos(pos, out closest, out clamped);
            return Comparer.IsEquivalent(closest, pos);
        }

        /// <summary>
        /// Squared distance from pos to the segment through dist, and which part of the segment is
        /// closest: an end or the inside.
        /// </summary>
        public EDistanceToEdgeDesc CalculateSquaredDistance(Vector3 pos, out float dist)
        {
            Vector3 d = p1_ - p0_;
            float len2 = d.sqrMagnitude;
            if (len2 < Comparer.kEpsilon * Comparer.kEpsilon)
            {
                dist = (pos - p0_).sqrMagnitude;
                return EDistanceToEdgeDesc.EdgeP0;
            }
            float t = Vector3.Dot(pos - p0_, d) / len2;
            if (t <= 0.0f)
            {
                dist = (pos - p0_).sqrMagnitude;
                return EDistanceToEdgeDesc.EdgeP0;
            }
            if (t >= 1.0f)
            {
                dist = (pos - p1_).sqrMagnitude;
                return EDistanceToEdgeDesc.EdgeP1;
            }
            dist = (pos - (p0_ + d * t)).sqrMagnitude;
            return EDistanceToEdgeDesc.Middle;
        }

        /// <summary>
        /// The point of the segment closest to pos; clamped tells that the point of the infinite
        /// line lay beyond an end. Returns false for a zero-length edge.
        /// </summary>
        public bool FindClosestPos(Vector3 pos, out Vector3 closest, out bool clamped)
        {
            Vector3 d = p1_ - p0_;
            float len2 = d.sqrMagnitude;
            clamped = false;
            if (len2 < 1e-12f)
            {
                closest = p0_;
                return false;
            }
            float t = Vector3.Dot(pos - p0_, d) / len2;
            if (t < 0.0f)
            {
                t = 0.0f;
                clamped = true;
            }
            else if (t > 1.0f)
            {
                t = 1.0f;
                clamped = true;
            }
            closest = p0_ + d * t;
            return true;
        }

        /// <summary>
        /// The parameter along the edge (0 at p0, 1 at p1) of the point closest to pos.
        /// </summary>
        public float GetParameter(Vector3 pos)
        {
            Vector3 d = p1_ - p0_;
            float len2 = d.sqrMagnitude;
            if (len2 < 1e-12f)
                return 0.0f;
            return Vector3.Dot(pos - p0_, d) / len2;
        }

        /// <summary>
        /// Tests a ray against the segment thickened to width: true when the ray passes within
        /// width of it in front of the origin; t is the ray parameter of the closest approach.
        /// </summary>
        public bool RayHit(Vector3 origin, Vector3 dir, out float t, float width)
        {
            t = 0.0f;
            Vector3 u = dir;
            Vector3 v = p1_ - p0_;
            Vector3 w = origin - p0_;
            float a = Vector3.Dot(u, u);
            float b = Vector3.Dot(u, v);
            float c = Vector3.Dot(v, v);
            float d = Vector3.Dot(u, w);
            float e = Vector3.Dot(v, w);
            float denom = a * c - b * b;
            float sc, tc;
            if (a < 1e-12f)
                return false;
            if (c < 1e-12f)
            {
                // A point: closest approach of the ray to p0.
                sc = -d / a;
                tc = 0.0f;
            }
            else if (denom < 1e-9f)
            {
                // Parallel: measure from p0.
                sc = -d / a;
                tc = 0.0f;
            }
            else
            {
                sc = (b * e - c * d) / denom;
                tc = (a * e - b * d) / denom;
                if (tc < 0.0f || tc > 1.0f)
                {
                    tc = Mathf.Clamp01(tc);
                    sc = Vector3.Dot(p0_ + v * tc - origin, u) / a;
                }
            }
            if (sc < 0.0f)
                return false;
            Vector3 onRay = origin + u * sc;
            Vector3 onEdge = p0_ + v * tc;
            if (Vector3.Distance(onRay, onEdge) > width)
                return false;
            t = sc;
            return true;
        }

        public override string ToString()
        {
            return "(" + p0_.ToString() + " - " + p1_.ToString() + ")";
        }
    }

    /// <summary>
    /// A segment in plane coordinates.
    /// </summary>
    public class Edge2D
    {
        public Vector2 p0;
        public Vector2 p1;

        public Edge2D(Vector2 _p0, Vector2 _p1)
        {
            p0 = _p0;
            p1 = _p1;
        }

        public Edge2D(Vector3 _p0, Vector3 _p1)
        {
            p0 = new Vector2(_p0.x, _p0.y);
            p1 = new Vector2(_p1.x, _p1.y);
        }

        public Vector2 this[int index]
        {
            get { return index == 0 ? p0 : p1; }
            set
            {
                if (index == 0)
                    p0 = value;
                else
                    p1 = value;
            }
        }

        public float Length { get { return Vector2.Distance(p0, p1); } }

        public Vector2 GetCenter()
        {
            return (p0 + p1) * 0.5f;
        }

        /// <summary>
        /// Intersection point of the two segments (ends included); false when they miss or are
        /// parallel.
        /// </summary>
        public bool FindIntersection(Edge2D edge, out Vector2 intersection)
        {
            intersection = Vector2.zero;
            Vector2 r = p1 - p0;
            Vector2 s = edge.p1 - edge.p0;
            float denom = MathUtil.Cross(r, s);
            if (Mathf.Abs(denom) < 1e-10f)
                return false;
            Vector2 qp = edge.p0 - p0;
            float t = MathUtil.Cross(qp, s) / denom;
            float u = MathUtil.Cross(qp, r) / denom;
            const float eps = 1e-5f;
            if (t < -eps || t > 1 + eps || u < -eps || u > 1 + eps)
                return false;
            intersection = p0 + r * t;
            return true;
        }
    }

    /// <summary>
    /// The result of a ray cast against a 2D line.
    /// </summary>
    public class HitResult
    {
        public bool hit;
        public float t;
        public Vector2 pos;
    }

    /// <summary>
    /// An infinite line in plane coordinates, with a unit normal to its left side (the normal is
    /// the direction turned by +90 degrees); Distance is signed along that normal.
    /// </summary>
    public class Line2D
    {
        public Vector2 p0;
        public Vector2 dir;
        public Vector2 normal;

        public Line2D(Vector2 _p0, Vector2 _p1)
        {
            p0 = _p0;
            dir = (_p1 - _p0).normalized;
            normal = new Vector2(-dir.y, dir.x);
        }

        public Line2D(Edge2D edge) : this(edge.p0, edge.p1)
        {
        }

        public float Distance(Vector2 pos)
        {
            return Vector2.Dot(pos - p0, normal);
        }

        public Vector2 Project(Vector2 pos)
        {
            return pos - normal * Distance(pos);
        }

        public Vector2 MirrorPos(Vector2 pos)
        {
            return pos - normal * (Distance(pos) * 2.0f);
        }

        public bool Intersect(Line2D line, out Vector2 intersection)
        {
            intersection = Vector2.zero;
            float denom = MathUtil.Cross(dir, line.dir);
            if (Mathf.Abs(denom) < 1e-8f)
                return false;
            float t = MathUtil.Cross(line.p0 - p0, line.dir) / denom;
            intersection = p0 + dir * t;
            return true;
        }

        /// <summary>
        /// Casts a ray from origin along ray_dir onto this line. A ray parallel to the line does not
        /// hit; its result holds the foot of the perpendicular from origin.
        /// </summary>
        public HitResult RayHit(Vector2 origin, Vector2 ray_dir)
        {
            HitResult result = new HitResult();
            float denom = Vector2.Dot(ray_dir, normal);
            if (Mathf.Abs(denom) < 1e-8f)
            {
                result.hit = false;
                result.pos = Project(origin);
                return result;
            }
            result.t = -Distance(origin) / denom;
            result.pos = origin + ray_dir * result.t;
            result.hit = true;
            return result;
        }
    }
}
