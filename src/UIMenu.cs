/*
 * A context menu with rotate, delete and tips buttons, built from a data object holding TipsData,
 * a position and three optional callbacks. Init stores the data; Start wires the buttons, attaches
 * tooltips and moves the background to the stored position. Each click forwards to its callback
 * and does nothing if that callback is null.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;
using script;
using Newtonsoft.Json;

public class UIMenuData : UIData
{
    public delegate void DelFunc();
    public delegate void RotateFunc();
    public delegate void TipsFunc();
    public EnumList.TipsData m_data;
    public Vector3 m_po;

    public DelFunc OnDelFunc { get; private set; }
    public RotateFunc OnRotateFunc { get; private set; }
    public TipsFunc OnTipsFunc { get; private set; }

    /// <summary>
    /// Parameters come as rotate, delete, tips, unlike the property order, so callers must match
    /// this order.
    /// </summary>
    public UIMenuData(EnumList.TipsData _data, RotateFunc _rotateFunc, DelFunc _delFunc, TipsFunc _tipsFunc, Vector3 _po)
    {
        this.m_data = _data;
        this.OnRotateFunc = _rotateFunc;
        this.OnDelFunc = _delFunc;
        this.OnTipsFunc = _tipsFunc;
        this.m_po = _po;
    }
}

public class UIMenu : UIBase
{
    public Button m_rotateBtn;
    public Button m_delBtn;
    public Button m_tipBtn;
    public GameObject m_bgObj;
    private UIMenuData mMyData;

    public override bool Init(UIData data)
    {
        // Start reads mMyData directly, so Init must receive a UIMenuData before Start runs.
        mMyData = data as UIMenuData;
        return true;
    }

    protected override void Start()
    {
        m_rotateBtn.onClick.AddListener(OnRotate);
        m_delBtn.onClick.AddListener(OnDel);
        m_tipBtn.onClick.AddListener(OnTip);
        Message_Deal.UISmallTips("旋转", m_rotateBtn.transform);
        Message_Deal.UISmallTips("删除", m_delBtn.transform);
        // The tips button shows the full TipsData through UITips, not a short text.
        Message_Deal.UITips(mMyData.m_data, m_tipBtn.transform);
        // Only the background object moves; the menu root keeps its position.
        m_bgObj.transform.localPosition = mMyData.m_po;
    }

    private void OnRotate()
    {
        UIMenuData.RotateFunc mOnRotateFunc = mMyData.OnRotateFunc;
        if (mOnRotateFunc == null)
            return;
        mOnRotateFunc();
    }
    private void OnDel()
    {
        UIMenuData.DelFunc mOnDelFunc = mMyData.OnDelFunc;
        if (mOnDelFunc == null)
            return;
        mOnDelFunc();

    }
    private void OnTip()
    {
        UIMenuData.TipsFunc mOnTipsFunc = mMyData.OnTipsFunc;
        if (mOnTipsFunc == null)
            return;
        mOnTipsFunc();
    }
}
