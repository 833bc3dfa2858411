/*
 * Border self-test: shows the '보는 중' overlay on every monitor, lets it paint, logs per monitor
 * whether its window was shown (capture exclusion succeeded), saves a screenshot of the desktop
 * as border.png in the artifacts folder and closes the overlay. Passes when every monitor got a
 * displayed border window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.UI;

namespace RemoteSupport.Agent.SelfTest
{
    internal static class BorderSelfTest
    {
        public static int Run(SelfTestLog log, string dir)
        {
            int monitorCount = MonitorEnumerator.GetMonitors().Length;
            bool pass;
            using (BorderOverlay overlay = BorderOverlay.ShowAll())
            {
                // About half a second of message pumping so the windows are painted before the
                // screenshot.
                for (int i = 0; i < 10; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                var results = overlay.AffinityResults;
                foreach (var pair in results.OrderBy(p => p.Key))
                {
                    log.Info("border monitor " + pair.Key + ": " + (pair.Value ? "shown (excluded from capture)" : "hidden (affinity failed)"));
                }

                Directory.CreateDirectory(dir);
                string png = Path.Combine(dir, "border.png");
                Rectangle bounds = SystemInformation.VirtualScreen;
                using (var shot = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(shot))
                    {
                        g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    shot.Save(png, ImageFormat.Png);
                }
                log.Info("wrote " + png);

                pass = monitorCount > 0 && results.Count == monitorCount && results.Values.All(v => v);
                if (!pass)
                {
                    log.Info("FAIL: border not shown on every monitor (" + results.Count(p => p.Value) + " of " + monitorCount + ")");
                }
            }
            return pass ? 0 : 1;
        }
    }
}
