/*
 * Drives UModelerEditor's toolbar entry points through the Modeller helpers, which move the
 * pointer to world points projected through the camera, press keys and run a frame after each
 * step. The model is then read back through Polygons, Extent, Shown and Fields. Each test calls
 * Begin first, so it starts from an empty model with no undo history. Several tests use Rectangle
 * to lay down the 2 m by 1 m base polygon from O to Far. Positions are compared with Near's 1 mm
 * tolerance, and undo and redo are checked by stepping the history one job at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrovik.EditPloy;
using static Modeller;

/// <summary>The modeller's toolbar jobs (UModelerEditor's entry points), driven with the mouse and keys.</summary>
public class ModellerToolbarTests
{
    /// <summary>
    /// O and Far are opposite corners of the ground-plane (y = 0) rectangle the tests draw, so its
    /// other two corners are (0,0,1) and (2,0,0).
    /// </summary>
    static readonly Vector3 O = Vector3.zero, Far = new Vector3(2, 0, 1);

    /// <summary>
    /// Starts the rectangle tool and clicks the first corner. It moves to b before the second
    /// click, so the tool sees the pointer there while drawing. It then presses Space, as every
    /// drawing test here does after its last click.
    /// </summary>
    static void Rectangle(Vector3 a, Vector3 b)
    {
        UModelerEditor.Instance.OnBtnRect();
        Click(a);
        Move(b);
        Click(b);
        Key(KeyCode.Space);
    }

    /// <summary>
    /// The vertex count must match exactly. Each expected corner then only needs some vertex within
    /// 1 mm, so vertex order and start vertex don't matter; two equal entries in corners would both
    /// pass against one vertex.
    /// </summary>
    static void AssertCorners(SimplePolygon polygon, params Vector3[] corners)
    {
        List<Vector3> positions = Positions(polygon);
        Assert.Equal(corners.Length, positions.Count);
        foreach (Vector3 c in corners)
            Assert.Contains(positions, p => Near(p, c));
    }

    [Fact]
    public void FreeDrawClosesALoopIntoAPolygonAndKeepsAnOpenLine()
    {
        Begin();
        UModelerEditor.Instance.OnToggFreeDraw();
        // The fifth click returns to O, which closes a loop with four distinct corners. The two
        // later clicks make a line that stays open, so the model holds one closed and one open
        // polygon.
        Clicks(O, new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1), O);
        Key(KeyCode.Space);
        Clicks(new Vector3(3, 0, 0), new Vector3(4, 0, 0));
        Key(KeyCode.Space);

        SimplePolygon square = Polygons.Single(p => !p.IsOpen());
        AssertCorners(square, O, new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(0, 0, 1));
        AssertCorners(Polygons.Single(p => p.IsOpen()), new Vector3(3, 0, 0), new Vector3(4, 0, 0));

        // In the house's top view, with no house surface picked yet, the line still follows the clicks.
        Enums.ViewType view = EnumList.viewMode;
        // viewMode is global state. It is put back in finally so that a failed step can't leave
        // later tests in the top view.
        EnumList.viewMode = Enums.ViewType.Top;
        try
        {
            Clicks(new Vector3(3, 0, 2), new Vector3(4, 0, 2));
            Key(KeyCode.Space);
        }
        finally { EnumList.viewMode = view; }
        // The line drawn in the top view is a second open polygon beside the first, giving two.
        Assert.Equal(2, Polygons.Count(p => p.IsOpen()));
    }

    [Fact]
    public void TwoClicksDrawARectangle()
    {
        Begin();
        Rectangle(O, Far);

        // Two clicks at opposite corners fix all four corners. The shown mesh splits the quad into
        // two triangles: six indices divided by three.
        AssertCorners(Polygons.Single(), O, new Vector3(0, 0, 1), Far, new Vector3(2, 0, 0));
        Assert.Equal(2, Shown.triangles.Length / 3);
    }

    [Fact]
    public void DraggingFromACentreDrawsADisk()
    {
        Begin();
        UModelerEditor.Instance.OnDisk();
        // The drag from the centre out to (1,0,0) sets a radius of 1, so every rim vertex must lie
        // 1 from the origin, within 1 mm.
        Drag(O, new Vector3(1, 0, 0));
        Key(KeyCode.Space);

        List<Vector3> rim = Positions(Polygons.Single());
        Assert.True(rim.Count >= 8);
        Assert.All(rim, p => Assert.InRange(p.magnitude, 0.999f, 1.001f));
    }

    [Fact]
    public void AnArcRunsThroughItsThirdPoint()
    {
        Begin();
        UModelerEditor.Instance.OnArc();
        // The drag sets the chord from (-1,0,0) to (1,0,0). The third point (0,0,1) lies on the
        // unit circle through both ends, so every arc point has magnitude 1 and the highest z is
        // 1.
        Drag(new Vector3(-1, 0, 0), new Vector3(1, 0, 0));
        Move(new Vector3(0, 0, 1));
        Click(new Vector3(0, 0, 1));
        Key(KeyCode.Space);

        SimplePolygon arc = Polygons.Single();
        Assert.True(arc.IsOpen());
        List<Vector3> points = Positions(arc);
        Assert.Contains(points, p => Near(p, new Vector3(-1, 0, 0)));
        Assert.Contains(points, p => Near(p, new Vector3(1, 0, 0)));
        Assert.All(points, p => Assert.InRange(p.magnitude, 0.999f, 1.001f));
        Assert.InRange(points.Max(p => p.z), 0.99f, 1.001f);
    }

    [Fact]
    public void PullingARectangleUpOneMetreMakesAClosedBoxAndEachStepUndoes()
    {
        Begin();
        Rectangle(O, Far);
        UModelerEditor.Instance.OnBtnExtrude();
        // The rectangle is picked at its centre (1,0,0.5) and pulled from y 0 to y 1, so the bar's
        // field reads 1000, one metre in mm.
        Click(new Vector3(1, 0, 0.5f));
        Move(new Vector3(1, 0.5f, 0.5f));
        Click(new Vector3(1, 1, 0.5f));
        Assert.Contains(new KeyValuePair<string, string>("厚度", "1000"), Fields());
        Key(KeyCode.Space);

        // The 2 by 1 by 1 box has a top, a bottom and four sides, six polygons. At two triangles
        // per quad that makes twelve triangles.
        Assert.Equal(6, Polygons.Count);
        Assert.True(Near(Extent.min, O) && Near(Extent.max, new Vector3(2, 1, 1)));
        Assert.Equal(12, Shown.triangles.Length / 3);

        // The first undo takes back the extrusion and the second the rectangle; redo replays them
        // in the same order.
        Undo();
        Assert.Single(Polygons);
        Undo();
        Assert.Empty(Polygons);
        Redo();
        Assert.Single(Polygons);
        Redo();
        Assert.Equal(6, Polygons.Count);
    }

    [Fact]
    public void OffsetInsetsInwardAndGrowsOutward()
    {
        Begin();
        Rectangle(O, Far);
        // Pulled inside the rectangle to z 0.1 with 200 typed, the inset is 0.2 m. The inner
        // corners are 0.2 in from each side, spanning x 0.2 to 1.8 and z 0.2 to 0.8. The ring
        // between the inset and the old outline is a polygon with a hole, and its outer loop still
        // reaches Far.
        Offset(1, 0.1f, "200");

        Assert.Equal(2, Polygons.Count);
        SimplePolygon inner = Polygons.Single(p => !p.HasHoles());
        AssertCorners(inner, new Vector3(0.2f, 0, 0.2f), new Vector3(0.2f, 0, 0.8f), new Vector3(1.8f, 0, 0.8f), new Vector3(1.8f, 0, 0.2f));
        Assert.True(Polygons.Single(p => p.HasHoles()).Segments.GetOutsideLoop().vertices.Any(v => Near(v.pos, Far)));

        Begin();
        Rectangle(O, Far);
        // Pulled outside to z -0.1 with -200 typed, the original polygon stays and a 0.2 m ring
        // grows around it. The extent becomes 2 + 2×0.2 = 2.4 by 1 + 2×0.2 = 1.4.
        Offset(1, -0.1f, "-200");

        Assert.Equal(2, Polygons.Count);
        AssertCorners(Polygons.Single(p => !p.HasHoles()), O, new Vector3(0, 0, 1), Far, new Vector3(2, 0, 0));
        Assert.True(Near(Extent.size, new Vector3(2.4f, 0, 1.4f)));
    }

    [Fact]
    public void AnAuxiliaryLineFromAnEdgeShowsItsDistance()
    {
        Begin();
        Rectangle(O, Far);
        UModelerEditor.Instance.OnAuxiliary();
        // The first click is on the z = 0 edge's midpoint. Moving half a metre off that edge makes
        // the bar show 500 mm before the second click places the line.
        Click(new Vector3(1, 0, 0));
        Move(new Vector3(1, 0, 0.5f));
        Assert.Contains(new KeyValuePair<string, string>("距离", "500"), Fields());
        Click(new Vector3(1, 0, 0.5f));

        AuxiliaryProperties line = Auxiliary.auxiliarys.Single();
        Assert.True(Near(line.transform.position, new Vector3(1, 0, 0.5f)));
        Assert.NotNull(line.GetComponent<BoxCollider>());
    }

    [Fact]
    public void TheRulerShowsTheMeasuredLength()
    {
        Begin();
        UModelerEditor.Instance.OnRuler();
        Click(O);
        // The bar and the drawn Visual_rect label already show 1.5 m as 1500 while the pointer is
        // still moving, with no second click.
        Move(new Vector3(1.5f, 0, 0));

        Assert.Contains(new KeyValuePair<string, string>("距离", "1500"), Fields());
        Assert.Equal("1500mm", Object.FindObjectsOfType<DrawInput>().Single(d => d.name.StartsWith("Visual_rect")).text);
    }

    [Fact]
    public void TheMaterialBrushPaintsAPolygonWithThePickedMaterial()
    {
        Begin();
        Rectangle(O, new Vector3(1, 0, 1));
        Rectangle(new Vector3(2, 0, 0), new Vector3(3, 0, 1));
        GameObject model = EditablePoly.ActiveObj.gameObject;
        var tex = new Texture2D(4, 4);
        // Only the first rectangle is painted, directly through MatsUtil.SetMat, so its MatID
        // differs from the second's before the brush is used.
        MatsUtil.SetMat(new MatInfoEx(new List<Texture> { tex }, model, Enums.YZ_type.ProgramTex, Enums.AlignmentType.LeftUp, 0, 0, 0, 1, 0.6f, 0.6f, tex), model, Polygons[0]);
        int painted = Polygons[0].MatID;
        Assert.NotEqual(painted, Polygons[1].MatID);

        UModelerEditor.Instance.OnBrush();
        // The brush picks up the material by clicking the first rectangle's centre, then applies
        // it by clicking the second's centre. Undo puts the second polygon's old MatID back.
        Click(new Vector3(0.5f, 0, 0.5f));
        Click(new Vector3(2.5f, 0, 0.5f));

        Assert.Equal(painted, Polygons[1].MatID);
        Assert.Equal(2, Shown.subMeshCount);
        Undo();
        Assert.NotEqual(painted, Polygons[1].MatID);
    }

    [Fact]
    public void ClicksSelectPolygonsEdgesAndVerticesAndUndoRestoresTheSelection()
    {
        Begin();
        Rectangle(O, Far);
        EditPolyEx.SwitchToolToDefault();
        // A click inside the rectangle with the default tool selects the polygon. Key 2 then
        // switches to selecting edges and key 1 to selecting vertices, as the asserted selections
        // show.
        Click(new Vector3(1, 0, 0.5f));
        Assert.Equal(1, SelectedPolygons);

        Key(KeyCode.Alpha2);
        Click(new Vector3(1, 0, 0));
        Edge edge = EditPolyEx.SelectedElements.GetEdgeList().Single();
        // The clicked edge runs from O to (2,0,0), so its ends sum to (2,0,0) whichever order they
        // come in.
        Assert.True(Near(edge.p0 + edge.p1, new Vector3(2, 0, 0)));

        Key(KeyCode.Alpha1);
        Click(Far);
        Assert.True(Near(EditPolyEx.SelectedElements.GetVertexList().Single().pos, Far));

        // Undo clears the vertex selection and redo restores it, so selection changes are steps in
        // the undo history.
        Undo();
        Assert.Equal(0, SelectedVertices);
        Redo();
        Assert.Equal(1, SelectedVertices);
    }
}
