/*
 * Carries a hole's width, height and arc, plus its DWinfo, into UIHoleAtt.Init; the constructor's
 * third argument becomes arc.
 */
using UnityEngine;

public class UIHoleData : UIData
{
    public float width;
    public float hight;
    public float arc;
    public DWinfo dWinfo;
    public UIHoleData(float m_width, float m_hegiht, float m_depht, DWinfo dWinfo)
    {
        width = m_width;
        hight = m_hegiht;
        arc = m_depht;
        this.dWinfo = dWinfo;
    }
}
