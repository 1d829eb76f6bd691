/*
 * Routes UI messages into panel, scene and analytics actions. Initialize subscribes five handlers:
 * one to the UFrame cabinet-visibility event and four to the OnViewState, IsTag, IsPopupNull and
 * WriteInCountly message channels. UnInitialize removes the same five, so the two calls must be
 * paired. The static helpers work without that subscription: SetRectCanvasInit caches the canvas
 * size, and SetCompont maps a string code onto a layer through SetLayer and then attaches the
 * matching drag component. OnWriteInCountly builds a label from the current main state and the
 * message's type, then reports it through AppInitScript.
 */
#region 命名空间
using UnityEngine;
using Alchemy;
using Enums;
using script;
using script.common;
using UnityEngine.UI;
using LitJson;
#endregion

/// <summary>
/// The handlers are instance methods, so only the instance on which Initialize was called receives
/// messages.
/// </summary>
public class ReceiveMessage : Singleton<ReceiveMessage>
{
    /// <summary>
    /// UI canvas 的默认大小
    /// </summary>
    public static Vector2 m_CanvasSizeDelta;

    /// <summary>
    /// Scratch state for OnWriteInCountly. Each call resets the type, state and both strings before
    /// reading them, so the values only describe the most recent report.
    /// </summary>
    private CommData.CountlyType m_countlyType;
    private string m_countltStr;
    private string m_mainStateStr;
    /// <summary>
    /// This field is refreshed only when the reported type is CountlyType.none; on other calls it
    /// keeps the value from an earlier none-type call.
    /// </summary>
    private CommIngType m_commIngType;
    private MainState m_mainState;

    /// <summary>
    /// Call once per UnInitialize. Using += on a delegate appends even an identical handler, so a
    /// repeated call would run every handler twice per message.
    /// </summary>
    public void Initialize()
    {
        // Cabinet visibility arrives through a plain static Action on UFrame, not through the
        // MessageInterface channels used below.
        Alchemy.UFrame.YiGuiCabinetsShowEvt += new System.Action<EnumList.CabinetsShow, bool>(YiGuiCabinetsShow);
        MessageInterface<MessageDef.OnViewState>.msgHandler += new MessageInterface<MessageDef.OnViewState>.MessageHandle(OnViewState_Mess);
        MessageInterface<MessageDef.IsTag>.msgHandler += new MessageInterface<MessageDef.IsTag>.MessageHandle(OnIsTag_Mess);
        MessageInterface<MessageDef.IsPopupNull>.msgHandler += new MessageInterface<MessageDef.IsPopupNull>.MessageHandle(OnIsPopupNull_Mess);
        MessageInterface<MessageDef.WriteInCountly>.msgHandler += new MessageInterface<MessageDef.WriteInCountly>.MessageHandle(OnWriteInCountly);
    }

    /// <summary>
    /// Removing a freshly constructed delegate still works, because C# delegate equality compares
    /// target and method; each line detaches the handler that Initialize added.
    /// </summary>
    public void UnInitialize()
    {
        Alchemy.UFrame.YiGuiCabinetsShowEvt -= new System.Action<EnumList.CabinetsShow, bool>(YiGuiCabinetsShow);
        MessageInterface<MessageDef.OnViewState>.msgHandler -= new MessageInterface<MessageDef.OnViewState>.MessageHandle(OnViewState_Mess);
        MessageInterface<MessageDef.IsTag>.msgHandler -= new MessageInterface<MessageDef.IsTag>.MessageHandle(OnIsTag_Mess);
        MessageInterface<MessageDef.IsPopupNull>.msgHandler -= new MessageInterface<MessageDef.IsPopupNull>.MessageHandle(OnIsPopupNull_Mess);
        MessageInterface<MessageDef.WriteInCountly>.msgHandler -= new MessageInterface<MessageDef.WriteInCountly>.MessageHandle(OnWriteInCountly);
    }

    void OnIsPopupNull_Mess(MessageDef.IsPopupNull arg)
    {
        // When arg_ison is true the empty UINull panel opens with no data; when it is false the
        // panel closes. OnIsTag_Mess relies on the false case.
        if (arg.arg_ison)
        {
            CommInter.OnOpenWindow(PanelName.UINull, null, true, null, UIManager.UITrasType.DefUI);
        }
        else
        {
            CommInter.OnCloseWindow(PanelName.UINull);
        }
    }

    void OnIsTag_Mess(MessageDef.IsTag arg)
    {
        CommIngType m_CommITyoe = arg.m_IngType;
        // Only the yangbanjian, modelLibrary, CombinatorialLibrary, brandHall and myRecord tags
        // hide DrawHouseUnit and reset the override-model tool to None; other tags skip this step.
        if (m_CommITyoe == CommIngType.yangbanjian || m_CommITyoe == CommIngType.modelLibrary || m_CommITyoe == CommIngType.CombinatorialLibrary ||
            m_CommITyoe == CommIngType.brandHall || m_CommITyoe == CommIngType.myRecord)
        {
            DrawHouseUnit.SetActive(false);
            script.OverrideModelToolPlaneController.SType = script.OverrideModelToolPlaneController.ToolSelect.None;
        }

        // Sent for every tag, including the five above. Once Initialize has registered
        // OnIsPopupNull_Mess, this message closes UINull.
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull() { arg_ison = false });
    }

    void OnViewState_Mess(MessageDef.OnViewState arg)
    {
        if (arg.arg_viewTypee != Enums.ViewType.ThreeD) //硬装三维显示柜体
        {
            CommInter.OnCloseWindow(PanelName.UIProduct);
        }

        // The empty branch leaves the grid and size-line callbacks intact for TwoD and Top. Any
        // other view, ThreeD included, loses them.
        if (arg.arg_viewTypee == Enums.ViewType.TwoD || arg.arg_viewTypee == Enums.ViewType.Top)
        {
        }
        else
        {
            // Assigning null drops every subscriber at once, not just one, so the grid and size
            // lines are not drawn again until some code re-attaches to these events.
            Alchemy.UFrame.DrawGridEvt = null;
            Alchemy.UFrame.DrawSizeLineEvt = null;
        }
    }

    /// <summary>
    /// Detaches only the cabinet-visibility handler and leaves the four message handlers
    /// subscribed; UnInitialize is the call that removes all five.
    /// </summary>
    public void Uninitialize()
    {
        Alchemy.UFrame.YiGuiCabinetsShowEvt -= new System.Action<EnumList.CabinetsShow, bool>(YiGuiCabinetsShow);
    }
    /// <summary>
    /// Holds the last visibility received for the Cabinets kind. It starts true and can be read
    /// without an instance.
    /// </summary>
    public static bool IsShowCabinet = true;

    void YiGuiCabinetsShow(EnumList.CabinetsShow m_show, bool m_ison)
    {
        // Only the Cabinets kind is handled; other CabinetsShow values leave IsShowCabinet and the
        // doors untouched. Example: (Cabinets, false) stores false and calls
        // ClosetDoorMgr.HideAllDoor.
        if (m_show == EnumList.CabinetsShow.Cabinets)
        {
            IsShowCabinet = m_ison;
            if (IsShowCabinet)
            {
                ClosetDoorMgr.ShowAllDoor();
            }
            else
            {
                ClosetDoorMgr.HideAllDoor();
            }
        }
    }

    /// <summary>
    /// UI canvas 的默认大小
    /// </summary>
    public static void SetRectCanvasInit()
    {
        // UIManager.Instance.RectCanvas must already be assigned when this runs, because its
        // sizeDelta is read immediately.
        m_CanvasSizeDelta = UIManager.Instance.RectCanvas.sizeDelta;
    }
    /// <summary>
    /// 控制组件隔离层
    /// </summary>
    public static void SetLayer(GameObject obj, string m_layer)
    {
        // Codes 1 and 63 map to Jiaju_floor, and codes 3 and 62 map to Jiaju_wall. Codes 2, 201,
        // 61 and 64 map to the cached LyMgr.L_Jiaju_roof. Any other string, null included, matches
        // no case and leaves obj.layer as it was.
        switch (m_layer)
        {
            case "1":
                obj.layer = LayerMask.NameToLayer("Jiaju_floor");
                break;
            case "2":
                obj.layer = LyMgr.L_Jiaju_roof;
                break;
            case "201":
                obj.layer = LyMgr.L_Jiaju_roof;
                break;
            case "3":
                obj.layer = LayerMask.NameToLayer("Jiaju_wall");
                break;
            case "64":
            case "61":
                obj.layer = LyMgr.L_Jiaju_roof;
                break;
            case "62":
                obj.layer = LayerMask.NameToLayer("Jiaju_wall");
                break;
            case "63":
                obj.layer = LayerMask.NameToLayer("Jiaju_floor");
                break;
        }
        // This runs for every code, so an unknown code still passes the object's current,
        // unchanged layer to ShareFunction.SetLayer.
        ShareFunction.SetLayer(obj, obj.layer);
    }

    public static void SetCompont(GameObject obj, string m_layer, bool isRegain = false)
    {
        // The layer is applied first. The switch below then adds a component for the same code
        // groups: floor codes add TuoDongFloor, wall codes add TuoDongQiangMian and roof codes add
        // TuoDongRoof. Each gets the code in m_type, and the static DowningMoveCtr.type is set to
        // the group.
        SetLayer(obj, m_layer);

        // DowningMoveCtr.type is static, so it reflects only the last object set up. An unknown
        // code adds no component and leaves the type unchanged. AddComponent adds a new instance
        // on every call, so a second call on one object gives it two components.
        switch (m_layer)
        {
            case "1":
                TuoDongFloor floor = obj.AddComponent<TuoDongFloor>();
                floor.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Floor;
                break;
            case "2":
                TuoDongRoof scri1 = obj.AddComponent<TuoDongRoof>();
                scri1.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Roof;
                break;
            case "201":
                TuoDongRoof scri3 = obj.AddComponent<TuoDongRoof>();
                scri3.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Roof;
                break;
            case "3":
                TuoDongQiangMian scri2 = obj.AddComponent<TuoDongQiangMian>();
                // isRegain matters only for the wall codes 3 and 62, where it sets ID to 1;
                // otherwise ID keeps the component's default.
                if (isRegain)
                {
                    scri2.ID = 1;
                }
                scri2.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Face;
                break;
            case "64":
            case "61":
                TuoDongRoof scri4 = obj.AddComponent<TuoDongRoof>();
                scri4.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Roof;
                break;
            case "62":
                TuoDongQiangMian scri5 = obj.AddComponent<TuoDongQiangMian>();
                if (isRegain)
                {
                    scri5.ID = 1;
                }
                scri5.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Face;
                break;
            case "63":
                TuoDongFloor scri6 = obj.AddComponent<TuoDongFloor>();
                scri6.m_type = m_layer;
                DowningMoveCtr.type = DowningMoveCtr.LayerType.Floor;
                break;
        }
    }
    /// <summary>
    /// 自定义统计
    /// </summary>
    /// <param name="arg"></param>
    void OnWriteInCountly(MessageDef.WriteInCountly arg)
    {
        m_countlyType = arg.arg_type;
        m_mainState = EnumList.m_mainState;
        // Both string parts are cleared first, so an enum value with no branch below yields an
        // empty part instead of text left over from the previous call.
        m_countltStr = string.Empty;
        m_mainStateStr = string.Empty;
        // For CountlyType.none the name comes from arg_commInyType. For any other type the name
        // comes from the type itself, and arg_commInyType is ignored.
        if (m_countlyType == CommData.CountlyType.none)
        {
            m_commIngType = arg.arg_commInyType;
            if (m_commIngType == CommIngType.none)
            {
                // CommIngType.none maps to 户型, so a message whose type and CommIngType are both
                // none still gets a non-empty name.
                m_countltStr = "户型";
            }
            else if (m_commIngType == CommIngType.yangbanjian)
            {
                m_countltStr = "样板间";
            }
            else if (m_commIngType == CommIngType.modelLibrary)
            {
                m_countltStr = "模型库";
            }
            else if (m_commIngType == CommIngType.CombinatorialLibrary)
            {
                m_countltStr = "组合库";
            }
            else if (m_commIngType == CommIngType.brandHall)
            {
                m_countltStr = "品牌馆";
            }
            else if (m_commIngType == CommIngType.myRecord)
            {
                m_countltStr = "我的";
            }
            else if (m_commIngType == CommIngType.yz_programme)
            {
                m_countltStr = "方案";
            }
            else if (m_commIngType == CommIngType.yz_ceramicTile)
            {
                m_countltStr = "瓷砖";
            }
            else if (m_commIngType == CommIngType.yz_Carpet)
            {
                m_countltStr = "地毯";
            }
            else if (m_commIngType == CommIngType.yz_Floor)
            {
                m_countltStr = "地板";
            }
            else if (m_commIngType == CommIngType.yz_wallpaper)
            {
                m_countltStr = "墙纸";
            }
            else if (m_commIngType == CommIngType.yz_WallCloth)
            {
                m_countltStr = "墙布";
            }
            else if (m_commIngType == CommIngType.yz_KickingLine)
            {
                m_countltStr = "踢脚线";
            }
            else if (m_commIngType == CommIngType.yz_grindingKnife)
            {
                m_countltStr = "水墨刀";
            }
            else if (m_commIngType == CommIngType.yz_DecoratingLine)
            {
                m_countltStr = "装饰线";
            }
            else if (m_commIngType == CommIngType.yz_Bodaxian)
            {
                m_countltStr = "波打线";
            }
            else if (m_commIngType == CommIngType.cell_celling)
            {
                m_countltStr = "吊顶";
            }
            else if (m_commIngType == CommIngType.cell_dingjiaoxian)
            {
                m_countltStr = "顶角线";
            }
            else if (m_commIngType == CommIngType.cell_tuliao)
            {
                m_countltStr = "涂料";
            }
            else if (m_commIngType == CommIngType.cell_youqi)
            {
                m_countltStr = "油漆";
            }
            else if (m_commIngType == CommIngType.cell_dingshi)
            {
                m_countltStr = "灯饰";
            }
            else if (m_commIngType == CommIngType.cell_koubian)
            {
                m_countltStr = "扣板";
            }
            else if (m_commIngType == CommIngType.cell_dianqi)
            {
                m_countltStr = " 电器";
            }
            else if (m_commIngType == CommIngType.cell_DecoratingLine)
            {
                m_countltStr = "装饰线";
            }
            else if (m_commIngType == CommIngType.hy_Lamps)
            {
                m_countltStr = "灯具";
            }
            else if (m_commIngType == CommIngType.hy_switch)
            {
                m_countltStr = "开关";
            }
            else if (m_commIngType == CommIngType.hy_socket)
            {
                m_countltStr = "插座";
            }
            else if (m_commIngType == CommIngType.hy_electricBox)
            {
                m_countltStr = " 电箱";
            }
            else if (m_commIngType == CommIngType.hy_waterSupply)
            {
                m_countltStr = " 给水";
            }
        }
        else 
        {
            // Several types share a label here (Measure and Y_Measure, Show and Y_Show, Revoke and
            // Y_Revoke, Recovery and Y_Recovery, Cleans and Y_Cleans), so reports for each pair
            // carry identical text.
            if (m_countlyType == CommData.CountlyType.Register)
            {
                m_countltStr = "注册";
            }
            else if (m_countlyType == CommData.CountlyType.Help)
            {
                m_countltStr = "帮助";
            }
            else if (m_countlyType == CommData.CountlyType.PlaneMode)
            {
                m_countltStr = "平面模式";
            }
            else if (m_countlyType == CommData.CountlyType.TopMode)
            {
                m_countltStr = "顶面模式";
            }
            else if (m_countlyType == CommData.CountlyType.TwoDMode)
            {
                m_countltStr = "2D模式";
            }
            else if (m_countlyType == CommData.CountlyType.ThreeDMode)
            {
                m_countltStr = "3D模式";
            }
            else if (m_countlyType == CommData.CountlyType.RoamMode)
            {
                m_countltStr = "漫游模式";
            }
            else if (m_countlyType == CommData.CountlyType.Wardrobe)
            {
                m_countltStr = "衣柜";
            }
            else if (m_countlyType == CommData.CountlyType.Cupboard)
            {
                m_countltStr = "橱柜";
            }
            else if (m_countlyType == CommData.CountlyType.HardClothing)
            {
                m_countltStr = "硬装";
            }
            else if (m_countlyType == CommData.CountlyType.SuspendedCeiling)
            {
                m_countltStr = "吊顶";
            }
            else if (m_countlyType == CommData.CountlyType.Hydropower)
            {
                m_countltStr = "水电";
            }
            else if (m_countlyType == CommData.CountlyType.VR)
            {
                m_countltStr = "VR";
            }
            else if (m_countlyType == CommData.CountlyType.Measure)
            {
                m_countltStr = "测量";
            }
            else if (m_countlyType == CommData.CountlyType.Show)
            {
                m_countltStr = "显示";
            }
            else if (m_countlyType == CommData.CountlyType.Revoke)
            {
                m_countltStr = "撤销";
            }
            else if (m_countlyType == CommData.CountlyType.Recovery)
            {
                m_countltStr = "恢复";
            }
            else if (m_countlyType == CommData.CountlyType.Save)
            {
                m_countltStr = "保存";
            }
            else if (m_countlyType == CommData.CountlyType.Cleans)
            {
                m_countltStr = "清空";
            }
            else if (m_countlyType == CommData.CountlyType.SearchHouseholdLibrary)
            {
                m_countltStr = "搜索户型图";
            }
            else if (m_countlyType == CommData.CountlyType.ImportCopyMap)
            {
                m_countltStr = "导入临摹图";
            }
            else if (m_countlyType == CommData.CountlyType.ImportCADDiagram)
            {
                m_countltStr = "导入CAD图";
            }
            else if (m_countlyType == CommData.CountlyType.DrawLine)
            {
                m_countltStr = "画线";
            }
            else if (m_countlyType == CommData.CountlyType.Y_StraightLine)
            {
                m_countltStr = "直线";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Rectangle)
            {
                m_countltStr = "矩形";
            }
            else if (m_countlyType == CommData.CountlyType.Circle)
            {
                m_countltStr = "圆";
            }
            else if (m_countlyType == CommData.CountlyType.CircularArc)
            {
                m_countltStr = "圆弧";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Stretching)
            {
                m_countltStr = "拉伸";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Lofting)
            {
                m_countltStr = "放样";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Deviation)
            {
                m_countltStr = "偏移";
            }
            else if (m_countlyType == CommData.CountlyType.Y_LightBelt)
            {
                m_countltStr = "灯带";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Measure)
            {
                m_countltStr = "测量";
            }
            else if (m_countlyType == CommData.CountlyType.Y_ReferenceLine)
            {
                m_countltStr = "参考线";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Materialbrush)
            {
                m_countltStr = "材质刷";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Show)
            {
                m_countltStr = "显示";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Revoke)
            {
                m_countltStr = "撤销";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Recovery)
            {
                m_countltStr = "恢复";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Cleans)
            {
                m_countltStr = "清空";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Download)
            {
                m_countltStr = "下载";
            }
            else if (m_countlyType == CommData.CountlyType.Y_Drawing)
            {
                m_countltStr = "图纸";
            }
            else if (m_countlyType == CommData.CountlyType.Rendering)
            {
                m_countltStr = "渲染";
            }
            else if (m_countlyType == CommData.CountlyType.HuXingRight)
            {
                m_countltStr = "右侧户型按钮";
            }
            else if (m_countlyType == CommData.CountlyType.Mesa)
            {
                m_countltStr = "台面";
            }
            else if (m_countlyType == CommData.CountlyType.TopLine)
            {
                m_countltStr = "顶线";
            }
            else if (m_countlyType == CommData.CountlyType.AngularLine)
            {
                m_countltStr = "角线";
            }
            else if (m_countlyType == CommData.CountlyType.SlidingDoor)
            {
                m_countltStr = "移门";
            }
            else if (m_countlyType == CommData.CountlyType.WaterTank)
            {
                m_countltStr = "水槽";
            }
            else if (m_countlyType == CommData.CountlyType.CookingBRn)
            {
                m_countltStr = "灶台";
            }
            else if (m_countlyType == CommData.CountlyType.Distribution)
            {
                m_countltStr = "配电";
            }
            else if (m_countlyType == CommData.CountlyType.Loop)
            {
                m_countltStr = "回路";
            }
            else if (m_countlyType == CommData.CountlyType.LampControl)
            {
                m_countltStr = "灯控";
            }
            else if (m_countlyType == CommData.CountlyType.PipelineLayout)
            {
                m_countltStr = "管线布置";
            }
        }

        // The prefix comes from the global EnumList.m_mainState captured at entry, not from the
        // message. MainState.none, like any state with no branch, adds no prefix.
        if (m_mainState == MainState.Ceiling)
        {
            m_mainStateStr = "吊顶_";
        }
        else if (m_mainState == MainState.ChuGui)
        {
            m_mainStateStr = "橱柜_";
        }
        else if (m_mainState == MainState.General)
        {
            m_mainStateStr = "主界面_";
        }
        else if (m_mainState == MainState.HyModule)
        {
            m_mainStateStr = "水电_";
        }
        else if (m_mainState == MainState.none)
        {
            m_mainStateStr = string.Empty;
        }
        else if (m_mainState == MainState.Rending)
        {
            m_mainStateStr = "渲染_";
        }
        else if (m_mainState == MainState.ReplacementModel)
        {
            m_mainStateStr = "替换_";
        }
        else if (m_mainState == MainState.VR)
        {
            m_mainStateStr = "VR_";
        }
        else if (m_mainState == MainState.YiGui)
        {
            m_mainStateStr = "衣柜_";
        }
        else if (m_mainState == MainState.YingZhuang)
        {
            m_mainStateStr = "硬装_";
        }
        // Example: main state YingZhuang with type none and yz_Floor reports 硬装_地板. Main state
        // none with type Save reports 保存. If both parts are empty, an empty string is reported.
        AppInitScript.Instance.ReportView(m_mainStateStr + m_countltStr, false);
    }
}
