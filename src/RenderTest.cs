/*
 * Ends a render on a triple click: hides this object's parent, then runs RenderCtrl.EndRend as a
 * coroutine through SystemEvt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;

public class RenderTest : MonoBehaviour, IPointerClickHandler 
{
    public void OnPointerClick(PointerEventData eventData)
    {

        int num = eventData.clickCount;

        if (num == 3)                   //点击三次结束渲染
        {
            transform.parent.gameObject.SetActive(false);

            SystemEvt.StartCoroutineAction(GameObject.Find("rendCtrl").GetComponent<RenderCtrl>().EndRend());
        }

     }
}
