/*
 * Shows the order's render images as a scrollable grid of tiles with an enlarged viewer.
 * LoadRenderTexFile builds the grid parent and the viewer once, then fetches the order's image
 * list and downloads each image into its tile. ShowTex adds a freshly rendered image at the top
 * and uploads it, after which Done enables the tile with the server's URL and record id. Clicking
 * a tile opens a panorama page for type "0" and the viewer otherwise; the viewer scales the image
 * in and out with coroutines. The grid parent, viewer, clicked URL and viewer image are static and
 * shared by every method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.UI;
using LitJson;

public class RenderTexList
{
    /// <summary>
    /// Grid content transform, found once by CreateUI; its children are the tiles, in server list
    /// order when they were loaded from the list.
    /// </summary>
    private static Transform parent = null;
    /// <summary>
    /// 创建展示预览图界面
    /// </summary>
    public static void LoadRenderTexFile()
    {
        
        // A grid that already has tiles is not reloaded; a missing parent is first created by
        // CreateUI(0), which builds the viewer and stops without making tiles.
        if (parent)
        {
            if (parent.childCount == 0)
            {
                SystemEvt.StartCoroutineAction.Invoke(LoadJson());
            }
        }
        else {
            SystemEvt.StartCoroutineAction.Invoke(CreateUI(0));
            SystemEvt.StartCoroutineAction.Invoke(LoadJson());
        }
    }

    #region 加载列表接口  用户每次打开安装确定我的方案时
    private static IEnumerator LoadJson()
    {
        // Nothing is fetched until the scene is saved; the list is requested by appending the
        // order ID to the URL.
        if (!script.loginRegister.LoginSucces.Saved)
        {
            yield break;
        }
        WWW www = new WWW(script.common.IUrl.orderImageList + script.loginRegister.LoginSucces.OrderID);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            www.Dispose();
            // A response with any other code, or a request error, leaves the grid empty.
            if (json["code"].ToString() == "200")
            {
                yield return ReadFile(json["data"]);
            }
        }
    }

    private static IEnumerator ReadFile(JsonData data)
    {
        // All tiles are created before any download starts, so on the empty parent tile a matches
        // record a; a failed download leaves that tile without a texture.
        int m_count = data.Count;
        yield return CreateUI(m_count, data);
        ;
        for (int a = 0; a < m_count; a++)
        {
            string url = data[a]["image"].ToString();
            WWW www = new WWW(url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                parent.transform.GetChild(a).GetComponent<RawImage>().texture = www.texture;
                www.Dispose();
            }
        }
        yield return true;
    }

    private static IEnumerator CreateUI(int count, JsonData m_jsonDta = null)
    {
        if (!parent)
        {

            parent = CommonUtils.SetCanvas().Find("UIComm/xuanran/xuanranPanel/scrollRect/gridLayoutContent");
            bigTex = GameObject.Instantiate(Resources.Load<GameObject>("Render/Light_Prefab/bigTex"));
            bigTex.transform.SetParent(CommonUtils.SetCanvas());
            bigTex.transform.localPosition = Vector3.zero;
            bigTex.transform.localScale = new Vector3(1f,1f,1f);
            bigTex.GetComponent<RectTransform>().offsetMax = new Vector2(2,2);
            bigTex.GetComponent<RectTransform>().offsetMin = new Vector2(-2, -2);
            bigTex.SetActive(false);
            // The download button opens texUrl, the image URL of the tile clicked last; before any
            // click it does nothing.
            bigTex.transform.Find("downloadBtn").GetComponent<Button>().onClick.AddListener(delegate {
                if (texUrl != null) {
                    Application.OpenURL(texUrl);
                }
            });



            bigTex.transform.Find("RawImage/Button").GetComponent<Button>().onClick.AddListener(delegate {
                CloseBigTexture();
            });
        }
        if (count == 0) {
            yield break;
        }


        

        ShareFunction.SetGridContentLayoutValue(parent.gameObject, count, 1);
        GameObject m_prefab = Resources.Load<GameObject>("Render/Light_Prefab/renderTex");
        Resources.UnloadUnusedAssets();
        Debug.Log(m_jsonDta.ToJson());

        for (int a = 0; a < count; a++)
        {
            GameObject obj = GameObject.Instantiate(m_prefab);
            obj.transform.SetParent(parent);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.AddComponent<Button>();
            // The image URL is stored as the tile name, which the click handlers later copy to
            // texUrl.
            obj.name = m_jsonDta[a]["image"].ToString();
            string m_type = m_jsonDta[a]["type"].ToString();
            string m_id = m_jsonDta[a]["id"].ToString();
            string m_order_id = m_jsonDta[a]["order_id"].ToString();
            obj.GetComponent<Button>().onClick.AddListener(delegate {
                
                texUrl = obj.name;
                // Type "0" opens a panorama page built from the record id and order id; any other
                // type opens the enlarged viewer.
                if (m_type == "0")
                {
                    Application.OpenURL(string.Format(script.common.IUrl.PanoramaImg, m_id, m_order_id));
                }
                else {
                    RenderBigTex(obj);
                }
            });
        }
        OnPos(count);
        yield return true;
    }

    #endregion

    /// <summary>
    /// 在渲染界面的网格化表格中添加一个渲染图
    /// </summary>
    /// <param name="tex"></param>
    public static void ShowTex(Texture2D tex,bool localImage = false, AnalyticGeometry2D.Point index = null)
    {
        GameObject m_prefab = Resources.Load<GameObject>("Render/Light_Prefab/renderTex");
        Resources.UnloadUnusedAssets();
        GameObject obj = GameObject.Instantiate(m_prefab);
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        // The temporary name is the child count after parenting, for example "4" when three tiles
        // already exist; Done replaces it with the URL.
        obj.name = parent.childCount.ToString();
        obj.GetComponent<RawImage>().texture = tex;
        string m_type = "0";
        // Type "0" marks a VR render and "1" any other, matching the click rule in CreateUI.
        if (RenderCtrl._renderType != Enums.RenderType.VR)
        {
            m_type = "1";
        }
        // Local images show the waiting overlays and get a disabled Button until Done enables it;
        // otherwise the tile gets no Button and only shows the texture.
        if (localImage)
        {
            obj.transform.Find("waitfor").gameObject.SetActive(true);
            obj.transform.Find("TextRendering").gameObject.SetActive(true);
            Button m_btn = obj.AddComponent<Button>();
            m_btn.interactable = false;
            SystemEvt.StartCoroutineAction.Invoke(UpRenderTextureToIXVOVIK(obj,m_type, tex, index));
        }
        // New tiles go first in the grid, so the newest render is at the top.
        obj.transform.SetSiblingIndex(0);
    }

    public static IEnumerator UpRenderTextureToIXVOVIK(GameObject obj, string m_type,Texture2D tex, AnalyticGeometry2D.Point index = null) {

        // The image is sent as Base64 JPEG text in a form field, together with the order, room
        // name and type.
        byte[] imagebytes = tex.EncodeToJPG();
        string texchuan = System.Convert.ToBase64String(imagebytes);

        WWWForm form = new WWWForm();
        form.AddField("order_id", script.loginRegister.LoginSucces.OrderID);
        form.AddField("name", HouseMng.GetRoomName(index));
        form.AddField("type", m_type);
        form.AddField("image", texchuan);
        form.AddField("room_type_id", "未命名");

        using (WWW www = new WWW(script.common.IUrl.renderImage + script.loginRegister.LoginSucces.OrderID,form))
        {
            yield return www;
            if (www.isDone&&www.error == null) {
                JsonData jsondata = JsonMapper.ToObject(www.text);
                if (jsondata["code"].ToString() == "200") {
                    // After a successful upload the list is fetched again, and its first record is
                    // passed to Done as the URL and id for this tile.
                    using (WWW www2 = new WWW(script.common.IUrl.orderImageList + script.loginRegister.LoginSucces.OrderID))
                    {
                        while (!www2.isDone)
                        {
                            yield return Message_Deal.IEwaitForEndOfFrame;
                        }
                        if (www2.error == null)
                        {
                            JsonData jsonObj = JsonMapper.ToObject(www2.text);
                            if (jsonObj["code"].ToString() == "200")
                            {
                                Done(obj, jsonObj["data"][0]["image"].ToString(), jsonObj["data"][0]["id"].ToString());
                            }
                        }
                    }
                    // The upload response's data text is shown as a tip even when the list refresh
                    // failed.
                    CommonUtils.SetTips(true, jsondata["data"].ToString());
                }
                else
                {
                    UploadFailed(obj, "渲染图上传失败");
                }
            }
            else
            {
                // On a request error the error text is shown; the tile's Button stays disabled
                // because only Done enables it.
                UploadFailed(obj, www.error);
            }
        }
    }


    /// <summary>
    /// Hides the overlays, stores the URL as the tile name and enables the Button, then recomputes
    /// the grid height for the new tile count.
    /// </summary>
    public static void Done(GameObject obj, string url, string id)
    {
        obj.transform.Find("waitfor").gameObject.SetActive(false);
        obj.transform.Find("TextRendering").gameObject.SetActive(false);
        obj.name = url;
        Button btn = obj.GetComponent<Button>();
        btn.interactable = true;
        string m_type = "0";
        if (RenderCtrl._renderType != Enums.RenderType.VR)
        {
            m_type = "1";
        }
        // The render type is read when Done runs, not when the upload started, so switching type
        // mid-upload changes the click behaviour. This panorama link passes the record id of the
        // upload, as CreateUI does.
        btn.onClick.AddListener(delegate {
            texUrl = obj.name;
            if (m_type == "0")
            {
                Application.OpenURL(string.Format(script.common.IUrl.PanoramaImg,id,script.loginRegister.LoginSucces.OrderID));
            }
            else
            {
                RenderBigTex(obj.gameObject);
            }
        });

        int m_count = parent.childCount;

        OnPos(m_count);


    }

    /// <summary>
    /// Sets the grid height to count cells plus the spacing between them; with cell height 200,
    /// spacing 10 and 3 tiles it is 620. Callers pass a count of at least one.
    /// </summary>
    private static void OnPos(int m_count)
    {
        RectTransform rect = parent.transform.GetComponent<RectTransform>();
        GridLayoutGroup grid = parent.transform.GetComponent<GridLayoutGroup>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x,grid.cellSize.y * m_count + grid.spacing.y*(m_count -1));
    }

    /// <summary>
    /// 放大显示渲染预览图  渲染图预览图块的点击事件
    /// </summary>
    /// <param name="obj"></param>
    private static void RenderBigTex(GameObject obj)
    {
       
        if (bigTex)
        {
            bigTex.SetActive(true);

            EnumList._viewTex = EnumList.ViewTex.YES;

            // The tile texture must be a Texture2D, as set by ShowTex or by the download in
            // ReadFile, or the cast throws.
            Texture2D m_tex = (Texture2D)obj.GetComponent<RawImage>().texture;
            rawImage = bigTex.transform.Find("RawImage");

            Vector2 size = new Vector2(m_tex.width, m_tex.height);

            // Fits the image into a 1920×1080 frame less 50 on the limiting side: an image wider
            // than 16:9 fits the width, otherwise the height. A 2048×1536 image (4:3) gets
            // 1030/1536 ≈ 0.67.
            Vector2 max = new Vector2(1920, 1080);
            rawImage.GetComponent<RectTransform>().sizeDelta = size;
            rawImage.GetComponent<RawImage>().texture = m_tex;
            rawImage.localScale = new Vector3(0.05f,0.05f,1f);

            float endValue = 0;
            if ((size.x / size.y) > (max.x / max.y))
            {
                endValue = (max.x - 50f) / size.x;
            }
            else
            {
                endValue = (max.y - 50f) / size.y;
            }
            SystemEvt.TexCorou.StartCoroutine(OpengTex(rawImage, endValue, 0.5f));
        }

    }

    #region------打开大图效果-----
    private static IEnumerator OpengTex(Transform transform, float endValue, float duration)
    {
        // With t set to 0.7 at the start of each pass, the step is a constant deltaVect/(1 − cos
        // 0.7) ≈ 4.25·deltaVect per second, so growing from 0.05 to 0.67 runs at about 2.6 per
        // second and takes roughly 0.24 s before the value is clamped to endValue.
        float deltaVect = endValue - transform.localScale.x;
        while (true)
        {
            float t = 0.7f;
            float valuePerTime = deltaVect / (1 - Mathf.Cos(t));
            transform.localScale += valuePerTime * Vector3.one * Time.deltaTime;
            yield return null;
            t += Time.deltaTime * 1.57f / duration;
            if (transform.localScale.x > endValue)
            {
                transform.localScale = endValue * Vector3.one;
                break;
            }
        }
    }

    private static IEnumerator CloseTex()
    {
        // Shrinks at the same constant rate back toward 0.05, then clears the view flag and hides
        // the viewer.
        float deltaVect = Mathf.Abs(0.05f - rawImage.localScale.x);
        while (true)
        {
            float t = 0.7f;

            float valuePerTime = deltaVect / (1 - Mathf.Cos(t));
            rawImage.localScale -= valuePerTime * Vector3.one * Time.deltaTime;
            yield return null;
            t += Time.deltaTime * 1.57f / 0.5f;
            if (rawImage.localScale.x < 0.05f)
            {
                EnumList._viewTex = EnumList.ViewTex.NO;
                bigTex.SetActive(false);
                break;
            }
        }
    }

    public static void CloseBigTexture()
    {
        // Stops a running open animation first, so it cannot keep growing the image while it
        // shrinks.
        SystemEvt.TexCorou.StopAllCoroutines();
        SystemEvt.TexCorou.StartCoroutine(CloseTex());

    }
    #endregion


    /// <summary>
    /// Viewer instance created once by CreateUI and reused for every enlarged image.
    /// </summary>
    private static GameObject bigTex;

    private static string texUrl;

    private static Transform rawImage;

    /// <summary>
    /// Hides the waiting overlays and shows msg as a tip; the tile keeps its texture.
    /// </summary>
    private static void UploadFailed(GameObject obj, string msg)
    {
        obj.transform.Find("waitfor").gameObject.SetActive(false);
        obj.transform.Find("TextRendering").gameObject.SetActive(false);
        CommonUtils.SetTips(true, msg);
    }
}
