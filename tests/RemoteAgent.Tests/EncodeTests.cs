/*
 * Encoding: a BGRA frame through Nv12Converter and H264Encoder (Media Foundation's transform,
 * here the libx264 stand-in) to Annex B that starts with a key frame.
 */
using System.Linq;
using RemoteSupport.Agent.Encode;
using Xunit;

namespace RemoteAgent.Tests
{
    public class EncodeTests
    {
        [Fact]
        public void EncodesFramesToAnnexBStartingWithKeyFrame()
        {
            Assert.True(H264Encoder.IsAvailable(out string detail), detail);
            const int w = 320, h = 240;
            byte[] bgra = new byte[w * h * 4], nv12 = new byte[w * h * 3 / 2];
            using (var enc = new H264Encoder(w, h, 30, 1000))
            {
                var frames = new System.Collections.Generic.List<EncodedFrame>();
                for (int i = 0; i < 10; i++)
                {
                    for (int p = 0; p < bgra.Length; p++) bgra[p] = (byte)(p * 7 + i * 13);
                    Nv12Converter.Convert(bgra, w, h, w * 4, nv12, w, h);
                    frames.AddRange(enc.Encode(nv12, i * 33333L));
                }
                Assert.NotEmpty(frames);
                Assert.True(frames[0].KeyFrame);
                Assert.Equal(new byte[] { 0, 0, 0, 1 }, frames[0].Data.Take(4).ToArray());
            }
        }
    }
}
