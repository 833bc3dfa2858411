/*
 * CPU access flags for a texture; the two bits can be combined, since the enum is marked Flags.
 */
namespace Windows.Win32.Graphics.Direct3D11
{
    [global::System.Flags]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum D3D11_CPU_ACCESS_FLAG : uint
    {
        D3D11_CPU_ACCESS_WRITE = 65536U,
        D3D11_CPU_ACCESS_READ = 131072U,
    }
}
