/*
 * Wraps a native Direct3D 11 class-instance pointer as a struct laid out like a COM object, with
 * the vtable pointer as its only field. QueryInterface<T> asks for another interface by T's GUID,
 * wraps any result for managed use, then releases the raw reference. The private-data helpers and
 * GetDesc pin arguments passed by reference and forward their addresses to pointer-based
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
    [Guid("A6CD7FAA-B0B7-4A2F-9436-8662A65797CB")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11ClassInstance_unmanaged : IComIID
    {
        /// <summary>
        /// The same identifier as the Guid attribute above, spelled as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0xA6CD7FAAu, 0xB0B7, 0x4A2F, 0x94, 0x36, 0x86, 0x62, 0xA6, 0x57, 0x97, 0xCB);

        /// <summary>
        /// Must stay first, because a pointer to the native object is a pointer to this field.
        /// </summary>
        private void** lpVtbl;

        internal HRESULT QueryInterface<T>(out T ppvObject)
            where T : class
        {
            void* pObject = default;
            try
            {
                // T's GUID comes from its type metadata, so T has to describe the COM interface
                // being requested.
                Guid riid = typeof(T).GUID;
                var __retVal = QueryInterface(&riid, (void**)&pObject);
                // A null pointer gives a null ppvObject; failure shows only in the returned
                // HRESULT.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // The wrapper holds its own reference, so the raw one from the query is
                    // released here, even when the cast throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            fixed (Guid* __guid = &guid)
            {
                // The GUID is pinned so the garbage collector cannot move it while native code
                // reads it.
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
        internal void GetDesc(out D3D11_CLASS_INSTANCE_DESC pDesc)
        {
            // Pinning lets the native call write the class-instance description directly into the
            // caller's variable.
            fixed (D3D11_CLASS_INSTANCE_DESC* __pDesc = &pDesc)
            {
                GetDesc(__pDesc);
            }
        }
    }
}
