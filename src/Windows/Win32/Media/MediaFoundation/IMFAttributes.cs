/*
 * The Media Foundation attribute store: values of a few fixed types keyed by Guid. Media types,
 * samples and activation objects all derive from it, so its thirty methods come first in each of
 * their vtables (order as in mfobjects.h). GetUINT32 keeps its HRESULT so a missing key can be
 * tested without an exception; the rest throw on failure.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Each Guid* key must point at a Guid that stays in place for the whole call; a caller
    /// typically copies the key into a local and takes its address inside an unsafe block.
    /// </summary>
    [Guid("2CD2D921-C447-44A7-A13C-4ADABFC247E3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IMFAttributes
    {
        unsafe void GetItem(global::System.Guid* guidKey, [Optional] PROPVARIANT_unmanaged* pValue);
        unsafe void GetItemType(global::System.Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);
        unsafe void CompareItem(global::System.Guid* guidKey, in PROPVARIANT Value, BOOL* pbResult);
        unsafe void Compare([Optional] IMFAttributes pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);
        [PreserveSig()]
        unsafe HRESULT GetUINT32(global::System.Guid* guidKey, out uint punValue);
        unsafe void GetUINT64(global::System.Guid* guidKey, out ulong punValue);
        unsafe void GetDouble(global::System.Guid* guidKey, out double pfValue);
        unsafe void GetGUID(global::System.Guid* guidKey, global::System.Guid* pguidValue);
        /// <summary>
        /// GetStringLength counts characters without the terminating null while cchBufSize here
        /// includes it, so a 5-character value needs a 6-character buffer.
        /// </summary>
        unsafe void GetStringLength(global::System.Guid* guidKey, out uint pcchLength);
        unsafe void GetString(global::System.Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);
        /// <summary>
        /// The callee allocates the string and the caller frees it with CoTaskMemFree; pcchLength
        /// excludes the terminator.
        /// </summary>
        unsafe void GetAllocatedString(global::System.Guid* guidKey, PWSTR* ppwszValue, out uint pcchLength);
        unsafe void GetBlobSize(global::System.Guid* guidKey, out uint pcbBlobSize);
        unsafe void GetBlob(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)][Out] byte[] pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);
        /// <summary>
        /// The callee allocates the pcbSize bytes and the caller frees them with CoTaskMemFree.
        /// </summary>
        unsafe void GetAllocatedBlob(global::System.Guid* guidKey, byte** ppBuf, out uint pcbSize);
        /// <summary>
        /// Returns a raw pointer for the interface riid names, so the caller wraps it and releases
        /// the raw reference.
        /// </summary>
        unsafe void GetUnknown(global::System.Guid* guidKey, global::System.Guid* riid, out void* ppv);
        unsafe void SetItem(global::System.Guid* guidKey, in PROPVARIANT Value);
        unsafe void DeleteItem(global::System.Guid* guidKey);
        void DeleteAllItems();
        unsafe void SetUINT32(global::System.Guid* guidKey, uint unValue);
        unsafe void SetUINT64(global::System.Guid* guidKey, ulong unValue);
        unsafe void SetDouble(global::System.Guid* guidKey, double fValue);
        unsafe void SetGUID(global::System.Guid* guidKey, global::System.Guid* guidValue);
        unsafe void SetString(global::System.Guid* guidKey, PCWSTR wszValue);
        unsafe void SetBlob(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pBuf, uint cbBufSize);
        unsafe void SetUnknown(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        /// <summary>
        /// LockStore keeps other threads out of the store until the matching UnlockStore, so every
        /// LockStore needs one UnlockStore, even when an exception is thrown in between.
        /// </summary>
        void LockStore();
        void UnlockStore();
        void GetCount(out uint pcItems);
        /// <summary>
        /// Valid indexes run from 0 to GetCount minus one; with 3 items, index 3 fails and throws.
        /// pValue may be null to read only the key.
        /// </summary>
        unsafe void GetItemByIndex(uint unIndex, global::System.Guid* pguidKey, [Optional] PROPVARIANT_unmanaged* pValue);
        void CopyAllItems(IMFAttributes pDest);
    }
}
