/*
 * Rebuilds a straight-alpha cursor image from two renders over black and white backgrounds, pixel
 * by pixel, working only on the two input arrays.
 */
using System;

namespace RemoteSupport.Agent.Capture {
  // Recovery of a color cursor bitmap with alpha from two renders of the same cursor, one on a
  // black and one on a white background: the black render is the premultiplied color, and the
  // white render exceeds it by 255 - alpha in every channel — unpremultiply black and derive
  // alpha from the channel spread. Pure over byte arrays.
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
        int r0 = onBlack[i], g0 = onBlack[i + 1], b0 = onBlack[i + 2];
        int r1 = onWhite[i], g1 = onWhite[i + 1], b1 = onWhite[i + 2];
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
        result[i] = Unpremultiply(r0, alpha);
        result[i + 1] = Unpremultiply(g0, alpha);
        result[i + 2] = Unpremultiply(b0, alpha);
        result[i + 3] = (byte)alpha;
      }
      return result;
    }

    static byte Unpremultiply(int premultiplied, int alpha) {
      // Rounds to nearest: 100 at alpha 155 gives (25500 + 77) / 155 = 165.
      int c = (premultiplied * 255 + alpha / 2) / alpha;
      return (byte)(c > 255 ? 255 : c);
    }
  }
}
