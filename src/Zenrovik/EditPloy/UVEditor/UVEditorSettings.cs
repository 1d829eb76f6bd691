/*
 * Keeps every UV editor preference in one lazily created ScriptableObject and exposes it through
 * static properties that forward to its sub-settings objects. OnEnable builds fresh sub-settings
 * whenever an instance is enabled, so stored values return only through Load, which reads into the
 * instance under the UVEditorDecl.name key; Save writes them back. matID combines two settings
 * into the material filter the editor uses, where -1 means all polygons.
 */
using UnityEngine;


namespace Zenrovik.EditPloy.UVEditor
{
    public class UVEditorSettings : ScriptableObject
    {
        [SerializeField]
        private UVSnapSettings snapSettings_;

        [SerializeField]
        private UVDisplaySettings displaySettings_;

        [SerializeField]
        private UVGizmoSettings gizmoSettings_;

        [SerializeField]
        private UVCursorSettings uvCursorSettings_;

        [SerializeField]
        private UVTextureSettings textureSettings_;

        [HideInInspector]
        [SerializeField]
        private UVToolID toolId_;

        /// <summary>
        /// Created on first use of instance.
        /// </summary>
        private static UVEditorSettings instance_ = null;
        /// <summary>
        /// Called by Unity when the object is created or enabled; replacing the sub-settings here
        /// resets them to new instances until Load runs.
        /// </summary>
        public void OnEnable()
        {
            snapSettings_ = ScriptableObject.CreateInstance<UVSnapSettings>();
            displaySettings_ = ScriptableObject.CreateInstance<UVDisplaySettings>();
            textureSettings_ = ScriptableObject.CreateInstance<UVTextureSettings>();
            gizmoSettings_ = ScriptableObject.CreateInstance<UVGizmoSettings>();
            uvCursorSettings_ = ScriptableObject.CreateInstance<UVCursorSettings>(); 
            toolId_ = new UVToolID();
        }

        static UVEditorSettings instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = ScriptableObject.CreateInstance<UVEditorSettings>();
                }
                return instance_;
            }
        }

        static public void DisplayProperties()
        {
            EditorUtil.DisplayPropertyFields(instance);
        }

        /// <summary>
        /// Records the shared instance for undo before a setting changes.
        /// </summary>
        static public void UndoRecord()
        {
            EditorUndo.Record(instance, "UVEditor Settings");
        }

        static public bool snap
        {
            get
            {
                return instance.snapSettings_.enableSnap;
            }
            set
            {
                instance.snapSettings_.enableSnap = value;
            }
        }

        static public int gridSnapSizeIndex
        {
            get
            {
                return instance.snapSettings_.gridSnapSizeIndex;
            }
            set
            {
                instance.snapSettings_.gridSnapSizeIndex = value;
            }
        }

        static public int rotationSnapSizeIndex
        {
            get
            {
                return instance.snapSettings_.rotationSnapSizeIndex;
            }
            set
            {
                instance.snapSettings_.rotationSnapSizeIndex = value;
            }
        }

        static public UVToolIdentifier currentToolID
        {
            get
            {
                return instance.toolId_.currentToolID;
            }
            set
            {
                instance.toolId_.currentToolID = value;
            }
        }

        /// <summary>
        /// Parses the label of the selected entry in UVSnapSettings' list; the index must lie
        /// within that list and the label must be a number.
        /// </summary>
        static public float gridSnapSize
        {
            get
            {
                return float.Parse(UVSnapSettings.gridSnapSizeList[instance.snapSettings_.gridSnapSizeIndex].text);
            }
        }

        /// <summary>
        /// Parsed as an integer and returned as float, so these labels must be whole numbers.
        /// </summary>
        static public float rotationSnapSize
        {
            get
            {
                return int.Parse(UVSnapSettings.rotationSnapSizeList[instance.snapSettings_.rotationSnapSizeIndex].text);
            }
        }

        static public bool showIslandBoundary
        {
            get
            {
                return instance.displaySettings_.showIslandBoundary;
            }
            set
            {
                instance.displaySettings_.showIslandBoundary = value;
            }
        }

        static public bool fillPolygons
        {
            get
            {
                return instance.displaySettings_.fillPolygons;
            }
            set
            {
                instance.displaySettings_.fillPolygons = value;
            }
        }

        static public bool showAxes
        {
            get
            {
                return instance.displaySettings_.showAxes;
            }
            set
            {
                instance.displaySettings_.showAxes = value;
            }
        }

        static public bool showTexture
        {
            get
            {
                return instance.textureSettings_.showTexture;
            }
            set
            {
                instance.textureSettings_.showTexture = value;
            }
        }

        static public bool showAllPolygons
        {
            get
            {
                return instance.textureSettings_.showAllPolygons;
            }
            set
            {
                instance.textureSettings_.showAllPolygons = value;
            }
        }

        static public int selectedMaterialIdx
        {
            get
            {
                return instance.textureSettings_.selectedMaterialIdx;
            }
            set
            {
                instance.textureSettings_.selectedMaterialIdx = value;
            }
        }

        static public bool useCrossCursor
        {
            get
            {
                return instance.uvCursorSettings_.useCrossCursor;
            }
            set
            {
                instance.uvCursorSettings_.useCrossCursor = value;
            }
        }

        static public Vector2 UVCrossCursorPos
        {
            get
            {
                return instance.uvCursorSettings_.pos;
            }
            set
            {
                instance.uvCursorSettings_.pos = value;
            }
        }

        static public EUVGizmoType gizmoType
        {
            get
            {
                return instance.gizmoSettings_.gizmoType;
            }
            set
            {
                instance.gizmoSettings_.gizmoType = value;
            }
        }

        /// <summary>
        /// -1 when all polygons are shown, otherwise the selected material index, which
        /// UVEditor.Init sets to -1 when the mesh has no materials. Example: showAllPolygons false
        /// and index 2 gives 2.
        /// </summary>
        static public int matID
        {
            get
            {
                return showAllPolygons == true ? -1 : selectedMaterialIdx;
            }
        }

        /// <summary>
        /// Writes the instance under UVEditorDecl.name; Load reads from the same key, and
        /// UVEditor.Init calls Load before it clamps selectedMaterialIdx.
        /// </summary>
        static public void Save()
        {
            EditorUtil.SaveObject(instance, UVEditorDecl.name);
        }

        static public void Load()
        {
            EditorUtil.LoadObject(instance, UVEditorDecl.name);
        }
    }
}
