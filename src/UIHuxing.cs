/*
 * Wires a drawing panel. The draw and shape toggles get click handlers, and each door/window and
 * structure toggle is handed to FunctionInterFace with its index. The close button only hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHuxing : MonoBehaviour
{
    public Toggle[] drawTogg;
    public Toggle[] shapeDrawTogg;

    public Toggle[] structureDrawTogg;
    public Toggle[] doorsAndwindowsTogg;

    public Button closeBtn;
    void Start()
    {
        Togg(drawTogg, HuXingType.draw);
        Togg(shapeDrawTogg, HuXingType.shapeDraw);

        closeBtn.onClick.AddListener(OnClose);

        for (int i = 0; i < doorsAndwindowsTogg.Length; i++)
        {
            FunctionInterFace.CreatDoorWindow(doorsAndwindowsTogg[i].gameObject, i);
        }
        for (int i = 0; i < structureDrawTogg.Length; i++)
        {
            FunctionInterFace.CreatJieGou(structureDrawTogg[i].gameObject, i);
        }
    }

    void OnClose()
    {
        gameObject.SetActive(false);
    }

    void Togg(Toggle[] toggs, HuXingType type)
    {
        for (int i = 0; i < toggs.Length; i++)
        {
            Toggle m_togg = toggs[i];
            // Copies the loop index so that each click handler keeps its own value.
            int index = i;
            UIEventTriggerListener.Get(m_togg.gameObject).onClick = (GameObject go) => { OnTogg(m_togg, type, index); };
        }

    }
    void OnTogg(Toggle togg, HuXingType type, int index)
    {
        // Only a draw toggle that is on logs a DrawLine event and starts household drawing; clicks
        // on shape toggles do nothing here.
        if (togg.isOn && type == HuXingType.draw)
        {
            MessageInterface<MessageDef.WriteInCountly>.Dispatch(new MessageDef.WriteInCountly() { arg_type = CommData.CountlyType.DrawLine });
            Message_Deal.OnDrawHouseHold();
        }
    }
}
