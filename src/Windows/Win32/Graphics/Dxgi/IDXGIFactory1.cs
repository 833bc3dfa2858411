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
    [Guid("770aae78-f26f-4dba-a829-253c83d1b387")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIFactory1 : IDXGIFactory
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
        new void EnumAdapters(
            uint Adapter,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIAdapter ppAdapter);
        new void MakeWindowAssociation(
            HWND WindowHandle,
            DXGI_MWA_FLAGS Flags);
        new unsafe void GetWindowAssociation(
            HWND* pWindowHandle);
        [PreserveSig()]
        new unsafe HRESULT CreateSwapChain(
            [MarshalAs(UnmanagedType.IUnknown)] object pDevice,
            DXGI_SWAP_CHAIN_DESC* pDesc,
            [MarshalAs(UnmanagedType.Interface)] out IDXGISwapChain ppSwapChain);
        new void CreateSoftwareAdapter(
            HMODULE Module,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIAdapter ppAdapter);

        [PreserveSig()]
        HRESULT EnumAdapters1(
            uint Adapter,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIAdapter1 ppAdapter);

        [PreserveSig()]
        BOOL IsCurrent();
    }
}
