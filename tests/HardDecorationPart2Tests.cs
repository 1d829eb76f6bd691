using System.Text.RegularExpressions;
using Xunit;
using static HardDecorationTests;

/// <summary>
/// Hard decoration, part 2: surface regions, ceilings, trim lines, structures, hydro and electric, lights.
/// While a floor's regions are edited the view looks straight down on it, flattened round (0, 0): a point (x, z) of it is
/// the screen pixel (960 + 108x, 540 + 108z).
/// </summary>
public class HardDecorationPart2Tests
{
    const string Region = "ROOT/HouseFloor/Room0_Floor/EditRegion_Room0_Floor";

    static int Count(PlayerSession player, string path, string what)
    {
        return Regex.Matches(player.Tree(path), "^  " + what, RegexOptions.Multiline).Count;
    }

    /// <summary>The floor's menu, its tips, and their edit: the floor flattened for splitting.</summary>
    public static void EditFloorRegions(PlayerSession player)
    {
        Click(player, 960, 492);
        player.WaitForTree("Canvas/UITools", "m_tip");
        player.Send("click Canvas/UITools/Bg/tools_img(Clone)#2");
        player.Send("click Canvas/UICommTips/btn3");
        player.Send("frames 30");
    }

    internal static void Draw(PlayerSession player, string tool, params float[] xz)
    {
        player.Send("click Canvas/UIComm/FloorTile/tools/" + tool);
        for (int i = 0; i < xz.Length; i += 2)
            Click(player, (int)(960 + 108 * xz[i]), (int)(540 + 108 * xz[i + 1]));
        player.Send("key Escape");
    }

    [Fact]
    public void AFloorIsSplitIntoRegionsWithRectanglesAndLinesGetsABorderAndABandAndIsRestored()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("frames 60");
            EditFloorRegions(player);
            Assert.Contains("Toggle7  toggle", player.Tree(Bar)); // medallions may be laid while regions are edited
            Draw(player, "rectangle", -1, -0.5f, 1, 0.5f);
            Assert.Equal(2, Count(player, Region, "Room0_Floor_ER_Plane"));
            Draw(player, "straightLine", 1.2f, -1, 1.7f, -1, 1.5f, -0.6f, 1.2f, -1); // a closed line: a third region
            Assert.Equal(3, Count(player, Region, "Room0_Floor_ER_Plane"));
            Click(player, 1000, 580); // the rectangle's menu: a border strip round its inside
            player.Send("click Canvas/CommOneTips/bg/btn2");
            Assert.Equal(4, Count(player, Region, "Room0_Floor_ER_Plane"));
            Click(player, 1100, 400); // the outer region's menu: a waist band across it
            player.Send("click Canvas/CommOneTips/bg/btn3");
            Assert.Equal(5, Count(player, Region, "Room0_Floor_ER_Plane"));
            player.Send("click Canvas/EditorBtn"); // finished: the regions lie on the floor
            player.Send("frames 30");
            Assert.Contains("EditRegion_Room0_Floor at (2, 0.005, 1.5)", player.Where(Region));
            EditFloorRegions(player); // editing again, its clear restores the whole floor
            player.Send("click Canvas/UIComm/FloorTile/bar/clean");
            Assert.Equal(1, Count(player, Region, "Room0_Floor_ER_Plane"));
            Assert.Equal(4, Count(player, Region, "edges"));
        }
    }

    public static PlayerSession InARoom(ShopProcess shop, string module = null)
    {
        PlayerSession player = HouseDrawingTests.StartDrawing(shop);
        HouseDrawingTests.DrawRoom(player);
        if (module != null)
        {
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/" + module);
        }
        player.Send("frames 60");
        return player;
    }

    static string Placed(PlayerSession player, string good)
    {
        string model = Regex.Match(player.WaitForTree("Model", "&" + good), @"\S+&" + good).Value;
        return player.Where("Model/" + model);
    }

    [Fact]
    public void TheCeilingModeListsItsCategoriesPlacesACeilingGoodAndLaysACorniceAndEnds()
    {
        using (var shop = new ShopProcess())
        using (var player = InARoom(shop, "ceilingBtn"))
        {
            Assert.Contains("70091", player.WaitForTree(Goods, "70091")); // 吊顶, the first category, listed at once
            player.Send("click Canvas/UIComm/FloorTile/pattern/2D"); // the ceiling plan: the roof seen from below, lowered to be in reach
            player.Send("frames 40");
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "70091");
            Assert.Contains("at (2, 2.9, 1.5)", Placed(player, "70091")); // where the mouse points, at the walls' height
            Assert.Contains("TuoDongRoof", player.Ask("info Model/" + Regex.Match(player.Tree("Model"), @"\S+&70091").Value));
            player.Send("click Canvas/UIComm/FloorTile/pattern/3D");
            player.Send("frames 40");
            player.Send("click Canvas/UICeiling/panel/grid/Toggle1"); // 顶角线: its section lofted round the room under the ceiling
            player.WaitForTree(Goods, "70101");
            player.Send("click " + Goods + "70101");
            player.Send("frames 60");
            Click(player, 960, 540);
            Assert.Contains("mesh 64 vertices", player.Where(Floor + "/CeilingLine_00")); // hung on the clicked floor, at the walls' top
            player.Send("click Canvas/UICeiling/panel/closeBtn");
            string canvas = player.Tree("Canvas");
            Assert.DoesNotContain("UICeiling", canvas);
            Assert.Matches(@"\n    GongJu\n", canvas);
        }
    }

    [Fact]
    public void SkirtingAndDecorativeLinesAreLoftedAlongTheRoomAndEditedAndDeleted()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("frames 60");
            PickGood(player, 6, "70051"); // 踢脚线, its section from the server
            Click(player, 960, 492);
            const string Skirting = "ROOT/HouseFloor/Room0_Floor/KickingLine_0";
            string laid = player.Where(Skirting);
            Assert.Contains("mesh 64 vertices", laid); // along the four walls
            Click(player, 960, 586); // the skirting at the north wall: its section settings and the delete button
            player.Send("set Canvas/UILineSection/panel/offsetX/Slider 500");
            Assert.NotEqual(Regex.Match(laid, "uv0 .*").Value, Regex.Match(player.Where(Skirting), "uv0 .*").Value);
            player.Send("click Canvas/UIDel/m_bg/delBtn");
            Assert.Contains("no object at", player.Where(Skirting));
            Assert.DoesNotContain("UILineSection", player.Tree("Canvas"));
            PickGood(player, 8, "70071"); // 装饰线 round the clicked wall
            Click(player, 960, 600);
            Assert.Contains("mesh", player.Where(NorthWall + "/DecoratingLine_Room0wall3"));
        }
    }

    [Fact]
    public void TheLampBeltButtonOpensItsSettingsWhichOnlyCancelCloses()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("click Canvas/UIComm/FloorTile/tools/lightBelt");
            player.WaitForTree("Canvas/UILampBeltSetting", "灯带设置");
            player.Send("click Canvas/UILampBeltSetting/panel/sureBtn"); // confirm only logs
            player.Send("frames 3");
            Assert.Contains("UILampBeltSetting", player.Tree("Canvas"));
            player.Send("click Canvas/UILampBeltSetting/panel/cancelBtn");
            player.Send("frames 3");
            Assert.DoesNotContain("UILampBeltSetting", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void TheHydroAndElectricCategoriesListTheirGoodsAndPlaceThem()
    {
        using (var shop = new ShopProcess())
        using (var player = InARoom(shop, "HydroelectricModule"))
        {
            const string Left = "Canvas/UIHydroelectricModule/left/", List = Left + "parentPanel/UISliderPanel/Scroll/Viewport/Content/";
            player.WaitForTree(Left + "lampGrid", "水晶吊灯"); // lamps: the lamp categories
            HouseDrawingTests.Press(player, Left + "lampGrid/81");
            HouseDrawingTests.Press(player, Left + "lampGrid/81/panel/811/grid/8111");
            player.WaitForTree(Left + "parentPanel", "70191");
            HouseDrawingTests.Press(player, List + "70191");
            player.Send("mouse 960 540");
            Assert.Contains("at (", Placed(player, "70191"));
            Assert.DoesNotContain("UIWelcomePanel", player.Tree("Canvas")); // the lamps' loading ends without the start's welcome
            player.Send("click " + Left + "ToggObj/Toggle1"); // switches
            player.WaitForTree(Left + "parentPanel", "70151");
            Assert.Contains("Toggle1  toggle on", player.Tree(Left + "ToggObj"));
            player.Send("click " + List + "70151");
            Assert.Contains("at (", Placed(player, "70151"));
            player.Send("click Canvas/UIHydroelectricModule/top/TopHyState/m_DistributionBtn");
            player.Send("click Canvas/UIHydroelectricModule/top/closeBtn");
            Assert.DoesNotContain("UIHydroelectricModule", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void AColumnFollowsTheMouseIsPutDownInThePlanResizedDraggedAndAHoleIsCut()
    {
        const string Column = "ROOT/JieGouParent/zhuzi0", Structure = "Canvas/UIMain/bg/panel/panel_0/structure/";
        using (var shop = new ShopProcess())
        using (var player = InARoom(shop))
        {
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D"); // structures are made in 3D
            player.Send("frames 40");
            player.Send("click " + Structure + "zhuzi");
            player.Send("mouse 1100 600");
            player.Send("frames 10");
            player.Send("click Canvas/UIComm/GongJu/ViewMode/2D"); // it follows the mouse on the plan too; a click puts it down
            player.Send("frames 40");
            player.Send("mouse 1000 600");
            player.Send("frames 10");
            Click(player, 1000, 600);
            string sizes = player.Tree("Canvas/UIAttrParts/panel");
            Assert.Contains("text \"柱子\"", sizes);
            Assert.Contains("input \"2900\"", sizes); // the wall height
            Assert.Contains("at (2.37, 0, 2.056)", player.Where(Column));
            player.Send("set Canvas/UIAttrParts/panel/width/Slider 600");
            Assert.Contains("scale (0.6, 2.9, 1)", player.Where(Column));
            Assert.Contains("    7\n", player.WaitForTree("ROOT/JieGouParent", "PointsParent")); // its eight handles
            player.Send("mouse 1000 600"); // dragged on the plan
            player.Send("down 0");
            player.Send("mouse 1050 600");
            player.Send("frames 3");
            player.Send("mouse 1130 600");
            player.Send("frames 3");
            player.Send("up 0");
            Assert.Contains("at (2.833, 0, 2.056)", player.Where(Column));
            player.Send("key Escape");
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("frames 40");
            player.Send("click " + Structure + "dongkou"); // a hole follows the mouse onto a wall of the plan, where a click cuts it
            player.WaitForTree("ROOT/Door&Window", "wallHole(Clone)");
            player.Send("frames 20"); // the view turns to the plan (15 frames); a click before the turn ends puts the hole where the mouse is then
            player.Send("mouse 960 690"); // on the north wall
            player.Send("frames 10");
            Click(player, 960, 690);
            Assert.Contains("holeFrame", player.WaitForTree("ROOT/Door&Window", "holeFrame"));
            Assert.Contains("at (2, 0, 3)", player.Where("ROOT/Door&Window/0-0"));
        }
    }

    [Fact]
    public void TheAttributePanelShowsTheSelectedCabinetsAngleAndItsSliderResizesIt()
    {
        using (var shop = new ShopProcess())
        using (var player = ClosetTests.Open(shop, "yigui"))
        {
            string unit = ClosetTests.Drop(player, "11001", "单元柜", "1.6 0.5 0.01");
            ClosetTests.Click(player, ClosetTests.Num(ClosetTests.Vec(player.Where(unit), "at")[0]) + " 0.04 0.64");
            const string Rows = ClosetTests.Attr + "parameter/default/";
            player.WaitForTree(Rows + "row2", "2000");
            Assert.Contains("input \"0\"", player.Tree(Rows + "row3")); // it stands square to the south wall
            player.Send("mouse " + Rows + "row2/Slider"); // the height's slider, dragged
            player.Send("down 0");
            player.Send("set " + Rows + "row2/Slider 2200");
            player.Send("up 0");
            Assert.Contains("input \"2200\"", player.Tree(Rows + "row2"));
            float[] scale = ClosetTests.Vec(player.Where(unit), "scale");
            Assert.Equal(1.1f, scale[1], 3);
            Assert.Equal(1.1f, ClosetTests.Vec(player.Where(unit), "at")[1], 3); // still on the floor
        }
    }
}
