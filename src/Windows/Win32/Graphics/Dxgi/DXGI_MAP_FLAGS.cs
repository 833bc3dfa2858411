using System.CodeDom.Compiler;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [global::System.Flags]
    internal enum DXGI_MAP_FLAGS : uint
    {
        DXGI_MAP_READ = 1U,
        DXGI_MAP_WRITE = 2U,
        DXGI_MAP_DISCARD = 4U,
    }
}
