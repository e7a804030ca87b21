/*
 * Checks a captured USB PD trace on port A for an EPR Mode entry that the tester starts, and
 * records which expected UUT responses and timings were seen. InitTestRes must run first, because
 * every assertion and error field starts as null. Validate then runs only for a test-case call in
 * which an EPR_Mode Enter Ack control message is found. For each supported PD mode it finds the
 * EPR_MODE_ENTER sequence and runs up to three steps in order: StepOneValidation checks the UUT
 * response to the Enter, StepTwoValidation checks the Data_Reset and Enter Succeeded part, and
 * StepthreeValidation checks the extended Source Capabilities timing. Each later step runs only if
 * the one before returned true. The steps share the PD_Error_Element fields, and
 * UpdateCommonTestDesc later turns each element's collected message indices into a PASS or FAIL on
 * its paired assertion before AddTesttoMain registers them.
 */
using AppFrameWork;
using DUTType = SelvaDex.USBPDDeviceType;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Validation helper class for the EPR Mode entry procedure initiated by the tester.
    /// </summary>
    class COMMON_PROC_PD3_5_Tester_Sent_EPR_Mode_Enter : CommonProcedure
    {
        #region tester_Responds_with_Unexpected_messages
        /// <summary>
        /// Test assertion object for validating the "EPR Enter fail initiated by DUT"
        /// </summary>
        PDTestResult Assertion_1 = null;

        /// <summary>
        /// Test assertion object for validating "VIF Field {0} check"
        /// </summary>
        PDTestResult Assertion_2 = null;

        /// <summary>
        /// Test assertion object for validating the UUT Request message check
        /// </summary>
        PDTestResult Assertion_3 = null;

        /// <summary>
        /// Test assertion object for validating the UUT sends a wait message check
        /// </summary>
        PDTestResult Assertion_4 = null;

        /// <summary>
        /// Test assertion object for validating the UUT sends a PSRdy message check
        /// </summary>
        PDTestResult Assertion_5 = null;

        /// <summary>
        /// Test assertion object for validating the "VIF specified Source Capabilities"
        /// </summary>
        PDTestResult Assertion_6 = null;

        /// <summary>
        /// Test assertion object for validating the "Source Cap message"
        /// </summary>
        PDTestResult Assertion_7 = null;

        /// <summary>
        /// Test assertion object for validating the "UUT EPR_Mode Fail"
        /// </summary>
        PDTestResult Assertion_8 = null;

        /// <summary>
        /// Test assertion object for validating the "UUT Ns message check"
        /// </summary>
        PDTestResult Assertion_9 = null;

        /// <summary>
        /// Test assertion object for validating the "tEnterEPR fail"
        /// </summary>
        PDTestResult Assertion_10 = null;

        /// <summary>
        /// Test assertion object for validating the Captive_Cable VIF field check and whether UUT has sent EPR_Mode (Success) message
        /// </summary>
        PDTestResult Assertion_11 = null;

        /// <summary>
        /// Test assertion object for the EPR source capabilities validation.
        /// </summary>
        PDTestResult Assertion_12 = null;

        /// <summary>
        /// Test assertion object for the UUT EPR Contract validation.
        /// </summary>
        PDTestResult Assertion_13 = null;


        /// <summary>
        /// Error object for validating the EPR Mode Capable bit not set in PDO
        /// </summary>
        PD_Error_Element ErrCapbitNoSet = null;

        /// <summary>
        /// Error object for validating the "VIF Field {0} check"
        /// </summary>
        PD_Error_Element ErrHasInvariant = null;

        /// <summary>
        /// Error object for validating the "UUT Request message check"
        /// </summary>
        PD_Error_Element ErrUUTResponse = null;

        /// <summary>
        /// Error object for validating the UUT sends a wait message check
        /// </summary>
        PD_Error_Element ErrUUTwaitrsp = null;

        /// <summary>
        /// Error object for validating the UUT sends PS_Rdy response message check
        /// </summary>
        PD_Error_Element ErrPSRdy = null;

        /// <summary>
        /// Error object for validating the "Source Cap message" check
        /// </summary>
        PD_Error_Element ErrSrcCapVif = null;

        /// <summary>
        /// Error object for validating the "VIF specified PDO"
        /// </summary>
        PD_Error_Element ErrSpecPDOVif = null;

        /// <summary>
        /// Error object for validating the "tEnterEPR fail"
        /// </summary>
        PD_Error_Element ErrtEnterEPR = null;

        /// <summary>
        /// Error object for the Ns message check
        /// </summary>
        PD_Error_Element ErrNsmsg = null;

        /// <summary>
        /// Error object for the UUT EPR Contract
        /// </summary>
        PD_Error_Element ErrEprContract = null;

        /// <summary>
        /// Error object for the "UUT EPR Mode Fail"
        /// </summary>
        PD_Error_Element ErrEPRFail = null;

        /// <summary>
        /// Error object for the UUT EPR Enter Ack
        /// </summary>
        PD_Error_Element ErrNoEnterAck = null;

        /// <summary>
        /// Error object for the Captive_Cable VIF field check and UUT is not a Vconn Source present
        /// </summary>
        PD_Error_Element ErrCaptCabNotSetUutVconnSwapMissing = null;

        /// <summary>
        /// Error object for the Captive_Cable VIF field check and UUT completes a Vconn Swap sequence
        /// </summary>
        PD_Error_Element ErrCaptCabSetUutVconnSwapPresent = null;

        /// <summary>
        /// Error object for the Captive_Cable VIF field check and UUT did not send Discover ID message
        /// </summary>
        PD_Error_Element ErrCaptCabNotSetUutDiscIdMissing = null;

        /// <summary>
        /// Error object for the Captive_Cable VIF field check and UUT sent Discover ID message
        /// </summary>
        PD_Error_Element ErrCaptCabSetUutDiscIdPresent = null;

        /// <summary>
        /// Error object for the EPR UUT Enter message check
        /// </summary>
        PD_Error_Element ErrUUTEnterSucceeded = null;

        /// <summary>
        /// Error object for the EPR source capabilities validation.
        /// </summary>
        PD_Error_Element ErrUutEprSourceCapabilities = null;


        /// <summary>
        /// Error object for the UUT establishing an EPR contract.
        /// </summary>
        PD_Error_Element UutEprContract = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        public COMMON_PROC_PD3_5_Tester_Sent_EPR_Mode_Enter(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :
            base(objConfigHelper, objValHelper)
        {

        }

        /// <summary>
        /// Initialise the test result objects
        /// </summary>
        public override void InitTestRes()
        {
            // Builds every assertion and error object that the other methods write into. Validate,
            // UpdateCommonTestDesc and AddTesttoMain all dereference these fields, so this must be
            // called before them. An exception here is only logged, so any field not yet built
            // stays null.
            try
            {
                // The error list and the overall ValidationResult are both keyed to
                // COMMON_PROC_TESTER_SENT_EPR_MODE_ENTER, so errors and assertions land under the
                // same procedure.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMMON_PROC_TESTER_SENT_EPR_MODE_ENTER);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMMON_PROC_TESTER_SENT_EPR_MODE_ENTER.DeclaredName(), "");
                // Each assertion gets a title and a TestAssertionDesc id of the form
                // COMMON.PROC.PD3.5#n, where n runs from 1 to 13 and matches the field's own
                // number.
                Assertion_1 = new PDTestResult("Validate EPR Enter Enter fail initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD3.5#1";
                Assertion_2 = new PDTestResult(string.Format("VIF Field {0} check", USB_PD_Module_C2_Enums.EPR_M_HAS_INVARIANT_VAL.DeclaredName()), "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD3.5#2";
                Assertion_3 = new PDTestResult("UUT Request message check", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD3.5#3";
                Assertion_4 = new PDTestResult("UUT sends a wait message", "");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD3.5#4";
                Assertion_5 = new PDTestResult("UUT sends PSRdy Message", "");
                Assertion_5.TestAssertionDesc = "COMMON.PROC.PD3.5#5";
                Assertion_6 = new PDTestResult("VIF specified Source Capabilities", "");
                Assertion_6.TestAssertionDesc = "COMMON.PROC.PD3.5#6";
                Assertion_7 = new PDTestResult("Source Cap message", "");
                Assertion_7.TestAssertionDesc = "COMMON.PROC.PD3.5#7";
                // The titles of Assertion_8 through Assertion_12 are assembled from enum
                // DeclaredName values, so renaming those enums changes the text in the report.
                Assertion_8 = new PDTestResult(string.Format("UUT {0} {1}", MsgType.CTRLMSG.DeclaredName(), MsgTypeSec.EPR_MODE_ENTER_FAILED.DeclaredName()), "");
                Assertion_8.TestAssertionDesc = "COMMON.PROC.PD3.5#8";
                Assertion_9 = new PDTestResult(string.Format("UUT {0} Message", MsgType.ENTER_FAIL.DeclaredName()), "");
                Assertion_9.TestAssertionDesc = "COMMON.PROC.PD3.5#9";
                Assertion_10 = new PDTestResult(string.Format("UUT {0} {1}", MsgType.CTRLMSG.DeclaredName(), MsgTypeSec.EPR_MODE_ENTER_ACK.DeclaredName()), "");
                Assertion_10.TestAssertionDesc = "COMMON.PROC.PD3.5#10";
                Assertion_11 = new PDTestResult(string.Format("UUT {0} Message", MsgType.DATARST.DeclaredName()), "");
                Assertion_11.TestAssertionDesc = "COMMON.PROC.PD3.5#11";
                Assertion_12 = new PDTestResult(string.Format("UUT {0} Message", MsgType.HARDRST.DeclaredName()), "");
                Assertion_12.TestAssertionDesc = "COMMON.PROC.PD3.5#12";
                Assertion_13 = new PDTestResult("UUT EPR Contract", "");
                Assertion_13.TestAssertionDesc = "COMMON.PROC.PD3.5#13";

                // These error elements collect message indices and texts while the steps run.
                // Later, UpdateCommonTestDesc fails the paired assertion whenever an element's
                // MsgInd list is non-empty.
                ErrCapbitNoSet = new PD_Error_Element("EPR Mode Capable bit not set in PDO");
                ErrHasInvariant = new PD_Error_Element(string.Format("{0} check", USB_PD_Module_C2_Enums.EPR_M_HAS_INVARIANT_VAL.DeclaredName()));
                ErrUUTResponse = new PD_Error_Element("UUT Response check");
                ErrUUTwaitrsp = new PD_Error_Element(string.Format("UUT {0} Response check", MsgType.WAIT.DeclaredName()));
                ErrPSRdy = new PD_Error_Element(string.Format("UUT {0} Response check", MsgType.PSRDY.DeclaredName()));
                ErrSrcCapVif = new PD_Error_Element(string.Format("UUT {0} message", MsgType.SRC_CAP.DeclaredName()));
                ErrSpecPDOVif = new PD_Error_Element("Vif Specfied PDO");
                ErrtEnterEPR = new PD_Error_Element("tEnterEPR fail");
                ErrNsmsg = new PD_Error_Element(string.Format("UUT {0} ", MsgType.ENTER_FAIL.DeclaredName()));
                ErrEprContract = new PD_Error_Element("UUT EPR Contract");
                ErrEPRFail = new PD_Error_Element("UUT EPR Mode Fail ");
                ErrNoEnterAck = new PD_Error_Element("UUT sent EPR Mode Enter Ack message.");
                // UpdateDescriptionID attaches a catalogue description to the element. The two
                // Vconn elements share PROC_PD35_CAPTIVE_CABLE_UUT_NOT_VCONN_SOURCE, and the two
                // Discover ID elements share PROC_PD35_CAPTIVE_CABLE_UUT_NO_DISC_ID.
                ErrNoEnterAck.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_UUT_EPR_NO_ENTER_ACK);

                ErrCaptCabNotSetUutVconnSwapMissing = new PD_Error_Element("Captive_Cable VIF field check and UUT is not a Vconn Source");
                ErrCaptCabNotSetUutVconnSwapMissing.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_CAPTIVE_CABLE_UUT_NOT_VCONN_SOURCE);

                ErrCaptCabSetUutVconnSwapPresent = new PD_Error_Element("Captive_Cable VIF field check and UUT completes a Vconn Swap sequence");
                ErrCaptCabSetUutVconnSwapPresent.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_CAPTIVE_CABLE_UUT_NOT_VCONN_SOURCE);

                ErrCaptCabNotSetUutDiscIdMissing = new PD_Error_Element("Captive_Cable VIF field check and UUT did not send Discover ID message");
                ErrCaptCabNotSetUutDiscIdMissing.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_CAPTIVE_CABLE_UUT_NO_DISC_ID);

                ErrCaptCabSetUutDiscIdPresent = new PD_Error_Element("Captive_Cable VIF field check and UUT sent Discover ID message");
                ErrCaptCabSetUutDiscIdPresent.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_CAPTIVE_CABLE_UUT_NO_DISC_ID);

                ErrUUTEnterSucceeded = new PD_Error_Element("UUT completes EPR entry process by sending EPR_Mode message");
                ErrUUTEnterSucceeded.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_UUT_EPR_ENTER_SUCCEEDED);


                ErrUutEprSourceCapabilities = new PD_Error_Element("UUT sends EPR source capabilities message");
                ErrUutEprSourceCapabilities.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_UUT_EPR_SRC_CAP);


                UutEprContract = new PD_Error_Element("UUT establishes EPR contract using COMMON.PROC.PD.13");
                UutEprContract.UpdateDescriptionID(CommonProcedure_PD_Error.PROC_PD35_UUT_EPR_CONTRACT);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers continue with whatever
                // fields were built before the failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Error Description List
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Validation Results
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Initiator for the creation of a test point.
        /// </summary>
        /// <param name="isTestCaseVal">Flag to identify whether call has been made from a module or test case.True for test case validation.False for common proc call</param>
        /// <param name="stInd">if called from a test case,the start index of the test case should be assigned here</param>
        /// <param name="spInd">if called from a test case,the stop index of the test case should be assigned here</param>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                // Nothing is checked for a common-procedure call (isTestCaseVal false). stInd and
                // spInd are not read anywhere in this method.
                if (isTestCaseVal)
                {
                    bool FoundEnterAckres = false;
                    // Searches the trace for a control message carrying EPR_MODE with the
                    // INITIATOR_EPR_ENTER_ACK command type. The found flag comes back through the
                    // ref argument and is also stored in UpdateTestRes.
                    m_ObjValHelper.IsSpecificMsgFound(ref FoundEnterAckres, MsgType.CTRLMSG, true, VDM_CMD.Reserved, VDM_CMD_Type.INITIATOR_EPR_ENTER_ACK, MsgTypeSec.EPR_MODE);
                    UpdateTestRes = FoundEnterAckres;
                    // If no such message exists, Validate records nothing, and every assertion is
                    // decided only from the empty error elements in UpdateCommonTestDesc.
                    if (FoundEnterAckres)
                    {
                        // The VIF value is read as a nullable Status, and null means the attribute
                        // is absent. The same attribute feeds the EPR_M_CAP_CHK_VCONN checks in
                        // StepOneValidation.
                        Status? status1 = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN);
                        // An absent attribute fails the whole procedure only for a non-Source DUT.
                        // For a Source DUT, a null value falls through to the final else branch
                        // and the trace is walked.
                        if (status1 == null && ModuleHelper.DUTType != DUTType.SOURCE)
                        {
                            // The failure text tells apart two cases: no VIF was loaded at all, or
                            // the VIF was loaded but lacks this attribute. The ?? guards the
                            // shared missing-VIF text against null.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ValidationResult.UpdateTestResult(TestResult.FAIL);
                                ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc ?? "", -1, false);
                            }
                            else
                            {
                                ValidationResult.UpdateTestResult(TestResult.FAIL);
                                ValidationResult.UpdateTestDesc(string.Format("{0} attribute is missing VIF", USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN.DeclaredName()), -1, false);
                            }

                        }
                        else if (status1 != null && status1 == Status.NO)
                        {
                            ValidationResult.UpdateTestResult(TestResult.PASS);
                            ValidationResult.UpdateTestDesc(string.Format("{0} attribute value is {1}", USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN.DeclaredName(), status1?.DeclaredName()), -1, false);
                        }
                        else
                        {
                            // Only the Count of this snapshot of the mode dictionary is used. Each
                            // loop index is handed to GetAMSStSpInd and GetAssertionPacketStSpInd,
                            // which turn it into AMS and packet ranges.
                            List<KeyValuePair<int, PDModeDetails>> sentPDModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                            // SortedAMSList and gmpList both come from the port A stream. Every
                            // ObtainedPDMsgIndex and GoodCRCInd read below is an index into
                            // gmpList, which is the same list as TotalmsgList.
                            List<AtomicMessageSequence> SortedAMSList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                            List<PDMessage> gmpList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                            int stAMSInd = -1, spAMSInd = -1, capAMSInd = -1;

                            for (int indPDModes = 0; indPDModes < sentPDModes.Count; indPDModes++)
                            {
                                m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(indPDModes, out stAMSInd, out spAMSInd, SortedAMSList);
                                int stPDMsgInd, spPDMsgInd;
                                m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(indPDModes, out stPDMsgInd, out spPDMsgInd, gmpList);
                                // A negative start or stop index means no AMS range exists for
                                // this mode, so the mode is skipped without any result.
                                if (stAMSInd >= 0 && spAMSInd >= 0)
                                {
                                    // firstinstance is reset to true for each mode.
                                    // StepOneValidation clears it when it follows a Source
                                    // Capabilities message into a second Enter within the same
                                    // mode.
                                    bool firstinstance = true;
                                    // capAMSInd grows by the number of AMS in the range. Example:
                                    // starting at -1 with the range 4 to 6, it adds 3 and ends at
                                    // 2. It keeps growing across modes and is passed as the third
                                    // argument of GetDesiredAMS.
                                    for (int indAMS = stAMSInd; indAMS <= spAMSInd; indAMS++)
                                        capAMSInd++;
                                    // The three false flags are passed as they stand. The same
                                    // range, together with the packet range, is packaged in
                                    // CurrentIterationDetails so that StepOneValidation can search
                                    // within this mode's limits.
                                    GetDesiredAMS_Param eprModeEnterSucc = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.EPR_MODE_ENTER, SOP_TYPE.SOP, false, false, false);
                                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(gmpList, stPDMsgInd, spPDMsgInd, SortedAMSList, stAMSInd, spAMSInd);
                                    AtomicMessageSequence eprModeEnterSuccAMS = m_ObjValHelper.GetDesiredAMS(eprModeEnterSucc, true, capAMSInd);
                                    // break ends the loop over all remaining modes, not just this
                                    // one, once no EPR_MODE_ENTER sequence is found.
                                    if (eprModeEnterSuccAMS == null)
                                        break;
                                    // A matching entry in the ignore list, keyed by this
                                    // sequence's AmsIndex and EPR_MODE_ENTER_ACK, skips every
                                    // check for this Enter.
                                    ComValIgnMod ignorePD3_5Ind = ModuleExtension.GetMatchingElement(m_ObjValHelper.IgnoreList, eprModeEnterSuccAMS.AmsIndex, true, CommonValTypeEn.COMMON_PROC_TESTER_SENT_EPR_MODE_ENTER, false, PDOEnum.DUMMY, false, AMSName.EPR_MODE_ENTER_ACK);
                                    if (ignorePD3_5Ind == null)
                                    {
                                        // Element 1 of the expected sequence holds the UUT's
                                        // response to the tester's Enter. Element 0's index is
                                        // only quoted in the failure texts.
                                        if (eprModeEnterSuccAMS.ExpAMS.AmsElement[1] != null)
                                        {
                                            int pdMsgIndPD3_5 = eprModeEnterSuccAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            // The range check keeps the TotalmsgList lookup below
                                            // within bounds. An out-of-range index fails the
                                            // overall result instead of the single assertions.
                                            if (pdMsgIndPD3_5 < 0 || pdMsgIndPD3_5 >= gmpList.Count)
                                            {
                                                ValidationResult.UpdateTestResult(TestResult.FAIL);
                                                ValidationResult.UpdateTestDesc(string.Format("Couldn't capture DUT's {0} message sequence at index {1}", AMSName.EPR_MODE_ENTER.DeclaredName(), eprModeEnterSuccAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex), -1, false);
                                            }
                                            else
                                            {
                                                PDMessage TstEPRModeMessage = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndPD3_5];
                                                // A null message at a valid index also breaks out of
                                                // the mode loop.
                                                if (TstEPRModeMessage == null)
                                                    break;
                                                // The steps chain: StepOneValidation returns true
                                                // only for an EPR_Mode Enter Ack that arrives within
                                                // tEnterEPR_Max. StepTwoValidation must then return
                                                // true for the Source Capabilities timing check to
                                                // run.
                                                bool onestepresult = StepOneValidation(currentIterationDetails, eprModeEnterSuccAMS, TstEPRModeMessage, ref firstinstance);
                                                if (onestepresult)
                                                {
                                                    onestepresult = StepTwoValidation(eprModeEnterSuccAMS, TstEPRModeMessage);
                                                    if (onestepresult)
                                                    {
                                                        StepthreeValidation(eprModeEnterSuccAMS);
                                                    }

                                                }
                                            }

                                        }
                                        else
                                        {
                                            // No response element in the sequence fails the
                                            // overall ValidationResult directly, not one of the
                                            // numbered assertions.
                                            ValidationResult.UpdateTestResult(TestResult.FAIL);
                                            ValidationResult.UpdateTestDesc(string.Format("Couldn't capture DUT's {0} message sequence at index {1}", AMSName.EPR_MODE_ENTER.DeclaredName(), eprModeEnterSuccAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex), -1, false);

                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the walk is logged. Modes after the one that threw are not
                // checked.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Common procedure 
        /// </summary>
        /// <param name="TstEPREnterAckResp">Index of the response sent from Tester to the TstEPREnter Resp</param>
        /// <param name="stAMSIndex">Start index of the requested test case</param>
        /// <param name="spAMSIndex">End index of the requested test case</param>
        /// <param name="eprModeEnterAckAMS">Index of the response sent from Tester to the TstEPREnter Resp</param>
        public void validateCommonProc3_5(int stAMSIndex, int spAMSIndex, AtomicMessageSequence eprModeEnterAckAMS, PDMessage TstEPREnterAckResp)
        {
            // Another entry into steps two and three for a caller that already holds the Enter
            // sequence and its response. It skips StepOneValidation and requires the response to
            // be a non-tester EPR_Mode Enter Ack control message.
            try
            {
                Status? CaptiveCableCheck = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_CAPTIVE_CABLE);
                if (TstEPREnterAckResp.msgType == MsgType.CTRLMSG && TstEPREnterAckResp.msgTypeSec == MsgTypeSec.EPR_MODE_ENTER_ACK && !TstEPREnterAckResp.IsTesterMsg)
                {
                    bool bTwoResult = StepTwoValidation(eprModeEnterAckAMS, TstEPREnterAckResp);
                    if (bTwoResult)
                    {
                        StepthreeValidation(eprModeEnterAckAMS);
                    }

                }
                else
                {
                    // Any other response is written straight to Assertion_1 as FAIL rather than
                    // into an error element. UpdateCommonTestDesc later applies the ErrCapbitNoSet
                    // result on top of it.
                    Assertion_1.UpdateTestResult(TestResult.FAIL);
                    Assertion_1.UpdateTestDesc($"UUT did not respond with EPR_Mode Enter Ack message", -1, false);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Finds the SOURCE_CAP_MSG_EXTEND child on SOP under the Enter sequence and checks its
        /// timing against the EPR_Mode success message, recording the result in Assertion_12. If
        /// the child is absent, nothing is recorded at all.
        /// </summary>
        private void StepthreeValidation(AtomicMessageSequence eprModeEnterAckAMS)
        {
            GetDesiredAMS_Param param = new GetDesiredAMS_Param(
                AMSName.SOURCE_CAP_MSG_EXTEND, SOP_TYPE.SOP);
            AtomicMessageSequence ChildAndpsRdyAndGoodCrc = eprModeEnterAckAMS.GetDesiredChildList(param);
            if (ChildAndpsRdyAndGoodCrc != null)
            {
                int pdMsgIndforSourceEprCap = ChildAndpsRdyAndGoodCrc.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // An index of 0 is treated like a missing capture, because only positive indices
                // pass this test.
                if (pdMsgIndforSourceEprCap > 0)
                {
                    PDMessage eprReq = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndforSourceEprCap];
                    // The EPR_Mode success message from the same sequence is the reference point.
                    // ValidateTimeDiff checks its spacing to the extended Source Capabilities
                    // against 0 to tFirstSourceCap_Max * 1000.
                    PDMessage EprModeEnter = m_ObjValHelper.GetEPRModeSuccessMsg(eprModeEnterAckAMS);
                    m_ObjValHelper.ValidateTimeDiff(Assertion_12, EprModeEnter, eprReq, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, true);
                }
                else
                {
                    // The error is anchored at element 0 of the Enter sequence, because no Source
                    // Capabilities index is available.
                    ErrUutEprSourceCapabilities.AddMessageInd(eprModeEnterAckAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    ErrUutEprSourceCapabilities.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.SOURCE_CAP_MSG_EXTEND.DeclaredName()));
                }
            }

        }


        /// <summary>
        /// Looks for the GOODCRC_RES child on SOP and takes the message at its element 0. Only an
        /// EPR_Mode Enter Succeeded control message is checked further. The method returns false
        /// when the child is not found, and true when the message is of some other kind.
        /// </summary>
        private bool StepTwocValidation(AtomicMessageSequence eprModeEnterAckAMS)
        {
            bool resultVal = true;
            try
            {
                AtomicMessageSequence ChildAndpsRdyAndGoodCrc = eprModeEnterAckAMS.GetDesiredChildList(AMSName.GOODCRC_RES, SOP_TYPE.SOP);
                if (ChildAndpsRdyAndGoodCrc != null)
                {
                    int pdMsgIndforGoodCrc = ChildAndpsRdyAndGoodCrc.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage tstEPREnter = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndforGoodCrc];
                    // Action and Data fields must both read ENTER_SUCCEEDED. Both checks, and the
                    // timing check below, write into Assertion_11, which also receives the Vconn
                    // and Enter Succeeded error elements later.
                    if (tstEPREnter.msgType == MsgType.CTRLMSG && tstEPREnter.msgTypeSec == MsgTypeSec.EPR_MODE_ENTER_SUCCEEDED)
                    {
                        m_ObjValHelper.CheckPDOElement(Assertion_11, PDOEnum.EPR_ACTION, (int)EPRMessageActionSink.ENTER_SUCCEEDED
                        , tstEPREnter);
                        m_ObjValHelper.CheckPDOElement(Assertion_11, PDOEnum.EPR_MODE_MSG_DATA, (int)EPREnterDataObject.ENTER_SUCCEEDED
                           , tstEPREnter);
                        // GoodCRCInd of the same element gives the GoodCRC that answered this
                        // message. ValidateTimeDiff checks the pair against a window of 0 to 500.
                        int pdMsgIndforPDOResp = ChildAndpsRdyAndGoodCrc.ExpAMS.AmsElement[0].GoodCRCInd;
                        PDMessage getGoodCrcRes = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndforPDOResp];
                        m_ObjValHelper.ValidateTimeDiff(Assertion_11, getGoodCrcRes, tstEPREnter, 0, 500, true);

                    }

                }
                else
                {
                    // The error is anchored at element 0 of the Enter sequence. Returning false
                    // stops StepTwoValidation's caller from running StepthreeValidation.
                    ErrUUTEnterSucceeded.AddMessageInd(eprModeEnterAckAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    ErrUUTEnterSucceeded.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.GOODCRC_RES.DeclaredName()));
                    resultVal = false;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return resultVal;

        }

        private void Step3Validation(int stAMSIndex, int spAMSIndex, Status? CaptiveCableCheck)
        {
            GetDesiredAMS_Param StepThreeandcheckDiscID = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.VDM_DISCOVER_IDENTITY, SOP_TYPE.SOP_PRIME);
            AtomicMessageSequence discIdPrime = m_ObjValHelper.GetDesiredAMS(StepThreeandcheckDiscID, false);
            if (CaptiveCableCheck == Status.NO)
            {
                if (discIdPrime == null)
                {
                    ErrCaptCabNotSetUutDiscIdMissing.AddMessageInd(0);
                    ErrCaptCabNotSetUutDiscIdMissing.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.VDM_DISCOVER_IDENTITY.DeclaredName()));
                }

            }
            else
            {
                if (discIdPrime != null && discIdPrime.BIsTesterInit == false)
                {
                    ErrCaptCabSetUutDiscIdPresent.AddMessageInd(discIdPrime.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    ErrCaptCabSetUutDiscIdPresent.AddErrorDescription(string.Format("UUT sent {0} message", MsgType.VDM_DISC_ID.DeclaredName()));
                }
            }
        }

        /// <summary>
        /// Classifies the UUT response to the tester's EPR_Mode Enter and returns true only for an
        /// Enter Ack that arrives within tEnterEPR_Max. An Enter Failed with the data value
        /// SINK_UNABLE_ENTER_EPR can make it walk the following Wait, PS_RDY and Source
        /// Capabilities messages, and then call itself on a later Enter. The ref firstinstance flag
        /// limits that walk to the first occurrence.
        /// </summary>
        private bool StepOneValidation(CurrentIterationDetails currentIterationdata, AtomicMessageSequence eprModeEnterAckAMS, PDMessage TstEPREnterAckResp, ref bool firstinstance)
        {
            bool continueForFirstOcc = false;
            try
            {
                // Both VIF values are read as Status, and an absent attribute becomes INVALID. So
                // a missing attribute never equals YES or NO in the comparisons below.
                Status epr_captive_cabdevice = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).
                    GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN) ?? Status.INVALID);
                Status epr_invariant_val = (Status)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_M_HAS_INVARIANT_VAL) ?? Status.INVALID);

                // Only a UUT-sent EPR_Mode Enter Failed control message enters this branch.
                // Tester-sent messages fall through to the later branches.
                if (TstEPREnterAckResp.msgType == MsgType.CTRLMSG && TstEPREnterAckResp.msgTypeSec == MsgTypeSec.EPR_MODE_ENTER_FAILED && !TstEPREnterAckResp.IsTesterMsg)
                {
                    // The Data field of the first PDO decides the case. A message with an empty
                    // PdoList throws here, and the exception is caught below.
                    PDOElement PsDataPDO3_4 = TstEPREnterAckResp.PdoList[0].GetPDOElement(PDOEnum.EPR_MODE_MSG_DATA);
                    if (PsDataPDO3_4.DecValue == (int)EPREnterDataObject.EPR_CAPABLE_BIT_NOT_SET)
                    {
                        // EPR_CAPABLE_BIT_NOT_SET is an error only when the VIF value is YES. NO
                        // and INVALID pass silently.
                        if (epr_captive_cabdevice == Status.YES)
                        {
                            ErrCapbitNoSet.AddMessageInd(TstEPREnterAckResp.ActualGlobalIndex);
                            ErrCapbitNoSet.AddErrorDescription(string.Format("EPR Mode Capable bit not set in PDO,VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN.DeclaredName(), epr_captive_cabdevice.DeclaredName()));
                        }
                    }
                    else if (PsDataPDO3_4.DecValue == (int)EPREnterDataObject.SINK_UNABLE_ENTER_EPR)
                    {
                        // With the invariant VIF value YES, the reason SINK_UNABLE_ENTER_EPR is an
                        // error. With NO or INVALID, the response is accepted and the following
                        // exchange is examined.
                        if (epr_invariant_val == Status.YES)
                        {
                            ErrHasInvariant.AddMessageInd(TstEPREnterAckResp.ActualGlobalIndex);
                            ErrHasInvariant.AddErrorDescription(string.Format("Source unable to Enter EPR Mode at this time,VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.EPR_M_HAS_INVARIANT_VAL.DeclaredName(), epr_invariant_val.DeclaredName()));
                        }
                        else
                        {
                            if (firstinstance)
                            {
                                // The do-while searches for ANY_RESPONSE on SOP from start to the
                                // iteration's stop AMS. It repeats only when a Source Capabilities
                                // message offered fewer PDOs than the VIF lists, and each repeat
                                // moves start to that message's AMS.
                                bool waitForSuccAMS = false;
                                int start = eprModeEnterAckAMS.AmsIndex;
                                do
                                {
                                    waitForSuccAMS = false;
                                    GetDesiredAMS_Param waitOrRespAMS = new GetDesiredAMS_Param(start, currentIterationdata.iSPAmsList, AMSName.ANY_RESPONSE, SOP_TYPE.SOP);
                                    AtomicMessageSequence waitORpsRdyAMS = m_ObjValHelper.GetDesiredAMS(waitOrRespAMS);
                                    if (waitORpsRdyAMS != null)
                                    {
                                        // The response sits at element 1, so a sequence with only
                                        // one element counts as a missing UUT response.
                                        if (waitORpsRdyAMS.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int pdMsgIndFromWaitORpsRdyAMS = waitORpsRdyAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            // As elsewhere, index 0 is treated as not captured and
                                            // reported as a missing response.
                                            if (pdMsgIndFromWaitORpsRdyAMS > 0)
                                            {
                                                PDMessage pdMsgFromWaitORpsRdyAMS = currentIterationdata.msgList[pdMsgIndFromWaitORpsRdyAMS];
                                                // Only Wait or PS_RDY is accepted here. Any other
                                                // message type is reported under ErrUUTResponse with
                                                // its type name.
                                                if (pdMsgFromWaitORpsRdyAMS.msgType == MsgType.WAIT || pdMsgFromWaitORpsRdyAMS.msgType == MsgType.PSRDY)
                                                {
                                                    if (pdMsgFromWaitORpsRdyAMS.msgType == MsgType.WAIT)
                                                    {
                                                        // Each pass asks GetDesiredAMS for occurrence waitIt
                                                        // of ANY_RESPONSE after the Wait sequence, and stops
                                                        // at the first PS_RDY. Example with nCtsWaitCount 3:
                                                        // occurrences 0, 1 and 2 are tried, and if
                                                        // occurrence 2 is still not PS_RDY the error is
                                                        // recorded and false is returned. A null occurrence
                                                        // is skipped without an error.
                                                        for (int waitIt = 0; waitIt < PDSpecLimits.nCtsWaitCount; waitIt++)
                                                        {
                                                            GetDesiredAMS_Param waitOrRespAMSForGoodInd = new GetDesiredAMS_Param(
                                                                waitORpsRdyAMS.AmsIndex, currentIterationdata.iSPAmsList, AMSName.ANY_RESPONSE, SOP_TYPE.SOP);
                                                            AtomicMessageSequence waitORpsRdyAMSforGoodInd = m_ObjValHelper.GetDesiredAMS(waitOrRespAMSForGoodInd, true, waitIt);
                                                            if (waitORpsRdyAMSforGoodInd != null)
                                                            {
                                                                // This uses FirstObtainedPDMsgIndex, where other
                                                                // lookups use ObtainedPDMsgIndex. The element is
                                                                // read without checking the element count.
                                                                int pdMsgIndFromwaitORpsRdyAMSforGoodInd = waitORpsRdyAMSforGoodInd.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                                                                pdMsgFromWaitORpsRdyAMS = currentIterationdata.msgList[pdMsgIndFromwaitORpsRdyAMSforGoodInd];
                                                                if (pdMsgFromWaitORpsRdyAMS.msgType == MsgType.PSRDY)
                                                                {
                                                                    // Swapping in the retry sequence makes the PS_RDY
                                                                    // checks below use the retry's GoodCRC and elements.
                                                                    waitORpsRdyAMS = waitORpsRdyAMSforGoodInd;
                                                                    break;
                                                                }
                                                                if (waitIt == PDSpecLimits.nCtsWaitCount - 1)
                                                                {
                                                                    ErrUUTwaitrsp.AddMessageInd(pdMsgFromWaitORpsRdyAMS.ActualGlobalIndex);
                                                                    ErrUUTwaitrsp.AddErrorDescription($"UUT retries Wait for {PDSpecLimits.nCtsWaitCount} times");
                                                                    return continueForFirstOcc;
                                                                }
                                                            }

                                                        }
                                                    }
                                                    // This is reached both for a direct PS_RDY and after
                                                    // a successful retry. If every retry was null, the
                                                    // message is still Wait, and nothing further is
                                                    // recorded in this pass.
                                                    if (pdMsgFromWaitORpsRdyAMS.msgType == MsgType.PSRDY)
                                                    {
                                                        // The GoodCRC that answered PS_RDY marks the
                                                        // reference time. The message at element 2 is taken
                                                        // as the Source Capabilities that should follow.
                                                        int pdMsgIndForGoodCrcPSRdy = waitORpsRdyAMS.ExpAMS.AmsElement[1].GoodCRCInd;
                                                        PDMessage getGoodCrcResfromPSRdy = currentIterationdata.msgList[pdMsgIndForGoodCrcPSRdy];
                                                        if (waitORpsRdyAMS.ExpAMS.AmsElement.Count > 2)
                                                        {
                                                            int pdMsgIndForExpMsg = waitORpsRdyAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                            if (pdMsgIndForExpMsg > 0)
                                                            {
                                                                PDMessage expSrcCapsExt = currentIterationdata.msgList[pdMsgIndForExpMsg];
                                                                // The gap is measured from the GoodCRC's stop time
                                                                // to the start time of the element 2 message, and it
                                                                // is compared against tSrcTransReqMax_SPR_ms / 1000.
                                                                double diffInMs = expSrcCapsExt.dStartTime - getGoodCrcResfromPSRdy.dStopTime;
                                                                if (diffInMs > PDSpecLimits.tSrcTransReqMax_SPR_ms / 1000d)
                                                                {
                                                                    ErrPSRdy.AddMessageInd(expSrcCapsExt.ActualGlobalIndex);
                                                                    ErrPSRdy.AddErrorDescription(string.Format("UUT fails to send {0} within tSrcTransReq ", MsgType.PSRDY.DeclaredName()));
                                                                }


                                                                // Runs the original ANY_RESPONSE search again with
                                                                // the second argument false. Only whether it returns
                                                                // null, and its AmsIndex and GlobalStIndex, are
                                                                // used. The PDOs are read from the element 2
                                                                // message.
                                                                AtomicMessageSequence sourceCapAMS = m_ObjValHelper.GetDesiredAMS(waitOrRespAMS, false);
                                                                if (sourceCapAMS != null)
                                                                {
                                                                    int pdMsgIndSrc = pdMsgIndForExpMsg;
                                                                    PDMessage SrcMsg = currentIterationdata.msgList[pdMsgIndSrc];
                                                                    // The VIF SourcePDOs count is compared with the
                                                                    // power profiles in the message, dummy PDOs
                                                                    // excluded. Example with 4 VIF PDOs: 3 in the
                                                                    // message repeats the loop, 4 moves on to the next
                                                                    // Enter, and 5 records ErrSrcCapVif.
                                                                    int srcPdoCount = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs.Count;
                                                                    List<PsTestSelection> availablePDOs = ModuleHelper.GetAllPowerProfileWithoutDummyPDO(SrcMsg);
                                                                    if (availablePDOs.Count < srcPdoCount)
                                                                    {
                                                                        waitForSuccAMS = true;
                                                                        start = sourceCapAMS.AmsIndex;
                                                                    }
                                                                    else if (availablePDOs.Count == srcPdoCount)
                                                                    {
                                                                        // firstinstance is cleared before the recursive
                                                                        // call. If that later Enter fails again with
                                                                        // SINK_UNABLE_ENTER_EPR, the nested call takes the
                                                                        // Assertion_2 FAIL branch instead of walking again.
                                                                        firstinstance = false;
                                                                        // The next EPR_MODE_ENTER is searched from the
                                                                        // PS_RDY sequence to the iteration's stop AMS. The
                                                                        // recursive call's return value is discarded, but
                                                                        // its errors land in the same shared elements.
                                                                        GetDesiredAMS_Param eprModeEnterSucc = new GetDesiredAMS_Param(waitORpsRdyAMS.AmsIndex, currentIterationdata.iSPAmsList, AMSName.EPR_MODE_ENTER, SOP_TYPE.SOP);
                                                                        eprModeEnterAckAMS = m_ObjValHelper.GetDesiredAMS(eprModeEnterSucc);
                                                                        if (eprModeEnterAckAMS != null)
                                                                        {
                                                                            if (eprModeEnterAckAMS.ExpAMS.AmsElement[1] != null)
                                                                            {
                                                                                int pdMsgIndPD3_5 = eprModeEnterAckAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                                                if (pdMsgIndPD3_5 > 0)
                                                                                {
                                                                                    TstEPREnterAckResp = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndPD3_5];
                                                                                    StepOneValidation(currentIterationdata, eprModeEnterAckAMS, TstEPREnterAckResp, ref firstinstance);
                                                                                }

                                                                            }
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached when the message offers more profiles than
                                                                        // the VIF lists. The error is anchored at the Source
                                                                        // Capabilities sequence start.
                                                                        ErrSrcCapVif.AddMessageInd(sourceCapAMS.GlobalStIndex);
                                                                        ErrSrcCapVif.AddErrorDescription(string.Format("Check {0} {1}", OriginType.NA.DeclaredName(), MsgType.SRC_CAP.DeclaredName()));
                                                                    }

                                                                }
                                                            }
                                                            else
                                                            {
                                                                // An element 2 index of 0 or below is reported as a
                                                                // missing PS_RDY response, anchored at the response
                                                                // sequence start.
                                                                ErrPSRdy.AddMessageInd(waitORpsRdyAMS.GlobalStIndex);
                                                                ErrPSRdy.AddErrorDescription(string.Format("UUT {0} response is missing", MsgType.PSRDY.DeclaredName()));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A sequence with no element 2 is reported the same
                                                            // way.
                                                            ErrPSRdy.AddMessageInd(waitORpsRdyAMS.GlobalStIndex);
                                                            ErrPSRdy.AddErrorDescription(string.Format("UUT {0} response is missing", MsgType.PSRDY.DeclaredName()));
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // The message that was neither Wait nor PS_RDY is
                                                    // reported, with its type name in the text.
                                                    ErrUUTResponse.AddMessageInd(pdMsgFromWaitORpsRdyAMS.ActualGlobalIndex);
                                                    ErrUUTResponse.AddErrorDescription(string.Format("UUT responsed {0}", pdMsgFromWaitORpsRdyAMS.msgType.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                ErrUUTResponse.AddMessageInd(waitORpsRdyAMS.GlobalStIndex);
                                                ErrUUTResponse.AddErrorDescription("UUT response is missing");
                                            }

                                        }
                                        else
                                        {
                                            ErrUUTResponse.AddMessageInd(waitORpsRdyAMS.GlobalStIndex);
                                            ErrUUTResponse.AddErrorDescription("UUT response is missing");
                                        }

                                    }

                                }
                                while (waitForSuccAMS);
                            }
                            else
                            {
                                // A second SINK_UNABLE_ENTER_EPR failure for the same mode goes
                                // straight onto Assertion_2 as FAIL, quoting the data value, and
                                // false is returned.
                                Assertion_2.UpdateTestResult(TestResult.FAIL);
                                Assertion_2.UpdateTestDesc(string.Format("{0} responded with {1},Data field is set to {2}", OriginType.NA.DeclaredName(), MsgTypeSec.EPR_MODE_ENTER_FAILED.DeclaredName(), PsDataPDO3_4.DecValue), -1, false);
                                return continueForFirstOcc;
                            }
                        }

                    }
                    else
                    {
                        // Any other data value in Enter Failed is written directly to Assertion_8
                        // as FAIL, not into an error element.
                        Assertion_8.UpdateTestResult(TestResult.FAIL);
                        Assertion_8.UpdateTestDesc(string.Format("{0} responded with {1},Data field is set to {2}", OriginType.NA.DeclaredName(), MsgTypeSec.EPR_MODE_ENTER_FAILED.DeclaredName(), PsDataPDO3_4.DecValue), -1, false);
                    }

                }
                else if (TstEPREnterAckResp.msgType == MsgType.CTRLMSG && TstEPREnterAckResp.msgTypeSec == MsgTypeSec.EPR_MODE_ENTER_ACK && !TstEPREnterAckResp.IsTesterMsg)
                {
                    // An Ack must carry Action ENTER and Data ENTER_SUCCEEDED. Both checks write
                    // into Assertion_1 with texts that quote the protocol index.
                    m_ObjValHelper.CheckPDOElement(Assertion_1, PDOEnum.EPR_ACTION, (int)EPRMessageActionSink.ENTER ,
                        TstEPREnterAckResp, 0, false, string.Format("Action field set to 2 at protocol index {0}", TstEPREnterAckResp.ActualGlobalIndex));
                    m_ObjValHelper.CheckPDOElement(Assertion_1, PDOEnum.EPR_MODE_MSG_DATA, (int)EPREnterDataObject.ENTER_SUCCEEDED,
                        TstEPREnterAckResp, 0, false, string.Format("Data field set to 0 at protocol index {0}", TstEPREnterAckResp.ActualGlobalIndex));
                    // The GoodCRC from element 0 of the Enter sequence marks the start of the
                    // tEnterEPR window.
                    int pdMsgIndForGoodCrc = eprModeEnterAckAMS.ExpAMS.AmsElement[0].GoodCRCInd; 
                    PDMessage getGoodCrcRes = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdMsgIndForGoodCrc];
                    // The gap runs from the GoodCRC's stop time to the Ack's start time. Example:
                    // a GoodCRC stopping at 10.0 and an Ack starting at 10.3 give 0.3, which
                    // passes when tEnterEPR_Max is at least 0.3.
                    double diff = TstEPREnterAckResp.dStartTime - getGoodCrcRes.dStopTime;
                    if (diff <= PDSpecLimits.tEnterEPR_Max)
                    {
                        // This is the only path that returns true and so lets Validate continue to
                        // StepTwoValidation.
                        continueForFirstOcc = true;
                    }
                    else
                    {
                        ErrtEnterEPR.AddMessageInd(TstEPREnterAckResp.ActualGlobalIndex);
                        ErrtEnterEPR.AddErrorDescription(string.Format("{0} not received within tEnterEPR_Max", MsgTypeSec.EPR_MODE_ENTER_ACK.DeclaredName()));
                    }
                }
                else if (TstEPREnterAckResp.msgType == MsgType.ENTER_FAIL)
                {
                    // Anything except an explicit NO is an error, including INVALID for an absent
                    // attribute. Only this branch tests the message type without also requiring a
                    // UUT-sent message.
                    if (epr_captive_cabdevice != Status.NO)
                    {
                        ErrNsmsg.AddMessageInd(TstEPREnterAckResp.ActualGlobalIndex);
                        ErrNsmsg.AddErrorDescription(string.Format("UUT responded with {0},VIF field {1} is {2}", MsgType.ENTER_FAIL.DeclaredName(), USB_PD_Module_C2_Enums.EPR_M_CAP_CHK_VCONN.DeclaredName(), epr_captive_cabdevice.DeclaredName()));
                    }

                }        
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // false is also returned after a logged exception, so the later steps do not run for
            // this Enter.
            return continueForFirstOcc;
        }

        /// <summary>
        /// Checks whether a UUT role rule was broken once the Enter was accepted, and then defers
        /// to StepTwocValidation. It returns false as soon as the Vconn error is recorded, and
        /// otherwise returns that method's result.
        /// </summary>
        private bool StepTwoValidation(AtomicMessageSequence eprModeEnterAckAMS, PDMessage TstEPREnterAckResp)
        {
            bool CheckVIFforVConn = false;

            try
            {
                // EPR_CAPTIVE_CABLE is read as nullable here. A null value never equals NO, so an
                // absent attribute skips the Vconn error.
                Status? captivecabdevice_val = (Status?)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).
                                                                GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_CAPTIVE_CABLE));
                // The child searched for is DATA_RESET on SOP, with the flags as passed. The
                // variable names come from elsewhere and do not describe it.
                GetDesiredAMS_Param discIdChild = new GetDesiredAMS_Param(AMSName.DATA_RESET, SOP_TYPE.SOP, false, false, true);
                AtomicMessageSequence ReqsendFrCapVale = eprModeEnterAckAMS.GetDesiredChildList(discIdChild);
                if (ReqsendFrCapVale != null)
                {
                    PowerDataRoles Uutrole;
                    // The UUT's power and data roles are looked up at the global index of the Ack,
                    // and the role's IsVconnSource flag is then tested.
                    m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(TstEPREnterAckResp.ActualGlobalIndex, out Uutrole);
                    if (captivecabdevice_val == Status.NO && !Uutrole.IsVconnSource)
                    {
                        // The error is anchored at the Data_Reset sequence start. Returning here
                        // skips the Enter Succeeded check and the Source Capabilities check for
                        // this Enter.
                        ErrCaptCabNotSetUutVconnSwapMissing.AddMessageInd(ReqsendFrCapVale.GlobalStIndex);
                        ErrCaptCabNotSetUutVconnSwapMissing.AddErrorDescription(string.Format("VIF field {0} is NO and UUT is not Vconn source", USB_PD_Module_C2_Enums.EPR_CAPTIVE_CABLE.DeclaredName()));
                        return CheckVIFforVConn;
                    }

                }

                // Reached when there is no Data_Reset child, or when the captive cable value and
                // Vconn role raise no error.
                CheckVIFforVConn = StepTwocValidation(eprModeEnterAckAMS);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return CheckVIFforVConn;
        }
        private GetDesiredAMS_Param Step2validation(int stAMSIndex, int spAMSIndex, AtomicMessageSequence eprModeEnterAckAMS,
            PDMessage TstEPREnterAckResp, Status? CaptiveCableCheck)
        {
            m_ObjValHelper.CheckPDOElement(Assertion_1, PDOEnum.EPR_ACTION, (int)EPRMessageActionSink.ENTER
          , TstEPREnterAckResp, 0, false, string.Format("Action field set to 2 at protocol index {0}", TstEPREnterAckResp.ActualGlobalIndex));
            m_ObjValHelper.CheckPDOElement(Assertion_1, PDOEnum.EPR_MODE_MSG_DATA, (int)EPREnterDataObject.ENTER_SUCCEEDED
                , TstEPREnterAckResp, 0, false, string.Format("Data field set to 0 at protocol index {0}", TstEPREnterAckResp.ActualGlobalIndex));

            PowerDataRoles uutRoleChange;
            m_ObjValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(TstEPREnterAckResp.ActualGlobalIndex, out uutRoleChange);
            GetDesiredAMS_Param Gdam1 = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.EPR_MODE_ENTER, SOP_TYPE.SOP);
            AtomicMessageSequence ReqsendFrCapVale = m_ObjValHelper.GetDesiredAMS(Gdam1, false);
            if (CaptiveCableCheck == Status.NO && !uutRoleChange.IsVconnSource)
            {
                if (ReqsendFrCapVale == null)
                {
                    ErrCaptCabNotSetUutVconnSwapMissing.AddMessageInd(eprModeEnterAckAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    ErrCaptCabNotSetUutVconnSwapMissing.AddErrorDescription(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.DATA_RESET.DeclaredName()));
                }
            }
            else
            {
                if (ReqsendFrCapVale != null)
                {
                    AtomicMessageSequence tstfindPresenceUUTVconn = ReqsendFrCapVale.GetDesiredChildList(AMSName.DATA_RESET, SOP_TYPE.SOP);
                    if (tstfindPresenceUUTVconn != null)
                    {
                        if (tstfindPresenceUUTVconn.BIsTesterInit == false)
                        {
                            ErrCaptCabNotSetUutVconnSwapMissing.AddMessageInd(tstfindPresenceUUTVconn.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            ErrCaptCabNotSetUutVconnSwapMissing.AddErrorDescription(string.Format("UUT sent {0} message", MsgType.DATARST.DeclaredName()));
                        }
                    }

                }

            }
            return Gdam1;
        }




        /// <summary>
        /// Test Description Update
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            // Turns each error element into a result: an empty MsgInd list gives PASS, and
            // anything else gives FAIL. MapPDPacketandErrorDescToTestResult then carries the
            // indices and texts across. Assertion_1, Assertion_2 and Assertion_8 may already hold
            // a FAIL set directly during Validate.
            try
            {
                if (ErrCapbitNoSet.MsgInd.Count == 0)
                    Assertion_1.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_1.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrCapbitNoSet);

                if (ErrHasInvariant.MsgInd.Count == 0)
                    Assertion_2.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_2.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrHasInvariant);

                if (ErrUUTResponse.MsgInd.Count == 0)
                    Assertion_3.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_3.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_3, ErrUUTResponse);

                if (ErrUUTwaitrsp.MsgInd.Count == 0)
                    Assertion_4.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_4.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_4, ErrUUTwaitrsp);

                if (ErrPSRdy.MsgInd.Count == 0)
                    Assertion_5.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_5.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_5, ErrPSRdy);

                // Assertion_6 is paired with ErrSpecPDOVif, and Assertion_7 below with
                // ErrSrcCapVif. The pairing follows the field order, not the order of the error
                // constructors.
                if (ErrSpecPDOVif.MsgInd.Count == 0)
                    Assertion_6.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_6.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_6, ErrSpecPDOVif);

                if (ErrSrcCapVif.MsgInd.Count == 0)
                    Assertion_7.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_7.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_7, ErrSrcCapVif);

                // Assertion_8 reflects ErrEPRFail here. The Enter Failed data-value failure sets
                // Assertion_8 directly in StepOneValidation.
                if (ErrEPRFail.MsgInd.Count == 0)
                    Assertion_8.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_8.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_8, ErrEPRFail);

                if (ErrNsmsg.MsgInd.Count == 0)
                    Assertion_9.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_9.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_9, ErrNsmsg);

                if (ErrtEnterEPR.MsgInd.Count == 0)
                    Assertion_10.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_10.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_10, ErrtEnterEPR);

                if (ErrCaptCabNotSetUutVconnSwapMissing.MsgInd.Count == 0)
                    Assertion_11.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_11.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_11, ErrCaptCabNotSetUutVconnSwapMissing);

                // A second error element is mapped onto assertion 11 as well. Its result call
                // comes after the Vconn one; a FAIL from the Vconn one stays, as UpdateTestResult
                // never lets PASS replace FAIL.
                if (ErrUUTEnterSucceeded.MsgInd.Count == 0)
                    Assertion_11.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_11.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_11, ErrUUTEnterSucceeded);

                // Assertion_12 also received the ValidateTimeDiff result in StepthreeValidation
                // before this element is applied.
                if (ErrUutEprSourceCapabilities.MsgInd.Count == 0)
                    Assertion_12.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_12.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_12, ErrUutEprSourceCapabilities);

                if (ErrEprContract.MsgInd.Count == 0)
                    Assertion_13.UpdateTestResult(TestResult.PASS);
                else
                    Assertion_13.UpdateTestResult(TestResult.FAIL);
                MapPDPacketandErrorDescToTestResult(Assertion_13, ErrEprContract);
            }
            catch (Exception ex)
            {
                // An exception stops the remaining pairs, leaving those assertions as they were
                // after Validate.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Add Test Points to Main Result
        /// </summary>
        public override void AddTesttoMain()
        {
            // Registers error elements in ObjErrResults_EleLst and assertions in ValidationResult.
            // The order of these calls is the order in which the checks are attached to the
            // procedure's results.
            try
            {

                ObjErrResults_EleLst.AddCommChkElement(ErrCapbitNoSet);
                ObjErrResults_EleLst.AddCommChkElement(ErrHasInvariant);
                ObjErrResults_EleLst.AddCommChkElement(ErrUUTResponse);
                ObjErrResults_EleLst.AddCommChkElement(ErrUUTwaitrsp);
                ObjErrResults_EleLst.AddCommChkElement(ErrPSRdy);
                ObjErrResults_EleLst.AddCommChkElement(ErrSpecPDOVif);
                ObjErrResults_EleLst.AddCommChkElement(ErrSrcCapVif);
                ObjErrResults_EleLst.AddCommChkElement(ErrUutEprSourceCapabilities);
                ObjErrResults_EleLst.AddCommChkElement(ErrCaptCabNotSetUutVconnSwapMissing);
                ObjErrResults_EleLst.AddCommChkElement(ErrUUTEnterSucceeded);
                ObjErrResults_EleLst.AddCommChkElement(ErrtEnterEPR);
                ObjErrResults_EleLst.AddCommChkElement(ErrNsmsg);
                ObjErrResults_EleLst.AddCommChkElement(ErrEprContract);
                // The thirteen assertions are added in numeric order, after UpdateCommonTestDesc
                // has set their PASS or FAIL.
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
                ValidationResult.AddTest(Assertion_4);
                ValidationResult.AddTest(Assertion_5);
                ValidationResult.AddTest(Assertion_6);
                ValidationResult.AddTest(Assertion_7);
                ValidationResult.AddTest(Assertion_8);
                ValidationResult.AddTest(Assertion_9);
                ValidationResult.AddTest(Assertion_10);
                ValidationResult.AddTest(Assertion_11);
                ValidationResult.AddTest(Assertion_12);
                ValidationResult.AddTest(Assertion_13);
            }
            catch (Exception ex)
            {
                // A failure here is logged, and the elements and assertions not yet added stay out
                // of the results.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
