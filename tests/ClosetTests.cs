/*
 * End-to-end tests that drive a running shop process through a player session's text commands
 * (click, mouse, down and up, type, set, key, frames) and check the scene tree and the where lines
 * the session returns. The helpers log in, draw the room, open a closet module, drop catalogue
 * items at room points, list top-level parts by name prefix and read vectors out of where lines.
 * Most tests chain them in the same order: open, drop, select with a click, then edit through the
 * toolbar and the attribute panel. Waiting is done by polling, three frames at a time, until the
 * tree shows what is expected or 20 seconds pass. The last test skips the player and calls the
 * shop's web API directly.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Closets and kitchen cabinets, in a 6 m by 4 m room drawn from (0, 0) to (6, 4). The closet modes' walk-through
/// camera stands in the room's middle; a drag over the floor turns it round to the south wall (z = 0), where the parts go.
/// </summary>
public class ClosetTests
{
    /// <summary>
    /// Scene-tree paths that the tests click and read. Goods is the list whose direct children are
    /// catalogue items named by goods id, and Attr is the content of the attribute panel, which
    /// holds the parameter rows.
    /// </summary>
    internal const string Window = "Canvas/UIYiGUI/", Goods = Window + "DingZhi_UI/YiGui_GoodsPanel/Scroll/Viewport/Content",
        Tools = Window + "Tools/", WaterTank = "Canvas/UIWaterTank/bg/sure", Trim = "Canvas/UIDingXian/panel/bg/sureBtn", Attr = "Canvas/UICommonAttribute/panel/scroll/content/";

    /// <summary>Logs in, draws the room (or not), opens a closet module (yigui: wardrobes, chugui: kitchen cabinets) and turns to the south wall.</summary>
    internal static PlayerSession Open(ShopProcess shop, string module, bool room = true)
    {
        PlayerSession p = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(p, "暂无户型图");
        if (room)
        {
            p.Send("click Canvas/UIWelcomePanel/btns/draw");
            // Lets the drawing view come up before the corners are clicked.
            p.Send("frames 20");
            // Five pixel clicks trace a closed outline, with the last corner repeating the first.
            // The outline is 1500 − 960 = 540 px by 900 − 540 = 360 px, which keeps the room's 6 :
            // 4 proportion.
            foreach (string corner in new[] { "960 540", "1500 540", "1500 900", "960 900", "960 540" })
                Click(p, corner);
            p.Send("key Escape");
            p.Send("key Escape");
        }
        // Without a room, Module also skips the camera drag, because there is no wall to turn to.
        Module(p, module, room);
        return p;
    }

    /// <summary>Opens a closet module from the toolbar; in a room, turns the view round to the south wall.</summary>
    internal static void Module(PlayerSession p, string module, bool room = true)
    {
        p.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        p.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/" + module);
        // Waits for a known item of the module's catalogue, so that later clicks find the goods
        // list filled.
        p.WaitForTree(Goods, module == "yigui" ? "单元柜800" : "地柜800");
        if (room)
        {
            // A left-button drag of 450 px to the right over the floor turns the camera to the
            // south wall, where the drop points lie.
            p.Send("mouse 1000 300");
            p.Send("down 0");
            p.Send("mouse 1450 300");
            p.Send("up 0");
        }
    }

    internal static void Click(PlayerSession p, string point)
    {
        // The mouse command takes a pixel pair, a three-number room point or an object path, as
        // these tests use it. The two frames after release let the click's effects reach the tree.
        p.Send("mouse " + point);
        p.Send("down 0");
        p.Send("up 0");
        p.Send("frames 2");
    }

    /// <summary>The scene's parts whose names start so (a part is named after its package and the time it came).</summary>
    internal static string[] Parts(PlayerSession p, string kind)
    {
        // Only lines that start with the prefix count, so indented children are skipped and only
        // top-level parts are found. The first space-separated token is the name, which drops any
        // state the line appends.
        return p.Tree().Split('\n').Where(l => l.StartsWith(kind)).Select(l => l.Split(' ')[0].Trim()).ToArray();
    }

    /// <summary>Drags a catalogue item to a point of the room and lets it go there once it has come; returns the new part.</summary>
    internal static string Drop(PlayerSession p, string item, string kind, string point)
    {
        // The names present before the drag, so the new part is whichever name appears afterwards.
        string[] before = Parts(p, kind);
        p.Send("mouse " + Goods + "/" + item);
        p.Send("down 0");
        p.Send("mouse " + point);
        string made = null;
        // Polls every three frames for up to 20 seconds while the button is still held. made stays
        // null if nothing new appears, and the assert below reports that.
        for (var watch = Stopwatch.StartNew(); made == null && watch.Elapsed.TotalSeconds < 20; p.Send("frames 3"))
            made = Parts(p, kind).Except(before).FirstOrDefault();
        // Sends the point again once the part exists, so the carried part moves there before the
        // button is released.
        p.Send("mouse " + point);
        p.Send("frames 2");
        p.Send("up 0");
        p.Send("frames 2");
        // A part is named after the second it came in: the next comes in a later one.
        System.Threading.Thread.Sleep(1050 - System.DateTime.Now.Millisecond);
        Assert.NotNull(made);
        return made;
    }

    /// <summary>The three numbers after a label of a where line ("at", "rotation", "scale", "box").</summary>
    internal static float[] Vec(string where, string label)
    {
        // Matches the label followed by three numbers in parentheses: "at (1.6, 1, 0.35)" gives
        // 1.6, 1 and 0.35. The invariant culture reads dot decimals whatever the machine's
        // culture.
        Match m = Regex.Match(where, label + @" \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        // Fails with the whole where line as the message when the label is missing.
        Assert.True(m.Success, where);
        return Enumerable.Range(1, 3).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>Runs frames until the goods list shows these items (named by their goods id); returns the items it shows.</summary>
    static string[] Items(PlayerSession p, params string[] expected)
    {
        string[] items = null;
        // Repeats until the list equals expected in order or 20 seconds pass. It returns the last
        // list seen, so a caller's Assert.Equal shows what was there instead.
        for (var watch = Stopwatch.StartNew(); (items == null || !items.SequenceEqual(expected)) && watch.Elapsed.TotalSeconds < 20; p.Send("frames 3"))
            items = Regex.Matches(p.Tree(Goods), @"\n  (\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        return items;
    }

    [Fact]
    public void TheCatalogueBrowsesByCategorySearchesAndPicksAVariant()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "yigui", false))
        {
            string menu = p.Tree(Window + "DingZhi_UI/YiGui_Menu");
            Assert.Contains("1381  toggle on", menu);
            Assert.Contains("text \"配件\"", menu);
            Assert.Contains("dropdown 0 \"单元柜\"", p.Tree(Window + "DingZhi_UI/YiGui_GoodsPanel/sanjiBg"));
            Assert.Equal(new[] { "11001", "12001", "13001" }, Items(p, "11001", "12001", "13001"));
            Assert.Contains("单元柜600", p.WaitForTree(Goods + "/11001", "单元柜600"));
            // Another category replaces the goods list with its own two items.
            p.Send("click " + Window + "DingZhi_UI/YiGui_Menu/Viewport/Content/1382");
            Assert.Equal(new[] { "14001", "15001" }, Items(p, "14001", "15001"));
            Assert.Contains("text \"层板\"", p.Tree(Goods + "/14001"));
            // The search narrows the list. The next category press clears the search field, and
            // the full list comes back.
            p.Send("type " + Window + "DingZhi_UI/Search 门");
            p.Send("click " + Window + "DingZhi_UI/SearchBtn");
            Assert.Equal(new[] { "15001" }, Items(p, "15001"));
            HouseDrawingTests.Press(p, Window + "DingZhi_UI/YiGui_Menu/Viewport/Content/1381");
            Assert.Contains("input \"\"", p.Tree(Window + "DingZhi_UI/Search"));
            Items(p, "11001", "12001", "13001");
            p.WaitForTree(Goods + "/11001", "单元柜600");
            // Picking a variant from an item's dropdown puts the variant's goods id in place of
            // the item's id.
            HouseDrawingTests.Press(p, Goods + "/11001/goodDrop/Viewport/Content/单元柜600");
            string item = p.WaitForTree(Goods, "11002");
            Assert.Contains("text \"单元柜600\"", item);
            Assert.Contains("单元柜600 YG-11002", p.Tree(Goods + "/11002/Pnl"));
            p.Send("click " + Window + "closeBtn");
            // The kitchen module reuses the same window with its own menu.
            Module(p, "chugui", false);
            Assert.Contains("吊柜", p.Tree(Window + "DingZhi_UI/YiGui_Menu"));
        }
    }

    [Fact]
    public void PartsDraggedInSnapToTheWallAndTheirNeighboursAndFitTheCabinet()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "yigui"))
        {
            string unit = Drop(p, "11001", "单元柜", "1.6 0.5 0.01");
            float[] at = Vec(p.Where(unit), "at");
            Assert.Equal(new float[] { 0, 0, 0 }, Vec(p.Where(unit), "rotation"));
            Assert.Equal(1f, at[1], 3);                      // on the floor: half its 2 m height up
            Assert.InRange(at[2], 0.3f, 0.4f);                // its back (0.289 behind it) on the wall
            Assert.Matches("input \"\\d+\"", p.Tree("Canvas/SizeText"));
            // Dropped 0.75 m further along than the first unit, yet expected exactly 0.8 m away,
            // one unit's width, because it snaps to its neighbour.
            string next = Drop(p, "11001", "单元柜", "2.35 0.5 0.01");
            float[] at2 = Vec(p.Where(next), "at");
            Assert.Equal(at[0] + 0.8f, at2[0], 2);            // side by side with the first
            Assert.Equal(at[2], at2[2], 3);
            p.Send("click " + Window + "DingZhi_UI/YiGui_Menu/Viewport/Content/1382");
            p.WaitForTree(Goods, "14001");
            // Dropped at the unit's own x, 1.2 m up and 0.45 m out, which is inside the unit, so
            // the shelf becomes the unit's child.
            string shelf = Drop(p, "14001", "层板", at[0].ToString(CultureInfo.InvariantCulture) + " 1.2 0.45");
            Assert.Contains(shelf, p.Tree(unit));
            // 0.8 m minus two 18 mm side boards is 0.764, the width the shelf is scaled to.
            Assert.Equal(0.764f, Vec(p.Where(unit + "/" + shelf), "scale")[0], 3);   // between the sides
        }
    }

    internal static string Num(float f) { return f.ToString(CultureInfo.InvariantCulture); }

    [Fact]
    public void ACabinetResizesWithItsBoardsKeptThickAndAFrameTakesItsAdvancedParameters()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "yigui"))
        {
            string unit = Drop(p, "11001", "单元柜", "1.6 0.5 0.01");
            float x = Vec(p.Where(unit), "at")[0];
            Click(p, Num(x) + " 0.04 0.64");                   // the plinth: the cabinet itself
            Assert.Contains("input \"800\"", p.WaitForTree(Attr + "parameter/default/row0", "800"));
            // Typing 1000 into the width row, which showed 800, gives a scale x of 1000 / 800 =
            // 1.25.
            p.Send("type " + Attr + "parameter/default/row0/InputField 1000");
            p.Send("key Return");
            // Row 4 lifts the cabinet 100 mm, so its centre goes from 1 m to 1.1 m.
            p.Send("type " + Attr + "parameter/default/row4/InputField 100");
            p.Send("key Return");
            string where = p.Where(unit);
            Assert.Equal(1.25f, Vec(where, "scale")[0], 3);
            Assert.Equal(1.1f, Vec(where, "at")[1], 3);         // 100 mm off the floor
            // The drawer's own x scale is set against its parent's 1.25, so the product of the two
            // is 0.995.
            Assert.Equal(0.995f, Vec(p.Where(unit + "/chouti_1"), "scale")[0] * 1.25f, 3);
            // Under the Board tool a click selects a single board, whose thickness row then reads
            // 18.
            p.Send("click " + Tools + "Board");
            // The resized cabinet is 0.8 × 1.25 = 1 m wide, so its right side lies 0.5 m from its
            // centre.
            float right = Vec(p.Where(unit), "at")[0] + 0.5f;
            Click(p, Num(right) + " 1.2 0.35");                // its right side board
            Assert.Contains("input \"18\"", p.WaitForTree(Attr + "parameter/default/row0", "\"18\""));
            // Switches back to the Closet tool, so the next click selects the whole frame.
            p.Send("click " + Tools + "Closet");
            string frame = Drop(p, "12001", "框架", "4.3 0.5 0.01");
            Click(p, "4.3 1.2 0.2");                           // through its open front onto its back
            HouseDrawingTests.Press(p, Attr + "parameter/jzTogg");
            p.WaitForTree(Attr + "parameter/jz/senior", "侧边状态");
            HouseDrawingTests.Press(p, Attr + "parameter/jz/senior/1/Dropdown");  // the rows stand one under another: it opens
            // The dropdown opens with option 2 chosen. Setting the other option turns off one side
            // board only.
            Assert.Contains("dropdown 2 \"双侧板\" open", p.Tree(Attr + "parameter/jz/senior/1"));
            p.Send("set " + Attr + "parameter/jz/senior/1/Dropdown 左侧板");
            string boards = p.WaitForTree(frame, "zuoceban (inactive)");
            Assert.Contains("zuoceban (inactive)", boards);
            Assert.DoesNotContain("youceban (inactive)", boards);
            HouseDrawingTests.Press(p, "Canvas/UICommonAttribute/panel/closeBtn");
            // Closing the panel removes it from the tree.
            Assert.DoesNotContain("UICommonAttribute", p.Tree("Canvas"));
        }
    }

    [Fact]
    public void DoorsAndDrawersOpenAndCloseAndTheToolbarUndoesRedoesClearsAndHides()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "yigui"))
        {
            string unit = Drop(p, "11001", "单元柜", "1.6 0.5 0.01");
            // The drawer's z before opening, which is the reference for both the open and the
            // closed checks.
            float drawer = Vec(p.Where(unit + "/chouti_1"), "at")[2];
            p.Send("click " + Tools + "OpenDoor");
            Assert.Equal(270f, Vec(p.Where(unit + "/pingbanmen"), "rotation")[1], 1);   // turned out about its left edge
            Assert.Equal(drawer + 0.289f, Vec(p.Where(unit + "/chouti_1"), "at")[2], 3); // out by half the depth
            // A second OpenDoor puts the door and the drawer back to their starting values.
            p.Send("click " + Tools + "OpenDoor");
            Assert.Equal(0f, Vec(p.Where(unit + "/pingbanmen"), "rotation")[1], 1);
            Assert.Equal(drawer, Vec(p.Where(unit + "/chouti_1"), "at")[2], 3);
            p.Send("click " + Tools + "Board");
            Click(p, Num(Vec(p.Where(unit), "at")[0]) + " 1.4 0.647");   // the door
            // The open mode moves the hinge, so the next opening turns the door to 90 instead of
            // 270 degrees.
            p.Send("set " + Attr + "openMode/Dropdown 右开");
            p.Send("click " + Tools + "OpenDoor");
            Assert.Equal(90f, Vec(p.Where(unit + "/pingbanmen"), "rotation")[1], 1);   // about its right edge now
            p.Send("click " + Tools + "OpenDoor");
            p.Send("click " + Tools + "Closet");
            // ShowState/Cabinets toggles: the first click hides the door and the second shows it
            // again.
            p.Send("click " + Tools + "ShowState/Cabinets");
            Assert.Contains("pingbanmen (inactive)", p.Tree(unit));
            p.Send("click " + Tools + "ShowState/Cabinets");
            Assert.DoesNotContain("pingbanmen (inactive)", p.Tree(unit));
            // Revoke undoes the drop, leaving the unit inactive in the tree, and Recover brings it
            // back.
            p.Send("click " + Tools + "Revoke");
            Assert.Contains(unit + " (inactive)", p.Tree());
            p.Send("click " + Tools + "Recover");
            Assert.DoesNotContain(unit + " (inactive)", p.Tree());
            Drop(p, "11001", "单元柜", "2.35 0.5 0.01");
            // Clear asks first, and confirming with btn1 removes every top-level unit.
            p.Send("click " + Tools + "Clear");
            p.WaitForTree("Canvas/UICommonTips", "是否清空当前界面所有衣柜");
            p.Send("click Canvas/UICommonTips/bg/btns/btn1");
            p.Send("frames 3");
            Assert.Empty(Parts(p, "单元柜"));
        }
    }

    /// <summary>Runs a placement button of the toolbar: the confirm bar, the cabinets picked (their tops), then its window's sure button.</summary>
    static void Place(PlayerSession p, string button, string sure, params string[] picks)
    {
        // The placement buttons sit in the toolbar's drop-down list.
        p.Send("click " + Tools + "dropDownList");
        p.Send("click " + Tools + "dropDownList/Pnl/" + button);
        p.WaitForTree("Canvas/UISureAndCancle", "sureBtn");
        foreach (string pick in picks) Click(p, pick);
        p.Send("click Canvas/UISureAndCancle/panel/sureBtn");
        // The window's sure button is clicked only once its tree line shows a button.
        p.WaitForTree(sure, "button");
        p.Send("click " + sure);
    }

    static string[] TwoBaseCabinets(PlayerSession p)
    {
        // Dropped 0.78 m apart, the two cabinets snap to 0.8 m, one unit's width.
        string a = Drop(p, "21001", "地柜", "1.6 0.5 0.01"), b = Drop(p, "21001", "地柜", "2.38 0.5 0.01");
        Assert.Equal(Vec(p.Where(a), "at")[0] + 0.8f, Vec(p.Where(b), "at")[0], 2);
        // Besides the two names, returns pick points on each cabinet's top, 0.82 m up and 0.3 m
        // from the wall.
        return new[] { a, b, Num(Vec(p.Where(a), "at")[0]) + " 0.82 0.3", Num(Vec(p.Where(b), "at")[0]) + " 0.82 0.3" };
    }

    [Fact]
    public void ACountertopATopLineAndASkirtingRunOverThePickedCabinetsWithAHoleForTheSink()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "chugui"))
        {
            string[] c = TwoBaseCabinets(p);
            // Selects the first cabinet first. The sink placement uses that selection, so Place
            // gets no picks.
            Click(p, c[2]);
            Place(p, "IsWaterTank", WaterTank);
            p.WaitForTree(c[0], "chutai36");
            Place(p, "taimianBtn", "Canvas/UITaiMian/bg/sure", c[2], c[3]);
            p.WaitForTree("", "qiandang");
            // With both cabinets picked, a single slab spans them.
            Assert.Single(Parts(p, "taimian"));                   // one slab over both cabinets
            string top = p.Where("taimian");
            Assert.Equal(0.82f, Vec(top, "at")[1], 3);           // on their tops: 100 mm legs and 720 mm
            // A plain box mesh has 24 vertices, four for each of its six faces, so more than 24
            // means the slab has a cut-out.
            Assert.True(int.Parse(Regex.Match(top, @"mesh (\d+) vertices").Groups[1].Value) > 24, top); // not a plain box: the sink's hole
            Place(p, "dingxianBtn", Trim, c[2], c[3]);
            p.WaitForTree("", "t_mesh");
            Place(p, "jiaoxianBtn", Trim, c[2], c[3]);
            // Up to 20 rounds of three frames, waiting for the skirting to join the top line as a
            // second t_mesh part.
            for (int i = 0; i < 20 && Parts(p, "t_mesh").Length < 2; i++) p.Send("frames 3");
            Assert.Equal(2, Parts(p, "t_mesh").Length);
        }
    }

    [Fact]
    public void SinksStovesSlidingDoorsAndHandlesArePlacedAndRestyled()
    {
        using (var shop = new ShopProcess())
        using (var p = Open(shop, "chugui"))
        {
            string[] c = TwoBaseCabinets(p);
            // The second cabinet gets a stove through the same window the sink used.
            Click(p, c[2]);
            Place(p, "IsWaterTank", WaterTank);
            Assert.Contains("chutai36", p.WaitForTree(c[0], "chutai36"));
            Click(p, c[3]);
            Place(p, "IsCookingBench", WaterTank);
            Assert.Contains("zaotai", p.WaitForTree(c[1], "zaotai"));
            p.Send("click " + Window + "closeBtn");
            // Opens the wardrobe module, this time with the camera turned to the wall.
            Module(p, "yigui");
            string frame = Drop(p, "12001", "框架", "4.3 0.5 0.01");
            Click(p, "4.3 1.2 0.2");
            p.Send("click " + Tools + "dropDownList");
            p.Send("click " + Tools + "dropDownList/Pnl/yimenBtn");
            // No picks are needed here: the click before selected the frame, so the bar is
            // confirmed at once.
            p.Send("click Canvas/UISureAndCancle/panel/sureBtn");
            p.Send("click Canvas/UIYiMen/bg/material");
            Assert.DoesNotMatch(@"\b10(11|18)\b", p.WaitForTree("Canvas/UICommMaterial", "6297")); // no beds among the sliding doors
            p.WaitForTree("Canvas/UICommMaterial/bg/List/Viewport/Content/6297", "rawimage http");
            p.Send("click Canvas/UICommMaterial/bg/List/Viewport/Content/6297");
            p.Send("click Canvas/UIYiMen/bg/sure");
            Assert.Contains("yimen_glass(Clone)", p.WaitForTree(frame, "yimen_glass(Clone)"));  // a pair of glass doors
            string unit = Drop(p, "11001", "单元柜", "1.6 0.5 0.01");
            string handle = unit + "/pingbanmen/handle_bar";
            p.WaitForTree(unit + "/pingbanmen", "handle_bar"); // the door's own handle: the drawer's may come first
            float[] centre = Vec(p.Where(handle), "at");
            p.Send("click " + Tools + "Board");
            Click(p, Num(centre[0]) + " 1.4 0.647");             // the door
            // The door's single handle row, whose buttons move and delete the handle.
            string row = Attr + "styleReplacement/UIStyleBashou(Clone)/Items/UIStyleBaShouItem(Clone)/";
            p.WaitForTree(row.TrimEnd('/'), "Delete");
            p.Send("click " + row + "Position");
            p.Send("click " + row + "PositionPanel/LeftUp");
            string moved = p.Where(handle);
            Assert.True(centre[0] - Vec(moved, "at")[0] > 0.3f && Vec(moved, "at")[1] - centre[1] > 0.7f, moved); // near the 0.8 x 1.65 m door's corner
            Assert.Equal(90f, Vec(moved, "rotation")[2], 1);        // and turned as the row's angle says
            p.Send("click " + row + "Delete");
            Assert.DoesNotContain("handle_bar", p.Tree(unit + "/pingbanmen"));
            // Add opens the style material list, and picking an item there puts that handle on the
            // door.
            p.Send("click " + Attr + "styleReplacement/UIStyleBashou(Clone)/Title/Add");
            p.WaitForTree("Canvas/UIStyleMaterial/panel/items/6686", "rawimage http");
            p.Send("click Canvas/UIStyleMaterial/panel/items/6686");
            Assert.Contains("handle_long", p.WaitForTree(unit + "/pingbanmen", "handle_long"));
        }
    }

    [Fact]
    public void ASavedPlanWithClosetsBringsThemBack()
    {
        using (var shop = new ShopProcess())
        using (var p = MainSceneTests.LogIn(shop))
        {
            p.Send("click Canvas/UIMain/bg/tags/Toggle1");
            // Waits until the second tab's list has loaded before scrolling it.
            p.WaitForTree("Canvas/UIMain/bg/panel/panel_1/list", "衣帽间");
            p.Send("mouse Canvas/UIMain/bg/panel/panel_1/list");
            p.Send("scroll -300");   // down to the last line
            HouseDrawingTests.Press(p, "Canvas/UIMain/bg/panel/panel_1/list/content/904");   // the seller's walk-in wardrobe
            string[] units = null;
            // Polls every three frames for up to 20 seconds until the plan's unit appears at the
            // top level.
            for (var watch = Stopwatch.StartNew(); (units == null || units.Length == 0) && watch.Elapsed.TotalSeconds < 20; p.Send("frames 3"))
                units = Parts(p, "单元柜");
            Assert.Single(units);
            string where = p.Where(units[0]);
            // Exact float equality holds because these are the printed numbers parsed back,
            // compared with the pose and box the plan stored.
            Assert.Equal(new float[] { 1.628f, 1, 0.349f }, Vec(where, "at"));
            Assert.Equal(new float[] { 0.8f, 2, 0.578f }, Vec(where, "box"));
            string boards = p.Tree(units[0]);
            foreach (string board in new[] { "youceban", "zuoceban", "dingban", "beiban", "cengban", "chouti_1", "pingbanmen" })
                Assert.Contains(board, boards);
            Assert.Contains("handle_bar", p.Tree(units[0] + "/chouti_1")); // a leaf without a model of its own stays
        }
    }

    [Fact]
    public void APlanKeepsOnlyTheClosetsLastSavedForItAndOnlyForALoggedInUser()
    {
        using (var shop = new ShopProcess())
        using (var web = new WebClient { Encoding = System.Text.Encoding.UTF8 })
        {
            var user = new NameValueCollection { { "username", "dora" }, { "password", "pw" }, { "password_confirm", "pw" } };
            // Registers and logs in over HTTP without the player; the token is taken from the data
            // field of the login reply.
            web.UploadValues(shop.Root + "controller=sapi&action=register", user);
            string token = Regex.Match(System.Text.Encoding.UTF8.GetString(web.UploadValues(shop.Root + "controller=sapi&action=login", user)), "\"data\":\"(\\w+)\"").Groups[1].Value;
            System.Func<string, string, string> save = (t, json) => System.Text.Encoding.UTF8.GetString(web.UploadValues(shop.Root + "controller=sapis&action=orderDesign",
                new NameValueCollection { { "token", t }, { "orderId", "901" }, { "json", json } }));
            // A save with an empty token answers with code 100.
            Assert.Contains("\"code\":\"100\"", save("", "[{\"name\":\"a\"}]"));
            // Two saves go to the same order, and the second list is expected to replace the
            // first.
            save(token, "[{\"name\":\"a\"}]");
            save(token, "[{\"name\":\"b\"}]");
            string detail = web.DownloadString(shop.Root + "controller=sapi&action=getOrderDetail&token=" + token + "&oid=901");
            // The stored json comes back as a string inside the reply, with its quotes escaped, so
            // the pattern looks for name between escaped quotes. A single match means only one
            // closet list remains.
            Assert.Single(Regex.Matches(detail, "\\\\\"name\\\\\""));
            Assert.Contains("\\\"b\\\"", detail);
        }
    }
}
