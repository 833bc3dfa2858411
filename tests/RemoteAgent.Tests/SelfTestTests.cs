/*
 * The self-tests as Program runs them: `--selftest encode` passes through the encoder stand-in and
 * writes its log and stream under artifacts/; a name that is no self-test, or net without its
 * server, is refused with exit 1 before anything runs.
 */
using System.IO;
using RemoteSupport.Agent.SelfTest;
using Xunit;

namespace RemoteAgent.Tests;

public class SelfTestTests
{
    [Fact]
    public void EncodeSelfTestPassesAndWritesItsArtifacts()
    {
        Assert.Equal(0, SelfTestRunner.Run(new[] { "--selftest", "encode", "--seconds", "1" }));
        Assert.Contains("PASS", File.ReadAllText(Path.Combine("artifacts", "selftest_encode.log")));
        Assert.True(new FileInfo(Path.Combine("artifacts", "out.h264")).Length > 0);
    }

    [Fact]
    public void UnknownNameAndNetWithoutServerAreRefused()
    {
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "bogus" }));
        Assert.Equal(1, SelfTestRunner.Run(new[] { "--selftest", "net" }));
    }
}
