/*
 * Window whose reset and delete buttons broadcast OnResetMedalion and OnDestroyMedalion messages,
 * and which moves its button grid to the position carried by OnParquet messages.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMedallionReset : UIBase
{
    Transform trans;
    Button deleteBtn,resetBtn;
    Transform gridTrans;
    /// <summary>
    /// Always accepts, so UIManager always keeps this window.
    /// </summary>
    public override bool Init(UIData data)
    {
        return true;
    }
    protected override void Start()
    {
        base.Start();

        trans = gameObject.transform;
        gridTrans= trans.Find("grid");
        resetBtn = trans.Find("grid/resetBtn").GetComponent<Button>();
        deleteBtn = trans.Find("grid/deleteBtn").GetComponent<Button>();
        resetBtn.onClick.AddListener(OnReset);
        deleteBtn.onClick.AddListener(OnDelete);
        // Subscribed in Start and removed in OnDestroy, so a destroyed window no longer receives
        // OnParquet.
        MessageInterface<MessageDef.OnParquet>.msgHandler += Onparquet;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MessageInterface<MessageDef.OnParquet>.msgHandler -= Onparquet;

    }
    private void Onparquet(MessageDef.OnParquet arg) {
        gridTrans.GetComponent<RectTransform>().anchoredPosition = arg.po;
    }

    private void OnDelete() {
        MessageInterface<MessageDef.OnDestroyMedalion>.Dispatch(new MessageDef.OnDestroyMedalion());
    }

    /// <summary>重置</summary>
    private void OnReset() {
        MessageInterface<MessageDef.OnResetMedalion>.Dispatch(new MessageDef.OnResetMedalion());
    }
}
