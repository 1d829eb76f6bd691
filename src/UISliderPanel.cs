/*
 * Shows a paged list of goods in a recycled scroll view. Init starts LoadList for page 1, which
 * fetches the URL from UISliderPanelData with the page number appended, keeps the returned data
 * and sets the page and item counts. OnEnable creates the item prefab and the page control once;
 * picking a page reloads the list for that page. As the wrap content asks for items, OnInitItem
 * fills each one from the stored data, starts its image download and hands the goods data to a
 * DownAssetManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using script.common;
using MessageDef;
using LitJson;

public class UISliderPanel : UIBase {
    public static int pageIndex = 1;
    public UIWrapContent wrapContent;
    public InputField searchInput;

    public Button searchBtn;

    public GameObject pageObj;
    public PageItem itemPage;
    private UISliderPanelData _mMyData;

    public RectTransform rectTrans;

    public GameObject[] tempObj;
    public Button[] btns;
    GameObject go;

    /// <summary>
    /// 模板数据
    /// </summary>
    string m_url;
    /// <summary>
    /// 模板数据
    /// </summary>
    JsonData jsonData;
    /// <summary>
    /// 加载类型
    /// </summary>
    CommIngType m_type;

    GameObject m_CotentGo;

    #region 初始化

    public override bool Init(UIData data) {
        _mMyData = data as UISliderPanelData;
        m_type = EnumList.m_commType;
        m_url = _mMyData.url;
        SystemEvt.StartCoroutineAction(LoadList());
        return true;
    }


    protected override void Start() {
        base.Start();

        searchBtn.onClick.AddListener(OnSearch);
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    IEnumerator LoadList(int m_currPage = 1) {
        // The page number is appended to the URL as text, e.g. page 3 adds "3" to the end.
        WWW www = new WWW(m_url + m_currPage);
        yield return www;
        if (www.error == null && www.isDone) {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200") {
                JsonData data = json["data"];
                // Kept for OnInitItem, which indexes it by each item's data index.
                jsonData = data;
                int _pageCount = 0;
                // The page count comes from data.page_count when present, otherwise from
                // data.extend_data.page_total.
                if (ReadJSON.ContainsKey(json["data"], "page_count")) {
                    _pageCount = (int.Parse(data["page_count"].ToString()));
                } else {
                    _pageCount = (int.Parse(data["extend_data"]["page_total"].ToString()));
                }
                CommonUtils.SetPageItemCount(itemPage, _pageCount);
                int _count = data.Count;
                // The item count passed is one less than the number of entries in data.
                wrapContent.Init(_count - 1);
            } else {
                // On a non-200 code the message in data is shown, and both the list and the pager
                // are set to zero.
                CommonUtils.SetTips(true, json["data"].ToString());
                wrapContent.Init(0);
                CommonUtils.SetPageItemCount(itemPage, 0);
            }
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The prefab and the page control are created only on the first enable; later enables
        // reuse them.
        if (m_CotentGo == null) {
            m_CotentGo = UIManager.Instance.AddPrefabs(gameObject.transform, "leftWrapContentBtn", Vector3.one);
            m_CotentGo.SetActive(false);
            wrapContent.goItemPrefab = m_CotentGo;
        }
        wrapContent.onInitializeItem = OnInitItem;
        if (itemPage == null) {
            GameObject tempGo = UIManager.Instance.AddPrefabs(pageObj.transform, "pageItem", Vector3.zero);
            itemPage = tempGo.GetComponent<PageItem>();
            // Choosing a page calls LoadList with that page's id.
            itemPage.Init(new PageItemData(1, 1, (id) => {
                SystemEvt.StartCoroutineAction(LoadList(id));
            }));
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    #endregion

    #region 内部声明

    #region 字段
    #endregion

    #region 窗体载入

    #endregion

    #region 事件程序

    #region 基础

    void OnInitItem(GameObject go, int dataIndex) {
        go.SetActive(true);
        int _i = dataIndex;
        JsonData _json = jsonData[_i];
        string m_id = _json["goods_id"].ToString();

        // Entries without a layer field default to "0" and log an error.
        string m_layer = "0";
        if (ReadJSON.ContainsKey(_json, "layer")) {
            m_layer = _json["layer"].ToString();
        } else {
            Debug.LogError("不存在layer字段，");
        }

        // The recycled item is renamed to the goods id it now shows.
        go.name = m_id;

        SystemEvt.StartCoroutineAction(SetTempletBtn(jsonData[_i]["img"].ToString(), go, m_id, m_layer, jsonData[_i]));

        // The download component is attached once; a recycled item takes the good it now shows.
        if (!go.GetComponent<DownAssetManager>()) {
            go.AddComponent<DownAssetManager>();
        }
        go.GetComponent<DownAssetManager>().jsonData = _json;
        go.GetComponent<DownAssetManager>().type = m_layer;
    }

    /// <summary>
    /// 设置模板按钮
    /// </summary>
    /// <param name="m_imgUrl">图片地址</param>
    /// <param name="m_go">实例对象</param>
    public IEnumerator SetTempletBtn(string m_imgUrl, GameObject m_go, string m_id, string m_layer, JsonData m_jsonData = null) {
        WWW www = new WWW(m_imgUrl);
        yield return www;
        if (www.isDone && www.error == null) {
            Texture2D _texture = www.texture;
            www.Dispose();
            // The item may have been destroyed during the download; Unity treats a destroyed
            // object as false here.
            if (m_go) {
                // Line-type goods keep the image's aspect ratio at a width of 124: a 248x100
                // texture gives 124/248*100 = 50, so the frame becomes 122 by 48.
                if (EnumList.m_commType == CommIngType.cell_DecoratingLine || EnumList.m_commType == CommIngType.yz_DecoratingLine || EnumList.m_commType == CommIngType.yz_KickingLine || EnumList.m_commType == CommIngType.cell_dingjiaoxian) {
                    float m_num = 124f / _texture.width * _texture.height;
                    m_go.transform.Find("frame").GetComponent<RectTransform>().sizeDelta = new Vector2(122, m_num - 2);
                }

                m_go.transform.Find("frame").GetComponent<RawImage>().texture = _texture;
                // The caption is cleared once the image is shown.
                m_go.transform.Find("Text").GetComponent<Text>().text = "";
            }
        }
    }

    void OnSearch() {
        string searchStr = searchInput.text;
        // An empty query only shows a tip.
        if (searchStr == string.Empty) {
            CommonUtils.SetTips(true, "请输入搜索内容");
            return;
        }
    }
    #endregion

    #endregion

    #region 方法

    #endregion

    #endregion
}

/// <summary>
/// 户型列表数据
/// </summary>
public class UISliderPanelData : UIData {
    /// <summary>
    /// UISliderPanel.Init reads url from this object and takes its load type from EnumList, not
    /// from this field.
    /// </summary>
    public CommIngType type;
    public int countPage;
    public int currPage;
    public string url;
    
    public UISliderPanelData(CommIngType _type, string _url, int _countPage, int _currPage, OnJumpBtn _mFunc = null) {
        type = _type;
        countPage = _countPage;
        currPage = _currPage;
        mFunc = _mFunc;
        url = _url;
    }

    public delegate void OnJumpBtn(int id);
    public OnJumpBtn mFunc { get; private set; }
}
