/*
 * Runs the capture side of one accepted support session on a relay connection. Start lists the
 * monitors (sent as a monitors message), streams the primary one through a ScreenStreamer, sends
 * the arrow cursor's shape (0x02, CursorBitmap) and starts a cursor thread that sends the cursor
 * position relative to the shown monitor.
 * HandleMessage takes the technician's frames: quality (fps/kbps/original, kept for a later
 * streamer), keyframe, monitor (switch by id) and input (InputController). Stop ends the
 * streamer and cursor thread and lifts held input. A streamer fault is raised once as Faulted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Input;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Session
{
    /// <summary>
    /// sync guards monitors, active, streamer, the quality fields and stopped, which are shared by
    /// HandleMessage's caller, Stop and the cursor thread.
    /// </summary>
    internal sealed class SupportSession
    {
        /// <summary>
        /// At most 20 position messages a second, and only when something changed.
        /// </summary>
        private const int CursorPollMs = 50;

        private readonly RelayConnection conn;
        private readonly object sync = new object();
        private readonly InputController input = new InputController();
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private MonitorInfo[] monitors = new MonitorInfo[0];
        private MonitorInfo active;
        private ScreenStreamer streamer;
        private Thread cursorThread;
        /// <summary>
        /// These defaults apply to the first streamer. A quality message overwrites them, and every
        /// later streamer starts from the latest values.
        /// </summary>
        private int fps = 15, kbps = 2000;
        private bool original;
        private bool stopped;

        public SupportSession(RelayConnection conn)
        {
            this.conn = conn ?? throw new ArgumentNullException("conn");
        }

        public event Action<string> Faulted;

        public void Start()
        {
            MonitorInfo[] list = MonitorEnumerator.GetMonitors();
            MonitorInfo first = PickMonitor(list, null);
            // PickMonitor without an id returns null only for an empty list, so Start fails here
            // before anything is sent.
            if (first == null) throw new InvalidOperationException("no monitor");
            lock (sync)
            {
                monitors = list;
                StartStreamer(first);
            }
            byte[] png = CursorBitmap.Shape(Cursors.Arrow, out _, out _);
            conn.SendBinary(Protocol.EncodeCursorShape(Cursors.Arrow.HotSpot.X, Cursors.Arrow.HotSpot.Y, png));
            // The cursor thread starts after StartStreamer has set active, so its first read of
            // active finds a monitor.
            cursorThread = new Thread(CursorLoop) { IsBackground = true, Name = "Cursor" };
            cursorThread.Start();
        }

        /// <summary>The monitor with the given id, or null if none matches; without an id, the primary, else the first.</summary>
        internal static MonitorInfo PickMonitor(IList<MonitorInfo> list, int? id)
        {
            MonitorInfo pick = null;
            foreach (MonitorInfo m in list)
            {
                if (id != null && m.Id == id.Value) return m;
                // Example: for [A non-primary, B primary] with no id, pick goes A then B. A
                // primary replaces only a non-primary pick, so the first primary wins.
                if (pick == null || (m.Primary && !pick.Primary)) pick = m;
            }
            // An id that matches nothing returns null, even though a fallback pick was found.
            return id == null ? pick : null;
        }

        // Caller holds sync.
        private void StartStreamer(MonitorInfo m)
        {
            // The old streamer is stopped before the new one is built, so only one streams at a
            // time.
            if (streamer != null) streamer.Stop();
            active = m;
            var s = new ScreenStreamer(conn, m);
            // The Faulted handler is read when the fault happens, so subscribers added after Start
            // still receive it.
            s.Faulted += reason => { var h = Faulted; if (h != null) h(reason); };
            s.SecureChanged += secure => conn.SendJson(Protocol.Status(secure ? "secure" : "active"));
            s.ApplyQuality(fps, kbps, original);
            streamer = s;
            // The monitors message naming the new active id is queued before s.Start is called.
            conn.SendJson(Protocol.Monitors(m.Id, monitors));
            s.Start();
        }

        public void HandleMessage(IDictionary<string, object> msg)
        {
            string t = msg["t"] as string;
            long v;
            lock (sync)
            {
                // After Stop, every message is ignored.
                if (stopped) return;
                switch (t)
                {
                    case "quality":
                        // Clamped so that, for example, fps 0 becomes 1 and 5000 becomes 1000.
                        // kbps is held to 1..1000000.
                        if (Protocol.TryGetInt64(msg, "fps", out v)) fps = (int)Math.Max(1, Math.Min(1000, v));
                        if (Protocol.TryGetInt64(msg, "kbps", out v)) kbps = (int)Math.Max(1, Math.Min(1000000, v));
                        object o;
                        // original changes only when it arrives as a JSON boolean. Any other type
                        // keeps the previous value.
                        if (msg.TryGetValue("original", out o) && o is bool) original = (bool)o;
                        if (streamer != null) streamer.ApplyQuality(fps, kbps, original);
                        return;
                    case "keyframe":
                        if (streamer != null) streamer.RequestKeyFrame();
                        return;
                    case "monitor":
                        if (!Protocol.TryGetInt64(msg, "id", out v) || streamer == null) return;
                        // The id is clamped before the cast so it cannot wrap. For example,
                        // 4294967297 becomes int.MaxValue, not 1.
                        MonitorInfo m = PickMonitor(monitors, (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v)));
                        // Picking the monitor already shown does nothing, so it does not restart
                        // the streamer.
                        if (m != null && m != active) StartStreamer(m);
                        return;
                    case "input":
                        InputCommand cmd;
                        // Input runs under sync against the active monitor, so a monitor switch
                        // cannot land in the middle of a command.
                        if (active != null && InputCommand.TryParse(msg, out cmd)) input.Execute(cmd, active);
                        return;
                }
            }
        }

        public void Stop()
        {
            ScreenStreamer s;
            lock (sync)
            {
                if (stopped) return;
                stopped = true;
                s = streamer;
                // The streamer is stopped outside the lock, so the cursor thread's lock on sync is
                // not held up by it.
                streamer = null;
            }
            stopEvent.Set();
            if (s != null) s.Stop();
            // The join is skipped when Stop runs on the cursor thread itself, and the wait is
            // capped at one second.
            if (cursorThread != null && cursorThread != Thread.CurrentThread) cursorThread.Join(1000);
            // Held input is released last. A failure there is swallowed so Stop always finishes.
            try { input.ReleaseAll(); } catch (Exception) { }
        }

        private void CursorLoop()
        {
            // The int.MinValue start values force the first poll to send.
            int lastX = int.MinValue, lastY = int.MinValue;
            bool lastVisible = false;
            while (!stopEvent.WaitOne(CursorPollMs))
            {
                try
                {
                    MonitorInfo m;
                    lock (sync) { m = active; }
                    var p = Cursor.Position;
                    // Example: for a monitor at X=1920 with width 1920, a cursor at 1800 gives
                    // x=-120, so visible is false.
                    int x = p.X - m.X, y = p.Y - m.Y;
                    bool visible = x >= 0 && y >= 0 && x < m.Width && y < m.Height;
                    if (x == lastX && y == lastY && visible == lastVisible) continue;
                    lastX = x; lastY = y; lastVisible = visible;
                    // Leaving the monitor also sends a message, with visible false.
                    conn.SendJson(Protocol.Cursor(x, y, visible));
                }
                catch (Exception) { }
            }
        }
    }
}
