/*
 * Holds the name label and button of one list entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewItems : MonoBehaviour
{
    public Text nameLab;
    public Button btn;
}
