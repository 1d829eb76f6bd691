/*
 * Drives the save-floor-plan window, which has a basic-info tab and a plan-info tab. Start wires
 * the inputs, toggles and dropdowns to handlers that each write one field into PlaneUIMgr.BaseInfo
 * or PlaneUIMgr.PlaneInfo. It also starts coroutines that fill the style, type and province lists
 * from the server. A picked region arrives as an OnChangeCity message; onChangeCity records that
 * level's id, loads the next level into the sub grid and reloads the estate dropdown for the
 * stored ids. OnSure saves only when a plan name is set, and OnClose clears that name.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;
using script.loginRegister;
using LitJson;
using MessageDef;

/// <summary>
/// 保存户型
/// </summary>
public class UISave : UIBase {
    public enum InfoType
    {
        Base,
        Programme
    }
    /// <summary>
    /// Static, so the chosen tab is shared by every instance and kept after the window closes;
    /// OnJiben and OnFangAn set it.
    /// </summary>
    public static InfoType infoType = InfoType.Base;
    private Transform trans;
    public Toggle jibenBtn;
    public Toggle fanganBtn;

    public GameObject jiBenObj;
    public GameObject fangAnObj;

    public Text jibenText;
    public Text fangAnText;

    public Button sureBtn;
    public Button closeBtn;
    public Button returnBtn;

    //房间风格
    public Dropdown roomStyleBtn;

    //保存方案 户型类型
    public Dropdown roomTypeBtn;
    public Dropdown choiceEstateBtn;
    public Dropdown bulidType;

    public Button cityBtn;
    public GameObject cityObjGrid;
    public GameObject cityErjiGrid;
    public Text cityText;

    public Text Built_upAreaText;
    public Text inAreaText;

    public Text shiText;
    public Text tingText;
    public Text weiText;
    public Text chuText;

    /// <summary>
    /// Areas and room counts passed to Init; OnInit reads them when the plan tab is first opened.
    /// </summary>
    private UISaveData mMyData;

    /// <summary>
    /// Set to false by OnFangAn after the first OnInit, so the area and room labels are filled once
    /// per window.
    /// </summary>
    public bool m_fristIson = true;

    /// <summary>
    /// Ids of the last picked province, city and area. Each stays 0 until a region of its level is
    /// chosen, and each keeps its value when a higher level is picked again.
    /// </summary>
    int provinceID, cityId, areaId;
    #region 初始化

    /// <summary>
    /// Start uses trans, so Init must have run before it; a data object that is not a UISaveData
    /// leaves mMyData null.
    /// </summary>
    public override bool Init(UIData data) {
        mMyData = data as UISaveData;
        trans = gameObject.transform;
        return true;
    }

    /// <summary>
    /// 逻辑开始时
    /// </summary>
    protected override void Start() {
        base.Start();
        trans.Find("bg/jibenPanel/Bg/btn").GetComponent<RawImage>().texture = CommonUtils.CADtex;

        /// 基本信息 
        Transform m_jibenTrans = trans.Find("bg/jibenPanel");
        InputField m_roomName_Input = m_jibenTrans.Find("InputField").GetComponent<InputField>();
        InputField m_userName_Input = m_jibenTrans.Find("name").GetComponent<InputField>();
        InputField m_userNumber_Input = m_jibenTrans.Find("number").GetComponent<InputField>();

        // Prefills the name field with a plan name already held in PlaneUIMgr.BaseInfo.
        if (PlaneUIMgr.BaseInfo.planeName != null) {
            m_roomName_Input.text = PlaneUIMgr.BaseInfo.planeName;
        }

        m_roomName_Input.onEndEdit.AddListener((_str) => { OnRoomName(_str); });
        m_userName_Input.onEndEdit.AddListener((_str) => { OnUserName(_str); });
        m_userNumber_Input.onEndEdit.AddListener((_str) => { OnUserNumber(_str); });
        jibenBtn.onValueChanged.AddListener((ison) => { OnJiben(ison); });
        fanganBtn.onValueChanged.AddListener((ison) => { OnFangAn(ison); });

        sureBtn.onClick.AddListener(OnSure);
        closeBtn.onClick.AddListener(OnClose);
        returnBtn.onClick.AddListener(OnClose);

        /// 方案信息
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshDropList(EnumList.OnGoodsClass.getRoomStyle, IUrl.RoomStyle, roomStyleBtn, "房间风格"));/// 房间风格
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshDropList(EnumList.OnGoodsClass.getRoomType, IUrl.RoomType, roomTypeBtn, "房间类型"));/// 房间类型

        // Loads the province list, requested with parent id 0, into cityObjGrid.
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getCity, string.Format(IUrl.RegionName, LoginSucces.tokens, 0), cityObjGrid, EnumList.GetRegion.province));//省份
        // The handler is static, so OnDestroy removes this subscription to stop calls into a
        // destroyed window.
        MessageInterface<OnChangeCity>.msgHandler += onChangeCity;
        roomStyleBtn.onValueChanged.AddListener((int value) => { OnRoomStyle(value); });/// 户型风格
        roomTypeBtn.onValueChanged.AddListener((int value) => { OnRoomType(value); });/// 户型类型
        // Index 0 is the placeholder entry, so its caption is reset to the prompt text.
        choiceEstateBtn.onValueChanged.AddListener((int value) => {
            if (value == 0) {
                choiceEstateBtn.captionText.text = "选择楼盘/小区";
            }
        });

        bulidType.onValueChanged.AddListener((int value) => {
            if (value == 0) {
                bulidType.captionText.text = "房屋类型";
            }
        });

        Transform m_fanganTrans = trans.Find("bg/fanganPanel");
        Dropdown m_buildTypeBtn = m_fanganTrans.Find("buildType").GetComponent<Dropdown>();
        Dropdown m_choiceEstateBtn = m_fanganTrans.Find("choiceEstateBtn").GetComponent<Dropdown>();

        // The build type is taken from the dropdown's caption text rather than from a lookup
        // table.
        m_buildTypeBtn.onValueChanged.AddListener((int value) => { OnStyleBuildType(value, m_buildTypeBtn); });/// 建筑风格   
        m_choiceEstateBtn.onValueChanged.AddListener((int value) => { OnChoiceEstate(value); });/// 选择小区/楼盘
    }

    /// <summary>
    /// 房间名字
    /// </summary>
    void OnRoomName(string str) {
        // The latest entered name is kept as the plan name.
        PlaneUIMgr.BaseInfo.planeName = str;
    }

    /// <summary>
    /// 户型风格
    /// </summary>
    void OnRoomStyle(int m_value) {
        // Index 0 is the placeholder: the caption is reset and fengge becomes empty. Any other
        // index looks up the style name, e.g. index 2 stores m_styleRoom[2]; a null entry also
        // stores an empty string.
        if (m_value == 0) {
            roomStyleBtn.captionText.text = "房间风格";
        }
        string str = string.Empty;
        if (m_value != 0 && FunctionInterFace.m_styleRoom[m_value] != null) {
            str = FunctionInterFace.m_styleRoom[m_value];
        }
        PlaneUIMgr.BaseInfo.fengge = str;
    }

    /// <summary>
    /// 户型类型
    /// </summary>
    void OnRoomType(int m_value) {
        // Same rule as OnRoomStyle, using m_RoomType and writing houseType.
        if (m_value == 0) {
            roomTypeBtn.captionText.text = "房间类型";
        }
        string str = string.Empty;
        if (m_value != 0 && FunctionInterFace.m_RoomType[m_value] != null) {
            str = FunctionInterFace.m_RoomType[m_value];
        }
        PlaneUIMgr.BaseInfo.houseType = str;
    }

    /// <summary>
    /// 户主手机
    /// </summary>
    void OnUserNumber(string str) {
        PlaneUIMgr.BaseInfo.telphone = str;
    }

    /// <summary>
    /// 户主姓名
    /// </summary>
    void OnUserName(string str) {
        PlaneUIMgr.BaseInfo.UserName = str;
    }

    /// <summary>
    /// 建筑类型
    /// </summary>
    void OnStyleBuildType(int value, Dropdown m_drop) {
        // Index 0 stores an empty string; any other index stores the caption text the dropdown now
        // shows.
        string str = string.Empty;
        if (value != 0) {
            str = m_drop.captionText.text;
        }
        PlaneUIMgr.PlaneInfo.buildType = str;
    }

    /// <summary>
    /// 城市选择回调
    /// </summary>
    void onChangeCity(OnChangeCity arg) {
        // arg_index becomes the id of the picked level; ids of the other levels keep their earlier
        // values.
        if (arg.arg_regin == EnumList.GetRegion.province) {
            provinceID = arg.arg_index;//记录当前点击的省份
        } else if (arg.arg_regin == EnumList.GetRegion.city) {
            cityId = arg.arg_index;//记录市
        } else if (arg.arg_regin == EnumList.GetRegion.area) {
            areaId = arg.arg_index;//记录区
        }
        // The stored address is only the name of the last picked region, at whatever level.
        PlaneUIMgr.PlaneInfo.cityType = arg.arg_name;//当前保存的地址
        cityText.text = arg.arg_name;
        // Makes the sub list's container, two levels above the grid, visible.
        cityErjiGrid.transform.parent.parent.gameObject.SetActive(true);

        // Unity destroys these objects at the end of the frame, so childCount does not shrink
        // while this loop runs.
        for (int i = 0; i < cityErjiGrid.transform.childCount; i++) {
            Destroy(cityErjiGrid.transform.GetChild(i).gameObject);
        }

        // Loads the level below the picked one, using its index as the parent id: a province loads
        // its cities, a city loads its areas, and an area loads the province level into the same
        // grid.
        if (arg.arg_regin == EnumList.GetRegion.city) {
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getCity, string.Format(IUrl.RegionName, LoginSucces.tokens, arg.arg_index), cityErjiGrid, EnumList.GetRegion.area));
        } else if (arg.arg_regin == EnumList.GetRegion.province) {
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getCity, string.Format(IUrl.RegionName, LoginSucces.tokens, arg.arg_index), cityErjiGrid, EnumList.GetRegion.city));
        }
        else {
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getCity, string.Format(IUrl.RegionName, LoginSucces.tokens, arg.arg_index), cityErjiGrid, EnumList.GetRegion.province));
        }

        // Refills the estate dropdown with the three stored ids, e.g. province 11, city 0 and area
        // 0 right after the first pick of province 11.
        if (arg.arg_regin == EnumList.GetRegion.city) {
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshDropList(EnumList.OnGoodsClass.getChoiceEstate, string.Format(IUrl.CommunityData, provinceID, cityId, areaId), choiceEstateBtn, "选择楼盘/小区"));
        } else {
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshDropList(EnumList.OnGoodsClass.getChoiceEstate, string.Format(IUrl.CommunityData, provinceID, cityId, areaId), choiceEstateBtn, "选择楼盘/小区"));
        }
    }

    /// <summary>
    /// 选择小区/楼盘
    /// </summary>
    void OnChoiceEstate(int value) {
        string str = string.Empty;
        // Index 0 or a null table entry stores an empty string.
        if (value != 0 && FunctionInterFace.m_GetChoiceEstate[value] != null) {
            str = FunctionInterFace.m_GetChoiceEstate[value];
        }
        PlaneUIMgr.PlaneInfo.propertiesType = str;
    }

    /// <summary>
    /// 基本信息
    /// </summary>
    void OnJiben(bool ison) {
        // Only the switch on changes the tab; a switch off is ignored.
        if (ison) {
            infoType = InfoType.Base;
            OnBtn(true);
        }
    }

    /// <summary>
    /// 方案信息
    /// </summary>
    void OnFangAn(bool ison) {
        if (ison) {
            infoType = InfoType.Programme;
            OnBtn(false);
            // The area and room labels are filled only the first time this tab is shown.
            if (m_fristIson) {
                m_fristIson = false;
                OnInit();
            }
        }
    }

    /// <summary>
    /// Room counts get unit suffixes, e.g. m_shiLab "3" is shown as "3室".
    /// </summary>
    public void OnInit() {
        Built_upAreaText.text = mMyData.m_Built_upArea;//建筑面积
        inAreaText.text = mMyData.m_inArea;//使用面积

        shiText.text = string.Format("{0}室", mMyData.m_shiLab);
        tingText.text = string.Format("{0}厅", mMyData.m_tingLab);
        weiText.text = string.Format("{0}卫", mMyData.m_weiLab);
        chuText.text = string.Format("{0}厨", mMyData.m_chuLab);
    }

    void OnClose() {
        CommInter.OnCloseWindow(PanelName.UISave, true);
        // Clearing the name lets the next open of this window start without a name.
        PlaneUIMgr.BaseInfo.planeName = null;
    }

    void OnSure() {
        // Saving needs a non-empty plan name; otherwise a red tip asks for one and the window
        // stays open.
        if (PlaneUIMgr.BaseInfo.planeName != null && PlaneUIMgr.BaseInfo.planeName.Length != 0) {
            // The save coroutine is started before OnClose, which resets planeName to null.
            SystemEvt.StartCoroutineAction(OrderMgr.SaveOrder());
            OnClose();
        } else {
            string str = "<color=red>" + "请输入户型名称" + "</color>";
            CommonUtils.SetTips(true, str);
        }
    }

    /// <summary>
    /// true shows the basic panel and false the plan panel; the two tab labels get opposite colours
    /// from CommonUtils.GetColor.
    /// </summary>
    void OnBtn(bool m_flag) {
        jiBenObj.SetActive(m_flag);
        fangAnObj.SetActive(!m_flag);

        jibenText.color = CommonUtils.GetColor(m_flag);
        fangAnText.color = CommonUtils.GetColor(!m_flag);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the subscription that Start added.
        MessageInterface<OnChangeCity>.msgHandler -= onChangeCity;
    }

    #endregion
}
