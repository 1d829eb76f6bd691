/*
 * Shows loading progress. Init subscribes to Alchemy.UFrame.IsWaitForProgressEvt and OnDestroy
 * unsubscribes; each event updates a fill ring, a percentage and a done/total count.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 描述：资源加载完成的面板
/// </summary>
public class UIWaitFor : UIBase
{
    public Image m_quan;
    public Text m_text;
    public Text m_modelText;
    float m_value;

    public UIWaitFor()
    {
    }

    public override bool Init(UIData data)
    {
        Alchemy.UFrame.IsWaitForProgressEvt += IsWaitForProgressEvt;
        return true;
    }

    private void IsWaitForProgressEvt(float m_currNum,float m_Count)
    {
        // For 3 of 8 the fill is 0.375, the text reads 38% after rounding up, and the count reads
        // 3/8.
        if (m_Count <= 0)
        {
            return;
        }

        m_value = m_currNum / m_Count;
        m_quan.fillAmount = m_value;
        m_text.text = System.Math.Ceiling(m_value * 100) + "%";
        m_modelText.text = (int)m_currNum + "/" + (int)m_Count;
    }

    protected override void OnDestroy()
    {
        Alchemy.UFrame.IsWaitForProgressEvt -= IsWaitForProgressEvt;
    }
}
