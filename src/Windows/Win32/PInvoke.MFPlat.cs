/*
 * The Media Foundation platform functions the H.264 encoder calls (startup and shutdown, transform
 * enumeration, sample, memory buffer and media type creation) and the attribute, format and
 * category Guids it names. MFTEnumEx has a friendly overload taking the type filters as optional
 * structs and pinning the out arguments for the pointer-based import.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;

namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static partial class PInvoke
    {
        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern HRESULT MFStartup(uint Version, uint dwFlags);

        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern HRESULT MFShutdown();

        /// <summary>
        /// A null filter (no value) matches any type; the returned array and every activation in it
        /// belong to the caller (Release each, then CoTaskMemFree the array).
        /// </summary>
        internal static unsafe HRESULT MFTEnumEx(global::System.Guid guidCategory, MFT_ENUM_FLAG Flags, MFT_REGISTER_TYPE_INFO? pInputType, MFT_REGISTER_TYPE_INFO? pOutputType, out IMFActivate_unmanaged** pppMFTActivate, out uint pnumMFTActivate)
        {
            fixed (uint* pnumMFTActivateLocal = &pnumMFTActivate)
            {
                fixed (IMFActivate_unmanaged*** pppMFTActivateLocal = &pppMFTActivate)
                {
                    MFT_REGISTER_TYPE_INFO pInputTypeLocal = pInputType ?? default(MFT_REGISTER_TYPE_INFO);
                    MFT_REGISTER_TYPE_INFO pOutputTypeLocal = pOutputType ?? default(MFT_REGISTER_TYPE_INFO);
                    return PInvoke.MFTEnumEx(guidCategory, Flags, pInputType.HasValue ? &pInputTypeLocal : null, pOutputType.HasValue ? &pOutputTypeLocal : null, pppMFTActivateLocal, pnumMFTActivateLocal);
                }
            }
        }

        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern unsafe HRESULT MFTEnumEx(global::System.Guid guidCategory, MFT_ENUM_FLAG Flags, [Optional] MFT_REGISTER_TYPE_INFO* pInputType, [Optional] MFT_REGISTER_TYPE_INFO* pOutputType, IMFActivate_unmanaged*** pppMFTActivate, uint* pnumMFTActivate);

        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern HRESULT MFCreateSample(out IMFSample ppIMFSample);

        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern HRESULT MFCreateMemoryBuffer(uint cbMaxLength, out IMFMediaBuffer ppBuffer);

        [DllImport("MFPlat.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern HRESULT MFCreateMediaType(out IMFMediaType ppMFType);

        internal static readonly global::System.Guid MFT_CATEGORY_VIDEO_ENCODER = new global::System.Guid(0xF79EAC7D, 0xE545, 0x4387, 0xBD, 0xEE, 0xD6, 0x47, 0xD7, 0xBD, 0xE4, 0x2A);
        internal static readonly global::System.Guid MFT_FRIENDLY_NAME_Attribute = new global::System.Guid(0x314FFBAE, 0x5B41, 0x4C95, 0x9C, 0x19, 0x4E, 0x7D, 0x58, 0x6F, 0xAC, 0xE3);
        internal static readonly global::System.Guid MFMediaType_Video = new global::System.Guid(0x73646976, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
        internal static readonly global::System.Guid MFVideoFormat_NV12 = new global::System.Guid(0x3231564E, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
        internal static readonly global::System.Guid MFVideoFormat_H264 = new global::System.Guid(0x34363248, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
        internal static readonly global::System.Guid MFSampleExtension_CleanPoint = new global::System.Guid(0x9CDF01D8, 0xA0F0, 0x43BA, 0xB0, 0x77, 0xEA, 0xA0, 0x6C, 0xBD, 0x72, 0x8A);
        internal static readonly global::System.Guid MF_MT_MAJOR_TYPE = new global::System.Guid(0x48EBA18E, 0xF8C9, 0x4687, 0xBF, 0x11, 0x0A, 0x74, 0xC9, 0xF9, 0x6A, 0x8F);
        internal static readonly global::System.Guid MF_MT_SUBTYPE = new global::System.Guid(0xF7E34C9A, 0x42E8, 0x4714, 0xB7, 0x4B, 0xCB, 0x29, 0xD7, 0x2C, 0x35, 0xE5);
        internal static readonly global::System.Guid MF_MT_FRAME_SIZE = new global::System.Guid(0x1652C33D, 0xD6B2, 0x4012, 0xB8, 0x34, 0x72, 0x03, 0x08, 0x49, 0xA3, 0x7D);
        internal static readonly global::System.Guid MF_MT_FRAME_RATE = new global::System.Guid(0xC459A2E8, 0x3D2C, 0x4E44, 0xB1, 0x32, 0xFE, 0xE5, 0x15, 0x6C, 0x7B, 0xB0);
        internal static readonly global::System.Guid MF_MT_INTERLACE_MODE = new global::System.Guid(0xE2724BB8, 0xE676, 0x4806, 0xB4, 0xB2, 0xA8, 0xD6, 0xEF, 0xB4, 0x4C, 0xCD);
        internal static readonly global::System.Guid MF_MT_YUV_MATRIX = new global::System.Guid(0x3E23D450, 0x2C75, 0x4D25, 0xA0, 0x0E, 0xB9, 0x16, 0x70, 0xD1, 0x23, 0x27);
        internal static readonly global::System.Guid MF_MT_VIDEO_NOMINAL_RANGE = new global::System.Guid(0xC21B8EE5, 0xB956, 0x4071, 0x8D, 0xAF, 0x32, 0x5E, 0xDF, 0x5C, 0xAB, 0x11);
        internal static readonly global::System.Guid MF_MT_AVG_BITRATE = new global::System.Guid(0x20332624, 0xFB0D, 0x4D9E, 0xBD, 0x0D, 0xCB, 0xF6, 0x78, 0x6C, 0x10, 0x2E);
        internal static readonly global::System.Guid MF_MT_MPEG2_PROFILE = new global::System.Guid(0xAD76A80B, 0x2D5C, 0x4E0B, 0xB3, 0x75, 0x64, 0xE5, 0x20, 0x13, 0x70, 0x36);
        internal static readonly global::System.Guid MF_MT_MPEG_SEQUENCE_HEADER = new global::System.Guid(0x3C036DE7, 0x3AD0, 0x4C9E, 0x92, 0x16, 0xEE, 0x6D, 0x6A, 0xC2, 0x1C, 0xB3);
    }
}
