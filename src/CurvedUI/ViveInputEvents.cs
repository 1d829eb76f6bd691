/*
 * Vive controller event delegates: one passes only a sender, and the other adds controller index,
 * button pressure and touchpad axis.
 */
using UnityEngine;

namespace CurvedUI
{
    public delegate void ViveEvent(object sender);

    public struct ViveInputArgs
    {
        public uint controllerIndex;
        public float buttonPressure;
        public Vector2 touchpadAxis;
    }

    public delegate void ViveInputEvent(object sender, ViveInputArgs e);
}
