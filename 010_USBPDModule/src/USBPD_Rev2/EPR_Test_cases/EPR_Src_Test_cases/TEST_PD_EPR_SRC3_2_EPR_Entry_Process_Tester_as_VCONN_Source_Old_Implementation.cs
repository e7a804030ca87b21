/*
 * Checks a recorded USB PD capture in which the tester starts EPR mode entry while acting as VCONN
 * source, and grades thirteen numbered checks for each supported PD mode. Configure runs the rest
 * of setup only when the VIF EPR support check and the captive cable check both pass, and then
 * queues the test-init command. Validate later walks the captured port A message list and AMS
 * list. For each mode entry it finds the message and AMS index ranges, builds fresh check results
 * and hands them to validate_Interrupt_by_EPR_Mode_Entry_Process_tstVconn. That method runs the
 * sub-validators in a fixed order and passes a shared testStatus flag through them by reference: a
 * false flag makes the VCONN swap and Discover ID validators return without touching their checks,
 * while the Enter, source capability, exit and Source_Capabilities validators run regardless.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case whose Configure and Validate overrides do the work; m_ObjPD2Helper, m_ObjConfHelp
    /// and objEprSrcHelper are inherited members, since this non-partial class does not declare
    /// them.
    /// </summary>
    class TEST_PD_EPR_SRC3_2_EPR_Entry_Process_Tester_as_VCONN_Source_Old_Implementation : USBPD_2_TestCase
    {
        #region Members

        #endregion

        #region Constructor

        #endregion
        /// <summary>
        /// Current PD spec revision of the implementation
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Sets the spec revision to Rev_2_1_v1_6 and copies the host's current firmware
        /// implementation flag, so both are in place before Configure or Validate runs.
        /// </summary>
        public TEST_PD_EPR_SRC3_2_EPR_Entry_Process_Tester_as_VCONN_Source_Old_Implementation(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.Rev_2_1_v1_6;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #region Configure
        /// <summary>
        /// Returns true only when both gate checks pass, and only then applies the condition count,
        /// the command group and the base configuration. An exception thrown after status is set,
        /// for example from base.Configure, is logged and Configure still returns true. One thrown
        /// earlier returns false.
        /// </summary>
        public override bool Configure()
        {
            bool status = false;
            try
            {
                // Both gate checks get true as their second argument, and the captive cable check
                // runs only when the EPR support check has passed.
                bool result = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);

                if (result)
                {
                    // update true in report on passing   captive cable
                    bool captivecable = m_ObjPD2Helper.captiveCableCheck(ObjTestResults, true);
                    if (captivecable)
                    {
                        status = true;
                        // Two test conditions match the two condition results Validate builds:
                        // mode index 0 reports under the first and every later index under the
                        // second.
                        m_ObjPD2Helper.TestConditionCount = 2;
                        ConstructAfterPDCMessageGroup();
                        // base.Configure runs last, after the init command has been added to the
                        // group.
                        base.Configure();
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return status;
        }
        #endregion
        #region Construct
        /// <summary>
        /// Converts local step id 12 into a test id for this test case enum and adds a test-init
        /// command that carries the captive cable flag. Configure does not read the returned
        /// Status.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool Status = false;
            try
            {
                int stID = 12;
                int testID = m_ObjPD2Helper.SetTestId(stID, ObjTestCaseDetails.TestCaseEnum);
                // IscaptiveCable is read through .Value; if it holds no value, the
                // InvalidOperationException is caught and logged below and no command is added.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testID, m_ObjPD2Helper.IscaptiveCable.Value,true);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return Status;
        }
        #endregion
        #region Validate
        /// <summary>
        /// Builds the report tree: a main result holding two condition results, each holding the
        /// thirteen checks of the modes mapped to it. If an exception is thrown inside the loop, it
        /// is logged and the main result comes back without either condition result attached,
        /// because the AddTest calls come after the loop.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult mainTestRes = new PDTestResult("EPR Entry Process - Tester as VCONN Source", "");
            try
            {
                m_ObjPD2Helper.Updatechunkdetails(true, true);
                base.Validate();
                // The condition names come from the EPR source helper for SRC1 and SRC2; the
                // second condition collects every mode after the first.
                PDTestResult testCond1Res = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.TestConditionSRC1), "");
                PDTestResult testCond2Res = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.TestConditionSRC2), "");

                // These are declared once, but each pass assigns a new set at the top of the
                // iteration, so one mode's verdicts never land in the next mode's results.
                PDTestResult testCase_Check1 = null, testCase_Check2 = null, testCase_Check3 = null, testCase_Check4 = null, testCase_Check5 = null, testCase_Check6 = null, testCase_Check7 = null, testCase_Check8 = null, testCase_Check9 = null, testCase_Check10 = null, testCase_Check11 = null, testCase_Check12 = null, testCase_Check13 = null;

                var GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // The mode dictionary is copied to a list so TestCaseNum can index it; the same
                // number is passed to the helper calls as the mode index.
                List<KeyValuePair<int, PDModeDetails>> listPDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // The count is taken once and handed to the sub-validators as the exclusive upper
                // bound for message indexes. For a count of 50, index 49 is usable and index 50 is
                // rejected.
                int totalMsgListCount = totalMsgList.Count;
                int iStAMS = 0;
                int iSpAMS = 0;
                PD_Spec_Revision revn = PD_Spec_Revision.NONE;
                for (int TestCaseNum = 0; TestCaseNum < listPDModeDetails.Count; TestCaseNum++)
                {
                    PDTestResult TestCondRes = null;
                    int testCondStart = 0, testCondStop = 0;

                    // Finds the start and stop message indexes for this mode in the captured list;
                    // here they are used only to map the condition result to its packet range.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(TestCaseNum, out testCondStart, out testCondStop, totalMsgList);
                    // With three modes, index 0 maps to testCond1Res and indexes 1 and 2 both map
                    // to testCond2Res, so the second condition gathers two full sets of thirteen
                    // checks.
                    if (TestCaseNum == 0)
                    {
                        TestCondRes = testCond1Res;
                        m_ObjPD2Helper.TestConditionMapping(TestCondRes, totalMsgList, testCondStart, testCondStop, TestCaseNum);
                    }
                    else
                    {
                        TestCondRes = testCond2Res;
                        m_ObjPD2Helper.TestConditionMapping(TestCondRes, totalMsgList, testCondStart, testCondStop, TestCaseNum);
                    }

                    testCase_Check1 = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.2#1");
                    testCase_Check2 = new PDTestResult("Accept Message", "TEST.PD.EPR.SRC3.2#2");
                    testCase_Check3 = new PDTestResult("UUT does not present VCONN", "TEST.PD.EPR.SRC3.2#3");
                    testCase_Check4 = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.2#4");
                    testCase_Check5 = new PDTestResult("Vconn_Swap message", "TEST.PD.EPR.SRC3.2#5");
                    testCase_Check6 = new PDTestResult("UUT Discover ID message", "TEST.PD.EPR.SRC3.2#6");
                    testCase_Check7 = new PDTestResult("EPR Mode Enter Succeeded message", "TEST.PD.EPR.SRC3.2#7");
                    testCase_Check8 = new PDTestResult("EPR Source Cap message", "TEST.PD.EPR.SRC3.2#8");
                    testCase_Check9 = new PDTestResult("UUT establishes EPR contract", "TEST.PD.EPR.SRC3.2#9");
                    testCase_Check10 = new PDTestResult("Accept message", "TEST.PD.EPR.SRC3.2#10");
                    testCase_Check11 = new PDTestResult("PS_RDY message", "TEST.PD.EPR.SRC3.2#11");
                    testCase_Check12 = new PDTestResult("Source Capabilities message", "TEST.PD.EPR.SRC3.2#12");
                    testCase_Check13 = new PDTestResult("UUT completes the contract negotiation", "TEST.PD.EPR.SRC3.2#13");


                    iStAMS = -1;
                    revn = listPDModeDetails[TestCaseNum].Value.rev;

                    iSpAMS = -1;
                    // The AMS start and stop indexes found here bound every GetDesiredAMS search
                    // made for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(TestCaseNum, out iStAMS, out iSpAMS, GetAMSList_PortA);


                    // Looks for the EPR_Mode_Enter_Succeeded AMS inside this mode's AMS range, in
                    // any completion state.
                    GetDesiredAMS_Param checkParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter_Succeeded, SOP_TYPE.SOP, false, false);
                    var amsCurrent = m_ObjPD2Helper.GetDesiredAMS(checkParam, false, 0, AMSStatus.All, is_ProtocolIndUpd: true, isUpdatePrevInd: true);

                    if (amsCurrent != null)
                    {
                        // Adds a Discover_ID VDM entry keyed to that AMS index to the helper's
                        // IgnoreList. The list grows on each pass and is not cleared here, so
                        // entries from earlier modes stay in it.
                        ComValIgnMod tmpIngor = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.DataObj_index, false, null, false, AMSName.Discover_ID, MsgType.VDM, VDM_CMD.Discover_ID, VDM_CMD_Type.Reserved);
                        m_ObjPD2Helper.IgnoreList.Add(tmpIngor);
                    }

                    // All thirteen checks and the condition result are filled in place through
                    // their references; nothing is returned.
                    validate_Interrupt_by_EPR_Mode_Entry_Process_tstVconn(iStAMS, iSpAMS, GetAMSList_PortA, testCase_Check1, testCase_Check2, testCase_Check3, testCase_Check4, testCase_Check5, testCase_Check6, testCase_Check7, testCase_Check8, testCase_Check9, testCase_Check10, testCase_Check11, testCase_Check12, testCase_Check13, TestCondRes, TestCaseNum, totalMsgList, totalMsgListCount);


                    // Attaches this mode's thirteen checks to its condition result in numeric
                    // order.
                    UpdateTestResult(TestCondRes
                   , testCase_Check1, testCase_Check2, testCase_Check3, testCase_Check4, testCase_Check5, testCase_Check6, testCase_Check7, testCase_Check8, testCase_Check9, testCase_Check10,
                   testCase_Check11, testCase_Check12, testCase_Check13);

                }

                // Both condition results are attached even when the mode list was empty; in that
                // case they carry no checks.
                mainTestRes.AddTest(testCond1Res);
                mainTestRes.AddTest(testCond2Res);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the main result is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return mainTestRes;
        }
        /// <summary>
        /// Adds the checks in the order given, and that order becomes their order under the
        /// condition result. The method is static because it touches only its arguments.
        /// </summary>
        private static void UpdateTestResult(PDTestResult mainTestRes, PDTestResult objtestCase_Check1, PDTestResult objtestCase_Check2, PDTestResult objtestCase_Check3, PDTestResult objtestCase_Check4, PDTestResult objtestCase_Check5, PDTestResult objtestCase_Check6, PDTestResult objtestCase_Check7, PDTestResult objtestCase_Check8, PDTestResult objtestCase_Check9, PDTestResult objtestCase_Check10, PDTestResult objtestCase_Check11, PDTestResult objtestCase_Check12, PDTestResult objtestCase_Check13)
        {
            mainTestRes.AddTest(objtestCase_Check1);
            mainTestRes.AddTest(objtestCase_Check2);
            mainTestRes.AddTest(objtestCase_Check3);
            mainTestRes.AddTest(objtestCase_Check4);
            mainTestRes.AddTest(objtestCase_Check5);
            mainTestRes.AddTest(objtestCase_Check6);
            mainTestRes.AddTest(objtestCase_Check7);
            mainTestRes.AddTest(objtestCase_Check8);
            mainTestRes.AddTest(objtestCase_Check9);
            mainTestRes.AddTest(objtestCase_Check10);
            mainTestRes.AddTest(objtestCase_Check11);
            mainTestRes.AddTest(objtestCase_Check12);
            mainTestRes.AddTest(objtestCase_Check13);
        }
        #region other than captive cable
        /// <summary>
        /// Validates the EPR mode entry process with the Tester as VCONN source
        /// </summary>
        /// <param name="iStAMS">Index of the PD chunk containing the First PD message of the data sequence</param>
        /// <param name="iSpAMS">Index of the PD Chunk containing the last PD message of the data sequence</param>
        /// <param name="GetAMSList_PortA">List of AMS sequence Element</param>
        /// <param name="testCondRes">Result of the test condition</param>
        /// <param name="tstCondInd">Index of the test condition</param>
        /// <param name="totalMsgList">TotalMsgList</param>
        /// <param name="totalMsgListCount">Count TotalMsgList  check  While Loop totalMsgListCount, bounds for totalMsgList </param>

        public void validate_Interrupt_by_EPR_Mode_Entry_Process_tstVconn(int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA, PDTestResult asrt1Res, PDTestResult asrt2Res, PDTestResult asrt3Res, PDTestResult asrt4Res, PDTestResult asrt5Res, PDTestResult asrt6Res, PDTestResult asrt7Res, PDTestResult asrt8Res, PDTestResult asrt9Res, PDTestResult asrt10Res, PDTestResult asrt11Res, PDTestResult asrt12Res, PDTestResult asrt13Res, PDTestResult testCondRes, int tstCondInd, List<PDMessage> totalMsgList, int totalMsgListCount)
        {
            // Checks run in protocol order: VCONN swap Accept and PS_RDY (2 and 3), EPR_Mode Enter
            // (4), VCONN swap inside Enter (5), cable Discover ID (6), Enter succeeded (7), EPR
            // source capabilities (8 and 9), request Accept and PS_RDY (10 and 11), then check 12,
            // written by both the exit and the Source_Capabilities validators, and 13. An
            // exception from a sub-validator that has no try of its own is caught here and skips
            // every later check.
            try
            {
                // EPR_ModeCapable fills check 1 and its result gates the rest. When it returns
                // false, the condition is marked not tested and checks 1 to 12 not covered, while
                // check 13 is left as constructed.
                bool isDiscID_Rcvd = objEprSrcHelper.EPR_ModeCapable(asrt1Res, totalMsgList, tstCondInd);

                if (isDiscID_Rcvd)
                {
                    bool testStatus = true;
                    // testStatus starts true and is passed by reference through the chain;
                    // ValidateUUTVconnSwapAcceptMsg both updates it through ref and returns it, so
                    // the assignment stores the same value again.
                    testStatus = ValidateUUTVconnSwapAcceptMsg(iStAMS, iSpAMS, asrt2Res, asrt3Res, ref testStatus, totalMsgList,  totalMsgListCount);
                    // isTstrInit true marks the Enter as tester-initiated: a negative first
                    // element index is graded NT, and the response check inside is graded as the
                    // PUT's, with Fail. The returned AMS may be null and feeds checks 7 and 8.
                    AtomicMessageSequence amsCurrent = CheckEPREnterSequence(iStAMS, iSpAMS, asrt4Res, testCondRes, true, ref testStatus);

                    // This validator takes the count by value and never clears testStatus, so a
                    // missing VCONN swap fails check 5 without blocking check 6.
                    ValidateUUTVconnSwapMsg(iStAMS, iSpAMS, asrt5Res, totalMsgListCount, ref testStatus);
                    // Check 6 runs only if testStatus is still true; a failure in checks 2 and 3,
                    // or an EPRMODE_EnterFailed response, leaves check 6 untouched.
                    testStatus = ValidateUUTdiscoverIDMessage(iStAMS, iSpAMS, asrt6Res, testCondRes, testStatus, ref totalMsgListCount);

                    m_ObjPD2Helper.EPREnterSuccessSeqCheck(asrt7Res, amsCurrent);

                    // Fills check 8 from the Enter AMS and returns an EPR source capabilities AMS
                    // or null.
                    AtomicMessageSequence EPRSource_CapAMS = m_ObjPD2Helper.EPRSourceCapValidation(asrt8Res, amsCurrent, false);
                    if (EPRSource_CapAMS != null)
                    {
                        // Check 9 depends only on completion status; an incomplete AMS also has
                        // its missing steps reported through UpdateInComplete_Seq.
                        if (EPRSource_CapAMS.AMSCompletionStatus == AMSStatus.Complete)
                        {
                            asrt9Res.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            asrt9Res.UpdateTestResult(TestResult.Fail);
                            m_ObjPD2Helper.UpdateInComplete_Seq(asrt9Res, EPRSource_CapAMS);
                        }
                        objEprSrcHelper.CP13(iSpAMS, asrt9Res, EPRSource_CapAMS);
                    }
                    else
                    {
                        // Without that AMS, check 9 is not tested and checks 10 to 12 are not
                        // covered, but the calls below still run and update checks 10 to 12 again.
                        asrt9Res.UpdateTestResult(TestResult.NT);
                        asrt9Res.UpdateTestDesc($"Check the EPR_Source_Cap AMS and confirm the failure", isDetailedDesNeeded: false);
                        asrt10Res.UpdateTestResult(TestResult.NC);
                        asrt11Res.UpdateTestResult(TestResult.NC);
                        asrt12Res.UpdateTestResult(TestResult.NC);
                    }

                    // Checks 10 and 11 go into the parameters named asrt7Res and asrt8Res.
                    ValidateUUTeprSourceCapMessage(iStAMS, iSpAMS, asrt10Res, asrt11Res, testCondRes, totalMsgList, ref totalMsgListCount, ref testStatus, m_ObjPD2Helper);

                    // Check 12 is written first by the exit validator and then again by the
                    // Source_Capabilities validator, which also sets check 13.
                    testStatus = ValidateEPRModeExitMessage(iStAMS, iSpAMS, asrt12Res, testCondRes, totalMsgList, ref totalMsgListCount, testStatus, m_ObjPD2Helper);
                    ValidateSourceCapMessage(iStAMS, iSpAMS, asrt12Res, asrt13Res, testCondRes, totalMsgList, ref totalMsgListCount, ref testStatus);                    
                }
                else
                {
                    testCondRes.UpdateTestResult(TestResult.NT);
                    testCondRes.UpdateTestDesc("Tester did not initiate EPR Enter message", isDetailedDesNeeded: false);
                    asrt1Res.UpdateTestResult(TestResult.NC);
                    asrt2Res.UpdateTestResult(TestResult.NC);
                    asrt3Res.UpdateTestResult(TestResult.NC);
                    asrt4Res.UpdateTestResult(TestResult.NC);
                    asrt5Res.UpdateTestResult(TestResult.NC);
                    asrt6Res.UpdateTestResult(TestResult.NC);
                    asrt7Res.UpdateTestResult(TestResult.NC);
                    asrt8Res.UpdateTestResult(TestResult.NC);
                    asrt9Res.UpdateTestResult(TestResult.NC);
                    asrt10Res.UpdateTestResult(TestResult.NC);
                    asrt11Res.UpdateTestResult(TestResult.NC);
                    asrt12Res.UpdateTestResult(TestResult.NC);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }               
        /// <summary>
        /// UUT VCONN swap Message
        /// </summary>
        /// <param name="iStAMS">Index of the PD chunk containing the First PD message of the data sequence</param>
        /// <param name="iSpAMS">Index of the PD Chunk containing the last PD message of the data sequence</param>
        /// <param name="asrt5Res">object of type Pdtest_result </param>
        /// <param name="totalMsgListCount">Count TotalMsgList  check  While Loop totalMsgListCount, bounds for totalMsgList </param>
        private void ValidateUUTVconnSwapMsg(int iStAMS, int iSpAMS, PDTestResult asrt5Res, int totalMsgListCount, ref bool testStatus)
        {
            // Looks for the tester's EPR_Mode_Enter AMS and its Vconn_Swap child on SOP. If the
            // Enter AMS is absent, check 5 is left as constructed.
            if (testStatus)
            {
                GetDesiredAMS_Param vcon_ams = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP, false);
                var amsCurrent1 = m_ObjPD2Helper.GetDesiredAMS(vcon_ams, true, 0, AMSStatus.All, true, true);

                if (amsCurrent1 != null)
                {
                    var AMS_Temp = amsCurrent1.GetDesiredChildList(AMSName.Vconn_Swap, SOP_TYPE.SOP);
                    if (AMS_Temp != null)
                    {
                        // The first element's message index is used without a range test; an index
                        // outside the list throws, and the caller's catch logs it, which ends the
                        // remaining checks.
                        PDMessage ptrmsg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AMS_Temp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                        asrt5Res.UpdateTestResult(TestResult.Pass);
                        asrt5Res.UpdateTestDesc($"UUT sent {MsgType.Vconn_Swap} message");
                        asrt5Res.MapPacketDetails(ptrmsg1);
                        objEprSrcHelper.CP6(iSpAMS, asrt5Res, AMS_Temp);
                    }
                    else
                    {
                        asrt5Res.UpdateTestResult(TestResult.Fail);
                        asrt5Res.UpdateTestDesc($"Vconn swap AMS not found");
                    }
                }
            }
        }

        /// <summary>
        /// UUT Check Discover ID Message 
        /// </summary>
        /// <param name="iStAMS">Index of the PD chunk containing the First PD message of the data sequence</param>
        /// <param name="iSpAMS">Index of the PD Chunk containing the last PD message of the data sequence</param>
        /// <param name="asrt6Res">object of type Pdtest_result </param>
        /// <param name="testCondRes">object of type Pdtest_result </param>
        /// <param name="testStatus"></param>
        /// <param name="totalMsgListCount">Count TotalMsgList  check  While Loop totalMsgListCount, bounds for totalMsgList </param>
        private bool ValidateUUTdiscoverIDMessage(int iStAMS, int iSpAMS, PDTestResult asrt6Res, PDTestResult testCondRes, bool testStatus, ref int totalMsgListCount)
        {
            // Looks for a Discover_ID child on SOP_Prime inside the tester's EPR_Mode_Enter AMS.
            // Only a UUT VDM on SOP_Prime counts as the request, and the tester's reply is
            // expected two entries later.
            if (testStatus)
            {

                GetDesiredAMS_Param vcon_ams = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP, false);
                var amsCurrent1 = m_ObjPD2Helper.GetDesiredAMS(vcon_ams, true, 0, AMSStatus.All, true, true);
                if (amsCurrent1 != null)
                {
                    // SOP_Prime limits this child search to cable-addressed traffic, unlike the
                    // SOP Vconn_Swap child searched for check 5.
                    var AMS_Temp = amsCurrent1.GetDesiredChildList(AMSName.Discover_ID, SOP_TYPE.SOP_Prime);
                    if (AMS_Temp != null)
                    {
                        int iUUTDiscID = AMS_Temp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Valid indexes lie in [0, totalMsgListCount). With a count of 40, index
                        // 39 goes on, while 40 or -1 fail check 6 and clear testStatus.
                        if (iUUTDiscID < 0 || !(iUUTDiscID < totalMsgListCount))
                        {
                            asrt6Res.UpdateTestResult(TestResult.Fail);
                            asrt6Res.UpdateTestDesc("UUT did not initiate Discover ID initiator message");
                            testStatus = false;
                        }
                        else
                        {
                            PDMessage ptrmsg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTDiscID];
                            // If the indexed message is not a UUT VDM on SOP_Prime, check 6 gets
                            // no update and testStatus stays true.
                            if (ptrmsg2.msgType == MsgType.VDM && !ptrmsg2.IsTesterMsg && ptrmsg2.sopType == SOP_TYPE.SOP_Prime)
                            {
                                if (ptrmsg2 != null)
                                {

                                    // When the reply slot, index + 2, is at or past the count,
                                    // check 6 gets no update and testStatus is unchanged; index 38
                                    // with a count of 40 is such a case.
                                    if (iUUTDiscID+2 >= totalMsgListCount)
                                    {
                                    }
                                    else
                                    {
                                        PDMessage ptrmsg3 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTDiscID + 2];

                                        // The reply must be a tester VDM on SOP_Prime. Its VDO2
                                        // object is checked for the passive cable type, the
                                        // VDO_Max20V voltage enum and a set EPR mode capable bit.
                                        if (ptrmsg3.msgType == MsgType.VDM && ptrmsg3.IsTesterMsg && ptrmsg3.sopType == SOP_TYPE.SOP_Prime)
                                        {
                                            m_ObjPD2Helper.CheckPDOElement(asrt6Res, PDOEnum.UFP_VDO_TT, (double)TypeOFCableResp.PassiveCable, ptrmsg3, (int)VDO_MsgIndex.VDO2, true, "the Tester replied as Passive Cable with Vbus Current Handling Capability set to 10");
                                            m_ObjPD2Helper.CheckPDOElement(asrt6Res, PDOEnum.DFP_VDO_tt2, (double)VDO_VMPowerEPRmode.VDO_Max20V, ptrmsg3, (int)VDO_MsgIndex.VDO2, true, "the Tester replied as Passive Cable with Maximum VBUS Voltage set to 11");
                                            objEprSrcHelper.ValidateEPRmodeCapableBit(asrt6Res, true, ptrmsg3, (int)MsgType.VDM, (int)VDO_MsgIndex.VDO2);
                                        }
                                        else
                                        {
                                            asrt6Res.UpdateTestResult(TestResult.Fail);
                                            asrt6Res.UpdateTestDesc(string.Format("Tester did not initiate Discover ID ACK Response message at protocol index {0}", ptrmsg2.ActualGlobalIndex));
                                            testStatus = false;
                                        }
                                    }
                                }
                                else
                                {
                                    asrt6Res.UpdateTestResult(TestResult.Fail);
                                    asrt6Res.UpdateTestDesc(string.Format("Response message not found for UUT initiated Discover ID at protocol index{0}", ptrmsg2.ActualGlobalIndex));
                                    testStatus = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing Discover_ID child fails check 6 and clears testStatus, which
                        // is then returned to the caller.
                        asrt6Res.UpdateTestResult(TestResult.Fail);
                        asrt6Res.UpdateTestDesc("UUT did not initiate the Discover ID message / Check the Discover ID AMS");
                        testStatus = false;
                    }

                }
                else
                {
                    asrt6Res.UpdateTestResult(TestResult.Fail);
                    asrt6Res.UpdateTestDesc("UUT did not initiate Discover ID message");
                    testStatus = false;
                }
            }
            return testStatus;
        }
        /// <summary>
        /// UUT EPR Exit Message 
        /// </summary>
        /// <param name="iStAMS">Index of the PD chunk containing the First PD message of the data sequence</param>
        /// <param name="iSpAMS">Index of the PD Chunk containing the last PD message of the data sequence</param>
        /// <param name="asrt12Res">object of type Pdtest_result </param>
        /// <param name="testCondRes">object of type Pdtest_result </param>
        /// <param name="totalMsgList">TotalMsgList</param>
        /// <param name="totalMsgListCount">Count TotalMsgList  check  While Loop totalMsgListCount, bounds for totalMsgList </param>
        /// <param name="testStatus">status of the test condition</param>
        /// <param name="objValHelper">Object of the PDValidation helper</param>
        /// <returns></returns>
        private bool ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, PDTestResult asrt12Res, PDTestResult testCondRes, List<PDMessage> totalMsgList, ref int totalMsgListCount, bool testStatus, PDValidationHelper objValHelper)
        {
            // Finds the EPR_Mode_Exit AMS and grades check 12 from its first message, which may
            // come from either the UUT or the tester. Each branch finds a GoodCRC for EPR_Mode
            // after that message before checking fields.
            GetDesiredAMS_Param source_cap1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit, SOP_TYPE.SOP, false);
            var eprSourceCapAMS = m_ObjPD2Helper.GetDesiredAMS(source_cap1, true, 0, AMSStatus.All, true, true);
            if (eprSourceCapAMS != null)
            {
                int iUUTRespMsgIndx = eprSourceCapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                // Index 0 is rejected here as well as negative values, so valid values run from 1
                // to count - 1.
                if (iUUTRespMsgIndx <= 0 || !(iUUTRespMsgIndx < totalMsgListCount))
                {
                    asrt12Res.UpdateTestResult(TestResult.Fail);
                    asrt12Res.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                    testStatus = false;
                }
                else
                {
                    PDMessage respmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTRespMsgIndx];
                    // A UUT-sent EPR_Mode and a tester-sent one are told apart only by
                    // IsTesterMsg; both get the same field checks.
                    if (respmsg.msgType == MsgType.ExtndControlMsg && respmsg.msgTypeSec == MsgTypeSec.EPRMODE && !respmsg.IsTesterMsg)
                    {
                        ValidateMsgSeq validMsgEPREnter = new ValidateMsgSeq(MsgType.Gdcrc, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);

                        PDMessage ptrmsg_Cable = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgEPREnter, SOP_TYPE.SOP, null, respmsg.ActualGlobalIndex);


                        double portaGdCRCtime = respmsg.dStartTime;
                        double cablegdCRCtime = ptrmsg_Cable.dStopTime;

                        cablegdCRCtime = respmsg.dStopTime;
                        double temp_time = portaGdCRCtime - cablegdCRCtime;
                        if (temp_time > 0)
                        {
                            asrt12Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 250ms at protocol index {respmsg.ActualGlobalIndex}");
                            asrt12Res.UpdateTestResult(TestResult.Fail);
                            testStatus = false;
                        }
                        else
                        {
                            // When the timing test passes, two field checks follow on the first
                            // header object: Action equal to ExitMessage and Data equal to
                            // Reserved.
                            objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_MODE_Action, (double)EPR_MODE_Action.ExitMessage, respmsg, (int)EPR_Mode_MsgIndex.MsgHeder1, true, $"Action field set to 5 at protocol index {respmsg.ActualGlobalIndex}");
                            objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_MODE_data, EPR_MODE_data.Reserved, respmsg, (int)EPR_Mode_MsgIndex.MsgHeder1, true, $"Data field set to 0 at protocol index {respmsg.ActualGlobalIndex}");
                        }
                        asrt12Res.MapPacketDetails(respmsg);
                    }
                    else if (respmsg.msgType == MsgType.ExtndControlMsg && respmsg.msgTypeSec == MsgTypeSec.EPRMODE && respmsg.IsTesterMsg)
                    {
                        ValidateMsgSeq validMsgEPREnter = new ValidateMsgSeq(MsgType.Gdcrc, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);

                        PDMessage ptrmsg_Cable = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgEPREnter, SOP_TYPE.SOP, null, respmsg.ActualGlobalIndex);


                        double portaGdCRCtime = respmsg.dStartTime;
                        double cablegdCRCtime = ptrmsg_Cable.dStopTime;

                        cablegdCRCtime = respmsg.dStopTime;
                        double temp_time = portaGdCRCtime - cablegdCRCtime;
                        if (temp_time > 0)
                        {
                            asrt12Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 100ms at protocol index {respmsg.ActualGlobalIndex}");
                            asrt12Res.UpdateTestResult(TestResult.Fail);
                            testStatus = false;
                        }
                        else
                        {
                            objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_MODE_Action, (double)EPR_MODE_Action.ExitMessage, respmsg, (int)EPR_Mode_MsgIndex.MsgHeder1, true, $"Action field set to 5 at protocol index {respmsg.ActualGlobalIndex}");
                            objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_MODE_data, EPR_MODE_data.Reserved, respmsg, (int)EPR_Mode_MsgIndex.MsgHeder1, true, $"Data field set to 0 at protocol index {respmsg.ActualGlobalIndex}");
                        }
                        asrt12Res.MapPacketDetails(respmsg);
                    }
                    else
                    {
                        asrt12Res.UpdateTestResult(TestResult.Fail);
                        asrt12Res.UpdateTestDesc($"Tester/UUT failed to send the EPR_Mode message");
                        testStatus = false;
                    }
                }
            }
            else
            {
                // A missing exit AMS marks check 12 not tested and leaves testStatus as it was,
                // unlike the other failure branches in this method.
                asrt12Res.UpdateTestResult(TestResult.NT);
                asrt12Res.UpdateTestDesc($"Check the Tester inititated {AMSName.EPR_Mode_Exit} and confirm the failure");
            }

            return testStatus;
        }

        /// <summary>
        /// PortA/UUT Source cap send 
        /// </summary>
        /// <param name="iStAMS"> Index of the PD chunk containing the First PD message of the data sequence</param>
        /// <param name="iSpAMS">Index of the PD Chunk containing the last PD message of the data sequence</param>
        /// <param name="asrt12Res"> object of type Pdtest_result </param>
        /// <param name="asrt13Res">object of type Pdtest_result</param>
        /// <param name="testCondRes">object of type Pdtest_result</param>
        /// <param name="totalMsgList">Total Message List, list containing all the captured messages</param>
        /// <param name="totalMsgListCount">Count TotalMsgList  check  While Loop totalMsgListCount, bounds for totalMsgList</param>
        /// <param name="testStatus">Current Test state</param>
        private void ValidateSourceCapMessage(int iStAMS, int iSpAMS, PDTestResult asrt12Res, PDTestResult asrt13Res, PDTestResult testCondRes, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus)
        {
            // Uses the same EPR_Mode_Exit lookup as ValidateEPRModeExitMessage, but accepts only a
            // tester-sent EPR_Mode as the first message; a UUT-sent one fails check 12.
            GetDesiredAMS_Param source_cap1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit, SOP_TYPE.SOP, false);
            var eprSourceCapAMS = m_ObjPD2Helper.GetDesiredAMS(source_cap1, true, 0, AMSStatus.All, true, true);
            if (eprSourceCapAMS != null)
            {

                int iUUTRespMsgIndx = eprSourceCapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                // Here index 0 is accepted. Outside [0, count), check 12 is not tested, check 13
                // is not covered and testStatus is cleared.
                if (iUUTRespMsgIndx < 0 || !(iUUTRespMsgIndx < totalMsgListCount))
                {
                    asrt12Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                    asrt12Res.UpdateTestResult(TestResult.NT);
                    asrt13Res.UpdateTestResult(TestResult.NC);
                    testStatus = false;
                }
                else
                {
                    PDMessage respmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTRespMsgIndx];
                    if (respmsg.msgType == MsgType.ExtndControlMsg && respmsg.msgTypeSec == MsgTypeSec.EPRMODE && respmsg.IsTesterMsg)
                    {

                        ValidateMsgSeq validMsgEPREnter = new ValidateMsgSeq(MsgType.Gdcrc, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);

                        PDMessage ptrmsg_Cable = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgEPREnter, SOP_TYPE.SOP, null, respmsg.ActualGlobalIndex);

                        // The message two entries after the exit message is taken as the UUT's
                        // Source_Capabilities, and its start time is used only when it has that
                        // type.
                        PDMessage ptrmsg_PortA = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTRespMsgIndx + 2];
                        double portaGdCRCtime = 0;
                        if (ptrmsg_PortA.msgType == MsgType.Source_Capabilities)
                            portaGdCRCtime = ptrmsg_PortA.dStartTime;
                        double cablegdCRCtime = ptrmsg_Cable.dStopTime;
                        double temp_time = portaGdCRCtime - cablegdCRCtime;
                        // The gap from the GoodCRC stop to the Source_Capabilities start is
                        // compared with PDSpecLimits.tFirstSourceCap_Max. A gap equal to the limit
                        // passes, and any larger gap fails check 12.
                        if (temp_time > PDSpecLimits.tFirstSourceCap_Max)
                        {
                            asrt12Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode Exit message within 250ms at protocol index {respmsg.ActualGlobalIndex}");
                            asrt12Res.UpdateTestResult(TestResult.Fail);
                            testStatus = false;
                        }
                        else
                        {
                            asrt12Res.UpdateTestResult(TestResult.Pass);
                            asrt12Res.UpdateTestDesc($"Tester sent the GoodCRC of the EPR_Mode Exit message within 250ms at protocol index {respmsg.ActualGlobalIndex}");
                        }
                        asrt12Res.MapPacketDetails(respmsg);
                        objEprSrcHelper.CP11(iSpAMS, asrt13Res, eprSourceCapAMS);
                    }
                    else
                    {
                        // Any other first message, including a UUT-sent EPR_Mode, fails check 12
                        // and leaves check 13 as it was.
                        asrt12Res.UpdateTestResult(TestResult.Fail);
                        asrt12Res.UpdateTestDesc($"UUT did not initiate with Source_Capabilities  message");
                        testStatus = false;
                    }
                }
            }
            else
            {
                // Without the exit AMS, check 12 is not tested, check 13 fails and testStatus is
                // cleared.
                asrt12Res.UpdateTestResult(TestResult.NT);
                asrt12Res.UpdateTestDesc($"Check the Tester initiated {AMSName.EPR_Mode_Exit} and confirm the failure");
                asrt13Res.UpdateTestResult(TestResult.Fail);
                testStatus = false;

            }

        }
        /// <summary>
        /// Finds and grades the EPR_Mode_Enter AMS for check 4 and returns it for the success and
        /// source capability checks. When the first search finds nothing, a second search, with
        /// protocol index updating off and the tester flag forced true, looks for the AMS only to
        /// report it as incomplete. If that also fails, the condition result takes check 4's
        /// current verdict.
        /// </summary>
        private AtomicMessageSequence CheckEPREnterSequence(int iStAMS, int iSpAMS, PDTestResult asrt4Res, PDTestResult testCondRes, bool isTstrInit, ref bool testStatus)
        {
            AtomicMessageSequence amsCurrent = null;
            try
            {
                // A tester-initiated Enter grades a negative first index as NT rather than Fail.
                TestResult passFail = TestResult.Fail;
                var entityType = "PUT";
                if (isTstrInit)
                {
                    entityType = "Tester";
                    passFail = TestResult.NT;
                }
                var checkParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP, false);

                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(checkParam, isTstrInit, 0, AMSStatus.All, is_ProtocolIndUpd: true, isUpdatePrevInd: true);

                if (amsCurrent != null)
                {
                    // Only a complete AMS gets its fields checked; an incomplete one is reported
                    // through UpdateInComplete_Seq instead.
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int entrMsgResId = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (entrMsgResId < 0)
                        {
                            asrt4Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt4Res.UpdateTestResult(passFail);
                        }
                        else
                        {
                            var msg_epr_mode_enter = EPREnterFieldsValidation(asrt4Res, amsCurrent);
                            // !isTstrInit is passed so the response is graded as coming from the
                            // other side: for a tester-initiated Enter, a failed entry counts as a
                            // PUT Fail.
                            EPREnterRespValidation(asrt4Res, amsCurrent, !isTstrInit, ref testStatus);                                                       
                            asrt4Res.MapPacketDetails(msg_epr_mode_enter);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt4Res, amsCurrent);

                    }
                }
                else
                {
                    // This retry may return an AMS the first search passed over, and it is used
                    // only for the incomplete-sequence report.
                    amsCurrent = m_ObjPD2Helper.GetDesiredAMS(checkParam, true, 0, AMSStatus.All, is_ProtocolIndUpd: false, isUpdatePrevInd: true);
                    if (amsCurrent != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt4Res, amsCurrent);
                    }
                    else
                    {
                        // The condition result copies whatever verdict check 4 holds at this
                        // point.
                        testCondRes.UpdateTestDesc($"Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        testCondRes.UpdateTestResult(asrt4Res.TestResult);
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return amsCurrent;
        }

        /// <summary>
        /// Reads the first AMS element as the Enter message, maps it, and checks its Action and
        /// Data fields against the Enter values. Returns null if the lookup throws, and the caller
        /// then passes that null to MapPacketDetails.
        /// </summary>
        public PDMessage EPREnterFieldsValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent)
        {
            PDMessage entrymsg = null;
            try
            {
                // ObtainedPDMsgIndex is used directly as a position in the port A message list.
                int entrMsgResId = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                entrymsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[entrMsgResId];
                asrt2Res.MapPacketDetails(entrymsg, null, null, true, "Enter fields validation");
                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_MODE_Action, EuprModeAction.Enter, entrymsg, (int)BD_Entry_MsgIndex.MsgEntry_Header1, is_PD_Ind_Updte: true);
                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_MODE_data, (double)EuprModeData.Enter, entrymsg, (int)BD_Entry_MsgIndex.MsgEntry_Header1, is_PD_Ind_Updte: true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return entrymsg;
        }

        /// <summary>
        /// Reads the second AMS element as the Enter response. Only extended control messages are
        /// graded; any other type leaves the result untouched.
        /// </summary>
        public void EPREnterRespValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent, bool isTester, ref bool testStatus)
        {
            try
            {
                int entrRespMsgResId = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                PDMessage entrymsg = null;
                entrymsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[entrRespMsgResId];

                TestResult passFail = TestResult.Fail;
                var entityType = "PUT";
                if (isTester)
                {
                    entityType = "Tester";
                    passFail = TestResult.NT;
                }

                switch (entrymsg.msgType)
                {
                    case MsgType.ExtndControlMsg:
                        if (entrymsg.msgTypeSec == MsgTypeSec.EPRMODE)
                        {
                            // An EPRMODE response must carry the Negotiation action and Success
                            // data; the action check is made twice.
                            m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_MODE_Action, EuprModeAction.Negotiation, entrymsg, (int)BD_Entry_MsgIndex.MsgEntry_Header1, false);
                            m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_MODE_Action, EuprModeAction.Negotiation, entrymsg, (int)BD_Entry_MsgIndex.MsgEntry_Header1, false);
                            m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.EPR_MODE_data, (double)EuprModeData.Success, entrymsg, (int)BD_Entry_MsgIndex.MsgEntry_Header1, false);
                        }
                        else if (entrymsg.msgTypeSec == MsgTypeSec.EPRMODE_EnterFailed)
                        {
                            // An EPRMODE_EnterFailed response always clears testStatus and is
                            // graded with passFail. The branches below differ only in their
                            // description text, which adds the data value and its description for
                            // every value except 0 and 4.
                            testStatus = false;
                            PDOElement ActionRes = new PDOElement();
                            // The PdoType test that follows decides whether the Data element was
                            // read; any other type gives the missing-field description.
                            UsbPDHelper.TryGetPayloadMsgElement(entrymsg.PdoList, PDOEnum.EPR_MODE_data, out ActionRes);
                            if (ActionRes.PdoType == PDOEnum.EPR_MODE_data)
                            {
                                if (ActionRes.ParamValue == 0 || ActionRes.ParamValue == 4)
                                {
                                    asrt2Res.UpdateTestResult(passFail);
                                    asrt2Res.UpdateTestDesc($"{entityType} responds with {entrymsg}");
                                }
                                else
                                {
                                    asrt2Res.UpdateTestResult(passFail);
                                    asrt2Res.UpdateTestDesc($"{entityType} responds with {entrymsg}. Data field: {ActionRes.ParamValue} {ActionRes.Desc}");
                                }
                            }
                            else
                            {
                                asrt2Res.UpdateTestResult(passFail);
                                asrt2Res.UpdateTestDesc("Data field is missing");
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// USB PD module  PUT Accept Msg 
        /// </summary>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="asrt2Res"></param>
        /// <param name="objtestCase3"></param>
        /// <param name="testStatus"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="totalMsgListCount"></param>
        private bool ValidateUUTVconnSwapAcceptMsg(int iStAMS, int iSpAMS, PDTestResult asrt2Res, PDTestResult objtestCase3, ref bool testStatus, List<PDMessage> totalMsgList, int totalMsgListCount)
        {
            // Grades checks 2 and 3 from the Vconn_Swap AMS. An Accept and then a tester PS_RDY
            // are searched for after its first message, and check 3 is measured only when the
            // PS_RDY is found.
            if (testStatus)
            {
                // The Vconn_Swap AMS is searched at top level within the AMS range, not as a child
                // of the Enter AMS as in ValidateUUTVconnSwapMsg.
                GetDesiredAMS_Param vbus_resp_params = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Vconn_Swap, SOP_TYPE.SOP, false);

                var amsCurrent4 = m_ObjPD2Helper.GetDesiredAMS(vbus_resp_params, true, 0, AMSStatus.All, true, true);

                if (amsCurrent4 != null)
                {

                    int acc_msgind = amsCurrent4.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The first element index must lie in [0, count); outside that range both
                    // checks 2 and 3 fail and testStatus is cleared.
                    if (acc_msgind < 0 || !(acc_msgind < totalMsgListCount))
                    {
                        asrt2Res.UpdateTestResult(TestResult.Fail);

                        asrt2Res.UpdateTestDesc($"Check the {amsCurrent4.m_AMSName} at the AMS index {amsCurrent4.AmsIndex} and confirm the failure");
                        objtestCase3.UpdateTestResult(TestResult.Fail);
                        testStatus = false;
                    }
                    else
                    {
                        PDMessage respmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[acc_msgind];
                        ValidateMsgSeq validMsgPSRdy = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);
                        // The Accept search starts at the swap message's global index.
                        PDMessage accmsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgPSRdy, SOP_TYPE.SOP, null, respmsg.ActualGlobalIndex);

                        if (accmsg != null)
                        {
                            asrt2Res.UpdateTestResult(TestResult.Pass);

                            asrt2Res.UpdateTestDesc($"UUT responded with Accept message");
                            asrt2Res.MapPacketDetails(accmsg);
                        }
                        else
                        {
                            asrt2Res.UpdateTestResult(TestResult.Fail);
                            asrt2Res.UpdateTestDesc("UUT did not respond with Accept message");
                            testStatus = false;
                        }
                        // Check 2 gets a second update from the PS_RDY search, after the one from
                        // the Accept search.
                        validMsgPSRdy = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);
                        PDMessage PsRdyMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgPSRdy, SOP_TYPE.SOP, null, respmsg.ActualGlobalIndex);

                        if (PsRdyMsg != null)
                        {
                            asrt2Res.UpdateTestResult(TestResult.Pass);
                            asrt2Res.UpdateTestDesc($"Tester initiated {MsgType.PS_RDY} message");
                            asrt2Res.MapPacketDetails(PsRdyMsg);
                            // Check 3 is measured from the PS_RDY start time.
                            checktheVoltage_InActiveCCLine(objtestCase3, PsRdyMsg);
                        }
                        else
                        {
                            asrt2Res.UpdateTestResult(TestResult.Fail);
                            asrt2Res.UpdateTestDesc($"Tester did not initiate {MsgType.PS_RDY} message");
                            objtestCase3.UpdateTestResult(TestResult.Fail);
                            testStatus = false;
                        }
                    }
                }
                else
                {
                    // A missing Vconn_Swap AMS marks check 2 not tested and check 3 not covered,
                    // and clears testStatus, so checks 5 and 6 are skipped.
                    asrt2Res.UpdateTestResult(TestResult.NT);
                    asrt2Res.UpdateTestDesc("Vconn swap AMS not found");
                                        objtestCase3.UpdateTestResult(TestResult.NC);
                    testStatus = false;
                }
            }

            return testStatus;
        }

        /// <summary>
        /// Validate the VDUT Bus in presenting sourdce VConn through Inactive CC Line
        /// </summary>
        /// <param name="objtestCase3">Object for removal of vconn</param>
        /// <param name="psrdyMsg">Last Message of Assertion 2 always PS_Rdy</param>
        private void checktheVoltage_InActiveCCLine(PDTestResult objtestCase3, PDMessage psrdyMsg)
        {
            // Samples the VCONN channel of the inactive CC line just after the tester's PS_RDY,
            // and fails check 3 when the average is above 4.
            try
            {
                // The active line number decides which channel counts as the inactive one.
                int iCCLineActive = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();

                LSADC_Channel vbusCCLine = LSADC_Channel.VCONN_CC1;

                // Only a reported active line of 1 selects the CC2 channel, the inactive one. Any
                // other value, including 2 or an unexpected code, reads the CC1 VCONN channel.
                if (iCCLineActive == 1) vbusCCLine = LSADC_Channel.VCONN_CC2;
                // The average starts 0.025 after the PS_RDY start time, with 0.05 as the third
                // argument; a PS_RDY starting at 1.200 gives a start of 1.225.
                double vbussensor = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vbusCCLine, psrdyMsg.dStartTime + 0.025, 0.05);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"iCCLineActive {iCCLineActive}, vbureq {vbussensor} at time {psrdyMsg.dStartTime + 0.025}", 0);

                // The threshold is strict: an average of exactly 4 passes, and 4.2 fails.
                if (vbussensor > 4)
                {
                    objtestCase3.UpdateTestResult(TestResult.Fail);

                    objtestCase3.UpdateTestDesc($"Check the Vconn in Inactive CCLine and confirm the failure at time {psrdyMsg.dStartTime + 0.025}s");
                }
                else
                {
                    objtestCase3.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// UUT source cap check
        /// </summary>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="asrt7Res"></param>
        /// <param name="asrt8Res"></param>
        /// <param name="testCondRes"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="totalMsgListCount"></param>
        /// <param name="testStatus"></param>
        /// <param name="objValHelper"></param>
        private bool ValidateUUTeprSourceCapMessage(int iStAMS, int iSpAMS, PDTestResult asrt7Res, PDTestResult asrt8Res, PDTestResult testCondRes, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus, PDValidationHelper objValHelper)
        {
            // Grades checks 10 and 11, named asrt7Res and asrt8Res here, from the
            // EPR_Source_Capabilities child of the tester's EPR_Mode_Enter AMS. The child's first
            // element is the UUT message and its second is the tester request.
            GetDesiredAMS_Param source_cap = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP, false);

            var eprSourceAMS = m_ObjPD2Helper.GetDesiredAMS(source_cap, true, 0, AMSStatus.All, true, true);

            if (eprSourceAMS != null)
            {
                var Req_Temp = eprSourceAMS.GetDesiredChildList(AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP);

                if (Req_Temp != null)
                {

                    int iUUTRespMsgIndx = Req_Temp.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    // Index 0 is rejected because the entry before the UUT message is read next;
                    // valid values run from 1 to count - 1.
                    if (iUUTRespMsgIndx <= 0 || !(iUUTRespMsgIndx < totalMsgListCount))
                    {
                        asrt7Res.UpdateTestResult(TestResult.Fail);
                        asrt7Res.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                        asrt8Res.UpdateTestResult(asrt7Res.TestResult);
                        testStatus = false;
                    }
                    else
                    {
                        PDMessage respmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTRespMsgIndx];
                        PDMessage messeprcap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iUUTRespMsgIndx - 1];
                        // Work goes on when the first PDO slot is filled or the gap from the
                        // previous entry's stop to this message's start is more than 1; otherwise
                        // neither check is updated here.
                        if (respmsg.PdoList[0] != null || (respmsg.dStartTime - messeprcap.dStopTime) > 1)
                        {
                            // The second element is the tester request. Its index is
                            // range-checked, but the request that is actually graded is the one
                            // found by the scan below.
                            int iTesterReqMsgIndx = Req_Temp.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                            if (iTesterReqMsgIndx <= 0 || !(iTesterReqMsgIndx < totalMsgListCount))
                            {
                                asrt7Res.UpdateTestResult(TestResult.NT);
                                asrt7Res.UpdateTestDesc("Tester did not initiate EPR Request message");
                                asrt8Res.UpdateTestResult(TestResult.NC);
                                testStatus = false;
                            }
                            else
                            {
                                PDMessage reqmsg = null;
                                // Scans from the UUT message's global index to the end of the list
                                // for the first unstructured VDM whose ID equals DIS_MODE; the
                                // request is expected in the entry right after it.
                                for (int ObjCount = respmsg.ActualGlobalIndex; ObjCount < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; ObjCount++)
                                {
                                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObjCount].msgTypeSec == MsgTypeSec.UnstructrVdmCmd)
                                    {
                                        if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObjCount].msgID == (byte)VDM_CMD.DIS_MODE)
                                        {
                                            reqmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObjCount];
                                            break;
                                        }
                                    }
                                }
                                // If no DIS_MODE VDM follows the UUT message, both checks are
                                // marked not tested and testStatus is not cleared.
                                if (reqmsg == null)
                                {
                                    asrt7Res.UpdateTestResult(TestResult.NT);
                                    asrt7Res.UpdateTestDesc("Check the Test Check assertion 7 in the protcol trace");
                                    asrt8Res.UpdateTestResult(TestResult.NT);
                                }
                                else
                                {
                                    // The EPR request is expected in the entry directly after the
                                    // DIS_MODE VDM. If that entry is anything else, check 7 is
                                    // marked not tested and check 8 not covered.
                                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqmsg.ActualGlobalIndex + 1].msgType == MsgType.EPR_REQUEST)
                                    {
                                        PDMessage reqmsgFinal = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqmsg.ActualGlobalIndex + 1];
                                        // The request must come from the tester, and it is checked
                                        // for object position 1 and an operating current of 0.1.
                                        if (reqmsgFinal.msgType == MsgType.EPR_REQUEST && reqmsgFinal.IsTesterMsg)
                                        {
                                            //Object position satisfied
                                            objValHelper.CheckPDOElement(asrt7Res, PDOEnum.ObjectPosition, (double)EPR_Request.Object1, reqmsgFinal, (int)REQ_MsgIndex.Object, true, $"Object field set to 1 at protocol index {reqmsgFinal.ActualGlobalIndex}");
                                            objValHelper.CheckPDOElement(asrt7Res, PDOEnum.OperatingCrnt, 0.1, reqmsgFinal, (int)REQ_MsgIndex.OperatingCrnt, true, $"Maximum Operating Current field set to 100mA at protocol index {reqmsgFinal.ActualGlobalIndex}");

                                            //Accept from UUT
                                            ValidateMsgSeq validMsgAccept = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);
                                            // The Accept and PS_RDY searches each start from the
                                            // request's global index.
                                            PDMessage reqrespMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgAccept, SOP_TYPE.SOP, null, reqmsgFinal.ActualGlobalIndex);
                                            if (reqrespMsg != null && reqrespMsg.msgType == MsgType.Accept)
                                            {
                                                asrt7Res.UpdateTestResult(TestResult.Pass);
                                                asrt7Res.UpdateTestDesc("UUT responded with Accept message.");
                                            }
                                            else
                                            {
                                                asrt7Res.UpdateTestResult(TestResult.Fail);
                                                asrt7Res.UpdateTestDesc("UUT did not respond with Accept message.");
                                                testStatus = false;
                                            }

                                            ValidateMsgSeq validMsgPSRdy = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRMODE);
                                            PDMessage pdrdyMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validMsgPSRdy, SOP_TYPE.SOP, null, reqmsgFinal.ActualGlobalIndex);
                                            // Check 11 is graded only when both Accept and PS_RDY
                                            // were found; otherwise check 10 fails and check 11
                                            // keeps its earlier state.
                                            if (pdrdyMsg != null && reqrespMsg != null && pdrdyMsg.msgType == MsgType.PS_RDY)
                                            {
                                                double temp_time = reqrespMsg.dStopTime;
                                                double temp_time2 = pdrdyMsg.dStartTime;

                                                double temp_time3 = temp_time2 - temp_time; //time diff 

                                                // The gap runs from the Accept stop to the PS_RDY
                                                // start. With Accept ending at 2.0 and PS_RDY
                                                // starting at 2.5, the gap is 0.5 and passes; a gap
                                                // of exactly 1020 also passes.
                                                if (temp_time3 <= 1020)
                                                {
                                                    asrt8Res.UpdateTestResult(TestResult.Pass);
                                                    asrt8Res.UpdateTestDesc("UUT responded with Ps_Rdy message.");
                                                }
                                                else
                                                {
                                                    asrt8Res.UpdateTestResult(TestResult.Fail);
                                                    asrt8Res.UpdateTestDesc("UUT did not respond with Ps_Rdy message.");
                                                    testStatus = false;
                                                }
                                            }
                                            else
                                            {
                                                // If PS_RDY or Accept is missing, check 10 fails
                                                // with the PS_RDY description, even when Accept
                                                // passed above.
                                                asrt7Res.UpdateTestResult(TestResult.Fail);
                                                asrt7Res.UpdateTestDesc("UUT did not respond with Ps_Rdy message.");
                                                testStatus = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        asrt7Res.UpdateTestResult(TestResult.NT);

                                        asrt8Res.UpdateTestResult(TestResult.NC);

                                    }
                                }
                            }
                        }
                        // This call runs whenever the first element index was in range, whatever
                        // the outcome of the checks above.
                        objEprSrcHelper.CP13(iSpAMS, asrt7Res, Req_Temp);
                    }
                }
                else
                {
                    // A missing child AMS fails check 10 and copies that verdict to check 11,
                    // leaving testStatus unchanged.
                    asrt7Res.UpdateTestResult(TestResult.Fail);
                    asrt7Res.UpdateTestDesc("Check the EPR_Source_Capabilities AMS and confirm the failure");
                    asrt8Res.UpdateTestResult(asrt7Res.TestResult);
                }
            }
            else
            {
                // A missing Enter AMS likewise fails check 10, copies the verdict to check 11 and
                // leaves testStatus unchanged.
                asrt7Res.UpdateTestResult(TestResult.Fail);
                asrt7Res.UpdateTestDesc("Check the EPR_Mode_Enter AMS and confirm the failure");
                asrt8Res.UpdateTestResult(asrt7Res.TestResult);
            }
            // Returns the same testStatus it updated by reference; the caller ignores the return
            // value.
            return testStatus;
        }

        #endregion

        #endregion
    }
}
