/*
 * Adds managed-friendly overloads to the DXGI interfaces used to walk factories, adapters, devices
 * and outputs and to duplicate a desktop output. Every wrapper forwards to the pointer-based
 * interface method of the same name. GUIDs and structs passed by in or out are pinned with fixed
 * for the length of that one call, so no pointer taken here outlives it. GetParent<T> and
 * GetDevice<T> share one pattern: the interface ID comes from T's GUID, the returned COM pointer
 * is wrapped as a runtime callable object, and the raw reference is dropped in a finally block.
 * The classes keep no state of their own, and any call order the interfaces require is left to the
 * caller.
 */
namespace Windows.Win32
{
    /// <summary>
    /// Overloads for IDXGIAdapter1. Each one pins or converts its managed arguments and then calls
    /// the matching pointer method on the adapter.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIAdapter1_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter1.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter1 @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned so its address stays put while native code reads it; pData is passed
            // through unchanged and must cover DataSize bytes.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter1.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter1 @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // The interface object goes through COM interop marshaling, so only the GUID needs
            // fixed.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter1.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter1 @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pDataSize is a ref, so the same variable carries the buffer size in and the size
            // written or needed back out; the runtime marshals it, and only Name is pinned.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raises this overload's priority, so a call with an out T argument binds to this generic
        /// form when another GetParent overload would also apply.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter1 @this, out T ppParent)
            where T : class
        {
            // Starts as null so the finally block can tell whether the native call handed back a
            // pointer that now has to be released.
            void* ppParentLocal = default;
            try
            {
                // The requested interface ID is T's GUID; for example, T = IDXGIFactory1 asks the
                // adapter for its parent through that factory interface.
                global::System.Guid piid = typeof(T).GUID;
                // piid is a stack local that cannot move, so its address is taken directly without
                // fixed.
                @this.GetParent(&piid, out ppParentLocal);
                // A null pointer yields a null ppParent rather than an exception. Otherwise the
                // pointer is wrapped in a runtime callable object, which takes its own COM
                // reference, and is then cast to T.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Drops the reference the native call returned, leaving the wrapper as its holder;
                // this runs even if the wrap or the cast throws, so that reference is not left
                // behind.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter1.CheckInterfaceSupport(System.Guid*,System.Int64*)" />
        internal static unsafe void CheckInterfaceSupport(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter1 @this, in global::System.Guid InterfaceName, out long pUMDVersion)
        {
            // Pins the GUID of the interface being checked; pUMDVersion is a plain out value that
            // the runtime marshals and the native call fills.
            fixed (global::System.Guid* InterfaceNameLocal = &InterfaceName)
            {
                @this.CheckInterfaceSupport(InterfaceNameLocal, out pUMDVersion);
            }
        }
    }

    /// <summary>
    /// Mirrors the IDXGIAdapter1 set for the IDXGIAdapter interface, so code holding that interface
    /// gets the same GUID-by-reference and generic GetParent overloads.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIAdapter_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned for this one call; DataSize and pData belong to the caller and are
            // passed straight through.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only the GUID is pinned; the optional interface object is handled by COM interop
            // marshaling.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // The native side reads the buffer size from pDataSize and writes back through the
            // same ref.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Priority 1 makes the compiler choose this generic form for calls with out T.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter @this, out T ppParent)
            where T : class
        {
            // Null means no raw pointer is owned yet.
            void* ppParentLocal = default;
            try
            {
                // T's GUID selects the interface the adapter's parent is returned through; a DXGI
                // adapter's parent is the factory that enumerated it.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // When the pointer is non-null, the cast to T queries the wrapped object for that
                // interface and throws InvalidCastException if the object does not expose it.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // This release balances the reference the native call added, while the wrapper
                // keeps its own.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIAdapter.CheckInterfaceSupport(System.Guid*,System.Int64*)" />
        internal static unsafe void CheckInterfaceSupport(this Windows.Win32.Graphics.Dxgi.IDXGIAdapter @this, in global::System.Guid InterfaceName, out long pUMDVersion)
        {
            // The GUID being asked about is pinned only for the duration of the support check.
            fixed (global::System.Guid* InterfaceNameLocal = &InterfaceName)
            {
                @this.CheckInterfaceSupport(InterfaceNameLocal, out pUMDVersion);
            }
        }
    }

    /// <summary>
    /// Overloads for IDXGIDeviceSubObject, the interface of objects that belong to a device. It
    /// adds GetDevice&lt;T&gt; to the common private-data and parent set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIDeviceSubObject_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // The in reference for Name may point into movable managed memory, which is why it is
            // pinned before its address goes to native code.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only Name needs pinning; pUnknown may be left out and is marshaled by interop.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pData is a caller-owned buffer whose size travels in pDataSize, in both directions.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Generic GetParent with raised overload priority, built like the ones on the adapter
        /// classes.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject @this, out T ppParent)
            where T : class
        {
            // Null until the native call supplies a pointer, and that pointer in turn gates the
            // release below.
            void* ppParentLocal = default;
            try
            {
                // For a sub-object, T's GUID picks which interface of its parent object comes
                // back.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // Callers must test ppParent for null, because a null native pointer is passed on
                // as null without an error.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Reached on both success and failure, so a pointer that was set is released once
                // here.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <summary>
        /// Generic device lookup whose raised priority makes calls with out T bind to it.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetDevice<T>(this Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject @this, out T ppDevice)
            where T : class
        {
            // Stays null unless the native call returns a device pointer; only a non-null value is
            // released later.
            void* ppDeviceLocal = default;
            try
            {
                // riid from T's GUID picks the device interface returned; for example, T =
                // ID3D11Device would ask for the Direct3D 11 device that owns the object.
                global::System.Guid riid = typeof(T).GUID;
                // The address of the local riid is passed directly, since stack locals do not
                // move.
                @this.GetDevice(&riid, out ppDeviceLocal);
                // The wrapper takes its own reference, so the raw reference is still owed a
                // release below.
                ppDevice = ppDeviceLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppDeviceLocal);
            }
            finally
            {
                // Releasing in finally means an exception from the wrap or the cast does not leave
                // the returned reference unbalanced.
                if (ppDeviceLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppDeviceLocal);
                }
            }
        }
    }

    /// <summary>
    /// Overloads for IDXGIDevice; its GetParent&lt;T&gt; is the usual step from a device to the
    /// adapter it runs on.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIDevice_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDevice.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIDevice @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned only while the native call runs; pData must stay valid for DataSize
            // bytes.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDevice.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIDevice @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // The attached interface object crosses into native code through COM interop, so it
            // needs no fixed.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIDevice.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIDevice @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pDataSize goes in as the capacity of pData and comes back updated through the ref.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raised priority so that out T calls bind to this generic GetParent.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIDevice @this, out T ppParent)
            where T : class
        {
            // Null init lets finally skip the release when nothing was returned.
            void* ppParentLocal = default;
            try
            {
                // A device's parent is its adapter, so T = IDXGIAdapter, for example, returns that
                // adapter.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A non-null pointer is wrapped and cast to T; a null pointer leaves ppParent
                // null.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Drops the native reference once the wrapper holds its own, including when the
                // cast fails.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }
    }

    /// <summary>
    /// Overloads for IDXGIFactory1. Beyond the common GUID and parent calls, it wraps window
    /// association, swap-chain creation and software adapter creation.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIFactory1_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned for the call; the caller keeps ownership of pData and its DataSize
            // bytes.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only the GUID is pinned; pUnknown goes through COM interop.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // The size ref lets the native side report back how many bytes it wrote or needs.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Generic parent lookup whose raised priority wins overload resolution for out T calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, out T ppParent)
            where T : class
        {
            // Null marks that no pointer is owned yet.
            void* ppParentLocal = default;
            try
            {
                // T's GUID names the interface requested from the factory's parent.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A null native pointer becomes a null ppParent; a non-null one is wrapped and
                // cast to T.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Balances the native reference whatever happened after the call.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.GetWindowAssociation(Windows.Win32.Foundation.HWND*)" />
        internal static unsafe void GetWindowAssociation(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, out global::Windows.Win32.Foundation.HWND pWindowHandle)
        {
            // Pins the caller's out variable so the native call can write the window handle
            // straight into it, even if that variable lives in a heap object.
            fixed (global::Windows.Win32.Foundation.HWND* pWindowHandleLocal = &pWindowHandle)
            {
                @this.GetWindowAssociation(pWindowHandleLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.CreateSwapChain(System.Object,Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC*,Windows.Win32.Graphics.Dxgi.IDXGISwapChain*)" />
        internal static unsafe global::Windows.Win32.Foundation.HRESULT CreateSwapChain(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, object pDevice, in global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC pDesc, out global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain ppSwapChain)
        {
            // The swap-chain description is pinned for the call; the device object and the
            // resulting swap chain are marshaled by COM interop.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC* pDescLocal = &pDesc)
            {
                // The HRESULT is returned unchanged, so the caller reads success or failure from
                // the value before using ppSwapChain.
                return @this.CreateSwapChain(pDevice, pDescLocal, out ppSwapChain);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory1.CreateSoftwareAdapter(Windows.Win32.Foundation.HMODULE,Windows.Win32.Graphics.Dxgi.IDXGIAdapter*)" />
        internal static void CreateSoftwareAdapter(this Windows.Win32.Graphics.Dxgi.IDXGIFactory1 @this, global::System.Runtime.InteropServices.SafeHandle Module, out global::Windows.Win32.Graphics.Dxgi.IDXGIAdapter ppAdapter)
        {
            // Records whether DangerousAddRef took a reference, so that finally releases the
            // handle only when one was taken.
            bool ModuleLocalAddRef = false;
            try
            {
                global::Windows.Win32.Foundation.HMODULE ModuleLocal;
                // A null SafeHandle is rejected with ArgumentNullException before any native call;
                // the flag is still false then, so finally releases nothing.
                if (Module is not null)
                {
                    // The added reference keeps other code from closing the handle while its raw
                    // value is in use below.
                    Module.DangerousAddRef(ref ModuleLocalAddRef);
                    // The raw module handle is read only after the reference is held, so it stays
                    // valid through the native call.
                    ModuleLocal = (global::Windows.Win32.Foundation.HMODULE)Module.DangerousGetHandle();
                }
                else
                {
                    throw new global::System.ArgumentNullException(nameof(Module));
                }

                // Any exception from this call still reaches finally, which balances the earlier
                // AddRef.
                @this.CreateSoftwareAdapter(ModuleLocal, out ppAdapter);
            }
            finally
            {
                // Tests the flag because DangerousAddRef can throw before setting it, and a
                // release without a matching AddRef would unbalance the handle's count.
                if (ModuleLocalAddRef)
                {
                    Module.DangerousRelease();
                }
            }
        }
    }

    /// <summary>
    /// The same wrappers for the IDXGIFactory interface, so code holding that interface gets the
    /// same overloads as with IDXGIFactory1.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIFactory_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Pins Name while native code reads it; pData is passed through as given.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only the GUID needs pinning; interop marshals pUnknown.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pDataSize passes the buffer size in and carries the reported size back.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raised priority steers out T calls to this generic version.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, out T ppParent)
            where T : class
        {
            // Null until the native call returns a pointer.
            void* ppParentLocal = default;
            try
            {
                // T's GUID chooses which interface of the parent is requested from the factory.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A null native pointer comes back as a null ppParent; a non-null one is wrapped
                // and then cast.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Releases the raw reference in every path where one was obtained.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.GetWindowAssociation(Windows.Win32.Foundation.HWND*)" />
        internal static unsafe void GetWindowAssociation(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, out global::Windows.Win32.Foundation.HWND pWindowHandle)
        {
            // The out handle's storage is pinned, and the native call fills it with the window
            // associated with the factory.
            fixed (global::Windows.Win32.Foundation.HWND* pWindowHandleLocal = &pWindowHandle)
            {
                @this.GetWindowAssociation(pWindowHandleLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.CreateSwapChain(System.Object,Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC*,Windows.Win32.Graphics.Dxgi.IDXGISwapChain*)" />
        internal static unsafe global::Windows.Win32.Foundation.HRESULT CreateSwapChain(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, object pDevice, in global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC pDesc, out global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain ppSwapChain)
        {
            // Pins the description struct so it is passed by address without a copy.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC* pDescLocal = &pDesc)
            {
                // The HRESULT goes back to the caller as a value rather than being checked here.
                return @this.CreateSwapChain(pDevice, pDescLocal, out ppSwapChain);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIFactory.CreateSoftwareAdapter(Windows.Win32.Foundation.HMODULE,Windows.Win32.Graphics.Dxgi.IDXGIAdapter*)" />
        internal static void CreateSoftwareAdapter(this Windows.Win32.Graphics.Dxgi.IDXGIFactory @this, global::System.Runtime.InteropServices.SafeHandle Module, out global::Windows.Win32.Graphics.Dxgi.IDXGIAdapter ppAdapter)
        {
            // False until a reference on Module is actually held, so the release below matches it
            // exactly.
            bool ModuleLocalAddRef = false;
            try
            {
                global::Windows.Win32.Foundation.HMODULE ModuleLocal;
                // Null input throws at once, before any native state is touched.
                if (Module is not null)
                {
                    // The reference is taken before the raw handle is read, so the handle cannot
                    // be closed while the native call uses it.
                    Module.DangerousAddRef(ref ModuleLocalAddRef);
                    ModuleLocal = (global::Windows.Win32.Foundation.HMODULE)Module.DangerousGetHandle();
                }
                else
                {
                    throw new global::System.ArgumentNullException(nameof(Module));
                }

                // Any exception thrown from here still passes through finally.
                @this.CreateSoftwareAdapter(ModuleLocal, out ppAdapter);
            }
            finally
            {
                // Only a reference that was taken is given back.
                if (ModuleLocalAddRef)
                {
                    Module.DangerousRelease();
                }
            }
        }
    }

    /// <summary>
    /// Overloads for IDXGIObject, the base DXGI interface; every other DXGI class here repeats its
    /// private-data and parent calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIObject_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIObject @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned for this one call; pData must cover DataSize bytes.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIObject @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // The GUID is pinned, and the interface object is marshaled by interop.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIObject.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIObject @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pDataSize is updated in place through the ref.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raised priority makes this generic GetParent the one chosen for out T calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIObject @this, out T ppParent)
            where T : class
        {
            // Null until the native call returns a pointer.
            void* ppParentLocal = default;
            try
            {
                // T's GUID is the interface ID requested from the object's parent.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A null native pointer gives a null ppParent, with no exception.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // The raw reference is dropped here once the wrapper holds its own.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }
    }

    /// <summary>
    /// Overloads for IDXGIOutput1, the display output interface. Mode matching, gamma control and
    /// frame statistics take their structs by in or out here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIOutput1_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned for the call; pData and DataSize are passed through.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only Name is pinned; pUnknown goes through interop.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // The same ref carries the buffer size in and the reported size out.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raised priority so out T calls use this generic GetParent.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, out T ppParent)
            where T : class
        {
            // Null marks that no pointer is owned yet.
            void* ppParentLocal = default;
            try
            {
                // For an output, the parent is the adapter it is attached to, so T = IDXGIAdapter1
                // returns that adapter.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A non-null pointer is wrapped and cast to T, and the cast throws if that
                // interface is not exposed.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // Balances the native reference on every path.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.FindClosestMatchingMode(Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*,Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*,System.Object)" />
        internal static unsafe void FindClosestMatchingMode(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pModeToMatch, out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pClosestMatch, [global::System.Runtime.InteropServices.Optional] object pConcernedDevice)
        {
            // Both descriptions are pinned by nested fixed blocks; which one is pinned first has
            // no effect, since both stay pinned through the single call.
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatchLocal = &pClosestMatch)
            {
                fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatchLocal = &pModeToMatch)
                {
                    // pConcernedDevice may be omitted; it is marshaled to native code by interop.
                    @this.FindClosestMatchingMode(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.GetGammaControlCapabilities(Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES*)" />
        internal static unsafe void GetGammaControlCapabilities(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
        {
            // The capabilities struct is pinned so the native call writes straight into the
            // caller's variable.
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCapsLocal = &pGammaCaps)
            {
                @this.GetGammaControlCapabilities(pGammaCapsLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.SetGammaControl(Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*)" />
        internal static unsafe void SetGammaControl(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
        {
            // pArray is passed by readonly reference and pinned, so the gamma table struct is
            // handed over by address instead of being copied.
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
            {
                @this.SetGammaControl(pArrayLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.GetGammaControl(Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*)" />
        internal static unsafe void GetGammaControl(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
        {
            // The current gamma table is written into the caller's struct through the pinned
            // address.
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
            {
                @this.GetGammaControl(pArrayLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.GetFrameStatistics(Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS*)" />
        internal static unsafe void GetFrameStatistics(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS pStats)
        {
            // The frame statistics are written through the pinned pointer into the caller's
            // pStats.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
            {
                @this.GetFrameStatistics(pStatsLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutput1.FindClosestMatchingMode1(Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1*,Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1*,System.Object)" />
        internal static unsafe void FindClosestMatchingMode1(this Windows.Win32.Graphics.Dxgi.IDXGIOutput1 @this, in global::Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1 pModeToMatch, out global::Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1 pClosestMatch, [global::System.Runtime.InteropServices.Optional] object pConcernedDevice)
        {
            // The same nested pinning as FindClosestMatchingMode, used here for the
            // DXGI_MODE_DESC1 form of the mode description.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1* pClosestMatchLocal = &pClosestMatch)
            {
                fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_MODE_DESC1* pModeToMatchLocal = &pModeToMatch)
                {
                    @this.FindClosestMatchingMode1(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
                }
            }
        }
    }

    /// <summary>
    /// Overloads for the desktop duplication interface. The description, frame acquisition, pointer
    /// shape and surface mapping calls take managed out arguments here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.371+aa9216f052.RR")]
    internal static class Graphics_Dxgi_IDXGIOutputDuplication_Extensions
    {
        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.SetPrivateData(System.Guid*,System.UInt32,System.Void*)" />
        internal static unsafe void SetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Name is pinned for the call; the caller owns pData and its DataSize bytes.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateData(NameLocal, DataSize, pData);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.SetPrivateDataInterface(System.Guid*,System.Object)" />
        internal static unsafe void SetPrivateDataInterface(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, in global::System.Guid Name, [global::System.Runtime.InteropServices.Optional] object pUnknown)
        {
            // Only the GUID is pinned; interop marshals the interface object.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.SetPrivateDataInterface(NameLocal, pUnknown);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.GetPrivateData(System.Guid*,System.UInt32*,System.Void*)" />
        internal static unsafe void GetPrivateData(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // pDataSize passes the buffer size in and carries the reported size back.
            fixed (global::System.Guid* NameLocal = &Name)
            {
                @this.GetPrivateData(NameLocal, ref pDataSize, pData);
            }
        }

        /// <summary>
        /// Raised priority so that out T calls bind to this generic GetParent.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe void GetParent<T>(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, out T ppParent)
            where T : class
        {
            // Null until the native call returns a pointer.
            void* ppParentLocal = default;
            try
            {
                // For a duplication object, T's GUID picks the interface of its parent that is
                // returned.
                global::System.Guid piid = typeof(T).GUID;
                @this.GetParent(&piid, out ppParentLocal);
                // A null native pointer gives a null ppParent; a non-null one is wrapped and cast.
                ppParent = ppParentLocal is null ? default! : (T)global::System.Runtime.InteropServices.Marshal.GetObjectForIUnknown((nint)ppParentLocal);
            }
            finally
            {
                // The raw reference is released whether or not the wrap and the cast succeeded.
                if (ppParentLocal is not null)
                {
                    global::System.Runtime.InteropServices.Marshal.Release((nint)ppParentLocal);
                }
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.GetDesc(Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_DESC*)" />
        internal static unsafe void GetDesc(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_DESC pDesc)
        {
            // The duplication description is written into the caller's pDesc through the pinned
            // address.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_DESC* pDescLocal = &pDesc)
            {
                @this.GetDesc(pDescLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.AcquireNextFrame(System.UInt32,Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_FRAME_INFO*,Windows.Win32.Graphics.Dxgi.IDXGIResource*)" />
        internal static unsafe global::Windows.Win32.Foundation.HRESULT AcquireNextFrame(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, uint TimeoutInMilliseconds, out global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_FRAME_INFO pFrameInfo, out global::Windows.Win32.Graphics.Dxgi.IDXGIResource ppDesktopResource)
        {
            // Only the frame info struct needs pinning; the desktop image comes back through
            // interop as an IDXGIResource object.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_FRAME_INFO* pFrameInfoLocal = &pFrameInfo)
            {
                // The HRESULT is returned to the caller, so outcomes such as a wait that runs past
                // TimeoutInMilliseconds can be told apart from a delivered frame.
                return @this.AcquireNextFrame(TimeoutInMilliseconds, pFrameInfoLocal, out ppDesktopResource);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.GetFramePointerShape(System.UInt32,System.Void*,System.UInt32*,Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_POINTER_SHAPE_INFO*)" />
        internal static unsafe void GetFramePointerShape(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, uint PointerShapeBufferSize, void* pPointerShapeBuffer, out uint pPointerShapeBufferSizeRequired, out global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_POINTER_SHAPE_INFO pPointerShapeInfo)
        {
            // The shape buffer is already a raw pointer and must cover PointerShapeBufferSize
            // bytes; only the info struct is pinned. pPointerShapeBufferSizeRequired reports how
            // many bytes the current shape needs, which can be compared with the size passed in.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfoLocal = &pPointerShapeInfo)
            {
                @this.GetFramePointerShape(PointerShapeBufferSize, pPointerShapeBuffer, out pPointerShapeBufferSizeRequired, pPointerShapeInfoLocal);
            }
        }

        /// <inheritdoc cref="Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication.MapDesktopSurface(Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT*)" />
        internal static unsafe void MapDesktopSurface(this Windows.Win32.Graphics.Dxgi.IDXGIOutputDuplication @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT pLockedRect)
        {
            // The mapped pitch and data pointer are written into the caller's pLockedRect through
            // the pinned address.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT* pLockedRectLocal = &pLockedRect)
            {
                // pLockedRect ends up holding a raw pointer into native memory, which this wrapper
                // neither copies nor frees.
                @this.MapDesktopSurface(pLockedRectLocal);
            }
        }
    }
}
