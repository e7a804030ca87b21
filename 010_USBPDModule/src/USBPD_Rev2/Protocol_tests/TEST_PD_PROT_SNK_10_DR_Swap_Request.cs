/*
 * Checks how a sink under test answers DR_Swap requests from the tester, and grades each answer
 * against the DR-swap capabilities its VIF declares. On the non-firmware path, Configure builds
 * message groups that queue one DR_Swap in MessageGroup_Before_BU and expect two DR_Swap exchanges
 * in MessageGroup_AfterPDC. Validate grades only when IsFWImple is set: PreVal registers step IDs,
 * then ValidationChanges_FirmwareConfig loads the two VIF fields and walks each supported PD mode.
 * For each mode it finds the first and second DR_Swap sequences and grades each through
 * ValidateDRSwap_Dfp_Ufp and its Wait, Accept, Reject and Not_Supported helpers.
 */
using System;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2.Protocol_tests;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_SNK_10_DR_Swap_Request : USBPD_2_TestCase
    {
        /// <summary>
        /// Filled from the VIF at the start of ValidationChanges_FirmwareConfig and read by all the
        /// grading helpers, so they hold meaningful values only after that load; a missing VIF
        /// value becomes Status.NA.
        /// </summary>
        private Status drSwapDFPSupp;
        private Status drSwapUFPSupp;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }


        /// <summary>
        /// Sets the configured DR_Swap response to DFP and the PD version to PD2, and caches
        /// whether the host's current test runs the firmware implementation; that flag picks the
        /// paths in Configure and Validate.
        /// </summary>
        public TEST_PD_PROT_SNK_10_DR_Swap_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_ObjConfHelp.m_DR_Swap_Resp = DR_SWAP_ENUM.DFP;
            m_SupportedPDVersion = SupportedPDMode.PD2;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool PreConfigure()
        {
            bool ret = false;
            try
            {
                // Sets the DR_Swap response again just before base.PreConfigure, so the base setup
                // sees DFP even if the field changed after construction.
                m_ObjConfHelp.m_DR_Swap_Resp = DR_SWAP_ENUM.DFP;
                ret = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }

        public override bool Configure()
        {
            bool ret = false;
            try
            {
                // With the firmware implementation the base configuration is enough; otherwise the
                // custom message groups and the zeroed tester fields must be in place before
                // base.Configure runs.
                if (IsFWImple)
                {
                    ret = base.Configure();
                }
                else
                {
                    ConstructAfterPDCMessageGroup();
                    // All three tester-field values are zero here.
                    TesterFields_Validation tstrFields = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstrFields);

                    ret = base.Configure();
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }
        /// <summary>
        /// Always returns true; exceptions are not caught here, so a failure propagates to
        /// Configure, which logs it and returns false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp grpAfterPDC = new FwMsgGrp();

            grpAfterPDC.cfgType = FwMsgCfgType.RX_SOP;
            // Tester communication stays off while SendDRSwap fills m_databuffer_PDC, and is
            // switched back on only after both groups are stored.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgGrp msgGrp = m_ObjConfHelp.MessageGroup_Before_BU;
            FwMsgCfg drSwapMsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            drSwapMsg.TxTimer = 5;
            // The header and payload produced by this call are copied from m_databuffer_PDC into
            // drSwapMsg on the next line, so the two calls must stay in this order.
            m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.DFP);
            drSwapMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(drSwapMsg);
            // This message config expects a DR_SWAP on SOP, and RxExpTimer is then set to 1000.
            FwMsgCfg Msg_DR_Swap = m_ObjConfHelp.ConfigurePDMessages(MsgType.DR_SWAP, 2, 0, false, new List<uint>(), true, true, SOP_TYPE.SOP);
            Msg_DR_Swap.RxExpTimer = 1000;
            // The same FwMsgCfg object is added twice, so both entries share one configuration; a
            // change to one entry changes the other.
            grpAfterPDC.msgList.Add(Msg_DR_Swap);
            grpAfterPDC.msgList.Add(Msg_DR_Swap);

            m_ObjConfHelp.MessageGroup_AfterPDC = grpAfterPDC;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return true;
        }
        /// <summary>
        /// Returns early when Check_PC_CP_Assertion reports true. When IsFWImple is false, the
        /// result carries no per-mode subtests.
        /// </summary>
        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult result = new PDTestResult("DR_Swap Request Check", "");
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(result))
            {
                return result;
            }
            try
            {
                if (IsFWImple)
                {
                    PreVal();
                    ValidationChanges_FirmwareConfig(result);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds one subtest per supported PD mode and adds it to testResult; each subtest holds
        /// the #1 and #2 checks, unless the first DR_Swap sequence is missing, in which case only a
        /// failure is recorded.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // These two reads must come before the loop, because every grading helper below
                // reads drSwapDFPSupp and drSwapUFPSupp.
                drSwapDFPSupp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Drsw_Capablity_dfp) ?? Status.NA;
                drSwapUFPSupp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Drsw_Capablity_ufp) ?? Status.NA;
                List<AtomicMessageSequence> ams_List_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> PdmodesPlus = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // The list position is the mode index passed to the index helpers, so the
                // dictionary order decides which message range each mode gets.
                for (int index = 0; index < PdmodesPlus.Count; index++)
                {
                    PD_Spec_Revision rev = PdmodesPlus[index].Value.rev;

                    List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // The AMS start and stop indices bound the sequences for this mode, and
                    // AMSSpIndex is later passed on as the stop index for the Wait check.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out int AMSStIndex, out int AMSSpIndex, ams_List_PortA);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out int AssertStIndex, out int AssertSpIndex, totalmsgList);
                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(totalmsgList, AssertStIndex, AssertSpIndex, ams_List_PortA, AMSStIndex, AMSSpIndex);

                    PDTestResult testResult_currentmode = new PDTestResult("PD2 and PD3 Mode", "")
                    {
                        TestName = PdmodesPlus[index].Value.TestConditionName
                    };
                    // Iteration 1 asks FindAMSForCheckID for the first DR_Swap sequence within
                    // this mode's range; iteration 2, further down, asks for the second.
                    int IterationForCheck = 1;
                    AtomicMessageSequence drSwap_AMS = m_ObjPD2Helper.FindAMSForCheckID(testResult_currentmode, IterationForCheck, currentIterationDetails, out AssertStIndex, out AssertSpIndex, AMSName.DR_Swap);

                    PDTestResult PDTestResult1 = new PDTestResult("First DR_Swap response check", "TEST.PD.PROT.SNK.10#1");
                    PDTestResult PDTestResult2 = new PDTestResult("Second DR_Swap response check", "TEST.PD.PROT.SNK.10#2");
                    // With no first sequence, only the mode-level failure is recorded;
                    // PDTestResult1 and PDTestResult2 are never added.
                    if (drSwap_AMS == null)
                    {
                        testResult_currentmode.UpdateTestResult(TestResult.Failure);
                        testResult_currentmode.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.DR_SWAP.DeclaredName()} after {AMSName.Message_Timeout.DeclaredName()}", -1, false);
                    }
                    else
                    {
                        // Selector 1 grades the first swap against the DFP capability field.
                        bool proceed = ValidateDRSwap_Dfp_Ufp(1, drSwap_AMS, PDTestResult1, currentIterationDetails, rev, AMSSpIndex);

                        if (!proceed)
                        {
                            PDTestResult2.UpdateTestDesc($"First {AMSName.DR_Swap.DeclaredName()} sequence is not successful", -1, false);
                            PDTestResult2.UpdateTestResult(TestResult.NotComplete);
                        }
                        else
                        {
                            // A second swap is attempted only when the DFP capability is Enable.
                            // For example, a Reject with DFP Disable still returns proceed true,
                            // but the second check is then marked NotComplete with the VIF value.
                            if (this.drSwapDFPSupp == Status.Enable)
                            {
                                IterationForCheck = 2;
                                AtomicMessageSequence drSwap_AMS1 = m_ObjPD2Helper.FindAMSForCheckID(PDTestResult2, IterationForCheck, currentIterationDetails, out AssertSpIndex, out AssertStIndex, AMSName.DR_Swap);
                                if (drSwap_AMS1 != null)
                                {
                                    // Selector 2 grades the second swap against the UFP capability
                                    // field, and its proceed value is not used.
                                    ValidateDRSwap_Dfp_Ufp(2, drSwap_AMS1, PDTestResult2, currentIterationDetails, rev, AMSSpIndex);
                                }
                                else
                                {
                                    PDTestResult2.UpdateTestResult(TestResult.Failure);
                                    PDTestResult2.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate second {MsgType.DR_SWAP.DeclaredName()}.", -1, false);
                                }
                            }
                            else
                            {
                                PDTestResult2.UpdateTestResult(TestResult.NotComplete);
                                PDTestResult2.UpdateTestDesc($"VIF field {USB_PD_Module_C2_Enums.Drsw_Capablity_dfp.DeclaredName()} set to {this.drSwapDFPSupp.DeclaredName()}", -1, false);
                            }
                        }
                        // Both subresults are added whether they passed, failed or were marked
                        // NotComplete.
                        m_ObjPD2Helper.AddTestResult(testResult_currentmode, PDTestResult1);
                        m_ObjPD2Helper.AddTestResult(testResult_currentmode, PDTestResult2);
                    }

                    testResult.AddTest(testResult_currentmode);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers step IDs "1,2" for every PD mode key; if an Add throws, the exception is
        /// logged and the remaining keys are not registered.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one DR_Swap exchange and returns whether the next check may run. proceed starts
        /// as true and is changed only by the Accept, Reject and Not_Supported helpers, so a lost,
        /// ignored or unexpected response still returns true.
        /// </summary>
        private bool ValidateDRSwap_Dfp_Ufp(int Dfp1_Ufp2, AtomicMessageSequence drSwap_AMS, PDTestResult result, CurrentIterationDetails currentIterationDetails, PD_Spec_Revision rev, int iSpIndex)
        {
            bool proceed = true;
            try
            {
                // Any selector other than 1 picks the UFP field.
                Status dr_DFP_Ufp = Dfp1_Ufp2 == 1 ? drSwapDFPSupp : drSwapUFPSupp;

                // The expected message is a DR_SWAP on SOP with MsgTypeSec.Wait, and element 0 of
                // the sequence is checked against it.
                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.DR_SWAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Wait);
                int Index = 0;
                bool RX_SOP_Present = m_ObjPD2Helper.IsAMSElementPresentCheck(drSwap_AMS, Index, result, validateMsgSeq, out PDMessage respEle);

                if (RX_SOP_Present && respEle != null)
                {
                    // The search starts one message after the DR_Swap, so the request itself is
                    // never taken as its own response.
                    PDMessage respMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(currentIterationDetails.msgList, respEle.ActualGlobalIndex + 1,
                                                                              validateMsgSeq, out int uutRespCnt, true, true, false);

                    if (respMsg != null)
                    {
                        // When the UUT answered with Wait, respMsg may be replaced here by the
                        // later response that the helper finds.
                        bool isRespLost = ValidateWaitMessage(result, drSwap_AMS, currentIterationDetails, iSpIndex, ref respMsg);

                        if (!isRespLost)
                        {
                            // Accept and Reject are graded against the VIF field chosen by the
                            // selector, while Not_Supported is graded against the PD revision.
                            switch (respMsg.msgType)
                            {
                                case MsgType.ACCEPT:
                                    ValidateAcceptMessage(result, respMsg, ref proceed, dr_DFP_Ufp, Dfp1_Ufp2);
                                    break;
                                case MsgType.REJECT:
                                    ValidateRejectMessage(result, respMsg, ref proceed, dr_DFP_Ufp, Dfp1_Ufp2);
                                    break;
                                case MsgType.NOT_SUPPORTED:
                                    ValidateNot_Supported_Message(result, respMsg, ref proceed, rev);
                                    break;
                                // Any other message type is recorded as NotTested, and proceed
                                // keeps its current value.
                                default:
                                    result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {respMsg.msgType.DeclaredName()} message for {MsgType.DR_SWAP.DeclaredName()}");
                                    result.UpdateTestResult(TestResult.NotTested);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // No response was found after the DR_Swap, so the check is NotTested, and
                        // the description lists both VIF fields.
                        result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} ignored {MsgType.DR_SWAP.DeclaredName()} message at protocol index {respEle.ActualGlobalIndex}, In VIF {USB_PD_Module_C2_Enums.Drsw_Capablity_ufp.DeclaredName()} field updated as {drSwapUFPSupp.DeclaredName()} and {USB_PD_Module_C2_Enums.Drsw_Capablity_dfp.DeclaredName()} field updated as {drSwapDFPSupp.DeclaredName()}.");
                        result.UpdateTestResult(TestResult.NotTested);
                    }
                }
                else if (!RX_SOP_Present && respEle == null)
                {
                    result.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.DR_SWAP.DeclaredName()} message.");
                    result.UpdateTestResult(TestResult.Failure);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return proceed;
        }

        /// <summary>
        /// Returns true only when the tester resent DR_Swap more than nCtsWaitCount times. When the
        /// helper finds no response without a loss, the result is marked NotTested, but false is
        /// returned, so the caller still classifies the original respMsg and may overwrite that
        /// verdict.
        /// </summary>
        private bool ValidateWaitMessage(PDTestResult result, AtomicMessageSequence drSwap_AMS, CurrentIterationDetails currentIterationDetails, int iSpIndex, ref PDMessage respMsg)
        {
            bool isRespLost = false;

            try
            {
                AMSName amsName = AMSName.DR_Swap;
                // Searches between the sequence's AmsIndex and iSpIndex for the response that
                // follows any Wait retries.
                PDMessage waitRespEle = m_ObjPD2Helper.ValidateWaitMessage(currentIterationDetails.msgList, drSwap_AMS.AmsIndex, iSpIndex, amsName, ref isRespLost, true, 1);
                if (waitRespEle != null && !isRespLost)
                {
                    respMsg = waitRespEle;
                }
                else if (isRespLost)
                {
                    result.UpdateTestResult(TestResult.NotTested);
                    result.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} resent {MsgType.DR_SWAP.DeclaredName()} more than {PDSpecLimits.nCtsWaitCount} times.");
                }
                else
                {
                    result.UpdateTestResult(TestResult.NotTested);
                    result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond to {MsgType.DR_SWAP.DeclaredName()} message.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return isRespLost;
        }

        /// <summary>
        /// Acceptance passes only when the selected VIF field is Enable; Disable or NA gives
        /// NotTested and stops the next check.
        /// </summary>
        private void ValidateAcceptMessage(PDTestResult result, PDMessage respMsg, ref bool proceed, Status dr_DFP_Ufp, int Dfp1_Ufp2)
        {
            try
            {
                string description = $"{OriginType.UUT.DeclaredName()} sent {respMsg.msgType.DeclaredName()} for {MsgType.DR_SWAP.DeclaredName()}" +
                                     $" message at protocol index {respMsg.ActualGlobalIndex}." +
                                     $"In VIF {(((Dfp1_Ufp2 == 1) ? USB_PD_Module_C2_Enums.Drsw_Capablity_dfp : USB_PD_Module_C2_Enums.Drsw_Capablity_ufp).DeclaredName())} = [{dr_DFP_Ufp.DeclaredName()}].";
                proceed = (dr_DFP_Ufp == Status.Enable);

                result.UpdateTestDesc(description);
                result.UpdateTestResult(proceed ? TestResult.Success : TestResult.NotTested);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateRejectMessage(PDTestResult result, PDMessage respMsg, ref bool proceed, Status dr_DFP_Ufp, int Dfp1_Ufp2)
        {
            try
            {
                string description = $"{OriginType.UUT.DeclaredName()} sent {respMsg.msgType.DeclaredName()} for {MsgType.DR_SWAP.DeclaredName()}" +
                                                             $" message at protocol index {respMsg.ActualGlobalIndex}. " +
                                                             $"In VIF {(((Dfp1_Ufp2 == 1) ? USB_PD_Module_C2_Enums.Drsw_Capablity_dfp : USB_PD_Module_C2_Enums.Drsw_Capablity_ufp).DeclaredName())} = [{dr_DFP_Ufp.DeclaredName()}].";
                // A rejection passes only when the selected field is Disable; for example, Enable
                // or NA gives NotTested with proceed false.
                proceed = (dr_DFP_Ufp == Status.Disable);

                result.UpdateTestResult(proceed ? TestResult.Success : TestResult.NotTested);
                result.UpdateTestDesc(description);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Always sets proceed to false, so no further swap is checked after a Not_Supported
        /// answer.
        /// </summary>
        private void ValidateNot_Supported_Message(PDTestResult result, PDMessage respMsg, ref bool proceed, PD_Spec_Revision rev)
        {
            try
            {
                proceed = false;
                // Not_Supported is graded only in revision 3, and any other revision records
                // NotTested.
                if (rev == PD_Spec_Revision.REV3)
                {
                    string description = $"{OriginType.UUT.DeclaredName()} sent {respMsg.msgType.DeclaredName()} for {MsgType.DR_SWAP.DeclaredName()} message at protocol index {respMsg.ActualGlobalIndex}." +
                                                                        $" In VIF {USB_PD_Module_C2_Enums.Drsw_Capablity_dfp.DeclaredName()} = [{drSwapDFPSupp.DeclaredName()}] and {USB_PD_Module_C2_Enums.Drsw_Capablity_ufp.DeclaredName()} = [{drSwapUFPSupp.DeclaredName()}]";

                    // The answer passes only if neither VIF field is Enable; for example, DFP NA
                    // with UFP Disable succeeds, while DFP Enable gives NotTested.
                    bool checkVIF = drSwapDFPSupp.Equals(Status.Enable) || drSwapUFPSupp.Equals(Status.Enable);

                    result.UpdateTestDesc(description);
                    result.UpdateTestResult(checkVIF ? TestResult.NotTested : TestResult.Success);
                }
                else
                {
                    result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {respMsg.msgType.DeclaredName()} message for {MsgType.DR_SWAP.DeclaredName()} in {rev.DeclaredName()}");
                    result.UpdateTestResult(TestResult.NotTested);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
