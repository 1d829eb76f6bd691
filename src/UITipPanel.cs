/*
 * Declares image and text fields for a tip panel; lifecycle methods empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITipPanel : MonoBehaviour
{
    private Image m_img;
    private Text m_text;

    void Awake()
    {

    }

    void OnEnable()
    {

    }
}
