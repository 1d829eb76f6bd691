using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

#if UNITY_STANDALONE_WIN
using System.Windows.Forms;
#endif

public class ShareFunction
{

    /// <summary>
    /// 设置模型及其子节点的图层
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layer"></param>
    public static void SetLayer(GameObject obj, int layer)
    {
        obj.layer = layer;

        if (obj.transform.childCount == 0) return;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            GameObject tempObj = obj.transform.GetChild(i).gameObject;
            tempObj.layer = layer;
            SetLayer(tempObj, layer);
        }
    }

    public static Transform CreateModelParent()
    {
        if (!DownAssetController.Model)
            DownAssetController.Model = new GameObject("Model");

        return DownAssetController.Model.transform;
    }

    public static bool CursorOnGUI
    {
        get
        {
            return EventSystem.current.IsPointerOverGameObject();
        }
    }

    /// <summary>
    /// 生成不带分隔符的GUID字符串
    /// </summary>
    /// <returns></returns>
    public static string GetGUID()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Cross用于求两向量的叉积：C = A x B
    /// C仍为一向量，大小为：|C| = |A|*|B|*sin(A,B)
    /// 方向垂直而A，B所在平面，方向由右手螺旋定则确定。
    /// </summary>
    /// <param name="fwd"></param>
    /// <param name="targetDir"></param>
    /// <param name="up"></param>
    /// <returns></returns>
    public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 cross = Vector3.Cross(targetDir, fwd);
        float dot = cross.y;
        if (dot > 0.0f) //当前顺时针
        {
            return 1.0f; //顺时针
        }
        else if (dot < 0.0f)
        {
            return -1.0f; //逆时针
        }
        return 1.0f;
    }

    /// <summary>
    /// 设置GridLayout排序组件grid长宽比例  并刷新组件
    /// </summary>
    public static void SetGridContentLayoutValue(GameObject gridContentLayout, int i, int id)
    {
        //物体上的排序组件
        GridLayoutGroup grid = gridContentLayout.GetComponent<GridLayoutGroup>();

        RectTransform tf = gridContentLayout.GetComponent<RectTransform>();

        if (id == 0) //这样是为了把初始值设成0，然后通过实例构造


            tf.sizeDelta = new Vector2(0, 0);



        int padLeft = grid.padding.left;
        int padRight = grid.padding.right;
        int padTop = grid.padding.top;
        int padBottom = grid.padding.bottom;


        int x = grid.constraintCount;   //网格最大行列数  
        Vector2 z = grid.cellSize;      //单元格尺寸
        Vector2 xy = grid.spacing;      //列间距   
        GridLayoutGroup.Axis zj = grid.startAxis;   //设置排布轴    


        switch (grid.constraint)
        {

            case GridLayoutGroup.Constraint.FixedColumnCount:
                if (i % x == 0)
                {
                    float temp = padTop + (i / x) * z.y + (i / x) * xy.y;
                    tf.sizeDelta = new Vector2(z.x * x + xy.x + padLeft, temp);
                    CommonUtils.SetLog("这里执行了两次????" + (z.x * x) + "==" + temp);
                }
                else
                {
                    float temp = (padTop + (i / x) * z.y) + (i / x) * xy.x + z.y;
                    tf.sizeDelta = new Vector2(z.x * x + xy.x + padLeft, temp);
                    CommonUtils.SetLog("这里执行了san次????" + (z.x * x) + "==" + temp);
                }
                break;
            case GridLayoutGroup.Constraint.FixedRowCount:

                if (i % x == 0)
                {
                    float temp = padLeft + (i / x) * z.x + (i / x) * xy.x;
                    tf.sizeDelta = new Vector2(temp, z.y * x + xy.y + padTop);
                }
                else
                {
                    float temp = (padLeft + (i / x) * z.x) + (i / x) * xy.y + z.x;
                    tf.sizeDelta = new Vector2(temp, z.y * x + xy.y + padTop);
                }
                break;
        }
        CommonUtils.SetLog("最终高度======" + tf.rect.size);
    }

    /// <summary>
    /// 主相机对应图层的截图
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    public static Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        if (camera == null)
        { Debug.Log("camera is null"); }
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        RenderTexture prt = RenderTexture.active;

        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;

        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);

        screenShot.filterMode = FilterMode.Bilinear;
        screenShot.wrapMode = TextureWrapMode.Repeat;
        screenShot.anisoLevel = 1;

        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        camera.targetTexture = null;
        RenderTexture.active = prt;
        UnityEngine.Object.Destroy(rt);
        return screenShot;
    }

    /// <summary>
    /// 辅助相机对应图层的截图
    /// </summary>
    public static Texture2D CaptureTwoCamera(Camera camera, Camera camera1, Rect rect)
    {
        if (camera == null)
        { Debug.Log("camera is null"); }
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        RenderTexture prt = RenderTexture.active;

        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;

        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);

        screenShot.filterMode = FilterMode.Bilinear;
        screenShot.wrapMode = TextureWrapMode.Repeat;
        screenShot.anisoLevel = 1;

        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        camera.targetTexture = null;
        camera1 = null;
        RenderTexture.active = prt;
        UnityEngine.Object.Destroy(rt);
        return screenShot;
    }

    public static Texture2D CaptureUICamera(Camera camera, Rect rect)
    {
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        RenderTexture prt = RenderTexture.active;

        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;

        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);

        screenShot.filterMode = FilterMode.Bilinear;
        screenShot.wrapMode = TextureWrapMode.Repeat;
        screenShot.anisoLevel = 1;

        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();

        camera.targetTexture = null;
        RenderTexture.active = prt;
        UnityEngine.Object.Destroy(rt);
        return screenShot;
    }


    /// <summary>
    /// 工具UI动态添加按钮事件
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="type"></param>
    /// <param name="_action"></param>
    public static void EventSelf(GameObject obj, EventTriggerType type, Action<BaseEventData> _action)
    {
        UnityAction<BaseEventData> _call = _action.Invoke;


        EventTrigger.Entry tmp = new EventTrigger.Entry();

        tmp.eventID = type;

        tmp.callback.AddListener(_call);

        EventTrigger et = obj.AddComponent<EventTrigger>();

        et.triggers.Add(tmp);
    }

    /// <summary>
    /// Vector3向35状态下的UGUI转变函数
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static Vector3 TurnToUGUI(Vector3 p)
    {
        return new Vector3(ReceiveMessage.m_CanvasSizeDelta.x * (p.x / Screen.width - 0.5f), ReceiveMessage.m_CanvasSizeDelta.y * (p.y / Screen.height - 0.5f), 0f);
    }

    /// <summary>
    /// 查找物体赋值物体
    /// </summary>
    /// <param name="id"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static GameObject SetTarget(int id, GameObject obj = null)
    {
        //设置物体
        switch (id)
        {
            case 0:
                CommObj = obj;
                return null;
            //获取物体
            case 1:
                return CommObj;

            //清空物体
            case 2:
                CommObj = null;
                return null;
            default:
                return null;
        }
    }

    static GameObject CommObj { get; set; }


    /// <summary>
    /// 寻找子对象
    /// </summary>
    /// <param name="p"></param>
    /// <param name="name"></param>
    public static void FindChild(Transform parent, HashSet<string> names, ref List<Transform> trans)
    {
        if (names.Contains(parent.name))
            trans.Add(parent);

        if (trans.Count == names.Count)
            return;
        if (parent.childCount == 0)
            return;
        for (int i = 0; i < parent.childCount; i++)
        {
            FindChild(parent.GetChild(i), names, ref trans);
        }

    }

    //判断是否提示连通性问题
    public static bool AliveHouse()
    {
        return DrawHouseUnit.unique.allPoints.Count == 0;
    }

    public static void SaveLog(string path, string name, string info)
    {
    }

    /// <summary>
    /// 根据函数得到字符串
    /// </summary>
    /// <param name="p_str"></param>
    // <returns></returns>
    public static string GetNumbers(string p_str)
    {

        string _str = string.Empty;
        if (p_str == null || p_str.Trim() == string.Empty)
        {

            return string.Empty;

        }
        foreach (char chr in p_str)
        {
            if (char.IsNumber(chr))
            {
                _str += chr.ToString();
            }
        }
        return _str;
    }

    /// <summary>
    /// 剔除数字
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string RegexGetMumbers(string str)
    {
        return Regex.Replace(str, "[0-9]", "", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// 剔除字母
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string RegexGetAlphabet(string str)
    {
        return Regex.Replace(str, "[a-z]", "", RegexOptions.IgnoreCase);
    }

    //剔除数字
    public static string RemoveNumber(string key)
    {
        return Regex.Replace(key, @"\d", ""); // (\\d为\d)
    }

    //剔除字母
    public static string RemoveNotNumber(string key)
    {
        return Regex.Replace(key, @"[^\d]*", ""); // (\\d为\d)
    }

    //判断字符串是否包含字母
    public static bool HasAlphabet(string str)
    {
        string pattern = @"[^\d]+";
        Match match = Regex.Match(str, pattern);
        return match.Success;
    }

    /// <summary>
    /// 图片合成
    /// </summary>
    /// <param name="aBottom"></param>
    /// <param name="aTop"></param>
    /// <returns></returns>
    public static Texture2D AlphaBlend(Texture2D aBottom, Texture2D aTop)
    {
        if (aTop == null)
            return aBottom;
        if (aBottom.width != aTop.width || aBottom.height != aTop.height)
            throw new System.InvalidOperationException("AlphaBlend only works with two equal sized images");

        var bottomPixels = aBottom.GetPixels();
        var topPixels = aTop.GetPixels();
        var len = bottomPixels.Length;
        var resultPixels = new Color[len];
        for (var i = 0; i < len; i++)
        {
            var bP = bottomPixels[i];
            var tP = topPixels[i];

            //取得白色底通过透明度计算图片颜色，这样才能合成
            if (tP == Color.white) tP.a = 0;

            var topAlpha = tP.a;

            var invertedAlpha = 1f - tP.a;
            var totalAlpha = topAlpha + invertedAlpha * bP.a;

            var col = (tP * topAlpha + bP * bP.a * invertedAlpha) / totalAlpha;
            col.a = totalAlpha;
            resultPixels[i] = col;
        }
        var result = new Texture2D(aTop.width, aTop.height);
        result.SetPixels(resultPixels);
        result.Apply();
        return result;
    }


    /// <summary>
    /// 图片混合加减
    /// </summary>
    /// <param name="aBottom"></param>
    /// <param name="aTop"></param>
    /// <returns></returns>
    public static Texture2D MergeTexture(Texture2D aBottom, Texture2D aTop)
    {
        if (aTop == null)
            return aBottom;
        if (aBottom.width != aTop.width || aBottom.height != aTop.height)
            throw new System.InvalidOperationException("AlphaBlend only works with two equal sized images");

        var bottomPixels = aBottom.GetPixels();
        var topPixels = aTop.GetPixels();
        var len = bottomPixels.Length;
        var resultPixels = new Color[len];
        for (var i = 0; i < len; i++)
        {
            var bP = bottomPixels[i];
            var tP = topPixels[i];
            //取得白色底通过透明度计算图片颜色，这样才能合成
            if (tP == Color.white) tP.a = 0;

            var topAlpha = tP.a;

            var invertedAlpha = 1 - tP.a;
            var totalAlpha = topAlpha + invertedAlpha * bP.a;

            //颜色混合  -  
            var col = bP + tP;
            col.a = totalAlpha;
            resultPixels[i] = col;
        }
        var result = new Texture2D(aTop.width, aTop.height);
        result.SetPixels(resultPixels);
        result.Apply();
        return result;
    }

    public static void ShowSaveDiolag()
    {
        string path = Application.streamingAssetsPath + @"/ScreenShot.png";
#if UNITY_STANDALONE_WIN
        SaveFileDialog _ld = new SaveFileDialog();
        _ld.Filter = "png|*.png";
        string _Path = string.Empty;

        if (_ld.ShowDialog() == DialogResult.OK)
            _Path = _ld.FileName;

        if (_Path != string.Empty)
        {
            if (File.Exists(_Path))
                File.Delete(_Path);

            File.Copy(path, _Path);
        }
        else
            File.Delete(path);
#endif
    }

}
