/*
 * Loads goods models and preview pictures over the network with coroutines run on UFrame.inst, and
 * hands each result to a callback supplied by the caller. A model request first fetches JSON from
 * the given URL. If its data.package entry is non-empty, ClosetJsonMgr builds the box from that
 * JSON. Otherwise the data.pc URL is downloaded, AES-decrypted with CommData.key, loaded as an
 * asset bundle, instantiated and registered through ClosetJsonMgr.ParseObjToData. A picture
 * request fetches JSON, reads the image URL of the first data entry and then downloads that
 * texture, and failures are logged through UFrame.ZDebug without calling back.
 */
using Alchemy;
using LitJson;
using script;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AssetDownloadMgr
{



    /// <summary>
    /// Receives the built model together with the caller's data object, which is passed through
    /// unchanged from LoadModel.
    /// </summary>
    public delegate void LoadModelCpl(GameObject obj, object data);

    public delegate void LoadPicCpl(Texture2D pic, GameObject obj);

    public static void LoadModel(string url, LoadModelCpl func, object data)
    {
        UFrame.inst.StartCoroutine(LoadM_P1(url, func, data));
        
    }
    
    private static IEnumerator LoadM_P1(string url,LoadModelCpl func,object data)
    {
        var www = new WWW(url);

        // Yielding the WWW suspends the coroutine until the request ends; a non-null error skips
        // parsing and only logs the URL.
        yield return www;
        if (www.isDone && www.error == null)
        {
            
            UFrame.inst.StartCoroutine(LoadM_P2(www.text,func,data));
        }
        else
        {
            UFrame.ZDebug("需要加载的 url 错误   ", url);
        }
    }

    private static IEnumerator LoadM_P2(string json, LoadModelCpl func, object data)
    {
        JsonData jsonObj = JsonMapper.ToObject(json);
        JsonData arr = jsonObj["data"]["package"];
        string m_name = jsonObj["data"]["name"].ToString();
        // layer stays empty except for the one model name checked below, which is parsed with the
        // drawer layer.
        string layer = string.Empty;
        if (m_name == "外盖抽屉")
            layer = "drawer";
        

        {
            GameObject loadedObj;
            if (arr.ToString() != string.Empty)
            {
                BoxData boxData = ClosetJsonMgr.ParseJsonToData(arr, m_name,layer);
                loadedObj = boxData.box;
                if (func != null)
                        func(loadedObj, data);
             }
            else
            {
                arr = jsonObj["data"];
                CommonUtils.SetLog("判断是否存在字段");
                if (ReadJSON.ContainsKey(arr, "pc")) //性能优先级
                {
                    var www = new WWW(arr["pc"].ToString());
                    yield return www;
                    byte[] dec = AESEncryption.AESDecrypt(www.bytes, CommData.key);
                    AssetBundleCreateRequest bundle = AssetBundle.LoadFromMemoryAsync(dec);
                    yield return bundle;
                    var objRef = bundle.assetBundle.mainAsset;
                    loadedObj = UnityEngine.Object.Instantiate(objRef) as GameObject;
                    loadedObj.name = objRef.name;
                    ClosetJsonMgr.ParseObjToData(loadedObj, m_name,layer);
                    // Unload(false) frees the bundle's data but keeps the instantiated object
                    // alive, so the callback receives a usable object.
                    bundle.assetBundle.Unload(false);
                    if (func != null)
                            func(loadedObj, data);
                }
                else
                {
                    UFrame.ZDebug("加载的json 不包含 pc 平台字段");
                }
            }
        }

    }

    public static void LoadPic(string url, GameObject obj, LoadPicCpl func)
    {
        UFrame.inst.StartCoroutine(LoadP_P1(url,obj,func));
    }

    private static IEnumerator LoadP_P1(string url,GameObject obj,LoadPicCpl func)
    {

        WWW www = new WWW(url);

        yield return www;
        if (www.isDone && www.error == null)
        {
            
            JsonData picObj = JsonMapper.ToObject(www.text);
            // A code of 100 ends the request after a log, and the callback is never called.
            if (picObj["code"].ToString() == "100")
            {
                UFrame.ZDebug("return code == 100");
                yield break;
            }
            JsonData urlStr = picObj["data"][0]["image"];
            if (urlStr.ToString() != string.Empty)
                UFrame.inst.StartCoroutine(LoadP_P2(urlStr.ToString(), obj, func));
            else
                UFrame.ZDebug("url error");
        }
        else
        {
            UFrame.ZDebug("需要加载的 url 错误   ", url);
        }
    }

    private static IEnumerator LoadP_P2(string url, GameObject obj, LoadPicCpl func)
    {
        WWW www = new WWW(url);
        yield return www;
        // Unlike the model path, func is invoked here without a null check, so LoadPic needs a
        // non-null callback.
        if (www.texture != null)
        {
            func(www.texture, obj);
        }
        else
        {
            UFrame.ZDebug("texture is null");
        }
    }

}
