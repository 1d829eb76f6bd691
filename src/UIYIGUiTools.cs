/*
 * Wires the closet toolbar's buttons and toggles to shared static state and events. Start attaches
 * listeners to each child of m_shengchengTrans and m_showStateTrans and to the mode, door, undo
 * and redo buttons, then selects closet mode. Most actions first send a WriteInCountly message
 * through MessageInterface and then act: switching EnumList.OnIsXian, popping ClosetTools undo or
 * redo stacks, or asking for confirmation before clearing. It also hooks UIctr into YiMenMgr.UImgr
 * so that the sliding-door panel can be closed through it.
 */
using Alchemy;
using script.common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static CommData;

public class UIYIGUiTools : MonoBehaviour
{
    //取消按钮
    public Button mClearBtn;

    //红色衣门按钮
    public Button mYimenBtn;
    //生成集合
    public Transform m_shengchengTrans;
    public Button m_btnCloset;
    public Button m_btnBoard;
    public Button m_btnOpenDoor;
    public Button m_btnRevoke;
    public Button m_btnRecover;


    /// <summary>
    /// 显示隐藏图纸
    /// </summary>
    public Transform m_showStateTrans;

    void Start()
    {
        mClearBtn.onClick.AddListener(OnClear);
        for (int i = 0; i < m_shengchengTrans.childCount; i++)
        {
            GameObject mObj = m_shengchengTrans.GetChild(i).gameObject;
            // Every child gets the same static OnBtn handler, which tells the buttons apart only
            // by GameObject name.
            UIEventTriggerListener.Get(mObj).onClick = OnBtn;
        }
        // UIctr is assigned only when nothing is registered yet; OnDestroy's -= leaves the
        // delegate unchanged if UIctr was never added.
        if (YiMenMgr.UImgr == null) YiMenMgr.UImgr = UIctr;
        EnterClosetModeEvtHdl();

        for (int i = 0; i < m_showStateTrans.childCount; i++)
        {
            // Copying i gives each closure its own index; capturing i would hand every toggle the
            // final childCount.
            int index = i;
            m_showStateTrans.GetChild(i).GetComponent<Toggle>().onValueChanged.AddListener(
                delegate (bool m_ison) { OnCabinetsShow(m_ison, index); });
        }
    }
    //显示隐藏
    void OnCabinetsShow(bool m_ison, int m_index)
    {
        // The child's position is cast straight to EnumList.CabinetsShow, so the toggle order must
        // match that enum's order.
        UFrame.YiGuiCabinetsShowEvt.Invoke((EnumList.CabinetsShow)m_index, m_ison);
    }
    //进入衣柜模式
    void EnterClosetModeEvtHdl()
    {
        m_btnCloset.onClick.AddListener(
            () =>
            {
                SelectModeChanged(m_btnCloset.gameObject);
            }
        );
        m_btnBoard.onClick.AddListener(
            () =>
            {
                SelectModeChanged(m_btnBoard.gameObject);
            }
        );
        m_btnOpenDoor.onClick.AddListener(
            () =>
            {
                OpenAllDoor();
            }
        );
        m_btnRecover.onClick.AddListener(
            () =>
            {
                BtnRecoverOnClick();
            }
        );
        m_btnRevoke.onClick.AddListener(
            () =>
            {
                BtnRevokeOnClick();
            }
        );
        SelectModeChanged(m_btnCloset.gameObject);
    }

    //所有btn
    void SelectModeChanged(GameObject btn)
    {
        // Any button other than m_btnCloset selects Board, so only these two buttons should route
        // here.
        Define.selectModel = btn == m_btnCloset.gameObject ? Define.SelectStatus.Closet : Define.SelectStatus.Board;
    }

    //开启所有门
    void OpenAllDoor()
    {
        UI_OpenDoor.ClickAllEvt.Invoke();
        UI_OpenDrawer.ClickAllEvt.Invoke();
    }
    //撤销
    void BtnRevokeOnClick()
    {
        MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
        mWrite.arg_type = CountlyType.Revoke;
        mWrite.arg_commInyType = CommIngType.none;
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        // The popped object is hidden to undo it; a null result from an empty stack does nothing.
        GameObject currentShowObj = ClosetTools.RemoveRevokeStack();
        if (currentShowObj != null)
        {
            currentShowObj.SetActive(false);
        }
    }
    //恢复
    void BtnRecoverOnClick()
    {
        MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
        mWrite.arg_type = CountlyType.Recovery;
        mWrite.arg_commInyType = CommIngType.none;
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        // Redo shows the popped object again, mirroring the undo step.
        GameObject currentShowObj = ClosetTools.RemoveRecoverStack();
        if (currentShowObj != null)
        {
            currentShowObj.SetActive(true);
        }
      
    }
    static void OnBtn(GameObject m_obj)
    {
        string mStrName = m_obj.name;
        // A name that matches no branch leaves OnIsXian and the message unchanged, but the
        // dragging flag, panel close and confirm window below still run.
        if (mStrName == "taimianBtn")
        {
            EnumList.OnIsXian = EnumList.IsXian.TaiMian;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.Mesa;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        else if (mStrName == "dingxianBtn")
        {
            EnumList.OnIsXian = EnumList.IsXian.dingxian;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.TopLine;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        else if (mStrName == "jiaoxianBtn")
        {
            EnumList.OnIsXian = EnumList.IsXian.jiaoxian;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.AngularLine;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        else if (mStrName == "yimenBtn")
        {
            EnumList.OnIsXian = EnumList.IsXian.YiMen;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.SlidingDoor;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        else if (mStrName == "IsWaterTank")
        {
            EnumList.OnIsXian = EnumList.IsXian.waterTank;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.WaterTank;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        else if (mStrName == "IsCookingBench")
        {
            EnumList.OnIsXian = EnumList.IsXian.cookingBench;
            MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
            mWrite.arg_type = CountlyType.CookingBRn;
            mWrite.arg_commInyType = CommIngType.none;
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        }
        // Turns off dragging, closes the panel holding the clicked button, then opens the confirm
        // window for the chosen type.
        ClosetTools.isCouldDrag = false;
        CommonUtils.ClosePnl(m_obj);
        CommInter.OnOpenWindow(PanelName.UISureAndCancle, null);
    }

    void OnClear()
    {
        MessageDef.WriteInCountly mWrite = new MessageDef.WriteInCountly();
        mWrite.arg_type = CountlyType.Cleans;
        mWrite.arg_commInyType = CommIngType.none;
        // The message is sent before the prompt, so it goes out even if the user cancels;
        // SystemEvt.CleanData runs only from the delegate passed to the tip.
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(mWrite);
        CommInter.OnOpenWindow(PanelName.UICommonTips, new UICommonTipData("温馨提示", "是否清空当前界面所有衣柜？", string.Empty, TipsType.sureAndCancel, null, delegate
        {
            SystemEvt.CleanData.Invoke();
        }));
    }

    private void OnDestroy()
    {
        if (YiMenMgr.UImgr != null) YiMenMgr.UImgr -= UIctr;
    }
    
    /// <summary>
    /// The bool argument is ignored; any call closes the UIYiMen window.
    /// </summary>
    public void UIctr(bool m_ison)
    {
        CommInter.OnCloseWindow(PanelName.UIYiMen, true);
    }

}
