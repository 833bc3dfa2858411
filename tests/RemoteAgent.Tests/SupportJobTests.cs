/*
 * The support job as MainForm drives it: AgentLink against the relay stand-in lists the
 * technicians, sends the request, starts the session on the stand-in's accept, sends the cursor
 * shape as PNG and streams the Xvfb screen as H.264 that ffprobe reads at the monitor's size. The handoff as MainForm's
 * relaunch does it: the resume payload through ResumeArgs brings a new link back into the same
 * session, which then carries chat and clipboard both ways.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Clipboard = System.Windows.Forms.Clipboard;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.Session;
using Xunit;

namespace RemoteAgent.Tests;

public class SupportJobTests
{
    [Fact]
    public void AcceptedRequestStreamsTheScreenAsH264()
    {
        int port = 19000 + new Random().Next(1000);
        string video = Path.Combine(Path.GetTempPath(), "support" + port + ".h264");
        string cursor = Path.ChangeExtension(video, ".png");
        var relay = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "../../../../../stubs/relay/relay.py --port " + port + " --no-stdin --hb 0 --on-request accept --video " + video
            + " --cursor " + cursor)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        try
        {
            Thread.Sleep(1500);
            var techs = new ManualResetEventSlim();
            var active = new ManualResetEventSlim();
            IList<TechEntry> list = null;
            using (var link = new AgentLink(new Uri("ws://127.0.0.1:" + port + "/agent")))
            {
                link.TechsChanged += l => { list = l; techs.Set(); };
                link.StateChanged += s => { if (s == LinkState.Active) active.Set(); };
                link.Start();
                Assert.True(techs.Wait(TimeSpan.FromSeconds(10)));
                link.RequestTech(list[0].Id, list[0].Name);
                Assert.True(active.Wait(TimeSpan.FromSeconds(10)));
                Thread.Sleep(3000);
                link.Shutdown("test");
            }
            MonitorInfo m = MonitorEnumerator.GetMonitors()[0];
            var probe = Process.Start(new ProcessStartInfo("ffprobe",
                "-v error -show_entries stream=codec_name,width,height -of csv=p=0 " + video)
                { UseShellExecute = false, RedirectStandardOutput = true });
            string info = probe.StandardOutput.ReadToEnd().Trim();
            probe.WaitForExit();
            Assert.Equal("h264," + m.Width + "," + m.Height, info);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(cursor).Take(4));
        }
        finally
        {
            relay.Kill();
            File.Delete(video);
            File.Delete(cursor);
        }
    }

    [Fact]
    public void HandedOffLinkResumesTheSessionAndCarriesChatAndClipboard()
    {
        int port = 20000 + new Random().Next(1000);
        var relay = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "../../../../../stubs/relay/relay.py --port " + port + " --no-stdin --hb 0 --on-request accept"
            + " -c \"wait chat 60\" -c \"chat 안녕하세요\" -c \"clip 붙여넣을 글\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        try
        {
            Thread.Sleep(1500);
            var uri = new Uri("ws://127.0.0.1:" + port + "/agent");
            var techs = new ManualResetEventSlim();
            var active = new ManualResetEventSlim();
            IList<TechEntry> list = null;
            ResumeInfo info;
            using (var first = new AgentLink(uri))
            {
                first.TechsChanged += l => { list = l; techs.Set(); };
                first.StateChanged += s => { if (s == LinkState.Active) active.Set(); };
                first.Start();
                Assert.True(techs.Wait(TimeSpan.FromSeconds(10)));
                first.RequestTech(list[0].Id, list[0].Name);
                Assert.True(active.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(ResumeArgs.TryDecode(ResumeArgs.Encode(first.GetResumeInfo()), out info));
                first.HandOff();
            }

            var resumed = new ManualResetEventSlim();
            var chat = new BlockingCollection<string>();
            using (var second = new AgentLink(uri, info))
            {
                second.StateChanged += s => { if (s == LinkState.Active) resumed.Set(); };
                second.ChatReceived += chat.Add;
                second.Start();
                Assert.True(resumed.Wait(TimeSpan.FromSeconds(10)));
                second.SendChat("hi");
                Assert.True(chat.TryTake(out string text, 10000));
                Assert.Equal("안녕하세요", text);
                Assert.Equal("붙여넣을 글", ReadClipboardWithin(5000, t => t == "붙여넣을 글"));
                RunSta(() => Clipboard.SetText("고객이 복사한 글"));
                Thread.Sleep(1500);
                second.Shutdown("test");
            }
            relay.Kill();
            string received = relay.StandardOutput.ReadToEnd();
            Assert.Contains("\"token\":\"" + info.Token + "\"", received);
            Assert.Contains("\"text\":\"hi\"", received);
            Assert.Contains("고객이 복사한 글", received);
        }
        finally
        {
            if (!relay.HasExited) relay.Kill();
        }
    }

    private static string ReadClipboardWithin(int ms, Func<string, bool> done)
    {
        string text = null;
        for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms && (text == null || !done(text)); Thread.Sleep(200))
            RunSta(() => text = Clipboard.GetText());
        return text;
    }

    private static void RunSta(Action action)
    {
        var t = new Thread(() => action());
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        t.Join();
    }
}
