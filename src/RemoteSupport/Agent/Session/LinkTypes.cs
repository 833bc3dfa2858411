/*
 * Small types shared by AgentLink, AgentLinkRules, Protocol and MainForm: the link states the
 * worker reports, the decisions the link rules return for an accept and a request end, and one
 * technician entry of the server's picker list.
 */
namespace RemoteSupport.Agent.Session
{
    /// <summary>AgentLink의 연결 상태.</summary>
    internal enum LinkState
    {
        Idle,
        Connecting,
        ChoosingTech,
        RequestPending,
        Active,
        Reconnecting,
        PeerLost,
    }

    /// <summary>상담원의 수락(accepted)에 대한 처리.</summary>
    internal enum AcceptDecision
    {
        Ignore,
        Start,
        EndCustomer,
        EndError,
    }

    /// <summary>요청 종료(request_end)에 대한 처리.</summary>
    internal enum RequestEndDecision
    {
        IgnoreStale,
        CancelReply,
        End,
    }

    /// <summary>서버가 보내 준 상담원 목록의 한 항목.</summary>
    internal sealed class TechEntry
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }
}
