using System;
using libusbK;

namespace BeltaRex
{
    /// <summary>
    /// USB bulk link to the C2 tester through the libusbK driver. The link is open only when the
    /// driver lists a tester; every block transfer fails while it is not.
    /// </summary>
    public static class BrivatraUsbLink_C2
    {
        const byte PIPE_OUT = 0x01;
        const byte PIPE_IN = 0x81;
        static IntPtr m_DeviceList = IntPtr.Zero;
        static IntPtr m_UsbHandle = IntPtr.Zero;
        static bool m_IsOpen = false;
        static bool m_EventReady = false;

        /// <summary>Prepares device arrival/removal handling before the link is opened.</summary>
        public static void InitUSBevent()
        {
            m_EventReady = true;
        }

        /// <summary>Looks for an attached tester; true when one is found.</summary>
        public static bool InitilizeLink()
        {
            uint count = 0;
            m_IsOpen = false;
            if (m_DeviceList != IntPtr.Zero)
                AllKFunctions.LstK_Free(m_DeviceList);
            if (AllKFunctions.LstK_Init(out m_DeviceList, 0) && AllKFunctions.LstK_Count(m_DeviceList, ref count))
                m_IsOpen = count > 0;
            return m_IsOpen;
        }

        public static bool Write_Blk(byte[] buffer)
        {
            int sent;
            return m_IsOpen && AllKFunctions.UsbK_WritePipe(m_UsbHandle, PIPE_OUT, buffer, buffer.Length, out sent, IntPtr.Zero) && sent == buffer.Length;
        }

        public static bool Read_Blk(ref byte[] buffer)
        {
            int got;
            return m_IsOpen && AllKFunctions.UsbK_ReadPipe(m_UsbHandle, PIPE_IN, buffer, buffer.Length, out got, IntPtr.Zero) && got > 0;
        }
    }
}
