using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The component of an editable model: it holds the model's polygons and material slots, and
    /// shows them through the mesh filter, renderer and collider of its object (built by
    /// EditPolyContext.CompileAll). Objects carrying it are tagged EditPolyUtil.
    /// </summary>
    public class EditablePoly : MonoBehaviour
    {
        public const string kTag = "EditPolyUtil";
        public const string kDefaultName = "EditPoly";

        static EditablePoly activeObj_;

        /// <summary>
        /// The model being edited.
        /// </summary>
        public static EditablePoly ActiveObj
        {
            get { return activeObj_; }
            set { activeObj_ = value; }
        }

        [SerializeField]
        List<Material> materials_ = new List<Material>();

        EditableMesh editableMesh_;

        public List<Material> materials
        {
            get
            {
                if (materials_ == null)
                    materials_ = new List<Material>();
                return materials_;
            }
            set { materials_ = value; }
        }

        public EditableMesh EditableMesh
        {
            get
            {
                if (editableMesh_ == null)
                    editableMesh_ = new EditableMesh();
                return editableMesh_;
            }
            set { editableMesh_ = value; }
        }

        void Awake()
        {
            if (activeObj_ == null)
                activeObj_ = this;
        }

        void OnDestroy()
        {
            if (activeObj_ == this)
                activeObj_ = null;
        }

        /// <summary>
        /// The model's inspector: the panel of the current tool (its buttons), while this model
        /// is being edited.
        /// </summary>
        void OnGUI()
        {
            if (activeObj_ == this && UModelerEditor.IsRunning && EditPolyEx.CurrentTool != null)
                EditPolyEx.CurrentTool.OnInspectorGUI();
        }

        /// <summary>
        /// Makes sure material slot matID exists, filling new slots with copies of the default
        /// material.
        /// </summary>
        public void SetMatsLength(int matID)
        {
            while (materials.Count <= matID)
                materials.Add(EditorUtil.CreateDefaultMaterial(null, true));
            for (int i = 0; i < materials.Count; i++)
            {
                if (materials[i] == null)
                    materials[i] = EditorUtil.CreateDefaultMaterial(null, true);
            }
        }

        /// <summary>
        /// Takes the material slots of another model (a model detached from it keeps its look).
        /// </summary>
        public void CopySubData(EditablePoly source)
        {
            if (source == null)
                return;
            materials = new List<Material>(source.materials);
        }

        /// <summary>
        /// A new model object at the origin with the components it is shown with.
        /// </summary>
        public static EditablePoly Create(string name = kDefaultName)
        {
            GameObject go = new GameObject(name);
            go.tag = kTag;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            EditablePoly poly = go.AddComponent<EditablePoly>();
            return poly;
        }

        /// <summary>
        /// The active model, else the first model in the scene, else a new one; it becomes the
        /// active model.
        /// </summary>
        public static EditablePoly FindOrCreate()
        {
            if (activeObj_ == null)
            {
                EditablePoly found = FindObjectOfType<EditablePoly>();
                activeObj_ = found != null ? found : Create();
            }
            return activeObj_;
        }

        /// <summary>
        /// Clears the active model: every polygon, the selection and the material slots (one
        /// undo step).
        /// </summary>
        public static void Delete()
        {
            EditablePoly poly = activeObj_;
            if (poly == null)
                return;
            EditorUndo.RecordScene(UndoFlag.Scene, poly, "UModeler : Clear");
            EditPolyEx.SelectedElements.Clear();
            poly.EditableMesh.Clear(0);
            poly.EditableMesh.Clear(1);
            poly.materials.Clear();
            if (EditPolyEx.Context != null)
                EditPolyEx.Context.CompileAll();
        }
    }
}
