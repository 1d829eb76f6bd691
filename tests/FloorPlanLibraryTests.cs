/*
 * Drives a logged-in player, through a shop process, across the floor-plan search: a three-level
 * region choice, a name search, paging the estates found, then an estate's plans filtered by rooms
 * and area and one previewed. Commands go as text and the UI tree comes back as text; WaitForTree
 * and Plans poll until expected text shows, so asserts run after loads settle.
 */
using Xunit;

/// <summary>The floor-plan library, from the welcome panel's "search house" button, against the shop-server replacement.</summary>
public class FloorPlanLibraryTests
{
    [Fact]
    public void SearchEstatesByRegionAndNamePageThemAndFilterAnEstatesPlans()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            player.Send("frames 2");
            player.Send("click Canvas/UIWelcomePanel/btns/search");
            player.Send("click Canvas/UISearchBuild/search");
            // Searching with an empty name shows this prompt instead of results.
            Assert.Contains("请输入要搜索的小区名字", player.Tree("TopCanvas"));

            const string build = "Canvas/UISearchBuild/";
            player.Send("click " + build + "region");
            player.WaitForTree(build + "drop", "广东省");
            player.Send("click " + build + "drop/list/1");
            player.WaitForTree(build + "drop", "广州市");
            // List ids nest one digit per level (1, then 11, then 111), and the district list must
            // hold only the chosen city's districts.
            player.Send("click " + build + "drop/list/11");
            string areas = player.WaitForTree(build + "drop", "天河区");
            Assert.DoesNotContain("深圳市", areas);
            player.Send("click " + build + "drop/list/111");
            // Clicking the drop again closes it, leaving the district on the region button.
            player.Send("click " + build + "drop");
            // Carriage returns are stripped so the expected "\n" layout matches either line
            // ending.
            Assert.Contains("region  button\n    Text  text \"天河区\"", player.Tree("Canvas/UISearchBuild").Replace("\r", ""));

            player.Send("type " + build + "input 花园");
            player.Send("click " + build + "search");
            const string grid = "Canvas/UIApartmentGrid/";
            // "1/2页" means two pages, so the matches for 花园 overflow onto a second page.
            string page1 = player.WaitForTree(grid, "1/2页");
            Assert.Contains("天河花园", page1);
            Assert.Contains("西湖花园", page1);
            Assert.DoesNotContain("碧桂园", page1);
            player.Send("frames 2");
            player.Send("click " + grid + "page/pageItem(Clone)/next");
            string page2 = player.WaitForTree(grid + "estates", "锦绣花园");
            Assert.Contains("翠苑花园", page2);
            Assert.DoesNotContain("天河花园", page2);
            player.Send("click " + grid + "page/pageItem(Clone)/previous");
            player.WaitForTree(grid + "estates", "天河花园");

            player.Send("click " + grid + "estates/301");
            const string unit = "Canvas/UISearchUnit/bg/";
            // Every plan of the first answer loads the list once more: let those loads end before filtering.
            player.WaitForTree(unit + "scrollRect", "505");
            player.Send("frames 30");
            // The trailing "\n" makes each id match a whole line, not a prefix of a longer one.
            string[] ids = { "501\n", "502\n", "503\n", "505\n" };
            string all = Plans(player, unit, null, t => t.Contains("505\n"));
            Assert.All(ids, id => Assert.Contains(id, all));
            // Waiting for 502 to vanish and 505 to remain ensures the filtered list is rebuilt,
            // not caught half-cleared.
            string twoRooms = Plans(player, unit, "fangxing/2", t => !t.Contains("502\n") && t.Contains("505\n"));
            Assert.Contains("501\n", twoRooms);
            Assert.DoesNotContain("503\n", twoRooms);
            Assert.Contains("501\n", Plans(player, unit, "mianji/60-70", t => !t.Contains("505\n") && t.Contains("501\n")));
            string larger = Plans(player, unit, "mianji/80-100", t => !t.Contains("501\n") && t.Contains("505\n"));
            Assert.Contains("502\n", larger);
            Assert.DoesNotContain("501\n", larger);
            // No plan has this room count, so all four ids vanish.
            string none = Plans(player, unit, "fangxing/0", t => !t.Contains("501\n"));
            Assert.All(ids, id => Assert.DoesNotContain(id, none));

            Plans(player, unit, "fangxing/1", t => t.Contains("503\n"));
            player.Send("click " + unit + "scrollRect/gridLayoutContent/503");
            Assert.Contains("rawimage", player.Tree(unit + "preview"));
            Assert.DoesNotContain("Exception", player.Output);
        }
    }

    /// <summary>Clicks a filter button (if any) and runs frames until the plan list satisfies <paramref name="done"/>; returns the list.</summary>
    static string Plans(PlayerSession player, string unit, string button, System.Func<string, bool> done)
    {
        if (button != null) player.Send("click " + unit + button);
        // After 20 seconds the last tree is returned anyway, and the caller's asserts then fail on
        // that text.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        string tree;
        while (!done(tree = player.Tree(unit + "scrollRect").Replace("\r", "")) && watch.Elapsed.TotalSeconds < 20) player.Send("frames 3");
        return tree;
    }
}
