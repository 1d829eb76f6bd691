/*
 * Carries the building area, usable area and room counts as strings into UISave, which shows them
 * in its plan tab with unit suffixes.
 */
using UnityEngine;

/// <summary>
/// 保存户型具体数值
/// </summary>
public class UISaveData : UIData {
    public string m_Built_upArea;//建筑面积
    public string m_inArea;//使用面积
    public string m_shiLab;
    public string m_tingLab;
    public string m_weiLab;
    public string m_chuLab;

    public UISaveData(string Built_upArea, string inArea, string shiLab, string tingLab, string weiLab, string chuLab) {
        m_Built_upArea = Built_upArea;
        m_inArea = inArea;
        m_shiLab = shiLab;
        m_tingLab = tingLab;
        m_weiLab = weiLab;
        m_chuLab = chuLab;
    }
}
