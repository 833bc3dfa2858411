using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [ComImport()]
    [Guid("cafcb56c-6ac3-4889-bf47-9e23bbd260ec")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface IDXGISurface : IDXGIDeviceSubObject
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
        void GetDesc(
            DXGI_SURFACE_DESC* pDesc);
        void Map(
            DXGI_MAPPED_RECT* pLockedRect,
            DXGI_MAP_FLAGS MapFlags);
        void Unmap();
    }
}
