/*
 * Wraps a native Direct3D 11 blend-state pointer as a struct laid out like a COM object, with its
 * vtable pointer as the only field. The generic QueryInterface builds a managed wrapper for
 * another interface and releases the raw reference it obtained. The GUID-taking private-data
 * helpers and GetDesc pin their by-reference arguments and forward their addresses to
 * pointer-based overloads.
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
    [Guid("75B68FAA-347D-4159-8F45-A0640F01CD9A")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11BlendState_unmanaged : IComIID
    {
        /// <summary>
        /// Equal to the Guid attribute on this struct, written as its numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x75B68FAAu, 0x347D, 0x4159, 0x8F, 0x45, 0xA0, 0x64, 0x0F, 0x01, 0xCD, 0x9A);

        /// <summary>
        /// Must remain the first field, since the native object pointer addresses it directly.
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
                // When the query yields no pointer, ppvObject is null and the failing HRESULT is
                // returned rather than thrown.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Balances the reference added by the query; the wrapper made above holds its
                    // own, and finally runs even if the cast to T throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // Pinning keeps the GUID from being moved by the garbage collector while native code
            // reads it.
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
        internal void GetDesc(out D3D11_BLEND_DESC pDesc)
        {
            // Pinning the out variable lets the native call write the blend description straight
            // into the caller's storage.
            fixed (D3D11_BLEND_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
