/*
 * Two-point measuring tool. A left click fixes a start spot. Later mouse moves snap the cursor to
 * the mesh, to the start spot or to a principal axis from it, and a floating UI label at the
 * segment midpoint shows the distance times 1000 in whole mm. Display draws the segment in the
 * active object's local space. End and Done destroy the label and clear the start spot, and the
 * label is rebuilt on its next use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    [ToolAttribute(EToolGroup.Drawing,
                    true,
                    "",
                    desc = "gle.\ruler-tool",
                    priority = 8)]
    public class RulerTool : ShapeTool
    {
        protected List<SSpot> spots_;
        private DrawInput input;
        public DrawInput Input
        {
            get
            {
                // Lazily instantiates the label prefab under the canvas at three-quarter scale;
                // setting null makes the next read build a fresh one.
                if (input == null)
                {
                    var obj = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("WallLine2D/Visual_rect"));
                    obj.transform.SetParent(CommonUtils.SetCanvas());
                    obj.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                    input = obj.GetComponent<DrawInput>();
                }
                return input;

            }
            set
            {
                this.input = value;
            }
        }
        public RulerTool()
        {
        }

        public override void Start()
        {
            base.Start();
            spots_ = null;
            CursorCtr.Apply(Enums.CursorStyle.Ruler, 0f, 20f);
        }

        public override void End()
        {
            // Unity's object truth test also treats an already destroyed label as absent.
            if (input && input.gameObject)
            {
                GameObject.Destroy(input.gameObject);
            }
            Input = null;
            spots_ = null;

            base.End();
            CursorCtr.Apply(null, 0, 0);
        }

        public override void OnLMBDown()
        {
            if (ShareFunction.CursorOnGUI) return;
            SnapCursor();

            // Each click replaces the start spot with the snapped cursor, so a new measurement
            // begins there.
            if (spots_ == null)
                spots_ = new List<SSpot>() { cursor_ };
            spots_[0] = cursor_;

        }

        protected override void Done()
        {
            if (input && input.gameObject)
            {
                GameObject.Destroy(input.gameObject);
            }
            Input = null;
            spots_ = null;
        }

        public override void OnMouseMove()
        {
            // Base move handling runs only before the first click; after that, SnapCursor alone
            // updates the cursor.
            if (spots_ == null)
            {
                base.OnMouseMove();
            }
            SnapCursor();
        }

        public override void Display()
        {
            DrawCursor();
            DrawPolyline();
        }

        private void DrawPolyline()
        {
            GLUtil.Begin(Enums.GLType.LINES, true);
            // Spot positions are in the active object's local space, so this matrix maps them to
            // world space.
            GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);

            if (spots_ != null)
            {
                GLUtil.Color = Color.black;
                GLUtil.DrawLine(spots_[0].pos, cursor_.pos);
            }

            GLUtil.End();
        }

        //snap


        private void SnapCursor()
        {
            UpdateCursor(ECursorUpdate.OnPolygon);
            cursor_.principalAxis = false;

            if (spots_ != null)
            {
                // Snapping to the start spot comes first, and principal-axis snapping applies only
                // when the cursor did not land on a vertex.
                Snapper.SnapSpotToSpecificSpot(ref cursor_, spots_[0]);
                if (!cursor_.IsOnVertex())
                    Snapper.SnapSpotToPrincipalAxis(ref cursor_, spots_[0]);

                // The label follows the segment midpoint, taken to world space, then to screen
                // space, then to UI coordinates.
                Input.transform.localPosition = ShareFunction.TurnToUGUI(Camera.main.WorldToScreenPoint(EditablePoly.ActiveObj.transform.TransformPoint((cursor_.pos + spots_[0].pos) / 2)));
                var mm = 1000;
                // A distance of 0.1234 gives "123mm"; the same text goes to the label and to
                // UInput.
                string distText = (int)Math.Round((double)(mm * Vector3.Distance(cursor_.pos, spots_[0].pos))) + "mm";
                Input.text = distText;
                UInput.SetText(new InputPair("距离", distText));
            }
        }
    }
}
