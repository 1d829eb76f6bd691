/*
 * Drives one render session of the room scene. CreateRenderPlane marks the app as rendering,
 * subscribes to resolution messages, prepares camera and lights and opens the render window, and
 * CloseRenderPanel undoes each of these steps. Rendering allocates the output texture from the
 * last chosen size and, outside test mode, finishes through a timed coroutine that ends the
 * render, closes the panel and reopens the render list. State is held in static fields shared with
 * RenderCtrl, so PreRenderSet must run before Rendering to set renderCtrl.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.Rendering;
/// <summary>
/// 用来保存静态变量 和  每启动程序执行一次的方法
/// </summary>

public class RenderSet
{
    public static void CreateRenderPlane()
    {
        Message_Deal.IsTagType(true, MainState.Rending);
        MessageInterface<MessageDef.IsRenderPoto>.msgHandler += OnResolutionChange;
        PreRenderSet();
        CommInter.OnOpenWindow(PanelName.UIRender);
    }

    public static void CloseRenderPanel()
    {
        XuanRanPanel.isCreateRenderingPanel = false;
        MessageInterface<MessageDef.IsRenderPoto>.msgHandler -= OnResolutionChange;
        CommInter.OnCloseWindow(PanelName.UIRender);
        // The top camera is destroyed here, so the next PreRenderSet instantiates a new one from
        // the prefab.
        if (renderTopCam != null)
            GameObject.Destroy(renderTopCam.gameObject);

        // Camera restoration is skipped in test mode, where Rendering points the camera at a test
        // texture instead.
        if (!testModel)
        {
            RenderCtrl.RestoreCamera();
        }
        Message_Deal.IsTagType(false, MainState.Rending);
    }

    /// <summary>
    /// Output size for the next Rendering call; it stays 2048×1536 until a resolution message
    /// replaces it.
    /// </summary>
    private static Vector2 renderTexSize = new Vector2(2048, 1536);

    public static void OnResolutionChange(MessageDef.IsRenderPoto arg)
    {
        // Quick mode reads arg_jisuSize and every other state reads arg_potoSize; a value with no
        // matching case leaves the previous size in place.
        if (arg.arg_potoState == EnumList.IsPotoState.jisu)
        {
            Debug.Log(arg.arg_jisuSize);
            switch (arg.arg_jisuSize)
            {
                case EnumList.IsJiSuSize.M800_450:
                    renderTexSize = new Vector2(800, 450);
                    break;
                case EnumList.IsJiSuSize.M1920_1080:
                    renderTexSize = new Vector2(1920, 1080);
                    break;
                case EnumList.IsJiSuSize.M2560_1440:
                    renderTexSize = new Vector2(2560, 1440);
                    break;
                case EnumList.IsJiSuSize.M3840_2140:
                    renderTexSize = new Vector2(3840, 2140);
                    break;
            }
        }
        else
        {
            Debug.Log(arg.arg_potoSize);
            switch (arg.arg_potoSize)
            {
                case EnumList.IsPotoSize.M400_300:
                    renderTexSize = new Vector2(800, 600);
                    break;
                case EnumList.IsPotoSize.M800_600:
                    renderTexSize = new Vector2(800, 600);
                    break;
                case EnumList.IsPotoSize.M1600_1200:
                    renderTexSize = new Vector2(1600, 1200);
                    break;
                case EnumList.IsPotoSize.M2048_1536:
                    renderTexSize = new Vector2(2048, 1536);
                    break;
                case EnumList.IsPotoSize.M3200_2400:
                    renderTexSize = new Vector2(3200, 2400);
                    break;
            }
        }
    }

    /// <summary>
    /// 渲染中
    /// </summary>
    public static void Rendering()
    {
        // The texture is built from renderTexSize truncated to int, with a 16-bit depth buffer,
        // for example 1920×1080 after an M1920_1080 message.
        RenderCtrl.fainalImage = new RenderTexture((int)renderTexSize.x, (int)renderTexSize.y, 16, RenderTextureFormat.ARGB32);
        renderCtrl.StartRend();
        if (testModel)
        {
            CommonUtils.SetCanvas().Find("UIComm/ImagePanel").gameObject.SetActive(true);
            RenderCtrl.rendCamera.targetTexture = Resources.Load<RenderTexture>("Render/Fushi_Icon/test");
            RenderCtrl.rendCamera.targetTexture.width = 1920;
            RenderCtrl.rendCamera.targetTexture.height = 1080;
           
        }
        else
        {
            SystemEvt.StartCoroutineAction.Invoke(EndRender());
        }

    }

    private static System.Collections.IEnumerator EndRender()
    {
        // Gives the render one second before EndRend starts, then half a second more before the
        // panel closes and the render list reopens.
        yield return new WaitForSeconds(1.0f);
        SystemEvt.StartCoroutineAction.Invoke(renderCtrl.EndRend());
        yield return new WaitForSeconds(0.5f);
        CloseRenderPanel();
        XuanRanPanel.Enter(); //打开渲染列表


        Resources.UnloadUnusedAssets();
        yield return null;
    }

    #region -----渲染相关设置----

    public static float renderCamHeight = 1.6f;

    public static Quaternion renderCamRot = Quaternion.identity;

    public static Vector3 topCamPos;

    public static Quaternion topcamRot;

    public static Camera renderTopCam;

    public static int jpgQuality = 99;

    public static bool saveToLocal = false;

    static RenderCtrl renderCtrl;

    #region-----测试----

    public static bool testModel = false;
    #endregion
    /// <summary>
    /// 渲染前设置相机与灯光
    /// </summary>
    public static void PreRenderSet()
    {

        // Looks up the controller by the GameObject name "rendCtrl", which
        // XuanRanPanel.InitialRender creates; if that object does not exist, GetComponent is
        // called on null and throws.
        renderCtrl = GameObject.Find("rendCtrl").GetComponent<RenderCtrl>();
        // Camera setup is skipped for the MVR project, while the lighting below is set for every
        // project.
        if (EnumList.payProject != EnumList.PayProjec.MVR)
        {
            renderCtrl.InitialCamera();
            RenderCtrl.rendCamera.targetTexture = Resources.Load<RenderTexture>("Render/Fushi_Icon/RenderViewTexture");
            // Places the top camera 10 units above the room center, pointing straight down.
            topCamPos = new Vector3(RenderCtrl.XCenter, 10, RenderCtrl.YCenter);
            topcamRot = Quaternion.Euler(90, 0, 0);
            if (renderTopCam == null)
                renderTopCam = GameObject.Instantiate(Resources.Load<Camera>("Render/Camera_Prefab/RenderTopViewCamera"), topCamPos, topcamRot);
            else
            {
                renderTopCam.gameObject.SetActive(true);
                renderTopCam.enabled = true;
            }

            // Orthographic size is half the visible height, so the view spans the full width plus
            // 0.15 on each side; for XyMaxWidth 8 it is 4.15.
            renderTopCam.orthographicSize = (RenderCtrl.XyMaxWidth / 2) + 0.15f;

        }


        //----------渲染效果----------

        renderCtrl.ambientLight = new Color(0.86f, 0.87f, 0.88f);
        // Lights sit 0.05 above the wall height, for example 2.85 for a 2.8 wall.
        renderCtrl.lightHeight = DHConfig.WallHeight + 0.05f; ;
        renderCtrl.spotLightFactor = 3;
        renderCtrl.spotLightOffsetFactor = 0.3f;
        EnumList._renderLightMode = EnumList.RenderLightMode.Day_6500K;
        renderCtrl.drlight = GameObject.FindWithTag("LightDirectional").gameObject.GetComponent<Light>();
       

        renderCtrl.fainalRenderImage = CommonUtils.SetCanvas().Find("UIComm/ImagePanel").gameObject;

        // The Lights container is created once and kept across sessions.
        if (!renderCtrl.trans_lights)
        {
            renderCtrl.trans_lights = new GameObject("Lights");
        }
    }
    #endregion

}
