/*
 * Shows a texture and lets the user choose between two ways of passing it to LinMoTuMgr.Init: the
 * automatic button passes false, the manual drawing button passes true, and both then close the
 * panel. Init must run before Start, because Start reads the stored texture to size the preview.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class UILMTBtnPanel:UIBase
{
    public Button AutomaticBtn;
    public Button ManualDrawingBtn;
    public Button m_closeBtn;
    public RawImage m_img;


    private UILMTBtnPanelData mMyData;

    private Texture m_texture;
    private float m_width;
    private float m_hegiht;

    public override bool Init(UIData data)
    {
        mMyData = data as UILMTBtnPanelData;

        m_texture = mMyData.m_texture;
 
        return true;
    }
    protected override void Start()
    {
        base.Start();

        AutomaticBtn.onClick.AddListener(OnAutomatioc);
        ManualDrawingBtn.onClick.AddListener(OnManualDrawing);
        m_closeBtn.onClick.AddListener(OnClose);
        m_width = m_texture.width;
        // Fits the preview to a fixed height of 350 and keeps the aspect ratio. For example, a
        // 700×1400 texture gives 350 / 1400 × 700 = 175 wide.
        m_width = (350f / m_texture.height) * m_texture.width;
        m_img.GetComponent<RectTransform>().sizeDelta = new Vector2(m_width, 350);
        m_img.texture = m_texture;
    }


    private void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UILMTBtnPanel, true);
    }
    private void OnAutomatioc()
    {
        // The `as` cast yields null when the stored texture is not a Texture2D.
        LinMoTuMgr.Init(m_texture as Texture2D, false);
        CommInter.OnCloseWindow(PanelName.UILMTBtnPanel, true);

    }
    private void OnManualDrawing()
    {
        
        LinMoTuMgr.Init(m_texture as Texture2D, true);
        CommInter.OnCloseWindow(PanelName.UILMTBtnPanel, true);
    }
}


public class UILMTBtnPanelData : UIData
{
    public Texture m_texture;

    public UILMTBtnPanelData(Texture _texture)
    {
        m_texture = _texture;
    }
}
