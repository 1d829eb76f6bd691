/*
 * Each test starts over with Begin, draws with the helpers below, picks elements by clicking after
 * a mode key, runs one tool through Use and checks the resulting polygons by corners, normals,
 * centres and counts. Rectangle and Box end on the default tool, so the clicks that follow select
 * instead of drawing. Props reads the current tool's properties, so it works only after the Use
 * that makes that tool current, and Space commits a tool that waits for more input.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrovik.EditPloy;
using static Modeller;

/// <summary>The tools that add to, take from and tweak a model, each on a model drawn with the toolbar's tools.</summary>
public class ModellerEditTests
{
    /// <summary>
    /// Centres of the top and front faces of the 2 x 1 x 1 box most tests draw: the top is at y 1
    /// and the front at z 0.
    /// </summary>
    static readonly Vector3 Top = new Vector3(1, 1, 0.5f), Front = new Vector3(1, 0.5f, 0);

    internal static void Rectangle(Vector3 a, Vector3 b)
    {
        UModelerEditor.Instance.OnBtnRect();
        Click(a);
        Move(b);
        Click(b);
        Key(KeyCode.Space);
        EditPolyEx.SwitchToolToDefault();
    }

    /// <summary>A rectangle pulled up into a box.</summary>
    internal static void Box(Vector3 a, Vector3 b, float height)
    {
        Rectangle(a, b);
        UModelerEditor.Instance.OnBtnExtrude();
        // The extrude drag starts at the base centre, passes half the height and ends at full
        // height; for a (0,0,0), b (2,0,1) and height 1 it runs from (1,0,0.5) to (1,1,0.5).
        Vector3 c = (a + b) * 0.5f;
        Click(c);
        Move(c + Vector3.up * height * 0.5f);
        Click(c + Vector3.up * height);
        Key(KeyCode.Space);
        EditPolyEx.SwitchToolToDefault();
    }

    /// <summary>A new session's 2 x 1 x 1 box with its front top edge selected.</summary>
    internal static void BoxWithFrontTopEdgePicked()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        // Alpha2 switches to edge picking; (1,1,0) is the middle of the edge where the front face
        // meets the top.
        Key(KeyCode.Alpha2);
        Click(new Vector3(1, 1, 0));
    }

    static SimplePolygon At(Vector3 centre) { return Polygons.Single(p => Near(p.GetCenter(), centre)); }

    static T Props<T>() { return EditPolyEx.CurrentTool.Properties<T>(); }

    [Fact]
    public void BevelCutsASelectedEdgeIntoAChamfer()
    {
        BoxWithFrontTopEdgePicked();
        Use<BevelTool>();
        var bevel = Props<BevelToolProperties>();
        bevel.OnValidate();
        bevel.width = 0.2f;
        bevel.OnValidate();
        Key(KeyCode.Space);

        // The box's 6 faces plus one chamfer face make 7, all still pointing away from the box
        // centre; the front face's top edge drops from 1 to 0.8, which is 1 minus the 0.2 width.
        Assert.Equal(7, Polygons.Count);
        Assert.All(Polygons, p => Assert.True(Vector3.Dot(p.Plane.Normal, p.GetCenter() - new Vector3(1, 0.5f, 0.5f)) > 0));
        SimplePolygon chamfer = Polygons.Single(p => Mathf.Abs(p.Plane.Normal.y) > 0.1f && Mathf.Abs(p.Plane.Normal.z) > 0.1f);
        Assert.True(Near(chamfer.Plane.Normal, new Vector3(0, 1, -1).normalized));
        SimplePolygon front = Polygons.Single(p => Near(p.Plane.Normal, Vector3.back));
        Assert.Equal(0.8f, Positions(front).Max(v => v.y), 3);
    }

    [Fact]
    public void BridgeJoinsTwoFacingPolygonsWithATunnel()
    {
        Begin();
        Box(Vector3.zero, new Vector3(1, 0, 1), 1);
        Box(new Vector3(2, 0, 0), new Vector3(3, 0, 1), 1);
        // The camera looks from in front and above the gap, so the first box's right face at x 1
        // and the second's left face at x 2 are both in view for the two picks.
        Look(new Vector3(1.5f, 3, -4), new Vector3(1.5f, 0.5f, 0.5f));
        Click(new Vector3(1, 0.5f, 0.5f));
        CtrlClick(new Vector3(2, 0.8f, 0.2f));
        Assert.Equal(2, SelectedPolygons);
        Use<BridgeTool>();

        // Two boxes' 12 faces plus the 4 tunnel walls make 16; the walls are found by their
        // centres near x 1.5, between the two picked faces.
        Assert.Equal(16, Polygons.Count);
        List<SimplePolygon> walls = Polygons.Where(p => p.GetCenter().x > 1.4f && p.GetCenter().x < 1.6f).ToList();
        Assert.Equal(4, walls.Count);
        Assert.All(walls, w => Assert.True(Positions(w).All(v => Near(v, new Vector3(1, v.y, v.z)) || Near(v, new Vector3(2, v.y, v.z)))));
    }

    [Fact]
    public void CloneSpreadsCopiesOfTheSelectedPolygonAlongADraggedLine()
    {
        Begin();
        Rectangle(Vector3.zero, new Vector3(1, 0, 1));
        Click(new Vector3(0.5f, 0, 0.5f));
        Use<CloneTool>();
        Drag(new Vector3(0.5f, 0, 0.5f), new Vector3(3.5f, 0, 0.5f));
        var clone = Props<CloneToolProperties>();
        // With the drag from x 0.5 to 3.5 and 3 copies, the copies land 1 apart at 1.5, 2.5 and
        // 3.5, beside the original at 0.5; rounding to 3 places absorbs float error.
        clone.number = 3;
        clone.OnValidate();
        Key(KeyCode.Space);

        Assert.Equal(new[] { 0.5f, 1.5f, 2.5f, 3.5f }, Polygons.Select(p => p.GetCenter().x).OrderBy(x => x).Select(x => (float)System.Math.Round(x, 3)));
    }

    [Fact]
    public void DetachTakesAPolygonAwayAndFillClosesTheHole()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        EditablePoly box = EditablePoly.ActiveObj;
        Click(Top);
        Use<DetachTool>();
        // The detached top becomes a second EditablePoly, and the box keeps its other 5 faces.
        Assert.Equal(2, Object.FindObjectsOfType<EditablePoly>().Length);
        Assert.Equal(5, box.EditableMesh.GetPolygonCount());

        // Alpha4 picks whole objects; clicking the front face makes the box active again before
        // edge picking.
        Key(KeyCode.Alpha4);
        Click(Front);
        Assert.Same(box, EditablePoly.ActiveObj);
        Key(KeyCode.Alpha2);
        Click(new Vector3(1, 1, 0));
        // With the first pick, these four edge midpoints ring the hole the top left; Fill closes
        // it with a face that points up.
        CtrlClick(new Vector3(2, 1, 0.5f));
        CtrlClick(new Vector3(1, 1, 1));
        CtrlClick(new Vector3(0, 1, 0.5f));
        Use<FillTool>();

        Assert.Equal(6, Polygons.Count);
        Assert.True(Near(At(Top).Plane.Normal, Vector3.up));
    }

    [Fact]
    public void InsetOfAPolygonWithAHoleKeepsTheHole()
    {
        Begin();
        Rectangle(Vector3.zero, new Vector3(3, 0, 2));
        Rectangle(new Vector3(1, 0, 0.5f), new Vector3(2, 0, 1.5f));
        SimplePolygon ring = Polygons.Single(p => p.HasHoles());
        // The second rectangle lies inside the first, making a ring with a hole; the typed 250
        // insets the ring's outer loop by 0.25, giving the corner (0.25,0,0.25), while the hole
        // corner (1,0,0.5) stays.
        Offset(1.5f, 0.1f, "250");

        Assert.Equal(3, Polygons.Count);
        SimplePolygon inset = Polygons.Single(p => p.HasHoles() && !Positions(p).Any(v => Near(v, Vector3.zero)));
        Assert.Contains(Positions(inset), v => Near(v, new Vector3(0.25f, 0, 0.25f)));
        Assert.Contains(Positions(inset), v => Near(v, new Vector3(1, 0, 0.5f)));
    }

    [Fact]
    public void MultiPushPullRaisesEverySelectedPolygonAlongTheHelperLine()
    {
        Begin();
        Rectangle(Vector3.zero, new Vector3(1, 0, 1));
        Rectangle(new Vector3(2, 0, 0), new Vector3(3, 0, 1));
        Click(new Vector3(0.5f, 0, 0.5f));
        CtrlClick(new Vector3(2.5f, 0, 0.8f));
        Assert.Equal(2, SelectedPolygons);
        Use<PushPullMultipleTool>();
        // The helper line dragged 1 up raises both picked rectangles by 1, giving two boxes of 6
        // faces with their tops at y 1.
        Drag(new Vector3(1.5f, 0, 0.5f), new Vector3(1.5f, 1, 0.5f));
        Key(KeyCode.Space);
        EditPolyEx.SwitchToolToDefault();

        Assert.Equal(12, Polygons.Count);
        Assert.Equal(2, Polygons.Count(p => Near(p.Plane.Normal, Vector3.up) && Mathf.Abs(p.GetCenter().y - 1) < 0.01f));
    }

    [Fact]
    public void ClipKeepsWhatLiesAboveTheCutterPolygonsPlane()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Box(new Vector3(3, 0, 0), new Vector3(4, 0, 1), 0.5f);
        Click(Top);
        Use<IsolatedSelectTool>();
        Use<ClipTool>();
        // The second box, half as tall, is the cutter: clicking its top sets the plane at y 0.5.
        Click(new Vector3(3.5f, 0.5f, 0.5f));

        List<SimplePolygon> clipped = Polygons.Where(p => p.GetCenter().x < 2.5f).ToList();
        // What remains of the first box is its top and four sides centred at 0.75, halfway between
        // 0.5 and 1, with nothing below y 0.5.
        Assert.Equal(5, clipped.Count);
        Assert.Equal(0.5f, clipped.SelectMany(Positions).Min(v => v.y), 3);
        Assert.Equal(4, clipped.Count(p => Mathf.Abs(p.Plane.Normal.y) < 0.001f && Mathf.Abs(p.GetCenter().y - 0.75f) < 0.001f));
    }

    [Fact]
    public void CutAlongADraggedLineKeepsOneHalfClosed()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        // The camera faces the front, so the vertical drag at x 1 cuts the box in two; the half
        // kept is 1 wide and closed by a new face at x 1 facing along x.
        Look(new Vector3(1, 0.5f, -5), new Vector3(1, 0.5f, 0.5f));
        Use<CutTool>();
        Drag(new Vector3(1, -1, 0), new Vector3(1, 2, 0));

        Assert.Equal(6, Polygons.Count);
        Assert.Equal(1, Extent.size.x, 3);
        Assert.Contains(Polygons, p => Mathf.Abs(p.GetCenter().x - 1) < 0.001f && Mathf.Abs(p.Plane.Normal.x) > 0.999f);
    }

    [Fact]
    public void CollapseMergesASelectedEdgeIntoItsCentre()
    {
        BoxWithFrontTopEdgePicked();
        Use<CollapseTool>();

        List<Vector3> corners = Polygons.SelectMany(Positions).ToList();
        // The picked edge from (0,1,0) to (2,1,0) becomes one corner at its centre, leaving 7
        // distinct corners of the box's 8; strings are compared because faces share corners.
        Assert.Contains(corners, v => Near(v, new Vector3(1, 1, 0)));
        Assert.DoesNotContain(corners, v => Near(v, new Vector3(0, 1, 0)) || Near(v, new Vector3(2, 1, 0)));
        Assert.Equal(7, corners.Select(v => v.ToString()).Distinct().Count());
    }

    [Fact]
    public void RemoveDoublesMergesSelectedVerticesWithinTheDistance()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 0.5f);
        Click(new Vector3(1, 0.25f, 0));
        Use<RemoveDoublesTool>();

        // After the merge every corner on the front plane z 0 sits at y 0, and 5 faces remain.
        Assert.Equal(5, Polygons.Count);
        Assert.All(Polygons.SelectMany(Positions).Where(v => v.z < 0.001f), v => Assert.Equal(0, v.y, 3));
    }

    [Fact]
    public void BooleanSubtractCutsTheSecondObjectOutOfTheFirst()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        EditablePoly first = EditablePoly.ActiveObj;
        Box(new Vector3(4, 0, 0), new Vector3(5, 0, 1), 1);
        Click(new Vector3(4.5f, 1, 0.5f));
        Use<IsolatedSelectTool>();
        Use<DetachTool>();
        EditablePoly second = EditablePoly.ActiveObj;
        Assert.NotSame(first, second);
        // The move puts the second box's position at (2,0.5,1), the value the undo below restores,
        // so it overlaps the first box's back right corner from x 1.5 and z 0.5.
        second.transform.position += new Vector3(-2.5f, 0, 0.5f);

        Key(KeyCode.Alpha4);
        Click(new Vector3(2.2f, 1, 1.3f));
        CtrlClick(Front);
        Assert.Equal(2, EditPolyEx.SelectedObjects.Count);
        Use<BooleanTool>();
        Press("Subtract");

        Assert.Single(Object.FindObjectsOfType<EditablePoly>());
        Assert.Same(first, EditablePoly.ActiveObj);
        List<Vector3> corners = Polygons.SelectMany(Positions).ToList();
        // The cut leaves a notch corner at (1.5,1,0.5) and removes (2,1,1), yet the other corners
        // still reach x 2 and z 1.
        Assert.Contains(corners, v => Near(v, new Vector3(1.5f, 1, 0.5f)));
        Assert.DoesNotContain(corners, v => Near(v, new Vector3(2, 1, 1)));
        Assert.True(Near(Extent.max, new Vector3(2, 1, 1)));

        // One undo step brings back the first whole and the second where it was; redo cuts again.
        Undo();
        Assert.Contains(Polygons.SelectMany(Positions), v => Near(v, new Vector3(2, 1, 1)));
        // Ordering by whether each is the second puts first before second, so the check holds
        // whatever order the objects are found in.
        Assert.Equal(new[] { first, second }, Object.FindObjectsOfType<EditablePoly>().OrderBy(p => p == second));
        Assert.True(Near(second.transform.position, new Vector3(2, 0.5f, 1)));
        Redo();
        Assert.DoesNotContain(Polygons.SelectMany(Positions), v => Near(v, new Vector3(2, 1, 1)));
        Assert.Single(Object.FindObjectsOfType<EditablePoly>());

        // The same after a combine.
        Undo();
        Key(KeyCode.Alpha4);
        Click(new Vector3(2.2f, 1, 1.3f));
        CtrlClick(Front);
        Use<CombineTool>();
        Assert.Single(Object.FindObjectsOfType<EditablePoly>());
        Undo();
        Assert.Equal(2, Object.FindObjectsOfType<EditablePoly>().Length);
    }
}
