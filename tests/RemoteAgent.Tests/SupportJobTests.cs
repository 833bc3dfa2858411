/*
 * The support job as MainForm drives it: AgentLink against the relay stand-in lists the
 * technicians, sends the request, starts the session on the stand-in's accept and streams the
 * Xvfb screen as H.264 that ffprobe reads at the monitor's size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RemoteSupport.Agent.Capture;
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
        var relay = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "../../../../../stubs/relay/relay.py --port " + port + " --no-stdin --hb 0 --on-request accept --video " + video)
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
        }
        finally
        {
            relay.Kill();
            File.Delete(video);
        }
    }
}
