using UnityEngine;

/// <summary>
/// The Main scene's start: the window manager on this scene's canvases, the main window, its tool
/// overlay and title bar, the follow-camera window and the joystick (their camera shows or hides
/// them by view), the mode handlers, the managers, and the tile tables.
/// </summary>
public class MainInit : MonoBehaviour
{
    private void Awake()
    {
        Singleton<UIManager>.Instance.Init();
        CommInter.OnOpenWindow(PanelName.UIMain);
        CommInter.OnOpenWindow(PanelName.UIComm);
        CommInter.OnOpenWindow(PanelName.UITitle);
        CommInter.OnOpenWindow(PanelName.TouchWindow);
        CommInter.OnOpenWindow(PanelName.TouchUi);
        new Message_Deal();
        SystemEvt.InitManager();
        Singleton<LoadDataManager>.Instance.LoadAllData();
    }
}
