using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct DXGI_MODE_DESC1
    {
        internal uint Width;
        internal uint Height;
        internal DXGI_RATIONAL RefreshRate;
        internal DXGI_FORMAT Format;
        internal DXGI_MODE_SCANLINE_ORDER ScanlineOrdering;
        internal DXGI_MODE_SCALING Scaling;
        internal BOOL Stereo;
    }
}
