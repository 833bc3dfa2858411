/*
 * Wraps a native Direct3D 11 asynchronous-object pointer as an unmanaged struct whose only field
 * is the vtable pointer. It adds managed-friendly overloads on top of pointer-based members.
 * QueryInterface<T> turns a raw interface pointer into a runtime-callable wrapper and balances the
 * extra reference. The private-data helpers pin a GUID passed by reference so its address can be
 * handed to native code.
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
    [Guid("4B35D0CD-1E15-4258-9C98-1B1333F6DD3B")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11Asynchronous_unmanaged : IComIID
    {
        /// <summary>
        /// The same identifier as the Guid attribute above, given as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0x4B35D0CDu, 0x1E15, 0x4258, 0x9C, 0x98, 0x1B, 0x13, 0x33, 0xF6, 0xDD, 0x3B);

        /// <summary>
        /// A COM object pointer points at this field, so it must stay first for the struct to line
        /// up with native memory.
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
                // A null pointer leaves ppvObject null; the HRESULT is handed back as is, so
                // callers must check it rather than expect an exception.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // GetObjectForIUnknown takes its own reference, so releasing the one the query
                    // added leaves the wrapper as sole owner; doing it in finally also covers a
                    // failed cast to T.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // An in argument may live in a movable heap object, so it is pinned only for the
            // length of the native call.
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
