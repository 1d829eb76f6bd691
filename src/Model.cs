/*
 * Downloads furniture models by goods id, caches one template object per id and hands out clones
 * of it, then places, tags and registers those clones in the scene. Get is a coroutine that
 * callers step by hand with MoveNext; its last Current is a DownModel on success, and each
 * explicit failure yields null. DownGood wraps Get to place a model from saved GoodData and report
 * progress. Repalce swaps an existing object for another goods id, sending six listed layers to
 * DWMng and every other layer to DownGood.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class Model
{
    /// <summary>
    /// The cached entry holds the template; each caller gets a new DownModel with a cloned object
    /// and the same JsonData reference.
    /// </summary>
    public class DownModel
    {
        public GameObject gameObject;
        public JsonData json;

        public DownModel(GameObject gameObject, JsonData json)
        {
            this.gameObject = gameObject;
            this.json = json;
        }
    }

    /// <summary>
    /// Per-id cache: a null value means a download is under way, and a filled value holds the
    /// template kept under SystemEvt.Models for cloning.
    /// </summary>
    private static readonly Dictionary<int, DownModel> modelObjInMemery = new Dictionary<int, DownModel>();
    //获取模型
    public static IEnumerator Get(int ID, GameObject pBar = null)
    {
        // A later request for an ID already being fetched checks every 0.1 s. After about 60 s it
        // removes the entry and yields null.
        if(modelObjInMemery.ContainsKey(ID))
        {
            float waitStart = Time.realtimeSinceStartup;
            while (modelObjInMemery[ID] == null)
            {
                yield return new WaitForSeconds(0.1f);
                if (Time.realtimeSinceStartup - waitStart > 60f)
                {
                    Debug.Log("请求超时");
                    modelObjInMemery.Remove(ID);
                    yield return null;
                    yield break;
                }
            }
            // Callers receive a clone rather than the template, so destroying or editing a result
            // leaves the cache intact.
            DownModel model = new DownModel(UnityEngine.Object.Instantiate(modelObjInMemery[ID].gameObject), modelObjInMemery[ID].json);
            if (pBar)
            {
                // Nothing is downloaded on this path, so the bar's first child is shown full at
                // once.
                pBar.transform.GetChild(0).localScale = Vector3.one;
            }
            yield return model;
            yield break;
        }

        // The ID is reserved before the request so that parallel calls wait instead of downloading
        // it again. The failure paths below remove this entry, so a later call can try again.
        modelObjInMemery.Add(ID, null);

        // The info request appends the id to the goods_info URL; its JSON carries a code and, on
        // success, a data object whose pc field is the bundle URL.
        WWW www0 = new WWW(script.common.IUrl.goods_info + ID);
        while (www0.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        if (www0.isDone && www0.error == null)
        {
            JsonData json = JsonMapper.ToObject(www0.text);
            // Any code other than the string 200 counts as a failure.
            if (json["code"].ToString() != "200")
            {
                modelObjInMemery.Remove(ID);
                yield return null;
                Debug.Log("DonwLoad Err");
                yield break;
            }
            string url = GetUrl(json);
            if (url == null)
            {
                Debug.Log("DonwLoad Err");
                modelObjInMemery.Remove(ID);
                yield return null;
                yield break;
            }
            WWW www1 = new WWW(url);
            while (www1.MoveNext())
            {
                if (pBar)
                {
                    // Download progress scales the bar's first child on Y only, from 0 to 1.
                    pBar.transform.GetChild(0).localScale = new Vector3(1,www1.progress,1);
                }
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
            if (www1.isDone && www1.error == null)
            {
                // The bundle bytes are AES-decrypted with CommData.key before they are loaded from
                // memory.
                byte[] decryptedData = AESEncryption.AESDecrypt(www1.bytes, CommData.key);
                AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptedData);
                yield return acr;
                if (!acr.isDone)
                {
                    yield return Message_Deal.IEwaitForEndOfFrame;
                }
                if (acr.assetBundle == null)
                {
                    Debug.Log("DonwLoad Err");
                    modelObjInMemery.Remove(ID);
                    yield return null;
                    yield break;
                }

                AssetBundle bundle = acr.assetBundle;
                AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(bundle.mainAsset.name);
                yield return request;
                
                // This instance becomes the cached template; Unload(false) frees the bundle but
                // keeps loaded assets, so the template and later clones still render.
                GameObject obj = (GameObject)GameObject.Instantiate(request.asset);
                acr.assetBundle.Unload(false);
                obj.transform.SetParent(SystemEvt.Models);
                DownModel md = new DownModel(obj, json["data"]);
                // Filling the reserved entry releases any calls that are waiting on this id.
                modelObjInMemery[ID] =md;
                www1.Dispose();
                www0.Dispose();

                // The first caller also gets a clone, so the template under Models stays
                // untouched.
                DownModel model = new DownModel(UnityEngine.Object.Instantiate(modelObjInMemery[ID].gameObject), modelObjInMemery[ID].json);
                yield return model;
            }
            else
            {
                Debug.Log("DonwLoad Err");
                modelObjInMemery.Remove(ID);
                yield return null;
                yield break;
            }

        }
        else
        {
            modelObjInMemery.Remove(ID);
        }
    }

    /// <summary>
    /// Takes placement from the old object's transform and box collider; size is the collider size
    /// times the local scale, for example box (1,2,0.5) at scale (2,1,1) gives (2,2,0.5).
    /// </summary>
    public static void Repalce(GameObject obj, int GoodID)
    {
        JsonData json = obj.GetComponent<ModelInfo>().info.json;

        Vector3 boxSize = obj.GetComponent<BoxCollider>().size;
        Vector3 mScale = obj.transform.localScale;
        GoodData data = new GoodData()
        {
            goodID = GoodID.ToString(),
            position = obj.transform.position,
            size = new Vector3(boxSize.x * mScale.x, boxSize.y * mScale.y, boxSize.z * mScale.z),
            center = obj.GetComponent<BoxCollider>().center,
            angle = obj.transform.eulerAngles,
            scale = obj.transform.localScale,
            goodType = string.Empty
        };
        string layerType = json["layer"].ToString();

        // Layers 41 to 43 and 51 to 53 go through DWMng with the DWinfo on the first child of the
        // object's parent; every other layer is downloaded again through DownGood.
        switch (layerType)
        {
            case "41":
            case "42":
            case "43":
            case "51":
            case "52":
            case "53":

                DWinfo info = obj.transform.parent.GetChild(0).GetComponent<DWinfo>();
                info.goodID = GoodID;
                DWMng.Info modelInfo = new DWMng.Info(info);
                GameObject progressBar = CommonUtils.LoadProgressbar(GoodID, json["id"].ToString(), json["layer"].ToString());
                progressBar.transform.position = data.position;
                SystemEvt.StartCoroutineAction(DWMng.DownLoadObj(GoodID, obj.transform.parent, info, modelInfo,progressBar));
                break;
            default:
                GameObject pBar = CommonUtils.LoadProgressbar(GoodID, json["id"].ToString(), json["layer"].ToString());
                SystemEvt.StartCoroutineAction(DownGood(data, pBar,false));
                script.OverrideModelToolPlaneController.SType = script.OverrideModelToolPlaneController.ToolSelect.None;
                break;
        }
        // The old object is destroyed as soon as the download starts, before its replacement
        // exists.
        UnityEngine.Object.Destroy(obj);
    }

    public static IEnumerator DownGood(GoodData data, GameObject pBar = null, bool isRegain = false)
    {
        // The bar covers the model's box: placed at the position, moved by the center along its
        // own axes, given the model's rotation, and scaled to the box size.
        if (pBar)
        {
            pBar.SetActive(true);
            pBar.transform.position = data.position;
            pBar.transform.Translate(data.center);
            pBar.transform.eulerAngles = data.angle;
            pBar.transform.localScale = data.size;
        }

        // Get is stepped inside this coroutine, waiting one end-of-frame per step, and only its
        // final Current is read.
        IEnumerator waitRequest = Model.Get(int.Parse(data.goodID),pBar);

        while (waitRequest.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }

        Model.DownModel model = waitRequest.Current as Model.DownModel;
        if (model == null)
        {
            // A failed download still advances RegainHouseMgr.count, so progress moves toward the
            // total even when some goods fail.
            Alchemy.UFrame.IsWaitForProgressEvt?.Invoke(RegainHouseMgr.count += 1, RegainHouseMgr.toltal);
            yield break;
        }
        GameObject obj = model.gameObject;
        // The object returned by ResetCenterPosition replaces obj before placement is applied.
        obj = AxisConversion.ResetCenterPosition(obj, model.json["layer"].ToString());
        obj.transform.SetParent(ShareFunction.CreateModelParent());
        #region 模型摆放参数
        obj.transform.position = data.position;
        obj.transform.eulerAngles = data.angle;
        obj.transform.localScale = data.scale;
        // The name is a fresh GUID, "&" and the goods id, for example GUID&1024, so each placed
        // copy is unique yet keeps its id.
        obj.name = ShareFunction.GetGUID() + "&" + model.json["id"].ToString();
        obj.tag = "model";
        if (pBar)
        {
            UnityEngine.Object.Destroy(pBar);
        }

        #endregion
        string layerType = model.json["layer"].ToString();

        ReceiveMessage.SetCompont(obj, layerType, isRegain);

        ShareFunction.SetLayer(obj, obj.layer);

        // Registering here is what lets DataMgr.CleanFurniture destroy this model later.
        DataMgr.AllModelInfoList.Add(obj);

        SystemEvt.StartCoroutineAction(AddModelInfo(obj, model.json));

        Alchemy.UFrame.IsWaitForProgressEvt?.Invoke(RegainHouseMgr.count += 1, RegainHouseMgr.toltal);
    }

    /// <summary>
    /// Runs as a separate coroutine after placement, so ModelInfo.json is set at once while the
    /// thumbnail and size are filled in only after TexsData finishes.
    /// </summary>
    private static IEnumerator AddModelInfo(GameObject obj, JsonData json)
    {
        ModelInfo modelInfo = obj.GetComponent<ModelInfo>();
        if (modelInfo == null)
            modelInfo = obj.AddComponent<ModelInfo>();
        modelInfo.info.json = json;
        IEnumerator wait = TexsData.GetTextur(json["img"].ToString());

        while (wait.MoveNext())
        {
            yield return Message_Deal.IEwaitForEndOfFrame;
        }

        Texture2D tex = wait.Current as Texture2D;
        SystemEvt.StopCorouttineAction.Invoke(wait);
        modelInfo.info.m_texture = tex;
        // Stores the unscaled collider size, unlike GoodData.size in Repalce, which includes the
        // scale.
        modelInfo.info.size = obj.GetComponent<BoxCollider>().size;
        yield break;
    }

    /// <summary>
    /// Returns null when data has no pc field, which Get treats as a download failure.
    /// </summary>
    private static string GetUrl(JsonData json)
    {
        if (ReadJSON.ContainsKey(json["data"], "pc"))
        {
            return json["data"]["pc"].ToString();
        }
        return null;
    }
}
