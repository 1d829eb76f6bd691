/*
 * Panel for configuring sliding doors: dropdowns write their indexes straight into the EnumList
 * statics, and the material and rail buttons open UICommMaterial with a GoodsByCate URL and the
 * RawImage to update. Init must store a YiMenData first, because closing calls its OnCancel.
 * Confirming hands YiMenMgr.currentSelect and the chosen count to YiMenMgr.DownYiMen; cancelling
 * resets both dropdown values to their defaults before closing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIYiMen : UIBase
{
    public Button closeBtn;

    public Dropdown shangShuDrop;

    public Dropdown jiaocuoDrop;

    public Button sureBtn;

    public Button cancelBtn;

    public Button materialBtn;

    public Button topRailBtn;
    public Button bottomRailBtn;

    public RawImage m_materialImg;

    public RawImage topRailImg;
    public RawImage bottomRailImg;
    /// <summary>
    /// 自定义数据
    /// </summary>
    private YiMenData mMyData;

    public override bool Init(UIData data)
    {
        // A data object of another type makes mMyData null, and OnClose would then throw.
        mMyData = data as YiMenData;
        return true;
    }

    #region 生命周期
    protected override void Start()
    {
        base.Start();
        shangShuDrop.onValueChanged.AddListener(OnShanShu);
        jiaocuoDrop.onValueChanged.AddListener(OnJiaoCuo);
        sureBtn.onClick.AddListener(OnSure);

        cancelBtn.onClick.AddListener(OnCancel);
        closeBtn.onClick.AddListener(OnCancel);
        materialBtn.onClick.AddListener(OnMaterial);

        topRailBtn.onClick.AddListener(OnTopRail);
        bottomRailBtn.onClick.AddListener(OnBottomRail);
    }

    /// <summary>
    /// UI下轨事件
    /// </summary>
    void OnBottomRail()
    {
        string url = string.Format(script.common.IUrl.GoodsByCate, CommData.BottomRailID, string.Empty);
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, bottomRailImg, AttrType.none), true, null, UIManager.UITrasType.DefUI);
    }
    /// <summary>
    /// 上导轨事件
    /// </summary>
    void OnTopRail()
    {
        string url = string.Format(script.common.IUrl.GoodsByCate, CommData.TopRailID, string.Empty);
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, topRailImg, AttrType.none), true, null, UIManager.UITrasType.DefUI);
    }
    /// <summary>
    /// 移门材质
    /// </summary>
    void OnMaterial()
    {
        string url = string.Format(script.common.IUrl.GoodsByCate, CommData.SlidingDoorMat, string.Empty);
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, m_materialImg, AttrType.none), true, null, UIManager.UITrasType.DefUI);
    }
    /// <summary>
    /// 衣门数量
    /// </summary>
    /// <param name="_index"></param>
    void OnShanShu(int _index)
    {
        // The dropdown index is cast directly, so option order must match the EnumList.Shannumber
        // order.
        EnumList.m_Shannumber = (EnumList.Shannumber)_index;
    }
    /// <summary>
    /// 交错处理
    /// </summary>
    /// <param name="_index"></param>
    void OnJiaoCuo(int _index)
    {
        EnumList.m_JiaocuoType = (EnumList.JiaocuoType)_index;
    }
    //取消
    void OnCancel()
    {
        // Restores the defaults, so a cancelled edit does not carry over into later use.
        EnumList.m_Shannumber = EnumList.Shannumber.two;
        EnumList.m_JiaocuoType = EnumList.JiaocuoType.InCross;
        OnClose();
    }
    //确定
    void OnSure()
    {
        // With no DownYiMen handler registered, confirming does nothing and the panel stays open.
        if (YiMenMgr.DownYiMen != null)
        { 
            YiMenMgr.DownYiMen(YiMenMgr.currentSelect, EnumList.m_Shannumber); OnClose();
        }
    }
    void OnClose()
    {
        // The callback runs before the window closes and may be null.
        if(mMyData.OnCancel!=null)
            mMyData.OnCancel();
        CommInter.OnCloseWindow(PanelName.UIYiMen, true);
    }

    #endregion

}

/// <summary>
/// Carries the cancel callback into UIYiMen; it can only be set through the constructor and is
/// called whenever the panel closes through OnClose.
/// </summary>
public class YiMenData : UIData
{
    public delegate void OnCancelBtn();

    public YiMenData(OnCancelBtn _onCancel)
    {
        OnCancel = _onCancel;
    }

    public OnCancelBtn OnCancel { get; private set; }
}
