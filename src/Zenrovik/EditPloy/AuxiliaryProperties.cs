/*
 * A guide-line component: a segment along local up, drawn with GL after each render in black, or
 * in cyan while selected. Once placed, a thin box collider lets clicks reach it. Selection toggles
 * through SelecteUtil. Destroying the object removes it from Auxiliary's set and unhooks its
 * render handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    public class AuxiliaryProperties : PolygonInfo
    {
        /// <summary>
        /// 辅助线的颜色
        /// </summary>
        private Color c = Color.black;

        private void Start()
        {
            // Runs from local Y −1000 to +1000, so the line stretches along local up, which Create
            // aligned with the edge.
            polygon = new List<Vector3>
            {
                new Vector3(0,-1000,0),
                new Vector3(0,1000,0)
            };
            // Hooked here and unhooked in OnDestroy.
            Alchemy.UFrame.OnPostREvt += RendLine;
            tag = "AuxLine";
            gameObject.layer = LyMgr.L_Auxiliary;
        }

        /// <summary>
        /// 添加约束组件
        /// </summary>
        public void AddCollider()
        {

            var ccc = gameObject.AddComponent<BoxCollider>();
            // The 2000-unit height matches the length of the line.
            ccc.size = new Vector3(0.05f, 2000, 0.05f);

        }

        /// <summary>
        /// 绘制辅助线
        /// </summary>
        void RendLine()
        {
          

            // Skips drawing while the guide's parent container is inactive.
            if (transform.parent.gameObject.activeSelf == false) return;

            GLUtil.Begin(Enums.GLType.LINES, true);

            GL.MultMatrix(transform.localToWorldMatrix);



            GLUtil.Color = c;
            for (int i = 0; i < polygon.Count; i++)
            {
                GL.Vertex(polygon[i]);
            }
            GLUtil.End();


        }

        private void OnMouseUp()
        {
            // Clicks are ignored over the GUI or while mesh elements are selected.
            if (ShareFunction.CursorOnGUI || EditPolyEx.SelectedElements.Count != 0)
                return;
            Selecte();
        }
        public override void Selecte()
        {
            // Clicking a guide that is already selected deselects it. Otherwise all other
            // selections are cleared before this one is selected.
            if (SelecteUtil.selectedObjs.Contains(this))
            {
                UnSelecte();

                return;
            }
            SelecteUtil.UnSelecteAll();
           
                base.Selecte();

            c = Color.cyan;
        }

        public override void UnSelecte()
        {
               base.UnSelecte();
            c = Color.black;
        }

        public override void Delete()
        {
            Destroy(gameObject);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Auxiliary.auxiliarys.Remove(this);
            Alchemy.UFrame.OnPostREvt -= RendLine;
        }
    }
}
