/*
 * Collects countertop settings in a dialog and hands them to BoardBlockGen to generate geometry.
 * Start loads thumbnails for the current front and back water IDs and the countertop material,
 * fills the inputs and wires the buttons. While the dialog is open, OnTaimian messages overwrite
 * those IDs. OnSure copies the seven input fields, the IDs and the toggle into BoardBlockGen's
 * static fields and starts its generation coroutine. It then closes through the same OnCancel path
 * as the cancel button, so the caller's callback fires either way.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UITaiMian : UIBase {
    public Button moreBtn;
    public Button packUpBtn;
    public Button closeBtn;
    public Button sureBtn;
    public Button cancelBtn;
    public Toggle m_backTogg;
    public GameObject mCanshuObj;
    public RectTransform m_bg;
    public InputField[] m_input;
    public Button frontBtn;
    public Button backBtn;
    public Button materialBtn;
    private RawImage frontImg;
    private RawImage backImg;
    private RawImage materialImg;
    /// <summary>
    /// Background sizes for the expanded and collapsed layouts; only the height differs, 620
    /// against 475, so the width stays at 522.
    /// </summary>
    Vector2 allV2 = new Vector2(522, 620);
    Vector2 halfV2 = new Vector2(522, 475);
    private Texture2D materialTex;
    int m_frontID;
    int m_backID;

    private int m_thickness;
    private int m_frontHegiht;
    private int m_backHegiht;
    private int m_leftExc;
    private int m_rightExt;
    private int m_frontExt;
    private int m_backExt;
    /// <summary>
    /// A data object of any other type leaves mMyData null and only logs an error; Init reports
    /// success either way.
    /// </summary>
    public override bool Init(UIData data) {
        mMyData = data as UITaiMianData;
        if (mMyData == null) {
            Debug.LogError("界面未初始化++==UITaiMian");
        }
        return true;
    }
    UITaiMianData mMyData;

    protected override void Start() {
        base.Start();
        // The IDs start from the shared defaults and change only when an OnTaimainData message
        // arrives; OnSure sends whatever is current.
        m_frontID = CommData.FrontWaterID;
        m_backID = CommData.BackWaterID;
        m_thickness = 45;
        frontImg = frontBtn.transform.Find("Image").GetComponent<RawImage>();
        backImg = backBtn.transform.Find("Image").GetComponent<RawImage>();
        materialImg = materialBtn.transform.Find("Image").GetComponent<RawImage>();
        CommInter.OnLoadImg(frontImg, m_frontID);
        CommInter.OnLoadImg(backImg, m_backID);
        FunctionInterFace.LoadMapImg(materialImg, CommData.ordinaryMaterialID);
        packUpBtn.onClick.AddListener(OnPackUp);
        moreBtn.onClick.AddListener(OnMore);
        closeBtn.onClick.AddListener(OnCancel);
        sureBtn.onClick.AddListener(OnSure);
        cancelBtn.onClick.AddListener(OnCancel);
        // Field 0 is the thickness that OnSure divides by 1000, and fields 1 to 6 start at zero;
        // OnSure reads them by these same indexes, so the array order must match.
        for (int i = 0; i < m_input.Length; i++) {
            m_input[i].text = "0";
            if (i == 0) {
                m_input[i].text = m_thickness.ToString();
            }
            m_input[i].onEndEdit.AddListener((str) => {
            });
        }
        frontBtn.onClick.AddListener(OnFront);
        backBtn.onClick.AddListener(OnBack);
        materialBtn.onClick.AddListener(OnMaterial);
        MessageInterface<MessageDef.OnTaimainData>.msgHandler += OnTaimian;
    }
    /// <summary>
    /// 接收材质ID
    /// </summary>
    /// <param name="arg"></param>
    void OnTaimian(MessageDef.OnTaimainData arg) {
        // Only the two water types are handled; a message of any other AttrType changes nothing.
        if (arg.arg_type == AttrType.frontWater) {
            m_frontID = arg.arg_id;
        }
        else if (arg.arg_type == AttrType.backWater) {
            m_backID = arg.arg_id;
        }
    }


    /// <summary>
    /// 取消按钮
    /// </summary>
    void OnCancel() {
        // The callback is optional; the cancel button, the close button and OnSure all reach the
        // window close through here.
        if (mMyData.OnCancel != null) {
            mMyData.OnCancel();
        }
        CommInter.OnCloseWindow(PanelName.UITaiMian);
    }

    /// <summary>
    /// 生成柜体
    /// </summary>
    private void OnSure() {
        // The thickness is divided by 1000, so the default text 45 becomes 0.045; the other six
        // fields pass through as integers. Text that float.Parse or int.Parse rejects throws here,
        // before generation starts and before the dialog closes.
        BoardBlockGen.thicknes = float.Parse(m_input[0].text) / 1000;
        BoardBlockGen.frontHegiht = int.Parse(m_input[1].text);
        BoardBlockGen.backHegiht = int.Parse(m_input[2].text);
        BoardBlockGen.leftExc = int.Parse(m_input[3].text);
        BoardBlockGen.rightExt = int.Parse(m_input[4].text);
        BoardBlockGen.frontExt = int.Parse(m_input[5].text);
        BoardBlockGen.backExt = int.Parse(m_input[6].text);
        BoardBlockGen.frontID = m_frontID;
        BoardBlockGen.backID = m_backID;
        BoardBlockGen.houDangShui = m_backTogg.isOn;
        // The countertop texture is whatever the material thumbnail shows now; a texture that is
        // not a Texture2D becomes null through the as cast.
        materialTex = materialImg.texture as Texture2D;
        BoardBlockGen.attrType = AttrType.frontWater;
        // The coroutine is started through SystemEvt rather than on this component, so it does not
        // depend on this dialog, which OnCancel closes right after.
        SystemEvt.StartCoroutineAction(BoardBlockGen.GenCupoardCoroutine(materialTex));
        OnCancel();
    }
    /// <summary>
    /// 展开详细设置
    /// </summary>
    private void OnMore() {
        // OnIsMore swaps which of the two toggle buttons is visible, so only one of OnMore and
        // OnPackUp can be clicked at a time.
        OnIsMore(true);
        m_bg.sizeDelta = allV2;
    }
    /// <summary>
    /// 收回展开的设置
    /// </summary>
    private void OnPackUp() {
        OnIsMore(false);
        m_bg.sizeDelta = halfV2;
    }
    /// <summary>
    /// 展开收缩
    /// </summary>
    /// <param name="ison"></param>
    private void OnIsMore(bool ison) {
        moreBtn.gameObject.SetActive(!ison);
        mCanshuObj.SetActive(ison);
        packUpBtn.gameObject.SetActive(ison);
    }


    //前台水材质
    void OnFront() {
        string url = string.Format(script.common.IUrl.GoodsByCate, 241, string.Empty);
        // The picker is given frontImg itself, so its choice appears on this button.
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, frontImg, AttrType.none));
    }
    //后台水材质
    void OnBack() {
        string url = string.Format(script.common.IUrl.GoodsByCate, 242, string.Empty);
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, backImg, AttrType.none));
    }
    //台面材质
    void OnMaterial() {
        // The style-material picker is given materialImg, whose texture OnSure later reads as the
        // countertop material.
        CommInter.OnOpenWindow(PanelName.UIStyleMaterial, new UIStyleTypeData(0, PartType.none, AttrType.material, materialImg, null, null));
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        MessageInterface<MessageDef.OnTaimainData>.msgHandler -= OnTaimian;
    }
}

/// <summary>
/// Carries the optional callback that OnCancel invokes whenever the dialog closes, by cancel, close
/// or confirm.
/// </summary>
public class UITaiMianData : UIData {

    public UITaiMianData(OnCancelBtn _onCancel) {
        OnCancel = _onCancel;
    }
    public OnCancelBtn OnCancel { get; private set; }
    public delegate void OnCancelBtn();
}
