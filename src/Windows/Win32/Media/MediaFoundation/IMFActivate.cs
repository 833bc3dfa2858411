/*
 * An activation object as MFTEnumEx returns it: an attribute store (friendly name and the like)
 * that creates the transform it describes on ActivateObject and releases it on ShutdownObject.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// A ComImport interface maps methods to vtable slots by declaration order, so the thirty
    /// IMFAttributes members are redeclared here with new, in the same order, ahead of the three
    /// activation methods; dropping or reordering one would shift every later slot and call the
    /// wrong native method.
    /// </summary>
    [Guid("7FEE9E9A-4A89-47A6-899C-B6A53A70FB67"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IMFActivate : IMFAttributes
    {
        /// <summary>
        /// pValue may be null, which only tests whether guidKey is present; a missing key makes the
        /// call throw.
        /// </summary>
        new unsafe void GetItem(global::System.Guid* guidKey, [Optional] PROPVARIANT_unmanaged* pValue);
        new unsafe void GetItemType(global::System.Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);
        new unsafe void CompareItem(global::System.Guid* guidKey, in PROPVARIANT Value, BOOL* pbResult);
        new unsafe void Compare([Optional] IMFAttributes pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);
        /// <summary>
        /// Keeps its HRESULT like the base declaration; read punValue only after a success code.
        /// </summary>
        [PreserveSig()]
        new unsafe HRESULT GetUINT32(global::System.Guid* guidKey, out uint punValue);
        new unsafe void GetUINT64(global::System.Guid* guidKey, out ulong punValue);
        new unsafe void GetDouble(global::System.Guid* guidKey, out double pfValue);
        new unsafe void GetGUID(global::System.Guid* guidKey, global::System.Guid* pguidValue);
        new unsafe void GetStringLength(global::System.Guid* guidKey, out uint pcchLength);
        new unsafe void GetString(global::System.Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);
        new unsafe void GetAllocatedString(global::System.Guid* guidKey, PWSTR* ppwszValue, out uint pcchLength);
        new unsafe void GetBlobSize(global::System.Guid* guidKey, out uint pcbBlobSize);
        /// <summary>
        /// SizeParamIndex = 2 tells the marshaler the array length is cbBufSize, the third
        /// parameter, and [Out] copies the bytes back into pBuf after the call.
        /// </summary>
        new unsafe void GetBlob(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)][Out] byte[] pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);
        new unsafe void GetAllocatedBlob(global::System.Guid* guidKey, byte** ppBuf, out uint pcbSize);
        new unsafe void GetUnknown(global::System.Guid* guidKey, global::System.Guid* riid, out void* ppv);
        new unsafe void SetItem(global::System.Guid* guidKey, in PROPVARIANT Value);
        new unsafe void DeleteItem(global::System.Guid* guidKey);
        new void DeleteAllItems();
        new unsafe void SetUINT32(global::System.Guid* guidKey, uint unValue);
        new unsafe void SetUINT64(global::System.Guid* guidKey, ulong unValue);
        new unsafe void SetDouble(global::System.Guid* guidKey, double fValue);
        new unsafe void SetGUID(global::System.Guid* guidKey, global::System.Guid* guidValue);
        new unsafe void SetString(global::System.Guid* guidKey, PCWSTR wszValue);
        new unsafe void SetBlob(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pBuf, uint cbBufSize);
        new unsafe void SetUnknown(global::System.Guid* guidKey, [MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        new void LockStore();
        new void UnlockStore();
        new void GetCount(out uint pcItems);
        new unsafe void GetItemByIndex(uint unIndex, global::System.Guid* pguidKey, [Optional] PROPVARIANT_unmanaged* pValue);
        new void CopyAllItems(IMFAttributes pDest);
        /// <summary>
        /// Returns a raw, AddRef'd interface pointer for the interface riid names; the caller wraps
        /// it, for example with Marshal.GetObjectForIUnknown, and releases the raw reference
        /// itself.
        /// </summary>
        unsafe void ActivateObject(global::System.Guid* riid, out void* ppv);
        /// <summary>
        /// Shuts the created object down; DetachObject instead lets go of it without a shutdown,
        /// leaving its lifetime to whoever holds it.
        /// </summary>
        void ShutdownObject();
        void DetachObject();
    }
}
