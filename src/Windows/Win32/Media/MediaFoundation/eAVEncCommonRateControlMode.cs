/*
 * Values of CODECAPI_AVEncCommonRateControlMode: constant bitrate, the VBR variants and quality.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Passed to ICodecAPI.SetValue as a boxed uint so it marshals as VT_UI4; CBR is 0, so an unset
    /// field of this type means constant bitrate.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum eAVEncCommonRateControlMode
    {
        eAVEncCommonRateControlMode_CBR = 0,
        eAVEncCommonRateControlMode_PeakConstrainedVBR = 1,
        eAVEncCommonRateControlMode_UnconstrainedVBR = 2,
        eAVEncCommonRateControlMode_Quality = 3,
        eAVEncCommonRateControlMode_LowDelayVBR = 4,
        eAVEncCommonRateControlMode_GlobalVBR = 5,
        eAVEncCommonRateControlMode_GlobalLowDelayVBR = 6,
    }
}
