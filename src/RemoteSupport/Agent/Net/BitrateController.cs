/*
 * Tracks the current encoder bitrate, which falls quickly under send-queue pressure and climbs
 * back slowly, driven by OnTick calls that pass the queued byte count and the current time.
 */
using System;

namespace RemoteSupport.Agent.Net
{
    // Queue thresholds: congested over 256 KB, clear under 64 KB; one halving per tick while
    // congested (floor target/4, at least 250 kbps); one 10% step per 2 s once clear (up to the
    // target). The controller only decides; the caller applies the new value to the encoder.
    internal sealed class BitrateController
    {
        private const long CongestedBytes = 256 * 1024;
        private const long ClearBytes = 64 * 1024;
        private static readonly TimeSpan ClearWindow = TimeSpan.FromSeconds(2);
        private const int MinTarget = 1000;
        private const int MaxTarget = 6000;

        private int target;
        private int floor;
        private TimeSpan? clearSince;

        public BitrateController(int targetKbps)
        {
            Reset(targetKbps);
        }

        public int CurrentKbps { get; private set; }

        // The target is clamped to [MinTarget, MaxTarget]; the current bitrate also restarts
        // from the new target.
        public bool SetTarget(int kbps)
        {
            // For example, 8000 becomes 6000 and 500 becomes 1000; a clamped value equal to the
            // current target returns false and leaves the current rate as it is.
            int clamped = Math.Min(MaxTarget, Math.Max(MinTarget, kbps));
            if (clamped == target)
            {
                return false;
            }
            Reset(clamped);
            return true;
        }

        // While congested the polled frame is dropped without encoding.
        public bool ShouldSkipCapture(long queuedBytes)
        {
            return queuedBytes > CongestedBytes;
        }

        /// <summary>
        /// Returns the new kbps to apply, or null when nothing changes. Example with target 2000
        /// and floor 500: congested ticks give 1000, then 500, then null. Once clear for 2 s, the
        /// rate rises from 500 to 550, then 605 and so on, one step per 2 s, capped at 2000.
        /// </summary>
        public int? OnTick(long queuedBytes, TimeSpan now)
        {
            if (queuedBytes > CongestedBytes)
            {
                clearSince = null;
                int next = Math.Max(floor, CurrentKbps / 2);
                if (next == CurrentKbps)
                {
                    return null;
                }
                CurrentKbps = next;
                return next;
            }

            // Between 64 KB and 256 KB nothing changes, and the clear timer restarts, so a raise
            // needs 2 s of continuous readings under 64 KB.
            if (queuedBytes >= ClearBytes)
            {
                clearSince = null;
                return null;
            }

            if (clearSince == null)
            {
                clearSince = now;
            }
            if (CurrentKbps >= target || now - clearSince.Value < ClearWindow)
            {
                return null;
            }
            int raised = Math.Min(target, CurrentKbps + Math.Max(1, CurrentKbps / 10));
            CurrentKbps = raised;
            clearSince = now;
            return raised;
        }

        private void Reset(int kbps)
        {
            target = kbps;
            floor = Math.Max(250, kbps / 4);
            CurrentKbps = kbps;
            clearSince = null;
        }
    }
}
