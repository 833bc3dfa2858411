/*
 * Cursor shape check for the capture self-test: draws the arrow cursor once over black and once
 * over white, rebuilds the straight-alpha image with CursorBitmap.Compose and writes it to
 * cursor.png in the artifacts folder. Passes when the image has both opaque and fully transparent
 * pixels, as any real cursor does.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;

namespace RemoteSupport.Agent.SelfTest
{
    internal static class CursorSelfTest
    {
        public static bool Run(SelfTestLog log, string dir)
        {
            Cursor cursor = Cursors.Arrow;
            // Mono reports an empty size for the standard cursors; they draw at the system cursor size.
            Size size = cursor.Size.IsEmpty ? SystemInformation.CursorSize : cursor.Size;
            byte[] onBlack = Render(cursor, size, Color.Black);
            byte[] onWhite = Render(cursor, size, Color.White);
            byte[] bgra = CursorBitmap.Compose(onBlack, onWhite, size.Width, size.Height);

            int opaque = 0, transparent = 0;
            for (int i = 3; i < bgra.Length; i += 4)
            {
                if (bgra[i] == 255) opaque++;
                else if (bgra[i] == 0) transparent++;
            }

            Directory.CreateDirectory(dir);
            string png = Path.Combine(dir, "cursor.png");
            Save(png, bgra, size.Width, size.Height);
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

        // One width*height*4 BGRA buffer of the cursor drawn over a solid background.
        private static byte[] Render(Cursor cursor, Size size, Color background)
        {
            using (var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(background);
                    cursor.Draw(g, new Rectangle(Point.Empty, size));
                }
                var pixels = new byte[size.Width * size.Height * 4];
                BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < size.Height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * size.Width * 4, size.Width * 4);
                    }
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
                return pixels;
            }
        }

        // Like SelfTestRunner.SavePng, but keeps the alpha channel.
        private static void Save(string path, byte[] bgra, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
                    }
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
        }
    }
}
