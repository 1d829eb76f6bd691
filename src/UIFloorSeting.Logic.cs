/*
 * Carries storey height and thickness values used to prefill the floor setting inputs.
 */
using UnityEngine;

public class UIFloorSettingData : UIData
{
    public int m_StoreyHeight;
    public int m_thickness;

    public UIFloorSettingData(int _StoreyHeight,int _thickness)
    {
        m_StoreyHeight = _StoreyHeight;
        m_thickness = _thickness;
    }
}
