/*
 * Extension methods for an encoder's codec property interface, in which every property is named by
 * a Guid. Each method pins the caller's Guid with fixed and forwards its address, passing values,
 * counts and output pointers through unchanged. IsModifiable returns the call's HRESULT so the
 * caller can tell success codes apart, while the other methods return nothing. The WithNotify
 * methods return a native array of changed property Guids plus its count, and nothing here frees
 * that array.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.Variant;
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Media_MediaFoundation_ICodecAPI_Extensions
    {
        /// <summary>
        /// Nothing is returned here; IsModifiable below is the variant that hands back the HRESULT.
        /// </summary>
        internal static unsafe void IsSupported(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.IsSupported(ApiLocal);
            }
        }

        /// <summary>
        /// Returning the HRESULT keeps success codes such as S_OK and S_FALSE distinguishable
        /// instead of collapsing them to void.
        /// </summary>
        internal static unsafe HRESULT IsModifiable(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                return @this.IsModifiable(ApiLocal);
            }
        }

        /// <summary>
        /// The minimum, maximum and stepping delta come back as boxed objects whose runtime types
        /// are set by the codec for that property.
        /// </summary>
        internal static unsafe void GetParameterRange(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, out object ValueMin, out object ValueMax, out object SteppingDelta)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.GetParameterRange(ApiLocal, out ValueMin, out ValueMax, out SteppingDelta);
            }
        }

        /// <summary>
        /// Values points to a native array of ValuesCount entries. It is returned as a raw pointer,
        /// and nothing here clears or frees it, so that cleanup falls to the caller.
        /// </summary>
        internal static unsafe void GetParameterValues(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, out VARIANT_unmanaged* Values, out uint ValuesCount)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.GetParameterValues(ApiLocal, out Values, out ValuesCount);
            }
        }

        internal static unsafe void GetDefaultValue(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, out object Value)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.GetDefaultValue(ApiLocal, out Value);
            }
        }

        internal static unsafe void GetValue(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, out object Value)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.GetValue(ApiLocal, out Value);
            }
        }

        /// <summary>
        /// The property is set through the pinned Guid; Value is forwarded as given.
        /// </summary>
        internal static unsafe void SetValue(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, in object Value)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.SetValue(ApiLocal, Value);
            }
        }

        /// <summary>
        /// userData is forwarded unchanged as a pointer-sized value, and this method does not
        /// interpret it.
        /// </summary>
        internal static unsafe void RegisterForEvent(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, nint userData)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.RegisterForEvent(ApiLocal, userData);
            }
        }

        internal static unsafe void UnregisterForEvent(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api)
        {
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.UnregisterForEvent(ApiLocal);
            }
        }

        /// <summary>
        /// The caller's out Guid* variable is pinned so the native side can store the address of
        /// its changed-property array in it. ChangedParamCount gives that array's length, and the
        /// array is not freed here.
        /// </summary>
        internal static unsafe void SetValueWithNotify(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, in global::System.Guid Api, in object Value, out Guid* ChangedParam, out uint ChangedParamCount)
        {
            fixed (Guid** ChangedParamLocal = &ChangedParam)
            fixed (global::System.Guid* ApiLocal = &Api)
            {
                @this.SetValueWithNotify(ApiLocal, Value, ChangedParamLocal, out ChangedParamCount);
            }
        }

        /// <summary>
        /// Returns the same pair of outputs as SetValueWithNotify, listing every property that
        /// changed when the defaults were restored.
        /// </summary>
        internal static unsafe void SetAllDefaultsWithNotify(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, out Guid* ChangedParam, out uint ChangedParamCount)
        {
            fixed (Guid** ChangedParamLocal = &ChangedParam)
            {
                @this.SetAllDefaultsWithNotify(ChangedParamLocal, out ChangedParamCount);
            }
        }

        /// <summary>
        /// The stream argument is forwarded unchanged; the changed-Guid array comes back through
        /// the pinned out variable, and its count comes back through ChangedParamCount.
        /// </summary>
        internal static unsafe void SetAllSettingsWithNotify(this Windows.Win32.Media.MediaFoundation.ICodecAPI @this, Windows.Win32.System.Com.IStream __MIDL__ICodecAPI0002, out Guid* ChangedParam, out uint ChangedParamCount)
        {
            fixed (Guid** ChangedParamLocal = &ChangedParam)
            {
                @this.SetAllSettingsWithNotify(__MIDL__ICodecAPI0002, ChangedParamLocal, out ChangedParamCount);
            }
        }
    }
}
