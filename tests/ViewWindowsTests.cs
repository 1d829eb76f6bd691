using Xunit;

/// <summary>Issue 17: the interface language, the navigator, the follow-camera window with its joystick and the front-view picker.</summary>
public class ViewWindowsTests
{
    [Fact]
    public void TheTitleBarsLanguageButtonsSwitchTheLabels()
    {
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop))
        {
            const string viewBar = "Canvas/UIComm/GongJu/ViewMode/2D";
            Assert.Contains("Text  text \"平面图\"", player.Tree(viewBar));
            player.Send("click Canvas/UITitle/bg/language2");
            Assert.Contains("Text  text \"Floor plan\"", player.Tree(viewBar));
            player.Send("click Canvas/UITitle/bg/language1");
            Assert.DoesNotContain("Floor plan", player.Tree(viewBar));
        }
    }
}
