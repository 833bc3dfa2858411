/*
 * Extension methods for a media type's attribute store, taking the key (and a Guid value) by
 * readonly reference: each pins its Guid arguments with fixed and forwards their addresses to the
 * pointer-based interface method of the same name.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Media.MediaFoundation;

namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Media_MediaFoundation_IMFMediaType_Extensions
    {
        /// <summary>
        /// The size is in bytes; a missing key fails with MF_E_ATTRIBUTENOTFOUND, thrown as a
        /// COMException.
        /// </summary>
        internal static unsafe void GetBlobSize(this Windows.Win32.Media.MediaFoundation.IMFMediaType @this, in global::System.Guid guidKey, out uint pcbBlobSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetBlobSize(guidKeyLocal, out pcbBlobSize);
            }
        }

        /// <summary>
        /// cbBufSize must not exceed pBuf.Length; pcbBlobSize may be null.
        /// </summary>
        internal static unsafe void GetBlob(this Windows.Win32.Media.MediaFoundation.IMFMediaType @this, in global::System.Guid guidKey, byte[] pBuf, uint cbBufSize, [global::System.Runtime.InteropServices.Optional] uint* pcbBlobSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetBlob(guidKeyLocal, pBuf, cbBufSize, pcbBlobSize);
            }
        }

        internal static unsafe void SetUINT32(this Windows.Win32.Media.MediaFoundation.IMFMediaType @this, in global::System.Guid guidKey, uint unValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetUINT32(guidKeyLocal, unValue);
            }
        }

        internal static unsafe void SetUINT64(this Windows.Win32.Media.MediaFoundation.IMFMediaType @this, in global::System.Guid guidKey, ulong unValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetUINT64(guidKeyLocal, unValue);
            }
        }

        /// <summary>
        /// Both the key and the value Guid are pinned because the interface takes a pointer to
        /// each.
        /// </summary>
        internal static unsafe void SetGUID(this Windows.Win32.Media.MediaFoundation.IMFMediaType @this, in global::System.Guid guidKey, in global::System.Guid guidValue)
        {
            fixed (global::System.Guid* guidValueLocal = &guidValue)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetGUID(guidKeyLocal, guidValueLocal);
            }
        }
    }
}
