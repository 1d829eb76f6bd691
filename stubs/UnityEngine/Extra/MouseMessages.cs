// Stand-in for Unity written for this project: the mouse messages (OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton) that
// the engine sends to the scripts of the collider under the mouse, as the house-drawing scripts use them.
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static readonly bool mouseMessagesHooked = HookMouseMessages();
        static bool HookMouseMessages() { EarlyUpdate += MouseMessages.Tick; return true; }
    }

    /// <summary>Each frame, before Update: a ray from the main camera through the mouse (its culling mask, not the Ignore
    /// Raycast layer) finds the collider under the mouse; its object gets Enter/Over/Exit, and the object pressed with the
    /// left button gets Down, then Drag each frame while held, then Up (and UpAsButton when released over it).</summary>
    static class MouseMessages
    {
        static GameObject over, pressed;

        internal static void Tick()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit info, cam.farClipPlane,
                    cam.cullingMask & ~Physics.IgnoreRaycastLayer))
                hit = info.collider.gameObject;
            if (over != null && over.destroyed) over = null;
            if (pressed != null && pressed.destroyed) pressed = null;
            if (hit != over)
            {
                Send(over, "OnMouseExit");
                over = hit;
                Send(over, "OnMouseEnter");
            }
            Send(over, "OnMouseOver");
            if (Input.GetMouseButtonDown(0))
            {
                pressed = over;
                Send(pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0)) Send(pressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                GameObject was = pressed;
                pressed = null;
                Send(was, "OnMouseUp");
                if (was == over) Send(was, "OnMouseUpAsButton");
            }
        }

        static void Send(GameObject go, string message)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>().ToArray())
                if (!mb.destroyed) EngineLoop.Call(mb, message);
        }
    }
}
