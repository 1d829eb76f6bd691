using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Issue 16: a tracing image under the plan, recognition of its wall lines, and construction drawings.</summary>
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
                bool wall = x >= 40 && x < 360 && y >= 40 && y < 260 && (x < 50 || x >= 350 || y < 50 || y >= 250 || x >= 195 && x < 205);
                pixels[y * 400 + x] = wall ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
            }
        tex.SetPixels32(pixels);
        string path = Path.Combine(folder, "plan.png");
        File.WriteAllBytes(path, tex.EncodeToPNG());
        return path;
    }

    /// <summary>Logs in, opens the tracing image from the toolbar and picks the plan in the file dialog.</summary>
    static void ImportPlan(PlayerSession player)
    {
        player.LogIn();
        player.Send("click Canvas/UIComm/GongJu/import/importBtn/Pnl/linmotu");
        player.Send("pick " + MakePlan(player.PersistentFolder));
        player.Send("frames 3");
    }
}
