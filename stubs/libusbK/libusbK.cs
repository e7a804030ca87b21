// Stand-in for the libusbK USB driver library (libusbK.dll and its .NET wrapper): the called
// members only. It drives no USB hardware: device lists are always empty, so no device is found.
using System;

namespace libusbK
{
    /// <summary>Handle kinds the driver hands out.</summary>
    public enum KLIB_HANDLE_TYPE
    {
        HOTK,
        LSTK,
        LSTINFOK,
        USBK,
        USBSHAREDK,
        STMK,
        OVLK,
        OVLPOOLK,
        COUNT
    }

    /// <summary>Called when a handle's reference count reaches zero.</summary>
    public delegate int KLIB_HANDLE_CLEANUP_CB(IntPtr Handle, KLIB_HANDLE_TYPE HandleType, IntPtr UserContext);

    /// <summary>Common members of every driver handle.</summary>
    public interface IKLIB_HANDLE
    {
        KLIB_HANDLE_TYPE HandleType { get; }
        IntPtr Pointer { get; }
        IntPtr GetContext();
        bool SetContext(IntPtr UserContext);
        bool SetCleanupCallback(KLIB_HANDLE_CLEANUP_CB CleanupCallback);
    }

    /// <summary>Driver entry points. No device is ever present.</summary>
    public static class AllKFunctions
    {
        public static IntPtr LibK_GetContext(IntPtr Handle, KLIB_HANDLE_TYPE HandleType) { return IntPtr.Zero; }
        public static bool LibK_SetContext(IntPtr Handle, KLIB_HANDLE_TYPE HandleType, IntPtr ContextValue) { return Handle != IntPtr.Zero; }
        public static bool LibK_SetCleanupCallback(IntPtr Handle, KLIB_HANDLE_TYPE HandleType, KLIB_HANDLE_CLEANUP_CB CleanupCB) { return Handle != IntPtr.Zero; }

        /// <summary>Builds the list of attached devices: always empty here.</summary>
        public static bool LstK_Init(out IntPtr DeviceList, int Flags) { DeviceList = IntPtr.Zero; return true; }
        public static bool LstK_Count(IntPtr DeviceList, ref uint Count) { Count = 0; return true; }
        public static bool LstK_Free(IntPtr DeviceList) { return true; }

        /// <summary>Bulk transfers: there is no device handle, so they fail.</summary>
        public static bool UsbK_WritePipe(IntPtr InterfaceHandle, byte PipeID, byte[] Buffer, int BufferLength, out int LengthTransferred, IntPtr Overlapped) { LengthTransferred = 0; return false; }
        public static bool UsbK_ReadPipe(IntPtr InterfaceHandle, byte PipeID, byte[] Buffer, int BufferLength, out int LengthTransferred, IntPtr Overlapped) { LengthTransferred = 0; return false; }
    }
}
