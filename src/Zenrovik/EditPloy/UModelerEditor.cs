using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// The modeller as the rest of the application sees it: Start and End bracket an editing
    /// session of the hard-decoration mode (the model is found or made, the driver is hooked to
    /// the app's input and render events), the toolbar buttons pick tools, and Switch2D/Switch3D
    /// turn the camera to a flat view of one surface and back.
    /// </summary>
    public class UModelerEditor
    {
        public delegate void UModelerEditorCallback(UModelerMessage message);

        /// <summary>
        /// Raised for every message the modeller sends (selection changed, undo recorded ...).
        /// </summary>
        public static event UModelerEditorCallback EditorMsgCallback;

        static UModelerEditor instance_;

        public static UModelerEditor Instance
        {
            get
            {
                if (instance_ == null)
                    instance_ = new UModelerEditor();
                return instance_;
            }
        }

        /// <summary>
        /// The house surface last worked on (clicked, or viewed with SwichView).
        /// </summary>
        public static PolygonInfo GetLastPolygonInfo { get; private set; }

        /// <summary>
        /// True while the camera shows one surface flat (Switch2D).
        /// </summary>
        public static bool twoD;

        bool started_;
        bool hooked_;

        /// <summary>
        /// True while a session runs and input goes to the tools.
        /// </summary>
        public static bool IsRunning
        {
            get { return instance_ != null && instance_.hooked_; }
        }

        public static bool IsUModelerAvailable()
        {
            return IsRunning && EditablePoly.ActiveObj != null;
        }

        public static void SendMessage(UModelerMessage message)
        {
            if (EditorMsgCallback != null)
                EditorMsgCallback(message);
        }

        /// <summary>
        /// Called after the model was rebuilt: the selection follows the new polygons.
        /// </summary>
        public static void OnChanged()
        {
            if (EditPolyEx.Context == null)
                return;
            EditPolyEx.Context.EditableMesh.InvalidateCache();
        }

        /// <summary>
        /// After a click selection: tells the listeners. (The tools menu is closed by the press
        /// itself, SelectTool.OnLMBDown; the release may open the menu of a house surface.)
        /// </summary>
        public static void SetSelecteUI()
        {
            SendMessage(UModelerMessage.SelectedElements);
        }

        #region session

        /// <summary>
        /// Starts (or resumes) editing: the model is found or made, input is hooked and the last
        /// tool (polygon selection at first) is started.
        /// </summary>
        public void Start()
        {
            EditablePoly.FindOrCreate();
            UModelerSettings.GatherUModelers();
            Hook();
            if (!started_)
            {
                started_ = true;
                Shortcuts.LoadShortcuts();
                SendMessage(UModelerMessage.EnterEditor);
            }
            if (EditPolyEx.CurrentTool == null)
            {
                BaseTool tool = ToolFactory.FindTool(UModelerSettings.CurrentToolID);
                if (tool == null || tool.GetToolMode() != ToolMode.EditMode)
                    tool = ToolFactory.FindTool(typeof(PolygonTool));
                EditPolyEx.SwitchTool(tool);
            }
            EditPolyEx.Context.CompileAll();
        }

        /// <summary>
        /// Ends the session: the current tool finishes, the selection is dropped and input is
        /// released.
        /// </summary>
        public void End()
        {
            EditPolyEx.EndTool();
            EditPolyEx.SelectedElements.Clear();
            SelectExtended.UnselectAll();
            Unhook();
            Ruler.Clear();
            UInput.SetActiveAll(false);
            if (started_)
            {
                started_ = false;
                SendMessage(UModelerMessage.LeaveEditor);
            }
        }

        /// <summary>
        /// Pauses editing (another editor takes the mouse): the current tool finishes, what it
        /// drew is kept, input is released. Start resumes.
        /// </summary>
        public void UnInitial()
        {
            EditPolyEx.EndTool();
            Unhook();
        }

        /// <summary>
        /// Pauses editing and also hides the modeller's on-screen inputs and cursor.
        /// </summary>
        public void UnInitial_Delui()
        {
            UnInitial();
            UInput.SetActiveAll(false);
            CursorCtr.Apply((Texture2D)null, 0f, 0f);
            if (UITip.Instance != null)
                UITip.Instance.gameObject.SetActive(false);
        }

        void Hook()
        {
            if (hooked_)
                return;
            hooked_ = true;
            InputEvt.updateEvt += EditPolyEx.Update;
            InputEvt.LeftMouseBtnDown += EditPolyEx.OnLMBDown;
            InputEvt.LeftMouseBtnUp += EditPolyEx.OnLMBUp;
            InputEvt.OnMouseMove += EditPolyEx.OnMouseMove;
            InputEvt.OnMouseDrag += EditPolyEx.OnMouseDrag;
            Alchemy.UFrame.OnPostREvt += EditPolyEx.Render;
        }

        void Unhook()
        {
            if (!hooked_)
                return;
            hooked_ = false;
            InputEvt.updateEvt -= EditPolyEx.Update;
            InputEvt.LeftMouseBtnDown -= EditPolyEx.OnLMBDown;
            InputEvt.LeftMouseBtnUp -= EditPolyEx.OnLMBUp;
            InputEvt.OnMouseMove -= EditPolyEx.OnMouseMove;
            InputEvt.OnMouseDrag -= EditPolyEx.OnMouseDrag;
            Alchemy.UFrame.OnPostREvt -= EditPolyEx.Render;
        }

        #endregion

        #region toolbar

        void Use(System.Type type)
        {
            if (!hooked_)
                Start();
            BaseTool tool = ToolFactory.FindTool(type);
            if (tool != null)
                EditPolyEx.SwitchTool(tool);
        }

        /// <summary>Free drawing of lines and closed shapes.</summary>
        public void OnToggFreeDraw() { Use(typeof(LineTool)); }

        public void OnBtnRect() { Use(typeof(RoundedRectangleTool)); }

        public void OnDisk() { Use(typeof(DiskTool)); }

        public void OnArc() { Use(typeof(ArcTool)); }

        /// <summary>Push or pull a face.</summary>
        public void OnBtnExtrude() { Use(typeof(PushPullTool)); }

        /// <summary>Offset a face inward or outward.</summary>
        public void OnOffset() { Use(typeof(InsetTool)); }

        public void OnRuler() { Use(typeof(RulerTool)); }

        public void OnAuxiliary() { Use(typeof(Auxiliary)); }

        /// <summary>The material brush.</summary>
        public void OnBrush() { Use(typeof(MaterialTool)); }

        #endregion

        #region views

        static bool hasSaved3DView_;
        static Vector3 saved3DPosition_;
        static Quaternion saved3DRotation_;
        static bool saved3DOrthographic_;

        /// <summary>
        /// Remembers the house surface under the mouse (called when the left button goes down).
        /// </summary>
        public static void RememberSurfaceUnderMouse()
        {
            if (Camera.main == null)
                return;
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, Camera.main.cullingMask))
            {
                PolygonInfo info = hit.collider.GetComponent<PolygonInfo>();
                if (info != null)
                    GetLastPolygonInfo = info;
            }
        }

        /// <summary>
        /// Looks straight at the polygon (model space) with a flat projection, far enough back to
        /// see all of it.
        /// </summary>
        public static void Switch2D(SimplePolygon polygon)
        {
            Camera camera = Camera.main;
            if (polygon == null || polygon.Plane == null || camera == null)
                return;
            if (!twoD)
            {
                hasSaved3DView_ = true;
                saved3DPosition_ = camera.transform.position;
                saved3DRotation_ = camera.transform.rotation;
                saved3DOrthographic_ = camera.orthographic;
            }
            Matrix4x4 tm = EditablePoly.ActiveObj != null ? EditablePoly.ActiveObj.transform.localToWorldMatrix : Matrix4x4.identity;
            Vector3 center = tm.MultiplyPoint(polygon.GetCenter());
            Vector3 normal = tm.MultiplyVector(polygon.Plane.Normal).normalized;
            Vector3 size = polygon.Aabb.GetSize();
            float extent = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
            Cam.Set2D(center, -normal, extent + 5.0f);
            Cam.SetOrthoSize(extent * 0.6f + 0.5f);
            twoD = true;
        }

        /// <summary>
        /// Leaves the flat view of a surface and puts the camera back where it was.
        /// </summary>
        public static void Switch3D(Enums.ViewType viewType)
        {
            if (!twoD)
                return;
            twoD = false;
            Camera camera = Camera.main;
            if (camera == null || !hasSaved3DView_)
                return;
            hasSaved3DView_ = false;
            Cam.SmoothOrthogonal(saved3DOrthographic_);
            camera.transform.position = saved3DPosition_;
            camera.transform.rotation = saved3DRotation_;
        }

        /// <summary>
        /// Shows one house surface flat (a section view of the 3D house at that surface).
        /// </summary>
        public static void SwichView(PolygonInfo info)
        {
            if (info == null)
                return;
            GetLastPolygonInfo = info;
            Switch2D(new SimplePolygon(info));
        }

        #endregion
    }
}
