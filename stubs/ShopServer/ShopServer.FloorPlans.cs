// The floor-plan library's lists: the region tree (province, city, area), the estates found by name a page at a time, and
// an estate's floor plans filtered by layout and area, as the library windows read them.
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    /// <summary>The regions below region pid ("0": the provinces).</summary>
    [Action("getArea")]
    JObject Areas(NameValueCollection query, NameValueCollection form)
    {
        return Ok(new JArray(Data("areas").Where(a => (string)a["pid"] == query["pid"])));
    }

    /// <summary>The estates whose name holds key, pagesize a page; asked by region (province, city, area: the last one
    /// chosen, "0" for none), all the estates of that region.</summary>
    [Action("getVillageList")]
    JObject Villages(NameValueCollection query, NameValueCollection form)
    {
        if (query["province"] != null) return Ok(VillagesIn(query["area"] != "0" ? query["area"] : query["city"] != "0" ? query["city"] : query["province"]));
        var rows = Data("villages").Where(v => ((string)v["village"]).Contains(query["key"] ?? ""));
        int.TryParse(query["curpage"], out int page);
        if (!int.TryParse(query["pagesize"], out int size) || size < 1) size = PageSize;
        return Ok(Paged(rows, page, size));
    }

    /// <summary>An estate's floor plans, of the layout asked ("2居") and within the area asked ("60-70" square metres).</summary>
    [Action("getHouseTypePic")]
    JObject HouseTypes(NameValueCollection query, NameValueCollection form)
    {
        string[] range = (query["acreage"] ?? "").Split('-');
        var rows = Data("house_types").Where(h => (string)h["village_id"] == query["village_id"] && Matches(h, "layout", query["layout"])
            && (range.Length != 2 || (float)h["acreage"] >= float.Parse(range[0]) && (float)h["acreage"] <= float.Parse(range[1]))).ToList();
        if (rows.Count == 0) return Fail("暂无此类户型图");
        return Ok(new JArray(rows.Select(WithImageUrl("img"))));
    }
}
