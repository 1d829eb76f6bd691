using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 选中墙体的轮廓显示：启用时沿墙面外轮廓画线，禁用时不画
/// </summary>
public class CelectWall : MonoBehaviour
{
    /// <summary>
    /// Outer face of the wall in the object's local space: p1 bottom, p1 top, p2 top, p2 bottom.
    /// </summary>
    public List<Vector3> wallpolygon = new List<Vector3>();

    public Color color = Color.yellow;

    /// <summary>
    /// Only runs while the component is enabled, which is how the outline is shown and hidden.
    /// </summary>
    private void OnRenderObject()
    {
        if (!enabled || wallpolygon == null || wallpolygon.Count < 2)
        {
            return;
        }
        GLUtil.Begin(Enums.GLType.LINES, true);
        GL.MultMatrix(transform.localToWorldMatrix);
        GLUtil.Color = color;
        for (int i = 0; i < wallpolygon.Count; i++)
        {
            GLUtil.DrawLine(wallpolygon[i], wallpolygon[(i + 1) % wallpolygon.Count]);
        }
        GLUtil.End();
    }
}
