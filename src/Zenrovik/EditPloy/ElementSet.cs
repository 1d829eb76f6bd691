/*
 * Keeps the current selection of an editable mesh as a list of elements and keeps the mesh's own
 * selection marks in step with it. Each Element holds a picked polygon by reference, or a vertex
 * or edge, plus copies of its corner positions that Refresh rebuilds; those copies feed the
 * centre, bounding box, vertex boxes and position tests. Adding or removing polygons toggles their
 * selection flag, while Compile re-reads corners from the mesh, drops emptied polygons and
 * rewrites the edge marks through SelectExtended. Transform moves the stored copies, so a later
 * Compile resets polygon corners to the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// One selected element: a vertex, an edge or a polygon. vertices holds copies of the
    /// element's corner positions (refreshed by ElementSet.Compile), so the selection can be moved
    /// with the mesh without touching it.
    /// </summary>
    public class Element
    {
        public EElementType type;
        public SimplePolygon Polygon;
        public Edge Edge;
        public Vertex Vertex;
        public List<Vertex> vertices = new List<Vertex>();

        /// <summary>
        /// Polygon is shared with the original, while the edge, vertex and corner copies are
        /// cloned, so moving the clone's positions leaves the original's untouched.
        /// </summary>
        public Element Clone()
        {
            Element e = new Element() { type = type, Polygon = Polygon };
            e.Edge = Edge != null ? Edge.Clone() : null;
            e.Vertex = Vertex != null ? Vertex.Clone() : null;
            for (int i = 0; i < vertices.Count; i++)
                e.vertices.Add(vertices[i].Clone());
            return e;
        }

        /// <summary>
        /// Rebuilds the corner copies from the element's own vertex, edge or polygon; an element
        /// whose source is null ends up with no corners and drops out of the centre, box and
        /// position queries.
        /// </summary>
        internal void Refresh()
        {
            vertices.Clear();
            switch (type)
            {
                case EElementType.Vertex:
                    if (Vertex != null)
                        vertices.Add(Vertex.Clone());
                    break;
                case EElementType.Edge:
                    if (Edge != null)
                    {
                        // An edge yields two corners, p0 with Uv0 and then p1 with Uv1.
                        vertices.Add(new Vertex(Edge.p0, Edge.Uv0));
                        vertices.Add(new Vertex(Edge.p1, Edge.Uv1));
                    }
                    break;
                case EElementType.Polygon:
                    if (Polygon != null)
                        for (int i = 0; i < Polygon.GetVertexCount(); i++)
                            vertices.Add(Polygon.GetVertex(i).Clone());
                    break;
            }
        }
    }

    /// <summary>
    /// The selected vertices, edges and polygons of the active model. Polygons are held by
    /// reference, vertices and edges by position.
    /// </summary>
    public class ElementSet : ScriptableObject
    {
        /// <summary>
        /// Insertion order is kept, and duplicates are allowed until one of the RemoveDuplicated
        /// methods runs.
        /// </summary>
        List<Element> elements_ = new List<Element>();
        /// <summary>
        /// Set when the selected polygons are copies waiting to be placed (the next transform
        /// moves them instead of the originals).
        /// </summary>
        public bool copied;
        /// <summary>
        /// Cache of distinct corner positions, filled only by UpdateVertexBoxes and drawn by
        /// Display; it is not refreshed when elements change.
        /// </summary>
        List<Vector3> vertexBoxes_ = new List<Vector3>();

        /// <summary>
        /// As a ScriptableObject, a set is made through CreateInstance rather than a constructor.
        /// </summary>
        public static ElementSet Create()
        {
            return CreateInstance<ElementSet>();
        }

        public ElementSet Clone()
        {
            // Vertex boxes are not copied, so the clone has an empty cache until UpdateVertexBoxes
            // is called.
            ElementSet set = Create();
            set.ReplaceWith(this);
            return set;
        }

        public void ReplaceWith(ElementSet other)
        {
            // Without this guard, the Clear below would empty the very list being copied from.
            if (other == this)
                return;
            elements_.Clear();
            // A null source leaves an empty set but keeps the current copied flag; polygon
            // selection flags are not changed here.
            if (other == null)
                return;
            for (int i = 0; i < other.elements_.Count; i++)
                elements_.Add(other.elements_[i].Clone());
            copied = other.copied;
        }

        /// <summary>
        /// Adds the elements of another set that this one lacks.
        /// </summary>
        public void Join(ElementSet other)
        {
            // Sameness follows the containment tests: polygons by reference, edges in the same
            // direction, vertices by position. Because the checks run against this growing list,
            // repeats inside other are also added only once.
            if (other == null || other == this)
                return;
            for (int i = 0; i < other.elements_.Count; i++)
            {
                Element e = other.elements_[i];
                if (e.type == EElementType.Polygon && ContainsPolygon(e.Polygon))
                    continue;
                if (e.type == EElementType.Edge && ContainsEdge(e.Edge))
                    continue;
                if (e.type == EElementType.Vertex && FindVertex(e.Vertex.pos) != null)
                    continue;
                elements_.Add(e.Clone());
            }
        }

        #region counts and access

        public int Count { get { return elements_.Count; } }

        /// <summary>
        /// A linear scan, so each count property costs one pass over all elements.
        /// </summary>
        int CountOf(EElementType type)
        {
            int n = 0;
            for (int i = 0; i < elements_.Count; i++)
                if (elements_[i].type == type)
                    n++;
            return n;
        }

        public int VertexCount { get { return CountOf(EElementType.Vertex); } }
        public int EdgeCount { get { return CountOf(EElementType.Edge); } }
        public int PolygonCount { get { return CountOf(EElementType.Polygon); } }

        public Element GetElement(int index)
        {
            return elements_[index];
        }

        public bool HasElementType(EElementType type)
        {
            return CountOf(type) > 0;
        }

        /// <summary>
        /// What the pick takes from each element of the type that it gives; null when there is none.
        /// </summary>
        List<T> ListOf<T>(EElementType type, System.Func<Element, T> pick) where T : class
        {
            // Stays null until a first match, so callers get null rather than an empty list when
            // nothing of the type is selected; elements whose pick yields null are skipped.
            List<T> list = null;
            for (int i = 0; i < elements_.Count; i++)
            {
                T item = elements_[i].type == type ? pick(elements_[i]) : null;
                if (item == null)
                    continue;
                if (list == null)
                    list = new List<T>();
                list.Add(item);
            }
            return list;
        }

        public List<SimplePolygon> GetPolygonList()
        {
            return ListOf(EElementType.Polygon, e => e.Polygon);
        }

        public List<Edge> GetEdgeList()
        {
            return ListOf(EElementType.Edge, e => e.Edge);
        }

        public List<Vertex> GetVertexList()
        {
            return ListOf(EElementType.Vertex, e => e.Vertex);
        }

        /// <summary>
        /// The selected edges, the edges of the selected polygons and a point edge for each
        /// selected vertex, each edge once whichever way it runs; null when there are none.
        /// </summary>
        public List<Edge> GetAllEdges()
        {
            List<Edge> list = new List<Edge>();
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                List<Edge> edges = new List<Edge>();
                // A selected vertex becomes a zero-length edge from its position to itself.
                if (e.type == EElementType.Vertex && e.Vertex != null)
                    edges.Add(new Edge(e.Vertex.pos, e.Vertex.pos));
                else if (e.type == EElementType.Edge)
                    edges.Add(e.Edge);
                else if (e.type == EElementType.Polygon && e.Polygon != null)
                    edges.AddRange(e.Polygon.GetEdgeList());
                // Each candidate is compared with every edge already collected, so an edge shared
                // by two selected polygons appears once.
                foreach (Edge edge in edges)
                    if (!list.Exists(x => x.IsEquivalent(edge)))
                        list.Add(edge);
            }
            return list.Count > 0 ? list : null;
        }

        public bool ContainsPolygon(SimplePolygon polygon)
        {
            for (int i = 0; i < elements_.Count; i++)
                if (elements_[i].type == EElementType.Polygon && elements_[i].Polygon == polygon)
                    return true;
            return false;
        }

        /// <summary>
        /// True when this edge is selected in this direction.
        /// </summary>
        public bool ContainsEdge(Edge edge)
        {
            // A null edge returns false without scanning.
            for (int i = 0; edge != null && i < elements_.Count; i++)
                if (elements_[i].type == EElementType.Edge && elements_[i].Edge.IsEquivalentDirected(edge))
                    return true;
            return false;
        }

        public Vertex FindVertex(Vector3 pos)
        {
            // Returns the first vertex element whose position Comparer.IsEquivalent pairs with
            // pos.
            for (int i = 0; i < elements_.Count; i++)
                if (elements_[i].type == EElementType.Vertex && Comparer.IsEquivalent(elements_[i].Vertex.pos, pos))
                    return elements_[i].Vertex;
            return null;
        }

        /// <summary>
        /// True when any selected element has a corner at pos.
        /// </summary>
        public bool HasPos(Vector3 pos)
        {
            for (int i = 0; i < elements_.Count; i++)
            {
                // Reads the stored corner copies, so the answer reflects the last Refresh or
                // Transform rather than the live mesh.
                List<Vertex> v = elements_[i].vertices;
                for (int k = 0; k < v.Count; k++)
                    if (Comparer.IsEquivalent(v[k].pos, pos))
                        return true;
            }
            return false;
        }

        #endregion

        #region changes

        public void Clear()
        {
            // Flags are cleared before the list is emptied, since afterwards there would be no
            // polygons left to unflag.
            ClearPolygonFlags();
            elements_.Clear();
            vertexBoxes_.Clear();
            copied = false;
        }

        public void AddVertex(Vertex vertex)
        {
            if (vertex == null)
                return;
            // No duplicate check is made, so adding the same vertex twice makes two elements.
            Element e = new Element() { type = EElementType.Vertex, Vertex = vertex };
            e.Refresh();
            elements_.Add(e);
        }

        public void AddEdge(Edge edge)
        {
            if (edge == null)
                return;
            Element e = new Element() { type = EElementType.Edge, Edge = edge };
            e.Refresh();
            elements_.Add(e);
        }

        public void AddPolygon(SimplePolygon polygon)
        {
            if (polygon == null)
                return;
            Element e = new Element() { type = EElementType.Polygon, Polygon = polygon };
            e.Refresh();
            elements_.Add(e);
            // Only polygon elements set a mark on the mesh when added; edge marks are rewritten by
            // Compile.
            polygon.EnableSelection(true);
        }

        /// <summary>
        /// The selection becomes this polygon alone (nothing for null).
        /// </summary>
        public void SetPolygon(SimplePolygon polygon)
        {
            ClearPolygonFlags();
            Clear();
            AddPolygon(polygon);
        }

        public void SetPolygons(List<SimplePolygon> polygons)
        {
            // The argument is copied before clearing so the loop runs over a fixed snapshot; null
            // yields an empty selection.
            List<SimplePolygon> copy = polygons == null ? null : new List<SimplePolygon>(polygons);
            ClearPolygonFlags();
            Clear();
            for (int i = 0; copy != null && i < copy.Count; i++)
                AddPolygon(copy[i]);
        }

        void ClearPolygonFlags()
        {
            for (int i = 0; i < elements_.Count; i++)
                if (elements_[i].Polygon != null)
                    elements_[i].Polygon.EnableSelection(false);
        }

        public void RemoveVertex(Vertex vertex)
        {
            if (vertex == null)
                return;
            // Removes every vertex element at an equivalent position, not only the passed
            // instance.
            elements_.RemoveAll(e => e.type == EElementType.Vertex && Comparer.IsEquivalent(e.Vertex.pos, vertex.pos));
        }

        public void RemoveEdge(Edge edge)
        {
            if (edge == null)
                return;
            // Only elements running the same way are removed; the reversed edge stays selected.
            elements_.RemoveAll(e => e.type == EElementType.Edge && e.Edge.IsEquivalentDirected(edge));
        }

        public void RemovePolygonElement(SimplePolygon polygon)
        {
            // The flag is cleared even when the polygon is not in the set.
            if (polygon != null)
                polygon.EnableSelection(false);
            elements_.RemoveAll(e => e.type == EElementType.Polygon && e.Polygon == polygon);
        }

        /// <summary>
        /// Removes repeated edges; with alsoInverted an edge and its reverse count as one.
        /// </summary>
        public void RemoveDuplicatedEdges(bool alsoInverted)
        {
            // Keeps the first of each repeat and the order of the rest; non-edge elements pass
            // through untouched.
            List<Element> kept = new List<Element>();
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                if (e.type == EElementType.Edge)
                {
                    bool dup = kept.Exists(k => k.type == EElementType.Edge &&
                        (alsoInverted ? k.Edge.IsEquivalent(e.Edge) : k.Edge.IsEquivalentDirected(e.Edge)));
                    if (dup)
                        continue;
                }
                kept.Add(e);
            }
            elements_ = kept;
        }

        public void RemoveDuplicatedPolygons()
        {
            List<Element> kept = new List<Element>();
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                // Here the same polygon means the same reference.
                if (e.type == EElementType.Polygon && kept.Exists(k => k.type == EElementType.Polygon && k.Polygon == e.Polygon))
                    continue;
                kept.Add(e);
            }
            elements_ = kept;
        }

        public void RemoveDuplicatedVertices()
        {
            List<Element> kept = new List<Element>();
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                // The first vertex element at each position wins.
                if (e.type == EElementType.Vertex && kept.Exists(k => k.type == EElementType.Vertex && Comparer.IsEquivalent(k.Vertex.pos, e.Vertex.pos)))
                    continue;
                kept.Add(e);
            }
            elements_ = kept;
        }

        /// <summary>
        /// Points the polygon elements at the polygons of the mesh with the same IDs (after the
        /// mesh was replaced by a copy, e.g. by undo); elements whose polygon is gone are dropped.
        /// </summary>
        public void Relink(EditableMesh mesh)
        {
            if (mesh == null)
                return;
            // Runs backwards so RemoveAt does not shift elements that are still to be visited.
            for (int i = elements_.Count - 1; i >= 0; i--)
            {
                Element e = elements_[i];
                if (e.type != EElementType.Polygon || e.Polygon == null)
                    continue;
                // Polygons are matched by instanceID, so a polygon replaced by a copy with the
                // same ID keeps its selection and has its flag set on the new object.
                SimplePolygon found = mesh.FindPolygonByID(e.Polygon.instanceID);
                if (found == null)
                    elements_.RemoveAt(i);
                else
                {
                    e.Polygon = found;
                    found.EnableSelection(true);
                }
            }
            // Compile then refreshes the corner copies and edge marks against the current context
            // mesh, which may differ from the mesh passed in.
            Compile();
        }

        /// <summary>
        /// Refreshes the elements from the mesh: polygon elements take their polygons' current
        /// corners, and the edge selection marks of the polygons follow the selected edges.
        /// </summary>
        public void Compile()
        {
            Compile(EElementType.Vertex | EElementType.Edge | EElementType.Polygon);
        }

        /// <summary>
        /// types is a bit mask; only elements whose type shares a bit with it are refreshed, and
        /// edge marks are rewritten only when the Edge bit is present.
        /// </summary>
        public void Compile(EElementType types)
        {
            EditableMesh mesh = EditPolyEx.Context != null ? EditPolyEx.Context.EditableMesh : null;
            for (int i = elements_.Count - 1; i >= 0; i--)
            {
                Element e = elements_[i];
                if ((e.type & types) == 0)
                    continue;
                // A polygon no longer found in canvas 0 or 1 is looked up by instanceID; when
                // nothing matches, the element keeps its old reference.
                if (e.type == EElementType.Polygon && mesh != null && e.Polygon != null && !mesh.GetPolygons(0).Contains(e.Polygon) && !mesh.GetPolygons(1).Contains(e.Polygon))
                {
                    SimplePolygon found = mesh.FindPolygonByID(e.Polygon.instanceID);
                    if (found != null)
                        e.Polygon = found;
                }
                // Empty polygons are dropped instead of refreshed; the backwards loop keeps
                // RemoveAt from skipping the next element.
                if (e.type == EElementType.Polygon && e.Polygon != null && e.Polygon.IsEmpty())
                {
                    elements_.RemoveAt(i);
                    continue;
                }
                e.Refresh();
            }
            if ((types & EElementType.Edge) != 0 && mesh != null)
            {
                // All edge marks on both canvases are cleared first, then set again only for the
                // selected edges, which SetSelectedToEdge looks up on canvas 0.
                SelectExtended.UnselectAllEdges(mesh);
                for (int i = 0; i < elements_.Count; i++)
                    if (elements_[i].type == EElementType.Edge)
                        SelectExtended.SetSelectedToEdge(elements_[i].Edge, true);
            }
        }

        /// <summary>
        /// Moves the stored positions of the vertex and edge elements (polygon elements follow
        /// their polygons on the next Compile).
        /// </summary>
        public void Transform(Matrix4x4 tm)
        {
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                // Vertex and edge elements move their own positions and their corner copies;
                // polygon elements move only the copies, which the next Refresh overwrites from
                // the polygon.
                if (e.Vertex != null)
                    e.Vertex.pos = tm.MultiplyPoint(e.Vertex.pos);
                if (e.Edge != null)
                {
                    e.Edge.p0 = tm.MultiplyPoint(e.Edge.p0);
                    e.Edge.p1 = tm.MultiplyPoint(e.Edge.p1);
                }
                for (int k = 0; k < e.vertices.Count; k++)
                    e.vertices[k].pos = tm.MultiplyPoint(e.vertices[k].pos);
            }
        }

        #endregion

        #region geometry and display

        /// <summary>
        /// Centre of the distinct corner positions of the selection.
        /// </summary>
        public Vector3 CalculateCenterPos()
        {
            // Distinct positions are averaged, so a corner shared by two elements counts once:
            // edges (0,0,0)-(2,0,0) and (2,0,0)-(2,2,0) give three points and a centre of (4/3,
            // 2/3, 0).
            List<Vector3> positions = new List<Vector3>();
            for (int i = 0; i < elements_.Count; i++)
                for (int k = 0; k < elements_[i].vertices.Count; k++)
                {
                    Vector3 p = elements_[i].vertices[k].pos;
                    if (!positions.Exists(q => Comparer.IsEquivalent(q, p)))
                        positions.Add(p);
                }
            // An empty selection returns the origin.
            if (positions.Count == 0)
                return Vector3.zero;
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < positions.Count; i++)
                sum += positions[i];
            return sum / positions.Count;
        }

        /// <summary>
        /// Average normal of the selected polygons, or of the model's polygons touching the
        /// selected edges and vertices; up when there is none.
        /// </summary>
        public Vector3 CalculateAverageNormal()
        {
            Vector3 sum = Vector3.zero;
            EditableMesh mesh = EditPolyEx.Context != null ? EditPolyEx.Context.EditableMesh : null;
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                if (e.type == EElementType.Polygon)
                {
                    if (e.Polygon != null && e.Polygon.Plane != null)
                        sum += e.Polygon.Plane.Normal;
                }
                else if (mesh != null)
                {
                    // A non-polygon element adds the normal of every canvas 0 polygon that holds
                    // any of its corners, so a polygon touched by two selected vertices is added
                    // twice.
                    List<SimplePolygon> model = mesh.GetPolygons(0);
                    for (int p = 0; p < model.Count; p++)
                    {
                        if (model[p].Plane == null)
                            continue;
                        bool touches = false;
                        for (int k = 0; k < e.vertices.Count && !touches; k++)
                            touches = model[p].FindVertexIndex(e.vertices[k].pos) >= 0;
                        if (touches)
                            sum += model[p].Plane.Normal;
                    }
                }
            }
            // The sum of unit normals is normalized at the end; when they cancel, as with two
            // opposite faces, the result falls back to up.
            return sum.sqrMagnitude > 1e-10f ? sum.normalized : Vector3.up;
        }

        public AABB Aabb
        {
            get
            {
                // A fresh box is built from the corner copies on every read.
                AABB box = new AABB();
                for (int i = 0; i < elements_.Count; i++)
                    for (int k = 0; k < elements_[i].vertices.Count; k++)
                        box.Add(elements_[i].vertices[k].pos);
                return box;
            }
        }

        public void ClearVertexBoxes()
        {
            vertexBoxes_.Clear();
        }

        /// <summary>
        /// The corner positions to mark on screen for the selection.
        /// </summary>
        public List<Vector3> GetVertexBoxes()
        {
            // Returns the live cached list, not a copy, so callers see later updates and can
            // change it.
            return vertexBoxes_;
        }

        public void UpdateVertexBoxes()
        {
            UpdateVertexBoxes(EElementType.Vertex | EElementType.Edge | EElementType.Polygon);
        }

        public void UpdateVertexBoxes(EElementType types)
        {
            // Rebuilds the cache from scratch with each position once, limited to elements that
            // match the type mask.
            vertexBoxes_.Clear();
            for (int i = 0; i < elements_.Count; i++)
            {
                if ((elements_[i].type & types) == 0)
                    continue;
                for (int k = 0; k < elements_[i].vertices.Count; k++)
                {
                    Vector3 p = elements_[i].vertices[k].pos;
                    if (!vertexBoxes_.Exists(q => Comparer.IsEquivalent(q, p)))
                        vertexBoxes_.Add(p);
                }
            }
        }

        /// <summary>
        /// Draws the selection (edges and vertex boxes) in the active model's space.
        /// </summary>
        public void Display()
        {
            if (EditablePoly.ActiveObj == null)
                return;
            // GL lines are drawn under the model's local-to-world matrix, so edges and polygons
            // are given in model space.
            GLUtil.Begin(Enums.GLType.LINES, true);
            GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);
            GLUtil.Color = GeneralSettings.instance.selectionColor;
            for (int i = 0; i < elements_.Count; i++)
            {
                Element e = elements_[i];
                if (e.type == EElementType.Edge && e.Edge != null)
                    GLUtil.DrawLine(e.Edge.p0, e.Edge.p1);
                else if (e.type == EElementType.Polygon && e.Polygon != null)
                    GLUtil.DrawPolygonEdges(e.Polygon, 0.0005f);
            }
            GLUtil.End();
            // Vertex boxes are drawn after GL.End, each cube sized by GetAdaptedVertexSize from
            // the GetLocalCameraPos position and the box position.
            Vector3 cam = EditorUtil.GetLocalCameraPos();
            for (int i = 0; i < vertexBoxes_.Count; i++)
                DrawingUtil.DrawCube(vertexBoxes_[i], DrawingUtil.GetAdaptedVertexSize(cam, vertexBoxes_[i]));
        }

        #endregion
    }

    /// <summary>
    /// Clears the selection marks kept on the model (polygon flags, edge and vertex marks).
    /// The mesh argument defaults to the active model.
    /// </summary>
    public static class SelectExtended
    {
        /// <summary>
        /// Uses the given mesh, otherwise the context's mesh, otherwise null, in which case every
        /// caller returns without doing anything.
        /// </summary>
        static EditableMesh Mesh(EditableMesh mesh)
        {
            if (mesh != null)
                return mesh;
            return EditPolyEx.Context != null ? EditPolyEx.Context.EditableMesh : null;
        }

        /// <summary>
        /// Clears edge marks, then polygon flags, then vertex marks, each against the same resolved
        /// mesh.
        /// </summary>
        public static void UnselectAll(EditableMesh mesh = null)
        {
            UnselectAllEdges(mesh);
            UnselectAllPolygons(mesh);
            UnselectAllVertices(mesh);
        }

        public static void UnselectAllEdges(EditableMesh mesh = null)
        {
            mesh = Mesh(mesh);
            if (mesh == null)
                return;
            // Both canvases, 0 and 1, are cleared.
            for (int s = 0; s < 2; s++)
            {
                List<SimplePolygon> list = mesh.GetPolygons(s);
                for (int i = 0; i < list.Count; i++)
                    for (int e = 0; e < list[i].GetEdgeCount(); e++)
                        list[i].GetEdge(e).selection = SelectionType.UnSelected;
            }
        }

        public static void UnselectAllPolygons(EditableMesh mesh = null)
        {
            mesh = Mesh(mesh);
            if (mesh == null)
                return;
            for (int s = 0; s < 2; s++)
            {
                List<SimplePolygon> list = mesh.GetPolygons(s);
                for (int i = 0; i < list.Count; i++)
                    list[i].EnableSelection(false);
            }
        }

        public static void UnselectAllVertices(EditableMesh mesh = null)
        {
            mesh = Mesh(mesh);
            if (mesh == null)
                return;
            // Vertex marks live in the mesh's vertex dictionary rather than on polygons.
            mesh.Dict.vertexDict.ResetSelected();
        }

        /// <summary>
        /// Marks (or unmarks) every polygon edge running this way between these points.
        /// </summary>
        public static void SetSelectedToEdge(Edge edge, bool selected)
        {
            EditableMesh mesh = Mesh(null);
            if (mesh == null || edge == null)
                return;
            // Only canvas 0 is searched, and every polygon there whose FindEdgeIndexPair finds the
            // edge is marked, not just the first one.
            List<SimplePolygon> list = mesh.GetPolygons(0);
            for (int i = 0; i < list.Count; i++)
            {
                IndexPair pair = list[i].FindEdgeIndexPair(edge);
                if (pair != null)
                    pair.selection = selected ? SelectionType.Selected : SelectionType.UnSelected;
            }
        }
    }
}
