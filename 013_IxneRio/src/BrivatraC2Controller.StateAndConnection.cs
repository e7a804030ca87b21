/*
 * Holds the shared state of the controller facade and the calls that set up, attach, detach and
 * stop the hardware, plus helpers that queue raw firmware configuration commands. The constructor
 * builds the shared objects: the PD_Controller, the Gen2 controller wrapped around it, the data
 * streamer service, and the message groups. The other methods work on those objects and on
 * FWAppObj.FWHost. Attach and detach requests first set the host's Controller_Index, then write a
 * two-byte command buffer. Bit-manipulation and interruption helpers only append FwMsgCfg entries
 * to fwMsgGroup.msgList and consume MsgPayload; they send nothing themselves. Almost every method
 * catches and logs its own exceptions and returns a default status instead of throwing.
 */
using System.IO;
using Brivatra.APIValidation;
using System;
using System.Reflection;
using System.Collections.Generic;
using AppFrameWork;
using IxneRio;
using BeltaRex;
using NorveVo;
using System.Linq;
using System.Threading;
using System.Numerics;
using SelvaDex;
using USB_PDModule;


namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        #region Private Variables

        #region Variables

        /// <summary>
        /// Replaced together with m_C2Controller by UpdateController; the constructor builds it
        /// around the same m_C2Controller instance, so the two are expected to stay a matching
        /// pair.
        /// </summary>
        private BeltaRex.C2Gen2.PD_Controller_C2Gen2 m_C2ControllerC2Gen2 = null;
        public string m_C2SerialNumber = "";

        /// <summary>
        /// Set only when StartHost finishes without an exception.
        /// </summary>
        private bool m_hostCreated = false;
        private bool DFP_Src = false;
        private bool UFP_Snk = false;
        byte RegCodeCfg = 0xD5;
        byte RegCodeRuntime = 0xDC;

        byte DevAddress = 0;
        /// <summary>
        /// Collected messages and cached capability or VDM responses; m_MsgSourceCaps is what
        /// ValidateRequest_By_index reads its PDO list from.
        /// </summary>
        List<PDMessage> PDpackets = new List<PDMessage>();
        PDMessage m_MsgSourceCaps = null;
        PDMessage DutCaps_Sink = null;
        public PDMessage DutCaps_Source = null;

        PDMessage DutNonCableVDM_DiscID_ACK = null;
        PDMessage DutNonCableVDM_DiscSVID_ACK = null;
        PDMessage DutCableVDM_DiscID_ACK = null;
        PDMessage DutCableVDM_DiscSVID_ACK = null;
        PDMessage DutRequest = null;

        /// <summary>
        /// Raw bytes staged by the caller for the next Bit_Manipulation_Response_Check; that method
        /// turns them into payload objects and clears the list after queuing.
        /// </summary>
        public List<byte> MsgPayload = null;

        /// <summary>
        /// Reset to revision 2.0 again in the constructor, whatever this initializer says.
        /// </summary>
        private SpecRevision pdSpecRev = SpecRevision.USBPD_REV_20;

        /// <summary>
        /// Wall-clock time of day captured once, when the instance is created.
        /// </summary>
        private TimeSpan tStartTime = (DateTime.Now.TimeOfDay);

        // Capture running, per controller index: the four-port scripts start one capture on each tester.
        private readonly Dictionary<int, bool> m_StreamerStatus = new Dictionary<int, bool>();
        /// <summary>
        /// The getter returns false when the current Controller_Index has no entry yet, e.g. index
        /// 2 before any set. The setter writes under whatever index is current, so Controller_Index
        /// must already point at the right tester.
        /// </summary>
        private bool StreamerStatus { get { bool on; return m_StreamerStatus.TryGetValue(FWAppObj.FWHost.Controller_Index, out on) && on; } set { m_StreamerStatus[FWAppObj.FWHost.Controller_Index] = value; } }
        /// <summary>
        /// Starts true; nothing in this part changes it.
        /// </summary>
        private bool IsTesterCableConnected = true;

        bool IsMultipleHW_CommCalled = false;
        /// <summary>
        /// Created in the constructor with cfgType Continuous, unlike fwMsgGroup, which keeps its
        /// default type.
        /// </summary>
        FwMsgGrp m_GrpCmdList = null;

        /// <summary>
        /// Starts in TesterCtrlReception, the same mode InitialConfig applies to both ports.
        /// </summary>
        private ControllerMode m_TesterMode = ControllerMode.TesterCtrlReception;

        #endregion

        #endregion

        #region Public - API Functions

        /// <summary>
        /// Blocks the calling thread by spinning on DateTime.Now until the requested milliseconds
        /// have passed; it never sleeps or yields, so it keeps a core busy for the whole wait.
        /// </summary>
        public void WaitFor(int waitTimeMilli)
        {
            try
            {
                // Zero or negative waits become 1 ms, so the loop always runs at least once.
                if (!(waitTimeMilli > 0))
                    waitTimeMilli = 1;
                // Ticks are 100 ns units, so a 3000 ms wait ends once 30,000,000 ticks have
                // elapsed.
                long startTicks = DateTime.Now.Ticks;
                long currentTicks = startTicks;
                long elapsedTicks = currentTicks - startTicks;
                while (true)
                {
                    currentTicks = DateTime.Now.Ticks;
                    elapsedTicks = currentTicks - startTicks;
                    TimeSpan elapsedTime = new TimeSpan(elapsedTicks);
                    if (elapsedTime.TotalMilliseconds >= waitTimeMilli)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
        }

        /// <summary>
        /// Returns 0 only if three conditions hold: source capabilities have been seen, the 1-based
        /// PDO index is within them, and a tester-sent Request is in the port's message list.
        /// Otherwise it returns -1.
        /// </summary>
        public int ValidateRequest_By_index(int iPDOind, SelvaDex.ControllerPort port = SelvaDex.ControllerPort.Port1)
        {
            int status = -1;
            try
            {
                List<PDMessage> msgList = null;
                PDMessage testerMsg = null;
                // The message list is fetched before any check, so it is read even when the
                // capabilities are missing.
                msgList = GetMessages(port, true);
                if (m_MsgSourceCaps != null)
                {
                    // With 3 PDOs, index 3 passes and reads PdoList[2], while index 4 is skipped.
                    // An index of 0 or less passes this check, but the list access then throws;
                    // the exception is caught and logged, and -1 is returned.
                    if (!(m_MsgSourceCaps.PdoList.Count < iPDOind))
                    {
                        PDOData pdoData = m_MsgSourceCaps.PdoList[iPDOind - 1];
                        PDOElement pdoElement = null;
                        SelvaDex.UsbPDHelper.TryGetHeaderMsgElement(pdoData, PDOEnum.Voltage, out pdoElement);
                        if (msgList != null)
                        {
                            for (int i = 0; i < msgList.Count; i++)
                            {
                                // Only a tester-sent REQUEST sets status to 0; if none is found
                                // the method returns -1 even when the PDO index is valid.
                                if (msgList[i].msgType == SelvaDex.MsgType.Request && msgList[i].IsTesterMsg)
                                {
                                    status = 0;
                                    testerMsg = msgList[i];
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;
        }

        #region Temp functions

        //Added for PMIC
        public void EnableLSADCDebugLog(bool enable)
        {
            // Set through the type rather than an instance, so the flag applies to every
            // controller object using that Ethernet link.
            PD_Controller.EthernetCommunication.m_DebugWrite = enable;
        }
        //Added for PMIC
        public void EnableReadDebugLogger(bool enable)
        {
            PD_Controller.EthernetCommunication.m_DebugRead = enable;
        }
        #endregion

        #region Active Sniffer Functions

        /// <summary>
        /// Applies or removes the short, waits a fixed 3 s, then reports the connection status. The
        /// status is read even if the short call threw.
        /// </summary>
        public int Short_Dplus_Dminus(bool isApplyShort)
        {
            try
            {
                m_C2Controller.Short_Dplus_Dminus(isApplyShort);
                // This wait runs on the caller's thread through the spinning WaitFor.
                WaitFor(3000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
            return GetConnectionStatus();
        }

        /// <summary>
        /// Returns false if selecting the port or inserting the timestamp throws.
        /// </summary>
        public bool InsertAssertionMessageListTimestamp(SelvaDex.ControllerPort port = SelvaDex.ControllerPort.Port1, int objPosition = 1, byte mainPortIndex = 1)
        {
            bool success = false;
            try
            {
                // Selects the port first, so the insertion acts on the requested port rather than
                // the one used last.
                SetCommPort(port);
                success = m_C2Controller.InsertAssertionMessageListTimestamp(mainPortIndex, objPosition);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return success;
        }
        /// <summary>
        /// Records which controller's streaming timer the data center should reset; nothing else is
        /// triggered here.
        /// </summary>
        public void CCLineStreamingTimerReset(int controllerIndex)
        {
            try
            {
                m_C2DataCenter.TimerResetContrIndex = controllerIndex;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
        }
        /// <summary>
        /// Builds a two-byte attach command and hands it to QuickAttachPort after Controller_Index
        /// is set. DetachController differs only in the second byte, 0x01 here and 0x00 there.
        /// </summary>
        public void AttachController(int controllerIndex, BeltaRex.CommunicationPORT commPort)
        {
            try
            {
                byte[] buffData = new byte[2] { 0x18, 0x01 };
                // For controller 1 the flag makes QuickAttachPort send the command a second time
                // under index 0.
                if (controllerIndex == 1)//specific for multiple controller communication
                    FWAppObj.FWHost.ResetControllerIndex = true;
                if (commPort == CommunicationPORT.ETHERNETPORT)
                {
                    //USB Disconnection for mulitple LA & Ethernet bases
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.ETHERNETPORT;
                    // 152 is 0x98, the first byte 0x18 with its high bit set, used only on the
                    // Ethernet path.
                    buffData[0] = 152;
                }
                // Must be set before QuickAttachPort writes, since the write goes out under the
                // current controller index.
                FWAppObj.FWHost.Controller_Index = controllerIndex;
                Console.WriteLine(string.Format("Commn channel:{0},{1}", commPort.ToString(), controllerIndex));

                QuickAttachPort(commPort, buffData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        public void DetachController(int controllerIndex, BeltaRex.CommunicationPORT commPort)
        {
            try
            {
                // Same flow as AttachController, with 0x00 as the second byte.
                byte[] buffData = new byte[2] { 0x18, 0x00 };
                if (controllerIndex == 1)//specific for multiple controller communication
                    FWAppObj.FWHost.ResetControllerIndex = true;
                if (commPort == CommunicationPORT.ETHERNETPORT)
                {
                    //USB Disconnection for mulitple LA & Ethernet bases
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.ETHERNETPORT;
                    buffData[0] = 152;
                }
                FWAppObj.FWHost.Controller_Index = controllerIndex;
                QuickDetachPort(commPort, buffData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// Writes the buffer once under the current Controller_Index. When ResetControllerIndex is
        /// set, it then switches to index 0, clears the flag and writes again. For controller 1
        /// that sends the command to index 1 and then to index 0, leaving Controller_Index at 0.
        /// </summary>
        public void QuickAttachPort(BeltaRex.CommunicationPORT commPort, byte[] buffData)
        {
            try
            {
                BeltaRex.PD_Controller.EthernetCommunication.Write(buffData, "");
                // The flag is cleared here, so the repeat write happens once per AttachController
                // or DetachController call for controller 1.
                if (FWAppObj.FWHost.ResetControllerIndex)
                {
                    //USB Disconnection for mulitple LA & Ethernet bases
                    FWAppObj.FWHost.Controller_Index = 0;
                    FWAppObj.FWHost.ResetControllerIndex = false;
                    BeltaRex.PD_Controller.EthernetCommunication.Write(buffData, "");
                }
                // Puts CommPORT back to USB after an Ethernet write. If a write throws, this line
                // is not reached and CommPORT stays on Ethernet.
                if (commPort == CommunicationPORT.ETHERNETPORT)
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.USBPORT;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// Mirrors QuickAttachPort step for step, including the repeat write under index 0 and the
        /// return to USB.
        /// </summary>
        public void QuickDetachPort(BeltaRex.CommunicationPORT commPort, byte[] buffData)
        {
            try
            {
                BeltaRex.PD_Controller.EthernetCommunication.Write(buffData, "");
                if (FWAppObj.FWHost.ResetControllerIndex)
                {
                    //USB Disconnection for mulitple LA & Ethernet bases
                    FWAppObj.FWHost.Controller_Index = 0;
                    FWAppObj.FWHost.ResetControllerIndex = false;
                    BeltaRex.PD_Controller.EthernetCommunication.Write(buffData, "");
                }
                if (commPort == CommunicationPORT.ETHERNETPORT)
                    BeltaRex.PD_Controller.CommPORT = CommunicationPORT.USBPORT;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// Enables CC streaming and LSADC capture on the data center, then starts reading. Returns
        /// true unless one of these steps throws.
        /// </summary>
        public bool StartReadingStreamerData(int controllerIndex)
        {
            bool status = false;
            try
            {
                // The index is selected before the flags are set and the read starts, so the
                // capture runs against the requested controller.
                SetControllerIndex(controllerIndex);
                m_C2DataCenter.EnableCCStreaming = true;
                m_C2DataCenter.EnableLSADC = true;
                m_C2DataCenter.StartDataRead();
                status = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;
        }



        #endregion

        #region User Stream Handling Functions

        /// <summary>
        /// Sends the same request on Port1 and then Port2; if the Port1 send throws, Port2 is not
        /// sent.
        /// </summary>
        public void Request_PortA_PortB(NorveVo.RequestMessage message)
        {
            try
            {
                SendPdoRequestMessage(message, SelvaDex.ControllerPort.Port1);
                SendPdoRequestMessage(message, SelvaDex.ControllerPort.Port2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Puts both ports into a known state: tester cable selected with a null argument,
        /// detached, then in TesterCtrlReception mode. Steps run in that order, and an exception
        /// stops the remaining ones.
        /// </summary>
        public void InitialConfig()
        {
            try
            {
                UseTesterCable(null, SelvaDex.ControllerPort.Port1);
                UseTesterCable(null, SelvaDex.ControllerPort.Port2);
                Detach(SelvaDex.ControllerPort.Port1);
                Detach(SelvaDex.ControllerPort.Port2);
                SetControllerMode(SelvaDex.ControllerMode.TesterCtrlReception, SelvaDex.ControllerPort.Port1);
                SetControllerMode(SelvaDex.ControllerMode.TesterCtrlReception, SelvaDex.ControllerPort.Port2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #endregion

        /// <summary>
        /// Queues, in fwMsgGroup.msgList, a message transfer plus the configuration commands for
        /// one deliberate line-coding error, then a command that restores the default
        /// configuration. Nothing is sent here. The return value is the result of the final
        /// default-configuration call.
        /// </summary>
        public bool Bit_Manipulation_Response_Check(MsgType msgType, SpecRevision specRev, SOP_TYPE sopType, int iErrorType, bool extHeader = false, int txTimerInMilliSec = 500)
        {
            bool status = false;
            try
            {
                // Turns tester communication off before the commands are queued.
                m_C2Controller.IsTesterCommEn = false;
                FwMsgCfg TransferMsgCmd = new FwMsgCfg(true, true, sopType);
                List<UInt32> payload = null;
                int objectcnt = 0;
                // Empty MsgPayload leaves payload null, so the header carries an object count of 0
                // and no payload is attached.
                if (MsgPayload.Count != 0)
                {
                    IEnumerable<UInt32> result = ConvertFourBytePayloadInToUInt(MsgPayload);
                    payload = result.ToList();
                }
                if (payload != null)
                {
                    objectcnt = payload.Count;
                }
                // The header's object count is the number of converted payload words.
                TransferMsgCmd.UpdateHeader(msgType, (int)specRev, objectcnt, extHeader);
                // The int is cast unchecked, so a negative value wraps; -1 becomes 4294967295.
                TransferMsgCmd.TxTimer = (UInt32)txTimerInMilliSec;
                if (payload != null)
                {
                    TransferMsgCmd.UpdatePayload(payload);
                }
                // The transfer is queued here and queued again inside each error case. If
                // iErrorType matches no case, only this entry and the default-configuration entry
                // are queued.
                fwMsgGroup.msgList.Add(TransferMsgCmd);


                switch (iErrorType)
                {
                    // Error Type -- 1
                    case (int)BitManipulationErrorType.BadPreambule:
                        {
                            // Each configuration entry copies m_databuffer_PDC right after the
                            // matching SetControllerConfiguration call. The call must come first,
                            // and because AddRange copies the bytes, later calls do not change an
                            // entry already built.
                            FwMsgCfg ConfigBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigPreambleBitInv);
                            ConfigBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                            fwMsgGroup.msgList.Add(ConfigBitInvCmd);
                            fwMsgGroup.msgList.Add(TransferMsgCmd);
                        }
                        break;

                    // Error Type -- 2
                    case (int)BitManipulationErrorType.Bad4b5bCode:
                        {
                            FwMsgCfg ConfigBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigEncodingBitInv);
                            ConfigBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                            fwMsgGroup.msgList.Add(ConfigBitInvCmd);
                            fwMsgGroup.msgList.Add(TransferMsgCmd);
                        }
                        break;

                    // Error Type -- 3
                    case (int)BitManipulationErrorType.Bad_CRCVal:
                        {
                            // The forced-bad-CRC entry is built first but queued second, after the
                            // CRC bit-inversion entry. Its configuration result is not kept in
                            // status.
                            FwMsgCfg ConfigForcedBadCRCCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigForceBadCrcConfigBitInv);
                            ConfigForcedBadCRCCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);


                            FwMsgCfg ConfigBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigCrcBitInv);
                            ConfigBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);

                            // Queue order here is the order these commands take in the group: CRC
                            // inversion, forced bad CRC, then the transfer.
                            fwMsgGroup.msgList.Add(ConfigBitInvCmd);
                            fwMsgGroup.msgList.Add(ConfigForcedBadCRCCmd);
                            fwMsgGroup.msgList.Add(TransferMsgCmd);
                        }
                        break;

                    // Error Type -- 4
                    case (int)BitManipulationErrorType.Bad_CRCToken:
                        {
                            FwMsgCfg ConfigEOPBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigEopBitInv);
                            ConfigEOPBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);


                            FwMsgCfg ConfigBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigForceBadCrcConfigBitInv);
                            ConfigBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);

                            fwMsgGroup.msgList.Add(ConfigEOPBitInvCmd);
                            fwMsgGroup.msgList.Add(ConfigBitInvCmd);
                            fwMsgGroup.msgList.Add(TransferMsgCmd);
                        }
                        break;
                    // Error Type -- 5
                    case (int)BitManipulationErrorType.BadEOP:
                        {
                            FwMsgCfg ConfigBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigCRCInvertedEopBitInv);
                            ConfigBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);


                            FwMsgCfg ConfigEOPBitInvCmd = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                            m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigEopBitInv);
                            ConfigEOPBitInvCmd.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);

                            fwMsgGroup.msgList.Add(ConfigEOPBitInvCmd);
                            fwMsgGroup.msgList.Add(ConfigBitInvCmd);
                            fwMsgGroup.msgList.Add(TransferMsgCmd);
                        }
                        break;
                }



                // Always appended last, so every error case ends with the controller returned to
                // its default configuration after a 1 ms timer.
                FwMsgCfg ConfigDefaultSetting = new FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP, true);
                // Overwrites any status set in the switch.
                status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigDefault);

                ConfigDefaultSetting.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                ConfigDefaultSetting.TxTimer = 1;
                fwMsgGroup.msgList.Add(ConfigDefaultSetting);

                // Cleared only on success; if anything above throws, the staged bytes remain for
                // the next call.
                MsgPayload.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;
        }
        /// <summary>
        /// Samples the PD line voltage for every captured message on the chosen port and stores it
        /// in that message's dMsgVoltMax, in place.
        /// </summary>
        public double UpdateVoltageToPDMessage(SelvaDex.ControllerPort port = SelvaDex.ControllerPort.Port1)
        {
            PDMessage pdMessageReq = null;
            try
            {
                double dStartTime_PortA = 0, dStartTime_PortB = 0;
                if (port == SelvaDex.ControllerPort.Port1)
                {
                    for (int i = 0; i < m_C2DataCenter.TotalPDMessages_PortA.Count; i++)
                    {
                        pdMessageReq = m_C2DataCenter.TotalPDMessages_PortA[i];
                        // Source-capabilities messages are sampled one time unit after their
                        // start, e.g. a start of 20 samples at 21. All other messages are sampled
                        // at their start time.
                        if (pdMessageReq.msgType == SelvaDex.MsgType.USBPD_MSG_SOURCE_CAPABILITIES)
                        {
                            // Port1 reads line A and Port2 reads line B; any other port value
                            // updates nothing.
                            dStartTime_PortA = pdMessageReq.dStartTime + 1;
                            pdMessageReq.dMsgVoltMax = GetMeasurementValue(SelvaDex.MeasurementChannel.PD_Line_A, dStartTime_PortA);
                        }
                        else
                        {
                            pdMessageReq.dMsgVoltMax = GetMeasurementValue(SelvaDex.MeasurementChannel.PD_Line_A, pdMessageReq.dStartTime);


                        }
                    }
                }
                else if (port == SelvaDex.ControllerPort.Port2)
                {
                    for (int i = 0; i < m_C2DataCenter.TotalPDMessages_PortB.Count; i++)
                    {
                        pdMessageReq = m_C2DataCenter.TotalPDMessages_PortB[i];
                        if (pdMessageReq.msgType == SelvaDex.MsgType.USBPD_MSG_SOURCE_CAPABILITIES)
                        {
                            dStartTime_PortB = pdMessageReq.dStartTime + 1;
                            pdMessageReq.dMsgVoltMax = GetMeasurementValue(SelvaDex.MeasurementChannel.PD_Line_B, dStartTime_PortB);
                        }
                        else
                        {
                            pdMessageReq.dMsgVoltMax = GetMeasurementValue(SelvaDex.MeasurementChannel.PD_Line_B, pdMessageReq.dStartTime);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            // Returns the voltage of the last message processed; if the list is empty or the port
            // is neither Port1 nor Port2, pdMessageReq is null and 0 is returned.
            return pdMessageReq != null ? pdMessageReq.dMsgVoltMax : 0;
        }
        /// <summary>
        /// Queues one inter-frame-gap configuration entry with a 500 ms timer and returns true;
        /// nothing is sent here.
        /// </summary>
        public bool Interruption_by_PD_Message()
        {
            bool status = false;
            // Tester communication is turned off before the try, so it is switched off even if
            // building the entry throws.
            m_C2Controller.IsTesterCommEn = false;
            try
            {
                FwMsgCfg ConfigInterframetime = new FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                ConfigInterframetime.TxTimer = 500;
                m_C2Controller.Config_InterFrameGap_PktInterruption_PD();
                ConfigInterframetime.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(ConfigInterframetime);
                status = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;
        }

        /// <summary>
        /// Forwards unchanged to ApiHelper and returns its match. Returns null if that call throws.
        /// </summary>
        public PDMessage VerifyVDMGoodCRCresponse(List<PDMessage> msglst, VDM_CMD vdmCmd, VDM_CMD_Type vdm_cmdtype, SOP_TYPE soptype, int iOccurance, bool IsTestermsg = true)
        {
            PDMessage msg = null;
            try
            {
                msg = ApiHelper.VerifyVDMGoodCRCresponse(msglst, vdmCmd, vdm_cmdtype, soptype, iOccurance, IsTestermsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return msg;
        }
        #endregion

        #region Private Functions


        /// <summary>
        /// Report and output selections for result export; only PDF and HTML start enabled.
        /// </summary>
        public bool m_SelectEyeDiagram = false;
        public bool m_SelectSaveedImages = false;
        public bool m_SelectPacketList = false;
        public bool m_SelectTestResults = false;
        public bool m_IsPacketSelected = false;

        public bool m_SelectProperty = false;
        public int m_iSelectedPktIndex = 0;

        public bool m_SelectCSV = false;
        public bool m_SelectPDF = true;
        public bool m_SelectHTML = true;
        public bool m_SelectXML = false;
        public bool m_SelectCopyWfmFiles = false;
        public bool m_OpenReportFile = false;
        public string mFileName = "";
        public string mFileNameCSVSummary = "";
        public bool bIsResultUpdatedOnce = false;
        public TestResult SecTestResult = TestResult.Not_Completed;

        public string m_TableScreen = "ScreenShot";
        public string m_ReportLocation = "";

        public string TestDesc = "";

        /// <summary>
        /// Report header texts default to "X" until a caller sets them.
        /// </summary>
        public string StrManufactureTxt = "X";
        public string StrModalNoTxt = "X";
        public string StrSerialNoTxt = "X";
        public string StrTestLabTxt = "X";
        public string StrRemarksTxt = "X";
        public string StrTestEngTxt = "X";

        #region  API functions

        /// <param name="enableFastCapture">named by callers of another version; no counterpart here, not used</param>
        /// <param name="bEnableLogger">named by callers of another version; the host's logger is always on, not used</param>
        public BrivatraC2Controller(bool isCreateNewInstance = true, bool enableFastCapture = false, bool bEnableLogger = true)
        {

            // With false, no host is started and module helpers and properties are not loaded, so
            // FWAppObj.FWHost must already exist. The objects below are still created fresh.
            if (isCreateNewInstance)
            {
                StartHost();
                USB_PDModule.ModuleHelper.Initialize(FWAppObj.FWHost);
                LoadProperties();
            }

            pdSpecRev = SpecRevision.USBPD_REV_20;
            m_PlotDisplayChannel = new List<MeasurementChannel>();
            // Two separate groups: this continuous one and fwMsgGroup, which the bit-manipulation
            // helpers fill.
            m_GrpCmdList = new FwMsgGrp();
            m_GrpCmdList.cfgType = FwMsgCfgType.Continuous;
            m_TesterMode = ControllerMode.TesterCtrlReception;
            MsgPayload = new List<byte>();
            fwMsgGroup = new FwMsgGrp();
            ApiHelper = new APIValidationHelper();
            // A new PD_Controller is created on every construction, replacing any controller
            // passed in earlier through UpdateController.
            m_C2Controller = new PD_Controller();

            // The Gen2 controller is built on the instance just created, keeping the pair
            // consistent.
            m_C2ControllerC2Gen2 = new BeltaRex.C2Gen2.PD_Controller_C2Gen2(m_C2Controller);
            m_C2DataCenter = DataStreamService.getDatastreamerServiceObj(false);
            m_C2DataCenter.isDetachreq = false;
            // Runs last, after the data center is obtained, and applies to the type as a whole
            // rather than to this instance.
            PD_Controller.ClearBRIVATRAControllerEthernetConfig();
        }

        #region Device Attach Detach Functions

        /// <summary>
        /// Selects the port, applies the attach configuration and returns the connection status.
        /// Returns 1 if either step throws.
        /// </summary>
        public int Attach(SelvaDex.ControllerPort port = SelvaDex.ControllerPort.Port1)
        {
            // 1 is returned unchanged when an exception occurs before GetConnectionStatus runs.
            int status = 1;

            try
            {
                SetCommPort(port);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigAttachTx);

                status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;

        }

        /// <summary>
        /// Same as Attach but applies the detach configuration; 1 is again the result on an
        /// exception.
        /// </summary>
        public int Detach(SelvaDex.ControllerPort port = SelvaDex.ControllerPort.Port1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigDetachTx);

                status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
            return status;
        }
        #endregion

        #region Connection Functions

        /// <summary>
        /// Unlike the other methods, this one rethrows after logging, so a failure here makes the
        /// constructor throw.
        /// </summary>
        void StartHost()
        {
            try
            {
                {
                    // The host is shared through FWAppObj and created only once; later instances
                    // reuse it, but UsbPDHelper.Initialize runs each time.
                    if (FWAppObj.FWHost == null)
                    {
                        FWAppObj.FWHost = new AppFrameWork.Host(string.Empty, MultiControllerModeVDPWR);
                    }
                    SelvaDex.UsbPDHelper.Initialize();
                    m_hostCreated = true;
                }
            }
            catch (Exception ex)
            {
                if (FWAppObj.FWHost != null) FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "BrivatraC2Controller : StartHost()", ex);
                // Logging is skipped when the host itself could not be created, since there is no
                // logger yet.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Replaces both controller references without checking them; passing a mismatched pair
        /// breaks the relation the constructor sets up.
        /// </summary>
        public void UpdateController(PD_Controller m_PDctrl, BeltaRex.C2Gen2.PD_Controller_C2Gen2 m_PDctrlGen2)
        {
            try
            {
                m_C2Controller = m_PDctrl;
                m_C2ControllerC2Gen2 = m_PDctrlGen2;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString(), DebLogIdentifier.not_Specified);
            }
        }

        /// <summary>
        /// Switches the timed signal-file update on or off; without an argument (as callers call it
        /// while the sniffer is stopped, before writing the data out) it is switched off.
        /// </summary>
        public void ControlFileBufferUpdate(bool isEnable = false)
        {
            try
            {
                // Does nothing when the host or its RTDataManager is absent.
                if (FWAppObj.FWHost != null)
                {
                    if (FWAppObj.FWHost.RTDataManager != null)
                    {
                        FWAppObj.FWHost.RTDataManager.SignalControl(isEnable);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex,
           DebLogIdentifier.not_Specified);
            }
        }
        /// <summary>
        /// Asks the data center to update its CC raw data; does nothing when no data center exists.
        /// </summary>
        public void WriteData_ToFile()
        {
            try
            {
                if (m_C2DataCenter != null)
                {
                    m_C2DataCenter.Update_CCRawData();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.not_Specified);
            }
        }
        /// <summary>
        /// Marks the current controller's capture as stopped, stops the streamer with the given
        /// wait, then stops the active sniffer signal read. Returns the connection status, or 0 if
        /// no controller is set or an exception occurs first.
        /// </summary>
        public int StopCapture(int waitTimeMilliSec = 5000)
        {
            int status = 0;
            try
            {
                // Cleared first, under the current Controller_Index, so it changes even if
                // stopping the streamer throws.
                StreamerStatus = false;


                // The controller reference is checked, but the calls inside act on the data
                // center; isDetachreq is reset before the stop.
                if (m_C2Controller != null)
                {
                    m_C2DataCenter.isDetachreq = false;
                    m_C2DataCenter.StopStreamer(waitTimeMilliSec, false);
                    status = GetConnectionStatus(); ;
                }
                // Runs after the streamer stop and only when the plot helper exists.
                if (USB_PDModule.ModuleHelper.GRLplot != null)
                {
                    USB_PDModule.ModuleHelper.GRLplot.StopActiveSniffer_SignalRead(true);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString(), DebLogIdentifier.not_Specified);

            }
            return status;

        }




        #endregion

        #endregion

    }
}
