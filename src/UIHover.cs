/*
 * Tints the object's Image on pointer hover and resets it to white when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIHover : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{

    Image m_img;

    void Start()
    {
        m_img = gameObject.GetComponent<Image>();
        // Without an Image, an error is logged and m_img stays null.
        if (m_img)
        {
            m_img.color = Color.white;
        }
        else
        {
            CommonUtils.SetErrorLog("Error： Gameobject no Image(sprite)");

            return;
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The hover tint is an opaque colour of (120, 133, 161).
        m_img.color = new Color32(120, 133, 161, 255);
    }
    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        m_img.color = Color.white;
    }
}
