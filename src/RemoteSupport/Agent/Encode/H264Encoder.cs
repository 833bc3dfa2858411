/*
 * Sizes the encoder's output, scaling wide sources down to 1920 pixels at the same aspect ratio
 * and rounding both sides up to even, and defines the encoded frame record.
 *
 * Wraps a Media Foundation H.264 encoder transform. The constructor starts Media Foundation,
 * activates the first enumerated encoder, applies CBR and low-latency codec settings, sets the
 * output and then the input media type, and allocates reusable input and output samples. Encode
 * copies one NV12 frame into the single input buffer and submits it. DrainOutput then pulls every
 * ready sample, and ReadFrame copies each one into an EncodedFrame, putting a cached SPS/PPS
 * header in front of key frames that lack one. Bitrate changes and forced key frames arrive
 * through interlocked fields and take effect at the start of the next Encode. Media Foundation
 * startup is counted in a static shared by all instances and IsAvailable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;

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

  // H.264 encoding through a Windows Media Foundation encoder MFT (the first synchronous, so
  // software, one enumerated), baseline profile. The rest of the agent deals only in
  // microseconds and NV12 frames: the COM/PInvoke Media Foundation types never leak out of this file.
  //
  // One encoder per size and frame rate. When the transform's output format
  // changes mid stream (MF_E_TRANSFORM_STREAM_CHANGE), the cached sequence header and the output
  // sample are dropped and rebuilt.
  sealed class H264Encoder : IDisposable {
    /// <summary>
    /// MFStartup flag passed alongside the version; the lite startup leaves out the sockets part of
    /// Media Foundation.
    /// </summary>
    const uint MfStartupLite = 1;         // MFSTARTUP_LITE
    const long HnsPerSecond = 10_000_000; // MF times and durations are 100 ns units

    // Media Foundation startups are reference counted across encoder instances and availability
    // probes: the first start and the last end are the real ones.
    static int startupCount;

    /// <summary>
    /// frameBytes is the packed NV12 size: a full-resolution luma plane plus a half-height
    /// interleaved UV plane.
    /// </summary>
    readonly int width, height, frameBytes;
    readonly long durationHns;
    IMFActivate activate;
    IMFTransform transform;
    ICodecAPI codecApi; // the transform itself, cast once — never a per-frame QueryInterface
    IMFSample inputSample;
    IMFMediaBuffer inputBuffer;
    IMFSample outputSample; // null when the transform provides its own samples
    IMFMediaBuffer outputBuffer;
    /// <summary>
    /// True when the stream info says the transform allocates output samples; it decides whether
    /// outputSample is reused or each returned sample is released after reading.
    /// </summary>
    bool mftProvidesSamples;
    byte[] sequenceHeader; // Annex B SPS+PPS for injection when the transform only emits parameter sets on change
    bool mfStarted;
    bool disposed;
    int forceKeyFrame;     // set from an input thread, consumed on the frame path
    int pendingBitrateKbps; // likewise
    public string EncoderName { get; private set; }

    // ProcessOutput fills a caller owned array; preallocated so the frame path allocates nothing.
    readonly MFT_OUTPUT_DATA_BUFFER[] outputBuffers = new MFT_OUTPUT_DATA_BUFFER[1];

    public H264Encoder(int width, int height, int fps, int kbps) {
      // Even sizes are required because NV12 shares one chroma sample per 2×2 block of pixels.
      if (width <= 0 || height <= 0 || (width & 1) != 0 || (height & 1) != 0)
        throw new ArgumentException("width/height must be positive and even");
      if (fps <= 0) throw new ArgumentOutOfRangeException("fps");
      if (kbps <= 0) throw new ArgumentOutOfRangeException("kbps");
      this.width = width;
      this.height = height;
      // Example: 1920×1080 gives 2,073,600 luma bytes plus 1,036,800 chroma bytes, 3,110,400 in
      // all.
      frameBytes = width * height * 3 / 2;
      // Example: 30 fps gives 333,333 units per frame; the integer division drops the remainder.
      durationHns = HnsPerSecond / fps;
      StartupMediaFoundation();
      // Set only after startup succeeded, so a failed MFStartup never leads Dispose to decrement
      // the shared count.
      mfStarted = true;
      try {
        string name;
        activate = FindEncoder(out name);
        EncoderName = name;
        activate.ActivateObject(out transform);
        // Casting the runtime wrapper yields the same object, which is why Dispose clears codecApi
        // without releasing it separately.
        codecApi = (ICodecAPI)transform;
        SetCodecValue(typeof(CODECAPI_AVLowLatencyMode).GUID, true);
        SetCodecValue(typeof(CODECAPI_AVEncCommonRateControlMode).GUID, (uint)eAVEncCommonRateControlMode.eAVEncCommonRateControlMode_CBR);
        // The rate is in bits per second: 2,500 kbps becomes 2,500,000.
        SetCodecValue(typeof(CODECAPI_AVEncCommonMeanBitRate).GUID, (uint)(kbps * 1000));
        // At 30 fps this allows 9,000 frames, five minutes, between scheduled key frames.
        SetCodecValue(typeof(CODECAPI_AVEncMPVGOPSize).GUID, (uint)(fps * 300)); // recovery uses forced keys; GOP only bounds the worst case
        // The output type is set before the input type, the order H.264 encoder transforms expect.
        SetOutputType(fps, kbps);
        SetInputType(fps);
        // Stream info depends on the negotiated types, so the output sample is sized only after
        // both are set.
        PrepareOutput();
        PInvoke.MFCreateSample(out inputSample).ThrowOnFailure();
        // One input buffer of exactly frameBytes is reused for every frame.
        PInvoke.MFCreateMemoryBuffer((uint)frameBytes, out inputBuffer).ThrowOnFailure();
        inputSample.AddBuffer(inputBuffer);
        transform.ProcessMessage(MFT_MESSAGE_TYPE.MFT_MESSAGE_NOTIFY_BEGIN_STREAMING, 0);
        transform.ProcessMessage(MFT_MESSAGE_TYPE.MFT_MESSAGE_NOTIFY_START_OF_STREAM, 0);
      } catch {
        // Dispose copes with a partly built encoder because ReleaseCom skips null fields, and
        // mfStarted makes it return this instance's startup before the exception is rethrown.
        Dispose();
        throw;
      }
    }

    // Lock-free handoff: stored here, applied on the encoding thread before the next frame.
    public void SetBitrate(int kbps) {
      // Zero in pendingBitrateKbps means nothing is pending, so only positive rates can be queued.
      if (kbps <= 0) throw new ArgumentOutOfRangeException("kbps");
      // Calls made between two frames coalesce: only the last rate is applied.
      Interlocked.Exchange(ref pendingBitrateKbps, kbps);
    }

    // Encoding loss recovery: the next encoded frame is an IDR. Same handoff as SetBitrate.
    public void ForceKeyFrame() {
      // Several calls before the next frame produce a single forced key frame.
      Interlocked.Exchange(ref forceKeyFrame, 1);
    }

    // Encodes one NV12 frame (packed, frameBytes bytes). Usually returns one frame; empty during
    // encoder warmup, and more than one if several samples are ready at once. The transform's
    // timestamps are the input ones rounded to whole microseconds (100 ns → µs).
    public IList<EncodedFrame> Encode(byte[] nv12, long timestampUs) {
      if (disposed) throw new ObjectDisposedException("H264Encoder");
      if (nv12 == null || nv12.Length < frameBytes)
        throw new ArgumentException("nv12 must be at least width*height*3/2 bytes", "nv12");
      // The exchange with 0 both reads and consumes the pending rate, so each queued rate is
      // applied once.
      var bitrate = Interlocked.Exchange(ref pendingBitrateKbps, 0);
      if (bitrate > 0) SetCodecValue(typeof(CODECAPI_AVEncCommonMeanBitRate).GUID, (uint)(bitrate * 1000));
      if (Interlocked.Exchange(ref forceKeyFrame, 0) != 0)
        SetCodecValue(typeof(CODECAPI_AVEncVideoForceKeyFrame).GUID, 1u);
      unsafe {
        inputBuffer.Lock(out var bytes, null, null);
        try { Marshal.Copy(nv12, 0, (IntPtr)bytes, frameBytes); }
        finally { inputBuffer.Unlock(); }
      }
      // The current length tells the transform how many bytes of the buffer hold the frame.
      inputBuffer.SetCurrentLength((uint)frameBytes);
      // Microseconds become 100 ns units: 33,333 µs becomes 333,330.
      inputSample.SetSampleTime(timestampUs * 10);
      inputSample.SetSampleDuration(durationHns);
      transform.ProcessInput(0, inputSample, 0);
      var frames = new List<EncodedFrame>(1);
      DrainOutput(frames);
      return frames;
    }

    // Pulls ready output until the transform asks for more input. A stream change rebuilds the
    // output side and retries; more than three in one drain is treated as a failure.
    void DrainOutput(List<EncodedFrame> frames) {
      // Counts stream changes within this drain only; the fourth one throws.
      int streamChanges = 0;
      for (;;) {
        if (!mftProvidesSamples) {
          outputSample.DeleteAllItems(); // previous buffer consumed; the transform appends into this sample
          outputBuffer.SetCurrentLength(0);
        }
        // Every field of the reused slot is reset before each call, since the previous call may
        // have left a sample or events in it.
        outputBuffers[0].dwStreamID = 0;
        outputBuffers[0].pSample = mftProvidesSamples ? null : outputSample;
        outputBuffers[0].dwStatus = 0;
        outputBuffers[0].pEvents = null;
        uint status;
        // The status flags are not read; only the HRESULT steers the loop.
        var hr = transform.ProcessOutput(0, 1, outputBuffers, out status);
        // Take the returned sample and clear the caller's slot; events are released right away.
        var returned = outputBuffers[0].pSample;
        // Clearing the slot keeps a stale pointer from being handed to the next ProcessOutput.
        outputBuffers[0].pSample = null;
        if (outputBuffers[0].pEvents != null) { ReleaseCom(outputBuffers[0].pEvents); outputBuffers[0].pEvents = null; }
        // Needing more input is the normal end of a drain; a sample supplied by the transform is
        // still released.
        if (hr == HRESULT.MF_E_TRANSFORM_NEED_MORE_INPUT) { if (mftProvidesSamples) ReleaseCom(returned); return; }
        if (hr == HRESULT.MF_E_TRANSFORM_STREAM_CHANGE) {
          if (mftProvidesSamples) ReleaseCom(returned);
          if (++streamChanges > 3) throw new InvalidOperationException("H.264 MFT keeps requesting a stream change");
          HandleStreamChange();
          continue;
        }
        // Any other failure releases the sample first, then throws the HRESULT as an exception.
        if (hr.Failed) { if (mftProvidesSamples) ReleaseCom(returned); hr.ThrowOnFailure(); }
        try {
          // An output with no bytes is skipped rather than added as an empty frame.
          if (returned != null) { var f = ReadFrame(returned); if (f != null) frames.Add(f); }
        } finally { if (mftProvidesSamples) ReleaseCom(returned); }
      }
    }

    /// <summary>
    /// Copies the sample's bytes into a new array, so the reused output buffer can be overwritten
    /// by the next ProcessOutput.
    /// </summary>
    unsafe EncodedFrame ReadFrame(IMFSample sample) {
      IMFMediaBuffer buffer = null;
      byte[] data;
      try {
        // A transform-owned sample may hold several buffers; the contiguous buffer is a new
        // reference released below, while our own outputBuffer is kept.
        if (mftProvidesSamples) sample.ConvertToContiguousBuffer(out buffer);
        else buffer = outputBuffer;
        uint length;
        buffer.Lock(out var bytes, null, &length);
        try {
          if (length == 0) return null;
          data = new byte[length];
          Marshal.Copy((IntPtr)bytes, data, 0, (int)length);
        } finally {
          buffer.Unlock();
        }
      } finally {
        if (mftProvidesSamples) ReleaseCom(buffer);
      }
      sample.GetSampleTime(out var timestamp);
      // Key iff flagged clean point or the stream carries an IDR (the clean point attribute
      // is not guaranteed on every MFT).
      var cleanPoint = PInvoke.MFSampleExtension_CleanPoint;
      var isCleanPoint = sample.GetUINT32(&cleanPoint, out var attr).Succeeded && attr != 0;
      var types = AnnexB.NalTypeMask(data);
      bool key = isCleanPoint || AnnexB.Has(types, AnnexB.NalIdr);
      if (key && !AnnexB.Has(types, AnnexB.NalSps)) { // keys without an SPS get the cached sequence header in front
        // The header may be null, in which case the key frame is returned as it came.
        var header = GetSequenceHeader();
        if (header != null) {
          var joined = new byte[header.Length + data.Length];
          Buffer.BlockCopy(header, 0, joined, 0, header.Length);
          Buffer.BlockCopy(data, 0, joined, header.Length, data.Length);
          data = joined;
        }
      }
      // Example: a sample time of 333,330 gives 33,333 µs; integer division drops any remainder
      // below 10.
      return new EncodedFrame { Data = data, KeyFrame = key, TimestampUs = timestamp / 10 };
    }

    unsafe byte[] GetSequenceHeader() {
      // A successful read stays cached until a stream change clears it; a null result is not
      // cached, so each later key frame without an SPS queries again.
      if (sequenceHeader != null) return sequenceHeader;
      IMFMediaType outputType;
      transform.GetOutputCurrentType(0, out outputType);
      try {
        var key = PInvoke.MF_MT_MPEG_SEQUENCE_HEADER;
        byte[] avcc;
        try {
          uint size;
          // A missing sequence header attribute surfaces here as a COMException, which leads to
          // the null return below.
          outputType.GetBlobSize(key, out size);
          avcc = new byte[size];
          outputType.GetBlob(key, avcc, size, null);
        } catch (COMException) {
          return null; // transform sends parameter sets in-band only: frames carry them themselves
        }
        sequenceHeader = AnnexB.SequenceHeaderToAnnexB(avcc);
        return sequenceHeader;
      } finally { ReleaseCom(outputType); }
    }

    // Accepts the first output type the transform proposes. The cached sequence header and the
    // output sample may come from the old configuration, so both are rebuilt.
    void HandleStreamChange() {
      IMFMediaType outputType;
      // Index 0 is the transform's first proposed type; nothing checks that it matches the
      // original configuration.
      transform.GetOutputAvailableType(0, 0, out outputType);
      try { transform.SetOutputType(0, outputType, 0); }
      finally { ReleaseCom(outputType); }
      // Clearing the header makes GetSequenceHeader read the parameter sets again from the new
      // type.
      sequenceHeader = null;
      PrepareOutput();
    }

    // Allocates an output sample to match whatever the current output stream info reports, unless
    // the transform provides its own samples.
    void PrepareOutput() {
      MFT_OUTPUT_STREAM_INFO info;
      transform.GetOutputStreamInfo(0, out info);
      // The old sample and buffer are released first, so a rebuild never leaks them; the fields
      // stay null when the transform owns samples.
      ReleaseCom(outputBuffer);
      ReleaseCom(outputSample);
      outputBuffer = null; outputSample = null;
      mftProvidesSamples = (info.dwFlags & (uint)_MFT_OUTPUT_STREAM_INFO_FLAGS.MFT_OUTPUT_STREAM_PROVIDES_SAMPLES) != 0;
      if (mftProvidesSamples) return;
      // A reported size of 0 means none was given, and one raw NV12 frame's size is used for the
      // buffer instead.
      int size = info.cbSize != 0 ? (int)info.cbSize : frameBytes;
      PInvoke.MFCreateSample(out outputSample).ThrowOnFailure();
      PInvoke.MFCreateMemoryBuffer((uint)size, out outputBuffer).ThrowOnFailure();
      outputSample.AddBuffer(outputBuffer);
    }

    void SetOutputType(int fps, int kbps) {
      IMFMediaType type;
      PInvoke.MFCreateMediaType(out type).ThrowOnFailure();
      try {
        type.SetGUID(PInvoke.MF_MT_MAJOR_TYPE, PInvoke.MFMediaType_Video);
        type.SetGUID(PInvoke.MF_MT_SUBTYPE, PInvoke.MFVideoFormat_H264);
        type.SetUINT32(PInvoke.MF_MT_AVG_BITRATE, (uint)(kbps * 1000));
        // Width goes in the high 32 bits and height in the low 32, the packed layout of frame-size
        // attributes.
        type.SetUINT64(PInvoke.MF_MT_FRAME_SIZE, Pack(width, height));
        // Pack(fps, 1) encodes the rate as the ratio fps/1.
        type.SetUINT64(PInvoke.MF_MT_FRAME_RATE, Pack(fps, 1));
        type.SetUINT32(PInvoke.MF_MT_INTERLACE_MODE, (uint)MFVideoInterlaceMode.MFVideoInterlace_Progressive);
        type.SetUINT32(PInvoke.MF_MT_MPEG2_PROFILE, (uint)eAVEncH264VProfile.eAVEncH264VProfile_Base);
        transform.SetOutputType(0, type, 0);
      } finally { ReleaseCom(type); }
    }

    void SetInputType(int fps) {
      IMFMediaType type;
      PInvoke.MFCreateMediaType(out type).ThrowOnFailure();
      try {
        type.SetGUID(PInvoke.MF_MT_MAJOR_TYPE, PInvoke.MFMediaType_Video);
        type.SetGUID(PInvoke.MF_MT_SUBTYPE, PInvoke.MFVideoFormat_NV12);
        type.SetUINT64(PInvoke.MF_MT_FRAME_SIZE, Pack(width, height));
        type.SetUINT64(PInvoke.MF_MT_FRAME_RATE, Pack(fps, 1));
        type.SetUINT32(PInvoke.MF_MT_INTERLACE_MODE, (uint)MFVideoInterlaceMode.MFVideoInterlace_Progressive);
        // BT.709 limited range matches the matrix Nv12Converter uses to produce the frames.
        type.SetUINT32(PInvoke.MF_MT_YUV_MATRIX, (uint)MFVideoTransferMatrix.MFVideoTransferMatrix_BT709);
        type.SetUINT32(PInvoke.MF_MT_VIDEO_NOMINAL_RANGE, (uint)MFNominalRange.MFNominalRange_16_235);
        transform.SetInputType(0, type, 0);
      } finally { ReleaseCom(type); }
    }

    void SetCodecValue(Guid api, object value) {
      codecApi.SetValue(api, value);
    }

    static ulong Pack(int high, int low) {
      // Example: Pack(1920, 1080) is 0x0000078000000438; the uint casts keep a negative value from
      // sign-extending into the other half.
      return ((ulong)(uint)high << 32) | (uint)low;
    }

    // Throwaway enumeration to see whether any H.264 encoder MFT exists. detail carries a
    // one-line reason on failure for the startup log.
    public static bool IsAvailable(out string detail) {
      // startedHere makes the finally shut down only a startup that actually succeeded.
      bool startedHere = false;
      try {
        StartupMediaFoundation();
        startedHere = true;
        uint count = CountEncoders();
        detail = count + " encoder(s)";
        return count > 0;
      } catch (Exception e) {
        // Any exception, including a failed startup, becomes a false result with the type name and
        // message in detail.
        detail = e.GetType().Name + ": " + e.Message;
        return false;
      } finally {
        if (startedHere) ShutdownMediaFoundation();
      }
    }

    static unsafe uint CountEncoders() {
      // Uses the same NV12-to-H.264 filter as FindEncoder, so the count matches what the
      // constructor can pick from.
      var input = new MFT_REGISTER_TYPE_INFO { guidMajorType = PInvoke.MFMediaType_Video, guidSubtype = PInvoke.MFVideoFormat_NV12 };
      var output = new MFT_REGISTER_TYPE_INFO { guidMajorType = PInvoke.MFMediaType_Video, guidSubtype = PInvoke.MFVideoFormat_H264 };
      IMFActivate_unmanaged** activates;
      uint count;
      PInvoke.MFTEnumEx(PInvoke.MFT_CATEGORY_VIDEO_ENCODER, MFT_ENUM_FLAG.MFT_ENUM_FLAG_SYNCMFT,
        input, output, out activates, out count).ThrowOnFailure();
      // Each activation pointer and the array itself are freed here, since only the count is kept.
      for (uint i = 0; i < count; i++) Marshal.Release((IntPtr)activates[i]);
      if (activates != null) Marshal.FreeCoTaskMem((IntPtr)activates);
      return count;
    }

    // Activation object for the first synchronous H.264 encoder accepting NV12 that Media
    // Foundation enumerates. Caller releases it; name receives a description.
    static unsafe IMFActivate FindEncoder(out string name) {
      var input = new MFT_REGISTER_TYPE_INFO { guidMajorType = PInvoke.MFMediaType_Video, guidSubtype = PInvoke.MFVideoFormat_NV12 };
      var output = new MFT_REGISTER_TYPE_INFO { guidMajorType = PInvoke.MFMediaType_Video, guidSubtype = PInvoke.MFVideoFormat_H264 };
      IMFActivate_unmanaged** activates;
      uint count;
      PInvoke.MFTEnumEx(PInvoke.MFT_CATEGORY_VIDEO_ENCODER, MFT_ENUM_FLAG.MFT_ENUM_FLAG_SYNCMFT,
        input, output, out activates, out count).ThrowOnFailure();
      try {
        if (count == 0) throw new NotSupportedException("no synchronous H.264 encoder MFT (NV12 input)");
        // The wrapper holds its own reference, so releasing every raw pointer in the finally, this
        // one included, leaves the returned object usable.
        var result = (IMFActivate)Marshal.GetObjectForIUnknown((IntPtr)activates[0]);
        name = GetFriendlyName(result);
        return result;
      } finally {
        // This also runs when count is zero and the NotSupportedException is on its way out.
        for (uint i = 0; i < count; i++) Marshal.Release((IntPtr)activates[i]);
        Marshal.FreeCoTaskMem((IntPtr)activates);
      }
    }

    static unsafe string GetFriendlyName(IMFActivate activate) {
      try {
        // The string is allocated by COM and freed right after it is copied into a managed string.
        activate.GetAllocatedString(PInvoke.MFT_FRIENDLY_NAME_Attribute, out var name, out _);
        try { return name.ToString(); }
        finally { Marshal.FreeCoTaskMem((IntPtr)name.Value); }
      } catch (COMException) { return "(unnamed MFT)"; }
    }

    static void StartupMediaFoundation() {
      lock (StartupGate) {
        // Only the step up from zero calls MFStartup; if it fails, the exception is thrown before
        // the count is raised.
        if (startupCount == 0)
          PInvoke.MFStartup(0x00020070 /* MF_VERSION */, MfStartupLite).ThrowOnFailure();
        startupCount++;
      }
    }

    static void ShutdownMediaFoundation() {
      lock (StartupGate) {
        // Extra shutdowns at zero are ignored rather than driving the count negative.
        if (startupCount == 0) return;
        startupCount--;
        if (startupCount == 0) PInvoke.MFShutdown();
      }
    }

    public void Dispose() {
      // Repeat calls do nothing; disposed also makes any later Encode throw.
      if (disposed) return;
      disposed = true;
      // Buffers and samples go first, then the transform, then its activation object is shut down.
      ReleaseCom(inputBuffer); ReleaseCom(inputSample);
      ReleaseCom(outputBuffer); ReleaseCom(outputSample);
      inputBuffer = null; inputSample = null; outputBuffer = null; outputSample = null;
      codecApi = null;
      ReleaseCom(transform); transform = null;
      if (activate != null) {
        // Errors from ShutdownObject are ignored so the remaining cleanup and the startup release
        // still run.
        try { activate.ShutdownObject(); } catch (COMException) { }
        ReleaseCom(activate);
        activate = null;
      }
      // mfStarted is cleared first, so this instance gives back its startup exactly once.
      if (mfStarted) { mfStarted = false; ShutdownMediaFoundation(); }
    }

    static void ReleaseCom(object comObject) {
      // Null and objects that are not COM wrappers are skipped.
      if (comObject != null && Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
    }

    /// <summary>
    /// Guards startupCount for every instance and for IsAvailable.
    /// </summary>
    static readonly object StartupGate = new object();
  }
}
