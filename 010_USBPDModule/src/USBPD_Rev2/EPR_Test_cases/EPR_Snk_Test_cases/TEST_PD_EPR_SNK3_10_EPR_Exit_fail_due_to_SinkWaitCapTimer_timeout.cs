using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// Works entirely through base class members such as m_ObjPD2Helper, m_ObjConfHelp,
    /// objEPRSnkHelper and objBringUp, which hold the capture and helper state every method here
    /// reads or updates.
    /// </summary>
    internal class TEST_PD_EPR_SNK3_10_EPR_Exit_fail_due_to_SinkWaitCapTimer_timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Passes the test details and helpers to the base class unchanged; the constructor body
        /// only sets the supported mode and the firmware flag.
        /// </summary>
        public TEST_PD_EPR_SNK3_10_EPR_Exit_fail_due_to_SinkWaitCapTimer_timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // All PD modes are declared supported, so the per-mode loop in Validate covers every
            // entry in the supported modes details.
            m_SupportedPDVersion = SupportedPDMode.AllPDModes;
            // Copies the host's current test firmware implementation flag at construction time, so
            // a later change on the host is not seen by this object.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Setting supported PD version
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public override bool PreConfigure()
        {
            // Stays false unless the VIF check passes and base.PreConfigure returns true, so a
            // missing EPR field or a caught exception both make PreConfigure report false.
            bool _status = false;
            try
            {
                // The boolean returned by the VIF EPR check alone decides whether base
                // preconfiguration runs at all.
                bool _isphyExist = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (_isphyExist)
                {
                    _status = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return _status;
        }

        public override bool Configure()
        {
            // True only when the user answers Yes and no exception is thrown before the end of the
            // try block.
            bool _status = false;
            try
            {
                // The prompt text lists the voltage transitions the EPR sink helper reports as
                // possible, and the user's answer to it decides whether configuration continues.
                string _message = objEPRSnkHelper.PossibleVoltageTransitions(true, true);

                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, _message))
                {
                    _status = true;
                    // On Yes, the bring-up used for configuration is a PDM hard reset.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.PDMHardReset;
                    // This flag stays true only while the message group is built and
                    // base.Configure runs; the finally block clears it on every path, including
                    // the No branch and exceptions.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // Two test conditions are expected, matching the CCStates_Locked and
                    // CCStates_Connected groups filled in Validate.
                    m_ObjPD2Helper.TestConditionCount = 2;
                    // Add PD test case message to message group sent after PD connect message during
                    // configure sequence.
                    ConstructAfterPDCMessageGroup();
                    // Runs after the after-PDC group has been filled; its return value is not
                    // used, so _status stays true once the user agrees unless an exception is
                    // thrown.
                    base.Configure();
                }
                else
                {
                    // Answering No fails the test with a prompt to rerun, and Configure returns
                    // false.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                // An exception in the prompt or in configuration reports false even if the user
                // already agreed.
                _status = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return _status;
        }

        ///<inheritdoc/>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Never set to false, so the method returns true even when an exception is caught;
            // failures then show only in the debug log.
            bool _status = true;
            try
            {
                // Tester communication is switched off before the PD-mode message is built.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // The message is built for SOP; the other constructor flags are passed as shown.
                BeltaRex.FwMsgCfg _objPDMsg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_TYPE_SOP, true);
                // The EPR test flag for this test case is computed here and passed to SetPDMMode,
                // whose data buffer is read on the following line.
                var _IsTestEnabled = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum, false);
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, _IsTestEnabled);
                // AddRange appends the controller's current data buffer to the message's header
                // and payload list.
                _objPDMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Transmit and receive-expect timers are both 50, in the units FwMsgCfg uses.
                _objPDMsg.TxTimer = 50;
                _objPDMsg.RxExpTimer = 50;
                // Queued into the after-PD-connect group ahead of the test-init command added
                // below.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(_objPDMsg);
                // SetTestId combines test ID 33 with this test case's enum; the result goes into a
                // test-init command that also carries the captive-cable flag.
                var TestID = m_ObjPD2Helper.SetTestId(33, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestID, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return _status;
        }

        /// <summary>
        /// Validating EPR Mode Enter steps
        /// </summary>
        /// <param name="iStAMS">AMS Start protocol Index</param>
        /// <param name="iSpAMS">AMS Stop protocol Index</param>
        /// <param name="objtestCase_Check2">Test Case 2</param>
        public bool EPR_Mode_Enter(List<KeyValuePair<int, PDModeDetails>> val, List<AtomicMessageSequence> GetAMSList_PortA, List<PDMessage> msgList, int i,
        TestCaseHelper.PDTestResult objtestCase_Check2, AtomicMessageSequence currentAMS,
        int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            // Starts true, so only the null-AMS and wrong-message branches return false; an
            // out-of-range index, an incomplete sequence or a caught exception records or logs its
            // outcome and still returns true, and Validate then moves on to the
            // source-capabilities step.
            bool _status = true;
            try
            {
                // A null AMS means Validate's lookup found no EPR_Mode_Enter1 sequence between
                // iStAMS and iSpAMS, which is recorded as the UUT not starting EPR entry.
                if (currentAMS != null)
                {
                    if (currentAMS.AMSCompletionStatus == AMSStatus.AMSComplete)
                    {
                        // Element 0 of the expected sequence is the UUT's request;
                        // ObtainedPDMsgIndex is its position in the port A total message list.
                        int iRevEnd = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // An index of -1, or one at or past totalMsgListCount, cannot be read from
                        // the list and is reported as a capture failure; index 0 is accepted here.
                        if (iRevEnd < 0 || iRevEnd >= totalMsgListCount)
                        {
                            objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                            objtestCase_Check2.UpdateTestDesc($"Couldn't capture Tester's {AMSName.EPR_Mode_Enter1.DeclaredName()} sequence");
                        }
                        else
                        {
                            var _objPD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iRevEnd];
                            // All three conditions must hold: a control message, of type
                            // ENTER_EPR_MODE, and not sent by the tester.
                            if (_objPD.msgType == MsgType.CTRLMSG && _objPD.msgTypeSec == CtrlMsgType.ENTER_EPR_MODE && (!_objPD.IsTesterMsg))
                            {
                                objtestCase_Check2.UpdateTestResult(TestResult.Pass);
                                objtestCase_Check2.UpdateTestDesc($"UUT sent the EPR_Mode(Enter) at protocol index {_objPD.ActualGlobalIndex}");
                                //Checking the PDO element of the message
                                m_ObjPD2Helper.CheckPDOElement(objtestCase_Check2, PDOEnum.T2_EPR_ModePDO_Action, 1, _objPD, 0, true, $"Action field set to 1 at protocol index {_objPD.ActualGlobalIndex}");
                                // Maps the matched packet onto the result so its details are
                                // reported with the check.
                                objtestCase_Check2.MapPacketDetails(_objPD, objtestCase_Check2);
                                // CP3_6 continues on the same result object with the iteration
                                // index i, the AMS range and the matched message.
                                objEPRSnkHelper.CP3_6(val, GetAMSList_PortA, msgList, iStAMS, iSpAMS, i, objtestCase_Check2, currentAMS, _objPD);
                            }
                            else
                            {
                                // A message of any other type, or one sent by the tester, fails
                                // the check and returns false, so Validate marks the later checks
                                // NotTested.
                                objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                                objtestCase_Check2.UpdateTestDesc($"DUT sent {_objPD.msgType.DeclaredName()} at protocol index {_objPD.ActualGlobalIndex} but expected is EPR_Mode(Enter)");
                                _status = false;
                            }
                        }
                    }
                    else
                    {
                        //Test is not validated the completion status will be updated.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, currentAMS);
                    }
                }
                else
                {
                    // With no enter sequence captured, the check fails and false is returned.
                    objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                    objtestCase_Check2.UpdateTestDesc($"UUT failed to initiate EPR Enter message");
                    _status = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return _status;
        }

        /// <summary>
        /// Validate the EPR Mode  Exit message
        /// </summary>
        /// <param name="iStAMS">AMS Start Index</param>
        /// <param name="iSpAMS">AMS Stop Index</param>
        /// <param name="objtestCase_Check4">Test Case Result</param>
        private bool ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, TestCaseHelper.PDTestResult objtestCase_Check4, int totalMsgListCount)
        {
            // True only when a completed SOP EPR_Mode_Exit1 sequence is found and its first
            // message is the tester's EXIT_EPR_MODE control message; Validate uses this to decide
            // whether the hard reset check runs.
            bool _status = false;
            try
            {
                GetDesiredAMS_Param objDesAMS = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit1, SOP_TYPE.SOP_TYPE_SOP);
                // Asks for a sequence with AMSComplete status inside this iteration's AMS range;
                // the other options are passed as shown.
                var currentAMS = m_ObjPD2Helper.GetDesiredAMS(objDesAMS, true, 0, AMSStatus.AMSComplete, true);
                if (currentAMS != null)
                {
                    int iRevEnd = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // Unlike EPR_Mode_Enter, index 0 is rejected here, along with negative indexes
                    // and those at or past the message count.
                    if (iRevEnd <= 0 || iRevEnd >= totalMsgListCount)
                    {
                        objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                        objtestCase_Check4.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                    }
                    else
                    {
                        var _objPD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iRevEnd];
                        // The exit message must be a control message of type EXIT_EPR_MODE sent by
                        // the tester; any other message leaves _status false and records no
                        // result.
                        if (_objPD.msgType == MsgType.CTRLMSG && _objPD.msgTypeSec == CtrlMsgType.EXIT_EPR_MODE && (_objPD.IsTesterMsg))
                        {
                            //Checking the PDO element of the message
                            m_ObjPD2Helper.CheckPDOElement(objtestCase_Check4, PDOEnum.T2_EPR_ModePDO_Action, 5, _objPD, 0, true, $"Action field set to 5 at protocol index {_objPD.ActualGlobalIndex}");
                            // Action must be 5 and the Data field 0, each checked on PDO 0 with
                            // its own result description.
                            m_ObjPD2Helper.CheckPDOElement(objtestCase_Check4, PDOEnum.T2_EPR_ModePDO_Data, 0, _objPD, 0, true, $"Data field set to 0 at protocol index {_objPD.ActualGlobalIndex}");
                            // Maps the exit packet onto the result with the label "EPR_Mode Exit
                            // message".
                            objtestCase_Check4.MapPacketDetails(_objPD, null, null, true, "EPR_Mode Exit message");
                            _status = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return _status;
        }

        /// <summary>
        /// To check Hardreset is initiated by DUT after sending EPR Exit msg
        /// </summary>
        /// <param name="spAMS">AMS Stop Index</param>
        /// <param name="objtestCase_Check5">Test Case 5</param>
        /// <param name="stInd">AMS Start Index</param>
        public void HardResetAfterEPRExit(int spAMS, TestCaseHelper.PDTestResult objtestCase_Check5, int stInd, List<PDMessage> MsgLst)
        {

            try
            {
                // Looks up the exit sequence again with the same criteria as
                // ValidateEPRModeExitMessage; within Validate this method runs only after that
                // lookup succeeded.
                GetDesiredAMS_Param objDesAMS = new GetDesiredAMS_Param(stInd, spAMS, AMSName.EPR_Mode_Exit1, SOP_TYPE.SOP_TYPE_SOP);
                var currentAMS = m_ObjPD2Helper.GetDesiredAMS(objDesAMS, true, 0, AMSStatus.AMSComplete, true);
                if (currentAMS != null)
                {
                    // The hard reset search starts at the exit sequence's own AmsIndex, so a hard
                    // reset captured before the exit is not matched; it uses SOP_TYPE_SOPT and the
                    // default GetDesiredAMS options.
                    objDesAMS = new GetDesiredAMS_Param(currentAMS.AmsIndex, spAMS, AMSName.Hard_Reset, SOP_TYPE.SOP_TYPE_SOPT);

                    var _newAtmSeq = m_ObjPD2Helper.GetDesiredAMS(objDesAMS);
                    if (_newAtmSeq != null)
                    {
                        // A GoodCRC index greater than 0 is taken as the DUT's acknowledgement of
                        // the tester's EPR exit; 0 or a negative value fails the check.
                        if (currentAMS.ExpAMS.AmsElement[0].GoodCRCInd > 0)
                        {
                            // The GoodCRC that answered the exit is the start point of the timing
                            // measurement.
                            var _objPDGoodCRCinEPRExit = MsgLst[currentAMS.ExpAMS.AmsElement[0].GoodCRCInd];
                            // The first obtained message of the hard reset sequence is the end
                            // point.
                            var _objPDHardReset = MsgLst[_newAtmSeq.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex];
                            // The entry is keyed by the hard reset's global index and tagged as a
                            // DUT hard reset of type CNTRLRESET, with no expected value given.
                            ComValIgnMod _msginitiatedByDUT = new ComValIgnMod(_objPDHardReset.ActualGlobalIndex, false, CommonValTypeEn.EqValueNotSpecified,
                                                                                   false, null, false,
                                                                                   AMSName.DUT_Hard_Reset, MsgType.CNTRLRESET);
                            // Added to the shared IgnoreList used by common validation.
                            m_ObjPD2Helper.IgnoreList.Add(_msginitiatedByDUT);
                            // The gap from the GoodCRC to the hard reset must fall between 0 and
                            // 1860 - 140 = 1720, in whatever units ValidateTimeDiff uses.
                            objEPRSnkHelper.ValidateTimeDiff(objtestCase_Check5, _objPDGoodCRCinEPRExit, _objPDHardReset, 0, (1860 - 140), true, "", "");
                            // Maps the hard reset packet onto the result.
                            objtestCase_Check5.MapPacketDetails(_objPDHardReset, null, null, true);
                        }
                        else
                        {
                            // No acknowledging GoodCRC fails the check; the VBUS voltage check
                            // below still runs.
                            objtestCase_Check5.UpdateTestResult(TestResult.Fail);
                            objtestCase_Check5.UpdateTestDesc($"DUT failed to respond with GoodCRC for EPR mode exit");
                        }
                        //Checking the voltage value of the VBUS
                        m_ObjPD2Helper.CheckVoltageValueForAMS(_newAtmSeq, objtestCase_Check5);
                    }
                    else
                    {
                        // A completed exit with no hard reset found after it fails the check.
                        objtestCase_Check5.UpdateTestResult(TestResult.Fail);
                        objtestCase_Check5.UpdateTestDesc("DUT failed to initiate Hard Reset");
                    }
                }
                else
                {
                    // No completed exit sequence is recorded as Pass, with a note that the
                    // tester's exit was not captured.
                    objtestCase_Check5.UpdateTestResult(TestResult.Pass);
                    objtestCase_Check5.UpdateTestDesc("Couldn't capture tester's EPR exit");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; any result already recorded on objtestCase_Check5
                // is kept.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validating the EPR exit test sequence
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            //Test cases
            TestCaseHelper.PDTestResult objtestCase_Group = new TestCaseHelper.PDTestResult("TEST_PD_EPR_SNK3_10_EPR_Exit_fail_due_to_SinkWaitCapTimer_timeout", "");

            try
            {
                // Chunk details are updated before base validation runs; both flags are passed as
                // true.
                m_ObjPD2Helper.Updatechunkdetails(true, true);
                base.Validate();
                // Added once before the loop, so this entry is in place for every PD mode
                // iteration below.
                var _objComVal = new ComValIgnMod(-1, true, CommonValTypeEn.CD_PPSCanBeFixed, false, null, false, AMSName.Get_Source_Cap_Extended, MsgType.EXMSG);//Tester is Source, PPS can be fixed
                m_ObjPD2Helper.IgnoreList.Add(_objComVal);

               
                // Both groups collect the per-iteration checks: the first iteration goes to
                // CCStates_Locked and every later one to CCStates_Connected.
                TestCaseHelper.PDTestResult objTstCond_CP3_10_1 = new TestCaseHelper.PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.CCStates_Locked), "");//CP3.10.1
                TestCaseHelper.PDTestResult objTstCond_CP3_10_2 = new TestCaseHelper.PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.CCStates_Connected), "");//CP3.10.2
                // Declared outside the loop but recreated at the top of each iteration, so results
                // never carry over from one PD mode to the next.
                TestCaseHelper.PDTestResult objtestCase_Check3 = null;
                TestCaseHelper.PDTestResult objtestCase_Check4 = null;
                TestCaseHelper.PDTestResult objtestCase_Check5 = null;
                TestCaseHelper.PDTestResult objtestCase_Check6 = null;
                TestCaseHelper.PDTestResult objtestCase_Check7 = null;

                var GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // One entry per supported PD mode; the position i in this list selects the AMS and
                // payload ranges and the condition group used for the results.
                var val = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Taken once and used as the upper bound in the obtained-message index checks.
                int _messageCount = msgList.Count;
                int iStAMS = 0,
                        iSpAMS = 0;
                // Overwritten in each iteration with the revision of that iteration's PD mode.
                var _SpecRevision = PD_Spec_Revision.PD_1_0;

                // Collects every Get_Source_Cap and GET_PPS_SOURCE_CAP sequence across the whole
                // capture, not only those in one iteration's range.
                var _SourceCapsAMSList = GetAMSList_PortA.FindAll(x => (x.m_AMSName == AMSName.Get_Source_Cap || x.m_AMSName == AMSName.GET_PPS_SOURCE_CAP));
                if (_SourceCapsAMSList != null)
                {
                    for (int _amsSourceIterator = 0; _amsSourceIterator < _SourceCapsAMSList.Count; _amsSourceIterator++)
                    {
                        // Sequences with one element or fewer have no source capabilities reply to
                        // inspect.
                        if (_SourceCapsAMSList[_amsSourceIterator].ExpAMS.AmsElement.Count>1)
                        {
                            int _iSourceCapInd = -1;

                            if (_SourceCapsAMSList[_amsSourceIterator].m_AMSName == AMSName.Get_Source_Cap)
                            {
                                // In a Get_Source_Cap sequence the capabilities reply is read from
                                // element index 2, the third element.
                                _iSourceCapInd = _SourceCapsAMSList[_amsSourceIterator].ExpAMS.AmsElement[2].ObtainedPDMsgIndex;

                            }
                            else // PPS source caps has only 2 elements
                            {
                                _iSourceCapInd = _SourceCapsAMSList[_amsSourceIterator].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            }

                            // A null result, or a message that is not a data message, adds no
                            // ignore entry.
                            var _objMsgTemp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(_iSourceCapInd);

                            if (_objMsgTemp != null && _objMsgTemp.msgType == MsgType.DATAMSG)
                            {
                                // Marks a capability mismatch in that reply as optional, with no
                                // skip condition.
                                var _comValIgnMod = new ComValIgnMod(_iSourceCapInd, false, CommonValTypeEn.CD_CapMismatchOptional, SkipCondition.None);
                                m_ObjPD2Helper.IgnoreList.Add(_comValIgnMod);
                            }
                        }
                    }
                }

                for (int i = 0; i < val.Count; i++)
                {
                    objtestCase_Check3 = new TestCaseHelper.PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SNK3.10#1");
                    objtestCase_Check4 = new TestCaseHelper.PDTestResult("EPR Mode Enter from UUT", "TEST.PD.EPR.SNK3.10#2");
                    objtestCase_Check5 = new TestCaseHelper.PDTestResult("EPR Request Message", "TEST.PD.EPR.SNK3.10#3");
                    objtestCase_Check6 = new TestCaseHelper.PDTestResult("EPR Contract ", "TEST.PD.EPR.SNK3.10#4");
                    objtestCase_Check7 = new TestCaseHelper.PDTestResult("HardReset Check", "TEST.PD.EPR.SNK3.10#5");

                    // Reset to -1 before GetAMSStSpInd fills both indexes through out parameters.
                    iStAMS = -1;
                    _SpecRevision = val[i].Value.rev;
                    iSpAMS = -1;

                    //Get Original Start & Stop Indexes of AMS matching the sourceCap based on i.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, GetAMSList_PortA);

                    //Payload AMS detials
                    int iStPld = 0,
                    iSpPld = 0;

                    //Get Original Start & Stop Indexes of Assertion Phase based on i.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStPld, out iSpPld, msgList);

                    //Add all the details to one object.
                    var _curIterDetails = new CurrentIterationDetails(msgList, iStPld, iSpPld, GetAMSList_PortA, iStAMS, iSpAMS);

                    // Check 1 gets the iteration's message and AMS ranges in one
                    // CurrentIterationDetails object; a false result stops all later checks for
                    // this mode.
                    bool result = objEPRSnkHelper.EPR_Mode_Request(objtestCase_Check3, _curIterDetails);

                    if (!result)
                    {
                        // Checks 2 to 5 are marked NotTested because the UUT did not pass the EPR
                        // capability step.
                        objtestCase_Check4.UpdateTestResult(TestResult.NotTested);
                        objtestCase_Check5.UpdateTestResult(TestResult.NotTested);
                        objtestCase_Check6.UpdateTestResult(TestResult.NotTested);
                        objtestCase_Check7.UpdateTestResult(TestResult.NotTested);
                    }
                    else
                    {

                        // Looks up EPR_Mode_Enter1 in this iteration's AMS range with default
                        // options; EPR_Mode_Enter handles a null result.
                        var objDesAMS = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter1);
                        var currentAMS = m_ObjPD2Helper.GetDesiredAMS(objDesAMS);
                        bool iresult = EPR_Mode_Enter(val, GetAMSList_PortA, msgList, i, objtestCase_Check4, currentAMS, iStAMS, iSpAMS, _messageCount);
                        // A true result also means currentAMS is not null, because EPR_Mode_Enter
                        // returns false for a null sequence before doing anything else, so the
                        // child lookup below always has a sequence to search.
                        if (iresult)
                        {
                            // The tester's source capabilities exchange is looked up as a child of
                            // the EPR enter sequence.
                            var newAtmSeq = currentAMS.GetDesiredChildList(AMSName.Get_Source_Cap);
                            if (newAtmSeq != null)
                            {
                                if (newAtmSeq.AMSCompletionStatus == AMSStatus.AMSComplete)
                                {
                                    // Element 0 is the tester's capabilities message; -1, or an
                                    // index at or past the message count, is reported as a capture
                                    // failure.
                                    int iRevEnd = newAtmSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    if (iRevEnd < 0 || iRevEnd >= _messageCount)
                                    {
                                        objtestCase_Check5.UpdateTestResult(TestResult.Fail);
                                        objtestCase_Check5.UpdateTestDesc($"Couldn't capture Tester's {AMSName.Get_Source_Cap.DeclaredName()} sequence");
                                    }
                                    else
                                    {
                                        var _objPD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iRevEnd];
                                        // When chunk details exist, ConsiderTheLastChunkMessage
                                        // replaces _objPD through ref, and the message at that
                                        // chunk's global index is read again, so the type and
                                        // sender checks apply to the last chunk.
                                        if (newAtmSeq.ExpAMS.AmsElement[0].ChunkDetails != null)
                                        {
                                            m_ObjPD2Helper.ConsiderTheLastChunkMessage(newAtmSeq.ExpAMS.AmsElement[0].ChunkDetails, ref _objPD);
                                            iRevEnd = _objPD.ActualGlobalIndex;
                                            _objPD = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iRevEnd];
                                            //Making sure that message is the tester's source capabilities message
                                            if (_objPD.msgType == MsgType.EPR_SOURCE_CAP && (_objPD.IsTesterMsg))
                                            {
                                                // Check 3 passes when the tester's message is
                                                // EPR_SOURCE_CAP.
                                                objtestCase_Check5.UpdateTestResult(TestResult.Pass);
                                                objtestCase_Check5.UpdateTestDesc($"Tester sent {_objPD.msgType.DeclaredName()} message with no EPR PDO's at protocol index {_objPD.ActualGlobalIndex}");
                                                objtestCase_Check5.MapPacketDetails(_objPD, objtestCase_Check5);
                                                // Element 1 of the child sequence is read as the
                                                // UUT's reply to the capabilities message.
                                                iRevEnd = newAtmSeq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                var _objPDReject = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iRevEnd];
                                                // A REJECT from the UUT leads to the
                                                // capability-mismatch ignore entry and the CP3_4
                                                // check on Check 6; any other reply records Check 6
                                                // as Pass without running CP3_4.
                                                if (_objPDReject.msgType == MsgType.REJECT && !_objPDReject.IsTesterMsg)
                                                {
                                                    objtestCase_Check5.UpdateTestResult(TestResult.Pass);
                                                    objtestCase_Check5.UpdateTestDesc($"UUT responded with {_objPDReject.msgType.DeclaredName()} message at protocol index {_objPDReject.ActualGlobalIndex}");

                                                    // A third element, when present, is the tester's
                                                    // next source capabilities message and gets the same
                                                    // CD_CapMismatchOptional entry as in the scan before
                                                    // the loop.
                                                    if (newAtmSeq.ExpAMS.AmsElement.Count > 2)
                                                    {
                                                        var _iSourceCapInd = newAtmSeq.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                        var _objMsgTemp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(_iSourceCapInd);

                                                        if (_objMsgTemp != null && _objMsgTemp.msgType == MsgType.DATAMSG)
                                                        {
                                                            var _comValIgnMod = new ComValIgnMod(_iSourceCapInd, false, CommonValTypeEn.CD_CapMismatchOptional, SkipCondition.None);
                                                            m_ObjPD2Helper.IgnoreList.Add(_comValIgnMod);
                                                        }
                                                    }
                                                    // CP3_4 receives the iteration's AMS stop index and
                                                    // the child source-capabilities sequence.
                                                    objEPRSnkHelper.CP3_4(iSpAMS, objtestCase_Check6, newAtmSeq);
                                                }
                                                else
                                                {
                                                    objtestCase_Check6.UpdateTestResult(TestResult.Pass);
                                                }

                                                // The exit check runs after either branch above and
                                                // writes into Check 6 as well, so Check 6 can hold
                                                // both the contract and the exit results.
                                                bool _status = ValidateEPRModeExitMessage(iStAMS, iSpAMS, objtestCase_Check6, _messageCount);
                                                // Only a validated tester exit leads to the hard
                                                // reset timing check; otherwise Check 7 is recorded
                                                // as Pass.
                                                if (_status == true)
                                                {
                                                    HardResetAfterEPRExit(iSpAMS, objtestCase_Check7, iStAMS, msgList);
                                                }
                                                else
                                                {
                                                    objtestCase_Check7.UpdateTestResult(TestResult.Pass);
                                                }
                                            }
                                            else
                                            {//tester should be sending source caps with no EPR PDO's
                                                // A message that is not the tester's EPR_SOURCE_CAP
                                                // marks Check 3 Na rather than Fail.
                                                objtestCase_Check5.UpdateTestResult(TestResult.Na);
                                                objtestCase_Check5.UpdateTestDesc($"Tester failed to sent {MsgType.EPR_SOURCE_CAP.DeclaredName()} message with no EPR PDO's at protocol index {_objPD.ActualGlobalIndex}");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //Test is not validated the completion status will be updated.
                                    m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check5, newAtmSeq);
                                }
                            }
                            else
                            {
                                // No child Get_Source_Cap sequence under the enter sequence is
                                // recorded as Na for Check 3.
                                objtestCase_Check5.UpdateTestResult(TestResult.Na);
                                objtestCase_Check5.UpdateTestDesc("Tester failed to initiate EPR_Source_Capabilities message");
                            }
                        }
                        else
                        {
                            //In previous step verificaiton failed, hence updating tes case results
                            objtestCase_Check5.UpdateTestResult(TestResult.NotTested);
                            objtestCase_Check6.UpdateTestResult(TestResult.NotTested);
                            objtestCase_Check7.UpdateTestResult(TestResult.NotTested);
                        }
                    }

                    // Mapping test coverage conditions
                    if (i == 0)
                    {
                        // TestConditionMapping receives this iteration's payload range and index
                        // before the five checks are attached to the locked-state condition.
                        m_ObjPD2Helper.TestConditionMapping(objTstCond_CP3_10_1, msgList, iStPld, iSpPld, i);
                        objTstCond_CP3_10_1.AddTest(objtestCase_Check3);
                        objTstCond_CP3_10_1.AddTest(objtestCase_Check4);
                        objTstCond_CP3_10_1.AddTest(objtestCase_Check5);
                        objTstCond_CP3_10_1.AddTest(objtestCase_Check6);
                        objTstCond_CP3_10_1.AddTest(objtestCase_Check7);
                    }
                    else
                    {
                        // Every iteration after the first maps to the connected-state condition,
                        // so with more than two PD modes that group collects several sets of five
                        // checks.
                        m_ObjPD2Helper.TestConditionMapping(objTstCond_CP3_10_2, msgList, iStPld, iSpPld, i);
                        objTstCond_CP3_10_2.AddTest(objtestCase_Check3);
                        objTstCond_CP3_10_2.AddTest(objtestCase_Check4);
                        objTstCond_CP3_10_2.AddTest(objtestCase_Check5);
                        objTstCond_CP3_10_2.AddTest(objtestCase_Check6);
                        objTstCond_CP3_10_2.AddTest(objtestCase_Check7);
                    }
                }
                //List of test cases added to group

                objtestCase_Group.AddTest(objTstCond_CP3_10_1);
                objtestCase_Group.AddTest(objTstCond_CP3_10_2);

            }
            catch (Exception ex)
            {
                // Any exception ends validation for all remaining PD modes.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The condition groups are added only after the loop, so an exception anywhere in it
            // returns a group with no results.
            return objtestCase_Group;
        }
    }
}
