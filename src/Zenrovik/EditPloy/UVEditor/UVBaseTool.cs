/*
 * Provides the UV editor's tool framework: the identifier types, the UVBaseTool hooks the editor
 * calls, and UVToolFactory, which finds marked tool classes by reflection and hands out one
 * instance of each. TransformTool and its Edge, Polygon and Island subclasses pick elements under
 * the cursor, keep UVEditor.selectedElements and drive a gizmo whose callbacks snapshot, move and
 * recompile the UVs. CancelTool acts once on Start and switches back. The other classes are
 * drawing helpers and panel data: gizmo handles, the cross cursor, material pictures and the
 * sorted lists shown in the panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    public enum EUVToolGroup
    {
        /// <summary>
        /// ToolbarPanel sorts by this group first and then by priority.
        /// </summary>
        Transform,
        Unwrap,
        Tweak
    }

    /// <summary>
    /// Edit tools stay current; Immediate tools do their job on Start and return to the previous
    /// tool.
    /// </summary>
    public enum AppMode
    {
        Edit,
        Immediate
    }

    public enum UVElementType
    {
        None,
        UV,
        Edge,
        Polygon,
        Island
    }

    /// <summary>
    /// UV gizmo kinds. Translate is another name for Translation.
    /// </summary>
    public enum EUVGizmoType
    {
        Translation = 0,
        /// <summary>
        /// Translate shares value 0 with Translation, so Rotate, Scale and Rect take 1, 2 and 3.
        /// The value alone does not fix which of the two names ToString gives for 0.
        /// </summary>
        Translate = 0,
        Rotate,
        Scale,
        Rect
    }

    public enum EAlignType
    {
        Left,
        Right,
        Top,
        Bottom,
        HoriCenter,
        VertCenter
    }

    /// <summary>
    /// Group and priority of a UV tool.
    /// </summary>
    [Serializable]
    public struct UVToolIdentifier : IEquatable<UVToolIdentifier>
    {
        public EUVToolGroup group;
        public int priority;

        /// <summary>
        /// Group -1 lies outside the declared groups, so no tool in a declared group has this
        /// identifier.
        /// </summary>
        public static readonly UVToolIdentifier invalidID = new UVToolIdentifier((EUVToolGroup)(-1), -1);

        public UVToolIdentifier(EUVToolGroup _group, int _priority)
        {
            group = _group;
            priority = _priority;
        }

        public bool Equals(UVToolIdentifier other)
        {
            return group == other.group && priority == other.priority;
        }

        public override bool Equals(object obj)
        {
            return obj is UVToolIdentifier && Equals((UVToolIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // The group is multiplied before the XOR with priority. For example, Unwrap (1) with
            // priority 2 gives 397 ^ 2 = 399, and invalidID gives -397 ^ -1 = 396.
            return ((int)group * 397) ^ priority;
        }

        public static bool operator ==(UVToolIdentifier a, UVToolIdentifier b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(UVToolIdentifier a, UVToolIdentifier b)
        {
            return !a.Equals(b);
        }
    }

    /// <summary>
    /// The current UV tool, kept with the UV editor settings.
    /// </summary>
    [Serializable]
    public class UVToolID
    {
        /// <summary>
        /// Private but serialized by Unity, so the chosen tool persists with the settings. It
        /// starts as invalidID, meaning no tool until one is set.
        /// </summary>
        [SerializeField]
        UVToolIdentifier currentToolID_ = UVToolIdentifier.invalidID;

        public UVToolID()
        {
        }

        public UVToolIdentifier currentToolID
        {
            get { return currentToolID_; }
            set { currentToolID_ = value; }
        }
    }

    /// <summary>
    /// Base of the UV editor tools. Positions given to the mouse hooks are in UV space.
    /// </summary>
    public abstract class UVBaseTool : ScriptableObject
    {
        /// <summary>
        /// The base start only clears any gizmo left by the previous tool, through UpdateGizmo.
        /// </summary>
        public virtual void Start()
        {
            UpdateGizmo();
        }

        public virtual void End()
        {
            UVGizmoHandler.Destroy();
        }

        public virtual void Display()
        {
        }

        /// <summary>
        /// After an undo the gizmo is rebuilt from the restored state.
        /// </summary>
        public virtual void JobsAfterUndo()
        {
            UpdateGizmo();
        }

        public virtual void UpdateGizmo()
        {
            UVGizmoHandler.Destroy();
        }

        /// <summary>
        /// The base handles no key or wheel input and answers false.
        /// </summary>
        public virtual bool OnKeyDown(KeyCode keycode)
        {
            return false;
        }

        public virtual bool OnMouseScrollWheel(float delta)
        {
            return false;
        }

        public virtual void OnWheelDrag()
        {
        }

        public virtual void OnLMBDown(Vector2 uv)
        {
        }

        public virtual void OnLMBUp(Vector2 uv)
        {
        }

        public virtual void OnMouseDrag(Vector2 uv)
        {
        }

        public virtual void OnMouseMove(Vector2 uv)
        {
        }

        /// <summary>
        /// Returns Edit unless overridden; CancelTool answers Immediate.
        /// </summary>
        public virtual AppMode GetToolMode()
        {
            return AppMode.Edit;
        }
    }

    /// <summary>
    /// The registry of UV tools: every non-abstract UVBaseTool class marked with [UVTool].
    /// </summary>
    public static class UVToolFactory
    {
        static Dictionary<UVToolIdentifier, UVToolAttribute> byIdentifier_;
        static Dictionary<Type, UVToolAttribute> byType_;

        static void Build()
        {
            // Runs once; a non-null byIdentifier_ marks the registry as built.
            if (byIdentifier_ != null)
                return;
            byIdentifier_ = new Dictionary<UVToolIdentifier, UVToolAttribute>();
            byType_ = new Dictionary<Type, UVToolAttribute>();
            List<Type> types = new List<Type>();
            foreach (Type type in typeof(UVBaseTool).Assembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(UVBaseTool)))
                    types.Add(type);
            }
            // Sorting by full name resolves identifier clashes the same way each time: the later
            // class has its priority raised until it is free.
            types.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
            for (int i = 0; i < types.Count; i++)
            {
                // The attribute is read with inherit set to false, so IslandTool needs its own
                // [UVTool] even though PolygonTool has one.
                UVToolAttribute attribute = (UVToolAttribute)Attribute.GetCustomAttribute(types[i], typeof(UVToolAttribute), false);
                if (attribute == null)
                    continue;
                attribute.type = types[i];
                attribute.name = types[i].Name;
                while (byIdentifier_.ContainsKey(attribute.Identifier))
                    attribute.priority++;
                byIdentifier_.Add(attribute.Identifier, attribute);
                byType_.Add(types[i], attribute);
            }
        }

        public static UVBaseTool FindTool(UVToolIdentifier identifier)
        {
            Build();
            UVToolAttribute attribute;
            return byIdentifier_.TryGetValue(identifier, out attribute) ? attribute.instance : null;
        }

        public static UVToolIdentifier FindToolIdentifier(Type type)
        {
            Build();
            UVToolAttribute attribute;
            // A null or unregistered type gives invalidID.
            return type != null && byType_.TryGetValue(type, out attribute) ? attribute.Identifier : UVToolIdentifier.invalidID;
        }

        public static List<UVToolAttribute> GetTools()
        {
            Build();
            // Returns a fresh list in dictionary order, which is not sorted; ToolbarPanel sorts
            // its copy.
            return new List<UVToolAttribute>(byIdentifier_.Values);
        }
    }

    /// <summary>
    /// Selects UV elements of one kind (points, edges, polygons or islands) by clicking in UV
    /// space (CTRL adds or removes), and moves, turns or scales them with the UV gizmo.
    /// </summary>
    public class TransformTool : UVBaseTool
    {
        /// <summary>
        /// The kind of element Pick looks for, set by each subclass's constructor.
        /// </summary>
        protected UVElementType elementType_;
        /// <summary>
        /// Snapshot of the UVs taken when a gizmo drag starts; it is null between drags.
        /// </summary>
        UVDict uvDict_;
        /// <summary>
        /// Centre of the selection at drag start, kept as a fixed pivot for rotation and scale.
        /// </summary>
        Vector2 pivot_;
        /// <summary>
        /// True only while a left-button press that hit the gizmo is held; it routes drag and
        /// release to the gizmo.
        /// </summary>
        bool draggingGizmo_;

        public TransformTool(UVElementType elementType)
        {
            elementType_ = elementType;
        }

        public override void UpdateGizmo()
        {
            // With nothing selected the gizmo is removed. Otherwise a gizmo of the configured type
            // is created at the selection centre and wired to StartTransform, Transform and
            // FinishTransform.
            if (UVEditor.selectedElements.GetElementCount() == 0)
            {
                UVGizmoHandler.Destroy();
                return;
            }
            UVGizmoHandler.Create(UVEditorSettings.gizmoType, UVEditor.selectedElements.ComputeCenterPos(),
                new GizmoTransformStarter(StartTransform), new GizmoTransformProcessor(Transform), new GizmoTransformTerminator(FinishTransform));
        }

        protected virtual void StartTransform()
        {
            // Undo is recorded before any UV changes, so a whole drag undoes as one step.
            EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler : UV Transform");
            uvDict_ = new UVDict();
            uvDict_.Init(false);
            pivot_ = UVEditor.selectedElements.ComputeCenterPos();
        }

        protected virtual void Transform(Vector3 move_offset, Quaternion rot_offset, Vector3 scale_offset)
        {
            // If a transform arrives without a start callback, the snapshot and pivot are taken
            // here.
            if (uvDict_ == null)
                StartTransform();
            // The gizmo passes the total offset since the drag began; the translation gizmo, for
            // example, sends pos minus startPos. Only model 0 is recompiled while dragging.
            uvDict_.Transform(pivot_, move_offset, rot_offset, scale_offset);
            UVEditor.selectedElements.Invalidate();
            EditPolyEx.Context.CompileModel(0);
        }

        protected virtual void FinishTransform()
        {
            // Dropping the snapshot makes the next drag take a fresh one. The full recompile and
            // the gizmo rebuild then follow the selection's new centre.
            uvDict_ = null;
            EditPolyEx.Context.CompileAll();
            UVEditor.selectedElements.Invalidate();
            UpdateGizmo();
        }

        /// <summary>
        /// The element of this tool's kind at uv (within a pick radius that follows the zoom),
        /// or null.
        /// </summary>
        public UVElementSet Pick(Vector2 uv)
        {
            UVElementSet picked = ScriptableObject.CreateInstance<UVElementSet>();
            UVIslandManager manager = UVEditor.uvIslandManager;
            // The radius grows with zoom: at cameraDistance 2 it is 0.03 UV units. best shrinks
            // with each closer hit, and the strict comparison keeps the first of equal distances.
            float radius = 0.015f * UVEditor.cameraDistance;
            float best = radius;
            for (int i = 0; i < manager.GetUVIslandCount(); i++)
            {
                UVIsland island = manager.GetUVIsland(i);
                for (int p = 0; p < island.GetPolygonCount(); p++)
                {
                    SimplePolygon polygon = island.GetPolygon(p);
                    // A matID of -1 shows all materials; otherwise polygons of other materials
                    // cannot be picked.
                    if (UVEditorSettings.matID != -1 && polygon.MatID != UVEditorSettings.matID)
                        continue;
                    if (elementType_ == UVElementType.UV)
                    {
                        for (int k = 0; k < polygon.GetVertexCount(); k++)
                        {
                            float d = Vector2.Distance(polygon.GetVertex(k).uv, uv);
                            if (d < best)
                            {
                                best = d;
                                picked.Clear();
                                picked.AddUV(polygon.GetVertex(k).Clone());
                            }
                        }
                    }
                    else if (elementType_ == UVElementType.Edge)
                    {
                        for (int e = 0; e < polygon.GetEdgeCount(); e++)
                        {
                            IndexPair pair = polygon.GetEdge(e);
                            Vertex v0 = polygon.GetVertex(pair.I0), v1 = polygon.GetVertex(pair.I1);
                            Vector2 dir = v1.uv - v0.uv;
                            // t is the projection of uv onto the edge, clamped to the segment, and
                            // a zero-length edge uses v0. Example: v0 (0,0), v1 (1,0) and uv
                            // (0.5,0.01) give t 0.5 and d 0.01; uv (1.2,0) gives t 1 and d 0.2.
                            float t = dir.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(uv - v0.uv, dir) / dir.sqrMagnitude);
                            float d = Vector2.Distance(v0.uv + dir * t, uv);
                            if (d < best)
                            {
                                best = d;
                                picked.Clear();
                                picked.AddEdge(new VertexEdge(v0, v1));
                            }
                        }
                    }
                    else if (InsideUV(polygon, uv))
                    {
                        // Polygon and island picking take the first polygon that contains uv,
                        // ignore the radius and return at once.
                        picked.Clear();
                        if (elementType_ == UVElementType.Island)
                            picked.AddIsland(island);
                        else
                            picked.AddPolygon(polygon, island);
                        return picked;
                    }
                }
            }
            // When nothing is within range, the result is an empty set, not null.
            return picked;
        }

        /// <summary>
        /// Builds one UV loop per closed loop of the polygon's segments and passes them to
        /// Region2D.Classify. A result of zero or more counts as a hit, and a polygon without
        /// closed loops never hits.
        /// </summary>
        static bool InsideUV(SimplePolygon polygon, Vector2 uv)
        {
            List<List<Vector2>> loops = new List<List<Vector2>>();
            List<Segment> closed = polygon.Segments.GetClosedLoops();
            for (int i = 0; i < closed.Count; i++)
            {
                List<Vector2> loop = new List<Vector2>();
                for (int k = 0; k < closed[i].vertices.Count; k++)
                    loop.Add(closed[i].vertices[k].uv);
                loops.Add(loop);
            }
            return loops.Count > 0 && Region2D.Classify(uv, loops) >= 0;
        }

        public override void OnLMBDown(Vector2 uv)
        {
            // A press that the gizmo accepts starts a gizmo drag and skips picking.
            if (UVGizmoHandler.gizmo != null && UVGizmoHandler.OnLMBDown())
            {
                draggingGizmo_ = true;
                return;
            }
            UVElementSet picked = Pick(uv);
            UVElementSet selection = UVEditor.selectedElements;
            // Without CTRL the selection is emptied first, so a click replaces it and the lookups
            // below find nothing to remove.
            if (!EditorUtil.IsControlDown())
                selection.Clear();
            for (int i = 0; i < picked.GetElementCount(); i++)
            {
                UVElement element = picked.GetElement(i);
                UVElement existing = null;
                if (element.type == UVElementType.UV)
                    existing = selection.FindUVElement(element.uvs[0].uv);
                else if (element.type == UVElementType.Edge)
                    existing = selection.FindEdgeElement(element.uvs[0].uv, element.uvs[1].uv);
                else if (element.type == UVElementType.Polygon)
                    existing = selection.FindPolygonElement(element.polygon);
                else if (element.type == UVElementType.Island)
                    existing = selection.FindIslandElement(element.uvisland);
                // An element that is already selected is removed, which toggles it off. Otherwise
                // the picked elements are added through a copy and the loop stops, so one click
                // adds at most one batch.
                if (existing != null)
                    selection.RemoveElement(existing);
                else
                {
                    UVElementSet one = ScriptableObject.CreateInstance<UVElementSet>();
                    one.AddRange(picked);
                    selection.AddRange(one);
                    break;
                }
            }
            // Rebuilding moves the gizmo to the new selection's centre, or removes it when the
            // selection is empty.
            UpdateGizmo();
        }

        public override void OnMouseDrag(Vector2 uv)
        {
            // Drag and release reach the gizmo only when the press began on it.
            if (draggingGizmo_)
                UVGizmoHandler.OnMouseDrag();
        }

        public override void OnLMBUp(Vector2 uv)
        {
            if (draggingGizmo_)
            {
                draggingGizmo_ = false;
                UVGizmoHandler.OnLMBUp();
            }
        }

        public override void OnMouseMove(Vector2 uv)
        {
            // Moves are forwarded to the gizmo whether or not a drag is active.
            UVGizmoHandler.OnMouseMove();
        }

        /// <summary>
        /// Draws the islands' edges, and the selected edges and polygons highlighted.
        /// </summary>
        public override void Display()
        {
            UVEditor.colorMaterial.SetPass(0);
            GL.Begin(GL.LINES);
            UVIslandManager manager = UVEditor.uvIslandManager;
            for (int i = 0; i < manager.GetUVIslandCount(); i++)
            {
                UVIsland island = manager.GetUVIsland(i);
                for (int p = 0; p < island.GetPolygonCount(); p++)
                {
                    SimplePolygon polygon = island.GetPolygon(p);
                    if (UVEditorSettings.matID != -1 && polygon.MatID != UVEditorSettings.matID)
                        continue;
                    for (int e = 0; e < polygon.GetEdgeCount(); e++)
                    {
                        IndexPair pair = polygon.GetEdge(e);
                        // Edge colour comes from the edge's selection flag: white when unselected,
                        // orange otherwise.
                        GL.Color(pair.selection == SelectionType.UnSelected ? Color.white : ColorSet.orange);
                        UVEditorUtil.DrawLine(polygon.GetVertex(pair.I0).uv, polygon.GetVertex(pair.I1).uv);
                    }
                }
            }
            GL.Color(ColorSet.orange);
            for (int i = 0; i < UVEditor.selectedElements.GetElementCount(); i++)
            {
                UVElement element = UVEditor.selectedElements.GetElement(i);
                // UV point elements get no outline.
                if (element.type == UVElementType.UV)
                    continue;
                for (int k = 0; k < element.uvs.Count; k++)
                {
                    // Edges are open chains and skip the closing segment, while polygons and
                    // islands wrap through the modulo. Example: two edge UVs draw only 0 to 1;
                    // four polygon UVs draw 0-1, 1-2, 2-3 and 3-0.
                    if (element.type == UVElementType.Edge && k == element.uvs.Count - 1)
                        break;
                    UVEditorUtil.DrawLine(element.uvs[k].uv, element.uvs[(k + 1) % element.uvs.Count].uv);
                }
            }
            GL.End();
        }
    }

    [UVTool(EUVToolGroup.Transform, "", displayName = "Edge", desc = "Selects and transforms UV edges.", priority = 1)]
    public class EdgeTool : TransformTool
    {
        public EdgeTool() : base(UVElementType.Edge)
        {
        }
    }

    [UVTool(EUVToolGroup.Transform, "", displayName = "Polygon", desc = "Selects and transforms UV polygons.", priority = 2)]
    public class PolygonTool : TransformTool
    {
        public PolygonTool() : base(UVElementType.Polygon)
        {
        }
    }

    [UVTool(EUVToolGroup.Transform, "", displayName = "Island", desc = "Selects and transforms UV islands.", priority = 3)]
    public class IslandTool : PolygonTool
    {
        public IslandTool()
        {
            // Base constructors run first, so PolygonTool sets Polygon and this line overrides it
            // with Island.
            elementType_ = UVElementType.Island;
        }
    }

    /// <summary>
    /// Takes the selected polygons out of UV unwrapping: they leave their islands and get planar
    /// texture coordinates again. Returns to the previous tool.
    /// </summary>
    [UVTool(EUVToolGroup.Tweak, "", displayName = "Cancel", desc = "Cancels the unwrapping of the selected polygons.", priority = 0)]
    public class CancelTool : UVBaseTool
    {
        public override void Start()
        {
            // Only polygon and island elements count; UV and edge selections are ignored. All
            // polygons are gathered before any is removed from its island.
            List<SimplePolygon> polygons = new List<SimplePolygon>();
            UVElementSet selection = UVEditor.selectedElements;
            for (int i = 0; i < selection.GetElementCount(); i++)
            {
                UVElement element = selection.GetElement(i);
                if (element.type == UVElementType.Polygon && element.polygon != null)
                    polygons.Add(element.polygon);
                else if (element.type == UVElementType.Island && element.uvisland != null)
                    for (int p = 0; p < element.uvisland.GetPolygonCount(); p++)
                        polygons.Add(element.uvisland.GetPolygon(p));
            }
            // Undo is recorded only when something will change; with nothing selected, the tool
            // only switches back.
            if (polygons.Count > 0)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler : Cancel Unwrap");
                for (int i = 0; i < polygons.Count; i++)
                {
                    // Each polygon leaves the island manager, loses its unwrapped flag and gets
                    // its coordinates reset, in that order.
                    UVEditor.uvIslandManager.RemovePolygon(polygons[i]);
                    polygons[i].EnableUnwrapped(false);
                    polygons[i].ResetUVs();
                }
                selection.Clear();
                EditPolyEx.Context.CompileAll();
            }
            // Runs in every case, so this tool never stays current.
            UVEditor.SwitchToPrevTool();
        }

        public override AppMode GetToolMode()
        {
            return AppMode.Immediate;
        }
    }

    /// <summary>
    /// Arrow handles (X, Y and the XY square) shared by the translation and scale gizmos.
    /// </summary>
    public abstract class UVArrowGizmo : UVGizmo
    {
        /// <summary>
        /// Corners of the XY handle square.
        /// </summary>
        protected Vector2[] xyRect
        {
            get
            {
                // A square with sides of a quarter of gizmoLength, running from the gizmo position
                // toward +U and +V; a length of 0.4 gives sides of 0.1. A new array is built on
                // each access.
                float s = gizmoLength * 0.25f;
                return new Vector2[]
                {
                    position_,
                    position_ + Vector2.right * s,
                    position_ + new Vector2(s, s),
                    position_ + Vector2.up * s
                };
            }
        }

        protected void DisplayArrowbody()
        {
            GL.Begin(GL.LINES);
            // The active axis draws in yellow; otherwise X is red and Y is green.
            GL.Color(axis == EGizmoAxis.X ? Color.yellow : Color.red);
            UVEditorUtil.DrawLine(position_, position_ + Vector2.right * gizmoLength);
            GL.Color(axis == EGizmoAxis.Y ? Color.yellow : Color.green);
            UVEditorUtil.DrawLine(position_, position_ + Vector2.up * gizmoLength);
            GL.End();
        }

        public override GizmoHitTestResult RayHit(Vector2 pos)
        {
            // Each axis hit band reaches 0.08 of gizmoLength to either side of its arrow.
            float width = gizmoLength * 0.08f;
            Vector2[] square = xyRect;
            // The square is tested first, so near the origin, where the axis bands overlap it, the
            // XY handle wins.
            if (MathUtil.PointInRectangle(pos, square[0], square[2]))
                return new GizmoHitTestResult() { axis = EGizmoAxis.XY, hitPos = pos };
            // The band reaches 1.1 times the length, past the tip, to cover the arrowhead. Example
            // with gizmoLength 1 at the origin: (1.05, 0.05) hits X, and (1.05, 0.09) misses.
            if (pos.x >= position_.x && pos.x <= position_.x + gizmoLength * 1.1f && Mathf.Abs(pos.y - position_.y) < width)
                return new GizmoHitTestResult() { axis = EGizmoAxis.X, hitPos = pos };
            if (pos.y >= position_.y && pos.y <= position_.y + gizmoLength * 1.1f && Mathf.Abs(pos.x - position_.x) < width)
                return new GizmoHitTestResult() { axis = EGizmoAxis.Y, hitPos = pos };
            // null means no handle lies under pos.
            return null;
        }
    }

    /// <summary>
    /// Moves the selection along X, Y or freely (the XY square).
    /// </summary>
    public class UVTranslationGizmo : UVArrowGizmo
    {
        public UVTranslationGizmo()
        {
        }

        public override void Display()
        {
            base.Display();
            DisplayArrowbody();
            GL.Begin(GL.TRIANGLES);
            GL.Color(axis == EGizmoAxis.X ? Color.yellow : Color.red);
            UVEditorUtil.DrawArrowHead(position_, position_ + Vector2.right * gizmoLength);
            GL.Color(axis == EGizmoAxis.Y ? Color.yellow : Color.green);
            UVEditorUtil.DrawArrowHead(position_, position_ + Vector2.up * gizmoLength);
            // The XY square is drawn at alpha 0.25, in a different colour when it is the active
            // axis.
            GL.Color(axis == EGizmoAxis.XY ? new Color(1.0f, 0.92f, 0.016f, 0.25f) : new Color(0.0f, 0.0f, 1.0f, 0.25f));
            UVEditorUtil.DrawRectangle(xyRect[0], xyRect[2]);
            GL.End();
        }

        public override bool Transform(Vector2 pos)
        {
            // Without an active axis nothing moves and false is returned.
            if (axis == EGizmoAxis.None)
                return false;
            // The offset is measured from the drag's start point and snapped, and a single-axis
            // drag zeroes the other component; a snapped delta of (0.2, 0.05) on X becomes (0.2,
            // 0).
            Vector2 delta = UVSnapSettings.Snap(pos - startPos);
            if (axis == EGizmoAxis.X)
                delta.y = 0;
            else if (axis == EGizmoAxis.Y)
                delta.x = 0;
            // The gizmo is placed relative to the centre it had at drag start, not its last
            // position.
            position_ = uvInitCenterPos + delta;
            if (Processor != null)
                Processor(new Vector3(delta.x, delta.y, 0), Quaternion.identity, Vector3.one);
            return true;
        }
    }

    public class UVCursorSettings : ScriptableObject
    {
        public bool useCrossCursor = false;
        public Vector2 pos = Vector2.zero;
    }

    /// <summary>
    /// The cross marking the UV cursor position (when enabled in the settings).
    /// </summary>
    public static class UVCrossCursor
    {
        public static void Display()
        {
            if (!UVEditorSettings.useCrossCursor)
                return;
            Vector2 pos = UVEditorSettings.UVCrossCursorPos;
            // Arm length scales with zoom at 0.03 of cameraDistance on each side, so the cross
            // spans 2s.
            float s = 0.03f * UVEditor.cameraDistance;
            UVEditor.colorMaterial.SetPass(0);
            GL.Begin(GL.LINES);
            GL.Color(Color.white);
            UVEditorUtil.DrawLine(pos - Vector2.right * s, pos + Vector2.right * s);
            UVEditorUtil.DrawLine(pos - Vector2.up * s, pos + Vector2.up * s);
            GL.End();
        }
    }

    /// <summary>
    /// A picture of a material for the UV editor's background: its main texture (tinted by the
    /// material colour) copied at the requested size, or the plain colour.
    /// </summary>
    public class MaterialSnapshot
    {
        /// <summary>
        /// Every texture that Shot made, kept so that Release can destroy them; a returned texture
        /// is destroyed by a later Release or Init.
        /// </summary>
        List<Texture2D> shots_ = new List<Texture2D>();

        public MaterialSnapshot()
        {
        }

        public void Init()
        {
            Release();
        }

        public void Release()
        {
            for (int i = 0; i < shots_.Count; i++)
                if (shots_[i] != null)
                    UnityEngine.Object.DestroyImmediate(shots_[i]);
            shots_.Clear();
        }

        public Texture2D Shot(Material material, int width, int height)
        {
            if (material == null)
                return null;
            // Sizes below 1 become 1.
            width = Mathf.Max(1, width);
            height = Mathf.Max(1, height);
            Texture2D shot = new Texture2D(width, height);
            Color tint = material.color;
            // A texture that is not a Texture2D is treated as none, which gives a plain tint.
            Texture2D source = UVEditorUtil.FindValidTexture(material) as Texture2D;
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Samples are taken at pixel centres, so a width of 4 reads u at 0.125, 0.375,
                    // 0.625 and 0.875. Without a source, white times the tint gives the material
                    // colour.
                    Color c = source != null ? source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height) : Color.white;
                    // Rows are stored in order of y, the row-by-row layout that SetPixels reads.
                    pixels[y * width + x] = c * tint;
                }
            shot.SetPixels(pixels);
            shot.Apply();
            // Each call makes a new texture; none is reused.
            shots_.Add(shot);
            return shot;
        }
    }

    /// <summary>
    /// The UV editor's menu bar: the material shown and the display switches.
    /// </summary>
    public static class MenuPanel
    {
        public static string[] materialNames = new string[0];

        public static void Init()
        {
            List<string> names = new List<string>();
            if (EditPolyEx.Context != null)
            {
                // Names follow the material indices. A null slot shows as "Material " plus its
                // index, such as "Material 2", and without a context the list is empty.
                List<Material> materials = EditPolyEx.Context.editablePoly.materials;
                for (int i = 0; i < materials.Count; i++)
                    names.Add(materials[i] != null ? materials[i].name : "Material " + i);
            }
            materialNames = names.ToArray();
        }
    }

    /// <summary>
    /// The UV editor's toolbar: the tool buttons by group and priority.
    /// </summary>
    public static class ToolbarPanel
    {
        public static List<UVToolAttribute> tools = new List<UVToolAttribute>();

        public static void Init()
        {
            tools = UVToolFactory.GetTools();
            // Tools are sorted by group first, then by priority. The factory makes identifiers
            // unique, so no two tools tie and the order is the same on every run.
            tools.Sort((a, b) => a.group != b.group ? a.group.CompareTo(b.group) : a.priority.CompareTo(b.priority));
        }
    }
}
