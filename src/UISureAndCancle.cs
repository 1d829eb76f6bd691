using Alchemy;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The confirm bar that the cabinet toolbar's placement buttons open (countertop, top line,
/// skirting, sliding door, sink, stove; EnumList.OnIsXian says which). While it is open, clicks
/// pick several cabinets (the selection model of Message_Deal) and no cabinet is dragged. Sure
/// opens the placement's panel over the picked cabinets; when that panel closes, or on Cancel,
/// single selection and dragging come back.
/// </summary>
public class UISureAndCancle : UIBase
{
    public Button sureBtn;
    public Button cancelBtn;

    public override bool Init(UIData data)
    {
        return true;
    }

    protected override void Start()
    {
        base.Start();
        UFrame.SelectModelEvt?.Invoke(true);
        sureBtn.onClick.AddListener(OnSure);
        cancelBtn.onClick.AddListener(OnCancel);
    }

    void OnSure()
    {
        switch (EnumList.OnIsXian)
        {
            case EnumList.IsXian.TaiMian:
                CommInter.OnOpenWindow(PanelName.UITaiMian, new UITaiMianData(OnEnd));
                break;
            case EnumList.IsXian.dingxian:
            case EnumList.IsXian.jiaoxian:
                CommInter.OnOpenWindow(PanelName.UIDingXian, new UIXianData(EnumList.OnIsXian, OnEnd));
                break;
            case EnumList.IsXian.YiMen:
                CommInter.OnOpenWindow(PanelName.UIYiMen, new YiMenData(OnEnd));
                break;
            case EnumList.IsXian.waterTank:
            case EnumList.IsXian.cookingBench:
                CommInter.OnOpenWindow(PanelName.UIWaterTank, new UIWaterTankData(EnumList.OnIsXian, OnEnd));
                break;
            default:
                OnEnd();
                break;
        }
        CommInter.OnCloseWindow(PanelName.UISureAndCancle, true);
    }

    void OnCancel()
    {
        OnEnd();
        CommInter.OnCloseWindow(PanelName.UISureAndCancle, true);
    }

    static void OnEnd()
    {
        EnumList.OnIsXian = EnumList.IsXian.none;
        ClosetTools.isCouldDrag = true;
        UFrame.SelectModelEvt?.Invoke(false);
    }
}
