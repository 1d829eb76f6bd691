/*
 * Wall drawing options panel. Init copies the UIWallAttrData into fields and sets the toggles and
 * the thickness dropdown from them, with the midline and centre toggles set as opposites. Start
 * then subscribes the handlers. Only the auto-attach toggle changes shared state, by writing
 * RegionAlgorism.Region.axisAttach.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 墙
/// </summary>
public class UIWallAttr : UIBase
{
    public Toggle m_WallMidlineTogg;//墙中小绘制
    public Toggle m_WallInterTogg;//墙中心绘制
    public Toggle m_adsorbentTogg;//自动吸附
    public Toggle m_orthogonalTogg;//正交
    public Dropdown m_WallThickness;//墙厚度下拉菜单
    UIWallAttrData mMyData;

    private bool m_IsWallMidline;
    private bool m_adsorbent;
    private bool m_orthogonal;
    public WallThicknessType m_wallThickneddType;

    public UIWallAttr()
    {
    }

    public override bool Init(UIData data)
    {
        mMyData = data as UIWallAttrData;
        m_IsWallMidline = mMyData.m_IsWallMidline;
        m_adsorbent = mMyData.m_adsorbent;
        m_orthogonal = mMyData.m_orthogonal;
        m_wallThickneddType = mMyData.m_wallThickneddType;

        // Handlers are added only in Start, so these assignments call them only if Start has
        // already run.
        m_WallMidlineTogg.isOn = m_IsWallMidline;
        m_WallInterTogg.isOn = !m_IsWallMidline;
        m_adsorbentTogg.isOn = m_adsorbent;
        m_orthogonalTogg.isOn = m_orthogonal;
        // The dropdown index is the enum's integer value, so the option order must follow the
        // order of WallThicknessType.
        m_WallThickness.value = (int)m_wallThickneddType;

        return true;
    }

    protected override void Start()
    {
        base.Start();
        m_WallMidlineTogg.onValueChanged.AddListener(OnWallMidline);
        m_WallInterTogg.onValueChanged.AddListener(OnWallInter);
        m_adsorbentTogg.onValueChanged.AddListener(OnAdsorbent);
        m_orthogonalTogg.onValueChanged.AddListener(OnOrthogonal);
        m_WallThickness.onValueChanged.AddListener(OnWallThickness);
    }

    private void OnWallThickness(int arg0)
    {
        //增加墙的函数
        Debug.LogError("墙的厚度-" + arg0);
    }

    private void OnWallMidline(bool arg0)
    {
        //增加墙的函数
        if (arg0)
            Debug.LogError("墙中线绘制");
    }

    private void OnWallInter(bool arg0)
    {
    }

    /// <summary>
    /// Turning the toggle on or off sets RegionAlgorism.Region.axisAttach to match, every time it
    /// changes.
    /// </summary>
    private void OnAdsorbent(bool arg0)
    {
        //增加墙的函数 
        RegionAlgorism.Region.axisAttach = arg0;
    }

    private void OnOrthogonal(bool arg0)
    {
        //增加墙的函数
        if (arg0)
            Debug.LogError("正交");
    }
}
