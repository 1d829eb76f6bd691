/*
 * Base class for editor tools that pick vertices, edges or polygons of the edited mesh, either by
 * a click or by a Shift-drag rectangle. A left press first snapshots the mesh and UV selections.
 * Unless Control is held, it then clears them and selects the element under the cursor; with
 * Control held, it toggles that element instead. Dragging moves dragStatus_ from CouldStart to
 * Started. On release, a Shift-drag then adds everything inside the screen rectangle.
 * RecordSelection briefly swaps the snapshot back in so that the undo step stores the selection
 * from before the press. Vertex boxes are rebuilt after each change and on every 90th Update call.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrovik.EditPloy.UVEditor;

namespace Zenrovik.EditPloy
{
    public abstract class SelectTool : ShapeTool
    {
        /// <summary>
        /// Element kind this tool selects. For edge and polygon tools, OnMouseMove rewrites it to
        /// Edge or Polygon depending on whether the cursor hovers over an edge.
        /// </summary>
        protected EElementType elementType_;

        /// <summary>
        /// Finished while idle, CouldStart after a left press, Started after the first drag event,
        /// and back to Finished on release.
        /// </summary>
        protected EDragStatus dragStatus_ = EDragStatus.Finished;
        /// <summary>
        /// Rectangle corners in the coordinates GetMousePos returns: P0 is fixed at the press, and
        /// P1 follows the drag and the release.
        /// </summary>
        protected Vector2 selectionRectP0_, selectionRectP1_;
        /// <summary>
        /// Selections captured at the left press, read by RecordSelection; they are reached through
        /// the lazy properties below.
        /// </summary>
        ElementSet elementBeforeSelecting_;
        UVElementSet uvElementBeforeSelecting_;

        /// <summary>
        /// Creates the set on first read, so code going through this property never sees a null
        /// field.
        /// </summary>
        private ElementSet elementBeforeSelecting
        {
            get
            {
                if (elementBeforeSelecting_ == null)
                    elementBeforeSelecting_ = ElementSet.CreateInstance<ElementSet>();
                return elementBeforeSelecting_;
            }
        }

        private UVElementSet uvElementBeforeSelecting
        {
            get
            {
                if (uvElementBeforeSelecting_ == null)
                    uvElementBeforeSelecting_ = UVElementSet.CreateInstance<UVElementSet>();
                return uvElementBeforeSelecting_;
            }
        }

        public SelectTool()
        {
        }

        /// <summary>
        /// Fixes the element kind at construction; OnMouseMove may still change it unless it is
        /// Vertex.
        /// </summary>
        public SelectTool(EElementType elementType)
        {
            elementType_ = elementType;
        }

        #region ITool OVERRIDES

        /// <summary>
        /// Edge flags are cleared unless this is an edge tool. A selection with no element of this
        /// tool's kind is dropped, so selections of another kind do not carry over into this tool.
        /// </summary>
        public override void Start()
        {
            base.Start();
            if (elementType_ != EElementType.Edge)
                SelectExtended.UnselectAllEdges();
            if (!EditPolyEx.SelectedElements.HasElementType(elementType_))
                EditPolyEx.SelectedElements.Clear();

            EditPolyEx.SelectedElements.Compile(EElementType.Edge);

            ResetVertexBoxes();
        }
        public override void End()
        {
            SelectExtended.UnselectAllEdges();
            base.End();
        }

        public override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            EditPolyEx.SelectedElements.Compile(EElementType.Edge);
            ResetVertexBoxes();
        }

        public override void JobsAfterUndo()
        {
            ResetVertexBoxes();
            base.JobsAfterUndo();
        }

        #endregion

        /// <summary>
        /// Returns three ruler edges that all start at the selection's AABB min corner and run
        /// along x, y and z; e.g. min (0,0,0) and max (2,3,1) give edges ending at (2,0,0), (0,3,0)
        /// and (0,0,1). Returns null when nothing is selected.
        /// </summary>
        public override List<RulerEdge> GetRulerEdges()
        {
            if (EditPolyEx.SelectedElements.Count == 0)
                return null;

            Vector3 min = EditPolyEx.SelectedElements.Aabb.min;
            Edge xEdge = new Edge(
                new Vector3(EditPolyEx.SelectedElements.Aabb.min.x, min.y, min.z),
                new Vector3(EditPolyEx.SelectedElements.Aabb.max.x, min.y, min.z));
            Edge yEdge = new Edge(
                new Vector3(min.x, EditPolyEx.SelectedElements.Aabb.min.y, min.z),
                new Vector3(min.x, EditPolyEx.SelectedElements.Aabb.max.y, min.z));
            Edge zEdge = new Edge(
                new Vector3(min.x, min.y, EditPolyEx.SelectedElements.Aabb.min.z),
                new Vector3(min.x, min.y, EditPolyEx.SelectedElements.Aabb.max.z));
            List<RulerEdge> rulerEdges = new List<RulerEdge>();
            rulerEdges.Add(new RulerEdge(xEdge));
            rulerEdges.Add(new RulerEdge(yEdge));
            rulerEdges.Add(new RulerEdge(zEdge));
            return rulerEdges;
        }

        /// <summary>
        /// Linear scan over all dictionary vertices, skipping mirrored ones and keeping the hit
        /// with the smallest distance; the strict &lt; keeps the earlier index on ties. Returns -1
        /// when no vertex is hit.
        /// </summary>
        public static int VertexHitTest(VertexDict vertexDict)
        {
            // Large start value so that the first real hit distance replaces it.
            float shortestDist = 30000000000.0f;
            int varIndex = -1;
            Vector3 localCameraPos = EditorUtil.GetLocalCameraPos();
            for (int i = 0; i < vertexDict.GetVertexCount(); ++i)
            {
                Vector3 vertexPos = vertexDict.GetVertexPos(i);
                if (MirrorHelper.IsMirrored(vertexPos))
                    continue;
                float hitDist = 0.0f;
                if (EditorUtil.HitTestForVertex(vertexPos, localCameraPos, out hitDist)
                    && hitDist < shortestDist)
                {
                    varIndex = i;
                    shortestDist = hitDist;
                }
            }
            return varIndex;
        }

        public override void OnLMBDown()
        {
            // Presses over the GUI leave the selection and dragStatus_ untouched.
            if (ShareFunction.CursorOnGUI)
                return;
            CommInter.OnCloseWindow(PanelName.UITools, true);
            dragStatus_ = EDragStatus.CouldStart;
            selectionRectP0_ = selectionRectP1_ = GetMousePos();

            Vector3 localCameraPos = EditorUtil.GetLocalCameraPos();
            
            // Snapshots taken before any change, so RecordSelection can restore the pre-press
            // state for undo.
            uvElementBeforeSelecting.ReplaceWith(UVEditor.UVEditor.selectedElements);
            elementBeforeSelecting.ReplaceWith(EditPolyEx.SelectedElements);
            // Without Control the press starts a fresh selection; with Control it toggles within
            // the current one.
            if (!EditorUtil.IsControlDown())
            {
                SelectExtended.UnselectAll();
                EditPolyEx.SelectedElements.Clear();
            }

            // Vertex
            if (elementType_ == EElementType.Vertex)
            {
                VertexDict vertexDict = EditPolyEx.Context.VertexDict;
                int shortestVarIndex = VertexHitTest(vertexDict);
                
                if (!EditorUtil.IsControlDown())
                {
                    // Per-vertex flags in the dictionary are cleared alongside the
                    // SelectedElements clear above, so both stay in step.
                    vertexDict.ResetSelected();
                }

                if (shortestVarIndex != -1)
                {
                    // SelectedElements receives the result of Clone, not the dictionary's own
                    // vertex object.
                    Vertex varVertex = vertexDict.GetVertexInfo(shortestVarIndex).vtx.Clone();

                    // If the control key is pressed and the vertex is already added, then unselect it.
                    if (EditorUtil.IsControlDown() && EditPolyEx.SelectedElements.FindVertex(varVertex.pos) != null)
                    {
                        EditPolyEx.SelectedElements.RemoveVertex(varVertex);
                        vertexDict.GetVertexInfo(shortestVarIndex).selection = SelectionType.UnSelected;
                    }
                    else
                    {
                        EditPolyEx.SelectedElements.AddVertex(varVertex);
                        vertexDict.GetVertexInfo(shortestVarIndex).selection = SelectionType.Selected;
                    }
                }
            }
            
            // Edge
            if (elementType_ == EElementType.Edge)
            {
                if (!EditorUtil.IsControlDown())
                {
                    SelectExtended.UnselectAllEdges();
                }

                {
                    // Running best edge across all polygons; it starts empty so the first
                    // qualifying hit always wins.
                    float shortestDist = 30000000000.0f;
                    Edge shortestEdge = null;
                    int shortestPolyLocalIdx = -1;
                    SimplePolygon shortestPolygon = null;

                    for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
                    {
                        SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
                        if (MirrorHelper.IsMirrored(polygon))
                            continue;
                        float hitDist = 0.0f;
                        for (int j = 0; j < polygon.GetEdgeCount(); ++j)
                        {
                            Edge edge = polygon.GetPureEdge(j);
                            // Only hits with a positive ray distance count, so zero and negative
                            // distances are discarded.
                            if (ClippedEdgeHitTest(edge, localCameraPos, EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, out hitDist)
                                && hitDist > 0.0f)
                            {
                                // Is edge lying on shortestEdge and parallel to it
                                bool polecyChanged = false;
                                // When the candidate lies on the current best edge, it is treated
                                // as overlapping. That means either endpoint falls in the middle
                                // of the best edge within 0.0001 squared distance, and the two
                                // directions are parallel (|dot| > 0.9999). Example: best
                                // (0,0,0)-(4,0,0) and candidate (1,0,0)-(2,0,0) overlap.
                                bool isShorter = false;
                                
                                if (shortestEdge != null)
                                {
                                    float vertexDistanceSqr0 = 0.0f, vertexDistanceSqr1 = 0.0f;
                                    bool midDist0 = shortestEdge.CalculateSquaredDistance(edge.p0, out vertexDistanceSqr0) == EDistanceToEdgeDesc.Middle;
                                    bool midDist1 = shortestEdge.CalculateSquaredDistance(edge.p1, out vertexDistanceSqr1) == EDistanceToEdgeDesc.Middle;
                                    

                                    Vector3 dir0 = edge.GetDir().normalized;
                                    Vector3 dir1 = shortestEdge.GetDir().normalized;
                                    
                                    polecyChanged = (midDist0 && vertexDistanceSqr0 < 0.0001f || midDist1 && vertexDistanceSqr1 < 0.0001f)
                                                    && Mathf.Abs(Vector3.Dot(dir0, dir1)) > 0.9999f;
                                    isShorter = edge.Length < shortestEdge.Length;
                                }

                                // Overlapping edges are ranked by length, so the shorter one wins
                                // even if it is farther along the ray, and a longer overlapping
                                // one is rejected even if nearer. Other edges are ranked by hit
                                // distance, and the 0.0001 slack lets a later edge at equal
                                // distance replace the earlier one.
                                if (polecyChanged && isShorter ||
                                    !polecyChanged && hitDist < shortestDist + 0.0001f)
                                {
                                    shortestDist = hitDist;
                                    shortestEdge = edge;
                                    shortestPolyLocalIdx = j;
                                    shortestPolygon = polygon;
                                }
                            }
                        }
                    }
                    if (shortestEdge != null)
                    {
                        // A Control click on a selected edge removes both it and its reversed
                        // copy, clearing the polygon flag and the reversed edge's flag.
                        if (EditorUtil.IsControlDown() && EditPolyEx.SelectedElements.ContainsEdge(shortestEdge))
                        {
                            EditPolyEx.SelectedElements.RemoveEdge(shortestEdge);
                            shortestPolygon.GetEdge(shortestPolyLocalIdx).selection = SelectionType.UnSelected;

                            Edge inverted = shortestEdge.Clone().Invert();
                            EditPolyEx.SelectedElements.RemoveEdge(inverted);
                            SelectExtended.SetSelectedToEdge(inverted, false);
                        }
                        else
                        {
                            // Otherwise the edge is added if absent. The reversed edge is added
                            // only when the mesh has a matching index pair, so both directions of
                            // a shared edge end up selected.
                            if (!EditPolyEx.SelectedElements.ContainsEdge(shortestEdge))
                            {
                                EditPolyEx.SelectedElements.AddEdge(shortestEdge);
                                shortestPolygon.GetEdge(shortestPolyLocalIdx).selection = SelectionType.Selected;
                            }

                            Edge inverted = shortestEdge.Clone().Invert();
                            IndexPair pair = EditPolyEx.Context.EditableMesh.FindEdgeIndexPair(inverted);
                            if (!EditPolyEx.SelectedElements.ContainsEdge(inverted) && pair != null)
                            {
                                EditPolyEx.SelectedElements.AddEdge(inverted);
                                pair.selection = SelectionType.Selected;
                            }
                        }
                    }
                }
            }

            // Polygon
            if (elementType_ == EElementType.Polygon)
            {
                // Two candidates are found: a hit at polygon centres and the nearest polygon in
                // the mesh. The centre hit wins only when it exists and is strictly closer.
                float minDistPC = 30000000000.0f;
                SimplePolygon polyDirectHitPC = EditorUtil.FindPolygonHitAtPolygonCenter(EditPolyEx.LocalRay, out minDistPC);
                float minDistElm = 30000000000.0f;
                SimplePolygon polyNearestElm = EditorUtil.FindPolygonInEdMesh(-1, EditPolyEx.Context.EditableMesh
                    , EditPolyEx.LocalRay, out minDistElm);
                SimplePolygon shortestPolygon = (minDistPC < minDistElm && polyDirectHitPC != null)
                    ? polyDirectHitPC : polyNearestElm;

                // With Control the current polygon list is toggled; without it, a new list holds
                // only the hit polygon. With no hit and no Control, SetPolygons receives null.
                List<SimplePolygon> polygons = EditorUtil.IsControlDown()
                    ? EditPolyEx.SelectedElements.GetPolygonList() : null;

                if (shortestPolygon != null)
                {
                    if (polygons == null)
                        polygons = new List<SimplePolygon>();
                    // A polygon already in the list is removed; a new one is added only when it is
                    // not mirrored.
                    if (polygons.Contains(shortestPolygon))
                        polygons.Remove(shortestPolygon);
                    else if (!MirrorHelper.IsMirrored(shortestPolygon))
                        polygons.Add(shortestPolygon);
                }
                EditPolyEx.SelectedElements.SetPolygons(polygons);
            }

            ResetVertexBoxes();
            UModelerEditor.SendMessage(UModelerMessage.SelectedElements);

        }

        /// <summary>
        /// A press with no drag leaves dragStatus_ at CouldStart, so the click selection is
        /// recorded for undo here. A drag already recorded in OnMouseDrag.
        /// </summary>
        public override void OnLMBUp()
        {
            if (!ShareFunction.CursorOnGUI)
                UModelerEditor.SetSelecteUI();
            if (dragStatus_ == EDragStatus.CouldStart)
                RecordSelection();

            // Rectangle selection runs only for a Started drag released with Shift held. A drag
            // without Shift keeps the selection made at the press.
            if (dragStatus_ == EDragStatus.Started && EditorUtil.IsShiftDown())
            {
                EditPolyEx.SelectedElements.RemoveDuplicatedEdges(false);
                
                selectionRectP1_ = GetMousePos();
                // If the rectangle is too small, it selects one polygon only.
                if (Mathf.Abs(selectionRectP0_.x - selectionRectP1_.x) >= 8.0f
                    && Mathf.Abs(selectionRectP0_.y - selectionRectP1_.y) >= 8.0f)
                {
                    // Works on copies, so the stored corners stay as dragged. Example: a drag from
                    // (100,100) to (150,104) is only 4 tall, so no rectangle selection happens and
                    // the press result stands.
                    Vector2 p0 = selectionRectP0_;
                    Vector2 p1 = selectionRectP1_;
                    EditorUtil.CorrectRectangle(ref p0, ref p1);

                    EditorUtil.ExpandRectangle(ref p0, ref p1, 2.0f);

                    //Vertex
                    if (elementType_ == EElementType.Vertex)
                    {
                        VertexDict vertexDict = EditPolyEx.Context.VertexDict;
                        if (!EditorUtil.IsControlDown())
                        {
                            vertexDict.ResetSelected();
                        }

                        for (int i = 0; i < vertexDict.GetVertexCount(); ++i)
                        {
                            Vector3 pos = vertexDict.GetVertexPos(i);
                            // Each vertex is mapped from local to world space with
                            // LocalToWorldMatrix, then to screen space with the current camera,
                            // before the rectangle test; mirrored vertices are skipped.
                            if (!MirrorHelper.IsMirrored(pos)
                                && EditorUtil.IsPosInsideRect(
                                p0, p1, Util.ConvertWorldToScreen(EditPolyEx.CurrentCamera, EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(pos))))
                            {
                                EditPolyEx.SelectedElements.AddVertex(new Vertex(pos));
                                vertexDict.GetVertexInfo(i).selection = SelectionType.Selected;
                            }
                        }
                        ResetVertexBoxes();
                    }

                    // Edge
                    if (elementType_ == EElementType.Edge)
                    {
                        if (!EditorUtil.IsControlDown())
                        {
                            SelectExtended.UnselectAllEdges();
                        }

                        for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
                        {
                            SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
                            if (MirrorHelper.IsMirrored(polygon))
                                continue;
                            for (int j = 0; j < polygon.GetEdgeCount(); ++j)
                            {
                                Edge orgEdge = polygon.GetPureEdge(j);

                                Edge edge2D, edge3DClipped, edge3DIntersected;
                                // Edges that fail camera clipping are skipped. Otherwise the test
                                // uses the intersected part of the clipped edge, and the unclipped
                                // original edge is what gets selected.
                                if (EditorUtil.CalculateClippedEdgeByCamera(orgEdge, out edge2D, out edge3DClipped, out edge3DIntersected)
                                    && EditorUtil.IsEdgeInsideRect(p0, p1, new Edge2D(edge3DIntersected.p0, edge3DIntersected.p1)))
                                {
                                    EditPolyEx.SelectedElements.AddEdge(orgEdge);
                                    polygon.GetEdge(j).selection = SelectionType.Selected;
                                }
                            }
                        }
                    }

                    // Polygon
                    if (elementType_ == EElementType.Polygon)
                    {
                        List<SimplePolygon> polygons = EditorUtil.IsControlDown()
                            ? EditPolyEx.SelectedElements.GetPolygonList() : new List<SimplePolygon>();

                        using (new CanvasReconstructor(null))
                        {
                            // Both canvases 0 and 1 are scanned; the Contains check stops a
                            // polygon from being added twice.
                            for (int canvas = 0; canvas < 2; ++canvas)
                            {
                                EditPolyEx.Context.EditableMesh.Canvas = canvas;
                                for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i)
                                {
                                    SimplePolygon polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
                                    if (EditorUtil.IsPolygonInsideRect(polygon, p0, p1))
                                    {
                                        if (polygons == null)
                                            polygons = new List<SimplePolygon>();
                                        if (!polygons.Contains(polygon) && !MirrorHelper.IsMirrored(polygon))
                                            polygons.Add(polygon);
                                    }
                                }
                            }
                        }

                        EditPolyEx.SelectedElements.SetPolygons(polygons);
                        ResetVertexBoxes();
                    }
                }
                // The gizmo is refreshed only after a Shift-drag release, whether or not the
                // rectangle was big enough.
                UpdateGizmo();
            }

            dragStatus_ = EDragStatus.Finished;
            UModelerEditor.SendMessage(UModelerMessage.SelectedElements);
        }

        /// <summary>
        /// The current selection is backed up, the press-time snapshot is restored, the undo step
        /// is recorded, and the backup is put back. Recording before the swap would store the new
        /// selection, so undo would not return to the old one.
        /// </summary>
        void RecordSelection()
        {
            ElementSet backup = ElementSet.Create();
            backup.ReplaceWith(EditPolyEx.SelectedElements);
            EditPolyEx.SelectedElements.ReplaceWith(elementBeforeSelecting);

            UVElementSet uvBackup = ScriptableObject.CreateInstance<UVElementSet>();
            uvBackup.ReplaceWith(UVEditor.UVEditor.selectedElements);
            UVEditor.UVEditor.selectedElements.ReplaceWith(uvElementBeforeSelecting);

            EditorUndo.RecordScene(UndoFlag.RecordNow | UndoFlag.SelectionOnly);
            EditPolyEx.SelectedElements.ReplaceWith(backup);
            UVEditor.UVEditor.selectedElements.ReplaceWith(uvBackup);
        }

        #region FOR INTERFACES

        /// <summary>
        /// The hover test decides the element type of an edge or polygon tool: over an edge it
        /// works on edges, otherwise on polygons. A vertex tool stays on vertices.
        /// </summary>
        public override void OnMouseMove()
        {
            // The base hover handling runs only while nothing is selected.
            if (EditPolyEx.SelectedElements.Count == 0)
                base.OnMouseMove();
            UpdateCursor(ECursorUpdate.OnPolygon, 0);
            if (elementType_ == EElementType.Vertex)
                return;
            if (cursor_.IsOnEdge())
                elementType_ = EElementType.Edge;
            else
                elementType_ = EElementType.Polygon;
        }

        /// <summary>
        /// Only the first drag event records undo and moves to Started; later events just track P1.
        /// </summary>
        public override void OnMouseDrag()
        {
            if (dragStatus_ == EDragStatus.CouldStart)
            {
                RecordSelection();
                dragStatus_ = EDragStatus.Started;
            }

            selectionRectP1_ = GetMousePos();
        }

        Vector2 GetMousePos()
        {
            Vector2 mousePosition = EditorUtil.GetMousePos();
            // Flips y against the camera's pixel height; e.g. a height of 600 and a mouse y of 100
            // give 500.
            mousePosition.y = EditPolyEx.CurrentCamera.pixelHeight - mousePosition.y;
            return mousePosition;
        }

        /// <summary>
        /// Static, so all SelectTool instances share one counter; as a uint it wraps around rather
        /// than going negative.
        /// </summary>
        static uint updateVertexCounter_ = 0;

        public override void Update()
        {
            // Because selected vertexes can be changed by deleting, collapsing, etc.,
            // they are updated at intervals
            if (updateVertexCounter_++ % 90 == 0)
                ResetVertexBoxes();
        }

        public override void ResetVertexBoxes()
        {
            EditPolyEx.SelectedElements.UpdateVertexBoxes(elementType_);
        }
        #endregion

        public override void Display()
        {
            CursorTool.DisplayCursor();

            DrawingUtil.SetColor(GeneralSettings.instance.selectionColor);
            EditPolyEx.SelectedElements.Display();
        }

        public override void DisplayGL()
        {
            EditPolyEx.Context.DrawModelEdgesGL(GeneralSettings.instance.edgeColor, GeneralSettings.instance.mirroredPartColor);
        }

        /// <summary>
        /// Dot size follows camera distance through GetAdaptedVertexSize and is scaled by
        /// sizeScale, which defaults to 0.75.
        /// </summary>
        void DrawPolygonCenter(SimplePolygon polygon, Vector3 localCameraPos, float sizeScale = 0.75f)
        {
            Vector3 center = polygon.GetCenter();
            DrawingUtil.DrawDotCap(
                center,
                Quaternion.identity,
                DrawingUtil.GetAdaptedVertexSize(localCameraPos, center) * sizeScale);
        }

        /// <summary>
        /// Draws a dot for each vertex whose flag is not UnSelected and which is not mirrored.
        /// </summary>
        void DrawVertices()
        {
            Vector3 localCameraPos = EditorUtil.GetLocalCameraPos();
            
            VertexDict vertexDict = EditPolyEx.Context.VertexDict;
            for (int i = 0; i < vertexDict.GetVertexCount(); ++i)
            {
                VertexInfo varVertex = vertexDict.GetVertexInfo(i);
                if (varVertex.selection == SelectionType.UnSelected)
                    continue;
                if (MirrorHelper.IsMirrored(varVertex.pos))
                    continue;
                DrawingUtil.DrawDotCap(
                    varVertex.pos,
                    Quaternion.identity,
                    DrawingUtil.GetAdaptedVertexSize(localCameraPos, varVertex.pos));
            }
        }

        /// <summary>
        /// Hit tolerance grows with distance: 0.006 times the camera distance to the 2D edge's
        /// centre, with that distance floored at 1. So an edge 50 units away gets 0.3, and any edge
        /// closer than 1 unit gets 0.006. t is 0 when clipping fails.
        /// </summary>
        protected bool ClippedEdgeHitTest(Edge edge, Vector3 localCameraPos, Vector3 rayOrigin, Vector3 rayDir, out float t)
        {
            Edge e2D, eClipped, eIntersected;
            if (!EditorUtil.CalculateClippedEdgeByCamera(edge, out e2D, out eClipped, out eIntersected))
            {
                t = 0.0f;
                return false;
            }

            float distTermTH = Mathf.Max(1.0f, Vector3.Distance(localCameraPos, e2D.GetCenter()));
            return e2D.RayHit(rayOrigin, rayDir, out t, distTermTH * 0.006f);
        }
    }

    /// <summary>
    /// Settings panel holding only a serialized fold-out flag. OnSceneKeyDown always returns false,
    /// so it never consumes scene keys, and OnGUI draws nothing.
    /// </summary>
    [System.Serializable]
    [GUIAttribute(priority = 1)]
    public class SettingsGUI : ScriptableObject, IGUI
    {
        [SerializeField]
        private bool foldingout_ = true;

        #region FOR INTERFACES
        public bool OnSceneKeyDown(KeyCode keycode)
        {
            return false;
        }

        public void OnGUI()
        {
        }
        #endregion
    }
}
