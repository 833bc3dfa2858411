/*
 * Computes the wait before each reconnect attempt from the time since the connection was lost and
 * the attempt count; it holds no state, so the caller supplies both values on each call.
 */
using System;

namespace RemoteSupport.Agent.Net
{
    // The reconnect window: after a connection is lost, retries continue for up to
    // WindowMs.
    internal static class ReconnectPolicy
    {
        public const int WindowMs = 30000;

        // Delay before the given attempt number: the first attempt (attempt <= 0) is
        // immediate, then 1 s, then 2 s, then 3 s for every attempt after. The wait is
        // capped at the time left in the window, so the last attempt always fires before
        // WindowMs elapses.
        //
        // Returns null once the whole window has already elapsed.
        public static int? NextDelayMs(long elapsedSinceLossMs, int attempt)
        {
            if (elapsedSinceLossMs >= WindowMs)
            {
                return null;
            }
            int capMs;
            if (attempt <= 0)      capMs = 0;
            else if (attempt == 1) capMs = 1000;
            else if (attempt == 2) capMs = 2000;
            else                   capMs = 3000;
            // E.g. 28500 ms elapsed at attempt 3 gives a cap of 3000, but only 1500 remain, so it
            // returns 1500.
            long remainingMs = WindowMs - elapsedSinceLossMs;
            return (int)Math.Min(capMs, remainingMs);
        }
    }
}
