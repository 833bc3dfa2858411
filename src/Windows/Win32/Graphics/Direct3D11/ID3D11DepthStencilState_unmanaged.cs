/*
 * Wraps a native Direct3D 11 depth-stencil-state pointer as an unmanaged struct whose only field
 * is the vtable pointer. The generic QueryInterface requests another interface by T's GUID, wraps
 * any pointer in a managed object and releases the raw reference. The private-data helpers and
 * GetDesc pin arguments passed by reference so their addresses can go to pointer-based overloads.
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
    [Guid("03823EFB-8D8F-4E1C-9AA2-F64BB2CBFDF1")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11DepthStencilState_unmanaged : IComIID
    {
        /// <summary>
        /// The same identifier as the Guid attribute, given as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x03823EFBu, 0x8D8F, 0x4E1C, 0x9A, 0xA2, 0xF6, 0x4B, 0xB2, 0xCB, 0xFD, 0xF1);

        /// <summary>
        /// A pointer to the native object addresses this field, so it must stay first.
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
                // No pointer means ppvObject is null; callers learn of failure only through the
                // returned HRESULT.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // The wrapper holds its own reference, so the query's raw one is released
                    // here, even when the cast to T throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // An in GUID can sit in movable heap memory, so it is pinned only while native code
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

        [OverloadResolutionPriority(1)]
        internal void GetDesc(out D3D11_DEPTH_STENCIL_DESC pDesc)
        {
            // The pinned out variable receives the depth-stencil description directly from the
            // native call.
            fixed (D3D11_DEPTH_STENCIL_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
