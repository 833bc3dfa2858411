/*
 * Messages a client sends a transform through IMFTransform.ProcessMessage: commands (flush,
 * drain) and notifications (streaming begins or ends).
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MFT_MESSAGE_TYPE
    {
        MFT_MESSAGE_COMMAND_FLUSH = 0,
        MFT_MESSAGE_COMMAND_DRAIN = 1,
        MFT_MESSAGE_SET_D3D_MANAGER = 2,
        MFT_MESSAGE_NOTIFY_BEGIN_STREAMING = 268435456,
        MFT_MESSAGE_NOTIFY_END_STREAMING = 268435457,
        MFT_MESSAGE_NOTIFY_END_OF_STREAM = 268435458,
        MFT_MESSAGE_NOTIFY_START_OF_STREAM = 268435459,
        MFT_MESSAGE_COMMAND_MARKER = 536870912,
    }
}
