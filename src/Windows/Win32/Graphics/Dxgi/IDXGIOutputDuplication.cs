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
    [Guid("191cfac3-a341-470d-b26e-a864f428319c")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface IDXGIOutputDuplication : IDXGIObject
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

        [PreserveSig()]
        void GetDesc(
            DXGI_OUTDUPL_DESC* pDesc);

        [PreserveSig()]
        HRESULT AcquireNextFrame(
            uint TimeoutInMilliseconds,
            DXGI_OUTDUPL_FRAME_INFO* pFrameInfo,
            [MarshalAs(UnmanagedType.Interface)] out IDXGIResource ppDesktopResource);
        void GetFrameDirtyRects(
            uint DirtyRectsBufferSize,
            RECT* pDirtyRectsBuffer,
            out uint pDirtyRectsBufferSizeRequired);
        void GetFrameMoveRects(
            uint MoveRectsBufferSize,
            DXGI_OUTDUPL_MOVE_RECT* pMoveRectBuffer,
            out uint pMoveRectsBufferSizeRequired);
        void GetFramePointerShape(
            uint PointerShapeBufferSize,
            void* pPointerShapeBuffer,
            out uint pPointerShapeBufferSizeRequired,
            DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfo);
        void MapDesktopSurface(
            DXGI_MAPPED_RECT* pLockedRect);
        void UnMapDesktopSurface();

        [PreserveSig()]
        HRESULT ReleaseFrame();
    }
}
