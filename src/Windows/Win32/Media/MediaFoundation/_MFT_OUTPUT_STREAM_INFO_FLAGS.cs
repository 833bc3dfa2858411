/*
 * Bits of MFT_OUTPUT_STREAM_INFO.dwFlags; PROVIDES_SAMPLES means the transform allocates the
 * output samples itself.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// The values are separate bits though the enum lacks [Flags], so flags are tested with a mask:
    /// dwFlags &amp; 256 is nonzero when PROVIDES_SAMPLES is set, and then pSample is left null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum _MFT_OUTPUT_STREAM_INFO_FLAGS
    {
        MFT_OUTPUT_STREAM_WHOLE_SAMPLES = 1,
        MFT_OUTPUT_STREAM_SINGLE_SAMPLE_PER_BUFFER = 2,
        MFT_OUTPUT_STREAM_FIXED_SAMPLE_SIZE = 4,
        MFT_OUTPUT_STREAM_DISCARDABLE = 8,
        MFT_OUTPUT_STREAM_OPTIONAL = 16,
        MFT_OUTPUT_STREAM_PROVIDES_SAMPLES = 256,
        MFT_OUTPUT_STREAM_CAN_PROVIDE_SAMPLES = 512,
        MFT_OUTPUT_STREAM_LAZY_READ = 1024,
        MFT_OUTPUT_STREAM_REMOVABLE = 2048,
    }
}
