/*
 * Cursor shape check for the capture self-test: draws the arrow cursor once over black and once
 * over white, rebuilds the straight-alpha image with CursorBitmap.Compose and writes it to
 * cursor.png in the artifacts folder. Passes when the image has both opaque and fully transparent
 * pixels, as any real cursor does.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;

namespace RemoteSupport.Agent.SelfTest
{
    internal static class CursorSelfTest
    {
        public static bool Run(SelfTestLog log, string dir)
        {
            Cursor cursor = Cursors.Arrow;
            byte[] bgra;
            Size size;
            byte[] pngBytes = CursorBitmap.Shape(cursor, out bgra, out size);

            int opaque = 0, transparent = 0;
            for (int i = 3; i < bgra.Length; i += 4)
            {
                if (bgra[i] == 255) opaque++;
                else if (bgra[i] == 0) transparent++;
            }

            Directory.CreateDirectory(dir);
            string png = Path.Combine(dir, "cursor.png");
            File.WriteAllBytes(png, pngBytes);
            log.Info(string.Format(CultureInfo.InvariantCulture,
                "cursor {0}x{1} hotspot {2},{3} opaque {4} transparent {5}, wrote {6}",
                size.Width, size.Height, cursor.HotSpot.X, cursor.HotSpot.Y, opaque, transparent, png));

            bool pass = opaque > 0 && transparent > 0;
            if (!pass)
            {
                log.Info("cursor FAIL: need opaque and transparent pixels");
            }
            return pass;
        }
    }
}
