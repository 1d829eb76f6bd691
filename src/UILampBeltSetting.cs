/*
 * Settings dialog with two buttons wired in Start: confirm only writes an error-level log line,
 * and cancel closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILampBeltSetting : UIBase
{
    public Button m_sureBtn;
    public Button m_cancelBtn;
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();
        m_sureBtn.onClick.AddListener(OnSure);
        m_cancelBtn.onClick.AddListener(OnCancel);

    }
    void OnSure()
    {
        Debug.LogError("确定");
    }
    void OnCancel()
    {
        CommInter.OnCloseWindow(PanelName.UILampBeltSetting, true);
    }
}
