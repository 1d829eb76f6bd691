/*
 * Drives the view-mode button bar and performs the switch between plane 2D, top, 3D and free-roam
 * views. Start collects the child buttons, subscribes OnViewState_Mess to OnViewState messages and
 * adds click listeners, with the 2D button getting a sub-panel that chooses plane or top. Clicks
 * request a mode through Mess.OnViewState, while the actual transitions run in the message
 * handler, each guarded against camera animation and against re-entering the current mode. Each
 * transition sets EnumList.viewMode and toggles the camera, culling mask, 2D draft versus 3D
 * house, roof, room UI and the grid and size-line draw callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class ViewMode : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances; Start needs a child Button named 2D here, or
    /// reading pmTog.name at its end fails.
    /// </summary>
    static Button pmTog;
    string m_LastTogg;
    public static Action DelDowning;
    /// <summary>
    /// Label under the 2D button; the plane and top transitions write their localisation key into
    /// it.
    /// </summary>
    static Text m_2dText;
    /// <summary>
    /// Copy of the child buttons handed to CommonUtils.m_textColor, which highlights the one whose
    /// name is passed in.
    /// </summary>
    Button[] m_btn;
    public static UIBtnHover uIBtnHover;
    void Start()
    {
        m_2dText = transform.Find("2D/Text").GetComponent<Text>();

        Button[] btns = this.GetComponentsInChildren<Button>();
        // Subscribed here and removed in OnDestroy, so a destroyed bar stops receiving view
        // changes.
        MessageInterface<MessageDef.OnViewState>.msgHandler += OnViewState_Mess;

        int length = btns.Length;
        m_btn = new Button[length];
        for (int i = 0; i < length; i++)
        {
            // A local declared inside the loop is captured per iteration; capturing i instead
            // would make every listener see the final index.
            Button m_button = btns[i];
            m_btn[i] = m_button;
            if (m_btn[i].name == "2D")
            {
                pmTog = m_button;
                MUI2d(pmTog);
            }
            m_button.onClick.AddListener(() =>
            {

                // The view only changes, and m_LastTogg only updates, when SetHouseTips(true)
                // returns true.
                if (CommonUtils.SetHouseTips(true))
                {
                    SetViewMode(m_button);
                    m_LastTogg = m_button.name;
                }
            });
        }
        m_LastTogg = pmTog.name;

    }
    /// <summary>
    /// Hooks the Pnl/pingmian and Pnl/dingmian children of the 2D button. Each one sets the
    /// button's Text key to plane or top, and SetViewMode later reads that key. For example, after
    /// choosing top, a plain click on 2D sees key top and requests Top again.
    /// </summary>
    void MUI2d(Button button)
    {
        Button pm = button.transform.Find("Pnl/pingmian").GetComponent<Button>();
        Button dm = button.transform.Find("Pnl/dingmian").GetComponent<Button>();
        pm.onClick.AddListener(() =>
        {
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
            {
                arg_type = CommData.CountlyType.PlaneMode,
            });
            Transform text = button.transform.Find("Text");
            text.GetComponent<LocalizationLab>().OnLangText("plane");
            Mess.OnViewState(Enums.ViewType.TwoD);
            UI_PingMian();
        });
        dm.onClick.AddListener(() =>
        {
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
            {
                arg_type = CommData.CountlyType.TopMode,
            });
            Transform text = button.transform.Find("Text");
            text.GetComponent<LocalizationLab>().OnLangText("top");
            Mess.OnViewState(Enums.ViewType.Top);
            UI_TopMian();
        });
    }
    /// <summary>
    /// Identical to UI_TopMian: both highlight the 2D button and do nothing while the camera is
    /// animating.
    /// </summary>
    void UI_PingMian()
    {
        if (Cam.InAnimation == true)
            return;
        CommonUtils.m_textColor("2D", m_btn, CommonUtils.SetColorType.SetBlue_Black);
    }
    void UI_TopMian()
    {
        if (Cam.InAnimation == true)
            return;
        CommonUtils.m_textColor("2D", m_btn, CommonUtils.SetColorType.SetBlue_Black);
    }
    void OnDestroy()
    {
        MessageInterface<MessageDef.OnViewState>.msgHandler -= OnViewState_Mess;
    }
    #region 平面模式
    /// <summary>
    /// Returns early during camera animation or if already in TwoD, so repeated requests do not
    /// redo the transition. The mode is written first, and the later steps show the 2D draft and
    /// hide the 3D house.
    /// </summary>
    void _TurnTo2D_PingMian()
    {
        if (Cam.InAnimation == true || EnumList.viewMode == Enums.ViewType.TwoD)
            return;
        EnumList.viewMode = Enums.ViewType.TwoD;
        UnSelecte();
        SetUIstate("2D");
        SystemEvt.Auxilirays.gameObject.SetActive(false);
        Cam.Top(DrawHouseUnit.unique.Center(10));

        Cam.CullingMask = LyMgr.Mask_2D;
        // The draw callbacks are assigned only when empty, so an existing handler is kept; the 3D
        // and free modes set them back to null.
        if (Alchemy.UFrame.DrawGridEvt == null)
            Alchemy.UFrame.DrawGridEvt = DrawHouseUnit.unique.DrawGrid;
        if (Alchemy.UFrame.DrawSizeLineEvt == null)
            Alchemy.UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;

        if (m_2dText)
            m_2dText.GetComponent<LocalizationLab>().OnLangText("plane");

        // Optional hook that other code can attach; it runs on entering both plane and top views.
        if (DelDowning != null) DelDowning();
        HouseMng.RoofVisible(true);
        HouseMng.SetRoomUIActive(true);
        HouseMng.Draft2D.gameObject.SetActive(true);
        HouseMng.House3D.gameObject.SetActive(false);
        DWMng.UI_Visible(true);
        JieGouRayline.ViewModeChange("2D");
        MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.NONE, false);
    }
    #endregion
    #region 顶面模式
    /// <summary>
    /// Shares the camera and grid setup with plane mode but uses Mask_Top. It keeps the 3D house
    /// visible with the roof hidden, hides the 2D draft and door/window UI, and skips the
    /// JieGouRayline and MBaseEvent calls made in plane mode.
    /// </summary>
    void _TurnTo2D_DingMian()
    {
        if (Cam.InAnimation == true || EnumList.viewMode == Enums.ViewType.Top)
            return;
        EnumList.viewMode = Enums.ViewType.Top;
        UnSelecte();
        SetUIstate("2D");
        SystemEvt.Auxilirays.gameObject.SetActive(false);
        Cam.Top(DrawHouseUnit.unique.Center(10));

        Cam.CullingMask = LyMgr.Mask_Top;
        if (Alchemy.UFrame.DrawGridEvt == null)
            Alchemy.UFrame.DrawGridEvt = DrawHouseUnit.unique.DrawGrid;
        if (Alchemy.UFrame.DrawSizeLineEvt == null)
            Alchemy.UFrame.DrawSizeLineEvt = DrawHouseUnit.unique.DrawSizeLine;

        if (m_2dText)
            m_2dText.GetComponent<LocalizationLab>().OnLangText("top");

        if (DelDowning != null) DelDowning();
        DrawHouseUnit.SetActive(false);
        HouseMng.RoofVisible(false);
        HouseMng.SetRoomUIActive(true);
        HouseMng.House3D.gameObject.SetActive(true);
        HouseMng.Draft2D.gameObject.SetActive(false);
        DWMng.UI_Visible(false);

    }
    #endregion
    #region 3D 模式
    /// <summary>
    /// Unlike the other modes, this does not move the camera through Cam but calls Camera3D.Init
    /// after showing the 3D house. It also clears both draw callbacks, which stops grid and
    /// size-line drawing, and closes UIMenu.
    /// </summary>
    void _TurnTo3D()
    {
        if (Cam.InAnimation == true || EnumList.viewMode == Enums.ViewType.ThreeD)
            return;
        EnumList.viewMode = Enums.ViewType.ThreeD;
        SystemEvt.Auxilirays.gameObject.SetActive(true);
        UnSelecte();
        SetUIstate("3D");
        Cam.CullingMask = LyMgr.Mask_3D;
        HouseMng.House3D.gameObject.SetActive(true);
        HouseMng.Draft2D.gameObject.SetActive(false);
        Camera3D.Init();
        DrawHouseUnit.SetActive(false);
        HouseMng.RoofVisible(true);
        HouseMng.SetRoomUIActive(false);
        Alchemy.UFrame.DrawGridEvt = null;
        Alchemy.UFrame.DrawSizeLineEvt = null;
        DWMng.UI_Visible(false);
        CommInter.OnCloseWindow(PanelName.UIMenu, true);
    }
    #endregion
    #region 漫游模式
    /// <summary>
    /// Places the first-person camera at DrawHouseUnit.unique.Center(1.5f), renders all layers and
    /// clears the 2D draw callbacks.
    /// </summary>
    void _TurnToFreeView()
    {
        if (Cam.InAnimation == true || EnumList.viewMode == Enums.ViewType.Free)
            return;
        EnumList.viewMode = Enums.ViewType.Free;
        SystemEvt.Auxilirays.gameObject.SetActive(true);
        UnSelecte();
        SetUIstate("MY");   
        Cam.FPPerspective(DrawHouseUnit.unique.Center(1.5f));
        Cam.CullingMask = LyMgr.Mask_All;
        CommInter.OnCloseWindow(PanelName.UIMenu, true);
        DrawHouseUnit.SetActive(false);
        HouseMng.RoofVisible(true);
        HouseMng.SetRoomUIActive(false);
        Alchemy.UFrame.DrawGridEvt = null;
        Alchemy.UFrame.DrawSizeLineEvt = null;
        HouseMng.House3D.gameObject.SetActive(true);
        HouseMng.Draft2D.gameObject.SetActive(false);
        DWMng.UI_Visible(false);
    }
    #endregion
    void UnSelecte()
    {
        if (InputEvt.mNull != null)
            InputEvt.mNull();
        SelecteUtil.UnSelecteAll();
    }
    void SetUIstate(string name)
    {
        CommonUtils.m_textColor(name, m_btn, CommonUtils.SetColorType.SetBlue_Black);
    }
    /// <summary>
    /// The animation check returns before any event is recorded. Otherwise the wall-editor and room
    /// panels are closed and the clicked button is highlighted even when the requested mode is
    /// already active, because only the transition itself is skipped. Names other than 3D, MY and
    /// 2D only recolour.
    /// </summary>
    void SetViewMode(Button button)
    {
        if (Cam.InAnimation == true)
            return;
        CommonUtils.SmallPanelState(PanelName.UIEditorWall, false);
        CommonUtils.SmallPanelState(PanelName.UIRoomPanel, false);
        CommonUtils.m_textColor(button.name, m_btn, CommonUtils.SetColorType.SetBlue_Black);

        switch (button.name)
        {
            case "3D":
                MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                {
                    arg_type = CommData.CountlyType.ThreeDMode,
                });
                Mess.OnViewState(Enums.ViewType.ThreeD);
                break;

            case "MY":
                MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                {
                    arg_type = CommData.CountlyType.RoamMode,
                });
                Mess.OnViewState(Enums.ViewType.Free);
                break;
            case "2D":
                MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly
                {
                    arg_type = CommData.CountlyType.TwoDMode,
                });

                // The 2D button's current key decides the mode; a key other than plane or top
                // requests nothing.
                LocalizationLab text = button.transform.Find("Text").GetComponent<LocalizationLab>();
                pmTog = button;
                if (text.key == "plane")
                {
                    Mess.OnViewState(Enums.ViewType.TwoD);
                    UI_PingMian();
                }
                else if (text.key == "top")
                {
                    Mess.OnViewState(Enums.ViewType.Top);
                    UI_TopMian();
                }
                break;
        }
    }
    /// <summary>
    /// Routes each message to its transition; any other ViewType value is ignored.
    /// </summary>
    void OnViewState_Mess(MessageDef.OnViewState arg)
    {
        Enums.ViewType viewType = arg.arg_viewTypee;
        switch (viewType)
        {
            case Enums.ViewType.TwoD:
                _TurnTo2D_PingMian();
                break;
            case Enums.ViewType.Top:
                _TurnTo2D_DingMian();
                break;
            case Enums.ViewType.ThreeD:
                _TurnTo3D();
                break;
            case Enums.ViewType.Free:
                _TurnToFreeView();
                break;
            default:
                break;
        }
    }
}
