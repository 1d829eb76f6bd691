// Saved plans: createOrder keeps the plan a client posts (its layout, its goods, its top-view picture) as an order of the
// user (state "orders", the rows that getOrderAll lists and getOrderDetail hands back), a new one or, with the id of one of
// the user's orders, in its place; orderFloor keeps the plan's surface materials (state "floors"), handed back as the
// detail's floor_info. The picture is kept as a file of the state folder (files/order_<id>.jpg). The save window's
// estate list asks for the estates of a region.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    [Action("createOrder")]
    JObject CreateOrder(NameValueCollection query, NameValueCollection form)
    {
        string uid = UidOf(form["token"]);
        if (uid == null) return Fail("请先登录");
        if (string.IsNullOrEmpty(form["name"])) return Fail("请输入户型名称");
        JArray rows = State("orders");
        JToken row = rows.FirstOrDefault(o => (string)o["id"] == form["id"] && (string)o["uid"] == uid);
        string id = (string)row?["id"] ?? (rows.Select(o => int.TryParse((string)o["id"], out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        string img = "files/order_" + id + ".jpg";
        Directory.CreateDirectory(Path.Combine(stateDir, "files"));
        File.WriteAllBytes(Path.Combine(stateDir, img), Convert.FromBase64String(form["order_img"] ?? ""));
        var order = new JObject
        {
            ["id"] = id, ["uid"] = uid, ["name"] = form["name"], ["order_img"] = img,
            ["create_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            ["order_detail"] = form["order_detail"] ?? "{}",
            ["goods_info"] = new JArray((form["buy_info"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Split(new[] { '|' }, 3))
                .Select(p => new JObject { ["goods_id"] = p[0], ["goods_nums"] = p[1], ["goods_detail"] = JArray.Parse(p[2]) })),
        };
        foreach (string key in new[] { "mobile", "accept_name", "room_style_id", "room_type_id", "house_type", "built_area", "village_id" })
            if (form[key] != null) order[key] = Last(form, key); // room_type_id comes twice: the plan's type last
        if (row != null) row.Replace(order); else rows.Add(order);
        Save("orders", rows);
        JObject reply = Ok("保存成功");
        reply["id"] = id;
        return reply;
    }

    /// <summary>Keeps the surface materials of a saved plan: the posted JSON replaces what the order had.</summary>
    [Action("orderFloor")]
    JObject OrderFloor(NameValueCollection query, NameValueCollection form) { return KeepForOrder("floors", form); }

    /// <summary>The estates of a region: those whose area lies in it.</summary>
    JArray VillagesIn(string region)
    {
        var parent = Data("areas").ToDictionary(a => (string)a["area_id"], a => (string)a["pid"]);
        System.Func<string, bool> inRegion = area => { for (; area != null && area != "0"; parent.TryGetValue(area, out area)) if (area == region) return true; return false; };
        return new JArray(Data("villages").Where(v => inRegion((string)v["area"])));
    }
}
