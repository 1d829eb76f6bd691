/*
 * Loads textures by numeric ID through an in-memory cache of encoded image bytes. GetTextur(int)
 * asks the goods_info endpoint for an image URL and downloads it; GetTextur(string) downloads the
 * URL directly and takes its ID from the file name. Both mark an ID as in flight with a null cache
 * entry, so a second request for it waits instead of downloading again. Each request that finishes
 * yields a new Texture2D decoded from the cached bytes, and GetTexturs steps several requests by
 * hand and yields them as one array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TexsData
{
    /// <summary>
    /// Holds the downloaded file bytes and the size read from the first decode; each texture handed
    /// out is decoded again from these bytes.
    /// </summary>
    class MyTex
    {
        public readonly byte[] bytes;
        public readonly int width;
        public readonly int height;

        public MyTex(byte[] bytes, int width, int height)
        {
            this.bytes = bytes;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// A key with a null value means a download is in progress, and a MyTex means it is ready.
    /// Entries are removed only on failure or timeout.
    /// </summary>
    static readonly Dictionary<long, MyTex> textsInMemery = new Dictionary<long, MyTex>();

    /// <summary>
    /// Drives each GetTextur by calling MoveNext itself, once per end of frame, so a WaitForSeconds
    /// yielded inside is only returned and never waited on. When an enumerator finishes, its last
    /// Current is taken as its texture, and a failed one leaves null in its slot.
    /// </summary>
    public static IEnumerator GetTexturs(int[] IDs)
    {
        Texture2D[] textures = new Texture2D[IDs.Length];
        List<IEnumerator> es = new List<IEnumerator>();
        for(int i = 0; i < IDs.Length; i++)
        {
            es.Add(GetTextur(IDs[i]));
        }
        bool done = false;

        while (!done)
        {
            done = true; // assume all coroutines are done

            for (int i = 0; i < es.Count; ++i)
            {
                // As long as a single coroutine is not done
                // set done=false
                if (es[i].MoveNext())
                {
                    done = false;
                }
                else if(textures[i] == null && es[i].Current != null)
                {
                    textures[i] = es[i].Current as Texture2D;
                }
            }
            // pause the whole coroutine as long as not
            // all functions have been executed
            yield return Message_Deal.IEwaitForEndOfFrame;
        }
        // The last yield is the Texture2D[] in the same order as IDs; callers read it from
        // Current.
        yield return textures;
    }

    /// <summary>
    /// int IDs share the long-keyed cache, so ID 42 is key 42L.
    /// </summary>
    public static IEnumerator GetTextur(int ID)
    {
        // Waits about 30 s for another download of the same ID, then drops
        // the entry and yields null.
        if(textsInMemery.ContainsKey(ID))
        {
            // Real time is used, so the 30 s limit holds whatever the time scale.
            float waitStart = Time.realtimeSinceStartup;
            while(textsInMemery[ID] == null)
            {
                yield return new WaitForSeconds(0.1f);
                if(Time.realtimeSinceStartup - waitStart > 30f)
                {
                    Debug.Log("请求超时");
                    textsInMemery.Remove(ID);
                    yield return null;
                    yield break;
                }
            }
            // Each caller gets its own Texture2D to destroy.
            Texture2D tex = new Texture2D(textsInMemery[ID].width, textsInMemery[ID].height,
                TextureFormat.RGB24, true);
            tex.LoadImage(textsInMemery[ID].bytes);
            yield return tex;
        }
        else
        {
            // The ID is claimed before the first yield, so calls that overlap wait on this
            // download.
            textsInMemery.Add(ID, null);
            WWW www = new WWW(script.common.IUrl.goods_info + ID);
            while (!www.isDone)
            {
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
            if (www.isDone && www.error == null)
            {
                LitJson.JsonData data = LitJson.JsonMapper.ToObject(www.text);
                // The image is fetched only when code is "200" and data has img. Each failure
                // removes the entry, so a later call can retry, and yields null.
                if (data["code"].ToString() == "200" && ReadJSON.ContainsKey(data["data"], "img"))
                {
                    WWW wwwpic = new WWW(data["data"]["img"].ToString());
                    www.Dispose();
                    while (!wwwpic.isDone)
                    {
                        yield return Message_Deal.IEwaitForEndOfFrame;
                    }
                    if (wwwpic.isDone && wwwpic.error == null)
                    {
                        Texture2D picTex = wwwpic.texture;
                        // Only the bytes and size are kept; the texture decoded by WWW is
                        // destroyed right away.
                        textsInMemery[ID] = new MyTex(wwwpic.bytes, picTex.width, picTex.height);
                        UnityEngine.Object.Destroy(picTex);
                        wwwpic.Dispose();
                        Texture2D tex = new Texture2D(textsInMemery[ID].width, textsInMemery[ID].height,
                            TextureFormat.RGB24, true);
                        tex.LoadImage(textsInMemery[ID].bytes);
                        yield return tex;
                    }
                    else
                    {
                        Debug.Log("下载错误");
                        textsInMemery.Remove(ID);
                        yield return null;
                        yield break;
                    }
                }
                else
                {
                    Debug.Log("下载错误");
                    textsInMemery.Remove(ID);
                    yield return null;
                    yield break;
                }
            }
            else
            {
                Debug.Log("下载错误");
                textsInMemery.Remove(ID);
                yield return null;
                yield break;
            }
        }
    }

    /// <summary>
    /// Does nothing for a null URL. The ID is the last path segment minus its last four characters,
    /// so "x/y/123.jpg" gives 123, and a name whose stem is not a number throws.
    /// </summary>
    public static IEnumerator GetTextur(string texUrl)
    {
        if(texUrl == null)
        {
            yield break;
        }
        string[] s0 = texUrl.Split('/');
        long texID = long.Parse(s0[s0.Length - 1].Substring(0, s0[s0.Length - 1].Length - 4));
        if (textsInMemery.ContainsKey(texID))
        {
            float waitStart = Time.realtimeSinceStartup;
            while (textsInMemery[texID] == null)
            {
                yield return new WaitForSeconds(0.1f);
                if (Time.realtimeSinceStartup - waitStart > 30f)
                {
                    Debug.Log("请求超时");
                    textsInMemery.Remove(texID);
                    yield return null;
                    yield break;
                }
            }
            Texture2D tex = new Texture2D(textsInMemery[texID].width, textsInMemery[texID].height,
                TextureFormat.RGB24, true);
            tex.LoadImage(textsInMemery[texID].bytes);
            yield return tex;
        }
        else
        {
            // Uses the same in-flight marking and caching as the ID overload, in the same
            // dictionary.
            textsInMemery.Add(texID, null);
            WWW www = new WWW(texUrl);
            while (!www.isDone)
            {
                yield return Message_Deal.IEwaitForEndOfFrame;
            }
            if (www.isDone && www.error == null)
            {
                Texture2D sizeTex = www.texture;
                textsInMemery[texID] = new MyTex(www.bytes, sizeTex.width, sizeTex.height);
                UnityEngine.Object.Destroy(sizeTex);
                www.Dispose();
                Texture2D tex = new Texture2D(textsInMemery[texID].width, textsInMemery[texID].height,
                    TextureFormat.RGB24, true);
                tex.LoadImage(textsInMemery[texID].bytes);
                yield return tex;
            }
            else
            {
                Debug.Log("下载错误");
                textsInMemery.Remove(texID);
                yield return null;
                yield break;
            }
        }
    }
}
