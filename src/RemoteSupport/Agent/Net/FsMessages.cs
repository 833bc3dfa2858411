/*
 * Turns file-browsing results into dictionaries for the fs channel and reads those dictionaries
 * back into typed results. The fs_* message builders start with a header of t plus rid (and ok for
 * responses), merge the caller's args or result dictionary on top through AddAll, and serialize
 * with Protocol.Serialize. The *Result methods build those result dictionaries from drives,
 * places, listings, walks and existing-path lists, and each TryParse* method reads back the keys
 * of the matching *Result method. Parsing is all-or-nothing: a missing key, a wrong type or one
 * bad entry makes it return false with a null output.
 */
using System.Collections;
using System.Collections.Generic;
using RemoteSupport.Agent.Features;

namespace RemoteSupport.Agent.Net
{
    // 파일 탐색/전송 채널의 메시지 어휘 변환 계층. 결과 객체를 채널 와이어 형식 객체로
    // 옮기고, 와이어 객체를 다시 결과 객체로 파싱한다.
    internal static class FsMessages
    {
        /// <summary>
        /// OpDrives and OpPlaces are also the keys under which DrivesResult and PlacesResult store
        /// their lists, and the keys TryParseDrives and TryParsePlaces look up, so changing either
        /// value changes the op name and the result key together.
        /// </summary>
        public const string OpDrives = "drives";
        public const string OpPlaces = "places";
        public const string OpList = "list";
        public const string OpWalk = "walk";
        public const string OpExists = "exists";
        public const string OpMkdir = "mkdir";
        public const string OpRename = "rename";

        // ── 요청 메시지 ─────────────────────────────────────────────────────

        public static string Open()
        {
            // Open and Close carry only the t field, with no rid, unlike fs_req and fs_pull.
            return Protocol.Serialize(new Dictionary<string, object> { { "t", "fs_open" } });
        }

        public static string Close()
        {
            return Protocol.Serialize(new Dictionary<string, object> { { "t", "fs_close" } });
        }

        public static string Request(int rid, string op, IDictionary<string, object> args)
        {
            // The header keys t, rid and op are set first and AddAll then copies args on top, so
            // an args key named t, rid or op replaces the header value; a null args yields just
            // the header.
            Dictionary<string, object> d = new Dictionary<string, object>
            {
                { "t", "fs_req" },
                { "rid", rid },
                { "op", op },
            };
            AddAll(d, args);
            return Protocol.Serialize(d);
        }

        public static string Pull(int rid, string path)
        {
            // Asks for one path under its own message type, fs_pull, rather than as an fs_req op;
            // rid and path are sent as given.
            return Protocol.Serialize(new Dictionary<string, object>
            {
                { "t", "fs_pull" },
                { "rid", rid },
                { "path", path },
            });
        }

        // ── 응답 메시지 ─────────────────────────────────────────────────────

        public static string Ok(int rid, IDictionary<string, object> result)
        {
            // Result keys are merged beside t, rid and ok at the top level rather than nested, so
            // Ok with a ListResult yields {t, rid, ok, entries, truncated}; a result key named ok
            // or rid would replace the header value.
            Dictionary<string, object> d = new Dictionary<string, object>
            {
                { "t", "fs_res" },
                { "rid", rid },
                { "ok", true },
            };
            AddAll(d, result);
            return Protocol.Serialize(d);
        }

        public static string Error(int rid, string reason)
        {
            // Shares the fs_res type with Ok and differs by ok false plus a reason string; it
            // carries no result keys, so any TryParse method given such a response finds none of
            // its keys and returns false.
            return Protocol.Serialize(new Dictionary<string, object>
            {
                { "t", "fs_res" },
                { "rid", rid },
                { "ok", false },
                { "reason", reason },
            });
        }

        private static void AddAll(Dictionary<string, object> d, IDictionary<string, object> extra)
        {
            // A null extra is allowed and adds nothing; the indexer below overwrites an existing
            // key, where Dictionary.Add would throw on a duplicate.
            if (extra == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> kv in extra)
            {
                d[kv.Key] = kv.Value;
            }
        }

        // ── 결과 객체 ⇄ 와이어 객체 변환 ───────────────────────────────────

        public static IDictionary<string, object> DrivesResult(IList<FsDrive> drives)
        {
            List<object> list = new List<object>();
            foreach (FsDrive d in drives)
            {
                // One dictionary per drive, in input order; TryParseDrives later needs free and
                // total to read back as whole numbers and kind to be one of the four values
                // IsDriveKind accepts.
                list.Add(new Dictionary<string, object>
                {
                    { "path", d.Path },
                    { "label", d.Label },
                    { "kind", d.Kind },
                    { "free", d.Free },
                    { "total", d.Total },
                });
            }
            return new Dictionary<string, object> { { OpDrives, list } };
        }

        public static IDictionary<string, object> PlacesResult(IList<FsPlace> places)
        {
            List<object> list = new List<object>();
            foreach (FsPlace p in places)
            {
                list.Add(new Dictionary<string, object> { { "key", p.Key }, { "path", p.Path } });
            }
            return new Dictionary<string, object> { { OpPlaces, list } };
        }

        public static IDictionary<string, object> ListResult(FsListResult result)
        {
            List<object> entries = new List<object>();
            foreach (FsEntry e in result.Entries)
            {
                // The wire key mtime carries MtimeMs, so its unit stays milliseconds even though
                // the key name drops it; TryParseList maps it back to MtimeMs.
                entries.Add(new Dictionary<string, object>
                {
                    { "name", e.Name },
                    { "dir", e.Dir },
                    { "size", e.Size },
                    { "mtime", e.MtimeMs },
                    { "hidden", e.Hidden },
                });
            }
            return new Dictionary<string, object>
            {
                { "entries", entries },
                { "truncated", result.Truncated },
            };
        }

        public static IDictionary<string, object> WalkResult(FsWalkResult result)
        {
            List<object> files = new List<object>();
            foreach (FsWalkFile f in result.Files)
            {
                files.Add(new Dictionary<string, object> { { "rel", f.Rel }, { "size", f.Size } });
            }
            return new Dictionary<string, object>
            {
                { "files", files },
                { "dirs", new List<string>(result.Dirs) },
                { "total", result.TotalBytes },
            };
        }

        public static IDictionary<string, object> ExistsResult(IList<string> existing)
        {
            // A copy, as with dirs in WalkResult; TryParseExists reads the key back.
            return new Dictionary<string, object> { { "existing", new List<string>(existing) } };
        }

        // 빈 결과 객체 {}.
        public static IDictionary<string, object> EmptyResult()
        {
            // Passed to Ok, it yields a response holding only t, rid and ok.
            return new Dictionary<string, object>();
        }

        // ── 와이어 객체 → 결과 객체 파싱 ────────────────────────────────────

        public static bool TryParseDrives(IDictionary<string, object> msg, out IList<FsDrive> drives)
        {
            // drives stays null on every false return; entries are checked in order, and the first
            // bad one stops parsing and discards those already read.
            drives = null;
            IList entries;
            if (!TryGetList(msg, OpDrives, out entries))
            {
                return false;
            }
            List<FsDrive> parsed = new List<FsDrive>();
            foreach (object item in entries)
            {
                IDictionary<string, object> d = item as IDictionary<string, object>;
                string path, label, kind;
                long free, total;
                // A kind outside the four accepted values fails the whole message just like a
                // missing key; free and total go through Protocol.TryGetInt64, so 1.5 or a string
                // is rejected.
                if (d == null
                    || !TryGetString(d, "path", out path)
                    || !TryGetString(d, "label", out label)
                    || !TryGetString(d, "kind", out kind)
                    || !IsDriveKind(kind)
                    || !Protocol.TryGetInt64(d, "free", out free)
                    || !Protocol.TryGetInt64(d, "total", out total))
                {
                    return false;
                }
                parsed.Add(new FsDrive { Path = path, Label = label, Kind = kind, Free = free, Total = total });
            }
            drives = parsed;
            return true;
        }

        private static bool IsDriveKind(string kind)
        {
            // Exact, case-sensitive match: "Fixed" fails.
            return kind == "fixed" || kind == "removable" || kind == "network" || kind == "cdrom";
        }

        public static bool TryParsePlaces(IDictionary<string, object> msg, out IList<FsPlace> places)
        {
            places = null;
            IList entries;
            if (!TryGetList(msg, OpPlaces, out entries))
            {
                return false;
            }
            List<FsPlace> parsed = new List<FsPlace>();
            foreach (object item in entries)
            {
                IDictionary<string, object> d = item as IDictionary<string, object>;
                string key, path;
                // Both key and path must be strings; one entry lacking either fails the whole
                // list.
                if (d == null || !TryGetString(d, "key", out key) || !TryGetString(d, "path", out path))
                {
                    return false;
                }
                parsed.Add(new FsPlace { Key = key, Path = path });
            }
            places = parsed;
            return true;
        }

        public static bool TryParseList(IDictionary<string, object> msg, out FsListResult list)
        {
            list = null;
            IList entries;
            bool truncated;
            // TryGetList runs first and returns false for a null msg, so the short-circuit keeps
            // TryGetBool from reading a null dictionary; truncated must be a real boolean, so 0 or
            // "false" fails.
            if (!TryGetList(msg, "entries", out entries) || !TryGetBool(msg, "truncated", out truncated))
            {
                return false;
            }
            List<FsEntry> parsed = new List<FsEntry>();
            foreach (object item in entries)
            {
                IDictionary<string, object> d = item as IDictionary<string, object>;
                string name;
                bool dir, hidden;
                long size, mtime;
                // dir and hidden must likewise be booleans, and size and mtime whole numbers.
                if (d == null
                    || !TryGetString(d, "name", out name)
                    || !TryGetBool(d, "dir", out dir)
                    || !Protocol.TryGetInt64(d, "size", out size)
                    || !Protocol.TryGetInt64(d, "mtime", out mtime)
                    || !TryGetBool(d, "hidden", out hidden))
                {
                    return false;
                }
                parsed.Add(new FsEntry { Name = name, Dir = dir, Size = size, MtimeMs = mtime, Hidden = hidden });
            }
            list = new FsListResult { Entries = parsed, Truncated = truncated };
            return true;
        }

        public static bool TryParseWalk(IDictionary<string, object> msg, out FsWalkResult walk)
        {
            walk = null;
            IList files;
            IList<string> dirs;
            long total;
            // All three top-level keys are checked before any file entry, and a null msg stops at
            // TryGetList, as in TryParseList.
            if (!TryGetList(msg, "files", out files)
                || !TryGetStrings(msg, "dirs", out dirs)
                || !Protocol.TryGetInt64(msg, "total", out total))
            {
                return false;
            }
            List<FsWalkFile> parsedFiles = new List<FsWalkFile>();
            foreach (object item in files)
            {
                IDictionary<string, object> d = item as IDictionary<string, object>;
                string rel;
                long size;
                // rel is validated only after it is known to be a string; any path
                // FsPath.IsValidRel rejects fails the whole walk, not just that file.
                if (d == null
                    || !TryGetString(d, "rel", out rel)
                    || !Protocol.TryGetInt64(d, "size", out size)
                    || !FsPath.IsValidRel(rel))
                {
                    return false;
                }
                parsedFiles.Add(new FsWalkFile { Rel = rel, Size = size });
            }
            // Dirs passed the string check in TryGetStrings but are path-checked only after all
            // files, so one bad dir still discards the files already parsed.
            foreach (string dir in dirs)
            {
                if (!FsPath.IsValidRel(dir))
                {
                    return false;
                }
            }
            walk = new FsWalkResult { Files = parsedFiles, Dirs = dirs, TotalBytes = total };
            return true;
        }

        public static bool TryParseExists(IDictionary<string, object> msg, out IList<string> existing)
        {
            // A null msg, a missing key, a non-array value or any non-string element gives false
            // with existing null; an empty array gives an empty list.
            return TryGetStrings(msg, "existing", out existing);
        }

        private static bool TryGetList(IDictionary<string, object> msg, string key, out IList list)
        {
            // Accepts any IList, so it reads both the List<object> values built by the *Result
            // methods and arrays from parsed JSON; a key holding null or a non-list returns false.
            list = null;
            object v;
            if (msg == null || !msg.TryGetValue(key, out v))
            {
                return false;
            }
            list = v as IList;
            return list != null;
        }

        private static bool TryGetStrings(IDictionary<string, object> msg, string key, out IList<string> strings)
        {
            strings = null;
            IList list;
            if (!TryGetList(msg, key, out list))
            {
                return false;
            }
            List<string> parsed = new List<string>();
            foreach (object item in list)
            {
                // A null element fails too, because null as string is null.
                string s = item as string;
                if (s == null)
                {
                    return false;
                }
                parsed.Add(s);
            }
            strings = parsed;
            return true;
        }

        private static bool TryGetString(IDictionary<string, object> d, string key, out string value)
        {
            object v;
            // Unlike TryGetList this does not check d for null; each caller here has already ruled
            // out a null d. A missing key and a non-string value both give false.
            value = d.TryGetValue(key, out v) ? v as string : null;
            return value != null;
        }

        private static bool TryGetBool(IDictionary<string, object> d, string key, out bool value)
        {
            // value stays false on failure, so callers must go by the return value, not by value.
            value = false;
            object v;
            if (!d.TryGetValue(key, out v) || !(v is bool))
            {
                return false;
            }
            value = (bool)v;
            return true;
        }
    }
}
