/*
 * Runs a charger test that checks how a source drives its CC lines, in two phases. Configure
 * negotiates a contract, turns the tester's state machine off, and then switches the tester's CC
 * terminations: first to both disabled, then to the CC2 setting. Each switch leaves an assertion
 * message in the stream. Validate first calls ValidateRPValue, which finds those messages, samples
 * the recorded CC1 and CC2 channels around their start times, and uses a limit picked from the Rp
 * value the helper reports. Validate then renegotiates in PD3.0 mode and checks the active and
 * inactive CC line voltages at the moment the Request was sent.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using NorveVo;

namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// Configure must run before Validate, because ValidateRPValue looks up the assertion messages
    /// that Configure's tester switches produce.
    /// </summary>
    class CB_TID_4_Pullup_Resistance:CBChargerTests
    {
        string strTestName = "CB_TID_4_Pullup_Resistance ";
        /// <summary>
        /// Holds the last TESTER_CC1_CC2_DISABLE assertion message that ValidateRPValue finds. Its
        /// start time anchors the before and after samples. It stays null when no such message is
        /// in the stream.
        /// </summary>
        PDMessage Disable_Both = null;
        /// <summary>
        /// Holds the last TESTER_CC2_RandomNoise assertion message. The CC2 limit check samples 0.2
        /// s after its start.
        /// </summary>
        PDMessage Enable_CC2 = null;
        public CB_TID_4_Pullup_Resistance(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
        :base(objTestCaseDetails, objCommonConfi, objHelper)
        {

        }

        /// <summary>
        /// Records a pass or fail for the CC lines into subRPLevel, picking the check from the
        /// cable type set for port 1. Any exception is only logged, and subRPLevel keeps whatever
        /// result and description it had reached.
        /// </summary>
        public void ValidateRPValue(PDTestResult subRPLevel)
        {
            try
            {
                int RPVal = 0;
                // RPVal only selects highlimit below, and only the values 3, 1 and 900 change it.
                RPVal = ObjCBHelper.Identify_RpValue();
                int iLength = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                // Scans every assertion message. A later match overwrites an earlier one, so each
                // field ends up holding the last switch of its kind.
                for (int i = 0; i <= iLength - 1; i++)
                {
                    if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.TESTER_CC2_RandomNoise)
                    {
                        Enable_CC2 = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i];
                    }
                    if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.TESTER_CC1_CC2_DISABLE)
                    {
                        Disable_Both = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[i];
                    }
                }

                ObjCommonConfi.WaitFor(500);

                // Both lines are sampled at a fixed 0.5 s into the capture, not relative to the
                // assertion messages. These two values drive the quick pass check and the
                // active-cable check.
                double CC1_Rp_1 = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch6_CC1, 0.5);
                double CC2_Rp_1 = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, 0.5);

                // Sets the upper limit for CC2 once the termination is applied. Rp 3 gives 0.8, 1
                // gives 0.4, 900 gives 0.2, and any other value keeps the 0.8 default. For
                // example, with RPVal 1 a CC2 reading of 0.35 passes and 0.45 fails.
                double highlimit = 0.8;

                if (RPVal == 3)
                    highlimit = 0.8;
                else if (RPVal == 1)
                    highlimit = 0.4;
                else if(RPVal == 900)
                    highlimit = 0.2;

                // Cable types without an active cable get the termination-switch check.
                // ACTIVE_CABLE gets the one-line-pulled-up check. Any other type fails with a
                // request to change the cable.
                if (ModuleHelper.TestCable_P1 == TestCable.PA_CABLE || ModuleHelper.TestCable_P1 == TestCable.NO_CABLE || ModuleHelper.TestCable_P1 == TestCable.CABLE_WO_EMARKER || ModuleHelper.TestCable_P1 == TestCable.NONE)
                {
                    // Both lines above 2.45 V pass straight away. This path skips the before and
                    // after comparisons and never touches the assertion messages.
                    if (CC1_Rp_1 > 2.45 && CC2_Rp_1 > 2.45)
                    {
                        subRPLevel.UpdateTestDesc("Measured CC1 Voltage : " + Math.Round(CC1_Rp_1, 3).ToString() + " V and CC2 Voltage : " + Math.Round(CC2_Rp_1, 3).ToString() + " V, Expected limit of CC1 and CC2 is greater than 2.45V", -1);
                        subRPLevel.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        #region Validate if CC1 is connected to Tester
                        // Samples are taken 0.1 s either side of the disable switch, and CC1 may
                        // change by at most 0.002 V. For example, 2.500 to 2.501 passes, while
                        // 2.500 to 2.510 fails.
                        double DisableTime = Disable_Both.dStartTime;
                        double CC1_Before = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch6_CC1, DisableTime - 0.1);
                        double CC1_After = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch6_CC1, DisableTime + 0.1);
                        double CC1_Difference = Math.Abs(CC1_After - CC1_Before);

                        // Within tolerance nothing is recorded here, and the step's result then
                        // comes from the CC2 block below.
                        if (CC1_Difference <= 0.002)
                        {
                        }
                        else
                        {
                            subRPLevel.UpdateTestDesc("CC1 voltage increased, CC1 Before disabling Ra :" + CC1_Before.ToString() + "V, at time :" + (DisableTime-0.1).ToString() + "s, After enabling Ra:" + CC1_After.ToString() + "V, at time :" + (DisableTime+0.1).ToString() + "s", -1);
                            subRPLevel.UpdateTestResult(TestResult.Fail);
                        }
                        #endregion
                        #region Validate if CC2 is connected to Tester
                        double CC2_Before = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, DisableTime - 0.1);
                        double CC2_After = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, DisableTime + 0.1);

                        // CC2 must rise across the disable switch. Only then is it checked against
                        // highlimit, using a sample taken 0.2 s after the CC2 switch started.
                        if (CC2_Before < CC2_After)
                        {
                            double EnableTime = Enable_CC2.dStartTime + 0.2;
                            double CC2_After1 = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, EnableTime);
                            if (CC2_After1 <= highlimit)
                            {
                                subRPLevel.UpdateTestResult(TestResult.Pass);
                                subRPLevel.UpdateTestDesc("Measured voltage after enabling Ra in CC2 :" + Math.Round(CC2_After1, 3).ToString() + "V, at time :" + (EnableTime).ToString() + "s, Expected limit < " + highlimit.ToString() + "V", -1);
                            }
                            else
                            {
                                subRPLevel.UpdateTestResult(TestResult.Fail);
                                subRPLevel.UpdateTestDesc("Measured voltage after enabling Ra in CC2 :" + Math.Round(CC2_After1, 3).ToString() + "V, at time :" + (EnableTime).ToString() + "s, Expected limit < " + highlimit.ToString() + "V", -1);
                            }

                        }
                        else
                        {
                            // When CC2 did not rise, only a description is added and no result is
                            // set on this path.
                            subRPLevel.UpdateTestDesc("CC2 voltage is not increased, CC2 Before disabling Ra :" + CC2_Before.ToString() + "V, at time :" + (DisableTime - 0.1).ToString() + "s, After enabling Ra:" + CC2_After.ToString() + "V, at time :" + (DisableTime + 0.1).ToString() + "s", -1);
                        }
                        #endregion
                    }

                }
                else if (ModuleHelper.TestCable_P1 == TestCable.ACTIVE_CABLE)
                {
                    // Worked values: CC1 2.6 V with CC2 0.1 V sets BothCC, while CC1 1.5 V with
                    // CC2 1.5 V does not. Two lines that are both below 0.2 V also set it, because
                    // a low line meets the "≤ highlimit" arm.
                    Boolean BothCC = false;
                    // Each line is checked as the pulled-up line in turn, with the other line
                    // expected below 0.2 V.
                    if (CC1_Rp_1 >= 2.45 || CC1_Rp_1 <= highlimit)
                    {
                        if (CC2_Rp_1 < 0.2)
                            BothCC = true;
                    }
                    if (CC2_Rp_1 >= 2.45 || CC2_Rp_1 <= highlimit)
                    {
                        if (CC1_Rp_1 < 0.2)
                            BothCC = true;
                    }

                    if (!BothCC)
                    {
                        subRPLevel.UpdateTestDesc("Measured voltage value in CC1 :" + CC1_Rp_1.ToString() + "V, CC2: " + CC2_Rp_1.ToString() + "V", -1);
                        subRPLevel.UpdateTestDesc("Expected - In one CCLine voltage should be >2.45V or <0.8V [Based on the Rp Value] and in other CCLine voltage should be <0.2V", -1);
                        subRPLevel.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        subRPLevel.UpdateTestDesc("Measured voltage value in CC1 :" + CC1_Rp_1.ToString() + "V, CC2: " + CC2_Rp_1.ToString() + "V", -1);
                        subRPLevel.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // Unsupported cable types end the step as failed without using the samples.
                    subRPLevel.UpdateTestResult(TestResult.Fail);
                    subRPLevel.UpdateTestDesc("Connect Contoso-Link or Captive cable and re-run the test case", -1);
                }

            }
            catch(Exception e)
            {
                // Errors are only logged, and the step keeps whatever result and description it
                // held when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CB_TID_4_Pullup_Resistance -->> ValidateRPValue() -->>" + e, DebLogIdentifier.DEB_LOG_FOR_DEV);
            }
        }

        /// <summary>
        /// Prepares the capture that Validate reads: relays via PreConfig, then a first contract,
        /// then the termination switches, in that order and with pauses between them. Returns false
        /// when PreConfig or the contract fails; a contract failure is first recorded on the test
        /// case result.
        /// </summary>
        public override bool Configure()
        {
            bool status = true;

            try
            {
                #region [ PreConfig]
                //Turn on the relays for charger tests
                if (!PreConfig())
                    return false;
                #endregion

                #region Step [1-4] : Validate the CC Line voltage in disable state
                // A successful contract at the 2000 mA request is the precondition for the
                // termination switches below.
                ReturnStatus strRet = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PPS_SPR_3Sec, RpValue.Meas_80UA, null, new Configure_PDC(MsgType.PDC_REQUEST_2000mA), strTestName, false, ChannelList, true, 2, 8, false, false, true, false, false, true, true);
                if (strRet.Status)
                {
                    status = true;
                    // The state machine goes off before the terminations change, and the disable
                    // switch comes before the CC2 switch. ValidateRPValue samples around the
                    // disable switch first and after the CC2 switch second, so this order matters.
                    ObjCommonConfi.objTester.FSM_State(FSMState.OFF);
                    ObjCommonConfi.WaitFor(500);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_CC1_CC2_DISABLE);
                    ObjCommonConfi.WaitFor(500);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_CC2_RandomNoise);
                    ObjCommonConfi.WaitFor(500);


                    int MsgCount = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                    ObjCommonConfi.WaitFor(1000);
                }
                else
                {
                    // On contract failure, the error and the contract's own result go on the test
                    // case result, and the messages Validate needs are never produced.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(strRet.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(strRet.PDCtestRes);
                    return false;
                }
                #endregion
            }
            catch (Exception e)
            {
            }

            return status;
        }

        /// <summary>
        /// Runs ValidateRPValue for steps 1-4, then puts the tester in PASSIVE and negotiates again
        /// in PD3.0 mode for steps 5-8. Each step is added either to ObjTestResults or to
        /// ObjTestCaseDetails.TestResultObject, and the latter is what gets returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                #region Validate the CC Line Voltage in Disable state in port type

                #region Step 1 To 4 Validate CC1 AND CC2 in disable state
                PDTestResult TypeC_Port = new PDTestResult("Step [1-4] : Validate the CC Line voltage in disable state", "");
                ValidateRPValue(TypeC_Port);
                ObjTestResults.AddTest(TypeC_Port);
                #endregion

                #region Step 5 To 6 Configure Tester in PD mode
                // Moves the tester from the OFF state that Configure left it in to PASSIVE before
                // the second contract.
                ObjCommonConfi.objTester.FSM_State(FSMState.PASSIVE);
                ObjCommonConfi.WaitFor(500);

                int ActiveCCLine = 0;
                PDMessage PDR_Port1 = null;
                PDTestResult TestPD30Status_Port1 = new PDTestResult("Step [5-6] : Configure the tester in PD3.0 mode", 2);
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);
                // The count is taken before the contract, so step 7 searches only the messages
                // from this negotiation onward.
                int iCountPdc_Port1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                ReturnStatus rStatus1 = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PPS_SPR_3Sec, RpValue.Meas_80UA, null, new Configure_PDC(MsgType.PDC_REQUEST_2000mA), strTestName, false, ChannelList, false, 2, 8, false, false, true, false, false, true, true);

                if (rStatus1.Status)
                {
                    // A value below 2 is treated as a failure to reach PD3.0. The method then
                    // returns early without building steps 7 and 8.
                    double returnValue = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, TestPD30Status_Port1, MsgType.PD30_SRC_Cap);
                    if (returnValue < 2)
                    {
                        TestPD30Status_Port1.UpdateTestDesc("DUT failed to establish PD contract negotiation in PD3.0 mode", -1);
                        TestPD30Status_Port1.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.AddTest(TestPD30Status_Port1);
                        return ObjTestCaseDetails.TestResultObject;
                    }
                    TestPD30Status_Port1.UpdateTestDesc("DUT established PD contract negotiation in PD3.0 mode", -1);
                    TestPD30Status_Port1.UpdateTestResult(TestResult.Pass);

                    #region Step 7 Get the Request and PS_RDY messages
                    // GetParticularPDMessage may find nothing. A null Request or PS_RDY then
                    // throws into the catch, which records a failed step in place of steps 7 and 8.
                    List<PDMessage> PDCMsgs = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(iCountPdc_Port1, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                    PDR_Port1 = ObjCBHelper.GetParticularPDMessage(PDCMsgs, MsgType.Request, true);
                    PDMessage PS_Ready = ObjCBHelper.GetParticularPDMessage(PDCMsgs, MsgType.PS_RDY, true);

                    // Points the PD3.0 step's capture window at the PS_RDY message.
                    TestPD30Status_Port1.dStartCapTime = PS_Ready.dStartTime;
                    TestPD30Status_Port1.dStopCapTime = PS_Ready.dStopTime;
                    TestPD30Status_Port1.ProtCaptureIndex = PS_Ready.ActualGlobalIndex;

                    double VBUSVoltage = 0;
                    // 1 selects the CC1 channel and 2 selects the CC2 channel. Any other value is
                    // logged and leaves the voltage at 0, which then fails the step 7 window.
                    ActiveCCLine = ObjCommonConfi.objTester.GetCCLineActive();
                    if (ActiveCCLine == 1)
                    {
                        VBUSVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch6_CC1, PDR_Port1.dStartTime);
                    }
                    else if (ActiveCCLine == 2)
                    {
                        VBUSVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, PDR_Port1.dStartTime);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ActiveCCLine Returns -->> " + ActiveCCLine, DebLogIdentifier.DEB_LOG_FOR_DEV);
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "Vbus Voltage Measured @ " + PDR_Port1.dStartTime + " -->> " + VBUSVoltage + " :: ActiveCCLine -->>" + ActiveCCLine, DebLogIdentifier.DEB_LOG_FOR_DEV);
                    #endregion

                    #region Step 7 Main test step
                    PDTestResult TestPDC_PDR_Port1 = new PDTestResult("Step [7] : Validate Active CCLine Voltage", 3);
                    TestPDC_PDR_Port1.dStartCapTime = PDR_Port1.dStartTime;
                    TestPDC_PDR_Port1.dStopCapTime = PDR_Port1.dStopTime;
                    TestPDC_PDR_Port1.ProtCaptureIndex = PDR_Port1.ActualGlobalIndex;

                    // The active line must read 0.25 to 2.45 V inclusive at the Request. For
                    // example, 1.65 passes and 2.6 fails.
                    if (VBUSVoltage >= (0.25) && VBUSVoltage <= (2.45))
                    {
                        TestPDC_PDR_Port1.UpdateTestDesc("Active CCLine : " + ActiveCCLine + ", Measured voltage in Active CC Line is : " + Math.Round(VBUSVoltage, 3).ToString() + " V, Expected limit [0.25 ~ 2.45]V, at time :" + PDR_Port1.dStartTime.ToString() + "s", -1);
                        TestPDC_PDR_Port1.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        TestPDC_PDR_Port1.UpdateTestDesc("Voltage in Active CC Line [" + ActiveCCLine + "] is not with in the expected limit, Measured is : " + Math.Round(VBUSVoltage, 3).ToString() + "V, Limit [0.25 ~ 2.45]V, at time :" + PDR_Port1.dStartTime.ToString() + "s", -1);
                        TestPDC_PDR_Port1.UpdateTestResult(TestResult.Fail);
                    }
                    #endregion
                    ObjTestResults.AddTest(TestPD30Status_Port1);
                    ObjTestResults.AddTest(TestPDC_PDR_Port1);
                    #region Step 8 Validate Inactive CCLine
                    PDTestResult TestPD30Status_Port1_Inactive = new PDTestResult("Step [8] : Validate Inactive CC Line voltage", "");
                    double InActiveVoltage = 0;
                    // The other line is read at the same instant. Any ActiveCCLine other than 1,
                    // including the logged unknown case, reads the CC1 channel.
                    if (ActiveCCLine == 1)
                    {
                        InActiveVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch5_CC2, PDR_Port1.dStartTime);
                    }
                    else
                    {
                        InActiveVoltage = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)Channels.Ch6_CC1, PDR_Port1.dStartTime);
                    }
                    // The limit depends on the VIF. A port that sources VCONN must show 3.3 to 5 V
                    // on the inactive line; any other setting must show below 0.2 V.
                    SelectStatus vConnSource = ModuleHelper.VIFInfo_VIF_Port1.GetVIFselectStatus(PDVendorInfoFields.TYPE_C_SOURCES_VCONN);
                    if (vConnSource == SelectStatus.Selected)
                    {
                        if (InActiveVoltage >= (3.3) && InActiveVoltage <= (5))
                        {
                            TestPD30Status_Port1_Inactive.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            TestPD30Status_Port1_Inactive.UpdateTestResult(TestResult.Fail);
                        }
                        TestPD30Status_Port1_Inactive.UpdateTestDesc("Measured voltage in Inactive CC Line :" + Math.Round(InActiveVoltage, 3).ToString() + "V, Expected limit [3.3 ~ 5]V, at time :" + PDR_Port1.dStartTime.ToString() + "s", -1);
                    }
                    else
                    {
                        if (InActiveVoltage < 0.2)
                            TestPD30Status_Port1_Inactive.UpdateTestResult(TestResult.Pass);
                        else
                            TestPD30Status_Port1_Inactive.UpdateTestResult(TestResult.Fail);
                        TestPD30Status_Port1_Inactive.UpdateTestDesc("Measured voltage in CC Line :" + Math.Round(InActiveVoltage, 3).ToString() + "V, Expected limit [< 0.2]V, at time :" + PDR_Port1.dStartTime.ToString() + "s", -1);
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(TestPD30Status_Port1_Inactive);
                    #endregion
                }
                else
                {
                    TestPD30Status_Port1.UpdateTestDesc(rStatus1.GetError(), -1);
                    TestPD30Status_Port1.UpdateTestResult(rStatus1.PDCtestRes);
                    ObjTestResults.AddTest(TestPD30Status_Port1);
                }
                #endregion

                #endregion
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CB_TID_4_Pullup_Resistance -->> Validate() -->>" + e, DebLogIdentifier.DEB_LOG_FOR_DEV);
                PDTestResult ErrorStep = new PDTestResult("Step [7-8] : Validate CC Line voltage", "");
                ErrorStep.UpdateTestDesc("Validation could not be completed : " + e.Message, -1);
                ErrorStep.UpdateTestResult(TestResult.Fail);
                ObjTestResults.AddTest(ErrorStep);
            }

            // A failure part way adds a failed step and returns it with the results added
            // before it.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
