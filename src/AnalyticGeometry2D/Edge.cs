using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnalyticGeometry2D
{
    /// <summary>
    /// A segment between two plan points. Two edges are equal when they join the same two
    /// coordinates in either direction, so a freshly built copy finds the stored edge in a
    /// dictionary keyed by edges.
    /// </summary>
    public class Edge
    {
        public Point p1;
        public Point p2;

        /// <summary>
        /// Tolerance for "lies on" and "is parallel" tests, in plan units (metres).
        /// </summary>
        private const double Eps = 0.00001;

        /// <summary>
        /// Height of the raised copy that GetQuad returns when no height is given.
        /// </summary>
        private const float DefaultQuadHeight = 0.1f;

        public Edge()
        {
        }

        /// <summary>
        /// Shares the end points of the given edge.
        /// </summary>
        public Edge(Edge edge)
        {
            p1 = edge.p1;
            p2 = edge.p2;
        }

        public Edge(Point _p1, Point _p2)
        {
            p1 = _p1;
            p2 = _p2;
        }

        public Edge(Vector2 _p1, Vector2 _p2)
        {
            p1 = new Point(_p1);
            p2 = new Point(_p2);
        }

        /// <summary>
        /// True when both ends have the same coordinates.
        /// </summary>
        public bool IsPoint
        {
            get { return p1 == p2; }
        }

        public float Length
        {
            get { return Point.Distance(p1, p2); }
        }

        /// <summary>
        /// Direction of p1 to p2 measured from the +X axis, counter-clockwise positive, in
        /// (-180, 180] degrees, or in radians when inDegree is false. The two directions of one
        /// segment give different values, so the angle can key the edges leaving a point.
        /// </summary>
        public float AngleToX(bool inDegree = true)
        {
            double rad = Math.Atan2(p2.y - p1.y, p2.x - p1.x);
            return inDegree ? (float)(rad * 180.0 / Math.PI) : (float)rad;
        }

        /// <summary>
        /// Unit normal on the left of p1 to p2, that is the direction turned 90 degrees
        /// counter-clockwise. Example: (0,0) to (1,0) gives (0,1). A zero-length edge gives zero.
        /// </summary>
        public Vector2 Normal()
        {
            Vector2 n = new Vector2(-(p2.y - p1.y), p2.x - p1.x);
            return n.normalized;
        }

        /// <summary>
        /// Distance from p to the line through the edge, never negative. For a zero-length edge
        /// it is the distance to that point.
        /// </summary>
        public float DisToPoint(Point p)
        {
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len < Eps)
                return Point.Distance(p1, p);
            double cross = dx * (p.y - p1.y) - dy * (p.x - p1.x);
            return (float)(Math.Abs(cross) / len);
        }

        /// <summary>
        /// Foot of the perpendicular from p onto the line through the edge. It may lie beyond the
        /// ends; PointOnEdge tells.
        /// </summary>
        public Point FootPoint(Point p)
        {
            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;
            double len2 = dx * dx + dy * dy;
            if (len2 < Eps * Eps)
                return new Point(p1);
            double t = ((p.x - p1.x) * dx + (p.y - p1.y) * dy) / len2;
            return new Point((float)(p1.x + t * dx), (float)(p1.y + t * dy));
        }

        /// <summary>
        /// True when p lies on the segment, ends included, within eps.
        /// </summary>
        public bool PointOnEdge(Point p, double eps = 0.0001)
        {
            return DistanceToSegment(p.x, p.y, p1.x, p1.y, p2.x, p2.y) <= eps;
        }

        /// <summary>
        /// Moves the nearer end of this edge and of e onto the crossing of their lines, so the two
        /// meet in a corner. Edges that already share an end count as joined. Parallel edges
        /// cannot be joined and give false.
        /// </summary>
        public virtual bool Chamfer(Edge e)
        {
            if (p1.Equals(e.p1) || p1.Equals(e.p2) || p2.Equals(e.p1) || p2.Equals(e.p2))
                return true;
            Point cross = CrossPoint(this, e);
            if ((object)cross == null)
                return false;

            if (p1.Distance(cross) < p2.Distance(cross))
                p1 = cross;
            else
                p2 = cross;

            if (e.p1.Distance(cross) < e.p2.Distance(cross))
                e.p1 = cross;
            else
                e.p2 = cross;
            return true;
        }

        #region 静态方法

        /// <summary>
        /// z of the 2D cross product of a and b taken as vectors.
        /// </summary>
        public static float CrossProduct(Point a, Point b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// True when the two segments touch or cross, ends and overlaps included. With
        /// exceptCommonPoint, edges that only meet at an end they share do not count; edges that
        /// share an end and run on along each other still do.
        /// </summary>
        public static bool IsCross(Edge a, Edge b, bool exceptCommonPoint = false)
        {
            if (exceptCommonPoint)
            {
                Point common = null, otherA = null, otherB = null;
                if (a.p1 == b.p1) { common = a.p1; otherA = a.p2; otherB = b.p2; }
                else if (a.p1 == b.p2) { common = a.p1; otherA = a.p2; otherB = b.p1; }
                else if (a.p2 == b.p1) { common = a.p2; otherA = a.p1; otherB = b.p2; }
                else if (a.p2 == b.p2) { common = a.p2; otherA = a.p1; otherB = b.p1; }

                if ((object)common != null)
                {
                    double ax = otherA.x - common.x, ay = otherA.y - common.y;
                    double bx = otherB.x - common.x, by = otherB.y - common.y;
                    double la = Math.Sqrt(ax * ax + ay * ay), lb = Math.Sqrt(bx * bx + by * by);
                    if (la < Eps || lb < Eps)
                        return false;
                    double sin = (ax * by - ay * bx) / (la * lb);
                    // Not on one line: the shared end is their only contact.
                    if (Math.Abs(sin) > Eps)
                        return false;
                    // On one line: they overlap when both leave the shared end the same way.
                    return ax * bx + ay * by > 0;
                }
            }
            return IsCross(a.p1, a.p2, b.p1, b.p2);
        }

        /// <summary>
        /// True when segment a1-a2 and segment b1-b2 touch or cross, ends and overlaps included.
        /// </summary>
        public static bool IsCross(Point a1, Point a2, Point b1, Point b2)
        {
            return SegmentsTouch(a1.x, a1.y, a2.x, a2.y, b1.x, b1.y, b2.x, b2.y);
        }

        /// <summary>
        /// Crossing point of the lines through the two edges, or null when they are parallel
        /// (overlapping edges included). When an end of one edge lies on the other line, that end
        /// is returned exactly, so splitting at it makes no sliver.
        /// </summary>
        public static Point CrossPoint(Edge a, Edge b)
        {
            double d1x = a.p2.x - a.p1.x, d1y = a.p2.y - a.p1.y;
            double d2x = b.p2.x - b.p1.x, d2y = b.p2.y - b.p1.y;
            double l1 = Math.Sqrt(d1x * d1x + d1y * d1y);
            double l2 = Math.Sqrt(d2x * d2x + d2y * d2y);
            if (l1 < Eps || l2 < Eps)
                return null;
            double denom = d1x * d2y - d1y * d2x;
            if (Math.Abs(denom) / (l1 * l2) < Eps)
                return null;

            if (a.DisToPoint(b.p1) < Eps) return new Point(b.p1);
            if (a.DisToPoint(b.p2) < Eps) return new Point(b.p2);
            if (b.DisToPoint(a.p1) < Eps) return new Point(a.p1);
            if (b.DisToPoint(a.p2) < Eps) return new Point(a.p2);

            double t = ((b.p1.x - a.p1.x) * d2y - (b.p1.y - a.p1.y) * d2x) / denom;
            return new Point((float)(a.p1.x + t * d1x), (float)(a.p1.y + t * d1y));
        }

        /// <summary>
        /// True when p lies on segment a-b, ends included.
        /// </summary>
        public static bool PointOnEdge(Vector2 p, Vector2 a, Vector2 b)
        {
            return DistanceToSegment(p.x, p.y, a.x, a.y, b.x, b.y) <= 0.0001;
        }

        public static bool PointOnEdge(Point p, Point a, Point b)
        {
            return DistanceToSegment(p.x, p.y, a.x, a.y, b.x, b.y) <= 0.0001;
        }

        /// <summary>
        /// The band of the given width around segment a-b on the floor plane (plan y goes to world
        /// z). [0] is the band at y = 0 and [1] the same band raised to y = height. Corners run
        /// a-right, a-left, b-left, b-right, so the triangles 0,1,2 and 2,3,0 face up.
        /// </summary>
        public static List<Vector3[]> GetQuad(Vector2 a, Vector2 b, float width, float height = DefaultQuadHeight)
        {
            Vector2 n = new Vector2(-(b.y - a.y), b.x - a.x).normalized * (width / 2);
            Vector3[] bottom = new Vector3[]
            {
                new Vector3(a.x - n.x, 0, a.y - n.y),
                new Vector3(a.x + n.x, 0, a.y + n.y),
                new Vector3(b.x + n.x, 0, b.y + n.y),
                new Vector3(b.x - n.x, 0, b.y - n.y)
            };
            Vector3[] top = new Vector3[bottom.Length];
            for (int i = 0; i < bottom.Length; i++)
            {
                top[i] = new Vector3(bottom[i].x, height, bottom[i].z);
            }
            return new List<Vector3[]> { bottom, top };
        }

        public static List<Vector3[]> GetQuad(Point a, Point b, float width, float height = DefaultQuadHeight)
        {
            return GetQuad(new Vector2(a.x, a.y), new Vector2(b.x, b.y), width, height);
        }

        /// <summary>
        /// The floor band ([0] of GetQuad) of every edge, in list order.
        /// </summary>
        public static List<Vector3[]> GetQuads(List<Edge> edges, float width, float height)
        {
            List<Vector3[]> quads = new List<Vector3[]>(edges.Count);
            for (int i = 0; i < edges.Count; i++)
            {
                quads.Add(GetQuad(edges[i].p1, edges[i].p2, width, height)[0]);
            }
            return quads;
        }

        #endregion

        #region 内部计算

        private static double DistanceToSegment(double px, double py, double ax, double ay, double bx, double by)
        {
            double dx = bx - ax, dy = by - ay;
            double len2 = dx * dx + dy * dy;
            double t = 0;
            if (len2 > 0)
            {
                t = ((px - ax) * dx + (py - ay) * dy) / len2;
                if (t < 0) t = 0;
                else if (t > 1) t = 1;
            }
            double cx = ax + t * dx - px, cy = ay + t * dy - py;
            return Math.Sqrt(cx * cx + cy * cy);
        }

        private static bool SegmentsTouch(double a1x, double a1y, double a2x, double a2y,
            double b1x, double b1y, double b2x, double b2y)
        {
            // Bounding boxes first; this also keeps collinear but separate segments apart.
            if (Math.Max(a1x, a2x) + Eps < Math.Min(b1x, b2x) || Math.Max(b1x, b2x) + Eps < Math.Min(a1x, a2x) ||
                Math.Max(a1y, a2y) + Eps < Math.Min(b1y, b2y) || Math.Max(b1y, b2y) + Eps < Math.Min(a1y, a2y))
                return false;

            double d1 = Side(b1x, b1y, b2x, b2y, a1x, a1y);
            double d2 = Side(b1x, b1y, b2x, b2y, a2x, a2y);
            double d3 = Side(a1x, a1y, a2x, a2y, b1x, b1y);
            double d4 = Side(a1x, a1y, a2x, a2y, b2x, b2y);

            if (((d1 > Eps && d2 < -Eps) || (d1 < -Eps && d2 > Eps)) &&
                ((d3 > Eps && d4 < -Eps) || (d3 < -Eps && d4 > Eps)))
                return true;

            // An end on (or within Eps of) the other segment.
            if (DistanceToSegment(a1x, a1y, b1x, b1y, b2x, b2y) <= Eps) return true;
            if (DistanceToSegment(a2x, a2y, b1x, b1y, b2x, b2y) <= Eps) return true;
            if (DistanceToSegment(b1x, b1y, a1x, a1y, a2x, a2y) <= Eps) return true;
            if (DistanceToSegment(b2x, b2y, a1x, a1y, a2x, a2y) <= Eps) return true;
            return false;
        }

        /// <summary>
        /// Signed distance of p from the line a-b: positive on the left.
        /// </summary>
        private static double Side(double ax, double ay, double bx, double by, double px, double py)
        {
            double dx = bx - ax, dy = by - ay;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len < Eps)
                return Math.Sqrt((px - ax) * (px - ax) + (py - ay) * (py - ay));
            return (dx * (py - ay) - dy * (px - ax)) / len;
        }

        #endregion

        #region 相等

        public override bool Equals(object obj)
        {
            Edge other = obj as Edge;
            if ((object)other == null)
                return false;
            return (p1 == other.p1 && p2 == other.p2) || (p1 == other.p2 && p2 == other.p1);
        }

        /// <summary>
        /// The same for both directions. Built from the points' mutable coordinates, so moved
        /// edges need RefreshHashTable like moved points do.
        /// </summary>
        public override int GetHashCode()
        {
            int h1 = (object)p1 == null ? 0 : p1.GetHashCode();
            int h2 = (object)p2 == null ? 0 : p2.GetHashCode();
            return h1 ^ h2;
        }

        public static bool operator ==(Edge e1, Edge e2)
        {
            if ((object)e1 != null)
                return e1.Equals(e2);
            return (object)e2 == null;
        }

        public static bool operator !=(Edge e1, Edge e2)
        {
            return !(e1 == e2);
        }

        #endregion
    }
}
