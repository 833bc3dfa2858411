/*
 * Test helpers: the relay stand-in (stubs/relay/relay.py) for one test, ready once it says it
 * listens, driven through its console (stdin) and read while it runs (stdout: each JSON message it
 * received; stderr: everything else); RemoteAgent.exe run as the user runs it; and waits that poll
 * a condition up to a limit instead of sleeping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace RemoteAgent.Tests;

internal sealed class Relay : IDisposable
{
    private readonly Process process;
    private readonly List<string> json = new List<string>(), log = new List<string>();

    public Relay(int port, string args = "")
    {
        Uri = new Uri("ws://127.0.0.1:" + port + "/agent");
        process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "../../../../../stubs/relay/relay.py --hb 0 --port " + port + " " + args)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
        process.OutputDataReceived += (s, e) => Add(json, e.Data);
        process.ErrorDataReceived += (s, e) => Add(log, e.Data);
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        WaitLog("listening");
    }

    public Uri Uri { get; }

    public static int RandomPort() => 21000 + new Random().Next(8000);

    /// <summary>One console command, e.g. "accept" or "clip text".</summary>
    public void Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
    }

    /// <summary>The received JSON lines so far that contain every given part.</summary>
    public string[] Json(params string[] parts)
    {
        lock (json) return json.Where(l => parts.All(l.Contains)).ToArray();
    }

    public string[] Log(params string[] parts)
    {
        lock (log) return log.Where(l => parts.All(l.Contains)).ToArray();
    }

    /// <summary>Waits for the nth received JSON line that contains every given part.</summary>
    public string WaitJson(int nth, params string[] parts) => Wait(json, nth, parts);

    public string WaitJson(params string[] parts) => Wait(json, 1, parts);

    public string WaitLog(params string[] parts) => Wait(log, 1, parts);

    public string WaitLog(int nth, params string[] parts) => Wait(log, nth, parts);

    private static void Add(List<string> lines, string line)
    {
        if (line == null) return;
        lock (lines) { lines.Add(line); Monitor.PulseAll(lines); }
    }

    private static string Wait(List<string> lines, int nth, string[] parts)
    {
        var clock = Stopwatch.StartNew();
        lock (lines)
            while (true)
            {
                string hit = lines.Where(l => parts.All(l.Contains)).Skip(nth - 1).FirstOrDefault();
                if (hit != null) return hit;
                int left = 20000 - (int)clock.ElapsedMilliseconds;
                Assert.True(left > 0, "relay never said " + string.Join(" ", parts) + ":\n" + string.Join("\n", lines));
                Monitor.Wait(lines, left);
            }
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
    }

    /// <summary>RemoteAgent.exe as the user starts it, from the test's output folder.</summary>
    public static Process StartAgent(string args)
    {
        var p = Process.Start(new ProcessStartInfo("mono", "RemoteAgent.exe " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        p.OutputDataReceived += delegate { };
        p.ErrorDataReceived += delegate { };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    /// <summary>
    /// A program of this machine, run to its end; its standard output, which is not read when it
    /// is given input (xclip -i leaves a child holding the selection, and its output, open).
    /// </summary>
    public static string Run(string file, string args, string input = null)
    {
        var p = Process.Start(new ProcessStartInfo(file, args)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = input == null });
        if (input != null) p.StandardInput.Write(input);
        p.StandardInput.Close();
        string output = input == null ? p.StandardOutput.ReadToEnd() : "";
        p.WaitForExit();
        return output;
    }

    /// <summary>Polls until the condition holds, for up to 20 s.</summary>
    public static bool Within(Func<bool> condition)
    {
        for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 20000; Thread.Sleep(100))
            if (condition()) return true;
        return condition();
    }
}
