/*
 * Static hub of the UV editor. It owns the hidden orthographic camera and the viewport used to
 * convert between screen and UV space, the shared selection set, and a lazily built colour
 * material. Tools are switched through UVToolFactory using the ID stored in UVEditorSettings. Init
 * must run before the camera is used, Release destroys the camera, and Leave saves the settings.
 * SyncSelection rebuilds the UV selection from the mesh selection, and UndoRedoPerformed links
 * selected elements to the islands and edges the manager holds after undo.
 */
using System;
using UnityEngine;
using Zenrovik.EditPloy.UVEditor;

namespace Zenrovik.EditPloy.UVEditor
{
    public class UVEditor
    {
        /// <summary>
        /// The camera looks along +z from negative z, so the absolute z is its distance to the z=0
        /// plane.
        /// </summary>
        public static float cameraDistance
        {
            get
            {
                return Mathf.Abs(mainCamera.transform.position.z);
            }
        }

        /// <summary>
        /// Built once and hidden from saving; it uses alpha blending, no culling and no depth
        /// writes, so both windings draw and overlays do not hide each other.
        /// </summary>
        public static Material colorMaterial
        {
            get
            {
                if (colorMaterial_ == null)
                {
                    colorMaterial_ = new Material( Shader.Find( "Hidden/Internal-Colored" ) );
                    colorMaterial_.hideFlags = HideFlags.HideAndDontSave;
                    colorMaterial_.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    colorMaterial_.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    colorMaterial_.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
                    colorMaterial_.SetInt("_ZWrite", 0);
                }
                return colorMaterial_;
            }
        }

        /// <summary>
        /// Created on first access, so callers never get null.
        /// </summary>
        public static UVElementSet selectedElements
        {
            get
            {
                if (selectedElements_ == null)
                {
                    selectedElements_ = ScriptableObject.CreateInstance<UVElementSet>();
                }
                return selectedElements_;
            }
        }

        /// <summary>
        /// Each selected element's island reference is replaced by the manager's equivalent island.
        /// Selected and shared-selected edges get their selection flags set again on the matching
        /// UV edges. The current tool then runs its post-undo work.
        /// </summary>
        static public void UndoRedoPerformed()
        {
            for (int n = 0; n < selectedElements.GetElementCount(); ++n)
            {
                UVElement element = selectedElements.GetElement(n);
                if (element.uvisland != null)
                {
                    element.uvisland = uvIslandManager.FindEquivalentIsland(element.uvisland);
                }
                if (element.type == UVElementType.Edge)
                {
                    // Edges are found by their two UVs under the current material filter; an edge
                    // that is not found is skipped.
                    IndexPair pair = uvIslandManager.FindUVEdge(element.uvs[0].uv, element.uvs[1].uv, UVEditorSettings.matID);
                    
                    if (pair != null)
                    {
                        pair.selection = SelectionType.Selected;
                    }
                }
            }

            for (int n = 0; n < selectedElements.GetSharedElementCount(); ++n)
            {
                UVElement element = selectedElements.GetSharedElement(n);
                if (element.type == UVElementType.Edge)
                {
                    IndexPair pair = uvIslandManager.FindUVEdge(element.uvs[0].uv, element.uvs[1].uv, UVEditorSettings.matID);

                    if (pair != null)
                    {
                        pair.selection = SelectionType.SharedSelected;
                    }
                }
            }
            selectedElements.Invalidate();

            if (currentTool != null)
            {
                currentTool.JobsAfterUndo();
            }
        }

        // polygon, edge, vertex 선택에 따른 UV격자 셀렉트 싱크
        static public void SyncSelection()
        {
            /// UV 툴 세션 내에서만 동기화하기 때문에 전체 UV격자 툴의 선택을 초기화한다.
            selectedElements.Clear();
            SelectExtended.UnselectAllPolygons(null);
            SelectExtended.UnselectAllVertices(null);

            /// 마지막으로 선택된 컴포넌트를 기준으로 설정한다.
            /// UV툴의 마지막으로 선택된 UV Element를 기준으로 파단하는 것이 아닌 
            /// UV의 Element가 되도록한 컴포넌트가 마지막으로 선택된 것을 기준으로 한다.
            for (int i = 0; i < EditPolyEx.SelectedElements.Count; ++i)
            {
                Element element = EditPolyEx.SelectedElements.GetElement(i);

                // Only the first mesh element picks the tool. A polygon keeps any PolygonTool
                // subclass that is already active, while an edge or vertex switches to EdgeTool or
                // UVTool; SwitchTool returns early when that ID is already current.
                if (i == 0)
                {
                    if (element.type == EElementType.Polygon)
                    {
                        if (!currentTool.GetType().IsSubclassOf(typeof(PolygonTool)))
                        {
                            SwitchTool(UVToolFactory.FindToolIdentifier(typeof(PolygonTool)));
                        }
                    }
                    else if (element.type == EElementType.Edge)
                    {
                        SwitchTool(UVToolFactory.FindToolIdentifier(typeof(EdgeTool)));
                    }
                    else if (element.type == EElementType.Vertex)
                    {
                        SwitchTool(UVToolFactory.FindToolIdentifier(typeof(UVTool)));
                    }
                }

                if (element.type == EElementType.Polygon)
                {
                    // matID -1 means all materials are shown, so any polygon passes; otherwise
                    // only polygons of the selected material are added, and only if they belong to
                    // a UV island.
                    if (element.Polygon != null && (UVEditorSettings.matID == -1 || element.Polygon.MatID == UVEditorSettings.matID))
                    {
                        UVIsland island = uvIslandManager.FindUVIsland(element.Polygon);

                        if (island != null)
                        {
                            selectedElements.AddPolygon(element.Polygon, island);
                        }
                    }
                }
                else if (element.type == EElementType.Edge)
                {
                    // A mesh edge becomes one UV edge for each adjacent polygon that holds both
                    // endpoints, since each polygon's vertices can carry their own UVs.
                    var polygons = EditPolyEx.Context.EditableMesh.FindPolygonsSharingEdge(element.Edge);
                    for (int n = 0; polygons != null && n < polygons.Count; ++n)
                    {
                        if (UVEditorSettings.matID == -1 || polygons[n].MatID == UVEditorSettings.matID)
                        {
                            int idx0 = polygons[n].FindVertexIndex(element.Edge.p0);
                            int idx1 = polygons[n].FindVertexIndex(element.Edge.p1);
                            if (idx0 != -1 && idx1 != -1)
                            {
                                if (uvIslandManager.FindUVIsland(polygons[n]) != null){
                                    selectedElements.AddEdge(new VertexEdge(polygons[n].GetVertex(idx0), polygons[n].GetVertex(idx1)));
                                }
                            }
                        }
                    }
                }
                else if (element.type == EElementType.Vertex)
                {
                    // Every polygon corner at this vertex position is added as its own UV.
                    var token = EditPolyEx.Context.VertexDict.FindVertexByPos(element.Vertex.pos);
                    for (int n = 0; n < token.tokens.Count; ++n)
                    {
                        if (UVEditorSettings.matID == -1 ||
                            token.tokens[n].polygon.MatID == UVEditorSettings.matID)
                        {
                            if (uvIslandManager.FindUVIsland(token.tokens[n].polygon) != null)
                            {
                                selectedElements.AddUV(new Vertex(token.tokens[n].position, token.tokens[n].uv));
                            }
                        }
                    }
                }
            }

			// The tool gizmo and all UV windows are refreshed after the selection changes.
			if(currentTool != null){
				currentTool.UpdateGizmo();	
			}
			UVEditorWindow.RepaintAll();			
        }

        /// <summary>
        /// Switching to the current ID does nothing. Otherwise the old tool's End runs, and an undo
        /// record is taken if the new tool is an edit-mode tool. The previous ID is saved for
        /// SwitchToPrevTool, then the new tool's Start runs. currentTool reads the stored ID, so it
        /// means the new tool only after the assignment.
        /// </summary>
        static public void SwitchTool(UVToolIdentifier toolID)
        {
            if (toolID == UVEditorSettings.currentToolID)
            {
                return;
            }

            if (currentTool != null)
            {
                currentTool.End();
            }

            var tool = UVToolFactory.FindTool(toolID);
            if (tool != null && tool.GetToolMode() == AppMode.Edit)   
            {
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
            }

            prevToolID = UVEditorSettings.currentToolID;
            UVEditorSettings.currentToolID = toolID;
            if (currentTool != null)
            {
                currentTool.Start();
            }
        }

        /// <summary>
        /// Falls back to the polygon tool when no previous ID is stored.
        /// </summary>
        static public void SwitchToPrevTool()
        {
            if (prevToolID != UVToolIdentifier.invalidID)
            {
                SwitchTool(prevToolID);
                return;
            }
            
            SwitchTool(UVToolFactory.FindToolIdentifier(typeof(PolygonTool)));
        }

        /// <summary>
        /// Looked up from the stored ID on every access, so it is null when the factory finds no
        /// tool for that ID.
        /// </summary>
        static public UVBaseTool currentTool
        {
            get
            {
                return UVToolFactory.FindTool(UVEditorSettings.currentToolID);
            }
        }

        /// <summary>
        /// Loads settings before clamping the stored material index to the current mesh's material
        /// range; with no context or no materials the index becomes -1. Example: a stored index of
        /// 5 with 3 materials becomes 2.
        /// </summary>
        static public void Init()
        {
            InitCamera();
            matSnapShot.Init();
            MenuPanel.Init();
            ToolbarPanel.Init();

            UVEditorSettings.Load();
            if (EditPolyEx.Context != null && EditPolyEx.Context.editablePoly.materials != null && EditPolyEx.Context.editablePoly.materials.Count > 0)
            {
                UVEditorSettings.selectedMaterialIdx = Mathf.Clamp(UVEditorSettings.selectedMaterialIdx, 0, EditPolyEx.Context.editablePoly.materials.Count - 1);
            }
            else
            {
                UVEditorSettings.selectedMaterialIdx = -1;
            }

            previewTexture = null;
        }

        /// <summary>
        /// Destroys the camera component, then its GameObject, then releases the material snapshot;
        /// the camera must already exist from InitCamera.
        /// </summary>
        static public void Release()
        {
            UnityEngine.Object gameObj = mainCamera.gameObject;
            UnityEngine.Object.DestroyImmediate(mainCamera);
            UnityEngine.Object.DestroyImmediate(gameObj); // hideflag가 DontSave인 객체는 씬에서 언로드되고 나서 DestroyImmediate를 해줘야 로컬 인스턴스가 제거된다.

            matSnapShot.Release();
        }

        static public void Leave()
        {
            UVEditorSettings.Save();
            UVGizmoHandler.Destroy(); // trs툴 기즈모 중지시키기

            UVEditorWindow.RepaintAll();
        }

        /// <summary>
        /// Creates the camera once: hidden and not saved, orthographic with half-height 6, at
        /// (0.75, 0.5, -1) looking along +z, on layer 31. It is disabled so Unity does not render
        /// it by itself.
        /// </summary>
        static public void InitCamera()
        {
            if (mainCamera == null)
            {
                mainCamera = new GameObject().AddComponent<Camera>();
                mainCamera.gameObject.hideFlags = HideFlags.HideAndDontSave;
                mainCamera.backgroundColor = new Color(0f, 0f, 0f, 1f);
                mainCamera.orthographic = true;
                mainCamera.orthographicSize = 6f;
                mainCamera.nearClipPlane = kMinCameraZ;
                mainCamera.farClipPlane = kMaxCameraZ;
                mainCamera.clearFlags = CameraClearFlags.SolidColor;
                mainCamera.transform.position = new Vector3(0.75f, 0.5f, -1f);
                mainCamera.transform.rotation = Quaternion.identity;
                mainCamera.renderingPath = RenderingPath.DeferredShading;
                mainCamera.cullingMask = ~0;
                mainCamera.gameObject.layer = 31;
                mainCamera.enabled = false;
            }
        }

        /// <summary>
        /// Converts a world point to GUI coordinates by flipping y within viewPort's height,
        /// shifting by viewPort.y and dropping z. Example: viewport height 400 and y 20 turn screen
        /// y 100 into 320.
        /// </summary>
        static public Vector3 ToScreenCoord( Vector3 pos )
        {
            Vector3 r = Util.ConvertWorldToScreen( mainCamera, pos );
            r.y = viewPort.height - r.y + viewPort.y;
            r.z = 0f;
            return r;
        }

        /// <summary>
        /// Flips y within viewPort's height without the viewPort.y offset used by ToScreenCoord; z
        /// passes through as the distance from the camera for ScreenToWorldPoint.
        /// </summary>
        static public Vector3 ToWorldCoord( Vector3 screenPos )
        {
            screenPos.y = viewPort.height - screenPos.y;

            return mainCamera.ScreenToWorldPoint( screenPos );
        }

        /// <summary>
        /// Requires an active EditPolyEx.Context; the manager belongs to the current mesh.
        /// </summary>
        static public UVIslandManager uvIslandManager
        {
            get
            {
                return EditPolyEx.Context.EditableMesh.uvIslandManager;
            }
        }

        static public float gridLightness = 0.3f;  

        /// <summary>
        /// Used as the camera's near and far clip planes.
        /// </summary>
        static public float kMinCameraZ = 0.001f;
        static public float kMaxCameraZ = 1000f;

        static public float kMaxZoomSpeed = 100f;
        static public float kMinZoomSpeed = 0.001f;

        static public Camera mainCamera;
        static public Rect viewPort;

        static public Texture2D selectionTexture
        {
            get
            {
                if( selectionTexture_ == null )
                {
                    selectionTexture_ = Resources.Load<Texture2D>( EditorDecl.UVEditorSelectRectMaterial );
                }
                return selectionTexture_;
            }
        }

        /// <summary>
        /// Holds the ID that was active before the last switch.
        /// </summary>
        static public UVToolIdentifier prevToolID = UVToolIdentifier.invalidID;
        static public MaterialSnapshot matSnapShot = new MaterialSnapshot();
        static public Texture2D previewTexture = null;

        private static Material colorMaterial_;

        private static UVElementSet selectedElements_ = null;

        private static Texture2D selectionTexture_ = null;

    }

    public class UVEditorDecl
    {
        public static bool beta = false;
        /// <summary>
        /// Key under which UVEditorSettings saves and loads its data.
        /// </summary>
        public static string name = "UModeler.UVEditor";
    }
}
