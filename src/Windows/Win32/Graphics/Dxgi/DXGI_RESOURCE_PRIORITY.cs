using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum DXGI_RESOURCE_PRIORITY : uint
    {
        DXGI_RESOURCE_PRIORITY_MINIMUM = 671088640u,
        DXGI_RESOURCE_PRIORITY_LOW = 1342177280u,
        DXGI_RESOURCE_PRIORITY_NORMAL = 2013265920u,
        DXGI_RESOURCE_PRIORITY_HIGH = 2684354560u,
        DXGI_RESOURCE_PRIORITY_MAXIMUM = 3355443200u,
    }
}
