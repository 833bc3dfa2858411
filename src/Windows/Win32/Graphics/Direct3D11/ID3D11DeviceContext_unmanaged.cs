/*
 * Calls native Direct3D 11 device-context methods through the COM vtable. Each wrapper pins this,
 * reads a function pointer from lpVtbl at a fixed slot and calls it with stdcall, passing the
 * struct's own address as the native this pointer. A value is therefore only meaningful when
 * reached through a pointer to a native context, never as a copied local. To read a texture on the
 * CPU, call Map on it, read through the filled D3D11_MAPPED_SUBRESOURCE, then call Unmap with the
 * same resource and subresource. CopyResource copies between two textures on the device without
 * touching CPU memory.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Direct3D11
{
    [Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11DeviceContext_unmanaged : IComIID
    {
        /// <summary>
        /// The interface identifier is kept as a static field, because IComIID here declares no
        /// members to carry it.
        /// </summary>
        internal static readonly Guid IID_Guid = new Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da");

        /// <summary>The native object pointer addresses this field, so it has to stay the first one.</summary>
        private void** lpVtbl;

        /// <summary>IUnknown::Release (vtable slot 2).</summary>
        internal uint Release()
        {
            // fixed is needed because this is a ref that could point into movable memory. Release
            // returns the reference count left after the call.
            fixed (ID3D11DeviceContext_unmanaged* pThis = &this)
                return ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext_unmanaged*, uint>)lpVtbl[2])(pThis);
        }

        /// <summary>ID3D11DeviceContext::Map (vtable slot 14).</summary>
        internal HRESULT Map(ID3D11Texture2D_unmanaged* pResource, uint Subresource, D3D11_MAP MapType, uint MapFlags, D3D11_MAPPED_SUBRESOURCE* pMappedResource)
        {
            // Errors come back as an HRESULT rather than an exception, so the caller must check
            // it, and the fields of pMappedResource can be used only after success.
            fixed (ID3D11DeviceContext_unmanaged* pThis = &this)
                return ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext_unmanaged*, ID3D11Texture2D_unmanaged*, uint, D3D11_MAP, uint, D3D11_MAPPED_SUBRESOURCE*, HRESULT>)lpVtbl[14])(pThis, pResource, Subresource, MapType, MapFlags, pMappedResource);
        }

        /// <summary>ID3D11DeviceContext::Unmap (vtable slot 15).</summary>
        internal void Unmap(ID3D11Texture2D_unmanaged* pResource, uint Subresource)
        {
            // Unmap reports no result. Any pointer obtained from Map must not be used after this
            // call.
            fixed (ID3D11DeviceContext_unmanaged* pThis = &this)
                ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext_unmanaged*, ID3D11Texture2D_unmanaged*, uint, void>)lpVtbl[15])(pThis, pResource, Subresource);
        }

        /// <summary>ID3D11DeviceContext::CopyResource (vtable slot 47).</summary>
        internal void CopyResource(ID3D11Texture2D_unmanaged* pDstResource, ID3D11Texture2D_unmanaged* pSrcResource)
        {
            // Returns nothing, so a failure cannot be seen from this call.
            fixed (ID3D11DeviceContext_unmanaged* pThis = &this)
                ((delegate* unmanaged[Stdcall]<ID3D11DeviceContext_unmanaged*, ID3D11Texture2D_unmanaged*, ID3D11Texture2D_unmanaged*, void>)lpVtbl[47])(pThis, pDstResource, pSrcResource);
        }
    }
}
