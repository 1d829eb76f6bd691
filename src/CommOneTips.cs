/*
 * Shows a small popup of buttons named btn0 to btn4 under the child "bg". Each button gets a hover
 * tip and, when clicked, runs the matching callback from CommOneTipsData and then closes the popup
 * through CommInter. Init only stores the data. Start reads it to place the popup, so Init has to
 * run before Start. Callbacks left null are skipped, but the popup still closes.
 */
using UnityEngine;
using UnityEngine.UI;
using static EnumList;
using static UnityEngine.EventSystems.EventTrigger;

public class CommOneTips : UIBase
{
    private Button[] btn;

    private CommOneTipsData mMyData;
    public override bool Init(UIData data)
    {
        // `as` gives null for any other UIData type. Start and OnBtn both read mMyData without a
        // check, so callers must pass a CommOneTipsData.
        mMyData = data as CommOneTipsData;
        return true;
    }

    Transform m_trans;
    /// <summary>
    /// Number of buttons looked up in Start. Index a maps to the child named "btn" + a.
    /// </summary>
    int m_count = 5;

    protected override void Start()
    {
        m_trans = transform.Find("bg");

        // Forces a fixed 280 by 41 size whatever the prefab's own size is.
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(280, 41);


        btn = new Button[m_count];
        for (int a = 0; a < m_count; a++)
        {
            // A for-loop variable is shared by every closure made in the loop. Without this copy,
            // every click would see the final value 5 instead of its own index.
            int m_i = a;
            btn[a] = m_trans.Find("btn" + m_i).GetComponent<Button>();
            GameObject m_obj = btn[a].gameObject;

            OnTipsData(m_i, m_obj);

            // Added once per button in Start, in the same way FloorTop.SetTips does after setting
            // a tip.
            m_obj.AddComponent<BtnChangePanel>();
            
            btn[a].onClick.AddListener(delegate
            {
                OnBtn(m_i, m_obj);
                // The callback runs before the close, so it still runs while the popup is open.
                OnClose();
                
            });
        }

        // Uses only x and y of the stored vector, in local space, with z forced to 0.
        transform.localPosition = new Vector3(mMyData.m_v2.x, mMyData.m_v2.y, 0);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    private void OnClose()
    {
        CommInter.OnCloseWindow(PanelName.CommOneTips);
    }

    /// <summary>
    /// 设置浮动显示
    /// </summary>
    /// <param name="m_index"></param>
    /// <param name="m_obj"></param>
    private void OnTipsData(int m_index, GameObject m_obj)
    {
        Transform m_trans = m_obj.transform;
        switch (m_index)
        {
            case 0:
                Message_Deal.UISmallTips("移动", m_trans);
                break;
            case 1:
                Message_Deal.UISmallTips("旋转", m_trans);
                break;
            case 2:
                Message_Deal.UISmallTips("波打线", m_trans);
                break;
            case 3:
                Message_Deal.UISmallTips("腰线", m_trans);
                break;
            case 4:
                Message_Deal.UISmallTips("清空", m_trans);
                break;
            case 5:
                Message_Deal.UISmallTips("删除", m_trans);
                break;
        }
    }

    /// <summary>
    /// 按钮功能
    /// </summary>
    /// <param name="m_index"></param>
    /// <param name="m_obj"></param>
    private void OnBtn(int m_index, GameObject m_obj)
    {
        Transform m_trans = m_obj.transform;
        switch (m_index)
        {
            case 0://移动
                mMyData.OnFunc0?.Invoke();
                break;
            case 1://旋转
                mMyData.OnFunc1?.Invoke();
                break;
            case 2://波打线
                mMyData.OnFunc2?.Invoke();
                break;
            case 3://腰线
                mMyData.OnFunc3?.Invoke();
                break;
            case 4://清空
                mMyData.OnFunc4?.Invoke();
                break;
            case 5://删除
                mMyData.OnFunc5?.Invoke();
                break;
        }
    }
}

/// <summary>
/// Carries the popup's local position and one optional no-argument callback per button index. OnBtn
/// invokes them with ?.Invoke, so any left null does nothing.
/// </summary>
public class CommOneTipsData : UIData
{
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

    public delegate void OnFunc5Btn();
    public OnFunc4Btn OnFunc5 { get; private set; }

    public Vector2 m_v2;


    /// <summary>
    /// Only the position is required. Callbacks map in order to button indexes 0 through 5.
    /// </summary>
    public CommOneTipsData(Vector2 _v2, OnFunc0Btn _Func0 = null, OnFunc1Btn _Func1 = null, OnFunc2Btn _Func2 = null, OnFunc3Btn _Func3 = null,OnFunc4Btn _Func4 = null, OnFunc4Btn _Func5 = null)
    {
        m_v2 = _v2;
        OnFunc0 = _Func0;
        OnFunc1 = _Func1;
        OnFunc2 = _Func2;
        OnFunc3 = _Func3;
        OnFunc4 = _Func4;
        OnFunc5 = _Func5;
    }
}
