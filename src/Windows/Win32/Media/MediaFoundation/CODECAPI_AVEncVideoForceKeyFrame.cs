/*
 * Names the codec property CODECAPI_AVEncVideoForceKeyFrame (VT_UI4, nonzero makes the next frame a key frame) by its Guid; callers pass typeof(CODECAPI_AVEncVideoForceKeyFrame).GUID
 * to ICodecAPI.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("398C1B98-8353-475A-9EF2-8F265D260345")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct CODECAPI_AVEncVideoForceKeyFrame
    {
    }
}
