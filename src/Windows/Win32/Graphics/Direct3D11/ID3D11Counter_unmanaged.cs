/*
 * Wraps a native Direct3D 11 counter pointer as a struct laid out like a COM object, with the
 * vtable pointer as its only field. QueryInterface<T> asks for another interface by T's GUID,
 * wraps any result as a managed object and releases the raw reference. The private-data helpers
 * and GetDesc pin their by-reference arguments and forward their addresses to pointer-based
 * overloads.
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
    [Guid("6E8C49FB-A371-4770-B440-29086022B741")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11Counter_unmanaged : IComIID
    {
        /// <summary>
        /// Matches the Guid attribute above, in numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x6E8C49FBu, 0xA371, 0x4770, 0xB4, 0x40, 0x29, 0x08, 0x60, 0x22, 0xB7, 0x41);

        /// <summary>
        /// Stays first so the struct matches native memory, where the object pointer addresses it.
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
                // A null pointer yields a null ppvObject; the HRESULT is handed back unchanged
                // rather than thrown.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Balances the query's reference once the wrapper holds its own; finally also
                    // runs when the cast fails.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // The GUID is pinned so the garbage collector cannot move it during the native call.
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
        internal void GetDesc(out D3D11_COUNTER_DESC pDesc)
        {
            // Pinning the out variable lets the native call write the counter description straight
            // into it.
            fixed (D3D11_COUNTER_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
