/*
 * Toggles a drop-down list open or closed when this object's Button is clicked, but only if the
 * object itself is named "dropDownList"; with any other name the click does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CenterDrop : MonoBehaviour
{
    public GameObject dropDownList;
    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            ClickEvents();
        });
    }

    void ClickEvents()
    {
        switch (name)
        {
            case "dropDownList":
                dropDownList.SetActive(!dropDownList.activeSelf);
                break;
            default:
                break;
        }
    }
}
