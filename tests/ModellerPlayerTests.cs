/*
 * Each test starts a ShopProcess and, within it, a PlayerSession that takes text commands: click
 * on a node path, mouse to a screen pixel, down and up for a button, key, type into an input,
 * frames to let frames pass, and tool and press. Results are read back from the Tree, Where and
 * Output text. HardDecoration brings every test to the same starting view before any drawing.
 */
using Xunit;

/// <summary>The hard-decoration toolbar (FloorTop) opens the modeller from the start command; its buttons pick the tools.</summary>
public class ModellerPlayerTests
{
    /// <summary>Logs in, closes the welcome panel and, once the camera has settled, enters hard decoration from the tool menu
    /// (the camera turns to the 3D view while the tip that no floor plan is drawn yet shows).</summary>
    static PlayerSession HardDecoration(ShopProcess shop)
    {
        PlayerSession player = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(player, "暂无户型图");
        player.Send("click Canvas/UIWelcomePanel/close");
        player.Send("frames 60");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn");
        player.Send("click Canvas/UIComm/GongJu/tool/toolBtn/Pnl/gridLayout/YingZhuang");
        player.Send("frames 90");
        return player;
    }

    /// <summary>
    /// Two frames pass between moving the pointer and pressing, so the press is taken at the new
    /// position; down and up follow with no frame between.
    /// </summary>
    static void Click(PlayerSession player, int x, int y)
    {
        player.Send("mouse " + x + " " + y);
        player.Send("frames 2");
        player.Send("down 0");
        player.Send("up 0");
    }

    /// <summary>A rectangle with corners at screen points (800, 500) and (1000, 600).</summary>
    static void Rectangle(PlayerSession player)
    {
        player.Send("click Canvas/UIComm/FloorTile/tools/rectangle");
        Click(player, 800, 500);
        player.Send("mouse 900 560");
        Click(player, 1000, 600);
        player.Send("key Space");
    }

    [Fact]
    public void TheToolbarDrawsARectangleAndPullsItIntoABox()
    {
        using (var shop = new ShopProcess())
        using (PlayerSession player = HardDecoration(shop))
        {
            Rectangle(player);
            // A flat rectangle is 4 vertices and 2 triangles.
            Assert.Contains("EditPoly  mesh 4 vertices 2 triangles", player.Tree("EditPoly"));

            player.Send("click Canvas/UIComm/FloorTile/tools/stretching");
            // Clicking inside the rectangle and then 100 pixels higher sets the height; the bottom
            // panel shows its height label before Space commits.
            Click(player, 900, 550);
            player.Send("mouse 900 500");
            player.Send("frames 2");
            Click(player, 900, 450);
            Assert.Contains("厚度", player.Tree("Canvas/UIComm/FloorTile/m_bottom"));
            player.Send("key Space");
            // A box whose 6 faces each have their own 4 vertices: 24 vertices and 12 triangles.
            Assert.Contains("EditPoly  mesh 24 vertices 12 triangles", player.Tree("EditPoly"));
        }
    }

    [Fact]
    public void TheToolbarsRulerShowsTheMeasuredLength()
    {
        using (var shop = new ShopProcess())
        using (PlayerSession player = HardDecoration(shop))
        {
            player.Send("click Canvas/UIComm/FloorTile/tools/measureBg");
            Click(player, 800, 500);
            player.Send("mouse 1000 500");
            player.Send("frames 2");
            string label = player.Tree("Canvas/Visual_rect(Clone)");
            // The number is the text after `input "` up to the first m; a label reading 1500mm
            // gives 1500, which must be positive and appear in the bottom panel's input too.
            string length = label.Substring(label.IndexOf("input \"") + 7).Split('m')[0];
            Assert.True(int.Parse(length) > 0, label);
            Assert.Contains("input \"" + length + "\"", player.Tree("Canvas/UIComm/FloorTile/m_bottom"));
            Assert.Contains("text \"距离\"", player.Tree("Canvas/UIComm/FloorTile/m_bottom"));
        }
    }

    [Fact]
    public void TheToolbarsOffsetInsetsARectangle()
    {
        using (var shop = new ShopProcess())
        using (PlayerSession player = HardDecoration(shop))
        {
            Rectangle(player);
            player.Send("click Canvas/UIComm/FloorTile/tools/deviation");
            Click(player, 900, 550);
            player.Send("mouse 900 560");
            Assert.Contains("text \"距离\"", player.Tree("Canvas/UIComm/FloorTile/m_bottom"));
            // Typing 200 and Return sets the offset distance; the inner rectangle (4 vertices, 2
            // triangles) and the band around it (8 vertices, 8 triangles) make 12 and 10.
            player.Send("type Canvas/UIComm/FloorTile/m_bottom/input_rect 200");
            player.Send("key Return");
            player.Send("key Space");
            Assert.Contains("EditPoly  mesh 12 vertices 10 triangles", player.Tree("EditPoly"));
        }
    }

    [Fact]
    public void TheToolbarDrawsAClosedFreeLineAndADisk()
    {
        using (var shop = new ShopProcess())
        using (PlayerSession player = HardDecoration(shop))
        {
            player.Send("click Canvas/UIComm/FloorTile/tools/straightLine");
            Click(player, 800, 500);
            // The pointer is 2 pixels off horizontal; the check reads the tip the tool shows for
            // this nearly horizontal line.
            player.Send("mouse 1000 502");
            Assert.Contains("Text  text \"在X轴上\"", player.Tree("Canvas/UITip(Clone)"));
            // The last click returns to the first point, closing the loop into the same 4-vertex,
            // 2-triangle rectangle.
            foreach (int[] p in new[] { new[] { 1000, 500 }, new[] { 1000, 600 }, new[] { 800, 600 }, new[] { 800, 500 } })
                Click(player, p[0], p[1]);
            player.Send("key Space");
            Assert.Contains("EditPoly  mesh 4 vertices 2 triangles", player.Tree("EditPoly"));

            player.Send("click Canvas/UIComm/FloorTile/tools/circle");
            player.Send("mouse 1300 500");
            player.Send("frames 2");
            // The disk is dragged from its centre (1300, 500) out to (1400, 500); it adds 24
            // vertices and 22 triangles, as a 24-corner polygon fans into 24 minus 2 triangles.
            player.Send("down 0");
            player.Send("mouse 1350 500");
            player.Send("mouse 1400 500");
            player.Send("up 0");
            player.Send("key Space");
            Assert.Contains("EditPoly  mesh 28 vertices 24 triangles", player.Tree("EditPoly"));
            // Output is checked once, after every step above.
            Assert.DoesNotContain("Exception", player.Output);
        }
    }

    /// <summary>The tools that have no button (`tool`) and the buttons of their IMGUI panels (`press`).</summary>
    [Fact]
    public void ToolAndPressReachTheToolsAndTheirPanels()
    {
        using (var shop = new ShopProcess())
        using (PlayerSession player = HardDecoration(shop))
        {
            Rectangle(player);
            player.Send("click Canvas/UIComm/FloorTile/tools/stretching");
            Click(player, 900, 550);
            player.Send("mouse 900 500");
            Click(player, 900, 450);
            player.Send("key Space");
            // With everything selected, cube unwrap runs and its IMGUI panel's Unwrap button is
            // pressed.
            player.Send("key Alpha3");
            player.Send("tool SelectAllTool");
            player.Send("tool CubeUnwrapTool");
            player.Send("press Unwrap");
            // The text after the first "uv0 (" in the EditPoly entry, with the closing bracket
            // trimmed, is split on commas; each value must parse in the invariant culture and lie
            // in 0 to 1.
            string[] uv = player.Where("EditPoly").Split(new[] { "uv0 (" }, 2, System.StringSplitOptions.None)[1].TrimEnd().TrimEnd(')').Split(',');
            Assert.All(uv, u => Assert.InRange(double.Parse(u, System.Globalization.CultureInfo.InvariantCulture), 0, 1));
            Assert.Contains("New Game Object", player.Tree()); // the UV editor's camera
            // The entry is read after two Escapes, as the starting point for the move check.
            player.Send("key Escape");
            player.Send("key Escape");
            string box = player.Where("EditPoly");
            player.Send("key Alpha3");
            Click(player, 900, 500);
            // Move to Cursor, pressed after clicking at (900, 500), changes the text from bounds
            // on while the vertex count stays 24.
            player.Send("press Move to Cursor");
            player.Send("key Escape");
            string moved = player.Where("EditPoly");
            Assert.Contains("mesh 24 vertices", moved);
            Assert.NotEqual(box.Substring(box.IndexOf("bounds")), moved.Substring(moved.IndexOf("bounds")));
        }
    }
}
