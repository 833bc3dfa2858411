/*
 * What a transform needs of output samples: flags (_MFT_OUTPUT_STREAM_INFO_FLAGS), the minimum
 * buffer size and the buffer alignment.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct MFT_OUTPUT_STREAM_INFO
    {
        internal uint dwFlags;
        internal uint cbSize;
        internal uint cbAlignment;
    }
}
