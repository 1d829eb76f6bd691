/*
 * Runs the goods panel of the DingZhi customization view for the YiGui and ChuGui states. Start
 * creates an inactive row template and copies this panel's pager, menu content, wrap content and
 * two Dropdowns into DingZhi_UIControl's static fields. It then calls DownYiGuiGoods.ReadJosnFile.
 * For each visible row, OnInitialize reads DingZhi_UIControl.jsonData, splits the comma-separated
 * goods_id, name, img and goods_no fields in parallel, shows the first variant's name and image,
 * and rebuilds the row's dropdown with one entry per variant through LoadGoodList. Search uses
 * m_yiguiID or m_chuguiID depending on the main state. OnClose resets the customization state and
 * closes the window. An IsCleanYGSearch message clears the search box.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using script.common;

public class UIYiGUI : UIBase
{
    public Button closeBtn;
    public UIWrapContent m_wrapCotent;
    public InputField m_input;
    public Button searchBtn;

    private GameObject go;

    /// <summary>
    /// Reassigned from DingZhi_UIControl.jsonData for every row that OnInitialize fills.
    /// </summary>
    private JsonData data;

    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();
        //搜索按钮
        searchBtn.onClick.AddListener(OnSearch);

        go = Singleton<UIManager>.Instance.AddPrefabs(transform, "yigui_goodbtn", Vector3.zero);
        go.SetActive(false);
        m_wrapCotent.goItemPrefab = go;
        m_wrapCotent.onInitializeItem = OnInitialize;
        closeBtn.onClick.AddListener(OnClose);

        //初始化
        Transform tempModel = gameObject.transform.Find("DingZhi_UI/YiGui_GoodsPanel/pageItem");
        DingZhi_UIControl.yigui_PageItem = Singleton<UIManager>.Instance.AddPrefabs(tempModel, "pageItem", Vector3.zero);
        DingZhi_UIControl.yigui_menu_content = gameObject.transform.Find("DingZhi_UI/YiGui_Menu/Viewport/Content").gameObject;
        DingZhi_UIControl.WrapCotent = m_wrapCotent;
        DingZhi_UIControl.sanji_t1 = gameObject.transform.Find("DingZhi_UI/YiGui_GoodsPanel/sanjiBg/setText1").GetComponent<Dropdown>();
        DingZhi_UIControl.sanji_t2 = gameObject.transform.Find("DingZhi_UI/YiGui_GoodsPanel/sanjiBg/setText2").GetComponent<Dropdown>();
        // Both dropdowns start empty; their options are filled outside this class.
        DingZhi_UIControl.sanji_t1.options.Clear();
        DingZhi_UIControl.sanji_t2.options.Clear();
        //增加事件
        DingZhi_UIControl.sanji_t1.onValueChanged.AddListener((int value) => { DingZhi_UIControl.OnDropDown(value, 1); });
        DingZhi_UIControl.sanji_t2.onValueChanged.AddListener((int value) => { DingZhi_UIControl.OnDropDown(value, 2); });

        DownYiGuiGoods.ReadJosnFile(Define.defType);
        // OnDestroy removes this handler again.
        MessageInterface<MessageDef.IsCleanYGSearch>.msgHandler += OnIsCleanYGSearch;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.IsCleanYGSearch>.msgHandler -= OnIsCleanYGSearch;
    }

    void OnSearch()
    {
        string m_temp = m_input.text;
        // Empty text does nothing, and no search runs unless the main state is YiGui or ChuGui.
        if (m_temp != string.Empty)
        {
            if (EnumList.m_mainState == MainState.YiGui)
            {
                SystemEvt.StartCoroutineAction.Invoke(DingZhi_UIControl.OnSearchData(m_temp, CommData.m_yiguiID, 0, string.Empty));
            }
            else if (EnumList.m_mainState == MainState.ChuGui)
            {
                SystemEvt.StartCoroutineAction.Invoke(DingZhi_UIControl.OnSearchData(m_temp, CommData.m_chuguiID, 0, string.Empty));
            }
        }
    }

    private void OnIsCleanYGSearch(MessageDef.IsCleanYGSearch arg)
    {
        m_input.text = string.Empty;
    }

    private void OnClose()
    {
        // Steps run in this order: clear the edit type, reset payProject, quit and destroy the
        // customization objects, reopen the UI, reset the camera, clear cabinets, close the window
        // both by PanelName and by name, reset tags, then dispatch IsPopupNull.
        MessageInterface<MessageDef.OnEditeDefine>.Dispatch(new MessageDef.OnEditeDefine() { arg_type = Define.DefaultType.none });
        EnumList.payProject = EnumList.PayProjec.NONE;
        YiGuiViewCtr.QuitDingZhi();
        DingZhi_UIControl.OnDestroyDingzhiObj();
        DingZhi_UIControl.OpenUI();
        Camera3D.Init();
        Alchemy.ClosetTools.ClearNeedDestoryCabinet();
        CommInter.OnCloseWindow(PanelName.UIYiGui, true);
        Singleton<UIManager>.Instance.CloseWindow("UIYiGUI", true);
        //设置为订制界面  大分类为衣柜 ，小分类为衣柜部件
        Message_Deal.IsTagType(false, EnumList.m_mainState);
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull() { arg_ison = false });
    }

    void OnInitialize(GameObject go, int dataIndex)
    {
        // Activated before the img check, so a row without img logs an error and stays visible
        // with its previous text, image and dropdown.
        go.SetActive(true);
        int inx = dataIndex;
        //获取2级的ID
        data = DingZhi_UIControl.jsonData;
        string m_id = data[inx]["goods_id"].ToString();
        string m_name = data[inx]["name"].ToString();
        string m_src = null;
        if (data[inx]["img"] == null)
        {
            Debug.LogError(string.Format("缺少图片.ID {0},name{1}", m_id, m_name));
            return;
        }
        else
        {
            m_src = data[inx]["img"].ToString();
        }
        string m_goodno = data[inx]["goods_no"].ToString();

        // All four fields are split by comma and indexed together; for example, goods_id "11,12"
        // with name "A,B" gives a row named 11 and labelled A, with two dropdown entries.
        string[] m_ids = m_id.Split(',');
        string[] m_names = m_name.Split(',');
        string[] m_srcs = m_src.Split(',');
        string[] m_goodnos = m_goodno.Split(',');
        go.name = m_ids[0];

        // Added only once, so a recycled row keeps its existing component.
        if (!go.GetComponent<YiGui_BanJianDownLoad>())
        {
            go.AddComponent<YiGui_BanJianDownLoad>();
        }
        //添加小分类名字,第一个默认为名字
        go.transform.Find("Text").GetComponent<Text>().text = m_names[0];
        SystemEvt.StartCoroutineAction.Invoke(Fun(m_srcs, inx, m_ids, m_names, m_goodnos, go));

        Transform m_Child = go.transform.Find("goodDrop");
        // Recycled rows keep their old entries, so these are destroyed before the new ones are
        // created.
        foreach (Transform old in m_Child.Find("Viewport/Content"))
        {
            GameObject.Destroy(old.gameObject);
        }
        SystemEvt.StartCoroutineAction.Invoke(CreateGoodsList(go, m_Child, m_ids, m_names, m_srcs, m_goodnos));
    }

    /// <summary>
    /// Loads only the first variant's image into the row's head image, using a bottom-left pivot,
    /// and skips the assignment if the row was destroyed meanwhile.
    /// </summary>
    static IEnumerator Fun(string[] imageUrls, int k, string[] imgIDS, string[] imgNames, string[] imageGoodsNos, GameObject m_go)
    {
        WWW imgWWW = new WWW(imageUrls[0]);
        yield return imgWWW;
        if (imgWWW.isDone && imgWWW.error == null)
        {
            Texture2D texture = imgWWW.texture;
            Sprite m_sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            if (m_go)
            {
                m_go.transform.Find("image").GetComponent<Image>().sprite = m_sp;
            }
        }
    }

    static IEnumerator CreateGoodsList(GameObject child, Transform parent, string m_id, string m_name, string m_url, string m_imageGoodsNos)
    {
        Transform content = parent.Find("Viewport/Content");
        for (int i = 0; i < m_url.Length; i++)
        {
            string m_Tempsrc = m_url;
            string m_Tempid = m_id;
            string m_Tempname = m_name;
            string m_TempimageGoodsNos = m_imageGoodsNos;
            SystemEvt.StartCoroutineAction.Invoke(LoadGoodList(child, content, i, m_Tempsrc, m_Tempid, m_Tempname, m_TempimageGoodsNos));
        }
        yield return true;
    }

    /// <summary>
    /// Starts one LoadGoodList coroutine per variant, so the downloads run concurrently; this
    /// coroutine itself ends after one yield.
    /// </summary>
    static IEnumerator CreateGoodsList(GameObject child, Transform parent, string[] id, string[] name, string[] url, string[] imageGoodsNos)
    {
        Transform content = parent.Find("Viewport/Content");
        for (int i = 0; i < url.Length; i++)
        {
            string m_Tempsrc = url[i];
            string m_Tempid = id[i];
            string m_Tempname = name[i];
            string m_TempimageGoodsNos = imageGoodsNos[i];
            SystemEvt.StartCoroutineAction.Invoke(LoadGoodList(child, content, i, m_Tempsrc, m_Tempid, m_Tempname, m_TempimageGoodsNos));
        }
        yield return true;
    }

    /// <summary>
    /// Creates the entry at once and then downloads its image, filling the entry only if the
    /// download succeeds.
    /// </summary>
    static IEnumerator LoadGoodList(GameObject childs, Transform parent, int i, string src, string id, string name, string _goodno)
    {
        GameObject m_obj = Singleton<UIManager>.Instance.AddPrefabs(parent, "yiguiRight", Vector3.zero);
        m_obj.transform.localPosition = Vector3.zero;
        m_obj.transform.localScale = Vector3.one;

        m_obj.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
        //每一个详细大小
        parent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 5 + 55 * (i + 1f));

        WWW www = new WWW(src);
        yield return www;
        // On a failed download the entry keeps the prefab's sprite and gets no YiGui_GoodDrop
        // data.
        if (www.isDone && www.error == null)
        {
            Texture2D texture = www.texture;
            Sprite m_sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            // The entry may have been destroyed while waiting, for example when OnInitialize
            // cleared this row for new data.
            if (m_obj)
            {
                //档次img的第二级图片
                YiGui_GoodDrop m_search;
                if (!m_obj.GetComponent<YiGui_GoodDrop>())
                {
                    m_obj.AddComponent<YiGui_GoodDrop>();
                }
                m_search = m_obj.GetComponent<YiGui_GoodDrop>();
                m_obj.GetComponent<Image>().sprite = m_sp;
                m_obj.name = id;
                m_search.id = id;
                m_search.sp = m_sp;
                // YiGui_GoodDrop gets the row's head image and label along with this variant's id,
                // name, goods_no and sprite.
                m_search.img = childs.transform.Find("image").GetComponent<Image>();
                m_search.obj = childs;
                m_search.name = name;
                m_search.goodno = _goodno;
                m_search.txt = childs.transform.Find("Text").GetComponent<Text>();
            }
        }
    }
}
