/*
 * The self-tests as a user runs them: `mono RemoteAgent.exe --selftest <name>` from the test's
 * working directory exits 0 and writes artifacts/selftest_<name>.log ending in PASS beside its
 * artifact; net passes against the relay stand-in. A name that is no self-test, or net without
 * its server, is refused with exit 1 before anything runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RemoteSupport.Agent.SelfTest;
using Xunit;

namespace RemoteAgent.Tests;

public class SelfTestTests
{
    [Theory]
    [InlineData("capture", "capture_*_gdi.png")]
    [InlineData("border", "border.png")]
    [InlineData("encode --seconds 1", "out.h264")]
    public void SelfTestPassesAndWritesItsLogAndArtifact(string args, string artifact)
    {
        RunAndAssertPass(args);
        Assert.Contains(Directory.GetFiles("artifacts", artifact), f => new FileInfo(f).Length > 0);
    }

    [Fact]
    public void NetSelfTestPassesAgainstTheRelayStandIn()
    {
        int port = new Random().Next(21000, 22000);
        var err = new StringBuilder();
        var listening = new ManualResetEventSlim();
        using var relay = Start("/usr/bin/python3", $"../../../../../stubs/relay/relay.py --port {port} --no-stdin --hb 0", err,
            line => { if (line == null || line.Contains("listening")) listening.Set(); });
        try
        {
            Assert.True(listening.Wait(30000));
            lock (err) Assert.True(err.ToString().Contains("listening"), err.ToString());
            RunAndAssertPass($"net --server ws://127.0.0.1:{port}/agent");
        }
        finally
        {
            if (!relay.HasExited) relay.Kill();
            relay.WaitForExit(5000);
        }
    }

    [Fact]
    public void UnknownNameAndNetWithoutServerAreRefused()
    {
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "bogus" }));
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "net" }));
    }

    // Held open for the whole run: Xvfb resets when its last client leaves, which blanks the root
    // again and refuses a self-test that connects meanwhile. The root is blank without -retro, and
    // capture needs something to see, so it is tiled.
    private static readonly Lazy<IntPtr> TiledDisplay = new(() =>
    {
        IntPtr x = XOpenDisplay(null);
        if (x == IntPtr.Zero) return x;
        int screen = XDefaultScreen(x);
        IntPtr root = XDefaultRootWindow(x);
        var bits = new byte[] { 0x0F, 0x0F, 0x0F, 0x0F, 0xF0, 0xF0, 0xF0, 0xF0 };
        XSetWindowBackgroundPixmap(x, root, XCreatePixmapFromBitmapData(x, root, bits, 8, 8,
            XWhitePixel(x, screen), XBlackPixel(x, screen), (uint)XDefaultDepth(x, screen)));
        XClearWindow(x, root);
        XSync(x, false);
        return x;
    });

    private static void RunAndAssertPass(string args)
    {
        Assert.NotEqual(IntPtr.Zero, TiledDisplay.Value);
        if (Directory.Exists("artifacts")) Directory.Delete("artifacts", true);
        var output = new StringBuilder();
        using var agent = Start("mono", "RemoteAgent.exe --selftest " + args, output, null);
        if (!agent.WaitForExit(120000))
        {
            agent.Kill();
            Assert.Fail("timed out: " + output);
        }
        agent.WaitForExit();   // drains the output readers
        string log = Path.Combine("artifacts", "selftest_" + args.Split(' ')[0] + ".log");
        Assert.True(agent.ExitCode == 0, $"exit {agent.ExitCode}\n{output}");
        Assert.Contains("end: PASS", File.ReadAllText(log));
    }

    private static Process Start(string file, string args, StringBuilder output, Action<string?>? onErrorLine)
    {
        var p = new Process { StartInfo = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
        p.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        p.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); onErrorLine?.Invoke(e.Data); };
        p.Start();
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string? name);
    [DllImport("libX11.so.6")] private static extern int XDefaultScreen(IntPtr d);
    [DllImport("libX11.so.6")] private static extern int XDefaultDepth(IntPtr d, int screen);
    [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr d);
    [DllImport("libX11.so.6")] private static extern UIntPtr XWhitePixel(IntPtr d, int screen);
    [DllImport("libX11.so.6")] private static extern UIntPtr XBlackPixel(IntPtr d, int screen);
    [DllImport("libX11.so.6")] private static extern IntPtr XCreatePixmapFromBitmapData(IntPtr d, IntPtr drawable, byte[] data, uint w, uint h, UIntPtr fg, UIntPtr bg, uint depth);
    [DllImport("libX11.so.6")] private static extern int XSetWindowBackgroundPixmap(IntPtr d, IntPtr w, IntPtr pixmap);
    [DllImport("libX11.so.6")] private static extern int XClearWindow(IntPtr d, IntPtr w);
    [DllImport("libX11.so.6")] private static extern int XSync(IntPtr d, bool discard);
}
