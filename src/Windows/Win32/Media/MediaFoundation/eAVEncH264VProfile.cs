/*
 * H.264 profiles as MF_MT_MPEG2_PROFILE takes them; the values are the profile_idc numbers.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum eAVEncH264VProfile
    {
        eAVEncH264VProfile_unknown = 0,
        eAVEncH264VProfile_Simple = 66,
        eAVEncH264VProfile_Base = 66,
        eAVEncH264VProfile_Main = 77,
        eAVEncH264VProfile_High = 100,
        eAVEncH264VProfile_Extended = 88,
        eAVEncH264VProfile_ConstrainedBase = 256,
    }
}
