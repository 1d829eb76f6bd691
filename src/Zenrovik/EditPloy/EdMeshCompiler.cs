/*
 * Turns the canvas polygons of an editable poly into an engine mesh and returns the materials that
 * match its sub-meshes. Compile first gathers smoothed corner normals for each group with
 * BuildSmoothNormals. It then walks the polygons, appending each one's triangulated renderable
 * vertices and adding its offset indices to the sub-mesh for its material ID. The filled lists are
 * written to the passed Mesh in one go, after which the poly's material array is resized and
 * copied into the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Builds an engine mesh from the faces of the current canvas: every face is triangulated,
    /// faces are grouped into one sub-mesh per material ID, normals are the face normals (averaged
    /// at shared corners inside a smoothing group), UVs and colours come from the vertices.
    /// </summary>
    public static class EdMeshCompiler
    {
        /// <summary>
        /// Returns null and leaves the mesh untouched when either argument is null.
        /// </summary>
        public static CompileModelResult Compile(EditablePoly editablePoly, Mesh mesh)
        {
            if (editablePoly == null || mesh == null)
                return null;
            EditableMesh editableMesh = editablePoly.EditableMesh;
            List<SimplePolygon> polygons = editableMesh.GetPolygons(editableMesh.Canvas);

            // Starts at 0, so at least one sub-mesh exists even with no polygons; the sub-mesh
            // count is the highest material ID plus one, so IDs 0 and 3 give four sub-meshes, two
            // of them empty.
            int maxMatID = 0;
            for (int i = 0; i < polygons.Count; i++)
                maxMatID = Mathf.Max(maxMatID, polygons[i].MatID);

            SmoothingGroupManager smoothing = editableMesh.smoothingGroups;
            Dictionary<SmoothingGroup, SortedDictionary<Vector3, Vector3>> smoothNormals = BuildSmoothNormals(smoothing);

            List<Vector3> positions = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<List<int>> subMeshes = new List<List<int>>();
            for (int i = 0; i <= maxMatID; i++)
                subMeshes.Add(new List<int>());

            for (int i = 0; i < polygons.Count; i++)
            {
                SimplePolygon polygon = polygons[i];
                // Open polygons and ones without a plane have no usable normal or fill, so they
                // add nothing to the mesh.
                if (polygon.IsOpen() || polygon.Plane == null)
                    continue;
                DynamicMesh renderable = polygon.RenderableMesh;
                if (renderable == null || renderable.indices.Count == 0)
                    continue;
                SmoothingGroup group = smoothing != null ? smoothing.FindGroup(polygon) : null;
                SortedDictionary<Vector3, Vector3> groupNormals = null;
                if (group != null)
                    smoothNormals.TryGetValue(group, out groupNormals);
                // Renderable indices are local to the polygon, so a polygon whose vertices start
                // at 4 turns its triangle 0,1,2 into 4,5,6.
                int start = positions.Count;
                for (int v = 0; v < renderable.vertices.Count; v++)
                {
                    Vertex vertex = renderable.vertices[v];
                    positions.Add(vertex.pos);
                    Vector3 n = polygon.Plane.Normal;
                    Vector3 smooth;
                    // A corner takes its group's smoothed normal only when its position is a key
                    // in that group's map; otherwise, and for faces outside any group, the flat
                    // plane normal is used.
                    if (groupNormals != null && groupNormals.TryGetValue(vertex.pos, out smooth))
                        n = smooth;
                    normals.Add(n);
                    uvs.Add(vertex.uv);
                    colors.Add(vertex.color);
                }
                // Negative material IDs fall into sub-mesh 0.
                List<int> target = subMeshes[Mathf.Max(0, polygon.MatID)];
                for (int t = 0; t < renderable.indices.Count; t++)
                    target.Add(start + renderable.indices[t]);
            }

            // Clearing first drops the old triangles, so assigning a shorter vertex array cannot
            // leave indices pointing past its end.
            mesh.Clear();
            mesh.vertices = positions.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors = colors.ToArray();
            mesh.subMeshCount = subMeshes.Count;
            for (int s = 0; s < subMeshes.Count; s++)
                mesh.SetTriangles(subMeshes[s].ToArray(), s);
            mesh.RecalculateBounds();

            editablePoly.SetMatsLength(maxMatID);
            // One material per sub-mesh, taken in order from the poly's material array after
            // SetMatsLength has sized it.
            Material[] materials = new Material[subMeshes.Count];
            for (int s = 0; s < materials.Length; s++)
                materials[s] = editablePoly.materials[s];
            return new CompileModelResult(materials);
        }

        /// <summary>
        /// For each smoothing group, the averaged normal at every corner position its faces share.
        /// </summary>
        static Dictionary<SmoothingGroup, SortedDictionary<Vector3, Vector3>> BuildSmoothNormals(SmoothingGroupManager smoothing)
        {
            Dictionary<SmoothingGroup, SortedDictionary<Vector3, Vector3>> result = new Dictionary<SmoothingGroup, SortedDictionary<Vector3, Vector3>>();
            if (smoothing == null)
                return result;
            for (int g = 0; g < smoothing.GetSmoothingGroupCount(); g++)
            {
                SmoothingGroup group = smoothing.GetSmoothingGroup(g);
                SortedDictionary<Vector3, Vector3> sums = new SortedDictionary<Vector3, Vector3>(new Vector3Comparer());
                for (int p = 0; p < group.GetPolygonCount(); p++)
                {
                    SimplePolygon polygon = group.GetPolygon(p);
                    if (polygon.Plane == null)
                        continue;
                    // Each face adds its plane normal weighted by its area, so larger faces pull
                    // the shared normal harder: an up-facing face of area 2 and a right-facing
                    // face of area 1 sum to (1,2,0), which normalizes to about (0.45,0.89,0). The
                    // 1e-6 floor keeps a degenerate face's weight above zero.
                    float area = Mathf.Max(polygon.GetArea(), 1e-6f);
                    for (int v = 0; v < polygon.GetVertexCount(); v++)
                    {
                        Vector3 pos = polygon.GetVertex(v).pos;
                        Vector3 sum;
                        sums.TryGetValue(pos, out sum);
                        sums[pos] = sum + polygon.Plane.Normal * area;
                    }
                }
                SortedDictionary<Vector3, Vector3> normals = new SortedDictionary<Vector3, Vector3>(new Vector3Comparer());
                foreach (KeyValuePair<Vector3, Vector3> kv in sums)
                    normals[kv.Key] = kv.Value.normalized;
                result[group] = normals;
            }
            return result;
        }
    }

}
