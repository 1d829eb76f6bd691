/*
 * stage_ drives the disk tool. A press in PutFirstSpot fixes the centre, dragging in DrawBase
 * rebuilds the corner ring from the cursor distance, release moves to Done, and typed or edited
 * values move to AssignProperties. Every rebuild goes through CreateDisk into segments_ and then
 * RefreshEdMesh, which redraws the preview as one polygon on canvas 1. Register moves that preview
 * into the model, while clearing canvas 1 discards it. The centre spot center_ supplies the plane,
 * flags and material for the disk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class DiskToolProperties : BaseToolProperties
    {
        [Tooltip("A radius of a disk")]
        public float radius = 0.0f;

        [Tooltip("The count of edges around the disk")]
        public int segment = 24;

        /// <summary>
        /// The corner count is clamped to 3 to 128 and the radius kept non-negative whenever the
        /// values are validated.
        /// </summary>
        public override void OnValidate()
        {
            segment = Mathf.Clamp(segment, 3, 128);
            radius = Mathf.Max(radius, 0.0f);
            base.OnValidate();
        }
    }

    public class DiskToolPropertiesNoValidate : ScriptableObject
    {
    }

    /// <summary>
    /// Draws a disk: press on the centre, drag to the radius and release. The radius can be typed
    /// (in millimetres). SPACE, the next click or leaving the tool adds it to the model; ESC
    /// drops it. Base of the cylinder and sphere tools.
    /// </summary>
    [Tool(EToolGroup.Drawing, true, "", displayName = "Disk",
        desc = "Draws a disk.\n\n" +
            "<b>Steps</b>\n" +
            "1. Select Disk Tool.\n" +
            "2. Press LMB on the centre and drag the mouse to set the radius.\n" +
            "3. Release LMB. Type the radius if necessary.\n" +
            "4. Press SPACE to complete or ESC to cancel.\n\n" +
            "<b>Interface</b>\n" +
            "• <b>LMB Drag</b> - Draws a disk.\n" +
            "• <b>SPACE</b> - Completes the disk.\n" +
            "• <b>ESC</b> - Cancels the disk.",
        priority = 3)]
    public class DiskTool : ShapeTool
    {
        /// <summary>
        /// The current drawing step; each handler checks it first and ignores input meant for
        /// another step.
        /// </summary>
        protected EShapeStage stage_ = EShapeStage.PutFirstSpot;
        /// <summary>
        /// A copy of the cursor spot taken at the press; its plane and polygon give the disk its
        /// plane, flags and material.
        /// </summary>
        protected SSpot center_;
        /// <summary>
        /// The rim point the first corner faces; the ruler ends here.
        /// </summary>
        protected Vector3 cursor_pos_;
        /// <summary>
        /// Disk corners in order around the rim, filled by CreateDisk; an empty list means there is
        /// no disk to show or register.
        /// </summary>
        protected List<Vector3> segments_ = new List<Vector3>();
        protected bool snapped_angle_;

        public DiskTool()
        {
        }

        public void OnEnable()
        {
            SetProperties(typeof(DiskToolProperties), typeof(DiskToolPropertiesNoValidate));
        }

        public override void Start()
        {
            base.Start();
            stage_ = EShapeStage.PutFirstSpot;
            segments_.Clear();
            CursorCtr.Apply(Enums.CursorStyle.DrawMini, 0f, 22f);
        }

        public override void End()
        {
            // Leaving the tool commits a finished disk; an unfinished one is only wiped from
            // canvas 1.
            if (stage_ == EShapeStage.Done || stage_ == EShapeStage.AssignProperties)
                Register();
            else if (EditPolyEx.Context != null)
            {
                EditPolyEx.Context.EditableMesh.Clear(1);
                EditPolyEx.Context.CompileModel(1);
            }
            stage_ = EShapeStage.PutFirstSpot;
            segments_.Clear();
            UInput.SetActiveAll(false);
            base.End();
            CursorCtr.Apply((Texture2D)null, 0f, 0f);
        }

        public override List<RulerEdge> GetRulerEdges()
        {
            // The centre-to-rim ruler shows only once a disk exists.
            if ((stage_ == EShapeStage.DrawBase || stage_ == EShapeStage.Done || stage_ == EShapeStage.AssignProperties || stage_ == EShapeStage.RaiseHeight)
                && segments_ != null && segments_.Count > 0)
            {
                List<RulerEdge> edges = new List<RulerEdge>();
                edges.Add(new RulerEdge(center_.pos, cursor_pos_, ColorSet.orange));
                return edges;
            }
            return null;
        }

        public override bool ShouldUpdatePivot()
        {
            // The pivot follows the cursor only until the centre is placed.
            return base.ShouldUpdatePivot() && stage_ == EShapeStage.PutFirstSpot;
        }

        public override void OnLMBDown()
        {
            if (ShareFunction.CursorOnGUI)
                return;
            // A click on a finished disk commits it first; Done sets stage_ back to PutFirstSpot,
            // so the same click goes on to start the next disk.
            if (stage_ == EShapeStage.Done || stage_ == EShapeStage.AssignProperties)
                Done();
            if (stage_ == EShapeStage.PutFirstSpot)
            {
                // The undo snapshot is taken before anything changes.
                EditorUndo.RecordScene(UndoFlag.CompactScene, null, "UModeler");
                UpdateCursor(ECursorUpdate.OnPolygon);
                // Cloned so that later cursor updates do not move the stored centre.
                center_ = cursor_.Clone();
                cursor_pos_ = center_.pos;
                Properties<DiskToolProperties>().radius = 0;
                segments_.Clear();
                snapped_angle_ = false;
                stage_ = EShapeStage.DrawBase;
            }
        }

        public override void OnMouseDrag()
        {
            if (stage_ != EShapeStage.DrawBase)
                return;
            DiskToolProperties properties = Properties<DiskToolProperties>();
            UpdateCursor(ECursorUpdate.OnPlane);
            // A drag always gives at least 0.01, so it passes the 0.001 test in OnLMBUp; a click
            // without a drag keeps the 0 set on press and is dropped.
            properties.radius = Mathf.Max(Vector3.Distance(center_.pos, cursor_.pos), 0.01f);
            cursor_pos_ = cursor_.pos;
            CreateDisk(properties.radius, properties.segment, cursor_pos_);
            RefreshEdMesh();
            // The radius is shown in millimetres, rounded to a whole number: 0.0254 shows as 25.
            UInput.SetText(new InputPair("半径", Math.Round(1000.0f * properties.radius).ToString()));
        }

        public override void OnLMBUp()
        {
            if (stage_ != EShapeStage.DrawBase)
                return;
            if (Properties<DiskToolProperties>().radius > 0.001f && segments_.Count >= 3)
                stage_ = EShapeStage.Done;
            else
            {
                stage_ = EShapeStage.PutFirstSpot;
                // A release without a usable disk clears the shelf and waits for a new centre.
                ClearShelf();
            }
        }

        public override void OnMouseMove()
        {
            if (stage_ == EShapeStage.PutFirstSpot)
            {
                base.OnMouseMove();
                UpdateCursor(ECursorUpdate.OnPolygon);
            }
        }

        public override void Display()
        {
            DrawCursor();
            if (segments_.Count > 1)
            {
                DrawingUtil.SetColor(Color.black);
                for (int k = 0; k < segments_.Count; k++)
                    DrawingUtil.DrawLine(segments_[k], segments_[(k + 1) % segments_.Count]);
            }
        }

        /// <summary>
        /// A typed radius in millimetres resizes the disk being drawn.
        /// </summary>
        public override void SetPropertie(string str)
        {
            float value;
            // Only the first comma-separated field is read, with invariant culture, so "250" gives
            // a radius of 0.25; non-numbers and values of 0 or less are ignored.
            if (!float.TryParse(str.Split(',')[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) || value <= 0)
                return;
            if (stage_ != EShapeStage.DrawBase && stage_ != EShapeStage.Done && stage_ != EShapeStage.AssignProperties)
                return;
            DiskToolProperties properties = Properties<DiskToolProperties>();
            properties.radius = value / 1000.0f;
            Vector3 dir = cursor_pos_ - center_.pos;
            // When the rim point still sits on the centre there is no direction, so the
            // plane-coordinate x axis mapped back into space is used instead.
            if (dir.sqrMagnitude < 1e-12f)
                dir = center_.plane.FromPlaneCoord(Vector2.right) - center_.plane.FromPlaneCoord(Vector2.zero);
            cursor_pos_ = center_.pos + dir.normalized * properties.radius;
            CreateDisk(properties.radius, properties.segment, cursor_pos_);
            RefreshEdMesh();
            // AssignProperties makes Done record an undo snapshot before registering.
            stage_ = EShapeStage.AssignProperties;
        }

        public override void OnPropertiesChanged()
        {
            if (stage_ != EShapeStage.Done && stage_ != EShapeStage.AssignProperties)
                return;
            DiskToolProperties properties = Properties<DiskToolProperties>();
            Vector3 dir = (cursor_pos_ - center_.pos).normalized;
            cursor_pos_ = center_.pos + dir * properties.radius;
            CreateDisk(properties.radius, properties.segment, cursor_pos_);
            RefreshEdMesh();
            stage_ = EShapeStage.AssignProperties;
        }

        protected override void Done()
        {
            if (stage_ == EShapeStage.Done || stage_ == EShapeStage.AssignProperties)
            {
                // The snapshot is taken only after typed or edited values; a plain drag already
                // recorded one at the press.
                if (stage_ == EShapeStage.AssignProperties)
                    EditorUndo.RecordScene(UndoFlag.Scene, null, "UModeler");
                Register();
                segments_.Clear();
                stage_ = EShapeStage.PutFirstSpot;
                UInput.SetActiveAll(false);
            }
        }

        protected override void Cancel()
        {
            if (stage_ == EShapeStage.PutFirstSpot)
            {
                // ESC with nothing being drawn leaves the tool; otherwise it only drops the
                // current disk.
                EditPolyEx.SwitchToolToDefault();
                return;
            }
            segments_.Clear();
            stage_ = EShapeStage.PutFirstSpot;
            ClearShelf();
        }

        /// <summary>
        /// Angle (radians, about the disk plane's normal, in plane coordinates) of pos seen from
        /// the centre.
        /// </summary>
        protected float CalculateAngle(Vector3 pos)
        {
            if (center_.plane == null)
                return 0.0f;
            Vector2 d = center_.plane.ToPlaneCoord(pos) - center_.plane.ToPlaneCoord(center_.pos);
            if (d.sqrMagnitude < 1e-12f)
                return 0.0f;
            // The result lies from -π to π, measured from the plane-coordinate x axis toward y.
            return Mathf.Atan2(d.y, d.x);
        }

        /// <summary>
        /// The corner points of the disk on the centre's plane, the first one toward pos.
        /// </summary>
        protected void CreateDisk(float radius, int segment, Vector3 pos)
        {
            segments_.Clear();
            if (center_.plane == null)
                return;
            segment = Mathf.Clamp(segment, 3, 128);
            float start = CalculateAngle(pos);
            // With snapping on, the first corner turns by the rotation snap step.
            if (UModelerSettings.SnapEnable)
            {
                // The snap size is in degrees. Example: a 15 degree step is 0.2618 radians, and a
                // start of 0.3 gives 0.3 / 0.2618 ≈ 1.15, which rounds to 1, so the first corner
                // sits at 15 degrees.
                float step = UModelerSettings.rotationSnapSize * Mathf.Deg2Rad;
                if (step > 0)
                {
                    start = Mathf.Round(start / step) * step;
                    snapped_angle_ = true;
                }
            }
            Vector2 c = center_.plane.ToPlaneCoord(center_.pos);
            // Plane coordinates drop the offset from the plane, so each corner is lifted back
            // along the normal by the centre's distance to sit at the centre's height.
            float h = center_.plane.GetDistanceToPoint(center_.pos);
            for (int i = 0; i < segment; i++)
            {
                // Corners are evenly spaced; with 24 segments each one is 15 degrees past the
                // previous.
                float a = start + 2.0f * Mathf.PI * i / segment;
                Vector2 p = c + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius;
                segments_.Add(center_.plane.FromPlaneCoord(p) + center_.plane.Normal * h);
            }
        }

        /// <summary>
        /// The disk being drawn as one face on the shelf.
        /// </summary>
        protected virtual void RefreshEdMesh()
        {
            using (new CanvasReconstructor())
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;
                EditPolyEx.Context.EditableMesh.Clear(1);
                if (segments_.Count >= 3)
                {
                    // The face copies the flags of the polygon under the centre (none if the
                    // centre hit no polygon), along with its material and UV info.
                    SimplePolygon disk = new SimplePolygon(new List<Vector3>(segments_), center_.plane, false, center_.Polygon != null ? center_.Polygon.Flags : EPolygonFlag.None);
                    disk.AssignMatUVInfo(center_.Polygon);
                    EditPolyEx.Context.EditableMesh.AddPolygon(disk);
                }
                // Canvas 1 is cleared before each rebuild, so only one preview disk is ever
                // compiled and shown.
                EditPolyEx.Context.CompileModel(1);
            }
        }

        /// <summary>
        /// Moves the finished shape from the shelf into the model.
        /// </summary>
        protected virtual void Register()
        {
            // Virtual, so derived shape tools can register their own result instead of a flat
            // disk.
            Register2DShape();
        }
    }
}
