/*
 * Edits a hole's width, height and arc through three slider and input-field pairs and sends each
 * change out through ClickHole.action. Start finds each pair under attrObj, sets its range, fills
 * it from the stored values and then adds listeners. Init stores the values from UIHoleData and,
 * once Start has built the arrays, refills the controls. Every edit goes through OnData, which
 * clamps all three values, writes them back to both controls and sends them scaled by 1/1000.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 挖洞
/// </summary>
public class UIHoleAtt : UIBase
{
    public Button closeBtn;
    public GameObject[] attrObj;

    private float m_width, m_hight, m_arc;
    private Slider[] m_slider;
    private InputField[] m_input;
    UIHoleData mMyData;


    DWinfo dWinfo;
    public override bool Init(UIData data)
    {
        // Expects UIHoleData; any other UIData leaves mMyData null and the next line throws.
        mMyData = data as UIHoleData;
        m_width = mMyData.width;
        m_hight = mMyData.hight;
        m_arc =mMyData.arc;
        dWinfo = mMyData.dWinfo;
        // Init can run before Start, when the arrays are still null; in that case Start applies
        // the stored values itself.
        if(m_slider!=null&& m_input!=null)
        {
            for (int i = 0; i < attrObj.Length; i++)
            {
                OnInit(i);
            }
        }
        return true;
    }

    protected override void Start()
    {
        base.Start();
        closeBtn.onClick.AddListener(OnClose);
        int lenght = attrObj.Length;
        m_slider = new Slider[lenght];
        m_input = new InputField[lenght];
        for (int i = 0; i < lenght; i++)
        {
            m_slider[i] = attrObj[i].transform.Find("Slider").GetComponent<Slider>();
            m_input[i] = attrObj[i].transform.Find("InputField").GetComponent<InputField>();

            // Index 0 is width (100–3000), 1 is height (100–2800) and 2 is arc (0–499); OnData
            // clamps to these same ranges.
            if (i == 0)
            {
                m_slider[i].minValue = 100;
                m_slider[i].maxValue = 3000;
            }
            if (i == 1)
            {
                m_slider[i].minValue = 100;
                m_slider[i].maxValue = 2800;
            }
            if (i == 2)
            {
                m_slider[i].minValue = 0;
                m_slider[i].maxValue = 499;
            }
            // Values are filled in before the listeners are attached, so the first fill triggers
            // no OnData.
            OnInit(i);
            string m_name = attrObj[i].name;
            m_slider[i].onValueChanged.RemoveAllListeners();
            m_input[i].onEndEdit.RemoveAllListeners();
            m_slider[i].onValueChanged.AddListener((m_value) => { OnSlider(m_value, m_name); });
            m_input[i].onEndEdit.AddListener((m_input) => { OnInput(m_input, m_name); });
        }
    }
    void OnInit(int i)
    {
        m_flag = true;
        if (i == 0)
        {
            m_slider[i].value = m_width;
            m_input[i].text = m_width.ToString();
        }
        else if (i == 1)
        {
            m_slider[i].value = m_hight;
            m_input[i].text = m_hight.ToString();
        }
        else if (i == 2)
        {
            m_slider[i].value = m_arc;
            m_input[i].text = m_arc.ToString();
        }
    }
    bool m_flag;
    void OnInput(string arg0, string m_name)
    {
        // Finishing an edit in any field reparses all three fields; non-numeric text makes
        // int.Parse throw.
        OnData(int.Parse(m_input[0].text), int.Parse(m_input[1].text), int.Parse(m_input[2].text), m_name);
    }
    void OnSlider(float arg0, string m_name)
    {
        OnData((int)m_slider[0].value, (int)m_slider[1].value, (int)m_slider[2].value, m_name);
    }
    void OnData(int width, int hight, int arc, string m_name)
    {
        width = Mathf.Clamp(width, (int)m_slider[0].minValue, (int)m_slider[0].maxValue);
        hight = Mathf.Clamp(hight, (int)m_slider[1].minValue, (int)m_slider[1].maxValue);
        arc = Mathf.Clamp(arc, (int)m_slider[2].minValue, (int)m_slider[2].maxValue);
        m_slider[0].value = width;
        m_input[0].text =width.ToString();
        m_slider[1].value = hight;
        m_input[1].text = hight.ToString();
        m_slider[2].value = arc;
        m_input[2].text = arc.ToString();
        // Values are divided by 1000, e.g. a width of 1200 and an arc of 50 are sent as 1.2 and
        // 0.05; a typed width of 5000 is first clamped to 3000 and sent as 3.
        ClickHole.action(new MessageDef.OnHoleAttr { arg_width = width / 1000f, arg_hight = hight / 1000f, arg_arc = arc / 1000f ,dWinfo=dWinfo});
    }

    void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIHoleAtt, true);
    }
}
