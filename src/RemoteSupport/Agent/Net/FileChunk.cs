/*
 * Encode copies a slice of a caller's buffer behind a five-byte header. TryDecode checks the
 * header and the size limit and reports where the data sits inside the frame, without copying it.
 */
using System;

namespace RemoteSupport.Agent.Net
{
    // File transfer chunk.
    // 0x03 message_id:u32 BE data. Single chunk ≤ 64 KB.
    internal static class FileChunk
    {
        public const byte Type = 0x03;
        public const int MaxData = 64 * 1024;
        public const int HeaderSize = 5; // Type id(4). Data length = array length - 5

        public static byte[] Encode(uint id, byte[] buf, int offset, int count)
        {
            if (buf == null)
            {
                throw new ArgumentNullException("buf");
            }
            // Written as offset > Length - count so the bounds check cannot overflow; count 0 is
            // allowed and gives a bare 5-byte header.
            if (offset < 0 || count < 0 || offset > buf.Length - count)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (count > MaxData)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            var data = new byte[HeaderSize + count];
            data[0] = Type;
            // Most significant byte first; for example, id 0x01020304 yields 01 02 03 04 after the
            // type byte.
            data[1] = (byte)(id >> 24);
            data[2] = (byte)(id >> 16);
            data[3] = (byte)(id >> 8);
            data[4] = (byte)id;
            Buffer.BlockCopy(buf, offset, data, HeaderSize, count);
            return data;
        }

        public static bool TryDecode(byte[] frame, out uint id, out int dataOffset, out int dataCount)
        {
            id = 0;
            dataOffset = 0;
            dataCount = 0;
            if (frame == null || frame.Length < HeaderSize || frame[0] != Type)
            {
                return false;
            }
            // A frame longer than 5 + 65536 bytes is rejected rather than truncated.
            int count = frame.Length - HeaderSize;
            if (count > MaxData)
            {
                return false;
            }
            id = (uint)frame[1] << 24 | (uint)frame[2] << 16 | (uint)frame[3] << 8 | frame[4];
            dataOffset = HeaderSize;
            dataCount = count;
            return true;
        }
    }
}
