/*
 * Wires a tool button so that each click clears the current selection, dispatches an IsTool
 * message, and then branches on the button's GameObject name. Each recognised name records a
 * WriteInCountly event of its own type, switches main state or shared statics such as
 * Define.defType and EnumList.payProject, opens its panel, and may request a view mode through
 * Mess.OnViewState. A name matching no case gets only the common steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
public class ToolController
{
    public static string currentMenuID;
    private static Action ur;
    public static int ID = 0;
    /// <summary>
    /// A null object is ignored, but a non-null one must carry a Button component. Every call adds
    /// one more listener, so registering the same object twice runs the whole handler twice per
    /// click.
    /// </summary>
    public static void GetBtn(GameObject m_obj)
    {
        if (m_obj != null)
        {
            Button btn = m_obj.GetComponent<Button>();
            // btn.name is read when the click happens, not when the listener is added, so renaming
            // the GameObject later changes which branch runs.
            btn.onClick.AddListener(delegate
            {
                // Clears selection the same way ViewMode.UnSelecte does: the optional mNull
                // callback first, then UnSelecteAll.
                if (InputEvt.mNull != null)
                    InputEvt.mNull();
                SelecteUtil.UnSelecteAll();
                MessageInterface<MessageDef.IsTool>.Dispatch(new MessageDef.IsTool());
                switch (btn.name)
                {
                    case "yigui":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                            arg_type = CommData.CountlyType.Wardrobe,
                        });
                        Message_Deal.IsTagType(true, MainState.YiGui);
                        // defType is assigned before the OnEditeDefine dispatch because the
                        // message carries this shared value rather than a literal.
                        Define.defType = Define.DefaultType.YiGui;
                        MessageInterface<MessageDef.OnEditeDefine>.Dispatch(new MessageDef.OnEditeDefine()
                        {
                            arg_type = Define.defType
                        });
                        // payProject is set before the window opens, so UIYiGUI sees YiGui here
                        // and ChuGui in the chugui branch, which reuses the same panel.
                        EnumList.payProject = EnumList.PayProjec.YiGui;
                        CommInter.OnOpenWindow(PanelName.UIYiGUI, null, true, null,UIManager.UITrasType.DefUI);
                        Mess.OnViewState(Enums.ViewType.Free);
                        break;
                    case "YingZhuang":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                            arg_type = CommData.CountlyType.HardClothing,
                        });
                        Message_Deal.IsTagType(true, MainState.YingZhuang);
                        HouseDeco.Initialize();

                        // Only the TwoD view is moved to ThreeD; Top, Free and ThreeD are left as
                        // they are when the hard-fitting panel opens.
                        if (EnumList.viewMode == Enums.ViewType.TwoD)
                            Mess.OnViewState(Enums.ViewType.ThreeD);
                        CommInter.OnOpenWindow(PanelName.UIHardFitting, null, true, null, UIManager.UITrasType.DefUI);
                        break;
                    case "chugui":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                            arg_type = CommData.CountlyType.Cupboard,
                        });
                        Message_Deal.IsTagType(true, MainState.ChuGui);
                        Define.defType = Define.DefaultType.ChuGui;
                        MessageInterface<MessageDef.OnEditeDefine>.Dispatch(new MessageDef.OnEditeDefine()
                        {
                            arg_type = Define.defType
                        });
                        EnumList.payProject = EnumList.PayProjec.ChuGui;
                        CommInter.OnOpenWindow(PanelName.UIYiGUI, null, true, null, UIManager.UITrasType.DefUI);
                        Mess.OnViewState(Enums.ViewType.Free);
                        break;
                    case "ceilingBtn":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                            arg_type = CommData.CountlyType.SuspendedCeiling,
                        });
                        // The view switches to Free before Ceiling.Initialize runs and the ceiling
                        // panel opens.
                        Mess.OnViewState(Enums.ViewType.Free);
                        Ceiling.Initialize();
                        CommInter.OnOpenWindow(PanelName.UICeiling, null, true, null,UIManager.UITrasType.DefUI);
                        break;
                    case "HydroelectricModule":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                            arg_type = CommData.CountlyType.Hydropower,
                        });
                        Message_Deal.IsTagType(true, MainState.HyModule);
                        CommInter.OnOpenWindow(PanelName.UIHydroelectricModule, null, true, null,UIManager.UITrasType.DefUI);
                        break;
                    case "vr":
                        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                        {
                             arg_type = CommData.CountlyType.VR,
                        });
                        EnumList.payProject = EnumList.PayProjec.MVR;
                        // Removing CloseVrSet from updateEvt before OpenVrSet; removing a delegate
                        // that is not subscribed is a no-op, so this is harmless when nothing was
                        // attached.
                        InputEvt.updateEvt -= VRCameraMgr.CloseVrSet;
                        XuanRanPanel.InitialRender();
                        RenderSet.PreRenderSet();
                        // Needs an active GameObject named rendCtrl with a RenderCtrl component,
                        // after the render panel and settings are prepared.
                        GameObject.Find("rendCtrl").GetComponent<RenderCtrl>().StartRend();
                        VRCameraMgr.OpenVrSet();
                        // This branch sends MVR directly in the message and, unlike the wardrobe
                        // and cupboard branches, leaves Define.defType unchanged.
                        MessageInterface<MessageDef.OnEditeDefine>.Dispatch(new MessageDef.OnEditeDefine()
                        {
                            arg_type = Define.DefaultType.MVR
                        });
                        break;
                }
            }
            );
        }
    }
}
