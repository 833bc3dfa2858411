/*
 * Checks ReconnectPolicy.NextDelayMs(elapsed ms, attempt): the delay grows with the attempt, is
 * cut short near the window's end, and is null once the window has passed.
 */
using RemoteSupport.Agent.Net;
using Xunit;

namespace RemoteAgent.Tests;

public class ReconnectPolicyTests
{
    [Fact]
    public void DelayGrowsThenIsCappedByTheWindowAndStopsAfterIt()
    {
        Assert.Equal(0, ReconnectPolicy.NextDelayMs(0, 0));
        Assert.Equal(2000, ReconnectPolicy.NextDelayMs(100, 2));
        Assert.Equal(1500, ReconnectPolicy.NextDelayMs(28500, 3));
        Assert.Null(ReconnectPolicy.NextDelayMs(ReconnectPolicy.WindowMs, 1));
    }
}
