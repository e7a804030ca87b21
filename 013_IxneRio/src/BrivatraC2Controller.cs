/*
 * Wraps a BeltaRex.PD_Controller held in m_C2Controller to drive a USB Power Delivery tester. It
 * sets how swap requests are answered, sets packet delays, CC-line and HS-ADC routing, auto-test
 * modes and message replacement, and reads LSADC values, captured measurement data, the firmware
 * version and source capabilities. Many methods first pick a port with SetCommPort, then call the
 * controller, catch any exception, log it through FWAppObj.FWHost.WriteToDebugLogger and return a
 * failure value instead of throwing. Two methods add entries to the shared fwMsgGroup by copying
 * the controller's m_databuffer_PDC right after a configuration call, so that call has to come
 * first. Several methods report GetConnectionStatus rather than the result of the configuration
 * call.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using Brivatra.APIValidation;

namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        #region Config start
        /// <summary>
        /// Every configuration and LSADC call goes through this controller, so it must be set
        /// before any method here runs; methods without a try block pass a null dereference
        /// straight to the caller.
        /// </summary>
        BeltaRex.PD_Controller m_C2Controller;
        public BeltaRex.DataStreamService m_C2DataCenter;

        private string m_ipAddress;

        Error error;
        private uint ExtendedHeader;

        private USBPDDeviceType DUTType;

        /// <summary>
        /// The parameterless GetPresentMeasurementValue reads these channels, casting each to
        /// LSADC_Channel by its underlying value, so the two enums must line up. The list must not
        /// be null because that loop is outside the try.
        /// </summary>
        private List<MeasurementChannel> m_PlotDisplayChannel;



        /// <summary>
        /// Collects firmware message entries built by ConfigureSoftResetResponse and
        /// ConfigureReplacePDMessageInGroup. Both set cfgType to FW_MSG_CFG_ALT_MSG_RESP and append
        /// to msgList, which must already exist. Nothing here clears the list, so repeated calls
        /// keep adding entries.
        /// </summary>
        private BeltaRex.FwMsgGrp fwMsgGroup;

       public APIValidationHelper ApiHelper = null;
        #endregion

        #region old code
        /// <summary>
        /// Maps the wanted responder behaviour for an incoming VCONN_Swap, DR_Swap or PR_Swap to
        /// the controller's matching enum value and sends it. For ALERT or any other message type
        /// nothing is sent. Either way the result is the connection status read afterwards.
        /// </summary>
        public int ConfigureControlMessageResponse(MsgType receivedMessageType, ResponderMessageType responseMessageType, ControllerPort port = ControllerPort.PORT_1)
        {
            // This failure code is returned only when something throws before GetConnectionStatus
            // gives a value.
            int iVal = (int)Error.OPERATION_FAIL;
            try
            {
                SetCommPort(port);
                // For VCONN swap, NO_RESPONSE and WAIT both map to VCONN_SWAP_NOT_VCONN. A
                // responder type not listed sends nothing.
                if (receivedMessageType == MsgType.VCONN_SWAP)
                {
                    if (responseMessageType == ResponderMessageType.ACCEPT)
                        m_C2Controller.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.VCONN_SWAP_FW_MCU_ACCEPT, false, false);
                    else if (responseMessageType == ResponderMessageType.REJECT)
                        m_C2Controller.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.REJ_VCONN_SWAP, false, false);
                    else if (responseMessageType == ResponderMessageType.NO_RESPONSE)
                        m_C2Controller.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.VCONN_SWAP_NOT_VCONN, false, false);
                    else if (responseMessageType == ResponderMessageType.WAIT)
                        m_C2Controller.SendVCONNSwap(BeltaRex.VCONN_SWAP_ENUM.VCONN_SWAP_NOT_VCONN, false, false);
                }
                else if (receivedMessageType == MsgType.DR_SWAP)
                {
                    // For DR swap, NO_RESPONSE and WAIT both send DR_SWAP_ONLY_FW_MCU_WAIT.
                    if (responseMessageType == ResponderMessageType.ACCEPT)
                        m_C2Controller.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DR_SWAP_ONLY_FW_MCU_ACCEPT);
                    else if (responseMessageType == ResponderMessageType.NO_RESPONSE)
                        m_C2Controller.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DR_SWAP_ONLY_FW_MCU_WAIT);
                    else if (responseMessageType == ResponderMessageType.REJECT)
                        m_C2Controller.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DR_SWAP_ONLY_FW_MCU_REJECT);
                    else if (responseMessageType == ResponderMessageType.WAIT)
                        m_C2Controller.SendDRSwap(BeltaRex.DR_SWAP_ENUM.DR_SWAP_ONLY_FW_MCU_WAIT);
                }
                else if (receivedMessageType == MsgType.PR_SWAP)
                {
                    // For PR swap, NO_RESPONSE and WAIT both send PR_SWAP_ONLY_FW_WAIT.
                    if (responseMessageType == ResponderMessageType.ACCEPT)
                        m_C2Controller.SendPRSwap(BeltaRex.PR_SWAP_ENUM.PR_SWAP_FW_MCU_ACCEPT, false, false);
                    else if (responseMessageType == ResponderMessageType.NO_RESPONSE)
                        m_C2Controller.SendPRSwap(BeltaRex.PR_SWAP_ENUM.PR_SWAP_ONLY_FW_WAIT, false, false);
                    else if (responseMessageType == ResponderMessageType.REJECT)
                        m_C2Controller.SendPRSwap(BeltaRex.PR_SWAP_ENUM.PR_SWAP_FW_MCU_REJECT, false, false);
                    else if (responseMessageType == ResponderMessageType.WAIT)
                        m_C2Controller.SendPRSwap(BeltaRex.PR_SWAP_ENUM.PR_SWAP_ONLY_FW_WAIT, false, false);

                }
                else if (receivedMessageType == MsgType.ALERT )
                {

                }
               
                // The value returned is the connection status, not whether a swap response was
                // sent. A call with ALERT can therefore return the same value as a successful
                // ACCEPT setup.
                iVal=GetConnectionStatus();
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + e);
            }
            return iVal; 
        }

        /// <summary>
        /// There is no port selection or exception handling, so controller exceptions reach the
        /// caller. The initial true is always overwritten by the controller's result.
        /// </summary>
        public bool ConfigPS_Ready_Delay(BeltaRex.PS_RDY_Type psRdyType, uint delayInmSec = 0, bool setDefaultTimer = true)
        {
            bool bRetVal = true;
            bRetVal = m_C2Controller.Configure_PS_Ready_Delay(psRdyType, delayInmSec, setDefaultTimer);
            return bRetVal;
        }

        /// <summary>
        /// Forwards the delay settings unchanged. Unlike the port-aware methods, it does not call
        /// SetCommPort first and does not catch exceptions.
        /// </summary>
        public void ConfigurePacketDelay(MsgType delayMsgType, BeltaRex.Type_of_Msg MessageType, double dDelay_mS, bool bEnableDelay)
        {
            m_C2Controller.ConfigurePktDelay(delayMsgType, MessageType, dDelay_mS, bEnableDelay);
        }

        /// <summary>
        /// Selects the port, then sets up HS-ADC DMA on the controller. It returns the controller's
        /// result, or false if anything throws.
        /// </summary>
        public bool Config_HSADC(ControllerPort port = ControllerPort.PORT_1)
        {
            bool bRet = false;
            try
            {
                SetCommPort(port);
                bRet = m_C2Controller.Config_HSADC_DMA();
            }
            catch (Exception ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Always enables CC1_CHANNEL_ON_PORT_1 first, then turns on the CC2 HS-ADC for the chosen
        /// port. bRet is overwritten, so only the second call's result is returned. Example: PORT_2
        /// sends CC1_CHANNEL_ON_PORT_1, then CC2_HS_ADC_ON_PORT_2, and returns the second result.
        /// </summary>
        public bool Config_CC1_Channel(ControllerPort port = ControllerPort.PORT_1)
        {
            bool bRet = false;
            try
            {
                SetCommPort(port);
                bRet = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC1_CHANNEL_ON_PORT_1);
                if (port == ControllerPort.PORT_1)
                    bRet = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC2_HS_ADC_ON);
                else
                    bRet = m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC2_HS_ADC_ON_PORT_2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Mirrors Config_CC1_Channel with the lines swapped: it always sends CC2_CHANNEL_ON_PORT2,
        /// then the CC1 HS-ADC setting for the port. Both results are ignored, and the method
        /// returns the connection status, or -1 if anything throws.
        /// </summary>
        public int Config_CC2_Channel(ControllerPort port = ControllerPort.PORT_1)
        {
            int iRet = -1;
            try
            {
                SetCommPort(port);
                m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC2_CHANNEL_ON_PORT2);
                if (port == ControllerPort.PORT_1)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC1_HS_ADC_ON);
                else
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC1_HS_ADC_ON_PORT_2);

                iRet = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return iRet;
        }


        /// <summary>
        /// Passes the LSADC channel selection and three enable flags straight through, with no port
        /// selection or exception handling.
        /// </summary>
        public void ConfigureADC(LSADC_Channel channels, bool LSADC0En, bool LSADC1En, bool LSADC2En)
        {
            m_C2Controller.ConfigureADC(channels, LSADC0En, LSADC1En, LSADC2En);
        }

        /// <summary>
        /// Only PORT_1 and PORT_2 send a configuration; any other port value changes nothing here.
        /// GetConnectionStatus sits outside the try, so it still runs after a logged exception, and
        /// anything it throws reaches the caller.
        /// </summary>
        public int ConfigCC1_HSADC(ControllerPort controllerPort = ControllerPort.PORT_1)
        {

            try
            {
                SetCommPort(controllerPort);
                if (controllerPort == ControllerPort.PORT_1)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC1_HS_ADC_ON);
                else if (controllerPort == ControllerPort.PORT_2)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC1_HS_ADC_ON_PORT_2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }

            return GetConnectionStatus();
        }

        /// <summary>
        /// Same shape as ConfigCC1_HSADC but for the CC2 line. The status read after the try runs
        /// even when configuration failed.
        /// </summary>
        public int ConfigCC2_HSADC(ControllerPort controllerPort = ControllerPort.PORT_1)
        {

            try
            {
                SetCommPort(controllerPort);
                if (controllerPort == ControllerPort.PORT_1)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC2_HS_ADC_ON);
                else if (controllerPort == ControllerPort.PORT_2)
                    m_C2Controller.SetControllerConfiguration(ControllerConfigEnum.CC2_HS_ADC_ON_PORT_2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }

            return GetConnectionStatus();
        }

        /// <summary>
        /// The port is used twice: SetCommPort selects it, and it is also passed into the
        /// controller's auto-test setup. The controller's boolean is returned, or false on
        /// exception.
        /// </summary>
        public bool ConfigureAutoTestMode_MaxPower(CableType cable, PortDataRole datRle_Tester, Port_Power_Role powRle_Tester, ControllerPort por = ControllerPort.PORT_1)
        {
            bool bRet = false;
            try
            {
                SetCommPort(por);
                bRet = m_C2Controller.ConfigureAutoTestMode_MaxPower(por, cable, datRle_Tester, powRle_Tester);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Every argument is passed through unchanged; no conversion or range check happens here.
        /// It returns false if SetCommPort or the controller throws.
        /// </summary>
        public bool ConfigureAutoTestMode_UserDefined(CableType cable, PortDataRole datRle, Port_Power_Role powRle, PowerSupplyType supty, int iPDOInd, double dVoltage_mV, double dCurrent_mA, int iEloadHandle, int iEloadMode, int iEloadPercent, ControllerPort por = ControllerPort.PORT_1)
        {
            bool bRet = false;
            try
            {
                SetCommPort(por);
                bRet = m_C2Controller.ConfigureAutoTestMode_UserDefined(por, cable, datRle, powRle, supty, iPDOInd, dVoltage_mV, dCurrent_mA, iEloadHandle, iEloadMode, iEloadPercent);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Forwards the replace-message setup without selecting a port and logs any exception under
        /// SDF_DEBUG with a fixed method name.
        /// </summary>
        public bool ConfigReplaceMessage(bool setDefault, MsgType actualMsg, MsgType replaceMsg, BeltaRex.Type_of_Msg msgTypeAct, BeltaRex.Type_of_Msg msgTypeReplace)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = m_C2Controller.Config_Replace_Msgs(setDefault, actualMsg, replaceMsg, msgTypeAct, msgTypeReplace);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, "ConfigReplaceMessage" + ex);
            }
            return bRetVal;

        }

        /// <summary>
        /// Sets the replacement count on the controller without selecting a port, and returns false
        /// on exception.
        /// </summary>
        public bool ConfigReplaceMessageCount(int iCount)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = m_C2Controller.Config_Count_Replace_Msg(iCount);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, "ConfigReplaceMessageCount" + ex);
            }
            return bRetVal;

        }

        /// <summary>
        /// Builds one firmware message entry for the soft reset response. It marks the group as
        /// alternate-response, creates an entry with the given timer, lets the controller fill
        /// m_databuffer_PDC, then copies that buffer into the entry and appends it. The entry is
        /// appended even when the controller returns false.
        /// </summary>
        public bool ConfigureSoftResetResponse(int respMsgVal, int txTimerInMilliSec)
        {
            bool bRetVal = false;
            try
            {

                fwMsgGroup.cfgType = BeltaRex.FwMsgCfgType.FW_MSG_CFG_ALT_MSG_RESP;
                BeltaRex.FwMsgCfg fwMsgConfigSoftReset = new BeltaRex.FwMsgCfg(true, false);
                // The int-to-uint cast is unchecked, so a negative timer wraps around; for
                // example, -1 becomes 4294967295.
                fwMsgConfigSoftReset.TxTimer = (uint)txTimerInMilliSec;


                bRetVal = m_C2Controller.ConfigureSoftResetResponse(respMsgVal);
                // Copies whatever the controller left in its buffer, so this must stay after the
                // ConfigureSoftResetResponse call. If that call throws, no entry is added, but
                // cfgType has already changed.
                fwMsgConfigSoftReset.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(fwMsgConfigSoftReset);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRetVal;
        }

        public bool Configure_GlitchAfterAttach_Msg(int iGlitch_Duration, ControllerPort port = ControllerPort.PORT_1)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = m_C2Controller.Configure_GlitchAfterAttach_Msg(iGlitch_Duration,port);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Adds one or two entries to fwMsgGroup for a PD message replacement. It returns true
        /// unless an exception occurs, so the controller's own return values never affect the
        /// result.
        /// </summary>
        public bool ConfigureReplacePDMessageInGroup(bool setDefault, MsgType actualPdMsgType, MsgType replaceWithPdMsgType, BeltaRex.Type_of_Msg msgTypeOfActualPdMsgType, BeltaRex.Type_of_Msg msgTypeOfReplacePdMsgType, int txTimerInMilliSec)
        {
            bool bRetVal = true;
            try
            {
				// Turns off tester communication before the buffer-building calls. It is not
				// turned back on in this method.
				m_C2Controller.IsTesterCommEn =false;
                fwMsgGroup.cfgType = BeltaRex.FwMsgCfgType.FW_MSG_CFG_ALT_MSG_RESP;
                BeltaRex.FwMsgCfg fwMsgConfigSoftReset = new BeltaRex.FwMsgCfg(false, true);
                fwMsgConfigSoftReset.TxTimer = (uint)txTimerInMilliSec;

                // The return value is ignored. What matters is the m_databuffer_PDC contents,
                // which are copied right after this call.
                m_C2Controller.Config_Replace_Msgs(setDefault, actualPdMsgType, replaceWithPdMsgType, msgTypeOfActualPdMsgType, msgTypeOfReplacePdMsgType);

                fwMsgConfigSoftReset.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(fwMsgConfigSoftReset);

                // With setDefault true the group gets one entry. With false it also gets a second
                // entry, built from the buffer left by the count call below.
                if (!setDefault)
                {
                    BeltaRex.FwMsgCfg fwMsgConfigSoftResetDefault = new BeltaRex.FwMsgCfg(true, false);
                    fwMsgConfigSoftResetDefault.TxTimer = (uint)txTimerInMilliSec;

                    // The replacement count is fixed at 3 here, whatever the caller wants
                    // elsewhere.
                    m_C2Controller.Config_Count_Replace_Msg(3);


                    fwMsgConfigSoftResetDefault.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                    fwMsgGroup.msgList.Add(fwMsgConfigSoftResetDefault);
                }


            }
            catch (Exception ex)
            {
                // Any exception, including one after the first entry was appended, gives false,
                // and the group may already be partly filled.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRetVal;
        }


        /// <summary>
        /// Forwards the response value and SOP type to the controller and returns its result, or
        /// false on exception.
        /// </summary>
        public bool ConfigureSoftResetResponseForVDMMsg(int respMsgVal, SOP_TYPE sOP_TYPE, int txTimerInMilliSec)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = m_C2Controller.ConfigureSoftResetResponseForVDMMsg(respMsgVal,sOP_TYPE);
            }
            catch (Exception ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Sets which expected message triggers the configured message for the AMS interrupt, with
        /// an optional payload taken from MsgPayload. It returns true whenever the controller call
        /// does not throw.
        /// </summary>
        public bool Configure_Message_To_AMS_Interupt(bool setdefault, MsgType ExpectedMessage, MsgType ConfiguredMessage, BeltaRex.Type_of_Msg ExpectedMessageType, BeltaRex.Type_of_Msg ConfiguredMessageType, SOP_TYPE sopType = SOP_TYPE.SOP, bool interruptTxMsg = false, ControllerPort port = ControllerPort.PORT_1)
        {
            bool bRetVal = false;
            try
            {


                List<byte> payload  = null;
                int  payloadLength = 0;
                // When MsgPayload is empty, a zero length and a null payload are sent. Otherwise
                // the same list is passed along with its count. If MsgPayload is null, Count
                // throws and the method returns false.
                if (MsgPayload.Count != 0)
                {
                    payloadLength = MsgPayload.Count;
                    payload = MsgPayload;
                }

                m_C2Controller.Configure_Msg_To_Interupt_AMS(setdefault, ExpectedMessage, ConfiguredMessage, ExpectedMessageType, ConfiguredMessageType, payloadLength, payload, sopType, port, interruptTxMsg);
                bRetVal = true;

            }
            catch (Exception ex)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SDF_DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bRetVal;
        }
     

        /// <summary>
        /// Always selects PORT_1 before asking the controller for its configure-messages status. It
        /// returns OPERATION_SUCCESS or OPERATION_FAIL as an int depending on IsExecutionCompleted,
        /// and -1 only when an exception occurs.
        /// </summary>
        public int GetCommandExecutionStatus()
        {
            int iVal = -1;
            try
            {
                SetCommPort(ControllerPort.PORT_1);

                BeltaRex.FwConfigStatus fwConfigStatus = m_C2Controller.GetConfigureMsgsStatus(true);
                if (fwConfigStatus.IsExecutionCompleted)
                    iVal = (int)Error.OPERATION_SUCCESS;
                else
                    iVal = (int)Error.OPERATION_FAIL;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return iVal;
        }

       

        #region Plot_Measurement
        /// <summary>
        /// Looks up the host's real-time data at the given time, using the channel's integer value
        /// as the channel index. No exception handling is done here.
        /// </summary>
        public double GetMeasurementValue(MeasurementChannel channel, double dTimeInSeconds)
        {
            return FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)channel, dTimeInSeconds);
        }

        /// <summary>
        /// Pass-through to the host's real-time data manager for finding the clock tick where the
        /// channel crosses the threshold on the chosen edge.
        /// </summary>
        public long GetClockTickValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            return FWAppObj.FWHost.RTDataManager.GetClockTickForValue(channelNumber, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }
        /// <summary>
        /// Pass-through that returns the average over the window and fills minValue and maxValue.
        /// bWithAbs defaults to true.
        /// </summary>
        public double GetAverageValue(int channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            return FWAppObj.FWHost.RTDataManager.GetAverageValue(channelNumber, startTime, timeIntervalInSeconds, out minValue, out maxValue, bWithAbs);
        }

        #endregion
        #endregion

        #region LSADC
        /// <summary>
        /// Reads one LSADC channel by wrapping it in a one-element list. It returns -1 if the read
        /// throws or no returned entry matches the requested channel.
        /// </summary>
        public double GetPresentMeasurementValue(MeasurementChannel channel)
        {
            double retVal = -1;
            try
            {
                List<LSADC_Channel> channels = new List<LSADC_Channel>();
                channels.Add((LSADC_Channel)channel);

                List<LSADC_DataRead> lsadcDataRead = m_C2Controller.ReadLSADCregisters(channels);

                for (int i = 0; i < lsadcDataRead.Count; i++)
                {
                    // Every entry is scanned, so if the controller returns the channel more than
                    // once, the last match wins.
                    if (lsadcDataRead[i].m_Channel == channels[0])
                    {
                        retVal = lsadcDataRead[i].dValue;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts each MeasurementChannel to LSADC_Channel by value and returns the controller's
        /// list unchanged. It gives an empty list if anything throws.
        /// </summary>
        public List<LSADC_DataRead> GetPresentMeasurementValue(List<MeasurementChannel> channel)
        {
            List<LSADC_DataRead> dValue = new List<LSADC_DataRead>();
            try
            {
                List<LSADC_Channel> channels = new List<LSADC_Channel>();
                foreach (MeasurementChannel ch in channel)
                    channels.Add((LSADC_Channel)ch);

                dValue = m_C2Controller.ReadLSADCregisters(channels);




            }
            catch (Exception ex)
            {
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return dValue;
        }

        /// <summary>
        /// Reads all channels in m_PlotDisplayChannel and returns only their values, as a
        /// List&lt;double&gt; boxed as object, in the order the controller returned them. Building
        /// the channel list and the read itself are outside the try, so their exceptions reach the
        /// caller.
        /// </summary>
        public object GetPresentMeasurementValue()
        {
            List<LSADC_Channel> channels = new List<LSADC_Channel>();
            foreach (MeasurementChannel ch in m_PlotDisplayChannel)
                channels.Add((LSADC_Channel)ch);

            List<LSADC_DataRead> lsadcDataRead = m_C2Controller.ReadLSADCregisters(channels);

            List<double> d_vals = new List<double>();
            try
            {
                for (int i = 0; i < lsadcDataRead.Count; i++)
                {
                    d_vals.Add(lsadcDataRead[i].dValue);
                }
                return d_vals;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod()?.ToString() + ex);

                return d_vals;
            }


        }

        /// <summary>
        /// Reads the controller's static firmware version string and gives an empty string if that
        /// throws.
        /// </summary>
        public string GetFirmwareVersion()
        {
            string retVal = string.Empty;
            try
            {
                retVal = BeltaRex.PD_Controller.FwVersion;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod()?.ToString() + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Turns a parsed PD message into a SourceCapability. Each PDO is dispatched by its supply
        /// type to the fixed, variable, PPS or battery adder, and other types are skipped. Raw
        /// payload words and header and PDO name/value pairs are added afterwards. A null message
        /// gives null. Example: a fixed PDO followed by a PPS PDO calls AddFixedSupply and then
        /// AddPpsApdo, in list order.
        /// </summary>
        public NorveVo.SourceCapability GetSourceCapabilityFromPDMessageObject(PDMessage pdMsg, ControllerPort port = ControllerPort.PORT_1)
        {
            NorveVo.SourceCapability m_PDcapabilities = null;
            try
            {

                if (pdMsg is not null)
                {
                    m_PDcapabilities = new NorveVo.SourceCapability(false);
                    for (int i = 0; i < pdMsg.PdoList.Count; i++)
                    {
                        PDOElement pdoFromSourceType = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_SUPPLY_TYPE);
                        //  Set to "Fixed supply(Vmin = Vmax)"
                        if (pdoFromSourceType.ParamValue == (uint)Source_Type.FixedPowerSupply)
                        {
                            PDOElement PDOPosition = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PdoPosition);
                            PDOElement DualRoleData = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_DUAL_ROLE_DATA);
                            PDOElement DualRolePower = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_DUAL_ROLE_POWER);
                            PDOElement HigherCapability = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_HIGH_VOL_CAPABILITY);
                            PDOElement UnConstrainedPower = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_UNCONSTRAINED_POWER);
                            PDOElement USBCommunicationCapable = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_USB_COMMUNICATION_CAPABLE);
                            PDOElement DataRoleSwap = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_DATA_ROLE_SWAP);
                            PDOElement SupportedPRSwap = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_SUPPORTED_PR_SWAP);


                            // PDO flag fields become booleans by testing for nonzero. The peak
                            // current setting is always BOTH_SAME, and the final argument is
                            // always false.
                            m_PDcapabilities.AddFixedSupply(
                                                      PDOPosition.ParamValue,
                                                      PDOPosition.ParamValue,
                                                      DualRoleData.ParamValue != 0,
                                                      DualRolePower.ParamValue != 0,
                                                      HigherCapability.ParamValue != 0,
                                                      UnConstrainedPower.ParamValue != 0,
                                                      USBCommunicationCapable.ParamValue != 0,
                                                      DataRoleSwap.ParamValue != 0,
                                                      PeakCurrentCapability.BOTH_SAME,
                                                      false
                                                      );
                        }

                        //  Set to "Variable voltage supply (non-battery)"
                        else if (pdoFromSourceType.ParamValue == (uint)Source_Type.VariablePowerSupply)
                        {
                            PDOElement PDOPosition = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PdoPosition);
                            PDOElement VoltageTestMax = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MAX);
                            PDOElement VoltageTestMin = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MIN);

                            // Arguments go in the order maximum voltage, minimum voltage, then PDO
                            // position.
                            m_PDcapabilities.AddVariableSupply(VoltageTestMax.ParamValue, VoltageTestMin.ParamValue, PDOPosition.ParamValue);

                        }
                        //  Set to "Programmable Power Supply"
                        else if (pdoFromSourceType.ParamValue == (uint)Source_Type.ProgrammablePowerSupply)
                        {
                            PDOElement PDOPosition = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PdoPosition);
                            PDOElement VoltageTestMax = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MAX);
                            PDOElement VoltageTestMin = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MIN);
                            PDOElement PPS_PowerLimited = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_PPS_POWER_LIMITED);

                            // A nonzero PPS power-limited field is passed as true.
                            m_PDcapabilities.AddPpsApdo(VoltageTestMax.ParamValue, VoltageTestMin.ParamValue, PDOPosition.ParamValue, PPS_PowerLimited.ParamValue != 0);
                        }
                        // if Battery
                        else if (pdoFromSourceType.ParamValue == (uint)Source_Type.BatterySupply)
                        {
                            // The variable named PDOPosition holds the maximum voltage element
                            // here. AddBatterySupply gets maximum voltage, minimum voltage, then
                            // operational power, in that order.
                            PDOElement PDOPosition = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MAX);
                            PDOElement PDOParamValue = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_OPERATIONAL_POWER);
                            PDOElement PDOVoltageMin = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_VOL_MIN);
                            m_PDcapabilities.AddBatterySupply(PDOPosition.ParamValue, PDOVoltageMin.ParamValue, PDOParamValue.ParamValue);
                        }
                    }
                    // Raw payload words are added only after every PDO has been parsed. An
                    // exception anywhere logs only the stack trace and returns the partly filled
                    // object.
                    for (int i = 0; i < pdMsg.PayloadList.Count; i++)
                    {
                        m_PDcapabilities.AddPdoRawData(pdMsg.PayloadList[i]);
                    }

                    m_PDcapabilities.PDMessageHeaderNameValuePair(pdMsg);
                    m_PDcapabilities.PDMessagePDONameValuePair(pdMsg);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, ex.StackTrace);
            }
            return m_PDcapabilities;

        }


        /// <summary>
        /// Reports OPERATION_SUCCESS unless StreamerStatus is false, which gives OPERATION_FAIL. An
        /// exception while reading the status also leaves the success value in place.
        /// </summary>
        public int GetCaptureStatus()
        {
            int retVal = (int)Error.OPERATION_SUCCESS;

            try
            {
                if (!StreamerStatus)
                {
                    retVal = (int)Error.OPERATION_FAIL;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;

        }

        #endregion
    }
}
