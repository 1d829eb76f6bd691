/*
 * Holds a style label's button, name, arrow, children's parent and flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStyleLabel : MonoBehaviour
{
    public Button btn;
    public Text nameText;
    public Image arrowImg;
    public Transform parentTrans;
    public bool styleLableFlag = true;
}
