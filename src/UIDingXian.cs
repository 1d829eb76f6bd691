/*
 * Panel that generates one of two line kinds, jiaoxian or dingxian. Init takes the mode from
 * UIXianData. Start fills the labels and preview images for that mode and wires the buttons. The
 * chosen style ID lives in m_dingxianID: it is seeded from CommData and replaced whenever an
 * OnTaimainData message of type dingxian arrives. Confirming copies the material texture and that
 * ID into BoardBlockGen's static fields, starts the matching generation coroutine, and then closes
 * through the same path as Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIDingXian : UIBase
{
    public Text m_text;
    public Text m_topText;
    public Button moreBtn;
    public Button packUpBtn;
    public Button closeBtn;
    public Button sureBtn;
    public Button cancelBtn;
    public GameObject mCanshuObj;
    public RectTransform m_bg;
    public InputField[] m_input;
    public Toggle toggBtn, toggBtn2;

    /// <summary>
    /// Expanded and collapsed background sizes; only the height differs, 580 against 410.
    /// </summary>
    Vector2 allV2 = new Vector2(522, 580);
    Vector2 halfV2 = new Vector2(522, 410);
    UIXianData mMyData;
    EnumList.IsXian m_xian;
    public Button materialBtn;                     //材质
    public Button styleBtn;
    RawImage materialImg;
    RawImage styleImg;
    Texture2D texture2d;
    int m_dingxianID;
    public override bool Init(UIData data)
    {
        mMyData = data as UIXianData;
        m_xian = mMyData.m_isXian;
        return true;
    }
    protected override void Start()
    {
        base.Start();
        materialImg = materialBtn.transform.Find("Image").GetComponent<RawImage>();
        styleImg = styleBtn.transform.Find("Image").GetComponent<RawImage>();
        OnData();
        packUpBtn.onClick.AddListener(OnPackUp);
        moreBtn.onClick.AddListener(OnMore);
        closeBtn.onClick.AddListener(OnCancel);
        sureBtn.onClick.AddListener(OnSure);
        cancelBtn.onClick.AddListener(OnCancel);

        for (int i = 0; i < m_input.Length; i++)
        {
            m_input[i].onEndEdit.AddListener((

                (string str)=> 
                {
                })
            );
        }

        materialBtn.onClick.AddListener(OnMaterial);
        styleBtn.onClick.AddListener(OnStyle);

        // Removed again in OnDestroy so the static handler stops calling this panel once it is
        // destroyed.
        MessageInterface<MessageDef.OnTaimainData>.msgHandler += OnDianxian;

    }

    void OnDianxian(MessageDef.OnTaimainData arg)
    {
        // Only dingxian-type messages update the ID, whichever mode this panel is in.
        if(arg.arg_type == AttrType.dingxian)
        {
            m_dingxianID = arg.arg_id;
        }
    }

    void OnData()
    {
        FunctionInterFace.LoadMapImg(materialImg, CommData.MuzhiMaterialID);
        // Each mode seeds its own style ID and labels; for any other mode they are left unchanged,
        // and the style preview loads with whatever ID is held.
        if(m_xian == EnumList.IsXian.jiaoxian)
        {
            m_dingxianID = CommData.JiaoxianID;
            m_text.text = "脚线";
            m_topText.text = "生成脚线";
        }
        else if(m_xian == EnumList.IsXian.dingxian)
        {
            m_dingxianID = CommData.DingXianID;
            m_text.text = "顶线";
            m_topText.text = "生成顶线";
        }
        CommInter.OnLoadImg(styleImg, m_dingxianID);
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    void OnCancel()
    {
        mMyData.OnCancel?.Invoke();
        CommInter.OnCloseWindow(PanelName.UIDingXian);
    }
    /// <summary>
    /// 生成界面
    /// </summary>
    void OnSure()
    {
        // This is null when the material preview is not a Texture2D; it is passed on as is.
        texture2d = materialImg.texture as Texture2D;
        // The static fields are set before the coroutine starts, so the coroutine reads this
        // panel's choice.
        BoardBlockGen.frontID = m_dingxianID;
        if (m_xian == EnumList.IsXian.jiaoxian)
        {
            BoardBlockGen.attrType = AttrType.jiaoxian;
            SystemEvt.StartCoroutineAction(BoardBlockGen.GenJiaoXianCoroutine(texture2d));
        }else if (m_xian == EnumList.IsXian.dingxian)
        {
            BoardBlockGen.attrType = AttrType.dingxian;
            SystemEvt.StartCoroutineAction(BoardBlockGen.GenDingXianCoroutine(texture2d));
        }

        // Fires the cancel callback and closes the panel after generation has been started.
        OnCancel();
    }
    /// <summary>
    /// 展开
    /// </summary>
    void OnMore()
    {
        OnIsMore(true);
        m_bg.sizeDelta = allV2;
    }
    /// <summary>
    /// 收起
    /// </summary>
    void OnPackUp()
    {
        OnIsMore(false);
        m_bg.sizeDelta = halfV2;
    }

    void OnIsMore(bool ison)
    {
        // The collapsed state shows the expand button and the toggle; the expanded state shows the
        // parameter block and the collapse button.
        moreBtn.gameObject.SetActive(!ison);
        toggBtn.gameObject.SetActive(!ison);
        mCanshuObj.SetActive(ison);
        packUpBtn.gameObject.SetActive(ison);
    }

    void OnStyle()
    {
        string url = string.Empty;
        if (m_xian == EnumList.IsXian.dingxian)
        {
            // Each mode puts its own category value into the goods-by-category URL; styleImg is
            // handed to the picker window together with that URL.
            url = string.Format(IUrl.GoodsByCate, 243, string.Empty);
        }else if(m_xian == EnumList.IsXian.jiaoxian)
        {
            url = string.Format(IUrl.GoodsByCate, 244, string.Empty);
        }

        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, styleImg));
    }
    void OnMaterial()
    {
        CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(0, PartType.none, AttrType.material, materialImg));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnTaimainData>.msgHandler -= OnDianxian;
    }
}
