using RemoteSupport.Agent.Input;
using Xunit;

namespace RemoteAgent.Tests;

public class InputTests
{
    [Fact]
    public void KeyMapGivesScanCodeExtendedBitAndVirtualKey()
    {
        Assert.True(KeyMap.TryMap("KeyA", out var a));
        Assert.Equal((0x1E, false, false, 0x41), (a.Scan, a.Extended, a.Toggle, a.VirtualKey));
        Assert.True(KeyMap.TryMap("Digit1", out var one));
        Assert.Equal((0x02, false, 0x31), (one.Scan, one.Extended, one.VirtualKey));

        // Same scan code, told apart only by the extended bit.
        Assert.True(KeyMap.TryMap("ControlLeft", out var lctrl));
        Assert.True(KeyMap.TryMap("ControlRight", out var rctrl));
        Assert.Equal((0x1D, false), (lctrl.Scan, lctrl.Extended));
        Assert.Equal((0x1D, true), (rctrl.Scan, rctrl.Extended));
        Assert.True(KeyMap.TryMap("ArrowLeft", out var left));
        Assert.Equal((0x4B, true, 0x25), (left.Scan, left.Extended, left.VirtualKey));
        Assert.True(KeyMap.TryMap("NumpadEnter", out var enter));
        Assert.Equal((0x1C, true), (enter.Scan, enter.Extended));
    }

    [Fact]
    public void KeyMapMarksHangulKeyAsToggleAndRefusesUnknownCodes()
    {
        Assert.True(KeyMap.TryMap("Lang1", out var hangul));
        Assert.True(hangul.Toggle);
        Assert.Equal(0x15, hangul.VirtualKey);

        Assert.False(KeyMap.TryMap("NoSuchKey", out _));
        Assert.False(KeyMap.TryMap("keya", out _));
        Assert.False(KeyMap.TryMap(null, out _));
    }
}
