/*
 * Recolours text to one of two fixed colours depending on whether tog is on; tog must be assigned,
 * and a null text skips the change.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 界面动态修改文本悬浮的颜色
/// </summary>
public class PnlHover : MonoBehaviour
{

    public Text text;
    public Toggle tog;
    public void OnTogChanged()
    {
        if (text != null)
        {
            if (tog.isOn)
            {
                text.color = new Color32(71, 139, 255, 255);
            }
            else
            {
                text.color = new Color32(66, 66, 66, 255);
            }
        }
    }

}
