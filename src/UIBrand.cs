/*
 * Runs the brand hall panel: a search box, a recycled grid of cells and a pager. Start sets the
 * cell prefab and item callback, creates the pager if none is assigned and loads the first brand
 * page through the static OnInit. Search results arrive through the IsArgData message, which
 * replaces the shared FunctionInterFace.list, switches the load mode to brands and resizes the
 * grid. Each visible cell is then filled from that list according to the current load mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBrand : MonoBehaviour
{
    public InputField searchInput;
	public Button searchBtn;
    public UIWrapContent content;
    public GridLayoutGroup grid;
    public GameObject bottomObj;
    public PageItem itemPage;
    /// <summary>
    /// Static, so once any instance has started it stays true across instances; before that, OnInit
    /// does nothing.
    /// </summary>
    static bool m_flag = false;
    void OnEnable()
    {
        // Clears the search box each time the panel is shown.
        searchInput.text = string.Empty;
    }
    void Start()
	{
		content.goItemPrefab = CommonUtils.InitObj(gameObject, new Vector2(120f, 80f), false);
        content.onInitializeItem = OnInitItem;
        searchBtn.onClick.AddListener(OnSearch);

        // 翻页按钮
        if (itemPage == null) {
            GameObject m_itemgo = Singleton<UIManager>.Instance.AddPrefabs(bottomObj.transform, "pageItem");
            itemPage = m_itemgo.GetComponent<PageItem>();
            // The pager callback loads the chosen page either as brands or as brand goods,
            // depending on the shared load mode, in both cases for CommData.curSpecies.
            itemPage.Init(new PageItemData(1,1,(page)=> {
                itemPage.PageData(page);
                if (EnumList._branBtnLoadMode == EnumList.BranBtnLoadMode.Brand)
                {
                    SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshBrandList(page, CommData.curSpecies));
                }
                else
                {
                    SystemEvt.StartCoroutineAction(FunctionInterFace.GetBrandGoodsList(page, CommData.curSpecies));
                } 
            })); 
        }

        m_flag = true;
        OnInit();
		MessageInterface<MessageDef.IsArgData>.msgHandler += IsArgDataArg;
    }

    public static void OnInit() {
        if (m_flag)
        {
            // Always requests page 1 with an empty second argument.
            SystemEvt.StartCoroutineAction(FunctionInterFace.RefreshBrandList(1, string.Empty));
        }
    }

    void OnDestroy()
    {
      
        MessageInterface<MessageDef.IsArgData>.msgHandler -= IsArgDataArg;
    }
    void IsArgDataArg(MessageDef.IsArgData arg)
    {
        // The last JSON entry is left out, so five entries give four cells.
        int dataCount = arg.arg_jsonData.Count - 1;
        // The cells show the brands found, as the brand list shows its brands.
        var found = new System.Collections.Generic.List<script.common.GoodsListData>();
        for (int i = 0; i < dataCount; i++)
        {
            found.Add(new script.common.GoodsListData { _goodsId = arg.arg_jsonData[i]["id"].ToString(), _img = arg.arg_jsonData[i]["logo"].ToString() });
        }
        FunctionInterFace.list = found;
        EnumList._branBtnLoadMode = EnumList.BranBtnLoadMode.Brand;
        content.viewCount = dataCount;
        content.setDataCount(dataCount);
        // The popup flag is raised when there are no cells to show.
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull { arg_ison = (dataCount <= 0) ? true : false });
        content.Init(dataCount);

    }
    private void OnSearch()
    {
        string m_searchStr = searchInput.text;
        if (m_searchStr != null)
        {
            // Only the search text goes into the URL format; the first two slots get empty
            // strings.
            SearchList.Brand_Serach(string.Format(script.common.IUrl.Search_BrandListGoods, string.Empty, string.Empty, m_searchStr));
        }
    }
    void OnInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        if (FunctionInterFace.list != null) {

            // In search mode a cell is only activated and nothing is loaded into it.
            if (EnumList._branBtnLoadMode == EnumList.BranBtnLoadMode.Brand)
            {
                StartCoroutine(FunctionInterFace.SetBrandsBtn(dataIndex, go));
            }
            else if (EnumList._branBtnLoadMode != EnumList.BranBtnLoadMode.search)
            {
                StartCoroutine(FunctionInterFace.SetGoodsBtn(dataIndex, CommIngType.brandHall, go));
            }
        }
       
    }
}
