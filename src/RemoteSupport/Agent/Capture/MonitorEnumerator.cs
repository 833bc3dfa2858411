/*
 * Lists the monitors from System.Windows.Forms.Screen (which Mono also implements on X11), in
 * screen order with ids 0, 1, 2...
 */
using System.Windows.Forms;

namespace RemoteSupport.Agent.Capture
{
    internal static class MonitorEnumerator
    {
        public static MonitorInfo[] GetMonitors()
        {
            Screen[] screens = Screen.AllScreens;
            var list = new MonitorInfo[screens.Length];
            for (int i = 0; i < screens.Length; i++)
            {
                var b = screens[i].Bounds;
                list[i] = new MonitorInfo
                {
                    Id = i, Name = screens[i].DeviceName, X = b.X, Y = b.Y,
                    Width = b.Width, Height = b.Height, Primary = screens[i].Primary,
                };
            }
            return list;
        }
    }
}
