/*
 * Values of MF_MT_VIDEO_NOMINAL_RANGE: full (0-255) or limited (16-235) sample range.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Normal shares 1 with 0_255 and Wide shares 2 with 16_235, so ToString of either value may
    /// return either name; compare values, not names.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MFNominalRange
    {
        MFNominalRange_Unknown = 0,
        MFNominalRange_Normal = 1,
        MFNominalRange_Wide = 2,
        MFNominalRange_0_255 = 1,
        MFNominalRange_16_235 = 2,
        MFNominalRange_48_208 = 3,
        MFNominalRange_64_127 = 4,
        MFNominalRange_Last = 5,
        MFNominalRange_ForceDWORD = 2147483647,
    }
}
