using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [ComImport()]
    [Guid("aec22fb8-76f3-4639-9be0-28eb43a67a2e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIObject
    {
        unsafe void SetPrivateData(
            global::System.Guid* Name,
            uint DataSize,
            void* pData);
        unsafe void SetPrivateDataInterface(
            global::System.Guid* Name,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        unsafe void GetPrivateData(
            global::System.Guid* Name,
            ref uint pDataSize,
            void* pData);
        unsafe void GetParent(
            global::System.Guid* riid,
            out void* ppParent);
    }
}
