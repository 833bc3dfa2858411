/*
 * Names the codec property CODECAPI_AVEncMPVGOPSize (VT_UI4, frames between key frames) by its Guid; callers pass typeof(CODECAPI_AVEncMPVGOPSize).GUID
 * to ICodecAPI.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("95F31B26-95A4-41AA-9303-246A7FC6EEF1")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct CODECAPI_AVEncMPVGOPSize
    {
    }
}
