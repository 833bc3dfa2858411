/*
 * Hand-written stand-in for the CsWin32-generated VARIANT_unmanaged struct, named by
 * ICodecAPI.GetParameterValues, which the agent does not call: only the native layout (the VT_
 * type, three reserved words and the two-pointer value union).
 */
namespace Windows.Win32.System.Variant
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct VARIANT_unmanaged
    {
        internal ushort vt;
        internal ushort wReserved1, wReserved2, wReserved3;
        internal nint value0, value1;
    }
}
