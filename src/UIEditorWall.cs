/*
 * Small wall-edit popup. Start finds three buttons under the tipGizoms child, gives each a tooltip
 * and places the group at the position from UIEditorWallData. Each button calls its matching
 * callback and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIEditorWall : UIBase
{
    Transform m_trans;

    Button m_quxiaoBtn;
    Button m_chaifenBtn;
    Button m_shanchuBtn;

    UIEditorWallData mMyData;
    public override bool Init(UIData data)
    {
        mMyData = data as UIEditorWallData;
        return true;
    }
    /// <summary>
    /// mMyData must already be set by Init, because its position is read at the end of this method.
    /// </summary>
    protected override void Start()
    {
        m_trans = transform.Find("tipGizoms");

        m_quxiaoBtn = m_trans.Find("quxian").GetComponent<Button>();
        m_chaifenBtn = m_trans.Find("chaifen").GetComponent<Button>();
        m_shanchuBtn = m_trans.Find("shanchu").GetComponent<Button>();

        m_quxiaoBtn.onClick.AddListener(OnQuxiao);
        m_chaifenBtn.onClick.AddListener(OnChaiFen);
        m_shanchuBtn.onClick.AddListener(OnShanchu);
        Message_Deal.UISmallTips("曲线", m_quxiaoBtn.transform);
        Message_Deal.UISmallTips("拆分", m_chaifenBtn.transform);
        Message_Deal.UISmallTips("删除", m_shanchuBtn.transform);

        m_trans.localPosition = mMyData.m_poV3;
    }

    void OnQuxiao()
    {
        // The callbacks are optional: a null one is skipped and the panel still closes.
        mMyData.OnCancelFuc?.Invoke();
        OnClose();
    }
    void OnChaiFen()
    {
        mMyData.OnSplitFunc?.Invoke();
        OnClose();
    }
    void OnShanchu()
    {
        mMyData.OnDelFunc?.Invoke();
        OnClose();
    }

    void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIEditorWall);
    }
}
