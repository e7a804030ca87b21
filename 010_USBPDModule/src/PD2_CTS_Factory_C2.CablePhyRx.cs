/*
 * Runs the cable-side compliance tests of this test class against a device under test acting as a
 * cable. ExecuteCabletestCases first checks that a supported cable case is selected, then runs the
 * carrier-mode eye and bit block. It then walks the shared ModuleHelper.TestCaseList and sends
 * each selected case, in list order, to its routine, with start and end debug logging around it.
 * The attach and detach helpers put the tester into cable-tester mode with VCONN and later take it
 * back out. The two receiver tests wrap their work in attach/detach and Start_Service/Stop_Service
 * pairs, and after a run or a caught exception they leave the controller in the unplugged state.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows;


using BeltaRex;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;


namespace USB_PDModule
{
    /// <summary>
    /// This class override the conventional compliance test for Factory Dut Init 
    /// </summary>
    ///  
    public partial class PD2_CTS_Factory_C2
    {
        #region HelperMethods
        
        /// <summary>
        /// Sets the tester message revision and the GoodCRC spec revision to 1, then prepares
        /// cable-tester mode with the VCONN voltage from ModuleHelper.dVCONNVolt_pd2 and posts a
        /// status line. The voltage shown in that line comes from the fixed display string, not
        /// from dVCONNVoltage. Exceptions are only logged, so a caller carries on as if the attach
        /// succeeded.
        /// </summary>
        public void CableTesterModeSimulate_Attach()
        {
            try
            {
                string strDisp_VCONN_Voltage = "5.75";

                double dVCONNVoltage = ModuleHelper.dVCONNVolt_pd2;
                // Both revision settings come before PrepareCableTesterMode, so the cable-tester
                // mode is set up after them.
                DevPdCtrl.SetTesterMsgRevNum(1, true);
                DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                objHelper.objTester.PrepareCableTesterMode(dVCONNVoltage, false, true, true);               

                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Cable Attached with VCONN(" + strDisp_VCONN_Voltage.ToString() + "V), VBUS(5V)", 0));
                if (m_ExtVconnEn)
                {
                    string strMsg = "Turn ON(✓) external power supply(3V) to VCONN pin(CC2) in the probing fixture and Click OK";
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PrepareCableTesterMode() -> ", ex);
            }
        }
        /// <summary>
        /// Reverses the attach step. The analog mux is switched on and then straight off, and the
        /// detach status is posted. Without external VCONN, the tester is then set back to plain
        /// VBUS. Exceptions are logged under the same text as the attach helper, so the log does
        /// not say which helper failed.
        /// </summary>
        public void CableTesterModeSimulate_Detach()
        {
            try
            {
                // The ON-then-OFF pair runs on every detach, whatever the current mux state.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SLG1_ANA_MUX_ON);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SLG1_ANA_MUX_OFF);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Cable Detached ", 0));
                if (m_ExtVconnEn)
                {
                    string strMsg = "Turn OFF(x) external power supply(3V) to VCONN pin(CC2) in the probing fixture and Click OK";
                }
                else
                    objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.VBUS_5V); // Disable VCONN
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PrepareCableTesterMode() -> ", ex);
            }
            
        }
       
        #endregion HelperMethods
        /// <summary>
        /// This function Executes Selected BRIVATRA Cable tests and returns Test Selection Completed or not.
        /// </summary>
        /// <returns>bool</returns>
        public bool ExecuteCabletestCases()
        {
            // Nothing in this method assigns status anything but false, so the returned value is
            // false on every path.
            bool status = false;

            try
            {
                List< ConfigTestSelection> bSlctlst = null;
                 // The helper creates the list before its own try block, so bSlctlst is never null
                 // here, even if the scan threw part way.
                 Get_CabletestCasesCount(out bSlctlst);
                
                // An empty selection skips all dispatching, but the finally block and the detach
                // call below still run.
                if (bSlctlst.Count  > 0)
                {
                    #region PROT_CBL_BIST_CARRIER_MODE

                    // The carrier-mode block checks its own selection and runs its own
                    // attach/detach, so it always comes before the cases in the loop below,
                    // whatever their place in the list.
                    Exe_CAB_BMC_PHY_TX_Testcases();

                    #endregion CBL_BIST_CARRIER_MODE

                    // Cases run in the order they appear in TestCaseList, not in the order of the
                    // if blocks below; enums with no matching block are passed over silently.
                    foreach (TestCaseDetails objtestCase in ModuleHelper.TestCaseList)
                    {
                        if (objtestCase.IsSelected)
                        {
                            // The stop check runs once per selected case. Returning here still
                            // runs the finally block but skips the CableTesterModeSimulate_Detach
                            // call that follows it.
                            if (objHelper.IsuserStopped())
                                return false;                                                       
                            
                            #region CPT_2_BCM_TX1

                            if (objtestCase.TestCaseEnum== ComplianceTestEnum.PHY_RX_INT_REJ)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                // Only the interference-rejection case resets the controller to
                                // its default state and waits 1000 ms before it starts.
                                DevPdCtrl.Reset_Controller_DefaultState_WithoutPowerCycle();
                                objHelper.WaitFor(1000);
                                CABLE_PHY_RX_INT_REJ(objtestCase);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            #endregion CPT_2_BCM_TX1

                            #region CABLE_PHY_RX_BUSIDL

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.CABLE_PHY_RX_BUSIDL)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                CABLE_PHY_RX_BUSIDL(objtestCase);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.PHY_TERM_Cab_PT_13_5_1)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                PHYTest_PT_13_5_1_CAB_PHY_TERM(objtestCase, SOP_TYPE.SOP_PRIME);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.PHY_MSG_Cab_PT_13_5_2)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG(objtestCase);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.PROT_DISCOV_Cab_PT_3_6_1)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                PT_3_6_1_CAB_PROT_DISCOV(objtestCase, SOP_TYPE.SOP_PRIME);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.PROT_CABR3_Chunking_Cab_PT_3_6_26)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                CABR3_CAB_PROT_CHUNK(objtestCase);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }

                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.PROT_CABR3_PROT_DISCOV_Cab_PT_3_6_27)
                            {
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, true, DateTime.Now.ToLongTimeString(), objtestCase);
                                CABR3_CAB_PROT_DISCOV_R3(objtestCase);
                                objHelper.DebugLogging(objtestCase.TestResultObject.TestName, false, DateTime.Now.ToLongTimeString(), objtestCase);
                            }
                            #endregion CABLE_PHY_RX_BUSIDL
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> ExecuteCabletestCases()" + ex);
            }
            finally
            {
                // Clears the noise-group message indexes collected during the run so the next run
                // starts empty. The null check covers a report on which the list was never
                // created.
                if (objHelper.objReport.NoiseTestGrpMsgIndex != null)
                    objHelper.objReport.NoiseTestGrpMsgIndex.Clear();

            }
            // Sits outside the try/finally, so it runs after a normal pass or a caught exception,
            // but not after the user-stop return inside the loop.
            CableTesterModeSimulate_Detach();

            return status;

        }
        /// <summary>
        /// Fills bSlctlst with one entry per selected case, counted from the first selected case
        /// that has a supported enum. objTestSelect is not reset inside the loop, so every later
        /// selected case adds the last match again. Example: selected cases [unsupported,
        /// CABLE_PHY_RX_BUSIDL, unsupported] give two entries. ExecuteCabletestCases only tests
        /// whether the list is non-empty.
        /// </summary>
        private void  Get_CabletestCasesCount(out List< ConfigTestSelection> bSlctlst)
        {
            // Assigned before the try because an out parameter must be set on every path; after an
            // exception the caller gets the entries added so far.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> TestCaseList = ModuleHelper.TestCaseList;
                ConfigTestSelection objTestSelect = null;

                for (int indexTest = 0; indexTest < TestCaseList.Count; indexTest++)
                {
                    if (TestCaseList[indexTest].IsSelected)
                    {
                        #region USBPD3.0_Compliance_TestCases

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.CBL_BIST_CARRIER_MODE, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.CABLE_PHY_RX_BUSIDL)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.CABLE_PHY_RX_BUSIDL, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PHY_TERM_Cab_PT_13_5_1)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PHY_TERM_Cab_PT_13_5_1, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PHY_RX_INT_REJ)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PHY_RX_INT_REJ, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PHY_MSG_Cab_PT_13_5_2)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PHY_MSG_Cab_PT_13_5_2, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PROT_DISCOV_Cab_PT_3_6_1)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PROT_DISCOV_Cab_PT_3_6_1, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PROT_CABR3_Chunking_Cab_PT_3_6_26)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PROT_CABR3_Chunking_Cab_PT_3_6_26, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.PROT_CABR3_PROT_DISCOV_Cab_PT_3_6_27)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.PROT_CABR3_PROT_DISCOV_Cab_PT_3_6_27, true);


                        #endregion USBPD3.0_Compliance_TestCases 
                        // Null only until the first supported selected case has been seen.
                        if (objTestSelect != null)
                            bSlctlst.Add(objTestSelect);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> Get_CabletestCasesCount()" + ex);
            }
        }

        /// <summary>
        /// Same scan as Get_CabletestCasesCount, limited to the two carrier-mode enums; it feeds
        /// the gate in Exe_CAB_BMC_PHY_TX_Testcases.
        /// </summary>
        private void Get_CABLE_BISTtestCasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> TestCaseList = ModuleHelper.TestCaseList;
                ConfigTestSelection objTestSelect = null;

                for (int indexTest = 0; indexTest < TestCaseList.Count; indexTest++)
                {
                    if (TestCaseList[indexTest].IsSelected)
                    {
                        // Both carrier-mode enums are counted; once one is found, any later
                        // selected case adds it again, which affects only the count.
                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.CBL_BIST_CARRIER_MODE, true);

                        if (TestCaseList[indexTest].TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING)
                            objTestSelect = new ConfigTestSelection(ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING, true);
                        
                        if (objTestSelect != null)
                            bSlctlst.Add(objTestSelect);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> Get_CABLE_BISTtestCasesCount()" + ex);
            }
        }
        #region Cable_Testcases
        
        #region CBL_BIST_CARRIER_MODE_TEST
        /// <summary>
        /// Runs both carrier-mode cases from a single capture. It attaches, sets the HSADC
        /// calibration offset, starts streaming CC1 and HSADC, and captures BIST carrier mode on
        /// SOP'. The capture is decoded once, and the eye test and/or the bit test read that same
        /// decode. The finally block always removes the Gen2 CC capacitive load and detaches,
        /// including after an exception.
        /// </summary>
        public void Exe_CAB_BMC_PHY_TX_Testcases()
        {
            try
            {
                List<ConfigTestSelection> bSlctlst = null;
                Get_CABLE_BISTtestCasesCount(out bSlctlst);

                // The carrier-mode block runs when either carrier-mode case is selected.
                if (bSlctlst .Count > 0)
                {
                    TestCaseDetails BIST_CM_TX_UI = null;
                    TestCaseDetails BIST_CM_TX_Bits = null;
                    TestCaseDetails TestCase = null;

                    // If an enum is selected more than once, the last selected instance wins for
                    // its variable. TestCase keeps the first matching case in list order and
                    // supplies the display name for logging, streaming and capture.
                    foreach (TestCaseDetails objtestCase in ModuleHelper.TestCaseList)
                    {
                        if (objtestCase.IsSelected)
                        {
                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE)
                            {
                                BIST_CM_TX_UI = objtestCase;
                                if (TestCase == null)
                                    TestCase = objtestCase;
                            }
                            if (objtestCase.TestCaseEnum == ComplianceTestEnum.CBL_BIST_CARRIER_MODE_EYE_OPENING)
                            {
                                BIST_CM_TX_Bits = objtestCase;
                                if (TestCase == null)
                                    TestCase = objtestCase;
                            }
                        }
                    }

                    objHelper.DebugLogging(TestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), BIST_CM_TX_UI);

                    CableTesterModeSimulate_Attach();
                    objHelper.WaitFor(100);

                    // The offset is (backup × gradient + count) / gradient, which equals backup +
                    // count / gradient. Example: backup 0.5, count 10, gradient 20 gives (10 + 10)
                    // / 20 = 1.0. Gen2 uses its own offset count. Because these are doubles, a
                    // zero gradient yields infinity or NaN rather than an exception.
                    if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.HSADC))
                    {
                        double dGradient = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.HSADC].Gradient;

                        //updated to calculate according gradience offset count(gen1 and gen2)
                        if (FWAppObj.FWHost.ApplicationType == AppType.BrivatraGen2)
                            FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.HSADC].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * dGradient + PD_Helper.m_Gen2HSADCOffsetCount) / dGradient);
                        else
                            FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.HSADC].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * dGradient + PD_Helper.m_HSADCoffsetCount) / dGradient);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "HSADC Offset value: " + FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.HSADC].ConstantOffset.ToString("#0.######"));
                    }
                    if (FWAppObj.FWHost.ApplicationType == AppType.BrivatraGen2)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD_Helper.m_HSADCoffsetCount value :{0}", PD_Helper.m_Gen2HSADCOffsetCount));
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("PD_Helper.m_HSADCoffsetCount value :{0}", PD_Helper.m_HSADCoffsetCount));
                    // Only CC1 and the HSADC channel are streamed for this capture.
                    List<LSADC_Channel> etList = new List<LSADC_Channel>();
                    etList.Add(LSADC_Channel.CC1);
                    etList.Add(LSADC_Channel.HSADC);

                    objHelper.Start_Service(TestCase.DisplayName, etList, false, true);
                    if (FWAppObj.FWHost.ApplicationType == AppType.BrivatraGen2)
                    {
                        // The Gen2 CC capacitive load is enabled only for the capture; the finally
                        // block turns it off again.
                        objHelper.objTesterGen2.SetCCCapLoad(true);
                    }
                    // The returned string names the capture, and both the decoder and
                    // BistTestModule take it as their input.
                    string strFailGUID = objHelper.Capture_BIST_Carrier_Mode(SOP_TYPE.SOP_PRIME, TestCase, TestCase.DisplayName);
                    // The round trip through int leaves the value as EyeCrossPoint.UNKNOWN, which
                    // is then passed to both the decoder and the eye test.
                    int intValue = (int)EyeCrossPoint.UNKNOWN;
                    EyeCrossPoint eyeCross = (EyeCrossPoint)intValue;

                    PDProtocolDecode objPdDecoder2 = new PDProtocolDecode(PD_PORT_Type.CC1, true);
                    objPdDecoder2.Init_Msg(strFailGUID, false, false, eyeCross);

                    ModuleHelper.Calculategen2_grpnoise_pk_pk("Eye diagram");

                    BistTestModule objBistTest = new BistTestModule(objPdDecoder2, strFailGUID);

                    ReturnStatus bTestStatus = null;

                    if(BIST_CM_TX_UI != null)
                    { 
                        bTestStatus = objBistTest.ExecuteBIST_Test_TX_EYE(DUTType, SOP_TYPE.SOP, DUTPowerRole.DUT_Power_Neutral, eyeCross, BIST_CM_TX_UI.TestResultObject, strFailGUID, objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList);
                        // When both carrier-mode cases are selected, the end-log call for the eye
                        // case gets the extra true flag.
                        if (BIST_CM_TX_UI != null && BIST_CM_TX_Bits != null)
                        {

                            objHelper.DebugLogging(BIST_CM_TX_UI.DisplayName, false, DateTime.Now.ToLongTimeString(), BIST_CM_TX_UI, true);
                        }
                        else
                            objHelper.DebugLogging(BIST_CM_TX_UI.DisplayName, false, DateTime.Now.ToLongTimeString(), BIST_CM_TX_UI);
                    }

                    if (BIST_CM_TX_Bits != null)
                    {
                        // The bit test reads the same capture and message list as the eye test, so
                        // no second capture is taken.
                        bTestStatus = objBistTest.ExecuteBIST_Test_TX_BIT(DUTType, SOP_TYPE.SOP, DUTPowerRole.DUT_Power_Neutral, BIST_CM_TX_Bits.TestResultObject, strFailGUID, objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList);
                        objHelper.DebugLogging(BIST_CM_TX_Bits.DisplayName, false, DateTime.Now.ToLongTimeString(), BIST_CM_TX_Bits);
                    }
                }
            }
            catch (Exception ex)
            {
                // The finally block still removes the load and detaches after this catch.
                objHelper.WaitFor(100);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C2 : Exe_CAB_BMC_PHY_TX_Testcases() -> ", ex);
            }
            finally
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.BrivatraGen2)
                {
                    objHelper.objTesterGen2.SetCCCapLoad(false);
                }
                objHelper.WaitFor(100);
                CableTesterModeSimulate_Detach();
            }
        }
        #endregion CBL_BIST_CARRIER_MODE_TEST

        #region CPT_2_BCM_TX1  -PT_13_5_3_PHY_RX_INT_REJ Test
        #region CABLE_PHY_RX_INT_REJ
        /// <summary>
        /// Interference-rejection test on SOP'. It turns off sniffing, sets the cable spec
        /// revision, makes the tester the external BIST master, starts streaming with no ADC
        /// channels and attaches. After the orientation check it sends the BIST frames with the
        /// noise groups and then unplugs. The finally block stops the service and turns sniffing
        /// back on, on every path including the early returns. The return value stays false.
        /// </summary>
        public bool CABLE_PHY_RX_INT_REJ(TestCaseDetails testObj)
        {
            bool status = false;

            try
            {
                // Restored to true in the finally block, so sniffing resumes even after an early
                // return or an exception.
                DataStreamService.enSniffer = false;// Disables any other Snifing activities
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SPEC_REVISION_CBL);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team
                DevPdCtrl.DisableGroupNoise();
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_MASTER);
                objHelper.Start_Service(testObj.DisplayName, null, false, false);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team

                CableTesterModeSimulate_Attach();

                #region Cable Orientation check

                // Returning here still runs the finally block, which stops the service and
                // re-enables the sniffer.
                if (objHelper.IsuserStopped())
                    return false;

                // The orientation check runs only when CC2 is the active line. If it fails, the
                // case is marked Warning with the helper's message, the tester is unplugged and
                // noise is disabled. Stop_Service is called here and again in the finally block.
                int iCCLineActive = DevPdCtrl.GetCCLineActive();
                if (iCCLineActive == 2) // CC2
                {
                    bool bcableStatus = false;
                    string strMsg = string.Empty;
                    bcableStatus = Get_CableOrientationStatus_ToRunNoiseTest(out strMsg);
                    if (!bcableStatus)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc(strMsg, -1, false);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_UNPLUG_PORT1);
                        DevPdCtrl.DisableGroupNoise();
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }
                }

                #endregion Cable Orientation check

                // Adds four sub-results to the case: the no-noise identification frame and noise
                // groups 1 to 3.
                Send_GroupNoise_Signals_Cable(testObj.TestResultObject, SOP_TYPE.SOP_PRIME);

                #region Disable All CBL Rx tests

                // Detach, unplug, a 20 ms wait and noise-off run in that order only after a normal
                // return from the noise sequence; after an exception the catch skips them.
                CableTesterModeSimulate_Detach();

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_UNPLUG_PORT1);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team
                DevPdCtrl.DisableGroupNoise();

                #endregion Disable All CBL Rx tests

                // Group 3's index is recorded here, after noise is off; the helper records groups
                // 1 and 2 itself.
                GetNoiseGrpMsgIndex("Noise Group 3");

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : CABLE_PHY_RX_INT_REJ() -> ", ex);
            }
            finally
            {
                // Receive noise is cleared with EnableGen2RxNoise(0) only on noise boards of
                // revision 3 or later.
                if(PD_Helper.BoardCaliData.Systemdata.NoiceBoard_Revision >= 3)
                {
                    DevPdCtrl.EnableGen2RxNoise(0);
                }
                objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
                DataStreamService.enSniffer = true;
            }

            return status;
        }
        #endregion CABLE_PHY_RX_INT_REJ
        #region Send_GroupNoise_Signals

        /// <summary>
        /// Builds four sub-results numbered 0 to 3, each named after the test with its own suffix,
        /// and disables PR, VCONN and DR swaps. It first sends one noise-free BIST frame, then the
        /// same burst under each of three noise groups. Each result is validated and added to
        /// testInfo before the next stage, so an exception part way leaves the results already
        /// added in place.
        /// </summary>
        private void Send_GroupNoise_Signals_Cable(PDTestResult testInfo, SOP_TYPE soptype)
        {
            try
            {
                PDTestResult objIDenSignal = new PDTestResult(testInfo.TestName + "1_Tstr", 0);
                PDTestResult objNgList1 = new PDTestResult(testInfo.TestName + "2_NoiseGrp1", 1);
                PDTestResult objNgList2 = new PDTestResult(testInfo.TestName + "3_NoiseGrp2", 2);
                PDTestResult objNgList3 = new PDTestResult(testInfo.TestName + "4_NoiseGrp3", 3);

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLED, false, false);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.DISABLED, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DISABLED);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_MASTER);
                // The live message count is read before the first frame is sent, and
                // GetUpdatedMsgs(0) after the 1000 ms wait collects what arrived since.
                objHelper.GetMsgCount(DecodeSrc.PD_MSG_LIVE);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, soptype, true, false);

                objHelper.WaitFor(1000);
                GetUpdatedMsgs(0);

                uint uiGoodCRCCount, uiBadCount;
                // A non-zero value from ReadBistGoodCRCCount marks the noise-free frame as passed;
                // zero marks it failed with the no-GoodCRC description. The log text states a
                // fixed sent count of 2, while one frame is sent here.
                uint uiSent = DevPdCtrl.ReadBistGoodCRCCount(out uiGoodCRCCount, out uiBadCount);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Sent BIST Count: 2, REceived BIST count: " + uiSent.ToString());
                if (uiSent != 0)
                    objIDenSignal.UpdateTestResult(TestResult.Success);
                else
                {
                    objIDenSignal.UpdateTestResult(TestResult.Failed);
                    objIDenSignal.UpdateTestDesc("No GoodCRC received from DUT for BIST Test Data message from Tester", -1, false);
                }

                testInfo.AddTest(objIDenSignal);

                #region Noise Group 1

                // NOISE_TYPE 1 selects the G2 generator, which uses the shared reference voltage
                // and both counts for every group. Any other value selects the G1 generator, which
                // uses NOISE_REF_VOLT for group 1 and separate Gen1 reference voltages for groups
                // 2 and 3.
                if (ModuleHelper.NOISE_TYPE == 1)
                    DevPdCtrl.Set_NoiseGroup_G2(NoiseEnum.ENABLED, ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_750kCOUNT, ModuleHelper.NOISE_5MCount);
                else
                    DevPdCtrl.Set_NoiseGroup_G1(NoiseEnum.ENABLED, ModuleHelper.NOISE_REF_VOLT);

                // Each noise group sends m_iNgBistCnt BIST frames and is then validated into its
                // own sub-result.
                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, soptype, true, false);

                Validate_BISTwith_Noise(objNgList1);

                testInfo.AddTest(objNgList1);

                // Packets are read after each group and before its index is recorded, so each
                // index marks where that group's messages end.
                objHelper.Read_All_Packets_Dynamic_Delay(180, 10);
                GetNoiseGrpMsgIndex("Noise Group 1");

                #endregion Noise Group 1

                #region Noise Group 2

                if (ModuleHelper.NOISE_TYPE == 1)
                    DevPdCtrl.Set_NoiseGroup_G2(NoiseEnum.NOISE_GROUP_2, ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_750kCOUNT, ModuleHelper.NOISE_5MCount);
                else
                    DevPdCtrl.Set_NoiseGroup_G1(NoiseEnum.NOISE_GROUP_2, ModuleHelper.NOISE_REF_VOLT_Gen1_NG2);

                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, soptype, true, false);

                Validate_BISTwith_Noise(objNgList2);

                testInfo.AddTest(objNgList2);

                objHelper.Read_All_Packets_Dynamic_Delay(180, 10);
                GetNoiseGrpMsgIndex("Noise Group 2");
                #endregion Noise Group 2

                #region Noise Group 3

                if (ModuleHelper.NOISE_TYPE == 1)
                    DevPdCtrl.Set_NoiseGroup_G2(NoiseEnum.NOISE_GROUP_3, ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_750kCOUNT, ModuleHelper.NOISE_5MCount);
                else
                    DevPdCtrl.Set_NoiseGroup_G1(NoiseEnum.NOISE_GROUP_3, ModuleHelper.NOISE_REF_VOLT_Gen1_NG3);

                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, soptype, true, false);

                Validate_BISTwith_Noise(objNgList3);

                testInfo.AddTest(objNgList3);

                objHelper.Read_All_Packets_Dynamic_Delay(180, 10);

                #endregion Noise Group 3

                // The end of the receive-only BIST is signalled before the generator is disabled.
                // The disable call matches the generator type chosen by NOISE_TYPE.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RXONLY_TEST_DONE);

                if (ModuleHelper.NOISE_TYPE == 1)
                {
                       DevPdCtrl.DisableGen2();
                }
                else
                    DevPdCtrl.DisableGroupNoise();
            }
            catch (System.Exception ex)
            {
                // On an exception the generator is not disabled here; the caller's cleanup turns
                // noise off.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : Send_GroupNoise_Signals_Cable() -> ", ex);
            }
        }

        #endregion Send_GroupNoise_Signals
        #endregion CPT_2_BCM_TX1  -PT_13_5_3_PHY_RX_INT_REJ Test

        #region CPT_1_BUS_IDLE_STATE- CABLE_PHY_RX_BUSIDL
        /**************************************************************************************************************************
         *===========================================================================================================================
            @Test Name: CPT_1_BUS_IDLE_STATE
            1) A BIST Carrier mode is applied. A BIST Data is send with no noise. So with no noise BIST will pass always. Check whether cable responds with goodCRC.
            2) But for BIST data message, Cable Terminator should respond with GoodCRC. Apply noise and check whether Cable responds with GoodCRC. It is considered as Fatal now.
            3) Check whether cable has turned off the VCONN suppy.
         *===========================================================================================================================
        ***************************************************************************************************************************/
        #region CABLE_PHY_RX_BUSIDL
        public bool CABLE_PHY_RX_BUSIDL(TestCaseDetails testObj)
        {
            // status is never set to true, so the method returns false on every path.
            bool status = false;
            try
            {
                // Only VCONN is streamed during this test.
                List<LSADC_Channel> ListAllAdcChannels = new List<LSADC_Channel> { LSADC_Channel.VCONN };

                // PD_CC_CAP is set before streaming starts and set again in the cleanup after the
                // catch.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PD_CC_CAP);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team
                objHelper.WaitFor(100);
                objHelper.Start_Service(testObj.DisplayName, ListAllAdcChannels, false, true);

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SPEC_REVISION_CBL);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_MASTER);

                //Enable_BIST_Mode
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX_START);


                #region Noise Signals

                // Three sub-results with indices 0 to 2: the noise-free frame, bus-idle noise, and
                // the decoded HSADC trace.
                TestCaseHelper.PDTestResult objIDenSignal = new PDTestResult(testObj.DisplayName + "1", 0);
                TestCaseHelper.PDTestResult objNgList1 = new PDTestResult(testObj.DisplayName + "2", 1);
                TestCaseHelper.PDTestResult objNgList2 = new PDTestResult(testObj.DisplayName + "3", 2);


                // Connect Unplug Cable

                CableTesterModeSimulate_Attach();

                #region Cable Orientation check

                // Unlike the interference test, a failed check here also disables noise parameters
                // and detaches before unplugging and stopping the service.
                int iCCLineActive = DevPdCtrl.GetCCLineActive();
                if (iCCLineActive == 2) // CC2
                {
                    bool bcableStatus = false;
                    string strMsg = string.Empty;
                    bcableStatus = Get_CableOrientationStatus_ToRunNoiseTest(out strMsg);
                    if (!bcableStatus)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc(strMsg, -1, false);
                        DevPdCtrl.Set_NoiseParameters(NoiseControlEnum.DISABLE_NOISE, false);
                        CableTesterModeSimulate_Detach();
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_UNPLUG_PORT1);
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }
                }

                #endregion Cable Orientation check

                // RX1_NOISE is configured before the noise-free frame; the frame is sent without
                // enabling a noise pattern.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX1_NOISE);

                #region Send BIST Msg with no noise

                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, SOP_TYPE.SOP_PRIME, true, false);

                // The noise-free frame is validated against the messages on the live CC line.
                Validate_BIST_testData(objIDenSignal, objHelper.m_StrmSrv.GetCCLineMsg, false);

                testObj.TestResultObject.AddTest(objIDenSignal);

                #endregion Send BIST Msg with no noise
                // This stop check reads StopRunSequence directly, while later checks call
                // IsuserStopped. Both early returns bypass the cleanup after the catch block.
                if (FWAppObj.FWHost.StopRunSequence)
                {
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    objHelper.WaitFor(100);
                    return false;
                }

                #region Bus Idle Noise

                // Takes a message-count snapshot, enables the first bus-idle noise pattern and
                // waits 500 ms before sending. The frame's responses are then gathered and
                // validated against m_msgList.
                objHelper.GetMsgCount(DecodeSrc.PD_MSG_LIVE);
                DevPdCtrl.Set_NoiseBusIdle(NoiseEnum.BUSIDLE_T1);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX1_NOISE);
                System.Threading.Thread.Sleep(500);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, SOP_TYPE.SOP_PRIME, true, false);

                GetUpdatedMsgs(0);

                ValidateBIST_BusIdle2(objNgList1, m_msgList);

                testObj.TestResultObject.AddTest(objNgList1);

                #endregion Bus Idle Noise
                // RX1 is ended and RX2 noise configured, then the tester is unplugged and bus-idle
                // noise is turned off before the second pattern is set up.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX1_END);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX2_NOISE);

                #region Bus Idle Noise 2

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_UNPLUG_PORT1);
                System.Threading.Thread.Sleep(20);// Delay Added from firmware team
                DevPdCtrl.DisableBusIdleNoise(false);

                System.Threading.Thread.Sleep(100);

                if (objHelper.IsuserStopped())
                {
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    objHelper.WaitFor(100);
                    return false;
                }

                objHelper.GetMsgCount(DecodeSrc.PD_MSG_LIVE);
                // The second bus-idle pattern gets the same reference voltage for both DAC values.
                DevPdCtrl.Set_NoiseBusIdle(NoiseEnum.BUSIDLE_T2);
                DevPdCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_REF_VOLT, NoiseEnum.BUSIDLE_T2);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.EXT_BIST_RX1_NOISE);

                // The HSADC is configured before the 600 kHz-mode frame is sent. Reading starts
                // 200 ms after the send, runs for about 2000 ms and then stops. After 500 ms more,
                // the trace is saved to the signal folder under BUS_IDLE_Cable_HSADC.
                DevPdCtrl.ConfigHsadc(10, 8);
                System.Threading.Thread.Sleep(500);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_600KHz, 1, SOP_TYPE.SOP_PRIME, true, false);
                objHelper.WaitFor(200);
                objHelper.m_StrmSrv.StartHsadcRead(10000000);
                objHelper.WaitFor(2000);
                objHelper.m_StrmSrv.StopHsadcRead(false);
              
                objHelper.WaitFor(500);

                objHelper.PushHSADC_Trace(ModuleHelper.DirSignalFolder, "BUS_IDLE_Cable_HSADC");

                #endregion Bus Idle Noise 2

                // The service is stopped before the saved HSADC file is decoded, so this
                // sub-result is judged offline from the file, not from live messages.
                objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                #region Test BUS Idle Branch

                System.Threading.Thread.Sleep(1000); // Few Delay External Test machine to load CC2.csv file
                // The decode timer is set here and is not restored in this method.
                FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 10;
                PDProtocolDecode objPdDecodeCab = new PDProtocolDecode(PD_PORT_Type.NONE, false);  // For Cable
                // The decoder reads the file name stored for the HSADC channel in the stream
                // service's signal-data dictionary. A missing entry throws and goes to the catch.
                string strConfigFileHSADC = objHelper.m_StrmSrv.dictBrivatraWmfSignalData[(int)LSADC_Channel.HSADC].FileName;
                objPdDecodeCab.Init_Msg(strConfigFileHSADC, false, false, EyeCrossPoint.UNKNOWN);
                ValidateBIST_BusIdle3(objNgList2, objPdDecodeCab, SOP_TYPE.SOP_PRIME);
                ModuleHelper.Calculategen2_grpnoise_pk_pk("BUS idle");

                testObj.TestResultObject.AddTest(objNgList2);

                System.Threading.Thread.Sleep(20);// Delay Added from firmware team


                #endregion Test BUS Idle Branch


                #endregion Noise Signals

            }
            catch (System.Exception ex)
            {
                // HSADC is disabled only on the exception path. The cleanup below then runs for
                // both normal and exception exits.
                DevPdCtrl.DisableHsadc();
                objHelper.WaitFor(100);
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : CABLE_PHY_RX_BUSIDL() -> ", ex);
            }

            // The common cleanup turns noise off, detaches, unplugs and restores PD_CC_CAP, then
            // waits 100 ms. Early returns do not reach it and use their own cleanup.
            DevPdCtrl.Set_NoiseParameters(NoiseControlEnum.DISABLE_NOISE, false);
            CableTesterModeSimulate_Detach();
            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_UNPLUG_PORT1);
            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PD_CC_CAP);              
            objHelper.WaitFor(100);
            return status;
        }
        #endregion CABLE_PHY_RX_BUSIDL
        #endregion CPT_1_BUS_IDLE_STATE- CABLE_PHY_RX_BUSIDL
        #endregion Cable_Testcases
    }
}
