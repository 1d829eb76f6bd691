/*
 * Drives the main frame toolbar: the measure, undo, redo, new and save buttons, the display
 * toggles that change with the view, and the clear-furniture and clear-scene buttons. Undo and
 * redo move currentID, an index into HistroyRecodMgr.HistroyRecodList, and pass it to
 * CheXiaoAndHuiFuMgr. Boundary checks then set the static openType, which OpenBtn turns into
 * button states on every update, and the chexiaoCtr and huifuCtr flags that gate Ctrl+Z and
 * Ctrl+Y. Other code reports steps through valueCount until a press unsubscribes GetCount.
 * CleanData resets this state.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using script.common;
using script.loginRegister;
using Zenrovik.EditPloy;
using MessageDef;

public class MainFrame : MonoBehaviour
{
    private Button chexiao;
    private Button huifu;

    /// <summary>
    /// Position in the history list. -1 is the starting value and the one CleanData restores, and
    /// the keyboard handler treats it as having nothing to undo.
    /// </summary>
    private int currentID = -1;
    /// <summary>
    /// Invoked elsewhere with a step index. GetCount is added in Start and Open and removed by
    /// button presses and shortcuts, so after an undo or redo, later reports no longer move
    /// currentID until Open is called.
    /// </summary>
    public static Action<int> valueCount;
    /// <summary>
    /// Static state read by OpenBtn: chexiao enables only redo, huifu only undo, noraml both, and
    /// none leaves the buttons as they are.
    /// </summary>
    public static OpenType openType = OpenType.none;
    private GameObject ShowRoomNameObj;
    private GameObject ShowAreaObj;
    private GameObject ShowTopFurnitureObj;
    private GameObject ShowBottomFurnitureObj;
    private GameObject IsWallObj;
    private Toggle ShowRoomNameTogg;
    private Toggle ShowAreaTogg;
    private Toggle ShowTopFurnitureTogg;
    private Toggle ShowBottomFurnitureTogg;
    private Toggle IsWallTogg;
    private RectTransform pnlTrans;

    #region 按键检测

    //存储当前撤销按键能用还是不能
    private static KeyChexiaoCtr chexiaoCtr = KeyChexiaoCtr.no;
    //存储当前恢复按键能用还是不能
    private static KeyHuifuCtr huifuCtr = KeyHuifuCtr.no;

    #endregion
    public enum OpenType
    {
        chexiao,
        huifu,
        noraml,
        none
    }

    #region 按键状态
    
    public enum KeyChexiaoCtr
    {
        yes,
        no
    }
    public enum KeyHuifuCtr
    {
        yes,
        no
    }
    #endregion

    #region 撤销/恢复类型

    public enum HistroyType
    {
        None,
        CheXiao,
        HuiFu
    }
    /// <summary>
    /// Set to the direction of a step just before CheXiaoAndHuiFuMgr is called. CleanData returns
    /// it to None.
    /// </summary>
    public static HistroyType histroyType = HistroyType.None;

    #endregion

    /// <summary>
    /// The recorded step is the newest, so there is nothing to redo: from value 1 on the state
    /// becomes huifu (undo enabled, redo disabled).
    /// </summary>
    void GetCount(int value)
    {
        currentID = value;
        if (currentID > 0)
        {
            openType = OpenType.huifu;
        }
    }


    void Awake()
    {
        // The toggle objects and the panel transform are found in Awake because OnEnable, which
        // runs before Start, already calls PatternInit on them.
        Transform pnl_tra = transform.Find("showBtn/Pnl");
        pnlTrans = pnl_tra.GetComponent<RectTransform>();
        ShowRoomNameObj = pnl_tra.Find("roomName").gameObject;
        ShowAreaObj = pnl_tra.Find("area").gameObject;
        ShowTopFurnitureObj = pnl_tra.Find("topFurniture").gameObject;
        ShowBottomFurnitureObj = pnl_tra.Find("bottpmFurniture").gameObject;
        IsWallObj = pnl_tra.Find("isWall").gameObject;
    }
    void Start()
    {
        //屏幕
        InputEvt.updateEvt += OpenBtn;
        InputEvt.updateEvt += KeyBoardCtr;
        SystemEvt.CleanData += CleanData;
        valueCount += GetCount;
        // Each button is found by name, so a missing name throws and stops the rest of Start.
        string[] bname = new string[] { "m_measureBg", "chexiao", "huifu", "newApartment", "save_as_btn" };
        for (int i = 0; i < bname.Length; i++)
        {
            Button _button = transform.Find(bname[i]).GetComponent<Button>();

            switch (_button.name)
            {
                case "chexiao":
                    chexiao = _button;
                    // Undo and redo start disabled. OpenBtn enables them once history exists and
                    // openType is set.
                    chexiao.interactable = false;
                    break;
                case "huifu":
                    huifu = _button;
                    huifu.interactable = false;
                    break;
            }

            // _button is declared inside the loop, so each listener keeps its own button. Every
            // click first creates the ViewChangeUncancle ModelSelect, and the action runs only
            // when SetHouseTips returns true.
            _button.onClick.AddListener(() => {
                Factroy.CreateInstance<ModelSelect>("ViewChangeUncancle");
                if (CommonUtils.SetHouseTips())
                {

                    AddListen(_button);
                }
            });
        }

        ShowRoomNameTogg = ShowRoomNameObj.GetComponent<Toggle>();
        ShowAreaTogg = ShowAreaObj.GetComponent<Toggle>();
        ShowTopFurnitureTogg = ShowTopFurnitureObj.GetComponent<Toggle>();
        ShowBottomFurnitureTogg = ShowBottomFurnitureObj.GetComponent<Toggle>();
        IsWallTogg = IsWallObj.GetComponent<Toggle>();

        ShowRoomNameTogg.onValueChanged.AddListener(OnShowRoom);

        ShowAreaTogg.onValueChanged.AddListener(OnShowArea);

        ShowTopFurnitureTogg.onValueChanged.AddListener(OnTopFurniture);

        ShowBottomFurnitureTogg.onValueChanged.AddListener(OnShowBottomFurniture);

        // RemoveAllListeners clears listeners added earlier by code, which leaves OnIsWall as the
        // only runtime listener. Listeners set in the inspector are kept.
        IsWallTogg.onValueChanged.RemoveAllListeners();
        IsWallTogg.onValueChanged.AddListener(OnIsWall);

        Transform cleanPnlTrans = transform.Find("cleans/Pnl");
        Button furnitureBtn = cleanPnlTrans.Find("furnitureBtn").GetComponent<Button>();
        Button cleansBtn = cleanPnlTrans.Find("canvasBtn").GetComponent<Button>();
        furnitureBtn.onClick.AddListener(OnFurniture);
        cleansBtn.onClick.AddListener(OnCanvas);


        MessageInterface<OnViewState>.msgHandler += OnPatternchange_Mess;
    }

    private void OnEnable()
    {
        // Matches the toggle panel to the current view each time the frame is enabled. Later view
        // changes arrive through OnViewState messages.
        PatternInit(EnumList.viewMode);
    }

    private void OnDestroy()
    {
        MessageInterface<OnViewState>.msgHandler -= OnPatternchange_Mess;
        InputEvt.updateEvt -= OpenBtn;
        InputEvt.updateEvt -= KeyBoardCtr;
        SystemEvt.CleanData -= CleanData;
        valueCount -= GetCount;
    }

    void OnPatternchange_Mess(OnViewState arg)
    {
        PatternInit(arg.arg_viewTypee);
    }

    /// <summary>
    /// 2D shows four toggles (panel height 185), Top shows two (100), and every other view shows
    /// only the wall toggle (60).
    /// </summary>
    void PatternInit(Enums.ViewType m_type)
    {
        if (m_type == Enums.ViewType.TwoD)
        {
            ShowRoomNameObj.SetActive(true);
            ShowAreaObj.SetActive(true);
            ShowTopFurnitureObj.SetActive(true);
            ShowBottomFurnitureObj.SetActive(true);
            IsWallObj.SetActive(false);
            pnlTrans.sizeDelta = new Vector2(pnlTrans.sizeDelta.x, 185);
        }
        else if (m_type == Enums.ViewType.Top)
        {
            ShowRoomNameObj.SetActive(true);
            ShowAreaObj.SetActive(true);
            ShowTopFurnitureObj.SetActive(false);
            ShowBottomFurnitureObj.SetActive(false);
            IsWallObj.SetActive(false);
            pnlTrans.sizeDelta = new Vector2(pnlTrans.sizeDelta.x, 100);
        }
        else
        {
            ShowRoomNameObj.SetActive(false);
            ShowAreaObj.SetActive(false);
            ShowTopFurnitureObj.SetActive(false);
            ShowBottomFurnitureObj.SetActive(false);
            IsWallObj.SetActive(true);
            pnlTrans.sizeDelta = new Vector2(pnlTrans.sizeDelta.x, 60);
        }
    }

    void OnIsWall(bool arg0)
    {
        HouseMng.House3D.gameObject.SetActive(arg0);
    }

    private void OnCanvas()
    {
        OnCleans();
    }

    private void OnFurniture()
    {
        CommInter.OnOpenWindow(PanelName.UICommonTips, new UICommonTipData("清空提示", "是否确认清空家具？",
                                  "仅清除家具布置，不包含硬装、定制方案。", TipsType.sureAndCancel, null, () =>
                                    {
                                      // Furniture is cleared only inside the dialog's callback,
                                      // not when the button is clicked.
                                      DataMgr.CleanFurniture();
                                  }, null, null), true, null, UIManager.UITrasType.DefUI);
    }

    private void OnCleans()
    {
        // A true result from ShareFunction.AliveHouse is treated as an empty scene: a tip is shown
        // and no confirmation opens.
        if (ShareFunction.AliveHouse())
        {
            CommonUtils.SetTips(true, "当前场景为空!", false);
            return;
        }

        CommInter.OnOpenWindow(PanelName.UICommonTips, new UICommonTipData("清空提示", "是否确认清空场景？", "如果不进行保存，您的修改将会丢失", TipsType.sureAndCancel, null, () =>
        {
            DataMgr.CleanScenes();
        }, null, null), true, null, UIManager.UITrasType.DefUI);
    }


    void OnShowRoom(bool m_ison)
    {
        // Each display toggle stores its state in Message_Deal before applying it to the house
        // through HouseMng.
        Message_Deal.ShowRoomName = m_ison;
        HouseMng.OnShowRoom(m_ison);
    }

    void OnShowArea(bool m_ison)
    {
        Message_Deal.ShowArea = m_ison;
        HouseMng.OnShowArea(m_ison);
    }

    void OnTopFurniture(bool m_ison)
    {
        Message_Deal.ShowTopFurniture = m_ison;
        HouseMng.OnShowTopFurniture(m_ison);
    }

    void OnShowBottomFurniture(bool m_ison)
    {
        Message_Deal.ShowBottomFurniture = m_ison;
        HouseMng.OnShowGrondFurniture(m_ison);
    }


    public void Open()
    {
        // Adds GetCount again. A delegate += does not check for duplicates, so calling this while
        // already subscribed makes GetCount run twice per invoke.
        valueCount += GetCount;
    }
    void AddListen(Button button)
    {
        // Removing GetCount stops outside step reports from overriding the index the buttons are
        // about to move. Removing a handler that is not subscribed does nothing.
        if (valueCount != null)
        {
            valueCount -= GetCount;
        }
        switch (button.name)
        {
            case "chexiao":
                MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.Revoke });
                // Undo moves one step back, for example from 3 to 2, and the history manager is
                // then asked to restore step 2.
                currentID--;
                histroyType = HistroyType.CheXiao;
                HistroyRecodMgr.CheXiaoAndHuiFuMgr(currentID);
                break;
            case "huifu":
                MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.Recovery });
                currentID++;
                histroyType = HistroyType.HuiFu;
                HistroyRecodMgr.CheXiaoAndHuiFuMgr(currentID);
                break;
            case "save_as_btn":
                CommInter.OnCloseWindow(PanelName.UIWallAttr, true);
                //设置不可移动
                UModelerEditor.Instance.UnInitial_Delui();
                if (DownAssetController.Model != null && GameObject.Find("Model/ball"))
                { //退出界面消除图片
                    Destroy(GameObject.Find("Model/ball").gameObject);
                }
                MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.Save });

                // A plan that already has a name is saved through a coroutine. An unnamed one gets
                // its top CAD image made and the save dialog opened.
                if (!string.IsNullOrEmpty(PlaneUIMgr.BaseInfo.planeName))
                {
                    SystemEvt.StartCoroutineAction(OrderMgr.SaveOrder());
                }
                else
                {
                    OrderMgr.CreatTopCAD();//设置保存

                    CommonUtils.UISave("78.5", "82.6", "2", "1", "1", "1");
                }
                break;
            case "m_measureBg":
                MessageInterface<WriteInCountly>.Dispatch(new WriteInCountly() { arg_type = CommData.CountlyType.Measure });
                UModelerEditor.Instance.OnRuler();
                break;
            case "newApartment":
                SystemEvt.StartCoroutineAction(OrderMgr.NewScene());
                break;

            default:
                break;
        }
        // Boundary checks after any button: with 5 recorded steps, currentID 0 gives chexiao (undo
        // off, redo on), 4 gives huifu, and 1 to 3 leave openType unchanged. With an empty history
        // nothing changes.
        if (HistroyRecodMgr.HistroyRecodList.Count != 0 && currentID - 1 < 0)
        {
            openType = OpenType.chexiao;
        }
        else if (HistroyRecodMgr.HistroyRecodList.Count != 0 && currentID + 1 >= HistroyRecodMgr.HistroyRecodList.Count)
        {
            openType = OpenType.huifu;
        }
    }

    /// <summary>
    /// Runs every update; in 2D, Top and Free views both history buttons are always disabled,
    /// whatever the history state.
    /// </summary>
    void OpenBtn()
    {
        if (EnumList.viewMode == Enums.ViewType.TwoD || EnumList.viewMode == Enums.ViewType.Top || EnumList.viewMode == Enums.ViewType.Free)
        {
            chexiao.interactable = false;
            huifu.interactable = false;

            MessageInterface<IsBtnInter>.Dispatch(new IsBtnInter());
        }
        else
        {
            // Outside those views the buttons change only when history exists and openType is set,
            // and each change is followed by an IsBtnInter message.
            if (HistroyRecodMgr.HistroyRecodList.Count != 0 && openType != OpenType.none)
            {
                switch (openType)
                {
                    case OpenType.chexiao:
                        chexiao.interactable = false;
                        huifu.interactable = true;
                        MessageInterface<IsBtnInter>.Dispatch(new IsBtnInter());
                        break;
                    case OpenType.huifu:
                        huifu.interactable = false;
                        chexiao.interactable = true;
                        MessageInterface<IsBtnInter>.Dispatch(new IsBtnInter());
                        break;
                    case OpenType.noraml:
                        huifu.interactable = true;
                        chexiao.interactable = true;
                        MessageInterface<IsBtnInter>.Dispatch(new IsBtnInter());
                        break;
                }
            }
        }
    }

    #region 按键

    void KeyBoardCtr()
    {
        // Shortcuts work only outside the 2D view, with no material replacement under way and no
        // pay project (module) active.
        if (EnumList.viewMode != Enums.ViewType.TwoD && EnumList.tihuan == EnumList.TiHuanMaterial.NO &&
            EnumList.payProject == EnumList.PayProjec.NONE)
        {
            //按下Ctrl+z
            if ((UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl))
                && UnityEngine.Input.GetKeyDown(KeyCode.Z) && chexiaoCtr == KeyChexiaoCtr.yes)
            {
                // GetKeyDown is true only in the frame Z goes down, so holding the keys moves one
                // step. After an undo, Ctrl+Y is allowed.
                if (valueCount != null)
                {
                    valueCount -= GetCount;
                }
                
                currentID--;
                histroyType = HistroyType.CheXiao;
                huifuCtr = KeyHuifuCtr.yes;
                HistroyRecodMgr.CheXiaoAndHuiFuMgr(currentID);
            }
            //按下Ctrl+y
            else if ((UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl))
                && UnityEngine.Input.GetKeyDown(KeyCode.Y) && huifuCtr == KeyHuifuCtr.yes)
            {
                if (valueCount != null)
                {
                    valueCount -= GetCount;
                }
                // Redo moves forward and allows Ctrl+Z again.
                currentID++;
                histroyType = HistroyType.HuiFu;
                chexiaoCtr = KeyChexiaoCtr.yes;
                HistroyRecodMgr.CheXiaoAndHuiFuMgr(currentID);
            }
            // These checks run on every update, whether or not a key was pressed. Any index other
            // than -1 allows undo, then the ends override it. With 3 steps, undo from 1 to 0 sets
            // huifuCtr yes and chexiaoCtr yes here, then 0 - 1 < 0 sets openType chexiao and
            // chexiaoCtr no.
            if (currentID != -1)
            {
                chexiaoCtr = KeyChexiaoCtr.yes;
            }
            if (HistroyRecodMgr.HistroyRecodList.Count != 0 && currentID - 1 < 0)
            {
                openType = OpenType.chexiao;
                chexiaoCtr = KeyChexiaoCtr.no;
            }
            else if (HistroyRecodMgr.HistroyRecodList.Count != 0 && currentID + 1 >= HistroyRecodMgr.HistroyRecodList.Count)
            {
                openType = OpenType.huifu;
                huifuCtr = KeyHuifuCtr.no;
            }
        }
    }
    #endregion

    /// <summary>
    /// 清楚相关数据
    /// </summary>
    void CleanData()
    {
        // Subscribed to SystemEvt.CleanData. Returns the history type, index and shortcut gates to
        // their starting values and empties the shared history list.
        openType = OpenType.none;
        histroyType = HistroyType.None;
        HistroyRecodMgr.HistroyRecodList.Clear();
        currentID = -1;
        chexiaoCtr = KeyChexiaoCtr.no;
        huifuCtr = KeyHuifuCtr.no;
    }
}
