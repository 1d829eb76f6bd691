// The shop server's catalogue: goods lists by category, keyword, colour, brand and recommendation, brands, goods details,
// the plans of template rooms and saved orders, a user's favourites, thumbnails and the goods' model bundles.
// Goods (data/goods.json), brands (data/brands.json) and the plans of template rooms (data/templates.json) are its own data; a
// good's model is a plain view (data/models/<model>.json, the format of the program's Resources) that is encrypted
// when served, with AES (ECB, PKCS7) under the key text of data/bundle_key.txt, the key the program holds in CommData.key.
// Paged lists answer with an object: the items under "0", "1", ... and, last, the paging member.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    const int GoodsPerPage = 8, BrandsPerPage = 6, FavoritesPerPage = 6;

    /// <summary>Fields of a goods row that are the server's own (how it files the good), not part of what it answers.</summary>
    static readonly string[] ServerFields = { "cid", "bid", "color", "commend", "model", "item", "package_file", "profile" };

    /// <summary>The last value of a query parameter (a url may carry curpage twice), or null.</summary>
    static string Last(NameValueCollection query, string name)
    {
        string[] values = query.GetValues(name);
        return values == null ? null : values[values.Length - 1];
    }

    static int PageOf(NameValueCollection query)
    {
        return int.TryParse(Last(query, "curpage"), out int page) && page > 0 ? page : 1;
    }

    /// <summary>One page of rows as the paged object; the paging member is page_count or extend_data.page_total.</summary>
    static JObject Paged(IEnumerable<JToken> rows, int page, int perPage, bool extendData)
    {
        List<JToken> all = rows.ToList();
        int total = (all.Count + perPage - 1) / perPage;
        var data = new JObject();
        int n = 0;
        foreach (JToken row in all.Skip((page - 1) * perPage).Take(perPage)) data[(n++).ToString()] = row;
        if (extendData) data["extend_data"] = new JObject { ["page_total"] = total };
        else data["page_count"] = total;
        return Ok(data);
    }

    string Thumb(string id) { return BaseUrl + "thumbs/" + id + ".png"; }

    /// <summary>A goods row as the lists give it.</summary>
    JObject GoodsRow(JToken g)
    {
        var row = new JObject();
        foreach (string f in new[] { "goods_id", "name", "goods_no", "sale", "grade", "sell_price", "layer" }) row[f] = g[f];
        // A hard-decoration good's list row carries its size (a tile's) and section profile (a trim line's).
        foreach (string f in new[] { "size", "package" }) if (g[f] != null) row[f] = g[f];
        row["img"] = Thumb((string)g["goods_id"]);
        return row;
    }

    [Action("getGoodsByCate")]
    JObject GoodsByCate(NameValueCollection query, NameValueCollection form)
    {
        string cid = Last(query, "cid");
        return Paged(Variants(Data("goods").Where(g => InCategory(g, cid)).Select(GoodsRow), Data("goods")), PageOf(query), GoodsPerPage, false);
    }

    /// <summary>Goods by keyword (search[keywords]), colour, brand (bid), category (cid) and recommendation (commend_id). The
    /// list panel sends the category it shows as bid until a brand is chosen, so bid takes a brand or a category.</summary>
    [Action("getGoodsList")]
    JObject GoodsList(NameValueCollection query, NameValueCollection form)
    {
        string keywords = Last(query, "search[keywords]"), bid = Last(query, "bid");
        var rows = Data("goods").Where(g => Named(g, keywords) && Matches(g, "color", Last(query, "color")) && (Matches(g, "bid", bid) || Matches(g, "cid", bid))
            && (Last(query, "cid") == null || InCategory(g, Last(query, "cid"))) && Matches(g, "commend", Last(query, "commend_id")));
        return Paged(Variants(rows.Select(GoodsRow), Data("goods")), PageOf(query), GoodsPerPage, true);
    }

    /// <summary>A good's details: its own fields, its thumbnail and, for a good with a model, the url of its bundle (pc; a material's: its picture).</summary>
    [Action("getGoodsInfo")]
    JObject GoodsInfo(NameValueCollection query, NameValueCollection form)
    {
        string id = Last(query, "goods_id");
        JToken good = Data("goods").FirstOrDefault(g => (string)g["goods_id"] == id);
        if (good == null) return Fail("商品不存在");
        var info = new JObject();
        foreach (JProperty p in ((JObject)good).Properties().Where(p => !ServerFields.Contains(p.Name))) info[p.Name] = p.Value;
        info["id"] = id;
        info["category_id"] = good["cid"] ?? "";
        info["brand_id"] = good["bid"] ?? "";
        info["img"] = Thumb(id);
        info["package"] = Package(good);
        if (good["model"] != null)
        {
            info["pc"] = BaseUrl + "bundles/" + id;
            info["may"] = "1";
        }
        else if ((string)good["layer"] == "0")
        {
            // A material (a tile, floor or wallpaper): pc is its picture, and may "0" says it is no model.
            info["pc"] = BaseUrl + (string)good["img"];
            info["may"] = "0";
        }
        return Ok(info);
    }

    /// <summary>Brands, by brand category (cid, the ids of getBrandCategory) and keyword.</summary>
    [Action("brand_list")]
    JObject BrandList(NameValueCollection query, NameValueCollection form)
    {
        string keywords = Last(query, "search[keywords]");
        var rows = Data("brands").Where(b => Matches(b, "category", Last(query, "cid")) && Named(b, keywords))
            .Select(b => new JObject { ["id"] = b["id"], ["name"] = b["name"], ["logo"] = Thumb((string)b["id"]) });
        return Paged(rows, PageOf(query), BrandsPerPage, true);
    }

    /// <summary>The plan of a saved order or of a template room: its detail and the goods placed in it.</summary>
    [Action("getOrderDetail")]
    JObject PlanDetail(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(Last(query, "token")), oid = Last(query, "oid");
        if (uid == null) return Fail("请先登录");
        JToken plan = State("orders").FirstOrDefault(o => (string)o["id"] == oid && (string)o["uid"] == uid)
            ?? Data("templates").FirstOrDefault(t => (string)t["id"] == oid);
        if (plan == null) return Fail("方案不存在");
        JToken detail = plan["order_detail"];
        return Ok(new JObject
        {
            ["id"] = oid,
            ["user_id"] = plan["uid"] ?? uid,
            ["order_detail"] = detail.Type == JTokenType.String ? detail : detail.ToString(Newtonsoft.Json.Formatting.None),
            ["goods_info"] = new JArray((plan["goods_info"] ?? new JArray()).Select(g => new JObject
            {
                ["goods_id"] = g["goods_id"],
                ["goods_detail"] = g["goods_detail"].Type == JTokenType.String ? g["goods_detail"] : g["goods_detail"].ToString(Newtonsoft.Json.Formatting.None),
            })),
            ["design_info"] = Designs(oid, plan),
            ["floor_info"] = KeptForOrder("floors", oid),
        });
    }

    [Action("inFavorite")]
    JObject AddFavorite(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(Last(query, "token")), rid = Last(query, "rid");
        if (uid == null) return Fail("请先登录");
        if (!Data("goods").Any(g => (string)g["goods_id"] == rid)) return Fail("商品不存在");
        JArray rows = State("favorites");
        if (rows.Any(f => (string)f["uid"] == uid && (string)f["rid"] == rid)) return Fail("已收藏");
        rows.Add(new JObject { ["uid"] = uid, ["rid"] = rid });
        Save("favorites", rows);
        return Ok("收藏成功");
    }

    [Action("getFavoriteData")]
    JObject Favorites(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(Last(query, "token"));
        if (uid == null) return Fail("请先登录");
        var rows = State("favorites").Where(f => (string)f["uid"] == uid).Reverse()
            .Select(f => new JObject { ["rid"] = f["rid"], ["img"] = Thumb((string)f["rid"]) });
        return Paged(rows, PageOf(query), FavoritesPerPage, false);
    }

    /// <summary>The files that are not actions: thumbnails (the blank placeholder) and goods' model bundles; null for other paths.</summary>
    byte[] Asset(string path)
    {
        if (path.StartsWith("thumbs/")) return File.ReadAllBytes(Path.Combine(dataDir, "files", "blank.png"));
        if (!path.StartsWith("bundles/")) return null;
        string id = Path.GetFileName(path);
        JToken good = Data("goods").FirstOrDefault(g => (string)g["goods_id"] == id && g["model"] != null);
        string view = good == null ? null : Path.Combine(dataDir, "models", Path.GetFileName((string)good["model"]) + ".json");
        return view != null && File.Exists(view) ? Encrypt(File.ReadAllBytes(view)) : null;
    }

    /// <summary>AES, ECB mode, PKCS7 padding; the key is the UTF-8 bytes of the key text, zero-padded to 16, 24 or 32 bytes.</summary>
    byte[] Encrypt(byte[] plain)
    {
        byte[] raw = Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(dataDir, "bundle_key.txt")).Trim());
        byte[] key = new byte[raw.Length <= 16 ? 16 : raw.Length <= 24 ? 24 : 32];
        Array.Copy(raw, key, Math.Min(raw.Length, key.Length));
        using (Aes aes = Aes.Create())
        {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            using (ICryptoTransform enc = aes.CreateEncryptor()) return enc.TransformFinalBlock(plain, 0, plain.Length);
        }
    }
}
