/*
 * Desktop Duplication capturer. Create finds the DXGI output whose desktop rectangle is the
 * monitor's, builds a D3D11 device on that output's adapter, duplicates the output and makes one
 * CPU-readable staging texture of the desktop size. Acquire waits for the next desktop image,
 * copies it into the staging texture and maps it, so FrameData points at BGRA rows; a timeout or
 * a pointer-only update is NoChange, any other failure (mode change, desktop switch, secure
 * desktop) is AccessLost. Release unmaps and hands the frame back to the duplication.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;

namespace RemoteSupport.Agent.Capture
{
    /// <summary>
    /// Captures one monitor through Desktop Duplication and hands out mapped frames; only Create
    /// builds instances, and at most one duplicated frame is held between Acquire and Release.
    /// </summary>
    internal sealed unsafe class DxgiCapturer : IScreenCapturer
    {
        /// <summary>
        /// Passed to D3D11CreateDevice as the D3D11 SDK version constant.
        /// </summary>
        private const uint D3D11SdkVersion = 7;

        private ID3D11Device_unmanaged* device;
        private ID3D11DeviceContext_unmanaged* context;
        private ID3D11Texture2D_unmanaged* staging;
        private IDXGIOutputDuplication duplication;
        private int width, height;
        private bool frameHeld, mapped;

        /// <summary>
        /// Private so that every instance comes out of Create fully built or is disposed there.
        /// </summary>
        private DxgiCapturer() { }

        public string Kind { get { return "dxgi"; } }

        /// <summary>
        /// Any failure part way disposes the half-built capturer, which skips its null fields, and
        /// rethrows, so the caller gets either a working capturer or the exception.
        /// </summary>
        public static IScreenCapturer Create(MonitorInfo monitor)
        {
            var capturer = new DxgiCapturer();
            try
            {
                IDXGIAdapter1 adapter;
                IDXGIOutput1 output = FindOutput(monitor, out adapter);
                ID3D11Device_unmanaged* dev;
                ID3D11DeviceContext_unmanaged* ctx;
                // The driver type must be UNKNOWN when an explicit adapter is passed; the null
                // feature level list lets D3D11 choose its default levels.
                PInvoke.D3D11CreateDevice(adapter, D3D_DRIVER_TYPE.D3D_DRIVER_TYPE_UNKNOWN, 0,
                    D3D11_CREATE_DEVICE_FLAG.D3D11_CREATE_DEVICE_BGRA_SUPPORT, null, 0, D3D11SdkVersion, &dev, null, &ctx).ThrowOnFailure();
                capturer.device = dev;
                capturer.context = ctx;

                // The raw device pointer is wrapped as an object because the projected
                // DuplicateOutput takes the device that way.
                object deviceObject = Marshal.GetObjectForIUnknown((IntPtr)dev);
                output.DuplicateOutput(deviceObject, out capturer.duplication);
                capturer.duplication.GetDesc(out DXGI_OUTDUPL_DESC desc);
                // The frame size comes from the duplication's mode, which also sizes the staging
                // texture, so CopyResource copies between equal-sized textures.
                capturer.width = (int)desc.ModeDesc.Width;
                capturer.height = (int)desc.ModeDesc.Height;

                var texDesc = new D3D11_TEXTURE2D_DESC
                {
                    Width = desc.ModeDesc.Width,
                    Height = desc.ModeDesc.Height,
                    MipLevels = 1,
                    ArraySize = 1,
                    Format = DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM,
                    SampleDesc = new DXGI_SAMPLE_DESC { Count = 1 },
                    Usage = D3D11_USAGE.D3D11_USAGE_STAGING,
                    CPUAccessFlags = D3D11_CPU_ACCESS_FLAG.D3D11_CPU_ACCESS_READ,
                };
                ID3D11Texture2D_unmanaged* tex;
                dev->CreateTexture2D(&texDesc, null, &tex).ThrowOnFailure();
                capturer.staging = tex;
                return capturer;
            }
            catch
            {
                capturer.Dispose();
                throw;
            }
        }

        /// <summary>The output whose desktop rectangle equals the monitor's bounds, with its adapter.</summary>
        private static IDXGIOutput1 FindOutput(MonitorInfo monitor, out IDXGIAdapter1 adapter)
        {
            Guid iid = typeof(IDXGIFactory1).GUID;
            PInvoke.CreateDXGIFactory1(&iid, out void* pFactory).ThrowOnFailure();
            var factory = (IDXGIFactory1)Marshal.GetObjectForIUnknown((IntPtr)pFactory);
            // The wrapper holds its own reference, so the one returned by CreateDXGIFactory1 is
            // dropped here.
            Marshal.Release((IntPtr)pFactory);
            // Each loop ends when enumeration fails past the last adapter or output.
            for (uint a = 0; factory.EnumAdapters1(a, out adapter).Succeeded; a++)
            {
                for (uint o = 0; adapter.EnumOutputs(o, out IDXGIOutput output).Succeeded; o++)
                {
                    RECT r = output.GetDesc().DesktopCoordinates;
                    // Requires an exact match: a monitor at (1920,0) sized 1280x1024 matches only
                    // an output whose rectangle is (1920,0,3200,1024).
                    if (r.left == monitor.X && r.top == monitor.Y && r.right - r.left == monitor.Width && r.bottom - r.top == monitor.Height)
                        return (IDXGIOutput1)output;
                }
            }
            throw new NotSupportedException("no DXGI output for monitor " + monitor.Id);
        }

        public CaptureResult Acquire(int timeoutMs, out FrameData frame)
        {
            frame = default(FrameData);
            // Desktop Duplication allows one acquired frame at a time, so any frame and mapping
            // left from the previous call is given back first.
            Release();
            // A negative timeout becomes 0, a poll, rather than a cast of -1 to 0xFFFFFFFF, an
            // infinite wait.
            HRESULT hr = duplication.AcquireNextFrame((uint)Math.Max(0, timeoutMs), out DXGI_OUTDUPL_FRAME_INFO info, out IDXGIResource resource);
            if (hr == HRESULT.DXGI_ERROR_WAIT_TIMEOUT) return CaptureResult.NoChange;
            if (hr.Failed) return CaptureResult.AccessLost;
            // Set only after a successful acquire; the early returns below leave it true, so the
            // next Release still returns the frame.
            frameHeld = true;
            try
            {
                // Only the pointer moved: the desktop image is unchanged.
                if (info.LastPresentTime == 0) return CaptureResult.NoChange;
                // The frame's texture interface is obtained by QueryInterface; its added reference
                // is dropped right after the copy, and the IUnknown is released in the finally.
                IntPtr unknown = Marshal.GetIUnknownForObject(resource);
                try
                {
                    Guid iid = ID3D11Texture2D_unmanaged.IID_Guid;
                    if (Marshal.QueryInterface(unknown, ref iid, out IntPtr texture) < 0) return CaptureResult.AccessLost;
                    // Moves the GPU desktop image into the CPU-readable staging texture.
                    context->CopyResource(staging, (ID3D11Texture2D_unmanaged*)texture);
                    ((ID3D11Texture2D_unmanaged*)texture)->Release();
                }
                finally { Marshal.Release(unknown); }
            }
            finally { Marshal.ReleaseComObject(resource); }

            D3D11_MAPPED_SUBRESOURCE map;
            // Stride is taken from RowPitch, not Width * 4, since mapped rows may be padded.
            if (context->Map(staging, 0, D3D11_MAP.D3D11_MAP_READ, 0, &map).Failed) return CaptureResult.AccessLost;
            mapped = true;
            frame = new FrameData { Data = (IntPtr)map.pData, Width = width, Height = height, Stride = (int)map.RowPitch };
            return CaptureResult.NewFrame;
        }

        public void Release()
        {
            // Both steps are guarded by flags, so Release is a no-op when nothing is held and can
            // be called repeatedly.
            if (mapped) { context->Unmap(staging, 0); mapped = false; }
            if (frameHeld) { duplication.ReleaseFrame(); frameHeld = false; }
        }

        public void Dispose()
        {
            if (duplication != null)
            {
                // A COM error from returning the frame is ignored so the remaining objects are
                // still released.
                try { Release(); } catch (COMException) { }
                Marshal.ReleaseComObject(duplication);
                duplication = null;
            }
            // Release order is the staging texture and the context, then the device.
            if (staging != null) { staging->Release(); staging = null; }
            if (context != null) { context->Release(); context = null; }
            if (device != null) { device->Release(); device = null; }
        }
    }
}
