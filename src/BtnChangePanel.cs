/*
 * Shows a linked submenu panel while the pointer is over this button, and hides it when the
 * pointer leaves or the button is re-enabled. The panel comes from the inspector or, failing that,
 * from a direct child named "Pnl". When there is no panel, entering the button shows a tip message
 * instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnChangePanel : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
{

    public GameObject setPanel;//此按钮对应的二级菜单面板

    /// <summary>
    /// Keeps the submenu closed each time the button is enabled. On the very first enable, a panel
    /// that Start finds later is not set yet, so it is not hidden here.
    /// </summary>
    void OnEnable()
    {
        if (setPanel != null)
        {
            setPanel.SetActive(false);
        }
    }
    void Start()
    {
        if (setPanel == null)
        {
            Transform pnlTem = gameObject.transform.Find("Pnl");
            if (pnlTem)
            {
                setPanel = pnlTem.gameObject;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (transform.name != "toolBtn")
        {
            if (setPanel != null)
            {
                setPanel.SetActive(true);
            }
            else
            {
                CommonUtils.SetTips_Data("不存在：BtnChangePanel。" + transform.name);
            }
        }
        else
        {
            // The "toolBtn" submenu never opens in the floor-plan (TwoD) or Top view.
            if (EnumList.viewMode != Enums.ViewType.TwoD && EnumList.viewMode != Enums.ViewType.Top)
            {
                if (setPanel != null)
                {
                    setPanel.SetActive(true);
                }
                else
                {
                    CommonUtils.SetTips_Data("不存在：BtnChangePanel。" + transform.name);
                }
            }
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (setPanel != null)
        {
            setPanel.SetActive(false);
        }
    }
}
