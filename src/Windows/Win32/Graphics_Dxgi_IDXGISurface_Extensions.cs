/*
 * Extension methods for a surface's interface that pin Guid and struct arguments with fixed and
 * pass their addresses to the matching interface methods. GetParent and GetDevice turn the
 * returned interface pointer into a runtime wrapper of the requested type and then release the raw
 * reference. Map fills a mapped-rectangle struct in the caller's variable.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGISurface_Extensions
    {
        /// <summary>
        /// Only the Guid is pinned; pData must stay valid for DataSize bytes during the call.
        /// </summary>
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// T's GUID is the interface ID requested. A null pointer gives null; otherwise the wrapper
        /// holds its own reference, and the finally drops the one the native call returned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, out T ppParent) where T : class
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
        /// Uses the same wrap-then-release steps as GetParent, so a failed cast to T still releases
        /// the raw device reference.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetDevice<T>(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, out T ppDevice) where T : class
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
        /// The native call writes the row pitch and the bits pointer into the caller's struct. That
        /// pointer addresses memory belonging to the surface, not to this method, and DXGI expects
        /// a matching Unmap once the caller has finished with it.
        /// </summary>
        internal static unsafe void Map(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, out DXGI_MAPPED_RECT pLockedRect, DXGI_MAP_FLAGS MapFlags)
        {
            fixed (DXGI_MAPPED_RECT* pLockedRectLocal = &pLockedRect)
            {
                @this.Map(pLockedRectLocal, MapFlags);
            }
        }
    }
}
