// Stand-in for the Unity engine's UI canvas types (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, text and layout enums), written for this project.
// A root canvas that is not world space is laid over the screen in pixels, as Unity drives its RectTransform.
using System;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
        public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", m_Left, m_Right, m_Top, m_Bottom); }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] bool m_PixelPerfect;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_TargetDisplay;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;

        Canvas() { CanvasUpdate.Hook(); }

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; DriveRootRect(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; DriveRootRect(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int targetDisplay { get { return m_TargetDisplay; } set { m_TargetDisplay = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value > 0 ? value : 1f; DriveRootRect(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponents<Canvas>().Any(c => c.enabled)) return false;
                return true;
            }
        }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    foreach (Canvas c in t.GetComponents<Canvas>()) if (c.enabled) root = c;
                return root;
            }
        }
        public Rect pixelRect
        {
            get
            {
                if (renderMode == RenderMode.WorldSpace && worldCamera != null) return worldCamera.pixelRect;
                return new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        // A screen-space root canvas spans the screen: pivot at the screen's centre, size the screen over the scale factor.
        internal void DriveRootRect()
        {
            if (gameObject == null || !gameObject.activeInHierarchy || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt) || !isRootCanvas) return;
            float scale = m_ScaleFactor;
            Vector2 size = new Vector2(Screen.width / scale, Screen.height / scale);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            Vector3 position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (rt.position != position) rt.position = position;
            if (rt.rotation != Quaternion.identity) rt.rotation = Quaternion.identity;
            Vector3 parentScale = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            Vector3 local = new Vector3(scale / NonZero(parentScale.x), scale / NonZero(parentScale.y), scale / NonZero(parentScale.z));
            if (rt.localScale != local) rt.localScale = local;
        }
        static float NonZero(float f) { return f == 0 ? 1f : f; }

        // Drives the root canvases' rects and lays out the layout groups, as Unity does before drawing (and each frame here).
        public static void ForceUpdateCanvases()
        {
            foreach (Canvas c in Object.FindObjectsOfType<Canvas>()) c.DriveRootRect();
            foreach (LayoutGroup g in Object.FindObjectsOfType<LayoutGroup>()) g.Rebuild();
        }
    }

    // Updates the canvases before the behaviours' Update and at the end of each frame, once a canvas or layout group exists.
    internal static class CanvasUpdate
    {
        static bool hooked;
        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.EarlyUpdate += Canvas.ForceUpdateCanvases;
            EngineLoop.EndOfFrame += Canvas.ForceUpdateCanvases;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        // Whether the groups above a transform let its selectables be used.
        internal static bool AllowsInteraction(Transform t)
        {
            for (Transform p = t; p != null; p = p.parent)
                foreach (CanvasGroup g in p.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        float alpha = 1f;
        /// <summary>
        /// cull is only stored in this stub and nothing reads it. In Unity, setting it makes the
        /// renderer's geometry be ignored when drawing.
        /// </summary>
        public bool cull { get; set; }
        public void SetColor(Color c) { color = c; }
        public Color GetColor() { return color; }
        public void SetAlpha(float a) { alpha = a; }
        public float GetAlpha() { return alpha; }
        /// <summary>
        /// Clear does nothing in this stub. In Unity it removes the renderer's cached vertices.
        /// </summary>
        public void Clear() { }
    }

    public static class RectTransformUtility
    {
        // A camera that renders a screen-space canvas sees the UI in screen pixels, as the overlay treatment lays it out.
        static Camera UICamera(Camera cam)
        {
            if (cam == null) return null;
            // Unity projects through the camera of a Screen Space - Camera canvas, but this stub
            // returns null for such a camera. The callers below then take the no-camera path and
            // treat screen pixels as world units: screen point (300, 200) becomes a ray from (300,
            // 200, -100) along +z.
            foreach (Canvas c in Object.FindObjectsOfType<Canvas>())
                if (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == cam) return null;
            return cam;
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            cam = UICamera(cam);
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            cam = UICamera(cam);
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }
    }
}
