/*
 * Holds several UI panels and their data classes. UIComm is a toolbar that listens for ruler,
 * navigation and view-state messages to show or hide its objects, move its cruise button and
 * resize itself. UICommEditor is a popup whose five buttons call the optional callbacks carried by
 * UICommEditorData, placed at the position that data gives. UICommInput puts an input field beside
 * a drawing point and dispatches the typed value. UICommMaterial downloads a paged JSON list into
 * a wrap content, fetches each thumbnail, and on a click hands the chosen texture back to the
 * caller's RawImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class UIComm : UIBase
{
    public RectTransform m_toolRectTrans;
    public GameObject m_importObj;
    public GameObject linmotuObj;
    public GameObject m_xunaRanBtn; // 巡航按钮
    public GameObject m_productTool;//产品工具
    private float m_poX;
    /// <summary>
    /// Last state reported by OnRulerScale; OnShowLmt reads it to decide whether linmotuObj is
    /// hidden.
    /// </summary>
    private bool m_Flag = false;
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();
        // linmotuObj starts hidden and is only shown later by OnShowLmt.
        linmotuObj.gameObject.SetActive(false);
        // Every handler added here is removed in OnDestroy, so a destroyed panel is not called
        // again by later messages.
        MessageInterface<MessageDef.OnRulerScale>.msgHandler += OnPanelchange;
        MessageInterface<MessageDef.UnitNavIson>.msgHandler += OnUnitNavIson;
        MessageInterface<MessageDef.OnViewState>.msgHandler += OnPatternchange;
        // The starting x is stored once so OnUnitNavIson changes only the button's y and keeps its
        // horizontal place.
        m_poX = m_xunaRanBtn.gameObject.transform.localPosition.x;
    }
    private void OnUnitNavIson(MessageDef.UnitNavIson arg)
    {
        // The y is -255 when the message flag is true and -25 when it is false; z becomes 0
        // because the two-argument Vector3 constructor is used.
        if (arg.arg_ison)
            m_xunaRanBtn.gameObject.transform.localPosition = new Vector3(m_poX, -255);
        else
            m_xunaRanBtn.gameObject.transform.localPosition = new Vector3(m_poX, -25);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnRulerScale>.msgHandler -= OnPanelchange;
        MessageInterface<MessageDef.UnitNavIson>.msgHandler -= OnUnitNavIson;
        MessageInterface<MessageDef.OnViewState>.msgHandler -= OnPatternchange;
    }
    private void OnPanelchange(MessageDef.OnRulerScale arg)
    {
        m_Flag = arg.m_ison;
        OnShowLmt();
    }
    private void OnShowLmt()
    {
        if (!m_Flag)
            linmotuObj.SetActive(false);
        // Runs after the hide check, so in 2D view with the linmoTu panel the object is shown
        // even when the ruler flag is off.
        if (EnumList.viewMode == Enums.ViewType.TwoD && EnumList.mPanelType == EnumList.PanelType.linmoTu)
            linmotuObj.SetActive(true);
    }

    /// <summary>
    /// A TwoD view hides the product tools and shows the import button. A Top view hides the tools
    /// and, if EnumList.viewMode is already Top, closes UIEditorWall. Any other view hides
    /// linmotuObj, closes UIDel and hides the import button.
    /// </summary>
    private void OnPatternchange(MessageDef.OnViewState arg)
    {
        // 2D and top views hide the product tools; any other view hides linmotuObj and closes
        // the delete panel instead.
        if (arg.arg_viewTypee == Enums.ViewType.TwoD || arg.arg_viewTypee==Enums.ViewType.Top)
        {
            m_productTool.gameObject.SetActive(false);

            if (EnumList.viewMode == Enums.ViewType.Top)
            {
                CommInter.OnCloseWindow(PanelName.UIEditorWall, true);
            }
        }
        else
        {
            linmotuObj.gameObject.SetActive(false);
            CommInter.OnCloseWindow(PanelName.UIDel, true);
        }
        // OnImport is called on every view change, so the toolbar width always matches whether the
        // new view is TwoD.
        if (arg.arg_viewTypee == Enums.ViewType.TwoD)
            OnImport(true);
        else
            OnImport(false);
    }

    /// <summary>
    /// The import button only exists in 2D view; the toolbar widens from 111 to 200 and shifts
    /// left from -444 to -488 to make room for it.
    /// </summary>
    public void OnImport(bool bl)
    {
        m_importObj.SetActive(bl);
        if (bl)
        {
            // Width 200 versus 111 leaves 89 units for the import button; the 44-unit shift keeps
            // the layout aligned as the bar grows.
            m_toolRectTrans.sizeDelta = new Vector2(200, 50);
            m_toolRectTrans.localPosition = new Vector3(-488, 0);
        }
        else
        {
            m_toolRectTrans.sizeDelta = new Vector2(111, 50);
            m_toolRectTrans.localPosition = new Vector3(-444, 0);
        }
    }
}


/// <summary>
/// 公共编辑功能弹框
/// </summary>

public class UICommEditorData : UIData
{
    /// <summary>
    /// Each of the five callbacks has its own delegate type. Any of them may be null, and its
    /// button then does nothing when clicked.
    /// </summary>
    public delegate void OnFunc0Btn();
    public OnFunc0Btn OnFunc0 { get; private set; }
    public delegate void OnFunc1Btn();
    public OnFunc1Btn OnFunc1 { get; private set; }
    public delegate void OnFunc2Btn();
    public OnFunc2Btn OnFunc2 { get; private set; }
    public delegate void OnFunc3Btn();
    public OnFunc3Btn OnFunc3 { get; private set; }
    public delegate void OnFunc4Btn();
    public OnFunc4Btn OnFunc4 { get; private set; }
    public EditorType m_type;
    /// <summary>
    /// Local position given to the popup each time its buttons are wired in OnOpenInit.
    /// </summary>
    public Vector2 m_v2;

    public UICommEditorData(EditorType _type, Vector2 _v2, OnFunc0Btn _Func0 = null,
        OnFunc1Btn _Func1 = null, OnFunc2Btn _Func2 = null, OnFunc3Btn _Func3 = null, OnFunc4Btn _Func4 = null)
    {
        OnFunc0 = _Func0;
        OnFunc1 = _Func1;
        OnFunc2 = _Func2;
        OnFunc3 = _Func3;
        OnFunc4 = _Func4;
        m_type = _type;
        m_v2 = _v2;
    }
}
public class UICommEditor : UIBase
{
    public UICommEditorData _mMyData;
    public Button btn0;
    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    private EditorType m_type;
    public override bool Init(UIData data)
    {
        // m_IsNull and m_closeFlag are fields of the base class and are set on every Init,
        // whatever data is passed.
        m_IsNull = true;
        m_closeFlag = false;
        _mMyData = data as UICommEditorData;
        // Init returns true either way. Without UICommEditorData, m_type keeps its default value
        // and OnOpenInit does not reposition the popup.
        if (_mMyData == null)
        {
            Debug.LogError("缺少枚举值");
            return true;
        }
        else
        {
            m_type = _mMyData.m_type;
        }

        return true;
    }

    protected override void Start()
    {
        base.Start();
        // Only the tile type gets tooltips and a BtnChangePanel on each button. Other types get
        // only the click wiring in OnOpenInit.
        if (m_type == EditorType.tile)
        {
            Message_Deal.UISmallTips("旋转", btn0.transform);
            Message_Deal.UISmallTips("移动", btn1.transform);
            Message_Deal.UISmallTips("复制", btn2.transform);
            Message_Deal.UISmallTips("删除", btn3.transform);
            Message_Deal.UISmallTips("详情", btn4.transform);
            btn0.gameObject.AddComponent<BtnChangePanel>();
            btn1.gameObject.AddComponent<BtnChangePanel>();
            btn2.gameObject.AddComponent<BtnChangePanel>();
            btn3.gameObject.AddComponent<BtnChangePanel>();
            btn4.gameObject.AddComponent<BtnChangePanel>();
        }
        OnOpenInit();
    }

    /// <summary>
    /// 添加事件 
    /// </summary>
    void OnOpenInit()
    {
        // Only btn0 and btn1 are checked for null; btn2 to btn4 are used without a check.
        if (btn0 != null && btn1 != null)
        {
            // OnOpenInit runs from both Start and OnEnable. Clearing listeners before adding them
            // keeps one click from firing its callback twice.
            btn0.onClick.RemoveAllListeners();
            btn0.onClick.AddListener(() =>
            {
                OnFun_one();
            });
            btn1.onClick.RemoveAllListeners();
            btn1.onClick.AddListener(() =>
            {
                OnFun_two();
            });
            btn2.onClick.RemoveAllListeners();
            btn2.onClick.AddListener(() =>
            {
                ONFunc_Copy();
            });
            btn3.onClick.RemoveAllListeners();
            btn3.onClick.AddListener(() =>
            {
                ONFunc_Del();
            });
            btn4.onClick.RemoveAllListeners();
            btn4.onClick.AddListener(() =>
            {
                ONFunc_Details();
            });

            if (_mMyData != null)
            {
                Vector2 _v2 = _mMyData.m_v2;
                transform.localPosition = new Vector3(_v2.x, _v2.y, 0);
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        OnOpenInit();
    }
    void OnFun_one()
    {
        // The delegate is read from _mMyData at click time, so a click always calls the callback
        // held by the current data.
        UICommEditorData.OnFunc0Btn action = _mMyData.OnFunc0;
        if (action != null) action();
    }
    void OnFun_two()
    {
        UICommEditorData.OnFunc1Btn action = _mMyData.OnFunc1;
        if (action != null) action();
    }
    void ONFunc_Copy()
    {
        UICommEditorData.OnFunc2Btn action = _mMyData.OnFunc2;
        if (action != null) action();
    }
    void ONFunc_Del()
    {
        UICommEditorData.OnFunc3Btn action = _mMyData.OnFunc3;
        if (action != null) action();
    }
    void ONFunc_Details()
    {
        UICommEditorData.OnFunc4Btn action = _mMyData.OnFunc4;
        if (action != null) action();
    }
    Button OnGetBtn(string m_name)
    {
        // Looks the button up by name under the child "m_bg"; e.g. "btn0" resolves "m_bg/btn0".
        Button btn = transform.Find("m_bg/" + m_name).GetComponent<Button>();
        return btn;
    }
}

public class UICommInput : MonoBehaviour
{
    ConvexType m_type;
    public Text m_text;
    public InputField m_inputFiled;
    Transform m_trans;
    private GameObject m_obj_key;
    private void Start()
    {
        // The listener is attached to whatever field m_inputFiled holds when Start runs, which may
        // be the one OnInit looked up.
        m_inputFiled.onEndEdit.AddListener(OnInputFiled);
    }
    /// <summary>
    /// Sets the caption from the convex type, keeps _obj as the key sent with the value, and
    /// offsets the field by half its size from m_v3 according to which point it is drawn at.
    /// </summary>
    public void OnInit(ConvexType _type, GameObject _obj,EnumList.IsDrawingPoint _isDrawingPoint, Vector3 m_v3)
    {
        m_trans = gameObject.transform;
        m_obj_key = _obj;
        m_type = _type;
        // Text and InputField are looked up as children by name, replacing any references set in
        // the inspector.
        m_text = m_trans.Find("Text").gameObject.GetComponent<Text>();
        m_inputFiled = m_trans.Find("InputField").gameObject.GetComponent<InputField>();
        // A type other than ground, wall or ceiling leaves the caption text unchanged.
        if (m_type == ConvexType.IsGround)
        {   
            m_text.text = "抬高";
        
        }
        else if (m_type == ConvexType.IsWall)
        {
            m_text.text = "凸出";
        }
        else if (m_type == ConvexType.IsCeiling)
        {
            m_text.text = "下吊";
        
        }
        Vector2 m_vct2 = gameObject.GetComponent<RectTransform>().sizeDelta;
        if (_isDrawingPoint == EnumList.IsDrawingPoint.TopLeft)
        { 
            // Worked example: a 100×40 field at point (10, 10) goes to (60, -10), shifted half its
            // width right and half its height down.
            gameObject.transform.localPosition = new Vector3(m_v3.x + m_vct2.x/2,m_v3.y - m_vct2.y/2);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.Top)
        {
            gameObject.transform.localPosition = new Vector3(m_v3.x , m_v3.y - m_vct2.y/2);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.TopRight)
        {
            // Like TopLeft and Top, this subtracts half the height, so the field hangs below the
            // point.
            gameObject.transform.localPosition = new Vector3(m_v3.x - m_vct2.x / 2, m_v3.y - m_vct2.y / 2);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.Left)
        {
            gameObject.transform.localPosition = new Vector3(m_v3.x+m_vct2.x/2, m_v3.y);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.Center)
        {
            // Center places the field at m_v3 with no offset.
            gameObject.transform.localPosition = new Vector3(m_v3.x, m_v3.y);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.Right)
        {
            gameObject.transform.localPosition = new Vector3(m_v3.x-m_vct2.x/2,m_v3.y);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.BottomLeft)
        {
            // Bottom placements add half the height, so the field sits above the point; e.g.
            // height 40 at y 0 gives y 20.
            gameObject.transform.localPosition = new Vector3(m_v3.x + m_vct2.x / 2, m_v3.y + m_vct2.y / 2);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.Bottom)
        {
            gameObject.transform.localPosition = new Vector3(m_v3.x, m_v3.y + m_vct2.y / 2);
        }
        else if (_isDrawingPoint == EnumList.IsDrawingPoint.BottomRight)
        {
            gameObject.transform.localPosition = new Vector3(m_v3.x - m_vct2.x / 2, m_v3.y + m_vct2.y / 2);
        }
   
    }

    private void OnInputFiled(string _str)
    {
        // Empty input sends nothing. Any other text is dispatched as a raw string together with
        // the key object stored by OnInit.
        if (_str != string.Empty)
        {
            MessageInterface<MessageDef.IsConvexValue>.Dispatch(new MessageDef.IsConvexValue { arg_type = m_type, arg_value = _str, arg_obj = this.m_obj_key });
        }
    }
}
public class UICommInputData : UIData
{
    public ConvexType m_type;
    public Vector3 m_V3;
    public UICommInputData(ConvexType _type, Vector3 _v3)
    {
        m_type = _type;
        m_V3 = _v3;
    }

}
public class UICommMaterial : UIBase
{
    private GameObject pageItemObj;
    public GameObject m_pageObj;
    public UIWrapContent m_wrapContent;
    /// <summary>
    /// The most recently loaded page's "data" object; OnInitItem indexes it by item position.
    /// </summary>
    private JsonData jsonData;
    private string url;
    private UICommMaterialData mMyData;
    public override bool Init(UIData data)
    {
        // mMyData is used without a null check here and later in OnSelectImg.
        mMyData = data as UICommMaterialData;
        url = mMyData.url;
        return true;
    }
    protected override void Start()
    {
        base.Start();
        // The page control is created under m_pageObj. Its callback receives a page number and
        // downloads that page again.
        pageItemObj = Singleton<UIManager>.Instance.AddPrefabs(m_pageObj.transform, "pageItem", Vector3.zero);
        CommonUtils.SetPageData(pageItemObj, 1, 1, (int m_id) =>
        {
            SystemEvt.StartCoroutineAction(DownAssets(url, m_id));
        });
        m_wrapContent.onInitializeItem = OnInitItem;
        // A click on the panel's own object closes it as well.
        UIEventTriggerListener.Get(gameObject).onClick = OnClose;
        // The first load relies on DownAssets defaulting to page 1.
        SystemEvt.StartCoroutineAction(DownAssets(url));
    }
    private void OnClose(GameObject go=null)
    {
        CommInter.OnCloseWindow(PanelName.UICommMaterial,true);
    }

    private void OnInitItem(GameObject go, int dataIndex)
    {
        go.SetActive(true);
        // The item is named after goods_id so OnSelectImg can turn the name back into the id with
        // int.Parse.
        go.name = jsonData[dataIndex]["goods_id"].ToString();
        SystemEvt.StartCoroutineAction(ShowImage(jsonData[dataIndex], go));
        UIEventTriggerListener.Get(go.gameObject).onClick = OnSelectImg;

    }
    private void OnSelectImg(GameObject go)
    {
        RawImage imgTotel = go.transform.Find("Image").GetComponent<RawImage>();
        // Nothing happens until the item's thumbnail has finished downloading; after that, a click
        // sends that texture back to the caller.
        if (imgTotel.texture)
        {
            mMyData.rawImg.texture = imgTotel.texture;
            YiMenMgr.currentSelect = int.Parse(go.name);
            // Loads handle models from the goods_info address followed by the selected id, using
            // the attribute type the caller passed in, then closes the panel.
            ClosetHandleMgr.LoadHanldeModelAll(script.common.IUrl.goods_info + YiMenMgr.currentSelect, ClosetHandleMgr.handleParentList, mMyData.attrType);
            OnClose();
        }
    }
    IEnumerator DownAssets(string m_url, int m_index = 1)
    {
        // The page number is appended directly to the base url, e.g. base followed by "3" for page
        // 3.
        WWW www = new WWW(m_url + m_index);
        yield return www;
        // A network error, or a response code other than "200", leaves the current list and page
        // count unchanged.
        if (www.isDone && www.error == null)
        {
            JsonData jsonData_temp = JsonMapper.ToObject(www.text);
            if (jsonData_temp["code"].ToString() == "200")
            {
                JsonData data = jsonData_temp["data"];
                jsonData = data;  //读取数据 
                int page_count = int.Parse(data["page_count"].ToString());
                CommonUtils.SetPageCount(pageItemObj, page_count);//创建页码 
                // Item count is one less than the entries in "data"; e.g. 13 entries give 12
                // items.
                int count = data.Count - 1;
                // With page_count at 0, the page count is still set but the wrap content is not
                // refilled.
                if (page_count > 0)
                {
                    m_wrapContent.viewCount = count;
                    m_wrapContent.setDataCount(count);
                    m_wrapContent.Init(count);
                }
            }
        }
    }

    IEnumerator ShowImage(JsonData jsonData, GameObject go)
    {
        string ID = jsonData["goods_id"].ToString();
        string imgName = jsonData["name"].ToString();
        string imageUrl = jsonData["img"].ToString();
        string imageGoodsNo = jsonData["goods_no"].ToString();
        RawImage rwImg = go.transform.Find("Image").GetComponent<RawImage>();
        // DownTex runs as its own coroutine, so this one yields once and finishes without waiting
        // for the image.
        SystemEvt.StartCoroutineAction(DownTex(imageUrl, ID, imgName, imageGoodsNo, rwImg));
        yield return true;
    }
    static IEnumerator DownTex(string imageUrls, string imgIDS, string imgNames, string imageGoodsNos,RawImage rwImg)
    {
        WWW imgWWW = new WWW(imageUrls);
        yield return imgWWW;
        if (imgWWW.isDone && imgWWW.error == null)
        {
            // The texture is assigned only on success; on failure the image stays empty, and
            // OnSelectImg then ignores clicks on it.
            rwImg.texture = imgWWW.texture;
        }
    }

}
public class UICommMaterialData : UIData
{
    public string url;
    public RawImage rawImg;
    public AttrType attrType;
    /// <summary>
    /// attrType defaults to none and is passed unchanged to the handle model loader when an item is
    /// picked.
    /// </summary>
    public UICommMaterialData(string m_url, RawImage m_RawImg, AttrType m_attrType=AttrType.none)
    {
        url = m_url;
        rawImg = m_RawImg;
        attrType = m_attrType;
    }
}
