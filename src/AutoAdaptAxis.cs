/*
 * Axes, alone or combined, that adapt automatically; None, last, is 7.
 */
using UnityEngine;

/// <summary>
/// 选择开启自动适应轴类型
/// </summary>
public enum AutoAdaptAxis
{
    x_Axis,
    y_Axis,
    z_Axis,
    xy_Axis,
    xz_Axis,
    yz_Axis,
    xyz_Axis,
    None
}
