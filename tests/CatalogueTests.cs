/*
 * Exercises the main window's catalogue tabs against a fresh ShopProcess per test, clicking and
 * typing through a PlayerSession and polling the shown tree until expected goods ids, thumbnail
 * paths or tips appear. Most tests start in a template room or a drawn room built by other test
 * classes, open a tab, then check paging, search and filters by which ids arrive and which leave.
 * Placement tests read each new model's name from the Model node, where it ends in & and the goods
 * id, and query its layer, position and components. One test disposes the shop part-way so a
 * second copy can only come from what the session already holds.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The catalogue of the main window against the shop-server replacement: goods lists and paging, search, the
/// brand hall, my records, template rooms, and placing a good's model (downloaded, decrypted, loaded and cached).
/// </summary>
public class CatalogueTests
{
    /// <summary>
    /// Goods is the content node holding one child per good, named by its id; List is the slider
    /// panel that also holds Page, Search and Filter.
    /// </summary>
    internal const string Main = "Canvas/UIMain/bg/", List = Main + "panel/UICommSliderPanel/", Goods = List + "Scroll/Viewport/Content";

    /// <summary>
    /// Toggle2 opens the model library; 1008 showing means the first page has come, and the
    /// returned tree is that content.
    /// </summary>
    internal static string OpenModelLibrary(PlayerSession player)
    {
        player.Send("click " + Main + "tags/Toggle2");
        return player.WaitForTree(Goods, "1008");
    }

    [Fact]
    public void ACategoryListsItsGoodsWithThumbnailsPageByPage()
    {
        using (var shop = new ShopProcess())
        using (var player = ViewCameraTests.InATemplateRoom(shop))
        {
            OpenModelLibrary(player);
            // Eight loaded thumbnails mean page one is full: 1001 shows and 1009 does not, so ids
            // 1001 to 1008 make a page of eight and there are two pages.
            string goods = player.Until(Goods, t => Regex.Matches(t, "frame  rawimage").Count == 8);
            Assert.Contains("1001  button", goods);
            Assert.DoesNotContain("1009", goods);
            Assert.Contains("1/2页", player.Tree(List + "Page"));
            player.Send("click " + List + "Page/pageItem(Clone)/next");
            // Requiring 1001 gone as well as 1013 present keeps the poll from matching a list that
            // still shows page one.
            goods = player.Until(Goods, t => t.Contains("1013") && !t.Contains("1001"));
            Assert.Contains("1009  button", goods);
            Assert.Contains("2/2页", player.Tree(List + "Page"));
            // Category 2, then its sub-item 213, narrows the list to one page; its arrival is told
            // by 1018 coming and 1013 leaving.
            player.Send("click " + Main + "modelGrid/2");
            player.Send("click " + Main + "modelGrid/2/panel/21/grid/213");
            goods = player.Until(Goods, t => t.Contains("1018") && !t.Contains("1013"));
            Assert.Contains("1011  button", goods);
            Assert.Contains("1/1页", player.Tree(List + "Page"));
        }
    }

    [Fact]
    public void GoodsAreFoundByKeywordByColourAndByBrand()
    {
        using (var shop = new ShopProcess())
        using (var player = ViewCameraTests.InATemplateRoom(shop))
        {
            OpenModelLibrary(player);
            player.Send("type " + List + "Search/Input 沙发");
            player.Send("click " + List + "Search/Button");
            // The keyword result is told by 1016 coming and 1003 leaving; the other listed ids
            // must be in that same list.
            string goods = player.Until(Goods, t => t.Contains("1016") && !t.Contains("1003"));
            Assert.True(new[] { "1001", "1002", "1014", "1015" }.All(goods.Contains), goods);
            player.Send("type " + List + "Search/Input 冰箱");
            player.Send("click " + List + "Search/Button");
            // A keyword with no match shows a tip on TopCanvas and leaves the list with no buttons
            // at all.
            Assert.Contains("暂无商品", player.WaitForTree("TopCanvas", "暂无商品"));
            Assert.DoesNotContain("button", player.Until(Goods, t => !t.Contains("button")));
            player.Send("click " + List + "Filter/Color");
            // Colour option 1 keeps 1004 and 1006 and drops 1001; the brand option chosen next
            // drops 1006 too, so it narrows the colour result rather than replacing it.
            player.Send("click " + List + "Filter/Color/Template/1");
            goods = player.Until(Goods, t => t.Contains("1006"));
            Assert.Contains("1004  button", goods);
            Assert.DoesNotContain("1001", goods);
            player.Send("click " + List + "Filter/Brand");
            player.Send("click " + List + "Filter/Brand/Template/3");
            goods = player.Until(Goods, t => t.Contains("1004") && !t.Contains("1006"));
            Assert.Contains("1004  button", goods);
            Assert.Contains("text \"森林物语\"", player.Tree(List + "Filter/Brand/Label"));
        }
    }

    [Fact]
    public void TheBrandHallPagesFiltersSearchesAndListsABrandsGoods()
    {
        const string Hall = Main + "panel/panel_4/";
        using (var shop = new ShopProcess())
        using (var player = ViewCameraTests.InATemplateRoom(shop))
        {
            player.Send("click " + Main + "tags/Toggle4");
            // Brands are told apart by thumbnail paths: page one runs from 1.png to 6.png and
            // there are two pages.
            string brands = player.WaitForTree(Hall + "list", "thumbs/6.png");
            Assert.Contains("thumbs/1.png", brands);
            Assert.Contains("1/2页", player.Tree(Hall + "bottom"));
            player.Send("click " + Hall + "bottom/pageItem(Clone)/next");
            // Page two is recognised by 8.png present and 1.png gone, and holds 7.png as well.
            brands = player.Until(Hall + "list", t => t.Contains("thumbs/8.png") && !t.Contains("thumbs/1.png"));
            Assert.Contains("thumbs/7.png", brands);
            // Filter option 1 gives a list with 6.png but neither 8.png nor 3.png.
            player.Send("click " + Hall + "panel_0/obj/1");
            brands = player.Until(Hall + "list", t => t.Contains("thumbs/6.png") && !t.Contains("thumbs/8.png"));
            Assert.DoesNotContain("thumbs/3.png", brands);
            // The search keeps 2.png and 7.png and drops 1.png; clicking brand 7 afterwards lists
            // its goods, among them 1017.
            player.Send("type " + Hall + "search 雅");
            player.Send("click " + Hall + "searchBtn");
            brands = player.Until(Hall + "list", t => t.Contains("thumbs/7.png"));
            Assert.Contains("thumbs/2.png", brands);
            Assert.DoesNotContain("thumbs/1.png", brands);
            player.Send("click " + Hall + "list/content/7");
            Assert.Contains("1017", player.WaitForTree(Hall + "list", "1017"));
            // A search with no brand opens UINull under Canvas instead of an empty list.
            player.Send("type " + Hall + "search 无此品牌");
            player.Send("click " + Hall + "searchBtn");
            Assert.Contains("UINull", player.WaitForTree("Canvas", "UINull"));
        }
    }

    [Fact]
    public void MyRecordsListSavedPlansAndFavouritesWithPagingAndSearch()
    {
        // The orders written below are ids 501 to 512 of uid 1, each named 书房 when i is a multiple
        // of 4 and 客厅 otherwise, followed by i: 书房4, 书房8, 书房12 and nine 客厅 names.
        const string My = Main + "panel/panel_5/";
        using (var shop = new ShopProcess())
        {
            // The first user to register gets uid 1: twelve saved plans and three favourites of theirs.
            File.WriteAllText(shop.StateFile("orders"), "[" + string.Join(",", Enumerable.Range(1, 12).Select(i =>
                "{\"id\":\"" + (500 + i) + "\",\"uid\":\"1\",\"name\":\"" + (i % 4 == 0 ? "书房" : "客厅") + i + "\",\"order_img\":\"files/blank.png\",\"create_time\":\"2020-04-" + (10 + i) + " 10:00:00\"}")) + "]");
            // Favourites of uid 1 are 1001 and 1008; the uid 2 row must not show.
            File.WriteAllText(shop.StateFile("favorites"), "[{\"uid\":\"1\",\"rid\":\"1001\"},{\"uid\":\"1\",\"rid\":\"1008\"},{\"uid\":\"2\",\"rid\":\"1003\"}]");
            using (var player = MainSceneTests.LogIn(shop))
            {
                player.Send("click " + Main + "tags/Toggle5");
                // Plans 12 and 11 are on page one and 1 and 2 on page two, so the list runs from
                // the highest number down; the create time of plan 12 is day 10 + 12.
                string plans = player.WaitForTree(My + "list", "客厅11");
                Assert.Contains("书房12", plans);
                Assert.Contains("2020-04-22 10:00:00", plans);
                Assert.Contains("1/2页", player.Tree(My + "bottom"));
                player.Send("click " + My + "bottom/pageItem(Clone)/next");
                // The quote after 客厅1 stops the check from matching 客厅10, 客厅11 or 客厅12.
                plans = player.Until(My + "list", t => t.Contains("客厅1\"") && !t.Contains("书房12"));
                Assert.Contains("客厅2", plans);
                player.Send("type " + My + "search 书房");
                player.Send("click " + My + "searchBtn");
                // The wait needs 书房4 and no 客厅 name at all.
                plans = player.Until(My + "list", t => t.Contains("书房4") && !t.Contains("客厅"));
                Assert.Contains("书房8", plans);
                // Setting kind to 1 switches the list to favourites, whose thumbnails are named by
                // goods id.
                player.Send("set " + My + "kind 1");
                string favourites = player.WaitForTree(My + "list", "thumbs/1001.png");
                Assert.Contains("1008  button", favourites);
                Assert.DoesNotContain("1003", favourites);
            }
        }
    }

    [Fact]
    public void TemplateRoomsAreSearchedAndOneOpensWithItsFurniture()
    {
        const string Rooms = Main + "panel/panel_1/";
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            player.Send("click " + Main + "tags/Toggle1");
            string rooms = player.WaitForTree(Rooms + "list", "现代卧室");
            Assert.Contains("现代客厅", rooms);
            player.Send("type " + Rooms + "search 卧室");
            player.Send("click " + Rooms + "searchBtn");
            // Searching 卧室 drops 现代客厅 and keeps 中式卧室.
            rooms = player.Until(Rooms + "list", t => !t.Contains("现代客厅"));
            Assert.Contains("中式卧室", rooms);
            player.Send("type " + Rooms + "search 厨房");
            player.Send("click " + Rooms + "searchBtn");
            // A search matching no room opens UINull; the successful search after it must take
            // UINull away again.
            Assert.Contains("UINull", player.WaitForTree("Canvas", "UINull"));
            player.Send("type " + Rooms + "search 客厅");
            player.Send("click " + Rooms + "searchBtn");
            player.WaitForTree(Rooms + "list", "现代客厅");
            Assert.DoesNotContain("UINull", player.Tree("Canvas"));
            // Press from HouseDrawingTests opens template room 901.
            HouseDrawingTests.Press(player, Rooms + "list/content/901");
            // The room's two goods download side by side and finish in no fixed order.
            string models = player.Until("Model", t => t.Contains("&1001") && t.Contains("&1003"));
            Assert.Contains("&1001", models);
            Assert.Contains("&1003", models);
            // ImportObj gets an area child once the room is in, and no UIWaitFor may be left on
            // TopCanvas; waiting for the node's own name just returns its current tree.
            Assert.Contains("area", player.WaitForTree("Canvas/ImportObj", "area"));
            Assert.DoesNotContain("UIWaitFor", player.WaitForTree("TopCanvas", "TopCanvas"));
        }
    }

    [Fact]
    public void AClickedGoodIsPlacedAtTheMouseAndASecondCopyComesFromTheCache()
    {
        using (var shop = new ShopProcess())
        using (var player = ViewCameraTests.InATemplateRoom(shop))
        {
            OpenModelLibrary(player);
            // The plan view looks down on the room's middle, (2.5, 2): the lamp goes where the mouse points on the floor.
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "/1006");
            // The regex takes the whole model name, the non-space run ending in &1006, so it can
            // be addressed under Model.
            string lamp = Regex.Match(player.WaitForTree("Model", "&1006"), @"\S+&1006").Value;
            player.Send("click " + Goods + "/1008");
            string picture = Regex.Match(player.WaitForTree("Model", "&1008"), @"\S+&1008").Value;
            // The lamp must be on the floor layer at x 2.5, z 2.0 under the mouse, with y anywhere
            // from -0.9 to 0.9 as the pattern allows; the picture goes to the wall layer with the
            // wall-drag component.
            Assert.Matches(@"layer Jiaju_floor, position \(2\.5, -?0\.\d, 2\.0\), components .*TuoDongFloor", player.Ask("info Model/" + lamp));
            Assert.Matches(@"layer Jiaju_wall, .*TuoDongQiangMian", player.Ask("info Model/" + picture));
            // With the shop disposed, the second 1006 can only be built from what the session
            // already holds; the check counts two &1006 names.
            shop.Dispose();
            player.Send("click " + Goods + "/1006");
            Assert.Equal(2, Regex.Matches(player.Until("Model", t => Regex.Matches(t, "&1006").Count == 2), "&1006").Count);
        }
    }

    [Fact]
    public void ASelectedGoodsDetailShowsItsSellerAndLinkBesideRecommendedGoods()
    {
        using (var shop = new ShopProcess())
        using (var player = ViewCameraTests.InATemplateRoom(shop))
        {
            OpenModelLibrary(player);
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "/1006");
            player.WaitForTree("Model", "&1006");
            // Pressing and releasing in place selects the lamp under the mouse, opening UIProduct
            // with its recommended goods.
            player.Send("down 0");
            player.Send("up 0");
            string recommended = player.WaitForTree("Canvas/UIProduct/bg/gridContent", "thumbs/1004.png");
            Assert.Contains("1001  button", recommended);
            Assert.Contains("text \"落地灯\"", player.Tree("Canvas/UIProduct/bg/m_name"));
            // change swaps the recommendations for a set holding 1007; details then opens
            // UIProperty showing seller 10, and its own details button logs the product link for
            // 1006.
            player.Send("click Canvas/UIProduct/bg/change");
            Assert.Contains("1007  button", player.WaitForTree("Canvas/UIProduct/bg/gridContent", "thumbs/1007.png"));
            player.Send("click Canvas/UIProduct/bg/details");
            Assert.Contains("商家:10", player.WaitForTree("Canvas/UIProperty", "商家:10"));
            player.Send("click Canvas/UIProperty/bg/details");
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=products&id=1006"));
        }
    }

    [Fact]
    public void ACeilingLampHangsAtWallHeightFromTheCeilingPlanAndStaysUnderTheMouseOnTheFloorPlan()
    {
        const string View = "Canvas/UIComm/GongJu/ViewMode/2D";
        using (var shop = new ShopProcess())
        using (var player = HouseDrawingTests.StartDrawing(shop))
        {
            HouseDrawingTests.DrawRoom(player);
            OpenModelLibrary(player);
            player.Send("hover " + View);
            // dingmian picks the ceiling plan; 30 frames pass before the mouse is placed.
            player.Send("click " + View + "/Pnl/dingmian");
            player.Send("frames 30");
            // Both plans show the room's middle, (2, 1.5), at the screen's; on the ceiling plan the lamp hangs at the drawn walls' 2.9 m.
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "/1007");
            string lamp = Regex.Match(player.WaitForTree("Model", "&1007"), @"\S+&1007").Value;
            // y 2.9 is the drawn walls' height, the x and z those of the room's middle.
            Assert.Contains("at (2, 2.9, 1.5)", player.Where("Model/" + lamp));
            // A second one comes from the cache, its download over before the bar follows the mouse: it hangs there too.
            player.Send("mouse 3 2.9 1");
            player.Send("click " + Goods + "/1007");
            // The new lamp is the one of the two &1007 names that is not the first; Single fails
            // if the count of others is not exactly one.
            string cached = Regex.Matches(player.Until("Model", t => Regex.Matches(t, "&1007").Count == 2), @"\S+&1007").Cast<Match>().Single(m => m.Value != lamp).Value;
            Assert.Contains("at (3, 2.9, 1)", player.Where("Model/" + cached));
            // Clicking the screen's middle hits the first lamp and opens its product panel.
            HouseDrawingTests.Click(player, 960, 540);
            Assert.Contains("水晶吊灯", player.WaitForTree("Canvas/UIProduct", "水晶吊灯"));
            player.Send("hover " + View);
            // pingmian returns to the floor plan, where the third lamp lands at floor height, y 0,
            // under the mouse.
            player.Send("click " + View + "/Pnl/pingmian");
            player.Send("frames 30");
            player.Send("mouse 960 540");
            player.Send("click " + Goods + "/1007");
            string second = Regex.Matches(player.Until("Model", t => Regex.Matches(t, "&1007").Count == 3), @"\S+&1007").Cast<Match>().Single(m => m.Value != lamp && m.Value != cached).Value;
            Assert.Contains("at (2, 0, 1.5)", player.Where("Model/" + second));
        }
    }

    [Fact]
    public void UndoRightAfterAPlacementHidesThePlacedGoodAndLeavesTheOneBefore()
    {
        using (var shop = new ShopProcess())
        using (var player = HouseDrawingTests.StartDrawing(shop))
        {
            HouseDrawingTests.DrawRoom(player);
            // The 3D view is chosen so the mouse can be aimed at world points on the floor.
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("frames 30");
            OpenModelLibrary(player);
            player.Send("mouse 1 0 1");
            player.Send("click " + Goods + "/1006");
            string lamp = "Model/" + Regex.Match(player.WaitForTree("Model", "&1006"), @"\S+&1006").Value;
            player.Send("mouse 3 0 2");
            player.Send("click " + Goods + "/1001");
            string sofa = "Model/" + Regex.Match(player.WaitForTree("Model", "&1001"), @"\S+&1001").Value;
            Assert.Contains("at (1, 0, 1)", player.Where(lamp));
            // Ctrl+Z right after the sofa's placement must make only the sofa inactive, leaving
            // the lamp active and where it was.
            player.Send("key LeftControl+Z");
            player.Send("frames 2");
            Assert.Contains("(inactive)", player.Tree(sofa));
            Assert.DoesNotContain("(inactive)", player.Tree(lamp));
            Assert.Contains("at (1, 0, 1)", player.Where(lamp));
        }
    }

}
