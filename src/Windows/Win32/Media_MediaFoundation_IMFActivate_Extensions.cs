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
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetItem(guidKey2, pValue);
            }
        }

        /// <summary>
        /// Both the key and the out type are pinned; the type reported shows which typed getter
        /// fits the item.
        /// </summary>
        internal static unsafe void GetItemType(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out MF_ATTRIBUTE_TYPE pType)
        {
            fixed (MF_ATTRIBUTE_TYPE* pType2 = &pType)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetItemType(guidKey2, pType2);
            }
        }

        /// <summary>
        /// Value is compared with the item stored under this key, and the BOOL result is written
        /// through its pinned address.
        /// </summary>
        internal static unsafe void CompareItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in PROPVARIANT Value, out BOOL pbResult)
        {
            fixed (BOOL* pbResult2 = &pbResult)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.CompareItem(guidKey2, Value, pbResult2);
            }
        }

        /// <summary>
        /// pTheirs may be null. MatchType is forwarded unchanged, and the outcome is written into
        /// the caller's pinned BOOL.
        /// </summary>
        internal static unsafe void Compare(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, [global::System.Runtime.InteropServices.Optional] Windows.Win32.Media.MediaFoundation.IMFAttributes pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, out BOOL pbResult)
        {
            fixed (BOOL* pbResult2 = &pbResult)
            {
                @this.Compare(pTheirs, MatchType, pbResult2);
            }
        }

        /// <summary>
        /// The numeric getters pin only the key; the value comes back through an ordinary out
        /// argument.
        /// </summary>
        internal static unsafe void GetUINT32(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint punValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetUINT32(guidKey2, out punValue);
            }
        }

        internal static unsafe void GetUINT64(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out ulong punValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetUINT64(guidKey2, out punValue);
            }
        }

        internal static unsafe void GetDouble(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out double pfValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetDouble(guidKey2, out pfValue);
            }
        }

        /// <summary>
        /// The Guid value gets its own pin because the interface takes a pointer for it, unlike the
        /// numeric getters.
        /// </summary>
        internal static unsafe void GetGUID(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out global::System.Guid pguidValue)
        {
            fixed (global::System.Guid* pguidValue2 = &pguidValue)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetGUID(guidKey2, pguidValue2);
            }
        }

        /// <summary>
        /// The reported length excludes the terminating null, so a GetString buffer needs one extra
        /// character. For example, a 5-character value reports 5 and needs a 6-character buffer.
        /// </summary>
        internal static unsafe void GetStringLength(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint pcchLength)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetStringLength(guidKey2, out pcchLength);
            }
        }

        /// <summary>
        /// pwszValue must address at least cchBufSize characters. pcchLength may be null; when
        /// given, it receives the string's length.
        /// </summary>
        internal static unsafe void GetString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, PWSTR pwszValue, uint cchBufSize, [global::System.Runtime.InteropServices.Optional] uint* pcchLength)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetString(guidKey2, pwszValue, cchBufSize, pcchLength);
            }
        }

        /// <summary>
        /// The caller's out PWSTR is pinned so the native side can store its allocated string
        /// there. That memory is not freed here, and the caller releases it with CoTaskMemFree.
        /// </summary>
        internal static unsafe void GetAllocatedString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out PWSTR ppwszValue, out uint pcchLength)
        {
            fixed (PWSTR* ppwszValue2 = &ppwszValue)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetAllocatedString(guidKey2, ppwszValue2, out pcchLength);
            }
        }

        /// <summary>
        /// The size is in bytes; a buffer of that many bytes fits the whole blob for GetBlob.
        /// </summary>
        internal static unsafe void GetBlobSize(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out uint pcbBlobSize)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetBlobSize(guidKey2, out pcbBlobSize);
            }
        }

        /// <summary>
        /// cbBufSize is forwarded as given and must not exceed pBuf.Length, because the native side
        /// may write that many bytes into the array. pcbBlobSize may be null.
        /// </summary>
        internal static unsafe void GetBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte[] pBuf, uint cbBufSize, [global::System.Runtime.InteropServices.Optional] uint* pcbBlobSize)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetBlob(guidKey2, pBuf, cbBufSize, pcbBlobSize);
            }
        }

        /// <summary>
        /// ppBuf is already a pointer, so it needs no pin. The buffer allocated by the native side
        /// is not freed here, and the caller releases it with CoTaskMemFree.
        /// </summary>
        internal static unsafe void GetAllocatedBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte** ppBuf, out uint pcbSize)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.GetAllocatedBlob(guidKey2, ppBuf, out pcbSize);
            }
        }

        /// <summary>
        /// Fetches the interface stored under guidKey and asks for it as T by T's GUID. The
        /// priority attribute makes this generic form preferred when another overload could bind.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetUnknown<T>(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, out T ppv) where T : class
        {
            void* ppv2 = default;
            try
            {
                // The key pin sits inside the try, so it is released before the finally runs to
                // drop the raw reference.
                fixed (global::System.Guid* guidKey2 = &guidKey)
                {
                    global::System.Guid riid = typeof(T).GUID;
                    @this.GetUnknown(guidKey2, &riid, out ppv2);
                    // A null pointer gives null. Otherwise the wrapper takes its own reference,
                    // and an unsuitable T fails at this cast.
                    ppv = ppv2 == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppv2);
                }
            }
            finally
            {
                // Releases the reference the native call returned, including when the cast threw.
                if (ppv2 != null)
                {
                    Marshal.Release((nint)ppv2);
                }
            }
        }

        /// <summary>
        /// Value is forwarded as a managed PROPVARIANT, and the key is pinned only for the call.
        /// </summary>
        internal static unsafe void SetItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in PROPVARIANT Value)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetItem(guidKey2, Value);
            }
        }

        internal static unsafe void DeleteItem(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.DeleteItem(guidKey2);
            }
        }

        /// <summary>
        /// The numeric setters pin only the key and pass the value itself.
        /// </summary>
        internal static unsafe void SetUINT32(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, uint unValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetUINT32(guidKey2, unValue);
            }
        }

        internal static unsafe void SetUINT64(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, ulong unValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetUINT64(guidKey2, unValue);
            }
        }

        internal static unsafe void SetDouble(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, double fValue)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetDouble(guidKey2, fValue);
            }
        }

        /// <summary>
        /// Both the key and the value Guid are pinned because the interface takes a pointer to
        /// each.
        /// </summary>
        internal static unsafe void SetGUID(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, in global::System.Guid guidValue)
        {
            fixed (global::System.Guid* guidValue2 = &guidValue)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetGUID(guidKey2, guidValue2);
            }
        }

        /// <summary>
        /// Pinning a string gives a pointer to its characters, which .NET keeps null-terminated, so
        /// it can be passed as a wide string. A null string yields a null pointer.
        /// </summary>
        internal static unsafe void SetString(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, string wszValue)
        {
            fixed (char* wszValue2 = wszValue)
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetString(guidKey2, wszValue2);
            }
        }

        /// <summary>
        /// cbBufSize must not exceed pBuf.Length, because the native side reads that many bytes
        /// from the array.
        /// </summary>
        internal static unsafe void SetBlob(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, byte[] pBuf, uint cbBufSize)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetBlob(guidKey2, pBuf, cbBufSize);
            }
        }

        /// <summary>
        /// pUnknown is forwarded as a managed object to be stored under guidKey.
        /// </summary>
        internal static unsafe void SetUnknown(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, in global::System.Guid guidKey, object pUnknown)
        {
            fixed (global::System.Guid* guidKey2 = &guidKey)
            {
                @this.SetUnknown(guidKey2, pUnknown);
            }
        }

        /// <summary>
        /// unIndex must be below the store's item count. The key at that index is written into the
        /// pinned out Guid, and pValue may be null when only the key is wanted.
        /// </summary>
        internal static unsafe void GetItemByIndex(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, uint unIndex, out global::System.Guid pguidKey, [global::System.Runtime.InteropServices.Optional] PROPVARIANT_unmanaged* pValue)
        {
            fixed (global::System.Guid* pguidKey2 = &pguidKey)
            {
                @this.GetItemByIndex(unIndex, pguidKey2, pValue);
            }
        }

        /// <summary>
        /// Creates the object this activation stands for and asks for it as T by T's GUID.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void ActivateObject<T>(this Windows.Win32.Media.MediaFoundation.IMFActivate @this, out T ppv) where T : class
        {
            void* ppv2 = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.ActivateObject(&riid, out ppv2);
                // A null pointer yields null; otherwise the result is a typed wrapper holding its
                // own reference.
                ppv = ppv2 == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppv2);
            }
            finally
            {
                // Drops the raw reference from ActivateObject so that only the wrapper keeps the
                // object alive.
                if (ppv2 != null)
                {
                    Marshal.Release((nint)ppv2);
                }
            }
        }
    }
}
