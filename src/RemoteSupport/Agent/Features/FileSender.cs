/*
 * Sends one file at a time to the other side: file_begin (with the caller's extra keys, such as an
 * explorer pull's path and rid), the bytes as binary 0x03 chunks of up to 64 KB, then file_end
 * without ok. The transfer counts as delivered only when the receiver answers with file_end ok
 * true; a file_end ok false at any point stops it with the receiver's reason. Each send runs on its
 * own background thread that owns the stream, waits while the connection's send queue is full,
 * and ends by raising Sent or Failed and then Completed on that same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Features {

    internal sealed class FileSender {

        // Chunks wait while this much is still queued on the socket, so a file never floods
        // the queue the screen stream shares.
        private const long MaxQueuedBytes = 1024 * 1024;
        private const int AckTimeoutMs = 30000;

        private readonly RelayConnection conn;
        private readonly FileSide side;
        private readonly object gate = new object();
        private Job current;       // guarded by gate
        private Thread thread;     // guarded by gate
        private volatile bool stopping;

        private sealed class Job {
            public uint Id;
            public string Name;
            public FileStream File;
            public IDictionary<string, object> Extra;
            public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();
            public volatile bool PeerEnded;
            public bool PeerOk;
            public string PeerReason;
        }

        public FileSender(RelayConnection conn, FileSide side) {
            this.conn = conn;
            this.side = side;
        }

        public event Action<string, int> Progress;        // name, percent
        public event Action<string> Sent;                 // name
        public event Action<string, string> Failed;       // name, reason
        public event Action<uint, string> Completed;      // id, reason or null

        // Null once the file is on its way; otherwise why it was not started.
        public string Send(string path) {
            lock (gate) {
                if (stopping) return "link_lost";
                if (current != null) return "busy";
            }
            FileStream file;
            try {
                file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            } catch (FileNotFoundException) {
                return "not_found";
            } catch (DirectoryNotFoundException) {
                return "not_found";
            } catch (UnauthorizedAccessException) {
                return "denied";
            } catch (Exception) {
                return "io";
            }
            uint id;
            string early = Send(path, file, null, out id);
            if (early != null) file.Dispose();
            return early;
        }

        // On null the sender owns file and id names the transfer; otherwise the caller keeps file.
        public string Send(string path, FileStream file, IDictionary<string, object> extra, out uint id) {
            id = 0;
            lock (gate) {
                if (stopping) return "link_lost";
                if (current != null) return "busy";
                string name;
                try { name = Path.GetFileName(path); } catch (ArgumentException) { name = path; }
                var job = new Job { Id = FileIds.Next(side), Name = name, File = file, Extra = extra };
                id = job.Id;
                current = job;
                thread = new Thread(() => Run(job)) { IsBackground = true, Name = "FileSender" };
                thread.Start();
            }
            return null;
        }

        // The receiver's answer (or cancel) for one of this side's transfers.
        public void OnFileEnd(uint id, IDictionary<string, object> msg) {
            lock (gate) {
                Job job = current;
                if (job == null || job.Id != id) return;
                object ok, reason;
                msg.TryGetValue("ok", out ok);
                msg.TryGetValue("reason", out reason);
                job.PeerOk = ok is bool && (bool)ok;
                job.PeerReason = reason as string;
                job.PeerEnded = true;
                job.Ended.Set();
            }
        }

        public void RequestStop() {
            lock (gate) {
                stopping = true;
                if (current != null) current.Ended.Set();
            }
        }

        public bool Join(int timeoutMs) {
            Thread t;
            lock (gate) { t = thread; }
            return t == null || t.Join(timeoutMs);
        }

        private void Run(Job job) {
            string reason;
            try {
                reason = Transfer(job);
            } catch (Exception) {
                reason = "link_lost";   // the socket refused a send
            } finally {
                job.File.Dispose();
                lock (gate) { current = null; }
            }
            if (reason == null) Sent?.Invoke(job.Name); else Failed?.Invoke(job.Name, reason);
            Completed?.Invoke(job.Id, reason);
        }

        private string Transfer(Job job) {
            long size = job.File.Length;
            conn.SendJson(Protocol.FileBegin(job.Id, job.Name, size, job.Extra));
            Progress?.Invoke(job.Name, 0);
            var buf = new byte[FileChunk.MaxData];
            long sent = 0;
            int percent = 0;
            while (sent < size) {
                while (conn.QueuedBytes > MaxQueuedBytes && !stopping && !job.PeerEnded) Thread.Sleep(10);
                if (stopping) return "link_lost";
                if (job.PeerEnded) return job.PeerReason ?? "cancelled";
                int n;
                try {
                    n = job.File.Read(buf, 0, (int)Math.Min(buf.Length, size - sent));
                } catch (IOException) {
                    n = 0;
                }
                if (n <= 0) {
                    // Unreadable or shrunk underneath us: the receiver drops its half file.
                    conn.SendJson(Protocol.FileEnd(job.Id, false, "io"));
                    return "io";
                }
                conn.SendBinary(FileChunk.Encode(job.Id, buf, 0, n));
                sent += n;
                int p = (int)(sent * 100 / size);
                if (p != percent) {
                    percent = p;
                    Progress?.Invoke(job.Name, p);
                }
            }
            conn.SendJson(Protocol.FileEnd(job.Id));
            if (!job.Ended.Wait(AckTimeoutMs)) return "timeout";
            if (!job.PeerEnded) return "link_lost";   // woken by RequestStop
            return job.PeerOk ? null : job.PeerReason ?? "failed";
        }
    }
}
