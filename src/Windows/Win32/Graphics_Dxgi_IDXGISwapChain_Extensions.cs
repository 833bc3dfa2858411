/*
 * Extension methods for a swap chain's interface that pin Guid and struct arguments and pass their
 * addresses to the matching interface methods. GetParent, GetDevice and GetBuffer share one
 * pattern: the GUID of the type argument names the interface wanted, the returned pointer becomes
 * a typed runtime wrapper, and the raw reference is released in a finally block. ResizeTarget
 * passes a mode description in, and GetFrameStatistics passes statistics out.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGISwapChain_Extensions
    {
        /// <summary>
        /// DataSize and pData are forwarded unchanged; only the Guid needs pinning for the call.
        /// </summary>
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <summary>
        /// pDataSize carries the caller's buffer size in and can carry a size back out.
        /// </summary>
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// T must be an interface type whose GUID the parent supports. The priority attribute makes
        /// the compiler prefer this generic form over other applicable overloads.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, out T ppParent) where T : class
        {
            void* ppParentLocal = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.GetParent(&riid, out ppParentLocal);
                ppParent = ppParentLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                if (ppParentLocal != null)
                {
                    Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <summary>
        /// T's GUID selects the device interface to return.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetDevice<T>(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, out T ppDevice) where T : class
        {
            void* ppDeviceLocal = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.GetDevice(&riid, out ppDeviceLocal);
                ppDevice = ppDeviceLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppDeviceLocal);
            }
            finally
            {
                if (ppDeviceLocal != null)
                {
                    Marshal.Release((nint)ppDeviceLocal);
                }
            }
        }

        /// <summary>
        /// Buffer is the index of the buffer to fetch and is forwarded unchanged. T's GUID tells
        /// the swap chain which interface to return that buffer as.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetBuffer<T>(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, uint Buffer, out T ppSurface) where T : class
        {
            void* ppSurfaceLocal = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.GetBuffer(Buffer, &riid, out ppSurfaceLocal);
                // A null pointer yields null. A non-null pointer becomes a wrapper holding its own
                // reference, and an unsuitable T throws here.
                ppSurface = ppSurfaceLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppSurfaceLocal);
            }
            finally
            {
                // Runs even when the cast throws, so the reference the native call handed out is
                // never left unreleased.
                if (ppSurfaceLocal != null)
                {
                    Marshal.Release((nint)ppSurfaceLocal);
                }
            }
        }

        /// <summary>
        /// The new mode description is pinned only for this call, so the native side may read it
        /// but must not keep its address.
        /// </summary>
        internal static unsafe void ResizeTarget(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, in DXGI_MODE_DESC pNewTargetParameters)
        {
            fixed (DXGI_MODE_DESC* pNewTargetParametersLocal = &pNewTargetParameters)
            {
                @this.ResizeTarget(pNewTargetParametersLocal);
            }
        }

        /// <summary>
        /// Statistics are written straight into the caller's struct through its pinned address.
        /// </summary>
        internal static unsafe void GetFrameStatistics(this Windows.Win32.Graphics.Dxgi.IDXGISwapChain @this, out DXGI_FRAME_STATISTICS pStats)
        {
            fixed (DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
            {
                @this.GetFrameStatistics(pStatsLocal);
            }
        }
    }
}
