/*
 * Places guide lines. A press on an edge creates an AuxiliaryProperties object at the cursor,
 * oriented along that edge. Mouse moves carry it with the cursor while showing its distance from
 * the start point in millimetres. A second press, or a typed value, fixes it and adds its
 * collider. Created guides gather in the static auxiliarys set so Clear can destroy them together,
 * and cur holds the guide being placed. ESC is subscribed in Start and unsubscribed in End and
 * Done; while subscribed, it destroys the guide in progress.
 */
using Alchemy;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Drawing, true, "", desc = "gle.\u0007uxiliary-tool", priority = 9)]
    public class Auxiliary : ShapeTool {
        /// <summary>
        /// Every guide this tool has created. AuxiliaryProperties removes itself from the set when
        /// destroyed.
        /// </summary>
        public static HashSet<AuxiliaryProperties> auxiliarys = new HashSet<AuxiliaryProperties>();
        /// <summary>
        /// The guide currently being placed, or null when there is none.
        /// </summary>
        public static AuxiliaryProperties cur = null;

        /// <summary>
        /// Holds only the start spot while placing, and is null otherwise.
        /// </summary>
        protected List<SSpot> spots_;


        public Auxiliary() {
        }

        public override void Start() {
            base.Start();
            spots_ =  null;

            CursorCtr.Apply(Enums.CursorStyle.Ruler, 0, 20);

            InputEvt.Key_ESC_Down += OnESC;
        }
        public override void End() {

            spots_ = null;
            base.End();

            CursorCtr.Apply(null, 0, 0);

            OnESC();
            InputEvt.Key_ESC_Down -= OnESC;
        }

        public override void SetPropertie(string str_)
        {
            float value = 0f;
            // Applies a typed distance in millimetres, but only while a guide is being placed and
            // the text parses as a float. The guide moves that far from the start spot toward the
            // cursor; for example, "250" places it 0.25 units along that direction.
            if (float.TryParse(str_, out value) && cur != null && spots_ != null && spots_.Count == 1)
            {
                cur.transform.position = spots_[0].pos + (cursor_.pos - spots_[0].pos).normalized * value / 1000;
                cur?.AddCollider();
                cur = null;
                spots_ = null;
            }
        }

        public override void OnLMBDown() {

            // Presses over the GUI are ignored.
            if (ShareFunction.CursorOnGUI)
                return;

            // The first press stores the start spot, but a guide is created only when the cursor
            // lies on an edge. Otherwise spots_ stays set with no guide, and the next press just
            // clears it.
            if (spots_ == null) {


                spots_ = new List<SSpot>() { cursor_ };

                if (cursor_.edge != null) {

                    cur = Create(ref cursor_);

                    auxiliarys.Add(cur);

                    // Scales by 1000 and rounds to whole millimetres. At this moment the start
                    // spot is the cursor, so the text reads 0mm.
                    string distance = ((int)Math.Round(1000 * Vector3.Distance(spots_[0].pos, cursor_.pos))).ToString() + "mm";

                    UInput.SetText(new InputPair("距离", distance));


                }
                return;
            }
            // The second press fixes the guide in place and resets the placing state.
            if (spots_.Count == 1) {

                cur?.AddCollider();
                cur = null;
                cursor_.edge = null;
                spots_ = null;
            }


        }
        private void OnESC() {
            // Acts only when a guide is in progress.
            if (cur != null) {
                spots_ = null;
                cursor_.edge = null;
                UnityEngine.Object.DestroyObject(cur.gameObject);
                cur = null;
            }

        }
        public static void Clear() {

            foreach (var item in auxiliarys) {

                UnityEngine.Object.DestroyObject(item.gameObject);

            }

            auxiliarys.Clear();

        }

        /// <summary>
        /// Parents the new object under the SystemEvt.Auxilirays container. Its direction runs from
        /// the edge's first point to its second, and local up is rotated onto that direction.
        /// </summary>
        AuxiliaryProperties Create(ref SSpot curs) {


            GameObject gameobj = new GameObject();

            gameobj.transform.SetParent(SystemEvt.Auxilirays);

            var aux = gameobj.AddComponent<AuxiliaryProperties>();
            aux.dir = (curs.edge[1] - curs.edge[0]).normalized;


            gameobj.transform.position = curs.pos;

            gameobj.transform.rotation = Quaternion.FromToRotation(Vector3.up, aux.dir);


            return aux;
        }

        protected override void Done() {
            spots_ = null;
            base.End();

            CursorCtr.Apply(null, 0, 0);
            InputEvt.Key_ESC_Down -= OnESC;

            UInput.SetActiveAll(false);

        }

        public override void OnMouseMove() {
            if (spots_ == null) {
                base.OnMouseMove();
            }
            SnapCursor();

            // While a guide is being placed, it follows the snapped cursor and the distance text
            // updates.
            if (cur) {
                cur.transform.position = cursor_.pos;
              

                string distance = ((int)Math.Round(1000 * Vector3.Distance(spots_[0].pos, cursor_.pos))).ToString() + "mm";

                UInput.SetText(new InputPair("距离", distance));


            }


        }

        public override void Display() {
            DrawCursor();
            DrawPolyline();
        }

        void DrawPolyline() {

            // Draws the segment from the start spot to the cursor, in the active object's space.
            if (spots_ == null) return;

            GL.MultMatrix(EditablePoly.ActiveObj.transform.localToWorldMatrix);
            GLUtil.Begin(Enums.GLType.LINES, true);
            GLUtil.Color = Color.cyan;      //设置辅助线的颜色
            GLUtil.DrawLine(spots_[0].pos, cursor_.pos);
            GLUtil.End();
        }

        private void SnapCursor() {

            // Snaps to polygons first. With a start spot set, it then snaps to that spot, or, when
            // the cursor is not on a vertex, to a principal axis through it.
            UpdateCursor(ECursorUpdate.OnPolygon);
            cursor_.principalAxis = false;

            if (spots_ != null) {
                Snapper.SnapSpotToSpecificSpot(ref cursor_, spots_[0]);
                if (!cursor_.IsOnVertex())
                    Snapper.SnapSpotToPrincipalAxis(ref cursor_, spots_[0]);
            }


        }
    }






}
