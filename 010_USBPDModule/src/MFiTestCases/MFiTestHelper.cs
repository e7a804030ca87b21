/*
 * Drives a USB PD tester through two request-based checks and records the outcomes in PDTestResult
 * trees. For each selected PDO, the tester is made to send a REQUEST. WaitForPDMessage waits on
 * the captured CC-line buffer, and GetRequestPacketSequence scans it for the REQUEST, ACCEPT and
 * PS_RDY sequence. Then one of two checks runs: either an over-current load pulse is applied and
 * the VBUS and load-current captures are measured, or VBUS levels and dips across each PDO
 * transition are measured, with plots from CaptureReportPlot attached to the main result. The
 * static PD_Controller.CommPORT is shared state: the entry methods set it to port B for port 2 and
 * back to port A at the end, and WaitForPDMessage and ValidateRpPackets read it.
 * GetSpecRevFromPDMessage has to run before a request search for ValidateRpPackets to see a
 * revision other than Both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using SelvaDex.ReportHelpers;
using TestCaseHelper;



namespace USB_PDModule.MFiTestCases
{
    /// <summary>
    /// Holds one tester configuration and the state kept between calls; fields such as SpecRev and
    /// bIsUUT_SupportsPD persist across PDOs and across calls on the same instance.
    /// </summary>
    class MFiTestHelper
    {

        #region Variable

        /// <summary>
        /// Gives access to the tester objects, the stream server with the captured CC-line and
        /// assertion message lists, the response-matching helper, the protocol capture start index
        /// and the WaitFor delay.
        /// </summary>
        private PD_TesterCommCfg m_ObjCommonConfi;
        /// <summary>
        /// Static, so the Set_UFP default is shared by every instance.
        /// </summary>
        internal static ControllerConfigEnum m_TesterPowerRole = ControllerConfigEnum.Set_UFP;
        public int iProtCaptureIndex = 0;
        public string m_VIFErrorDesc = "Vendor info file is not loaded. Please load the VIF and rerun the test case";
        public string m_IncompleteErrDesc = "Incomplete capture, please re-run the test case";
        /// <summary>
        /// Static and shared by every instance; starts at TestCasePriority.
        /// </summary>
        public static TestValidationPriority tstValPriority = TestValidationPriority.TestCasePriority;
        public bool bStopPingStatusthread = false;
        private System.Timers.Timer tstrPingStatusTimer = null;

        /// <summary>
        /// Created in the constructor and used by CaptureReportPlot to turn sample lists into
        /// report pictures.
        /// </summary>
        private ReportGraph reportGraph;
        /// <summary>
        /// Only ever set to true, by Update_VIF_Fields; nothing here sets it back to false.
        /// </summary>
        public bool bIsUUT_SupportsPD = false;
        /// <summary>
        /// Set to Both in the constructor, overwritten by GetSpecRevFromPDMessage and read by
        /// ValidateRpPackets when no matching request is found.
        /// </summary>
        public PD_Spec_Revision SpecRev;

        #endregion

        #region Initialize Helpers

        /// <summary>
        /// Any exception is logged and swallowed, so a throw from the VIF lookup leaves
        /// reportGraph, the shared transition list and SpecRev unassigned by this constructor.
        /// </summary>
        public MFiTestHelper(PD_TesterCommCfg objCommonConfi)
        {
            try
            {
                m_ObjCommonConfi = objCommonConfi;
                Update_VIF_Fields();
                reportGraph = new ReportGraph();
                // Replaces the static shared transition list, dropping any transitions gathered
                // before this instance was built.
                ModuleHelper.PDOTransCollec = new List<PDOTransition>();
                SpecRev = PD_Spec_Revision.Both;
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reads the VIF static port element through ModuleHelper. A null element becomes a null
        /// Status? and leaves the flag unchanged. An element of another type throws on the cast,
        /// and the exception is logged.
        /// </summary>
        public void Update_VIF_Fields()
        {
            try
            {
                if ((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.STIDC_Configure_from_DFP_UFP_or_Cable_Plug) == Status.Yes)
                    bIsUUT_SupportsPD = true;
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion

        #region Configure Tester and Capture

        /// <summary>
        /// For each PDO in PDOList, makes the tester request it and verifies the
        /// REQUEST/ACCEPT/PS_RDY sequence. It then applies an over-current pulse of 160% of the PDO
        /// current and checks that VBUS stays above vSafe0V_Max. It also times how long the load
        /// current stays above 125% of the PDO current. Only fixed-supply PDOs add a child result
        /// to MainRequValidation.
        /// </summary>
        public void SendAllRequest_Verify_RequestMsg_ForCurrent(List<PsTestSelection> PDOList, PDTestResult MainRequValidation, int Port = 1)
        {
            try
            {
                // Must be set before the loop, because WaitForPDMessage picks the message buffer
                // from PD_Controller.CommPORT.
                if (Port == 2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                }

                int prevBufferCount = 0;
                double prevMaxCurr = 0;

                //Delete report pictures
                DeleteReportPictures(MainRequValidation.TestName);
                // Running step index for the tester load profile; it is reset to 0 after each
                // PDO's profile.
                int currentindex = 0;
                // In the QA test application the on-board load (objTesterGen2) is used. Its VBUS
                // limits are set here and set to other values in the finally block.
                if (FWAppObj.FWHost.ApplicationType == AppType.GRLQATestApplication)
                {
                    m_ObjCommonConfi.objTesterGen2.SetEloadVBUSLimit(2500, 21000, 8500, true, true, true, Error_Clear.Clear, ControllerPort.Port_A);
                }

                //Execute request message transmission and validation for all PDOs available in second page
                for (int PDOInd = 0; PDOInd < PDOList.Count; PDOInd++)
                {
                    // Buffer size before the request is sent; the wait and the request search both
                    // start from this index, so older messages are never matched.
                    if (Port == 1)
                        prevBufferCount = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    else
                        prevBufferCount = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count;

                    double pdoMaxCurr = PDOList[PDOInd].Current;
                    double pdoMinVolt = PDOList[PDOInd].MinVoltage;
                    double pdo_MaxVolt = PDOList[PDOInd].Voltage;
                    double pdo_NominalVolt = PDOList[PDOInd].Voltage;
                    double PDOEligibleCurr = pdoMaxCurr * 0.9;

                    int PDOIndex = PDOInd + 1;

                    // Plot title; for example, test name OCP, list position 0, 9 V and 3 A give
                    // "OCP - PDO#1: 9V@3A".
                    string requ_TransDesc = MainRequValidation.TestName + " - PDO#" + (PDOInd + 1).ToString() + ": " + pdo_NominalVolt.ToString() + "V@" + pdoMaxCurr.ToString() + "A";

                    // Only fixed supplies program a request here. For other types nothing is sent,
                    // yet the wait and the search below still run, and their result is not added.
                    if (PDOList[PDOInd].supplytype == PowerSupplyType.FixedSupply)
                    {
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Rigidbuffer60, (UInt32)(PDOIndex), pdoMaxCurr, pdoMaxCurr, false, false, false, false, Request_Cfg_Type.CFG_VALID, true, false, false, false);
                        m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQ_OBJ_POS_B0, (UInt32)(PDOIndex), pdoMaxCurr, pdoMaxCurr, false, false, false, false, Request_Cfg_Type.CFG_VALID, true, false, false, false);
                        // Zero tells GetRequestPacketSequence to skip the voltage comparison,
                        // since the fixed-supply request is matched on object position and current
                        // only.
                        pdo_MaxVolt = 0;
                    }

                    // Waits up to 5 s for at least 6 new messages. The result is not checked; the
                    // sequence search below decides pass or fail.
                    int iMsgMinCount = 6;
                    int iExpWaitSeconds = 5;
                    WaitForPDMessage(prevBufferCount, iMsgMinCount, iExpWaitSeconds);

                    PDMessage reqMsg = null;
                    PDMessage AcceptMsg = null;
                    PDMessage PSRdyMsg = null;

                    // Object position is PDOIndex, the 1-based position in PDOList; the
                    // voltage-drop variant uses PsIndex + 1 instead.
                    PDTestResult ocpRequTest = new PDTestResult("Validate OCP condition for PDO: #" + (PDOIndex).ToString(), "");

                    //Verify Request message sequence
                    ReturnStatus retStatus = GetRequestPacketSequence(PDOIndex, pdoMaxCurr, pdo_MaxVolt, out reqMsg, out AcceptMsg, out PSRdyMsg, 0, prevBufferCount, Port);

                    // The load test runs only after a complete request sequence; otherwise the
                    // sequence error and its result are copied into ocpRequTest.
                    if (retStatus.Status)
                    {
                        ocpRequTest.MapPacketDetails(reqMsg, ocpRequTest);
                        ocpRequTest.UpdateTestResult(TestResult.Pass);
                        // Assertion messages are counted before loading; the ones that arrive
                        // during loading frame the capture window measured below.
                        int assertMsgCntBefore = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;

                        // Clears the tester's electronic load before the over-current profile is
                        // applied.
                        m_ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 100, VCONNLoading.Programmable);
                        m_ObjCommonConfi.WaitFor(100);
                        string errDesc = "";
                        bool bIsLoadSuccess;

                        if (FWAppObj.FWHost.ApplicationType == AppType.GRLQATestApplication)
                        {
                            // Builds a five-step profile at indices 1 to 5, because currentindex
                            // is pre-incremented once and then post-incremented per step. For
                            // pdoMaxCurr 3, the steps are 0, 3000, 4800, 3000 and 0, each with
                            // duration 1; the third uses iTimingUnit, which is also 1.
                            int channelNum = 5;
                            uint iCurrentValue = 0;
                            uint iDuration = 1;
                            uint iTimingUnit = 1;
                            currentindex++;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, string.Format("PDO{0}:First step current:{1}", PDOInd, iCurrentValue), DebLogIdentifier.Critical);
                            m_ObjCommonConfi.objTesterGen2.SetMFiConfigControl(channelNum);
                            m_ObjCommonConfi.objTesterGen2.SetMFiCurrentConfigurationl(currentindex++, iCurrentValue, iDuration);

                            // Current is scaled by 1000 and truncated to uint; 1.5 gives 1500.
                            iCurrentValue = (uint)(pdoMaxCurr * 1000);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, string.Format("PDO{0}:Second step current:{1}", PDOInd, iCurrentValue), DebLogIdentifier.Critical);
                            m_ObjCommonConfi.objTesterGen2.SetMFiCurrentConfigurationl(currentindex++, iCurrentValue, iDuration);

                            // The 160% over-current step; 2.25 gives 3600.
                            iCurrentValue = (uint)(pdoMaxCurr * 1.6 * 1000);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, string.Format("PDO{0}:Third step current:{1}", PDOInd, iCurrentValue), DebLogIdentifier.Critical);
                            m_ObjCommonConfi.objTesterGen2.SetMFiCurrentConfigurationl(currentindex++, iCurrentValue, iTimingUnit);

                            iCurrentValue = (uint)(pdoMaxCurr * 1000);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, string.Format("PDO{0}:Fourth step current:{1}", PDOInd, iCurrentValue), DebLogIdentifier.Critical);
                            m_ObjCommonConfi.objTesterGen2.SetMFiCurrentConfigurationl(currentindex++, iCurrentValue, iDuration);

                            iCurrentValue = 0;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, string.Format("PDO{0}:Fifth step current:{1}", PDOInd, iCurrentValue), DebLogIdentifier.Critical);
                            m_ObjCommonConfi.objTesterGen2.SetMFiCurrentConfigurationl(currentindex++, iCurrentValue, iDuration);

                            // The profile is armed and, 100 ms later, executed; bIsLoadSuccess is
                            // set true without any read-back.
                            m_ObjCommonConfi.objTesterGen2.SetMFiExecution(ExecutionState.ReadyToExecute);
                            m_ObjCommonConfi.WaitFor(100);
                            m_ObjCommonConfi.objTesterGen2.SetMFiExecution(ExecutionState.ExecuteControlLoad);
                            currentindex = 0;
                            bIsLoadSuccess = true;
                        }
                        else
                        {
                            // Outside the QA application the pulse goes to an external load over
                            // VISA; on failure errDesc carries the reason.
                            bIsLoadSuccess = ExecuteSendExternalEloadCommands(out errDesc, pdoMaxCurr);
                        }

                        // Lets the pulse finish before the load is cleared again.
                        m_ObjCommonConfi.WaitFor(100);
                        //Stop current loading
                        m_ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 100, VCONNLoading.Programmable);

                        if (bIsLoadSuccess)
                        {
                            ocpRequTest.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            ocpRequTest.UpdateTestResult(TestResult.Fail);
                            ocpRequTest.UpdateTestDesc(errDesc);
                        }

                        //Wait for capturing current transition completion
                        m_ObjCommonConfi.WaitFor(2000);

                        int assertMsgCntAfter = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                        int msgCnt = assertMsgCntAfter - assertMsgCntBefore;

                        // Fewer than three new assertions means the window cannot be framed, so
                        // the case fails with a request to check the capture.
                        if (msgCnt > 2)
                        {
                            // Window runs from the last assertion before loading to the newest
                            // one; assertMsgCntBefore must be at least 1 for this index.
                            double dStartTime = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[assertMsgCntBefore - 1].dStartTime;
                            double dEndTime = m_ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[assertMsgCntAfter - 1].dStartTime;

                            double minCurrent = 0, maxCurrent = 0;
                            // Only the min and max load current in the window are used below; the
                            // returned average is not.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue(ScopeChannel.SCALED_ILOAD, dStartTime, dEndTime - dStartTime, out minCurrent, out maxCurrent, true);
                            double minvoltage = 0, maxVoltage1 = 0;
                            FWAppObj.FWHost.RTDataManager.GetAverageValue(ScopeChannel.SCALED_VBUS, dStartTime, dEndTime - dStartTime, out minvoltage, out maxVoltage1, true);
                            // VBUS must stay above vSafe0V_Max throughout the pulse. This only
                            // sets the result; the current checks below still run and can override
                            // it.
                            if (CheckVBUS_VoltageRangeTovSafe0V(minvoltage, maxVoltage1))
                            {
                                ocpRequTest.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                ocpRequTest.UpdateTestResult(TestResult.Fail);
                                ocpRequTest.UpdateTestDesc(string.Format("VBUS voltage level is not within expected range." +
                                    "ExpMinVlt:>{0}v(vSafe0V_Max) ObtMinVlt:{1} ExpMaxVlt:>{2}v(vSafe0V_Max) ObtMaxVlt:{3}v",
                                            PDSpecLimits.vSafe0V_Max,
                                            minvoltage.ToString("0.##"),
                                            PDSpecLimits.vSafe0V_Max,
                                            maxVoltage1.ToString("0.##")));
                            }


                            // Thresholds scale with the PDO current. For 3 A, the peak must exceed
                            // 4.2 A to count as an over-current, and 3.75 A is the crossing used
                            // to time it. 0.3 A is the crossing used to place a plot when the peak
                            // is lower.
                            double dMaxCurrOvershot = pdoMaxCurr * 1.4;
                            double dMaxCurrTimingPoint = pdoMaxCurr * 1.25;
                            double BRIVATRAOverShootCurrent = pdoMaxCurr * 0.1;

                            if (maxCurrent > dMaxCurrOvershot)
                            {
                                // First rising crossing of the 125% level inside the window; a
                                // value outside the window means no crossing was found.
                                double dCurrRisingStartTime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_ILOAD, dStartTime, dEndTime - dStartTime, dMaxCurrTimingPoint, true);

                                if ((dCurrRisingStartTime > dStartTime) && (dCurrRisingStartTime < dEndTime))
                                {
                                    // Falling crossing, searched from the rising point to the
                                    // window end.
                                    double dCurrStopTime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_ILOAD, dCurrRisingStartTime, dEndTime - dCurrRisingStartTime, dMaxCurrTimingPoint, false);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Current rising time : " + dCurrRisingStartTime.ToString(), DebLogIdentifier.Critical);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Current falling time : " + dCurrStopTime.ToString(), DebLogIdentifier.Critical);

                                    // Plot spans 4.2 ms before to 5.8 ms after the rising
                                    // crossing, a 10 ms window; a crossing at 12.0000 s gives
                                    // 11.9958 to 12.0058 s.
                                    double dCurrStartTime = dCurrRisingStartTime - 0.0042;
                                    double dCurrStopTime1 = dCurrRisingStartTime + 0.0058;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "start time : " + dCurrStartTime.ToString(), DebLogIdentifier.Critical);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "stop time : " + dCurrStopTime1.ToString(), DebLogIdentifier.Critical);

                                    ReportPictureData OnReportPicData = CaptureReportPlot(requ_TransDesc, PDOInd, dCurrStartTime, dCurrStopTime1, MainRequValidation.TestName);
                                    if (OnReportPicData != null)
                                    {
                                        MainRequValidation.ReportPicCollec.Add(OnReportPicData);
                                    }
                                    else
                                    {
                                        // A missing plot sets Inconclusive, but the timing check
                                        // below then sets Pass or Fail again.
                                        ocpRequTest.UpdateTestResult(TestResult.Inconclusive);
                                    }

                                    if (dCurrStopTime > dCurrRisingStartTime && dCurrStopTime < dEndTime)
                                    {
                                        // Time spent above 125% must exceed 0.8 ms to pass; for
                                        // example, 0.95 ms passes and 0.7 ms fails.
                                        double slewtime = dCurrStopTime - dCurrRisingStartTime;
                                        ocpRequTest.UpdateTestDesc("Over current(160%) loaded for " + ModuleHelper.FormatTime(slewtime) + " with slew rate set to 1 Amps/micro-second, Expected time 1ms");
                                        if (slewtime > 0.0008)
                                        {
                                            ocpRequTest.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            ocpRequTest.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        ocpRequTest.UpdateTestDesc("Error occured in current measurement, Verify signal capture and confirm the failure");
                                        ocpRequTest.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    ocpRequTest.UpdateTestDesc("Error occured in current measurement, Verify signal capture and confirm the failure");
                                    ocpRequTest.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                // Peak between the PDO current and 140%: a plot is still taken for
                                // the report, but the case fails below because the 160% level was
                                // not reached.
                                if (maxCurrent > pdoMaxCurr)
                                {
                                    double dCurrRisingStartTime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_ILOAD, dStartTime, dEndTime - dStartTime, BRIVATRAOverShootCurrent, true);

                                    if ((dCurrRisingStartTime > dStartTime) && (dCurrRisingStartTime < dEndTime))
                                    {
                                        double dCurrStopTime = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_ILOAD, dCurrRisingStartTime, dEndTime - dCurrRisingStartTime, BRIVATRAOverShootCurrent, false);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Current rising time : " + dCurrRisingStartTime.ToString(), DebLogIdentifier.Critical);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Current falling time : " + dCurrStopTime.ToString(), DebLogIdentifier.Critical);


                                        double dPlotStartTime = dCurrRisingStartTime - 0.0042;
                                        double dPlotStopTime = dCurrRisingStartTime + 0.0058;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "start time : " + dPlotStartTime.ToString(), DebLogIdentifier.Critical);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "stop time : " + dPlotStopTime.ToString(), DebLogIdentifier.Critical);


                                        ReportPictureData OnReportPicData = CaptureReportPlot(requ_TransDesc, PDOInd, dPlotStartTime, dPlotStopTime, MainRequValidation.TestName);
                                        if (OnReportPicData != null)
                                        {
                                            MainRequValidation.ReportPicCollec.Add(OnReportPicData);
                                        }
                                    }
                                }

                                // Also reached when the peak is at or below pdoMaxCurr, in which
                                // case no plot is taken.
                                ocpRequTest.UpdateTestResult(TestResult.Fail);
                                ocpRequTest.UpdateTestDesc("Could not load Over current(160%). Max load current was " + ModuleHelper.FormatNumber(maxCurrent, Units.NONE) + " A");
                            }
                        }
                        else
                        {
                            ocpRequTest.UpdateTestResult(TestResult.Fail);
                            ocpRequTest.UpdateTestDesc("verify signal capture for OCP current loading to confirm the fail condition");
                        }
                    }
                    else
                    {
                        ocpRequTest.UpdateTestDesc(retStatus.GetError());
                        ocpRequTest.UpdateTestResult(retStatus.PDCtestRes);
                    }

                    // Non-fixed PDOs go through the loop, but their result is not added.
                    if (PDOList[PDOInd].supplytype == PowerSupplyType.FixedSupply)
                    {
                        MainRequValidation.AddTest(ocpRequTest);
                    }

                    prevMaxCurr = pdo_NominalVolt;

                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole loop, so the remaining PDOs get no result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                    "FunctionalHelper  -->> SendAllRequest()" + ex.StackTrace, DebLogIdentifier.Critical);
            }
            finally
            {
                // Runs even after an exception, restoring the on-board load VBUS limits and port
                // A.
                if (FWAppObj.FWHost.ApplicationType == AppType.GRLQATestApplication)
                {
                    m_ObjCommonConfi.objTesterGen2.SetEloadVBUSLimit(800, 23000, 5500, true, true, true, Error_Clear.Clear, ControllerPort.Port_A);
                }
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
            }
        }

        /// <summary>
        /// Programs an external electronic load over VISA with a four-point current list and
        /// triggers it once, pausing 30 ms after each command. Returns false with strErrDesc set
        /// when the address is empty or the connection fails. An exception returns false and leaves
        /// strErrDesc empty.
        /// </summary>
        internal bool ExecuteSendExternalEloadCommands(out string strErrDesc, double dMaxCurr)
        {
            bool result = false;
            strErrDesc = "";
            try
            {
                // An empty address is rejected before any connection attempt.
                if (ModuleHelper.ELOAD_VISA_ADDR == "")
                {
                    result = false;
                    strErrDesc = "External eLoad VISA address is invalid";
                }
                else
                {
                    // A new DMMControl is created and connected on each call.
                    DMMControl _eLoad = new DMMControl();
                    bool connResult = _eLoad.Connect(ModuleHelper.ELOAD_VISA_ADDR);
                    if (connResult)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                            "External ELoad Command Execution start", DebLogIdentifier.Critical);

                        int commDelay = 30;

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDebug,
                            "Channel number :" + ModuleHelper.EloadChannelPos.ToString(), DebLogIdentifier.Critical);

                        // Channel suffix appended to each channel-scoped command; position 2 gives
                        // "(@2)".
                        string CHANNEL_INFO = "(@" + ModuleHelper.EloadChannelPos.ToString() + ")";

                        _eLoad.SendCommand("emul ccl," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("CURR 0.0," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("CURR:SLEW 1E+6," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("output On," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("CURR:MODE List," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("LIST:COUN 1," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);

                        // List points are max, 160% of max, max and 0. For 3 A on channel 2, the
                        // command becomes "LIST:CURR 3,4.8,3,0,(@2)".
                        double dOverCurr = dMaxCurr * 1.6;

                        string listCommand = dMaxCurr.ToString("##.###") + ",";
                        listCommand = listCommand + dOverCurr.ToString("##.###") + ",";
                        listCommand = listCommand + dMaxCurr.ToString("##.###") + ",";
                        listCommand += "0" + ",";

                        _eLoad.SendCommand("LIST:CURR " + listCommand + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        // Four dwell values of 0.001, one for each list point.
                        _eLoad.SendCommand("LIST:DWEL 0.001,0.001,0.001,0.001," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("TRIG:TRAN:SOUR BUS," + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        _eLoad.SendCommand("INIT:TRAN " + CHANNEL_INFO);
                        m_ObjCommonConfi.WaitFor(commDelay);
                        // A true result means only that every command was sent without an
                        // exception.
                        _eLoad.SendCommand("*TRG");
                        m_ObjCommonConfi.WaitFor(commDelay);

                        result = true;
                    }
                    else
                    {
                        result = false;
                        // Connect returned false for a non-empty address.
                        strErrDesc = "External eLoad VISA address is incorrect, configure VISA address and retry.";
                    }
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                    "MFiTestHelper -->> ExecuteSendExternalEloadCommands()", DebLogIdentifier.Critical);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Scans the port A buffer from newest to oldest. Returns the most recent message of the
        /// given type not sent by the tester, or null when there is none.
        /// </summary>
        public PDMessage GetLatestPDMessage(int pdIndex, MsgType msg)
        {
            PDMessage pdMsg = null;

            for (int i = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count - 1; i >= 0; i--)
            {
                PDMessage msgObj = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                if (msgObj.msgType == msg && msgObj.IsTesterMsg == false)
                {
                    pdMsg = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                    break;
                }
            }
            return pdMsg;
        }


        /// <summary>
        /// Finds the first tester REQUEST at or after iStartIndex for object position PDOInd and
        /// current Crnt. It then checks that the UUT answers with an ACCEPT that gets a GoodCRC,
        /// followed by PS_RDY. The out messages are null where not found, and Status is set true
        /// only when all three are found in order. When no request matches, ValidateRpPackets fills
        /// in the error instead.
        /// </summary>
        private ReturnStatus GetRequestPacketSequence(int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance, int iStartIndex = 0, int iPortNumber = 1)
        {
            ReturnStatus retStat = new ReturnStatus(false);
            Reqmsg = null;
            Acceptmsg = null;
            PSRdymsg = null;

            try
            {
                List<PDMessage> m_CCLineMsgList = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                // Port 2 reads the port B buffer; the MsgInd values set below index this list.
                if (iPortNumber == 2)
                    m_CCLineMsgList = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;


                bool bIsReqMsgFound = false;
                int iOccuranceCnt = 0;
                for (int i = iStartIndex; i < m_CCLineMsgList.Count; i++)
                {
                    PDMessage tstMsg = m_CCLineMsgList[i]; ;

                    //Finding for REQUEST message
                    if (!bIsReqMsgFound)
                    {
                        #region Get REQUEST MSG

                        // Only messages sent by the tester count as the request.
                        if (tstMsg.msgType == MsgType.REQUEST && tstMsg.IsTesterMsg)
                        {
                            // A request at the end of the buffer cannot have a response yet, so
                            // the search stops.
                            if ((i + 1) >= m_CCLineMsgList.Count)
                            {
                                break;
                            }
                            PDMessage psrdyMsg = m_CCLineMsgList[i + 1];
                            // With two tester REQUESTs in a row, the first is skipped, so the
                            // later one that is followed by another message is the one taken.
                            if (psrdyMsg.msgType == MsgType.REQUEST && psrdyMsg.IsTesterMsg)
                            {
                                continue;
                            }

                            PDOElement crntElem = null;
                            PDOElement pdoElem = null;
                            PDOElement voltElem = null;

                            // Payload elements are looked up by type. The match reads DecValue of
                            // pdoElem and crntElem, and of voltElem when voltage is non-zero.
                            UsbPDHelper.TryGetPayloadMsgElement(tstMsg.PdoList, PDOEnum.OBJECT_POSITION, out pdoElem);
                            UsbPDHelper.TryGetPayloadMsgElement(tstMsg.PdoList, PDOEnum.OPERATING_CURRENT, out crntElem);
                            UsbPDHelper.TryGetPayloadMsgElement(tstMsg.PdoList, PDOEnum.OUTPUT_VOLTAGE, out voltElem);

                            // Current tolerance is 0.02 either way; for Crnt 3, a request of 2.99
                            // matches and 2.97 does not.
                            if (pdoElem.DecValue == PDOInd && Math.Abs(crntElem.DecValue - Crnt) < 0.02)
                            {
                                // Skips iOccurance earlier matches; callers here pass 0, so the
                                // first match is used.
                                if (iOccuranceCnt < iOccurance)
                                {
                                    iOccuranceCnt++;
                                    continue;
                                }

                                // Zero voltage disables this check. For a PPS request of 9 V, 9.01
                                // matches and 9.05 is skipped.
                                if (voltage != 0 && !(Math.Abs(voltElem.DecValue - voltage) < 0.02))
                                {
                                    //Requested voltage does not match
                                    continue;
                                }

                                // MsgInd is set to the buffer index so the response search and the
                                // error text start from it. After this, the guard above stops
                                // further matching.
                                Reqmsg = tstMsg;
                                Reqmsg.MsgInd = i;
                                bIsReqMsgFound = true;
                            }
                        }

                        #endregion Get REQUEST MSG
                    }
                }

                if (bIsReqMsgFound)
                {
                    #region Request available

                    //1. Expect ACCEPT Message
                    int iMsgIndCnt = 0;
                    int iAcceptCRC_MsgInd = 0, iRdyCRC_MsgInd = 0;

                    ValidateMsgSeq ReqMsgSeq = new ValidateMsgSeq(MsgType.REQUEST, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Reserved);
                    ValidateMsgSeq PSReadyseq = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Reserved);

                    // Looks for the UUT response after the request; iAcceptCRC_MsgInd comes back
                    // negative when the GoodCRC for it is missing.
                    Acceptmsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_CCLineMsgList, Reqmsg.MsgInd + 1, ReqMsgSeq, out iAcceptCRC_MsgInd, true, true);

                    if (Acceptmsg != null)
                    {
                        #region Accept Message

                        if (Acceptmsg.msgType != MsgType.ACCEPT)
                        {
                            retStat.Status = false;
                            retStat.PDCtestRes = TestResult.Fail;
                            retStat.UpdateError("Unexpected message(" + Acceptmsg.msgType.DeclaredName() + ") received from UUT instead of ACCEPT." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                        }
                        else if (iAcceptCRC_MsgInd < 0)
                        {
                            retStat.PDCtestRes = TestResult.Fail;
                            retStat.Status = false;
                            retStat.UpdateError("UUT failed to respond with GoodCRC message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                        }
                        else
                        {
                            // PS_RDY is searched after the ACCEPT. If the message found is not
                            // PS_RDY, a negative iRdyCRC_MsgInd makes the result Inconclusive
                            // rather than Fail.
                            PSRdymsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_CCLineMsgList, Acceptmsg.MsgInd + 1, PSReadyseq, out iRdyCRC_MsgInd, false, true);

                            if (PSRdymsg != null)
                            {
                                #region Ps_Rdy Message

                                if (PSRdymsg.msgType == MsgType.PS_RDY)
                                    retStat.Status = true;
                                else
                                {
                                    if (iRdyCRC_MsgInd < 0)
                                    {
                                        retStat.PDCtestRes = TestResult.Inconclusive;
                                        retStat.Status = false;
                                        retStat.UpdateError("Tester failed to respond with GoodCRC message. Rerun the test!" + GetProtocolIndReferDesc(PSRdymsg.MsgInd));
                                    }
                                    else
                                    {
                                        retStat.Status = false;
                                        retStat.PDCtestRes = TestResult.Fail;
                                        retStat.UpdateError("Unexpected message(" + PSRdymsg.msgType.DeclaredName() + ") received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex));
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "QC_PPS_Helper-> Unexpected message" + PSRdymsg.msgType.DeclaredName() + " received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex), DebLogIdentifier.Critical);
                                    }
                                }

                                #endregion Ps_Rdy Message
                            }
                            else
                            {
                                retStat.PDCtestRes = TestResult.Fail;
                                retStat.Status = false;
                                retStat.UpdateError("UUT failed to send PSRDY message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        retStat.PDCtestRes = TestResult.Fail;
                        retStat.Status = false;
                        retStat.UpdateError("UUT failed to respond REQUEST message." + GetProtocolIndReferDesc(Reqmsg.MsgInd));
                    }

                    #endregion
                }
                else
                {
                    // No request matched, so the outcome depends on SpecRev and the last GoodCRC
                    // or DR_SWAP message.
                    ValidateRpPackets(retStat);
                }
            }
            catch (Exception ex)
            {
                // PDCtestRes is left as it was; an exception such as a missing payload element in
                // the match lands here.
                retStat.Status = false;
                retStat.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "MFiTestHelper-> GetRequestPacketSequence()" + ex, DebLogIdentifier.Critical);
            }

            return retStat;
        }


        /// <summary>
        /// Converts a buffer index to the index shown in the protocol view by adding the capture
        /// start; a start of 1200 and an index of 35 give "Refer protocol index :1235".
        /// </summary>
        private string GetProtocolIndReferDesc(int msgInd)
        {
            return "Refer protocol index :" + (m_ObjCommonConfi.ProtCapStartInd + msgInd).ToString();
        }

        /// <summary>
        /// Empties the shared transition list used by the HTML report, creating it if null, so each
        /// voltage-drop run reports only its own transitions.
        /// </summary>
        private void ResetPDOTransitionForHTMLReport()
        {
            if (ModuleHelper.PDOTransCollec != null)
                ModuleHelper.PDOTransCollec.Clear();
            else
                ModuleHelper.PDOTransCollec = new List<PDOTransition>();
        }


        /// <summary>
        /// Walks PDOList in order, requesting each PDO and checking the request sequence. From the
        /// second entry on, each step is a transition from the previous PDO. VBUS is checked before
        /// and after, the dip during the transition is timed, a plot is attached and a
        /// PDOTransition record is added to the shared list. GetAllVoltageTransitionFromPDOList
        /// builds a list that covers every pair.
        /// </summary>
        public void SendAllRequest_Verify_RequestMsg_ForVoltage_Drop(List<PsTestSelection> PDOList, PDTestResult MainRequValidation, int Port = 1)
        {
            try
            {
                if (Port == 2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                }

                int prevBufferCount = 0;
                double dPrevMaxVolt = 0;

                //Delete report pictures
                DeleteReportPictures(MainRequValidation.TestName);

                // Cleared before the loop so its entries line up with this run's transitions.
                ResetPDOTransitionForHTMLReport();

                bool bIsDischarged = false;
                for (int PDOInd = 0; PDOInd < PDOList.Count; PDOInd++)
                {
                    if (Port == 1)
                        prevBufferCount = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    else
                        prevBufferCount = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count;

                    double pdoMaxCurr = PDOList[PDOInd].Current;
                    double pdoMinVolt = PDOList[PDOInd].MinVoltage;
                    double pdo_MaxVolt = PDOList[PDOInd].Voltage;
                    double pdo_NominalVolt = PDOList[PDOInd].Voltage;
                    double PDOEligibleCurr = pdoMaxCurr * 0.9;

                    // Object position comes from PsIndex, so the list can be in any order and can
                    // hold repeats.
                    int PDOIndex = PDOList[PDOInd].PsIndex + 1;

                    PowerSupplyType powerSupply = PDOList[PDOInd].supplytype;

                    // Returns 0 for fixed supplies, which disables the voltage match, and the PDO
                    // voltage for PPS.
                    pdo_MaxVolt = SendReuestMessage_Runtime(pdoMaxCurr, pdo_MaxVolt, PDOIndex, powerSupply);

                    int iMsgMinCount = 6;
                    int iExpWaitSeconds = 5;
                    WaitForPDMessage(prevBufferCount, iMsgMinCount, iExpWaitSeconds);

                    PDMessage reqMsg = null;
                    PDMessage AcceptMsg = null;
                    PDMessage PSRdyMsg = null;

                    PDOTransition pdoTransition = new PDOTransition();


                    string requ_TransDesc = string.Empty;
                    string requ_Task = string.Empty;
                    // Example: previous PsIndex 0 at 5 V and current PsIndex 2 at 20 V give "PDO
                    // Transition: PDO#1 - #3(5V - 20V)", PDOInfo "PDO 1-3" and VoltageInfo
                    // "5V-20V"; voltages are rounded to whole volts.
                    if (PDOInd > 0)
                    {
                        requ_TransDesc = "PDO Transition: PDO#" + (PDOList[PDOInd - 1].PsIndex + 1).ToString() + " - #" + (PDOIndex).ToString() + "(" + Math.Round(dPrevMaxVolt) + "V - " + Math.Round(pdo_NominalVolt) + "V)";
                        requ_Task = MainRequValidation.TestName + " PDO" + (PDOList[PDOInd - 1].PsIndex + 1).ToString() + " to PDO" + (PDOIndex).ToString() + "(" + Math.Round(dPrevMaxVolt) + "V - " + Math.Round(pdo_NominalVolt) + "V)";
                        pdoTransition.PDOInfo = "PDO " + (PDOList[PDOInd - 1].PsIndex + 1).ToString() + "-" + (PDOIndex).ToString();
                        pdoTransition.VoltageInfo = Math.Round(dPrevMaxVolt) + "V-" + Math.Round(pdo_NominalVolt) + "V";
                    }
                    else
                    {
                        requ_TransDesc = "PDO Transition: PDO#" + (PDOIndex).ToString();
                    }

                    PDTestResult requestTest = new PDTestResult(requ_TransDesc, "");

                    ReturnStatus retStatus = null;

                    //Verfiy Request message sequence
                    retStatus = GetRequestPacketSequence(PDOIndex, pdoMaxCurr, pdo_MaxVolt, out reqMsg, out AcceptMsg, out PSRdyMsg, 0, prevBufferCount, Port);

                    //Tx request message transmission not  happenened, so again trigger transmission and execute verification again 
                    if (prevBufferCount == ((Port == 1) ? m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count : m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                            "Critical error: Request messagea was not initiated, re-initiating again", DebLogIdentifier.Critical);
                        pdo_MaxVolt = SendReuestMessage_Runtime(pdoMaxCurr, pdo_MaxVolt, PDOIndex, powerSupply);

                        WaitForPDMessage(prevBufferCount, iMsgMinCount, 2);
                        retStatus = GetRequestPacketSequence(PDOIndex, pdoMaxCurr, pdo_MaxVolt, out reqMsg, out AcceptMsg, out PSRdyMsg, 0, prevBufferCount, Port);
                    }

                    if (retStatus.Status)
                    {
                        requestTest.MapPacketDetails(reqMsg, requestTest);
                        requestTest.UpdateTestResult(TestResult.Pass);

                        // Needs AcceptMsg and PSRdyMsg, which are set when Status is true, and a
                        // previous voltage, which exists only from the second entry on.
                        if (PDOInd > 0)
                        {
                            ValidateVoltageLevel(requestTest, AcceptMsg.dStopTime, PSRdyMsg.dStopTime, dPrevMaxVolt, pdo_NominalVolt);
                        }

                        if (PDOInd > 0)
                        {
                            // Plot runs from 20 ms before the ACCEPT starts to 200 ms after PS_RDY
                            // starts.
                            double dStartTime = AcceptMsg.dStartTime - 0.02;
                            double dStopTime = PSRdyMsg.dStartTime + 0.2;

                            ReportPictureData OnReportPicData = CaptureReportPlot(requ_Task, PDOInd, dStartTime, dStopTime, MainRequValidation.TestName);
                            if (OnReportPicData != null)
                            {
                                MainRequValidation.ReportPicCollec.Add(OnReportPicData);
                            }
                        }
                    }
                    else
                    {
                        requestTest.UpdateTestDesc(retStatus.GetError());
                        requestTest.UpdateTestResult(retStatus.PDCtestRes);
                    }
                    if (PDOInd > 0)
                    {
                        pdoTransition.Status = requestTest.TestResult;
                        ModuleHelper.PDOTransCollec.Add(pdoTransition);
                    }
                    MainRequValidation.AddTest(requestTest);
                    // Nominal voltage is carried to the next step as the "from" level.
                    dPrevMaxVolt = pdo_NominalVolt;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                    "MFiHelper -->> SendAllRequest_Verify_RequestMsg_ForVoltage_Drop()" + ex.StackTrace, DebLogIdentifier.Critical);
            }

            // The catch above swallows exceptions, so port A is restored after one as well.
            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
        }

        /// <summary>
        /// Programs the tester's request for the PDO, then builds and sends a REQUEST from the
        /// tester's PD data buffer. For fixed supplies both request registers get the current, and
        /// the method returns 0. For PPS they get voltage and current, and dVoltMax is returned
        /// unchanged; other types write no register. The fixed waits make each call take at least 2
        /// s.
        /// </summary>
        private double SendReuestMessage_Runtime(double PDOMaxCurr, double dVoltMax, int PDOIndex, PowerSupplyType powerSupply)
        {
            m_ObjCommonConfi.objTester.IsTesterCommEn = true;

            if (powerSupply == PowerSupplyType.FixedSupply)
            {
                m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Rigidbuffer60, (UInt32)(PDOIndex), PDOMaxCurr, PDOMaxCurr, false, false, false, false, Request_Cfg_Type.CFG_VALID, true, false, false, false);
                m_ObjCommonConfi.objTester.IsTesterCommEn = false;
                m_ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQ_OBJ_POS_B0, (UInt32)(PDOIndex), PDOMaxCurr, PDOMaxCurr, false, false, false, false, Request_Cfg_Type.CFG_VALID, true, false, false, false);
                dVoltMax = 0;
            }
            else if (powerSupply == PowerSupplyType.PPS)
            {
                m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Rigidbuffer60, (UInt32)(PDOIndex), dVoltMax, PDOMaxCurr, false, false, Request_Cfg_Type.CFG_VALID, true, 1, false, false);
                m_ObjCommonConfi.objTester.IsTesterCommEn = false;
                m_ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.REQ_OBJ_POS_B0, (UInt32)(PDOIndex), dVoltMax, PDOMaxCurr, false, false, Request_Cfg_Type.CFG_VALID, true, 1, false, false);
            }

            FwMsgGrp ReqMsgGrp = new FwMsgGrp();
            ReqMsgGrp.cfgType = FwMsgCfgType.DataBuffer;
            // Payload comes from the tester data buffer filled by the register writes above; the
            // 1000 ms timers set there are lowered to 500 here.
            FwMsgCfg ReqCfgMsg = Get_APIDataBuffer_RequestMsg(m_ObjCommonConfi.objTester.m_databuffer_PDC);
            ReqCfgMsg.RxExpTimer = 500;
            ReqCfgMsg.TxTimer = 500;
            ReqMsgGrp.msgList.Add(ReqCfgMsg);

            //Setting Request message Tx configuration
            m_ObjCommonConfi.objTester.IsTesterCommEn = true;
            m_ObjCommonConfi.objTester.EnableDisable_TimeStampAssertionPacket(true);
            m_ObjCommonConfi.objTester.ConfigGroupMsgs(ReqMsgGrp, FwMsgGroupCategory.USBPD);

            m_ObjCommonConfi.WaitFor(500);

            // Issued after the group is configured and a 500 ms wait, then followed by three more
            // 500 ms waits.
            m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SAVE_CC_LINE_MSG_COUNT);
            m_ObjCommonConfi.WaitFor(500);
            m_ObjCommonConfi.WaitFor(500);
            m_ObjCommonConfi.WaitFor(500);
            return dVoltMax;
        }


        /// <summary>
        /// Wraps the last four bytes of arrByte as one 32-bit data object in a REQUEST, with both
        /// timers at 1000; the array must hold at least four bytes.
        /// </summary>
        public FwMsgCfg Get_APIDataBuffer_RequestMsg(byte[] arrByte)
        {
            FwMsgCfg request = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
            request.UpdateHeader(MsgType.REQUEST, 2, 1, false);
            byte[] buffer = arrByte;
            // Little-endian: bytes b0, b1, b2, b3 from Length-4 to the end give b3<<24 | b2<<16 |
            // b1<<8 | b0.
            uint dataObjectVal = (uint)((buffer[buffer.Length - 1] << 24) | (buffer[buffer.Length - 2] << 16) | (buffer[buffer.Length - 3] << 8) | (buffer[buffer.Length - 4]));
            request.UpdatePayload(new List<uint>() { dataObjectVal });

            //Updaate Txtimer and RxTimer for 1s
            request.RxExpTimer = 1000;
            request.TxTimer = 1000;

            return request;
        }


        /// <summary>
        /// Adds three child results to testObj: VBUS before the transition, VBUS after it, and
        /// whether VBUS dipped too long in between. The value returned by GetAverageValue is used
        /// as the measured level.
        /// </summary>
        private void ValidateVoltageLevel(PDTestResult testObj, double tAccpetTime, double tPsRdyTime, double prevVoltage, double presVoltage)
        {
            double minVoltage1 = 0, maxVoltage1 = 0, minVoltage2 = 0, maxVoltage2 = 0;
            // Averages 1.5 ms starting at the ACCEPT stop time for the old level, and 1.5 ms
            // starting 50 ms after the PS_RDY stop time for the new level.
            double period1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(ScopeChannel.SCALED_VBUS, tAccpetTime, 0.0015, out minVoltage1, out maxVoltage1, true);
            double period2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(ScopeChannel.SCALED_VBUS, tPsRdyTime + 0.05, 0.0015, out minVoltage2, out maxVoltage2, true);

            // Allows ±5%; 9 V gives 8.55 to 9.45, and 20 V gives 19 to 21.
            double prevMinVoltage = prevVoltage - prevVoltage * 0.05;
            double prevMaxVoltage = prevVoltage + prevVoltage * 0.05;
            // 5 V uses a fixed 4.75 to 5.5 window instead.
            if (prevVoltage == 5)
            {
                prevMinVoltage = 4.75;
                prevMaxVoltage = 5.5;
            }
            double presMinVoltage = presVoltage - presVoltage * 0.05;
            double presMaxVoltage = presVoltage + presVoltage * 0.05;
            if (presVoltage == 5)
            {
                presMinVoltage = 4.75;
                presMaxVoltage = 5.5;
            }

            // The second argument numbers the three children 1 to 3.
            PDTestResult prevVoltageTest = new PDTestResult("", 1);
            PDTestResult presVoltageTest = new PDTestResult("", 2);
            PDTestResult vbusDropTest = new PDTestResult("", 3);

            if (period1 >= prevMinVoltage & period1 <= prevMaxVoltage)
            {
                prevVoltageTest.UpdateTestResult(TestResult.Pass);
            }
            else
            {
                prevVoltageTest.UpdateTestResult(TestResult.Fail);
            }

            if (period2 >= presMinVoltage & period2 <= presMaxVoltage)
            {
                presVoltageTest.UpdateTestResult(TestResult.Pass);
            }
            else
            {
                presVoltageTest.UpdateTestResult(TestResult.Fail);
            }
            // Sets a shared ModuleHelper value that stays at 3 after this call.
            ModuleHelper.NO_DECIMAL_DIGITS = 3;
            string prevTestDetail = "Measured VBUS voltage before transition : " + ModuleHelper.FormatVolt(Math.Abs(period1), Units.Milli).ToString();
            prevTestDetail = prevTestDetail + " Expected range: " + ModuleHelper.FormatVolt(Math.Abs(prevMinVoltage), Units.Milli) + " - "
                    + ModuleHelper.FormatVolt(Math.Abs(prevMaxVoltage), Units.Milli);

            string presTestDetail = "Measured VBUS voltage after transition : " + ModuleHelper.FormatVolt(Math.Abs(period2), Units.Milli).ToString();
            presTestDetail = presTestDetail + " Expected range: " + ModuleHelper.FormatVolt(Math.Abs(presMinVoltage), Units.Milli) + " - "
                    + ModuleHelper.FormatVolt(Math.Abs(presMaxVoltage), Units.Milli);

            prevVoltageTest.TestName = prevTestDetail;
            presVoltageTest.TestName = presTestDetail;

            testObj.AddTest(prevVoltageTest);
            testObj.AddTest(presVoltageTest);

            double minVoltage3Period = 0, maxVoltage3Period = 0;
            // Window spans from the ACCEPT to 15 ms past PS_RDY; only the minimum is used.
            double timeperiod1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(ScopeChannel.SCALED_VBUS, tAccpetTime, tPsRdyTime - tAccpetTime + 0.015, out minVoltage3Period, out maxVoltage3Period, true);
            string vbusTestDetail = "";

            double vbusFallbackVlt = 4.75;

            // Passes when the lowest VBUS stays above 4.55 V, which is 4.75 minus 0.2.
            if (minVoltage3Period > vbusFallbackVlt - 0.2)
            {
                vbusDropTest.UpdateTestResult(TestResult.Pass);
                vbusTestDetail = "Vbus voltage does not drop below expected voltage level";
            }
            else
            {
                // Timing threshold is halfway between the minimum and 4.75; a minimum of 3.75
                // gives 4.25.
                double vbusMaxVlt = minVoltage3Period + ((vbusFallbackVlt - minVoltage3Period) / 2);
                // Finds the falling crossing of the threshold, then the next rising crossing; both
                // must fall between the ACCEPT and the PS_RDY times.
                double dVbusLowPoint = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_VBUS,
                    tAccpetTime, tPsRdyTime - tAccpetTime, vbusMaxVlt, false);
                if (dVbusLowPoint > tAccpetTime && dVbusLowPoint < tPsRdyTime)
                {
                    double dVbusHighPoint = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(ScopeChannel.SCALED_VBUS, dVbusLowPoint,
                        tPsRdyTime - tAccpetTime, vbusMaxVlt, true);
                    if (dVbusHighPoint > tAccpetTime && dVbusHighPoint < tPsRdyTime)
                    {
                        double vbusTime = dVbusHighPoint - dVbusLowPoint;
                        // Passes when VBUS stays below the threshold for less than 300 ms; for
                        // example, 120 ms passes.
                        if (vbusTime < 0.3)
                        {
                            vbusDropTest.UpdateTestResult(TestResult.Pass);
                        }
                        else
                            vbusDropTest.UpdateTestResult(TestResult.Fail);
                        vbusTestDetail = "Vbus voltage dropped below expected voltage level for more than 300ms, Measured time: " + ModuleHelper.FormatTime(vbusTime);

                    }
                    else
                    {
                        vbusTestDetail = "Error occured in voltage measurement, Verify signal capture and confirm the failure";
                        vbusDropTest.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    vbusTestDetail = "Error occured in voltage measurement, Verify signal capture and confirm the failure";
                    vbusDropTest.UpdateTestResult(TestResult.Fail);
                }

            }
            vbusDropTest.TestName = vbusTestDetail;
            testObj.AddTest(vbusDropTest);
        }

        #endregion


        #region Auxiliary Methods

        /// <summary>
        /// Removes pictures saved under this test name so each run starts its report images afresh.
        /// </summary>
        private void DeleteReportPictures(string testName)
        {
            ReportHelper reportHelper = new ReportHelper();
            reportHelper.DeleteExistsPictures(testName);
        }

        /// <summary>
        /// Reads VBUS and load-current samples from stTime to spTime and renders them into a report
        /// picture named picName. The graph uses the actual start and end times returned for the
        /// voltage samples. Returns null when any step throws, and callers treat that as no plot.
        /// </summary>
        private ReportPictureData CaptureReportPlot(string picName, int i, double stTime, double spTime, string testName)
        {
            ReportPictureData reportPictureData = null;
            try
            {
                double reqStartTime = stTime;
                double reqEndTime = spTime;

                double actualVoltageStartTime = 0;
                double actualVoltageEndTime = 0;
                double actualCurrentStartTime = 0;
                double actualCurrentEndTime = 0;

                double diffInCaptureTime = reqEndTime - reqStartTime;

                List<double> VoltageSamples = FWAppObj.FWHost.RTDataManager.GetSamples(ScopeChannel.SCALED_VBUS, reqStartTime, diffInCaptureTime, out actualVoltageStartTime, out actualVoltageEndTime);
                List<double> CurrentSamples = FWAppObj.FWHost.RTDataManager.GetSamples(ScopeChannel.SCALED_ILOAD, reqStartTime, diffInCaptureTime, out actualCurrentStartTime, out actualCurrentEndTime);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Samples count for " + testName + "PDO " + i.ToString(), DebLogIdentifier.Critical);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Voltage sample count for " + testName + " " + VoltageSamples.Count.ToString(), DebLogIdentifier.Critical);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Currents sample count for " + testName + " " + CurrentSamples.Count.ToString(), DebLogIdentifier.Critical);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Actual start time " + testName + "PDO " + i.ToString() + " " + actualVoltageStartTime.ToString(), DebLogIdentifier.Critical);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Actual stop time " + testName + "PDO " + i.ToString() + " " + actualVoltageEndTime.ToString(), DebLogIdentifier.Critical);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Actual diff time " + testName + "PDO " + i.ToString() + " " + (actualVoltageEndTime - actualVoltageStartTime).ToString(), DebLogIdentifier.Critical);
                reportPictureData = reportGraph.CreateReportGraph(testName, i, VoltageSamples, CurrentSamples,
                    actualVoltageStartTime, actualVoltageEndTime, picName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, "Capture report plot " + ex.StackTrace, DebLogIdentifier.Critical);
            }
            return reportPictureData;
        }

        /// <summary>
        /// Polls every 100 ms until the active port's buffer holds expMsgCnt more messages than
        /// iPrevAseerMsgCnt, returning true, or until the timeout, returning false. The count is
        /// checked before each wait.
        /// </summary>
        private bool WaitForPDMessage(int iPrevAseerMsgCnt, int expMsgCnt, int iExpTimeoutInSeconds = 5)
        {
            int iTimerPrecision = 100;
            // The number of poll iterations is the timeout divided by the 100 ms step; e.g. 5 s
            // gives 50 polls. The buffer of the active communication port is counted.
            int iExpDiffTimeCounter = iExpTimeoutInSeconds * (1000 / iTimerPrecision);
            int iDiffTimeCounter = 0;

            bool result = false;

            while (true)
            {
                int iTotalCurrMsgCount = (PD_Controller.CommPORT == CommunicationPORT.PORT_B) ? m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB.Count : m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                // With a previous count of 40 and expMsgCnt 6, the wait ends as soon as 46
                // messages are buffered.
                if (iTotalCurrMsgCount >= (iPrevAseerMsgCnt + expMsgCnt))
                {
                    result = true;
                    break;
                }
                else if (iDiffTimeCounter >= iExpDiffTimeCounter)
                {
                    result = false;
                    break;
                }

                iDiffTimeCounter++;
                m_ObjCommonConfi.WaitFor(iTimerPrecision);
            }

            return result;
        }

        #endregion

        #region List methods

        /// <summary>
        /// Expands the selected PDOs into a visiting order in which consecutive entries form
        /// transitions. The order covers every ordered pair and starts and ends at the first entry.
        /// For A, B, C the result is A,B,A,C,B,C,A, giving A→B, B→A, A→C, C→B, B→C and C→A. An
        /// empty list throws when index 0 is read.
        /// </summary>
        public List<PsTestSelection> GetAllVoltageTransitionFromPDOList(List<PsTestSelection> pdoList)
        {
            List<PsTestSelection> actualPdoList = new List<PsTestSelection>();
            List<PsTestSelection> selectedPDOList = pdoList;
            int toPDOi = 2;
            string prnt;

            // A single entry returns the same list object, not a copy.
            if (selectedPDOList.Count == 1)
            {
                actualPdoList = selectedPDOList;
            }
            else
            {
                actualPdoList.Add(selectedPDOList[0]);
                // For each new entry toPDOi (1-based): go to it, then bounce between it and each
                // earlier entry from the highest down to the second, then return to the first.
                while (toPDOi <= selectedPDOList.Count)
                {
                    actualPdoList.Add(selectedPDOList[(toPDOi - 1)]);
                    for (int fromPDOi = toPDOi; fromPDOi > 2; fromPDOi--)
                    {
                        actualPdoList.Add(selectedPDOList[fromPDOi - 2]);
                        actualPdoList.Add(selectedPDOList[(toPDOi - 1)]);
                    }
                    actualPdoList.Add(selectedPDOList[0]);

                    toPDOi++;
                    // With two entries the result is A,B,A; the loop condition would end it after
                    // this pass anyway.
                    if (selectedPDOList.Count == 2)
                    {
                        break;
                    }
                }
            }

            // Logs the 1-based PsIndex of each entry, one per line.
            prnt = "";
            for (int i = 0; i < actualPdoList.Count; i++)
            {
                prnt = prnt + (actualPdoList[i].PsIndex + 1).ToString() + "\n";
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug, prnt, DebLogIdentifier.Critical);
            return actualPdoList;
        }

        #endregion

        /// <summary>
        /// Resets SpecRev to Both, then reads the revision header field of every
        /// SOURCE_CAPABILITIES not sent by the tester. The last one with value 2 or 1 decides, and
        /// other values keep the previous result. A null list or no match returns Both, and the
        /// result is also left in SpecRev for ValidateRpPackets.
        /// </summary>
        public PD_Spec_Revision GetSpecRevFromPDMessage(List<PDMessage> pdMsgs)
        {
            SpecRev = PD_Spec_Revision.Both;

            if (pdMsgs != null)
            {
                for (int i = 0; i < pdMsgs.Count; i++)
                {
                    if (pdMsgs[i].msgType == MsgType.SOURCE_CAPABILITIES && pdMsgs[i].IsTesterMsg == false)
                    {
                        PDOData pdoData = UsbPDHelper.GetHeaderDetails(pdMsgs[i].Header, pdMsgs[i].sopType, pdMsgs[i].msgType);
                        PDOElement specLevelElm = pdoData.GetPDOElement(PDOEnum.SPECIFICATION_REVISION);
                        if (specLevelElm.DecValue == 2)
                        {
                            SpecRev = PD_Spec_Revision.SPEC_REV2;
                        }
                        else if (specLevelElm.DecValue == 1)
                        {
                            SpecRev = PD_Spec_Revision.SPEC_REV1;
                        }
                    }
                }
            }
            return SpecRev;
        }

        /// <summary>
        /// Fills in retStat when no request matched. With SPEC_REV2, the newest GoodCRC or DR_SWAP
        /// on the active port is judged by its secondary type. Pull_Up_Current_of_3_0_A or
        /// Rp_Default_USB_Power fails, Pull_Up_Current_Source_Low_Ues_Power is Inconclusive, and
        /// any other value leaves retStat unchanged. No such message, or any other revision, gives
        /// Inconclusive.
        /// </summary>
        private void ValidateRpPackets(ReturnStatus retStat)
        {

            if (SpecRev == PD_Spec_Revision.SPEC_REV2)
            {
                PDMessage tstMsg = null;

                if (PD_Controller.CommPORT == CommunicationPORT.PORT_B)
                {
                    // Searches the streamer's total message list for the port, not the CC-line
                    // buffer that the request search used.
                    tstMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList.FindLast(x => (x.msgType == MsgType.GoodCRC || x.msgType == MsgType.DR_SWAP));
                }
                else
                {
                    tstMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => (x.msgType == MsgType.GoodCRC || x.msgType == MsgType.DR_SWAP));
                }

                if (tstMsg != null)
                {
                    if (tstMsg.msgTypeSec == MsgTypeSec.Pull_Up_Current_of_3_0_A || tstMsg.msgTypeSec == MsgTypeSec.Rp_Default_USB_Power)
                    {
                        retStat.PDCtestRes = TestResult.Fail;
                        retStat.Status = false;
                        retStat.UpdateError("DUT didn't change Rp to SinkTxOK(3A)");
                    }
                    else if (tstMsg.msgTypeSec == MsgTypeSec.Pull_Up_Current_Source_Low_Ues_Power)
                    {
                        retStat.PDCtestRes = TestResult.Inconclusive;
                        retStat.Status = false;
                        retStat.UpdateError("Tester packet is missing");
                    }
                }
                else
                {
                    retStat.PDCtestRes = TestResult.Inconclusive;
                    retStat.Status = false;
                    retStat.UpdateError("DUT's Rp level is not in expected range");
                }
            }
            else
            {
                retStat.PDCtestRes = TestResult.Inconclusive;
                retStat.Status = false;
                retStat.UpdateError("Tester message not found. Rerun the test!");
            }
        }


        /// <summary>
        /// Validates that both voltages are above vSafe0V_Max
        /// </summary>
        /// <param name="minVoltage">minimum voltage value to be checked</param>
        /// <param name="maxVoltage">maximum voltage value to be checked</param>
        /// <returns>returns true if both voltages are above vSafe0V_Max</returns>
        private bool CheckVBUS_VoltageRangeTovSafe0V(double minVoltage, double maxVoltage)
        {
            // Stays false when the comparison throws; the values are logged only when both exceed
            // the limit.
            bool isValid = false;

            try
            {
                if ((minVoltage > PDSpecLimits.vSafe0V_Max) && (maxVoltage > PDSpecLimits.vSafe0V_Max))
                {
                    isValid = true;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                    "Obtained minimum VBUS voltage:" + minVoltage.ToString(), DebLogIdentifier.Critical);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                    "Obtained maximum VBUS voltage:" + maxVoltage.ToString(), DebLogIdentifier.Critical);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperDebug,
                            "CheckVBUS_VoltageRangeTovSafe0V()" + ex.ToString(), DebLogIdentifier.Critical);
            }

            return isValid;
        }
    }
}
