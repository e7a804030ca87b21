/*
 * Builds batches of USB PD firmware messages for the C2 controller and runs them in one burst. It
 * also reads device-under-test capabilities and offers reset and clear helpers. There are two
 * batch paths: GroupCommand_Add fills m_GrpCmdList by calling the single-message methods and
 * copying the bytes they leave in m_C2Controller.m_databuffer_PDC, and GroupMessageAdd fills
 * fwMsgGroup from the bytes in MsgPayload. A batch goes to the controller only when
 * GroupCommand_Run or GroupMessageConfigure passes the list to ConfigGroupMsgs and then triggers
 * ConfigureCustomMsgGroup1. The ReadDUTInfo methods all detach, set a role, attach, send a
 * request, then poll GetMessages and store the parsed result in a shared field.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using NorveVo;
using SelvaDex;
using BeltaRex;
using Brivatra.APIValidation;
using AppFrameWork;
using USB_PDModule;
using TestCaseHelper;

namespace IxneRio
{

    public partial class BrivatraC2Controller
    {
        #region New C2 APIs

        /// <summary>
        /// This method uses the BRIVATRA packet generator and parser to generate PD packets and group in a mesasge list.
        /// The message list is then configured to execute on C2 in one shot.
        /// </summary>
        /// <param name="cmdType">please refer GroupCommandAPIEnum</param>
        /// <param name="cmdInfo">Different objects are passed based on the cmdType</param>
        /// <param name="iTimeDelayInMilliSec">This is the timer value which is used forTx or Rx timeout</param>
        /// <returns></returns>
        public int GroupCommand_Add(GroupCommandAPIEnum cmdType, object cmdInfo, int iTimeDelayInMilliSec, ControllerPort port = ControllerPort.PortA)
        {
            // Stays 1 if an exception is thrown before the status read at the end of the try
            // block, because the catch only logs.
            int iConn_status = 1;

            try
            {
                // Each branch casts cmdInfo to the type its cmdType expects, so a mismatched
                // object throws InvalidCastException; the catch logs it and nothing is added to
                // the list.
                if (cmdType == GroupCommandAPIEnum.SetDut_RdoMsg)
                {
                    SourceCapability SetDut_RdoMsg = (SourceCapability)cmdInfo;
                    // The flag is cleared before the call, and m_databuffer_PDC is read right
                    // after it and taken as the message header and payload.
                    m_C2Controller.IsTesterCommEn = false;
                    SetSourceCapability(SetDut_RdoMsg, port);
                    // The buffer is read straight after SetSourceCapability, so any call placed
                    // between the two could leave different bytes here.
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    // In this branch the flag is set back to true once the bytes are copied.
                    m_C2Controller.IsTesterCommEn = true;
                    // The fourth constructor argument is false here, while SetControllerMode,
                    // SetPdSpecification, PD_Connect and SendControlMsg pass true.
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    // The same delay is used for the Tx timer and the Rx-expected timer. A
                    // negative value wraps to a large uint when cast.
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                    int rdoByteCount = 100;
                    // The byte count of the capability object is written to the console, or 100
                    // when the object is null.
                    if (SetDut_RdoMsg != null) rdoByteCount = SetDut_RdoMsg.GetByteData().Count; else rdoByteCount = 100;
                    System.Console.WriteLine(rdoByteCount.ToString());
                }
                else if (cmdType == GroupCommandAPIEnum.SetControllerMode)
                {
                    ControllerMode controllerMode = (ControllerMode)cmdInfo;
                    m_C2Controller.IsTesterCommEn = false;
                    SetControllerMode(controllerMode, port);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    // In this branch the flag is not set back to true after the bytes are taken;
                    // GroupCommand_Run sets it to true later.
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);

                }
                else if (cmdType == GroupCommandAPIEnum.SendPdoReqMsg)
                {
                    RequestMessage SendPdoReqMsg = (RequestMessage)cmdInfo;
                    m_C2Controller.IsTesterCommEn = false;
                    SendPdoRequestMessage(SendPdoReqMsg, port);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);

                }
                else if (cmdType == GroupCommandAPIEnum.SetPdSpecification)
                {
                    SpecRevision SetPdSpecification = (SpecRevision)cmdInfo;
                    m_C2Controller.IsTesterCommEn = false;
                    SetPdSpecificationRevision(SetPdSpecification, port);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    m_C2Controller.IsTesterCommEn = true;
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                }
                else if (cmdType == GroupCommandAPIEnum.UseTesterCable)
                {
                    // The cable branches add nothing to m_GrpCmdList. They call the cable method
                    // directly, with IsMultipleHW_CommCalled set to true only for the length of
                    // that call.
                    IsMultipleHW_CommCalled = true;
                    m_C2Controller.IsTesterCommEn = false;
                    VendorDefinedMessage vdm = (VendorDefinedMessage)cmdInfo;
                    UseTesterCable(vdm, port);
                    IsMultipleHW_CommCalled = false;
                }
                else if(cmdType == GroupCommandAPIEnum.UseTypeCCable)
                {
                    IsMultipleHW_CommCalled = true;
                    m_C2Controller.IsTesterCommEn = false;
                    VendorDefinedMessage vdm = (VendorDefinedMessage)cmdInfo; ///Un-used parameter. Only for reference.
                    UseTypeCCable(port);
                    IsMultipleHW_CommCalled = false;
                }
                else if (cmdType == GroupCommandAPIEnum.PD_Connect)
                {
                    m_C2Controller.IsTesterCommEn = false;
                    // Attach and Detach are given PortA here rather than the port argument.
                    Attach(ControllerPort.PortA);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                }
                else if (cmdType == GroupCommandAPIEnum.PD_Disconnect)
                {
                    m_C2Controller.IsTesterCommEn = false;
                    Detach(ControllerPort.PortA);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    // Unlike the other branches, the first two constructor arguments are false for
                    // a disconnect.
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                }
                else if (cmdType == GroupCommandAPIEnum.SendControlMsg)
                {
                    MsgType SendControlMsg = (MsgType)cmdInfo;
                    m_C2Controller.IsTesterCommEn = false;
                    SendControlMessage(SendControlMsg, port);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    // The flag is set back to true after the bytes are copied, as in the
                    // SetDut_RdoMsg and SetPdSpecification branches.
                    m_C2Controller.IsTesterCommEn = true;
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                }
                else if (cmdType == GroupCommandAPIEnum.SendVdm)
                {
                    VendorDefinedMessage SendVdm = (VendorDefinedMessage)cmdInfo;
                    m_C2Controller.IsTesterCommEn = false;
                    // The VDM is built for SOP, and the FwMsgCfg wrapping it is also set to SOP.
                    SendVendorDefinedMessage(SendVdm, SOP_TYPE.SOP, port);
                    byte[] messageHeaderAndPayload_Packet = m_C2Controller.m_databuffer_PDC;
                    m_C2Controller.IsTesterCommEn = true;
                    FwMsgCfg msgCfgPacket = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgCfgPacket.MsgHdrPld.AddRange(messageHeaderAndPayload_Packet);
                    msgCfgPacket.TxTimer = (uint)iTimeDelayInMilliSec;
                    msgCfgPacket.RxExpTimer = (uint)iTimeDelayInMilliSec;
                    m_GrpCmdList.msgList.Add(msgCfgPacket);
                }

                // Any cmdType not matched above adds nothing, and the method returns only the
                // connection status.
                iConn_status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iConn_status;
        }

        public int GroupCommand_Clear()
        {
            try
            {
                // The local list is emptied and the empty list is then pushed to custom group 1,
                // so the controller's stored group is also cleared.
                m_GrpCmdList.msgList.Clear();
                m_C2Controller.ConfigGroupMsgs(m_GrpCmdList, FwMsgGroupCategory.FWCustomMsgGroup1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            // The connection status is returned even when the clear threw and was logged.
            return GetConnectionStatus();
        }

        /// <summary>
        /// The API uses the BRIVATRA message list to process one or many FW commands packaged in a message object list. 
        /// The controller will execute all the FW commands in a burst. 
        /// New FW commands can be added to the message list using FwMsgCfg methods like EnCRC, UpdateHeader, UpdatePayload or FwMsgCfg constructors.
        /// </summary>
        /// <returns></returns>
        public int GroupCommand_Run()
        {
            try
            {
                // The flag is set to true before the controller is contacted, so later calls talk
                // to the tester again.
                m_C2Controller.IsTesterCommEn = true;
                // The group must be configured before ConfigureCustomMsgGroup1 is triggered, or
                // the trigger runs whatever group was loaded last. The list is not cleared here,
                // so a second Run sends the same messages plus any added since.
                m_C2Controller.ConfigGroupMsgs(m_GrpCmdList, FwMsgGroupCategory.FWCustomMsgGroup1);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigureCustomMsgGroup1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return GetConnectionStatus();
        }

        public bool GroupMessageConfigure(FwMsgCfgType cfgType)
        {
            bool result = true;
            try
            {
                m_C2Controller.IsTesterCommEn = true;
                // The chosen cfgType is stored on fwMsgGroup itself and stays until the next call
                // changes it.
                fwMsgGroup.cfgType = cfgType;
                m_C2Controller.ConfigGroupMsgs(fwMsgGroup, FwMsgGroupCategory.FWCustomMsgGroup1);
                // The result reflects only the trigger call; ConfigGroupMsgs returns nothing that
                // is checked.
                result = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigureCustomMsgGroup1);
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return result;
        }
        public bool GroupMessageClear()
        {
            bool result = true;
            try
            {
                // Only the local list is emptied. Unlike GroupCommand_Clear, nothing is sent to
                // the controller.
                fwMsgGroup.msgList.Clear();
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return result;
        }
        /// <summary>
        /// Consumes the bytes waiting in MsgPayload as this message's payload. The header's data
        /// object count is one per 4 bytes, so 8 bytes give 2 objects. When an extended header
        /// payload is given, its byte count is used instead. Without a revision or SOP the message
        /// goes as the controller's default (revision 2.0) on SOP.
        /// </summary>
        public bool GroupMessageAdd(MsgType pdMsgType, SpecRevision specRev = SpecRevision.USBPD_REV_20, SOP_TYPE sopType = SOP_TYPE.SOP, bool extHeader = false, int txTimerInMilliSec = 500, List<byte> extHeaderPayload = null)
        {
            bool result = true;
            try
            {
                // The flag stays false after this method returns; GroupMessageConfigure sets it
                // back to true before sending.
                m_C2Controller.IsTesterCommEn = false;
                FwMsgCfg msgPacket = new FwMsgCfg(true, true, sopType, false);
                // Stays null when MsgPayload is empty, so no 4-byte payload is written and the
                // count starts at 0.
                List<uint> Payload_4BytesGroup = null;
                int DataObjCnt = 0;
                if (MsgPayload.Count != 0)
                {
                    IEnumerable<uint> payloadRange = ConvertFourBytePayloadInToUInt(MsgPayload);
                    Payload_4BytesGroup = payloadRange.ToList();
                }
                if (Payload_4BytesGroup != null)
                {
                    DataObjCnt = Payload_4BytesGroup.Count;
                }
                // Both operands are always evaluated because of the non-short-circuit &. With
                // extHeader true but no extHeaderPayload, the count still comes from MsgPayload.
                if (extHeaderPayload != null & extHeader == true)
                {
                    // Example: MsgPayload holds 8 bytes and extHeaderPayload holds 6 with
                    // extHeader true, so the count first becomes 2 and is then overwritten to 6.
                    DataObjCnt = extHeaderPayload.Count;
                }
                msgPacket.UpdateHeader(pdMsgType, (int)specRev, DataObjCnt, extHeader);
                // Only the Tx timer is set here. RxExpTimer keeps the FwMsgCfg default, unlike
                // GroupCommand_Add.
                msgPacket.TxTimer = (uint)txTimerInMilliSec;
                if (Payload_4BytesGroup != null)
                {
                    // When both payloads are present, the 4-byte groups are written first and the
                    // extended bytes afterwards.
                    msgPacket.UpdatePayload(Payload_4BytesGroup);
                }
                if (extHeaderPayload != null & extHeader == true)
                {
                    msgPacket.UpdateBytePayload(extHeaderPayload);
                }
                // MsgPayload is cleared only on success, so after an exception its bytes remain
                // for the next call.
                MsgPayload.Clear();
                fwMsgGroup.msgList.Add(msgPacket);
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return result;
        }
        #endregion New C2 APIs


        /// <summary>
        /// Calling this files into DUT - Non Cable Message Capture
        /// </summary>
        /// <returns></returns>
        private int ReadDUTInfo_Source(ControllerPort port = ControllerPort.PortA)
        {
            // Returns the status of the Get Source Capabilities send, or 1 if an exception is
            // thrown before that send.
            int iConn_status = 1;
            try
            {
                // The tester is first detached, switched to the sink role and given a single fixed
                // sink supply. It is then re-attached so that the DUT acts as a source.
                Detach(port);
                SetControllerMode(ControllerMode.Sink, port);
                SinkCapability SetUFP_Snk_Caps = new SinkCapability();
                SetUFP_Snk_Caps.AddFixedSupply(180, 300, 0, false, false, false, false, false);
                SetSinkCapability(SetUFP_Snk_Caps, port);
                Attach(port);
                // This settle time lets the attach and any contract exchange finish before the
                // request is sent.
                TimerDelay(3000);
                Console.WriteLine("Send Get Source Capabilities");
                iConn_status = SendControlMessage(MsgType.GetSrcCap, port);

                Thread.Sleep(2000);

                // The true argument is passed through to GetMessages on each read; the packet list
                // is stored in the shared PDpackets field.
                PDpackets = GetMessages(port, true);

                int iCount = 0;
                // Polling goes on until more than 5 packets are captured or 20 retries have run.
                // The worst case is the initial 3000 and 2000 waits plus 20 more TimerDelay(1000)
                // calls.
                while (PDpackets.Count <= 5)
                {
                    TimerDelay(1000);
                    PDpackets = GetMessages(port, true);
                    iCount++;
                    if (iCount == 20)
                    {
                        break;
                    }
                }

                // The result is parsed from whatever was captured, even when the loop gave up with
                // 5 or fewer packets.
                DFP_Src = UpdateNonCableDutInfo(PDpackets);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iConn_status;
        }

        private int ReadDUTInfo_Sink(ControllerPort port = ControllerPort.PortA)
        {
            // Mirrors ReadDUTInfo_Source with the roles swapped: the tester acts as a source with
            // one fixed supply, and the DUT is asked for its sink capabilities.
            int iConn_status = 1;
            try
            {
                Detach(port);
                SetControllerMode(ControllerMode.Source, port);
                SourceCapability SetDFP_Snk_Caps = new SourceCapability(false);
                SetDFP_Snk_Caps.AddFixedSupply(100, 300, false, false, false, false, false, false, PeakCurrentCapability.IOC_Default, false);
                SetSourceCapability(SetDFP_Snk_Caps, port);
                Attach(port);
                TimerDelay(3000);
                Console.WriteLine("Send Get Sink Capabilities");
                iConn_status = SendControlMessage(MsgType.GetSnkCap, port);
                

                Thread.Sleep(2000);

                PDpackets = GetMessages(port, true);

                int iCount = 0;
                // The delay here comes after each read, and at most 5 retries run.
                while (PDpackets.Count <= 5)
                {
                    PDpackets = GetMessages(ControllerPort.PortA, true);
                    TimerDelay(1000);
                    iCount++;
                    if (iCount == 5)
                    {
                        break;
                    }
                }
                // The parsed result goes to UFP_Snk rather than DFP_Src.
                UFP_Snk = UpdateNonCableDutInfo(PDpackets);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iConn_status;
        }

        private int ReadDUTInfo_Source_Extended_msg(ControllerPort port = ControllerPort.PortA)
        {
            // Same sequence as ReadDUTInfo_Source, but it sends GetSrcCapExt. Its parsed result
            // overwrites the same DFP_Src field.
            int iConn_status = 1;
            try
            {
                Detach(port);
                SetControllerMode(ControllerMode.Sink, port);
                SinkCapability SetUFP_Snk_Caps = new SinkCapability();
                SetUFP_Snk_Caps.AddFixedSupply(180, 300, 0, false, false, false, false, false);
                SetSinkCapability(SetUFP_Snk_Caps, port);
                Attach(port);
                TimerDelay(3000);
                Console.WriteLine("Send Get Source Capabilities");
                iConn_status = SendControlMessage(MsgType.GetSrcCapExt, port);

                Thread.Sleep(2000);

                PDpackets = GetMessages(port, true);

                int iCount = 0;
                while(PDpackets.Count <= 5)
                {
                    TimerDelay(1000);
                    PDpackets = GetMessages(port, true);
                    iCount++;
                    if(iCount == 20)
                    {
                        break;
                    }
                }

                DFP_Src = UpdateNonCableDutInfo(PDpackets);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iConn_status;
        }

        private int ReadDUTInfo_Cable(ControllerPort port = ControllerPort.PortA)
        {
            int iconn_status = 1;
            try
            {
                
                // The comm port is selected before the four monitor and EOM settings, so they
                // apply to that port.
                SetCommPort(port);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Config_EOM_TRIGGER_ON__2LSB_0x1);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CCLine_Monitor_ON);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.EOMConfig_Enable_Start_Midle_End_Flags);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Set_VCONN_Ext_Sel_Off);
                // This pause comes between the settings and the switch into cable-tester mode.
                Thread.Sleep(500);
                m_C2Controller.PrepareCableTesterMode(5d, false, true, true);
                int iReceivedMsgCnt = 0;
                // The free-run setting is applied before the two Discover requests are sent.
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.FREE_RUN_2LSB_0x0);
                // Both requests go on SOP' with no payload. The 100 ms gap separates Discover
                // Identity from Discover SVIDs, and the three TimerDelay calls after the second
                // request allow time for the replies.
                m_C2Controller.SendRuntimeCommand(VDM_CMD.DiscoverIdentity, null, SOP_TYPE.SOP_P);
                Thread.Sleep(100);
                m_C2Controller.SendRuntimeCommand(VDM_CMD.DiscoverSVIDs, null, SOP_TYPE.SOP_P);
                TimerDelay(200);
                TimerDelay(500);
                TimerDelay(500);
                // The count of captured CC-line messages is read from the port-specific store and
                // assigned to a local.
                if (port == ControllerPort.PortA)
                    iReceivedMsgCnt = m_C2DataCenter.GetCCLineMsg.Count;
                else
                    iReceivedMsgCnt = m_C2DataCenter.GetCCLineMsg_PortB.Count;

                PDpackets = GetMessages(port, true);

                // The parsed cable information is not stored here. The method returns the
                // connection status, not a parse result.
                UpdateCableDutInfo(PDpackets);
                iconn_status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iconn_status;
        }

        public bool ResetController()
        {
            bool bconn_Status = false;
            try
            {
                // This result is overwritten by the default-state reset below, so the return value
                // reflects only the second call.
                bconn_Status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.Factory_Reset);
                // A short wait separates the factory reset from the default-state reset.
                WaitFor(100);
                bconn_Status = m_C2Controller.Reset_Controller_DefaultState_WithoutPowerCycle();
                WaitFor(100);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return bconn_Status;
        }
        /// <summary>
        /// Clears the shared completed-test list. Returns true when the list is null as well, since
        /// there is nothing to clear.
        /// </summary>
        public bool Reset_TestResultObject()
        {
            bool bconn_Status = false;
            try
            {
                if (ModuleHelper.ComplTestList != null)
                {
                    ModuleHelper.ComplTestList.Clear();
                }
                bconn_Status = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return bconn_Status;
        }

        public bool PowerCycleTheTester()
        {
            bool bconn_Status = false;
            try
            {
                // Returns whatever the PowerCycle configuration call reports. It does not wait for
                // the tester to come back.
                bconn_Status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PowerCycle);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return bconn_Status;
        }

        /// <summary>
        /// Has no try/catch, so any exception from the data manager reaches the caller.
        /// </summary>
        public void ClearCaptureData()
        {
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
        }
        public int RebootController()
        {
            int iconn_status = 1;
            try
            {
                // The status is read right after the reset call. If an exception is thrown first,
                // the method returns 1.
                m_C2Controller.Reset_Controller();
                iconn_status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iconn_status;
        }

        public List<MeasurementChannel> GetPlotDisplayList()
        {
            // Created on first use; later calls return the same instance, so changes made by
            // callers are shared.
            if (m_PlotDisplayChannel == null)
            {
                m_PlotDisplayChannel = new List<MeasurementChannel>();
            }
            return m_PlotDisplayChannel;
        }


        public bool Reset_PDPort(ControllerPort port = ControllerPort.PortA)
        {
            // Has no try/catch: the port is selected, the reset is sent, and a 200 ms pause
            // follows before the status is returned.
            SetCommPort(port);
            bool status = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_Port_Reset);
            Thread.Sleep(200);
            return status;
        }

        public int ClearPDMessages(ControllerPort port = ControllerPort.PortA, int iMsgCntToClear = 0)
        {
            int iconn_status = 1;
            try
            {
                SetCommPort(port);
                // Only PortA and PortB clear anything. The count is passed through unchanged to
                // the port-specific clear.
                if (port == ControllerPort.PortA)
                    m_C2DataCenter.ClearCClineMessage_PortA(iMsgCntToClear);
                else if (port == ControllerPort.PortB)
                    m_C2DataCenter.ClearCClineMessage_PortB(iMsgCntToClear);

                iconn_status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iconn_status;
        }
        public void ClearDutInfo(ControllerPort port = ControllerPort.PortA)
        {
            // The port is selected, but every stored DUT capability and VDM ACK field is cleared
            // whichever port is given.
            SetCommPort(port);
            DutCaps_Source = null;
            DutCaps_Sink = null;
            DutNonCableVDM_DiscID_ACK = null;
            DutNonCableVDM_DiscSVID_ACK = null;
            DutCableVDM_DiscID_ACK = null;
            DutCableVDM_DiscSVID_ACK = null;
        }

        #region Legacy API
        public bool DisposeBRIVATRAControllerLink(int controllerIndex)
        {
            // Always returns true, whatever the dispose call does.
            PD_Controller.DisposeBRIVATRAControllerLink(controllerIndex);
            return true;
        }

        public List<MeasurementChannel> ClearPlotDisplayList()
        {
            if (m_PlotDisplayChannel != null)
            {
                // The old list is emptied before it is replaced, so callers still holding it from
                // GetPlotDisplayList see an empty list.
                m_PlotDisplayChannel.Clear();
            }
            m_PlotDisplayChannel = new List<MeasurementChannel>();
            return m_PlotDisplayChannel;
        }


        /// <summary>
        /// Sends the control messages
        /// </summary>
        /// <param name="msg">The message. For available commands refer MsgType enum.</param>
        /// <param name="port">the CommPort</param>
        public int SendControlMessage(MsgType msg, ControllerPort port = ControllerPort.PortA)
        {
            int iconn_status = 1;
            try
            {
                // Control messages carry no VDM command and no payload value, and always go on
                // SOP.
                PDCommandParameter packet = new PDCommandParameter(msg, SOP_TYPE.SOP, VDM_CMD.None, 0);
                // The port must be selected before SendCommand so the packet goes out on that
                // port.
                SetCommPort(port);
                m_C2Controller.SendCommand(packet);
                iconn_status = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
            return iconn_status;
        }

        public void SendDataMessage(MsgType msgType, bool isDefaultPayload = true, 
            SOP_TYPE sopType = SOP_TYPE.SOP, SpecRevision revision = SpecRevision.Rev3x, 
            int noOfDataObjet= 1, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                SetCommPort(port);
                // The flag is cleared while the packet is built and set back to true before
                // configuring the group. The catch also sets it to true, so an exception does not
                // leave it false.
                m_C2Controller.IsTesterCommEn = false;
                uint pdo = 0;
                // A fresh local group is used, so this send does not touch m_GrpCmdList or
                // fwMsgGroup. It does load controller custom group 1, replacing any group
                // configured there before.
                FwMsgGrp msgGroup = new FwMsgGrp();
                FwMsgCfg msgPacket = new FwMsgCfg(true, true, sopType, false);
                // The Tx timer is fixed at 10 here; only the fourth constructor argument, false,
                // matches GroupMessageAdd.
                msgPacket.TxTimer = 10;

                // Only FR_Swap and Get_Sink_Cap_Extended get a header and payload. For any other
                // msgType the packet is still added and sent as the constructor left it.
                switch (msgType)
                {
                    case MsgType.FR_Swap:
                        msgPacket.UpdateHeader(msgType, (int)revision, noOfDataObjet, false);
                        // Shifting 1 left by 27 gives 0x08000000 as the data object value.
                        pdo = (uint)0x1 << 27;
                        // Both the data object value and isDefaultPayload are handed to
                        // SetMessageConfigurationIntoFwMsgCfgObj.
                        SetMessageConfigurationIntoFwMsgCfgObj(msgPacket, pdo, isDefaultPayload);
                       
                        break;

                    case MsgType.Get_Sink_Cap_Extended:
                        msgPacket.UpdateHeader(msgType, (int)revision, noOfDataObjet, false);
                        pdo = 0x434E0000;
                        SetMessageConfigurationIntoFwMsgCfgObj(msgPacket, pdo, isDefaultPayload);
                       
                        break;
                }

                msgGroup.msgList.Add(msgPacket);
                msgGroup.cfgType = FwMsgCfgType.FWCustomMsgGroup1;
                m_C2Controller.IsTesterCommEn = true;
                // The group is configured before ConfigureCustomMsgGroup1 is triggered, in the
                // same order as GroupCommand_Run.
                m_C2Controller.ConfigGroupMsgs(msgGroup, FwMsgGroupCategory.FWCustomMsgGroup1);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ConfigureCustomMsgGroup1);
                // This 5000 wait blocks the caller after the trigger. The method returns nothing
                // to show whether the send worked.
                WaitFor(5000);
            }
            catch (Exception ex)
            {
                m_C2Controller.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NonDetailedView, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Framework);
            }
        }
        #endregion Legacy API
    }
}
