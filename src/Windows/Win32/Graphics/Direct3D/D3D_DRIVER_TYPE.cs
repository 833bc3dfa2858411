/*
 * Names the two Direct3D driver kinds this code can pass when creating a device.
 */
namespace Windows.Win32.Graphics.Direct3D
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum D3D_DRIVER_TYPE : int
    {
        D3D_DRIVER_TYPE_UNKNOWN = 0,
        D3D_DRIVER_TYPE_HARDWARE = 1,
    }
}
