using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    [ComImport()]
    [Guid("310d36a0-d2e7-4c0a-aa04-6a9d23b8886a")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface IDXGISwapChain : IDXGIDeviceSubObject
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
        [PreserveSig()]
        HRESULT Present(
            uint SyncInterval,
            DXGI_PRESENT Flags);
        void GetBuffer(
            uint Buffer,
            global::System.Guid* riid,
            out void* ppSurface);
        void SetFullscreenState(
            BOOL Fullscreen,
            [MarshalAs(UnmanagedType.Interface)] IDXGIOutput pTarget);
        void GetFullscreenState(
            BOOL* pFullscreen,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIOutput ppTarget);
        void GetDesc(
            DXGI_SWAP_CHAIN_DESC* pDesc);
        void ResizeBuffers(
            uint BufferCount,
            uint Width,
            uint Height,
            DXGI_FORMAT NewFormat,
            uint SwapChainFlags);
        void ResizeTarget(
            DXGI_MODE_DESC* pNewTargetParameters);
        void GetContainingOutput(
            [MarshalAs(UnmanagedType.Interface)] out IDXGIOutput ppOutput);
        void GetFrameStatistics(
            DXGI_FRAME_STATISTICS* pStats);
        void GetLastPresentCount(
            out uint pLastPresentCount);
    }
}
