using System.Collections;
using System.Collections.Generic;
using AnalyticGeometry2D;
using UnityEngine;

/// <summary>
/// 网格生成：挤出、平面、三角剖分、UV、放样
/// Plan outlines are 2D points whose y is world z. Generated objects stand at the outline's
/// centre (Polygon.CalcCenter) with their vertices relative to it, bottom at local y = 0.
/// </summary>
public static class MeshGenerator
{
    #region 挤出

    /// <summary>
    /// Closed prism over the outline, from y = 0 to y = h, vertices relative to the outline's
    /// centre. Faces point outwards for either winding; a closing point equal to the first is
    /// ignored.
    /// </summary>
    public static Mesh Ms_Extrude(Vector2[] shape, float h, string name)
    {
        Vector2 c = Polygon.CalcCenter(shape);
        List<Vector2> ring = CleanRing(shape);
        for (int i = 0; i < ring.Count; i++)
        {
            ring[i] -= c;
        }
        return BuildPrism(ring, null, h, name);
    }

    /// <summary>
    /// Ms_Extrude as an object: placed at the outline's centre on y = 0, with a renderer of the
    /// given material and a mesh collider.
    /// </summary>
    public static GameObject O_Extrude(Vector2[] shape, float h, Material mat, string name)
    {
        Vector2 c = Polygon.CalcCenter(shape);
        Mesh mesh = Ms_Extrude(shape, h, name);
        return CreateMeshObject(name, mesh, mat, new Vector3(c.x, 0, c.y), true);
    }

    /// <summary>
    /// Slab of the given thickness over the outline with the holes cut through, from y = 0 up.
    /// Placed at Polygon.CalcCenter of the outline; holes may be null.
    /// </summary>
    public static GameObject T_Extrude(List<Point> outer, List<List<Point>> holes, float thickness, Material mat, string name)
    {
        Point c = Polygon.CalcCenter(outer.ToArray());
        Vector2 center = new Vector2(c.x, c.y);
        List<Vector2> ring = Local(CleanRing(ToVector2(outer)), center);
        List<List<Vector2>> holeRings = null;
        if (holes != null)
        {
            holeRings = new List<List<Vector2>>(holes.Count);
            for (int i = 0; i < holes.Count; i++)
            {
                holeRings.Add(Local(CleanRing(ToVector2(holes[i])), center));
            }
        }
        Mesh mesh = BuildPrism(ring, holeRings, thickness, name);
        return CreateMeshObject(name, mesh, mat, new Vector3(center.x, 0, center.y), true);
    }

    #endregion

    #region 平面

    /// <summary>
    /// Flat plane of the outer wall outline with the rooms cut out, from the p1 of each edge.
    /// </summary>
    public static GameObject T_Plane(List<DHEdge> outer, List<List<DHEdge>> rooms, float y, bool reverse, string name, Material mat)
    {
        List<Vector2> outline = new List<Vector2>(outer.Count);
        for (int i = 0; i < outer.Count; i++)
        {
            outline.Add(new Vector2(outer[i].p1.x, outer[i].p1.y));
        }
        List<List<Vector2>> holes = new List<List<Vector2>>();
        if (rooms != null)
        {
            for (int i = 0; i < rooms.Count; i++)
            {
                List<Vector2> hole = new List<Vector2>(rooms[i].Count);
                for (int j = 0; j < rooms[i].Count; j++)
                {
                    hole.Add(new Vector2(rooms[i][j].p1.x, rooms[i][j].p1.y));
                }
                holes.Add(hole);
            }
        }
        return BuildPlane(outline, holes, y, reverse, name, mat);
    }

    public static GameObject T_Plane(List<Point> poly, float y, bool reverse, string name, Material mat)
    {
        return BuildPlane(ToVector2(poly), null, y, reverse, name, mat);
    }

    public static GameObject T_Plane(List<Vector2> poly, float y, bool reverse, string name, Material mat)
    {
        return BuildPlane(new List<Vector2>(poly), null, y, reverse, name, mat);
    }

    public static GameObject T_Plane(List<Point> poly, List<List<Point>> holes, float y, bool reverse, string name, Material mat)
    {
        List<List<Vector2>> holeRings = null;
        if (holes != null)
        {
            holeRings = new List<List<Vector2>>(holes.Count);
            for (int i = 0; i < holes.Count; i++)
            {
                holeRings.Add(ToVector2(holes[i]));
            }
        }
        return BuildPlane(ToVector2(poly), holeRings, y, reverse, name, mat);
    }

    /// <summary>
    /// Turns the object's mesh to face the other way: triangles rewound, normals negated, and
    /// its PolygonInfo outline reversed with the opposite normal.
    /// </summary>
    public static void T_Reverse(GameObject obj)
    {
        MeshFilter mf = obj.GetComponent<MeshFilter>();
        if (mf != null && mf.sharedMesh != null)
        {
            Mesh mesh = mf.sharedMesh;
            int[] tris = mesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int t = tris[i + 1];
                tris[i + 1] = tris[i + 2];
                tris[i + 2] = t;
            }
            mesh.triangles = tris;
            Vector3[] normals = mesh.normals;
            if (normals != null && normals.Length == mesh.vertexCount)
            {
                for (int i = 0; i < normals.Length; i++)
                {
                    normals[i] = -normals[i];
                }
                mesh.normals = normals;
            }
            else
            {
                mesh.RecalculateNormals();
            }
            mesh.RecalculateBounds();
            MeshCollider mc = obj.GetComponent<MeshCollider>();
            if (mc != null)
            {
                mc.sharedMesh = mesh;
            }
        }
        PolygonInfo info = obj.GetComponent<PolygonInfo>();
        if (info != null)
        {
            if (info.polygon != null)
            {
                info.polygon.Reverse();
            }
            info.polyNormal = -info.polyNormal;
        }
    }

    #endregion

    #region 三角剖分

    /// <summary>
    /// Triangles (indices into poly) of a simple outline that lies in a plane parallel to the
    /// given axis plane. Without reverse the triangles face +z for XY, -x for YZ and +y for XZ;
    /// reverse turns them to the other side.
    /// </summary>
    public static int[] Triangulate(List<Vector3> poly, Enums.AxisPlane plane, bool reverse)
    {
        List<Vector2> pts = new List<Vector2>(poly.Count);
        for (int i = 0; i < poly.Count; i++)
        {
            switch (plane)
            {
                case Enums.AxisPlane.XY:
                    pts.Add(new Vector2(poly[i].x, poly[i].y));
                    break;
                case Enums.AxisPlane.YZ:
                    pts.Add(new Vector2(poly[i].z, poly[i].y));
                    break;
                default:
                    pts.Add(new Vector2(poly[i].z, poly[i].x));
                    break;
            }
        }
        List<int> tris = Poly2Tri.PolygonTriangulator.Triangulate(pts);
        if (reverse)
        {
            FlipTriangles(tris);
        }
        return tris.ToArray();
    }

    #endregion

    #region UV

    /// <summary>
    /// Box mapping: each vertex is projected on the axis plane its normal is closest to, with x,
    /// y and z the texture's size along those axes.
    /// </summary>
    public static Vector2[] T_BuildUVW(Mesh mesh, float x, float y, float z)
    {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = VertexNormals(mesh);
        float sx = x == 0 ? 1 : x;
        float sy = y == 0 ? 1 : y;
        float sz = z == 0 ? 1 : z;
        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 n = normals[i];
            Vector3 v = vertices[i];
            float ax = Mathf.Abs(n.x), ay = Mathf.Abs(n.y), az = Mathf.Abs(n.z);
            if (ax >= ay && ax >= az && ax > 0)
            {
                uvs[i] = new Vector2(v.z / sz, v.y / sy);
            }
            else if (ay >= az)
            {
                uvs[i] = new Vector2(v.x / sx, v.z / sz);
            }
            else
            {
                uvs[i] = new Vector2(v.x / sx, v.y / sy);
            }
        }
        return uvs;
    }

    /// <summary>
    /// Planar mapping from above (x, z) with tiles of the given size. The tile grid starts at the
    /// bounds corner or side named by alignment (none: the mesh origin), is shifted by offset and
    /// turned by angle degrees. mirror flips the texture horizontally.
    /// </summary>
    public static Vector2[] T_BuildUV(Mesh mesh, Vector2 size, Vector2 offset, float angle, Enums.AlignmentType alignment, bool mirror)
    {
        Vector3[] vertices = mesh.vertices;
        Bounds b = mesh.bounds;
        float ax, az;
        switch (alignment)
        {
            case Enums.AlignmentType.LeftUp: ax = b.min.x; az = b.max.z; break;
            case Enums.AlignmentType.LeftCenter: ax = b.min.x; az = b.center.z; break;
            case Enums.AlignmentType.LeftBottom: ax = b.min.x; az = b.min.z; break;
            case Enums.AlignmentType.CenterUp: ax = b.center.x; az = b.max.z; break;
            case Enums.AlignmentType.CenterCenter: ax = b.center.x; az = b.center.z; break;
            case Enums.AlignmentType.CenterBottom: ax = b.center.x; az = b.min.z; break;
            case Enums.AlignmentType.RightUp: ax = b.max.x; az = b.max.z; break;
            case Enums.AlignmentType.RightCenter: ax = b.max.x; az = b.center.z; break;
            case Enums.AlignmentType.RightBottom: ax = b.max.x; az = b.min.z; break;
            default: ax = 0; az = 0; break;
        }
        float w = size.x == 0 ? 1 : size.x;
        float h = size.y == 0 ? 1 : size.y;
        float rad = -angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            float dx = vertices[i].x - ax;
            float dz = vertices[i].z - az;
            float ru = dx * cos - dz * sin;
            float rv = dx * sin + dz * cos;
            float u = (ru + offset.x) / w;
            float v = (rv + offset.y) / h;
            uvs[i] = new Vector2(mirror ? -u : u, v);
        }
        return uvs;
    }

    #endregion

    #region 放样

    /// <summary>
    /// Sweeps the profile along every path into one mesh. At each path point the profile's x runs
    /// sideways (direction of travel crossed with up) and its y along up; corners are mitred. A
    /// path whose last point repeats its first is swept as a closed loop; an open path gets end
    /// caps when the profile is closed. The object stands at the origin, so the paths are in
    /// the coordinates the object will have.
    /// </summary>
    public static GameObject T_Lofting(List<Vector3[]> paths, Vector2[] profile, Material mat, Vector3 up, string name)
    {
        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> tris = new List<int>();
        Vector3 u = up.sqrMagnitude > 0 ? up.normalized : Vector3.up;
        if (paths != null && profile != null && profile.Length >= 2)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                LoftPath(paths[i], profile, u, verts, uvs, tris);
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = verts.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        GameObject go = new GameObject(name);
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<MeshRenderer>().material = mat;
        return go;
    }

    /// <summary>
    /// T_Lofting of a single path (top and base mouldings of cabinets).
    /// </summary>
    public static GameObject T_LoftingForDJT(Vector3[] path, Vector2[] profile, Material mat, Vector3 up, string name)
    {
        return T_Lofting(new List<Vector3[]> { path }, profile, mat, up, name);
    }

    /// <summary>
    /// Smooths the normals: a vertex takes the mean normal of all faces at its position whose
    /// normal is within angle degrees of its own faces' normal, so edges sharper than angle stay
    /// hard. Works through the mesh in portions, one per frame.
    /// </summary>
    public static IEnumerator SmoothMesh(Mesh mesh, float angle)
    {
        if (mesh == null)
        {
            yield break;
        }
        Vector3[] vertices = mesh.vertices;
        int[] tris = mesh.triangles;
        int faceCount = tris.Length / 3;
        Vector3[] faceNormals = new Vector3[faceCount];
        for (int f = 0; f < faceCount; f++)
        {
            Vector3 a = vertices[tris[f * 3]], b = vertices[tris[f * 3 + 1]], c = vertices[tris[f * 3 + 2]];
            faceNormals[f] = Vector3.Cross(b - a, c - a);
        }

        // Own normal of each vertex and the faces meeting at each position.
        Vector3[] own = new Vector3[vertices.Length];
        Dictionary<Vector3, List<int>> facesAt = new Dictionary<Vector3, List<int>>();
        for (int f = 0; f < faceCount; f++)
        {
            for (int k = 0; k < 3; k++)
            {
                int vi = tris[f * 3 + k];
                own[vi] += faceNormals[f];
                Vector3 key = Quantize(vertices[vi]);
                List<int> list;
                if (!facesAt.TryGetValue(key, out list))
                {
                    list = new List<int>();
                    facesAt.Add(key, list);
                }
                list.Add(f);
            }
        }

        Vector3[] normals = new Vector3[vertices.Length];
        float cosLimit = Mathf.Cos(angle * Mathf.Deg2Rad);
        const int portion = 4000;
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 ownN = own[i].normalized;
            Vector3 sum = Vector3.zero;
            List<int> faces;
            if (ownN != Vector3.zero && facesAt.TryGetValue(Quantize(vertices[i]), out faces))
            {
                for (int k = 0; k < faces.Count; k++)
                {
                    Vector3 fn = faceNormals[faces[k]];
                    if (Vector3.Dot(fn.normalized, ownN) >= cosLimit - 1e-5f)
                    {
                        sum += fn;
                    }
                }
            }
            normals[i] = sum == Vector3.zero ? ownN : sum.normalized;
            if ((i + 1) % portion == 0)
            {
                yield return null;
            }
        }
        if (mesh != null && mesh.vertexCount == normals.Length)
        {
            mesh.normals = normals;
        }
    }

    #endregion

    #region 内部

    private static GameObject CreateMeshObject(string name, Mesh mesh, Material mat, Vector3 position, bool collider)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<MeshRenderer>().material = mat;
        if (collider)
        {
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
        }
        return go;
    }

    private static List<Vector2> ToVector2(List<Point> points)
    {
        List<Vector2> list = new List<Vector2>(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            list.Add(new Vector2(points[i].x, points[i].y));
        }
        return list;
    }

    private static List<Vector2> Local(List<Vector2> ring, Vector2 center)
    {
        for (int i = 0; i < ring.Count; i++)
        {
            ring[i] -= center;
        }
        return ring;
    }

    /// <summary>
    /// The outline without repeated neighbours and without a closing copy of the first point.
    /// </summary>
    private static List<Vector2> CleanRing(IList<Vector2> shape)
    {
        List<Vector2> ring = new List<Vector2>(shape.Count);
        for (int i = 0; i < shape.Count; i++)
        {
            if (ring.Count == 0 || ring[ring.Count - 1] != shape[i])
            {
                ring.Add(shape[i]);
            }
        }
        while (ring.Count > 1 && ring[0] == ring[ring.Count - 1])
        {
            ring.RemoveAt(ring.Count - 1);
        }
        return ring;
    }

    private static float SignedArea(List<Vector2> ring)
    {
        float sum = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            Vector2 a = ring[i], b = ring[(i + 1) % ring.Count];
            sum += a.x * b.y - b.x * a.y;
        }
        return sum * 0.5f;
    }

    private static void FlipTriangles(List<int> tris)
    {
        for (int i = 0; i + 2 < tris.Count; i += 3)
        {
            int t = tris[i + 1];
            tris[i + 1] = tris[i + 2];
            tris[i + 2] = t;
        }
    }

    /// <summary>
    /// Plane object at (centre, y) with mesh, renderer, collider and a PolygonInfo holding the
    /// local outline and the plane's normal (up, or down when reversed).
    /// </summary>
    private static GameObject BuildPlane(List<Vector2> outer, List<List<Vector2>> holes, float y, bool reverse, string name, Material mat)
    {
        List<Vector2> ring = CleanRing(outer);
        Vector2 c = Polygon.CalcCenter(ring);
        Local(ring, c);
        List<List<Vector2>> holeRings = new List<List<Vector2>>();
        if (holes != null)
        {
            for (int i = 0; i < holes.Count; i++)
            {
                holeRings.Add(Local(CleanRing(holes[i]), c));
            }
        }

        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        AddFlat(ring, 0, verts, uvs);
        for (int i = 0; i < holeRings.Count; i++)
        {
            AddFlat(holeRings[i], 0, verts, uvs);
        }
        List<int> tris = Poly2Tri.PolygonTriangulator.Triangulate(ring, holeRings);
        // Counter-clockwise in (x, z) faces down; turned over for an upward plane.
        if (!reverse)
        {
            FlipTriangles(tris);
        }

        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = verts.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        GameObject go = CreateMeshObject(name, mesh, mat, new Vector3(c.x, y, c.y), true);
        PolygonInfo info = go.AddComponent<PolygonInfo>();
        List<Vector3> outline = new List<Vector3>(ring.Count);
        for (int i = 0; i < ring.Count; i++)
        {
            outline.Add(new Vector3(ring[i].x, 0, ring[i].y));
        }
        if (reverse)
        {
            outline.Reverse();
        }
        info.polygon = outline;
        info.polyNormal = reverse ? Vector3.down : Vector3.up;
        return go;
    }

    private static void AddFlat(List<Vector2> ring, float y, List<Vector3> verts, List<Vector2> uvs)
    {
        for (int i = 0; i < ring.Count; i++)
        {
            verts.Add(new Vector3(ring[i].x, y, ring[i].y));
            uvs.Add(new Vector2(ring[i].x, ring[i].y));
        }
    }

    /// <summary>
    /// Prism from y = 0 to y = h over the (already local) outline with holes: bottom facing down,
    /// top facing up, outer sides facing out and hole sides facing into the holes.
    /// </summary>
    private static Mesh BuildPrism(List<Vector2> ring, List<List<Vector2>> holes, float h, string name)
    {
        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> tris = new List<int>();
        Mesh mesh = new Mesh();
        mesh.name = name;
        if (ring.Count < 3)
        {
            return mesh;
        }

        // Outline counter-clockwise and holes clockwise in (x, z), so that every side built
        // below faces away from the solid.
        if (SignedArea(ring) < 0)
        {
            ring.Reverse();
        }
        List<List<Vector2>> holeRings = new List<List<Vector2>>();
        if (holes != null)
        {
            for (int i = 0; i < holes.Count; i++)
            {
                if (holes[i].Count < 3)
                {
                    continue;
                }
                if (SignedArea(holes[i]) > 0)
                {
                    holes[i].Reverse();
                }
                holeRings.Add(holes[i]);
            }
        }

        List<int> cap = Poly2Tri.PolygonTriangulator.Triangulate(ring, holeRings);
        int capCount = ring.Count;
        for (int i = 0; i < holeRings.Count; i++)
        {
            capCount += holeRings[i].Count;
        }

        // Bottom: counter-clockwise in (x, z) faces down as it is.
        AddFlat(ring, 0, verts, uvs);
        for (int i = 0; i < holeRings.Count; i++)
        {
            AddFlat(holeRings[i], 0, verts, uvs);
        }
        tris.AddRange(cap);

        // Top: the same triangles turned over.
        int top = verts.Count;
        AddFlat(ring, h, verts, uvs);
        for (int i = 0; i < holeRings.Count; i++)
        {
            AddFlat(holeRings[i], h, verts, uvs);
        }
        for (int i = 0; i + 2 < cap.Count; i += 3)
        {
            tris.Add(top + cap[i]);
            tris.Add(top + cap[i + 2]);
            tris.Add(top + cap[i + 1]);
        }

        AddSides(ring, h, verts, uvs, tris);
        for (int i = 0; i < holeRings.Count; i++)
        {
            AddSides(holeRings[i], h, verts, uvs, tris);
        }

        mesh.vertices = verts.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>
    /// One quad per edge, facing right of the direction of travel.
    /// </summary>
    private static void AddSides(List<Vector2> ring, float h, List<Vector3> verts, List<Vector2> uvs, List<int> tris)
    {
        float run = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            Vector2 a = ring[i], b = ring[(i + 1) % ring.Count];
            float len = Vector2.Distance(a, b);
            int s = verts.Count;
            verts.Add(new Vector3(a.x, 0, a.y));
            verts.Add(new Vector3(a.x, h, a.y));
            verts.Add(new Vector3(b.x, h, b.y));
            verts.Add(new Vector3(b.x, 0, b.y));
            uvs.Add(new Vector2(run, 0));
            uvs.Add(new Vector2(run, h));
            uvs.Add(new Vector2(run + len, h));
            uvs.Add(new Vector2(run + len, 0));
            run += len;
            tris.Add(s); tris.Add(s + 1); tris.Add(s + 2);
            tris.Add(s); tris.Add(s + 2); tris.Add(s + 3);
        }
    }

    private static void LoftPath(Vector3[] path, Vector2[] profile, Vector3 up, List<Vector3> verts, List<Vector2> uvs, List<int> tris)
    {
        if (path == null)
        {
            return;
        }
        List<Vector3> pts = new List<Vector3>(path.Length);
        for (int i = 0; i < path.Length; i++)
        {
            if (pts.Count == 0 || (pts[pts.Count - 1] - path[i]).sqrMagnitude > 1e-12f)
            {
                pts.Add(path[i]);
            }
        }
        bool closed = false;
        if (pts.Count > 2 && (pts[0] - pts[pts.Count - 1]).sqrMagnitude <= 1e-12f)
        {
            pts.RemoveAt(pts.Count - 1);
            closed = true;
        }
        if (pts.Count < 2)
        {
            return;
        }

        int segCount = closed ? pts.Count : pts.Count - 1;
        Vector3[] sides = new Vector3[segCount];
        Vector3[] dirs = new Vector3[segCount];
        for (int k = 0; k < segCount; k++)
        {
            Vector3 t = pts[(k + 1) % pts.Count] - pts[k];
            t -= up * Vector3.Dot(t, up);
            dirs[k] = t.normalized;
            sides[k] = Vector3.Cross(dirs[k], up).normalized;
        }

        // Sideways direction at each path point, mitred between the segments meeting there.
        int ringCount = closed ? pts.Count + 1 : pts.Count;
        Vector3[] ringPos = new Vector3[ringCount];
        Vector3[] ringSide = new Vector3[ringCount];
        for (int i = 0; i < ringCount; i++)
        {
            int pi = i % pts.Count;
            Vector3 side;
            if (!closed && pi == 0)
            {
                side = sides[0];
            }
            else if (!closed && pi == pts.Count - 1)
            {
                side = sides[segCount - 1];
            }
            else
            {
                Vector3 s0 = sides[(pi - 1 + segCount) % segCount];
                Vector3 s1 = sides[pi % segCount];
                Vector3 m = (s0 + s1).normalized;
                float d = Vector3.Dot(m, s1);
                side = m == Vector3.zero ? s1 : m / Mathf.Max(d, 0.2f);
            }
            ringPos[i] = pts[pi];
            ringSide[i] = side;
        }

        float profArea = 0;
        for (int j = 0; j < profile.Length; j++)
        {
            Vector2 a = profile[j], b = profile[(j + 1) % profile.Length];
            profArea += a.x * b.y - b.x * a.y;
        }
        bool profCW = profArea < 0;

        float pathRun = 0;
        for (int k = 0; k < ringCount - 1; k++)
        {
            float segLen = Vector3.Distance(ringPos[k], ringPos[k + 1]);
            float profRun = 0;
            for (int j = 0; j < profile.Length - 1; j++)
            {
                Vector2 pa = profile[j], pb = profile[j + 1];
                float pLen = Vector2.Distance(pa, pb);
                if (pLen <= 0)
                {
                    continue;
                }
                int s = verts.Count;
                verts.Add(ringPos[k] + ringSide[k] * pa.x + up * pa.y);
                verts.Add(ringPos[k + 1] + ringSide[k + 1] * pa.x + up * pa.y);
                verts.Add(ringPos[k + 1] + ringSide[k + 1] * pb.x + up * pb.y);
                verts.Add(ringPos[k] + ringSide[k] * pb.x + up * pb.y);
                uvs.Add(new Vector2(pathRun, profRun));
                uvs.Add(new Vector2(pathRun + segLen, profRun));
                uvs.Add(new Vector2(pathRun + segLen, profRun + pLen));
                uvs.Add(new Vector2(pathRun, profRun + pLen));
                profRun += pLen;
                // Faces point away from the profile's inside for a counter-clockwise profile;
                // a clockwise one is wound the other way.
                if (!profCW)
                {
                    tris.Add(s); tris.Add(s + 1); tris.Add(s + 2);
                    tris.Add(s); tris.Add(s + 2); tris.Add(s + 3);
                }
                else
                {
                    tris.Add(s); tris.Add(s + 2); tris.Add(s + 1);
                    tris.Add(s); tris.Add(s + 3); tris.Add(s + 2);
                }
            }
            pathRun += segLen;
        }

        // End caps of an open sweep with a closed profile.
        if (!closed)
        {
            List<Vector2> profRing = CleanRing(profile);
            if (profRing.Count >= 3)
            {
                List<int> cap = Poly2Tri.PolygonTriangulator.Triangulate(profRing);
                // Counter-clockwise in the profile faces back along the path: right for the
                // start cap, turned over for the end cap.
                AddCap(profRing, cap, ringPos[0], ringSide[0], up, false, verts, uvs, tris);
                AddCap(profRing, cap, ringPos[ringCount - 1], ringSide[ringCount - 1], up, true, verts, uvs, tris);
            }
        }
    }

    private static void AddCap(List<Vector2> profRing, List<int> cap, Vector3 pos, Vector3 side, Vector3 up, bool flip,
        List<Vector3> verts, List<Vector2> uvs, List<int> tris)
    {
        int s = verts.Count;
        for (int i = 0; i < profRing.Count; i++)
        {
            verts.Add(pos + side * profRing[i].x + up * profRing[i].y);
            uvs.Add(profRing[i]);
        }
        for (int i = 0; i + 2 < cap.Count; i += 3)
        {
            tris.Add(s + cap[i]);
            if (flip)
            {
                tris.Add(s + cap[i + 2]);
                tris.Add(s + cap[i + 1]);
            }
            else
            {
                tris.Add(s + cap[i + 1]);
                tris.Add(s + cap[i + 2]);
            }
        }
    }

    /// <summary>
    /// Per-vertex normals: the mesh's own, or the sum of the faces around each vertex when the
    /// mesh has none.
    /// </summary>
    private static Vector3[] VertexNormals(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        if (normals != null && normals.Length == vertices.Length)
        {
            return normals;
        }
        normals = new Vector3[vertices.Length];
        int[] tris = mesh.triangles;
        for (int i = 0; i + 2 < tris.Length; i += 3)
        {
            Vector3 n = Vector3.Cross(vertices[tris[i + 1]] - vertices[tris[i]], vertices[tris[i + 2]] - vertices[tris[i]]);
            normals[tris[i]] += n;
            normals[tris[i + 1]] += n;
            normals[tris[i + 2]] += n;
        }
        return normals;
    }

    private static Vector3 Quantize(Vector3 v)
    {
        const float q = 10000f;
        return new Vector3(Mathf.Round(v.x * q) / q, Mathf.Round(v.y * q) / q, Mathf.Round(v.z * q) / q);
    }

    #endregion
}
