/*
 * Values of MF_MT_YUV_MATRIX: the RGB to YUV conversion matrix of a video type.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MFVideoTransferMatrix
    {
        MFVideoTransferMatrix_Unknown = 0,
        MFVideoTransferMatrix_BT709 = 1,
        MFVideoTransferMatrix_BT601 = 2,
        MFVideoTransferMatrix_SMPTE240M = 3,
        MFVideoTransferMatrix_BT2020_10 = 4,
        MFVideoTransferMatrix_BT2020_12 = 5,
        MFVideoTransferMatrix_Last = 6,
        MFVideoTransferMatrix_ForceDWORD = 2147483647,
    }
}
