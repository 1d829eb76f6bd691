/*
 * Holds two unrelated helpers and a record type. PointerEnterExit shows a child while the pointer
 * is over its object and hides it when the pointer leaves. FloorLayerDataMgr rebuilds order data
 * so it also carries other floors: mTogtherHouseData splices each other floor's point data into a
 * JSON object text. mTogtherGoodsData scans RegainHouseMgr.Floor_goods_List for goods placed on
 * another floor and merges one such detail into the matching entry of an order string of
 * id|count|[details] entries joined by ';'. AllLayerInfo carries the found detail from the scan to
 * the merge.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenrovik.EditPloy;
using YiGuiSystem;
using script.common;

public class PointerEnterExit : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Transform m_trans;

    void Start()
    {
        // Find with a plain name searches direct children only, so the hover target is a child
        // named exactly like this object; without one, hovering does nothing.
        m_trans = transform.Find(transform.name);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (m_trans)
        {
            m_trans.gameObject.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (m_trans)
        {
            m_trans.gameObject.SetActive(false);
        }
    }
}

public class FloorLayerDataMgr
{
    /// <summary>  
    /// 这几个室内设计图层的数据怎么弄
    /// 只拼多碎的数据，重复数据不拼，一致数据不拼
    /// </summary>
    public static string mTogtherHouseData(string floorID, string orderOther)
    {
        if (RegainHouseMgr.Floor_hpoint_List.Count == 0)
        {
            return orderOther;
        }
        // orderOther must be a non-empty JSON object text: its last character, the closing brace,
        // is dropped here and restored after the entries are appended.
        orderOther = orderOther.Remove(orderOther.Length - 1);
        var hpointData = RegainHouseMgr.Floor_hpoint_List[0];
        // Only the first list in Floor_hpoint_List is read, and entry i becomes key
        // FloorLayer(i+1). With floorID "2" and three entries, FloorLayer1 and FloorLayer3 are
        // appended and the current floor is skipped.
        for (int i = 0; i < hpointData.Count; i++)
        {
            if (floorID == (i + 1).ToString())
            {
                continue;
            }
            orderOther += "," + '"' + "FloorLayer" + (i + 1) + '"' + ":" + hpointData[i].ToJson();
        }
        orderOther += "}";
        return orderOther;
    }


    public static string mTogtherGoodsData(string floorID, string orderGood)
    {
        // An empty order has no entry to merge other floors' details into.
        if (RegainHouseMgr.Floor_goods_List.Count == 0 || orderGood == string.Empty)
        {
            return orderGood;
        }

        // Keyed by goods_id. A goods id found again on other floors, or twice in one detail list,
        // replaces the earlier entry, so one other-floor detail is merged per good.
        Dictionary<string, AllLayerInfo> dic = new Dictionary<string, AllLayerInfo>();
        for (int i = 0; i < RegainHouseMgr.Floor_goods_List.Count; i++)
        {
            var floorGoods = RegainHouseMgr.Floor_goods_List[i];
            for (int j = 0; j < floorGoods.Count; j++)
            {
                var details = floorGoods[j]["goods_detail"];
                for (int k = 0; k < details.Count; k++)
                {
                    // The text check runs before the key lookup, so details without a FloorLayer
                    // key are skipped; this comparison uses the floorID parameter.
                    if (details[k].ToJson().Contains("FloorLayer") && "FloorLayer" + floorID != details[k]["FloorLayer"].ToString())
                    {
                        string good_id = floorGoods[j]["goods_id"].ToString();
                        AllLayerInfo info = new AllLayerInfo();
                        info.k = k;
                        info.goodsDetail = details;
                        info.num = int.Parse(floorGoods[j]["goods_nums"].ToString());
                        dic[good_id] = info;
                    }
                }
            }
        }
        //因为图层也是从服务器拿到的数据 所以这里做映射对应
        string nstr = string.Empty;

        string[] str = orderGood.Split(';');
        for (int i = 0; i < str.Length; i++)
        {
            string valueStr = string.Empty;
            string valueNum = string.Empty;
            // Each entry must have at least three '|' fields, or s[2] throws
            // IndexOutOfRangeException; in the merge branch s[1] must also parse as an int.
            string[] s = str[i].Split('|');
            string str_a = s[2].Replace("[", string.Empty);
            str_a = str_a.Replace("]", string.Empty);
            AllLayerInfo info = new AllLayerInfo();
            string good_id = s[0];
            if (dic.TryGetValue(good_id, out info))
            {
                string add = string.Empty;
                for (int k = 0; k < info.goodsDetail.Count; k++)
                {
                    // The current floor here comes from OrderMgr.floorID, not the parameter. Each
                    // pass overwrites valueNum, so only the last detail counts: with s[1] "2" and
                    // num 3 it becomes "5" if that detail is on another floor and "3" if it is on
                    // this one. An empty detail list leaves it empty.
                    if (info.goodsDetail[k]["FloorLayer"].ToString() != "FloorLayer" + OrderMgr.floorID)
                    {
                        valueNum = (int.Parse(s[1]) + info.num).ToString();
                    }
                    else
                    {
                        valueNum = info.num.ToString();
                    }
                }
                add = mAddData(orderGood, info.goodsDetail, info.k);
                // Joins the stored detail into the entry's list: "[A]" becomes "[A,", then "[A,B,"
                // from mAddData's trailing comma, then "[A,B" and finally "[A,B]".
                valueStr = s[2].Replace("]", ",");
                valueStr += add;
                valueStr = valueStr.Remove(valueStr.Length - 1);
                valueStr += "]";
                nstr += ";" + good_id + "|" + valueNum + "|" + valueStr;
            }
            else
            {
                valueNum = s[1];
                valueStr = s[2];
                // Unmatched entries keep their id, count and details; the brackets are stripped
                // and added back around the details.
                nstr += ";" + good_id + "|" + valueNum + "|[" + str_a + "]";
            }
        }
        // Strips the leading separator that the loop adds in front of every entry.
        if (nstr.Substring(0, 1) == ";")
        {
            nstr = nstr.Remove(0, 1);
        }
        return nstr;
    }

    /// <summary>
    /// Writes one goods detail as a JSON object whose values are all strings. It copies px through
    /// sz, face, qiangID, type and FloorLayer, and leaves src, layer, width, height, length and the
    /// floorTex fields empty. The text ends with "}," so callers must trim or join that comma. Each
    /// copied key must exist in the detail.
    /// </summary>
    private static string mAddData(string orderGood, JsonData goodsDetail, int k)
    {
        string add_goods_detail = "{" + '"' + "px" + '"' + ':' + '"' + goodsDetail[k]["px"].ToString() + '"' + ','
            + '"' + "py" + '"' + ':' + '"' + goodsDetail[k]["py"].ToString() + '"' + ','
            + '"' + "pz" + '"' + ':' + '"' + goodsDetail[k]["pz"].ToString() + '"' + ','
            + '"' + "rx" + '"' + ':' + '"' + goodsDetail[k]["rx"].ToString() + '"' + ','
            + '"' + "ry" + '"' + ':' + '"' + goodsDetail[k]["ry"].ToString() + '"' + ','
            + '"' + "rz" + '"' + ':' + '"' + goodsDetail[k]["rz"].ToString() + '"' + ','
            + '"' + "sx" + '"' + ':' + '"' + goodsDetail[k]["sx"].ToString() + '"' + ','
            + '"' + "sy" + '"' + ':' + '"' + goodsDetail[k]["sy"].ToString() + '"' + ','
            + '"' + "sz" + '"' + ':' + '"' + goodsDetail[k]["sz"].ToString() + '"' + ','
            + '"' + "src" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "layer" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "face" + '"' + ':' + '"' + goodsDetail[k]["face"].ToString() + '"' + ','
            + '"' + "width" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "height" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "length" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "qiangID" + '"' + ':' + '"' + goodsDetail[k]["qiangID"].ToString() + '"' + ','
            + '"' + "type" + '"' + ':' + '"' + goodsDetail[k]["type"].ToString() + '"' + ','
            + '"' + "floorTexIndex" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "floorTexTiledType" + '"' + ':' + '"' + string.Empty + '"' + ','
            + '"' + "FloorLayer" + '"' + ':' + '"' + goodsDetail[k]["FloorLayer"].ToString() + '"' + '}' + ',';
        return add_goods_detail;
    }

    /// <summary>
    /// bl becomes true only when an entry with good_id is found, and only then is the returned
    /// string rebuilt with the merged detail.
    /// </summary>
    private static string mSample(string orderGood, string good_id, JsonData goodsDetail, int k, string num, ref bool bl)
    {
        //添加代码,满足按楼层进行拼接
        string[] str = orderGood.Split(';');
        string valueStr = string.Empty;
        string valueNum = string.Empty;
        for (int i = 0; i < str.Length; i++)
        {
            string[] s = str[i].Split('|');
            string str_a = s[2].Replace("[", string.Empty);
            str_a = str_a.Replace("]", string.Empty);
            if (good_id == s[0])
            {
                bl = true;
                valueNum = (int.Parse(s[1]) + int.Parse(num)).ToString();
                string add_goods_detail = mAddData(orderGood, goodsDetail, k);

                add_goods_detail = add_goods_detail.Remove(add_goods_detail.Length - 1);

                str_a = str_a + "," + add_goods_detail;
                valueStr = str_a;
                JsonData detailData = JsonMapper.ToObject(valueStr);

                valueNum = (detailData.Count / 10f).ToString();
                break;
            }
            if (i != str.Length - 1)
                orderGood = str[i] + ";";
        }
        if (bl)
        {
            CommonUtils.SetErrorLog("good_id========这里的valueNum值有问题 nstr也有问题" + good_id);

            valueStr = good_id + "|" + valueNum + "|[" + valueStr;
            orderGood = orderGood + valueStr + ']';
        }
        return orderGood;
    }
}
/// <summary>
/// num is the good's goods_nums, goodsDetail is its whole detail list and k is the index of the
/// other-floor detail that gets merged.
/// </summary>
public class AllLayerInfo
{
    public int num;
    public int k;
    public JsonData goodsDetail;
}
