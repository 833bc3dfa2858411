/*
 * A major type and subtype pair, as MFTEnumEx takes it to filter transforms by input or output
 * format.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct MFT_REGISTER_TYPE_INFO
    {
        internal global::System.Guid guidMajorType;
        internal global::System.Guid guidSubtype;
    }
}
