// The closet and kitchen-cabinet catalogue of the shop server: its category trees (data/closet/categories.json); its goods
// are rows of data/goods.json, with the closet fields the client reads (layer, Placementmethod, Adaptationobject, variable,
// Sizeinterval) and, as the server's own, the cabinet's package (data/closet/<package_file>.json: its boards, sent as the
// JSON text of the good's "package"), a section's profile (a trim line's or countertop edge's points, sent the same way)
// and the item a variant belongs to ("item": the first variant's id; a list shows an item's variants as one row of comma
// lists). The closets of saved plans are kept in state "designs" (the JSON text that orderDesign posts for an order).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    /// <summary>The catalogue trees: the main one, the closet ones and the hard decoration's (its goods are materials).</summary>
    IEnumerable<JToken> CategoryTrees() { return Data("goods_category").Concat(Data("closet/categories")).Concat(Data("hard_category")); }

    /// <summary>The tree under a top-level category as a one-entry list, or null when no tree has that root.</summary>
    JArray CategoryTree(string id)
    {
        JToken root = CategoryTrees().FirstOrDefault(c => (string)c["id"] == id);
        return root == null ? null : new JArray(root);
    }

    /// <summary>Whether a good is filed under the category or under one below it.</summary>
    bool InCategory(JToken good, string cid)
    {
        string own = (string)good["cid"];
        if (own == null || cid == null) return false;
        if (own == cid) return true;
        foreach (JToken top in CategoryTrees())
            foreach (JToken second in top["second"] ?? new JArray())
                foreach (JToken third in second["third"] ?? new JArray())
                    if ((string)third["id"] == own && ((string)second["id"] == cid || (string)top["id"] == cid)) return true;
        return false;
    }

    /// <summary>List rows with the variants of an item folded into its row: goods_id, name, img and goods_no become comma lists, the item's own first.</summary>
    static IEnumerable<JToken> Variants(IEnumerable<JToken> rows, IEnumerable<JToken> goods)
    {
        var itemOf = goods.ToDictionary(g => (string)g["goods_id"], g => (string)g["item"] ?? (string)g["goods_id"]);
        foreach (var group in rows.GroupBy(r => itemOf.TryGetValue((string)r["goods_id"], out string item) ? item : (string)r["goods_id"]))
        {
            var row = (JObject)group.First().DeepClone();
            if (group.Count() > 1)
                foreach (string f in new[] { "goods_id", "name", "img", "goods_no" })
                    row[f] = string.Join(",", group.Select(r => (string)r[f]));
            yield return row;
        }
    }

    /// <summary>A good's package as the client reads it: the JSON text of its cabinet's boards, or of its section's points.</summary>
    string Package(JToken good)
    {
        if (good["package_file"] != null)
            return JToken.Parse(File.ReadAllText(Path.Combine(dataDir, "closet", (string)good["package_file"] + ".json"))).ToString(Formatting.None);
        if (good["profile"] != null)
            return new JArray(good["profile"].Select(p => new JObject { ["x"] = p[0], ["y"] = p[1] })).ToString(Formatting.None);
        return (string)good["package"] ?? "";
    }

    /// <summary>Keeps the closets of a saved plan: the posted JSON replaces what the order had.</summary>
    [Action("orderDesign")]
    JObject OrderDesign(NameValueCollection query, NameValueCollection form) { return KeepForOrder("designs", form); }

    /// <summary>Keeps the posted JSON of a saved plan in a state list, one entry an order, in place of what the order had.</summary>
    JObject KeepForOrder(string state, NameValueCollection form)
    {
        if (UidOf(form["token"]) == null) return Fail("请先登录");
        if (string.IsNullOrEmpty(form["orderId"])) return Fail("方案不存在");
        JArray rows = State(state);
        foreach (JToken old in rows.Where(d => (string)d["orderId"] == form["orderId"]).ToList()) old.Remove();
        rows.Add(new JObject { ["orderId"] = form["orderId"], ["json"] = form["json"] ?? "[]" });
        Save(state, rows);
        return Ok("保存成功");
    }

    /// <summary>What a state list keeps for an order, as entries with the JSON text.</summary>
    JArray KeptForOrder(string state, string orderId)
    {
        return new JArray(State(state).Where(d => (string)d["orderId"] == orderId).Select(d => new JObject { ["json"] = d["json"] }));
    }

    /// <summary>The closets of a plan as its detail gives them (design_info: entries with the JSON text): what was saved for the order, or the plan's own.</summary>
    JArray Designs(string orderId, JToken plan)
    {
        var saved = KeptForOrder("designs", orderId);
        var own = (plan?["design_info"] ?? new JArray()).Select(d => (JToken)new JObject { ["json"] = d["json"].Type == JTokenType.String ? d["json"] : d["json"].ToString(Formatting.None) });
        return new JArray(saved.Concat(own));
    }
}
