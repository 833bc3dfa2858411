/*
 * Converts the technician's monitor-relative pixel into a virtual-desktop pixel, and a
 * virtual-desktop pixel into the 0..65535 units SendInput takes with MOUSEEVENTF_ABSOLUTE |
 * MOUSEEVENTF_VIRTUALDESK. A point outside the monitor is clamped to its edge, so a stray
 * coordinate never lands on a neighbouring monitor.
 */
using System;
using System.Drawing;
using RemoteSupport.Agent.Capture;

namespace RemoteSupport.Agent.Input
{
    internal static class AbsoluteCoords
    {
        /// <summary>
        /// Monitor-relative x,y to virtual-desktop pixels: on a 1920x1080 monitor at -1920,0,
        /// 0,0 gives -1920,0 and 1919,1079 gives -1,1079.
        /// </summary>
        public static (int X, int Y) ToVirtual(MonitorInfo monitor, int x, int y)
        {
            int cx = Math.Max(0, Math.Min(monitor.Width - 1, x));
            int cy = Math.Max(0, Math.Min(monitor.Height - 1, y));
            return (monitor.X + cx, monitor.Y + cy);
        }

        /// <summary>
        /// Virtual-desktop pixel to normalised 0..65535 across the virtual desktop. The value
        /// aims at the pixel's centre, (p + 0.5) * 65536 / size, so Windows' scaling back to
        /// pixels lands on that pixel whichever way it rounds.
        /// </summary>
        public static (int Dx, int Dy) Normalize(Rectangle virtualScreen, int vx, int vy)
        {
            return (Scale(vx - virtualScreen.X, virtualScreen.Width), Scale(vy - virtualScreen.Y, virtualScreen.Height));
        }

        private static int Scale(int offset, int size)
        {
            if (size <= 0) return 0;
            long v = ((long)offset * 65536 + 32768) / size;
            return (int)Math.Max(0, Math.Min(65535, v));
        }
    }
}
