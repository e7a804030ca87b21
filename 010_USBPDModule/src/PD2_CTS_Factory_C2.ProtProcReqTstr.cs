/*
 * Checks a captured list of USB PD messages for protocol compliance and records each outcome as a
 * PDSecTest attached to a PDTestResult. Validate_prot_Secondary_Checks runs a fixed list of
 * message-data checks through ProtSecondaryChecks, one PDSecTest per message type or per VDM
 * command and command type. PROT_PROC_REQ_TSTR follows one power negotiation, Request then Accept
 * then PS_RDY. It checks their order, response times and GoodCRC, then reads averaged VBUS samples
 * from FWAppObj.FWHost.RTDataManager around those messages and compares them with limits built
 * from the previous and new voltages. Both methods log and swallow any exception, so results
 * attached before the throw stay on testObj and later ones are never added.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using USB_PDModule;
using System.Management;
using Newtonsoft.Json;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Each check follows the same three steps. A PDSecTest is created with a result name.
        /// Verify_SecondayMsgCheck fills it from MsgList for one message type and, for VDMs, for an
        /// SOP type, command and command type. The test is then attached with false as the second
        /// AddSecTest argument, whereas PROT_PROC_REQ_TSTR attaches most of its checks with true.
        /// The testerMode argument is not read here.
        /// </summary>
        public void Validate_prot_Secondary_Checks(List<PDMessage> MsgList, ControllerConfigEnum testerMode, PDTestResult testObj) //PROT_SECONDARY_CHECKS
        {
            try
            {
                // One ProtSecondaryChecks instance serves every check below; only the PDSecTest
                // passed to it changes between calls.
                ProtSecondaryChecks ProtSecondaryChecks = new ProtSecondaryChecks();

                // Prot_SecTest is given a new object before every check, so each AddSecTest call
                // receives a distinct PDSecTest.
                PDSecTest Prot_SecTest = new PDSecTest("PROT_MSG_DATA_SRC_CAP");

                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_SOURCE_CAPABILITIES, false);
                testObj.AddSecTest(Prot_SecTest, false);

                // The VDM checks that follow use SOP_TYPE.SOP_MSG with command type INIT for
                // Discover Identity, Discover SVIDs, Discover Modes, Enter Mode and Exit Mode, in
                // that order.
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.INIT);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_SVID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.INIT);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_MODE_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.INIT);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.ENTER_MODE, VDM_CMD_Type.INIT);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.EXIT_MODE, VDM_CMD_Type.INIT);
                testObj.AddSecTest(Prot_SecTest, false);

                // The Sink Capabilities and Request checks take no VDM arguments, like the Source
                // Capabilities check at the top.
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_SNK_CAP");

                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_SINK_CAPABILITIES, false);
                testObj.AddSecTest(Prot_SecTest, false);

                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_REQ");

                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_REQUEST, false);
                testObj.AddSecTest(Prot_SecTest, false);

                // The VDM commands are now checked again for NAK, BUSY and ACK command types. The
                // NAK and BUSY checks for Discover Identity, and all three checks for Discover
                // SVIDs and Discover Modes, carry the same name string as that command's INIT
                // check, so results with one name are told apart only by their order.
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.NAK);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.BUSY);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK);
                testObj.AddSecTest(Prot_SecTest, false);

                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_SVID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.NAK);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_SVID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.BUSY);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_SVID_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.ACK);
                testObj.AddSecTest(Prot_SecTest, false);

                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_MODE_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.NAK);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_MODE_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.BUSY);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_MODE_INIT");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.ACK);
                testObj.AddSecTest(Prot_SecTest, false);

                // Enter Mode is checked for ACK and NAK, and Exit Mode only for ACK; neither is
                // checked for BUSY.
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ENTER_MODE");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.ENTER_MODE, VDM_CMD_Type.NAK);
                testObj.AddSecTest(Prot_SecTest, false);
                Prot_SecTest = new PDSecTest("PROT_MSG_DATA_VDM_EXIT_MODE");
                ProtSecondaryChecks.Verify_SecondayMsgCheck(Prot_SecTest, MsgList, MsgType.MSG_VDM, false, SOP_TYPE.SOP_MSG, VDM_CMD.EXIT_MODE, VDM_CMD_Type.ACK);
                testObj.AddSecTest(Prot_SecTest, false);
            }


            catch (Exception ex)
            {
                // Any exception from a check or from AddSecTest ends the sequence here. It is
                // written to the developer log and not rethrown, so the caller sees only the
                // results added before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "ComplianceTest : Validate_prot_Secondary_Checks() -> ", ex);
            }
        }
        /// <summary>
        /// The VBUS checks run only when both the Request/Accept pair and the Accept/PS_RDY pair
        /// are found in msgList; otherwise only the GoodCRC check is attached. IsTesterReq sets
        /// which side sends the Request: the Request is looked up with that value, and Accept and
        /// PS_RDY with its negation. dPrevVolt and dPrsntVolt are the voltages before and after the
        /// change, in volts. The bool and min/max pairs switch the after-change or before-change
        /// limits to a variable-supply range. count is passed unchanged to every sequence lookup
        /// and to the GoodCRC lookup.
        /// </summary>
        public void PROT_PROC_REQ_TSTR(List<PDMessage> msgList, PDTestResult testObj, bool IsTesterReq, double dPrevVolt, double dPrsntVolt, int count = 0, bool bIsVariableSupp = false, double dVSminVolt = 0, double dVSmaxVolt = 0, bool bIsPrevPDOisVariableSupply = false, double dprevVSminVolt = 0, double dprevVSmaxvolt = 0) // VALIDATION CHECKS REQ
        {
            try
            {
                // The GoodCRC check runs and is attached before any sequence validation, so it is
                // recorded even when every later check is skipped.
                PDSecTest t1sec = new PDSecTest("PROT_PROC_GCRC_UUT_1");
                ProtocolTest_12_10_21_PROT_GCRC_UUT(msgList, t1sec);
                testObj.AddSecTest(t1sec, true);

                // All six measurement checks are created up front, but each is attached only
                // inside the nested success branches below.
                PDSecTest prevPRQ_prv_vol = new PDSecTest("PROT_PROC_REQ_TSTR_4");
                PDSecTest tSrcready = new PDSecTest("PROT_PROC_REQ_TSTR_5");
                PDSecTest tSrc_slwRate = new PDSecTest("PROT_PROC_REQ_TSTR_6");
                PDSecTest tSrc_psRdy = new PDSecTest("PROT_PROC_REQ_TSTR_9");
                PDSecTest vSrcMax_tSrcVoltSettled = new PDSecTest("PROT_PROC_REQ_TSTR_7");
                PDSecTest vSrcMin_tSrcVoltSettled = new PDSecTest("PROT_PROC_REQ_TSTR_8");

                // For a step down, the two settle checks take the names 14 and 15 instead of 7 and
                // 8. Equal voltages keep 7 and 8, but the settle branch below tests dPrsntVolt >
                // dPrevVolt, so they are judged with the step-down limits.
                if (dPrsntVolt < dPrevVolt)
                {
                    vSrcMax_tSrcVoltSettled = new PDSecTest("PROT_PROC_REQ_TSTR_14");
                    vSrcMin_tSrcVoltSettled = new PDSecTest("PROT_PROC_REQ_TSTR_15");
                }

                // reqMsg and accMsg describe the first pair to find: a Request from the side given
                // by IsTesterReq, followed by an Accept from the other side.
                ValidateMsgSeq reqMsg = new ValidateMsgSeq(MsgType.MSG_REQUEST, IsTesterReq, count);
                ValidateMsgSeq accMsg = new ValidateMsgSeq(MsgType.MSG_ACCEPT, !IsTesterReq, count);

                // If this sequence check fails, nothing below runs and no VBUS check is attached
                // to testObj.
                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, reqMsg, accMsg))
                {
                    PDMessage _reqMsg = objHelper.objHelper.Get_PDMessage(msgList, reqMsg, SOP_TYPE.SOP_MSG, null, 0);
                    PDMessage _accMsg = objHelper.objHelper.Get_PDMessage(msgList, accMsg, SOP_TYPE.SOP_MSG, null, 0);

                    // The time from Request to Accept is checked against a limit of 15, in the
                    // units this helper uses.
                    objHelper.objHelper.ValidateResponseTime_Msgpck(testObj, msgList, reqMsg, accMsg, 15);

                    // The same two variables are reused for the second pair, Accept then PS_RDY,
                    // both from the side that does not send the Request.
                    reqMsg = new ValidateMsgSeq(MsgType.MSG_ACCEPT, !IsTesterReq, count);
                    accMsg = new ValidateMsgSeq(MsgType.MSG_PS_RDY, !IsTesterReq, count);

                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, reqMsg, accMsg))
                    {
                        // The Accept to PS_RDY time is checked by the same helper against a limit
                        // of 550.
                        objHelper.objHelper.ValidateResponseTime_Msgpck(testObj, msgList, reqMsg, accMsg, 550);
                        PDMessage _psRdyMsg = objHelper.objHelper.Get_PDMessage(msgList, accMsg, SOP_TYPE.SOP_MSG, null, 0);
                        // Timing for the Accept voltage check and for the settle window comes from
                        // the GoodCRC that answers the Accept, not from the Accept itself.
                        PDMessage _acc_GoodCRC = objHelper.objHelper.VerifyGoodCRCresponse(testObj, msgList, MsgType.MSG_ACCEPT, SOP_TYPE.SOP_MSG, count, false, true);

                        double dReq_max_A = 0;
                        double dReq_min_A;
                        double dReq_10ms_first;
                        double dReq_10ms_second;

                        // VBUS is averaged over the 10 ms that end at the Request's start time
                        // (start minus 0.010 s, length 0.010 s), which gives the voltage before
                        // the change. The two out values are not used afterwards.
                        double dReq_max_10msA = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.AVG_VBUS_LS, _reqMsg.dStartTime - .010, 0.010, out dReq_10ms_first, out dReq_10ms_second);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "Voltage at request message :" + dReq_max_10msA + " V");
                        string sTestStatus = "";

                        // Rounding to two decimals happens after logging, so the log shows the
                        // unrounded value while the check and its description use the rounded one.
                        dReq_max_10msA = Math.Round(dReq_max_10msA, 2);

                        double prest_pr_vol_40mVMin = 0;
                        double prest_pr_vol_40mVMax = 0;

                        // The before-change range runs from the previous variable-supply PDO's
                        // minimum minus 5% to its maximum plus 5%. For example, a 5 V to 12 V
                        // supply gives 4.75 V to 12.6 V.
                        if (bIsPrevPDOisVariableSupply)
                        {
                            prest_pr_vol_40mVMin = dprevVSminVolt - (dprevVSminVolt * 0.05);
                            prest_pr_vol_40mVMax = dprevVSmaxvolt + (dprevVSmaxvolt * 0.05);
                            if (dReq_max_10msA < prest_pr_vol_40mVMin || dReq_max_10msA > prest_pr_vol_40mVMax)
                            {
                                prevPRQ_prv_vol.UpdateTestResult(TestResult.FAIL);
                                sTestStatus = "FAIL: ";
                            }
                            else
                            {
                                prevPRQ_prv_vol.UpdateTestResult(TestResult.PASS);
                                sTestStatus = "PASS: ";
                            }
                        }
                        else
                        {
                            // For a fixed previous voltage the range is ±5%, so 9 V gives 8.55 V
                            // to 9.45 V.
                            prest_pr_vol_40mVMin = dPrevVolt - (dPrevVolt * 0.05);
                            prest_pr_vol_40mVMax = dPrevVolt + (dPrevVolt * 0.05);
                            // A previous voltage of exactly 5 widens only the upper bound, giving
                            // 4.75 V to 5.5 V. This cap is not applied in the variable-supply
                            // branch above.
                            if (dPrevVolt == 5)
                                prest_pr_vol_40mVMax = 5.5;

                            if (dReq_max_10msA < prest_pr_vol_40mVMin || dReq_max_10msA > prest_pr_vol_40mVMax)
                            {
                                prevPRQ_prv_vol.UpdateTestResult(TestResult.FAIL);
                                sTestStatus = "FAIL: ";
                            }
                            else
                            {
                                prevPRQ_prv_vol.UpdateTestResult(TestResult.PASS);
                                sTestStatus = "PASS: ";
                            }
                        }
                        prevPRQ_prv_vol.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at request message: {1}V. Expected range[{2}V ~ {3}V].", sTestStatus, dReq_max_10msA.ToString(), prest_pr_vol_40mVMin, prest_pr_vol_40mVMax));
                        // The same text is copied into testObj's own description with Position:
                        // -1, as is done for the Accept check, a failing slew-rate check and the
                        // PS_RDY check.
                        testObj.UpdateTestDesc(prevPRQ_prv_vol.GetTestDesc(), Position: -1);
                        testObj.AddSecTest(prevPRQ_prv_vol, true);


                        double dAccept_max;
                        double dAccept_min;
                        // VBUS is averaged over 1 ms starting at the Accept GoodCRC's start time.
                        double dAccept_max_1ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.AVG_VBUS_LS, _acc_GoodCRC.dStartTime, 0.001, out dAccept_max, out dAccept_min);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "Voltage at accept message :" + dAccept_max_1ms + " V");
                        sTestStatus = "";
                        dAccept_max_1ms = Math.Round(dAccept_max_1ms, 2);

                        // The Accept voltage is held to the before-change range computed for the
                        // Request, so VBUS must not yet have moved when the Accept is
                        // acknowledged.
                        if (dAccept_max_1ms < prest_pr_vol_40mVMin || dAccept_max_1ms > prest_pr_vol_40mVMax)
                        {
                            tSrcready.UpdateTestResult(TestResult.FAIL);
                            sTestStatus = "FAIL: ";
                        }
                        else
                        {
                            tSrcready.UpdateTestResult(TestResult.PASS);
                            sTestStatus = "PASS: ";
                        }
                        tSrcready.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at Accept message: {1}V. Expected range[{2}V ~ {3}V]", sTestStatus, dAccept_max_1ms.ToString(), prest_pr_vol_40mVMin, prest_pr_vol_40mVMax));
                        testObj.UpdateTestDesc(tSrcready.GetTestDesc(), Position: -1);
                        testObj.AddSecTest(tSrcready, true);


                        double vSlope_1secresult = 0;
                        double vSlope_5msresult = 0;
                        double msValue = 0.05; //50mS
                        // Get_Avg_SlewRate works over the span from the Request to PS_RDY with a
                        // value of 0.05. The two ref results are not read afterwards; only the
                        // returned value is judged.
                        double vBus_delta = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.AVG_VBUS_LS, _reqMsg, _psRdyMsg, msValue, ref vSlope_5msresult, ref vSlope_1secresult);

                        // A result of zero or less is not treated as a measurement: the check gets
                        // WARNING and a manual-review description instead of PASS or FAIL.
                        if (vBus_delta <= 0)
                        {
                            tSrc_slwRate.UpdateTestResult(TestResult.WARNING);
                            tSrc_slwRate.UpdateTestDesc("Validate the slew rate manually");
                        }
                        else if (vBus_delta > 30)
                            tSrc_slwRate.UpdateTestResult(TestResult.FAIL);
                        else
                            tSrc_slwRate.UpdateTestResult(TestResult.PASS);
                        // The measured-rate description is written only for positive values, so a
                        // WARNING keeps its manual-review text. The limit is 30 mV/µs, and exactly
                        // 30 passes.
                        if (vBus_delta > 0)
                            tSrc_slwRate.UpdateTestDesc("Vbus max measured slew rate for " + _accMsg.MsgDesc + " is " + vBus_delta.ToString("##.##") + "mv/μs expected to be < 30 mv/μs");

                        testObj.AddSecTest(tSrc_slwRate, true);
                        // Unlike the other VBUS checks, the slew-rate text reaches testObj's
                        // description only when the check failed.
                        if (tSrc_slwRate.GetTestResult() == TestResult.FAIL)
                            testObj.UpdateTestDesc(tSrc_slwRate.GetTestDesc(), Position: -1);


                        // Both settle branches average VBUS over a 275 ms window starting 85 ms
                        // after the Accept GoodCRC's start time, and they also read the window's
                        // two out values.
                        if (dPrsntVolt > dPrevVolt)
                        {
                            double avgVbusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.AVG_VBUS_LS, _acc_GoodCRC.dStartTime + .085, 0.275, out dReq_max_A, out dReq_min_A);
                            // For a step up, the average must not exceed the new voltage plus 10%.
                            // For example, a change from 5 V to 9 V allows up to 9.9 V.
                            double vSrcMax_tSrcVoltSettled_max_mV = dPrsntVolt + (dPrsntVolt * 0.10);
                            if (avgVbusValue <= vSrcMax_tSrcVoltSettled_max_mV)
                            {
                                // The second out value, named dReq_min_A, is compared with the
                                // upper limit and reported as the maximum reached. If that value
                                // is zero the comparison is skipped, and a check whose average
                                // passed stays NotDecided.
                                if (dReq_min_A != 0)
                                {
                                    if (dReq_min_A <= vSrcMax_tSrcVoltSettled_max_mV)
                                        vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.PASS);
                                    else
                                        vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);

                                    vSrcMax_tSrcVoltSettled.UpdateTestDesc("Vbus voltage reached maximum " + ModuleHelper.FormatVolt(dReq_min_A, Units.mV) + " during tSrcSettle[275ms]");
                                }
                            }
                            else
                                vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);

                            // MapPacketDetails ties the check to the Accept GoodCRC packet. The
                            // average-voltage description is added on every path through this
                            // branch.
                            vSrcMax_tSrcVoltSettled.MapPacketDetails(_acc_GoodCRC, vSrcMax_tSrcVoltSettled);
                            vSrcMax_tSrcVoltSettled.UpdateTestDesc("Measured Vbus voltage during tSrcSettle[275ms] is " + ModuleHelper.FormatVolt(avgVbusValue, Units.mV));

                            // The lower limit for a step up is the new voltage minus 20%, which is
                            // 7.2 V for 9 V. The first out value, named dReq_max_A, is reported as
                            // the minimum; if it is zero the check is skipped and stays
                            // NotDecided.
                            double vSrcMin_tSrcVoltSettled_min_mV = dPrsntVolt - (dPrsntVolt * 0.20);
                            if (dReq_max_A != 0)
                            {
                                if (dReq_max_A < vSrcMin_tSrcVoltSettled_min_mV)
                                    vSrcMin_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);
                                else
                                    vSrcMin_tSrcVoltSettled.UpdateTestResult(TestResult.PASS);

                                vSrcMin_tSrcVoltSettled.UpdateTestDesc(string.Format("Measured vbus minimum value during tSrcSettle[275ms] is {0}. Limit [>={1}V]", ModuleHelper.FormatVolt(dReq_max_A, Units.mV), vSrcMin_tSrcVoltSettled_min_mV));
                            }
                        }
                        else
                        {
                            // This step-down branch, also taken when the two voltages are equal,
                            // reads the same 275 ms window starting 85 ms after the Accept
                            // GoodCRC.
                            double dAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.AVG_VBUS_LS, _acc_GoodCRC.dStartTime + .085, 0.275, out dReq_max_A, out dReq_min_A);
                            // For a step down, both the average and the first out value must be at
                            // least the new voltage minus 10%. For example, a change from 9 V to 5
                            // V requires 4.5 V.
                            double vSrcMin_tSrcVoltSettled_min_mV = dPrsntVolt - (dPrsntVolt * 0.10);
                            if (dAvgVal >= vSrcMin_tSrcVoltSettled_min_mV)
                            {
                                if (dReq_max_A != 0)
                                {
                                    if (dReq_max_A >= vSrcMin_tSrcVoltSettled_min_mV)
                                        vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.PASS);
                                    else
                                        vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);

                                    vSrcMax_tSrcVoltSettled.UpdateTestDesc("Vbus voltage reached minimum " + ModuleHelper.FormatVolt(dReq_max_A, Units.mV) + " during tSrcSettle[275ms]");

                                }
                                // The upper limit is the new voltage plus 20%, which is 6.0 V for
                                // 5 V. This second check runs only when the average met the lower
                                // limit, so a low average fails the first check and leaves this
                                // one NotDecided.
                                double vSrcMin_tSrcVoltSettled_max_mV = dPrsntVolt + (dPrsntVolt * 0.20);
                                if (dReq_min_A != 0)
                                {
                                    if (dReq_min_A > vSrcMin_tSrcVoltSettled_max_mV)
                                        vSrcMin_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);
                                    else
                                        vSrcMin_tSrcVoltSettled.UpdateTestResult(TestResult.PASS);

                                    vSrcMin_tSrcVoltSettled.UpdateTestDesc(string.Format("Measured vbus maximum value during tSrcSettle[275ms] is {0}. Limit [<={1}V]", ModuleHelper.FormatVolt(dReq_min_A, Units.mV), vSrcMin_tSrcVoltSettled_max_mV));
                                }
                            }
                            else
                                vSrcMax_tSrcVoltSettled.UpdateTestResult(TestResult.FAIL);

                            // As in the step-up branch, the packet mapping and the average-voltage
                            // description apply whether the average passed or not.
                            vSrcMax_tSrcVoltSettled.MapPacketDetails(_acc_GoodCRC, vSrcMax_tSrcVoltSettled);
                            vSrcMax_tSrcVoltSettled.UpdateTestDesc("Measured Vbus voltage during tSrcSettle[275ms] is " + ModuleHelper.FormatVolt(dAvgVal, Units.mV));
                        }

                        // A settle check that no branch decided stays NotDecided and is added
                        // without updating testObj, so it cannot replace a Fail found earlier.
                        testObj.AddSecTest(vSrcMax_tSrcVoltSettled, vSrcMax_tSrcVoltSettled.GetTestResult() != TestResult.NotDecided);
                        testObj.AddSecTest(vSrcMin_tSrcVoltSettled, vSrcMin_tSrcVoltSettled.GetTestResult() != TestResult.NotDecided);

                        // VBUS is sampled for 1.5 ms (1500 × 0.000001 s) starting 50 ms after
                        // PS_RDY's stop time, to read the settled new voltage.
                        double dPsrdy_max_6ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.AVG_VBUS_LS, _psRdyMsg.dStopTime + .050, 1500 * 0.000001, out dReq_max_A, out dReq_min_A); //50ms dealy 1.5ms read
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "Voltage at psRDY message :" + dPsrdy_max_6ms + " V");
                        sTestStatus = "";
                        // The after-change range defaults to ±5% of the new voltage, so 20 V gives
                        // 19 V to 21 V.
                        prest_pr_vol_40mVMin = dPrsntVolt - (dPrsntVolt * 0.05);
                        prest_pr_vol_40mVMax = dPrsntVolt + (dPrsntVolt * 0.05);

                        // A variable supply replaces that range with its minimum minus 5% to its
                        // maximum plus 5%.
                        if (bIsVariableSupp)
                        {
                            prest_pr_vol_40mVMin = dVSminVolt - (dVSminVolt * 0.05);
                            prest_pr_vol_40mVMax = dVSmaxVolt + (dVSmaxVolt * 0.05);
                        }
                        // The 5.5 V cap is applied after the variable-supply override, so a new
                        // voltage of exactly 5 always gets a 5.5 V upper bound.
                        if (dPrsntVolt == 5)
                            prest_pr_vol_40mVMax = 5.5;
                        dPsrdy_max_6ms = Math.Round(dPsrdy_max_6ms, 2);

                        if (dPsrdy_max_6ms < prest_pr_vol_40mVMin || dPsrdy_max_6ms > prest_pr_vol_40mVMax)
                        {
                            tSrc_psRdy.UpdateTestResult(TestResult.FAIL);
                            sTestStatus = "FAIL: ";
                        }
                        else
                        {
                            tSrc_psRdy.UpdateTestResult(TestResult.PASS);
                            sTestStatus = "PASS: ";
                        }
                        tSrc_psRdy.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at PS_RDY {1}V. Expected range[{2}V ~ {3}V]", sTestStatus, dPsrdy_max_6ms.ToString(), prest_pr_vol_40mVMin, prest_pr_vol_40mVMax));
                        // Here the check is attached before its text is copied to testObj's
                        // description, the reverse of the order used for the Request and Accept
                        // checks.
                        testObj.AddSecTest(tSrc_psRdy, true);

                        testObj.UpdateTestDesc(tSrc_psRdy.GetTestDesc(), Position: -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; checks attached before the failure stay
                // on testObj, and the remaining ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "ComplianceTest : PROT_PROC_REQ_TSTR() -> ", ex);
            }
        }
    }
}
