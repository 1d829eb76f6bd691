/*
 * Arrow gizmo that scales the UV selection along X, Y or both. It reuses the base arrow drawing,
 * adds square tips and a translucent XY square, and turns drag distance into scale factors
 * relative to the selection bounds captured at drag start.
 */
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    public class UVScaleGizmo : UVArrowGizmo
    {
        public UVScaleGizmo()
        {
        }

        public override void Display()
        {
            base.Display();

            DisplayArrowbody();

            GL.Begin(GL.TRIANGLES);
            GL.Color(axis == EGizmoAxis.X ? Color.yellow : Color.red);
            // Square centered on the X arrow tip with half-size 0.1 times gizmoLength, e.g. 0.03
            // for a gizmoLength of 0.3.
            UVEditorUtil.DrawRectangle(
                position_ + gizmoLength * (Vector2.right - (Vector2.right + Vector2.up) * 0.1f),
                position_ + gizmoLength * (Vector2.right + (Vector2.right + Vector2.up) * 0.1f));
            GL.Color(axis == EGizmoAxis.Y ? Color.yellow : Color.green);
            UVEditorUtil.DrawRectangle(
                position_ + gizmoLength * (Vector2.up + (Vector2.right + Vector2.up) * 0.1f),
                position_ + gizmoLength * (Vector2.up - (Vector2.right + Vector2.up) * 0.1f));
            GL.Color(axis == EGizmoAxis.XY ? new Color(1.0f, 0.92f, 0.016f, 0.25f) : new Color(0.0f, 0.0f, 1.0f, 0.25f));
            UVEditorUtil.DrawRectangle(xyRect[0], xyRect[2]);
            GL.End();
        }

        public override bool Transform(Vector2 pos)
        {
            if (axis == EGizmoAxis.None)
                return false;

            float height = initSelectedElementsAABB_.max.y - initSelectedElementsAABB_.min.y;
            float width = initSelectedElementsAABB_.max.x - initSelectedElementsAABB_.min.x;
            Vector2 delta = Vector2.one;

            pos = UVSnapSettings.Snap(pos);

            if (axis == EGizmoAxis.X)
            {
                // A zero-size extent skips the division and leaves that factor at 1.
                if (width != 0)
                    delta += Vector2.right * (pos.x - startPos.x) / width;
            }
            else if (axis == EGizmoAxis.Y)
            {
                if (height != 0)
                    delta += Vector2.up * (pos.y - startPos.y) / height;
            }
            else if (axis == EGizmoAxis.XY)
            {
                // Uniform scale follows the y drag only; e.g. height 0.5 and a drag of +0.25 in y
                // give 1.5 on both axes.
                if (height != 0)
                    delta += Vector2.one * (pos.y - startPos.y) / height;
            }

            // Same 0.02 floor as the rect gizmo, keeping both factors positive.
            delta.x = Mathf.Max(delta.x, 0.02f);
            delta.y = Mathf.Max(delta.y, 0.02f);

            if (Processor != null)
            {
                Processor(Vector3.zero, Quaternion.identity, delta);
            }

            return true;
        }
    }
}
