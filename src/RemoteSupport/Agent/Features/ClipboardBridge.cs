/*
 * Mirrors clipboard text between this desktop and the technician. One background STA thread writes
 * texts handed in by SetText and polls the local clipboard, raising LocalTextChanged when the text
 * differs from the last one seen or written. While a window is open, each clipboard call runs on
 * the UI thread: Mono's X11 driver answers a clipboard request through whichever thread pumps X
 * events next, so a call beside the UI thread's loop can fail on the UI thread. Whatever was on the
 * clipboard when the bridge started is taken as seen and never sent, and a text written here is not
 * echoed back. Texts over Protocol.MaxClipChars are not sent.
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
                return OnUiThread(() => Clipboard.ContainsText() ? Clipboard.GetText() : null);
            } catch (Exception) {
                return null;
            }
        }

        private void Write(string text) {
            try {
                OnUiThread(() => {
                    // A plain string, not SetText's DataObject: Mono marks the formats of a stored
                    // DataObject serializable, and then fails to read any later copy from a program
                    // that answers every format it is asked for.
                    if (text.Length == 0) Clipboard.Clear(); else Clipboard.SetDataObject(text);
                    return text;
                });
                last = text;
            } catch (Exception) {
                // Another program holds the clipboard; the text is lost like any missed copy.
            }
        }

        // Without an open window this thread is the only one that pumps X events.
        private static T OnUiThread<T>(Func<T> call) {
            FormCollection forms = Application.OpenForms;
            Form ui = forms.Count > 0 ? forms[0] : null;
            return ui != null && ui.InvokeRequired ? (T)ui.Invoke(call) : call();
        }
    }
}
