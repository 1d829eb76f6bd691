/*
 * Shows a set of slider and input-box rows for one attribute type and keeps them in step with the
 * OnAttr message channel. Start binds each row in mObj to the initial values from UIAttrPartsData,
 * attaches the listeners and subscribes to OnAttr. A later Init call, once m_ison is set, rebinds
 * the ranges and values. Moving a slider dispatches every slider value with arg_ison true and the
 * panel's type. Finishing an edit clamps the boxes and dispatches the parsed box values with
 * arg_ison false, while incoming OnAttr messages overwrite the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// 参式设置
/// </summary>
public class UIAttrParts : UIBase
{
    public Text tagText;
    public GameObject[] mObj;
    private InputField[] mInput;
    private Slider[] mSlider;
    private UIAttrPartsData mMyData;
    /// <summary>
    /// Row count, taken from mObj in Start; the slider and input arrays are sized to it.
    /// </summary>
    private int m_objCount;

    /// <summary>
    /// Set at the end of Start. Init refreshes the rows only once it is true, because before that
    /// the slider and input arrays are still null.
    /// </summary>
    private bool m_ison;
    public Button closeBtn;
    private AttrNameType m_type;//首页跳进来的 id类型
    /// <summary>
    /// 控制Drag平移过滤，true执行平移操作，false不执行
    /// </summary>
    private bool is_Drag = true;
    /// <summary>
    /// If Init runs before Start the arrays do not exist yet, so m_ison guards the rebind; the
    /// title text is always set from the attribute type.
    /// </summary>
    public override bool Init(UIData data)
    {
        m_IsNull = true;
        mMyData = data as UIAttrPartsData;
        m_type = mMyData.m_type;
        if (m_ison)
        {
            OnSetAttributeInit();
        }
        tagText.text = CommonUtils.ByAttrTypeToName(m_type);
        return true;

    }

    void OnCloseClicked()
    {
        CommInter.OnCloseWindow(PanelName.UIAttrParts, true);
    }
    protected override void Start()
    {
        base.Start();
        // The data list is read by row index, so it needs at least as many entries as mObj has
        // rows.
        List<MessageDef.OnAttrData> m_horData = mMyData.m_horData.arg_AttrData;
        m_objCount = mObj.Length;
        mSlider = new Slider[m_objCount];
        mInput = new InputField[m_objCount];
        for (int i = 0; i < m_objCount; i++)
        {

            mSlider[i] = mObj[i].transform.Find("Slider").GetComponent<Slider>();
            mSlider[i].maxValue = m_horData[i].arg_maxValue;
            mSlider[i].minValue = m_horData[i].arg_minValue;
            mSlider[i].interactable = m_horData[i].arg_onLock;
            // Values are rounded to whole numbers for display, e.g. 12.6 shows as 13 on both the
            // slider and the box.
            mSlider[i].value = Mathf.Round(m_horData[i].arg_value);

            // Any slider change sends the whole set of slider values, not only the changed one,
            // unless is_Drag is false.
            mSlider[i].onValueChanged.AddListener(ml => {
                if (is_Drag)
                    SetAttributeSlider();
            });
          

            mInput[i] = mObj[i].transform.Find("InputField").GetComponent<InputField>();
            string str = Mathf.Round(m_horData[i].arg_value).ToString();
            mInput[i].text = str;
            // Ending an edit in any one box re-validates and resends all the boxes.
            mInput[i].onEndEdit.AddListener(stri => { SetAttributeInput(); });


        }
        closeBtn.onClick.AddListener(() => { OnCloseClicked(); });

        // Subscribed here and removed in OnDestroy, so a destroyed panel no longer reacts to
        // OnAttr.
        MessageInterface<MessageDef.OnAttr>.msgHandler += OnAttr_Mess;
        m_ison = true;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnAttr>.msgHandler -= OnAttr_Mess;
    }
 

    private void OnAttr_Mess(MessageDef.OnAttr arg) {
        SetAttributeData(arg.arg_AttrData);
    }
        /// <summary>
    /// 设置参式属性
    /// </summary>
    private void OnSetAttributeInit()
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
            mSlider[i].value = Mathf.Round(m_horData[i].arg_value);
            mInput[i].text = Mathf.Round(m_horData[i].arg_value).ToString();
        }
    }

    private void OnExit(GameObject go)
    {
        // While false, the slider still moves but no message is sent.
        is_Drag = false;
    }

    private void OnEnter(GameObject go)
    {
        is_Drag = true;
    }

    void SetAttributeSlider()
    {
        // Each entry carries only a value; the range and lock fields of OnAttrData are left unset.
        List<MessageDef.OnAttrData> list = new List<MessageDef.OnAttrData>(m_objCount);
        for (int i = 0; i < m_objCount; i++)
        {
            list.Add(new MessageDef.OnAttrData
            {
                arg_value = mSlider[i].value
            });
        }
        // arg_ison true marks a slider-driven update, and arg_type tells listeners which attribute
        // it belongs to.
        MessageInterface<MessageDef.OnAttr>.Dispatch(new MessageDef.OnAttr { arg_ison = true, arg_AttrData = list, arg_type = this.m_type });
    }
    /// <summary>
    /// Clamps the first three boxes before reading all of them, so it throws on a panel with fewer
    /// than three rows.
    /// </summary>
    void SetAttributeInput()
    {
        OnInputText(0);
        OnInputText(1);
        OnInputText(2);
        // The boxes are read after the clamping above, and int.Parse turns each box's text into
        // the value that is sent.
        List<MessageDef.OnAttrData> list = new List<MessageDef.OnAttrData>(m_objCount);
        for (int i = 0; i < m_objCount; i++)
        {
            list.Add(new MessageDef.OnAttrData
            {
                arg_value = int.Parse(mInput[i].text)
            });
        }
        MessageInterface<MessageDef.OnAttr>.Dispatch(new MessageDef.OnAttr{ arg_ison = false, arg_AttrData = list});
    }
    /// <summary>
    /// Clamps a typed integer into the slider's range, or restores the slider's rounded value when
    /// the text is not an integer. With a range of 0 to 100, "150" becomes "100"; "abc" with the
    /// slider at 42.4 becomes "42".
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
