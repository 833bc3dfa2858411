/*
 * The raw form of an IMFActivate pointer, as MFTEnumEx returns them in a native array. It holds
 * only the vtable pointer; callers turn an element into the IMFActivate wrapper with
 * Marshal.GetObjectForIUnknown and release the raw reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("7FEE9E9A-4A89-47A6-899C-B6A53A70FB67")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct IMFActivate_unmanaged
    {
        private void** lpVtbl;
    }
}
