/*
 * Base class and static holder for the UV editor's transform gizmos. UVGizmoHandler keeps the one
 * active gizmo, built by Create with three callbacks, and routes mouse events to it. A move or a
 * press hit-tests the cursor to set the gizmo's axis. A press with an axis set starts a transform
 * that records the start point and the selection bounds, each drag calls Transform, and release
 * calls FinishTransform. Subclasses supply hit testing and the per-drag math and report results
 * through Processor, while Starter and Terminator run at the start and end of a drag; each mouse
 * handler returns false when no gizmo exists.
 */
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
    public abstract class UVGizmo
    {
        public GizmoTransformStarter Starter;
        public GizmoTransformProcessor Processor;
        public GizmoTransformTerminator Terminator;

        /// <summary>
        /// Handle under the cursor, set by UVGizmoHandler's hit test; while it is None,
        /// StartTransform and FinishTransform return false.
        /// </summary>
        public EGizmoAxis axis = EGizmoAxis.None;
        protected Vector2 position_ = Vector2.zero;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Cursor world position at drag start; subclasses measure each drag step against it rather
        /// than against the previous step.
        /// </summary>
        protected Vector2 startPos = Vector2.zero;
        protected Vector2 uvInitCenterPos = Vector2.zero;

        /// <summary>
        /// Selection bounds captured when the drag starts, used as the fixed size that drag
        /// distances are divided by.
        /// </summary>
        protected AABB initSelectedElementsAABB_ = new AABB();

        /// <summary>
        /// Starts at the selection's center; UVGizmoHandler.Create then overwrites it through the
        /// position setter.
        /// </summary>
        public UVGizmo()
        {
            position_ = UVEditor.selectedElements.ComputeCenterPos();
        }

        /// <summary>
        /// Handle size grows with UVEditor.cameraDistance, e.g. a distance of 2 gives 0.3.
        /// </summary>
        protected virtual float gizmoLength
        {
            get { return UVEditor.cameraDistance * 0.15f; }
        }

        public virtual Vector2 position
        {
            get { return position_; }
            set { position_ = value; }
        }

        public abstract GizmoHitTestResult RayHit(Vector2 pos);

        public abstract bool Transform(Vector2 pos);

        public virtual void Display()
        {
            UVEditor.colorMaterial.SetPass(0);
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Captures the baseline before calling Starter, then reads the center and AABB again after
        /// it, so position_ and initSelectedElementsAABB_ match whatever selection state Starter
        /// leaves.
        /// </summary>
        public virtual bool StartTransform(Vector2 pos)
        {
            if (axis == EGizmoAxis.None)
                return false;

            startPos = pos;
            uvInitCenterPos = UVEditor.selectedElements.ComputeCenterPos();

            if (Starter != null)
                Starter();

            position_ = UVEditor.selectedElements.ComputeCenterPos();
            initSelectedElementsAABB_ = UVEditor.selectedElements.aabb;

            return true;
        }

        /// <summary>
        /// With axis None the release does nothing and Terminator is not called.
        /// </summary>
        public virtual bool FinishTransform()
        {
            if (axis == EGizmoAxis.None)
                return false;

            if (Terminator != null)
                Terminator();

            return true;
        }
    }


    public class UVGizmoHandler
    {
        /// <summary>
        /// Only one gizmo exists at a time; Create replaces it and Destroy clears it.
        /// </summary>
        public static UVGizmo gizmo = null;

        /// <summary>
        /// Reads Event.current, so it is only valid while Unity is handling a GUI event.
        /// </summary>
        protected static Vector2 worldCursorPos
        {
            get { return UVEditor.ToWorldCoord(Event.current.mousePosition); }
        }

        public static Vector2 position
        {
            get
            {
                if (gizmo == null)
                    return Vector2.zero;
                else
                    return gizmo.position;
            }
            set
            {
                if (gizmo != null)
                {
                    gizmo.position = value;
                }
            }
        }

        /// <summary>
        /// The position is set through the virtual setter, so a subclass override of position
        /// applies.
        /// </summary>
        public static void Create(EUVGizmoType type, Vector2 pos, GizmoTransformStarter starter,
            GizmoTransformProcessor processor, GizmoTransformTerminator terminator)
        {
            if (type == EUVGizmoType.Translate)
                gizmo = new UVTranslationGizmo();
            else if (type == EUVGizmoType.Rotate)
                gizmo = new UVRotateGizmo();
            else if (type == EUVGizmoType.Scale)
                gizmo = new UVScaleGizmo();
            else if (type == EUVGizmoType.Rect)
                gizmo = new UVRectGizmo();

            gizmo.position = pos;

            gizmo.Starter = starter;
            gizmo.Processor = processor;
            gizmo.Terminator = terminator;
        }

        public static void Destroy()
        {
            gizmo = null;
        }


        /// <summary>
        /// Hit-tests first so the axis reflects the cursor at the moment of the press, even without
        /// a preceding mouse move.
        /// </summary>
        public static bool OnLMBDown()
        {
            RayHit();

            return gizmo != null && gizmo.StartTransform(worldCursorPos);
        }

        public static bool OnLMBUp()
        {
            return gizmo != null && gizmo.FinishTransform();
        }

        public static bool OnMouseDrag()
        {
            return gizmo != null && gizmo.Transform(worldCursorPos);
        }

        public static bool OnMouseMove()
        {
            return RayHit();
        }

        /// <summary>
        /// Returns true only when the hovered axis changed, e.g. None to X on entering a handle; a
        /// null hit result clears the axis to None.
        /// </summary>
        private static bool RayHit()
        {
            if (gizmo != null)
            {
                var result = gizmo.RayHit(worldCursorPos);
                var axis = gizmo.axis;

                if (result != null)
                {
                    gizmo.axis = result.axis;
                }
                else
                {
                    gizmo.axis = EGizmoAxis.None;
                }

                return gizmo.axis != axis;
            }

            return false;
        }

        public static void Update()
        {
            if (gizmo != null)
            {
                gizmo.Update();
            }
        }

        public static void Display()
        {
            if (gizmo != null)
            {
                gizmo.Display();
            }
        }
    }
}
