using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using script.loginRegister;

/// <summary>
/// Tab on the login or register panel moves the focus to the panel's next input, in the order the
/// inputs stand, and back to the first after the last.
/// </summary>
public class KeyTabCtr : MonoBehaviour
{
    public void LoginTabCt()
    {
        TabNext();
    }

    public void RegisterTabCtr()
    {
        TabNext();
    }

    void TabNext()
    {
        InputField[] inputs = transform.parent.GetComponentsInChildren<InputField>();
        if (inputs.Length == 0)
        {
            return;
        }
        int current = -1;
        for (int i = 0; i < inputs.Length; i++)
        {
            if (inputs[i].gameObject == Controller.oldObj || inputs[i].isFocused)
            {
                current = i;
            }
        }
        int step = Controller.searchSort == Controller.SearchSort.down ? 1 : -1;
        int index = current < 0 ? 0 : (current + step + inputs.Length) % inputs.Length;
        Controller.next = inputs[index].gameObject;
        inputs[index].Select();
        inputs[index].ActivateInputField();
        Controller.oldObj = Controller.next;
    }
}
