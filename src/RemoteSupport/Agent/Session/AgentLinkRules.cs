/*
 * Stateless rules that map the agent's session-request state to one action. OnAccepted handles a
 * technician's acceptance. OnRequestEnd handles the end of a request. Callers pass in all the
 * state, such as consent, pending and cancelled technician ids, and outstanding cancellations.
 */
namespace RemoteSupport.Agent.Session
{
    internal static class AgentLinkRules
    {
        public static AcceptDecision OnAccepted(bool consented, int? pendingTechId, int? cancelledTechId, int acceptedTechId)
        {
            if (consented)
            {
                return AcceptDecision.Ignore;
            }

            if (pendingTechId != null)
            {
                return pendingTechId.Value == acceptedTechId ? AcceptDecision.Start : AcceptDecision.EndError;
            }

            if (cancelledTechId != null && cancelledTechId.Value == acceptedTechId)
            {
                return AcceptDecision.EndCustomer;
            }

            return AcceptDecision.EndError;
        }

        public static RequestEndDecision OnRequestEnd(bool hasPending, int outstandingCancels, string reason)
        {
            // While cancellations are outstanding, only a "cancelled" end gets a reply, and any
            // other reason is ignored even if a request is pending.
            if (outstandingCancels > 0)
            {
                return reason == "cancelled" ? RequestEndDecision.CancelReply : RequestEndDecision.IgnoreStale;
            }

            return hasPending ? RequestEndDecision.End : RequestEndDecision.IgnoreStale;
        }
    }
}
