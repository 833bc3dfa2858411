/*
 * Sizes the encoder's output, scaling wide sources down to 1920 pixels at the same aspect ratio
 * and rounding both sides up to even, and defines the encoded frame record.
 */
using System;

namespace RemoteSupport.Agent.Encode {

    internal static class FrameGeometry {
        public const int MaxWidth = 1920;

        public static (int, int) OutputSize(int srcW, int srcH, bool original) {
            int width = srcW, height = srcH;
            if (!original && srcW > MaxWidth) {
                width = MaxWidth;
                // For 2560x1440, height becomes round(1440 * 1920 / 2560) = 1080, giving
                // 1920x1080.
                height = (int)Math.Round(srcH * (double)MaxWidth / srcW);
            }
            return (RoundUpEven(width), RoundUpEven(height));
        }

        private static int RoundUpEven(int v) {
            // Clearing the low bit after adding one rounds odd values up: 767 becomes 768, while
            // 768 stays.
            return (v + 1) & ~1;
        }
    }

    internal sealed class EncodedFrame {
        public byte[] Data;          // Annex B
        public bool KeyFrame;
        public long TimestampUs;
    }
}
