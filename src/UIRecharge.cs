/*
 * Confirmation dialog showing the message passed in UIRechargeData. Confirm replaces the message
 * with a fixed notice, and cancel closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIRecharge : UIBase
{
    public Text m_strLab;
    public Button m_sureBtn;
    public Button m_cancleBtn;
    private UIRechargeData mMyData;

    public override bool Init(UIData data)
    {
        mMyData = data as UIRechargeData;
        return true;
    }

    protected override void Start()
    {
        base.Start();
        // Init must have received UIRechargeData, since the text is read here without a null
        // check.
        m_strLab.text = mMyData.m_str;
        m_sureBtn.onClick.AddListener(OnSure);
        m_cancleBtn.onClick.AddListener(OnCancle);
    }

    void OnCancle()
    {
        CommInter.OnCloseWindow(PanelName.UIRecharge, true);
    }

    void OnSure()
    {
        m_strLab.text = "暂不支持，请登录网页进行续费操作";
    }

}

public class UIRechargeData : UIData
{
    public string m_str;
    public UIRechargeData(string _str)
    {
        this.m_str = _str;
    }
}
