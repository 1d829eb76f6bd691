/*
 * Holds the image, name text and state toggle of one item.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrickItem : MonoBehaviour
{
    public Image Img;              //图片
    public Text nameText;          //瓷砖文本
    public Toggle togg;            //状态 
}
