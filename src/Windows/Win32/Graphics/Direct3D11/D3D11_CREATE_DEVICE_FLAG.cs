/*
 * Device creation flags; only BGRA support is named, so other bits need explicit casts.
 */
namespace Windows.Win32.Graphics.Direct3D11
{
    [global::System.Flags]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum D3D11_CREATE_DEVICE_FLAG : uint
    {
        D3D11_CREATE_DEVICE_BGRA_SUPPORT = 32U,
    }
}
