// Stand-in for the libusbK USB driver library (libusbK.dll and its .NET wrapper): the called
// members only. It drives no USB hardware: the device list holds LoopbackDevices plain USB
// loopback devices (none unless set), whose bulk IN pipe gives back what the OUT pipe last took.
// The count is taken at start from the environment variable LIBUSBK_LOOPBACK_DEVICES (default 0).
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

    /// <summary>Driver entry points.</summary>
    public static class AllKFunctions
    {
        /// <summary>Loopback devices attached (0: none), from LIBUSBK_LOOPBACK_DEVICES.</summary>
        public static int LoopbackDevices = int.TryParse(Environment.GetEnvironmentVariable("LIBUSBK_LOOPBACK_DEVICES"), out int devices) ? devices : 0;
        static byte[] m_Looped = new byte[0];

        public static IntPtr LibK_GetContext(IntPtr Handle, KLIB_HANDLE_TYPE HandleType) { return IntPtr.Zero; }
        public static bool LibK_SetContext(IntPtr Handle, KLIB_HANDLE_TYPE HandleType, IntPtr ContextValue) { return Handle != IntPtr.Zero; }
        public static bool LibK_SetCleanupCallback(IntPtr Handle, KLIB_HANDLE_TYPE HandleType, KLIB_HANDLE_CLEANUP_CB CleanupCB) { return Handle != IntPtr.Zero; }

        /// <summary>Builds the list of attached devices.</summary>
        public static bool LstK_Init(out IntPtr DeviceList, int Flags) { DeviceList = IntPtr.Zero; return true; }
        public static bool LstK_Count(IntPtr DeviceList, ref uint Count) { Count = (uint)LoopbackDevices; return true; }
        public static bool LstK_Free(IntPtr DeviceList) { return true; }

        /// <summary>Bulk transfers: fail while no device is attached.</summary>
        public static bool UsbK_WritePipe(IntPtr InterfaceHandle, byte PipeID, byte[] Buffer, int BufferLength, out int LengthTransferred, IntPtr Overlapped)
        {
            LengthTransferred = LoopbackDevices > 0 ? BufferLength : 0;
            if (LengthTransferred > 0)
            {
                m_Looped = new byte[BufferLength];
                Array.Copy(Buffer, m_Looped, BufferLength);
            }
            return LengthTransferred > 0;
        }

        public static bool UsbK_ReadPipe(IntPtr InterfaceHandle, byte PipeID, byte[] Buffer, int BufferLength, out int LengthTransferred, IntPtr Overlapped)
        {
            LengthTransferred = LoopbackDevices > 0 ? Math.Min(BufferLength, m_Looped.Length) : 0;
            Array.Copy(m_Looped, Buffer, LengthTransferred);
            return LengthTransferred > 0;
        }
    }
}
