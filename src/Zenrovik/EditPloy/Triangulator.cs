using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Ear-clipping triangulation of planar polygons with holes. Holes are first joined to the
    /// outer loop by bridge edges to a visible vertex, then ears are cut off one by one.
    /// </summary>
    public static class Triangulator
    {
        /// <summary>
        /// Triangulates an outer loop (counter-clockwise) with clockwise holes. Point indices run
        /// over the outer loop first and then each hole in turn; the triangles come back
        /// counter-clockwise as index triples.
        /// </summary>
        public static List<int> Triangulate2D(List<Vector2> outer, List<List<Vector2>> holes)
        {
            List<Vector2> pts = new List<Vector2>(outer);
            List<int> ring = new List<int>();
            for (int i = 0; i < outer.Count; i++)
                ring.Add(i);

            if (holes != null && holes.Count > 0)
            {
                // Holes with the rightmost points are bridged first, as in the usual hole
                // elimination, so later bridges do not cross earlier ones.
                List<int> holeStarts = new List<int>();
                List<int> order = new List<int>();
                for (int h = 0; h < holes.Count; h++)
                {
                    holeStarts.Add(pts.Count);
                    pts.AddRange(holes[h]);
                    order.Add(h);
                }
                order.Sort((x, y) => MaxX(holes[y]).CompareTo(MaxX(holes[x])));
                for (int oi = 0; oi < order.Count; oi++)
                {
                    int h = order[oi];
                    List<Vector2> hole = holes[h];
                    if (hole.Count < 3)
                        continue;
                    int m = 0;
                    for (int i = 1; i < hole.Count; i++)
                        if (hole[i].x > hole[m].x)
                            m = i;
                    int mIdx = holeStarts[h] + m;
                    int bridge = FindBridge(pts, ring, holes, holeStarts, h, pts[mIdx]);
                    if (bridge < 0)
                        continue;
                    // ring: ... bridge, M, hole..., M, bridge, ...
                    List<int> insert = new List<int>();
                    for (int i = 0; i <= hole.Count; i++)
                        insert.Add(holeStarts[h] + (m + i) % hole.Count);
                    insert.Add(ring[bridge]);
                    ring.InsertRange(bridge + 1, insert);
                }
            }
            return EarClip(pts, ring);
        }

        static float MaxX(List<Vector2> loop)
        {
            float m = float.MinValue;
            for (int i = 0; i < loop.Count; i++)
                m = Mathf.Max(m, loop[i].x);
            return m;
        }

        /// <summary>
        /// Position in ring of the closest vertex that can be joined to m by a segment crossing no
        /// edge of the ring or of the holes.
        /// </summary>
        static int FindBridge(List<Vector2> pts, List<int> ring, List<List<Vector2>> holes, List<int> holeStarts, int skipHole, Vector2 m)
        {
            List<int> candidates = new List<int>();
            for (int i = 0; i < ring.Count; i++)
                candidates.Add(i);
            candidates.Sort((a, b) => (pts[ring[a]] - m).sqrMagnitude.CompareTo((pts[ring[b]] - m).sqrMagnitude));
            for (int c = 0; c < candidates.Count; c++)
            {
                int ri = candidates[c];
                Vector2 v = pts[ring[ri]];
                if ((v - m).sqrMagnitude < 1e-12f)
                    continue;
                bool blocked = false;
                for (int i = 0; i < ring.Count && !blocked; i++)
                {
                    Vector2 a = pts[ring[i]];
                    Vector2 b = pts[ring[(i + 1) % ring.Count]];
                    if (SegmentsCross(m, v, a, b))
                        blocked = true;
                }
                for (int h = 0; h < holes.Count && !blocked; h++)
                {
                    List<Vector2> hole = holes[h];
                    for (int i = 0; i < hole.Count && !blocked; i++)
                    {
                        if (SegmentsCross(m, v, hole[i], hole[(i + 1) % hole.Count]))
                            blocked = true;
                    }
                }
                if (blocked)
                    continue;
                // The bridge must leave the vertex into the polygon's inside.
                Vector2 prev = pts[ring[(ri + ring.Count - 1) % ring.Count]];
                Vector2 next = pts[ring[(ri + 1) % ring.Count]];
                if (!InCone(prev, v, next, m))
                    continue;
                return ri;
            }
            return candidates.Count > 0 ? candidates[0] : -1;
        }

        /// <summary>
        /// True when p lies in the inner angle of the counter-clockwise ring at v.
        /// </summary>
        static bool InCone(Vector2 prev, Vector2 v, Vector2 next, Vector2 p)
        {
            bool leftOfIn = Cross(v - prev, p - v) >= 0;
            bool leftOfOut = Cross(next - v, p - v) >= 0;
            if (Cross(v - prev, next - v) >= 0)
                return leftOfIn && leftOfOut;
            return leftOfIn || leftOfOut;
        }

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// True when the segments cross at a point inside both (touching ends do not count).
        /// </summary>
        static bool SegmentsCross(Vector2 p0, Vector2 p1, Vector2 q0, Vector2 q1)
        {
            const float eps = 1e-7f;
            if ((p0 - q0).sqrMagnitude < eps || (p0 - q1).sqrMagnitude < eps || (p1 - q0).sqrMagnitude < eps || (p1 - q1).sqrMagnitude < eps)
                return false;
            float d1 = Cross(p1 - p0, q0 - p0);
            float d2 = Cross(p1 - p0, q1 - p0);
            float d3 = Cross(q1 - q0, p0 - q0);
            float d4 = Cross(q1 - q0, p1 - q0);
            return ((d1 > eps && d2 < -eps) || (d1 < -eps && d2 > eps)) && ((d3 > eps && d4 < -eps) || (d3 < -eps && d4 > eps));
        }

        static bool PointInTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            float d1 = Cross(b - a, p - a);
            float d2 = Cross(c - b, p - b);
            float d3 = Cross(a - c, p - c);
            return d1 > 1e-9f && d2 > 1e-9f && d3 > 1e-9f;
        }

        static List<int> EarClip(List<Vector2> pts, List<int> ring)
        {
            List<int> tris = new List<int>();
            List<int> r = new List<int>(ring);
            int guard = 0;
            while (r.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < r.Count; i++)
                {
                    int ia = r[(i + r.Count - 1) % r.Count];
                    int ib = r[i];
                    int ic = r[(i + 1) % r.Count];
                    Vector2 a = pts[ia], b = pts[ib], c = pts[ic];
                    if (Cross(b - a, c - b) <= 1e-10f)
                        continue;
                    bool empty = true;
                    for (int j = 0; j < r.Count; j++)
                    {
                        int ij = r[j];
                        if (ij == ia || ij == ib || ij == ic)
                            continue;
                        Vector2 p = pts[ij];
                        if ((p - a).sqrMagnitude < 1e-12f || (p - b).sqrMagnitude < 1e-12f || (p - c).sqrMagnitude < 1e-12f)
                            continue;
                        if (PointInTriangle(p, a, b, c))
                        {
                            empty = false;
                            break;
                        }
                    }
                    if (!empty)
                        continue;
                    tris.Add(ia);
                    tris.Add(ib);
                    tris.Add(ic);
                    r.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate or numerically stuck: drop a vertex that makes no area (or the
                    // least convex one) so the loop keeps shrinking.
                    int worst = 0;
                    float worstCross = float.MaxValue;
                    for (int i = 0; i < r.Count; i++)
                    {
                        Vector2 a = pts[r[(i + r.Count - 1) % r.Count]], b = pts[r[i]], c = pts[r[(i + 1) % r.Count]];
                        float cr = Mathf.Abs(Cross(b - a, c - b));
                        if (cr < worstCross)
                        {
                            worstCross = cr;
                            worst = i;
                        }
                    }
                    Vector2 pa = pts[r[(worst + r.Count - 1) % r.Count]], pb = pts[r[worst]], pc = pts[r[(worst + 1) % r.Count]];
                    if (Cross(pb - pa, pc - pb) > 1e-10f)
                    {
                        tris.Add(r[(worst + r.Count - 1) % r.Count]);
                        tris.Add(r[worst]);
                        tris.Add(r[(worst + 1) % r.Count]);
                    }
                    r.RemoveAt(worst);
                }
            }
            if (r.Count == 3 && Cross(pts[r[1]] - pts[r[0]], pts[r[2]] - pts[r[1]]) > 1e-10f)
            {
                tris.Add(r[0]);
                tris.Add(r[1]);
                tris.Add(r[2]);
            }
            return tris;
        }

        /// <summary>
        /// Triangulates a polygon into a renderable mesh: every loop vertex once, triangles facing
        /// the polygon's plane normal. With keepOpen, an open polygon yields its vertices with no
        /// triangles instead of null.
        /// </summary>
        public static DynamicMesh Triangulate(SimplePolygon polygon, bool keepOpen)
        {
            if (polygon == null || polygon.Plane == null)
                return null;
            if (polygon.IsOpen())
            {
                if (!keepOpen)
                    return null;
                DynamicMesh lines = new DynamicMesh();
                for (int i = 0; i < polygon.GetVertexCount(); i++)
                    lines.vertices.Add(polygon.GetVertex(i).Clone());
                lines.normal = polygon.Plane.Normal;
                return lines;
            }
            Segments segments = polygon.Segments;
            Segment outside = segments.GetOutsideLoop();
            if (outside == null || outside.vertices.Count < 3)
                return null;

            PlaneEx plane = polygon.Plane;
            DynamicMesh mesh = new DynamicMesh();
            mesh.normal = plane.Normal;
            mesh.matID = polygon.MatID;

            List<Vertex> order = new List<Vertex>(outside.vertices);
            List<Vector2> outer2D = ToFront2D(plane, order);
            if (Region2D.SignedArea(outer2D) < 0)
            {
                order.Reverse();
                outer2D.Reverse();
            }
            List<List<Vector2>> holes2D = new List<List<Vector2>>();
            List<Vertex> all = new List<Vertex>(order);
            for (int h = 0; h < segments.GetHoleCount(); h++)
            {
                List<Vertex> hv = new List<Vertex>(segments.GetHole(h).vertices);
                List<Vector2> h2 = ToFront2D(plane, hv);
                if (h2.Count < 3)
                    continue;
                if (Region2D.SignedArea(h2) > 0)
                {
                    hv.Reverse();
                    h2.Reverse();
                }
                holes2D.Add(h2);
                all.AddRange(hv);
            }
            List<int> tris = Triangulate2D(outer2D, holes2D);
            for (int i = 0; i < all.Count; i++)
                mesh.vertices.Add(all[i].Clone());
            mesh.indices.AddRange(tris);
            return mesh;
        }

        /// <summary>
        /// Plane coordinates with the second axis flipped, in which a polygon facing the plane
        /// normal runs counter-clockwise.
        /// </summary>
        public static List<Vector2> ToFront2D(PlaneEx plane, List<Vertex> vertices)
        {
            List<Vector2> result = new List<Vector2>(vertices.Count);
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 p = plane.ToPlaneCoord(vertices[i].pos);
                result.Add(new Vector2(p.x, -p.y));
            }
            return result;
        }
    }
}
