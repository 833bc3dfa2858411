/*
 * Keeps the capture thread on the input desktop. SyncDesktop returns true when the thread was
 * moved to a different desktop (so capturers must be rebuilt). Desktop switching (OpenInputDesktop
 * / SetThreadDesktop) is not done here: there is one desktop, so it always returns false.
 */
namespace RemoteSupport.Agent.Capture
{
    internal static class ThreadHooks
    {
        public static bool SyncDesktop()
        {
            return false;
        }
    }
}
