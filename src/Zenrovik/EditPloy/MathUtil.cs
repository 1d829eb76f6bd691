using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Geometry helpers of the modeller: planes from points, arcs, screen distances and small 2D
    /// tests.
    /// </summary>
    public static class MathUtil
    {
        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// The plane of the points: the Newell normal of the closed point loop, or, when the loop
        /// encloses nothing (an open run of points), three points spread apart. Null for points on
        /// one line.
        /// </summary>
        public static PlaneEx ComputePlane(List<Vector3> positions)
        {
            if (positions == null || positions.Count < 3)
                return null;
            Vector3 n = Vector3.zero;
            Vector3 center = Vector3.zero;
            for (int i = 0; i < positions.Count; i++)
            {
                n += Vector3.Cross(positions[i], positions[(i + 1) % positions.Count]);
                center += positions[i];
            }
            center /= positions.Count;
            if (n.magnitude > 1e-6f)
                return new PlaneEx(n.normalized, center);

            // Farthest pair, then the point farthest from their line.
            int a = 0, b = 0;
            float best = 0;
            for (int i = 0; i < positions.Count; i++)
                for (int j = i + 1; j < positions.Count; j++)
                {
                    float d = (positions[i] - positions[j]).sqrMagnitude;
                    if (d > best)
                    {
                        best = d;
                        a = i;
                        b = j;
                    }
                }
            if (best < 1e-10f)
                return null;
            Vector3 dir = (positions[b] - positions[a]).normalized;
            int c = -1;
            float far = 0;
            for (int i = 0; i < positions.Count; i++)
            {
                Vector3 v = positions[i] - positions[a];
                float d = (v - dir * Vector3.Dot(v, dir)).magnitude;
                if (d > far)
                {
                    far = d;
                    c = i;
                }
            }
            if (c < 0 || far < 1e-5f)
                return null;
            return new PlaneEx(positions[a], positions[b], positions[c]);
        }

        /// <summary>
        /// The plane of a polygon given by its vertices and directed edges (Newell normal over the
        /// edges, through the vertices' centre).
        /// </summary>
        public static PlaneEx ComputePlane(List<Vertex> vertices, List<Edge> edges)
        {
            if (vertices == null || vertices.Count < 3 || edges == null)
                return null;
            Vector3 n = Vector3.zero;
            for (int i = 0; i < edges.Count; i++)
                n += Vector3.Cross(edges[i].p0, edges[i].p1);
            Vector3 center = Vector3.zero;
            for (int i = 0; i < vertices.Count; i++)
                center += vertices[i].pos;
            center /= vertices.Count;
            if (n.magnitude < 1e-6f)
            {
                List<Vector3> positions = new List<Vector3>();
                for (int i = 0; i < vertices.Count; i++)
                    positions.Add(vertices[i].pos);
                return ComputePlane(positions);
            }
            return new PlaneEx(n.normalized, center);
        }

        /// <summary>
        /// Circle through three points: the chord ends and a third point.
        /// </summary>
        public static bool CircleFrom3Points(Vector2 a, Vector2 b, Vector2 c, out Vector2 center)
        {
            center = Vector2.zero;
            float d = 2.0f * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (Mathf.Abs(d) < 1e-9f)
                return false;
            float a2 = a.sqrMagnitude, b2 = b.sqrMagnitude, c2 = c.sqrMagnitude;
            center = new Vector2(
                (a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d);
            return true;
        }

        /// <summary>
        /// The arc from edge.p0 to edge.p1 passing through p2, as segment + 1 points (both ends
        /// included). False when the three points lie on one line.
        /// </summary>
        public static bool CreateArc(Edge2D edge, Vector2 p2, int segment, out List<Vector2> positions, out Vector2 center)
        {
            positions = new List<Vector2>();
            if (segment < 1)
                segment = 1;
            Vector2 a = edge.p0, b = edge.p1;
            if (!CircleFrom3Points(a, b, p2, out center))
                return false;
            if ((a - b).sqrMagnitude < 1e-10f)
                return false;
            float radius = (a - center).magnitude;
            float angA = Mathf.Atan2(a.y - center.y, a.x - center.x);
            float angB = Mathf.Atan2(b.y - center.y, b.x - center.x);
            float angP = Mathf.Atan2(p2.y - center.y, p2.x - center.x);
            // Sweep from A to B counter-clockwise; if P is not on that sweep go the other way.
            float sweep = Normalize(angB - angA);
            float toP = Normalize(angP - angA);
            if (toP > sweep)
                sweep = sweep - 2.0f * Mathf.PI;
            for (int i = 0; i <= segment; i++)
            {
                float ang = angA + sweep * i / segment;
                positions.Add(center + new Vector2(Mathf.Cos(ang), Mathf.Sin(ang)) * radius);
            }
            positions[0] = a;
            positions[positions.Count - 1] = b;
            return true;
        }

        static float Normalize(float angle)
        {
            float twoPi = 2.0f * Mathf.PI;
            angle %= twoPi;
            if (angle < 0)
                angle += twoPi;
            return angle;
        }

        /// <summary>
        /// Points of an arc shape in its plane's coordinates: from the from direction, turning by
        /// angle degrees about the normal, at distance size from the centre.
        /// </summary>
        public static void CreatePointsOnArc(ArcShape arc, out List<Vector2> points)
        {
            points = new List<Vector2>();
            int count = Mathf.Max(1, arc.segment_count);
            PlaneEx plane = arc.plane;
            Vector3 from = arc.from.sqrMagnitude > 1e-12f ? arc.from.normalized : plane.AxisU;
            for (int i = 0; i <= count; i++)
            {
                Vector3 dir = Quaternion.AngleAxis(arc.angle * i / count, arc.normal) * from;
                points.Add(plane.ToPlaneCoord(arc.center + dir * arc.size));
            }
        }

        /// <summary>
        /// Angle in radians (0 to 2π) by which direction b has to turn about the plane normal, in
        /// the sense of Quaternion.AngleAxis, to reach direction a; both in plane coordinates.
        /// </summary>
        public static float ComputeAngleOnDisc(Vector2 a, Vector2 b)
        {
            float angle = Mathf.Atan2(Cross(a, b), Vector2.Dot(a, b));
            if (angle < 0)
                angle += 2.0f * Mathf.PI;
            return angle;
        }

        /// <summary>
        /// The power of two nearest to value (in the log sense), at least 1/1024.
        /// </summary>
        public static float ComputeClosest2Power(float value)
        {
            if (value <= 0)
                return 1.0f / 1024.0f;
            float e = Mathf.Round(Mathf.Log(value, 2.0f));
            return Mathf.Max(1.0f / 1024.0f, Mathf.Pow(2.0f, e));
        }

        public static bool PointInRectangle(Vector2 pos, Vector3 min, Vector3 max)
        {
            return pos.x >= Mathf.Min(min.x, max.x) && pos.x <= Mathf.Max(min.x, max.x) &&
                   pos.y >= Mathf.Min(min.y, max.y) && pos.y <= Mathf.Max(min.y, max.y);
        }

        public static bool PointInTriangle(Vector2 pos, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector2 p = pos;
            Vector2 pa = a, pb = b, pc = c;
            float d1 = Cross(pb - pa, p - pa);
            float d2 = Cross(pc - pb, p - pb);
            float d3 = Cross(pa - pc, p - pc);
            bool neg = d1 < 0 || d2 < 0 || d3 < 0;
            bool pos_ = d1 > 0 || d2 > 0 || d3 > 0;
            return !(neg && pos_);
        }

        /// <summary>
        /// Barycentric weights of p in the triangle abc; false for a degenerate triangle.
        /// </summary>
        public static bool Barycentric(Vector2 p, Vector2 a, Vector2 b, Vector2 c, out Vector3 weights)
        {
            weights = Vector3.zero;
            float area = Cross(b - a, c - a);
            if (Mathf.Abs(area) < 1e-12f)
                return false;
            float wa = Cross(b - p, c - p) / area;
            float wb = Cross(c - p, a - p) / area;
            weights = new Vector3(wa, wb, 1.0f - wa - wb);
            return true;
        }

        /// <summary>
        /// Solves a 3x3 linear system by Gaussian elimination.
        /// </summary>
        public static bool Solve3(double[,] m, double[] b, out double[] x)
        {
            double[,] a = new double[3, 4];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    a[i, j] = m[i, j];
                a[i, 3] = b[i];
            }
            for (int col = 0; col < 3; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 3; r++)
                    if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
                        pivot = r;
                if (System.Math.Abs(a[pivot, col]) < 1e-12)
                {
                    x = null;
                    return false;
                }
                for (int j = 0; j < 4; j++)
                {
                    double t = a[col, j];
                    a[col, j] = a[pivot, j];
                    a[pivot, j] = t;
                }
                for (int r = 0; r < 3; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r, col] / a[col, col];
                    for (int j = col; j < 4; j++)
                        a[r, j] -= f * a[col, j];
                }
            }
            x = new double[] { a[0, 3] / a[0, 0], a[1, 3] / a[1, 1], a[2, 3] / a[2, 2] };
            return true;
        }

        /// <summary>
        /// True when the segments cross at a point inside both (shared ends and touching do not
        /// count).
        /// </summary>
        public static bool SegmentsCrossProperly(Vector2 p0, Vector2 p1, Vector2 q0, Vector2 q1)
        {
            const float eps = 1e-6f;
            float d1 = Cross(p1 - p0, q0 - p0);
            float d2 = Cross(p1 - p0, q1 - p0);
            float d3 = Cross(q1 - q0, p0 - q0);
            float d4 = Cross(q1 - q0, p1 - q0);
            return ((d1 > eps && d2 < -eps) || (d1 < -eps && d2 > eps)) &&
                   ((d3 > eps && d4 < -eps) || (d3 < -eps && d4 > eps));
        }

        /// <summary>
        /// Distance in pixels between two local positions of the active model on the current
        /// camera's screen.
        /// </summary>
        public static float DistanceOnScreen(Vector3 p0, Vector3 p1, Matrix4x4 localToWorld)
        {
            Camera camera = EditPolyEx.CurrentCamera;
            if (camera == null)
                return Vector3.Distance(p0, p1);
            Vector3 s0 = Util.ConvertWorldToScreen(camera, localToWorld.MultiplyPoint(p0));
            Vector3 s1 = Util.ConvertWorldToScreen(camera, localToWorld.MultiplyPoint(p1));
            return Vector2.Distance(s0, s1);
        }

        /// <summary>
        /// Ray against a planar quad given by its four corners in order; t is the ray parameter.
        /// </summary>
        public static bool RayRectangle(Vector3 origin, Vector3 dir, Vector3[] quad, out float t)
        {
            t = 0;
            if (quad == null || quad.Length < 4)
                return false;
            PlaneEx plane = new PlaneEx(quad[0], quad[1], quad[2]);
            if (plane.Normal.sqrMagnitude < 0.5f || !plane.RayHit(origin, dir, out t) || t < 0)
                return false;
            Vector3 hit = origin + dir * t;
            List<Vector2> loop = new List<Vector2>();
            for (int i = 0; i < 4; i++)
                loop.Add(plane.ToPlaneCoord(quad[i]));
            return Region2D.Classify(plane.ToPlaneCoord(hit), loop) >= 0;
        }

        /// <summary>
        /// True when the rectangle spanned by two screen points is wider or taller than size.
        /// </summary>
        public static bool IsRectangleSizeOver(Vector2 p0, Vector2 p1, float size)
        {
            return Mathf.Abs(p0.x - p1.x) > size || Mathf.Abs(p0.y - p1.y) > size;
        }
    }
}
