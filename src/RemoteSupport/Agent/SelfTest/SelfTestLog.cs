/*
 * Writes timestamped self-test lines to a file and to the console under one lock, so lines from
 * concurrent callers never interleave. After Dispose, further Info calls are silently ignored
 * instead of throwing.
 */
using System;
using System.IO;
using System.Text;

namespace RemoteSupport.Agent.SelfTest
{
    // Shared logging sink for the self tests: HH:mm:ss.fff line to an artifacts file plus stdout.
    // Every line is flushed immediately.
    internal sealed class SelfTestLog : IDisposable
    {
        private readonly StreamWriter file;
        private readonly object gate = new object();
        private bool disposed;

        public SelfTestLog(string path)
        {
            // A bare file name has an empty directory part, so no folder is created and the file
            // goes in the working directory.
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // false truncates any earlier log of the same name; the encoding writes UTF-8 without
            // a byte order mark.
            file = new StreamWriter(path, false, new UTF8Encoding(false));
        }

        public void Info(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + message;
            lock (gate)
            {
                if (disposed)
                {
                    return;
                }
                file.WriteLine(line);
                file.Flush();
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                if (!disposed)
                {
                    disposed = true;
                    file.Dispose();
                }
            }
        }
    }
}
