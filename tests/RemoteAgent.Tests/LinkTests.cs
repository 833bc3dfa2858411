/*
 * Tests of the link rules AgentLink follows: how an accept is judged against consent, the pending
 * request and a cancelled one, and how a request end is judged while cancel replies are
 * outstanding.
 */
using RemoteSupport.Agent.Session;
using Xunit;

namespace RemoteAgent.Tests
{
    public class LinkTests
    {
        [Fact]
        public void AcceptIsJudgedAgainstConsentPendingAndCancelledRequest()
        {
            Assert.Equal(AcceptDecision.Start, AgentLinkRules.OnAccepted(false, 7, null, 7));
            Assert.Equal(AcceptDecision.Ignore, AgentLinkRules.OnAccepted(true, 7, null, 7));   // after consent
            Assert.Equal(AcceptDecision.EndError, AgentLinkRules.OnAccepted(false, 7, null, 8));   // other tech
            // Nothing pending and nothing cancelled: an unsolicited accept.
            Assert.Equal(AcceptDecision.EndError, AgentLinkRules.OnAccepted(false, null, null, 8));
            // An accept that raced the cancel ends as the customer's; from another tech it is an error.
            Assert.Equal(AcceptDecision.EndCustomer, AgentLinkRules.OnAccepted(false, null, 7, 7));
            Assert.Equal(AcceptDecision.EndError, AgentLinkRules.OnAccepted(false, null, 7, 9));
        }

        [Fact]
        public void RequestEndIsJudgedAgainstPendingRequestAndOutstandingCancels()
        {
            Assert.Equal(RequestEndDecision.End, AgentLinkRules.OnRequestEnd(true, 0, "declined"));
            Assert.Equal(RequestEndDecision.IgnoreStale, AgentLinkRules.OnRequestEnd(false, 0, "timeout"));
            // An outstanding cancel takes only a cancelled reply.
            Assert.Equal(RequestEndDecision.CancelReply, AgentLinkRules.OnRequestEnd(false, 1, "cancelled"));
            // A decline for the old request is stale even when a new one is pending.
            Assert.Equal(RequestEndDecision.IgnoreStale, AgentLinkRules.OnRequestEnd(true, 1, "declined"));
        }
    }
}
