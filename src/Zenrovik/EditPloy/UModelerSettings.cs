using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Settings of the modeller shared by every tool: snapping, rulers, gizmo type, the 3D cursor
    /// and the models that can be picked.
    /// </summary>
    public class UModelerSettings : ScriptableObject
    {
        public enum Enum_seamlessEdit
        {
            OFF,
            ON
        }

        /// <summary>
        /// With seamless edit on, clicking another model switches editing to it.
        /// </summary>
        public Enum_seamlessEdit seamlessEdit = Enum_seamlessEdit.OFF;
        public bool snapToScene_ = true;
        public bool snapToAuxiliaryLine_ = true;
        public bool displayGlobalRuler_ = false;
        public bool displayLocalRuler_ = true;
        public bool displayStatusHud_ = false;
        public bool cursor_ = false;
        public EGizmoType gizmoType_ = EGizmoType.Translation;
        /// <summary>
        /// How far a point picked on a scene surface is lifted off it, in metres.
        /// </summary>
        public float globalOffset_ = 0.001f;

        SnapSettings snapSettings_;

        static UModelerSettings instance_;
        static EditablePoly[] selectableUModelers_;
        static ToolIdentifier currentToolID_ = ToolIdentifier.invalidID;

        public static UModelerSettings instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = CreateInstance<UModelerSettings>();
                    instance_.snapSettings_ = CreateInstance<SnapSettings>();
                    EditorUtil.LoadObject(instance_.snapSettings_);
                }
                return instance_;
            }
        }

        public static bool SnapEnable
        {
            get { return instance.snapSettings_.enable; }
            set { instance.snapSettings_.enable = value; }
        }

        public static float gridSnapSize
        {
            get { return instance.snapSettings_.gridSnapSize; }
        }

        public static float rotationSnapSize
        {
            get { return instance.snapSettings_.rotationSnapSize; }
        }

        public static bool snapToScene
        {
            get { return instance.snapToScene_; }
            set { instance.snapToScene_ = value; }
        }

        public static bool snapToAuxiliaryLine
        {
            get { return instance.snapToAuxiliaryLine_; }
            set { instance.snapToAuxiliaryLine_ = value; }
        }

        public static bool displayGlobalRuler
        {
            get { return instance.displayGlobalRuler_; }
            set { instance.displayGlobalRuler_ = value; }
        }

        public static bool displayLocalRuler
        {
            get { return instance.displayLocalRuler_; }
            set { instance.displayLocalRuler_ = value; }
        }

        public static bool displayStatusHud
        {
            get { return instance.displayStatusHud_; }
            set { instance.displayStatusHud_ = value; }
        }

        /// <summary>
        /// Whether the 3D cursor is shown and used as pivot.
        /// </summary>
        public static bool cursor
        {
            get { return instance.cursor_; }
            set { instance.cursor_ = value; }
        }

        public static EGizmoType gizmoType
        {
            get { return instance.gizmoType_; }
            set { instance.gizmoType_ = value; }
        }

        public static float globalOffset
        {
            get { return instance.globalOffset_; }
            set { instance.globalOffset_ = value; }
        }

        /// <summary>
        /// The models that clicks may switch editing to (filled by GatherUModelers).
        /// </summary>
        public static EditablePoly[] selectableUModelers
        {
            get { return selectableUModelers_; }
        }

        /// <summary>
        /// The tool to come back to when the editor starts again.
        /// </summary>
        public static ToolIdentifier CurrentToolID
        {
            get { return currentToolID_; }
            set { currentToolID_ = value; }
        }

        /// <summary>
        /// Collects the active models of the scene.
        /// </summary>
        public static void GatherUModelers()
        {
            EditablePoly[] all = Object.FindObjectsOfType<EditablePoly>();
            List<EditablePoly> list = new List<EditablePoly>();
            for (int i = 0; all != null && i < all.Length; i++)
            {
                if (all[i] != null && all[i].gameObject.activeInHierarchy)
                    list.Add(all[i]);
            }
            selectableUModelers_ = list.ToArray();
        }

        /// <summary>
        /// Applies changed settings: saves them and redraws rulers and gizmo of the current tool.
        /// </summary>
        public static void Apply()
        {
            EditorUtil.SaveObject(instance.snapSettings_);
            if (EditPolyEx.CurrentTool != null && EditPolyEx.Context != null)
                EditPolyEx.CurrentTool.UpdateGizmo();
        }
    }
}
