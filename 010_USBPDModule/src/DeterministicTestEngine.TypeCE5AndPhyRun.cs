/*
 * Runs two USB Power Delivery test flows on the tester: the TD.PD.C.E5 DRP connection-detection
 * test and the batch run of the selected physical-layer (PHY) tests. For the DRP test,
 * Config_TD_PD_C_E5 loads a timed sequence of Type-C termination changes into the tester.
 * TD_PD_C_E5_DRP then reads the logged power-level-change events and uses their timestamps as
 * windows into the captured CC and CurrentCh samples for its timing and voltage checks.
 * ExecutePhysicallayer_tests asks Get_Deterministic_PHYTestcasesCount whether any PHY test is
 * selected, then walks ModuleHelper.TestCaseList twice so that E7, E8, E18 and E20 run after every
 * other PHY test. Config_TD_PD_PHY_E1_BIST_Test_Data_1 either starts BIST test data directly or
 * builds a group of numbered extended messages.
 */
using AppFrameWork;
using RealTimeDataModule = AppFrameWork.RealTimeDataModule;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using System.Linq;
using System.Windows.Forms;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Builds and sends the E5 termination sequence on the CC line named by iCClineActive, then
        /// blocks until the tester has had time to transmit it. Tester communication is switched
        /// off while the group is built and switched back on just before it is sent. Exceptions are
        /// logged and swallowed, so callers get no error signal; if one occurs before the flag is
        /// set back, IsTesterCommEn is left false.
        /// </summary>
        public void Config_TD_PD_C_E5(int iCClineActive)
        {
            // Tester communication stays off while the message group is assembled; it is
            // re-enabled only once the whole group is ready to send.
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgCfg _fwMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                FwMsgGrp _fwMsgConfig = new FwMsgGrp();
                _fwMsgConfig.cfgType = FwMsgCfgType.TypeC_TX;
                // The group starts with a non-PD buffer entry for the Type-C controller, so the
                // termination commands below come after it in transmit order.
                _fwMsgConfig.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.TypeCController, 500));

                bool bCC1 = true;
                // Only the value 2 selects CC2; 1 and any other value, including 0, drive CC1.
                if (iCClineActive == 2) bCC1 = false;
                uint iEpmPwrDly = 700;
              
                // The first five commands act on the chosen line, with timing arguments of 700,
                // 4000, 4000, 700 (iEpmPwrDly) and 700. They step it through Ra, Rd, toggling and
                // default terminations, with the boolean flag set for the Rd step and the first
                // toggle step only.
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(bCC1, false, TypeCPinTerminations.Ra, 700));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(bCC1, true, TypeCPinTerminations.Rd, 4000));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(bCC1, true, TypeCPinTerminations.ToggleBetweenDefaultToUsb, 4000));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(bCC1, false, TypeCPinTerminations.ToggleBetweenDefaultToUsb, iEpmPwrDly));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(bCC1, false, TypeCPinTerminations.Default, 700));
                // The last four commands do not follow bCC1. They use every combination of the two
                // flags (true/true, true/false, false/true, false/false) with toggling
                // terminations, each with the same 700 delay.
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(true, true, TypeCPinTerminations.ToggleBetweenDefaultToUsb, iEpmPwrDly));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(true, false, TypeCPinTerminations.ToggleBetweenDefaultToUsb, iEpmPwrDly));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(false, true, TypeCPinTerminations.ToggleBetweenDefaultToUsb, iEpmPwrDly));
                _fwMsgConfig.msgList.Add(GetTypeC_Cfg_Commands(false, false, TypeCPinTerminations.ToggleBetweenDefaultToUsb, iEpmPwrDly));

                // Communication has to be enabled again before the group is handed to the tester
                // and the controller configuration changes.
                objTester.IsTesterCommEn = true; 
                objTester.ConfigGroupMsgs(_fwMsgConfig, FwMsgGroupCategory.CC1_VCONN1_VCONN2);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SonySinkTest);
                // The wait lasts as long as GetTotalTime_TX reports for the whole group. The
                // checks in TD_PD_C_E5_DRP read events that this sequence produces, so those
                // checks only see them once the wait has passed.
                int iTxTime = _fwMsgConfig.GetTotalTime_TX();
                objTstrComm.WaitFor(iTxTime);
                // The arguments 3, 30 and 0 are passed through unchanged to
                // VerifyChangeInMsgCount.
                objTstrComm.VerifyChangeInMsgCount(3, 30, 0);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the DRP test goes on to read whatever events were
                // captured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->Config_TD_PD_C_E5() " + ex);
            }
        }
        //TD.PD.C.E5. Connection Detection test TD.PD.C.E5_DRP
        public bool TD_PD_C_E5_DRP(TestCaseDetails testObj)
        {
            // bRet is only ever assigned false, so this method returns true only from the early
            // exit when fewer than ten power-level events were logged. A full run returns false,
            // and its verdict lives in testObj.TestResultObject instead. Each check below calls
            // UpdateTestResult on its own; how those calls combine into the final verdict is
            // decided by TestResultObject.
            bool bRet = false;
            RealTimeDataModule.RTDataMeasInfo rTDataMeasInfo = null;
            try
            {
                // The capture covers VBus/current and both CC lines so that either CC channel can
                // be measured later, whichever one mCC ends up selecting.
                List<LSADC_Channel> _lstChannel = new List<LSADC_Channel>();
                _lstChannel.Add(LSADC_Channel.CurrentCh);
                _lstChannel.Add(LSADC_Channel.CC1);
                _lstChannel.Add(LSADC_Channel.CC2);
                objTstrComm.Start_Service(testObj.DisplayName, _lstChannel, false, false, false);
                PDSecTest _CC_Ra_TDP_Rd_TDP = new PDSecTest(testObj.DisplayName + " CC Doesnt reach the target voltage within 100ms", "", TestResult.Untested);
                PDSecTest _VBus_range_after_Ra = new PDSecTest(testObj.DisplayName + " VBus range after 1 kΩ to GND on CC", "", TestResult.Untested);
                PDSecTest _VBus_range_after_Ra_VCONN = new PDSecTest(testObj.DisplayName + " VBus range after 1 kΩ to GND on VCONN", "", TestResult.Untested);
                PDSecTest _VBus_range_after_Rd_minus20 = new PDSecTest(testObj.DisplayName + " VBus range after 5.1 kΩ -20%", "", TestResult.Untested);
                PDSecTest _VBus_range_after_Rd_plus20 = new PDSecTest(testObj.DisplayName + " VBus range after 5.1 kΩ +20%", "", TestResult.Untested);
                PDSecTest _VBus_range_after_Rd_drp = new PDSecTest(testObj.DisplayName + " VBus range after CC drop and wait for tDrpMaxVbusOff (670 ms)", "", TestResult.Untested);
                // The reference is taken before the sequence runs, and the count and indexing
                // below read it only after Config_TD_PD_C_E5 has waited out the transmit time.
                List<PDMessage> _lstSys_logevents = objTstrComm.m_StrmSrv.GetAssertionMsgs;
                int iCCLineActive = objTester.GetCCLineActive();   //iCCLineActive === 1 CC1=PD-Analyzer, iCCLineActive ===2 CC2=PD-Analyzer

                objTester.IsTesterCommEn = true;
                // The tester is placed in Type-C controller mode and given 30 ms before the E5
                // sequence is loaded, which itself switches to the sink-test configuration.
                objTester.SetControllerConfiguration(ControllerConfigEnum.TypeCController);
                objTstrComm.WaitFor(30);
                Config_TD_PD_C_E5(iCCLineActive);
                LSADC_Channel mCC = LSADC_Channel.CC2;
                if (iCCLineActive == 1) mCC = LSADC_Channel.CC1;

                // Power-level events are counted here, so past this check the entries [1], [2],
                // [3], [5] and [9] read after the filter below are present.
                if (_lstSys_logevents.Count(e => e != null && e.msgType == MsgType.TypeC_PowerLevelChanges) < 10)
                {
                    // With fewer than ten power-level events the test stops the capture and
                    // returns true without setting a pass or fail result. This also keeps the [1]
                    // to [9] indexing below inside the list.
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return true;
                }
                // Removes every entry that is not a power-level change, in place. Decrementing i
                // after RemoveAt makes the loop re-check the element that shifted into slot i.
                // After the loop, index n means the (n+1)th power-level event.
                for (int i = 0; i < _lstSys_logevents.Count; i++)
                {
                    if (_lstSys_logevents[i].msgType != MsgType.TypeC_PowerLevelChanges)
                    {
                        _lstSys_logevents.RemoveAt(i);
                        i--;
                    }
                }
                // The gap between the second and third power-level events is the window in which
                // the CC line toggles.
                double dTimeDiff = _lstSys_logevents[2].dStartTime - _lstSys_logevents[1].dStartTime;
                double dTime100msBefore = 0;
                double dTime100msAfter = 0;
                double iCCLevelBefore = 0;

                // Averages the CC channel over half the window, starting at the second event, and
                // returns the two averages through the out parameters.
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)mCC, _lstSys_logevents[1].dStartTime, dTimeDiff / 2, out dTime100msBefore, out dTime100msAfter, true);

                // The threshold is the midpoint of the two averages. For example, averages of 1.6
                // V and 0.4 V give 1.0 V, so falling edges are looked for across 1.0 V.
                iCCLevelBefore = (dTime100msBefore + dTime100msAfter) / 2;
                Edge _edge = new Edge(iCCLevelBefore, 0.1, EdgeType.Falling);
                // Collects the CC edges over the full window from the second event to the third.
                rTDataMeasInfo = FWAppObj.FWHost.RTDataManager.GetEdgeList((int)mCC, _lstSys_logevents[1].dStartTime, dTimeDiff, _edge);

                double dEdgeValue = 0, dRising = 0, dFalling = 0;
                if (rTDataMeasInfo.EdgeList.Count > 0)
                {
                    int iFalingIndex = 0;
                    // If the first edge found is rising, the scan starts at index 1 so that each
                    // pass begins on a falling edge.
                    if (rTDataMeasInfo.EdgeList[0].Type == EdgeType.Rising) iFalingIndex = 1;
                    // The index steps by 2 and stops below 20, so at most ten periods are checked,
                    // whether the scan starts at index 0 or 1.
                    while (iFalingIndex < 20)
                    {
                        // Each period is read as three consecutive edge timestamps, converted from
                        // ticks to time. dRising is the gap from edge i to edge i+1 and dFalling
                        // the gap from edge i+1 to edge i+2. When fewer than i+3 edges exist, the
                        // previous pass's values are reused. If no period was ever measured, both
                        // are 0, so the sum is 0 ms and the ratio 0/0 is NaN, which fails both
                        // range checks.
                        if (rTDataMeasInfo.EdgeList.Count > iFalingIndex + 2)
                        {
                            dRising = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)rTDataMeasInfo.EdgeList[iFalingIndex + 1].EdgeValue) - FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)rTDataMeasInfo.EdgeList[iFalingIndex].EdgeValue);
                            dFalling = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)rTDataMeasInfo.EdgeList[iFalingIndex + 2].EdgeValue) - FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)rTDataMeasInfo.EdgeList[iFalingIndex + 1].EdgeValue);
                        }
                        // The two gaps add up to one full period, and multiplying by 1000 turns it
                        // into milliseconds. For example, 0.030 s + 0.040 s gives 70 ms, which
                        // lies inside the 45 to 105 window and passes.
                        dEdgeValue = (dFalling + dRising) * 1000;

                        if (dEdgeValue >= 45 && dEdgeValue <= 105)
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("tUutSrc + tUutSink = " + dEdgeValue.ToString("###.##") + " .Expected Limit : 50 - 100ms", -1, false);
                        }
                        // dFalling is taken as a percentage of the full period. With the numbers
                        // above, 0.040 / 0.070 × 100 ≈ 57.1 %, inside 25 to 75, so it passes.
                        double dEdgeValue1 = (dFalling / (dFalling + dRising)) * 100;
                        if (dEdgeValue1 >= 25 & dEdgeValue1 <= 75)
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("tUut source ratio is " + dEdgeValue1.ToString() + " .Expected renge is 30% to 70%", -1, false);
                        }
                        iFalingIndex = iFalingIndex + 2;
                    }
                }
                else
                {
                    // An empty edge list means no falling edge crossed the midpoint threshold in
                    // the window, and this is reported as Error rather than Fail.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("EdgeList is incomplete", -1, false);
                }

                // The second check averages the CC line over the whole interval from the third
                // power-level event to the fourth.
                dTimeDiff = _lstSys_logevents[3].dStartTime - _lstSys_logevents[2].dStartTime;
                dTime100msBefore = 0; dTime100msAfter = 0; iCCLevelBefore = 0;
                iCCLevelBefore = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)mCC, _lstSys_logevents[2].dStartTime, dTimeDiff, true);

                // The average must lie between 0.85 V and 2.45 V inclusive; the failure text
                // reports the measured value.
                if (iCCLevelBefore >= 0.85 && iCCLevelBefore <= 2.45)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("Average value of CC level is " + iCCLevelBefore.ToString() + "V. Expected range is 0.85 - 2.45", -1, false);
                }
                double iVBusLeavel;
                // Reads the CurrentCh channel 600 ms after the sixth power-level event; the time
                // offsets here are in the same units as dStartTime. The sample must lie between
                // 4.40 and 5.50 inclusive.
                iVBusLeavel = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.CurrentCh, _lstSys_logevents[5].dStartTime + 0.600);
                if (iVBusLeavel >= 4.40 && iVBusLeavel <= 5.50)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("VBus voltage leavel is " + iVBusLeavel.ToString() + "V. Expected range is 4.4 - 5.25", -1, false);
                }

                double iVBusRange;
                // Reads the same channel 700 ms after the tenth power-level event. The sample must
                // lie between 0 and 0.8 inclusive.
                iVBusRange = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.CurrentCh, _lstSys_logevents[9].dStartTime + 0.700);
                if (iVBusRange >= 0 && iVBusRange <= 0.8)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("VBus voltage leavel is " + iVBusRange.ToString() + "V. Expected range is 0.0 - 0.8", -1, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an index or null error while reading events, ends the
                // checks early. The capture is still stopped below.
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->TD_PD_C_E5_DRP() " + ex);
            }
            // The capture is stopped after the checks and after any caught exception. Only the
            // early return above stops it on its own path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bRet;
        }
        /// <summary>
        /// Runs every selected PHY test in two passes over ModuleHelper.TestCaseList. The first
        /// pass runs E1 to E6, E9 to E17, E19 and E21 to E23 in list order. The second pass runs
        /// E7, E8, E18 and E20, so those four always follow the others wherever they sit in the
        /// list.
        /// </summary>
        public bool ExecutePhysicallayer_tests()
        {
            // bRet is never set to true, so the method returns false whether or not any test ran.
            bool bRet = false;

            try
            {
                List<ConfigTestSelection> tSelectionList = null;
                // The out list is created before anything else in
                // Get_Deterministic_PHYTestcasesCount, so it is never null here even if that
                // method failed part way through.
                Get_Deterministic_PHYTestcasesCount(out tSelectionList);
                if (tSelectionList.Count > 0)
                {
                    // Deterministic test mode is set once, before the first pass, and only when at
                    // least one PHY test is selected.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                    // A test case matches at most one enum branch. Unselected cases and non-PHY
                    // cases are skipped.
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testCaseDetails = ModuleHelper.TestCaseList[i];
                        if (testCaseDetails.IsSelected)
                        {
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E1_BIST_Test_Data)
                            {
                                // Every test is bracketed by a start and an end DebugLogging call
                                // that carries the current time, so the log shows how long each
                                // test took.
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E1_BIST_Test_Data(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E2_BIST_Receiver_Mode)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E2_BIST_Receiver_Mode(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E3_BIST_Transmitter_Mode)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E3_BIST_Transmitter_Mode(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E5_Transmitter_Collision_Avoidance)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E5_Transmitter_Collision_Avoidance(testCaseDetails);
                                // After E5, tester communication, deterministic mode and the
                                // message revision are restored, with a 500 ms wait, so that later
                                // tests start from the same tester state.
                                objTester.IsTesterCommEn = true;
                                objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                                objTstrComm.WaitFor(500);
                                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E6_Receiver_Swing_Tolerance)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E6_Receiver_Swing_Tolerance(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }

                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E9_Valid_SOP_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E9_Valid_SOP_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E10_Invalid_SOP_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E10_Invalid_SOP_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E11_Valid_SOP_P_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E11_Valid_SOP_P_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E12_Invalid_SOP_P_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                // E12 re-asserts deterministic mode and waits 100 ms before it
                                // starts, after the start has been logged.
                                objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                                objTstrComm.WaitFor(100);
                                TD_PD_PHY_E12_Invalid_SOP_P_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E13_Valid_SOP_PP_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E13_Valid_SOP_PP_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E14_Invalid_SOP_PP_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E14_Invalid_SOP_PP_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                // E15 restores the full tester state before it runs, with a 2000
                                // ms wait, rather than after.
                                objTester.IsTesterCommEn = true;
                                objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                                objTstrComm.WaitFor(2000);
                                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                                TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E16_Valid_Hard_Reset_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E16_Valid_Hard_Reset_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E17_Invalid_Hard_Reset_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                // After E17, SOP error decoding is switched off on the port A
                                // decoder, so later decoding does not run in that mode.
                                objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_pdClassFact.enSOPErrDecodeMode= false;
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E19_Invalid_Cable_Reset_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E21_Preamble)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E21_Preamble(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }

                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                        }
                    }
                }
                // The second pass uses the same selection check, so it runs only when at least one
                // PHY test is selected.
                if (tSelectionList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testCaseDetails = ModuleHelper.TestCaseList[i];
                        if (testCaseDetails.IsSelected)
                        {
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(testCaseDetails);
                                // E7 and E8 each end with the same restore as E5: communication
                                // on, deterministic mode, a 500 ms wait and the message revision.
                                objTester.IsTesterCommEn = true;
                                objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                                objTstrComm.WaitFor(500);
                                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(testCaseDetails);
                                objTester.IsTesterCommEn = true;
                                objTester.SetControllerConfiguration(ControllerConfigEnum.DeterministicTestMode);
                                objTstrComm.WaitFor(500);
                                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }

                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E18_Valid_Cable_Reset_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E18_Valid_Cable_Reset_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                            if (testCaseDetails.TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E20_EOP_Framing)
                            {
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, true, DateTime.Now.ToLongTimeString(), testCaseDetails);
                                TD_PD_PHY_E20_EOP_Framing(testCaseDetails);
                                objTstrComm.DebugLogging(testCaseDetails.DisplayName, false, DateTime.Now.ToLongTimeString(), testCaseDetails);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops both passes at the current test. It is only logged, so the
                // remaining selected tests do not run.
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->ExecutePhysicallayer_tests() " + ex);
            }
            return bRet;
        }
        /// <summary>
        /// Despite the name, this returns a list rather than a number: one ConfigTestSelection,
        /// flagged true, for each selected test case whose enum is one of the PHY tests E1 to E23.
        /// The entries follow TestCaseList order, and a duplicated test case gives a duplicate
        /// entry.
        /// </summary>
        public void Get_Deterministic_PHYTestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The list is assigned before the try block, so callers always get a non-null list.
            // After an exception it holds only the entries added before the failure.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> _TestCaseDetailsList = ModuleHelper.TestCaseList;
                ConfigTestSelection selection = null;
                for (int i = 0; i < _TestCaseDetailsList.Count; i++)
                {
                    // selection is reset on each pass so that a selected non-PHY test does not
                    // re-add the previous PHY entry.
                    selection = null;
                    if (_TestCaseDetailsList[i].IsSelected)
                    {
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E1_BIST_Test_Data)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E1_BIST_Test_Data, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E2_BIST_Receiver_Mode)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E2_BIST_Receiver_Mode, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E3_BIST_Transmitter_Mode)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E3_BIST_Transmitter_Mode, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E5_Transmitter_Collision_Avoidance)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E5_Transmitter_Collision_Avoidance, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E6_Receiver_Swing_Tolerance)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E6_Receiver_Swing_Tolerance, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E9_Valid_SOP_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E9_Valid_SOP_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E10_Invalid_SOP_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E10_Invalid_SOP_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E11_Valid_SOP_P_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E11_Valid_SOP_P_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E12_Invalid_SOP_P_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E12_Invalid_SOP_P_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E13_Valid_SOP_PP_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E13_Valid_SOP_PP_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E14_Invalid_SOP_PP_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E14_Invalid_SOP_PP_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E16_Valid_Hard_Reset_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E16_Valid_Hard_Reset_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E17_Invalid_Hard_Reset_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E17_Invalid_Hard_Reset_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E18_Valid_Cable_Reset_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E18_Valid_Cable_Reset_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E19_Invalid_Cable_Reset_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E19_Invalid_Cable_Reset_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E20_EOP_Framing)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E20_EOP_Framing, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E21_Preamble)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E21_Preamble, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram, true);
                        if (_TestCaseDetailsList[i].TestCaseEnum == ComplianceTestEnum.TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance)
                            selection = new ConfigTestSelection(ComplianceTestEnum.TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance, true);
                        // Only a case that matched one of the PHY enums is added; everything else
                        // leaves selection null.
                        if (selection != null)
                            bSlctlst.Add(selection);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and the partly filled list is still returned
                // through the out parameter.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "ComplianceFactoryRev3-> Get_Deterministic_PHYTestcasesCount()" + ex);
            }
        }
         /// <summary>
         /// Prepares BIST test data in one of two ways. With bInitiate, the data is sent at once
         /// through Send_BIST_TestData and the returned group is empty. Otherwise the method
         /// builds, without sending, a TX group of count extended messages. A count of zero or less
         /// returns an empty group in both cases.
         /// </summary>
         private FwMsgGrp Config_TD_PD_PHY_E1_BIST_Test_Data_1(SOP_TYPE soptype, int count, bool bInitiate)
         {
             // Communication is switched on before either branch, because the direct send path
             // needs it.
             objTester.IsTesterCommEn = true; 
             FwMsgGrp _fwMsgGrp = new FwMsgGrp();
             try
             {
                 _fwMsgGrp.cfgType = FwMsgCfgType.TX;
                 // In this branch count and soptype go straight to Send_BIST_TestData, and msgList
                 // stays empty.
                 if (bInitiate)
                     objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, count, soptype, true, true);
                 else
                 {
                     // One message is built per index, so the group length equals count.
                     for (int i = 0; i < count; i++)
                     {
                         FwMsgCfg _fwMsg = new FwMsgCfg(true, false, soptype, false);
                         // Each message gets a TxTimer of 5, so the messages go out at a fixed
                         // spacing.
                         _fwMsg.TxTimer = 5;
                         // The first payload word carries the message index above a fixed high
                         // bit. For example, i = 3 gives 0x80000003. The six words after it are
                         // the constants 1 to 6.
                         List<UInt32> Payload_List = new List<uint>() { (0x80000000 + (uint)i), 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
                         // The header is built for an extended message at m_iSpecRev, with a data
                         // length of 7, taken from the payload list.
                         _fwMsg.UpdateHeader(MsgType.Type_ExtendedMsg, m_iSpecRev, Payload_List.Count);
                         _fwMsg.UpdatePayload(Payload_List);
                         _fwMsgGrp.msgList.Add(_fwMsg);
                     }
                 }
                 // The status is updated on both paths, including when no message was built.
                 UpdateTestStatus("Initiate BIST test data packets");
             }
             catch (Exception ex)
             {
                 // Communication is switched on again on failure. The group is still returned and
                 // holds only the messages added before the exception.
                 objTester.IsTesterCommEn = true;
                 FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "Deterministic Test Engine-> Config_TD_PD_PHY_E1_BIST_Test_Data()" + ex);
             }
             // The caller receives the group and is responsible for sending it; nothing in this
             // method transmits msgList.
             return _fwMsgGrp;
         }
    }
}
