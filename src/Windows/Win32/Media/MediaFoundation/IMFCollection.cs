/*
 * An ordered collection of COM objects; a transform may hand back events in one through
 * MFT_OUTPUT_DATA_BUFFER.pEvents.
 */
using System;
using System.Runtime.InteropServices;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Elements travel as IUnknown, so GetElement returns a runtime callable wrapper that the
    /// caller casts to the interface it expects.
    /// </summary>
    [Guid("5BC8A76B-869A-46A3-9B03-FA218A66AEBE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IMFCollection
    {
        void GetElementCount(out uint pcElements);
        /// <summary>
        /// Indexes run from 0 to GetElementCount minus one; an index past that fails and throws a
        /// COMException.
        /// </summary>
        void GetElement(uint dwElementIndex, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnkElement);
        void AddElement([MarshalAs(UnmanagedType.IUnknown)] object pUnkElement);
        void RemoveElement(uint dwElementIndex, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnkElement);
        void InsertElementAt(uint dwIndex, [MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
        void RemoveAllElements();
    }
}
