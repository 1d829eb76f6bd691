/*
 * Defines UI data payloads and the panels that read them: an attribute-window payload, a tip
 * dialog with up to three buttons, a paged goods list with brand and color filters, a
 * light-settings panel, a delete popup, and a slider-handle press tracker. Each panel's Init casts
 * the incoming UIData to its own data type and stores it, and Start then reads those fields, so
 * Init must have run first. Button handlers call the callbacks held in the data object and then
 * close the window through CommInter. The goods list shares a static page number and a global
 * panel reference, and it gets brand and color results back through MessageInterface handlers that
 * are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UICommonAttributeData
/// </summary>
public class UICommonAttributeData : UIData
{
    /// <summary>
    /// 属性值传值数据
    /// </summary>
    public float[] attrValue;
    /// <summary>
    /// 宽度传值数据
    /// </summary>
    public float width;
    /// <summary>
    /// 厚度传值数据
    /// </summary>
    public float depth;
    /// <summary>
    /// 高度传值数据
    /// </summary>
    public float hight;
    /// <summary>
    /// 角度传值数据
    /// </summary>
    public float angle;
    /// <summary>
    /// 离地高度传值数据
    /// </summary>
    public float offground;

    /// <summary>
    /// 部件类型
    /// </summary>
    public PartContent styleContent;

    /// <summary>
    /// 配件修改数据提交
    /// </summary>
    public MessageDef.OnEditHandle styleHandle;

    /// <summary>
    /// 橱柜门板属性数据
    /// </summary>
    public MessageDef.OnEditorAttribute horData;

    /// <summary>
    /// 该死的克隆对象
    /// </summary>
    public bool mClean;

    /// <summary>
    /// 是否处理事件
    /// </summary>
    public bool isOnhandel;

    /// <summary>
    /// Parsed from the constructor's string argument with int.Parse; the default "0" gives 0, and
    /// non-numeric text throws a FormatException from the constructor.
    /// </summary>
    public int m_putPoID;

    public bool m_AngularLine;
    public string m_KickingHeight;
    public MessageDef.ParaAttr m_ParaAttr;
    /// <summary>
    /// 构造属性列表数据，方式一
    /// </summary>
    /// <param name="_mClean">该死的克隆对象</param>
    /// <param name="_nameText">名称,适用于复制等功能</param>
    /// <param name="_isOnhandel">是否成组键，适用于实木线条</param>
    /// <param name="_horData">橱柜门板属性数据</param>
    /// <param name="_styleCotent">部件类型</param>
    /// <param name="_styleHanle">配件修改数据提交</param>
    public UICommonAttributeData(bool _mClean, string _nameText = null, bool _isOnhandel = false,
        MessageDef.OnEditorAttribute _horData = null,
        PartContent _styleCotent = null, MessageDef.OnEditHandle _styleHanle = null, OnCloseWindow closeFunc = null, string _putPoID = "0", MessageDef.ParaAttr _parAttr = null
        )
    {
        mClean = _mClean;
        // A null name leaves nameText at its default, so callers that pass nothing get no name.
        if (_nameText != null)
        {
            nameText = _nameText;
        }
        styleContent = _styleCotent;
        styleHandle = _styleHanle;
        horData = _horData;

        // On a fresh instance the field starts false, so both branches leave isOnhandel equal to
        // _isOnhandel.
        if (mClean)
        {
            isOnhandel = _isOnhandel;
        }
        else
        {
            if (_isOnhandel)
            {
                isOnhandel = _isOnhandel;
            }
        }
        // The close callback is stored through a private setter, so it can be set only here.
        m_ParaAttr = _parAttr;
        CloseFunc = closeFunc;

        m_putPoID = int.Parse(_putPoID);
    }

    public delegate void OnCloseWindow();
    /// <summary>
    /// 名称
    /// </summary>
    public string nameText { get; set; }

    /// <summary>
    /// Assigned only in the constructor; the setter is private.
    /// </summary>
    public OnCloseWindow CloseFunc { get; private set; }
};

/// <summary>
/// Pairs a drag type with extra attribute entries keyed by AttrType; the dictionary starts empty,
/// not null, so entries can be added without a null check.
/// </summary>
public class PartContent
{
    /// <summary>
    /// 拖拽类型
    /// </summary>
    public PartType type;
    /// <summary>
    /// 补充数据
    /// </summary>
    public Dictionary<AttrType, AttrData> attrDic = new Dictionary<AttrType, AttrData>();
}

/// <summary>
/// A plain record for one attribute choice: id, thumbnail, display name, sort index and model to
/// load.
/// </summary>
public class AttrData
{
    //唯一标识ID
    public string id;
    //缩略图
    public Texture2D texture2D;
    //显示国际字段
    public string name;
    //排序
    public int index;
    //要加载的模型
    public GameObject obj;
}

#region UICommTipWindow.cs
/// <summary>
/// 自定义Tip 界面
/// </summary>
public class UICommonTips : UIBase
{
    public Button closeBtn;
    public Button[] btn;
    public Text[] BtnLab;
    public GridLayoutGroup grid;
    public Text tipTagtext;
    public Text tipsText1;
    public Text tipsText2;
    /// <summary>
    /// Set in Init and read by Start and the button handlers; null if Init received some other
    /// UIData type.
    /// </summary>
    UICommonTipData _mMyData;
    TipsType type;

    /// <summary>
    /// 参数初始化
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool Init(UIData data)
    {
        // The 'as' cast yields null for a different data type, and the next line then throws a
        // NullReferenceException.
        _mMyData = data as UICommonTipData;
        type = _mMyData.type;
        return true;
    }

    /// <summary>
    /// Fills the three texts from the data, wires the close and choice buttons, and then lays out
    /// the buttons according to the tip type.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        tipTagtext.text = _mMyData.tipTag;
        tipsText1.text = _mMyData.tipText1;
        tipsText2.text = _mMyData.tipText2;
        closeBtn.onClick.AddListener(OnClose);
        for (int i = 0; i < btn.Length; i++)
        {
            // Copies i into a per-iteration local; the lambda would otherwise capture the shared
            // loop variable and every button would call OnBtn(btn.Length).
            int index = i;
            btn[i].onClick.AddListener(() => { OnBtn(index); });
        }
        // sureAndCancel hides the third button and uses 82x36 cells; saveAndQuit and softUpdate
        // show it with 100x30 cells. Button 1 gets the accent color in every case, and any other
        // type keeps the prefab's labels and layout.
        if (type == TipsType.sureAndCancel)
        {
            grid.cellSize = new Vector2(82, 36);
            btn[2].gameObject.SetActive(false);
            BtnLab[0].text = CommonUtils.GetString("取消");
            BtnLab[1].text = CommonUtils.GetString("确定", true);
            btn[1].GetComponent<Image>().color = CommonUtils.GetColor(); ;
        }
        else if (type == TipsType.saveAndQuit)
        {
            grid.cellSize = new Vector2(100, 30);
            btn[2].gameObject.SetActive(true);
            BtnLab[0].text = CommonUtils.GetString("取消");
            BtnLab[1].text = CommonUtils.GetString("不保存", true);
            BtnLab[2].text = CommonUtils.GetString("保存并退出");
            btn[1].GetComponent<Image>().color = CommonUtils.GetColor(); ;
        }
        else if (type == TipsType.softUpdate)
        {
            grid.cellSize = new Vector2(100, 30);
            btn[2].gameObject.SetActive(true);
            BtnLab[0].text = CommonUtils.GetString("确定");
            BtnLab[1].text = CommonUtils.GetString("稍后提醒我", true);
            BtnLab[2].text = CommonUtils.GetString("跳过此版本");
            btn[1].GetComponent<Image>().color = CommonUtils.GetColor(); ;
        }
        // Re-lays out the grid right away after the cell size and button visibility change.
        grid.SetLayoutVertical();
    }

    /// <summary>
    /// 按钮响应事件
    /// </summary>
    /// <param name="index"></param>
    void OnBtn(int index)
    {
        // Index 0, 1 and 2 map to OnFunc0, OnFunc1 and OnFunc2, and a null callback is skipped.
        // The window closes afterwards in all cases, including indexes outside 0 to 2.
        if (index == 0)
        {
            _mMyData.OnFunc0?.Invoke();
        }
        else if (index == 1)
        {
            _mMyData.OnFunc1?.Invoke();
        }
        else if (index == 2)
        {
            _mMyData.OnFunc2?.Invoke();
        }
        OnClosePanel();
    }

    /// <summary>
    /// 关闭按钮响应事件
    /// </summary>
    void OnClose()
    {
        // The close callback runs before the window is closed, so it still sees the panel open.
        _mMyData.OnClose?.Invoke();
        OnClosePanel();
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>
    void OnClosePanel()
    {
        CommInter.OnCloseWindow(PanelName.UICommonTips);
    }
}

/// <summary>
/// Holds the tip texts, layout type and callbacks; private setters keep them fixed after
/// construction.
/// </summary>
public class UICommonTipData : UIData
{
    /// <summary>
    /// 提示抬头
    /// </summary>
    public string tipTag { get; private set; }
    /// <summary>
    /// 提示内容1
    /// </summary>
    public string tipText1 { get; private set; }
    /// <summary>
    /// 提示内容2
    /// </summary>
    public string tipText2 { get; private set; }

    public TipsType type { get; private set; }

    public delegate void OnFunc1Btn();
    public delegate void OnFunc2Btn();
    public delegate void OnFunc0Btn();
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public OnCloseBtn OnClose { get; private set; }
    public delegate void OnCloseBtn();

    public OnFunc1Btn OnFunc1 { get; private set; }
    public OnFunc2Btn OnFunc2 { get; private set; }
    public OnFunc0Btn OnFunc0 { get; private set; }
    /// <summary>
    /// 构造数据
    /// </summary>

    public UICommonTipData(string tips_Tags, string tips_Text1, string tips_Text2, TipsType _type,
        OnFunc0Btn _Func0 = null,
        OnFunc1Btn _Func1 = null,
        OnFunc2Btn _Func2 = null,
        OnCloseBtn _CloseFun = null
        )
    {
        // Any callback left null makes that button only close the window.
        tipTag = tips_Tags;
        tipText1 = tips_Text1;
        tipText2 = tips_Text2;
        OnFunc0 = _Func0;
        OnFunc1 = _Func1;
        OnFunc2 = _Func2;
        OnClose = _CloseFun;
        type = _type;
    }

}
#endregion

/// <summary>
/// Shows a paged, wrapped list of goods. It is filtered by brand and color, which come from hover
/// dropdowns, and by a search box; list contents are fetched by coroutines in FunctionInterFace.
/// </summary>
public class UICommSliderPanel : UIBase
{
    #region Property

    public UIWrapContent content;//类型筛选器

    public InputField searchInput;
    public Button searchBtn;
    /// <summary>
    /// Static, so all instances share it. It resets to 1 in Init, in OnEnable and on each brand or
    /// color pick, and the page item callback sets it to the chosen page.
    /// </summary>
    public static int pageIndex = 1;

    public GameObject pageObj;
    public PageItem itemPage;
    UICommSliderPanelData _mMyData;
    public RectTransform rectTrans;
    public UIWrapContent pingpaiCotent;
    public UIWrapContent colorContent;
    public Button[] btns;
    Text[] btnsText;
    private JsonData m_pingpaiData;
    private string[] m_ColorData;
    private string m_NewColor;
    private string m_NewPingPai;
    private CommIngType m_type;
    GameObject m_ContentGo;
    GameObject m_go;
    #endregion

    /// <summary>
    /// 参数初始化
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool Init(UIData data)
    {
        // Publishes this panel in CommonUtils.commonSlidePanel, which OnDestroy clears. Only
        // modelLibrary and CombinatorialLibrary request an initial list, each with its own literal
        // id; any other type requests nothing and leaves m_NewPingPai null.
        _mMyData = data as UICommSliderPanelData;
        m_type = _mMyData.type;
        CommonUtils.commonSlidePanel = gameObject;
        pageIndex = 1;
        switch (m_type)
        {
            case CommIngType.modelLibrary:
                m_NewPingPai = "168";
                SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshSpeciesList("168", gameObject, EnumList.OnGoodsClass.none));
                break;
            case CommIngType.CombinatorialLibrary:
                m_NewPingPai = "13";
                SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshSpeciesList(string.Format(script.common.IUrl.ModelPackageList, "13", string.Empty, string.Empty), gameObject, EnumList.OnGoodsClass.none));
                break;
        }

        return true;
    }




    /// <summary>
    /// Handles the brand message. OnInit clears both filters first and the brand id is set
    /// afterwards; in the other order the new id would be wiped.
    /// </summary>
    void IsBrand(MessageDef.IsBrand arg) //刚进去的时候可能品牌或颜色是空的
    {
        searchInput.text = string.Empty;
        OnInit();
        m_NewPingPai = arg.arg_id;
    }
    /// <summary>
    /// Resets the filters and button labels. btnsText is null until the first OnEnable builds it,
    /// hence the check.
    /// </summary>
    void OnInit()
    {
        m_NewColor = string.Empty;
        m_NewPingPai = string.Empty;
        if(btnsText!=null)
        {
            btnsText[0].text = "品牌";
            btnsText[1].text = "颜色";
        }
    }

    /// <summary>
    /// Runs on each enable. The item templates are created once, cached and hidden, then reassigned
    /// to the wrap contents each time; the brand and color lists share the same m_go template.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        pageIndex = 1;
        if (m_ContentGo == null)
        {
            m_ContentGo = Singleton<UIManager>.Instance.AddPrefabs(gameObject.transform, "leftWrapContentBtn", Vector3.one);
            m_ContentGo.SetActive(false);
        }
        content.goItemPrefab = m_ContentGo;//传引用的
        content.onInitializeItem = OnInitItem;

        if (m_go == null)
        {
            m_go = Singleton<UIManager>.Instance.AddPrefabs(gameObject.transform, "newItems", Vector3.one);
            m_go.SetActive(false);
            m_go.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 40);
        }

        pingpaiCotent.goItemPrefab = m_go;//传引用的
        pingpaiCotent.onInitializeItem = OnPingPaiInitItem;

        colorContent.goItemPrefab = m_go;//传引用的
        colorContent.onInitializeItem = OnColorInitItem;

        // The page item is built once. Its callback stores the chosen page, then requests that
        // page of the filtered URL when the global goods class is getPipai or getColor, and
        // otherwise reloads CommData.curSpecies.
        if (itemPage == null)
        {
            GameObject go = Singleton<UIManager>.Instance.AddPrefabs(pageObj.transform, "pageItem", Vector3.zero);
            itemPage = go.GetComponent<PageItem>();
            itemPage.Init(new PageItemData(1, 1, (id) =>
            {
                pageIndex = id;
                itemPage.PageData(pageIndex);
                if (EnumList.onGoodsClss == EnumList.OnGoodsClass.getPipai || EnumList.onGoodsClss == EnumList.OnGoodsClass.getColor)
                {
                    NewUrl(id);
                }
                else
                {
                    StartCoroutine(FunctionInterFace.RefreshSpeciesList(CommData.curSpecies, gameObject, EnumList.OnGoodsClass.none));
                }
            }));
        }

        // Rebuilt on each enable. Every filter button needs a child named "Label" with a Text.
        // Hover handlers are assigned, not added, so repeated enables do not stack them.
        btnsText = new Text[btns.Length];
        for (int i = 0; i < btns.Length; i++)
        {
            Button btn = btns[i];
            btnsText[i] = btn.transform.Find("Label").GetComponent<Text>();

            UIEventTriggerListener.Get(btn.gameObject).onEnter = OnBtnEnter;
            UIEventTriggerListener.Get(btn.gameObject).onExit = OnBtnExit;
        }

        // The listener is removed before it is added again, so each enable keeps a single search
        // handler.
        searchBtn.onClick.RemoveListener(OnSearch);
        searchBtn.onClick.AddListener(OnSearch);
    }

    /// <summary>
    /// Each brand entry in m_pingpaiData must hold "name" and "id" fields. The item is renamed to
    /// the id, and its click handler captures this call's id and name, which selects that brand.
    /// </summary>
    void OnPingPaiInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);

        int i = dataIndex;

        string m_name = m_pingpaiData[i]["name"].ToString();
        string m_id = m_pingpaiData[i]["id"].ToString();
        go.GetComponent<Text>().text = m_name;
        go.name = m_id;
        UIEventTriggerListener.Get(go).onClick = (_go) => { OnGoodPiPai(m_id, m_name); };
    }
    /// <summary>
    /// Color items use their array index as id. OnColor reads the color name back from the item's
    /// Text rather than from the array.
    /// </summary>
    void OnColorInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);

        int i = dataIndex;

        string m_name = m_ColorData[i];
        string m_id = i.ToString();
        go.GetComponent<Text>().text = m_name;
        go.name = m_id;
        UIEventTriggerListener.Get(go).onClick = OnColor;
    }

    /// <summary>
    /// Clears the search and resets to page 1, shows the color on the second button, then fetches
    /// page 1 with the current brand and this color.
    /// </summary>
    void OnColor(GameObject go)
    {
        searchInput.text = string.Empty;
        pageIndex = 1;
        string m_colorname = go.transform.GetComponent<Text>().text;
        btnsText[1].text = m_colorname;
        m_NewColor = m_colorname;
        NewUrl();
    }

    /// <summary>
    /// The same as OnColor, but for the brand filter; the second button keeps its label and
    /// m_NewColor is left as it was.
    /// </summary>
    void OnGoodPiPai(string m_id, string m_name)
    {
        searchInput.text = string.Empty;
        pageIndex = 1;
        btnsText[0].text = m_name;
        m_NewPingPai = m_id;
        NewUrl();
    }


    /// <summary>
    /// Formats IUrl.NewGoods with brand id, color and page, in that order; for example, picking a
    /// brand calls this with page 1. It passes no GameObject and always uses getPipai as the goods
    /// class.
    /// </summary>
    void NewUrl(int m_currpage = 1)
    {
        string url = string.Format(script.common.IUrl.NewGoods, m_NewPingPai, m_NewColor, m_currpage);
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshSpeciesList(url, null, EnumList.OnGoodsClass.getPipai, url));
    }

    /// <summary>
    /// Receives the brand list (getPipai) or color list (getColor) results. The wrap content is
    /// sized to one fewer than the received count, so 10 brands give count 9, and the list is
    /// hidden after it is rebuilt.
    /// </summary>
    void OnIsData(MessageDef.IsData arg)
    {
        if (arg.arg_type == EnumList.OnGoodsClass.getPipai)
        {
            m_pingpaiData = arg.arg_Data;
            int count = m_pingpaiData.Count - 1;
            pingpaiCotent.viewCount = count;
            pingpaiCotent.setDataCount(count);//初始化Content的数据数量  
            pingpaiCotent.Init(count);//初始化
            pingpaiCotent.gameObject.SetActive(false);
        }
        else if (arg.arg_type == EnumList.OnGoodsClass.getColor)
        {
            m_ColorData = arg.arg_str;
            int count = arg.arg_str.Length - 1;
            colorContent.viewCount = count;
            colorContent.setDataCount(count);//初始化Content的数据数量  
            colorContent.Init(count);//初始化
            colorContent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 按钮悬浮结束
    /// </summary>
    /// <param name="go"></param>
    void OnBtnExit(GameObject go)
    {
        go.transform.Find("Template").gameObject.SetActive(false);
    }
    /// <summary>
    /// 按钮悬浮开始
    /// </summary>
    /// <param name="go"></param>
    void OnBtnEnter(GameObject go)
    {
        go.transform.Find("Template").gameObject.SetActive(true);
    }

    /// <summary>
    /// Subscribes to the result messages before starting the brand and color requests, so the
    /// replies can reach OnIsData. The brand URL is formatted with two empty arguments and the
    /// color request gets a null URL.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        pingpaiCotent.gameObject.SetActive(true);
        MessageInterface<MessageDef.IsData>.msgHandler += OnIsData;
        MessageInterface<MessageDef.IsBrand>.msgHandler += IsBrand;
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getPipai, string.Format(script.common.IUrl.brand_list_goods, string.Empty, string.Empty), null));//线条的品牌
        SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshList(EnumList.OnGoodsClass.getColor,null, null));//线条的颜色
    }

    /// <summary>
    /// Empty input only shows a tip. CombinatorialLibrary builds its own search URL with the
    /// literal id; every other type hands the text to Message_Deal.OnSearch.
    /// </summary>
    void OnSearch()
    {
        string search = searchInput.text;
        if (search != string.Empty)
        {
            if (m_type == CommIngType.CombinatorialLibrary)
            {
                StartCoroutine(FunctionInterFace.RefreshSpeciesList(string.Format(script.common.IUrl.Search_ModelPackageList, "13", string.Empty, search), gameObject, EnumList.OnGoodsClass.none));
            }
            else
            {
                Message_Deal.OnSearch(search, gameObject);
            }
        }
        else
        {
            CommonUtils.SetTips(true, "请输入搜索内容");
        }
    }

    /// <summary>
    /// Clears the global panel reference and unsubscribes, so the static message handlers stop
    /// pointing at a destroyed panel.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CommonUtils.commonSlidePanel = null;
        MessageInterface<MessageDef.IsData>.msgHandler -= OnIsData;
        MessageInterface<MessageDef.IsBrand>.msgHandler -= IsBrand;
    }

    /// <summary>
    /// Fills one visible goods item. It does nothing more unless both FunctionInterFace.list and
    /// jsonShare are set. The line and painting flags come from the global EnumList.m_commType, yet
    /// SetGoodsBtn is started only for modelLibrary and CombinatorialLibrary, where those flags
    /// stay false and true.
    /// </summary>
    void OnInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        if (FunctionInterFace.list != null && FunctionInterFace.jsonShare != null)
        {
            bool isline = false;
            bool isPainting = true;

            if (EnumList.m_commType == CommIngType.yz_KickingLine || EnumList.m_commType == CommIngType.yz_Bodaxian || EnumList.m_commType == CommIngType.yz_DecoratingLine)
            {
                isline = true;
                isPainting = false;
            }
            else if (EnumList.m_commType == CommIngType.yz_ceramicTile)
            {
                isPainting = false;
            }
            if (EnumList.m_commType == CommIngType.modelLibrary)
            {
                SystemEvt.StartCoroutineAction(FunctionInterFace.SetGoodsBtn(dataIndex, EnumList.m_commType, go, isline, isPainting));
            }
            else if (EnumList.m_commType == CommIngType.CombinatorialLibrary)
            {
                SystemEvt.StartCoroutineAction(FunctionInterFace.SetGoodsBtn(dataIndex, EnumList.m_commType, go, isline, isPainting));
            }
        }
    }
}

/// <summary>
/// UICommSliderPanel窗口数据
/// </summary>
public class UICommSliderPanelData : UIData
{
    /// <summary>
    /// Read by UICommSliderPanel.Init to choose which initial list to request.
    /// </summary>
    public  CommIngType type;
    public int countPage;
    public int currPage;
    public delegate void OnJumpBtn(int id);
    public OnJumpBtn mFunc { get; private set; }

    /// <summary>
    /// 构造数据
    /// </summary>
    public UICommSliderPanelData(CommIngType _type, int _countPage, int _currPage,
        OnJumpBtn _mFunc = null)
    {
        this.type = _type;
        this.countPage = _countPage;
        this.currPage = _currPage;
        mFunc = _mFunc;
    }
}

/// <summary>
/// 灯光设置界面
/// </summary>
public class UICustomLightSource : UIBase
{
    /// <summary>
    /// 阳光设置按钮
    /// </summary>
    public Button m_sunSettingBtn;
    /// <summary>
    /// 空白模板
    /// </summary>
    public Button m_WhiteSpaceBtn;
    /// <summary>
    /// 预设模板
    /// </summary>
    public Toggle[] m_Template;
    /// <summary>
    /// 光源类型
    /// </summary>
    public Toggle[] m_Baseight;
    /// <summary>
    /// 光域网灯
    /// </summary>
    public Toggle[] m_IesLight;
    /// <summary>
    /// 阳光开关
    /// </summary>
    public Toggle m_sunTogg;
    /// <summary>
    /// 参数初始化
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool Init(UIData data)
    {
        return true;
    }

    /// <summary>
    /// Wires the sun button and toggle, the blank template button, and one listener per toggle in
    /// the three toggle arrays.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_sunSettingBtn.onClick.AddListener(OnSunSetting);

        m_sunTogg.onValueChanged.AddListener(OnSunTogg);
        m_WhiteSpaceBtn.onClick.AddListener(OnWhiteSpace);
        for (int i = 0; i < m_Template.Length; i++)
        {
            // Template indexes start at 1, so m_Template[0] to m_Template[4] map to OnTemplate
            // cases 1 to 5; the other two arrays start at 0.
            int m_TemplateIndex = i + 1;
            m_Template[i].onValueChanged.AddListener((bool m_ison) => { OnTemplate(m_TemplateIndex, m_ison); });
        }
        for (int i = 0; i < m_Baseight.Length; i++)
        {
            int m_BaseightIndex = i;
            m_Baseight[i].onValueChanged.AddListener((bool m_ison) => { OnBaseight(m_BaseightIndex, m_ison); });
        }

        for (int i = 0; i < m_IesLight.Length; i++)
        {
            int m_IesLightIndex = i;
            m_IesLight[i].onValueChanged.AddListener((bool m_ison) => { OnIesLight(m_IesLightIndex, m_ison); });
        }
    }

    /// <summary>
    /// 清空模板
    /// </summary>
    void OnWhiteSpace()
    {
        // Only logs; no template is cleared here.
        Debug.LogError("空白模板");
    }
    /// <summary>
    /// 阳光设置
    /// </summary>
    private void OnSunSetting()
    {
        // Opens the sun settings window with no data.
        CommInter.OnOpenWindow(PanelName.UISunSetting, null);
    }

    void OnSunTogg(bool arg0)
    {
        Debug.LogError("阳光是开启还是关闭的状态" + arg0);
    }


    /// <summary>
    /// Ignores the off event, so a toggle switch inside a group reacts once, to the newly selected
    /// toggle. Indexes with no matching case do nothing.
    /// </summary>
    void OnTemplate(int m_index, bool m_ison)
    {
        if (m_ison == false) return;
        switch (m_index)
        {
            case 1:
                Debug.LogError("自然光无偏色");
                break;
            case 2:
                Debug.LogError("暖光1");
                break;
            case 3:
                Debug.LogError("暖光2");
                break;
            case 4:
                Debug.LogError("夜光暖色");
                break;
            case 5:
                Debug.LogError("夜色冷光");
                break;
        }
    }

    /// <summary>
    /// Maps m_IesLight indexes 0 to 7 to log messages; further toggles do nothing.
    /// </summary>
    void OnIesLight(int m_index, bool m_ison)
    {
        if (m_ison == false) return;
        switch (m_index)
        {
            case 0:
                Debug.LogError("补灯1");
                break;
            case 1:
                Debug.LogError("射灯1");
                break;
            case 2:
                Debug.LogError("射灯2");
                break;
            case 3:
                Debug.LogError("射灯3");
                break;
            case 4:
                Debug.LogError("射灯4");
                break;
            case 5:
                Debug.LogError("射灯5");
                break;
            case 6:
                Debug.LogError("筒灯1");
                break;
            case 7:
                Debug.LogError("筒灯2");
                break;
        }
    }

    /// <summary>
    /// Maps m_Baseight index 0 and 1 to log messages.
    /// </summary>
    void OnBaseight(int m_index, bool m_ison)
    {
        if (m_ison == false) return;
        switch (m_index)
        {
            case 0:
                Debug.LogError("面光源");
                break;
            case 1:
                Debug.LogError("点光源");
                break;
        }
    }

}


/// <summary>
/// 灯光设置参数数据
/// </summary>
public class UICustomLightSourceData : UIData
{
    /// <summary>
    /// Carries no fields; the panel's Init ignores its data.
    /// </summary>
    public UICustomLightSourceData()
    {

    }
}

public class UIDel : UIBase
{
    public GameObject m_obj;

    public Button m_del;
    public UIDelData mMyData;
    /// <summary>
    /// 参数初始化
    /// </summary>
    public override bool Init(UIData data)
    {
        // Sets the inherited m_IsNull flag before it stores the data.
        m_IsNull = true;
        mMyData = data as UIDelData;
        return true;
    }

    protected override void Start()
    {
        base.Start();
        // Looks up m_bg/delBtn by path and overwrites any values assigned in the inspector; if
        // either object is missing, Start throws.
        m_obj = transform.Find("m_bg").gameObject;
        m_del = m_obj.transform.Find("delBtn").GetComponent<Button>();
        m_del.onClick.AddListener(Ondel);
        Message_Deal.UISmallTips("删除", m_del.transform);
    }

    /// <summary>
    /// 删除
    /// </summary>
    void Ondel()
    {
        // A UIDelData built with the OnDelHit constructor leaves onDel null, so nothing runs here,
        // but the window still closes.
        mMyData.onDel?.Invoke();
        OnClose();
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIDel);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    void OnDelMgr()
    {
        CommInter.OnCloseWindow(PanelName.UIDel);
    }
}

/// <summary>
/// Each constructor sets only one of the two callbacks and leaves the other null.
/// </summary>
public class UIDelData : UIData
{
    public delegate void OnDel();
    public OnDel onDel { get; private set; }

    public delegate void OnDelHit(RaycastHit hit);
    public OnDelHit onDelHit { get; private set; }

    public Vector2 m_v2;
    /// <summary>
    /// 构造数据
    /// </summary>

    public UIDelData(Vector2 _v2, OnDel _onDel)
    {
        m_v2 = _v2;
        onDel = _onDel;
    }
    public UIDelData(Vector2 _v2, OnDelHit _onDel)
    {
        m_v2 = _v2;
        onDelHit = _onDel;
    }
}

/// <summary>
/// Tracks a press on the slider handle: bl becomes true on pointer down over it and clears when the
/// left mouse button is released anywhere.
/// </summary>
public class UIDepth : MonoBehaviour, IPointerDownHandler
{
    bool bl;

    public void OnPointerDown(PointerEventData data)
    {
        bl = true;
    }
    private void Update()
    {
        // Polled each frame, so a release outside the handle also clears the flag.
        if (Input.GetMouseButtonUp(0))
        {
            if (bl)
            {
                bl = false;
            }
        }
    }

    /// <summary>
    /// Expects the path Slider/Handle Slide Area/Handle under the given object. The component is
    /// added only when absent, so repeated calls leave one instance; the bool cast uses
    /// UnityEngine.Object's check, which also treats a destroyed component as absent.
    /// </summary>
    public static void AddComp(GameObject depthUI)
    {
        GameObject depth = depthUI.transform.Find("Slider/Handle Slide Area/Handle").gameObject;
        if (!(bool)depth.GetComponent<UIDepth>())
        {
            depth.AddComponent<UIDepth>();
        }
    }
}
