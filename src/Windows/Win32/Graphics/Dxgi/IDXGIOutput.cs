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
    [Guid("ae02eedb-c735-4690-8d52-5a8dc20213aa")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIOutput : IDXGIObject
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
        DXGI_OUTPUT_DESC GetDesc();

        unsafe void GetDisplayModeList(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            ref uint pNumModes,
            [Optional] DXGI_MODE_DESC* pDesc);
        unsafe void FindClosestMatchingMode(
            DXGI_MODE_DESC* pModeToMatch,
            DXGI_MODE_DESC* pClosestMatch,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pConcernedDevice);
        void WaitForVBlank();
        void TakeOwnership(
            [MarshalAs(UnmanagedType.IUnknown)] object pDevice,
            BOOL Exclusive);

        [PreserveSig()]
        void ReleaseOwnership();
        unsafe void GetGammaControlCapabilities(
            DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);
        unsafe void SetGammaControl(
            DXGI_GAMMA_CONTROL* pArray);
        unsafe void GetGammaControl(
            DXGI_GAMMA_CONTROL* pArray);
        void SetDisplaySurface(
            IDXGISurface pScanoutSurface);

        void GetDisplaySurfaceData(
            IDXGISurface pDestination);
        unsafe void GetFrameStatistics(
            DXGI_FRAME_STATISTICS* pStats);
    }
}
