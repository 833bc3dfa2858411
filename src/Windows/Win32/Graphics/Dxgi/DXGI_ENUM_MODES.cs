using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum DXGI_ENUM_MODES : uint
    {
        DXGI_ENUM_MODES_INTERLACED = 1u,
        DXGI_ENUM_MODES_SCALING = 2u,
        DXGI_ENUM_MODES_STEREO = 4u,
        DXGI_ENUM_MODES_DISABLED_STEREO = 8u,
    }
}
