using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Triangulates a flat outline in 3D space (for example a wall face) with holes cut into it.
/// </summary>
public static class Poly2Mesh
{
    /// <summary>
    /// Triangles of the outline with its holes. verts receives the vertices the indices refer to:
    /// the outline's points, then each hole's points in order. Every triangle winds the same way
    /// as the outline, so its normal is the outline's own (Newell) normal.
    /// </summary>
    public static IEnumerable<int> Triangulate(List<Vector3> outer, List<List<Vector3>> holes, out List<Vector3> verts)
    {
        List<Vector3> source = outer;
        verts = new List<Vector3>(source);
        if (holes != null)
        {
            for (int i = 0; i < holes.Count; i++)
            {
                if (holes[i] != null)
                {
                    verts.AddRange(holes[i]);
                }
            }
        }

        Vector3 normal = NewellNormal(source);
        if (normal.sqrMagnitude < 1e-12f)
        {
            return new List<int>();
        }
        normal.Normalize();

        // A basis (u, v) of the outline's plane with u x v = normal, so the outline runs
        // counter-clockwise in (u, v).
        Vector3 helper = Mathf.Abs(normal.y) < 0.9f ? Vector3.up : Vector3.right;
        Vector3 u = Vector3.Cross(normal, helper).normalized;
        Vector3 v = Vector3.Cross(normal, u);

        List<Vector2> outer2D = Project(source, u, v);
        List<List<Vector2>> holes2D = new List<List<Vector2>>();
        if (holes != null)
        {
            for (int i = 0; i < holes.Count; i++)
            {
                holes2D.Add(holes[i] == null ? new List<Vector2>() : Project(holes[i], u, v));
            }
        }
        return Poly2Tri.PolygonTriangulator.Triangulate(outer2D, holes2D);
    }

    /// <summary>
    /// Area-weighted normal of a closed outline; it points to the side from which the outline runs
    /// counter-clockwise.
    /// </summary>
    public static Vector3 NewellNormal(List<Vector3> poly)
    {
        Vector3 n = Vector3.zero;
        for (int i = 0; i < poly.Count; i++)
        {
            Vector3 a = poly[i];
            Vector3 b = poly[(i + 1) % poly.Count];
            n.x += (a.y - b.y) * (a.z + b.z);
            n.y += (a.z - b.z) * (a.x + b.x);
            n.z += (a.x - b.x) * (a.y + b.y);
        }
        return n;
    }

    private static List<Vector2> Project(List<Vector3> points, Vector3 u, Vector3 v)
    {
        List<Vector2> result = new List<Vector2>(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            result.Add(new Vector2(Vector3.Dot(points[i], u), Vector3.Dot(points[i], v)));
        }
        return result;
    }
}
