/*
 * Hand-written stand-ins for the CsWin32-generated enums and structs of Windows.Win32.UI.*,
 * Storage.FileSystem and Security that the code passes to PInvoke: window affinity, layered
 * attributes, SetWindowPos flags, DPI type, MoveFileEx flags. (SendInput's INPUT types are in
 * PInvoke.Input.cs.)
 */
namespace Windows.Win32.UI.WindowsAndMessaging
{
    internal enum WINDOW_DISPLAY_AFFINITY : uint
    {
        WDA_NONE = 0x00000000,
        WDA_MONITOR = 0x00000001,
        WDA_EXCLUDEFROMCAPTURE = 0x00000011,
    }

    [global::System.Flags]
    internal enum LAYERED_WINDOW_ATTRIBUTES_FLAGS : uint
    {
        LWA_ALPHA = 0x00000002,
        LWA_COLORKEY = 0x00000001,
    }

    [global::System.Flags]
    internal enum SET_WINDOW_POS_FLAGS : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002,
        SWP_NOZORDER = 0x0004,
        SWP_NOACTIVATE = 0x0010,
        SWP_SHOWWINDOW = 0x0040,
    }
}

namespace Windows.Win32.UI.HiDpi
{
    internal enum MONITOR_DPI_TYPE
    {
        MDT_EFFECTIVE_DPI = 0,
        MDT_ANGULAR_DPI = 1,
        MDT_RAW_DPI = 2,
        MDT_DEFAULT = 0,
    }
}

namespace Windows.Win32.Storage.FileSystem
{
    [global::System.Flags]
    internal enum MOVE_FILE_FLAGS : uint
    {
        MOVEFILE_REPLACE_EXISTING = 0x00000001,
        MOVEFILE_COPY_ALLOWED = 0x00000002,
        MOVEFILE_WRITE_THROUGH = 0x00000008,
    }
}

namespace Windows.Win32.Security
{
    internal partial struct SECURITY_ATTRIBUTES
    {
        internal uint nLength;
        internal unsafe void* lpSecurityDescriptor;
        internal Foundation.BOOL bInheritHandle;
    }
}
