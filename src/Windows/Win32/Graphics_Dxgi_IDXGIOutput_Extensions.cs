/*
 * Extension methods that let managed code call a display output's interface with ordinary in, out
 * and ref arguments instead of raw pointers. Each method pins the caller's Guid or struct with
 * fixed and passes its address to the matching interface method. The pin is released when the call
 * returns, so the native side must not keep any of those addresses. GetParent also turns the
 * returned interface pointer into a typed runtime wrapper and drops the raw reference it received.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIOutput_Extensions
    {
        /// <summary>
        /// Only the Guid needs pinning; DataSize and pData are forwarded unchanged, so pData must
        /// point to at least DataSize readable bytes for the length of the call.
        /// </summary>
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <summary>
        /// pDataSize is passed by reference, so the caller's buffer size goes in and the native
        /// side can write a size back into the same variable.
        /// </summary>
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Asks for the parent by the GUID of T, so T must be an interface type whose GUID is an
        /// interface ID the parent supports. The priority attribute makes the compiler prefer this
        /// generic form when another GetParent overload could also bind.
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, out T ppParent) where T : class
        {
            void* ppParentLocal = default;
            try
            {
                global::System.Guid riid = typeof(T).GUID;
                @this.GetParent(&riid, out ppParentLocal);
                // A null pointer gives a null result. Otherwise GetObjectForIUnknown returns a
                // runtime wrapper that holds its own reference, and a wrong T fails at this cast.
                ppParent = ppParentLocal == null ? default : (T)Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // The reference returned by the native call is released whether wrapping succeeded
                // or threw, which leaves the wrapper as the caller's only owner.
                if (ppParentLocal != null)
                {
                    Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <summary>
        /// Both structs are pinned so the native call reads the requested mode and writes the
        /// closest match straight into the caller's out variable. pConcernedDevice may be omitted.
        /// </summary>
        internal static unsafe void FindClosestMatchingMode(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, in DXGI_MODE_DESC pModeToMatch, out DXGI_MODE_DESC pClosestMatch, [global::System.Runtime.InteropServices.Optional] object pConcernedDevice)
        {
            fixed (DXGI_MODE_DESC* pClosestMatchLocal = &pClosestMatch)
            fixed (DXGI_MODE_DESC* pModeToMatchLocal = &pModeToMatch)
            {
                @this.FindClosestMatchingMode(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
            }
        }

        internal static unsafe void GetGammaControlCapabilities(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, out DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
        {
            fixed (DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCapsLocal = &pGammaCaps)
            {
                @this.GetGammaControlCapabilities(pGammaCapsLocal);
            }
        }

        /// <summary>
        /// The gamma table is read through its pinned address; GetGammaControl below fills the same
        /// struct type in place.
        /// </summary>
        internal static unsafe void SetGammaControl(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, in DXGI_GAMMA_CONTROL pArray)
        {
            fixed (DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
            {
                @this.SetGammaControl(pArrayLocal);
            }
        }

        internal static unsafe void GetGammaControl(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, out DXGI_GAMMA_CONTROL pArray)
        {
            fixed (DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
            {
                @this.GetGammaControl(pArrayLocal);
            }
        }

        /// <summary>
        /// The statistics struct is written in place through its pinned address.
        /// </summary>
        internal static unsafe void GetFrameStatistics(this Windows.Win32.Graphics.Dxgi.IDXGIOutput @this, out DXGI_FRAME_STATISTICS pStats)
        {
            fixed (DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
            {
                @this.GetFrameStatistics(pStatsLocal);
            }
        }
    }
}
