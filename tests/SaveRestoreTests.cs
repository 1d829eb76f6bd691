using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Plans saved to the shop server through the toolbar's save button and the save window, listed on the welcome
/// panel and in my records, restored from them, saved again by the timer, and the new scene after a save. The plan is
/// the house-drawing tests' 4 m by 3 m room (plan point (x, z) at pixel (960 + 90x, 540 + 90z)).
/// </summary>
public class SaveRestoreTests
{
    const string Save = "Canvas/UISave/bg/", Frame = "Canvas/UIComm/GongJu/mainFrame/", Doors = "Canvas/UIMain/bg/panel/panel_0/";

    /// <summary>Two rooms (the room split by a wall at x = 2), a door in the south wall and a window in the east wall.</summary>
    static void DrawTwoRoomsWithADoorAndAWindow(PlayerSession player)
    {
        HouseDrawingTests.DrawRoom(player);
        player.Send("click " + Doors + "draw/huaqiang");
        HouseDrawingTests.Click(player, 1140, 542);
        HouseDrawingTests.Click(player, 1141, 808);
        player.Send("key Escape");
        player.Send("key Escape");
        foreach (var dw in new[] { new { button = "dankaimen", x = 1060, y = 565 }, new { button = "juxingchuang", x = 1322, y = 675 } })
        {
            player.Send("click " + Doors + "doorsAndwindows/" + dw.button);
            player.Send("mouse " + (dw.x - 10) + " " + (dw.y - 5));
            player.Send("frames 3");
            player.Send("mouse " + dw.x + " " + dw.y);
            player.Send("frames 3");
            HouseDrawingTests.Click(player, dw.x, dw.y);
        }
    }

    /// <summary>Places good <paramref name="id"/> from the model library where the mouse points on the floor.</summary>
    static void PlaceModel(PlayerSession player, int x, int y, string id = "1006")
    {
        int before = Regex.Matches(player.Tree("Model"), "&" + id).Count;
        CatalogueTests.OpenModelLibrary(player);
        player.Send("mouse " + x + " " + y);
        player.Send("click " + CatalogueTests.Goods + "/" + id);
        for (var watch = Stopwatch.StartNew(); Regex.Matches(player.Tree("Model"), "&" + id).Count == before && watch.Elapsed.TotalSeconds < 20;) player.Send("frames 3");
    }

    /// <summary>Saves through the toolbar's save button and the save window under <paramref name="name"/>.</summary>
    static void SaveAs(PlayerSession player, string name)
    {
        player.Send("click " + Frame + "save_as_btn");
        player.Send("type " + Save + "jibenPanel/InputField " + name);
        player.Send("click " + Save + "sure");
        Assert.Contains("保存成功", player.WaitForTree("TopCanvas", "保存成功"));
    }

    /// <summary>Picks an option of a dropdown once the server's list has filled it.</summary>
    static void Pick(PlayerSession player, string dropdown, string option)
    {
        for (var watch = Stopwatch.StartNew(); !player.Tree(dropdown).Contains("\"" + option + "\"") && watch.Elapsed.TotalSeconds < 20; player.Send("frames 3"))
            player.Send("set " + dropdown + " " + option);
    }

    /// <summary>The orders the server keeps (read again while the server is writing them).</summary>
    static JArray Orders(ShopProcess shop)
    {
        for (int i = 0; ; i++)
            try { return JArray.Parse(File.ReadAllText(shop.StateFile("orders"))); }
            catch (Newtonsoft.Json.JsonReaderException) when (i < 20) { System.Threading.Thread.Sleep(50); }
    }

    [Fact]
    public void APlanIsSavedThroughTheSaveWindowWhichWantsAName()
    {
        using (var shop = new ShopProcess())
        using (var player = HouseDrawingTests.StartDrawing(shop))
        {
            DrawTwoRoomsWithADoorAndAWindow(player);
            PlaceModel(player, 1040, 675);
            player.Send("click " + Frame + "save_as_btn");
            player.Send("click " + Save + "sure");
            Assert.Contains("请输入户型名称", player.Tree("TopCanvas"));
            Assert.Contains("UISave", player.Tree("Canvas"));
            Assert.False(File.Exists(shop.StateFile("orders")));
            player.Send("type " + Save + "jibenPanel/InputField 我家");
            player.Send("key Return");
            player.Send("type " + Save + "jibenPanel/InputField 我的家"); // the name as last typed is saved
            player.Send("type " + Save + "jibenPanel/number 13800000000");
            // The plan tab: style, province and estate from the server's lists.
            player.Send("click " + Save + "tabs/fangan");
            Pick(player, Save + "fanganPanel/roomStyle", "现代");
            player.Send("click " + Save + "fanganPanel/city/provinces/1");
            player.WaitForTree(Save + "fanganPanel/city/sub", "广州市");
            Pick(player, Save + "fanganPanel/choiceEstateBtn", "珠江花园");
            player.Send("click " + Save + "sure");
            Assert.Contains("保存成功", player.WaitForTree("TopCanvas", "保存成功"));
            Assert.DoesNotContain("UISave", player.Tree("Canvas"));
            JToken order = Orders(shop).Single();
            Assert.Equal(new[] { "我的家", "1", "302" }, new[] { "name", "room_style_id", "village_id" }.Select(k => (string)order[k]));
            Assert.Equal(7, JObject.Parse((string)order["order_detail"])["FloorLayer1"]["walls"].Count());
            Assert.Equal(new[] { "1006", "397", "6154" }, order["goods_info"].Select(g => (string)g["goods_id"]).OrderBy(g => g));
        }
    }

    [Fact]
    public void ASavedPlanIsListedInMyRecordsAndOnTheWelcomePanel()
    {
        using (var shop = new ShopProcess())
        {
            using (var player = HouseDrawingTests.StartDrawing(shop))
            {
                HouseDrawingTests.DrawRoom(player);
                SaveAs(player, "小家");
                player.Send("click " + CatalogueTests.Main + "tags/Toggle5");
                Assert.Contains("UserName  text \"小家\"", player.WaitForTree(CatalogueTests.Main + "panel/panel_5/list", "小家"));
            }
            using (var player = MainSceneTests.LogIn(shop))
                Assert.Contains("lab  text \"小家\"", player.WaitForTree("Canvas/UIWelcomePanel/list", "小家"));
        }
    }

    /// <summary>Where the first room's wall and floor, the door, the window, the hole and the lamp are, and how they look
    /// (names that count the doors and models made are left out).</summary>
    static string[] Snapshot(PlayerSession player)
    {
        string doors = player.Tree("ROOT/Door&Window"), models = player.Tree("Model");
        return new[] { "House3D/House0/Room0/walls/Room0wall0", "HouseFloor/Room0_Floor" }.Select(p => "ROOT/" + p)
            .Concat(new[] { "397", "6154", "0" }.Select(id => "ROOT/Door&Window/" + Regex.Match(doors, @"\n  (" + id + @"-\d+)").Groups[1].Value))
            .Concat(new[] { "Model/" + Regex.Match(models, @"\S+&1006").Value, ClosetTests.Parts(player, "单元柜").FirstOrDefault() })
            .Select(p => Regex.Replace(player.Where(p), @"^\S+", "")).ToArray();
    }

    [Fact]
    public void APlanRestoredFromTheWelcomePanelComesBackAsItWasSaved()
    {
        using (var shop = new ShopProcess())
        {
            string[] before;
            using (var player = HouseDrawingTests.StartDrawing(shop))
            {
                DrawTwoRoomsWithADoorAndAWindow(player);
                HouseDrawingTests.Click(player, 1050, 675); // the first click unselects the window
                HouseDrawingTests.Click(player, 1050, 675);
                player.WaitForTree("Canvas/UIRoomPanel", "卧室_2", 60);
                player.Send("click Canvas/UIRoomPanel/m_bg/dropDown/grid/卧室_2");
                player.Send("click Canvas/UITitle/bg/floorSetting");
                player.Send("type Canvas/UIFloorSetting/panel/height 3200");
                player.Send("key Return");
                player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
                player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/YingZhuang");
                player.WaitForTree("Canvas/UIHardFitting", "退出硬装");
                HardDecorationTests.PickGood(player, 1, "70002"); // an 800 mm tile on the first room's floor
                HardDecorationTests.Click(player, 900, 540);
                player.Send("click Canvas/UIHardFitting/panel/closeBtn");
                player.Send("click Canvas/UIComm/GongJu/ViewMode/3D"); // a hole is placed on the plan seen in 3D
                player.Send("frames 20");
                player.Send("click " + Doors + "structure/dongkou");
                player.Send("frames 20");
                player.Send("mouse 746 560");
                player.Send("frames 3");
                player.Send("mouse 745 560");
                player.Send("frames 3");
                HouseDrawingTests.Click(player, 745, 560);
                player.Send("click Canvas/UIComm/GongJu/ViewMode/2D");
                player.Send("frames 20");
                PlaceModel(player, 1040, 675);
                ClosetTests.Module(player, "yigui");
                string unit = ClosetTests.Drop(player, "11001", "单元柜", "3 0.5 0.01"); // a wardrobe against the second room's south wall
                for (var watch = Stopwatch.StartNew(); !player.Where(unit + "/youceban").Contains("texture") && watch.Elapsed.TotalSeconds < 20;)
                    player.Send("frames 3"); // its boards' material has come (saving reads it)
                player.Send("click Canvas/UIYiGUI/closeBtn");
                SaveAs(player, "我的家");
                before = Snapshot(player);
            }
            Assert.Contains(" at (0.06, 1.6, 1.5)", before[0]);
            Assert.Contains("picture \"Room0_Floor_ZhiPu\"", before[1]);
            Assert.DoesNotContain("no object", string.Join("", before));
            using (var player = MainSceneTests.LogIn(shop))
            {
                HouseDrawingTests.Settle(player, "我的家");
                player.Send("click Canvas/UIWelcomePanel/list/content/1");
                // The wait window shows the progress and closes once the house is built; the models and the floor's tiles may still be coming.
                string shown = "", wait = "UIWaitFor";
                for (var watch = Stopwatch.StartNew(); (wait.Contains("UIWaitFor") || !Snapshot(player).SequenceEqual(before)) && watch.Elapsed.TotalSeconds < 30; shown += wait)
                {
                    wait = player.Tree("TopCanvas");
                    player.Send("frames 3");
                }
                Assert.Matches(@"count  text ""\d+/\d+""", shown);
                Assert.Equal(string.Join("|", before), string.Join("|", Snapshot(player)));
                Assert.Contains("name  text \"卧室\"", player.Tree("Canvas/ImportObj"));
                SaveAs(player, "我的家"); // saved again: a board whose picture did not come back keeps its local material
            }
        }
    }

    [Fact]
    public void AFloorsRegionsComeBackWithTheirBorderBandAndOutlineAndAreSavedSoAgain()
    {
        using (var shop = new ShopProcess())
        using (var player = HardDecorationTests.InHardDecoration(shop))
        {
            player.Send("frames 60");
            HardDecorationPart2Tests.EditFloorRegions(player);
            HardDecorationPart2Tests.Draw(player, "rectangle", -1, -0.5f, 1, 0.5f);
            HardDecorationTests.Click(player, 1000, 580); // the rectangle's menu: a border strip round its inside
            player.Send("click Canvas/CommOneTips/bg/btn2");
            HardDecorationTests.Click(player, 1100, 400); // the outer region's menu: a waist band across it
            player.Send("click Canvas/CommOneTips/bg/btn3");
            player.Send("click Canvas/EditorBtn");
            player.Send("click Canvas/UIHardFitting/panel/closeBtn");
            SaveAs(player, "区域");
            player.Send("click " + Frame + "newApartment");
            player.WaitForTree("TopCanvas", "新建场景");
            player.Send("click " + CatalogueTests.Main + "tags/Toggle5");
            player.WaitForTree(CatalogueTests.Main + "panel/panel_5/list", "区域");
            player.Send("click " + CatalogueTests.Main + "panel/panel_5/list/content/1/btn");
            player.WaitForTree("ROOT/HouseFloor/Room0_Floor", "EditRegion_Room0_Floor");
            player.Send("frames 60");
            SaveAs(player, "区域"); // what came back is saved again
            var types = Plan(shop)["EditeRegion"]["Room0_Floor"].Select(p => (string)p["type"]).ToArray();
            Assert.Equal(new[] { "bodaLine", "normal", "outLine", "yaoLine" }, types.Distinct().OrderBy(t => t));
            Assert.DoesNotContain("Exception", player.Output);
        }
    }

    /// <summary>Opens plan 1, kept by the server as the seller's template room 901 (a 5 m by 4 m room with a sofa and a tea
    /// table), from the welcome panel; the plan view looks down on the room's middle.</summary>
    static PlayerSession OpenSavedTemplateRoom(ShopProcess shop, string name, System.Action<JObject> change = null)
    {
        var room = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "templates.json"))).Single(t => (string)t["id"] == "901");
        if (change != null) change((JObject)room["order_detail"]["FloorLayer1"]);
        room["id"] = "1";
        room["uid"] = "1";
        room["name"] = name;
        room["order_detail"] = room["order_detail"].ToString();
        File.WriteAllText(shop.StateFile("orders"), new JArray(room).ToString());
        PlayerSession player = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(player, name);
        player.Send("click Canvas/UIWelcomePanel/list/content/1");
        player.WaitForTree("Model", "&1003");
        return player;
    }

    [Fact]
    public void APlanWithDecorativeLinesOnTwoWallsBringsBothBack()
    {
        using (var shop = new ShopProcess())
        using (var player = OpenSavedTemplateRoom(shop, "线条", floor =>
        {
            floor["ZSXJS"] = new JArray("[{\"x\":0,\"y\":0},{\"x\":0.02,\"y\":0},{\"x\":0.02,\"y\":0.05}]");
            floor["ZSXname"] = new JArray("Room0wall0", "Room0wall2");
            floor["ZSXpx"] = new JArray("0", "0");
            floor["ZSXpy"] = new JArray("0", "0");
            floor["ZSXpz"] = new JArray("1", "-1");
        }))
        {
            foreach (string wall in new[] { "Room0wall0", "Room0wall2" })
                Assert.Contains("mesh", player.Where("ROOT/House3D/House0/Room0/walls/" + wall + "/DecoratingLine_" + wall));
        }
    }

    static JToken Plan(ShopProcess shop) { return JObject.Parse((string)Orders(shop).Single()["order_detail"])["FloorLayer1"]; }

    [Fact]
    public void TheTimerSavesAnOpenedPlanAfterAChange()
    {
        using (var shop = new ShopProcess())
        using (var player = OpenSavedTemplateRoom(shop, "老家"))
        {
            player.Send("click " + Doors + "structure/dongkou"); // a hole in the south wall
            player.Send("frames 30");
            player.Send("mouse 900 330");
            player.Send("frames 3");
            player.Send("mouse 901 330");
            player.Send("frames 3");
            HouseDrawingTests.Click(player, 901, 330);
            Assert.Contains("0-0holeFrame", player.Tree("ROOT/Door&Window"));
            Assert.Null(Plan(shop)["wallHole"]);
            // The timer ticks each minute from the start; the next frame after a tick saves.
            for (var watch = Stopwatch.StartNew(); Plan(shop)["wallHole"] == null && watch.Elapsed.TotalSeconds < 90;) player.Send("frames 30");
            Assert.Equal("0", (string)Plan(shop)["wallHole"].Single()["goodID"]);
            Assert.Equal("老家", (string)Orders(shop).Single()["name"]);
        }
    }

    [Fact]
    public void ANewSceneSavesTheOpenedPlanThenStartsEmptyAndMyRecordsReopenIt()
    {
        using (var shop = new ShopProcess())
        using (var player = OpenSavedTemplateRoom(shop, "新家"))
        {
            PlaceModel(player, 960, 540);
            player.Send("click " + Frame + "newApartment");
            player.WaitForTree("TopCanvas", "新建场景");
            Assert.DoesNotContain("RoomInfo", player.Tree("Canvas/ImportObj"));
            Assert.DoesNotContain("&100", player.Tree("Model"));
            Assert.Contains("1006", Orders(shop).Single()["goods_info"].Select(g => (string)g["goods_id"])); // saved with the lamp before it was cleared
            player.Send("click " + CatalogueTests.Main + "tags/Toggle5");
            player.WaitForTree(CatalogueTests.Main + "panel/panel_5/list", "新家");
            player.Send("click " + CatalogueTests.Main + "panel/panel_5/list/content/1/btn");
            Assert.Contains("&1006", player.WaitForTree("Model", "&1006"));
            Assert.Contains("area", player.Tree("Canvas/ImportObj"));
        }
    }

    [Fact]
    public void TheServerKeepsAPlanPerUserReplacesItWhenSavedAgainAndHandsBackItsMaterials()
    {
        using (var shop = new ShopProcess())
        using (var web = new WebClient { Encoding = System.Text.Encoding.UTF8 })
        {
            System.Func<string, string> token = user =>
            {
                var form = new NameValueCollection { { "username", user }, { "password", "pw" }, { "password_confirm", "pw" } };
                web.UploadValues(shop.Root + "controller=sapi&action=register", form);
                return (string)JObject.Parse(System.Text.Encoding.UTF8.GetString(web.UploadValues(shop.Root + "controller=sapi&action=login", form)))["data"];
            };
            string erin = token("erin"), dora = token("dora");
            System.Func<string, string, string, string, JObject> save = (t, id, name, goods) => JObject.Parse(System.Text.Encoding.UTF8.GetString(web.UploadValues(shop.Root + "controller=sapi&action=createOrder",
                new NameValueCollection { { "token", t }, { "id", id }, { "name", name }, { "order_detail", "{}" }, { "buy_info", goods }, { "order_img", "" } })));
            Assert.Equal("100", (string)save("", "", "a", "")["code"]);
            Assert.Equal("100", (string)save(erin, "", "", "")["code"]);
            string first = (string)save(erin, "", "a", "1006|1|[{\"px\":\"1\"}];397|1|[{\"isDW\":\"\"}]")["id"];
            Assert.Equal(first, (string)save(erin, first, "b", "1006|2|[{\"px\":\"1\"},{\"px\":\"2\"}]")["id"]);
            Assert.NotEqual(first, (string)save(dora, first, "c", "")["id"]); // another user's plan is not theirs to replace
            web.UploadValues(shop.Root + "controller=sapis&action=orderFloor", new NameValueCollection { { "token", erin }, { "orderId", first }, { "json", "[{\"objName\":[\"Room0_Floor\"]}]" } });
            JToken detail = JObject.Parse(web.DownloadString(shop.Root + "controller=sapi&action=getOrderDetail&token=" + erin + "&oid=" + first))["data"];
            Assert.Equal("1006", (string)detail["goods_info"].Single()["goods_id"]);
            Assert.Equal(2, JArray.Parse((string)detail["goods_info"][0]["goods_detail"]).Count);
            Assert.Contains("Room0_Floor", (string)detail["floor_info"].Single()["json"]);
            Assert.Equal(new[] { "b", "c" }, Orders(shop).Select(o => (string)o["name"]));
        }
    }
}
