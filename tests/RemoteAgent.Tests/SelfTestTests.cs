/*
 * The self-tests as a user runs them: `mono RemoteAgent.exe --selftest <name>` from the test's
 * working directory exits 0 and writes artifacts/selftest_<name>.log ending in PASS beside its
 * artifact; net passes against the relay stand-in. A name that is no self-test, or net without
 * its server, is refused with exit 1 before anything runs.
 */
using System.IO;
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
        using var relay = new Relay(Relay.RandomPort(), "--no-stdin");
        RunAndAssertPass("net --server " + relay.Uri);
    }

    [Fact]
    public void UnknownNameAndNetWithoutServerAreRefused()
    {
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "bogus" }));
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "net" }));
    }

    private static void RunAndAssertPass(string args)
    {
        if (Directory.Exists("artifacts")) Directory.Delete("artifacts", true);
        using var agent = Relay.StartAgent("--selftest " + args);
        if (!agent.WaitForExit(120000)) agent.Kill();
        agent.WaitForExit();
        Assert.Equal(0, agent.ExitCode);
        Assert.Contains("end: PASS", File.ReadAllText(Path.Combine("artifacts", "selftest_" + args.Split(' ')[0] + ".log")));
    }
}
