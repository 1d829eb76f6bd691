/*
 * Holds the button, raw image and text of one list entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class HouseMapItem : MonoBehaviour
{
    public Button btn;          //窗口
    public RawImage img;     //图片
    public Text lab;      //文字

}
