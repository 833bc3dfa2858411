/*
 * Chooses a screen capturer for one monitor: Create tries Desktop Duplication and, on any
 * exception during its creation, returns a GDI capturer instead.
 */
namespace RemoteSupport.Agent.Capture {
  static class CapturerFactory {
    // DXGI Desktop Duplication first; GDI when the DXGI capturer can't be created.
    public static IScreenCapturer Create(MonitorInfo monitor) {
      try { return CreateDxgi(monitor); } catch (System.Exception) { return CreateGdi(monitor); }
    }

    public static IScreenCapturer CreateDxgi(MonitorInfo monitor) { return DxgiCapturer.Create(monitor); }

    public static IScreenCapturer CreateGdi(MonitorInfo monitor) { return new GdiCapturer(monitor); }
  }
}
