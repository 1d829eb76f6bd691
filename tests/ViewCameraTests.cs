using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The views of a house with placed models (floor plan, ceiling plan, 3D, walk-through) switched with the
/// ViewMode bar, and walking with the keys.
/// </summary>
public class ViewCameraTests
{
    const string Bar = "Canvas/UIComm/GongJu/ViewMode/";

    /// <summary>Logs in and opens template room 901 (a 5 m by 4 m room with a sofa and a tea table).</summary>
    internal static PlayerSession InATemplateRoom(ShopProcess shop)
    {
        PlayerSession player = MainSceneTests.LogIn(shop);
        HouseDrawingTests.Settle(player, "暂无户型图");
        player.Send("click Canvas/UIMain/bg/tags/Toggle1");
        player.WaitForTree("Canvas/UIMain/bg/panel/panel_1/list", "现代客厅");
        player.Send("click Canvas/UIMain/bg/panel/panel_1/list/content/901");
        player.Until("Model", t => t.Contains("&1001") && t.Contains("&1003"));
        player.Send("frames 10");
        return player;
    }

    internal static string Camera(PlayerSession player)
    {
        int start = player.Output.Length;
        player.Send("where Main Camera");
        string marker = "--where " + System.Guid.NewGuid().ToString("N");
        player.Send("echo " + marker);
        player.WaitFor(marker);
        return Regex.Match(player.Output.Substring(start), @"Main Camera at .*culling mask \d+").Value;
    }

    [Fact]
    public void TheViewBarSwitchesCameraAndMasksAndTheWalkThroughWalksWithTheKeys()
    {
        using (var shop = new ShopProcess())
        using (var player = InATemplateRoom(shop))
        {
            Assert.Equal("Main Camera at (2.5, 10, 2) rotation (90, 0, 0) scale (1, 1, 1) culling mask 8362753", Camera(player));
            player.Send("click " + Bar + "3D");
            player.Send("frames 30");
            Assert.Matches(@"at \(2\.5, 12\.3\d+, -1\.7\d+\) rotation \(70, 0, 0\) .* culling mask 4168449$", Camera(player));
            player.Send("click " + Bar + "MY");
            player.Send("frames 30");
            Assert.Matches(@"at \(2\.5, 1\.5, 2\) rotation \(12, 30, 0\) .* culling mask 4177665$", Camera(player));
            player.Send("key W");
            Assert.Matches(@"at \(2\.5\d+, 1\.5, 2\.1\d+\) rotation \(12, 30, 0\)", Camera(player));
            player.Send("hover " + Bar + "2D");
            player.Send("click " + Bar + "2D/Pnl/dingmian");
            player.Send("frames 30");
            Assert.Matches(@"at \(2\.5, 10, 2\) rotation \(90, 0, 0\) .* culling mask 5350657$", Camera(player));
            Assert.Contains("text \"顶面图\"", player.Tree(Bar + "2D/Text"));
            player.Send("click " + Bar + "2D/Pnl/pingmian");
            player.Send("frames 30");
            Assert.EndsWith("culling mask 8362753", Camera(player));
            Assert.DoesNotContain("Exception", player.Output.Substring(player.Output.IndexOf("主界面_3D模式")));
        }
    }

    [Fact]
    public void AClickedModelIsSelectedWithItsSizeAndDeleteRemovesIt()
    {
        using (var shop = new ShopProcess())
        using (var player = InATemplateRoom(shop))
        {
            // The plan view looks down on the room's middle, where the tea table stands.
            player.Send("mouse 960 540");
            player.Send("down 0");
            player.Send("frames 2");
            player.Send("up 0");
            string product = player.WaitForTree("Canvas/UIProduct", "input \"1200\"");
            Assert.Contains("m_name  text \"实木茶几\"", product);
            Assert.Contains("InputField  input \"1200\"", product);
            Assert.Contains("InputField  input \"600\"", product);
            Assert.Contains("InputField  input \"450\"", product);
            player.Send("key Delete");
            player.Send("frames 5");
            Assert.DoesNotContain("&1003", player.Tree("Model"));
            Assert.Contains("&1001", player.Tree("Model"));
            Assert.Contains("error: no object at Canvas/UIProduct", player.Tree("Canvas/UIProduct"));
        }
    }

    [Fact]
    public void TheThreeDCameraOrbitsPansAndZoomsWithTheMouse()
    {
        using (var shop = new ShopProcess())
        using (var player = InATemplateRoom(shop))
        {
            player.Send("click Canvas/UIWelcomePanel/close");
            player.Send("click " + Bar + "3D");
            player.Send("frames 30");
            // It looks at (2.5, 2, 2) from 11 m away; 25 pixels to the right with the left button turn it 10 degrees round.
            player.Send("mouse 960 300");
            player.Send("down 0");
            player.Send("mouse 985 300");
            player.Send("up 0");
            player.Send("frames 60");
            Assert.StartsWith("Main Camera at (1.847, 12.337, -1.705) rotation (70, 10, 0)", Camera(player));
            // 50 pixels with the middle button take it and what it looks at 1.5 m to its left.
            player.Send("down 2");
            player.Send("mouse 1035 300");
            player.Send("up 2");
            player.Send("frames 60");
            Assert.Contains("CamTarget3D at (1.023, 2, 2.26)", player.Where("CamTarget3D"));
            Assert.StartsWith("Main Camera at (0.369, 12.337, -1.445) rotation (70, 10, 0)", Camera(player));
            // A turn of the wheel takes a fifth of the distance off.
            player.Send("scroll 0.1");
            player.Send("frames 60");
            Assert.StartsWith("Main Camera at (0.5, 10.269, -0.704) rotation (70, 10, 0)", Camera(player));
        }
    }
}
