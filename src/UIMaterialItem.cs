/*
 * Holds the image, name label and id of one material item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMaterialItem : MonoBehaviour {

    public RawImage img;
    public Text nameLab;
    public string id;
}
