/*
 * Holds the name, image, title and button of one style entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIStyleCotent : MonoBehaviour
{
    public Text nameLab;
    public RawImage img;
    public Text titleLab;
    public Button btn;
}
