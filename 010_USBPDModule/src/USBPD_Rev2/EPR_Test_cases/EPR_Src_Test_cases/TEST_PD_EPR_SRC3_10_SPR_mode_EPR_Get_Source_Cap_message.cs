/*
 * Checks a captured USB PD exchange in which the tester sends EPR_Get_Source_Cap while in SPR
 * mode, and judges the DUT's reply against its VIF EPR-support flags. Configure requests one test
 * condition and queues the test-init command before the base configuration runs. Validate
 * registers ignore rules and runs the base validation. It then walks each PD mode entry, slicing
 * the captured message and AMS lists per iteration and passing each slice to
 * ValIncorrectObjectPosition. That method finds the EPR_Get_Src_Cap AMS and judges the reply
 * through ValidateEPRGetSourceCapMsg; only when a reply index comes back does Step5Validation
 * check the later EPR enter acknowledgement and Soft_Reset.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case built on USBPD_2_TestCase, which supplies m_ObjPD2Helper, m_ObjConfHelp and
    /// objEprSrcHelper used throughout.
    /// </summary>
    class TEST_PD_EPR_SRC3_10_SPR_mode_EPR_Get_Source_Cap_message : USBPD_2_TestCase
    {
        /// <summary>
        /// Set in Validate from each PD mode entry before ValIncorrectObjectPosition runs, and read
        /// by ValidateEPRGetSourceCapMsg to decide whether an EPR-capable DUT's reply must be
        /// re-read from its last chunk.
        /// </summary>
        AppFrameWork.PDM_TestConditions currentTestCondition;

        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Full port A message list, assigned in Validate; ValIncorrectObjectPosition passes it to
        /// Step5Validation as the list to search, so it must be set before that call.
        /// </summary>
        List<PDMessage> MsgLst = null;

        Status? EPRSupportStatus = null;

        public TEST_PD_EPR_SRC3_10_SPR_mode_EPR_Get_Source_Cap_message(TestCaseHelper.TestCaseDetails objtstCaseDetails,
           USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USB_PD_2_EPR_ONLY;
            // Taken from the host when the test object is built.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {

            bool bConfigureOk = false;
            try
            {
                bConfigureOk = true;
                // The count is set before the message group is built and before base.Configure
                // runs, so both see one test condition.
                m_ObjPD2Helper.TestConditionCount = 1;
                // The test-specific group is queued first so that base.Configure works with it
                // already in place.
                ConstructAfterPDCMessageGroup();
                base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bConfigureOk;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bConstructOk = false;
            try
            {
                // Passes 20 with this test's enum to SetTestId; the returned ID tags the test-init
                // command added below.
                int TestID_inMessageGrp = m_ObjPD2Helper.SetTestId(20, ObjTestCaseDetails.TestCaseEnum);
                // Test Init Send message
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestID_inMessageGrp, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bConstructOk;
        }

        public override PDTestResult Validate()
        {
            List<PDOEnum> PDOList = new List<PDOEnum>();
            PDOList.Add(PDOEnum.EPRModes);
            // Registered before base.Validate with AMS index -1. It covers the Discover SVIDs
            // vendor ID check on initiator Enter_Mode VDMs in the EPR_Enter_Mode AMS, with the
            // EPRModes PDO element given as the ignored element.
            ComValIgnMod objFM2 = new ComValIgnMod(-1, false, CommonValTypeEn.VDM_Discover_SVIDS_Vendor_Id,
                ignElements: PDOList,
                skipAMS: AMSName.EPR_Enter_Mode, skipMsg: MsgType.NONE, vdmCmd: VDM_CMD.Enter_Mode, vdmCmdTy: VDM_CMD_Type.INITIATOR);
            m_ObjPD2Helper.IgnoreList.Add(objFM2);
            // Called before base.Validate so that it takes effect for the base checks.
            m_ObjPD2Helper.Updatechunkdetails(true, true);
            base.Validate();
            // This rule is added after base.Validate has run, so the base checks do not see it;
            // only later checks that read IgnoreList do.
            ComValIgnMod objFM1 = new ComValIgnMod(-1, true, CommonValTypeEn.VDO_Header_Flag_Rerserved_4,
                skipAMS: AMSName.Enter_Mode, skipMsg: MsgType.NONE, vdmCmd: VDM_CMD.Enter_Mode, vdmCmdTy: VDM_CMD_Type.INITIATOR);
            m_ObjPD2Helper.IgnoreList.Add(objFM1);
            // Parent result that gets one child per PD mode iteration; it is returned even if the
            // loop throws, holding the children added so far.
            PDTestResult objTestCase = new PDTestResult("TEST_PD_EPR_SRC3_10_SPR_mode_EPR_Get_Source_Cap_message", "");
            try
            {
                // The first iteration reports under Rev3ChkSrc and every later one under
                // Rev3UnChkSrc. Because the later iterations share one object, their sub-results
                // merge into it, and that same object is added to the parent once per iteration.
                PDTestResult objCheck1 = new PDTestResult("Rev3ChkSrc", "");
                PDTestResult objCheck2 = new PDTestResult("Rev3UnChkSrc", "");
                PDTestResult ObjTestCase1 = null;
                PDTestResult ObjTestCase2 = null;

                // The AMS list, the mode dictionary and the message list are read once; each
                // iteration works on index windows into these same lists.
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                MsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int iStAMSList = 0;
                int iSpAMSList = 0;
                PD_Spec_Revision iterationRev = PD_Spec_Revision.USB_PD_3_1;
                // dictPDModes[iIndex] needs keys 0 to Count-1. A missing key throws, the catch
                // logs it, and the loop ends with the children added so far.
                for (int iIndex = 0; iIndex < dictPDModes.Count; iIndex++)
                {
                    PDTestResult objTestCaseLocal = null;
                    int iStMsgindex = 0;
                    int iSpMsgIndex = 0;
                    // Gets this iteration's start and stop indices within MsgLst.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iIndex, out iStMsgindex, out iSpMsgIndex, MsgLst);
                    if (iIndex == 0)
                    {
                        objTestCaseLocal = objCheck1;
                    }
                    else
                    {
                        objTestCaseLocal = objCheck2;
                    }

                    // Fresh sub-results for each iteration: #1 judges the DUT's reply to
                    // EPR_Get_Source_Cap, and #2 judges what follows the EPR enter
                    // acknowledgement.
                    ObjTestCase1 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.10#1");
                    ObjTestCase2 = new PDTestResult("DUT initiates Hard reset", "TEST.PD.EPR.SRC3.10#2");

                    iStAMSList = -1;

                    // Stored in the field so that ValidateEPRGetSourceCapMsg can read it without a
                    // parameter.
                    currentTestCondition = dictPDModes[iIndex].TestCondition;
                    iterationRev = dictPDModes[iIndex].rev;

                    iSpAMSList = -1;
                    // Overwrites both -1 starting values with this iteration's AMS window.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iIndex, out iStAMSList, out iSpAMSList, AMSList);

                    // The AMS bounds land in iStAmsList/iSPAmsList and the message bounds in
                    // iStMsgList/iSpMsgList; the helpers below read them from there.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(MsgLst,
                       iStMsgindex, iSpMsgIndex, AMSList,
                       iStAMSList, iSpAMSList);


                    ValIncorrectObjectPosition(objCurrentIterationDetail, ObjTestCase1, ObjTestCase2, MsgLst);

                    // Merges both sub-results into the per-iteration result before it is attached
                    // to the parent.
                    m_ObjPD2Helper.UpdateTestResult(objTestCaseLocal, ObjTestCase1, ObjTestCase2);
                    objTestCase.AddTest(objTestCaseLocal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTestCase;

        }

        /// <summary>                
        /// Validation Steps:
        /// 1) Get desired AMS. Validate Exp and Obt packets in it. if something is wrong report error.
        /// 2) call another method to validate remaining after Obtained packet index. Generic method can be used for all test cases.
        /// </summary>                
        public void ValIncorrectObjectPosition(CurrentIterationDetails objCurrentIterationDetail,
            PDTestResult objTestCase1, PDTestResult objTestCase2, List<PDMessage> totalMsgList)
        {
            try
            {
                // iStMsgList here holds the AMS start index, and it is used as the start of the
                // AMS search.
                int iStMsgList = objCurrentIterationDetail.iStAmsList;
                int iSPAmsList = objCurrentIterationDetail.iSPAmsList;
                int iStMsgindex = objCurrentIterationDetail.iStMsgList;
                int iSpMsgIndex = objCurrentIterationDetail.iSpMsgList;

                //Atomic Message Sequence
                GetDesiredAMS_Param objGetDesiredAMS_Param;
                AtomicMessageSequence objAMS;

                //1 - Analyze the history Register                
                objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStMsgList, iSPAmsList, AMSName.EPR_Get_Src_Cap,
                                                         SOP_TYPE.SOP, false);

                // Looks up the EPR_Get_Src_Cap AMS on SOP within the iteration's AMS window; null
                // means it was not captured.
                objAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param, true, 0,
                    AMSStatus.Not_Validated, false, true);
                
                if (objAMS != null)
                {
                    // Obtained message index of the AMS's first element; -1, or any value at or
                    // past totalMsgList.Count, means the message was not captured.
                    int PKT2ReqEprmodeIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    // Check if PD Message is captured.
                    if ((PKT2ReqEprmodeIndex < 0) || (PKT2ReqEprmodeIndex >= totalMsgList.Count))
                    {
                        objTestCase1.UpdateTestResult(TestResult.Info);
                        objTestCase1.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence",
                            AMSName.EPR_Get_Src_Cap.DeclaredName()), -1);
                        objTestCase2.UpdateTestResult(TestResult.Info);
                    }
                    else
                    {
                        // Returns the reply's message index when ValidateEPRGetSourceCapMsg
                        // recorded a verdict that carries an index, otherwise -1.
                        int eprPktIndex = ValidateEPRGetSourceCapMsg(objCurrentIterationDetail, objTestCase1);

                        if (eprPktIndex != -1)
                        {
                            // Searches from the reply index up to the iteration's stop index for
                            // the EPR enter acknowledgement.
                            PDMessage eprenterAckMessage = Step5Validation(objTestCase1, objTestCase2, eprPktIndex, iSpMsgIndex, MsgLst);
                        }
                        else
                        {
                            //for the case where tester request captured some other type not for next test case.
                            objTestCase2.UpdateTestResult(TestResult.NotRun);
                        }

                    }
                }
                else
                {
                    // Only #1 is updated here; #2 keeps the state it was created with.
                    objTestCase1.UpdateTestResult(TestResult.Info);
                    objTestCase1.UpdateTestDesc("EPR Get source capabilities capture is missing", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Looks up an EPR_Enter_Mode_ACK on SOP between pktStIndex and pktSpIndex, adds ignore
        /// rules scoped to its AMS and checks its EPRModes element. It then looks for a Soft_Reset
        /// on SOP_PRIME after it and records the timing against tProtErrHardReset_ms. Returns the
        /// acknowledgement, or null when it is not found or an exception is logged.
        /// </summary>
        private PDMessage Step5Validation(PDTestResult objTestCase1, PDTestResult objTestCase2, int pktStIndex, int pktSpIndex, List<PDMessage> lstPDMsg)
        {
            PDMessage eprenterACkmessageInfo = null;
            try
            {
                ValidateMsgSeq objValIngMsg;
                objValIngMsg = new ValidateMsgSeq(MsgType.EPR_Enter_Mode_ACK, true, 0, SOP_TYPE.SOP, pktSpIndex, MsgTypeSec.EPR_Enter_Mode);
                eprenterACkmessageInfo = m_ObjPD2Helper.objHelper.GetPDMsgFromList(lstPDMsg, objValIngMsg, pktStIndex);
                if (eprenterACkmessageInfo != null)
                {
                    // Maps the acknowledgement's global index to its AMS, so the two rules below
                    // apply only to that AMS index, unlike the -1 rules registered in Validate.
                    AtomicMessageSequence eprenteraMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(eprenterACkmessageInfo.ActualGlobalIndex);
                    if (eprenteraMS != null)
                    {
                        ComValIgnMod objFM1 = new ComValIgnMod(eprenteraMS.AmsIndex, true, CommonValTypeEn.VDM_Header_Object_Position,
                        skipAMS: AMSName.EPR_Enter_Mode, skipMsg: MsgType.NONE, vdmCmd: VDM_CMD.Enter_Mode, vdmCmdTy: VDM_CMD_Type.INITIATOR);
                        m_ObjPD2Helper.IgnoreList.Add(objFM1);
                        ComValIgnMod objFM = new ComValIgnMod(eprenteraMS.AmsIndex, true, CommonValTypeEn.VDM_Discover_SVIDS_Vendor_Id,
                           skipAMS: AMSName.EPR_Enter_Mode, skipMsg: MsgType.NONE, vdmCmd: VDM_CMD.Enter_Mode, vdmCmdTy: VDM_CMD_Type.INITIATOR);
                        m_ObjPD2Helper.IgnoreList.Add(objFM);
                    }
                    // Writes the EPRModes element check for the acknowledgement into #1, labelled
                    // as the tester's EPR request.
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.EPRModes, 1, eprenterACkmessageInfo, isIncomplete: false, desc: "Tester's EPR request");

                    // The search starts at the acknowledgement's global index and looks on
                    // SOP_PRIME.
                    objValIngMsg = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP_PRIME, eprenterACkmessageInfo.ActualGlobalIndex, MsgTypeSec.EPR_Enter_Mode);
                    PDMessage softReset = m_ObjPD2Helper.objHelper.GetPDMsgFromList(lstPDMsg, objValIngMsg, eprenterACkmessageInfo.ActualGlobalIndex);
                    // The extra msgType test means only a real Soft_Reset counts as the response.
                    if (softReset != null && (softReset.msgType == MsgType.Soft_Reset))
                    {
                        // This ignore rule is keyed by the Soft_Reset's global message index
                        // rather than by an AMS index.
                        ComValIgnMod objFM = new ComValIgnMod(softReset.ActualGlobalIndex, false, CommonValTypeEn.EPR_Mode_ID,
                            skipAMS: AMSName.EPR_Enter_Mode, skipMsg: MsgType.Soft_Reset, vdmCmd: VDM_CMD.Enter_Mode, vdmCmdTy: VDM_CMD_Type.INITIATOR);
                        m_ObjPD2Helper.IgnoreList.Add(objFM);
                        // #2 is set to Pass first; ValidateTimeDiff then records the gap between
                        // the acknowledgement and the Soft_Reset, with 0 and tProtErrHardReset_ms
                        // as its bounds.
                        objTestCase2.UpdateTestResult(TestResult.Pass);
                        m_ObjPD2Helper.ValidateTimeDiff(objTestCase2, eprenterACkmessageInfo, softReset, 0, PDSpecLimits.tProtErrHardReset_ms);

                    }
                    else
                    {
                        objTestCase2.UpdateTestResult(TestResult.Fail);
                        objTestCase2.UpdateTestDesc(string.Format("DUT failed to respond with HardReset message for the tester sent {0} at protocol index {1}", eprenterACkmessageInfo.msgType.DeclaredName(), eprenterACkmessageInfo.ActualGlobalIndex), -1);
                    }

                }
                else
                {
                    // With no acknowledgement found, #1 becomes Info and #2 is left unchanged.
                    objTestCase1.UpdateTestResult(TestResult.Info);
                    objTestCase1.UpdateTestDesc("Tester's EPR request packet is not captured. Please check the setup and re-run the test case", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eprenterACkmessageInfo;
        }

        #region Revision3.1 Specification Addendum

        /// <summary>
        /// Judges the DUT's reply to EPR_Get_Source_Cap against the VIF Src/Snk EPR flags and the
        /// current test condition, and writes the verdict into ObjCheck_1. It returns the second
        /// AMS element's message index only when an EPR-capable source gave either a
        /// Source_Capabilities_Extended pass or a wrong-message fail. The non-EPR, no-reply,
        /// chunk-failure and missing-AMS paths return -1.
        /// </summary>
        private int ValidateEPRGetSourceCapMsg(CurrentIterationDetails objCurrentIterationData, PDTestResult ObjCheck_1)
        {
            int eprPktIndex = -1;
            try
            {
                // A missing VIF value becomes Status.NONE, so it matches neither RCV_SET nor
                // RCV_NOT_SET in the checks below.
                Status? isEPRSupportedSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Src_isSupported) ?? Status.NONE;
                Status? isEPRSupportedSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Snk_isSupported) ?? Status.NONE;

                // Its TstResult becomes the verdict only when the AMS cannot be found.
                CurrentOriginDetails originDetails = m_ObjPD2Helper.IdentifyOriginDetail(true);

                Dictionary<int, VIFComplexType> SrcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                // True when at least one source PDO has a decoded power type above 21; together
                // with the condition below, it gates the chunk re-read.
                bool AllPDOsHasFixedSupplyTypePDO = SrcPDOs.Values.Any(Val => Val.GetVifElement(USB_PD_Module_C2_Enums.Src_Cap_Power_Type).DecodedVal > 21);

                    #region Step 1 - Validate EPR get Source cap request.

                    int iExpAMSlocation = 0;
                    int iObtAMSLocation = 0;

                    int iAmsInd = 1;
                    // Looks up the AMS named EPR_Get_Src_Cap for this iteration with iAmsInd 1.
                    AtomicMessageSequence EprModeobjAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjCheck_1, iAmsInd, objCurrentIterationData, out iExpAMSlocation, out iObtAMSLocation, AMSName.EPR_Get_Src_Cap);
                    if (EprModeobjAMS != null)
                    {
                        int expMsgLocation = 0;
                        // Expects EPR_Get_Source_Cap on SOP at AMS element 0, which is the value
                        // of expMsgLocation.
                        ValidateMsgSeq objVIngAMSReq = new ValidateMsgSeq(MsgType.EPR_Get_Source_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Get_Src_Cap);
                        // Check if EPR get req is present in AMS,,if present get the index of the message
                        bool result = m_ObjPD2Helper.IsAMSElementPresentCheck(EprModeobjAMS, expMsgLocation, ObjCheck_1, objVIngAMSReq, out PDMessage eprGetSrcCapReq);
                        if (true == result)
                        {
                            // If EPR get request is received, get the corresponding response index from CS.
                            int eprGetSrcCapResp = EprModeobjAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            if (eprGetSrcCapResp > 0)
                            {
                                // Reads the reply from the full port A list by its global index,
                                // not from the iteration window.
                                PDMessage eprGetsrccapResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprGetSrcCapResp];

                                // Only an explicit RCV_SET counts as EPR-capable; NONE and
                                // RCV_NOT_SET both go to objEprSrcHelper.
                                if (isEPRSupportedSrc == Status.RCV_SET) // DUT is PD3.1 capable.
                                {
                                    #region DUT is supported for EPR.
                                    if (eprGetsrccapResp != null && eprGetsrccapResp.msgType == MsgType.Source_Capabilities_Extended)
                                    {
                                        //when the the DUT is initally 3.1 capable , but WE NEED ALL FIXED SUPPLY PDOs in an EPR_SRC_CAP message returned. 
                                        bool IsDUT31EPRMessageRetrunedIncorrectly = false;
                                        // Under EPRMODEIDRECVTEST the chunk re-read path is always
                                        // taken; otherwise it depends on the DUT's earlier
                                        // EPR_Mode message.
                                        if (currentTestCondition == PDM_TestConditions.EPRMODEIDRECVTEST)
                                        {
                                            IsDUT31EPRMessageRetrunedIncorrectly = true;
                                        }
                                        else
                                        {
                                            // Finds the last SPR_Iter_Start marker before the
                                            // reply, then the first DUT EPR_Mode message between
                                            // that marker and the reply; with no marker the second
                                            // search matches nothing.
                                            PDMessage MsgDetIteration = objCurrentIterationData.msgList
                                            .FindLast(x => x.msgTypeSec == MsgTypeSec.SPR_Iter_Start
                                            && x.ActualGlobalIndex < eprGetsrccapResp.ActualGlobalIndex);
                                            PDMessage eprReqMessageInfo = objCurrentIterationData.msgList.Find(x => x.IsTesterMsg == false && x.msgType == MsgType.EPR_Mode &&
                                                x.ActualGlobalIndex < eprGetsrccapResp.ActualGlobalIndex && MsgDetIteration != null && x.ActualGlobalIndex > MsgDetIteration.ActualGlobalIndex);

                                            // With no EPR_Mode message found, the element is null
                                            // and the flag stays false; when the message is found,
                                            // its PdoList must have at least one entry.
                                            PDOElement checkbitDefinition = eprReqMessageInfo?.PdoList[0].GetPDOElement(PDOEnum.EPRModeData, "");

                                            // An EPRModeData value of 0 in that message selects
                                            // the chunk re-read path.
                                            if (checkbitDefinition != null && checkbitDefinition.ParamValue == 0)
                                            {
                                                IsDUT31EPRMessageRetrunedIncorrectly = true;
                                            }
                                        }

                                        //when the the DUT is EPR_ONLY
                                        if (AllPDOsHasFixedSupplyTypePDO && IsDUT31EPRMessageRetrunedIncorrectly)
                                        {
                                            // With more than one chunk, the reply is replaced by
                                            // the message at the last chunk's obtained index; for
                                            // example, three chunks means the third chunk's
                                            // message is checked.
                                            int Couint = EprModeobjAMS.ExpAMS.AmsElement[1].ChunkDetails.Count;
                                            if (Couint > 1)
                                            {
                                                ChunkDetails ChunkData = EprModeobjAMS.ExpAMS.AmsElement[1].ChunkDetails
                                                  .Last();
                                                eprGetsrccapResp = objCurrentIterationData.msgList[ChunkData.ObtPDMsgIndex];
                                            }
                                            else
                                            {
                                                // One chunk is recorded as Fail and zero chunks as
                                                // Info. Both clear the reply, so no pass is written
                                                // and -1 is returned.
                                                if (Couint == 1)
                                                {
                                                    ObjCheck_1.UpdateTestResult(TestResult.Fail);
                                                    ObjCheck_1.UpdateTestDesc(String.Format("{0} failed to respond with {1} at protocol index {2}", OriginType.PortA_DUT.DeclaredName(),
                                                    MsgType.Source_Capabilities_Extended.DeclaredName(), eprGetSrcCapReq.ActualGlobalIndex));
                                                }
                                                else
                                                {
                                                    ObjCheck_1.UpdateTestResult(TestResult.Info);
                                                    ObjCheck_1.UpdateTestDesc(String.Format("{0} {1} Chunk request is missing", OriginType.tester.DeclaredName(),
                                                    MsgType.Source_Capabilities_Extended.DeclaredName()));
                                                }
                                                eprGetsrccapResp = null;
                                            }
                                        }

                                        // The type is checked again because the reply may have
                                        // been swapped for a chunk message.
                                        if (eprGetsrccapResp != null)
                                        {
                                            if (eprGetsrccapResp.msgType == MsgType.Source_Capabilities_Extended)
                                            {
                                                // DUT Responds with correct message for EPR Get source cap.
                                                eprPktIndex = eprGetSrcCapResp;
                                                // The returned index is still the AMS element's
                                                // index, not the last chunk's.
                                                ObjCheck_1.UpdateTestResult(TestResult.Pass);
                                                ObjCheck_1.UpdateTestDesc(String.Format("{0} responded with {1}.", OriginType.PortA_DUT.DeclaredName(), eprGetsrccapResp.msgType.DeclaredName()) +
                                                    String.Format("{0} is {1} and VIF field {2} is {3}.", OriginType.PortA_DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Src_isSupported.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // DUT responds with incorrect message for EPR Get source cap. Issue a fail
                                        eprPktIndex = eprGetSrcCapResp;
                                        // eprPktIndex is also set on this Fail, so Step5Validation
                                        // still runs in the caller.
                                        ObjCheck_1.UpdateTestResult(TestResult.Fail);
                                        ObjCheck_1.UpdateTestDesc(String.Format("{0} responded with {1}.", OriginType.PortA_DUT.DeclaredName(), eprGetsrccapResp.msgType.DeclaredName()) +
                                            String.Format("{0} is {1} and ", OriginType.PortA_DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName()) +
                                            String.Format("VIF field {0} is {1} at protocol index {2}", USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Src_isSupported.DeclaredName(), isEPRSupportedSrc?.DeclaredName(), eprGetSrcCapReq.ActualGlobalIndex));
                                    }
                                    #endregion
                                }
                                else // DUT is PD2 capable and doesn't support EPR.
                                {
                                    // Non-EPR sources are judged by objEprSrcHelper; eprPktIndex
                                    // stays -1, so the caller marks #2 NotRun.
                                    objEprSrcHelper.ValidateEPRGetSrcCapResponse(isEPRSupportedSrc, isEPRSupportedSnk, eprGetsrccapResp, ObjCheck_1);
                                }
                            }
                            else // DUT failed to respond with any message for EPR get src cap
                            {
                                // No reply: ValidateResponseMsg records Fail with the expected
                                // message in its text, and eprPktIndex stays -1.
                                ValidateResponseMsg(isEPRSupportedSrc, isEPRSupportedSnk, ObjCheck_1, eprGetSrcCapReq);
                            }
                        }
                    }
                    else // Failed to capture the AMS index
                    {
                        // The verdict comes from the origin details rather than a fixed Fail or
                        // Info.
                        ObjCheck_1.UpdateTestResult(originDetails.TstResult);
                        ObjCheck_1.UpdateTestDesc(String.Format("Check the {0} AMS and confirm the failure", AMSName.EPR_Get_Src_Cap.DeclaredName()));
                    }
                    #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eprPktIndex;
        }

        /// <summary>
        /// Builds the failure text for a missing reply, choosing the expected message from the DUT
        /// type and VIF flags, then marks ObjCheck_1 Fail. eprGetsrccapMessage must be non-null,
        /// because its global index is written into the text.
        /// </summary>
        private void ValidateResponseMsg(Status? isEPRSupportedSrc, Status? isEPRSupportedSnk, PDTestResult ObjCheck_1, PDMessage eprGetsrccapMessage)
        {
            try
            {
                MsgType ExpectedMessage = MsgType.NONE;
                string desc = "";
                // Not PD3_ONLY: Src not set with Snk set expects Reject, and both not set expects
                // Not_Supported. Any other combination leaves NONE as the expected message in the
                // text.
                if (ModuleHelper.DUTType != USBPDDeviceType.PD3_ONLY)
                {
                    if (isEPRSupportedSrc == Status.RCV_NOT_SET && isEPRSupportedSnk == Status.RCV_SET)
                        ExpectedMessage = MsgType.Reject;
                    else if (isEPRSupportedSrc == Status.RCV_NOT_SET && isEPRSupportedSnk == Status.RCV_NOT_SET)
                        ExpectedMessage = MsgType.Not_Supported;
                    desc = String.Format("{0} didn't respond with {1} message at protocol index {2} and {3} type is {4}," +
                        String.Format("VIF fields are {0} is set to {1} and {2} is set to {3}.",
                        USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Src_isSupported.DeclaredName(), isEPRSupportedSrc?.DeclaredName(),
                        USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Snk_isSupported.DeclaredName(), isEPRSupportedSnk?.DeclaredName())
                        , OriginType.PortA_DUT.DeclaredName(), ExpectedMessage.DeclaredName(), eprGetsrccapMessage.ActualGlobalIndex, OriginType.PortA_DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName());
                }
                else
                {
                    // PD3_ONLY: Source_Capabilities_Extended is expected when Src is RCV_SET,
                    // otherwise Not_Supported.
                    ExpectedMessage = (isEPRSupportedSrc == Status.RCV_SET) ? MsgType.Source_Capabilities_Extended : MsgType.Not_Supported;
                    desc = String.Format("{0} didn't respond with {1} message at protocol index {2} and {3} type is {4}," +
                        String.Format("VIF field is {0} is set to {1}",
                       USB_PD_Module_C2_Enums.EPR_Src_Snk_Cap_Src_isSupported.DeclaredName(), isEPRSupportedSrc?.DeclaredName(), isEPRSupportedSnk?.DeclaredName())
                        , OriginType.PortA_DUT.DeclaredName(), ExpectedMessage.DeclaredName(), eprGetsrccapMessage.ActualGlobalIndex, OriginType.PortA_DUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName());
                }
                // The description is written before the result; every path that reaches this point
                // ends in Fail.
                ObjCheck_1.UpdateTestDesc(desc);
                ObjCheck_1.UpdateTestResult(TestResult.Fail);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion Revision3.1 Specification Addendum

    }
}
