/*
 * Loads one goods item by ID and places it in the VR scene. GoodInfo reads the item record, sets
 * VREnum.loadType from its "may" field, and then waits on the chain ModelPlatformSelect →
 * LoadAssets. LoadAssets shows a placeholder at the ray point, or at the stored position of a
 * model being replaced. It then either downloads, decrypts and instantiates an AssetBundle model
 * (DecryptAsset, LoadImage) or loads a texture into VRSetWallTexture's lists (GetTexture). The
 * static loadState keeps a second GoodInfo from starting while a load runs, so GoodInfo must be
 * started as a coroutine by a MonoBehaviour.
 */
using script.common;
using LitJson;
using System.Collections;
using UnityEngine;

public class VRDownModel
{
    /// <summary>
    /// Preview cube for texture loads; VRTK_Ray turns it to face the wall under the ray and
    /// destroys it when the trigger is released.
    /// </summary>
    public static GameObject pBarCubeGo;
    private enum LoadState
    {
        NoLoad = 0,
        Loading = 1
    }
    /// <summary>
    /// Blocks a second download while one is running. It is reset when the goods info request
    /// finishes, whether or not the load succeeded.
    /// </summary>
    static LoadState loadState = LoadState.NoLoad;

    //请求家居
    public static IEnumerator GoodInfo(int ID)
    {
        // A call made while another load runs ends at once and is not queued.
        if (loadState == LoadState.Loading)
        {
            yield break;
        }
        loadState = LoadState.Loading;

        WWW wwwResult = new WWW(IUrl.goods_info + ID);
        yield return wwwResult;
        if (wwwResult.isDone && wwwResult.error == null)
        {
            JsonData jsonResult = JsonMapper.ToObject(wwwResult.text);
            // Appending "" turns the JsonData into a string, so the check compares text rather
            // than a number.
            if (jsonResult["code"] + "" == "200")
            {
                // The "may" field decides the path: "1" loads a model and "0" a texture. Without
                // the field nothing loads.
                if (ReadJSON.ContainsKey(jsonResult["data"], "may"))//"may":是模型，"0":不是模型  
                {
                    // If "may" is neither "1" nor "0", loadType keeps its previous value and the
                    // load still goes ahead.
                    string may = jsonResult["data"]["may"] + "";
                    if (may == "1")
                    {
                        VREnum.loadType = VREnum.LoadType.Model;
                    }
                    else if (may == "0")
                    {
                        VREnum.loadType = VREnum.LoadType.Texture;
                    }
                    yield return ModelPlatformSelect(jsonResult, ID);
                }
                else
                {
                    // This reset is needed because the yield break skips the reset at the end of
                    // the method.
                    loadState = LoadState.NoLoad;
                    yield break;
                }
            }
        }
        loadState = LoadState.NoLoad;
    }

    //读取资源包
    static IEnumerator ModelPlatformSelect(JsonData _json, int iD)
    {
        string pc_url = null;
        // The "pc" field serves as the download URL for both models and textures.
        pc_url = _json["data"]["pc"] + "";

        yield return LoadAssets(pc_url, _json, iD);
    }

    #region//对于加载模型
    static IEnumerator LoadAssets(string url, JsonData json, int ID)
    {
        string m_layer = json["data"]["layer"] + "";
        //////////////////////////////////////////////////////////////
        GameObject pBar;
        if (VREnum.loadType == VREnum.LoadType.Model)
        {
            // For models, the placeholder is a progress bar whose first child is scaled below as
            // the download advances.
            pBar = CommonUtils.LoadProgressbar(1, json["data"]["id"] + "", m_layer);
        }
        else
        {
            pBar = MonoBehaviour.Instantiate(Resources.Load<GameObject>("SteamVrUI/pBarCubeGo"));
            Resources.UnloadUnusedAssets();
            pBarCubeGo = pBar;
            pBarCubeGo.name = "pBarCubeGo";
            ReceiveMessage.SetLayer(pBar, m_layer);
            pBar.SetActive(false);
            pBar.transform.position = new Vector3(int.MaxValue, int.MaxValue, int.MaxValue);
        }

        VRCanvas_Main.instance.MainCanvasHildShow(false);
        // In replace mode, the placeholder takes the stored position, and OnDeleButton destroys
        // the model being replaced.
        if (VREnum.loadModelState == VREnum.LoadModelState.TiHuan)
        {
            pBar.transform.position = ReplaceModel.storagePosition;
            VRProductCanvas.instance.OnDeleButton();
        }
        else
        {
            pBar.transform.position = VRTK_Ray.rayPoint;
        }
        ////////////////////////////////////////////////
        HitInfo hitInfo = new HitInfo();
        // VRMoveModel.target is set only when the component is newly added; that lets the
        // placeholder follow the ray while the trigger is held.
        if (!pBar.GetComponent<VRMoveModel>())
        {
            pBar.AddComponent<VRMoveModel>();
            VRMoveModel.target = pBar.transform;
        }
        pBar.SetActive(true);

        //模型
        if (VREnum.loadType == VREnum.LoadType.Model)
        {
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    yield return Message_Deal.IEwaitForEndOfFrame;
                    //播放进度
                    pBar.transform.GetChild(0).localScale = new Vector3(1, www.progress, 1);
                }
                yield return www;

                // On a download error, the progress bar stays visible; GoodInfo still resets
                // loadState at its end.
                if (www.isDone && www.error == null)
                {
                    pBar.SetActive(false);
                    //解密
                    yield return DecryptAsset(www, json, pBar, hitInfo);
                }
            }
        }
        else if (VREnum.loadType == VREnum.LoadType.Texture)
        {
            //非模型
            yield return GetTexture(url, json, pBar, ID);
        }
    }

    //数列VRUI中的加载方式
    static IEnumerator GetTexture(string url, JsonData json, GameObject pBar, int ID)
    {
        //加载贴图
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.isDone && www.error == null)
            {
                Texture2D sizeTex = www.texture;
                Texture2D downTexture = new Texture2D(sizeTex.width, sizeTex.height, TextureFormat.ARGB32, true)
                {
                    filterMode = FilterMode.Bilinear,
                    wrapMode = TextureWrapMode.Repeat,
                    anisoLevel = 1
                };
                UnityEngine.Object.Destroy(sizeTex);
                www.LoadImageIntoTexture(downTexture);
                pBar.GetComponent<MeshRenderer>().material.mainTexture = downTexture;

                //赋予墙面参数
                VRSetWallTexture.currTextures.Clear();
                VRSetWallTexture.ids.Clear();
                VRSetWallTexture.currTextures.Add(downTexture);
                VRSetWallTexture.ids.Add(ID.ToString());
            }
        }
        loadState = LoadState.NoLoad;
    }

    //解密 普通模型
    static IEnumerator DecryptAsset(WWW www, JsonData json, GameObject pBar, HitInfo hitInfo)
    {
        // The whole download is decrypted in memory with CommData.key, and the bundle is loaded
        // from that byte array.
        byte[] data = www.bytes;
        byte[] decryptedData = AESEncryption.AESDecrypt(data, CommData.key);
        AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptedData);
        yield return acr;
        //获取包
        AssetBundle bundle = acr.assetBundle;
        // If the bundle fails to load, nothing is instantiated and the hidden placeholder stays in
        // the scene.
        if (bundle != null)
        {
            // Only the asset named by the bundle's mainAsset is loaded.
            AssetBundleRequest bundleRequest = bundle.LoadAssetAsync<GameObject>(bundle.mainAsset.name);
            yield return bundleRequest;
            GameObject obj = (GameObject)Object.Instantiate(bundleRequest.asset);

            //释放资源包
            bundle.Unload(false);//参数false：assetBundle.LoadAssetAsync


            
            www.Dispose();
            www = null;


            //--------------------------↓↓↓↓↓SteamVR碰撞检测需求扩展↓↓↓↓↓--------------------------//

            if (!obj.GetComponent<MeshFilter>())
            {
                obj.AddComponent<MeshFilter>();
            }
            if (obj.GetComponent<Collider>())
            {
                Object.Destroy(obj.GetComponent<Collider>());
            }
            // ResetCenterPosition's result becomes the working object and is shared with
            // hitInfo.model and DowningMoveCtr.obj.
            obj = hitInfo.model = DowningMoveCtr.obj = AxisConversion.ResetCenterPosition(obj, json["data"]["layer"] + "");
            obj.transform.SetParent(ShareFunction.CreateModelParent());
            //--------------------------↑↑↑↑↑SteamVR碰撞检测需求扩展↑↑↑↑↑--------------------------//



            CurrentGoodInfo info = new CurrentGoodInfo();
            // Requires the returned object to carry a BoxCollider; its size is stored with the
            // item's JSON data.
            info.size = obj.GetComponent<BoxCollider>().size;
            info.json = json["data"];
            info.type = "1";
            // Waits for the thumbnail; ModelInfo is attached only if the image download succeeds,
            // and Copy in VRProductCanvas reads that component.
            yield return LoadImage(json["data"]["img"] + "", info, obj);//给模型添加属性 

            // The name has the form GUID&id, which Copy reproduces for duplicates.
            obj.name = ShareFunction.GetGUID() + "&" + json["data"]["id"];
            // The "model" tag is what VRTK_Ray.DoPointerIn checks to make the object selectable.
            obj.tag = "model";//添加标签
            if (pBar)
            {
                // The model takes the placeholder's position, which may have been dragged while
                // the download ran.
                obj.transform.position = pBar.transform.position;//pos位置
            }
            if (hitInfo.hitPosition != Vector3.zero)
            {
                obj.transform.position = new Vector3(hitInfo.hitPosition.x, pBar.transform.position.y, hitInfo.hitPosition.z);
            }
            string m_layer = json["data"]["layer"] + "";

            //设置层级和组件
            ReceiveMessage.SetCompont(obj, m_layer, false);//3D添加模型工作 添加组件

            //释放资源，删除过渡pBar
            Object.Destroy(pBar);

            //替换即有模型
            if (VREnum.loadModelState == VREnum.LoadModelState.TiHuan)
            {
                // A replacement inherits the rotation and scale of the model it replaces.
                obj.transform.eulerAngles = ReplaceModel.storageRotate;
                obj.transform.localScale = ReplaceModel.storageScale;
            }

            //3D与VRUI交互中 监听赋值时 加载时间较长  加入此
            yield return new WaitForEndOfFrame();

            DataMgr.AllModelInfoList.Add(obj); //VR专用

            VRUiModelBridge.currTarget = obj;

            // loadState is reset here only on the success path; GoodInfo resets it again
            // afterwards.
            loadState = LoadState.NoLoad;
        }
    }
    #endregion

    //加载图片
    public static IEnumerator LoadImage(string url, CurrentGoodInfo info, GameObject obj)
    {
        WWW wwwImg = new WWW(url);
        yield return wwwImg;
        if (wwwImg.isDone && wwwImg.error == null)
        {
            // On failure, neither the texture nor ModelInfo is set.
            info.m_texture = wwwImg.texture;
            obj.AddComponent<ModelInfo>().info = info;
        }
    }
}
