/*
 * Sends command buffers to a C2 controller and reads its replies over either the USB bulk loop or
 * Ethernet, chosen on each call from the static PD_Controller.ControllerComm setting.
 * PacketLogBulkLP holds a logger and a MyList of FWMsgInfo packets, whose OnAdd event fires as
 * items are added. For Ethernet, both reads and writes go through GetEthernetCommunication. In
 * multi-controller VDPWR mode it uses the controller passed to SetControllerInstance, and
 * otherwise the shared static link, so SetControllerInstance has to be called before I/O in that
 * mode. Failures are logged and reported as a false result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;

namespace BeltaRex
{
    #region Packet Logging Status class
    /// <summary>
    /// List whose Add also raises OnAdd. Add hides List&lt;T&gt;.Add rather than overriding it, so
    /// the event fires only when Add is called through a MyList reference; calls through
    /// List&lt;T&gt; or IList&lt;T&gt;, AddRange and Insert raise nothing.
    /// </summary>
    public class MyList<T> : List<T>
    {
        public event EventHandler OnAdd;
        public new void Add(T item)
        {
            base.Add(item);
            if (OnAdd != null)
            {
                // Handlers receive null as the EventArgs, not EventArgs.Empty.
                OnAdd(this, null);
            }
        }
    }
    #endregion

    public class PacketLogBulkLP
    {
        #region Static variables
        static private bool IsWriteFalse = false;  

        /// <summary>
        /// Read-only view of a private static flag shared by all instances.
        /// </summary>
        static public bool isWriteFalseProp { get { return IsWriteFalse; } }
        #endregion

        #region Veriables
        public MyList<FWMsgInfo> m_Blkpacketlist = null;
        public DebugLogger m_DebugLog = null;
        private PD_Controller m_ControllerInstance = null;
        #endregion

        #region constructor
        public PacketLogBulkLP(DebugLogger DebugLog, int controllerIndex = 0)
        {
            try
            {
                // Falls back to a private logger when none is passed, so m_DebugLog is non-null
                // for the catch blocks below.
                if (DebugLog == null) m_DebugLog = new DebugLogger();
                else m_DebugLog = DebugLog;
                m_Blkpacketlist = new MyList<FWMsgInfo>();
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.STATUS, "BeltaRex : PacketLogBulkLP -> PacketLogBulkLP()" + ex, null);
            }
        }
        #endregion

        #region Writting the command

        public bool WriteFWCommand(byte[] buffer, int controllerIndex = 0, int Delay = 10, string sApiDesc = "")
        {

            bool success = false;
            try
            {
                // If the mode is neither USB bulk loop nor Ethernet, no write happens and false is
                // returned.
                if ((PD_Controller.ControllerComm == ControllerCommSelect.C2_USBlink_bulkLoop) || (PD_Controller.ControllerComm == ControllerCommSelect.C2_Ethernet_Comm))
                {
                    if (PD_Controller.ControllerComm == ControllerCommSelect.C2_Ethernet_Comm)
                    {
                        // Get ethernet communication instance
                        BrivatraEthernetLink_C2 ethernetLink_C2 = GetEthernetCommunication();
                        // A missing Ethernet link gives false instead of an exception.
                        if (ethernetLink_C2 != null)
                        {
                            success = ethernetLink_C2.Write(buffer, sApiDesc);
                        }
                    }
                    else
                        success = BrivatraUsbLink_C2.Write_Blk(buffer);

                }

                byte[] temp = new byte[512];

                for (int i = 0; i < buffer.Length; i++)
                {
                    temp[i] = buffer[i];
                }
            }
            catch (Exception ex)
            {
                success = false;
                m_DebugLog.WriteToDebugLogger(DebugType.STATUS, "PacketLogBulkLP : WriteFWCommand() -> ", ex);
            }

            return success;
        }
        #endregion

        #region Reading the packets
        /// <summary>
        /// this function used for read a buffer data from device
        /// </summary>
        /// <param name="inBuffer">This buffer is return value have all data</param>
        public bool ReadFWCommand(ref byte[] inBuffer,
                                    int controllerIndex = 0,
                                    string sApiDesc = "",
                                    bool isDataReadCommand = false)
        {
            bool success = false;

            try
            {
                if ((PD_Controller.ControllerComm == ControllerCommSelect.C2_USBlink_bulkLoop) || (PD_Controller.ControllerComm == ControllerCommSelect.C2_Ethernet_Comm))
                {
                    if (PD_Controller.ControllerComm == ControllerCommSelect.C2_Ethernet_Comm)
                    {
                        // Get ethernet communication instance
                        BrivatraEthernetLink_C2 ethernetLink_C2 = GetEthernetCommunication();
                        if (ethernetLink_C2 != null)
                        {
                            // Checking whether read call is for Data Streamer
                            if (!isDataReadCommand)
                                success = ethernetLink_C2.Read(ref inBuffer, sApiDesc);
                            else
                                success = ethernetLink_C2.ReadDataStreamer(ref inBuffer, sApiDesc);
                        }
                    }
                    else
                        success = BrivatraUsbLink_C2.Read_Blk(ref inBuffer);
                }
            }
            catch (Exception ex)
            {
                success = false;
                m_DebugLog.WriteToDebugLogger(DebugType.STATUS, "PacketLogBulkLP : WriteFWCommand() -> ", ex);
            }
            return success;
        }
        #endregion

        public void SetControllerInstance(PD_Controller controller)
        {
            // Only consulted by GetEthernetCommunication in multi-controller VDPWR mode; until
            // this is set, that mode falls back to the static link.
            m_ControllerInstance = controller;
        }

        /// <summary>
        /// This method will return the current ethernet communication instance
        /// </summary>
        /// <returns></returns>
        private BrivatraEthernetLink_C2 GetEthernetCommunication()
        {
            try
            {
                // Return controller instance EthernetCommunication if it is multi controller VDPWR application mode and Controller Instance is not null
                if (FWAppObj.FWHost.IsMultiControllerMode_VDPWR && m_ControllerInstance != null)
                {
                    return m_ControllerInstance.GetActiveEthernetCommunication();
                }

                // Else return static variable instance of Ethernet Communication
                return PD_Controller.EthernetCommunication;
            }
            catch (Exception ex)
            {
                m_DebugLog?.WriteToDebugLogger(DebugType.STATUS, "PacketLogBulkLP : GetEthernetCommunication() -> ", ex);
                // Any failure while choosing the link, including one from
                // GetActiveEthernetCommunication, still yields the shared static link so the
                // caller can proceed.
                return PD_Controller.EthernetCommunication;
            }
        }
    }

}
