using System;
using UnityEngine;

/// <summary>
/// Holds a drawing tool's button labels and follow-camera height; the fields are filled from
/// TouchWindowAttribute.
/// </summary>
public class TouchBaseView : ScriptableObject
{
    public Type type;
    /// <summary>
    /// 按钮名称
    /// </summary>
    public string startButName;
    public string endButName;
    /// <summary>
    /// 相机高度
    /// </summary>
    public float cameraHeight;
}
