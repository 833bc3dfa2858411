/*
 * Wraps a native Direct3D 11 compute-shader pointer as an unmanaged struct holding only the vtable
 * pointer. The generic QueryInterface requests an interface by T's GUID, wraps any pointer it gets
 * for managed use and releases the raw reference it received. The private-data helpers pin a GUID
 * passed by reference and forward its address to pointer-based overloads.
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
    [Guid("4F5B196E-C2BD-495E-BD01-1FDED38E4969")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11ComputeShader_unmanaged : IComIID
    {
        /// <summary>
        /// The same identifier as the Guid attribute, as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x4F5B196Eu, 0xC2BD, 0x495E, 0xBD, 0x01, 0x1F, 0xDE, 0xD3, 0x8E, 0x49, 0x69);

        /// <summary>
        /// Must remain the first field, since a pointer to the native object points here.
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
                // If no pointer comes back, ppvObject is null and the HRESULT is returned for the
                // caller to check.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Releases the reference the query added; the wrapper holds its own, and
                    // finally makes this run even when the cast to T throws.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // Pins the in GUID, which may live in movable managed memory, while native code reads
            // it.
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
