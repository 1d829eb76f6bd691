using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Fills gaps: two selected edges get a face between them; otherwise the selected edges that
    /// close a loop (the rim of a hole in the model) get a face across it. The new faces run each
    /// rim edge the other way, so they face the same way as the surface around them.
    /// </summary>
    [Tool(EToolGroup.Add, true, "", displayName = "Fill", desc = "Fills a hole or the gap between two edges with a polygon.\n\n<b>Steps</b>\n1. Select two edges, or the edges around a hole, with Edge Tool.\n2. Select Fill Tool.", priority = 6)]
    public class FillTool : BaseTool
    {
        public override void Start()
        {
            base.Start();
            if (!BridgeEdges())
            {
                List<Edge> edges = EditPolyEx.SelectedElements.GetEdgeList();
                List<SimplePolygon> faces = FillLoops(edges);
                if (faces.Count == 0)
                    EditorUtil.WarningDialog("Fill Tool : Select two edges or the edges around a hole.");
                else
                {
                    EditPolyEx.SelectedElements.Clear();
                    for (int i = 0; i < faces.Count; i++)
                    {
                        EditPolyEx.Context.EditableMesh.AddPolygon(faces[i]);
                        EditPolyEx.SelectedElements.AddPolygon(faces[i]);
                    }
                    EditPolyEx.Context.CompileAll();
                }
            }
            EditPolyEx.SwitchToolToDefault();
        }

        public override ToolMode GetToolMode()
        {
            return ToolMode.ImmediateMode;
        }

        /// <summary>
        /// With exactly two edges selected (one per side), adds the face between them. False when
        /// the selection is anything else.
        /// </summary>
        public static bool BridgeEdges()
        {
            List<Edge> edges = EditPolyEx.SelectedElements.GetEdgeList();
            if (edges == null)
                return false;
            List<Edge> distinct = new List<Edge>();
            for (int i = 0; i < edges.Count; i++)
                if (!distinct.Exists(e => e.IsEquivalent(edges[i])))
                    distinct.Add(edges[i]);
            if (distinct.Count != 2 || distinct[0].IsConnected(distinct[1]) && distinct[0].IsEquivalent(distinct[1]))
                return false;
            SimplePolygon polygon = FillBetweenTwoEdges(distinct[0], distinct[1]);
            if (polygon == null || !polygon.IsValid(false))
                return false;
            polygon.ResetUVs();
            EditPolyEx.Context.EditableMesh.AddPolygon(polygon);
            EditPolyEx.SelectedElements.Clear();
            SelectExtended.UnselectAllEdges();
            EditPolyEx.SelectedElements.AddPolygon(polygon);
            EditPolyEx.Context.CompileAll();
            return true;
        }

        /// <summary>
        /// The face spanning two edges: edge0 as it runs, then the ends of edge1 in the order that
        /// keeps the sides from crossing. Edges sharing an end give a triangle. Null when the
        /// points lie on one line.
        /// </summary>
        public static SimplePolygon FillBetweenTwoEdges(Edge edge0, Edge edge1)
        {
            if (edge0 == null || edge1 == null)
                return null;
            List<Vector3> positions = new List<Vector3>() { edge0.p0, edge0.p1 };
            Vector3 a = edge1.p0, b = edge1.p1;
            // edge0.p1 goes on to a, and b comes back to edge0.p0; swap when those sides cross.
            PlaneEx plane = MathUtil.ComputePlane(new List<Vector3>() { edge0.p0, edge0.p1, edge1.p0, edge1.p1 });
            if (plane != null)
            {
                Vector2 q0 = plane.ToPlaneCoord(edge0.p0), q1 = plane.ToPlaneCoord(edge0.p1);
                Vector2 qa = plane.ToPlaneCoord(a), qb = plane.ToPlaneCoord(b);
                if (MathUtil.SegmentsCrossProperly(q1, qa, qb, q0))
                {
                    Vector3 t = a;
                    a = b;
                    b = t;
                }
            }
            if (!Comparer.IsEquivalent(a, edge0.p0) && !Comparer.IsEquivalent(a, edge0.p1))
                positions.Add(a);
            if (!Comparer.IsEquivalent(b, edge0.p0) && !Comparer.IsEquivalent(b, edge0.p1) && !Comparer.IsEquivalent(a, b))
                positions.Add(b);
            if (positions.Count < 3)
                return null;
            SimplePolygon polygon = new SimplePolygon(positions);
            if (polygon.Plane == null)
                return null;
            return polygon;
        }

        /// <summary>
        /// Chains the edges end to start into closed loops and makes a face of each loop running
        /// it backwards.
        /// </summary>
        static List<SimplePolygon> FillLoops(List<Edge> edges)
        {
            List<SimplePolygon> faces = new List<SimplePolygon>();
            if (edges == null)
                return faces;
            List<Edge> rest = new List<Edge>();
            for (int i = 0; i < edges.Count; i++)
                if (!rest.Exists(e => e.IsEquivalent(edges[i])))
                    rest.Add(edges[i].Clone());
            while (rest.Count > 0)
            {
                List<Vector3> loop = new List<Vector3>() { rest[0].p0, rest[0].p1 };
                rest.RemoveAt(0);
                bool grown = true;
                while (grown && !Comparer.IsEquivalent(loop[0], loop[loop.Count - 1]))
                {
                    grown = false;
                    for (int i = 0; i < rest.Count; i++)
                    {
                        Vector3 end = loop[loop.Count - 1];
                        if (Comparer.IsEquivalent(rest[i].p0, end))
                            loop.Add(rest[i].p1);
                        else if (Comparer.IsEquivalent(rest[i].p1, end))
                            loop.Add(rest[i].p0);
                        else
                            continue;
                        rest.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                if (loop.Count < 4 || !Comparer.IsEquivalent(loop[0], loop[loop.Count - 1]))
                    continue;
                loop.RemoveAt(loop.Count - 1);
                // The rim runs the way of the faces around it; the fill runs against it.
                SimplePolygon face = new SimplePolygon(loop);
                if (face.Plane == null)
                    continue;
                List<SimplePolygon> neighbours = EditPolyEx.Context.EditableMesh.FindPolygonsHavingEdge(new Edge(loop[0], loop[1]));
                if (neighbours != null)
                    face.Invert();
                face.ResetUVs();
                faces.Add(face);
            }
            return faces;
        }
    }

    /// <summary>
    /// Moves the pivot of the model to the centre of its bounds (the polygons stay where they are
    /// in the world).
    /// </summary>
    [Tool(EToolGroup.Misc, true, "", displayName = "Pivot To Center", desc = "Moves the pivot of the object to the center of its polygons.", priority = 10)]
    public class PivotToCenterTool : BaseTool
    {
        public override void Start()
        {
            base.Start();
            CenterPivot(EditablePoly.ActiveObj);
            EditPolyEx.SwitchToolToDefault();
        }

        public override ToolMode GetToolMode()
        {
            return ToolMode.ImmediateMode;
        }

        public static void CenterPivot(EditablePoly modeler)
        {
            if (modeler == null)
                return;
            AABB box = new AABB();
            List<SimplePolygon> polygons = modeler.EditableMesh.GetPolygons(0);
            for (int i = 0; i < polygons.Count; i++)
                box.Add(polygons[i].Aabb);
            if (box.IsEmpty())
                return;
            Vector3 center = box.GetCenter();
            // The offset is turned and scaled into the parent's frame before the transform moves.
            Vector3 worldOffset = modeler.transform.localToWorldMatrix.MultiplyVector(center);
            Matrix4x4 tm = Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);
            modeler.EditableMesh.Transform(tm);
            modeler.EditableMesh.InvalidateCache();
            if (EditablePoly.ActiveObj == modeler && !EditPolyEx.MultipleObjSelection)
            {
                EditPolyEx.SelectedElements.Transform(tm);
                EditPolyEx.SelectedElements.Compile();
            }
            modeler.transform.position += worldOffset;
            new EditPolyContext(modeler).CompileAll();
        }
    }

    /// <summary>
    /// Joins the other selected models into the active one through a combiner, then removes them
    /// within the undo step that the caller recorded.
    /// </summary>
    public static class ObjectCombinerTemplate
    {
        public delegate void Combiner(EditablePoly baseModeler, EditablePoly modeler);

        public static void Combine(Combiner combiner)
        {
            EditablePoly baseModeler = EditablePoly.ActiveObj;
            if (baseModeler == null || combiner == null)
                return;
            List<EditablePoly> others = new List<EditablePoly>(EditPolyEx.SelectedObjects);
            others.Remove(baseModeler);
            for (int i = 0; i < others.Count; i++)
            {
                if (others[i] == null)
                    continue;
                combiner(baseModeler, others[i]);
                EditPolyEx.SelectedObjects.Remove(others[i]);
                EditorUndo.Remove(others[i]);
            }
            EditablePoly.ActiveObj = baseModeler;
            EditPolyEx.SelectedElements.Clear();
            EditPolyEx.Context.CompileAll();
            UModelerSettings.GatherUModelers();
        }
    }
}
