using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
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
        Assert.False(ServerPolicy.IsAllowed(new Uri("ws://127.0.0.1:8765/agent"), false, out var insecure));
        Assert.NotNull(insecure);
        Assert.False(ServerPolicy.IsAllowed(new Uri("http://127.0.0.1/agent"), true, out var scheme));
        Assert.NotNull(scheme);
    }

    [Fact]
    public void ConnectionGetsWelcomeFromTheRelayStandInAndClosesOnce()
    {
        int port = 18000 + new Random().Next(1000);
        var relay = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            "../../../../../stubs/relay/relay.py --port " + port + " --no-stdin --hb 0")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        try
        {
            var got = new BlockingCollection<IDictionary<string, object>>();
            int closed = 0;
            RelayConnection c = null;
            for (int i = 0; i < 50 && c == null; i++)
            {
                var attempt = new RelayConnection(new Uri("ws://127.0.0.1:" + port + "/agent"), null);
                try { attempt.Connect(TimeSpan.FromSeconds(2), CancellationToken.None); c = attempt; }
                catch (Exception) { attempt.Dispose(); Thread.Sleep(200); }
            }
            Assert.NotNull(c);
            c.JsonReceived += got.Add;
            c.Closed += _ => Interlocked.Increment(ref closed);
            c.SendJson(Protocol.Hello("pc", "os", "1.0", new RemoteSupport.Agent.Capture.MonitorInfo[0], null));
            Assert.True(got.TryTake(out var welcome, 10000));
            Assert.Equal("welcome", welcome["t"]);
            c.Close("user");
            c.Abort();
            Assert.Equal(1, closed);
            c.Dispose();
        }
        finally { relay.Kill(); }
    }
}
