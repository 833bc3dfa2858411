/*
 * One remote input command from the technician. X and Y are pixels relative to the top-left of the
 * monitor being shown (Move, Button and Wheel carry them); Button and Down describe a button
 * press or release; WheelDx and WheelDy are wheel deltas in Windows units (120 per notch, positive
 * dy turns away from the user, positive dx to the right); Code is a browser KeyboardEvent.code
 * such as "KeyA" or "ArrowLeft", with Down telling press from release.
 *
 * TryParse reads the relay's input message:
 *   {"t":"input","kind":"move","x":10,"y":20}
 *   {"t":"input","kind":"button","x":10,"y":20,"button":"left","down":true}
 *   {"t":"input","kind":"wheel","x":10,"y":20,"dx":0,"dy":-120}
 *   {"t":"input","kind":"key","code":"KeyA","down":true}
 * A message with an unknown kind or button, or a missing or non-integer number, gives false and
 * is dropped; an unknown key code still parses, and InputController refuses it.
 */
using System.Collections.Generic;
using RemoteSupport.Agent.Net;

namespace RemoteSupport.Agent.Input
{
    internal sealed class InputCommand
    {
        public InputKind Kind { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public MouseButton Button { get; set; }
        public bool Down { get; set; }
        public int WheelDx { get; set; }
        public int WheelDy { get; set; }
        public string? Code { get; set; }

        public static bool TryParse(IDictionary<string, object> msg, out InputCommand command)
        {
            command = new InputCommand();
            object? o;
            string? kind = msg.TryGetValue("kind", out o) ? o as string : null;
            switch (kind)
            {
                case "move":
                    command.Kind = InputKind.Move;
                    return TryGetPoint(msg, command);
                case "button":
                    command.Kind = InputKind.Button;
                    string? button = msg.TryGetValue("button", out o) ? o as string : null;
                    if (button == "left") command.Button = MouseButton.Left;
                    else if (button == "right") command.Button = MouseButton.Right;
                    else if (button == "middle") command.Button = MouseButton.Middle;
                    else return false;
                    return TryGetDown(msg, command) && TryGetPoint(msg, command);
                case "wheel":
                    command.Kind = InputKind.Wheel;
                    // A missing axis counts as no turn on that axis.
                    int dx = 0, dy = 0;
                    if (msg.ContainsKey("dx") && !TryGetInt32(msg, "dx", out dx)) return false;
                    if (msg.ContainsKey("dy") && !TryGetInt32(msg, "dy", out dy)) return false;
                    command.WheelDx = dx;
                    command.WheelDy = dy;
                    return TryGetPoint(msg, command);
                case "key":
                    command.Kind = InputKind.Key;
                    command.Code = msg.TryGetValue("code", out o) ? o as string : null;
                    return command.Code != null && TryGetDown(msg, command);
                default:
                    return false;
            }
        }

        private static bool TryGetPoint(IDictionary<string, object> msg, InputCommand command)
        {
            int x, y;
            if (!TryGetInt32(msg, "x", out x) || !TryGetInt32(msg, "y", out y)) return false;
            command.X = x;
            command.Y = y;
            return true;
        }

        private static bool TryGetDown(IDictionary<string, object> msg, InputCommand command)
        {
            object? o;
            if (!msg.TryGetValue("down", out o) || !(o is bool)) return false;
            command.Down = (bool)o;
            return true;
        }

        private static bool TryGetInt32(IDictionary<string, object> msg, string key, out int value)
        {
            value = 0;
            long v;
            if (!Protocol.TryGetInt64(msg, key, out v) || v < int.MinValue || v > int.MaxValue) return false;
            value = (int)v;
            return true;
        }
    }
}
