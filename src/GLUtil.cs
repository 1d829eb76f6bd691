using UnityEngine;

/// <summary>
/// Immediate-mode drawing with one shared vertex-coloured material. Begin and End bracket a
/// GL.Begin/GL.End pair inside a pushed matrix, so a caller may multiply its own matrix in between.
/// </summary>
public static class GLUtil
{
    private static Material material;

    /// <summary>
    /// Values of the "_ZTest" property of the built-in coloured shader: LessEqual tests against
    /// depth, Always draws over everything.
    /// </summary>
    private const int ZTestLessEqual = 4;
    private const int ZTestAlways = 8;

    /// <summary>
    /// True between Begin and End, so helpers can add to an open batch instead of opening one.
    /// </summary>
    public static bool IsDrawing { get; private set; }

    /// <summary>
    /// Vertex-coloured material on the built-in "Hidden/Internal-Colored" shader, made on first
    /// use.
    /// </summary>
    public static Material Material
    {
        get
        {
            if (material == null)
            {
                material = new Material(Shader.Find("Hidden/Internal-Colored"));
                material.hideFlags = HideFlags.HideAndDontSave;
            }
            return material;
        }
    }

    /// <summary>
    /// Colour of the vertices that follow, until it is set again.
    /// </summary>
    public static Color Color
    {
        set { GL.Color(value); }
    }

    /// <summary>
    /// Starts a primitive of the given type with the shared material. depthTest false draws the
    /// lines over the scene instead of letting nearer geometry hide them.
    /// </summary>
    public static void Begin(Enums.GLType type, bool depthTest)
    {
        Material.SetInt("_ZTest", depthTest ? ZTestLessEqual : ZTestAlways);
        Material.SetPass(0);
        GL.PushMatrix();
        GL.Begin((int)type);
        IsDrawing = true;
    }

    public static void End()
    {
        GL.End();
        GL.PopMatrix();
        IsDrawing = false;
    }

    /// <summary>
    /// One segment; call between Begin(LINES) and End.
    /// </summary>
    public static void DrawLine(Vector3 from, Vector3 to)
    {
        GL.Vertex(from);
        GL.Vertex(to);
    }

    /// <summary>
    /// The edges of a modeller polygon, lifted by offset along its normal so the face does not
    /// hide them; call between Begin(LINES) and End.
    /// </summary>
    public static void DrawPolygonEdges(Zenrovik.EditPloy.SimplePolygon polygon, float offset)
    {
        if (polygon == null)
            return;
        Vector3 lift = polygon.Plane != null ? polygon.Plane.Normal * offset : Vector3.zero;
        for (int i = 0; i < polygon.GetEdgeCount(); i++)
        {
            Zenrovik.EditPloy.Edge edge = polygon.GetPureEdge(i);
            DrawLine(edge.p0 + lift, edge.p1 + lift);
        }
    }
}
