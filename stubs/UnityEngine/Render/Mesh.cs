// Stand-in for the Unity engine's Mesh, written for this project: keeps its arrays, computes bounds, normals and tangents, and builds the primitives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Arrays are replaced, never changed in place, so a copy made by Instantiate may share them.
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector4[] tangs = new Vector4[0];
        Vector2[][] uvs = new Vector2[8][];
        Color[] cols = new Color[0];
        int[][] indices = { new int[0] };
        MeshTopology[] topologies = { MeshTopology.Triangles };
        Bounds box;

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        static T[] Copy<T>(List<T> l) { return l == null ? new T[0] : l.ToArray(); }

        /// <summary>
        /// In this stub isReadable is always true. In Unity it is false for a mesh not imported as
        /// readable, or after UploadMeshData(true) has freed the CPU copy.
        /// </summary>
        public bool isReadable { get { return true; } }
        public int vertexCount { get { return verts.Length; } }
        public Vector3[] vertices { get { return Copy(verts); } set { verts = Copy(value); } }
        public Vector3[] normals { get { return Copy(norms); } set { norms = Copy(value); } }
        public Vector4[] tangents { get { return Copy(tangs); } set { tangs = Copy(value); } }
        public Vector2[] uv { get { return GetUV(0); } set { uvs[0] = Copy(value); } }
        public Vector2[] uv2 { get { return GetUV(1); } set { uvs[1] = Copy(value); } }
        public Vector2[] uv3 { get { return GetUV(2); } set { uvs[2] = Copy(value); } }
        public Vector2[] uv4 { get { return GetUV(3); } set { uvs[3] = Copy(value); } }
        Vector2[] GetUV(int channel) { return Copy(uvs[channel]); }
        public Color[] colors { get { return Copy(cols); } set { cols = Copy(value); } }
        public Color32[] colors32 { get { return cols.Select(c => (Color32)c).ToArray(); } set { cols = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); } }
        public Bounds bounds { get { return box; } set { box = value; } }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < indices.Length; i++) if (topologies[i] == MeshTopology.Triangles) all.AddRange(indices[i]);
                return all.ToArray();
            }
            set
            {
                if (!IndicesFit(value)) return;
                indices = new[] { Copy(value) };
                topologies = new[] { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return indices.Length; }
            set
            {
                int n = Math.Max(value, 1);
                var ni = new int[n][]; var nt = new MeshTopology[n];
                for (int i = 0; i < n; i++) { ni[i] = i < indices.Length ? indices[i] : new int[0]; nt[i] = i < topologies.Length ? topologies[i] : MeshTopology.Triangles; }
                indices = ni; topologies = nt;
            }
        }

        // Unity logs these mistakes and ignores the call.
        bool IndicesFit(int[] ids)
        {
            if (ids != null) foreach (int i in ids)
                    if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + ids.Length + ", VertexCount: " + verts.Length); return false; }
            return true;
        }
        bool SubMeshFits(int submesh)
        {
            if (submesh >= 0 && submesh < indices.Length) return true;
            Debug.LogError("Failed getting or setting triangles. Submesh index " + submesh + " is out of bounds (subMeshCount " + indices.Length + ").");
            return false;
        }

        public void SetIndices(int[] ids, MeshTopology topology, int submesh) { SetIndices(ids, topology, submesh, true); }
        public void SetIndices(int[] ids, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (!SubMeshFits(submesh) || !IndicesFit(ids)) return;
            var ni = (int[][])indices.Clone(); var nt = (MeshTopology[])topologies.Clone();
            ni[submesh] = Copy(ids); nt[submesh] = topology;
            indices = ni; topologies = nt;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(int[] tris, int submesh) { SetIndices(tris, MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds) { SetIndices(tris, MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetTriangles(List<int> tris, int submesh) { SetIndices(Copy(tris), MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds) { SetIndices(Copy(tris), MeshTopology.Triangles, submesh, calculateBounds); }
        public int[] GetTriangles(int submesh) { return SubMeshFits(submesh) && topologies[submesh] == MeshTopology.Triangles ? Copy(indices[submesh]) : new int[0]; }
        public int[] GetIndices(int submesh) { return SubMeshFits(submesh) ? Copy(indices[submesh]) : new int[0]; }
        public MeshTopology GetTopology(int submesh) { return SubMeshFits(submesh) ? topologies[submesh] : MeshTopology.Triangles; }
        public uint GetIndexCount(int submesh) { return SubMeshFits(submesh) ? (uint)indices[submesh].Length : 0; }

        public void SetVertices(List<Vector3> inVertices) { verts = Copy(inVertices); }
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(verts); }
        public void SetNormals(List<Vector3> inNormals) { norms = Copy(inNormals); }
        public void GetNormals(List<Vector3> result) { result.Clear(); result.AddRange(norms); }
        public void SetTangents(List<Vector4> inTangents) { tangs = Copy(inTangents); }
        public void SetColors(List<Color> inColors) { cols = Copy(inColors); }
        public void SetUVs(int channel, List<Vector2> inUVs) { uvs[channel] = Copy(inUVs); }
        public void SetUVs(int channel, Vector2[] inUVs) { uvs[channel] = Copy(inUVs); }
        public void GetUVs(int channel, List<Vector2> result) { result.Clear(); if (uvs[channel] != null) result.AddRange(uvs[channel]); }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            verts = new Vector3[0]; norms = new Vector3[0]; tangs = new Vector4[0]; cols = new Color[0];
            uvs = new Vector2[8][];
            indices = new int[indices.Length][];
            for (int i = 0; i < indices.Length; i++) indices[i] = new int[0];
            topologies = (MeshTopology[])topologies.Clone();
            box = new Bounds();
        }
        /// <summary>
        /// The body is empty in this stub. Unity uses this call as a hint that the mesh will be
        /// updated often.
        /// </summary>
        public void MarkDynamic() { }
        /// <summary>
        /// This stub ignores both the upload and markNoLongerReadable, so the arrays stay readable.
        /// Unity sends the data to the GPU, and when the flag is true it frees the CPU copy, after
        /// which reading the arrays fails.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        /// <summary>
        /// This stub leaves vertex and index order unchanged. Unity reorders them for GPU
        /// vertex-cache use.
        /// </summary>
        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { box = new Bounds(); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            box = new Bounds((min + max) * 0.5f, max - min);
        }

        // Each vertex gets the sum of its triangles' face normals, weighted by area (Unity's clockwise front faces).
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            foreach (int[] tri in TriangleLists())
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    int a = tri[i], b = tri[i + 1], c = tri[i + 2];
                    Vector3 face = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void RecalculateTangents()
        {
            Vector2[] uv0 = uvs[0];
            if (uv0 == null || uv0.Length != verts.Length) { tangs = Enumerable.Repeat(new Vector4(1, 0, 0, 1), verts.Length).ToArray(); return; }
            if (norms.Length != verts.Length) RecalculateNormals();
            var tan = new Vector3[verts.Length]; var bitan = new Vector3[verts.Length];
            foreach (int[] tri in TriangleLists())
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    int a = tri[i], b = tri[i + 1], c = tri[i + 2];
                    Vector3 e1 = verts[b] - verts[a], e2 = verts[c] - verts[a];
                    Vector2 d1 = uv0[b] - uv0[a], d2 = uv0[c] - uv0[a];
                    float det = d1.x * d2.y - d2.x * d1.y;
                    if (Math.Abs(det) < 1e-12f) continue;
                    float r = 1f / det;
                    Vector3 t = (e1 * d2.y - e2 * d1.y) * r, bt = (e2 * d1.x - e1 * d2.x) * r;
                    tan[a] += t; tan[b] += t; tan[c] += t;
                    bitan[a] += bt; bitan[b] += bt; bitan[c] += bt;
                }
            var result = new Vector4[verts.Length];
            for (int i = 0; i < result.Length; i++)
            {
                Vector3 n = norms[i], t = Vector3.ProjectOnPlane(tan[i], n).normalized;
                if (t == Vector3.zero) t = Vector3.Cross(n, Math.Abs(n.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
                float w = Vector3.Dot(Vector3.Cross(n, t), bitan[i]) < 0f ? -1f : 1f;
                result[i] = new Vector4(t.x, t.y, t.z, w);
            }
            tangs = result;
        }

        IEnumerable<int[]> TriangleLists()
        {
            for (int i = 0; i < indices.Length; i++) if (topologies[i] == MeshTopology.Triangles) yield return indices[i];
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<Vector4>(); var c = new List<Color>();
            var uv = Enumerable.Range(0, 4).Select(_ => new List<Vector2>()).ToArray();
            var subs = new List<int[]>();
            bool hasN = false, hasT = false, hasC = false; var hasUV = new bool[4];
            foreach (CombineInstance ci in combine)
                if (ci.mesh != null)
                {
                    hasN |= ci.mesh.norms.Length > 0; hasT |= ci.mesh.tangs.Length > 0; hasC |= ci.mesh.cols.Length > 0;
                    for (int k = 0; k < 4; k++) hasUV[k] |= ci.mesh.uvs[k] != null && ci.mesh.uvs[k].Length > 0;
                }
            var merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                Matrix4x4 nmat = mat.inverse.transpose;
                int start = v.Count, count = m.verts.Length;
                foreach (Vector3 p in m.verts) v.Add(mat.MultiplyPoint3x4(p));
                if (hasN) for (int i = 0; i < count; i++) n.Add(i < m.norms.Length ? nmat.MultiplyVector(m.norms[i]).normalized : Vector3.zero);
                if (hasT) for (int i = 0; i < count; i++)
                    {
                        Vector4 tg = i < m.tangs.Length ? m.tangs[i] : new Vector4(1, 0, 0, 1);
                        Vector3 d = mat.MultiplyVector(new Vector3(tg.x, tg.y, tg.z)).normalized;
                        t.Add(new Vector4(d.x, d.y, d.z, tg.w));
                    }
                if (hasC) for (int i = 0; i < count; i++) c.Add(i < m.cols.Length ? m.cols[i] : Color.white);
                for (int k = 0; k < 4; k++)
                    if (hasUV[k]) for (int i = 0; i < count; i++) uv[k].Add(m.uvs[k] != null && i < m.uvs[k].Length ? m.uvs[k][i] : Vector2.zero);
                int sub = Mathf.Clamp(ci.subMeshIndex, 0, m.indices.Length - 1);
                int[] ids = m.indices[sub].Select(i => i + start).ToArray();
                if (mergeSubMeshes) merged.AddRange(ids); else subs.Add(ids);
            }
            Clear(false);
            verts = v.ToArray(); norms = n.ToArray(); tangs = t.ToArray(); cols = c.ToArray();
            for (int k = 0; k < 4; k++) uvs[k] = hasUV[k] ? uv[k].ToArray() : null;
            if (mergeSubMeshes) subs = new List<int[]> { merged.ToArray() };
            if (subs.Count == 0) subs.Add(new int[0]);
            indices = subs.ToArray();
            topologies = Enumerable.Repeat(MeshTopology.Triangles, subs.Count).ToArray();
            RecalculateBounds();
        }

        internal Mesh Duplicate()
        {
            var m = new Mesh
            {
                verts = verts, norms = norms, tangs = tangs, cols = cols, uvs = (Vector2[][])uvs.Clone(),
                indices = (int[][])indices.Clone(), topologies = (MeshTopology[])topologies.Clone(), box = box
            };
            m.name = name + " Instance";
            return m;
        }

        // Unity's built-in primitives: a unit cube, a 1x1 quad facing -z, a 10x10 plane facing up, spheres of radius 0.5, 2 high cylinder and capsule.
        internal static Mesh Primitive(PrimitiveType type)
        {
            var b = new MeshBuilder();
            switch (type)
            {
                case PrimitiveType.Cube: b.Cube(); break;
                case PrimitiveType.Quad: b.Quad(); break;
                case PrimitiveType.Plane: b.Plane(); break;
                case PrimitiveType.Sphere: b.Lathe(24, Enumerable.Range(0, 17).Select(k => new Vector2(k / 16f, 0))); break;
                case PrimitiveType.Capsule: b.Lathe(24, Enumerable.Range(0, 9).Select(k => new Vector2(k / 16f, -0.5f)).Concat(Enumerable.Range(8, 9).Select(k => new Vector2(k / 16f, 0.5f)))); break;
                case PrimitiveType.Cylinder: b.Cylinder(20); break;
            }
            Mesh m = b.Build();
            m.name = type.ToString();
            return m;
        }

        sealed class MeshBuilder
        {
            readonly List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            readonly List<Vector2> uv = new List<Vector2>();
            readonly List<int> tri = new List<int>();

            int Add(Vector3 p, Vector3 normal, Vector2 t) { v.Add(p); n.Add(normal); uv.Add(t); return v.Count - 1; }

            // A face from its centre, its normal and two half-axes; corners wind clockwise seen from the front.
            void Face(Vector3 c, Vector3 normal, Vector3 right, Vector3 up)
            {
                int i0 = Add(c - right - up, normal, new Vector2(0, 0));
                int i1 = Add(c + right - up, normal, new Vector2(1, 0));
                int i2 = Add(c - right + up, normal, new Vector2(0, 1));
                int i3 = Add(c + right + up, normal, new Vector2(1, 1));
                tri.AddRange(new[] { i0, i3, i1, i3, i0, i2 });
            }
            public void Quad() { Face(Vector3.zero, Vector3.back, Vector3.right * 0.5f, Vector3.up * 0.5f); }
            public void Cube()
            {
                Face(Vector3.back * 0.5f, Vector3.back, Vector3.right * 0.5f, Vector3.up * 0.5f);
                Face(Vector3.forward * 0.5f, Vector3.forward, Vector3.left * 0.5f, Vector3.up * 0.5f);
                Face(Vector3.right * 0.5f, Vector3.right, Vector3.forward * 0.5f, Vector3.up * 0.5f);
                Face(Vector3.left * 0.5f, Vector3.left, Vector3.back * 0.5f, Vector3.up * 0.5f);
                Face(Vector3.up * 0.5f, Vector3.up, Vector3.right * 0.5f, Vector3.forward * 0.5f);
                Face(Vector3.down * 0.5f, Vector3.down, Vector3.right * 0.5f, Vector3.back * 0.5f);
            }
            public void Plane()
            {
                for (int z = 0; z <= 10; z++)
                    for (int x = 0; x <= 10; x++)
                        Add(new Vector3(5 - x, 0, 5 - z), Vector3.up, new Vector2(x / 10f, z / 10f));
                for (int z = 0; z < 10; z++)
                    for (int x = 0; x < 10; x++)
                    {
                        int i = z * 11 + x;
                        tri.AddRange(new[] { i, i + 11, i + 1, i + 1, i + 11, i + 12 });
                    }
            }
            // Rows of half-circle profiles about y: each row is (t from bottom 0 to top 1, height offset), radius 0.5.
            public void Lathe(int segments, IEnumerable<Vector2> rows)
            {
                int count = 0;
                foreach (Vector2 row in rows)
                {
                    float t = row.x, angle = t * Mathf.PI;
                    for (int s = 0; s <= segments; s++)
                    {
                        float a = 2 * Mathf.PI * s / segments;
                        var dir = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
                        Vector3 normal = dir * Mathf.Sin(angle) - Vector3.up * Mathf.Cos(angle);
                        Add(normal * 0.5f + Vector3.up * row.y, normal.normalized, new Vector2((float)s / segments, t));
                    }
                    count++;
                }
                Strip(segments, count - 1, 0);
            }
            void Strip(int segments, int rings, int start)
            {
                int row = segments + 1;
                for (int r = 0; r < rings; r++)
                    for (int s = 0; s < segments; s++)
                    {
                        int i = start + r * row + s;
                        tri.AddRange(new[] { i, i + row, i + 1, i + 1, i + row, i + row + 1 });
                    }
            }
            public void Cylinder(int segments)
            {
                int start = v.Count;
                for (int r = 0; r <= 1; r++)
                    for (int s = 0; s <= segments; s++)
                    {
                        float a = 2 * Mathf.PI * s / segments;
                        var dir = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
                        Add(dir * 0.5f + Vector3.up * (r * 2 - 1), dir, new Vector2((float)s / segments, r));
                    }
                Strip(segments, 1, start);
                foreach (int side in new[] { -1, 1 })
                {
                    int c = Add(Vector3.up * side, Vector3.up * side, new Vector2(0.5f, 0.5f));
                    for (int s = 0; s < segments; s++)
                    {
                        float a0 = 2 * Mathf.PI * s / segments, a1 = 2 * Mathf.PI * (s + 1) / segments;
                        int p0 = Add(new Vector3(Mathf.Cos(a0) * 0.5f, side, Mathf.Sin(a0) * 0.5f), Vector3.up * side, new Vector2(0.5f + Mathf.Cos(a0) * 0.5f, 0.5f + Mathf.Sin(a0) * 0.5f));
                        int p1 = Add(new Vector3(Mathf.Cos(a1) * 0.5f, side, Mathf.Sin(a1) * 0.5f), Vector3.up * side, new Vector2(0.5f + Mathf.Cos(a1) * 0.5f, 0.5f + Mathf.Sin(a1) * 0.5f));
                        tri.AddRange(side > 0 ? new[] { c, p1, p0 } : new[] { c, p0, p1 });
                    }
                }
            }
            public Mesh Build()
            {
                var m = new Mesh { vertices = v.ToArray(), normals = n.ToArray(), uv = uv.ToArray() };
                m.triangles = tri.ToArray();
                m.RecalculateTangents();
                return m;
            }
        }
    }
}
