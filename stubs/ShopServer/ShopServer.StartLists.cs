// The shop server's catalogue trees, brand categories, room types and styles, the seller's template rooms and the user's
// saved plans (the orders kept in the state folder), as the Main scene's start reads them.
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    const int PageSize = 10;

    [Action("getGoodsCategory")] JObject GoodsCategory(NameValueCollection query, NameValueCollection form) { return Ok(query["category_id"] == "8" ? Data("hydro_category") : CategoryTree(query["category_id"]) ?? Data("goods_category")); }
    [Action("model_package_category_list")] JObject PackageCategory(NameValueCollection query, NameValueCollection form) { return Ok(Data("model_package_category")); }
    [Action("getBrandCategory")] JObject BrandCategory(NameValueCollection query, NameValueCollection form) { return Ok(Data("brand_category")); }
    [Action("getRoomType")] JObject RoomType(NameValueCollection query, NameValueCollection form) { return Ok(Data("room_types")); }
    [Action("getRoomStyle")] JObject RoomStyle(NameValueCollection query, NameValueCollection form) { return Ok(Data("room_styles")); }

    /// <summary>The seller's template rooms, filtered by room type, style and name keywords (empty filters take all).</summary>
    [Action("getOrderSeller")]
    JObject TemplateRooms(NameValueCollection query, NameValueCollection form)
    {
        var rows = Data("templates").Where(t => Matches(t, "room_type_id", query["room_type_id"]) && Matches(t, "room_style_id", query["room_style_id"])
                                               && Named(t, query["search[keywords]"]));
        return Ok(Paged(rows.Select(WithImageUrl("order_img")), 1));
    }

    /// <summary>The plans the logged-in user saved (state "orders"), newest first, a page at a time.</summary>
    [Action("getOrderAll")]
    JObject SavedPlans(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(query["token"]);
        if (uid == null) return Fail("请先登录");
        var rows = State("orders").Where(o => (string)o["uid"] == uid && Named(o, query["search[keywords]"])).Reverse();
        int.TryParse(query["curpage"], out int page);
        return Ok(Paged(rows.Select(WithImageUrl("order_img")), page));
    }

    static bool Matches(JToken row, string key, string wanted) { return string.IsNullOrEmpty(wanted) || (string)row[key] == wanted; }
    static bool Named(JToken row, string keywords) { return string.IsNullOrEmpty(keywords) || ((string)row["name"] ?? "").Contains(keywords); }

    /// <summary>A copy of the row with its picture (a file of this server) as a full address.</summary>
    System.Func<JToken, JToken> WithImageUrl(string key)
    {
        return row =>
        {
            var r = (JObject)row.DeepClone();
            string img = (string)r[key];
            if (!string.IsNullOrEmpty(img) && !img.StartsWith("http")) r[key] = BaseUrl + img;
            return r;
        };
    }

    /// <summary>A list page as the client reads it: an object of the page's rows ("0", "1" ...) and, last, extend_data.page_total.</summary>
    static JObject Paged(System.Collections.Generic.IEnumerable<JToken> rows, int page, int size = PageSize)
    {
        var all = rows.ToList();
        int total = (all.Count + size - 1) / size;
        page = System.Math.Max(1, page);
        var data = new JObject();
        int i = 0;
        foreach (JToken row in all.Skip((page - 1) * size).Take(size)) data[(i++).ToString()] = row;
        data["extend_data"] = new JObject { ["page_total"] = total };
        return data;
    }
}
