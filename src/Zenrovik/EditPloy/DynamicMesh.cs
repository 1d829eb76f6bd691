using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// A triangle list: the renderable form of a polygon, and the bridge between engine meshes and
    /// editable polygons.
    /// </summary>
    public class DynamicMesh
    {
        public List<Vertex> vertices = new List<Vertex>();
        public List<int> indices = new List<int>();
        public Vector3 normal;
        public int matID;
        /// <summary>
        /// Sub-mesh of each triangle, filled by FromMesh.
        /// </summary>
        public List<int> triangleMatIDs = new List<int>();

        public DynamicMesh()
        {
        }

        public int GetTriangleCount()
        {
            return indices.Count / 3;
        }

        /// <summary>
        /// Reads every sub-mesh of an engine mesh as triangles (positions, first UV set, colours).
        /// </summary>
        public void FromMesh(Mesh mesh)
        {
            vertices.Clear();
            indices.Clear();
            triangleMatIDs.Clear();
            if (mesh == null)
                return;
            Vector3[] positions = mesh.vertices;
            Vector2[] uvs = mesh.uv;
            Color[] colors = mesh.colors;
            for (int i = 0; i < positions.Length; i++)
            {
                Vertex v = new Vertex(positions[i]);
                if (uvs != null && i < uvs.Length)
                    v.uv = uvs[i];
                if (colors != null && i < colors.Length)
                    v.color = colors[i];
                vertices.Add(v);
            }
            int subMeshCount = Mathf.Max(1, mesh.subMeshCount);
            for (int s = 0; s < subMeshCount; s++)
            {
                int[] tris = mesh.subMeshCount > 0 ? mesh.GetTriangles(s) : mesh.triangles;
                if (tris == null)
                    continue;
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    indices.Add(tris[i]);
                    indices.Add(tris[i + 1]);
                    indices.Add(tris[i + 2]);
                    triangleMatIDs.Add(s);
                }
            }
        }

        /// <summary>
        /// One polygon per triangle (degenerate triangles skipped).
        /// </summary>
        public List<SimplePolygon> ToPolygons(int flags)
        {
            List<SimplePolygon> result = new List<SimplePolygon>();
            for (int i = 0; i + 2 < indices.Count; i += 3)
            {
                List<Vertex> tri = new List<Vertex>()
                {
                    vertices[indices[i]].Clone(),
                    vertices[indices[i + 1]].Clone(),
                    vertices[indices[i + 2]].Clone()
                };
                SimplePolygon polygon = new SimplePolygon(tri, null, false, (EPolygonFlag)flags);
                if (polygon.Plane == null)
                    continue;
                int t = i / 3;
                polygon.MatID = t < triangleMatIDs.Count ? triangleMatIDs[t] : matID;
                result.Add(polygon);
            }
            return result;
        }

        /// <summary>
        /// An editable mesh from the triangles: triangles that lie on one plane, share edges and
        /// use the same material are merged back into one polygon.
        /// </summary>
        public EditableMesh ToModel(EPolygonFlag flags)
        {
            EditableMesh model = new EditableMesh();
            List<SimplePolygon> triangles = ToPolygons((int)flags);
            bool[] merged = new bool[triangles.Count];
            for (int i = 0; i < triangles.Count; i++)
            {
                if (merged[i])
                    continue;
                merged[i] = true;
                SimplePolygon group = triangles[i];
                // Grows the group by coplanar neighbours until none is left.
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    for (int j = i + 1; j < triangles.Count; j++)
                    {
                        if (merged[j])
                            continue;
                        SimplePolygon t = triangles[j];
                        if (t.MatID != group.MatID || !t.Plane.IsEquivalent(group.Plane) || !group.IsAdjacent(t))
                            continue;
                        if (!SameUVMapping(group, t))
                            continue;
                        SimplePolygon united = group.Clone();
                        united.Unite(t);
                        if (united.IsEmpty() || united.Segments.GetOutsideLoopCount() != 1)
                            continue;
                        group = united;
                        merged[j] = true;
                        grown = true;
                    }
                }
                model.AddPurePolygon(group);
            }
            return model;
        }

        /// <summary>
        /// True when the UVs of b continue those of a across the shared positions, so merging them
        /// keeps the texture in place.
        /// </summary>
        static bool SameUVMapping(SimplePolygon a, SimplePolygon b)
        {
            for (int i = 0; i < b.GetVertexCount(); i++)
            {
                int idx = a.FindVertexIndex(b.GetVertex(i).pos);
                if (idx >= 0 && !Comparer.IsEquivalent(a.GetVertex(idx).uv, b.GetVertex(i).uv, 0.001f))
                    return false;
            }
            return true;
        }
    }
}
