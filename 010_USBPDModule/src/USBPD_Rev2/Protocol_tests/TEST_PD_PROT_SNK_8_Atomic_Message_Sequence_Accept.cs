/*
 * Configures and checks a USB PD sink protocol test that forces an Accept–GetSinkCap collision and
 * then looks for the sink's recovery. When the tester is not firmware-implemented, Configure
 * builds a nine-entry response group and stores it as the after-contract message group. In
 * firmware mode, Validate walks every supported PD mode. For each mode it finds the Hard Reset AMS
 * in the capture and checks three steps from there: the DUT sends a Request after Source
 * Capabilities, the DUT sends a SoftReset within 0.015 s of the GoodCRC that follows the tester's
 * GetSinkCap, and the DUT sends a Request again after the tester Accepts and re-sends Source
 * Capabilities. Each matched AMS and message is added to the shared IgnoreList. Check results nest
 * into a per-mode result, and per-mode results nest into the base result.
 */
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// PD2 sink test for the Accept atomic message sequence; which branch Configure and Validate
    /// take depends on IsFWImple.
    /// </summary>
    class TEST_PD_PROT_SNK_8_Atomic_Message_Sequence_Accept : USBPD_2_TestCase
    {
        /// <summary>
        /// Fixed to PD2 by the constructor; nothing else in this class writes it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region Public Methods

        public TEST_PD_PROT_SNK_8_Atomic_Message_Sequence_Accept(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // Read once at construction, so later changes to the host setting do not switch this
            // instance between its firmware and non-firmware paths.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true on the firmware path whatever base.Configure reports; otherwise returns
        /// base.Configure's result. Because ret is set to true before base.Configure on the
        /// firmware path, an exception there is logged and true is still returned, while an
        /// exception on the other path returns false.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;

            try
            {
                if (IsFWImple)
                {
                    ret = true;
                    base.Configure();
                }
                else
                {
                    // The message group is built and stored on m_ObjConfHelp before base.Configure
                    // runs, and the tester fields are updated before it as well.
                    ConstructAfterPDCMessageGroup();
                    // All three tester-field values are zero here; the object is handed straight
                    // to the helper.
                    TesterFields_Validation objTesterFields = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields);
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
        /// Every FwMsgCfg entry follows the same pattern: a m_objPDCtrl call fills
        /// m_databuffer_PDC, then that buffer is copied into the entry's MsgHdrPld. The call must
        /// therefore come before each AddRange, or an entry would carry the previous entry's bytes.
        /// Entries run in the order they are added to msgList. The method always returns true
        /// unless a call throws, and it has no try block of its own.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp fwCfgGrp = new FwMsgGrp();
            // Marks the whole group as a response group; each entry below keeps its own flags and
            // SOP type.
            fwCfgGrp.cfgType = FwMsgCfgType.RspGrp;

            //////////////////////////////////////////Initiate PD contract/////////////////////////////////////////////////
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // First entry: configures a packet delay for GetSnkCap equal to tReceiverResponse.
            FwMsgCfg currCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Most entries use a TxTimer of 5; the one after the Hard Reset entry uses 1000.
            currCfg1.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.ConfigurePktDelay(MsgType.GetSnkCap, Type_of_Msg.SOP, PDSpecLimits.tReceiverResponse, true);
            currCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg1);


            // Second entry: replaces Accept with GetSnkCap. The first argument of
            // Config_Replace_Msgs is false here, unlike the eighth entry.
            FwMsgCfg currCfg2 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
            currCfg2.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.Config_Replace_Msgs(false, MsgType.Accept, MsgType.GetSnkCap, Type_of_Msg.SOP, Type_of_Msg.SOP);
            currCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg2);

            FwMsgCfg currCfg3 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
            currCfg3.TxTimer = 5;
            // Third entry: passes a count of 1 to the replace configuration set up by the previous
            // entry.
            m_ObjConfHelp.m_objPDCtrl.Config_Count_Replace_Msg(1);
            currCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg3);

            FwMsgCfg currCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Fourth entry: configures a Source Capabilities delay after VBus on, with 60 as the
            // first argument. TxTimer is set after the call here; that order does not matter
            // because only the buffer copy depends on the call.
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(60, true, true, 1);
            currCfg4.TxTimer = 5;
            currCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg4);

            FwMsgCfg currCfg5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            currCfg5.TxTimer = 5;
            // Fifth entry: enables Sink TxOK.
            m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
            currCfg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg5);

            // Sixth entry: the only one with SOP_TYPE.Hardreset and both leading flags set. Its
            // payload comes from a HardReset command built through SendCommand.
            FwMsgCfg currCfg6 = new FwMsgCfg(true, true, SOP_TYPE.Hardreset, true);
            currCfg6.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(MsgType.HardReset, SOP_TYPE.SOP, VDM_CMD.ExitMode));
            currCfg6.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg6);

            FwMsgCfg currCfg7 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Seventh entry: inserts an assertion message list timestamp with arguments (1, 1) and
            // waits 1000 rather than 5.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            currCfg7.TxTimer = 1000;
            currCfg7.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg7);

            FwMsgCfg currCfg8 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
            currCfg8.TxTimer = 5;
            // Eighth entry: maps Accept to Accept with the first argument true, unlike the second
            // entry.
            m_ObjConfHelp.m_objPDCtrl.Config_Replace_Msgs(true, MsgType.Accept, MsgType.Accept, Type_of_Msg.SOP, Type_of_Msg.SOP);
            currCfg8.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg8);

            FwMsgCfg currCfg9 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            currCfg9.TxTimer = 5;
            // Ninth entry: repeats the Source Capabilities delay configuration, with 40 instead of
            // 60.
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(40, true, true, 1);
            currCfg9.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwCfgGrp.msgList.Add(currCfg9);

            ////////////////////////////////////////

            m_ObjConfHelp.MessageGroup_AfterPDC = fwCfgGrp;

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        /// <summary>
        /// Runs base validation first and ignores its return value. If Check_PC_CP_Assertion
        /// reports a hit, the result is returned with no per-mode checks. Per-mode results are
        /// added only in firmware mode. An exception is logged, and whatever was accumulated so far
        /// is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Atomic Message Sequence – Accept ", "");
            try
            {
                // Call super method
                base.Validate();

                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return baseTestResult;
        }

        /// <summary>
        /// Builds one child result per PD mode entry, named after that mode's test condition. The
        /// loop passes the list position i, not the dictionary key, as the mode index to
        /// ValidateAMSAccept. An empty dictionary adds no children.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            List<KeyValuePair<int, PDModeDetails>> mDict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

            PDTestResult objTestResult = new PDTestResult("", "");
            for (int i = 0; i < mDict.Count; i++)
            {
                // A fresh result is created on each pass, so no state carries over between modes;
                // the instance created before the loop is never added.
                objTestResult = new PDTestResult("", "");
                objTestResult.TestName = mDict[i].Value.TestConditionName;
                ValidateAMSAccept(objTestResult, i);
                AddTestResult(baseTestResult, objTestResult);
            }
        }

        /// <summary>
        /// Finds this mode's slice of the AMS list and the message list. It then finds an AMS for
        /// the check with status 1, and from that AMS the Hard Reset AMS. The three step checks
        /// start from that Hard Reset's first message. If either AMS is missing, the mode gets a
        /// Warning and the step checks are not run. The three check results are still passed to
        /// AddTestResult, which drops any left at Nocheck.
        /// </summary>
        private void ValidateAMSAccept(PDTestResult revTestResult, int i)
        {
            try
            {
                // Check IDs #1 to #3 match the three steps checked in ValidateAMSAcceptAssertion,
                // in order.
                var valOneTesResult = new PDTestResult($"{OriginType.Firmware.DeclaredName()} Request message check", "TEST.PD.PROT.SNK.8#1");

                var ValTwoTestResult = new PDTestResult($"SoftReset response check", "TEST.PD.PROT.SNK.8#2");

                var ValThreeTestResult = new PDTestResult($"{OriginType.Firmware.DeclaredName()} Request message check", "TEST.PD.PROT.SNK.8#3");


                int coStSp = -1, coAMSInd = -1;

                var amsBuf = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Fills coStSp and coAMSInd with the AMS range for mode i in amsBuf; coAMSInd is
                // also used below as amsIndex for the Hard Reset search.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out coStSp, out coAMSInd, amsBuf, false);

                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int asSt = 0;
                int AsEnd = 0;
                // Fills asSt and AsEnd with the assertion packet range for mode i in the captured
                // message list; together with the AMS range, these bound CurrIterDet.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out asSt, out AsEnd, msgList, false);
                var CurrIterDet = new CurrentIterationDetails(msgList, asSt, AsEnd, amsBuf, coStSp, coAMSInd);

                int amsStatus = 1;

                int Stsp = 0, Spend = 0;
                int amsIndex = coAMSInd;

                var FoundAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsStatus, CurrIterDet, out Stsp, out Spend);

                if (FoundAMS != null && FoundAMS.ExpAMS.AmsElement.Count > 0)
                {
                    // Searches for a Hard Reset AMS on SOP_TYPE.Hardreset, starting from the AMS
                    // found for this check and bounded by amsIndex.
                    var ams = new GetDesiredAMS_Param(FoundAMS.AmsIndex, amsIndex, AMSName.Hard_Reset, SOP_TYPE.Hardreset, false, false, false);

                    var foundAMS = m_ObjPD2Helper.GetDesiredAMS(ams, true, 0, AMSStatus.None, false, true);

                    if (foundAMS != null && foundAMS.ExpAMS.AmsElement.Count > 0)
                    {
                        // Ignores the Hard Reset AMS by AMS index, and hard resets after its
                        // global start index, so shared validation does not report the reset this
                        // test causes.
                        m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(foundAMS.AmsIndex, true, CommonValTypeEn.AMSIndex));
                        m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(foundAMS.GlobalStIndex, true, CommonValTypeEn.HardReset, SkipCondition.AfterIndex));
                        // Message checks begin at the Hard Reset's first obtained message index,
                        // so the Source Capabilities found next is the one sent after the reset.
                        var stInd = foundAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        ValidateAMSAcceptAssertion(CurrIterDet.msgList, valOneTesResult, ValTwoTestResult, ValThreeTestResult, stInd);

                    }
                    else
                    {
                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        revTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.HardReset.DeclaredName()} message", -1, false);
                    }
                }
                else
                {
                    revTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                    revTestResult.UpdateTestDesc("Please Check AMS capture and confirm", -1, false);
                }

                AddTestResult(revTestResult, valOneTesResult);
                AddTestResult(revTestResult, ValTwoTestResult);
                AddTestResult(revTestResult, ValThreeTestResult);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks the capture forward from stInd as one chain. Each step searches from the index
        /// just after the previous message, and a step runs only if the one before it matched. When
        /// the expected message is missing, a tester-side gap gives Warning and a DUT-side gap
        /// gives Failed. Check 1 covers the first Request, check 2 covers the
        /// GetSinkCap–SoftReset–Accept exchange, and check 3 covers the Request after the renewed
        /// Source Capabilities. An exception is logged, and any check not yet reached keeps its
        /// initial result.
        /// </summary>
        void ValidateAMSAcceptAssertion(List<PDMessage> msgList, PDTestResult valOneTestResult, PDTestResult valTwoTestResult, PDTestResult valThreeTestResult, int stInd)
        {
            try
            {
                var valMsgSeq1 = new ValidateMsgSeq(MsgType.SrcCap, true, 0, SOP_TYPE.SOP, stInd, MsgTypeSec.PD2);
                var pdTesterMsg1 = m_ObjPD2Helper.GetPDMessage(msgList, valMsgSeq1, SOP_TYPE.SOP, null, stInd);
                if (pdTesterMsg1 != null)
                {
                    // The AMS holding the matched tester message is ignored for shared validation;
                    // a message with no AMS is simply skipped.
                    var foundAMS1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(pdTesterMsg1.ActualGlobalIndex);
                    if (foundAMS1 != null)
                    {
                        m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(foundAMS1.AmsIndex, true, CommonValTypeEn.AMSIndex));
                    }

                    // The DUT's reply is searched from the message just after the tester's Source
                    // Capabilities; it must be a non-tester Request for check 1 to pass.
                    var pdDutMsg1 = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, pdTesterMsg1.ActualGlobalIndex + 1, valMsgSeq1, out int retMsgLstInd);
                    if (pdDutMsg1 != null)
                    {
                        if (pdDutMsg1.msgType == MsgType.Request && !pdDutMsg1.IsTesterMsg)
                        {
                            valOneTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} respond {pdDutMsg1.msgType.DeclaredName()} to {pdTesterMsg1.msgType.DeclaredName()} message", -1, false);
                            valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);


                            var valMsgSeq2 = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, pdTesterMsg1.ActualGlobalIndex, MsgTypeSec.PD2);
                            // The next message after the DUT Request is checked against valMsgSeq2
                            // and must be a tester GetSnkCap. This is the message the response
                            // group sets up in place of the tester's Accept.
                            var pdTesterMsg2 = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, pdDutMsg1.ActualGlobalIndex + 1, valMsgSeq2, out retMsgLstInd);
                            if (pdTesterMsg2 != null)
                            {
                                var foundAMS2 = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(pdTesterMsg2.ActualGlobalIndex);
                                if (foundAMS2 != null)
                                {
                                    m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(foundAMS2.AmsIndex, true, CommonValTypeEn.AMSIndex));
                                }

                                if (pdTesterMsg2.msgType == MsgType.GetSnkCap && pdTesterMsg2.IsTesterMsg)
                                {
                                    var valMsgSeq3 = new ValidateMsgSeq(MsgType.GetSnkCap, true, 0, SOP_TYPE.SOP, pdTesterMsg2.ActualGlobalIndex, MsgTypeSec.PD2);
                                    var pdDutMsg2 = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, pdTesterMsg2.ActualGlobalIndex + 1, valMsgSeq3, out retMsgLstInd);
                                    if (pdDutMsg2 != null)
                                    {
                                        // The message at retMsgLstInd in the total list must be a
                                        // GoodCRC. The SoftReset time is measured from that
                                        // message's stop time, so this lookup must use the index
                                        // returned by the call just above.
                                        var pdMsgPrev = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(retMsgLstInd);
                                        if (pdMsgPrev != null && pdMsgPrev.msgType == MsgType.GoodCRC)
                                        {
                                            if (pdDutMsg2.msgType == MsgType.SoftReset && !pdDutMsg2.IsTesterMsg)
                                            {
                                                // Example: GoodCRC stops at 1.2000 s and SoftReset
                                                // starts at 1.2100 s, giving 0.0100, which passes. A
                                                // value of 0.0160 fails, and so does 0 or a negative
                                                // value.
                                                double responseTime = pdDutMsg2.dStartTime - pdMsgPrev.dStopTime;
                                                // The SoftReset is added to the ignore list by
                                                // message index before the timing check, so shared
                                                // validation skips it whether or not the timing
                                                // passes.
                                                m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(pdDutMsg2.ActualGlobalIndex, false, CommonValTypeEn.MsgIndex, false, null, false, AMSName.None, MsgType.SoftReset));

                                                if (responseTime > 0 && responseTime <= 0.015)
                                                {
                                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                                    valTwoTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} respond {MsgType.SoftReset.DeclaredName()} message within {Math.Round(responseTime, 4)} S", -1, false);

                                                    var valMsgSeq4 = new ValidateMsgSeq(MsgType.SoftReset, false, 0, SOP_TYPE.SOP, pdTesterMsg2.ActualGlobalIndex, MsgTypeSec.PD2);
                                                    // After the DUT SoftReset, the tester's reply must
                                                    // be an Accept; any other tester reply fails check
                                                    // 2, and no reply gives it a Warning.
                                                    var pdTesterMsg3 = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, pdDutMsg2.ActualGlobalIndex + 1, valMsgSeq4, out retMsgLstInd);
                                                    if (pdTesterMsg3 != null)
                                                    {
                                                        if (pdTesterMsg3.msgType == MsgType.Accept && pdTesterMsg3.IsTesterMsg)
                                                        {
                                                            // valMsgSeq1 is reused, now anchored at the Accept's
                                                            // index, to find the Source Capabilities the tester
                                                            // sends after the soft reset.
                                                            valMsgSeq1 = new ValidateMsgSeq(MsgType.SrcCap, true, 0, SOP_TYPE.SOP, pdTesterMsg3.ActualGlobalIndex, MsgTypeSec.PD2);
                                                            // This lookup goes through objHelper.Get_PDMessage
                                                            // rather than GetPDMessage, which the first Source
                                                            // Capabilities search used.
                                                            var pdTesterMsg4 = m_ObjPD2Helper.objHelper.Get_PDMessage(msgList, valMsgSeq1, SOP_TYPE.SOP, null, pdTesterMsg3.ActualGlobalIndex);
                                                            if (pdTesterMsg4 != null)
                                                            {
                                                                var pdDutMsg3 = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, pdTesterMsg4.ActualGlobalIndex + 1, valMsgSeq1, out retMsgLstInd);
                                                                if (pdDutMsg3 != null)
                                                                {
                                                                    // Check 3 passes only for a non-tester Request. Any
                                                                    // other DUT message fails it, and the message type
                                                                    // is named in the description.
                                                                    if (pdDutMsg3.msgType == MsgType.Request && !pdDutMsg3.IsTesterMsg)
                                                                    {
                                                                        valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                                                        valThreeTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} respond {pdDutMsg3.msgType.DeclaredName()} to {pdTesterMsg4.msgType.DeclaredName()} message", -1, false);
                                                                    }
                                                                    else
                                                                    {
                                                                        valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                                        valThreeTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} respond {pdDutMsg3.msgType.DeclaredName()} to {pdTesterMsg4.msgType.DeclaredName()} message", -1, false);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                                    valThreeTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to respond {pdTesterMsg4.msgType.DeclaredName()} message", -1, false);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                                valThreeTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send SourceCap message", -1, false);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                            valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} respond {pdTesterMsg3.msgType.DeclaredName()} to {pdDutMsg2.msgType.DeclaredName()} message", -1, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                        valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to respond {pdDutMsg2.msgType.DeclaredName()} message", -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                    valTwoTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to send {MsgType.SoftReset.DeclaredName()} message within tProtErrSoftReset max", -1, false);
                                                }
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                valTwoTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to send SoftReset message", -1, false);
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                            valTwoTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to send {MsgType.GoodCRC.DeclaredName()} message", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        valTwoTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to send SoftReset message", -1, false);
                                    }
                                }
                                else
                                {
                                    valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetSinkCap message", -1, false);
                                }
                            }
                            else
                            {
                                valTwoTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetSinkCap message", -1, false);
                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                            valOneTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()}  respond {pdDutMsg1.msgType.DeclaredName()} to {pdTesterMsg1.msgType.DeclaredName()} message", -1, false);
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                        valOneTestResult.UpdateTestDesc($"{OriginType.Firmware.DeclaredName()} failed to respond {pdTesterMsg1.msgType.DeclaredName()}.Protocol index #{pdTesterMsg1.ActualGlobalIndex}", -1, false);
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                    valOneTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to Initiate SourceCap after HardReset", -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Nests valTestResult under baseTestResult. Skips the add when either is null, and skips a
        /// child whose result is still Nocheck, so checks never reached do not show. Any exception
        /// goes to the debug logger, tagged with this method's name.
        /// </summary>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != AppFrameWork.TestResult.Nocheck)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "AddTestResult()" + ex?.ToString());
            }
        }

        #endregion Public Methods
    }
}
