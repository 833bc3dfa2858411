/*
 * RemoteAgent.exe as the user starts it, against the relay stand-in on the compiled-in address
 * (port 8765): a normal start says hello and shows the technicians to pick from; a --resume run
 * takes over a handed-off session, and its clipboard follows the technician's texts and the
 * customer's copies in other programs (xclip) both ways, without echo and without ending the
 * program; a --resume whose payload does not decode exits 0 at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.Session;
using Xunit;

namespace RemoteAgent.Tests;

public class ProgramTests
{
    [Fact]
    public void StartSaysHelloAndShowsTheTechnicianPicker()
    {
        using var relay = new Relay(8765, "--no-stdin --techs \"1:김상담,2:Lee\"");
        var agent = Relay.StartAgent("");
        try
        {
            Assert.Contains("\"monitors\"", relay.WaitJson("\"t\":\"hello\""));
            // The status label is an X window named by its text; it reads the prompt only when the
            // list holds technicians (an empty list shows PickerTexts.Empty).
            Assert.True(Relay.Within(() => Relay.Run("sh", "-c \"for w in $(xdotool search --name .); do xdotool getwindowname $w; done\"")
                .Contains("연결할 상담원을 선택해 주세요")));
        }
        finally { agent.Kill(); }
    }

    [Fact]
    public void ResumedRunTakesOverTheSessionAndSyncsTheClipboardBothWays()
    {
        using var relay = new Relay(8765, "--on-request accept");
        var techs = new ManualResetEventSlim();
        var active = new ManualResetEventSlim();
        IList<TechEntry> list = null;
        string payload, token;
        using (var first = new AgentLink(relay.Uri))
        {
            first.TechsChanged += l => { list = l; techs.Set(); };
            first.StateChanged += s => { if (s == LinkState.Active) active.Set(); };
            first.Start();
            Assert.True(techs.Wait(10000));
            first.RequestTech(list[0].Id, list[0].Name);
            Assert.True(active.Wait(10000));
            token = first.GetResumeInfo().Token;
            payload = ResumeArgs.Encode(first.GetResumeInfo());
            first.HandOff();
        }
        var agent = Relay.StartAgent("--resume " + payload);
        try
        {
            relay.WaitJson("\"t\":\"hello\"", "\"token\":\"" + token);
            relay.WaitLog(2, "cursor shape");   // the resumed session is streaming
            foreach (int round in new[] { 1, 2 })
            {
                relay.Send("clip 상담원 글 " + round);
                Assert.True(Relay.Within(() => Relay.Run("xclip", "-selection clipboard -o") == "상담원 글 " + round));
                Relay.Run("xclip", "-selection clipboard -i", "고객 글 " + round);
                relay.WaitJson("\"t\":\"clip\"", "고객 글 " + round);
            }
            Assert.Equal(2, relay.Json("\"t\":\"clip\"").Length);
            Assert.False(agent.HasExited);
            relay.Send("bye");
            relay.WaitLog("agent disconnected (code");
        }
        finally { if (!agent.HasExited) agent.Kill(); }
    }

    [Fact]
    public void ResumeWithAPayloadThatDoesNotDecodeExitsAtOnce()
    {
        var agent = Relay.StartAgent("--resume bm90LWpzb24=");
        Assert.True(agent.WaitForExit(30000));
        Assert.Equal(0, agent.ExitCode);
    }
}
