// The renders of a saved plan: the client uploads a render (a base64 JPEG) as the order's render, and the render gallery
// lists the order's renders, newest first, with the address of each image (kept as files/render_ID.jpg of the state folder, served as the saved plans' pictures are).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    [Action("insertOrderImage")]
    JObject InsertOrderImage(NameValueCollection query, NameValueCollection form)
    {
        string order = form["order_id"] ?? query["order_id"];
        if (string.IsNullOrEmpty(order) || !State("orders").Any(o => (string)o["id"] == order)) return Fail("方案不存在");
        byte[] image;
        try { image = Convert.FromBase64String(form["image"] ?? ""); }
        catch (FormatException) { return Fail("图片格式错误"); }
        if (image.Length == 0) return Fail("图片不能为空");
        JArray rows = State("renders");
        string id = (rows.Count + 1).ToString();
        string img = "files/render_" + id + ".jpg";
        Directory.CreateDirectory(Path.Combine(stateDir, "files"));
        File.WriteAllBytes(Path.Combine(stateDir, img), image);
        rows.Add(new JObject { ["id"] = id, ["order_id"] = order, ["name"] = form["name"], ["type"] = form["type"], ["image"] = img });
        Save("renders", rows);
        return Ok("上传成功");
    }

    [Action("orderImageList")]
    JObject OrderImageList(NameValueCollection query, NameValueCollection form)
    {
        var rows = State("renders").Where(r => (string)r["order_id"] == query["order_id"]).Reverse().Select(WithImageUrl("image"));
        return Ok(new JArray(rows));
    }
}
