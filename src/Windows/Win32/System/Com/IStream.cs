/*
 * Hand-written stand-in for the CsWin32-generated IStream interface. ICodecAPI names it only in
 * the settings save and load slots, which the agent does not call, so no member is declared.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.System.Com
{
    [Guid("0000000C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport()]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IStream
    {
    }
}
