/*
 * A block of memory holding media data. Lock hands out its address with the maximum and current
 * lengths (either may be null), Unlock ends the access, and the current length says how many bytes
 * are valid.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.MediaFoundation
{
    [Guid("045FA593-8799-42B8-BC8D-8968C6453507"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IMFMediaBuffer
    {
        unsafe void Lock(out byte* ppbBuffer, [Optional] uint* pcbMaxLength, [Optional] uint* pcbCurrentLength);
        void Unlock();
        void GetCurrentLength(out uint pcbCurrentLength);
        void SetCurrentLength(uint cbCurrentLength);
        void GetMaxLength(out uint pcbMaxLength);
    }
}
