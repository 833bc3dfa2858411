/*
 * Works on H.264 byte streams in Annex B form, where each NAL unit follows a 00 00 01 or 00 00 00
 * 01 start code. NalTypeMask records which NAL types a buffer holds and Has tests one of them, for
 * example whether a frame carries an IDR slice. SequenceHeaderToAnnexB converts an avcC sequence
 * header into start-code-prefixed SPS and PPS units using CopyParameterSets.
 */
using System.IO;

namespace RemoteSupport.Agent.Encode {
    internal static class AnnexB {

        public const int NalIdr = 5;
        public const int NalSps = 7;
        public const int NalPps = 8;

        private static readonly byte[] StartCode = { 0, 0, 0, 1 };

        // Bitmask of the NAL types present in an Annex B buffer (type & 31,
        // bit per type). MFT output is small, so the scan costs nothing.
        public static int NalTypeMask(byte[] data) {
            int mask = 0;
            for (int i = 0, end = data.Length - 3; i < end; i++) {
                // A byte above 1 cannot be part of a 00 00 01 start code, so no start code can
                // begin at i, i+1 or i+2, and the scan jumps three bytes.
                if (data[i + 2] > 1) {
                    i += 2;
                } else if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1) {
                    // For 00 00 00 01 67 the match is found at i=1, and 0x67 & 31 = 7 sets the SPS
                    // bit.
                    mask |= 1 << (data[i + 3] & 31);
                    i += 2;
                }
            }
            return mask;
        }

        public static bool Has(int mask, int nalType) {
            return (mask & (1 << nalType)) != 0;
        }

        // An avcC sequence header rewritten as start-code-prefixed parameter
        // sets. A header that already is Annex B comes back as it is; anything
        // malformed yields null.
        public static byte[] SequenceHeaderToAnnexB(byte[] header) {
            if (header == null || header.Length < 4) return null;
            bool annexB = header[0] == 0 && header[1] == 0
                && (header[2] == 1 || (header[2] == 0 && header[3] == 1));
            if (annexB) return header;
            // An avcC header starts with version byte 1; seven bytes is the least that holds the
            // fixed fields, the SPS count and one length.
            if (header[0] != 1 || header.Length < 7) return null;

            using (var output = new MemoryStream()) {
                int pos = 5;
                // Only the low five bits of byte 5 count the SPS; the PPS count at the next
                // position uses the whole byte.
                int spsCount = header[pos++] & 31;
                if (!CopyParameterSets(header, ref pos, spsCount, output)) return null;
                if (pos >= header.Length) return null;
                int ppsCount = header[pos++];
                if (!CopyParameterSets(header, ref pos, ppsCount, output)) return null;
                // A header describing zero parameter sets produces nothing and is treated as
                // malformed.
                return output.Length > 0 ? output.ToArray() : null;
            }
        }

        // Each set is a 16-bit big-endian length followed by its bytes.
        private static bool CopyParameterSets(byte[] src, ref int pos, int count, MemoryStream output) {
            for (int i = 0; i < count; i++) {
                if (pos + 2 > src.Length) return false;
                // Bytes 0x00 0x19 give a length of 25; a zero length or one past the end fails the
                // whole header.
                int len = (src[pos] << 8) | src[pos + 1];
                pos += 2;
                if (len == 0 || pos + len > src.Length) return false;
                output.Write(StartCode, 0, StartCode.Length);
                output.Write(src, pos, len);
                pos += len;
            }
            return true;
        }

    }
}
