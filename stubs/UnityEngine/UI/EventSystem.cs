// Stand-in for the Unity engine's UI EventSystem, raycasters and input module (UnityEngine.EventSystems), written for this project.
// UI is treated as screen-space overlay: a root canvas (not world space) spans the screen in pixels, so world corners are screen points.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        [SerializeField] int m_DragThreshold = 10;
        GameObject m_CurrentSelected;
        bool m_SelectionGuard;
        BaseEventData m_DummyData;

        protected EventSystem() { }

        // The first enabled EventSystem; a scene without one gets one made (Unity's scenes with UI always hold one).
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                // When no EventSystem is enabled, this stub builds one with a
                // StandaloneInputModule on first read, unlike Unity, whose getter returns null.
                if (systems.Count == 0) new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                int i = systems.IndexOf(value);
                if (i > 0) { systems.RemoveAt(i); systems.Insert(0, value); }
            }
        }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public GameObject lastSelectedGameObject { get; private set; }
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        /// <summary>
        /// Always true in this stub; in Unity the value follows application focus, which
        /// OnApplicationFocus sets.
        /// </summary>
        public bool isFocused { get { return true; } }
        /// <summary>
        /// Gives the first BaseInputModule component whether it is enabled or not, and Tick then
        /// skips a disabled one; Unity keeps the module it chose from the enabled, supported ones.
        /// </summary>
        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, m_DummyData ?? (m_DummyData = new BaseEventData(this))); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                lastSelectedGameObject = m_CurrentSelected;
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        // True when the mouse is over a UI graphic that takes raycasts.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        /// <summary>
        /// The pointerId is ignored and a fresh raycast is made at the current mouse position;
        /// Unity instead asks the current input module whether that pointer's last processed event
        /// was over an object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Only UI graphics on root canvases are hit-tested, and no BaseRaycaster.Raycast
            // override is called; Unity gathers hits from every enabled raycaster, physics
            // raycasters included.
            GraphicRaycaster.RaycastCanvases(eventData.position, raycastResults);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this)) systems.Add(this);
            EngineLoop.EarlyUpdate -= Tick;
            EngineLoop.EarlyUpdate += Tick;
        }

        protected override void OnDisable()
        {
            EngineLoop.EarlyUpdate -= Tick;
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
        }

        // Runs before the behaviours' Update each frame, as Unity's EventSystem processes input first.
        void Tick()
        {
            if (this == null || current != this) return;
            BaseInputModule module = currentInputModule;
            if (module != null && module.isActiveAndEnabled) module.Process();
        }

        public override string ToString() { return "Selected: " + m_CurrentSelected; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        /// <summary>
        /// ignoreReversedGraphics and blockingObjects are stored but never read by the hit test in
        /// this stub; Unity's GraphicRaycaster skips back-facing graphics and lets colliders block
        /// hits as blockingObjects says.
        /// </summary>
        [SerializeField] bool m_IgnoreReversedGraphics = true;
        [SerializeField] BlockingObjects m_BlockingObjects = BlockingObjects.None;

        protected GraphicRaycaster() { }

        public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }
        public BlockingObjects blockingObjects { get { return m_BlockingObjects; } set { m_BlockingObjects = value; } }
        Canvas canvas { get { return GetComponent<Canvas>(); } }
        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }
        public override int sortOrderPriority { get { Canvas c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; } }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null) return;
            var hits = new List<RaycastResult>();
            RaycastCanvas(c.rootCanvas, eventData.position, hits);
            resultAppendList.AddRange(hits.Where(h => h.gameObject.transform.IsChildOf(transform)));
        }

        // Every enabled root canvas is hit-tested (through its GraphicRaycaster when it has one, which may switch it off);
        // results come topmost first: overlay canvases before the others, then by sorting order, then by drawing order.
        internal static void RaycastCanvases(Vector2 screenPoint, List<RaycastResult> results)
        {
            var hits = new List<RaycastResult>();
            var ranked = new List<KeyValuePair<int, RaycastResult>>();
            foreach (Canvas root in Object.FindObjectsOfType<Canvas>().Where(c => c.isRootCanvas))
            {
                GraphicRaycaster raycaster = root.GetComponent<GraphicRaycaster>();
                // A root canvas with no GraphicRaycaster is still hit-tested here; in Unity a
                // canvas receives no UI raycasts unless it holds one.
                if (raycaster != null && !raycaster.enabled) continue;
                hits.Clear();
                RaycastCanvas(root, screenPoint, hits);
                int rank = root.renderMode == RenderMode.ScreenSpaceOverlay ? 0 : 1;
                foreach (RaycastResult r in hits) ranked.Add(new KeyValuePair<int, RaycastResult>(rank, r));
            }
            int index = 0;
            foreach (var pair in ranked.OrderBy(p => p.Key).ThenByDescending(p => p.Value.sortingOrder).ThenByDescending(p => p.Value.depth))
            {
                RaycastResult r = pair.Value;
                r.index = index++;
                results.Add(r);
            }
        }

        static void RaycastCanvas(Canvas root, Vector2 screenPoint, List<RaycastResult> results)
        {
            root.DriveRootRect();
            Camera cam = root.renderMode == RenderMode.WorldSpace ? (root.worldCamera != null ? root.worldCamera : Camera.main) : null;
            int depth = 0;
            Walk(root.transform, root, root.sortingOrder, cam, root.GetComponent<GraphicRaycaster>(), screenPoint, results, ref depth);
        }

        static void Walk(Transform t, Canvas root, int sortingOrder, Camera cam, GraphicRaycaster module, Vector2 screenPoint, List<RaycastResult> results, ref int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            Canvas own = t.GetComponent<Canvas>();
            if (own != null && own != root && own.enabled && own.overrideSorting) sortingOrder = own.sortingOrder;
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (!g.enabled) continue;
                int d = depth++;
                if (!g.raycastTarget || !(t is RectTransform rt) || !GroupsLetThrough(t, root)) continue;
                // Only the rectangle is tested; Unity also calls each Graphic's Raycast, so masks,
                // Image alpha thresholds and other ICanvasRaycastFilter components can turn a hit
                // down there.
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, screenPoint, cam)) continue;
                results.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = module, depth = d, sortingOrder = sortingOrder,
                    screenPosition = screenPoint, worldPosition = t.position, worldNormal = -t.forward
                });
            }
            foreach (Transform child in t) Walk(child, root, sortingOrder, cam, module, screenPoint, results, ref depth);
        }

        // CanvasGroups up the chain must let raycasts through.
        static bool GroupsLetThrough(Transform t, Canvas root)
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                foreach (CanvasGroup g in p.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
                if (p == root.transform) break;
            }
            return true;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) { EventSystem es = eventSystem; return es != null && es.IsPointerOverGameObject(pointerId); }
    }

    // Drives the UI from Input's mouse (position, left button, scroll wheel) and sends update-selected to the selection.
    public class StandaloneInputModule : BaseInputModule
    {
        PointerState mouse;

        protected StandaloneInputModule() { }

        /// <summary>
        /// Only the mouse position, left button and wheel are read; Unity's StandaloneInputModule
        /// also sends move, submit and cancel from the keyboard and handles touches and the right
        /// and middle buttons.
        /// </summary>
        public override void Process()
        {
            EventSystem es = eventSystem;
            if (es == null) return;
            if (es.currentSelectedGameObject != null)
                ExecuteEvents.Execute(es.currentSelectedGameObject, new BaseEventData(es), ExecuteEvents.updateSelectedHandler);
            if (mouse == null) mouse = new PointerState(es, -1);
            PointerEventData data = mouse.data;
            Vector2 pos = Input.mousePosition;
            data.delta = pos - data.position;
            data.position = pos;
            data.scrollDelta = Input.mouseScrollDelta;
            data.button = PointerEventData.InputButton.Left;
            var hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default(RaycastResult);
            GameObject over = data.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(0)) mouse.Press(over);
            if (Input.GetMouseButtonUp(0)) mouse.Release(over);
            mouse.Hover(over);
            mouse.Drag(es.pixelDragThreshold);
            if (data.IsScrolling()) ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), data, ExecuteEvents.scrollHandler);
        }
    }

    // One pointer's state and the enter/exit, press, release and drag sequence of Unity's pointer input module.
    internal sealed class PointerState
    {
        internal readonly PointerEventData data;
        readonly EventSystem eventSystem;

        internal PointerState(EventSystem es, int id) { eventSystem = es; data = new PointerEventData(es) { pointerId = id }; }

        EventSystem System { get { return eventSystem != null ? eventSystem : EventSystem.current; } }

        internal void Hover(GameObject target)
        {
            if (target == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (target == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == target) return;
            Transform common = CommonRoot(data.pointerEnter, target);
            if (data.pointerEnter != null)
                for (Transform t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            data.pointerEnter = target;
            for (Transform t = target.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }

        static Transform CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (Transform t = a.transform; t != null; t = t.parent)
                if (b.transform.IsChildOf(t)) return t;
            return null;
        }

        // Returns whether anything took the press (a down, click or drag handler).
        internal bool Press(GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            EventSystem es = System;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(over) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            if (pressed != null && pressed == data.lastPress) data.clickCount = time - data.clickTime < 0.3f ? data.clickCount + 1 : 1;
            else data.clickCount = 1;
            data.clickTime = time;
            data.pointerPress = pressed;
            data.rawPointerPress = over;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return pressed != null || data.pointerDrag != null;
        }

        // Returns whether a click handler got the click.
        internal bool Release(GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            bool clicked = false;
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                clicked = ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
            if (over != data.pointerEnter) { Hover(null); Hover(over); }
            return clicked;
        }

        internal void Drag(float threshold)
        {
            if (!data.IsPointerMoving() || data.pointerDrag == null) return;
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }
    }
}
