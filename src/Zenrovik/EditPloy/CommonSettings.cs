using UnityEngine;

namespace Zenrovik.EditPloy
{
    // A class that is the base class for settings objects.
    // cpp_modeler : This has no corresponding class
    public abstract class CommonSettings : ScriptableObject, IPropertyFields
    {

        /// <summary>
        /// Foldout state shown before the fields are drawn.
        /// </summary>
        [SerializeField]
        protected FoldingOutSettings foldingout_;

        protected CommonSettings() { }

        public virtual void PropertyFields()
        {
            // Fields are drawn only while the foldout is open.
            if (foldingout_.enable)
                EditorUtil.DisplayPropertyFields(this);
        }

        public void OnValidate()
        {
            // Any inspector edit re-applies the global settings.
            UModelerSettings.Apply();
        }

        public void OnEnable()
        {
            // A fresh foldout object is created on every enable, so foldout state is not kept
            // across reloads.
            foldingout_ = CreateInstance<FoldingOutSettings>();
        }

    }   // end of CommonSettings
}
