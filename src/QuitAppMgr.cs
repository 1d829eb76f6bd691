/*
 * Handles the escape key and the quit prompt. OnESC first tries to end an MVR render session,
 * which also resets payProject and queues the VR camera close on the update event. If no such
 * session is running, it closes an open big-texture view instead; at most one of these runs per
 * call. CreateHintRect opens a save-before-quit dialog whose first button quits at once and whose
 * second saves through Quit first.
 */
using UnityEngine;

//退出应用主入口
public class QuitAppMgr
{
    public QuitAppMgr()
    {

    }

    static System.Action quitAction;

    static UICommonTipData.OnFunc1Btn func1Btn;

    static UICommonTipData.OnFunc2Btn func2Btn;
    public static void OnESC() {
        if (RenderCtrl.rendCtrl != null && EnumList.payProject == EnumList.PayProjec.MVR) { 
            SystemEvt.StartCoroutineAction(GameObject.Find("rendCtrl").GetComponent<RenderCtrl>().EndRend());
            InputEvt.updateEvt += VRCameraMgr.CloseVrSet;
            EnumList.payProject = EnumList.PayProjec.NONE;
            return;
        }
        if (EnumList._viewTex == EnumList.ViewTex.YES) {
            RenderTexList.CloseBigTexture();
            return;
        }
    }

    static void CreateHintRect()
    {
        // The dialog asks whether to save changes to this scene before closing and warns that
        // unsaved changes will be lost.
        CommInter.OnOpenWindow(PanelName.UICommonTips, new UICommonTipData(
                "温馨提示",
                "是否在关闭前保存对此场景的修改？",
                "如果不保存你的修改将要丢失",
                TipsType.saveAndQuit,
                null,
                new UICommonTipData.OnFunc1Btn(() =>
                {
                Application.Quit();
                }),
                new UICommonTipData.OnFunc2Btn(() =>
                {
                Quit();
                }),
                null), true, null, UIManager.UITrasType.DefUI);
    }

    static void Quit()
    {
        // Calls OrderMgr.CreatTopCAD and then CommonUtils.UISave before exiting, so this path
        // saves the scene first.
        OrderMgr.CreatTopCAD();
        CommonUtils.UISave("78.5", "82.6", "2", "1", "1", "1");
        Application.Quit();
    }
}
