/*
 * Edits one selected object's width, depth, height, angle and off-ground value through five slider
 * and input pairs, indexed 0 to 4 in that order. Init takes the object and its limits from
 * UIProductData, and Start builds the control arrays from mObj, wires the controls and subscribes
 * to three message types. Slider changes are sent as OnYZAttribute only while a slider is held,
 * which OnEnter and OnExit announce through OnYZAttributeDrag messages that this class also
 * receives. Typed values are clamped and sent when editing ends, incoming messages update the
 * controls, and OnRestore resets the object.
 */
using System;
using DG.Tweening;
using LitJson;
using script.common;
using UnityEngine;
using UnityEngine.UI;

public class UIProduct : UIBase
{
    public Button m_changeBtn;
    public Button closeBtn;
    public Button m_restoreBtn;
    public Button m_XiangqingBtn;
    public Toggle m_togg;
    public GameObject[] mObj;
    /// <summary>
    /// Built in Start from mObj in the order width, depth, height, angle, off-ground; mObj needs
    /// these five entries because the setup code indexes 0 to 4.
    /// </summary>
    Slider[] mSlider;
    InputField[] mInput;
    /// <summary>
    /// True only between pointer down and up on a slider, as set by OnYZAttributeDragArg; it keeps
    /// values written by code from being sent back out.
    /// </summary>
    bool is_Drag;

    float width, depth, hight;
    float angle, offground;
    static Slider jiaodu;
    JsonData jsonData;
    static Slider lidi;

    /// <summary>
    /// Whole-number slider limits from Init, with x the minimum and y the maximum.
    /// </summary>
    Vector2 m_hegihtV2;
    Vector2 m_widthV2;
    Vector2 m_depthV2;
    Vector2 m_offGroundV2;

    /// <summary>
    /// Range spans of width, depth and height, used to scale proportional drags.
    /// </summary>
    float m_widthValue;
    float m_depthValue;
    float m_hegihtValue;

    /// <summary>
    /// Captured in Init and used by OnRestore; m_size holds width, height and depth in x, y and z.
    /// </summary>
    Vector3 m_size;
    float m_angel;
    float m_offground;
    bool m_onLock;

    /// <summary>
    /// Index of the slider being held, or -1 when none is.
    /// </summary>
    int m_id=-1;

    script.common.CurrentGoodInfo m_info;

    /// <summary>
    /// 标记加载窗口一揽子变化；
    /// </summary>
    bool m_flag;
    UIProductData _mMyData;
    /// <summary>
    /// In OPEN mode, dragging width, depth or height moves the other two with it; m_togg switches
    /// the mode.
    /// </summary>
    SampleScale sType = SampleScale.CLOSE;
    enum SampleScale
    {
        OPEN = 0,
        CLOSE = 1,
    }
    enum UIType
    {
        slider = 0,
        inputfield = 1,
        toggle = 2,
        button = 3
    }
    public MessageDef.OnYZAttribute horData;
    GameObject curObj_;
    public override bool Init(UIData data)
    {

        _mMyData = data as UIProductData;
        horData = _mMyData.horData;
        m_size = new Vector3(horData.width, horData.hight, horData.depth);
        curObj_ = _mMyData.curObj_;
        m_angel = horData.angle;
        m_offground = horData.offground;
        m_onLock = horData.arg_onLock;
        // Limits are rounded inward so the range holds only whole values inside the given one; for
        // example 100.4 to 250.7 becomes 101 to 250.
        m_widthV2 = new Vector2(Mathf.CeilToInt(horData.arg_width.x), Mathf.FloorToInt(horData.arg_width.y));
        m_hegihtV2 = new Vector2(Mathf.CeilToInt(horData.arg_hight.x), Mathf.FloorToInt(horData.arg_hight.y));
        m_depthV2 = new Vector2(Mathf.CeilToInt(horData.arg_depth.x), Mathf.FloorToInt(horData.arg_depth.y));

        m_offGroundV2 = new Vector2(Mathf.CeilToInt(horData.arg_offground.x), Mathf.FloorToInt(horData.arg_offground.y));
        // Before Start has run, the control arrays do not exist, so InitData defers and Start
        // applies the data itself.
        InitData();

        // Spans use the rounded limits; for example 250 - 101 = 149.
        m_widthValue = m_widthV2.y - m_widthV2.x;
        m_depthValue = m_depthV2.y - m_depthV2.x;
        m_hegihtValue = m_hegihtV2.y - m_hegihtV2.x;
        SelectModelInfo(_mMyData.curObj_);
        return true;
    }

    void InitData()
    {
        // m_flag is set only in Start, so this runs only when Init comes after the controls exist,
        // as when the panel is given another object.
        if (m_flag)
        {
            OnSetAttributeInit();
        }
    }
    void OnSetAttributeInit()
    {
        // Without data the controls keep their current limits and values.
        if (horData == null)
        {
            return;
        }
        mSlider[0].maxValue = m_widthV2.y;
        mSlider[0].minValue = m_widthV2.x;

        mSlider[1].maxValue = m_depthV2.y;
        mSlider[1].minValue = m_depthV2.x;

        mSlider[2].maxValue = m_hegihtV2.y;
        mSlider[2].minValue = m_hegihtV2.x;

        mSlider[4].maxValue = m_offGroundV2.y;
        mSlider[4].minValue = m_offGroundV2.x;

        // Angle always uses a fixed 0 to 360 range.
        mSlider[3].maxValue = 360;
        mSlider[3].minValue = 0;
        for (int i = 0; i < 5; i++)
        {
            // A locked object gets read-only controls.
            mSlider[i].interactable = !m_onLock;
            mInput[i].interactable = !m_onLock;
        }
        SetAttributeData(horData);
    }
    void SetAttributeData(MessageDef.OnYZAttribute m_horData)
    {
        width = m_horData.width; depth = m_horData.depth; hight = m_horData.hight; angle = m_horData.angle; offground = m_horData.offground;
        // These writes fire the sliders' change handlers, but unless a slider is held is_Drag is
        // false and no message is sent.
        mSlider[0].value = width;
        mSlider[1].value = depth;
        mSlider[2].value = hight;
        mSlider[3].value = angle;
        mSlider[4].value = offground;

        mInput[0].text = width.ToString();
        mInput[1].text = depth.ToString();
        mInput[2].text = hight.ToString();
        mInput[3].text = angle.ToString();
        mInput[4].text = offground.ToString();
    }
    private void OnYZAttribute(MessageDef.OnYZAttribute arg)
    {
        SetAttributeData(arg);
    }

    protected override void Start()
    {
        base.Start();
        // Set first so that a later Init applies its data straight away.
        m_flag = true;
        // The handlers are static, so OnDestroy removes these three again.
        MessageInterface<MessageDef.OnYZAttribute>.msgHandler += OnYZAttribute;
        MessageInterface<MessageDef.OnProductAttr>.msgHandler += OnProductAttrArg;
        MessageInterface<MessageDef.OnYZAttributeDrag>.msgHandler += OnYZAttributeDragArg;
        closeBtn.onClick.AddListener(OnClose);
        m_changeBtn.onClick.AddListener(OnChange);
        m_restoreBtn.onClick.AddListener(OnRestore);
        UIEventTriggerListener.Get(m_XiangqingBtn.gameObject).onEnter = OnXiangQingEnter;
        UIEventTriggerListener.Get(m_XiangqingBtn.gameObject).onExit = OnXiangQingExit;
        // The mode starts as CLOSE whatever the toggle first shows; later toggle changes switch
        // it.
        ToggleManager(m_togg, false);
        m_togg.onValueChanged.AddListener(delegate (bool ison)
        {
            ToggleManager(m_togg, ison);
        });
        mSlider = new Slider[5];
        mInput = new InputField[5];
        for (int i = 0; i < mObj.Length; i++)
        {
            // Copy of i for the closures below; capturing i itself would give every handler the
            // loop's final value.
            int index = i;
            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            mSlider[i].onValueChanged.AddListener(delegate (float arg0)
            {
                // Only changes made while a slider is held are sent.
                if (is_Drag)
                {
                    float m_double = 0f;
                    if (sType == SampleScale.OPEN)
                    {
                        float m_width = mSlider[0].value;
                        float m_depth = mSlider[1].value;
                        float m_height = mSlider[2].value;

                        // Proportional drag: the held slider's position as a fraction of its range
                        // moves the other two to the same fraction of theirs, rounded up. With
                        // width 100 to 300, depth 50 to 150 and height 200 to 400, width 150 gives
                        // 50 / 200 = 0.25, depth ceil(50 + 25) = 75 and height ceil(200 + 50) =
                        // 250.
                        if(m_id==0)
                        {
                            m_width = arg0;
                            float m_divide = Math.Abs(m_width - m_widthV2.x);
                            m_double = m_divide / m_widthValue;
                            m_depth = Mathf.CeilToInt(m_depthV2.x + m_double * m_depthValue);
                            m_height = Mathf.CeilToInt(m_hegihtV2.x + m_double * m_hegihtValue);
                            m_width = arg0;
                        }
                        else if(m_id==1)
                        {
                            m_depth = arg0;
                            float m_divide = Math.Abs(m_depth - m_depthV2.x);
                            m_double = m_divide / m_depthValue;
                            m_width = Mathf.CeilToInt(m_widthV2.x + m_double * m_widthValue);
                            m_height = Mathf.CeilToInt(m_hegihtV2.x + m_double * m_hegihtValue);
                        }
                        else if(m_id==2)
                        {
                            m_height = arg0;
                            float m_divide = Math.Abs(m_height - m_hegihtV2.x);
                            m_double = m_divide / m_hegihtValue;
                            m_width = Mathf.CeilToInt(m_widthV2.x + m_double * m_widthValue);
                            m_depth = Mathf.CeilToInt(m_depthV2.x + m_double * m_depthValue);
                        }
                        // Writing the other sliders below fires their handlers too. Their index is
                        // not m_id, so those calls do nothing, and only the held slider's handler
                        // clamps and sends.
                        if (index == m_id)
                        {
                            if (m_width > m_widthV2.y)
                            {
                                m_width = m_widthV2.y;
                            }
                            else if (m_width < m_widthV2.x)
                            {
                                m_width = m_widthV2.x;
                            }
                            if(m_depth > m_depthV2.y)
                            {
                                m_depth = m_depthV2.y;
                            }
                            else if(m_depth < m_depthV2.x)
                            {
                                m_depth = m_depthV2.x;
                            }
                            if(m_height>m_hegihtV2.y)
                            {
                                m_height = m_hegihtV2.y;
                            }
                            else if(m_height<m_hegihtV2.x)
                            {
                                m_height = m_hegihtV2.x;
                            }
                            mSlider[0].value = m_width;
                            mSlider[1].value = m_depth;
                            mSlider[2].value = m_height;
                            SetAttributeSlider();
                        }
                    }
                    else
                    {
                        // Without the lock, any slider change during a drag is sent as it is.
                        SetAttributeSlider();
                    }
                }
            });

            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            mInput[i].onEndEdit.AddListener(delegate (string str)
            {
                SetAttributeInput();
            });
            // Pointer down and up send drag messages, which OnYZAttributeDragArg turns into m_id
            // and is_Drag.
            UIEventTriggerListener.Get(mSlider[i].gameObject).onDown = delegate (GameObject go)
            {
                OnEnter(go, index);
            };
            UIEventTriggerListener.Get(mSlider[i].gameObject).onUp = OnExit;

        }
        // Applies data from an Init that ran before the arrays existed.
        OnSetAttributeInit();
        RecommendGoods.instance.Recommend(transform, 0);
    }
    private void OnYZAttributeDragArg(MessageDef.OnYZAttributeDrag arg)
    {
        m_id = arg.arg_id;
        is_Drag = arg.arg_ison;
    }
    /// <summary>
    /// The key jiaodu updates the angle controls; every other key updates the off-ground controls.
    /// </summary>
    void OnProductAttrArg(MessageDef.OnProductAttr arg)
    {
        float m_offground = arg.arg_value;
        if (arg.arg_str == "jiaodu")
        {
            mSlider[3].value = m_offground;
            mInput[3].text = m_offground.ToString();
        }
        else
        {
            mSlider[4].value = m_offground;
            mInput[4].text = m_offground.ToString();
        }
    }
    /// <summary>
    /// Without a ModelInfo the name, image and json stay as they were; OnXiangQingEnter checks json
    /// and info for null.
    /// </summary>
    public void SelectModelInfo(GameObject obj)
    {
        if (obj.GetComponent<ModelInfo>() == null)
        {
            return;
        }
        m_info = obj.GetComponent<ModelInfo>().info;
        script.common.CurrentGoodInfo infoData = m_info;
        jsonData = infoData.json;
        string m_name = (string)infoData.json["name"].ToString();
        transform.Find("bg/Bg/Text").GetComponent<Text>().text = m_name;
        transform.Find("bg/m_name").GetComponent<Text>().text = m_name;
        transform.Find("bg/Bg/shangpin").GetComponent<RawImage>().texture = infoData.m_texture;
    }
    void SetAttributeSlider()
    {
        // Values are truncated to whole numbers; arg_ison is true here and false in
        // SetAttributeInput.
        MessageInterface<MessageDef.OnYZAttribute>.Dispatch(new MessageDef.OnYZAttribute
        {
            arg_ison = true,
            curObj_ = curObj_,
            width = (int)mSlider[0].value,
            depth = (int)mSlider[1].value,
            hight = (int)mSlider[2].value,
            angle = (int)mSlider[3].value,
            offground = (int)mSlider[4].value
        });
    }
    void SetAttributeInput()
    {
        // Every field is clamped before dispatch, so editing one field also normalises the others.
        // A non-numeric entry falls back to the slider's current value.
        OnInputText(0);
        OnInputText(1);
        OnInputText(2);
        OnInputText(3);
        OnInputText(4);
        // int.Parse cannot fail here because OnInputText has rewritten each text as a whole
        // number.
        MessageInterface<MessageDef.OnYZAttribute>.Dispatch(new MessageDef.OnYZAttribute
        {
            arg_ison = false,

            curObj_ = curObj_,
            width = int.Parse(mInput[0].text),
            depth = int.Parse(mInput[1].text),
            hight = int.Parse(mInput[2].text),
            angle = int.Parse(mInput[3].text),
            offground = int.Parse(mInput[4].text)
        });
    }
    /// <summary>
    /// Clamps input i to its slider's range and rewrites it as a truncated whole number. With a
    /// range of 101 to 250, 300.6 becomes 250; text that is not a number, with the slider at 180.5,
    /// becomes 180.
    /// </summary>
    void OnInputText(int i)
    {
        float m_parsed;
        if (!float.TryParse(mInput[i].text, out m_parsed))
        {
            m_parsed = mSlider[i].value;
        }
        float m_width = Mathf.Clamp(m_parsed, mSlider[i].minValue, mSlider[i].maxValue);
        mInput[i].text = ((int)m_width).ToString();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnProductAttr>.msgHandler -= OnProductAttrArg;
        MessageInterface<MessageDef.OnYZAttribute>.msgHandler -= OnYZAttribute;
        MessageInterface<MessageDef.OnYZAttributeDrag>.msgHandler -= OnYZAttributeDragArg;
    }
    void ToggleManager(Toggle _toggle, bool m_flag)
    {
        if (m_flag)
        {
            sType = SampleScale.OPEN;//开灵动锁；
        }
        else
        {
            sType = SampleScale.CLOSE;//关灵动锁；
        }
    }
    /// <summary>
    /// Pointer up ends the drag for any slider, so is_Drag becomes false and m_id goes back to -1.
    /// </summary>
    void OnExit(GameObject go)
    {
        MessageInterface<MessageDef.OnYZAttributeDrag>.Dispatch(new MessageDef.OnYZAttributeDrag
        {
            arg_ison = false,
            arg_id = -1
        });
    }
    void OnEnter(GameObject go, int m_index)
    {
        MessageInterface<MessageDef.OnYZAttributeDrag>.Dispatch(new MessageDef.OnYZAttributeDrag
        {
            arg_ison = true,
            arg_id = m_index
        });
    }
    void OnChange()
    {
        RecommendGoods.instance.Recommend(transform, -1);
    }
    private DWinfo dWinfo;

    void OnRestore()
    {
        // Objects whose grandparent's name contains Door&Window are reset to per-name defaults;
        // others get their captured size and angle and an off-ground value of zero.
        if (curObj_.transform.parent.parent!=null&&curObj_.transform.parent.parent.name.Contains("Door&Window"))
        {
            dWinfo = curObj_.GetComponent<TuoDongWindow>().dwinfo;
            dWinfo.SetLength(GetKuanDu(dWinfo.name));
            dWinfo.SetHeightDoor(GetHeightDoor(dWinfo.name),dWinfo.name);
            dWinfo.SetPos(GetLiDi(dWinfo.name),dWinfo.name);
            // Defaults are scaled by 1000 for the sliders, so 0.98 becomes 980; unless a slider is
            // held, these writes only update the display.
            mSlider[0].value = GetKuanDu(dWinfo.name) * 1000;
            mSlider[2].value = GetHeightDoor(dWinfo.name) * 1000;
            mSlider[4].value = GetLiDi(dWinfo.name) * 1000;
            dWinfo.CalcHole(dWinfo.curAttach, dWinfo.curAttach);
        }
        else
        {
            // The object is changed directly; the slider and text writes below only bring the
            // controls in line with it.
            curObj_.transform.localScale = Vector3.one;
            Vector3 m_eulers = curObj_.transform.eulerAngles;
            curObj_.transform.eulerAngles = new Vector3(m_eulers.x, m_angel, m_eulers.z);
            curObj_.transform.position = new Vector3(curObj_.transform.position.x, 0, curObj_.transform.position.z);
            mSlider[0].value = m_size.x;
            mSlider[1].value = m_size.z;
            mSlider[2].value = m_size.y;
            mSlider[3].value = m_angel;
            // Off-ground is reset to 0, which also overwrites the value captured in Init.
            mSlider[4].value = m_offground=0;
            OperateTool.UpdateTool(curObj_.transform);

            mInput[0].text = m_size.x.ToString();
            mInput[1].text = m_size.z.ToString();
            mInput[2].text = m_size.y.ToString();
            mInput[3].text = m_angel.ToString();
            mInput[4].text = m_offground.ToString();
        }

    }


    void OnClose()
    {
        SelecteUtil.UnSelecteAll();
        curObj_ = null;
        CommInter.OnCloseWindow(PanelName.UIProduct);
    }

    void OnCloseObj()
    {
        if(Message_Deal.IsCloseDetails)
        CommInter.OnCloseWindow(PanelName.UIProperty);
    }
    /// <summary>
    /// Hovering the details button opens the property window for this product and sets the flag
    /// that OnCloseObj checks.
    /// </summary>
    void OnXiangQingEnter(GameObject go)
    {
        if (jsonData == null || m_info == null)
        {
            return;
        }
        Message_Deal.IsCloseDetails=true;
        CommInter.OnOpenWindow(PanelName.UIProperty,new UIPropertyData(jsonData["id"].ToString(), jsonData["name"].ToString(),
                jsonData["seller_id"].ToString(), m_info.m_texture));
    }
    void OnXiangQingExit(GameObject go)
    {
        // Fades the background image to full opacity over half a second, then closes the property
        // window if Message_Deal.IsCloseDetails is still true.
        gameObject.transform.Find ("bg").GetComponent<UnityEngine.UI.Image> ().DOFade (1, 0.5f).OnComplete (OnCloseObj);
    }
    //获取门的默认高度
    float GetHeightDoor(string name)
    {
        // Names not listed return 0.
        switch (name)
        {
            case "dkm(Clone)":
                return 2.5f;
            case "skm(Clone)":
                return 2.27f;
            case "ym(Clone)":
                return 2.3f;
            case "nw(Clone)":
                return 1.24f;
            case "pw(Clone)":
                return 2.0f;
            case "ld(Clone)":
                return 2.3f;
        }
        return 0;
    }
    //获取默认离地高度
    float GetLiDi(string name)
    {
        switch (name)
        {
            case "dkm(Clone)":
                return 0.01f;
            case "skm(Clone)":
                return 0.01f;
            case "ym(Clone)":
                return 0.01f;
            case "nw(Clone)":
                return 1f;
            case "pw(Clone)":
                return 0.5f;
            case "ld(Clone)":
                return 0.01f;
        }
       
        return 0;
    }
    /// <summary>
    /// Default width for each door or window clone name; as in the other two tables, names not
    /// listed return 0.
    /// </summary>
    float GetKuanDu(string name)
    {
        switch (name)
        {
            case "dkm(Clone)":
                return  0.98f;
            case "skm(Clone)":
                return 1.884f;
            case "ym(Clone)":
                return 1.82f;
            case "ld(Clone)":
                return 3.36f;
            case "nw(Clone)":
                return 0.9f;
            case "pw(Clone)":
                return 2.84f;
        }
        return 0;
    }
}
/// <summary>
/// Opening data for UIProduct. Init reads horData without a null check, so it must be passed even
/// though the parameter defaults to null.
/// </summary>
public class UIProductData:UIData
{
    public GameObject curObj_;
    public MessageDef.OnYZAttribute horData;
    public UIProductData(GameObject obj_, MessageDef.OnYZAttribute _horData = null)
    {
        horData = _horData;
        curObj_ = obj_;
    }
}
