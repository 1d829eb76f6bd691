using System.IO;
using System.Linq;
using Xunit;

/// <summary>The welcome panel, the main window's tabs, the title bar and the toolbar, as a logged-in user works them.</summary>
public class MainWindowTests
{
    /// <summary>
    /// Both prefixes end in a slash so that a child name can be appended directly, as in Main +
    /// "tags/Toggle2".
    /// </summary>
    const string Main = "Canvas/UIMain/bg/", Frame = "Canvas/UIComm/GongJu/mainFrame/";

    /// <summary>The commands for 150 frames after logging in go in one write, so no frame runs between a frame and its tree.</summary>
    [Fact]
    public void TheProgressWindowShowsWhileTheCatalogueLoadsThenGivesWayToTheWelcomePanel()
    {
        // Each repetition advances one frame and then dumps TopCanvas, so the output holds 150
        // snapshots in frame order; passed as then, they are sent right after the login click.
        string frames = string.Concat(Enumerable.Repeat("frames 1\ntree TopCanvas\n", 150));
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop, then: frames))
        {
            string output = player.Output;
            // A positive index means UIProgress showed up in at least one snapshot; the later
            // checks look only at output from that first sighting onward.
            int progress = output.IndexOf("UIProgress");
            Assert.True(progress > 0, "the progress window never showed");
            // The label must read 0% at some point at or after the window first appears.
            Assert.Contains("label  text \"0%\"", output.Substring(progress));
            // Once the welcome panel is up, the progress window must be gone from TopCanvas.
            Assert.DoesNotContain("UIProgress", player.Tree("TopCanvas"));
        }
    }

    [Fact]
    public void TheTabsSwitchPanelsAndShowTheServersCategoriesOnceThereIsAHouse()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            // Before any house exists, the models tab only shows a tip on TopCanvas and its
            // panel_2 stays inactive.
            player.Send("click " + Main + "tags/Toggle2");
            Assert.Contains("请先绘制户型", player.Tree("TopCanvas"));
            Assert.Contains("panel_2 (inactive)", player.Tree(Main + "panel"));

            // Loading a room is what lets the same tab switch panels afterwards.
            OpenTemplateRoom(player);
            Assert.Contains("panel_0 (inactive)", player.Tree(Main + "panel"));
            player.Send("click " + Main + "tags/Toggle2");
            // One snapshot of the whole main window serves all of the panel and slider checks
            // below.
            string models = player.Tree(Main);
            Assert.Contains("panel_1 (inactive)", models);
            Assert.DoesNotContain("panel_2 (inactive)", models);
            Assert.Contains("布艺沙发", player.Tree(Main + "modelGrid"));
            Assert.Contains("UICommSliderPanel", models);
            // Each following toggle hides the grid or panel shown by the previous one, as the
            // inactive checks confirm.
            player.Send("click " + Main + "tags/Toggle3");
            Assert.Contains("modelGrid (inactive)", player.Tree(Main));
            Assert.Contains("沙发组合", player.Tree(Main + "combinationGrid"));
            player.Send("click " + Main + "tags/Toggle4");
            Assert.Contains("地板", player.Tree(Main + "panel/panel_4/panel_0"));
            Assert.Contains("combinationGrid (inactive)", player.Tree(Main));
            player.Send("click " + Main + "tags/Toggle5");
            // On the fifth tab, panel_4 is hidden and panel_5 is shown.
            string mine = player.Tree(Main + "panel");
            Assert.Contains("panel_4 (inactive)", mine);
            Assert.DoesNotContain("panel_5 (inactive)", mine);
        }
    }

    /// <summary>Help and video open the site's pages; import CAD closes the panel and lays the picked image as a tracing sheet.
    /// (Draw, search and trace are the first steps of the house-drawing, floor-plan library and tracing-image tests.)</summary>
    [Fact]
    public void TheWelcomePanelsButtonsOpenHelpVideoAndTheImageImport()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            player.WaitForTree("Canvas/UIWelcomePanel", "暂无户型图"); // the panel has started: its buttons listen
            player.Send("click Canvas/UIWelcomePanel/btns/help");
            // The player writes the URL it would open into its output, so WaitFor watches for that
            // line.
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=help_list"));
            player.Send("click Canvas/UIWelcomePanel/btns/video");
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=video"));
            Assert.Contains("UIWelcomePanel", player.Tree("Canvas"));
            // The CAD button closes the welcome panel before the file dialog is answered.
            player.Send("click Canvas/UIWelcomePanel/btns/cad");
            Assert.DoesNotContain("UIWelcomePanel", player.Tree("Canvas"));
            // The pick command answers the open-file dialog with blank.png from the test output's
            // data/files folder.
            player.Send("pick " + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "files", "blank.png"));
            Assert.Contains("rawimage", player.WaitForTree("Canvas/UILMTBtnPanel", "rawimage"));
        }
    }

    [Fact]
    public void TheWelcomePanelPagesTheUsersSavedPlansNewestFirst()
    {
        // The orders state file is written before logging in, so the welcome panel's first load
        // already finds the rows.
        using (var shop = new ShopProcess())
        {
            // Rows as the server keeps saved plans: eleven of user 1 (the first to register), one of another user.
            var rows = Enumerable.Range(1, 11).Select(i => "{\"id\":\"" + (100 + i) + "\",\"uid\":\"1\",\"name\":\"方案" + i + "\",\"order_img\":\"files/blank.png\"}")
                                 .Concat(new[] { "{\"id\":\"999\",\"uid\":\"2\",\"name\":\"别人的\",\"order_img\":\"files/blank.png\"}" });
            // The state folder may not exist before the server writes to it, so it is created
            // here.
            Directory.CreateDirectory(shop.StateFolder);
            File.WriteAllText(shop.StateFile("orders"), "[" + string.Join(",", rows) + "]");
            using (var player = MainSceneTests.LogIn(shop))
            {
                string first = player.WaitForTree("Canvas/UIWelcomePanel", "方案11");
                // Eleven plans make two pages, and the second page holds only 方案1, so page one
                // holds ten plans, from 方案11 down to 方案2.
                Assert.Contains("1/2页", first);
                // Each plan's button is named after its id, and 111 is the id of 方案11, the newest.
                Assert.Contains("111  button", first);
                Assert.DoesNotContain("暂无户型图", first);
                player.Send("click Canvas/UIWelcomePanel/page/pageItem(Clone)/next");
                // The closing quote keeps 方案10 and 方案11 from matching, so this waits for the label
                // 方案1 itself.
                string second = player.WaitForTree("Canvas/UIWelcomePanel", "方案1\"");
                Assert.Contains("2/2页", second);
                Assert.DoesNotContain("方案2\"", second);
                // The row with uid 2 belongs to another user and never appears on either page.
                Assert.DoesNotContain("别人的", second);
            }
        }
    }

    [Fact]
    public void TheTitleBarSwitchesFloorsAndOpensSettingsFeedbackAndHelp()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            player.Send("click Canvas/UITitle/bg/floor");
            // Adding a floor switches the title to the new 2层.
            player.Send("click Canvas/UIFloor/floors/newFloor");
            Assert.Contains("\"2层\"", player.Tree("Canvas/UITitle/bg/floor"));
            player.Send("click Canvas/UITitle/bg/floor");
            string floors = player.Tree("Canvas/UIFloor/floors/content");
            Assert.Contains("2层", floors);
            Assert.Contains("1层", floors);
            // Adding a basement switches the title to 负1层.
            player.Send("click Canvas/UIFloor/floors/newBasement");
            Assert.Contains("\"负1层\"", player.Tree("Canvas/UITitle/bg/floor"));

            player.Send("click Canvas/UITitle/bg/floorSetting");
            // The floor settings window opens with a height of 2900.
            Assert.Contains("height  input \"2900\"", player.Tree("Canvas/UIFloorSetting"));

            player.Send("click Canvas/UITitle/bg/grid/help");
            player.Send("click Canvas/UITitle/bg/grid/help/HelpPnl/changjian");
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=help_list"));
            player.Send("click Canvas/UITitle/bg/grid/talk_btn");
            // Opening feedback hides the help menu's panel.
            Assert.Contains("HelpPnl (inactive)", player.Tree("Canvas/UITitle/bg/grid/help"));
            Assert.Contains("submit  button", player.Tree("Canvas/UIFeedback"));
        }
    }

    /// <summary>Opens the server's template room 901: a 5 m by 4 m room with a sofa (1001) and a tea table (1003).</summary>
    static void OpenTemplateRoom(PlayerSession player)
    {
        if (!player.Tree(Main + "tags").Contains("Toggle1  toggle on")) player.Send("click " + Main + "tags/Toggle1"); // a click reloads the list
        // The server's room 901 has to be listed before its button can be clicked.
        player.WaitForTree(Main + "panel/panel_1/list", "901  button");
        player.Send("click " + Main + "panel/panel_1/list/content/901");
        // The tea table's object name ends in &1003, so its presence in Model shows that the
        // room's furniture has loaded.
        player.WaitForTree("Model", "&1003");
        player.Send("frames 10"); // the camera's move onto the room ends
    }

    [Fact]
    public void TheToolbarHidesWallsClearsFurnitureAndTheSceneAndStartsANewScene()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            OpenTemplateRoom(player);
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            // The 3D house only exists once the 3D view has built it, so the wall toggle is tested
            // after this wait.
            player.WaitForTree("ROOT", "House3D");
            player.Send("click " + Frame + "showBtn");
            // The isWall toggle hides House3D and a second press brings it back.
            player.Send("click " + Frame + "showBtn/Pnl/isWall");
            Assert.Contains("House3D (inactive)", player.Tree("ROOT"));
            player.Send("click " + Frame + "showBtn/Pnl/isWall");
            Assert.DoesNotContain("House3D (inactive)", player.Tree("ROOT"));

            player.Send("click " + Frame + "cleans");
            player.Send("click " + Frame + "cleans/Pnl/furnitureBtn");
            Assert.Contains("是否确认清空家具？", player.Tree("Canvas/UICommonTips"));
            player.Send("click Canvas/UICommonTips/bg/btns/btn1");
            // &100 matches both the sofa 1001 and the table 1003; the room survives, and 17.90
            // equals 4.76 m by 3.76 m, which is the 5 m by 4 m room less 240 mm of wall each way.
            Assert.DoesNotContain("&100", player.Tree("Model"));
            Assert.Contains("17.90m²", player.Tree("Canvas/ImportObj"));
            player.Send("click " + Frame + "cleans");
            player.Send("click " + Frame + "cleans/Pnl/canvasBtn");
            player.Send("click Canvas/UICommonTips/bg/btns/btn1");
            // Clearing the canvas, once confirmed, removes the room's info.
            Assert.DoesNotContain("RoomInfo", player.Tree("Canvas/ImportObj"));
            player.Send("click " + Frame + "cleans");
            // Clearing an already empty scene shows a tip on TopCanvas instead of a confirmation.
            player.Send("click " + Frame + "cleans/Pnl/canvasBtn");
            Assert.Contains("当前场景为空!", player.Tree("TopCanvas"));

            // A room is loaded again so that the new-scene button has something to discard.
            OpenTemplateRoom(player);
            player.Send("click " + Frame + "newApartment");
            Assert.Contains("新建场景", player.WaitForTree("TopCanvas", "新建场景"));
            Assert.DoesNotContain("RoomInfo", player.Tree("Canvas/ImportObj"));
        }
    }

    /// <summary>The tool menu's ceiling and plumbing buttons open their modules' windows (hard decoration's is the
    /// hard-decoration tests' first step; the closets' and VR's windows are not built yet).</summary>
    [Fact]
    public void TheToolMenusModuleButtonsOpenTheirWindows()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            OpenTemplateRoom(player);
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/ceilingBtn");
            // The ceiling window hides the GongJu toolbar while it is open.
            Assert.Contains("closeBtn  button", player.WaitForTree("Canvas/UICeiling", "closeBtn"));
            Assert.Contains("GongJu (inactive)", player.Tree("Canvas/UIComm"));
            // The ceiling window is closed first so that the tool menu can be opened again.
            player.Send("click Canvas/UICeiling/panel/closeBtn");
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
            player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/HydroelectricModule");
            Assert.Contains("UIHydroelectricModule", player.Tree("Canvas"));
        }
    }

    /// <summary>Presses the mouse on the middle of a control, where the Player's where puts it.</summary>
    /// <summary>Registers gina and logs her in with the pointer (the texts typed), then waits for the welcome panel.</summary>
    static PlayerSession LogInByPointer(ShopProcess shop)
    {
        // Login and Register are the paths of the two panels inside the same login window.
        const string Login = "Canvas/UILogin/Login/", Register = "Canvas/UILogin/Register/";
        var player = new PlayerSession(shop);
        // Presses go to a control's on-screen spot, so the panels are given frames to finish
        // moving before each press.
        player.Send("frames 20"); // the register panel slides off the login panel
        HouseDrawingTests.Press(player, Login + "Register");
        player.Send("frames 20");
        player.Send("type " + Register + "User gina");
        player.Send("type " + Register + "Pass pw");
        player.Send("type " + Register + "Rpass pw");
        HouseDrawingTests.Press(player, Register + "Register");
        // The tip 注册成功 confirms that the server accepted gina before the window is left.
        player.WaitForTree("TopCanvas", "注册成功");
        HouseDrawingTests.Press(player, Register + "fanhui");
        player.Send("frames 40"); // the window itself returns to (and empties) the login panel a second after 注册成功
        player.Send("type " + Login + "User gina");
        player.Send("type " + Login + "Pass pw");
        HouseDrawingTests.Press(player, Login + "Login");
        player.WaitForTree("Canvas", "UIWelcomePanel");
        return player;
    }

    /// <summary>Each control has its own place: the pointer reaches the toolbar's 3D and save, the product window's restore,
    /// the save window's sure and the goods list's pager.</summary>
    [Fact]
    public void TheToolbarProductSaveAndGoodsControlsArePressedWithThePointer()
    {
        using (var shop = new ShopProcess())
        using (var player = LogInByPointer(shop))
        {
            HouseDrawingTests.Settle(player, "暂无户型图");
            OpenTemplateRoom(player);
            player.Send("click Canvas/UIWelcomePanel/close");
            // The 3D button is pressed with the pointer this time, and the camera's 70 degree
            // pitch below shows that the view really changed.
            HouseDrawingTests.Press(player, "Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("frames 30");
            Assert.Contains("rotation (70, 0, 0)", ViewCameraTests.Camera(player));
            ModelEditTests.SelectTable(player);
            player.Send("type Canvas/UIProduct/bg/attrs/angle/InputField 90");
            player.Send("key Return");
            // The typed angle only takes effect after Return, which is why the key is sent.
            Assert.Contains("input \"90\"", player.Tree("Canvas/UIProduct/bg/attrs/angle"));
            HouseDrawingTests.Press(player, "Canvas/UIProduct/bg/restore");
            // Restore sets the angle back to 0.
            Assert.Contains("input \"0\"", player.Tree("Canvas/UIProduct/bg/attrs/angle"));
            HouseDrawingTests.Press(player, Frame + "save_as_btn");
            player.Send("type Canvas/UISave/bg/jibenPanel/InputField 我的家");
            HouseDrawingTests.Press(player, "Canvas/UISave/bg/sure");
            // A successful save shows 保存成功 and closes the save window.
            Assert.Contains("保存成功", player.WaitForTree("TopCanvas", "保存成功"));
            Assert.DoesNotContain("UISave", player.Tree("Canvas"));
            CatalogueTests.OpenModelLibrary(player);
            HouseDrawingTests.Press(player, CatalogueTests.List + "Page/pageItem(Clone)/next");
            // The pager reaches its second page only if the press hit next.
            Assert.Contains("2/2页", player.WaitForTree(CatalogueTests.List + "Page", "2/2页"));
        }
    }

    /// <summary>The pointer reaches the title bar's 提建议 and the feedback window's type and close, then the welcome panel's draw.</summary>
    [Fact]
    public void FeedbackFromTheTitleBarAndDrawingFromTheWelcomePanelArePressedWithThePointer()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            // The pointer tests wait for the welcome panel's empty-list text before pressing
            // anything.
            HouseDrawingTests.Settle(player, "暂无户型图");
            HouseDrawingTests.Press(player, "Canvas/UITitle/bg/grid/talk_btn");
            HouseDrawingTests.Press(player, "Canvas/UIFeedback/types/other");
            // Pressing the other toggle turns it on.
            Assert.Contains("other  toggle on", player.Tree("Canvas/UIFeedback/types"));
            HouseDrawingTests.Press(player, "Canvas/UIFeedback/close");
            Assert.DoesNotContain("UIFeedback", player.Tree("Canvas"));
            HouseDrawingTests.Press(player, "Canvas/UIWelcomePanel/btns/draw");
            // The draw button needs frames before the wall window appears and the welcome panel is
            // gone.
            player.Send("frames 20");
            string canvas = player.Tree("Canvas");
            Assert.Contains("UIWallAttr", canvas);
            Assert.DoesNotContain("UIWelcomePanel", canvas);
        }
    }
}
