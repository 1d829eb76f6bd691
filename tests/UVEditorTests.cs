/*
 * Drives the UV editor through the Modeller input helpers. Each test draws a box, selects all of
 * it, cube-unwraps it and opens the island tool. It then clicks or drags at UV positions and
 * checks the UVs of the box's faces. UV points become mouse pixels through the editor's main
 * camera, and every move is followed by a frame. The top face is found by its normal, and its UV
 * centre is both the click target and the reference for the gizmo checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrovik.EditPloy;
using Zenrovik.EditPloy.UVEditor;
using static Modeller;
using UV = Zenrovik.EditPloy.UVEditor.UVEditor;

/// <summary>The UV editor, opened by the cube unwrap on a drawn box, driven with the mouse in UV space.</summary>
public class UVEditorTests
{
    /// <summary>A box, all of it selected and cube unwrapped; the UV editor is then open on the island tool.</summary>
    static void UnwrappedBox()
    {
        Begin();
        ModellerEditTests.Box(Vector3.zero, new Vector3(2, 0, 1), 1);
        Use<SelectAllTool>();
        Use<CubeUnwrapTool>();
        Press("Unwrap");
        Press("Island");
    }

    /// <summary>
    /// The UV point goes to WorldToScreenPoint as a world point, and Frame lets the editor handle
    /// the move before the next press or check.
    /// </summary>
    static void MoveTo(Vector2 uv) { Input.MoveMouse(UV.mainCamera.WorldToScreenPoint(uv)); Frame(); }

    /// <summary>
    /// Passing through the midpoint means the editor sees the mouse move while the button is held,
    /// not only at the release point.
    /// </summary>
    static void DragUV(Vector2 from, Vector2 to)
    {
        MoveTo(from);
        Down();
        MoveTo(Vector2.Lerp(from, to, 0.5f));
        MoveTo(to);
        Up();
    }

    /// <summary>
    /// Single throws unless exactly one polygon's normal is near straight up, so the box must keep
    /// one top face.
    /// </summary>
    static SimplePolygon TopFace { get { return Polygons.Single(p => Near(p.Plane.Normal, Vector3.up)); } }

    static List<Vector2> UVs(SimplePolygon p) { return Enumerable.Range(0, p.GetVertexCount()).Select(i => p.GetVertex(i).uv).ToList(); }

    /// <summary>
    /// A plain average of the vertex UVs: corners (0,0), (0.2,0), (0.2,0.2) and (0,0.2) give
    /// (0.1,0.1).
    /// </summary>
    static Vector2 Centre(SimplePolygon p) { return UVs(p).Aggregate(Vector2.zero, (a, b) => a + b) / p.GetVertexCount(); }

    [Fact]
    public void CubeUnwrapLaysEachSideIntoItsOwnCellAndDeleteCancelsIt()
    {
        UnwrappedBox();

        Assert.True(UV.mainCamera != null);
        Assert.Equal(6, Modeller.Model.uvIslandManager.GetUVIslandCount());
        Assert.All(Polygons, p => Assert.True(p.IsUnwrapped()));
        Assert.All(Polygons.SelectMany(UVs), uv => Assert.True(uv.x >= -0.001f && uv.x <= 1.001f && uv.y >= -0.001f && uv.y <= 1.001f));
        // Scaling a centre by 3 and truncating names a cell of a 3 by 3 grid over the unit square,
        // so a centre of (0.5, 0.8) gives "1,2". Six distinct names mean no two sides share a
        // cell.
        Assert.Equal(6, Polygons.Select(p => (int)(Centre(p).x * 3) + "," + (int)(Centre(p).y * 3)).Distinct().Count());

        // Delete must clear the unwrap of every face. After two Escapes the editor's camera is
        // null and the polygon tool is current again.
        Key(KeyCode.Delete);
        Assert.All(Polygons, p => Assert.False(p.IsUnwrapped()));
        Key(KeyCode.Escape);
        Key(KeyCode.Escape);
        Assert.True(UV.mainCamera == null);
        Assert.IsType<Zenrovik.EditPloy.PolygonTool>(EditPolyEx.CurrentTool);
    }

    [Fact]
    public void AClickSelectsAnIslandAndTheGizmoMovesIt()
    {
        UnwrappedBox();
        Vector2 centre = Centre(TopFace);
        MoveTo(centre);
        Down();
        Up();
        Assert.Equal(UVElementType.Island, UV.selectedElements.GetElement(0).type);
        Assert.Single(Enumerable.Range(0, UV.selectedElements.GetElementCount()));

        Key(KeyCode.W);
        // The drag starts 0.02 off the gizmo's position on each axis and moves by (0.1, 0.1). The
        // top face's centre must then move by the same amount, within 0.01.
        Vector2 grab = UVGizmoHandler.position + new Vector2(0.02f, 0.02f);
        DragUV(grab, grab + new Vector2(0.1f, 0.1f));

        Assert.True((Centre(TopFace) - centre - new Vector2(0.1f, 0.1f)).magnitude < 0.01f, Centre(TopFace).ToString());
    }

    [Fact]
    public void TheRotateGizmoTurnsTheSelectedIsland()
    {
        UnwrappedBox();
        Vector2 centre = Centre(TopFace);
        MoveTo(centre);
        Down();
        Up();
        List<Vector2> before = UVs(TopFace);
        Key(KeyCode.E);
        Vector2 pivot = UVGizmoHandler.position;
        DragUV(pivot + new Vector2(0.1f, 0), pivot + new Vector2(0, 0.1f));

        List<Vector2> after = UVs(TopFace);
        for (int i = 0; i < before.Count; i++)
        {
            // turned is d rotated a quarter turn anticlockwise, so d = (0.1, 0) gives (0, 0.1).
            // Either sign is accepted, which allows a turn in either direction.
            Vector2 d = before[i] - pivot, turned = new Vector2(-d.y, d.x);
            Assert.True((after[i] - pivot - turned).magnitude < 0.01f || (after[i] - pivot + turned).magnitude < 0.01f, after[i].ToString());
        }
        Assert.NotEqual(before, after);
    }

    [Fact]
    public void TheScaleGizmoStretchesTheSelectedIsland()
    {
        UnwrappedBox();
        MoveTo(Centre(TopFace));
        Down();
        Up();
        float width = UVs(TopFace).Max(v => v.x) - UVs(TopFace).Min(v => v.x);
        float height = UVs(TopFace).Max(v => v.y) - UVs(TopFace).Min(v => v.y);
        Key(KeyCode.R);
        Vector2 grab = UVGizmoHandler.position + new Vector2(0.1f, 0);
        // The drag runs along x only. The width must come out 1.5 times as large to two decimals,
        // while the height stays the same to three.
        DragUV(grab, grab + new Vector2(width * 0.5f, 0));

        Assert.Equal(width * 1.5f, UVs(TopFace).Max(v => v.x) - UVs(TopFace).Min(v => v.x), 2);
        Assert.Equal(height, UVs(TopFace).Max(v => v.y) - UVs(TopFace).Min(v => v.y), 3);
    }
}
