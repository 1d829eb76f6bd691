/*
 * A full-screen transparent panel that holds no state; Init ignores its data and returns true.
 */
using UnityEngine;
/// <summary>
/// 描述：透明全屏面板
/// </summary>
public class UITransparentLayer : UIBase
{
    public UITransparentLayer()
    {
    }

    public override bool Init(UIData data)
    {
        return true;
    }
}
