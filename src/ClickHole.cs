/*
 * Opens the hole attribute window when this object is clicked, and applies the arc height that
 * comes back through the static action; OnDestroy clears that action.
 */
using MessageDef;
using System;
using UnityEngine;

public class ClickHole : MonoBehaviour
{

    public float width;
    public float hight;
    public float arcHight;
    public DWinfo dWinfo;
    public static Action<OnHoleAttr> action;

    void Start()
    {

    }
    private void OnDestroy()
    {
        action = null;
    }
    private void OnMouseDown()
    {

        // The action is static, so only the hole clicked last receives replies.
        action = On_Mess;
        // Sizes are passed multiplied by 1000, so a width of 0.9 becomes 900.
        CommInter.OnOpenWindow(PanelName.UIHoleAtt, new UIHoleData(width * 1000,
            hight * 1000, arcHight * 1000, dWinfo),
            true, null, UIManager.UITrasType.DefUI);
    }

    void On_Mess(OnHoleAttr onHoleAttr)
    {
        
        dWinfo.arcHigh = onHoleAttr.arg_arc;
        dWinfo.CalcHole(dWinfo.curAttach, dWinfo.curAttach);
        dWinfo.InitialHole(null,
            12, dWinfo.arcHigh);
        arcHight = onHoleAttr.arg_arc;
    }
}
