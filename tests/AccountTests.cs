/*
 * Drives the login window through text commands sent to a PlayerSession backed by a fresh
 * ShopProcess, then checks the shown tree, the server's state files and logged OpenURL lines. Each
 * test owns its shop and session in using blocks, so both are disposed when it ends. RegisterAs is
 * the shared sequence: open the register panel from the login panel, fill its three fields and
 * press its button. The login test keeps the first session's persistent folder so a second session
 * can read what was saved.
 */
using System.IO;
using Xunit;

/// <summary>Register, log in and the ad banners, through the real UILogin window against the shop-server replacement.</summary>
public class AccountTests
{
    /// <summary>
    /// Path prefixes that commands append a child name to; both end in a slash, which the
    /// saved-password check trims to address the login panel itself.
    /// </summary>
    const string Login = "Canvas/UILogin/Login/", Register = "Canvas/UILogin/Register/";

    /// <summary>
    /// Fields are filled user, pass, confirm, then the button is pressed; confirm may be empty,
    /// which the first registration check relies on.
    /// </summary>
    static void RegisterAs(PlayerSession player, string user, string pass, string confirm)
    {
        player.Send("click " + Login + "Register");
        player.Send("type " + Register + "User " + user);
        player.Send("type " + Register + "Pass " + pass);
        player.Send("type " + Register + "Rpass " + confirm);
        player.Send("click " + Register + "Register");
    }

    [Fact]
    public void RegisteringChecksItsFieldsAndRefusesANameTwice()
    {
        using (var shop = new ShopProcess())
        using (var player = new PlayerSession(shop))
        {
            // Tree is read at once rather than waited on, so the tip must already be on TopCanvas
            // when the click returns.
            RegisterAs(player, "carol", "pw1", "");
            Assert.Contains("帐号/密码不能为空", player.Tree("TopCanvas"));
            // Only the confirm field is retyped; user and pass keep what RegisterAs entered, so
            // pw1 against pw2 is a mismatched confirm.
            player.Send("type " + Register + "Rpass pw2");
            player.Send("click " + Register + "Register");
            Assert.Contains("前后密码不一样", player.Tree("TopCanvas"));
            player.Send("type " + Register + "Rpass pw1");
            player.Send("click " + Register + "Register");
            // Matching fields succeed only after the server answers, hence WaitForTree; the users
            // state file must then hold the new name.
            Assert.Contains("注册成功，返回登录", player.WaitForTree("TopCanvas", "注册成功"));
            Assert.Contains("carol", File.ReadAllText(shop.StateFile("users")));
            player.Send("frames 40");
            // The same name again with valid fields, so only the name already held by the server
            // can make it fail.
            RegisterAs(player, "carol", "pw1", "pw1");
            Assert.Contains("用户名已存在", player.WaitForTree("TopCanvas", "用户名已存在"));
        }
    }

    [Fact]
    public void LoginRefusesAWrongPasswordAndRemembersTheSavedOne()
    {
        using (var shop = new ShopProcess())
        {
            string prefs;
            // This session is disposed before the second opens on the same folder, so the
            // remembered fields must already be on disk.
            using (var player = new PlayerSession(shop))
            {
                prefs = player.PersistentFolder;
                RegisterAs(player, "dave", "right", "right");
                player.WaitForTree("TopCanvas", "注册成功");
                player.Send("frames 40");
                player.Send("type " + Login + "User dave");
                player.Send("type " + Login + "Pass wrong");
                player.Send("click " + Login + "Login");
                Assert.Contains("用户名或密码错误", player.WaitForTree("TopCanvas", "用户名或密码错误"));
                // SavePass is toggled before the successful login, so what is saved is the right
                // password, not the wrong one typed earlier.
                player.Send("click " + Login + "SavePass");
                player.Send("type " + Login + "Pass right");
                player.Send("click " + Login + "Login");
                // An empty path asks for the whole tree; MainInit appearing and UILogin leaving
                // Canvas mark the switch away from the login window.
                Assert.Contains("MainInit", player.WaitForTree("", "MainInit"));
                Assert.DoesNotContain("UILogin", player.Tree("Canvas"));
            }
            // Reusing prefs gives the new session the first one's persistent folder, so the fields
            // come filled on start.
            using (var again = new PlayerSession(shop, prefs))
            {
                string tree = again.Tree(Login.TrimEnd('/'));
                // Tree lines read name, two spaces, widget kind, then its value.
                Assert.Contains("User  input \"dave\"", tree);
                Assert.Contains("Pass  input \"right\"", tree);
                Assert.Contains("SavePass  toggle on", tree);
            }
        }
    }

    [Fact]
    public void TheAdBannersShowTheServersImageAndOpenItsLink()
    {
        using (var shop = new ShopProcess())
        using (var player = new PlayerSession(shop))
        {
            string tree = player.WaitForTree("Canvas/UILogin", "RegisterAd  rawimage");
            // The expected address swaps the root's query stem for the files path: a root ending
            // in index.php? becomes one ending in files/blank.png.
            Assert.Contains("LoginAd  rawimage " + shop.Root.Replace("index.php?", "files/blank.png"), tree);
            Assert.Contains("RegisterAd  rawimage", tree);
            player.Send("click Canvas/UILogin/LoginAd");
            // Opening a link shows as a logged OpenURL line; WaitFor reports whether it came.
            Assert.True(player.WaitFor("OpenURL: http://www.mall.example/index.php?controller=site&action=survey"));
        }
    }

    [Fact]
    public void TheFeedbackFormPostsAMessageThatTheServerKeeps()
    {
        // In this fresh shop the user logged in here is the only one registered, which is why the
        // kept feedback carries uid 1.
        using (var shop = new ShopProcess())
        using (var player = MainSceneTests.LogIn(shop, "fay"))
        {
            player.Send("click Canvas/UITitle/bg/grid/talk_btn");
            player.Send("click Canvas/UIFeedback/types/gaishan");
            player.Send("type Canvas/UIFeedback/input 灯光太暗");
            player.Send("click Canvas/UIFeedback/submit");
            Assert.Contains("提交反馈意见成功", player.WaitForTree("TopCanvas", "提交反馈意见成功"));
            Assert.DoesNotContain("UIFeedback", player.Tree("Canvas"));
            // The feedback state file must hold the typed text, the label of the picked type and
            // the poster's uid.
            string kept = File.ReadAllText(shop.StateFile("feedback"));
            Assert.Contains("灯光太暗", kept);
            Assert.Contains("改善建议", kept);
            Assert.Contains("\"uid\": \"1\"", kept);
        }
    }
}
