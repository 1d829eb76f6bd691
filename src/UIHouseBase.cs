/*
 * Base panel for house-search windows, with a region drop-down that steps from province to city to
 * area. Clicking the name button opens the drop-down and requests the regions under m_regionID at
 * the current level. Results arrive as IsDataInterface messages, which size the wrap list, and
 * OnInit fills each row. Clicking a row moves down one level, shows the region's name and requests
 * its children. Subclasses such as UIApartmentGrid override OnClose and OnSearch, which the close
 * and search buttons call.
 */
using Alchemy;
using LitJson;
using script;
using script.common;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 户型基本面板 UIHouseBase
/// </summary>
public class UIHouseBase : UIBase
{
    public Button closeBtn;
    public Text m_nameText;
    public Button m_nameBtn;
    /// <summary>
    /// 列表界面
    /// </summary>
    public UIWrapContent m_wrapContent;
    /// <summary>
    /// 下拉框
    /// </summary>
    public GameObject m_dropObj;
    /// <summary>
    /// 搜索
    /// </summary>
    public Button m_searchObj;
    public InputField m_searchInput;
    OnDataInterface m_regionType;
    /// <summary>
    /// 区域ID
    /// </summary>
    string m_regionID;
    /// <summary>
    /// 省市区
    /// </summary>
    Button m_dropBtn;
    string m_namePanelStr;
    JsonData m_jsonData;

    public override bool Init(UIData data)
    {
        //设置面板名字
        m_namePanelStr = gameObject.name;
        return true;
    }

    protected override void Start()
    {
        base.Start();

        // Drilling starts at province level under region id "0".
        m_regionType = OnDataInterface.ProvinceData;
        //默
        m_regionID = "0";
        // The drop-down object's own Button closes it, so clicking that object hides the list.
        m_dropBtn = m_dropObj.GetComponent<Button>();
        // Subscribed here and removed in OnDestroy. While the panel exists it receives every
        // IsDataInterface message, whichever request produced it.
        MessageInterface<MessageDef.IsDataInterface>.msgHandler += OnIsDataInterface_Mess;
        m_regionType = OnDataInterface.ProvinceData;
        //==================列表加载
        GameObject item = Singleton<UIManager>.Instance.AddPrefabs(transform, "newItems", Vector3.one);
        item.SetActive(false);
        m_wrapContent.goItemPrefab = item;
        m_wrapContent.onInitializeItem = OnInit;
        m_nameBtn.onClick.AddListener(OnNameClicked);
        m_dropBtn.onClick.AddListener(OnDropClicked);
        m_dropObj.SetActive(false);
        //搜索
        m_searchObj.onClick.AddListener(() => { OnSearch(); });
        //关闭界面
        closeBtn.onClick.AddListener(OnClose);
    }

    void OnDropClicked()
    {
        m_dropObj.SetActive(false);
    }

    void OnNameClicked()
    {
        m_dropObj.SetActive(true);
        //访问区域
        SystemEvt.StartCoroutineAction(FunctionInterFace.LoadData(string.Format(IUrl
           .RegionName, script.loginRegister.LoginSucces.tokens, m_regionID), m_regionType));
    }

    protected override void OnDestroy()
    {
        MessageInterface<MessageDef.IsDataInterface>.msgHandler -= OnIsDataInterface_Mess;
    }

    void OnIsDataInterface_Mess(MessageDef.IsDataInterface arg)
    {
        // Replaces the region data and resizes the list to its entry count; an empty array gives
        // zero rows.
        m_jsonData = arg.arg_Data;
        int itemSize = m_jsonData.Count;
        m_wrapContent.viewCount = itemSize;
        m_wrapContent.setDataCount(itemSize);
        m_wrapContent.Init(itemSize);
    }

    private void OnInit(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        string m_id = m_jsonData[dataIndex]["area_id"].ToString();
        string m_name = m_jsonData[dataIndex]["area_name"].ToString();
        Text text = go.GetComponent<Text>();
        text.text = m_name;
        go.name = m_id;
        var button = go.GetComponent<Button>();
        // A recycled row drops the listener of the region it showed before. After AreaData the
        // level stays at AreaData.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // Example: a click at ProvinceData moves the level to CityData and requests the
            // children of the clicked id.
            if (m_regionType == OnDataInterface.ProvinceData)
            {
                m_regionType = OnDataInterface.CityData;
            }
            else if (m_regionType == OnDataInterface.CityData)
            {
                m_regionType = OnDataInterface.AreaData;
            }

            m_nameText.text = m_name;
            // m_regionID keeps the last clicked id, so reopening the drop-down reloads that
            // region's children at the current level.
            m_regionID = m_id;
            //访问区域
            SystemEvt.StartCoroutineAction(FunctionInterFace.LoadData(string.Format(IUrl
                .RegionName, script.loginRegister.LoginSucces.tokens, m_id), m_regionType));
        });
    }

    /// <summary>
    /// Empty hooks for subclasses; closeBtn calls OnClose and the search button calls OnSearch.
    /// </summary>
    public virtual void OnClose()
    {

    }


    public virtual void OnSearch()
    {

    }
    
}
