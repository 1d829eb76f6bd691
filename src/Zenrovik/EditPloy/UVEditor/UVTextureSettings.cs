/*
 * Texture display settings for the UV editor. The property drawer shows two toggles, builds
 * material labels from the current context's renderer, and clears the preview texture when any GUI
 * control has changed.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    [Serializable]
    public class UVTextureSettings : CommonSettings
    {
        [Tooltip("Displays the current texture on the working area.")]
        public bool showTexture = true;
        [Tooltip("Displays all polygons. It doesn't matter what material the each polygon has.")]
        public bool showAllPolygons = false;
        public int selectedMaterialIdx = 0;

        public override void PropertyFields()
        {
            EditorUtil.DisplayPropertyField("showTexture", this);
            EditorUtil.DisplayPropertyField("showAllPolygons", this);

            // Falls back to an empty array when the context, renderer or material array is
            // missing, so the loop below never dereferences them.
            GUIContent[] list = EditPolyEx.Context != null && EditPolyEx.Context.MeshRenderer != null &&
                                EditPolyEx.Context.MeshRenderer.sharedMaterials != null
                ? new GUIContent[EditPolyEx.Context.MeshRenderer.sharedMaterials.Length]
                : new GUIContent[0];

            for (int i = 0; i < list.Length;
                i++)
            {
                // Empty material slots keep a null label.
                if (EditPolyEx.Context.MeshRenderer.sharedMaterials[i] != null)
                {
                    list[i] = new GUIContent(i + ". " +
                                             EditPolyEx.Context.MeshRenderer.sharedMaterials[i].name);
                }
            }


            // Clearing GUI.changed after dropping the preview means later controls in the same GUI
            // pass start from unchanged.
            if (GUI.changed)
            {
                UVEditor.previewTexture = null;
                GUI.changed = false;
            }
        }
    }
}
