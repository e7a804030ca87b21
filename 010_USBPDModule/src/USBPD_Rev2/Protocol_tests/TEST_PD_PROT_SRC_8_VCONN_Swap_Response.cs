/*
 * Configures and then grades a USB PD protocol test in which the tester sends VCONN_Swap requests
 * to the port partner after the power contract. It checks the partner's Accept, Reject, Wait or
 * Not_Supported replies, the PS_RDY that follows and the VCONN voltage. Configure either leaves
 * message setup to the base class in firmware mode or first builds the after-contract message
 * groups. In firmware mode, Validate runs ValidateVCONNSwapNew once per supported PD mode over
 * that mode's slice of the captured Port A stream. That method drives a bounded loop over
 * VCONN_Swap sequences, passing counters, flags and the Accept message by ref through
 * VCONN_SwapValidation and its helpers to fill seven numbered sub-results. Port-partner Hard_Reset
 * messages found along the way go into the helper's shared IgnoreList, and AddIgnoreList runs once
 * after all modes.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using CalibLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Threading;
using TestCaseHelper;
using BeltaRex;
using NorveVo;
using static AppFrameWork.FWAppObj;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Verify VCONN Swap reject Response
    /// </summary>
    class TEST_PD_PROT_SRC_8_VCONN_Swap_Response : USBPD_2_TestCase
    {
        #region [public Variables]
        /// <summary>
        /// Overrides the base property; the constructor fixes it to PDRev2.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion

        #region [Private Variables]
        
        /// <summary>
        /// Holds the most recent ignore entry built by AddIgnoreList; each new entry replaces it
        /// here, while every entry also stays in m_ObjPD2Helper.IgnoreList.
        /// </summary>
        ComValIgnMod HRSRExp = null;

        #endregion

        #region [Constructor]

        #region [TEST_PD_PROT_SRC_8_VCONN_Swap_Response] - Constructor
        /// <summary>
        /// Constructor for Class
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_PROT_SRC_8_VCONN_Swap_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // IsFWImple, taken from FWHost just below, selects the path that both Configure and
            // Validate follow.
            m_SupportedPDVersion = SupportedPDMode.PDRev2;
            //Firmware Config is Enable
            IsFWImple = FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #endregion
        #region [AfterPDC_MessageGrp]

        #region [ConstructAfterPDCMessageGroup] - Messages Grps
        /// <summary>
        /// this method constructs the messages for after pd contract
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Stays false unless every step in the try block completes; Configure uses it to
            // decide whether base.Configure runs.
            bool status = false;
            try
            {
                // Tester communication is switched off while the groups are filled and switched
                // back on as the last step of the try block; an exception in between leaves it
                // off.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Messages are appended to this after-contract group in this order: two VCONN_Swap
                // requests, then the raw message built below.
                FwMsgGrp PDDataGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                // The VDM configurations go into the before-BU group, not into the after-contract
                // group.
                FwMsgGrp Disc_ID_Grp = m_ObjConfHelp.MessageGroup_Before_BU;

                // Requests a VDM set on SOP_P with a 2 A cable current, a 20 V maximum VBUS and a
                // final argument of 1; the loop below copies the returned list.
                BindingList<FwMsgCfg> vdmCfgList = m_ObjConfHelp.ConfigureVDM(SOP_TYPE.SOP_P, Cable_VBUS_Current.AMP_2_0, Max_VBUS_Vlt_VDM_V2.Volt_20, 1);
                
                // Copies each returned entry in order; an empty list adds nothing to the group.
                for (int i=0;i<vdmCfgList.Count;i++)
                {
                    Disc_ID_Grp.msgList.Add(vdmCfgList[i]);
                }

                FwMsgCfg PdmsgCfgPKSRC_CON_REQ = null;
                // Both VCONN_Swap entries are built with identical arguments on SOP, so the tester
                // queues the same request twice.
                PdmsgCfgPKSRC_CON_REQ = m_ObjConfHelp.ConfigurePDMessages(MsgType.VCONN_Swap, 2, 0, false, new List<uint>(), true, true, SOP_TYPE.SOP, false);
                PDDataGrp.msgList.Add(PdmsgCfgPKSRC_CON_REQ);

                // The local variable is reused; the first configuration already sits in the group,
                // so overwriting the reference does not remove it.
                PdmsgCfgPKSRC_CON_REQ = m_ObjConfHelp.ConfigurePDMessages(MsgType.VCONN_Swap, 2, 0, false, new List<uint>(), true, true, SOP_TYPE.SOP, false);
                PDDataGrp.msgList.Add(PdmsgCfgPKSRC_CON_REQ);

                // A message whose header and payload are filled from a raw buffer rather than
                // through ConfigurePDMessages.
                FwMsgCfg PdmsgCfgPKSRC_CON_GEN = new FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Sets the transmit timer of this raw message to 1000.
                PdmsgCfgPKSRC_CON_GEN.TxTimer = 1000;

                // Runs before the buffer copy on the next line, so whatever this call leaves in
                // m_databuffer_PDC is what gets copied.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                PdmsgCfgPKSRC_CON_GEN.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Appended last, after the two VCONN_Swap requests.
                PDDataGrp.msgList.Add(PdmsgCfgPKSRC_CON_GEN);

                // as Port partner shall always initiate VCONN swap we enable back tester communication
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // Reached only if every step above succeeded.
                status = true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so callers see only the false result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }
        #endregion

        #endregion

        #region [Prepare_TestCase]

        #region [PreConfigure]
        /// <summary>
        /// Preconifgure method for PreAttach connections
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Adds nothing of its own: the base result is returned, or false when the base call
            // throws.
            bool status = false;
            try
            {
                status = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        #endregion

        #region [Configure]
        /// <summary>
        /// Configure method that add messages into queue
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // True only when message setup (where needed) and base configuration succeed.
            bool status = false;
            try
            {
                //if FW Config Mode is Enable
                if (IsFWImple)
                {
                    // Set before the base call, and the base call's return value is ignored, so
                    // firmware mode reports success unless base.Configure throws.
                    status = true;
                    base.Configure();
                }
                else
                {
                    // Outside firmware mode the message groups must be built first; base.Configure
                    // is skipped if building them fails.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        status = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        #endregion
        #endregion
        #region [Validate_TestCase]

        #region [Validate]
        /// <summary>
        /// Validate method which does the validation for all messages
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // One container result; ValidationChanges_FirmwareConfig adds the per-mode results
            // under it.
            PDTestResult testResult = new PDTestResult("PD2 and PD3 Mode","");
            try
            {
                // Runs the base validation first; its return value is not used here.
                base.Validate();
                //if FW Config Mode is Enable
                if (IsFWImple)
                {
                    #region [FirmwareConfig]
                    // Per-mode sub-results are added only in firmware mode.
                    ValidationChanges_FirmwareConfig(testResult);
                    #endregion
                }
                else
                {
                    
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }
        #endregion

        #region [FirmwareConfigValidation]

        #region [ValidationChanges_FirmwareConfig]
        /// <summary>
        /// Validation for Firmware Configuration only
        /// </summary>
        /// <param name="testResult"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // Read with keys 0 to Count-1, so the dictionary must hold contiguous keys
                // starting at 0; a missing key throws, is caught below and skips the remaining
                // modes and the ignore-list step.
                Dictionary<int, PDModeDetails> dictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int ind = 0; ind < dictPDModeIndex.Count; ind++)
                {
                    // Each mode gets its own result, named after its test condition and filled by
                    // ValidateVCONNSwapNew with the mode's spec revision and index.
                    PDTestResult valTestResult = new PDTestResult("PD2 and PD3 Mode", "");
                    valTestResult.TestName = dictPDModeIndex[ind].TestConditionName;
                    ValidateVCONNSwapNew(valTestResult, dictPDModeIndex[ind].rev, ind);
                    // Added even when validation of that mode threw and was caught inside, in
                    // which case it holds none of the seven sub-results.
                    testResult.AddTest(valTestResult);
                }

                // Called once after every mode, with no message, so it scans the stream only when
                // the shared IgnoreList is still empty.
                AddIgnoreList();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region [ValidateVCONNSwapNew]
        /// <summary>
        /// This method validates the VCONN_Swap using new file suppport
        /// </summary>
        /// <param name="revTestResult"></param>
        /// <param name="specRev"></param>
        /// <param name="i"></param>
        private void ValidateVCONNSwapNew(PDTestResult revTestResult, PD_Spec_Revision specRev, int i)
        {
            try
            {
                // Both lists cover the whole Port A capture; the start and stop indices below
                // narrow them to the mode at index i.
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> lstMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int amsStartInd = -1, amsSPInd = -1;
                // Fills amsStartInd and amsSPInd for mode i; the -1 values are overwritten by the
                // out parameters.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStartInd, out amsSPInd, lstAMS, false);

                int msgStartInd = -1, msgSPInd = -1;
                // Fills msgStartInd and msgSPInd, the bounds of mode i within the message list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out msgStartInd, out msgSPInd, lstMsg, false);

                // Bundles the message and AMS slices; the helper searches below are limited to
                // them.
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstMsg, msgStartInd, msgSPInd, lstAMS, amsStartInd, amsSPInd);

                // isFirst is passed by ref into the isWaitResp slot of the validators, so it stays
                // true while the partner answers Wait and turns false once a final reply arrives.
                // resp receives the reject result: true for Reject, Not_Supported, any unexpected
                // reply, or an Accept when the VIF field is NO.
                bool isFirst = true, resp = false;
                // cfgCnt counts final replies (Accept, Reject, Not_Supported or other), cnt counts
                // Wait replies through the vconnSwapCnt slot, and cntr counts sequences that had a
                // reply element.
                int cfgCnt = 0, cnt = 0, cntr = 0;
                // isRespGood, isthirdCfg and isthirdUPDATE mark the first, second and third reply
                // stages. isSecCfg is set by the VCONN presence check and gates check #6, and
                // isTesterInit lets a sequence the tester did not start be graded.
                bool isAMSNotFound = false, isSecCfg = false, isthirdCfg = false,  isRespGood = false, isTesterInit = false, isthirdUPDATE = false;
                // Seven sub-results, one per numbered check; all are added to revTestResult after
                // the loop.
                PDTestResult valOneTestResult = new PDTestResult("VCONN_Swap response check", "TEST.PD.PROT.SRC.8#1");
                PDTestResult valTwoTestResult = new PDTestResult("tVONNSourceOff timer check", "TEST.PD.PROT.SRC.8#2");
                PDTestResult valThreeTestResult = new PDTestResult("Second VCONN_Swap response check", "TEST.PD.PROT.SRC.8#3");
                PDTestResult valFourTestResult = new PDTestResult("PS_RDY check", "TEST.PD.PROT.SRC.8#4");
                PDTestResult valFiveTestResult = new PDTestResult("VCONN present check", "TEST.PD.PROT.SRC.8#5");
                PDTestResult valSixTestResult = new PDTestResult("Third VCONN_Swap response check", "TEST.PD.PROT.SRC.8#6");
                PDTestResult valSevnTestResult = new PDTestResult("PS_RDY holding check", "TEST.PD.PROT.SRC.8#7");

                // Starts as check #2 and switches to check #7 in the third-stage branch, so
                // ValidateVCONNSource grades whichever stage is current.
                PDTestResult curResult = valTwoTestResult;

                #region [Validate VCONN SWAP Accept/Reject]
                // When this helper returns true the method ends here, and none of the seven
                // sub-results are added to revTestResult.
                if (ObjValHelp.ValidateVconnSwapAccept(revTestResult, objCurrentIterationDetail))
                {
                    return;
                }
                // amsind is the check ID used for sequence and packet-boundary lookups; it starts
                // at 1 and changes to 3 or 6 only on the non-PD20 path.
                int loopCnt = 0, amsind = 1;
                // Filled by the validators when the partner sends Accept; Validate_PsRdy_HardReset
                // times the Hard_Reset from that Accept's GoodCRC.
                PDMessage acceptMessage = null;
                // Search parameters for SOP VCONN_Swap sequences across the whole slice; reused
                // whenever the next sequence is fetched after a Wait or a mismatch.
                GetDesiredAMS_Param objGetDesiredAMS_Param_Ext = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.VCONN_Swap, SOP_TYPE.SOP, false, false, false);
                int amsStInd = -1, amsSpInd = -1;
                // The first sequence is located by check ID 1; amsStInd later feeds the lookup of
                // the next check's first packet.
                AtomicMessageSequence curAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsind, objCurrentIterationDetail,out amsStInd,out amsSpInd);
                // loopCnt rises on every pass, so the loop runs at most nCtsWaitCount+1 times.
                // While the partner answers Wait it keeps going; after a final reply it continues
                // only while fewer than three final replies are counted, cntr is below the AMS
                // count and no reject-like reply has been seen.
                do
                {
                    // On a pass after a Wait, once a sequence has already been handled, the stage
                    // flag for the current check ID is cleared so the reply branch runs again, and
                    // the next VCONN_Swap sequence is fetched.
                    if (isFirst && cntr != 0)
                    {
                        if (amsind == 1)
                        {
                            isRespGood = false;
                        }
                        else if (amsind == 3)
                        {
                            isthirdCfg = false;
                        }

                        // cnt, the Wait count so far, is passed to GetDesiredAMS together with the
                        // shared search parameters.
                        curAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param_Ext, true, cnt, AMSStatus.None);
                    }
                    // After a final reply, the next sequence is chosen by stage: PD20 first
                    // searches by message ID, while other revisions look the sequence up by check
                    // ID 3 or 6.
                    if (!isFirst)
                    {
                        if (specRev == PD_Spec_Revision.PD20)
                        {
                            // On the PD20 path check ID 6 is used only for this lookup; amsind
                            // stays 1, so the reply-boundary lookup below still uses 1.
                            var checkID = 6;
                            if (isthirdCfg)
                            {
                                curAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkID, objCurrentIterationDetail,out amsStInd,out amsSpInd);
                                // Marks the third stage, which selects the first-stage grading
                                // rules and the check #6 and #7 paths.
                                isthirdUPDATE = true;
                            }
                            else
                            {
                                var vconnSwapCheckID = 3;
                                // Looks for a VCONN_Swap control message whose msgID equals 3 and
                                // whose global index lies in the inclusive range from iStMsgList
                                // to iSpMsgList.
                                var AnyVCONNSwapfound = objCurrentIterationDetail.msgList.Any(x => (x.msgType == MsgType.ControlMessage) && (x.msgTypeSec == MsgTypeSec.VCONN_Swap) && (x.msgID == vconnSwapCheckID) && (x.ActualGlobalIndex >= objCurrentIterationDetail.iStMsgList) && (!(x.ActualGlobalIndex > objCurrentIterationDetail.iSpMsgList)));

                                if (!AnyVCONNSwapfound)
                                {
                                    // With no such message, the next VCONN_Swap sequence after the
                                    // current one is taken instead.
                                    GetDesiredAMS_Param objGetDesiredAMS_Param_Next = new GetDesiredAMS_Param(curAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.VCONN_Swap, SOP_TYPE.SOP, false, false, false);
                                    curAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param_Next, false, 0, AMSStatus.None);

                                    // True when a VCONN_Swap control message with msgID 6 lies in
                                    // the same inclusive range.
                                    var AnyHardreset = objCurrentIterationDetail.msgList.Any(x => (x.msgType == MsgType.ControlMessage) && (x.msgTypeSec == MsgTypeSec.VCONN_Swap) && (x.msgID == checkID) && (x.ActualGlobalIndex >= objCurrentIterationDetail.iStMsgList) && (!(x.ActualGlobalIndex > objCurrentIterationDetail.iSpMsgList)));
                                    bool status = false;
                                    if (AnyHardreset)
                                    {
                                        var VCONNSwapExp = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkID, objCurrentIterationDetail,out amsStInd,out amsSpInd);
                                        // If either side is null, the lifted comparison is false.
                                        // For example, curAMS at index 5 and the found sequence at
                                        // index 8 give true.
                                        status = curAMS?.AmsIndex < VCONNSwapExp?.AmsIndex;
                                    }
                                    else
                                        status = curAMS?.AmsIndex < objCurrentIterationDetail.iSPAmsList;

                                    // When true, the next sequence may be graded even if the
                                    // tester did not start it, and check #3 passes without reading
                                    // the reply.
                                    if (status)
                                    {
                                        isTesterInit = true;
                                    }
                                }
                                else
                                {
                                    // A msgID 3 message exists, so the sequence for check ID 3 is
                                    // used directly.
                                    AtomicMessageSequence expHardreset = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, vconnSwapCheckID, objCurrentIterationDetail, out amsStInd, out amsSpInd);
                                    curAMS = expHardreset;
                                }
                            }
                        }
                        else
                        {
                            if (isthirdCfg)
                            {
                                // amsind is updated here so that the reply-boundary lookup uses
                                // the same check ID as the sequence lookup.
                                amsind = 6;
                                curAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsind, objCurrentIterationDetail, out amsStInd, out amsSpInd);
                                isthirdUPDATE = true;
                            }
                            else
                            {
                                amsind = 3;
                                curAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsind, objCurrentIterationDetail,out amsStInd,out amsSpInd);
                            }
                        }
                        // Marks the first stage as done, so the next reply goes to the second- or
                        // third-stage branch instead of being graded as check #1.
                        isRespGood = true;
                    }
                    // The first miss only records a warning and lets the pass end; any later pass
                    // that still has no sequence leaves the loop, since isAMSNotFound is never
                    // reset.
                    if (curAMS == null)
                    {
                        if (!isAMSNotFound)
                        {
                            revTestResult.UpdateTestDesc(string.Format("{0} initiated VCONN_Swap message not found.", OriginType.Tester.DeclaredName()),-1,false);
                            revTestResult.UpdateTestResult(TestResult.Warning);
                            isAMSNotFound = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if ((curAMS.m_AMSName == AMSName.VCONN_Swap && curAMS.BIsTesterInit == true) || (curAMS.BIsTesterInit == false && (isTesterInit == true)))
                    {
                        // A reply needs a second element in the expected sequence; element 1 holds
                        // the global index of the partner's reply.
                        if (curAMS.ExpAMS.AmsElement.Count > 1)
                        {

                            int respIndex = curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            // The reply must come before the first packet of the next check ID,
                            // otherwise it is not treated as the first-stage reply.
                            int nextCheckIDPacketStInd = m_ObjPD2Helper.FindPDMessageIndexForNextCheckID(amsind, objCurrentIterationDetail, amsStInd);
                            // First stage: grades check #1 against VCONN_Swap_Accept_Support.
                            // isRespGood is set just before the call and passed as its isFirst
                            // argument, so the first-stage rules apply.
                            if (respIndex < nextCheckIDPacketStInd && !isRespGood)
                            {
                                isRespGood = true;
                                // resp, isFirst, cfgCnt, cnt and acceptMessage are all updated
                                // through the ref slots.
                                ValidateVCONN_Swap_Message(valOneTestResult, respIndex, ref resp, ref isFirst, ref cfgCnt, ref cnt, specRev, ref acceptMessage, isthirdUPDATE, isRespGood);
                            }
                            else if (!resp && !isthirdCfg)
                            {
                                // Second stage: setting isthirdCfg makes the next selection use
                                // check ID 6 and lets the PS_RDY check run later in this pass.
                                isRespGood = false;
                                isthirdCfg = true;
                                // Check #3 reads the partner's reply only for tester-started
                                // sequences; otherwise it passes without inspection.
                                if (!isTesterInit)
                                {
                                    PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respIndex);

                                    if (pdMsg != null)
                                    {
                                        valThreeTestResult.MapPacketDetails(pdMsg, null, null);
                                        // The second reply is judged against
                                        // VCONN_Swap_Reject_Support instead of the accept field.
                                        Status? dr_FP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_Reject_Support);
                                        // A missing VIF value becomes Status.NONE, so neither the
                                        // YES nor the NO grading branch applies.
                                        dr_FP = GetNotNullRef(dr_FP);
                                        // Passes false for isFirst, so the later-stage rules apply
                                        // unless isthirdUPDATE is already set.
                                        resp = VCONN_SwapValidation(dr_FP, pdMsg, valThreeTestResult, ref isFirst, ref cfgCnt, ref cnt, false, specRev, USB_PD_Module_C2_Enums.VCONN_Swap_Reject_Support.DeclaredName(), ref acceptMessage, isthirdUPDATE);

                                        // More Wait replies than nCtsWaitCount fail check #3 and
                                        // end the loop.
                                        if (cnt > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valThreeTestResult.UpdateTestDesc(string.Format("{0} sent {1} more than {2} times.", OriginType.Tester.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                            valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                            // Leaves the do loop at once, skipping the NotTested
                                            // marking at the end of this pass.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        valThreeTestResult.UpdateTestDesc(string.Format("{0} failed to respond VCONN_Swap message", OriginType.PortPartner.DeclaredName()));
                                        valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // cfgCnt still advances, so the three-reply limit in the loop
                                    // condition can be reached.
                                    valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                    cfgCnt++;
                                }
                            }
                            else
                            {
                                // Third stage: check #6 is graded only if the VCONN presence check
                                // set isSecCfg, and check #7 becomes the target of
                                // ValidateVCONNSource.
                                isRespGood = false;
                                isthirdUPDATE = true;
                                if(isSecCfg)
                                ValidateVCONN_Swap_Message(valSixTestResult, respIndex, ref resp, ref isFirst, ref cfgCnt, ref cnt, specRev, ref acceptMessage, isthirdUPDATE, isRespGood);

                                curResult = valSevnTestResult;
                            }

                            // A non-reject final reply in the first or third stage leads to the
                            // PS_RDY and VCONN check on curResult; isRespGood tells it whether
                            // this is the first stage.
                            if (!isFirst && (isRespGood || isthirdUPDATE) && !resp)
                            {
                                // With isRespGood false (check #7), a missing tester PS_RDY is
                                // graded through the Hard_Reset timing instead of a warning.
                                ValidateVCONNSource(curResult, curAMS, isRespGood, specRev, acceptMessage, objCurrentIterationDetail);
                            }
                            else if (!isFirst)
                            {
                                // In the second stage, after a non-reject reply, the partner must
                                // send PS_RDY.
                                if (isthirdCfg && !resp)
                                {
                                    //Validation for PS_RDY
                                    ValidateMsgSeq msgSettyp = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.None);
                                    // The grouped command packet index bounds the search;
                                    // GetPDMessage scans from the reply index up to it, or to the
                                    // end of the list when it is 0 or negative.
                                    int msgIndex = m_ObjPD2Helper.GetIndexOfGrpCmdPacket(objCurrentIterationDetail.msgList, curAMS, IsFWImple);
                                    PDMessage psrdy = GetPDMessage(objCurrentIterationDetail.msgList, msgSettyp, SOP_TYPE.SOP,respIndex, msgIndex);
                                    if (psrdy != null)
                                    {
                                        // Besides the type that GetPDMessage already matched,
                                        // passing check #4 needs a message not sent by the tester.
                                        if ((psrdy.msgType == MsgType.PS_RDY) && (!psrdy.IsTesterMsg))
                                        {
                                            valFourTestResult.UpdateTestDesc(string.Format("{0} sent PS_RDY message after sent Accept.", OriginType.PortPartner.DeclaredName()), -1, false);
                                            valFourTestResult.UpdateTestResult(TestResult.Pass);
                                            // The return value decides whether check #6 is graded
                                            // in the third stage.
                                            isSecCfg = VCONNNon_CCLinePresentCheck(valFiveTestResult, psrdy);
                                        }
                                        else
                                        {
                                            valFourTestResult.UpdateTestDesc(string.Format("{0} sent {1} message", OriginType.PortPartner.DeclaredName(), psrdy.msgType.DeclaredName()),-1,false);
                                            valFourTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        valFourTestResult.UpdateTestDesc(string.Format("{0} did not send {1} message", OriginType.PortPartner.DeclaredName(), MsgType.PS_RDY.DeclaredName()), -1, false);
                                        valFourTestResult.UpdateTestResult(TestResult.Fail);
                                        // Without PS_RDY, check #5 is graded from
                                        // Src_to_VCONN_Source_Support: YES fails, NO passes, and
                                        // an unset value fails.
                                        Status? dr_FP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support);
                                        dr_FP = GetNotNullRef(dr_FP);
                                        if (dr_FP == Status.YES)
                                        {
                                            valFiveTestResult.UpdateTestDesc(string.Format("{0} field is {1} and {2} respond {3}/{4} to {5} message", USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support.DeclaredName() ,dr_FP?.DeclaredName(),OriginType.PortPartner.DeclaredName(),MsgType.Reject.DeclaredName(), MsgType.Not_Supported.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()) );
                                            valFiveTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            if (dr_FP == Status.NO)
                                            {
                                                valFiveTestResult.UpdateTestDesc(string.Format("{0} field is {1}", USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support.DeclaredName(), dr_FP?.DeclaredName()));
                                                valFiveTestResult.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                valFiveTestResult.UpdateTestDesc(string.Format("{0} field value not updated in VIF file", USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support.DeclaredName()));
                                                valFiveTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                    }
                                }
                            }
                            // Counts only sequences that had a reply element, which bounds the
                            // loop by the number of sequences in the slice.
                            cntr++;
                        }
                        else
                        {
                            // A sequence without a reply element fails the mode result, and cntr
                            // is not advanced.
                            revTestResult.UpdateTestDesc(string.Format("{0} initiated response message not found.", OriginType.PortPartner.DeclaredName()), -1, false);
                            revTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // A sequence that is neither a tester VCONN_Swap nor allowed by
                        // isTesterInit is skipped by fetching the next one.
                        curAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param_Ext, true, cnt, AMSStatus.None);
                    }
                    // Advances on every pass, including passes with skipped or missing sequences.
                    loopCnt++;
                    // After a reject-like reply or while still waiting, the checks not yet reached
                    // are marked NotTested; the stage flags decide which ones.
                    if (resp | isFirst)
                    {
                        UpdateTestResultFor_ALL(valOneTestResult, valTwoTestResult, valThreeTestResult, valFourTestResult, valFiveTestResult, valSixTestResult,valSevnTestResult, isRespGood,isthirdCfg,isthirdUPDATE);
                    }
                } while ((loopCnt <= PDSpecLimits.nCtsWaitCount) && (isFirst || (!isFirst && cfgCnt < 3 && cntr < objCurrentIterationDetail.amsList.Count && !resp)));

                // All seven sub-results are handed to AddTestResult in check order.
                m_ObjPD2Helper.AddTestResult(revTestResult,valOneTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valTwoTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valThreeTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valFourTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valFiveTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valSixTestResult);
                m_ObjPD2Helper.AddTestResult(revTestResult, valSevnTestResult);
                #endregion
            }
            catch (Exception ex)
            {
                // An exception ends the method; sub-results not yet added are dropped.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #region [ValidateVCONNSource]
        /// <summary>
        /// Grades the tester's PS_RDY after an Accept by sampling VCONN on a measurement channel.
        /// If the tester sent no PS_RDY and this is not the first stage, it grades the partner's
        /// Hard_Reset instead.
        /// </summary>
        private void ValidateVCONNSource(PDTestResult valTestResult, AtomicMessageSequence curAMS, bool isFirstCfg, PD_Spec_Revision specRev, PDMessage acceptMessage, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Element 2 holds the PS_RDY index; with fewer elements the check passes, with a note
            // that the timer does not apply to Reject or Not_Supported.
            if (curAMS.ExpAMS.AmsElement.Count > 2)
            {
                int respMsgInd = curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;

                // A negative index means no PS_RDY was matched to the sequence.
                if (respMsgInd < 0)
                {
                    // In the first stage a missing tester PS_RDY is only a warning.
                    if (isFirstCfg)
                    {
                        valTestResult.UpdateTestResult(TestResult.Warning);
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to sent the {1} message", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()),-1,false);
                    }
                    else
                    {
                        // In a later stage, a missing tester PS_RDY is graded by looking for the
                        // partner's Hard_Reset.
                        Validate_PsRdy_HardReset(curAMS, valTestResult, specRev, acceptMessage, objCurrentIterationDetail);
                    }
                }
                else
                {
                    PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respMsgInd);

                    if (pdMsg != null)
                    {
                        // Only a PS_RDY sent by the tester is measured; any other message fails.
                        if ((pdMsg.msgType == MsgType.PS_RDY) && (pdMsg.IsTesterMsg))
                        {
                            // Logs the PS_RDY start time at error level.
                            FWHost.WriteToDebugLogger(DebugModeType.Error, "VCONN measure time:" + pdMsg.dStartTime.ToString());

                            // An active CC line of 1 is sampled on channel 4; any other value is
                            // sampled on channel 5.
                            long ccLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                            double Vol_Val = 0.0;
                            // Divides the limit by 1000 before it is added to the PS_RDY stop
                            // time.
                            double tVCONNSourceOff_sec = PDSpecLimits.tVCONNSourceOff / 1000;
                            //update code for getting the Voltage Values
                            if (ccLine == 1)
                            {
                                // Asks for a clock tick on channel 4, given the PS_RDY end plus
                                // tVCONNSourceOff and VConn_Min_V; a result of 0 is treated as no
                                // tick.
                                var time = FWHost.RTDataManager.GetClockTickForValue(4, pdMsg.dStopTime + tVCONNSourceOff_sec, 0.01, PDSpecLimits.VConn_Min_V);

                                var reqtime = 0.0;
                                if (time != 0)
                                {
                                    reqtime = FWHost.RTDataManager.GetTimeForTicks(time);
                                }
                                else
                                {
                                    // No tick found: samples at the fixed time, PS_RDY end plus
                                    // tVCONNSourceOff.
                                    reqtime = pdMsg.dStopTime + tVCONNSourceOff_sec;
                                }

                                // Averages the channel around the chosen time with the 0.01
                                // argument.
                                Vol_Val = FWHost.RTDataManager.GetAverageValue(4, reqtime, 0.01, true);
                            }
                            else
                            {
                                // The same steps as above, on channel 5.
                                var time = FWHost.RTDataManager.GetClockTickForValue(5, pdMsg.dStopTime + tVCONNSourceOff_sec, 0.01, PDSpecLimits.VConn_Min_V);
                                var reqtime = 0.0;
                                if (time != 0)
                                {
                                    reqtime = FWHost.RTDataManager.GetTimeForTicks(time);
                                }
                                else
                                {
                                    reqtime = pdMsg.dStopTime + tVCONNSourceOff_sec;
                                }

                                Vol_Val = FWHost.RTDataManager.GetAverageValue(5, reqtime, 0.01, true);
                            }

                            // Passes when the reading is at or below VConn_Min_V or at or above
                            // VConn_Max_V; a reading exactly equal to the minimum counts as VCONN
                            // not present.
                            if (Vol_Val <= PDSpecLimits.VConn_Min_V || Vol_Val >= PDSpecLimits.VConn_Max_V)
                            {
                                valTestResult.UpdateTestDesc("VCONN not present at non CC line.The measured VCONN voltage is " + Vol_Val.ToString("#0.####") + "V.",-1,false);
                                valTestResult.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                valTestResult.UpdateTestDesc("VCONN present at non CC line.The measured VCONN voltage is " + Vol_Val.ToString("#0.####") + "V.",-1,false);
                                valTestResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("{0} sent incorrect message instead of {1} message.", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                            valTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("{0} not sent {1} message.", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            else
            {
                valTestResult.UpdateTestDesc(string.Format("{0}(25ms) timer is not valid when {1} respond {2} or {3} to {4} message", PDSpecLimits.tVCONNSourceOff, OriginType.PortPartner.DeclaredName(), MsgType.Not_Supported.DeclaredName(), MsgType.Reject.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                // Reached when the sequence has no PS_RDY element.
                valTestResult.UpdateTestResult(TestResult.Pass);
            }
        }
        #endregion
        #region [VCONN_SwapValidation]
        /// <summary>
        /// This method is used to validate VCONN Swap between sent and received.
        /// </summary>
        /// <param name="dr_FP">VIF field value.</param>
        /// <param name="pdMsg">PD message Received.</param>
        /// <param name="testCaseResult">Expected test Result</param>
        private bool VCONN_SwapValidation(Status? dr_FP, PDMessage pdMsg, PDTestResult testCaseResult, ref bool isWaitResp, ref int cfgCnt, ref int vconnSwapCnt, bool isFirst, PD_Spec_Revision specRev, string vifField,ref PDMessage acceptMsg,bool isThirdConfig)
        {
            // The reject-like result returned to the caller and stored in its resp flag.
            bool isRejectResp = false;
            // Built once for all outcomes; callers pass a non-null value from GetNotNullRef, so
            // DeclaredName always has a value to read.
            string des = string.Format("{0} respond {1} to {2} message at protocol index {3} and {4} field is {5}", OriginType.PortPartner.DeclaredName(), pdMsg.msgType.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), pdMsg.ActualGlobalIndex, vifField, dr_FP?.DeclaredName());

            // Initial-stage rules apply in the first stage or once the third stage is set; the
            // bitwise | evaluates both flags and gives the same result as ||.
            if (isFirst | (isThirdConfig))
            {
                // PD20: Not_Supported and Reject both pass when the VIF field is NO and fail when
                // it is YES; with NONE the result is left unchanged. For example, Reject with the
                // field YES fails, adds 1 to cfgCnt and returns true.
                if (specRev == PD_Spec_Revision.PD20)
                {
                    if (pdMsg.msgType == MsgType.Not_Supported)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.NO)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Pass);
                        }
                        else if (dr_FP == Status.YES)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                        }

                        return isRejectResp;
                    }
                    else if (pdMsg.msgType == MsgType.Reject)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.NO)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Pass);
                        }
                        else if (dr_FP == Status.YES)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                        }
                        return isRejectResp;
                    }
                }
                else
                {
                    // Other revisions: Not_Supported passes only when the field is YES, while
                    // Reject, Accept and Wait fall through to ValidateAcceptSequence_Message.
                    if (pdMsg.msgType == MsgType.Not_Supported)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.NO)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                        }
                        else if (dr_FP == Status.YES)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Pass);
                        }
                        return isRejectResp;
                    }
                }
                // Accept, Wait and any reply not handled above are graded there, and that method
                // sets isRejectResp by ref.
                ValidateAcceptSequence_Message(ref acceptMsg, pdMsg, ref isRejectResp, ref isWaitResp, ref vconnSwapCnt, ref cfgCnt, dr_FP, testCaseResult, des);
            }
            else
            {
                // Later stage on PD20: Not_Supported always fails whatever the VIF field says, and
                // Reject is graded as in the first stage.
                if (specRev == PD_Spec_Revision.PD20)
                {
                    if (pdMsg.msgType == MsgType.Not_Supported)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        testCaseResult.UpdateTestDesc(string.Format("{0} respond {1} to {2} message at protocol index {3}", OriginType.PortPartner.DeclaredName(), pdMsg.msgType.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), pdMsg.ActualGlobalIndex), -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                        return isRejectResp;
                    }
                    else if (pdMsg.msgType == MsgType.Reject)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.NO)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Pass);
                        }
                        else if (dr_FP == Status.YES)
                        {
                            testCaseResult.UpdateTestDesc(des, -1, false);
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                        }

                        return isRejectResp;
                    }
                }
                else
                {
                    // Later stage on other revisions: Not_Supported always fails.
                    if (pdMsg.msgType == MsgType.Not_Supported)
                    {
                        isRejectResp = true;
                        cfgCnt++;
                        isWaitResp = false;
                        testCaseResult.UpdateTestDesc(des, -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                        return isRejectResp;
                    }
                }
                ValidateAcceptSequence_Message(ref acceptMsg, pdMsg, ref isRejectResp, ref isWaitResp, ref vconnSwapCnt, ref cfgCnt, dr_FP, testCaseResult, des);
            }
            // Reached only after ValidateAcceptSequence_Message has set isRejectResp, since every
            // other branch returns early.
            return isRejectResp;
        }
        #endregion
        #region [GetNotNullRef]
        /// <summary>
        /// Maps a null VIF value to Status.NONE, so the three cases YES, NO and unset can be
        /// compared directly.
        /// </summary>
        private Status? GetNotNullRef(Status? accPR_SRC)
        {
            if (accPR_SRC == null)
                accPR_SRC = Status.NONE;
            return accPR_SRC;
        }
        #endregion
        /// <summary>
        /// Returns the match at the requested occurrence, or null when there is none.
        /// </summary>
        public PDMessage GetPDMessage(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.SOP, int startIndex = 0, int stopIndex = 0)
        {
            PDMessage rtn = null;
            try
            {
                int tempCnt = 0;

                // A stopIndex of 0 or less means the search runs to the end of the list.
                if (!(stopIndex > 0)) stopIndex = msglist.Count;

                for (int i = startIndex; i < stopIndex; i++)
                {
                    // A match needs the same type, tester flag and SOP type as the request.
                    if (msglist[i].msgType == Getmsgtype.MsgTyp && msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg && msglist[i].sopType == Getmsgtype.soptype)
                    {
                        int consecutiveIndex = (i + 1);
                        if (consecutiveIndex < msglist.Count)
                        {
                            // When the next message has the same type, this one is skipped, so in
                            // a run of repeats only the last one counts. For example, searching
                            // [Accept, PS_RDY, PS_RDY] for PS_RDY skips index 1 and returns index
                            // 2 for occurrence 0.
                            if ((msglist[consecutiveIndex].msgType == Getmsgtype.MsgTyp && msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg))
                                continue;
                        }

                        // iOccurnInd selects which counted match is returned: 0 gives the first
                        // and 1 the second.
                        if (tempCnt < Getmsgtype.iOccurnInd)
                        {
                            tempCnt++;
                        }
                        else
                        {
                            // Also writes the found index into MsgInd on the object held in the
                            // list.
                            rtn = msglist[i];
                            //found
                            rtn.MsgInd = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An index outside the list, for example a stopIndex beyond Count, throws, is
                // logged and yields null.
                rtn = null;
                FWHost.WriteToDebugLogger(DebugModeType.Error, "GetPDMessage()" + ex);
            }
            return rtn;
        }
        #region [VCONNNon_CCLinePresentCheck]
        /// <summary>
        /// Grades check #5 and returns true when check #6 should be graded.
        /// </summary>
        private bool VCONNNon_CCLinePresentCheck(PDTestResult valFiveTestResult, PDMessage psRdyPdMsg)
        {
            bool isSecCfg = false;
            try
            {
                Status? Type_C_Sources_VCONN = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support);
                Type_C_Sources_VCONN = GetNotNullRef(Type_C_Sources_VCONN);
                // With Src_to_VCONN_Source_Support set to YES, the check passes without measuring
                // and returns true.
                if (Type_C_Sources_VCONN == Status.YES)
                {
                    valFiveTestResult.UpdateTestDesc("Type_C_Sources_VCONN field is YES");
                    valFiveTestResult.UpdateTestResult(TestResult.Pass);
                    isSecCfg = true;
                }
                else
                {
                    if (Type_C_Sources_VCONN == Status.NO)
                    {
                        // Uses the same channel choice as ValidateVCONNSource, but the lookup
                        // starts at the PS_RDY start time with no added delay.
                        long ccLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                        double Vol_Val = 0.0;
                        //update code for getting the Voltage Values
                        if (ccLine == 1)
                        {
                            var time = FWHost.RTDataManager.GetClockTickForValue(4, psRdyPdMsg.dStartTime, 0.01, PDSpecLimits.VConn_Min_V);

                            var reqtime = 0.0;
                            if (time != 0)
                            {
                                reqtime = FWHost.RTDataManager.GetTimeForTicks(time);
                            }
                            else
                            {
                                reqtime = psRdyPdMsg.dStartTime;
                            }

                            Vol_Val = FWHost.RTDataManager.GetAverageValue(4, reqtime, 0.01, true);
                        }
                        else
                        {
                            var time = FWHost.RTDataManager.GetClockTickForValue(5, psRdyPdMsg.dStartTime, 0.01, PDSpecLimits.VConn_Min_V);

                            var reqtime = 0.0;
                            if (time != 0)
                            {
                                reqtime = FWHost.RTDataManager.GetTimeForTicks(time);
                            }
                            else
                            {
                                reqtime = psRdyPdMsg.dStartTime;
                            }

                            Vol_Val = FWHost.RTDataManager.GetAverageValue(5, reqtime, 0.01, true);
                        }

                        // The reverse of ValidateVCONNSource: a reading at or beyond either limit
                        // fails here, and a reading strictly between them passes and enables check
                        // #6.
                        if (Vol_Val <= PDSpecLimits.VConn_Min_V || Vol_Val >= PDSpecLimits.VConn_Max_V)
                        {
                            valFiveTestResult.UpdateTestDesc(string.Format("{0} VCONN not present at non CC line.The measured VBUS voltage is {1}V.", OriginType.Tester.DeclaredName(), Vol_Val.ToString("#0.####")),-1,false);
                            valFiveTestResult.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            valFiveTestResult.UpdateTestDesc(string.Format("{0} VCONN present at non CC line.The measured VBUS voltage is {1}V.", OriginType.Tester.DeclaredName(), Vol_Val.ToString("#0.####")), -1, false);
                            valFiveTestResult.UpdateTestResult(TestResult.Pass);
                            isSecCfg = true;
                        }
                    }
                    else
                    {
                        // An unset VIF value fails the check and returns false.
                        valFiveTestResult.UpdateTestDesc(string.Format("{0} field value not updated in VIF file", USB_PD_Module_C2_Enums.Src_to_VCONN_Source_Support.DeclaredName()));
                        valFiveTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSecCfg;
        }
        #endregion
        #region [ValidateVCONN_Swap_Message]
        /// <summary>
        /// This method validates the response to the VCONN_Swap message.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="respIndex"></param>
        /// <param name="isRejectResp"></param>
        /// <param name="isWaitResp"></param>
        /// <param name="cfgCnt"></param>
        /// <param name="vconnSwapCnt"></param>
        /// <param name="specRev"></param>
        /// <param name="acceptMessage"></param>
        /// <param name="isThirdConfig"></param>
        /// <param name="isFirst"></param>
        private void ValidateVCONN_Swap_Message(PDTestResult valTestResult, int respIndex, ref bool isRejectResp, ref bool isWaitResp, ref int cfgCnt, ref int vconnSwapCnt, PD_Spec_Revision specRev, ref PDMessage acceptMessage, bool isThirdConfig, bool isFirst)
        {
            // Grades the reply at respIndex against VCONN_Swap_Accept_Support and reports too many
            // Wait replies.
            try
            {
                PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(respIndex);
                if (pdMsg != null)
                {
                    valTestResult.MapPacketDetails(pdMsg, null, null);
                    Status? dr_FP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_Swap_Accept_Support);
                    dr_FP = GetNotNullRef(dr_FP);
                    // Its isWaitResp slot is the caller's isFirst, so a Wait keeps the caller in
                    // its waiting state.
                    isRejectResp = VCONN_SwapValidation(dr_FP, pdMsg, valTestResult, ref isWaitResp, ref cfgCnt, ref vconnSwapCnt, isFirst, specRev, USB_PD_Module_C2_Enums.VCONN_Swap_Accept_Support.DeclaredName(), ref acceptMessage, isThirdConfig);

                    // Checked after grading, so a failure is added here when more than
                    // nCtsWaitCount Wait replies have been counted.
                    if (vconnSwapCnt > PDSpecLimits.nCtsWaitCount)
                    {
                        valTestResult.UpdateTestDesc(string.Format("{0} resent {1} more than {2} times.", OriginType.Tester.DeclaredName(), MsgType.VCONN_Swap.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        return;
                    }

                    // On PD20 a Wait reply fails the check.
                    if (isWaitResp && specRev == PD_Spec_Revision.PD20)
                    {
                        valTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message.", OriginType.PortPartner.DeclaredName(), MsgType.Wait.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        return;
                    }
                }
                else
                {
                    // respIndex does not resolve to a message in the stream.
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} message", OriginType.PortPartner.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #region [Validate_PsRdy_HardReset]
        /// <summary>
        /// Used when the tester sent no PS_RDY after an Accept: it looks for a partner Hard_Reset
        /// and checks its delay from the Accept's GoodCRC.
        /// </summary>
        private void Validate_PsRdy_HardReset(AtomicMessageSequence curAMS, PDTestResult valTwoTestResult, PD_Spec_Revision specRev, PDMessage acceptMessage, CurrentIterationDetails objCurrentIterationDetailt)
        {
            try
            {
                ValidateMsgSeq msgSettyp = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.None);
                // The search is given the Accept's global index; acceptMessage must therefore have
                // been set by an earlier Accept reply.
                PDMessage hardreset = m_ObjPD2Helper.GetPDMsgFromList(objCurrentIterationDetailt.msgList, msgSettyp, acceptMessage.ActualGlobalIndex);
                // Accepts only a partner Hard_Reset; a null or tester-sent message goes to the
                // failure branch.
                if (hardreset != null && hardreset.msgType == MsgType.Hard_Reset && (!hardreset.IsTesterMsg))
                {
                    // The Hard_Reset goes into the shared ignore list, which also makes the later
                    // no-argument scan in AddIgnoreList skip.
                    AddIgnoreList(hardreset);

                    // Finds the GoodCRC for the Accept; if none is found, this method sets no
                    // timing grade.
                    PDMessage GoodCRC = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(valTwoTestResult, objCurrentIterationDetailt.msgList, acceptMessage.msgType, SOP_TYPE.SOP, 0, false, true, acceptMessage.ActualGlobalIndex);

                    double timeDiffHRSec = 0;
                    if (GoodCRC != null)
                    {
                        #region [D.8 - Hard Reset Not Received After Sent VCONN Swap Msg.]
                        // The gap is scaled by PDSpecLimits.Thousand to compare with ms limits.
                        // For example, with Thousand at 1000, a GoodCRC end of 1.000 and a
                        // Hard_Reset start of 1.060 give 60.
                        timeDiffHRSec = (hardreset.dStartTime - GoodCRC.dStopTime) * PDSpecLimits.Thousand;
                        if (specRev == PD_Spec_Revision.PD20)
                        {
                            // PD20 passes only inside the inclusive window from
                            // tVCONNSourceTimeout_Min to tVCONNSourceTimeout_Max.
                            if ((timeDiffHRSec >= PDSpecLimits.tVCONNSourceTimeout_Min) && (timeDiffHRSec <= PDSpecLimits.tVCONNSourceTimeout_Max))
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                valTwoTestResult.UpdateTestDesc(string.Format("{0} sent the {1} message within the min={2}ms and max={3}ms.Obtained time is {4} ms", OriginType.PortPartner.DeclaredName(), hardreset.msgType.DeclaredName(), PDSpecLimits.tVCONNSourceTimeout_Min, PDSpecLimits.tVCONNSourceTimeout_Max, timeDiffHRSec));
                            }
                            else
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                valTwoTestResult.UpdateTestDesc(string.Format("{0} failed to sent the {1} message within the min={2}ms and max={3}ms.Obtained time difference is {4} ms", OriginType.PortPartner.DeclaredName(), hardreset.msgType.DeclaredName(), PDSpecLimits.tVCONNSourceTimeout_Min, PDSpecLimits.tVCONNSourceTimeout_Max, timeDiffHRSec));
                            }
                        }
                        else
                        {
                            // Other revisions pass only when the gap is strictly greater than
                            // tVCONNSourceOn.
                            if (timeDiffHRSec > PDSpecLimits.tVCONNSourceOn)
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                valTwoTestResult.UpdateTestDesc(string.Format("{0}  sent the '{1}' message after the max={2} ms. The obtained time is {3} ms.", OriginType.PortPartner.DeclaredName(), hardreset.msgType.DeclaredName(), PDSpecLimits.tVCONNSourceOn, timeDiffHRSec));
                            }
                            else
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                valTwoTestResult.UpdateTestDesc(string.Format("{0} failed to sent the {1} message after the max={2}ms.Obtained time is {3} ms", OriginType.PortPartner.DeclaredName(), hardreset.msgType.DeclaredName(), PDSpecLimits.tVCONNSourceOn, timeDiffHRSec));

                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // A missing or tester-sent Hard_Reset fails the check.
                    valTwoTestResult.UpdateTestDesc(string.Format("{0} failed to sent {1} message", OriginType.PortPartner.DeclaredName(), MsgType.Hard_Reset.DeclaredName()));
                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #region [UpdateTestResultFor_ALL]
        /// <summary>
        /// Marks the checks not yet reached as NotTested; the three flags come from the caller's
        /// stage flags, in order.
        /// </summary>
        private void UpdateTestResultFor_ALL(PDTestResult objOneTestResult, PDTestResult objTwoTestResult, PDTestResult objThreeTestResult, PDTestResult objFourTestResult, PDTestResult objFiveTestResult, PDTestResult objSixTestResult,PDTestResult objSevenTestResult, bool isFirstCfg, bool isSecCfg, bool isthirdCfg)
        {
            try
            {
                // First stage reached: checks #2 to #7 are set to NotTested through the helper.
                if (isFirstCfg)
                {
                    //Add Test Result
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, objTwoTestResult, objThreeTestResult, objFourTestResult, objFiveTestResult, objSixTestResult, objSevenTestResult);
                }
                else if (isSecCfg)
                {
                    //Add Test Result
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, objFourTestResult, objFiveTestResult, objSixTestResult, objSevenTestResult);

                }
                else
                {
                    // Neither flag set: only check #7 is marked.
                    objSevenTestResult.UpdateTestResult(TestResult.NotTested);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #region [ValidateAcceptSequence_Message]
        /// <summary>
        /// Handles Wait, Accept, Reject and any other reply, updating the caller's flags and
        /// counters by ref.
        /// </summary>
        private void ValidateAcceptSequence_Message(ref PDMessage acceptMsg, PDMessage pdMsg, ref bool isRejectResp, ref bool isWaitResp, ref int vconnSwapCnt, ref int cfgCnt, Status? dr_FP, PDTestResult testCaseResult, string des)
        {
            try
            {
                // Wait is not final: cfgCnt does not change and only the Wait count rises.
                if (pdMsg.msgType == MsgType.Wait)
                {
                    isRejectResp = false;
                    isWaitResp = true;
                    vconnSwapCnt++;
                }
                else if (pdMsg.msgType == MsgType.Accept)
                {
                    // The Accept is kept so that a later Hard_Reset can be timed from its GoodCRC.
                    acceptMsg = pdMsg;
                    isRejectResp = false;
                    // Counts as a final reply toward the three-reply limit.
                    cfgCnt++;
                    isWaitResp = false;
                    if (dr_FP == Status.NO)
                    {
                        // An Accept while the VIF field is NO fails and counts as reject-like,
                        // which stops the caller's loop.
                        isRejectResp = true;
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                        testCaseResult.UpdateTestDesc(des, -1, false);
                    }
                    else if (dr_FP == Status.YES)
                    {
                        testCaseResult.UpdateTestDesc(des, -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Pass);
                    }
                }
                else if (pdMsg.msgType == MsgType.Reject)
                {
                    cfgCnt++;
                    isWaitResp = false;
                    isRejectResp = true;
                    if (dr_FP == Status.NO)
                    {
                        testCaseResult.UpdateTestDesc(des, -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Pass);
                    }
                    else if (dr_FP == Status.YES)
                    {
                        testCaseResult.UpdateTestDesc(des, -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // Any other reply fails and counts as a final, reject-like reply.
                    isRejectResp = true;
                    cfgCnt++;
                    isWaitResp = false;
                    testCaseResult.UpdateTestDesc(string.Format("{0} respond {1} message to {2}", OriginType.PortPartner.DeclaredName(), pdMsg.msgType.DeclaredName(), MsgType.VCONN_Swap.DeclaredName()), -1, false);
                    testCaseResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #region [AddIgnoreList]
        /// <summary>
        /// With no argument, it scans the capture only when the shared IgnoreList is empty; with a
        /// message, it adds that Hard_Reset directly.
        /// </summary>
        private void AddIgnoreList(PDMessage hardResetMessage = null)
        {
            try
            {
                // Entries added earlier in this run, for example by Validate_PsRdy_HardReset, make
                // the scan skip.
                if (hardResetMessage == null && m_ObjPD2Helper.IgnoreList.Count == 0)
                {
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Only VCONN_Swap sequences marked Complete are scanned.
                    List<AtomicMessageSequence> PRSwpAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.FindAll(x => x.m_AMSName == AMSName.VCONN_Swap && x.AMSCompletionStatus == AMSStatus.Complete);
                    if (PRSwpAMS.Count > 0)
                    {
                        for (int i = 0; i < PRSwpAMS.Count; i++)
                        {
                            // Element 0 is the sequence's first message; the forward scan starts
                            // at its index.
                            int PRSwpIndex = PRSwpAMS[i].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative index ends the whole method, so later sequences are not
                            // scanned.
                            if (PRSwpIndex < 0)
                            {
                                return;
                            }
                            // Searches forward to the end of the capture and adds only the first
                            // partner Hard_Reset. Two sequences that come before the same
                            // Hard_Reset each add an entry for it.
                            for (int j = PRSwpIndex; j < msgList.Count; j++)
                            {
                                var pdMsg = msgList[j];
                                if (pdMsg != null)
                                {
                                    if (pdMsg.msgType == MsgType.Hard_Reset && (!pdMsg.IsTesterMsg))
                                    {
                                        // The entry is keyed by the Hard_Reset's global index.
                                        HRSRExp = new ComValIgnMod(pdMsg.ActualGlobalIndex, false, CommonValTypeEn.MSGHDR, false, null, false, AMSName.None, MsgType.Hard_Reset, VDM_CMD.NONE, VDM_CMD_Type.RESERVED_VDM);
                                        m_ObjPD2Helper.IgnoreList.Add(HRSRExp);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (hardResetMessage != null)
                {
                    // Unlike the scan, this adds an entry even when the list already holds
                    // entries.
                    HRSRExp = new ComValIgnMod(hardResetMessage.ActualGlobalIndex, false, CommonValTypeEn.MSGHDR, false, null, false, AMSName.None, MsgType.Hard_Reset, VDM_CMD.NONE, VDM_CMD_Type.RESERVED_VDM);
                    m_ObjPD2Helper.IgnoreList.Add(HRSRExp);
                }
            }
            catch (Exception ex)
            {
                // Logs the method name, obtained through reflection, together with the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
