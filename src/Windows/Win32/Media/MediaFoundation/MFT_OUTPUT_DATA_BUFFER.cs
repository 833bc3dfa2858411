/*
 * One output stream's slot for IMFTransform.ProcessOutput: the caller's sample (or null when the
 * transform provides samples), the status bits and any events the transform hands back.
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct MFT_OUTPUT_DATA_BUFFER
    {
        internal uint dwStreamID;
        internal IMFSample pSample;
        internal uint dwStatus;
        internal IMFCollection pEvents;
    }
}
