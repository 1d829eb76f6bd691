using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A plane n·p + d = 0 with a fixed in-plane basis, so that positions on it can be written
    /// in 2D plane coordinates. The basis is (right, up) as seen from the side the normal points
    /// to: for a floor facing up it is (x, z), for a wall facing +x it is (z, y).
    /// </summary>
    [Serializable]
    public class PlaneEx
    {
        Vector3 normal_;
        float distance_;
        Vector3 axisU_;
        Vector3 axisV_;

        public PlaneEx(Plane plane)
        {
            Set(plane.normal, plane.distance);
        }

        public PlaneEx(Vector3 normal, float d)
        {
            Set(normal, d);
        }

        public PlaneEx(Vector3 normal, Vector3 point)
        {
            Vector3 n = normal.normalized;
            Set(n, -Vector3.Dot(n, point));
        }

        /// <summary>
        /// The plane through three points; its normal is Cross(b - a, c - a).
        /// </summary>
        public PlaneEx(Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a).normalized;
            Set(n, -Vector3.Dot(n, a));
        }

        void Set(Vector3 normal, float d)
        {
            normal_ = normal.normalized;
            distance_ = d;
            ComputeBasis();
        }

        void ComputeBasis()
        {
            Vector3 n = normal_;
            if (Mathf.Abs(n.y) > 0.9999f)
            {
                axisU_ = Vector3.right;
            }
            else
            {
                axisU_ = Vector3.Cross(n, Vector3.up).normalized;
            }
            // Keeps u inside the plane for normals close to the up axis.
            axisU_ = (axisU_ - n * Vector3.Dot(axisU_, n)).normalized;
            axisV_ = Vector3.Cross(axisU_, n).normalized;
        }

        public Vector3 Normal
        {
            get { return normal_; }
            set { Set(value, distance_); }
        }

        public float Distance
        {
            get { return distance_; }
            set { distance_ = value; }
        }

        public Vector3 AxisU { get { return axisU_; } }
        public Vector3 AxisV { get { return axisV_; } }

        /// <summary>
        /// The point of the plane closest to the origin.
        /// </summary>
        public Vector3 Origin { get { return -normal_ * distance_; } }

        public Plane ToPlane()
        {
            return new Plane(normal_, distance_);
        }

        public PlaneEx Clone()
        {
            return new PlaneEx(normal_, distance_);
        }

        /// <summary>
        /// Flips the plane to face the other way and returns it.
        /// </summary>
        public PlaneEx Invert()
        {
            Set(-normal_, -distance_);
            return this;
        }

        public float GetDistanceToPoint(Vector3 pos)
        {
            return Vector3.Dot(normal_, pos) + distance_;
        }

        public Vector3 ClosestPoint(Vector3 pos)
        {
            return pos - normal_ * GetDistanceToPoint(pos);
        }

        public bool IsOnPlane(Vector3 pos)
        {
            return Mathf.Abs(GetDistanceToPoint(pos)) < Comparer.kEpsilon * 10.0f;
        }

        public bool IsEquivalent(PlaneEx plane)
        {
            if (plane == null)
                return false;
            return Vector3.Dot(normal_, plane.normal_) > 0.99999f && Mathf.Abs(distance_ - plane.distance_) < Comparer.kEpsilon * 10.0f;
        }

        /// <summary>
        /// The same plane facing either way.
        /// </summary>
        public bool IsCoplanar(PlaneEx plane)
        {
            if (plane == null)
                return false;
            if (IsEquivalent(plane))
                return true;
            return Vector3.Dot(normal_, plane.normal_) < -0.99999f && Mathf.Abs(distance_ + plane.distance_) < Comparer.kEpsilon * 10.0f;
        }

        public bool IsPerpendicular(PlaneEx plane)
        {
            return plane != null && Mathf.Abs(Vector3.Dot(normal_, plane.normal_)) < Comparer.kEpsilon;
        }

        public bool IsParallel(PlaneEx plane)
        {
            return plane != null && Mathf.Abs(Mathf.Abs(Vector3.Dot(normal_, plane.normal_)) - 1.0f) < 0.00001f;
        }

        public bool IsTowardSameDirection(PlaneEx plane)
        {
            return plane != null && Vector3.Dot(normal_, plane.normal_) > 0.0f;
        }

        /// <summary>
        /// Intersects a ray from origin along dir with the plane, from either side and in either
        /// direction along the ray; t is in units of dir. False when parallel.
        /// </summary>
        public bool RayHit(Vector3 origin, Vector3 dir, out float t)
        {
            float denom = Vector3.Dot(normal_, dir);
            if (Mathf.Abs(denom) < 1e-8f)
            {
                t = 0.0f;
                return false;
            }
            t = -GetDistanceToPoint(origin) / denom;
            return true;
        }

        /// <summary>
        /// Like Plane.Raycast: true only for a hit in front of the ray origin.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float t;
            if (!RayHit(ray.origin, ray.direction, out t))
            {
                enter = 0.0f;
                return false;
            }
            enter = t;
            return t >= 0.0f;
        }

        /// <summary>
        /// Plane coordinates of pos projected onto the plane. The map is linear, so it also takes
        /// directions.
        /// </summary>
        public Vector2 ToPlaneCoord(Vector3 pos)
        {
            return new Vector2(Vector3.Dot(pos, axisU_), Vector3.Dot(pos, axisV_));
        }

        public Vector3 FromPlaneCoord(Vector2 coord)
        {
            return Origin + axisU_ * coord.x + axisV_ * coord.y;
        }

        /// <summary>
        /// Projects every vertex of the polygon onto this plane along dir and returns the vertex
        /// that is closest to it; distance is how far that vertex has to travel. Null when the
        /// polygon is empty or dir runs along the plane.
        /// </summary>
        public Vertex FindClosestDistance(SimplePolygon polygon, Vector3 dir, out float distance)
        {
            distance = 0.0f;
            if (polygon == null || polygon.GetVertexCount() == 0)
                return null;
            float denom = Vector3.Dot(normal_, dir.normalized);
            if (Mathf.Abs(denom) < 1e-6f)
                return null;
            Vertex closest = null;
            float best = float.MaxValue;
            for (int i = 0; i < polygon.GetVertexCount(); i++)
            {
                Vertex v = polygon.GetVertex(i);
                float d = Mathf.Abs(GetDistanceToPoint(v.pos) / denom);
                if (d < best)
                {
                    best = d;
                    closest = v;
                }
            }
            distance = best;
            return closest;
        }

        public override string ToString()
        {
            return "PlaneEx(" + normal_.ToString() + ", " + distance_ + ")";
        }
    }
}
