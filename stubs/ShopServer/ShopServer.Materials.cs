// The shop-server actions of the hard-decoration mode's material library: categories, a page of a category, one material's picture.
// (Its goods, the tiles, floors, wallpapers and trim lines with their sizes and section profiles, and the pattern tiles, are rows of
// data/goods.json.) Pictures are the blank placeholder, served under the material's id.
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    const int HardGoodsPerPage = 12;

    string Picture(string id) { return BaseUrl + "files/" + id + ".png"; }

    JObject Materials() { return JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "materials.json"))); }

    [Action("materialCategoryList")]
    JObject MaterialTypes(NameValueCollection query, NameValueCollection form) { return Ok(Materials()["categories"]); }

    /// <summary>A page of a category's materials (cid 0: all), keyed "0", "1" ..., with extend_data.page_total last.</summary>
    [Action("materialList")]
    JObject MaterialList(NameValueCollection query, NameValueCollection form)
    {
        string cid = query["cid"] ?? "0";
        int.TryParse(query["curpage"], out int page);
        var all = Materials()["materials"].Where(m => cid == "0" || (string)m["cid"] == cid).ToList();
        var data = new JObject();
        int i = 0;
        foreach (JToken m in all.Skip((System.Math.Max(page, 1) - 1) * HardGoodsPerPage).Take(HardGoodsPerPage))
            data[(i++).ToString()] = new JObject { ["id"] = m["id"], ["name"] = m["name"], ["image"] = Picture((string)m["id"]) };
        data["extend_data"] = new JObject { ["page_total"] = (all.Count + HardGoodsPerPage - 1) / HardGoodsPerPage };
        return Ok(data);
    }

    [Action("materialDetail")]
    JObject MaterialDetail(NameValueCollection query, NameValueCollection form)
    {
        JToken m = Materials()["materials"].FirstOrDefault(x => (string)x["id"] == query["id"]);
        if (m == null) return Fail("材质不存在");
        return Ok(new JArray(new JObject { ["id"] = m["id"], ["name"] = m["name"], ["image"] = Picture((string)m["id"]) }));
    }
}
