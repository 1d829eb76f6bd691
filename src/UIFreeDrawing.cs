/*
 * Toggle panel whose close button hides the game object rather than closing the window.
 */
using UnityEngine;
using UnityEngine.UI;
using script.common;

public class UIFreeDrawing : UIBase
{
    public Toggle[] toggs;
    public Button closeBtn;
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        closeBtn.onClick.AddListener(OnClose);
        for (int i = 0; i < toggs.Length; i++)
        {
            // Copies into locals so that each listener captures its own toggle and index instead
            // of the shared loop variable.
            Toggle toggTemp = toggs[i];
            int index = i;
            toggTemp.onValueChanged.AddListener((bool ison) =>
            {
                OnTogg(toggTemp, index);
            });
        }

    }
    void OnClose()
    {
        gameObject.SetActive(false);
    }

    void OnTogg(Toggle togg ,int index)
    {

    }
}
