/*
 * Extension methods for a Media Foundation activation object, which is also a store of attributes
 * keyed by Guid. Each attribute method pins the key Guid, and any out struct, with fixed and
 * passes their addresses to the interface method. This lets the native side read the key and write
 * results straight into the caller's variables. The typed getters and setters differ only in value
 * type. GetUnknown and ActivateObject share one pattern: the GUID of the type argument names the
 * interface wanted, the returned pointer becomes a typed runtime wrapper, and the raw reference is
 * released in a finally block. Strings and blobs arrive either in a caller buffer sized beforehand
 * or in memory allocated by the native side, which the caller must free.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.Variant;
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Media_MediaFoundation_IMFActivate_Extensions
    {
        /// <summary>
        /// pValue may be null, as the Optional attribute allows. Whatever the native side stores
        /// through a non-null pointer is not cleared here.
        /// </summary>
        internal static unsafe void GetItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, [global::System.Runtime.InteropServices.Optional] PROPVARIANT_unmanaged* pValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetItem(guidKeyLocal, pValue);
            }
        }

        /// <summary>
        /// Both the key and the out type are pinned; the type reported shows which typed getter
        /// fits the item.
        /// </summary>
        internal static unsafe void GetItemType(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
        {
            fixed (MF_ATTRIBUTE_TYPE* pTypeLocal = &pType)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetItemType(guidKeyLocal, pTypeLocal);
            }
        }

        /// <summary>
        /// Value is compared with the item stored under this key, and the BOOL result is written
        /// through its pinned address.
        /// </summary>
        internal static unsafe void CompareItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in PROPVARIANT Value, out BOOL pbResult)
        {
            fixed (BOOL* pbResultLocal = &pbResult)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.CompareItem(guidKeyLocal, Value, pbResultLocal);
            }
        }

        /// <summary>
        /// pTheirs may be null. MatchType is forwarded unchanged, and the outcome is written into
        /// the caller's pinned BOOL.
        /// </summary>
        internal static unsafe void Compare(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, [global::System.Runtime.InteropServices.Optional] Windows.Win32.Media.MediaFoundation.IMFAttributes pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
        {
            fixed (BOOL* pbResultLocal = &pbResult)
            {
                @this.Compare(pTheirs, MatchType, pbResultLocal);
            }
        }

        /// <summary>
        /// The numeric getters pin only the key; the value comes back through an ordinary out
        /// argument.
        /// </summary>
        internal static unsafe void GetUINT32(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint punValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetUINT32(guidKeyLocal, out punValue);
            }
        }

        internal static unsafe void GetUINT64(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out ulong punValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetUINT64(guidKeyLocal, out punValue);
            }
        }

        internal static unsafe void GetDouble(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out double pfValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetDouble(guidKeyLocal, out pfValue);
            }
        }

        /// <summary>
        /// The Guid value gets its own pin because the interface takes a pointer for it, unlike the
        /// numeric getters.
        /// </summary>
        internal static unsafe void GetGUID(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out global::System.Guid pguidValue)
        {
            fixed (global::System.Guid* pguidValueLocal = &pguidValue)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetGUID(guidKeyLocal, pguidValueLocal);
            }
        }

        /// <summary>
        /// The reported length excludes the terminating null, so a GetString buffer needs one extra
        /// character. For example, a 5-character value reports 5 and needs a 6-character buffer.
        /// </summary>
        internal static unsafe void GetStringLength(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint pcchLength)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetStringLength(guidKeyLocal, out pcchLength);
            }
        }

        /// <summary>
        /// pwszValue must address at least cchBufSize characters. pcchLength may be null; when
        /// given, it receives the string's length.
        /// </summary>
        internal static unsafe void GetString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, PWSTR pwszValue, uint cchBufSize, [global::System.Runtime.InteropServices.Optional] uint* pcchLength)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetString(guidKeyLocal, pwszValue, cchBufSize, pcchLength);
            }
        }

        /// <summary>
        /// The caller's out PWSTR is pinned so the native side can store its allocated string
        /// there. That memory is not freed here, and the caller releases it with CoTaskMemFree.
        /// </summary>
        internal static unsafe void GetAllocatedString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
        {
            fixed (PWSTR* ppwszValueLocal = &ppwszValue)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetAllocatedString(guidKeyLocal, ppwszValueLocal, out pcchLength);
            }
        }

        /// <summary>
        /// The size is in bytes; a buffer of that many bytes fits the whole blob for GetBlob.
        /// </summary>
        internal static unsafe void GetBlobSize(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint pcbBlobSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetBlobSize(guidKeyLocal, out pcbBlobSize);
            }
        }

        /// <summary>
        /// cbBufSize is forwarded as given and must not exceed pBuf.Length, because the native side
        /// may write that many bytes into the array. pcbBlobSize may be null.
        /// </summary>
        internal static unsafe void GetBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte[] pBuf, uint cbBufSize, [global::System.Runtime.InteropServices.Optional] uint* pcbBlobSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetBlob(guidKeyLocal, pBuf, cbBufSize, pcbBlobSize);
            }
        }

        /// <summary>
        /// ppBuf is already a pointer, so it needs no pin. The buffer allocated by the native side
        /// is not freed here, and the caller releases it with CoTaskMemFree.
        /// </summary>
        internal static unsafe void GetAllocatedBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte** ppBuf, out uint pcbSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.GetAllocatedBlob(guidKeyLocal, ppBuf, out pcbSize);
            }
        }

        /// <summary>
        /// Fetches the interface stored under guidKey and asks for it as T by T's GUID. The
        /// priority attribute makes this generic form preferred when another overload could bind.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetUnknown<T>(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out T ppv) where T : class
        {
            void* ppvLocal = default;
            try
            {
                // The key pin sits inside the try, so it is released before the finally runs to
                // drop the raw reference.
                fixed (global::System.Guid* guidKeyLocal = &guidKey)
                {
                    global::System.Guid riid = typeof(T).GUID;
                    @this.GetUnknown(guidKeyLocal, &riid, out ppvLocal);
                    // A null pointer gives null. Otherwise the wrapper takes its own reference,
                    // and an unsuitable T fails at this cast.
                    ppv = ppvLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppvLocal);
                }
            }
            finally
            {
                // Releases the reference the native call returned, including when the cast threw.
                if (ppvLocal != null)
                {
                    Marshal.Release((nint)ppvLocal);
                }
            }
        }

        /// <summary>
        /// Value is forwarded as a managed PROPVARIANT, and the key is pinned only for the call.
        /// </summary>
        internal static unsafe void SetItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in PROPVARIANT Value)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetItem(guidKeyLocal, Value);
            }
        }

        internal static unsafe void DeleteItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.DeleteItem(guidKeyLocal);
            }
        }

        /// <summary>
        /// The numeric setters pin only the key and pass the value itself.
        /// </summary>
        internal static unsafe void SetUINT32(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, uint unValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetUINT32(guidKeyLocal, unValue);
            }
        }

        internal static unsafe void SetUINT64(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, ulong unValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetUINT64(guidKeyLocal, unValue);
            }
        }

        internal static unsafe void SetDouble(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, double fValue)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetDouble(guidKeyLocal, fValue);
            }
        }

        /// <summary>
        /// Both the key and the value Guid are pinned because the interface takes a pointer to
        /// each.
        /// </summary>
        internal static unsafe void SetGUID(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in global::System.Guid guidValue)
        {
            fixed (global::System.Guid* guidValueLocal = &guidValue)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetGUID(guidKeyLocal, guidValueLocal);
            }
        }

        /// <summary>
        /// Pinning a string gives a pointer to its characters, which .NET keeps null-terminated, so
        /// it can be passed as a wide string. A null string yields a null pointer.
        /// </summary>
        internal static unsafe void SetString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, string wszValue)
        {
            fixed (char* wszValueLocal = wszValue)
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetString(guidKeyLocal, wszValueLocal);
            }
        }

        /// <summary>
        /// cbBufSize must not exceed pBuf.Length, because the native side reads that many bytes
        /// from the array.
        /// </summary>
        internal static unsafe void SetBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte[] pBuf, uint cbBufSize)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetBlob(guidKeyLocal, pBuf, cbBufSize);
            }
        }

        /// <summary>
        /// pUnknown is forwarded as a managed object to be stored under guidKey.
        /// </summary>
        internal static unsafe void SetUnknown(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, object pUnknown)
        {
            fixed (global::System.Guid* guidKeyLocal = &guidKey)
            {
                @this.SetUnknown(guidKeyLocal, pUnknown);
            }
        }

        /// <summary>
        /// unIndex must be below the store's item count. The key at that index is written into the
        /// pinned out Guid, and pValue may be null when only the key is wanted.
        /// </summary>
        internal static unsafe void GetItemByIndex(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, uint unIndex, out global::System.Guid pguidKey, [global::System.Runtime.InteropServices.Optional] PROPVARIANT_unmanaged* pValue)
        {
            fixed (global::System.Guid* pguidKeyLocal = &pguidKey)
            {
                @this.GetItemByIndex(unIndex, pguidKeyLocal, pValue);
            }
        }

        /// <summary>
        /// Creates the object this activation stands for and asks for it as T by T's GUID.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void ActivateObject<T>(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, out T ppv) where T : class
        {
            void* ppvLocal = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.ActivateObject(&riid, out ppvLocal);
                // A null pointer yields null; otherwise the result is a typed wrapper holding its
                // own reference.
                ppv = ppvLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppvLocal);
            }
            finally
            {
                // Drops the raw reference from ActivateObject so that only the wrapper keeps the
                // object alive.
                if (ppvLocal != null)
                {
                    Marshal.Release((nint)ppvLocal);
                }
            }
        }
    }
}
