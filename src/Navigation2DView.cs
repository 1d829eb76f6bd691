/*
 * Shows a small top-down orthographic camera as a minimap over a UI image and keeps an open or
 * closed flag for it. mGetTex starts CreatTopCAD, which waits half a second, creates the camera
 * the first time and then sets its viewport around the image's screen position. SetTop later
 * stretches the camera over the full screen, behind higher-depth cameras, and marks it closed.
 * InView lets Navigation2Dctr ask whether the mouse is inside the camera's viewport.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using script.common;

public class Navigation2DView
{
    public enum NavigationType
    {
        OPEN,
        CLOSE
    }

    public static Camera topCamera;
    /// <summary>
    /// OPEN while the minimap is shown; Navigation2Dctr ignores hovering once this is CLOSE.
    /// </summary>
    private static NavigationType navigation;//是否显示2d相机
    public static NavigationType GetNav()
    {
        return navigation;
    }

    public static void SetNav(NavigationType value)
    {
        navigation = value;
    }

    public static bool InView()
    {
        return InTopCameraView();
    }

    public static void mGetTex(RawImage m_Raw)
    {
        SystemEvt.StartCoroutineAction(CreatTopCAD(m_Raw));
    }
    /// <summary>
    /// 生成2Dnav相机
    /// </summary>
    /// <returns></returns>
    public static IEnumerator CreatTopCAD(RawImage img)
    {
        yield return new WaitForSeconds(0.5f);

        navigation = NavigationType.OPEN;
        // The camera is built only once; later calls just place it again.
        if (!topCamera)
        {
            topCamera = new GameObject("TopCamera").AddComponent<Camera>();
            topCamera.transform.eulerAngles = new Vector3(90, 0, 0);
            // A depth-only clear draws the minimap over whatever earlier cameras rendered.
            topCamera.clearFlags = CameraClearFlags.Depth;

            topCamera.cullingMask = LyMgr.Mask_Guid;
            topCamera.orthographic = true;
            topCamera.gameObject.AddComponent<Navigation2Dctr>();
        }
        topCamera.enabled = true;
        topCamera.transform.position = DrawHouseUnit.unique.Center(10);
        topCamera.orthographicSize = DrawHouseUnit.unique.OrthographicSize() + 0.2f;
        topCamera.depth = 0;
        Camera UiCamera = CommonUtils.GetUICamera();
        Vector3 screen = RectTransformUtility.WorldToScreenPoint(UiCamera, img.transform.position);
        Vector2 view = UiCamera.ScreenToViewportPoint(screen);
        // Example: with the image at viewport (0.5, 0.5) the rect spans x 0.45–0.56 and y
        // 0.42–0.58.
        topCamera.rect = new Rect(view.x - 0.05f, view.y - 0.08f, 0.11f, 0.16f);

        yield return true;

    }
    /// <summary>
    /// 判断如果是topcamera是否在其视口内,如果在一定要射线检测射中
    /// </summary>
    /// <returns></returns>
    static bool InTopCameraView()
    {
        // With no camera yet the answer is false.
        bool inview = false;
        if(topCamera)
        {
            Vector3 t = Input.mousePosition;
            // Viewport coordinates are taken relative to the camera's rect, so values from 0 to 1
            // on both axes mean the mouse is over the minimap.
            Vector2 v2 = topCamera.ScreenToViewportPoint(t);
            if (v2.x < 0 || v2.x > 1 || v2.y < 0 || v2.y > 1)
            {
                inview = false;
            }
            else if (v2.x >= 0 && v2.x <= 1 && (v2.y >= 0 && v2.y <= 1))
            {
                inview = true;
            }
        }
        return inview;
    }

    public static void SetTop()
    {
        if (topCamera)
        {
            navigation = NavigationType.CLOSE;
            topCamera.rect = new Rect(0, 0, 1, 1);
            // A lower depth makes this camera render before cameras with a higher depth.
            topCamera.depth = -2;
        }
    }
    /// <summary>
    /// Returns the largest x and z as (x, z). The list must not be empty, because its first entry
    /// starts the search.
    /// </summary>
    static Vector2 Max(List<Vector3> pAll)
    {
        float x = pAll[0].x;
        float z = pAll[0].z;
        for (int i = 0; i < pAll.Count; i++)
        {
            if (x < pAll[i].x)
                x = pAll[i].x;
            if (z < pAll[i].z)
                z = pAll[i].z;
        }
        return new Vector2(x, z);

    }
    /// <summary>
    /// The same as Max but for the smallest x and z.
    /// </summary>
    static Vector2 Min(List<Vector3> pAll)
    {
        float x = pAll[0].x;
        float z = pAll[0].z;
        for (int i = 0; i < pAll.Count; i++)
        {
            if (x > pAll[i].x)
                x = pAll[i].x;
            if (z > pAll[i].z)
                z = pAll[i].z;
        }
        return new Vector2(x, z);

    }
}
