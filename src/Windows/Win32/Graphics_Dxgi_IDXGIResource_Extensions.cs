/*
 * Extension methods for a graphics resource's interface that take ordinary in and out arguments,
 * pin them with fixed and pass their addresses to the matching interface methods. GetParent and
 * GetDevice ask for an interface by the GUID of the type argument and wrap the returned pointer in
 * a runtime object. They release the raw reference in a finally block, so the wrapper is the only
 * reference the caller keeps. GetSharedHandle returns its result as an owning handle object.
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
    internal static class Graphics_Dxgi_IDXGIResource_Extensions
    {
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <summary>
        /// pDataSize works in both directions: the caller's buffer size goes in, and the native
        /// side can write the stored size back into the same variable.
        /// </summary>
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// T's GUID is the interface ID requested, so T must be an interface type the parent
        /// supports.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, out T ppParent) where T : class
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
        /// Follows the same pattern as GetParent: T's GUID selects the interface, a null pointer
        /// becomes null, and the raw reference is released in the finally even when the cast to T
        /// throws.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetDevice<T>(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, out T ppDevice) where T : class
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
        /// The raw HANDLE is written into a local first because a SafeFileHandle cannot be filled
        /// through a pointer. The wrapper is created with ownsHandle set to true, so disposing or
        /// finalizing it closes the value.
        /// </summary>
        internal static unsafe void GetSharedHandle(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, out SafeFileHandle pSharedHandle)
        {
            HANDLE pSharedHandleLocal;
            @this.GetSharedHandle(&pSharedHandleLocal);
            pSharedHandle = new SafeFileHandle(pSharedHandleLocal.Value, true);
        }

        internal static unsafe void GetUsage(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, out DXGI_USAGE pUsage)
        {
            fixed (DXGI_USAGE* pUsageLocal = &pUsage)
            {
                @this.GetUsage(pUsageLocal);
            }
        }

        /// <summary>
        /// The current eviction priority is written into the caller's variable through its pinned
        /// address.
        /// </summary>
        internal static unsafe void GetEvictionPriority(this Windows.Win32.Graphics.Dxgi.IDXGIResource @this, out DXGI_RESOURCE_PRIORITY pEvictionPriority)
        {
            fixed (DXGI_RESOURCE_PRIORITY* pEvictionPriorityLocal = &pEvictionPriority)
            {
                @this.GetEvictionPriority(pEvictionPriorityLocal);
            }
        }
    }
}
