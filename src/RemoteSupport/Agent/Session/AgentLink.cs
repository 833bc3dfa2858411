/*
 * Keeps one relay connection alive for a support session, with every state change made by a single
 * worker thread that drains a queue of actions. Public calls and connection events post actions to
 * that queue. Inbound JSON is sorted on the connection's reader thread: heartbeat, quality, file
 * and clipboard frames are handled there, while control, explorer and chat frames are posted to
 * the worker. A welcome leads to technician choice, and an accepted request starts the capture
 * session, file transfer and clipboard, which StopSession tears down together. A closed socket
 * opens a 30-second loss window in which queue wait timeouts drive the redials, and EndLink is the
 * one terminal path, guarded so Ended is raised at most once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Session
{
    /// <summary>
    /// The agent's connection state machine, driven by a single worker thread.
    /// Control actions post to the queue; when the queue wait times out during a
    /// reconnect, the timer action runs on the same thread.
    /// </summary>
    internal sealed class AgentLink : IDisposable
    {
        // A dropped socket dials with at most the remaining reconnect window so
        // automatic recovery stays inside the 30-second disconnect grace.
        private const int InitialConnectTimeoutMs = 10000;
        /// <summary>
        /// Example: 22 s after the loss the remaining window is 8000 ms, so TryReconnect dials with
        /// 5000 ms; at 27 s it dials with 3000 ms.
        /// </summary>
        private const int ReconnectConnectTimeoutMs = 5000;

        // Dispose gives the state machine a short chance to get Bye onto the wire
        // before the socket is torn down, but must never stall the caller or hang an
        // adversarial server.
        private const int DisposeJoinMs = 1000;
        /// <summary>
        /// One budget shared by the receiver, sender and clipboard joins in StopSession, not a
        /// budget per feature; the deadline is taken before the session's Stop, so time spent there
        /// counts against it.
        /// </summary>
        private const int FeatureStopMs = 3000;
        /// <summary>
        /// StartPull retries a busy sender every PullBusyPollMs until this much time has passed,
        /// which is roughly 80 attempts at most.
        /// </summary>
        private const int PullBusyWaitMs = 2000;
        private const int PullBusyPollMs = 25;

        private readonly Uri server;
        private readonly ResumeInfo resume;
        /// <summary>
        /// Unbounded and drained by the worker alone, so actions run one at a time in the order
        /// they were posted.
        /// </summary>
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly CancellationTokenSource shutdownCts = new CancellationTokenSource();
        /// <summary>
        /// Monotonic time base for the loss window, redial times and stop deadlines; every
        /// comparison in the class uses its ElapsedMilliseconds, never wall-clock time.
        /// </summary>
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly object pullLock = new object();
        /// <summary>
        /// Ids of sends started by explorer pulls, so the sender's Completed handler can route them
        /// to fsHost instead of raising the user's FileSent or FileFailed.
        /// </summary>
        private readonly HashSet<uint> pullIds = new HashSet<uint>();
        private readonly FsHost fsHost;

        private Thread worker;
        /// <summary>
        /// Set through Interlocked.Exchange so that Start and Dispose run their bodies once, even
        /// when called from several threads.
        /// </summary>
        private int startedFlag;
        private int shutdownRequested;
        private int disposedFlag;

        /// <summary>
        /// These are read from reader threads and from caller threads (SendFile, SendChat,
        /// StartPull) while the worker replaces them; readers copy them to a local before use, so a
        /// concurrent StopSession can't null them mid-call.
        /// </summary>
        private volatile RelayConnection conn;
        private volatile SupportSession session;
        private volatile FileReceiver fileReceiver;
        private volatile FileSender fileSender;
        private volatile ClipboardBridge clipboard;
        /// <summary>
        /// The sender that is carrying the latest explorer pull, plus that pull's id; Progress from
        /// this sender is kept off the user's transfer display.
        /// </summary>
        private FileSender pullSender; // guarded by pullLock
        private uint pullId;           // guarded by pullLock
        /// <summary>
        /// Per thread: the sender's Completed handler reads and clears only a notice that Sent or
        /// Failed left on the same thread.
        /// </summary>
        [ThreadStatic] private static SendNotice pendingSendNotice;
        private readonly object qualityLock = new object();
        /// <summary>
        /// Latest quality frame, replayed into each new SupportSession so a restart begins with the
        /// current settings; cleared on welcome.
        /// </summary>
        private IDictionary<string, object> lastQuality; // guarded by qualityLock

        /// <summary>
        /// The fields from here through reconnectAtMs are read and written only by worker actions,
        /// which is why they need no lock or volatile.
        /// </summary>
        private LinkState state = LinkState.Idle;
        private bool ended;
        private string token;        // handoff secret; set from resume material or Welcome
        private bool consented;
        /// <summary>
        /// Volatile because GetResumeInfo reads it from caller threads.
        /// </summary>
        private volatile ResumeInfo handoffInfo;
        private int? pendingTechId;
        /// <summary>
        /// The technician whose request was cancelled while cancel replies are still outstanding;
        /// cleared once the last reply arrives.
        /// </summary>
        private int? cancelledTechId;
        private string pendingTechName = "";
        /// <summary>
        /// Count of cancel requests whose request_end reply has not yet come back.
        /// </summary>
        private int outstandingCancels;

        // Resume window bookkeeping. This single 30-second deadline covers both the
        // dial phase and the tech-present phase of one outage.
        private long lossStartMs;
        /// <summary>
        /// Backoff index for ReconnectPolicy; reset to 0 when a new loss starts or when the server
        /// confirms a resume.
        /// </summary>
        private int attempt;
        private long? reconnectAtMs; // next redial time; null when none is due

        /// <summary>
        /// Without resume material the link does a fresh Hello and a technician choice.
        /// </summary>
        public AgentLink(Uri server) : this(server, null) { }

        public AgentLink(Uri server, ResumeInfo resume)
        {
            this.server = server;
            if (resume != null)
            {
                // Copied so that later changes to the caller's ResumeInfo can't reach the worker.
                this.resume = new ResumeInfo
                {
                    Token = resume.Token,
                    TechName = resume.TechName ?? "",
                    TechOrg = ""
                };
                // The token goes into the first Hello so the server can rejoin the held session.
                token = this.resume.Token;
                // Treating the resume as already consented hides the technician picker, lets link
                // frames through, and lets link "restored" restart the session through
                // StartSession.
                consented = true;
                handoffInfo = this.resume;
            }
            // The explorer host sends its frames on whatever connection is live when it calls, and
            // starts pulls through the current file sender.
            fsHost = new FsHost(SendFsJson, StartPull);
            // The handler is copied to a local before the null check so that an unsubscribe in
            // between can't cause a null call.
            fsHost.OpenChanged += open => { var handler = FilesViewing; if (handler != null) handler(open); };
            fsHost.PullStarted += name => RaiseFilePulling(name);
            fsHost.PullEnded += () => RaiseFilePulling(null);
        }

        /// <summary>After the server relays the bounded technician list.</summary>
        public event Action<IList<TechEntry>> TechsChanged;

        /// <summary>
        /// A pending request resolved without connecting, or was lost with the
        /// connection ("link_lost").
        /// </summary>
        public event Action<string> RequestEnded;

        public event Action<LinkState> StateChanged;

        /// <summary>Technician identity for the current support request.</summary>
        public event Action<string, string> TechnicianChanged;

        /// <summary>Terminal; fires exactly once with the local end reason.</summary>
        public event Action<string> Ended;
        public event Action<string, string> FileReceived;
        public event Action<bool, string, int> FileProgress;
        public event Action<bool, string, string> FileFailed;
        public event Action<string> FileSent;
        public event Action<bool> FilesViewing;
        public event Action<string> FilePulling;
        public event Action<string> ChatReceived;

        /// <summary>Fires when the server confirms a resumed session.</summary>
        internal event Action Resumed;

        /// <summary>Fires with the resume token after each welcome.</summary>
        internal event Action<string> Welcomed;

        public void Start()
        {
            // InitialConnect is posted before the thread starts, so it is always the first action
            // the worker runs.
            if (Interlocked.Exchange(ref startedFlag, 1) == 1) return;
            worker = new Thread(WorkerLoop) { IsBackground = true, Name = "AgentLink" };
            Post(InitialConnect);
            worker.Start();
        }

        public void RequestTech(int techId, string name)
        {
            // Validation happens on the worker in OnRequestTech; a request made in the wrong state
            // is dropped silently.
            Post(() => OnRequestTech(techId, name));
        }

        public void CancelRequest()
        {
            Post(OnCancelRequest);
        }

        /// <summary>
        /// Sends a user-selected path. Execution is deliberately outside the worker queue:
        /// a large stream must never block control messages, quality changes, or shutdown.
        /// </summary>
        public void SendFile(string path)
        {
            // Do not marshal through the worker: sending a large file must not stall
            // messages, monitor changes, or shutdown. A null return means the background
            // sender accepted ownership and the terminal result remains authoritative.
            var fs = fileSender;
            // A null sender means no active session, which is reported at once as link_lost; any
            // non-null result from Send is an early refusal reported the same way.
            var early = fs == null ? "link_lost" : fs.Send(path);
            if (early != null)
            {
                var handler = FileFailed;
                if (handler != null) handler(true, SafeFileName(path), early);
            }
        }

        /// <summary>
        /// Sends normalized chat text and returns that exact payload for local rendering.
        /// Null when the session cannot carry chat right now.
        /// </summary>
        public string SendChat(string text)
        {
            // A null result from NormalizeChat means the text was rejected; the send happens on
            // the caller's thread, not the worker.
            var clean = Protocol.NormalizeChat(text);
            var c = conn;
            if (clean == null || c == null || session == null) return null;
            c.SendJson(Protocol.Chat(clean));
            return clean;
        }

        private static string SafeFileName(string path)
        {
            // On .NET Framework, GetFileName throws ArgumentException for paths with invalid
            // characters; the raw path is then shown instead.
            try { return Path.GetFileName(path); } catch (ArgumentException) { return path; }
        }

        /// <summary>Send Bye and end (remote support app shutting down / tray action).</summary>
        public void Shutdown(string byeReason)
        {
            // The flag is set before the action is posted, so a dial that fails because of this
            // cancellation neither ends the link as connect_failed nor schedules a retry.
            Interlocked.Exchange(ref shutdownRequested, 1);
            try
            {
                shutdownCts.Cancel();
            }
            catch (ObjectDisposedException) { }
            // EndLink is passed the reason as its Bye, so the server is told why the link closed.
            Post(() => EndLink(byeReason, byeReason));
        }

        /// <summary>Retained resume material, if a handoff is available.</summary>
        public ResumeInfo GetResumeInfo()
        {
            // Returns a copy, so callers can't change the retained material; the result is null
            // whenever consent has been cleared, and that includes after EndLink runs, so handoff
            // material must be read before the posted EndLink executes.
            var info = handoffInfo;
            return info == null
                ? null
                : new ResumeInfo { Token = info.Token, TechName = info.TechName, TechOrg = info.TechOrg };
        }

        /// <summary>
        /// Update handoff: end this instance locally WITHOUT a wire Bye so the
        /// server keeps the session half waiting and the relaunched build can resume.
        /// </summary>
        public void HandOff()
        {
            Interlocked.Exchange(ref shutdownRequested, 1);
            try
            {
                shutdownCts.Cancel();
            }
            catch (ObjectDisposedException) { }
            // A null Bye reason makes EndLink abort the socket instead of closing it.
            Post(() => EndLink("handoff", null));
        }

        /// <summary>Diagnostic/unit-test hook: abort the socket without posting a worker event.</summary>
        internal void DropConnectionForTest()
        {
            var c = conn;
            if (c != null) c.Abort();
        }

        public void Dispose()
        {
            // Only the first call does the teardown; the flags and cancellation match Shutdown and
            // HandOff, with a local reason of "disposed" and no Bye.
            if (Interlocked.Exchange(ref disposedFlag, 1) == 1) return;
            Interlocked.Exchange(ref shutdownRequested, 1);
            try
            {
                shutdownCts.Cancel();
            }
            catch (ObjectDisposedException) { }
            Post(() => EndLink("disposed", null));
            var local = worker;
            // A dispose raised from the worker itself, for example from an event handler, can't
            // join its own thread, so it returns and leaves the queue undisposed.
            if (ReferenceEquals(local, Thread.CurrentThread)) return;
            // If the worker doesn't exit in time, the queue and token source are left alive; the
            // worker's finally block still completes adding.
            if (local == null || local.Join(DisposeJoinMs))
            {
                // Dispose the queue only after the worker exits: while it is still
                // running (wedged transport teardown) it may still be processing the
                // Bye just posted, and an early teardown would throw from the worker.
                queue.Dispose();
                shutdownCts.Dispose();
            }
        }

        private bool IsShutdownRequested
        {
            get { return Volatile.Read(ref shutdownRequested) == 1; }
        }

        private void Post(Action action)
        {
            // After CompleteAdding, Add throws InvalidOperationException, so actions posted after
            // the worker has exited are dropped.
            try { queue.Add(action); }
            catch (InvalidOperationException) { }
        }

        // ------------------------------------------------------------ worker loop

        private void WorkerLoop()
        {
            try
            {
                while (!ended)
                {
                    Action action;
                    bool more;
                    try
                    {
                        // When the link is not reconnecting, NextWaitMs returns -1 and the wait is
                        // unbounded; otherwise the wait ends at the next redial or at the window's
                        // end.
                        more = queue.TryTake(out action, NextWaitMs());
                    }
                    catch (InvalidOperationException)
                    {
                        return; // queue disposed after a wedged-worker Dispose joined
                    }
                    // A wait timeout drives the reconnect timer.
                    Run(more ? action : OnTimer);
                }
            }
            finally
            {
                // Stop producers so Dispose's Join(DisposeJoinMs) guard has no large
                // backlog to fight. Dispose disposes the queue only after the worker
                // has actually exited; early teardown would throw InvalidOperation.
                try { queue.CompleteAdding(); } catch (ObjectDisposedException) { }
            }
        }

        /// <summary>
        /// Any exception from an action ends the link with agent_error; if that ending throws too,
        /// ended is still set so that the loop exits.
        /// </summary>
        private void Run(Action action)
        {
            try { action(); }
            catch (Exception)
            {
                try
                {
                    EndLink("agent_error", "agent_error");
                }
                catch (Exception)
                {
                    ended = true;
                }
            }
        }

        /// <summary>
        /// Example: loss at 10000, redial due at 12000, now 11000 gives a 1000 ms wait; with no
        /// redial scheduled the wait runs to 40000, and a past deadline gives 0, so the timer fires
        /// at once.
        /// </summary>
        private int NextWaitMs()
        {
            if (state != LinkState.Reconnecting) return -1;
            long deadline = lossStartMs + ReconnectPolicy.WindowMs;
            if (reconnectAtMs != null && reconnectAtMs.Value < deadline) deadline = reconnectAtMs.Value;
            return (int)Math.Max(0, Math.Min(int.MaxValue, deadline - clock.ElapsedMilliseconds));
        }

        private void OnTimer()
        {
            long now = clock.ElapsedMilliseconds;
            if (state != LinkState.Reconnecting) return;
            // The window is checked before the redial time, so expiry wins when both are due.
            if (now - lossStartMs >= ReconnectPolicy.WindowMs)
            {
                EndLink("link_lost", null);
                return;
            }
            if (reconnectAtMs != null && now >= reconnectAtMs.Value)
            {
                reconnectAtMs = null;
                TryReconnect();
            }
        }

        // ------------------------------------------------------------ connection

        private void InitialConnect()
        {
            string policyReason;
            // A refused server ends the link before any socket is created.
            if (!ServerPolicy.IsAllowed(server, AppInfo.AllowInsecureServer, out policyReason))
            {
                EndLink("server_policy", null);
                return;
            }

            if (resume != null)
            {
                ResumeConnect();
                return;
            }

            // Connecting is raised without being stored, so state stays Idle until the welcome; a
            // close before the welcome still starts a reconnect, because Idle is not Reconnecting.
            RaiseStateChanged(LinkState.Connecting);
            var c = NewConnection();
            try
            {
                // The first dial is not retried: any failure ends the link with connect_failed,
                // unless a shutdown is under way and its own posted EndLink supplies the reason.
                c.Connect(TimeSpan.FromMilliseconds(InitialConnectTimeoutMs), shutdownCts.Token);
            }
            catch (Exception)
            {
                DisposeQuietly(c);
                if (!IsShutdownRequested) EndLink("connect_failed", null);
                return;
            }
            // conn is set before the Hello is sent, so replies on this socket pass the
            // stale-socket checks.
            conn = c;
            SendHello(c);
        }

        /// <summary>
        /// Resume start: go straight to the reconnect dial/backoff/timeout policy with
        /// the retained token.
        /// </summary>
        private void ResumeConnect()
        {
            // Preserve the technician identity across the handoff.
            var handler = TechnicianChanged;
            // The resume copy always has an empty TechOrg, so an empty org is passed here as well.
            if (handler != null) handler(resume.TechName, "");
            lossStartMs = clock.ElapsedMilliseconds;
            attempt = 0;
            // Pass through Reconnecting before dialing so the loss window applies
            // to the first dial.
            SetState(LinkState.Reconnecting);
            // When this first dial fails, the same backoff and window apply as for any lost link.
            TryReconnect();
        }

        private RelayConnection NewConnection()
        {
            // Each handler captures c, so events can be compared against the live conn, and events
            // from a replaced socket are ignored; Closed is always handled on the worker.
            var c = new RelayConnection(server, null);
            c.JsonReceived += msg => OnJson(c, msg);
            c.BinaryReceived += data => OnBinary(c, data);
            c.Closed += reason => Post(() => OnConnectionClosed(c, reason));
            return c;
        }

        private void SendHello(RelayConnection c)
        {
            // token is null on a first connect and holds the retained or welcomed token on later
            // dials.
            c.SendJson(Protocol.Hello(
                System.Environment.MachineName,
                OsDescription(),
                AppInfo.Version,
                MonitorEnumerator.GetMonitors(),
                token));
        }

        private static string OsDescription()
        {
            return System.Environment.OSVersion.VersionString
                + (System.Environment.Is64BitOperatingSystem ? " x64" : " x86");
        }

        // ------------------------------------------------------------ inbound handling

        private void OnJson(RelayConnection c, IDictionary<string, object> msg)
        {
            // This runs on the connection's receive thread; frames from any socket other than the
            // current one are discarded.
            if (!ReferenceEquals(c, conn)) return; // stale socket
            string type = (string)msg["t"];
            switch (type)
            {
                case "hb":
                    return;
                // A welcome starts a fresh session; drop the retained quality snapshot.
                case "welcome":
                    // Clearing on the reader thread before posting keeps the order: a quality
                    // frame that arrives after this welcome is retained, and one from before is
                    // not.
                    lock (qualityLock) { lastQuality = null; }
                    Post(() => OnControl(c, msg));
                    return;
                case "quality":
                    // Under qualityLock, a frame either reaches the current session directly or is
                    // replayed by StartSession's install step, so neither path can miss it.
                    lock (qualityLock)
                    {
                        lastQuality = msg;
                        var s0 = session;
                        if (s0 != null) s0.HandleMessage(msg);
                    }
                    return;
                case "resumed":
                case "techs":
                case "request_end":
                case "accepted":
                case "link":
                case "bye":
                    Post(() => OnControl(c, msg));
                    return;
                case "file_begin":
                    // Handled on the reader thread so transfers never wait in the control
                    // queue; the receiver's lifetime stays owned by the worker.
                    var handler = fileReceiver;
                    if (handler != null) handler.OnBegin(msg);
                    return;
                case "file_end":
                    uint endId;
                    if (!Protocol.TryGetUInt32(msg, "id", out endId)) return;
                    // Ids owned by the agent side belong to its own outgoing sends, so their end
                    // frames go to the sender; all other ids go to the receiver.
                    if (FileIds.Owns(FileSide.Agent, endId))
                    {
                        var sender = fileSender;
                        if (sender != null) sender.OnFileEnd(endId, msg);
                    }
                    else
                    {
                        var receiver = fileReceiver;
                        if (receiver != null) receiver.OnEnd(endId, msg);
                    }
                    return;
                case "fs_open":
                case "fs_pull":
                case "fs_close":
                case "fs_req":
                    // Explorer frames are posted so that fsHost sees them in order on the worker,
                    // together with session changes.
                    Post(() => OnFs(c, msg));
                    return;
                case "clip":
                    // Local clipboard write goes straight to the bridge, not through
                    // the worker (no link state changes). Null/oversized is a silent drop.
                    var cb = clipboard;
                    string clipText = Str(msg, "text");
                    // Text longer than 1,000,000 characters is dropped rather than written to the
                    // local clipboard.
                    if (cb != null && clipText != null && clipText.Length <= Protocol.MaxClipChars)
                    {
                        cb.SetText(clipText);
                    }
                    return;
                case "chat":
                    // Normalization happens here on the reader thread; whether a session still
                    // exists is checked later on the worker in OnChat.
                    var chatText = Protocol.NormalizeChat(Str(msg, "text"));
                    if (chatText != null) Post(() => OnChat(c, chatText));
                    return;
            }
            // Any other type goes to the active session, if there is one, and is dropped
            // otherwise.
            var s = session;
            if (s != null) s.HandleMessage(msg);
        }

        private void OnBinary(RelayConnection c, byte[] data)
        {
            if (!ReferenceEquals(c, conn)) return;  // stale socket: never touch the live session
            // Only frames whose first byte is 3 are treated as file chunks; empty frames and all
            // others are dropped.
            if (data.Length == 0 || data[0] != FileChunk.Type) return;
            var receiver = fileReceiver;
            if (receiver != null) receiver.OnChunk(data);
        }

        /// <summary>
        /// File explorer handler. Validation lives in FsHost; this shell only routes frames.
        /// </summary>
        private void OnFs(RelayConnection c, IDictionary<string, object> msg)
        {
            // The staleness check is repeated because the socket may have been replaced between
            // posting and running.
            if (ended || !ReferenceEquals(c, conn)) return;
            switch ((string)msg["t"])
            {
                case "fs_open":
                    // An open request is honored only while a session is running; close, request
                    // and pull frames go to fsHost regardless.
                    if (session != null) fsHost.OnOpen();
                    return;
                case "fs_close":
                    fsHost.OnClose();
                    return;
                case "fs_req":
                    fsHost.OnRequest(msg);
                    return;
                case "fs_pull":
                    fsHost.OnPull(msg);
                    return;
            }
        }

        /// <summary>Sends explorer control frames on the live connection.</summary>
        private void SendFsJson(string json)
        {
            var c = conn;
            if (c != null) c.SendJson(json);
        }

        /// <summary>
        /// Starts a pull requested by the explorer. The new id is registered in
        /// pullIds before the completion can run; a busy sender is retried briefly.
        /// </summary>
        private string StartPull(string path, FileStream file, int rid, out uint id)
        {
            // Any sleep between retries blocks the calling thread, for up to PullBusyWaitMs in
            // total.
            id = 0;
            long busyDeadline = clock.ElapsedMilliseconds + PullBusyWaitMs;
            var current = fileSender;
            while (true)
            {
                // Stops when StopSession has cleared or replaced the sender between attempts, so a
                // pull never starts on a torn-down sender.
                if (current == null || !ReferenceEquals(fileSender, current)) return "link_lost";
                string result;
                lock (pullLock)
                {
                    // Send and the id registration happen under pullLock, which the Completed
                    // handler also takes, so a fast completion can't look up the id before it is
                    // added.
                    result = current.Send(path, file, new Dictionary<string, object>
                    {
                        { "path", path }, { "rid", rid }
                    }, out id);
                    if (result == null)
                    {
                        pullIds.Add(id);
                        // Remember the sender carrying this pull so its progress
                        // stays off the user's transfer display.
                        pullSender = current;
                        pullId = id;
                    }
                }
                // Returns on success, on any error other than busy, or once the busy deadline has
                // passed.
                if (result != "busy" || clock.ElapsedMilliseconds >= busyDeadline) return result;
                Thread.Sleep(PullBusyPollMs);
            }
        }

        /// <summary>True while fs is carrying an explorer pull.</summary>
        private bool IsPulling(FileSender fs)
        {
            lock (pullLock) { return ReferenceEquals(pullSender, fs); }
        }

        private void RaiseFilePulling(string name)
        {
            var handler = FilePulling;
            if (handler != null) handler(name);
        }

        private void OnChat(RelayConnection c, string text)
        {
            // Chat is shown only while the same socket is live and a session exists, so late
            // frames after a stop are dropped.
            if (ended || !ReferenceEquals(c, conn) || session == null) return;
            var h = ChatReceived;
            if (h != null) h(text);
        }

        private void OnControl(RelayConnection c, IDictionary<string, object> msg)
        {
            // Every control frame is checked again on the worker, so a frame queued before a
            // reconnect can't act on the new link.
            if (ended || !ReferenceEquals(c, conn)) return;
            switch ((string)msg["t"])
            {
                case "resumed":
                    // A confirmed resume restarts the backoff schedule from its first delay.
                    attempt = 0;
                    var resumedHandler = Resumed;
                    if (resumedHandler != null) resumedHandler();
                    break;
                case "welcome":
                    OnWelcome(msg);
                    break;
                case "techs":
                    // Once the user has consented, technician lists are ignored, so the picker
                    // can't reappear over a running session.
                    if (consented) break; // no picker once consented
                    var techsHandler = TechsChanged;
                    if (techsHandler != null) techsHandler(Protocol.ParseTechs(msg));
                    break;
                case "request_end":
                    OnRequestEnd(Str(msg, "reason") ?? "");
                    break;
                case "accepted":
                    OnAccepted(msg);
                    break;
                case "link":
                    // Link frames are ignored before consent. "lost" stops the features but keeps
                    // the relay socket, and "restored" rebuilds them through StartSession.
                    if (!consented) break;
                    string linkState = Str(msg, "state");
                    if (linkState == "lost")
                    {
                        StopSession();
                        SetState(LinkState.PeerLost);
                    }
                    else if (linkState == "restored")
                    {
                        StartSession();
                    }
                    break;
                case "bye":
                    // resume_failed ends locally as a lost link.
                    string byeReason = Str(msg, "reason") ?? "peer_closed";
                    // Any other Bye reason, and "peer_closed" when none is given, becomes the
                    // local end reason, and the socket is aborted without a Bye of its own.
                    EndLink(byeReason == "resume_failed" ? "link_lost" : byeReason, null);
                    break;
            }
        }

        private void OnWelcome(IDictionary<string, object> msg)
        {
            string newToken = Str(msg, "token");
            // An empty or missing token keeps the previous one.
            if (!string.IsNullOrEmpty(newToken)) token = newToken;
            StopSession(); // idempotent; covers a re-welcome mid-session
            // A welcome means the server began a new session, so the user must choose and be
            // accepted again; retained handoff material is dropped.
            ClearConsent();
            bool requestPending = pendingTechId != null;
            pendingTechId = null;
            pendingTechName = "";
            cancelledTechId = null;
            outstandingCancels = 0;
            var welcomedHandler = Welcomed;
            // Fires only when some token is known, either new or retained.
            if (welcomedHandler != null && token != null) welcomedHandler(token);
            SetState(LinkState.ChoosingTech);
            if (requestPending)
            {
                // The wait ended with the dead socket; re-enable the picker.
                var handler = RequestEnded;
                if (handler != null) handler("link_lost");
            }
        }

        private void OnRequestTech(int techId, string name)
        {
            var c = conn;
            // A request is sent only from ChoosingTech on a live socket before consent; anything
            // else is dropped without a reply.
            if (ended || c == null || IsShutdownRequested || consented || state != LinkState.ChoosingTech) return;
            c.SendJson(Protocol.Request(techId));
            pendingTechId = techId;
            pendingTechName = name ?? "";
            SetState(LinkState.RequestPending);
        }

        private void OnCancelRequest()
        {
            if (ended || pendingTechId == null) return;
            cancelledTechId = pendingTechId;
            pendingTechId = null;
            pendingTechName = "";
            var c = conn;
            // The cancel goes on the wire only while the state is still RequestPending; otherwise
            // only the local intent changes.
            if (c != null && state == LinkState.RequestPending)
            {
                c.SendJson(Protocol.CancelRequest());
                // The server can accept before the cancel reaches it. Keep the
                // intent and ignore exactly that number of cancel replies.
                outstandingCancels++;
                SetState(LinkState.ChoosingTech);
            }
        }

        private void OnRequestEnd(string reason)
        {
            // AgentLinkRules decides from whether a request is pending, the count of outstanding
            // cancels and the reason; a stale reply changes nothing.
            switch (AgentLinkRules.OnRequestEnd(pendingTechId != null, outstandingCancels, reason))
            {
                case RequestEndDecision.IgnoreStale:
                    return;
                case RequestEndDecision.CancelReply:
                    outstandingCancels--;
                    if (outstandingCancels == 0) cancelledTechId = null;
                    return;
                // A genuine end of the request resets to ChoosingTech and lets the UI show the
                // reason.
                default:
                    pendingTechId = null;
                    pendingTechName = "";
                    SetState(LinkState.ChoosingTech);
                    var handler = RequestEnded;
                    if (handler != null) handler(reason);
                    return;
            }
        }

        private void OnAccepted(IDictionary<string, object> msg)
        {
            long techNumber;
            // The technician number must fit in an int; a malformed accept ends the link before
            // consent and is ignored after consent.
            if (!Protocol.TryGetInt64(msg, "tech", out techNumber)
                || techNumber < int.MinValue || techNumber > int.MaxValue)
            {
                if (!consented) EndLink("agent_error", "agent_error");
                return;
            }
            int tech = (int)techNumber;
            // While cancel replies are outstanding, the pending id is hidden from the rules, so an
            // accept that raced the cancel is judged against cancelledTechId.
            switch (AgentLinkRules.OnAccepted(consented, outstandingCancels > 0 ? null : pendingTechId, cancelledTechId, tech))
            {
                case AcceptDecision.Ignore:
                    return;
                case AcceptDecision.Start:
                    string name = Str(msg, "name");
                    // Falls back to the name stored at request time when the frame carries none.
                    if (string.IsNullOrEmpty(name)) name = pendingTechName;
                    pendingTechId = null;
                    pendingTechName = "";
                    consented = true;
                    // Handoff material is kept only when a token is known, because a resume can't
                    // work without one.
                    if (!string.IsNullOrEmpty(token))
                    {
                        handoffInfo = new ResumeInfo { Token = token, TechName = name, TechOrg = "" };
                    }
                    var handler = TechnicianChanged;
                    // The wire has no org member. Empty clears any stale retained org.
                    if (handler != null) handler(name, "");
                    StartSession();
                    break;
                case AcceptDecision.EndCustomer:
                    EndLink("customer", "customer");
                    break;
                case AcceptDecision.EndError:
                    EndLink("agent_error", "agent_error");
                    break;
            }
        }

        private void ClearConsent()
        {
            consented = false;
            handoffInfo = null;
        }

        // ------------------------------------------------------------ session objects

        private void StartSession()
        {
            // The guard refuses to start without consent or a live socket; StopSession first makes
            // a restart after link "restored" replace all old feature objects.
            var c = conn;
            if (ended || c == null || IsShutdownRequested || !consented) return;
            StopSession();
            var s = new SupportSession(c);
            // The fault is handled on the worker and only if s is still the current session, so a
            // fault from a replaced session is ignored.
            s.Faulted += reason => Post(() => OnSessionFaulted(s));
            // Install and replay happen under qualityLock, so a quality frame arriving now is
            // either replayed here or forwarded to s directly, never both or neither.
            lock (qualityLock)
            {
                session = s;
                var q = lastQuality;
                if (q != null) s.HandleMessage(q);
            }
            try
            {
                // If capture fails to start, no file or clipboard feature is started.
                s.Start();
            }
            catch (Exception)
            {
                // A capture surface that cannot start ends the session as no_monitor.
                EndLink("no_monitor", "no_monitor");
                return;
            }
            // File transfer and clipboard start only after capture is running, and Active is set
            // last, so the state reports Active only when everything has started.
            StartFileTransfer(c);
            StartClipboard(c);
            SetState(LinkState.Active);
        }

        private void OnSessionFaulted(SupportSession s)
        {
            if (ended || !ReferenceEquals(s, session)) return;
            EndLink("agent_error", "agent_error");
        }

        /// <summary>
        /// The fields are nulled first, so reader threads and SendFile see no session before
        /// anything stops; all stop requests go out before any join, so the features wind down in
        /// parallel under one deadline.
        /// </summary>
        private void StopSession()
        {
            var s = session;
            session = null;
            var receiver = fileReceiver;
            fileReceiver = null;
            var sender = fileSender;
            fileSender = null;
            var cb = clipboard;
            clipboard = null;
            fsHost.Reset();
            if (receiver != null) receiver.RequestStop();
            if (sender != null) sender.RequestStop();
            if (cb != null) cb.RequestStop();
            long deadline = clock.ElapsedMilliseconds + FeatureStopMs;
            if (s != null) s.Stop();
            if (receiver != null) receiver.Join(RemainingMs(deadline));
            if (sender != null) sender.Join(RemainingMs(deadline));
            if (cb != null) cb.Join(RemainingMs(deadline));
        }

        private int RemainingMs(long deadline)
        {
            // Clamped at 0, so features joined after the deadline get a zero-length wait instead
            // of a negative one.
            return (int)Math.Max(0, deadline - clock.ElapsedMilliseconds);
        }

        private void StartClipboard(RelayConnection c)
        {
            var cb = new ClipboardBridge();
            cb.LocalTextChanged += text =>
            {
                // Local changes are forwarded only while this bridge and socket are still the
                // current ones, so a stopped bridge can't send on a new link.
                if (ReferenceEquals(clipboard, cb) && ReferenceEquals(conn, c))
                    c.SendJson(Protocol.Clip(text));
            };
            clipboard = cb;
            cb.Start();
        }

        private void StartFileTransfer(RelayConnection c)
        {
            // Shared by the closures below: the target callback sets it when an offer carries a
            // Path, and user-facing failures are suppressed while it is set; Offered and Completed
            // clear it.
            bool explorerOffer = false;
            var receiver = new FileReceiver(c, FileSide.Agent, offer =>
            {
                explorerOffer = offer.Path != null;
                return FileTargets.ForAgent(offer);
            });
            receiver.Offered += offer => explorerOffer = false;
            receiver.Completed += (id, path, reason) => explorerOffer = false;
            receiver.Progress += (name, p) => RaiseFileProgress(false, name, p);
            receiver.Failed += (name, reason) => { if (!explorerOffer) RaiseFileFailed(false, name, reason); };
            receiver.Received += (name, path) =>
            { var h = FileReceived; if (h != null) h(name, path); };
            var fs = new FileSender(c, FileSide.Agent);
            // Progress from a sender that is carrying an explorer pull stays off the user's
            // transfer display.
            fs.Progress += (name, p) => { if (!IsPulling(fs)) RaiseFileProgress(true, name, p); };
            fs.Sent += (name) => pendingSendNotice = new SendNotice { Name = name };
            fs.Failed += (name, reason) => pendingSendNotice = new SendNotice { Name = name, Reason = reason };
            // A pull completion goes to fsHost and nothing else; a user send reports FileSent or
            // FileFailed from the notice left on this thread, and nothing at all if no notice
            // exists.
            fs.Completed += (id, reason) =>
            {
                var notice = pendingSendNotice; pendingSendNotice = null;
                bool ownsPull;
                lock (pullLock)
                {
                    ownsPull = pullIds.Remove(id);
                    // pullSender is cleared only when this completion matches the latest pull id,
                    // so a newer pull on the same sender keeps its progress hidden.
                    if (ReferenceEquals(pullSender, fs) && pullId == id) pullSender = null;
                }
                if (ownsPull) { fsHost.OnPullCompleted(id); return; }
                if (notice == null) return;
                if (notice.Reason != null) RaiseFileFailed(true, notice.Name, notice.Reason);
                else { var h = FileSent; if (h != null) h(notice.Name); }
            };
            // The features are published only after all handlers are attached and the receiver has
            // started, so readers never see a half-wired pair.
            receiver.Start(); fileReceiver = receiver; fileSender = fs;
        }

        /// <summary>Reports transfer progress with its direction and file name.</summary>
        private void RaiseFileProgress(bool outgoing, string name, int percent)
        { var h = FileProgress; if (h != null) h(outgoing, name, percent); }

        /// <summary>Unmodified wire reason; UI localizes only reason.</summary>
        private void RaiseFileFailed(bool outgoing, string name, string reason)
        { var h = FileFailed; if (h != null) h(outgoing, name, reason); }

        /// <summary>Outcome of the last send on this thread, reported on completion.</summary>
        private sealed class SendNotice
        {
            public string Name;
            public string Reason;
        }

        // ------------------------------------------------------------ loss / resume

        private void OnConnectionClosed(RelayConnection c, string reason)
        {
            // A Close from a replaced socket is disposed and ignored, so it can't tear down the
            // live link; after the end, a Close from the current socket is ignored as well.
            if (ended || !ReferenceEquals(c, conn))
            {
                // Stale socket: a replacement may have won while Close was pending.
                if (!ReferenceEquals(c, conn)) DisposeQuietly(c);
                return;
            }
            // conn is cleared before StopSession, so sends from other threads find no connection
            // while the features stop.
            conn = null;
            StopSession();
            DisposeQuietly(c);
            // Pending cancel replies die with the socket.
            outstandingCancels = 0;

            // The posted EndLink of Shutdown, HandOff or Dispose finishes the link; no redial
            // starts.
            if (IsShutdownRequested)
            {
                // Shutdown is in progress; no retry.
                return;
            }

            // Example: a loss at t=50000 sets lossStartMs to 50000 and attempt to 0; if the
            // redialed socket then dies, attempt becomes 1 and the same window is kept.
            if (state != LinkState.Reconnecting)
            {
                lossStartMs = clock.ElapsedMilliseconds;
                attempt = 0;
                SetState(LinkState.Reconnecting);
            }
            else
            {
                // The retry socket died: advance the schedule and keep one
                // loss timeline.
                attempt++;
            }
            ScheduleReconnect();
        }

        private void ScheduleReconnect()
        {
            long now = clock.ElapsedMilliseconds;
            // ReconnectPolicy receives the time elapsed since the loss and the attempt number; a
            // null result means no further dial is allowed, and the link ends as lost.
            int? next = ReconnectPolicy.NextDelayMs(now - lossStartMs, attempt);
            if (next == null)
            {
                EndLink("link_lost", null);
                return;
            }
            // The worker's queue wait, via NextWaitMs, wakes at this time and OnTimer dials.
            reconnectAtMs = now + next.Value;
        }

        private void TryReconnect()
        {
            if (IsShutdownRequested) return;
            // Example: loss at 10000 and now 34000 leave 6000 ms, so the dial timeout becomes
            // 5000; at 40000 nothing remains and the link ends.
            long remaining = ReconnectPolicy.WindowMs - (clock.ElapsedMilliseconds - lossStartMs);
            if (remaining <= 0)
            {
                EndLink("link_lost", null);
                return;
            }
            var c = NewConnection();
            try
            {
                // Cap each dial at the reconnect timeout and never past the loss window.
                c.Connect(TimeSpan.FromMilliseconds(Math.Min(ReconnectConnectTimeoutMs, remaining)), shutdownCts.Token);
            }
            catch (Exception)
            {
                DisposeQuietly(c);
                if (IsShutdownRequested) return;
                // A failed dial advances the backoff within the same loss window.
                attempt++;
                ScheduleReconnect();
                return;
            }
            conn = c;
            SendHello(c);
        }

        private void EndLink(string endedReason, string byeReason)
        {
            if (ended) return;
            // ended is set first, so nested calls, such as one from an Ended handler or a fault
            // posted during StopSession, return immediately.
            ended = true;
            // Clears handoff material, so GetResumeInfo returns null from here on.
            ClearConsent();
            // Clearing the redial time stops OnTimer from dialing after the end.
            reconnectAtMs = null;
            StopSession();
            fsHost.Dispose();
            var c = conn;
            conn = null;
            if (c != null)
            {
                // The local reason is already decided; a later Closed from this
                // socket is ignored as stale.
                try
                {
                    // A Bye reason closes with that reason on the wire; without one the socket is
                    // aborted, which lets the server keep the session for a resume.
                    if (byeReason != null) c.Close(byeReason);
                    else c.Abort();
                }
                catch (Exception) { }
                DisposeQuietly(c);
            }
            // The handler runs on the worker after teardown, so subscribers see a fully stopped
            // link.
            var handler = Ended;
            if (handler != null) handler(endedReason);
        }

        private void SetState(LinkState next)
        {
            // Repeated transitions to the same state raise no event.
            if (state == next) return;
            state = next;
            RaiseStateChanged(next);
        }

        private void RaiseStateChanged(LinkState s)
        {
            var handler = StateChanged;
            if (handler != null) handler(s);
        }

        private static void DisposeQuietly(RelayConnection c)
        {
            try { c.Dispose(); } catch (Exception) { }
        }

        private static string Str(IDictionary<string, object> msg, string key)
        {
            object v;
            // A key that is missing or holds a non-string value yields null.
            return msg.TryGetValue(key, out v) ? v as string : null;
        }
    }
}
