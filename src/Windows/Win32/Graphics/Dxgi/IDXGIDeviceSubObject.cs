using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [ComImport()]
    [Guid("3d3e0379-f9de-4d58-bb6c-18d62992f1a6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIDeviceSubObject : IDXGIObject
    {
        unsafe new void SetPrivateData(
            global::System.Guid* Name,
            uint DataSize,
            void* pData);
        new unsafe void SetPrivateDataInterface(
            global::System.Guid* Name,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        new unsafe void GetPrivateData(
            global::System.Guid* Name,
            ref uint pDataSize,
            void* pData);
        new unsafe void GetParent(
            global::System.Guid* riid,
            out void* ppParent);
        unsafe void GetDevice(
            global::System.Guid* riid,
            out void* ppDevice);
    }
}
