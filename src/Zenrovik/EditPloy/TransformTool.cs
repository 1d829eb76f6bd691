/*
 * Moves the selected vertices, edges or polygons, either by dragging directly on the last selected
 * element or through a gizmo that calls back into StartTransform, Transform and FinishTransform.
 * Each gesture first snapshots the selection in StartTransform. Every later Transform call
 * restores that snapshot and applies the whole offset since the start, so offsets are absolute
 * rather than cumulative. A TransformHelper is created on the first Transform of a gesture, which
 * records one undo step, and Done commits and clears it. stage_ runs None, Transform, Done, then
 * AssignProperties, so an edited distance property can re-apply the last move while the helper is
 * still open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class TransformTool : SelectTool
    {
        /// <summary>
        /// Passes the element type straight to the base selection tool.
        /// </summary>
        public TransformTool(EElementType element_type) : base(element_type) { }

        public void OnEnable()
        {
            // Registers the properties type that every Properties<TransformToolProperties>() call
            // in this class reads.
            SetProperties(typeof(TransformToolProperties));
        }

        /// <summary>
        /// Adds an orange ruler edge from the pivot to the live selection center. It is added only
        /// when GetPivotPos differs from initCenterPos_, which here happens when the 3D cursor is
        /// the pivot.
        /// </summary>
        public override List<RulerEdge> GetRulerEdges()
        {
            var edges = base.GetRulerEdges();

            var pivot = GetPivotPos();

            if (edges != null && !Comparer.IsEquivalent(pivot, initCenterPos_))
            {
                edges.Add(new RulerEdge(pivot, EditPolyEx.SelectedElements.CalculateCenterPos(), ColorSet.orange));
            }

            return edges;
        }

        public override void Start()
        {
            base.Start();
            
            // Captures the center that the pivot and the ruler compare against; an empty selection
            // gives zero.
            initCenterPos_ = EditPolyEx.SelectedElements.Count > 0 ? EditPolyEx.SelectedElements.CalculateCenterPos() : Vector3.zero;

            // A gizmo exists only while something is selected.
            if (EditPolyEx.SelectedElements.Count > 0)
                UpdateGizmo();
            else
                GizmoHandler.Destroy();

            stage_ = ETransformStage.None;
        }

        public override void End()
        {
            // Destroys the gizmo before Done commits any open TransformHelper, so leaving the tool
            // ends the gesture.
            GizmoHandler.Destroy();
            Done();

            base.End();
        }
        
        public override void OnPropertiesChanged()
        {
            if (!canTrans)
                return;

            // Editing a property after a finished gesture switches to AssignProperties. The stage
            // stays set, so further edits keep re-applying until Done resets it.
            if (stage_ == ETransformStage.Done)
                stage_ = ETransformStage.AssignProperties;

            var gizmo = GizmoHandler.gizmo;
            // Only the translation gizmo re-applies by distance. Example: transformDir_ (1,0,0)
            // and distance 2 give a translation of (2,0,0), so centerPos_ becomes initCenterPos_ +
            // (2,0,0). Transform(Matrix4x4) restores the snapshot first, so this doesn't stack on
            // the earlier move.
            if (stage_ == ETransformStage.AssignProperties && gizmo != null && gizmo.GetType() == EGizmoType.Translation)
            {
                var props = Properties<TransformToolProperties>();

                var deltaTM = Matrix4x4.TRS(transformDir_ * props.distance, Quaternion.identity, Vector3.one);
                centerPos_ = deltaTM.MultiplyPoint(initCenterPos_);
                Transform(deltaTM);
            }

            UpdateGizmo();
        }

        public override void OnLMBDown()
        {
            // Commits the previous gesture, which also ends any property re-application.
            Done();
            base.OnLMBDown();
            if (!canTrans)
                return;

            // Read after the base click handling, so it reflects the selection that this click
            // produced.
            selectedFirst_ = EditPolyEx.SelectedElements.Count > 0;
            firstDownPos_ = EditorUtil.GetMousePos();

            initCenterPos_ = centerPos_ = Vector3.zero;
            initSelectedElements_ = null;

            if (selectedFirst_)
            {
                // The last selected element decides the grab point that the drag plane passes
                // through.
                var last_index = EditPolyEx.SelectedElements.Count - 1;
                var last_element = EditPolyEx.SelectedElements.GetElement(last_index);
                var translationPos = Vector3.zero;
                bool isHit = false;

                // The snapshot is taken before the hit test, whether or not anything is hit.
                StartTransform();

                if(last_element.type == EElementType.Vertex)
                {
                    translationPos = last_element.Vertex.pos;
                    isHit = true;
                }
                else if(last_element.type == EElementType.Edge)
                {
                    var t = 0f;

                    // For an edge, the grab point is where the mouse ray meets the edge, as found
                    // by ClippedEdgeHitTest from the local camera position.
                    if (ClippedEdgeHitTest(last_element.Edge, EditorUtil.GetLocalCameraPos(), EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, out t))
                    {
                        translationPos = EditPolyEx.LocalRay.origin + EditPolyEx.LocalRay.direction * t;
                        isHit = true;
                    }
                }
                else if (last_element.type == EElementType.Polygon)
                {
                    var t = 0f;

                    if (last_element.Polygon.RayHit(EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, out t))
                    {
                        translationPos = EditPolyEx.LocalRay.origin + EditPolyEx.LocalRay.direction * t;
                        isHit = true;
                    }
                }

                // Without a hit, the press counts as a plain selection press, so later drags go to
                // the base tool instead of moving elements.
                if (isHit)
                    translationHelper_.Init(translationPos);
                else
                    selectedFirst_ = false;                
                
                UpdateGizmo();
            }
            else
                stage_ = ETransformStage.None;
        }

        public override void OnLMBUp()
        {
            base.OnLMBUp();
            if (!canTrans)
                return;

            // Only marks the gesture Done. The helper stays open, so the distance property can
            // still be edited.
            FinishTransform();

            if (EditPolyEx.SelectedElements.Count == 0)
                GizmoHandler.Destroy();
        }

        public override void OnMouseDrag()
        {
            // When no element was grabbed, the base drag changes the selection, and the center is
            // captured again so the ruler and pivot follow it.
            if(!selectedFirst_)
            {
                base.OnMouseDrag();
                UpdateGizmo();

                initCenterPos_ = EditPolyEx.SelectedElements.CalculateCenterPos();
                return;
            }

            if (!canTrans)
                return;

            dragStatus_ = EDragStatus.Transforming;

            // Movement is ignored until MathUtil.IsRectangleSizeOver reports that the
            // press-to-current rectangle exceeds 5, so a plain click doesn't nudge the elements.
            if (!MathUtil.IsRectangleSizeOver(firstDownPos_, EditorUtil.GetMousePos(), 5))
                return;

            // The offset of the ray's hit on the drag plane from the grab point, already snapped;
            // it is the full offset since the press.
            var diff = translationHelper_.CalculateDifference(EditPolyEx.LocalRay);

            Transform(diff, Quaternion.identity, Vector3.one);

            UpdateGizmo();
        }

        public override bool OnInspectorGUI(bool display = true)
        {
            if (!display)
                return true;

            if (GUILayout.Button(
                new GUIContent(
                    "Move to Cursor",
                    EditorUtil.MakeTooltip(
                        "Move to Cursor",
                        string.Empty,
                        "Moves the current selected elements to the 3D cursor position."
                    )
                )
            ))
            {
                StartTransform();
                // Moves the selection so its center lands on the 3D cursor. Example: center
                // (1,0,0) and cursor (3,2,0) give an offset of (2,2,0). The surrounding Start and
                // Finish calls make it one gesture with one undo step.
                Transform(CursorTool.cursorPos - EditPolyEx.SelectedElements.CalculateCenterPos(), Quaternion.identity, Vector3.one);
                FinishTransform();
            }

            return true;
        }

        #region implementation


        protected override void StartTransform()
        {
            // Commits any earlier gesture before snapshotting, since Transform(Matrix4x4) restores
            // from the newest snapshot.
            Done();

            // Every Transform call in this gesture restores this clone before applying its offset.
            initSelectedElements_ = EditPolyEx.SelectedElements.Clone();

            initCenterPos_ = centerPos_ = initSelectedElements_.CalculateCenterPos();            

            stage_ = ETransformStage.Transform;
        }

        protected override void FinishTransform()
        {
            stage_ = ETransformStage.Done;
        }

        protected override void Transform(Vector3 move_offset, Quaternion rot_offset, Vector3 scale_offset)
        {
            if (!canTrans)
                return;

            var props = Properties<TransformToolProperties>();

            var shiftDown = EditorUtil.IsShiftDown();

            // On the first Transform of a gesture, the scene is recorded for undo before anything
            // changes.
            if (tmHelper_ == null)
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene);

                // Holding Shift, or a pending copied flag on the selection, asks the helper to
                // copy the elements.
                tmHelper_ = new TransformHelper(
                    EditPolyEx.SelectedElements,
                    EditPolyEx.SelectedElements.copied || shiftDown,
                    props.insertVertex);

                // The copied flag is consumed by this one gesture.
                EditPolyEx.SelectedElements.copied = false;

            }

            // The matrix is built around the pivot using the snapshot's average normal, so the
            // frame doesn't drift as the elements move.
            var tm = EditorUtil.ConvertTRS2Matrix(GetPivotPos(), initSelectedElements_.CalculateAverageNormal(), move_offset, rot_offset, scale_offset);
            Transform(tm);
            
            centerPos_ = EditPolyEx.SelectedElements.CalculateCenterPos();

            // Keeps the distance property in step with the live move, so a later edit starts from
            // the current value.
            props.distance = Vector3.Distance(centerPos_, initCenterPos_);
            
            // A zero move keeps the previous direction instead of normalizing a zero vector.
            if (!Comparer.IsEquivalent(centerPos_, initCenterPos_))
                transformDir_ = (centerPos_ - initCenterPos_).normalized;
        }        

        protected virtual void Transform(Matrix4x4 tm)
        {
            // Does nothing outside a gesture, that is, before the first offset-based Transform or
            // after Done.
            if (tmHelper_ == null)
                return;

            var props = Properties<TransformToolProperties>();

            // Restores the snapshot, then applies the helper's deltaTM. That matrix can differ
            // from tm when snapping to polygons or vertices is on.
            EditPolyEx.SelectedElements.ReplaceWith(initSelectedElements_);
            Matrix4x4 deltaTM;

            tmHelper_.Transform(tm, props.snapToPolygon, props.snapToVertex, out deltaTM);
            EditPolyEx.SelectedElements.Transform(deltaTM);
            EditPolyEx.SelectedElements.UpdateVertexBoxes();
        }

        protected override void CreateGizmo(EGizmoType gizmoType)
        {
            base.CreateGizmo(gizmoType);

            if (EditPolyEx.SelectedElements.Count > 0)
            {
                var centerPos = EditPolyEx.SelectedElements.CalculateCenterPos();
                
                var props = Properties<TransformToolProperties>();
                var gizmo = GizmoHandler.gizmo;

                // The gizmo sits at the selection center unless cursorAsPivot is on and the
                // current gizmo isn't a translation gizmo. This is the same rule GetPivotPos uses,
                // so the gizmo and the pivot agree.
                var pos = (!props.cursorAsPivot || (gizmo != null && gizmo.GetType() == EGizmoType.Translation)) ? centerPos : CursorTool.cursorPos;

                // These callbacks let the gizmo drive this tool: StartTransform on grab, Transform
                // with the offset since the grab, and FinishTransform on release.
                GizmoHandler.Create(
                    gizmoType,
                    pos,
                    EditPolyEx.SelectedElements.CalculateAverageNormal(),
                    new GizmoTransformStarter(StartTransform),
                    new GizmoTransformProcessor(Transform),
                    new GizmoTransformTerminator(FinishTransform)
                );
            }
            else
                GizmoHandler.Destroy();
        }

        public override void UpdateGizmo()
        {
            // Rebuilds the gizmo using the gizmo type from UModelerSettings.
            CreateGizmo(UModelerSettings.gizmoType);
        }

        protected override void Cancel()
        {
            // A cancel with a selection clears it, including selected edges. A cancel with nothing
            // selected switches to ObjectTool.
            Done();
            
            if(EditPolyEx.SelectedElements.Count > 0)
            {
                EditPolyEx.SelectedElements.Clear();
                SelectExtended.UnselectAllEdges();
                UpdateGizmo();
            }
            else
                EditPolyEx.SwitchTool(ToolFactory.FindTool(typeof(ObjectTool)));
        }

        protected override void Done()
        {
            if (tmHelper_ != null)
            {
                // Clearing the helper means the next Transform records a fresh undo step.
                tmHelper_.Finish();
                tmHelper_ = null;

                // Re-orients the gizmo to the selection's new average normal.
                GizmoHandler.UpdateFrame(EditPolyEx.SelectedElements.CalculateAverageNormal());
            }
            stage_ = ETransformStage.None;
        }

        protected virtual Vector3 GetPivotPos()
        {
            var props = Properties<TransformToolProperties>();
            var gizmo = GizmoHandler.gizmo;
            if (props.cursorAsPivot && (gizmo == null || gizmo.GetType() != EGizmoType.Translation))
                return CursorTool.cursorPos;

            // Returns the center captured at the gesture start, not the live center, so the pivot
            // stays fixed while elements move.
            return initCenterPos_;
        }

        #endregion implementation

        #region member fields

        /// <summary>
        /// Current phase of the gesture; see OnPropertiesChanged for how Done turns into
        /// AssignProperties.
        /// </summary>
        protected ETransformStage stage_ = ETransformStage.None;
        /// <summary>
        /// Selection center when the gesture started; distance and direction are measured from it.
        /// </summary>
        protected Vector3 initCenterPos_ = Vector3.zero;
        protected Vector3 centerPos_ = Vector3.zero;
        /// <summary>
        /// Unit direction of the last nonzero move, used to re-apply an edited distance.
        /// </summary>
        protected Vector3 transformDir_ = Vector3.zero;

        /// <summary>
        /// True while a press has grabbed an element, so drags move it instead of changing the
        /// selection.
        /// </summary>
        private bool selectedFirst_ = false;
        /// <summary>
        /// Screen position of the press, used for the drag threshold.
        /// </summary>
        private Vector2 firstDownPos_ = Vector2.zero;

        /// <summary>
        /// Non-null from the first Transform of a gesture until Done.
        /// </summary>
        private TransformHelper tmHelper_ = null;

        private ElementSet initSelectedElements_ = null;
        /// <summary>
        /// The input handlers and the offset-based Transform return early while this is false.
        /// </summary>
        protected bool canTrans = false;

        private TranslationHelper translationHelper_ = new TranslationHelper();

        #endregion member fields
    }
}
