/*
 * Checks a captured USB PD trace for power role swap requests sent by the device under test and
 * turns what it finds into three assertion results. InitTestRes creates the result objects and the
 * four error elements that the other methods share. Validate then walks each supported PD mode's
 * range of atomic message sequences, looking for PR_Swap initiations on SOP. Each swap it finds
 * goes to a shared timing check that fills the two timing elements, and its message is recorded as
 * a source or sink request when the VIF says the device requests swaps in that role.
 * UpdateCommonTestDesc derives the verdicts from which elements hold message indices, and
 * AddTesttoMain attaches the elements and assertions to the overall result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    internal class COMMON_PROC_PD_5_UUT_Sent_PR_Swap : CommonProcedure
    {
        #region - Variables Initialization -

        /// <summary>
        /// Assertion 1 covers the timing checks, Assertion 2 the source-role request and Assertion
        /// 3 the sink-role request; all three stay null until InitTestRes runs.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;
        PDTestResult Assertion_3 = null;
        /// <summary>
        /// Error elements collect message indices. BefBU and InNonInterruptible are filled by the
        /// shared timing check, and the two request elements by Validate; whether each is empty
        /// decides the assertion verdicts.
        /// </summary>
        PD_Error_Element BefBU = null;
        PD_Error_Element InNonInterruptible = null;
        PD_Error_Element reqPR_Swap_SRC = null;
        PD_Error_Element reqPR_Swap_SNK = null;

        #endregion

        #region - Properties -

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        #endregion

        #region - Constructor -

        public COMMON_PROC_PD_5_UUT_Sent_PR_Swap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
        }

        #endregion

        #region - Validate -
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                bool bCheckPorReq = false;
                // The search sets bCheckPorReq to whether any PR_Swap control message appears in
                // the trace. Without one the procedure does not apply, so it returns before the
                // VIF check and leaves every element empty, which later makes all three assertions
                // NA.
                m_ObjValHelper.IsSpecificMsgFound(ref bCheckPorReq, MsgType.Ctrl_Msg, false, VDM_CMD.Not_Applicable, VDM_CMD_Type.Not_Applicable, MsgTypeSec.Ctrl_PR_Swap);
                UpdateTestRes = bCheckPorReq;
                if (bCheckPorReq == false)
                {
                    return;
                }

                // Role-restricted devices and cables mark the overall result NA.
                if ((ModuleHelper.DUTType == USBPDDeviceType.ProviderOnly ||
                    ModuleHelper.DUTType == USBPDDeviceType.ConsumerOnly) ||
                    ModuleHelper.DUTType == USBPDDeviceType.Cable)
                {
                    ValidationResult.UpdateTestResult(TestResult.NA);
                    ValidationResult.UpdateTestDesc("Provider only/consumer only/cable DUT", -1);
                }

                bool bProceedForVIFCheck = false;
                Status? prs_SRC = null;
                Status? prs_SNK = null;
                // bProceedForVIFCheck becomes true only when both VIF fields were read; prs_SRC
                // and prs_SNK then hold the device's declared Yes or No for requesting swaps as
                // source and as sink.
                VIFFieldsCheck(ref bProceedForVIFCheck, ref prs_SRC, ref prs_SNK);

                // Positions in this list are the mode numbers passed to GetAMSStSpInd, and each
                // entry's value is the PDModeDetails handed to the timing check.
                List<KeyValuePair<int, PDModeDetails>> lstPDPowerModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                //Get all PD Mode details
                List<AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                List<PDMessage> AMSTotalMsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList; //Get whole packet captured from starting
                int stAMSIndex = 0, spAMSIndex = 0;

                if (bProceedForVIFCheck)
                {
                    for (int p = 0; p < lstPDPowerModes.Count; p++)
                    {
                        // The out values give the inclusive range of AMS entries belonging to mode
                        // p; a negative value means the range was not located.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(p, out stAMSIndex, out spAMSIndex, amsList, false);

                        if (stAMSIndex >= 0 && spAMSIndex >= 0)
                        {
                            // Each pass asks for the next PR_Swap initiation at or after i.
                            // Setting i to the returned AmsIndex and letting the loop increment
                            // step past it handles each swap once, e.g. a swap found at 7 makes
                            // the next search start at 8.
                            for (int i = stAMSIndex; i <= spAMSIndex; i++)
                            {
                                GetDesiredAMS_Param mDesiredAMSParamSrcCap = new GetDesiredAMS_Param(i, spAMSIndex, AMSName.PR_Swap_init, SOP_TYPE.SOP);
                                var PR_Swap_AMS_DUT = m_ObjValHelper.GetDesiredAMS(mDesiredAMSParamSrcCap, false);

                                if (PR_Swap_AMS_DUT != null)
                                {
                                    //reset the loop variable as per the returned AMS index.
                                    i = PR_Swap_AMS_DUT.AmsIndex;

                                    Step1Validation(amsList, p, PR_Swap_AMS_DUT, stAMSIndex, lstPDPowerModes[p].Value);

                                    // The first element of the AMS is the PR_Swap itself; its
                                    // ObtainedPDMsgIndex is a position in the whole captured
                                    // message list, used both to fetch the message and as the
                                    // index recorded in the request element.
                                    int PR_Swap_AMS_DUT_index = PR_Swap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage pr_swap = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(PR_Swap_AMS_DUT_index);

                                    if (pr_swap != null)
                                    {
                                        bool isAny = false;
                                        // The power role in the PR_Swap message decides which
                                        // request element is used, and the index is recorded only
                                        // when the VIF field for that role is Yes, so a swap sent
                                        // in a role the VIF declares No is not recorded.
                                        if (pr_swap.msgPwrRole == Port_Power_Role.Source && prs_SRC == Status.Yes)
                                        {
                                            isAny = true;
                                            reqPR_Swap_SRC.AddMessageInd(PR_Swap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                        }
                                        if (pr_swap.msgPwrRole == Port_Power_Role.Sink && prs_SNK == Status.Yes)
                                        {
                                            isAny = true;
                                            reqPR_Swap_SNK.AddMessageInd(PR_Swap_AMS_DUT.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                        }
                                    }
                                    else
                                    {
                                        // A found AMS whose PR_Swap message cannot be fetched
                                        // fails the overall result.
                                        ValidationResult.UpdateTestResult(TestResult.Fail);
                                        ValidationResult.UpdateTestDesc("DUT PR_Swap is missing", -1);
                                    }
                                }
                                else
                                {
                                    // No further swap lies in this mode's range, so the search
                                    // moves on to the next mode.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Index 0 stands in for the missing range so the description is
                            // reported; a non-empty BefBU also makes Assertion 1 fail.
                            BefBU.AddMessageInd(0);
                            BefBU.AddErrorDescription("Message sequence is missing");
                        }
                    }
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Here i is the PD mode index, not an AMS index. The swap AMS is passed with both timing
        /// elements so the helper can add the indices of any timing violations to them.
        /// </summary>
        void Step1Validation(List<AtomicMessageSequence> amsList, int i, AtomicMessageSequence PR_Swap_AMS_DUT, int stAMSIndex, PDModeDetails det)
        {
            try
            {
                m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, PR_Swap_AMS_DUT, BefBU, InNonInterruptible, stAMSIndex, det);
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Fails the overall result with a reason when the VIF is not loaded or either request
        /// field is absent; bProceed then stays false and Validate skips the trace scan.
        /// </summary>
        void VIFFieldsCheck(ref bool bProceed, ref Status? prs_SRC, ref Status? prs_SNK)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    prs_SRC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Requests_PR_Swap_As_Src);
                    prs_SNK = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Requests_PR_Swap_As_Snk);

                    if (prs_SRC == null || prs_SNK==null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF field for Requests_PR_Swap_As_Src/Requests_PR_Swap_As_Snk is missing", -1);
                    }
                    else
                    {
                        bProceed = true;
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(TestResult.Fail);
                    // The ?? "" gives an empty description when the shared VIF-missing text is
                    // null.
                    ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc ?? "", -1);
                }
            }
            catch(Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
        #endregion

        #region - Update Description and InitTest and AddTesttoMain -
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // All four empty means no swap was recorded and no timing issue was found, so
                // there is nothing to judge and every assertion is NA.
                if (BefBU.MsgInd.Count == 0 && InNonInterruptible.MsgInd.Count == 0 && reqPR_Swap_SNK.MsgInd.Count == 0 && reqPR_Swap_SRC.MsgInd.Count == 0)
                {
                    Assertion_1.UpdateTestResult(TestResult.NA);
                    Assertion_2.UpdateTestResult(TestResult.NA);
                    Assertion_3.UpdateTestResult(TestResult.NA);
                }
                else
                {
                    // Assertion 1 fails when either timing element holds a message, because any
                    // recorded index there is a timing violation.
                    if (BefBU.MsgInd.Count > 0 || InNonInterruptible.MsgInd.Count > 0)
                    {
                        Assertion_1.UpdateTestResult(TestResult.Fail);
                    }
                    else
                        Assertion_1.UpdateTestResult(TestResult.NA);

                    // Passes only when at least one sink-role swap was recorded: with one
                    // sink-role swap and none as source, Assertion 3 passes and Assertion 2 stays
                    // NA.
                    if (reqPR_Swap_SNK.MsgInd.Count > 0)
                    {
                        Assertion_3.UpdateTestResult(TestResult.Pass);
                    }
                    else
                        Assertion_3.UpdateTestResult(TestResult.NA);

                    if (reqPR_Swap_SRC.MsgInd.Count > 0)
                    {
                        Assertion_2.UpdateTestResult(TestResult.Pass);
                    }
                    else
                        Assertion_2.UpdateTestResult(TestResult.NA);
                    
                }

                // Both timing elements feed Assertion 1, so its packets and descriptions may come
                // from either.
                MapPDPacketandErrorDescToTestResult(Assertion_1, BefBU);
                MapPDPacketandErrorDescToTestResult(Assertion_1, InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(Assertion_2, reqPR_Swap_SRC);
                MapPDPacketandErrorDescToTestResult(Assertion_3, reqPR_Swap_SNK);
            }
            catch (Exception Ex) { PDValidationHelper.LogExceptionIntoDebugLogger(Ex); }
        }

        public override void InitTestRes()
        {
            try
            {
                // Every field used by Validate, UpdateCommonTestDesc and AddTesttoMain is created
                // here; before this call they are null, and those methods would throw inside their
                // try blocks, where the exception is only logged.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.PR_Swap_Check);
                ValidationResult = new PDTestResult(CommonValTypeEn.PR_Swap_Check.DeclaredName(), "");
                Assertion_1 = new PDTestResult("PR_Swap valid condition check", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.5#1";
                Assertion_2 = new PDTestResult("PR_Swap init and VIF field value comparison", "");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.5#2";
                // Assertions 2 and 3 share a title and are told apart only by their assertion IDs.
                Assertion_3 = new PDTestResult("PR_Swap init and VIF field value comparison", "");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.5#3";
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.PD_1_1BUCanBefore_MsgCollision);
                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.PD_1_2_1InInterruptiblePeriod);
                reqPR_Swap_SRC = new PD_Error_Element("Requests PR_Swap as source");
                reqPR_Swap_SRC.UpdateDescriptionID(CommonProcedure_PD_Error.PR_Swap_Reqeusts_As_Source);
                reqPR_Swap_SNK = new PD_Error_Element("Requests PR_Swap as sink");
                reqPR_Swap_SNK.UpdateDescriptionID(CommonProcedure_PD_Error.PR_Swap_Reqeusts_As_Sink);
            }
            catch (Exception Ex) { PDValidationHelper.LogExceptionIntoDebugLogger(Ex); }
        }

        public override void AddTesttoMain()
        {
            try
            {
                // Registers the four elements under the PR_Swap check and nests the three
                // assertions in ValidationResult, so the verdicts set by UpdateCommonTestDesc
                // reach the overall result.
                ObjErrResults_EleLst.AddCommChkElement(BefBU);
                ObjErrResults_EleLst.AddCommChkElement(InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(reqPR_Swap_SRC);
                ObjErrResults_EleLst.AddCommChkElement(reqPR_Swap_SNK);
                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
                ValidationResult.AddTest(Assertion_3);
            }
            catch (Exception Ex) { PDValidationHelper.LogExceptionIntoDebugLogger(Ex); }
        }
        #endregion
    }
}
