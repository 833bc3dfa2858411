/*
 * Mirrors the native three-dimensional texture description for native calls, with sequential
 * layout keeping field order. It carries a Depth field and no array size, unlike the 1D and 2D
 * descriptions. Flag sets are stored as raw 32-bit unsigned integers and read or written as typed
 * enums through casting properties.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11
{
    /// <summary>Represents the [<b>D3D11_TEXTURE3D_DESC</b>] structure.</summary>
    [StructLayout(LayoutKind.Sequential)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct D3D11_TEXTURE3D_DESC
    {
                internal uint Width;

                internal uint Height;

                internal uint Depth;

                internal uint MipLevels;

                internal DXGI_FORMAT Format;

                internal D3D11_USAGE Usage;

            /// <summary>
            /// No validation happens in either direction; a value such as (D3D11_BIND_FLAG)0 is
            /// stored as 0 and read back as 0.
            /// </summary>
            private uint _BindFlags;
        internal D3D11_BIND_FLAG BindFlags { get => (D3D11_BIND_FLAG)_BindFlags; set => _BindFlags = (uint)value; }

            private uint _CPUAccessFlags;
        internal D3D11_CPU_ACCESS_FLAG CPUAccessFlags { get => (D3D11_CPU_ACCESS_FLAG)_CPUAccessFlags; set => _CPUAccessFlags = (uint)value; }

            private uint _MiscFlags;
        internal D3D11_RESOURCE_MISC_FLAG MiscFlags { get => (D3D11_RESOURCE_MISC_FLAG)_MiscFlags; set => _MiscFlags = (uint)value; }
    }
}
