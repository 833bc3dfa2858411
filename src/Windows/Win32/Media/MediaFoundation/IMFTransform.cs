/*
 * A Media Foundation transform (MFT): streams with negotiated media types, input pushed with
 * ProcessInput and output pulled with ProcessOutput. ProcessOutput keeps its HRESULT because
 * MF_E_TRANSFORM_NEED_MORE_INPUT and MF_E_TRANSFORM_STREAM_CHANGE are ordinary answers, not
 * errors. Members in the vtable order of mftransform.h.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// A typical order is to set the output type, then the input type (an encoder wants its output
    /// type first), then send NOTIFY_BEGIN_STREAMING and loop over ProcessInput and ProcessOutput.
    /// </summary>
    [Guid("BF94C121-5B05-4E6F-8000-BA598961414D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IMFTransform
    {
        void GetStreamLimits(out uint pdwInputMinimum, out uint pdwInputMaximum, out uint pdwOutputMinimum, out uint pdwOutputMaximum);
        void GetStreamCount(out uint pcInputStreams, out uint pcOutputStreams);
        /// <summary>
        /// Keeps its HRESULT because E_NOTIMPL is a valid answer: it means stream IDs are fixed and
        /// numbered from zero, so with one input and one output both IDs are 0.
        /// </summary>
        [PreserveSig()]
        unsafe HRESULT GetStreamIDs(uint dwInputIDArraySize, uint* pdwInputIDs, uint dwOutputIDArraySize, uint* pdwOutputIDs);
        void GetInputStreamInfo(uint dwInputStreamID, out MFT_INPUT_STREAM_INFO pStreamInfo);
        /// <summary>
        /// Its dwFlags tells whether the transform fills MFT_OUTPUT_DATA_BUFFER.pSample itself or
        /// the caller must allocate a sample of at least cbSize bytes.
        /// </summary>
        void GetOutputStreamInfo(uint dwOutputStreamID, out MFT_OUTPUT_STREAM_INFO pStreamInfo);
        void GetAttributes(out IMFAttributes pAttributes);
        void GetInputStreamAttributes(uint dwInputStreamID, out IMFAttributes pAttributes);
        void GetOutputStreamAttributes(uint dwOutputStreamID, out IMFAttributes pAttributes);
        void DeleteInputStream(uint dwStreamID);
        unsafe void AddInputStreams(uint cStreams, uint* adwStreamIDs);
        void GetInputAvailableType(uint dwInputStreamID, uint dwTypeIndex, out IMFMediaType ppType);
        void GetOutputAvailableType(uint dwOutputStreamID, uint dwTypeIndex, out IMFMediaType ppType);
        void SetInputType(uint dwInputStreamID, IMFMediaType pType, uint dwFlags);
        /// <summary>
        /// dwFlags 0 sets the type, while MFT_SET_TYPE_TEST_ONLY only checks whether it would be
        /// accepted.
        /// </summary>
        void SetOutputType(uint dwOutputStreamID, IMFMediaType pType, uint dwFlags);
        void GetInputCurrentType(uint dwInputStreamID, out IMFMediaType ppType);
        void GetOutputCurrentType(uint dwOutputStreamID, out IMFMediaType ppType);
        void GetInputStatus(uint dwInputStreamID, out uint pdwFlags);
        void GetOutputStatus(out uint pdwFlags);
        void SetOutputBounds(long hnsLowerBound, long hnsUpperBound);
        void ProcessEvent(uint dwInputStreamID, [MarshalAs(UnmanagedType.IUnknown)] object pEvent);
        void ProcessMessage(MFT_MESSAGE_TYPE eMessage, nuint ulParam);
        void ProcessInput(uint dwInputStreamID, IMFSample pSample, uint dwFlags);
        [PreserveSig()]
        HRESULT ProcessOutput(uint dwFlags, uint cOutputBufferCount, [In, Out] MFT_OUTPUT_DATA_BUFFER[] pOutputSamples, out uint pdwStatus);
    }
}
