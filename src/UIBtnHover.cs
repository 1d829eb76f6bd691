/*
 * Changes a UI control's look and its linked panel as the pointer enters and leaves it. m_Type
 * picks the behaviour: SetPnl shows or hides the panel through a gated call, SetTrue toggles it
 * directly, and none recolors the text, circle and arrow images through OnInit while the control
 * is interactable. Start caches child parts by name and the current interactable state. The
 * IsBtnInter message then repaints the control as normal or disable whenever that state has
 * changed.
 */
using UnityEngine;
using UnityEngine.UI;
using static EnumList;
using MessageDef;
using UnityEngine.EventSystems;

public class UIBtnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Text m_text;
    private Image m_img;
    public GameObject m_pnl;
    private Image m_down;
    private Button m_btn;
    private Toggle m_togg;
    /// <summary>
    /// Last seen interactable state; lets OnIsBtnInter react only to changes.
    /// </summary>
    private bool m_flag;
    public enum mType
    {
        none,//点击按钮事件
        SetPnl,
        SetTrue,
    }
    public mType m_Type;
    void Start()
    {
        // The circle and arrow images are looked up only for the none type, the only type whose
        // hover goes through OnInit.
        if (m_Type == mType.none)
        {
            Transform mi = transform.Find("Image");
            if (mi != null)//添加圆形事件
            {
                m_img = mi.GetComponent<Image>();
            }
            Transform m_d = transform.Find("m_down");//添加向下箭头事件
            if (m_d != null)
            {
                m_down = m_d.GetComponent<Image>();
            }
        }
        Transform m_t = transform.Find("Text");//添加文字事件
        if (m_t != null)
        {
            m_text = m_t.GetComponent<Text>();
        }
        // A child named Pnl overrides any panel assigned in the inspector.
        Transform m_p = transform.Find("Pnl");//添加按鈕Pnl打开事件
        if (m_p != null)
        {
            m_pnl = m_p.gameObject;
        }
        m_btn = this.gameObject.GetComponent<Button>();
        m_togg = this.gameObject.GetComponent<Toggle>();
        m_flag = OnIson();
        MessageInterface<IsBtnInter>.msgHandler += OnIsBtnInter;
    }

    void OnDestroy()
    {
        MessageInterface<IsBtnInter>.msgHandler -= OnIsBtnInter;
    }
    public void OnPointerEnter(PointerEventData eventData)//当鼠标进来
    {
        if (m_Type == mType.SetPnl)
        {
            SetPnlActive(true);
        }
        else if (m_Type == mType.SetTrue)
        {
            // SetTrue needs m_pnl, from the inspector or a Pnl child, and it skips the gate in
            // SetPnlActive.
            m_pnl.SetActive(true);
        }
        else
        {
            if (OnIson())
            {
                OnInit(BtnStatus.enter);
            }
        }
    }
    public void OnPointerExit(PointerEventData eventData)//当鼠标退出
    {
        if (m_Type == mType.SetPnl)
        {
            SetPnlActive(false);
        }
        else if (m_Type == mType.SetTrue)
        {
            m_pnl.SetActive(false);
        }
        else
        {
            if (OnIson())
            {
                OnInit(BtnStatus.exit);
            }
            // Exit hides the panel even when the control is not interactable.
            if (m_pnl != null)
            {
                m_pnl.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 这个方法实现是否显示事件状态
    /// </summary>
    private bool OnIson()
    {
        bool bl = false;
        if (m_btn)
        {
            bl = m_btn.interactable;
        }
        // With both components present the Toggle's state wins; with neither the result is false.
        if (m_togg)
        {
            bl = m_togg.interactable;
        }
        return bl;
    }
    /// <summary>
    /// 这个方法设置初始化按钮事件
    /// </summary>
    public bool OnInit(BtnStatus mbtnStatus, bool m_pnlIson = true)
    {
        // When SetHouseTips(false) returns false nothing changes, except for an object named
        // cleans, which is always processed.
        if (CommonUtils.SetHouseTips(false) == false && this.gameObject.name != "cleans")
        {
            return false;
        }
        bool ison = false;
        // Only enter shows the panel; every other status hides it.
        if (mbtnStatus == BtnStatus.enter)
        {
            ison = true;
        }
        if (m_pnl != null)
        {
            m_pnl.SetActive(ison);
        }
        if (m_text)
        {
            m_text.color = CommonUtils.GetBtnColor(mbtnStatus, CommonUtils.SetColorType.SetBlue_Black);
        }
        if (m_img)
        {
            m_img.color = CommonUtils.GetBtnColor(mbtnStatus, CommonUtils.SetColorType.SetBlue_Black);
        }
        if (m_down)
        {
            m_down.color = CommonUtils.GetBtnColor(mbtnStatus, CommonUtils.SetColorType.SetBlue_Black);
        }
        return false;
    }
    /// <summary>
    /// 这个方法设置最初按钮Pnl事件
    /// </summary>
    public void SetPnlActive(bool ison)
    {
        if (CommonUtils.SetHouseTips(false) == false && this.gameObject.name != "cleans")
        {
            return;
        }
        if (m_pnl != null)
        {
            m_pnl.SetActive(ison);
        }
    }

    private void OnIsBtnInter(IsBtnInter arg)
    {
        // Example: a button that has become non-interactable since the last message repaints once
        // with disable; later messages without a change do nothing.
        if (m_flag != OnIson())
        {
            m_flag = OnIson();
            if (m_flag)
            {
                OnInit(BtnStatus.normal);
            }
            else
            {
                OnInit(BtnStatus.disable);
            }
        }
    }
}
