/*
 * Mirrors the native two-dimensional texture description for passing to and from native calls,
 * with sequential layout keeping field order. Size, mip count, array size, format, the nested
 * multisample description and usage are plain fields. Each flag set is kept as a raw 32-bit
 * unsigned integer and shown as a typed enum through a casting property.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11
{
    /// <summary>Represents the [<b>D3D11_TEXTURE2D_DESC</b>] structure.</summary>
    [StructLayout(LayoutKind.Sequential)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct D3D11_TEXTURE2D_DESC
    {
                internal uint Width;

                internal uint Height;

                internal uint MipLevels;

                internal uint ArraySize;

                internal DXGI_FORMAT Format;

                internal DXGI_SAMPLE_DESC SampleDesc;

                internal D3D11_USAGE Usage;

            /// <summary>
            /// Storing a uint keeps the field 32 bits wide whatever the enum's type; the cast
            /// passes any value, named or not, straight through.
            /// </summary>
            private uint _BindFlags;
        internal D3D11_BIND_FLAG BindFlags { get => (D3D11_BIND_FLAG)_BindFlags; set => _BindFlags = (uint)value; }

            private uint _CPUAccessFlags;
        internal D3D11_CPU_ACCESS_FLAG CPUAccessFlags { get => (D3D11_CPU_ACCESS_FLAG)_CPUAccessFlags; set => _CPUAccessFlags = (uint)value; }

            private uint _MiscFlags;
        internal D3D11_RESOURCE_MISC_FLAG MiscFlags { get => (D3D11_RESOURCE_MISC_FLAG)_MiscFlags; set => _MiscFlags = (uint)value; }
    }
}
