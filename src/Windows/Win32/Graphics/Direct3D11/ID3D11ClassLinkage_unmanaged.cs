/*
 * Wraps a native Direct3D 11 class-linkage pointer as an unmanaged struct whose only field is the
 * vtable pointer. The generic QueryInterface requests another interface by T's GUID, wraps any
 * pointer it gets as a managed object and releases the raw reference. The private-data helpers pin
 * a GUID passed by reference and hand its address to pointer-based overloads.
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
    [Guid("DDF57CBA-9543-46E4-A12B-F207A0FE7FED")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11ClassLinkage_unmanaged : IComIID
    {
        /// <summary>
        /// Matches the Guid attribute on this struct, given as numeric parts.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid(0xDDF57CBAu, 0x9543, 0x46E4, 0xA1, 0x2B, 0xF2, 0x07, 0xA0, 0xFE, 0x7F, 0xED);

        /// <summary>
        /// Kept as the first field so the struct lines up with the native object, whose pointer
        /// addresses it.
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
                // A null pointer leaves ppvObject null, and the HRESULT is returned rather than
                // thrown, so callers must check it.
                ppvObject = pObject == null ? default(T) : (T)Marshal.GetObjectForIUnknown((IntPtr)pObject);
                return __retVal;
            }
            finally
            {
                if (pObject != null)
                {
                    // Drops the query's reference once the wrapper holds its own; being in
                    // finally, it also runs when the cast to T fails.
                    Marshal.Release((IntPtr)pObject);
                }
            }
        }

        [OverloadResolutionPriority(1)]
        internal void GetPrivateData(in Guid guid, ref uint pDataSize, [Optional] void* pData)
        {
            // An in argument can refer to movable heap memory, so it is pinned only for the length
            // of the native call.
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
