/*
 * Runs two device-under-test checks: a VCONN-to-VBUS short protection test and a plug-event inrush
 * current test. The public short test prompts for the short fixture, configures the controller,
 * starts one capture covering one or two ports, then calls the private per-port helper two or four
 * times. Between runs it discharges the device and switches VCONN between CC lines, adding each
 * sub-result to the parent. The helper sets up a PD contract, requests a 5V PDO, applies the
 * short, then grades recovery from ADC readings and captured CC messages. Shared state across
 * calls includes objComm.EnableRa_CC1, PD_Controller.CommPORT and the message baseline
 * objComm.m_PrevMsgind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using BeltaRex;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using AppFrameWork.WebAppModels.Thunderbolt;

namespace USB_PDModule
{
    /// <summary>
    /// Thunderbolt Class Factotry
    /// </summary>
    public partial class TBTClassFactory
    {
        #region --------------- Section 2.6 VCONN Tests ----------
        /// <summary>
        /// Verifying DUT with or without a short across VCONN and VBus
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>

        #region Protections
        public bool TBT_2_6_Short_Protection_VCONN(TestCaseHelper.TestCaseDetails testObj)
        {
            // RetVal starts false and no path in this method changes it, so callers get false
            // back. The test outcome is reported through testObj.TestResultObject instead.
            bool RetVal = false;
            try
            {
                bool status = true;

                //Need USB-PD-SHT module
                if (!IstetherdDUT)
                {
                    // The picture shown with the prompt depends on port count: the single-port
                    // image by default, swapped for the two-port image when TbtPortNo is above
                    // PortSingle.
                    string path = "TBT_Singleport_Short.PNG";
                    if (ModuleHelper.TbtPortNo > PortCount.PortSingle)
                        path = "TBT_Twoport_Short.PNG";

                    // Cancel is mapped to ResponseButton.Button2. Choosing it records Error and
                    // returns before any controller setup or capture start, so there is no capture
                    // to stop.
                    if ((FWAppObj.FWHost.ShowMessage("Please connect XYZ-USB-PD-SHT Board to C2 controller. Click OK to proceed or Cancel to skip this test case.", path, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.Button2)).ResponseButton == ResponseButton.Button2)
                    {
                        testObj.TestResultObject.UpdateTestDesc("XYZ-USB-PD-SHT test fixture was not connected.");
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        return false;
                    }

                    // Controller setup runs before capture starts: VCONN set, then the hybrid
                    // enable, then the sink capabilities.
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.VCONN_Set);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TBT_Enable_Hyb);
                    SetSinkCapConfiguration();
                    List<LSADC_Channel> lstLsAdcChannels = null;
                    // The single-port capture uses six channels; otherwise the same six plus their
                    // six Port2 counterparts, twelve in all. Port-2 channels read later by the
                    // helper, such as PB_CCLineA_Port2, are only captured when the twelve-channel
                    // list is used.
                    if (ModuleHelper.TbtPortNo == PortCount.PortSingle)
                    { lstLsAdcChannels = new List<LSADC_Channel>() { LSADC_Channel.PB_CCLineA, LSADC_Channel.PB_CCLineB, LSADC_Channel.PB_SBU1, LSADC_Channel.CC2Line, LSADC_Channel.CC1Line, LSADC_Channel.SBU2 }; }
                    else { lstLsAdcChannels = new List<LSADC_Channel>() { LSADC_Channel.PB_CCLineA, LSADC_Channel.PB_CCLineB, LSADC_Channel.PB_SBU1, LSADC_Channel.CC2Line, LSADC_Channel.CC1Line, LSADC_Channel.SBU2, LSADC_Channel.PB_CCLineA_Port2, LSADC_Channel.PB_CCLineB_Port2, LSADC_Channel.PB_SBU1_Port2, LSADC_Channel.CC2Line_Port2, LSADC_Channel.CC1Line_Port2, LSADC_Channel.SBU2_Port2 }; }
                    // One capture serves all sub-runs and is stopped at the end of this branch.
                    // The 1 s wait comes before the first sub-run.
                    objComm.Start_Service(testObj.DisplayName, lstLsAdcChannels, false, false, true);
                    objComm.WaitFor(1000);

                    // Each sub-run gets its own PDTestResult, named from the test case's declared
                    // name plus a suffix. The second argument is 0 for port-1 runs and 1 for
                    // port-2 runs. The parent result is updated from each sub-result in turn,
                    // right after that run.
                    PDTestResult TestObj1 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_Port_1", 0);
                    // First run: port 1 with IsCC1Ra false. Per the helper's log text, VCONN is
                    // loaded on CC2 and communication stays on CC1.
                    Short_Protection_VCONN_New(TestObj1, 1, false);
                    testObj.TestResultObject.AddTest(TestObj1);
                    testObj.TestResultObject.UpdateTestResult(TestObj1.TestResult);
                    // The device is discharged and VCONN moved to CC1 before the flipped run.
                    objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);
                    objtester.SetControllerConfiguration(ControllerConfigEnum.CC1_VCONN);

                    // IsCC1Ra true makes the helper set EnableRa_CC1, so communication moves to
                    // CC2.
                    PDTestResult TestObj2 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_Port_1_CC2_Communication", 0);
                    Short_Protection_VCONN_New(TestObj2, 1, true);
                    testObj.TestResultObject.AddTest(TestObj2);
                    testObj.TestResultObject.UpdateTestResult(TestObj2.TestResult);
                    objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);
                    // VCONN is moved back to CC2 before any port-2 runs.
                    objtester.SetControllerConfiguration(ControllerConfigEnum.CC2_VCONN);

                    // The Ra on CC1 left set by the flipped port-1 run is cleared, so the first
                    // port-2 run starts in the unflipped orientation.
                    objComm.EnableRa_CC1 = false;
                    // Port 2 is exercised only when TbtPortNo is PortDual or higher. With a single
                    // port the parent result holds just the two port-1 sub-results.
                    if (ModuleHelper.TbtPortNo >= PortCount.PortDual)
                    {
                        PDTestResult TestObj3 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_Port_2", 1);
                        Short_Protection_VCONN_New(TestObj3, 2, false);
                        testObj.TestResultObject.AddTest(TestObj3);
                        testObj.TestResultObject.UpdateTestResult(TestObj3.TestResult);
                        objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);

                        PDTestResult TestObj4 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_Port_2_CC2_Communication", 1);
                        Short_Protection_VCONN_New(TestObj4, 2, true);
                        testObj.TestResultObject.AddTest(TestObj4);
                        testObj.TestResultObject.UpdateTestResult(TestObj4.TestResult);
                        objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);
                        // The helper switches CommPORT to Port_2 during port-2 runs. It is set
                        // back to Port_1 here so later code talks on the first port.
                        PD_Controller.CommPORT = CommunicationPORT.Port_1;
                    }
                    objComm.Stop_Service(testObj.DisplayName, true, testObj);
                }
                else
                {
                    // Tethered devices skip the fixture prompt and all controller setup.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("VCONN test cases are not applicable to Tethered Devices");
                }
            }
            catch (Exception ex)
            {
                RetVal = false;
                // Exceptions are only logged, with the test method name as prefix, and RetVal
                // stays false.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugModeTesting, "TBTPwrtesting-> TBT_2_6_Short_Protection_VCONN()" + ex);
            }
            return RetVal;
        }

        /// <summary>
        /// Runs one short-protection pass on port iPort and writes the verdict into testObj. iPort
        /// 1 takes the port-A contract path; any other value takes the port-B contract path in the
        /// setup. IsCC1Ra picks the CC line: true loads VCONN on CC1 and communicates on CC2. The
        /// finally block ends every pass by stopping the short and re-enabling it.
        /// </summary>
        private bool Short_Protection_VCONN_New(TestCaseHelper.PDTestResult testObj, int iPort, bool IsCC1Ra)
        {
            bool RetVal = false;
            try
            {
                int QOtherport = 2;
                List<LSADC_Channel> lstLSADCPortA = null;
                // This initial channel list is used only for the port-1 contract simulation. It is
                // replaced by a per-port list just before the short is applied.
                lstLSADCPortA = new List<LSADC_Channel>() { LSADC_Channel.PB_CCLineA, LSADC_Channel.CC2Line, LSADC_Channel.CC1Line, LSADC_Channel.PB_CCLineA_Port2, LSADC_Channel.PB_SBU1_Port2, LSADC_Channel.SBU2_Port2 };
                // isThunderbolt is false only under the PDMonitor application type. It is passed
                // to both contract paths.
                bool isThunderbolt = true;
                //send DFP Capa.    
                if (FWAppObj.FWHost.ApplicationType == AppType.PDMonitor)
                    isThunderbolt = false;
                if (iPort == 1)
                {
                    // The port-1 contract uses a Configure_PDC carrying the giveback and
                    // capability-mismatch settings taken from the module's port-A options.
                    Configure_PDC DPCapa = new Configure_PDC(1u, 3, 3, 5);
                    //Enable GiveBack and CapabilityMismatch
                    DPCapa.setGivebackflag = ModuleHelper.TBT_EnableGivebackflagPortA;
                    DPCapa.setCapMismatchbit = ModuleHelper.TBT_EnableCapMismatchPortA;
                    // This only ever sets EnableRa_CC1 to true. Clearing it is left to the caller,
                    // which does so before port 2.
                    if (IsCC1Ra == true) objComm.EnableRa_CC1 = true;

                    TestCaseHelper.ReturnStatus sts = objComm.SimulatePDContract(ControllerConfigEnum.USB_PD_10_VCONN_Set, RpValue.EightySevenPercentDefaultUSB_3_0, null, DPCapa, testObj.TestName, true, lstLSADCPortA,
                        false, 2, 8, false, false, true, false, isThunderbolt, true, true);
                    // The 6 s wait lets the contract settle before attach is validated below.
                    objComm.WaitFor(6000);
                }
                else
                {
                    QOtherport = 4;
                    if (IsCC1Ra == true)
                    {
                        m_multiPortHelper.isCC1Raflip = true; // just to update label color
                        // Unlike port 1, where the caller moves VCONN, the port-2 path enables the
                        // CC1 Ra and moves VCONN to CC1 itself.
                        objComm.EnableRa_CC1 = true;
                        objtester.SetControllerConfiguration(ControllerConfigEnum.CC1_VCONN);
                    }

                    //Request 5V-3A
                    TestCaseHelper.PsTestSelection PDSproflileA = new PsTestSelection(0, true);
                    PDSproflileA.Current = 3;
                    // The multiport helper simulates the port-2 contract with the 3 A selection
                    // built above. After a 6 s settle, the label flag is cleared and CommPORT is
                    // set to Port_2 so following traffic targets the second port.
                    m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, PDSproflileA, ControllerConfigEnum.USB_PD_10_VCONN_Set, false, 2, isThunderbolt);
                    objComm.WaitFor(6000);
                    m_multiPortHelper.isCC1Raflip = false;
                    PD_Controller.CommPORT = CommunicationPORT.Port_2;
                }
                // Nothing below runs unless attach is validated for iPort. When it isn't, this
                // method writes no result of its own.
                if (m_multiPortHelper.Validate_DUT_Attach(testObj, iPort))
                {
                    // PDO lists for both ports are refreshed first, because the max-PDO check
                    // takes both lists whichever port is under test.
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);
                    // lstPDOs defaults to the port-A list and is swapped for the port-B list on
                    // port 2. The first argument to Validate_Thunderbolt_MaxPDO is true for port 1
                    // and false for port 2.
                    var lstPDOs = ModuleHelper.SourcePDOs_PortA;
                    if (iPort == 1)
                    {
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);
                    }
                    else if (iPort == 2)
                    {
                        lstPDOs = ModuleHelper.SourcePDOs_PortB;
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);
                    }
                    //Getting the default 5V-3A pdo index
                    PsTestSelection pds = m_multiPortHelper.Get5V_3APDOFromList(lstPDOs);
                    // If no 5V 3A PDO is found, the first PDO in the list is used. A null or empty
                    // list leaves pds null, and the run is marked Fail with the "could not sent
                    // 5V, 3A" text.
                    if (pds == null)
                    {
                        if (lstPDOs != null && lstPDOs.Count > 0)
                        { pds = lstPDOs[0]; }
                    }

                    if (pds != null)
                    {
                        // retStatus stays false unless a Request packet is verified. The short is
                        // applied only when it becomes true.
                        TestCaseHelper.ReturnStatus retStatus = new ReturnStatus(false);
                        PDMessage attachMsg = null;
                        PDMessage retMsgPortA = null;
                        PDMessage retMsgPortB = null;
                        if (iPort == 1)
                        {
                            // The port-1 message count is taken before the request is programmed.
                            // VerifyChgInMsgCnt then gets objComm.m_PrevMsgind as its baseline.
                            objComm.GetMsgCount(1);
                            // PD object positions start at 1, so the request uses PsIndex + 1. For
                            // example, PsIndex 0 is requested as object position 1. Operating and
                            // maximum current both come from the selected PDO.
                            objtester.RequestPacketSetting(USbRegCode.REQ_PKT1, (uint)(pds.PsIndex + 1), pds.Current, pds.Current,
                                ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, true);
                            // The second packet repeats the first one's values. Only the final
                            // flag differs: true for REQ_PKT1, false for REQ_PKT2.
                            objtester.RequestPacketSetting(USbRegCode.REQ_PKT2, (uint)(pds.PsIndex + 1), pds.Current, pds.Current,
                                ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, false);
                            objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.Port_1);
                            objComm.WaitFor(5000);

                            var lstMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                            //Verify Request packet
                            retStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(lstMsg, pds.PsIndex + 1, out attachMsg, out retMsgPortA, out retMsgPortB);
                            if (IsCC1Ra)
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": Tester Loading VCONN on Port:(A), CC1 line, Communication is on CC2");
                            else
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": Tester Loading VCONN on Port:(A), CC2 line, Communication is on CC1");
                        }
                        else
                        {
                            // Port 2 first asks the operator to power cycle and re-cable. It then
                            // discharges VCONN and waits 5 s before reading ADC timestamps.
                            FWAppObj.FWHost.ShowMessage("Please power cycle UUT and remove XYZ-SPL cable at UUT end, Check for PDContract happend or not then Click Ok", string.Empty, ModuleHelper.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.Button1);
                            objtester.SetControllerConfiguration(ControllerConfigEnum.VCONN_DUT_Discharge);
                            objComm.WaitFor(5000);
                            List<LSADC_DataRead> LstPortAVBus = objtester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                            if (LstPortAVBus.Count > 0)
                            {
                                // The first ADC entry's start time is the sample point. VBUS for
                                // port 2 is read from the PB_CCLineA_Port2 capture at that
                                // instant.
                                double dTime = LstPortAVBus[0].dStTime;
                                double PA_Vbus = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PB_CCLineA_Port2, dTime);
                                // A reading at or above vSafe5V_Min means the device came back, so
                                // the port-2 request is sent. A lower reading marks Fail and
                                // quotes the sample time.
                                if (PA_Vbus >= PDSpecLimits.vSafe5V_Min)
                                {
                                    objComm.GetMsgCount(2);
                                    objtester.RequestPacketSetting(USbRegCode.REQ_PKT1, (uint)(pds.PsIndex + 1), pds.Current, pds.Current,
                                        ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, true);
                                    objtester.RequestPacketSetting(USbRegCode.REQ_PKT2, (uint)(pds.PsIndex + 1), pds.Current, pds.Current,
                                        ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, false);
                                    // The message-change check for port 2 takes the same arguments
                                    // as port 1, except for the port.
                                    objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.Port_2);
                                    objComm.WaitFor(5000);

                                    var lstMsg = m_multiPortHelper.GetUpdatedMsgList(2);
                                    //Verify Request packet
                                    retStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(lstMsg, pds.PsIndex + 1, out attachMsg, out retMsgPortA);
                                    if (IsCC1Ra)
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": Tester Loading VCONN on Port:(B), CC1 line, Communication is on CC2");
                                    else
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": Tester Loading VCONN on Port:(B), CC2 line, Communication is on CC1");
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("UUT failed to recover after applying short at " + dTime.ToString());
                                }
                            }
                            else
                            {
                                // An empty ADC read gives no sample time, so the run is marked
                                // Error.
                                testObj.UpdateTestResult(TestResult.Error);
                                testObj.UpdateTestDesc("Could not find expected message. Please rerun the test case");
                            }
                        }
                        if (retStatus.Status)
                        {
                            //Shorting VCONN and VBUS
                            objComm.GetMsgCount(iPort);
                            objtester.SetTBTShortConfiguration(TBT_Configuration.ShortVCONNVBUS);
                            if (iPort == 2)
                            {
                                // The capture list is replaced with the SBU and CC channels of the
                                // port under test. These feed the VCONN reading taken during the
                                // short.
                                lstLSADCPortA = new List<LSADC_Channel>() { LSADC_Channel.PB_SBU1_Port2, LSADC_Channel.CC2Line_Port2, LSADC_Channel.CC1Line_Port2, LSADC_Channel.SBU2_Port2 };
                                PD_Controller.CommPORT = CommunicationPORT.Port_2;
                            }
                            else
                            {
                                lstLSADCPortA = new List<LSADC_Channel>() { LSADC_Channel.PB_SBU1, LSADC_Channel.CC2Line, LSADC_Channel.CC1Line, LSADC_Channel.SBU2 };
                                PD_Controller.CommPORT = CommunicationPORT.Port_1;
                            }
                            List<PDMessage> lstcapturedMsg = new List<PDMessage>();
                            // 60000 is the short duration in ms, matching the 60 s in the log
                            // line. IsCC1Ra selects which CC line carries the shorted VCONN.
                            objtester.EnableVCONNTBTshorting(false, 60000, IsCC1Ra);//Make EFuse drive VCONN at 3.0V
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": " + testObj.TestName + ": Turned ON Short for 60S.");
                            // After 20 s, VCONN is sampled while the 60 s short is still on.
                            objComm.WaitFor(20000);
                            double Vconnread, VconnConfig, TestCmd, TestCnt, TestData, testDescription;
                            Vconnread = VconnConfig = TestCmd = TestCnt = TestData = testDescription = 0;

                            // VCONN is read through a 100-sample moving average over the port's
                            // channel list. Of the out values, only Vconnread drives the decision
                            // further down.
                            if (iPort == 1)
                                m_multiPortHelper.ReadVCONNVoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(lstLSADCPortA, 100, true, true), out Vconnread, out VconnConfig, IsCC1Ra, out TestCmd, out TestCnt, out TestData, out testDescription);
                            else
                                m_multiPortHelper.ReadVCONNVoltCrnt_PortB(m_multiPortHelper.MovingAvgFilter(lstLSADCPortA, 100, true, true), out Vconnread, out VconnConfig, IsCC1Ra, out TestCmd, out TestCnt, out TestData, out testDescription);

                            // 20 s plus 50 s puts this point 70 s after the short began, 10 s past
                            // its 60 s length. The captured messages therefore cover the whole
                            // short.
                            objComm.WaitFor(50000);
                            // Messages are sliced only when the port's list has grown past the
                            // baseline; otherwise lstcapturedMsg stays empty. GetRange counts from
                            // the baseline: a baseline of 40 and a total of 55 give 15 messages
                            // starting at index 40.
                            if ((iPort == 2 ? objComm.m_StrmSrv.GetCCLineMsg_PortB.Count : objComm.m_StrmSrv.GetCCLineMsg.Count) > objComm.m_PrevMsgind)
                            {
                                if (iPort == 1)
                                    lstcapturedMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                else
                                    lstcapturedMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                            }
                            // The slice is searched for a Soft_Reset on SOP. The result is null
                            // when the device sent none, which decides the branch taken when VCONN
                            // stayed up.
                            ValidateMsgSeq valMsgReq = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.RESET_MESSAGE);
                            PDMessage hardrstmsg = objComm.objHelper.Get_PDMessage(lstcapturedMsg, valMsgReq, SOP_TYPE.SOP);

                            // After the operator prompt, a non-empty ADC read settles the verdict
                            // from VBUS alone. It passes only when strictly above vSafe5V_Min,
                            // then the short is stopped and the method returns. The VCONN checks
                            // below run only when this read comes back empty.
                            FWAppObj.FWHost.ShowMessage("Please power cycle UUT and remove XYZ-SPL cable at UUT end, Check for PDContract happend or not then Click Ok", string.Empty, ModuleHelper.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.Button1);
                            List<LSADC_DataRead> LstVbusDutDischarge = objtester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                            if (LstVbusDutDischarge.Count > 0)
                            {
                                double dTime = LstVbusDutDischarge[0].dStTime;
                                double ShortVbusVal = 0;
                                if (iPort == 1)
                                    ShortVbusVal = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PB_CCLineA, dTime);
                                else if (iPort == 2)
                                    ShortVbusVal = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PB_CCLineA_Port2, dTime);
                                if (ShortVbusVal > PDSpecLimits.vSafe5V_Min)
                                    testObj.UpdateTestResult(TestResult.Pass);
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT failed to recover after short for 60 seconds, Verify signal capture and confim Failure and check if any DUT damage. " + "Measured VBUS voltage is " + ShortVbusVal + "V at " + dTime + "S");
                                }
                                // The short is stopped and re-enabled before the early return. The
                                // finally block runs the same pair again.
                                objtester.SetTBTShortConfiguration(TBT_Configuration.Stop_VCONNVBUS_Short);
                                objtester.SetTBTShortConfiguration(TBT_Configuration.Short_VCONNVBUS_Enable);
                                return RetVal;
                            }
                            // The threshold works on the VCONN sampled during the short. Below 0.3
                            // V counts as VCONN cut off, and a re-read above 1 V counts as
                            // recovered, for example 0.1 V then 2.8 V passes.
                            double fntVolt = 0.3;
                            if (Vconnread < fntVolt)
                            {
                                if (iPort == 1)
                                    m_multiPortHelper.ReadVCONNVoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(lstLSADCPortA, 100, true, true), out Vconnread, out VconnConfig, IsCC1Ra, out TestCmd, out TestCnt, out TestData, out testDescription);
                                else
                                    m_multiPortHelper.ReadVCONNVoltCrnt_PortB(m_multiPortHelper.MovingAvgFilter(lstLSADCPortA, 100, true, true), out Vconnread, out VconnConfig, IsCC1Ra, out TestCmd, out TestCnt, out TestData, out testDescription);
                                if (Vconnread > 1)//1v
                                { testObj.UpdateTestResult(TestResult.Pass); }
                                else
                                {
                                    // If VCONN has not come back, VBUS then VCONN are discharged
                                    // with 5 s waits and the operator is asked to recover the
                                    // device. After 10 s more, the attach check decides Pass or
                                    // Fail.
                                    objComm.GetMsgCount(iPort);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);
                                    objComm.WaitFor(5000);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.VCONN_DUT_Discharge);
                                    objComm.WaitFor(5000);
                                    FWAppObj.FWHost.ShowMessage("Please verify the DUT is recovered or not, if DUT was not recovered detach and power cycle the DUT and then Click OK to continue test execution", string.Empty, ModuleHelper.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.Button1);
                                    objComm.WaitFor(10000);
                                    //validate tbt attach
                                    if (m_multiPortHelper.Validate_DUT_Attach(testObj, 1))
                                    {
                                        testObj.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to recover after Shorting Eload for 60s, Verify signal capture and confirm the failure.");
                                    }
                                }
                            }
                            else
                            {
                                // VCONN stayed at 0.3 V or above during the short. Per the
                                // existing note, Pass then requires that a Soft_Reset was seen in
                                // the captured messages.
                                if (hardrstmsg != null)
                                {//Make sure DUT dischargig made by soft reset
                                    testObj.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    // Without a Soft_Reset, both discharges and an operator prompt
                                    // follow. Either attach outcome records Fail: attached means
                                    // protection never engaged, not attached means the device did
                                    // not recover.
                                    objComm.GetMsgCount(iPort);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.DUT_Discharge);
                                    objComm.WaitFor(5000);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.VCONN_DUT_Discharge);
                                    objComm.WaitFor(15000);
                                    FWAppObj.FWHost.ShowMessage("Please verify the DUT is recovered or not, if DUT was not recovered detach and power cycle the DUT and then Click OK to continue test execution", string.Empty, ModuleHelper.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.Button1);
                                    //validate tbt attach
                                    if (iPort == 1)
                                        lstcapturedMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                    else
                                        lstcapturedMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                                    if (m_multiPortHelper.Validate_DUT_Attach(testObj, 1))
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to Turn-ON Current Protection.");
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to recover after Shorting Eload for 60s, Verify signal capture and confim Failure and check if any DUT damage.");
                                    }
                                }

                            }
                        }
                        else
                        {
                            // When the request is not verified, the result and error text come
                            // from retStatus.
                            testObj.UpdateTestResult(retStatus.PDCtestRes);
                            testObj.UpdateTestDesc(retStatus.GetError());
                        }
                    }
                    else
                    {
                        // Reached only when the PDO list is null or empty.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT could not sent 5V, 3A in Port " + iPort + ".");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Finally runs after the early return, after a caught exception and after runs
                // where no short was applied. The fixture is always told to stop shorting and then
                // re-enabled.
                objtester.SetTBTShortConfiguration(TBT_Configuration.Stop_VCONNVBUS_Short);
                objtester.SetTBTShortConfiguration(TBT_Configuration.Short_VCONNVBUS_Enable);
            }
            return RetVal;
        }
        #endregion
        #endregion 
        #region TBT_Section_5
        /// <summary>
        /// 5.5 Thunderbolt Plug Event/Inrush Current
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TBT_5_5_Thunderbolt_Initial_plug_Event_Inrush(TestCaseHelper.TestCaseDetails testObj)
        {
            // Checks the inrush current in the window between the first assertion message and the
            // first Ping on the CC line. The result is reported through testObj.TestResultObject,
            // and RetVal is never set true.
            bool RetVal = false;

            try
            {
                // This capture setting is 5 for this test. The catch swallows exceptions, so it is
                // always set back to 10 after the try block.
                objComm.m_StrmSrv.LSADC_FPGA_QUATI_VOLT = 5;
                // The contract is simulated with a TBT_Active message config while capturing
                // PB_CCLineA and PB_CCLineB.
                ReturnStatus RetStatus = objComm.SimulatePDContract(ControllerConfigEnum.VCONN_Set, RpValue.EightySevenPercentDefaultUSB_3_0, null
                   , new Configure_PDC(MsgType.TBT_Active), testObj.DisplayName, true
                   , new List<LSADC_Channel>() { LSADC_Channel.PB_CCLineA, LSADC_Channel.PB_CCLineB }
                    , true, 2, 8, true, false, true, false, false, true, true);

                // If attach is not validated, no result is written here. The capture is still
                // stopped after the try block.
                if (m_multiPortHelper.Validate_DUT_Attach(testObj.TestResultObject, 1, true))
                {
                    // The first assertion message marks the start of the window. The loop stops at
                    // the first Ping in the CC-line list, which marks the end.
                    PDMessage AssertionMsg = objComm.m_StrmSrv.GetAssertionMsgs[0];
                    PDMessage sndPintstMsg = null;
                    for (int ms = 0; ms < objComm.m_StrmSrv.GetCCLineMsg.Count; ms++)
                    {
                        if (objComm.m_StrmSrv.GetCCLineMsg[ms].msgType == MsgType.Ping)
                        { sndPintstMsg = objComm.m_StrmSrv.GetCCLineMsg[ms]; break; }
                    }
                    if ((AssertionMsg != null) && (sndPintstMsg != null))
                    {
                        // The window length is Ping start minus assertion start. For example, an
                        // assertion at 1.20 and a Ping at 1.30 give a window of 0.10.
                        double dPeakDur = sndPintstMsg.dStartTime - AssertionMsg.dStartTime;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, DateTime.Now.ToLongTimeString() + ": Tester Analyzing Capture...");
                        // There is a 40 s wait before the capture is analysed.
                        objComm.WaitFor(40000);
                        double currpeakpos, currpeakneg;
                        currpeakpos = currpeakneg = 0;
                        long lNewTBTClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                            (int)LSADC_Channel.PB_CCLineA, sndPintstMsg.dStartTime, 0.5, 0.5, true);
                        double dTBTTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lNewTBTClockTick);
                        // Positive and negative peaks are taken for channel index 0 over the
                        // window starting at the assertion. Only the negative peak is graded, and
                        // above 0.1 passes, matching the 100 mA limit in the description.
                        FWAppObj.FWHost.RTDataManager.GetAverageQdValue(0, AssertionMsg.dStartTime, dPeakDur, out currpeakpos, out currpeakneg);
                        if (currpeakneg > 0.1)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("Current Peak with in 100ms is :" + currpeakneg.ToString("#0.#####") + "A [Limit: >100mA]");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Current Peak with in 100ms is :" + currpeakneg.ToString("#0.#####") + "A [Limit: >100mA]");
                        }

                        double TempPeakCurr = currpeakneg;
                        // This second check runs after the first. Any peak above 50 overwrites the
                        // earlier verdict and description with Fail, even after a Pass.
                        if (TempPeakCurr > 50)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Inrush Current Peak after 100ms is :" + currpeakneg.ToString("#0.#####") + "A [Limit <50uC]");
                        }
                    }
                    else
                    {
                        // Error is recorded when either the assertion message or a Ping is
                        // missing.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("DUT was not attached, ,verify capture and re-run if required.");
                    }
                }
            }
            catch (Exception ex)
            {
                RetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeTesting, "TBTPwrtesting-> TBT_5_5_Thunderbolt_Inrush_3A_Current_Limit()" + ex);
            }
            // Both lines run after every path through the try block. This restores the capture
            // setting and stops the capture started by the contract simulation.
            objComm.m_StrmSrv.LSADC_FPGA_QUATI_VOLT = 10;
            objComm.Stop_Service(testObj.DisplayName, true, testObj);

            // RetVal is still false here.
            return RetVal;
        }
        #endregion
    }
}
