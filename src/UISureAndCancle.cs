using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm bar that the closet toolbar opens after it has picked what to build (EnumList.OnIsXian)
/// and stopped the closets from being dragged: sure opens the builder window of that kind
/// (countertop, skirting or crown line, sliding door, sink or cooking bench); cancel, and the closing
/// of that window, let the closets be dragged again.
/// </summary>
public class UISureAndCancle : UIBase
{
    public Text m_tipText;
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

    protected override void OnEnable()
    {
        base.OnEnable();
        m_tipText.text = TipOf(EnumList.OnIsXian);
    }

    static string TipOf(EnumList.IsXian xian)
    {
        switch (xian)
        {
            case EnumList.IsXian.TaiMian:
                return "生成台面";
            case EnumList.IsXian.dingxian:
                return "生成顶线";
            case EnumList.IsXian.jiaoxian:
                return "生成脚线";
            case EnumList.IsXian.YiMen:
                return "生成移门";
            case EnumList.IsXian.waterTank:
                return "生成水槽";
            case EnumList.IsXian.cookingBench:
                return "生成灶台";
            default:
                return string.Empty;
        }
    }

    void OnSure()
    {
        CommInter.OnCloseWindow(PanelName.UISureAndCancle, true);
        switch (EnumList.OnIsXian)
        {
            case EnumList.IsXian.TaiMian:
                CommInter.OnOpenWindow(PanelName.UITaiMian, new UITaiMianData(AllowDrag));
                break;
            case EnumList.IsXian.dingxian:
            case EnumList.IsXian.jiaoxian:
                CommInter.OnOpenWindow(PanelName.UIDingXian, new UIXianData(EnumList.OnIsXian, AllowDrag));
                break;
            case EnumList.IsXian.YiMen:
                CommInter.OnOpenWindow(PanelName.UIYiMen, new YiMenData(AllowDrag));
                break;
            case EnumList.IsXian.waterTank:
            case EnumList.IsXian.cookingBench:
                CommInter.OnOpenWindow(PanelName.UIWaterTank, new UIWaterTankData(EnumList.OnIsXian, AllowDrag));
                break;
            default:
                AllowDrag();
                break;
        }
    }

    void OnCancel()
    {
        AllowDrag();
        CommInter.OnCloseWindow(PanelName.UISureAndCancle, true);
    }

    static void AllowDrag()
    {
        Alchemy.ClosetTools.isCouldDrag = true;
    }
}
