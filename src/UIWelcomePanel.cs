/*
 * Shows the welcome panel, with entry buttons for help links, drawing, search and image import,
 * plus a paged list of saved floor plans (户型) fetched from the server. Start builds the pager and
 * an inactive item template, hooks UIWrapContent to OnInitItem, and loads page 1. Each page change
 * resets the scroll position and reloads. DownLoadData stores the response's "data" JSON in info,
 * which LoadTexture then reads by position to fill each item's name, object name, click handler
 * and image. Clicking an item restores that plan through RegainHouseMgr and closes the panel.
 */
using LitJson;
using script.common;
using script.loginRegister;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomePanel : UIBase
{
    public Button[] btn;
    public UIWrapContent warpContent;
    GameObject houseMapGo;
    JsonData info;
    public Button closeBtn;
    public GameObject m_pageObj;
    PageItem itemPage;//分页UI
    public Text m_tipsText;

    public override bool Init(UIData data)
    {
        return true;
    }

    protected override void Start()
    {
        base.Start();
        GameObject go = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem", Vector3.zero);
        itemPage = go.GetComponent<PageItem>();
        for (int i = 0; i < btn.Length; i++)
        {
            int index = i;
            // Copies i into a local so each lambda captures its own index; capturing i would give
            // every button the value btn.Length.
            btn[i].onClick.AddListener(() => { OnBtnClicked(index); });
        }

        //设置户型Item
        houseMapGo = Singleton<UIManager>.Instance.AddPrefabs(gameObject.transform, "houseMapItem", Vector3.zero);
        // The template stays inactive and the wrap content clones it; OnInitItem activates each
        // clone.
        houseMapGo.SetActive(false);
        warpContent.goItemPrefab = houseMapGo;
        warpContent.onInitializeItem = OnInitItem;
        StartCoroutine(DownLoadData(1));

        closeBtn.onClick.AddListener(OnClose);

        // The callback receives the chosen page number; the list is scrolled back to the left
        // before that page is requested.
        itemPage.Init(new PageItemData(1, 1, (int id) =>
        {
            warpContent.scrollRect.horizontalNormalizedPosition = 0;
            StartCoroutine(DownLoadData(id));
        }));

    }

    IEnumerator DownLoadData(int m_id)
    {
        string url = string.Format(IUrl.saveHuxingJson, LoginSucces.tokens, m_id);
        WWW www = new WWW(url);
        yield return www;
        // On a network error or a code other than "200", nothing is updated and the previous list
        // stays.
        if (www.isDone && www.error == null)
        {
            if (JsonMapper.ToObject(www.text)["code"].ToString() == "200")
            {
                JsonData m_jsonData = JsonMapper.ToObject(www.text);
                JsonData jsonInfo = m_jsonData["data"];
                info = jsonInfo;
                // A page_total of 0 shows the "暂无户型图" tip, and the pager is still set to 0 pages.
                int maxPage = int.Parse(jsonInfo["extend_data"]["page_total"].ToString());
                if (maxPage == 0)
                {
                    m_tipsText.text = "暂无户型图";
                }
                else
                {
                    m_tipsText.text = string.Empty;
                }
                CommonUtils.SetPageCount(itemPage.gameObject, maxPage);
                // The extend_data entry is one of data's entries, so it is subtracted; for
                // example, 8 plans plus extend_data give Count 9 and 8 items.
                int m_dataCount = jsonInfo.Count - 1;
                warpContent.viewCount = m_dataCount;
                warpContent.setDataCount(m_dataCount);
                warpContent.Init(m_dataCount);
            }
        }
    }

    /// <summary>
    /// Starts the async fill before activating, so the item is visible while its image downloads.
    /// </summary>
    void OnInitItem(GameObject go, int dataIndex)
    {
        StartCoroutine(LoadTexture(go, dataIndex));
        go.SetActive(true);
    }

    IEnumerator LoadTexture(GameObject go, int i)
    {
        HouseMapItem mapItem = go.GetComponent<HouseMapItem>();

        // A missing name leaves the label from the previous use of this recycled item.
        if (info[i]["name"] != null)
        {
            mapItem.lab.text = info[i]["name"].ToString();
        }

        ///设置物体name 为户型ID
        go.name = info[i]["id"].ToString();

        //清除上次点击事件
        mapItem.btn.onClick.RemoveAllListeners();
        //还原户型数据
        mapItem.btn.onClick.AddListener(() =>
        {
            // The plan name is read from the label at click time; CurHuxingName is overwritten
            // only for a non-empty name, then the numeric id is parsed and restored before the
            // panel closes.
            PlaneUIMgr.BaseInfo.planeName = mapItem.lab.text;
            CommonUtils.SetErrorLog("执行还原户型+该订单名称" + PlaneUIMgr.BaseInfo.planeName);
            if (info[i]["name"] != null && info[i]["name"].ToString() != string.Empty)
            {
               HouseMng.CurHuxingName = info[i]["name"].ToString();
            }
            RegainHouseMgr.RegainHouseData(int.Parse(info[i]["id"].ToString()), true);
            OnClose();
        });

        if (info[i]["order_img"] != null)
        {
            WWW www = new WWW(info[i]["order_img"].ToString());
            yield return www;
            if (www.bytes != null && www.bytes.Length > 0 && www.error == null)
            {
                // Skips the assignment if the RawImage was destroyed during the download.
                if (mapItem.img)
                {
                    mapItem.img.texture = www.texture;
                }

            }
        }
    }

    private void OnBtnClicked(int index)
    {
        // Casts the button's position to WelcomeType, so the order of btn must match the enum
        // order.
        WelcomeType type = (WelcomeType)index;
        if (type == WelcomeType.tuwen)
        {
            Application.OpenURL(IUrl.HelpList);
        }
        else if (type == WelcomeType.video)
        {
            Application.OpenURL(IUrl.videoCourse);
        }
        else if (type == WelcomeType.DrawHuxing)
        {
            Message_Deal.OnDrawHouseHold();
            OnClose();
        }
        else if (type == WelcomeType.searchHuxing)
        {
            CommInter.OnOpenWindow(PanelName.UISearchBuild);
        }
        else if (type == WelcomeType.importCAD)
        {
            // Both the CAD and 临摹图 buttons set linmoTu mode and open the local image picker.
            EnumList.mPanelType = EnumList.PanelType.linmoTu;
            LocalLoadImage.OpenImage();
            OnClose();
        }
        else if (type == WelcomeType.lingmutu)
        {
            EnumList.mPanelType = EnumList.PanelType.linmoTu;
            LocalLoadImage.OpenImage();
            OnClose();
        }
        // Dispatched after every button, including those that only open a URL.
        MessageInterface<MessageDef.OnPanelchange>.Dispatch();
    }

    private void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.UIWelcomePanel, true);
    }
}
