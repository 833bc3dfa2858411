/*
 * Mirrors clipboard text between this desktop and the technician. The clipboard wants an STA
 * thread, so one background STA thread owns every clipboard call: it writes texts handed in by
 * SetText and polls the local clipboard, raising LocalTextChanged when the text differs from the
 * last one seen or written. Whatever was on the clipboard when the bridge started is taken as seen
 * and never sent, and a text written here is not echoed back. Texts over Protocol.MaxClipChars are
 * not sent.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Features {

    internal sealed class ClipboardBridge {

        private const int PollMs = 500;

        private readonly ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        private volatile bool stopping;
        private Thread thread;
        private string last;   // clipboard thread only

        public event Action<string> LocalTextChanged;

        public void Start() {
            thread = new Thread(Run) { IsBackground = true, Name = "ClipboardBridge" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        // Any thread; written on the clipboard thread.
        public void SetText(string text) {
            incoming.Enqueue(text);
            wake.Set();
        }

        public void RequestStop() {
            stopping = true;
            wake.Set();
        }

        public bool Join(int timeoutMs) {
            var t = thread;
            return t == null || t.Join(timeoutMs);
        }

        private void Run() {
            last = Read();
            while (!stopping) {
                string text;
                while (incoming.TryDequeue(out text)) Write(text);
                string now = Read();
                // null: the clipboard holds no text or is held by another program right now.
                if (now != null && now != last) {
                    last = now;
                    if (now.Length > 0 && now.Length <= Protocol.MaxClipChars) LocalTextChanged?.Invoke(now);
                }
                wake.WaitOne(PollMs);
            }
        }

        private static string Read() {
            try {
                return Clipboard.ContainsText() ? Clipboard.GetText() : null;
            } catch (Exception) {
                return null;
            }
        }

        private void Write(string text) {
            try {
                if (text.Length == 0) Clipboard.Clear(); else Clipboard.SetText(text);
                last = text;
            } catch (Exception) {
                // Another program holds the clipboard; the text is lost like any missed copy.
            }
        }
    }
}
