/*
 * Decides where an offered file is written. A plain offer (no Path) lands in the user's Downloads
 * folder, or Desktop, or Documents, whichever exists first, under its own name or, when that is
 * taken, "name (1).ext", "name (2).ext" and so on. An explorer offer names its full destination
 * Path; it is taken as is (an existing file there is replaced at the end, since the technician has
 * already asked which names exist) provided the path is allowed and its folder exists. Null means
 * the offer is refused.
 */
using System;
using System.IO;

namespace RemoteSupport.Agent.Features {

    // One incoming file_begin, as the receiver read it.
    internal sealed class FileOffer {
        public uint Id;
        public string Name;
        public long Size;
        /// <summary>
        /// Full destination path chosen in the technician's explorer; null for a plain send.
        /// </summary>
        public string Path;
    }

    internal static class FileTargets {

        private const int MaxSuffix = 999;

        public static string ForAgent(FileOffer offer) {
            if (offer.Path != null) {
                string p = offer.Path;
                if (!FsPath.IsAllowed(p)) return null;
                string dir = System.IO.Path.GetDirectoryName(p);
                return dir != null && Directory.Exists(dir) && !Directory.Exists(p) ? p : null;
            }
            if (!FsPath.IsValidName(offer.Name)) return null;
            string folder = Folder();
            return folder == null ? null : Unique(folder, offer.Name);
        }

        private static string Folder() {
            string downloads;
            // The known-folder lookup throws when the shell cannot answer.
            try { downloads = FsService.DownloadsFolder(); } catch (Exception) { downloads = null; }
            foreach (string f in new[] {
                downloads,
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) }) {
                if (!string.IsNullOrEmpty(f) && FsPath.IsAllowed(f) && Directory.Exists(f)) return f;
            }
            return null;
        }

        private static string Unique(string folder, string name) {
            string stem = System.IO.Path.GetFileNameWithoutExtension(name);
            string ext = System.IO.Path.GetExtension(name);
            for (int i = 0; i <= MaxSuffix; i++) {
                string candidate = FsPath.Combine(folder, i == 0 ? name : stem + " (" + i + ")" + ext);
                if (candidate.Length > FsPath.MaxPath) return null;
                if (!File.Exists(candidate) && !Directory.Exists(candidate)) return candidate;
            }
            return null;
        }
    }
}
