using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class EditPolyContext
    {
        /// <summary>
        /// Falls back to EditablePoly.ActiveObj when no poly is passed. When a poly is present, its
        /// materials list ends up holding at least one entry, so compiled meshes have a material to
        /// use.
        /// </summary>
        public EditPolyContext(EditablePoly _modeler = null)
        {
            editablePoly = _modeler ?? EditablePoly.ActiveObj;
            if (editablePoly != null && (editablePoly.materials == null || editablePoly.materials.Count == 0))
            {
                if (editablePoly.materials == null)
                    editablePoly.materials = new List<Material>();
                editablePoly.materials.Add(EditorUtil.CreateDefaultMaterial(null, true));
            }
        }

        /// <summary>
        /// The poly this context edits. Nearly every member reads this field, so members such as
        /// EditableMesh or Name throw when it is null.
        /// </summary>
        public EditablePoly editablePoly;
        /// <summary>
        /// Written only by CountTriangles. It holds the triangle total of the main mesh plus the
        /// shelf mesh.
        /// </summary>
        public int totalTriangleCount;

        /// <summary>
        /// Returns the global active object, not the editablePoly field, so it can differ from the
        /// poly given to the constructor.
        /// </summary>
        public EditablePoly EditablePoly
        {
            get
            {
                return EditablePoly.ActiveObj;
            }
        }

        /// <summary>
        /// Camera culling mask with the auxiliary layer's bit cleared. A mask of ~0 (every layer)
        /// comes back with only that one bit off. This throws when Camera.main is null, which
        /// happens when no camera is tagged MainCamera.
        /// </summary>
        public static int HitMask
        {
            get
            {
                return Camera.main.cullingMask & ~(1 << LyMgr.L_Auxiliary);
            }
        }

        public VertexDict VertexDict
        {
            get
            {
                return EditableMesh.Dict.vertexDict;
            }
        }

        /// <summary>
        /// Reads through the editablePoly field, so SmoothingGroups and UvIslandManager return null
        /// only when the poly exists but has no mesh.
        /// </summary>
        public EditableMesh EditableMesh
        {
            get
            {
                return editablePoly.EditableMesh;
            }
        }

        public SmoothingGroupManager SmoothingGroups
        {
            get
            {
                if (EditableMesh == null)
                    return null;
                return EditableMesh.smoothingGroups;
            }
        }

        public UVIslandManager UvIslandManager
        {
            get
            {
                if (EditableMesh == null)
                    return null;
                return EditableMesh.uvIslandManager;
            }
        }

        public string Name
        {
            get
            {
                return editablePoly.gameObject.name;
            }
        }

        /// <summary>
        /// The origin is converted as a point (translation applied) and the direction as a vector
        /// (translation ignored). Under scaling, the direction is not unit length.
        /// </summary>
        public Ray LocalRay
        {
            get
            {
                Ray ray = EditorUtil.WorldRay();
                return new Ray()
                {
                    origin = WorldToLocalTM.MultiplyPoint(ray.origin),
                    direction = WorldToLocalTM.MultiplyVector(ray.direction)
                };
            }
        }

        /// <summary>
        /// Destroys the modeler-specific object and detaches meshes from the cached helper objects.
        /// It then empties the caches so the lazy getters search for the children again on their
        /// next use.
        /// </summary>
        public void ClearSystemObjects()
        {
            GameObject modelerSpecificObject = EditorUtil.GetModelerSpecificObject(editablePoly, false);
            if (modelerSpecificObject != null)
                Object.DestroyImmediate(modelerSpecificObject, true);

            List<GameObject> list = new List<GameObject>()
      {
        shelfObject_,
        polygonSelectionObject_
      };
            for (int index = 0; index < vertexSelectionObjects_.Length; ++index)
                list.Add(vertexSelectionObjects_[index]);
            for (int index = 0; index < list.Count; ++index)
            {
                // Casting to UnityEngine.Object uses Unity's overloaded ==, which also treats
                // destroyed objects as null, so unset slots and dead objects are both skipped.
                if (!((Object)list[index] == (Object)null))
                {
                    MeshFilter component = list[index].GetComponent<MeshFilter>();
                    if ((Object)component != (Object)null)
                        component.mesh = (Mesh)null;
                }
            }

            shelfObject_ = (GameObject)null;
            polygonSelectionObject_ = (GameObject)null;
            for (int index = 0; index < vertexSelectionObjects_.Length; ++index)
                vertexSelectionObjects_[index] = (GameObject)null;
        }

        /// <summary>
        /// Uses UvIslandManager and SmoothingGroups without null checks, so EditableMesh must exist
        /// before this is called.
        /// </summary>
        public void AssignInstanceIDToAllResources()
        {
            for (int index = 0; index < EditableMesh.GetPolygonCount(); ++index)
                EditableMesh.GetPolygon(index).AssignInstanceID();
            for (int uvIslandIndex = 0; uvIslandIndex < UvIslandManager.GetUVIslandCount(); ++uvIslandIndex)
                UvIslandManager.GetUVIsland(uvIslandIndex).AssignInstanceID();
            for (int smoothingGroupIndex = 0; smoothingGroupIndex < SmoothingGroups.GetSmoothingGroupCount(); ++smoothingGroupIndex)
                SmoothingGroups.GetSmoothingGroup(smoothingGroupIndex).AssignInstanceID();
        }

        public void RefreshResources()
        {
            if (UvIslandManager != null)
                UvIslandManager.Refresh();
            if (SmoothingGroups == null)
                return;
            SmoothingGroups.Refresh();
        }

        /// <summary>
        /// Order matters here. Resources are refreshed before compiling, and the collider is
        /// pointed at the filter's mesh only afterwards, so the physics stage of Raycast sees the
        /// fresh geometry. Without a MeshCollider, nothing is synced. A collider with no MeshFilter
        /// beside it is given a null mesh.
        /// </summary>
        public void CompileAll()
        {
            RefreshResources();
            CompileModel(-1);
            MeshCollider component = ((Component)editablePoly).GetComponent<MeshCollider>();
            if (!((Object)component != (Object)null))
                return;
            MeshFilter component1 = ((Component)editablePoly).GetComponent<MeshFilter>();
            if ((Object)component1 != (Object)null)
            {
                component.sharedMesh = component1.sharedMesh;
            }
            else
            {
                component.sharedMesh = (Mesh)null;
            }
        }

        /// <summary>
        /// This getter has side effects. It adds a MeshFilter and a Mesh when they are missing. It
        /// names the mesh after the instance ID of EditPolyEx.Context's poly, not necessarily this
        /// context's poly. The uint cast turns a negative ID into a large positive one: -1234
        /// becomes "um_4294966062".
        /// </summary>
        public MeshFilter MeshFilter
        {
            get
            {
                MeshFilter meshFilter = ((Component)((Component)editablePoly).transform).gameObject.GetComponent<MeshFilter>();
                if ((Object)meshFilter == (Object)null)
                    meshFilter = (MeshFilter)((Component)((Component)editablePoly).transform).gameObject.AddComponent<MeshFilter>();
                if ((Object)meshFilter != (Object)null)
                {
                    meshFilter.hideFlags = HideFlags.None;
                    if ((Object)meshFilter.sharedMesh == (Object)null)
                        meshFilter.mesh = new Mesh();
                    if (EditPolyEx.Context != null)
                        ((Object)meshFilter.sharedMesh).name = "um_" + ((uint)((Object)EditPolyEx.Context.editablePoly).GetInstanceID()).ToString();
                }
                return meshFilter;
            }
        }

        /// <summary>
        /// Returns null when there is no poly. When it has to add the renderer, it also sets
        /// sortingOrder to 0 and calls EnableHighlight(false, null); an existing renderer is
        /// returned untouched.
        /// </summary>
        public MeshRenderer MeshRenderer
        {
            get
            {
                if (editablePoly == null)
                    return null;
                MeshRenderer meshRenderer = ((Component)((Component)this.editablePoly).transform).gameObject.GetComponent<MeshRenderer>();
                if ((Object)meshRenderer == (Object)null)
                {
                    meshRenderer = (MeshRenderer)((Component)((Component)this.editablePoly).transform).gameObject.AddComponent<MeshRenderer>();
                    ((Renderer)meshRenderer).sortingOrder = 0;
                    EditorUtil.EnableHighlight(false, null);
                }
                return meshRenderer;
            }
        }

        public Matrix4x4 LocalToWorldMatrix
        {
            get
            {
                return ((Component)editablePoly).transform.localToWorldMatrix;
            }
        }

        /// <summary>
        /// The inverse of LocalToWorldMatrix. Both are read from the transform on each access, so
        /// they follow any later moves.
        /// </summary>
        public Matrix4x4 WorldToLocalTM
        {
            get
            {
                return ((Component)editablePoly).transform.worldToLocalMatrix;
            }
        }

        /// <summary>
        /// The child is looked up only while the cache is empty. HideAndDontSave is reapplied on
        /// every access, which hides the child from the hierarchy and keeps it out of saved scenes.
        /// </summary>
        public GameObject ShelfObject
        {
            get
            {
                if ((Object)shelfObject_ == (Object)null)
                    shelfObject_ = EditorUtil.FindChildObject(editablePoly, "__canvas_object__", 1);
                if ((Object)shelfObject_ != (Object)null)
                    shelfObject_.hideFlags = HideFlags.HideAndDontSave;
                return shelfObject_;
            }
        }

        public GameObject PolygonSelectionObject
        {
            get
            {
                if ((Object)polygonSelectionObject_ == (Object)null)
                    polygonSelectionObject_ = EditorUtil.FindChildObject(editablePoly, "__polygon_selection_object__", 2);
                if ((Object)polygonSelectionObject_ != (Object)null)
                    polygonSelectionObject_.hideFlags = HideFlags.HideAndDontSave;
                return polygonSelectionObject_;
            }
        }

        /// <summary>
        /// idx must lie in 0..3 because the cache array has four slots. For idx 2 the searched name
        /// is "__vertex_selection_object2__".
        /// </summary>
        public GameObject GetVertexSelectionObject(int idx)
        {
            if ((Object)vertexSelectionObjects_[idx] == (Object)null)
                vertexSelectionObjects_[idx] = EditorUtil.FindChildObject(editablePoly, "__vertex_selection_object" + idx.ToString() + "__", 2);
            if ((Object)vertexSelectionObjects_[idx] != (Object)null)
                vertexSelectionObjects_[idx].hideFlags = HideFlags.HideAndDontSave;
            return vertexSelectionObjects_[idx];
        }

        /// <summary>
        /// canvas -1 compiles both canvases, and 0 or 1 compiles only that one. For canvas 1, pass
        /// 0 is skipped; pass 1 mirrors the mesh and compiles it into the shelf object. When no
        /// shelf object exists, canvas 1 is mirrored but not compiled. Triangles are recounted and
        /// OnChanged fires even when nothing was compiled.
        /// </summary>
        public void CompileModel(int canvas = -1)
        {
            using (new CanvasReconstructor(EditableMesh))
            {
                for (int i = 0; i < 2; i++)
                {
                    if (canvas == -1 || canvas == i)
                    {
                        MirrorHelper.MirrorAll(i, EditableMesh);
                        EditableMesh.Canvas = i;
                        if (EditableMesh.Canvas == 0)
                        {
                            // Reaching MeshFilter and MeshRenderer here can create those
                            // components. Materials change only when Compile returns a result with
                            // non-null materials.
                            CompileModelResult Rslt = EdMeshCompiler.Compile(editablePoly, MeshFilter.sharedMesh);
                            FillMeshRenderer(MeshRenderer, Rslt == null ? null : Rslt.materials);
                        }
                        else if (ShelfObject != null)
                        {
                            // ShelfObject is non-null on this path, but it must carry a
                            // MeshFilter, or reading sharedMesh two lines below throws.
                            MeshFilter meshFilter = ShelfObject?.GetComponent<MeshFilter>();
                            MeshRenderer meshRenderer = ShelfObject?.GetComponent<MeshRenderer>();
                            CompileModelResult Rslt = EdMeshCompiler.Compile(editablePoly, meshFilter.sharedMesh);
                            FillMeshRenderer(meshRenderer, Rslt == null ? null : Rslt.materials);
                            EditorUtil.EnableWireFrame(meshRenderer, false);
                        }
                    }
                }
            }
            CountTriangles();
            UModelerEditor.OnChanged();
        }

        public void CountTriangles()
        {
            MeshFilter meshFilter = ShelfObject?.GetComponent<MeshFilter>();
            // The main filter comes from the property, so counting can add a MeshFilter to the
            // poly. The shelf filter is null when there is no shelf object.
            totalTriangleCount = EditorUtil.CountTriangle(MeshFilter) + EditorUtil.CountTriangle(meshFilter);
        }

        /// <summary>
        /// Results are in local space and come from three stages in order. First, polygons on the
        /// given canvas are hit by EditPolyEx's local ray; a hit on a mirrored polygon returns
        /// false at once, without trying the later stages. Second, physics runs over HitMask.
        /// Third, the ground plane is tried. If all three miss, false is returned with a default
        /// hit.
        /// </summary>
        public bool Raycast(int canvas, out RaycastHit hit, out SimplePolygon outPolygon)
        {
            // t is shared: the polygon search and the ground-plane test each write the distance
            // along their own ray.
            float t = 0.0f;
            outPolygon = null;
            hit = new RaycastHit();
            Ray localRay = EditPolyEx.LocalRay;
            outPolygon = EditorUtil.FindPolygonInEdMesh(canvas, EditableMesh, localRay, out t);
            if (outPolygon != null)
            {
                if (MirrorHelper.IsMirrored(outPolygon))
                    return false;
                hit = new RaycastHit();
                hit.point = localRay.origin + localRay.direction * t;
                hit.normal = outPolygon.Plane.Normal;
                return true;
            }
            Ray ray = EditorUtil.WorldRay();
            if (Physics.Raycast(ray, out hit, float.MaxValue, HitMask))
            {
                // The offset is applied in world units along the world normal, before conversion,
                // so the point sits just off the struck surface.
                hit.point += hit.normal.normalized * UModelerSettings.globalOffset;
                hit.point = WorldToLocalTM.MultiplyPoint(hit.point);
                // Normals use the transpose of the local-to-world matrix, which is the inverse
                // transpose of world-to-local. This keeps them perpendicular to surfaces under
                // non-uniform scale. The result is not renormalised.
                hit.normal = LocalToWorldMatrix.transpose.MultiplyVector(hit.normal);
                return true;
            }
            hit = new RaycastHit();
            // Last stage: a world plane built from the up vector with distance 0. Its normal goes
            // through the same transpose transform as a physics normal, and it is not renormalized
            // either.
            PlaneEx groundPlane = new PlaneEx(new Vector3(0.0f, 1f, 0.0f), 0.0f);
            if (groundPlane.Raycast(ray, out t))
            {
                hit.point = WorldToLocalTM.MultiplyPoint(ray.origin + ray.direction * t);
                hit.normal = LocalToWorldMatrix.transpose.MultiplyVector(groundPlane.Normal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The colour is chosen per polygon from its mirror state. Polygons with holes draw their
        /// outer loop and each hole through DrawLoopEdges, which applies the selection filter.
        /// Polygons without holes are handed whole to DrawingUtil.
        /// </summary>
        public void DrawModelEdges(Color color, Color mirroredColor)
        {
            using (new CanvasReconstructor(EditableMesh))
            {
                for (int i = 0; i < 2; i++)
                {
                    EditableMesh.Canvas = i;
                    for (int index1 = 0; index1 < EditableMesh.GetPolygonCount(); ++index1)
                    {
                        SimplePolygon polygon = EditableMesh.GetPolygon(index1);
                        Gizmos.color = MirrorHelper.IsMirrored(polygon) ? mirroredColor : color;
                        if (polygon.HasHoles())
                        {
                            DrawLoopEdges(polygon.Segments.GetOutsideLoop(), polygon, 0.0005f);
                            for (int index2 = 0; index2 < polygon.Segments.GetHoleCount(); ++index2)
                                DrawLoopEdges(polygon.Segments.GetHole(index2), polygon, 0.0005f);
                        }
                        else
                            DrawingUtil.DrawPolygonEdges(polygon, 0.0005f);
                    }
                }
            }
        }

        /// <summary>
        /// Same traversal as DrawModelEdges, but drawn through GLUtil. All lines go into one LINES
        /// batch that opens before the canvas loop and closes after the scope ends.
        /// </summary>
        public void DrawModelEdgesGL(Color color, Color mirroredColor)
        {
            GLUtil.Begin(Enums.GLType.LINES, true);
            using (new CanvasReconstructor(EditableMesh))
            {
                for (int i = 0; i < 2; i++)
                {
                    EditableMesh.Canvas = i;
                    for (int index1 = 0; index1 < EditableMesh.GetPolygonCount(); ++index1)
                    {
                        SimplePolygon polygon = EditableMesh.GetPolygon(index1);
                        GLUtil.Color = MirrorHelper.IsMirrored(polygon) ? mirroredColor : color;
                        if (polygon.HasHoles())
                        {
                            DrawLoopEdgesGL(polygon.Segments.GetOutsideLoop(), polygon, 0.0005f);
                            for (int index2 = 0; index2 < polygon.Segments.GetHoleCount(); ++index2)
                                DrawLoopEdgesGL(polygon.Segments.GetHole(index2), polygon, 0.0005f);
                        }
                        else
                            GLUtil.DrawPolygonEdges(polygon, 0.0005f);
                    }
                }
            };
            GLUtil.End();
        }

        /// <summary>
        /// Draws the three edges of every triangle in each polygon's RenderableMesh, taking indices
        /// three at a time. Polygons with a null RenderableMesh are skipped by the loop condition.
        /// The index count must be a multiple of 3, or the index+1 or index+2 read goes out of
        /// range.
        /// </summary>
        public void DrawWireframe()
        {
            Gizmos.color = ColorSet.lightBlue;
            using (new CanvasReconstructor(EditableMesh))
            {
                for (int i = 0; i < 2; i++)
                {
                    EditableMesh.Canvas = i;
                    for (int index1 = 0; index1 < EditableMesh.GetPolygonCount(); ++index1)
                    {
                        SimplePolygon polygon = EditableMesh.GetPolygon(index1);
                        for (int index2 = 0; polygon.RenderableMesh != null && index2 < polygon.RenderableMesh.indices.Count; index2 += 3)
                        {
                            Vector3 pos1 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2]].pos;
                            Vector3 pos2 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2 + 1]].pos;
                            Vector3 pos3 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2 + 2]].pos;
                            Gizmos.DrawLine(pos1 + polygon.Plane.Normal * 0.0005f, pos2 + polygon.Plane.Normal * 0.0005f);
                            Gizmos.DrawLine(pos2 + polygon.Plane.Normal * 0.0005f, pos3 + polygon.Plane.Normal * 0.0005f);
                            Gizmos.DrawLine(pos3 + polygon.Plane.Normal * 0.0005f, pos1 + polygon.Plane.Normal * 0.0005f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The GL counterpart of DrawWireframe. It uses one LINES batch, coloured light blue once
        /// before the loop.
        /// </summary>
        public void DrawWireframeGL()
        {
            GLUtil.Begin(Enums.GLType.LINES, true);
            GLUtil.Color = ColorSet.lightBlue;
            using (new CanvasReconstructor(EditableMesh))
            {
                for (int i = 0; i < 2; i++)
                {
                    EditableMesh.Canvas = i;
                    for (int index1 = 0; index1 < EditableMesh.GetPolygonCount(); ++index1)
                    {
                        SimplePolygon polygon = EditableMesh.GetPolygon(index1);
                        for (int index2 = 0; polygon.RenderableMesh != null && index2 < polygon.RenderableMesh.indices.Count; index2 += 3)
                        {
                            Vector3 pos1 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2]].pos;
                            Vector3 pos2 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2 + 1]].pos;
                            Vector3 pos3 = polygon.RenderableMesh.vertices[polygon.RenderableMesh.indices[index2 + 2]].pos;
                            GLUtil.DrawLine(pos1 + polygon.Plane.Normal * 0.0005f, pos2 + polygon.Plane.Normal * 0.0005f);
                            GLUtil.DrawLine(pos2 + polygon.Plane.Normal * 0.0005f, pos3 + polygon.Plane.Normal * 0.0005f);
                            GLUtil.DrawLine(pos3 + polygon.Plane.Normal * 0.0005f, pos1 + polygon.Plane.Normal * 0.0005f);
                        }
                    }
                }
            };
            GLUtil.End();
        }

        /// <summary>
        /// Sums the polygon counts of canvas 0 and canvas 1 by switching EditableMesh.Canvas.
        /// </summary>
        public int GetTotalPolygonCount()
        {
            int num = 0;
            using (new CanvasReconstructor(null))
            {
                for (int i = 0; i < 2; i++)
                {
                    EditableMesh.Canvas = i;
                    num += EditableMesh.GetPolygonCount();
                }
            };
            return num;
        }

        /// <summary>
        /// A closed loop wraps from the last vertex back to the first through the modulo. An open
        /// segment stops before its last index. With 4 vertices, a closed loop draws edges 0-1,
        /// 1-2, 2-3 and 3-0, while an open one draws only the first three.
        /// </summary>
        private void DrawLoopEdges(Segment segment, SimplePolygon polygon, float offset)
        {
            for (int index = 0; index < segment.vertices.Count && (!segment.open || index != segment.vertices.Count - 1); ++index)
            {
                Edge edge = new Edge(segment.vertices[index].pos, segment.vertices[(index + 1) % segment.vertices.Count].pos);
                IndexPair edgeIndexPair = polygon.FindEdgeIndexPair(edge);
                // Edges not found in the polygon are still drawn. Found edges are drawn only when
                // their selection state is not None.
                if (edgeIndexPair == null || edgeIndexPair.selection != SelectionType.None)
                    Gizmos.DrawLine(edge.p0 + polygon.Plane.Normal * offset, edge.p1 + polygon.Plane.Normal * offset);
            }
        }

        /// <summary>
        /// Same loop and selection filter as DrawLoopEdges, drawing with GLUtil inside the caller's
        /// LINES batch.
        /// </summary>
        private void DrawLoopEdgesGL(Segment segment, SimplePolygon polygon, float offset)
        {
            for (int index = 0; index < segment.vertices.Count && (!segment.open || index != segment.vertices.Count - 1); ++index)
            {
                Edge edge = new Edge(segment.vertices[index].pos, segment.vertices[(index + 1) % segment.vertices.Count].pos);
                IndexPair edgeIndexPair = polygon.FindEdgeIndexPair(edge);
                if (edgeIndexPair == null || edgeIndexPair.selection != SelectionType.None)
                    GLUtil.DrawLine(edge.p0 + polygon.Plane.Normal * offset, edge.p1 + polygon.Plane.Normal * offset);
            }
        }

        /// <summary>
        /// Does nothing when the renderer or the array is null. An empty array skips the
        /// first-material step and then clears the renderer's materials. Any other array ends up as
        /// the full material list.
        /// </summary>
        private void FillMeshRenderer(MeshRenderer renderer, Material[] materials)
        {
            if (!((Object)renderer != (Object)null) || materials == null)
                return;
            if (materials.Length != 0)
                renderer.sharedMaterial = materials[0];
            renderer.sharedMaterials = materials;
        }

        private GameObject shelfObject_;
        private GameObject polygonSelectionObject_;
        /// <summary>
        /// Cache slots for GetVertexSelectionObject, one per index 0..3. Slots are filled lazily
        /// and emptied by ClearSystemObjects.
        /// </summary>
        private GameObject[] vertexSelectionObjects_ = new GameObject[4];
    }
}
