using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IxneRio
{
    /// <summary>
    /// This class holds all the functionalities of the C2 PD Controller Library
    /// </summary>
    public partial class BrivatraC2Controller

    {
        /// <summary>
        /// This function sets the sink capabilities of tester
        /// </summary>
        /// <param name="objSinkCapability">source objetc of sink capability has to be provided as a parameter</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetSinkCapability(SinkCapability objSinkCapability, ControllerPort port = ControllerPort.Port_1)
        {
            // Status starts at 1, so any exception caught below leaves the method returning 1;
            // only a completed write returns the value from GetConnectionStatus.
            int status = 1;
            try
            {
                SetCommPort(port);
                // Each sink PDO comes back as one 32-bit word, and each word becomes four bytes in
                // the frame built below.
                List<uint> sink_pdo_values = objSinkCapability.GetByteData();

                // The frame is a four-byte prefix followed by the PDO words. The second prefix
                // byte is the PDO count, so two PDOs give a 4 + 2*4 = 12 byte frame with 0x02 in
                // that slot.
                List<byte> dataBytes = new List<byte>();
                dataBytes.Add(0x02);
                // The count is cast to a byte, so it is only correct while the list holds at most
                // 255 entries. An empty list still sends the four-byte prefix with a count of
                // zero.
                dataBytes.Add((byte)sink_pdo_values.Count);
                dataBytes.Add(0x44);
                dataBytes.Add(0x00);

                //For Sink_pdo
                for (int cnt = 0; cnt < sink_pdo_values.Count; cnt++)
                {
                    // The words are written least significant byte first, so 0x0001912C becomes 2C
                    // 91 01 00.
                    dataBytes.Add((byte)(sink_pdo_values[cnt] & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 8) & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 16) & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 24) & 0xFF));
                }
                // The method name is passed along with the write, and it also appears in the error
                // log when an exception is caught.
                m_C2Controller.WriteReg(RegCodeCfg, DevAddress, dataBytes.ToArray(), dataBytes.Count, System.Reflection.MethodBase.GetCurrentMethod().Name);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Sets the sink capabilty objects into the finite state machine group. This function does not send the messages to the port but store them.
        /// </summary>
        /// <param name="objSinkCapability">Sink Capability Object</param>
        /// <param name="port">Port number of the Controller.</param>
        /// <param name="sopType">Specifies if this message has to be sent to sop or SOP' or SOP'' </param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetGroupSinkCapability(SinkCapability objSinkCapability, ControllerPort port = ControllerPort.Port_1, SOP_TYPE sopType = SOP_TYPE.Sop)
        {
            int status = 1;
            try
            {
                // Tester communication is switched off before the write, so the bytes go into the
                // controller buffer and are collected below instead of being sent to the port.
                m_C2Controller.IsTesterCommEn = false;
                // This stored message is built for the chosen SOP type. The other flags are the
                // reverse of those used in SetNotToSendRequestMessageResponse.
                FwMsgCfg fwMsgCfg = new FwMsgCfg(false, false, sopType, true);
                SetCommPort(port);
                List<uint> sink_pdo_values = objSinkCapability.GetByteData();

                List<byte> dataBytes = new List<byte>();
                dataBytes.Add(0x02);
                dataBytes.Add((byte)sink_pdo_values.Count);
                dataBytes.Add(0x44);
                dataBytes.Add(0x00);

                //For Sink_pdo
                for (int cnt = 0; cnt < sink_pdo_values.Count; cnt++)
                {
                    dataBytes.Add((byte)(sink_pdo_values[cnt] & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 8) & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 16) & 0xFF));
                    dataBytes.Add((byte)((sink_pdo_values[cnt] >> 24) & 0xFF));
                }
                m_C2Controller.WriteReg(RegCodeCfg, DevAddress, dataBytes.ToArray(), dataBytes.Count, System.Reflection.MethodBase.GetCurrentMethod().Name);
                status = GetConnectionStatus();

                // This copies the buffer left by the WriteReg call above, so it has to run after
                // the write. If it ran earlier, it would store whatever the previous call left
                // behind.
                fwMsgCfg.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                // The message is only added to the group here. Nothing in this method sends the
                // group.
                fwMsgGroup.msgList.Add(fwMsgCfg);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the payload for the request data object. The payload should tell the charger current information on which he is requesting.
        /// </summary>
        /// <param name="objRequest">This is a request data object as a parameter</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetSinkRequestMessage(RequestMessage objRequest, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // The header is built with the stored spec revision, so call SetControllerMode or
                // anything else that changes pdSpecRev before this method.
                SpecRevision specRevision = pdSpecRev;
                List<byte> reqPayload = UsbPDHelper.ConvertUNITtoBYTE(objRequest.GetByteData());
                // The header describes a sink request carrying one data object, which matches the
                // single object count written into the frame below.
                List<byte> headerVal = UsbPDHelper.GetPktHeader(MsgType.RequestMessage, Port_Power_Role.Sink, PD_PORT_Type.UFP_DFP, false, 1, specRevision);

                List<byte> dataBytes = new List<byte>();
                // The prefix byte is 0x03 for a PD message and 0x02 for the sink capability frames
                // above. The header bytes and the payload follow right after it.
                dataBytes.Add(0x03);
                dataBytes.Add(1);//PD Msg cmd will be 0x03
                dataBytes.AddRange(headerVal);
                dataBytes.AddRange(reqPayload);

                m_C2Controller.WriteReg(RegCodeCfg, DevAddress, dataBytes.ToArray(), dataBytes.Count, System.Reflection.MethodBase.GetCurrentMethod().Name);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the mode for the tester as sink and source
        /// </summary>
        /// <param name="mode">mode to switch the tester</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetControllerMode(ControllerMode mode, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // The mode is stored before any hardware call. If a call below throws, later
                // methods such as SetRpValue still see the new mode even though it was not fully
                // applied.
                m_TesterMode = mode;
                // Configure TypeCNonPDAPI at 0A with Pull up
                if (mode == ControllerMode.SOURCE || mode == ControllerMode.SINK || mode == ControllerMode.SINK_SOURCE)
                {
                    // The Type-C non-PD current is set to 0 with the pull-up option off.
                    // SetControllerCurrentLimit_Type_C_Only_Mode uses the same call with the
                    // option set to true.
                    m_C2Controller.ConfigureTypeCNonPDAPI(0, false);
                    m_C2Controller.ConfigurePDInterrupts(true);
                    // An empty list is passed with the flags true, false.
                    // SetTesterAsQuickChargeSink uses this same call when PD support is not kept
                    // in QC mode.
                    m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
                    if (mode == ControllerMode.SOURCE)
                    {
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.modelPPSSourced_PDPSourced);
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.sendPDMsg);
                    }
                    else if (mode == ControllerMode.SINK)
                    {
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.modelPPSSink_PDPSink);
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DisablePDSupport);
                    }
                    else if (mode == ControllerMode.SINK_SOURCE)
                    {
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.EnablePowerRoleSwap);
                    }
                }
                else if (mode == ControllerMode.SINK_WITH_PPS || mode == ControllerMode.SINK_WITH_PPS_WITH_AUTOPD)
                {
                    // In the PPS modes, spec revision 3.0 is selected before auto-negotiation is
                    // enabled.
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.SupportedSpecRevision_3_0);
                    // TesterDisableHrst appears twice in this list. The same list is also used in
                    // SetTesterAsQuickChargeSink.
                    m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.TesterDisableHrst, TesterDisableMessages.TesterEnableSendPR_SWAP, TesterDisableMessages.TesterDisableAlertAutoRevert, TesterDisableMessages.TesterDisableBistErrorCntMsgAutoRevert, TesterDisableMessages.TesterDisableHrst }, false, true);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.modelPPSSink_PDPSink_Autonegotiation);
                    if (mode == ControllerMode.SINK_WITH_PPS)
                    {
                        m_C2Controller.ConfigurePDInterrupts(true);
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.sendPDMsg);
                        // Only plain SINK_WITH_PPS sets a 3800 mA Type-C current limit. The
                        // auto-PD variant turns PD interrupts off and disables PD support instead.
                        SetControllerCurrentLimit_Type_C_Only_Mode(3800, port);
                    }
                    else
                    {
                        m_C2Controller.ConfigurePDInterrupts(false);
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DisablePDSupport);
                    }
                }
                else
                {
                }
                // When the mode is not one handled above, the method still returns the connection
                // status, so the caller cannot tell from the result that nothing was configured.
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the rp value for the sink to respond with
        /// </summary>
        /// <param name="rpVal">Rp value to be applied by the tester</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetRpValue(RpValue rpVal, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // The Rp level is only applied in SOURCE or SINK_WITH_PPS, judged by the mode last
                // stored by SetControllerMode. In any other mode the method returns 6 without
                // touching the hardware.
                if (m_TesterMode == ControllerMode.SOURCE || m_TesterMode == ControllerMode.SINK_WITH_PPS)
                {
                    //Sets Rp Value
                    ControllerConfigEnum CCEval = ControllerConfigEnum.modelRp_Default;
                    // Any RpValue other than the 1.5 A or 3 A values falls back to the default Rp
                    // setting.
                    if (rpVal == RpValue.Rp_1_5Amp)
                        CCEval = ControllerConfigEnum.modelRp_1_5A;
                    else if (rpVal == RpValue.Rp_3Amp)
                        CCEval = ControllerConfigEnum.modelRp_3_0A;
                    m_C2Controller.SetControllerConfiguration(CCEval);
                }
                else
                {
                    // Returning from here skips GetConnectionStatus, so 6 comes back to the caller
                    // unchanged.
                    return 6;//Not Pd Supported Mode
                }
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function is to set the vender data message opcode and data object as a response to certain msessages. This vender defined messages will be sent as a response to either reading certain reg or sending certain message.
        /// </summary>
        /// <param name="cmdType">Command Type will be Attention or ReadStatus</param>
        /// <param name="responseMessage">vender defined message object or GenericVDMResponse object</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <param name="sopType">If the message has to sent through SOP,SOP' or SOP'' please mention here,By default it send to SOP</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetVendorDefinedMessageResponse(VDM_CMD cmdType, VendorDefinedMessage responseMessage, SOP_TYPE sopType = SOP_TYPE.Sop, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                m_C2Controller.Configure_VDM_Response_GENERIC(cmdType, responseMessage, sopType);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Enables or diables Type C Cable Drop Compensation. These compensation will help tester to compensate for any drop in the vbus line due to type c cable drop.
        /// </summary>
        /// <param name="compensateCableDrop">true if compensation is to be set and false otherwise</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetTesterCableDropCompensation(bool compensateCableDrop)
        {
            int status = 1;
            try
            {
                // This call always works on port 1 and takes no port argument.
                SetCommPort(ControllerPort.Port_1);
                LSADC_Configuration lsadc = new LSADC_Configuration();
                // A new LSADC_Configuration is passed each time, with cable type None and a fixed
                // test cable, so only the enable flag comes from the caller.
                m_C2Controller.CableIrDropConfiguration(compensateCableDrop, lsadc, IrDropCableTypes.None, TestCable.Plain_C_C_Incrate_1A, ControllerPort.Port_1);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Sets the user defined payloads into the byte message build and then given to fw msg group to store it.
        /// </summary>
        /// <param name="fwMsgCfg">FWMessageConfiguration object that is sent and recieved.</param>
        /// <param name="payload">Payload that is required to be sent.</param>
        /// <param name="isDefaultPayload">True if required to use default payload. False to work on user defined payload.</param>
        private void SetMessageConfigurationIntoFwMsgCfgObj(FwMsgCfg fwMsgCfg, uint payload, bool isDefaultPayload)
        {
            try
            {
                //Sets the config into Fw Msg cfg to store the fixed format with the message.
                if (isDefaultPayload)
                {
                    // With the default payload, the single word given by the caller replaces the
                    // message payload.
                    fwMsgCfg.UpdatePayload(new List<uint> { payload });
                }
                else
                {
                    // Update the payload in Fw msg cfg to working on user defined payload
                    IEnumerable<uint> newPayload = ConvertFourBytePayloadInToUInt(MsgPayload);
                    fwMsgCfg.UpdatePayload(newPayload.ToList());
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
        }
        /// <summary>
        /// sets Battery status message, which tells present capacity or battery information etc.
        /// </summary>
        /// <param name="batteryStatusMesaage">Battery status mesaage class object</param>
        /// <param name="batteryStatus">current battery status as invalid battery reference or battery not present or battery present</param>
        /// <param name="InvalidBatteryReference">true if the invalid battery reference, false otherwise</param>
        /// <param name="BatteryisPresent">true if the battery present,false if the battery not present</param>
        /// <param name="BatteryPresentCapacity">current capacity in mili watts</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetBatteryStatusMessage(BatteryStatusMesaage batteryStatusMesaage, BatteryStatus batteryStatus, bool InvalidBatteryReference = false, bool BatteryisPresent = false, double BatteryPresentCapacity = 0, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // The battery info field is written from the batteryStatus, InvalidBatteryReference
                // and BatteryisPresent arguments.
                batteryStatusMesaage.BatteryInfoField(batteryStatus, InvalidBatteryReference, BatteryisPresent);
                // The capacity is multiplied by 10 and truncated to an unsigned int, so 12.34 is
                // stored as 123.
                batteryStatusMesaage.AddBatteryStatusPDO((uint)(BatteryPresentCapacity * 10));
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Configure the Source_Capabilities_Extended message the tester would send
        /// </summary>
        /// <param name="sourceCapabilitiesExtendedMessages"></param>
        /// <param name="port"></param>
        public int SetSourceCapabilityExtended(SourceCapabilitiesExtendedMessages sourceCapabilitiesExtendedMessages, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            List<byte> data = sourceCapabilitiesExtendedMessages.GetListOfByteData();
            byte[] payload = new byte[24];
            // ExtendedHeader is split low byte first into bytes 0 and 1. It holds whatever
            // ExtendedHeaderConfiguration last stored, and 0 if that was never called.
            payload[0] = (byte)ExtendedHeader;
            payload[1] = (byte)(ExtendedHeader >> 8);
            // The payload is fixed at 24 bytes, so at most 22 data bytes fit after the header.
            // Anything beyond that is dropped, and unused bytes stay zero.
            for (int i = 0; i < data.Count && i + 2 < payload.Length; i++)
            {
                payload[i + 2] = data[i];
            }
            bool status = m_C2Controller.ConfigExdMsgSettings((uint)MsgType.Source_Capabilities_Extended, payload);
            // This returns 1 on successful configuration and 0 otherwise, the opposite sense from
            // the connection-status results used elsewhere.
            if (status)
                Res = 1;
            return Res;
        }

        /// <summary>
        /// Configure the Sink_Capabilities_Extended message the tester would send
        /// </summary>
        /// <param name="sinkCapabilitiesExtendedMessages"></param>
        /// <param name="port"></param>
        public int SetSinkCapabilityExtended(SinkCapabilitiesExtendedMessages sinkCapabilitiesExtendedMessages, ControllerPort port = ControllerPort.Port1)
        {
            int Res = 0;
            SetCommPort(port);
            List<byte> data = sinkCapabilitiesExtendedMessages.GetListOfByteData();
            byte[] payload = new byte[24];
            payload[0] = (byte)ExtendedHeader;
            payload[1] = (byte)(ExtendedHeader >> 8);
            // Same fixed 24-byte layout as the source extended message: a 2-byte header, then up
            // to 22 data bytes.
            for (int i = 0; i < data.Count && i + 2 < payload.Length; i++)
            {
                payload[i + 2] = data[i];
            }
            bool status = m_C2Controller.ConfigExdMsgSettings((uint)MsgType.Sink_Capabilities_Extended, payload);
            if (status)
                Res = 1;
            return Res;
        }
        /// <summary>
        /// set tester Vbus voltage and current
        /// </summary>
        /// <param name="voltageInVolt">Vbus voltage in volts</param>
        /// <param name="currentLimitInAmps">Current limit in amps</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetVbusVoltage(double voltageInVolt, double currentLimitInAmps, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // The first argument is fixed at 0. The port chosen by the caller only takes
                // effect through SetCommPort.
                m_C2Controller.SetTesterVBUSVoltage(0, voltageInVolt, currentLimitInAmps);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// set tester Vbus voltage and current on the EPR (Gen2) tester
        /// </summary>
        /// <param name="voltageInVolt">Vbus voltage in volts</param>
        /// <param name="currentLimitInAmps">Current limit in amps</param>
        /// <param name="port">The physical port of C2 controller</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetVbusVoltageForGen2(double voltageInVolt, double currentLimitInAmps, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                m_C2Controller.SetTesterVBUSVoltageForGen2(0, voltageInVolt, currentLimitInAmps, 0, 0, 0, 1);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Present Vbus voltage of a port (1 = port A, otherwise port B), -1 when it cannot be read
        /// </summary>
        public double GetVBusVoltage(int port)
        {
            return GetPresentMeasurementValue(port == 1 ? MeasurementChannel.PORTA_VBUS_VOLTAGE : MeasurementChannel.PORTB_VBUS_VOLTAGE);
        }
        /// <summary>
        /// This function should not send any response to a Pd message
        /// </summary>
        /// <param name="msgType">Type of MsgType</param>
        /// <param name="dontSendResponse">true if the device should not send any response to the received,false otherwise</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetNotToSendRequestMessageResponse(MsgType msgType, bool dontSendResponse, ControllerPort port = ControllerPort.Port_1)
        {
            int status = 1;
            try
            {
                SetCommPort(port);
                // Tester communication is switched off, so the configuration lands in the buffer
                // and is collected into the message group instead of going straight out.
                m_C2Controller.IsTesterCommEn = false;//if we disable PD then for the fw configuration tester communication also should be disabled
                FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.Sop, false);
                // The stored message is given a TxTimer of 0.
                fwMsgCfg.TxTimer = 0;
                // VDM_CMD.Exit_Mode is passed as a fixed value. Only the message type and the
                // dontSendResponse flag come from the caller.
                m_C2Controller.ConfigNotToSendPkt(dontSendResponse, msgType, VDM_CMD.Exit_Mode, true);
                // This copies the buffer written by ConfigNotToSendPkt, so it must stay after that
                // call.
                fwMsgCfg.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(fwMsgCfg);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the current limit for the type C mode only or non pd mode only.
        /// </summary>
        /// <param name="cur_mA">Type C or Non PD current in mA</param>
        /// <param name="port">The physical port of C2 controller has to be given as an argument. The port will be port 1 by default or if nothing has been provided</param>
        /// <returns>0 on success 1 on failiure</returns>

        public int SetControllerCurrentLimit_Type_C_Only_Mode(double cur_mA, ControllerPort port = ControllerPort.Port_1)
        {
            // Unlike the other setters, status starts at 0 and is never updated, so this method
            // returns 0 even when an exception is caught.
            int status = 0;
            try
            {
                SetCommPort(port);
                // Passing true here sets the current limit. SetControllerMode calls the same
                // method with 0 and false.
                m_C2Controller.ConfigureTypeCNonPDAPI(cur_mA, true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }

        /// <summary>
        /// Sets the BIST Shared test entry mode.
        /// </summary>
        /// <param name="bistType">BIST mode type.</param>
        /// <param name="sopType">SOP Type.</param>
        /// <returns>Returns whether Eye test mode has been successfuly entered or not.</returns>
        public bool SetBISTSharedTestEntryMode(BIST_TYPE bistType = BIST_TYPE.EyeTest, SOP_TYPE sopType = SOP_TYPE.Sop)
        {
            // This always sends SOP with SetBistModeRepeatContmode, whatever values bistType and
            // sopType hold.
            return m_C2Controller.SendBistTestData(SOP_TYPE.Sop, BIST_TYPE.SetBistModeRepeatContmode);
        }
        /// <summary>
        /// Sets the BIST Shared test exit mode.
        /// </summary>
        /// <param name="bistType">BIST mode type.</param>
        /// <param name="sopType">SOP Type.</param>
        /// <returns>Returns whether Eye test mode has been successfuly exited or not.</returns>
        public bool SetBISTSharedTestExitMode(BIST_TYPE bistType = BIST_TYPE.EyeTest, SOP_TYPE sopType = SOP_TYPE.Sop)
        {
            // Exit sends SetErrorLogging on SOP, again regardless of the arguments passed in.
            return m_C2Controller.SendBistTestData(SOP_TYPE.Sop, BIST_TYPE.SetErrorLogging);
        }
        /// <summary>
        /// Sets Message payload. Used only when user wants to pass user defined payload.
        /// </summary>
        /// <param name="payloadInByte">Payload that needs to be configured.</param>
        /// <returns>True on success and False otherwise.</returns>
        public bool SetMessagePayload(params byte[] payloadInByte)
        {
            bool status = false;
            try
            {
                // An empty or null payload replaces MsgPayload with a new empty list and returns
                // false.
                if (payloadInByte == null || (payloadInByte != null && payloadInByte.Length == 0))
                {
                    MsgPayload = new List<byte>();//If empty or default payload is used, then MsgPayload will be no longer used.
                }
                else
                {
                    // A non-empty payload is appended to whatever MsgPayload already holds, so two
                    // calls in a row build one combined payload. Pass an empty array first to
                    // clear it.
                    for (int i = 0; i < payloadInByte.Length; i++)
                    {
                        MsgPayload.Add(payloadInByte[i]);
                    }
                    status = true;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the controller in sniffer mode(sniffs the communication between other port devices) and enables the vconn using global switch in C2 controller
        /// </summary>
        /// <param name="enableSnifferMode">true to set the controller in sniffer mode,false otherwise</param>
        /// <param name="IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports">true if the brivatra style of test cable used on port A on the ocntroller device,false otherwise</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetSnifferMode(bool enableSnifferMode, bool IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports = false)
        {
            int status = 1;
            try
            {
                // Enable sniffer modes
                m_C2Controller.EmulateControllerAsSniffer(enableSnifferMode, IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports, false);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// Toggles the Trigger output of the C2
        /// </summary>
        /// <param name="TriggerPulseDurationInMicroSeconds">Duration of the trigger edges in us</param>
        /// <returns>True if trigger toggled successfully, false otherwise</returns>
        public bool SetTriggerOutput(int TriggerPulseDurationInMicroSeconds = 300)
        {
            bool status = false;
            try
            {
                bool UseRisingEdge = false;
                // Rising edge is used only when the duration is exactly the default of 300 µs. Any
                // other value toggles on the falling edge.
                if (TriggerPulseDurationInMicroSeconds == 300) UseRisingEdge = true;

                status = m_C2Controller.ToggleTriggerOutput(UseRisingEdge, TriggerPulseDurationInMicroSeconds);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This funciton sets the tester as sink on quickCharger D+/D- lines or it will unset the tester as quick charge sink also it will support PD
        /// </summary>
        /// <param name="enableQCMode">true if you want to set the tester as quick charge sink, false otherwise</param>
        /// <param name="enablePDSupportInQCMode">true to support the PD messaging in the quick charge sink modes</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetTesterAsQuickChargeSink(bool enableQCMode, bool enablePDSupportInQCMode = false)
        {
            int status = 1;
            try
            {
                SetCommPort(ControllerPort.Port_1);
                // When PD support is kept, PD interrupts are turned off and PD is disabled first.
                // Then the QC 2.0 VBUS path, spec 3.0 and PPS sink auto-negotiation are set,
                // ending with PowerSink.
                if (enablePDSupportInQCMode)
                {
                    m_C2Controller.ConfigurePDInterrupts(false);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DisablePDSupport);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.ChargeDeviceQC2_0VBUSPath);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.selectVBUSMXQC2_0);
                    // VCONN on the tester cable is turned off only when a tester cable is reported
                    // as connected.
                    if (true == IsTesterCableConnected)
                        m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.DisableTesterCableVCONN);//To reduce crosstalk on data lines, it has been suggested that disable Vconn. It doesnt add any pd negotiation impact
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.SupportedSpecRevision_3_0);
                    // This is the same disable list as in the PPS branch of SetControllerMode,
                    // including the repeated TesterDisableHrst.
                    m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.TesterDisableHrst, TesterDisableMessages.TesterEnableSendPR_SWAP, TesterDisableMessages.TesterDisableAlertAutoRevert, TesterDisableMessages.TesterDisableBistErrorCntMsgAutoRevert, TesterDisableMessages.TesterDisableHrst }, false, true);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.modelPPSSink_PDPSink_Autonegotiation);
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.PowerSink);
                }
                else
                {
                    // Without PD support, the interrupts and an empty disable list are restored,
                    // matching the non-PPS modes in SetControllerMode.
                    m_C2Controller.ConfigurePDInterrupts(true);
                    m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
                }
                // The data lines are driven in a fixed order: start QC, wait 100 ms, float then
                // release D+/D-, and finally set D+ back. A wait comes after each step.
                if (enableQCMode)
                {
                    m_C2Controller.QC_Legacy_start_Cmd(true, false);
                    Thread.Sleep(100);
                    m_C2Controller.FloatDpDn(true);//callback index start 2000
                    CustomThreadSleep(10, 200);
                    m_C2Controller.FloatDpDn(false);//callback index start 2001
                    CustomThreadSleep(10, 200);
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_INCRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);//move back to 0.6V
                    CustomThreadSleep(10, 300);
                }
                else
                {
                    m_C2Controller.QC_Legacy_start_Cmd(false, false);
                    // Leaving QC mode also clears the tester disable list and turns off both eload
                    // channels on both ports, so no load is left running.
                    m_C2Controller.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true, false);
                    SetEloadCurrent(0, 0, SwitchState.Off, EloadChannel.Eload1, ControllerPort.Port_1);
                    SetEloadCurrent(0, 0, SwitchState.Off, EloadChannel.Eload1, ControllerPort.Port_2);
                    SetEloadCurrent(0, 0, SwitchState.Off, EloadChannel.Eload2, ControllerPort.Port_1);
                    SetEloadCurrent(0, 0, SwitchState.Off, EloadChannel.Eload2, ControllerPort.Port_2);

                }
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the quick charger voltage change request to sink like 9v,12v,20v,5v
        /// </summary>
        /// <param name="Voltage">voltage change request value and it can be 5v,9v,12v,20v</param>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetQCVoltageChangeRequest(int Voltage)
        {
            int status = 1;
            try
            {
                // All QC voltage steps act on port 1 only.
                SetCommPort(ControllerPort.Port_1);
                int delayAfterVoltageChange = 10;
                int timeout = 50;
                // Each voltage sets D+ and D- in a fixed order and waits after every step. Values
                // other than 5, 9, 12 and 20 change nothing and still return the connection
                // status.
                if (Voltage == 5)
                {
                    // Unlike the other voltages, 5 V floats the data lines off before setting D+.
                    m_C2Controller.FloatDpDn(false);
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_INCRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);//move back to 0.6V
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                }
                else if (Voltage == 12)
                {
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_INCRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_INCRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);//12V
                    CustomThreadSleep(delayAfterVoltageChange, timeout);  //Delay is required before setting other voltages
                }
                else if (Voltage == 9)
                {
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_DECRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_INCRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);//9V
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                }
                else if (Voltage == 20)
                {
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_DECRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_DECRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);//20V
                    CustomThreadSleep(delayAfterVoltageChange, timeout);
                }
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
        /// <summary>
        /// This function sets the quick charger 200mv increment to sink, this will increment the voltage to 0.2v from the 
        /// </summary>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetQCVoltageIncrementRequest_200mV()
        {
            int status = 1;
            try
            {
                // Both data lines are measured before SetCommPort is called, so the readings come
                // from whichever port was active before this call.
                double dp_volts_before = GetPresentMeasurementValue(MeasurementChannel.Measurement_DP);
                double dm_volts_before = GetPresentMeasurementValue(MeasurementChannel.Measurement_DM);
                SetCommPort(ControllerPort.Port_1);
                // If D+ is 0.3 V or lower, the request is treated as a measurement error and no
                // pulse is sent.
                if (dp_volts_before > 0.300)
                {
                    // When D- is below 2.0 V it is set first, with a 1.5 s wait, before D+ is
                    // pulsed.
                    if (dm_volts_before < 2.0)
                    {
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_DECRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);
                        TimerDelay(1500);
                    }
                    if (dp_volts_before > 2.0)
                    {
                        // The pulse width is written as 3000 by 3000 before each single-pulse D+
                        // step. The pulse direction depends on whether D+ is above 2.0 V.
                        m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_INCRESE, true, ChanelOpermsg.ChanelOper_DECRESE, 1);
                        TimerDelay(1500);
                    }
                    else
                    {
                        m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                        m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DpDataLine, ChanelOpermsg.ChanelOper_DECRESE, true, ChanelOpermsg.ChanelOper_INCRESE, 1);
                        TimerDelay(1500);
                    }
                }
                else
                {
                    status = 3;//QC voltage measurement error
                }
            }
            catch (Exception e)
            {
                // An exception sets 100, but the check below then replaces it with the connection
                // status. Only status 3 survives to the caller.
                status = 100;//Generic FW exception
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            // Status 3 is kept as the result. Every other outcome, including a caught exception,
            // is replaced by the connection status.
            if (status != 3)
            {
                status = GetConnectionStatus();
            }
            return status;
        }
        /// <summary>
        /// This function sets the quick charger 200mv decrement to sink, this will decrement the voltage to 0.2v from the 
        /// </summary>
        /// <returns>0 on success 1 on failiure</returns>
        public int SetQCVoltageDecrementRequest_200mV()
        {
            int status = 1;
            try
            {
                // Unlike the increment request, this does not select port 1 and does not check D+,
                // so it acts on the last selected port.
                double dm_volts_before = GetPresentMeasurementValue(MeasurementChannel.Measurement_DM);
                if (dm_volts_before < 2.0)
                {
                    m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_DECRESE, false, ChanelOpermsg.ChanelOper_SETVOLTAGE, 0);
                }
                // A single D- pulse is sent, using the same 3000 by 3000 pulse width as the
                // increment request.
                m_C2Controller.DataLinePulsewidth_Registerwrite(true, 3000, 3000);
                m_C2Controller.DataLinesVoltageSetting(Datachannelmsg.DmDataLine, ChanelOpermsg.ChanelOper_INCRESE, true, ChanelOpermsg.ChanelOper_DECRESE, 1);
                TimerDelay(1500);
                status = GetConnectionStatus();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return status;
        }
    }
}
