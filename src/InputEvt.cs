/*
 * Reads Unity's legacy Input state each frame and passes it on through static Action delegates
 * that any code can subscribe to or replace. Update runs in a fixed order: the general per-frame
 * hook first, then the mouse buttons and pointer movement, then the key presses. MouseEvt keeps
 * its drag and movement state in static fields that stay in place from one frame to the next. Keys
 * picks a model-tool choice from the current key combination, but only while
 * OverrideModelToolPlaneController.SelectType is not null.
 */
using System;
using AnalyticGeometry2D;
using script.common;
using UnityEngine;

public class InputEvt
{
    /// <summary>
    /// 记录操作栈，到时候要用到
    /// </summary>
    public static Action lastAction;
    /// <summary>
    /// Runs at the start of every Update, before MouseEvt refreshes curentPos, so subscribers still
    /// see the pointer position recorded in the previous frame.
    /// </summary>
    public static Action updateEvt;
    public static Action lateUpdataEve;
    /// <summary>
    /// 鼠标移动
    /// </summary>
    public static Action OnMouseMove;
    /// <summary>
    /// 鼠标拖拽时刻
    /// </summary>
    public static Action OnMouseDrag;
    /// <summary>
    /// Each button delegate fires once, on the frame of the press or release. The left button also
    /// sets and clears Draging.
    /// </summary>
    public static Action LeftMouseBtnDown;
    public static Action RightMouseBtnDown;
    public static Action LeftMouseBtnUp;
    public static Action RightMouseBtnUp;
    /// <summary>
    /// 键盘按下回车键
    /// </summary>
    public static Action ReturnDown;
    public static Action KeypadEnterDown;
    public static Action SpaceDown;

    /// <summary>
    /// Each letter delegate fires only on the frame the key goes down, so holding a key does not
    /// repeat it. Several letters pressed in the same frame all fire, in alphabetical order.
    /// </summary>
    public static Action Key_A_Down;
    public static Action Key_B_Down;
    public static Action Key_C_Down;
    public static Action Key_D_Down;
    public static Action Key_E_Down;
    public static Action Key_F_Down;
    public static Action Key_G_Down;
    public static Action Key_H_Down;
    public static Action Key_I_Down;
    public static Action Key_J_Down;
    public static Action Key_K_Down;
    public static Action Key_L_Down;
    public static Action Key_M_Down;
    public static Action Key_N_Down;
    public static Action Key_O_Down;
    public static Action Key_P_Down;
    public static Action Key_Q_Down;
    public static Action Key_R_Down;
    public static Action Key_S_Down;
    public static Action Key_T_Down;
    public static Action Key_U_Down;
    public static Action Key_V_Down;
    public static Action Key_W_Down;
    public static Action Key_X_Down;
    public static Action Key_Y_Down;
    public static Action Key_Z_Down;
    public static Action Key_ESC_Down;

    public static Action Key_Delete_Down;

    public static Action Key_Tab_Down;

    public static Action anyKeyDown;

    /// <summary>
    /// True only in frames where the pointer position differed from the last recorded one. Draging
    /// is true from a left press until the matching left release.
    /// </summary>
    public static bool MouseMoveing { get; private set; }
    public static bool Draging { get; private set; }

    /// <summary>
    /// Holds the position from the last frame in which movement was reported. curentPos is
    /// overwritten every frame.
    /// </summary>
    private static AnalyticGeometry2D.Point lastPos;
    public static AnalyticGeometry2D.Point curentPos;
    public static Action mNull = null;

    public InputEvt()
    {

    }

    public static void Update()
    {
        // Each delegate is null-checked before it is called, so an event with no subscribers is
        // simply skipped.
        if (updateEvt != null) updateEvt();

        MouseEvt();

        // Unity's anyKeyDown is also true on the frame a mouse button is pressed, so anyKeyDown
        // subscribers run on clicks as well as key presses.
        if (Input.anyKeyDown)
        {
            if (anyKeyDown != null) anyKeyDown();
            // Keypad Enter and Return are reported as separate events. A handler that should react
            // to both must subscribe to both.
            if (Input.GetKeyDown(KeyCode.KeypadEnter)) { if (KeypadEnterDown != null) KeypadEnterDown(); }   
            if (Input.GetKeyDown(KeyCode.Return)) { if (ReturnDown != null) ReturnDown(); }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (SpaceDown != null) SpaceDown();
                // Runs after SpaceDown on every Space press, so Space also repeats whatever action
                // is stored in lastAction at that moment.
                if (lastAction != null) lastAction();
            }

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (Key_Tab_Down != null) Key_Tab_Down();
            }

            if (Input.GetKeyDown(KeyCode.A)) { if (Key_A_Down != null) Key_A_Down(); }
            if (Input.GetKeyDown(KeyCode.B)) { if (Key_B_Down != null) Key_B_Down(); }
            if (Input.GetKeyDown(KeyCode.C)) { if (Key_C_Down != null) Key_C_Down(); }
            if (Input.GetKeyDown(KeyCode.D)) { if (Key_D_Down != null) Key_D_Down(); }
            if (Input.GetKeyDown(KeyCode.E)) { if (Key_E_Down != null) Key_E_Down(); }
            if (Input.GetKeyDown(KeyCode.F)) { if (Key_F_Down != null) Key_F_Down(); }
            if (Input.GetKeyDown(KeyCode.G)) { if (Key_G_Down != null) Key_G_Down(); }
            if (Input.GetKeyDown(KeyCode.H)) { if (Key_H_Down != null) Key_H_Down(); }
            if (Input.GetKeyDown(KeyCode.I)) { if (Key_I_Down != null) Key_I_Down(); }
            if (Input.GetKeyDown(KeyCode.J)) { if (Key_J_Down != null) Key_J_Down(); }
            if (Input.GetKeyDown(KeyCode.K)) { if (Key_K_Down != null) Key_K_Down(); }
            if (Input.GetKeyDown(KeyCode.L)) { if (Key_L_Down != null) Key_L_Down(); }
            if (Input.GetKeyDown(KeyCode.M)) { if (Key_M_Down != null) Key_M_Down(); }
            if (Input.GetKeyDown(KeyCode.N)) { if (Key_N_Down != null) Key_N_Down(); }
            if (Input.GetKeyDown(KeyCode.O)) { if (Key_O_Down != null) Key_O_Down(); }
            if (Input.GetKeyDown(KeyCode.P)) { if (Key_P_Down != null) Key_P_Down(); }
            if (Input.GetKeyDown(KeyCode.Q)) { if (Key_Q_Down != null) Key_Q_Down(); }
            if (Input.GetKeyDown(KeyCode.R)) { if (Key_R_Down != null) Key_R_Down(); }
            if (Input.GetKeyDown(KeyCode.S)) { if (Key_S_Down != null) Key_S_Down(); }
            if (Input.GetKeyDown(KeyCode.T)) { if (Key_T_Down != null) Key_T_Down(); }
            if (Input.GetKeyDown(KeyCode.U)) { if (Key_U_Down != null) Key_U_Down(); }
            if (Input.GetKeyDown(KeyCode.V)) { if (Key_V_Down != null) Key_V_Down(); }
            if (Input.GetKeyDown(KeyCode.W)) { if (Key_W_Down != null) Key_W_Down(); }
            if (Input.GetKeyDown(KeyCode.X)) { if (Key_X_Down != null) Key_X_Down(); }
            if (Input.GetKeyDown(KeyCode.Y)) { if (Key_Y_Down != null) Key_Y_Down(); }
            if (Input.GetKeyDown(KeyCode.Z)) { if (Key_Z_Down != null) Key_Z_Down(); }
            if (Input.GetKeyDown(KeyCode.Escape)) { if (Key_ESC_Down != null) Key_ESC_Down(); }
            if (Input.GetKeyDown(KeyCode.Delete)) { if (Key_Delete_Down != null) Key_Delete_Down(); }

        }
    }


    private static void MouseEvt()
    {
        // Button handlers and the Draging flag are updated before the movement check below. A
        // press in a frame where the pointer also moves therefore fires OnMouseDrag in that same
        // frame. A release clears Draging first, so moving while releasing fires only OnMouseMove.
        if (Input.GetMouseButtonDown(0))
        {
            if (LeftMouseBtnDown != null) LeftMouseBtnDown();
            Draging = true;
        }
        if (Input.GetMouseButtonDown(1)) { if (RightMouseBtnDown != null) RightMouseBtnDown(); }

        if (Input.GetMouseButtonUp(0))
        {
            if (LeftMouseBtnUp != null) LeftMouseBtnUp();
            Draging = false;
        }
        if (Input.GetMouseButtonUp(1)) { if (RightMouseBtnUp != null) RightMouseBtnUp(); }


        // The pointer's screen position in pixels. The z component is dropped.
        curentPos = new AnalyticGeometry2D.Point(Input.mousePosition.x, Input.mousePosition.y);
        // When the position equals the one last recorded, no move or drag event fires and lastPos
        // is left unchanged.
        if (lastPos == curentPos)
            MouseMoveing = false;
        else
        {
            if (OnMouseMove != null) OnMouseMove();
            if (Draging)
            {
                if (OnMouseDrag != null) OnMouseDrag();
            }
            lastPos = curentPos;
            MouseMoveing = true;
        }

    }

    /// <summary>
    /// Checks are made in a fixed order: C held without Ctrl, then a G press, then an R press, then
    /// Ctrl held together with a C release. Because the first branch requires both Ctrl keys to be
    /// up, Ctrl+C can only reach the last branch.
    /// </summary>
    public static void Keys()
    {
        if (script.OverrideModelToolPlaneController.SelectType != null)
        {
            script.OverrideModelToolPlaneController.ToolSelect toolSelect = script.OverrideModelToolPlaneController.ToolSelect.None;
            // C uses GetKey, so this branch matches on every frame C is held. G and R use
            // GetKeyDown and match only on their press frame.
            if (Input.GetKey(KeyCode.C) && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
            {
                toolSelect = script.OverrideModelToolPlaneController.ToolSelect.TiHuanModel;
            }
            else if (Input.GetKeyDown(KeyCode.G))
            {

                toolSelect = script.OverrideModelToolPlaneController.ToolSelect.FanZhuan;
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                toolSelect = script.OverrideModelToolPlaneController.ToolSelect.XuanZhuan;
            }

            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                // Copy is chosen on the frame C is released while either Ctrl key is still held.
                if (Input.GetKeyUp(KeyCode.C))
                {
                    toolSelect = script.OverrideModelToolPlaneController.ToolSelect.Copy;
                }
            }
        }



    }
}
