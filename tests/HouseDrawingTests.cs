/*
 * Drives a running player through text commands to test the floor plan: the player prints its
 * scene and canvas trees and object positions, and the assertions look for text in them.
 * StartDrawing (login, settle, draw button) has to come first; DrawRoom, Click and Press then give
 * the plan input, and the other test classes reuse these helpers as well. Each test owns its
 * ShopProcess and PlayerSession through using blocks, so every test starts from a fresh process.
 * Most screen points are plan metres turned into pixels at 90 px a metre, and a few tests switch
 * to the 108 px scale of the view centred on the house.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The floor plan, from the welcome panel's draw-house button. The plan view looks down from (0, 10, 0) with an
/// orthographic size of 6, so a plan point (x, z) is the screen pixel (960 + 90x, 540 + 90z).
/// </summary>
public class HouseDrawingTests
{
    /// <summary>
    /// Logs in, waits for the welcome panel to show its empty plan list and for loading to end,
    /// then presses the draw button; the 20 frames come before the caller's first plan input.
    /// </summary>
    internal static PlayerSession StartDrawing(ShopProcess shop)
    {
        PlayerSession player = MainSceneTests.LogIn(shop);
        // Settling comes before the draw click because the catalogue's loading reopens the welcome
        // panel, which could cover the panel a click had just opened.
        Settle(player, "暂无户型图");
        player.Send("click Canvas/UIWelcomePanel/btns/draw");
        player.Send("frames 20");
        return player;
    }

    /// <summary>Waits for the welcome panel to show <paramref name="plans"/> and for the catalogue's loading to end.</summary>
    internal static void Settle(PlayerSession player, string plans)
    {
        player.WaitForTree("Canvas/UIWelcomePanel", plans);
        // The catalogue's loading opens the welcome panel again as each of its trees ends: it has ended when the side
        // bar stays the same for 60 frames and the loading window is gone.
        string before;
        // Each round takes a snapshot of the side bar, runs 60 frames and compares; the loop ends
        // only when one round leaves UIMain unchanged and TopCanvas holds no UIProgress.
        do
        {
            before = player.Tree("Canvas/UIMain");
            player.Send("frames 60");
        }
        while (player.Tree("Canvas/UIMain") != before || player.Tree("TopCanvas").Contains("UIProgress"));
    }

    /// <summary>
    /// The mouse moves before the press so that down and up land at (x, y); button 0 is the left
    /// button, and button 1 makes the right click used to end a chain.
    /// </summary>
    internal static void Click(PlayerSession player, int x, int y, int button = 0)
    {
        player.Send("mouse " + x + " " + y);
        player.Send("down " + button);
        player.Send("up " + button);
        player.Send("frames 1");
    }

    /// <summary>Presses the mouse on the middle of a control, where the Player's where puts it: on the 1920 x 1080 screen.</summary>
    internal static void Press(PlayerSession player, string path)
    {
        // Takes the first two numbers after " at (" in the where text, which for a control are its
        // screen centre; the minus sign is allowed so that an off-screen control reaches the range
        // checks below and fails them.
        Match at = Regex.Match(player.Where(path), @" at \((-?[\d.]+), (-?[\d.]+)");
        // InvariantCulture reads the decimal point under any locale, and the int cast truncates,
        // so "at (812.7, 300.2" gives the click (812, 300).
        int x = (int)double.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture), y = (int)double.Parse(at.Groups[2].Value, CultureInfo.InvariantCulture);
        Assert.InRange(x, 0, 1919);
        Assert.InRange(y, 0, 1079);
        Click(player, x, y);
    }

    /// <summary>A 4 m by 3 m room from (0, 0) to (4, 3), closed on its first corner; Esc ends the chain, Esc again leaves drawing.
    /// Another <paramref name="east"/> (90 pixels a metre from 960) gives another width.</summary>
    internal static void DrawRoom(PlayerSession player, int east = 1320)
    {
        // With east 1320 the corners are plan (0,0), (4,0), (4,3), (0,3) and back to (0,0); with
        // east 1104 the width is (1104 - 960) / 90 = 1.6 m.
        foreach (int[] p in new[] { new[] { 960, 540 }, new[] { east, 540 }, new[] { east, 810 }, new[] { 960, 810 }, new[] { 960, 540 } })
            Click(player, p[0], p[1]);
        player.Send("key Escape");
        player.Send("key Escape");
    }

    [Fact]
    public void ClickedAndTypedWallsCloseIntoARoom()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            Assert.Contains("UIWallAttr", player.Tree("Canvas"));
            // The first corner is plan (0, 0).
            Click(player, 960, 540);
            // The mouse gives the direction (snapped onto the start's axis), the size input the length in millimetres.
            player.Send("mouse 1100 543");
            player.Send("type Canvas/input_rect 5000");
            player.Send("key Return");
            // From the corner at (1410, 540) the mouse points south, giving a 3 m wall; the next
            // one runs 5 m west, which makes a 5 m by 3 m room.
            player.Send("mouse 1410 700");
            player.Send("type Canvas/input_rect 3000");
            player.Send("key Return");
            player.Send("mouse 1000 812");
            player.Send("type Canvas/input_rect 5000");
            player.Send("key Return");
            Click(player, 962, 542); // snaps onto the first corner
            Click(player, 700, 300, 1); // a right click ends the chain; drawing goes on
            Assert.Contains("UIWallAttr", player.Tree("Canvas"));
            string labels = player.Tree("Canvas/ImportObj");
            // The area label reads 14.05 m², less than the 15 m² that the corner points span.
            Assert.Contains("area  text \"14.05m²\"", labels);
            Assert.Contains("text \"5000\"", labels);
            Assert.Contains("Room0_Floor", player.Tree("ROOT/HouseFloor"));
            player.Send("key Escape");
            Assert.DoesNotContain("UIWallAttr", player.Tree("Canvas"));
        }
    }

    [Fact]
    public void TheWallOptionsSnapToggleTurnsTheAxisLockOff()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            player.Send("click Canvas/UIWallAttr/Panel/Adsorbent");
            // The toggle's tree line has to read off before the skewed room is drawn.
            Assert.Contains("Adsorbent  toggle off", player.Tree("Canvas/UIWallAttr"));
            // The second corner lies 5 px (5.6 cm) off the first one's axis: without the lock it stays there.
            foreach (int[] p in new[] { new[] { 960, 540 }, new[] { 1320, 545 }, new[] { 1320, 810 }, new[] { 960, 810 }, new[] { 960, 540 } })
                Click(player, p[0], p[1]);
            string labels = player.Tree("Canvas/ImportObj");
            Assert.Contains("RoomInfo", labels);
            // 11.17 m² is the area of the axis-locked 4 m by 3 m room, as the second room below
            // shows, so the skewed room must give some other area.
            Assert.DoesNotContain("11.17m²", labels);
            // The lock goes back on and one Escape ends the chain while drawing goes on; the same
            // 5 px offset, now drawn higher at plan z from -4 to -1, snaps square.
            player.Send("click Canvas/UIWallAttr/Panel/Adsorbent");
            player.Send("key Escape");
            Click(player, 960, 180);
            Click(player, 1320, 185);
            Click(player, 1320, 450);
            Click(player, 960, 450);
            Click(player, 960, 180);
            Assert.Contains("11.17m²", player.Tree("Canvas/ImportObj"));
        }
    }

    [Fact]
    public void ASelectedWallChangesSplitsAndDeletes()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            // (1140, 540) is plan (2, 0), the middle of the 4 m south wall.
            Click(player, 1140, 540);
            string panel = player.Tree("Canvas/UIWall");
            Assert.Contains("UIEditorWall", player.Tree("Canvas"));
            Assert.Contains("input \"4000\" disabled", panel);
            Assert.Contains("Height", panel);
            player.Send("type Canvas/UIWall/Panel/Thickness/InputField 240");
            player.Send("key Return");
            // Thicker walls shrink the area label from 11.17 m² to 10.94 m².
            Assert.Contains("10.94m²", player.Tree("Canvas/ImportObj"));
            player.Send("click Canvas/UIWall/Panel/Kinds/Low");
            Assert.DoesNotContain("disabled", player.Tree("Canvas/UIWall/Panel/Height"));
            player.Send("click Canvas/UIEditorWall/tipGizoms/chaifen");
            // Counts lines that start with exactly two spaces and a Point name, so only the direct
            // children of Draft2D count: five points after the split.
            Assert.Equal(5, Regex.Matches(player.Tree("ROOT/Draft2D"), @"^  Point\d", RegexOptions.Multiline).Count);
            // (960, 675) is plan (0, 1.5), the middle of the west wall; once it is deleted the
            // room is open, so its label and the wall panel go.
            Click(player, 960, 675);
            player.Send("click Canvas/UIEditorWall/tipGizoms/shanchu");
            string tree = player.Tree("Canvas");
            Assert.DoesNotContain("RoomInfo", tree);
            Assert.DoesNotContain("UIWall", tree);
        }
    }

    [Fact]
    public void DraggingACornerRebuildsItsWallsAndTheRoom()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            // Drags corner (4, 3) to plan (5, 4) through a point halfway; the middle move and the
            // frames let the drag register before the release.
            player.Send("mouse 1320 810");
            player.Send("down 0");
            player.Send("mouse 1365 855");
            player.Send("mouse 1410 900");
            player.Send("frames 2");
            player.Send("up 0");
            string labels = player.Tree("Canvas/ImportObj");
            Assert.Contains("14.54m²", labels);
            Assert.Contains("text \"5000\"", labels);
        }
    }

    [Fact]
    public void TheHouseIsBuiltIn3DAndItsLabelsAndFurnitureCanBeHidden()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            string house = player.WaitForTree("ROOT", "Draft2D (inactive)");
            Assert.DoesNotContain("House3D (inactive)", house);
            foreach (string part in new[] { "House0outWall3", "House0Roof", "Room0wall3", "roof0" }) Assert.Contains(part, house);
            // The y of 1.45 is half the wall height: at 588, a storey height of 3200 moves it to
            // 1.6. The z of 1.5 is the middle of the 3 m west wall.
            Assert.Contains("Room0wall0 at (0.06, 1.45, 1.5)", player.Where("ROOT/House3D/House0/Room0/walls/Room0wall0"));
            player.Send("frames 20"); // the camera's turn to perspective ends before the next view
            player.Send("click Canvas/UIComm/GongJu/ViewMode/2D");
            Assert.Contains("House3D (inactive)", player.WaitForTree("ROOT", "House3D (inactive)"));
            // Opening the show menu comes before clicking its entries, which hide the name and
            // area children of the room label.
            player.Send("click Canvas/UIComm/GongJu/mainFrame/showBtn");
            player.Send("click Canvas/UIComm/GongJu/mainFrame/showBtn/Pnl/roomName");
            player.Send("click Canvas/UIComm/GongJu/mainFrame/showBtn/Pnl/area");
            string label = player.Tree("Canvas/ImportObj/RoomInfo(Clone)");
            Assert.Contains("name (inactive)", label);
            Assert.Contains("area (inactive)", label);
            // The camera's where text is taken before and after, so hiding furniture must change
            // it.
            string mask = player.Where("Main Camera");
            player.Send("click Canvas/UIComm/GongJu/mainFrame/showBtn/Pnl/bottpmFurniture"); // floor-standing furniture off: its layer leaves the camera
            Assert.NotEqual(mask, player.Where("Main Camera"));
        }
    }

    [Fact]
    public void ARoomIsNamedFromItsPanel()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            // (1140, 675) is plan (2, 1.5), the room's middle, which opens its panel.
            Click(player, 1140, 675);
            player.WaitForTree("Canvas/UIRoomPanel", "卧室_2", 60);
            player.Send("click Canvas/UIRoomPanel/m_bg/dropDown/grid/卧室_2");
            Assert.Contains("name  text \"卧室\"", player.Tree("Canvas/ImportObj"));
            Assert.Contains("setText  text \"卧室\"", player.Tree("Canvas/UIRoomPanel"));
        }
    }

    [Fact]
    public void DoorsAndWindowsSnapIntoWallsAndAreMovedFlippedResizedAndDeleted()
    {
        // Room0wall1 is the south wall at z 0; 397-0 is the first single door placed.
        const string wall = "ROOT/House3D/House0/Room0/walls/Room0wall1", door = "ROOT/Door&Window/397-0";
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            Assert.Contains("mesh 4 vertices", player.Where(wall));
            player.Send("click Canvas/UIMain/bg/panel/panel_0/doorsAndwindows/dankaimen");
            player.Send("mouse 1150 560");
            player.Send("frames 3");
            player.Send("mouse 1160 565");
            player.Send("frames 3");
            // x 2.222 is (1160 - 960) / 90; z 0 shows that the door snaps onto the wall from 25 px
            // below it.
            Assert.Contains("at (2.222, 0, 0)", player.Where(door)); // it follows the mouse onto the wall
            Assert.Contains("mesh 8 vertices", player.Where(wall)); // and cuts its opening
            Click(player, 1160, 565);
            // A click on the door itself selects it and opens UIMenu.
            Click(player, 1160, 540);
            player.WaitForTree("Canvas", "UIMenu");
            // The left end at 1120 is x 1.778. Moving it 30 px (0.333 m) left takes the door from
            // 0.9 m to 1.233 m wide.
            player.Send("mouse 1120 540"); // the left end's handle
            player.Send("down 0");
            player.Send("mouse 1100 540");
            player.Send("mouse 1090 540");
            player.Send("frames 2");
            player.Send("up 0");
            Assert.Contains("box (1.233, 0.05, 0.12)", player.Where(door + "/dkm(Clone)"));
            player.Send("click Canvas/UIMenu/m_bg/rotate");
            // The flip mirrors the door along its x axis.
            Assert.Contains("scale (-1, 1, 1)", player.Where(door));
            // A 90 px drag moves the door 1 m: the centre, at 2.056 after the resize, goes to
            // 3.056.
            player.Send("mouse 1150 540");
            player.Send("down 0");
            player.Send("mouse 1200 545");
            player.Send("mouse 1240 545");
            player.Send("frames 2");
            player.Send("up 0");
            Assert.Contains("at (3.056, 0, 0)", player.Where(door));
            // Deleting the door gives the wall back its plain 4-vertex mesh.
            player.Send("key Delete");
            Assert.DoesNotContain("397-0", player.Tree("ROOT/Door&Window"));
            Assert.Contains("mesh 4 vertices", player.Where(wall));
            // A window sits 1 m above the floor: it cuts a hole, not a notch.
            player.Send("click Canvas/UIMain/bg/panel/panel_0/doorsAndwindows/juxingchuang");
            player.Send("mouse 1325 680");
            player.Send("frames 3");
            player.Send("mouse 1322 675");
            player.Send("frames 3");
            // (1322, 675) is plan (4.02, 1.5), so the window snaps onto the east wall at x 4,
            // halfway along it.
            Click(player, 1322, 675);
            Assert.Contains("at (4, 0, 1.5", player.Where("ROOT/Door&Window/6154-0"));
        }
    }

    [Fact]
    public void AWallHoleTakesAnArchFromItsPanel()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("frames 20");
            // The hole is placed on the plan, which centres on the house: (x, z) is now (960 + 108(x - 2), 540 + 108(z - 1.5)).
            player.Send("click Canvas/UIMain/bg/panel/panel_0/structure/dongkou");
            player.Send("frames 20");
            player.Send("mouse 982 378");
            player.Send("frames 3");
            player.Send("mouse 982 379");
            player.Send("frames 3");
            Click(player, 982, 379);
            // (982, 379) at 108 px a metre is plan (2.204, 0.009); the frame lands at z 0 on the
            // south wall.
            Assert.Contains("0-0holeFrame at (2.204, 0, 0)", player.Where("ROOT/Door&Window/0-0/0-0holeFrame"));
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            // The second 3D click and 90 frames give the perspective view, in which (977, 400)
            // hits the hole.
            player.Send("frames 90");
            Click(player, 977, 400); // the hole, seen in 3D
            Assert.Contains("Arc", player.WaitForTree("Canvas/UIHoleAtt", "Arc"));
            player.Send("type Canvas/UIHoleAtt/Panel/Arc/InputField 300");
            player.Send("key Return");
            string frame = player.Tree("ROOT/Door&Window/0-0/0-0holeFrame");
            Assert.Contains("slider 300", player.Tree("Canvas/UIHoleAtt/Panel/Arc"));
            // The rebuilt frame has a holeFrame14 child, which the test takes as the sign of the
            // arch.
            Assert.Contains("\n  holeFrame14", frame); // the frame is rebuilt with the arch
        }
    }

    [Fact]
    public void StoreysAreAddedSwitchedAndDeletedAndTheirHeightSet()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            player.Send("click Canvas/UITitle/bg/floor");
            player.Send("click Canvas/UIFloor/floors/newFloor");
            // Removing carriage returns lets the two-line pattern match whatever line ends the
            // tree text uses.
            Assert.Contains("floor  button\n      Text  text \"2层\"", player.Tree("Canvas/UITitle").Replace("\r", ""));
            player.Send("click Canvas/UITitle/bg/floor");
            player.Send("click Canvas/UIFloor/floors/newBasement");
            player.Send("click Canvas/UITitle/bg/floor");
            string floors = player.Tree("Canvas/UIFloor/floors/content");
            // The list runs from the top storey down to the basement.
            Assert.Equal(new[] { "2层", "1层", "负1层" }, Regex.Matches(floors, "Label  text \"(.*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            // Deleting storey 2 sends the title back to storey 1; the menu must be reopened before
            // the next delete.
            player.Send("click Canvas/UIFloor/floors/content/2/del");
            Assert.Contains("text \"1层\"", player.Tree("Canvas/UITitle/bg/floor"));
            player.Send("click Canvas/UITitle/bg/floor");
            player.Send("click Canvas/UIFloor/floors/content/-1/del");
            Assert.Contains("text \"1层\"", player.Tree("Canvas/UITitle/bg/floor"));
            player.Send("click Canvas/UITitle/bg/floor"); // the deleted storeys are no longer listed
            Assert.Equal(new[] { "1层" }, Regex.Matches(player.Tree("Canvas/UIFloor/floors/content"), "Label  text \"(.*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            player.Send("click Canvas/UITitle/bg/floorSetting");
            player.Send("type Canvas/UIFloorSetting/panel/height 3200");
            player.Send("key Return");
            // Half of the new 3.2 m storey height gives the wall's centre height of 1.6.
            Assert.Contains("Room0wall0 at (0.06, 1.6, 1.5)", player.Where("ROOT/House3D/House0/Room0/walls/Room0wall0"));
        }
    }

    [Fact]
    public void AWallDrawnAcrossARoomSplitsIt()
    {
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            player.Send("click Canvas/UIMain/bg/panel/panel_0/draw/huaqiang"); // drawing again, from the floor-plan tab
            Assert.Contains("UIWallAttr", player.Tree("Canvas"));
            // x 2 on the south wall to almost z 3 on the north wall; both ends snap onto the
            // walls, so one new wall cuts the room in two.
            Click(player, 1140, 542); // onto the bottom wall
            Click(player, 1141, 808); // onto the top wall
            string labels = player.Tree("Canvas/ImportObj");
            // The two halves of 5.41 m² each replace the single 11.17 m² room.
            Assert.Equal(2, Regex.Matches(labels, "area  text \"5.41m²\"").Count);
            Assert.DoesNotContain("11.17m²", labels);
        }
    }

    [Fact]
    public void ADoorTooLongForItsWallIsShrunkToFitAndKeepsItsOpening()
    {
        const string wall = "ROOT/House3D/House0/Room0/walls/Room0wall1";
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            // Placed at x (1032 - 960) / 90 = 0.8, the middle of the 1.6 m wall.
            DrawRoom(player, 1104); // a room 1.6 m wide
            player.Send("click Canvas/UIMain/bg/panel/panel_0/doorsAndwindows/duikaimen"); // a 1.5 m door in the middle of its south wall
            player.Send("mouse 1030 545");
            player.Send("frames 3");
            player.Send("mouse 1032 545");
            player.Send("frames 3");
            Click(player, 1032, 545);
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("frames 30");
            // Clicks the door at world point (0.8, 1, 0) to open its product panel.
            ClosetTests.Click(player, "0.8 1 0");
            player.WaitForTree("Canvas/UIProduct", "恢复默认");
            Assert.Contains("mesh 8 vertices", player.Where(wall));
            player.Send("click Canvas/UIProduct/bg/restore"); // back to 1.5 m: shrunk again, its opening stays
            // Restoring the 1.5 m width still leaves 1.4 m, so the door keeps fitting the wall and
            // the wall keeps its 8-vertex opening.
            Assert.Contains("box (1.4, ", player.Where("ROOT/Door&Window/7260-0/skm(Clone)"));
            Assert.Contains("mesh 8 vertices", player.Where(wall));
        }
    }

    [Fact]
    public void ADoorOffAWallOrAtItsEndIsDroppedAndGoesWithItsWall()
    {
        const string doors = "Canvas/UIMain/bg/panel/panel_0/doorsAndwindows/";
        using (var shop = new ShopProcess())
        using (var player = StartDrawing(shop))
        {
            DrawRoom(player);
            player.Send("click " + doors + "dankaimen");
            player.Send("mouse 700 300");
            player.Send("frames 3");
            // Plan (-2.9, -2.7) lies off every wall, so no door is placed.
            Click(player, 700, 300); // off every wall
            Assert.DoesNotContain("397-", player.Tree("ROOT/Door&Window"));
            player.Send("click " + doors + "duikaimen");
            player.Send("mouse 1003 545");
            player.Send("frames 3");
            player.Send("mouse 1005 545");
            player.Send("frames 3");
            // x (1005 - 960) / 90 = 0.5 is less than half of 1.5 m from the corner.
            Click(player, 1005, 545); // its centre 0.5 m from the corner: no room for a 1.5 m door
            Assert.DoesNotContain("7260-", player.Tree("ROOT/Door&Window"));
            player.Send("click " + doors + "dankaimen");
            player.Send("mouse 1150 560");
            player.Send("frames 3");
            player.Send("mouse 1160 565");
            player.Send("frames 3");
            player.Send("key Escape"); // Esc drops the door that follows the mouse, and the opening it cut
            Assert.DoesNotContain("397-", player.Tree("ROOT/Door&Window"));
            Assert.Contains("mesh 4 vertices", player.Where("ROOT/House3D/House0/Room0/walls/Room0wall1"));
            // Press clicks the button where the player reports it, not at a fixed path click.
            Press(player, doors + "tuilamen"); // with the pointer: each tool has its own place
            player.Send("mouse 1150 560");
            player.Send("frames 3");
            player.Send("mouse 1160 565");
            player.Send("frames 3");
            Click(player, 1160, 565);
            Assert.Contains("54310-0", player.Tree("ROOT/Door&Window"));
            // (1275, 540) is plan (3.5, 0) on the door's own south wall; deleting that wall
            // removes the door too.
            Click(player, 1275, 540); // the wall beside the door
            player.Send("click Canvas/UIEditorWall/tipGizoms/shanchu");
            Assert.DoesNotContain("54310-0", player.Tree("ROOT/Door&Window"));
        }
    }
}
