using System.CodeDom.Compiler;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi.Common
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe struct DXGI_GAMMA_CONTROL_CAPABILITIES
    {
        internal BOOL ScaleAndOffsetSupported;
        internal float MaxConvertedValue;
        internal float MinConvertedValue;
        internal uint NumGammaControlPoints;
        internal fixed float ControlPointPositions[1025];
    }
}
