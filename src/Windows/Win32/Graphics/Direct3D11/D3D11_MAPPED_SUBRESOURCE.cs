/*
 * Filled in by a successful Map call: pData is the first row, and rows lie RowPitch bytes apart.
 */
namespace Windows.Win32.Graphics.Direct3D11
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe struct D3D11_MAPPED_SUBRESOURCE
    {
        internal void* pData;
        internal uint RowPitch;
        internal uint DepthPitch;
    }
}
