/*
 * Hand-written stand-in for the CsWin32-generated Windows.Win32.System.Com.IUnknown struct: a
 * native COM object seen through its vtable pointer. The *_unmanaged structs take it for
 * interface arguments (IUnknown*) and only pass the pointer on, so the struct holds just the
 * vtable pointer field.
 */
namespace Windows.Win32.System.Com
{
    [global::System.Runtime.InteropServices.Guid("00000000-0000-0000-C000-000000000046")]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe partial struct IUnknown : IComIID
    {
        /// <summary>
        /// The native object pointer addresses this field, so it has to stay the first one.
        /// </summary>
        private void** lpVtbl;
    }
}
