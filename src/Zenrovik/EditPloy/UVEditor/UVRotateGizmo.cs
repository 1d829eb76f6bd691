/*
 * Circle gizmo that rotates the UV selection about the gizmo's position. The ring is drawn and
 * hit-tested as 30 straight segments of radius gizmoLength, and a hit on any segment selects the
 * XY axis. Dragging turns the angle between the start and current cursor directions into a
 * rotation about the forward axis and passes it to Processor.
 */
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    public class UVRotateGizmo : UVGizmo
    {
        private const int segmentCount = 30;
        private const float hitWidth = 0.02f;

        public UVRotateGizmo()
        {
        }

        /// <summary>
        /// Ring radius is 10% of cameraDistance instead of the base 15%.
        /// </summary>
        protected override float gizmoLength
        {
            get { return UVEditor.cameraDistance * 0.1f; }
        }

        public override void Display()
        {
            base.Display();

            GL.Begin(GL.LINES);

            GL.Color(axis == EGizmoAxis.XY ? Color.yellow : Color.blue);

            float angle = Mathf.PI * 2.0f / segmentCount;
            // The modulo wraps the last segment's end back to angle 0, closing the ring.
            for (int i = 0; i < segmentCount; ++i)
            {
                Vector2 start = new Vector2(Mathf.Cos(angle * i), Mathf.Sin(angle * i));
                Vector2 end = new Vector2(Mathf.Cos(angle * ((i + 1) % segmentCount)),
                    Mathf.Sin(angle * ((i + 1) % segmentCount)));

                UVEditorUtil.DrawLine(position_ + start * gizmoLength, position_ + end * gizmoLength);
            }

            GL.End();
        }

        public override GizmoHitTestResult RayHit(Vector2 pos)
        {
            var result = new GizmoHitTestResult();

            float angle = Mathf.PI * 2.0f / segmentCount;
            for (int i = 0; i < segmentCount; ++i)
            {
                Vector2 start = position_ + new Vector2(Mathf.Cos(angle * i), Mathf.Sin(angle * i)) * gizmoLength;
                Vector2 end = position_ + new Vector2(Mathf.Cos(angle * ((i + 1) % segmentCount)),
                                  Mathf.Sin(angle * ((i + 1) % segmentCount))) * gizmoLength;

                // Perpendicular to the segment, scaled to a half-thickness of cameraDistance times
                // hitWidth, so the clickable band widens as cameraDistance grows.
                Vector2 normal =
                    (Vector2) (Vector3.Cross((end - start).normalized, Vector3.forward) * UVEditor.cameraDistance *
                               hitWidth);
                Vector3[] vertices = new Vector3[4]
                {
                    start + normal, end + normal,
                    end - normal, start - normal
                };

                // The quad is split into two triangles for the point test; any hit sets XY, and
                // later segments cannot clear it.
                if (MathUtil.PointInTriangle(pos, vertices[0], vertices[1], vertices[2]) ||
                    MathUtil.PointInTriangle(pos, vertices[0], vertices[2], vertices[3]))
                {
                    result.axis = EGizmoAxis.XY;
                }
            }

            return result;
        }

        public override bool Transform(Vector2 pos)
        {
            if (axis == EGizmoAxis.None)
                return false;

            // Both directions are measured from position_, and the angle is always taken against
            // startPos, so each call passes the total rotation since the drag began.
            Vector3 vector1 = (startPos - position_).normalized;
            Vector3 vector2 = (pos - position_).normalized;
            // Clamping keeps float error outside [-1, 1] from making Acos return NaN. Acos yields
            // 0 to 180 degrees, e.g. directions (1,0) and (0,1) give 90.
            float angle = UVSnapSettings.SnapAngle(Mathf.Rad2Deg * Mathf.Acos(Mathf.Clamp(Vector3.Dot(vector1, vector2), -1.0f, 1.0f)));
            Line2D line = new Line2D(Vector2.zero, vector1);

            // Acos loses the turning direction, so the side of vector2 relative to the line along
            // vector1 sets the sign.
            if (line.Distance(vector2) > 0.0f)
                angle = -angle;

            Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);

            if (Processor != null)
            {
                Processor(Vector3.zero, q, Vector3.one);
            }

            return true;
        }
    }
}
