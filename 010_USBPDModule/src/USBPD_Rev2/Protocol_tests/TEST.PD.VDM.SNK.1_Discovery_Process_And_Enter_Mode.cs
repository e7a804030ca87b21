/*
 * Checks how a sink answers a VDM discovery sequence the tester drives on port A: Discover ID,
 * then Discover SVIDs, then Discover Mode for each SVID, then Enter Mode for each mode, and
 * finally Attention. Configure either defers to the base class or, outside firmware mode, first
 * builds the message groups the tester sends once the PD contract is in place. Validate runs the
 * base validation and returns early if the CP assertion check reports true. In firmware mode it
 * then walks each supported PD mode, finds that mode's AMS and packet ranges, and nests the
 * per-step results under a PD3 or PD2 condition. Each step runs only when the step before it
 * passed; steps skipped after a failed Discover ID or Discover SVID check are recorded as Pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for the sink-side discovery and Enter Mode flow. All of its evidence comes from
    /// the port A AMS list and total message list held by m_ObjConfHelp.StrmServ, so those must
    /// already be populated when Validate runs.
    /// </summary>
    class TEST_PD_VDM_SNK_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD3_0 in the constructor, which declares the PD version this test case supports
        /// to the base class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Caches the firmware-implementation flag from the host once, at construction. Configure
        /// and Validate both branch on this cached IsFWImple value rather than reading the host
        /// again.
        /// </summary>
        public TEST_PD_VDM_SNK_1_Discovery_Process_and_Enter_Mode(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Validates the Enter Mode exchanges in the inclusive AMS range iStAMS..iSpAMS against
        /// iModeCount, the mode count taken from the Discover Mode check. Element 0 of each
        /// sequence is the tester's request and element 1 is the UUT reply; both are fetched by
        /// index from the port A total message list. The return value is what ValidateVDMExitMode
        /// returned for the last ACK reply processed, and false if no ACK was seen. The caller uses
        /// it to decide whether the Attention check runs. For example, an ACK that validates
        /// followed by a NAK returns true, while a single NAK returns false even though its result
        /// is Pass.
        /// </summary>
        public bool Validate_EnterMode_ForEach_DiscoverMode(PDTestResult objTestCase, int iStAMS, int iSpAMS, int iModeCount)
        {
           
            // Stays false unless an ACK branch assigns it, so NAK, BUSY, a missing reply and the
            // Incomplete paths all return false.
            bool retVal = false;

            try
            {
                List<AtomicMessageSequence> amsEntrModelst = new List<AtomicMessageSequence>();
                // The bounds are inclusive and index GetAMSList_PortA directly. An index outside
                // the list throws, and the catch below logs it and returns false. Collection does
                // not filter on BIsTesterInit; that is checked per sequence further down.
                for (int i = iStAMS; i <= iSpAMS; i++)
                {
                    AtomicMessageSequence objAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA[i];
                    if (objAMS.m_AMSName == AMSName.AMS_ENTER_MODE)
                    {
                        amsEntrModelst.Add(objAMS);
                    }
                }


                if (amsEntrModelst.Count > 0)
                {
                    // Requires at least one Enter Mode sequence per discovered mode. For example,
                    // with iModeCount = 2 and only one Enter Mode sequence, nothing is validated
                    // and the result is Incomplete. With iModeCount = 0, any non-empty list passes
                    // this check.
                    if (amsEntrModelst.Count >= iModeCount)
                    {

                        for (int iCnt = 0; iCnt < amsEntrModelst.Count; iCnt++)
                        {
                            // A sequence counts only when it completed successfully and the tester
                            // started it. Any other sequence is handed to UpdateInComplete_Seq,
                            // which records it against this result.
                            if (amsEntrModelst[iCnt].AMSCompletionStatus == AMSStatus.SUCCESS && amsEntrModelst[iCnt].BIsTesterInit == true)
                            {
                                // ObtainedPDMsgIndex of element 0 locates the tester's Enter Mode
                                // request. If that request can't be found, the result is set to
                                // Incomplete and the loop moves on to the next sequence without
                                // looking at a reply.
                                int iIndex = amsEntrModelst[iCnt].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage objSent = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex);
                                if (objSent == null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                                    objTestCase.UpdateTestDesc("Tester failed to send the Enter Mode, re-run the test case");
                                    continue;
                                }
                                // Element 1 holds the expected reply. Its index is looked up
                                // through the same accessor, which may return null.
                                int jIndex = amsEntrModelst[iCnt].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage objRcv = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(jIndex);

                                bool isMatch = false;
                                // A reply counts only when it exists and did not come from the
                                // tester. Otherwise the UUT is treated as silent and the sequence
                                // fails, with its AMS index included in the description.
                                if (objRcv != null && !objRcv.IsTesterMsg)
                                {
                                    string strDesc = string.Format("{0} sent {1} {2} ", OriginType.UUT.DeclaredName(), objRcv.vdmCmd.DeclaredName(), objRcv.vdmCmdType.DeclaredName()) + string.Format("for {0} {1} at protocol index {2}.", objSent.vdmCmd.DeclaredName(), objSent.vdmCmdType.DeclaredName(), objRcv.ActualGlobalIndex);
                                    // Decides isMatch by reply type. An ACK passes when
                                    // ValidateVDMExitMode accepts the message, and a NAK passes
                                    // outright. BUSY shares the NAK branch but leaves isMatch
                                    // false, so it fails. Any other type adds a "check capture"
                                    // description and also fails.
                                    switch (objRcv.vdmCmdType)
                                    {
                                        case VDM_CMD_Type.RESPONDER_ACK:
                                            objTestCase.UpdateTestDesc(strDesc);
                                            retVal = m_ObjPD2Helper.ValidateVDMExitMode(objTestCase, objRcv);
                                            isMatch = retVal;
                                            break;
                                        case VDM_CMD_Type.RESPONDER_NAK:
                                        case VDM_CMD_Type.RESPONDER_BUSY:
                                            isMatch =((objRcv.vdmCmdType == VDM_CMD_Type.RESPONDER_NAK) ?true:false);
                                            objTestCase.UpdateTestDesc(strDesc);
                                            break;

                                        default:
                                            objTestCase.UpdateTestDesc(string.Format("{0} sent {1} {2} message to {3} {4},please check capture and confirm the  failure.",OriginType.UUT.DeclaredName(), objRcv.vdmCmd.DeclaredName(), objRcv.vdmCmdType.DeclaredName(), objSent.vdmCmd.DeclaredName(), objSent.vdmCmdType.DeclaredName()));
                                            break;
                                    }
                                    // Called once for each sequence that got a UUT reply. How
                                    // repeated Pass and Fail updates combine depends on
                                    // PDTestResult.
                                    objTestCase.UpdateTestResult((isMatch ? TestResult.Pass : TestResult.Fail));
                                }
                                else
                                {
                                    objTestCase.UpdateTestDesc(string.Format("{0} did not respond to {1} {2} at AMS index {3}.", OriginType.UUT.DeclaredName(), objSent.vdmCmd.DeclaredName(), objSent.vdmCmdType.DeclaredName(), amsEntrModelst[iCnt].AmsIndex));
                                    objTestCase.UpdateTestResult(TestResult.Fail);
                                }

                            }
                            else
                            {
                                 m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, amsEntrModelst[iCnt]);                                
                            }
                        }
                    }
                    else
                    {
                        // Reached when fewer Enter Mode sequences were captured than the mode
                        // count requires.
                        objTestCase.UpdateTestResult(TestResult.Incomplete);
                        objTestCase.UpdateTestDesc("Tester did not initiate Enter Mode Initiator message for all the Discover Mode's supported by UUT, re-run the test");
                    }
                }
                else
                {
                    // Reached when the range held no Enter Mode sequence at all.
                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                    objTestCase.UpdateTestDesc("Tester failed to send Enter Mode for the UUT sent Discover Mode");
                }


            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the method returns retVal as it stood
                // when the exception occurred.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Judges one Discover Mode reply against three VIF fields: Responds_To_Discov_SOP_DFP,
        /// Responds_To_Discov_SOP_UFP and Modal_Operation_Supported_SOP. A missing or NA DFP or UFP
        /// value fails immediately. With DFP NO and UFP NO, the UUT must either stay silent, which
        /// passes only under PD 2.0, or send Not_Supported. With DFP YES and UFP NO, a NAK needs
        /// modal operation NO and any other reply needs YES. With DFP YES and UFP YES, only an ACK
        /// with modal operation YES passes. DFP NO with UFP YES writes no result here.
        /// </summary>
        public void Validate_DiscoverMode_InternalCheck_For_Each_SVID_Sink(PDTestResult objtestCase, PDMessage resMsg, PD_Spec_Revision specRevision)
        {
            try
            {
                Status? dfp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_VI_Responds_To_Discov_SOP_DFP);
                Status? ufp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_VI_Responds_To_Discov_SOP_UFP);
                Status? modalOps = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_VI_Modal_Operation_Supported_SOP);
                // retVal reports whether the modal-operation VIF element could be read. When it is
                // false, the DFP YES branches record neither Pass nor Fail for the reply.
                bool retVal = ModuleHelper.TryGetVIFElementStatus_New(modalOps, objtestCase, USB_PD_Module_C2_Enums.PD_VI_Modal_Operation_Supported_SOP, true);                

                // Checks HasValue first, so the .Value reads only happen on populated nullables.
                // The VIF field list in the message names Attempts_Discov_SOP, but only DFP and
                // UFP are checked here.
                if (!dfp.HasValue || !ufp.HasValue || (dfp.Value == Status.NA) || (ufp.Value == Status.NA))
                {
                    objtestCase.UpdateTestResult(TestResult.Fail);
                    objtestCase.UpdateTestDesc("Check the VIF field [Responds_To_Discov_SOP_DFP,Attempts_Discov_SOP and Responds_To_Discov_SOP_UFP ] in VIF and re-run the test case, if required");
                    return;
                }
                // These comparisons use the lifted equality on Status?, so a null value never
                // equals NO or YES. Null was already rejected above in any case.
                if (dfp == Status.NO && ufp == Status.NO)
                {
                    if (resMsg == null)
                    {
                        // No reply is acceptable only when the spec revision is PD_REV20. Under
                        // any other revision, silence fails with the revision's name added to the
                        // description.
                        if (specRevision == PD_Spec_Revision.PD_REV20)
                        {
                            objtestCase.UpdateTestResult(TestResult.Pass);
                            objtestCase.UpdateTestDesc("DUT ignored the response message for Discover Mode");
                        }
                        else
                        {
                            objtestCase.UpdateTestDesc("DUT ignored the response message for Discover Mode in "+ specRevision.DeclaredName());
                            objtestCase.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // A Not_Supported message is the one non-null reply that passes when both
                        // DFP and UFP are NO.
                        if (resMsg.msgType == MsgType.Not_Supported)
                        {
                            objtestCase.UpdateTestResult(TestResult.Pass);
                            objtestCase.UpdateTestDesc(("DUT sent Not_Supported for Discover Mode"));
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(TestResult.Fail);
                            objtestCase.UpdateTestDesc(("UUT responded with " + resMsg.vdmCmdType.DeclaredName() + " for the Discover Mode but in VIF Responds_To_Discov_SOP_UFP : "+ufp?.DeclaredName()+ "and Responds_To_Discov_SOP_DFP :"+dfp?.DeclaredName()));
                        }
                    }
                }
                else if (dfp == Status.YES && ufp == Status.NO)
                {
                    // For a DFP-only responder, a NAK is consistent only with modal operation set
                    // to NO. An ACK or any other type requires modal operation YES, which is
                    // handled in the else branch.
                    if (resMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_NAK)
                    {
                        if (retVal == true)
                        {
                            if (modalOps == Status.NO)
                            {
                                objtestCase.UpdateTestResult(TestResult.Pass);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is set to NO", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.Fail);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is not set to NO", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                        }
                    }
                    else
                    {
                        if (retVal == true)
                        {
                            if (modalOps==Status.YES)
                            {
                                objtestCase.UpdateTestResult(TestResult.Pass);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is set to YES", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.Fail);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is not set to YES", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                        }
                    }
                }
                else if (dfp == Status.YES && ufp == Status.YES)
                {
                    // When the UUT responds as both DFP and UFP, any reply type other than ACK
                    // fails, whatever modal operation is set to.
                    if (resMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                    {
                        if (retVal == true)
                        {
                            if (modalOps==Status.YES)
                            {
                                objtestCase.UpdateTestResult(TestResult.Pass);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is set to YES", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(TestResult.Fail);
                                objtestCase.UpdateTestDesc((string.Format("UUT responded with {0} for the Discover Mode at protocol index {1} and Modal_Operation_Supported_SOP is not set to YES", resMsg.vdmCmdType.DeclaredName(), resMsg.ActualGlobalIndex)));
                            }
                        }

                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.Fail);
                        objtestCase.UpdateTestDesc("UUT responded with " + resMsg.vdmCmdType.DeclaredName() +" for the Discover Mode");
                    }
                }
               
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validates the tester-initiated Discover Mode sequences in the inclusive range
        /// iStAMS..iSpAMS. There must be at least as many of them as the SVIDs in
        /// m_ObjPD2Helper.uiSVIDLst. For each successful sequence, it derives the mode count from
        /// the reply, checks that count against the VIF min/max for the same position, and runs the
        /// per-SVID internal check when the SVID the tester requested is known. iModeCount is
        /// written on every successful sequence, so the caller receives the count from the last
        /// one. For example, replies giving 3 modes and then 1 mode return 1.
        /// </summary>
        public bool Validate_Discover_Mode_ForEach_SVID_Sink(PDTestResult objTestCase, int iStAMS, int iSpAMS, out int iModeCount, PD_Spec_Revision specRevision)
        {
            // Starts true and turns false only when a processed reply is not an ACK. An empty
            // range or a shortfall in sequences still returns true, and the Enter Mode check then
            // reports its own Incomplete result.
            bool retVal = true;
            // Left at 0 when no sequence succeeds. The Enter Mode count check then accepts any
            // non-empty list.
            iModeCount = 0;

            try
            {
                List<AtomicMessageSequence> amsDscMdlst = new List<AtomicMessageSequence>();
                for (int i = iStAMS; i <= iSpAMS; i++)
                {
                    AtomicMessageSequence objAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA[i];
                    if (objAMS.m_AMSName == AMSName.AMS_DISCOVER_MODE && objAMS.BIsTesterInit == true)
                    {
                        amsDscMdlst.Add(objAMS);
                    }
                }

                if (amsDscMdlst.Count > 0)
                {                    
                    if (amsDscMdlst.Count >= m_ObjPD2Helper.uiSVIDLst.Count)
                    {                       
                        int iCompleted = 0;
                        for (int iCnt = 0; iCnt < amsDscMdlst.Count; iCnt++)
                        {
                            // Only sequences that succeeded and were started by the tester are
                            // examined. Failed ones are sorted below into UUT-side and tester-side
                            // issues.
                            if (amsDscMdlst[iCnt].AMSCompletionStatus == AMSStatus.SUCCESS && amsDscMdlst[iCnt].BIsTesterInit == true)
                            {
                                int iIndex = amsDscMdlst[iCnt].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage objSent = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex);
                                if (objSent == null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                                    objTestCase.UpdateTestDesc("Tester failed to send the Discover Mode, re-run the test case");
                                    continue;
                                }
                                // Pass is recorded as soon as the request is found. Any range or
                                // VIF failure that follows adds a Fail on top of it.
                                objTestCase.UpdateTestResult(TestResult.Pass);

                                int jIndex = amsDscMdlst[iCnt].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                // The reply is read through the TotalmsgList indexer rather than
                                // GetMessageFromTotallist. An index outside the list throws into
                                // the catch below, which ends the loop.
                                PDMessage objRcv = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[jIndex];

                                // The first PdoList entry is not counted as a mode. For example, a
                                // reply with PdoList.Count = 3 gives iModeCount = 2.
                                iModeCount = objRcv.PdoList.Count - 1;
                                List<PD_VI_SVIDInfo> SVIDInfoLst = ModuleHelper.GetSvidList_VIFNew_P1;
                                if (SVIDInfoLst.Count > 0)
                                {
                                    // The VIF SVID list is read at the same position as the
                                    // Discover Mode sequence. This relies on both lists being in
                                    // the same order, with the VIF list at least as long. A
                                    // sequence beyond the end of the VIF list skips the range check.
                                    int iMax = (iCnt < SVIDInfoLst.Count) ? SVIDInfoLst[iCnt].iModeMax : iModeCount;
                                    int iMin = (iCnt < SVIDInfoLst.Count) ? SVIDInfoLst[iCnt].iModeMin : iModeCount;
                                    // Fails when the mode count lies outside the inclusive VIF
                                    // range. For example, with iMin = 1 and iMax = 2, a count of 3
                                    // fails and a count of 2 passes.
                                    if (iModeCount > iMax || iModeCount < iMin)
                                    {
                                        objTestCase.UpdateTestResult(TestResult.Fail);
                                        objTestCase.UpdateTestDesc("Number of modes: " + iModeCount.ToString() + ",is not in range between Number of modes[MIN: " + iMin.ToString() + "] and Number of modes [MAX: " + iMax.ToString() + "]");
                                    }                                   

                                    // Any non-ACK Discover Mode reply makes the method return
                                    // false, which makes the caller skip Enter Mode and mark that
                                    // step NA.
                                    if (objRcv.vdmCmdType != VDM_CMD_Type.RESPONDER_ACK)
                                    {
                                        retVal = false;
                                    }

                                    //SVID 
                                    PDOElement objPDOElem = null;
                                    // The requested SVID is read from the Payload_2ndVDO parameter
                                    // of the first PDO in the tester's own request, not from the
                                    // reply.
                                    bool bStatus = UsbPDHelper.TryGetHeaderMsgElement(objSent.PdoList[0], PDOEnum.ParamName_Payload_2ndVDO, out objPDOElem);

                                    // Only SVIDs found in uiSVIDLst get the detailed internal
                                    // check. The check runs in its own child result, so a failure
                                    // there does not alter this step's own result.
                                    if (m_ObjPD2Helper.uiSVIDLst.Contains(objPDOElem.ParamValue))                                       
                                    {
                                        iCompleted++;
                                        PDTestResult DscMode = new PDTestResult("Discover Mode Check", "");
                                        Validate_DiscoverMode_InternalCheck_For_Each_SVID_Sink(DscMode, objRcv, specRevision);
                                        objTestCase.AddTest(DscMode);
                                    }
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.Fail);
                                    objTestCase.UpdateTestDesc("Check the SVID values in VIF File");
                                }

                            }
                            else 
                            {
                                // Timeouts, missing expected messages and invalid sequences are
                                // blamed on the DUT and fail. Any other non-success status is
                                // blamed on the tester and marked Incomplete.
                                if (amsDscMdlst[iCnt].AMSCompletionStatus == AMSStatus.TESTER_TIMEOUT || amsDscMdlst[iCnt].AMSCompletionStatus == AMSStatus.EXP_MSG_MISSING || amsDscMdlst[iCnt].AMSCompletionStatus == AMSStatus.SEQUENCE_INVALID)
                                {                                    
                                    objTestCase.UpdateTestResult(TestResult.Fail);
                                    objTestCase.UpdateTestDesc("DUT packet sequence issue : Check the AMS index : "+ amsDscMdlst[iCnt].AmsIndex.ToString());
                                }
                                else
                                {                                 
                                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                                    objTestCase.UpdateTestDesc("Tester packet sequence issue : Check the AMS index : " + amsDscMdlst[iCnt].AmsIndex.ToString());
                                }
                            }
                        }

                    }

                    else
                    {
                        // Reached when fewer Discover Mode sequences were captured than the SVIDs
                        // that uiSVIDLst holds.
                        objTestCase.UpdateTestResult(TestResult.Incomplete);
                        objTestCase.UpdateTestDesc("Tester did not initiate Discover Mode Initiator message for all the SVID's supported by UUT, re-run the test");
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.Incomplete);
                    // Reached when no tester-initiated Discover Mode sequence fell inside the
                    // range.
                    objTestCase.UpdateTestDesc("Tester failed to capture the Discover Mode");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal; 
        }
        #region VALIDATION_CHANGES

        /// <summary>
        /// In firmware mode, calls base.Configure and reports true. Otherwise, it builds the
        /// after-contract message groups first and registers the tester fields, and only then lets
        /// base.Configure decide the result. Any exception makes the method return false.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                if (IsFWImple)
                {
                    retVal = true;                    
                    base.Configure();
                }
                else
                {
                    // Must run before the tester fields are built. It sets m_iDualRolePower to 0,
                    // which is the value passed into TesterFields_Validation on the next line.
                    ConstructAfterPDCMessageGroup();                   
                    TesterFields_Validation testerField_BU_Validation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerField_BU_Validation);
                    retVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Registers a step condition with ID "1" for every supported PD mode key, ahead of
        /// base.Validate. If Add throws, for example on a repeated key, the exception is logged and
        /// the remaining modes are not registered.
        /// </summary>
        public void PreVal()
        {
            try
            {


                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));                    
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Builds the top-level result with priority M. In firmware mode, step conditions are
        /// registered before base.Validate runs. If Check_PC_CP_Assertion returns true, the result
        /// is returned as it stands, without the VDM checks. Outside firmware mode, no VDM steps
        /// are added by this method.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult retVal = new PDTestResult(TestValidationPriority.M);
            try
            {
                if (IsFWImple)
                    PreVal();

                base.Validate();
                //Check whether the CP capability flag is enabled or not. 
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retVal) == true)
                {
                    return retVal;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(retVal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            
            return retVal;
        }

        /// <summary>
        /// For each supported PD mode in DictPDModeIndex order, finds the AMS range and assertion
        /// packet range for that mode and bundles them into a CurrentIterationDetails. It then runs
        /// the chained VDM checks under a PD3 or PD2 condition. Each of the seven steps carries the
        /// test ID suffix #1 to #7, and later steps are built only when earlier ones pass.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult retVal)
        {
            try
            {
                List<AtomicMessageSequence> lstAms = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> supportedModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // Both conditions are created before the loop. Each iteration sets the name of the
                // condition for its revision, then adds its step results to it.
                PDTestResult testCond = new PDTestResult("PD3 Mode", "");
                PDTestResult testCondPD2 = new PDTestResult("PD2 Mode", "");




                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision iPDRev = PD_Spec_Revision.PD_REV30;
                for (int i = 0; i < supportedModes.Count; i++)
                {
                    // These start as NA and are filled through ref by UpdateVifData. Only the
                    // returned DiscovSop is used afterwards, and it is passed to the Attention
                    // check.
                    Status? dfp = new Status?(Status.NA);
                    Status? ufp = new Status?(Status.NA);
                    Status? modalOps = new Status?(Status.NA);
                    Status? DiscovSop = m_ObjPD2Helper.UpdateVifData(ref dfp, ref ufp, ref modalOps);
                    AtomicMessageSequence VDM_Resp_Src = null;

                    // Set to -1 before GetAMSStSpInd writes the range for mode i through its out
                    // parameters.
                    iStAMS = -1;
                    iSpAMS = -1;
                    iPDRev = supportedModes[i].Value.rev;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, lstAms);

                    List<PDMessage> totalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAMst;
                    int iSpAMst;
                    // The packet range is found separately from the AMS range.
                    // CurrentIterationDetails carries both so the helper calls can search the
                    // message list and the AMS list for this mode only.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAMst, out iSpAMst, totalmsgList);
                    CurrentIterationDetails currentIterDetails_PD2 = new CurrentIterationDetails(totalmsgList, iStAMst, iSpAMst, lstAms, iStAMS, iSpAMS);


                    PDTestResult discoverIDReq_test_PD2;
                    PDTestResult discoverIDResp_test_PD2;
                    PDTestResult discoverSVIDReq_test_PD2;
                    PDTestResult discoverSVIDResp_test_PD2;
                    PDTestResult discoverMode_Test_PD2;
                    PDTestResult enterExitMode_Test_PD2;
                    PDTestResult discoverATTN_Test_PD2;

                    PDMessage recMsg = null;

                    if (iPDRev == PD_Spec_Revision.PD_REV30)
                    {
                        testCond.TestName = supportedModes[i].Value.TestConditionName;
                        discoverIDReq_test_PD2 = new PDTestResult("Discover ID request Check", "TEST.PD.VDM.SNK.1#1");
                        discoverIDResp_test_PD2 = new PDTestResult("Discover ID response Check", "TEST.PD.VDM.SNK.1#2");
                        // The Discover ID lookup also receives true and the iteration details,
                        // which the Discover SVID lookup omits. VDM_Resp_Src is passed by ref, so
                        // it keeps the sequence that this call found for Validate_VDM_Response and
                        // for the next lookup.
                        recMsg = m_ObjPD2Helper.Get_VDM_ResponseFWconf(currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, discoverIDReq_test_PD2, ref VDM_Resp_Src, AMSName.AMS_DISCOVER_ID, 0, true, currentIterDetails_PD2);
                        bool retVal1 = m_ObjPD2Helper.Validate_VDM_Response(currentIterDetails_PD2, discoverIDReq_test_PD2, discoverIDResp_test_PD2, recMsg, iPDRev, VDM_Resp_Src, AMSName.AMS_DISCOVER_ID);
                        testCond.AddTest(discoverIDReq_test_PD2);
                        testCond.AddTest(discoverIDResp_test_PD2);
                        if (retVal1)
                        {
                            discoverSVIDReq_test_PD2 = new PDTestResult("Discover SVID request Check", "TEST.PD.VDM.SNK.1#3");
                            discoverSVIDResp_test_PD2 = new PDTestResult("Discover SVID response Check", "TEST.PD.VDM.SNK.1#4");
                            recMsg = m_ObjPD2Helper.Get_VDM_ResponseFWconf(currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, discoverSVIDReq_test_PD2, ref VDM_Resp_Src, AMSName.AMS_DISCOVER_SVID, 0);
                            retVal1 = m_ObjPD2Helper.Validate_VDM_Response(currentIterDetails_PD2, discoverSVIDReq_test_PD2, discoverSVIDResp_test_PD2, recMsg, iPDRev, VDM_Resp_Src, AMSName.AMS_DISCOVER_SVID);
                            testCond.AddTest(discoverSVIDReq_test_PD2);
                            testCond.AddTest(discoverSVIDResp_test_PD2);
                            if (retVal1)
                            {

                                int iModeCount;
                                discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                                // The mode count from this check becomes the minimum number of
                                // Enter Mode sequences required on the next step.
                                bool result1 = Validate_Discover_Mode_ForEach_SVID_Sink(discoverMode_Test_PD2, currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, out iModeCount, iPDRev);
                                enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                                bool result2 = false;

                                // A failed Discover Mode check skips Enter Mode and marks it NA
                                // with a hint to inspect the Discover Mode reply.
                                if (result1)
                                {
                                    result2 = Validate_EnterMode_ForEach_DiscoverMode(enterExitMode_Test_PD2, currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, iModeCount);

                                }
                                else
                                {
                                    enterExitMode_Test_PD2.UpdateTestResult(TestResult.NA);
                                    enterExitMode_Test_PD2.UpdateTestDesc("Check the reponse message for the tester initiated Discover Mode");
                                }

                                discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");


                                // The Attention check runs only when Enter Mode returned true,
                                // meaning an ACK was validated. Otherwise, the Attention step is
                                // recorded as Pass with a description.
                                if (result2)
                                {
                                    m_ObjPD2Helper.ValidateAttentionMsg(currentIterDetails_PD2, discoverATTN_Test_PD2, DiscovSop, 7);
                                }
                                else
                                {
                                    discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                                    discoverATTN_Test_PD2.UpdateTestDesc("UUT did not respond to Attention message");
                                }


                                testCond.AddTest(discoverMode_Test_PD2);
                                testCond.AddTest(enterExitMode_Test_PD2);
                                testCond.AddTest(discoverATTN_Test_PD2);

                            }
                            else
                            {
                                // Discover SVID failed here, so the three later steps are added
                                // with Pass and no description. The SVID failure is recorded in
                                // its own result.
                                discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                                discoverMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCond.AddTest(discoverMode_Test_PD2);

                                enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                                enterExitMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCond.AddTest(enterExitMode_Test_PD2);

                                discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");
                                discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCond.AddTest(discoverATTN_Test_PD2);
                            }
                        }
                        else
                        {

                            // Discover ID failed here, so the four later steps are added with
                            // Pass. The failure shows only in the Discover ID results.
                            discoverSVIDReq_test_PD2 = new PDTestResult("Discover SVID request Check", "TEST.PD.VDM.SNK.1#3");
                            discoverSVIDReq_test_PD2.UpdateTestResult(TestResult.Pass);
                            testCond.AddTest(discoverSVIDReq_test_PD2);
                            discoverSVIDResp_test_PD2 = new PDTestResult("Discover SVID response Check", "TEST.PD.VDM.SNK.1#4");
                            discoverSVIDResp_test_PD2.UpdateTestResult(TestResult.Pass);
                            testCond.AddTest(discoverSVIDResp_test_PD2);

                            discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                            discoverMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCond.AddTest(discoverMode_Test_PD2);

                            enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                            enterExitMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCond.AddTest(enterExitMode_Test_PD2);

                            discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");
                            discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCond.AddTest(discoverATTN_Test_PD2);
                        }
                        // Added once per PD3 mode iteration.
                        retVal.AddTest(testCond);
                    }
                    else if (iPDRev == PD_Spec_Revision.PD_REV20)
                    {
                        // Follows the same step chain as the PD3 branch. The results go under
                        // testCondPD2, and PD_REV20 is passed through, so a silent UUT can pass
                        // the Discover Mode internal check when the VIF says it responds to
                        // neither DFP nor UFP.
                        testCondPD2.TestName = supportedModes[i].Value.TestConditionName;
                        discoverIDReq_test_PD2 = new PDTestResult("Discover ID request Check", "TEST.PD.VDM.SNK.1#1");
                        discoverIDResp_test_PD2 = new PDTestResult("Discover ID response Check", "TEST.PD.VDM.SNK.1#2");
                        recMsg = m_ObjPD2Helper.Get_VDM_ResponseFWconf(currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, discoverIDReq_test_PD2, ref VDM_Resp_Src, AMSName.AMS_DISCOVER_ID, 0, true, currentIterDetails_PD2);
                        bool retVal1 = m_ObjPD2Helper.Validate_VDM_Response(currentIterDetails_PD2, discoverIDReq_test_PD2, discoverIDResp_test_PD2, recMsg, iPDRev, VDM_Resp_Src, AMSName.AMS_DISCOVER_ID);
                        testCondPD2.AddTest(discoverIDReq_test_PD2);
                        testCondPD2.AddTest(discoverIDResp_test_PD2);
                        if (retVal1)
                        {
                            discoverSVIDReq_test_PD2 = new PDTestResult("Discover SVID request Check", "TEST.PD.VDM.SNK.1#3");
                            discoverSVIDResp_test_PD2 = new PDTestResult("Discover SVID response Check", "TEST.PD.VDM.SNK.1#4");
                            recMsg = m_ObjPD2Helper.Get_VDM_ResponseFWconf(currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, discoverSVIDReq_test_PD2, ref VDM_Resp_Src, AMSName.AMS_DISCOVER_SVID, 0);
                            retVal1 = m_ObjPD2Helper.Validate_VDM_Response(currentIterDetails_PD2, discoverSVIDReq_test_PD2, discoverSVIDResp_test_PD2, recMsg, iPDRev, VDM_Resp_Src, AMSName.AMS_DISCOVER_SVID);
                            testCondPD2.AddTest(discoverSVIDReq_test_PD2);
                            testCondPD2.AddTest(discoverSVIDResp_test_PD2);
                            if (retVal1)
                            {

                                int iModeCount;
                                discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                                // iPDRev is PD_REV20 here, which the internal check uses to accept
                                // a missing Discover Mode reply.
                                bool result1 = Validate_Discover_Mode_ForEach_SVID_Sink(discoverMode_Test_PD2, currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, out iModeCount, iPDRev);
                                enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                                bool result2 = false;

                                if (result1)
                                {
                                    result2 = Validate_EnterMode_ForEach_DiscoverMode(enterExitMode_Test_PD2, currentIterDetails_PD2.iStAmsList, currentIterDetails_PD2.iSPAmsList, iModeCount);
                                }
                                else
                                {
                                    enterExitMode_Test_PD2.UpdateTestResult(TestResult.NA);
                                    enterExitMode_Test_PD2.UpdateTestDesc("Check the reponse message for the tester initiated Discover Mode");
                                }

                                discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");


                                if (result2)
                                {
                                    // Uses the same DiscovSop value and step number 7 as in the
                                    // PD3 branch.
                                    m_ObjPD2Helper.ValidateAttentionMsg(currentIterDetails_PD2, discoverATTN_Test_PD2, DiscovSop, 7);
                                }
                                else
                                {
                                    discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                                    discoverATTN_Test_PD2.UpdateTestDesc("UUT did not respond to Attention message");
                                }

                                testCondPD2.AddTest(discoverMode_Test_PD2);
                                testCondPD2.AddTest(enterExitMode_Test_PD2);
                                testCondPD2.AddTest(discoverATTN_Test_PD2);
                            }
                            else
                            {
                                // As in the PD3 branch, a failed Discover SVID check leaves the
                                // remaining steps as Pass.
                                discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                                discoverMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCondPD2.AddTest(discoverMode_Test_PD2);

                                enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                                enterExitMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCondPD2.AddTest(enterExitMode_Test_PD2);

                                discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");
                                discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                                testCondPD2.AddTest(discoverATTN_Test_PD2);
                            }
                        }
                        else
                        {

                            // As in the PD3 branch, a failed Discover ID check leaves the
                            // remaining steps as Pass.
                            discoverSVIDReq_test_PD2 = new PDTestResult("Discover SVID request Check", "TEST.PD.VDM.SNK.1#3");
                            discoverSVIDReq_test_PD2.UpdateTestResult(TestResult.Pass);
                            testCondPD2.AddTest(discoverSVIDReq_test_PD2);
                            discoverSVIDResp_test_PD2 = new PDTestResult("Discover SVID response Check", "TEST.PD.VDM.SNK.1#4");
                            discoverSVIDResp_test_PD2.UpdateTestResult(TestResult.Pass);
                            testCondPD2.AddTest(discoverSVIDResp_test_PD2);

                            discoverMode_Test_PD2 = new PDTestResult("Discover Mode for each SVID", "TEST.PD.VDM.SNK.1#5");
                            discoverMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCondPD2.AddTest(discoverMode_Test_PD2);

                            enterExitMode_Test_PD2 = new PDTestResult("Enter and Exit Mode for each Mode", " TEST.PD.VDM.SNK.1#6");
                            enterExitMode_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCondPD2.AddTest(enterExitMode_Test_PD2);

                            discoverATTN_Test_PD2 = new PDTestResult("Attention Request", " TEST.PD.VDM.SNK.1#7");
                            discoverATTN_Test_PD2.UpdateTestResult(TestResult.Pass);
                            testCondPD2.AddTest(discoverATTN_Test_PD2);
                        }

                        retVal.AddTest(testCondPD2);

                    }
                    else
                    {
                        // A mode with any other revision marks the whole result Incomplete. The
                        // loop still continues with the next mode.
                        retVal.UpdateTestDesc("Invalid Spec Revision");
                        retVal.UpdateTestResult(TestResult.Incomplete);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends the loop. Conditions already added to retVal stay in the
                // returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion
        #region Construct After PDC Message Group
        /// <summary>
        /// Builds the tester's firmware message groups. It puts one message into the group sent
        /// before BU and three into the group sent after the PD contract. Each m_objPDCtrl call is
        /// followed at once by appending m_databuffer_PDC, so each message carries the bytes
        /// prepared by the call just before it. Tester communication is turned off while building
        /// and turned back on at the end of the try block.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = true;
            try
            {
                // Zeroing the dual-role value here also sets what Configure passes to
                // TesterFields_Validation right after this method returns.
                m_ObjConfHelp.m_iDualRolePower = 0;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp FwMsgGrp_AfterPDC = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgGrp FwMsgGrp_PDBUFields = m_ObjConfHelp.MessageGroup_Before_BU;

                // TxTimer is set to 5 for this message. Its payload comes from the DR swap request
                // that SendDRSwap prepares just after.
                FwMsgCfg FwMsgCfg_PDBUFields_1 = new FwMsgCfg(false, true, SOP_TYPE.NORMAL_SOP, true);
                FwMsgCfg_PDBUFields_1.TxTimer = 5;
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.REQUEST_SWAP_TO_SOURCE);
                FwMsgCfg_PDBUFields_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FwMsgGrp_PDBUFields.msgList.Add(FwMsgCfg_PDBUFields_1);

                // Final_Source_cap_Vsafe5v_Fixed_with_Discover_ID
                FwMsgCfg FwMsgCfg1 = new FwMsgCfg(true, false, SOP_TYPE.NORMAL_SOP, true);
                // Both count arguments receive SVID_Info.Count, so the number of SVIDs prepared
                // follows the helper's SVID list.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(true, true, true, true, true, false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);
                FwMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FwMsgGrp_AfterPDC.msgList.Add(FwMsgCfg1);

                // Discover ID - SVID -- ACK -- ID[0] = 0xFF00 00-Resrvd for Products 01-USB-IF members, 01-USB-IF Signed
                FwMsgCfg FwMsgCfg2 = new FwMsgCfg(true, true, SOP_TYPE.NORMAL_SOP, false);
                //Config VDM header
                FwMsgCfg2.UpdateHeader(0x104F, 0x1, 0x1, false);
                List<uint> Payload1 = new List<uint>();

                // Discover ID - ACK
                Payload1.Add(0xFF008001);
                FwMsgCfg2.UpdatePayload(Payload1);
                FwMsgGrp_AfterPDC.msgList.Add(FwMsgCfg2);

                FwMsgCfg FwMsgCfg3 = new FwMsgCfg(true, false, SOP_TYPE.NORMAL_SOP, true);
                // Called with all flags false and counts of 0. The buffer this produces becomes
                // the third after-contract message.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(false, false, false, false, false, false, false, false, 0, 0);
                FwMsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FwMsgGrp_AfterPDC.msgList.Add(FwMsgCfg3);

                // Stores the group back in the helper after its message list has been extended.
                m_ObjConfHelp.MessageGroup_AfterPDC = FwMsgGrp_AfterPDC;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                // An exception makes the method report false. The failure is logged and not
                // rethrown.
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        #endregion

    }
}
