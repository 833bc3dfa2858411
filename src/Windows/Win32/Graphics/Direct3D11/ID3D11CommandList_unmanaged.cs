/*
 * Wraps a native Direct3D 11 command-list pointer as a struct shaped like a COM object, with its
 * vtable pointer as the only field. QueryInterface<T> converts a raw pointer for the requested
 * interface into a runtime-callable wrapper and then releases the raw reference. The private-data
 * helpers pin a by-reference GUID and pass its address to pointer-based overloads.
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
    [Guid("A24BC4D1-769E-43F7-8013-98FF566C18E2")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11CommandList_unmanaged : IComIID
    {
        /// <summary>
        /// Equal to the Guid attribute above, written as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0xA24BC4D1u, 0x769E, 0x43F7, 0x80, 0x13, 0x98, 0xFF, 0x56, 0x6C, 0x18, 0xE2);

        /// <summary>
        /// The native object pointer addresses this field, so no field may be placed before it.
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
                // With no pointer returned, ppvObject is null and only the HRESULT reports the
                // failure.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // The wrapper keeps its own reference, so this releases the raw one from the
                    // query; finally covers a throwing cast.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // The GUID is pinned so its address stays valid while the native call runs.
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
    }
}
