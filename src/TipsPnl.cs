/*
 * Holds the rect and text of a tip panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsPnl : MonoBehaviour
{
    public RectTransform m_rectTrans;
    public Text m_text;
}
