/*
 * Names the codec property CODECAPI_AVLowLatencyMode (VT_BOOL, low-latency encoding) by its Guid; callers pass typeof(CODECAPI_AVLowLatencyMode).GUID
 * to ICodecAPI.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("9C27891A-ED7A-40E1-88E8-B22727A024EE")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct CODECAPI_AVLowLatencyMode
    {
    }
}
