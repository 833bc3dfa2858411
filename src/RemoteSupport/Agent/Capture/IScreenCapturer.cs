/*
 * A screen capturer for one monitor. Acquire waits up to timeoutMs for a frame; after NewFrame
 * the caller reads FrameData and must call Release before the next Acquire.
 */
using System;

namespace RemoteSupport.Agent.Capture
{
    internal enum CaptureResult { NewFrame, NoChange, AccessLost }

    /// <summary>BGRA pixels at Data, Stride bytes per row.</summary>
    internal struct FrameData
    {
        public IntPtr Data;
        public int Width, Height, Stride;
    }

    internal interface IScreenCapturer : IDisposable
    {
        /// <summary>"dxgi" or "gdi".</summary>
        string Kind { get; }
        CaptureResult Acquire(int timeoutMs, out FrameData frame);
        void Release();
    }
}
