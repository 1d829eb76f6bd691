/*
 * Both operands are turned into world-space polygon lists, and each list is built into a BSP tree.
 * A fixed sequence of inversions and clips between the two trees then keeps two sets of faces: the
 * parts of lhs's surface that lie outside rhs, and the parts of rhs's surface that lie inside lhs,
 * turned to face into the hole. The surviving polygons are gathered and written into a new mesh,
 * one triangle list per polygon's shared index. Polygons, planes and nodes are mutable and are
 * passed by reference within one call, so the order of the Invert and ClipTo calls decides the
 * result. Nothing is kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boolean operations on meshes (constructive solid geometry) with BSP trees: each solid is split
/// by the planes of the other and the pieces inside or outside are kept. BoardHole cuts the sink
/// holes out of a countertop with Subtract. The operands are the MeshFilter meshes of two objects,
/// taken in world space; the result is in the first object's local space, so it can be put back
/// on that object's MeshFilter.
/// </summary>
public static class CSG
{
    /// <summary>
    /// Distance tolerance, in world units, within which a vertex counts as lying on a splitting
    /// plane.
    /// </summary>
    const float EPSILON = 1e-5f;

    /// <summary>
    /// lhs minus rhs. The result keeps lhs's sub-meshes; the faces cut into it by rhs go to its
    /// first sub-mesh. weld joins vertices that share position, normal and uv;
    /// recalculateNormals gives the result smooth normals instead of those of the faces.
    /// </summary>
    public static Mesh Subtract(GameObject lhs, GameObject rhs, bool weld, bool recalculateNormals)
    {
        List<Polygon> a = ToPolygons(lhs, false);
        List<Polygon> b = ToPolygons(rhs, true);
        Node na = new Node(a);
        Node nb = new Node(b);
        // Inverting na makes its tree describe the space outside lhs, so clipping it to nb removes
        // the parts of lhs's faces that lie inside rhs; na is inverted back at the end.
        na.Invert();
        na.ClipTo(nb);
        // Clipping against the inverted lhs, whose solid is everything outside lhs, leaves only
        // the parts of rhs's faces that are inside lhs.
        nb.ClipTo(na);
        // The invert, clip, invert round removes rhs faces that are coplanar with lhs faces, so a
        // shared boundary is not kept twice; nb ends up facing as it did before.
        nb.Invert();
        nb.ClipTo(na);
        nb.Invert();
        // rhs's remaining faces still face outward from rhs; the final Invert flips them to face
        // out of the hole while turning na back into lhs minus rhs.
        na.Build(nb.AllPolygons());
        na.Invert();
        return ToMesh(na.AllPolygons(), lhs.transform.worldToLocalMatrix, SubMeshCount(lhs), weld, recalculateNormals);
    }

    static int SubMeshCount(GameObject obj)
    {
        MeshFilter mf = obj.GetComponent<MeshFilter>();
        // A missing MeshFilter or mesh, or a mesh reporting zero sub-meshes, still counts as one,
        // so ToMesh always has at least one triangle list.
        return mf && mf.sharedMesh ? Mathf.Max(1, mf.sharedMesh.subMeshCount) : 1;
    }

    /// <summary>
    /// A polygon corner; as a struct it is copied by value, so copying a list of them copies the
    /// corners, and Flipped and Lerp never change the original.
    /// </summary>
    struct Vertex
    {
        public Vector3 pos;
        public Vector3 normal;
        public Vector2 uv;

        public Vertex(Vector3 pos, Vector3 normal, Vector2 uv)
        {
            this.pos = pos;
            this.normal = normal;
            this.uv = uv;
        }

        public Vertex Flipped()
        {
            return new Vertex(pos, -normal, uv);
        }

        /// <summary>
        /// Blends position, normal and uv linearly; the normal is not renormalised here, ToMesh
        /// normalises it after transforming.
        /// </summary>
        public Vertex Lerp(Vertex other, float t)
        {
            return new Vertex(Vector3.Lerp(pos, other.pos, t), Vector3.Lerp(normal, other.normal, t), Vector2.Lerp(uv, other.uv, t));
        }
    }

    /// <summary>
    /// A plane as a unit normal and offset w, with dot(normal, p) == w for points p on it; the side
    /// the normal points to is front.
    /// </summary>
    class CsgPlane
    {
        public Vector3 normal;
        public float w;

        public CsgPlane(Vector3 normal, float w)
        {
            this.normal = normal;
            this.w = w;
        }

        public static CsgPlane FromPoints(Vector3 a, Vector3 b, Vector3 c)
        {
            // The right-hand cross product gives the normal for the a, b, c winding; a near-zero
            // cross product means the points are collinear or coincide, and null lets the caller
            // skip that triangle.
            Vector3 n = Vector3.Cross(b - a, c - a);
            if (n.sqrMagnitude < 1e-20f) return null;
            n.Normalize();
            return new CsgPlane(n, Vector3.Dot(n, a));
        }

        public CsgPlane Clone()
        {
            return new CsgPlane(normal, w);
        }

        /// <summary>
        /// Negating both normal and w keeps the same set of points but swaps the front and back
        /// sides.
        /// </summary>
        public void Flip()
        {
            normal = -normal;
            w = -w;
        }

        /// <summary>
        /// Bit flags: SPANNING equals FRONT | BACK, so OR-ing the vertex types gives the polygon's
        /// class.
        /// </summary>
        const int COPLANAR = 0, FRONT = 1, BACK = 2, SPANNING = 3;

        /// <summary>
        /// Puts the polygon, or its pieces on either side of this plane, into the lists.
        /// </summary>
        public void SplitPolygon(Polygon polygon, List<Polygon> coplanarFront, List<Polygon> coplanarBack, List<Polygon> front, List<Polygon> back)
        {
            int polygonType = 0;
            int count = polygon.vertices.Count;
            int[] types = new int[count];
            for (int i = 0; i < count; i++)
            {
                float t = Vector3.Dot(normal, polygon.vertices[i].pos) - w;
                // Vertices within EPSILON of the plane count as on it, so tiny numeric offsets do
                // not split a face into slivers.
                int type = t < -EPSILON ? BACK : t > EPSILON ? FRONT : COPLANAR;
                polygonType |= type;
                types[i] = type;
            }
            switch (polygonType)
            {
                // A polygon lying in the plane goes to the coplanar list that matches its facing:
                // coplanarFront when it faces the same way as the plane, coplanarBack when it
                // faces the opposite way.
                case COPLANAR:
                    (Vector3.Dot(normal, polygon.plane.normal) > 0 ? coplanarFront : coplanarBack).Add(polygon);
                    break;
                case FRONT:
                    front.Add(polygon);
                    break;
                case BACK:
                    back.Add(polygon);
                    break;
                // Traced example: plane y = 0 (normal up, w 0) and a triangle with y values 1, -1,
                // 1 give types FRONT, BACK, FRONT. Both crossing edges meet the plane at t = 0.5,
                // so f becomes v0, m01, m12, v2 (a quad) and b becomes m01, v1, m12 (a triangle).
                // Coplanar vertices go to both lists.
                default:
                    List<Vertex> f = new List<Vertex>();
                    List<Vertex> b = new List<Vertex>();
                    for (int i = 0; i < count; i++)
                    {
                        int j = (i + 1) % count;
                        int ti = types[i], tj = types[j];
                        Vertex vi = polygon.vertices[i], vj = polygon.vertices[j];
                        if (ti != BACK) f.Add(vi);
                        if (ti != FRONT) b.Add(vi);
                        if ((ti | tj) == SPANNING)
                        {
                            // t runs from 0 at vi to 1 at vj; the denominator is non-zero because
                            // the two ends of a spanning edge lie on opposite sides.
                            float t = (w - Vector3.Dot(normal, vi.pos)) / Vector3.Dot(normal, vj.pos - vi.pos);
                            Vertex v = vi.Lerp(vj, t);
                            f.Add(v);
                            b.Add(v);
                        }
                    }
                    // Each piece keeps the source's shared index and a copy of its plane rather
                    // than recomputing one from a possibly thin piece.
                    if (f.Count >= 3) front.Add(new Polygon(f, polygon.shared, polygon.plane));
                    if (b.Count >= 3) back.Add(new Polygon(b, polygon.shared, polygon.plane));
                    break;
            }
        }
    }

    /// <summary>
    /// A convex planar polygon; shared holds the index of the result sub-mesh its triangles go to.
    /// </summary>
    class Polygon
    {
        public List<Vertex> vertices;
        public int shared;
        public CsgPlane plane;

        public Polygon(List<Vertex> vertices, int shared, CsgPlane plane = null)
        {
            this.vertices = vertices;
            this.shared = shared;
            // Without a given plane, the plane is computed from the first three vertices and is
            // null for a degenerate triangle; a given plane is cloned, so flipping one polygon
            // never flips another.
            this.plane = plane != null ? plane.Clone() : CsgPlane.FromPoints(vertices[0].pos, vertices[1].pos, vertices[2].pos);
        }

        public Polygon Clone()
        {
            // A new list, so flipping or splitting the clone leaves this polygon's vertex order as
            // it is.
            return new Polygon(new List<Vertex>(vertices), shared, plane);
        }

        public void Flip()
        {
            // Reversing the order flips the winding, so the face points the other way along with
            // the negated normals and plane.
            vertices.Reverse();
            for (int i = 0; i < vertices.Count; i++) vertices[i] = vertices[i].Flipped();
            plane.Flip();
        }
    }

    /// <summary>
    /// A BSP tree node: a splitting plane, the polygons lying on it and the subtrees in front of
    /// and behind it.
    /// </summary>
    class Node
    {
        /// <summary>
        /// The splitter, taken from the first polygon built into this node; null marks an empty
        /// node.
        /// </summary>
        CsgPlane plane;
        Node front;
        Node back;
        /// <summary>
        /// Polygons coplanar with plane, in either facing.
        /// </summary>
        List<Polygon> polygons = new List<Polygon>();

        public Node(List<Polygon> list = null)
        {
            if (list != null) Build(list);
        }

        /// <summary>
        /// Turns solid space into empty space and back.
        /// </summary>
        public void Invert()
        {
            foreach (Polygon p in polygons) p.Flip();
            if (plane != null) plane.Flip();
            if (front != null) front.Invert();
            if (back != null) back.Invert();
            // The subtrees swap after recursing, because what lay in front of the flipped plane
            // now lies behind it.
            Node temp = front;
            front = back;
            back = temp;
        }

        /// <summary>
        /// Removes the parts of the polygons that are inside this tree's solid.
        /// </summary>
        public List<Polygon> ClipPolygons(List<Polygon> list)
        {
            // An empty node has no splitter, so every polygon passes through unclipped, as a copy
            // of the list.
            if (plane == null) return new List<Polygon>(list);
            List<Polygon> f = new List<Polygon>();
            List<Polygon> b = new List<Polygon>();
            foreach (Polygon p in list)
            {
                // Coplanar polygons are sent to front or back by their facing, together with the
                // rest, so a face on this node's plane is kept or dropped like its neighbours on
                // that side.
                plane.SplitPolygon(p, f, b, f, b);
            }
            if (front != null) f = front.ClipPolygons(f);
            // With no back subtree the back side is solid, so everything that ends up there is
            // dropped; a missing front subtree means empty space, and those polygons stay.
            if (back != null) b = back.ClipPolygons(b);
            else b = new List<Polygon>();
            f.AddRange(b);
            return f;
        }

        /// <summary>
        /// Removes the parts of this tree's polygons that are inside the other tree's solid.
        /// </summary>
        public void ClipTo(Node bsp)
        {
            // Clips this node's own list and then the subtrees' lists; planes and tree shape stay
            // the same, only the polygon lists shrink.
            polygons = bsp.ClipPolygons(polygons);
            if (front != null) front.ClipTo(bsp);
            if (back != null) back.ClipTo(bsp);
        }

        public List<Polygon> AllPolygons()
        {
            List<Polygon> list = new List<Polygon>(polygons);
            if (front != null) list.AddRange(front.AllPolygons());
            if (back != null) list.AddRange(back.AllPolygons());
            return list;
        }

        public void Build(List<Polygon> list)
        {
            if (list.Count == 0) return;
            // Only the first Build on a node picks the splitter; a later Build, such as Subtract
            // adding rhs's faces, keeps it and pushes the new polygons down the existing tree.
            if (plane == null) plane = list[0].plane.Clone();
            List<Polygon> f = new List<Polygon>();
            List<Polygon> b = new List<Polygon>();
            foreach (Polygon p in list)
            {
                // Both coplanar facings go into this node's own list.
                plane.SplitPolygon(p, polygons, polygons, f, b);
            }
            // The splitter's own polygon always stays at this node, so each level passes down
            // fewer polygons and the recursion ends.
            if (f.Count > 0)
            {
                if (front == null) front = new Node();
                front.Build(f);
            }
            if (b.Count > 0)
            {
                if (back == null) back = new Node();
                back.Build(b);
            }
        }
    }

    /// <summary>
    /// The triangles of the object's mesh as world-space polygons. Faces of the cutting object go
    /// to sub-mesh 0 of the result.
    /// </summary>
    static List<Polygon> ToPolygons(GameObject obj, bool cutter)
    {
        List<Polygon> list = new List<Polygon>();
        MeshFilter mf = obj.GetComponent<MeshFilter>();
        if (!mf || !mf.sharedMesh) return list;
        Mesh mesh = mf.sharedMesh;
        // Positions and normals are moved to world space here, so both operands share one frame.
        Matrix4x4 m = obj.transform.localToWorldMatrix;
        Vector3[] verts = mesh.vertices;
        Vector3[] norms = mesh.normals;
        Vector2[] uvs = mesh.uv;
        // Every sub-mesh is read, and index 0 is read even if subMeshCount reports zero.
        for (int s = 0; s < Mathf.Max(1, mesh.subMeshCount); s++)
        {
            int[] tris = mesh.GetTriangles(s);
            // The i + 2 bound skips an incomplete triangle at the end of the index array.
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                List<Vertex> vs = new List<Vertex>(3);
                for (int k = 0; k < 3; k++)
                {
                    int idx = tris[i + k];
                    // Normals and uvs are used only when their arrays have one entry per vertex;
                    // otherwise they are zero, and zero normals are filled in below.
                    Vector3 n = norms != null && norms.Length == verts.Length ? m.MultiplyVector(norms[idx]).normalized : Vector3.zero;
                    Vector2 uv = uvs != null && uvs.Length == verts.Length ? uvs[idx] : Vector2.zero;
                    vs.Add(new Vertex(m.MultiplyPoint3x4(verts[idx]), n, uv));
                }
                Polygon p = new Polygon(vs, cutter ? 0 : s);
                if (p.plane == null) continue; // degenerate triangle
                for (int k = 0; k < 3; k++)
                {
                    // vs is the same list the polygon holds, so replacing an entry updates the
                    // polygon; the face normal only exists once the plane has been computed.
                    if (vs[k].normal == Vector3.zero)
                    {
                        vs[k] = new Vertex(vs[k].pos, p.plane.normal, vs[k].uv);
                    }
                }
                list.Add(p);
            }
        }
        return list;
    }

    static Mesh ToMesh(List<Polygon> polygons, Matrix4x4 toLocal, int subMeshes, bool weld, bool recalculateNormals)
    {
        List<Vector3> verts = new List<Vector3>();
        List<Vector3> norms = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int>[] tris = new List<int>[subMeshes];
        for (int i = 0; i < subMeshes; i++) tris[i] = new List<int>();
        // Maps a rounded text key of position, normal and uv to the index of the vertex already
        // written.
        Dictionary<string, int> welded = new Dictionary<string, int>();
        foreach (Polygon p in polygons)
        {
            int[] idx = new int[p.vertices.Count];
            for (int i = 0; i < p.vertices.Count; i++)
            {
                Vertex v = p.vertices[i];
                Vector3 pos = toLocal.MultiplyPoint3x4(v.pos);
                Vector3 n = toLocal.MultiplyVector(v.normal).normalized;
                if (weld)
                {
                    // Keys round position and uv to 5 decimals and the normal to 3, so corners
                    // that differ below that precision merge; for example, x values of 0.000001
                    // and 0.000004 both print as 0.00000.
                    string key = pos.ToString("F5") + n.ToString("F3") + v.uv.ToString("F5");
                    int found;
                    if (welded.TryGetValue(key, out found))
                    {
                        idx[i] = found;
                        continue;
                    }
                    // Recorded before appending, so the stored index is the one this vertex gets
                    // just below.
                    welded[key] = verts.Count;
                }
                idx[i] = verts.Count;
                verts.Add(pos);
                norms.Add(n);
                uvs.Add(v.uv);
            }
            // Out-of-range shared indices fall into the nearest existing sub-mesh.
            List<int> t = tris[Mathf.Clamp(p.shared, 0, subMeshes - 1)];
            // A fan from the first corner, valid because BSP splits keep polygons convex; a quad
            // with indices a, b, c, d gives (a, b, c) and (a, c, d).
            for (int i = 2; i < idx.Length; i++)
            {
                t.Add(idx[0]);
                t.Add(idx[i - 1]);
                t.Add(idx[i]);
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = "CSG";
        mesh.SetVertices(verts);
        mesh.SetNormals(norms);
        mesh.SetUVs(0, uvs);
        // The count is set before SetTriangles, so every sub-mesh index has a slot.
        mesh.subMeshCount = subMeshes;
        for (int i = 0; i < subMeshes; i++) mesh.SetTriangles(tris[i], i);
        // Recomputing replaces the carried normals; only vertices shared through welding average
        // across faces.
        if (recalculateNormals) mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
