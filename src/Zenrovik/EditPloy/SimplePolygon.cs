using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Flags]
    public enum EPolygonFlag
    {
        None = 0,
        /// <summary>
        /// The UVs were laid out by an unwrap and are kept as they are; otherwise they follow the
        /// plane (ResetUVs).
        /// </summary>
        UVUnwrapped = 1
    }

    /// <summary>
    /// How two coplanar polygons meet. NoIntersection is another name for None.
    /// </summary>
    public enum EIntersection
    {
        None = 0,
        NoIntersection = 0,
        Intersection = 1,
        Adjacency = 2
    }

    /// <summary>
    /// Index of the vertex with the smallest first plane coordinate (-1 for an empty polygon).
    /// </summary>
    public struct SmallestVertexX
    {
        public int index;
    }

    /// <summary>
    /// A planar polygon of the editable mesh: vertices and the directed edges between them. Closed
    /// polygons are faces (an outside loop, possibly with holes, running clockwise when seen from
    /// the side the plane normal points to); open polygons are drawn lines. Positions are local to
    /// the model.
    /// </summary>
    [Serializable]
    public class SimplePolygon
    {
        List<Vertex> vertices_ = new List<Vertex>();
        List<IndexPair> edges_ = new List<IndexPair>();
        PlaneEx plane_;
        EPolygonFlag flags_ = EPolygonFlag.None;
        int matID_;
        bool allowOptimization_ = true;
        bool selected_;
        public ulong instanceID;

        [NonSerialized] Segments segments_;
        [NonSerialized] DynamicMesh renderable_;
        [NonSerialized] AABB aabb_;

        static ulong nextInstanceID_ = 1;

        #region construction

        public SimplePolygon()
        {
            AssignInstanceID();
        }

        public SimplePolygon(List<Vector3> positions, PlaneEx plane = null, bool open = false, EPolygonFlag flags = EPolygonFlag.None)
        {
            AssignInstanceID();
            List<Vertex> vertices = new List<Vertex>();
            if (positions != null)
                for (int i = 0; i < positions.Count; i++)
                    vertices.Add(new Vertex(positions[i]));
            Init(vertices, plane, open, flags, true);
        }

        /// <summary>
        /// The vertices are copied. When none of them carries a texture coordinate the polygon gets
        /// planar ones (ResetUVs).
        /// </summary>
        public SimplePolygon(List<Vertex> vertices, PlaneEx plane = null, bool open = false, EPolygonFlag flags = EPolygonFlag.None)
        {
            AssignInstanceID();
            List<Vertex> copies = new List<Vertex>();
            bool hasUV = false;
            if (vertices != null)
                for (int i = 0; i < vertices.Count; i++)
                {
                    copies.Add(vertices[i].Clone());
                    if (vertices[i].uv != Vector2.zero)
                        hasUV = true;
                }
            Init(copies, plane, open, flags, !hasUV);
        }

        /// <summary>
        /// The outline of a house surface, converted from the surface object's space into the
        /// active model's space (world space when no model is active).
        /// </summary>
        public SimplePolygon(PolygonInfo info)
        {
            AssignInstanceID();
            List<Vertex> vertices = new List<Vertex>();
            Transform modelTM = EditablePoly.ActiveObj != null ? EditablePoly.ActiveObj.transform : null;
            Vector3 normal = Vector3.zero;
            if (info != null && info.polygon != null)
            {
                for (int i = 0; i < info.polygon.Count; i++)
                {
                    Vector3 world = info.transform.TransformPoint(info.polygon[i]);
                    vertices.Add(new Vertex(modelTM != null ? modelTM.InverseTransformPoint(world) : world));
                }
                if (info.polyNormal != Vector3.zero)
                {
                    normal = info.transform.TransformDirection(info.polyNormal);
                    if (modelTM != null)
                        normal = modelTM.InverseTransformDirection(normal);
                }
            }
            PlaneEx plane = null;
            if (normal != Vector3.zero && vertices.Count > 0)
                plane = new PlaneEx(normal, vertices[0].pos);
            Init(vertices, plane, false, EPolygonFlag.None, true);
        }

        void Init(List<Vertex> vertices, PlaneEx plane, bool open, EPolygonFlag flags, bool resetUVs)
        {
            flags_ = flags;
            // Drops repeated neighbours (and a closing repeat of the first point).
            for (int i = 0; i < vertices.Count; i++)
            {
                if (vertices_.Count > 0 && Comparer.IsEquivalent(vertices_[vertices_.Count - 1].pos, vertices[i].pos))
                    continue;
                vertices_.Add(vertices[i]);
            }
            if (!open && vertices_.Count > 1 && Comparer.IsEquivalent(vertices_[0].pos, vertices_[vertices_.Count - 1].pos))
                vertices_.RemoveAt(vertices_.Count - 1);

            int n = vertices_.Count;
            if (open)
            {
                for (int i = 0; i + 1 < n; i++)
                    edges_.Add(new IndexPair(i, i + 1));
            }
            else if (n >= 2)
            {
                for (int i = 0; i < n; i++)
                    edges_.Add(new IndexPair(i, (i + 1) % n));
            }

            if (plane != null)
            {
                plane_ = plane.Clone();
                if (!open)
                {
                    // A closed loop is turned to run the way of the given plane.
                    Vector3 normal = ComputeNewellNormal();
                    if (normal.sqrMagnitude > 1e-12f && Vector3.Dot(normal, plane_.Normal) < 0)
                        ReverseEdges();
                }
            }
            else
            {
                plane_ = GetComputedPlane();
            }
            if (resetUVs && plane_ != null)
                ResetUVs();
            InvalidateCacheData();
        }

        public void AssignInstanceID()
        {
            instanceID = nextInstanceID_++;
        }

        public SimplePolygon Clone()
        {
            SimplePolygon p = new SimplePolygon();
            p.CopyFrom(this);
            p.instanceID = instanceID;
            return p;
        }

        void CopyFrom(SimplePolygon src)
        {
            vertices_ = new List<Vertex>(src.vertices_.Count);
            for (int i = 0; i < src.vertices_.Count; i++)
                vertices_.Add(src.vertices_[i].Clone());
            edges_ = new List<IndexPair>(src.edges_.Count);
            for (int i = 0; i < src.edges_.Count; i++)
                edges_.Add(src.edges_[i].Clone());
            plane_ = src.plane_ == null ? null : src.plane_.Clone();
            flags_ = src.flags_;
            matID_ = src.matID_;
            allowOptimization_ = src.allowOptimization_;
            selected_ = src.selected_;
            InvalidateCacheData();
        }

        /// <summary>
        /// Takes over the shape, plane, material and flags of another polygon (copies, not
        /// shared).
        /// </summary>
        public void ReplaceWith(SimplePolygon src)
        {
            if (src == null || src == this)
                return;
            CopyFrom(src);
        }

        #endregion

        #region properties

        public PlaneEx Plane
        {
            get { return plane_; }
            set
            {
                plane_ = value;
                InvalidateCacheData();
            }
        }

        public EPolygonFlag Flags
        {
            get { return flags_; }
            set { flags_ = value; }
        }

        public int MatID
        {
            get { return matID_; }
            set
            {
                matID_ = value;
                renderable_ = null;
            }
        }

        public bool AllowOptimization
        {
            get { return allowOptimization_; }
            set { allowOptimization_ = value; }
        }

        public bool IsSelected()
        {
            return selected_;
        }

        public void EnableSelection(bool enable)
        {
            selected_ = enable;
        }

        /// <summary>
        /// The colour of the first vertex; setting it paints every vertex.
        /// </summary>
        public Color Color
        {
            get { return vertices_.Count > 0 ? vertices_[0].color : Color.white; }
            set
            {
                for (int i = 0; i < vertices_.Count; i++)
                    vertices_[i].color = value;
                renderable_ = null;
            }
        }

        public Segments Segments
        {
            get
            {
                if (segments_ == null)
                    segments_ = new Segments(this);
                return segments_;
            }
        }

        /// <summary>
        /// The triangulated form used for drawing; null for open or degenerate polygons.
        /// </summary>
        public DynamicMesh RenderableMesh
        {
            get
            {
                if (renderable_ == null && !IsOpen())
                    renderable_ = Triangulator.Triangulate(this, false);
                return renderable_;
            }
        }

        public AABB Aabb
        {
            get
            {
                if (aabb_ == null)
                {
                    aabb_ = new AABB();
                    for (int i = 0; i < vertices_.Count; i++)
                        aabb_.Add(vertices_[i].pos);
                }
                return aabb_;
            }
        }

        /// <summary>
        /// The bounding box grown by the comparison tolerance, for quick overlap tests.
        /// </summary>
        public AABB ExpandedAABB
        {
            get { return Aabb.Expand(Comparer.kEpsilon * 10.0f); }
        }

        public SmallestVertexX SmallestVertexX
        {
            get
            {
                SmallestVertexX result = new SmallestVertexX() { index = -1 };
                if (plane_ == null)
                    return result;
                Vector2 best = Vector2.zero;
                for (int i = 0; i < vertices_.Count; i++)
                {
                    Vector2 c = plane_.ToPlaneCoord(vertices_[i].pos);
                    if (result.index == -1 || c.x < best.x - Comparer.kEpsilon || (Comparer.IsEquivalent(c.x, best.x) && c.y < best.y))
                    {
                        result.index = i;
                        best = c;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Drops every cached form (loops, triangles, bounds, vertex database) after an edit.
        /// </summary>
        public void InvalidateCacheData()
        {
            segments_ = null;
            renderable_ = null;
            aabb_ = null;
        }

        #endregion

        #region vertices and edges

        public int GetVertexCount()
        {
            return vertices_.Count;
        }

        public Vertex GetVertex(int index)
        {
            return vertices_[index];
        }

        public List<Vertex> GetVertexList()
        {
            return new List<Vertex>(vertices_);
        }

        public void SetPos(int index, Vector3 pos)
        {
            vertices_[index].pos = pos;
            InvalidateCacheData();
        }

        public int FindVertexIndex(Vector3 pos)
        {
            for (int i = 0; i < vertices_.Count; i++)
                if (Comparer.IsEquivalent(vertices_[i].pos, pos))
                    return i;
            return -1;
        }

        public int GetEdgeCount()
        {
            return edges_.Count;
        }

        public IndexPair GetEdge(int index)
        {
            return edges_[index];
        }

        public Edge GetPureEdge(int index)
        {
            IndexPair pair = edges_[index];
            Vertex v0 = vertices_[pair.I0];
            Vertex v1 = vertices_[pair.I1];
            return new Edge(v0.pos, v1.pos, v0.uv, v1.uv);
        }

        public List<Edge> GetEdgeList()
        {
            List<Edge> result = new List<Edge>(edges_.Count);
            for (int i = 0; i < edges_.Count; i++)
                result.Add(GetPureEdge(i));
            return result;
        }

        int FindOrAddVertex(Vector3 pos, Vector2 uv)
        {
            int index = FindVertexIndex(pos);
            if (index >= 0)
                return index;
            vertices_.Add(new Vertex(pos, uv));
            return vertices_.Count - 1;
        }

        /// <summary>
        /// Adds an edge by its positions; ends at existing positions reuse those vertices. An edge
        /// already present in this direction is not added twice.
        /// </summary>
        public void AddEdge(Edge edge)
        {
            if (edge == null || edge.IsPoint())
                return;
            if (FindEdgeIndex(edge) >= 0)
                return;
            int i0 = FindOrAddVertex(edge.p0, edge.Uv0);
            int i1 = FindOrAddVertex(edge.p1, edge.Uv1);
            edges_.Add(new IndexPair(i0, i1));
            InvalidateCacheData();
        }

        /// <summary>
        /// Removes the edge running this way (or, failing that, the other way) and any vertex left
        /// without edges.
        /// </summary>
        public void RemoveEdge(Edge edge)
        {
            int index = FindEdgeIndex(edge);
            if (index < 0 && edge != null)
                index = FindEdgeIndex(edge.Clone().Invert());
            if (index < 0)
                return;
            edges_.RemoveAt(index);
            RemoveUnusedVertices();
            InvalidateCacheData();
        }

        void RemoveUnusedVertices()
        {
            bool[] used = new bool[vertices_.Count];
            for (int i = 0; i < edges_.Count; i++)
            {
                used[edges_[i].I0] = true;
                used[edges_[i].I1] = true;
            }
            int[] remap = new int[vertices_.Count];
            List<Vertex> kept = new List<Vertex>();
            for (int i = 0; i < vertices_.Count; i++)
            {
                if (used[i])
                {
                    remap[i] = kept.Count;
                    kept.Add(vertices_[i]);
                }
                else
                    remap[i] = -1;
            }
            if (kept.Count == vertices_.Count)
                return;
            vertices_ = kept;
            for (int i = 0; i < edges_.Count; i++)
            {
                edges_[i].I0 = remap[edges_[i].I0];
                edges_[i].I1 = remap[edges_[i].I1];
            }
        }

        /// <summary>
        /// Index of the edge with these ends in this direction, or -1.
        /// </summary>
        public int FindEdgeIndex(Edge edge)
        {
            if (edge == null)
                return -1;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (Comparer.IsEquivalent(vertices_[edges_[i].I0].pos, edge.p0) && Comparer.IsEquivalent(vertices_[edges_[i].I1].pos, edge.p1))
                    return i;
            }
            return -1;
        }

        public IndexPair FindEdgeIndexPair(Edge edge)
        {
            int index = FindEdgeIndex(edge);
            return index < 0 ? null : edges_[index];
        }

        /// <summary>
        /// True when the polygon has this edge running this way.
        /// </summary>
        public bool ContainsEdge(Edge edge)
        {
            return FindEdgeIndex(edge) >= 0;
        }

        /// <summary>
        /// True when the polygon has this edge running either way.
        /// </summary>
        public bool HasEdge(Edge edge)
        {
            return edge != null && (FindEdgeIndex(edge) >= 0 || FindEdgeIndex(edge.Clone().Invert()) >= 0);
        }

        /// <summary>
        /// Edges with an end at pos.
        /// </summary>
        public List<Edge> FindEdgesConnectedToPos(Vector3 pos)
        {
            List<Edge> result = new List<Edge>();
            for (int i = 0; i < edges_.Count; i++)
            {
                Edge e = GetPureEdge(i);
                if (e.HasPos(pos))
                    result.Add(e);
            }
            return result;
        }

        public List<Edge> FindEdgesSharingPos(Vector3 pos)
        {
            return FindEdgesConnectedToPos(pos);
        }

        public List<IndexPair> FindEdgesWithVertexIndex(int index)
        {
            List<IndexPair> result = new List<IndexPair>();
            for (int i = 0; i < edges_.Count; i++)
                if (edges_[i].I0 == index || edges_[i].I1 == index)
                    result.Add(edges_[i]);
            return result;
        }

        /// <summary>
        /// Edges that start where this one ends; null when there are none.
        /// </summary>
        public List<IndexPair> FindNextEdges(IndexPair edge)
        {
            List<IndexPair> result = null;
            Vector3 end = vertices_[edge.I1].pos;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (edges_[i] != edge && Comparer.IsEquivalent(vertices_[edges_[i].I0].pos, end))
                {
                    if (result == null)
                        result = new List<IndexPair>();
                    result.Add(edges_[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Edges that end where this one starts; null when there are none.
        /// </summary>
        public List<IndexPair> FindPrevEdges(IndexPair edge)
        {
            List<IndexPair> result = null;
            Vector3 start = vertices_[edge.I0].pos;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (edges_[i] != edge && Comparer.IsEquivalent(vertices_[edges_[i].I1].pos, start))
                {
                    if (result == null)
                        result = new List<IndexPair>();
                    result.Add(edges_[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// The edge on which pos lies (ends included), or null.
        /// </summary>
        public Edge FindEdgeCrossingPos(Vector3 pos)
        {
            for (int i = 0; i < edges_.Count; i++)
            {
                Edge e = GetPureEdge(i);
                if (e.Contains(pos))
                    return e;
            }
            return null;
        }

        /// <summary>
        /// The edge closest to pos and the closest point on it.
        /// </summary>
        public bool FindClosestEdge(Vector3 pos, out Edge edge, out Vector3 posOnEdge)
        {
            edge = null;
            posOnEdge = pos;
            float best = float.MaxValue;
            for (int i = 0; i < edges_.Count; i++)
            {
                Edge e = GetPureEdge(i);
                Vector3 closest;
                bool clamped;
                if (!e.FindClosestPos(pos, out closest, out clamped))
                    continue;
                float d = (closest - pos).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    edge = e;
                    posOnEdge = closest;
                }
            }
            return edge != null;
        }

        /// <summary>
        /// Edges of this polygon that the other polygon also has (in either direction).
        /// </summary>
        public List<Edge> FindSharedEdges(SimplePolygon polygon)
        {
            List<Edge> result = new List<Edge>();
            if (polygon == null)
                return result;
            for (int i = 0; i < edges_.Count; i++)
            {
                Edge e = GetPureEdge(i);
                if (polygon.HasEdge(e))
                    result.Add(e);
            }
            return result;
        }

        /// <summary>
        /// Orders the vertices and edges along the loops (outside loop, holes, then open chains),
        /// so that an open chain runs from vertex 0 to the last vertex.
        /// </summary>
        public void SortEdges()
        {
            Segments segs = Segments;
            List<Vertex> newVertices = new List<Vertex>();
            List<IndexPair> newEdges = new List<IndexPair>();
            Dictionary<Vertex, int> index = new Dictionary<Vertex, int>();
            for (int l = 0; l < segs.GetLoopCount(); l++)
            {
                Segment s = segs.GetLoop(l);
                for (int k = 0; k < s.edgeIndices.Count; k++)
                {
                    IndexPair old = edges_[s.edgeIndices[k]];
                    int a = MapVertex(vertices_[old.I0], index, newVertices);
                    int b = MapVertex(vertices_[old.I1], index, newVertices);
                    IndexPair pair = new IndexPair(a, b);
                    pair.selection = old.selection;
                    newEdges.Add(pair);
                }
            }
            if (newEdges.Count != edges_.Count)
                return;
            vertices_ = newVertices;
            edges_ = newEdges;
            InvalidateCacheData();
        }

        static int MapVertex(Vertex v, Dictionary<Vertex, int> index, List<Vertex> list)
        {
            int i;
            if (index.TryGetValue(v, out i))
                return i;
            i = list.Count;
            list.Add(v);
            index.Add(v, i);
            return i;
        }

        void ReverseEdges()
        {
            for (int i = 0; i < edges_.Count; i++)
            {
                int t = edges_[i].I0;
                edges_[i].I0 = edges_[i].I1;
                edges_[i].I1 = t;
            }
            edges_.Reverse();
            vertices_.Reverse();
            int n = vertices_.Count;
            for (int i = 0; i < edges_.Count; i++)
            {
                edges_[i].I0 = n - 1 - edges_[i].I0;
                edges_[i].I1 = n - 1 - edges_[i].I1;
            }
            InvalidateCacheData();
        }

        #endregion

        #region geometry

        Vector3 ComputeNewellNormal()
        {
            Vector3 n = Vector3.zero;
            for (int i = 0; i < edges_.Count; i++)
            {
                Vector3 a = vertices_[edges_[i].I0].pos;
                Vector3 b = vertices_[edges_[i].I1].pos;
                n += Vector3.Cross(a, b);
            }
            return n;
        }

        /// <summary>
        /// The plane computed from the vertices: from the loops for a closed polygon, from three
        /// points spread apart for an open one. Null when the shape is degenerate.
        /// </summary>
        public PlaneEx GetComputedPlane()
        {
            if (vertices_.Count < 2)
                return null;
            Vector3 center = Vector3.zero;
            for (int i = 0; i < vertices_.Count; i++)
                center += vertices_[i].pos;
            center /= vertices_.Count;
            if (!IsOpen())
            {
                Vector3 n = ComputeNewellNormal();
                if (n.magnitude > 1e-7f)
                    return new PlaneEx(n.normalized, center);
            }
            return MathUtil.ComputePlane(PositionList());
        }

        List<Vector3> PositionList()
        {
            List<Vector3> list = new List<Vector3>(vertices_.Count);
            for (int i = 0; i < vertices_.Count; i++)
                list.Add(vertices_[i].pos);
            return list;
        }

        /// <summary>
        /// The average of the vertices.
        /// </summary>
        public Vector3 GetCenter()
        {
            if (vertices_.Count == 0)
                return Vector3.zero;
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < vertices_.Count; i++)
                sum += vertices_[i].pos;
            return sum / vertices_.Count;
        }

        /// <summary>
        /// Area of the region (holes taken out).
        /// </summary>
        public float GetArea()
        {
            if (plane_ == null || IsOpen())
                return 0.0f;
            float area = 0.0f;
            List<Segment> loops = Segments.GetClosedLoops();
            for (int i = 0; i < loops.Count; i++)
                area += loops[i].area;
            return Mathf.Abs(area);
        }

        Vector2 To2D(Vector3 pos)
        {
            Vector2 p = plane_.ToPlaneCoord(pos);
            return new Vector2(p.x, -p.y);
        }

        Vector3 From2D(Vector2 p)
        {
            return plane_.FromPlaneCoord(new Vector2(p.x, -p.y));
        }

        /// <summary>
        /// The closed loops in this polygon's front coordinates.
        /// </summary>
        List<List<Vector2>> Loops2D(PlaneEx plane)
        {
            List<List<Vector2>> loops = new List<List<Vector2>>();
            List<Segment> closed = Segments.GetClosedLoops();
            for (int i = 0; i < closed.Count; i++)
            {
                List<Vector2> loop = new List<Vector2>();
                for (int k = 0; k < closed[i].vertices.Count; k++)
                {
                    Vector2 p = plane.ToPlaneCoord(closed[i].vertices[k].pos);
                    loop.Add(new Vector2(p.x, -p.y));
                }
                loops.Add(loop);
            }
            return loops;
        }

        List<List<Vector2>> Chains2D(PlaneEx plane)
        {
            List<List<Vector2>> chains = new List<List<Vector2>>();
            for (int i = 0; i < edges_.Count; i++)
            {
                Vector2 a = plane.ToPlaneCoord(vertices_[edges_[i].I0].pos);
                Vector2 b = plane.ToPlaneCoord(vertices_[edges_[i].I1].pos);
                chains.Add(new List<Vector2>() { new Vector2(a.x, -a.y), new Vector2(b.x, -b.y) });
            }
            return chains;
        }

        public bool IsOnPlane(Vector3 pos)
        {
            return plane_ != null && Mathf.Abs(plane_.GetDistanceToPoint(pos)) < 0.001f;
        }

        /// <summary>
        /// True when pos lies on the polygon: inside its region or on its boundary for a face, on
        /// one of its edges for a line.
        /// </summary>
        public bool ContainsPos(Vector3 pos)
        {
            if (IsOpen() || plane_ == null)
                return FindEdgeCrossingPos(pos) != null;
            if (!IsOnPlane(pos))
                return false;
            if (!Aabb.Expand(0.001f).Contains(pos))
                return false;
            return Region2D.Classify(To2D(pos), Loops2D(plane_)) >= 0;
        }

        public bool ContainsPosition(Vector3 pos)
        {
            return ContainsPos(pos);
        }

        /// <summary>
        /// True when pos is strictly inside the region (not on the boundary).
        /// </summary>
        public bool ContainsPosInside(Vector3 pos)
        {
            if (IsOpen() || plane_ == null || !IsOnPlane(pos))
                return false;
            return Region2D.Classify(To2D(pos), Loops2D(plane_)) == 1;
        }

        /// <summary>
        /// Ray against the face: the plane hit (in front of the origin) must lie on the region.
        /// </summary>
        public bool RayHit(Vector3 origin, Vector3 dir, out float t)
        {
            t = 0.0f;
            if (plane_ == null || IsOpen())
                return false;
            if (!plane_.RayHit(origin, dir, out t) || t < 0.0f)
                return false;
            Vector3 hit = origin + dir * t;
            return Region2D.Classify(To2D(hit), Loops2D(plane_)) >= 0;
        }

        /// <summary>
        /// The texture coordinate at pos: from the triangle holding it, or from the plane-to-UV
        /// map that fits the vertices best.
        /// </summary>
        public Vector2 FindInterpolatedUV(Vector3 pos)
        {
            if (vertices_.Count == 0)
                return Vector2.zero;
            int exact = FindVertexIndex(pos);
            if (exact >= 0)
                return vertices_[exact].uv;
            if (plane_ == null)
                return vertices_[0].uv;
            Vector2 p = To2D(pos);
            DynamicMesh mesh = RenderableMesh;
            if (mesh != null)
            {
                for (int i = 0; i + 2 < mesh.indices.Count; i += 3)
                {
                    Vertex a = mesh.vertices[mesh.indices[i]];
                    Vertex b = mesh.vertices[mesh.indices[i + 1]];
                    Vertex c = mesh.vertices[mesh.indices[i + 2]];
                    Vector3 bary;
                    if (MathUtil.Barycentric(p, To2D(a.pos), To2D(b.pos), To2D(c.pos), out bary) &&
                        bary.x >= -1e-4f && bary.y >= -1e-4f && bary.z >= -1e-4f)
                        return a.uv * bary.x + b.uv * bary.y + c.uv * bary.z;
                }
            }
            return FitUV(p);
        }

        /// <summary>
        /// Least-squares affine map from front coordinates to UV over the vertices.
        /// </summary>
        Vector2 FitUV(Vector2 p)
        {
            int n = vertices_.Count;
            if (n < 3)
                return vertices_[0].uv;
            // Normal equations for uv = A * (x, y, 1).
            double sxx = 0, sxy = 0, sx = 0, syy = 0, sy = 0, s1 = n;
            double bux = 0, buy = 0, bu1 = 0, bvx = 0, bvy = 0, bv1 = 0;
            for (int i = 0; i < n; i++)
            {
                Vector2 q = To2D(vertices_[i].pos);
                Vector2 uv = vertices_[i].uv;
                sxx += q.x * q.x; sxy += q.x * q.y; sx += q.x; syy += q.y * q.y; sy += q.y;
                bux += uv.x * q.x; buy += uv.x * q.y; bu1 += uv.x;
                bvx += uv.y * q.x; bvy += uv.y * q.y; bv1 += uv.y;
            }
            double[,] m = { { sxx, sxy, sx }, { sxy, syy, sy }, { sx, sy, s1 } };
            double[] cu, cv;
            if (!MathUtil.Solve3(m, new double[] { bux, buy, bu1 }, out cu) || !MathUtil.Solve3(m, new double[] { bvx, bvy, bv1 }, out cv))
                return vertices_[0].uv;
            return new Vector2((float)(cu[0] * p.x + cu[1] * p.y + cu[2]), (float)(cv[0] * p.x + cv[1] * p.y + cv[2]));
        }

        #endregion

        #region tests

        /// <summary>
        /// True when some edge has no edge going on from its end or coming into its start, i.e.
        /// the polygon is a line rather than a face.
        /// </summary>
        public bool IsOpen()
        {
            if (edges_.Count == 0)
                return vertices_.Count > 0;
            for (int i = 0; i < edges_.Count; i++)
            {
                Vector3 end = vertices_[edges_[i].I1].pos;
                Vector3 start = vertices_[edges_[i].I0].pos;
                bool hasNext = false, hasPrev = false;
                for (int j = 0; j < edges_.Count; j++)
                {
                    if (i == j)
                        continue;
                    if (!hasNext && Comparer.IsEquivalent(vertices_[edges_[j].I0].pos, end))
                        hasNext = true;
                    if (!hasPrev && Comparer.IsEquivalent(vertices_[edges_[j].I1].pos, start))
                        hasPrev = true;
                }
                if (!hasNext || !hasPrev)
                    return true;
            }
            return false;
        }

        public bool IsEmpty()
        {
            return edges_.Count == 0 || vertices_.Count == 0;
        }

        public bool IsQuad()
        {
            return !IsOpen() && vertices_.Count == 4 && edges_.Count == 4;
        }

        /// <summary>
        /// A quad whose four corners do not lie on one plane.
        /// </summary>
        public bool IsNonplanarQuad()
        {
            if (!IsQuad())
                return false;
            PlaneEx p = new PlaneEx(vertices_[0].pos, vertices_[1].pos, vertices_[2].pos);
            if (p.Normal.sqrMagnitude < 0.5f)
                return false;
            return Mathf.Abs(p.GetDistanceToPoint(vertices_[3].pos)) > 0.0001f;
        }

        public bool HasHoles()
        {
            return !IsOpen() && Segments.GetHoleCount() > 0;
        }

        public bool IsUnwrapped()
        {
            return (flags_ & EPolygonFlag.UVUnwrapped) != 0;
        }

        public void EnableUnwrapped(bool enable)
        {
            if (enable)
                flags_ |= EPolygonFlag.UVUnwrapped;
            else
                flags_ &= ~EPolygonFlag.UVUnwrapped;
        }

        public bool IsValid()
        {
            return IsValid(true);
        }

        /// <summary>
        /// A usable polygon: a plane, edges, loops of at least three points with area, running the
        /// way of the plane. With checkIntersection, edges that are not neighbours must not cross.
        /// When optimization is allowed the polygon is cleaned up first.
        /// </summary>
        public bool IsValid(bool checkIntersection)
        {
            if (plane_ == null || vertices_.Count < 2 || edges_.Count == 0)
                return false;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (GetPureEdge(i).IsPoint())
                    return false;
            }
            if (IsOpen())
                return true;
            if (allowOptimization_ && checkIntersection)
                Optimize();
            Segments segs = Segments;
            Segment outside = segs.GetOutsideLoop();
            if (outside == null || outside.vertices.Count < 3)
                return false;
            if (outside.area <= Comparer.kEpsilon * Comparer.kEpsilon)
                return false;
            if (segs.GetOpenChains().Count > 0)
                return false;
            if (checkIntersection)
            {
                List<Edge> edges = GetEdgeList();
                for (int i = 0; i < edges.Count; i++)
                {
                    Vector2 a0 = To2D(edges[i].p0), a1 = To2D(edges[i].p1);
                    for (int j = i + 1; j < edges.Count; j++)
                    {
                        Vector2 b0 = To2D(edges[j].p0), b1 = To2D(edges[j].p1);
                        if (MathUtil.SegmentsCrossProperly(a0, a1, b0, b1))
                            return false;
                        if (Region2D.Overlap(a0, a1, b0, b1) > Comparer.kEpsilon)
                            return false;
                    }
                }
                for (int h = 0; h < segs.GetHoleCount(); h++)
                {
                    Segment hole = segs.GetHole(h);
                    if (hole.area >= 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The same face: an equivalent plane and the same edges.
        /// </summary>
        public bool IsEquivalent(SimplePolygon polygon)
        {
            if (polygon == null)
                return false;
            if (polygon == this)
                return true;
            if (polygon.edges_.Count != edges_.Count || polygon.vertices_.Count != vertices_.Count)
                return false;
            if (plane_ != null && polygon.plane_ != null && !plane_.IsEquivalent(polygon.plane_))
                return false;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (polygon.FindEdgeIndex(GetPureEdge(i)) < 0)
                    return false;
            }
            return true;
        }

        public bool IsPlaneEquivalent(SimplePolygon polygon)
        {
            return polygon != null && plane_ != null && plane_.IsEquivalent(polygon.plane_);
        }

        /// <summary>
        /// True when the polygons share an edge (in either direction).
        /// </summary>
        public bool IsAdjacent(SimplePolygon polygon)
        {
            if (polygon == null || polygon == this)
                return false;
            if (!ExpandedAABB.IsIntersectBox(polygon.ExpandedAABB))
                return false;
            for (int i = 0; i < edges_.Count; i++)
            {
                if (polygon.HasEdge(GetPureEdge(i)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the regions of two coplanar faces overlap with area.
        /// </summary>
        public bool IsIntersected(SimplePolygon polygon)
        {
            return IntersectionTest(this, polygon) == EIntersection.Intersection;
        }

        /// <summary>
        /// Every edge of the other polygon lies on this polygon (inside or on the boundary).
        /// </summary>
        public bool AllEdgesIncluded(SimplePolygon polygon)
        {
            if (polygon == null || plane_ == null)
                return false;
            for (int i = 0; i < polygon.GetEdgeCount(); i++)
            {
                Edge e = polygon.GetPureEdge(i);
                if (!ContainsPos(e.p0) || !ContainsPos(e.p1) || !ContainsPos(e.GetCenter()))
                    return false;
            }
            return true;
        }

        public bool AllVerticesIncluded(List<Vertex> vertices)
        {
            if (vertices == null)
                return false;
            for (int i = 0; i < vertices.Count; i++)
                if (!ContainsPos(vertices[i].pos))
                    return false;
            return true;
        }

        /// <summary>
        /// How two polygons meet: overlapping area, a shared stretch of boundary, or neither.
        /// Polygons on different planes never meet here.
        /// </summary>
        public static EIntersection IntersectionTest(SimplePolygon a, SimplePolygon b)
        {
            if (a == null || b == null || a.plane_ == null || b.plane_ == null)
                return EIntersection.None;
            if (!a.plane_.IsCoplanar(b.plane_))
                return EIntersection.None;
            if (!a.ExpandedAABB.IsIntersectBox(b.ExpandedAABB))
                return EIntersection.None;
            if (a.IsOpen() || b.IsOpen())
            {
                List<Edge> ea = a.GetEdgeList();
                List<Edge> eb = b.GetEdgeList();
                for (int i = 0; i < ea.Count; i++)
                    for (int j = 0; j < eb.Count; j++)
                        if (Region2D.Overlap(a.To2D(ea[i].p0), a.To2D(ea[i].p1), a.To2D(eb[j].p0), a.To2D(eb[j].p1)) > Comparer.kEpsilon)
                            return EIntersection.Adjacency;
                return EIntersection.None;
            }
            List<List<Vector2>> la = a.Loops2D(a.plane_);
            List<List<Vector2>> lb = b.Loops2D(a.plane_);
            if (Region2D.OverlapArea(la, lb) > Comparer.kEpsilon * Comparer.kEpsilon * 10.0f)
                return EIntersection.Intersection;
            if (Region2D.ShareBoundary(la, lb))
                return EIntersection.Adjacency;
            return EIntersection.None;
        }

        #endregion

        #region edits

        /// <summary>
        /// Turns the polygon to face the other way: every edge reversed and the plane flipped.
        /// Returns this polygon.
        /// </summary>
        public SimplePolygon Invert()
        {
            ReverseEdges();
            if (plane_ != null)
                plane_ = plane_.Clone().Invert();
            InvalidateCacheData();
            return this;
        }

        public void Transform(Matrix4x4 tm)
        {
            for (int i = 0; i < vertices_.Count; i++)
                vertices_[i].pos = tm.MultiplyPoint(vertices_[i].pos);
            PlaneEx computed = GetComputedPlane();
            if (computed != null)
            {
                if (plane_ != null && IsOpen())
                {
                    Vector3 n = tm.inverse.transpose.MultiplyVector(plane_.Normal).normalized;
                    computed = new PlaneEx(n, vertices_.Count > 0 ? vertices_[0].pos : Vector3.zero);
                }
                plane_ = computed;
            }
            else if (plane_ != null)
            {
                Vector3 n = tm.inverse.transpose.MultiplyVector(plane_.Normal).normalized;
                plane_ = new PlaneEx(n, vertices_.Count > 0 ? vertices_[0].pos : Vector3.zero);
            }
            InvalidateCacheData();
        }

        public void Translate(Vector3 offset)
        {
            for (int i = 0; i < vertices_.Count; i++)
                vertices_[i].pos += offset;
            if (plane_ != null)
                plane_ = new PlaneEx(plane_.Normal, plane_.Distance - Vector3.Dot(plane_.Normal, offset));
            InvalidateCacheData();
        }

        /// <summary>
        /// Moves every vertex onto the plane along its normal and takes the plane.
        /// </summary>
        public void Project2Plane(PlaneEx plane)
        {
            if (plane == null)
                return;
            for (int i = 0; i < vertices_.Count; i++)
                vertices_[i].pos = plane.ClosestPoint(vertices_[i].pos);
            plane_ = plane.Clone();
            InvalidateCacheData();
        }

        /// <summary>
        /// Mirrors the polygon through a plane; the loops are reversed so it still faces outward.
        /// </summary>
        public void Mirror(PlaneEx plane)
        {
            if (plane == null)
                return;
            for (int i = 0; i < vertices_.Count; i++)
            {
                Vector3 p = vertices_[i].pos;
                vertices_[i].pos = p - plane.Normal * (2.0f * plane.GetDistanceToPoint(p));
            }
            ReverseEdges();
            PlaneEx computed = GetComputedPlane();
            if (computed != null)
                plane_ = computed;
            InvalidateCacheData();
        }

        /// <summary>
        /// Moves each edge outward (negative: inward) by offset along the plane; with edgeFlags,
        /// only the flagged edges move. Returns null when a loop collapses or turns inside out.
        /// </summary>
        public SimplePolygon Scale(float offset, bool[] edgeFlags = null)
        {
            if (plane_ == null || IsOpen())
                return null;
            Segments segs = Segments;
            Vector3 normal = plane_.Normal;
            Dictionary<Vertex, Vector3> moved = new Dictionary<Vertex, Vector3>();
            List<Segment> loops = segs.GetClosedLoops();
            for (int l = 0; l < loops.Count; l++)
            {
                Segment s = loops[l];
                int n = s.vertices.Count;
                if (n < 3)
                    return null;
                Vector2[] pts = new Vector2[n];
                for (int i = 0; i < n; i++)
                    pts[i] = plane_.ToPlaneCoord(s.vertices[i].pos);
                Vector2[] dirs = new Vector2[n];
                Vector2[] offs = new Vector2[n];
                for (int i = 0; i < n; i++)
                {
                    Vector3 a = s.vertices[i].pos;
                    Vector3 b = s.vertices[(i + 1) % n].pos;
                    Vector3 d3 = (b - a).normalized;
                    Vector3 out3 = Vector3.Cross(d3, normal).normalized;
                    int edgeIndex = s.edgeIndices[i];
                    bool flag = edgeFlags == null || edgeIndex >= edgeFlags.Length || edgeFlags[edgeIndex];
                    dirs[i] = plane_.ToPlaneCoord(d3);
                    offs[i] = flag ? plane_.ToPlaneCoord(out3) * offset : Vector2.zero;
                }
                for (int i = 0; i < n; i++)
                {
                    int prev = (i + n - 1) % n;
                    Vector2 p0 = pts[i] + offs[prev];
                    Vector2 p1 = pts[i] + offs[i];
                    Vector2 result;
                    float cross = MathUtil.Cross(dirs[prev], dirs[i]);
                    if (Mathf.Abs(cross) < 1e-6f)
                        result = p1;
                    else
                    {
                        float t = MathUtil.Cross(p1 - p0, dirs[i]) / cross;
                        result = p0 + dirs[prev] * t;
                    }
                    Vector3 onPlane = plane_.FromPlaneCoord(result);
                    moved[s.vertices[i]] = onPlane + normal * (plane_.GetDistanceToPoint(s.vertices[i].pos));
                }
            }
            float[] areasBefore = new float[loops.Count];
            for (int l = 0; l < loops.Count; l++)
                areasBefore[l] = loops[l].area;
            // Each edge must keep its direction: an edge that turned round has been passed over
            // by its neighbours (the loop collapsed through itself).
            for (int l = 0; l < loops.Count; l++)
            {
                List<Vertex> v = loops[l].vertices;
                for (int i = 0; i < v.Count; i++)
                {
                    Vector3 oldDir = v[(i + 1) % v.Count].pos - v[i].pos;
                    Vector3 newDir = moved[v[(i + 1) % v.Count]] - moved[v[i]];
                    if (Vector3.Dot(oldDir, newDir) <= 0 || newDir.magnitude < Comparer.kEpsilon)
                        return null;
                }
            }
            foreach (KeyValuePair<Vertex, Vector3> kv in moved)
                kv.Key.pos = kv.Value;
            InvalidateCacheData();
            // A loop whose winding flipped has been turned inside out.
            List<Segment> after = Segments.GetClosedLoops();
            if (after.Count != loops.Count)
                return null;
            for (int l = 0; l < loops.Count; l++)
            {
                float a = Region2D.SignedArea(Triangulator.ToFront2D(plane_, loops[l].vertices));
                if (Mathf.Abs(a) < Comparer.kEpsilon * Comparer.kEpsilon || Mathf.Sign(a) != Mathf.Sign(areasBefore[l]))
                    return null;
            }
            return this;
        }

        /// <summary>
        /// Removes repeated vertices, zero-length edges and vertices in the middle of straight
        /// runs, and orders the loops.
        /// </summary>
        public void Optimize()
        {
            // Merges vertices at one position.
            for (int i = 0; i < edges_.Count; i++)
            {
                edges_[i].I0 = FindVertexIndex(vertices_[edges_[i].I0].pos);
                edges_[i].I1 = FindVertexIndex(vertices_[edges_[i].I1].pos);
            }
            edges_.RemoveAll(e => e.I0 == e.I1);
            // Repeated edges in one direction.
            for (int i = 0; i < edges_.Count; i++)
                for (int j = edges_.Count - 1; j > i; j--)
                    if (edges_[j].I0 == edges_[i].I0 && edges_[j].I1 == edges_[i].I1)
                        edges_.RemoveAt(j);
            RemoveUnusedVertices();

            // Straight runs through a vertex with exactly one edge in and one out.
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int v = 0; v < vertices_.Count && !changed; v++)
                {
                    int inEdge = -1, outEdge = -1, count = 0;
                    for (int e = 0; e < edges_.Count; e++)
                    {
                        if (edges_[e].I1 == v) { inEdge = e; count++; }
                        if (edges_[e].I0 == v) { outEdge = e; count++; }
                    }
                    if (count != 2 || inEdge < 0 || outEdge < 0)
                        continue;
                    Vector3 a = vertices_[edges_[inEdge].I0].pos;
                    Vector3 b = vertices_[v].pos;
                    Vector3 c = vertices_[edges_[outEdge].I1].pos;
                    if (edges_[inEdge].I0 == edges_[outEdge].I1)
                        continue;
                    Vector3 d0 = (b - a).normalized;
                    Vector3 d1 = (c - b).normalized;
                    if (Vector3.Dot(d0, d1) < 0.99999f)
                        continue;
                    // Also the distance of b from the chord a-c.
                    Edge chord = new Edge(a, c);
                    Vector3 closest;
                    bool clamped;
                    chord.FindClosestPos(b, out closest, out clamped);
                    if ((closest - b).magnitude > Comparer.kEpsilon)
                        continue;
                    edges_[inEdge].I1 = edges_[outEdge].I1;
                    edges_.RemoveAt(outEdge);
                    RemoveUnusedVertices();
                    changed = true;
                }
            }
            InvalidateCacheData();
            SortEdges();
        }

        /// <summary>
        /// Adds the edges of another polygon (a hole or a line to join) to this one.
        /// </summary>
        public void Attach(SimplePolygon polygon)
        {
            if (polygon == null)
                return;
            for (int i = 0; i < polygon.GetEdgeCount(); i++)
                AddEdge(polygon.GetPureEdge(i));
            InvalidateCacheData();
        }

        /// <summary>
        /// Keeps only the outside loop.
        /// </summary>
        public void RemoveHoles()
        {
            if (IsOpen())
                return;
            Segments segs = Segments;
            Segment outside = segs.GetOutsideLoop();
            if (outside == null || segs.GetHoleCount() == 0)
                return;
            HashSet<int> keep = new HashSet<int>(outside.edgeIndices);
            List<IndexPair> kept = new List<IndexPair>();
            for (int i = 0; i < edges_.Count; i++)
                if (keep.Contains(i))
                    kept.Add(edges_[i]);
            edges_ = kept;
            RemoveUnusedVertices();
            InvalidateCacheData();
            SortEdges();
        }

        /// <summary>
        /// Removes pairs of edges running both ways between the same two points (the bridges that
        /// join a hole to the outside loop).
        /// </summary>
        public void RemoveLinkEdges()
        {
            bool removed = false;
            for (int i = edges_.Count - 1; i >= 0; i--)
            {
                if (i >= edges_.Count)
                    continue;
                Vector3 a = vertices_[edges_[i].I0].pos;
                Vector3 b = vertices_[edges_[i].I1].pos;
                for (int j = edges_.Count - 1; j >= 0; j--)
                {
                    if (j == i)
                        continue;
                    if (Comparer.IsEquivalent(vertices_[edges_[j].I0].pos, b) && Comparer.IsEquivalent(vertices_[edges_[j].I1].pos, a))
                    {
                        edges_.RemoveAt(Math.Max(i, j));
                        edges_.RemoveAt(Math.Min(i, j));
                        removed = true;
                        i = edges_.Count;
                        break;
                    }
                }
            }
            if (removed)
            {
                RemoveUnusedVertices();
                InvalidateCacheData();
            }
        }

        /// <summary>
        /// Planar texture coordinates: the plane coordinates of each vertex (one unit per metre).
        /// </summary>
        public void ResetUVs()
        {
            if (plane_ == null)
                return;
            for (int i = 0; i < vertices_.Count; i++)
                vertices_[i].uv = plane_.ToPlaneCoord(vertices_[i].pos);
            renderable_ = null;
        }

        /// <summary>
        /// Takes the material and the UV mode of another polygon (the one it was drawn on or made
        /// from); an unwrapped source lends its texture coordinates, otherwise they are planar.
        /// With no source the polygon gets material 0 and planar UVs.
        /// </summary>
        public void AssignMatUVInfo(SimplePolygon polygon)
        {
            if (polygon == null)
            {
                matID_ = 0;
                EnableUnwrapped(false);
                ResetUVs();
                return;
            }
            matID_ = polygon.matID_;
            if (polygon.IsUnwrapped() && polygon.plane_ != null && plane_ != null && polygon.plane_.IsCoplanar(plane_))
            {
                EnableUnwrapped(true);
                AssignInterpolatedUVs(polygon);
            }
            else
            {
                EnableUnwrapped(false);
                ResetUVs();
            }
            renderable_ = null;
        }

        /// <summary>
        /// Every vertex takes the texture coordinate the other polygon has at its position.
        /// </summary>
        public void AssignInterpolatedUVs(SimplePolygon polygon)
        {
            if (polygon == null)
                return;
            for (int i = 0; i < vertices_.Count; i++)
                vertices_[i].uv = polygon.FindInterpolatedUV(vertices_[i].pos);
            renderable_ = null;
        }

        #endregion

        #region booleans and clipping

        /// <summary>
        /// Replaces the shape by the given region (loops in this polygon's front coordinates),
        /// taking the texture coordinates and colours from the sources.
        /// </summary>
        void SetRegion(List<List<Vector2>> loops, SimplePolygon uvSource0, SimplePolygon uvSource1)
        {
            List<Vertex> newVertices = new List<Vertex>();
            List<IndexPair> newEdges = new List<IndexPair>();
            for (int l = 0; l < loops.Count; l++)
            {
                List<Vector2> loop = loops[l];
                int start = newVertices.Count;
                for (int i = 0; i < loop.Count; i++)
                {
                    Vector3 pos = From2D(loop[i]);
                    Vertex v = new Vertex(pos);
                    SimplePolygon src = uvSource0;
                    if (uvSource1 != null && (uvSource0 == null || !uvSource0.ContainsPos(pos)))
                        src = uvSource1;
                    if (src != null)
                    {
                        v.uv = src.FindInterpolatedUV(pos);
                        int idx = src.FindVertexIndex(pos);
                        v.color = idx >= 0 ? src.vertices_[idx].color : src.Color;
                    }
                    newVertices.Add(v);
                }
                for (int i = 0; i < loop.Count; i++)
                    newEdges.Add(new IndexPair(start + i, start + (i + 1) % loop.Count));
            }
            vertices_ = newVertices;
            edges_ = newEdges;
            InvalidateCacheData();
            if (!IsUnwrapped() && uvSource0 == null && uvSource1 == null)
                ResetUVs();
        }

        void BooleanWith(SimplePolygon polygon, Region2D.Op op)
        {
            if (plane_ == null)
                return;
            if (IsOpen())
                return;
            SimplePolygon before = Clone();
            List<List<Vector2>> a = Loops2D(plane_);
            List<List<Vector2>> b = polygon == null || polygon.plane_ == null || polygon.IsOpen() ? new List<List<Vector2>>() : polygon.Loops2D(plane_);
            List<List<Vector2>> result = Region2D.Boolean(a, b, op);
            SetRegion(result, before, op == Region2D.Op.Union || op == Region2D.Op.Xor ? polygon : null);
        }

        /// <summary>
        /// This face becomes the union of itself and the other (coplanar) face.
        /// </summary>
        public void Unite(SimplePolygon polygon)
        {
            BooleanWith(polygon, Region2D.Op.Union);
        }

        /// <summary>
        /// This face loses the area of the other (coplanar) face; it may end up with holes, in
        /// several pieces, or empty.
        /// </summary>
        public void Subtract(SimplePolygon polygon)
        {
            BooleanWith(polygon, Region2D.Op.Subtract);
        }

        /// <summary>
        /// This face keeps only the area it shares with the other (coplanar) face. Returns this
        /// polygon.
        /// </summary>
        public SimplePolygon Intersect(SimplePolygon polygon)
        {
            BooleanWith(polygon, Region2D.Op.Intersect);
            return this;
        }

        public void ExclusiveOr(SimplePolygon polygon)
        {
            BooleanWith(polygon, Region2D.Op.Xor);
        }

        /// <summary>
        /// The separate faces of this polygon: each outside loop with the holes inside it. A
        /// polygon of one piece gives a list holding itself.
        /// </summary>
        public List<SimplePolygon> SplitIntoPieces()
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            if (plane_ == null || IsOpen())
            {
                result.Add(this);
                return result;
            }
            Segments segs = Segments;
            if (segs.GetOutsideLoopCount() <= 1 && segs.GetOpenChains().Count == 0)
            {
                result.Add(this);
                return result;
            }
            List<List<Vector2>> loops = Region2D.Orient(Loops2D(plane_));
            List<Region2D.Face> faces = Region2D.Group(loops);
            for (int i = 0; i < faces.Count; i++)
                result.Add(MakeFace(faces[i], this));
            return result;
        }

        /// <summary>
        /// A polygon of this plane, material and flags for one face in front coordinates.
        /// </summary>
        SimplePolygon MakeFace(Region2D.Face face, SimplePolygon uvSource)
        {
            SimplePolygon p = new SimplePolygon();
            p.plane_ = plane_.Clone();
            p.matID_ = matID_;
            p.flags_ = flags_;
            List<List<Vector2>> loops = new List<List<Vector2>>() { face.outer };
            loops.AddRange(face.holes);
            p.SetRegion(loops, uvSource, null);
            return p;
        }

        /// <summary>
        /// Splits this face along lines drawn on it (open polygons of the same plane): a line
        /// running from boundary to boundary cuts the face in two. Returns the pieces (this face
        /// alone when nothing is cut).
        /// </summary>
        public List<SimplePolygon> SplitByLines(List<SimplePolygon> lines)
        {
            List<List<Vector2>> chains = new List<List<Vector2>>();
            for (int i = 0; i < lines.Count; i++)
                chains.AddRange(lines[i].Chains2D(plane_));
            List<Region2D.Face> faces = Region2D.SplitByLines(Loops2D(plane_), chains);
            List<SimplePolygon> result = new List<SimplePolygon>();
            if (faces.Count <= 1)
            {
                result.Add(this);
                return result;
            }
            for (int i = 0; i < faces.Count; i++)
                result.Add(MakeFace(faces[i], this));
            return result;
        }

        /// <summary>
        /// Cuts the polygon by a plane: the part on the normal's side goes to above, the rest to
        /// below (null when a side gets nothing). intersectionEdges, when given, receives the cut
        /// edges.
        /// </summary>
        public void ClipByPlane(PlaneEx clipPlane, out EditableMesh above, out EditableMesh below, List<Edge> intersectionEdges)
        {
            above = null;
            below = null;
            if (clipPlane == null || plane_ == null)
                return;

            float min = float.MaxValue, max = float.MinValue;
            for (int i = 0; i < vertices_.Count; i++)
            {
                float d = clipPlane.GetDistanceToPoint(vertices_[i].pos);
                min = Mathf.Min(min, d);
                max = Mathf.Max(max, d);
            }
            if (min >= -Comparer.kEpsilon)
            {
                above = new EditableMesh();
                above.AddPurePolygon(Clone());
                return;
            }
            if (max <= Comparer.kEpsilon)
            {
                below = new EditableMesh();
                below.AddPurePolygon(Clone());
                return;
            }

            if (IsOpen())
            {
                ClipOpenByPlane(clipPlane, out above, out below);
                return;
            }

            // The clip plane meets this plane in a line; the two half planes are built as large
            // quads around the polygon and intersected with it.
            List<List<Vector2>> loops = Loops2D(plane_);
            Vector2 bmin = new Vector2(float.MaxValue, float.MaxValue), bmax = new Vector2(float.MinValue, float.MinValue);
            for (int l = 0; l < loops.Count; l++)
                for (int i = 0; i < loops[l].Count; i++)
                {
                    bmin = Vector2.Min(bmin, loops[l][i]);
                    bmax = Vector2.Max(bmax, loops[l][i]);
                }
            bmin -= Vector2.one;
            bmax += Vector2.one;
            List<Vector2> box = new List<Vector2>() { bmin, new Vector2(bmax.x, bmin.y), bmax, new Vector2(bmin.x, bmax.y) };
            List<Vector2> upper = ClipConvex(box, clipPlane, 1.0f);
            List<Vector2> lower = ClipConvex(box, clipPlane, -1.0f);

            List<List<Vector2>> up = Region2D.Boolean(loops, new List<List<Vector2>>() { upper }, Region2D.Op.Intersect);
            List<List<Vector2>> down = Region2D.Boolean(loops, new List<List<Vector2>>() { lower }, Region2D.Op.Intersect);
            if (up.Count > 0)
            {
                above = new EditableMesh();
                foreach (Region2D.Face f in Region2D.Group(up))
                    above.AddPurePolygon(MakeFace(f, this));
            }
            if (down.Count > 0)
            {
                below = new EditableMesh();
                foreach (Region2D.Face f in Region2D.Group(down))
                    below.AddPurePolygon(MakeFace(f, this));
            }
            if (intersectionEdges != null && above != null)
            {
                for (int p = 0; p < above.GetPolygonCount(); p++)
                {
                    SimplePolygon piece = above.GetPolygon(p);
                    for (int e = 0; e < piece.GetEdgeCount(); e++)
                    {
                        Edge edge = piece.GetPureEdge(e);
                        if (Mathf.Abs(clipPlane.GetDistanceToPoint(edge.p0)) < 0.001f && Mathf.Abs(clipPlane.GetDistanceToPoint(edge.p1)) < 0.001f)
                            intersectionEdges.Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// The part of a convex loop (front coordinates) on one side of the clip plane.
        /// </summary>
        List<Vector2> ClipConvex(List<Vector2> loop, PlaneEx clipPlane, float side)
        {
            List<Vector2> result = new List<Vector2>();
            for (int i = 0; i < loop.Count; i++)
            {
                Vector2 a = loop[i];
                Vector2 b = loop[(i + 1) % loop.Count];
                float da = clipPlane.GetDistanceToPoint(From2D(a)) * side;
                float db = clipPlane.GetDistanceToPoint(From2D(b)) * side;
                if (da >= 0)
                    result.Add(a);
                if ((da >= 0) != (db >= 0))
                {
                    float t = da / (da - db);
                    result.Add(a + (b - a) * t);
                }
            }
            return result;
        }

        void ClipOpenByPlane(PlaneEx clipPlane, out EditableMesh above, out EditableMesh below)
        {
            above = null;
            below = null;
            SimplePolygon up = new SimplePolygon() { plane_ = plane_ == null ? null : plane_.Clone(), matID_ = matID_, flags_ = flags_ };
            SimplePolygon down = new SimplePolygon() { plane_ = plane_ == null ? null : plane_.Clone(), matID_ = matID_, flags_ = flags_ };
            for (int i = 0; i < edges_.Count; i++)
            {
                Edge e = GetPureEdge(i);
                float d0 = clipPlane.GetDistanceToPoint(e.p0);
                float d1 = clipPlane.GetDistanceToPoint(e.p1);
                if (d0 >= 0 && d1 >= 0)
                    up.AddEdge(e);
                else if (d0 <= 0 && d1 <= 0)
                    down.AddEdge(e);
                else
                {
                    Vector3 m = e.p0 + (e.p1 - e.p0) * (d0 / (d0 - d1));
                    Vector2 uv = Vector2.Lerp(e.Uv0, e.Uv1, d0 / (d0 - d1));
                    Edge first = new Edge(e.p0, m, e.Uv0, uv);
                    Edge second = new Edge(m, e.p1, uv, e.Uv1);
                    if (d0 > 0) { up.AddEdge(first); down.AddEdge(second); }
                    else { down.AddEdge(first); up.AddEdge(second); }
                }
            }
            if (!up.IsEmpty())
            {
                above = new EditableMesh();
                above.AddPurePolygon(up);
            }
            if (!down.IsEmpty())
            {
                below = new EditableMesh();
                below.AddPurePolygon(down);
            }
        }

        #endregion

        public override string ToString()
        {
            string s = "SimplePolygon[";
            for (int i = 0; i < vertices_.Count; i++)
                s += (i > 0 ? ", " : "") + vertices_[i].pos.ToString();
            return s + "]";
        }
    }
}
