// Stand-in for parts of Unity's Input, written for this project (what the in-app modeller's UV editor window reads through Event.current).
namespace UnityEngine
{
    public static partial class Input
    {
        /// <summary>A key (not a mouse button) pressed this frame, or None.</summary>
        internal static KeyCode KeyDownThisFrame()
        {
            foreach (KeyCode key in down)
                if (key < KeyCode.Mouse0 || key > KeyCode.Mouse6) return key;
            return KeyCode.None;
        }
    }
}
