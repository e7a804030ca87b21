/*
 * Drives USB Power Delivery test steps through a C2 controller: it reads advertised source
 * capabilities from captured CC-line messages, sends fixed and EPR request messages, and sets
 * electronic loads. The helper keeps a current port in _activePort, which starts at PortA. Most
 * request and load calls use that port, and the API entry methods pass it to SetCommPort before
 * acting. ConfigurePortInfo chains these pieces: it requests a PDO, loads it, moves to further
 * controller indices and ports to repeat the pattern, then switches each load off as it unwinds.
 * Every method except SetRa catches and logs exceptions, then returns a default result.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;

using SelvaDex;
using IxneRio;
using NorveVo;
using TestCaseHelper;
using USB_PDModule;
using Newtonsoft.Json;
using System.Reflection;

using C2APIScript.Model;

namespace C2APIScript.TBT_Scripts
{
    /// <summary>
    /// Holds only two pieces of state, the controller reference and the current port; every call
    /// acts on the controller directly and keeps no other record.
    /// </summary>
    internal class TBT_Config_Helper
    {
        /// <summary>
        /// Set once in the constructor and never checked for null. If it is null, each call throws
        /// inside its try block and only the log records it.
        /// </summary>
        public BrivatraC2Controller m_C2Controller;
        /// <summary>
        /// Changed by SetActivePort and by ConfigurePortInfo. Once ConfigurePortInfo finishes a
        /// loop iteration, it is left at PortA.
        /// </summary>
        ControllerPort _activePort = ControllerPort.PortA;
        /// <summary>
        /// The setter is private, so outside code changes the port only through SetActivePort.
        /// </summary>
        public ControllerPort ActivePort { get => _activePort; private set => _activePort = value; }

        public TBT_Config_Helper(BrivatraC2Controller c2Controller)
        {
            this.m_C2Controller = c2Controller;
            _activePort = ControllerPort.PortA;
        }

        /// <summary>
        /// Get list of ADC channels for C2 display channels
        /// </summary>
        /// <returns></returns>
        public List<MeasurementChannel> GetADCChannels()
        {
            // A new list is built on each call, so callers can modify it without affecting later
            // calls; the twelve channels always come in the same order.
            List<MeasurementChannel> AdcChannels = new List<MeasurementChannel>();
            try
            {
                AdcChannels.Add(MeasurementChannel.VBUS);
                AdcChannels.Add(MeasurementChannel.ISENSE);

                AdcChannels.Add(MeasurementChannel.VPin_Blk);
                AdcChannels.Add(MeasurementChannel.VClass_Blk);
                AdcChannels.Add(MeasurementChannel.VId1_Blk);
                AdcChannels.Add(MeasurementChannel.ADC5_Blk);
                AdcChannels.Add(MeasurementChannel.VClass1_Blk);
                AdcChannels.Add(MeasurementChannel.VPin1_Blk);

                AdcChannels.Add(MeasurementChannel.ADC4);
                AdcChannels.Add(MeasurementChannel.DP_Voltage);

                AdcChannels.Add(MeasurementChannel.IElink2);
                AdcChannels.Add(MeasurementChannel.IElink1);

            }
            catch (Exception ex)
            {
                // The log text is the method name joined to the exception's string form; whatever
                // was added before the failure is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        System.Reflection.MethodInfo.GetCurrentMethod().Name + ex);
            }

            return AdcChannels;
        }

        /// <summary>
        /// Control the E-load voltage and current
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="voltageInV"></param>
        /// <param name="currentInAmps"></param>
        public void ControlEload(EloadChannel channel, ControllerPort port = ControllerPort.PortA, double voltageInV = 0, double currentInAmps = 0, SwitchState switchOnOFF = SwitchState.OFF)
        {
            // Arguments are forwarded to SetEloadCurrent in a different order: voltage, current,
            // switch, channel, port. With all defaults the call asks for 0 V, 0 A and OFF on
            // PortA, not on ActivePort, so ControlEload(channel) alone switches PortA's load off.
            try
            {
                m_C2Controller.SetEloadCurrent(voltageInV, currentInAmps, switchOnOFF, channel, port);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Returns the decoded PDOs of the most recent Source_Capabilities message captured on the
        /// given port whose tester flag equals isTesterMsg. If no message matches, the result is an
        /// empty list, never null, so callers can loop over it without a check.
        /// </summary>
        public List<PsTestSelection> GetSourcePowerProfiles(ControllerPort port, bool isTesterMsg)
        {
            List<PsTestSelection> profiles = new List<PsTestSelection>();

            try
            {
                PDMessage RxMsg = null;
                switch (port)
                {
                    // Any port value other than PortB falls into this shared case and reads the
                    // PortA message list.
                    case ControllerPort.PortA:
                    default:
                        {
                            // Scanning runs from the newest entry back, so the latest match wins.
                            // If entries 3 and 7 both match, entry 7 is used and the loop stops
                            // there.
                            for (int j = m_C2Controller.m_C2DataCenter.GetCCLineMsg.Count - 1; j >= 0; j--)
                            {
                                var value = m_C2Controller.m_C2DataCenter.GetCCLineMsg[j];
                                if (value.msgType == MsgType.PD_DATA_SRC_Capabilities && value.IsTesterMsg == isTesterMsg)
                                {
                                    RxMsg = value;
                                    break;
                                }
                            }

                            if (RxMsg != null)
                            {
                                profiles = ModuleHelper.GetOnlyPDOs(RxMsg);
                            }
                            break;
                        }

                    // Same search as the PortA case, but over the separate PortB capture list.
                    case ControllerPort.PortB:
                        {
                            for (int j = m_C2Controller.m_C2DataCenter.GetCCLineMsg_PortB.Count - 1; j >= 0; j--)
                            {
                                var value = m_C2Controller.m_C2DataCenter.GetCCLineMsg_PortB[j];
                                if (value.msgType == MsgType.PD_DATA_SRC_Capabilities && value.IsTesterMsg == isTesterMsg)
                                {
                                    RxMsg = value;
                                    break;
                                }
                            }

                            if (RxMsg != null)
                            {
                                profiles = ModuleHelper.GetOnlyPDOs(RxMsg);
                            }
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }

            return profiles;

        }

        /// <summary>
        /// Picks one PDO by zero-based index. It returns null when the list is null or the index is
        /// at or past Count; with three PDOs, index 3 gives null. A negative index passes the
        /// check, throws, is logged, and also yields null.
        /// </summary>
        public PsTestSelection GetSourcePowerProfile(List<PsTestSelection> srcpwrProfiles, int iPdoIndex)
        {
            PsTestSelection pdoSelectedOption = null;

            try
            {
                if (srcpwrProfiles != null && srcpwrProfiles.Count > iPdoIndex)
                {
                    pdoSelectedOption = srcpwrProfiles[iPdoIndex];
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
            return pdoSelectedOption;
        }

        /// <summary>
        /// Both currents are in 10 mA units, so 300 means 3 A, and ObjPosition is the one-based PDO
        /// position. The result only reports whether the request data object could be added to the
        /// message.
        /// </summary>
        public bool ConfigureAndSendFixedRequestMsg(ControllerPort port, uint maxOperatingCurrent_10mA_Unit, uint operatingCurrent_10mA_Unit, uint ObjPosition = 1, bool UnchkExtendedMsgSupport = false,
                                                    bool NoUsbSuspended = false, bool UsbCommCapable = false, bool CapMismatch = false
                                                    , bool GiveBack_Flag = false, bool EprModeCapable = false)
        {
            bool isSuccess = false;
            try
            {
                RequestMessage message = new RequestMessage(false);
                isSuccess = message.AddFixedVariableRequestDataObj(maxOperatingCurrent_10mA_Unit, operatingCurrent_10mA_Unit, ObjPosition, UnchkExtendedMsgSupport,
                                                                                            NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag, EprModeCapable);
                // The message is sent whatever AddFixedVariableRequestDataObj returned; only the
                // return value reports that result.
                m_C2Controller.SendPdoRequestMessage(message, port);
                // A fixed wait after sending, so the caller's next step, such as switching the
                // load on, only starts once it has passed.
                m_C2Controller.WaitFor(2000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns Send_EPRRequest's result, then waits 8000 before returning, compared with 2000
        /// after a fixed request.
        /// </summary>
        public bool EPRRequest(PDMessage eprSrcCap, int index)
        {
            bool isSuccess = false;
            try
            {
                isSuccess = m_C2Controller.Send_EPRRequest(eprSrcCap, index);
                m_C2Controller.WaitFor(8000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Unlike the request methods, it returns straight after sending, with no wait.
        /// </summary>
        public void SendEPRExit()
        {
            try
            {
                m_C2Controller.SendEPRExitMessage();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.ReleaseMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Changes only the helper's field and does not call SetCommPort. The API methods below
        /// pass this port to SetCommPort on each call.
        /// </summary>
        public void SetActivePort(ControllerPort activePort)
        {
            try
            {
                _activePort = activePort;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// The Source_Capabilities list read right after the PortA attach comes from whatever
        /// ActivePort is on entry, while the attach itself is always on PortA. For each PDO of at
        /// least 3 A, it requests and loads that PDO. It then re-reads the first PDO and, when it
        /// has at least 1.5 A, repeats request and load on controller index 1 PortA, then index 1
        /// PortB. Each nesting level turns its load off as it unwinds.
        /// </summary>
        public void ConfigurePortInfo()
        {
            try
            {
                //Port A
                int m_OriIndex = 0;
                // Index 0 is used for the first stage and index 1 for the nested stages; these are
                // the only values passed to SetControllerIndex.
                int m_DutIndex = 1;
                m_C2Controller.Attach(ControllerPort.PortA);
                m_C2Controller.WaitFor(2000);
                m_C2Controller.Control_ADC_Read(true);
                m_C2Controller.StartReadingStreamerData(m_OriIndex);
                // GetSourcePowerProfiles reads only messages already captured, so this wait comes
                // between starting the streamer read and reading the list.
                m_C2Controller.WaitFor(10000);
                List<PsTestSelection> ORI_SRCCAP_Msgs = GetSourcePowerProfiles(ActivePort, false);
                // Cleared only at the end of a qualifying PDO's block, so PDOs under 3 A do not
                // use up the first-pass attaches.
                bool isFirstPass = true;
                // The count comes from the list read before the loop and is not refreshed by the
                // later reads inside it.
                for (int j = 0; j < ORI_SRCCAP_Msgs.Count; j++)
                {
                    PsTestSelection pdo = GetSourcePowerProfile(ORI_SRCCAP_Msgs, j);
                    // Only PDOs of 3 A or more enter this block. A 5 V 2 A PDO is skipped, but the
                    // tail cleanup still switches index 0's PortA load off for it.
                    if (pdo != null && pdo.Current >= 3)
                    {
                        // Current is scaled to 10 mA units and rounded, so 3.0 A gives 300 and
                        // 3.25 A gives 325. The object position is one-based, so PDO index 2 is
                        // requested as position 3.
                        ConfigureAndSendFixedRequestMsg(ActivePort, (uint)Math.Round(pdo.Current * 100), (uint)Math.Round(pdo.Current * 100), (uint)(j + 1), UnchkExtendedMsgSupport: false,
                               NoUsbSuspended: false, UsbCommCapable: false, CapMismatch: false, GiveBack_Flag: false, EprModeCapable: false);
                        // Voltage is cast to uint and truncated before the e-load is set, so 5.0 V
                        // becomes 5 V; the current is set as advertised.
                        ControlEload(EloadChannel.Channel1, ActivePort, (uint)pdo.Voltage, pdo.Current, SwitchState.ON);
                        // Attach and the settle wait happen only on the first qualifying pass.
                        // Later PDOs reuse the existing attachment.
                        if (isFirstPass)
                        {
                            m_C2Controller.Attach(ActivePort);
                            m_C2Controller.WaitFor(5000);
                        }

                        // Re-reads the capabilities on the same port and always takes the first
                        // PDO, which is requested as position 1 if it offers at least 1.5 A.
                        List<PsTestSelection> ORI_ACK_SRCCAP_Msgs = GetSourcePowerProfiles(ActivePort, false);
                        PsTestSelection pdoSelectedOption2 = GetSourcePowerProfile(ORI_ACK_SRCCAP_Msgs, 0);
                        if (pdoSelectedOption2 != null && pdoSelectedOption2.Current >= 1.5)
                        {
                            ConfigureAndSendFixedRequestMsg(ActivePort, (uint)Math.Round(pdoSelectedOption2.Current * 100), (uint)Math.Round(pdoSelectedOption2.Current * 100), 1, UnchkExtendedMsgSupport: false,
                                    NoUsbSuspended: false, UsbCommCapable: false, CapMismatch: false, GiveBack_Flag: false, EprModeCapable: false);
                            ControlEload(EloadChannel.Channel1, ActivePort, (uint)pdoSelectedOption2.Voltage, pdoSelectedOption2.Current, SwitchState.ON);
                            // ADC reading is stopped before decoding is polled. The polling
                            // repeats every 500 until CheckDecodingStatus is true, and the method
                            // does not go on until then.
                            m_C2Controller.Control_ADC_Read(false);
                            m_C2Controller.WaitFor(2000);
                            while (!m_C2Controller.CheckDecodingStatus())
                                m_C2Controller.WaitFor(500);

                            // Moves to controller index 1 on PortA. Every later request and load
                            // call in this block uses that index and port.
                            m_C2Controller.SetControllerIndex(m_DutIndex);
                            SetActivePort(ControllerPort.PortA);

                            if (isFirstPass)
                            {
                                m_C2Controller.Attach(ActivePort);
                                m_C2Controller.WaitFor(2000);
                                // ADC reading is turned back on only on the first pass. On later
                                // passes it stays off from the earlier Control_ADC_Read(false) for
                                // the rest of this stage.
                                m_C2Controller.Control_ADC_Read(true);
                                m_C2Controller.WaitFor(10000);
                            }
                            // Same pattern as the previous level: the first PDO is requested at
                            // position 1 and loaded if it offers at least 1.5 A.
                            List<PsTestSelection> DUT_UPD_SRCCAP_Msgs = GetSourcePowerProfiles(ActivePort, false);
                            PsTestSelection pdoSelectedOption3 = GetSourcePowerProfile(DUT_UPD_SRCCAP_Msgs, 0);
                            if (pdoSelectedOption3 != null && pdoSelectedOption3.Current >= 1.5)
                            {
                                ConfigureAndSendFixedRequestMsg(ActivePort, (uint)Math.Round(pdoSelectedOption3.Current * 100), (uint)Math.Round(pdoSelectedOption3.Current * 100), 1, UnchkExtendedMsgSupport: false,
                                     NoUsbSuspended: false, UsbCommCapable: false, CapMismatch: false, GiveBack_Flag: false, EprModeCapable: false);
                                ControlEload(EloadChannel.Channel1, ActivePort, (uint)pdoSelectedOption3.Voltage, pdoSelectedOption3.Current, SwitchState.ON);
                                // The last nested stage runs on PortB of controller index 1.
                                SetActivePort(ControllerPort.PortB);
                                if (isFirstPass)
                                {
                                    m_C2Controller.Attach(ActivePort);
                                    m_C2Controller.WaitFor(2000);
                                }
                                List<PsTestSelection> DUT_PORTB_SRCCAP_Msgs = GetSourcePowerProfiles(ActivePort, false);
                                PsTestSelection pdoSelectedOption4 = GetSourcePowerProfile(DUT_PORTB_SRCCAP_Msgs, 0);
                                if (pdoSelectedOption4 != null && pdoSelectedOption4.Current >= 1.5)
                                {
                                    ConfigureAndSendFixedRequestMsg(ActivePort, (uint)Math.Round(pdoSelectedOption4.Current * 100), (uint)Math.Round(pdoSelectedOption4.Current * 100), 1, UnchkExtendedMsgSupport: false,
                                             NoUsbSuspended: false, UsbCommCapable: false, CapMismatch: false, GiveBack_Flag: false, EprModeCapable: false);

                                    ControlEload(EloadChannel.Channel1, ActivePort, (uint)pdoSelectedOption4.Voltage, pdoSelectedOption4.Current, SwitchState.ON);
                                    // The load stays on for one wait, then is switched off before
                                    // the ADC reading stops.
                                    m_C2Controller.WaitFor(2000);

                                    ControlEload(EloadChannel.Channel1, ActivePort, 0, 0, SwitchState.OFF);
                                }

                                // Turns ADC reading off and waits, then switches PortA's load off
                                // before going back up a level.
                                m_C2Controller.Control_ADC_Read(false);
                                m_C2Controller.WaitFor(10000);

                                SetActivePort(ControllerPort.PortA);
                                ControlEload(EloadChannel.Channel1, ActivePort, 0, 0, SwitchState.OFF);
                            }
                            // Unwinding starts here: index 1 PortB is switched off even when its
                            // nested request was skipped for being under 1.5 A.
                            m_C2Controller.SetControllerIndex(m_DutIndex);
                            SetActivePort(ControllerPort.PortB);
                            ControlEload(EloadChannel.Channel1, ActivePort, 0, 0, SwitchState.OFF);
                        }
                        // The load on index 0 PortB is switched off as this qualifying PDO's block
                        // ends.
                        m_C2Controller.SetControllerIndex(m_OriIndex);
                        SetActivePort(ControllerPort.PortB);
                        ControlEload(EloadChannel.Channel1, ActivePort, 0, 0, SwitchState.OFF);
                        isFirstPass = false;
                    }
                    // Runs for every PDO, qualifying or not, and leaves the controller on index 0
                    // with ActivePort at PortA and its load off.
                    m_C2Controller.SetControllerIndex(m_OriIndex);
                    SetActivePort(ControllerPort.PortA);
                    ControlEload(EloadChannel.Channel1, ActivePort, 0, 0, SwitchState.OFF);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// With the load enabled, it sends a fixed request and configures loads from the model, and
        /// it returns true whatever the request returned. With the load disabled, it configures the
        /// loads as disabled and returns false. In that case an API application passes a null
        /// config list, and other application types pass the model's list.
        /// </summary>
        public bool Config_And_Execute_Request_Api(Tbt_Config_Model configInfo)
        {
            bool isSuccess = false;
            try
            {
                // The comm port comes from the field on each call, so SetActivePort has to be
                // called before this method to target PortB.
                m_C2Controller.SetCommPort(this._activePort);
                if (configInfo.IsEnabledEload)
                {
                    // The current is cast, not rounded as in ConfigurePortInfo, so the fraction is
                    // cut off: 2.999 A gives 299.9, which becomes 299.
                    ConfigureAndSendFixedRequestMsg(this.ActivePort, (uint)(configInfo.VBUSCurrent * 100), (uint)(configInfo.VBUSCurrent * 100), (uint)configInfo.ObjPosition);
                    ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                    isSuccess = true;
                }
                else
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.APIApplication)
                    {
                        ConfigEload(configInfo.IsEnabledEload, null);
                    }
                    else
                    {
                        ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Same branching as Config_And_Execute_Request_Api, but it sends an EPR request built from
        /// eprSrcCap and index. It returns true whenever the load is enabled, even if EPRRequest
        /// reports failure.
        /// </summary>
        public bool Config_And_Execute_EPRRequest_Api(Tbt_Config_Model configInfo, PDMessage eprSrcCap, int index)
        {
            bool isSuccess = false;
            try
            {
                m_C2Controller.SetCommPort(this._activePort);
                if (configInfo.IsEnabledEload)
                {
                    EPRRequest(eprSrcCap, index);
                    ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                    isSuccess = true;
                }
                else
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.APIApplication)
                    {
                        ConfigEload(configInfo.IsEnabledEload, null);
                    }
                    else
                    {
                        ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Sends only the fixed request and returns whether its data object was added. A null model
        /// returns false without sending anything, although the comm port has already been set.
        /// </summary>
        public bool Execute_Request_Api(Tbt_Config_Model configInfo)
        {
            bool isSuccess = false;
            try
            {
                m_C2Controller.SetCommPort(this._activePort);
                if (configInfo != null)
                {
                    // The current is truncated by the cast in the same way as in
                    // Config_And_Execute_Request_Api.
                    isSuccess = ConfigureAndSendFixedRequestMsg(this.ActivePort, (uint)(configInfo.VBUSCurrent * 100), (uint)(configInfo.VBUSCurrent * 100), (uint)configInfo.ObjPosition);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Load configuration alone: it uses the same null-list rule for disabled loads in an API
        /// application as the request methods, and the model's list otherwise.
        /// </summary>
        public void Config_Eload_Api(Tbt_Config_Model configInfo)
        {
            try
            {
                m_C2Controller.SetCommPort(this._activePort);
                if (configInfo.IsEnabledEload)
                {
                    ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                }
                else
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.APIApplication)
                    {
                        ConfigEload(configInfo.IsEnabledEload, null);
                    }
                    else
                    {
                        ConfigEload(configInfo.IsEnabledEload, configInfo.E_Load_Config);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Hands both values to the controller's C2_API_Controller. A null list reaches it
        /// unchanged from the disabled-load branches above.
        /// </summary>
        public void ConfigEload(bool isEnableLoad, List<EloadConfig> eloadConfigs)
        {
            try
            {
                m_C2Controller.C2_API_Controller.ConfigEload(isEnableLoad, eloadConfigs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Builds four fixed PDOs, each 3 A, at 5, 9, 15 and 20 V, with MinVoltage equal to
        /// Voltage. Only the first entry is constructed with true as its second argument.
        /// </summary>
        public List<PsTestSelection> Get_DummyPowerProfile(int pdoCnt)
        {
            List<PsTestSelection> profiles = new List<PsTestSelection>();

            try
            {
                PsTestSelection srcCap = null;
                // All four entries are 3.0 A, so each one meets the 3 A threshold used by
                // ConfigurePortInfo.
                for (int j = 0; j < 4; j++)
                {
                    if (j == 0)
                    {
                        srcCap = new PsTestSelection(j, true);
                        srcCap.Current = 3.0;
                        srcCap.supplytype = PowerSupplyType.Fixed;
                        srcCap.Voltage = 5.0;
                        srcCap.MinVoltage = srcCap.Voltage;
                    }
                    else
                    {
                        srcCap = new PsTestSelection(j, false);
                        srcCap.Current = 3.0;
                        srcCap.supplytype = PowerSupplyType.Fixed;
                        if (j == 1)
                        {
                            srcCap.Voltage = 9.0;
                            srcCap.MinVoltage = srcCap.Voltage;
                        }
                        else if (j == 2)
                        {
                            srcCap.Voltage = 15.0;
                            srcCap.MinVoltage = srcCap.Voltage;
                        }
                        else if (j == 3)
                        {
                            srcCap.Voltage = 20.0;
                            srcCap.MinVoltage = srcCap.Voltage;
                        }

                    }
                    profiles.Add(srcCap);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }

            return profiles;
        }

        /// <summary>
        /// Acts on ActivePort. It has no try block, so unlike the other methods, any exception
        /// reaches the caller.
        /// </summary>
        public void SetRa(bool isCCLineFlip)
        {
            if (isCCLineFlip)
            {
                //CC2 has RA
                m_C2Controller.Control_Ra(ControllerConfigEnum.Set_Ra_CC2, this.ActivePort);
            }
            else
            {
                //CC1 has RA
                m_C2Controller.Control_Ra(ControllerConfigEnum.Set_Ra_CC1, this.ActivePort);
            }
        }

        /// <summary>
        /// Get Vconn power
        /// </summary>
        /// <param name="isPortA"></param>
        /// <param name="isCClineFlip"></param>
        /// <returns></returns>
        public double GetVconnPower(bool isPortA, bool isCClineFlip)
        {
            // Returned as-is if the lookup below throws. Otherwise it is replaced by the stored
            // value for the chosen port: the plain Vconn field when not flipped, the CC1 field
            // when flipped. The table is indexed by FWHost.Controller_Index, not by the helper's
            // controller index, and the port comes from isPortA rather than ActivePort.
            double vconnVlt = 1.5;

            try
            {
                if (isPortA)
                {
                    vconnVlt = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconn;
                    if (isCClineFlip)
                        vconnVlt = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortAVconnCC1;
                }
                else
                {
                    vconnVlt = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn;
                    if (isCClineFlip)
                        vconnVlt = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.DebugMode,
                        MethodInfo.GetCurrentMethod().Name + ex);
            }

            return vconnVlt;
        }

    }
}
