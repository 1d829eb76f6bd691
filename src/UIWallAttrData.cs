/*
 * Carries the initial wall drawing settings (midline mode, thickness type, auto-attach and
 * orthogonal), which UIWallAttr.Init copies into its fields and controls.
 */
using UnityEngine;
/// <summary>
/// 墙中线绘制数据
/// </summary>
public class UIWallAttrData : UIData
{
    public bool m_IsWallMidline;
    public WallThicknessType m_wallThickneddType;
    public bool m_adsorbent;
    public bool m_orthogonal;
    public UIWallAttrData(bool _IsWallMidline, WallThicknessType _wallThickneddType, bool _adsorbent,bool _orthogonal)
    {
        m_IsWallMidline = _IsWallMidline;
        m_wallThickneddType = _wallThickneddType;
        m_adsorbent = _adsorbent;
        m_orthogonal = _orthogonal;
    }
}
