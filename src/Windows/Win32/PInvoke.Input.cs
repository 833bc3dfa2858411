/*
 * SendInput and the INPUT types it takes (user32), in the CsWin32 generator's shape, for
 * RemoteSupport.Agent.Input.InputController: mouse moves, buttons and wheel turns in absolute
 * virtual-desktop units, and key strokes by scan code or virtual key. Only the members that
 * controller uses are declared. Under Mono the user32 stand-in in stubs/ answers the call.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace Windows.Win32
{
    internal static partial class PInvoke
    {
        /// <summary>Queues the inputs in order; returns how many were inserted, 0 when blocked.</summary>
        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern unsafe uint SendInput(uint cInputs, INPUT* pInputs, int cbSize);
    }
}

namespace Windows.Win32.UI.Input.KeyboardAndMouse
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum INPUT_TYPE : uint
    {
        INPUT_MOUSE = 0U,
        INPUT_KEYBOARD = 1U,
        INPUT_HARDWARE = 2U,
    }

    [Flags]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum MOUSE_EVENT_FLAGS : uint
    {
        MOUSEEVENTF_ABSOLUTE = 0x00008000,
        MOUSEEVENTF_LEFTDOWN = 0x00000002,
        MOUSEEVENTF_LEFTUP = 0x00000004,
        MOUSEEVENTF_MIDDLEDOWN = 0x00000020,
        MOUSEEVENTF_MIDDLEUP = 0x00000040,
        MOUSEEVENTF_MOVE = 0x00000001,
        MOUSEEVENTF_RIGHTDOWN = 0x00000008,
        MOUSEEVENTF_RIGHTUP = 0x00000010,
        MOUSEEVENTF_WHEEL = 0x00000800,
        MOUSEEVENTF_HWHEEL = 0x00001000,
        MOUSEEVENTF_VIRTUALDESK = 0x00004000,
    }

    [Flags]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum KEYBD_EVENT_FLAGS : uint
    {
        KEYEVENTF_EXTENDEDKEY = 0x00000001,
        KEYEVENTF_KEYUP = 0x00000002,
        KEYEVENTF_SCANCODE = 0x00000008,
        KEYEVENTF_UNICODE = 0x00000004,
    }

    /// <summary>Virtual-key codes; InputController casts KeyMap's numbers, so no names are listed.</summary>
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal enum VIRTUAL_KEY : ushort
    {
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct MOUSEINPUT
    {
        internal int dx;
        internal int dy;
        internal int mouseData;
        internal MOUSE_EVENT_FLAGS dwFlags;
        internal uint time;
        internal nuint dwExtraInfo;
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct KEYBDINPUT
    {
        internal VIRTUAL_KEY wVk;
        internal ushort wScan;
        internal KEYBD_EVENT_FLAGS dwFlags;
        internal uint time;
        internal nuint dwExtraInfo;
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct HARDWAREINPUT
    {
        internal uint uMsg;
        internal ushort wParamL;
        internal ushort wParamH;
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal struct INPUT
    {
        internal INPUT_TYPE type;
        internal _Anonymous_e__Union Anonymous;

        /// <summary>One of the three input records, overlaid; MOUSEINPUT is the largest.</summary>
        [StructLayout(LayoutKind.Explicit)]
        [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
        internal struct _Anonymous_e__Union
        {
            [FieldOffset(0)]
            internal MOUSEINPUT mi;
            [FieldOffset(0)]
            internal KEYBDINPUT ki;
            [FieldOffset(0)]
            internal HARDWAREINPUT hi;
        }
    }
}
