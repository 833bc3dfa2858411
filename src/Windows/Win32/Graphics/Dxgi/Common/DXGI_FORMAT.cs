using System.CodeDom.Compiler;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi.Common
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum DXGI_FORMAT : uint
    {
        DXGI_FORMAT_UNKNOWN = 0U,
        DXGI_FORMAT_B8G8R8A8_UNORM = 87U,
    }
}
