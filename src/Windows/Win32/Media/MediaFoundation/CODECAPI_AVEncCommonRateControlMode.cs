/*
 * Names the codec property CODECAPI_AVEncCommonRateControlMode (VT_UI4, an eAVEncCommonRateControlMode) by its Guid; callers pass typeof(CODECAPI_AVEncCommonRateControlMode).GUID
 * to ICodecAPI.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("1C0608E9-370C-4710-8A58-CB6181C42423")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct CODECAPI_AVEncCommonRateControlMode
    {
    }
}
