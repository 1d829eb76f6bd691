/*
 * Carries the settings for the UITools toolbar: one click action per tool type, plus the local
 * position that UITools.Start gives the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 描述：模型工具数据
/// </summary>
public class UIToolsData : UIData
{
    public Dictionary<ToolTypes, Action> m_toolsData;
    public Vector3 m_v3;

    public UIToolsData(Dictionary<ToolTypes, Action> _toolsData, Vector3 _v3)
    {
        m_toolsData = _toolsData;
        m_v3 = _v3;
    }
}
