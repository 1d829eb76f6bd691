/*
 * Each draw call pairs Open with Close. Open starts a line batch only when none is running,
 * applies the active object's local-to-world matrix so positions are local to the model, and
 * reports whether it started the batch; Close ends only a batch it started. The colour is kept in
 * color_ and applied when a batch opens, so SetColor works both before and during a batch. Sizes
 * that should stay fixed on screen are derived from GetAdaptedVertexSize and the camera position
 * from GetLocalCameraPos. Labels use the immediate-mode GUI rather than GL lines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Handle-style drawing for the tools and gizmos (lines, discs, arcs, caps, boxes, labels) in
    /// the active model's local space, made of GL lines. Calls inside an open GLUtil batch add to
    /// it; other calls open a batch of their own.
    /// </summary>
    public static class DrawingUtil
    {
        /// <summary>
        /// The line colour, kept here so a batch opened later starts with it.
        /// </summary>
        static Color color_ = Color.white;

        /// <summary>
        /// Rotations whose forward points along x, y and z, for caps and arrows drawn along an
        /// axis.
        /// </summary>
        public static readonly Quaternion Xaxis = Quaternion.LookRotation(Vector3.right, Vector3.up);
        public static readonly Quaternion Yaxis = Quaternion.LookRotation(Vector3.up, Vector3.forward);
        public static readonly Quaternion Zaxis = Quaternion.identity;

        public static void SetColor(Color color)
        {
            color_ = color;
            if (GLUtil.IsDrawing)
                GLUtil.Color = color;
        }

        public static Color SelectedColor()
        {
            return GeneralSettings.instance.selectionColor;
        }

        static bool Open()
        {
            // Returns false inside an existing batch, so the matching Close leaves that batch
            // running; the outer batch's matrix then applies.
            if (GLUtil.IsDrawing)
                return false;
            GLUtil.Begin(Enums.GLType.LINES, false);
            if (EditablePoly.ActiveObj != null)
                GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);
            GLUtil.Color = color_;
            return true;
        }

        static void Close(bool opened)
        {
            if (opened)
                GLUtil.End();
        }

        public static void DrawLine(Vector3 p0, Vector3 p1)
        {
            bool opened = Open();
            GLUtil.DrawLine(p0, p1);
            Close(opened);
        }

        /// <summary>
        /// A line between two screen points (pixels), drawn on the near plane.
        /// </summary>
        public static void DrawLine2D(Vector2 p0, Vector2 p1)
        {
            Camera camera = EditPolyEx.CurrentCamera;
            if (camera == null)
                return;
            // Points are placed 0.01 beyond the near plane so they are not clipped away.
            Vector3 a = camera.ScreenToWorldPoint(new Vector3(p0.x, p0.y, camera.nearClipPlane + 0.01f));
            Vector3 b = camera.ScreenToWorldPoint(new Vector3(p1.x, p1.y, camera.nearClipPlane + 0.01f));
            // Opens its own batch rather than going through Open, so no model matrix is applied to
            // these world points.
            bool opened = !GLUtil.IsDrawing;
            if (opened)
                GLUtil.Begin(Enums.GLType.LINES, false);
            GLUtil.Color = color_;
            GLUtil.DrawLine(a, b);
            Close(opened);
        }

        /// <summary>
        /// A thick line: parallel lines spread over width pixels.
        /// </summary>
        public static void DrawAALine(float width, Vector3 p0, Vector3 p1)
        {
            bool opened = Open();
            GLUtil.DrawLine(p0, p1);
            Vector3 center = (p0 + p1) * 0.5f;
            Vector3 cam = EditorUtil.GetLocalCameraPos();
            // The offset runs across both the line and the view direction, so the extra lines sit
            // side by side on screen.
            Vector3 side = Vector3.Cross((p1 - p0).normalized, (cam - center).normalized).normalized;
            // GetAdaptedVertexSize divided by kVertexSize is the world size of one pixel at the
            // line's middle.
            float pixel = GetAdaptedVertexSize(cam, center) / Mathf.Max(EditorDecl.kVertexSize, 1.0f);
            // Extra lines go to one side in half-pixel steps: a width of 3 adds lines at 0.5 and 1
            // pixel, and a width of 1 or less draws only the base line.
            for (int i = 1; i < Mathf.CeilToInt(width); i++)
            {
                Vector3 o = side * pixel * i * 0.5f;
                GLUtil.DrawLine(p0 + o, p1 + o);
            }
            Close(opened);
        }

        /// <summary>
        /// Draws angle degrees of arc as segments chords starting from from; fillToCenter adds a
        /// spoke from the centre to each point.
        /// </summary>
        static void DrawCircle(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius, int segments, bool fillToCenter)
        {
            bool opened = Open();
            Vector3 n = normal.normalized;
            // The start direction is projected into the circle's plane; when it is zero or
            // parallel to the normal, the plane's U axis is used.
            Vector3 f = from.sqrMagnitude > 1e-12f ? (from - n * Vector3.Dot(from, n)).normalized : Vector3.zero;
            if (f.sqrMagnitude < 1e-12f)
                f = new PlaneEx(n, center).AxisU;
            Vector3 prev = center + f * radius;
            for (int i = 1; i <= segments; i++)
            {
                Vector3 p = center + Quaternion.AngleAxis(angle * i / segments, n) * f * radius;
                GLUtil.DrawLine(prev, p);
                if (fillToCenter)
                    GLUtil.DrawLine(center, p);
                prev = p;
            }
            Close(opened);
        }

        public static void DrawWireDisc(Vector3 pos, Vector3 normal, float radius)
        {
            DrawCircle(pos, normal, Vector3.zero, 360.0f, radius, 48, false);
        }

        /// <summary>
        /// An arc of angle degrees from the from direction, filled with spokes to the centre.
        /// </summary>
        public static void DrawSolidArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
        {
            // One segment per 5 degrees, clamped to 1 to 72: 90 degrees gives 18 segments and a
            // full turn gives 72.
            int segments = Mathf.Clamp(Mathf.CeilToInt(Mathf.Abs(angle) / 5.0f), 1, 72);
            DrawCircle(center, normal, from, angle, radius, segments, true);
        }

        /// <summary>
        /// A small square facing the camera.
        /// </summary>
        public static void DrawDotCap(Vector3 pos, Quaternion rotation, float size)
        {
            Vector3 cam = EditorUtil.GetLocalCameraPos();
            Vector3 toCam = (cam - pos).normalized;
            // A camera exactly at pos gives a zero vector, so a fixed facing replaces it.
            if (toCam.sqrMagnitude < 1e-12f)
                toCam = Vector3.back;
            PlaneEx plane = new PlaneEx(toCam, pos);
            Vector3 u = plane.AxisU * size * 0.5f;
            Vector3 v = plane.AxisV * size * 0.5f;
            bool opened = Open();
            GLUtil.DrawLine(pos - u - v, pos + u - v);
            GLUtil.DrawLine(pos + u - v, pos + u + v);
            GLUtil.DrawLine(pos + u + v, pos - u + v);
            GLUtil.DrawLine(pos - u + v, pos - u - v);
            Close(opened);
        }

        /// <summary>
        /// A cone whose tip points along rotation * forward.
        /// </summary>
        public static void DrawCap(Vector3 pos, Quaternion rotation, float size)
        {
            Vector3 dir = rotation * Vector3.forward;
            Vector3 tip = pos + dir * size * 0.5f;
            Vector3 baseCenter = pos - dir * size * 0.5f;
            PlaneEx plane = new PlaneEx(dir, baseCenter);
            bool opened = Open();
            Vector3 prev = Vector3.zero;
            // Thirteen points in 30 degree steps close the base ring at 360; each one is joined to
            // the tip to form the cone's sides.
            for (int i = 0; i <= 12; i++)
            {
                Vector3 p = baseCenter + Quaternion.AngleAxis(30.0f * i, dir) * plane.AxisU * size * 0.35f;
                GLUtil.DrawLine(p, tip);
                if (i > 0)
                    GLUtil.DrawLine(prev, p);
                prev = p;
            }
            Close(opened);
        }

        /// <summary>
        /// An arrow of length size along rotation * forward with a cap at its end.
        /// </summary>
        public static void DrawArrowCap(Vector3 pos, Quaternion rotation, float size)
        {
            Vector3 dir = rotation * Vector3.forward;
            // The shaft stops at 0.9 × size, where the cap is centred; the cap is 0.2 × size long,
            // so its tip reaches size.
            DrawLine(pos, pos + dir * size * 0.9f);
            DrawCap(pos + dir * size * 0.9f, rotation, size * 0.2f);
        }

        public static void DrawCube(Vector3 pos, float size)
        {
            Vector3 h = Vector3.one * size * 0.5f;
            Vector3[] c = new Vector3[8];
            // Bits 0, 1 and 2 of i pick the x, y and z sign of each corner.
            for (int i = 0; i < 8; i++)
                c[i] = pos + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
            bool opened = Open();
            for (int i = 0; i < 8; i++)
                for (int b = 0; b < 3; b++)
                {
                    // Each edge joins a corner to the one with one more bit set, so it is drawn
                    // once from the lower corner: 12 lines from 24 corner-bit pairs.
                    int j = i | (1 << b);
                    if (j != i)
                        GLUtil.DrawLine(c[i], c[j]);
                }
            Close(opened);
        }

        public static void DrawSphere(Vector3 pos, float radius)
        {
            DrawCircle(pos, Vector3.up, Vector3.zero, 360.0f, radius, 32, false);
            DrawCircle(pos, Vector3.right, Vector3.zero, 360.0f, radius, 32, false);
            DrawCircle(pos, Vector3.forward, Vector3.zero, 360.0f, radius, 32, false);
        }

        /// <summary>
        /// A filled quad (hatched with lines in the fill colour) with an outline.
        /// </summary>
        public static void DrawSolidRectangle(Vector3[] vertices, Color fill, Color line)
        {
            if (vertices == null || vertices.Length < 4)
                return;
            bool opened = Open();
            GLUtil.Color = fill;
            // Seven hatch lines at eighths between edge 0–1 and edge 3–2 stand in for a fill.
            for (int i = 1; i < 8; i++)
            {
                float t = i / 8.0f;
                GLUtil.DrawLine(Vector3.Lerp(vertices[0], vertices[1], t), Vector3.Lerp(vertices[3], vertices[2], t));
            }
            GLUtil.Color = line;
            for (int i = 0; i < 4; i++)
                GLUtil.DrawLine(vertices[i], vertices[(i + 1) % 4]);
            // Puts the shared colour back for later calls in the same batch.
            GLUtil.Color = color_;
            Close(opened);
        }

        public static void DrawPolygonEdges(SimplePolygon polygon, float offset)
        {
            bool opened = Open();
            GLUtil.DrawPolygonEdges(polygon, offset);
            Close(opened);
        }

        /// <summary>
        /// Vertex boxes at the positions; the highlighted index is drawn in the selection colour.
        /// </summary>
        public static void DrawPositions(List<Vector3> positions, int highlight, bool depthTest)
        {
            if (positions == null)
                return;
            Vector3 cam = EditorUtil.GetLocalCameraPos();
            // The current colour is saved and restored so the highlight does not leak into later
            // drawing; an index outside the list highlights nothing.
            Color c = color_;
            for (int i = 0; i < positions.Count; i++)
            {
                SetColor(i == highlight ? SelectedColor() : c);
                DrawDotCap(positions[i], Quaternion.identity, GetAdaptedVertexSize(cam, positions[i]));
            }
            SetColor(c);
        }

        /// <summary>
        /// A label at a local position, drawn with the GUI (during OnGUI).
        /// </summary>
        public static void DrawText(Vector3 pos, string text, Color color, int size)
        {
            DrawLabel(pos, text, color, null, size);
        }

        public static void DrawTextAgainstBackground(Vector3 pos, string text, Color background, int size)
        {
            DrawLabel(pos, text, Color.white, background, size);
        }

        static void DrawLabel(Vector3 pos, string text, Color color, Color? background, int size)
        {
            Camera camera = EditPolyEx.CurrentCamera;
            if (camera == null || string.IsNullOrEmpty(text))
                return;
            Vector3 world = EditablePoly.ActiveObj != null ? EditablePoly.ActiveObj.transform.localToWorldMatrix.MultiplyPoint(pos) : pos;
            Vector3 screen = camera.WorldToScreenPoint(world);
            // Points behind the camera have negative z and are skipped.
            if (screen.z < 0)
                return;
            GUIStyle style = new GUIStyle();
            style.fontSize = size;
            style.normal.textColor = color;
            // A rough box from font size and character count: size 12 with the text 10.5 gives 12
            // × 4 × 0.7 + 8 = 41.6 by 18 pixels.
            float width = size * text.Length * 0.7f + 8;
            float height = size + 6;
            // GUI y runs down from the top while screen y runs up from the bottom, hence the flip.
            Rect rect = new Rect(screen.x - width * 0.5f, Screen.height - screen.y - height * 0.5f, width, height);
            if (background.HasValue)
            {
                Color old = GUI.color;
                GUI.color = background.Value;
                GUI.Box(rect, GUIContent.none);
                GUI.color = old;
            }
            GUI.Label(rect, text, style);
        }

        /// <summary>
        /// World size of a vertex box at pos that looks kVertexSize pixels large from cam.
        /// </summary>
        public static float GetAdaptedVertexSize(Vector3 cam, Vector3 pos)
        {
            float dist = Vector3.Distance(cam, pos);
            // Grows linearly with distance, so twice as far gives twice the world size and the
            // same size on screen.
            return EditorDecl.kVertexSize * 2.0f * dist / EditorUtil.GetScreenSize();
        }
    }
}
