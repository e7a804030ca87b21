/*
 * Runs a sink EPR test: the tester answers the unit's EPR_Mode(Enter) with an Enter-Failed reply,
 * and the unit is then expected to send a Soft Reset. PreConfigure runs the base setup only when
 * the VIF reports EPR support. Configure asks the operator to confirm and queues one firmware
 * message into the after-PDC group. Validate then walks the captured port A traffic once for each
 * supported PD mode and builds three checks each time: EPR capability, the unit's EPR_Mode(Enter)
 * with the tester's Enter-Failed reply, and a Soft Reset within 15 ms of the Status message after
 * that reply. Check 2 leads into a comparison of the fail cause, and only a matching cause runs
 * the Soft Reset timing check, which fills check 3.
 */
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using BeltaRex;
using NorveVo;
using TestCaseHelper;
using AppFrameWork;
using System;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// The methods read the shared port A message list and AMS list through the base-class helpers.
    /// They add entries to m_ObjPD2Helper.IgnoreList and write verdicts into PDTestResult objects
    /// that the callers pass in.
    /// </summary>
    class TEST_PD_EPR_SNK3_3_EPR_Fail_by_EPR_Enter_Failed_Message : USBPD_2_TestCase
    {
        /// <summary>
        /// The constructor sets this to EPR. The setter is public, so other code can still change
        /// it after construction.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_EPR_SNK3_3_EPR_Fail_by_EPR_Enter_Failed_Message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
            base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPR;

            //Initialize the IsFWImpl for all GetWaitForMsgTime function
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true only when both the VIF check and base.PreConfigure succeed. An unsupported
        /// VIF returns false and logs nothing here, since the helper has already logged that
        /// result. An exception also leaves the result false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool Configured = false;

            try
            {
                //Check for VIF is bit 0 and 1, only if both are set then do further testing
                bool IsSupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, false);
                // A false result skips base.PreConfigure completely, so no base configuration
                // happens for a unit without EPR support.
                if (IsSupported)
                {
                    Configured = base.PreConfigure();
                }
                else
                {
                    //No Need to log result here as result logged is EPR not supported.
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Configured;
        }

        /// <summary>
        /// The Configure method sends the Detach Message and Attach Message.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Configured becomes true as soon as the operator confirms, before the message group
            // is built. The return value of base.Configure is not read, so it never changes this
            // result.
            bool Configured = false;
            try
            {
                string strAlertMessegae = objEPRSnkHelper.PossibleVoltageTransitions(true, false);
                // Only a true answer continues. A false answer marks the whole test case Fail with
                // a rerun hint and returns false, and nothing is queued.
                bool rerun = objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, strAlertMessegae);//Ignore or Rehearsal by default
                if (rerun)
                {
                    Configured = true;
                    // The bring-up procedure is End_To_End, set before the message group is
                    // constructed.
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.End_To_End;
                    //Resetting the consolidation message(as update consolidtaion per PDmode and Ignoring the messages of previous PDModes)
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // Stores the EPR_Enter_Failed_by_Cable condition as its integer value.
                    // Validate later uses the same enum member to name its test-condition group.
                    m_ObjPD2Helper.TestConditionCount = (int)PDM_TestConditions.EPR_Enter_Failed_by_Cable;
                    //Creating messages to be sent 
                    //1. SoftReset Message
                    ConstructAfterPDCMessageGroup(); //Construct message to be addded to AfterPDCMsgGrp
                    // Runs after ConstructAfterPDCMessageGroup has appended its message, so the
                    // after-PDC group already holds it when base configuration runs.
                    base.Configure();
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                //shouldnt be reseted for subsequent PPS Period messages.
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            // On every path, including the No answer and an exception, the finally block has
            // cleared ResetConsolidatedMsgLst before this returns. The flag is therefore true only
            // while the confirmed branch runs.
            return Configured;
        }

        ///PDM Controller will send Response upon arrival of soft reset from the DUT
        ///Reset the counters in PDController, so it can wait for 1 soft reset from DUT
        public override bool ConstructAfterPDCMessageGroup()
        {
            // The return value comes from this local. Configure does not read what this method
            // returns.
            bool MsgConstructed = false;
            try
            {
                //Enable Response for SoftReset from DUT
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // A firmware message on SOP0 is built first. Its header and payload are filled
                // below from the PD controller buffer.
                FwMsgCfg fwMsg = new FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP0, true);
                bool EPR_Mode = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum, false);
                // EPR_Mode comes from the test case enum. This call runs before the buffer is
                // copied on the next line, so the copy holds whatever SetPDMMode leaves in
                // m_databuffer_PDC.
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, EPR_Mode);
                fwMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Both the transmit timer and the expected-receive timer are set to 50, in
                // whatever unit FwMsgCfg uses.
                fwMsg.TxTimer = 50;
                fwMsg.RxExpTimer = 50;
                // The message is appended, so entries already in the after-PDC group stay ahead of
                // it.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(fwMsg);
                // SetTestId combines the base id 25 with this test case's enum. The captive-cable
                // flag is read through .Value, so IscaptiveCable must hold a value at this point;
                // otherwise the catch logs the exception after the message was already added.
                int testId = m_ObjPD2Helper.SetTestId(25, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestId: testId,
                    isCaptive: m_ObjPD2Helper.IscaptiveCable.Value);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return MsgConstructed;
        }

        // 1. EPR Mode (Enter) with data = EPR Mode Not Succeeded – Unknown Cause
        // 2. EPR Mode (Enter) with data = EPR Mode Not Succeeded – Cable not EPR Capable
        // 3. EPR Mode (Enter) with data = EPR Mode Not Succeeded – Source failed to become VCONN Source
        // 4. EPR Mode (Enter) with data = EPR Mode Not Succeeded – EPR Mode Capable bit not set in RDO
        // 5. EPR Mode (Enter) with data = EPR Mode Not Succeeded – Source unable to enter EPR Mode at this time
        // 6. EPR Mode (Enter) with data = EPR Mode Not Succeeded – EPR Mode Capable bit not PDO
        // 7. EPR Mode (Enter) with data = EPR Mode Not Succeeded – Reserved
        /// <summary>
        /// Validates if EPR Mode Failed enter else does soft reset!
        /// </summary>
        /// <param name="objTestCase_Check2"></param>
        /// <param name="objTestCase_Check3"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="totalMsgListCount"></param>
        /// <param name="pktStIndex"></param>
        /// <param name="pktSpIndex"></param>
        public void EPR_Mode_Check(PDTestResult objTestCase_Check2, PDTestResult objTestCase_Check3, int iStAMS, int iSpAMS, int totalMsgListCount, int pktStIndex, int pktSpIndex) //Enter EPR message from DUT
        {
            // The window pktStIndex..pktSpIndex comes from Validate for the current PD mode. The
            // AMS range iStAMS..iSpAMS is passed on to the entry-request search.
            try
            {
                PDMessage testStartAssert = null;
                // Passing null makes Test_Start_Procedure search the packet window from pktStIndex
                // for the first EPR_KeepAlive. That message's msgID later selects which
                // Enter-Failed cause text is expected.
                testStartAssert = Test_Start_Procedure(totalMsgListCount, testStartAssert, pktStIndex, pktSpIndex);

                // Only a found KeepAlive starts the entry-request validation. The -1 occurrence
                // argument is incremented inside the callee.
                if (testStartAssert != null)
                {
                    //Start looking at the begining of the AMS package if DUT supports EPR_Mode_Enter
                    ValidateEnterModeFailure(objTestCase_Check2, objTestCase_Check3, iStAMS, iSpAMS, totalMsgListCount, testStartAssert, -1);
                }
                else
                {
                    // When no KeepAlive is found, check 2 is set to Fail and check 3 is
                    // skipped.
                    objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    objTestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR mode Enter message");
                    objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Check 2 receives Pass, WARN or Fail depending on which step breaks the chain. Check 3 is
        /// set to Skip or Fail here, and it only gets a timing verdict when CheckEPR_FailStatus
        /// matches the cause.
        /// </summary>
        private void ValidateEnterModeFailure(PDTestResult objTestCase_Check2, PDTestResult objTestCase_Check3,
            int iStAMS, int iSpAMS, int totalMsgListCount, PDMessage testStartAssert, int occuranceIndex)
        {
            try
            {
                occuranceIndex += 1;

                // Searches the AMS indices iStAMS..iSpAMS of this PD mode for an
                // EPR_Mode_Entry_Request on SOP0.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, 
                    AMSName.EPR_Mode_Entry_Request, SOP_TYPE.SOP0, false, false, false);
                // iOccurance 0 takes the first matching sequence in that range.
                AtomicMessageSequence EPREnterAssert = m_ObjPD2Helper.GetDesiredAMS(param, iOccurance: 0, amsStatus: AMSStatus.Normal, amsStatus_Sec: AMSStatus_Secondary.Normal);

                if (EPREnterAssert != null)
                {
                    // An AMS that did not complete normally goes to UpdateInComplete_Seq instead,
                    // and check 3 is skipped.
                    if (EPREnterAssert.AMSCompletionStatus == AMSStatus.Normal)
                    {
                        //obtain the PDMessage EPR_Mode from the testStartAssert obtained AMS
                        int ObtainedPDMsgIndex = EPREnterAssert.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // The first AMS element must point inside the message list. The bound is
                        // totalMsgListCount, which Validate captured once before its loop.
                        if (ObtainedPDMsgIndex >= 0 &&
                            ObtainedPDMsgIndex < totalMsgListCount)
                        {
                            PDMessage dutEPREnter = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObtainedPDMsgIndex];
                            // The message must be EPR_Mode with secondary type EPR_Mode_Enter and
                            // must not come from the tester. Otherwise a tester message of the
                            // same type at this index could be taken as the unit's request.
                            if (dutEPREnter.msgType == MsgType.EPR_Mode
                                && dutEPREnter.msgTypeSec == MsgTypeSec.EPR_Mode_Enter
                                && dutEPREnter.IsTesterMsg == false) //Need to avoid picking READY    
                            {
                                objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                objTestCase_Check2.UpdateTestDesc("UUT sent the EPR_Mode(Enter) at protocol index "
                                    + dutEPREnter.ActualGlobalIndex);
                                // Attaches the unit's EPR_Mode(Enter) packet details to check 2
                                // for reporting.
                                objTestCase_Check2.MapPacketDetails(dutEPREnter, objTestCase_Check2);

                                //Expected Enter_Fail from Tester
                                if (EPREnterAssert.ExpAMS.AmsElement.Count >= 2)
                                {
                                    // The second AMS element is taken as the tester's reply to the
                                    // unit's request.
                                    int ObtainedPDMsgIndex1 = EPREnterAssert.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                    PDMessage EPREnterFailed = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObtainedPDMsgIndex1];
                                    if (EPREnterFailed.msgType == MsgType.EPR_Mode
                                        && EPREnterFailed.msgTypeSec == MsgTypeSec.EPR_Mode_EnterFailed)
                                    {
                                        // This Pass can be overwritten by CheckEPR_FailStatus,
                                        // which sets Pass or WARN again depending on the cause
                                        // text.
                                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        //Enter Fail[05] must be sent
                                        PDOElement EV = EPREnterFailed.PdoList[0].GetPDOElement(PDOEnum.Data_EPRMode);

                                        // The AMS index of the entry request is passed as the
                                        // start of the later Soft Reset search, so that search
                                        // begins at this sequence rather than at iStAMS.
                                        CheckEPR_FailStatus(objTestCase_Check2, testStartAssert, EPREnterFailed, EV, objTestCase_Check3, EPREnterAssert.AmsIndex, iSpAMS);
                                    }
                                    else
                                    {
                                        // A second element that is not EPR_Mode(EnterFailed)
                                        // downgrades check 2 to WARN and skips check 3.
                                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                                        objTestCase_Check2.UpdateTestDesc("Tester failed to send  the Enter_Fail for the DUT initiated " + dutEPREnter.msgType.DeclaredName() +
                                            " at protocol index " + dutEPREnter.ActualGlobalIndex);
                                        objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                                    }
                                }
                                else
                                {
                                    // A sequence with only one element gets the same WARN and skip
                                    // as a wrong reply type.
                                    objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                                    objTestCase_Check2.UpdateTestDesc("Tester failed to send  the Enter_Fail for the DUT initiated " + dutEPREnter.msgType.DeclaredName() +
                                        " at protocol index " + dutEPREnter.ActualGlobalIndex);
                                    objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                                }
                            }
                            else
                            {
                                // A sink message other than EPR_Mode(Enter) at this position is
                                // reported as Fail, with the actual message type recorded in the
                                // description.
                                objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                objTestCase_Check2.UpdateTestDesc("DUT sent " + dutEPREnter.msgType.DeclaredName() + " at protocol index "
                                    + dutEPREnter.ActualGlobalIndex + " but expected is EPR_Mode(Enter)");
                                objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                            }
                        }
                        else
                        {
                            // An obtained index outside the list fails both checks, because none
                            // of the sequence's messages can be read.
                            objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            objTestCase_Check2.UpdateTestDesc("Couldn't capture Tester's " + AMSName.EPR_Mode_Entry_Request.DeclaredName() + " sequence");
                            objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                    else
                    {
                        // UpdateInComplete_Seq records check 2's result from the incomplete
                        // sequence.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check2, EPREnterAssert);
                        objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                    }
                }
                else
                {
                    // No entry-request sequence in the AMS range fails check 2 and skips check 3.
                    objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    objTestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR Enter message");
                    objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Maps the msgID of the KeepAlive found by Test_Start_Procedure to an expected cause text
        /// and compares it with the Desc of the reply's Data_EPRMode element. The mapping is 0
        /// unknown cause, 1 cable, 2 VCONN, 3 RDO bit, 4 unable at this time, 5 PDO bit, and 6 or
        /// above Reserved. Example: msgID 0x02 with Desc "EnterFailed - Source failed to become
        /// VCONN source" gives check 2 Pass and runs SoftResetCheck.
        /// </summary>
        private bool CheckEPR_FailStatus(PDTestResult objTestCase_Check2, SelvaDex.PDMessage testStartAssert,
            SelvaDex.PDMessage EPREnterFailed, SelvaDex.PDOElement enterFailedData, PDTestResult objtestCase_check3,
            int iStAMS, int iSpAMS)
        {
            bool DataMatched = false;

            try
            {
                // Each comparison below is exact string equality, so any difference in case or
                // spacing in the Desc text gives WARN instead of Pass.
                if (testStartAssert.msgID == 0x00)
                {
                    if (enterFailedData.Desc == "EnterFailed - Unknown cause")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with Unknown cause");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                if (testStartAssert.msgID == 0x01)
                {
                    if (enterFailedData.Desc == "EnterFailed - Cable not EPR capable")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with Cable not EPR capable");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                if (testStartAssert.msgID == 0x02)
                {
                    if (enterFailedData.Desc == "EnterFailed - Source failed to become VCONN source")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with Source failed to become VCONN source");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                if (testStartAssert.msgID == 0x03)
                {
                    if (enterFailedData.Desc == "EnterFailed - EPR Mode Capable bit not set in RDO")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with EPR Mode Capable bit not set in RDO");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                if (testStartAssert.msgID == 0x04)
                {
                    if (enterFailedData.Desc == "EnterFailed - Source unable to enter EPR Mode at this time")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with Source unable to enter EPR Mode at this time");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                if (testStartAssert.msgID == 0x05)
                {
                    if (enterFailedData.Desc == "EnterFailed - EPR Mode Capable bit not set in PDO")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with EPR Mode Capable bit not set in PDO");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                // Every msgID from 0x06 upward expects the Reserved cause text.
                if (testStartAssert.msgID >= 0x06)
                {
                    if (enterFailedData.Desc == "EnterFailed - Reserved")
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        objTestCase_Check2.UpdateTestDesc("Tester sent Enter Failed with Reserved");
                        DataMatched = true;
                    }
                    else
                    {
                        objTestCase_Check2.UpdateTestResult(AppFrameWork.TestResult.WARN);
                        objTestCase_Check2.UpdateTestDesc("Tester sent the EPR_Mode(Enter Failed) at protocol index "
                            + EPREnterFailed.ActualGlobalIndex);
                    }
                }

                // Only a matching cause runs the Soft Reset check. On a mismatch check 2 stays at
                // WARN with the reply's index, and check 3 keeps whatever result it already had.
                if (DataMatched == true)
                {
                    SoftResetCheck(objtestCase_check3, iStAMS, iSpAMS, EPREnterFailed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The return value tells whether the cause text matched, not whether the Soft Reset
            // check passed.
            return DataMatched;
        }

        /// <summary>
        /// With a null testStartAssert, the search runs from pktStIndex up to pktSpIndex, or up to
        /// totalMsgListCount when pktSpIndex is not greater than pktStIndex. Example: start 10,
        /// stop 5, list size 200 searches 10..199. A non-null testStartAssert resumes just after
        /// its global index and always searches to the end of the list.
        /// </summary>
        private PDMessage Test_Start_Procedure(int totalMsgListCount, PDMessage testStartAssert, int pktStIndex, int pktSpIndex)
        {
            int StInd = 0;
            int SpInd = totalMsgListCount;
            if (testStartAssert != null)
            {
                StInd = testStartAssert.ActualGlobalIndex + 1;
            }
            else
            {
                StInd = pktStIndex;
                // A stop index equal to or below the start is treated as no stop, rather than as
                // an empty window.
                if (pktSpIndex > pktStIndex)
                {
                    SpInd = pktSpIndex;
                }
            }
            //Pick the next Avaible EPRKeep message
            for (int index = StInd; index < SpInd; index++)
            {
                // Takes the first Ext_ExtendedControl message with secondary type EPR_KeepAlive,
                // whichever side sent it.
                if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index].msgType == MsgType.Ext_ExtendedControl
                    && m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index].msgTypeSec == MsgTypeSec.EPR_KeepAlive)
                {
                    testStartAssert = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                    break;
                }
            }

            // Returns null when no KeepAlive lies in the window, or returns the given
            // testStartAssert unchanged when the resumed search finds none.
            return testStartAssert;
        }

        /// <summary>
        /// The dutEPREnter parameter receives the tester's Enter-Failed message from
        /// CheckEPR_FailStatus. iStAMS is the entry request's AMS index.
        /// </summary>
        private bool SoftResetCheck(PDTestResult objTestCase_Check3, int iStAMS, int iSpAMS, PDMessage dutEPREnter)
        {
            bool Passed = false;
            try
            {
                // Describes a Data message with secondary type Data_Status on SOP0. Its side flag
                // is set opposite to the IsTesterMsg value of the Enter-Failed message.
                ValidateMsgSeq valobj = new ValidateMsgSeq(MsgType.Data, !dutEPREnter.IsTesterMsg, 0, SOP_TYPE.SOP0, 0, MsgTypeSec.Data_Status);

                // The Enter-Failed message's global index is passed as the reference point for
                // this search. The Status message found here sets the zero point of the 15 ms
                // timing.
                PDMessage TesterPDMsg_StatusEPREnter = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.
                    ObjCClinestreamer_PortA.TotalmsgList, valobj, SOP_TYPE.SOP0, null, dutEPREnter.ActualGlobalIndex);

                // Without that Status message, check 3 fails and no Soft Reset search happens.
                if (TesterPDMsg_StatusEPREnter != null)
                {
                    // The Soft Reset sequence is searched between the entry request's AMS index
                    // and the end of this PD mode's AMS range, and the first occurrence is used.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SoftReset, SOP_TYPE.SOP0, false,
                        false, false);

                    AtomicMessageSequence SoftResetFollowup = m_ObjPD2Helper.GetDesiredAMS(param, iOccurance: 0, amsStatus: AMSStatus.Normal, amsStatus_Sec: AMSStatus_Secondary.Normal);

                    if (SoftResetFollowup != null)
                    {
                        //Expected Soft Reset from Sink
                        int ObtainedPDMsgIndexSoftReset = SoftResetFollowup.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage dutSoftReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObtainedPDMsgIndexSoftReset];

                        // The first element of the found sequence must be a SoftReset message.
                        // Otherwise check 3 fails with the reply's index in the description.
                        if (dutSoftReset.msgType == MsgType.SoftReset)
                        {
                            ComValIgnMod ignorePDCGoodCRCEPR;
                            ComValIgnMod ignoreGoodCRCSRST;
                            // Adds two entries to the helper's IgnoreList: a GoodCRCResponse entry
                            // keyed by the Soft Reset AMS index, and a MsgStartTime entry keyed by
                            // the Soft Reset message's global index.
                            ignorePDCGoodCRCEPR = new ComValIgnMod(SoftResetFollowup.AmsIndex, isAMS: true,
                                commonCheck: CommonValTypeEn.GoodCRCResponse, false, null, false, AMSName.None,
                                MsgType.Ext_VdmMsg, VDM_CMD.ObjectUnknown, VDM_CMD_Type.PDC_CompareCDFields);

                            m_ObjPD2Helper.IgnoreList.Add(ignorePDCGoodCRCEPR);

                            ignoreGoodCRCSRST = new ComValIgnMod(dutSoftReset.ActualGlobalIndex, isAMS: false,
                                commonCheck: CommonValTypeEn.MsgStartTime, false, null, false, AMSName.None,
                                MsgType.SoftReset, VDM_CMD.ObjectUnknown, VDM_CMD_Type.PDC_CompareCDFields);

                            m_ObjPD2Helper.IgnoreList.Add(ignoreGoodCRCSRST);

                            // The difference is the absolute gap between the two stop times.
                            // Example: Status stops at 1.2000 s and Soft Reset at 1.2120 s, giving
                            // 0.012 s and a Pass. A Soft Reset stop at 1.2200 s gives 0.020 s and
                            // a Fail.
                            double TimeDifference = System.Math.Abs(dutSoftReset.dStopTime -
                                TesterPDMsg_StatusEPREnter.dStopTime);

                            // The limit is 0.015 s, inclusive. The value must stay in step with
                            // the same number printed in the description below.
                            if (TimeDifference <= 0.015)
                            {
                                objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                Passed = true;
                            }
                            else
                                objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Fail);

                            // The measured difference is rounded to 8 decimal places only for the
                            // description, and the comparison above uses the unrounded value.
                            objTestCase_Check3.UpdateTestDesc(string.Format("Measured time difference is {0}s, Expected is within {1}s",
                                            System.Math.Round(TimeDifference, 8), 0.015));
                            objTestCase_Check3.UpdateTestDesc(string.Format("Time measured using {0} s  and {1} s", TesterPDMsg_StatusEPREnter.dStopTime, dutSoftReset.dStartTime));

                            // Finds the AMS that contains the Soft Reset message and runs the
                            // voltage check for it. That check can add to check 3 after its Pass
                            // or Fail has been set.
                            AtomicMessageSequence dutAMS = LibExtension.GetAMSForMsg(m_ObjPD2Helper.DataStrmService.GetAMSList_PortA, dutSoftReset.ActualGlobalIndex, false);
                            if (dutAMS != null)
                            {
                                this.m_ObjPD2Helper.CheckVoltageValueForAMS(dutAMS, objTestCase_Check3);
                            }
                        }
                        else
                        {
                            objTestCase_Check3.UpdateTestDesc("UUT failed to initiate Soft Reset Message for the EPR Enter Failed at protocol index "
                                + dutEPREnter.ActualGlobalIndex);
                            objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                    else
                    {
                        objTestCase_Check3.UpdateTestDesc("Check the Soft Reset Message for the EPR Enter Failed at protocol index "
                            + dutEPREnter.ActualGlobalIndex);
                        objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                }
                else
                {
                    // This text is used when the Data Status message after the Enter-Failed reply
                    // is not found.
                    objTestCase_Check3.UpdateTestDesc("UUT Failed to initiate goodCRC message");
                    objTestCase_Check3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Passed;
        }

        /// <summary>
        /// Builds one top-level result that holds a single test-condition group. Each supported PD
        /// mode adds its three checks to that group. An exception returns whatever was built so
        /// far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testCase = new PDTestResult("TEST_PD_EPR_SNK3_3_EPR_Fail_by_EPR_Enter_Failed_Message", "");
            try
            {
                // Raises both the packet read wait and the maximum packet wait to 300 before base
                // validation runs.
                m_ObjConfHelp.PacketReadWaitTimer_Sec = 300;
                m_ObjConfHelp.MaxPktWaitTimeOut = 300;
                m_ObjPD2Helper.Updatechunkdetails(false, true);
                // base.Validate runs before the two ignore entries below are added to IgnoreList.
                base.Validate();

                // Without an index, this entry targets the MsgStartTime check for AMS entries
                // generally rather than one sequence.
                ComValIgnMod ignoreLaterStartDP = new ComValIgnMod(
                    isAMS: true, commonCheck: CommonValTypeEn.MsgStartTime);

                m_ObjPD2Helper.IgnoreList.Add(ignoreLaterStartDP);

                // Index -1 with AMSName.Other and Ext_VdmMsg targets the RxFailureObject check.
                ComValIgnMod ignoreRxExt = new ComValIgnMod(index: -1, isAMS: true,
                    commonCheck: CommonValTypeEn.RxFailureObject, false, null, false, AMSName.Other, MsgType.Ext_VdmMsg, VDM_CMD.ObjectUnknown, VDM_CMD_Type.PDC_CompareCDFields);

                m_ObjPD2Helper.IgnoreList.Add(ignoreRxExt);
                // One group for the whole run, named from the same condition Configure stored as
                // TestConditionCount.
                PDTestResult testCond1 = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.EPR_Enter_Failed_by_Cable));
                PDTestResult SinkCapChk = null;
                PDTestResult EPR_ModeChk = null;
                PDTestResult TestCheck3 = null;


                var AMSList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // PD modes are visited in the order the dictionary lists them, and the loop index
                // is passed to the helpers that derive each mode's index ranges.
                var dictCheck = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                var totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The list size is read once here and used as the bound for every mode's searches.
                int totalMsgListSize = totalMsgList.Count;
                int StAMS = 0, SpAMS = 0;
                var currentRev = PD_Spec_Revision.Rev_04;
                // update the state with test case id name , next subsequent test case the pass result will change name field with appropriate test case name
                for (int index = 0; index < dictCheck.Count; index++)
                {
                    // New check objects are created for each mode, so each mode's verdicts are
                    // kept separate under the same ids #1 to #3.
                    SinkCapChk = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SNK3.3#1");
                    EPR_ModeChk = new PDTestResult("EPR Mode Enter from UUT", "TEST.PD.EPR.SNK3.3#2");
                    TestCheck3 = new PDTestResult("SoftReset Check", "TEST.PD.EPR.SNK3.3#3");

                    // StAMS and SpAMS are reset to -1 before GetAMSStSpInd fills them for this
                    // mode.
                    StAMS = -1;
                    currentRev = dictCheck[index].Value.rev;
                    SpAMS = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out StAMS, out SpAMS, AMSList);

                    int StPkt;
                    int SpPkt;
                    // StPkt and SpPkt bound the KeepAlive search, while StAMS and SpAMS bound the
                    // AMS searches.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out StPkt, out SpPkt, totalMsgList);

                    CurrentIterationDetails paramObj = new CurrentIterationDetails(
                        totalMsgList, StPkt, SpPkt, AMSList, StAMS, SpAMS);

                    // Check 1 comes from the EPR sink helper's EPR_Mode_Request. A false result
                    // skips checks 2 and 3 for this mode.
                    bool testPassed = objEPRSnkHelper.EPR_Mode_Request(objTestCase_Check1: SinkCapChk, paramObj);
                    if (!testPassed)
                    {
                        EPR_ModeChk.UpdateTestResult(AppFrameWork.TestResult.Skip);
                        TestCheck3.UpdateTestResult(AppFrameWork.TestResult.Skip);
                    }

                    if (testPassed)
                    {
                        EPR_Mode_Check(EPR_ModeChk, TestCheck3, StAMS, SpAMS, totalMsgListSize, StPkt, SpPkt);
                    }
                    else
                    {
                    }
                    // TestConditionMapping runs for every mode, passed or not, before the three
                    // checks are added.
                    m_ObjPD2Helper.TestConditionMapping(testCond1, totalMsgList, StPkt, SpPkt, index);
                    testCond1.AddTest(SinkCapChk);
                    testCond1.AddTest(EPR_ModeChk);
                    // The checks accumulate in the one group. Example: two supported modes leave
                    // six checks in testCond1, three for each mode.
                    testCond1.AddTest(TestCheck3);
                }

                // The group is attached only after all modes are processed, so an exception inside
                // the loop leaves testCase without it.
                testCase.AddTest(testCond1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testCase;
        }
    }
}
