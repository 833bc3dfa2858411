/*
 * Hand-written stand-ins for the helper types CsWin32 emits next to its declarations:
 * IComIID, which the *_unmanaged COM structs implement, and OverloadResolutionPriorityAttribute,
 * which the compiler honours by name so the friendly (in/out/ref) overloads win over the
 * pointer-based ones. net48 has neither. On .NET 7+ IComIID carries a static abstract Guid
 * property; the .NET Framework runtime cannot load static abstract interface members, so here it
 * is only a marker and each struct keeps its identifier in its own static IID_Guid field.
 */
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal interface IComIID
    {
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Among applicable overloads, the compiler prefers those with the higher priority.</summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : global::System.Attribute
    {
        internal OverloadResolutionPriorityAttribute(int priority) => this.Priority = priority;

        internal int Priority { get; }
    }
}
