using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using USB_PDModule;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_7_DR_Swap : USBPD_2_TestCase
    {
        /// <summary>
        /// To set the Mode of the test case.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TEST_PD_PROT_SRC_7_DR_Swap(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The mode set here is what this case reports through m_SupportedPDVersion; IsFWImple,
            // read once from the host below, decides which path Configure and Validate take.
            m_SupportedPDVersion = SupportedPDMode.PD2_0_PC_PD3;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// To configure PDC after messages.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                // Tester communication is switched off while the PDC command payloads are
                // generated and switched on again at the end of the try block, so an exception
                // before that point skips the re-enable and the method returns false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // The DR_Swap command itself goes into the before-bring-up group, while the
                // initiation settings, PS_RDY entries, assertion timestamp and wait request go
                // into the after-PDC group in the order they are added below.
                FwMsgGrp objAfterPDC_Grp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgGrp objAfterBUMsgGrp = m_ObjConfHelp.MessageGroup_Before_BU;

                FwMsgCfg objFwMsgCfg;

                objFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                objFwMsgCfg.TxTimer = 5;
                // Each PDC call leaves its command bytes in m_databuffer_PDC, which the next line
                // copies into this entry's header/payload list, so the call must come before the
                // AddRange and each command gets its own new FwMsgCfg.
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap();
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterBUMsgGrp.msgList.Add(objFwMsgCfg);

                //Insert AMS Break Time.
                objFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                objFwMsgCfg.TxTimer = 5;
                // Named arguments give tDRSwapInit 115 and a retry count of 10 with no response
                // wait; the last entry of this group repeats the call with 100, 3 and a response
                // wait.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(tDRSwapInit: 115, intDRSwapRetrCnt: 10, IsResponseWaitReq: false);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDC_Grp.msgList.Add(objFwMsgCfg);

                #region Intial Source Cap Message
                //Send PS_Ready Message only for Dead Batter Units
                FwMsgCfg objTmpFwMsgCfg;
                // The two PS_RDY entries share every argument except the 5 versus 100 in the same
                // position, which is what separates the dead-battery and non-dead-battery cases
                // described in the comments.
                objTmpFwMsgCfg = m_ObjConfHelp.ConfigurePDMessages(MsgType.PS_RDY, 2, 0, false, new List<uint>(), true, true,
                                                                 SOP_TYPE.SOP, false, 5, 200);
                objAfterPDC_Grp.msgList.Add(objTmpFwMsgCfg);
                //Send PS_Ready Message after the Tester finished the ACDP Collission Avoidence
                //for Non-Dead Batter Units.
                objTmpFwMsgCfg = m_ObjConfHelp.ConfigurePDMessages(MsgType.PS_RDY, 2, 0, false, new List<uint>(), true, true,
                                                                 SOP_TYPE.SOP, false, 100, 200);
                objAfterPDC_Grp.msgList.Add(objTmpFwMsgCfg);
                #endregion Intial Source Cap Message

                //Insert AMS Break Time.
                objFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Unlike the other entries, this one is built with false as the second constructor
                // argument and a TxTimer of 1000 instead of 5, and its payload comes from
                // InsertAssertionMessageListTimestamp.
                objFwMsgCfg.TxTimer = 1000;
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDC_Grp.msgList.Add(objFwMsgCfg);

                //Give WaitReq to the Test Instrument.
                //Insert AMS Break Time.
                objFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                objFwMsgCfg.TxTimer = 5;
                m_ObjConfHelp.m_objPDCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(tDRSwapInit: 100, intDRSwapRetrCnt: 3, IsResponseWaitReq: true);
                objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDC_Grp.msgList.Add(objFwMsgCfg);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                // retVal becomes true only after every entry was queued without an exception;
                // Configure skips the rest of its setup when this method returns false.
                retVal = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method reports false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }

        /// <summary>
        /// To PreConfigure Tester
        /// </summary>
        public override bool PreConfigure()
        {
            bool retStatus = false;
            try
            {
                // Adds nothing to the base pre-configuration except turning an exception into a
                // logged false.
                retStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retStatus;
        }

        /// <summary>
        /// To Configure Tester.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // On the firmware path the method reports true whatever base.Configure returns,
                // and the message groups, request message and bring-up fields are left to the base
                // class.
                if (IsFWImple)
                {
                    retVal = true;
                    base.Configure();
                }
                else
                {
                    // If the message groups fail to build, none of the following setup runs and
                    // Configure returns false without calling the base configuration.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        RequestMessage reqMsg = new RequestMessage(false);
                        // The request data object is built from the literal values passed here and
                        // stored on the config helper as ReqMsg before base.Configure runs.
                        reqMsg.AddFixedVariableRequestDataObj(10, 10,
                                                              1, false,
                                                              true, true,
                                                              false, false, false);
                        m_ObjConfHelp.ReqMsg = reqMsg;

                        // Bring-up validation uses 1 for the USB communication-capable value
                        // together with the helper's dual-role-power setting.
                        UpdateBringUpDefaultValues(1);
                        retVal = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;

        }

        /// <summary>
        /// To Validate Test Results.
        /// </summary>
        public override PDTestResult Validate()
        {
            //Initialize Test Result
            PDTestResult testResult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                // Base validation runs first; when Check_PC_CP_Assertion then returns true, the
                // method returns at once and no per-mode DR_Swap grading runs.
                base.Validate();

                //To verify UUT msg Pc Cp for Assertion messages.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testResult)) return testResult;

                // The per-mode DR_Swap grading runs only on the firmware path; otherwise
                // testResult holds only what the assertion check put into it.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(testResult);
            }
            catch (Exception ex)
            {
                // The exception is logged and the result built so far is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }

        /// <summary>
        /// To validate the DR_Swap response for each supported PD mode.
        /// </summary>
        /// <param name="testResult"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                #region Step 1: Fetch Port A, B Protocol teims, AMS list, PD Modes list and Modes detail.
                //Get Tx packet in PDC & FPGA format.
                List<PDMessage> protocolMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                //Get AMS List of PD Modes.
                var amSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                //Get support modes list.
                var supportedPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                //Check Role supported for DR_Swap.
                Status? accPR_SRC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ACC_DrSwap_SrcRole__D45);
                // A missing VIF value becomes Status.Null, so description text prints that
                // declared name rather than an empty string; comparisons with Status.Yes or
                // Status.No are false in either case.
                accPR_SRC = GetNotNullRef(accPR_SRC);
                Status? accPR_UFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ACC_DrSwap_UFP__D44);
                accPR_UFP = GetNotNullRef(accPR_UFP);
                #endregion Step 1: Fetch Port A, B Protocol teims, AMS list, PD Modes list and Modes detail.
                
                // These are filled through out parameters on every loop iteration, so their
                // initial values are never used for grading.
                int ctsStart = 0;
                int spStart = 0;
                int stIndex = -1;
                int spIndex = -1;
                //Loop each Iteration.
                for (int iMode = 0; iMode < supportedPDModes.Count; iMode++)
                {
                    // Each mode gets its own child result named after the mode's test condition;
                    // ValidateDR_SwapNew adds the two slot results to it, and it is then folded
                    // into the overall result.
                    PDTestResult revTest = new PDTestResult("", "");
                    // Mode-specific start and stop indices into the AMS list and the protocol
                    // message list are fetched here and passed together in
                    // CurrentIterationDetails.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iMode, out stIndex, out spIndex, amSList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iMode, out ctsStart, out spStart, protocolMessages);
 
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(protocolMessages, ctsStart, spStart, amSList, stIndex, spIndex);
                    revTest.TestName = supportedPDModes[iMode].TestConditionName;
                    ValidateDR_SwapNew(accPR_UFP, accPR_SRC, objCurentIterationDetail, revTest);
                    
                    AddTestResult(testResult, revTest);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// The caller passes the UFP-role VIF field as drSwap_UFP and the source-role field as
        /// drSwap_DFP, and DR_SwapValidation compares them under those names.
        /// </summary>
        private void ValidateDR_SwapNew(Status? drSwap_UFP, Status? drSwap_DFP, CurrentIterationDetails objCurentIterationDetail, PDTestResult revTestResult)
        {
            #region "Declarations"
            // The slot 1 DR_Swap search is bounded by the mode's AMS-list start and stop indices
            // taken from the iteration details.
            int ctsStartIndex = objCurentIterationDetail.iStAmsList;
            int spStartIndex = objCurentIterationDetail.iSPAmsList;
                        
            // isMsgMissing is shared by both slots: the first missing DR_Swap exchange is reported
            // once, and any later miss in either slot ends that slot's loop.
            bool isMsgMissing = false;
            // This flag keeps a slot loop running; DR_SwapValidation clears it on any reply other
            // than DR_SWAP, and slot 2 reuses it as its own loop flag.
            bool isWaitResp_Slot1 = true;

            // isValidated_Slot1 is both the isFirstDRSwap argument, which selects the UFP field,
            // and slot 1's acceptance flag that decides whether slot 2 is examined.
            bool isValidated_Slot1 = false;
            bool isValidated_Slot2 = false;

            // drCfgCnt is the occurrence number of the DR_Swap AMS being examined, dr counts
            // DR_SWAP replies, and cfgCnt counts every other reply and carries from slot 1 into
            // slot 2 without a reset.
            int drCfgCnt = 0;
            int cfgCnt = 0;
            int dr = 0;

            PDTestResult testResult_Slot1 = new PDTestResult("DR_Swap Response Check", "TEST.PD.PROT.SRC.7#1");
            PDTestResult testResult_Slot2 = new PDTestResult("DR_Swap Response Check", "TEST.PD.PROT.SRC.7#2");

            int syncChkIndex = 1;   //Sync Check for Slot1.
            int syncStartIndex = 0; //Loop to find the start Id.
            int syncDRTimer = 0;    //DRSwap assertion timer.

            // The occurrence number is not part of this request object; it is passed separately to
            // each GetDesiredAMS call.
            GetDesiredAMS_Param objGetAMS = new GetDesiredAMS_Param(ctsStartIndex, spStartIndex,
                                                                    AMSName.DR_Swap__A10,
                                                                    SOP_TYPE.SOP);
            // Slot 1 is examined only when FindAMSForCheckID returns an AMS for check 1; when it
            // returns null, both slot results go to AddTestResult as first constructed.
            var objSyncDRams = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, syncChkIndex, objCurentIterationDetail, out syncStartIndex, out syncDRTimer, AMSName.GoodCRCApp10__A58);
            #endregion "Declarations"

            if (objSyncDRams != null)
            {
                #region"Send DR_SWAP 10 times from Slot1"
                // The loop ends when a reply stops the wait or drCfgCnt passes nCtsWaitCount, so
                // at most nCtsWaitCount + 1 occurrences are examined. A missing occurrence does
                // not advance drCfgCnt, so the same one is queried again, and a second miss breaks
                // out.
                while (isWaitResp_Slot1 && (drCfgCnt <= PDSpecLimits.nCtsWaitCount))
                {
                    //Get current AMS.
                    var crntAmsVal = m_ObjPD2Helper.GetDesiredAMS(objGetAMS, true, drCfgCnt);
                    if (crntAmsVal == null)
                    {
                        if (!isMsgMissing)
                        {
                            //Tester Message Missing.
                            /// <TestCaseID>
                            /// TEST.PD.PROT.SRC.7#1_T28
                            /// TEST.PD.PROT.SRC.7#1_T29
                            /// TEST.PD.PROT.SRC.7#1_T30
                            /// TEST.PD.PROT.SRC.7#2_T28
                            /// TEST.PD.PROT.SRC.7#2_T29
                            /// TEST.PD.PROT.SRC.7#2_T30
                            /// </TestCaseID>
                            #region "--- Test Case:T28, T29, T30. ---"
                            if ((objBringUp.PowerRole == TesterPowerRole.Source) ||
                                (objBringUp.PowerRole == TesterPowerRole.DRPSource))
                            {
                                // With the tester as source or DRP source, its Rp packets are
                                // checked against the mode stored under key 1; TryGetValue leaves
                                // objMode null when that key is absent.
                                PDModeDetails objMode = null;
                                m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objMode);
                                m_ObjPD2Helper.ValidateRpPackets(objMode, revTestResult);
                            }
                            else
                            {
                                // Any other power role leaves the mode's result INCOMPLETE.
                                revTestResult.UpdateTestDesc("Tester message is missing", -1, false);
                                revTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                            #endregion "--- Test Case. ---"

                            isMsgMissing = true;
                        }
                        else break;
                    }
                    else
                    {
                        // Element 1 of the DR_Swap AMS holds the index, in port A's total message
                        // list, of the message graded as the UUT's reply, so the AMS needs at
                        // least two elements.
                        if (crntAmsVal.ExpAMS.AmsElement.Count > 1)
                        {
                            int index = crntAmsVal.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                            if (pdMsg != null)
                            {
                                testResult_Slot1.MapPacketDetails(pdMsg);
                                // Set to true just before the call so that DR_SwapValidation
                                // grades this reply against the UFP field; the return value then
                                // replaces it.
                                isValidated_Slot1 = true;

                                isValidated_Slot1 =
                                    DR_SwapValidation(isValidated_Slot1, drSwap_UFP, drSwap_DFP, pdMsg,
                                                      testResult_Slot1, ref isWaitResp_Slot1, ref cfgCnt, ref dr);

                                // Once dr, the count of DR_SWAP messages found at element 1,
                                // reaches nCtsWaitCount, slot 1 passes and the loop breaks with
                                // isWaitResp_Slot1 still true, which keeps slot 2 on the else
                                // branch below.
                                if (!(dr < PDSpecLimits.nCtsWaitCount))
                                {
                                    testResult_Slot1.UpdateTestDesc(string.Format("Tester sent DR_Swap {0} times.", dr));
                                    testResult_Slot1.UpdateTestResult(TestResult.PASS);
                                    break;
                                }
                            }
                            else
                            {
                                //Nozzle is not sent respose msgs.
                                testResult_Slot1.UpdateTestDesc("UUT not respond to DR_Swap message");
                                // A reply index with no message behind it is recorded as a pass,
                                // and because isWaitResp_Slot1 stays true the loop moves on to the
                                // next occurrence.
                                testResult_Slot1.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        else
                        {
                            //Nozzle is not sent respose msgs.
                            revTestResult.UpdateTestDesc("UUT not respond to DR_Swap message");
                            // Too few AMS elements is also a pass, recorded on the mode's result
                            // instead of slot 1's, and the loop continues.
                            revTestResult.UpdateTestResult(TestResult.PASS);
                        }

                        drCfgCnt = drCfgCnt + 1;
                    }
                }
                #endregion"Send DR_SWAP 10 times from Slot1"
                                
                #region"Send DR_SWAP 10 times from Slot2"
                // Slot 2 runs only when slot 1 stopped on a rejected reply: a GoodCRC while the
                // UFP field is not No, or a reply of a type DR_SwapValidation does not handle by
                // name. For example, an Accept with the UFP field Yes passes, returns true and
                // ends the loop, so slot 2 simply copies slot 1's PASS.
                if (!isValidated_Slot1 && !isWaitResp_Slot1)
                {
                    syncChkIndex = 2;
                    syncStartIndex = 0;
                    syncDRTimer = 0;
                    
                    // Slot 2 needs its own AMS for check 2; without one, slot 2's result stays as
                    // constructed.
                    var objSyncDR2ams = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, syncChkIndex, objCurentIterationDetail, out syncStartIndex, out syncDRTimer, AMSName.GoodCRCApp10__A58);
                    if (objSyncDR2ams != null)
                    {
                        // Occurrence and DR_SWAP counters and the wait flag restart for slot 2,
                        // while cfgCnt and isMsgMissing keep their slot 1 values.
                        drCfgCnt = 0; dr = 0;
                        isWaitResp_Slot1 = true;
                        while (isWaitResp_Slot1 && (drCfgCnt <= PDSpecLimits.nCtsWaitCount))
                        {
                            //Get current AMS.
                            objGetAMS = new GetDesiredAMS_Param(objSyncDR2ams.AmsIndex, spStartIndex, AMSName.DR_Swap__A10, SOP_TYPE.SOP);
                            // As in Slot1, the occurrence index here is drCfgCnt, and the
                            // search starts from the AMS located for sync check 2.
                            var crntAmsVal = m_ObjPD2Helper.GetDesiredAMS(objGetAMS, true, drCfgCnt);
                            if (crntAmsVal == null)
                            {
                                if (!isMsgMissing)
                                {
                                    //Tester Message Missing.
                                    /// <TestCaseID>
                                    /// TEST.PD.PROT.SRC.7#1_T28
                                    /// TEST.PD.PROT.SRC.7#1_T29
                                    /// TEST.PD.PROT.SRC.7#1_T30
                                    /// TEST.PD.PROT.SRC.7#2_T28
                                    /// TEST.PD.PROT.SRC.7#2_T29
                                    /// TEST.PD.PROT.SRC.7#2_T30
                                    /// </TestCaseID>
                                    #region "--- Test Case:T28, T29, T30. ---"
                                    if ((objBringUp.PowerRole == TesterPowerRole.Source) ||
                                        (objBringUp.PowerRole == TesterPowerRole.DRPSource))
                                    {
                                        PDModeDetails objMode = null;
                                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objMode);
                                        m_ObjPD2Helper.ValidateRpPackets(objMode, revTestResult);
                                    }
                                    else
                                    {
                                        revTestResult.UpdateTestDesc("Tester message is missing", -1, false);
                                        revTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                    }
                                    #endregion "--- Test Case. ---"

                                    isMsgMissing = true;
                                }
                                else break;
                            }
                            else if (crntAmsVal.ExpAMS.AmsElement.Count > 1)
                            {
                                int index = crntAmsVal.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                                if (pdMsg != null)
                                {
                                    testResult_Slot2.MapPacketDetails(pdMsg);
                                    // Passing false makes DR_SwapValidation grade this reply
                                    // against the source-role field; the return value goes to
                                    // isValidated_Slot2, and isValidated_Slot1 stays false.
                                    isValidated_Slot1 = false;

                                    isValidated_Slot2 =
                                        DR_SwapValidation(isValidated_Slot1, drSwap_UFP, drSwap_DFP, pdMsg,
                                                          testResult_Slot2, ref isWaitResp_Slot1, ref cfgCnt, ref dr);

                                    // Same DR_SWAP limit as slot 1, counted from the dr that was
                                    // reset before this loop.
                                    if (!(dr < PDSpecLimits.nCtsWaitCount))
                                    {
                                        testResult_Slot2.UpdateTestDesc(string.Format("Tester sent DR_Swap {0} times.", dr));
                                        testResult_Slot2.UpdateTestResult(TestResult.PASS);
                                        break;
                                    }
                                }
                                else
                                {
                                    //Nozzle is not sent respose msgs.
                                    testResult_Slot2.UpdateTestDesc("UUT not respond to DR_Swap message");
                                    testResult_Slot2.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            else
                            {
                                //Nozzle is not sent respose msgs.
                                revTestResult.UpdateTestDesc("UUT not respond to DR_Swap message");
                                revTestResult.UpdateTestResult(TestResult.PASS);
                            }

                            drCfgCnt = drCfgCnt + 1;
                        }
                    }
                }
                #endregion"Send DR_SWAP 10 times from Slot2"
                else
                {
                    // When slot 2 is not examined, its result takes slot 1's outcome, including
                    // slot 1's initial result if slot 1 never set one.
                    testResult_Slot2.UpdateTestDesc("Check the DRSwap AMS and confirm the test results");
                    testResult_Slot2.UpdateTestResult(testResult_Slot1.TestResult);
                }
            }

            // Both slot results are added last; AddTestResult leaves out either one whose result
            // is NOTREQUIRED.
            AddTestResult(revTestResult, testResult_Slot1);
            AddTestResult(revTestResult, testResult_Slot2);
        }

        /// <summary>
        /// Grades one reply against the field chosen by isFirstDRSwap (UFP when true, source role
        /// otherwise) and reports through the ref arguments: isWaitResp stays true only for a
        /// DR_SWAP reply, drSwapCnt counts DR_SWAP replies and cfgCnt counts all others. The return
        /// is true for any Accept or Wait, and for a GoodCRC or DR_SWAP when the selected field is
        /// No.
        /// </summary>
        private bool DR_SwapValidation(bool isFirstDRSwap, Status? drSwapUFP, Status? drSwapDFP, PDMessage pdMsg, PDTestResult testCaseResult,
                                       ref bool isWaitResp, ref int cfgCnt, ref int drSwapCnt)
        {
            bool isValidated_a_10 = false;
            // Every description ends with the message's global protocol index so a grade can be
            // traced to its place in the capture.
            string indexMsg = string.Format("at protocol index {0}", pdMsg.ActualGlobalIndex);

            /// <TestCaseID>
            /// TEST.PD.PROT.SRC.7#1_T16
            /// TEST.PD.PROT.SRC.7#1_T17
            /// TEST.PD.PROT.SRC.7#1_T18
            /// TEST.PD.PROT.SRC.7#1_T21
            /// TEST.PD.PROT.SRC.7#1_T25
            /// TEST.PD.PROT.SRC.7#2_T16
            /// TEST.PD.PROT.SRC.7#2_T17
            /// TEST.PD.PROT.SRC.7#2_T18
            /// TEST.PD.PROT.SRC.7#2_T21
            /// TEST.PD.PROT.SRC.7#2_T25
            /// </TestCaseID>
            #region "--- Test Case:T16, T17, T18, T21, T25. ---"
            if (pdMsg.msgType == MsgType.DR_SWAP)
            {
                // A DR_SWAP reply keeps the caller waiting and only writes a description; the test
                // result is not set here, so it keeps whatever an earlier reply left.
                isWaitResp = true;
                isValidated_a_10 = false;
                drSwapCnt = drSwapCnt + 1;
                if (isFirstDRSwap)
                {
                    isValidated_a_10 = (drSwapUFP == Status.No);
                    testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_UFP_Supported field is {1} {2}.", pdMsg.msgType.DeclaredName(), drSwapUFP?.DeclaredName(), indexMsg));
                }
                else
                {
                    isValidated_a_10 = (drSwapDFP == Status.No);
                    testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_DFP_Supported field is {1} {2}.", pdMsg.msgType.DeclaredName(), drSwapDFP?.DeclaredName(), indexMsg));
                }
            }
            else if (pdMsg.msgType == MsgType.GOODCRC)
            {
                // GoodCRC passes only when the selected field is exactly No; Yes, Null or any
                // other value takes the FAIL branch, whose text says Yes.
                isValidated_a_10 = false;
                isWaitResp = false;
                cfgCnt = cfgCnt + 1;
                if (isFirstDRSwap)
                {
                    if (drSwapUFP == Status.No)
                    {
                        isValidated_a_10 = true;

                        testCaseResult.UpdateTestDesc("UUT respond " + pdMsg.msgType.DeclaredName() + " to DR_Swap message and DR_Swap_To_UFP_Supported field is No " + indexMsg + ".");
                        testCaseResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(
                            "UUT respond " + pdMsg.msgType.DeclaredName() + " to DR_Swap message and DR_Swap_To_UFP_Supported field is Yes " +
                            indexMsg + ".");
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    if (drSwapDFP == Status.No)
                    {
                        isValidated_a_10 = true;
                        testCaseResult.UpdateTestDesc("UUT respond " + pdMsg.msgType.DeclaredName() + " to DR_Swap message and DR_Swap_To_DFP_Supported field is No " + indexMsg + ".");
                        testCaseResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(
                            "UUT respond " + pdMsg.msgType.DeclaredName() + " to DR_Swap message and DR_Swap_To_DFP_Supported field is Yes " +
                            indexMsg + ".");
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            else if (pdMsg.msgType == MsgType.ACCEPT)
            {
                // Accept returns true even when graded FAIL; only a Yes field passes, and any
                // other value, including Null, takes the branch whose text says No.
                isValidated_a_10 = true;
                isWaitResp = false;
                cfgCnt = cfgCnt + 1;
                if (isFirstDRSwap)
                {
                    if (drSwapUFP == Status.Yes)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_UFP_Supported field is Yes {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(
                            string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_UFP_Supported field is No {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    if (drSwapDFP == Status.Yes)
                    {
                        testCaseResult.UpdateTestDesc(
                            string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_DFP_Supported field is Yes {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(
                            string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_DFP_Supported field is No {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            else if (pdMsg.msgType == MsgType.WAIT)
            {
                // Wait ignores isFirstDRSwap and checks the UFP field before the source-role
                // field, passing if either is Yes. Otherwise a UFP No, or else a source-role No,
                // fails; for example UFP Null with source role Yes passes through the second
                // branch, and when both fields are Null neither description nor result changes.
                isValidated_a_10 = true;
                isWaitResp = false;
                cfgCnt = cfgCnt + 1;

                if (drSwapUFP == Status.Yes)
                {
                    testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_UFP_Supported field is Yes {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                    testCaseResult.UpdateTestResult(TestResult.PASS);
                }
                else if (drSwapDFP == Status.Yes)
                {
                    testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_DFP_Supported field is Yes {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                    testCaseResult.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    if (drSwapUFP == Status.No)
                    {
                        testCaseResult.UpdateTestDesc(
                            string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_UFP_Supported field is No {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                    else if (drSwapDFP == Status.No)
                    {
                        testCaseResult.UpdateTestDesc(
                            string.Format("UUT respond {0} to DR_Swap message and DR_Swap_To_DFP_Supported field is No {1}.", pdMsg.msgType.DeclaredName(), indexMsg));
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            else
            {
                // Any other reply type stops the wait and is recorded as a pass, but the false
                // return lets slot 2 be examined.
                isValidated_a_10 = false;
                isWaitResp = false;
                cfgCnt = cfgCnt + 1;
                testCaseResult.UpdateTestDesc("UUT respond " + pdMsg.msgType.DeclaredName() + " to DR_Swap message " + indexMsg + ".");
                testCaseResult.UpdateTestResult(TestResult.PASS);
            }
            #endregion "--- Test Case. ---"
            return isValidated_a_10;
        }

        private Status? GetNotNullRef(Status? accPR_SRC)
        {
            // Only the null case changes; a present value is returned unchanged.
            if (!accPR_SRC.HasValue) accPR_SRC = Status.Null;
            return accPR_SRC;
        }

        /// <summary>
        /// To update bringup values.
        /// </summary>
        /// <param name="usbCommnCapable"></param>
        private void UpdateBringUpDefaultValues(int usbCommnCapable)
        {
            // The third argument is fixed at 0 and the dual-role-power value comes from the config
            // helper; the helper then takes this object for bring-up validation.
            TesterFields_Validation bringUp = new TesterFields_Validation(usbCommnCapable, m_ObjConfHelp.m_iDualRolePower, 0);
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(bringUp);
        }

        /// <summary>
        /// To add a validation result to the base test result.
        /// </summary>
        /// <param name="baseTestResult"></param>
        /// <param name="valTestResult"></param>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                // A null parent makes this a no-op, and a null child or one whose result is
                // NOTREQUIRED is left out.
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.NOTREQUIRED)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch(Exception ex)
            {
                // An exception from AddTest is logged as an error with the method name and not
                // rethrown, so the caller goes on adding the remaining results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "AddTestResult()" + ex);
            }
        }
    }
}
