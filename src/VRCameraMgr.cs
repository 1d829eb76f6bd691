/*
 * Switches between the normal view and a VR rig. OpenVrSet hides the camera named UI Camera and
 * starts a coroutine that spawns the VR prefab at the house centre. CloseVrSet reactivates that
 * camera, unloads the VRTK SDK setup and destroys the rig; both rely on the static uiCam and
 * CameraRig fields.
 */
using UnityEngine;
using System.Collections.Generic;
using VRTK;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using System;
using System.Collections;

public class VRCameraMgr : MonoBehaviour
{

    static Camera uiCam;
    static GameObject CameraRig;
    /// <summary>
    /// 关闭vr
    /// </summary>
    public static void CloseVrSet()
    {
        if (uiCam != null)
        {
            uiCam.gameObject.SetActive(true);
        }
        if (VRTK_SDKManager.instance != null)
        {
            VRTK_SDKManager.instance.UnloadSDKSetup(true);
        }
        if (CameraRig != null)
        {
            Destroy(CameraRig);
        }
    }


    #region vr模式
    /// <summary>
    /// 切换vr
    /// </summary>
    public static void OpenVrSet()
    {
        //摄像机
        var cams = Camera.allCameras;
        // Camera.allCameras lists only enabled cameras; if several are named UI Camera, each is
        // hidden and the last is kept for CloseVrSet.
        for (int i = 0; i < cams.Length; i++)
        {
            if (cams[i].name == "UI Camera")
            {
                uiCam = cams[i];
                uiCam.gameObject.SetActive(false);
            }
        }
        SystemEvt.StartCoroutineAction(OpenVR());
    }
    private static string deviceName = null;
    static IEnumerator OpenVR()
    {
        GameObject VR = Instantiate(Resources.Load<GameObject>("VR"));

        Resources.UnloadUnusedAssets();
        VR.name = "VR";

        CameraRig = VR;
        VR.transform.position = DrawHouseUnit.unique.Center(0f);
        VR.transform.localScale = Vector3.one;
        yield return null;
    }
    #endregion

}
