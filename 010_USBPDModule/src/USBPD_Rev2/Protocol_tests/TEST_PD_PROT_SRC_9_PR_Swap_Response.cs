/*
 * Builds and grades a two-round power-role swap test from captured PD traffic and from VBUS and
 * CC-line samples. Configure builds the tester's after-contract message group, unless firmware
 * mode (IsFWImple) is set. That group holds a source-capability list with one 5 V fixed profile, a
 * swap request (CTRL_MSG_3), a PS_RDY step, a second CTRL_MSG_3 and an assertion timestamp.
 * Validate then walks each PD mode entry, in firmware mode only. ValidatePR_SwapNew grades checks
 * #1 to #4, and only when it returns true does ValidateSecPR_SwapNew grade #5 to #9. Each helper
 * passes the message it found to the next, so every search starts from the previous message's
 * global index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// One test case: the constructor fixes its PD version, Configure prepares the traffic, and
    /// Validate grades the capture taken while that traffic ran.
    /// </summary>
    class TEST_PD_PROT_SRC_9_PR_Swap_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Global index of the unit's DATA_MSG_2 reply found during the first-round checks.
        /// ValidateTesterSourceCapMessage writes it, and it stays -1 when that reply is never
        /// found.
        /// </summary>
        int secPrSwapStIndex = -1;
        /// <summary>
        /// Overridden with an auto-property so the constructor can pin this test to
        /// PD_3_0_Version_2.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }


        /// <summary>
        /// Sets the version and copies the host's current firmware-implementation flag into
        /// IsFWImple once. A later change to the host flag therefore does not reach this instance;
        /// Configure and Validate both branch on the copy.
        /// </summary>
        public TEST_PD_PROT_SRC_9_PR_Swap_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD_3_0_Version_2;
            #region Firmware Config
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            #endregion


        }
        /// <summary>
        /// Appends the tester's scripted messages to MessageGroup_AfterPDC in send order and
        /// returns true only if every step finished. Any exception is logged and yields false, with
        /// the group possibly half built.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool configStatus = false;
            try
            {
                // Because this flag is set back to true only on the success path, a thrown
                // exception leaves tester communication disabled as well as returning false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false; // turn "ON" only after  constructing the full message group
                // grpMsg is the shared group object itself. Messages are appended to its list and
                // nothing here clears it first.
                FwMsgGrp grpMsg = m_ObjConfHelp.MessageGroup_AfterPDC;

                //SPR_initRes
                if (objBringUp.PowerRole == TesterPowerRole.Dual)
                {
                    // The extra leading message is added only when the tester's power role is
                    // Dual; SRC and other roles start directly with the source capabilities.
                    FwMsgCfg spr_init = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    spr_init.TxTimer = 10;
                    // Filled by ConstructSrcPdoGetSrcCapResp through ref and then handed on. The
                    // object count is passed with one added.
                    int iNumObjRegSeq = 0;
                    int iObjectPositionAdd = 0;
                    int stIndexAdd = 0;

                    byte[] TempArrayofBytes = m_ObjPD2Helper.ConstructSrcPdoGetSrcCapResp(
                        m_ObjConfHelp.PdSpecRev, ref iNumObjRegSeq, ref iObjectPositionAdd, ref stIndexAdd);

                    // Configure_GetSrcCap_ResponseNew leaves its encoded bytes in
                    // m_databuffer_PDC, and the next line copies them into spr_init.
                    m_ObjConfHelp.m_objPDCtrl.Configure_GetSrcCap_ResponseNew(iNumObjRegSeq + 1, TempArrayofBytes, (uint)iObjectPositionAdd, (uint)stIndexAdd, 1, 0, true, true);
                    // Every configure or send call in this method leaves its output in the same
                    // m_databuffer_PDC. Each copy must therefore follow the call that filled the
                    // buffer and come before the next such call, or a message would carry another
                    // message's bytes.
                    spr_init.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    grpMsg.msgList.Add(spr_init);
                }

                FwMsgCfg FwSourceCap = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                #region Src_Cap config
                // Cleared so the capability list built below holds exactly one profile rather than
                // adding to profiles from an earlier run.
                m_ObjConfHelp.Src_PDO.Clear();
                // A single fixed-supply profile built from 5 and 0.1. The next lines then force
                // the dual-role bit on and the USB-suspended bit off.
                PowerProfile Power_Object = new PowerProfile(5d, 0.1, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE_KIND, 0);
                Power_Object.DualRolePowerbitSet = true;
                Power_Object.supplyType = PowerSupplyType.FIXED_SUPPLY;
                Power_Object.USBSuspendedbitSet = false;

                m_ObjConfHelp.Src_PDO.Add(Power_Object);

                


                FwSourceCap.TxTimer = 5;


                // Encodes Src_PDO together with the extra numeric arguments into m_databuffer_PDC;
                // the copy into FwSourceCap follows.
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5.00, 0.1, 5.00, 2, 5.00, 3);

                #endregion


                FwSourceCap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpMsg.msgList.Add(FwSourceCap);

                // First swap request, sent with a TxTimer of 10. This is the request whose reply
                // ValidatePR_SwapNew grades.
                FwMsgCfg PR_Swap = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                PR_Swap.TxTimer = 10;
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.PowerSwap_Req, false, false);
                PR_Swap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpMsg.msgList.Add(PR_Swap);

                // Built with both leading flags false, unlike the tester-sent messages above, and
                // with a 2000 TxTimer before its PS_RDY configuration is encoded.
                FwMsgCfg PS_Rdy = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                PS_Rdy.TxTimer = 2000;

                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.Swap_PS_RDY, true, true, 740, true, true);
                PS_Rdy.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpMsg.msgList.Add(PS_Rdy);

                // Second swap request, identical in content to the first but with a 2000 TxTimer.
                // ValidateSecPR_SwapNew grades the reply to this round.
                FwMsgCfg PR_Swap_Second = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                PR_Swap_Second.TxTimer = 2000;
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.PowerSwap_Req, false, false);
                PR_Swap_Second.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpMsg.msgList.Add(PR_Swap_Second);

                // Final entry with a 7000 TxTimer. Its bytes come from
                // InsertAssertionMessageListTimestamp rather than from a PD message builder.
                FwMsgCfg PdSrcCap = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                PdSrcCap.TxTimer = 7000;

                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                PdSrcCap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpMsg.msgList.Add(PdSrcCap);

                
                // Reached only after every message above was appended, so communication is
                // re-enabled only for a complete group.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                configStatus = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return configStatus;
        }







        /// <summary>
        /// Passes base.PreConfigure's result through. An exception is logged and reported as false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool pcStatus = false;
            try
            {
                pcStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pcStatus;
        }

        /// <summary>
        /// In firmware mode the method reports true whatever base.Configure returns. Otherwise
        /// base.Configure runs only after the message group was built, and its result becomes the
        /// return value.
        /// </summary>
        public override bool Configure()
        {
            bool cfgstatus = false;
            try
            {

                if (IsFWImple)
                {
                    cfgstatus = true;
                    base.Configure();
                }
                else
                {
                    if (ConstructAfterPDCMessageGroup())
                    {
                        cfgstatus = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return cfgstatus;
        }

        /// <summary>
        /// Runs the base validation first. If Check_PC_CP_Assertion reports true, the result is
        /// returned as it stands. Only firmware mode goes on to the per-mode swap checks; otherwise
        /// resultTC holds only what the base and that check added.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult resultTC = new TestCaseHelper.PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();

                if (m_ObjPD2Helper.Check_PC_CP_Assertion(resultTC))
                {
                    return resultTC;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(resultTC);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return resultTC;
        }

        /// <summary>
        /// Adds one sub-result per entry in DictPDModeIndex, named from that entry's
        /// TestConditionName. The first-round checks fill it first, and the second-round checks run
        /// only if the first round returned true.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult testResult)
        {
            try
            {
                // Taken as a list so that position i is used both to read the entry and as the
                // iteration number given to GetAMSStSpInd and GetAssertionPacketStSpInd.
                List<KeyValuePair<int, PDModeDetails>> l_DictPDModeIndex_List = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < l_DictPDModeIndex_List.Count; i++)
                {
                    TestCaseHelper.PDTestResult resultSubTest = new TestCaseHelper.PDTestResult("PD2 and PD3 Mode", "");
                    resultSubTest.TestName = l_DictPDModeIndex_List[i].Value.TestConditionName;

                    // The same port-A AMS and message lists serve every mode. Only the start and
                    // stop indices computed below separate one mode's traffic from another's.
                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> pdMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStAMSInd = -1, iSpAMSInd = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMSInd, out iSpAMSInd, amsList);
                    int iStInd = -1, iSpIndex = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStInd, out iSpIndex, pdMsgList);
                    // Bundles the message list, the assertion packet range and the AMS range, so
                    // the helpers below can search within this mode's slice.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(pdMsgList, iStInd, iSpIndex, amsList, iStAMSInd, iSpAMSInd);
                    // Returns true only when the unit replied CTRL_MSG_1 and its VIF port type
                    // allows both roles. That gate decides whether the second round is graded at
                    // all.
                    bool IsPrSwapSuccess = ValidatePR_SwapNew(objCurrentIterationDetail, resultSubTest, l_DictPDModeIndex_List[i].Value.rev, iStAMSInd, iSpAMSInd);
                    if (IsPrSwapSuccess)
                    {
                        ValidateSecPR_SwapNew(objCurrentIterationDetail, resultSubTest, iStAMSInd, iSpAMSInd);
                    }

                    // The sub-result is added even when the checks failed or threw, because each
                    // check method adds its own results in a finally block.
                    testResult.AddTest(resultSubTest);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Grades the reply to the second swap request (#5) and, through the two PS_RDY helpers,
        /// the Rp, vSafe5V, tPSSourceOn and tFirstSourceCap checks (#6 to #9). Here the VIF field
        /// consulted is Accept_PR_Swap_As_Snk rather than the _As_Src field used in the first
        /// round.
        /// </summary>
        private void ValidateSecPR_SwapNew(CurrentIterationDetails objCurentIterationDetail, TestCaseHelper.PDTestResult revTestResult, int stAMSIndex, int spAMSIndex)
        {
            // iDelaycount counts CTRL_MSG_10 replies. BwaitPktrcvd stays true only while the loop
            // should look for a further reply.
            int iDelaycount = 0;
            bool BwaitPktrcvd = true;
            TestCaseHelper.PDTestResult valFiveTestResult = new TestCaseHelper.PDTestResult("PR_Swap response check", "TEST.PD.PROT.SRC.9#5");
            TestCaseHelper.PDTestResult valSixTestResult = new TestCaseHelper.PDTestResult("UUT Rp check", "TEST.PD.PROT.SRC.9#6");
            TestCaseHelper.PDTestResult valSevenTestResult = new TestCaseHelper.PDTestResult("UUT PSRDY vSafe5V check", "TEST.PD.PROT.SRC.9#7");
            TestCaseHelper.PDTestResult valEightTestResult = new TestCaseHelper.PDTestResult("tPSSourceOn timer check", "TEST.PD.PROT.SRC.9#8");
            TestCaseHelper.PDTestResult valNineTestResult = new TestCaseHelper.PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.9#9");
            try
            {
                int it = 0;
                // The occurrence count handed to FindAMSForCheckID and used as the base for
                // re-queries after CTRL_MSG_10 replies. The first round uses 1.
                int iTotalAMSFound = 3;
                // Query reused for every re-search after the first lookup. It asks for
                // Source_Capability sequences on SOP within this mode's AMS range.
                GetDesiredAMS_Param tstrAMSQuery = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Source_Capability, SOP_TYPE.SOP, false, false, false);
                int iAMSStartSearchIndex = stAMSIndex;
                int iAMSEndSearchIndex = spAMSIndex;
                AtomicMessageSequence desAMS1 = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, iTotalAMSFound, objCurentIterationDetail, out iAMSStartSearchIndex, out iAMSEndSearchIndex, AMSName.PR_Swap);
                // Bounded three ways: by pass count, by the wait flag and by the CTRL_MSG_10
                // count. For example, with nCtsWaitCount at 3 the loop allows up to 8 passes, but
                // a fourth CTRL_MSG_10 makes iDelaycount 4, which fails #5 and breaks.
                while (it < PDSpecLimits.nCtsWaitCount+5  && BwaitPktrcvd && (iDelaycount <= PDSpecLimits.nCtsWaitCount))
                {
                    // The sequence is graded only when it was found, carries the name
                    // Source_Capability and was started by the tester. A non-matching sequence
                    // falls to the re-query branch below.
                    if ((desAMS1 != null) && (desAMS1.m_AMSName == AMSName.Source_Capability) && desAMS1.BIsTesterInit == true)
                    {
                        // Element 0 of the expected sequence holds the index of the initiating
                        // message in the total list, and element 1 holds the reply.
                        int initatorInd = desAMS1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage messageRef = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(initatorInd);
                        if (messageRef != null)
                        {
                            if (messageRef.msgType == MsgType.CTRL_MSG_3 && messageRef.IsTesterMsg)
                            {
                                secPrSwapStIndex = secPrSwapStIndex++;
                                int expectedResponseInd = desAMS1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage messageReceived = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expectedResponseInd);
                                if (messageReceived != null)
                                {
                                    // A unit-sent CTRL_MSG_1 passes #5 only when the VIF marks
                                    // Accept_PR_Swap_As_Snk as YES. A missing VIF field fails it.
                                    if (messageReceived.msgType == MsgType.CTRL_MSG_1 && !messageReceived.IsTesterMsg)
                                    {
                                        BwaitPktrcvd = false;
                                        Status? acceptPrSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Snk);
                                        if (acceptPrSwapAsSnk.HasValue)
                                        {
                                            if (acceptPrSwapAsSnk.Value == Status.YES)
                                            {
                                                valFiveTestResult.UpdateTestDesc("UUT respond Accept to PR_Swap message.The VIF field Accept_PR_Swap_As_Snk is YES.");
                                                valFiveTestResult.UpdateTestResult(TestResult.Passed);
                                            }
                                            else
                                            {
                                                valFiveTestResult.UpdateTestDesc("UUT respond Accept to PR_Swap message.The VIF field Accept_PR_Swap_As_Snk is NO.");
                                                valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            valFiveTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} message.{2} field is missing in VIF", messageReceived.msgType.DeclaredName(), messageRef.msgType.DeclaredName(), USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Snk.DeclaredName()));
                                            valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        // The tester's GoodCRC to the reply must be a tester-sent
                                        // CTRL_MSG_0 before the PS_RDY checks (#6 to #9) run.
                                        // Otherwise only #5 is marked failed, and #6 to #9 receive
                                        // no verdict here.
                                        int goodCRCIndex = desAMS1.ExpAMS.AmsElement[1].GoodCRCInd;
                                        PDMessage messageGoodCrc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(goodCRCIndex);
                                        if (messageGoodCrc != null)
                                        {
                                            if (messageGoodCrc.msgType == MsgType.CTRL_MSG_0 && messageGoodCrc.IsTesterMsg)
                                            {
                                                ValidateSecTesterPS_RDYMessage(objCurentIterationDetail, valFiveTestResult, valSixTestResult, valSevenTestResult,
                                                    valEightTestResult, valNineTestResult, messageGoodCrc, revTestResult);
                                            }
                                            else
                                            {
                                                valFiveTestResult.UpdateTestDesc("Tester incorrectly respond " + messageGoodCrc.msgType.DeclaredName() + " to Accept message.");
                                                valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            valFiveTestResult.UpdateTestDesc("Accept respond message missing.");
                                            valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        break;
                                    }
                                    else if ((messageReceived.msgType == MsgType.CTRL_MSG_2 || messageReceived.msgType == MsgType.CTRL_MSG_21) && !messageReceived.IsTesterMsg)
                                    {
                                        BwaitPktrcvd = false;
                                        Status? acceptPrSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Snk);
                                        if (acceptPrSwapAsSnk.HasValue)
                                        {
                                            if (acceptPrSwapAsSnk.Value == Status.NO)
                                            {
                                                valFiveTestResult.UpdateTestDesc("UUT respond Reject to PR_Swap message.The VIF field Accept_PR_Swap_As_Snk is NO.");
                                                valFiveTestResult.UpdateTestResult(TestResult.Passed);
                                            }
                                            else
                                            {
                                                valFiveTestResult.UpdateTestDesc("UUT respond Reject to PR_Swap message.The VIF field Accept_PR_Swap_As_Snk is YES.");
                                                valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            valFiveTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} message.{2} field is missing in VIF", messageReceived.msgType.DeclaredName(), messageRef.msgType.DeclaredName(), USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Snk.DeclaredName()));
                                            valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        break;
                                    }
                                    else if (messageReceived.msgType == MsgType.CTRL_MSG_10 && !messageReceived.IsTesterMsg)
                                    {
                                        
                                        // CTRL_MSG_10 keeps the loop running. The result is marked
                                        // Passed for each tolerated wait, and it is overwritten
                                        // with Failed once iDelaycount exceeds nCtsWaitCount.
                                        BwaitPktrcvd = true;
                                        iDelaycount = iDelaycount + 1;
                                        valFiveTestResult.UpdateTestDesc("UUT respond Wait to PR_Swap message.");
                                        if (iDelaycount > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                            break;
                                        }
                                        valFiveTestResult.UpdateTestResult(TestResult.Passed);
                                        // Fetches the next occurrence, iTotalAMSFound +
                                        // iDelaycount - 1. The first wait therefore asks for
                                        // occurrence 3 (3 + 1 - 1), and the second asks for
                                        // occurrence 4.
                                        desAMS1 = m_ObjPD2Helper.GetDesiredAMS(tstrAMSQuery, true,
                                        iTotalAMSFound + iDelaycount - 1, AMSStatus.OPERATIONAL);
                                    }
                                    else
                                    {
                                        // Any other reply ends the loop and fails #5. The loop
                                        // does not break here; the cleared wait flag stops it at
                                        // the next condition test.
                                        BwaitPktrcvd = false;
                                        valFiveTestResult.UpdateTestDesc("UUT respond " + messageReceived.msgType.DeclaredName() + " to PR_Swap message.");
                                        if(messageReceived.msgType== MsgType.CTRL_MSG_21)
                                         valFiveTestResult.UpdateTestResult(TestResult.Passed);
                                        else 
                                        valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    // No message was found at the reply index, so #5 fails and the
                                    // loop ends.
                                    BwaitPktrcvd = false;
                                    valFiveTestResult.UpdateTestDesc("UUT not respond to PR_Swap message.");
                                    valFiveTestResult.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                // The initiating message was not a tester-sent CTRL_MSG_3, so #5
                                // is marked Invalid rather than Failed.
                                BwaitPktrcvd = false;
                                valFiveTestResult.UpdateTestDesc("Tester initiated message is missing");
                                valFiveTestResult.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            BwaitPktrcvd = false;
                            valFiveTestResult.UpdateTestDesc("Tester initiated message is missing");
                            valFiveTestResult.UpdateTestResult(TestResult.Invalid);
                        }
                       
                    }
                    else if (desAMS1 != null)
                    {
                        // A found sequence that did not match is replaced by re-querying with the
                        // loop counter it as the occurrence number.
                        desAMS1 = m_ObjPD2Helper.GetDesiredAMS(tstrAMSQuery, true,
                        it, AMSStatus.OPERATIONAL);
                    }
                    else
                    {
                        // With no sequence at all, the failure is recorded on the per-mode result
                        // itself rather than on #5, and the loop breaks.
                        BwaitPktrcvd = false;
                        revTestResult.UpdateTestResult(TestResult.Failed);
                        revTestResult.UpdateTestDesc("Kindly check the capture and Confirm the failure");
                        break;
                    }
                    it++;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every exit path, including exceptions, so the per-mode result always
                // receives #5 to #9. AddTestResult drops any result still marked Disabled.
                AddTestResult(revTestResult, valFiveTestResult);
                AddTestResult(revTestResult, valSixTestResult);
                AddTestResult(revTestResult, valSevenTestResult);
                AddTestResult(revTestResult, valEightTestResult);
                AddTestResult(revTestResult, valNineTestResult);
            }
        }

       
        /// <summary>
        /// Finds the tester's CTRL_MSG_5 that follows the tester's GoodCRC to the unit's
        /// acceptance, then hands it on for the unit-side checks. Any other outcome is charged to
        /// #5.
        /// </summary>
        private void ValidateSecTesterPS_RDYMessage(CurrentIterationDetails objCurrentIterationDetail, TestCaseHelper.PDTestResult valFiveTestResult,
            TestCaseHelper.PDTestResult valSixTestResult, TestCaseHelper.PDTestResult valSevenTestResult, TestCaseHelper.PDTestResult valEightTestResult,
            TestCaseHelper.PDTestResult valNineTestResult, PDMessage goodCRCPdMsg, TestCaseHelper.PDTestResult revTestResult)
        {
            // The second constructor argument is true here because a tester-sent message is
            // expected; the unit-side searches pass false.
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.CTRL_MSG_5, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
            // The search starts at the GoodCRC's global index, so the PS_RDY must come after that
            // acknowledgment in the capture.
            PDMessage psRdyPdMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetail.msgList, msgSeq, SOP_TYPE.SOP, null, goodCRCPdMsg.ActualGlobalIndex);
            if (psRdyPdMsg != null)
            {
                if (psRdyPdMsg.msgType == MsgType.CTRL_MSG_5 && psRdyPdMsg.IsTesterMsg)
                {

                    ValidateSecDUTPS_RDYMessage(objCurrentIterationDetail, valSixTestResult, valSevenTestResult, valEightTestResult, valNineTestResult, psRdyPdMsg, revTestResult);
                }
                else
                {
                    valFiveTestResult.UpdateTestDesc("Tester respond " + psRdyPdMsg.msgType.DeclaredName() + " message after received Accept.");
                    valFiveTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valFiveTestResult.UpdateTestDesc("Accept respond message missing.");
                valFiveTestResult.UpdateTestResult(TestResult.Failed);
            }
        }

        /// <summary>
        /// Grades #6 (Rp), #7 (VBUS at vSafe5V), #8 (tPSSourceOn) and #9 (through the
        /// source-capability helper) around the tester's PS_RDY in the second round.
        /// </summary>
        private void ValidateSecDUTPS_RDYMessage(CurrentIterationDetails objCurrentIterationDetails, TestCaseHelper.PDTestResult valSixTestResult,
            TestCaseHelper.PDTestResult valSevenTestResult, TestCaseHelper.PDTestResult valEightTestResult, TestCaseHelper.PDTestResult valNineTestResult,
            PDMessage psRdyPdMsg, TestCaseHelper.PDTestResult revTestResult)
        {
            int iStopValIndex = -1;
            bool bIsGoodCrcMsg = false;
            // Looks for the unit's GoodCRC to the tester's PS_RDY, with true passed here. If none
            // is found, only #6 is failed and #7 to #9 are left ungraded.
            PDMessage pdResponse = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, MsgType.CTRL_MSG_5, psRdyPdMsg.ActualGlobalIndex, true, out iStopValIndex, out bIsGoodCrcMsg);
            if (pdResponse != null)
            {
                // Inspects the message just before the tester's PS_RDY in the total list. A
                // LengthBase3 entry there is taken as proof of Rp and passes #6.
                PDMessage idlePdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist((psRdyPdMsg.ActualGlobalIndex) - 1);
                if (idlePdMsg != null && idlePdMsg.msgType == MsgType.LengthBase3)
                {
                    valSixTestResult.UpdateTestResult(TestResult.Passed);
                    valSixTestResult.UpdateTestDesc(string.Format("{0} asserts Rp at protocol index {1}.", OriginType.UUT.DeclaredName(), idlePdMsg.ActualGlobalIndex));
                }
                else if (idlePdMsg != null && idlePdMsg.fsmState_Previous == MsgTypeSec.ReceivedId && idlePdMsg.fsmState_Present == MsgTypeSec.ReceivedGoodcrc)
                {
                    idlePdMsg = GetRpValue(objCurrentIterationDetails, idlePdMsg.ActualGlobalIndex);
                    if (idlePdMsg != null && idlePdMsg.msgType == MsgType.LengthBase3)
                    {
                        valSixTestResult.UpdateTestResult(TestResult.Passed);
                        valSixTestResult.UpdateTestDesc(string.Format("{0} asserts Rp at protocol index {1}.", OriginType.UUT.DeclaredName(), idlePdMsg.ActualGlobalIndex));
                    }
                    else
                    {
                        ValidatedRp_using_CCline(valSixTestResult, objCurrentIterationDetails, psRdyPdMsg);
                    }

                }
                else
                {
                    // Neither case matched, so #6 is decided by averaging the active CC line just
                    // before the unit's own PS_RDY.
                    ValidatedRp_using_CCline(valSixTestResult, objCurrentIterationDetails, psRdyPdMsg);
                }
                ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.CTRL_MSG_5, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
                // Searches from one past the tester's PS_RDY for the unit's answering CTRL_MSG_5.
                PDMessage desMessage = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetails.msgList, msgSeq, SOP_TYPE.SOP, null, psRdyPdMsg.ActualGlobalIndex + 1);
                if (desMessage != null)
                {
                    if (desMessage.msgType == MsgType.CTRL_MSG_5 && !desMessage.IsTesterMsg)
                    {
                        // The interval runs from the start of the unit's GoodCRC to the end of the
                        // unit's PS_RDY. For example, a start at 2.100 s and an end at 2.350 s
                        // give 0.25 s.
                        double stValTime = pdResponse.dStartTime;
                        double spValTime = desMessage.dStopTime;
                        double interval = spValTime - stValTime;
                        double presVoltAvgMin = 0;
                        double presVoltAvgMax = 0;
                        // Looks for the VBUS tick tied to vSafe5V_Min, starting at the GoodCRC. -1
                        // means no tick was found.
                        long iTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, stValTime, 0.5, PDSpecLimits.vSafe5V_Min, true);
                        double stOff = stValTime;
                        if (iTick != -1)
                        {
                            // If no tick was found, stOff stays at the GoodCRC start and the 5 ms
                            // average below is taken from there.
                            stOff = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iTick);
                        }
                        double presVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, stOff, 0.005, out presVoltAvgMin, out presVoltAvgMax, true);
                        // #7 passes when the 5 ms VBUS average exceeds vSafe5V_Min. #8 is graded
                        // only in that case, so a low VBUS leaves tPSSourceOn ungraded.
                        if (presVoltAvg > PDSpecLimits.vSafe5V_Min)
                        {
                            valSevenTestResult.UpdateTestDesc("UUT respond PS_RDY message to Tester message.The present voltage is " + presVoltAvg.ToString("#0.####") + "V");
                            valSevenTestResult.UpdateTestResult(TestResult.Passed);
                            // Compares the seconds-based interval against tPSSourceOn_Min
                            // directly, with no unit conversion.
                            if (interval < PDSpecLimits.tPSSourceOn_Min)
                            {
                                valEightTestResult.UpdateTestDesc("UUT respond PS_RDY message to Tester message within tPSSourceOn_Min(390ms).The interval is " + interval.ToString("#0.####") + "s");
                                valEightTestResult.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                valEightTestResult.UpdateTestDesc("UUT respond PS_RDY message to Tester message,but not within tPSSourceOn_Min(390ms).The interval is " + interval.ToString("#0.####") + "s");
                                valEightTestResult.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            valSevenTestResult.UpdateTestDesc("UUT respond PS_RDY message to Tester message,but VBUS voltage not within vSafe5V(4.75V - 5.5V).The present voltage is " + presVoltAvg.ToString("#0.####") + "V");
                            valSevenTestResult.UpdateTestResult(TestResult.Failed);
                        }
                        // Called whether or not the voltage check passed, so #9 is graded whenever
                        // the unit's PS_RDY was found.
                        ValidateSecDUTSourceCapMessage(objCurrentIterationDetails.msgList, valNineTestResult, desMessage);
                    }
                    else
                    {
                        valSevenTestResult.UpdateTestDesc("UUT failed to respond PS_RDY to Tester PS_RDY message");
                        valSevenTestResult.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    valSevenTestResult.UpdateTestDesc("UUT failed to respond PS_RDY to Tester PS_RDY message");
                    valSevenTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valSixTestResult.UpdateTestDesc("UUT failed to send GoodCRC to PSRDY message");
                valSixTestResult.UpdateTestResult(TestResult.Failed);
            }
        }
        /// <summary>
        /// Grades #9. It times the unit's first DATA_MSG_1 after its PS_RDY, measured from the
        /// start of the GoodCRC to that PS_RDY.
        /// </summary>
        private void ValidateSecDUTSourceCapMessage(List<PDMessage> pdMsgCollec, TestCaseHelper.PDTestResult valNineTestResult, PDMessage dutPsRdyPdMsg)
        {
            int iStopValIndex = -1;
            bool bIsGoodCrcMsg = false;
            // Passes false where the tester-PS_RDY lookup passed true. Without this GoodCRC, #9 is
            // marked Invalid rather than Failed.
            PDMessage pdResponse = PDStateMachine.VerifyGoodCRCresponse(pdMsgCollec, MsgType.CTRL_MSG_5, dutPsRdyPdMsg.ActualGlobalIndex, false, out iStopValIndex, out bIsGoodCrcMsg);
            if (pdResponse != null)
            {
                ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.DATA_MSG_1, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
                // The DATA_MSG_1 search starts at the unit's PS_RDY index and takes the first
                // unit-side match.
                PDMessage desMessage = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgCollec, msgSeq, SOP_TYPE.SOP, null, dutPsRdyPdMsg.ActualGlobalIndex);
                if (desMessage != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "tFirstSourceCap reference time" + desMessage.dStartTime.ToString() + " , " + desMessage.dStopTime.ToString(), DebLogIdentifier.Deflt);
                    if (desMessage.msgType == MsgType.DATA_MSG_1 && !desMessage.IsTesterMsg)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("SRC.9#9 dVbusUpTime time:{0}", pdResponse.dStartTime), DebLogIdentifier.Deflt);

                        // Both start times are in the capture's time base. For example, a GoodCRC
                        // starting at 3.000 s and a DATA_MSG_1 starting at 3.180 s give 0.18.
                        double timeVal = desMessage.dStartTime - pdResponse.dStartTime;
                        // ValidateTimeDiff receives 20 as the lower bound and tFirstSourceCap_Max
                        // multiplied by 1000 as the upper bound, and sets the verdict on #9.
                        m_ObjPD2Helper.ValidateTimeDiff(valNineTestResult, 20, PDSpecLimits.tFirstSourceCap_Max * 1000, timeVal);
                    }
                    else
                    {
                        valNineTestResult.UpdateTestDesc("UUT failed to initiate Source_Cap message");
                        valNineTestResult.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    valNineTestResult.UpdateTestDesc("UUT failed to initiate Source_Cap message");
                    valNineTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valNineTestResult.UpdateTestDesc(string.Format("Tester failed to respond GoodCRC message for UUT {0} message", dutPsRdyPdMsg.msgType.DeclaredName()));
                valNineTestResult.UpdateTestResult(TestResult.Invalid);
            }
        }

        /// <summary>
        /// Grades the reply to the first swap request (#1) and, through ValidateUUTPS_RDYMessage,
        /// the vSafe0V, tPSSourceOff and contract checks (#2 to #4). Its return value gates the
        /// second round.
        /// </summary>
        private bool ValidatePR_SwapNew(CurrentIterationDetails objCurrentIterationDetail, TestCaseHelper.PDTestResult revTestResult, PD_Spec_Revision specRev, int stAMSIndex, int spAMSIndex)
        {
            // The return value. It is true only when the unit replied CTRL_MSG_1 and its VIF port
            // type is Provider_Consumer, Consumer_Provider or DRP. The Accept_PR_Swap_As_Src value
            // does not affect it.
            bool isGoodCrcMsg = false;
            TestCaseHelper.PDTestResult valOneTestResult = new TestCaseHelper.PDTestResult("PR_Swap response check", "TEST.PD.PROT.SRC.9#1");
            TestCaseHelper.PDTestResult valTwoTestResult = new TestCaseHelper.PDTestResult("UUT PS_RDY vSafe0V check", "TEST.PD.PROT.SRC.9#2");
            TestCaseHelper.PDTestResult valThreeTestResult = new TestCaseHelper.PDTestResult("tPSSourceOff timer check", "TEST.PD.PROT.SRC.9#3");
            TestCaseHelper.PDTestResult valFourTestResult = new TestCaseHelper.PDTestResult("PD contract check", "TEST.PD.PROT.SRC.9#4");
            try
            {
                int iDelaycount = 0;
                bool BwaitPktrcvd = true;
                int it = 0;
                // The first matching swap sequence is wanted; the second round asks for the third.
                int iTotalAMSFound = 1;
                GetDesiredAMS_Param tstrAMSQuery = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Source_Capability, SOP_TYPE.SOP, false, false, false);
                int iAMSStartSearchIndex = stAMSIndex, iAMSEndSearchIndex = spAMSIndex;
                AtomicMessageSequence desAMS1 = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, iTotalAMSFound, objCurrentIterationDetail, out iAMSStartSearchIndex, out iAMSEndSearchIndex, AMSName.PR_Swap);

                // Same bounds as in the second round. Each CTRL_MSG_10 raises iDelaycount, and
                // exceeding nCtsWaitCount fails #1 and breaks.
                while (it < PDSpecLimits.nCtsWaitCount + 5 && BwaitPktrcvd && (iDelaycount <= PDSpecLimits.nCtsWaitCount))
                {
                    // After a wait, the next sequence is fetched with iDelaycount as the
                    // occurrence number: 1 after the first wait, 2 after the second.
                    if (BwaitPktrcvd && iDelaycount != 0)
                    {
                        desAMS1 = m_ObjPD2Helper.GetDesiredAMS(tstrAMSQuery, true,
                        iDelaycount, AMSStatus.OPERATIONAL);
                    }
                    if ((desAMS1 != null) && (desAMS1.m_AMSName == AMSName.Source_Capability) && desAMS1.BIsTesterInit == true)
                    {
                        int initatorInd = desAMS1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage messageRef = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(initatorInd);
                        if (messageRef != null)
                        {
                            if (messageRef.msgType == MsgType.CTRL_MSG_3 && messageRef.IsTesterMsg)
                            {
                                int expectedResponseInd = desAMS1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage messageReceived = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expectedResponseInd);
                                if (messageReceived != null)
                                {
                                    if (messageReceived.msgType == MsgType.CTRL_MSG_1 && !messageReceived.IsTesterMsg)
                                    {
                                        BwaitPktrcvd = false;
                                        // Port type is checked before the acceptance field. A
                                        // Provider_Only or missing port type fails #1 even when
                                        // the unit accepted.
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Port_Type);
                                        if (portType.HasValue)
                                        {
                                            if (portType.Value == USBPDDeviceType.Provider_Consumer || portType.Value == USBPDDeviceType.Consumer_Provider || portType.Value == USBPDDeviceType.DRP)
                                            {
                                                // Set before the VIF acceptance field is read, so a
                                                // missing or NO Accept_PR_Swap_As_Src still lets the
                                                // second round run.
                                                isGoodCrcMsg = true;
                                                Status? acceptPrSwapAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src);
                                                if (acceptPrSwapAsSrc.HasValue)
                                                {
                                                    if (acceptPrSwapAsSrc.Value == Status.YES)
                                                    {
                                                        valOneTestResult.UpdateTestResult(TestResult.Passed);
                                                    }
                                                    else
                                                    {
                                                        valOneTestResult.UpdateTestResult(TestResult.Failed);
                                                    }
                                                    // The description is written after the verdict and
                                                    // names the port type, the field value and the
                                                    // reply's protocol index.
                                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to {2} message.The VIF field PD_Port_Type is {3}.The VIF field {4} is {5} at protocol index {6}.", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                        messageRef.msgType.DeclaredName(), portType?.DeclaredName(),
                                                        USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), acceptPrSwapAsSrc?.DeclaredName(), messageReceived.ActualGlobalIndex));
                                                }
                                                else
                                                {
                                                    valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to {2} message.{3} field is missing in VIF at protocol index {4}.", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                        messageRef.msgType.DeclaredName(), USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), messageReceived.ActualGlobalIndex));
                                                    valOneTestResult.UpdateTestResult(TestResult.Failed);
                                                }
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to {2} message at protocol index {3}.The VIF field PD_Port_Type is {4}", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                    messageRef.msgType.DeclaredName(), messageReceived.ActualGlobalIndex, portType?.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("UUT responded with {0} message to {1} message at protocol index {2}.{3} field is missing in VIF", messageReceived.msgType.DeclaredName(),
                                                messageRef.msgType.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Port_Type.DeclaredName()));
                                            valOneTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        // The tester's GoodCRC to the acceptance must be a
                                        // tester-sent CTRL_MSG_0 for #2 to #4 to be graded.
                                        // Otherwise #2 is marked Invalid and #3 and #4 stay
                                        // ungraded.
                                        int goodCRCIndex = desAMS1.ExpAMS.AmsElement[1].GoodCRCInd;
                                        PDMessage messageGoodCrc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(goodCRCIndex);
                                        if (messageGoodCrc != null)
                                        {
                                            if (messageGoodCrc.msgType == MsgType.CTRL_MSG_0 && messageGoodCrc.IsTesterMsg)
                                            {
                                                ValidateUUTPS_RDYMessage(objCurrentIterationDetail.msgList, valTwoTestResult, valThreeTestResult, valFourTestResult, messageGoodCrc, revTestResult);
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestDesc("Tester initiated message is missing");
                                                valTwoTestResult.UpdateTestResult(TestResult.Invalid);
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestDesc("Tester initiated message is missing");
                                            valTwoTestResult.UpdateTestResult(TestResult.Invalid);
                                        }
                                    }
                                    else if (messageReceived.msgType == MsgType.CTRL_MSG_2 && !messageReceived.IsTesterMsg)
                                    {
                                        BwaitPktrcvd = false;
                                        isGoodCrcMsg = false;
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Port_Type);
                                        if (portType.HasValue && portType.Value == USBPDDeviceType.Provider_Only)
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field PD_Port_Type is set to Provider Only.", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                               MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex));
                                            valOneTestResult.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            Status? acceptPrSwapAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src);
                                            if (acceptPrSwapAsSrc.HasValue && acceptPrSwapAsSrc.Value == Status.NO)
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("UUT responded with {0} to {1} message at protocol index {2}.The VIF field {3} value is {4}", messageReceived.msgType.DeclaredName(),
                                                   MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), acceptPrSwapAsSrc.Value.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Passed);
                                            }
                                            else if (acceptPrSwapAsSrc.HasValue && acceptPrSwapAsSrc.Value == Status.YES)
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field {4} value is {5}", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                    MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), acceptPrSwapAsSrc.Value.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field {4} is missing", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                  MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Port_Type.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        break;
                                    }
                                    else if (messageReceived.msgType == MsgType.CTRL_MSG_21 && !messageReceived.IsTesterMsg)
                                    {
                                        BwaitPktrcvd = false;
                                        isGoodCrcMsg = false;
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Port_Type);
                                        if (portType.HasValue && portType.Value == USBPDDeviceType.Provider_Only)
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("UUT responded with {0} to PR_Swap message at protocol index {1}.The VIF field {2} value is Provider Only", messageReceived.msgType.DeclaredName(), messageReceived.ActualGlobalIndex,
                                               USB_PD_Module_C2_Enums.VIF_Port_Type.DeclaredName()));
                                            valOneTestResult.UpdateTestResult(TestResult.Passed);
                                            if (specRev == PD_Spec_Revision.Version_2_0)
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        else
                                        {
                                            Status? acceptPrSwapAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src);
                                            if (acceptPrSwapAsSrc.HasValue && acceptPrSwapAsSrc.Value == Status.NO)
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field {4} value is {5}", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                    MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), acceptPrSwapAsSrc.Value.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Passed);
                                            }
                                            else if (acceptPrSwapAsSrc.HasValue && acceptPrSwapAsSrc.Value == Status.YES)
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field {4} value is {5}", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                    MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Accept_PR_Swap_As_Src.DeclaredName(), acceptPrSwapAsSrc.Value.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.The VIF field {4} is missing", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(),
                                                   MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex, USB_PD_Module_C2_Enums.VIF_Port_Type.DeclaredName()));
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            }
                                            if (specRev == PD_Spec_Revision.Version_2_0)
                                                valOneTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        break;
                                    }
                                    else if (messageReceived.msgType == MsgType.CTRL_MSG_10 && !messageReceived.IsTesterMsg)
                                    {
                                        // A wait does not end the loop. #1 is marked Passed for
                                        // each tolerated wait, and the verdict becomes Failed once
                                        // the count passes nCtsWaitCount.
                                        BwaitPktrcvd = true;
                                        isGoodCrcMsg = false;
                                        iDelaycount = iDelaycount + 1;
                                        valOneTestResult.UpdateTestDesc(string.Format("{0} responded with {1} to {2} message at protocol index {3}.", OriginType.UUT.DeclaredName(), messageReceived.msgType.DeclaredName(), MsgType.CTRL_MSG_3.DeclaredName(), messageReceived.ActualGlobalIndex));
                                        if (iDelaycount > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Failed);
                                            break;
                                        }
                                        valOneTestResult.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        // Any other unit reply fails #1 and stops the loop through
                                        // the cleared wait flag.
                                        BwaitPktrcvd = false;
                                        isGoodCrcMsg = false;
                                        valOneTestResult.UpdateTestDesc("UUT failed to respond PR_Swap message");
                                        valOneTestResult.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    BwaitPktrcvd = false;
                                    isGoodCrcMsg = false;
                                    valOneTestResult.UpdateTestDesc("UUT failed to respond PR_Swap message");
                                    valOneTestResult.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                BwaitPktrcvd = false;
                                isGoodCrcMsg = false;
                                valOneTestResult.UpdateTestDesc("Tester initiated message is missing");
                                valOneTestResult.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            // The initiator index did not resolve to a message, so the per-mode
                            // result itself is marked Invalid.
                            BwaitPktrcvd = false;
                            isGoodCrcMsg = false;
                            revTestResult.UpdateTestDesc("Tester initiated message is missing");
                            revTestResult.UpdateTestResult(TestResult.Invalid);
                        }
                    }
                    else if (desAMS1 != null)
                    {
                        // A found sequence that did not match is replaced by re-querying with
                        // iDelaycount as the occurrence, which is 0 before any wait.
                        desAMS1 = m_ObjPD2Helper.GetDesiredAMS(tstrAMSQuery, true,
                        iDelaycount, AMSStatus.OPERATIONAL);
                    }
                    else
                    {
                        BwaitPktrcvd = false;
                        isGoodCrcMsg = false;
                        // With no sequence found and the tester in SRC or Dual role, the per-mode
                        // result is graded with ValidateRpPackets instead of being marked Invalid.
                        if (objBringUp.PowerRole == TesterPowerRole.SRC || objBringUp.PowerRole == TesterPowerRole.Dual)
                        {
                            PDModeDetails _RevDetails = null;
                            // TryGetValue leaves _RevDetails null when no PD_2_0_Version_1 entry
                            // exists, and that null is passed on unchanged.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue((int)SupportedPDMode.PD_2_0_Version_1, out _RevDetails);
                            m_ObjPD2Helper.ValidateRpPackets(_RevDetails, revTestResult);
                        }
                        else
                        {
                            revTestResult.UpdateTestDesc("Tester initiated message is missing");
                            revTestResult.UpdateTestResult(TestResult.Invalid);
                        }

                    }
                    it++;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every exit, so #1 to #4 reach the per-mode result even after an
                // exception; entries still marked Disabled are dropped.
                AddTestResult(revTestResult, valOneTestResult);
                AddTestResult(revTestResult, valTwoTestResult);
                AddTestResult(revTestResult, valThreeTestResult);
                AddTestResult(revTestResult, valFourTestResult);
            }
            return isGoodCrcMsg;
        }


        /// <summary>
        /// Grades #2 (VBUS fell to vSafe0V) and a first #3 verdict from the unit's PS_RDY after the
        /// tester's GoodCRC. It then calls the tester-side helper, which writes #3 again and grades
        /// #4.
        /// </summary>
        private void ValidateUUTPS_RDYMessage(List<PDMessage> pdMsgCollec, TestCaseHelper.PDTestResult valTwoTestResult, TestCaseHelper.PDTestResult valThreeTestResult,
            TestCaseHelper.PDTestResult valFourTestResult, PDMessage goodCRCPdMsg, TestCaseHelper.PDTestResult revTestResult)
        {
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.CTRL_MSG_5, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
            // The unit's PS_RDY is searched for from the tester GoodCRC's global index onward.
            PDMessage psRdyPDMesg = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgCollec, msgSeq, SOP_TYPE.SOP, null, goodCRCPdMsg.ActualGlobalIndex);
            if (psRdyPDMesg != null)
            {
                if (psRdyPDMesg.msgType == MsgType.CTRL_MSG_5 && !psRdyPDMesg.IsTesterMsg)
                {
                    // The interval runs from the end of the GoodCRC to the start of the unit's
                    // PS_RDY. For example, 1.200 s and 1.650 s give 0.45 s.
                    double stValTime = goodCRCPdMsg.dStopTime;
                    double spValTime = psRdyPDMesg.dStartTime;
                    double interval = spValTime - stValTime;
                    double presVoltAvgMin = 0;
                    double presVoltAvgMax = 0;
                    // Same tick search as the vSafe5V one, but against vSafe0V_Max and with false
                    // as the last argument. If nothing is found, the average starts at the GoodCRC
                    // end.
                    long iTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, stValTime, 0.5, PDSpecLimits.vSafe0V_Max, false);
                    double stOff = stValTime;
                    if (iTick != -1)
                    {
                        stOff = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iTick);
                    }
                    double presVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, stOff, 0.005, out presVoltAvgMin, out presVoltAvgMax, true);
                    // Uses the window's minimum, not its average. One sample under vSafe0V_Max
                    // within the 5 ms window therefore passes #2.
                    if (presVoltAvgMin < PDSpecLimits.vSafe0V_Max)
                    {
                        valTwoTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to {2} after VBUS voltage to vSafe0V(0V - 0.8V).The present voltage is {3}V at protocol index {4}.", OriginType.UUT.DeclaredName(), psRdyPDMesg.msgType.DeclaredName(), MsgType.CTRL_MSG_3.DeclaredName(), presVoltAvgMin.ToString("#0.####"), psRdyPDMesg.ActualGlobalIndex));
                        valTwoTestResult.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        valTwoTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to {2},but VBUS voltage not within vSafe0V(0V - 0.8V).The present voltage is {3}V at protocol index {4}.", OriginType.UUT.DeclaredName(), psRdyPDMesg.msgType.DeclaredName(), MsgType.CTRL_MSG_3.DeclaredName(), presVoltAvgMin.ToString("#0.####"), psRdyPDMesg.ActualGlobalIndex));
                        valTwoTestResult.UpdateTestResult(TestResult.Failed);
                    }
                    // Seconds-based limit shown to the user as 750 ms. The 0.45 s example above
                    // passes, while 0.80 s would fail.
                    double prSwapAcceptToPSOffTime = 0.75;
                    if (interval < prSwapAcceptToPSOffTime)
                    {
                        valThreeTestResult.UpdateTestDesc(string.Format("{0} responded with {1} within tPSSourceOff_Min({2}ms) time.The present interval is {3}s at protocol index {4}.", OriginType.UUT.DeclaredName(), psRdyPDMesg.msgType.DeclaredName(), 750, interval.ToString("#0.####"), psRdyPDMesg.ActualGlobalIndex));
                        valThreeTestResult.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        valThreeTestResult.UpdateTestDesc(string.Format("{0} responded with {1} not within tPSSourceOff_Min({2}ms) time.The present interval is {3}s at protocol index {4}.", OriginType.UUT.DeclaredName(), psRdyPDMesg.msgType.DeclaredName(), 750, interval.ToString("#0.####"), psRdyPDMesg.ActualGlobalIndex));
                        valThreeTestResult.UpdateTestResult(TestResult.Failed);
                    }
                    // The start time, end time, interval and voltage variables are passed by
                    // reference. The tester-side check overwrites them with its own window, and
                    // the values are not read again here.
                    ValidateTesterPS_RDYMessage(pdMsgCollec, valThreeTestResult, valFourTestResult, psRdyPDMesg, ref stValTime, ref spValTime, ref interval, ref presVoltAvgMin, ref presVoltAvgMax, ref presVoltAvg, revTestResult);
                }
                else
                {
                    valTwoTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} message after {2} message.", OriginType.UUT.DeclaredName(), MsgType.CTRL_MSG_5.DeclaredName(), MsgType.CTRL_MSG_1.DeclaredName()));
                    valTwoTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valTwoTestResult.UpdateTestDesc("UUT failed to send PS_RDY message after Accept message");
                valTwoTestResult.UpdateTestResult(TestResult.Failed);
            }
        }

        /// <summary>
        /// Checks that the tester answered the unit's PS_RDY with its own CTRL_MSG_5 while VBUS was
        /// back at vSafe5V. It writes a further verdict into #3 and then grades #4.
        /// </summary>
        private void ValidateTesterPS_RDYMessage(List<PDMessage> pdMsgCollec, TestCaseHelper.PDTestResult valThreeTestResult, TestCaseHelper.PDTestResult valFourTestResult,
            PDMessage psRdyPdMsg, ref double stTime, ref double spTime, ref double interval, ref double presVoltAvgMin, ref double presVoltAvgMax, ref double presVoltAvg, TestCaseHelper.PDTestResult revTestResult)
        {
            // This is the only ValidateMsgSeq here built with a nonzero fifth argument, the unit
            // PS_RDY index. The next call searches from msgSeq.iPktIndex plus one.
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.CTRL_MSG_5, false, 0, SOP_TYPE.SOP, psRdyPdMsg.ActualGlobalIndex, MsgTypeSec.WaitingForPrSwap_AsSrc);
            PDMessage pdMessage;
            int iGlScreenInd;
            pdMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgCollec, msgSeq.iPktIndex + 1, msgSeq, out iGlScreenInd);
            if (pdMessage != null)
            {
                if (pdMessage.msgType == MsgType.CTRL_MSG_5 && pdMessage.IsTesterMsg)
                {
                    int iStopValIndex = -1;
                    bool bIsGoodCrcMsg = false;
                    // The GoodCRC sought here acknowledges the unit's PS_RDY. The timing window
                    // runs from its end to the tester PS_RDY's start.
                    PDMessage pdResponse = PDStateMachine.VerifyGoodCRCresponse(pdMsgCollec, MsgType.CTRL_MSG_5, psRdyPdMsg.ActualGlobalIndex, false, out iStopValIndex, out bIsGoodCrcMsg);
                    if (pdResponse != null)
                    {
                        stTime = pdResponse.dStopTime;
                        spTime = pdMessage.dStartTime;
                        interval = spTime - stTime;
                        presVoltAvgMin = 0;
                        presVoltAvgMax = 0;
                        // VBUS is averaged over the whole window: it starts at stTime and its
                        // length is interval, unlike the fixed 5 ms windows elsewhere.
                        presVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, stTime, interval, out presVoltAvgMin, out presVoltAvgMax, true);
                        // The window's maximum must exceed vSafe5V_Min. Only then does the
                        // interval decide #3 against tNewSrc_Max, with both values in seconds.
                        if (presVoltAvgMax > PDSpecLimits.vSafe5V_Min)
                        {
                            if (interval < PDSpecLimits.tNewSrc_Max)
                            {
                                valThreeTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to UUT message within tNewSrc_Max({2}ms).The interval is {3}s at protocol index {4}.", OriginType.Tester.DeclaredName(), pdMessage.msgType.DeclaredName(), 275, interval.ToString("#0.####"), pdMessage.ActualGlobalIndex));
                                valThreeTestResult.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                valThreeTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to UUT message at protocol index {2},but not within tNewSrc_Max({3}ms).The interval is {4}s", OriginType.Tester.DeclaredName(), pdMessage.msgType.DeclaredName(), pdMessage.ActualGlobalIndex, 275, interval.ToString("#0.####")));
                                valThreeTestResult.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            valThreeTestResult.UpdateTestDesc(string.Format("{0} responded with {1} message to UUT message at protocol index {2},but VBUS voltage not within vSafe5V(4.75V - 5.5V).The present voltage is {3}V", OriginType.Tester.DeclaredName(), pdMessage.msgType.DeclaredName(), pdMessage.ActualGlobalIndex, presVoltAvgMax.ToString("#0.####")));
                            valThreeTestResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        valThreeTestResult.UpdateTestDesc("Tester initiated message is missing");
                        valThreeTestResult.UpdateTestResult(TestResult.Invalid);
                    }
                    // Runs whenever the tester PS_RDY was found, even if its GoodCRC was missing
                    // and #3 was marked Invalid.
                    ValidateTesterSourceCapMessage(pdMsgCollec, valFourTestResult, pdMessage, revTestResult);

                }
                else
                {
                    valThreeTestResult.UpdateTestDesc(string.Format("{0} failed to respond {1} {2} message", OriginType.Tester.DeclaredName(), OriginType.UUT.DeclaredName(), MsgType.CTRL_MSG_5.DeclaredName()));
                    valThreeTestResult.UpdateTestResult(TestResult.Invalid);
                }

            }
            else
            {
                valThreeTestResult.UpdateTestDesc("Tester initiated message is missing");
                valThreeTestResult.UpdateTestResult(TestResult.Invalid);
            }
        }
        /// <summary>
        /// Grades #4: the tester's DATA_MSG_1 after its PS_RDY must be answered by a unit
        /// DATA_MSG_2. That reply's index is stored in secPrSwapStIndex.
        /// </summary>
        private void ValidateTesterSourceCapMessage(List<PDMessage> pdMsgCollec, TestCaseHelper.PDTestResult valFourTestResult, PDMessage tstrPsRdyPdMsg, TestCaseHelper.PDTestResult revTestResult)
        {
            ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.DATA_MSG_1, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
            PDMessage testerSrcCap = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgCollec, msgSeq, SOP_TYPE.SOP, null, tstrPsRdyPdMsg.ActualGlobalIndex);
            if (testerSrcCap != null)
            {
                if (testerSrcCap.msgType == MsgType.DATA_MSG_1 && testerSrcCap.IsTesterMsg)
                {
                    // The second search starts at the tester's DATA_MSG_1 index and takes the
                    // first matching unit message after it.
                    msgSeq = new ValidateMsgSeq(MsgType.DATA_MSG_2, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
                    PDMessage psCapPdMessage = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgCollec, msgSeq, SOP_TYPE.SOP, null, testerSrcCap.ActualGlobalIndex);
                    if (psCapPdMessage != null)
                    {
                        if (psCapPdMessage.msgType == MsgType.DATA_MSG_2 && !psCapPdMessage.IsTesterMsg)
                        {
                            secPrSwapStIndex = psCapPdMessage.ActualGlobalIndex;
                            valFourTestResult.UpdateTestDesc(string.Format("UUT responded with {0} to {1} message at protocol index {2}.", psCapPdMessage.msgType.DeclaredName(), MsgType.DATA_MSG_1.DeclaredName(), psCapPdMessage.ActualGlobalIndex));
                            valFourTestResult.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            valFourTestResult.UpdateTestDesc("UUT not respond to Source_Cap message.");
                            valFourTestResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        valFourTestResult.UpdateTestDesc("UUT not respond to Source_Cap message.");
                        valFourTestResult.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    valFourTestResult.UpdateTestDesc("Tester initiated message is missing");
                    valFourTestResult.UpdateTestResult(TestResult.Invalid);
                }
            }
            else
            {
                valFourTestResult.UpdateTestDesc("Tester initiated message is missing");
                valFourTestResult.UpdateTestResult(TestResult.Invalid);
            }
        }
        /// <summary>
        /// Adds valTestResult to baseTestResult unless either is null or the result is still marked
        /// Disabled. Errors are logged, not thrown.
        /// </summary>
        private void AddTestResult(TestCaseHelper.PDTestResult baseTestResult, TestCaseHelper.PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.Disabled)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommandError, "AddTestResult()" + ex, DebLogIdentifier.Deflt);
            }
        }
        /// <summary>
        /// Decides #6 from the CC-line voltage. It averages the active line over 1 ms ending at
        /// startTime and passes when the average lies within vRd_Default_Min and vRd_3A5V_Max, both
        /// bounds inclusive.
        /// </summary>
        private void ValidateAssertionSix(TestCaseHelper.PDTestResult valTestResult, double startTime)
        {
            try
            {
                double min = 0;
                double max = 0;
                // Moves the start back 1 ms so the 0.001 window ends at the given time. For
                // example, 4.2000 s becomes 4.1990 s to 4.2000 s.
                startTime -= 0.001;
                // An active CC line of 1 selects Channel2; any other value selects Channel1.
                LSADC_Channel channelID = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive() == 1 ? LSADC_Channel.Channel2 : LSADC_Channel.Channel1;
                var average = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channelID, startTime, 0.001, out min, out max, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("SRC.9 #6: Obtained voltage:{0},Limit:min {1}V and max{2}V and Active CC line:{3}", average, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max, channelID.DeclaredName()), DebLogIdentifier.Deflt);
                if (average >= PDSpecLimits.vRd_Default_Min && average <= PDSpecLimits.vRd_3A5V_Max)
                {
                    valTestResult.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Failed);
                }
                valTestResult.UpdateTestDesc(string.Format("{0} Rp asserted voltage is: {1}V , limit :min ={2}V and max ={3}V.", OriginType.UUT.DeclaredName(), average, PDSpecLimits.vRd_Default_Min, PDSpecLimits.vRd_3A5V_Max));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommandError, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Deflt);
            }
        }
        /// <summary>
        /// Scans forward from the message after stIndex, up to iSpMsgList exclusive. It returns the
        /// first LengthBase3 message, or the first one whose state moved from ReceivedId to
        /// ReceivedGoodcrc, whichever comes first. It stops with null at a DATA_MSG_1 or at the
        /// range end.
        /// </summary>
        private PDMessage GetRpValue(CurrentIterationDetails objCurrentIterationDetails, int stIndex)
        {
            PDMessage idlePdMsg = null;
            try
            {
                // stIndex is a global index but is used directly as a position in msgList, so the
                // list must be indexed the same way.
                for (int i = stIndex + 1; i < objCurrentIterationDetails.iSpMsgList; i++)
                {
                    if (objCurrentIterationDetails.msgList[i].msgType == MsgType.LengthBase3)
                    {
                        idlePdMsg = objCurrentIterationDetails.msgList[i];
                        break;
                    }
                    // A hit on this state pair is returned as is. The caller then sees a message
                    // that is not LengthBase3 and falls back to the CC-line check.
                    if (objCurrentIterationDetails.msgList[i].fsmState_Previous == MsgTypeSec.ReceivedId && objCurrentIterationDetails.msgList[i].fsmState_Present == MsgTypeSec.ReceivedGoodcrc)
                    {
                        idlePdMsg = objCurrentIterationDetails.msgList[i];
                        break;
                    }
                    if (objCurrentIterationDetails.msgList[i].msgType == MsgType.DATA_MSG_1)
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return idlePdMsg;
        }
        /// <summary>
        /// Finds the unit's PS_RDY after the tester's PS_RDY and measures Rp on the CC line in the
        /// 1 ms before it starts. Without that PS_RDY, #6 fails.
        /// </summary>
        private void ValidatedRp_using_CCline(TestCaseHelper.PDTestResult valSixTestResult, CurrentIterationDetails objCurrentIterationDetails, PDMessage psRdyPdMsg)
        {
            try
            {
                ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.CTRL_MSG_5, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.WaitingForPrSwap_AsSrc);
                PDMessage glPsRdyRes = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationDetails.msgList, msgSeq, SOP_TYPE.SOP, null, psRdyPdMsg.ActualGlobalIndex + 1);
                if (glPsRdyRes != null)
                {
                    ValidateAssertionSix(valSixTestResult, glPsRdyRes.dStartTime);
                }
                else
                {
                    valSixTestResult.UpdateTestResult(TestResult.Failed);
                    valSixTestResult.UpdateTestDesc("UUT failed to assert Rp");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

       
    }
}
