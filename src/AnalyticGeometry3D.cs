using UnityEngine;

/// <summary>
/// 三维解析几何工具
/// </summary>
public static class AnalyticGeometry3D
{
    /// <summary>
    /// Mean of the points. A ring that repeats its first point at the end counts that point once,
    /// so a closed and an open outline of the same shape give the same centre. Empty or null input
    /// gives zero.
    /// </summary>
    public static Vector3 CalcCenter(Vector3[] points)
    {
        if (points == null || points.Length == 0)
        {
            return Vector3.zero;
        }
        int count = points.Length;
        if (count > 1 && points[0] == points[count - 1])
        {
            count--;
        }
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < count; i++)
        {
            sum += points[i];
        }
        return sum / count;
    }
}
