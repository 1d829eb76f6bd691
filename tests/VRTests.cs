using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issue 15: the VR walk-through on a drawn 4 m by 3 m room (centre (2, 1.5)). The right controller's pose and buttons come
/// from the Player's controller and button commands; the VR menus are clicked as UI.
/// </summary>
public class VRTests
{
    const string Menu = "VR/MainCanvas/", Goods = Menu + "UIVRScroll/Scroll/Viewport/Content", Panel = "VR/ProductCanvas/";

    static PlayerSession EnterVr(ShopProcess shop)
    {
        PlayerSession player = HouseDrawingTests.StartDrawing(shop);
        HouseDrawingTests.DrawRoom(player);
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/vr");
        player.WaitForTree("VR", "RightController");
        return player;
    }

    /// <summary>Opens the main menu, a category, a sub-category of its second level (under <paramref name="second"/>), and waits for the goods.</summary>
    static string OpenGoods(PlayerSession player, string category, string second, string third, string good)
    {
        player.Send("button two down");
        player.Send("click " + Menu + "UIVRPanel/" + category);
        string sub = Menu + "UIVRTagPanel/Scroll/Viewport/Content/erjiPlane" + second + "/Viewport/Content/" + third;
        player.WaitForTree(Menu + "UIVRTagPanel", "erjiPlane" + second);
        player.Send("click " + sub);
        return player.WaitForTree(Goods, good);
    }

    /// <summary>Points the controller from (2, 1.2, 0.5) down at 45 degrees (the floor at (2, 0, 1.7)) and pulls the trigger
    /// on sofa 1014; returns its name once it stands in the room.</summary>
    static string PlaceSofa(PlayerSession player)
    {
        OpenGoods(player, "furniture", "11", "111", "1014");
        player.Send("controller 2 1.2 0.5 45 0 0");
        player.Send("click " + Goods + "/1014");
        player.Send("button trigger down");
        player.Send("button trigger up");
        return Regex.Match(player.WaitForTree("Model", "&1014"), @"\S+&1014").Value;
    }

    [Fact]
    public void EnteringVrHidesTheUiCameraAndStandsTheRigAtTheHouseCentreAndEscapeLeaves()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            Assert.Contains("UI Camera (inactive)", player.Tree());
            Assert.Contains("VR at (2, 0, 1.5)", player.Where("VR"));
            player.Send("key Escape");
            player.Send("frames 3");
            string scene = player.Tree();
            Assert.DoesNotContain("RightController", scene);
            Assert.Contains("UI Camera\n", scene.Replace("\r", ""));
        }
    }

    [Fact]
    public void TheVrCatalogueListsCategoriesSubCategoriesAndGoodsFromTheServer()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            string goods = OpenGoods(player, "furniture", "11", "111", "1015");
            Assert.Contains("text \"转角布艺沙发\"", goods);
            Assert.Contains("1014  button", goods);
            Assert.DoesNotContain("1001", goods);
            player.Send("click " + Menu + "UIVRScroll/close");
            string tags = player.Tree(Menu + "UIVRTagPanel");
            Assert.Contains("12  text \"茶几\"", tags);
            Assert.Contains("121  button", tags);
        }
    }

    [Fact]
    public void APointedGoodIsPlacedWhereTheRayMeetsTheFloor()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            string sofa = PlaceSofa(player);
            Assert.Contains("at (2, 0, 1.7)", player.Where("Model/" + sofa));
            Assert.Contains("MainCanvas (inactive)", player.Tree("VR"));
        }
    }
}
