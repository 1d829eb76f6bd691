using UnityEngine;

namespace Zenrovik.EditPloy
{
    public delegate void GizmoTransformStarter();

    /// <summary>
    /// Receives the drag as an offset from its start: a move, a rotation and a scale.
    /// </summary>
    public delegate void GizmoTransformProcessor(Vector3 move_offset, Quaternion rot_offset, Vector3 scale_offset);

    public delegate void GizmoTransformTerminator();

    /// <summary>
    /// What a ray hit on a gizmo: the handle, where, and how far along the ray.
    /// </summary>
    public class GizmoHitTestResult
    {
        public EGizmoAxis axis = EGizmoAxis.None;
        public Vector3 hitPos;
        public float t;

        public GizmoHitTestResult()
        {
        }
    }

    /// <summary>
    /// Base of the move, rotate and scale handles drawn at the selection in the model's space.
    /// Its size follows the camera distance so it keeps its size on screen.
    /// </summary>
    public abstract class Gizmo
    {
        public float size = 1.0f;
        public Quaternion rotation = Quaternion.identity;
        Vector3 position_;
        EGizmoAxis selectedAxis_ = EGizmoAxis.None;

        public GizmoTransformStarter gizmoStarter;
        public GizmoTransformProcessor gizmoProcessor;
        public GizmoTransformTerminator gizmoTerminator;

        /// <summary>
        /// 0 to 2: the axes; 3 to 5: the plane handle across each axis (x, y, z).
        /// </summary>
        protected EGizmoAxis[] gizmoAxisEnums_ = new EGizmoAxis[] { EGizmoAxis.X, EGizmoAxis.Y, EGizmoAxis.Z, EGizmoAxis.YZ, EGizmoAxis.XZ, EGizmoAxis.XY };
        protected Color[] axisColors_ = new Color[] { new Color(0.86f, 0.24f, 0.2f), new Color(0.45f, 0.8f, 0.2f), new Color(0.2f, 0.45f, 0.9f) };

        public virtual Vector3 position
        {
            get { return position_; }
            set { position_ = value; }
        }

        public EGizmoAxis selectedAxis
        {
            get { return selectedAxis_; }
            set { selectedAxis_ = value; }
        }

        /// <summary>
        /// Direction of the selected handle: its axis, the normal of its plane, or (for the
        /// centre) toward the camera.
        /// </summary>
        public Vector3 selectedAxisDir
        {
            get
            {
                switch (selectedAxis_)
                {
                    case EGizmoAxis.X:
                    case EGizmoAxis.YZ:
                        return GetAxis(0);
                    case EGizmoAxis.Y:
                    case EGizmoAxis.XZ:
                        return GetAxis(1);
                    case EGizmoAxis.Z:
                    case EGizmoAxis.XY:
                        return GetAxis(2);
                    default:
                        if (EditPolyEx.CurrentCamera != null && EditPolyEx.Context != null)
                            return -EditPolyEx.Context.WorldToLocalTM.MultiplyVector(EditPolyEx.CurrentCamera.transform.forward).normalized;
                        return Vector3.up;
                }
            }
        }

        /// <summary>
        /// Width within which a ray grabs a handle line.
        /// </summary>
        public float edgeHitWidth
        {
            get { return size * 0.06f; }
        }

        public Vector3 GetAxis(int index)
        {
            Vector3 a = index == 0 ? Vector3.right : (index == 1 ? Vector3.up : Vector3.forward);
            return (rotation * a).normalized;
        }

        /// <summary>
        /// Sets the size from the camera distance (a fifth of it).
        /// </summary>
        public void AdaptSize()
        {
            size = Mathf.Max(0.0001f, GetDistanceFromCamera(position) * 0.2f);
        }

        protected virtual float GetDistanceFromCamera(Vector3 pos)
        {
            return EditorUtil.GetDistanceFromCamera(pos);
        }

        public virtual GizmoHitTestResult RayHit(Ray ray)
        {
            return null;
        }

        public virtual void Display()
        {
        }

        public virtual void Update()
        {
        }

        public new virtual EGizmoType GetType()
        {
            return EGizmoType.Translation;
        }

        public virtual bool StartTransform(Ray ray)
        {
            GizmoHitTestResult result = RayHit(ray);
            if (result == null)
            {
                selectedAxis = EGizmoAxis.None;
                return false;
            }
            selectedAxis = result.axis;
            if (gizmoStarter != null)
                gizmoStarter();
            return true;
        }

        public virtual bool Transform(Ray ray)
        {
            return selectedAxis != EGizmoAxis.None;
        }

        public virtual bool FinishTransform()
        {
            bool wasActive = selectedAxis != EGizmoAxis.None;
            selectedAxis = EGizmoAxis.None;
            if (wasActive && gizmoTerminator != null)
                gizmoTerminator();
            return wasActive;
        }
    }

    /// <summary>
    /// Holds the one gizmo of the scene and passes the mouse to it.
    /// </summary>
    public static class GizmoHandler
    {
        public static Gizmo gizmo;

        public static Vector3 position
        {
            get { return gizmo != null ? gizmo.position : Vector3.zero; }
            set
            {
                if (gizmo != null)
                    gizmo.position = value;
            }
        }

        /// <summary>
        /// Replaces the gizmo by one of the given type at pos, turned so that its up axis is the
        /// normal.
        /// </summary>
        public static void Create(EGizmoType type, Vector3 pos, Vector3 normal, GizmoTransformStarter starter, GizmoTransformProcessor processor, GizmoTransformTerminator terminator)
        {
            switch (type)
            {
                case EGizmoType.Rotate:
                    gizmo = new RotateGizmo();
                    break;
                case EGizmoType.Scale:
                    gizmo = new ScaleGizmo();
                    break;
                default:
                    gizmo = new TranslationGizmo();
                    break;
            }
            gizmo.position = pos;
            gizmo.gizmoStarter = starter;
            gizmo.gizmoProcessor = processor;
            gizmo.gizmoTerminator = terminator;
            UpdateFrame(normal);
            Refresh();
        }

        public static void Destroy()
        {
            gizmo = null;
        }

        /// <summary>
        /// Turns the gizmo so that its up axis follows the normal (world axes for the world up).
        /// </summary>
        public static void UpdateFrame(Vector3 normal)
        {
            if (gizmo == null)
                return;
            if (normal.sqrMagnitude < 1e-10f || Vector3.Dot(normal.normalized, Vector3.up) > 0.9999f)
                gizmo.rotation = Quaternion.identity;
            else
                gizmo.rotation = Quaternion.FromToRotation(Vector3.up, normal.normalized);
        }

        /// <summary>
        /// Size and handles for this frame.
        /// </summary>
        public static void Refresh()
        {
            if (gizmo == null || EditPolyEx.Context == null || EditPolyEx.CurrentCamera == null)
                return;
            gizmo.AdaptSize();
            gizmo.Update();
        }

        public static void Display()
        {
            if (gizmo == null)
                return;
            Refresh();
            gizmo.Display();
        }

        /// <summary>
        /// Starts a drag when the ray grabs a handle.
        /// </summary>
        public static bool OnLMBDown(Ray localRay)
        {
            if (gizmo == null)
                return false;
            Refresh();
            return gizmo.StartTransform(localRay);
        }

        /// <summary>
        /// While no handle is dragged, the handle under the mouse is the selected one: it is
        /// shown lit and a press grabs it.
        /// </summary>
        public static void OnMouseMove(Ray localRay)
        {
            if (gizmo == null)
                return;
            Refresh();
            GizmoHitTestResult hit = gizmo.RayHit(localRay);
            gizmo.selectedAxis = hit != null ? hit.axis : EGizmoAxis.None;
        }

        public static bool OnMouseDrag(Ray localRay)
        {
            if (gizmo == null || gizmo.selectedAxis == EGizmoAxis.None)
                return false;
            return gizmo.Transform(localRay);
        }

        public static bool OnLMBUp()
        {
            if (gizmo == null)
                return false;
            return gizmo.FinishTransform();
        }

        /// <summary>
        /// True while a handle is being dragged.
        /// </summary>
        public static bool IsDragging
        {
            get { return gizmo != null && gizmo.selectedAxis != EGizmoAxis.None; }
        }
    }

    /// <summary>
    /// Measures how far the mouse moved along a direction from a pivot: the picking ray meets a
    /// plane that holds the direction and faces the camera, and the hit is projected onto the
    /// direction.
    /// </summary>
    public class HeightHelper
    {
        public PlaneEx plane;
        public Vector3 pivot;
        Vector3 dir_;

        public HeightHelper()
        {
        }

        public void Init()
        {
            plane = null;
            pivot = Vector3.zero;
            dir_ = Vector3.zero;
        }

        public void Init(Vector3 direction, Vector3 _pivot)
        {
            dir_ = direction.normalized;
            pivot = _pivot;
            plane = new PlaneEx(dir_, _pivot);
        }

        public float CalculateHeight(Ray localRay)
        {
            if (plane == null || dir_.sqrMagnitude < 1e-10f)
                return 0.0f;
            // The measuring plane holds the direction and faces the ray as much as it can.
            Vector3 view = localRay.direction.normalized;
            Vector3 normal = view - dir_ * Vector3.Dot(view, dir_);
            if (normal.sqrMagnitude < 1e-8f)
                return 0.0f;
            PlaneEx measure = new PlaneEx(normal.normalized, pivot);
            float t;
            if (!measure.RayHit(localRay.origin, localRay.direction, out t))
                return 0.0f;
            Vector3 hit = localRay.origin + localRay.direction * t;
            return Vector3.Dot(hit - pivot, dir_);
        }
    }

    /// <summary>
    /// With Control held while raising a shape, the height snaps to the point of the model or the
    /// scene under the mouse.
    /// </summary>
    public static class ElevationHelper
    {
        public static float AlignHeight(Ray localRay, PlaneEx plane, float height)
        {
            if (plane == null || EditPolyEx.Context == null)
                return height;
            float t;
            SimplePolygon polygon = EditPolyEx.Context.EditableMesh.FindPolygon(localRay, out t, EditPolyEx.Context.LocalToWorldMatrix);
            if (polygon != null)
            {
                Vector3 hit = localRay.origin + localRay.direction * t;
                int vertex = SelectTool.VertexHitTest(EditPolyEx.Context.VertexDict);
                if (vertex != -1)
                    hit = EditPolyEx.Context.VertexDict.GetVertexPos(vertex);
                return plane.GetDistanceToPoint(hit);
            }
            RaycastHit sceneHit;
            if (Physics.Raycast(EditorUtil.WorldRay(), out sceneHit, float.MaxValue, EditPolyContext.HitMask))
                return plane.GetDistanceToPoint(EditPolyEx.Context.WorldToLocalTM.MultiplyPoint(sceneHit.point));
            return height;
        }
    }

    /// <summary>
    /// Mirror modelling: when on, every face on the positive side of the mirror plane gets a
    /// mirrored copy on the other side, rebuilt on every compile. The copies cannot be picked.
    /// </summary>
    public static class MirrorHelper
    {
        public static bool enabled;
        /// <summary>
        /// The mirror plane in model space (the YZ plane by default).
        /// </summary>
        public static PlaneEx mirrorPlane = new PlaneEx(Vector3.right, 0.0f);

        static readonly System.Collections.Generic.HashSet<SimplePolygon> mirrored_ = new System.Collections.Generic.HashSet<SimplePolygon>();

        public static bool IsMirrorMode()
        {
            return enabled;
        }

        public static bool IsMirrored(SimplePolygon polygon)
        {
            return polygon != null && mirrored_.Contains(polygon);
        }

        /// <summary>
        /// True for a position on the mirrored side.
        /// </summary>
        public static bool IsMirrored(Vector3 pos)
        {
            return enabled && mirrorPlane.GetDistanceToPoint(pos) < -Comparer.kEpsilon;
        }

        /// <summary>
        /// True for a polygon lying in the mirror plane.
        /// </summary>
        public static bool IsOnMirrorPlane(SimplePolygon polygon)
        {
            if (!enabled || polygon == null || polygon.GetVertexCount() == 0)
                return false;
            for (int i = 0; i < polygon.GetVertexCount(); i++)
                if (Mathf.Abs(mirrorPlane.GetDistanceToPoint(polygon.GetVertex(i).pos)) > Comparer.kEpsilon)
                    return false;
            return true;
        }

        /// <summary>
        /// Drops the old copies of the canvas and, in mirror mode, adds fresh ones.
        /// </summary>
        public static void MirrorAll(int canvas, EditableMesh mesh)
        {
            if (mesh == null)
                return;
            System.Collections.Generic.List<SimplePolygon> list = mesh.GetPolygons(canvas);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (mirrored_.Remove(list[i]))
                    list.RemoveAt(i);
            }
            if (!enabled)
                return;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                SimplePolygon p = list[i];
                if (IsOnMirrorPlane(p))
                    continue;
                SimplePolygon copy = p.Clone();
                copy.AssignInstanceID();
                copy.Mirror(mirrorPlane);
                list.Add(copy);
                mirrored_.Add(copy);
            }
            mesh.InvalidateCache();
        }
    }
}
