/*
 * Hand-written stand-in for the CsWin32-generated PROPVARIANT structs. The attribute-store
 * vtables (IMFAttributes and the interfaces derived from it) name them in slots the agent does
 * not call, so each holds only the native layout: the VT_ type, three reserved words and the
 * two-pointer value union.
 */
namespace Windows.Win32.System.Com.StructuredStorage
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct PROPVARIANT
    {
        internal ushort vt;
        internal ushort wReserved1, wReserved2, wReserved3;
        internal nint value0, value1;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct PROPVARIANT_unmanaged
    {
        internal ushort vt;
        internal ushort wReserved1, wReserved2, wReserved3;
        internal nint value0, value1;
    }
}
