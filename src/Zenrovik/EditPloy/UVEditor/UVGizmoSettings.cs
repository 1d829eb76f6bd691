/*
 * Serializable settings asset holding the chosen UV gizmo type; its property drawer shows nothing.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    [Serializable]
    public class UVGizmoSettings : ScriptableObject, IPropertyFields
    {
        public EUVGizmoType gizmoType;

        public void PropertyFields()
        {
        }
    }
}
