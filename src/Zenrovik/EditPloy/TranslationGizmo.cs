/*
 * A translation gizmo with three axis arrows and three small square handles, each square lying in
 * the plane perpendicular to its axis. RayHit picks the nearest handle under the ray.
 * StartTransform records that hit and calls the starter callback. Transform turns each mouse ray
 * into an offset since the start, moves the gizmo and passes the offset to the processor callback.
 * Transform does nothing until StartTransform succeeds, because a miss leaves selectedAxis at
 * None.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class TranslationGizmo : Gizmo
    {
        /// <summary>
        /// Hit from StartTransform; its axis and position seed the helpers.
        /// </summary>
        private GizmoHitTestResult hitResultAtBeginning_ = null;

        /// <summary>
        /// Gizmo position at the start. Transform adds the total offset to it rather than to the
        /// current position.
        /// </summary>
        private Vector3 beginningPos_ = Vector3.zero;
        
        private TranslationHelper translationManipulator_ = new TranslationHelper();
        /// <summary>
        /// heightHelperFromHitPos measures along the axis from the grabbed point.
        /// heightHelperFromSelection is anchored at the selection center and is used only for Ctrl
        /// vertex snapping.
        /// </summary>
        private HeightHelper heightHelperFromHitPos = new HeightHelper();
        private HeightHelper heightHelperFromSelection = new HeightHelper();

        /// <summary>
        /// Each square handle's edge is 20% of the gizmo size.
        /// </summary>
        private float window_size { get { return size * 0.2f; } }
        /// <summary>
        /// A square in the gizmo's Y-Z plane, turned into the quadrant facing the camera. The
        /// camera is moved into the edit context's local space and then into the gizmo frame by the
        /// inverse rotation. Example: if the camera's frame y exceeds the gizmo's, yDir is up. The
        /// vertex order is corner, +y, +y+z, +z.
        /// </summary>
        private Vector3[] xAxisWindowVertices {
            get {
                var inv_rot = Quaternion.Inverse(rotation);
                var localCamPos = inv_rot * EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
                var localPos = inv_rot * position;

                var yDir = localPos.y < localCamPos.y ? Vector3.up : -Vector3.up;
                var zDir = localPos.z < localCamPos.z ? Vector3.forward : -Vector3.forward;

                yDir = rotation * yDir;
                zDir = rotation * zDir;

                return new Vector3[]
                    {
                        position,
                        position + yDir * window_size,
                        position + yDir * window_size + zDir * window_size,
                        position + zDir * window_size
                    };
            }
        }
        /// <summary>
        /// The same as the X square, but in the X-Z plane, in the order corner, +z, +z+x, +x.
        /// </summary>
        private Vector3[] yAxisWindowVertices {
            get {
                var inv_rot = Quaternion.Inverse(rotation);
                var localCamPos = inv_rot * EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
                var localPos = inv_rot * position;

                var xDir = localPos.x < localCamPos.x ? Vector3.right : -Vector3.right;
                var zDir = localPos.z < localCamPos.z ? Vector3.forward : -Vector3.forward;

                xDir = rotation * xDir;
                zDir = rotation * zDir;

                return new Vector3[]
                    {
                        position,
                        position + zDir * window_size,
                        position + zDir * window_size + xDir * window_size,
                        position + xDir * window_size
                    };
            }
        }
        /// <summary>
        /// The same again in the X-Y plane.
        /// </summary>
        private Vector3[] zAxisWindowVertices {
            get {
                var inv_rot = Quaternion.Inverse(rotation);
                var localCamPos = inv_rot * EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(EditPolyEx.CurrentCamera.transform.position);
                var localPos = inv_rot * position;

                var yDir = localPos.y < localCamPos.y ? Vector3.up : -Vector3.up;
                var xDir = localPos.x < localCamPos.x ? Vector3.right : -Vector3.right;

                yDir = rotation * yDir;
                xDir = rotation * xDir;

                return new Vector3[]
                    {
                        position,
                        position + yDir * window_size,
                        position + yDir * window_size + xDir * window_size,
                        position + xDir * window_size
                    };
            }
        }

        public TranslationGizmo():base()
        {
        }

        public override GizmoHitTestResult RayHit(Ray ray)
        {
            GizmoHitTestResult result = null;
            
            // Starts very large, so any hit replaces it.
            float mint = 30000000000.0f;
            Vector3[][] vtxs_array = new Vector3[][] { xAxisWindowVertices, yAxisWindowVertices, zAxisWindowVertices };

            // Axes window
            for (int i = 0; i < 3; ++i)
            {
                var vtxs = vtxs_array[i];

                float t;
                // Squares are tested first; their hits map to the entries from index 3 of
                // gizmoAxisEnums_.
                if (MathUtil.RayRectangle(EditPolyEx.LocalRay.origin, EditPolyEx.LocalRay.direction, vtxs, out t))
                {
                    if (t < mint)
                    {
                        if (result == null)
                            result = new GizmoHitTestResult();

                        result.t = t;
                        result.hitPos = ray.origin + ray.direction * t;
                        result.axis = gizmoAxisEnums_[i + 3];
                        mint = t;
                    }
                }
                
            }

            // Axes
            for (int i = 0; i < 3; ++i)
            {
                float t;
                // Each arrow is tested as an edge 1.15 times the gizmo size, widened by
                // edgeHitWidth. An arrow wins only with a strictly smaller t, so a square keeps a
                // tie.
                var edge = new Edge(position, position + GetAxis(i) * size * 1.15f);

                if (edge.RayHit(ray.origin, ray.direction, out t, edgeHitWidth))
                {
                    if (t < mint)
                    {
                        if (result == null)
                            result = new GizmoHitTestResult();

                        result.t = t;
                        result.hitPos = ray.origin + ray.direction * t;
                        result.axis = gizmoAxisEnums_[i];
                        mint = t;
                    }
                }

            }

           

            // Null when neither a square nor an arrow is hit.
            return result;
        }

        public override void Display()
        {
            var _size = size;

            // Axes window
            {
                Vector3[][] vtxs_array = new Vector3[][] { xAxisWindowVertices, yAxisWindowVertices, zAxisWindowVertices };
            
                for (int i = 0; i < 3; ++i)
                {
                    // The selected handle uses the selection color. Squares are filled at 15%
                    // opacity with an opaque outline.
                    var axis_color  = selectedAxis == gizmoAxisEnums_[i + 3] ? DrawingUtil.SelectedColor() : axisColors_[i];

                    var fill_color = axis_color;
                    fill_color.a = 0.15f;

                    DrawingUtil.SetColor(axis_color);
                    DrawingUtil.DrawSolidRectangle(vtxs_array[i], fill_color, axis_color);
                }
            }
           

            // Axes
            {
                var rots = new Quaternion[] { rotation * DrawingUtil.Xaxis, rotation * DrawingUtil.Yaxis, rotation * DrawingUtil.Zaxis };
                for (int i = 0; i < 3; ++i )
                {
                    DrawingUtil.SetColor(selectedAxis == gizmoAxisEnums_[i] ? DrawingUtil.SelectedColor() : axisColors_[i]);
                    DrawingUtil.DrawArrowCap(position, rots[i], _size);
                }
            }


       
        }

        /// <summary>
        /// TransformTool checks this type when choosing the pivot and applying distance.
        /// </summary>
        public override EGizmoType GetType() { return EGizmoType.Translation; }

        public override bool StartTransform(Ray ray)
        {
            hitResultAtBeginning_ = RayHit(EditPolyEx.LocalRay);

            if (hitResultAtBeginning_ != null)
            {
                // The starter runs before any state is set, so TransformTool snapshots the
                // selection before the first offset arrives.
                if (gizmoStarter != null)
                    gizmoStarter();

                selectedAxis = hitResultAtBeginning_.axis;

                // Along a single axis, movement is measured as height along that axis. With a
                // square, the ray is projected onto a plane through the hit point whose normal is
                // selectedAxisDir.
                if (selectedAxis == EGizmoAxis.X || selectedAxis == EGizmoAxis.Y || selectedAxis == EGizmoAxis.Z)
                {
                    heightHelperFromHitPos.Init(selectedAxisDir, hitResultAtBeginning_.hitPos);
                    heightHelperFromSelection.Init(selectedAxisDir, EditPolyEx.SelectedElements.CalculateCenterPos());
                }
                else
                    translationManipulator_.Init(selectedAxisDir, hitResultAtBeginning_.hitPos);

                beginningPos_ = position;

                return true;
            }

            selectedAxis = EGizmoAxis.None;

            return false;
        }

        public override bool Transform(Ray ray)
        {
            if (selectedAxis == EGizmoAxis.None)
                return false;

            // Accroding to a transform axis,
            // The axes of moving Gizmo is different.
            Vector3 diff = Vector3.zero;
            if (selectedAxis == EGizmoAxis.X || selectedAxis == EGizmoAxis.Y || selectedAxis == EGizmoAxis.Z)
            {
                bool nearby_vertex_exists = false;

                // With Ctrl held over a vertex, diff is the signed distance from the
                // selection-center plane to that vertex, so the center lines up with it along the
                // axis. Example: a vertex 3 units ahead of the center gives 3 × selectedAxisDir.
                if (EditorUtil.IsControlDown())
                {
                    int vtx_index = SelectTool.VertexHitTest(EditPolyEx.Context.VertexDict);

                    if (vtx_index != -1)
                    {
                        var nearbyPos = EditPolyEx.Context.VertexDict.GetVertexPos(vtx_index);
                        diff = heightHelperFromSelection.plane.GetDistanceToPoint(nearbyPos) * selectedAxisDir;
                        nearby_vertex_exists = true;
                    }
                }

                if (!nearby_vertex_exists)
                    diff = heightHelperFromHitPos.CalculateHeight(ray) * selectedAxisDir;
            }
            else
                diff = translationManipulator_.CalculateDifference(ray);

            // diff is the total since StartTransform, so the gizmo is placed from beginningPos_.
            // The processor receives the full offset, which TransformTool applies to its snapshot.
            position = beginningPos_ + diff;

            if (gizmoProcessor != null)
                gizmoProcessor(diff, Quaternion.identity, Vector3.one);

            return true;
        }
    }
}
