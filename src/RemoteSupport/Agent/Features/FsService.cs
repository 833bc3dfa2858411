/*
 * Answers the support channel's filesystem requests: it lists drives and well-known folders, lists
 * one directory, walks a selection into a capped file list for transfer, checks which relative
 * paths exist, and creates or renames folders. Each public entry point checks its path and name
 * arguments first, then touches the disk. Listing and walking run inside Guard, which turns .NET
 * exceptions into an FsException carrying a wire token. The Win32 mutations translate the last
 * error code through FromWin32 instead. Drive probes run in parallel under one shared time budget,
 * so a stalled volume costs at most that budget.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Windows.Win32;

namespace RemoteSupport.Agent.Features {

// One directory entry, its time already in unix ms.
internal sealed class FsEntry {
    public string Name;
    public bool Dir;
    public long Size;      // 0 for directories
    /// <summary>
    /// Milliseconds since the Unix epoch, taken from LastWriteTimeUtc by ToUnixMs.
    /// </summary>
    public long MtimeMs;
    public bool Hidden;    // Attributes.Hidden | System
}

internal sealed class FsDrive {
    /// <summary>
    /// The drive root from DriveInfo.Name, upper-cased, for example "C:\".
    /// </summary>
    public string Path;
    public string Label;
    public string Kind;    // "fixed" | "removable" | "network" | "cdrom"
    public long Free;      // AvailableFreeSpace, not TotalFreeSpace: the latter ignores
    public long Total;     //   per-user quotas and reserved space.
}

internal sealed class FsPlace {
    public string Key;     // "desktop" | "documents" | "downloads"
    public string Path;
}

internal sealed class FsListResult {
    /// <summary>
    /// Directories first, then files, each group sorted by name ignoring case.
    /// </summary>
    public IList<FsEntry> Entries;
    /// <summary>
    /// True only when the enumeration yielded at least one entry beyond the cap, so a directory
    /// holding exactly the cap is not marked.
    /// </summary>
    public bool Truncated;
}

internal sealed class FsWalkFile {
    /// <summary>
    /// The selected name, then each level below it, joined with backslashes, for example
    /// "Photos\a.jpg".
    /// </summary>
    public string Rel;
    public long Size;
}

internal sealed class FsWalkResult {
    public IList<FsWalkFile> Files;   // Rel, backslash-joined under the parent
    /// <summary>
    /// Every walked directory is recorded as it is popped, the selected root name before its
    /// subdirectories.
    /// </summary>
    public IList<string> Dirs;        // empty directories included
    public long TotalBytes;
}

// .Reason carries one of the wire token constants.
internal sealed class FsException : Exception {
    /// <summary>
    /// Equal to the exception message, since both constructors pass the same string to the base.
    /// </summary>
    public string Reason { get; }

    public FsException(string reason) : base(reason) { Reason = reason; }
    public FsException(string reason, Exception inner) : base(reason, inner) { Reason = reason; }

    public const string Invalid = "invalid";
    public const string NotFound = "not_found";
    public const string Denied = "denied";
    public const string Exists = "exists";
    public const string TooMany = "too_many";
    public const string PathTooLong = "path_too_long";
    public const string Io = "io";
}

// Win32 fs primitives.
//
// Every entry point validates its paths before touching the filesystem.
internal static class FsService {

    public const int MaxListEntries = 5000;
    public const int MaxJobFiles = 10000;
    /// <summary>
    /// 20 GiB, that is 21,474,836,480 bytes.
    /// </summary>
    public const long MaxJobBytes = 20L * 1024 * 1024 * 1024;
    /// <summary>
    /// Root of a selected directory is depth 0; a subdirectory deeper than this aborts the walk.
    /// </summary>
    public const int MaxDepth = 64;

    // Drive discovery has to outlive a stalled network redirector, so a probe
    // that has not answered inside this budget is simply absent from the
    // result.
    private const int DriveTimeoutMs = 2000;

    /// <summary>
    /// Ticks of 1970-01-01 UTC, subtracted in ToUnixMs.
    /// </summary>
    private static readonly long EpochTicks =
        new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

    // FOLDERID_Downloads. The other two well-known folders resolve through
    // Environment.SpecialFolder; Downloads does not have one.
    private static readonly Guid FolderIdDownloads =
        new Guid("374DE290-123F-4565-9164-39C4925E467B");

    /// <summary>
    /// Returns an HRESULT; on success ppszPath is a COM-allocated string that the caller must free
    /// with CoTaskMemFree.
    /// </summary>
    [DllImport("shell32.dll", EntryPoint = "SHGetKnownFolderPath")]
    private static extern int SHGetKnownFolderPath(
        ref Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

    // ----- drives, places --------------------------------------------------

    public static IList<FsDrive> Drives() {
        // Only what finished in time and probed cleanly is added, so the list may be shorter than
        // the system's drive count.
        var result = new List<FsDrive>();
        DriveInfo[] infos;
        try {
            infos = DriveInfo.GetDrives();
        } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
            return result;   // nothing to show; the caller still gets a well-formed reply
        }

        // Each probe gets its own long-running task, so one hung volume cannot hold up the others
        // from starting.
        var tasks = new Task<FsDrive>[infos.Length];
        for (int i = 0; i < infos.Length; i++) {
            DriveInfo d = infos[i];
            tasks[i] = Task.Factory.StartNew(
                () => Probe(d), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        // One stopwatch for all waits: if the first drive takes 1500 ms, the next gets only 500
        // ms, and once the budget is gone only finished probes count.
        var budget = Stopwatch.StartNew();
        foreach (Task<FsDrive> t in tasks) {
            int remaining = DriveTimeoutMs - (int)budget.ElapsedMilliseconds;
            bool done = remaining > 0 ? t.Wait(remaining) : t.IsCompleted;
            // Probes left unfinished keep running in the background, and their results are
            // dropped.
            if (done && t.Result != null) {
                result.Add(t.Result);
            }
        }
        return result;
    }

    // Anything that throws yields null — unreadable volumes (empty removable
    // slots, offline shares) are simply omitted.
    private static FsDrive Probe(DriveInfo d) {
        try {
            string kind = KindOf(d.DriveType);
            // Unknown and NoRootDirectory drive types map to null, as do drives that are not
            // ready.
            if (kind == null || !d.IsReady) return null;

            string path = d.Name.ToUpperInvariant();
            if (!FsPath.IsAllowed(path)) return null;

            string label;
            // The label is optional, so a failure reading it alone leaves it empty instead of
            // dropping the drive.
            try { label = d.VolumeLabel ?? ""; } catch (Exception) { label = ""; }

            return new FsDrive {
                Path = path,
                Label = label,
                Kind = kind,
                Free = d.AvailableFreeSpace,
                Total = d.TotalSize,
            };
        } catch (Exception) {
            return null;
        }
    }

    private static string KindOf(DriveType type) {
        switch (type) {
        case DriveType.Fixed:     return "fixed";
        // RAM disks are reported as "fixed".
        case DriveType.Ram:       return "fixed";
        case DriveType.Removable: return "removable";
        case DriveType.Network:   return "network";
        case DriveType.CDRom:     return "cdrom";
        default:                  return null;
        }
    }

    /// <summary>
    /// Places are returned in the order desktop, documents, downloads, each omitted if its lookup
    /// throws or the path is refused.
    /// </summary>
    public static IList<FsPlace> Places() {
        var list = new List<FsPlace>();
        AddPlace(list, "desktop", () =>
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        AddPlace(list, "documents", () =>
            Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        AddPlace(list, "downloads", DownloadsFolder);
        return list;
    }

    private static void AddPlace(List<FsPlace> list, string key, Func<string> find) {
        string path;
        try {
            path = find();
        } catch (Exception) {
            // A lookup that throws drops only this place; the rest are still listed.
            return;
        }
        // Downloads is user-relocatable (and may point at a network share), so
        // it goes through the same gate as everything else.
        if (FsPath.IsAllowed(path)) {
            list.Add(new FsPlace { Key = key, Path = path });
        }
    }

    // Throws on failure.
    public static string DownloadsFolder() {
        // Copied to a local because the P/Invoke takes the GUID by ref.
        Guid id = FolderIdDownloads;
        IntPtr ptr;
        int hr = SHGetKnownFolderPath(ref id, 0, IntPtr.Zero, out ptr);
        try {
            // A negative HRESULT is a failure; the message carries it as eight hex digits.
            if (hr < 0 || ptr == IntPtr.Zero)
                throw new IOException("SHGetKnownFolderPath(Downloads) failed: 0x" + hr.ToString("X8"));
            return Marshal.PtrToStringUni(ptr);
        } finally {
            // Freed in finally so the buffer is released both after the string is copied and on
            // the failure path.
            if (ptr != IntPtr.Zero) Marshal.FreeCoTaskMem(ptr);
        }
    }

    // ----- listing, walking, probing --------------------------------------

    public static FsListResult List(string path) {
        // Uses the default cap of 5000 entries.
        return List(path, MaxListEntries);
    }

    // Directories first, each group case-insensitively by name. Truncation is
    // reported rather than thrown: the first MaxListEntries entries are a fine
    // answer.
    internal static FsListResult List(string path, int maxEntries) {
        // Validated outside Guard so a refused path yields invalid or path_too_long and never
        // reaches the disk.
        CheckPath(path);
        return Guard(() => {
            var dirs = new List<FsEntry>();
            var files = new List<FsEntry>();
            bool truncated = false;

            // Attributes and times come from the one directory enumeration;
            // asking per entry (File.GetAttributes, FileInfo) would issue a
            // separate open for every name.
            foreach (FileSystemInfo e in new DirectoryInfo(path).EnumerateFileSystemInfos()) {
                // The cap is checked before taking the next entry, so it cuts in enumeration
                // order: the kept entries are not the alphabetically first ones.
                if (dirs.Count + files.Count == maxEntries) {
                    truncated = true;
                    break;
                }
                FileAttributes attrs = e.Attributes;
                bool isDir = (attrs & FileAttributes.Directory) != 0;
                var entry = new FsEntry {
                    Name = e.Name,
                    Dir = isDir,
                    Size = isDir ? 0 : ((FileInfo)e).Length,
                    MtimeMs = ToUnixMs(e.LastWriteTimeUtc),
                    Hidden = (attrs & (FileAttributes.Hidden | FileAttributes.System)) != 0,
                };
                (isDir ? dirs : files).Add(entry);
            }

            // Sorting happens after the cap, so it orders only the kept entries.
            var byName = new Comparison<FsEntry>((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
            dirs.Sort(byName);
            files.Sort(byName);
            // The directory list is reused as the result, files appended after it.
            dirs.AddRange(files);
            return new FsListResult { Entries = dirs, Truncated = truncated };
        });
    }

    private static long ToUnixMs(DateTime utc) {
        // Ticks are 100 ns, so dividing by 10,000 gives ms: a time 1.5 s after the epoch is
        // 15,000,000 ticks, giving 1500; earlier times come out negative.
        return (utc.Ticks - EpochTicks) / TimeSpan.TicksPerMillisecond;
    }

    public static FsWalkResult Walk(string parent, IList<string> names) {
        // Defaults: 10,000 files, 20 GiB, depth 64.
        return Walk(parent, names, MaxJobFiles, MaxJobBytes, MaxDepth);
    }

    // Each name becomes a source: a file contributes itself, a directory its
    // whole subtree. Nested reparse points are omitted rather than followed —
    // otherwise a job rooted at a link would read files outside what the
    // technician selected, and a link cycle would never terminate.
    internal static FsWalkResult Walk(string parent, IList<string> names,
                                      int maxFiles, long maxBytes, int maxDepth) {
        CheckPath(parent);
        if (names == null) throw new FsException(FsException.Invalid);
        // All names are checked before anything is read, so one bad name rejects the whole
        // request.
        foreach (string n in names) CheckName(n);

        return Guard(() => {
            var result = new FsWalkResult {
                Files = new List<FsWalkFile>(),
                Dirs = new List<string>(),
            };
            foreach (string name in names) {
                string full = FsPath.Combine(parent, name);
                CheckLength(full);
                // GetAttributes is asked of the root itself; a root directory carrying the
                // ReparsePoint attribute falls to neither branch and adds nothing.
                FileAttributes a = File.GetAttributes(full);   // reparse target at a root
                if ((a & FileAttributes.Directory) == 0) {     // throws when nothing is there
                    AddFile(result, name, new FileInfo(full).Length, maxFiles, maxBytes);
                } else if ((a & FileAttributes.ReparsePoint) == 0) {
                    WalkDir(result, full, name, maxFiles, maxBytes, maxDepth);
                }
            }
            return result;
        });
    }

    /// <summary>
    /// One directory waiting on the walk stack, with its absolute path, its rel path and its depth
    /// below the selected root.
    /// </summary>
    private sealed class PendingDir {
        public string Full;
        public string Rel;
        public int Depth;
    }

    // Iterative on purpose: a deep tree must not be able to overflow the
    // agent's stack, and the depth cap is counted here rather than inferred.
    private static void WalkDir(FsWalkResult result, string full, string rel,
                                int maxFiles, long maxBytes, int maxDepth) {
        // Seeded with the selected directory at depth 0.
        var pending = new Stack<PendingDir>();
        pending.Push(new PendingDir { Full = full, Rel = rel, Depth = 0 });

        while (pending.Count > 0) {
            PendingDir d = pending.Pop();
            // Depth is checked when a directory is popped, so with maxDepth 64 a directory at
            // depth 65 throws too_many.
            if (d.Depth > maxDepth) throw new FsException(FsException.TooMany);
            result.Dirs.Add(d.Rel);

            // The children are materialised so they can be sorted before use.
            var children = new List<FileSystemInfo>(new DirectoryInfo(d.Full).EnumerateFileSystemInfos());
            children.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));

            // Files are recorded in the order met; subdirectories are descended
            // in that order too, but pushed reversed so the stack pops them back
            // to it. Entry totals are therefore deterministic per directory, and
            // the caps above are what finally bound the sweep.
            var subdirs = new List<PendingDir>();
            foreach (FileSystemInfo info in children) {
                // Rel grows by one backslash segment per level, for example "Photos" then
                // "Photos\a.jpg".
                string childRel = d.Rel + "\\" + info.Name;
                FileAttributes attrs = info.Attributes;
                if ((attrs & FileAttributes.Directory) == 0) {
                    AddFile(result, childRel, ((FileInfo)info).Length, maxFiles, maxBytes);
                } else if ((attrs & FileAttributes.ReparsePoint) == 0) {
                    subdirs.Add(new PendingDir { Full = info.FullName, Rel = childRel, Depth = d.Depth + 1 });
                }
            }
            // Pushed last to first so the first child by name is popped first.
            for (int i = subdirs.Count - 1; i >= 0; i--) pending.Push(subdirs[i]);
        }
    }

    private static void AddFile(FsWalkResult result, string rel, long size, int maxFiles, long maxBytes) {
        result.Files.Add(new FsWalkFile { Rel = rel, Size = size });
        result.TotalBytes += size;
        // The file is added before the check, so with maxFiles 10,000 the 10,001st file is what
        // throws, and the partial result is discarded.
        if (result.Files.Count > maxFiles || result.TotalBytes > maxBytes) {
            throw new FsException(FsException.TooMany);
        }
    }

    // The existing subset of rels under root, in input order. Probing never
    // throws for a missing name; it simply is not in the result.
    public static IList<string> Existing(string root, IList<string> rels) {
        // Unlike List and Walk, the probe does not run inside Guard.
        CheckPath(root);
        if (rels == null) throw new FsException(FsException.Invalid);
        foreach (string rel in rels) {
            if (rel == null) throw new FsException(FsException.Invalid);
            // Each backslash segment must be a valid name, so "a\b" passes while a leading,
            // trailing or doubled backslash yields an empty part and is rejected.
            foreach (string part in rel.Split('\\'))   // "" splits to one empty, invalid part
                CheckName(part);
        }

        var found = new List<string>();
        foreach (string rel in rels) {
            string full = FsPath.Combine(root, rel);
            // 259 characters is the Win32 MAX_PATH of 260 less the terminating null; longer paths
            // are skipped, not reported as an error.
            if (full.Length > FsPath.MaxPath) continue;   // cannot exist as a direct path
            // File.Exists and Directory.Exists return false on error, which keeps a failed probe
            // out of the result instead of throwing.
            if (File.Exists(full) || Directory.Exists(full)) found.Add(rel);
        }
        return found;
    }

    // ----- mutation --------------------------------------------------------

    public static void MakeDir(string parent, string name) {
        // Name and combined length are checked before the Win32 call, so a bad name never reaches
        // CreateDirectory.
        CheckPath(parent);
        CheckName(name);
        string full = FsPath.Combine(parent, name);
        CheckLength(full);
        // The last Win32 error is read straight after the call; an existing folder maps to exists,
        // a missing parent to not_found.
        if (!PInvoke.CreateDirectory(full, null)) throw FromWin32(Marshal.GetLastWin32Error());
    }

    public static void Rename(string parent, string from, string to) {
        CheckPath(parent);
        CheckName(from);
        CheckName(to);
        string src = FsPath.Combine(parent, from);
        string dst = FsPath.Combine(parent, to);
        CheckLength(src);
        CheckLength(dst);
        // Flags 0 means an existing destination is not replaced, so that case surfaces as exists;
        // both names sit under the same parent, so this renames in place.
        if (!PInvoke.MoveFileEx(src, dst, 0))
            throw FromWin32(Marshal.GetLastWin32Error());
    }

    // ----- checks and error translation -----------------------------------

    private static void CheckPath(string path) {
        // Null or refused paths fall through; only a well-formed path longer than 259 characters
        // gets path_too_long, everything else invalid.
        if (FsPath.IsAllowed(path)) return;
        // Over-long but otherwise fine (e.g. a long rel appended to a root the
        // technician navigated through) surfaces as path_too_long.
        throw new FsException(path != null && path.Length > FsPath.MaxPath && FsPath.IsWellFormed(path)
            ? FsException.PathTooLong : FsException.Invalid);
    }

    private static void CheckName(string name) {
        if (!FsPath.IsValidName(name)) throw new FsException(FsException.Invalid);
    }

    private static void CheckLength(string path) {
        // Same 259-character MAX_PATH limit as in Existing, but thrown as path_too_long.
        if (path.Length > FsPath.MaxPath) throw new FsException(FsException.PathTooLong);
    }

    // Anything a body touches that is not already an FsException means the
    // operation was refused or is pointing at something that is gone.
    private static T Guard<T>(Func<T> body) {
        // FsExceptions pass through unchanged so tokens raised inside the body keep their reason.
        try {
            return body();
        } catch (FsException) {
            throw;
        } catch (Exception ex) {
            FsException mapped = Translate(ex);
            // Unmapped exception types are rethrown with their original stack.
            if (mapped == null) throw;
            throw mapped;
        }
    }

    /// <summary>
    /// Order matters: PathTooLongException and the not-found exceptions derive from IOException, so
    /// they must be tested before the generic io case.
    /// </summary>
    private static FsException Translate(Exception ex) {
        if (ex is PathTooLongException)
            return new FsException(FsException.PathTooLong, ex);
        if (ex is UnauthorizedAccessException || ex is SecurityException)
            return new FsException(FsException.Denied, ex);
        if (ex is DirectoryNotFoundException || ex is FileNotFoundException || ex is DriveNotFoundException)
            return new FsException(FsException.NotFound, ex);
        if (ex is IOException)
            return new FsException(FsException.Io, ex);
        if (ex is ArgumentException || ex is NotSupportedException)
            return new FsException(FsException.Invalid, ex);
        return null;
    }

    // Win32 error codes mapped to wire tokens. Codes not named here
    // collapse to "io"; distinguishing every one of them buys nothing.
    private const int ErrorFileNotFound = 2;
    private const int ErrorPathNotFound = 3;
    private const int ErrorAccessDenied = 5;
    private const int ErrorFileExists = 80;
    private const int ErrorInvalidName = 123;
    private const int ErrorAlreadyExists = 183;
    private const int ErrorFilenameExcedRange = 206;

    /// <summary>
    /// For example, MakeDir on an existing folder gives 183, which becomes exists.
    /// </summary>
    private static FsException FromWin32(int error) {
        switch (error) {
        case ErrorFileNotFound: case ErrorPathNotFound:
            return new FsException(FsException.NotFound);
        case ErrorAccessDenied:
            return new FsException(FsException.Denied);
        case ErrorFileExists: case ErrorAlreadyExists:
            return new FsException(FsException.Exists);
        case ErrorInvalidName:
            return new FsException(FsException.Invalid);
        case ErrorFilenameExcedRange:
            return new FsException(FsException.PathTooLong);
        default:
            return new FsException(FsException.Io);
        }
    }
}
}
