/*
 * Wraps native libusbK handles as value types, one struct per handle kind, each reporting a fixed
 * KLIB_HANDLE_TYPE. Each struct holds only the raw pointer, and its context and cleanup-callback
 * methods pass that pointer and type on to AllKFunctions. Copying a struct copies only the IntPtr,
 * so every copy refers to the same native object. Nothing here allocates, frees or checks the
 * pointer; that is left to the caller and the native library. KUSB_HANDLE also reaches a second,
 * shared context slot by passing USBSHAREDK in place of its own type.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace libusbK
{
    /// <summary>
    /// This structure is returned by the platform dependent <seealso cref="LibK_EnumerateDevices"/> API.
    /// </summary>
    /// <seealso cref="LibK_EnumerateDevices"/>
    public struct KLST_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// The only state: a readonly pointer set once by the constructor. A default-constructed
        /// value holds IntPtr.Zero.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.LSTK; } }

        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // Passes LSTK with the pointer so the native call knows which kind of handle it is
            // reading from.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // The context travels as a raw IntPtr. This struct keeps no reference to whatever it
            // points at, so the caller manages that memory's lifetime.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // The delegate is handed to native code and this struct keeps no managed reference to
            // it. The caller must keep it reachable for as long as native code may invoke it, or
            // the garbage collector can reclaim it.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Instances this structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="System.Runtime.InteropServices.Marshal.AllocHGlobal(int)"/>.</param>
        public KLST_HANDLE(IntPtr Handle)
        {
            // Stores the pointer as given, with no validation; IntPtr.Zero is accepted.
            mHandlePtr = Handle;
        }

    }
    /// <summary>
    /// This structure is used to interact with <seealso cref="UsbK"/> class instances.
    /// </summary>
    public struct KHOT_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// Readonly pointer and nothing else, so the struct is a thin, freely copied view of one
        /// native object.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.HOTK; } }
        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // Same native call as the other handle kinds; only the HOTK type argument differs.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // Returns the native result directly; no managed state changes either way.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // As with every struct here, the caller must keep the delegate alive, because only
            // native code holds it.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Instances this structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="System.Runtime.InteropServices.Marshal.AllocHGlobal(int)"/>.</param>
        public KHOT_HANDLE(IntPtr Handle)
        {
            // No allocation happens here; the struct just adopts an existing pointer.
            mHandlePtr = Handle;
        }
    }
    /// <summary>
    /// This structure is used to interact with <seealso cref="UsbK Libusb-Win32"/> class instances.
    /// </summary>
    public struct KUSB_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// Backs both the ordinary USBK context and the shared context; both slots are reached
        /// through this one pointer.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.USBK; } }
        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // Reads the USBK slot, which is separate from the slot GetSharedContext reads.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // Affects only the per-handle USBK slot; the shared slot is untouched.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // Registers cleanup for the USBK slot only; SetSharedCleanupCallback covers the shared
            // slot.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Returns an IntPtr to a previously set SHARED context. 
        ///</summary>
        ///<remarks>When a handle is duplicated (via <see cref="LibK_DuplicateHandle"/>) is's SHARED context is copied to the duplicated handle. The reference count of the shared context is also incremented. 
        /// SHARED contexts use the same set/get and ref counting mechanism as with non-SHARED contexts.</remarks>
        public IntPtr GetSharedContext()
        {
            // Uses the fixed USBSHAREDK type rather than HandleType; that choice alone selects the
            // shared slot through the same native getter.
            return AllKFunctions.LibK_GetContext(mHandlePtr, KLIB_HANDLE_TYPE.USBSHAREDK);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for the shared context reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetSharedContext"/>.
        ///</summary>
        ///<remarks>When a handle is duplicated (via <see cref="LibK_DuplicateHandle"/>) is's SHARED context is copied to the duplicated handle. The reference count of the shared context is also incremented. 
        /// SHARED contexts use the same set/get and ref counting mechanism as with non-SHARED contexts.</remarks>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback"></param>
        public bool SetSharedCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // Same native setter as SetCleanupCallback, steered to the shared slot by USBSHAREDK.
            // The delegate must likewise stay reachable from managed code.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, KLIB_HANDLE_TYPE.USBSHAREDK, CleanupCallback);
        }
        ///<summary>
        /// Sets a user context value for the SHARED context. For more information, see <see cref="GetSharedContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<remarks>When a handle is duplicated (via <see cref="LibK_DuplicateHandle"/>) is's SHARED context is copied to the duplicated handle. The reference count of the shared context is also incremented.
        /// SHARED contexts use the same set/get and ref counting mechanism as with non-SHARED contexts.</remarks>
        public bool SetSharedContext(IntPtr UserContext)
        {
            // Writes the shared slot by passing USBSHAREDK; the value is a raw pointer the caller
            // still owns.
            return AllKFunctions.LibK_SetContext(mHandlePtr, KLIB_HANDLE_TYPE.USBSHAREDK, UserContext);
        }
        ///<summary>
        /// Instances this structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="Marshal.AllocHGlobal(int)"/>.</param>
        public KUSB_HANDLE(IntPtr Handle)
        {
            // Adopts the pointer without checking it, exactly like the other handle constructors.
            mHandlePtr = Handle;
        }
    }
    /// <summary>
    /// This structure is used to interact with isochronous overlapped I/O context pools. Overlapped I/O pools are a preferred performance enhancement over 
    /// allocating individual <see cref="KOVL_HANDLE"/> instances. See remarks for performance enhancement API's.
    /// </summary>
    /// <remarks>
    /// The following API's can be used to allocate and free KOVL_POOL_HANDLE(s). <see cref="LibK_AllocateOvlPool"/>; <see cref="LibK_FreeOvlPool"/>; <see cref="LibK_UseOvlPool"/>; <see cref="LibK_ReuseOvlPool"/>; <see cref="LibK_PopOvlHandle"/>; <see cref="LibK_ReleaseOvlHandle"/>; <see cref="LibK_QueryOvlPoolInfo"/>
    /// </remarks>
    public struct KOVL_POOL_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// Single readonly pointer; no pool state is kept on the managed side.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.OVLPOOLK; } }
        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // Passes OVLPOOLK so the native call treats the pointer as a pool handle.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // Only the pointer value is stored natively; the struct holds no reference to the
            // context.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // The callback is only registered here; it runs later, from native code, when the
            // count reaches zero.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Instances the KOVL_POOL_HANDLE structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="System.Runtime.InteropServices.Marshal.AllocHGlobal(int)"/>.</param>
        public KOVL_POOL_HANDLE(IntPtr Handle)
        {
            // Accepts any pointer, including IntPtr.Zero; nothing is validated or allocated.
            mHandlePtr = Handle;
        }
    }
    /// <summary>
    /// This structure is used to interact with and represents a transfer I/O context.
    /// </summary>
    /// <remarks>
    /// This handle can be allocated via calls to <see cref="UsbK.UsbAllocateOverlapped"/> or <see cref="UsbK.UsbAllocateOverlapped(uint, bool, bool)"/>. It can also be allocated using the native API counter part <see cref="LibK_AllocateOverlapped"/>.
    /// </remarks>
    public struct KOVL_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// Readonly pointer only; copies of this struct all name the same native transfer context.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.OVLK; } }
        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // OVLK tells the native call which handle kind the pointer belongs to.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // The result comes straight from the native call; nothing is cached here.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // The delegate is passed to native code, so keep a managed reference to it while the
            // handle may still be freed.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Instances the KOVL_HANDLE structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="System.Runtime.InteropServices.Marshal.AllocHGlobal(int)"/>.</param>
        public KOVL_HANDLE(IntPtr Handle)
        {
            // Adopts an existing pointer; the struct neither allocates nor frees it.
            mHandlePtr = Handle;
        }
    }
    /// <summary>
    /// This structure is used to interact with and represents a transfer streaming context.
    /// </summary>
    /// <remarks>
    /// This handle can be allocated via calls to <see cref="UsbK.UsbAllocateStream"/> or <see cref="UsbK.UsbAllocateStream(uint, uint, KSTM_FLAG)"/>. It can also be allocated using the native API or it's counter part <see cref="UsbAllocStream"/>.
    /// </remarks>
    public struct KSTM_HANDLE : IKLIB_HANDLE
    {
        /// <summary>
        /// Single readonly pointer, set once in the constructor; a default value holds IntPtr.Zero.
        /// </summary>
        private readonly IntPtr mHandlePtr;
        /// <summary>
        /// Gets the unmanaged pointer of this instance.
        /// </summary>
        public IntPtr Pointer { get { return mHandlePtr; } }
        /// <summary>
        /// Gets the type of handle.
        /// </summary>
        public KLIB_HANDLE_TYPE HandleType { get { return KLIB_HANDLE_TYPE.STMK; } }
        ///<summary>
        /// Returns a previously set context using <see cref="SetContext"/>. the initial value is always IntPtr.Zero.
        ///</summary>
        public System.IntPtr GetContext()
        {
            // Passes STMK with the pointer, the same pattern as every other handle kind in this
            // file.
            return AllKFunctions.LibK_GetContext(mHandlePtr, HandleType);
        }
        ///<summary>
        /// Sets a user context value for this handle instance.For more information, see <see cref="IKLIB_HANDLE.GetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        public bool SetContext(System.IntPtr UserContext)
        {
            // Stores the caller's pointer natively, and the memory it refers to stays with the
            // caller.
            return AllKFunctions.LibK_SetContext(mHandlePtr, HandleType, UserContext);
        }
        ///<summary>
        /// Sets a callback procedure that will be called when the reference count for this type reaches 0 before being freed.
        /// This is typically used to free user or system allocated objects attached using <see cref="SetContext"/>.
        ///</summary>
        ///<returns><b>true</b> if setting the context was successful - otherwise <b>false</b>.</returns>
        ///<param name="CleanupCallback">A <see cref="KLIB_HANDLE_CLEANUP_CB"/> callback prototype.</param>
        public bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback)
        {
            // The callback must stay reachable from managed code until native code has finished
            // with it.
            return AllKFunctions.LibK_SetCleanupCallback(mHandlePtr, HandleType, CleanupCallback);
        }
        ///<summary>
        /// Instances the KSTM_HANDLE structure using a previously allocated pointer.
        ///</summary>
        ///<param name="Handle">A pointer to memory previously allocated via a call to <see cref="Marshal.AllocHGlobal(int)"/>.</param>
        public KSTM_HANDLE(IntPtr Handle)
        {
            // Stores the pointer unchecked; validity depends on whatever produced it.
            mHandlePtr = Handle;
        }
    }
}
