using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issue 14: renders and lighting, on a saved plan with a lamp: the render panel and its settings, the render list and
/// the order's renders on the shop-server replacement, the render lights, the lamps' lights and the lighting bridge.
/// </summary>
public class RenderTests
{
    const string Panel = "Canvas/UIComm/xuanran/xuanranPanel/", Settings = "Canvas/UIRender/bg/", Grid = Panel + "scrollRect/gridLayoutContent";

    /// <summary>Plan 801 of the first user, as the server keeps saved plans: a 5 m by 4 m room, a sofa, a tea table and a floor lamp (layer 63).</summary>
    static readonly string Plan = "[{\"id\":\"801\",\"uid\":\"1\",\"name\":\"我的客厅\",\"order_img\":\"files/blank.png\",\"order_detail\":{\"FloorLayer1\":{\"wallheight\":\"2.8\",\"walls\":{"
        + "\"e0\":{\"p1x\":0,\"p1z\":0,\"p2x\":5,\"p2z\":0,\"width\":0.24},\"e1\":{\"p1x\":5,\"p1z\":0,\"p2x\":5,\"p2z\":4,\"width\":0.24},"
        + "\"e2\":{\"p1x\":5,\"p1z\":4,\"p2x\":0,\"p2z\":4,\"width\":0.24},\"e3\":{\"p1x\":0,\"p1z\":4,\"p2x\":0,\"p2z\":0,\"width\":0.24}}}},\"goods_info\":["
        + Good("1001", 2.5, 1) + "," + Good("1003", 2.5, 2) + "," + Good("1006", 4, 3) + "]}]";

    static string Good(string id, double x, double z)
    {
        return "{\"goods_id\":\"" + id + "\",\"goods_detail\":[{\"px\":" + x + ",\"py\":0,\"pz\":" + z
            + ",\"rx\":0,\"ry\":0,\"rz\":0,\"sx\":1,\"sy\":1,\"sz\":1,\"type\":\"1\",\"FloorLayer\":\"FloorLayer1\"}]}";
    }

    /// <summary>Logs in and restores plan 801 from the welcome panel's list (a restored plan has its order: it is saved), then waits for its room and lamp.</summary>
    static PlayerSession InASavedPlan(ShopProcess shop)
    {
        File.WriteAllText(shop.StateFile("orders"), Plan);
        PlayerSession player = MainSceneTests.LogIn(shop);
        player.WaitForTree("Canvas/UIWelcomePanel", "801  button");
        // The catalogue's loading opens the welcome panel again as each of its trees ends: it has ended when the side bar
        // stays the same for 60 frames and the loading window is gone.
        string before;
        do
        {
            before = player.Tree("Canvas/UIMain");
            player.Send("frames 60");
        }
        while (player.Tree("Canvas/UIMain") != before || player.Tree("TopCanvas").Contains("UIProgress"));
        player.Send("click Canvas/UIWelcomePanel/list/content/801");
        player.WaitForTree("Model", "TheLight");
        player.WaitForTree("ROOT", "Room0_Floor");
        return player;
    }

    /// <summary>Opens the render side panel and, from it, the render settings.</summary>
    static void OpenSettings(PlayerSession player)
    {
        player.Send("click Canvas/UIComm/xuanran/xuanran_Btn/Image");
        player.Send("click " + Panel + "RenderEffectTexture");
        player.WaitForTree("Canvas/UIRender", "render  button");
    }

    /// <summary>Runs frames until the tree below <paramref name="path"/> passes <paramref name="test"/>; returns that tree (or the last one).</summary>
    static string Until(PlayerSession player, string path, System.Func<string, bool> test)
    {
        string tree = player.Tree(path);
        for (int i = 0; i < 100 && !test(tree); i++)
        {
            player.Send("frames 3");
            tree = player.Tree(path);
        }
        return tree;
    }

    /// <summary>Width and height of a JPEG (its start-of-frame segment).</summary>
    static string JpegSize(byte[] b)
    {
        int i = 2;
        while (b[i + 1] < 0xC0 || b[i + 1] > 0xC2) i += 2 + (b[i + 2] << 8 | b[i + 3]);
        return (b[i + 7] << 8 | b[i + 8]) + "x" + (b[i + 5] << 8 | b[i + 6]);
    }

    [Fact]
    public void ARenderOfTheChosenSizeAndCameraComesIntoTheListAndIsUploadedAsTheOrdersRender()
    {
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            OpenSettings(player);
            player.Send("click " + Settings + "tabs/camera");
            player.Send("set " + Settings + "camera/visualHeight 1.5");
            player.Send("set " + Settings + "camera/angle/Slider 10");
            player.Send("set " + Settings + "camera/fov/Slider 45");
            Assert.Contains("InputField  input \"45.00\"", player.Tree(Settings + "camera/fov"));
            Assert.Matches(@"RendCamera at \(2\.5, 1\.5, 2\) rotation \(10, 0, 0\) .* fov 45", player.Where("RendCam(Clone)/RendCamera"));
            player.Send("click " + Settings + "tabs/xuanran");
            player.Send("click " + Settings + "xuanran/quality/poto");
            player.Send("click " + Settings + "xuanran/potoSize/2");
            player.Send("click " + Settings + "xuanran/light/1");
            player.Send("click " + Settings + "xuanran/render");

            string list = player.WaitForTree(Grid, "renders/1.jpg");
            Assert.Matches(@"http://127\.0\.0\.1:\d+/renders/1\.jpg  rawimage .*, button", list);
            Assert.DoesNotContain("UIRender", Until(player, "Canvas", t => !t.Contains("UIRender")));
            string renders = File.ReadAllText(shop.StateFile("renders"));
            Assert.Contains("\"order_id\": \"801\"", renders);
            Assert.Contains("\"type\": \"1\"", renders);
            Assert.Equal("1600x1200", JpegSize(File.ReadAllBytes(Path.Combine(shop.StateFolder, "renders", "1.jpg"))));
            Assert.DoesNotContain("Exception", player.Output);
        }
    }
}
