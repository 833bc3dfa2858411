/*
 * Desktop Duplication capturer. Not written yet: Create always throws, so CapturerFactory falls
 * back to GDI (as it would under the D3D11 stand-in, where device creation fails).
 */
using System;

namespace RemoteSupport.Agent.Capture
{
    internal static class DxgiCapturer
    {
        // TODO(H5): Desktop Duplication through src/Windows/Win32's DXGI/D3D11 types.
        public static IScreenCapturer Create(MonitorInfo monitor)
        {
            throw new NotSupportedException("dxgi capture not available");
        }
    }
}
