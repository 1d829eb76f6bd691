/*
 * Each test opens a player session, drives the login window with text commands and checks the
 * scene tree text the session prints; the using block disposes the session, so no test sees
 * another's input or focus.
 */
using Xunit;

/// <summary>The start opens the login window; Tab walks its inputs; an empty field gives the code's tip.</summary>
public class LoginWindowTests
{
    [Fact]
    public void StartOpensTheLoginWindow()
    {
        using (var player = new PlayerSession())
        {
            string tree = player.Tree("Canvas");
            // Tree text puts two spaces between a node's name and its kind, so these checks match
            // whole entries; the toggle's check also requires it to start off.
            Assert.Contains("UILogin", tree);
            Assert.Contains("User  input", tree);
            Assert.Contains("Rpass  input", tree);
            Assert.Contains("SavePass  toggle off", tree);
        }
    }

    [Fact]
    public void TabMovesTheFocusBetweenTheLoginInputs()
    {
        using (var player = new PlayerSession())
        {
            player.Send("type Canvas/UILogin/Login/User alice");
            player.Send("key Tab");
            Assert.Contains("Pass  input \"\" focused", player.Tree("Canvas/UILogin/Login"));
            player.Send("type Canvas/UILogin/Login/Pass secret");
            player.Send("key Tab");
            string tree = player.Tree("Canvas/UILogin/Login");
            // A second Tab wraps from Pass back to User, which keeps its typed text.
            Assert.Contains("User  input \"alice\" focused", tree);
            Assert.DoesNotContain("Pass  input \"secret\" focused", tree);
        }
    }

    [Fact]
    public void LoginWithAnEmptyFieldShowsTheTip()
    {
        using (var player = new PlayerSession())
        {
            player.Send("type Canvas/UILogin/Login/User alice");
            player.Send("click Canvas/UILogin/Login/Login");
            Assert.Contains("帐号/密码不能为空", player.Tree("TopCanvas"));
        }
    }
}
