using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [ComImport()]
    [Guid("035f3ab4-482e-4e50-b41f-8a7f8bd8960b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface IDXGIResource : IDXGIDeviceSubObject
    {
        new void SetPrivateData(
            global::System.Guid* Name,
            uint DataSize,
            void* pData);
        new void SetPrivateDataInterface(
            global::System.Guid* Name,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        new void GetPrivateData(
            global::System.Guid* Name,
            ref uint pDataSize,
            void* pData);
        new void GetParent(
            global::System.Guid* riid,
            out void* ppParent);
        new void GetDevice(
            global::System.Guid* riid,
            out void* ppDevice);
        void GetSharedHandle(
            HANDLE* pSharedHandle);
        void GetUsage(
            DXGI_USAGE* pUsage);
        void SetEvictionPriority(
            DXGI_RESOURCE_PRIORITY EvictionPriority);
        void GetEvictionPriority(
            DXGI_RESOURCE_PRIORITY* pEvictionPriority);
    }
}
