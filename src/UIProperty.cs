/*
 * Shows a product card with its image, name and seller, and opens the product's details page from
 * the button. Init takes the values from UIPropertyData, and Start binds them and the hover
 * handlers. Pointer enter on the background reopens this window and pointer exit closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProperty : UIBase
{
    public RawImage m_RawImg;
    public Text m_productName;
    public Text m_size;
    public Text m_sellerid;
    private UIPropertyData mMyData;
    public GameObject m_bg;
    public Button m_btn;

    Texture m_texture;
    string  m_id;

    public override bool Init(UIData data)
    {
        // Data of any other type leaves the texture and id unset.
        mMyData = data as UIPropertyData;
        if (mMyData != null)
        {
            m_texture = mMyData.m_texture;
            m_id = mMyData.m_id;
        }
        return true;
    }

    private void OnDetails()
    {
        // The stored id fills the placeholder in the details URL format.
        Application.OpenURL(string.Format(script.common.IUrl.commodityDetails, m_id));
    }

    private void OnExit(GameObject go)
    {
        CommInter.OnCloseWindow(PanelName.UIProperty, true);
    }

    private void OnEnter(GameObject go)
    {
        Message_Deal.IsCloseDetails = false;
        // Clears the details-closing flag before reopening this window while the pointer is over
        // the background.
        CommInter.OnOpenWindow(PanelName.UIProperty, null,  true);
    }

    protected override void Start()
    {
        base.Start();
        UIEventTriggerListener.Get(m_bg).onEnter = OnEnter;
        UIEventTriggerListener.Get(m_bg).onExit = OnExit;
        m_RawImg.texture = m_texture;
        m_btn.onClick.AddListener(OnDetails);
        OnInit();
    }
    private void OnInit()
    {
        if (m_bg == null)
        {
            return;
        }
        var m_value = m_bg.transform.localPosition;
        // Pins the background to y = -77, keeping its x and z.
        m_bg.transform.localPosition = new Vector3(m_value.x, -77f, m_value.z);
        m_productName.text = mMyData.m_name;
        m_size.text = string.Format("尺寸：{0}(mm)", "0x0x0");
        m_sellerid.text = string.Format("商家:{0}", mMyData.m_seller_id);
    }
}

public class UIPropertyData : UIData
{
    public string m_id;
    public Texture m_texture;
    public string m_name;
    public string m_seller_id;
    public UIPropertyData(string _id, string _name, string _seller_id, Texture _texture)
    {
        this.m_id = _id;
        this.m_name = _name;
        this.m_texture = _texture;
        this.m_seller_id = _seller_id;
    }
}
