using System.Collections;
using System.Collections.Generic;
using LitJson;
using script.common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The style and material picker of the closet panels: for a handle, the handle styles (the goods
/// of the handle category); otherwise the closet materials (IUrl.yigui_material), a page at a time.
/// A pick shows its picture on the caller's image and its name on the caller's label; a handle
/// style replaces the handles of the selected doors and drawers. A click beside the list closes it.
/// </summary>
public class UIStyleMaterial : UIBase
{
    public GameObject m_pageObj;
    public UIWrapContent m_wrapContent;

    /// <summary>
    /// The category of the handle styles, as the attribute panel's handle style opens it.
    /// </summary>
    const int HandleCategory = 199;

    private GameObject pageItemObj;
    private List<JsonData> items = new List<JsonData>();
    private UIStyleTypeData mMyData;

    public override bool Init(UIData data)
    {
        mMyData = data as UIStyleTypeData;
        return mMyData != null;
    }

    bool IsHandle
    {
        get { return mMyData.m_attrType == AttrType.handle || mMyData.m_attrType == AttrType.handleStyle; }
    }

    protected override void Start()
    {
        base.Start();
        pageItemObj = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem", Vector3.zero);
        CommonUtils.SetPageData(pageItemObj, 1, 1, (int page) => { SystemEvt.StartCoroutineAction(Load(page)); });
        m_wrapContent.onInitializeItem = OnInitItem;
        UIEventTriggerListener.Get(gameObject).onClick = OnClose;
        SystemEvt.StartCoroutineAction(Load(1));
    }

    IEnumerator Load(int page)
    {
        string url = IsHandle ? string.Format(IUrl.GoodsByCate, HandleCategory, page) : IUrl.yigui_material + page;
        WWW www = new WWW(url);
        yield return www;
        if (!(www.isDone && www.error == null))
        {
            CommonUtils.SetErrorLog("style list: " + www.error);
            yield break;
        }
        JsonData json = JsonMapper.ToObject(www.text);
        if (json["code"].ToString() != "200")
        {
            CommonUtils.SetTips(true, json["data"].ToString());
            yield break;
        }
        JsonData data = json["data"];
        int pages = 0;
        if (ReadJSON.ContainsKey(data, "page_count"))
        {
            pages = int.Parse(data["page_count"].ToString());
        }
        else if (ReadJSON.ContainsKey(data, "extend_data"))
        {
            pages = int.Parse(data["extend_data"]["page_total"].ToString());
        }
        items.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i] != null && data[i].IsObject && (ReadJSON.ContainsKey(data[i], "goods_id") || ReadJSON.ContainsKey(data[i], "id")))
            {
                items.Add(data[i]);
            }
        }
        if (!this) yield break;
        CommonUtils.SetPageCount(pageItemObj, pages);
        m_wrapContent.viewCount = items.Count;
        m_wrapContent.setDataCount(items.Count);
        m_wrapContent.Init(items.Count);
    }

    void OnInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        JsonData item = items[dataIndex];
        go.name = (ReadJSON.ContainsKey(item, "goods_id") ? item["goods_id"] : item["id"]).ToString();
        go.transform.Find("Text").GetComponent<Text>().text = item["name"].ToString();
        string image = ReadJSON.ContainsKey(item, "img") ? item["img"].ToString() : ReadJSON.ContainsKey(item, "image") ? item["image"].ToString() : null;
        SystemEvt.StartCoroutineAction(FunctionInterFace.LoadTexture(image, go.transform.Find("Image").GetComponent<RawImage>()));
        UIEventTriggerListener.Get(go).onClick = OnPick;
    }

    void OnPick(GameObject go)
    {
        Texture picture = go.transform.Find("Image").GetComponent<RawImage>().texture;
        if (mMyData.m_img && picture)
        {
            mMyData.m_img.texture = picture;
        }
        if (mMyData.m_nameLab)
        {
            mMyData.m_nameLab.text = go.transform.Find("Text").GetComponent<Text>().text;
        }
        if (IsHandle)
        {
            ClosetHandleMgr.UpdateHandleData(mMyData.m_partType);
            ClosetHandleMgr.LoadHanldeModelAll(IUrl.goods_info + go.name, ClosetHandleMgr.handleParentList, mMyData.m_attrType);
        }
        OnClose();
    }

    void OnClose(GameObject go = null)
    {
        CommInter.OnCloseWindow(PanelName.UIStyleMaterial, true);
    }
}
