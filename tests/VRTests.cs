/*
 * Runs the shop as a separate process and drives a Player session with text commands: clicks on UI
 * paths, controller poses, button presses and frame steps. The tests then read back the scene tree
 * or one object's position. Each test draws the 4 m by 3 m room, enters VR from the tool menu and
 * waits for the right controller before doing anything else. Helpers open the catalogue three
 * levels deep and place sofa 1014 with the trigger. Later tests reuse that sofa's name from the
 * Model tree to point at it, drag it, or open its product panel. Every check is a substring of the
 * printed text, so it depends on the exact spacing and wording of that output.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The VR walk-through on a drawn 4 m by 3 m room (centre (2, 1.5)). The right controller's pose and buttons come
/// from the Player's controller and button commands; the VR menus are clicked as UI.
/// </summary>
public class VRTests
{
    /// <summary>
    /// Path prefixes inside the VR rig: the main menu canvas, the goods list in its scroll view,
    /// and the product panel canvas.
    /// </summary>
    const string Menu = "VR/MainCanvas/", Goods = Menu + "UIVRScroll/Scroll/Viewport/Content", Panel = "VR/ProductCanvas/";

    static PlayerSession EnterVr(ShopProcess shop)
    {
        PlayerSession player = HouseDrawingTests.StartDrawing(shop);
        HouseDrawingTests.DrawRoom(player);
        // The first click opens the tool menu, and the second picks the vr entry inside it.
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/vr");
        // WaitForTree blocks until RightController exists under VR, so later controller commands
        // have a controller to act on.
        player.WaitForTree("VR", "RightController");
        return player;
    }

    /// <summary>Opens the main menu, a category, a sub-category of its second level (under <paramref name="second"/>), and waits for the goods.</summary>
    static string OpenGoods(PlayerSession player, string category, string second, string third, string good)
    {
        // Pressing button two shows the main menu. The second-level panel erjiPlane plus second
        // must exist before its entry can be clicked, which is why the wait comes before the
        // click. With second "11" and third "111", the path ends in
        // "erjiPlane11/Viewport/Content/111".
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
        // Placed goods appear under Model with names ending in "&1014". The pattern takes the
        // whole non-space token, which is the instance's name.
        return Regex.Match(player.WaitForTree("Model", "&1014"), @"\S+&1014").Value;
    }

    [Fact]
    public void EnteringVrHidesTheUiCameraAndStandsTheRigAtTheHouseCentreAndEscapeLeaves()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            // While in VR the UI camera is inactive. After Escape and three frames, the controller
            // is gone and "UI Camera" appears without the inactive mark.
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
            // Waiting for 1015 makes sure the list has loaded before it is checked for 1014 and
            // against 1001.
            string goods = OpenGoods(player, "furniture", "11", "111", "1015");
            Assert.Contains("text \"转角布艺沙发\"", goods);
            Assert.Contains("1014  button", goods);
            Assert.DoesNotContain("1001", goods);
            player.Send("click " + Menu + "UIVRScroll/close");
            // Closing the goods list goes back to the sub-category panel, which is filled again.
            // The test waits for entry 121 before reading it.
            string tags = player.WaitForTree(Menu + "UIVRTagPanel", "121  button"); // the sub-categories, loaded again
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
            // From a height of 1.2 m, a 45 degree downward ray reaches the floor 1.2 m ahead, so z
            // = 0.5 + 1.2 = 1.7. Placing the good also hides the main menu.
            Assert.Contains("at (2, 0, 1.7)", player.Where("Model/" + sofa));
            Assert.Contains("MainCanvas (inactive)", player.Tree("VR"));
        }
    }

    [Fact]
    public void ADownloadedWallpaperGoesOnTheWallThatTheRayPointsAtWhenTheTriggerIsLetGo()
    {
        const string walls = "ROOT/House3D/House0/Room0/walls/";
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            OpenGoods(player, "hard", "1601", "13", "70031");
            player.Send("click " + Goods + "/70031");
            // pBarCubeGo stands for the wallpaper being carried. The loop polls at most 100 times,
            // three frames each, until that object's description mentions a texture.
            player.WaitForTree("pBarCubeGo", "pBarCubeGo");
            for (int i = 0; i < 100 && !player.Where("pBarCubeGo").Contains("texture"); i++) player.Send("frames 3"); // the picture is in
            // The trigger is pressed before the controller turns toward the wall and released
            // after two frames. Only the wall hit at release, Room0wall2, gets the texture;
            // Room0wall0 stays bare and the carried cube is removed.
            player.Send("button trigger down");
            player.Send("controller 2 1.2 1.5 0 90 0"); // along +x: the wall at x = 4
            player.Send("frames 2");
            player.Send("button trigger up");
            Assert.Contains("texture 64x64 picture \"\" #9d0011 uv0 (4.8, -4.833)", player.Where(walls + "Room0wall2"));
            Assert.DoesNotContain("texture", player.Where(walls + "Room0wall0"));
            Assert.DoesNotContain("pBarCubeGo", player.Tree());
        }
    }

    /// <summary>Turns the controller up, off the room's objects, then to <paramref name="pose"/>: the ray enters what it points at.</summary>
    static void PointAt(PlayerSession player, string pose)
    {
        // Both poses are followed by two frames, so the ray first leaves the room's objects and
        // then has a frame in which to enter its target.
        player.Send("controller 2 1.2 0.5 -80 0 0");
        player.Send("frames 2");
        player.Send("controller " + pose);
        player.Send("frames 2");
    }

    [Fact]
    public void TheProductPanelOfAPointedGoodShowsItsSizeAndTurnsFlipsCopiesReplacesAndDeletesIt()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            string sofa = PlaceSofa(player);
            PointAt(player, "2 1.2 0.5 45 0 0");
            player.Send("button trigger down");
            player.Send("button trigger up");
            string panel = player.Tree(Panel);
            // Width, depth and height in whole millimetres (0.85 m gives 849).
            foreach (string size in new[] { "2000", "900", "849" }) Assert.Contains("slider " + size + "\n    InputField  input \"" + size + "\"", panel.Replace("\r", ""));
            player.Send("click " + Panel + "Rotate");
            player.Send("click " + Panel + "Flip");
            // One Rotate and one Flip leave the sofa turned 45 degrees about y with its z scale
            // negated.
            Assert.Contains("rotation (0, 45, 0) scale (1, 1, -1)", player.Where("Model/" + sofa));
            player.Send("click " + Panel + "Copy");
            // The pattern with a trailing space counts one tree line per instance. Copy makes two,
            // and Delete removes the pointed original, leaving only the copy and closing the
            // panel.
            Assert.Equal(2, Regex.Matches(player.Tree("Model"), @"&1014 ").Count);
            player.Send("click " + Panel + "Delete");
            Assert.Equal(1, Regex.Matches(player.Tree("Model"), @"&1014 ").Count);
            Assert.DoesNotContain(sofa, player.Tree("Model"));
            Assert.Contains("ProductCanvas (inactive)", player.Tree("VR"));
            // The copy stands beside where the sofa stood: pointed at from above, it is replaced by sofa 1015 in its pose.
            string copy = Regex.Match(player.Tree("Model"), @"\S+&1014").Value;
            // Groups 1 and 2 hold the copy's x and z. The next pose stands 1.5 m above that spot
            // and points straight down at it.
            Match at = Regex.Match(player.Where("Model/" + copy), @"at \((\S+), \S+, (\S+)\)");
            PointAt(player, at.Groups[1].Value + " 1.5 " + at.Groups[2].Value + " 90 0 0");
            player.Send("button trigger down");
            player.Send("button trigger up");
            Assert.DoesNotContain("input \"-", player.Tree(Panel)); // the flipped copy's size counts its scale once
            player.Send("click " + Panel + "Replace");
            // Replace brings back the main menu with its goods list. Picking 1015 swaps out the
            // copy, and at.Value, the "at (x, y, z)" text, must match the new sofa along with the
            // copy's rotation and scale.
            Assert.Contains("MainCanvas\n", player.Tree("VR").Replace("\r", ""));
            player.WaitForTree(Goods, "1015");
            player.Send("click " + Goods + "/1015");
            string models = player.WaitForTree("Model", "&1015");
            Assert.DoesNotContain("&1014", models);
            Assert.Contains(at.Value + " rotation (0, 45, 0) scale (1, 1, -1)", player.Where("Model/" + Regex.Match(models, @"\S+&1015").Value));
        }
    }

    [Fact]
    public void AGoodHeldByTheTriggerIsDraggedAlongTheFloorWithTheRay()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            string sofa = PlaceSofa(player);
            PointAt(player, "2.3 1.2 0.5 45 0 0"); // the sofa, 0.3 m right of its middle
            player.Send("button trigger down");
            // While the trigger is held, the controller moves 0.5 m along x, so the sofa moves
            // from x 2 to 2.5. Moving the controller to x 1 after release must leave it there.
            player.Send("controller 2.8 1.2 0.5 45 0 0");
            player.Send("frames 2");
            player.Send("button trigger up");
            player.Send("controller 1 1.2 0.5 45 0 0");
            player.Send("frames 2");
            Assert.Contains("at (2.5, 0, 1.7)", player.Where("Model/" + sofa));
        }
    }

    [Fact]
    public void ButtonTwoShowsAndHidesTheMainMenu()
    {
        using (var shop = new ShopProcess())
        using (var player = EnterVr(shop))
        {
            Assert.Contains("MainCanvas (inactive)", player.Tree("VR"));
            // A press and release of button two shows the menu. A second press alone hides it
            // again, so the toggle acts on the press.
            player.Send("button two down");
            player.Send("button two up");
            Assert.Contains("MainCanvas\n    UIVRPanel\n", player.Tree("VR").Replace("\r", ""));
            player.Send("button two down");
            Assert.Contains("MainCanvas (inactive)", player.Tree("VR"));
        }
    }
}
