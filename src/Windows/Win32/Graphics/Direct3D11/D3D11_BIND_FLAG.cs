/*
 * A flags type for texture binding; it has no named members, so callers cast raw values.
 */
namespace Windows.Win32.Graphics.Direct3D11
{
    [global::System.Flags]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum D3D11_BIND_FLAG : uint
    {
    }
}
