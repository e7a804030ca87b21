/*
 * Checks the sequence in which DisplayPort is first reported as not connected at the UFP_U and
 * then as connected, on a UUT that can act as DFP_D over SOP. PreConfigure uses the same VIF
 * applicability rule as the other DisplayPort tests, and Configure defers to the base class. For
 * each PD mode, Validate runs a chain of checks. First come the status update and port resolution
 * checks. Next are a tester DisplayPort Status Update with all four status fields at 0 and an
 * optional DisplayPort Configure with value 0. Last are an Attention with fields 2, 1, 0, 0 that
 * the UUT must GoodCRC, and a DisplayPort Configure with value 2 that must be present. The fields
 * prevAMSIndex and nextAMSindex carry the AMS search window from one private step to the next, so
 * the steps depend on being called in this order.
 */
using AppFrameWork;
using NorveVo;
using System;
using System.Collections.Generic;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case built on DPAltModeTestCases; its private validators share state through the two
    /// window fields, so they are not independent of each other.
    /// </summary>
    class TC_10_3_13_DisplayPort_Not_Connected_At_UFP_U_DP_Sink_Device_and_Then_Connected : DPAltModeTestCases
    {
        /// <summary>
        /// Start of the AMS window for the next Configure search. Each successful step sets it to
        /// its own AMS or to the AMS that follows its message.
        /// </summary>
        private int prevAMSIndex;
        /// <summary>
        /// End of that AMS window. It is set to the AMS after the current message, or to the
        /// iteration's stop index when there is none.
        /// </summary>
        private int nextAMSindex;

        public TC_10_3_13_DisplayPort_Not_Connected_At_UFP_U_DP_Sink_Device_and_Then_Connected(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
            // Both start at 0. Validate calls ValidateDPConfigureAMS only after
            // ValidateDPStatusMessage has succeeded and set both fields. The fields are not reset
            // between PD modes.
            prevAMSIndex = 0;
            nextAMSindex = 0;
        }

        /// <summary>
        /// Applies only to UFP_U_AND_DFP_D or DFP_D devices with SOP_Only or SOP_Prime_And_SOP
        /// capability; any other combination is marked DNE and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                DP_Alt_Mode_Device_Type valDP_Device_Type;
                SOP_DP_Capability applicable_SOP;
                DPAM_Version applicable_DPam_Version;
                ObjValHelp.GetApplicableVIFFields(out valDP_Device_Type, out applicable_SOP, out applicable_DPam_Version);
                if (valDP_Device_Type == DP_Alt_Mode_Device_Type.UFP_U_AND_DFP_D || valDP_Device_Type == DP_Alt_Mode_Device_Type.DFP_D)
                {
                    if ((applicable_SOP == SOP_DP_Capability.SOP_Only || applicable_SOP == SOP_DP_Capability.SOP_Prime_And_SOP))
                    {
                        bRetVal = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.DNE);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", applicable_SOP.DeclaredName()), -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.DNE);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", valDP_Device_Type.DeclaredName()), -1);
                }

            }
            catch (Exception pccex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(pccex); }
            return bRetVal;
        }

        /// <summary>
        /// Defers to the base configuration; an exception becomes a false return.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                bRetVal = base.Configure();
            }
            catch (Exception configureEx)
            { PDValidationHelper.LogExceptionIntoDebugLogger(configureEx); }
            return bRetVal;
        }

        /// <summary>
        /// The top-level result is named after the runtime class name and gets one "PD3 Mode" child
        /// per supported PD mode.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult pdValRes = new PDTestResult(GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iPDModeIndex = 0; iPDModeIndex < dictPDModeDetails.Count; iPDModeIndex++)
                {
                    PDTestResult valTestResult = new PDTestResult("PD3 Mode", "");
                    List<AtomicMessageSequence> lst_Port_A = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> packetList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    PDTestResult validateSoppDPStatusMessage = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DisplayPort_Status_Update.DeclaredName()), "");
                    PDTestResult validateSoppENConfigAMS = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DisplayPort_Configure.DeclaredName()), "");
                    PDTestResult validateSoppDisMode = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Attention.DeclaredName()), "");
                    // This result holds the second Configure check, the one that must set the
                    // UFP_U as DP sink.
                    PDTestResult validateUFP_DS = new PDTestResult(string.Format("{0} {1} to set UFP_U as DP Sink device", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DisplayPort_Configure.DeclaredName()), "");

                    int startIndex = -1, spIndex = -1;
                    // The occurrence count stays 0 for every step in this method.
                    int totalOccurrence = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out startIndex, out spIndex, lst_Port_A);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out int stSerAsmPaInd, out int spSerAsmPaInd, packetList);
                    // Bundles the mode's packet and AMS ranges; the private steps read msgList,
                    // amsList and iSPAmsList from it.
                    CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(packetList, stSerAsmPaInd, spSerAsmPaInd, lst_Port_A, startIndex, spIndex);

                    //SOP DisplayPort_Status_Update check
                    bool isUpdateDPStatus = ObjValHelp.ValidateDPStatusUpdateAndPortResolution(valTestResult, currentIterationDetail, totalOccurrence, out var enterModeAmsSeq);
                    if (isUpdateDPStatus)
                    {
                        //SOP DisplayPort_Status_Update check
                        isUpdateDPStatus = ValidateDPStatusMessage(validateSoppDPStatusMessage, totalOccurrence, currentIterationDetail, enterModeAmsSeq);
                        if (isUpdateDPStatus)
                        {
                            //SOP DisplayPort_Configure check
                            isUpdateDPStatus = ValidateDPConfigureAMS(validateSoppENConfigAMS, totalOccurrence, currentIterationDetail, false, true);
                            if (isUpdateDPStatus)
                            {
                                //SOP Attention check
                                isUpdateDPStatus = ValidateDPAttentionMessage(validateSoppDisMode, totalOccurrence, currentIterationDetail);
                                if (isUpdateDPStatus)
                                {
                                    //SOP DisplayPort_Configure check
                                    ValidateDPConfigureAMS(validateUFP_DS, totalOccurrence, currentIterationDetail, true, true);
                                }
                            }
                        }
                    }

                    //Add Test Results
                    ObjValHelp.AddTestResult(valTestResult, validateSoppDPStatusMessage);
                    // Children are added in a fixed order even when earlier failures kept some
                    // checks from running.
                    ObjValHelp.AddTestResult(valTestResult, validateSoppENConfigAMS);
                    ObjValHelp.AddTestResult(valTestResult, validateSoppDisMode);
                    ObjValHelp.AddTestResult(valTestResult, validateUFP_DS);
                    pdValRes.AddTest(valTestResult);
                }

            }
            catch (Exception validateEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(validateEx);
            }

            // If an exception was logged, the result still holds the modes finished before it.
            return pdValRes;
        }

        /// <summary>
        /// This method for validation of DisplayPort_Status_Update from Tester with SOP
        /// </summary>
        /// <param name="valDPStatusSOP">PDTestResult wrapper pointer is passed</param>
        /// <param name="iOccurance">Number of time PD Contract negotiation occured unique in current iteration</param>
        /// <param name="objCurentIterationDetail">Current Iteration Details pointer is passed</param>
        /// <param name="enterModeAmsSeq">Enter Mode AMS Sequence</param>
        private bool ValidateDPStatusMessage(PDTestResult valDPStatusSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail,
                                             AtomicMessageSequence enterModeAmsSeq)
        {
            bool bRetVal = false;
            try
            {
                PDMessage checkIDSopMessage = null;
                AtomicMessageSequence currentAMSsop = null;

                // Searches from the Enter Mode AMS index to the iteration's stop index for a
                // tester Status Update REQ; the matched message and AMS come back through the ref
                // arguments.
                bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(valDPStatusSOP, objCurentIterationDetail.msgList, iOccurance, enterModeAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList,
                    AMSName.AMS43_Tester_Initiated_SOP_DisplayPort_Status_Update, VDM_CMD.DisplayPort_Status_Update, VDM_CMD_Type.REQ, ref checkIDSopMessage, ref currentAMSsop, false);
                // The timeout check runs whenever an AMS was found, even if the sequence
                // validation itself returned false.
                if (currentAMSsop != null)
                {
                    // Checks the tester's timing between the Enter Mode AMS and this Status Update
                    // AMS.
                    ObjValHelp.Validate_Tester_Timeout(valDPStatusSOP, currentAMSsop, enterModeAmsSeq, false);
                    if (bRetVal == true)
                    {
                        // Each expected value pairs with the PDOEnum at the same position; for
                        // example, iIndex 2 checks that PIN12_Resolved_Tester_UUT_Status_Update
                        // equals 0.
                        List<int> iListExpValues = new List<int> { 0, 0, 0, 0 };
                        PDOEnum[] enumListResolved = new PDOEnum[] { PDOEnum.PIN_9, PDOEnum.PIN11_Resolved_Tester_UUT_Status_Update, PDOEnum.PIN12_Resolved_Tester_UUT_Status_Update,
                                                                     PDOEnum.PIN13_Resolved_Tester_UUT_Status_Update };
                        for (int iIndex = 0; iIndex < iListExpValues.Count; iIndex++)
                        {
                            // Each field is checked on its own, so a wrong value is recorded in
                            // the result without stopping the loop or changing bRetVal.
                            ObjValHelp.ValidateVDMMessagePDElementValue(valDPStatusSOP, checkIDSopMessage, new List<int>() { iListExpValues[iIndex] }, true, out int _, enumListResolved[iIndex]);
                        }

                        // The next Configure search starts at this Status Update AMS.
                        prevAMSIndex = currentAMSsop.AmsIndex;

                        // Looks up the AMS that follows this message's global packet index, which
                        // ends the Configure search window.
                        AtomicMessageSequence availableAMS = objCurentIterationDetail.amsList.GetNextAMS(checkIDSopMessage.ActualGlobalIndex, 0);

                        if (availableAMS != null)
                            nextAMSindex = availableAMS.AmsIndex;

                        // With no following AMS, or a negative index, the window runs to the end
                        // of the iteration's AMS range.
                        if (availableAMS == null || nextAMSindex < 0)
                            nextAMSindex = objCurentIterationDetail.iSPAmsList;
                    }
                }
            }
            catch (Exception valDPStatusEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(valDPStatusEx);
            }

            // True only when the Status Update sequence validated; the field checks above do not
            // affect it.
            return bRetVal;
        }

        /// <summary>
        /// This method for validation of DisplayPort_Configure from tester with SOP
        /// </summary>
        /// <param name="valTestResult">PDTestResult wrapper pointer is passed</param>
        /// <param name="iOccurance">Number of time PD Contract negotiation occured unique in current iteration</param>
        /// <param name="objCurrentIterationDetail">CurrentIterationDetails pointer is passed</param>
        /// <param name="valUFP_U_DPSink">Bool value to check DP Sink Device</param>
        /// <param name="isSelectConfig">Bool value to check DP configuration</param>
        private bool ValidateDPConfigureAMS(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurrentIterationDetail, 
                                                     bool valUFP_U_DPSink, bool isSelectConfig = false)
        {
            bool bRetVal = false;
            try
            {
                // The window comes from the previous step's prevAMSIndex and nextAMSindex, so this
                // Configure is only accepted between the earlier message and the AMS that follows
                // it.
                GetDesiredAMS_Param objDesiredAMSParam_DPConfigrequest = new GetDesiredAMS_Param(prevAMSIndex,
                                                                                                 nextAMSindex,
                                                                                                 AMSName.AMS42_Tester_Initiated_SOP_DisplayPort_Configuration,
                                                                                                 SOP_TYPE.SOP);
                AtomicMessageSequence currentAMSsop = ObjValHelp.GetDesiredAMS(objDesiredAMSParam_DPConfigrequest, false, iOccurance, AMSStatus.Validation_Successful, false, true, AMSStatus_Secondary.Criteria_Found);
                // Both a non-null result and an exact AMS42 name are required before element 0 is
                // inspected.
                if (currentAMSsop != null && currentAMSsop.m_AMSName == AMSName.AMS42_Tester_Initiated_SOP_DisplayPort_Configuration)
                {
                    ValidateMsgSeq vDisplayConfigSop = new ValidateMsgSeq(VDM_CMD.DisplayPort_Configure, false, iOccurance, SOP_TYPE.SOP);
                    int elementIndex = 0;
                    // Element 0 of the AMS must be the SOP DisplayPort_Configure request, which is
                    // returned for the value check.
                    bRetVal = ObjValHelp.IsAMSElementPresentCheck(currentAMSsop, elementIndex, valTestResult, vDisplayConfigSop, out var SoppDisplayPortConfigReq,
                        false);

                    // isSelectConfig is true in both calls from Validate, so the PIN_6 value is
                    // always checked once the element is present.
                    if (bRetVal && isSelectConfig)
                    {
                        // Expected PIN_6 is 0 by default and 2 when valUFP_U_DPSink is set; for
                        // example, the second call from Validate requires 2.
                        List<int> expectedValue = new List<int>() { 0 };
                        if(valUFP_U_DPSink)
                            expectedValue = new List<int>() { 2 };
                        ObjValHelp.ValidateVDMMessagePDElementValue(valTestResult, SoppDisplayPortConfigReq, expectedValue, false, out int _, PDOEnum.PIN_6);
                    }
                    // Moves the window past this Configure so the next step searches after it.
                    prevAMSIndex = currentAMSsop.AmsIndex;

                    // Uses the Configure message's global index to find the following AMS; a
                    // missing one falls back to the iteration's stop index below.
                    AtomicMessageSequence availableAMS = objCurrentIterationDetail.amsList.GetNextAMS(SoppDisplayPortConfigReq.ActualGlobalIndex, 0);

                    if (availableAMS != null)
                        nextAMSindex = availableAMS.AmsIndex;

                    if (availableAMS == null || nextAMSindex < 0)
                        nextAMSindex = objCurrentIterationDetail.iSPAmsList;
                }
                else
                {
                    // If no Configure is found, the check against 0 yields NA and a true return,
                    // while the check against 2 yields Failed and a false return.
                    HandleValidationFailure(valTestResult, valUFP_U_DPSink);
                    bRetVal = !valUFP_U_DPSink;
                }
            }
            catch (Exception valENModeRequestEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(valENModeRequestEx);
            }

            return bRetVal;
        }

        /// <summary>
        /// To update the result and description of test case
        /// </summary>
        /// <param name="valTestResult">PDTestResult wrapper pointer is passed</param>
        /// <param name="valUFP_U_DPSink">Bool value to check DP Sink Device</param>
        private void HandleValidationFailure(PDTestResult valTestResult, bool valUFP_U_DPSink)
        {
            // Failed is used when the UUT must send the sink Configure; otherwise the missing AMS
            // is only recorded as NA.
            if (valUFP_U_DPSink)
            {
                valTestResult.UpdateTestResult(TestResult.Failed);
                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to initiate {2} {3} AMS",
                                                            TestResult.Failed.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS42_Tester_Initiated_SOP_DisplayPort_Configuration.DeclaredName()));
            }
            else
            {
                valTestResult.UpdateTestResult(TestResult.NA);
                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} did not follow {2} {3}",
                                                            TestResult.NA.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS42_Tester_Initiated_SOP_DisplayPort_Configuration.DeclaredName()));
            }

        }

        /// <summary>
        /// This method for validation of DisplayPort_Attention from tester with SOP
        /// </summary>
        /// <param name="valAttentionSOP">PDTestResult wrapper pointer is passed</param>
        /// <param name="objCurentIterationDetail">Current Iteration Details pointer is passed</param>
        /// <param name="iOccurance">  Number of time Alt Mode negotiation occured unique in current iteration</param>
        private bool ValidateDPAttentionMessage(PDTestResult valAttentionSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bRetVal = false;
            try
            {
                // refering earlier message  SOP_SVIDDiscovery
                int iRefCheckID = 1;
                // These are filled by FindAMSForCheckID; only the returned AMS is used afterwards.
                int expMessageInd = 0;
                int iSTInd = 0;

                // Looks up the AMS tied to check ID 1 through the helper, with AMS58 as the AMS
                // being searched for.
                AtomicMessageSequence refAMS = ObjValHelp.FindAMSForCheckID(valAttentionSOP, iRefCheckID, objCurentIterationDetail, out expMessageInd, out iSTInd, AMSName.AMS58_Tester_Initiated_SOP_Attention);
                // The Attention is accepted only when the returned AMS is the successful SOP
                // Discover Modes AMS; any other result records FailedAndStopTesting.
                if (refAMS != null && refAMS.m_AMSName == AMSName.AMS28_Tester_Initiated_SOP_Discover_MODEs_Successful)
                {
                    ValidateMsgSeq vAttentionSop = new ValidateMsgSeq(VDM_CMD.Attention, true, iOccurance, SOP_TYPE.SOP);
                    int refAMSElementIndex = 0;
                    // Element 0 of that AMS must hold the Attention request, which is returned for
                    // the field checks.
                    bRetVal = ObjValHelp.IsAMSElementPresentCheck(refAMS, refAMSElementIndex, valAttentionSOP, vAttentionSop, out var SoppAttentionReq, false);
                    if (bRetVal)
                    {
                        // Each expected value pairs with the PDOEnum at the same position; for
                        // example, iIndex 0 requires PIN_9 to be 2 and iIndex 1 requires
                        // PIN11_Resolved_Tester_UUT_Status_Update to be 1.
                        List<int> expectedValue = new List<int> { 2, 1, 0, 0 };
                        PDOEnum[] signalList = new PDOEnum[] { PDOEnum.PIN_9, PDOEnum.PIN11_Resolved_Tester_UUT_Status_Update, PDOEnum.PIN12_Resolved_Tester_UUT_Status_Update,
                                                               PDOEnum.PIN13_Resolved_Tester_UUT_Status_Update };
                        for (int iIndex = 0; iIndex < expectedValue.Count; iIndex++)
                        {
                            ObjValHelp.ValidateVDMMessagePDElementValue(valAttentionSOP, SoppAttentionReq, new List<int>() { expectedValue[iIndex] }, true, out int _, signalList[iIndex]);
                        }
                        // The expected element records where the GoodCRC should be; the message at
                        // that index decides the outcome.
                        int iGoodCRCExpInd = refAMS.ExpAMS.AmsElement[refAMSElementIndex].GoodCRCInd;
                        PDMessage messageGoodCRC = objCurentIterationDetail.msgList[iGoodCRCExpInd];
                        // A GoodCRC from the UUT yields NA with its packet index. Anything else
                        // yields Failed and a false return.
                        if (messageGoodCRC != null && messageGoodCRC.msgType == MsgType.GoodCRC)
                        {
                            valAttentionSOP.UpdateTestResult(TestResult.NA);
                            valAttentionSOP.UpdateTestDesc(string.Format("[{0}] {1} sent {2} for {3} at protocol index {4}",
                                                                         TestResult.NA.DeclaredName(), OriginType.UUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(), SoppAttentionReq.vdmCmd.DeclaredName(), messageGoodCRC.ActualGlobalIndex));
                        }
                        else
                        {
                            bRetVal = false;
                            valAttentionSOP.UpdateTestResult(TestResult.Failed);
                            valAttentionSOP.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} for {3} at protocol index {4}",
                                                                         TestResult.Failed.DeclaredName(), OriginType.UUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(), SoppAttentionReq.msgType.DeclaredName(), SoppAttentionReq.ActualGlobalIndex));
                        }
                        // Moves the window start to the AMS after the Attention, or to the stop
                        // index if there is none, and sets the end to the stop index, so the final
                        // Configure is searched from after the Attention to the end of the
                        // iteration.
                        AtomicMessageSequence afterAttentionAMS = objCurentIterationDetail.amsList.GetNextAMS(SoppAttentionReq.ActualGlobalIndex, 0);
                        prevAMSIndex = (afterAttentionAMS != null && afterAttentionAMS.AmsIndex >= 0) ? afterAttentionAMS.AmsIndex : objCurentIterationDetail.iSPAmsList;
                        nextAMSindex = objCurentIterationDetail.iSPAmsList;
                    }
                }
                else
                {
                    // The failure names the tester as origin, because the required Discover Modes
                    // AMS was not found.
                    valAttentionSOP.UpdateTestResult(TestResult.FailedAndStopTesting);
                    valAttentionSOP.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} AMS",
                                                                TestResult.FailedAndStopTesting.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS28_Tester_Initiated_SOP_Discover_MODEs_Successful.DeclaredName()));
                }
            }
            catch (Exception valAttentionEx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(valAttentionEx);
            }
            // False is returned on any failure path and when an exception was logged.
            return bRetVal;
        }

    }
}
