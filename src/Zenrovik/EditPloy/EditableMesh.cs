using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The polygons of a model on two canvases: canvas 0 is the model itself, canvas 1 a shelf
    /// where tools build shapes before they are registered into the model. Every call works on the
    /// current canvas (Canvas). Positions are local to the model.
    /// </summary>
    [Serializable]
    public class EditableMesh
    {
        List<SimplePolygon>[] shelves_ = new List<SimplePolygon>[] { new List<SimplePolygon>(), new List<SimplePolygon>() };
        int canvas_;
        [NonSerialized] EditableMeshDB db_;
        [NonSerialized] bool dbValid_;
        [NonSerialized] AABB aabb_;
        UVIslandManager uvIslandManager_;
        SmoothingGroupManager smoothingGroups_;

        public EditableMesh()
        {
            uvIslandManager_ = new UVIslandManager(this);
            smoothingGroups_ = new SmoothingGroupManager(this);
        }

        public EditableMesh(List<SimplePolygon> polygons) : this(polygons, false)
        {
        }

        public EditableMesh(List<SimplePolygon> polygons, bool clone) : this()
        {
            for (int i = 0; polygons != null && i < polygons.Count; i++)
                AddPurePolygon(clone ? polygons[i].Clone() : polygons[i]);
        }

        #region canvas and content

        /// <summary>
        /// The canvas calls work on: 0 (model) or 1 (shelf).
        /// </summary>
        public int Canvas
        {
            get { return canvas_; }
            set { canvas_ = Mathf.Clamp(value, 0, 1); }
        }

        List<SimplePolygon> Current
        {
            get { return shelves_[canvas_]; }
        }

        /// <summary>
        /// The polygon list of a canvas (the list itself).
        /// </summary>
        public List<SimplePolygon> GetPolygons(int canvas)
        {
            return shelves_[Mathf.Clamp(canvas, 0, 1)];
        }

        public UVIslandManager uvIslandManager
        {
            get { return uvIslandManager_; }
        }

        public SmoothingGroupManager smoothingGroups
        {
            get { return smoothingGroups_; }
        }

        /// <summary>
        /// Lookup data of the model canvas, rebuilt after the mesh has changed.
        /// </summary>
        public EditableMeshDB Dict
        {
            get
            {
                if (db_ == null)
                    db_ = new EditableMeshDB();
                if (!dbValid_)
                {
                    db_.Reset(this, EDBResetFlags.Both);
                    dbValid_ = true;
                }
                return db_;
            }
        }

        public AABB Aabb
        {
            get
            {
                if (aabb_ == null)
                {
                    aabb_ = new AABB();
                    for (int s = 0; s < 2; s++)
                        for (int i = 0; i < shelves_[s].Count; i++)
                            aabb_.Add(shelves_[s][i].Aabb);
                }
                return aabb_;
            }
        }

        /// <summary>
        /// Call after polygons were edited in place: drops the cached vertex data and bounds.
        /// </summary>
        public void InvalidateCache()
        {
            dbValid_ = false;
            aabb_ = null;
            for (int s = 0; s < 2; s++)
                for (int i = 0; i < shelves_[s].Count; i++)
                    shelves_[s][i].InvalidateCacheData();
        }

        void Changed()
        {
            dbValid_ = false;
            aabb_ = null;
        }

        public int GetPolygonCount()
        {
            return Current.Count;
        }

        public SimplePolygon GetPolygon(int index)
        {
            return Current[index];
        }

        public void SetPolygon(int index, SimplePolygon polygon)
        {
            Current[index] = polygon;
            Changed();
        }

        public List<SimplePolygon> GetAllPolygons()
        {
            return new List<SimplePolygon>(Current);
        }

        public bool Contains(SimplePolygon polygon)
        {
            return Current.Contains(polygon);
        }

        /// <summary>
        /// Empties a canvas; -1 means the current one.
        /// </summary>
        public void Clear(int canvas)
        {
            int c = canvas < 0 ? canvas_ : Mathf.Clamp(canvas, 0, 1);
            shelves_[c].Clear();
            if (c == 0)
                uvIslandManager_.Clear();
            Changed();
        }

        public void Clear()
        {
            Clear(-1);
        }

        /// <summary>
        /// Moves every polygon of one canvas to the other, unchanged.
        /// </summary>
        public void MovePolygonsBetweenShelves(int from, int to)
        {
            from = Mathf.Clamp(from, 0, 1);
            to = Mathf.Clamp(to, 0, 1);
            if (from == to)
                return;
            shelves_[to].AddRange(shelves_[from]);
            shelves_[from].Clear();
            Changed();
        }

        public SimplePolygon FindPolygonByID(ulong id)
        {
            for (int s = 0; s < 2; s++)
                for (int i = 0; i < shelves_[s].Count; i++)
                    if (shelves_[s][i].instanceID == id)
                        return shelves_[s][i];
            return null;
        }

        #endregion

        #region adding and removing

        /// <summary>
        /// Adds the polygon as it is, with no checks.
        /// </summary>
        public void AddPurePolygon(SimplePolygon polygon)
        {
            if (polygon == null)
                return;
            Current.Add(polygon);
            Changed();
        }

        /// <summary>
        /// Adds a usable polygon; a face that fell into several pieces is added piece by piece.
        /// </summary>
        public void AddPolygon(SimplePolygon polygon)
        {
            if (polygon == null || polygon.IsEmpty() || polygon.Plane == null)
                return;
            List<SimplePolygon> pieces = polygon.SplitIntoPieces();
            for (int i = 0; i < pieces.Count; i++)
            {
                if (!pieces[i].IsEmpty())
                    AddPurePolygon(pieces[i]);
            }
        }

        /// <summary>
        /// Removes the polygon (the object itself, or else an equivalent one).
        /// </summary>
        public void RemovePolygon(SimplePolygon polygon)
        {
            if (polygon == null)
                return;
            if (!Current.Remove(polygon))
            {
                SimplePolygon equivalent = FindEquivalentPolygon(polygon);
                if (equivalent == null)
                    return;
                Current.Remove(equivalent);
                polygon = equivalent;
            }
            if (canvas_ == 0)
            {
                uvIslandManager_.RemovePolygon(polygon);
                smoothingGroups_.RemovePolygon(polygon);
            }
            Changed();
        }

        /// <summary>
        /// Closed faces of the current canvas lying on the same plane as the polygon and facing
        /// the same way (with coplanarOpposite, also those facing the other way).
        /// </summary>
        List<SimplePolygon> FindCoplanarFaces(SimplePolygon polygon, bool coplanarOpposite)
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            AABB box = polygon.ExpandedAABB;
            for (int i = 0; i < Current.Count; i++)
            {
                SimplePolygon q = Current[i];
                if (q == polygon || q.Plane == null || q.IsOpen())
                    continue;
                bool same = q.Plane.IsEquivalent(polygon.Plane);
                if (!same && !(coplanarOpposite && q.Plane.IsCoplanar(polygon.Plane)))
                    continue;
                if (!box.IsIntersectBox(q.ExpandedAABB))
                    continue;
                result.Add(q);
            }
            return result;
        }

        void ReplaceByPieces(SimplePolygon original, SimplePolygon changed)
        {
            int index = Current.IndexOf(original);
            if (index >= 0)
                Current.RemoveAt(index);
            if (canvas_ == 0)
                uvIslandManager_.RemovePolygon(original);
            if (changed != null && !changed.IsEmpty())
            {
                List<SimplePolygon> pieces = changed.SplitIntoPieces();
                for (int i = 0; i < pieces.Count; i++)
                {
                    // A piece that is already a face of the mesh is not doubled.
                    if (pieces[i].IsEmpty() || FindEquivalentPolygon(pieces[i]) != null)
                        continue;
                    if (index >= 0)
                        Current.Insert(Mathf.Min(index++, Current.Count), pieces[i]);
                    else
                        Current.Add(pieces[i]);
                }
            }
            Changed();
        }

        /// <summary>
        /// Adds a polygon drawn onto the mesh. A face cuts its area out of the faces of the same
        /// plane it overlaps, and is added; a line cuts the faces it crosses from boundary to
        /// boundary in two, or is kept as a line when it cuts nothing.
        /// </summary>
        public void AddSplitPolygon(SimplePolygon polygon)
        {
            if (polygon == null || polygon.IsEmpty())
                return;
            if (polygon.Plane == null)
            {
                polygon.Plane = polygon.GetComputedPlane();
                if (polygon.Plane == null)
                    return;
            }
            if (polygon.IsOpen())
            {
                bool split = false;
                List<SimplePolygon> faces = FindCoplanarFaces(polygon, true);
                for (int i = 0; i < faces.Count; i++)
                {
                    List<SimplePolygon> pieces = faces[i].SplitByLines(new List<SimplePolygon>() { polygon });
                    if (pieces.Count > 1)
                    {
                        int index = Current.IndexOf(faces[i]);
                        Current.RemoveAt(index);
                        if (canvas_ == 0)
                            uvIslandManager_.RemovePolygon(faces[i]);
                        for (int k = 0; k < pieces.Count; k++)
                            Current.Insert(index + k, pieces[k]);
                        split = true;
                    }
                }
                if (!split)
                    AddPurePolygon(polygon);
                Changed();
                return;
            }

            List<SimplePolygon> overlapping = FindCoplanarFaces(polygon, false);
            for (int i = 0; i < overlapping.Count; i++)
            {
                SimplePolygon q = overlapping[i];
                if (SimplePolygon.IntersectionTest(q, polygon) != EIntersection.Intersection)
                    continue;
                SimplePolygon rest = q.Clone();
                rest.instanceID = q.instanceID;
                rest.Subtract(polygon);
                if (rest.IsEmpty())
                {
                    // A face lying inside the new one stays; the new one goes around it.
                    polygon = polygon.Clone();
                    polygon.Subtract(q);
                    if (polygon.IsEmpty())
                        return;
                    continue;
                }
                ReplaceByPieces(q, rest);
            }
            AddPolygon(polygon);
        }

        /// <summary>
        /// Takes the area of the polygon out of the faces of the same plane it overlaps; the
        /// polygon itself is not added.
        /// </summary>
        public void AddSubtractedPolygon(SimplePolygon polygon)
        {
            if (polygon == null || polygon.Plane == null || polygon.IsOpen())
                return;
            List<SimplePolygon> overlapping = FindCoplanarFaces(polygon, false);
            for (int i = 0; i < overlapping.Count; i++)
            {
                SimplePolygon q = overlapping[i];
                if (SimplePolygon.IntersectionTest(q, polygon) != EIntersection.Intersection)
                    continue;
                SimplePolygon rest = q.Clone();
                rest.Subtract(polygon);
                ReplaceByPieces(q, rest);
            }
        }

        /// <summary>
        /// Merges the polygon with the faces of the same plane that it overlaps or touches along
        /// an edge, and adds the merged face.
        /// </summary>
        public void AddUnitedPolygon(SimplePolygon polygon)
        {
            if (polygon == null || polygon.Plane == null)
                return;
            if (polygon.IsOpen())
            {
                AddPurePolygon(polygon);
                return;
            }
            SimplePolygon united = polygon;
            bool grown = true;
            while (grown)
            {
                grown = false;
                List<SimplePolygon> faces = FindCoplanarFaces(united, false);
                for (int i = 0; i < faces.Count; i++)
                {
                    SimplePolygon q = faces[i];
                    if (q.MatID != united.MatID || SimplePolygon.IntersectionTest(q, united) == EIntersection.None)
                        continue;
                    SimplePolygon merged = united.Clone();
                    merged.Unite(q);
                    if (merged.IsEmpty())
                        continue;
                    RemovePolygon(q);
                    united = merged;
                    grown = true;
                    break;
                }
            }
            AddPolygon(united);
        }

        /// <summary>
        /// Adds the polygon where it meets no face of its plane. Where it overlaps a face facing
        /// the other way (two faces back to back), both lose the shared area; with
        /// oppositeOnly false, overlap with faces facing the same way is not added twice either.
        /// </summary>
        public void AddExclusiveORPolygon(SimplePolygon polygon, bool oppositeOnly)
        {
            if (polygon == null || polygon.Plane == null)
                return;
            if (polygon.IsOpen())
            {
                AddPurePolygon(polygon);
                return;
            }
            SimplePolygon rest = polygon.Clone();
            rest.instanceID = polygon.instanceID;
            List<SimplePolygon> faces = FindCoplanarFaces(polygon, true);
            for (int i = 0; i < faces.Count; i++)
            {
                SimplePolygon q = faces[i];
                bool same = q.Plane.IsEquivalent(polygon.Plane);
                if (same && oppositeOnly)
                    continue;
                SimplePolygon qFacing = same ? q : q.Clone().Invert();
                if (SimplePolygon.IntersectionTest(qFacing, polygon) != EIntersection.Intersection)
                    continue;
                SimplePolygon before = rest.Clone();
                rest.Subtract(qFacing);
                if (!same)
                {
                    SimplePolygon qRest = q.Clone();
                    qRest.instanceID = q.instanceID;
                    qRest.Subtract(before.Invert());
                    ReplaceByPieces(q, qRest);
                }
            }
            if (!rest.IsEmpty())
                AddPolygon(rest);
        }

        public SimplePolygon FindEquivalentPolygon(SimplePolygon polygon)
        {
            if (polygon == null)
                return null;
            for (int i = 0; i < Current.Count; i++)
                if (Current[i] == polygon)
                    return polygon;
            for (int i = 0; i < Current.Count; i++)
                if (Current[i].IsEquivalent(polygon))
                    return Current[i];
            return null;
        }

        #endregion

        #region whole-mesh operations

        public EditableMesh Clone()
        {
            EditableMesh mesh = new EditableMesh();
            mesh.CopyFrom(this);
            return mesh;
        }

        void CopyFrom(EditableMesh src)
        {
            Dictionary<SimplePolygon, SimplePolygon> map = new Dictionary<SimplePolygon, SimplePolygon>();
            for (int s = 0; s < 2; s++)
            {
                shelves_[s] = new List<SimplePolygon>();
                for (int i = 0; i < src.shelves_[s].Count; i++)
                {
                    SimplePolygon c = src.shelves_[s][i].Clone();
                    map[src.shelves_[s][i]] = c;
                    shelves_[s].Add(c);
                }
            }
            canvas_ = src.canvas_;
            uvIslandManager_ = src.uvIslandManager_.CloneFor(this, map);
            smoothingGroups_ = src.smoothingGroups_.CloneFor(this, map);
            Changed();
        }

        /// <summary>
        /// Becomes a copy of another mesh (both canvases, islands and smoothing groups).
        /// </summary>
        public void ReplaceWith(EditableMesh mesh)
        {
            if (mesh == null || mesh == this)
                return;
            CopyFrom(mesh);
        }

        /// <summary>
        /// The model canvas becomes the polygons of an engine mesh (coplanar triangles merged).
        /// </summary>
        public void ReplaceWith(Mesh mesh)
        {
            DynamicMesh dyna = new DynamicMesh();
            dyna.FromMesh(mesh);
            EditableMesh model = dyna.ToModel(EPolygonFlag.UVUnwrapped);
            shelves_[0] = new List<SimplePolygon>(model.shelves_[0]);
            shelves_[1].Clear();
            uvIslandManager_ = new UVIslandManager(this);
            smoothingGroups_ = new SmoothingGroupManager(this);
            Changed();
        }

        /// <summary>
        /// Adds every polygon of the other mesh's model canvas to the current canvas.
        /// </summary>
        public void Join(EditableMesh mesh)
        {
            if (mesh == null)
                return;
            List<SimplePolygon> list = mesh.shelves_[0];
            for (int i = 0; i < list.Count; i++)
                AddPurePolygon(list[i]);
        }

        public void Transform(Matrix4x4 tm)
        {
            for (int s = 0; s < 2; s++)
                for (int i = 0; i < shelves_[s].Count; i++)
                    shelves_[s][i].Transform(tm);
            Changed();
        }

        /// <summary>
        /// Cuts the current canvas by a plane into the part on the normal's side (above) and the
        /// rest (below); intersection receives the cut edges.
        /// </summary>
        public void ClipByPlane(PlaneEx plane, out EditableMesh above, out EditableMesh below, out List<Edge> intersection)
        {
            above = null;
            below = null;
            intersection = new List<Edge>();
            for (int i = 0; i < Current.Count; i++)
            {
                EditableMesh a, b;
                Current[i].ClipByPlane(plane, out a, out b, intersection);
                if (a != null)
                {
                    if (above == null)
                        above = new EditableMesh();
                    above.Join(a);
                }
                if (b != null)
                {
                    if (below == null)
                        below = new EditableMesh();
                    below.Join(b);
                }
            }
            if (intersection.Count == 0)
                intersection = null;
        }

        public void BooleanUnion(EditableMesh mesh)
        {
            SolidBoolean.Apply(this, mesh, SolidBoolean.Op.Union);
        }

        public void BooleanSubtract(EditableMesh mesh)
        {
            SolidBoolean.Apply(this, mesh, SolidBoolean.Op.Subtract);
        }

        public void BooleanIntersection(EditableMesh mesh)
        {
            SolidBoolean.Apply(this, mesh, SolidBoolean.Op.Intersect);
        }

        /// <summary>
        /// Replaces the model canvas by a new polygon list (used by the solid booleans).
        /// </summary>
        public void SetModelPolygons(List<SimplePolygon> polygons)
        {
            shelves_[0] = polygons;
            uvIslandManager_.Clear();
            Changed();
        }

        #endregion

        #region searches

        /// <summary>
        /// The closest face hit by a local ray; lines are hit within a width that grows with the
        /// distance. t is the distance along the ray.
        /// </summary>
        public SimplePolygon FindPolygon(Ray ray, out float t, Matrix4x4 localToWorld)
        {
            return FindPolygon(null, ray, out t, localToWorld);
        }

        /// <summary>
        /// As FindPolygon, among the polygons of the given plane only (any plane when null).
        /// </summary>
        public SimplePolygon FindPolygon(PlaneEx plane, Ray ray, out float t, Matrix4x4 localToWorld)
        {
            t = 30000000000.0f;
            SimplePolygon result = null;
            for (int i = 0; i < Current.Count; i++)
            {
                SimplePolygon polygon = Current[i];
                if (plane != null && (polygon.Plane == null || !polygon.Plane.IsEquivalent(plane)))
                    continue;
                float d;
                if (polygon.IsOpen())
                {
                    for (int e = 0; e < polygon.GetEdgeCount(); e++)
                    {
                        Edge edge = polygon.GetPureEdge(e);
                        float width = 0.01f * Mathf.Max(0.1f, Vector3.Distance(ray.origin, edge.GetCenter()));
                        if (edge.RayHit(ray.origin, ray.direction, out d, width) && d < t)
                        {
                            t = d;
                            result = polygon;
                        }
                    }
                }
                else if (polygon.RayHit(ray.origin, ray.direction, out d) && d < t)
                {
                    t = d;
                    result = polygon;
                }
            }
            return result;
        }

        /// <summary>
        /// The face of the current canvas under the mouse (the active model's picking ray).
        /// </summary>
        public SimplePolygon FindPolygon()
        {
            float t;
            Ray ray = EditPolyEx.LocalRay;
            return FindPolygon(ray, out t, Matrix4x4.identity);
        }

        /// <summary>
        /// On the face hit by the ray, the edge closest to the hit point.
        /// </summary>
        public ClosestEdge FindClosestEdge(Ray ray, Matrix4x4 localToWorld, bool facesOnly)
        {
            float t;
            SimplePolygon polygon = FindPolygon(ray, out t, localToWorld);
            if (polygon == null || (facesOnly && polygon.IsOpen()))
                return null;
            Vector3 hit = ray.origin + ray.direction * t;
            Edge edge;
            Vector3 pos;
            if (!polygon.FindClosestEdge(hit, out edge, out pos))
                return null;
            return new ClosestEdge() { edge = edge, posOnEdge = pos, polygon = polygon };
        }

        /// <summary>
        /// Polygons lying on the plane (facing its way); an empty list when there are none.
        /// </summary>
        public List<SimplePolygon> FindPolygons(PlaneEx plane)
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            for (int i = 0; plane != null && i < Current.Count; i++)
                if (Current[i].Plane != null && Current[i].Plane.IsEquivalent(plane))
                    result.Add(Current[i]);
            return result;
        }

        /// <summary>
        /// The polygons of the list that pass the test; null when there are none.
        /// </summary>
        static List<SimplePolygon> Where(List<SimplePolygon> polygons, Predicate<SimplePolygon> test)
        {
            List<SimplePolygon> result = polygons.FindAll(test);
            return result.Count > 0 ? result : null;
        }

        /// <summary>
        /// Polygons having this edge in this direction; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindPolygonsHavingEdge(Edge edge)
        {
            return edge == null ? null : Where(Current, p => p.FindEdgeIndex(edge) >= 0);
        }

        /// <summary>
        /// Polygons having this edge in either direction; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindPolygonsSharingEdge(Edge edge)
        {
            return edge == null ? null : Where(Current, p => p.HasEdge(edge));
        }

        /// <summary>
        /// Polygons with a vertex at pos; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindPolygonsHavingPos(Vector3 pos)
        {
            return Where(Current, p => p.FindVertexIndex(pos) >= 0);
        }

        /// <summary>
        /// Polygons sharing an edge with the polygon; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindAdjacentPolygons(SimplePolygon polygon)
        {
            return polygon == null ? null : Where(Current, p => p != polygon && polygon.IsAdjacent(p));
        }

        /// <summary>
        /// Adjacent polygons standing at right angles to the polygon; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindNeighborPerpendicularPolygons(SimplePolygon polygon)
        {
            List<SimplePolygon> adjacent = FindAdjacentPolygons(polygon);
            if (adjacent == null || polygon.Plane == null)
                return null;
            return Where(adjacent, p => p.Plane != null && p.Plane.IsPerpendicular(polygon.Plane));
        }

        /// <summary>
        /// Faces of the same plane (facing the same way) whose area the polygon overlaps; null when
        /// there are none.
        /// </summary>
        public List<SimplePolygon> FindCandidates(SimplePolygon polygon)
        {
            if (polygon == null || polygon.Plane == null)
                return null;
            List<SimplePolygon> result = null;
            List<SimplePolygon> faces = FindCoplanarFaces(polygon, false);
            for (int i = 0; i < faces.Count; i++)
            {
                if (SimplePolygon.IntersectionTest(faces[i], polygon) == EIntersection.Intersection)
                {
                    if (result == null)
                        result = new List<SimplePolygon>();
                    result.Add(faces[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Polygons whose bounds meet the box; null when there are none.
        /// </summary>
        public List<SimplePolygon> FindIntersectedPolygons(AABB aabb)
        {
            List<SimplePolygon> result = null;
            for (int i = 0; aabb != null && i < Current.Count; i++)
            {
                if (Current[i].ExpandedAABB.IsIntersectBox(aabb))
                {
                    if (result == null)
                        result = new List<SimplePolygon>();
                    result.Add(Current[i]);
                }
            }
            return result;
        }

        public IndexPair FindEdgeIndexPair(Edge edge)
        {
            for (int i = 0; edge != null && i < Current.Count; i++)
            {
                IndexPair pair = Current[i].FindEdgeIndexPair(edge);
                if (pair != null)
                    return pair;
            }
            return null;
        }

        /// <summary>
        /// The closest face parallel to the polygon in front of it (Forward, along its normal) or
        /// behind it (Backward) that covers it: all of it, or with scaled any part of it. distance
        /// is how far away it lies (300000 when there is none).
        /// </summary>
        public SimplePolygon FindClosestOppositePolygon(SimplePolygon polygon, EOppositeDirection direction, bool scaled, out float distance)
        {
            distance = 300000.0f;
            if (polygon == null || polygon.Plane == null)
                return null;
            PlaneEx plane = polygon.Plane;
            SimplePolygon best = null;
            for (int i = 0; i < Current.Count; i++)
            {
                SimplePolygon q = Current[i];
                if (q == polygon || q.Plane == null || q.IsOpen() || !q.Plane.IsParallel(plane))
                    continue;
                float d = plane.GetDistanceToPoint(q.GetVertex(0).pos);
                if (direction == EOppositeDirection.Forward ? d <= Comparer.kEpsilon : d >= -Comparer.kEpsilon)
                    continue;
                float dist = Mathf.Abs(d);
                if (dist >= distance)
                    continue;
                // The polygon is moved onto q's plane to compare the areas.
                SimplePolygon moved = polygon.Clone();
                moved.Translate(plane.Normal * d);
                SimplePolygon facing = q.Plane.IsEquivalent(moved.Plane) ? q : q.Clone().Invert();
                bool covers;
                if (scaled)
                    covers = SimplePolygon.IntersectionTest(facing, moved) == EIntersection.Intersection;
                else
                    covers = facing.AllEdgesIncluded(moved);
                if (!covers)
                    continue;
                distance = dist;
                best = q;
            }
            return best;
        }

        #endregion
    }
}
