/*
 * Receives the files the other side sends: file_begin opens a transfer, binary 0x03 chunks carry
 * its bytes, and file_end without ok closes it. Frames arrive on the connection's reader thread
 * and are queued to one worker thread that does all disk work, so a slow disk never holds up the
 * socket. One transfer runs at a time; a second offer meanwhile is refused as busy. Bytes go to a
 * ".part" file beside the target, which replaces the target only once exactly the offered size has
 * arrived; every other outcome (refusal, oversize, short file, a file_end with ok false from the
 * sender, a stop) deletes it. Each offer past the side and busy checks ends with Completed, after
 * Received or Failed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Features {

    internal sealed class FileReceiver {

        private readonly RelayConnection conn;
        private readonly FileSide side;
        private readonly Func<FileOffer, string> target;
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private Thread thread;
        private volatile bool stopping;
        private Transfer active;   // worker thread only

        private sealed class Transfer {
            public FileOffer Offer;
            public string Path;
            public string Temp;
            public FileStream Stream;
            public long Written;
            public int Percent;
        }

        // side is this end; offers must carry ids the other side owns.
        public FileReceiver(RelayConnection conn, FileSide side, Func<FileOffer, string> target) {
            this.conn = conn;
            this.side = side;
            this.target = target;
        }

        /// <summary>Raised for every well-formed offer past the side and busy checks, before its target is asked for.</summary>
        public event Action<FileOffer> Offered;
        public event Action<string, int> Progress;        // name, percent
        public event Action<string, string> Received;     // name, final path
        public event Action<string, string> Failed;       // name, reason
        public event Action<uint, string, string> Completed;  // id, path or null, reason or null

        public void Start() {
            thread = new Thread(Run) { IsBackground = true, Name = "FileReceiver" };
            thread.Start();
        }

        public void OnBegin(IDictionary<string, object> msg) {
            uint id;
            long size;
            object name, path;
            if (!Protocol.TryGetUInt32(msg, "id", out id) || !Protocol.TryGetInt64(msg, "size", out size)
                || size < 0 || !msg.TryGetValue("name", out name) || !(name is string)) return;
            msg.TryGetValue("path", out path);
            var offer = new FileOffer { Id = id, Name = (string)name, Size = size, Path = path as string };
            Post(() => Begin(offer));
        }

        public void OnChunk(byte[] frame) {
            uint id;
            int offset, count;
            if (FileChunk.TryDecode(frame, out id, out offset, out count)) Post(() => Chunk(id, frame, offset, count));
        }

        public void OnEnd(uint id, IDictionary<string, object> msg) {
            Post(() => End(id, msg));
        }

        public void RequestStop() {
            stopping = true;
            try { work.CompleteAdding(); } catch (ObjectDisposedException) { }
        }

        public bool Join(int timeoutMs) {
            var t = thread;
            return t == null || t.Join(timeoutMs);
        }

        private void Post(Action a) {
            // After RequestStop late frames are simply dropped.
            try { work.Add(a); } catch (InvalidOperationException) { }
        }

        private void Run() {
            try {
                foreach (Action a in work.GetConsumingEnumerable()) {
                    if (stopping) break;
                    a();
                }
            } finally {
                // The link is gone or going: nothing is sent, the half file is removed.
                if (active != null) Abort("link_lost", false);
            }
        }

        private void Begin(FileOffer offer) {
            if (FileIds.Owns(side, offer.Id)) { Send(Protocol.FileEnd(offer.Id, false, "invalid")); return; }
            if (active != null) { Send(Protocol.FileEnd(offer.Id, false, "busy")); return; }
            Offered?.Invoke(offer);
            string path;
            try { path = target(offer); } catch (Exception) { path = null; }
            if (path == null) { Refuse(offer, "invalid"); return; }
            string temp = path + ".part";
            FileStream stream;
            try {
                stream = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None);
            } catch (UnauthorizedAccessException) {
                Refuse(offer, "denied"); return;
            } catch (Exception) {
                Refuse(offer, "io"); return;
            }
            active = new Transfer { Offer = offer, Path = path, Temp = temp, Stream = stream };
            Progress?.Invoke(offer.Name, 0);
        }

        private void Refuse(FileOffer offer, string reason) {
            Send(Protocol.FileEnd(offer.Id, false, reason));
            Failed?.Invoke(offer.Name, reason);
            Completed?.Invoke(offer.Id, null, reason);
        }

        private void Chunk(uint id, byte[] frame, int offset, int count) {
            Transfer t = active;
            // Chunks of refused or already ended transfers are dropped.
            if (t == null || t.Offer.Id != id) return;
            if (t.Written + count > t.Offer.Size) { Abort("invalid", true); return; }
            try {
                t.Stream.Write(frame, offset, count);
            } catch (Exception) {
                Abort("io", true); return;
            }
            t.Written += count;
            int percent = t.Offer.Size == 0 ? 100 : (int)(t.Written * 100 / t.Offer.Size);
            if (percent != t.Percent) {
                t.Percent = percent;
                Progress?.Invoke(t.Offer.Name, percent);
            }
        }

        private void End(uint id, IDictionary<string, object> msg) {
            Transfer t = active;
            if (t == null || t.Offer.Id != id) return;
            object ok;
            if (msg.TryGetValue("ok", out ok) && !(ok is bool && (bool)ok)) {
                // The sender gave up (cancel or its own failure); it needs no answer.
                object reason;
                msg.TryGetValue("reason", out reason);
                Abort(reason as string ?? "cancelled", false);
                return;
            }
            if (t.Written != t.Offer.Size) { Abort("invalid", true); return; }
            try {
                t.Stream.Dispose();
                if (File.Exists(t.Path)) File.Delete(t.Path);
                File.Move(t.Temp, t.Path);
            } catch (Exception) {
                Abort("io", true); return;
            }
            active = null;
            Send(Protocol.FileEndOk(id, t.Path));
            Received?.Invoke(t.Offer.Name, t.Path);
            Completed?.Invoke(id, t.Path, null);
        }

        private void Abort(string reason, bool tell) {
            Transfer t = active;
            active = null;
            try { t.Stream.Dispose(); } catch (Exception) { }
            try { File.Delete(t.Temp); } catch (Exception) { }
            if (tell) Send(Protocol.FileEnd(t.Offer.Id, false, reason));
            Failed?.Invoke(t.Offer.Name, reason);
            Completed?.Invoke(t.Offer.Id, null, reason);
        }

        private void Send(string json) {
            // A closed socket makes the reply moot; the link's own Closed handling follows.
            try { conn.SendJson(json); } catch (Exception) { }
        }
    }
}
