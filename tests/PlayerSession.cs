using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>The program as its users start it: the Player under mono, fed commands on stdin, with its own PlayerPrefs folder.</summary>
public sealed class PlayerSession : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    public readonly string PersistentFolder;

    public PlayerSession(ShopProcess shop = null, string persistentFolder = null)
    {
        PersistentFolder = persistentFolder ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PersistentFolder);
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Player.exe") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            StandardOutputEncoding = Encoding.UTF8,
        };
        info.EnvironmentVariables["GAME_PERSISTENT"] = PersistentFolder;
        if (shop != null) info.EnvironmentVariables["SHOP_ROOT"] = shop.Root;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
    }

    public void Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>Waits until the output holds <paramref name="text"/>; returns whether it came in time.</summary>
    public bool WaitFor(string text, int seconds = 20)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < seconds)
        {
            if (Output.Contains(text)) return true;
            Thread.Sleep(50);
        }
        return false;
    }

    /// <summary>Prints the tree below <paramref name="path"/> and returns what it printed.</summary>
    public string Tree(string path = "") { return Ask("tree " + path); }

    /// <summary>Prints where the object is (the Player's where) and returns what it printed.</summary>
    public string Where(string path) { return Ask("where " + path); }

    public string Ask(string command)
    {
        string marker = "--end " + Guid.NewGuid().ToString("N");
        int start = Output.Length;
        Send(command);
        Send("echo " + marker);
        // The marker comes after every command sent before it: a test's queued frames (each a frame's time and its work) count too.
        WaitFor(marker, 120);
        string all = Output;
        return all.Substring(start, all.IndexOf(marker, start) - start);
    }

    /// <summary>Runs frames until the tree below <paramref name="path"/> holds <paramref name="text"/>; returns that tree (or the last one).</summary>
    public string WaitForTree(string path, string text, int seconds = 20)
    {
        var watch = Stopwatch.StartNew();
        string tree;
        do
        {
            tree = Tree(path);
            if (tree.Contains(text)) break;
            Send("frames 3");
        }
        while (watch.Elapsed.TotalSeconds < seconds);
        return tree;
    }

    /// <summary>Runs frames until the tree below <paramref name="path"/> passes <paramref name="test"/>; returns that tree (or the last one).</summary>
    public string Until(string path, Func<string, bool> test)
    {
        string tree = Tree(path);
        for (int i = 0; i < 100 && !test(tree); i++)
        {
            Send("frames 3");
            tree = Tree(path);
        }
        return tree;
    }

    public void Dispose()
    {
        try
        {
            if (!process.HasExited)
            {
                Send("quit");
                if (!process.WaitForExit(5000)) process.Kill();
            }
        }
        catch (InvalidOperationException) { }
        process.Dispose();
    }
}
