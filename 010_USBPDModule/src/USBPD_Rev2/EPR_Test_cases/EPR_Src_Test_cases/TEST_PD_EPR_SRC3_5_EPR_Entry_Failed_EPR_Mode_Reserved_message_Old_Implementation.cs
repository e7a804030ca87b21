/*
 * Validates the same EPR entry-failed scenario by scanning the raw protocol message list directly
 * instead of looking up AMS entries. Configure runs only when the VIF declares EPR support; it
 * forces a single test condition and queues the test's init command before base configuration.
 * Validate handles only test condition 0, through Validate_EPR_Entry_Failed, which checks EPR
 * capability and then calls Check_Tester_Initiated_EPR_Mode; any further condition marks the
 * overall result failed. That method finds the tester's SOP EPR_Mode, checks Action 0 and Data
 * 140, then finds a UUT SoftReset and compares its end time with that of the EPR_Mode GoodCRC. The
 * startindex field carries the scan position between calls on one instance.
 */
namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    using AppFrameWork;
    using NorveVo;
    using NorveVo.AMS_validation;
    using SelvaDex;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Title      :     Send EPR_Mode = Enter messages to enter an EPR mode of operation from EPR SPR Capable at 140 W
    /// Purpose    :     To verify whether the UUT is checking enter failed report or not.
    /// Expected   :     Confirm that the UUT performs an SPR mode soft reset.
    /// </summary>
    class TEST_PD_EPR_SRC3_5_EPR_Entry_Failed_EPR_Mode_Reserved_message_Old_Implementation : USBPD_2_TestCase
    {
        /// <summary>
        /// Specifies PD Version PD 3.0 and PD3.1
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Holds the global index of the last tester EPR_Mode found. Scanning starts one past it,
        /// so with the initial 0 the first message examined is at index 1, and a second call on the
        /// same instance continues after the previous match.
        /// </summary>
        private int startindex = 0;
        public TEST_PD_EPR_SRC3_5_EPR_Entry_Failed_EPR_Mode_Reserved_message_Old_Implementation(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_1;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;


        }

        public override bool Configure()
        {
            bool status = false;
            try
            {
                // When EPR support is not declared, nothing is configured and false is returned.
                bool Isepr = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (Isepr)
                {
                    // status is set before the configuration calls run, so true is returned even
                    // if they throw after this point, and the return value of base.Configure is
                    // not read.
                    status = true;
                    // This scenario is limited to one test condition, which matches Validate
                    // handling only condition 0.
                    m_ObjPD2Helper.TestConditionCount = 1;
                    // Queues this test's init command before base.Configure runs.
                    ConstructAfterPDCMessageGroup();
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            // status is never reassigned, so this method returns false on every path; Configure
            // ignores the value.
            bool status = false;
            try
            {
                // Builds the test ID from SRC_3_5 and this test case's enum. IscaptiveCable.Value
                // throws if the nullable has no value, and that exception is logged here.
                int IDSop = m_ObjPD2Helper.SetTestId(PDValidationHelper.SrcEPRTestCases.SRC_3_5, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(IDSop, m_ObjPD2Helper.IscaptiveCable.Value);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        public override TestCaseHelper.PDTestResult Validate()
        {
            // These three calls sit outside the try block, so an exception from any of them
            // propagates out of Validate instead of being logged.
            m_ObjPD2Helper.Updatechunkdetails();
            m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(true, false, CommonValTypeEn.ST_SINGLE_CBL_2_VDM_ID01, null));
            base.Validate();
            var res = new TestCaseHelper.PDTestResult("EPR Entry Failed - EPR_Mode(Reserved) message", "");
            try
            {

                // A single condition-level result, labelled with the EXIT_EPR test condition,
                // receives both assertion results.
                TestCaseHelper.PDTestResult objTestCase = new TestCaseHelper.PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EXIT_EPR), "");
                TestCaseHelper.PDTestResult objtestCase1Changed = null;
                TestCaseHelper.PDTestResult objtestCase2Changed = null;
                var GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // ToList gives indexed access to each entry, whose Value supplies the spec
                // revision.
                var testCondList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                var TotalGetmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int stAmsIndex = 0, spAmsIndex = 0;
                PD_Spec_Revision e_CurrentSupportedPDSpecRev = PD_Spec_Revision.PD3_0;



                for (int testCondIterator = 0; testCondIterator < testCondList.Count; testCondIterator++)
                {
                    // Fresh results for both assertions are created on every iteration, but only
                    // those from iteration 0 are added to the output.
                    objtestCase1Changed = new TestCaseHelper.PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.5#1");
                    objtestCase2Changed = new TestCaseHelper.PDTestResult("SoftReset Check", "TEST.PD.EPR.SRC3.5#2");

                    stAmsIndex = -1;
                    e_CurrentSupportedPDSpecRev = testCondList[testCondIterator].Value.rev;
                    spAmsIndex = -1;

                    // Gets the AMS start and stop indexes for this condition; they are passed on
                    // but not used by the EPR_Mode and SoftReset scans.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondIterator, out stAmsIndex, out spAmsIndex, GetAMSList_PortA);

                    var StAssertindex = 0;
                    var SpAssertindex = 0;

                    // Gets the packet window for this condition, which is used for condition
                    // mapping.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(
                        testCondIterator, out StAssertindex, out SpAssertindex,
                        TotalGetmsgList);

                    // With two conditions, for example, condition 0 is validated and added, while
                    // condition 1 sets the overall result to Failed with an explanatory text.
                    if (testCondIterator == 0)
                    {
                        m_ObjPD2Helper.TestConditionMapping(objTestCase, TotalGetmsgList, StAssertindex, SpAssertindex, testCondIterator);
                        Validate_EPR_Entry_Failed(stAmsIndex, spAmsIndex, GetAMSList_PortA, objtestCase1Changed, objtestCase2Changed, StAssertindex, SpAssertindex, testCondIterator, objTestCase);
                        objTestCase.AddTest(objtestCase1Changed);
                        objTestCase.AddTest(objtestCase2Changed);
                        res.AddTest(objTestCase);
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Failed);
                        res.UpdateTestDesc("Testcase has only one Test Condition");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return res;
        }

        public void Validate_EPR_Entry_Failed(int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA, TestCaseHelper.PDTestResult objTestCase1, TestCaseHelper.PDTestResult objtestCase2, int iStartIndex, int iStopIndex, int testCondition, TestCaseHelper.PDTestResult testCondRes)
        {
            try
            {
                for (int iamsindex = 0; iamsindex < GetAMSList_PortA.Count; iamsindex++)
                {
                    if (GetAMSList_PortA[iamsindex].m_AMSName == AMSName.EPR_Mode_Reserved)
                    {
                        var eprResrv = GetAMSList_PortA[iamsindex];
                        break;
                    }
                }
                // Uses the full message list rather than the condition's packet window.
                var getMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The capability check writes into assertion 1. When the UUT is not capable,
                // assertion 2 is set to Not_Done and no EPR_Mode scan runs.
                bool checkEPRCap = objEprSrcHelper.EPR_ModeCapable(objTestCase1, getMsgList, testCondition, false);
                if (checkEPRCap)
                {
                    // The boolean this call returns is discarded.
                    Check_Tester_Initiated_EPR_Mode(iStAMS, iSpAMS, objTestCase1, objtestCase2, iStartIndex, iStopIndex);
                }
                else
                {
                    objtestCase2.UpdateTestResult(TestResult.Not_Done);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private bool Check_Tester_Initiated_EPR_Mode(int iStAMS, int iSpAMS, TestCaseHelper.PDTestResult objTestCase1, TestCaseHelper.PDTestResult objtestCase2, int iStartIndex, int iStopIndex)
        {
            // Cleared when the Action or Data field is wrong; the SoftReset and timing checks run
            // only while it stays true.
            bool eFInalRes = true;
            try
            {
                var getMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                PDMessage testerEprMode = null;
                // Looks for the first tester-sent EPR_Mode on SOP (sopType 0) from startindex + 1
                // to the end of the whole list.
                for (int k = startindex + 1; k < getMsgList.Count; k++)
                {
                    if (getMsgList[k].msgType == MsgType.EPR_Mode && getMsgList[k].sopType == 0 &&
                        getMsgList[k].IsTesterMsg)
                    {
                        testerEprMode = getMsgList[k];
                        // The match's global index becomes both the new startindex and the start
                        // of the later SoftReset search.
                        startindex = testerEprMode.ActualGlobalIndex;
                        break;
                    }
                }

                if (testerEprMode != null)
                {
                    PDOElement testerEprModeActionElem = new PDOElement();
                    // Both fields are read through out parameters; the return values of the Try
                    // calls are not checked.
                    SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(testerEprMode.PdoList, PDOEnum.PDOEPR_ModeAction, out testerEprModeActionElem);
                    PDOElement testerEprModeDataElem = new PDOElement();
                    SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(testerEprMode.PdoList, PDOEnum.PDOEPR_ModeData, out testerEprModeDataElem);

                    #region Enter validations

                    // Action 0 means Enter. A wrong value fails both assertions and clears
                    // eFInalRes.
                    if (testerEprModeActionElem.DecValue == 0)
                    {
                        objTestCase1.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        objTestCase1.UpdateTestResult(TestResult.Failed);
                        objTestCase1.UpdateTestDesc($"Action field should be set to 0 (Enter) but it is {testerEprModeActionElem.DecValue} at protocol index {testerEprMode.ActualGlobalIndex}");
                        objtestCase2.UpdateTestResult(TestResult.Failed);
                        eFInalRes = false;
                    }

                    // Data 140 means 140 W. A wrong value fails both assertions and clears
                    // eFInalRes.
                    if (testerEprModeDataElem.DecValue == 140)
                    {
                        objTestCase1.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        objTestCase1.UpdateTestResult(TestResult.Failed);
                        objTestCase1.UpdateTestDesc($"Data field should be set to 140 (140W) but it is {testerEprModeDataElem.DecValue} at protocol index {testerEprMode.ActualGlobalIndex}");
                        objtestCase2.UpdateTestResult(TestResult.Failed);
                        eFInalRes = false;
                    }

                    #endregion Enter validations

                    #region Check for reset and time interval

                    if (eFInalRes)
                    {
                        bool isUutSent = false;
                        PDMessage uutSoftReset = null;

                        // Takes the first SoftReset not sent by the tester, searching from the
                        // EPR_Mode's index onward with no SOP filter.
                        for (int iMsg = startindex; iMsg < getMsgList.Count; iMsg++)
                        {
                            if (getMsgList[iMsg].msgType == MsgType.SoftReset && !getMsgList[iMsg].IsTesterMsg)
                            {
                                isUutSent = true;
                                uutSoftReset = getMsgList[iMsg];
                                break;
                            };
                        }

                        if (isUutSent)
                        {
                            objtestCase2.MapPacketDetails(uutSoftReset);

                            #region Below code validates SoftReset AMS
                            // Describes the GoodCRC whose secondary type is EPR_Mode, which is the
                            // acknowledgement of the tester's EPR_Mode.
                            ValidateMsgSeq validateGoodCrc = new ValidateMsgSeq(MsgType.GoodCRC, false, 0,
                                MsgTypeSec: MsgTypeSec.EPR_Mode);

                            // The GoodCRC search is limited to SOP packets and starts at the
                            // EPR_Mode's global index.
                            var eraGoodCrc = m_ObjPD2Helper.objHelper.Get_PDMessage(
                                m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateGoodCrc, sop_type: SOP_TYPE.SOP,
                                LoopType: null, IndexToStartSearch: testerEprMode.ActualGlobalIndex);


                            if (eraGoodCrc != null)
                            {
                                double eEprModeRcvTimeInMs = eraGoodCrc.dStopTime;
                                double eUutRespRcvTimeInMs = uutSoftReset.dStopTime;
                                // Math.Abs makes the check independent of order. For example, stop
                                // times of 3.100 and 3.112 give 0.012, which passes against 0.015,
                                // while 3.100 and 3.120 give 0.020, which fails.
                                double errTimeDiffInMs = Math.Abs(eEprModeRcvTimeInMs - eUutRespRcvTimeInMs);
                                double maxTimeDiff = 0.015;
                                if (errTimeDiffInMs > maxTimeDiff)
                                {
                                    objtestCase2.UpdateTestDesc($"UUT does not send {uutSoftReset.msgType} message within " +
                                        $"Expected: {maxTimeDiff}ms, Obtained: {errTimeDiffInMs}ms at protocol index {testerEprMode.ActualGlobalIndex}");
                                    objtestCase2.UpdateTestResult(TestResult.Failed);
                                }
                                else
                                {
                                    objtestCase2.UpdateTestResult(TestResult.Passed);
                                    objtestCase2.UpdateTestDesc($"UUT sends a {uutSoftReset.msgType} message at protocol index {uutSoftReset.ActualGlobalIndex}");
                                }
                            }
                            else
                            {
                                // A missing GoodCRC fails assertion 2 without any timing check.
                                objtestCase2.UpdateTestDesc($"Check the {MsgType.GoodCRC} for the {testerEprMode.msgType} at protocol index {testerEprMode.ActualGlobalIndex}");
                                objtestCase2.UpdateTestResult(TestResult.Failed);
                            }
                            #endregion Below code validates SoftReset AMS
                        }
                        else
                        {
                            // No UUT SoftReset appears after the tester's EPR_Mode in the message
                            // list.
                            objtestCase2.UpdateTestResult(TestResult.Failed);
                            objtestCase2.UpdateTestDesc($"DUT failed to initiate the {MsgType.SoftReset} message");
                        }
                    }

                    #endregion Check for reset and time interval
                }
                else
                {
                    // No tester EPR_Mode was found after startindex, so both assertions fail;
                    // eFInalRes stays true on this path.
                    objTestCase1.UpdateTestResult(TestResult.Failed);
                    objTestCase1.UpdateTestDesc($"Check the Tester initiated {MsgType.EPR_Mode} (Enter) message and confirm the failure");
                    objtestCase2.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return eFInalRes;
        }
    }
}
