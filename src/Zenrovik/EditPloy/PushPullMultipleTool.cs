/*
 * A selection tool that extrudes several selected polygons at once along a yellow helper line
 * through the centre of their combined bounds. Pressing the left button on that line records undo,
 * builds one PushPullContext per selected polygon through PushPullTool.BeginPushPull and anchors
 * heightHelper. Dragging turns the mouse ray into a distance and rebuilds every context on mesh
 * shelf 1. Editing the distance property after release re-runs the extrusion. Done then updates UV
 * islands, moves shelf 1 to shelf 0 and clears the contexts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Add, true, "", visible = true, displayName = "Multi PushPull", desc = "Multiple polygons are pushed or pulled along a helper line\n\n" + 
        "<b>Steps</b>\n" +
        "1. Go to Multi PushPull Tool.\n" +
        "2. If no selected polygons, select several polygons.Then you can see the Help Line in yellow.\n" +
        "3. Click LMB on any point on the Helper Line.\n" +
        "4. Drag the mouse along the line.\n" +
        "5. If necessary, adjust Distance property.\n\n" +
        "<b>Interface</b>\n" +
        "• <b>LMB Drag</b> - It should start on a helper line and the mouse should be dragged along the helper line.\n" +
        "• <b>ESC</b> - Exits this tool.", docwebsite = "https://tooldocs.example/pushpulltools.html#multi-pushpull-tool", priority = 1)]
    public class PushPullMultipleTool : SelectTool
    {
        /// <summary>
        /// Moves from ReadyForPushPull to PushPull on a press on the helper line, to Done on
        /// release, and to AssignProperties on property edits. Done() returns it to
        /// ReadyForPushPull.
        /// </summary>
        [SerializeField]
        EPushPullStage stage_ = EPushPullStage.ReadyForPushPull;

        [SerializeField]
        // Serialized for Undo Tool.
        List<PushPullContext> pushpullContexts_ = new List<PushPullContext>();

        /// <summary>
        /// Holds the pivot and plane set in StartPushPull; GetRulerEdges and Display show the
        /// distance marker only while its plane is non-null.
        /// </summary>
        HeightHelper heightHelper = new HeightHelper();

        public PushPullMultipleTool() : base(EElementType.Polygon)
        {
        }

        public void OnEnable()
        {
            SetProperties(typeof(PushPullMultipleToolProperties), typeof(PushPullMultipleToolPropertiesNoValidate));
        }

        public override void Start()
        {
            // The stage is ToolStarted only while base.Start runs and ends at ReadyForPushPull.
            stage_ = EPushPullStage.ToolStarted;
            base.Start();

            heightHelper.Init();
            pushpullContexts_.Clear();
            stage_ = EPushPullStage.ReadyForPushPull;

            EditPolyEx.SelectedElements.Compile();
        }

        public override void End()
        {
            // Commits any finished extrusion before the tool leaves.
            Done();
            stage_ = EPushPullStage.ReadyForPushPull;
            pushpullContexts_.Clear();

            base.End();
        }

        public override List<RulerEdge> GetRulerEdges()
        {
            if (heightHelper.plane != null)
            {
                List<RulerEdge> rulerEdges = new List<RulerEdge>();
                PushPullMultipleToolProperties properties = Properties<PushPullMultipleToolProperties>();
                // The ruler runs from the pivot along the plane normal by the current distance, so
                // a negative distance points the other way.
                rulerEdges.Add( new RulerEdge( heightHelper.pivot, heightHelper.pivot + heightHelper.plane.Normal * properties.distance, ColorSet.orange ));
                return rulerEdges;
            }
            return null;
        }

        public override void JobsAfterUndo()
        {
            base.JobsAfterUndo();
            heightHelper.Init();
        }

        public override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            // Property edits apply only after a drag has ended; in the ready or dragging stages
            // they are ignored. Missing property objects are created, continuous is copied in,
            // border checking is forced off, and the extrusion is redone at the typed distance.
            if (stage_ == EPushPullStage.Done || stage_ == EPushPullStage.AssignProperties)
            {
                stage_ = EPushPullStage.AssignProperties;

                for (int i = 0; i < pushpullContexts_.Count; i++)
                {
                    if (pushpullContexts_[i].properties == null)
                    {
                        pushpullContexts_[i].properties = ScriptableObject.CreateInstance<PushPullToolProperties>();
                    }
                    if (pushpullContexts_[i].properties1 == null)
                    {
                        pushpullContexts_[i].properties1 = ScriptableObject.CreateInstance<PushPullToolPropertiesNoValidate>();
                    }

                    PushPullMultipleToolPropertiesNoValidate properties1 = PropertiesNoValidate<PushPullMultipleToolPropertiesNoValidate>();
                    pushpullContexts_[i].properties1.continuous = properties1.continuous;
                    pushpullContexts_[i].properties1.borderCheck = false;
                }

                PushPullMultipleToolProperties properties = Properties<PushPullMultipleToolProperties>();
                PushPull(properties.distance);
            }
        }

        public override void OnLMBDown()
        {
            // Commits the previous extrusion before a new press can start another.
            Done();

            Vector3 hit_pos = Vector3.zero;
            if (HitHelperEdge(out hit_pos))
            {
                // Undo is recorded before any geometry changes, and the distance is reset so the
                // marker starts at the pivot.
                EditorUndo.RecordScene(UndoFlag.CompactScene);

                stage_ = EPushPullStage.PushPull;

                StartPushPull(hit_pos);

                PushPullMultipleToolProperties properties = Properties<PushPullMultipleToolProperties>();
                properties.distance = 0;
            }
            else
            {
                base.OnLMBDown();

                // A press off the helper line falls back to selection; if anything stays selected,
                // the tool resets for that new selection.
                if (EditPolyEx.SelectedElements.Count > 0)
                {
                    heightHelper.Init();
                    pushpullContexts_.Clear();
                    stage_ = EPushPullStage.ReadyForPushPull;
                }
            }
        }

        protected override void Cancel()
        {
            EditPolyEx.SelectedElements.Clear();
            EditPolyEx.SwitchToolToDefault();
        }

        protected override void Done()
        {
            // Property edits have changed the mesh since the undo record taken at the press, so
            // they get their own record here.
            if (stage_ == EPushPullStage.Done || stage_ == EPushPullStage.AssignProperties)
            {
                if (stage_ == EPushPullStage.AssignProperties)
                {
                    EditorUndo.RecordScene(UndoFlag.Scene);
                }

                for (int i = 0; i < pushpullContexts_.Count; i++)
                {
                    PushPullTool.UpdateUVIsland(pushpullContexts_[i]);
                }

                // PushPull builds the preview on shelf 1; moving it to shelf 0 and recompiling
                // makes it part of the main mesh.
                EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);
                EditPolyEx.Context.CompileAll();
                pushpullContexts_.Clear();

                heightHelper.Init();
                stage_ = EPushPullStage.ReadyForPushPull;
            }

            // Note : Do not call base.Done() because the param of the base tool is
            //        changed after the pushpull is done, so it should not be changed 
            //        once the pushpull is done in this tool.
        }

        public override void OnLMBUp()
        {
            // Release only ends a drag; otherwise selection handles it.
            if (stage_ == EPushPullStage.PushPull)
            {
                stage_ = EPushPullStage.Done;
            }
            else
            {
                base.OnLMBUp();
            }
        }

        List<SimplePolygon> GetSelectedPolygons()
        {
            return EditPolyEx.SelectedElements.GetPolygonList();
        }

        /// <summary>
        /// Visits every ordered pair of selected polygons, so an edge shared by two of them is
        /// gathered from both sides. With checkOnCoplane set, only pairs on the same plane count.
        /// Returns null when nothing is shared or there is no selection.
        /// </summary>
        List<Edge> FindSharedEdges(bool checkOnCoplane)
        {
            List<SimplePolygon> selected_polygons = EditPolyEx.SelectedElements.GetPolygonList();
            if (selected_polygons == null)
            {
                return null;
            }

            List<Edge> shared_edges = null;
            for (int i = 0; i < selected_polygons.Count; i++)
            {
                for (int j = 0; j < selected_polygons.Count; j++)
                {
                    if (i != j)
                    {
                        if (checkOnCoplane == false || selected_polygons[i].Plane.IsEquivalent(selected_polygons[j].Plane))
                        {
                            List<Edge> edges = selected_polygons[i].FindSharedEdges(selected_polygons[j]);
                            if (edges != null)
                            {
                                if (shared_edges == null)
                                {
                                    shared_edges = new List<Edge>();
                                }
                                shared_edges.AddRange(edges);
                            }
                        }
                    }
                }
            }
            return shared_edges;
        }

        public override void OnMouseDrag()
        {
            if (stage_ == EPushPullStage.PushPull)
            {
                Ray ray = EditPolyEx.LocalRay;
                // heightHelper, anchored in StartPushPull, turns the mouse ray into the distance
                // applied to every context.
                float distance = heightHelper.CalculateHeight(ray);

                PushPull(distance);

                ResetVertexBoxes();
            }
            else
            {
                base.OnMouseDrag();
            }
        }

        void StartPushPull(Vector3 starting_pos)
        {
            List<SimplePolygon> selected_polygons = GetSelectedPolygons();

            pushpullContexts_.Clear();
            PushPullMultipleToolPropertiesNoValidate properties = PropertiesNoValidate<PushPullMultipleToolPropertiesNoValidate>();
            // In Individual mode, polygons on different planes move along their own normals, so
            // only coplanar shared edges lose their side walls. In other modes all selected
            // polygons move together, so every shared edge does.
            List<Edge> shared_edges = FindSharedEdges(properties.pushpullType == PushPullType.Individual);
            for (int i = 0; i < selected_polygons.Count; i++)
            {
                PushPullToolProperties properties1 = ScriptableObject.CreateInstance<PushPullToolProperties>();
                PushPullToolPropertiesNoValidate properties2 = ScriptableObject.CreateInstance<PushPullToolPropertiesNoValidate>();
                properties2.borderCheck = false;
                properties2.continuous = properties.continuous;

                PushPullContext context = PushPullTool.BeginPushPull(selected_polygons[i], properties1, properties2);
                // In every mode except Individual, each helper's own normal is replaced by the
                // common direction.
                if (properties.pushpullType != PushPullType.Individual)
                {
                    context.helper.direction = GetDirection();
                }

                context.helper.SetExcludedEdges(shared_edges);

                pushpullContexts_.Add(context);
            }

            // The height is always measured along the common direction, even in Individual mode.
            heightHelper.Init(GetDirection(), starting_pos);
        }

        /// <summary>
        /// Shelf 1 is cleared on each call, so each drag step rebuilds from the originals instead
        /// of stacking. Every context gets the height, but geometry is built only where properties
        /// exist. The caps become the selection, so the helper line's pivot follows them.
        /// </summary>
        void PushPull(float distance)
        {
            PushPullMultipleToolProperties properties = Properties<PushPullMultipleToolProperties>();
            properties.distance = distance;
            EditPolyEx.Context.EditableMesh.Clear(1);

            List<SimplePolygon> cap_polygons = new List<SimplePolygon>();
            for (int i = 0; i < pushpullContexts_.Count; i++)
            {
                PushPullTool.SetHeight(pushpullContexts_[i], distance);
                if( pushpullContexts_[i].properties != null)
                {
                    PushPullTool.PushPull(pushpullContexts_[i], distance);
                }
                cap_polygons.Add(pushpullContexts_[i].helper.GetCapPolygon());
            }

            EditPolyEx.Context.CompileModel(1);
            EditPolyEx.SelectedElements.SetPolygons(cap_polygons);
        }
        public override void Display()
        {
            // While dragging, the selection display is hidden and only the helper line and markers
            // are drawn.
            if (stage_ != EPushPullStage.PushPull)
            {
                base.Display();
            }

            Edge helper_edge;
            if (GetHelperEdge(out helper_edge))
            {
                DrawingUtil.SetColor(Color.yellow);
                DrawingUtil.DrawLine(helper_edge.p0, helper_edge.p1);

                if (heightHelper.plane != null)
                {
                    PushPullMultipleToolProperties properties = Properties<PushPullMultipleToolProperties>();
                    // Disc size grows with camera distance at 0.005 per unit, so the discs keep a
                    // steady size on screen.
                    float disc_size = EditorUtil.GetDistanceFromCamera(helper_edge.GetCenter()) * 0.005f;
                    DrawingUtil.SetColor(Color.green);
                    DrawingUtil.DrawWireDisc(heightHelper.pivot, GetDirection(), disc_size);
                    DrawingUtil.DrawWireDisc(heightHelper.pivot + heightHelper.plane.Normal * properties.distance, GetDirection(), disc_size);
                }
            }
        }

        /// <summary>
        /// The line spans 1000 units each side of the selection's centre along the current
        /// direction, and is absent when there is no selection list.
        /// </summary>
        bool GetHelperEdge(out Edge helper_edge)
        {
            helper_edge = new Edge(Vector3.zero, Vector3.zero);
            Vector3 pivot_pos;
            if (!GetPivotPos(out pivot_pos))
            {
                return false;
            }
            Vector3 direction = GetDirection();
            helper_edge = new Edge(pivot_pos - direction * 1000, pivot_pos + direction * 1000);
            return true;
        }

        bool HitHelperEdge(out Vector3 hit_pos)
        {
            hit_pos = Vector3.zero;

            Edge helper_edge;
            if (!GetHelperEdge(out helper_edge))
            {
                return false;
            }

            Ray ray = EditPolyEx.LocalRay;
            float distance = 0;
            // Hit tolerance is 0.01 times the camera distance, so 50 units away the ray may pass
            // within 0.5. The hit is then snapped to the closest point on the line.
            if (!helper_edge.RayHit(ray.origin, ray.direction, out distance, 0.01f * EditorUtil.GetDistanceFromCamera(helper_edge.GetCenter())))
            {
                return false;
            }

            bool inside = false;
            helper_edge.FindClosestPos(ray.origin + ray.direction * distance, out hit_pos, out inside);
            return true;
        }

        /// <summary>
        /// Any type other than X, Y or Z, Individual included, uses the normalised sum of the
        /// selected normals. If the normals cancel, as (0,0,1) and (0,0,-1) do, it falls back to
        /// up.
        /// </summary>
        Vector3 GetDirection()
        {
            PushPullMultipleToolPropertiesNoValidate properties = PropertiesNoValidate<PushPullMultipleToolPropertiesNoValidate>();
            if (properties.pushpullType == PushPullType.X) return Vector3.right;
            else if (properties.pushpullType == PushPullType.Y) return Vector3.up;
            else if (properties.pushpullType == PushPullType.Z) return Vector3.forward;

            Vector3 normal = Vector3.zero;
            List<SimplePolygon> polygons = EditPolyEx.SelectedElements.GetPolygonList();
            for (int i = 0; polygons != null && i < polygons.Count; i++)
            {
                if (polygons[i] != null)
                {
                    normal += polygons[i].Plane.Normal;
                }
            }
            if (Comparer.IsEquivalent(normal, Vector3.zero))
            {
                normal = Vector3.up; // default
            }
            return normal.normalized;
        }

        /// <summary>
        /// The centre of one box enclosing every selected polygon's bounds; false only when the
        /// selection list is null.
        /// </summary>
        bool GetPivotPos(out Vector3 center_pos)
        {
            center_pos = Vector3.zero;

            List<SimplePolygon> selected_polygons = EditPolyEx.SelectedElements.GetPolygonList();
            if (selected_polygons == null)
            {
                return false;
            }

            AABB total_aabb = new AABB();
            total_aabb.Reset();
            for (int i = 0; i < selected_polygons.Count; i++)
            {
                total_aabb.Add(selected_polygons[i].Aabb.min);
                total_aabb.Add(selected_polygons[i].Aabb.max);
            }

            center_pos = total_aabb.GetCenter();
            return true;
        }
    }

    public class PushPullMultipleToolProperties : BaseToolProperties
    {
        /// <summary>
        /// Dragging writes this value as well, so typed edits and drags share it.
        /// </summary>
        [Tooltip("How long the selected polygons are extruded")]
        public float distance = 0;
    }

    public class PushPullMultipleToolPropertiesNoValidate : ScriptableObject
    {
        [Tooltip("• <b>Individual</b> : The selected polygons are extruded in each direction of the polygons.\n" +
            "• <b>Average Normal</b> : The selected polygons are extruded in the average direction of them.\n" +
            "• <b>X</b> : The selected polygons are extruded in X - axis direction.\n" +
            "• <b>Y</b> : The selected polygons are extruded in Y - axis direction.\n" +
            "• <b>Z</b> : The selected polygons are extruded in Z - axis direction.")]
        public PushPullType pushpullType = PushPullType.Individual;
        /// <summary>
        /// Copied into each context's properties when the drag starts and again on property edits.
        /// </summary>
        [Tooltip("If off, the boundary edges between the existing side polygons and the new side polygons will be left.")]
        public bool continuous = true;
    }
}
