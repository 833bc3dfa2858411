/*
 * Injects the technician's input through SendInput. Moves, clicks and wheel turns go to the
 * monitor-relative point converted to absolute virtual-desktop units, so the pointer lands on the
 * same pixel whatever the monitor layout. Keys go by scan code (with the extended bit), so the
 * local keyboard layout and IME turn them into characters as for a local key; an unknown code is
 * refused and nothing is sent. Buttons and keys pressed and not yet released are remembered so
 * ReleaseAll can lift them when the session ends. Execute and ReleaseAll may be called from
 * different threads; one lock keeps the held sets and the sends in order.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace RemoteSupport.Agent.Input
{
    internal sealed class InputController
    {
        private readonly object sync = new object();
        private readonly HashSet<MouseButton> heldButtons = new HashSet<MouseButton>();
        /// <summary>Held keys by code; Toggle keys are never held.</summary>
        private readonly Dictionary<string, KeyStroke> heldKeys = new Dictionary<string, KeyStroke>();

        public void Execute(InputCommand cmd, MonitorInfo monitor)
        {
            lock (sync)
            {
                switch (cmd.Kind)
                {
                    case InputKind.Move:
                        Send(MoveTo(monitor, cmd.X, cmd.Y, 0));
                        break;
                    case InputKind.Button:
                        // The move and the button change go in one input, so the press lands on
                        // the given point.
                        Send(MoveTo(monitor, cmd.X, cmd.Y, ButtonFlags(cmd.Button, cmd.Down)));
                        if (cmd.Down) heldButtons.Add(cmd.Button);
                        else heldButtons.Remove(cmd.Button);
                        break;
                    case InputKind.Wheel:
                        // The wheel message goes to the window under the pointer, so the pointer
                        // is moved first; each axis needs its own input because mouseData holds
                        // one delta.
                        var inputs = new List<INPUT> { MoveTo(monitor, cmd.X, cmd.Y, 0) };
                        if (cmd.WheelDy != 0) inputs.Add(Mouse(0, 0, cmd.WheelDy, MOUSE_EVENT_FLAGS.MOUSEEVENTF_WHEEL));
                        if (cmd.WheelDx != 0) inputs.Add(Mouse(0, 0, cmd.WheelDx, MOUSE_EVENT_FLAGS.MOUSEEVENTF_HWHEEL));
                        Send(inputs.ToArray());
                        break;
                    case InputKind.Key:
                        Key(cmd.Code, cmd.Down);
                        break;
                }
            }
        }

        /// <summary>
        /// Lifts every button and key still held, in one SendInput; called when the session ends
        /// so nothing stays pressed on the customer's PC.
        /// </summary>
        public void ReleaseAll()
        {
            lock (sync)
            {
                var inputs = new List<INPUT>();
                foreach (var b in heldButtons)
                {
                    // No move flag: the button is lifted wherever the pointer is now.
                    inputs.Add(Mouse(0, 0, 0, ButtonFlags(b, false)));
                }
                foreach (var k in heldKeys.Values)
                {
                    inputs.Add(Keyboard(k, false));
                }
                heldButtons.Clear();
                heldKeys.Clear();
                if (inputs.Count > 0) Send(inputs.ToArray());
            }
        }

        private void Key(string? code, bool down)
        {
            KeyStroke stroke;
            if (code == null || !KeyMap.TryMap(code, out stroke))
            {
                return;
            }

            if (stroke.Toggle)
            {
                // 한/영 and 한자 keys send only a press; the technician's release is dropped.
                if (down) Send(Keyboard(stroke, true), Keyboard(stroke, false));
                return;
            }

            Send(Keyboard(stroke, down));
            if (down) heldKeys[code] = stroke;
            else heldKeys.Remove(code);
        }

        private static MOUSE_EVENT_FLAGS ButtonFlags(MouseButton button, bool down)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return down ? MOUSE_EVENT_FLAGS.MOUSEEVENTF_LEFTDOWN : MOUSE_EVENT_FLAGS.MOUSEEVENTF_LEFTUP;
                case MouseButton.Right:
                    return down ? MOUSE_EVENT_FLAGS.MOUSEEVENTF_RIGHTDOWN : MOUSE_EVENT_FLAGS.MOUSEEVENTF_RIGHTUP;
                default:
                    return down ? MOUSE_EVENT_FLAGS.MOUSEEVENTF_MIDDLEDOWN : MOUSE_EVENT_FLAGS.MOUSEEVENTF_MIDDLEUP;
            }
        }

        private static INPUT MoveTo(MonitorInfo monitor, int x, int y, MOUSE_EVENT_FLAGS extra)
        {
            var (vx, vy) = AbsoluteCoords.ToVirtual(monitor, x, y);
            // Read on every move, so a layout change during the session is followed.
            var (dx, dy) = AbsoluteCoords.Normalize(SystemInformation.VirtualScreen, vx, vy);
            return Mouse(dx, dy, 0, MOUSE_EVENT_FLAGS.MOUSEEVENTF_MOVE | MOUSE_EVENT_FLAGS.MOUSEEVENTF_ABSOLUTE
                | MOUSE_EVENT_FLAGS.MOUSEEVENTF_VIRTUALDESK | extra);
        }

        private static INPUT Mouse(int dx, int dy, int data, MOUSE_EVENT_FLAGS flags)
        {
            var input = new INPUT { type = INPUT_TYPE.INPUT_MOUSE };
            input.Anonymous.mi.dx = dx;
            input.Anonymous.mi.dy = dy;
            input.Anonymous.mi.mouseData = data;
            input.Anonymous.mi.dwFlags = flags;
            return input;
        }

        private static INPUT Keyboard(KeyStroke stroke, bool down)
        {
            var input = new INPUT { type = INPUT_TYPE.INPUT_KEYBOARD };
            input.Anonymous.ki.wVk = (VIRTUAL_KEY)stroke.VirtualKey;
            input.Anonymous.ki.wScan = stroke.Scan;
            // Other keys go by scan code, and then Windows ignores wVk; toggles go by virtual key,
            // because their scan codes mean nothing on most layouts.
            var flags = stroke.Toggle ? 0 : KEYBD_EVENT_FLAGS.KEYEVENTF_SCANCODE;
            if (stroke.Extended) flags |= KEYBD_EVENT_FLAGS.KEYEVENTF_EXTENDEDKEY;
            if (!down) flags |= KEYBD_EVENT_FLAGS.KEYEVENTF_KEYUP;
            input.Anonymous.ki.dwFlags = flags;
            return input;
        }

        private static unsafe void Send(params INPUT[] inputs)
        {
            fixed (INPUT* p = inputs)
            {
                PInvoke.SendInput((uint)inputs.Length, p, sizeof(INPUT));
            }
        }
    }
}
