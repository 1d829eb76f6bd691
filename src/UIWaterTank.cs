/*
 * Runs the dialog that chooses the style image and tap image for either a sink (水槽) or a stove
 * (灶台), using the mode held in UIWaterTankData. Init must run before Start, because Start calls
 * OnData, which reads that mode to load the current images from CommData IDs and to set the
 * labels. The style and tap buttons store their RawImage in m_rawImg and open UICommMaterial with
 * a category URL. The pick comes back as a PartAttrStruct message, which sets that image's texture
 * and m_modeID. Confirm sends m_modeID to WaterTankMgr.DownloadWaterTank, then takes the cancel
 * path, which invokes the data's callback and closes the window.
 */
using script.common;
using script.loginRegister;
using UnityEngine;
using UnityEngine.UI;

public class UIWaterTank : UIBase
{
    public Button closeBtn;
    public Button sureBtn;
    public Button cancelBtn;
    public Text m_text;
    public Text m_topText;
    public UIWaterTankData mMyData;
    private EnumList.IsXian m_xianType; //显示水槽/灶台

    public Button styleBtn;
    public Button waterTapBtn;
    public GameObject cookIngPanel;

    private RawImage styleImg;      //水槽 和 灶台     的    样式
    private RawImage waterTapImg;   //水槽 和 灶台     的    水龙头

    /// <summary>
    /// Holds whichever of styleImg or waterTapImg was chosen last, and ChangeDoorAttrMsg writes the
    /// returned texture into it.
    /// </summary>
    private RawImage m_rawImg;      //临时

    private int m_modeID;           //当前 水槽 或 灶台  的ID

    public override bool Init(UIData data)
    {
        mMyData = data as UIWaterTankData;
        m_xianType = mMyData.m_isXian;
        return true;
    }

    protected override void Start()
    {
        base.Start();
        styleImg = styleBtn.transform.Find("Image").GetComponent<RawImage>();          //获取当前样式的图
        styleBtn.onClick.AddListener(OnStyle);

        waterTapImg = waterTapBtn.transform.Find("Image").GetComponent<RawImage>();    //获取当前水龙头的图
        waterTapBtn.onClick.AddListener(OnWaterTap);

        // Runs after both image lookups because it loads textures into styleImg and waterTapImg.
        OnData();

        sureBtn.onClick.AddListener(OnSure);
        cancelBtn.onClick.AddListener(OnCancel);
        closeBtn.onClick.AddListener(OnCancel);

        // OnDestroy removes this handler, so a closed panel no longer receives material picks.
        MessageInterface<MessageDef.PartAttrStruct>.msgHandler += ChangeDoorAttrMsg;
    }

    protected override void OnDestroy()
    {
        MessageInterface<MessageDef.PartAttrStruct>.msgHandler -= ChangeDoorAttrMsg;
    }

    private void ChangeDoorAttrMsg(MessageDef.PartAttrStruct arg)
    {
        // m_modeID is replaced whichever image was the target, so after picking a tap the ID sent
        // on confirm is the tap's.
        m_rawImg.texture = arg.arg_attr.texture2D;  //传回来的UI图片
        //id传回来  
        m_modeID = int.Parse(arg.arg_attr.id);
    }

    private void OnSure()
    {
        if (WaterTankMgr.DownloadWaterTank != null)
        {
            WaterTankMgr.DownloadWaterTank(m_modeID);
        }

        // Confirm reuses the cancel path, so the data callback runs and the window closes in both
        // cases.
        OnCancel();
    }

    private void OnCancel()
    {
        if (mMyData.OnCancel != null)
        {
            mMyData.OnCancel();
        }
        CommInter.OnCloseWindow(PanelName.UIWaterTank, true);
    }

    private void OnWaterTap()
    {
        m_rawImg = waterTapImg; //当前 水龙头 的图
        string url = string.Format(IUrl.GoodsByCate, 251, "");
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, m_rawImg), true);

    }

    private void OnStyle()
    {
        m_rawImg = styleImg;

        // Uses 250 for sink mode and 252 for stove mode, and any other mode keeps 0; the tap list
        // always uses 251.
        int type = 0;
        if (m_xianType == EnumList.IsXian.waterTank)
        {
            type = 250;
        }
        else if (m_xianType == EnumList.IsXian.cookingBench)
        {
            type = 252;
        }

        string url = string.Format(IUrl.GoodsByCate, type, "");
        CommInter.OnOpenWindow(PanelName.UICommMaterial, new UICommMaterialData(url, m_rawImg), true);
    }

    void OnData()
    {
        CommInter.OnLoadImg(waterTapImg, CommData.WaterTapID);  //水龙头

        // cookIngPanel is shown only in sink mode and hidden in stove mode.
        if (m_xianType == EnumList.IsXian.waterTank)
        {
            //获取id  
            m_modeID = CommData.WaterTankID;

            CommInter.OnLoadImg(styleImg, m_modeID);   //样式 传入ID 不带后缀

            m_text.text = "水槽";
            m_topText.text = "生成水槽";

            //水槽界面 进 灶台panel  
            cookIngPanel.SetActive(true);
        }
        else if (m_xianType == EnumList.IsXian.cookingBench)
        {
            //获取id
            m_modeID = CommData.KitchenHeadID;

            CommInter.OnLoadImg(styleImg, m_modeID);   //样式 传入ID 不带后缀

            m_text.text = "灶台";
            m_topText.text = "生成灶台";

            cookIngPanel.SetActive(false);
        }


    }
}
