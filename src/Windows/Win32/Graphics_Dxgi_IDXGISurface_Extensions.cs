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
            fixed (global::System.Guid* Name2 = &Name)
            {
                @this.SetPrivateData(Name2, DataSize, pData);
            }
        }

        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            fixed (global::System.Guid* Name2 = &Name)
            {
                @this.SetPrivateDataInterface(Name2, pUnknown);
            }
        }

        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (global::System.Guid* Name2 = &Name)
            {
                @this.GetPrivateData(Name2, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// T's GUID is the interface ID requested. A null pointer gives null; otherwise the wrapper
        /// holds its own reference, and the finally drops the one the native call returned.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGISurface @this, out T ppParent) where T : class
        {
            void* ppParent2 = default;
            try
            {
                global::System.Guid PwszObjectName = typeof(T).GUID;
                @this.GetParent(&PwszObjectName, out ppParent2);
                ppParent = ppParent2 == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppParent2);
            }
            finally
            {
                if (ppParent2 != null)
                {
                    Marshal.Release((nint)ppParent2);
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
            void* ppDevice2 = default;
            try
            {
                global::System.Guid PwszObjectName = typeof(T).GUID;
                @this.GetDevice(&PwszObjectName, out ppDevice2);
                ppDevice = ppDevice2 == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppDevice2);
            }
            finally
            {
                if (ppDevice2 != null)
                {
                    Marshal.Release((nint)ppDevice2);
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
            fixed (DXGI_MAPPED_RECT* pLockedRect2 = &pLockedRect)
            {
                @this.Map(pLockedRect2, MapFlags);
            }
        }
    }
}
