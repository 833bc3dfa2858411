/*
 * Names the codec property CODECAPI_AVEncCommonMeanBitRate (VT_UI4, bits per second) by its Guid; callers pass typeof(CODECAPI_AVEncCommonMeanBitRate).GUID
 * to ICodecAPI.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("F7222374-2144-4815-B550-A37F8E12EE52")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct CODECAPI_AVEncCommonMeanBitRate
    {
    }
}
