/*
 * GDI screen capture through Graphics.CopyFromScreen into a 32-bit BGRA bitmap the size of the
 * monitor. An image identical to the previous one gives NoChange; a failed copy gives AccessLost.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RemoteSupport.Agent.Capture
{
    /// <summary>
    /// Each Acquire copies the whole monitor and compares it byte for byte with the previous image
    /// to decide whether anything changed.
    /// </summary>
    internal sealed class GdiCapturer : IScreenCapturer
    {
        private readonly MonitorInfo monitor;
        private readonly Bitmap bitmap;
        private byte[] last;          // 직전 프레임(변화 감지용)
        private BitmapData locked;

        public GdiCapturer(MonitorInfo monitor)
        {
            this.monitor = monitor ?? throw new ArgumentNullException("monitor");
            bitmap = new Bitmap(monitor.Width, monitor.Height, PixelFormat.Format32bppArgb);
        }

        public string Kind { get { return "gdi"; } }

        public CaptureResult Acquire(int timeoutMs, out FrameData frame)
        {
            frame = default(FrameData);
            // LockBits fails on a bitmap that is already locked, so the previous frame's lock is
            // dropped first.
            if (locked != null) Release();
            try
            {
                // Draws the monitor's area, starting at its virtual-desktop X and Y, into the
                // bitmap at 0,0.
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(monitor.X, monitor.Y, 0, 0, new Size(monitor.Width, monitor.Height), CopyPixelOperation.SourceCopy);
            }
            catch (Exception) { return CaptureResult.AccessLost; }
            var data = bitmap.LockBits(new Rectangle(0, 0, monitor.Width, monitor.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // The stride's absolute value covers bottom-up layouts; for 1920x1080 this is 7680 *
            // 1080 = 8,294,400 bytes copied and compared per call.
            int bytes = Math.Abs(data.Stride) * data.Height;
            var copy = new byte[bytes];
            Marshal.Copy(data.Scan0, copy, 0, bytes);
            // The first call always returns NewFrame because last is null; an unchanged image is
            // unlocked at once, leaving Release nothing to do.
            if (last != null && Same(last, copy))
            {
                bitmap.UnlockBits(data);
                return CaptureResult.NoChange;
            }
            last = copy;
            // The bitmap stays locked so Data stays valid until Release.
            locked = data;
            frame = new FrameData { Data = data.Scan0, Width = data.Width, Height = data.Height, Stride = data.Stride };
            return CaptureResult.NewFrame;
        }

        private static bool Same(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        public void Release()
        {
            if (locked == null) return;
            bitmap.UnlockBits(locked);
            locked = null;
        }

        public void Dispose()
        {
            Release();
            // The lock is released before the bitmap is disposed.
            bitmap.Dispose();
        }
    }
}
