/*
 * Checks how a USB PD source answers the tester's EPR mode request, using the port A messages and
 * atomic message sequences (AMS) held by the stream service. Configure queues a test init command,
 * but only when the VIF marks the port EPR capable. For each supported PD mode, Validate finds
 * that mode's AMS range and builds seven assertion results.
 * validate_Interrupt_by_EPR_Mode_Entry_Process fills those results through the helpers further
 * down: the entry sequence, the VCONN swap, the SOP' Discover Identity, the EPR source
 * capabilities and the hard reset timing. Many steps add entries to the shared
 * m_ObjPD2Helper.IgnoreList, so each entry excludes a matching sequence or message from the
 * helper's common validation.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases;
using TestCaseHelper;
using NorveVo.AMS_validation;
 
namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// A USB PD 3.1 test case. The supported PD mode is fixed in the constructor, and the firmware
    /// implementation flag is copied from the framework host when the case is built.
    /// </summary>
    class TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response_Old_Implementation : USBPD_2_TestCase
    {
        /// <summary>
        /// define the PD rev for TestCase usage
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Test case for EPR_mode_Request_message_response
        /// </summary>        
        public TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response_Old_Implementation(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USBPD_3_1;

            // IsFWImple takes the host's current test firmware implementation at construction
            // time, so a later change on the host is not reflected in this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// configure stream builder
        /// </summary>
        /// 
        public override bool Configure()
        {
            bool retval = false;
            try
            {
                // The VIF EPR support check decides everything that follows. When it returns
                // false, the test condition count, the init command and base.Configure are all
                // skipped, and Configure reports false.
                bool isEprCapable = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (isEprCapable)
                {
                    retval = true;

                    // The test condition count is set to one before the init command is built,
                    // because this case checks only the EPR_mode_Request condition.
                    m_ObjPD2Helper.TestConditionCount = 1;

                    ConstructAfterPDCMessageGroup();

                    // base.Configure runs last, after the test init command has been appended by
                    // ConstructAfterPDCMessageGroup.
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }


        /// <summary>
        /// appends the test init command to the group
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retval = false;

            try
            {
                // SetTestId receives 18 and the test case enum and returns the starting test
                // condition index. That index is then passed to AddTestInitToGrpCmdPhyTest
                // together with the captive cable status.
                int startTstConditionIndex = m_ObjPD2Helper.SetTestId(18, ObjTestCaseDetails.TestCaseEnum);

                // IscaptiveCable.Value is read directly here, so a null captive cable status
                // throws. The catch block below logs that exception.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(startTstConditionIndex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return retval;
        }



        /// <summary>
        /// 
        /// Validation
        /// 
        /// </summary>
        public override PDTestResult Validate()
        {

            // Chunk details are refreshed, and an SOP chunk ignore entry is added, before
            // base.Validate runs. Ignore entries added inside the loop below are added only after
            // base.Validate has returned.
            m_ObjPD2Helper.Updatechunkdetails(true, true);

            ComValIgnMod ignType = new ComValIgnMod(false, true, CommonValTypeEn.SOP_Chunk);
            m_ObjPD2Helper.IgnoreList.Add(ignType);

            base.Validate();


            PDTestResult testRes1 = new PDTestResult("EPR_mode_Request_message_response", "");

            try
            {
                // One test condition result collects the assertions for every supported PD mode.
                // The outer result testRes1 wraps it once the loop ends.
                PDTestResult testCondRes = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EPR_mode_Request), "");

                PDTestResult asrt1Res = null;// B_Source_Pdreqresp_eval_1
                PDTestResult asrt2Res = null;// B_Source_Pdreqresp_eval_2         

                PDTestResult asrt3Res = null;// B_Source_Pdreqresp_eval_3    
                PDTestResult asrt4Res = null;// B_Source_Pdreqresp_eval_4
                PDTestResult asrt5Res = null;// B_Source_Pdreqresp_eval_5
                PDTestResult asrt6Res = null;// B_Source_Pdreqresp_eval_6
                PDTestResult asrt7Res = null;// B_Source_Pdreqresp_eval_7

                var amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // Each entry of the mode index dictionary drives one pass of the loop, and pass i
                // uses entry i for its revision and its AMS range.
                var dictPdVersion = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                var totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int totalMsgListCount = totalMsgList.Count;

                int startIndex = 0;

                int endIndex = 0;

                PD_Spec_Revision rev = PD_Spec_Revision.USBPD2_0;


                // Seven fresh assertion results are created on every pass, and all seven are added
                // to the condition. With two supported modes, for example, the condition ends up
                // holding fourteen assertion results.
                for (int i = 0; i < dictPdVersion.Count; i++)
                {
                    int iStAMS, iSpAMS;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAMS, out iSpAMS, totalMsgList, false);

                    // Only the first mode's packet range is mapped onto the test condition result;
                    // later modes skip the mapping.
                    if (i == 0)
                    {
                        m_ObjPD2Helper.TestConditionMapping(testCondRes, totalMsgList, iStAMS, iSpAMS, i);
                    }

                    asrt1Res = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.8#1");
                    asrt2Res = new PDTestResult("EPR Mode Message response check", "TEST.PD.EPR.SRC3.8#2");
                    asrt3Res = new PDTestResult("Vconn_Swap message check", "TEST.PD.EPR.SRC3.8#3");
                    asrt4Res = new PDTestResult("SOP\' Discover Identity message check", "TEST.PD.EPR.SRC3.8#4");
                    asrt5Res = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.8#5");
                    asrt6Res = new PDTestResult("EPR_Source_Capabilities message within tFirstSourceCap check", "TEST.PD.EPR.SRC3.8#6");
                    asrt7Res = new PDTestResult("Hard reset message response check", "TEST.PD.EPR.SRC3.8#7");
                    startIndex = -1;
                    rev = dictPdVersion[i].Value.rev;

                    endIndex = -1;

                    // GetAMSStSpInd overwrites startIndex and endIndex with this mode's AMS
                    // bounds, and every AMS search in this pass is limited to those bounds.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out startIndex, out endIndex, amsList, false);

                    GetDesiredAMS_Param param2 = new GetDesiredAMS_Param(startIndex, endIndex, AMSName.Interrupt_by_EPR_Mode_Entry_Process, SOP_TYPE.SOP);

                    // The search looks for a successful Interrupt_by_EPR_Mode_Entry_Process
                    // sequence on SOP. When none is found, no GenericLert ignore entry is added
                    // for this pass.
                    AtomicMessageSequence strOrSpCondMatchedAmsModel = m_ObjPD2Helper.GetDesiredAMS(param2, false, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.None);

                    // According to AMS sequence after Unexpected emca message will not be send by Tester at Thread
                    if (strOrSpCondMatchedAmsModel != null)
                    {
                        // The ignore entry is keyed to the found sequence's AMS index, so it
                        // applies to that sequence only.
                        ComValIgnMod ignMod = new ComValIgnMod(strOrSpCondMatchedAmsModel.AmsIndex, true, CommonValTypeEn.GenericLert, false, null,
                                            false,
                                            AMSName.cEPR_Mode_Data_Object_Theory_TimerType, MsgType.None, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.Initiator);
                        m_ObjPD2Helper.IgnoreList.Add(ignMod);
                    }

                    validate_Interrupt_by_EPR_Mode_Entry_Process(startIndex, endIndex, amsList, asrt1Res, asrt2Res, asrt3Res, asrt4Res, asrt5Res, asrt6Res, asrt7Res,
                        testCondRes, i, totalMsgList, totalMsgListCount);

                    testCondRes.AddTest(asrt1Res);
                    testCondRes.AddTest(asrt2Res);
                    testCondRes.AddTest(asrt3Res);
                    testCondRes.AddTest(asrt4Res);
                    testCondRes.AddTest(asrt5Res);
                    testCondRes.AddTest(asrt6Res);
                    testCondRes.AddTest(asrt7Res);
                }

                testRes1.AddTest(testCondRes);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return testRes1;
        }

        /// <summary>
        /// IF EPR Capable = 1b THEN 
        /// [REQ.PD.SRC.EPR.2#1] by ignoring test group
        /// Upon EPR port power transition requirement, In a shared capacity implementation Source ports, 
        /// to ensure correctness when reaching the lower Source Port Power, 
        /// the PD Hard Reset will not be required if the ports never enter EPR Mode.
        /// 
        /// </summary>
        public void validate_Interrupt_by_EPR_Mode_Entry_Process(int iStAMS, 
                                                                 int iSpAMS, 
                                                                 List<AtomicMessageSequence> GetAMSList_PortA,
                                                                 PDTestResult objTestCase1,
                                                                 PDTestResult objTestCase2, 
                                                                 PDTestResult objTestCase3, 
                                                                 PDTestResult objTestCase4, 
                                                                 PDTestResult objTestCase5, 
                                                                 PDTestResult objTestCase6,
                                                                 PDTestResult objTestCase7,
                                                                 PDTestResult testCondRes,
                                                                 int tstCondInd,
                                                                 List<PDMessage> totalMsgList,
                                                                 int totalMsgListCount
                                                                 )
        {
            try
            {

                // Assertion 1 records the EPR mode capable check against the message list for this
                // mode. When the check returns false, assertions 2 to 7 are all marked NotRelevant
                // in the else branch.
                bool isObjTCRes = objEprSrcHelper.EPR_ModeCapable(objTestCase1, totalMsgList, tstCondInd);


                if (isObjTCRes)
                {
                    bool reqRespStatus = true;

                    // Because of the parameter order, assertion 1 receives the entry field
                    // validation and assertion 2 receives the entry response check. Passing true
                    // selects tester-initiated entry, so a missing entry becomes a FAIL.
                    AtomicMessageSequence eprEnter = CheckEPREnterSequence(iStAMS, iSpAMS, objTestCase1, objTestCase2, testCondRes, true);

                    // Discover ID message will not send in EPR_mode entry sequence 

                    GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Start_of_EPR_Mode_Entry_Process, SOP_TYPE.SOP);

                    GetDesiredAMS_Param eprdiscoveridInit = new GetDesiredAMS_Param(AMSName.EPR_Discover_ID_Request, SOP_TYPE.SOP);

                    // The Discover ID request is looked up only as a child of the entry sequence.
                    // With no entry sequence, the null-conditional leaves eprDiscIDAMS null and no
                    // ignore entry is added.
                    AtomicMessageSequence eprDiscIDAMS = eprEnter?.GetDesiredChildList(eprdiscoveridInit);


                    if (eprDiscIDAMS != null)
                    {
                        ComValIgnMod ignType = new ComValIgnMod(eprDiscIDAMS.AmsIndex, true, CommonValTypeEn.Tester_Initiated_Msg_NotRes,
                            false, null,
                            false,
                            AMSName.cEPR_Mode_Data_Object_Theory_TimerType, MsgType.None, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.Initiator);
                        m_ObjPD2Helper.IgnoreList.Add(ignType);
                    }
                    //-------------------------------------------------------------------------------------------------

                    Nullable<Status> eprCapableSta = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IscaptiveCable);

                    // This reads the captive cable element from the VIF model, not the EPR capable
                    // field. When that element's status is NA, assertions 3 to 6 pass without any
                    // message checks.
                    if (ModuleHelper.TryGetVIFElementStatus_New(eprCapableSta, objTestCase3, USB_PD_Module_C2_Enums.IscaptiveCable, true) && eprCapableSta == Status.NA)
                    {
                        objTestCase3.UpdateTestResult(TestResult.PASS);
                        objTestCase4.UpdateTestResult(TestResult.PASS);
                        objTestCase5.UpdateTestResult(TestResult.PASS);
                        objTestCase6.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        // Only SetA runs the VCONN swap, SOP' Discover Identity, entry and source
                        // capability checks. Missing records failures, and any other status leaves
                        // assertions 3 to 6 as they were created.
                        if (m_ObjPD2Helper.IscaptiveCable.Value == Status.SetA)
                        {
                            // ValidateVconnSwap sets PASS itself; PASS is set here only with no
                            // entry sequence, so a NOT_RUN it records for a swap is kept.
                            ValidateVconnSwap(objTestCase3, eprEnter);
                            if (eprEnter == null) objTestCase3.UpdateTestResult(TestResult.PASS);




                           // The SOP' Response_to_VDM_Discovery child of the entry sequence is
                           // where the tester's Discover Identity reply is expected.
                           AtomicMessageSequence vdmFragAMS = eprEnter?.GetDesiredChildList(AMSName.Response_to_VDM_Discovery, SOP_TYPE.SOP_Prime);

                            if (vdmFragAMS != null)
                            {
                                // The first element's obtained index points into the port A
                                // message list; a negative value means nothing was obtained. The
                                // message is read only when the index is positive.
                                int indx = vdmFragAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                var msgL = indx > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indx] : null;

                                if (vdmFragAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex > 0)
                                {
                                    // The obtained message must be a vendor defined message that
                                    // the tester did not send, carried on SOP'. Only then is its
                                    // EPR mode capable bit validated; any other message fails
                                    // assertion 4.
                                    if (msgL.msgType == MsgType.Vendor_Defined && !msgL.IsTesterMsg && msgL.sopType == SOP_TYPE.SOP_Prime)
                                    {
                                        objEprSrcHelper.ValidateEPRmodeCapableBit(objTestCase4, true, msgL);
                                    }
                                    else
                                    {
                                        objTestCase4.UpdateTestResult(TestResult.FAIL);
                                        objTestCase4.UpdateTestDesc(string.Format("Tester did not initiate Discover ID ACK Response message at protocol index {0}", msgL.ActualGlobalIndex));
                                    }

                                }
                                else
                                {
                                    objTestCase4.UpdateTestResult(TestResult.FAIL);
                                    objTestCase4.UpdateTestDesc("Tester did not initiate Discover ID ACK Response message at protocol index");
                                }
                            }

                            // reqRespStatus is reset to true before
                            // ValidateUUTsuspendsVconnSwapMessage, which receives it and assertion
                            // 4 by reference and may change both.
                            reqRespStatus = true;

                            param1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Start_of_EPR_Mode_Entry_Process, SOP_TYPE.SOP);

                            // The entry sequence is searched again with different flags. The
                            // suspend check runs only when this search finds a sequence, and it
                            // uses that sequence's AMS index.
                            AtomicMessageSequence eprAMS = m_ObjPD2Helper.GetDesiredAMS(param1, true, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.None);

                            int eprIndex = -1;

                            if (eprAMS != null)
                            {
                                eprIndex = eprAMS.AmsIndex;
                                objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref objTestCase4, ref reqRespStatus, eprIndex);
                            }

                            #region B_Source_Pdreqresp_eval_5

                            // Assertion 5 is decided by the success checks on the entry sequence
                            // found earlier, which may be null.
                            m_ObjPD2Helper.EPREnterSuccessSeqCheck(objTestCase5, eprEnter, false);

                            #endregion
                            #region B_Source_Pdreqresp_eval_6

                           // Assertion 6 checks the EPR_Source_Capabilities message against the
                           // same entry sequence.
                           m_ObjPD2Helper.EPRSourceCapValidation(objTestCase6, eprEnter, false);



                            #endregion
                        }
                        else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.Missing)
                        {
                            // A missing captive cable value fails the whole condition and marks
                            // assertions 4 to 6 NOT_RUN. Assertion 3 is left unchanged.
                            testCondRes.UpdateTestResult(TestResult.FAIL);
                            testCondRes.UpdateTestDesc("Value for VIF field Captive cable is missing");

                            objTestCase4.UpdateTestResult(TestResult.NOT_RUN);
                            objTestCase4.UpdateTestDesc("Value for VIF field Captive cable is missing");

                            objTestCase5.UpdateTestResult(TestResult.NOT_RUN);
                            objTestCase5.UpdateTestDesc("Value for VIF field Captive cable is missing");

                            objTestCase6.UpdateTestResult(TestResult.NOT_RUN);
                            objTestCase6.UpdateTestDesc("Value for VIF field Captive cable is missing");

                        }
                    }

                    #region B_Source_Pdreqresp_eval_7

                    // Assertion 7 runs whatever the captive cable status is. param1 and eprEnter
                    // are passed by reference and are replaced by the hard reset search values
                    // when the EPR_Mode request message is found.
                    ValidateTstrRequestMessage(iStAMS, iSpAMS, objTestCase7, totalMsgList, ref totalMsgListCount, ref param1, ref eprEnter, ref reqRespStatus);

                    #endregion


                }
                else
                {
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotRelevant, objTestCase2, objTestCase3, objTestCase4, objTestCase5, objTestCase6, objTestCase7);

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Finds the tester's EPR_Mode_Request sequence in the AMS range and checks its first
        /// message. It then times the hard reset that follows. When no such sequence exists,
        /// nothing is recorded on the assertion.
        /// </summary>
        private void ValidateTstrRequestMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool testStatus)
        {
            try
            {
                GetDesiredAMS_Param param2 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Request, SOP_TYPE.SOP);

                AtomicMessageSequence eprModeReq = m_ObjPD2Helper.GetDesiredAMS(param2, true, 0, AMSStatus.Success, false);

                if (eprModeReq != null)
                {
                    int initMsgIndex = eprModeReq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    // The obtained index must lie in the range from 0 up to, but not including,
                    // totalMsgListCount. For example, with 50 messages an index of 50 or of -1
                    // gives NOT_RUN, and the message is never read.
                    if (initMsgIndex < 0 || (initMsgIndex >= totalMsgListCount))
                    {
                        objTestCase.UpdateTestResult(TestResult.NOT_RUN);
                    }
                    else
                    {
                        PDMessage msg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[initMsgIndex];

                        // The PDO field checks and the EPRModeType check run only for an EPR_Mode
                        // message. The packet mapping and the hard reset check below run for any
                        // message whose index is in range.
                        if (msg1.msgType == MsgType.EPR_Mode)
                        {
                            // The AMS that contains this message is found by its global index, and
                            // an EPRMode_Type ignore entry is added for that AMS.
                            var amsRes = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, msg1.ActualGlobalIndex);

                            if (amsRes != null)
                            {
                                ComValIgnMod ignMod = new ComValIgnMod(amsRes.AmsIndex, true, CommonValTypeEn.EPRMode_Type,
                                                        false, null,
                                                        false,
                                                        AMSName.cEPR_Mode_Data_Object_Theory_TimerType, MsgType.None, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.Initiator);
                                m_ObjPD2Helper.IgnoreList.Add(ignMod);
                            }

                            // Each CheckPDOElement call compares one named field of the message
                            // against the expected value given next to it.
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Reques_tS_rcCap, 1, msg1);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Retransmit_S_rcCap, 0, msg1);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Reserved22_23, 0, msg1);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Prb_lmt, 1, msg1);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Prb_CtnStatDO, 0.1, msg1);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Prb_LvlStatDO, 0.1, msg1);

                            PDOElement pdoElem = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(msg1.PdoList, PDOEnum.EPRModeType, out pdoElem);

                            // An EPRModeType value of 1 or of 0 gives PASS, and any other value
                            // gives FAIL. This outcome is applied after the individual field
                            // checks above.
                            if (pdoElem.DecValue == 1)
                            {
                                objTestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else if (pdoElem.DecValue == 0)
                            {
                                objTestCase.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        objTestCase.MapPacketDetails(msg1, addSopDetails: string.Format("{0} message response from Tester:", msg1.msgType));

                        ValidateHardResetMessage(iStAMS, iSpAMS, objTestCase, out param, out amsCurrent, initMsgIndex, msg1);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Looks for the hard reset sequence in the AMS range. It compares the stop time of the
        /// hard reset that Get_PDMessage finds after the request with the stop time of the message
        /// the sequence obtained. The return value is the obtained hard reset index when one is
        /// found, and otherwise the index that was passed in.
        /// </summary>
        private int ValidateHardResetMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, out GetDesiredAMS_Param param, out AtomicMessageSequence amsCurrent, int initMsgIndex, PDMessage initMsg)
        {
            // Hard Reset
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Expl_of_Hard_rst__rcvd__from__Src_after_Reg_Req__for_unsupp__VDM, SOP_TYPE.HardReset);

            amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param);

            if (amsCurrent != null)
            {
                // A negative obtained index means the sequence holds no message, and this is
                // reported as an AMS error with FAIL.
                int index = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                if (index < 0)
                {
                    objTestCase.UpdateTestDesc("Unexpected error in the AMS sequence");
                    objTestCase.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    initMsgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    PDMessage msg2 = null;

                    msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[initMsgIndex];


                    ValidateMsgSeq valMsgReq = new ValidateMsgSeq(objTestCaseMsgType: MsgType.Control_Msg, msgTypeSource: MsgTypeSec.Hard_Reset);

                    // The hard reset is searched on SOP, starting after the request message's
                    // global index. When nothing is found, the result is NOT_RUN rather than FAIL.
                    PDMessage respMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, valMsgReq, SOP_TYPE.SOP, null, initMsg.ActualGlobalIndex);

                    if (respMsg != null)
                    {
                        var initCTime = respMsg.dStopTime;
                        var actualMsgCTime = msg2.dStopTime;
                        // The gap is in seconds and is compared in ms with tProtErrHardReset_ms; the
                        // success text gives it in seconds, rounded to 5 places.
                        var cTime = (actualMsgCTime - initCTime);

                        var maxLimit = PDSpecLimits.tProtErrHardReset_ms;

                        // For example, a gap of 0.0012 s becomes 1.2 ms. It fails only when 1.2 ms
                        // is greater than tProtErrHardReset_ms; equal values pass.
                        if (cTime * 1000 > maxLimit)
                        {
                            objTestCase.UpdateTestDesc("UUT does not send hard Reset message within " + string.Format("tProtErrhardReset {0} message, obtained is {1} ms at protocol index {2}",
                                                    maxLimit, cTime * 1000, initMsg.ActualGlobalIndex));

                            // Going over the limit gives FAIL.
                            objTestCase.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.PASS);
                            objTestCase.UpdateTestDesc(string.Format("UUT sent {0} message within {1}s", msg2.msgType, System.Math.Round(cTime, 5)));

                        }
                        // The start and end stop times are added to the description on both the
                        // pass path and the fail path.
                        objTestCase.UpdateTestDesc(string.Format("Measured from {0}s to {1}s", initCTime, actualMsgCTime));
                    }
                    else
                    {
                        objTestCase.UpdateTestDesc(string.Format("Check the {0} message for the {1} at protocol index {2}", msg2.msgType, initMsg.msgType, initMsg.ActualGlobalIndex));

                        objTestCase.UpdateTestResult(TestResult.NOT_RUN);
                    }

                    objTestCase.MapPacketDetails(msg2);
                }
            }
            else
            {
                // When the strict search finds nothing, a second search with the extra flag runs.
                // A sequence found this way is reported as incomplete; finding none gives NOT_RUN.
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true);

                if (amsCurrent != null)
                {
                    m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, amsCurrent);
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.NOT_RUN);
                    objTestCase.UpdateTestDesc(string.Format("DUT failed to initiate the {0} message", MsgType.HardReset));
                }
            }
            return initMsgIndex;
        }
       
        /// <summary>
        /// Finds the Start_of_EPR_Mode_Entry_Process sequence on SOP and grades it. The sequence it
        /// returns may come from the fallback search, so callers can receive an incomplete sequence
        /// rather than null.
        /// </summary>
        public AtomicMessageSequence CheckEPREnterSequence(
            int iStAMS,
            int iSpAMS,
            PDTestResult asrt2Res, PDTestResult asrtRes, PDTestResult testCondRes,
            bool isTstrInit)
        {
            AtomicMessageSequence eprAMS = null;
            try
            {
                TestResult testRes = TestResult.NOT_RUN;

                string referenceStr = "PUT";

                // Tester-initiated entry changes the failure outcome from NOT_RUN to FAIL. The
                // reference string is set here but not read later in this method.
                if (isTstrInit)
                {
                    referenceStr = "Tester";
                    testRes = TestResult.FAIL;

                }
                GetDesiredAMS_Param param2 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Start_of_EPR_Mode_Entry_Process, SOP_TYPE.SOP);

                eprAMS = m_ObjPD2Helper.GetDesiredAMS(param2, isTstrInit, 0, AMSStatus.Success, true, true, AMSStatus_Secondary.None);

                if (eprAMS != null)
                {
                    // Only a sequence with Success status has its fields and response validated. A
                    // sequence found with another status is reported as incomplete on asrt2Res.
                    if (eprAMS.AMSCompletionStatus == AMSStatus.Success)
                    {
                        int indexObtained = eprAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (indexObtained < 0)
                        {
                            asrt2Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt2Res.UpdateTestResult(testRes);
                        }
                        else
                        {
                            PDMessage msg1 = m_ObjPD2Helper.EPREnterFieldsValidation(asrt2Res, eprAMS, true);

                            // The response validation receives the inverse of isTstrInit, so for a
                            // tester-initiated entry it is called with false.
                            m_ObjPD2Helper.EPREnterRespValidation(asrtRes, eprAMS, !isTstrInit);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, eprAMS);
                    }
                }
                else
                {
                    // The fallback search runs only when the first search finds nothing. If it
                    // also finds nothing, the failure goes on the whole test condition rather than
                    // on an assertion.
                    eprAMS = m_ObjPD2Helper.GetDesiredAMS(param2, true, 0, AMSStatus.Success, false);

                    if (eprAMS != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, eprAMS);
                    }
                    else
                    {
                        testCondRes.UpdateTestDesc("Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        // When no entry is found at all, the condition takes the failure
                        // outcome chosen above.
                        testCondRes.UpdateTestResult(testRes);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eprAMS;
        }

        /// <summary>
        /// Validation method for Vconn Swap
        /// </summary>
        private void ValidateVconnSwap(PDTestResult asrt3Res, AtomicMessageSequence eprEnter)
        {
            try
            {
                // With no entry sequence, assertion 3 is left untouched here. The caller then sets
                // it to PASS.
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param param5;

                    param5 = new GetDesiredAMS_Param(AMSName.VCONN_Swap, SOP_TYPE.SOP);

                    AtomicMessageSequence vconnSwap = eprEnter.GetDesiredChildList(param5);

                    // A VCONN_Swap child of the entry sequence marks assertion 3 NOT_RUN, and the
                    // description gives the packet's global start index. When there is no such
                    // child, the assertion passes.
                    if (vconnSwap != null)
                    {
                        asrt3Res.UpdateTestResult(TestResult.NOT_RUN);
                        asrt3Res.UpdateTestDesc(String.Format("DUT initiates Vconn swap message. {0}{1}"
                            , UsbPDHelper.PacketDesc, vconnSwap.GlobalStIndex));
                    }
                    else
                    {
                        asrt3Res.UpdateTestResult(TestResult.PASS);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
