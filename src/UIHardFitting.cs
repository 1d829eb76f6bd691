/*
 * Drives a category tab bar in which each toggle selects a component type, announces it and points
 * the slider panel at a goods list for that type. Start shows toggle 7 only in cutting mode, opens
 * an empty slider panel, selects toggle 0 through InitState and subscribes to three messages that
 * OnDestroy unsubscribes. OnTogg derives the type from the toggle's name, broadcasts IsTag and
 * WriteInCountly, then opens the slider panel with a category URL or closes it. Paving-method
 * messages swap which toggles are visible, and Close ends editing and closes the related windows.
 */
using UnityEngine;
using UnityEngine.UI;
using script.ManMachine;

public class UIHardFitting : UITagBase
{
    private GameObject m_shuomodaObj;
    public CommIngType commType;
    /// <summary>
    /// The toggle last switched on; OnTagTogg_Mess turns it off before handling a new one, and
    /// paving-mode changes compare against it to avoid reselecting.
    /// </summary>
    Toggle m_currentTogg;

    private Enums.PavingMethodType m_type;
    protected override void Start()
    {
        base.Start();

        m_shuomodaObj = m_togg[7].gameObject;


        CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, string.Empty,1,1,null), true);


        // Starts from the current cutting flag; OnCutting_Mess runs InitState again whenever that
        // flag is broadcast.
        InitState(Message_Deal.IsCutting);




        MessageInterface<MessageDef.OnCutting>.msgHandler += OnCutting_Mess;

        MessageInterface<MessageDef.OnTagTogg>.msgHandler += OnTagTogg_Mess;

        MessageInterface<MessageDef.IsPavingMethodMode>.msgHandler += OnIsPavingMethodMode_Mess;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnCutting>.msgHandler -= OnCutting_Mess;

        MessageInterface<MessageDef.OnTagTogg>.msgHandler -= OnTagTogg_Mess;
        MessageInterface<MessageDef.IsPavingMethodMode>.msgHandler -= OnIsPavingMethodMode_Mess;
    }

    private void OnCutting_Mess(MessageDef.OnCutting arg)
    {
        InitState(arg.arg_ison);
    }

    void InitState(bool m_falg)
    {
        m_shuomodaObj.SetActive(m_falg);

        // Rebuilds the grid's layout now rather than at the end of the frame, so toggle 7 being
        // shown or hidden is reflected before toggle 0 is selected.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_grid.GetComponent<RectTransform>());
        m_togg[0].isOn = true;

        OnTogg(m_togg[0]);
    }

   private void OnTagTogg_Mess(MessageDef.OnTagTogg arg)
    {
        if (m_currentTogg != null)
        {
            m_currentTogg.isOn = false;
        }

        OnTogg(arg.arg_togg);
    }

    private void OnTogg(Toggle toggle)
    {
        CommonUtils.SetTagTogg(toggle);

        // SetTagTogg runs for both states, but only a toggle that is turning on changes the type
        // and the windows.
        if (toggle.isOn)
        {
            m_currentTogg = toggle;

            string m_stringName = toggle.name;
            int lenght = m_stringName.Length;
            // Substring(length - (length - 6)) is Substring(6): the characters after the sixth are
            // read as a number and offset by 50, e.g. "Toggle3" gives "3", then 53 cast to
            // CommIngType; a name under six characters or a non-numeric suffix throws.
            string subString = m_stringName.Substring(lenght - (lenght - 6));
            subString = (int.Parse(subString) + 50).ToString();

            EnumList.m_commType = (CommIngType)int.Parse(subString);

            commType = EnumList.m_commType; //构件类型

            MessageInterface<MessageDef.IsTag>.Dispatch(new MessageDef.IsTag() { m_IngType = commType });
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.none, arg_commInyType = commType });
            string url = string.Empty;
            // Each goods type maps to a fixed category number appended to goods_by_cate, followed
            // by an open "&curpage=" for the page; yz_programme instead opens UIProgramme under
            // this panel and leaves url empty.
            if (EnumList.m_commType == CommIngType.yz_programme)
            {
                url = string.Empty;
                CommInter.OnOpenWindow(PanelName.UIProgramme, null, true, transform);
            }
            else if (EnumList.m_commType == CommIngType.yz_ceramicTile)
            {
                url = script.common.IUrl.goods_by_cate + 15 + "&curpage="; ; //陶瓷砖
            }
            else if (EnumList.m_commType == CommIngType.yz_Carpet)
            {
                url = script.common.IUrl.goods_by_cate + 14 + "&curpage="; ; //地毯
            }
            else if (EnumList.m_commType == CommIngType.yz_Floor)
            {
                url = script.common.IUrl.goods_by_cate + 27 + "&curpage="; //地板
            }
            else if (EnumList.m_commType == CommIngType.yz_wallpaper)
            {
                url = script.common.IUrl.goods_by_cate + 13 + "&curpage="; //壁纸
            }
            else if(EnumList.m_commType == CommIngType.yz_WallCloth)
            {
                url = script.common.IUrl.goods_by_cate + 20 + "&curpage="; //墙布
            }
            else if(EnumList.m_commType == CommIngType.yz_KickingLine)
            {
                url = script.common.IUrl.goods_by_cate + 23 + "&curpage="; //踢脚线
            }
            else if (EnumList.m_commType == CommIngType.yz_grindingKnife)
            {
                url = script.common.IUrl.goods_by_cate + 225 + "&curpage="; //腰线
            }
            else if (EnumList.m_commType == CommIngType.yz_DecoratingLine)
            {
                url = script.common.IUrl.goods_by_cate + 249 + "&curpage="; //装饰线
            }
            else if (EnumList.m_commType == CommIngType.yz_Bodaxian)
            {
                url = script.common.IUrl.goods_by_cate + 161 + "&curpage="; //波打线
            }
            // A URL closes UIProgramme and reopens the slider panel on that category; an empty URL
            // (yz_programme or an unmapped type) closes the slider panel with false.
            if (url!= string.Empty)
            {
                CommInter.OnCloseWindow(PanelName.UIProgramme, true);
                CommInter.OnOpenWindow(PanelName.UISliderPanel, new UISliderPanelData(EnumList.m_commType, url, 1, 1, null), true);
            }
            else
            {
                CommInter.OnCloseWindow(PanelName.UISliderPanel, false);
            }
        }

    }
    public override void Close()
    {
        // Invokes InputEvt.mNull only when a handler is assigned.
        if(InputEvt.mNull!=null)
        {
            InputEvt.mNull();
        }
        ToolController.ID = 1;
        // Finishes any region being edited before tiling and decoration are torn down.
        if (EditRegion.curEditRg != null)
        {
            EditRegion.curEditRg.OnDoneEditeBtn();
        }
        Tile.EndTile();
        HouseDeco.UnInitialize();
        Message_Deal.IsTagType(false, MainState.YingZhuang);
        CommInter.OnCloseWindow(PanelName.UIProgramme, true);
        CommInter.OnCloseWindow(PanelName.UIHardFitting, true);
        CommInter.OnCloseWindow(PanelName.UISliderPanel, true);
        // Broadcasts IsPopupNull as off once the related windows are closed.
        MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull() { arg_ison = false });
    }
    /// <summary>
    /// 对应铺贴方式模块
    /// </summary>
    /// <param name="arg"></param>
    private void OnIsPavingMethodMode_Mess(MessageDef.IsPavingMethodMode arg)
    {
        m_type = arg.arg_type;
        // freeMethod leaves only toggles 1 and 7 visible and selects toggle 1; none shows every
        // toggle but 7 and selects toggle 0; other values change nothing. The list needs at least
        // nine toggles.
        if (m_type==Enums.PavingMethodType.freeMethod)
        {
            m_togg[0].gameObject.SetActive(false);
            m_togg[1].gameObject.SetActive(true);
            m_togg[2].gameObject.SetActive(false);
            m_togg[3].gameObject.SetActive(false);
            m_togg[4].gameObject.SetActive(false);
            m_togg[5].gameObject.SetActive(false);
            m_togg[6].gameObject.SetActive(false);
            m_togg[7].gameObject.SetActive(true);
            m_togg[8].gameObject.SetActive(false);
            // Skips reselection when toggle 1 is already current, so OnTogg doesn't reopen the
            // windows.
            if (m_currentTogg!=m_togg[1])
            {
                m_togg[1].isOn = true;
                OnTogg(m_togg[1]);
            } 
        }
        else if(m_type == Enums.PavingMethodType.none)
        {
            m_togg[0].gameObject.SetActive(true);
            m_togg[1].gameObject.SetActive(true);
            m_togg[2].gameObject.SetActive(true);
            m_togg[3].gameObject.SetActive(true);
            m_togg[4].gameObject.SetActive(true);
            m_togg[5].gameObject.SetActive(true);
            m_togg[6].gameObject.SetActive(true);
            m_togg[7].gameObject.SetActive(false);
            m_togg[8].gameObject.SetActive(true);
            if (m_currentTogg!=m_togg[0])
            {
                m_togg[0].isOn = true;
                OnTogg(m_togg[0]);
            }
        }
    }
}
