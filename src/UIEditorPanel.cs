/*
 * Editor panel with three toggle-switched pages of variables. Init pulls the variable messages out
 * of UIEditorPanelData. Start then builds one input row per custom variable, sizes the grid to fit
 * them and wires the toggles. Each row checks its typed value against that variable's range and
 * dispatches a CustomVariablesData message when the value fits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using script.common;
using System;

public class UIEditorPanel : UIBase
{
    public Toggle m_togg0;
    public Toggle m_togg1;
    public Toggle m_togg2;

    public GameObject[] m_toogObj;

    public GameObject m_SystemVariablesObj;
    public GameObject m_CustomVariablesObj;
    public GameObject m_IntermediateVariableObj;

    public GridLayoutGroup m_SystemGrid;
    public GridLayoutGroup m_CustomGrid;
    public GridLayoutGroup m_MiddleGrid;

    private int m_systemValue = 0;

    private int m_customValue = 0;
    private int m_intermediateValue = 0;
    UIEditorPanelData mMyData;

    MessageDef.OnSystemVariables m_systemDate;
    MessageDef.OnCustomVariables m_customVariables;

    List<MessageDef.VariablesData> m_SystemData;
    List<MessageDef.CustomVariablesData> m_CustomData;

    /// <summary>
    /// Row height and gap used to size the custom grid, so each row takes 36 units.
    /// </summary>
    int cellSize_y = 35;
    int spacing_y = 1;

    public override bool Init(UIData data)
    {
        mMyData = data as UIEditorPanelData;
        m_systemDate = mMyData.m_systemDate;
        m_customVariables = mMyData.m_customVariables;
        return true;
    }
    protected override void Start()
    {
        base.Start();
        m_CustomData = m_customVariables.arg_CustommData;
        m_customCount = m_CustomData.Count;
        for (int i = 0; i < m_customCount; i++)
        {
            AddPrefabs(m_CustomData[i].arg_Data.ToString(), m_CustomData[i].arg_Data.ToString(), m_CustomData[i].arg_value, m_CustomData[i].arg_maxValue, m_CustomData[i].arg_minValue);
        }
        // Grid height is the row count times 36; for example, 4 custom variables give 144.
        m_CustomGrid.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(m_CustomGrid.gameObject.GetComponent<RectTransform>().sizeDelta.x, m_customCount * (cellSize_y+spacing_y));

        CommonUtils.SortUI(m_SystemVariablesObj.transform);
        
        m_togg0.onValueChanged.AddListener((bool _ison) => {
            ToggToPanel(0, _ison);
        });

        m_togg1.onValueChanged.AddListener((bool _ison) => {
            ToggToPanel(1, _ison);
        });

        m_togg2.onValueChanged.AddListener((bool _ison) => {
            ToggToPanel(2, _ison);
        });

 
    }
    /// <summary>
    /// Turning a toggle on shows its page and hides every other one; turning a toggle off does
    /// nothing, because the toggle being turned on does the hiding.
    /// </summary>
    void ToggToPanel(int m_index, bool m_ison) {
        if (m_ison) {
            m_toogObj[m_index].SetActive(true);
            for (int i = 0; i < m_toogObj.Length; i++) {
                if (i != m_index) {
                    m_toogObj[i].SetActive(false);
                }
            }
        }
    }

    GameObject AddPrefabs(string m_name,   string m_mark ,float m_value, float m_maxValue, float m_minValue)
    {
        GameObject _go = Singleton<UIManager>.Instance.AddPrefabs(m_CustomGrid.transform, "EditorItem/m_editorInput", Vector3.zero);
        _go.transform.Find("m_name").GetComponent<Text>().text = m_mark;
        _go.transform.Find("m_mark").GetComponent<Text>().text = m_mark;
        InputField m_inputField = _go.transform.Find("InputField").GetComponent<InputField>();
        m_inputField.text = m_value.ToString();
        // Runs on every change, not only when editing ends, so each valid keystroke dispatches a
        // message.
        m_inputField.onValueChanged.AddListener((_value) => {
            float _parsed;
            // Text that does not parse as a number, such as an empty field, is ignored.
            if (!float.TryParse(_value, out _parsed)) {
                return;
            }
            // Both bounds are inclusive: with a range of 0 to 100, 100 is sent and 100.5 is not.
            if(_parsed >= m_minValue && _parsed <= m_maxValue) {
                // The mark was built from arg_Data.ToString() in Start and is parsed back into a
                // CustomVariables value here.
                MessageInterface<MessageDef.CustomVariablesData>.Dispatch(new MessageDef.CustomVariablesData() {
                    arg_value = _parsed,
                    arg_maxValue = m_maxValue,
                    arg_minValue = m_minValue,
                    arg_Data = (CustomVariables)Enum.Parse(typeof(CustomVariables), m_mark)
                });
            }
        });
        return _go;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
    }
    /// <summary>
    /// Number of custom rows built in Start, also used for the grid height.
    /// </summary>
    int m_customCount = 0;
}
