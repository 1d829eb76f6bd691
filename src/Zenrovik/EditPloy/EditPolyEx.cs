using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The modeller's driver: the context of the active model, the selection, the current tool,
    /// and every frame the mouse and keyboard handed to that tool (or to the gizmo it made).
    /// </summary>
    public static class EditPolyEx
    {
        static EditPolyContext context_;
        static ElementSet selectedElements_;
        static Camera currentCamera_;
        static BaseTool currentTool_;
        static BaseTool prevSelectionTool_;
        static bool mouseCaptured_;
        static bool draggingGizmo_;
        static List<EditablePoly> selectedObjects_ = new List<EditablePoly>();

        /// <summary>
        /// Run once after the current frame's input was handled, then cleared.
        /// </summary>
        public static Action taskAfterUpdate;

        /// <summary>
        /// The context of the active model (null when there is none).
        /// </summary>
        public static EditPolyContext Context
        {
            get
            {
                EditablePoly active = EditablePoly.ActiveObj;
                if (active == null)
                {
                    context_ = null;
                    return null;
                }
                if (context_ == null || context_.editablePoly != active)
                    context_ = new EditPolyContext(active);
                return context_;
            }
        }

        public static ElementSet SelectedElements
        {
            get
            {
                if (selectedElements_ == null)
                    selectedElements_ = ElementSet.Create();
                return selectedElements_;
            }
        }

        /// <summary>
        /// The camera the modeller works with (the main camera unless set).
        /// </summary>
        public static Camera CurrentCamera
        {
            get { return currentCamera_ != null ? currentCamera_ : Camera.main; }
            set { currentCamera_ = value; }
        }

        /// <summary>
        /// The picking ray under the mouse in the active model's space.
        /// </summary>
        public static Ray LocalRay
        {
            get
            {
                EditPolyContext context = Context;
                if (context == null)
                    return EditorUtil.WorldRay();
                return context.LocalRay;
            }
        }

        public static BaseTool CurrentTool
        {
            get { return currentTool_; }
        }

        /// <summary>
        /// The last selection tool used (vertex, edge, polygon or object tool).
        /// </summary>
        public static BaseTool prevSelectionTool
        {
            get { return prevSelectionTool_; }
        }

        /// <summary>
        /// The models picked with the object tool besides the active one.
        /// </summary>
        public static List<EditablePoly> SelectedObjects
        {
            get
            {
                selectedObjects_.RemoveAll(o => o == null);
                return selectedObjects_;
            }
        }

        public static bool MultipleObjSelection
        {
            get { return SelectedObjects.Count > 1; }
        }

        /// <summary>
        /// False while the left button, pressed for a tool that draws or edits, is held: the
        /// camera must not turn with that drag.
        /// </summary>
        public static bool CanRot
        {
            get { return !(mouseCaptured_ || draggingGizmo_) || !UModelerEditor.IsRunning; }
        }

        public static bool IsSelectionTool(BaseTool tool)
        {
            return tool is ObjectTool || tool is VertexTool || tool is EdgeTool || tool is PolygonTool;
        }

        public static bool IsEditMode()
        {
            return currentTool_ != null && currentTool_.GetToolMode() == ToolMode.EditMode;
        }

        /// <summary>
        /// Ends the current tool and starts the given one. An immediate tool gets an undo step
        /// recorded first (unless it asks not to); it does its job in Start and switches on by
        /// itself.
        /// </summary>
        public static void SwitchTool(BaseTool tool, ESwitchOptions options = ESwitchOptions.None)
        {
            if (tool == null)
                return;
            BaseTool old = currentTool_;
            if (old != null)
            {
                if (IsSelectionTool(old))
                    prevSelectionTool_ = old;
                currentTool_ = null;
                old.End();
            }
            mouseCaptured_ = false;
            draggingGizmo_ = false;
            currentTool_ = tool;
            UModelerSettings.CurrentToolID = ToolFactory.FindToolIdentifier(tool);
            if (Context != null && tool.GetToolMode() == ToolMode.ImmediateMode)
                EditorUndo.RecordScene(UndoFlag.UModeler, null, "UModeler : " + tool.GetType().Name);
            if (Context != null)
                tool.Start();
        }

        /// <summary>
        /// Back to the last selection tool (polygon selection at first).
        /// </summary>
        public static void SwitchToolToDefault()
        {
            BaseTool tool = prevSelectionTool_ != null ? prevSelectionTool_ : ToolFactory.FindTool(typeof(PolygonTool));
            SwitchTool(tool, ESwitchOptions.None);
        }

        /// <summary>
        /// Ends the current tool and leaves no tool current.
        /// </summary>
        public static void EndTool()
        {
            BaseTool old = currentTool_;
            currentTool_ = null;
            mouseCaptured_ = false;
            draggingGizmo_ = false;
            if (old != null)
            {
                if (IsSelectionTool(old))
                    prevSelectionTool_ = old;
                old.End();
            }
            GizmoHandler.Destroy();
        }

        /// <summary>
        /// Typed values (comma separated) go to the current tool.
        /// </summary>
        public static void OnPropertiesChanged(string str)
        {
            if (currentTool_ != null)
                currentTool_.SetPropertie(str);
        }

        #region input

        // While the UV editor window is open it covers the view and takes the mouse.

        public static void OnLMBDown()
        {
            if (currentTool_ == null || Context == null || UVEditor.UVEditorWindow.IsOpen)
                return;
            UModelerEditor.RememberSurfaceUnderMouse();
            if (GizmoHandler.gizmo != null && !ShareFunction.CursorOnGUI && GizmoHandler.OnLMBDown(LocalRay))
            {
                draggingGizmo_ = true;
                return;
            }
            mouseCaptured_ = !IsSelectionTool(currentTool_) && !ShareFunction.CursorOnGUI;
            currentTool_.OnLMBDown();
        }

        public static void OnLMBUp()
        {
            if (UVEditor.UVEditorWindow.IsOpen)
                return;
            if (draggingGizmo_)
            {
                draggingGizmo_ = false;
                GizmoHandler.OnLMBUp();
                return;
            }
            mouseCaptured_ = false;
            if (currentTool_ != null && Context != null)
                currentTool_.OnLMBUp();
        }

        public static void OnMouseMove()
        {
            if (currentTool_ == null || Context == null || UVEditor.UVEditorWindow.IsOpen)
                return;
            if (!draggingGizmo_)
                GizmoHandler.OnMouseMove(LocalRay);
            currentTool_.OnMouseMove();
        }

        public static void OnMouseDrag()
        {
            if (Context == null || UVEditor.UVEditorWindow.IsOpen)
                return;
            if (draggingGizmo_)
            {
                GizmoHandler.OnMouseDrag(LocalRay);
                return;
            }
            if (currentTool_ != null)
                currentTool_.OnMouseDrag();
        }

        static readonly KeyCode[] allKeys_ = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        /// <summary>
        /// Keys pressed this frame: Control+Z / Control+Y undo and redo, Enter sends the typed
        /// values, W / E / R pick the gizmo, anything else goes to the tool and then to the tool
        /// shortcuts.
        /// </summary>
        public static void ProcessKeys()
        {
            if (Context == null)
                return;
            bool control = EditorUtil.IsControlDown() || EditorUtil.IsCmdDown();
            if (Input.anyKeyDown)
            {
                for (int i = 0; i < allKeys_.Length; i++)
                {
                    KeyCode key = allKeys_[i];
                    if (key == KeyCode.None || key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
                        continue;
                    if (!Input.GetKeyDown(key))
                        continue;
                    if (control && key == KeyCode.Z)
                    {
                        EditorUndo.PerformUndo();
                        continue;
                    }
                    if (control && key == KeyCode.Y)
                    {
                        EditorUndo.PerformRedo();
                        continue;
                    }
                    if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
                    {
                        UInput.OnEnter();
                        continue;
                    }
                    // W, E and R pick the translation, rotation or scale gizmo of a transform tool.
                    if (!control && !EditorUtil.IsAltDown() && currentTool_ is TransformTool && (key == KeyCode.W || key == KeyCode.E || key == KeyCode.R))
                    {
                        UModelerSettings.gizmoType = key == KeyCode.W ? EGizmoType.Translation : key == KeyCode.E ? EGizmoType.Rotate : EGizmoType.Scale;
                        currentTool_.UpdateGizmo();
                        continue;
                    }
                    bool handled = currentTool_ != null && currentTool_.OnKeyDown(key);
                    if (!handled)
                        Shortcuts.ProcessShortcut(key);
                }
            }
            if (currentTool_ != null)
            {
                for (int i = 0; i < allKeys_.Length; i++)
                {
                    KeyCode key = allKeys_[i];
                    if (key != KeyCode.None && !(key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) && Input.GetKeyUp(key))
                        currentTool_.OnKeyUp(key);
                }
                float wheel = Input.GetAxis("Mouse ScrollWheel");
                if (Mathf.Abs(wheel) > 1e-6f)
                    currentTool_.OnMouseScrollWheel(wheel);
            }
        }

        /// <summary>
        /// One frame of the modeller: keys, the tool's Update, pending undo and after-update work.
        /// </summary>
        public static void Update()
        {
            if (Context == null)
                return;
            ProcessKeys();
            if (currentTool_ != null)
                currentTool_.Update();
            EditorUndo.ProcessReserved();
            Action task = taskAfterUpdate;
            taskAfterUpdate = null;
            if (task != null)
                task();
        }

        /// <summary>
        /// Drawing after the scene was rendered: model edges, selection, tool, gizmo and rulers.
        /// </summary>
        public static void Render()
        {
            EditPolyContext context = Context;
            if (context == null)
                return;
            context.DrawModelEdgesGL(GeneralSettings.instance.edgeColor, GeneralSettings.instance.mirroredPartColor);
            SelectedElements.Display();
            if (currentTool_ != null)
            {
                currentTool_.DisplayGL();
                currentTool_.Display();
            }
            GizmoHandler.Display();
            Ruler.DisplayAll();
        }

        #endregion

        #region saving

        /// <summary>
        /// The active model as JSON-ready data: its polygons (model canvas) with positions,
        /// texture coordinates, colours, edges, material and flags. Plain lists and dictionaries,
        /// since LitJson cannot write a JsonData nested in the order's dictionaries.
        /// </summary>
        public static object SaveData()
        {
            var list = new List<object>();
            EditablePoly poly = EditablePoly.ActiveObj;
            if (poly == null)
                return list;
            List<SimplePolygon> polygons = poly.EditableMesh.GetPolygons(0);
            for (int i = 0; i < polygons.Count; i++)
            {
                SimplePolygon p = polygons[i];
                if (MirrorHelper.IsMirrored(p) || p.IsEmpty())
                    continue;
                var item = new Dictionary<string, object>();
                List<double> v = new List<double>(), uv = new List<double>(), c = new List<double>();
                List<int> e = new List<int>();
                for (int k = 0; k < p.GetVertexCount(); k++)
                {
                    Vertex vertex = p.GetVertex(k);
                    v.Add((double)vertex.pos.x); v.Add((double)vertex.pos.y); v.Add((double)vertex.pos.z);
                    uv.Add((double)vertex.uv.x); uv.Add((double)vertex.uv.y);
                    c.Add((double)vertex.color.r); c.Add((double)vertex.color.g); c.Add((double)vertex.color.b); c.Add((double)vertex.color.a);
                }
                for (int k = 0; k < p.GetEdgeCount(); k++)
                {
                    e.Add(p.GetEdge(k).I0);
                    e.Add(p.GetEdge(k).I1);
                }
                item["v"] = v;
                item["uv"] = uv;
                item["c"] = c;
                item["e"] = e;
                item["m"] = p.MatID;
                item["f"] = (int)p.Flags;
                if (p.Plane != null)
                {
                    item["p"] = new List<double> { p.Plane.Normal.x, p.Plane.Normal.y, p.Plane.Normal.z, p.Plane.Distance };
                }
                list.Add(item);
            }
            return list;
        }

        static float F(JsonData d)
        {
            return float.Parse(d.ToString(), CultureInfo.InvariantCulture);
        }

        static int I(JsonData d)
        {
            return int.Parse(d.ToString(), CultureInfo.InvariantCulture);
        }

        static bool Has(JsonData d, string key)
        {
            return d.IsObject && d.Keys.Contains(key);
        }

        /// <summary>
        /// Rebuilds the active model (made if there is none) from data written by SaveData. The
        /// caller compiles the model afterwards.
        /// </summary>
        public static void Regain(JsonData data)
        {
            EditablePoly poly = EditablePoly.FindOrCreate();
            EditableMesh mesh = poly.EditableMesh;
            mesh.Clear(0);
            mesh.Clear(1);
            mesh.Canvas = 0;
            SelectedElements.Clear();
            if (data == null || !data.IsArray)
                return;
            for (int i = 0; i < data.Count; i++)
            {
                JsonData item = data[i];
                JsonData v = item["v"];
                List<Vertex> vertices = new List<Vertex>();
                for (int k = 0; k + 2 < v.Count; k += 3)
                    vertices.Add(new Vertex(new Vector3(F(v[k]), F(v[k + 1]), F(v[k + 2]))));
                if (Has(item, "uv"))
                {
                    JsonData uv = item["uv"];
                    for (int k = 0; k < vertices.Count && 2 * k + 1 < uv.Count; k++)
                        vertices[k].uv = new Vector2(F(uv[2 * k]), F(uv[2 * k + 1]));
                }
                if (Has(item, "c"))
                {
                    JsonData c = item["c"];
                    for (int k = 0; k < vertices.Count && 4 * k + 3 < c.Count; k++)
                        vertices[k].color = new Color(F(c[4 * k]), F(c[4 * k + 1]), F(c[4 * k + 2]), F(c[4 * k + 3]));
                }
                SimplePolygon polygon = new SimplePolygon();
                JsonData e = item["e"];
                for (int k = 0; k + 1 < e.Count; k += 2)
                {
                    int i0 = I(e[k]), i1 = I(e[k + 1]);
                    if (i0 < 0 || i1 < 0 || i0 >= vertices.Count || i1 >= vertices.Count)
                        continue;
                    polygon.AddEdge(new Edge(vertices[i0].pos, vertices[i1].pos, vertices[i0].uv, vertices[i1].uv));
                }
                for (int k = 0; k < polygon.GetVertexCount(); k++)
                {
                    Vertex target = polygon.GetVertex(k);
                    for (int m = 0; m < vertices.Count; m++)
                        if (Comparer.IsEquivalent(vertices[m].pos, target.pos))
                        {
                            target.color = vertices[m].color;
                            break;
                        }
                }
                if (Has(item, "p"))
                {
                    JsonData n = item["p"];
                    polygon.Plane = new PlaneEx(new Vector3(F(n[0]), F(n[1]), F(n[2])), F(n[3]));
                }
                else
                    polygon.Plane = polygon.GetComputedPlane();
                if (Has(item, "m"))
                    polygon.MatID = I(item["m"]);
                if (Has(item, "f"))
                    polygon.Flags = (EPolygonFlag)I(item["f"]);
                polygon.SortEdges();
                mesh.AddPurePolygon(polygon);
            }
            mesh.uvIslandManager.Refresh();
        }

        #endregion
    }
}
