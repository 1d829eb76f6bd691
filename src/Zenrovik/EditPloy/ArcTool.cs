/*
 * Draws a three-point arc, driven by the stage kept in stage_. A press sets the first spot,
 * dragging and releasing sets the second, and moving the cursor previews an arc through a third
 * point; a press or Done then commits it. Each preview rebuilds spots_ through CreateArc, which
 * maps the three spots into 2D coordinates on a plane, builds a segmented arc there and maps the
 * points back, pinning the ends to the first and second spots. Done adds either a closed polygon
 * or the spots as lines. A property change after placement rebuilds the arc in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Drawing, true, "",
        shortcutModifiers = EventModifiers.Shift, shortcutKeycode = KeyCode.C,
        desc = "Draws an arc by placing three points on a plane.\n\n" +
            "<b>Steps</b>\n" +
            "1. Select Arc Tool.\n" +
            "2. Click on where you want to start to draw an arc.\n" +
            "3. Drag the mouse to set the second point.\n" +
            "4. Release LMB and move the mouse cursor to set the third point of the arc.\n" +
            "5. If necessary, adjust Segment property in the inspector.\n" +
            "6. Press SPACE to complete drawing the arc or if you want to cancel the arc, press ESC.\n\n" +
            "<b>Interface</b>\n" +
            "• <b>LMB Drag</b> - Sets the first and second points.\n" +
            "• <b>SPACE</b> - Completes drawing an arc.\n" +
            "• <b>ESC</b> - Cancels drawing an arc.",
        docwebsite = "https://docs.example/drawingtools.html#arc-tool", priority = 1)]
    public class ArcTool : LineTool {
        /// <summary>
        /// The first, second and third spots are copied from the cursor at each step.
        /// SerializeField makes Unity serialize these private fields together with the stage.
        /// </summary>
        [SerializeField] private SSpot        first_;
        [SerializeField] private SSpot        second_;
        [SerializeField] private SSpot        third_;
        [SerializeField] private EArcStage    stage_;

        public void OnEnable() {
            SetProperties(typeof(ArcToolProperties));
        }
        public override void Start() {
            base.Start();
            stage_ = EArcStage.PutFirstSpot;
        }
        /// <summary>
        /// If an arc is already placed, End commits it before resetting. Clearing first_.plane
        /// makes OnPropertiesChanged ignore any later edits.
        /// </summary>
        public override void End() {
            if (stage_ == EArcStage.AssignProperties || stage_ == EArcStage.Done) {
                Done();
            }
            first_.plane = null;
            stage_ = EArcStage.PutFirstSpot;
            base.End();
        }

        /// <summary>
        /// These are the guide edges. While the second spot is dragged there is one edge, from the
        /// first spot to the cursor. While the third point is chosen there is the triangle
        /// first–second–cursor. After placement only the chord first–second remains. Before the
        /// first spot it returns null.
        /// </summary>
        public override List<RulerEdge> GetRulerEdges() {
            if (stage_ == EArcStage.PutSecondSpot || stage_ == EArcStage.DrawArc || stage_ == EArcStage.Done ||
                stage_ == EArcStage.AssignProperties) {
                List<RulerEdge> edges = new List<RulerEdge>();
                if (stage_ == EArcStage.PutSecondSpot) {
                    edges.Add(new RulerEdge(first_.pos, cursor_.pos, ColorSet.orange));
                }
                else if (stage_ == EArcStage.Done || stage_ == EArcStage.AssignProperties) {
                    edges.Add(new RulerEdge(first_.pos, second_.pos, ColorSet.orange));
                }
                else {
                    edges.Add(new RulerEdge(first_.pos, second_.pos, ColorSet.orange));
                    edges.Add(new RulerEdge(second_.pos, cursor_.pos, ColorSet.orange));
                    edges.Add(new RulerEdge(cursor_.pos, first_.pos, ColorSet.orange));
                }
                return edges;
            }
            return null;
        }

        public override void OnPropertiesChanged() {
            base.OnPropertiesChanged();
            // A null plane means no arc has been started, or End has cleared it.
            if (first_.plane == null) return;
            // Rebuilds the placed arc on the third spot's plane. The first edit moves the stage
            // from Done to AssignProperties, so Done later records a scene undo before committing.
            if (stage_ == EArcStage.Done || stage_ == EArcStage.AssignProperties) {
                CreateArc(third_.plane, third_.plane.ToPlaneCoord(first_.pos), 
                    third_.plane.ToPlaneCoord(second_.pos), third_.plane.ToPlaneCoord(third_.pos));
                if (stage_ == EArcStage.Done) stage_ = EArcStage.AssignProperties;
                EditorUtil.RepaintScene();
            }
        }
        public override void OnLMBDown() {
            // A press while an arc is placed commits it first. Done resets the stage to
            // PutFirstSpot, so the same press then starts the next arc.
            if (stage_ == EArcStage.Done || stage_ == EArcStage.AssignProperties) {
                Done();
            }
            UpdateCursor();
            if (stage_ == EArcStage.PutFirstSpot) {
                // Undo is recorded at the first spot, so an undo returns to the state before the
                // arc.
                EditorUndo.RecordScene(UndoFlag.CompactScene);
                first_ = cursor_.Clone();
                stage_ = EArcStage.PutSecondSpot;
            }
            else if (stage_ == EArcStage.DrawArc) {
                third_ = cursor_.Clone();
                stage_ = EArcStage.Done;
            }
        }
        public override void OnLMBUp() {
            if (stage_ == EArcStage.PutSecondSpot) {
                // The second spot is kept only if it differs from the first and FindBestPlane
                // finds a plane through both spots. Otherwise the tool goes back to waiting for a
                // first spot.
                if (!Comparer.IsEquivalent(first_.pos, cursor_.pos) && FindBestPlane(first_, cursor_) != null) {
                    second_ = cursor_.Clone();
                    stage_ = EArcStage.DrawArc;
                }
                else {
                    stage_ = EArcStage.PutFirstSpot;
                }
            }
        }

        public override void OnMouseDrag() {
            if (stage_ == EArcStage.PutSecondSpot) {
                UpdateCursor();
                // principalAxis is cleared before the snap, so only this snap to an axis through
                // the first spot can set it.
                cursor_.principalAxis = false;
                Snapper.SnapSpotToPrincipalAxis(ref cursor_, first_);
            }
        }
        public override void OnMouseMove() {
            // The base hover behaviour runs only before the first spot.
            if (stage_ == EArcStage.PutFirstSpot) base.OnMouseMove();

            UpdateCursor();
            cursor_.principalAxis = false;
            // In DrawArc each move rebuilds the preview, using the cursor as the third point on
            // the cursor's plane.
            if (stage_ == EArcStage.DrawArc) {
                CreateArc(cursor_.plane, cursor_.plane.ToPlaneCoord(first_.pos), 
                    cursor_.plane.ToPlaneCoord(second_.pos), cursor_.plane.ToPlaneCoord(cursor_.pos));
            }
        }

        protected override void Cancel() {
            // ESC at the first stage leaves the tool. At later stages it only drops the arc in
            // progress and its preview spots.
            if (stage_ == EArcStage.PutFirstSpot) {
                EditPolyEx.SwitchToolToDefault();
            }
            else {
                stage_ = EArcStage.PutFirstSpot;
                spots_.Clear();
                EditorUtil.RepaintScene();
            }
        }
        protected override void Done() {
            // Commits only after the second spot is set. In DrawArc the current cursor becomes the
            // third spot.
            if (stage_ == EArcStage.DrawArc || stage_ == EArcStage.Done || stage_ == EArcStage.AssignProperties) {
                if (stage_ == EArcStage.AssignProperties) {
                    EditorUndo.RecordScene(UndoFlag.Scene);
                }
                if (stage_ == EArcStage.DrawArc) {
                    third_ = cursor_.Clone();
                }
                // With Close on, the spots become one polygon, unless both end spots lie on edges;
                // in that case, as with Close off, the spots are registered as lines.
                if (Properties<ArcToolProperties>().close && !(spots_[0].IsOnEdge() && spots_[spots_.Count - 1].IsOnEdge())) {
                    List<Vector3> positions = new List<Vector3>();
                    for (int i = 0; i < spots_.Count; ++i) {
                        positions.Add(spots_[i].pos);
                    }
                    // The point order is reversed when the plane computed from the points faces
                    // away from the third spot's plane, so the polygon's winding follows that
                    // plane.
                    if (!MathUtil.ComputePlane(positions).IsTowardSameDirection(third_.plane)) {
                        positions.Reverse();
                    }
                    EditPolyEx.Context.EditableMesh.AddSplitPolygon(new SimplePolygon(positions, third_.plane, false));
                    EditPolyEx.Context.CompileAll();
                }
                else {
                    RegisterSpots(false);
                }
                stage_ = EArcStage.PutFirstSpot;
                UInput.SetActiveAll(false);
            }
        }

        public override void Display() {
            DrawCursor();

            GLUtil.Begin(Enums.GLType.LINES, true);
            GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);
            DrawingUtil.SetColor(Color.blue);

            // If the cursor still sits on the second spot in DrawArc, only the chord is drawn
            // instead of an arc.
            if (stage_ == EArcStage.PutSecondSpot || (stage_ == EArcStage.DrawArc && second_.pos == cursor_.pos)) {
                DrawingUtil.DrawLine(first_.pos, cursor_.pos);
            }
            else if (stage_ == EArcStage.DrawArc || stage_ == EArcStage.Done || stage_ == EArcStage.AssignProperties) {
                DrawArc();
            }
            GLUtil.End();
        }
        private void DrawArc() {
            DrawingUtil.SetColor(Color.blue);
            // Joins consecutive spots. The loop stops before the last spot, so the modulo never
            // wraps and the shape stays open.
            for (int i = 0; i < spots_.Count - 1; ++i) {
                DrawingUtil.DrawLine(spots_[i].pos, spots_[(i + 1) % spots_.Count].pos);
            }
        }
        private void CreateArc(PlaneEx plane, Vector2 p0, Vector2 p1, Vector2 p2) {
            spots_.Clear();
            ArcToolProperties properties = Properties<ArcToolProperties>(); 
            List<Vector2> positions;
            Vector2 center;
            // If MathUtil.CreateArc reports failure, the preview falls back to the straight pair
            // first–second.
            if (!MathUtil.CreateArc(new Edge2D(p0, p1), p2, properties.segment, out positions, out center)) {
                spots_.Add(first_);
                spots_.Add(second_);
                return;
            }

            for (int i = 0; i < positions.Count; ++i) {
                // Each generated point starts as a copy of first_, so it inherits the first spot's
                // other fields. It then gets a new position and no snap status.
                SSpot spot = first_;
                spot.pos = plane.FromPlaneCoord(positions[i]);
                spot.snapStatus = ESnapStatus.None;
                spots_.Add(spot);
            }
            // The ends are replaced by the original first and second spots, which keeps their
            // exact positions and snap data.
            if (spots_.Count > 0) {
                spots_[0] = first_;
                spots_[spots_.Count - 1] = second_;
            }
        }
        private void UpdateCursor() {
            // Outside DrawArc the cursor simply snaps onto polygons.
            if (stage_ != EArcStage.DrawArc) {
                UpdateCursor(ECursorUpdate.OnPolygon);
                return;
            }

            PlaneEx plane = FindBestPlane(first_, second_);

            UpdateCursor(ECursorUpdate.OnPolygon);
            // If the surface under the cursor is more than 0.0001 from either placed spot, the
            // cursor moves onto the best plane through the two spots, or stays on its own plane
            // when there is none. Otherwise both spots adopt the cursor's plane.
            if (Mathf.Abs(cursor_.plane.GetDistanceToPoint(first_.pos)) > 0.0001f ||
                Mathf.Abs(cursor_.plane.GetDistanceToPoint(second_.pos)) > 0.0001f) {
                cursor_.plane = plane != null ? plane : cursor_.plane;
                UpdateCursor(ECursorUpdate.OnPlane);
            }
            else {
                first_.plane = cursor_.plane;
                second_.plane = cursor_.plane;
            }
        }

        public override bool ShouldUpdatePivot() {
            // The pivot updates only while no arc is in progress.
            return base.ShouldUpdatePivot() && stage_ == EArcStage.PutFirstSpot;
        }
    }

    class ArcToolProperties : BaseToolProperties {
        [Tooltip("When Close property is enabled, the first and last vertices will be connected to create a closed form.")]
        public bool close = false;

        [Tooltip("How many edges an arc will have.")]
        public int segment = 16;

        public override void OnValidate() {
            // Keeps segment within 2 to 64. For example, 100 becomes 64 and 1 becomes 2.
            segment = Mathf.Clamp(segment, 2, 64);
            base.OnValidate();
        }
    }
}
