/*
 * The support jobs as MainForm drives them: AgentLink against the relay stand-in, which plays the
 * relay and the technician. A request can be cancelled while it waits and a decline ends it; an
 * accepted request streams the screen as H.264 and sends the cursor shape, and follows the
 * technician's key-frame, monitor and quality messages; input moves the pointer, presses the right
 * button and keys until the session ends; files go both ways and a peer's cancel is reported; the
 * explorer's pull sends the file; a dropped socket reconnects into the same session, where chat
 * still flows both ways.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Cursor = System.Windows.Forms.Cursor;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Session;
using Xunit;

namespace RemoteAgent.Tests;

/// <summary>
/// xUnit makes a fresh instance for every test, so the temp folder, the state queue and the listed
/// signal each belong to one test.
/// </summary>
public class SupportJobTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Every StateChanged value in arrival order. Reach consumes from this queue, so a state
    /// already passed over cannot be waited for again.
    /// </summary>
    private readonly BlockingCollection<LinkState> states = new BlockingCollection<LinkState>();
    /// <summary>
    /// Set by the first TechsChanged event. techs holds the latest list and starts empty, so it is
    /// never null.
    /// </summary>
    private readonly ManualResetEventSlim listed = new ManualResetEventSlim();
    private IList<TechEntry> techs = new TechEntry[0];

    public SupportJobTests() { Directory.CreateDirectory(dir); }

    /// <summary>
    /// An IOException, for example a file still held open, is ignored so cleanup never fails a
    /// test.
    /// </summary>
    public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

    /// <summary>
    /// Handlers are attached before Start, so neither the first technician list nor the first state
    /// change can be missed.
    /// </summary>
    private AgentLink Link(Relay relay)
    {
        var link = new AgentLink(relay.Uri);
        link.TechsChanged += l => { techs = l; listed.Set(); };
        link.StateChanged += states.Add;
        link.Start();
        return link;
    }

    /// <summary>
    /// Takes states until the wanted one arrives, discarding those before it. Each take waits up to
    /// 20 s, and a timeout fails naming the wanted state. Since taken states are gone, Reach(A)
    /// followed by Reach(B) requires B to arrive after A.
    /// </summary>
    private void Reach(LinkState wanted)
    {
        LinkState s;
        do Assert.True(states.TryTake(out s, 20000), "no " + wanted);
        while (s != wanted);
    }

    /// <summary>
    /// Drives a link to an active session: waits for the technician list, requests its first entry,
    /// then waits for Active. This only works when the relay was started with --on-request accept,
    /// as every caller here does.
    /// </summary>
    private AgentLink Active(Relay relay)
    {
        var link = Link(relay);
        Assert.True(listed.Wait(20000));
        link.RequestTech(techs[0].Id, techs[0].Name);
        Reach(LinkState.Active);
        return link;
    }

    [Fact]
    public void RequestCanBeCancelledWhileWaitingAndADeclineEndsIt()
    {
        using var relay = new Relay(Relay.RandomPort(), "--on-request wait");
        var ended = new BlockingCollection<string>();
        using var link = Link(relay);
        link.RequestEnded += ended.Add;
        Assert.True(listed.Wait(20000));
        Assert.Equal("김상담", techs.Single().Name);
        link.RequestTech(techs[0].Id, techs[0].Name);
        Reach(LinkState.RequestPending);
        relay.WaitJson("\"t\":\"request\"");
        link.CancelRequest();
        relay.WaitJson("\"t\":\"cancel_request\"");
        Reach(LinkState.ChoosingTech);

        link.RequestTech(techs[0].Id, techs[0].Name);
        // Received JSON lines accumulate for the relay's whole life, so the second request is the
        // second matching line; waiting for the first would match the old request at once.
        relay.WaitJson(2, "\"t\":\"request\"");
        // The reason after "decline" reaches RequestEnded unchanged, and the link goes back to
        // choosing a technician.
        relay.Send("decline busy");
        Assert.True(ended.TryTake(out string reason, 20000));
        Assert.Equal("busy", reason);
        Reach(LinkState.ChoosingTech);
    }

    [Fact]
    public void AcceptedSessionStreamsTheScreenAndFollowsKeyFrameMonitorAndQuality()
    {
        string cursor = Path.Combine(dir, "cursor.png");
        using var relay = new Relay(Relay.RandomPort(), "--on-request accept --video " + Path.Combine(dir, "v.h264") + " --cursor " + cursor);
        using var link = Active(relay);
        MonitorInfo[] monitors = MonitorEnumerator.GetMonitors();
        // The monitor switch below needs a second monitor to move to.
        Assert.True(monitors.Length > 1, "the test screen has two monitors");
        relay.WaitLog("video frame 1 monitor 0 key=1");
        relay.WaitLog("cursor shape");
        using (var shape = new Bitmap(cursor))
        {
            // Reads every pixel's alpha in row-major order: i % width is x and i / width is y. The
            // cursor shape must contain both fully transparent and fully opaque pixels.
            var alphas = Enumerable.Range(0, shape.Width * shape.Height).Select(i => shape.GetPixel(i % shape.Width, i / shape.Width).A).ToList();
            Assert.Contains((byte)0, alphas);
            Assert.Contains((byte)255, alphas);
        }

        // Counts monitor 0 key frames so far, so the frame forced by "keyframe" is found as the
        // (keys + 1)th matching line.
        int keys = relay.Log("monitor 0 key=1").Length;
        relay.Send("keyframe");
        relay.WaitLog(keys + 1, "monitor 0 key=1");

        relay.Send("monitor 1");
        // The agent confirms the switch with a monitors message marking monitor 1 active.
        Assert.Contains("\"active\":1", relay.WaitJson("\"t\":\"monitors\"", "\"active\":1"));
        relay.WaitLog("monitor 1 key=1");
        // Monitor 1 is 2560 wide: scaled to 1920 until the technician asks for the original size.
        relay.Send("quality 15 2000 1");
        // The second key frame on monitor 1 marks the stream restarting after the quality change.
        relay.WaitLog(2, "monitor 1 key=1");
        // ffprobe prints each frame's width and height in stream order. A scaled frame must
        // appear, and the last non-empty line must be full size.
        string sizes = Relay.Run("ffprobe", "-v error -show_entries frame=width,height -of csv=p=0 " + Path.Combine(dir, "v.h264"));
        Assert.Contains("1920,1080", sizes);
        Assert.StartsWith("2560,1440", sizes.Split('\n').Last(l => l.Trim() != ""));
    }

    [Fact]
    public void InputMovesThePointerAndHoldsButtonAndKeyUntilTheSessionEnds()
    {
        using var relay = new Relay(Relay.RandomPort(), "--on-request accept");
        using var link = Active(relay);
        // Input coordinates are relative to the primary monitor's origin, as the expected cursor
        // positions show.
        MonitorInfo m = MonitorEnumerator.GetMonitors().First(x => x.Primary);
        relay.Send("input move 200 150");
        Assert.True(Relay.Within(() => Cursor.Position == new Point(m.X + 200, m.Y + 150)));
        // Raw JSON presses the right button and never releases it. xinput numbers that button 3,
        // and the left button (1) must stay up.
        relay.Send("send {\"t\":\"input\",\"kind\":\"button\",\"x\":210,\"y\":160,\"button\":\"right\",\"down\":true}");
        Assert.True(Relay.Within(() => Pointer().Contains("button[3]=down")));
        Assert.Contains("button[1]=up", Pointer());
        relay.Send("input wheel 300 200 -120");
        Assert.True(Relay.Within(() => Cursor.Position == new Point(m.X + 300, m.Y + 200)));
        // An unknown key code must not disturb later keys: after it and ShiftLeft, exactly one key
        // (shown as key[50]) is down.
        relay.Send("send {\"t\":\"input\",\"kind\":\"key\",\"code\":\"NoSuchKey\",\"down\":true}");
        relay.Send("send {\"t\":\"input\",\"kind\":\"key\",\"code\":\"ShiftLeft\",\"down\":true}");
        Assert.True(Relay.Within(() => Keyboard().Contains("key[50]=down")));
        Assert.Single(Keyboard().Split('\n'), l => l.Contains("=down"));

        // Ending the session must release the button and key the technician left held.
        relay.Send("bye");
        Assert.True(Relay.Within(() => Pointer().Contains("button[3]=up") && Keyboard().Contains("key[50]=up")));
    }

    /// <summary>
    /// xinput query-state on the X server's XTEST virtual devices, whose output lists each button
    /// and key as up or down.
    /// </summary>
    private static string Pointer() => Relay.Run("xinput", "query-state \"Virtual core XTEST pointer\"");

    private static string Keyboard() => Relay.Run("xinput", "query-state \"Virtual core XTEST keyboard\"");

    [Fact]
    public void FilesGoBothWaysAndAPeerCancelIsReported()
    {
        string files = Path.Combine(dir, "relay");
        // The stand-in cancels the first file the agent sends as soon as it begins.
        using var relay = new Relay(Relay.RandomPort(), "--on-request accept --files " + files + " -c \"wait file_begin 60\" -c cancel");
        using var link = Active(relay);
        var events = new BlockingCollection<string>();
        link.FileFailed += (outgoing, name, reason) => events.Add("failed " + outgoing + " " + name + " " + reason);
        link.FileSent += name => events.Add("sent " + name);
        link.FileReceived += (name, path) => events.Add("received " + name + " " + path);
        // 64 << 20 is 67,108,864 bytes. The small file's name holds a space and non-ASCII letters.
        string big = MakeFile("big.bin", 64 << 20), small = MakeFile("작은 파일.bin", 300000);

        link.SendFile(big);
        Assert.True(events.TryTake(out string e, 20000));
        // The event text is "failed", the outgoing flag (True), the name, and the reason.
        Assert.Equal("failed True big.bin cancelled", e);
        link.SendFile(small);
        Assert.True(events.TryTake(out e, 20000));
        Assert.Equal("sent 작은 파일.bin", e);
        Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes(Path.Combine(files, "작은 파일.bin")));

        // The space is backslash-escaped so the console command takes the whole path as one
        // argument.
        relay.Send("sendfile " + small.Replace(" ", "\\ "));
        Assert.True(events.TryTake(out e, 20000));
        Assert.StartsWith("received 작은 파일.bin ", e);
        // What follows the prefix is the path where the agent stored the file. It is deleted
        // whatever the comparison's outcome.
        string landed = e.Substring("received 작은 파일.bin ".Length);
        try { Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes(landed)); }
        finally { File.Delete(landed); }
    }

    private string MakeFile(string name, int size)
    {
        var data = new byte[size];
        // Seeded with the size, so the content is the same on every run for a given size.
        new Random(size).NextBytes(data);
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, data);
        return path;
    }

    [Fact]
    public void ExplorerPullSendsTheFileToTheTechnician()
    {
        string files = Path.Combine(dir, "relay");
        using var relay = new Relay(Relay.RandomPort(), "--on-request accept --files " + files);
        using var link = Active(relay);
        string source = MakeFile("pulled.bin", 200000);
        relay.Send("fs open");
        relay.Send("pull " + source);
        relay.WaitLog("received");
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(files, "pulled.bin")));
    }

    [Fact]
    public void DroppedSocketReconnectsIntoTheSameSessionWhereChatFlowsBothWays()
    {
        using var relay = new Relay(Relay.RandomPort(), "--on-request accept");
        using var link = Active(relay);
        var chat = new BlockingCollection<string>();
        link.ChatReceived += chat.Add;
        string token = link.GetResumeInfo().Token;
        // "drop" closes the socket from the relay side. The link must pass through Reconnecting
        // back to Active, and its new hello must carry the same resume token.
        relay.Send("drop");
        Reach(LinkState.Reconnecting);
        Reach(LinkState.Active);
        relay.WaitJson("\"t\":\"hello\"", "\"token\":\"" + token);

        // Chat is checked in both directions on the resumed connection.
        link.SendChat("hi");
        relay.WaitJson("\"t\":\"chat\"", "\"text\":\"hi\"");
        relay.Send("chat 안녕하세요");
        Assert.True(chat.TryTake(out string text, 20000));
        Assert.Equal("안녕하세요", text);
    }
}
