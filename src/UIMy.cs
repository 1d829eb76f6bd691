/*
 * Shows the user's saved items as a scrolling, paged list of cells loaded from a web service. The
 * dropdown picks one of three MyData modes, and OnMyDataClicked sets the cell layout and template
 * for that mode. It then starts RefreshSpeciesList, which builds the request URL and hands it to
 * GetGoodsList. A successful reply sets the pager's page count, and ProductInfo stores the reply's
 * data object in the static data field and sizes the wrap content. The wrap content then calls
 * OnInitItem for each cell, and SetGoodsBtn loads that cell's image and fills its labels and click
 * handlers from data by the cell's index.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class UIMy : MonoBehaviour
{
    public InputField m_input;
    public Button m_searchBtn;
	public UIWrapContent wrapContent;
	public GameObject m_pageObj;
	public Dropdown m_dropDown;

	/// <summary>
	/// Current list mode; RefreshSpeciesList and SetGoodsBtn read it to pick the URL and the cell
	/// fields, so it must be set before a load starts.
	/// </summary>
	MyData mType;
	/// <summary>
	/// Static reference to wrapContent, set first in Start; GetGoodsList and ProductInfo reach the
	/// list through it.
	/// </summary>
	public static UIWrapContent m_wrapContent;
	PageItem itemPage;
	/// <summary>
	/// Cell templates: go1 for myDapei, go2 for the other modes. They are kept inactive, and
	/// OnInitItem activates each cell made from them.
	/// </summary>
	private GameObject go1, go2;

    void OnEnable()
    {
        // The pager sends m_input.text, so clearing it here means paging starts with no search
        // after the panel is shown again.
        m_input.text = string.Empty;
    }
    // Use this for initialization
    void Start ()
    {
		m_wrapContent = wrapContent;
		m_dropDown.onValueChanged.AddListener(OnMyDataClicked);

		// The templates must exist before OnMyDataClicked below, which assigns one of them as
		// goItemPrefab.
		go1=Singleton<UIManager>.Instance.AddPrefabs (gameObject.transform,"yangBanJianItems",Vector3.one);
		go2=Singleton<UIManager>.Instance.AddPrefabs (gameObject.transform,"leftWrapContentBtn",Vector3.one);
		go1.SetActive (false);go2.SetActive (false);
		// Matches the 260 by 220 cell size that OnMyDataClicked sets for myDapei.
		go1.GetComponent<RectTransform> ().sizeDelta = new Vector2 (260,220);


		m_wrapContent.onInitializeItem = OnInitItem;



		// The pager is created before the first load because GetGoodsList writes the page count
		// onto itemPage.
		GameObject t_itemObject = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem", Vector3.zero);
		itemPage = t_itemObject.GetComponent<PageItem>();
		// Loads the default myDapei list directly; the listener added above handles later dropdown
		// changes.
		OnMyDataClicked(0);

		itemPage.Init(new PageItemData(1, 1, delegate(int id)
		{
			// The pager hands back a 1-based page number. Paging from here carries the text in
			// the search box, so a search stays applied across pages.
			SystemEvt.StartCoroutineAction (RefreshSpeciesList (id, wrapContent, m_input.text));
		}));

        m_searchBtn.onClick.AddListener(OnSearch);
	}

	void OnSearch()
	{
		string m_str = m_input.text;
		// An empty box shows a tip instead of loading, and a search always starts from page 1.
		if (m_str != string.Empty)
		{
			SystemEvt.StartCoroutineAction(RefreshSpeciesList(1, wrapContent, m_str));
		}
		else
		{
			CommonUtils.SetTips(true, "请输入需要搜索的内容");
		}
	}

	void OnMyDataClicked(int m_value)
	{
		// Dropdown indices 0, 1 and 2 map to the MyData values with the same numbers; any other
		// index keeps the previous mode.
		if (m_value == 0)
		{
			mType = MyData.myDapei;
		}
		else if (m_value == 1)
		{
			mType = MyData.myCollection;
		}
		else if (m_value == 2)
		{
			mType = MyData.userecords;
		}

		// myDapei shows one column of 260 by 220 cells; the other two modes show two columns of
		// 124 by 124 cells.
		if (mType == MyData.myDapei)
		{
			wrapContent.maxPerLine = 1;

			wrapContent.cellWidth = 260;
			wrapContent.cellHeight = 220f;
			wrapContent.goItemPrefab = go1;
		}
		else
		{
			wrapContent.maxPerLine = 2;
			wrapContent.cellWidth = 124;
			wrapContent.cellHeight = 124f;
			wrapContent.goItemPrefab = go2;
		}
		CommonUtils.commonSlidePanel = wrapContent.gameObject;
		// No search text is passed, so switching mode loads page 1 unfiltered.
		SystemEvt.StartCoroutineAction(RefreshSpeciesList(1, wrapContent));

	}


	public IEnumerator RefreshSpeciesList(int m_index, UIWrapContent go,string m_search="")
	{
		SystemEvt.StopCorouttineAction(RefreshSpeciesList(m_index, go));
		if (go != null)
		{
			string m_url = string.Empty;
			// Only myDapei uses the search term; both other modes request IUrl.MyCollection with
			// just the token and page.
			if(mType == MyData.myDapei)
			{
				// With no term the box is cleared too, so its text matches the unfiltered list the
				// pager will then page through.
				if (m_search == string.Empty)
				{
					m_input.text = string.Empty;
					m_url = string.Format(script.common.IUrl.saveHuxingJson, script.loginRegister.LoginSucces.tokens, m_index);
				}
				else
				{
					m_url = string.Format(script.common.IUrl.Search_saveHuxingJson, script.loginRegister.LoginSucces.tokens, m_index,m_search);
				}
			}
			else
			{
				m_url = string.Format(script.common.IUrl.MyCollection, script.loginRegister.LoginSucces.tokens, m_index);
			}
			SystemEvt.StartCoroutineAction(GetGoodsList(m_url));
		}
		yield return null;
	}
	private IEnumerator GetGoodsList(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// On a network error nothing changes and the list keeps what it showed.
		if (www.isDone && www.error==null)
		{
			JsonData data = JsonMapper.ToObject(www.text);
			www.Dispose();
			JsonData getData = data["data"];
			// The code is compared as text, so any value other than "200" empties the list and
			// shows a tip.
			if (data["code"].ToString() == "200")
			{
				int m_count = 0;
				// The page count is read from data.page_count when that key exists, otherwise from
				// data.extend_data.page_total; int.Parse throws if the value found is not an
				// integer.
				if (ReadJSON.ContainsKey(data["data"], "page_count"))
				{
					m_count = int.Parse(getData["page_count"].ToString());
				}
				else
				{
					m_count = int.Parse(getData["extend_data"]["page_total"].ToString());
				}
				CommonUtils.SetPageCount(itemPage.gameObject, m_count);
				SystemEvt.StartCoroutineAction(JsonList(data));
			}
			else
			{
				m_wrapContent.Init(0);

				CommonUtils.SetTips(true, "暂无能匹配的商品");
			}
		}
		SystemEvt.StopCorouttineAction(GetGoodsList(url));
	}

	private IEnumerator JsonList(JsonData json)
	{
		JsonData getData = json["data"];
		// An empty data object leaves the wrap content as it was.
		if (getData.Count > 0)
		{
            List<script.common.GoodsListData> _list = new List<script.common.GoodsListData> ();
			yield return ProductInfo(getData, _list);
		}
		
		SystemEvt.StopCorouttineAction(JsonList(json));
	}

	private IEnumerator ProductInfo(JsonData getData, List<script.common.GoodsListData> _list)
	{
		data=getData;
		yield return true;

		// The data object holds the rows under "0".."n-1" and the page total under one more key,
		// so it has one member more than there are rows. For example, 11 members give 10 cells.
		int m_count = getData.Count-1;

		// The row count becomes both the visible count and the data count before Init rebuilds the
		// cells.
		m_wrapContent.viewCount=m_count;
		m_wrapContent.setDataCount(m_count);
		m_wrapContent.Init(m_count);
		yield return null;
	}
	/// <summary>
	/// Shared with OnInitItem and SetGoodsBtn, which index it by a cell's dataIndex; each new reply
	/// replaces it.
	/// </summary>
	private static JsonData data;

	/// <summary>
	/// Wrap content callback for each cell it fills. It activates the cell, since the templates are
	/// inactive, and sets BackImage to a height of 170.
	/// </summary>
	void OnInitItem(GameObject go,int dataIndex)
	{
		go.SetActive (true);

		Transform m_back=go.transform.Find ("BackImage");
		if(m_back)
		{
			RectTransform m_rect=m_back.GetComponent<RectTransform>();
			m_rect.sizeDelta=new Vector2(m_rect.sizeDelta.x,170);
		}

		// Each cell loads in its own coroutine, so cells fill in the order their images arrive.
		SystemEvt.StartCoroutineAction (SetGoodsBtn (dataIndex, go));
	}
    /// <summary>
    /// Sets the current huxing name only when one is given, then restores the house by id;
    /// int.Parse throws if m_id is not an integer.
    /// </summary>
    void OnHome(string m_name, string m_id)
    {
        if (m_name != string.Empty)
        {
            HouseMng.CurHuxingName = m_name;
        }
        RegainHouseMgr.RegainHouseData(int.Parse(m_id), true);
    }
	/// <summary>
	/// Takes the image URL from row i and fills cell btn once the image arrives. After a failed
	/// request it waits 3 seconds and tries again. The counter reaches 4 on the fourth failure, so
	/// at most four requests are made.
	/// </summary>
	public IEnumerator SetGoodsBtn(int i,GameObject btn){
		int id=0;
		string url=string.Empty;
		if(mType==MyData.myDapei)
		{
			url=ReadJSON.Check_JsonList(data, i, "order_img");
		}
		else
		{
			url=ReadJSON.Check_JsonList(data, i, "img");
		}
		while (true)
		{
			using (WWW www=new WWW(url)) {
				yield return  www;
				if (www.error == null && www.isDone) {
					id = 0;
					Texture tt = www.texture;
					www.Dispose ();
					// The cell object may have been destroyed during the download.
					if (btn) {
						if(mType==MyData.myDapei)
						{
							btn.transform.Find("BackImage").GetComponent<RawImage>().texture=tt;
							btn.transform.Find("TimeText").GetComponent<Text>().text=data[i]["create_time"].ToString();
	                        string m_id = data[i]["id"].ToString();
	                        string m_name = data[i]["name"].ToString();
	                        btn.name = m_id;
	                        btn.transform.Find("UserName").GetComponent<Text>().text = m_name;
	                        Button go_Obj = btn.GetComponent<Button>();
	                        // Cells are recycled, so old handlers are removed first; otherwise one
	                        // click would open every house the cell had shown before.
	                        go_Obj.onClick.RemoveAllListeners();
	                        btn.transform.Find("btn").GetComponent<Button>().onClick.RemoveAllListeners();
	                        go_Obj.onClick.AddListener(() =>
	                        {
	                            OnHome(m_name, m_id);
	                        });
	                        btn.transform.Find("btn").GetComponent<Button>().onClick.AddListener(() =>
	                        {
	                            OnHome(m_name, m_id);
	                        });
						}
						else
						{
							btn.transform.Find("frame").GetComponent<RawImage>().texture=tt;
							btn.transform.Find("Text").gameObject.SetActive(false);
							string m_rid=data[i]["rid"].ToString();
							btn.name = m_rid;
							btn.GetComponent<Button>().interactable=true;

							// The product details for this rid are fetched next to configure the
							// cell's DownAssetManager.
							SystemEvt.StartCoroutineAction(GetTypeByRid(script.common.IUrl.goods_info+m_rid,btn));
						}
					}
					yield break;
				}
				if (www.error!=null) {
					id++;
					if(id>3){
						yield break;
					}
					yield  return new WaitForSeconds (3);
				}
				else
				{
					yield break;
				}
			}
		}
	}

	private IEnumerator  GetTypeByRid(string url,GameObject m_obj)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.isDone)
		{
			JsonData data = JsonMapper.ToObject(www.text);
			www.Dispose();
			JsonData getData = data["data"];
			DownAssetManager m_assetManager = m_obj.GetComponent<DownAssetManager>();
			// The component is added once and reconfigured each time, so a recycled cell takes
			// the type and data of the product it now shows.
			if (!m_assetManager)
			{
				m_assetManager = m_obj.AddComponent<DownAssetManager>();
			}
			m_assetManager.m_ison = false;
			m_assetManager.jsonData = getData;
			if (ReadJSON.ContainsKey(getData, "layer"))
			{
				m_assetManager.type = getData["layer"].ToString();
			}
		}
		SystemEvt.StopCorouttineAction(GetTypeByRid(url, m_obj));
	}

	/// <summary>
	/// Values match the dropdown indices used in OnMyDataClicked.
	/// </summary>
	public enum MyData
	{
		myDapei=0,
		myCollection=1,
		userecords=2
	}
}
