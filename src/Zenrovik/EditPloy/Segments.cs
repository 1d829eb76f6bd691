/*
 * Splits a polygon's directed edges into chains, which are closed loops and open runs. It then
 * takes the closed loop with the largest absolute signed area as the outside loop and treats every
 * other closed loop as a hole. All the work happens once in the constructor, so later edits to the
 * polygon are not reflected in the accessors. Vertices that share a position are merged so that
 * edges join across duplicate vertices. At each junction a walk takes the sharpest turn, using the
 * same rule as Region2D.Assemble.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// One chain of a polygon's edges: a closed loop or an open run of edges. vertices are the
    /// polygon's own vertices in walking order; edgeIndices are the polygon edges walked.
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// For a closed loop this holds the start vertex of each edge walked. An open chain also
        /// ends with its last end vertex, so it holds one more vertex than it has edges.
        /// </summary>
        public List<Vertex> vertices = new List<Vertex>();
        public List<int> edgeIndices = new List<int>();
        public bool open;
        /// <summary>
        /// Area in plane coordinates (see Triangulator.ToFront2D): positive when the loop runs the
        /// way of the polygon's front face.
        /// </summary>
        public float area;
    }

    /// <summary>
    /// The loops of a polygon: its outside loop, the holes inside it, and open chains.
    /// </summary>
    public class Segments
    {
        SimplePolygon polygon_;
        List<Segment> closed_ = new List<Segment>();
        List<Segment> open_ = new List<Segment>();
        /// <summary>
        /// Index into closed_ of the outside loop. It stays -1 only when no closed loop was found.
        /// </summary>
        int outside_ = -1;

        public Segments(SimplePolygon polygon)
        {
            polygon_ = polygon;
            Build();
        }

        void Build()
        {
            SimplePolygon p = polygon_;
            int vc = p.GetVertexCount();
            int ec = p.GetEdgeCount();
            // With no edges both lists stay empty and outside_ stays -1.
            if (ec == 0)
                return;

            // Vertices at one position are treated as one.
            int[] canon = new int[vc];
            // canon maps each vertex to the lowest index at its position. For example, vertices 0,
            // 3 and 5 at one spot all map to 0. Comparing only against roots (canon[j] == j) keeps
            // every mapping one step long.
            for (int i = 0; i < vc; i++)
            {
                canon[i] = i;
                for (int j = 0; j < i; j++)
                {
                    if (canon[j] == j && Comparer.IsEquivalent(p.GetVertex(i).pos, p.GetVertex(j).pos))
                    {
                        canon[i] = j;
                        break;
                    }
                }
            }

            // outgoing lists edges by their merged start vertex. incoming counts the edges that
            // end at each merged vertex, which is what marks the starts of open chains.
            Dictionary<int, List<int>> outgoing = new Dictionary<int, List<int>>();
            int[] incoming = new int[vc];
            for (int e = 0; e < ec; e++)
            {
                IndexPair pair = p.GetEdge(e);
                int a = canon[pair.I0];
                List<int> list;
                if (!outgoing.TryGetValue(a, out list))
                {
                    list = new List<int>();
                    outgoing.Add(a, list);
                }
                list.Add(e);
                incoming[canon[pair.I1]]++;
            }

            // A walk only takes edges that are not yet used, and pass 1 visits every edge that is
            // left, so each edge ends up in exactly one segment.
            bool[] used = new bool[ec];
            // Open chains first: they start where no edge comes in.
            for (int pass = 0; pass < 2; pass++)
            {
                for (int e = 0; e < ec; e++)
                {
                    if (used[e])
                        continue;
                    int start = canon[p.GetEdge(e).I0];
                    // No edge ends at such a start, so a pass 0 walk can never return to it and
                    // always ends open. Pass 1 then walks the remaining edges from any start.
                    if (pass == 0 && incoming[start] != 0)
                        continue;
                    Segment seg = Walk(e, canon, outgoing, used);
                    if (seg.open)
                        open_.Add(seg);
                    else
                        closed_.Add(seg);
                }
            }

            PlaneEx plane = p.Plane;
            // best starts at -1, so a loop with zero area can still be picked, including every
            // loop when the polygon has no plane. On ties the earlier loop is kept.
            float best = -1.0f;
            for (int i = 0; i < closed_.Count; i++)
            {
                Segment s = closed_[i];
                s.area = plane == null ? 0.0f : Region2D.SignedArea(Triangulator.ToFront2D(plane, s.vertices));
                if (Mathf.Abs(s.area) > best)
                {
                    best = Mathf.Abs(s.area);
                    outside_ = i;
                }
            }
        }

        Segment Walk(int first, int[] canon, Dictionary<int, List<int>> outgoing, bool[] used)
        {
            SimplePolygon p = polygon_;
            Segment seg = new Segment();
            int startVertex = canon[p.GetEdge(first).I0];
            int cur = first;
            int guard = 0;
            // The walk ends by closing or by running out of unused outgoing edges. The guard
            // bounds it to edge count + 1 steps and treats that case as open.
            while (guard++ <= p.GetEdgeCount())
            {
                used[cur] = true;
                IndexPair pair = p.GetEdge(cur);
                seg.vertices.Add(p.GetVertex(pair.I0));
                seg.edgeIndices.Add(cur);
                int v = canon[pair.I1];
                // The loop closes as soon as it reaches the start position, even if other unused
                // edges leave that vertex.
                if (v == startVertex)
                {
                    seg.open = false;
                    return seg;
                }
                List<int> outs;
                int next = -1;
                if (outgoing.TryGetValue(v, out outs))
                {
                    float bestAngle = float.MinValue;
                    Vector3 inDir = p.GetVertex(pair.I1).pos - p.GetVertex(pair.I0).pos;
                    for (int k = 0; k < outs.Count; k++)
                    {
                        int e = outs[k];
                        if (used[e])
                            continue;
                        IndexPair o = p.GetEdge(e);
                        Vector3 outDir = p.GetVertex(o.I1).pos - p.GetVertex(o.I0).pos;
                        float angle = 0.0f;
                        if (p.Plane != null)
                        {
                            // Sharpest turn toward the front face's inside first, as in
                            // Region2D.Assemble.
                            Vector2 a = p.Plane.ToPlaneCoord(inDir);
                            Vector2 b = p.Plane.ToPlaneCoord(outDir);
                            a.y = -a.y;
                            b.y = -b.y;
                            // This is the signed turn from a to b in (-π, π], and the largest turn
                            // wins. For example, a = (1,0) and b = (0,1) give cross 1 and dot 0,
                            // so the turn is π/2.
                            angle = Mathf.Atan2(a.x * b.y - a.y * b.x, Vector2.Dot(a, b));
                        }
                        // A candidate that leads back to the current edge's start gets -10, which
                        // is below any atan2 result, so the walk doubles back only when nothing
                        // else is left. Without a plane every angle is 0, so the first unused edge
                        // in list order wins.
                        if (canon[o.I1] == canon[pair.I0])
                            angle = -10.0f;
                        if (angle > bestAngle)
                        {
                            bestAngle = angle;
                            next = e;
                        }
                    }
                }
                if (next < 0)
                {
                    seg.vertices.Add(p.GetVertex(pair.I1));
                    seg.open = true;
                    return seg;
                }
                cur = next;
            }
            seg.open = true;
            return seg;
        }

        public Segment GetOutsideLoop()
        {
            return outside_ < 0 ? null : closed_[outside_];
        }

        /// <summary>
        /// Number of closed loops running the front-face way (regions rather than holes).
        /// </summary>
        public int GetOutsideLoopCount()
        {
            // Only loops with positive area count, so the result is zero when the polygon has no
            // plane.
            int count = 0;
            for (int i = 0; i < closed_.Count; i++)
                if (closed_[i].area > 0)
                    count++;
            return count;
        }

        public SimplePolygon GetOutsideLoopPolygon()
        {
            Segment s = GetOutsideLoop();
            if (s == null)
                return null;
            // The new polygon takes the source polygon's Plane object itself, while GetHolePolygon
            // passes a clone.
            SimplePolygon result = new SimplePolygon(s.vertices, polygon_.Plane, false, polygon_.Flags);
            result.MatID = polygon_.MatID;
            return result;
        }

        public int GetHoleCount()
        {
            // Every closed loop other than the outside one counts as a hole.
            return outside_ < 0 ? 0 : closed_.Count - 1;
        }

        public Segment GetHole(int index)
        {
            // This skips the outside loop's slot. For example, with outside_ = 1 and three closed
            // loops, hole 0 is closed_[0] and hole 1 is closed_[2].
            int i = index < outside_ ? index : index + 1;
            return closed_[i];
        }

        /// <summary>
        /// The area of the hole as a polygon of its own, facing the same way as this polygon (its
        /// loop runs against the hole loop); Invert gives back the hole's own winding.
        /// </summary>
        public SimplePolygon GetHolePolygon(int index)
        {
            Segment s = GetHole(index);
            PlaneEx plane = polygon_.Plane == null ? null : polygon_.Plane.Clone();
            SimplePolygon result = new SimplePolygon(s.vertices, plane, false, polygon_.Flags);
            result.MatID = polygon_.MatID;
            return result;
        }

        public List<SimplePolygon> GetHolePolygons()
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            for (int i = 0; i < GetHoleCount(); i++)
                result.Add(GetHolePolygon(i));
            return result;
        }

        /// <summary>
        /// Every chain: the outside loop first, then the holes, then open chains.
        /// </summary>
        public int GetLoopCount()
        {
            return closed_.Count + open_.Count;
        }

        public Segment GetLoop(int index)
        {
            if (outside_ >= 0)
            {
                if (index == 0)
                    return closed_[outside_];
                // With 3 closed loops and 2 open chains, index 0 is the outside loop, 1 and 2 are
                // holes, and 3 and 4 are open chains.
                if (index <= closed_.Count - 1)
                    return GetHole(index - 1);
                return open_[index - closed_.Count];
            }
            // No outside loop means closed_ is empty, so the index goes straight into open_.
            return open_[index];
        }

        public List<Segment> GetClosedLoops()
        {
            // This returns the stored list in build order, not with the outside loop first, and
            // changes made to it change this object.
            return closed_;
        }

        public List<Segment> GetOpenChains()
        {
            return open_;
        }
    }
}
