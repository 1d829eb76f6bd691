/*
 * ScrollRect whose drag handlers do nothing, so pointer drags never move the content; wheel
 * scrolling and code-set positions still use the base behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


#pragma warning disable 0419
/// <summary>
/// 滚动控制:关闭鼠标控制
/// </summary>
public class UIScrollRect_Ext : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
    }

    public override void OnDrag(PointerEventData eventData)
    {
    }
}
