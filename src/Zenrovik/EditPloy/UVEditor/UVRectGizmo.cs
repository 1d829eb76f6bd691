/*
 * Bounding-box gizmo that scales the UV selection by dragging one of eight handles: the four
 * corners and four edge midpoints of the selection's AABB. Handle positions are recomputed from
 * the live selection bounds on every draw and hit test, while a drag's scale factors are measured
 * against the bounds captured when the drag started. While a handle is hovered, position reports
 * the handle across from it instead of the stored center. Each drag step sends a pure scale to
 * Processor and then recenters position_ on the selection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    public class UVRectGizmo : UVGizmo
    {
        /// <summary>
        /// Half-size of each handle box as a fraction of cameraDistance; see scaleBoxDiagonal.
        /// </summary>
        private const float scaleRectSize = 0.0065f;

        /// <summary>
        /// Maps each axis to its index in axisArray_, which is also the index of its spot in
        /// ComputeScaleRectSpots.
        /// </summary>
        private Dictionary<EGizmoAxis, int> gizmoAxisDict_ = new Dictionary<EGizmoAxis, int>();

        /// <summary>
        /// Pairs every handle with the one across from it: corner to opposite corner, edge to
        /// opposite edge.
        /// </summary>
        private Dictionary<EGizmoAxis, EGizmoAxis> gizmoAnchorAxisDict_ =
            new Dictionary<EGizmoAxis, EGizmoAxis>();

        /// <summary>
        /// Order must match ComputeScaleRectSpots. Handles named UP sit on the min-y side, e.g.
        /// RECT_VERTEX_UPLEFT is aabb.min and RECT_EDGE_UP is the midpoint of the min-y edge.
        /// </summary>
        private EGizmoAxis[] axisArray_ = {
            EGizmoAxis.RECT_VERTEX_UPLEFT, EGizmoAxis.RECT_VERTEX_UPRIGHT,
            EGizmoAxis.RECT_VERTEX_DOWNRIGHT, EGizmoAxis.RECT_VERTEX_DOWNLEFT,
            EGizmoAxis.RECT_EDGE_UP, EGizmoAxis.RECT_EDGE_RIGHT,
            EGizmoAxis.RECT_EDGE_DOWN, EGizmoAxis.RECT_EDGE_LEFT
        };

        public UVRectGizmo()
        {
            for (int i = 0; i < axisArray_.Length; ++i)
                gizmoAxisDict_.Add(axisArray_[i], i);

            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_VERTEX_UPLEFT, EGizmoAxis.RECT_VERTEX_DOWNRIGHT);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_VERTEX_UPRIGHT, EGizmoAxis.RECT_VERTEX_DOWNLEFT);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_VERTEX_DOWNRIGHT, EGizmoAxis.RECT_VERTEX_UPLEFT);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_VERTEX_DOWNLEFT, EGizmoAxis.RECT_VERTEX_UPRIGHT);

            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_EDGE_UP, EGizmoAxis.RECT_EDGE_DOWN);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_EDGE_RIGHT, EGizmoAxis.RECT_EDGE_LEFT);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_EDGE_DOWN, EGizmoAxis.RECT_EDGE_UP);
            gizmoAnchorAxisDict_.Add(EGizmoAxis.RECT_EDGE_LEFT, EGizmoAxis.RECT_EDGE_RIGHT);
        }

        /// <summary>
        /// Offset from a handle center to its box corner; with cameraDistance 2 each box spans plus
        /// or minus 0.013 on each axis.
        /// </summary>
        private Vector3 scaleBoxDiagonal
        {
            get { return Vector3.one * UVEditor.cameraDistance * scaleRectSize; }
        }

        public override Vector2 position
        {
            get
            {
                // Example: hovering RECT_EDGE_RIGHT looks up RECT_EDGE_LEFT, index 7, and returns
                // the midpoint of the min-x side. With no handle hovered the stored center is
                // returned.
                return axis == EGizmoAxis.RECT_EDGE_UP
                       || axis == EGizmoAxis.RECT_EDGE_DOWN
                       || axis == EGizmoAxis.RECT_EDGE_LEFT
                       || axis == EGizmoAxis.RECT_EDGE_RIGHT
                       || axis == EGizmoAxis.RECT_VERTEX_UPLEFT
                       || axis == EGizmoAxis.RECT_VERTEX_UPRIGHT
                       || axis == EGizmoAxis.RECT_VERTEX_DOWNRIGHT
                       || axis == EGizmoAxis.RECT_VERTEX_DOWNLEFT
                    ? (Vector2) ComputeScaleRectSpots()[gizmoAxisDict_[gizmoAnchorAxisDict_[axis]]]
                    : position_;
            }
            set { position_ = value; }
        }

        /// <summary>
        /// Built from the current selection AABB, not the drag-start bounds, so handles follow the
        /// selection as it scales; the first four entries are corners, the last four edge
        /// midpoints.
        /// </summary>
        private Vector3[] ComputeScaleRectSpots()
        {
            AABB aabb = UVEditor.selectedElements.aabb;

            Vector3 rightDown = new Vector3(aabb.max.x, aabb.min.y, 0.0f);
            Vector3 leftUp = new Vector3(aabb.min.x, aabb.max.y, 0.0f);

            return new[]
            {
                aabb.min, rightDown, aabb.max, leftUp,
                (aabb.min + rightDown) * 0.5f, (rightDown + aabb.max) * 0.5f,
                (aabb.max + leftUp) * 0.5f, (leftUp + aabb.min) * 0.5f
            };
        }

        public override void Display()
        {
            base.Display();

            var aabb = UVEditor.selectedElements.aabb;

            GL.Begin(GL.LINES);
            GL.Color(new Color(0.0f, 0.8f, 1.0f, 0.6f));
            UVEditorUtil.DrawWireRectangle(aabb.min, aabb.max);
            GL.End();

            // Filled boxes first, then outlines in a separate LINES batch; the hovered handle is
            // yellow in both.
            GL.Begin(GL.TRIANGLES);
            Vector3[] arr = ComputeScaleRectSpots();
            for (int i = 0; i < arr.Length; i++)
            {
                GL.Color(axis == axisArray_[i] ? new Color(1.0f, 1.0f, 0.0f, 0.6f) : new Color(0.0f, 0.8f, 1.0f, 0.6f));
                UVEditorUtil.DrawRectangle(arr[i] + scaleBoxDiagonal, arr[i] - scaleBoxDiagonal);
            }

            GL.End();

            GL.Begin(GL.LINES);
            for (int i = 0; i < arr.Length; i++)
            {
                GL.Color(axis == axisArray_[i] ? new Color(1.0f, 1.0f, 0.0f, 0.6f) : new Color(0.0f, 0.8f, 1.0f, 0.6f));
                UVEditorUtil.DrawWireRectangle(arr[i] + scaleBoxDiagonal, arr[i] - scaleBoxDiagonal);
            }

            GL.End();
        }

        /// <summary>
        /// Checks handles in axisArray_ order and returns the first hit, so corners win where boxes
        /// overlap on a tiny selection; with no hit the result is returned with no axis assigned.
        /// </summary>
        public override GizmoHitTestResult RayHit(Vector2 pos)
        {
            var arr = ComputeScaleRectSpots();
            var result = new GizmoHitTestResult();
            for (int i = 0; i < arr.Length; i++)
            {
                if (MathUtil.PointInRectangle(pos, arr[i] - scaleBoxDiagonal, arr[i] + scaleBoxDiagonal))
                {
                    result.axis = axisArray_[i];
                    return result;
                }
            }

            return result;
        }

        public override bool Transform(Vector2 pos)
        {
            if (axis == EGizmoAxis.None)
                return false;

            // Size comes from the drag-start bounds, so delta stays a ratio to the original
            // extent.
            float height = initSelectedElementsAABB_.max.y - initSelectedElementsAABB_.min.y;
            float width = initSelectedElementsAABB_.max.x - initSelectedElementsAABB_.min.x;
            Vector2 delta = Vector2.one;

            // Snap takes a Vector3; the Vector2 converts implicitly with z 0 and converts back on
            // assignment.
            pos = UVSnapSettings.Snap(pos);

            // Delta starts at 1 and adds drag distance over size, signed so that pulling away from
            // the anchor grows. Example: width 2, RECT_EDGE_RIGHT dragged from x 1 to x 2 gives
            // delta.x 1.5; RECT_EDGE_LEFT uses startPos minus pos instead.
            if (axis == EGizmoAxis.RECT_EDGE_UP)
                delta += Vector2.up * (startPos.y - pos.y) / height;
            else if (axis == EGizmoAxis.RECT_EDGE_DOWN)
                delta += Vector2.up * (pos.y - startPos.y) / height;
            else if (axis == EGizmoAxis.RECT_EDGE_LEFT)
                delta += Vector2.right * (startPos.x - pos.x) / width;
            else if (axis == EGizmoAxis.RECT_EDGE_RIGHT)
                delta += Vector2.right * (pos.x - startPos.x) / width;
            else if (axis == EGizmoAxis.RECT_VERTEX_UPLEFT)
                delta += new Vector2((startPos.x - pos.x) / width, (startPos.y - pos.y) / height);
            else if (axis == EGizmoAxis.RECT_VERTEX_DOWNRIGHT)
                delta += new Vector2((pos.x - startPos.x) / width, (pos.y - startPos.y) / height);
            else if (axis == EGizmoAxis.RECT_VERTEX_UPRIGHT)
                delta += new Vector2((pos.x - startPos.x) / width, (startPos.y - pos.y) / height);
            else if (axis == EGizmoAxis.RECT_VERTEX_DOWNLEFT)
                delta += new Vector2((startPos.x - pos.x) / width, (pos.y - startPos.y) / height);
            else
                return false;

            // A flat side has no size to stretch, so its scale stays at 1.
            if (width == 0.0f) delta.x = 1.0f;
            if (height == 0.0f) delta.y = 1.0f;

            // A floor of 0.02 stops the selection collapsing or mirroring when dragged past its
            // anchor, e.g. a raw -0.5 becomes 0.02.
            delta.x = Mathf.Max(delta.x, 0.02f);
            delta.y = Mathf.Max(delta.y, 0.02f);

            if (Processor != null)
            {
                // No translation or rotation, only the scale factors.
                Processor(Vector3.zero, Quaternion.identity, delta);
            }

            // Recentered from the selection after Processor, so the stored center follows the
            // scaled UVs.
            position_ = UVEditor.selectedElements.ComputeCenterPos();

            return true;
        }
    }
}
