/*
 * Stores the UV view's display toggles, read through UVEditorSettings, and draws an inspector
 * field for each one.
 */
using System;

using UnityEngine;


namespace Zenrovik.EditPloy.UVEditor
{
    [Serializable]
    public class UVDisplaySettings : CommonSettings
    {
        [Tooltip("Displays UV Island boundary rectangles.")]
        public bool showIslandBoundary = false;

        [Tooltip("Fills UV polygons with transparent blue.")]
        public bool fillPolygons = true;

        [Tooltip("Shows the principal axes.")]
        public bool showAxes = true;

        // Methods --------------------------------------------------------
        public override void PropertyFields()
        {
            // Fields are found by these string names, so renaming a field means changing its
            // string too.
            EditorUtil.DisplayPropertyField("showIslandBoundary", this);
            EditorUtil.DisplayPropertyField("fillPolygons", this);
            EditorUtil.DisplayPropertyField("showAxes", this);
        }
    }
}
