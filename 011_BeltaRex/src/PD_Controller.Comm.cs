using System;
using System.Collections.Generic;
using System.Text;
using AppFrameWork;
using AppFrameWork.WebAppModels;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// Link handling, register access and identity reads of the controller. The frame each call
    /// puts on the wire is described at the top of BrivatraEthernetLink_C2.
    /// </summary>
    public partial class PD_Controller
    {
        /// <summary>Runtime queries: WriteReg(0xDC, 0x00, { code }) then one Read for the answer.</summary>
        public enum QueryCode : byte
        {
            FirmwareVersion = 0x01,
            SerialNumber = 0x02,
            EloadVersion = 0x03,
            ApplicationStatus = 0x04,
            ControllerStatus = 0x05,
            PPSFirmwareVersion = 0x06,
            NoiseEloadPresence = 0x07,
        }

        public const byte DEST_CONFIG = 0xD5;
        public const byte DEST_RUNTIME = 0xDC;
        const int READ_BUFFER_SIZE = 1024;

        /// <summary>Link to the tester in use; InitHWCommunication opens it.</summary>
        public static BrivatraEthernetLink_C2 EthernetCommunication = new BrivatraEthernetLink_C2();
        public static ControllerCommSelect ControllerComm = ControllerCommSelect.C2_Ethernet_Comm;
        public static HardwareSelect HWVer = HardwareSelect.C2;
        public static CommunicationPORT CommPORT = CommunicationPORT.USBPORT;
        /// <summary>Firmware version read by ReadControllerVersion.</summary>
        public static string FwVersion = "";

        public DebugLogger m_DebugLog = new DebugLogger();
        /// <summary>This controller's own link (multi-controller mode); null when it uses the shared link.</summary>
        public BrivatraEthernetLink_C2 multiPortEthernetLink;
        /// <summary>The own links of the controllers, by controller index.</summary>
        static readonly Dictionary<int, BrivatraEthernetLink_C2> s_ControllerLinks = new Dictionary<int, BrivatraEthernetLink_C2>();
        /// <summary>
        /// When false, register writes are only built into m_databuffer_PDC (for a message group)
        /// and not sent.
        /// </summary>
        public bool IsTesterCommEn = true;
        /// <summary>The last register write built: [dest][sub_dest][data...].</summary>
        public byte[] m_databuffer_PDC = new byte[0];
        /// <summary>Last application status byte read by GetApplicationStatus.</summary>
        public byte ApplicationStatus = 0;

        /// <summary>
        /// Records the tester address for the controller index and points the link at it.
        /// </summary>
        public static void UpdateBRIVATRAControllerConfig(int controllerIndex, string ipAddress)
        {
            List<HardwareConnectionInfo> infos = FWAppObj.FWHost.HW_Connection_Infos;
            while (infos.Count <= controllerIndex)
                infos.Add(new HardwareConnectionInfo());
            infos[controllerIndex].TesterIpAddress = ipAddress;
            BrivatraEthernetLink_C2.m_ipAddress = ipAddress;
        }

        /// <summary>Closes the link of the given controller index (the shared link for index 0).</summary>
        public static void DisposeBRIVATRAControllerLink(int controllerIndex)
        {
            BrivatraEthernetLink_C2 link;
            if (s_ControllerLinks.TryGetValue(controllerIndex, out link))
            {
                link.Dispose();
                s_ControllerLinks.Remove(controllerIndex);
            }
            else if (controllerIndex == 0)
                EthernetCommunication.Dispose();
        }

        /// <summary>This controller's own link, else the shared link.</summary>
        public BrivatraEthernetLink_C2 GetActiveEthernetCommunication()
        {
            return multiPortEthernetLink ?? EthernetCommunication;
        }

        /// <summary>
        /// Builds [dest][sub_dest][first len bytes of data] into m_databuffer_PDC and, when
        /// IsTesterCommEn, sends it as one command.
        /// </summary>
        public bool WriteReg(byte dest, byte sub_dest, byte[] data, int len, string desc)
        {
            try
            {
                byte[] frame = new byte[len + 2];
                frame[0] = dest;
                frame[1] = sub_dest;
                Array.Copy(data, 0, frame, 2, len);
                m_databuffer_PDC = frame;
                if (!IsTesterCommEn)
                    return true;
                if (ControllerComm == ControllerCommSelect.C2_USBlink_bulkLoop)
                    return BrivatraUsbLink_C2.Write_Blk(frame);
                return GetActiveEthernetCommunication().Write(frame, desc);
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> WriteReg() " + desc, ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the answer of the last command into data (from index 0); isDataReadCommand reads
        /// the next streamer buffer instead.
        /// </summary>
        public bool ReadReg(ref byte[] data, string desc, bool isDataReadCommand = false)
        {
            try
            {
                if (ControllerComm == ControllerCommSelect.C2_USBlink_bulkLoop)
                    return BrivatraUsbLink_C2.Read_Blk(ref data);
                if (isDataReadCommand)
                    return GetActiveEthernetCommunication().ReadDataStreamer(ref data, desc);
                return GetActiveEthernetCommunication().Read(ref data, desc);
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> ReadReg() " + desc, ex);
                return false;
            }
        }

        /// <summary>Sends a runtime query and returns its answer, or null when none comes.</summary>
        byte[] Query(QueryCode code)
        {
            byte[] answer = new byte[READ_BUFFER_SIZE];
            if (!WriteReg(DEST_RUNTIME, 0x00, new byte[] { (byte)code }, 1, code.ToString()))
                return null;
            return ReadReg(ref answer, code.ToString()) ? answer : null;
        }

        /// <summary>Answer read as zero-terminated ASCII text; "" when there is no answer.</summary>
        string QueryText(QueryCode code)
        {
            byte[] answer = Query(code);
            if (answer == null)
                return "";
            int end = Array.IndexOf(answer, (byte)0);
            return Encoding.ASCII.GetString(answer, 0, end < 0 ? answer.Length : end).Trim();
        }

        /// <summary>Reads the controller firmware version into FwVersion; false when the tester does not answer.</summary>
        public bool ReadControllerVersion()
        {
            string version = QueryText(QueryCode.FirmwareVersion);
            if (version.Length == 0)
                return false;
            FwVersion = version;
            return true;
        }

        public string GetControllerSerialNo()
        {
            return QueryText(QueryCode.SerialNumber);
        }

        /// <summary>
        /// System serial number kept in the FRAM serial number block (FIX_SYSTEM_SERIAL_NUMBER,
        /// 2 bytes LE at 1384, FRAM layout 8 and later); "" when it cannot be read.
        /// </summary>
        public string GetSerialNumber()
        {
            SysData.Data.FramData fram = new SysData.Data.FramData();
            fram.Read(1384, 2);
            return fram.RawData.Count >= 2 ? (fram.RawData[0] | (fram.RawData[1] << 8)).ToString() : "";
        }

        /// <summary>
        /// Loads the active controller's board data (PD_Helper.BoardCaliData) from the tester's FRAM
        /// image, decoded in the FRAM layout of the given board generation; false when it does not decode.
        /// </summary>
        public bool LoadBoardDataFromFRAM(CalibLibrary.AppType layout)
        {
            CalibLibrary.Helper.HelperModule.ApplicationType = layout;
            return PD_Helper.BoardCaliData.LoadSysDataFromFRAM(new SysData.Data.FramData().GetFRAMdata().ToArray());
        }

        public string ReadEloadVersion()
        {
            return QueryText(QueryCode.EloadVersion);
        }

        public string ReadPPSFWVersion()
        {
            return QueryText(QueryCode.PPSFirmwareVersion);
        }

        /// <summary>Reads the application status byte into ApplicationStatus; false when there is no answer.</summary>
        public bool GetApplicationStatus()
        {
            byte[] answer = Query(QueryCode.ApplicationStatus);
            if (answer == null)
                return false;
            ApplicationStatus = answer[0];
            return true;
        }

        /// <summary>
        /// Port status flags: bit 0 attached, bit 1 source, bit 2 DFP, bit 3 flipped, bit 4 APDO
        /// enabled. IsTesterConnected is true whenever the tester answered.
        /// </summary>
        public ControllerStatus ReadControllerStatus()
        {
            ControllerStatus status = new ControllerStatus();
            byte[] answer = Query(QueryCode.ControllerStatus);
            if (answer == null)
                return status;
            byte flags = answer[0];
            status.IsTesterConnected = true;
            status.IsAttach = (flags & 0x01) != 0;
            status.IsDetach = !status.IsAttach;
            status.IsSource = (flags & 0x02) != 0;
            status.IsDFP = (flags & 0x04) != 0;
            status.IsFlip = (flags & 0x08) != 0;
            status.IsAPDOEnabled = (flags & 0x10) != 0;
            return status;
        }

        /// <summary>Board presence: bit 0 noise board, bit 1 port 1 e-load, bit 2 port 2 e-load.</summary>
        public NoiseEloadDetection Detect_Noise_Eload()
        {
            byte[] answer = Query(QueryCode.NoiseEloadPresence);
            if (answer == null)
                return new NoiseEloadDetection();
            return new NoiseEloadDetection((answer[0] & 0x01) != 0, (answer[0] & 0x02) != 0, (answer[0] & 0x04) != 0);
        }

        /// <summary>Puts the controller back in its default state (PC block mode, detached) without a power cycle.</summary>
        public bool Reset_Controller_DefaultState_WithoutPowerCycle()
        {
            return WriteReg(DEST_CONFIG, 0x00, new byte[] { 0x14, 0x00 }, 2, "Reset_Controller_DefaultState_WithoutPowerCycle")
                && SetControllerDetach();
        }

        /// <summary>Attach: 18 01 sent as it is.</summary>
        public bool SetControllerAttach()
        {
            return GetActiveEthernetCommunication().Write(new byte[] { 0x18, 0x01 }, "SetControllerAttach");
        }

        /// <summary>Detach: 18 00 sent as it is.</summary>
        public bool SetControllerDetach()
        {
            return GetActiveEthernetCommunication().Write(new byte[] { 0x18, 0x00 }, "SetControllerDetach");
        }

        public void SetCommPORT(CommunicationPORT port)
        {
            CommPORT = port;
        }

        /// <summary>
        /// Starts or stops CC-line message streaming on a port. Streamer settings share the
        /// FE 01 00 [item] family with the buffer size (item 0x05): item 0x06 [on] [port].
        /// </summary>
        public bool ConfigCClinePktStreamMsg_StartStop(bool start, int port)
        {
            byte[] wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x06, (byte)(start ? 1 : 0), (byte)port };
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "ConfigCClinePktStreamMsg_StartStop");
        }

        /// <summary>Starts or stops the streamer timestamp counter: FE 01 00 07 [on] [port].</summary>
        public bool ConfigCClinePktStreaming_TimeStartStop(bool start, int port)
        {
            byte[] wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x07, (byte)(start ? 1 : 0), (byte)port };
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "ConfigCClinePktStreaming_TimeStartStop");
        }

        /// <summary>Resets the streamer timestamp counter: FE 01 00 08.</summary>
        public bool CClinePktStreaming_TimerReset()
        {
            byte[] wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x08 };
            return WriteReg(DEST_CONFIG, 0x00, wBuffer, wBuffer.Length, "CClinePktStreaming_TimerReset");
        }

        /// <summary>Reads the next CC-line (or with lsadc LSADC) streamer buffer (m_databuffersize bytes).</summary>
        public byte[] ReadStreamerBuffer(bool lsadc = false)
        {
            BrivatraEthernetLink_C2 link = GetActiveEthernetCommunication();
            byte[] buffer = new byte[link.m_databuffersize];
            return link.ReadDataStreamer(ref buffer, "ReadStreamerBuffer", lsadc) ? buffer : null;
        }
    }
}
