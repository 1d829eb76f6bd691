/*
 * Logs in to the shop through a Player session and checks several view windows: the title bar's
 * language buttons, the 3D navigator map, the plan's follow-camera window and the walk-through
 * joystick. Single values are read with Line, which brackets a command's output with a unique
 * echoed marker. Screen pixels used here follow the plan mapping given for WithARoom.
 */
using Xunit;

/// <summary>The interface language, the navigator, the follow-camera window with its joystick and the front-view picker.</summary>
public class ViewWindowsTests
{
    [Fact]
    public void TheTitleBarsLanguageButtonsSwitchTheLabels()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            const string viewBar = "Canvas/UIComm/GongJu/ViewMode/2D";
            // The label's text must change after the language2 button, and must no longer be the
            // English one after language1.
            Assert.Contains("Text  text \"平面图\"", player.Tree(viewBar));
            player.Send("click Canvas/UITitle/bg/language2");
            Assert.Contains("Text  text \"Floor plan\"", player.Tree(viewBar));
            player.Send("click Canvas/UITitle/bg/language1");
            Assert.DoesNotContain("Floor plan", player.Tree(viewBar));
        }
    }

    /// <summary>Logs in and draws a 4 m by 3 m room from plan point (0, 0) to (4, 3) (the pixel (960 + 90x, 540 + 90z)).</summary>
    static PlayerSession WithARoom(ShopProcess shop)
    {
        PlayerSession player = HouseDrawingTests.StartDrawing(shop);
        HouseDrawingTests.DrawRoom(player);
        return player;
    }

    /// <summary>The line a Player command (where, color) prints.</summary>
    static string Line(PlayerSession player, string command)
    {
        // A fresh GUID marker cannot match earlier output, and start limits the search to text
        // printed after this command. Trimming drops the trailing newline, so the last element is
        // the command's last printed line; only that line is returned when it prints several.
        string marker = "--end " + System.Guid.NewGuid().ToString("N");
        int start = player.Output.Length;
        player.Send(command);
        player.Send("echo " + marker);
        player.WaitFor(marker);
        string all = player.Output;
        string[] lines = all.Substring(start, all.IndexOf(marker, start) - start).Trim().Split('\n');
        return lines[lines.Length - 1].Trim();
    }

    [Fact]
    public void TheNavigatorShowsTheHouseFromAboveTintsTheHoveredFloorAndAClickClosesIt()
    {
        using (var shop = new ShopProcess())
        using (var player = WithARoom(shop))
        {
            Assert.Contains("UnitNav (inactive)", player.Tree("Canvas/UIComm"));
            player.Send("click Canvas/UIComm/GongJu/ViewMode/3D");
            player.Send("click Canvas/UIComm/UnitNav/UnitNavBtn");
            // Thirty frames let the map slide in. The top camera must then stand 10 up over the
            // room's centre (2, 1.5), looking straight down.
            player.Send("frames 30");
            // The map sits at (1782, 810) once slid in; the top camera looks down on the room's centre through it.
            var at = System.Text.RegularExpressions.Regex.Match(Line(player, "where TopCamera"), @"^TopCamera at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) rotation \(90, 0, 0\)");
            Assert.True(at.Success);
            Assert.Equal(2, double.Parse(at.Groups[1].Value), 2);
            Assert.Equal(10, double.Parse(at.Groups[2].Value), 2);
            Assert.Equal(1.5, double.Parse(at.Groups[3].Value), 2);
            const string floor = "color ROOT/HouseFloor/Room0_Floor _SpecColor0";
            // Hovering the map's centre gives the floor a spec colour, and moving off the map at
            // (1500, 900) clears it. A click on the map closes it and leaves the colour cleared.
            player.Send("mouse 1782 810");
            player.Send("frames 2");
            Assert.Equal("_SpecColor0 0.318 0.659 1 0.502", Line(player, floor));
            player.Send("mouse 1500 900");
            player.Send("frames 2");
            Assert.Equal("_SpecColor0 0 0 0 0", Line(player, floor));
            player.Send("mouse 1790 815");
            player.Send("down 0");
            player.Send("up 0");
            player.Send("frames 2");
            Assert.Equal("_SpecColor0 0 0 0 0", Line(player, floor));
            player.Send("click Canvas/UIComm/UnitNav/nav/close");
            player.Send("frames 20");
            // Twenty frames after close, the map must stand at x 2056.5. Going back to the 2D view
            // deactivates UnitNav.
            Assert.StartsWith("nav at (2056.5, 810", Line(player, "where Canvas/UIComm/UnitNav/nav"));
            player.Send("click Canvas/UIComm/GongJu/ViewMode/2D");
            Assert.Contains("UnitNav (inactive)", player.Tree("Canvas/UIComm"));
        }
    }

    [Fact]
    public void TheFollowCameraWindowFollowsTheCursorOnThePlanAndTheJoystickShowsInTheWalkThrough()
    {
        using (var shop = new ShopProcess())
        using (var player = WithARoom(shop))
        {
            Assert.Contains("drawLine  button\n    Text  text \"开始画线\"", player.Tree("Canvas/TouchWindow").Replace("\r", ""));
            player.Send("mouse 1300 800");
            player.Send("frames 2");
            // The cursor at pixel (1300, 800) is plan point ((1300 − 960)/90, (800 − 540)/90) =
            // (3.778, 2.889). The window's camera stands 4 above that point, looking down.
            Assert.StartsWith("touchRangeCam at (3.778, 4, 2.889) rotation (90, 0, 0)", Line(player, "where touchRangeCam"));
            // drawLine opens UIWallAttr. setPoint closes it again and leaves TouchUi inactive.
            player.Send("click Canvas/TouchWindow/drawLine");
            Assert.Contains("UIWallAttr", player.Tree("Canvas"));
            player.Send("click Canvas/TouchWindow/setPoint");
            Assert.DoesNotContain("UIWallAttr", player.Tree("Canvas"));
            Assert.Contains("TouchUi (inactive)", player.Tree("Canvas"));

            // In the MY view, after thirty frames, the follow window is hidden and TouchUi is
            // shown.
            player.Send("click Canvas/UIComm/GongJu/ViewMode/MY");
            player.Send("frames 30");
            string tree = player.Tree("Canvas");
            Assert.Contains("TouchWindow (inactive)", tree);
            Assert.DoesNotContain("TouchUi (inactive)", tree);
            // The stick stands beside the side bar (340 wide), 250 square: its centre is (485, 145); the thumb keeps within 125 of it.
            player.Send("mouse 485 145");
            player.Send("down 0");
            // The drag goes 300 right of the centre, but the thumb stops 125 away, at 485 + 125 =
            // 610. Releasing the button puts it back at the centre.
            player.Send("mouse 785 145");
            player.Send("frames 2");
            Assert.StartsWith("thumb at (610, 145, 0)", Line(player, "where Canvas/TouchUi/thumb"));
            player.Send("up 0");
            Assert.StartsWith("thumb at (485, 145, 0)", Line(player, "where Canvas/TouchUi/thumb"));
        }
    }
}
