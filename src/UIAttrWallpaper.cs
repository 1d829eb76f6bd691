/*
 * Drives the wallpaper attribute panel: a thumbnail and title plus slider and input-box rows kept
 * in step with the OnAttr message channel. Start builds the rows, attaches the listeners, fills
 * the rows from UIAttrWallpaperData and subscribes. Later Init calls refresh the thumbnail and,
 * once m_ison is set, the rows. Slider changes dispatch every slider value tagged with the data's
 * type, and finished edits dispatch the clamped box values. Incoming messages update the rows only
 * when they are tagged as wallpaper.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 属性墙纸
/// </summary>
public class UIAttrWallpaper : UIBase
{
    public Button closeBtn;
    public RawImage m_iconImg;
    public Text m_nameStr;
    public GameObject[] mObj;
    private InputField[] mInput;
    private Slider[] mSlider;
    private UIAttrWallpaperData mMyData;
    private int m_objCount;
    public GameObject tipsObj;
    /// <summary>
    /// Becomes true at the end of Start; until then Init skips the row refresh because the arrays
    /// are not built yet.
    /// </summary>
    bool m_ison;

    /// <summary>
    /// 控制Drag平移过滤，true执行平移操作，false不执行
    /// </summary>
    private bool is_Drag = true;
    /// <summary>
    /// The thumbnail and fixed title are set on every call, but the rows are refreshed only after
    /// Start has built them.
    /// </summary>
    public override bool Init(UIData data)
    {
        m_IsNull = true;
        mMyData = data as UIAttrWallpaperData;
        m_iconImg.texture = mMyData.m_Img;
        m_nameStr.text = "墙纸";
        if (m_ison)
        {
            OnSetAttributeInit();
        }
        return true;
    }

    protected override void Start()
    {
        base.Start();

        m_objCount = mObj.Length;
        mSlider = new Slider[m_objCount];
        mInput = new InputField[m_objCount];
        for (int i = 0; i < m_objCount; i++)
        {
            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            mSlider[i].onValueChanged.AddListener(ml =>
            {
                if (is_Drag)
                    SetAttributeSlider();
            });
             
            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            mInput[i].onEndEdit.AddListener(stri => { SetAttributeInput(); });

        }
        closeBtn.onClick.AddListener(() => { OnCloseClicked(); });
        // This runs after the listeners are attached, so setting slider values here can fire
        // onValueChanged and dispatch, as long as is_Drag is true.
        OnSetAttributeInit();

        MessageInterface<MessageDef.OnAttr>.msgHandler += OnAttr_Mess;
        m_ison = true;
    }
    

    private void OnAttr_Mess(MessageDef.OnAttr arg)
    {
        Debug.Log("ssasd");
        // Only wallpaper-tagged messages update the rows; messages of any other type are ignored.
        if (arg.arg_type == AttrNameType.wallpaper) {
            SetAttributeData(arg.arg_AttrData);
        }
           
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnAttr>.msgHandler -= OnAttr_Mess;
    }

    void OnCloseClicked()
    {
        CommInter.OnCloseWindow(PanelName.UIAttrWallpaper, true);
    }
    /// <summary>
    /// 设置参式属性
    /// </summary>
    public void OnSetAttributeInit()
    {
        List<MessageDef.OnAttrData> m_horData = mMyData.m_horData.arg_AttrData;
        for (int i = 0; i < m_horData.Count; i++)
        {
            mSlider[i].maxValue = m_horData[i].arg_maxValue;
            mSlider[i].minValue = m_horData[i].arg_minValue;
            mSlider[i].interactable = m_horData[i].arg_onLock;
        }
        SetAttributeData(m_horData);
    }
    /// <summary>
    /// 设置编辑过的值
    /// </summary>
    void SetAttributeData(List<MessageDef.OnAttrData> m_horData)
    {
        for (int i = 0; i < m_horData.Count; i++)
        {
            // As in the parts panel, values are rounded for the input box.
            mSlider[i].value = m_horData[i].arg_value;
            // Skips any row whose input field is missing or destroyed, using Unity's object truth
            // test.
            if(mInput[i])
                mInput[i].text = Mathf.RoundToInt(m_horData[i].arg_value).ToString();
        }
    }
    void SetAttributeSlider()
    {
        List<MessageDef.OnAttrData> list = new List<MessageDef.OnAttrData>(m_objCount);
        for (int i = 0; i < m_objCount; i++)
        {
            list.Add(new MessageDef.OnAttrData
            {
                arg_value = mSlider[i].value
            });
        }
        // The type tag comes from the panel data rather than a field of the panel.
        MessageInterface<MessageDef.OnAttr>.Dispatch(new MessageDef.OnAttr { arg_ison = true, arg_AttrData = list, arg_type = mMyData.m_type });
    }
    /// <summary>
    /// Same rule as the parts panel: three rows are clamped before every box is read.
    /// </summary>
    void SetAttributeInput()
    {
        OnInputText(0);
        OnInputText(1);
        OnInputText(2);
        List<MessageDef.OnAttrData> list = new List<MessageDef.OnAttrData>(m_objCount);
        for (int i = 0; i < m_objCount; i++)
        {
            list.Add(new MessageDef.OnAttrData
            {
                arg_value = int.Parse(mInput[i].text)
            });
        }
        MessageInterface<MessageDef.OnAttr>.Dispatch(new MessageDef.OnAttr { arg_ison = false, arg_AttrData = list });
    }
    /// <summary>
    /// Same clamp-or-restore rule as the parts panel, e.g. with a range of 10 to 50, "5" becomes
    /// "10".
    /// </summary>
    void OnInputText(int i)
    {
        float m_min = mSlider[i].minValue;
        float m_max = mSlider[i].maxValue;

        int parsed;
        float m_val = int.TryParse(mInput[i].text, out parsed) ? Mathf.Clamp(parsed, m_min, m_max) : Mathf.Round(mSlider[i].value);
        mInput[i].text = ((int)m_val).ToString();
    }
}
