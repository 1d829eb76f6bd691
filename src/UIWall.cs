/*
 * Shows and edits one wall's length, height and depth in millimetres, each as a slider paired with
 * an input field. Every slider change or finished input goes through OnData. OnData clamps all
 * three values through the sliders, writes them back to the inputs and dispatches an OnwallAttr
 * message carrying the edited edge. The wall-type toggles decide which rows can be edited: length
 * is always locked, and height is editable only for a low wall. Start must build the slider and
 * input arrays before Init can refresh them, and m_flag tracks whether that has happened.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 描述：墙的属性设置面板
/// </summary>
public class UIWall : UIBase
{

    public Button closeBtn;
    public Toggle commonWallTogg;
    public Toggle bearingWallTogg;
    public Toggle lowWallTogg;

    /// <summary>
    /// 属性组件
    /// </summary>
    public GameObject[] attrObj;

    private int m_length;
    private int m_hegiht;
    private int m_depht;

    /// <summary>
    /// 滑动条
    /// </summary>
    Slider[] m_slider;
    /// <summary>
    /// 输入框
    /// </summary>
    InputField[] m_input;

    UIWallData mMyData;

    EnumList.IsWall m_isWall;

    /// <summary>
    /// 标识
    /// </summary>
    private bool m_flag;
    public UIWall()
    {
    }

    public override bool Init(UIData data)
    {
        // Stores the incoming values. The controls are refreshed here only after Start has run
        // (m_flag is set by OnInit); otherwise Start shows these values itself.
        mMyData = data as UIWallData;
        m_length = mMyData.length;
        m_hegiht = mMyData.hegiht;
        m_depht = mMyData.depht;
        m_isWall = mMyData.isWall;
        //添加组件
        UIDepth.AddComp(attrObj[2]);
        //选择墙体高度
        //拖拽搞个固定标识
        if (m_flag)
        {
            OnInit(0);
            OnInit(1);
            OnInit(2);
            OnChangeType();
        }
        return true;
    }

    protected override void Start()
    {
        base.Start();
        closeBtn.onClick.AddListener(OnClose);
        commonWallTogg.onValueChanged.AddListener(OnCommWall);
        bearingWallTogg.onValueChanged.AddListener(OnBearingWall);
        lowWallTogg.onValueChanged.AddListener(OnLowWall);

        // attrObj needs at least three entries, since OnData and OnInit index rows 0 to 2.
        int m_attr_num = attrObj.Length;
        //创建数组
        m_slider = new Slider[m_attr_num];
        m_input = new InputField[m_attr_num];

        for (int i = 0; i < m_attr_num; i++)
        {
            m_slider[i] = attrObj[i].transform.Find("Slider").GetComponent<Slider>();
            m_input[i] = attrObj[i].transform.Find("InputField").GetComponent<InputField>();

            // Ranges are in millimetres: length 0–30000, height 100–2800, depth 10–1000.
            if (i == 0)
            {
                //修改滑动坐标的区间
                m_slider[i].minValue = 0;
                m_slider[i].maxValue = 30000;
            }
            if (i == 1)
            {
                //修改滑动坐标的区间
                m_slider[i].minValue = 100;
                m_slider[i].maxValue = 2800;
            }
            if (i == 2)
            {
                //修改滑动坐标的区间
                m_slider[i].minValue = 10;
                m_slider[i].maxValue = 1000;
            }

            //输入信息
            OnInit(i);
            // Copying the name into a local inside the loop gives each lambda its own row name.
            string m_name = attrObj[i].name;
            m_slider[i].onValueChanged.RemoveAllListeners();
            m_input[i].onEndEdit.RemoveAllListeners();
            m_slider[i].onValueChanged.AddListener((float m_value) => { OnSlider(m_value, m_name); });
            m_input[i].onEndEdit.AddListener((string m_input) => { OnInput(m_input, m_name); });
        }
        OnChangeType();
    }

    private void OnInit(int i)
    {
        m_flag = true;
        if (i == 0)
        {
            m_slider[i].value = m_length;
            m_input[i].text = m_length.ToString();
        }
        else if (i == 1)
        {
            m_slider[i].value = m_hegiht;
            m_input[i].text = m_hegiht.ToString();
        }
        else if (i == 2)
        {
            m_slider[i].value = m_depht;
            m_input[i].text = m_depht.ToString();
        }
    }
    /// <summary>
    /// 属性的锁定
    /// </summary>
    /// <param name="m_index"></param>
    /// <param name="m_lock"></param>
    private void IsLock(int m_index, bool m_lock = false)
    {

        // m_lock true makes the row interactable and false disables it; disabling the height row
        // also resets it to the height from the panel data.
        m_slider[m_index].interactable = m_lock;
        m_input[m_index].interactable = m_lock;

        if (!m_lock && m_index == 1)
        {

            m_slider[m_index].value = mMyData.hegiht;
            m_input[m_index].text = mMyData.hegiht.ToString();
        }
    }
    //修改值
    private void OnInput(string arg0, string m_name)
    {
        // All three inputs are re-read, not only the edited one, and int.Parse throws
        // FormatException on text that is not a whole number.
        OnData((int)int.Parse(m_input[0].text), (int)int.Parse(m_input[1].text), (int)int.Parse(m_input[2].text), m_name);
    }

    private void OnSlider(float arg0, string m_name)
    {
        //输入框
        OnData((int)m_slider[0].value, (int)m_slider[1].value, (int)m_slider[2].value, m_name);
    }
    private void OnData(int length, int hegiht, int depht, string m_name)
    {

        // Writing to a slider clamps the value to its range, and reading it back takes the clamped
        // value; for example, a typed depth of 5 becomes 10 and a length of 40000 becomes 30000.
        m_slider[0].value = length;
        length = (int)m_slider[0].value;
        m_input[0].text = length.ToString();

        m_slider[1].value = hegiht;
        hegiht = (int)m_slider[1].value;
        m_input[1].text = hegiht.ToString();

        m_slider[2].value = depht;
        depht = (int)m_slider[2].value;
        m_input[2].text = depht.ToString();

        // The message carries all three values and the edge from the panel data;
        // EdgeUnit.OnwallAttr applies only the depth.
        MessageInterface<MessageDef.OnwallAttr>.Dispatch(new MessageDef.OnwallAttr() { arg_legth = length, arg_hegiht=hegiht, arg_depht = depht ,e=mMyData.e});
    }

    //低矮墙体
    private void OnLowWall(bool m_ison)
    {
        // Only switching a toggle on changes the type; switching it off is ignored.
        if (m_ison)
        {
            m_isWall = EnumList.IsWall.lowWall;
            OnChangeType();
        }
    }

    //承重墙
    private void OnBearingWall(bool m_ison)
    {
        if (m_ison)
        {
            m_isWall = EnumList.IsWall.bearingWall;
            OnChangeType();
        }
    }

    //普通墙
    private void OnCommWall(bool m_ison)
    {
        if (m_ison)
        {
            m_isWall = EnumList.IsWall.commWall;
            OnChangeType();
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIWall, true);
    }
    /// <summary>
    /// 切换输入
    /// </summary>
    private void OnChangeType()
    {
        // Length is always locked, while depth is never locked here and stays editable.
        IsLock(0);

        if (m_isWall == EnumList.IsWall.commWall)
        {
            commonWallTogg.isOn = true;
            IsLock(1);
        }
        else if (m_isWall == EnumList.IsWall.bearingWall)
        {
            bearingWallTogg.isOn = true;
            IsLock(1);
        }
        else if (m_isWall == EnumList.IsWall.lowWall)
        {
            lowWallTogg.isOn = true;
            // Only a low wall gets an editable height.
            IsLock(1,true);
        }

    }
}
