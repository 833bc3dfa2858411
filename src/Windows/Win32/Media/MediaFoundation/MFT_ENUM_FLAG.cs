/*
 * Which kinds of transform MFTEnumEx lists (synchronous, asynchronous, hardware ...).
 */
namespace Windows.Win32.Media.MediaFoundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Flags]
    internal enum MFT_ENUM_FLAG : uint
    {
        MFT_ENUM_FLAG_SYNCMFT = 0x00000001,
        MFT_ENUM_FLAG_ASYNCMFT = 0x00000002,
        MFT_ENUM_FLAG_HARDWARE = 0x00000004,
        MFT_ENUM_FLAG_FIELDOFUSE = 0x00000008,
        MFT_ENUM_FLAG_LOCALMFT = 0x00000010,
        MFT_ENUM_FLAG_TRANSCODE_ONLY = 0x00000020,
        MFT_ENUM_FLAG_SORTANDFILTER = 0x00000040,
        /// <summary>
        /// ALL is the OR of the first six bits, 0x01 through 0x20, giving 0x3F; it does not include
        /// SORTANDFILTER, 0x40, which is added separately when wanted.
        /// </summary>
        MFT_ENUM_FLAG_ALL = 0x0000003F,
    }
}
