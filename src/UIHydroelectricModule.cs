/*
 * Category tab bar for a module whose grid of sub-items appears only under the lamps type. Awake
 * publishes the grid and parent panel through static fields. Start opens an empty slider panel
 * under parentPanel, subscribes to two messages and starts reading the category list for id 8;
 * when IsReadData arrives, toggle 0 is selected. OnTogg derives the type from the toggle name,
 * broadcasts it and shows or hides the grid. For switch, socket, electric box and water supply it
 * also opens the slider panel on the matching goods category.
 */
using UnityEngine;
using UnityEngine.UI;
using script.ManMachine;

public class UIHydroelectricModule : UITagBase
{
    public GameObject ToggObj;
    public GameObject parentPanel;
    private CommIngType commType;
    private RectTransform gridRectTrans;
    public static GameObject gridObj;
    public override bool Init(UIData data)
    {
        return true;
    }
    void Awake()
    {
        // Awake runs before Start, so these statics are set before the category read begins.
        gridObj = m_grid.gameObject;
        OverrideGoodsCatalog.hyGridObj = gridObj;
        OverrideGoodsCatalog.hyParentObj = parentPanel;
        gridRectTrans = m_grid.GetComponent<RectTransform>();
    }
    protected override void Start()
    {
        base.Start();

        CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, string.Empty, 1, 1, null), true, parentPanel.transform);
        MessageInterface<MessageDef.OnTagTogg>.msgHandler += OnTagTogg_Mess;
        MessageInterface<MessageDef.IsReadData>.msgHandler += OnReadData_Mess;
        string url = string.Format(script.common.IUrl.goodscategory, 8); //商品分类
        // The read runs as a coroutine, and its completion is seen here only through IsReadData,
        // which triggers OnReadData_Mess.
        SystemEvt.StartCoroutineAction(ReadJSON.ReadFenLei(url, CommIngType.hy_Lamps));
    }

    private void OnReadData_Mess(MessageDef.IsReadData arg)
    {
        m_togg[0].isOn = true;
        OnTogg(m_togg[0]);
    }

    protected override void OnDestroy()
    {
        MessageInterface<MessageDef.OnTagTogg>.msgHandler -= OnTagTogg_Mess;
        MessageInterface<MessageDef.IsReadData>.msgHandler -= OnReadData_Mess;
    }
    private void OnTogg(Toggle toggle)
    {
        CommonUtils.SetTagTogg(toggle);
        if (toggle.isOn)
        {
            string m_stringName = toggle.name;
            int lenght = m_stringName.Length;
            // Same as Substring(6), but with an offset of 200: "Toggle2" gives 202 as the
            // CommIngType; a short or non-numeric name throws.
            string subString = m_stringName.Substring(lenght - (lenght - 6));
            subString = (int.Parse(subString) + 200).ToString();
            EnumList.m_commType = (CommIngType)int.Parse(subString);

            commType = EnumList.m_commType; //构件类型

            MessageInterface<MessageDef.IsTag>.Dispatch(new MessageDef.IsTag() { m_IngType = commType }); //构件类型
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.none, arg_commInyType = commType });

            string url = string.Empty;
            if (commType == CommIngType.hy_Lamps)
            {
                // Sizes the grid to one row per child, e.g. a cell height of 40, spacing of 10 and
                // 5 children give a height of 250.
                gridRectTrans.sizeDelta = new Vector2(gridRectTrans.sizeDelta.x, (m_grid.cellSize.y + m_grid.spacing.y) * gridRectTrans.transform.childCount);
                m_grid.gameObject.SetActive(true);
            }
            else
            {
                m_grid.gameObject.SetActive(false);
            }
            CommonUtils.SortUI(ToggObj.transform, 10);
            if (EnumList.m_commType == CommIngType.hy_Lamps)
            {
                url = string.Empty;
            }
            else if (EnumList.m_commType == CommIngType.hy_switch)
            {
                url = script.common.IUrl.goods_by_cate + 291 + "&curpage="; //开关
            }
            else if (EnumList.m_commType == CommIngType.hy_socket)
            {
                url = script.common.IUrl.goods_by_cate + 292 + "&curpage="; //插座
            }
            else if (EnumList.m_commType == CommIngType.hy_electricBox)
            {
                url = script.common.IUrl.goods_by_cate + 293 + "&curpage="; //电路箱
            }
            else if (EnumList.m_commType == CommIngType.hy_waterSupply) //给水
            {
                url = script.common.IUrl.goods_by_cate + 294 + "&curpage=";
            }
            // An empty URL, as for lamps, leaves the slider panel as it is rather than closing it.
            if (url != string.Empty)
            {
                CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, url, 1, 1, null), true, parentPanel.transform);
            }
        }
    }

    private void OnTagTogg_Mess(MessageDef.OnTagTogg arg)
    {
        OnTogg(arg.arg_togg);
    }

    public override void Close()
    {
        base.Close();
        Message_Deal.IsTagType(false, MainState.HyModule);
        // Closes the slider panel and UINull after clearing the module's tag state.
        CommInter.OnCloseWindow(PanelName.UISliderPanel, true);
        CommInter.OnCloseWindow(PanelName.UINull, true);
    }
}
