/*
 * Fills a grid of product slots from a downloaded recommendation list and pages through it on each
 * call. Recommend locates the grid and TurnNext chooses the start index, then DownAndReadJson
 * fills slots from that index. Each filled slot starts its own DownTexture, which shows the slot
 * once its image arrives. currentID holds the next start index and m_ID the last one used.
 */
using LitJson;
using script.common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 实时更新 推荐商品
/// </summary>
public class RecommendGoods
{
    public static readonly RecommendGoods instance = new RecommendGoods();

    private GameObject gridContent;
    private int currentID;
    private int m_ID;
    private RecommendGoods() { }

    public void Recommend(Transform tran, int m_id = -1)
    {
        if (m_id != -1)
        {
            currentID = m_id;
        }

        gridContent = tran.Find("bg/gridContent").gameObject;
        TurnNext();
    }

    private void TurnNext()
    {
        // Asking again for the start just used restarts from 0. On the first call both are 0, so
        // the list starts at 0.
        if (m_ID == currentID)
        {
            currentID = 0;
        }

        SystemEvt.StartCoroutineAction.Invoke(instance.DownAndReadJson(currentID));
        // m_ID updates at once, but currentID only moves once the download finishes.
        m_ID = currentID;
    }
    

    private IEnumerator DownAndReadJson(int k)
    {
        WWW www = new WWW(IUrl.RecommendGoods);
        yield return www;

        // A failed request or a code other than "200" leaves the grid untouched.
        if (www.isDone && www.error == null)
        {
            var JsonProducts = JsonMapper.ToObject(www.text);

            if (JsonProducts["code"].ToString() == "200")
            {
                var productdata = JsonProducts["data"];
                var index = 0;
                if (gridContent == null)
                {
                    yield break;
                }

                // Every entry of data from k on is read.
                // currentID ends just past the last index placed, wrapping to 0 at the end of data.
                for (int i = k; i < productdata.Count; i++)
                {
                    // Stops once every slot has an entry. With 4 slots, k = 2 and 10 entries,
                    // entries 2–5 are placed and currentID becomes 6.
                    if (index == gridContent.transform.childCount)
                    {
                        yield break;
                    }

                    currentID = (i + 1) % productdata.Count;
                    var goods_id = productdata[i]["goods_id"].ToString();
                    var img_url  = productdata[i]["img"].ToString();

                    // 下载图片
                    SystemEvt.StartCoroutineAction.Invoke(DownTexture(index, goods_id, img_url, JsonProducts["data"]));

                    index++;
                }

                // When the data runs out first (or k is past its end), the remaining slots are
                // hidden.
                for (int j = index; j < gridContent.transform.childCount; j++)
                {
                    gridContent.transform.GetChild(j).gameObject.SetActive(false);
                }
            }
        }
    }

    private IEnumerator DownTexture(int i, string goods_id, string img_url, JsonData data)
    {
        WWW www = new WWW(img_url);
        yield return www;

        if (www.isDone && www.error == null && gridContent != null)
        {
            // i is the grid slot; the slot's product data is the entry of data with this goods_id.
            JsonData item = null;
            for (int n = 0; n < data.Count; n++)
            {
                if (data[n]["goods_id"].ToString() == goods_id)
                {
                    item = data[n];
                    break;
                }
            }

            // Images can finish in any order, so each slot is activated on its own. The slot's
            // name is set to goods_id.
            var tran = gridContent.transform.GetChild(i);
            tran.gameObject.SetActive(true);
            tran.name = goods_id;
            tran.Find("frame").GetComponent<RawImage>().texture = www.texture;

            var m_manager = tran.GetComponent<DownAssetManager>();
            // The asset manager is added only the first time; its jsonData and type follow the
            // product now shown.
            if (!m_manager)
            {
                m_manager             = tran.gameObject.AddComponent<DownAssetManager>();
                m_manager.m_ison      = false;
            }
            m_manager.jsonData    = item;

            // Without a "layer" key the manager keeps its earlier type.
            if (ReadJSON.ContainsKey(item, "layer"))
            {
                m_manager.type = item["layer"].ToString();
            }
            else
            {
                Debug.LogError("中不存在 “layer”关键字");
            }
        }
    }
}
