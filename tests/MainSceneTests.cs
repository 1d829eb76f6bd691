using System.Collections.Specialized;
using System.Net;
using Xunit;

/// <summary>The Main scene's start after logging in, its windows and toolbars, against the shop-server replacement.</summary>
public class MainSceneTests
{
    /// <summary>Registers the user with the server, logs in through the login window (then sends <paramref name="then"/>)
    /// and waits for the welcome panel.</summary>
    public static PlayerSession LogIn(ShopProcess shop, string user = "erin", string then = null)
    {
        using (var web = new WebClient())
            web.UploadValues(shop.Root + "controller=sapi&action=register", new NameValueCollection { { "username", user }, { "password", "pw" }, { "password_confirm", "pw" } });
        var player = new PlayerSession(shop);
        player.Send("type Canvas/UILogin/Login/User " + user);
        player.Send("type Canvas/UILogin/Login/Pass pw");
        player.Send("click Canvas/UILogin/Login/Login");
        if (then != null) player.Send(then);
        player.WaitForTree("Canvas", "UIWelcomePanel");
        return player;
    }

    [Fact]
    public void TheStartLoadsTheCatalogueThenOpensTheWelcomePanel()
    {
        using (var shop = new ShopProcess())
        using (var player = LogIn(shop))
        {
            Assert.Contains("暂无户型图", player.WaitForTree("Canvas/UIWelcomePanel", "暂无户型图"));
            Assert.DoesNotContain("Exception", player.Output);
            string tree = player.Tree("Canvas");
            Assert.Contains("UIMain", tree);
            Assert.Contains("UIComm", tree);
            Assert.Contains("UITitle", tree);
            Assert.DoesNotContain("UIProgress", player.Tree("TopCanvas"));
            string library = player.Tree("Canvas/UIMain/bg/modelGrid");
            Assert.Contains("客厅", library);
            Assert.Contains("布艺沙发", library);
            Assert.Contains("沙发组合", player.Tree("Canvas/UIMain/bg/combinationGrid"));
            Assert.Contains("地板", player.Tree("Canvas/UIMain/bg/panel/panel_4/panel_0/obj"));
        }
    }
}
