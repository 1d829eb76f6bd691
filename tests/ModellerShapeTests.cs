/*
 * Each test builds one primitive through Raise, which starts over, drags the base from one point
 * to another, moves halfway up, clicks at the height and commits with Space; the test then checks
 * the polygons and their bounding extent. AssertOutward holds when every face's normal points away
 * from the given centre, and AssertExtent compares both corners within 0.01 and prints the extent
 * on failure.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenrovik.EditPloy;
using static Modeller;

/// <summary>The primitive shapes, each drawn with the mouse as its tool describes (drag the base, release, raise, click, SPACE).</summary>
public class ModellerShapeTests
{
    static void Raise<T>(Vector3 from, Vector3 to, float height) where T : BaseTool
    {
        Begin();
        Use<T>();
        Drag(from, to);
        Move(to + Vector3.up * height * 0.5f);
        Click(to + Vector3.up * height);
        Key(KeyCode.Space);
    }

    /// <summary>Every face of a solid around centre c faces away from it.</summary>
    static void AssertOutward(Vector3 c)
    {
        Assert.All(Polygons, p => Assert.True(Vector3.Dot(p.Plane.Normal, p.GetCenter() - c) > 0));
    }

    static void AssertExtent(Vector3 min, Vector3 max)
    {
        Assert.True(Near(Extent.min, min, 0.01f) && Near(Extent.max, max, 0.01f), Extent.ToString());
    }

    [Fact]
    public void Box()
    {
        Raise<BoxTool>(Vector3.zero, new Vector3(2, 0, 1), 1);
        Assert.Equal(6, Polygons.Count);
        AssertExtent(Vector3.zero, new Vector3(2, 1, 1));
        AssertOutward(new Vector3(1, 0.5f, 0.5f));
    }

    [Fact]
    public void Cylinder()
    {
        // The drag from the centre to (1,0,0) gives radius 1; 24 sides and 2 caps make 26 faces.
        Raise<CylinderTool>(Vector3.zero, Vector3.right, 1);
        Assert.Equal(26, Polygons.Count);
        AssertExtent(new Vector3(-1, 0, -1), new Vector3(1, 1, 1));
        AssertOutward(new Vector3(0, 0.5f, 0));
    }

    [Fact]
    public void Cone()
    {
        Raise<ConeTool>(Vector3.zero, Vector3.right, 1);
        // 24 triangles meet at the apex (0,1,0) and the base closes the cone, making 25.
        Assert.Equal(25, Polygons.Count);
        Assert.Equal(24, Polygons.Count(p => p.GetVertexCount() == 3 && Positions(p).Any(v => Near(v, Vector3.up))));
    }

    [Fact]
    public void Sphere()
    {
        // With height 0 the sphere rests on the plane: centre (0,1,0), radius 1, every corner 1
        // from it.
        Raise<SphereTool>(Vector3.zero, Vector3.right, 0);
        Assert.All(Polygons.SelectMany(Positions), p => Assert.InRange((p - Vector3.up).magnitude, 0.999f, 1.001f));
        AssertExtent(new Vector3(-1, 0, -1), new Vector3(1, 2, 1));
        AssertOutward(Vector3.up);
    }

    [Fact]
    public void CapsuleHasATubeBetweenItsHalfSpheres()
    {
        Raise<CapsuleTool>(Vector3.zero, new Vector3(0.25f, 0, 0), 3);
        AssertExtent(new Vector3(-1, 0, -1), new Vector3(1, 3, 1));
        // A four-corner face from (1,1,0) to (1,2,0) belongs to the tube between the half spheres
        // filling y 0 to 1 and 2 to 3.
        Assert.Contains(Polygons, p => p.GetVertexCount() == 4 && Positions(p).Any(v => Near(v, new Vector3(1, 1, 0), 0.01f)) && Positions(p).Any(v => Near(v, new Vector3(1, 2, 0), 0.01f)));
    }

    [Fact]
    public void StairRisesInStepsOfItsRise()
    {
        Raise<StairTool>(Vector3.zero, new Vector3(2, 0, 1), 1);
        float[] treads = Polygons.Where(p => Near(p.Plane.Normal, Vector3.up)).Select(p => p.GetCenter().y).OrderBy(y => y).ToArray();
        // Up-facing faces, rounded to 2 places: steps at 0.33, 0.66 and 0.99, and the top at full
        // height 1.
        Assert.Equal(new[] { 0.33f, 0.66f, 0.99f, 1f }, treads.Select(y => (float)System.Math.Round(y, 2)));
        AssertExtent(Vector3.zero, new Vector3(2, 1, 1));
        Assert.All(Polygons.Where(p => Near(p.Plane.Normal, Vector3.right)), p => Assert.Equal(2, p.GetCenter().x, 3));
    }

    [Fact]
    public void SideStairIsAStepProfileOnThePlane()
    {
        Raise<SideStairTool>(Vector3.zero, new Vector3(2, 0, 1), 0);
        SimplePolygon profile = Polygons.Single();
        Assert.True(Near(profile.Plane.Normal, Vector3.up));
        Assert.Equal(10, profile.GetVertexCount());
    }

    [Fact]
    public void RoomIsABoxWithAFlippedInnerBox()
    {
        Raise<RoomTool>(Vector3.zero, new Vector3(2, 0, 1), 1);
        Assert.Equal(12, Polygons.Count);
        // The outer box's 6 faces point out and the inner box's 6 point toward the centre.
        Assert.Equal(6, Polygons.Count(p => Vector3.Dot(p.Plane.Normal, p.GetCenter() - new Vector3(1, 0.5f, 0.5f)) < 0));
    }

    [Fact]
    public void RoundedRectangleGetsCornerSegments()
    {
        Begin();
        UModelerEditor.Instance.OnBtnRect();
        Click(Vector3.zero);
        Move(new Vector3(2, 0, 1));
        Click(new Vector3(2, 0, 1));
        var properties = EditPolyEx.CurrentTool.Properties<RoundedRectangleToolProperties>();
        properties.cornerLength = 0.5f;
        properties.cornerSegment = 3;
        // The corner settings apply before Space; with 3 segments each corner becomes 4 points, so
        // 4 corners give 16 and the origin corner is cut away.
        properties.OnValidate();
        Key(KeyCode.Space);
        // The length goes back to 0 after the commit; the polygon already drawn keeps its rounded
        // corners, as checked below.
        properties.cornerLength = 0;

        SimplePolygon rectangle = Polygons.Single();
        Assert.Equal(16, rectangle.GetVertexCount());
        Assert.DoesNotContain(Positions(rectangle), p => Near(p, Vector3.zero));
        AssertExtent(Vector3.zero, new Vector3(2, 0, 1));
    }
}
