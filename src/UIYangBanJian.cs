/*
 * Runs the template (样板间) browser, combining a wrap list filled by
 * FunctionInterFace.LoadTempletList, a search box, and a hidden filter side panel. The side panel
 * is built from four static option lists, and those lists must be filled before Start because
 * AddSortItem reads their counts. Room-type and room-style picks are kept in m_roomTypeID and
 * m_roomStyleID, and both are passed to every filtered reload and to searches. The static
 * extWrapContent lets OnExtInit reload the list of the most recently started instance from
 * elsewhere. OnEnable clears the search text, both IDs and the option highlights, then reloads
 * with no filters.
 */
using UnityEngine;
using UnityEngine.UI;
using script.loginRegister;
using System.Collections.Generic;

public class UIYangBanJian : MonoBehaviour
{
    public UIWrapContent content;
    public Button m_screenBtn;

    GameObject go;
    /// <summary>
    /// Overwritten by each instance's Start, so it refers to the latest one.
    /// </summary>
    private static UIWrapContent extWrapContent;

    public InputField searchInput;//搜索框的输入内容
    public Button searchBtn;//搜索按钮
    public GameObject leftObj;//左边输出的模块

    public static List<FunctionInterFace.TempletIfo> sort;//排序搜索
    public static List<FunctionInterFace.TempletIfo> type;//类型排序
    public static List<FunctionInterFace.TempletIfo> roomType;//房间类型
    public static List<FunctionInterFace.TempletIfo> roomStyle;//房间风格

    Transform m_sortObj;
    Transform m_typeObj;
    Transform m_roomTypeObj;
    Transform m_roomStyleObj;
    private string m_roomStyleID;
    private string m_roomTypeID;
    public Button disObj;

    private void Start()
    {
        // 获取预设模板
        go = Singleton<UIManager>.Instance.AddPrefabs(gameObject.transform, "NewYangBanJianItems", Vector3.one);
        // Kept inactive as the clone source; OnInititem activates each clone.
        go.SetActive(false);
        content.goItemPrefab = go;
        extWrapContent = content;
        content.onInitializeItem = OnInititem;
        // Starts with zero items until LoadTempletList supplies data.
        content.Init(0);
        searchBtn.onClick.AddListener(OnSearch);
        // Loads all templates, with empty room type, style and search text.
        SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.LoadTempletList(content, string.Empty, string.Empty, string.Empty));
        m_sortObj = AddSortItem("排序", sort,TemplateRoomType.sort);

        m_typeObj = AddSortItem("类型", type,TemplateRoomType.WholeType);

        m_roomTypeObj = AddSortItem("房间", roomType, TemplateRoomType.roomType);

        m_roomStyleObj = AddSortItem("风格", roomStyle,TemplateRoomType.roomStyle);

        // Called after all four option blocks have been added under leftObj.
        CommonUtils.SortUI(leftObj.transform);
        //左右屏幕筛选按钮
        m_screenBtn.onClick.AddListener(OnSreenEnter);
        disObj.onClick.AddListener(OnSreenExit);

        // The filter panel starts hidden; disObj is shown and hidden together with it.
        leftObj.gameObject.SetActive(false);
    }

    void OnSreenEnter()
    {
        leftObj.gameObject.SetActive(true);
        disObj.gameObject.SetActive(true);
    }

    void OnSreenExit()
    {
        leftObj.gameObject.SetActive(false);
        disObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing until some instance has run Start and set extWrapContent.
    /// </summary>
    public static void OnExtInit()
    {
        if (extWrapContent)
        {
            SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.LoadTempletList(extWrapContent, string.Empty, string.Empty, string.Empty));
        }
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, so the four option Transforms are still null
    /// and the checks below skip them.
    /// </summary>
    void OnEnable()
    {
        //打开正常模板功能时  清除输入内容
        searchInput.text = string.Empty;
        m_roomStyleID = string.Empty;
        m_roomTypeID = string.Empty;
        if (m_sortObj)
        {
            CommonUtils.SetTextColor(m_sortObj);
        }
        if (m_typeObj)
        {
            CommonUtils.SetTextColor(m_typeObj);
        }
        if (m_roomTypeObj)
        {
            CommonUtils.SetTextColor(m_roomTypeObj);
        }
        if (m_roomStyleObj)
        {
            CommonUtils.SetTextColor(m_roomStyleObj);
        }
        SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.LoadTempletList(content, string.Empty, string.Empty, string.Empty));
    }

    Transform AddSortItem(string name, List<FunctionInterFace.TempletIfo> ifo,TemplateRoomType m_type)
    {
        //生成Item
        GameObject item = Singleton<UIManager>.Instance.AddPrefabs(leftObj.transform, "NewSortItem", Vector3.one);
        SortItem m_item = item.GetComponent<SortItem>();
        Transform m_parent = m_item.Obj.transform;
        //设置名字
        m_item.tagText.text = name;
        // Lays out four options per row, rounding up: 6 options give 2 rows and a height of
        // 25*2+40=90, while 0 options give a height of 40.
        int linCount = 0;
        //判断行数
        if (ifo.Count%4 == 0)
        {
            linCount = ifo.Count / 4;
        }
        else
        {
            linCount = ifo.Count / 4 + 1;
        }
        m_item.objRectTrans.sizeDelta = new Vector2(70, 25 * linCount + 40);

        for (int i = 0; i < ifo.Count; i++)
        {
            GameObject go = Singleton<UIManager>.Instance.AddPrefabs(m_parent, "newItems", Vector3.one);
            // The id is stored as the object name and read back in the click handler.
            go.name = ifo[i].id;//房间ID
            go.GetComponent<Text>().text = ifo[i].name;//房间名字

            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                searchInput.text = string.Empty;
                // Only roomType and roomStyle options store an ID; sort and WholeType options just
                // clear the search and reload with the current IDs.
                if (m_type == TemplateRoomType.roomType)
                {
                    m_roomTypeID = go.name;
                }
                else if (m_type == TemplateRoomType.roomStyle)
                {
                    m_roomStyleID = go.name;
                }
                
                SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.LoadTempletList(content, m_roomTypeID, m_roomStyleID, string.Empty));
                CommonUtils.SetTextColor(m_parent, go);
            });
        }
        // Returns the options container, which OnEnable passes to SetTextColor to reset the
        // highlights.
        return m_parent;
    }

    void OnSearch()
    {
        string m_temp = searchInput.text;
        // An empty search shows a tip instead of reloading, and a non-empty one keeps the current
        // room type and style filters.
        if (!string.IsNullOrEmpty(m_temp))
        {
            //回调模板界面
            SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.LoadTempletList(content, m_roomTypeID, m_roomStyleID, m_temp));
        }
        else
        {
            CommonUtils.SetTips(true,"请输入需要搜索的内容");
        }
    }

    private void OnInititem(GameObject go, int dataIndex)
    {
        // Fills each recycled item for its data index before showing it.
        SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.SetTempletBtn(dataIndex, go));
        go.SetActive(true);
    }
}
