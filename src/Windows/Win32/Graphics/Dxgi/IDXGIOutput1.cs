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
    [Guid("00cddea8-939b-4b83-a340-a685226666cc")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDXGIOutput1 : IDXGIOutput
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
        new DXGI_OUTPUT_DESC GetDesc();
        new unsafe void GetDisplayModeList(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            ref uint pNumModes,
            [Optional] DXGI_MODE_DESC* pDesc);
        new unsafe void FindClosestMatchingMode(
            DXGI_MODE_DESC* pModeToMatch,
            DXGI_MODE_DESC* pClosestMatch,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pConcernedDevice);
        new void WaitForVBlank();
        new void TakeOwnership(
            [MarshalAs(UnmanagedType.IUnknown)] object pDevice,
            BOOL Exclusive);
        [PreserveSig()]
        new void ReleaseOwnership();
        new unsafe void GetGammaControlCapabilities(
            DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps);
        new unsafe void SetGammaControl(
            DXGI_GAMMA_CONTROL* pArray);
        new unsafe void GetGammaControl(
            DXGI_GAMMA_CONTROL* pArray);
        new void SetDisplaySurface(
            IDXGISurface pScanoutSurface);
        new void GetDisplaySurfaceData(
            IDXGISurface pDestination);
        new unsafe void GetFrameStatistics(
            DXGI_FRAME_STATISTICS* pStats);

        unsafe void GetDisplayModeList1(
            DXGI_FORMAT EnumFormat,
            DXGI_ENUM_MODES Flags,
            ref uint pNumModes,
            [Optional] DXGI_MODE_DESC1* pDesc);
        unsafe void FindClosestMatchingMode1(
            DXGI_MODE_DESC1* pModeToMatch,
            DXGI_MODE_DESC1* pClosestMatch,
            [Optional][MarshalAs(UnmanagedType.IUnknown)] object pConcernedDevice);
        void GetDisplaySurfaceData1(
            IDXGIResource pDestination);
        void DuplicateOutput(
            [MarshalAs(UnmanagedType.IUnknown)] object pDevice,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIOutputDuplication ppOutputDuplication);
    }
}
