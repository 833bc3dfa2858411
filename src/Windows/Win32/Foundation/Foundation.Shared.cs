/*
 * More hand-written stand-ins for CsWin32-generated Windows.Win32.Foundation types, shared by the
 * DXGI/D3D11 and Media Foundation declarations: RECT, the HANDLE and HMODULE handles, and the
 * PWSTR/PCWSTR wide-string pointers. Same shapes as the generated ones (a Value field and the
 * conversions the callers use); PWSTR/PCWSTR read their characters up to the terminating NUL.
 */
namespace Windows.Win32.Foundation
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal partial struct RECT
    {
        internal int left;
        internal int top;
        internal int right;
        internal int bottom;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct HANDLE : global::System.IEquatable<HANDLE>
    {
        internal readonly nint Value;
        internal HANDLE(nint value) => this.Value = value;
        internal bool IsNull => this.Value == default;
        public static implicit operator nint(HANDLE value) => value.Value;
        public static explicit operator HANDLE(nint value) => new HANDLE(value);
        public bool Equals(HANDLE other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is HANDLE other && this.Equals(other);
        public override int GetHashCode() => this.Value.GetHashCode();
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal readonly partial struct HMODULE : global::System.IEquatable<HMODULE>
    {
        internal readonly nint Value;
        internal HMODULE(nint value) => this.Value = value;
        public static implicit operator nint(HMODULE value) => value.Value;
        public static explicit operator HMODULE(nint value) => new HMODULE(value);
        public bool Equals(HMODULE other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is HMODULE other && this.Equals(other);
        public override int GetHashCode() => this.Value.GetHashCode();
    }

    /// <summary>A pointer to a NUL-terminated, writable UTF-16 string.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe readonly partial struct PWSTR : global::System.IEquatable<PWSTR>
    {
        internal readonly char* Value;
        internal PWSTR(char* value) => this.Value = value;
        public static implicit operator char*(PWSTR value) => value.Value;
        public static implicit operator PWSTR(char* value) => new PWSTR(value);
        public static implicit operator PCWSTR(PWSTR value) => new PCWSTR(value.Value);
        public bool Equals(PWSTR other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is PWSTR other && this.Equals(other);
        public override int GetHashCode() => unchecked((int)this.Value);

        /// <summary>The characters before the first NUL; zero for a null pointer.</summary>
        internal int Length
        {
            get
            {
                char* p = this.Value;
                if (p is null)
                {
                    return 0;
                }

                while (*p != '\0')
                {
                    p++;
                }

                return checked((int)(p - this.Value));
            }
        }

        /// <summary>The string up to the terminating NUL, or null for a null pointer.</summary>
        public override string? ToString() => this.Value is null ? null : new string(this.Value);
    }

    /// <summary>A pointer to a constant, NUL-terminated UTF-16 string.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal unsafe readonly partial struct PCWSTR : global::System.IEquatable<PCWSTR>
    {
        internal readonly char* Value;
        internal PCWSTR(char* value) => this.Value = value;
        public static explicit operator char*(PCWSTR value) => value.Value;
        public static implicit operator PCWSTR(char* value) => new PCWSTR(value);
        public bool Equals(PCWSTR other) => this.Value == other.Value;
        public override bool Equals(object? obj) => obj is PCWSTR other && this.Equals(other);
        public override int GetHashCode() => unchecked((int)this.Value);

        /// <summary>The string up to the terminating NUL, or null for a null pointer.</summary>
        public override string? ToString() => this.Value is null ? null : new string(this.Value);
    }
}
