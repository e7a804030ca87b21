/*
 * Checks a captured USB PD session in which the tester supplies VCONN while the unit under test,
 * acting as source, enters and later leaves EPR mode. PreConfigure only proceeds when the VIF EPR
 * support check and the captive cable check both pass. Configure sets the condition count and
 * queues the test-init command before the base configuration runs. Validate cuts the port A packet
 * and AMS lists into one window per PD mode entry and runs assertions 2 to 15 as a chain, passing
 * the window, the EPR Enter AMS and a shared testStatus flag down. When an early stage fails,
 * later assertions are marked NotApplicable or copy the earlier result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test class for the VCONN-source EPR entry case; every method below works through the
    /// inherited helpers m_ObjPD2Helper, m_ObjConfHelp and objEprSrcHelper.
    /// </summary>
    class TEST_PD_EPR_SRC3_2_EPR_Entry_Process_Tester_as_VCONN_Source : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD3 in the constructor; the setter is public, so other code can change it
        /// afterwards.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Test Case Constructor
        /// </summary>
        /// <param name="objtstCaseDetails">Test Case Details for reporting purpose</param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_EPR_SRC3_2_EPR_Entry_Process_Tester_as_VCONN_Source(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Both assignments run once per instance, after the base constructor has received the
            // details and helpers.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Test case pre configuration
        /// </summary>
        /// <returns>true for pass/ false for failure</returns>
        public override bool PreConfigure()
        {
            // Defaults to false, so a failed VIF check, a failed cable check or any exception
            // reports pre-configuration failure without calling the base step.
            bool result = false;
            try
            {
                // The VIF EPR field is checked first; when it is false, neither the captive cable
                // check nor base.PreConfigure is reached.
                bool isEPRSupportField = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (isEPRSupportField)
                {
                    bool isCaptiveChecked = m_ObjPD2Helper.captiveCableCheck(ObjTestResults);
                    if (isCaptiveChecked)
                    {
                        // Only here does the result come from the base implementation, and only
                        // after both checks have returned true.
                        result = base.PreConfigure();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, leaving result false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Generates Test case specific sequence file and sends to engine to generate UUT specific sequence file
        /// </summary>
        /// <returns>true for pass/ false for failure</returns>
        public override bool Configure()
        {
            // Stays false if anything before or inside base.Configure throws; the exception is
            // logged and not rethrown.
            bool result = false;
            try
            {
                // Assigned first, ahead of building the message group and the base configuration.
                m_ObjPD2Helper.TestConditionCount = 2;//EPR mode capable
                // The message group is built before base.Configure runs; only the base call's
                // return value decides the result.
                this.ConstructAfterPDCMessageGroup(); // Construct configure send 
                result = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return (result);
        }

        /// <summary>
        /// This methods adds EPR mode entry for the USB-PD talk
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool status = false;
            try
            {
                // SetTestId receives 12 and the test case enum, and the value it returns becomes
                // the port argument of the test-init command below.
                int Multi_Port = m_ObjPD2Helper.SetTestId(12, ObjTestCaseDetails.TestCaseEnum);
                // The port, the captive-cable value and a true flag go into the group test-init
                // command; any exception here is logged and the method still returns.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(Multi_Port, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        /// <summary>
        /// This function validates the EPR entry process with the tester as VCONN source
        /// </summary>
        public override PDTestResult Validate()
        {
            // Top-level result; each PD mode iteration adds one child holding its assertions, so
            // the report keeps one entry per condition.
            PDTestResult objOverallResult_Test_Cond1 = new PDTestResult("EPR Entry Process - Tester as VCONN Source", "");
            try
            {
                // Called ahead of base.Validate and ahead of reading the port A lists below.
                m_ObjPD2Helper.Updatechunkdetails(); //update the payload data from the initial chunk message, it maps the chunk recieved in the logs for the validation
                base.Validate();
                // Both the AMS list and the raw packet list come from port A; every index computed
                // below points into these two lists.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Maps an iteration number to its PD mode details; the loop reads it by key 0, 1,
                // 2 and so on, so a missing key throws and the outer catch ends validation with
                // the results gathered so far.
                Dictionary<int, PDModeDetails> dictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> packetList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Declared outside the loop but recreated on every pass, so each iteration reports
                // a fresh set of assertions.
                PDTestResult objAssertion2 = null;
                PDTestResult objAssertion3 = null;
                PDTestResult objAssertion4 = null;
                PDTestResult objAssertion5 = null;
                PDTestResult objAssertion6 = null;
                PDTestResult objAssertion7 = null;
                PDTestResult objAssertion8 = null;
                PDTestResult objAssertion9 = null;
                PDTestResult objAssertion10 = null;
                PDTestResult objAssertion11 = null;
                PDTestResult objAssertion12 = null;
                PDTestResult objAssertion13 = null;
                PDTestResult objAssertion_Check14 = null;
                PDTestResult objAssertion_Check15 = null;
                // One pass per PD mode entry; each pass works only inside the packet and AMS
                // windows computed for index i.
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    PDTestResult objTestCondCheck = new PDTestResult();
                    int stIndMsgs = 0;
                    int spIndMsgs = 0;
                    // Fills the start and stop positions of iteration i inside packetList; these
                    // bound the message searches in the helpers below.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stIndMsgs, out spIndMsgs, packetList); 
                    // Starts at -1 until GetAMSStSpInd fills the AMS window for iteration i; that
                    // window bounds every AMS lookup by name below.
                    int stIndAms = -1;
                    int spIndAms = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stIndAms, out spIndAms, amsList); 
                    //This information for the summary list
                    objTestCondCheck.TestName = dictPDModeIndex[i].TestCondition.DeclaredName();
                    // Maps the condition check onto the packets between stIndMsgs and spIndMsgs
                    // for iteration i.
                    m_ObjPD2Helper.TestConditionMapping(objTestCondCheck, packetList, stIndMsgs, spIndMsgs, i);
                    // Bundles both lists and both windows so every assertion helper gets the same
                    // iteration view through msgList, amsList, iStMsgList, iStAmsList and
                    // iSPAmsList.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(packetList, stIndMsgs, spIndMsgs, amsList, stIndAms, spIndAms);
                    // Assertions 2 to 13 carry the check IDs of the SRC3.2 case; the helpers below
                    // fill in their result and description.
                    objAssertion2 = new PDTestResult("Accept Message", "TEST.PD.EPR.SRC3.2#2");
                    objAssertion3 = new PDTestResult("UUT does not present VCONN", "TEST.PD.EPR.SRC3.2#3");
                    objAssertion4 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.2#4");
                    objAssertion5 = new PDTestResult("Vconn_Swap message", "TEST.PD.EPR.SRC3.2#5");
                    objAssertion6 = new PDTestResult("UUT Discover ID message", "TEST.PD.EPR.SRC3.2#6");
                    objAssertion7 = new PDTestResult("EPR Mode Enter Succeeded message", "TEST.PD.EPR.SRC3.2#7");
                    objAssertion8 = new PDTestResult("EPR Source Cap message", "TEST.PD.EPR.SRC3.2#8");
                    objAssertion9 = new PDTestResult("UUT establishes EPR contract", "TEST.PD.EPR.SRC3.2#9");
                    objAssertion10 = new PDTestResult("Accept message", "TEST.PD.EPR.SRC3.2#10");
                    objAssertion11 = new PDTestResult("PS_RDY message", "TEST.PD.EPR.SRC3.2#11");
                    objAssertion12 = new PDTestResult("Source Capabilities message", "TEST.PD.EPR.SRC3.2#12");
                    objAssertion13 = new PDTestResult("UUT completes the contract negotiation", "TEST.PD.EPR.SRC3.2#13");
                    // Checks 14 and 15 share one display name and differ only in their ID; 15 is
                    // filled by the tester's VCONN swap step and 14 by the EPR Request step.
                    objAssertion_Check14 = new PDTestResult($"{OriginType.FromDFP.DeclaredName()} {MsgType.Wait.DeclaredName()} nCtsWaitCount check", "TEST.PD.EPR.SRC3.2#14");
                    objAssertion_Check15 = new PDTestResult($"{OriginType.FromDFP.DeclaredName()} {MsgType.Wait.DeclaredName()} nCtsWaitCount check", "TEST.PD.EPR.SRC3.2#15");
                    // Looks for an EPR_Source_Capabilities AMS on SOP inside this iteration's AMS
                    // window.
                    GetDesiredAMS_Param paramsToEPRSrcCap = new GetDesiredAMS_Param(stIndAms, spIndAms, AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence oAMSEPRCap = m_ObjPD2Helper.GetDesiredAMS(paramsToEPRSrcCap, false, 0, default(AMSStatus), true);
                    // When found, an ignore entry keyed by that AMS index is appended to the
                    // shared IgnoreList with the Ext validation type and nothing skipped; this
                    // class never removes entries, so they build up across iterations.
                    if (oAMSEPRCap != null)
                    {
                        var voUnexpValidation = new ComValIgnMod(oAMSEPRCap.AmsIndex, true, CommonValTypeEn.Ext, ignElements: null, skipAMS: AMSName.None, skipMsg: MsgType.None, vdmCmd: VDM_CMD.None, vdmCmdTy: VDM_CMD_Type.None);
                        m_ObjPD2Helper.IgnoreList.Add(voUnexpValidation);
                    }
                    // Passed by reference through the stage helpers; any of them can clear it, and
                    // the checks below use it to decide whether later stages run.
                    bool testStatus = true;
                    // Evaluates assertions 2, 3 and 15. If the returned flag is true, the whole
                    // EPR chain is skipped and assertions 4 to 14 are added in the state their
                    // constructors gave them.
                    bool isVConnSwap = ValidateVconnSwap_As2_As3(objCurrentIterationDetail, objAssertion2, objAssertion3, objAssertion15: objAssertion_Check15);
                    if (!isVConnSwap)
                    {
                        // Returns the EPRModes AMS or null; testStatus becomes false when that AMS
                        // is missing, when the unit's acknowledgement is missing, or when
                        // assertion 4 has ended in Fail.
                        AtomicMessageSequence eprEnterAMS = CheckEPREnterSequence_As4(objCurrentIterationDetail, objAssertion4, ref testStatus);
                        if (testStatus)
                        {
                            // A false return means assertions 5 and 6 were already decided by the
                            // fallback message search, so the separate assertion 6 check is
                            // skipped; a cleared testStatus means neither the swap nor that
                            // message was seen.
                            bool iscontinued = ValidateUUTVconnSwapMsg_As5(objCurentIterationDetail: objCurrentIterationDetail, asrt5Res: objAssertion5, asrt6Res: objAssertion6, eprModeEnterAMS: eprEnterAMS, testStatus: ref testStatus);
                            if (testStatus)
                            {
                                if (iscontinued)
                                {
                                    /// to validate discover id message: discover id may or may not be revceived
                                    ValidateUUTdiscoverIDMessage_As6(objCurentIterationDetail: objCurrentIterationDetail, asrt6Res: objAssertion6, eprModeEnterAMS: eprEnterAMS);
                                }
                                ///Validate EPR Entry successful message
                                m_ObjPD2Helper.EPREnterSuccessSeqCheck(asrt3Res: objAssertion7, eprEnter: eprEnterAMS);
                                // Returns the EPR source capabilities AMS found after the Enter
                                // sequence; if there is none, assertion 9 copies assertion 8's
                                // result instead of running CP3_2.
                                AtomicMessageSequence eprCapAMS = m_ObjPD2Helper.EPRSourceCapValidation(asrt3Res: objAssertion8, eprEnter: eprEnterAMS);
                                if (eprCapAMS != null)
                                    objEprSrcHelper.CP3_2(spIndAms, objAssertion9, eprCapAMS);
                                else
                                    objAssertion9.UpdateTestResult(objAssertion8.TestResult);
                                // Returns true only when assertion 10 was set to pass; otherwise
                                // assertion 13 becomes NotApplicable and assertion 12 keeps the
                                // state it was created with.
                                bool isContinued = ValidateUUTeprSourceCapMessage_As10_As11_As14(objCurrentIterationDetail, asrt10Res: objAssertion10, asrt11Res: objAssertion11, objTestCase_Check14: objAssertion_Check14, eprModeEnterAMS: eprEnterAMS);
                                if (isContinued)
                                {
                                    // Returns the exit AMS that anchors the source capabilities
                                    // search; testStatus is cleared when neither lookup finds one.
                                    AtomicMessageSequence oAMSEprExit = ValidateEPRModeExitMessage(objCurentIterationDetail: objCurrentIterationDetail, asrt12Res: objAssertion12, testStatus: ref testStatus);
                                    if (testStatus)
                                    {
                                        // Runs only after an exit AMS was found; otherwise
                                        // assertion 13 copies assertion 12's result.
                                        ValidateSourceCapMessage_As12_As13(objCurentIterationDetail: objCurrentIterationDetail, asrt12Res: objAssertion12, asrt13Res: objAssertion13, eprExit: oAMSEprExit);
                                    }
                                    else
                                        objAssertion13.UpdateTestResult(objAssertion12.TestResult);
                                }
                                else
                                {
                                    objAssertion13.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                }

                            }
                            else
                            {
                                // Stops after assertion 5: assertions 6 to 13 become
                                // NotApplicable, while 14 and 15 keep their current state.
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotApplicable, objAssertion6, objAssertion7, objAssertion8, objAssertion9, objAssertion10, objAssertion11, objAssertion12, objAssertion13);
                            }
                        }
                        else
                        {
                            // Assertion 4 failed or its AMS was missing, so assertions 5 to 13
                            // become NotApplicable and assertion 14 is left untouched.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotApplicable, objAssertion5, objAssertion6, objAssertion7, objAssertion8, objAssertion9, objAssertion10, objAssertion11, objAssertion12, objAssertion13);
                        }
                    }
                    // All fourteen assertions are attached on every path that reaches here,
                    // skipped ones included, so the report lists the full set for the condition.
                    m_ObjPD2Helper.addTestCases(objTestCondCheck, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion6, objAssertion7, objAssertion8, objAssertion9, objAssertion10, objAssertion11, objAssertion12, objAssertion13, objAssertion_Check14, objAssertion_Check15);
                    objOverallResult_Test_Cond1.AddTest(objTestCondCheck);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // If an exception is thrown, the loop stops and the conditions added so far are
            // returned.
            return (objOverallResult_Test_Cond1);
        }

        /// <summary>
        /// Checks the tester-initiated VCONN swap. The Vconn_Swap AMS must start with the tester's
        /// message at element 0, and the unit's reply after any Wait messages must be Accept (check
        /// 15). The tester's PS_RDY at element 2 then triggers the CC voltage check for assertion
        /// 3. Returns the flag set by ValidateWaitMessage, which the caller uses to skip the EPR
        /// chain.
        /// </summary>
        private bool ValidateVconnSwap_As2_As3(CurrentIterationDetails objCurrentIterationDetail, PDTestResult asrt2Res, PDTestResult asrt3Res, PDTestResult objAssertion15)
        {
            // Returned as false when the AMS or element 0 is missing or an exception occurs, so in
            // those cases the caller continues with assertion 4.
            Boolean isvconnMsg = false;
            try
            {
                // Check ID 2 and asrt2Res are passed to FindAMSForCheckID, so the search is
                // reported against assertion 2.
                int checkID = 2;
                int actStInd = 0;
                int actSPInd = 0;
                int stInd = objCurrentIterationDetail.iStAmsList;
                int spInd = objCurrentIterationDetail.iSPAmsList;
                List<PDMessage> msgList = objCurrentIterationDetail.msgList;
                bool status = false;
                //Retrieve VCONN Swap AMS
                AtomicMessageSequence vconnSwapAMS = m_ObjPD2Helper.FindAMSForCheckID(asrt2Res, checkID, objCurrentIterationDetail, out actStInd, out actSPInd, AMSName.Vconn_Swap);
                // Without the AMS, assertion 3 copies assertion 2 and assertion 15 stays as
                // constructed.
                if (vconnSwapAMS != null)
                {
                    // Expects the tester's Vconn_Swap on SOP as element 0 of the sequence.
                    ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.Vconn_Swap, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                    int checkIndex = 0;
                    status = m_ObjPD2Helper.IsAMSElementPresentCheck(vconnSwapAMS, checkIndex, asrt2Res, objValidateMsgSeq,out _);
                    if (status)
                    {
                        // Scans the AMS window for Wait replies to the swap, with the answer
                        // expected at element 1; its returned message and the ref flag decide
                        // check 15 below.
                        PDMessage waitMsg = m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                               AMSName.Vconn_Swap, ref isvconnMsg, expectedWaitAMSElement: 1);
                        //When test ignores the retry then we end up with null value
                        if (waitMsg != null && isvconnMsg == false && waitMsg.msgType == MsgType.Accept)
                        { 
                            // Check 15 passes only when the reply is non-null, is an Accept and
                            // the flag stays false; this is the only path that goes on to the
                            // PS_RDY step.
                            objAssertion15.UpdateTestResult(TestResult.Pass);
                            objAssertion15.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} responds with {waitMsg.msgType.DeclaredName()} within {PDSpecLimits.nCtsWaitCount} Retry count");
                            if (!isvconnMsg)
                            {
                                 // PS_RDY from the tester is expected at element 2, after the
                                 // Accept at element 1, and its message is handed to the voltage
                                 // check.
                                 objValidateMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                                checkIndex = 2;
                                status = m_ObjPD2Helper.IsAMSElementPresentCheck(vconnSwapAMS, checkIndex, asrt2Res, objValidateMsgSeq,out PDMessage psrdyMsg);
                                if (status)
                                {
                                    checktheVoltage_InActiveCCLine(asrt3Res,psrdyMsg,msgList);
                                }
                                else
                                    asrt3Res.UpdateTestResult(asrt2Res.TestResult);
                            }
                        }
                        else
                        {
                            // Covers a null reply, a set flag or any reply other than Accept;
                            // assertion 3 is not updated on this path.
                            objAssertion15.UpdateTestResult(TestResult.Fail);
                            objAssertion15.UpdateTestDesc($"DUT responds with {MsgType.Wait.DeclaredName()} messages after {PDSpecLimits.nCtsWaitCount} Retry count");
                        }
                    }
                    else
                        asrt3Res.UpdateTestResult(asrt2Res.TestResult);
                }
                else
                    asrt3Res.UpdateTestResult(asrt2Res.TestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return (isvconnMsg);
        }
        /// <summary>
        /// Finds the GoodCRC that answers the tester's PS_RDY, then averages the channel chosen
        /// from GetCCLineActive, starting at that GoodCRC's stop time with a delay of waitTime, and
        /// grades assertion 3 on the result.
        /// </summary>
        private void checktheVoltage_InActiveCCLine(PDTestResult objtestCase3,PDMessage psrdyMsg, List<PDMessage> msgList)
        {
            try
            {
                // A return of 2 selects CC2; any other value measures CC1.
                int iCCLineActive = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                LSADC_Channel actualChannel = LSADC_Channel.CC1;
                if (iCCLineActive == 2)
                    actualChannel = LSADC_Channel.CC2;
                int obIndex;
                bool duplicate;
                // Matches the GoodCRC to the PS_RDY by the PS_RDY's message type, global index and
                // sender flag.
                var obtainedGoodCrc = PDStateMachine.VerifyGoodCRCresponse(
                    msgList, psrdyMsg.msgType, psrdyMsg.ActualGlobalIndex, psrdyMsg.IsTesterMsg, out obIndex, out duplicate);
                if (obtainedGoodCrc != null)
                {
                    // Averages above 5 fail and anything up to and including 5 passes; for
                    // example, 0.4 passes and 5.1 fails.
                    int cc_open = 5;
                    // Divided by 1000 because it is added to dStopTime, which the failure text
                    // prints in seconds: for a limit of 20, waitTime is 0.02, and a GoodCRC ending
                    // at 1.5 is reported as 1.52 s.
                    double waitTime = PDSpecLimits.tVCONNSourceOff / 1000d;
                    double ccVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)actualChannel, startTime: obtainedGoodCrc.dStopTime, delay: waitTime);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"iCCLineActive {iCCLineActive}, vbureq {ccVoltage} at time {obtainedGoodCrc.dStopTime}");
                    if (ccVoltage > cc_open)
                    {
                        objtestCase3.UpdateTestResult(AppFrameWork.TestResult.Fail); //validate failure condition
                        objtestCase3.UpdateTestDesc($"Check the Vconn in {actualChannel.DeclaredName()} and confirm the failure at time {(obtainedGoodCrc.dStopTime + waitTime)}s");
                    }
                    else
                    {
                        objtestCase3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }
                else
                {
                    // Without a GoodCRC there is no start time to measure from, so assertion 3
                    // fails without a voltage reading.
                    objtestCase3.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} did not send {MsgType.GoodCRC.DeclaredName()} of the {MsgType.PS_RDY.DeclaredName()} message at protocol index {psrdyMsg.ActualGlobalIndex}");
                    objtestCase3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates assertion 4. The EPRModes AMS must hold the tester's EPR_Mode Enter at element
        /// 0, with the expected fields, and the unit's acknowledgement at element 1. Returns that
        /// AMS, which later stages use as the anchor for child lookups, or null.
        /// </summary>
        private AtomicMessageSequence CheckEPREnterSequence_As4(CurrentIterationDetails objCurentIterationDetail,
                  PDTestResult asrt4Res, ref bool testStatus)
        {
            AtomicMessageSequence objAMSEnter = null;
            try
            {
                int checkID = 4;
                int actStInd = 0;
                int actSPInd = 0;
                int iStAms = objCurentIterationDetail.iStAmsList;
                int iSPAms = objCurentIterationDetail.iSPAmsList;
                // Check ID 4 ties the search to assertion 4.
                objAMSEnter = m_ObjPD2Helper.FindAMSForCheckID(asrt4Res, checkID, objCurentIterationDetail, out actStInd, out actSPInd, AMSName.EPRModes);
                if (objAMSEnter != null)
                {
                    ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.EPR_Mode, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.EPR_Enter);
                    int checkIndex = 0;
                    bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSEnter, checkIndex, asrt4Res, objValidateMsgSeq, out PDMessage eprEnterMsg);
                    // When element 0 is not the expected Enter message, neither the field checks
                    // nor the response checks run, and testStatus keeps its value.
                    if (status)
                    {
                        EPREnterFieldsValidation(asrt4Res, eprEnterMsg);
                        EPREnterRespValidation(asrt4Res, objAMSEnter, ref testStatus);
                    }
                }
                else
                {
                    // A missing sequence is a Warning rather than a Fail, but it still clears
                    // testStatus, so the caller marks assertions 5 to 13 NotApplicable.
                    asrt4Res.UpdateTestDesc($"{AMSName.EPRModes.DeclaredName()} AMS not found");
                    asrt4Res.UpdateTestResult(TestResult.Warning);
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objAMSEnter;
        }
        /// <summary>
        /// Maps the Enter packet into assertion 4's details, then compares its Action field with
        /// 0x01 and its Data field with 0x8C.
        /// </summary>
        private void EPREnterFieldsValidation(PDTestResult asrt4Res, PDMessage eprEnterMsg)
        {
            try
            {
                asrt4Res.MapPacketDetails(eprEnterMsg, null, null, true, "Enter fields validation");
                m_ObjPD2Helper.CheckPDOElement(asrt4Res, RecMsgStruct.Action, 0x01, eprEnterMsg);
                m_ObjPD2Helper.CheckPDOElement(asrt4Res, RecMsgStruct.Data, 0x8C, eprEnterMsg);//Check the Data should be 0x8C(140W)
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// EPRModes response is checked
        /// </summary>
        /// <param name="asrt4Res">assertion result</param>
        /// <param name="amsCurrent">EPR Mode enter AMS</param>
        /// <param name="testStatus">set to false on failure</param>
        public void EPREnterRespValidation(PDTestResult asrt4Res, AtomicMessageSequence amsCurrent, ref bool testStatus)
        {
            try
            {
                // Element 1 must be the unit's EPR_Mode with the acknowledgement subtype; the
                // tester's Enter sits at element 0.
                ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.EPR_Mode, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.EPR_EnterAck);
                int checkIndex = 1;
                bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(amsCurrent, checkIndex, asrt4Res, objValidateMsgSeq, out PDMessage eprEntrySuccessMsg);
                if (status)
                {
                    // The reply's Action must be 0x02 and its Data 0x00.
                    m_ObjPD2Helper.CheckPDOElement(asrt4Res, RecMsgStruct.Action, 0x02, eprEntrySuccessMsg);
                    m_ObjPD2Helper.CheckPDOElement(asrt4Res, RecMsgStruct.Data, 0x00, eprEntrySuccessMsg); //EPR enter success
                    // The check reads assertion 4 as a whole, so a Fail recorded earlier by the
                    // Enter field checks also clears testStatus here.
                    if (asrt4Res.TestResult == TestResult.Fail)
                    {
                        testStatus = false;
                    }
                }
                else
                {
                    // A missing reply clears testStatus; an exception above leaves it unchanged.
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates assertion 5, the unit's own VCONN swap inside the EPR Enter sequence. Returns
        /// false when assertion 5 was instead decided by the fallback message search, which also
        /// sets assertion 6. testStatus is cleared only when neither is found.
        /// </summary>
        private bool ValidateUUTVconnSwapMsg_As5(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt5Res,
                       PDTestResult asrt6Res, AtomicMessageSequence eprModeEnterAMS, ref bool testStatus)
        {
            Boolean isContinued = true;
            try
            {
                       // Searches only the children of the EPR Enter AMS, and the lookup asks for
                       // a Vconn_Swap on SOP.
                       GetDesiredAMS_Param paramForDiscoverID = new GetDesiredAMS_Param(AMSName.Vconn_Swap,
                                                          SOP_TYPE.SOP, false, false, true);
                    AtomicMessageSequence objDiscIdAms = eprModeEnterAMS.GetDesiredChildList(paramForDiscoverID);
                    if (objDiscIdAms != null)
                    {
                        // The unit, not the tester, must send the Vconn_Swap at element 0.
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.Vconn_Swap, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                        int checkIndex = 0;
                        bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objDiscIdAms, checkIndex, asrt5Res, objValidateMsgSeq,out PDMessage vconnSwapMsg);
                        if (status)
                        {
                            // Takes element 1 of the Enter AMS, the unit's acknowledgement, from
                            // the port A list, which is the same list as msgList; with fewer than
                            // two elements the index throws and the outer catch ends the method.
                            var enterReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeEnterAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                              var obtainedGoodCrc = PDStateMachine.VerifyGoodCRCresponse(objCurentIterationDetail.msgList,
                              enterReq.msgType, enterReq.ActualGlobalIndex, enterReq.IsTesterMsg, out int obIndex, out bool duplicate);
                        if (obtainedGoodCrc != null)
                            {
                                // The interval runs from the end of that acknowledgement's GoodCRC
                                // to the start of the unit's Vconn_Swap and must lie between 0 and
                                // 2000; a GoodCRC ending at 500 and a swap starting at 850 give
                                // 350, which is inside the range.
                                double tsResponseStartTime = obtainedGoodCrc.dStopTime;
                                double tsResponseStopTime = vconnSwapMsg.dStartTime;
                                double delta = tsResponseStopTime - tsResponseStartTime;
                                //validate messages tResponse <= 2s
                                m_ObjPD2Helper.ValidateTimeDiff(asrt5Res, 0, 2000d, delta, Action: true);
                                // The tester's Accept is expected at element 1 and its result goes
                                // into assertion 5; CP6 then receives the iteration's AMS stop
                                // index, assertion 5 and the swap AMS.
                                objValidateMsgSeq = new ValidateMsgSeq(MsgType.Accept, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                                checkIndex = 1;
                                m_ObjPD2Helper.IsAMSElementPresentCheck(objDiscIdAms, checkIndex, asrt5Res, objValidateMsgSeq, out PDMessage _);
                                objEprSrcHelper.CP6(objCurentIterationDetail.iSPAmsList, asrt5Res, objDiscIdAms);
                            }
                            else
                            {
                                // A missing GoodCRC gives only a Warning, so testStatus stays true
                                // and the chain continues.
                                asrt5Res.UpdateTestDesc($"{OriginType.FromUUT.DeclaredName()} did not send {MsgType.GoodCRC.DeclaredName()} of the {MsgType.EPR_Mode.DeclaredName()}({MsgTypeSec.EPR_EnterSucceeded.DeclaredName()}) message at protocol index {enterReq.ActualGlobalIndex}");
                                asrt5Res.UpdateTestResult(TestResult.Warning);
                            }
                        }
                    }

                    else
                    {
                        // Fallback when no swap child exists: searches from the iteration's first
                        // message for a non-tester message matching NoVal on SOP' under VDO. A hit
                        // passes assertion 5, copies that result into assertion 6 and returns
                        // false.
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.NoVal, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP_PRIME, objCurentIterationDetail.iStMsgList, msgTypeSec: MsgTypeSec.VDO);
                        PDMessage vDRMsg = m_ObjPD2Helper.GetPDMessage(objCurentIterationDetail.msgList, objValidateMsgSeq, SOP_TYPE.SOP, null, objCurentIterationDetail.iStMsgList);
                        if (vDRMsg != null)
                        {
                            asrt5Res.UpdateTestResult(TestResult.Pass);
                            asrt5Res.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} sent {VDM_CMD.Discover_Identity.DeclaredName()} message");
                            asrt6Res.UpdateTestResult(asrt5Res.TestResult);
                            isContinued = false;
                        }
                        else
                        {
                            // Neither the swap nor the fallback message was seen, so assertion 5
                            // fails and testStatus is cleared; the caller then marks assertions 6
                            // to 13 NotApplicable.
                            asrt5Res.UpdateTestResult(TestResult.Fail);
                            asrt5Res.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} did not initiated {VDM_CMD.Discover_Identity.DeclaredName()} message");
                            testStatus = false;
                        }
                    }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isContinued;
        }
        /// <summary>
        /// Checks assertion 6: a Discover ID AMS on SOP', looked up first among the EPR Enter AMS
        /// children and then in the whole iteration window. It needs a Discover_Identity request
        /// from the unit at element 0 and a response at element 1, whose identity fields are then
        /// compared.
        /// </summary>
        private void ValidateUUTdiscoverIDMessage_As6(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt6Res,
                                           AtomicMessageSequence eprModeEnterAMS)
        {
            try
            {
                int stInd = objCurentIterationDetail.iStAmsList;
                int spInd = objCurentIterationDetail.iSPAmsList;
                // The same parameters serve both lookups, so the fallback stays within this
                // iteration's AMS window.
                GetDesiredAMS_Param paramForDiscoverID = new GetDesiredAMS_Param(stInd, spInd, AMSName.DiscoverID, SOP_TYPE.SOP_PRIME, false, false, false);
                AtomicMessageSequence objDiscIdAms = eprModeEnterAMS.GetDesiredChildList(paramForDiscoverID);
                if (objDiscIdAms == null)
                {
                    objDiscIdAms = m_ObjPD2Helper.GetDesiredAMS(paramForDiscoverID);
                }
                if (objDiscIdAms != null)
                {
                    // The expected request is a Vendor_Defined Discover_Identity of type Req sent
                    // by the unit.
                    ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Req, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP, 0, MsgType.Vendor_Defined);
                    int checkIndex = 0;
                    bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objDiscIdAms, checkIndex, asrt6Res, objValidateMsgSeq,out PDMessage discoverIDReqMsg);
                    if (status)
                    {
                        // Reads element 1 only when the expected sequence has more than one
                        // element, otherwise null; its ObtainedPDMsgIndex points into msgList.
                        PDMessage discoverIDRespMsg = objDiscIdAms.ExpAMS.AmsElement.Count > 1 ? objCurentIterationDetail.msgList[objDiscIdAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex] : null;
                        if (discoverIDRespMsg != null && discoverIDRespMsg.vdmCmdType == VDM_CMD_Type.Resp)
                        {
                            asrt6Res.UpdateTestDesc($"{OriginType.FromUUT.DeclaredName()} sent {VDM_CMD_Type.Resp.DeclaredName()} message at protocol index {discoverIDRespMsg.ActualGlobalIndex}");
                            // VendorID, UFP product type and DFP product type are compared with
                            // the given values at the given PDO positions, each call recording
                            // into assertion 6.
                            m_ObjPD2Helper.CheckPDOElement(asrt6Res, VDMstruct.VendorID, 2, discoverIDRespMsg, pdoIndex: 4);
                            m_ObjPD2Helper.CheckPDOElement(asrt6Res, VDMstruct.Product_Type_UFP, 3, discoverIDRespMsg, pdoIndex: 4);
                            m_ObjPD2Helper.CheckPDOElement(asrt6Res, dataObjElement.ProductType_DFP, 3, discoverIDRespMsg, pdoIndex: 1);
                        }
                        else
                        {
                            // A missing reply, or one that is not a Resp, is only a Warning.
                            asrt6Res.UpdateTestResult(TestResult.Warning);
                            asrt6Res.UpdateTestDesc($"{OriginType.FromUUT.DeclaredName()} failed to respond {VDM_CMD_Type.Resp.DeclaredName()} for {AMSName.DiscoverID.DeclaredName()} message at protocol index {discoverIDReqMsg.ActualGlobalIndex}");
                        }
                    }
                }
                else
                {
                    // Absence of the whole Discover ID sequence is a Fail.
                    asrt6Res.UpdateTestResult(TestResult.Fail);
                    asrt6Res.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} did not initiate the {AMSName.DiscoverID.DeclaredName()}AMS");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
      
        /// <summary>
        /// Handles assertions 10, 11 and 14 after EPR entry. It first looks for a
        /// Type_C_Extended_Vconn_Status AMS after the Enter sequence and, if its first message
        /// passes ValidateEprPdo, grades that AMS with CP3_2. Otherwise it checks the tester's
        /// EPR_Request, the unit's Wait and Accept replies, and the timing of the unit's PS_RDY.
        /// Returns true only when assertion 10 was set to pass.
        /// </summary>
        private bool ValidateUUTeprSourceCapMessage_As10_As11_As14(CurrentIterationDetails objCurrentIterationDetail,
                                          PDTestResult asrt10Res, PDTestResult asrt11Res, PDTestResult objTestCase_Check14,
                                          AtomicMessageSequence eprModeEnterAMS)
        {
            bool result = false;
            try
            {
                int stIndAms = objCurrentIterationDetail.iStAmsList;
                int spIndAms = objCurrentIterationDetail.iSPAmsList;
                int spIndMsgs = objCurrentIterationDetail.msgList.Count;
                // The extended status search starts at the Enter AMS's global stop index rather
                // than the iteration start, so only sequences after EPR entry qualify.
                int eprEnterSpInd = eprModeEnterAMS.GlobalSpIndex;
                //Epr_Source_Capability message contains no EPR_PDO's
                bool isEMarkerDetected = false;
                GetDesiredAMS_Param paramsToEPRSrcCap = new GetDesiredAMS_Param(eprEnterSpInd, spIndAms, AMSName.Type_C_Extended_Vconn_Status,
                                                               SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence objAMSTypeCExtVconnStatus = m_ObjPD2Helper.GetDesiredAMS(paramsToEPRSrcCap);
                if (objAMSTypeCExtVconnStatus != null)
                {
                    // Element 0 of that AMS is the message handed to ValidateEprPdo; its
                    // ObtainedPDMsgIndex indexes msgList.
                    var firstChunkmsg = objCurrentIterationDetail.msgList[objAMSTypeCExtVconnStatus.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    isEMarkerDetected = objEprSrcHelper.ValidateEprPdo(eprSourcecap: firstChunkmsg);
                }
                // Both conditions are needed; a missing AMS or a false ValidateEprPdo result falls
                // through to the EPR_Request path.
                if (objAMSTypeCExtVconnStatus != null && isEMarkerDetected)
                {
                    asrt10Res.UpdateTestDesc($"DUT initiated {MsgType.EPR_Source_Capabilities.DeclaredName()} with no EPR PDO's");
                    objEprSrcHelper.CP3_2(spIndAms, asrt10Res, objAMSTypeCExtVconnStatus);
                    // On this path assertion 11 copies assertion 10's result, no Wait or PS_RDY
                    // checks run, and assertion 14 stays as constructed.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(asrt10Res.TestResult, asrt11Res);
                    result = asrt10Res.TestResult == TestResult.Pass;
                }
                else
                {
                    int checkID = 10;
                    int actStInd = 0;
                    int actSPInd = 0;
                    // Check ID 10 and asrt10Res go with the search, and the AMS type searched is
                    // EPR_Request.
                    AtomicMessageSequence objAMSTypeC_EPR_SRCCAP = m_ObjPD2Helper.FindAMSForCheckID(asrt10Res, checkID, objCurrentIterationDetail, out actStInd, out actSPInd, AMSName.EPR_Request);
                    if (objAMSTypeC_EPR_SRCCAP != null)
                    {
                        // The tester's EPR_Request is expected at element 0.
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.EPR_Request, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                        int checkIndex = 0;
                        bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSTypeC_EPR_SRCCAP, checkIndex, asrt10Res, objValidateMsgSeq, out PDMessage objPDMSG);
                        if (status)
                        {
                            // Object must be 1 and Maximum Operating Current 0.1, which the
                            // description gives as 100mA.
                            m_ObjPD2Helper.CheckPDOElement(asrt10Res, RecMsgStruct.Object, 0x1, objPDMSG, desc: $"Object field set to 1 at protocol index {objPDMSG.ActualGlobalIndex}");
                            m_ObjPD2Helper.CheckPDOElement(asrt10Res, e_SRC_CAP5A_Bit.MaxOperatingCurrent, 0.1, objPDMSG, desc: $"Maximum Operating Current field set to 100mA at protocol index {objPDMSG.ActualGlobalIndex}");
                            bool isvconnMsg = false;
                            //within 15 Wait messages
                            int waitCnt = PDSpecLimits.nCtsWaitCount + 1;
                            // Same call as in the VCONN swap step, with the Vconn_Swap name and
                            // element 1; its ref flag decides check 14, and its returned message
                            // must be the unit's Accept.
                            PDMessage waitMsg = m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList,
                                   objCurrentIterationDetail.iSPAmsList, AMSName.Vconn_Swap, ref isvconnMsg, expectedWaitAMSElement: 1);
                            if (!isvconnMsg)
                            {
                                // Check 14 passes as soon as the flag stays false, before the
                                // returned message is examined.
                                objTestCase_Check14.UpdateTestResult(TestResult.Pass);
                                objTestCase_Check14.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} responded with {MsgType.Wait.DeclaredName()} within {PDSpecLimits.nCtsWaitCount} retry count.");
                                if (waitMsg != null && waitMsg.msgType == MsgType.Accept && !waitMsg.IsTesterMsg)
                                {
                                    // The AMS is replaced by the one containing the Accept, found
                                    // by its global index, so the PS_RDY at element 2 is looked up
                                    // in that sequence.
                                    objAMSTypeC_EPR_SRCCAP = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, waitMsg.ActualGlobalIndex);
                                
                                asrt10Res.UpdateTestResult(TestResult.Pass);
                                    asrt10Res.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} responds with {MsgType.Accept.DeclaredName()} at protocol index {waitMsg.ActualGlobalIndex}.");
                                    result = true;
                                    // The unit's PS_RDY at element 2 is recorded against assertion
                                    // 11, and its timing against the Accept is then checked with
                                    // ValidatetSrcTransReqTimer.
                                    objValidateMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, isTesterMsg: false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDO);
                                    checkIndex = 2;
                                    status =
                                        m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSTypeC_EPR_SRCCAP, checkIndex, asrt11Res, objValidateMsgSeq, out PDMessage psrdyMsg);
                                    if (status)
                                    {
                                        m_ObjPD2Helper.ValidatetSrcTransReqTimer(asrt11Res, objCurrentIterationDetail.msgList, waitMsg, psrdyMsg);
                                    }
                                }
                                else
                                {
                                    // A null reply, a tester message or anything other than Accept
                                    // fails assertions 10 and 11, while check 14 keeps its pass.
                                    asrt10Res.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} responded with unexpected message.Please check the packet sequence and confirm the failure.");
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, asrt10Res, asrt11Res);
                                }
                            }
                            else
                            {
                                // A set flag fails assertions 10, 11 and 14 together.
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, asrt10Res, asrt11Res, objTestCase_Check14);
                                objTestCase_Check14.UpdateTestDesc($"{OriginType.FromDFP.DeclaredName()} responded with {MsgType.Wait.DeclaredName()} message after {PDSpecLimits.nCtsWaitCount} retry count.");
                            }
                         }
                        else
                        {
                            // Assertion 11 copies assertion 10's result when the request message
                            // is missing, and likewise below when its AMS is missing.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(asrt10Res.TestResult, asrt10Res, asrt11Res);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(asrt10Res.TestResult, asrt10Res, asrt11Res);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// This function Validates the EPR Mode Exit message
        /// </summary>
        private AtomicMessageSequence ValidateEPRModeExitMessage(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt12Res, ref bool testStatus)
        {
            // Stays null when both lookups fail; the caller treats null together with testStatus
            // as the signal to stop before assertions 12 and 13.
            AtomicMessageSequence objAMSTypeC_EPR_EXIT = null;
            try
            {
                int stIndAms = objCurentIterationDetail.iStAmsList;
                int spIndAms = objCurentIterationDetail.iSPAmsList;
                // First look: an EPR_Mode_Exit AMS anywhere in the iteration window; when it is
                // found, the unit must have sent the Exit at element 0.
                GetDesiredAMS_Param paramsToEPRSrcCap = new GetDesiredAMS_Param(stIndAms, spIndAms, AMSName.EPR_Mode_Exit,
                                                                                 SOP_TYPE.SOP, false, false, false);
                objAMSTypeC_EPR_EXIT = m_ObjPD2Helper.GetDesiredAMS(paramsToEPRSrcCap);
                if (objAMSTypeC_EPR_EXIT == null)
                {
                    // Fallback with check ID 12; here the Exit at element 0 must come from the
                    // tester.
                    int checkID = 12;
                    int actStInd = 0;
                    int actSPInd = 0;
                    objAMSTypeC_EPR_EXIT = m_ObjPD2Helper.FindAMSForCheckID(asrt12Res, checkID, objCurentIterationDetail, out actStInd, out actSPInd, AMSName.EPR_Mode_Exit);
                    if (objAMSTypeC_EPR_EXIT != null)
                    {
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.EPR_Mode, isTesterMsg: true, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.EPR_Exit);
                        int checkIndex = 0;
                        bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSTypeC_EPR_EXIT, checkIndex, asrt12Res, objValidateMsgSeq, out PDMessage PdMessage);
                        if (status)
                        {
                            // In both branches, Action must be 5 and Data 0.
                            m_ObjPD2Helper.CheckPDOElement(asrt12Res, RecMsgStruct.Action, 0x05, PdMessage, desc: $"Action field set to 5 at protocol index {PdMessage.ActualGlobalIndex}");
                            m_ObjPD2Helper.CheckPDOElement(asrt12Res, RecMsgStruct.Data, 0x00, PdMessage, desc: $"Data field set to 0 at protocol index {PdMessage.ActualGlobalIndex}");
                        }
                    }
                    else
                    {
                        // This is a Warning, not a Fail, but testStatus is cleared, so in Validate
                        // assertion 13 copies this result.
                        asrt12Res.UpdateTestResult(TestResult.Warning);
                        asrt12Res.UpdateTestDesc($"{OriginType.FromUUT.DeclaredName()} did not initiated {MsgType.EPR_Mode.DeclaredName()}({MsgTypeSec.EPR_Exit.DeclaredName()}) message");
                        testStatus = false;
                    }
                }
                else
                {
                    ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.EPR_Mode, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.EPR_Exit);
                    int checkIndex = 0;
                    bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSTypeC_EPR_EXIT, checkIndex, asrt12Res, objValidateMsgSeq, out PDMessage PdMessage);
                    if (status)
                    {
                        m_ObjPD2Helper.CheckPDOElement(asrt12Res, RecMsgStruct.Action, 0x05, PdMessage, desc: $"Action field set to 5 at protocol index {PdMessage.ActualGlobalIndex}");
                        m_ObjPD2Helper.CheckPDOElement(asrt12Res, RecMsgStruct.Data, 0x00, PdMessage, desc: $"Data field set to 0 at protocol index {PdMessage.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return (objAMSTypeC_EPR_EXIT);
        }
        /// <summary>
        /// Checks assertions 12 and 13. After the EPR Exit AMS, a Source_Capabilities AMS from the
        /// unit must follow within tFirstSourceCap_Max of the GoodCRC that acknowledges the Exit
        /// message, and CP11 then grades that AMS for assertion 13.
        /// </summary>
        private void ValidateSourceCapMessage_As12_As13(CurrentIterationDetails objCurentIterationDetail, PDTestResult asrt12Res,
                                              PDTestResult asrt13Res, AtomicMessageSequence eprExit)
        {
            try
            {
                int stIndAms = objCurentIterationDetail.iStAmsList;
                int spIndAms = objCurentIterationDetail.iSPAmsList;
                List<PDMessage> msgList = objCurentIterationDetail.msgList;
                if (eprExit != null)
                {
                    // The search starts at the Exit AMS's own index and ends at the iteration's
                    // AMS stop index.
                    GetDesiredAMS_Param paramsToEPRSrcCap = new GetDesiredAMS_Param(eprExit.AmsIndex, spIndAms, AMSName.SourceCapabilities,
                                                                            SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence objAMSTypeC_SRCCAP = m_ObjPD2Helper.GetDesiredAMS(paramsToEPRSrcCap);
                    if (objAMSTypeC_SRCCAP != null)
                    {
                        ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, isTesterMsg: false, 0, sopType: SOP_TYPE.SOP, 0, msgTypeSec: MsgTypeSec.VDO);
                        int checkIndex = 0;
                        bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMSTypeC_SRCCAP, checkIndex, asrt12Res, objValidateMsgSeq,out PDMessage sourceCapMsg);
                        if (status)
                        {
                            //Check the response time from receiving the EPR exit message
                            var eprRecMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprExit.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                                  // Element 0 of the Exit AMS may come from either side, depending
                                  // on which lookup found it, so the GoodCRC is matched using that
                                  // message's own sender flag.
                                  var obtainedGoodCrc = PDStateMachine.VerifyGoodCRCresponse(msgList, eprRecMsg.msgType,
                                  eprRecMsg.ActualGlobalIndex, eprRecMsg.IsTesterMsg, out int obIndex, out bool duplicate);
                            if (obtainedGoodCrc != null)
                            {
                                // The delta is the capabilities start minus the GoodCRC end, and
                                // the limit is tFirstSourceCap_Max times 1000; for a maximum of
                                // 0.25, the delta must lie between 0 and 250.
                                double tsResponseStartTime = sourceCapMsg.dStartTime;
                                double tsResponseStopTime = obtainedGoodCrc.dStopTime;
                                double delta = tsResponseStartTime - tsResponseStopTime;
                                m_ObjPD2Helper.ValidateTimeDiff(asrt12Res, 0, PDSpecLimits.tFirstSourceCap_Max * 1000d, delta, Action: true);
                                objEprSrcHelper.CP11(spIndAms, asrt13Res, objAMSTypeC_SRCCAP);
                            }
                            else
                            {
                                // The sender named in the description follows IsTesterMsg,
                                // matching the two branches of ValidateEPRModeExitMessage.
                                asrt12Res.UpdateTestDesc($"{((eprRecMsg.IsTesterMsg? OriginType.FromDFP: OriginType.FromUUT).DeclaredName())} did not send {MsgType.GoodCRC.DeclaredName()} of the {MsgType.EPR_Mode.DeclaredName()}({MsgTypeSec.EPR_Exit.DeclaredName()}) message at protocol index {eprRecMsg.ActualGlobalIndex}");
                                asrt12Res.UpdateTestResult(TestResult.Fail);
                                asrt13Res.UpdateTestResult(asrt12Res.TestResult);
                            }
                        }else
                            asrt13Res.UpdateTestResult(asrt12Res.TestResult);
                    }
                    else
                    {
                        // A missing capabilities AMS fails assertion 12, and assertion 13 copies
                        // that result.
                        asrt12Res.UpdateTestResult(TestResult.Fail);
                        asrt12Res.UpdateTestDesc($"DUT did not initiated {MsgType.Source_Capabilities.DeclaredName()} message");
                        asrt13Res.UpdateTestResult(asrt12Res.TestResult);
                    }
                }
                else
                    asrt13Res.UpdateTestResult(asrt12Res.TestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
