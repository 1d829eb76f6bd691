/*
 * Drives the attribute panel for the selected object: size, angle and height-off-ground sliders
 * with matching input boxes, a generated list of advanced cabinet parameters, style and material
 * entries, and a handle editing section. Init either clears the panel or fills it from a
 * UICommonAttributeData. User edits go out as MessageInterface dispatches (OnEditorAttribute,
 * ParaName), and incoming messages update the controls in return. Row heights in the style and
 * handle sections are kept by adding and subtracting fixed amounts, so each growth call is paired
 * with a matching shrink. SetSortUI then re-lays out the sections and resizes the scroll content.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MessageDef;

public class UICommonAttribute : UIBase
{
    public Button closeBtn;
    public Text nameLab;
    /// <summary>
    /// Rows for the five basic attributes in the order width, depth, height, angle, height off
    /// ground; OnEnable reads a "Slider" and an "InputField" child from each row into mSlider and
    /// mInput at the same index.
    /// </summary>
    public GameObject[] mObj;
    private InputField[] mInput;
    private Slider[] mSlider;
    public GameObject parameterObj;
    public GameObject precisionMovePanel;
    public GameObject placementMethodPanel;
    public GameObject styleReplacementPanel;
    public GameObject styleLabelObj;
    public GameObject openModePanel;
    public GameObject virtualAccessoriesPanel;
    public RectTransform virtualRect;
    public ScrollRect scrollview;

    /// <summary>
    /// Style data taken from the init data; OnDataUpdate builds a style label only when this is not
    /// null.
    /// </summary>
    PartContent styleContent;
    MessageDef.OnEditHandle styleHandle;
    Transform styleRepRectTrans;
    Transform styleLabelTrans;
    Transform styleBashouTrans;
    Transform styleBasoshouItemTrans;
    Transform contentTrans;

    /// <summary>
    /// Fixed height changes in UI units: one handle item adds baoshouItemValue, one style content
    /// row adds styleLabelValue, one style label adds styleNode, and a handle position change adds
    /// or removes baoshouNext.
    /// </summary>
    int baoshouItemValue = 112;
    int styleLabelValue = 134;
    int styleNode = 40;
    int baoshouNext = 72;

    /// <summary>
    /// True only between pointer down and pointer up on one of the sliders, so only user drags
    /// dispatch slider changes; values set from code do not send an OnEditorAttribute message back.
    /// </summary>
    bool is_Drag = false;
    GameObject styleBaoShouAdd;
    /// <summary>
    /// Last values applied by SetAttributeData, after the off-ground value -1 has been mapped to 0
    /// and the cabinet clamping has run.
    /// </summary>
    float width, depth, height, angle, offground;
    
    UICommonAttributeData _mMyData;

    /// <summary>
    /// Handle header created by OnDataUpdate; while it is set, later OnDataUpdate calls do not
    /// create a second one, and a full OnCleanAttibute resets it to null.
    /// </summary>
    GameObject styleBaoshouHandel = null;

    public Dropdown m_openDirDown;

    /// <summary>
    /// 记忆材质把手
    /// </summary>
    public Toggle m_defaultTogg;
    /// <summary>
    /// 专业模式
    /// </summary>
    public Toggle m_jzTogg;
    public GameObject m_defaultObj;
    public GameObject m_JZObj;
    public Dropdown[] m_JzobjDrop;

    //冰箱的参数
    bool m_AngularLine;
    float m_KickingHeight;
    InputField m_KickingHeightInput;
    Dropdown m_AngularLineDrop;
    //结束

    public GameObject m_seniorObj, m_canshuObj;
    Text m_defaultText, m_jzText;
    /// <summary>
    /// Parameter set delivered by ChangeAdvAttr, stored for the delayed rebuild in EndDestroyObj.
    /// </summary>
    MessageDef.ParaAttr m_newParaAttr = null;
    /// <summary>
    /// Index of the advanced-parameter row the user last edited; set in each row's listener before
    /// ParaName is dispatched, and passed to OnCleanAttibute so that row is not destroyed in the
    /// same call chain.
    /// </summary>
    int m_RetainID;
    protected override void Start()
    {
        // Caches the two toggle label Texts that OnShowObj recolours; OnShowObj must not run
        // before Start.
        base.Start();
        closeBtn.onClick.AddListener(OnClose);
        m_defaultTogg.onValueChanged.AddListener(OnDefaultTogg);
        m_jzTogg.onValueChanged.AddListener(OnJZTogg);
        m_defaultText = m_defaultTogg.transform.Find("Text").GetComponent<Text>();
        m_jzText = m_jzTogg.transform.Find("Text").GetComponent<Text>();
    }
    void OnDefaultTogg(bool arg0)
    {
        // Only the switch-on event acts, so when one toggle turns on and the other turns off, the
        // panels switch once rather than twice.
        if (arg0)
        {
            OnShowObj(true);
        }
    }
    void OnJZTogg(bool arg0)
    {
        if (arg0)
        {
            OnShowObj(false);
        }
    }
    void OnShowObj(bool arg0)
    {
        // The default panel and the professional-mode panel are always shown one at a time, and
        // the label colours follow the same flag in opposite directions.
        m_defaultObj.SetActive(arg0);
        m_JZObj.SetActive(!arg0);
        m_defaultText.color = CommonUtils.GetColor(arg0, CommonUtils.SetColorType.SetWhite_Black);
        m_jzText.color = CommonUtils.GetColor(!arg0, CommonUtils.SetColorType.SetWhite_Black);
    }
    public override bool Init(UIData data)
    {
        // Transforms are cached before the clean or fill branch runs because both branches use
        // styleRepRectTrans, styleLabelTrans and contentTrans.
        _mMyData = data as UICommonAttributeData;
        
        styleRepRectTrans = styleReplacementPanel.transform;
        styleLabelTrans = styleLabelObj.transform;
        contentTrans = scrollview.content.transform;
        m_openDirDown.onValueChanged.AddListener(OnOpenDir);

        styleContent = _mMyData.styleContent;
        styleHandle = _mMyData.styleHandle;
        // When mClean is set, the panel is cleared instead of filled from the data.
        if (_mMyData.mClean)
        {
            OnCleanAttibute();
        }
        else
        {
            OnInit();
        }
        return true;
    }
    private void OnInit()
    {
        if (_mMyData.nameText != null)
        {
            nameLab.text = _mMyData.nameText;
        }
        // The placement-method label text comes from the selected object's name, so
        // SelectionMgr.selectedObj must be set before Init.
        int m_placeMethod = CabinetData.GetPlaceMethod(SelectionMgr.selectedObj.name);
        placementMethodPanel.transform.Find("Dropdown/Label").GetComponent<Text>().text = CommonUtils.ISPutPo(m_placeMethod);

        parameterObj.SetActive(true);
        // Order of filling: basic attributes, then advanced parameters, then style and handle
        // sections; OnDataUpdate ends with SetSortUI, which lays out everything built before it.
        OnSetAttributeInit();
        OnSetSeniorSttr(_mMyData.m_ParaAttr);
        OnDataUpdate();
    }

    /// <summary>
    /// 当拖拽置放后更新StyleContent
    /// </summary>
    private void OnDataUpdate()
    {
        if (styleContent != null)
        {
            // Each PartType gets its own label text; any other type leaves the prefab's default
            // text.
            PartType m_type = styleContent.type;

            //创建样式Lable
            GameObject m_obj = Singleton<UIManager>.Instance.AddPrefabs(styleLabelTrans.transform, "UIStyleLabel", Vector3.one);
            UIStyleLabel styleLable = m_obj.GetComponent<UIStyleLabel>();
            if (m_type == PartType.cabinet)
                styleLable.nameText.text = "柜体";
            else if (m_type == PartType.coverTheDoor)
                styleLable.nameText.text = "掩门";
            else if (m_type == PartType.drawer)
                styleLable.nameText.text = "抽屉";
            else if (m_type == PartType.handle)
                styleLable.nameText.text = "把手";
            else if (m_type == PartType.decorativeLines)
                styleLable.nameText.text = "装饰线条";

            // The label container grows by styleNode (40) for this one label.
            UIStyleLabelPo(styleNode);
            // Local copy so the click handler keeps the style content present now, even if the
            // styleContent field is replaced by a later Init.
            var m_styleContent = styleContent;
            //样式标签点击方式
            styleLable.btn.onClick.AddListener(() => { OnStyleLabel(m_type, m_styleContent.attrDic, styleLable.parentTrans.gameObject, m_obj); });
        }

        //是否有添加把手按钮
        if (_mMyData.isOnhandel)
        {
            // Three conditions must hold to create the handle header: the data asks for it, none
            // exists yet, and SelectionMgr allows handles.
            if (styleBaoshouHandel == null)
            {
                if (SelectionMgr.Instance.couldAddHandle)
                {
                    GameObject baoshouHandel = Singleton<UIManager>.Instance.AddPrefabs(styleRepRectTrans, "UIStyleBashou", Vector3.one);
                    styleBaoshouHandel = baoshouHandel;
                    styleBashouTrans = baoshouHandel.GetComponent<RectTransform>();
                    UIStyleBashou baoshouItem = baoshouHandel.GetComponent<UIStyleBashou>();
                    baoshouItem.addBtn.onClick.AddListener(() =>
                    {
                        // Opens the style material window for a new handle with index 0 and no
                        // image, name or object.
                        CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(0, PartType.handle, AttrType.handle, null, null, null));
                    });
                    baoshouItem.optionBtn.onClick.AddListener(() => { CommonUtils.SetErrorLog("把手全局设置按钮"); });
                    // Kept so OnIsHandleArg can show or hide the add button.
                    styleBaoShouAdd = baoshouItem.addBtn.gameObject;
                    styleBasoshouItemTrans = baoshouItem.parentTrans;
                }
            }
        }
        //置放后如果为把手添加把手数据
        if (styleHandle != null)
        {
            // A handle placed by dragging is added as an item, and the OnIsHandle false message
            // that follows hides the add button, so only one handle item is shown.
            OnAddHandleComm(styleHandle);

            MessageInterface<MessageDef.OnIsHandle>.Dispatch(new MessageDef.OnIsHandle() { arg_ison = false });
        }
        SetSortUI();
    }
    private void OnSetSeniorSttr(ParaAttr m_paraAttrData)
    {
        // Returns without change on null data, and also when rows already exist under m_seniorObj,
        // so the rows must be destroyed before the list can be rebuilt.
        if (m_paraAttrData == null)
        {
            return;
        }
        if (m_seniorObj.transform.childCount > 0)
        {
            return;
        }
        var m_PropertyDic = m_paraAttrData.attrDic;
        // Height is the base 224 plus 30 per parameter plus 30; for example 5 parameters give 224
        // + 150 + 30 = 404. OnCleanAttibute resets it to 224.
        m_canshuObj.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 224 + m_PropertyDic.Count * 30 + 30);

        for (int i = 0; i < m_PropertyDic.Count; i++)
        {
            // Copy of the loop counter for the closures below, so each row reports its own
            // position.
            int m_index = i;
            GameObject m_obj;

            // The key list is rebuilt in each pass and indexed by i, so rows follow the
            // dictionary's key order.
            List<MessageDef.AdvParameters> m_AdvNameList = new List<MessageDef.AdvParameters>(m_PropertyDic.Keys);
            MessageDef.AdvParameters m_AdvName = m_AdvNameList[i];

            int m_CurrentValue = m_PropertyDic[m_AdvName].arg_value;
            // The enum's integer value, used both as the row object's name and to rebuild the enum
            // in the dispatched message.
            int m_name = (int)m_AdvName;
            bool m_OnLock = m_PropertyDic[m_AdvName].arg_onLock;
            // These six parameters pick from named options and get a dropdown row; every other
            // parameter gets a numeric input row.
            if (m_AdvName == MessageDef.AdvParameters.SideState
                || m_AdvName == MessageDef.AdvParameters.AdjustInLeftSide
                || m_AdvName == MessageDef.AdvParameters.AdjustInRightSide
                || m_AdvName == MessageDef.AdvParameters.CushionStructure
                || m_AdvName == MessageDef.AdvParameters.AngularLine
                || m_AdvName == MessageDef.AdvParameters.Backplane)
            {
                m_obj = Singleton<UIManager>.Instance.AddPrefabs(m_seniorObj.transform, "CabinetBody/dropItem", Vector3.zero);

                Dropdown m_dropDown = m_obj.transform.Find("Dropdown").GetComponent<Dropdown>();
                // A locked parameter is shown but cannot be changed.
                if (m_OnLock)
                {
                    m_dropDown.interactable = false;
                }
                Text t_info = m_obj.GetComponent<Text>();

                // The current value is set first and then passed again to UpdateDropDownItem along
                // with the option names for this parameter.
                m_dropDown.value = m_CurrentValue;
                if (m_AdvName == MessageDef.AdvParameters.SideState)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.SideStateNames, m_CurrentValue);
                }
                else if (m_AdvName == MessageDef.AdvParameters.AdjustInLeftSide)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.SideThicknessNames, m_CurrentValue);
                }
                else if (m_AdvName == MessageDef.AdvParameters.AdjustInRightSide)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.SideThicknessNames, m_CurrentValue);
                }
                else if (m_AdvName == MessageDef.AdvParameters.CushionStructure)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.CushionStructureNames, m_CurrentValue);
                }
                else if (m_AdvName == MessageDef.AdvParameters.AngularLine)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.AngularLineNames, m_CurrentValue);
                }
                else if (m_AdvName == MessageDef.AdvParameters.Backplane)
                {
                    CommonUtils.UpdateDropDownItem(m_dropDown, CommData.BackplaneNames, m_CurrentValue);
                }
                // arg_flag true marks a change from a dropdown; the numeric rows send false.
                m_dropDown.onValueChanged.AddListener((m_value0) =>
                {
                    m_RetainID = m_index;
                    m_dropDown.value = m_value0;
                    MessageInterface<MessageDef.ParaName>.Dispatch(new MessageDef.ParaName() { arg_parame = (MessageDef.AdvParameters)m_name, arg_value = m_value0, arg_index = m_index, arg_flag = true });
                });
            }
            else
            {
                m_obj = Singleton<UIManager>.Instance.AddPrefabs(m_seniorObj.transform, "CabinetBody/numericalItem", Vector3.zero);

                InputField m_input = m_obj.transform.Find("InputField").GetComponent<InputField>();
                if (m_OnLock)
                {
                    m_input.interactable = false;
                }
                m_input.text = m_CurrentValue.ToString();
                // Allowed range of the parameter: x is the minimum and y the maximum.
                Vector2 m_IntervalValue = m_PropertyDic[m_AdvName].arg_IntervalValue;
                int m_min = (int)m_IntervalValue.x;
                int m_max = (int)m_IntervalValue.y;
                string m_InputStr = string.Empty;
                m_input.onEndEdit.AddListener((m_str) =>
                {
                    // An empty edit sends nothing. Otherwise the value is held to the range: with
                    // min 0 and max 100, "150" becomes "100", "-5" becomes "0" and "50" stays
                    // "50".
                    if (m_str != string.Empty)
                    {
                        if (int.Parse(m_str) >= m_max)
                        {
                            m_InputStr = m_max.ToString();
                        }
                        else if (int.Parse(m_str) <= m_min)
                        {
                            m_InputStr = m_min.ToString();
                        }
                        else
                        {
                            m_InputStr = m_str;
                        }
                        m_RetainID = m_index;
                        // The box shows the clamped text, and the same text is parsed for the
                        // dispatched value.
                        m_input.text = m_InputStr;
                        MessageInterface<MessageDef.ParaName>.Dispatch(new MessageDef.ParaName() { arg_parame = (MessageDef.AdvParameters)m_name, arg_value = int.Parse(m_InputStr), arg_index = m_index, arg_flag = false });
                    }
                });
            }

            // Row objects are named by the parameter's enum number.
            m_obj.name = m_name.ToString();

            Text m_txt = m_obj.GetComponent<Text>();
            // Label text per parameter; a parameter with no case here keeps the prefab's text.
            switch (m_AdvName)
            {
                case MessageDef.AdvParameters.SideState:
                    m_txt.text = "侧边状态";
                    break;
                case MessageDef.AdvParameters.AdjustInLeftSide:
                    m_txt.text = "左侧边可调参数";
                    break;
                case MessageDef.AdvParameters.AdjustInRightSide:
                    m_txt.text = "右侧边可调参数";
                    break;
                case MessageDef.AdvParameters.LowerCabinetHeight:
                    m_txt.text = "下柜高度";
                    break;
                case MessageDef.AdvParameters.TopSealHeight:
                    m_txt.text = "顶封板高度";
                    break;
                case MessageDef.AdvParameters.CushionStructure:
                    m_txt.text = "垫板结构";
                    break;
                case MessageDef.AdvParameters.CushionHeight:
                    m_txt.text = "垫板高度";
                    break;
                case MessageDef.AdvParameters.LeftColumn:
                    m_txt.text = "左侧板避柱";
                    break;
                case MessageDef.AdvParameters.RightColumn:
                    m_txt.text = "右侧板避柱";
                    break;
                case MessageDef.AdvParameters.BothAvoidFootHeight:
                    m_txt.text = "两侧板避地脚高度";
                    break;
                case MessageDef.AdvParameters.BothAvoidFootDepth:
                    m_txt.text = "两侧板避地脚深度";
                    break;
                case MessageDef.AdvParameters.BothSidesAvoidFoot:
                    m_txt.text = "两侧板避地脚";
                    break;
                case MessageDef.AdvParameters.TopCabHeight:
                    m_txt.text = "顶柜高度";
                    break;
                case MessageDef.AdvParameters.KickingHeight:
                    m_txt.text = "踢脚高度";
                    break;
                case MessageDef.AdvParameters.AngularLine:
                    m_txt.text = "有无角线";
                    break;
                case MessageDef.AdvParameters.Backplane:
                    m_txt.text = "有无背板";
                    break;
                case MessageDef.AdvParameters.CornorCutWidth:
                    m_txt.text = "切角宽";
                    break;
                case MessageDef.AdvParameters.CornorCutDepth:
                    m_txt.text = "切角深";
                    break;
            }
            m_obj.SetActive(true);
        }
        SetSortUI();
    }
    private void OnExit(GameObject go)
    {
        // Pointer released on a slider: stops slider dispatches and reports the end of the drag.
        is_Drag = false;
        MessageInterface<MessageDef.OnEditorAttributeDrag>.Dispatch(new MessageDef.OnEditorAttributeDrag() { arg_ison = false });
    }
    private void OnEnter(GameObject go)
    {
        // Pointer pressed on a slider: later value changes of any slider now dispatch
        // OnEditorAttribute until release.
        is_Drag = true;
        MessageInterface<MessageDef.OnEditorAttributeDrag>.Dispatch(new MessageDef.OnEditorAttributeDrag() { arg_ison = true });
    }

    //属性刚开始初始化
    private void OnSetAttributeInit()
    {
        // Nothing is set up when the init data has no attribute message.
        MessageDef.OnEditorAttribute arg = _mMyData.horData;
        if (arg == null)
        {
            return;
        }
        // Cabinets listed in CabinetObjsDic take their slider ranges from CabinetInfo; other
        // objects use the message ranges, and an axis whose x equals y keeps the slider's current
        // bounds.
        if (CabinetData.CabinetObjsDic.ContainsKey(SelectionMgr.selectedObj.name))
        {
            CabinetInfo info = CabinetData.CabinetObjsDic[SelectionMgr.selectedObj.name];
            mSlider[0].maxValue = info.wMax;
            mSlider[0].minValue = info.wMin;
            mSlider[1].maxValue = info.dMax;
            mSlider[1].minValue = info.dMin;
            mSlider[2].maxValue = info.hMax;
            mSlider[2].minValue = info.hMin;
        }
        else
        {
            if (arg.arg_width.y != arg.arg_width.x)
            {
                mSlider[0].maxValue = arg.arg_width.y;
                mSlider[0].minValue = arg.arg_width.x;
            }
            if (arg.arg_depth.y != arg.arg_depth.x)
            {
                mSlider[1].maxValue = arg.arg_depth.y;
                mSlider[1].minValue = arg.arg_depth.x;
            }
            if (arg.arg_hight.y != arg.arg_hight.x)
            {
                mSlider[2].maxValue = arg.arg_hight.y;
                mSlider[2].minValue = arg.arg_hight.x;
            }
        }
        // Angle always ranges over a full turn, 0 to 360.
        mSlider[3].maxValue = 360f;
        mSlider[3].minValue = 0f;
        // arg_onLock disables all five slider and input pairs together.
        for (int i = 0; i < 5; i++)
        {
            mSlider[i].interactable = !arg.arg_onLock;
            mInput[i].interactable = !arg.arg_onLock;
        }
        SetAttributeData(arg);
    }
    //属性改变
    private void OnEditorAttributeArg(MessageDef.OnEditorAttribute arg)
    {
        // Incoming attribute changes refresh the controls through the same path as the first fill.
        SetAttributeData(arg);
    }
    //离地高度
    private void OnOffgroundArg(MessageDef.OnOffground arg)
    {
        // Skips the update if the off-ground input is missing or destroyed.
        if (mInput[4])
        {
            mInput[4].text = arg.offground.ToString();
        }
    }
    //设置属性
    private void SetAttributeData(MessageDef.OnEditorAttribute m_horData)
    {
        width = m_horData.width;
        depth = m_horData.depth;
        height = m_horData.hight;
        angle = m_horData.angle;
        offground = m_horData.offground;
        // -1 is shown as 0 off the ground.
        if (offground == -1)
        {
            offground = 0;
        }
        if (CabinetData.CabinetObjsDic.ContainsKey(SelectionMgr.selectedObj.name))
        {
            CabinetInfo info = CabinetData.CabinetObjsDic[SelectionMgr.selectedObj.name];
            // With a fixed range (min equal to max) the slider takes that fixed value; otherwise
            // the value is clamped first. For example, wMin 300 and wMax 1200 turn a width of 1500
            // into 1200 on both the slider and the box.
            if (info.wMin == info.wMax)
            {
                mSlider[0].value = info.wMin;
            }
            else
            {
                if (width < info.wMin)
                {
                    width = info.wMin;
                }
                if (width > info.wMax)
                {
                    width = info.wMax;
                }
                mSlider[0].value = width;
            }
            if (info.dMin == info.dMax)
            {
                mSlider[1].value = info.dMin;
            }
            else
            {
                if (depth < info.dMin)
                {
                    depth = info.dMin;
                }
                if (depth > info.dMax)
                {
                    depth = info.dMax;
                }
                mSlider[1].value = depth;
            }
            if (info.hMin == info.hMax)
            {
                mSlider[2].value = info.hMin;
            }
            else
            {
                if (height < info.hMin)
                {
                    height = info.hMin;
                }
                if (height > info.hMax)
                {
                    height = info.hMax;
                }
                mSlider[2].value = height;
            }
        }
        else
        {
            // Objects without cabinet info show the message values unclamped.
            mSlider[0].value = width;
            mSlider[1].value = depth;
            mSlider[2].value = height;
        }
        // Setting slider values from code raises onValueChanged, but is_Drag is false here, so no
        // OnEditorAttribute is sent back.
        mSlider[3].value = angle;
        mInput[0].text = width.ToString();
        mInput[1].text = depth.ToString();
        mInput[2].text = height.ToString();
        // Angle and off-ground are rounded to whole numbers for display by Convert.ToInt32, so
        // 89.6 shows as "90".
        mInput[3].text = Convert.ToInt32(angle).ToString();
        mInput[4].text = Convert.ToInt32(offground).ToString();
    }
    //滑动条修改属性
    private void SetAttributeSlider()
    {
        // Marks the change as coming from a slider for ClosetScale; SetAttributeInput sets it to
        // false.
        ClosetScale.isSliderChange = true;
        // Values are cut to integers by the cast, and offground is left at its default in this
        // message; arg_ison true tells receivers the source is a slider.
        MessageInterface<MessageDef.OnEditorAttribute>.Dispatch(new MessageDef.OnEditorAttribute() { arg_ison = true, width = (int)mSlider[0].value, depth = (int)mSlider[1].value, hight = (int)mSlider[2].value, angle = (int)mSlider[3].value });
    }
    //输入框修改属性
    private void SetAttributeInput()
    {
        ClosetScale.isSliderChange = false;
        // All five boxes are normalised on any single box's end of edit, so the dispatch carries a
        // full, consistent set.
        OnInputText(0);
        OnInputText(1);
        OnInputText(2);
        OnInputText(3);
        OnInputText(4);
        // OnInputText has already normalised each field to integer text, the slider's value where
        // a field was empty or not a number, so these parses succeed.
        MessageInterface<MessageDef.OnEditorAttribute>.Dispatch(new MessageDef.OnEditorAttribute() { arg_ison = false, width = int.Parse(mInput[0].text), depth = int.Parse(mInput[1].text), hight = int.Parse(mInput[2].text), angle = int.Parse(mInput[3].text), offground = int.Parse(mInput[4].text) });
    }
    //输入框设置属性
    void OnInputText(int i)
    {
        // Cabinet ranges apply only when the selected object is in CabinetObjsDic.
        bool hasInfo = CabinetData.CabinetObjsDic.ContainsKey(SelectionMgr.selectedObj.name);
        CabinetInfo info = hasInfo ? CabinetData.CabinetObjsDic[SelectionMgr.selectedObj.name] : default(CabinetInfo);
        float n;
        if (i == 4)
        {
            // Off-ground accepts a decimal, falls back to the rounded slider value when the text
            // is not a number, and is stored through CabinetData.SetOffGround before being written
            // back cut to an integer.
            if (!float.TryParse(mInput[i].text, out n)) n = Mathf.Round(mSlider[i].value);
            CabinetData.SetOffGround(SelectionMgr.selectedObj.name, n);
        }
        else
        {
            int parsed;
            // Size and angle fields are clamped to the slider range, then the first three also to
            // cabinet limits; with slider 0 to 2000 and wMax 1200, "2500" becomes 2000 and then
            // 1200, and text "abc" with the slider at 845.6 becomes 846.
            n = int.TryParse(mInput[i].text, out parsed) ? Mathf.Clamp(parsed, mSlider[i].minValue, mSlider[i].maxValue) : Mathf.Round(mSlider[i].value);
            // -1 matches no case, so objects without cabinet info, and the angle field, keep only
            // the slider clamp; the default CabinetInfo is never read.
            switch (hasInfo ? i : -1)
            {
                case 0:
                    n = n < info.wMin ? info.wMin : n;
                    n = n > info.wMax ? info.wMax : n;
                    break;
                case 1:
                    n = n < info.dMin ? info.dMin : n;
                    n = n > info.dMax ? info.dMax : n;
                    break;
                case 2:
                    n = n < info.hMin ? info.hMin : n;
                    n = n > info.hMax ? info.hMax : n;
                    break;
            }
        }
        mInput[i].text = ((int)n).ToString();
    }
    //是否把手
    private void OnIsHandPoDirArg(MessageDef.OnIsHandPoDir arg)
    {
        if (arg.arg_ison)
        {
            // Changing handle position grows or shrinks the handle section by baoshouNext (72).
            UIBaoShouPo(baoshouNext);
        }
        else
        {
            UIBaoShouPo(-baoshouNext);
        }
        SetSortUI();
    }
    //把手编辑
    private void OnEditHandle(MessageDef.OnEditHandle arg)
    {
        if (arg.arg_type == MessageDef.EditHandleType.add)
        {
            // Adding replaces any existing item: the old one is destroyed and its height removed
            // first, so the section never holds more than one.
            if (styleBasoshouItemTrans.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(styleBasoshouItemTrans.transform.GetChild(0).gameObject);
                UIBaoShouPo(-baoshouItemValue);
            }
            OnAddHandleComm(arg);

            // Hides the add button while a handle item is present.
            MessageInterface<MessageDef.OnIsHandle>.Dispatch(new MessageDef.OnIsHandle() { arg_ison = false });
        }
        else if (arg.arg_type == MessageDef.EditHandleType.delete)
        {
            // Deleting shows the add button again and removes one item's height, matching the
            // growth from OnAddHandleComm.
            MessageInterface<MessageDef.OnIsHandle>.Dispatch(new MessageDef.OnIsHandle() { arg_ison = true });
            UIBaoShouPo(-baoshouItemValue);
        }
        SetSortUI();
    }
    private GameObject OnAddHandleComm(MessageDef.OnEditHandle editHand)
    {
        // Returns null without creating a row or changing any height when handles are not allowed.
        if (!SelectionMgr.Instance.couldAddHandle)
        {
            return null;
        }
        GameObject baoshouItem = Singleton<UIManager>.Instance.AddPrefabs(styleBasoshouItemTrans, "UIStyleBaShouItem", Vector3.one);
        UIStyleBaShouItem handelClass = baoshouItem.GetComponent<UIStyleBaShouItem>();
        if (editHand.arg_rawImg != null)
        {
            handelClass.img.texture = editHand.arg_rawImg;
        }
        // The section grows by one item's height (112) for each item created.
        UIBaoShouPo(baoshouItemValue);
        // arg_position is used directly as an index into the position toggles.
        handelClass.positionTogg[(int)editHand.arg_position].isOn = true;
        int m_Angle = editHand.arg_angle;
        // 0 and 180 degrees select the first direction toggle, 90 and 270 the second; any other
        // angle leaves both as they are.
        if (m_Angle == 0 || m_Angle == 180)
        {
            handelClass.directionTogg[0].isOn = true;
        }
        else if (m_Angle == 90 || m_Angle == 270)
        {
            handelClass.directionTogg[1].isOn = true;
        }
        handelClass.arg_obj = editHand.arg_obj;
        // The two distance values fill the two position input boxes in order.
        handelClass.po_Input[0].text = editHand.arg_dist[0].ToString();
        handelClass.po_Input[1].text = editHand.arg_dist[1].ToString();
        return baoshouItem;
    }
    private void OnIsHandleArg(MessageDef.OnIsHandle arg)
    {
        if (styleBaoShouAdd != null)
        {
            // The add button is present only once the handle header exists; until then this
            // message has no effect.
            styleBaoShouAdd.gameObject.SetActive(arg.arg_ison); 
        }
    }

    /// <summary>
    /// 样式列表点击事件
    /// </summary>
    /// <param name="type">放置对象类型</param>
    /// <param name="_myDic">数据字典</param>
    /// <param name="m_StyleObj">样式父节点</param>
    /// <param name="m_obj">点击按钮</param>
    private void OnStyleLabel(PartType type, Dictionary<AttrType, AttrData> _myDic, GameObject m_StyleObj, GameObject m_obj)
    {
        UIStyleLabel m_Label = m_obj.GetComponent<UIStyleLabel>();
        // The flag starts true: the first click builds the content rows and clears it, and later
        // clicks only show or hide the rows already built.
        if (m_Label.styleLableFlag)
        {
            m_Label.styleLableFlag = !m_Label.styleLableFlag;
            List<AttrType> styNames = new List<AttrType>(_myDic.Keys);
            // Null entries are skipped, but i still advances, so each row's index and name match
            // its key's position in the dictionary.
            for (int i = 0; i < _myDic.Count; i++)
            {
                AttrType _styleType = styNames[i];
                AttrData tags = _myDic[styNames[i]];
                if (tags != null)
                {
                    GameObject m_StyleContent = Singleton<UIManager>.Instance.AddPrefabs(m_StyleObj.transform, "UIStyleContent", Vector3.one);
                    UIStyleCotent _stylecotent = m_StyleContent.GetComponent<UIStyleCotent>();
                    int index = i;
                    m_StyleContent.name = index.ToString();
                    _stylecotent.img.texture = tags.texture2D;
                    _stylecotent.nameLab.text = tags.name.ToString();
                    //点击进入其他列表时传入UI对象类型和数据字典
                    _stylecotent.btn.onClick.AddListener(() =>
                    {
                        // Drawer, handle and door styles open the goods-by-category material
                        // window with a fixed category number for each; all other types open the
                        // style material window with the row's index, image, name label and
                        // object.
                        if (_styleType == AttrType.drawerStyle)
                        {
                            string url = string.Format(script.common.IUrl.GoodsByCate, 270, string.Empty);
                            CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, _stylecotent.img, _styleType));
                        }
                        else if (_styleType == AttrType.handleStyle)
                        {
                            string url = string.Format(script.common.IUrl.GoodsByCate, 199, string.Empty);
                            CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, _stylecotent.img, _styleType));
                        }
                        else if (_styleType == AttrType.coverTheDoorStyle)
                        {
                            string url = string.Format(script.common.IUrl.GoodsByCate, 208, string.Empty);
                            CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, _stylecotent.img, _styleType));
                        }
                        else
                        {
                            CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(index, type, _styleType, _stylecotent.img, _stylecotent.nameLab, tags.obj));
                        }

                    });
                    if (_styleType == AttrType.style)
                    {
                        _stylecotent.titleLab.text = ("样式");
                    }
                    else if (_styleType == AttrType.material)
                    {
                        _stylecotent.titleLab.text = ("材质");
                    }
                    else if (_styleType == AttrType.handleStyle)
                    {
                        _stylecotent.titleLab.text = ("把手样式");
                    }
                    else if (_styleType == AttrType.drawerStyle)
                    {
                        _stylecotent.titleLab.text = ("抽屉样式");
                    }
                    else if (_styleType == AttrType.coverTheDoorStyle)
                    {
                        _stylecotent.titleLab.text = ("掩门样式");
                    }
                    else if (_styleType == AttrType.converTheDoorMaterial)
                    {
                        _stylecotent.titleLab.text = ("掩门材质");
                    }
                    else if (_styleType == AttrType.handle)
                    {
                        _stylecotent.titleLab.text = ("把手");
                    }else  if (_styleType == AttrType.doorModel)
                    {
                        _stylecotent.titleLab.text = ("门板");
                    }
                    // Each built row adds styleLabelValue (134) to both the label's parent and the
                    // label container.
                    UIStyleTransPo(m_StyleObj.transform.parent.gameObject, styleLabelValue);
                    UIStyleLabelPo(styleLabelValue);
                }
            }
        }
        else
        {
            // Rows are shown or hidden together, so the height changes by child count times 134;
            // for example 3 rows add 402 when shown and remove 402 when hidden.
            int m_StyleContentCount = m_StyleObj.transform.childCount * styleLabelValue;
            bool m_flag = !m_StyleObj.activeSelf;
            if (m_flag)
            {
                UIStyleTransPo(m_StyleObj.transform.parent.gameObject, m_StyleContentCount);
                UIStyleLabelPo(m_StyleContentCount);
            }
            else
            {
                UIStyleTransPo(m_StyleObj.transform.parent.gameObject, -m_StyleContentCount);
                UIStyleLabelPo(-m_StyleContentCount);
            }
            m_StyleObj.SetActive(m_flag);

        }
        // Layout and handle data are refreshed on every click, in both branches.
        SetSortUI();
        ClosetHandleMgr.UpdateHandleData(type);
    }

    void OnClose()
    {
        // A supplied CloseFunc replaces the default closing of this window; the style material
        // window is closed in both cases.
        if (_mMyData.CloseFunc == null)
        {
            CommInter.OnCloseWindow(PanelName.UICommonAttribute, true);
        }
        else
        {
            _mMyData.CloseFunc();
        }
        CommInter.OnCloseWindow(PanelName.UIStyleMaterial, true);
    }

    //设置
    void SetSortUI()
    {
        // The style section is reset to width 340 and zero height before CommonUtils.SizeDataUI
        // runs on it.
        styleRepRectTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(340, 0);

        CommonUtils.SizeDataUI(styleRepRectTrans);
        // Sections are re-laid out from the inside outward: labels, then the style section, then
        // the whole content.
        CommonUtils.SortUI(styleLabelTrans, 0);
        CommonUtils.SortUI(styleRepRectTrans, 0);
        CommonUtils.SortUI(contentTrans, 0);
        //滑动大小
        scrollview.content.sizeDelta = new Vector2(scrollview.content.sizeDelta.x,
            (virtualRect.sizeDelta.y + Math.Abs(virtualAccessoriesPanel.transform.localPosition.y)) + 20);
    }

    //样式标签增加
    void UIStyleLabelPo(float m_y)
    {
        // Adds m_y to the label container's height; negative values shrink it.
        Vector2 m_size = styleLabelTrans.GetComponent<RectTransform>().sizeDelta;
        styleLabelTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(m_size.x, m_size.y + m_y);
    }
    //把手
    void UIBaoShouPo(float m_y)
    {
        // Adds m_y to the handle section's height; it needs styleBashouTrans, which exists only
        // after OnDataUpdate has created the handle header.
        Vector2 m_size = styleBashouTrans.GetComponent<RectTransform>().sizeDelta;
        styleBashouTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(m_size.x, m_size.y + m_y);
    }
    void UIStyleTransPo(GameObject m_obj, float m_y)
    {
        // Adds m_y to the height of any RectTransform object.
        Vector2 m_size = m_obj.GetComponent<RectTransform>().sizeDelta;
        m_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(m_size.x, m_size.y + m_y);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Both arrays are rebuilt on each enable and filled from mObj by index, so the attribute
        // methods that use indices 0 to 4 need mObj to hold five rows.
        mSlider = new Slider[5];
        mInput = new InputField[5];
        for (int i = 0; i < mObj.Length; i++)
        {
            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            // Listeners are removed before being added, so repeated enables do not stack duplicate
            // handlers.
            mSlider[i].onValueChanged.RemoveAllListeners();
            mSlider[i].onValueChanged.AddListener((arg0) =>
            {
                if (is_Drag)
                {
                    SetAttributeSlider();
                }
            });
            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            mInput[i].onEndEdit.RemoveAllListeners();
            // Any end of edit in any box triggers a full five-box normalisation and dispatch.
            mInput[i].onEndEdit.AddListener((str) => { SetAttributeInput(); });

            UIEventTriggerListener.Get(mSlider[i].gameObject).onDown = OnEnter;
            UIEventTriggerListener.Get(mSlider[i].gameObject).onUp = OnExit;
        }
        // Unsubscribes first so that a second enable does not subscribe the same handlers twice.
        RemoveHandlers();
        MessageInterface<MessageDef.OnEditHandle>.msgHandler += OnEditHandle;
        MessageInterface<MessageDef.OnIsHandle>.msgHandler += OnIsHandleArg;
        MessageInterface<MessageDef.OnEditorAttribute>.msgHandler += OnEditorAttributeArg;
        MessageInterface<MessageDef.OnOffground>.msgHandler += OnOffgroundArg;
        MessageInterface<MessageDef.OnIsHandPoDir>.msgHandler += OnIsHandPoDirArg;
        MessageInterface<MessageDef.ChangeAdvAttr>.msgHandler += OnChangeAdvAttr;
        MessageInterface<MessageDef.EndDestroyObj>.msgHandler += OnEndDestroyObj;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes all message handlers so a destroyed panel no longer receives messages.
        RemoveHandlers();
    }

    void RemoveHandlers()
    {
        MessageInterface<MessageDef.OnEditHandle>.msgHandler -= OnEditHandle;
        MessageInterface<MessageDef.OnIsHandle>.msgHandler -= OnIsHandleArg;
        MessageInterface<MessageDef.OnEditorAttribute>.msgHandler -= OnEditorAttributeArg;
        MessageInterface<MessageDef.OnOffground>.msgHandler -= OnOffgroundArg;
        MessageInterface<MessageDef.OnIsHandPoDir>.msgHandler -= OnIsHandPoDirArg;
        MessageInterface<MessageDef.ChangeAdvAttr>.msgHandler -= OnChangeAdvAttr;
        MessageInterface<MessageDef.EndDestroyObj>.msgHandler -= OnEndDestroyObj;
    }
    //冰箱高级属性特殊处理
    void OnChangeAdvAttr(ChangeAdvAttr arg)
    {
        // Clears only the parameter rows, keeping the row just edited; m_newParaAttr is assigned
        // after this call and read by EndDestroyObj only after a one-frame wait, so the rebuild
        // uses the new set.
        OnCleanAttibute(true, m_RetainID);
        m_newParaAttr = arg.arg_attr;
    }
    void OnEndDestroyObj(EndDestroyObj arg)
    {
        SystemEvt.StartCoroutineAction(EndDestroyObj(arg.arg_index));
    }
    IEnumerator EndDestroyObj(int m_index)
    {
        // Waits one frame, so the kept row is not destroyed within the call chain started by its
        // own change event.
        yield return null;
        // When a row was kept it is now the only child, so child 0 is that row; it must go because
        // OnSetSeniorSttr returns early while any row exists.
        if ((m_index >= 0)&& m_seniorObj.transform.childCount > 0 )//改变了对象，需要删除第一个ui物体
        {
            UnityEngine.Object.DestroyImmediate(m_seniorObj.transform.GetChild(0).gameObject);
        }
        // Rebuilds the rows from the stored parameter set; a null set leaves the list empty.
        OnSetSeniorSttr(m_newParaAttr);
        SystemEvt.StopCorouttineAction(EndDestroyObj(m_index));
    }
    /// <summary>
    /// /是否只清除参数UI
    /// </summary>
    /// <param name="m_OnlyClenCanshu"></param>
    void OnCleanAttibute(bool m_OnlyClenCanshu = false,int m_index=-1)
    {

        // A full clear also resets the handle header, the stored parameter set, the style section
        // beyond its first two children and all style labels; removal runs from the last child
        // down so indices stay valid as DestroyImmediate removes each one.
        if (!m_OnlyClenCanshu)
        {
            styleBaoshouHandel = null;
            m_newParaAttr = null;
            int m_count = styleRepRectTrans.childCount;
            if (m_count > 2)
            {
                for (int i = m_count - 1; i >= 2; i--)
                {
                    UnityEngine.Object.DestroyImmediate(styleRepRectTrans.GetChild(i).gameObject);
                }
            }
            int m_count1 = styleLabelTrans.childCount;
            if (m_count1 > 0)
            {
                for (int i = m_count1 - 1; i >= 0; i--)
                {
                    UnityEngine.Object.DestroyImmediate(styleLabelTrans.GetChild(i).gameObject);
                }
            }
            // Zero size matches the additive growth that UIStyleLabelPo applies when labels are
            // built again.
            styleLabelTrans.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
       
        // Every parameter row is destroyed except the one at m_index; the default -1 keeps none.
        for (int i = m_seniorObj.transform.childCount - 1; i >= 0; i--)
        {
            if (i!= m_index)//说明不是主动改变对象名称，要求保留当前的下拉框选项
            {
                UnityEngine.Object.DestroyImmediate(m_seniorObj.transform.GetChild(i).gameObject);
            }
            // EndDestroyObj is dispatched when the loop reaches index 0, so it is sent only when
            // at least one row existed.
            if(i==0)
            {
                MessageInterface<MessageDef.EndDestroyObj>.Dispatch(new MessageDef.EndDestroyObj() { arg_index = m_index });
            }
        }
        // Back to the base height that OnSetSeniorSttr grows from.
        m_canshuObj.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 224);
    }
    /// <summary>
    /// 打开方向
    /// </summary>
    /// <param name="m_id"></param>
    void OnOpenDir(int m_id)
    {
        string m_OpenDir = null;
        // 0 to 3 map to left, right, up and down; any other id passes null to UI_OpenDoor.doorDir.
        switch (m_id)
        {
            case 0:
                m_OpenDir = "left";
                break;
            case 1:
                m_OpenDir = "right";
                break;
            case 2:
                m_OpenDir = "up";
                break;
            case 3:
                m_OpenDir = "down";
                break;
            default:
                break;
        }
        UI_OpenDoor.doorDir(m_OpenDir);
    }
}
