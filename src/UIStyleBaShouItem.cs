/*
 * Edits one handle entry: its placement, rotation, two offsets, and delete. Every toggle change,
 * offset edit and delete sends one OnEditHandle message carrying the full current state and the
 * linked object, so the receiver always gets the position, angle and both distances together. The
 * position and direction buttons open their panels independently and announce the open state with
 * OnIsHandPoDir.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStyleBaShouItem : MonoBehaviour
{
    public RawImage img;
    public Toggle[] positionTogg;
    public Button positionBtn;
    public Toggle[] directionTogg;
    public Button directionBtn;
    public Button deleteBtn;
    public GameObject positionPanel;
    public GameObject dirPanel;
    public InputField[] po_Input;
    public Toggle[] angelTogg;
    bool mPoFlag;
    bool mDirFlag;
    public GameObject arg_obj;
    /// <summary>
    /// Defaults sent until a toggle is chosen.
    /// </summary>
    YiGuiSystem.AnZhuangPosition arg_po = YiGuiSystem.AnZhuangPosition.RightDown;
    AngelType arg_angle = AngelType.angel_90;
    void Start()
    {
        // po_Input needs at least two fields: index 0 holds the horizontal distance, index 1 the
        // vertical one.
        po_Input[0].text = "0";
        po_Input[1].text = "0";
        mPoFlag = false;
        mDirFlag = false;
        deleteBtn.onClick.AddListener(OnDelete);
        positionBtn.onClick.AddListener(OnPosition);
        directionBtn.onClick.AddListener(OnDir);
        for (int i = 0; i < positionTogg.Length; i++)
        {
            Toggle togg = positionTogg[i];
            // Copies made per iteration, so each closure keeps its own toggle and index.
            int index = i;
            positionTogg[i].onValueChanged.AddListener((a) => { SetHandlePosition(togg, index); });
        }
        for (int i = 0; i < po_Input.Length; i++)
        {
            po_Input[i].onEndEdit.AddListener(SetHandleHor);
        }
        for (int i = 0; i < angelTogg.Length; i++)
        {
            Toggle togg = angelTogg[i];
            int index = i;
            angelTogg[i].onValueChanged.AddListener((a) => { SetHandleAngel(togg, index); });
        }
    }

    void SetHandlePosition(Toggle toggle, int index)
    {

        // Only a toggle turning on acts, so a toggle turning off sends nothing.
        if (toggle.isOn)
        {
            // The toggle order must match the enum order, since the index is cast directly.
            arg_po = (YiGuiSystem.AnZhuangPosition)index;
            SetEditorHand(MessageDef.EditHandleType.editor);
        }

    }
    void SetHandleAngel(Toggle toggle, int index)
    {
        if (toggle.isOn)
        {
            arg_angle = (AngelType)index;
            SetEditorHand(MessageDef.EditHandleType.editor);
        }

    }
    void SetHandleHor(string arg0)
    {
        SetEditorHand(MessageDef.EditHandleType.editor);
    }
    /// <summary>
    /// 这个方法执行改变事件
    /// </summary>
    private void SetEditorHand(MessageDef.EditHandleType m_type)
    {
        MessageInterface<MessageDef.OnEditHandle>.Dispatch(new MessageDef.OnEditHandle
        {
            arg_position = arg_po,//设置方向
            arg_angle = ArgAngel(arg_angle),
            arg_dist = new Vector2(ParseDist(po_Input[0].text), ParseDist(po_Input[1].text)),//设置水平水直
            arg_obj = arg_obj,
            arg_type = m_type
        });
    }
    private float ParseDist(string text)
    {
        float value;
        // TryParse leaves 0 on failure, so empty or bad text sends a zero offset.
        float.TryParse(text, out value);
        return value;
    }
    /// <summary>
    /// 这个方法返回逆时针旋转
    /// </summary>
    private int ArgAngel(AngelType type)
    {
        int angelInt = 0;
        // Maps the enum to counter-clockwise degrees; any other value gives 0.
        if (type == AngelType.angel_none)
        {
            angelInt = 0;
        }
        else if (type == AngelType.angel_90)
        {

            angelInt = 90;
        }
        else if (type == AngelType.angel_180)
        {

            angelInt = 180;
        }
        else if (type == AngelType.angel_270)
        {

            angelInt = 270;
        }
        return angelInt;
    }
    /// <summary>
    /// 这个方法执行删除
    /// </summary>
    private void OnDelete()
    {
        // The delete message goes out before Destroy so receivers still get arg_obj and the
        // settings.
        SetEditorHand(MessageDef.EditHandleType.delete);
        Destroy(this.gameObject);
    }
    private void OnPosition()
    {
        // Position and direction keep separate flags but send the same message type, carrying only
        // the open state.
        mPoFlag = !mPoFlag;
        positionPanel.SetActive(mPoFlag);
        MessageInterface<MessageDef.OnIsHandPoDir>.Dispatch(new MessageDef.OnIsHandPoDir
        {
            arg_ison = mPoFlag

        });

    }
    private void OnDir()
    {
        mDirFlag = !mDirFlag;
        dirPanel.SetActive(mDirFlag);
        MessageInterface<MessageDef.OnIsHandPoDir>.Dispatch(new MessageDef.OnIsHandPoDir
        {
            arg_ison = mDirFlag

        });
    }

}
