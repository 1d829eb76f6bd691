using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the outline of the selected object with GL lines, called from OpenGLOutLine every render
/// pass. The ray types also cast rays from the object's faces to what is around it and show each
/// distance in millimetres in an input field; typing a distance there moves the object through
/// JieGouRayline.InputValue. The drag-point type also marks the eight resize handles on the top face.
/// </summary>
public static class StrokeMgr
{
    /// <summary>
    /// STROKE: outline only. STROKE_RAY_INPUT: outline plus distance rays with input fields.
    /// STROKE_RAY_INPUT_DRAGPOINT: as STROKE_RAY_INPUT plus the resize handles.
    /// </summary>
    public enum GLType { STROKE, STROKE_RAY_INPUT, STROKE_RAY_INPUT_DRAGPOINT }

    /// <summary>
    /// Which range the distance rays cover: the default, HOME_DESIGN, casts only the four side rays
    /// from the side faces; HOME_CUSTOMIZATION (closets) also casts up and down, from the points
    /// that DrawLineWay picks.
    /// </summary>
    public enum CabinetType { HOME_DESIGN, HOME_CUSTOMIZATION }

    /// <summary>
    /// Where the rays of a HOME_CUSTOMIZATION object start: Vertex from the box corners, Edge from
    /// the face centres, Center from the box centre.
    /// </summary>
    public enum DrawLineWay { Vertex, Center, Edge }

    /// <summary>Ray names in the order JieGouRayline.InputValue knows them.</summary>
    static readonly string[] dirNames = { "forward", "right", "back", "left", "up", "down" };

    /// <summary>Handle size in world units.</summary>
    const float pointSize = 0.05f;

    static bool display = true;
    static bool showText = true;
    static Material lineMat;

    /// <summary>One distance field per ray name.</summary>
    static readonly Dictionary<string, InputUtil> inputs = new Dictionary<string, InputUtil>();

    /// <summary>The object and settings that the fields belong to, for applying a typed distance.</summary>
    static Transform currTarget;
    static CabinetType currCabinetType;
    static DrawLineWay currDrawLineWay;

    static Material LineMat
    {
        get
        {
            if (lineMat == null)
            {
                lineMat = Object.Instantiate(Resources.Load<Material>("UIComp/Bounds"));
            }
            return lineMat;
        }
    }

    /// <summary>
    /// Turns the outlines on or off; off also hides the distance fields.
    /// </summary>
    public static void Display(bool b)
    {
        display = b;
        showText = b;
        if (!b)
        {
            SetInputsActive(false);
        }
    }

    /// <summary>
    /// Removes the distance fields; the next ray outline creates them again.
    /// </summary>
    public static void Destroy()
    {
        foreach (InputUtil input in inputs.Values)
        {
            input.Active = false;
            input.Del();
        }
        inputs.Clear();
        currTarget = null;
    }

    /// <summary>
    /// Hides the distance fields until an outline is displayed again.
    /// </summary>
    public static void UnabelText()
    {
        showText = false;
        SetInputsActive(false);
    }

    static void SetInputsActive(bool b)
    {
        foreach (InputUtil input in inputs.Values)
        {
            input.Active = b;
        }
    }

    /// <summary>
    /// Draws the box of trans (its BoxCollider, else the bounds of its renderers) in color and, by
    /// type, the distance rays and the resize handles.
    /// </summary>
    public static void mStrokeCube(Transform trans, GLType type, CabinetType cabinetType, DrawLineWay lineWay, Color32 color)
    {
        if (!display || trans == null)
        {
            return;
        }
        Vector3 center, half;
        if (!GetBox(trans, out center, out half))
        {
            return;
        }
        Vector3[] c = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            c[i] = trans.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
        }

        LineMat.color = color;
        GL.PushMatrix();
        LineMat.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Color(color);
        // The 12 edges: along x, along y and along z.
        int[] edges = { 0, 1, 2, 3, 4, 5, 6, 7, 0, 2, 1, 3, 4, 6, 5, 7, 0, 4, 1, 5, 2, 6, 3, 7 };
        for (int i = 0; i < edges.Length; i += 2)
        {
            GL.Vertex(c[edges[i]]);
            GL.Vertex(c[edges[i + 1]]);
        }
        GL.End();

        if (type == GLType.STROKE_RAY_INPUT || type == GLType.STROKE_RAY_INPUT_DRAGPOINT)
        {
            DrawRays(trans, center, half, cabinetType, lineWay);
        }
        if (type == GLType.STROKE_RAY_INPUT_DRAGPOINT)
        {
            DrawDragPoints(trans, center, half);
        }
        GL.PopMatrix();
    }

    /// <summary>
    /// The box in trans's local space: the BoxCollider's, or the renderers' world bounds brought
    /// into local space.
    /// </summary>
    static bool GetBox(Transform trans, out Vector3 center, out Vector3 half)
    {
        BoxCollider box = trans.GetComponent<BoxCollider>();
        if (box != null)
        {
            center = box.center;
            half = box.size / 2;
            return true;
        }
        Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            center = half = Vector3.zero;
            return false;
        }
        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        Vector3 min = trans.InverseTransformPoint(bounds.min);
        Vector3 max = trans.InverseTransformPoint(bounds.max);
        center = (min + max) / 2;
        half = new Vector3(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y), Mathf.Abs(max.z - min.z)) / 2;
        return true;
    }

    /// <summary>
    /// Start points of the rays, local space, in dirNames order.
    /// </summary>
    static Vector3[] RayStarts(Vector3 center, Vector3 half, CabinetType cabinetType, DrawLineWay lineWay)
    {
        if (cabinetType == CabinetType.HOME_CUSTOMIZATION && lineWay == DrawLineWay.Vertex)
        {
            return new Vector3[]
            {
                center + new Vector3(half.x, half.y, half.z),
                center + new Vector3(half.x, half.y, -half.z),
                center + new Vector3(-half.x, half.y, -half.z),
                center + new Vector3(-half.x, half.y, half.z),
                center + new Vector3(half.x, half.y, half.z),
                center + new Vector3(half.x, -half.y, half.z),
            };
        }
        if (cabinetType == CabinetType.HOME_CUSTOMIZATION && lineWay == DrawLineWay.Center)
        {
            return new Vector3[] { center, center, center, center, center, center };
        }
        return new Vector3[]
        {
            center + new Vector3(0, 0, half.z),
            center + new Vector3(half.x, 0, 0),
            center + new Vector3(0, 0, -half.z),
            center + new Vector3(-half.x, 0, 0),
            center + new Vector3(0, half.y, 0),
            center + new Vector3(0, -half.y, 0),
        };
    }

    static void DrawRays(Transform trans, Vector3 center, Vector3 half, CabinetType cabinetType, DrawLineWay lineWay)
    {
        currTarget = trans;
        currCabinetType = cabinetType;
        currDrawLineWay = lineWay;

        Vector3[] starts = RayStarts(center, half, cabinetType, lineWay);
        Vector3[] dirs = { trans.forward, trans.right, -trans.forward, -trans.right, trans.up, -trans.up };
        int count = cabinetType == CabinetType.HOME_CUSTOMIZATION ? 6 : 4;
        Camera cam = Camera.main;
        Collider[] own = trans.GetComponentsInChildren<Collider>();

        GL.Begin(GL.LINES);
        for (int i = 0; i < 6; i++)
        {
            string dirName = dirNames[i];
            Vector3 start = trans.TransformPoint(starts[i]);
            RaycastHit hit = default(RaycastHit);
            if (i >= count || !RayOutside(start, dirs[i], own, out hit))
            {
                if (inputs.ContainsKey(dirName))
                {
                    inputs[dirName].Active = false;
                }
                continue;
            }
            GL.Vertex(start);
            GL.Vertex(hit.point);

            if (!showText || cam == null)
            {
                continue;
            }
            InputUtil input = GetInput(dirName);
            int mm = (int)Mathf.Round(Vector3.Distance(start, hit.point) * 1000);
            if (!input.InputField.isFocused)
            {
                input.InputText = mm.ToString();
            }
            input.LabelText = string.Empty;
            input.Position = ShareFunction.TurnToUGUI(cam.WorldToScreenPoint((start + hit.point) / 2));
            input.Active = true;
        }
        GL.End();
    }

    /// <summary>
    /// The nearest hit along the ray that is not one of the object's own colliders.
    /// </summary>
    static bool RayOutside(Vector3 start, Vector3 dir, Collider[] own, out RaycastHit nearest)
    {
        nearest = default(RaycastHit);
        bool found = false;
        foreach (RaycastHit hit in Physics.RaycastAll(start, dir, Mathf.Infinity))
        {
            if (System.Array.IndexOf(own, hit.collider) >= 0 || hit.collider.CompareTag("OperateTool"))
            {
                continue;
            }
            if (!found || hit.distance < nearest.distance)
            {
                nearest = hit;
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// The field for one ray; ending an edit applies the typed distance on that side.
    /// </summary>
    static InputUtil GetInput(string dirName)
    {
        InputUtil input;
        if (!inputs.TryGetValue(dirName, out input))
        {
            input = new InputUtil();
            input.SetParent(CommonUtils.SetCanvas());
            input.LabelText = string.Empty;
            input.InputField.name = "stroke_" + dirName;
            input.InputField.onEndEdit.AddListener(str =>
            {
                if (currTarget == null)
                {
                    return;
                }
                JieGouRayline.keyModel = JieGouRayline.KeyModel.enter;
                JieGouRayline.InputValue(str, dirName, currCabinetType, currDrawLineWay);
            });
            inputs.Add(dirName, input);
        }
        return input;
    }

    /// <summary>
    /// Small squares at the eight handles of the top face: corners and edge midpoints.
    /// </summary>
    static void DrawDragPoints(Transform trans, Vector3 center, Vector3 half)
    {
        float top = center.y + half.y;
        Vector3[] points =
        {
            new Vector3(center.x - half.x, top, center.z + half.z),
            new Vector3(center.x, top, center.z + half.z),
            new Vector3(center.x + half.x, top, center.z + half.z),
            new Vector3(center.x + half.x, top, center.z),
            new Vector3(center.x + half.x, top, center.z - half.z),
            new Vector3(center.x, top, center.z - half.z),
            new Vector3(center.x - half.x, top, center.z - half.z),
            new Vector3(center.x - half.x, top, center.z),
        };
        GL.Begin(GL.LINES);
        foreach (Vector3 local in points)
        {
            Vector3 p = trans.TransformPoint(local);
            Vector3 a = p + new Vector3(-pointSize, 0, -pointSize);
            Vector3 b = p + new Vector3(pointSize, 0, -pointSize);
            Vector3 c = p + new Vector3(pointSize, 0, pointSize);
            Vector3 d = p + new Vector3(-pointSize, 0, pointSize);
            GL.Vertex(a); GL.Vertex(b);
            GL.Vertex(b); GL.Vertex(c);
            GL.Vertex(c); GL.Vertex(d);
            GL.Vertex(d); GL.Vertex(a);
        }
        GL.End();
    }
}
