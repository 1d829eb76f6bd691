using LitJson;
using script.common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The catalogue of the closet (custom furniture, "dingzhi") panel UIYiGUI: the menu of
/// second-level categories on the left (toggles with YiGui_CloseToggle), the two drop-downs of the
/// chosen entry (sanji_t1 its own name, sanji_t2 its third-level children), the paged goods list
/// (WrapCotent over jsonData) with its page bar, the search, and the info tip of a picked variant.
/// UIYiGUI.Start sets the references; DownYiGuiGoods builds the menu once the server answers.
/// </summary>
public class DingZhi_UIControl
{
    public static GameObject yigui_PageItem;
    public static GameObject yigui_menu_content;
    public static UIWrapContent WrapCotent;
    public static Dropdown sanji_t1;
    public static Dropdown sanji_t2;

    /// <summary>
    /// The goods of the shown page: goods_id, name, img and goods_no of each item, each a comma
    /// list over the item's variants.
    /// </summary>
    public static JsonData jsonData;

    /// <summary>
    /// True once the menu has shown its first entry. While it is false, a menu toggle that is
    /// switched on only sets it and loads nothing.
    /// </summary>
    public static bool m_ToggISOn;

    /// <summary>
    /// Ids behind the drop-down options: the second-level entry in sanji_t1, its children in
    /// sanji_t2.
    /// </summary>
    static List<string> level2IDs = new List<string>();
    static List<string> level3IDs = new List<string>();

    /// <summary>
    /// What the shown page was loaded with, for the page bar.
    /// </summary>
    static string currCateID = string.Empty;
    static string currSearch = string.Empty;
    static string currExtra = string.Empty;
    static int currPage = 1;

    static List<GameObject> menuItems = new List<GameObject>();
    static GameObject tipObj;

    /// <summary>
    /// Builds the menu from DownYiGuiGoods: one toggle per second-level entry, named by its id.
    /// The first is switched on and its goods are shown.
    /// </summary>
    public static void CreateMenu()
    {
        foreach (GameObject item in menuItems)
        {
            if (item) Object.Destroy(item);
        }
        menuItems.Clear();
        m_ToggISOn = false;
        List<KeyValuePair<string, string>> menu = DownYiGuiGoods.menuList;
        for (int i = 0; i < menu.Count; i++)
        {
            MenuChildType(1, menu[i].Key, menu[i].Value, i == 0);
        }
        if (menu.Count > 0)
        {
            string firstID = menu[0].Key;
            List<script.Data.Datas> childs;
            if (DownYiGuiGoods.dataList.TryGetValue(firstID, out childs) && childs.Count > 0)
            {
                MenuChildType(2, firstID, childs[0].second_name, false);
                foreach (script.Data.Datas child in childs)
                {
                    MenuChildType(3, child.third_id, child.third_name, false);
                }
            }
            ToolController.currentMenuID = firstID;
            SystemEvt.StartCoroutineAction(LoadTexture(firstID, string.Empty, 0, string.Empty));
            m_ToggISOn = true;
        }
    }

    /// <summary>
    /// Adds a menu entry. Level 1: a toggle in the menu (YiGui_CloseToggle, on when select is
    /// true). Level 2: the chosen second-level entry, which empties both drop-downs and names the
    /// first. Level 3: a child of it in the second drop-down, chosen when select is true.
    /// </summary>
    public static void MenuChildType(int level, string id, string name, bool select)
    {
        if (level == 1)
        {
            if (!yigui_menu_content) return;
            GameObject item = Singleton<UIManager>.Instance.AddPrefabs(yigui_menu_content.transform, "yiguiMenu", Vector3.zero);
            item.name = id;
            item.transform.localScale = Vector3.one;
            Transform label = item.transform.Find("Label");
            if (label) label.GetComponent<Text>().text = name;
            Transform hover = item.transform.Find(id);
            if (!hover)
            {
                // The hover tip is a child named like the entry (YiGui_CloseToggle shows it).
                Transform tip = item.transform.Find("Tip");
                if (tip) tip.name = id;
            }
            YiGui_CloseToggle close = item.GetComponent<YiGui_CloseToggle>();
            if (!close) close = item.AddComponent<YiGui_CloseToggle>();
            close.m_ison = select;
            menuItems.Add(item);
        }
        else if (level == 2)
        {
            level2IDs.Clear();
            level3IDs.Clear();
            if (sanji_t1)
            {
                sanji_t1.options.Clear();
                sanji_t1.options.Add(new Dropdown.OptionData(name));
                sanji_t1.RefreshShownValue();
            }
            if (sanji_t2)
            {
                sanji_t2.options.Clear();
                sanji_t2.RefreshShownValue();
            }
            level2IDs.Add(id);
        }
        else if (level == 3)
        {
            level3IDs.Add(id);
            if (sanji_t2)
            {
                sanji_t2.options.Add(new Dropdown.OptionData(name));
                if (select)
                {
                    sanji_t2.value = level3IDs.Count - 1;
                }
                sanji_t2.RefreshShownValue();
            }
        }
    }

    /// <summary>
    /// A drop-down choice shows the goods of the chosen category: level 1 the second-level entry,
    /// level 2 one of its children.
    /// </summary>
    public static void OnDropDown(int value, int level)
    {
        List<string> ids = level == 1 ? level2IDs : level3IDs;
        if (value < 0 || value >= ids.Count) return;
        SystemEvt.StartCoroutineAction(LoadTexture(ids[value], string.Empty, 0, string.Empty));
    }

    /// <summary>
    /// Shows a page of the goods of a category (page 0 is the first), or those of it whose names
    /// hold the search text. extra is added to the request as it is (more query terms).
    /// </summary>
    public static IEnumerator LoadTexture(string id, string search, int page, string extra)
    {
        if (page < 1) page = 1;
        string url;
        if (string.IsNullOrEmpty(search))
        {
            url = string.Format(IUrl.GoodsByCate, id, page);
        }
        else
        {
            url = string.Format(IUrl.serach, WWW.EscapeURL(search)) + "&cid=" + id + "&curpage=" + page;
        }
        yield return LoadGoods(url + extra, id, search, page, extra);
    }

    /// <summary>
    /// Searches the goods of a catalogue (cateId is its root) for the text.
    /// </summary>
    public static IEnumerator OnSearchData(string text, int cateId, int page, string extra)
    {
        yield return LoadTexture(cateId.ToString(), text, page, extra);
    }

    /// <summary>
    /// The reply is an object of the page's goods ("0", "1", ...) and the paging: page_count for a
    /// category, extend_data.page_total for a search.
    /// </summary>
    static IEnumerator LoadGoods(string url, string id, string search, int page, string extra)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!(www.isDone && www.error == null))
        {
            CommonUtils.SetErrorLog("closet goods: " + www.error);
            yield break;
        }
        JsonData json = JsonMapper.ToObject(www.text);
        if (json["code"].ToString() != "200")
        {
            CommonUtils.SetTips(true, json["data"].ToString());
            yield break;
        }
        JsonData getData = json["data"];
        int pageCount = 0;
        if (ReadJSON.ContainsKey(getData, "page_count"))
        {
            pageCount = int.Parse(getData["page_count"].ToString());
        }
        else if (ReadJSON.ContainsKey(getData, "extend_data"))
        {
            pageCount = int.Parse(getData["extend_data"]["page_total"].ToString());
        }
        JsonData items = new JsonData();
        items.SetJsonType(JsonType.Array);
        for (int i = 0; i < getData.Count; i++)
        {
            if (getData[i] != null && getData[i].IsObject && ReadJSON.ContainsKey(getData[i], "goods_id"))
            {
                items.Add(getData[i]);
            }
        }
        currCateID = id;
        currSearch = search;
        currExtra = extra;
        currPage = page;
        jsonData = items;
        if (WrapCotent)
        {
            WrapCotent.viewCount = items.Count;
            WrapCotent.setDataCount(items.Count);
            WrapCotent.Init(items.Count);
        }
        if (yigui_PageItem)
        {
            PageItem pager = yigui_PageItem.GetComponent<PageItem>();
            if (pager)
            {
                pager.Init(new PageItemData(page, pageCount, OnJumpPage));
                pager.PageDataCount(pageCount);
            }
        }
        if (items.Count == 0 && !string.IsNullOrEmpty(search))
        {
            CommonUtils.SetTips(true, "暂无商品");
        }
    }

    static void OnJumpPage(int page)
    {
        SystemEvt.StartCoroutineAction(LoadTexture(currCateID, currSearch, page, currExtra));
    }

    /// <summary>
    /// Shows the name and goods number of the picked variant in a tip under its item, moved by
    /// offset.
    /// </summary>
    public static void PopWindInfo(GameObject obj, string name, string goodno, Vector3 offset)
    {
        if (tipObj) Object.Destroy(tipObj);
        if (!obj) return;
        Message_Deal.UISmallTips(name + " " + goodno, obj.transform);
        Transform tip = obj.transform.Find("Pnl");
        if (tip)
        {
            tipObj = tip.gameObject;
            tipObj.transform.localPosition += offset;
            tipObj.SetActive(true);
        }
    }

    /// <summary>
    /// Removes what the catalogue built: the menu entries, the tip, the drop-down entries and the
    /// goods list.
    /// </summary>
    public static void OnDestroyDingzhiObj()
    {
        foreach (GameObject item in menuItems)
        {
            if (item) Object.Destroy(item);
        }
        menuItems.Clear();
        if (tipObj) Object.Destroy(tipObj);
        tipObj = null;
        level2IDs.Clear();
        level3IDs.Clear();
        if (sanji_t1) sanji_t1.options.Clear();
        if (sanji_t2) sanji_t2.options.Clear();
        jsonData = null;
        if (WrapCotent)
        {
            WrapCotent.setDataCount(0);
        }
        currCateID = string.Empty;
        currSearch = string.Empty;
        currExtra = string.Empty;
        currPage = 1;
        m_ToggISOn = false;
    }

    /// <summary>
    /// Shows again the windows that entering the closet mode hid.
    /// </summary>
    public static void OpenUI()
    {
        Singleton<UIManager>.Instance.WindowState(true);
    }
}
