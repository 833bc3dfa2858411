/*
 * Tests three input pieces that need no session: KeyMap turns key-code names into a scan code,
 * extended bit, toggle flag and virtual key, and AbsoluteCoords maps a monitor-relative point onto
 * the virtual desktop and into the 0..65535 range. InputCommand.TryParse reads relay input
 * messages and refuses malformed ones.
 */
using System.Drawing;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Input;
using RemoteSupport.Agent.Net;
using Xunit;

namespace RemoteAgent.Tests;

public class InputTests
{
    [Fact]
    public void KeyMapGivesScanExtendedBitVirtualKeyAndToggleAndRefusesUnknownCodes()
    {
        Assert.True(KeyMap.TryMap("KeyA", out var a));
        // One tuple comparison checks all four fields of the mapping at once.
        Assert.Equal((0x1E, false, false, 0x41), (a.Scan, a.Extended, a.Toggle, a.VirtualKey));

        // Same scan code, told apart only by the extended bit.
        Assert.True(KeyMap.TryMap("ControlLeft", out var lctrl));
        Assert.True(KeyMap.TryMap("ControlRight", out var rctrl));
        Assert.Equal((0x1D, false), (lctrl.Scan, lctrl.Extended));
        Assert.Equal((0x1D, true), (rctrl.Scan, rctrl.Extended));

        Assert.True(KeyMap.TryMap("Lang1", out var hangul));
        // Lang1 is mapped with the toggle flag set and a virtual key of its own.
        Assert.Equal((true, 0x15), (hangul.Toggle, hangul.VirtualKey));

        Assert.False(KeyMap.TryMap("NoSuchKey", out _));
        // Matching is case-sensitive: "keya" is refused although "KeyA" maps.
        Assert.False(KeyMap.TryMap("keya", out _));
        // A null code is refused through the false return, not by throwing.
        Assert.False(KeyMap.TryMap(null, out _));
    }

    [Fact]
    public void AbsoluteCoordsMapsCornersOfAnOffsetMonitorAndClampsOutside()
    {
        // A 1920x1080 monitor left of a 1920x1080 primary: virtual desktop -1920,0 3840x1080.
        var left = Monitor(-1920, 0, 1920, 1080);
        Assert.Equal((-1920, 0), AbsoluteCoords.ToVirtual(left, 0, 0));
        // The bottom-right pixel (1919,1079) lands at -1920 + 1919 = -1 on the virtual desktop.
        Assert.Equal((-1, 1079), AbsoluteCoords.ToVirtual(left, 1919, 1079));
        // Points past the monitor clamp to its edges: x 5000 becomes 1919, so -1, and y -7 becomes
        // 0.
        Assert.Equal((-1, 0), AbsoluteCoords.ToVirtual(left, 5000, -7));

        // Each corner pixel scales back to itself, the way Windows turns 0..65535 into pixels.
        var virt = new Rectangle(-1920, 0, 3840, 1080);
        foreach (var (vx, vy) in new[] { (-1920, 0), (-1, 1079), (1919, 0), (0, 540) })
        {
            var (dx, dy) = AbsoluteCoords.Normalize(virt, vx, vy);
            Assert.InRange(dx, 0, 65535);
            // The pixel is rebuilt as X + dx*Width/65536, in long arithmetic. For vx = -1,
            // Normalize must give a dx from 32751 to 32767, since 32751*3840/65536 truncates to
            // 1919.
            Assert.Equal(vx, virt.X + (int)((long)dx * virt.Width / 65536));
            Assert.Equal(vy, virt.Y + (int)((long)dy * virt.Height / 65536));
        }
    }

    [Fact]
    public void InputMessagesParseAndMalformedOnesAreDropped()
    {
        Assert.True(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"button\",\"x\":5,\"y\":6,\"button\":\"right\",\"down\":true}"), out var b));
        Assert.Equal((InputKind.Button, MouseButton.Right, true, 5, 6), (b.Kind, b.Button, b.Down, b.X, b.Y));
        Assert.True(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"wheel\",\"x\":1,\"y\":2,\"dy\":-120}"), out var w));
        // A wheel message without dx gives WheelDx 0.
        Assert.Equal((0, -120), (w.WheelDx, w.WheelDy));
        // An unknown key code still parses; the controller refuses it.
        Assert.True(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"key\",\"code\":\"Nope\",\"down\":false}"), out var k));
        Assert.Equal("Nope", k.Code);

        // A fractional coordinate is refused.
        Assert.False(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"move\",\"x\":1.5,\"y\":2}"), out _));
        // A button other than the parsed ones, here "x1", is refused.
        Assert.False(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"button\",\"x\":1,\"y\":2,\"button\":\"x1\",\"down\":true}"), out _));
        // A key message without "down" is refused.
        Assert.False(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"key\",\"code\":\"KeyA\"}"), out _));
        Assert.False(InputCommand.TryParse(Protocol.Parse("{\"t\":\"input\",\"kind\":\"fly\"}"), out _));
    }

    /// <summary>
    /// Only the bounds are set; every other MonitorInfo field keeps its default.
    /// </summary>
    private static MonitorInfo Monitor(int x, int y, int w, int h)
    {
        return new MonitorInfo { X = x, Y = y, Width = w, Height = h };
    }
}
