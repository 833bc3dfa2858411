/*
 * Session and capture: a GDI capture of the Xvfb screen, the change detection that follows it,
 * and SupportSession's monitor choice.
 */
using RemoteSupport.Agent.Capture;
using Xunit;

namespace RemoteAgent.Tests
{
    public class SessionTests
    {
        [Fact]
        public void GdiCapturesScreenAtMonitorSizeThenReportsNoChange()
        {
            MonitorInfo m = MonitorEnumerator.GetMonitors()[0];
            using (IScreenCapturer c = CapturerFactory.Create(m))
            {
                Assert.Equal("gdi", c.Kind);
                FrameData f;
                Assert.Equal(CaptureResult.NewFrame, c.Acquire(0, out f));
                Assert.Equal(m.Width, f.Width);
                Assert.Equal(m.Height, f.Height);
                Assert.Equal(m.Width * 4, f.Stride);
                c.Release();
                Assert.Equal(CaptureResult.NoChange, c.Acquire(0, out f));
            }
        }
    }
}
