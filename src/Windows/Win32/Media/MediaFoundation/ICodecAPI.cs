/*
 * The codec property interface an encoder transform also implements: each setting (rate control,
 * bitrate, GOP size, low latency, forced key frame ...) is named by a CODECAPI_ Guid and carried
 * as a VARIANT. Members in the vtable order of icodecapi.h.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Variant;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Every method takes the property as a pointer to its Guid, so a caller copies the CODECAPI_
    /// Guid into a local and passes its address. Methods without PreserveSig turn a failing HRESULT
    /// into a COMException.
    /// </summary>
    [Guid("901DB4C7-31CE-41A2-85DC-8FA0BF41B8DA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface ICodecAPI
    {
        /// <summary>
        /// Returns the HRESULT instead of throwing, so an unsupported property is an ordinary
        /// result: S_OK means the codec supports it, and any other code means it does not.
        /// </summary>
        [PreserveSig()]
        unsafe HRESULT IsSupported(global::System.Guid* Api);
        [PreserveSig()]
        unsafe HRESULT IsModifiable(global::System.Guid* Api);
        unsafe void GetParameterRange(global::System.Guid* Api, [MarshalAs(UnmanagedType.Struct)] out object ValueMin, [MarshalAs(UnmanagedType.Struct)] out object ValueMax, [MarshalAs(UnmanagedType.Struct)] out object SteppingDelta);
        /// <summary>
        /// Returns a native array of ValuesCount VARIANTs rather than marshaled objects, so each
        /// element is read through the pointer.
        /// </summary>
        unsafe void GetParameterValues(global::System.Guid* Api, out VARIANT_unmanaged* Values, out uint ValuesCount);
        unsafe void GetDefaultValue(global::System.Guid* Api, [MarshalAs(UnmanagedType.Struct)] out object Value);
        unsafe void GetValue(global::System.Guid* Api, [MarshalAs(UnmanagedType.Struct)] out object Value);
        /// <summary>
        /// The in object is marshaled as a VARIANT passed by pointer, so its boxed type picks the
        /// VARIANT type: a boxed uint becomes VT_UI4 and a bool becomes VT_BOOL.
        /// </summary>
        unsafe void SetValue(global::System.Guid* Api, [MarshalAs(UnmanagedType.Struct)] in object Value);
        unsafe void RegisterForEvent(global::System.Guid* Api, nint userData);
        unsafe void UnregisterForEvent(global::System.Guid* Api);
        void SetAllDefaults();
        unsafe void SetValueWithNotify(global::System.Guid* Api, [MarshalAs(UnmanagedType.Struct)] in object Value, global::System.Guid** ChangedParam, out uint ChangedParamCount);
        unsafe void SetAllDefaultsWithNotify(global::System.Guid** ChangedParam, out uint ChangedParamCount);
        void GetAllSettings(IStream __MIDL__ICodecAPI0000);
        void SetAllSettings(IStream __MIDL__ICodecAPI0001);
        unsafe void SetAllSettingsWithNotify(IStream __MIDL__ICodecAPI0002, global::System.Guid** ChangedParam, out uint ChangedParamCount);
    }
}
