using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using RemoteSupport.Agent.Net;
using Xunit;

namespace RemoteAgent.Tests;

public class NetTests
{
    [Fact]
    public void ServerPolicyAllowsWssAndPlainWsOnlyWhenInsecureIsAllowed()
    {
        Assert.True(ServerPolicy.IsAllowed(new Uri("wss://relay.example/agent"), false, out _));
        Assert.True(ServerPolicy.IsAllowed(new Uri("ws://127.0.0.1:8765/agent"), true, out _));
        // A refusal fills the out message. Plain ws is refused unless insecure connections are
        // allowed, and http is refused whatever the flag says.
        Assert.False(ServerPolicy.IsAllowed(new Uri("ws://127.0.0.1:8765/agent"), false, out var insecure));
        Assert.NotNull(insecure);
        Assert.False(ServerPolicy.IsAllowed(new Uri("http://127.0.0.1/agent"), true, out var scheme));
        Assert.NotNull(scheme);
    }

    [Fact]
    public void ConnectionGetsWelcomeFromTheRelayStandInAndClosesOnce()
    {
        using var relay = new Relay(Relay.RandomPort(), "--no-stdin");
        var got = new BlockingCollection<IDictionary<string, object>>();
        int closed = 0;
        var c = new RelayConnection(relay.Uri, null);
        c.Connect(TimeSpan.FromSeconds(10), CancellationToken.None);
        c.JsonReceived += got.Add;
        // Closed is counted with Interlocked because it may be raised on another thread. The
        // assertion follows Close and Abort with no wait, so the single event must have been
        // raised by then.
        c.Closed += _ => Interlocked.Increment(ref closed);
        c.SendJson(Protocol.Hello("pc", "os", "1.0", new RemoteSupport.Agent.Capture.MonitorInfo[0], null));
        Assert.True(got.TryTake(out var welcome, 10000));
        Assert.Equal("welcome", welcome["t"]);
        c.Close("user");
        c.Abort();
        Assert.Equal(1, closed);
        c.Dispose();
    }
}
