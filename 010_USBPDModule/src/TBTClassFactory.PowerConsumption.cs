/*
 * Runs Thunderbolt USB PD power tests against a device under test through a PD tester and records
 * the outcome on each test's result object. Each public test either simulates a PD contract or
 * starts a capture service on the tester. It then sends messages or source capabilities, reads
 * captured CC-line messages back through objComm's helper, and adds sub-results. The host-charging
 * test is split into a configure step and a validate step that receive the same voltage and
 * current lists. The objComm, objtester and m_multiPortHelper fields are shared by all methods, so
 * a capture started by one test is closed with Stop_Service before the next test begins.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Net.Http.Headers;
using Brivatra.Core.FilesManager;
using DPAuxDecoder;
using static BeltaRex.PD_Controller;
using Flir.Atlas.Image;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using NorveVo;
using PelvoTec;
using AppFrameWork.WebAppModels;
using System.Management;
using System.IO.Compression;
using Brivatra.Report.SignLib;
using System.Xml.Serialization;

namespace USB_PDModule
{
    /// <summary>
    /// Class for TBT2.0.
    /// </summary>

    #region USB_PDModule Framework
    public partial class TBTClassFactory
    {
        /// <summary>
        /// This Method is for TBT 2.8
        /// TBT 2.8 Power Consumption for Bus Powered Devices Configure and Validate
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        #region TBT_2_8_Power_Consumption_for_Bus_Powered_Devices

        public bool TBT_5_8_Power_Consumption_for_Bus_Powered_Devices(TestCaseDetails testObj)   //TBT 2.8 Power Consumption for Bus Powered Devices
        {
            bool blnRetVal = false;
            try
            {
                #region Test Configuration Variables
                // These are the ADC channels sampled alongside the CC traffic: the 5 V rail and
                // port-C VBUS. They are passed to SimulatePDContract so the measurements come from
                // the same capture as the messages.
                List<LSADC_Channel> listADCChannel = new List<LSADC_Channel>() { LSADC_Channel.VCC_5, LSADC_Channel.VBUS_PORT_C };

                #endregion Test Configuration Variables

                #region Configure DUT

                // Sets up a contract under the USB4 power-burst controller configuration, with Rp
                // set to the 1.5 A level and a source cap that carries all profiles. The trailing
                // positional flags are passed through to SimulatePDContract as they are. Whether
                // the DUT attached is checked separately below.
                ReturnStatus returnStatus = objComm.SimulatePDContract(ControllerConfigEnum.USB4_PowerBurst, RpValue.One_A_5, msgCfgGrp: null, new Configure_PDC(MsgType.SOURCE_CAP_ALL_PROFILE), testObj.DisplayName, true,
                                listADCChannel, true, 2, 8, false,
                                false, true, false, false, true, true);
                // The 10 s pause lets the contract settle before the attach check reads the DUT
                // state.
                objComm.WaitFor(10000);
                // If attach fails, the service is stopped here because the early return skips the
                // Stop_Service call after the catch block. No sub-results are added in that case.
                if (m_multiPortHelper.Validate_DUT_Attach(testObj.TestResultObject) == false)
                {
                    objComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                #endregion Configure DUT
                int statusMsgCntBefore = objComm.GetMsgCount(1);
                #region Send Reset
                // Builds a single Soft_Reset on SOP and puts it in a non-blocking group. The group
                // is loaded into the tester before the controller is switched to Send_Message, so
                // that Send_Message has the reset queued to transmit.
                FwMsgCfg msgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgCfg.UpdateHeader(MsgType.SOFT_RESET, 1, 0, false);
                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.MSG_NON_BLOCKING;
                fwMsgGrp.msgList.Add(msgCfg);
                objtester.ConfigGroupMsgs(fwMsgGrp);
                objtester.SetControllerConfiguration(ControllerConfigEnum.Send_Message);//send back to back simple msg cfg

                // The 8 s wait gives the DUT time to react to the reset before the captured
                // CC-line messages are searched.
                objComm.WaitFor(8000);
                #endregion Send Reset

                #region Get Source_cap message
                // Two sequence descriptors, one for the Soft_Reset and one for the
                // Source_Capabilities, are passed to Get_PDMessage. It returns the matching SOP
                // message, or null when none is found.
                ValidateMsgSeq cableRsltRx_msgSeq = new ValidateMsgSeq(MsgType.SOFT_RESET, true);
                ValidateMsgSeq devicePolicy_msgSeq = new ValidateMsgSeq(MsgType.SOURCE_CAP, false);
                PDMessage mes = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, devicePolicy_msgSeq, SOP_TYPE.SOP, cableRsltRx_msgSeq);

                #endregion Get Source_cap message

                // When no message is found, nothing is added to the result object and control
                // falls through to Stop_Service with blnRetVal still false.
                if (mes is not null)
                {
                    // Extracts the PDO entries from the captured message. Each entry supplies a
                    // voltage, a current and a supply type.
                    List<PsTestSelection> pdos = ModuleHelper.GetOnlyPDOs(mes, false, true);
                    List<PowerProfile> profiles = new List<PowerProfile>();
                    double maxCurrerntFromSource = 0;
                    for (int i = 0; i < pdos.Count; i++)
                    {
                        maxCurrerntFromSource = Math.Max(maxCurrerntFromSource, pdos[i].Current);// always get max
                        // Each PDO becomes a PowerProfile with the same voltage, current and
                        // supply type. The zeros and ProgrammablePowerSupplyType.None leave the
                        // programmable-supply fields unset. For example, a 9 V / 3 A entry becomes
                        // PowerProfile(9, 3, false, type, 0, None, 0).
                        PowerProfile p = new PowerProfile(pdos[i].Voltage, pdos[i].Current, false, pdos[i].supplytype, 0, ProgrammablePowerSupplyType.None, 0);
                        profiles.Add(p);
                    }
                    #region Configure Source
                    // The tester advertises the profiles rebuilt from the capture as its own
                    // source capabilities before the three load runs. The numeric arguments are
                    // passed as they are.
                    objtester.SetSourceCapabilities(profiles, 5.00, 0.1, 5.00, 2, 5, 3);
                    #endregion Configure Source
                    #region Test Sequence 1
                    PDTestResult result1 = new PDTestResult(testObj.DisplayName + "_1", "");
                    // Three sub-tests named DisplayName_1, _2 and _3 each call
                    // Power_ConsumptionTestcase with the current of the first profile and the
                    // values 4.00, 4.75 and 5.50 in turn. If the PDO list is empty, profiles[0]
                    // throws and execution jumps to the catch block, so no sub-results are added.
                    Power_ConsumptionTestcase(result1, 4.00, profiles[0].Current);
                    testObj.TestResultObject.AddTest(result1);
                    #endregion Test Sequence 1
                    #region Test Sequence 2
                    PDTestResult result2 = new PDTestResult(testObj.DisplayName + "_2", "");
                    Power_ConsumptionTestcase(result2, 4.75, profiles[0].Current);
                    testObj.TestResultObject.AddTest(result2);
                    #endregion Test Sequence 2
                    #region Test Sequence 3
                    PDTestResult result3 = new PDTestResult(testObj.DisplayName + "_3", "");
                    Power_ConsumptionTestcase(result3, 5.50, profiles[0].Current);
                    testObj.TestResultObject.AddTest(result3);
                    #endregion Test Sequence 3
                }
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                // The exception is logged with the method name; the return value stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_8_Power_Consumption_for_Bus_Powered_Devices()" + ex, 0);
            }
            // This call sits after the try/catch, so the service is stopped both after normal
            // completion and after an exception.
            objComm.Stop_Service(testObj.DisplayName, true, testObj);
            return blnRetVal;
        }
        #endregion

        /// <summary>
        /// Host Charging Power consumption Test Configure and Validate
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>

        public bool TBT_2_10_Host_Charging_Power_consumption_Test(TestCaseHelper.TestCaseDetails testObj)
        {
            bool blnRetVal = false;
            try
            {
                #region Test Configuration Variables
                // These are the PDO voltages offered to the DUT. The loop in TBT_2_10_Configure
                // starts at index 1, so the 5 in slot 0 is never added there.
                List<int> srcPdoVoltage = new List<int> { 5, 9, 12, 15, 20 };
                // There are two current choices. Index 0 (3) is used for every voltage except 20,
                // which takes index 1 (5). So 9, 12 and 15 get 3, and 20 gets 5.
                List<int> srcPdoCurrent = new List<int> { 3, 5 };
                #endregion Test Configuration Variables
                // The configure step returns testres1 through its out parameter. testres1 and the
                // same two lists then go to TBT_2_10_Validate, so any change to the lists affects
                // both steps.
                TBT_2_10_Configure(testObj, srcPdoVoltage, srcPdoCurrent, out PDTestResult testres1);
                TBT_2_10_Validate(testObj, testres1, srcPdoVoltage, srcPdoCurrent);
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_2_10_Host_Charging_Power_consumption_Test()" + ex, 0);
            }
            // Stop_Service comes after the catch block, so the capture opened inside
            // TBT_2_10_Configure is closed even if either step throws.
            objComm.Stop_Service(testObj.DisplayName, true, testObj);
            return blnRetVal;
        }

        #region TBT_2_10_Host_Charging_Power_consumption_Test

        /// <summary>
        /// Configures over-current protection, sets up a contract with operating current 3 and
        /// sends a soft reset. It then grows objComm.Src_PDOs by one profile per pass and re-sends
        /// the accumulated list while the DUT is still attached. Each pass ends with a 15 s wait.
        /// Src_PDOs is cleared at the end of the try block.
        /// </summary>
        private void TBT_2_10_Configure(TestCaseDetails testObj, List<int> srcPdoVoltage, List<int> srcPdoCurrent, out PDTestResult testres1)  //TBT 2.10  TBT Device Host Charging Power Consumption Test
        {
            // testres1 is assigned before the try block because an out parameter must be set on
            // every path, including when the catch block runs.
            testres1 = new PDTestResult(testObj.DisplayName, "");
            try
            {
                List<LSADC_Channel> listADCChannel = new List<LSADC_Channel>() { LSADC_Channel.VCC_5, LSADC_Channel.VBUS_PORT_C };
                // Over-current protection is armed with the 5.5 limit before the contract is set
                // up, so it is already active when the higher-current profiles are offered.
                objComm.objTester.SetOverCurrentProtection(true, true, 5.5);
                Configure_PDC configure_PDC = new Configure_PDC(MsgType.SOURCE_CAP_ALL_PROFILE);
                // An operating current of 3 matches srcPdoCurrent[0], the current used for every
                // voltage below 20.
                configure_PDC.OperCurrent = 3;
                ReturnStatus returnStatus = objComm.SimulatePDContract(ControllerConfigEnum.USB4_PowerBurst, RpValue.One_A_5, msgCfgGrp: null, configure_PDC, testObj.DisplayName, true,
                                 listADCChannel, true, 2, 8, false,
                                 false, true, false, false, true, true);
                objComm.WaitFor(5000);
                // The soft reset is sent through SendCommand after a 5 s settle, rather than
                // through a message group as in the bus-powered test.
                objComm.objTester.SendCommand(new PDCommandParameter(MsgType.SOFT_RESET));

                // Trace of the loop: i=1 adds 9/3, i=2 adds 12/3, i=3 adds 15/3 and i=4 adds 20/5.
                // Each send carries everything accumulated in Src_PDOs so far, so the last send
                // holds four new profiles. The four passes take at least 60 s in waits.
                for (int i = 1; i < srcPdoVoltage.Count; i++)
                {
                    int k = 0;
                    // k selects the current: 0 (value 3) by default and 1 (value 5) only for 20 V.
                    // A voltage list without 20 never uses the second current.
                    if (srcPdoVoltage[i] == 20)
                    {
                        k = 1;
                    }
                    PowerProfile p = new PowerProfile(srcPdoVoltage[i], srcPdoCurrent[k], true, PowerSupplyType.Chargeable, 0, ProgrammablePowerSupplyType.None, 0);
                    objComm.Src_PDOs.Add(p);
                    // If attach fails on a pass, the profile is still appended and the 15 s wait
                    // still runs. Only the send is skipped, so a later send includes the profiles
                    // added during the failed pass.
                    if (m_multiPortHelper.Validate_DUT_Attach(testObj.TestResultObject))
                    {
                        int statusMsgCntBefore = objComm.GetMsgCount(1);

                        // A timestamp assertion is placed in the message list just before the
                        // source capabilities go out.
                        objtester.InsertAssertionMessageListTimestamp(1, 1);
                        objtester.SendSourceCapabilities(objComm.Src_PDOs);
                    }

                    objComm.WaitFor(15000);
                }
                // Clearing keeps profiles from leaking into a later test that uses
                // objComm.Src_PDOs. An exception inside the loop skips this line.
                objComm.Src_PDOs.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> Power_ConsumptionTestcase()" + ex, 0);
            }
        }


        #endregion




        /// <summary>
        /// This Method is for TBT 2.11
        /// TBT2.11_Min_PDO_Check 
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TBT_4_2_Minimun_PDO_Check(TestCaseHelper.TestCaseDetails testObj)
        {
            bool blnRetVal = false;
            try
            {
                #region Device based execution
                // The test runs only when the configured device type is Device_4x and the test
                // enum converts to 463. Host_2x with 463 is marked SKIP below, and any other
                // combination leaves the result object untouched.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device_4x && Convert.ToInt32(testObj.TestCaseEnum) == 463)
                {
                    string message = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                    // The operator is asked to connect the DUT as shown in the port image. Only a
                    // Yes reply continues; any other reply logs, marks SKIP and records the cancel
                    // text.
                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage($"Please connect {OriginType.None.DeclaredName()} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", message, ModuleHelper.AppName, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.No, 400, 0, "", false, null, false, null, null, null);
                    if (response.ResponseButton == ResponseButton.Yes)
                    {
                        // Four-port rigs go to the shared four-port routine. Single and dual-port
                        // rigs are set up inline and run the multi-port PDO check.
                        if (ModuleHelper.TbtPortNo == PortCount.Four)
                        {
                            TBT_Power_Capacity_Host_And_Device_Four_Port_Execution(testObj);
                        }
                        else
                        {
                            #region Thunderbolt DUT & Port Initialization
                            // The upstream port is set up as the T4 agile port under
                            // SetPort_Communication(true). On dual-port rigs the downstream T3
                            // setup runs under false, then the setting goes back to true before
                            // the capture starts. The 1 s waits separate the controller
                            // configuration changes.
                            SetPort_Communication(true);
                            objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Up_Stream_T4_AgilePort);
                            objComm.WaitFor(1000);
                            if (ModuleHelper.TbtPortNo == PortCount.Dual)
                            {
                                SetPort_Communication(false);
                                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Down_Stream_T3_AgilePort);
                                objComm.WaitFor(1000);
                            }
                            SetSinkCapConfiguration();
                            // The sampling ratio is set before Start_Service so that it applies to
                            // this capture.
                            objComm.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100u, false, 100u);
                            SetPort_Communication(true);
                            #endregion Thunderbolt DUT & Port Initialization
                            bool CCReqd = false;
                            // This comparison relies on PortCount ordering: Dual and anything
                            // above it request CC channels. Single leaves CCReqd false, which
                            // changes both the channel list and the Start_Service flag.
                            if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                                CCReqd = true;
                            List<LSADC_Channel> adcChannels = GetPort_LSADCChannels(CCReqd);
                            objComm.Start_Service(testObj.DisplayName, adcChannels, false, false, CCReqd);
                            objComm.WaitFor(5000);
                            PDTestResult testres1 = new PDTestResult(testObj.DisplayName, "");
                            // The multi-port routine fills testres1, which is then attached with
                            // AddTestResult. The service is stopped in this branch only; the
                            // four-port branch does not call Stop_Service here.
                            TBT_4_2_Minimun_PDO_Check_MultiPort_Execution(testres1, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                            AddTestResult(testObj.TestResultObject, testres1);
                            objComm.Stop_Service(testObj.DisplayName, true, testObj);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "User clicked Cancel in the UUT selection");
                        testObj.TestResultObject.UpdateTestResult(TestResult.SKIP);
                        testObj.TestResultObject.UpdateTestDesc("User clicked Cancel in the UUT selection");
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host_2x && Convert.ToInt32(testObj.TestCaseEnum) == 463)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIP);
                    testObj.TestResultObject.UpdateTestDesc("Device test cases is not applicable for Host TBT type.");
                }

                #endregion Device based execution
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_4_2_Minimun_PDO_Check()" + ex, 0);
            }
            return blnRetVal;
        }


        /// <summary>
        /// This Method is for TBT 2.12
        /// TBT_2_12_Power_Check_UUT_Sleep_Mode 
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TBT_4_3_Power_Check_UUT_Sleep_Mode(TestCaseHelper.TestCaseDetails testObj)   //TBT2.12_Power_Check_UUT_Sleep_Mode
        {
            bool blnRetVal = false;
            try
            {
                #region Device based execution
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device_4x && Convert.ToInt32(testObj.TestCaseEnum) == 464)
                {
                    string message = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                    // The first prompt mirrors TBT_4_3's connect step. A non-Yes reply marks the
                    // test SKIP below.
                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage($"Please connect {OriginType.None.DeclaredName()} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", message, ModuleHelper.AppName, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.No, 400, 0, "", false, null, false, null, null, null);
                    if (response.ResponseButton == ResponseButton.Yes)
                    {
                        // As in the minimum-PDO check, four-port rigs go to the shared four-port
                        // routine and skip the sleep-mode prompt.
                        if (ModuleHelper.TbtPortNo == PortCount.Four)
                        {
                            TBT_Power_Capacity_Host_And_Device_Four_Port_Execution(testObj);
                        }
                        else
                        {
                            #region Port Image update
                            message = string.Empty;
                            message = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                            #endregion
                            string msg = "Please switch the Host DUT to sleep mode.Click OK to proceed or Cancel to skip the test execution";
                            // The second prompt asks the operator to put the host into sleep mode.
                            // Cancel here only writes to the debug log and leaves the result
                            // untouched, unlike the first prompt's SKIP.
                            DialogResult Response1 = FWAppObj.FWHost.ShowMessage(msg, $"{testObj.TestCaseEnum.DeclaredName()}", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button3,
                                                        MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.Default, 400, false, false);
                            if (Response1 == DialogResult.OK)
                            {
                                #region Thunderbolt DUT & Port Initialization
                                // The port initialisation and capture start repeat the minimum-PDO
                                // check, so both tests must be changed together to stay
                                // consistent.
                                SetPort_Communication(true);
                                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Up_Stream_T4_AgilePort);
                                objComm.WaitFor(1000);
                                if (ModuleHelper.TbtPortNo == PortCount.Dual)
                                {
                                    SetPort_Communication(false);
                                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Down_Stream_T3_AgilePort);
                                    objComm.WaitFor(1000);
                                }
                                SetSinkCapConfiguration();
                                objComm.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100u, false, 100u);
                                SetPort_Communication(true);
                                #endregion Thunderbolt DUT & Port Initialization
                                bool CCReqd = false;
                                if (ModuleHelper.TbtPortNo >= PortCount.Dual)
                                    CCReqd = true;
                                List<LSADC_Channel> adcChannels = GetPort_LSADCChannels(CCReqd);
                                objComm.Start_Service(testObj.DisplayName, adcChannels, false, false, CCReqd);
                                objComm.WaitFor(5000);
                                PDTestResult testres1 = new PDTestResult(testObj.DisplayName, "");
                                // The sleep-mode routine writes into testres1. AddTestResult
                                // attaches it before Stop_Service closes the capture.
                                TBT_4_3_Power_Check_UUT_Sleep_Mode_Multi_Port_Execution(testres1, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName());
                                AddTestResult(testObj.TestResultObject, testres1);
                                objComm.Stop_Service(testObj.DisplayName, true, testObj);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "User clicked Cancel in the UUT selection");
                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "User clicked Cancel in the UUT selection");
                        testObj.TestResultObject.UpdateTestResult(TestResult.SKIP);
                        testObj.TestResultObject.UpdateTestDesc("User clicked Cancel in the UUT selection");
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host_2x && Convert.ToInt32(testObj.TestCaseEnum) == 464)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIP);
                    testObj.TestResultObject.UpdateTestDesc("Device test cases is not applicable for Host TBT type.");
                }

                #endregion Device based execution
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_4_3_Power_Check_UUT_Sleep_Mode()" + ex, 0);
            }
            return blnRetVal;
        }


        /// <summary>
        /// Samples VCC, VBUS and four port-C high-speed RX lines while setting up a contract with
        /// no controller preset. It then takes the last captured Source_Capabilities, builds a
        /// request group from its profiles and sends the whole group once per configured iteration.
        /// Each iteration waits 500 ms per request.
        /// </summary>
        public bool TBT_2_15_Load_Consistency_Test(TestCaseDetails testObj)
        {
            bool blnRetVal = false;
            try
            {
                #region Test Configuration Variables

                List<LSADC_Channel> listADCChannel = new List<LSADC_Channel>() { LSADC_Channel.VCC_5, LSADC_Channel.VBUS_PORT_C, LSADC_Channel.PORTC_HS_RX_CH1_N, LSADC_Channel.PORTC_HS_RX_CH1_P, LSADC_Channel.PORTC_HS_RX_CH2_N, LSADC_Channel.PORTC_HS_RX_CH2_P };


                // The sub-sample value is set before SimulatePDContract so it applies to the six
                // channels captured in this test.
                objComm.LSADC_FPGA_SUB_SAMPLE = 1000;
                #endregion Test Configuration Variables
                ReturnStatus returnStatus = objComm.SimulatePDContract(ControllerConfigEnum.None, RpValue.One_A_5, msgCfgGrp: null, new Configure_PDC(MsgType.SOURCE_CAP_ALL_PROFILE), testObj.DisplayName, true,
                                 listADCChannel, true, 2, 8, false,
                                 false, true, false, false, true, true);
                objComm.WaitFor(7000);

                // Looks for the most recent SOURCE_CAP message, searching back from the end of the
                // capture.
                ValidateMsgSeq cableRsltRx_msgSeq = new ValidateMsgSeq(MsgType.SOURCE_CAP, false);
                PDMessage mes = objComm.objHelper.GetPDMessage_From_Lastindex(objComm.m_StrmSrv.GetCCLineMsg, cableRsltRx_msgSeq);
                // If no source cap was captured, the result is marked ERROR with a setup hint.
                // This early return skips the Stop_Service call after the catch block.
                if (mes is null)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                    testObj.TestResultObject.UpdateTestDesc("Could not find source cap messages, verify setup and re-run.");
                    return blnRetVal;
                }
                if (mes.msgType == MsgType.SOURCE_CAP)
                {
                    // The power profiles are parsed from the captured source cap and then turned
                    // by m_multiPortHelper into a message group of requests.
                    List<PowerProfile> profiles = ModuleHelper.GetSourcePowerProfiles(mes);

                    FwMsgGrp requestMsgs = m_multiPortHelper.Send_All_Request(profiles);

                    List<FwMsgCfg> msgs = new List<FwMsgCfg>();

                    // The iteration count comes from the property bag as dynamic, so j <
                    // iterationCount is bound at run time. A value that cannot be compared with an
                    // int throws there, and the catch block logs it.
                    dynamic iterationCount = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TbtLoadCnt);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Iteration Count: {iterationCount}");

                    #region Other Iterations
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Configured Request Packet API");
                    // Each request in the group is logged with its type and its Rx and Tx timers
                    // before any iteration runs, so the debug log shows what will be sent.
                    for (int j = 0; j < requestMsgs.msgList.Count; j++)
                    {
                        var msg = requestMsgs.msgList[j];
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"{j} -> " + $"{msg.ToString()} {msg.strmsgtype} RxTimer:{msg.RxExpTimer} and TxTimer:{msg.TxTimer}");
                        msgs.Add(msg);
                    }

                    // A count of 0 sends nothing; the method still ends with Stop_Service.
                    for (int j = 0; j < iterationCount; j++)
                    {
                        #region Send messages
                        // Each iteration enables tester communication and timestamp assertions,
                        // loads the group, fires it with Send_Message, waits, then disables
                        // communication again. The wait scales with the group size: 4 requests
                        // give 2000 ms per iteration, so 10 iterations take at least 20 s.
                        objtester.IsTesterCommEn = true;
                        objtester.EnableDisable_TimeStampAssertionPacket(true);
                        objtester.ConfigGroupMsgs(requestMsgs);
                        objtester.SetControllerConfiguration(ControllerConfigEnum.Send_Message);
                        objComm.WaitFor(requestMsgs.msgList.Count * 500);
                        objtester.IsTesterCommEn = false;
                        #endregion Send messages
                    }
                    #endregion Other Iterations
                }
                else
                {
                    // The found message is reported by its type so the log shows what was captured
                    // instead of a Source_Capabilities.
                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                    testObj.TestResultObject.UpdateTestDesc($"Unable to find SourceCap message: {mes.msgType.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_2_14_Host_Charging_Power_consumption_Test()" + ex, 0);
            }
            // Stop_Service follows the catch block, so the capture is closed after the iterations
            // or after an exception. It is not reached after the missing-source-cap return.
            objComm.Stop_Service(testObj.DisplayName, true, testObj);
            return blnRetVal;
        }
    }
    #endregion USB_PDModule Framework



}
