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
        // The closet and cabinet handlers: they listen from here on and act once the closet mode starts.
        new SelectionMgr();
        new ClosetDrag();
        new ClosetScale();
        new BoundsLine();
        new SpaceGuideLine();
        new PillarScale();
        new WaterTankCreator();
        new FrameDoorCreator();
        new UI_OpenDoor();
        ClosetDoorMgr.ListenOpen();
        SystemEvt.InitManager();
        Singleton<LoadDataManager>.Instance.LoadAllData();
    }
}
