/*
 * Reads JSON text with Newtonsoft.Json. GetGoodsByCate_Data turns the members of the top-level
 * "data" object into a ProductData list, and GetGoodsInfoByID turns "data" into one GoodsInfoByID.
 * With no "data" key the result is an empty list or a fresh object with null fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JsonDataParser
{
    public static List<ProductData> GetGoodsByCate_Data(string json)
    {
        List<ProductData> p = new List<ProductData>();
        JObject j = JsonConvert.DeserializeObject<JObject>(json);
        IEnumerator<KeyValuePair<string, JToken>> j1 = j.GetEnumerator();

        while (j1.MoveNext())
        {
            if (j1.Current.Key == "data")  // data段key值一个一个的判断
            {
                // The "data" value is parsed again as an object, so it must be a JSON object. Each
                // member except page_count becomes one product, whatever its key, in document
                // order.
                JObject j3 = JsonConvert.DeserializeObject<JObject>(j1.Current.Value.ToString());
                IEnumerator<KeyValuePair<string, JToken>> j4 = j3.GetEnumerator();
                while (j4.MoveNext())
                {
                    if (j4.Current.Key != "page_count")
                    {
                        ProductData r = JsonConvert.DeserializeObject<ProductData>(j4.Current.Value.ToString());
                        p.Add(r);
                    }
                    else if (j4.Current.Key == "page_count")
                    {
                        // page_count goes onto the first product only if one was already read, so
                        // it is dropped when it comes before every product.
                        if (p.Count > 0)
                            p[0].pageCount = j4.Current.Value.ToString();
                    }
                }
            }
        }
        return p;
    }

    public static GoodsInfoByID GetGoodsInfoByID(string json)
    {
        GoodsInfoByID goods = new GoodsInfoByID();
        JObject j = JsonConvert.DeserializeObject<JObject>(json);
        IEnumerator<KeyValuePair<string, JToken>> j1 = j.GetEnumerator();

        while (j1.MoveNext())
        {
            if (j1.Current.Key == "data")
            {
                goods = JsonConvert.DeserializeObject<GoodsInfoByID>(j1.Current.Value.ToString());
            }
        }
        // Without a "data" key this is still the default object created above.
        return goods;
    }
}

/// <summary>
/// Each instance is one list entry, filled by matching JSON member names. The parser sets pageCount
/// on the first entry only, and loadingMark stays 0 unless the JSON has that member.
/// </summary>
public class ProductData
{
    public string goods_id;
    public string name;
    public string goods_no;
    public string comments;
    public string sale;
    public string grade;
    public string img;
    public string sell_price;
    public string store_nums;
    public string seller_id;
    public string pageCount;
    public int loadingMark;
}

public class GoodsInfoByID
{
    public string id;
    public string name;
    public string goods_no;
    public string sell_price;
    public string market_price;
    public string content;
    public string img;
    public string android;
    public string ios;
    public string pc;
    public string web;
    public string store_nums;
    public string grade;
    public string up_time;
    public string weight;
    public string unit;
    public string comments;
    public string spec_arrary;
    public string seller_id;
    public string variable;
    public string may;
    public string layer;
    public int loadingMark;
}
