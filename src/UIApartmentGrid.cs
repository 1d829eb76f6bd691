/*
 * Shows a paged list of entries fetched from IUrl.community for a search string. Init builds a
 * hidden 360×140 row template for the wrap list and starts loading page 1. Start adds a page
 * control whose callback reloads the same string at the chosen page. Loadcommunityfile stores the
 * page's data in jsonData and sizes the list, and OnInit fills each visible row from it. Clicking
 * a row opens UISearchUnit with the id kept in the row's name.
 */
using Alchemy;
using LitJson;
using Newtonsoft.Json.Linq;
using script;
using script.common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 户型列表 UIApartment
/// 小区proName 城市 proArea  选区provinceCname
/// pageSize 1  第几页pageIndex
/// </summary>
public class UIApartmentGrid : UIHouseBase
{
    public UIWrapContent m_GridWrapContent;
    public Transform m_trans;
    public GameObject m_pageObj;
    UIApartmentGridData mMyData;
    string m_str;
    PageItem m_pageItem;
    JsonData jsonData;

    public override bool Init(UIData data)
    {
        // data must be a UIApartmentGridData. Any other UIData turns the as-cast into null, and
        // the next line then throws.
        mMyData = data as UIApartmentGridData;
        m_str = mMyData.m_str;
        GameObject item = Singleton<UIManager>.Instance.AddPrefabs(transform, "m_apartmentItem", Vector3.one);
        Vector2 itemDelta = new Vector2(360, 140);
        item.GetComponent<RectTransform>().sizeDelta = itemDelta;
        //==================列表加载
        item.SetActive(false);
        m_GridWrapContent.goItemPrefab = item;
        m_GridWrapContent.onInitializeItem = OnInit;
        //加载小区列表
        SystemEvt.StartCoroutineAction(Loadcommunityfile(m_str, 1));
        return true;
    }

    protected override void Start()
    {
        base.Start();
        GameObject pageItem = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem",
         Vector3.zero);
        m_pageItem = pageItem.GetComponent<PageItem>();
        m_pageItem.Init(new PageItemData(1, 1, delegate (int id)
        {
            SystemEvt.StartCoroutineAction(Loadcommunityfile(m_str, id));
        }));
    }

  
    private void OnInit(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        int index = dataIndex;
        // Reads village, province_name, address and id from entry dataIndex of the last loaded
        // page, so rows can only be filled after a successful Loadcommunityfile.
        go.transform.Find("nameText").GetComponent<Text>().text = jsonData[index]["village"].ToString();
        go.transform.Find("numText").GetComponent<Text>().text = "户型图0套";
        go.transform.Find("subordinateText").GetComponent<Text>().text = jsonData[index]["province_name"].ToString();
        go.transform.Find("addressText").GetComponent<Text>().text = jsonData[index]["address"].ToString();
        // The GameObject name carries the entry id, which OnLoadTexture reads back on click.
        go.name = jsonData[index]["id"].ToString();
        UIEventTriggerListener.Get(go).onClick = OnLoadTexture;
    }

    IEnumerator Loadcommunityfile(string str, int m_num = 1)
    {
        // IUrl.community is formatted with the search string and the 1-based page number.
        WWW www = new WWW(string.Format(IUrl.community, str, m_num));
        yield return www;
        print(www.text);
        // On a network error, or on a code other than "200", nothing changes, so the list and the
        // page count still show the previous page.
        if (www.isDone && www.error == null)
        {
            JsonData fridgeJson = JsonMapper.ToObject(www.text);
           if( fridgeJson["code"].ToString()== "200")
            {
                JsonData dataJsonArray = fridgeJson["data"];
                jsonData = dataJsonArray;
                //数量
                int count = 6;
                // Example: 4 entries give count 3, 7 entries give 6, and 12 entries are capped at
                // 6.
                if (dataJsonArray.Count - 1 <= 6)
                {
                    count = dataJsonArray.Count - 1;
                }
                // 总页数
                int pageCount = 0;
                // The total page count comes from data.page_count when that key exists, otherwise
                // from data.extend_data.page_total.
                if (ReadJSON.ContainsKey(fridgeJson["data"], "page_count"))
                {
                    pageCount = int.Parse(dataJsonArray["page_count"].ToString());
                }
                else
                {
                    pageCount = int.Parse(dataJsonArray["extend_data"]["page_total"].ToString());
                }
                CommonUtils.SetPageItemCount(m_pageItem, pageCount);
                m_GridWrapContent.Init(count);
            }
        }
    }

    void OnLoadTexture(GameObject go)
    {
        string str = go.name;
        CommInter.OnOpenWindow(PanelName.UISearchUnit, new UISearchUnitData(str), true, null, UIManager.UITrasType.DefUI);
    }

    public override void OnClose()
    {
        base.OnClose();
        CommInter.OnCloseWindow(PanelName.UIApartmentGrid);
    }

    public override void OnSearch()
    {
        base.OnSearch();
       
    }

}
