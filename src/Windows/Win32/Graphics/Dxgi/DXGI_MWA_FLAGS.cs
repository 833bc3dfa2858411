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
    internal enum DXGI_MWA_FLAGS : uint
    {
        DXGI_MWA_NO_WINDOW_CHANGES = 1u,
        DXGI_MWA_NO_ALT_ENTER = 2u,
        DXGI_MWA_NO_PRINT_SCREEN = 4u,
        DXGI_MWA_VALID = 7u,
    }
}
