/*
 * Shows and hides a unit navigation panel. The nav button flips m_flag and slides the panel in or
 * out, refreshing its RawImage on open; the close button and XuanRanIson messages force it shut.
 * Every open or close broadcasts UnitNavIson. OnViewState messages show the button's parent only
 * in ThreeD and Free views. The handlers added in Start are removed in OnDestroy.
 */
using script.common;

using script;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UnitNav : MonoBehaviour {

    public Button unitNavBtn;
    public GameObject unitNavObj;
    public RawImage m_RawImg;
    public Button closeBtn;
    private bool m_flag=false;
    private RectTransform m_rectTrans;
    private Texture2D m_texture;

    private void Start()
    {
        m_rectTrans = unitNavObj.GetComponent<RectTransform>();
        unitNavBtn.onClick.AddListener(OnUnitNav);
        closeBtn.onClick.AddListener(OnClose);
        MessageInterface<MessageDef.OnViewState>.msgHandler += OnPatternchange_Mess;
        MessageInterface<MessageDef.XuanRanIson>.msgHandler += XuanRanIsonArg;
    }

    private void XuanRanIsonArg(MessageDef.XuanRanIson arg)
    {
        OnClose();
    }

    private void OnClose()
    {
        m_flag = false;
        // SetTop runs on every close, before the exit animation starts.
        Navigation2DView.SetTop();
        OnAnim(m_flag);
    }

    private void OnUnitNav()
    {
        // The analytics message is sent on every press, even when the toggle below is refused.
        MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.HuXingRight,arg_commInyType =CommIngType.none});
        // The panel toggles only when SetHouseTips(true) returns true.
        if (CommonUtils.SetHouseTips(true))
        {
            m_flag = !m_flag;
            OnAnim(m_flag);
        }
    }

    private void OnAnim(bool m_ison)
    {
        if (m_ison)
        {
            UITween.InitEnter(m_rectTrans, -90, 0.5f);
        }
        else
        {
            UITween.InitExit(m_rectTrans, 184.5f, 0.5f);
        }
        if (m_ison)
        {
            // The texture is refreshed only on open, so a closed panel keeps its last image.
            Navigation2DView.mGetTex(m_RawImg);
        }
        // This is sent even when OnClose runs on a panel that is already closed.
        MessageInterface<MessageDef.UnitNavIson>.Dispatch(new MessageDef.UnitNavIson() { arg_ison = m_ison });
    }

    private void OnPatternchange_Mess(MessageDef.OnViewState arg)
    {
        if (arg.arg_viewTypee == Enums.ViewType.ThreeD|| arg.arg_viewTypee == Enums.ViewType.Free)
        {
            // Hiding the parent hides the button's whole container, not just the button.
            unitNavBtn.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            unitNavBtn.transform.parent.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        MessageInterface<MessageDef.OnViewState>.msgHandler -= OnPatternchange_Mess;
        MessageInterface<MessageDef.XuanRanIson>.msgHandler -= XuanRanIsonArg;

    }
}
