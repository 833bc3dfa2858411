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
    [Guid("54ec77fa-1377-44e6-8c32-88fd5f44c84c")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIDevice : IDXGIObject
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
        void GetAdapter(
            [MarshalAs(UnmanagedType.Interface)] out IDXGIAdapter pAdapter);

        unsafe void CreateSurface(
                DXGI_SURFACE_DESC* pDesc,
                uint NumSurfaces,
                DXGI_USAGE Usage,
            [Optional] DXGI_SHARED_RESOURCE* pSharedResource,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IDXGISurface[] ppSurface);
        unsafe void QueryResourceResidency(
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown, SizeParamIndex = 2)] object[] ppResources,
            DXGI_RESIDENCY* pResidencyStatus,
            uint NumResources);
        void SetGPUThreadPriority(
            int Priority);

        void GetGPUThreadPriority(
            out int pPriority);
    }
}
