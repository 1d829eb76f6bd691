/*
 * Runs every operation through one pipeline. Input loops are cleaned and oriented, and each loop
 * edge becomes a segment tagged with its set. SplitAll cuts the segments at every contact and
 * snaps their ends to shared ids in a PointPool. A per-operation rule then keeps, drops or
 * reverses each fragment, and Assemble walks the remaining directed fragments back into loops.
 * Boolean and SplitByLines both follow this path; Group afterwards pairs holes with their outer
 * loops. The single Eps tolerance drives point merging, on-segment tests and loop cleanup alike,
 * so changing it shifts every result together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Planar region arithmetic in plane coordinates, the engine behind the polygon booleans and
    /// the splitting of faces by drawn lines. A region is a set of closed loops read with the
    /// even-odd rule; results come back with outer loops counter-clockwise (positive area) and
    /// holes clockwise.
    /// </summary>
    public static class Region2D
    {
        public enum Op
        {
            Union,
            Intersect,
            Subtract,
            Xor
        }

        /// <summary>
        /// Distance tolerance in plane units; area checks compare against Eps * Eps, which is 1e-8.
        /// </summary>
        public const float Eps = 0.0001f;

        /// <summary>
        /// An outer loop with the holes that lie inside it.
        /// </summary>
        public class Face
        {
            public List<Vector2> outer;
            public List<List<Vector2>> holes = new List<List<Vector2>>();
        }

        #region basic geometry

        /// <summary>
        /// Shoelace sum over the closed loop, where the last point joins the first; the result is
        /// positive for counter-clockwise loops. For the square (0,0),(1,0),(1,1),(0,1) the terms
        /// are 0, 1, 1, 0, giving an area of 1. An empty loop gives 0.
        /// </summary>
        public static float SignedArea(List<Vector2> loop)
        {
            float a = 0.0f;
            for (int i = 0; i < loop.Count; i++)
            {
                Vector2 p = loop[i];
                Vector2 q = loop[(i + 1) % loop.Count];
                a += p.x * q.y - q.x * p.y;
            }
            return a * 0.5f;
        }

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// True when p lies on the segment ab within Eps.
        /// </summary>
        public static bool OnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 d = b - a;
            float len2 = d.sqrMagnitude;
            // A segment of near-zero length is treated as a single point.
            if (len2 < 1e-12f)
                return (p - a).sqrMagnitude < Eps * Eps;
            float t = Vector2.Dot(p - a, d) / len2;
            // A projection outside the segment counts only when p is within Eps of one of the
            // ends. A projection up to 1e-6 past an end falls through to the clamped test below.
            if (t < -1e-6f || t > 1 + 1e-6f)
                return (p - a).sqrMagnitude < Eps * Eps || (p - b).sqrMagnitude < Eps * Eps;
            Vector2 c = a + d * Mathf.Clamp01(t);
            return (p - c).sqrMagnitude < Eps * Eps;
        }

        /// <summary>
        /// 1 inside, 0 on the boundary, -1 outside, with the even-odd rule over every loop.
        /// </summary>
        public static int Classify(Vector2 p, List<List<Vector2>> loops)
        {
            // Casts a ray towards +x. Every crossing of any loop flips the state, so nested loops
            // act as holes whatever their winding. An edge within Eps of p returns 0 at once, even
            // if an earlier loop already flipped the state.
            bool inside = false;
            for (int l = 0; l < loops.Count; l++)
            {
                List<Vector2> loop = loops[l];
                int n = loop.Count;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Vector2 a = loop[j];
                    Vector2 b = loop[i];
                    if (OnSegment(p, a, b))
                        return 0;
                    // The half-open test counts a vertex lying on the ray only once. It also skips
                    // horizontal edges, so the division below never divides by zero.
                    if ((b.y > p.y) != (a.y > p.y))
                    {
                        // This is the x where the edge meets the horizontal line through p. Only
                        // crossings to the right of p flip the state.
                        float x = (a.x - b.x) * (p.y - b.y) / (a.y - b.y) + b.x;
                        if (p.x < x)
                            inside = !inside;
                    }
                }
            }
            return inside ? 1 : -1;
        }

        public static int Classify(Vector2 p, List<Vector2> loop)
        {
            return Classify(p, new List<List<Vector2>> { loop });
        }

        /// <summary>
        /// A point strictly inside the loop (for a loop of positive or negative winding), used to
        /// decide which loop contains which.
        /// </summary>
        public static Vector2 InteriorPoint(List<Vector2> loop)
        {
            float area = SignedArea(loop);
            // The sign makes the left normal (-d.y, d.x) point into the loop for either winding.
            float sign = area >= 0 ? 1.0f : -1.0f;
            // Tries points just to the inner side of each edge middle.
            float best = -1.0f;
            Vector2 bestPoint = loop.Count > 0 ? loop[0] : Vector2.zero;
            for (int i = 0; i < loop.Count; i++)
            {
                Vector2 a = loop[i];
                Vector2 b = loop[(i + 1) % loop.Count];
                Vector2 d = b - a;
                float len = d.magnitude;
                if (len < Eps)
                    continue;
                Vector2 inward = new Vector2(-d.y, d.x) / len * sign;
                for (int k = 1; k <= 3; k++)
                {
                    // Probes lie 0.002, 0.004 and 0.006 in from the edge middle, capped at a
                    // quarter of the edge length. On an edge of length 0.004 all three probes sit
                    // at 0.001.
                    float off = Mathf.Min(len * 0.25f, Eps * 20.0f * k);
                    Vector2 p = (a + b) * 0.5f + inward * off;
                    if (Classify(p, loop) == 1)
                    {
                        float clearance = DistanceToLoop(p, loop);
                        // Among the inside probes, the one farthest from the boundary wins, which
                        // keeps the chosen point clear of thin parts. Only the first inside probe
                        // per edge is tried.
                        if (clearance > best)
                        {
                            best = clearance;
                            bestPoint = p;
                        }
                        break;
                    }
                }
            }
            // If no probe lands inside, the first vertex is returned, or zero for an empty loop.
            return bestPoint;
        }

        static float DistanceToLoop(Vector2 p, List<Vector2> loop)
        {
            float best = float.MaxValue;
            for (int i = 0; i < loop.Count; i++)
            {
                Vector2 a = loop[i];
                Vector2 b = loop[(i + 1) % loop.Count];
                Vector2 d = b - a;
                float len2 = d.sqrMagnitude;
                // Projects onto each edge and clamps the result to the edge. An empty loop returns
                // float.MaxValue.
                float t = len2 < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, d) / len2);
                best = Mathf.Min(best, (p - (a + d * t)).magnitude);
            }
            return best;
        }

        /// <summary>
        /// Removes repeated points and points in the middle of straight runs.
        /// </summary>
        public static List<Vector2> CleanLoop(List<Vector2> loop)
        {
            List<Vector2> pts = new List<Vector2>();
            for (int i = 0; i < loop.Count; i++)
            {
                // The first pass drops points within Eps of the previous kept point; the next step
                // drops trailing points that repeat the first one.
                if (pts.Count == 0 || (pts[pts.Count - 1] - loop[i]).sqrMagnitude > Eps * Eps)
                    pts.Add(loop[i]);
            }
            while (pts.Count > 1 && (pts[0] - pts[pts.Count - 1]).sqrMagnitude <= Eps * Eps)
                pts.RemoveAt(pts.Count - 1);
            bool changed = true;
            // The scan restarts after each removal because indices shift. It ends when a full pass
            // removes nothing or fewer than three points remain.
            while (changed && pts.Count >= 3)
            {
                changed = false;
                for (int i = 0; i < pts.Count; i++)
                {
                    Vector2 prev = pts[(i + pts.Count - 1) % pts.Count];
                    Vector2 cur = pts[i];
                    Vector2 next = pts[(i + 1) % pts.Count];
                    Vector2 d0 = cur - prev;
                    Vector2 d1 = next - cur;
                    float l0 = d0.magnitude, l1 = d1.magnitude;
                    if (l0 < Eps || l1 < Eps)
                    {
                        pts.RemoveAt(i);
                        changed = true;
                        break;
                    }
                    // Collinear within a small distance of the chord, or a spike going back.
                    float dist = Mathf.Abs(Cross(next - prev, cur - prev)) / Mathf.Max((next - prev).magnitude, 1e-9f);
                    // A spike is a point where the path reverses along nearly the same line.
                    // Removing it also drops walks that go out and straight back.
                    bool spike = Vector2.Dot(d0, d1) < 0 && Mathf.Abs(Cross(d0 / l0, d1 / l1)) < 1e-4f;
                    if ((dist < Eps * 0.5f && Vector2.Dot(d0, d1) > 0) || spike)
                    {
                        pts.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
            return pts;
        }

        /// <summary>
        /// Gives each loop the winding of its nesting depth: loops inside an even number of other
        /// loops become outer loops (counter-clockwise), the others holes (clockwise).
        /// </summary>
        public static List<List<Vector2>> Orient(List<List<Vector2>> loops)
        {
            List<List<Vector2>> result = new List<List<Vector2>>();
            for (int i = 0; i < loops.Count; i++)
            {
                List<Vector2> loop = CleanLoop(loops[i]);
                // Loops with fewer than three points or with an area below Eps * Eps are
                // discarded.
                if (loop.Count < 3 || Mathf.Abs(SignedArea(loop)) < Eps * Eps)
                    continue;
                result.Add(loop);
            }
            List<List<Vector2>> oriented = new List<List<Vector2>>();
            for (int i = 0; i < result.Count; i++)
            {
                Vector2 p = InteriorPoint(result[i]);
                int depth = 0;
                for (int j = 0; j < result.Count; j++)
                {
                    // Depth counts only strictly larger loops that contain this loop's interior
                    // point. This stops two loops of equal size from counting each other.
                    if (i != j && Classify(p, result[j]) == 1 && Mathf.Abs(SignedArea(result[j])) > Mathf.Abs(SignedArea(result[i])))
                        depth++;
                }
                List<Vector2> loop = new List<Vector2>(result[i]);
                float area = SignedArea(loop);
                // The loop is reversed when the parity of its depth and the sign of its area
                // disagree. A square inside another square gets depth 1 and becomes clockwise,
                // while the outer square, at depth 0, becomes counter-clockwise.
                if ((depth % 2 == 0) != (area > 0))
                    loop.Reverse();
                oriented.Add(loop);
            }
            return oriented;
        }

        /// <summary>
        /// Groups oriented loops into faces: each clockwise loop goes to the smallest
        /// counter-clockwise loop that contains it.
        /// </summary>
        public static List<Face> Group(List<List<Vector2>> loops)
        {
            List<Face> faces = new List<Face>();
            List<List<Vector2>> holes = new List<List<Vector2>>();
            for (int i = 0; i < loops.Count; i++)
            {
                // The sign of the area decides the role, so the input must already be oriented.
                if (SignedArea(loops[i]) > 0)
                    faces.Add(new Face() { outer = loops[i] });
                else
                    holes.Add(loops[i]);
            }
            for (int i = 0; i < holes.Count; i++)
            {
                Vector2 p = InteriorPoint(holes[i]);
                Face best = null;
                float bestArea = float.MaxValue;
                for (int j = 0; j < faces.Count; j++)
                {
                    float area = SignedArea(faces[j].outer);
                    // A hole goes to the smallest positive loop that contains its interior point
                    // and has more area than the hole (-SignedArea of a clockwise hole is
                    // positive). A hole that no loop contains is dropped.
                    if (area < bestArea && Classify(p, faces[j].outer) == 1 && area > -SignedArea(holes[i]))
                    {
                        best = faces[j];
                        bestArea = area;
                    }
                }
                if (best != null)
                    best.holes.Add(holes[i]);
            }
            return faces;
        }

        #endregion

        #region segment graph

        /// <summary>
        /// Points merged within Eps, so that ends that meet get the same id.
        /// </summary>
        class PointPool
        {
            public List<Vector2> points = new List<Vector2>();
            Dictionary<long, List<int>> grid = new Dictionary<long, List<int>>();
            /// <summary>
            /// Cells are four times the merge radius, so searching the 3x3 block around a point
            /// covers every stored point within Eps.
            /// </summary>
            const float cell = Eps * 4.0f;

            static long Key(int x, int y)
            {
                // x goes in the high 32 bits and y, as unsigned, in the low 32. The shifted x has
                // zero low bits, so each pair of cells gets a distinct key.
                return ((long)x << 32) ^ (uint)y;
            }

            /// <summary>
            /// The first stored point found within Eps supplies the id. Stored positions never
            /// move, so an id always keeps the position where it was first added.
            /// </summary>
            public int Get(Vector2 p)
            {
                int cx = Mathf.FloorToInt(p.x / cell);
                int cy = Mathf.FloorToInt(p.y / cell);
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        List<int> list;
                        if (grid.TryGetValue(Key(cx + dx, cy + dy), out list))
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                if ((points[list[i]] - p).sqrMagnitude <= Eps * Eps)
                                    return list[i];
                            }
                        }
                    }
                int id = points.Count;
                points.Add(p);
                List<int> l;
                if (!grid.TryGetValue(Key(cx, cy), out l))
                {
                    l = new List<int>();
                    grid.Add(Key(cx, cy), l);
                }
                l.Add(id);
                return id;
            }
        }

        struct Seg
        {
            public Vector2 a;
            public Vector2 b;
            /// <summary>
            /// 0 for the first operand or the region, 1 for the second operand or a cutting line.
            /// </summary>
            public int set;
        }

        struct Frag
        {
            /// <summary>
            /// a and b are ids into PointPool.points.
            /// </summary>
            public int a;
            public int b;
            public int set;
        }

        /// <summary>
        /// Splits every segment where it meets another segment (crossings, touching ends and the
        /// ends of overlapping runs), and returns the pieces as point ids.
        /// </summary>
        static List<Frag> SplitAll(List<Seg> segs, PointPool pool)
        {
            List<Frag> frags = new List<Frag>();
            // Compares every segment with every other one, so cost grows with the square of the
            // segment count.
            for (int i = 0; i < segs.Count; i++)
            {
                Seg s = segs[i];
                Vector2 d = s.b - s.a;
                float len2 = d.sqrMagnitude;
                if (len2 < Eps * Eps)
                    continue;
                // Parameters along s where it must be cut. The ends 0 and 1 are always present.
                List<float> ts = new List<float>() { 0.0f, 1.0f };
                Vector2 smin = Vector2.Min(s.a, s.b) - new Vector2(Eps, Eps);
                Vector2 smax = Vector2.Max(s.a, s.b) + new Vector2(Eps, Eps);
                for (int j = 0; j < segs.Count; j++)
                {
                    if (i == j)
                        continue;
                    Seg o = segs[j];
                    Vector2 omin = Vector2.Min(o.a, o.b);
                    Vector2 omax = Vector2.Max(o.a, o.b);
                    // Bounding boxes are compared with s padded by Eps, so ends that just touch
                    // still get tested.
                    if (omax.x < smin.x || omin.x > smax.x || omax.y < smin.y || omin.y > smax.y)
                        continue;
                    // Ends of the other segment lying on this one.
                    if (OnSegment(o.a, s.a, s.b))
                        ts.Add(Vector2.Dot(o.a - s.a, d) / len2);
                    if (OnSegment(o.b, s.a, s.b))
                        ts.Add(Vector2.Dot(o.b - s.a, d) / len2);
                    // A proper crossing.
                    Vector2 e = o.b - o.a;
                    float denom = Cross(d, e);
                    if (Mathf.Abs(denom) > 1e-12f)
                    {
                        // t and u are the crossing parameters along s and o. For s (0,0)-(2,0) and
                        // o (1,-1)-(1,1), denom is 4 and t = u = 0.5. t must lie strictly inside s
                        // because its ends are already in ts.
                        float t = Cross(o.a - s.a, e) / denom;
                        float u = Cross(o.a - s.a, d) / denom;
                        if (t > 0 && t < 1 && u > -1e-6f && u < 1 + 1e-6f)
                            ts.Add(t);
                    }
                }
                // Repeated or nearly equal parameters map to the same pool id and are skipped by
                // the id check below.
                ts.Sort();
                int prev = pool.Get(s.a);
                for (int k = 1; k < ts.Count; k++)
                {
                    float t = Mathf.Clamp01(ts[k]);
                    // The last piece ends at the exact s.b, so it gets the same id as the next
                    // segment's start.
                    int id = k == ts.Count - 1 ? pool.Get(s.b) : pool.Get(s.a + d * t);
                    if (id != prev)
                    {
                        frags.Add(new Frag() { a = prev, b = id, set = s.set });
                        prev = id;
                    }
                }
            }
            return frags;
        }

        /// <summary>
        /// Walks directed edges into closed loops. At a vertex with several ways on, the sharpest
        /// left turn is taken, so regions that touch at a point come out as separate loops.
        /// </summary>
        static List<List<Vector2>> Assemble(List<Frag> edges, PointPool pool)
        {
            // Fragments indexed by their start id.
            Dictionary<int, List<int>> outgoing = new Dictionary<int, List<int>>();
            for (int i = 0; i < edges.Count; i++)
            {
                List<int> list;
                if (!outgoing.TryGetValue(edges[i].a, out list))
                {
                    list = new List<int>();
                    outgoing.Add(edges[i].a, list);
                }
                list.Add(i);
            }
            bool[] used = new bool[edges.Count];
            List<List<Vector2>> loops = new List<List<Vector2>>();
            for (int start = 0; start < edges.Count; start++)
            {
                if (used[start])
                    continue;
                List<int> ids = new List<int>();
                int cur = start;
                bool closed = false;
                int guard = 0;
                // The guard caps a walk at the edge count plus two steps, so a walk can never
                // cycle forever.
                while (guard++ < edges.Count + 2)
                {
                    used[cur] = true;
                    ids.Add(edges[cur].a);
                    int v = edges[cur].b;
                    // A walk closes only when it returns to the start of its first edge. A walk
                    // that dead-ends is discarded, but its edges stay marked as used.
                    if (v == edges[start].a)
                    {
                        closed = true;
                        break;
                    }
                    List<int> outs;
                    if (!outgoing.TryGetValue(v, out outs))
                        break;
                    Vector2 inDir = (pool.points[v] - pool.points[edges[cur].a]).normalized;
                    int best = -1;
                    float bestAngle = float.MinValue;
                    for (int k = 0; k < outs.Count; k++)
                    {
                        int e = outs[k];
                        if (used[e])
                            continue;
                        Vector2 outDir = (pool.points[edges[e].b] - pool.points[v]).normalized;
                        // Signed turn angle in (-π, π]; the largest value is the sharpest left
                        // turn.
                        float angle = Mathf.Atan2(Cross(inDir, outDir), Vector2.Dot(inDir, outDir));
                        // Going straight back is the last choice.
                        if (edges[e].b == edges[cur].a)
                            angle = -Mathf.PI - 1.0f;
                        if (angle > bestAngle)
                        {
                            bestAngle = angle;
                            best = e;
                        }
                    }
                    if (best < 0)
                        break;
                    cur = best;
                }
                if (!closed)
                    continue;
                List<Vector2> loop = new List<Vector2>();
                for (int i = 0; i < ids.Count; i++)
                    loop.Add(pool.points[ids[i]]);
                loop = CleanLoop(loop);
                if (loop.Count >= 3 && Mathf.Abs(SignedArea(loop)) > Eps * Eps)
                    loops.Add(loop);
            }
            return loops;
        }

        #endregion

        /// <summary>
        /// The region a op b. Both inputs are read with the even-odd rule; the result loops are
        /// oriented (outer counter-clockwise, holes clockwise).
        /// </summary>
        public static List<List<Vector2>> Boolean(List<List<Vector2>> a, List<List<Vector2>> b, Op op)
        {
            // Orienting first gives both inputs outer loops counter-clockwise and holes clockwise.
            // The same and opposite direction tests below depend on that.
            a = Orient(a);
            b = Orient(b);
            // With an empty b, Intersect is empty and every other operation returns a. With an
            // empty a, Union and Xor return b, while Intersect and Subtract are empty.
            if (b.Count == 0)
            {
                if (op == Op.Intersect)
                    return new List<List<Vector2>>();
                return a;
            }
            if (a.Count == 0)
            {
                if (op == Op.Union || op == Op.Xor)
                    return b;
                return new List<List<Vector2>>();
            }

            List<Seg> segs = new List<Seg>();
            AddLoops(segs, a, 0);
            AddLoops(segs, b, 1);
            PointPool pool = new PointPool();
            List<Frag> frags = SplitAll(segs, pool);

            // Index of the directed fragments of each set, to find boundary shared by both.
            HashSet<long>[] directed = new HashSet<long>[] { new HashSet<long>(), new HashSet<long>() };
            for (int i = 0; i < frags.Count; i++)
                directed[frags[i].set].Add(PairKey(frags[i].a, frags[i].b));

            List<Frag> kept = new List<Frag>();
            HashSet<long> keptKeys = new HashSet<long>();
            for (int i = 0; i < frags.Count; i++)
            {
                Frag f = frags[i];
                int other = 1 - f.set;
                // same means the other set has this fragment in the same direction, so both
                // regions lie on the same side of it. opposite means the regions lie on opposite
                // sides.
                bool same = directed[other].Contains(PairKey(f.a, f.b));
                bool opposite = directed[other].Contains(PairKey(f.b, f.a));
                int where;
                // Shared fragments count as boundary. Any other fragment is classified by its
                // midpoint against the other operand's loops.
                if (same || opposite)
                    where = 0;
                else
                {
                    Vector2 mid = (pool.points[f.a] + pool.points[f.b]) * 0.5f;
                    where = Classify(mid, f.set == 0 ? b : a);
                }

                bool keep = false;
                bool reverse = false;
                switch (op)
                {
                    case Op.Union:
                        // Keeps pieces outside the other region, plus same-direction shared
                        // boundary taken from set 0 only. Take squares [0,1]x[0,1] and
                        // [1,2]x[0,1]: their edges on x = 1 run in opposite directions, both are
                        // dropped, and the result is one 2 by 1 rectangle.
                        keep = where == -1 || (same && f.set == 0);
                        break;
                    case Op.Intersect:
                        keep = where == 1 || (same && f.set == 0);
                        break;
                    case Op.Subtract:
                        // Pieces of a are kept outside b, or along b where the directions are
                        // opposite. Pieces of b inside a are reversed, so the area left after
                        // subtracting lies to their left.
                        if (f.set == 0)
                            keep = where == -1 || opposite;
                        else
                        {
                            keep = where == 1;
                            reverse = true;
                        }
                        break;
                    case Op.Xor:
                        // Outside pieces are kept as they are and inside pieces are reversed.
                        // Shared boundary, classified as 0, is dropped in either direction.
                        if (where == -1)
                            keep = true;
                        else if (where == 1)
                        {
                            keep = true;
                            reverse = true;
                        }
                        break;
                }
                if (!keep)
                    continue;
                Frag k = reverse ? new Frag() { a = f.b, b = f.a, set = f.set } : f;
                long key = PairKey(k.a, k.b);
                // Each directed fragment is kept at most once.
                if (keptKeys.Contains(key))
                    continue;
                keptKeys.Add(key);
                kept.Add(k);
            }
            // A piece of boundary kept in both directions encloses nothing.
            List<Frag> final = new List<Frag>();
            for (int i = 0; i < kept.Count; i++)
            {
                if (!keptKeys.Contains(PairKey(kept[i].b, kept[i].a)))
                    final.Add(kept[i]);
            }
            return Assemble(final, pool);
        }

        /// <summary>
        /// Cuts the region by open polylines: pieces of the lines that run inside the region become
        /// new boundary between faces. Returns the faces the region falls into.
        /// </summary>
        public static List<Face> SplitByLines(List<List<Vector2>> region, List<List<Vector2>> lines)
        {
            region = Orient(region);
            List<Seg> segs = new List<Seg>();
            AddLoops(segs, region, 0);
            // Lines stay open: no segment joins a line's last point back to its first.
            for (int l = 0; l < lines.Count; l++)
            {
                for (int i = 0; i + 1 < lines[l].Count; i++)
                    segs.Add(new Seg() { a = lines[l][i], b = lines[l][i + 1], set = 1 });
            }
            PointPool pool = new PointPool();
            List<Frag> frags = SplitAll(segs, pool);
            // Region edges are stored in both directions, so line pieces lying on the boundary are
            // skipped whichever way they run.
            HashSet<long> boundary = new HashSet<long>();
            for (int i = 0; i < frags.Count; i++)
            {
                if (frags[i].set == 0)
                {
                    boundary.Add(PairKey(frags[i].a, frags[i].b));
                    boundary.Add(PairKey(frags[i].b, frags[i].a));
                }
            }
            List<Frag> half = new List<Frag>();
            HashSet<long> keys = new HashSet<long>();
            for (int i = 0; i < frags.Count; i++)
            {
                Frag f = frags[i];
                if (f.set == 0)
                {
                    // Region fragments enter once, in their oriented direction.
                    if (keys.Add(PairKey(f.a, f.b)))
                        half.Add(f);
                    continue;
                }
                if (boundary.Contains(PairKey(f.a, f.b)))
                    continue;
                Vector2 mid = (pool.points[f.a] + pool.points[f.b]) * 0.5f;
                // Only line pieces whose midpoint is strictly inside the region become new
                // boundary.
                if (Classify(mid, region) != 1)
                    continue;
                // Inside line pieces enter in both directions, so each side can border a separate
                // face in the loops Assemble builds.
                if (keys.Add(PairKey(f.a, f.b)))
                    half.Add(f);
                if (keys.Add(PairKey(f.b, f.a)))
                    half.Add(new Frag() { a = f.b, b = f.a, set = 1 });
            }
            List<List<Vector2>> loops = Assemble(half, pool);
            // Group pairs the resulting clockwise loops with the faces that contain them.
            return Group(loops);
        }

        static void AddLoops(List<Seg> segs, List<List<Vector2>> loops, int set)
        {
            for (int l = 0; l < loops.Count; l++)
            {
                List<Vector2> loop = loops[l];
                for (int i = 0; i < loop.Count; i++)
                    segs.Add(new Seg() { a = loop[i], b = loop[(i + 1) % loop.Count], set = set });
            }
        }

        static long PairKey(int a, int b)
        {
            // The key is directed, so (a, b) and (b, a) differ. The ids are non-negative, so a
            // bitwise OR packs the pair without collisions.
            return ((long)a << 32) | (uint)b;
        }

        /// <summary>
        /// Area of overlap of two regions.
        /// </summary>
        public static float OverlapArea(List<List<Vector2>> a, List<List<Vector2>> b)
        {
            List<List<Vector2>> r = Boolean(a, b, Op.Intersect);
            float area = 0.0f;
            for (int i = 0; i < r.Count; i++)
                area += SignedArea(r[i]);
            return area;
        }

        /// <summary>
        /// True when some boundary of a runs along a boundary of b for a length above Eps.
        /// </summary>
        public static bool ShareBoundary(List<List<Vector2>> a, List<List<Vector2>> b)
        {
            // Tests every pair of edges and returns at the first overlap longer than Eps.
            for (int i = 0; i < a.Count; i++)
                for (int k = 0; k < a[i].Count; k++)
                {
                    Vector2 p0 = a[i][k];
                    Vector2 p1 = a[i][(k + 1) % a[i].Count];
                    for (int j = 0; j < b.Count; j++)
                        for (int m = 0; m < b[j].Count; m++)
                        {
                            Vector2 q0 = b[j][m];
                            Vector2 q1 = b[j][(m + 1) % b[j].Count];
                            if (Overlap(p0, p1, q0, q1) > Eps)
                                return true;
                        }
                }
            return false;
        }

        /// <summary>
        /// Length over which two collinear segments overlap; 0 when they are not collinear.
        /// </summary>
        public static float Overlap(Vector2 p0, Vector2 p1, Vector2 q0, Vector2 q1)
        {
            Vector2 d = p1 - p0;
            float len = d.magnitude;
            if (len < Eps)
                return 0.0f;
            Vector2 dir = d / len;
            Vector2 n = new Vector2(-dir.y, dir.x);
            // Both ends of q must lie within Eps of p's line, measured along its normal.
            if (Mathf.Abs(Vector2.Dot(q0 - p0, n)) > Eps || Mathf.Abs(Vector2.Dot(q1 - p0, n)) > Eps)
                return 0.0f;
            float t0 = Vector2.Dot(q0 - p0, dir);
            float t1 = Vector2.Dot(q1 - p0, dir);
            // Projects q onto p's direction and clamps to [0, len]. For p (0,0)-(2,0) and q
            // (1,0)-(3,0), t0 is 1 and t1 is 3, giving lo 1, hi 2 and an overlap of 1.
            float lo = Mathf.Max(0.0f, Mathf.Min(t0, t1));
            float hi = Mathf.Min(len, Mathf.Max(t0, t1));
            return Mathf.Max(0.0f, hi - lo);
        }
    }
}
