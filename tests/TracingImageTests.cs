/*
 * Checks the tracing-image workflow. A generated plan PNG is picked in the player's file dialog
 * and laid under the plan as copyCAD with a ruler. It is then scaled from a typed ruler length,
 * recognised into walls and rooms, and exported as a construction drawing. RecognisePlan builds on
 * ImportPlan, so every test starts from the same 400 × 300 image.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A tracing image under the plan, recognition of its wall lines, and construction drawings.</summary>
public class TracingImageTests
{
    const string Panel = "Canvas/UILMTBtnPanel/", Lmt = "Canvas/UIComm/linmotu/";

    /// <summary>A 400 x 300 white plan with 10-pixel black walls: an outline 40 pixels in from the edges, split by a wall down the middle.</summary>
    static string MakePlan(string folder)
    {
        var tex = new Texture2D(400, 300);
        var pixels = new Color32[400 * 300];
        for (int y = 0; y < 300; y++)
            for (int x = 0; x < 400; x++)
            {
                // A pixel is wall inside the band x 40..359, y 40..259 when it lies within 10
                // pixels of the band's edge or in the middle strip x 195..204. Because && binds
                // tighter than ||, the strip is one of the inner alternatives. For example,
                // (200,100) is black and (100,100) is white, which gives two rooms.
                bool wall = x >= 40 && x < 360 && y >= 40 && y < 260 && (x < 50 || x >= 350 || y < 50 || y >= 250 || x >= 195 && x < 205);
                // Pixels are stored row by row at y * 400 + x, the order SetPixels32 expects.
                pixels[y * 400 + x] = wall ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
            }
        tex.SetPixels32(pixels);
        string path = Path.Combine(folder, "plan.png");
        File.WriteAllBytes(path, tex.EncodeToPNG());
        return path;
    }

    /// <summary>Logs in, opens the tracing image from the toolbar and picks the plan in the file dialog.</summary>
    static PlayerSession ImportPlan(ShopProcess shop)
    {
        PlayerSession player = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(player, "暂无户型图");
        player.Send("click Canvas/UIWelcomePanel/btns/trace");
        // The plan is written where the player can read it. pick answers the open file dialog with
        // that path, and three frames give the import time to finish.
        player.Send("pick " + MakePlan(player.PersistentFolder));
        player.Send("frames 3");
        return player;
    }

    [Fact]
    public void ATracingImageLiesUnderThePlanWithItsRulerAndIsScaledShownHiddenAndDeleted()
    {
        using (var shop = new ShopProcess())
        using (var player = ImportPlan(shop))
        {
            Assert.Contains("rawimage", player.WaitForTree("Canvas/UILMTBtnPanel", "rawimage"));
            player.Send("click " + Panel + "ManualDrawingBtn");
            Assert.DoesNotContain("UILMTBtnPanel", player.Tree("Canvas"));
            string sheet = player.Where("copyCAD");
            // The sheet lies 0.1 below the plan, and its scale (0.4, 1, 0.3) follows the image's
            // 400 × 300 pixels.
            Assert.Contains("copyCAD at (0, -0.1, 0) rotation (0, 180, 0) scale (0.4, 1, 0.3)", sheet);
            Assert.Contains("color RGBA(1, 1, 1, 1) texture 400x300", sheet);
            Assert.Contains("scale at (0, 4, 0) rotation (0, 0, 0) scale (1, 1, 1)", player.Where("Scale(Clone)/scale"));

            player.Send("type " + Lmt + "rulerInput 2000");
            player.Send("click " + Lmt + "proportPanel/OnsureBtn");
            // A ruler length of 2000 doubles every component of the sheet's scale, from (0.4, 1,
            // 0.3) to (0.8, 2, 0.6), and closes the proportion panel.
            Assert.Contains("scale (0.8, 2, 0.6)", player.Where("copyCAD"));
            Assert.Contains("proportPanel (inactive)", player.Tree(Lmt));

            // The show toggle hides the sheet. The settings button shows it again and reopens the
            // proportion panel, and each click is given two frames to take effect.
            player.Send("click " + Lmt + "settingPanel/isShowLinMotu");
            player.Send("frames 2");
            Assert.Contains("copyCAD (inactive)", player.Tree("copyCAD"));
            player.Send("click " + Lmt + "settingPanel/lmtSettingBtn");
            player.Send("frames 2");
            Assert.DoesNotContain("inactive", player.Tree("copyCAD"));
            Assert.DoesNotContain("proportPanel (inactive)", player.Tree(Lmt));

            // Deleting removes both the sheet and the ruler objects and hides the tracing
            // controls.
            player.Send("click " + Lmt + "settingPanel/delBtn");
            Assert.Contains("linmotu (inactive)", player.Tree("Canvas/UIComm"));
            Assert.Contains("no object at copyCAD", player.Where("copyCAD"));
            Assert.Contains("no object at Scale(Clone)", player.Where("Scale(Clone)"));
        }
    }

    /// <summary>Recognises the imported plan's walls with a ruler length of 1000 (100 pixels a metre).</summary>
    static PlayerSession RecognisePlan(ShopProcess shop)
    {
        PlayerSession player = ImportPlan(shop);
        player.WaitForTree("Canvas/UILMTBtnPanel", "rawimage");
        // Takes the automatic route, which recognises walls once the ruler length is confirmed.
        player.Send("click " + Panel + "AutomaticBtn");
        player.Send("type " + Lmt + "rulerInput 1000");
        player.Send("click " + Lmt + "proportPanel/OnsureBtn");
        return player;
    }

    [Fact]
    public void RecognitionTurnsTheImagesWallLinesIntoWallsAndRoomsUnderTransparentFloors()
    {
        using (var shop = new ShopProcess())
        using (var player = RecognisePlan(shop))
        {
            string labels = player.Tree("Canvas/ImportObj");
            // The wall down the middle splits the outline into two rooms of nearly equal area,
            // labelled 2.81 m² and 2.83 m². Recognition must make exactly Room0 and Room1.
            Assert.Contains("area  text \"2.81m²\"", labels);
            Assert.Contains("area  text \"2.83m²\"", labels);
            Assert.Contains("text \"3090\"", labels);
            Assert.Contains("text \"2100\"", labels);
            string house = player.Tree("ROOT");
            Assert.Contains("Room1_Floor", house);
            Assert.DoesNotContain("Room2", house);
            // The recognised floors are grey and half transparent, and the slider sets the
            // transparency of every room's floor, here to 0.3.
            Assert.Contains("color RGBA(0.784, 0.784, 0.784, 0.5)", player.Where("ROOT/HouseFloor/Room0_Floor"));
            player.Send("set " + Lmt + "settingPanel/alphaSlider 0.3");
            Assert.Contains("color RGBA(0.784, 0.784, 0.784, 0.3)", player.Where("ROOT/HouseFloor/Room1_Floor"));
        }
    }

    [Fact]
    public void TheConstructionDrawingOfAPlanIsSavedAsAnImageUnderStreamingAssets()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "ScreenShot.png");
        // Any earlier screenshot is deleted before the test and again afterwards, so only a
        // drawing made by this run can pass.
        File.Delete(file);
        try
        {
            using (var shop = new ShopProcess())
            using (var player = RecognisePlan(shop))
            {
                player.Send("click Canvas/UIComm/GongJu/export");
                string window = player.Tree("Canvas/UICeramicTilePlans_New");
                // The interior area 5.64 m² is the sum of the two recognised rooms, 2.81 + 2.83.
                Assert.Contains("套内面积:5.64m²", window);
                Assert.Contains("uiArea  input \"5.64\"", window);
                player.Send("click Canvas/UICeramicTilePlans_New/largeBtn");
                // The enlarge button scales the drawing's ScaleRT by 1.1.
                Assert.Contains("scale (1.1, 1.1, 1.1)", player.Where("Canvas/UICeramicTilePlans_New/ScaleRT"));
                player.Send("click Canvas/UICeramicTilePlans_New/WholeHouseBtn");
                // The Tree result is discarded. The call is made after the whole-house export is
                // clicked and before the screenshot file is read.
                player.Tree("Canvas");
                // LoadImage replaces the 2 × 2 placeholder with the file's own size, so the width
                // and height checks see the saved drawing, 1200 × 900.
                var drawing = new Texture2D(2, 2);
                Assert.True(drawing.LoadImage(File.ReadAllBytes(file)));
                Assert.Equal(1200, drawing.width);
                Assert.Equal(900, drawing.height);
            }
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void ACancelledFileDialogOpensNothingAndARulerLengthOfZeroIsRefused()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            player.Send("frames 1");
            player.Send("click Canvas/UIWelcomePanel/btns/trace");
            // pick with no path answers the dialog as cancelled, so no tracing panel may open.
            player.Send("pick");
            player.Send("frames 3");
            Assert.DoesNotContain("UILMTBtnPanel", player.Tree("Canvas"));
            // The second import comes from the toolbar's import menu rather than the welcome
            // panel.
            player.Send("click Canvas/UIComm/GongJu/import/importBtn/Pnl/linmotu");
            player.Send("pick " + MakePlan(player.PersistentFolder));
            player.WaitForTree("Canvas/UILMTBtnPanel", "rawimage");
            player.Send("click " + Panel + "AutomaticBtn");
            player.Send("type " + Lmt + "rulerInput 0");
            // A ruler length of 0 still closes the proportion panel, but the sheet keeps its
            // unscaled (0.4, 1, 0.3) and no wall is built.
            player.Send("click " + Lmt + "proportPanel/OnsureBtn");
            Assert.Contains("proportPanel (inactive)", player.Tree(Lmt));
            Assert.Contains("scale (0.4, 1, 0.3)", player.Where("copyCAD"));
            Assert.DoesNotContain("Wall0", player.Tree());
        }
    }
}
