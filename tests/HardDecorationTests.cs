using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Hard decoration (硬装) of a drawn 4 m by 3 m room: surface materials from the catalogue, paving patterns and
/// their settings, tiles, medallions, wallpaper, material replacement and the tile tables. After entering, the 3D view
/// looks at the room from the south: screen (960, 492) is the floor's middle (2, 1.5), (960, 540) the floor at (2, 2.2),
/// (960, 600) the north wall.
/// </summary>
public class HardDecorationTests
{
    public const string Bar = "Canvas/UIHardFitting/panel/grid/", Goods = "Canvas/UISliderPanel/Scroll/Viewport/Content/";
    public const string Patterns = "Canvas/UIHardFitting/UIProgramme/panel/Scroll/content/", Tiles = "Canvas/UIRegionalSetting/panel/bg/";

    /// <summary>Logs in, draws the room from the welcome panel and enters hard decoration from the tool menu.</summary>
    public static PlayerSession InHardDecoration(ShopProcess shop)
    {
        PlayerSession player = HouseDrawingTests.StartDrawing(shop);
        HouseDrawingTests.DrawRoom(player);
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/YingZhuang");
        player.WaitForTree("Canvas/UIHardFitting", "退出硬装");
        return player;
    }

    /// <summary>A click on the scene; the frames after it keep the next click from making a double click.</summary>
    public static void Click(PlayerSession player, int x, int y, int button = 0)
    {
        player.Send("mouse " + x + " " + y);
        player.Send("down " + button);
        player.Send("up " + button);
        player.Send("frames 10");
    }

    /// <summary>Runs frames until the object at path exists; returns where it is.</summary>
    public static string WaitForObject(PlayerSession player, string path)
    {
        string where = player.Where(path);
        for (int i = 0; i < 60 && where.Contains("no object at"); i++)
        {
            player.Send("frames 3");
            where = player.Where(path);
        }
        return where;
    }

    /// <summary>Picks a category of the bar and one of its goods; the frames let its picture come.</summary>
    public static void PickGood(PlayerSession player, int category, string good)
    {
        player.Send("click " + Bar + "Toggle" + category);
        player.WaitForTree("Canvas/UISliderPanel", good);
        player.Send("click " + Goods + good);
        player.Send("frames 60");
    }

    [Fact]
    public void EnteringShowsTheCategoriesAndToolbarAndClosingEndsTheMode()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            string canvas = player.Tree("Canvas");
            Assert.Contains("单砖铺法", player.Tree("Canvas/UIHardFitting/UIProgramme"));
            Assert.Matches(@"\n    FloorTile\n", canvas);
            Assert.Matches(@"\n    GongJu \(inactive\)\n", canvas);
            Assert.Contains("Toggle7 (inactive)", player.Tree("Canvas/UIHardFitting/panel/grid"));
            player.Send("click " + Bar + "Toggle1");
            Assert.Contains("70002  button", player.WaitForTree("Canvas/UISliderPanel", "70002"));
            Assert.DoesNotContain("UIProgramme", player.Tree("Canvas/UIHardFitting"));
            player.Send("click Canvas/UIHardFitting/panel/closeBtn");
            canvas = player.Tree("Canvas");
            Assert.DoesNotContain("UIHardFitting", canvas);
            Assert.DoesNotContain("UISliderPanel", canvas);
            Assert.Matches(@"\n    FloorTile \(inactive\)\n", canvas);
            Assert.Matches(@"\n    GongJu\n", canvas);
        }
    }

    public const string Floor = "ROOT/HouseFloor/Room0_Floor", NorthWall = "ROOT/House3D/House0/Room0/walls/Room0wall3";

    [Fact]
    public void CatalogueMaterialsGoOnTheClickedFloorAndWallAndTheBrushCopiesThem()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            PickGood(player, 1, "70002"); // an 800 mm tile: laid straight (直铺) at its size
            Click(player, 960, 540);
            Assert.Contains("picture \"Room0_Floor_ZhiPu\"", player.Where(Floor));
            Click(player, 960, 492);
            string settings = player.Tree(Tiles);
            Assert.Contains("rawimage Room0_Floor_ZhiPu", settings);
            Assert.Contains("原砖尺寸0.8m*0.8m", settings);
            PickGood(player, 4, "70031"); // a wallpaper: laid seamless, its settings are the wallpaper's
            Click(player, 960, 600);
            Click(player, 960, 600);
            Assert.Contains("text \"墙纸\"", player.Tree("Canvas/UIAttrWallpaper"));
            player.Send("click Canvas/UIAttrWallpaper/panel/closeBtn");
            player.Send("click Canvas/UIComm/FloorTile/tools/materialbrushBg");
            Click(player, 960, 540); // the eyedropper takes the floor's tiles ...
            Click(player, 960, 600); // ... and the brush lays them on the wall
            player.Send("key Escape");
            Assert.Contains("picture \"Room0wall3_ZhiPu\"", player.Where(NorthWall));
        }
    }

    [Fact]
    public void APavingPatternIsComposedOnTheFloorAndItsSettingsReLayIt()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.WaitForTree(Patterns + "doubleGrid", "交错铺");
            HouseDrawingTests.Press(player, Patterns + "doubleGrid/brickItem(Clone)#5"); // 交错铺: two tiles, with the pointer
            player.Send("frames 30");
            Click(player, 960, 540);
            string laid = player.Where(Floor);
            Assert.Contains("picture \"Room0_Floor_JiaoCuoPu\"", laid);
            Click(player, 960, 492);
            Assert.Equal(2, Regex.Matches(player.Tree(Tiles + "tiles"), "item\\(Clone\\)").Count);
            player.Send("set " + Tiles + "topBg/widthSlider 6"); // wider grout: the same pattern composed again
            string grout = player.Where(Floor);
            Assert.NotEqual(Regex.Match(laid, "#\\w+").Value, Regex.Match(grout, "#\\w+").Value);
            player.Send("set " + Tiles + "offsetX/Slider 300");
            player.Send("set " + Tiles + "angle/Slider 45");
            Assert.NotEqual(Regex.Match(grout, "uv0 \\S+ \\S+").Value, Regex.Match(player.Where(Floor), "uv0 \\S+ \\S+").Value);
            player.Send("click " + Tiles + "tiles/item(Clone)#0/Btn"); // the first tile's own picture, from the material library
            player.WaitForTree("Canvas/UIStyleMaterial/panel/items", "80001  rawimage"); // its picture has come: it may be picked
            player.Send("click Canvas/UIStyleMaterial/panel/items/80001");
            Assert.Contains("text \"橡木\\n", player.Tree(Tiles + "tiles"));
            Assert.DoesNotContain("UIStyleMaterial", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void TilesAreLaidFreelySnapToEachOtherAndPadAndTheBorderAndWaistBandsAreCut()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("frames 60");
            Click(player, 960, 600); // the wall's menu: 材质替换 lays tiles on it (its view turns flat); its menu there cuts the waist band
            player.WaitForTree("Canvas/UITools", "材质替换");
            player.Send("click Canvas/UITools/Bg/tools_ImgText(Clone)");
            Assert.Contains("Toggle0 (inactive)", player.Tree(Bar));
            player.Send("frames 40"); // the view turns
            Click(player, 960, 650);
            player.WaitForTree("Canvas/UITools", "m_move");
            player.Send("click Canvas/UITools/Bg/tools_img(Clone)#1");
            Assert.Contains("mesh 12 vertices", player.Where("EditPoly")); // below 0.8 m, the band to 0.95 m, above
            player.Send("click Canvas/EditorBtn");
            player.Send("frames 30");
            Click(player, 960, 492); // the floor's tiles
            player.WaitForTree("Canvas/UITools", "材质替换");
            player.Send("click Canvas/UITools/Bg/tools_ImgText(Clone)");
            PickGood(player, 1, "70001"); // a 600 mm tile follows the mouse
            player.Send("mouse 960 540");
            WaitForObject(player, "Tile0");
            Click(player, 960, 540);
            Assert.Contains("Tile0 at (2, 0, 2.228)", player.Where("Tile0"));
            player.Send("click " + Goods + "70001");
            player.Send("mouse 1018 543"); // about 5 cm off the first tile's side: it snaps against it
            WaitForObject(player, "Tile1");
            player.Send("frames 5");
            Assert.Contains("Tile1 at (2.6, 0, 2.228)", player.Where("Tile1"));
            Click(player, 1018, 543);
            Click(player, 960, 492); // the floor's menu in the flat view cuts a 15 cm border strip off the floor
            player.WaitForTree("Canvas/UITools", "m_copy");
            player.Send("click Canvas/UITools/Bg/tools_img(Clone)#0");
            Assert.Contains("mesh 20 vertices", player.Where("EditPoly"));
            player.Send("click " + Goods + "70001"); // a new tile dragged out from where it is put down pads copies of it
            player.Send("mouse 960 470");
            WaitForObject(player, "Tile2");
            player.Send("down 0");
            player.Send("mouse 1140 470");
            player.Send("frames 5");
            player.Send("up 0");
            Assert.Contains("box (0.6, 0.01, 0.6)", WaitForObject(player, "Tile4")); // Tile2 made way for its copies
        }
    }

    [Fact]
    public void AMedallionIsLaidInAnEditedFloorResizedByItsHandlesResetAndDeleted()
    {
        const string PinHua = "ROOT/HouseFloor/Room0_Floor/EditRegion_Room0_Floor/PinHuaParent/PinHua0";
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("frames 60");
            HardDecorationPart2Tests.EditFloorRegions(player); // the flattened floor: (x, z) is (960 + 108x, 540 + 108z)
            PickGood(player, 7, "70061"); // an 800 mm water-jet medallion
            Click(player, 1014, 594);
            Assert.Contains("PinHua0 at (0.5, 0.012, 0.5)", player.Where(PinHua));
            Assert.Contains("deleteBtn", player.Tree("Canvas/UIMedallionReset"));
            player.Send("mouse 1057 637"); // its corner handle, dragged out along the diagonal
            player.Send("down 0");
            player.Send("mouse 1084 664");
            player.Send("frames 3");
            player.Send("mouse 1111 691");
            player.Send("frames 3");
            player.Send("up 0");
            Assert.Matches(@"scale \(1\.[3-9]\d*, 1, 1\.[3-9]", player.Where(PinHua));
            player.Send("click Canvas/UIMedallionReset/grid/resetBtn");
            Assert.Contains("PinHua0 at (0.5, 0.012, 0.5) rotation (0, 0, 0) scale (1, 1, 1)", player.Where(PinHua));
            player.Send("click Canvas/UIMedallionReset/grid/deleteBtn");
            Assert.Contains("no object at", player.Where(PinHua));
            Assert.DoesNotContain("UIMedallionReset", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void APlacedCombinedModelsPartsTakeLibraryMaterialsOneByOneAndAreReset()
    {
        using (var shop = new ShopProcess())
        using (var player = HardDecorationPart2Tests.InARoom(shop, "ceilingBtn"))
        {
            const string Tihuan = "Canvas/UITihuanMaterial/", Parts = Tihuan + "Bg/leftBg/Scroll View/Viewport/Content/";
            player.Send("click Canvas/UIComm/FloorTile/pattern/2D"); // the ceiling plan
            player.Send("frames 40");
            player.Send("mouse 960 540");
            player.WaitForTree(Goods, "70091");
            player.Send("click " + Goods + "70091"); // a gypsum ceiling of three parts: frame, panel, lamp
            string model = Regex.Match(player.WaitForTree("Model", "&70091"), @"\S+&70091").Value;
            player.Send("frames 30");
            Click(player, 960, 540); // put down
            Click(player, 960, 540); // selected: the product toolbar
            player.Send("click Canvas/UIComm/ProductTool/TiHuanMaterial");
            player.WaitForTree(Tihuan + "rightPanel/allmaterial", "80001  rawimage"); // the library's pictures have come
            Assert.Contains("text \"部位3\"", player.Tree("Canvas/UITihuanMaterial/Bg"));
            string part = "Model/" + model + "/Combine/ceiling_panel";
            Assert.DoesNotContain("texture", player.Where(part));
            player.Send("click " + Parts + "ceiling_panel");
            player.Send("click " + Tihuan + "rightPanel/allmaterial/Scroll/content/80001");
            Assert.Contains("texture 64x64", player.Where(part));
            Assert.DoesNotContain("texture", player.Where("Model/" + model + "/Combine/ceiling_frame"));
            player.Send("click " + Tihuan + "rightPanel/resetBtn");
            Assert.DoesNotContain("texture", player.Where(part));
            player.Send("click " + Tihuan + "rightPanel/sureBtn");
            Assert.DoesNotContain("UITihuanMaterial", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void AWallpapersAttributesReLayItOnItsWall()
    {
        using (var shop = new ShopProcess())
        using (var player = InHardDecoration(shop))
        {
            player.Send("frames 60");
            PickGood(player, 4, "70031");
            Click(player, 960, 600);
            string papered = player.Where(NorthWall);
            Click(player, 960, 600); // the papered wall: its width, height and turn (mm, degrees)
            const string Rows = "Canvas/UIAttrWallpaper/panel/";
            Assert.Contains("input \"600\"", player.Tree(Rows + "row0"));
            player.Send("set " + Rows + "row0/Slider 1200"); // a repeat twice as wide
            string wider = player.Where(NorthWall);
            Assert.NotEqual(Regex.Match(papered, "uv0 .*").Value, Regex.Match(wider, "uv0 .*").Value);
            player.Send("type " + Rows + "row2/InputField 90"); // typed: a quarter turn
            player.Send("key Return");
            Assert.NotEqual(Regex.Match(wider, "uv0 .*").Value, Regex.Match(player.Where(NorthWall), "uv0 .*").Value);
        }
    }

    [Fact]
    public void TheBrickTablesLoadFromTheirDataFilesOneEntryPerPatternInTheProgrammeOrder()
    {
        var tables = new LoadDataManager();
        tables.LoadAllData(); // StreamingAssets/Data/item_{single,double,multi}brick.data, protobuf
        Assert.Equal(new[] { 5, 24, 62 }, new[] { tables.ItemSingleConfig.items.Count, tables.ItemDoublekConfig.items.Count, tables.ItemMultiConfig.items.Count });
        Assert.Equal("m_singleBrick_4", tables.GetSingleConfig(4).item_icon);
        Assert.Equal(23u, tables.GetDoubleConfig(23).item_id);
        Assert.Equal("m_multiBrick_61", tables.GetMultiConfig(61).item_icon);
    }
}
