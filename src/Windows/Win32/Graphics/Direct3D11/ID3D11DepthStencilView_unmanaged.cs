/*
 * Wraps a native Direct3D 11 depth-stencil-view pointer as a struct shaped like a COM object,
 * holding only the vtable pointer. QueryInterface<T> looks up another interface by T's GUID, wraps
 * any pointer it gets for managed use and releases the raw reference. The private-data helpers and
 * GetDesc pin their by-reference arguments and forward their addresses to pointer-based overloads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11
{
    [Guid("9FDAC92A-1876-48C3-AFAD-25B94F84A9B6")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11DepthStencilView_unmanaged : IComIID
    {
        /// <summary>
        /// Equal to the Guid attribute on this struct, as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x9FDAC92Au, 0x1876, 0x48C3, 0xAF, 0xAD, 0x25, 0xB9, 0x4F, 0x84, 0xA9, 0xB6);

        /// <summary>
        /// Must be the first field, because the native object pointer addresses it directly.
        /// </summary>
        private void** lpVtbl;

        internal HRESULT QueryInterface<T>(out T ppvObject)
            where T : class
        {
            void* pObject = default;
            try
            {
                // The GUID comes from T's type metadata, so T must be the managed form of the
                // wanted COM interface.
                Guid riid = typeof(T).GUID;
                var __retVal = QueryInterface(&riid, (void**)&pObject);
                // A null pointer leaves ppvObject null, and the HRESULT is returned as is for the
                // caller to test.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Releases the reference the query added, leaving the wrapper as owner;
                    // finally ensures it also happens if the cast throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // Pinning keeps the GUID in place while native code reads it.
            fixed (Guid* __guid = &guid)
            {
                GetPrivateData(__guid, ref pDataSize, pData);
            }
        }

        [OverloadResolutionPriority(1)]
        internal void SetPrivateData(in Guid guid, uint DataSize, [Optional] void* pData)
        {
            fixed (Guid* __guid = &guid)
            {
                SetPrivateData(__guid, DataSize, pData);
            }
        }

        [OverloadResolutionPriority(1)]
        internal void SetPrivateDataInterface(in Guid guid, [Optional] IUnknown* pData)
        {
            fixed (Guid* __guid = &guid)
            {
                SetPrivateDataInterface(__guid, pData);
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetDesc(out D3D11_DEPTH_STENCIL_VIEW_DESC pDesc)
        {
            // Pinning lets the native call fill the depth-stencil-view description in the caller's
            // variable.
            fixed (D3D11_DEPTH_STENCIL_VIEW_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
