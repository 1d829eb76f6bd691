using System;
using System.Collections.Generic;
using UnityEngine;

namespace Poly2Tri
{
    /// <summary>
    /// Orientation test shared by the triangulator.
    /// </summary>
    public static class TriangulationUtil
    {
        /// <summary>
        /// Below this the three points count as lying on one line.
        /// </summary>
        public const double EPSILON = 1e-12;

        /// <summary>
        /// Turn direction of pa, pb, pc: CCW when pc lies left of pa→pb.
        /// </summary>
        public static Orientation Orient2d(Vector2 pa, Vector2 pb, Vector2 pc)
        {
            double val = Cross(pa.x, pa.y, pb.x, pb.y, pc.x, pc.y);
            if (val > -EPSILON && val < EPSILON)
            {
                return Orientation.Collinear;
            }
            return val > 0 ? Orientation.CCW : Orientation.CW;
        }

        internal static double Cross(double ax, double ay, double bx, double by, double cx, double cy)
        {
            return (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
        }
    }

    /// <summary>
    /// Triangulates a simple polygon, optionally with holes (TriangulationMode.Polygon), by
    /// joining each hole to the outline with a bridge and clipping ears from the joined ring.
    /// Vertices are numbered outline first, then each hole in order; every triangle is
    /// counter-clockwise (Orientation.CCW) whatever the winding of the input rings.
    /// </summary>
    public static class PolygonTriangulator
    {
        public static List<int> Triangulate(IList<Vector2> outer, List<List<Vector2>> holes = null)
        {
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            List<int> triangles = new List<int>();
            if (outer == null || outer.Count < 3)
            {
                return triangles;
            }

            List<int> ring = new List<int>(outer.Count);
            for (int i = 0; i < outer.Count; i++)
            {
                xs.Add(outer[i].x);
                ys.Add(outer[i].y);
                ring.Add(i);
            }
            if (SignedArea(ring, xs, ys) < 0)
            {
                ring.Reverse();
            }

            if (holes != null)
            {
                List<List<int>> holeRings = new List<List<int>>();
                for (int h = 0; h < holes.Count; h++)
                {
                    List<int> hr = new List<int>();
                    if (holes[h] != null)
                    {
                        for (int i = 0; i < holes[h].Count; i++)
                        {
                            hr.Add(xs.Count);
                            xs.Add(holes[h][i].x);
                            ys.Add(holes[h][i].y);
                        }
                    }
                    // A ring with fewer than three points encloses nothing; its vertices stay
                    // numbered but unused.
                    if (hr.Count < 3)
                    {
                        continue;
                    }
                    // Holes run clockwise so that, spliced into the counter-clockwise outline,
                    // they keep the hole's area outside the ring.
                    if (SignedArea(hr, xs, ys) > 0)
                    {
                        hr.Reverse();
                    }
                    holeRings.Add(hr);
                }

                // Rightmost holes first, so each bridge runs right to a ring that is already
                // joined.
                holeRings.Sort((a, b) => MaxX(b, xs).CompareTo(MaxX(a, xs)));
                for (int h = 0; h < holeRings.Count; h++)
                {
                    ring = Bridge(ring, holeRings[h], xs, ys);
                }
            }

            ClipEars(ring, xs, ys, triangles);
            return triangles;
        }

        #region 桥接

        private static double MaxX(List<int> ring, List<double> xs)
        {
            double m = double.MinValue;
            for (int i = 0; i < ring.Count; i++)
            {
                m = Math.Max(m, xs[ring[i]]);
            }
            return m;
        }

        /// <summary>
        /// Joins the hole to the ring through its rightmost vertex M and a ring vertex P that M can
        /// see, giving ring ... P, M, (hole), M, P ... .
        /// </summary>
        private static List<int> Bridge(List<int> ring, List<int> hole, List<double> xs, List<double> ys)
        {
            int mPos = 0;
            for (int i = 1; i < hole.Count; i++)
            {
                int a = hole[i], b = hole[mPos];
                if (xs[a] > xs[b] || (xs[a] == xs[b] && ys[a] < ys[b]))
                {
                    mPos = i;
                }
            }
            int m = hole[mPos];
            double mx = xs[m], my = ys[m];

            // Nearest crossing of the ray from M towards +x with an edge of the ring.
            int hitPos = -1;
            double hitX = double.MaxValue;
            for (int i = 0; i < ring.Count; i++)
            {
                int a = ring[i], b = ring[(i + 1) % ring.Count];
                double ay = ys[a], by = ys[b];
                if ((ay > my && by > my) || (ay < my && by < my) || ay == by)
                {
                    continue;
                }
                double x = xs[a] + (my - ay) * (xs[b] - xs[a]) / (by - ay);
                if (x < mx - 1e-12)
                {
                    continue;
                }
                if (x < hitX)
                {
                    hitX = x;
                    // The end with the larger x is the candidate bridge end.
                    hitPos = xs[a] >= xs[b] ? i : (i + 1) % ring.Count;
                }
            }
            if (hitPos < 0)
            {
                // No edge to the right (the hole is not inside): bridge to the nearest vertex.
                double best = double.MaxValue;
                for (int i = 0; i < ring.Count; i++)
                {
                    double d = Sq(xs[ring[i]] - mx) + Sq(ys[ring[i]] - my);
                    if (d < best)
                    {
                        best = d;
                        hitPos = i;
                    }
                }
            }
            else
            {
                int p = ring[hitPos];
                double px = xs[p], py = ys[p];
                double ix = hitX, iy = my;
                // A reflex ring vertex inside the triangle M, I, P would block the view of P; the
                // one making the smallest angle with the ray is visible instead.
                double bestAngle = double.MaxValue, bestDist = double.MaxValue;
                int bestPos = -1;
                for (int i = 0; i < ring.Count; i++)
                {
                    int r = ring[i];
                    if (r == p)
                    {
                        continue;
                    }
                    int prev = ring[(i - 1 + ring.Count) % ring.Count];
                    int next = ring[(i + 1) % ring.Count];
                    if (TriangulationUtil.Cross(xs[prev], ys[prev], xs[r], ys[r], xs[next], ys[next]) > 0)
                    {
                        continue;
                    }
                    if (!PointInTriangle(xs[r], ys[r], mx, my, ix, iy, px, py))
                    {
                        continue;
                    }
                    double dx = xs[r] - mx, dy = ys[r] - my;
                    double angle = Math.Abs(Math.Atan2(dy, dx));
                    double dist = dx * dx + dy * dy;
                    if (angle < bestAngle - 1e-12 || (Math.Abs(angle - bestAngle) <= 1e-12 && dist < bestDist))
                    {
                        bestAngle = angle;
                        bestDist = dist;
                        bestPos = i;
                    }
                }
                if (bestPos >= 0)
                {
                    hitPos = bestPos;
                }
            }

            List<int> joined = new List<int>(ring.Count + hole.Count + 2);
            for (int i = 0; i <= hitPos; i++)
            {
                joined.Add(ring[i]);
            }
            for (int i = 0; i <= hole.Count; i++)
            {
                joined.Add(hole[(mPos + i) % hole.Count]);
            }
            joined.Add(ring[hitPos]);
            for (int i = hitPos + 1; i < ring.Count; i++)
            {
                joined.Add(ring[i]);
            }
            return joined;
        }

        #endregion

        #region 耳切

        private static void ClipEars(List<int> ring, List<double> xs, List<double> ys, List<int> triangles)
        {
            List<int> v = new List<int>(ring);
            int guard = 0;
            while (v.Count > 3 && guard++ < 100000)
            {
                int n = v.Count;
                int ear = -1;
                int degenerate = -1;
                for (int i = 0; i < n; i++)
                {
                    int a = v[(i - 1 + n) % n], b = v[i], c = v[(i + 1) % n];
                    double cross = TriangulationUtil.Cross(xs[a], ys[a], xs[b], ys[b], xs[c], ys[c]);
                    double scale = Math.Sqrt((Sq(xs[b] - xs[a]) + Sq(ys[b] - ys[a])) * (Sq(xs[c] - xs[b]) + Sq(ys[c] - ys[b])));
                    if (Math.Abs(cross) <= 1e-9 * scale || scale == 0)
                    {
                        // A straight-through corner or a repeated point adds no area.
                        if (degenerate < 0)
                        {
                            degenerate = i;
                        }
                        continue;
                    }
                    if (cross < 0)
                    {
                        continue;
                    }
                    if (IsEar(v, i, xs, ys))
                    {
                        ear = i;
                        break;
                    }
                }

                if (ear < 0 && degenerate >= 0)
                {
                    v.RemoveAt(degenerate);
                    continue;
                }
                if (ear < 0)
                {
                    // Self-touching input: no clean ear. The most convex corner is cut so the
                    // loop always ends.
                    double best = double.MinValue;
                    for (int i = 0; i < n; i++)
                    {
                        int a = v[(i - 1 + n) % n], b = v[i], c = v[(i + 1) % n];
                        double cross = TriangulationUtil.Cross(xs[a], ys[a], xs[b], ys[b], xs[c], ys[c]);
                        if (cross > best)
                        {
                            best = cross;
                            ear = i;
                        }
                    }
                    if (best <= 0)
                    {
                        break;
                    }
                }

                int pa = v[(ear - 1 + n) % n], pb = v[ear], pc = v[(ear + 1) % n];
                triangles.Add(pa);
                triangles.Add(pb);
                triangles.Add(pc);
                v.RemoveAt(ear);
            }

            if (v.Count == 3)
            {
                double cross = TriangulationUtil.Cross(xs[v[0]], ys[v[0]], xs[v[1]], ys[v[1]], xs[v[2]], ys[v[2]]);
                if (cross > 0)
                {
                    triangles.Add(v[0]);
                    triangles.Add(v[1]);
                    triangles.Add(v[2]);
                }
            }
        }

        /// <summary>
        /// No other vertex of the ring lies inside or on the triangle, points at a corner's own
        /// position (bridge copies) excepted.
        /// </summary>
        private static bool IsEar(List<int> v, int i, List<double> xs, List<double> ys)
        {
            int n = v.Count;
            int a = v[(i - 1 + n) % n], b = v[i], c = v[(i + 1) % n];
            for (int k = 0; k < n; k++)
            {
                int p = v[k];
                if (p == a || p == b || p == c)
                {
                    continue;
                }
                double x = xs[p], y = ys[p];
                if ((x == xs[a] && y == ys[a]) || (x == xs[b] && y == ys[b]) || (x == xs[c] && y == ys[c]))
                {
                    continue;
                }
                if (PointInTriangle(x, y, xs[a], ys[a], xs[b], ys[b], xs[c], ys[c]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 工具

        /// <summary>
        /// Inside or on the border of triangle a, b, c, in either winding.
        /// </summary>
        private static bool PointInTriangle(double px, double py, double ax, double ay, double bx, double by, double cx, double cy)
        {
            double d1 = TriangulationUtil.Cross(ax, ay, bx, by, px, py);
            double d2 = TriangulationUtil.Cross(bx, by, cx, cy, px, py);
            double d3 = TriangulationUtil.Cross(cx, cy, ax, ay, px, py);
            bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNeg && hasPos);
        }

        private static double SignedArea(List<int> ring, List<double> xs, List<double> ys)
        {
            double sum = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                int a = ring[i], b = ring[(i + 1) % ring.Count];
                sum += xs[a] * ys[b] - xs[b] * ys[a];
            }
            return sum * 0.5;
        }

        private static double Sq(double d)
        {
            return d * d;
        }

        #endregion
    }
}
