/*
 * Holds references for a style group: add and dropdown buttons, children's parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStyleBashou : MonoBehaviour
{
    public Button addBtn;
    public Button optionBtn;//下拉事件

    public Transform parentTrans;
    public bool styleFlag = true;
}
