using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Views of the closet (custom furniture) mode: the small top-view camera shown in a corner of the
/// screen with its frame (dragRect) and title bar (dragBar), whether the main camera may be moved
/// (not while the mouse is over that inset), and whether a catalogue part may be dragged into the
/// scene (dragAble, set while the mouse button is held on a catalogue item).
/// </summary>
public class YiGuiViewCtr
{
    public enum drag_a
    {
        NotAllow,
        Allow
    }

    public static drag_a dragAble = drag_a.NotAllow;

    /// <summary>
    /// The inset's top-down camera, its frame and its title bar.
    /// </summary>
    public static GameObject topCamera;
    public static GameObject dragRect;
    public static GameObject dragBar;

    /// <summary>
    /// Which view the inset stands for: 0 the top view, 1 the 3D view.
    /// </summary>
    public static int stateValue;

    /// <summary>
    /// The inset's place on the screen, as a fraction of it (the camera's viewport rect).
    /// </summary>
    public static Rect insetRect = new Rect(0.74f, 0.62f, 0.25f, 0.3f);

    /// <summary>
    /// A catalogue item pressed allows the drag; released, it no longer does.
    /// </summary>
    public static void UpdateDargState()
    {
        dragAble = Input.GetMouseButton(0) ? drag_a.Allow : drag_a.NotAllow;
    }

    /// <summary>
    /// Leaves the closet views: the inset and its frame are hidden and no drag is allowed.
    /// </summary>
    public static void QuitDingZhi()
    {
        dragAble = drag_a.NotAllow;
        stateValue = 0;
        if (topCamera) topCamera.SetActive(false);
        if (dragRect) dragRect.SetActive(false);
        if (dragBar) dragBar.SetActive(false);
    }

    /// <summary>
    /// True when the mouse is over the active inset, where the main camera must not react.
    /// </summary>
    public static bool InCamerAre()
    {
        if (!topCamera || !topCamera.activeInHierarchy) return false;
        Camera cam = topCamera.GetComponent<Camera>();
        if (!cam) return false;
        return cam.pixelRect.Contains(Input.mousePosition);
    }

    /// <summary>
    /// Creates the inset's orthographic camera at the position (moved by offset) looking straight
    /// down, drawn over the main camera in the inset rect, with its frame and bar on the canvas.
    /// </summary>
    public static GameObject CreateTopCam(Vector3 position, Vector3 offset)
    {
        GameObject go = new GameObject("YiGuiTopCamera");
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 8f;
        cam.rect = insetRect;
        cam.depth = Camera.main ? Camera.main.depth + 1 : 1;
        cam.clearFlags = CameraClearFlags.Color;
        go.transform.position = position + offset;
        go.transform.eulerAngles = new Vector3(90, 0, 0);

        Transform canvas = CommonUtils.SetCanvas();

        dragRect = new GameObject("YiGuiDragRect");
        RectTransform r = dragRect.AddComponent<RectTransform>();
        r.SetParent(canvas, false);
        r.anchorMin = new Vector2(insetRect.xMin, insetRect.yMin);
        r.anchorMax = new Vector2(insetRect.xMax, insetRect.yMax);
        r.offsetMin = Vector2.zero;
        r.offsetMax = Vector2.zero;
        dragRect.AddComponent<Image>().color = new Color(1, 1, 1, 0.1f);

        dragBar = new GameObject("YiGuiDragBar");
        RectTransform b = dragBar.AddComponent<RectTransform>();
        b.SetParent(canvas, false);
        b.anchorMin = new Vector2(insetRect.xMin, insetRect.yMax);
        b.anchorMax = new Vector2(insetRect.xMax, insetRect.yMax);
        b.offsetMin = Vector2.zero;
        b.offsetMax = new Vector2(0, 24);
        dragBar.AddComponent<Image>().color = new Color(0.24f, 0.51f, 0.97f, 1f);

        topCamera = go;
        return go;
    }
}
