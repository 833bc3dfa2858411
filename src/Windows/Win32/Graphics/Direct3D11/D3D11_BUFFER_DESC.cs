/*
 * Mirrors the native Direct3D 11 buffer description so it can be passed to native calls by pointer
 * or filled by them. Sequential layout keeps the fields in declaration order to match native
 * memory. The three flag sets sit in private enum-typed fields behind plain get/set properties.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11
{
    /// <summary>Represents the [<b>D3D11_BUFFER_DESC</b>] structure.</summary>
    [StructLayout(LayoutKind.Sequential)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct D3D11_BUFFER_DESC
    {
                internal uint ByteWidth;

                internal D3D11_USAGE Usage;

            /// <summary>
            /// The property and its backing field add no checks, so any flag combination is stored
            /// exactly as given.
            /// </summary>
            private D3D11_BIND_FLAG _BindFlags;
        internal D3D11_BIND_FLAG BindFlags { get => _BindFlags; set => _BindFlags = value; }

            private D3D11_CPU_ACCESS_FLAG _CPUAccessFlags;
        internal D3D11_CPU_ACCESS_FLAG CPUAccessFlags { get => _CPUAccessFlags; set => _CPUAccessFlags = value; }

            private D3D11_RESOURCE_MISC_FLAG _MiscFlags;
        internal D3D11_RESOURCE_MISC_FLAG MiscFlags { get => _MiscFlags; set => _MiscFlags = value; }

                internal uint StructureByteStride;
    }
}
