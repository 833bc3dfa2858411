/*
 * Hand-written stand-ins for the CsWin32-generated Windows.Win32.Foundation types the code uses
 * (the generator package is not served here): HRESULT, BOOL, HWND, COLORREF, plus the HMONITOR
 * handle from Graphics.Gdi. Same shapes as the generated ones: one Value field, the conversions
 * callers use, and HRESULT's Succeeded/Failed/ThrowOnFailure and the codes the encoder and the
 * DXGI capturer test; LUID for the DXGI adapter descriptions.
 */
namespace Windows.Win32.Foundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct HRESULT : global::System.IEquatable<HRESULT>
    {
        /// <summary>
        /// Only the sign bit decides the outcome: Succeeded is Value &gt;= 0 and Failed is Value
        /// &lt; 0, so a positive code such as 1 counts as success, not only zero.
        /// </summary>
        internal readonly int Value;
        internal HRESULT(int value) => this.Value = value;
        /// <summary>
        /// Reading the code as an int is implicit, but turning an int into an HRESULT needs an
        /// explicit cast.
        /// </summary>
        public static implicit operator int(HRESULT value) => value.Value;
        public static explicit operator HRESULT(int value) => new HRESULT(value);
        /// <summary>
        /// Equality compares only the raw code, so a specific failure can be picked out with ==
        /// among other failures.
        /// </summary>
        public static bool operator ==(HRESULT left, HRESULT right) => left.Value == right.Value;
        public static bool operator !=(HRESULT left, HRESULT right) => !(left == right);
        public bool Equals(HRESULT other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is HRESULT other && this.Equals(other);
        public override int GetHashCode() => this.Value.GetHashCode();
        /// <summary>
        /// Prints eight uppercase hex digits using the invariant culture; a negative int prints as
        /// its two's-complement bits, so -1 gives 0xFFFFFFFF.
        /// </summary>
        public override string ToString() => string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "0x{0:X8}", this.Value);
        internal bool Succeeded => this.Value >= 0;
        internal bool Failed => this.Value < 0;

        /// <summary>
        /// The unchecked cast reinterprets each hex literal, which is above int.MaxValue, as a
        /// negative int, so Failed is true for all three codes.
        /// </summary>
        internal static readonly HRESULT MF_E_TRANSFORM_NEED_MORE_INPUT = (HRESULT)unchecked((int)0xC00D6D72);
        internal static readonly HRESULT MF_E_TRANSFORM_STREAM_CHANGE = (HRESULT)unchecked((int)0xC00D6D61);
        internal static readonly HRESULT DXGI_ERROR_WAIT_TIMEOUT = (HRESULT)unchecked((int)0x887A0027);

        /// <summary>Throws the exception Marshal maps this HRESULT to when it is a failure.</summary>
        internal HRESULT ThrowOnFailure(nint errorInfo = default)
        {
            // For a value >= 0, Marshal.ThrowExceptionForHR returns without throwing. Returning
            // this lets a call be checked and still passed on in a single expression.
            global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(this.Value, errorInfo);
            return this;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct BOOL : global::System.IEquatable<BOOL>
    {
        internal readonly int Value;
        internal BOOL(int value) => this.Value = value;
        /// <summary>
        /// A bool becomes 1 or 0.
        /// </summary>
        internal BOOL(bool value) => this.Value = value ? 1 : 0;
        /// <summary>
        /// Any nonzero value reads as true. Equals, however, compares the raw int, so BOOL(2)
        /// converts to true yet is not equal to BOOL(true), whose Value is 1.
        /// </summary>
        public static implicit operator bool(BOOL value) => value.Value != 0;
        public static implicit operator BOOL(bool value) => new BOOL(value);
        public static explicit operator BOOL(int value) => new BOOL(value);
        public bool Equals(BOOL other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is BOOL other && this.Equals(other);
        public override int GetHashCode() => this.Value.GetHashCode();
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct HWND : global::System.IEquatable<HWND>
    {
        internal readonly nint Value;
        internal HWND(nint value) => this.Value = value;
        /// <summary>
        /// Null is the default value, a zero handle, which is exactly what IsNull tests for.
        /// </summary>
        internal static HWND Null => default;
        internal bool IsNull => this.Value == default;
        public static implicit operator nint(HWND value) => value.Value;
        public static explicit operator HWND(nint value) => new HWND(value);
        /// <summary>
        /// Two window handles are equal when their raw values match.
        /// </summary>
        public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;
        public static bool operator !=(HWND left, HWND right) => !(left == right);
        public bool Equals(HWND other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is HWND other && this.Equals(other);
        public override int GetHashCode() => this.Value.GetHashCode();
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct COLORREF
    {
        /// <summary>
        /// The raw colour value, with no conversions defined here.
        /// </summary>
        internal readonly uint Value;
        internal COLORREF(uint value) => this.Value = value;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct LUID
    {
        /// <summary>
        /// The low half is unsigned and the high half is signed, so the two fields must be compared
        /// one by one rather than as a single number.
        /// </summary>
        internal uint LowPart;
        internal int HighPart;
    }
}

namespace Windows.Win32.Graphics.Gdi
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct HMONITOR
    {
        /// <summary>
        /// Converting to nint is implicit, but building a monitor handle from an nint needs an
        /// explicit cast.
        /// </summary>
        internal readonly nint Value;
        internal HMONITOR(nint value) => this.Value = value;
        public static implicit operator nint(HMONITOR value) => value.Value;
        public static explicit operator HMONITOR(nint value) => new HMONITOR(value);
    }
}
