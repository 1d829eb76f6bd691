/*
 * Shows a loaded picture as a tracing sheet on a flat cube under the main camera, with a draggable
 * ruler prefab above it, and resizes the sheet from a length the user enters. Init creates the
 * sheet and ruler once and reuses them, so SetScale, ScaleSetActive and SetHideCopyCAD all work on
 * this shared static state. Init also hooks SetHideCopyCAD to the per-frame update event, and
 * DelCopyCAD unhooks it. SetScale reads both objects, so Init must run before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LinMoTuMgr
{
    public static GameObject copyCAD;
    public static GameObject scale;
    public static bool AutoOrManual;

    private static Action rd;
    private static Action re;
    //设置一个全局变量来控制开关引入CAD图
    public static bool isCadVisoal = true;

    /// <summary>
    /// 创建一个图片平面
    /// </summary>
    /// <param name="tex">图片来源</param>
    public static void CreatePlane(Texture2D tex)
    {
        //打开编辑器
        CommInter.OnOpenWindow(PanelName.UILMTBtnPanel,new UILMTBtnPanelData(tex));
        
    }
    /// <summary>
    /// Shows the panel, dispatches OnRulerScale with m_ison set, builds any missing sheet or ruler,
    /// then puts the texture on the sheet and sizes the sheet to it.
    /// </summary>
    public static void Init(Texture2D tex, bool method)
    {
        //整体显示, 测量整体显示
        CommonUtils.SmallPanelState("UIComm/linmotu",true);
        
        MessageInterface<MessageDef.OnRulerScale>
            .Dispatch(new MessageDef.OnRulerScale() { m_ison =true});

        // Both objects are centred under the camera's current XZ position.
        Vector3 pos = Camera.main.transform.position;
        if (!copyCAD)
        {
            copyCAD = GameObject.CreatePrimitive(PrimitiveType.Cube);
            copyCAD.transform.position = new Vector3(pos.x, -0.1f, pos.z);
            copyCAD.transform.localScale = Vector3.one;
            copyCAD.transform.eulerAngles = new Vector3(0, 180, 0);
            copyCAD.name = "copyCAD";
            copyCAD.layer = LyMgr.L_Auxiliary;
            mCopy = mCopyType.COPY;
            // The handler is added only when the cube is created, so later Init calls do not add
            // it again.
            InputEvt.updateEvt += SetHideCopyCAD;
        }
        if (!scale)
        {
            scale = GameObject.Instantiate(Resources.Load<GameObject>("CopyCAD/Scale"));
            Resources.UnloadUnusedAssets();
            scale.transform.position = new Vector3(pos.x, 4, pos.z);
        }

        // The sheet is resized on every call, even when the objects already exist.
        AutoOrManual = method;
        copyCAD.GetComponent<Renderer>().material.mainTexture = tex;
        Vector2 move = new Vector2(tex.width, tex.height);
        // One unit per 1000 pixels: a 2000x1500 texture gives a local scale of (2, 1, 1.5).
        copyCAD.transform.localScale = new Vector3(move.x / 1000, 1, move.y / 1000);
    }
    public static void DelCopyCAD()
    {
        if (copyCAD)
        {
            GameObject.Destroy(copyCAD);
        }
        copyCAD = null;
        if (scale)
        {
            GameObject.DestroyImmediate(scale);
        }
        InputEvt.updateEvt -= SetHideCopyCAD;
    }
    public static void ScaleSetActive(bool b)
    {
        if (scale)
        {
            scale.gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// 设置图片大小
    /// </summary>
    /// <param name="lentgh">图纸标尺的大小</param>
    public static void SetScale(int lentgh)
    {
        // The ruler bar's local x scale holds the measured distance between its ends, set by
        // ScaleDrag. Entering 3000 with a bar 1.5 long gives ss = 3 and a factor of 2, so the
        // marked span then measures 3 units.
        float ss = lentgh / 1000f;
        copyCAD.transform.localScale = copyCAD.transform.localScale * ss / scale.transform.Find("scale").localScale.x;
        // Half the larger side times 10, plus a margin of 3. A sheet scale of (4, 1, 3) gives 4 *
        // 10 / 2 + 3 = 23.
        float orthographicSize = Mathf.Max(copyCAD.transform.localScale.z, copyCAD.transform.localScale.x) * 10 / 2 + 3;
        Vector3 po = copyCAD.transform.position;
        SystemEvt.StartCoroutineAction(SmoothMoveMainCamera(po, orthographicSize, 0.4f));
    }


    /// <summary>
    /// Sets the orthographic size at once, then slides the camera in XZ at a constant speed of
    /// distance / deltaTime. The height stays the same. The loop stops once deltaTime has passed or
    /// the x gap drops to 0.04 or less.
    /// </summary>
    public static IEnumerator SmoothMoveMainCamera(Vector3 pos, float orthographicSize, float deltaTime)
    {
        Vector2 distance = new Vector2(pos.x - Camera.main.transform.position.x, pos.z - Camera.main.transform.position.z);
        Cam.SetOrthoSize(orthographicSize);
        Vector2 movePerTime = distance / deltaTime;
        float elapsed = 0f;
        while (elapsed < deltaTime && Mathf.Abs(Camera.main.transform.position.x - pos.x) > 0.04f)
        {
            elapsed += Time.deltaTime;
            Vector3 move = new Vector3(movePerTime.x * Time.deltaTime, 0, movePerTime.y * Time.deltaTime);
            Camera.main.transform.position = Camera.main.transform.position + move;
            yield return null;
        }
    }
    /// <summary>
    /// 设置墙体的透明度
    /// </summary>
    /// <param name="color"></param>
    public static void SetFloorTransparent(Color color)
    {
        // Any alpha below 1 swaps every floor to the transparent material. The floor keeps its
        // texture and its material's RGB, and only the alpha comes from the color argument.
        if (color.a != 1)
        {
            foreach (GameObject go in HouseMng.floorObjs.Values)
            {
                MeshRenderer fl = go.GetComponent<MeshRenderer>();
                Texture tex = fl.material.mainTexture;
                fl.material = MatsUtil.StdMatTrans;
                fl.material.mainTexture = tex;
                color.r = fl.material.color.r;
                color.g = fl.material.color.g;
                color.b = fl.material.color.b;
                fl.material.color = color;
            }
        }
        else
        {
            // At full alpha every floor goes back to the standard material, and its texture is
            // carried over.
            foreach (GameObject go in HouseMng.floorObjs.Values)
            {
                MeshRenderer fl = go.GetComponent<MeshRenderer>();
                Texture tex = fl.material.mainTexture;
                fl.material = MatsUtil.StdMat;
                fl.material.mainTexture = tex;
            }
        }
        // Asks Unity to unload assets that nothing references after the material swaps.
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 设置临摹图显示与否
    /// </summary>
    public static void SetHideCopyCAD()
    {
        // Runs every frame through InputEvt.updateEvt, so it must handle the time before Init and
        // after DelCopyCAD.
        if (copyCAD == null)
        {
            return;
        }
        // The sheet shows only in the top-down views (floor plan and ceiling plan) and only while
        // isCadVisoal is set.
        if (EnumList.viewMode != Enums.ViewType.TwoD && EnumList.viewMode != Enums.ViewType.Top || !isCadVisoal)
        {
            copyCAD.SetActive(false);
        }
        else
        {
            copyCAD.SetActive(true);
        }
    }


    /// <summary>
    /// Init sets COPY when it creates the sheet. The field starts as CLOSE.
    /// </summary>
    public enum mCopyType
    {
        COPY,
        CLOSE
    }

    public static mCopyType mCopy = mCopyType.CLOSE;
}
