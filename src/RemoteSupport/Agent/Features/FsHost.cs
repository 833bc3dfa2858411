/*
 * Serves the technician's file explorer. fs_open and fs_close mark the explorer open or closed
 * (OpenChanged tells the UI), and only while it is open are requests answered. Each fs_req names
 * an op (drives, places, list, walk, exists, mkdir, rename) and its arguments under the names of
 * the FsService parameters (path; parent and names; root and rels; parent and name; parent, from
 * and to) and gets one fs_res with the same rid: the FsMessages result on success, or the FsService
 * reason token on failure; an unknown op or a missing argument is "invalid". fs_pull hands one
 * allowed, existing file to startPull, whose file_begin carries the rid back; refusals are an
 * fs_res error. The link calls everything on its worker except OnPullCompleted, which comes from
 * the sender's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Features {

    // Starts sending an opened file for pull rid; null on success, else the refusal reason.
    internal delegate string PullStarter(string path, FileStream file, int rid, out uint id);

    internal sealed class FsHost : IDisposable {

        private readonly Action<string> sendJson;
        private readonly PullStarter startPull;
        private readonly object gate = new object();
        private readonly HashSet<uint> pulls = new HashSet<uint>();   // guarded by gate
        private bool open;       // guarded by gate
        private bool disposed;   // guarded by gate

        public FsHost(Action<string> sendJson, PullStarter startPull) {
            this.sendJson = sendJson;
            this.startPull = startPull;
        }

        public event Action<bool> OpenChanged;
        public event Action<string> PullStarted;   // file name
        public event Action PullEnded;             // no pull left running

        public void OnOpen() { SetOpen(true); }

        public void OnClose() { SetOpen(false); }

        public void OnRequest(IDictionary<string, object> msg) {
            int rid;
            if (!TryGetRid(msg, out rid)) return;
            lock (gate) {
                if (disposed) return;
                if (!open) { Reply(FsMessages.Error(rid, FsException.Denied)); return; }
            }
            string reply;
            try {
                reply = FsMessages.Ok(rid, Run(Str(msg, "op"), msg));
            } catch (FsException ex) {
                reply = FsMessages.Error(rid, ex.Reason);
            } catch (Exception) {
                reply = FsMessages.Error(rid, FsException.Io);
            }
            Reply(reply);
        }

        private static IDictionary<string, object> Run(string op, IDictionary<string, object> msg) {
            switch (op) {
            case FsMessages.OpDrives:
                return FsMessages.DrivesResult(FsService.Drives());
            case FsMessages.OpPlaces:
                return FsMessages.PlacesResult(FsService.Places());
            case FsMessages.OpList:
                return FsMessages.ListResult(FsService.List(Str(msg, "path")));
            case FsMessages.OpWalk:
                return FsMessages.WalkResult(FsService.Walk(Str(msg, "parent"), Strs(msg, "names")));
            case FsMessages.OpExists:
                return FsMessages.ExistsResult(FsService.Existing(Str(msg, "root"), Strs(msg, "rels")));
            case FsMessages.OpMkdir:
                FsService.MakeDir(Str(msg, "parent"), Str(msg, "name"));
                return FsMessages.EmptyResult();
            case FsMessages.OpRename:
                FsService.Rename(Str(msg, "parent"), Str(msg, "from"), Str(msg, "to"));
                return FsMessages.EmptyResult();
            default:
                throw new FsException(FsException.Invalid);
            }
        }

        public void OnPull(IDictionary<string, object> msg) {
            int rid;
            if (!TryGetRid(msg, out rid)) return;
            string path = Str(msg, "path");
            string name = null;
            string error = null;
            lock (gate) {
                if (disposed) return;
                if (!open) {
                    error = FsException.Denied;
                } else if (!FsPath.IsAllowed(path)) {
                    error = path != null && path.Length > FsPath.MaxPath && FsPath.IsWellFormed(path)
                        ? FsException.PathTooLong : FsException.Invalid;
                } else if (Directory.Exists(path)) {
                    error = FsException.Invalid;   // folders travel as walk + one pull per file
                } else {
                    FileStream file = null;
                    try {
                        file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        uint id;
                        // Held under gate so a fast completion cannot arrive before the id is known.
                        error = startPull(path, file, rid, out id);
                        if (error == null) {
                            pulls.Add(id);
                            name = Path.GetFileName(path);
                        }
                    } catch (FileNotFoundException) {
                        error = FsException.NotFound;
                    } catch (DirectoryNotFoundException) {
                        error = FsException.NotFound;
                    } catch (UnauthorizedAccessException) {
                        error = FsException.Denied;
                    } catch (Exception) {
                        error = FsException.Io;
                    }
                    if (error != null && file != null) file.Dispose();
                }
            }
            if (error != null) { Reply(FsMessages.Error(rid, error)); return; }
            PullStarted?.Invoke(name);
        }

        public void OnPullCompleted(uint id) {
            bool last;
            lock (gate) { last = pulls.Remove(id) && pulls.Count == 0; }
            if (last) PullEnded?.Invoke();
        }

        // The session is gone: the explorer closes and running pulls no longer count.
        public void Reset() {
            bool wasOpen, hadPulls;
            lock (gate) {
                wasOpen = open;
                hadPulls = pulls.Count > 0;
                open = false;
                pulls.Clear();
            }
            if (wasOpen) OpenChanged?.Invoke(false);
            if (hadPulls) PullEnded?.Invoke();
        }

        public void Dispose() {
            Reset();
            lock (gate) { disposed = true; }
        }

        private void SetOpen(bool value) {
            lock (gate) {
                if (disposed || open == value) return;
                open = value;
            }
            OpenChanged?.Invoke(value);
        }

        private void Reply(string json) {
            try { sendJson(json); } catch (Exception) { }
        }

        private static bool TryGetRid(IDictionary<string, object> msg, out int rid) {
            long v;
            rid = 0;
            if (!Protocol.TryGetInt64(msg, "rid", out v) || v < int.MinValue || v > int.MaxValue) return false;
            rid = (int)v;
            return true;
        }

        private static string Str(IDictionary<string, object> msg, string key) {
            object v;
            return msg.TryGetValue(key, out v) ? v as string : null;
        }

        // A non-list is null and a non-string element null, both of which FsService refuses.
        private static IList<string> Strs(IDictionary<string, object> msg, string key) {
            object v;
            IList list = msg.TryGetValue(key, out v) ? v as IList : null;
            if (list == null) return null;
            var result = new List<string>();
            foreach (object o in list) result.Add(o as string);
            return result;
        }
    }
}
