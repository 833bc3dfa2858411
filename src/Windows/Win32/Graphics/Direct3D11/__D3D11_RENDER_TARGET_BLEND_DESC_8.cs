/*
 * Holds eight render-target blend descriptions inline as fields _0 through _7, standing in for a
 * fixed-length native array. With no layout attribute the struct gets C#'s default sequential
 * layout, so the entries lie one after another in order.
 */
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11
{
    internal struct __D3D11_RENDER_TARGET_BLEND_DESC_8
    {
        /// <summary>
        /// Must equal the number of _N fields below, so adding or removing an entry means changing
        /// both together.
        /// </summary>
        private const int SpanLength = 8;

        internal D3D11_RENDER_TARGET_BLEND_DESC _0;
        internal D3D11_RENDER_TARGET_BLEND_DESC _1;
        internal D3D11_RENDER_TARGET_BLEND_DESC _2;
        internal D3D11_RENDER_TARGET_BLEND_DESC _3;
        internal D3D11_RENDER_TARGET_BLEND_DESC _4;
        internal D3D11_RENDER_TARGET_BLEND_DESC _5;
        internal D3D11_RENDER_TARGET_BLEND_DESC _6;
        internal D3D11_RENDER_TARGET_BLEND_DESC _7;

        /// <summary>
        /// Always reports 8, whatever the entries hold; it does not count entries in use.
        /// </summary>
        internal readonly int Length => SpanLength;
    }
}
