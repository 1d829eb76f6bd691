/*
 * Starts the shop server as a separate mono process listening on a free loopback port, with a new
 * temporary state folder, and kills it on Dispose. Tests write JSON state files into that folder
 * through StateFile and point the player at Root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>The shop-server replacement as README's start runs it: its own process on a free 127.0.0.1 port, with a fresh state folder.</summary>
public sealed class ShopProcess : IDisposable
{
    readonly Process process;
    public readonly string StateFolder = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
    public readonly int Port;
    public string Root { get { return "http://127.0.0.1:" + Port + "/index.php?"; } }

    public ShopProcess()
    {
        // Binding to port 0 makes the OS pick a free port. Its number is read and the listener
        // released so the server can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShopServer.exe");
        process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " \"" + StateFolder + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });
        // Reading the redirected output asynchronously keeps the pipe drained, so the server
        // cannot block on a full output buffer.
        process.BeginOutputReadLine();
        // Tries to connect up to 100 times, 100 ms apart, for about ten seconds in all. The first
        // successful connection returns, and a server that never accepts leads to the
        // TimeoutException.
        for (int i = 0; i < 100; i++)
        {
            try { using (var c = new TcpClient("127.0.0.1", Port)) return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        throw new TimeoutException("the shop server did not start");
    }

    public string StateFile(string name) { return Path.Combine(StateFolder, name + ".json"); }

    public void Dispose()
    {
        // The process can exit between the HasExited check and Kill. Kill then throws
        // InvalidOperationException, which is ignored.
        try { if (!process.HasExited) process.Kill(); } catch (InvalidOperationException) { }
        process.Dispose();
    }
}
