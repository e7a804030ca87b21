/*
 * Runs a Power Delivery protocol check in which the tester sends an FR_Swap control message to a
 * source device with no Fast Role Swap signal before it, then grades the device's reply. Configure
 * branches on the firmware-implementation flag: without firmware, it builds the after-contract
 * message group itself. Validate registers an ignore rule, runs the base validation and returns
 * early if an assertion check reports a result. Otherwise it hands off to one of two checkers:
 * ValidateFRSwap scans the raw port A message list, while the firmware path locates the exchange
 * through atomic message sequences bounded per supported mode. Both checkers apply the same
 * decision on the VIF FR_Swap field and the DUT type, and record their outcome through
 * AddTestResult.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// FR_SWAP Without Signaling (Source)
    /// Checks the DUT response to an FR_Swap message sent without any FRSwap signalling
    /// </summary>
    class TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling : USBPD_2_TestCase
    {
        /// <summary>
        /// The constructor fixes this to PD3_0, which matches the revision value 2 written into the
        /// FR_Swap header in ConstructAfterPDCMessageGroup.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            // The flag is captured once at construction. Configure and Validate both branch on it,
            // so one instance always pairs the matching configuration path with the matching
            // validation path.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Configures the tester. Without firmware implementation it also
        /// constructs the FR_Swap message group sent after the PD contract.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                // bStatus is set before base.Configure runs, so this path returns true whatever
                // base.Configure returns and even if it throws, because the catch block keeps the
                // value.
                if (IsFWImple)
                {
                    bStatus = true;
                    base.Configure();
                }
                else
                {
                    // The FR_Swap entry is added to MessageGroup_AfterPDC before base.Configure
                    // runs. If building the group throws, base.Configure is skipped and the method
                    // returns false.
                    ConstructAfterPDCMessageGroup();
                    bStatus = base.Configure();
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the caller only sees the bStatus value
                // reached before the failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Constructs for FR Swap signal detection
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            try
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp msgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true);
                // Specification revision 2 (PD 3.0) and no data objects: FR_Swap goes out as a bare
                // control message with no Fast Role Swap signal before it.
                msgCfg.UpdateHeader(MsgType.FR_Swap, 2, 0, false);
                // After this point the after-contract group carries the FR_Swap built above.
                // Tester communication is disabled both before and after the group is touched.
                msgGroup.msgList.Add(msgCfg);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The method returns true even when an exception was logged, so the return value
            // cannot signal a failed build.
            return true;
        }

        /// <summary>
        /// TEST.PD.PROT.SRC3.12.1
        /// TEST.PD.PROT.SRC3.12.2
        /// </summary>
        public override PDTestResult Validate()
        {
            // This is the parent result. Each checker attaches its sub-results here, and it is
            // what the caller receives on every exit path.
            PDTestResult revTestResult = new PDTestResult("Validate FR Swap without signaling", "");
            try
            {
                // PreVal must run before base.Validate, so that the step condition for each mode
                // is registered before the common validation reads them.
                if (IsFWImple)
                    PreVal();

                // The ignore entry centred on Soft_Reset within the Rx_Supported_Message sequence
                // is added before base.Validate, so it is already in IgnoreList when the common
                // validation runs.
                var lstIgnch = new ComValIgnMod(-1, true, CommonValTypeEn.CommonVal, false, null, false, AMSName.Rx_Supported_Message,
                                                MsgType.Soft_Reset, VDM_CMD.Exit_Mode, VDM_CMD_Type.Reserved);
                m_ObjPD2Helper.IgnoreList.Add(lstIgnch);

                base.Validate();

                // When the assertion check reports true, the parent result is returned at once.
                // Neither FR_Swap checker runs, and any sub-results come only from that check.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(revTestResult))
                {
                    return revTestResult;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(revTestResult);
                }
                else
                {
                    ValidateFRSwap(revTestResult);
                }

            }
            catch (Exception ex)
            {
                // Anything thrown by the helpers is logged here. The parent result is still
                // returned with whatever sub-results were attached before the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return revTestResult;
        }

        /// <summary>
        /// Checks the specific fw implementation
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The mode dictionary is turned into a list so each entry gets a positional index
                // i. That index is what GetAMSStSpInd and GetAssertionPacketStSpInd take to pick
                // the mode's bounds.
                List<KeyValuePair<int, PDModeDetails>> lstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                for (int i = 0; i < lstPDModes.Count; i++)
                {
                    PDTestResult revTestResult = new PDTestResult("PD3 Mode", "");
                    revTestResult.TestName = lstPDModes[i].Value.TestConditionName;

                    // Only the first mode, at index 0, runs the FR_Swap check. Later modes are
                    // attached with just their test condition name and whatever state their fresh
                    // result starts with.
                    if (i == 0)
                    {
                        ValidateFRSwapFwCfg(revTestResult, i);
                    }
                    // Mode results are attached directly with AddTest, so unlike AddTestResult no
                    // RedoTest filtering applies at this level.
                    baseTestResult.AddTest(revTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// update conditions
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Every mode key in DictPDModeIndex is mapped to the same step ID "1".
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// TEST.PD.PROT.SRC3.12.1
        /// </summary>
        private void ValidateFRSwap(PDTestResult revTestResult)
        {
            try
            {
                // The check ID TEST.PD.PROT.SRC3.12#1 is shared with the firmware path, so both
                // paths report under the same identifier.
                PDTestResult PDTestResult1 = new PDTestResult("FR_Swap response check", "TEST.PD.PROT.SRC3.12#1");
                ValidateMsgSeq frSwapMsgResp = new ValidateMsgSeq(
                    MsgType.FR_Swap,
                    true,
                    SOP_TYPE.SOP,
                    MsgTypeSec.MsgType_Control);
                // This finds the tester's FR_Swap on SOP in port A's full message list. If none is
                // found, the method reports Error below rather than Fail.
                PDMessage frSwapTxReqMsg = m_ObjPD2Helper.GetPDMsgFromList(
                    m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, frSwapMsgResp);
                int revFrPrevMsgIndex = 0;
                // The reply search starts at the FR_Swap's global index plus one, so the FR_Swap
                // itself cannot be matched as its own reply. The null guard keeps the index lookup
                // from running when no FR_Swap was found.
                PDMessage revFrPrevMsg = frSwapTxReqMsg != null ? m_ObjPD2Helper.GetPDMsgResponseFromList(
                    m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, (frSwapTxReqMsg.ActualGlobalIndex + 1),
                    frSwapMsgResp, out revFrPrevMsgIndex, true) : null;
                if (frSwapTxReqMsg != null)
                {
                    if (revFrPrevMsg != null)
                    {
                        // The VIF field is read as a nullable value, which gives three outcomes.
                        // When it is absent or Not_Supported, the DUT must answer Not_Supported.
                        // For any other value, a DUT that is not a Provider must answer Hard_Reset
                        // within the time limit.
                        FRSwap? frSwapReqdType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE);
                        if (!frSwapReqdType.HasValue)
                        {
                            if (revFrPrevMsg.msgType == MsgType.Not_Supported)
                            {
                                PDTestResult1.UpdateTestResult(TestResult.Pass);
                                PDTestResult1.UpdateTestDesc(string.Format("DUT respond {0} to {1} message", revFrPrevMsg.msgType.DeclaredName(), frSwapTxReqMsg.msgType.DeclaredName()));
                            }
                            else
                            {
                                PDTestResult1.UpdateTestResult(TestResult.Fail);
                                PDTestResult1.UpdateTestDesc("DUT failed to send Not_Supported message, " + USB_PD_Module_C2_Enums.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE.DeclaredName() + " field is missing in VIF");
                            }
                        }
                        else
                        {
                            if (frSwapReqdType.Value == FRSwap.Not_Supported)
                            {
                                if (revFrPrevMsg.msgType == MsgType.Not_Supported)
                                {
                                    PDTestResult1.UpdateTestResult(TestResult.Pass);
                                    PDTestResult1.UpdateTestDesc(string.Format("DUT respond {0} to {1} message", revFrPrevMsg.msgType.DeclaredName(), frSwapTxReqMsg.msgType.DeclaredName()));
                                }
                                else
                                {
                                    PDTestResult1.UpdateTestResult(TestResult.Fail);
                                    PDTestResult1.UpdateTestDesc("DUT failed to send Not_Supported message, VI file FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as zero");
                                }
                            }
                            else
                            {
                                // A DUT typed as Provider fails outright in this branch, before
                                // its reply is even examined.
                                if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Provider)
                                {
                                    if (revFrPrevMsg.msgType == MsgType.Hard_Reset)
                                    {
                                        // The GoodCRC for the FR_Swap is searched from the
                                        // FR_Swap's global index. Its stop time marks the start of
                                        // the window that the Hard_Reset must fall within.
                                        PDMessage GoodCRCMsg = PDStateMachine.VerifyGoodCRCresponse(
                                            m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                            MsgType.FR_Swap,
                                            frSwapTxReqMsg.ActualGlobalIndex,
                                            true, out _, out _);
                                        if (GoodCRCMsg != null)
                                        {
                                            // Passes only when the span from the GoodCRC's stop
                                            // time to the Hard_Reset's start time is under 0.015;
                                            // the failure text calls this limit tProtErrHardReset.
                                            // For example, a GoodCRC ending at 1.200 and a
                                            // Hard_Reset starting at 1.210 give 0.010 and pass.
                                            if ((revFrPrevMsg.dStartTime - GoodCRCMsg.dStopTime) < PDSpecLimits.tProtErrHardResetInSec)
                                            {
                                                PDTestResult1.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                PDTestResult1.UpdateTestResult(TestResult.Fail);
                                                PDTestResult1.UpdateTestDesc("Time Delay Exceeds tProtErrHardReset Max time.");
                                            }
                                        }
                                        else
                                        {
                                            PDTestResult1.UpdateTestResult(TestResult.Fail);
                                            PDTestResult1.UpdateTestDesc("DUT failed to send GoodCRC for FR Swap message");
                                        }
                                    }
                                    else
                                    {
                                        PDTestResult1.UpdateTestResult(TestResult.Fail);
                                        PDTestResult1.UpdateTestDesc("DUT failed to send Hardreset, in VI file FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as non-zero");
                                    }
                                }
                                else
                                {
                                    PDTestResult1.UpdateTestResult(TestResult.Fail);
                                    PDTestResult1.UpdateTestDesc("Test failed since PD_PORT_TYPE field in VIF was set to Provider Only.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // The FR_Swap was seen but nothing followed it that matched as a reply, so
                        // the DUT fails.
                        PDTestResult1.UpdateTestResult(TestResult.Fail);
                        PDTestResult1.UpdateTestDesc(string.Format("DUT failed to respond {0} message", frSwapTxReqMsg.msgType.DeclaredName()));
                    }
                }
                else
                {
                    // Error rather than Fail is used because the missing message is the tester's
                    // own transmission, not the DUT's.
                    PDTestResult1.UpdateTestResult(TestResult.Error);
                    PDTestResult1.UpdateTestDesc("Tester failed to send FR-SWAP message. Verify the test setup and rerun the test");
                }

                // The sub-result is attached unless it ended as RedoTest; see AddTestResult.
                AddTestResult(revTestResult, PDTestResult1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// TEST.PD.PROT.SRC3.12.1
        /// </summary>
        private void ValidateFRSwapFwCfg(PDTestResult revTestResult, int i)
        {
            try
            {
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> lstPDMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int StAMsInex = -1;
                int SpAMsIndex = -1;
                // These are the first and last sequence indexes for mode i in port A's sequence
                // list. They bound every sequence search made through ciDet below.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out StAMsInex, out SpAMsIndex, lstAMS);

                // These are the first and last packet indexes for mode i in the full message list.
                // ciDet bundles them with the sequence bounds, so later lookups stay inside this
                // mode's part of the capture.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int StPack, out int EndPack, lstPDMessages);
                CurrentIterationDetails ciDet = new CurrentIterationDetails(
                    PDMsgList: lstPDMessages,
                    StMsgList: StPack,
                    SpMsgList: EndPack,
                    AMSList: lstAMS,
                    StAmsList: StAMsInex,
                    SpAmsList: SpAMsIndex);



                PDTestResult PDTestResult1 = new PDTestResult("FR_Swap response check", "TEST.PD.PROT.SRC3.12#1");
                //Fr_Swap_Received  ::- 1
                int AMSType = 1;
                int FoundIndex = 0; int EndIndex = 0;
                // This looks for an Rx_FRSwap_Received sequence inside this mode's bounds and
                // returns null when none is found.
                AtomicMessageSequence AMS1 = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, AMSType, ciDet, out FoundIndex, out EndIndex, AMSName.Rx_FRSwap_Received);


                // When no sequence is found, PDTestResult1 keeps the state its constructor gave it
                // and is still passed to AddTestResult at the end.
                if (AMS1 != null)
                {
                    // Element 0 of the matched sequence is the tester's FR_Swap.
                    // ObtainedPDMsgIndex is its position in the full message list, which
                    // GetMessageFromTotallist resolves back to the message.
                    int index = AMS1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage txFrSwapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                    PDMessage revFrPreviousMsg = null;

                    // If the sequence holds a second element, that element is taken as the DUT's
                    // reply. Otherwise the reply is taken from the next Rx_Supported_Message
                    // sequence between AMS1's index and the mode's stop bound.
                    if (AMS1.ExpAMS.AmsElement.Count > 1)
                    {
                        int index1 = AMS1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        revFrPreviousMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index1);
                    }
                    else
                    {
                        var pAMSParams = new GetDesiredAMS_Param(AMS1.AmsIndex, ciDet.iSPAmsList, AMSName.Rx_Supported_Message, SOP_TYPE.SOP_None, ignoreAMSElementVal_ca: false);
                        var newams = m_ObjPD2Helper.GetDesiredAMS(pAMSParams);

                        if (newams != null)
                        {
                            int index2 = newams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            revFrPreviousMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index2);
                        }
                    }


                    if (txFrSwapMsg != null)
                    {
                        if (revFrPreviousMsg != null)
                        {
                            // From here on, the VIF-driven decision matches ValidateFRSwap. Only
                            // the firmware path adds the ignore entry for the Hard_Reset reply.
                            FRSwap? frSwapReqdType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE);
                            if (!frSwapReqdType.HasValue)
                            {
                                if (revFrPreviousMsg.msgType == MsgType.Not_Supported)
                                {
                                    PDTestResult1.UpdateTestResult(TestResult.Pass);
                                    PDTestResult1.UpdateTestDesc(string.Format("DUT respond {0} to {1} message",
                                        revFrPreviousMsg.msgType.DeclaredName(), txFrSwapMsg.msgType.DeclaredName()));
                                }
                                else
                                {
                                    PDTestResult1.UpdateTestResult(TestResult.Fail);
                                    PDTestResult1.UpdateTestDesc("DUT failed to send Not_Supported message, " +
                                        USB_PD_Module_C2_Enums.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE.DeclaredName()
                                        + " field is missing in VIF");
                                }
                            }
                            else
                            {
                                if (frSwapReqdType.Value == FRSwap.Not_Supported)
                                {
                                    if (revFrPreviousMsg.msgType == MsgType.Not_Supported)
                                    {
                                        PDTestResult1.UpdateTestResult(TestResult.Pass);
                                        PDTestResult1.UpdateTestDesc(string.Format("DUT respond {0} to {1} message",
                                            revFrPreviousMsg.msgType.DeclaredName(), txFrSwapMsg.msgType.DeclaredName()));
                                    }
                                    else
                                    {
                                        PDTestResult1.UpdateTestResult(TestResult.Fail);
                                        PDTestResult1.UpdateTestDesc("DUT failed to send Not_Supported message, VI file " +
                                            "FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as zero");
                                    }
                                }
                                else
                                {
                                    if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Provider)
                                    {
                                        if (revFrPreviousMsg.msgType == MsgType.Hard_Reset)
                                        {
                                            // This entry is keyed to the Hard_Reset's own global
                                            // index and the Rx_FRSwap_Received sequence. Unlike
                                            // the entry added in Validate, it is registered only
                                            // after base.Validate has already run.
                                            ComValIgnMod faq = new ComValIgnMod(revFrPreviousMsg.ActualGlobalIndex, false, CommonValTypeEn.CommonVal, false, null, false, AMSName.Rx_FRSwap_Received,
                                                                                MsgType.Hard_Reset, VDM_CMD.Exit_Mode, VDM_CMD_Type.Reserved);
                                            m_ObjPD2Helper.IgnoreList.Add(faq);
                                            // ciDet.msgList was built from the same TotalmsgList
                                            // used in ValidateFRSwap, so the GoodCRC search covers
                                            // the same capture. The search starts at the FR_Swap's
                                            // global index.
                                            PDMessage GoodCRCMsg = PDStateMachine.VerifyGoodCRCresponse(
                                                                                    ciDet.msgList,
                                                                                    MsgType.FR_Swap,
                                                                                    txFrSwapMsg.ActualGlobalIndex,
                                                                                    true, out _, out _);
                                            if (GoodCRCMsg != null)
                                            {
                                                // The reply passes only if the Hard_Reset starts
                                                // less than tProtErrHardResetInSec after the GoodCRC
                                                // stops. For example, a GoodCRC stopping at 2.000
                                                // and a Hard_Reset starting at 2.030 give a span of
                                                // 0.030. That fails for any limit of 0.030 or less.
                                                if ((revFrPreviousMsg.dStartTime - GoodCRCMsg.dStopTime) < PDSpecLimits.tProtErrHardResetInSec)
                                                {
                                                    PDTestResult1.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    PDTestResult1.UpdateTestResult(TestResult.Fail);
                                                    PDTestResult1.UpdateTestDesc("Time Delay Exceeds tProtErrHardReset Max time.");
                                                }
                                            }
                                            else
                                            {
                                                PDTestResult1.UpdateTestResult(TestResult.Fail);
                                                PDTestResult1.UpdateTestDesc("DUT failed to send GoodCRC for FR Swap message");
                                            }
                                        }
                                        else
                                        {
                                            PDTestResult1.UpdateTestResult(TestResult.Fail);
                                            PDTestResult1.UpdateTestDesc("DUT failed to send Hardreset, in VI file " +
                                                "FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as non-zero");
                                        }
                                    }
                                    else
                                    {
                                        PDTestResult1.UpdateTestResult(TestResult.Fail);
                                        PDTestResult1.UpdateTestDesc("Test failed since PD_PORT_TYPE field in " +
                                                "VIF was set to Provider Only.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            PDTestResult1.UpdateTestResult(TestResult.Fail);
                            // The failure text includes the FR_Swap's global index so the
                            // unanswered message can be located in the capture.
                            PDTestResult1.UpdateTestDesc(string.Format("DUT failed to respond to {0} message at " +
                                "protocol index {1}", txFrSwapMsg.msgType.DeclaredName(), txFrSwapMsg.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        PDTestResult1.UpdateTestResult(TestResult.Error);
                        PDTestResult1.UpdateTestDesc("Tester failed to send FR-SWAP message. " +
                                                    "Verify the test setup and rerun the test");
                    }
                }

                // This runs for every mode-0 check, including when no Rx_FRSwap_Received sequence
                // was found.
                AddTestResult(revTestResult, PDTestResult1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Adds test result to main test result
        /// </summary>
        /// <param name="revTestResult"></param>
        /// <param name="valTestResult"></param>
        private void AddTestResult(PDTestResult revTestResult, PDTestResult valTestResult)
        {
            try
            {
                // The child is dropped silently when the parent is null, when the child is null,
                // or when the child's result is RedoTest. In every other case it is attached under
                // the parent.
                if (revTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.RedoTest)
                        revTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
