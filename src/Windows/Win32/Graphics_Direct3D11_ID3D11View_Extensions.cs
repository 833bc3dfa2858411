/*
 * Lets C# code pass a GUID by readonly reference to the private-data calls of a Direct3D 11 view
 * instead of passing a raw pointer. Each overload pins the caller's GUID for one call and forwards
 * it to the pointer-based view method of the same name.
 */
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Direct3D11_ID3D11View_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Direct3D11.ID3D11View.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Direct3D11.ID3D11View @this, in global::System.Guid guid, ref uint pDataSize, [global::System.Runtime.InteropServices.Optional] void* pData)
        {
            // Pinning is needed because an in or ref argument may refer to a field or array element
            // on the managed heap, which the collector could move during the call.
            fixed (uint* pDataSizeLocal = &pDataSize)
            {
                fixed (global::System.Guid* guidLocal = &guid)
                {
                    @this.GetPrivateData(guidLocal, pDataSizeLocal, pData);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Direct3D11.ID3D11View.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Direct3D11.ID3D11View @this, in global::System.Guid guid, uint DataSize, [global::System.Runtime.InteropServices.Optional] void* pData)
        {
            // Only the GUID is pinned here, so pData must already point to at least DataSize bytes
            // that stay valid through the call.
            fixed (global::System.Guid* guidLocal = &guid)
            {
                @this.SetPrivateData(guidLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Direct3D11.ID3D11View.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Direct3D11.ID3D11View @this, in global::System.Guid guid, [global::System.Runtime.InteropServices.Optional] object pData)
        {
            // The interface object is marshaled by the runtime's COM interop, so it needs no
            // pinning here.
            fixed (global::System.Guid* guidLocal = &guid)
            {
                @this.SetPrivateDataInterface(guidLocal, pData);
            }
        }
    }
}
