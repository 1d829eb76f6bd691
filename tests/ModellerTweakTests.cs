/*
 * Drives the polygon modeller through simulated input to check its tweak, selection, transform and
 * utility tools on small drawn shapes. Each test calls Begin, builds geometry with Box or
 * Rectangle from the static imports, switches tool with Use or a key, clicks world points, and
 * then asserts on Polygons, the selection count, the shown mesh or the object's transform. The
 * active model, the current tool and the selection are global editor state that every helper reads
 * and writes. For that reason each test starts with Begin before it draws anything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrovik.EditPloy;
using static Modeller;
using static ModellerEditTests;

/// <summary>Tweaking, selecting and transforming a drawn model, and the misc tools.</summary>
public class ModellerTweakTests
{
    /// <summary>
    /// Box(zero, (2,0,1), 1) gives a box spanning x 0..2, y 0..1 and z 0..1. Top, at (1,1,0.5), is
    /// the centre of its top face and Front, at (1,0.5,0), is the centre of its z = 0 face, so a
    /// click on either picks exactly that face.
    /// </summary>
    static readonly Vector3 Top = new Vector3(1, 1, 0.5f), Front = new Vector3(1, 0.5f, 0);

    /// <summary>
    /// Reads the properties of whichever tool is current, so it must come after the Use that
    /// activates the tool whose properties type T is.
    /// </summary>
    static T Props<T>() { return EditPolyEx.CurrentTool.Properties<T>(); }

    [Fact]
    public void InvertFaceFlipsTheSelectedPolygon()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Click(Top);
        Key(KeyCode.H);

        // Flipping the top face turns its normal from up to down. With the bottom face already
        // facing down, exactly two polygons then face down and none faces up.
        Assert.Equal(2, Polygons.Count(p => Near(p.Plane.Normal, Vector3.down)));
        Assert.DoesNotContain(Polygons, p => Near(p.Plane.Normal, Vector3.up));
    }

    [Fact]
    public void ASmoothingGroupAveragesTheNormalsOfItsPolygons()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Use<SmoothingGroupTool>();
        Click(Top);
        // A ctrl-click adds the front face (1,0.5,0) to the top face, so Add Group puts both
        // polygons into group 0.
        CtrlClick(new Vector3(1, 0.5f, 0));
        Press("Add Group");

        Assert.Equal(2, Modeller.Model.smoothingGroups.GetSmoothingGroup(0).GetPolygonCount());
        // The top and front faces share the edge along y = 1, z = 0. Averaging their normals, up
        // (0,1,0) and toward -z (0,0,-1), gives (0,1,-1) normalised, about (0, 0.707, -0.707). The
        // shown mesh must carry that normal on a vertex at corner (2,1,0).
        Vector3 shared = new Vector3(0, 1, -1).normalized;
        Mesh shown = Shown;
        Assert.Contains(Enumerable.Range(0, shown.vertexCount), i => Near(shown.vertices[i], new Vector3(2, 1, 0)) && Near(shown.normals[i], shared));
    }

    [Fact]
    public void ShiftClickPaintsTheVerticesUnderTheBrush()
    {
        Begin();
        Rectangle(Vector3.zero, new Vector3(2, 0, 1));
        Use<VertexColorTool>();
        Props<VertexColorToolProperties>().color = Color.red;
        // The click at (0.02,0,0.02) lands right next to the corner at the origin and far from the
        // corner (2,0,1). Only the near vertex must turn red, and the red must also reach the
        // displayed mesh's colours.
        Hold(KeyCode.LeftShift, () => Click(new Vector3(0.02f, 0, 0.02f)));

        Assert.Equal(Color.red, Polygons[0].GetVertex(Polygons[0].FindVertexIndex(Vector3.zero)).color);
        Assert.NotEqual(Color.red, Polygons[0].GetVertex(Polygons[0].FindVertexIndex(new Vector3(2, 0, 1))).color);
        Assert.Contains(Color.red, Shown.colors);
    }

    [Fact]
    public void CombineMergesTwoAdjacentPolygons()
    {
        Begin();
        Rectangle(Vector3.zero, new Vector3(1, 0, 1));
        Rectangle(new Vector3(1, 0, 0), new Vector3(2, 0, 1));
        // The click selects the left square and the ctrl-click adds the right one. CombineTool
        // acts as soon as it is used, joining them across their shared edge at x = 1 into one
        // polygon whose bounds run from (0,0,0) to (2,0,1).
        Click(new Vector3(0.5f, 0, 0.5f));
        CtrlClick(new Vector3(1.5f, 0, 0.8f));
        Use<CombineTool>();

        SimplePolygon merged = Polygons.Single();
        Assert.True(Near(merged.Aabb.min, Vector3.zero) && Near(merged.Aabb.max, new Vector3(2, 0, 1)));
    }

    [Fact]
    public void SnapPutsAPolygonsPivotOnATargetVertex()
    {
        Begin();
        Box(Vector3.zero, new Vector3(1, 0, 1), 1);
        Rectangle(new Vector3(3, 0, 0), new Vector3(4, 0, 1));
        // Selects the lone rectangle at x 3..4. The SnapTool then takes two of its corners and
        // finishes with a click on the box corner (1,1,0).
        Click(new Vector3(3.5f, 0, 0.5f));
        Use<SnapTool>();
        Click(new Vector3(3, 0, 0));
        Click(new Vector3(4, 0, 0));
        Move(new Vector3(1, 1, 0));
        Click(new Vector3(1, 1, 0));

        // The box is a unit cube, so every box face's centre lies 0.5 from (0.5,0.5,0.5). The
        // moved quad is therefore the only four-vertex polygon whose centre is farther away than
        // 0.6.
        SimplePolygon moved = Polygons.Single(p => p.GetVertexCount() == 4 && !Near(p.GetCenter(), new Vector3(0.5f, 0.5f, 0.5f), 0.6f));
        Assert.Contains(Positions(moved), v => Near(v, new Vector3(1, 1, 0)));
        // No vertex may remain beyond x = 2.5, which shows the rectangle left x 3..4 entirely
        // instead of gaining a copy.
        Assert.DoesNotContain(Polygons.SelectMany(Positions), v => v.x > 2.5f);
    }

    [Fact]
    public void AlignMovesTheSelectedVerticesToTheirMaximum()
    {
        Begin();
        // Free draw lets Clicks trace a quadrilateral point by point, closed by returning to the
        // origin. Space then ends the drawing, leaving a single polygon.
        UModelerEditor.Instance.OnToggFreeDraw();
        Clicks(Vector3.zero, new Vector3(2, 0, 0), new Vector3(1.5f, 0, 1), new Vector3(0, 0, 1), Vector3.zero);
        Key(KeyCode.Space);
        Use<VertexTool>();
        Click(new Vector3(2, 0, 0));
        CtrlClick(new Vector3(1.5f, 0, 1));
        Use<AlignTool>();
        var align = Props<AlignToolProperties>();
        // Aligning on X at Max moves both selected vertices to the larger of their x values, 2.
        // Corner (1.5,0,1) therefore becomes (2,0,1) while z stays the same.
        align.axis = EAlignAxis.X;
        align.location = EAlignLocation.Max;
        Press("Align");

        Assert.Contains(Positions(Polygons.Single()), v => Near(v, new Vector3(2, 0, 1)));
        Assert.DoesNotContain(Positions(Polygons.Single()), v => Near(v, new Vector3(1.5f, 0, 1)));
    }

    [Fact]
    public void SelectAllThenAgainSelectsNothing()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Use<SelectAllTool>();
        // A box has six faces. The first use selects all six and the second use on a full
        // selection clears it.
        Assert.Equal(6, SelectedPolygons);
        Use<SelectAllTool>();
        Assert.Equal(0, SelectedPolygons);
    }

    [Fact]
    public void InvertSelectsTheOtherPolygons()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Click(Top);
        Use<InvertSelectTool>();
        // One of six faces is selected, so inverting leaves the other five and excludes the top
        // face.
        Assert.Equal(5, SelectedPolygons);
        Assert.DoesNotContain(EditPolyEx.SelectedElements.GetPolygonList(), p => Near(p.GetCenter(), Top));
    }

    [Fact]
    public void IsolatedSelectsTheConnectedPolygonsOnly()
    {
        Begin();
        Box(Vector3.zero, new Vector3(1, 0, 1), 1);
        Box(new Vector3(3, 0, 0), new Vector3(4, 0, 1), 1);
        // Clicks the top of the first box, the unit cube at x 0..1. The second box at x 3..4
        // shares no edges with it, so isolated select must stop at the first box's six faces, all
        // centred below x = 2.
        Click(new Vector3(0.5f, 1, 0.5f));
        Use<IsolatedSelectTool>();
        Assert.Equal(6, SelectedPolygons);
        Assert.All(EditPolyEx.SelectedElements.GetPolygonList(), p => Assert.True(p.GetCenter().x < 2));
    }

    [Fact]
    public void LoopGoesOnAcrossQuadsAroundTheBox()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Click(Front);
        // The second pick lies on the top face, so the loop runs front, top, back and bottom. All
        // four have normals with x = 0, so neither end cap (normal ±x) joins the loop.
        CtrlClick(new Vector3(1, 1, 0.8f));
        Use<LoopSelectTool>();
        Assert.Equal(4, SelectedPolygons);
        Assert.All(EditPolyEx.SelectedElements.GetPolygonList(), p => Assert.Equal(0, p.Plane.Normal.x, 3));
    }

    [Fact]
    public void RingSelectsTheEdgesAcrossTheQuads()
    {
        BoxWithFrontTopEdgePicked();
        Use<RingSelectTool>();
        List<Edge> ring = EditPolyEx.SelectedElements.GetEdgeList();
        // Edges are counted by centre, so an edge listed more than once counts once. The four
        // distinct edges each span the box's full 2 units in x, so the ring runs along the long
        // edges around the box.
        Assert.Equal(4, ring.Select(e => e.GetCenter().ToString()).Distinct().Count());
        Assert.All(ring, e => Assert.Equal(2, Mathf.Abs(e.p1.x - e.p0.x), 3));
    }

    [Fact]
    public void TheVertexToolsGizmoMovesAVertex()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        // The camera looks from the front-left above, so the gizmo's handles are visible on
        // screen.
        Look(new Vector3(-3, 5, -6), new Vector3(1, 0.5f, 0.5f));
        Key(KeyCode.Alpha1);
        Click(new Vector3(2, 1, 0));
        Gizmo gizmo = GizmoHandler.gizmo;
        Assert.Equal(EGizmoType.Translation, gizmo.GetType());
        // A point at 0.8 of the gizmo size along axis 1 lies on that axis's handle. Dragging by
        // exactly one axis length moves the vertex by that vector, so the corner must end at
        // (2,1,0) + axis and leave no vertex behind at (2,1,0).
        Vector3 axis = gizmo.GetAxis(1), handle = gizmo.position + axis * gizmo.size * 0.8f;
        Drag(handle, handle + axis);
        Key(KeyCode.Space);

        List<Vector3> corners = Polygons.SelectMany(Positions).ToList();
        Assert.Contains(corners, v => Near(v, new Vector3(2, 1, 0) + axis, 0.01f));
        Assert.DoesNotContain(corners, v => Near(v, new Vector3(2, 1, 0), 0.01f));
    }

    [Fact]
    public void TheRotationGizmoTurnsTheSelection()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Look(new Vector3(-3, 5, -6), new Vector3(1, 0.5f, 0.5f));
        Use<SelectAllTool>();
        Key(KeyCode.E);
        Gizmo gizmo = GizmoHandler.gizmo;
        Assert.Equal(EGizmoType.Rotate, gizmo.GetType());
        // toCamera is the horizontal direction from the gizmo toward the camera. from and to are
        // two points on a circle of radius 0.75 × gizmo size, 90 degrees apart about the up axis,
        // so the drag turns the selection a quarter turn about Y.
        Vector3 toCamera = Vector3.ProjectOnPlane(View.transform.position - gizmo.position, Vector3.up).normalized;
        float radius = gizmo.size * 0.75f;
        Vector3 from = gizmo.position + toCamera * radius, to = gizmo.position + Quaternion.AngleAxis(90, Vector3.up) * toCamera * radius;
        Move(from);
        Down();
        // The extra move through the midpoint gives the drag a position between the two ends, so
        // the rotation follows the arc rather than a single jump.
        Move(Vector3.Lerp(from, to, 0.5f));
        Move(to);
        Up();
        Key(KeyCode.Space);

        // Turning the 2 × 1 × 1 box a quarter turn about its centre (1,0.5,0.5) swaps its x and z
        // extents to 1 and 2 and leaves the centre where it was.
        Assert.True(Near(Extent.size, new Vector3(1, 1, 2), 0.01f), Extent.ToString());
        Assert.True(Near(Extent.center, new Vector3(1, 0.5f, 0.5f), 0.01f));
    }

    [Fact]
    public void TheScaleGizmoStretchesTheSelectionAlongAnAxis()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Look(new Vector3(-3, 5, -6), new Vector3(1, 0.5f, 0.5f));
        Use<SelectAllTool>();
        Key(KeyCode.R);
        Gizmo gizmo = GizmoHandler.gizmo;
        Assert.Equal(EGizmoType.Scale, gizmo.GetType());
        // The handle sits 0.8 of the gizmo size out along +x. Dragging it by the same distance
        // again stretches the selection along x only.
        Vector3 handle = gizmo.position + Vector3.right * gizmo.size * 0.8f;
        Drag(handle, handle + Vector3.right * gizmo.size * 0.8f);
        Key(KeyCode.Space);

        // x grows past 2.5 while y and z stay 1 and the centre stays at x = 1, so the scaling is
        // about the selection's centre and not about one of its ends.
        Assert.True(Extent.size.x > 2.5f, Extent.ToString());
        Assert.Equal(1, Extent.size.y, 3);
        Assert.Equal(1, Extent.size.z, 3);
        Assert.Equal(1, Extent.center.x, 3);
    }

    [Fact]
    public void TheColliderToolRemovesAndAddsTheModelsCollider()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        // The model object is captured before the collider is removed, so both checks look at the
        // same GameObject.
        GameObject model = EditablePoly.ActiveObj.gameObject;
        Use<ColliderTool>();
        Press("Remove Collider");
        Assert.Null(model.GetComponent<MeshCollider>());
        Press("Add Collider");
        // Assert.Same requires the new collider to use the very mesh instance that is shown, not
        // an equal copy.
        Assert.Same(Shown, model.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void BakeScaleMovesTheObjectsScaleIntoItsPolygons()
    {
        Begin();
        Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        // Scaling x by 2 makes the 2 × 1 × 1 box appear 4 units long. Baking must reset the scale
        // to one and rewrite the polygons so their maximum becomes (4,1,1), and Undo must restore
        // both the scale and the geometry.
        EditablePoly.ActiveObj.transform.localScale = new Vector3(2, 1, 1);
        Use<BakeTransformTool>();
        Press("Bake Scale");

        Assert.Equal(Vector3.one, EditablePoly.ActiveObj.transform.localScale);
        Assert.True(Near(Extent.max, new Vector3(4, 1, 1)));
        Undo();
        Assert.Equal(new Vector3(2, 1, 1), EditablePoly.ActiveObj.transform.localScale);
        Assert.True(Near(Extent.max, new Vector3(2, 1, 1)));
    }

    [Fact]
    public void EscapeLeavesTheLocalSettingsForTheSelectionTool()
    {
        Begin();
        Use<LocalSettingsTool>();
        Assert.IsType<LocalSettingsTool>(EditPolyEx.CurrentTool);
        // Escape leaves the settings tool and falls back to the default polygon selection tool.
        Key(KeyCode.Escape);
        Assert.IsType<PolygonTool>(EditPolyEx.CurrentTool);
    }
}
