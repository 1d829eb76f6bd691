/*
 * Holds shared view flags and yield instructions, and static helpers that build tip panels and
 * load their images. The constructor subscribes instance handlers to message channels, so
 * IsCutting, m_selectModel and the paving type only track messages once an instance exists.
 * IsTagType dispatches a mode change that OnIsTagType handles: entering a mode records it and
 * hides windows, while leaving resets to General, restores the view, shows windows and closes that
 * mode's panels.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Tip面板信息
/// </summary>
public class Message_Deal
{
    /// <summary>
    /// Shared instances reused by every coroutine here and in CommInter, which yield
    /// IEwaitForEndOfFrame once per loader step.
    /// </summary>
    public static WaitForSeconds IEwaitForSeconds = new WaitForSeconds(1f);
    public static WaitForEndOfFrame IEwaitForEndOfFrame = new WaitForEndOfFrame();

    public static bool ShowRoomName = true;
    public static bool ShowArea = true;
    public static bool ShowTopFurniture = false;
    public static bool ShowBottomFurniture = true;
    public static bool IsCutting = false;
    public static bool IsCloseDetails = false;
    public static bool m_Iswall = false;

    public static int floorMaxID = 1;
    public static int floorMinID = 0;
    public static bool m_selectModel = false;


    static MessageInterface<MessageDef.OnTaimainData>.MessageHandle OnDangShuiSelectedA;
    static UnityAction OnSelectWallA;
    static Action OnCelling_MessA;

    /// <summary>
    /// Each new instance adds these handlers again, so a second instance would run every handler
    /// twice.
    /// </summary>
    public Message_Deal()
    {
        MessageInterface<MessageDef.OnTaimainData>.msgHandler += BoardBlockGen.OnDangShuiSelected;
        MessageInterface<MessageDef.IsTagType>.msgHandler += OnIsTagType;
        MessageInterface<MessageDef.OnCutting>.msgHandler += OnCutting_Mess;
        Alchemy.UFrame.SelectModelEvt += OnSelectModel;
        MessageInterface<MessageDef.IsPavingMethodMode>.msgHandler += OnIsPavingMethodMode_Mess;
    }

    private void OnIsPavingMethodMode_Mess(MessageDef.IsPavingMethodMode arg)
    {
        CommData.m_PavingMethodType = arg.arg_type;
    }

    private void OnSelectModel(bool m_ison)
    {
        m_selectModel = m_ison;
    }

    /// <summary>
    /// arg_flag true enters m_State; false leaves it and returns to General.
    /// </summary>
    private void OnIsTagType(MessageDef.IsTagType arg)
    {
        MainState m_Type = arg.m_State;
        bool m_flag = arg.arg_flag;
        if (m_flag)
        {
            EnumList.m_mainState = m_Type;
            Singleton<UIManager>.Instance.WindowState(false);
        }
        else
        {
            EnumList.m_mainState = MainState.General;
            Mess.OnViewState(script.OverrideModelToolPlaneController.oriView);
            Singleton<UIManager>.Instance.WindowState(true);

            // On exit, the General toolbar is shown first; the call after the branch then runs
            // with the left mode and false. For Ceiling that hides FloorTile and sets the toolbar
            // to !false, so it stays shown.
            ViewModelPanelShow(EnumList.m_mainState, true);
            if (m_Type == MainState.Ceiling)
            {
                OnExitCelling();
            }
            else if (m_Type == MainState.YingZhuang)
            {
                OnExitYingZhuang();
            }
            else if (m_Type == MainState.HyModule)
            {

            }
        }
        // On entry, for example Ceiling with true, this shows FloorTile and hides the toolbar
        // buttons.
        ViewModelPanelShow(m_Type, m_flag);
    }

    /// <summary>
    /// 页面Model区显示层 显示或隐藏
    /// </summary>
    /// <param name="m_type"></param>
    /// <param name="m_flag"></param>
    void ViewModelPanelShow(MainState m_type,bool m_flag)
    {
        if (m_type == MainState.Ceiling || m_type == MainState.YingZhuang)
        {
            CommonUtils.SmallPanelState("UIComm/FloorTile", m_flag);
        }
        else if (m_type == MainState.Rending)
        {
            CommonUtils.SmallPanelState("UITitle", !m_flag);
        }
        else if (m_type == MainState.ReplacementModel)
        {
            CommonUtils.SmallPanelState("UITitle", !m_flag);
            CommonUtils.SmallPanelState("UIComm/ProductTool", false);
        }

        // The toolbar follows the flag only for General; for any other mode it takes the inverse,
        // so entering a mode hides it and leaving shows it.
        if (m_type == MainState.General)
        {
            CommonUtils.SmallPanelState("UIComm/GongJu", m_flag);
            CommonUtils.SmallPanelState("UIComm/xuanran/xuanran_Btn", m_flag);
            CommonUtils.SmallPanelState("UIComm/UnitNav/UnitNavBtn", m_flag);
        }
        else
        {
            CommonUtils.SmallPanelState("UIComm/GongJu", !m_flag);
            CommonUtils.SmallPanelState("UIComm/xuanran/xuanran_Btn", !m_flag);
            CommonUtils.SmallPanelState("UIComm/UnitNav/UnitNavBtn", !m_flag);
        }
    }

    //退出硬装
    void OnExitYingZhuang()
    {
        CommInter.OnCloseWindow(PanelName.UICommTips, false);
        
    }

    /// <summary>
    /// Static entry point: the message reaches OnIsTagType on whichever instance subscribed.
    /// </summary>
    public static void IsTagType(bool m_ison, MainState m_state = MainState.General)
    {
        MessageInterface<MessageDef.IsTagType>.Dispatch(new MessageDef.IsTagType()
        {
            arg_flag = m_ison,
            m_State = m_state
        });
    }

    /// <summary>
    /// 显示小面板
    /// </summary>
    /// <param name="m_str"></param>
    /// <param name="m_parent"></param>
    public static void UISmallTips(string m_str, Transform m_parent)
    {
        // A new prefab is added on every call, named "Pnl" and left inactive for the caller to
        // show, 44 units below the parent.
        GameObject m_obj = Singleton<UIManager>.Instance.AddPrefabs(m_parent, "TipsPnl", Vector3.zero);
        m_obj.name = "Pnl";
        m_obj.SetActive(false);
        TipsPnl TipsPnl = m_obj.GetComponent<TipsPnl>();
        m_obj.transform.localPosition = new Vector3(0, -44, 0);
        if (TipsPnl)
        {
            TipsPnl.m_text.text = m_str;
            int m_leng = m_str.Length;
            // Width fits short labels: two characters give 60, three give 70, and any other length
            // keeps the prefab's size.
            if (m_leng == 2)
            {
                TipsPnl.m_rectTrans.sizeDelta = new Vector2(60, 37);
            }
            else if (m_leng == 3)
            {
                TipsPnl.m_rectTrans.sizeDelta = new Vector2(70, 37);
            }
        }
    }


    public static void UITips(EnumList.TipsData m_data, Transform m_parent)
    {
        // Builds an inactive "Pnl" info panel 20 units above the parent, fills its texts and loads
        // its image; the buy button only logs an error.
        GameObject m_obj = Singleton<UIManager>.Instance.AddPrefabs(m_parent, "infoPanel", Vector3.zero);
        m_obj.name = "Pnl";
        m_obj.SetActive(false);
        InfoPanel infoPanel = m_obj.GetComponent<InfoPanel>();
        m_obj.transform.localPosition = new Vector3(0, 20, 0);
        infoPanel.m_nameText.text = m_data.m_name;
        infoPanel.m_priceText.text = m_data.m_price;
        infoPanel.m_sizeText.text = "尺寸: " + m_data.m_size;
        infoPanel.m_businessText.text = "商家: " + m_data.m_business;

        SystemEvt.StartCoroutineAction.Invoke(LoadTexture(infoPanel.m_RawImg, m_data.m_img));
        infoPanel.m_buyBtn.onClick.AddListener(delegate
        {
            Debug.LogError("暂无此功能");
            return;
        });
    }

    private static IEnumerator LoadTexture(RawImage m_img, string m_ImgUrl)
    {
        IEnumerator ie = TexsData.GetTextur(m_ImgUrl);
        while (ie.MoveNext())
        {
            yield return IEwaitForEndOfFrame;
        }
        // Unlike CommInter.LoadImg, a null result is still assigned and clears the image.
        Texture2D tex = ie.Current as Texture2D;
        m_img.texture = tex;
    }


    /// <summary>
    /// 显示提示
    /// </summary>
    /// <param name="m_state"></param>
    /// <returns></returns>
    public static string OnTipsText(EnumList.PointState m_state)
    {
        // States other than ground and wall return an empty string.
        string m_str = string.Empty;
        if (m_state == EnumList.PointState.IsGround)
        {
            m_str = "点击地面工具";
        }
        else if (m_state == EnumList.PointState.IsWall)
        {
            m_str = "点击墙面工具";
        }
        return m_str;
    }

    public static void OnDrawHouseHold()
    {
        // Drawing switches to the 2D view first, and StartDraw is stored in InputEvt.lastAction
        // before it is called.
        if (EnumList.viewMode != Enums.ViewType.TwoD)
        {
            Mess.OnViewState(Enums.ViewType.TwoD);
        }
        InputEvt.lastAction = DrawHouseUnit.StartDraw;
        InputEvt.lastAction();
    }

    /// <summary>
    /// 显示提示
    /// </summary>
    public static void OnTips(GameObject go, Vector3 m_v3, string m_str)
    {
        // Entering the object shows the tip with m_str, and leaving hides it.
        UIEventTriggerListener.Get(go).onEnter = delegate (GameObject _go)
        {
            OnTipObj(_go, m_v3, true, m_str);

        };
        UIEventTriggerListener.Get(go).onExit = delegate (GameObject _go)
        {
            OnTipObj(_go, m_v3, false);
        };
    }
    public static void OnTipObj(GameObject go, Vector3 m_v3, bool m_ison, string m_str = "")
    {
        // The child count marks whether the tip exists: the first call creates it with m_str, and
        // later calls only toggle child 0. The text stays as first set, and an object that already
        // has children gets no tip.
        if (go.transform.childCount == 0)
        {
            GameObject m_obj = Singleton<UIManager>.Instance.AddPrefabs(go.transform, "TipsObj", Vector3.zero);
            m_obj.transform.localPosition = m_v3;
            Text m_text = m_obj.transform.Find("Text").GetComponent<Text>();
            m_text.text = m_str;
        }
        else
        {
            go.transform.GetChild(0).gameObject.SetActive(m_ison);
        }
    }
    /// <summary>
    /// 单品搜索
    /// </summary>
    public static void OnSearch(string m_str, GameObject m_obj)
    {
        // A null string is ignored, but an empty string still starts a search.
        if (m_str != null)
        {
            SystemEvt.StartCoroutineAction.Invoke(FunctionInterFace.RefreshSpeciesList(m_str, m_obj, EnumList.OnGoodsClass.getSearch, string.Empty));
        }
    }
    public void OnExitCelling()
    {
        // Resets the cursor, then closes and destroys both ceiling panels.
        CursorCtr.Apply(null, 0f, 0f);
        CommInter.OnCloseWindow(PanelName.UICeiling);
        CommInter.OnCloseWindow(PanelName.UISliderPanel);
    }


   
    void OnCutting_Mess(MessageDef.OnCutting arg)
    {
        IsCutting = arg.arg_ison;
    }


}
