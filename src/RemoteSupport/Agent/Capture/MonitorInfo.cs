/*
 * One monitor of the virtual desktop: a small id, its device name, bounds in virtual-desktop
 * pixels, whether it is primary, and its native monitor handle (HMONITOR, zero when unknown).
 */
using System;

namespace RemoteSupport.Agent.Capture
{
    internal sealed class MonitorInfo
    {
        public int Id;
        public string Name;
        public int X, Y, Width, Height;
        public bool Primary;
        public IntPtr Handle;
    }
}
