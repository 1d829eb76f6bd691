/*
 * A popup of five buttons whose data object carries a local position and up to five optional
 * callbacks, one per button. Init stores the data, OnEnable places the popup at that position, and
 * Start finds children btn1 to btn5, gives them tooltips and a BtnChangePanel, and wires each
 * click to OnBtn followed by Close. Button n runs callback n when it is set, so any click closes
 * the popup even with no callback. Button 3 also clears the two UFrame drawing events.
 */
using Alchemy;
using script;
using script.common;
using UnityEngine;
using UnityEngine.UI;

public class UICommTipsData : UIData
{
    public delegate void OnFunc1Btn();
    public delegate void OnFunc2Btn();
    public delegate void OnFunc3Btn();
    public delegate void OnFunc4Btn();
    public delegate void OnFunc5Btn();

    public Vector2 m_v2;
    public OnFunc1Btn OnFunc1 { get; private set; }
    public OnFunc2Btn OnFunc2 { get; private set; }
    public OnFunc3Btn OnFunc3 { get; private set; }
    public OnFunc4Btn OnFunc4 { get; private set; }
    public OnFunc5Btn OnFunc5 { get; private set; }


    /// <summary>
    /// All callbacks default to null, so callers pass only the ones they need; a null slot makes
    /// that button just close the popup.
    /// </summary>
    public UICommTipsData(Vector2 _v2, OnFunc1Btn _Func1 = null, OnFunc2Btn _Func2 = null, OnFunc3Btn _Func3 = null, OnFunc4Btn _Func4 = null, OnFunc5Btn _Func5 = null)
    {
        this.m_v2 = _v2;

        this.OnFunc1 = _Func1;
        this.OnFunc2 = _Func2;
        this.OnFunc3 = _Func3;
        this.OnFunc4 = _Func4;
        this.OnFunc5 = _Func5;
    }
}

public class UICommTips : UIBase
{
    private Button[] btn;
    private UICommTipsData mMyData;
    /// <summary>
    /// Start expects a child named btn1 through btn5 for each of these, since it looks them up by
    /// that name.
    /// </summary>
    private int m_count = 5;

    public UICommTips()
    {
    }

    public override bool Init(UIData data)
    {
        this.m_IsNull = true;
        this.m_closeFlag = false;
        // The as-cast yields null for any other UIData, and OnEnable then puts the popup at the
        // local origin.
        this.mMyData = data as UICommTipsData;
        return true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (mMyData != null)
        {
            // The stored 2D value becomes the local position, with z fixed at 0.
            this.gameObject.transform.localPosition = new Vector3(mMyData.m_v2.x, mMyData.m_v2.y, 0);
        }
        else
        {
            this.gameObject.transform.localPosition = Vector3.zero;
        }
    }

    protected override void Start()
    {
        base.Start();
        this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(168, 41);
        this.btn = new Button[m_count];
        for (int i = 0; i < m_count; ++i)
        {
            // A fresh copy per iteration gives each click lambda its own 1-based index; capturing
            // i directly would share one loop variable, and every button would see 5.
            int m_i = i + 1;
            this.btn[i] = this.transform.Find("btn" + m_i).GetComponent<Button>();
            GameObject m_obj = this.btn[i].gameObject;
            OnTipsData(m_i, m_obj);
            m_obj.AddComponent<BtnChangePanel>();
            this.btn[i].onClick.AddListener(() =>
            {
                OnBtn(m_i, m_obj);
                // The callback runs before Close, so it still sees the popup open.
                this.Close();
            });
        }
    }

    private void OnTipsData(int m_index, GameObject m_obj)
    {
        Transform m_tras = m_obj.transform;
        // Indices 1 and 2 get the same tooltip text, and index 3 gets none.
        switch (m_index)
        {
            case 1:
                Message_Deal.UISmallTips("编辑", m_tras);
                break;
            case 2:
                Message_Deal.UISmallTips("编辑", m_tras);
                break;
            case 4:
                Message_Deal.UISmallTips("清除", m_tras);
                break;
            case 5:
                Message_Deal.UISmallTips("帮助", m_tras);
                break;
        }
    }

    private void OnBtn(int m_index, GameObject m_obj)
    {
        Transform m_tras = m_obj.transform;
        switch (m_index)
        {
            case 1:
                UICommTipsData.OnFunc1Btn mOnFunc1 = mMyData.OnFunc1;
                if (mOnFunc1 == null)
                    break;
                mOnFunc1();                
                break;
            case 2:
                UICommTipsData.OnFunc2Btn mOnFunc2 = mMyData.OnFunc2;
                if (mOnFunc2 == null)
                    break;
                mOnFunc2();
                break;
            case 3:
                UICommTipsData.OnFunc3Btn mOnFunc3 = mMyData.OnFunc3;
                // Unlike the other cases, a missing callback does not skip the UFrame reset below.
                if (mOnFunc3 != null)
                    mOnFunc3();
                // The events are cleared after the callback, so the callback still runs with them
                // set.
                UFrame.DrawGridEvt = null;
                UFrame.DrawSizeLineEvt = null;
                break;
            case 4:
                UICommTipsData.OnFunc4Btn mOnFunc4 = mMyData.OnFunc4;
                if (mOnFunc4 == null)
                    break;
                mOnFunc4();
                break;
            case 5:
                UICommTipsData.OnFunc5Btn mOnFunc5 = mMyData.OnFunc5;
                if (mOnFunc5 == null)
                    break;
                mOnFunc5();
                break;
        }
    }
}
