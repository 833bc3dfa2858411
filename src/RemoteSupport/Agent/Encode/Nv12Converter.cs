/*
 * Converts 32-bit BGRA/BGRX pixels to NV12 at any even destination size. The three Convert
 * overloads differ only in how the source is passed. Each validates the sizes, then Core
 * precomputes per-column source offsets and blend weights, packs them with the buffers into a Job
 * and, with the destination pinned, hands it to RunBand. The row helpers produce one
 * 32-bit-per-pixel line per destination row, either by plain gathering or by bilinear blending
 * through a two-row cache. The YR…VB fields hold the RGB-to-YUV weights as 16.16 integers.
 */
using System;
using Windows.Win32;

namespace RemoteSupport.Agent.Encode {
  // BGRA/BGRX → NV12, BT.709 limited range, coefficients in 16.16 fixed point.
  static partial class Nv12Converter {
    /// <summary>
    /// Scales to 16.16 and rounds: UB is 0.4392… × 65536 ≈ 28784.4, stored as 28784.
    /// </summary>
    static int Fx(double v) { return (int)Math.Round(v * 65536); }
    internal static readonly int YR = Fx(0.18258588235294118), YG = Fx(0.6142305882352941), YB = Fx(0.06200705882352941), UR = Fx(-0.10066823529411764), UG = Fx(-0.3385474509803922), UB = Fx(0.4392156862745098), VR = Fx(0.4392156862745098), VG = Fx(-0.3989835294117647), VB = Fx(-0.040232156862745096);

    // Destination size may differ from the source; the image is resampled bilinearly with
    // centers mapped (dst + 0.5) * src / dst - 0.5 (it is stretched, not cropped, to fill) and
    // coordinates clamped at the edges. Destinations must be even: NV12 chroma pairs 2×2.
    // Source rows with negative stride are not supported (normalize at the call site).
    public static unsafe void Convert(IntPtr src, int srcW, int srcH, int srcStride, byte[] dst, int dstW, int dstH) {
      // The pointer overloads cannot check the source length; the caller must supply
      // srcStride*(srcH-1)+srcW*4 readable bytes.
      if (src == IntPtr.Zero) throw new ArgumentException("src is null", "src");
      Validate(srcW, srcH, srcStride, dst, dstW, dstH);
      Core((byte*)src, srcW, srcH, srcStride, dst, dstW, dstH);
    }

    public static unsafe void Convert(byte* src, int srcW, int srcH, int srcStride, byte[] dst, int dstW, int dstH) {
      if ((IntPtr)src == IntPtr.Zero) throw new ArgumentException("src is null", "src");
      Validate(srcW, srcH, srcStride, dst, dstW, dstH);
      Core(src, srcW, srcH, srcStride, dst, dstW, dstH);
    }

    // Bounds are checked first so an undersized source fails here, not under the fixed block.
    public static unsafe void Convert(byte[] src, int srcW, int srcH, int srcStride, byte[] dst, int dstW, int dstH) {
      if (src == null) throw new ArgumentException("src is null", "src");
      Validate(srcW, srcH, srcStride, dst, dstW, dstH);
      // The last row needs only srcW*4 bytes, not a full stride: 1920×1080 at stride 7680 needs
      // 8,294,400 bytes.
      if ((long)srcStride * (srcH - 1) + (long)srcW * 4 > src.Length) throw new ArgumentException("src is too short", "src");
      fixed (byte* p = src) Core(p, srcW, srcH, srcStride, dst, dstW, dstH);
    }

    static void Validate(int srcW, int srcH, int srcStride, byte[] dst, int dstW, int dstH) {
      if (srcW <= 0 || srcH <= 0 || dstW <= 0 || dstH <= 0) throw new ArgumentException("size must be positive");
      if ((dstW & 1) != 0 || (dstH & 1) != 0) throw new ArgumentException("dstW/dstH must be even");
      // This check also rejects negative strides.
      if (srcStride < srcW * 4) throw new ArgumentException("srcStride is smaller than srcW*4", "srcStride");
      // long arithmetic keeps large sizes from overflowing before the comparison.
      if (dst == null || dst.Length < (long)dstW * dstH * 3 / 2)
        throw new ArgumentException("dst is too short", "dst");
    }

    static unsafe void Core(byte* src, int srcW, int srcH, int srcStride, byte[] dst, int dstW, int dstH) {
      int dx = dstW - srcW, dy = dstH - srcH;
      // Copy covers equal sizes and a destination one pixel larger, as when an odd source is
      // padded to even; for example, 1919×1079 into 1920×1080 repeats the last column through the
      // Math.Min clamp.
      bool copy = (dx == 0 || dx == 1) && (dy == 0 || dy == 1);
      // Per destination column: source byte offset of the left tap, of the right tap, and the
      // blend weight of the right tap (0..255); the copy path uses only the left offset.
      int[] xo0 = new int[dstW], xo1 = new int[dstW], wx = copy ? null : new int[dstW];
      for (int x = 0; x < dstW; x++) {
        if (copy) {
          xo0[x] = Math.Min(x, srcW - 1) * 4;
        } else {
          // This is the integer form of (x + 0.5) * srcW / dstW - 0.5 in 8.8 fixed point. Example
          // 1920 to 1280, x = 1: 3·1920·256 / 2560 − 128 = 448, giving tap 1 with right weight
          // 192.
          long num = (2L * x + 1) * srcW * 256 / (2L * dstW) - 128;
          // Clamping to 0..(srcW-1)·256 keeps both taps inside the row; at the right edge both
          // taps land on the same pixel.
          int t = (int)Math.Max(0, Math.Min((long)(srcW - 1) * 256, num));
          int tap = t >> 8;
          xo0[x] = tap * 4; xo1[x] = Math.Min(tap + 1, srcW - 1) * 4; wx[x] = t & 0xFF;
        }
      }
      Job job = new Job { Src = (IntPtr)src, SrcW = srcW, SrcH = srcH, SrcStride = srcStride,
        DstW = dstW, DstH = dstH, Copy = copy, Xo0 = xo0, Xo1 = xo1, Wx = wx };
      // dst stays pinned only while RunBand runs; the band spans 0 to dstH / 2, the number of
      // 2-row chroma pairs.
      fixed (byte* dstPtr = dst) { job.Dst = (IntPtr)dstPtr; RunBand(job, 0, dstH / 2); }
    }

    // Copy path: gathers one source row into line, one 32 bit pixel per destination column.
    static unsafe void FillRowCopy(byte* src, int srcStride, int sy, int* xo0, int dstW, byte* line) {
      byte* row = src + (long)sy * srcStride;
      uint* o = (uint*)line;
      // Each read is 4 bytes, so line must hold dstW*4 bytes.
      for (int x = 0; x < dstW; x++) o[x] = *(uint*)(row + xo0[x]);
    }

    // Horizontal blend of one source row: bytes 0 and 2 of each pixel are blended as two lanes of
    // one 32 bit value, byte 1 on its own; byte 3 (alpha) is dropped. The taps are precomputed
    // in bounds.
    static unsafe void HorizontalRow(byte* src, int srcStride, int sy, int* xo0, int* xo1, int* wx, int dstW, uint* dst) {
      byte* row = src + (long)sy * srcStride;
      for (int x = 0; x < dstW; x++) {
        uint w = (uint)wx[x], iw = 256 - w;
        uint p0 = *(uint*)(row + xo0[x]), p1 = *(uint*)(row + xo1[x]);
        // Each 16-bit lane peaks at 255·256 + 128 = 65,408, so nothing carries into the
        // neighbouring lane. Example w = 64 blending 100 and 200: (100·192 + 200·64 + 128) >> 8 =
        // 125.
        uint lo = ((p0 & 0x00FF00FF) * iw + (p1 & 0x00FF00FF) * w + 0x00800080) >> 8 & 0x00FF00FF;
        uint hi = ((p0 >> 8 & 0x00FF00FF) * iw + (p1 >> 8 & 0x00FF00FF) * w + 0x00800080) >> 8 & 0xFF;
        dst[x] = lo | hi << 8;
      }
    }

    // Vertical blend of two horizontally resampled source rows into line. The two cache slots
    // hold resampled rows across calls; id0/id1 are the source rows they currently contain.
    static unsafe void FillRowBilinear(byte* src, int srcStride, int srcH, int dy, int dstH,
        int* xo0, int* xo1, int* wx, int dstW, byte* line, byte* cache, ref int id0, ref int id1) {
      // Uses the same 8.8 center mapping as the columns. Example 1080 to 720 rows, dy = 0: 276480
      // / 1440 − 128 = 64, so rows 0 and 1 with weight 64 on row 1.
      long num = (2L * dy + 1) * srcH * 256 / (2L * dstH) - 128;
      int q = (int)Math.Max(0, Math.Min((long)(srcH - 1) * 256, num));
      int q0 = q >> 8, q1 = Math.Min(q0 + 1, srcH - 1);
      uint fy = (uint)(q & 0xFF), ify = 256 - fy;
      // cache must hold 2 × dstW 32-bit values.
      uint* slot0 = (uint*)cache, slot1 = slot0 + dstW;
      uint* r0;
      if (id0 == q0) r0 = slot0;
      else if (id1 == q0) r0 = slot1;
      else {
        bool fillSlot0 = id0 != q1; // refill the slot the other row does not need
        r0 = fillSlot0 ? slot0 : slot1;
        HorizontalRow(src, srcStride, q0, xo0, xo1, wx, dstW, r0);
        if (fillSlot0) id0 = q0; else id1 = q0;
      }
      uint* r1;
      // At the bottom clamp both taps are the same row, so one resampled row serves both.
      if (q1 == q0) r1 = r0;
      else if (id0 == q1) r1 = slot0;
      else if (id1 == q1) r1 = slot1;
      else {
        // The slot not holding r0 is refilled, so filling q1 never overwrites the row just chosen.
        bool fillSlot0 = r0 != slot0;
        r1 = fillSlot0 ? slot0 : slot1;
        HorizontalRow(src, srcStride, q1, xo0, xo1, wx, dstW, r1);
        if (fillSlot0) id0 = q1; else id1 = q1;
      }
      uint* dst = (uint*)line;
      for (int x = 0; x < dstW; x++) {
        uint a = r0[x], b = r1[x];
        uint lo = ((a & 0x00FF00FF) * ify + (b & 0x00FF00FF) * fy + 0x00800080) >> 8 & 0x00FF00FF;
        uint hi = ((a >> 8 & 0x00FF00FF) * ify + (b >> 8 & 0x00FF00FF) * fy + 0x00800080) >> 8 & 0xFF;
        // Byte 3 comes out zero, as in HorizontalRow.
        dst[x] = lo | hi << 8;
      }
    }

    // Converts the chroma row pairs y0..y1 (destination rows 2*y0 .. 2*y1-1): each pair's two
    // BGRX lines give two luma rows and, averaged over every 2×2 block, one interleaved U/V row.
    // Y = 16 + (YR·R + YG·G + YB·B), U/V = 128 + (…) in 16.16 with rounding.
    static unsafe void RunBand(Job job, int y0, int y1) {
      int w = job.DstW;
      byte[] lines = new byte[w * 8], cache = job.Copy ? null : new byte[w * 8];
      int id0 = -1, id1 = -1;
      fixed (int* xo0 = job.Xo0, xo1 = job.Xo1, wx = job.Wx)
      fixed (byte* l = lines, c = cache) {
        byte* src = (byte*)job.Src, dst = (byte*)job.Dst;
        byte* uvPlane = dst + (long)w * job.DstH;
        for (int cy = y0; cy < y1; cy++) {
          for (int k = 0; k < 2; k++) {
            int dy = cy * 2 + k;
            byte* line = l + k * w * 4;
            if (job.Copy) FillRowCopy(src, job.SrcStride, Math.Min(dy, job.SrcH - 1), xo0, w, line);
            else FillRowBilinear(src, job.SrcStride, job.SrcH, dy, job.DstH, xo0, xo1, wx, w, line, c, ref id0, ref id1);
            byte* yRow = dst + (long)dy * w;
            for (int x = 0; x < w; x++) {
              byte* p = line + x * 4; // B, G, R, X
              yRow[x] = (byte)(16 + ((YR * p[2] + YG * p[1] + YB * p[0] + 0x8000) >> 16));
            }
          }
          byte* uv = uvPlane + (long)cy * w;
          byte* a = l, b = l + w * 4;
          for (int x = 0; x < w; x += 2) {
            // Sums of the four pixels; dividing by 4 happens in the final shift (16 + 2 bits).
            int sb = a[x * 4] + a[x * 4 + 4] + b[x * 4] + b[x * 4 + 4];
            int sg = a[x * 4 + 1] + a[x * 4 + 5] + b[x * 4 + 1] + b[x * 4 + 5];
            int sr = a[x * 4 + 2] + a[x * 4 + 6] + b[x * 4 + 2] + b[x * 4 + 6];
            uv[x] = (byte)(128 + ((UR * sr + UG * sg + UB * sb + 0x20000) >> 18));
            uv[x + 1] = (byte)(128 + ((VR * sr + VG * sg + VB * sb + 0x20000) >> 18));
          }
        }
      }
    }

    /// <summary>
    /// Bundles all inputs for RunBand; Src and Dst are raw addresses, valid only while their memory
    /// stays pinned or held by the caller.
    /// </summary>
    sealed class Job {
      public IntPtr Src, Dst;
      public int SrcW, SrcH, SrcStride, DstW, DstH;
      public bool Copy;
      public int[] Xo0, Xo1, Wx;
    }
  }
}
