/*
 * Drives a USB PD source test in which the tester sends a Request whose object position lies
 * beyond the source's advertised PDO count and expects the unit under test to answer with Reject.
 * Configure picks one of two bring-up steps from the firmware flag captured in the constructor.
 * Without firmware support, Configure first builds a scripted message group; with it, Configure
 * relies on the base bring-up alone. Validate runs the base checks and stops early when the
 * assertion check reports it. With firmware support, Validate then walks each detected PD mode and
 * finds the Source_Cap, GoodCRC, Request and Reject messages by fixed offsets in the captured port
 * A message list. Each mode gets its own result holding a Source_Cap check and a Reject check, and
 * that result is added to the overall result.
 */
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    using AppFrameWork;
    using NorveVo;
    using NorveVo.AMS_validation;
    using BeltaRex;
    using SelvaDex;
    using System;
    using System.Collections.Generic;
    using TestCaseHelper;

    /// <summary>
    /// Testcase "USB.PD.PROT.SRC.5-Reject message - Invalid Object Position" validation logic
    /// </summary>
    class TEST_PD_PROT_SRC_5_Reject_Request_Invalid_Object_Position : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to DP_Mode_USB_Mode by the constructor and not changed anywhere else in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Initializes the testcase.
        /// </summary>
        /// <param name="objtstCaseDetails">The object for testcase details.</param>
        public TEST_PD_PROT_SRC_5_Reject_Request_Invalid_Object_Position(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.DP_Mode_USB_Mode;
            // The firmware flag is copied once here. Configure uses this copy to pick its bring-up
            // step, and Validate uses it to decide whether the per-mode checks run, so both follow
            // the host setting at construction time.
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;            
        }

        /// <summary>
        /// Constructs all the test Message groups non-generic configuration.
        /// <para>Pre Test Configuration: </para>
        /// <para>After PDC Configuration: Configures tester with sending Request Message with 
        /// an invalid Object Position</para>
        /// </summary>
        /// <returns> Return true when Message Groups are constructed.</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bResult = false;
            try
            {
                // Tester communication stays off while the group is assembled and is switched back
                // on only after every message has been added. If any step throws, the catch logs
                // it and the flag remains false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Every configuration below is appended to this shared after-PDC group in list
                // order: tester setup, a valid Request, the invalid Request and a hard reset, then
                // the UUT reconnect, a valid Request, another hard reset and the assertion
                // timestamp.
                FwMsgGrp objMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                #region Tester Configuration
                #region Send request with object position 1
                FwMsgCfg objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_SourceCap_Config,
                    false, false, SOP_TYPE.SOP, true, 5, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);

                objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_HW_Cfg, false, false, SOP_TYPE.SOP, true, 5, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);
                
                // MsgHdrPld is filled with AddRange, which appends, so a fresh FwMsgCfg for each
                // message keeps each entry's payload bytes separate.
                objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                RequestMessage objReqMsg = new RequestMessage(false);
                objFwMsgCfg.TxTimer = 10;
                // Object position 1 selects the first advertised PDO. The remaining arguments
                // match the invalid Request below, so the two differ only in object position and
                // in how RequestPacketSetting is called.
                objReqMsg.AddFixedVariableRequestDataObj(10, 10, 1,
                    false,true, false, false, false, false);
                // The next line copies m_databuffer_PDC into the payload, so this call has to run
                // first. The same buffer is refilled for each later request and for the assertion
                // entry, which is why every copy is taken immediately after its call.
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.USBC_CMD_CTRL,
                    Request_Cfg_Type.PassThru, objReqMsg,
                        3, true);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                objMsgGroup.msgList.Add(objFwMsgCfg);
                #endregion Send request with object position 1

                #region Send Request with Invalid Object Position

                VIFElementClass objTotalPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TotalNoOfPDO);
                uint TotalPDO = 0;
                // The invalid position is one past the advertised count: with SpecVal 4 the
                // Request asks for position 5. When SpecVal is 7, TotalPDO keeps its initial 0, so
                // the position sent is never 8.
                if (objTotalPDO.SpecVal != 7)
                {
                    TotalPDO = objTotalPDO.SpecVal + 1;
                }
                //Send Request message with object position (Number of object)+1
                objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objReqMsg = new RequestMessage(false);

                objReqMsg.AddFixedVariableRequestDataObj(10, 10, TotalPDO,
                    false,true, false, false, false, false);

                // This Request uses Custom with a false final flag, where the valid Requests use
                // PassThru with true, so its buffer content comes from a different path in
                // RequestPacketSetting.
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.USBC_CMD_CTRL,
                    Request_Cfg_Type.Custom, objReqMsg, 3,false);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                objFwMsgCfg.TxTimer = 10;

                objMsgGroup.msgList.Add(objFwMsgCfg);
                #endregion Send Request with Invalid Object Position

                #region Port Shutdown

                // The hard reset closes the tester section before the UUT section brings the port
                // up again.
                objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_HardReset, false, false,
                    SOP_TYPE.SOP, true, 10, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);

                #endregion Port Shutdown

                #endregion Tester Configuration

                #region UUT Configuration

                #region Port initialization to connect

                // After the hard reset, the UUT section repeats the source capability and hardware
                // configuration to reconnect the port. Here the first numeric argument is 1000,
                // against 5 in the tester section.
                objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_SourceCap_Config,
                    false, false, SOP_TYPE.SOP, true, 1000, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);

                objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_HW_Cfg, false, false, SOP_TYPE.SOP, true, 5, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);

                #endregion Port initialization to connect

                #region Send request with object position 1 after reconnect

                // After the reconnect only a valid position 1 Request is sent, with a shorter
                // TxTimer of 5 instead of 10.
                objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objReqMsg = new RequestMessage(false);
                objReqMsg.AddFixedVariableRequestDataObj(10, 10, 1,
                    false, true, false, false, false, false);
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.USBC_CMD_CTRL,
                    Request_Cfg_Type.PassThru, objReqMsg, 3, true);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgCfg.TxTimer = 5;
                objMsgGroup.msgList.Add(objFwMsgCfg);

                #endregion Send request with object position 1 after reconnect

                #region Port Shutdown

                objFwMsgCfg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Controller_HardReset, false, false,
                    SOP_TYPE.SOP, true, 10, 100);
                objMsgGroup.msgList.Add(objFwMsgCfg);

                #endregion Port Shutdown

                #region Assertion timestamp

                // The assertion entry carries no Request; its payload is the shared buffer copied
                // right after InsertAssertionMessageListTimestamp runs.
                FwMsgCfg objAssertionMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                objAssertionMsgCfg.TxTimer = 1000;
                objAssertionMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGroup.msgList.Add(objAssertionMsgCfg);

                #endregion Assertion timestamp

                #endregion UUT Configuration

                // Reached only if no step threw, so true means the whole group was appended.
                bResult = true;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Performs Precondition set up.
        /// </summary>
        /// <returns> Returns true when pre configuration is set.</returns>
        public override bool PreConfigure()
        {
            bool bResult = false;
            try
            {
                // Adds nothing to the base step except turning an exception into a logged false
                // result.
                bResult = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Applies configuration to UUT and Tester.
        /// </summary>
        /// <returns> Returns true when configuration is applied. </returns>
        public override bool Configure()
        {
            bool bResult = false;
            try
            {
                // With firmware support, the invalid object position bring-up step is used and no
                // message group is built here. bResult is already true when base.Configure runs,
                // so this branch reports success unless that call throws.
                if (IsFWImple)
                {
                    bResult = true;
                    this.objBringUp.SetBringUp_ForConfiguration =                       
                        BringUpProcedure.BringUp_Configuration_Step_Wait_For_UUT_Negotiation_With_Invalid_Object_Position;
                    base.Configure();
                }
                else
                {
                    // Without firmware support, the after-PDC bring-up step is chosen, and
                    // base.Configure runs only when the message group was built. A failed build
                    // returns false without configuring.
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.
                        BringUp_Configuration_Step_Wait_For_UUT_Negotiation_After_PDC;

                    if (ConstructAfterPDCMessageGroup())
                    {
                        bResult = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Perform Validation and Set the result with descriptions and 
        /// test results.
        /// </summary>
        /// <returns> The return set of test results.</returns>
        public override PDTestResult Validate()
        {
            // The overall result starts with an empty description; per-mode results are added to
            // it as child tests.
            PDTestResult returnTestResult = new PDTestResult("Validate Reject Request Invalid Object Position", string.Empty);
            try
            {
                // The return value of base.Validate is not used here.
                base.Validate();
                // A true result from the assertion check ends validation at once with whatever it
                // recorded, so the per-mode checks are skipped.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(returnTestResult))
                {
                    return returnTestResult;
                }
                // Per-mode Source_Cap and Reject checks run only with firmware support; otherwise
                // no per-mode results are added.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(returnTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return returnTestResult;
        }

        /// <summary>
        /// Validates the request and reject sequence for every detected PD mode.
        /// </summary>
        /// <param name="baseTestResult">The base test result where all the rest results are added</param>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The AMS list and the full message list both come from port A, and the per-mode
                // index helpers below work on these same lists, so every index refers to them.
                List<AtomicMessageSequence> StAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                Dictionary<int, PDModeDetails> dictChildPDModeList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> lstMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                #region loop all detected PD modes of UUT Source

                int iSPTine_MsgData;
                int iSPTime_Index;

                int Primary_iStAMSInd = -1;
                int Primary_iSPAMSInd = -1;

                // Modes are looked up by key 0 to Count-1, so the dictionary must hold exactly
                // those keys. A missing key makes the indexer throw, the catch logs it, and the
                // remaining modes get no result.
                for (int key = 0; key < dictChildPDModeList.Count; key++)
                {
                    TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult(string.Empty, string.Empty);

                    // GetAMSStSpInd gives this mode's start and stop range within the AMS list,
                    // and GetAssertionPacketStSpInd gives two values from the message list. All of
                    // them are bundled with both lists into the iteration details.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(key, out Primary_iStAMSInd,
                        out Primary_iSPAMSInd, StAMSList);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(key,
                        out iSPTine_MsgData, out iSPTime_Index, lstMessage);

                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(
                        lstMessage, iSPTine_MsgData, iSPTime_Index, StAMSList, Primary_iStAMSInd, 
                        Primary_iSPAMSInd);


                    // The per-mode result is named after the mode's test condition, receives the
                    // Source_Cap and Reject checks, then is added to the overall result.
                    testCaseResult.TestName = dictChildPDModeList[key].TestConditionName;

                    ValidateRequestMessage(testCaseResult, objCurentIterationDetail, baseTestResult);

                    baseTestResult.AddTest(testCaseResult);
                }
                #endregion loop all detected PD modes of UUT Source
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Runs the mode's checks only when FindAMSForCheckID finds a DisplayPort_Pin_Assignment
        /// AMS for check index 1; otherwise both check results are added unchanged. The anchor n is
        /// the first element of the matched Pass_Message AMS, which must be a UUT Source_Cap.
        /// Get_PDMessage is then given start positions n+1 for the tester GoodCRC, n+2 for the
        /// tester Request and n+4 for the Reject. For example, a Source_Cap at 40 leads to lookups
        /// from 41, 42 and 44.
        /// </summary>
        private void ValidateRequestMessage(PDTestResult testCaseResult, CurrentIterationDetails objCurentIterationDetail,PDTestResult baseTestResult)
        {
            try
            {
                // The start and stop AMS indices for this mode come from the iteration details the
                // caller built.
                int iStAmsList = objCurentIterationDetail.iStAmsList, iSPAmsList = objCurentIterationDetail.iSPAmsList;

                PDTestResult objResASrccap = new PDTestResult("Source_Cap check", "TEST.PD.PROT.SRC.5#1");
                PDTestResult objResReject = new PDTestResult("Reject check", "TEST.PD.PROT.SRC.5#2");

                int iRegsDpPinAssignInd = 1;

                int iOccurance = 0;

                int occuranceExpAMS = 0;

                AtomicMessageSequence StAMS = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, iRegsDpPinAssignInd, objCurentIterationDetail, out iOccurance, out occuranceExpAMS, AMSName.DisplayPort_Pin_Assignment);

                if (StAMS != null)
                {
                    GetDesiredAMS_Param objSpAmsParam = new GetDesiredAMS_Param(iStAmsList,
                   iSPAmsList, AMSName.Pass_Message, SOP_TYPE.SOP, false, false, false);
                    // The Pass_Message AMS is searched within this mode's range at occurrence 0,
                    // the same argument position where the other overload passes iOccurance.
                    AtomicMessageSequence objSpAmsSeqReqd = m_ObjPD2Helper.GetDesiredAMS(objSpAmsParam, false, 0,
                                           AMSStatus.Failure, false, true, AMSStatus_Secondary.Either);
                    if (objSpAmsSeqReqd != null)
                    {

                        // Only the first element's obtained message index is used, and every later
                        // offset is counted from it.
                        int index = objSpAmsSeqReqd.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage tmpMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                        // The anchor must be a Source_Cap sent by the UUT. Any other message fails
                        // the Source_Cap check and leaves the Reject check unset.
                        if (tmpMsg != null && tmpMsg.msgType == MsgType.SourceCap && !tmpMsg.IsTesterMsg)
                        {
                            objResASrccap.MapPacketDetails(tmpMsg, null, null, false, string.Empty);
                            int iIndex = index + 1;
                            // If the list ends at the Source_Cap, nothing can follow it, and
                            // neither check is updated; both are still added below.
                            if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndex)
                            {
                                var msg = new ValidateMsgSeq(MsgType.GoodCRC, true, 0, 0, iIndex);
                                var goodCrcMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, msg
                           , SOP_TYPE.SOP, null, iIndex);
                                // GoodCRC must come from the tester; otherwise the Source_Cap
                                // check fails and the Reject check stays unset.
                                if (goodCrcMsg != null && goodCrcMsg.msgType == MsgType.GoodCRC && goodCrcMsg.IsTesterMsg)
                                {
                                    objResASrccap.MapPacketDetails(goodCrcMsg, null, null, false, string.Empty);
                                    var Srccap = new ValidateMsgSeq(MsgType.SourceCap, false);
                                    // The timer check uses a Source_Cap found by GetPDMsgFromList
                                    // from the AMS's GlobalStIndex, and falls back to timing the
                                    // anchor message when none is found.
                                    var SrccapMsg = m_ObjPD2Helper.GetPDMsgFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, Srccap, objSpAmsSeqReqd.GlobalStIndex, true);
                                    if (SrccapMsg != null)
                                    {
                                        m_ObjPD2Helper.ValidatetFirstSourceCapTimer(SrccapMsg, objResASrccap);
                                    }
                                    else
                                    {
                                        m_ObjPD2Helper.ValidatetFirstSourceCapTimer(tmpMsg, objResASrccap);
                                    }

                                    int iRejectIndex = iIndex + 1;
                              
                                    var objReq = new ValidateMsgSeq(MsgType.REQUEST, true, 0, 0, iRejectIndex);
                                    var RejectMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objReq
                                   , SOP_TYPE.SOP, null, iRejectIndex);
                                    // Two past the Request start: with the Request searched from
                                    // 42, the Reject lookup starts at 44, skipping the one message
                                    // between them.
                                    int iRejectPktIndex = iRejectIndex + 2;
                                    ValidateRejectMessage(RejectMsg, objResReject, iRejectPktIndex);
                                }
                                else
                                {
                                    objResASrccap.UpdateTestResult(TestResult.Fail);
                                    objResASrccap.UpdateTestDesc("Tester not respond with GoodCRC message.", -1, false);
                                }
                            }
                        }
                        else
                        {
                            objResASrccap.UpdateTestDesc("UUT is initiated incorrect messages.", -1, false);
                            objResASrccap.UpdateTestResult(TestResult.Fail);

                        }
                    }
                    else
                    {
                        // This marks the overall result rather than the mode result, so a single
                        // mode without the Pass_Message AMS sets PortConfigDetectFail for the
                        // whole test.
                        baseTestResult.UpdateTestDesc("UUT is not initiated any messages.Please check UUT", -1, false);
                        baseTestResult.UpdateTestResult(TestResult.PortConfigDetectFail);

                    }
                }
                // Both checks are added on every path that does not throw, even when neither was
                // updated.
                testCaseResult.AddTest(objResASrccap);
                testCaseResult.AddTest(objResReject);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Runs the same sequence checks as the overload above, but computes this mode's AMS range
        /// itself from amsList and index i. It searches the Pass_Message AMS at occurrence
        /// iOccurance, passing true where the other overload passes false. It has no
        /// DisplayPort_Pin_Assignment gate and no exception handling, so any exception reaches the
        /// caller.
        /// </summary>
        private void ValidateRequestMessage(List<AtomicMessageSequence> amsList, PDTestResult testCaseResult, int i, int iOccurance, PDTestResult baseTestResult)
        {           
            int iStAmsList = -1, iSPAmsList = -1;

            PDTestResult objResASrccap = new PDTestResult("Source_Cap check", "TEST.PD.PROT.SRC.5#1");
            PDTestResult objResReject = new PDTestResult("Reject check", "TEST.PD.PROT.SRC.5#2");

            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList,
                out iSPAmsList, amsList);

            GetDesiredAMS_Param objSpAmsParam = new GetDesiredAMS_Param(iStAmsList,
                 iSPAmsList, AMSName.Pass_Message,SOP_TYPE.SOP, false, false, false);

            AtomicMessageSequence objSpAmsSeqReqd = m_ObjPD2Helper.GetDesiredAMS(objSpAmsParam, false, iOccurance,
                                   AMSStatus.Failure, true, true, AMSStatus_Secondary.Either);
            if (objSpAmsSeqReqd != null)
            {
                // Offsets from the anchor n match the other overload: GoodCRC from n+1, Request
                // from n+2 and Reject from n+4.
                int index = objSpAmsSeqReqd.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage tmpMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                if (tmpMsg != null && tmpMsg.msgType == MsgType.SourceCap && !tmpMsg.IsTesterMsg)
                {
                    objResASrccap.MapPacketDetails(tmpMsg, null, null, false, string.Empty);
                    int iIndex = index + 1;
                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndex)
                    {
                        var msg = new ValidateMsgSeq(MsgType.GoodCRC, true, 0, 0, iIndex);
                        var goodCrcMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, msg
                   , SOP_TYPE.SOP, null, iIndex);
                        if (goodCrcMsg != null && goodCrcMsg.msgType == MsgType.GoodCRC && goodCrcMsg.IsTesterMsg)
                        {
                            objResASrccap.MapPacketDetails(goodCrcMsg, null, null, false, string.Empty);
                            var Srccap = new ValidateMsgSeq(MsgType.SourceCap, false);
                            var SrccapMsg = m_ObjPD2Helper.GetPDMsgFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, Srccap, objSpAmsSeqReqd.GlobalStIndex, true);
                            if (SrccapMsg != null)
                            {
                                m_ObjPD2Helper.ValidatetFirstSourceCapTimer(SrccapMsg, objResASrccap);
                            }
                            else
                            {
                                m_ObjPD2Helper.ValidatetFirstSourceCapTimer(tmpMsg, objResASrccap);
                            }

                            int iRejectIndex = iIndex + 1;

                            var objReq = new ValidateMsgSeq(MsgType.REQUEST, true, 0, 0, iRejectIndex);
                            var RejectMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objReq
                           , SOP_TYPE.SOP, null, iRejectIndex);
                            int iRejectPktIndex = iRejectIndex + 2;

                            ValidateRejectMessage(RejectMsg, objResReject, iRejectPktIndex);
                        }
                        else
                        {
                            objResASrccap.UpdateTestResult(TestResult.Fail);
                            objResASrccap.UpdateTestDesc("Tester not respond with GoodCRC message.", -1, false);
                        }
                    }
                }
                else
                {
                    objResASrccap.UpdateTestDesc("UUT is initiated incorrect messages.", -1, false);
                    objResASrccap.UpdateTestResult(TestResult.Fail);

                }
            }
            else
            {
                // Sets the overall result, not testCaseResult, to port detection failure.
                baseTestResult.UpdateTestDesc("UUT is not initiated any messages.Please check UUT", -1, false);
                baseTestResult.UpdateTestResult(TestResult.PortConfigDetectFail);

            }
            

            testCaseResult.AddTest(objResASrccap);
            testCaseResult.AddTest(objResReject);            
        }
        /// <summary>
        /// Judges the Reject check. The message passed in must be a Request sent by the tester, and
        /// a Reject sent by the UUT must then be found starting at iPktIndex. Each call that gets
        /// past the Request check appends one new ignore entry to the helper's shared IgnoreList,
        /// so the list grows by one for each mode validated this way.
        /// </summary>
        private void ValidateRejectMessage(PDMessage reqMsg, PDTestResult testCaseResult, int iPktIndex)
        {
            if (reqMsg != null && reqMsg.IsTesterMsg && reqMsg.msgType == MsgType.REQUEST)
            {
               
                ValidateMsgSeq objResRejSeq = new ValidateMsgSeq(MsgType.Reject, false, 0, 0, iPktIndex);
                var objRejMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objResRejSeq
                           , SOP_TYPE.SOP, null, iPktIndex);
                testCaseResult.MapPacketDetails(objRejMsg, null, null, false, string.Empty);

                // The ignore entry names REJECTMSG together with the DisplayPort_Pin_Assignment
                // AMS and a DisplayPort_Status_Update VDM ResponderACK. It goes into the helper's
                // list, not into this result.
                List<PDOEnum> ignoreList = new List<PDOEnum>();
                ignoreList.Add(PDOEnum.REJECTMSG);

                ComValIgnMod IgnoreComVal = new ComValIgnMod(-1, false,
                        CommonValTypeEn.IgnoreComValPropty, false, ignoreList, true, AMSName.DisplayPort_Pin_Assignment,
                        MsgType.VDM, VDM_CMD.DisplayPort_Status_Update_CMD, VDM_CMD_Type.ResponderACK);
                m_ObjPD2Helper.IgnoreList.Add(IgnoreComVal);

                if (objRejMsg != null)
                {
                    // Passing requires both the Reject type and that the UUT, not the tester, sent
                    // it; the description records its ActualGlobalIndex.
                    if (objRejMsg.msgType == MsgType.Reject && !objRejMsg.IsTesterMsg)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT sent {0} message at protocol index {1}", MsgType.Reject.DeclaredName(), objRejMsg.ActualGlobalIndex), -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        // A Reject sent by the tester, or any other message found there, fails
                        // with that message's type and index in the description.
                        testCaseResult.UpdateTestDesc(string.Format("[{0}]UUT responded with {1} message at protocol index {2}.", TestResult.Fail.DeclaredName(),
                            objRejMsg.msgType.DeclaredName(),objRejMsg.ActualGlobalIndex), -1, false);
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // A null lookup means no message was found from iPktIndex, which also fails.
                    testCaseResult.UpdateTestDesc("UUT responded with incorrect message.", -1, false);
                    testCaseResult.UpdateTestResult(TestResult.Fail);

                }
            }
            else
            {
                // Reached when the Request is missing, is not a Request, or was not sent by the
                // tester; no Reject lookup is made and no ignore entry is added.
                testCaseResult.UpdateTestResult(TestResult.Fail);
                testCaseResult.UpdateTestDesc("Tester sent incorrect message", -1, false);
            }
        }
    }
}
