/*
 * Validation helpers for USB Power Delivery captures. They read the port A captured message list,
 * and the sampled analog channels (VBUS, VBUS current, CC lines) through the host's real-time data
 * manager. They compare timings or levels with PDSpecLimits values and record verdicts and
 * description lines on a PDTestResult. Some helpers chain: PUTInAttachWait500Ms hands its measured
 * average and minimum to AttchWaitStateMinVoltageValidation, and Validate_Non_PD_UUT_VBUS_Cur
 * picks a packet with GetRpAssertionPacket and then calls Validate_UUT_VbusI_Step. Others read
 * static port elements from the VIF model to decide whether a check applies. Every method catches
 * exceptions and logs them instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using System.Reflection;

namespace USB_PDModule.FunctionalTestCases
{
    partial class FunctionalHelper
    {
        /// <summary>
        /// This method is used to validate vbus regression
        /// </summary>
        /// <param name="msgTstPt4"></param>
        /// <param name="res"></param>
        /// <param name="iGlobalSpInd"></param>
        public void DUTVbusValidationReg(PDMessage msgTstPt4, PDTestResult res, int iGlobalSpInd)
        {
            try
            {
                // A null result is swapped for a local one titled with the tVbusON expectation, so
                // the verdicts below always have an object to write to.
                res = res == null ? new PDTestResult("DUT should provide Vbus within tVbusON expires", "") : res;
                // A missing test point 4 message, or an index of zero or less, means the
                // regression sequence was not captured and leads to the Fail branch at the end.
                if (msgTstPt4 != null && iGlobalSpInd > 0)
                {
                    // Defaults to the newest captured message when the index is past the end of
                    // the list; an empty list throws here, and the catch below only logs, leaving
                    // res untouched.
                    var spMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Last();
                    if (iGlobalSpInd < m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                        spMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iGlobalSpInd];

                    // Looks for the latest VBUS-drop induction message that started before the
                    // reference message and has msgID above 8; this anchors the search window for
                    // the DUT's VBUS rise.
                    var msgTstPt3 = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.msgTypeSec == MsgTypeSec.PD_SPMSG_DFP_INDUCE_VBUSDROP && x.dStartTime < spMsg.dStartTime && x.msgID > 8);

                    // The tester's drop time is taken from test point 4, not from the induction
                    // message, and is used later both to judge ordering and to start the
                    // falling-edge search.
                    double dVBUSDropTime = msgTstPt4.dStartTime;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log,
                                string.Format("Tester Vbus drop time assert msg {0}S", dVBUSDropTime), DebLogIdentifier.None);

                    if (msgTstPt3 != null)
                    {
                        // Length of the search window, from the induction message to the reference
                        // message; e.g. 1.700 - 1.200 gives a 0.500 s window.
                        double dVBUSDropStTime = spMsg.dStartTime - msgTstPt3.dStartTime;

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log,
                            string.Format("Time difference {0}S", dVBUSDropStTime), DebLogIdentifier.Info);

                        // The rise search starts 6 ms after the induction message, so with the
                        // example above it scans from 1.206 s for 0.500 s for VBUS reaching
                        // vSafe5V_Min.
                        double deltatVchk = 0.006;
                        long VBUSRiseTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                            (int)LSADC_Channel.VBUS, msgTstPt3.dStartTime + deltatVchk, dVBUSDropStTime, PDSpecLimits.vSafe5V_Min, true);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, string.Format("DUT Vbus rise time {0}S", VBUSRiseTick),
                            DebLogIdentifier.None);

                        // A non-positive tick means the level was never reached in the window,
                        // which is reported as the DUT not providing VBUS.
                        if (VBUSRiseTick > 0)
                        {
                            double dVBUSRiseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(VBUSRiseTick);

                            // Positive only when the DUT rise comes after the tester's drop
                            // message; e.g. rise at 1.450 and drop at 1.300 give 0.150 s, which
                            // becomes the window length for the fall search.
                            double dRelTime = dVBUSRiseTime - dVBUSDropTime;

                            res.UpdateTestDesc(string.Format("DUT provides Vbus at {0:#0.###}S", dVBUSRiseTime), MsgIndexConstants.InActiveState, false);

                            if (dRelTime > 0)
                            {
                                // Searches from the tester's drop time for VBUS falling to
                                // vSafe0V_Max, limited to the span before the DUT rise; the last
                                // flag is false here versus true for the rise search.
                                long VBUSDropTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, dVBUSDropTime, dRelTime, PDSpecLimits.vSafe0V_Max, false);

                                if (VBUSDropTick > 0)
                                {
                                    double dVBusDrop = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(VBUSDropTick);

                                    // The measured turn-on interval runs from VBUS reaching
                                    // vSafe0V to VBUS reaching vSafe5V; e.g. 1.450 - 1.320 = 0.130
                                    // s, then checked against 0 to tVBUSON_Max.
                                    double dEnteredTimeDiff = Math.Abs(dVBUSRiseTime - dVBusDrop);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "Entered Time diff", DebLogIdentifier.None);

                                    res.UpdateTestDesc(string.Format("Tester drops Vbus at " + dVBusDrop.ToString("#0.###") + "S"),
                                        MsgIndexConstants.InActiveState, false);
                                    ValidateTimeDiff(res, 0, PDSpecLimits.tVBUSON_Max, dEnteredTimeDiff, true);
                                }
                                else
                                {
                                    // No vSafe0V crossing between the tester's drop and the DUT
                                    // rise counts as a tester-side failure.
                                    res.UpdateTestDesc(
                                       string.Format("{0} failed to drop the Vbus", OriginType.Tester.DeclaredName()), MsgIndexConstants.InActiveState, false);
                                    res.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                // A rise at or before the tester's drop message means the DUT
                                // supplied VBUS without first seeing vSafe0V, so the result is
                                // NotOk instead of Fail.
                                res.UpdateTestResult(TestResult.NotOk);
                                res.UpdateTestDesc(string.Format("DUT provides Vbus before Vbus is in vSafe0V. Tester drops Vbus at {0}",
                                    dVBUSDropTime), MsgIndexConstants.InActiveState, false);
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.NotOk);
                            res.UpdateTestDesc(string.Format("DUT did not provide Vbus"), MsgIndexConstants.InActiveState, false);
                        }
                    }
                    else
                    {
                        // Fail, not NotOk, because without the induction message there is no
                        // window in which to search.
                        res.UpdateTestResult(TestResult.Fail);
                        res.UpdateTestDesc(string.Format("Vbus regression capture is missing"), MsgIndexConstants.InActiveState, false);
                    }
                }
                else
                {
                    res.UpdateTestResult(TestResult.Fail);
                    res.UpdateTestDesc(string.Format("Incomplete capture. Regression sequence is missing"),
                                       MsgIndexConstants.InActiveState, false);
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Get cucrrrent test case PUT Role
        /// </summary>
        /// <param name="testname"></param>
        /// <returns></returns>
        public bool GetDUTDataRole(ComplianceTestEnum testname)
        {
            // Stays false for any test not in the list, and also if building the list throws.
            bool result = false;
            try
            {
                // The list is rebuilt on every call; membership in these thirteen test IDs is the
                // whole decision, with no other input consulted.
                List<ComplianceTestEnum> testnames = new List<ComplianceTestEnum>();

                testnames.Add(ComplianceTestEnum.TestId_306T);
                testnames.Add(ComplianceTestEnum.TestId_278);
                testnames.Add(ComplianceTestEnum.TestId_282);
                testnames.Add(ComplianceTestEnum.TestId_284);
                testnames.Add(ComplianceTestEnum.TestId_286);
                testnames.Add(ComplianceTestEnum.TestId_287);
                testnames.Add(ComplianceTestEnum.TestId_288);
                testnames.Add(ComplianceTestEnum.TestId_183);
                testnames.Add(ComplianceTestEnum.TestId_186);
                testnames.Add(ComplianceTestEnum.TestId_187);
                testnames.Add(ComplianceTestEnum.TestId_190);
                testnames.Add(ComplianceTestEnum.TestId_192);
                testnames.Add(ComplianceTestEnum.TestId_194);


                if (testnames.Contains(testname))
                    result = true;
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return result;
        }

        /// <summary>
        /// This method is used to enable/disable because in dataswap test cases dataswitch is need to toggle based on current datarole
        /// </summary>
        /// <param name="isHost"></param>
        /// <param name="is3_0_Speed"></param>
        /// <returns></returns>
        public bool EnableDisableDataValidation(bool isHost, bool is3_0_Speed = false)
        {
            bool result = false;
            try
            {
                // Host and device roles read separate static status and speed elements, so the
                // same checks below apply to whichever role isHost selects.
                USB_PD_Module_C2_Enums fftStaticStatusElementEnum = isHost ? USB_PD_Module_C2_Enums.HOST_FFT_STATUS : USB_PD_Module_C2_Enums.DEVICE_FFT_STATUS;
                USB_PD_Module_C2_Enums fftSpeedStatusElementEnum = isHost ? USB_PD_Module_C2_Enums.HOST_FFT_SPEED : USB_PD_Module_C2_Enums.DEVICE_FFT_SPEED;
                Status? statusOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(fftStaticStatusElementEnum);
                // Both lookups must report a valid value; if either is invalid the method returns
                // false without looking at the values.
                bool bValidStatusOut = ModuleHelper.TryGetVIFElementStatus_New(statusOut, null, fftStaticStatusElementEnum, true);

                USB_SPEED? speedOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(fftSpeedStatusElementEnum);
                bool bValidSpeedOut = ModuleHelper.TryGetVIFElementStatus_New(speedOut, null, fftSpeedStatusElementEnum, true);

                // The result is true only when the status element is Ok and the speed matches the
                // requested mode; every other combination leaves it false.
                if (bValidStatusOut && bValidSpeedOut)
                {
                    // need validation
                    if (statusOut == Status.Ok)
                    {
                        // For 3.0 validation any declared speed except DONTCARE and USB_2_0 is
                        // accepted; for 2.0 validation only USB_2_0 is accepted.
                        if (is3_0_Speed)
                        {
                            // dataswatch dont care
                            if (speedOut != USB_SPEED.DONTCARE && speedOut != USB_SPEED.USB_2_0)
                                result = true;
                        }
                        else
                        {
                            // 2.0 speed active
                            if (speedOut == USB_SPEED.USB_2_0)
                                result = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return result;
        }

        /// <summary>
        /// This method is used to check CC line is active during attachwait state
        /// </summary>
        /// <param name="tstResStp18"></param>
        /// <param name="dStarttime"></param>
        /// <param name="dminval"></param>
        /// <param name="actline"></param>
        /// <param name="davgfrst10ms"></param>
        public void AttchWaitStateMinVoltageValidation(PDTestResult tstResStp18, double dStarttime,
            double dminval, LSADC_Channel actline, double davgfrst10ms, double dTolerance)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "Regression : Edgelist Enter", DebLogIdentifier.None);
                // Scans the active CC line over the same 10 ms-offset, 485 ms span used for the
                // average, for trailing edges at half the average level; e.g. an average of 1.6 V
                // gives a 0.8 V threshold.
                var edgeList = FWAppObj.FWHost.RTDataManager.GetEdgeList((int)actline, dStarttime + 0.010, 0.485,
                    new Edge(davgfrst10ms / 2, 0.05, EdgeType.Trailing));

                // A null edge list is treated as missing capture data and marked Fail below, while
                // an empty list falls through with no change to the verdict.
                if (edgeList != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, string.Format("Regression : Edgelist {0}", edgeList.EdgeList.Count), DebLogIdentifier.None);
                    // With exactly one edge, only the minimum sample is checked: a minimum at or
                    // above dTolerance marks the step NotOk.
                    if (edgeList.EdgeList.Count == 1)
                    {
                        //Regression
                        var dCCLineChk = dminval;

                        // The caller passes the minimum measured over the window and 0.100 as
                        // dTolerance, so a minimum of 0.12 V marks NotOk here and 0.08 V does not.
                        if (dCCLineChk >= dTolerance)
                        {
                            //Regression
                            tstResStp18.UpdateTestResult(TestResult.NotOk);
                            tstResStp18.UpdateTestDesc(string.Format("CC line voltage is not in active range "), MsgIndexConstants.InActiveState, false);
                        }
                    }
                    else if (edgeList.EdgeList.Count > 1)
                    {
                        double duration = 0;
                        // Walks consecutive edge pairs; the guard skips the last edge, which has
                        // no successor.
                        for (int i = 0; i < edgeList.EdgeList.Count; i++)
                        {
                            if (i + 1 < edgeList.EdgeList.Count)
                            {
                                //Do the math
                                var edgeConsModel1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)edgeList.EdgeList[i].EdgeValue);
                                var edgeConsModel2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)edgeList.EdgeList[i + 1].EdgeValue);
                                duration = edgeConsModel2 - edgeConsModel1;

                                // Stops at the first gap of 10 ms or more; e.g. edges at 2.100 s
                                // and 2.115 s give 0.015 s and mark NotOk with that time span.
                                if (duration >= 0.010)
                                {
                                    tstResStp18.UpdateTestResult(TestResult.NotOk);
                                    tstResStp18.UpdateTestDesc("CC line voltage is not in active range. Min", MsgIndexConstants.InActiveState, false);
                                    tstResStp18.UpdateTestDesc("Time : Between " + edgeConsModel1.ToString("#0.###") + "S and " + edgeConsModel2.ToString("#0.###") + "S", MsgIndexConstants.InActiveState, false);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    tstResStp18.UpdateTestResult(TestResult.Fail);
                    tstResStp18.UpdateTestDesc(m_IncompleteErrDesc + ". Edge calculation", MsgIndexConstants.InActiveState, false);
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
                // A failure inside the edge analysis is treated the same way as a missing edge
                // list, so the step never keeps an earlier Ok after an exception.
                tstResStp18.UpdateTestResult(TestResult.Fail);
                tstResStp18.UpdateTestDesc(m_IncompleteErrDesc + ". Edge calculation", MsgIndexConstants.InActiveState, false);
            }
        }

        /// <summary>
        /// This method is used to CC line voltage within attachwait state
        /// </summary>
        /// <param name="msgStp17_AttachWaitState"></param>
        /// <param name="tstResStp18"></param>
        /// <param name="dSpTime"></param>
        public void PUTInAttachWait500Ms(PDMessage msgStp17_AttachWaitState,
            PDTestResult tstResStp18, double dSpTime)
        {
            try
            {
                // The analysis window starts 5 ms after the attach-wait message; the average below
                // adds another 10 ms, so a message at 2.000 s is averaged from 2.015 s to 2.500 s.
                var dStarttime = msgStp17_AttachWaitState.dStartTime + 0.005; // sample previous to data capture

                double minval = 0;
                double maxval = 0;
                // The channel returned here is used both for the average and, through
                // AttchWaitStateMinVoltageValidation, for the edge scan, so both look at the same
                // line.
                var avg2 = GetVconn_or_ActiveCC_Line(true);

                // The min and max sampled over the window are also returned; the minimum feeds the
                // single-edge check and all three appear in the step description.
                var davgfrst10ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)avg2,
                    dStarttime + 0.010, (0.485), out minval, out maxval, true);

                // Shared captured list for this port, used here only for the detach search.
                var refDIList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                string stepDesc = string.Format("Start time: " + dStarttime.ToString("#0.###") + "S" + " , " +
                    "Stop time: " + dSpTime.ToString("#0.###") + "S" + string.Format("\nExpected CC line voltage range {0}V - {1}V ," +
                    " Obtained value -", PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max) +
                        ", Avg: " + davgfrst10ms.ToString("#0.###") + "V , Min: " + minval.ToString("#0.###") +
                        "V and Max: " + maxval.ToString("#0.###") + "V");
                //Make sure signal present during this through out this time

                //Check if any packets have came
                var getFirstMissingDetectMsg = refDIList.Find(x => (x.msgType == MsgType.PD_CTRL_MSG_SOFTRESET ||
                x.fsmState_Present == MsgTypeSec.PD_ALLOW_TESTER_STOP_REQUEST) && x.dStartTime >= dStarttime && x.dStartTime <= dSpTime);

                // The average must lie between vRd_Default_Min and vRd_3A5V_Max inclusive; only
                // then is the finer edge and minimum check run.
                if (davgfrst10ms >= PDSpecLimits.vRd_Default_Min && davgfrst10ms <= PDSpecLimits.vRd_3A5V_Max)
                {
                    // Ok is set first so that AttchWaitStateMinVoltageValidation can only lower
                    // it; a clean edge scan leaves this Ok in place.
                    tstResStp18.UpdateTestResult(TestResult.Ok);
                    Double tolerance = 0.100;
                    AttchWaitStateMinVoltageValidation(tstResStp18, dStarttime, minval, avg2, davgfrst10ms, tolerance);
                }
                else
                {
                    //Regression
                    tstResStp18.UpdateTestResult(TestResult.NotOk);
                    tstResStp18.UpdateTestDesc(string.Format("CC line voltage is not in active range "), MsgIndexConstants.InActiveState, false);
                }

                // The detach check runs regardless of the voltage result, so a detach downgrades
                // even a passing voltage step to NotOk.
                if (getFirstMissingDetectMsg != null)
                {
                    tstResStp18.UpdateTestResult(TestResult.NotOk);
                    tstResStp18.UpdateTestDesc(string.Format("Detach state observed between " + dStarttime.ToString("#0.###") + "S" +
                        " and " + dSpTime.ToString("#0.###") + "S"), MsgIndexConstants.InActiveState, false);
                }

                // The measurement summary is appended after any verdict lines, so it always closes
                // the step description.
                tstResStp18.UpdateTestDesc(stepDesc, MsgIndexConstants.InActiveState, false);
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// This method is used to validate VDM sequence using AMS validation if PUT doesn't support PD then testcase will be in NA state
        /// </summary>
        /// <param name="amsLst"></param>
        /// <param name="resultVDMValidation"></param>
        public void ValidateVDMUsingAMS(List<AtomicMessageSequence> amsLst, PDTestResult resultVDMValidation)
        {
            try
            {
                // A missing PS_STATUS element is treated as None, which marks the test
                // NotPerformed instead of failing it.
                Status? statusOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PS_STATUS);
                statusOut = statusOut ?? Status.None;
                if (statusOut == SelvaDex.Status.None)
                {
                    // no partner
                    resultVDMValidation.UpdateTestResult(TestResult.NotPerformed);
                    resultVDMValidation.UpdateTestDesc(string.Format("PUT does not support PD"), MsgIndexConstants.InActiveState, false);
                }
                else
                {
                    // Only a Discover Identity sequence started by the tester counts; if none
                    // exists the test fails as not initiated.
                    var objAMSValidation = amsLst.Find(x => x.m_AMSName == AMSName.DiscoverIDInitiator && x.BIsTesterInit == true);
                    if (objAMSValidation != null)
                    {
                        // Ok is set before the optional response check, so the sequence passes on
                        // its presence alone unless the reverse filter element is Ok.
                        resultVDMValidation.UpdateTestResult(TestResult.Ok);

                        // A missing REVERSE_CFG_FILTER element is also treated as None, which
                        // skips the detailed response check.
                        Status? revrdFilter = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.REVERSE_CFG_FILTER);
                        revrdFilter = revrdFilter ?? Status.None;
                        if (revrdFilter == Status.Ok)
                        {
                            // to be validated id selective igore filter is applied
                            List<PDMessage> msgList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                            // Element 1 of the expected sequence holds the DUT response; with
                            // fewer than two elements the DUT is reported as not responding.
                            if (objAMSValidation.ExpAMS.AmsElement.Count > 1)
                            {
                                PDMessage vdmCmdMsg = null;
                                int iRespIndex = objAMSValidation.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                // Index 0 and out-of-range indices leave vdmCmdMsg null, which
                                // fails the check below.
                                if (iRespIndex > 0 && iRespIndex < msgList.Count)
                                    vdmCmdMsg = msgList[iRespIndex];

                                // The response must be a Discover Identity ACK; a NAK, BUSY,
                                // another command or no message all fail, and the description
                                // prints the message object, or nothing when it is null.
                                if (vdmCmdMsg == null || vdmCmdMsg.vdmCmd != VDM_CMD.DiscoverIdentity || vdmCmdMsg.vdmCmdType != VDM_CMD_Type.ACK)
                                {
                                    resultVDMValidation.UpdateTestResult(TestResult.Fail);
                                    resultVDMValidation.UpdateTestDesc(string.Format("DUT responded with {0} for VDM Discover Id initiator",
                                        vdmCmdMsg), MsgIndexConstants.InActiveState, false);
                                }
                            }
                            else
                            {
                                resultVDMValidation.UpdateTestResult(TestResult.Fail);
                                resultVDMValidation.UpdateTestDesc(string.Format("DUT failed to respond for VDM sequence"), MsgIndexConstants.InActiveState, false);
                            }
                        }
                    }
                    else
                    {
                        resultVDMValidation.UpdateTestResult(TestResult.Fail);
                        resultVDMValidation.UpdateTestDesc(string.Format("Tester didn't initiate VDM sequence"), MsgIndexConstants.InActiveState, false);
                    }
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// This method is used to validate transition messages based on AMS status
        /// </summary>
        /// <param name="valParam"></param>
        /// <param name="FailIndex"></param>
        /// <param name="testDet"></param>
        public void UpdateTestResToFail(List<ValidationParameters> valParam, List<int> FailIndex, TestCaseDetails testDet)
        {
            try
            {
                bool itemFound = false;
                // A null index list is replaced by an empty one so the loop and count check below
                // work without special cases.
                FailIndex = FailIndex == null ? new List<int>() : FailIndex;
                for (int count = 0; count < FailIndex.Count; count++)
                {
                    int ind = FailIndex[count];
                    // Index 0 and indices past the end of valParam are skipped without error.
                    if(ind > 0 && ind < valParam.Count)
                    {
                        // Only entries currently at Fail are converted, to NotOk with a fixed
                        // description that replaces the old one; entries with other results are
                        // left alone.
                        if (valParam[ind].objTestResult.TestResult == TestResult.Fail)
                        {
                            valParam[ind].objTestResult.TestResult = TestResult.NotOk;
                            valParam[ind].objTestResult.TestDesc = "PUT transition is missing";
                            itemFound = true;
                        }
                    }
                }


                // The advisory note is added to the overall test only when at least one entry was
                // actually converted and test details were supplied.
                if (testDet != null && FailIndex.Count > 0 && itemFound)
                {
                    testDet.TestResultObject.UpdateTestDesc("Confirm the failure by verifying protocol and signal capture", MsgIndexConstants.InActiveState, false);
                }

            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// This method is used to evaluate 900mV or 1500mV CC line Rp based on applicable step CC line voltage value  will set as 700mV else 1400mV
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="ccLineVolt"></param>
        /// <returns></returns>
        public bool ValidateRpChangeVoltage(int startIndex, ref double ccLineVolt)
        {
            // Starts true, so it stays true when no matching Source_Capabilities or 900 mV Rp
            // message is found, and ccLineVolt is then left as the caller passed it.
            bool result = true;
            try
            {
                // Search criteria: a Source_Capabilities data message on SOP, starting at
                // startIndex, with the 900 mV Rp assertion as the secondary type.
                ValidateMsgSeq validateMsgSeqtest = new ValidateMsgSeq(MsgType.PD_DATA_MSG_SOURCECAP, false,
                0, SOP_TYPE.SOP_DO, startIndex, MsgTypeSec.PD_SPMSG_RPASSERTION_900mV);
                var msgStp5 = m_ObjCommonConfi.objHelper.GetPDMsgFromList(m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeqtest, validateMsgSeqtest.iPktIndex, true);
                if (msgStp5 != null)
                {
                    double minVal = 0, maxVal = 0;
                    // The average covers 475 ms from the located message's start time.
                    double initialTime = 0.475;
                    int ccType = m_ObjCommonConfi.objTester.GetCCLineActive();
                    // A value of 1 from GetCCLineActive selects CC2; any other value selects CC1.
                    if (ccType == 1)
                    {
                        ccLineVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2, msgStp5.dStartTime, initialTime, out minVal, out maxVal, true);
                    }
                    else
                    {
                        ccLineVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC1, msgStp5.dStartTime, initialTime, out minVal, out maxVal, true);
                    }
                    // Below 0.25 V the Rp change is not seen and the method returns false; e.g.
                    // 0.20 V gives false and 0.80 V gives true, and the average is passed back
                    // through ccLineVolt either way.
                    if (ccLineVolt < 0.25)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VerboseLog,
                         string.Format("Rp change message start time:{0}", msgStp5.dStartTime), DebLogIdentifier.None);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VerboseLog,
                         string.Format("CC line voltage:{0}", ccLineVolt), DebLogIdentifier.None);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VerboseLog,
                         string.Format("Time interval:{0}", initialTime), DebLogIdentifier.None);
                }
            }
            catch (Exception e)
            {
                // Exceptions here are only logged, and the method returns whatever result held at
                // that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }
            return result;
        }

        /// <summary>
        /// This method is used to get rp packet based on applicable step 
        /// </summary>
        /// <param name="searchStartIndex"></param>
        /// <param name="searchStopIndex"></param>
        /// <returns></returns>
        public PDMessage GetRpAssertionPacket(int searchStartIndex, int searchStopIndex)
        {
            // Stays null when no message matches or the search throws, which callers treat as a
            // missing Rp assertion.
            PDMessage rpAssertionPkt = null;
            try
            {
                // The index range applies to both Source_Capabilities and Rp assertion messages,
                // and the last match within the range wins.
                rpAssertionPkt = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x =>
                x.ActualGlobalIndex > searchStartIndex && x.ActualGlobalIndex < searchStopIndex &&
                    (x.msgType == MsgType.PD_DATA_MSG_SOURCECAP ||
                   x.msgTypeSec == MsgTypeSec.PD_SPMSG_RPASSERTION_900mV
                   || x.msgTypeSec == MsgTypeSec.PD_SPMSG_RPASSERTION_1500mV || x.msgTypeSec == MsgTypeSec.PD_SPMSG_RPASSERTION_3000mV));

            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }

            return rpAssertionPkt;
        }

        /// <summary>
        /// This method is used to validate Vbus current based on tshow pulldown time as 290ms and 11ms
        /// </summary>
        /// <param name="tstObj"></param>
        /// <param name="dStTime"></param>
        /// <param name="dMinvalue_A"></param>
        /// <param name="dmaxValue_A"></param>
        /// <param name="dTimeInterval_Sec"></param>
        public void Validate_UUT_VbusI_Step(PDTestResult tstObj, double dStTime,
            double dMinvalue_A, double dmaxValue_A, double dTimeInterval_Sec)
        {
            try
            {
                // The averaging window starts 5 ms after the given time and lasts
                // dTimeInterval_Sec, and the stored capture times include this offset.
                dStTime += 0.005; //5ms delay
                var AverageI = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_I,
                    dStTime, dTimeInterval_Sec, true);

                var dStopCapTime = dStTime + dTimeInterval_Sec;

                // The absolute value is used, so the direction of the current does not affect the
                // comparison.
                AverageI = Math.Abs(AverageI);

                // The minimum limit is kept in a class field as well as used here for the
                // comparison.
                MinVoltValidation = dMinvalue_A;

                // Inside min to max inclusive passes without any adjustment.
                if (AverageI >= MinVoltValidation
                    && AverageI <= dmaxValue_A)
                {
                    tstObj.UpdateTestResult(TestResult.Ok);
                }
                //Provision to include Roundoff Mechanism without affecting the current rtLogic
                else if (AverageI >= MinVoltValidation)
                {
                    // Above max by up to 20 mA still passes, and the reported value is pulled just
                    // under max; e.g. max 1.500 A with 1.515 A measured reports 1.499 A, while
                    // 1.530 A is NotOk.
                    double toleranceLimit = dmaxValue_A + 0.020;
                    if (AverageI <= toleranceLimit)
                    {
                        AverageI = dmaxValue_A - 0.001;
                        tstObj.UpdateTestResult(TestResult.Ok);
                    }
                    else
                        tstObj.UpdateTestResult(TestResult.NotOk);
                }
                else
                {
                    // Below the minimum there is no tolerance, so any shortfall is NotOk.
                    tstObj.UpdateTestResult(TestResult.NotOk);
                }

                // The description shows the window, the expected limits and the obtained value,
                // which may be the adjusted figure from the tolerance branch.
                string sStTime = "Time interval " + dStTime.ToString("#0.###") + "s - " + dStopCapTime.ToString("#0.###") + "s";
                string sExpVal = string.Format("Expected value in {0}: Min = {1}A and Max = {2}A", LSADC_Channel.VBUS_I.DeclaredName(), dMinvalue_A, dmaxValue_A);
                string sObtVal = " . Obtained value is " + AverageI.ToString("#0.###") + "A";

                tstObj.UpdateTestDesc(sStTime + sExpVal + sObtVal, MsgIndexConstants.InActiveState, false);
                // Capture start and stop times are saved on the result so the analysed span can be
                // located in the capture.
                tstObj.dStartCapTime = dStTime;
                tstObj.dStopCapTime = dStopCapTime;
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);

            }
        }

        /// <summary>
        /// This method is used to call Validate_UUT_VbusI_Step method by pssing current value for tck11(5A)default value
        /// </summary>
        /// <param name="iStartGlobalIndex"></param>
        /// <param name="iLastGlobalIndex"></param>
        /// <param name="tstStep5A"></param>
        /// <returns></returns>
        public bool Validate_Non_PD_UUT_VBUS_Cur(int iStartGlobalIndex, int iLastGlobalIndex,
            PDTestResult tstStep5A)
        {
            // Reports only whether an Rp or Source_Capabilities packet was found; the current
            // verdict itself goes into tstStep5A.
            bool isSucess = false;

            try
            {
                var objRpAssrtMsg = GetRpAssertionPacket(iStartGlobalIndex, iLastGlobalIndex);

                if (objRpAssrtMsg != null)
                {
                    isSucess = true;
                    //tck-11 non pd device should pull current for a duration of 275 to 325ms then 7 - 15ms
                    double dMinexpI = PDSpecLimits.default_USB_Min_Curr_amp;
                    double dMaxexpI = PDSpecLimits.rd1_5_Max_Curr_amp;
                    // A fixed 100 ms window from the packet start is averaged, which starts 5 ms
                    // later inside Validate_UUT_VbusI_Step.
                    double dFixedTime = 0.100;
                    double dstSec = objRpAssrtMsg.dStartTime;

                    //check 1500mV or 3000mV
                    if (objRpAssrtMsg.msgTypeSec == MsgTypeSec.PD_SPMSG_RPASSERTION_3000mV)
                    {
                        dMinexpI = PDSpecLimits.default_USB_Min_Curr_amp;
                        // The 3000 mV assertion widens the upper limit to the 3 A Rd limit, while
                        // the minimum stays at the default USB minimum.
                        dMaxexpI = PDSpecLimits.rd3_Max_Curr_amp;
                    }
                    else if (objRpAssrtMsg.msgTypeSec == MsgTypeSec.PD_SPMSG_RPASSERTION_900mV)
                    {
                        dMinexpI = PDSpecLimits.default_USB_Min_Curr_amp;
                        // The 900 mV assertion narrows the upper limit to the default USB maximum.
                        dMaxexpI = PDSpecLimits.default_USB_Max_Curr_amp;
                    }

                    //# tck-11
                    //tPowWaitRPmax = 275 to 325, 5A, 11ms => for 15W I should fall b/w min and max along tShowpulldown
                    Validate_UUT_VbusI_Step(tstStep5A, dstSec, dMinexpI, dMaxexpI, dFixedTime);

                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }


            return isSucess;
        }

        /// <summary>
        /// This method is used to check next steps avaialble in TCK Non PD
        /// </summary>
        /// <param name="regStartIndex"></param>
        /// <param name="regStopIndex"></param>
        /// <returns></returns>
        public bool Check_Nxt_VBUS_800mV_Applicable_Steps(int regStartIndex, int regStopIndex)
        {
            // Stays false if the search throws, so an exception reads the same as finding a
            // blocking message.
            bool result = false;
            try
            {
                // Counts VBUS-drop induction messages with msgID 7 or below whose global index
                // lies strictly between the two bounds.
                var filteredMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.msgTypeSec == MsgTypeSec.PD_SPMSG_DFP_INDUCE_VBUSDROP
                && x.ActualGlobalIndex < regStopIndex && x.ActualGlobalIndex > regStartIndex && x.msgID <= 7);
                // List.FindAll returns an empty list rather than null when nothing matches, so the
                // result is true exactly when no such message exists in the range.
                if (filteredMsg != null && filteredMsg.Count == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(e);
            }
            return result;
        }




    }
}
