/*
 * Lets the user drag one plan vertex in the 2D view while the select tool is active. Mouse down
 * copies the point into op, stores the cursor offset, hides the connected walls and installs
 * DrawGLline and the highlight as UFrame callbacks. Each drag then moves p, snapping through
 * dHUnit.Attach when it finds a target. Mouse up rebuilds every linked wall from the moved point
 * and clears the callbacks. CheckColor restores the idle colors and flags a point that ends only
 * one wall.
 */
using Alchemy;
using AnalyticGeometry2D;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointUnit : MonoBehaviour
{
    /// <summary>
    /// 数据
    /// </summary>
    public DHPoint p;
    /// <summary>
    /// 管理器对象的引用
    /// </summary>
    public DrawHouseUnit dHUnit;

    private Material[] mats;


    /// <summary>
    /// 记录点移动前的数据
    /// </summary>
    private DHPoint op = null;

    /// <summary>
    /// 对象实例中心桌标和鼠标中点的差值
    /// </summary>
    private Vector3 offset = new Vector3();
    #region 点击交互



    private void OnMouseEnter()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        if (EnumList.viewMode != Enums.ViewType.TwoD)
        {
            return;
        }
        // Material slots are tested with Unity's object truth check, which is false for missing or
        // destroyed materials.
        if (mats[0])
        {
            mats[0].color = new Color32(255, 255, 255, 255);
        }
        if (mats[1])
        {
            mats[1].color = new Color32(150, 165, 200, (byte)(255));
        }
        if (mats[2])
        {
            mats[2].color = new Color32(150, 165, 200, (byte)(255));
        }
    }

    private void OnMouseExit()
    {
        CheckColor();
    }

    private void OnMouseDown()
    {
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }
        if (EnumList.viewMode != Enums.ViewType.TwoD || DrawHouseUnit.unique.drawType != 0)
        {
            return;
        }
        // The copy is taken before any movement, so the pre-drag position survives the drag.
        op = new DHPoint(p);
        // The offset keeps the point from jumping to the cursor; each drag subtracts it again.
        offset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;

        // Real walls are hidden while dragging, and DrawGLline shows their outlines instead.
        for (int i = 0; i < p.linkedEdges.Count; i++)
        {
            GameObject wall = ((DHEdge)p.linkedEdges[i]).instanceObj;
            if (wall == null)
            {
                continue;
            }
            wall.SetActive(false);
        }
        //新增拖拽显示边
        UFrame.EdgeQuadsEvt = DrawGLline;
        UFrame.AttachHltEvt = dHUnit.DrawHight;
    }


    private void OnMouseUp()
    {
        if (EnumList.viewMode != Enums.ViewType.TwoD || DrawHouseUnit.unique.drawType != 0)
        {
            return;
        }

        // Without a snapshot, the walls are only shown again.
        if (op == null || p == op)
        {
            for (int i = 0; i < p.linkedEdges.Count; i++)
            {
                GameObject wall = ((DHEdge)p.linkedEdges[i]).instanceObj;
                if (wall == null)
                {
                    continue;
                }
                wall.SetActive(true);
            }
        }
        else
        {
            List<AnalyticGeometry2D.Edge> edgeUnits = new List<AnalyticGeometry2D.Edge>();
            for (int i = 0; i < p.linkedEdges.Count; i++)
            {
                // Copies are made while p is at its dragged position, with new endpoint objects,
                // so they keep the dragged coordinates.
                edgeUnits.Add(new DHEdge((DHEdge)p.linkedEdges[i]));
            }
            //修改点的位置
            p.x = op.x;
            p.y = op.y;
            // A separate list is passed, so any change DelWall makes to p.linkedEdges does not
            // alter which walls are deleted.
            dHUnit.DelWall(new List<AnalyticGeometry2D.Edge>(p.linkedEdges), false);
            dHUnit.AddEdges(edgeUnits);
            dHUnit.CalcHouse();
        }
        //新增拖拽显示边
        UFrame.EdgeQuadsEvt = null;
        UFrame.AttachHltEvt = null;
    }

    /// <summary>
    /// 拖动更新名字和位置
    /// </summary>
    private void OnMouseDrag()
    {
        if (EnumList.viewMode != Enums.ViewType.TwoD || DrawHouseUnit.unique.drawType != 0)
        {
            return;
        }
        // The camera is frozen even when the handler returns below because of the GUI or a still
        // mouse.
        Cam.freezeCam = true;
        if (ShareFunction.CursorOnGUI)
        {
            return;
        }
        if (!InputEvt.MouseMoveing)
        {
            return;
        }
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - offset;

        // The drag flags are raised only for the Attach call and lowered right after it.
        p.isDrag = true;
        for (int i = 0; i < p.linkedEdges.Count; i++)
        {
            ((DHEdge)p.linkedEdges[i]).isDrag = true;
        }
        dHUnit.attachPoint = dHUnit.Attach(new DHPoint(pos.x, pos.z), DrawHouseUnit.axiskValue, DrawHouseUnit.pointValue, null, op);
        p.isDrag = false;

        for (int i = 0; i < p.linkedEdges.Count; i++)
        {
            ((DHEdge)p.linkedEdges[i]).isDrag = false;
        }
        // Uses the snapped position when Attach found one; otherwise uses the raw cursor position
        // minus the offset.
        if (dHUnit.attachPoint != null)
        {
            p.x = dHUnit.attachPoint.p.x;
            p.y = dHUnit.attachPoint.p.y;
            transform.position= new Vector3(p.x, pos.y, p.y);
        }
        else
        {
            p.x = pos.x;
            p.y = pos.z;
            transform.position = new Vector3(p.x, pos.y, p.y);
        }

    }
    #endregion

    #region 方法

    /// <summary>
    /// 绘制拖拽的连线
    /// </summary>
    private void DrawGLline()
    {
       // Every outline uses DHConfig.wallWidth, not each edge's own width.
       List<Vector3[]>quads= AnalyticGeometry2D.Edge.GetQuads(p.linkedEdges, DHConfig.wallWidth, 0);
        DHConfig.matDragLine.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.QUADS);
        for (int i = 0; i < quads.Count; i++)
        {
            for (int j = 0; j < quads[i].Length; j++)
            {
                GL.Vertex(quads[i][j]);
            }
        }
        GL.End();
        GL.PopMatrix();
    }


    /// <summary>
    /// 检查改变颜色
    /// </summary>
    public bool CheckColor()
    {
        // mats is filled lazily, and the three slots are read by index, so the renderer needs at
        // least three materials.
        if (mats == null)
        {
            mats= GetComponent<MeshRenderer>().materials;
        }
        // A point with exactly one linked edge gets the warning colors and returns true; any other
        // count restores the normal colors and returns false.
        if (p.linkedEdges.Count == 1)
        {
            if (mats[0])
            {
                mats[0].color = new Color32(95, 95, 95, 220);
            }
            if (mats[1])
            {
                mats[1].color = DHConfig.pointWarrning;
            }
            if (mats[2])
            {
                mats[2].color = new Color32(95, 95, 95, 220);
            }
            return true;
        }
        else
        {
            if (mats[0])
            {
                mats[0].color = new Color32(255, 255, 255, 0);
            }
            if (mats[1])
            {
                mats[1].color = DHConfig.pointMat.color;
            }
            if (mats[2])
            {
                mats[2].color = DHConfig.pointMat.color;
            }
        }
        return false;
    }
    #endregion
}
