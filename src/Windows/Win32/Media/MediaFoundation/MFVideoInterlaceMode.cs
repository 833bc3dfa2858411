/*
 * Values of MF_MT_INTERLACE_MODE.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// No member has the value 1, and Last and ForceDWORD are range markers rather than modes a
    /// stream can have.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MFVideoInterlaceMode
    {
        MFVideoInterlace_Unknown = 0,
        MFVideoInterlace_Progressive = 2,
        MFVideoInterlace_FieldInterleavedUpperFirst = 3,
        MFVideoInterlace_FieldInterleavedLowerFirst = 4,
        MFVideoInterlace_FieldSingleUpper = 5,
        MFVideoInterlace_FieldSingleLower = 6,
        MFVideoInterlace_MixedInterlaceOrProgressive = 7,
        MFVideoInterlace_Last = 8,
        MFVideoInterlace_ForceDWORD = 2147483647,
    }
}
