using System.IO;
using System.Linq;
using Xunit;

/// <summary>Issue 4: the welcome panel, the main window's tabs, the title bar and the toolbar, as a logged-in user works them.</summary>
public class MainWindowTests
{
    [Fact]
    public void TheWelcomePanelPagesTheUsersSavedPlansNewestFirst()
    {
        using (var shop = new ShopProcess())
        {
            // Rows as the server keeps saved plans: eleven of user 1 (the first to register), one of another user.
            var rows = Enumerable.Range(1, 11).Select(i => "{\"id\":\"" + (100 + i) + "\",\"uid\":\"1\",\"name\":\"方案" + i + "\",\"order_img\":\"files/blank.png\"}")
                                 .Concat(new[] { "{\"id\":\"999\",\"uid\":\"2\",\"name\":\"别人的\",\"order_img\":\"files/blank.png\"}" });
            Directory.CreateDirectory(shop.StateFolder);
            File.WriteAllText(shop.StateFile("orders"), "[" + string.Join(",", rows) + "]");
            using (var player = MainSceneTests.LogIn(shop))
            {
                string first = player.WaitForTree("Canvas/UIWelcomePanel", "方案11");
                Assert.Contains("1/2页", first);
                Assert.Contains("111  button", first);
                Assert.DoesNotContain("暂无户型图", first);
                player.Send("click Canvas/UIWelcomePanel/page/pageItem(Clone)/next");
                string second = player.WaitForTree("Canvas/UIWelcomePanel", "方案1\"");
                Assert.Contains("2/2页", second);
                Assert.DoesNotContain("方案2\"", second);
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
            player.Send("click Canvas/UIFloor/floors/newFloor");
            Assert.Contains("\"2层\"", player.Tree("Canvas/UITitle/bg/floor"));
            player.Send("click Canvas/UITitle/bg/floor");
            string floors = player.Tree("Canvas/UIFloor/floors/content");
            Assert.Contains("2层", floors);
            Assert.Contains("1层", floors);
            player.Send("click Canvas/UIFloor/floors/newBasement");
            Assert.Contains("\"负1层\"", player.Tree("Canvas/UITitle/bg/floor"));

            player.Send("click Canvas/UITitle/bg/floorSetting");
            Assert.Contains("height  input \"2900\"", player.Tree("Canvas/UIFloorSetting"));

            player.Send("click Canvas/UITitle/bg/grid/help");
            player.Send("click Canvas/UITitle/bg/grid/help/HelpPnl/changjian");
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=help_list"));
            player.Send("click Canvas/UITitle/bg/grid/talk_btn");
            Assert.Contains("HelpPnl (inactive)", player.Tree("Canvas/UITitle/bg/grid/help"));
            Assert.Contains("submit  button", player.Tree("Canvas/UIFeedback"));
        }
    }
}
