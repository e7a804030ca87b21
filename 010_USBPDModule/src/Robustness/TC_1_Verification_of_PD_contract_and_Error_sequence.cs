/*
 * Checks a captured USB Power Delivery trace from a UFP device under test, one supported PD mode
 * at a time. For each mode, Validate finds that mode's window in the port A message list and AMS
 * list, bundles both windows into a CurrentIterationDetails, and runs six checks in a fixed order:
 * initial contract, per-PDO request and load current, revision response, soft reset, hard reset
 * with VBUS timing, and renegotiation after the hard reset. The soft reset and hard reset steps
 * return the AMS they located; the hard reset AMS anchors the final contract check. The five VBUS
 * helpers share one time cursor: the first returns it, and each later helper starts from it and
 * moves it forward, so their call order is fixed. Exceptions are logged and swallowed, so results
 * keep whatever state they reached.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Test case that runs only for UFP devices; the tester configuration and validation helpers
    /// come from RobustnessTestcase through the constructor.
    /// </summary>
    public class TC_1_Verification_of_PD_contract_and_Error_sequence : RobustnessTestcase
    {
        public TC_1_Verification_of_PD_contract_and_Error_sequence(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objTestCaseDetails, tstrUtil, valHelper)
        {

        }
        /// <summary>
        /// Preconfigures the tester when the DUT type is supported
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Starts as false, so the caller sees false when the DUT type is not supported or when
            // base.PreConfigure throws.
            bool blnReturn = false;
            try
            {
                // Only a UFP device is configured; every other DUT type is reported as not
                // applicable instead.
                if (ModuleHelper.DUTType == SelvaDex.USBPDDeviceType.UFPDevice)
                {
                    blnReturn = base.PreConfigure();
                }
                else
                {
                    // The test is marked NOTAPPLICABLE, and false is returned without calling the
                    // base configuration.
                    ObjTestResults.UpdateTestResult(TestResult.NOTAPPLICABLE);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnReturn;
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Stays false if base.Configure throws; otherwise the base result is passed through
            // unchanged.
            bool blnReturn = false;
            try
            {
                blnReturn = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnReturn;
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // The base validation runs first and its return value is discarded; this method builds
            // its own result tree.
            base.Validate();
            PDTestResult valTestResult = new PDTestResult("PD contract and Error sequence test");
            try
            {
                // Only the dictionary's Count is used here; each pass hands the position intIndex
                // to the window lookups below.
                Dictionary<int, PDModeDetails> dictPDModesDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int intIndex = 0; intIndex < dictPDModesDetails.Count; intIndex++)
                {
                    // The six sub-results are created fresh on each pass, so every PD mode gets
                    // its own set under valTestResult.
                    PDTestResult valCheck1 = new PDTestResult("Initial PD Contract Verification", "TC_1#1");
                    PDTestResult valReqPDO = new PDTestResult("Sequential PDO Request and Maximum Current Contract Verification", "TC_1#2");
                    PDTestResult valGetRev = new PDTestResult("Specification Revision Response Verification", "TC_1#3");
                    PDTestResult valSR = new PDTestResult("Soft Reset Recovery and Contract Re-establishment Verification", "TC_1#4");
                    PDTestResult valHR = new PDTestResult("Hard Reset VBUS Transition Verification", "TC_1#5");
                    PDTestResult valCheck6 = new PDTestResult("Post-Hard Reset PD Contract Renegotiation Verification", "TC_1#6");
                    int iStArrayIndex, iSpArrayIndex, iPDCInd;

                    // Both lists are read from port A on each pass. They feed the window lookups
                    // and become the data the checks search.
                    List<AtomicMessageSequence> lstAms = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> lstMsgs = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    iStArrayIndex = iSpArrayIndex = -1;
                    iPDCInd = 0;
                    // Out parameters fill the AMS window for this mode and overwrite the -1
                    // starting values.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(intIndex, out iStArrayIndex, out iSpArrayIndex, lstAms);

                    // st and sp bound this mode's packets in lstMsgs; ValidateReqMsg uses them as
                    // exclusive search bounds.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(intIndex, out int st, out int sp, lstMsgs);
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstMsgs, st, sp, lstAms, iStArrayIndex, iSpArrayIndex);

                    AtomicMessageSequence amsPDC = null;
                    ObjValHelp.Validate_UUT_PDC_Check(valCheck1, objCurrentIterationDetail, out amsPDC);
                    ValidateReqMsg(valTestResult, valReqPDO, st, sp, objCurrentIterationDetail);
                    ValidateGetRevisionMessage(valTestResult, valGetRev, objCurrentIterationDetail);

                    // The soft reset AMS is returned even when the soft reset check fails, and is
                    // passed on to the hard reset step.
                    AtomicMessageSequence amsSR = SoftResetCheck(valSR, objCurrentIterationDetail);

                    AtomicMessageSequence amsHR = HardResetAfterPDC(valHR, objCurrentIterationDetail, amsSR);
                    // The contract check after the hard reset is anchored on the AMS that the hard
                    // reset step returned.
                    ObjValHelp.Validate_UUT_PDC_Check(valCheck6, objCurrentIterationDetail, amsHR);

                    // Sub-results are attached only after all six checks have run, always in the
                    // order TC_1#1 to TC_1#6.
                    ObjValHelp.AddTestResult(valTestResult, valCheck1);
                    ObjValHelp.AddTestResult(valTestResult, valReqPDO);
                    ObjValHelp.AddTestResult(valTestResult, valGetRev);
                    ObjValHelp.AddTestResult(valTestResult, valSR);
                    ObjValHelp.AddTestResult(valTestResult, valHR);
                    ObjValHelp.AddTestResult(valTestResult, valCheck6);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned even after an exception, holding only the sub-results attached before the
            // failure.
            return valTestResult;
        }

        /// <summary>
        /// Validates the response message for the valid request message sent by Tester   
        /// </summary>
        private void ValidateReqMsg(PDTestResult valTestResult, PDTestResult valtReqMsg, int startIndex, int stopIndex, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // Takes the first Request sent by the UUT whose global index lies strictly between
                // startIndex and stopIndex.
                PDMessage objRequestMsg = objCurrentIterationDetail.msgList.Find((PDMessage x) => x.msgType == MsgType.RequestMessage && x.IsTesterMsg == false && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex);
                if (objRequestMsg != null)
                {
                    // One Request PDO sub-check is attempted for each PDO carried by that Request.
                    int index = objRequestMsg.PdoList.Count;

                    // The AMS that contains the Request supplies the starting AMS index for the
                    // Source_Capabilities search.
                    AtomicMessageSequence objAms = m_ObjPD2Helper.DataStrmService.GetAMSList_PortA.GetAMSForMsg(objRequestMsg.ActualGlobalIndex);
                    int amsStSpInd = objAms.AmsIndex;
                    for (int pdoIndex = 0; pdoIndex < index; pdoIndex++)
                    {
                        PDTestResult objCheck = new PDTestResult(string.Format("Request PDO#{0}", pdoIndex + 1), "");
                        // The PDO's power supply type later decides which current field is taken
                        // as the expected value.
                        PowerSupplyType psType = (PowerSupplyType)objRequestMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.PowerSupplyType).ParamValue;

                        // The search runs from the Request's AMS up to this iteration's stop AMS
                        // index, for a Source_Capabilities AMS on SOP. pdoIndex is passed so that
                        // each PDO can pick a different occurrence.
                        GetDesiredAMS_Param amsParam = new GetDesiredAMS_Param(amsStSpInd, objCurrentIterationDetail.iSPAmsList, AMSName.Source_Capabilities, SOP_TYPE.SOP, false);
                        AtomicMessageSequence tempAms = m_ObjPD2Helper.GetDesiredAMS(amsParam, true, pdoIndex);
                        //Get the index of the Source_Capability message after the request message
                        if (tempAms != null && tempAms.m_AMSName == AMSName.Source_Capabilities)
                        {
                            // The first element's obtained message index is used directly as a
                            // position in the iteration's message list.
                            int maxListIndex = tempAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage RequestMsg = objCurrentIterationDetail.msgList[maxListIndex];
                            // A sub-check is added only when this message is PSReady; any other
                            // message type silently skips this PDO.
                            if (RequestMsg.msgType == MsgType.PSReady)
                            {
                                double dExpectedValue = 0.0;

                                // Takes the first LoadElementInformation after the PSReady and
                                // before the window's stop index; it holds the load that was
                                // actually configured.
                                PDMessage objLoadElementMsg = objCurrentIterationDetail.msgList.Find((PDMessage x) => x.msgTypeSec == MsgTypeSec.LoadElementInformation && x.ActualGlobalIndex > RequestMsg.ActualGlobalIndex && x.ActualGlobalIndex < stopIndex);
                                // SPR fixed supplies use MaximumCurrent_CompatibleMode and all
                                // other types use OperatingCurrent. Both are read from the first
                                // PDO of the PSReady message.
                                if (psType == PowerSupplyType.SPR_Fix)
                                {
                                    dExpectedValue = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.MaximumCurrent_CompatibleMode).DecValue;
                                }
                                else
                                {
                                    dExpectedValue = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent).DecValue;
                                }

                                // The values are compared with exact equality. An expected 3.0 A
                                // against a configured 3.0 A passes, while 3.0 against 2.99 fails.
                                if (objLoadElementMsg.EloadConfiguredLoad == dExpectedValue)
                                {
                                    objCheck.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objCheck.UpdateTestResult(TestResult.FAIL);
                                }
                                objCheck.UpdateTestDesc(string.Format("Requested current = {0}A, obtained current = {1}A, at packet index {2}", dExpectedValue, objLoadElementMsg.EloadConfiguredLoad, RequestMsg.ActualGlobalIndex));
                                objCheck.MapPacketDetails(RequestMsg);
                                valtReqMsg.AddTest(objCheck);
                            }
                        }
                    }
                }
                else
                {
                    // With no Request in the window, the parent check fails and no per-PDO
                    // sub-checks are added.
                    valtReqMsg.UpdateTestDesc(String.Format("UUT did not send the {0} message.Please check the trace and confirm the failure", MsgType.RequestMessage.DeclaredName()));
                    valtReqMsg.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validates the response message for the Tester's revision request message
        /// </summary>
        private void ValidateGetRevisionMessage(PDTestResult valTestResult, PDTestResult valGetRev, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // Check ID 2 selects the AMS for this step through FindAMSForCheckID; the start
                // and stop indexes it returns are not used afterwards.
                int getRevAmsId = 2;
                int startindex;
                int stopindex;
                AtomicMessageSequence objAmsSca = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, getRevAmsId, objCurrentIterationDetail, out startindex, out stopindex);

                // If the AMS is missing or has any other name, the step is NOTTESTED rather than
                // FAIL.
                if (objAmsSca != null && objAmsSca.m_AMSName == AMSName.Get_Source_Capabilities_Extended)
                {
                    // Element 0 of the expected AMS holds the tester's request and element 1 holds
                    // the UUT's reply. Both are fetched from the port A total list by their
                    // obtained index.
                    int objIndex = objAmsSca.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    PDMessage request_Gesc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(objIndex);
                    // The Count check guards the read of element 1; an AMS with a single element
                    // is reported as no response.
                    if (request_Gesc != null && objAmsSca.ExpAMS.AmsElement.Count > 1)
                    {
                        int msgIndex = objAmsSca.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage Req_sec_ESC = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                        if (Req_sec_ESC != null)
                        {
                            // Only a Security_Response sent by the UUT passes; a reply sent by the
                            // tester, or of another type, fails.
                            if (Req_sec_ESC.msgType == MsgType.Security_Response && Req_sec_ESC.IsTesterMsg == false)
                            {
                                // Four fields of the first PDO are cast to uint and printed as a
                                // dotted revision, Major.Minor.VersionString.TestId.
                                uint Major_Ver = (uint)Req_sec_ESC.PdoList[0].GetPDOElement(PDOEnum.Major_Version).DecValue;
                                uint Minor_Ver = (uint)Req_sec_ESC.PdoList[0].GetPDOElement(PDOEnum.Minor_Version).DecValue;
                                uint Version_String = (uint)Req_sec_ESC.PdoList[0].GetPDOElement(PDOEnum.Version_String).DecValue;
                                uint Test_Id = (uint)Req_sec_ESC.PdoList[0].GetPDOElement(PDOEnum.Test_Id).DecValue;

                                valGetRev.UpdateTestDesc(string.Format("UUT responded {0} message with specification revision - {1}.{2}.{3}.{4} for Tester's {5} message at packet index {6}", Req_sec_ESC.msgType.DeclaredName(), Major_Ver, Minor_Ver, Version_String, Test_Id, MsgType.Security_Request.DeclaredName(), Req_sec_ESC.ActualGlobalIndex));
                                valGetRev.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                valGetRev.UpdateTestDesc(String.Format("UUT responded with {0} message for Tester's {1} message", Req_sec_ESC.msgType.DeclaredName(), MsgType.Security_Request.DeclaredName()));
                                valGetRev.UpdateTestResult(TestResult.FAIL);
                            }
                            // The reply packet is mapped on both pass and fail so that the report
                            // links to it.
                            valGetRev.MapPacketDetails(Req_sec_ESC);
                        }
                        else
                        {
                            valGetRev.UpdateTestDesc(String.Format("UUT failed to respond for Tester's {0} message", MsgType.Security_Request.DeclaredName()));
                            valGetRev.UpdateTestResult(TestResult.FAIL);
                            // With no reply message available, the tester's request packet is
                            // mapped instead.
                            valGetRev.MapPacketDetails(request_Gesc);
                        }
                    }
                    else
                    {
                        valGetRev.UpdateTestDesc(String.Format("UUT failed to respond for Tester's {0} message", MsgType.Security_Request.DeclaredName()));
                        valGetRev.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    valGetRev.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.Security_Request.DeclaredName()));
                    valGetRev.UpdateTestResult(TestResult.NOTTESTED);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates the response message for the Soft_Reset Message
        /// </summary>
        private AtomicMessageSequence SoftResetCheck(PDTestResult valSR, CurrentIterationDetails objCurrentIterationDetail)
        {
            AtomicMessageSequence objAmsSCR = null;
            try
            {
                // Check ID 3 selects the soft reset AMS.
                int softRstAmsId = 3;
                int startindex = 0;
                int stopindex = 0;

                objAmsSCR = m_ObjPD2Helper.FindAMSForCheckID(valSR, softRstAmsId, objCurrentIterationDetail, out startindex, out stopindex);
                if (objAmsSCR != null)
                {
                    int objIndex = objAmsSCR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    // The first message is read from the full port A message list rather than from
                    // the iteration list.
                    PDMessage SoftRestMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[objIndex];
                    if (SoftRestMsg.msgType == MsgType.Soft_Reset)
                    {
                        ValidateMsgSeq validateOption = new ValidateMsgSeq(SoftRestMsg.msgType, SoftRestMsg.IsTesterMsg, 0, SOP_TYPE.SOP,
                                SoftRestMsg.ActualGlobalIndex, MsgTypeSec.LastMessage);

                        // The reply search starts one past validateOption.iPktIndex in the
                        // iteration list. A null reply leaves valSR unchanged, with no result and
                        // no description.
                        PDMessage objAccept_msg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, validateOption.iPktIndex + 1, validateOption, out int stop2, true);
                        if (objAccept_msg != null)
                        {
                            // After an Accept, the contract check anchored on the soft reset AMS
                            // sets the final result for valSR.
                            if (objAccept_msg.msgType == MsgType.Accept_Msg)
                            {
                                valSR.UpdateTestDesc(string.Format("UUT responded with accept message for Tester's {0} at packet index {1}", MsgType.Soft_Reset.DeclaredName(), objAccept_msg.ActualGlobalIndex));
                                ObjValHelp.Validate_UUT_PDC_Check(valSR, objCurrentIterationDetail, objAmsSCR);
                            }
                            else
                            {
                                valSR.UpdateTestResult(TestResult.FAIL);
                                valSR.UpdateTestDesc(string.Format("UUT failed to send {0} message at packet index{1}", MsgType.Accept_Msg.DeclaredName(), SoftRestMsg.ActualGlobalIndex));
                                valSR.MapPacketDetails(SoftRestMsg);
                            }
                        }
                    }
                    else
                    {
                        // The AMS was found but does not start with Soft_Reset, so the step is
                        // NOTTESTED and reports the AMS's global start index.
                        valSR.UpdateTestDesc(string.Format("Tester failed to initiate Soft Reset Message at packet index {0}", objAmsSCR.GlobalStIndex));
                        valSR.UpdateTestResult(TestResult.NOTTESTED);
                    }
                }
                else
                {
                    valSR.UpdateTestDesc(string.Format("Tester failed to sent softreset message"));
                    valSR.UpdateTestResult(TestResult.NOTTESTED);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns the located AMS, or null, whatever the outcome; the hard reset step receives
            // it.
            return objAmsSCR;
        }

        /// <summary>
        /// Validates the Hard Reset sent by Tester and the VBUS transitions that follow it
        /// </summary>
        public AtomicMessageSequence HardResetAfterPDC(PDTestResult valHR, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsSR)
        {
            AtomicMessageSequence objAmsHardReset = null;
            try
            {
                // Check ID 4 selects the hard reset AMS.
                int hardRstAmsId = 4;
                int startindex;
                int stopindex;

                objAmsHardReset = m_ObjPD2Helper.FindAMSForCheckID(valHR, hardRstAmsId, objCurrentIterationDetail, out startindex, out stopindex);
                if (objAmsHardReset != null)
                {
                    PDMessage HardRestMsg = objCurrentIterationDetail.msgList[objAmsHardReset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];

                    if (HardRestMsg != null && HardRestMsg.msgType == MsgType.HardReset)
                    {
                        // Set to PASS before the VBUS checks. Each of those checks then updates
                        // the same result.
                        valHR.UpdateTestResult(TestResult.PASS);
                        valHR.MapPacketDetails(HardRestMsg);
                        // The time cursor chains through the steps in order. Take dStopTime 1.000
                        // with no range violation: the cursor becomes 1.025. The vSafe0V step then
                        // replaces it with the drop time, or with 1.035 if no drop is found. The
                        // average step adds tSrcRecover min, the rise step moves it to the rise
                        // time, and the 5 V step moves it to the time vSafe5V is reached.
                        double vSafeTime = VbusValidVltRangeValidation(valHR, HardRestMsg, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max);
                        VSafe0vValidation(valHR, HardRestMsg, ref vSafeTime);
                        VSafe0VbusValidation(valHR, ref vSafeTime);
                        VbusRiseValidation(valHR, ref vSafeTime);
                        Vsafe5vValidation(valHR, ref vSafeTime);
                        // The success description is written only when the result still reads PASS
                        // after all five VBUS steps.
                        if (valHR.TestResult == TestResult.PASS)
                        {
                            valHR.UpdateTestDesc("Hard Reset successful: VBUS correctly dropped to 0V and restored to 5V.");
                        }
                    }
                    else
                    {
                        valHR.UpdateTestResult(TestResult.NOTTESTED);
                        valHR.UpdateTestDesc("Tester failed to initiate Hard Reset");
                    }
                }
                else
                {
                    valHR.UpdateTestResult(TestResult.NOTTESTED);
                    valHR.UpdateTestDesc("Tester failed to initiate Hard Reset");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objAmsHardReset;
        }

        /// <summary>
        /// Validation of VBUS Vlotage at hardReset start..-PD3.0 sec 6.7.3.5.4. 'A' 
        /// </summary>
        /// <param name="objCheck1">The obj check.</param>
        /// <param name="msgHR">The MSG hr.</param>
        /// <param name="dMinLimit">The minimum limit.</param>
        /// <param name="dMaxLimit">The maximum limit.</param>
        /// <returns></returns>
        private double VbusValidVltRangeValidation(PDTestResult objCheck1, PDMessage msgHR, double dMinLimit, double dMaxLimit)
        {
            // Returned as 0.0 if the RT data manager throws, and the later steps then start from
            // time zero.
            double vSafeTime = 0.0;
            try
            {
                //Validate VBUS Valid voltage level for tPSHardResetMin
                double tvbusvalidateTime = PDSpecLimits.tPSHardResetMin;
                // Both searches cover tPSHardResetMin from the hard reset's stop time; the boolean
                // selects the crossing direction against each limit. A positive tick means a
                // crossing was found, which counts as a violation.
                long tickAboveMax = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDW_Data_Signals.VBUS, msgHR.dStopTime, tvbusvalidateTime, dMaxLimit, true);
                long tickBelowMin = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDW_Data_Signals.VBUS, msgHR.dStopTime, tvbusvalidateTime, dMinLimit, false);

                // The above-max case is checked first, so when both crossings exist, the above-max
                // time is the one reported.
                if (tickAboveMax > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tickAboveMax);
                    objCheck1.UpdateTestResult(TestResult.FAIL);
                    objCheck1.UpdateTestDesc("Vbus failed to stay within present valid voltage range for tPSHardReset min. Measured volt at " + vSafeTime.ToString("0.###") + "s");
                }
                else if (tickBelowMin > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tickBelowMin);
                    objCheck1.UpdateTestDesc("Vbus failed to stay within present valid voltage range for tPSHardReset min. Measured volt at " + vSafeTime.ToString("0.###") + "s");
                    objCheck1.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    // With no violation, the cursor is set 0.025 s past the hard reset's stop
                    // time.
                    vSafeTime = msgHR.dStopTime + 0.025;
                    objCheck1.UpdateTestResult(TestResult.PASS);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vSafeTime;
        }


        /// <summary>
        /// Check vSafe0V max is present..-PD3.0 sec 7.1.5 'A'
        /// </summary>
        private void VSafe0VbusValidation(PDTestResult objCheck3, ref double vSafeTime)
        {
            try
            {
                //Check  VBUS is below vSafe0V max for duration tSrcRecoverMin
                double averageVBUSVolt1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(PDW_Data_Signals.VBUS, vSafeTime, PDSpecLimits.tSrcRecover_SPR_Min_InSec);
                // The average must fall in the half-open range from the offset minimum (inclusive)
                // to the offset maximum (exclusive); the failure text quotes vSafe0V_Max without
                // the offset.
                if (PDSpecLimits.vSafe0VMinWithOffset <= averageVBUSVolt1 && averageVBUSVolt1 < PDSpecLimits.vSafe0VMaxWithOffset)
                {
                    objCheck3.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    objCheck3.UpdateTestResult(TestResult.FAIL);
                    objCheck3.UpdateTestDesc(string.Format("VBUS failed to stay below {0} V for duration tSrcRecover min", PDSpecLimits.vSafe0V_Max));
                }
                // The cursor advances by the averaging window even on failure, so the rise search
                // starts where this window ends.
                vSafeTime += PDSpecLimits.tSrcRecover_SPR_Min_InSec;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Check VBUS rises above vSafe0V max after a delay of between tSrcRecover to tSrcRecoverMax
        /// </summary>
        private void VbusRiseValidation(PDTestResult objCheck3, ref double vSafeTime)
        {
            try
            {
                // The rise is searched only in the span between tSrcRecover min and max, because
                // the cursor has already moved past the min.
                double timeDifference = PDSpecLimits.tSrcRecover_SPR_Max_InSec - PDSpecLimits.tSrcRecover_SPR_Min_InSec;
                // The threshold is 0.2 V above vSafe0V_Max.
                long lTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDW_Data_Signals.VBUS, vSafeTime, timeDifference, (PDSpecLimits.vSafe0V_Max + 0.2D));
                if (lTick > 0)
                {
                    double vbusRiseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTick);
                    double timeDiff = vbusRiseTime - vSafeTime;
                    // The rise must fall after the cursor and within the span. With the cursor at
                    // 2.0 s, a span of 0.3 s and a rise at 2.1 s, timeDiff is 0.1 and the step
                    // passes.
                    if (timeDiff > 0.0D && timeDiff <= timeDifference)
                    {
                        objCheck3.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objCheck3.UpdateTestResult(TestResult.FAIL);
                        objCheck3.UpdateTestDesc("VBUS rise above vSafe0V max after " + PDSpecLimits.tSrcRecover_SPR_Min_InSec.ToString() + timeDiff.ToString("0.###") + " S. Measured at " + vbusRiseTime.ToString("0.###") + " S");
                    }
                    // On any found rise, the cursor moves to the rise time so that the 5 V search
                    // starts there.
                    vSafeTime = vbusRiseTime;
                }
                else
                {
                    // With no rise found, the cursor moves to the end of the span and the step
                    // fails.
                    vSafeTime = (vSafeTime + timeDifference);
                    objCheck3.UpdateTestResult(TestResult.FAIL);
                    objCheck3.UpdateTestDesc("VBUS failed to rise above vSafe0V max after a delay of between tSrcRecover min and tSrcRecover max");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Check that VBUS reaches vSafe5V within tSrcTurnOn
        /// </summary>
        private void Vsafe5vValidation(PDTestResult objCheck4, ref double vSafeTime)
        {
            try
            {
                // Searches up to tSrcTurnOn max from the cursor for VBUS reaching the vSafe5V
                // minimum.
                long lTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDW_Data_Signals.VBUS, vSafeTime, PDSpecLimits.tSrcTurnOn_Max_InSec, PDSpecLimits.vSafe5V_Min);
                if (lTick > 0)
                {
                    double timeAtReachedVolt = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTick);
                    double dtime = timeAtReachedVolt - vSafeTime;
                    // Strictly less than: a rise landing exactly at tSrcTurnOn max fails.
                    if (dtime < PDSpecLimits.tSrcTurnOn_Max_InSec)
                    {
                        objCheck4.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objCheck4.UpdateTestResult(TestResult.FAIL);
                        objCheck4.UpdateTestDesc("VBUS reaches vSafe5V within " + vSafeTime.ToString("0.###") + " S");
                    }
                    vSafeTime = timeAtReachedVolt;
                }
                else
                {
                    // With no crossing, the step fails without a description and leaves the cursor
                    // unchanged.
                    objCheck4.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Vsafe0V the validation.
        /// </summary>
        private void VSafe0vValidation(PDTestResult objCheck2, PDMessage msgHR, ref double vSafeTime)
        {
            try
            {
                //at hardreset_stop + tPSHardResetMax, within tSafe0V_Max, VBUS below vSafe0V max
                long lTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDW_Data_Signals.VBUS, msgHR.dStopTime + PDSpecLimits.tPSHardResetMax, PDSpecLimits.tSafe0V_Max, PDSpecLimits.vSafe0V_Max, false);
                if (lTick > 0.0D)
                {
                    // The cursor becomes the moment VBUS dropped, which is where the averaging
                    // step then starts.
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lTick);
                    objCheck2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    // With no drop found, the cursor falls back to 0.035 s past the hard reset's
                    // stop time, and that time is reported in the failure.
                    vSafeTime = msgHR.dStopTime + 0.035;
                    objCheck2.UpdateTestResult(TestResult.FAIL);
                    objCheck2.UpdateTestDesc("VBUS failed to reach vSafe0V max at " + vSafeTime.ToString("0.###") + " S");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
