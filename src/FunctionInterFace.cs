/*
 * Drives the catalogue, brand and template screens by downloading JSON over WWW and pushing the
 * results into shared static state: the item list, the raw data array, and the active wrap-content
 * grid with its pager. A goods refresh picks a URL and takes the panel's grid, GetGoodsList reads
 * the page count, LoadGoods fetches one page, and JsonList with ProductInfo fill list and
 * jsonShare before telling the grid how many cells to show. Per-cell fillers such as SetGoodsBtn,
 * SetTempletBtn and SetBrandsBtn then read list by cell index, so the matching loader must have
 * run first. Dropdown, filter, ad, map and data loaders follow the same pattern: fetch, check the
 * code field, then fill or dispatch. A single tryTimes counter bounds the retries of every
 * coroutine, and the structure and door buttons are wired to creation handlers.
 */
using DG.Tweening;
using LitJson;
using script.common;
using script.loginRegister;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FunctionInterFace
    {
    #region   商品对象列表
    /// <summary>
    /// Rows behind the active grid. Each loader replaces it with a new list, and the cell fillers
    /// index it by cell number, so it must come from the loader that fed the current grid.
    /// </summary>
    public static List<GoodsListData> list;
    /// <summary>
    /// Raw data array of the last goods page. It is stored beside list so that jsonShare[i]
    /// describes the same item as list[i] in SetGoodsBtn.
    /// </summary>
    public static JsonData jsonShare;
    /// <summary>
    /// Retry counter shared by every coroutine here. The refresh entry points reset it to zero, and
    /// a retry is abandoned once the old value read by tryTimes++ exceeds 30, so at most 31 retries
    /// run between resets.
    /// </summary>
    public static int tryTimes;

    /// <summary>
    /// Grid and pager taken from whichever panel was refreshed last. ProductInfo, GetGoodsList and
    /// the brand loaders write into these, so a refresh must set them before its download
    /// completes.
    /// </summary>
    private static UIWrapContent wrapContent;
    private static PageItem pageItem;
    #endregion


    #region  商品的数据储存对象
    /// <summary>
    /// Scratch fields written by ProductInfo for each entry and then copied into a new
    /// GoodsListData. They are not cleared between entries.
    /// </summary>
    private static string _goodsId;
    private static string _name;
    private static string _goodsNo;
    private static string _comments;
    private static string _sale;
    private static string _grade;
    private static string _img;
    private static string _sellPrice;
    private static string _goodzuheJson;
    /// <summary>
    /// Goods URL of the brand opened from the brand list. GetBrandGoodsList rebuilds it only while
    /// the load mode is Brand and reuses it for later pages.
    /// </summary>
    private static string brandurl;

    #endregion  

    #region 接口参数属性


    #region  厅室
    /// <summary>
    /// Ids aligned with the options of the room style and room type dropdowns. RefreshDropList
    /// fills them, and slot 0 holds an empty id for the placeholder option.
    /// </summary>
    public static string[] m_styleRoom;
    public static string[] m_RoomType;
    #endregion

    /// <summary>
    /// Ids for the estate dropdown, aligned the same way, with slot 0 empty.
    /// </summary>
    public static string[] m_GetChoiceEstate;
    #endregion

    public FunctionInterFace()
    {
    }
    /// <summary>
    /// 创建室内结构
    /// </summary>
    public static void CreatJieGou(GameObject btn, int index)
    {
        // Each index binds one structure handler to the button's pointer-down event. An index
        // outside 0 to 3 adds no handler here.
        switch (index)
        {

            case 0:  //柱子
                ShareFunction.EventSelf(btn, EventTriggerType.PointerDown, Zhuzi);
                break;
            case 1: //横梁
                ShareFunction.EventSelf(btn, EventTriggerType.PointerDown, HengLiang);
                break;
            case 2:  //地台
                ShareFunction.EventSelf(btn, EventTriggerType.PointerDown, Ditai);
                break;
            case 3: //洞口
                ShareFunction.EventSelf(btn, EventTriggerType.PointerDown, Hole);
                break;
        }
    }

    private static IEnumerator TurnModel()
    {
        // Placing a structure switches to the 3D view unless the free 3D view is on, and freezes
        // the camera in both cases.
        if (EnumList.viewMode != Enums.ViewType.Free)
        {
            Mess.OnViewState(Enums.ViewType.ThreeD);
        }
        Cam.freezeCam = true;
        yield return null;
    }
    /// <summary>
    /// 创建柱子
    /// </summary>
    private static void Zhuzi(BaseEventData data)
    {
        // Every structure handler runs the same three steps and differs only in the type passed to
        // CreateJieGou. It closes the house-restore state, switches the view through TurnModel,
        // then creates the structure.
        RegainHouseMgr.backmgr = RegainHouseMgr.BackMgr.close;
        SystemEvt.StartCoroutineAction(TurnModel());
        JieGouMgr.CreateJieGou(JieGouMgr.JieGouType.zhuzi);
    }
    /// <summary>
    /// 创建横梁
    /// </summary>
    private static void HengLiang(BaseEventData data)
    {
        RegainHouseMgr.backmgr = RegainHouseMgr.BackMgr.close;
        SystemEvt.StartCoroutineAction(TurnModel());
        JieGouMgr.CreateJieGou(JieGouMgr.JieGouType.hengliang);
    }
    /// <summary>
    /// 创建地台
    /// </summary>
    private static void Ditai(BaseEventData data)
    {
        RegainHouseMgr.backmgr = RegainHouseMgr.BackMgr.close;
        SystemEvt.StartCoroutineAction(TurnModel());
        JieGouMgr.CreateJieGou(JieGouMgr.JieGouType.ditai);
    }
    /// <summary>
    /// 创建洞口
    /// </summary>
    private static void Hole(BaseEventData data)
    {
        RegainHouseMgr.backmgr = RegainHouseMgr.BackMgr.close;
        SystemEvt.StartCoroutineAction(TurnModel());
        JieGouMgr.CreateJieGou(JieGouMgr.JieGouType.hole);
    }
    //创建门窗
    public static void CreatDoorWindow(GameObject obj, int index)
    {
        // Indexes 0 to 5 map to door and window creators in DWMng. Any other index binds nothing.
        switch (index)
        {
            //单开门
            case 0:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.DanKdoor);
                break;
            //对开门
            case 1:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.ShuangKdoor);
                break;
            //推拉门
            case 2:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.TuiLadoor);
                break;
            //矩形窗
            case 3:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.RectWindow);
                break;
            //飘窗
            case 4:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.PiaoWindow);
                break;
            //落地窗
            case 5:
                ShareFunction.EventSelf(obj, EventTriggerType.PointerDown, DWMng.LuoDiWindow);
                break;
        }
    }


    #region   样板间
    /// <summary>
    /// Filter entry for the template panel. The fixed entries built in IniTempletPanl set only id
    /// and name, with id equal to the shown text, while server entries also carry sort and
    /// create_time.
    /// </summary>
    public struct TempletIfo
    {
        public string id;
        public string name;
        public string sort;
        public string create_time;

    }
    /// <summary>
    /// 热门样板间
    /// </summary>
    public static IEnumerator LoadTempletList(UIWrapContent wrapContent, string m_roomStyleID, string m_roomTypeID, string m_searchStr = "")
    {
        string url_t = string.Empty;
        // An empty search string selects the plain listing URL. Otherwise the search URL also
        // takes the search text as its fourth format argument.
        if (m_searchStr == string.Empty)
        {
            url_t = string.Format(IUrl.TempletHouse, LoginSucces.tokens, m_roomStyleID, m_roomTypeID);
        }
        else
        {
            url_t = string.Format(IUrl.Search_TempletHouse, LoginSucces.tokens, m_roomStyleID, m_roomTypeID, m_searchStr);
        }
        WWW www = new WWW(url_t);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json_t = JsonMapper.ToObject(www.text);
            if (json_t["code"].ToString() != "200")
            {
                yield break;
            }
            JsonData getData_t = json_t["data"];
            // Requires at least two entries in data. With one or none the grid is emptied and the
            // empty-popup message is raised, so a single template goes down the else branch.
            if (getData_t.Count - 1 > 0)
            {
                // Counts the entries that have an id, then the second loop reads that many entries
                // by position from the start. With three entries where only two carry an id,
                // entries 0 and 1 are read.
                int m_count_t = 0;
                for (int i = 0; i < getData_t.Count; i++)
                {
                    if (!ReadJSON.ContainsKey(getData_t[i], "id"))
                    {
                        continue;
                    }
                    m_count_t++;
                }
                List<GoodsListData> samp_list = new List<GoodsListData>();
                for (int i = 0; i < m_count_t; i++)
                {
                    GoodsListData temp_d = new GoodsListData
                    {
                        _goodsId = getData_t[i]["id"].ToString(),
                        _name = getData_t[i]["name"].ToString(),
                        _img = getData_t[i]["order_img"].ToString(),
                        _createTime = getData_t[i]["create_time"].ToString(),
                    };
                    samp_list.Add(temp_d);
                }
                list = samp_list;
                // The visible count is fixed at 20 here, while the data count and Init take the
                // number of entries read. The popup flag is raised only when that number is zero.
                wrapContent.viewCount = 20;
                wrapContent.setDataCount(m_count_t);
                MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = m_count_t <= 0 });
                wrapContent.Init(m_count_t);

            }
            else
            {
                wrapContent.Init(0);
                MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = true });
            }

        }


    }
    /// <summary>
    /// 填充样板间
    /// </summary>
    public static IEnumerator SetTempletBtn(int i, GameObject btn)
    {
        // Reads list, so it must run after LoadTempletList has stored the template rows. i is the
        // cell index into that list.
        if (list == null)
        {
            yield break;
        }
        WWW w = new WWW(list[i]._img);
        yield return w;
        if (w.isDone && w.error == null)
        {
            Texture2D tex = w.texture;
            w.Dispose();
            // The button may have been destroyed while the image downloaded, so it is checked
            // before use.
            if (btn)
            {
                string m_name = list[i]._name;
                string m_id = list[i]._goodsId;
                // The button is named after the template id, and the click handler captures the
                // name and id read here.
                btn.name = m_id;
                Transform frame = btn.transform.Find("BackImage");
                frame.gameObject.GetComponent<RawImage>().texture = tex;
                btn.transform.Find("UserName").gameObject.GetComponent<Text>().text = m_name;
                // Cells are filled again on every list load, so the old listener goes first.
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
                btn.GetComponent<Button>().onClick.AddListener(() => { mBackYanBanHouse(m_name, m_id); });
            }
        }
        else if (w.error == null)
        {
            // Retry path for a request that reports no error but is not done. It waits three
            // seconds and runs again for the same cell, sharing tryTimes with every other retry.
            if (tryTimes++ > 30)
            {
                yield break;
            }
            yield return new WaitForSeconds(3);
            yield return SetTempletBtn(i, btn);
        }
        yield break;
    }
    private static void mBackYanBanHouse(string m_name, string m_id)
    {

        // An empty name leaves HouseMng.CurHuxingName as it was. The id must parse as an integer,
        // or int.Parse throws before RegainHouseData runs.
        if (m_name != string.Empty)
        {
            HouseMng.CurHuxingName = m_name;
        }
        RegainHouseMgr.RegainHouseData(int.Parse(m_id), false, false);
        // OrderID is cleared only after RegainHouseData has been called.
        LoginSucces.OrderID = null;
    }
    /// <summary>
    /// 刷新样板间筛选条件
    /// </summary>
    public static IEnumerator IniTempletPanl()
    {
        // The sort and type filters are fixed two-entry lists rebuilt on every call, before any
        // download.
        UIYangBanJian.sort = new List<TempletIfo>();
        TempletIfo temp = new TempletIfo();
        temp.id = "最新";
        temp.name = "最新";
        UIYangBanJian.sort.Add(temp);
        TempletIfo temp2 = new TempletIfo();
        temp2.id = "推荐";
        temp2.name = "推荐";
        UIYangBanJian.sort.Add(temp2);

        UIYangBanJian.type = new List<TempletIfo>();
        TempletIfo temp3 = new TempletIfo();
        temp3.id = "单间";
        temp3.name = "单间";
        UIYangBanJian.type.Add(temp3);
        TempletIfo temp4 = new TempletIfo();
        temp4.id = "全屋";
        temp4.name = "全屋";
        UIYangBanJian.type.Add(temp4);

        // Both requests are created before either is awaited, so the style download is already
        // under way while the type download is awaited.
        WWW www = new WWW(IUrl.RoomType);
        WWW wwwStyle = new WWW(IUrl.RoomStyle);
        yield return www;
        yield return wwwStyle;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();
            // A non-200 type response ends the coroutine, so the style response is never read.
            if (json["code"].ToString() != "200")
            {
                yield break;
            }
            JsonData getData = json["data"];
            int m_count = 0;
            for (int i = 0; i < getData.Count; i++)
            {
                if (!ReadJSON.ContainsKey(getData[i], "id"))
                {
                    continue;
                }
                m_count++;
            }
            UIYangBanJian.roomType = new List<TempletIfo>();
            for (int i = 0; i < m_count; i++)
            {
                TempletIfo item = new TempletIfo
                {
                    id = getData[i]["id"].ToString(),
                    name = getData[i]["name"].ToString(),
                    sort = getData[i]["sort"].ToString(),
                    create_time = getData[i]["create_time"].ToString(),
                };
                UIYangBanJian.roomType.Add(item);

            }
        }
        else if (www.error == null)
        {
            // The retry restarts the whole method, rebuilding the fixed lists and sending both
            // requests again. When it returns, this call still goes on to read its own style
            // request below.
            if (tryTimes++ > 30)
            {
                yield break;
            }
            yield return new WaitForSeconds(3);
            yield return IniTempletPanl();
        }
        //===============================================
        if (wwwStyle.isDone && wwwStyle.error == null)
        {
            // Parsed like the type list: id-bearing entries are counted, and that many are read
            // from the start into roomStyle.
            JsonData json = JsonMapper.ToObject(wwwStyle.text);
            wwwStyle.Dispose();
            if (json["code"].ToString() != "200")
            {
                yield break;
            }
            JsonData getData = json["data"];
            int m_count = 0;
            for (int i = 0; i < getData.Count; i++)
            {
                if (!ReadJSON.ContainsKey(getData[i], "id"))
                {
                    continue;
                }
                m_count++;
            }
            UIYangBanJian.roomStyle = new List<TempletIfo>();
            for (int i = 0; i < m_count; i++)
            {
                TempletIfo item = new TempletIfo
                {
                    id = getData[i]["id"].ToString(),
                    name = getData[i]["name"].ToString(),
                    sort = getData[i]["sort"].ToString(),
                    create_time = getData[i]["create_time"].ToString(),
                };
                UIYangBanJian.roomStyle.Add(item);

            }
        }
        else if (wwwStyle.error == null)
        {
            if (tryTimes++ > 30)
            {
                yield break;
            }
            yield return new WaitForSeconds(3);
            yield return IniTempletPanl();
        }
    }
    #endregion




    /// <summary>
    /// 获取下一级刷新商品列表
    /// </summary>
    /// <param name="species">分类ID</param>
    /// <param name="go">管理商品列表遍历的物体</param>
    public static IEnumerator RefreshSpeciesList(string species, GameObject go = null, EnumList.OnGoodsClass m_goods = EnumList.OnGoodsClass.none, string m_url = "")
    {
        // The goods mode is set globally first. The current species is updated only for mode none,
        // so the other modes keep the previous species.
        EnumList.onGoodsClss = m_goods;
        SystemEvt.StopCorouttineAction(RefreshSpeciesList(CommData.curSpecies, go));
        tryTimes = 0;
        if (m_goods == EnumList.OnGoodsClass.none)
        {
            CommData.curSpecies = species;
        }
        // Without a panel argument the shared slide panel is used. If that is also null, nothing
        // is loaded and the coroutine ends after one frame.
        if (go == null)
        {
            go = CommonUtils.commonSlidePanel;
        }
        if (go != null)
        {
            UICommSliderPanel panel = go.GetComponent<UICommSliderPanel>();
            // The panel's grid and pager become the shared targets, and the grid is emptied before
            // the new download starts.
            wrapContent = panel.content;
            pageItem = panel.itemPage;
            wrapContent.Init(0);
            string url = IUrl.goods_by_cate + species; //获取分类下级、根据分类ID获得商品列表
            // How the URL is chosen. In the model library, a search formats the search URL with
            // species as the text, the getPipai and getColor modes use m_url as given, and
            // anything else lists the category. The brand hall formats the brand goods URL with an
            // empty first argument. Other types keep the category URL built above.
            if (EnumList.m_commType == CommIngType.modelLibrary)
            {
                if (m_goods == EnumList.OnGoodsClass.getSearch)
                {
                    url = string.Format(IUrl.serach, species);
                }
                else if (m_goods == EnumList.OnGoodsClass.getPipai || m_goods == EnumList.OnGoodsClass.getColor)
                {
                    url = m_url;
                }
                else
                {
                    url = IUrl.goods_by_cate + species;
                }



            }
            else if (EnumList.m_commType == CommIngType.yz_grindingKnife)
            {
                url = IUrl.goods_by_cate + species;  //磨刀的url
            }
            else if (EnumList.m_commType == CommIngType.yz_ceramicTile)
            {
                url = IUrl.goods_by_cate + species;  //瓷砖
            }
            else if (EnumList.m_commType == CommIngType.brandHall)
            {
                url = string.Format(IUrl.brand_list_goods, string.Empty, species);//快速导购
            }
            // Only the first request starts here; GetGoodsList reads the page count and starts the
            // page load itself.
            SystemEvt.StartCoroutineAction(GetGoodsList(url, m_goods));
        }

        yield return null;
    }

    public static IEnumerator RefreshSpeciesList(string m_url, int m_index, GameObject go = null)
    {
        // Unlike the other overload, this one always replaces go with the shared slide panel, does
        // not reset tryTimes, and leaves the goods mode as it was.
        go = CommonUtils.commonSlidePanel;
        SystemEvt.StopCorouttineAction(RefreshSpeciesList(m_url, m_index, go));
        UICommSliderPanel panel = go.GetComponent<UICommSliderPanel>();
        wrapContent = panel.content;
        pageItem = panel.itemPage;
        wrapContent.Init(0);

        SystemEvt.StartCoroutineAction(GetGoodsList(m_url, EnumList.OnGoodsClass.none));
        yield return null;
    }

    /// <summary>
    /// 获取下一级刷新商品列表
    /// </summary>
    /// <param name="m_url">商品列表地址</param>
    /// <param name="go">管理商品列表遍历的物体</param>
    public static IEnumerator NewRefreshSpeciesList(string m_url, GameObject go = null)
    {
        //先停止之前刷新过程
        SystemEvt.StopCorouttineAction(NewRefreshSpeciesList(CommData.curSpecies, go));
        tryTimes = 0;
        if (go == null)
        {
            go = CommonUtils.commonSlidePanel;
        }
        // Same as the first overload without URL selection: m_url is used as given and mode none
        // is passed on.
        if (go != null)
        {
            UICommSliderPanel panel = go.GetComponent<UICommSliderPanel>();
            wrapContent = panel.content;
            pageItem = panel.itemPage;
            wrapContent.Init(0);

            SystemEvt.StartCoroutineAction(GetGoodsList(m_url, EnumList.OnGoodsClass.none));
        }

        yield return null;
    }

    /// <summary>
    /// 从网上获得商品列表并遍历
    /// </summary>
    private static IEnumerator GetGoodsList(string url, EnumList.OnGoodsClass m_goods = EnumList.OnGoodsClass.none)
    {

        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();
            JsonData getData = json["data"];
            if (json["code"].ToString() == "200")
            {
                // A missing pager ends the load before the grid is touched.
                if (pageItem == null)
                {
                    yield break;
                }
                int page = 0;
                // The page count comes from data.page_count when present, otherwise from
                // data.extend_data.page_total. int.Parse throws if the value is not numeric.
                if (ReadJSON.ContainsKey(json["data"], "page_count"))
                {
                    page = int.Parse(getData["page_count"].ToString());
                }
                else
                {
                    page = int.Parse(getData["extend_data"]["page_total"].ToString());
                }
                // The pager gets the slider panel's current page index together with the total. A
                // total of zero skips the page load, and only a search then shows the no-goods
                // tip.
                pageItem.PageData(UICommSliderPanel.pageIndex, page);
                if (page != 0)
                {
                    SystemEvt.StartCoroutineAction(LoadGoods(url));
                }

                if (page == 0 && m_goods == EnumList.OnGoodsClass.getSearch)
                {
                    CommonUtils.SetTips(true, "暂无商品", false);
                }
            }
            else
            {
                // On a non-200 code, the data field is shown as the tip text and the empty-popup
                // message is sent with false.
                MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = false });
                CommonUtils.SetTips(true, getData.ToString());
            }
        }
        // A failed request only ends the coroutine, so the grid stays at the Init(0) its caller
        // applied.
        SystemEvt.StopCorouttineAction(GetGoodsList(url, m_goods));
    }

    /// <summary>
    ///加载更多
    /// </summary>
    private static IEnumerator LoadGoods(string url)
    {
        // The page number is appended with an ampersand, so url must already carry a query string.
        // With pageIndex 3 the request is url + "&curpage=3".
        var src = url + "&curpage=" + UICommSliderPanel.pageIndex;
        var _w = new WWW(src);
        yield return _w;
        if (_w.isDone && _w.error == null)
        {
            // The page body is parsed by JsonList, which fills list and the grid through
            // ProductInfo. A failed request leaves the grid as it was.
            yield return JsonList(_w.text);
        }
        _w.Dispose();
        SystemEvt.StopCorouttineAction(LoadGoods(url));
    }

    /// <summary>
    /// 对获得的列表数据格式处理
    /// </summary>
    private static string ConvertToUTF8(string str)
    {
        var reg = new System.Text.RegularExpressions.Regex("(?i)\\\\[uU]([0-9a-f]{4})");
        return reg.Replace(str.Replace("#", "\\"),
                m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }

    /// <summary>
    /// 解析最常用接口的获得的数据
    /// </summary>
    private static IEnumerator JsonList(string str)
    {
        JsonData json = JsonMapper.ToObject(str);
        JsonData getData = json["data"];
        if (json["code"].ToString() == "200")
        {
            // An empty data array leaves list and the grid untouched. Otherwise a fresh list is
            // built, and the old one stays in place until ProductInfo swaps it.
            if (getData.Count > 0)
            {
                List<GoodsListData> _list = new List<GoodsListData>();
                yield return ProductInfo(getData, _list);

            }
        }
        else
        {
            // A non-200 code shows the data field as a tip and changes nothing else.
            CommonUtils.SetTips(true, getData.ToString());
        }
        SystemEvt.StopCorouttineAction(JsonList(str));
    }
    /// <summary>
    /// 组装商品信息并保存并刷新
    /// </summary>
    private static IEnumerator ProductInfo(JsonData getData, List<GoodsListData> _list)
    {
        // The loop stops one short of Count, so the last entry of data is never read as an item,
        // and the grid counts below use the same Count - 1. With 21 entries, 20 items are built
        // and the grid shows 20 cells.
        for (int i = 0; i < getData.Count - 1; i++)
        {
            //筛选非商品
            if (ReadJSON.Check_JsonList(getData, i, "id") == null)
            {
                // When the id lookup yields null, the entry is read as a goods item with goods_id,
                // goods_no, sale, grade, img and sell_price. Otherwise it is read as a design
                // scheme with id, name, image and json.
                _goodsId = ReadJSON.Check_JsonList(getData, i, "goods_id");
                _name = ReadJSON.Check_JsonList(getData, i, "name");
                _goodsNo = ReadJSON.Check_JsonList(getData, i, "goods_no");
                _sale = ReadJSON.Check_JsonList(getData, i, "sale");
                _grade = ReadJSON.Check_JsonList(getData, i, "grade");
                _img = ReadJSON.Check_JsonList(getData, i, "img");
                _sellPrice = ReadJSON.Check_JsonList(getData, i, "sell_price");
                
            }
            else//多户型
            {
                _goodsId = ReadJSON.Check_JsonList(getData, i, "id"); //设计方案id
                _name = ReadJSON.Check_JsonList(getData, i, "name");
                _img = ReadJSON.Check_JsonList(getData, i, "image");
                _goodzuheJson = ReadJSON.Check_JsonList(getData, i, "json");  //设计方案的json数据
            }
            // One GoodsListData is added per index, so list[i] and jsonShare[i] refer to the same
            // entry.
            _list.Add(SaveInfo(_goodsId, _name, _goodsNo, _comments, _sale, _grade, _img, _sellPrice));
        }
        // list and jsonShare are replaced together only after the whole array has been read, so
        // cell fillers never see a partly built list.
        yield return true;
        list = _list;
        jsonShare = getData;
        int m_count = getData.Count - 1;
        // View count, data count and Init all take Count - 1. The empty-popup flag is raised when
        // that is zero or less.
        wrapContent.viewCount = m_count;
        wrapContent.setDataCount(m_count);
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = m_count <= 0 });
        wrapContent.Init(getData.Count - 1);
        yield return null;
    }

    /// <summary>
    /// 商品对象存储
    /// </summary>
    private static GoodsListData SaveInfo(string _goodsId, string _name, string _goodsNo, string _comments, string _sale, string _grade, string _img, string _sellPrice, string _storeNums = "", string _sellerId = "", string layerType = "")
    {

        // Store count, seller id and layer type default to empty strings when not given.
        GoodsListData goodsData = new GoodsListData
        {
            _goodsId = _goodsId,   //设计方案id
            _name = _name,
            _goodsNo = _goodsNo,
            _comments = _comments,
            _sale = _sale,
            _grade = _grade,
            _img = _img,
            _sellPrice = _sellPrice,
            _storeNums = _storeNums,
            _sellerId = _sellerId,
            _layerType = layerType,
        };
        return goodsData;
    }
    #region  品牌
    public static void LoadBrands()
    {
        // Starts the brand category download; the labels are then created under a fixed path in
        // the main canvas.
        SystemEvt.StartCoroutineAction(DownBrandsFile());
    }
    /// <summary>
    /// 下载品牌类别
    /// </summary>
    private static IEnumerator DownBrandsFile()
    {
        WWW www = new WWW(IUrl.brandType);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["code"].ToString() == "200")
            {
                yield return CreateBrands(json);
            }
        }
    }
    /// <summary>
    /// 创建品牌
    /// </summary>
    private static IEnumerator CreateBrands(JsonData json)
    {
        // One label is created per data entry, each through CreateLabel, which waits a frame. The
        // fixed path must exist, or Find returns null.
        Transform parent = CommonUtils.SetCanvas().Find("UIMain/bg/panel/panel_4/panel_0/obj");
        for (int i = 0; i < json["data"].Count; i++)
        {
            yield return CreateLabel(parent, json["data"][i]["name"].ToString(), json["data"][i]["id"].ToString(), "10");
        }
    }
    /// <summary>
    /// 创建品牌标签
    /// </summary>
    private static IEnumerator CreateLabel(Transform parent, string name, string ID, string parent_id)
    {
        GameObject obj = Singleton<UIManager>.Instance.AddPrefabs(parent, "newItems", Vector3.one);
        obj.GetComponent<Text>().text = name;
        // The label object is named after the brand id and gets a UIBrandsMouseCtrl component.
        obj.name = ID;
        obj.AddComponent<UIBrandsMouseCtrl>();
        yield return null;
    }
    /// <summary>
    /// 刷新品牌
    /// </summary>
    public static IEnumerator RefreshBrandList(int m_currId = 1, string species = "")
    {
        // Enters brand mode, which GetBrandGoodsList reads to decide whether to rebuild brandurl.
        // It also resizes the grid for brand tiles: cell height 90 and items 124 by 80.
        tryTimes = 0;
        EnumList._branBtnLoadMode = EnumList.BranBtnLoadMode.Brand;
        UIBrand m_uibrand = CommonUtils.SetCanvas().Find("UIMain/bg/panel/panel_4").GetComponent<UIBrand>();
        wrapContent = m_uibrand.content;
        pageItem = m_uibrand.itemPage;
        m_uibrand.searchInput.text = string.Empty;
        wrapContent.cellHeight = 90;
        CommonUtils.InitObj(wrapContent.goItemPrefab, new Vector2(124, 80), true);
        CommData.curSpecies = species;
        // m_currId is the page and species the filter; both go into the brand list URL.
        string url = string.Format(IUrl.brand_list_goods, m_currId, species);
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            JsonData getData = json["data"];
            www.Dispose();
            // The page total is set only when extend_data is present; otherwise the pager keeps
            // its previous state.
            if (ReadJSON.ContainsKey(getData, "extend_data"))
            {
                JsonData extendData = getData["extend_data"];
                pageItem.PageData(m_currId, int.Parse(extendData["page_total"].ToString()));
            }
            List<GoodsListData> samp_list = new List<GoodsListData>();
            for (int i = 0; i < getData.Count - 1; i++)
            {
                // The id check looks up each entry by its string key, while the reads below index
                // it by position. Entries without an id are skipped, and the cell count below is
                // Count - 1.
                if (!ReadJSON.ContainsKey(getData[i.ToString()], "id"))
                {
                    continue;
                }
                // A missing logo becomes an empty string, which SetBrandsBtn treats as no image,
                // leaving the cell unfilled.
                JsonData dataLogo = getData[i]["logo"];
                if (dataLogo == null)
                {
                    dataLogo = string.Empty;
                }
                GoodsListData temp_d = new GoodsListData
                {
                    _goodsId = getData[i]["id"].ToString(),
                    _img = dataLogo.ToString(),
                };
                samp_list.Add(temp_d);
            }
            list = samp_list;
            int m_count = getData.Count - 1;
            wrapContent.viewCount = m_count;
            wrapContent.setDataCount(m_count);
            MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = m_count <= 0 });
            wrapContent.Init(m_count);
        }
    }

    //显示品牌下商品列表
    public static IEnumerator GetBrandGoodsList(int m_currId, string ID)
    {
        // Switches the grid to goods tiles: cell height 124 and items 120 by 120.
        wrapContent.cellHeight = 124;
        CommonUtils.InitObj(wrapContent.goItemPrefab, new Vector2(120, 120), true);
        // brandurl is rebuilt from ID only on the first call after brand mode; later page calls in
        // goods mode reuse it and ignore ID. Opening brand 7 sets brandGoods + "7", and page 2
        // then requests that URL + "&curpage=2".
        if (EnumList._branBtnLoadMode == EnumList.BranBtnLoadMode.Brand)
        {
            brandurl = IUrl.brandGoods + ID;
        }
        EnumList._branBtnLoadMode = EnumList.BranBtnLoadMode.Goods;
        string m_url = string.Empty;
        m_url = brandurl + "&curpage=" + m_currId;

        WWW _w = new WWW(m_url);
        yield return _w;
        if (_w.error == null && _w.isDone)
        {
            string str = _w.text;
            // The page is parsed through JsonList, which fills list and the grid, and the pager is
            // then told the current page.
            yield return JsonList(str);
            pageItem.PageData(m_currId);
        }
        // On the first page, the URL without a page number is fetched again to read
        // extend_data.page_total for the pager. A non-200 code sends the empty-popup message with
        // false.
        if (m_currId == 1)
        {
            WWW www = new WWW(brandurl);
            yield return www;
            if (www.error == null && www.isDone)
            {
                JsonData json = JsonMapper.ToObject(www.text);
                www.Dispose();
                if (json["code"].ToString() == "200")
                {
                    JsonData getData = json["data"];
                    JsonData extendData = getData["extend_data"];
                    int TOTAL = int.Parse(extendData["page_total"].ToString());
                    pageItem.PageData(m_currId, TOTAL);
                }
                else
                {
                    MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = false });
                }
            }
        }
        SystemEvt.StopCorouttineAction(GetBrandGoodsList(m_currId, ID));
    }

    public static IEnumerator SetBrandsBtn(int i, GameObject btn)
    {
        string url;
        // The button may already be gone, and list must have been filled by RefreshBrandList. If
        // either is missing, the coroutine ends before any download.
        if (btn)
        {
            if (list == null)
            {
                yield break;
            }
            string m_url = list[i]._img;
            // An empty image URL leaves the cell as it is, with no name or click handler set.
            if (m_url != string.Empty)
            {
                url = m_url;
            }
            else
            {
                yield break;
            }
            btn.name = list[i]._goodsId;
            // The click handler reads btn.name at click time; it holds the brand id set just above
            // and opens page 1 of that brand's goods.
            btn.GetComponent<Button>().onClick.AddListener(() => { SystemEvt.StartCoroutineAction(GetBrandGoodsList(1, btn.name)); });  //1表示初始页码 btn.name存放的是商品的id
        }
        else
        {
            yield break;
        }
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null && www.isDone)
        {
            Texture2D tex = www.texture;
            www.Dispose();
            // After a successful download, the placeholder text is hidden and the button is
            // enabled.
            if (btn)
            {
                btn.transform.Find("frame").GetComponent<RawImage>().texture = tex;
                btn.transform.Find("Text").gameObject.SetActive(false);
                btn.GetComponent<Button>().interactable = true;
            }
            else
            {
                yield break;
            }
        }
        else
        {
            // On an error, the retry waits three seconds before counting, then refills the same
            // cell from the start.
            yield return new WaitForSeconds(3);
            if (tryTimes++ > 30)
            {
                yield break;
            }
            yield return SetBrandsBtn(i, btn);
        }
        yield break;
    }
    #endregion

    #region 搜索
    public static IEnumerator SetSearchBtn(int i, GameObject btn)
    {
        // Search cells are filled exactly like brand cells, through a separately started
        // coroutine.
        SystemEvt.StartCoroutineAction(SetBrandsBtn(i, btn));
        yield break;
    }
    #endregion

    #region   加载图片

    public static IEnumerator SetTexture(string url, Texture m_texture)
    {
        // Only URLs whose last three characters are jpg or png are downloaded. A URL shorter than
        // three characters makes Substring throw.
        string str = url.Substring(url.Length - 3);
        if (str == "jpg" || str == "png")
        {
            WWW www = new WWW(url);
            yield return www;
        }
        else
        {
            Debug.LogError("链接是否图片链接，请检查+url：" + url);
        }
        yield break;
    }

    /// <summary>
    /// 设置物体对象的贴图
    /// </summary>
    /// <param name="i">列表的第几个</param>
    /// <param name="m_type">具体物体</param>
    public static IEnumerator SetGoodsBtn(int i, CommIngType m_type, GameObject btn, bool m_flag = false, bool m_assIson = true)
    {
        // Cell i waits i end-of-frame yields before it starts, spreading the work over frames;
        // cell 5 starts after five frames.
        for (int j = 0; j < i; j++)
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        // Reads list and jsonShare by the same index, so the current page must have come through
        // ProductInfo.
        string url = list[i]._img;
        if (string.IsNullOrEmpty(url) == false && btn != null)
        {
            // The image loads in its own coroutine while the rest of the cell is set up at once.
            SystemEvt.StartCoroutineAction(LoadTexture(url, btn.transform.Find("frame"), m_flag));
            string Id = list[i]._goodsId;
            btn.transform.Find("Text").gameObject.SetActive(false);
            btn.name = Id;
            btn.GetComponent<Button>().interactable = true;
            if (m_assIson)
            {
                // An existing DownAssetManager is reused, otherwise one is added. Its type comes
                // from the entry's layer key, and a missing key is only logged.
                var m_assetManager = btn.GetComponent<DownAssetManager>();
                if (!m_assetManager)
                {
                    m_assetManager = btn.AddComponent<DownAssetManager>();
                }
                if (ReadJSON.ContainsKey(jsonShare[i], "layer"))
                {
                    m_assetManager.type = jsonShare[i]["layer"].ToString();
                }
                else
                {
                    CommonUtils.SetLog(jsonShare[i] + "中不存在 “layer”关键字");
                }
                m_assetManager.commingType = m_type;
            }
        }

        yield return null;
    }

    public enum ModelTiHuan
    {
        open,
        close
    }

    public static ModelTiHuan modelTiHuan = ModelTiHuan.close;




    /// <summary>
    /// Link of the ad last matched by GetAdSpList.
    /// </summary>
    public static string m_linkStr = string.Empty;
    /// <summary>
    /// 广告位
    /// </summary>
    public static IEnumerator GetAdSpList(string url, int id, RawImage m_sp, RawImage m_sp2 = null)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();
            JsonData getData = json["data"];
            if (json["code"].ToString() == "200")
            {
                for (int i = 0; i < getData.Count; i++)
                {
                    // Every entry whose position_id matches starts its own download into the same
                    // images, and m_linkStr keeps the link of the last match.
                    if (int.Parse(getData[i]["position_id"].ToString()) == id)
                    {
                        SystemEvt.StartCoroutineAction(AdSpaceTexture(getData[i]["content"].ToString(), m_sp, m_sp2));
                        m_linkStr = getData[i]["link"].ToString();
                    }
                }
            }
        }
        SystemEvt.StopCorouttineAction(GetAdSpList(url, id, m_sp, m_sp2));
    }

    public static IEnumerator AdSpaceTexture(string url, RawImage m_sp, RawImage m_sp2)
    {
        // Both images get the same downloaded texture, and a null or destroyed image is skipped.
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.error == null && www.isDone)
            {
                if (m_sp)
                {
                    m_sp.texture = www.texture;
                }
                if (m_sp2)
                {
                    m_sp2.texture = www.texture;
                }
                www.Dispose();
            }
        }
    }
    #endregion

    #region 刷新刷选条件
    /// <summary>
    /// 下拉框数据填充
    /// </summary>
    public static IEnumerator RefreshDropList(EnumList.OnGoodsClass m_type, string url, Dropdown m_down, string m_currName)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();

            // Options are cleared before the code check, so a non-200 response leaves the dropdown
            // empty but still sets the caption.
            m_down.ClearOptions();
            if (json["code"].ToString() == "200")
            {
                JsonData getData = json["data"];
                int itemCount = getData.Count;
                // Option 0 is a placeholder, so entry k of data becomes option k + 1. Only the
                // estate type adds a slot for this, so all its entries show. For the other types
                // num equals Count and the last entry is left out: five room types give the
                // placeholder plus entries 0 to 3.
                int num = itemCount;
                if (m_type == EnumList.OnGoodsClass.getChoiceEstate)
                {
                    num++;
                }
                if (m_type == EnumList.OnGoodsClass.getRoomType)
                {
                    // The id array for the chosen type is replaced with one slot per option; other
                    // types store no ids.
                    m_RoomType = new string[num];
                }
                else if (m_type == EnumList.OnGoodsClass.getRoomStyle)
                {
                    m_styleRoom = new string[num];
                }
                else if (m_type == EnumList.OnGoodsClass.getChoiceEstate)
                {
                    m_GetChoiceEstate = new string[num];
                }

                for (int i = 0; i < num; i++)
                {
                    int temp = i - 1;
                    var option = new Dropdown.OptionData();
                    // The placeholder gets an empty id and other options take their entry id, so
                    // array slot i matches dropdown option i.
                    string m_id = "0";
                    if (i == 0)
                    {
                        option.text = "请选择";
                        m_id = string.Empty;
                    }
                    else
                    {
                        if (m_type == EnumList.OnGoodsClass.getChoiceEstate)
                        {
                            option.text = getData[temp]["village"].ToString();
                        }
                        else
                        {
                            option.text = getData[temp]["name"].ToString();
                        }
                        m_id = getData[temp]["id"].ToString();
                    }
                    if (m_type == EnumList.OnGoodsClass.getRoomType)
                    {
                        m_RoomType[i] = m_id;
                    }
                    else if (m_type == EnumList.OnGoodsClass.getRoomStyle)
                    {
                        m_styleRoom[i] = m_id;
                    }
                    else if (m_type == EnumList.OnGoodsClass.getChoiceEstate)
                    {
                        m_GetChoiceEstate[i] = m_id;
                    }

                    m_down.options.Add(option);
                }
            }
            // The caption is set directly to m_currName rather than through the dropdown value.
            m_down.captionText.text = m_currName;
        }
        SystemEvt.StopCorouttineAction(RefreshDropList(m_type, url, m_down, m_currName));
        yield return null;
    }
    /// <summary>
    /// 创建筛选列表
    /// </summary>
    public static IEnumerator RefreshList(EnumList.OnGoodsClass m_type, string url, GameObject m_obj, EnumList.GetRegion m_regin = EnumList.GetRegion.none)
    {
        // Colour filters come from the fixed list below instead of a download.
        if (m_type != EnumList.OnGoodsClass.getColor)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                JsonData json = JsonMapper.ToObject(www.text);
                www.Dispose();
                // Only code "100" is treated as an error; any other code is read as data.
                if (json["code"].ToString() == "100")
                {
                    Debug.LogError(json["data"].ToString() + "_=+\n" + url);
                }
                else
                {
                    JsonData getData = json["data"];
                    // Listeners get the whole data first. Child items are then created for every
                    // type except getPipai, leaving out the last entry.
                    MessageInterface<MessageDef.IsData>.Dispatch(new MessageDef.IsData { arg_type = m_type, arg_Data = getData }); //不同种类刷新选项
                    if (EnumList.OnGoodsClass.getPipai != m_type)
                    {
                        for (int i = 0; i < getData.Count - 1; i++)
                        {
                            // City entries use area_name and area_id; the rest use name and
                            // goods_id as the item's label and id.
                            if (m_type == EnumList.OnGoodsClass.getCity)
                            {
                                SystemEvt.StartCoroutineAction(LoadGood(m_type, getData[i]["area_name"].ToString(), getData[i]["area_id"].ToString(), m_obj, m_regin));
                            }
                            else
                            {
                                SystemEvt.StartCoroutineAction(LoadGood(m_type, getData[i]["name"].ToString(), getData[i]["goods_id"].ToString(), m_obj, m_regin));
                            }

                        }
                    }
                }


            }
        }
        else
        {
            string[] array_data =
            {
        "银色", "白色", "米色", "黄色", "橘色", "红色", "粉色", "绿色", "蓝色", "紫色", "黑色", "咖啡色", "灰色",
            };
            // For colours the names are sent as strings, and no child items are created here.
            MessageInterface<MessageDef.IsData>.Dispatch(new MessageDef.IsData { arg_type = m_type, arg_str = array_data });
        }
        SystemEvt.StopCorouttineAction(RefreshList(m_type, url, m_obj, m_regin));
        yield return null;
    }
    /// <summary>
    /// 刷新列表中的一个
    /// </summary>
    private static IEnumerator LoadGood(EnumList.OnGoodsClass m_type, string m_name, string m_id, GameObject m_obj, EnumList.GetRegion m_regin = EnumList.GetRegion.none)
    {
        SystemEvt.StopCorouttineAction(LoadGood(m_type, m_name, m_id, m_obj));

        // The child is named after its id. For a city, that name is parsed back to an integer on
        // click, so area_id must be numeric.
        GameObject go = Singleton<UIManager>.Instance.AddPrefabs(m_obj.transform, "fenLeiChild", Vector3.one);
        go.name = m_id;
        go.transform.Find("Text").GetComponent<Text>().text = m_name;
        if (EnumList.OnGoodsClass.getColor == m_type)
        {
            // Only colour and city items get a click handler; items of other types are created
            // without one.
            UIEventTriggerListener.Get(go.gameObject).onClick = delegate { OnGoodColor(m_name); };
        }
        else if (EnumList.OnGoodsClass.getCity == m_type)
        {
            UIEventTriggerListener.Get(go.gameObject).onClick = delegate
            {
                MessageInterface<MessageDef.OnChangeCity>.Dispatch(new MessageDef.OnChangeCity
                {
                    arg_index = int.Parse(go.name),
                    arg_name = go.transform.Find("Text").GetComponent<Text>().text,
                    arg_regin = m_regin
                });
            };
        }
        yield return null;
    }

    private static void OnGoodColor(string m_nameColor)
    {
        // The formatted colour URL is passed as the species argument, with the colour mode.
        SystemEvt.StartCoroutineAction(RefreshSpeciesList(string.Format(IUrl.GoodsColor, m_nameColor), null, EnumList.OnGoodsClass.getColor));
    }

    private static void OnGoodPiPai(GameObject go)
    {
        // Resets to the first page, then refreshes with species "0" in the getPipai mode.
        UICommSliderPanel.pageIndex = 1;

        SystemEvt.StartCoroutineAction(RefreshSpeciesList("0", null, EnumList.OnGoodsClass.getPipai));
    }
    #endregion

    #region 刷新地图

    public static void LoadMapImg(RawImage m_rawImg, int m_id)
    {
        // The map id goes into the map URL. Its response names an image, which is then loaded into
        // the RawImage.
        string url = string.Format(IUrl.MapPicUrl, m_id);
        SystemEvt.StartCoroutineAction(LoadImgInit(m_rawImg, url));
    }

    private static IEnumerator LoadImgInit(RawImage m_rawImg, string m_url)
    {
        if (string.IsNullOrEmpty(m_url))
        {
            Debug.LogError("图片地址为空");
            yield return null;
        }
        else
        {
            WWW www = new WWW(m_url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                JsonData json = JsonMapper.ToObject(www.text);
                www.Dispose();
                if (json["code"].ToString() == "200")
                {
                    // The image URL is taken from the first data entry.
                    string srcUrl = json["data"][0]["image"].ToString();
                    SystemEvt.StartCoroutineAction(LoadTexture(srcUrl, m_rawImg));
                }
                else
                {
                    Debug.LogError("Error：" + json["data"] + "\n" + m_url);
                }

            }
        }
        yield return null;
    }
    #endregion

    #region 通用
    public static IEnumerator LoadTexture(string m_url, Transform m_trans, bool m_flag = false)
    {
        if (m_url != null)
        {
            RawImage m_texture = m_trans.GetComponent<RawImage>();
            // The texture loader is stepped by hand, one step per end of frame, and its last
            // Current is taken as the texture. A null result ends without changing the image.
            IEnumerator w = TexsData.GetTextur(m_url);
            while (w.MoveNext())
            {
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
            Texture2D tex = w.Current as Texture2D;
            if (w.Current == null || tex == null)
            {
                yield break;
            }
            //调整贴图，让贴图比例不变
            if (m_texture)
            {
                if (m_flag)
                {
                    // With m_flag the image keeps its aspect ratio at a width of 124. A 248 by 186
                    // texture gives a height of 93, and the rect is set to 122 by 91.
                    float m_height = (124f / tex.width) * tex.height;
                    m_trans.GetComponent<RectTransform>().sizeDelta = new Vector2(122, m_height - 2);
                }
                m_texture.texture = tex;
            }
        }
    }
    public static IEnumerator LoadTexture(string m_url, RawImage m_texture)
    {
        if (m_url != null)
        {

            // Same stepping as the Transform overload, but the result is assigned even when it is
            // null.
            IEnumerator w = TexsData.GetTextur(m_url);
            while (w.MoveNext())
            {
                yield return Message_Deal.IEwaitForEndOfFrame;
            }

            Texture2D tex = w.Current as Texture2D;
            if (m_texture)
            {
                m_texture.texture = tex;
            }
        }
    }
    #endregion
    #region 获取数据Info
    /// <summary>
    /// 获取数据
    /// </summary>

    public static IEnumerator LoadData(string m_url, OnDataInterface m_dataType)
    {
        WWW www = new WWW(m_url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();
            // A 200 response hands data to listeners, tagged with m_dataType. Other codes are
            // logged together with the URL.
            if (json["code"].ToString() == "200")
            {
                JsonData getData = json["data"];
                MessageInterface<MessageDef.IsDataInterface>.Dispatch(new MessageDef.IsDataInterface { arg_type = m_dataType, arg_Data = getData });
            }
            else
            {
                Debug.LogError(json["data"] + "_=+\n" + m_url);
            }
        }
    }
    #endregion
}
