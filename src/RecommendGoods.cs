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
    /// <summary>
    /// Single shared instance; the private constructor prevents others.
    /// </summary>
    public static readonly RecommendGoods instance = new RecommendGoods();

    private GameObject gridContent;
    private int currentID;
    private int m_ID;
    private RecommendGoods() { }

    /// <summary>
    /// -1 keeps the previous start index.
    /// </summary>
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
        // Asking again for the index already shown restarts the list from 0.
        if (m_ID == currentID)
        {
            currentID = 0;
        }

        SystemEvt.StartCoroutineAction.Invoke(instance.DownAndReadJson(currentID));
        m_ID = currentID;
    }
    

    private IEnumerator DownAndReadJson(int k)
    {
        WWW www = new WWW(IUrl.RecommendGoods);
        yield return www;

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

                // The last entry of data is never read because the loop stops at Count - 1.
                // currentID ends at the last index placed.
                for (int i = k; i < productdata.Count - 1; i++)
                {
                    // Stops once every grid slot has a product.
                    if (index == gridContent.transform.childCount)
                    {
                        yield break;
                    }

                    currentID = i;
                    var goods_id = productdata[i]["goods_id"].ToString();
                    var img_url  = productdata[i]["img"].ToString();

                    // 下载图片
                    SystemEvt.StartCoroutineAction.Invoke(DownTexture(index, goods_id, img_url, JsonProducts["data"]));

                    index++;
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
            // i is the grid slot and also indexes data, so the slot's product data is taken from
            // data[i], not from the start index k.
            var tran = gridContent.transform.GetChild(i);
            tran.gameObject.SetActive(true);
            tran.name = goods_id;
            tran.Find("frame").GetComponent<RawImage>().texture = www.texture;

            var m_manager = tran.GetComponent<DownAssetManager>();
            // The asset manager is set up only the first time; later refreshes of this slot keep
            // its earlier jsonData and type.
            if (!m_manager)
            {
                m_manager             = tran.gameObject.AddComponent<DownAssetManager>();
                m_manager.m_ison      = false;
                m_manager.jsonData    = data[i];

                if (ReadJSON.ContainsKey(data[i], "layer"))
                {
                    m_manager.type = data[i]["layer"].ToString();
                }
                else
                {
                    Debug.LogError("中不存在 “layer”关键字");
                }
            }
        }
    }
}
