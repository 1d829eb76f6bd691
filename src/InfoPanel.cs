/*
 * Holds references to an item's size, name, business, price, buy button and image.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour
{
    public Text m_sizeText;
    public Text m_nameText;
    public Text m_businessText;
    public Text m_priceText;
    public Button m_buyBtn;
    public RawImage m_RawImg;


}
