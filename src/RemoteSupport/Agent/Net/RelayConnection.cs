/*
 * One WebSocket to the relay. Connect dials synchronously and throws on failure; then a receive
 * thread raises JsonReceived (frames Protocol.Parse rejects are dropped) and BinaryReceived, and
 * a single sender thread writes SendJson/SendBinary in call order, with QueuedBytes counting what
 * still waits. Close sends a bye with the reason before the close handshake; Abort drops the
 * socket at once. Closed is raised once, whichever way the socket ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;

namespace RemoteSupport.Agent.Net
{
    /// <summary>
    /// The outbox lock is also the monitor every thread waits on. Enqueue, SendLoop, Close and Stop
    /// each pulse it after changing the queue or the stopping flag, so each waiter rechecks both on
    /// every wake.
    /// </summary>
    internal sealed class RelayConnection : IDisposable
    {
        /// <summary>
        /// This bounds both halves of Close: up to 2000 ms for the outbox to empty, then up to
        /// another 2000 ms for the close handshake.
        /// </summary>
        private const int CloseDrainMs = 2000;

        private readonly Uri server;
        private readonly IWebProxy proxy;
        private readonly ClientWebSocket ws = new ClientWebSocket();
        /// <summary>
        /// Each entry pairs the frame type with its payload. The head entry stays queued while it
        /// is being written.
        /// </summary>
        private readonly Queue<KeyValuePair<WebSocketMessageType, byte[]>> outbox =
            new Queue<KeyValuePair<WebSocketMessageType, byte[]>>();
        /// <summary>
        /// The sum of payload lengths still in the outbox. It is added on enqueue and subtracted
        /// after each write, and always goes through Interlocked because the reader of QueuedBytes
        /// takes no lock.
        /// </summary>
        private long queuedBytes;
        /// <summary>
        /// Set from 0 to 1 by the first RaiseClosed. Interlocked.Exchange lets only one caller get
        /// past the check.
        /// </summary>
        private int closedRaised;
        /// <summary>
        /// Never cleared once set. Enqueue then drops frames, and SendLoop returns when the queue
        /// is empty. It is only touched under the outbox lock.
        /// </summary>
        private bool stopping;

        public event Action<IDictionary<string, object>> JsonReceived;
        public event Action<byte[]> BinaryReceived;
        public event Action<string> Closed;

        public RelayConnection(Uri server, IWebProxy proxy)
        {
            this.server = server;
            this.proxy = proxy;
        }

        public long QueuedBytes { get { return Interlocked.Read(ref queuedBytes); } }

        public void Connect(TimeSpan timeout, CancellationToken cancel)
        {
            // ClientWebSocket options cannot be changed after ConnectAsync starts, so the proxy is
            // set first.
            if (proxy != null) ws.Options.Proxy = proxy;
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                // The dial ends at whichever comes first, the caller's cancel or the timeout.
                // Either one throws out of GetResult before any thread is started.
                cts.CancelAfter(timeout);
                ws.ConnectAsync(server, cts.Token).GetAwaiter().GetResult();
            }
            // The threads start only after a successful handshake.
            StartThread(ReceiveLoop, "relay-recv");
            StartThread(SendLoop, "relay-send");
        }

        public void SendJson(string json)
        {
            Enqueue(WebSocketMessageType.Text, System.Text.Encoding.UTF8.GetBytes(json));
        }

        public void SendBinary(byte[] data)
        {
            Enqueue(WebSocketMessageType.Binary, data);
        }

        public void Close(string reason)
        {
            // The bye is queued like any other frame, so it goes out after everything already
            // waiting.
            SendJson(Protocol.Bye(reason));
            lock (outbox)
            {
                // The bye goes out before the close handshake.
                var until = DateTime.UtcNow.AddMilliseconds(CloseDrainMs);
                while (outbox.Count > 0 && DateTime.UtcNow < until) Monitor.Wait(outbox, 50);
                // From here new frames are dropped. SendLoop keeps writing whatever is still
                // queued and returns once the queue is empty.
                stopping = true;
                Monitor.PulseAll(outbox);
            }
            try
            {
                // A close handshake that throws or takes longer than 2000 ms falls back to Abort.
                using (var cts = new CancellationTokenSource(CloseDrainMs))
                    ws.CloseAsync(WebSocketCloseStatus.NormalClosure, reason, cts.Token).Wait();
            }
            catch (Exception) { ws.Abort(); }
            RaiseClosed(reason);
        }

        public void Abort()
        {
            Stop();
            ws.Abort();
            RaiseClosed("aborted");
        }

        public void Dispose()
        {
            Stop();
            ws.Abort();
            ws.Dispose();
        }

        private void Stop()
        {
            lock (outbox) { stopping = true; Monitor.PulseAll(outbox); }
        }

        private void Enqueue(WebSocketMessageType type, byte[] data)
        {
            lock (outbox)
            {
                if (stopping) return;
                outbox.Enqueue(new KeyValuePair<WebSocketMessageType, byte[]>(type, data));
                Interlocked.Add(ref queuedBytes, data.Length);
                Monitor.PulseAll(outbox);
            }
        }

        private void SendLoop()
        {
            while (true)
            {
                KeyValuePair<WebSocketMessageType, byte[]> item;
                lock (outbox)
                {
                    while (outbox.Count == 0 && !stopping) Monitor.Wait(outbox);
                    if (outbox.Count == 0) return;
                    // There is only one sender thread, so the head read here is still the head
                    // when it is removed after the write.
                    item = outbox.Peek();
                }
                try
                {
                    // Each frame is sent as one complete message and awaited before the next,
                    // because ClientWebSocket allows only one send in progress at a time.
                    ws.SendAsync(new ArraySegment<byte>(item.Value), item.Key, true, CancellationToken.None).Wait();
                }
                catch (Exception)
                {
                    // After a failed write, the frames still queued are never sent.
                    Stop();
                    RaiseClosed("send_failed");
                    return;
                }
                lock (outbox)
                {
                    // Dequeued only once written, so Close can wait for the bye to leave.
                    if (outbox.Count > 0) outbox.Dequeue();
                    // Example: a 300-byte frame queued ahead of a 1200-byte one leaves QueuedBytes
                    // at 1200 after the first write.
                    Interlocked.Add(ref queuedBytes, -item.Value.Length);
                    Monitor.PulseAll(outbox);
                }
            }
        }

        private void ReceiveLoop()
        {
            // Messages larger than 64 KiB arrive over several reads and are gathered in msg until
            // EndOfMessage.
            var buf = new byte[64 * 1024];
            var msg = new MemoryStream();
            try
            {
                while (true)
                {
                    var r = ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None).GetAwaiter().GetResult();
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        RaiseClosed(string.IsNullOrEmpty(r.CloseStatusDescription) ? "closed" : r.CloseStatusDescription);
                        return;
                    }
                    msg.Write(buf, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    byte[] data = msg.ToArray();
                    // ToArray has already copied the bytes, so the stream can be reset and reused
                    // for the next message.
                    msg.SetLength(0);
                    if (r.MessageType == WebSocketMessageType.Binary)
                    {
                        // Handlers run on this receive thread, so a slow handler delays reading
                        // the next frame.
                        var binaryHandler = BinaryReceived;
                        if (binaryHandler != null) binaryHandler(data);
                        continue;
                    }
                    IDictionary<string, object> parsed;
                    // Only FormatException marks a bad frame to skip. Any other exception, from
                    // Parse or from a handler, ends the loop as connection_lost.
                    try { parsed = Protocol.Parse(System.Text.Encoding.UTF8.GetString(data)); }
                    catch (FormatException) { continue; }
                    var jsonHandler = JsonReceived;
                    if (jsonHandler != null) jsonHandler(parsed);
                }
            }
            catch (Exception)
            {
                RaiseClosed("connection_lost");
            }
        }

        private void RaiseClosed(string reason)
        {
            // The first reason wins. If Close has already raised its reason, a later
            // connection_lost from the receive loop is discarded.
            if (Interlocked.Exchange(ref closedRaised, 1) != 0) return;
            // This also stops the sender when the end came from the receive side.
            Stop();
            var handler = Closed;
            if (handler != null) handler(reason);
        }

        private static void StartThread(ThreadStart body, string name)
        {
            new Thread(body) { IsBackground = true, Name = name }.Start();
        }
    }
}
