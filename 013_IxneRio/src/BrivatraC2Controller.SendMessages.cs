/*
 * Builds USB Power Delivery messages and tester commands and hands them to m_C2Controller for one
 * of two DUT ports. Most public methods first call SetCommPort to pick the port. They then
 * assemble a byte frame (an SOP or instruction byte, an optional two-byte message header, then
 * 32-bit data objects low byte first), write it to the runtime or configuration register, and
 * return GetConnectionStatus. Shared state ties the calls together: pdSpecRev set by
 * SetPdSpecificationRevision feeds header building, GetSourceCapPDO fills m_MsgSourceCaps, and
 * SendAssertionMessage appends to fwMsgGroup. Most methods catch and log exceptions instead of
 * throwing; the second index-based request overload rethrows license exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using IxneRio;

namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        /// <summary>
        /// Builds one firmware TX message for an extended message type, loads it as a message
        /// group, starts PD and then calls WaitFor(5000). Nothing is returned, so failures show
        /// only in the debug log.
        /// </summary>
        public void SendExtendedMessage(MsgType msgType, bool isDefaultPayload = true, SOP_TYPE sopType = SOP_TYPE.SOP, SpecRevision revision = SpecRevision.SPEC_REV_3_1, int noOfDataObjet = 1, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            try
            {
                SetCommPort(port);
                // Tester communication stays off while the message config is built and is turned
                // back on before ConfigGroupMsgs; the catch block also turns it back on so an
                // exception does not leave it disabled.
                m_C2Controller.IsTesterCommEn = false;
                uint USBC_ExMsgCfg = 0;
                FwMsgGrp C2FwmessageGrp = new FwMsgGrp();
                FwMsgCfg USBC_FwMsgCfg = new FwMsgCfg(true, true, sopType, false);
                USBC_FwMsgCfg.TxTimer = 10; //10ms
                #region  Get Extended Messages USBC_EX_MSG_TX_RX_CONFIG
                /*
                /   * Below is the list of Extended messsages            /
                /* Bit position   : 6     5   | 4 3 2 1 | 0  /
                /* Extended Message    GetCountryCode  SourceCapabilitiesExtended  ManufacturerInformation BIST Encapsulated Chunking /   
                /* Msg Type              35                      34                                       37   39          41       /  
                 * */
                #endregion
                 
                switch (msgType)
                { 
                    // Each case updates the header from the message type, the revision as an int,
                    // the data object count and true, then selects its own extended config word. A
                    // msgType not listed here skips the switch, and the unmodified config is still
                    // queued and sent below.
                    case MsgType.ENCAPSULATED:
                        USBC_FwMsgCfg.UpdateHeader(msgType, (int)revision, noOfDataObjet, true);
                        USBC_ExMsgCfg = 0x00000002;
                        SetMessageConfigurationIntoFwMsgCfgObj(USBC_FwMsgCfg, USBC_ExMsgCfg, isDefaultPayload);
                        break;
                    // These two message types share the same extended config word.
                    case MsgType.GETSINKCAPEXT:
                    case MsgType.GETCOUNTRYCODE:
                        USBC_FwMsgCfg.UpdateHeader(msgType, (int)revision, noOfDataObjet, true);
                        USBC_ExMsgCfg = 0x00000001;
                        SetMessageConfigurationIntoFwMsgCfgObj(USBC_FwMsgCfg, USBC_ExMsgCfg, isDefaultPayload);
                        break;
                    case MsgType.MANUFACTURERINFO:
                        USBC_FwMsgCfg.UpdateHeader(msgType, (int)revision, noOfDataObjet, true);
                        USBC_ExMsgCfg = 0x01810000;
                        SetMessageConfigurationIntoFwMsgCfgObj(USBC_FwMsgCfg, USBC_ExMsgCfg, isDefaultPayload);
                        break;
                    case MsgType.CHUNK:
                        USBC_FwMsgCfg.UpdateHeader(msgType, (int)revision, noOfDataObjet, true);
                        // The default chunk payload is 264 bytes: four fixed leading bytes, then
                        // 260 bytes of a wrapping counter. For example, Payload[4] is 0,
                        // Payload[259] is 255, Payload[260] wraps to 0 and Payload[263] is 3.
                        if (isDefaultPayload)
                        {
                            byte[] Payload = new byte[264];
                            Payload[0] = 0x8A;
                            Payload[1] = 0xF1;
                            Payload[2] = 0x04;
                            Payload[3] = 0x81;
                            int cnt = 0;

                            // Index 0..259 fills Payload[4..263]; cnt is reset at 0x100 so the
                            // byte cast never has to truncate.
                            for (int index = 0; index < 260; index++)
                            {
                                Payload[index + 4] = (byte)cnt;
                                cnt = cnt + 1;
                                if (cnt == 0x100)
                                    cnt = 0;
                            }
                           uint usbcexmsgcfg = 0x0000000A;
                           // The controller receives the whole 264-byte payload as extended
                           // message settings, while the firmware message below carries only its
                           // first 30 bytes.
                           m_C2Controller.ConfigExdMsgSettings(usbcexmsgcfg, Payload, true);
                            // These 30 bytes are the four fixed bytes followed by counter values 0
                            // through 25.
                            byte[] FWmeesagePHyr = new byte[30];
                            for (int index = 0; index < 30; index++)
                            {
                                FWmeesagePHyr[index] = Payload[index];
                            }
                            USBC_FwMsgCfg.MsgHdrPld.AddRange(FWmeesagePHyr);
                        }
                        else
                        {
                            // With a non-default payload, the MsgPayload member is converted to a
                            // uint list and set as the payload. The controller's extended settings
                            // are not configured in this branch.
                            var data = ConvertFourBytePayloadInToUInt(MsgPayload);
                            USBC_FwMsgCfg.UpdatePayload(data.ToList());
                        }
                      break;
                }
                C2FwmessageGrp.msgList.Add(USBC_FwMsgCfg);
                C2FwmessageGrp.cfgType = FwMsgCfgType.CFG_MSG_TX; //setting FW Cfg type indicates we are loading 1 TX message to FW 
                m_C2Controller.IsTesterCommEn = true;
                // The group is loaded as TX init before PD_START. Starting first would run without
                // the new message loaded.
                m_C2Controller.ConfigGroupMsgs(C2FwmessageGrp, FwMsgGroupCategory.FW_MSG_TX_INIT);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PD_START);
                WaitFor(5000);
            }
            catch (Exception ex)
            {
                // Re-enables tester communication that was disabled at the start, then logs the
                // error.
                m_C2Controller.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
        }

        /// <summary>
        /// Sends a Request message on the runtime register. The header is built as Sink/DFP with a
        /// fixed object count of 1 and the current pdSpecRev. Returns GetConnectionStatus, or -1 if
        /// an exception was caught.
        /// </summary>
        public int SendPdoRequestMessage(RequestMessage msg, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = -1;
            try
            {
                SetCommPort(port);
                List<byte> pktHeader = UsbPDHelper.GetPktHeader(MsgType.REQUEST, Port_Power_Role.Sink, PD_PORT_Type.DFP, false, 1, this.pdSpecRev);
                List<byte> payLoad = UsbPDHelper.ConvertUNITtoBYTE(msg.GetByteData());
                List<byte> data = new List<byte>();
                // Leading byte 0 sits where SendPacket puts the SOP type; it is followed by the
                // two header bytes and then the request payload bytes.
                data.Add(0);
                data.Add(pktHeader[0]);
                data.Add(pktHeader[1]);
                data.AddRange(payLoad);
                m_C2Controller.WriteReg(RegCodeRuntime, DevAddress, data.ToArray(), data.Count, MethodBase.GetCurrentMethod().Name);
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Sends a VDM as a runtime command. The frame is the SOP code, the VDM tester instruction,
        /// an object-count byte, then the payload bytes. Returns 1 if an exception was caught.
        /// </summary>
        public int SendVendorDefinedMessage(VendorDefinedMessage initiateMessage, SOP_TYPE sopType = SOP_TYPE.SOP, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            try
            {
                SetCommPort(port);
                byte SOP_Type = 0;

                // SOP, SOP1, SOP2, SOP1_Debug and SOP2_Debug map to codes 0 through 4; any other
                // sopType keeps the initial 0.
                if (sopType == SOP_TYPE.SOP)
                    SOP_Type = 0x00;
                else if (sopType == SOP_TYPE.SOP1)
                    SOP_Type = 0x01;
                else if (sopType == SOP_TYPE.SOP2)
                    SOP_Type = 0x02;
                else if (sopType == SOP_TYPE.SOP1_Debug)
                    SOP_Type = 0x03;
                else if (sopType == SOP_TYPE.SOP2_Debug)
                    SOP_Type = 0x04;

                var initiateMessagetmp = initiateMessage.GetByteData();
                var initiateMessageValues = UsbPDHelper.ConvertUNITtoBYTE(initiateMessagetmp);
                // Only the low three bits of the object count are kept and shifted into the upper
                // nibble. For example, 2 objects give 0x20, and 9 objects give 9 & 7 = 1, so 0x10.
                int Reqobj = initiateMessagetmp.Count & 0x07;
                int msgHedr1_ReqObject = Reqobj << 4;

                // Each Insert goes at index 0, so the inserts run in reverse. The final order is
                // SOP code, instruction, count byte, payload.
                initiateMessageValues.Insert(0, (byte)msgHedr1_ReqObject);
                initiateMessageValues.Insert(0, (byte)TesterInstruction.VDM); //Vendor Defined Message Tester Instruction // 0x4F Tester instruction for VDM
                initiateMessageValues.Insert(0, SOP_Type); //Choose default SOP (0x00)

                //Send VDM/ Commmand
                var Data = initiateMessageValues.ToArray();

                m_C2Controller.SendRuntimeCommand(VDM_CMD.VDM_CMD_SENDDATA, Data, sopType);
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Sends Source Capabilities as Source/DFP. The header object count is the number of data
        /// objects in msg, and the frame layout matches SendPdoRequestMessage. Returns 1 if an
        /// exception was caught.
        /// </summary>
        public int SendSourceCapsMessage(SourceCapability msg, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            try
            {
                SetCommPort(port);
                List<byte> pktHeader = UsbPDHelper.GetPktHeader(MsgType.SOURCE_CAPABILITY, Port_Power_Role.Source, PD_PORT_Type.DFP, false, msg.GetByteData().Count, pdSpecRev);
                List<byte> payLoad = UsbPDHelper.ConvertUNITtoBYTE(msg.GetByteData());

                List<byte> data = new List<byte>();
                data.Add(0); data.Add(pktHeader[0]); data.Add(pktHeader[1]);
                data.AddRange(payLoad);
                m_C2Controller.WriteReg(RegCodeRuntime, DevAddress, data.ToArray(), data.Count, "SendSourceMessage");
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }

            return Response;
        }

        /// <summary>
        /// Writes caller-supplied bytes after a single SOP byte. data must already hold the header
        /// and payload, and msgType serves only as the log name for the write. Returns -1 if an
        /// exception was caught.
        /// </summary>
        public int SendPacket(List<byte> data, MsgType msgType, ControllerPort port = ControllerPort.DUT_USBC_PORT_1, SOP_TYPE SOPType = SOP_TYPE.SOP)
        {
            int Response = -1;
            List<byte> configPacket = new List<byte>();

            try
            {
                SetCommPort(port);

                configPacket.Add((byte)SOPType);
                configPacket.AddRange(data);

                m_C2Controller.WriteReg(RegCodeRuntime, DevAddress, configPacket.ToArray(), configPacket.Count, msgType.DeclaredName());
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }

            return Response;
        }

        /// <summary>
        /// Writes a command prefix from GetConfigureMsgcmd followed by data to the configuration
        /// register. If the prefix comes back empty, data is still written without it.
        /// </summary>
        public int ConfigurePacket(List<byte> data, int numberOfPdos, MsgType msgType, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            List<byte> configPacket = new List<byte>();
            try
            {
                SetCommPort(port);
                configPacket.AddRange(GetConfigureMsgcmd(msgType, numberOfPdos));
                configPacket.AddRange(data);
                m_C2Controller.WriteReg(RegCodeCfg, DevAddress, configPacket.ToArray(), configPacket.Count, MethodBase.GetCurrentMethod().Name);
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Looks up the command bytes for msgType in MsgTypeCommands. For Source/Sink Capabilities,
        /// Request and Get Sink Capability, it appends a PDO count byte. An unknown type returns an
        /// empty list; a count outside 0..255 is logged and the count byte is left out.
        /// </summary>
        private List<byte> GetConfigureMsgcmd(MsgType msgType, int noPDOs)
        {
            List<byte> configPacket = new List<byte>();

            if (!MsgTypeCommands.TryGetValue(msgType, out var commands))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}: Unsupported MsgType - {msgType.DeclaredName()}", DebLogIdentifier.PDString);
                return configPacket;
            }

            configPacket.AddRange(commands);

            if (msgType == MsgType.SOURCE_CAPABILITY || msgType == MsgType.SINK_CAPABILITY || msgType == MsgType.REQUEST || msgType == MsgType.GET_SINK_CAPABILITY)
            {
                if (noPDOs >= 0 && noPDOs <= 0xFF)
                {
                    configPacket.Add((byte)noPDOs);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}: Number of PDOs ({noPDOs}) is out of range.", DebLogIdentifier.PDString);
                }
            }

            return configPacket;
        }

        /// <summary>
        /// Requests a source PDO by its 1-based position, using capabilities refreshed into
        /// m_MsgSourceCaps from the same port. Returns -1 if capabilities are null or an exception
        /// occurs, otherwise the result of SendPdoRequestMessage.
        /// </summary>
        public int SendRequestmessage_By_Index(int iSourcePDOIndex, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int iRetValue = -1;
            try
            {
                // An index of 0 or less gives a negative PDOn. That passes the Count check, then
                // throws on the list access, so the method logs and returns -1.
                int PDOn = iSourcePDOIndex - 1;
                // Source capabilities are read from the same port that the request is sent on.
                GetSourceCapPDO(port);

                if (m_MsgSourceCaps != null)
                {
                    if (PDOn < m_MsgSourceCaps.PdoList.Count)
                    {
                        PDOElement objPowerSupplyTypePDOElm = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.PowerSupplyType);
                        RequestMessage reqPy = new RequestMessage(false);
                        // Power supply type 0 or 2 gets a fixed/variable request that uses the
                        // PDO's maximum current for both current fields.
                        if (objPowerSupplyTypePDOElm.ParamValue == 0x00 || objPowerSupplyTypePDOElm.ParamValue == 0x02)
                        {
                            PDOElement maxCurPDOElm = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.MaximumCurrent);
                            reqPy.AddFixedVariableRequestDataObj(maxCurPDOElm.ParamValue, maxCurPDOElm.ParamValue, (uint)iSourcePDOIndex,false, false, false, false, false, false);
                        }
                        else if (objPowerSupplyTypePDOElm.ParamValue == 0x03) //PPS / AVS
                        {
                            PDOElement objMaxCurPDOElm = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.MaximumCurrent);
                            PDOElement objMaxVoltagePDOElm = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.MaxVoltage);
                            // The cast to uint happens before dividing by 20. For example, a
                            // DecValue of 21.0 gives 21000 / 20 = 1050.
                            reqPy.AddProgramRequestDataObj(objMaxCurPDOElm.ParamValue, (uint)(objMaxVoltagePDOElm.DecValue * 1000) / 20, (uint)iSourcePDOIndex, false, false, false, false, false);
                        }
                        else if (objPowerSupplyTypePDOElm.ParamValue == 0x01) //Battery
                        {
                            PDOElement objMaxPower = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.MaximumAllowablePower);
                            PDOElement objPower = m_MsgSourceCaps.PdoList[PDOn].GetPDOElement(PDOEnum.MaximumPower);
                            reqPy.AddBatteryRequestDataObj(objMaxPower.ParamValue, objPower.ParamValue, (uint)iSourcePDOIndex, false, false, false, false, false);
                        }

                        // A supply type outside 0 to 3 matches no branch, and the request is sent
                        // with no data object added.
                        iRetValue = SendPdoRequestMessage(reqPy, port);
                    }
                    else
                    {
                        RequestMessage reqPy = new RequestMessage(false);
                        // An index past the end of the PDO list still sends a fixed/variable
                        // request with both currents at 100 and the requested position.
                        reqPy.AddFixedVariableRequestDataObj(100, 100, (uint)iSourcePDOIndex, false, false, false, false, false, false);
                        iRetValue = SendPdoRequestMessage(reqPy, port);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return iRetValue;
        }
        /// <summary>
        /// Requests a source PDO by 1-based position with caller-supplied amounts. Both amounts are
        /// multiplied by 1000 and then divided by a per-type unit. Capabilities are read and
        /// decoded fresh rather than taken from m_MsgSourceCaps.
        /// </summary>
        public int SendRequestmessage_By_Index(int sourcePdoIndex, ControllerPort port = ControllerPort.DUT_USBC_PORT_1, double maxOpCurrentPowerVoltage = 0, double opCurrentPower = 0)
        {

            try
            {
                int index = sourcePdoIndex - 1;
                byte[] rawSourceCapabilities = ReadCapabilities(false, port);
                PDMessage sourceCapsMsg = null;

                // Returns -1 and logs when either the read or the decode gives null.
                if (rawSourceCapabilities != null)
                {
                    sourceCapsMsg = DecodeCapabilityPayload(rawSourceCapabilities, false);
                }
                if (sourceCapsMsg == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Source capabilities not available.", DebLogIdentifier.PDString);
                    return -1;
                }

                // The uint casts truncate any fraction. For example, 3.0 becomes 3000, which the
                // fixed case divides by 10 to get 300.
                uint newMaxCurrentLevel = (uint)(maxOpCurrentPowerVoltage * 1000);
                uint newOpCurrentLevel = (uint)(opCurrentPower * 1000);
                
                RequestMessage requestMessage = new RequestMessage(false);

                //safe clamp: if index is out of bounds, use a fallback request
                if (index < 0 || index >= sourceCapsMsg.PdoList.Count)
                {
                    requestMessage.AddFixedVariableRequestDataObj(100, 100, (uint)sourcePdoIndex, false, false, false, false, false, false);
                    return SendPdoRequestMessage(requestMessage, port);
                }

                PDOData selectedPdo = sourceCapsMsg.PdoList[index];
                PowerSupplyType supplyType = (PowerSupplyType)selectedPdo.GetPDOElement(PDOEnum.PowerSupplyType).ParamValue;

                switch (supplyType)
                {
                    // Fixed and variable supplies divide both amounts by 10.
                    case PowerSupplyType.FixedSupply:
                    case PowerSupplyType.Variable:

                        // Fixed / variable request
                        requestMessage.AddFixedVariableRequestDataObj(
                            newMaxCurrentLevel / 10,
                            newOpCurrentLevel / 10,
                            (uint)sourcePdoIndex,
                            false, false, false, false, false, false);

                        break;

                    case PowerSupplyType.PPS:
                        // PPS / AVS / APDO type
                        PDOElement ppsAVSApdoElement = selectedPdo.GetPDOElement(PDOEnum.PPS_AVS_APDO_Type);
                        // A PDO with no APDO type element is treated as plain PPS.
                        ProgrammablePowerSupplyType apdoType =
                            ppsAVSApdoElement != null
                                ? (ProgrammablePowerSupplyType)ppsAVSApdoElement.ParamValue
                                : ProgrammablePowerSupplyType.PPS;

                        // AVS divides the operating amount by 50 and the maximum by 25. For
                        // example, opCurrentPower 2.0 gives 40 and maxOpCurrentPowerVoltage 15.0
                        // gives 600.
                        if (apdoType == ProgrammablePowerSupplyType.AVSWithCurrentControl ||
                            apdoType == ProgrammablePowerSupplyType.AVSWithPower)
                        {
                            // AVS request object
                            requestMessage.AddAVSRequestDataObj(
                                newOpCurrentLevel / 50, // USBPD3.1 spec 6.4.2.10.5
                                newMaxCurrentLevel / 25,
                                (uint)sourcePdoIndex,
                                false, false, false, false, false);
                        }
                        else
                        {
                            // PPS request object
                            requestMessage.AddProgramRequestDataObj(
                                newOpCurrentLevel / 50,  // USBPD3.1 spec 6.4.2.10.5
                                newMaxCurrentLevel / 20,
                                (uint)sourcePdoIndex,
                                false, false, false, false, false);
                        }

                        break;

                    case PowerSupplyType.Battery:
                        // Battery divides both amounts by 250. For example, 15.0 gives 15000 / 250
                        // = 60.
                        requestMessage.AddBatteryRequestDataObj(
                            newMaxCurrentLevel / 250,
                            newOpCurrentLevel / 250,
                            (uint)sourcePdoIndex,
                            false, false, false, false, false);
                        break;

                    default:
                        // Any other supply type is logged and -1 is returned without sending.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown supply type: {supplyType.DeclaredName()}", DebLogIdentifier.PDString);
                        return -1;
                }

                // Append raw PDO data for EPR (eSPR) if needed ]
                if (sourceCapsMsg.PdoList.Count > 7)
                {
                    // When there are more than seven PDOs, the selected PDO's raw data is appended
                    // as an extra object and the request goes through the EPR path.
                    requestMessage.m_ReqMsgPowerDataObject.Add(selectedPdo.PdoRawData);
                    return SendEPRRequestMessage(requestMessage, port, false);
                }

                // Otherwise send normal PD request
                return SendPdoRequestMessage(requestMessage, port);
            }
            catch (BrivatraLicenseException)
            {
                // License exceptions are rethrown to the caller; every other exception is logged
                // and returns -1.
                throw;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ MethodBase.GetCurrentMethod().Name}: {ex}", DebLogIdentifier.PDString);
                return -1;
            }
        }

        public void SendFRSwapSignal()
        {
            // No port is selected here, so the signal goes to whichever port the last SetCommPort
            // call chose.
            m_C2Controller.FRS_Signal_Init();
        }

        public bool SendBISTCarrierMode(SOP_TYPE sopType)
        {
            bool Response = false;
            try
            {
                
                // Also uses the last selected port. Returns false if an exception was caught.
                Response = m_C2Controller.SendBIST_CM2(sopType); 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        public bool SendBISTTestData(SOP_TYPE sopType)
        {
            bool Response = false;
            try
            {
                
                // Same pattern as SendBISTCarrierMode: no port selection, false if an exception
                // was caught.
                Response = m_C2Controller.Send_BIST_Test_Data_Temp(sopType);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        public bool SendHardReset(bool isFlip= false, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            bool Response = false;
            try
            {
              
                SetCommPort(port);
                // isFlip is passed through to the controller. Exceptions here are logged at Info
                // level, not Error, and the method returns false.
                Response = m_C2Controller.SendHardReset(isFlip);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Sends Sink Capabilities as a tester instruction frame: instruction, object count, two
        /// fixed bytes, then objects low byte first.
        /// </summary>
        public int SendSinkCapMessage(SinkCapability msg, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            // SetCommPort runs outside the try block, so an exception from port selection reaches
            // the caller.
            SetCommPort(port);
            try
            {
                List<byte> pktHeader = UsbPDHelper.GetPktHeader(MsgType.SINK_CAPABILITY, Port_Power_Role.Sink, PD_PORT_Type.UFP, false, msg.GetByteData().Count, pdSpecRev);
                List<uint> payLoad = msg.GetByteData();
                List<byte> messageToSend = new List<byte>{ (byte)TesterInstruction.SINK_CAP_MSG, (byte)payLoad.Count, 0x44, 0 };
                for (int i = 0; i < payLoad.Count; i++)
                { 
                    // Each object is split low byte first. For example, 0x0001912C is written as
                    // 2C 91 01 00.
                    messageToSend.Add((byte)(payLoad[i] & 0xFF));
                    messageToSend.Add((byte)((payLoad[i] >> 8) & 0xFF));
                    messageToSend.Add((byte)((payLoad[i] >> 16) & 0xFF));
                    messageToSend.Add((byte)((payLoad[i] >> 24) & 0xFF));
                }
                m_C2Controller.WriteReg(RegCodeRuntime, DevAddress, messageToSend.ToArray(), messageToSend.Count, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            // Connection status is read after the try block, so it is returned even when the write
            // failed.
            Response = GetConnectionStatus();
            return Response;

        }

        /// <summary>
        /// Nothing is transmitted here. It asks the controller to insert an assertion timestamp,
        /// copies m_databuffer_PDC into a new message config, and appends that config to the shared
        /// fwMsgGroup. Repeated calls keep adding to the group, and the returned value is the
        /// result of the insert call.
        /// </summary>
        public bool SendAssertionMessage(ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            bool Response = false;
            try
            {
                SetCommPort(port);
                fwMsgGroup.cfgType = FwMsgCfgType.CFG_MSG_TX;

                FwMsgCfg fwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                fwMsgCfg.TxTimer = 0;
                Response = m_C2Controller.InsertAssertionMessageListTimestamp(1, 1);

                // m_databuffer_PDC is read after InsertAssertionMessageListTimestamp, so the
                // config receives whatever the controller's buffer holds after that call.
                fwMsgCfg.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);

                fwMsgGroup.msgList.Add(fwMsgCfg);

                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }
        public bool SendSoftReset(ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            bool Response = false;
            try
            {
                SetCommPort(port);
                // Returns the controller's soft reset result, or false if an exception was caught.
                Response = m_C2Controller.SendSoftReset();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Port 1 and its flip variant select PORT1, and port 2 and its flip variant select PORT2.
        /// Any other value leaves the previous selection unchanged.
        /// </summary>
        public void SetCommPort(ControllerPort port)
        {
            if (port == ControllerPort.DUT_USBC_PORT_1 || port == ControllerPort.DUT_USBC_CANYON_FLIP_PORT_1)
                m_C2Controller.SetCommPORT(CommunicationPORT.PORT1);
            if (port == ControllerPort.DUT_USBC_PORT_2 || port == ControllerPort.DUT_USBC_CANYON_FLIP_PORT_2)
                m_C2Controller.SetCommPORT(CommunicationPORT.PORT2);
        }
        /// <summary>
        /// pdSpecRev is stored before anything else, so later headers use the new revision even if
        /// a controller call below throws.
        /// </summary>
        public int SetPdSpecificationRevision(SpecRevision specRevision, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            try
            {
                pdSpecRev = specRevision;
                SetCommPort(port);
                // The boolean flag passed to the tester message revision call is true only for
                // revision 2.0.
                if (specRevision == SpecRevision.SPEC_REV_2_0)
                    m_C2Controller.SetTesterMsgRevNum((int)specRevision, true);
                else
                    m_C2Controller.SetTesterMsgRevNum((int)specRevision, false);
                // The VDM revision is sent as the revision's enum value minus one.
                m_C2Controller.SetVDMRevNum((int)specRevision - 1, false);               
                Response = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Loads source capabilities through the configuration register, with no PD header, unlike
        /// SendSourceCapsMessage, which writes a headed frame to the runtime register. For example,
        /// two objects produce 2 + 8 = 10 bytes.
        /// </summary>
        public int SetSourceCapability(SourceCapability objSourceCapability, ControllerPort port = ControllerPort.DUT_USBC_PORT_1)
        {
            int Response = 1;
            try
            {
                SetCommPort(port);
                List<uint> payLoad = objSourceCapability.GetByteData();
                // The driver's source capabilities command: config type, count, then the objects
                // low byte first. Written to the configuration register.
                List<byte> data = new List<byte>{ (byte)TesterConfigType.CFG_MSG_TX, (byte)payLoad.Count };
                for (int i = 0; i < payLoad.Count; i++)
                { 
                    data.Add((byte)(payLoad[i] & 0xFF));
                    data.Add((byte)((payLoad[i] >> 8) & 0xFF));
                    data.Add((byte)((payLoad[i] >> 16) & 0xFF));
                    data.Add((byte)((payLoad[i] >> 24) & 0xFF));
                }

                m_C2Controller.WriteReg(RegCodeCfg, DevAddress, data.ToArray(), data.Count, MethodBase.GetCurrentMethod().Name);
                Response = GetConnectionStatus();
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
            return Response;
        }

        /// <summary>
        /// Maps four ramp profiles to fixed capacitance settings on the controller. Any other value
        /// changes nothing, and no port is selected first.
        /// </summary>
        public void SetTesterVBUSCapacitance(Tester_VBus_Capacitance capacitance)
        {
            try
            {
                if (capacitance == Tester_VBus_Capacitance.VSOURCE_RAMPUP_0V_TO_5V)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.VSOURCE_SINK_CAP_500uF);
                else if (capacitance == Tester_VBus_Capacitance.VSOURCE_RAMPUP_0V_TO_5V_20V_OR_28V)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.VSOURCE_SINK_CAP_700uF);
                else if (capacitance == Tester_VBus_Capacitance.VSOURCE_RAMPUP_0V_TO_9V20V_OVER_36V)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.VSOURCE_SINK_CAP_1000uF);
                else if (capacitance == Tester_VBus_Capacitance.DEFAULT_2400uF )
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.VSOURCE_SINK_CAP_2400uF);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.PDString);
            }
        }
    }
}
