/*
 * What a transform needs of input samples: latency, flags, buffer size, lookahead and alignment.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct MFT_INPUT_STREAM_INFO
    {
        internal long hnsMaxLatency;
        internal uint dwFlags;
        internal uint cbSize;
        internal uint cbMaxLookahead;
        internal uint cbAlignment;
    }
}
