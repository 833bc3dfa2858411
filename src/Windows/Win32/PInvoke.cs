/*
 * Hand-written stand-in for the CsWin32-generated Windows.Win32.PInvoke class: the user32,
 * kernel32, shcore, dxgi and d3d11 functions the code calls, with the friendly overloads it uses
 * (System.Drawing.Point for POINT, string for PCWSTR). Under Mono these resolve through the
 * dllmap in RemoteAgent.exe.config to libwin32stub.so, built from stubs/native/win32stub.c.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32
{
    internal static partial class PInvoke
    {
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL AttachConsole(uint dwProcessId);

        [DllImport("kernel32.dll", ExactSpelling = true, EntryPoint = "CreateDirectoryW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern unsafe BOOL CreateDirectoryNative(string lpPathName, Security.SECURITY_ATTRIBUTES* lpSecurityAttributes);

        internal static unsafe BOOL CreateDirectory(string lpPathName, Security.SECURITY_ATTRIBUTES? lpSecurityAttributes)
        {
            var sa = lpSecurityAttributes.GetValueOrDefault();
            return CreateDirectoryNative(lpPathName, lpSecurityAttributes.HasValue ? &sa : null);
        }

        [DllImport("kernel32.dll", ExactSpelling = true, EntryPoint = "MoveFileExW", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern BOOL MoveFileEx(string lpExistingFileName, string? lpNewFileName, Storage.FileSystem.MOVE_FILE_FLAGS dwFlags);

        [DllImport("shcore.dll", ExactSpelling = true)]
        internal static extern HRESULT GetDpiForMonitor(Graphics.Gdi.HMONITOR hmonitor, UI.HiDpi.MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL GetCursorPos(out global::System.Drawing.Point lpPoint);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL SetCursorPos(int X, int Y);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern HWND WindowFromPoint(global::System.Drawing.Point Point);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern BOOL SetForegroundWindow(HWND hWnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern HWND GetForegroundWindow();

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL SetWindowDisplayAffinity(HWND hWnd, UI.WindowsAndMessaging.WINDOW_DISPLAY_AFFINITY dwAffinity);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL SetLayeredWindowAttributes(HWND hwnd, COLORREF crKey, byte bAlpha, UI.WindowsAndMessaging.LAYERED_WINDOW_ATTRIBUTES_FLAGS dwFlags);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern BOOL SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS uFlags);

        [DllImport("dxgi.dll", ExactSpelling = true)]
        internal static extern unsafe HRESULT CreateDXGIFactory1(global::System.Guid* riid, out void* ppFactory);

        [DllImport("d3d11.dll", ExactSpelling = true)]
        internal static extern unsafe HRESULT D3D11CreateDevice([MarshalAs(UnmanagedType.Interface)] Graphics.Dxgi.IDXGIAdapter? pAdapter, Graphics.Direct3D.D3D_DRIVER_TYPE DriverType, nint Software, Graphics.Direct3D11.D3D11_CREATE_DEVICE_FLAG Flags, Graphics.Direct3D.D3D_FEATURE_LEVEL* pFeatureLevels, uint FeatureLevels, uint SDKVersion, Graphics.Direct3D11.ID3D11Device_unmanaged** ppDevice, Graphics.Direct3D.D3D_FEATURE_LEVEL* pFeatureLevel, Graphics.Direct3D11.ID3D11DeviceContext_unmanaged** ppImmediateContext);
    }
}
