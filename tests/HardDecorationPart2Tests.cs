using System.Text.RegularExpressions;
using Xunit;
using static HardDecorationTests;

/// <summary>
/// Issue 10: hard decoration, part 2: surface regions, ceilings, trim lines, structures, hydro and electric, lights.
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

    static void Draw(PlayerSession player, string tool, params float[] xz)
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
            Assert.Contains("EditRegion_Room0_Floor at (2, 0.005, 1.5)", Where(player, Region));
            EditFloorRegions(player); // editing again, its clear restores the whole floor
            player.Send("click Canvas/UIComm/FloorTile/bar/clean");
            Assert.Equal(1, Count(player, Region, "Room0_Floor_ER_Plane"));
            Assert.Equal(4, Count(player, Region, "edges"));
        }
    }
}
