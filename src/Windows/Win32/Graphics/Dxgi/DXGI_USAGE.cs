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
    internal enum DXGI_USAGE : uint
    {
        DXGI_USAGE_SHADER_INPUT = 16u,
        DXGI_USAGE_RENDER_TARGET_OUTPUT = 32u,
        DXGI_USAGE_BACK_BUFFER = 64u,
        DXGI_USAGE_SHARED = 128u,
        DXGI_USAGE_READ_ONLY = 256u,
        DXGI_USAGE_DISCARD_ON_PRESENT = 512u,
        DXGI_USAGE_UNORDERED_ACCESS = 1024u,
    }
}
