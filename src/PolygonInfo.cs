/*
 * Selectable ceiling or floor-tile face that, while visible, draws its polygon outline as GL lines
 * in the object's local space whenever it renders.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 户型中吊顶或地砖绘制面
/// </summary>
public class PolygonInfo : SelecteUtil
{
    public List<Vector3> polygon;

    public Vector3 polyNormal = Vector3.zero;

    public Vector3 dir = Vector3.zero;

    public Color color = Color.green;

    public bool visible;

    private void OnRenderObject()
    {
        if (this.visible)
        {
            GLUtil.Begin(Enums.GLType.LINES, true);
            GL.MultMatrix(this.transform.localToWorldMatrix);
            GLUtil.Color = this.color;
            // Each vertex pairs with the next, and the modulo joins the last back to the first to
            // close the outline.
            for (int i = 0; i < polygon.Count; i++)
            {
                GL.Vertex(polygon[i]);
                GL.Vertex(polygon[(i + 1) % polygon.Count]);
            }
            GLUtil.End();
        }
    }
}
