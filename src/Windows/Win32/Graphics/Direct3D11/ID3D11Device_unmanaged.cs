/*
 * Calls the native Direct3D 11 device methods this code needs, through its COM vtable, in the same
 * way as the context wrapper. Each method pins this, reads the function pointer at a fixed slot
 * and calls it with stdcall, so a value is only valid when reached through a pointer to a native
 * device. CreateTexture2D builds a texture from a description, and GetImmediateContext hands out
 * the context used for copying and mapping. Each interface received from either method needs its
 * own Release.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Direct3D11
{
    [Guid("db6f6ddb-ac77-4e88-8253-819df9bbf140")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11Device_unmanaged : IComIID
    {
        internal static readonly Guid IID_Guid = new Guid("db6f6ddb-ac77-4e88-8253-819df9bbf140");

        /// <summary>The native object pointer addresses this field, so it has to stay the first one.</summary>
        private void** lpVtbl;

        /// <summary>IUnknown::Release (vtable slot 2).</summary>
        internal uint Release()
        {
            // Pinning keeps the address passed as the native this pointer fixed for the call. The
            // return value is the remaining reference count.
            fixed (ID3D11Device_unmanaged* pThis = &this)
                return ((delegate* unmanaged[Stdcall]<ID3D11Device_unmanaged*, uint>)lpVtbl[2])(pThis);
        }

        /// <summary>ID3D11Device::CreateTexture2D (vtable slot 5).</summary>
        internal HRESULT CreateTexture2D(D3D11_TEXTURE2D_DESC* pDesc, void* pInitialData, ID3D11Texture2D_unmanaged** ppTexture2D)
        {
            // Writes the new texture to ppTexture2D only on success, so the HRESULT must be
            // checked before that pointer is used. pInitialData may be null for a texture created
            // without contents.
            fixed (ID3D11Device_unmanaged* pThis = &this)
                return ((delegate* unmanaged[Stdcall]<ID3D11Device_unmanaged*, D3D11_TEXTURE2D_DESC*, void*, ID3D11Texture2D_unmanaged**, HRESULT>)lpVtbl[5])(pThis, pDesc, pInitialData, ppTexture2D);
        }

        /// <summary>ID3D11Device::GetImmediateContext (vtable slot 40).</summary>
        internal void GetImmediateContext(ID3D11DeviceContext_unmanaged** ppImmediateContext)
        {
            // This call reports no HRESULT. The context it writes out holds a reference of its
            // own, which must be released separately from the device.
            fixed (ID3D11Device_unmanaged* pThis = &this)
                ((delegate* unmanaged[Stdcall]<ID3D11Device_unmanaged*, ID3D11DeviceContext_unmanaged**, void>)lpVtbl[40])(pThis, ppImmediateContext);
        }
    }
}
