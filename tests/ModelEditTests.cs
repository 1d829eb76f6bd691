using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Moving, turning and resizing the placed models of template room 901 (a sofa at (2.5, 1), a 1200 x 600 x 450
/// tea table at (2.5, 2), walls 240 thick around 5 m by 4 m), seen from the 3D view.
/// </summary>
public class ModelEditTests
{
    /// <summary>The room in the 3D view with the welcome panel closed; the tea table is under (960, 495).</summary>
    static PlayerSession In3D(ShopProcess shop, out string table)
    {
        PlayerSession player = ViewCameraTests.InATemplateRoom(shop);
        table = "Model/" + Regex.Match(player.Tree("Model"), @"\S+&1003").Value;
        player.Send("click Canvas/UIWelcomePanel/close");
        player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
        player.Send("frames 30");
        return player;
    }

    static void Drag(PlayerSession player, int x, int y, int toX, int toY)
    {
        player.Send("mouse " + x + " " + y);
        player.Send("down 0");
        player.Send("frames 2");
        player.Send("mouse " + (x + toX) / 2 + " " + (y + toY) / 2);
        player.Send("frames 2");
        player.Send("mouse " + toX + " " + toY);
        player.Send("frames 2");
        player.Send("up 0");
        player.Send("frames 2");
    }

    /// <summary>Clicks the tea table and waits for its product window and for the product toolbar's slide to the bottom.</summary>
    internal static void SelectTable(PlayerSession player)
    {
        Drag(player, 960, 495, 960, 495);
        player.WaitForTree("Canvas/UIProduct", "input \"1200\"");
        player.Send("frames 10");
    }

    [Fact]
    public void ASelectedModelIsDraggedOnTheFloorAndSnapsOneCentimetreOffAWall()
    {
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            SelectTable(player);
            Drag(player, 960, 495, 960, 540);
            Assert.Matches(@"at \(2\.5, 0, 2\.6\d+\)", player.Where(table));
            // Its back edge ends 13 cm short of the far wall's face (z 3.88): within reach, it is drawn to 1 cm off it.
            Drag(player, 960, 540, 960, 592);
            Assert.Contains("at (2.5, 0, 3.57)", player.Where(table));
        }
    }

    [Fact]
    public void TheRingTurnsASelectedModelSnappingNearFortyFiveDegreesAndTheBarLiftsIt()
    {
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            SelectTable(player);
            // The ring's handle lies 1.2 m in front of the table, at (960, 572); (1002, 561) is 30 degrees round.
            player.Send("mouse 960 572");
            player.Send("frames 2");
            Drag(player, 960, 572, 1002, 561);
            Assert.Contains("rotation (0, 29.9, 0)", player.Where(table));
            player.Send("frames 10");
            player.Send("mouse 1000 560");
            player.Send("frames 2");
            Drag(player, 1000, 560, 1017, 551);
            Assert.Contains("rotation (0, 45, 0)", player.Where(table));
            // The height bar stands 1.5 m above the table, at (960, 526).
            player.Send("frames 10");
            player.Send("mouse 960 526");
            player.Send("frames 2");
            Drag(player, 960, 526, 960, 700);
            Assert.Contains("at (2.5, 0.728, 2) rotation (0, 45, 0)", player.Where(table));
        }
    }

    [Fact]
    public void TheProductWindowResizesLinkedWhenLockedTurnsLiftsAndRestoresTheModel()
    {
        const string Attrs = "Canvas/UIProduct/bg/attrs/";
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            SelectTable(player);
            // Locked, width 1800 (two thirds of its 600 to 2400 range) takes depth and height to two thirds of theirs.
            player.Send("click Canvas/UIProduct/bg/lock");
            player.Send("mouse 1740 600");
            player.Send("down 0");
            player.Send("set " + Attrs + "width/Slider 1800");
            player.Send("up 0");
            Assert.Contains("scale (1.5, 1.167, 1.167)", player.Where(table));
            Assert.Contains("input \"700\"", player.Tree(Attrs + "depth"));
            player.Send("type " + Attrs + "angle/InputField 90");
            player.Send("key Return");
            player.Send("type " + Attrs + "offground/InputField 300");
            player.Send("key Return");
            Assert.Contains("at (2.5, 0.3, 2) rotation (0, 90, 0) scale (1.5, 1.167, 1.167)", player.Where(table));
            player.Send("click Canvas/UIProduct/bg/restore");
            Assert.Contains("at (2.5, 0, 2) rotation (0, 0, 0) scale (1, 1, 1)", player.Where(table));
            Assert.Contains("input \"450\"", player.Tree(Attrs + "height"));
        }
    }

    [Fact]
    public void UndoAndRedoStepBackAndForthThroughAMoveAndACopy()
    {
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            SelectTable(player);
            Drag(player, 960, 495, 960, 540);
            player.Send("click Canvas/UIComm/ProductTool/Copy");
            player.Send("frames 2");
            string copy = "Model/" + Regex.Matches(player.Tree("Model"), @"\S+&1003").Cast<Match>().Single(m => !table.EndsWith(m.Value)).Value;
            player.Send("key LeftControl+Z");
            player.Send("frames 2");
            Assert.Contains("(inactive)", player.Tree(copy));
            player.Send("key LeftControl+Z");
            player.Send("frames 2");
            Assert.Contains("at (2.5, 0, 2) ", player.Where(table));
            player.Send("click Canvas/UIComm/GongJu/mainFrame/huifu");
            player.Send("frames 2");
            Assert.Contains("at (2.5, 0, 2.66", player.Where(table));
            player.Send("key LeftControl+Y");
            player.Send("frames 2");
            Assert.DoesNotContain("(inactive)", player.Tree(copy));
        }
    }

    [Fact]
    public void TheProductToolbarTurnsFlipsFavouritesShowsTheBuyLinkReplacesAndDeletes()
    {
        const string Tool = "Canvas/UIComm/ProductTool/";
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            SelectTable(player);
            player.Send("click " + Tool + "XuanZhuan");
            player.Send("click " + Tool + "FanZhuan");
            Assert.Contains("rotation (0, 90, 0) scale (1, 1, -1)", player.Where(table));
            player.Send("click " + Tool + "ShouCang");
            Assert.Contains("收藏成功", player.WaitForTree("TopCanvas", "收藏成功"));
            Assert.Contains("\"rid\": \"1003\"", System.IO.File.ReadAllText(shop.StateFile("favorites")));
            player.Send("hover " + Tool + "Tip");
            Assert.Contains("price  text \"￥1299.00/个\"", player.Tree(Tool + "Tip/infoPanel"));
            player.Send("click " + Tool + "Tip/infoPanel/buy");
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=products&id=1003"));
            // Replacing lists the goods of the table's category; the cabinet picked takes the table's place and pose.
            player.Send("click " + Tool + "TiHuanModel");
            const string Goods = "Canvas/UIMain/bg/panel/UICommSliderPanel/Scroll/Viewport/Content";
            player.WaitForTree(Goods, "1004  button");
            player.Send("click " + Goods + "/1004");
            string cabinet = "Model/" + Regex.Match(player.WaitForTree("Model", "&1004"), @"\S+&1004").Value;
            Assert.DoesNotContain(table.Substring(6), player.Tree("Model"));
            Assert.Contains("at (2.5, 0, 2) rotation (0, 90, 0) scale (1, 1, -1)", player.Where(cabinet));
            player.Send("frames 10");
            Drag(player, 960, 495, 960, 495);
            player.WaitForTree("Canvas/UIProduct", "电视柜");
            player.Send("click " + Tool + "Del");
            player.Send("frames 2");
            Assert.DoesNotContain("&1004", player.Tree("Model"));
            Assert.Contains("&1001", player.Tree("Model"));
        }
    }

    [Fact]
    public void AWallModelIsDraggedAlongTheWallsAndACeilingModelAcrossTheCeilingPlan()
    {
        const string Goods = "Canvas/UIMain/bg/panel/UICommSliderPanel/Scroll/Viewport/Content", View = "Canvas/UIComm/GongJu/ViewMode/2D";
        using (var shop = new ShopProcess())
        using (var player = In3D(shop, out string table))
        {
            player.Send("click Canvas/UIMain/bg/tags/Toggle2");
            player.WaitForTree(Goods, "1008  button");
            // The picture follows the mouse on the far wall (its face at z 3.88) until a click puts it up.
            player.Send("mouse 960 663");
            player.Send("click " + Goods + "/1008");
            string picture = "Model/" + Regex.Match(player.WaitForTree("Model", "&1008"), @"\S+&1008").Value;
            Drag(player, 980, 663, 980, 663);
            player.WaitForTree("Canvas/UIProduct", "装饰挂画");
            Drag(player, 980, 663, 1100, 663);
            Assert.Contains("at (4.314, 1.494, 3.88) rotation (0, 180, 0)", player.Where(picture));
            // Round the corner onto the right-hand wall (its face at x 4.88), it turns to face the room.
            Drag(player, 1100, 663, 1148, 601);
            Assert.Contains("at (4.88, 1.474, 3.013) rotation (0, 270, 0)", player.Where(picture));
            player.Send("hover " + View);
            player.Send("click " + View + "/Pnl/dingmian");
            player.Send("frames 30");
            player.Send("mouse 900 600");
            player.Send("click " + Goods + "/1007");
            string lamp = "Model/" + Regex.Match(player.WaitForTree("Model", "&1007"), @"\S+&1007").Value;
            Drag(player, 900, 600, 900, 600);
            player.WaitForTree("Canvas/UIProduct", "水晶吊灯");
            // Pressed beside the height bar over its middle, it moves a metre each way and hangs at the ceiling, 2.8 m up.
            player.Send("mouse 925 625");
            player.Send("frames 2");
            Drag(player, 925, 625, 1025, 525);
            Assert.Contains("at (2.907, 2.8, 1.593)", player.Where(lamp));
        }
    }
}
