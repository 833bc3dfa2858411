/*
 * Streams one monitor as H.264 video over a RelayConnection using a capture thread and an encode
 * thread that meet at a single pending slot guarded by gate. The capture thread paces itself to
 * targetFps, grabs from a capturer whose Kind is checked for "dxgi" or "gdi", converts each frame
 * to NV12 in a pooled buffer and replaces pending. The encode thread takes pending, feeds the
 * encoder and sends every encoded frame. Failures rebuild the capturer with backoff and fall back
 * to GDI, and CaptureHealth turns sustained failure into SecureChanged events. Start runs once,
 * and Stop or Dispose signals both threads and joins them within one shared deadline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Encode;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Session
{
    internal sealed class ScreenStreamer : IDisposable
    {
        const int DefaultFps = 15;
        const int DefaultKbps = 2000;
        const int MinFps = 5;
        const int MaxFps = 30;
        /// <summary>
        /// Longest wait given to a non-GDI Acquire. GDI capturers are polled with 0 instead.
        /// </summary>
        const int AcquireTimeoutMs = 100;
        /// <summary>
        /// The encode thread's bitrate-tick period.
        /// </summary>
        const int TickMs = 500;
        const int RecreateBackoffMs = 200;
        /// <summary>
        /// Once the failure count passed to Recreate reaches this, only GDI capturers are built.
        /// </summary>
        const int MaxRecreateFailures = 3;
        const int DxgiRetryMs = 3000;
        /// <summary>
        /// The capture thread's delay before it pushes a fallback GDI image after a start or
        /// capturer switch.
        /// </summary>
        const int FirstFrameFallbackMs = 500;
        const int JoinTimeoutMs = 3000;
        /// <summary>
        /// Cap on pooled NV12 buffers. A buffer returned beyond this cap is left to the garbage
        /// collector.
        /// </summary>
        const int MaxFreeBuffers = 2;

        sealed class Nv12Frame
        {
            /// <summary>
            /// Holds width*height*3/2 bytes, the NV12 layout of a full luma plane plus interleaved
            /// half-resolution chroma. For example, 1920x1080 gives 3,110,400 bytes.
            /// </summary>
            public byte[] Data;
            public int Width, Height;
            public long TimestampUs;
        }

        private readonly RelayConnection conn;
        private readonly MonitorInfo monitor;
        /// <summary>
        /// Byte tag put on every video message. It comes from the construction-time monitor, and
        /// RefreshMonitor does not change it.
        /// </summary>
        private readonly byte monitorId;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Also serves as the condition object the encode thread waits on. ReturnFree expects its
        /// caller to already hold it.
        /// </summary>
        private readonly object gate = new object();       // Monitor: sincronización buffer + flags
        private readonly List<Nv12Frame> free = new List<Nv12Frame>();
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Serializes every use of bitrate, which ApplyQuality, the capture thread and the encode
        /// thread all touch.
        /// </summary>
        private readonly object rateLock = new object();
        private readonly BitrateController bitrate = new BitrateController(DefaultKbps);
        /// <summary>
        /// Single slot holding the newest converted frame the encode thread has not yet taken.
        /// </summary>
        private Nv12Frame pending;
        private bool stopping;
        private int targetFps = DefaultFps;
        private int original;                              // 0/1
        private int keyFrameRequest;                       // 0/1
        private int pendingKbps;                           // 0 = ninguno
        /// <summary>
        /// One-shot flags flipped with Interlocked.Exchange, so Start, Stop and fault reporting
        /// each take effect once.
        /// </summary>
        private int started, stopped, faulted;
        /// <summary>
        /// Used only from the capture thread, so it has no lock.
        /// </summary>
        private readonly CaptureHealth health = new CaptureHealth();
        /// <summary>
        /// Both events are raised on the worker threads, and any exception a handler throws is
        /// swallowed.
        /// </summary>
        public event Action<string> Faulted;
        public event Action<bool> SecureChanged;
        private Thread captureThread, encodeThread;
        /// <summary>
        /// The last published source size and output size. Publish writes them and
        /// OutputSizeChanged reads them, both on the capture thread.
        /// </summary>
        private int publishedSourceWidth, publishedSourceHeight, publishedWidth, publishedHeight;

        public ScreenStreamer(RelayConnection conn, MonitorInfo monitor)
        {
            this.conn = conn ?? throw new ArgumentNullException("conn");
            this.monitor = monitor ?? throw new ArgumentNullException("monitor");
            this.monitorId = (byte)monitor.Id;
        }

        public void Start()
        {
            // A second call throws, even after Stop.
            if (Interlocked.Exchange(ref started, 1) != 0) throw new InvalidOperationException("already started");
            encodeThread = new Thread(EncodeLoop) { IsBackground = true, Name = "Encode" };
            captureThread = new Thread(CaptureLoop) { IsBackground = true, Name = "Capture" };
            encodeThread.Start();
            captureThread.Start();
        }

        public void RequestKeyFrame()
        {
            // The encode thread consumes this flag. If no new frame is pending, it re-encodes the
            // last real frame.
            Interlocked.Exchange(ref keyFrameRequest, 1);
            Wake();
        }

        public void ApplyQuality(int fps, int kbps, bool original)
        {
            // Clamped to 5..30, so 60 becomes 30 and 2 becomes 5. The capture loop rereads it on
            // every cycle.
            Volatile.Write(ref targetFps, Math.Min(MaxFps, Math.Max(MinFps, fps)));
            lock (rateLock)
            {
                // pendingKbps is set only when SetTarget reports a change. The encode thread
                // applies it on its next pass.
                if (bitrate.SetTarget(kbps))
                {
                    Volatile.Write(ref pendingKbps, bitrate.CurrentKbps);
                }
            }
            // The next Publish reads this through FrameGeometry.OutputSize, and OutputSizeChanged
            // in the capture loop pushes a frame at the new size.
            Volatile.Write(ref this.original, original ? 1 : 0);
            // Wakes only the encode thread. The capture thread sleeps on stopEvent and picks up
            // new values after its current wait.
            Wake();
        }

        public void Stop() { Stop(JoinTimeoutMs); }

        public void RequestStop()
        {
            // The flag is set under gate with a pulse so that a waiting encode thread exits.
            // stopEvent then ends a capture wait or a Recreate backoff at once. Nothing is joined
            // and stopped is not set, so a later Stop still joins.
            lock (gate)
            {
                stopping = true;
                Monitor.PulseAll(gate);
            }
            stopEvent.Set();
        }

        public void Stop(int timeoutMs)
        {
            // Later calls return immediately, even while the first call may still be joining.
            if (Interlocked.Exchange(ref stopped, 1) != 0) return;
            RequestStop();
            // One deadline covers both joins. With 3000 ms, if the capture join takes 2500 ms, the
            // encode join gets the remaining 500.
            long deadline = clock.ElapsedMilliseconds + Math.Max(0, timeoutMs);
            Thread[] ts = new Thread[] { captureThread, encodeThread };
            for (int i = 0; i < ts.Length; i++)
            {
                Thread t = ts[i];
                // Skips the calling thread. The event handlers run on these threads, so a Stop
                // issued from a handler would otherwise wait on itself for the whole remaining
                // time.
                if (t == null || t == Thread.CurrentThread) continue;
                int remaining = (int)Math.Max(0, deadline - clock.ElapsedMilliseconds);
                t.Join(remaining);
            }
        }

        public void Dispose() { Stop(); stopEvent.Dispose(); }

        private void Wake()
        {
            lock (gate) { Monitor.PulseAll(gate); }
        }

        private bool IsStopping { get { lock (gate) { return stopping; } } }

        private void RaiseFaulted(string reason)
        {
            // Only the first fault from either thread is reported.
            if (Interlocked.Exchange(ref faulted, 1) != 0) return;
            Action<string> handler = Faulted;
            if (handler == null) return;
            // Handler exceptions are swallowed so they can't escape the worker thread's catch
            // block.
            try { handler(reason); } catch (Exception) { }
        }

        private void RaiseSecureChanged(bool? change)
        {
            // A null from CaptureHealth means no transition, so nothing is raised.
            if (change == null) return;
            Action<bool> handler = SecureChanged;
            if (handler == null) return;
            try { handler(change.Value); } catch (Exception) { }
        }

        private void ReportFailure()
        {
            RaiseSecureChanged(health.OnFailure(clock.ElapsedMilliseconds));
        }

        private void ReportFrame()
        {
            RaiseSecureChanged(health.OnFrame(clock.ElapsedMilliseconds));
        }

        // == Hilo de captura ==
        private void CaptureLoop()
        {
            // Owned by this thread alone. Each capturer is disposed before it is replaced, and
            // again in the finally block.
            IScreenCapturer current = null;
            try
            {
                // This first result is ignored because a capturer is created right after. Later
                // true results trigger the rebuild below.
                ThreadHooks.SyncDesktop();
                current = CapturerFactory.Create(monitor);
                // Enabled only when the first capturer, or one built after a desktop sync, is
                // DXGI. Once true it stays true, and capturers from Recreate don't affect it.
                bool dxgiPermitted = current.Kind == "dxgi";
                bool gotFrame = false;
                bool hasPublished = false;
                bool refreshPending = false;
                // Counts failures while no frame has been seen. At MaxRecreateFailures, Recreate
                // builds GDI.
                int recoverableFailures = 0;
                long lastFrameOrSwitch = clock.ElapsedMilliseconds;
                long nextDxgiRetry = clock.ElapsedMilliseconds + DxgiRetryMs;
                // Zero makes the first cycle run immediately.
                double nextDueMs = 0;

                while (true)
                {
                    // At 15 fps the period is about 66.7 ms.
                    double periodMs = 1000.0 / Volatile.Read(ref targetFps);
                    double waitMs = nextDueMs - clock.Elapsed.TotalMilliseconds;
                    // The wait happens on stopEvent so that a stop ends the sleep. When a frame is
                    // already due, only the stopping flag is checked.
                    if (waitMs >= 1)
                    {
                        if (stopEvent.WaitOne((int)waitMs)) break;
                    }
                    else if (IsStopping) break;

                    if (ThreadHooks.SyncDesktop())
                    {
                        // The old capturer is disposed before the new one is built. If creation
                        // throws, the failure goes through Recreate, which returns null only when
                        // a stop was requested.
                        current.Dispose();
                        current = null;
                        recoverableFailures = 0;
                        try { current = CapturerFactory.Create(RefreshMonitor()); }
                        catch (Exception) { recoverableFailures++; ReportFailure(); current = Recreate(ref recoverableFailures); if (current == null) break; }
                        dxgiPermitted |= current.Kind == "dxgi";
                        gotFrame = false;
                        lastFrameOrSwitch = clock.ElapsedMilliseconds;
                        nextDxgiRetry = clock.ElapsedMilliseconds + DxgiRetryMs;
                        // Asks for one GDI still if the new capturer reports no change for FirstFrameFallbackMs.
                        refreshPending = true;
                    }

                    bool skipCapture;
                    // Decided from the bytes still queued on the connection. A skip pushes the
                    // schedule one period later without grabbing a frame.
                    lock (rateLock) { skipCapture = bitrate.ShouldSkipCapture(conn.QueuedBytes); }
                    if (skipCapture)
                    {
                        nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                        continue;
                    }

                    // When a change to the original flag alters the wanted output size, one GDI
                    // frame is published at the new size, so the viewer updates without waiting
                    // for screen activity.
                    if (hasPublished && OutputSizeChanged(out ValueTuple<int, int> outputSize))
                    {
                        if (PublishOneGdiFrame())
                        {
                            nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                            continue;
                        }

                        // If that GDI frame failed, the new size is recorded anyway so this branch
                        // doesn't fire on every cycle. The next real frame is converted at that
                        // size.
                        publishedWidth = outputSize.Item1;
                        publishedHeight = outputSize.Item2;
                        nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                        continue;
                    }

                    // En GDI con DXGI permitido: reintentar DXGI cada DxgiRetryMs
                    if (dxgiPermitted && current.Kind == "gdi" && clock.ElapsedMilliseconds >= nextDxgiRetry)
                    {
                        // The retry time moves forward before the probe, so a failed probe waits
                        // another DxgiRetryMs.
                        nextDxgiRetry = clock.ElapsedMilliseconds + DxgiRetryMs;
                        IScreenCapturer probe = TryCreateDxgi();
                        if (probe != null)
                        {
                            current.Dispose();
                            // The GDI capturer is replaced only after a DXGI capturer was actually
                            // built.
                            current = probe;
                            gotFrame = false;
                            recoverableFailures = 0;
                            lastFrameOrSwitch = clock.ElapsedMilliseconds;
                        }
                    }

                    // GDI is polled without blocking. Other capturers may block up to
                    // AcquireTimeoutMs while waiting for a change.
                    int acquireTimeout = current.Kind == "gdi" ? 0 : AcquireTimeoutMs;
                    FrameData frame;
                    CaptureResult result = current.Acquire(acquireTimeout, out frame);
                    if (result == CaptureResult.NewFrame)
                    {
                        double now = clock.Elapsed.TotalMilliseconds;
                        // Keeps a steady cadence but never bursts to catch up. With a 66.7 ms
                        // period and nextDueMs 1000: now at 1010 gives max(1066.7, 1043.3) =
                        // 1066.7. A late frame at now 1200 gives max(1066.7, 1233.3) = 1233.3.
                        nextDueMs = Math.Max(nextDueMs + periodMs, now + periodMs / 2);
                        gotFrame = true;
                        recoverableFailures = 0;       // tras un frame real, un fallo futuro es recoverable de nuevo
                        // The wall-clock timestamp is taken after the grab and travels with the
                        // converted frame to the encoder.
                        long timestampUs = Protocol.NowUnixMicros();
                        Publish(current, frame, timestampUs);
                        refreshPending = false;
                        hasPublished = true;
                        ReportFrame();
                    }
                    else if (result == CaptureResult.NoChange)
                    {
                        // Resets the failure window unless already secure, so failures separated
                        // by idle polls don't add up.
                        health.OnIdle();
                        if (!hasPublished && (clock.ElapsedMilliseconds - lastFrameOrSwitch) >= FirstFrameFallbackMs)
                        {
                            // Sin imagen publicada todavía: imagen inicial por GDI
                            hasPublished = PublishOneGdiFrame();              // false => se reintenta en el próximo ciclo
                            nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                        }
                        else if (refreshPending && (clock.ElapsedMilliseconds - lastFrameOrSwitch) >= FirstFrameFallbackMs)
                        {
                            refreshPending = !PublishOneGdiFrame();  // false => se reintenta en el próximo ciclo
                            nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                        }
                        else if (current.Kind == "gdi")
                        {
                            // GDI waits a full period because it has no blocking wait. Other kinds
                            // leave nextDueMs unchanged and go straight back to Acquire, whose
                            // timeout paces the loop.
                            nextDueMs = clock.Elapsed.TotalMilliseconds + periodMs;
                        }
                    }
                    else
                    {
                        // recreate dentro del propio handler; salida solo si se para o llega fatal
                        if (!gotFrame) recoverableFailures++;
                        // Every failure feeds CaptureHealth, but the count rises only while no
                        // frame has come since the last (re)creation. For example, three frameless
                        // capturers in a row make Recreate build GDI.
                        ReportFailure();
                        current.Dispose();
                        current = null;
                        current = Recreate(ref recoverableFailures);
                        if (current == null) break;
                        gotFrame = false;
                        lastFrameOrSwitch = clock.ElapsedMilliseconds;
                        // Restarts the DXGI retry timer so a new capturer isn't probed over within
                        // DxgiRetryMs.
                        nextDxgiRetry = clock.ElapsedMilliseconds + DxgiRetryMs;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown during shutdown are not reported as faults.
                if (!IsStopping) RaiseFaulted("capture: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                if (current != null) { try { current.Dispose(); } catch (Exception) { } }
            }
        }

        private IScreenCapturer Recreate(ref int failures)
        {
            while (true)
            {
                // Waits RecreateBackoffMs before every attempt, including the first, and returns
                // null as soon as stop is signalled. With failures at 2, a throwing Create raises
                // the count to 3, and the next attempt builds GDI. Attempts otherwise repeat
                // without a limit.
                if (stopEvent.WaitOne(RecreateBackoffMs)) return null;
                MonitorInfo refreshed = RefreshMonitor();
                try
                {
                    return failures >= MaxRecreateFailures
                        ? CapturerFactory.CreateGdi(refreshed)
                        : CapturerFactory.Create(refreshed);
                }
                catch (Exception) { failures++; ReportFailure(); continue; }
            }
        }

        private IScreenCapturer TryCreateDxgi()
        {
            try { return CapturerFactory.CreateDxgi(RefreshMonitor()); }
            catch (Exception) { return null; }
        }

        private MonitorInfo RefreshMonitor()
        {
            try
            {
                // Matches by Name to pick up the monitor's current geometry. If no monitor matches
                // or enumeration throws, the construction-time info is returned.
                MonitorInfo[] monitors = MonitorEnumerator.GetMonitors();
                for (int i = 0; i < monitors.Length; i++)
                {
                    if (monitors[i].Name == monitor.Name) return monitors[i];
                }
            }
            catch (Exception) { }
            return monitor;
        }

        private bool OutputSizeChanged(out ValueTuple<int, int> wanted)
        {
            // Starts from the last published source size, so it compares what the current original
            // flag would produce with what was last sent.
            wanted = FrameGeometry.OutputSize(publishedSourceWidth, publishedSourceHeight, Volatile.Read(ref original) == 1);
            return wanted.Item1 != publishedWidth || wanted.Item2 != publishedHeight;
        }

        /// <summary>Captura un ciclo GDI y publica si tuvo éxito. No reemplaza al capturer original.</summary>
        private bool PublishOneGdiFrame()
        {
            try
            {
                // A throwaway GDI capturer that is disposed here and leaves the loop's current
                // capturer untouched.
                using (IScreenCapturer probe = CapturerFactory.CreateGdi(RefreshMonitor()))
                {
                    FrameData f;
                    CaptureResult r = probe.Acquire(0, out f);
                    if (r != CaptureResult.NewFrame)
                    {
                        // Only AccessLost counts as a failure. Other non-frame results just return
                        // false.
                        if (r == CaptureResult.AccessLost) ReportFailure();
                        return false;
                    }
                    Publish(probe, f, Protocol.NowUnixMicros());
                    ReportFrame();
                    return true;
                }
            }
            catch (Exception) { ReportFailure(); return false; }
        }

        private void Publish(IScreenCapturer capturer, FrameData frame, long timestampUs)
        {
            Nv12Frame dst;
            try
            {
                // The output size depends on the original flag. The converter is given both the
                // source and destination sizes. Release runs in the finally even if conversion
                // throws, so the capturer's frame is always handed back.
                ValueTuple<int, int> output = FrameGeometry.OutputSize(frame.Width, frame.Height, Volatile.Read(ref original) == 1);
                dst = TakeFreeBuffer(output.Item1, output.Item2);
                Nv12Converter.Convert(frame.Data, frame.Width, frame.Height, frame.Stride,
                    dst.Data, dst.Width, dst.Height);
                publishedSourceWidth = frame.Width;
                publishedSourceHeight = frame.Height;
                publishedWidth = output.Item1;
                publishedHeight = output.Item2;
            }
            finally { capturer.Release(); }

            dst.TimestampUs = timestampUs;
            // Keeps at most one frame waiting: an unencoded older frame goes back to the pool, and
            // the pulse wakes the encode thread.
            lock (gate)
            {
                if (pending != null) ReturnFree(pending);   // latest-frame-wins
                pending = dst;
                Monitor.PulseAll(gate);
            }
        }

        private Nv12Frame TakeFreeBuffer(int width, int height)
        {
            lock (gate)
            {
                // Scans from the end and removes every buffer it checks, so buffers of another
                // size found before a match are dropped. After a resize, the pool therefore drains
                // instead of holding unusable sizes.
                for (int i = free.Count - 1; i >= 0; i--)
                {
                    Nv12Frame f = free[i];
                    free.RemoveAt(i);
                    if (f.Width == width && f.Height == height) return f;
                }
            }
            // Allocated outside the lock. For example, 1280x720 needs 1,382,400 bytes.
            return new Nv12Frame { Data = new byte[width * height * 3 / 2], Width = width, Height = height };
        }

        private void ReturnFree(Nv12Frame f)
        {
            // Takes no lock itself, because both callers already hold gate.
            if (free.Count < MaxFreeBuffers) free.Add(f);
        }

        // == Hilo de codificación ==
        private void EncodeLoop()
        {
            H264Encoder encoder = null;
            int encoderFps = 0;
            int encoderWidth = 0, encoderHeight = 0;

            // Rebuilds the encoder when width, height or fps differ, and returns true only in that
            // case. The new encoder starts at the bitrate controller's current rate.
            bool EnsureEncoder(int width, int height, int fps)
            {
                if (encoder != null && encoderWidth == width && encoderHeight == height && encoderFps == fps) return false;
                if (encoder != null) encoder.Dispose();
                encoder = null;
                int kbps;
                lock (rateLock) { kbps = bitrate.CurrentKbps; }
                encoder = new H264Encoder(width, height, fps, kbps);
                encoderFps = fps; encoderWidth = width; encoderHeight = height; return true;
            }

            Nv12Frame last = null;
            long lastTsUs = 0;                 // último timestamp enviado (monótono)
            // The first bitrate tick comes TickMs after the thread starts.
            long nextTickMs = clock.ElapsedMilliseconds + TickMs;

            try
            {
                // Sized from the monitor before any frame arrives. A first frame of another size
                // rebuilds the encoder.
                ValueTuple<int, int> initialOutput = FrameGeometry.OutputSize(monitor.Width, monitor.Height, Volatile.Read(ref original) == 1);
                EnsureEncoder(initialOutput.Item1, initialOutput.Item2, Volatile.Read(ref targetFps));

                while (true)
                {
                    Nv12Frame f = null;
                    bool reEmit = false;
                    lock (gate)
                    {
                        // Sleeps until a stop, a pending frame, a key-frame request or the next
                        // tick. Monitor.Wait releases gate while it sleeps.
                        while (!stopping && pending == null && Volatile.Read(ref keyFrameRequest) == 0)
                        {
                            long waitFor = nextTickMs - clock.ElapsedMilliseconds;
                            if (waitFor <= 0) break;
                            Monitor.Wait(gate, (int)waitFor);
                        }
                        // A stop takes priority over a pending frame, which is left unencoded.
                        if (stopping) break;
                        f = pending;
                        pending = null;
                    }

                    if (clock.ElapsedMilliseconds >= nextTickMs)
                    {
                        nextTickMs = clock.ElapsedMilliseconds + TickMs;
                        int? newKbps;
                        // OnTick sees the current queue backlog. A non-null result is a new rate
                        // for the running encoder.
                        lock (rateLock) { newKbps = bitrate.OnTick(conn.QueuedBytes, clock.Elapsed); }
                        if (newKbps != null && encoder != null) encoder.SetBitrate(newKbps.Value);
                    }

                    // Applied after the tick, so a rate from ApplyQuality overrides a tick rate
                    // set in the same pass. The exchange with 0 consumes it.
                    int pk = Interlocked.Exchange(ref pendingKbps, 0);
                    if (pk > 0 && encoder != null) encoder.SetBitrate(pk);

                    // Consumed on every pass. If there is no new frame and nothing has been
                    // encoded yet, the request has no effect.
                    bool keyReq = Interlocked.Exchange(ref keyFrameRequest, 0) == 1;

                    if (f == null)
                    {
                        if (!keyReq || last == null) continue;
                        // re-emitir el último frame real
                        f = last;
                        reEmit = true;
                    }

                    // ForceKeyFrame is called only when the existing encoder was kept. A rebuild
                    // for a new size or fps skips it.
                    if (!EnsureEncoder(f.Width, f.Height, Volatile.Read(ref targetFps)) && keyReq) encoder.ForceKeyFrame();
                    long ts = reEmit ? Protocol.NowUnixMicros() : f.TimestampUs;   // monotonicidad antes de Encode
                    // Keeps timestamps strictly increasing. If the last sent was 1,000,000 and the
                    // frame carries 999,990, it goes out as 1,000,001.
                    if (ts <= lastTsUs) ts = lastTsUs + 1;
                    lastTsUs = ts;

                    // Encode may yield no outputs or several. Each is sent as its own video
                    // message, tagged with monitorId and the encoder's timestamp.
                    foreach (EncodedFrame e in encoder.Encode(f.Data, ts))
                    {
                        byte[] msg = Protocol.EncodeVideo(monitorId, e.KeyFrame, e.TimestampUs, e.Data, 0, e.Data.Length);
                        conn.SendBinary(msg);
                    }

                    // Guardar último frame real y devolver el anterior al pool
                    if (!reEmit)
                    {
                        // A re-emitted frame is last itself, so it is neither returned nor
                        // replaced. While last holds a buffer, that buffer stays out of the pool.
                        lock (gate) { if (last != null) ReturnFree(last); }
                        last = f;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the capture loop, errors after a stop request aren't reported.
                if (!IsStopping) RaiseFaulted("encode: " + ex.GetType().Name + ": " + ex.Message);
            }
            finally
            {
                if (encoder != null) { try { encoder.Dispose(); } catch (Exception) { } }
            }
        }
    }
}
