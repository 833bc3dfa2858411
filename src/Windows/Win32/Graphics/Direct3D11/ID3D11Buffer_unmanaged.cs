/*
 * Wraps a native Direct3D 11 buffer pointer as a struct shaped like a COM object, holding only the
 * vtable pointer. The generic QueryInterface turns a raw pointer for another interface into a
 * runtime-callable wrapper and drops the extra raw reference. The private-data, GetType and
 * GetDesc helpers each pin a by-reference argument and pass its address to a pointer-based
 * overload.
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
    [Guid("48570B85-D1EE-4FCD-A250-EB350722B037")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11Buffer_unmanaged : IComIID
    {
        /// <summary>
        /// Holds the same identifier as the Guid attribute, as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x48570B85u, 0xD1EE, 0x4FCD, 0xA2, 0x50, 0xEB, 0x35, 0x07, 0x22, 0xB0, 0x37);

        /// <summary>
        /// The native object pointer addresses this field, so it has to stay the first one.
        /// </summary>
        private void** lpVtbl;

        internal HRESULT QueryInterface<T>(out T ppvObject)
            where T : class
        {
            void* pObject = default;
            try
            {
                Guid riid = typeof(T).GUID;
                var __retVal = QueryInterface(&riid, (void**)&pObject);
                // No returned pointer means ppvObject is null; the HRESULT is returned unchanged
                // for the caller to test.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Releases the reference the query added, leaving the wrapper with its own;
                    // finally covers a cast to T that throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // The in GUID may sit in movable managed memory, so it is pinned while the native call
            // uses its address.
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

        /// <summary>
        /// Unlike object.GetType() it takes an out parameter, so a call with no arguments still
        /// reaches the runtime type method.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal void GetType(out D3D11_RESOURCE_DIMENSION pResourceDimension)
        {
            // The pinned out variable receives the resource dimension directly from the native
            // call.
            fixed (D3D11_RESOURCE_DIMENSION* __pResourceDimension = &pResourceDimension)
            {
                GetType(__pResourceDimension);
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetDesc(out D3D11_BUFFER_DESC pDesc)
        {
            // Pinning lets the native side fill the buffer description in place in the caller's
            // variable.
            fixed (D3D11_BUFFER_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
