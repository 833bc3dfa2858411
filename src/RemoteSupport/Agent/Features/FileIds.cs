/*
 * Transfer ids for both directions share one u32 space. The agent numbers its own sends with the
 * top bit set and the technician numbers his without it, so a file_end can be routed by its id
 * alone: an id the agent owns ends one of the agent's sends, any other id one of its receives.
 */
using System.Threading;

namespace RemoteSupport.Agent.Features {

    // Which end of the support channel started a transfer.
    internal enum FileSide {
        Agent,
        Technician,
    }

    internal static class FileIds {

        private const uint AgentBit = 0x80000000u;

        private static int counter;

        public static bool Owns(FileSide side, uint id) {
            return ((id & AgentBit) != 0) == (side == FileSide.Agent);
        }

        // Ids cycle through the 2^31 values of the side's half; 0 is skipped for readability.
        public static uint Next(FileSide side) {
            uint n = (uint)Interlocked.Increment(ref counter) & ~AgentBit;
            if (n == 0) n = 1;
            return side == FileSide.Agent ? n | AgentBit : n;
        }
    }
}
