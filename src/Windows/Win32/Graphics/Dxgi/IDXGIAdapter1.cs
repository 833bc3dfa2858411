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
    [Guid("29038f61-3839-4626-91fd-086879011a05")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIAdapter1 : IDXGIAdapter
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
        [PreserveSig()]
        new HRESULT EnumOutputs(
            uint Output,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIOutput ppOutput);
        new DXGI_ADAPTER_DESC GetDesc();
        new unsafe void CheckInterfaceSupport(
            global::System.Guid* InterfaceName,
            out long pUMDVersion);
        DXGI_ADAPTER_DESC1 GetDesc1();
    }
}
