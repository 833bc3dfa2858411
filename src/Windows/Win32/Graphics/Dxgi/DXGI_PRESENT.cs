using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [Flags]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum DXGI_PRESENT : uint
    {
        DXGI_PRESENT_TEST = 1u,
        DXGI_PRESENT_DO_NOT_SEQUENCE = 2u,
        DXGI_PRESENT_RESTART = 4u,
        DXGI_PRESENT_DO_NOT_WAIT = 8u,
        DXGI_PRESENT_STEREO_PREFER_RIGHT = 16u,
        DXGI_PRESENT_STEREO_TEMPORARY_MONO = 32u,
        DXGI_PRESENT_RESTRICT_TO_OUTPUT = 64u,
        DXGI_PRESENT_USE_DURATION = 256u,
        DXGI_PRESENT_ALLOW_TEARING = 512u,
    }
}
