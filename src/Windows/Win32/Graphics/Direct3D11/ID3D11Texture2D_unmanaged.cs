using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Direct3D11
{
    [Guid("6f15aaf2-d208-4e89-9ab4-489535d34f9c")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct ID3D11Texture2D_unmanaged : IComIID
    {
        internal static readonly Guid IID_Guid = new Guid("6f15aaf2-d208-4e89-9ab4-489535d34f9c");

        /// <summary>The native object pointer addresses this field, so it has to stay the first one.</summary>
        private void** lpVtbl;

        /// <summary>IUnknown::Release (vtable slot 2).</summary>
        internal uint Release()
        {
            fixed (ID3D11Texture2D_unmanaged* pThis = &this)
                return ((delegate* unmanaged[Stdcall]<ID3D11Texture2D_unmanaged*, uint>)lpVtbl[2])(pThis);
        }
    }
}
