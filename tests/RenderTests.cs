/*
 * Runs the Player as a separate process through PlayerSession, with a ShopProcess serving it. Each
 * test seeds the shop's state files (orders, renders) before the Player logs in. It then sends UI
 * commands (click, set, key, mouse, frames) and reads back the object tree and the where and color
 * replies. All but one test go through InASavedPlan, which writes Plan as the saved orders and
 * restores it. Light and house objects are checked while a render runs and again once it reaches
 * the list, because finishing a render undoes its scene changes. Uploads are checked in the shop's
 * renders file and files folder, where JpegSize reads the image size.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Renders and lighting, on a saved plan with a lamp: the render panel and its settings, the render list and
/// the order's renders on the shop-server replacement, the render lights, the lamps' lights and the lighting bridge.
/// </summary>
public class RenderTests
{
    /// <summary>
    /// Panel and Settings end in a slash, so child names are appended directly. Grid is the side
    /// panel's list of renders.
    /// </summary>
    const string Panel = "Canvas/UIComm/xuanran/xuanranPanel/", Settings = "Canvas/UIRender/bg/", Grid = Panel + "scrollRect/gridLayoutContent";

    /// <summary>Plan 801 of the first user, as the server keeps saved plans: a 5 m by 4 m room, a sofa, a tea table and a floor lamp (layer 63).</summary>
    static readonly string Plan = "[{\"id\":\"801\",\"uid\":\"1\",\"name\":\"我的客厅\",\"order_img\":\"files/blank.png\",\"order_detail\":{\"FloorLayer1\":{\"wallheight\":\"2.8\",\"walls\":{"
        + "\"e0\":{\"p1x\":0,\"p1z\":0,\"p2x\":5,\"p2z\":0,\"width\":0.24},\"e1\":{\"p1x\":5,\"p1z\":0,\"p2x\":5,\"p2z\":4,\"width\":0.24},"
        + "\"e2\":{\"p1x\":5,\"p1z\":4,\"p2x\":0,\"p2z\":4,\"width\":0.24},\"e3\":{\"p1x\":0,\"p1z\":4,\"p2x\":0,\"p2z\":0,\"width\":0.24}}}},\"goods_info\":["
        + Good("1001", 2.5, 1) + "," + Good("1003", 2.5, 2) + "," + Good("1006", 4, 3) + "]}]";

    static string Good(string id, double x, double z)
    {
        // One goods entry with a single placement at (x, 0, z) on FloorLayer1, unrotated and at
        // scale 1. Plan uses it for 1001 at (2.5, 1), 1003 at (2.5, 2) and the lamp 1006 at (4,
        // 3).
        return "{\"goods_id\":\"" + id + "\",\"goods_detail\":[{\"px\":" + x + ",\"py\":0,\"pz\":" + z
            + ",\"rx\":0,\"ry\":0,\"rz\":0,\"sx\":1,\"sy\":1,\"sz\":1,\"type\":\"1\",\"FloorLayer\":\"FloorLayer1\"}]}";
    }

    /// <summary>Logs in and restores plan 801 from the welcome panel's list (a restored plan has its order: it is saved), then waits for its room and lamp.</summary>
    static PlayerSession InASavedPlan(ShopProcess shop)
    {
        // The orders file is written before the Player logs in, so the list it shows holds plan
        // 801.
        File.WriteAllText(shop.StateFile("orders"), Plan);
        PlayerSession player = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(player, "801  button");
        player.Send("click Canvas/UIWelcomePanel/list/content/801");
        // The test waits for both the lamp's light under Model and the room's floor under ROOT, so
        // no caller acts on a half-built plan.
        player.WaitForTree("Model", "TheLight");
        player.WaitForTree("ROOT", "Room0_Floor");
        return player;
    }

    /// <summary>Opens the render side panel and, from it, the render settings.</summary>
    static void OpenSettings(PlayerSession player)
    {
        // The toolbar button opens the side panel and its RenderEffectTexture entry opens the
        // settings window. The window is ready once its render button shows in the tree.
        player.Send("click Canvas/UIComm/xuanran/xuanran_Btn/Image");
        player.Send("click " + Panel + "RenderEffectTexture");
        player.WaitForTree("Canvas/UIRender", "render  button");
    }

    /// <summary>Width and height of a JPEG (its start-of-frame segment).</summary>
    static string JpegSize(byte[] b)
    {
        // The segment walk starts at offset 2, just past the start-of-image marker. Each segment
        // is FF, a marker byte and a big-endian length that counts its own two bytes, so the next
        // segment starts at i + 2 + length. The walk stops at a start-of-frame marker C0 to C2. In
        // that segment height is at i+5..6 and width at i+7..8, and the result is width x height,
        // such as 1600x1200.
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
            // Eye height 1.5, tilt 10 and field of view 45 place the render camera at the 5 by 4
            // room's centre (2.5, 2), raised to 1.5 and pitched 10 degrees. The fov field echoes
            // 45.00.
            player.Send("set " + Settings + "camera/visualHeight 1.5");
            player.Send("set " + Settings + "camera/angle/Slider 10");
            player.Send("set " + Settings + "camera/fov/Slider 45");
            Assert.Contains("InputField  input \"45.00\"", player.Tree(Settings + "camera/fov"));
            Assert.Matches(@"RendCamera at \(2\.5, 1\.5, 2\) rotation \(10, 0, 0\) .* fov 45", player.Where("RendCam(Clone)/RendCamera"));
            player.Send("click " + Settings + "tabs/xuanran");
            // The render tab picks quality, size option 2 and light option 1. Size option 2 is
            // checked below as a 1600x1200 image.
            player.Send("click " + Settings + "xuanran/quality/poto");
            player.Send("click " + Settings + "xuanran/potoSize/2");
            player.Send("click " + Settings + "xuanran/light/1");
            player.Send("click " + Settings + "xuanran/render");

            // The list gains the uploaded file's address on the local shop. Once the render is in
            // the list the settings window is closed, and the shop holds the render for order 801
            // with type 1.
            string list = player.WaitForTree(Grid, "files/render_1.jpg");
            Assert.Matches(@"http://127\.0\.0\.1:\d+/files/render_1\.jpg  rawimage .*, button", list);
            Assert.DoesNotContain("UIRender", player.Until("Canvas", t => !t.Contains("UIRender")));
            string renders = File.ReadAllText(shop.StateFile("renders"));
            Assert.Contains("\"order_id\": \"801\"", renders);
            Assert.Contains("\"type\": \"1\"", renders);
            Assert.Equal("1600x1200", JpegSize(File.ReadAllBytes(Path.Combine(shop.StateFolder, "files", "render_1.jpg"))));
            // Any exception the Player logged during the whole session fails the test.
            Assert.DoesNotContain("Exception", player.Output);
        }
    }

    [Fact]
    public void AnUnsavedPlanIsNotRenderedButAskedToBeSavedFirst()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            HouseDrawingTests.Settle(player, "暂无户型图");
            player.Send("click Canvas/UIMain/bg/tags/Toggle1");
            player.WaitForTree("Canvas/UIMain/bg/panel/panel_1/list", "901  button");
            // Template room 901 builds a plan but no order, so the render entry shows a tip
            // instead of opening UIRender.
            player.Send("click Canvas/UIMain/bg/panel/panel_1/list/content/901"); // a template room: a plan, but no order of the user's
            player.WaitForTree("ROOT", "Room0_Floor");
            player.Send("click Canvas/UIComm/xuanran/xuanran_Btn/Image");
            player.Send("click " + Panel + "RenderEffectTexture");
            Assert.Contains("未保存场景无法渲染", player.Tree("Canvas/UICommonTips"));
            Assert.DoesNotContain("UIRender", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void TheGalleryListsTheOrdersRendersFromTheServerAndShowsOneLarge()
    {
        using (var shop = new ShopProcess())
        {
            // Two renders belong to order 801 and one to order 900. Only the 801 ones may appear,
            // with render2 listed above render1.
            File.WriteAllText(shop.StateFile("renders"), "[{\"id\":\"1\",\"order_id\":\"801\",\"type\":\"1\",\"image\":\"files/render1.png\"},"
                + "{\"id\":\"2\",\"order_id\":\"801\",\"type\":\"0\",\"image\":\"files/render2.png\"},{\"id\":\"3\",\"order_id\":\"900\",\"type\":\"1\",\"image\":\"files/other.png\"}]");
            using (var player = InASavedPlan(shop))
            {
                player.Send("click Canvas/UIComm/xuanran/xuanran_Btn/Image");
                string list = player.WaitForTree(Grid, "render1.png  rawimage");
                Assert.Matches(@"render2\.png  rawimage .*\n(.*\n)*.*render1\.png  rawimage", list.Replace("\r", ""));
                Assert.DoesNotContain("other.png", list);
                // render1's address is taken from the list so that the large view can be checked
                // to show the same image.
                string item = Regex.Match(list, @"http[^\s""]+render1\.png").Value;
                // With render2 listed first, #1 is render1 here. It opens in the large view, and
                // the view's close button leaves bigTex inactive.
                player.Send("click " + Grid + "/#1");
                Assert.Contains("RawImage  rawimage " + item, player.Tree("Canvas/bigTex(Clone)"));
                player.Send("click Canvas/bigTex(Clone)/RawImage/Button");
                Assert.Contains("bigTex(Clone) (inactive)", player.WaitForTree("Canvas", "bigTex(Clone) (inactive)"));
                // #0 is render2, of type 0. It does not open the large view but opens the panorama
                // page for render id 2 of order 801.
                player.Send("click " + Grid + "/#0");
                Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=panorama&id=2&order=801"));
            }
        }
    }

    [Fact]
    public void A360RenderLightsItsRoomWithTheRenderLightsAndClearsThemAfter()
    {
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            OpenSettings(player);
            // While the 360 render runs, LRenderSolution holds a directional light facing straight
            // down and a point light at the room centre (2.5, 2). The point light sits at 2.85,
            // just above the 2.8 m walls, and the scene's own Directional Light is off.
            player.Send("click " + Settings + "xuanran/view/360");
            player.Send("click " + Settings + "xuanran/light/2");
            player.Send("click " + Settings + "xuanran/render");
            Assert.Matches(@"DefualtLight at .* rotation \(90, 0, 0\) .* light Directional intensity 0\.6", player.Where("Lights/LRenderSolution/DefualtLight"));
            Assert.Matches(@"PointLight at \(2\.5, 2\.85, 2\) .* light Point intensity 1\.6 range \S+ color RGBA\(0\.98, 0\.88, 0\.63, 1\)", player.Where("Lights/LRenderSolution/PointLight"));
            Assert.Contains("light Directional off", player.Where("Directional Light"));

            // This render gets 60 s instead of the default 20. Afterwards the render lights are
            // gone and the sun is on again. The upload is type 0 and the image is 4096 by 2048,
            // twice as wide as high.
            player.WaitForTree(Grid, "files/render_1.jpg", 60);
            Assert.DoesNotContain("LRenderSolution", player.Until("Lights", t => !t.Contains("LRenderSolution")));
            Assert.DoesNotContain(" off ", player.Where("Directional Light"));
            Assert.Contains("\"type\": \"0\"", File.ReadAllText(shop.StateFile("renders")));
            Assert.Equal("4096x2048", JpegSize(File.ReadAllBytes(Path.Combine(shop.StateFolder, "files", "render_1.jpg"))));
        }
    }

    [Fact]
    public void LampsFromTheCatalogueGetLightsThatARenderTurnsOnAndOff()
    {
        const string Goods = "Canvas/UIMain/bg/panel/UICommSliderPanel/Scroll/Viewport/Content";
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            player.Send("click Canvas/UIMain/bg/tags/Toggle2");
            player.WaitForTree(Goods, "1008");
            // The pointer is put at screen (960, 540) before item 1006 is clicked, which places a
            // second lamp; the model then holds two TheLight objects.
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "/1006");
            string model = player.Until("Model", t => Regex.Matches(t, "TheLight").Count == 2);
            MatchCollection lamps = Regex.Matches(model, @"\S+&1006");
            string placed = lamps[lamps.Count - 1].Value; // the restored lamp comes first
            string lamp = "Model/" + placed + "/TheLight";
            // A lamp's light rests at height 1 with intensity 0, range 0 and black until a render
            // turns it on.
            Assert.Matches(@"TheLight at \(\S+, 1, \S+\) .* light Point intensity 0 range 0 color RGBA\(0, 0, 0, 1\)", player.Where(lamp));
            // With both lamps deleted, the lamp placed again still gets its light.
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            // In the 3D view each lamp is picked by clicking its light and then deleted. The
            // restored lamp, placed at (4, 0, 3), has its light at (4, 1, 3).
            player.Send("frames 30");
            foreach (string at in new[] { "4 1 3", lamp }) // the restored lamp's light, then the placed one's
            {
                ClosetTests.Click(player, at);
                player.Send("frames 8");
                player.Send("click Canvas/UIComm/ProductTool/Del");
            }
            // With no &1006 object left, the lamp placed next must still get its own resting
            // light.
            Assert.DoesNotContain("&1006", player.Tree("Model"));
            player.Send("mouse 960 600");
            player.Send("click " + Goods + "/1006");
            placed = Regex.Match(player.WaitForTree("Model", "TheLight"), @"\S+&1006").Value;
            lamp = "Model/" + placed + "/TheLight";
            string glow = "Model/" + placed + "/floorlamp(Clone)(Clone)/lightglow_shijia";
            Assert.Matches(@"TheLight at \(\S+, 1, \S+\) .* light Point intensity 0 range 0 color RGBA\(0, 0, 0, 1\)", player.Where(lamp));

            OpenSettings(player);
            player.Send("click " + Settings + "xuanran/render");
            // During the render the light is on at 0.8 with range 3. The glow's emission is the
            // light colour times 1.2: 1×1.2 = 1.2, 0.9×1.2 = 1.08, 0.75×1.2 = 0.9.
            Assert.Matches(@"light Point intensity 0\.8 range 3 color RGBA\(1, 0\.9, 0\.75, 1\)", player.Where(lamp));
            Assert.Contains("_EmissionColor 1.2 1.08 0.9 1", player.Ask("color " + glow + " _EmissionColor"));
            // Once the render reaches the list, both the light and the glow's emission are back to
            // zero and black.
            player.WaitForTree(Grid, "files/render_1.jpg");
            Assert.Matches(@"light Point intensity 0 range 0 color RGBA\(0, 0, 0, 1\)", player.Where(lamp));
            Assert.Contains("_EmissionColor 0 0 0 1", player.Ask("color " + glow + " _EmissionColor"));
        }
    }

    [Fact]
    public void RenderModeSetsProbesRoofShellAndSunAndRestoresThem()
    {
        const string House = "ROOT/House3D";
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            OpenSettings(player);
            player.Send("click " + Settings + "xuanran/render");
            // Rendering turns the sun to pitch 40 and intensity 1, and adds a reflection probe and
            // a shell object under the house.
            Assert.Contains("rotation (40, 0, 0) scale (1, 1, 1) light Directional intensity 1 ", player.Where("Directional Light"));
            string house = player.Tree(House);
            Assert.Contains("  ReflectionParent\n    reflection(Clone)", house.Replace("\r", ""));
            Assert.Contains("  OutDevObjParent\n    outDevObj  mesh", house.Replace("\r", ""));
            // The area light sits at the room centre at 1.4, half the 2.8 m wall height. The shell
            // is at 2.9, 0.1 above the walls.
            Assert.Matches(@"roomAreaLight at \(2\.5, 1\.4, 2\) .* light Directional intensity 0\.1", player.Where(House + "/AreaLightParent/roomAreaLight"));
            Assert.Matches(@"outDevObj at \(2\.5, 2\.9, 2\)", player.Where(House + "/OutDevObjParent/outDevObj"));

            player.WaitForTree(Grid, "files/render_1.jpg");
            // When the render is done the probe, shell and area light are removed, and the sun
            // goes back to pitch 0 and intensity 0.5.
            house = player.Until(House, t => !t.Contains("reflection(Clone)"));
            Assert.DoesNotContain("outDevObj", house);
            Assert.DoesNotContain("roomAreaLight", house);
            Assert.Contains("rotation (0, 0, 0) scale (1, 1, 1) light Directional intensity 0.5 ", player.Where("Directional Light"));
        }
    }

    /// <summary>Starts the VR render (the toolbar's vr module) and checks that it set the sun for the render.</summary>
    static void StartVRRender(PlayerSession player)
    {
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/vr");
        // The sun at pitch 40 and intensity 1 is the render sun seen in the render-mode test, so
        // it shows the render's setup has run.
        Assert.Contains("rotation (40, 0, 0) scale (1, 1, 1) light Directional intensity 1 ", player.Where("Directional Light"));
    }

    [Fact]
    public void ATripleClickOnTheHiddenControlAbortsARender()
    {
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            StartVRRender(player);
            player.Send("click Canvas/UIComm/renderTest/abort");
            player.Send("click Canvas/UIComm/renderTest/abort");
            // After two clicks the render is still running, with the sun at intensity 1. The third
            // click hides renderTest and restores the sun.
            Assert.Contains("intensity 1 ", player.Where("Directional Light"));
            player.Send("click Canvas/UIComm/renderTest/abort");
            Assert.Contains("renderTest (inactive)", player.Tree("Canvas/UIComm/renderTest"));
            Assert.Contains("rotation (0, 0, 0) scale (1, 1, 1) light Directional intensity 0.5 ", player.Where("Directional Light"));
        }
    }

    [Fact]
    public void EscClosesTheLargeRenderAndEndsAVRRender()
    {
        using (var shop = new ShopProcess())
        {
            File.WriteAllText(shop.StateFile("renders"), "[{\"id\":\"1\",\"order_id\":\"801\",\"type\":\"1\",\"image\":\"files/render1.png\"}]");
            using (var player = InASavedPlan(shop))
            {
                player.Send("click Canvas/UIComm/xuanran/xuanran_Btn/Image");
                player.WaitForTree(Grid, "render1.png  rawimage");
                player.Send("click " + Grid + "/#0");
                // A tree line of bigTex(Clone) followed directly by a newline, without (inactive),
                // shows the large view open.
                Assert.Contains("bigTex(Clone)\n", player.Tree("Canvas").Replace("\r", ""));
                player.Send("key Escape");
                player.WaitForTree("Canvas", "bigTex(Clone) (inactive)");

                StartVRRender(player);
                // During a VR render, Escape ends it and the sun is restored at once.
                player.Send("key Escape");
                Assert.Contains("rotation (0, 0, 0) scale (1, 1, 1) light Directional intensity 0.5 ", player.Where("Directional Light"));
            }
        }
    }

    [Fact]
    public void TheRenderSettingsOpenTheLightingAndCustomLightSourcePanels()
    {
        using (var shop = new ShopProcess())
        using (var player = InASavedPlan(shop))
        {
            OpenSettings(player);
            // Light option 5 opens UILlighting, and its close button takes the panel off the
            // Canvas.
            player.Send("click " + Settings + "xuanran/light/5");
            Assert.Contains("closeBtn  button", player.Tree("Canvas/UILlighting"));
            player.Send("click Canvas/UILlighting/panel/closeBtn");
            Assert.DoesNotContain("UILlighting", player.Until("Canvas", t => !t.Contains("UILlighting")));

            player.Send("click " + Settings + "xuanran/customLighting");
            const string Custom = "Canvas/UICustomLightSource/panel/";
            player.Send("click " + Custom + "template/Toggle1");
            player.Send("click " + Custom + "base/Toggle1");
            player.Send("click " + Custom + "ies/Toggle6");
            player.Send("click " + Custom + "sunTogg");
            // The template, base, IES and sun toggles write their choices to the Player's output,
            // where WaitFor finds them.
            Assert.True(player.WaitFor("暖光1") && player.WaitFor("点光源") && player.WaitFor("筒灯1") && player.WaitFor("阳光是开启还是关闭的状态True"));
            player.Send("click " + Custom + "sunSettingBtn");
            Assert.Contains("阳光设置", player.Tree("Canvas/UISunSetting"));
            player.Send("click Canvas/UISunSetting/panel/closeBtn");
            Assert.DoesNotContain("UISunSetting", player.Until("Canvas", t => !t.Contains("UISunSetting")));
            player.Send("click " + Custom + "closeBtn");
            Assert.DoesNotContain("UICustomLightSource", player.Until("Canvas", t => !t.Contains("UICustomLightSource")));
            // Closing the sun setting and custom light panels leaves the render settings window
            // open.
            Assert.Contains("UIRender", player.Tree("Canvas"));
        }
    }
}
