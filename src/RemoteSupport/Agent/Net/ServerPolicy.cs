/*
 * Decides whether the agent may dial a relay URL: wss is always allowed, plain ws only when the
 * build allows an insecure server, and any other scheme is refused. The reason says why.
 */
using System;

namespace RemoteSupport.Agent.Net
{
    internal static class ServerPolicy
    {
        public static bool IsAllowed(Uri server, bool allowInsecure, out string reason)
        {
            reason = null;
            if (server == null || !server.IsAbsoluteUri) reason = "invalid_url";
            else if (server.Scheme == "wss") return true;
            else if (server.Scheme != "ws") reason = "unsupported_scheme";
            else if (!allowInsecure) reason = "insecure_not_allowed";
            return reason == null;
        }
    }
}
