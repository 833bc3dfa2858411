/*
 * Encodes the agent's outgoing messages and decodes incoming JSON. Most messages are dictionaries
 * with a string t type key, serialized by JavaScriptSerializer; screen video and cursor shape
 * instead go out as binary packets whose first byte, Video or CursorShape, tells them apart. On
 * the inbound side Parse demands a JSON object with a string t, and TryGetInt64 and TryGetUInt32
 * pull whole numbers out of such dictionaries, returning false rather than throwing; FsMessages
 * uses the same helpers. Every serialize and parse call builds a fresh serializer with the raised
 * length limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using RemoteSupport.Agent.Capture;

namespace RemoteSupport.Agent.Net
{
    internal static class Protocol
    {
        // Binary video packet; the first byte (0x01) marks the message type.
        //   [0]      u8   type = 0x01
        //   [1]      u8   monitorId
        //   [2]      u8   flags (bit0 keyFrame)
        //   [3..10]  u64  timestampUs — Unix epoch microseconds, little-endian
        //   [11..]        Annex B stream
        public const byte Video = 0x01;

        // Binary cursor-shape packet (see EncodeCursorShape).
        public const byte CursorShape = 0x02;

        /// <summary>
        /// 1 type byte + 1 monitor byte + 1 flags byte + 8 timestamp bytes = 11; EncodeVideo writes
        /// the stream starting at this offset.
        /// </summary>
        private const int HeaderSize = 11;

        // Upper bounds for clipboard / chat payload text.
        public const int MaxClipChars = 1000000;
        /// <summary>
        /// NormalizeChat applies this limit after trimming, counting UTF-16 chars.
        /// </summary>
        public const int MaxChatChars = 2000;

        /// <summary>
        /// 8 × 1024 × 1024 characters, applied to every serializer NewSerializer creates, for
        /// Serialize and Parse alike.
        /// </summary>
        private const int MaxJsonChars = 8388608;

        public static byte[] EncodeVideo(byte monitorId, bool keyFrame, long timestampUs,
                                         byte[] annexB, int offset, int count)
        {
            // The packet is exactly header plus payload, e.g. count 1000 gives 1011 bytes; only
            // annexB[offset..offset+count) is copied, and Buffer.BlockCopy throws if that range
            // runs past the array.
            byte[] packet = new byte[HeaderSize + count];
            packet[0] = Video;
            packet[1] = monitorId;
            packet[2] = (byte)(keyFrame ? 0x01 : 0x00);
            for (int i = 0; i < 8; i++)
            {
                // Little-endian timestamp.
                packet[3 + i] = (byte)((timestampUs >> (8 * i)) & 0xFF);
            }
            Buffer.BlockCopy(annexB, offset, packet, HeaderSize, count);
            return packet;
        }

        public static string Hello(string pc, string os, string version,
                                   IList<MonitorInfo> monitors, string token)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "hello";
            d["pc"] = pc;
            d["os"] = os;
            d["version"] = version;
            // Same monitor shape as the monitors message, via the shared MonitorList.
            d["monitors"] = MonitorList(monitors);
            // 기능 목록(hello.caps): 파일 탐색/전송 채널 지원을 광고한다.
            d["caps"] = new List<string> { "fs" };
            // With no token the key is left out entirely rather than sent as null.
            if (token != null) d["token"] = token;
            return Serialize(d);
        }

        internal static List<object> MonitorList(IList<MonitorInfo> monitors)
        {
            List<object> list = new List<object>();
            // One dictionary per monitor in input order, with keys id, name, x, y, w, h and
            // primary.
            foreach (MonitorInfo m in monitors)
            {
                Dictionary<string, object> e = new Dictionary<string, object>();
                e["id"] = m.Id;
                e["name"] = m.Name;
                e["x"] = m.X;
                e["y"] = m.Y;
                e["w"] = m.Width;
                e["h"] = m.Height;
                e["primary"] = m.Primary;
                list.Add(e);
            }
            return list;
        }

        public static string Monitors(int activeId, IList<MonitorInfo> monitors)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "monitors";
            d["active"] = activeId;
            d["monitors"] = MonitorList(monitors);
            return Serialize(d);
        }

        /// <summary>
        /// Position and visibility only; the shape goes separately as the binary packet from
        /// EncodeCursorShape.
        /// </summary>
        public static string Cursor(int x, int y, bool visible)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "cursor";
            d["x"] = x;
            d["y"] = y;
            d["visible"] = visible;
            return Serialize(d);
        }

        public static string Status(string state)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "status";
            d["state"] = state;
            return Serialize(d);
        }

        // Cursor shape as a binary PNG blob rather than JSON.
        // Format: [0]=CursorShape(1B), [1..2]=hotX, [3..4]=hotY (u16 LE each, clamped
        // to 0-65535), [5..]=PNG bytes.
        public static byte[] EncodeCursorShape(int hotX, int hotY, byte[] png)
        {
            // Clamping keeps each value within two bytes, e.g. hotX -5 becomes 0 and 70000 becomes
            // 65535; 300 is written as 0x2C then 0x01.
            int x = Math.Max(0, Math.Min(0xFFFF, hotX));
            int y = Math.Max(0, Math.Min(0xFFFF, hotY));
            byte[] msg = new byte[5 + png.Length];
            msg[0] = CursorShape;
            msg[1] = (byte)(x & 0xFF);
            msg[2] = (byte)((x >> 8) & 0xFF);
            msg[3] = (byte)(y & 0xFF);
            msg[4] = (byte)((y >> 8) & 0xFF);
            Buffer.BlockCopy(png, 0, msg, 5, png.Length);
            return msg;
        }

        public static string Request(int techId)
        {
            return Serialize(new Dictionary<string, object>
            {
                { "t", "request" },
                { "tech", techId },
            });
        }

        public static string CancelRequest()
        {
            return Serialize(new Dictionary<string, object> { { "t", "cancel_request" } });
        }

        // Maps the tech-list broadcast (an ARRAY, not one tech's object) into typed
        // entries. Entries missing an int `id` or a non-blank `name` are skipped
        // rather than failing the whole list.
        public static IList<RemoteSupport.Agent.Session.TechEntry> ParseTechs(
            IDictionary<string, object> msg)
        {
            // Never returns null: a null msg, a missing list key or a non-array value all give an
            // empty list.
            List<RemoteSupport.Agent.Session.TechEntry> list =
                new List<RemoteSupport.Agent.Session.TechEntry>();
            object arr;
            if (msg == null || !msg.TryGetValue("list", out arr))
            {
                return list;
            }
            IList items = arr as IList;
            if (items == null)
            {
                return list;
            }
            foreach (object o in items)
            {
                IDictionary<string, object> it = o as IDictionary<string, object>;
                if (it == null)
                {
                    continue;
                }
                long id;
                // The range check comes before the cast because (int)id would wrap, e.g. id
                // 3000000000 is skipped rather than turned negative.
                if (!TryGetInt64(it, "id", out id) || id < int.MinValue || id > int.MaxValue)
                {
                    continue;
                }
                object n;
                string name = it.TryGetValue("name", out n) ? n as string : null;
                // Whitespace-only names are skipped, but accepted names are stored untrimmed.
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }
                list.Add(new RemoteSupport.Agent.Session.TechEntry { Id = (int)id, Name = name });
            }
            return list;
        }

        public static string Bye(string reason)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "bye";
            d["reason"] = reason;
            return Serialize(d);
        }

        public static string FileBegin(uint id, string name, long size)
        {
            // Same message as the four-argument overload with no extra keys.
            return FileBegin(id, name, size, null);
        }

        // `extra` lets callers add keys without changing the baseline shape above.
        public static string FileBegin(uint id, string name, long size, IDictionary<string, object> extra)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "file_begin";
            // Every uint fits in a long, so the value is unchanged; TryGetUInt32 reads it back
            // within uint range.
            d["id"] = (long)id;
            d["name"] = name;
            d["size"] = size;
            // Extra keys are applied after the baseline ones, so an extra key named t, id, name or
            // size replaces that value.
            if (extra != null)
            {
                foreach (KeyValuePair<string, object> kv in extra)
                {
                    d[kv.Key] = kv.Value;
                }
            }
            return Serialize(d);
        }

        public static string FileEnd(uint id)
        {
            // This form carries no ok key at all, unlike the two forms below.
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "file_end";
            d["id"] = (long)id;
            return Serialize(d);
        }

        public static string FileEnd(uint id, bool ok, string reason)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "file_end";
            d["id"] = (long)id;
            d["ok"] = ok;
            if (reason != null) d["reason"] = reason;
            return Serialize(d);
        }

        // Success-path FileEnd, optionally carrying the path of the received file.
        public static string FileEndOk(uint id, string path)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "file_end";
            d["id"] = (long)id;
            d["ok"] = true;
            if (path != null) d["path"] = path;
            return Serialize(d);
        }

        public static string Clip(string text)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "clip";
            d["text"] = text;
            return Serialize(d);
        }

        public static string Chat(string text)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            d["t"] = "chat";
            d["text"] = text;
            return Serialize(d);
        }

        // Returns the trimmed text if it is suitable to send/broadcast, or null when it
        // should be dropped: null, blank/whitespace-only, or longer than MaxChatChars.
        public static string NormalizeChat(string text)
        {
            // E.g. "  hi  " becomes "hi"; text whose trimmed length is 2001 chars gives null.
            if (text == null) return null;
            text = text.Trim();
            if (text.Length == 0 || text.Length > MaxChatChars) return null;
            return text;
        }

        // A UInt32-range convenience over TryGetInt64: returns false for a missing key or a
        // non-integer value (never Convert.ToUInt32, which would silently truncate 1.9 to 1),
        // and false for anything outside UInt32's range.
        public static bool TryGetUInt32(IDictionary<string, object> msg, string key, out uint value)
        {
            value = 0;
            long v;
            // E.g. -1 and 4294967296 give false, while 4294967295 gives true.
            if (!TryGetInt64(msg, key, out v) || v < 0L || v > uint.MaxValue) return false;
            value = (uint)v;
            return true;
        }

        // Strict integer extraction for inbound JSON — never use Convert.ToInt64 on an
        // arbitrary decimal, which would silently accept 1.9 as 1. Rejects any number
        // that isn't whole (NaN/infinity too) or lies outside long's range. Returns false
        // instead of throwing, so a malformed peer is treated as a dropped frame.
        public static bool TryGetInt64(IDictionary<string, object> msg, string key, out long value)
        {
            value = 0;
            if (msg == null) return false;
            object v;
            if (!msg.TryGetValue(key, out v) || v == null) return false;

            // Integers that arrive already boxed as int or long are taken directly; only decimal
            // and double need the whole-number check.
            if (v is int) { value = (int)v; return true; }
            if (v is long) { value = (long)v; return true; }
            if (v is decimal)
            {
                decimal d = (decimal)v;
                // E.g. 1.9m fails because Truncate gives 1, while 2.0m passes and becomes 2.
                if (d != decimal.Truncate(d) || d < long.MinValue || d > long.MaxValue) return false;
                value = (long)d;
                return true;
            }
            if (v is double)
            {
                double d = (double)v;
                // The ±9.2e18 bounds sit just inside long's range of about ±9.22e18, so the cast
                // below cannot overflow; infinities fail these bounds and NaN is tested
                // explicitly. A whole 1e19 is still rejected.
                if (double.IsNaN(d) || d != Math.Floor(d) || d < -9.2e18 || d > 9.2e18) return false;
                value = (long)d;
                return true;
            }
            return false;
        }

        public static IDictionary<string, object> Parse(string json)
        {
            object o;
            try
            {
                o = NewSerializer().DeserializeObject(json);
            }
            catch (ArgumentException ex)
            {
                // Normalize every malformed-JSON failure to FormatException so callers only
                // ever need to handle one exception type for bad input.
                throw new FormatException("잘못된 JSON", ex);
            }
            // A root that is an array, string or number is rejected here.
            IDictionary<string, object> d = o as IDictionary<string, object>;
            if (d == null)
                throw new FormatException("JSON 루트가 객체가 아님");

            object t;
            // After this check callers can cast d["t"] to string without testing its type; a
            // numeric t is rejected.
            if (!d.TryGetValue("t", out t) || !(t is string))
                throw new FormatException("\"t\" 필드 없음");

            return d;
        }

        // Unix-epoch microseconds (UTC).
        public static long NowUnixMicros()
        {
            // A tick is 100 ns, so dividing by 10 gives microseconds, e.g. one second is
            // 10,000,000 ticks and 1,000,000 µs; integer division drops any remainder below 1 µs.
            return (DateTime.UtcNow - Epoch).Ticks / 10L;
        }

        public static string Serialize(object o)
        {
            return NewSerializer().Serialize(o);
        }

        /// <summary>
        /// The Unix epoch (UTC) that NowUnixMicros counts from.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static JavaScriptSerializer NewSerializer()
        {
            // Each call gets its own serializer, so no serializer instance is shared between
            // calls.
            return new JavaScriptSerializer { MaxJsonLength = MaxJsonChars };
        }
    }
}
