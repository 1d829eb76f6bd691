/*
 * Places a 3D cursor, kept as a world-space position in a static field and read back in the active
 * context's local space. Start turns the cursor display on, creates a translation gizmo at the
 * cursor and collects candidate positions from the model. Clicking a candidate moves both the
 * gizmo and the cursor there. Dragging the gizmo snaps to the nearest candidate within a per-axis
 * range. Display draws the cursor sphere and all the candidates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    // A class that defines the cursor tool.
    // cpp_modeler : class CCursorTool
    [Tool(
        EToolGroup.Transform, true, "",
        displayName = "3D Cursor",
        desc = "Sets a position of 3D cursor which is used as a pivot of transforming" +
            " or target position etc.",
        docwebsite = "https://docs.example/transformtools.html#d-cursor-tool",
        priority = 4
    )]
    public class CursorTool : BaseTool
    {

        /// <summary>
        /// Gives 3D cursor's world position.
        /// </summary>
        public static Vector3 worldCursorPos;

        /// <summary>
        /// Index in snappedCandidates_ of the last clicked or snapped position, or -1 when there is
        /// none.
        /// </summary>
        private int selected_pos_idx_ = -1;
        /// <summary>
        /// Filled in Start; the click and drag handlers index into it, so they expect Start to have
        /// run.
        /// </summary>
        private List<Vector3> snappedCandidates_;

        public CursorTool() { }

        /// <summary>
        /// Gives 3D cursor's local position.
        /// </summary>
        public static Vector3 cursorPos
        {
            get
            {
                // Converts through the current context's world-to-local matrix, so the result
                // depends on which object is active.
                return EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(worldCursorPos);
            }
        }

        public static void DisplayCursor()
        {
            if (!UModelerSettings.cursor)
                return;

            DrawingUtil.SetColor(ColorSet.orange);
            // The sphere's radius is four times the adapted vertex size for the camera's distance
            // to the cursor.
            DrawingUtil.DrawSphere(CursorTool.cursorPos, 4f * DrawingUtil.GetAdaptedVertexSize(EditorUtil.GetLocalCameraPos(), CursorTool.cursorPos));
            DrawingUtil.DrawText(CursorTool.cursorPos, "Cursor", Color.white, 12);
        }

        /// <summary>
        /// Starts processing for CursorTool.
        /// </summary>
        public override void Start()
        {
            base.Start();
            UpdateGizmo();
            UModelerSettings.cursor = true;
            snappedCandidates_ = EditorUtil.GatherAllMainPositionsFromModel();
        }

        /// <summary>
        /// Re-creates a gizmo.
        /// </summary>
        public override void UpdateGizmo()
        {
            CreateGizmo(EGizmoType.Translation);
        }

        public override void OnLMBDown()
        {
            // A miss returns -1 and leaves the cursor and gizmo unchanged. A hit moves the gizmo
            // to the local candidate and stores that candidate's world position.
            selected_pos_idx_ = EditorUtil.HitPosition(snappedCandidates_);
            if (selected_pos_idx_ == -1) return;
            GizmoHandler.position = snappedCandidates_[selected_pos_idx_];
            worldCursorPos = EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(GizmoHandler.position);
        }

        /// <summary>
        /// Rendering processing for CursorTool.
        /// </summary>
        public override void Display()
        {
            DisplayCursor();
            DrawingUtil.DrawPositions(snappedCandidates_, -1, false);
        }

        /// <summary>
        /// Creates a gizmo.
        /// </summary>
        protected override void CreateGizmo(EGizmoType gizmoType)
        {
            UModelerSettings.gizmoType = gizmoType;

            // The gizmo is placed at the local cursor position with up as its direction and this
            // tool's transform callbacks.
            GizmoHandler.Create(gizmoType, CursorTool.cursorPos, Vector3.up,
                StartTransform, Transform, FinishTransform);
        }

        /// <summary>
        /// Processing when a gizmo is transformed.
        /// </summary>
        protected override void Transform(Vector3 move_offset, Quaternion rot_offset, Vector3 scale_offset)
        {
            Vector3 gizmo_pos = GizmoHandler.position;

            //
            // Position snapping
            //
            List<int> indices = new List<int>();
            // A candidate is in range only if its x, y and z each differ from the gizmo by less
            // than kCursorSnapRange, which is a box test. Among those, the candidate with the
            // smallest true distance wins. Example: with a range above 0.4, candidates (0.4,0,0)
            // and (0.1,0.1,0) both pass for a gizmo at the origin, and the second, about 0.14
            // away, is chosen.
            for (int i = 0; i < snappedCandidates_.Count; i++)
            {
                Vector3 snappedCandidatePos = snappedCandidates_[i];
                if (Mathf.Abs(snappedCandidatePos.x - gizmo_pos.x) < EditorDecl.kCursorSnapRange &&
                    Mathf.Abs(snappedCandidatePos.y - gizmo_pos.y) < EditorDecl.kCursorSnapRange &&
                    Mathf.Abs(snappedCandidatePos.z - gizmo_pos.z) < EditorDecl.kCursorSnapRange)
                    indices.Add(i);
            }

            if (indices.Count > 0)
            {
                float min_dist = Vector3.Distance(gizmo_pos, snappedCandidates_[indices[0]]);
                int shortest_distance_idx = 0;

                for (int i = 1; i < indices.Count; i++)
                {
                    float dist = Vector3.Distance(gizmo_pos, snappedCandidates_[indices[i]]);
                    if (dist < min_dist)
                    {
                        min_dist = dist;
                        shortest_distance_idx = i;
                    }
                }
                gizmo_pos = snappedCandidates_[indices[shortest_distance_idx]];
                selected_pos_idx_ = indices[shortest_distance_idx];
            }
            // With no candidate in range the cursor follows the gizmo freely; the local position
            // is converted to world space in either case.
            worldCursorPos = EditPolyEx.Context.LocalToWorldMatrix.MultiplyPoint(gizmo_pos);
        }

    }   // end of class CursorTool

}   // end of namespace
