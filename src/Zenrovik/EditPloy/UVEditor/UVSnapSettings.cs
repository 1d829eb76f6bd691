/*
 * Snap settings for UV transforms plus the static rounding helpers the gizmos call. The helpers
 * read UVEditorSettings for the on/off switch and step sizes and return their input unchanged when
 * snapping is off.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    [Serializable]
    public class UVSnapSettings : CommonSettings
    {
        [Tooltip("If this is on, UV transform will be affected by Grid Snap Size and Rotation Snap Size specified below.")]
        public bool enableSnap = false;
        public int gridSnapSizeIndex = 1;
        public int rotationSnapSizeIndex = 1;

        /// <summary>
        /// Choice labels for the grid and rotation snap steps.
        /// </summary>
        public static GUIContent[] gridSnapSizeList = new[]
        {
            new GUIContent("0.0625"),
            new GUIContent("0.125"),
            new GUIContent("0.25"),
            new GUIContent("0.5"),
            new GUIContent("1.0")
        };

        public static GUIContent[] rotationSnapSizeList = new[]
        {
            new GUIContent("10"),
            new GUIContent("15"),
            new GUIContent("30"),
            new GUIContent("45")
        };

        public override void PropertyFields()
        {
            EditorUtil.DisplayPropertyField("enableSnap", this);
        }

        /// <summary>
        /// Rounds to the nearest multiple of the grid size, halves upward: with size 0.25, 0.3
        /// gives 0.25, -0.3 gives -0.25 and 0.125 gives 0.25.
        /// </summary>
        public static float Snap(float value)
        {
            if (!UVEditorSettings.snap)
                return value;
            return Mathf.Floor((value / UVEditorSettings.gridSnapSize) + 0.5f) * UVEditorSettings.gridSnapSize;
        }

        /// <summary>
        /// Each component is rounded the same way, so a zero z stays zero.
        /// </summary>
        public static Vector3 Snap(Vector3 pos)
        {
            if (!UVEditorSettings.snap)
                return pos;

            return new Vector3()
            {
                x = Mathf.Floor((pos.x / UVEditorSettings.gridSnapSize) + 0.5f) * UVEditorSettings.gridSnapSize,
                y = Mathf.Floor((pos.y / UVEditorSettings.gridSnapSize) + 0.5f) * UVEditorSettings.gridSnapSize,
                z = Mathf.Floor((pos.z / UVEditorSettings.gridSnapSize) + 0.5f) * UVEditorSettings.gridSnapSize,
            };
        }

        /// <summary>
        /// Rounds to the nearest multiple of the rotation step, e.g. 52 with a step of 15 gives 45.
        /// </summary>
        public static float SnapAngle(float angle)
        {
            if (!UVEditorSettings.snap)
                return angle;

            return Mathf.Floor((angle / UVEditorSettings.rotationSnapSize) + 0.5f) * UVEditorSettings.rotationSnapSize;
        }
    }
}
