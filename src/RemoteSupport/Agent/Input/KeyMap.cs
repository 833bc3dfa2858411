/*
 * Maps browser KeyboardEvent.code names (the physical key, independent of layout) to the PC/AT
 * set-1 scan code, extended flag and Windows virtual key that InputController sends. Only keys in
 * the table are mapped; any other code gives false and is not sent. Lang1 (한/영) and Lang2
 * (한자) are toggles: on a Korean keyboard they send a press with no release, so one press from
 * the technician becomes a full press-and-release and the release is dropped.
 */
using System.Collections.Generic;

namespace RemoteSupport.Agent.Input
{
    /// <summary>한 키의 스캔 코드(확장 비트 포함)와 가상 키.</summary>
    internal struct KeyStroke
    {
        public ushort Scan;
        public bool Extended;
        public bool Toggle;
        public ushort VirtualKey;
    }

    internal static class KeyMap
    {
        /// <summary>
        /// code -> scan | 0xE000 when extended | 0x10000 when a toggle, and the virtual key.
        /// </summary>
        private static readonly Dictionary<string, (int Scan, ushort Vk)> Table = Build();

        public static bool TryMap(string? code, out KeyStroke stroke)
        {
            stroke = default;
            if (code == null || !Table.TryGetValue(code, out var e))
            {
                return false;
            }

            stroke.Scan = (ushort)(e.Scan & 0xFF);
            stroke.Extended = (e.Scan & 0xE000) == 0xE000;
            stroke.Toggle = (e.Scan & 0x10000) != 0;
            stroke.VirtualKey = e.Vk;
            return true;
        }

        private static Dictionary<string, (int, ushort)> Build()
        {
            var t = new Dictionary<string, (int, ushort)>();

            // Letters: KeyA..KeyZ with VK 'A'..'Z', scan codes in QWERTY row order.
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int[] letterScan =
            {
                0x1E, 0x30, 0x2E, 0x20, 0x12, 0x21, 0x22, 0x23, 0x17, 0x24, 0x25, 0x26, 0x32,
                0x31, 0x18, 0x19, 0x10, 0x13, 0x1F, 0x14, 0x16, 0x2F, 0x11, 0x2D, 0x15, 0x2C,
            };
            for (int i = 0; i < letters.Length; i++)
            {
                t["Key" + letters[i]] = (letterScan[i], letters[i]);
            }

            // Digit1..Digit9 are scan 0x02..0x0A, Digit0 is 0x0B; VK '0'..'9'.
            for (int d = 1; d <= 9; d++)
            {
                t["Digit" + d] = (0x01 + d, (ushort)('0' + d));
            }
            t["Digit0"] = (0x0B, '0');

            // F1..F10 are scan 0x3B..0x44, F11 and F12 0x57 and 0x58; VK_F1 is 0x70.
            for (int f = 1; f <= 10; f++)
            {
                t["F" + f] = (0x3A + f, (ushort)(0x6F + f));
            }
            t["F11"] = (0x57, 0x7A);
            t["F12"] = (0x58, 0x7B);

            t["Escape"] = (0x01, 0x1B);
            t["Minus"] = (0x0C, 0xBD);
            t["Equal"] = (0x0D, 0xBB);
            t["Backspace"] = (0x0E, 0x08);
            t["Tab"] = (0x0F, 0x09);
            t["BracketLeft"] = (0x1A, 0xDB);
            t["BracketRight"] = (0x1B, 0xDD);
            t["Enter"] = (0x1C, 0x0D);
            t["ControlLeft"] = (0x1D, 0xA2);
            t["Semicolon"] = (0x27, 0xBA);
            t["Quote"] = (0x28, 0xDE);
            t["Backquote"] = (0x29, 0xC0);
            t["ShiftLeft"] = (0x2A, 0xA0);
            t["Backslash"] = (0x2B, 0xDC);
            t["Comma"] = (0x33, 0xBC);
            t["Period"] = (0x34, 0xBE);
            t["Slash"] = (0x35, 0xBF);
            t["ShiftRight"] = (0x36, 0xA1);
            t["AltLeft"] = (0x38, 0xA4);
            t["Space"] = (0x39, 0x20);
            t["CapsLock"] = (0x3A, 0x14);
            t["ScrollLock"] = (0x46, 0x91);
            t["IntlBackslash"] = (0x56, 0xE2);
            // Pause is the only key whose make code starts with E1; Windows takes plain 0x45 for
            // it, while NumLock is the extended 0x45.
            t["Pause"] = (0x45, 0x13);
            t["NumLock"] = (0xE045, 0x90);

            // Numpad: the digits and operators are plain scan codes, Divide and Enter extended.
            t["Numpad7"] = (0x47, 0x67);
            t["Numpad8"] = (0x48, 0x68);
            t["Numpad9"] = (0x49, 0x69);
            t["Numpad4"] = (0x4B, 0x64);
            t["Numpad5"] = (0x4C, 0x65);
            t["Numpad6"] = (0x4D, 0x66);
            t["Numpad1"] = (0x4F, 0x61);
            t["Numpad2"] = (0x50, 0x62);
            t["Numpad3"] = (0x51, 0x63);
            t["Numpad0"] = (0x52, 0x60);
            t["NumpadDecimal"] = (0x53, 0x6E);
            t["NumpadMultiply"] = (0x37, 0x6A);
            t["NumpadSubtract"] = (0x4A, 0x6D);
            t["NumpadAdd"] = (0x4E, 0x6B);
            t["NumpadDivide"] = (0xE035, 0x6F);
            t["NumpadEnter"] = (0xE01C, 0x0D);

            // Extended (E0-prefixed) keys.
            t["ControlRight"] = (0xE01D, 0xA3);
            t["AltRight"] = (0xE038, 0xA5);
            t["PrintScreen"] = (0xE037, 0x2C);
            t["Home"] = (0xE047, 0x24);
            t["ArrowUp"] = (0xE048, 0x26);
            t["PageUp"] = (0xE049, 0x21);
            t["ArrowLeft"] = (0xE04B, 0x25);
            t["ArrowRight"] = (0xE04D, 0x27);
            t["End"] = (0xE04F, 0x23);
            t["ArrowDown"] = (0xE050, 0x28);
            t["PageDown"] = (0xE051, 0x22);
            t["Insert"] = (0xE052, 0x2D);
            t["Delete"] = (0xE053, 0x2E);
            t["MetaLeft"] = (0xE05B, 0x5B);
            t["MetaRight"] = (0xE05C, 0x5C);
            t["ContextMenu"] = (0xE05D, 0x5D);

            // Korean keyboard: 한/영 (VK_HANGUL) and 한자 (VK_HANJA), press-only toggles.
            t["Lang1"] = (0x10072, 0x15);
            t["Lang2"] = (0x10071, 0x19);
            return t;
        }
    }
}
