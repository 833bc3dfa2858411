/*
 * Turns the capture loop's failures, idle polls and frames into secure/unsecure transitions, and
 * returns null when nothing changes. Failures that span SecureAfterMs return true once: a first
 * failure at 200 and another at 1200 give true at 1200. The next frame returns false. Idle polls
 * reset the window only while not secure.
 */
namespace RemoteSupport.Agent.Session
{
    internal sealed class CaptureHealth
    {
        public const int SecureAfterMs = 1000;

        private long? failureStartMs;
        private bool secure;

        public bool? OnFailure(long nowMs)
        {
            if (failureStartMs == null)
            {
                failureStartMs = nowMs;
            }

            if (!secure && nowMs - failureStartMs.Value >= SecureAfterMs)
            {
                secure = true;
                return true;
            }

            return null;
        }

        public void OnIdle()
        {
            if (!secure)
            {
                failureStartMs = null;
            }
        }

        public bool? OnFrame(long nowMs)
        {
            failureStartMs = null;
            if (!secure)
            {
                return null;
            }

            secure = false;
            return false;
        }
    }
}
