/*
 * Rebuilds a straight-alpha cursor image from two renders over black and white backgrounds, pixel
 * by pixel, working only on the two input arrays. Shape renders a cursor both ways and gives the
 * rebuilt image as PNG, the form the cursor-shape packet carries.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RemoteSupport.Agent.Capture {
  // Recovery of a color cursor bitmap with alpha from two renders of the same cursor, one on a
  // black and one on a white background: the black render is the premultiplied color, and the
  // white render exceeds it by 255 - alpha in every channel — unpremultiply black and derive
  // alpha from the channel spread. Compose is pure over byte arrays.
  static class CursorBitmap {
    // onBlack and onWhite are width*height BGRA frames of the same composite.
    public static byte[] Compose(byte[] onBlack, byte[] onWhite, int width, int height) {
      if (onBlack == null) throw new ArgumentNullException("onBlack");
      if (onWhite == null) throw new ArgumentNullException("onWhite");
      if (width < 0 || height < 0) throw new ArgumentOutOfRangeException("width");
      // checked turns an overflowing size into an OverflowException; a zero width or height gives
      // an empty result.
      int need = checked(width * height * 4);
      if (onBlack.Length < need || onWhite.Length < need) throw new ArgumentException("buffer smaller than width*height*4");
      var result = new byte[need];
      for (int i = 0; i < need; i += 4) {
        int b0 = onBlack[i], g0 = onBlack[i + 1], r0 = onBlack[i + 2];
        int b1 = onWhite[i], g1 = onWhite[i + 1], r1 = onWhite[i + 2];
        // A white render darker than the black one cannot come from a single composite, so such
        // pixels become opaque black.
        if (r1 < r0 || g1 < g0 || b1 < b0) { result[i + 3] = 255; continue; } // inconsistent pair
        int spread = (r1 - r0) + (g1 - g0) + (b1 - b0);
        // Example: black 100, 50, 0 and white 200, 150, 100 give a spread of 300, so alpha = 255 −
        // 100 = 155.
        int alpha = 255 - (spread + 1) / 3;
        // A spread of 764 or more reaches alpha 0, and the pixel stays all zero.
        if (alpha <= 0) continue; // fully transparent
        if (alpha > 255) alpha = 255;
        result[i] = Unpremultiply(b0, alpha);
        result[i + 1] = Unpremultiply(g0, alpha);
        result[i + 2] = Unpremultiply(r0, alpha);
        result[i + 3] = (byte)alpha;
      }
      return result;
    }

    // The cursor drawn over black and over white, rebuilt with Compose, as BGRA and as PNG.
    public static byte[] Shape(Cursor cursor, out byte[] bgra, out Size size) {
      // Mono reports an empty size for the standard cursors; they draw at the system cursor size.
      size = cursor.Size.IsEmpty ? SystemInformation.CursorSize : cursor.Size;
      bgra = Compose(Render(cursor, size, Color.Black), Render(cursor, size, Color.White), size.Width, size.Height);
      using (var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb)) {
        BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try {
          for (int y = 0; y < size.Height; y++) Marshal.Copy(bgra, y * size.Width * 4, data.Scan0 + y * data.Stride, size.Width * 4);
        } finally { bitmap.UnlockBits(data); }
        using (var png = new MemoryStream()) {
          bitmap.Save(png, ImageFormat.Png);
          return png.ToArray();
        }
      }
    }

    // One width*height*4 BGRA buffer of the cursor drawn over a solid background.
    static byte[] Render(Cursor cursor, Size size, Color background) {
      using (var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb)) {
        using (Graphics g = Graphics.FromImage(bitmap)) {
          g.Clear(background);
          cursor.Draw(g, new Rectangle(Point.Empty, size));
        }
        var pixels = new byte[size.Width * size.Height * 4];
        BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try {
          for (int y = 0; y < size.Height; y++) Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * size.Width * 4, size.Width * 4);
        } finally { bitmap.UnlockBits(data); }
        return pixels;
      }
    }

    static byte Unpremultiply(int premultiplied, int alpha) {
      // Rounds to nearest: 100 at alpha 155 gives (25500 + 77) / 155 = 165.
      int c = (premultiplied * 255 + alpha / 2) / alpha;
      return (byte)(c > 255 ? 255 : c);
    }
  }
}
