/*
 * Floor setting popup prefilled from UIFloorSettingData. Editing the storey height updates
 * DHConfig.WallHeight, and clicking the background closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIFloorSetting : UIBase
{
    public GameObject m_bg;

    public InputField m_StoreyHeightInput;
    public InputField m_thicknessInput;

    UIFloorSettingData mMyData;
    public override bool Init(UIData data)
    {
        mMyData = data as UIFloorSettingData;
        return true;
    }
    protected override void Start()
    {
        base.Start();
        m_StoreyHeightInput.text = mMyData.m_StoreyHeight.ToString();
        m_thicknessInput.text = mMyData.m_thickness.ToString();

        m_StoreyHeightInput.onEndEdit.AddListener(OnStoreyHeight);

        m_thicknessInput.onEndEdit.AddListener(OnThickness);

        UIEventTriggerListener.Get(m_bg).onClick = OnClose;
       
    }


    void OnStoreyHeight(string arg0)
    {
        int _height;
        // Input that is not an integer is ignored and leaves the wall height as it was.
        if (!int.TryParse(arg0, out _height))
        {
            return;
        }
        // The value is clamped to 1..9999 and divided by 1000: 2800 gives 2.8, 0 gives 0.001 and
        // 12000 gives 9.999.
        DHConfig.WallHeight = Mathf.Clamp(_height,1,9999) / 1000.0f;

    }

    void OnThickness(string arg0)
    {
        Debug.LogError("地板厚度+" + arg0);
    }

    void OnClose(GameObject go = null)
    {
        CommInter.OnCloseWindow(PanelName.UIFloorSetting);
    }
}
