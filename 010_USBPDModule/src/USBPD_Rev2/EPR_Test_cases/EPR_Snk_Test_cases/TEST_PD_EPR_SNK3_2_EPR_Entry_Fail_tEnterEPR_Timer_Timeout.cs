/*
 * Runs one EPR sink compliance test: the UUT must send EPR_Mode(Enter), the tester answers with
 * EPR_Mode(Ack) but never with Enter_Success, and the UUT must then send Soft_Reset within the
 * tEnterEPR limits. PreConfigure lets configuration go ahead only for an EPR-capable UUT.
 * Configure asks the user to confirm, then fills the after-PDC message group with a PDM-mode
 * message and a test-init command before the base configuration runs. Validate walks the captured
 * Port A trace once per supported PD mode entry and records four sub-results per mode under one
 * test condition. EPR_Mode_Enter holds the entry, timeout and Soft_Reset checks, and adds to the
 * helper's shared IgnoreList.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    class TEST_PD_EPR_SNK3_2_EPR_Entry_Fail_tEnterEPR_Timer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// Fixed to EPR_V3 by the constructor, so every instance of this test reports that mode.
        /// </summary>
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }

        //Constructor for the TestCase.Call the Base class constructor to create  the test result object with passed parameters
        public TEST_PD_EPR_SNK3_2_EPR_Entry_Fail_tEnterEPR_Timer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SelvaDex.SupportedPDMode.EPR_V3;
            // Read once at construction; this instance keeps the value the host held at that
            // moment.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        //Method to configure the DUT. Call the Configure() method of the base class to execute the default configuration.
        //Create the user defined commands, sequence and add append it to the protocol sequence
        public override bool PreConfigure()
        {
            // Starts false, so a UUT that is not EPR capable and a thrown exception both give
            // false without running the base preconfiguration.
            var ret = false;

            try
            {
                //check EPR capable sink or not
                bool ischkflg = (m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults));
                // The VIF check result gates the base preconfiguration; nothing else is configured
                // for a UUT that is not EPR capable.
                if (ischkflg)
                {
                    ret = base.PreConfigure();
                }
                else
                {
                    //Return false if UUT is not EPR Snk capable
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the caller only sees the false return
                // value.
                LogExceptionIntoDebugLogger(ex);
            }

            return ret;
        }

        public override bool Configure()
        {
            bool ret = false;

            try
            {
                // Builds the voltage-transition text shown in the confirmation prompt; a Yes
                // answer is needed before any configuration happens.
                string posVTStr = objEPRSnkHelper.PossibleVoltageTransitions(true, false);
                //Prompt the message box to get the user response
                if (objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, posVTStr))
                {
                    ret = true;  //Continue the Test Validation process 
                    // No bring-up procedure is used for this configuration.
                    objBringUp.SetBringUp_ForConfiguration = AMS_validation.BringUpProcedure.No_Bring_Up;

                    // Stays true only while this method runs; the finally block clears it on every
                    // exit path, including the No answer and exceptions.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // Exactly one test condition is used, matching the single TC_16 condition that
                    // Validate builds.
                    m_ObjPD2Helper.TestConditionCount = 1;

                    //Invoke the base class configure method
                    ConstructAfterPDCMessageGroup();
                    // Runs after ConstructAfterPDCMessageGroup, so the after-PDC group already
                    // holds the PDM message and test init when the base configuration starts.
                    base.Configure();
                }
                else
                {
                    //User clicked No button
                    //Stopping the Test validation and mark the result as Fail
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes");
                    // The No path leaves ret false, so the caller stops with this Fail result
                    // recorded.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);    //Update the result in the testresult object
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            finally { m_ObjConfHelp.ResetConsolidatedMsgLst = false; }

            return ret;

        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            var ret = false;
            try
            {
                // Tester communication is turned off before the PDM mode is set and its buffer is
                // copied into the message.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                //1. form the message structure. With all the Message header and payload values set to 0
                FwMsgCfg MsgStructure = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                //Set the PDM mode. PDM mode capable or not
                var epr_pdm = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum, false);
                // The buffer copied on the next line is read after this call, so the message
                // carries the PDM/EPR setting chosen here.
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, epr_pdm);   //true- PDM, false - DRP
                MsgStructure.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MsgStructure.TxTimer = 50;
                // Both timers are set to the same value, 50.
                MsgStructure.RxExpTimer = 50; //this is the time FW waits to check whether FW has sent the message to the line

                //2. Add the header structure to the List
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(MsgStructure);

                //Test Init
                int testId = m_ObjPD2Helper.SetTestId(24, ObjTestCaseDetails.TestCaseEnum);
                // The test id comes from SetTestId with 24 and this test's enum value, and the
                // init command carries the captive-cable flag.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                // Failures are logged only; the group may be left partly filled if the exception
                // occurs after the message was added.
                LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }

        //Method defined to Validate the test execution
        public override PDTestResult Validate()
        {
            // Top-level result named after this test's enum; the TC_16 condition is added to it
            // only if the loop finishes without an exception.
            PDTestResult testCase = new PDTestResult(ComplianceTestEnum.TEST_PD_EPR_SNK3_2_EPR_Entry_Fail_tEnterEPR_Timer_Timeout.DeclaredName());

            try
            {
                //Updated to show the RAW data key.
                m_ObjPD2Helper.Updatechunkdetails();

                //Calling the base validate method
                base.Validate();
                // Data_0 values are not checked during common validation.
                var tempIgnMod1 = new ComValIgnMod(CommonValTypeEn.Data_0);
                // These ignore rules are added after base.Validate has run and stay in the shared
                // IgnoreList together with the one added in EPR_Mode_Enter.
                m_ObjPD2Helper.IgnoreList.Add(tempIgnMod1);

                // With -1 the rule is not tied to one packet index: the Exit_Mode message inside a
                // Status VDM AMS is skipped.
                var tempIgnMod3 = new ComValIgnMod(-1, isAMS: true, commonCheck: CommonValTypeEn.AMSName, skipAMS: AMS_validation.AMSName.Status__VDM, skipMsg: MsgType.PD_24_VDM__Exit_Mode);
                m_ObjPD2Helper.IgnoreList.Add(tempIgnMod3);

                // Discover_ID inside a Multi Soft_Reset VDM AMS is skipped. This can come up around
                // the reset this test expects.
                var tempIgnMod2 = new ComValIgnMod(-1, isAMS: false, commonCheck: CommonValTypeEn.Msg, skipAMS: AMS_validation.AMSName.Multi_Soft_Reset__VDM, skipMsg: MsgType.PD_19_VDM__Discover_ID);
                m_ObjPD2Helper.IgnoreList.Add(tempIgnMod2);

                // One condition object gathers the four checks from every mode iteration, so with
                // two supported modes it ends up with eight sub-results.
                var TestCond = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.TC_16));
                PDTestResult objtestCase_Check1 = null, objtestCase_Check2 = null, objtestCase_Check3 = null, objtestCase_Check4 = null;

                //Get the AMS List of Tester from Port A
                var lstTstrAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // The dictionary entries are copied to a list so the loop can address each mode by
                // position, and that position is the index passed to the helper lookups.
                var lstPDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                var chdMsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Passed to EPR_Mode_Enter as the upper bound when it checks the EPR_Mode(Enter)
                // message index.
                int totalMsgListCount = chdMsgLst.Count;
                int iStAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Revision_3_1;
                int PDModeIndex_fromdict = 0;

                // Iterate till we get the all the supported PD mode index & to determine the AMS which is transferred according to the PD mode index found
                for (int index = 0; index < lstPDModeDetails.Count; index++)
                {
                    // Fresh check objects are made on each iteration, so no mode inherits results
                    // from an earlier mode.
                    objtestCase_Check1 = new PDTestResult("EPR Mode Capable", uniqueIDPDRev2: "TEST.PD.EPR.SNK3.2#1");
                    objtestCase_Check2 = new PDTestResult("EPR Mode Enter from UUT", uniqueIDPDRev2: "TEST.PD.EPR.SNK3.2#2");
                    objtestCase_Check3 = new PDTestResult("Captive Cable Check", uniqueIDPDRev2: "TEST.PD.EPR.SNK3.2#3");
                    objtestCase_Check4 = new PDTestResult("SoftReset from UUT", uniqueIDPDRev2: "TEST.PD.EPR.SNK3.2#4");
                    // Both start at -1 and are then set through the out parameters of
                    // GetAMSStSpInd for the current mode index.
                    iStAMS = -1;  //Start the index from -1
                    rev = lstPDModeDetails[index].Value.rev;
                    PDModeIndex_fromdict = -1;
                    //m_ObjPD2Helper.PDMode_Index will change for each iteration. It is used to pull the corresponding AMS from the GetDesiredAMSList() method
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out iStAMS, out PDModeIndex_fromdict, lstTstrAMS, false);

                    // Set through out parameters to the assertion packet start and stop indices
                    // for this mode, which are then used by the iteration details and the
                    // condition mapping.
                    int intAssert_St = 0, intAssert_Sp = 0;
                    //Get the Assertion message with respect to the PD mode index obtained from the dictionary
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out intAssert_St, out intAssert_Sp, chdMsgLst);

                    // Bundles the trace, assertion range and AMS range so the EPR capability check
                    // works only within this mode's part of the capture.
                    CurrentIterationDetails objIterDetail = new CurrentIterationDetails(chdMsgLst, intAssert_St, intAssert_Sp, lstTstrAMS, iStAMS, PDModeIndex_fromdict);

                    var checkEPRCaps = objEPRSnkHelper.EPR_Mode_Request(objtestCase_Check1, objIterDetail);

                    // Without EPR capability the later checks have nothing to test, so they are
                    // marked Blocked instead of Fail.
                    if (!checkEPRCaps)
                    {
                        objtestCase_Check2.UpdateTestResult(TestResult.Blocked);
                        objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                        objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                    }
                    else
                    {
                        //Check the AMS structure {EPR_Mode tEnterEPR_Timer_Timeout}
                        EPR_Mode_Enter(objtestCase_Check2, objtestCase_Check3, objtestCase_Check4, iStAMS, PDModeIndex_fromdict, totalMsgListCount);
                    }

                    // Maps the condition to this mode's assertion range before the four checks are
                    // attached to it.
                    m_ObjPD2Helper.TestConditionMapping(TestCond, chdMsgLst, intAssert_St, intAssert_Sp, index);

                    TestCond.AddTest(objtestCase_Check1);
                    TestCond.AddTest(objtestCase_Check2);
                    TestCond.AddTest(objtestCase_Check3);
                    TestCond.AddTest(objtestCase_Check4);
                }
                // With no supported mode entries the loop never runs, and the condition is added
                // with no sub-results.
                testCase.AddTest(TestCond);
            }
            catch (Exception ex)
            {
                // An exception skips the AddTest above, so the returned result lacks the TC_16
                // condition.
                LogExceptionIntoDebugLogger(ex);
            }
            return testCase;   //return the testcase object
        }

        //TEST.PD.EPR.SNK3.2#2
        private void EPR_Mode_Enter(PDTestResult objtestCase_Check2, PDTestResult objtestCase_Check3, PDTestResult objtestCase_Check4, int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            // Check2 covers the Enter/Ack exchange, Check3 covers the absence of Enter_Success,
            // and Check4 covers Soft_Reset and its timing; a failure early in the chain marks the
            // later checks Blocked, or Fail when the sequence index is out of range.
            try
            {
                //Get the Ams from tester
                GetDesiredAMS_Param objGetDesAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode__Capable, SOP_TYPE.SOP);
                // Looks up the EPR_Mode__Capable AMS on SOP within the AMS range given for the
                // current mode.
                var objAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesAMS_Param);

                // A null result means no such sequence was found, which is reported as the UUT
                // failing to start EPR entry.
                if (objAMS != null)
                {
                    //Check if the AMS is completed
                    if (objAMS.AMSCompletionStatus == AMSStatus.Completed)
                    {
                        // The first AMS element should point at the UUT's EPR_Mode(Enter) in the
                        // full message list; an index below 0 or at or past the list count is
                        // treated as the sequence not being captured.
                        var msgInd0 = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (msgInd0 >= 0 && msgInd0 < totalMsgListCount)
                        {
                            //EPR_Mode - EPR_Mode_Enter
                            var EPR_enter_msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd0];

                            // The message must be an EPR message with the Enter sub-type and must
                            // not come from the tester; a tester-sent Enter fails Check2.
                            if (EPR_enter_msg.msgType == MsgType.PD_16_EPR && EPR_enter_msg.msgTypeSec == MsgTypeSec.EPR_Enter && !EPR_enter_msg.IsTesterMsg )
                            {
                                objtestCase_Check2.UpdateTestResult(TestResult.Pass);
                                objtestCase_Check2.UpdateTestDesc($"UUT sent the {"EPR_Mode(Enter)"} at protocol index {EPR_enter_msg.ActualGlobalIndex}");
                                objtestCase_Check2.MapPacketDetails(EPR_enter_msg, objtestCase_Check2, null, false, "");
                                //Compare only if both are same. 
                                if (objAMS.ExpAMS.AmsElement.Count > 1)
                                {

                                    var msgInd1 = objAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    var EPR_Mode_Ack_msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd1];

                                    if (EPR_Mode_Ack_msg.msgType == MsgType.PD_16_EPR && EPR_Mode_Ack_msg.msgTypeSec == MsgTypeSec.EPR_Mode_Ack)
                                    {
                                        objtestCase_Check2.UpdateTestResult(TestResult.Pass);
                                        objtestCase_Check2.UpdateTestDesc($"Tester initiated {"EPR_Mode(Ack)"} at protocol index {EPR_Mode_Ack_msg.ActualGlobalIndex}");
                                        // PDO_261 of the Ack is expected to be 0; the text passed
                                        // here is the description attached to that check.
                                        m_ObjPD2Helper.CheckPDOElement(objtestCase_Check2, PDOEnum.PDO_261, 0, EPR_Mode_Ack_msg, 0, true, $"Data field set to 0 at protocol index {EPR_Mode_Ack_msg.ActualGlobalIndex}");
                                        objtestCase_Check2.MapPacketDetails(EPR_Mode_Ack_msg, objtestCase_Check2, null, false, "");


                                        // Runs before Check3's own result is set below, so the
                                        // Enter_Success branch that follows updates Check3 again.
                                        objEPRSnkHelper.Discover_ID(objtestCase_Check3, objAMS, totalMsgListCount);

                                        //AMS Check - Discovery or Hit tEnterEPR timeout
                                        var DiscChildList = objAMS.GetDesiredChildList(AMSName.EPR_Mode__Enter_Success, SOP_TYPE.SOP);
                                        // A missing Enter_Success child is the expected case for
                                        // this test: the tester withholds it so the UUT's
                                        // tEnterEPR timer can run out.
                                        if (DiscChildList == null)
                                        {
                                            objtestCase_Check3.UpdateTestResult(TestResult.Pass);
                                            objtestCase_Check3.UpdateTestDesc($"Tester doesn't sent {"EPR_Mode(Enter_Success)"} message");
                                            GetDesiredAMS_Param GetDesObjAMS_param1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Multi_Soft_Reset__VDM, SOP_TYPE.SOP);
                                            // objAMS is reused for the Multi_Soft_Reset__VDM
                                            // sequence, so the voltage check further down works on
                                            // the Soft_Reset sequence and not on the EPR one.
                                            objAMS = m_ObjPD2Helper.GetDesiredAMS(GetDesObjAMS_param1);
                                            if (objAMS != null)
                                            {
                                                var msgInd00 = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                var softReset_msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd00];
                                                // Only a Soft_Reset as the first element of that
                                                // sequence counts; any other message type fails
                                                // Check4.
                                                if (softReset_msg != null && softReset_msg.msgType == MsgType.PD_12_CONTROL__Soft_Reset)
                                                {
                                                    // This ignore rule is tied to the exact global index
                                                    // of this Soft_Reset, unlike the -1 rules added in
                                                    // Validate that apply at any index.
                                                    ComValIgnMod tempIgnMod3 = new ComValIgnMod(softReset_msg.ActualGlobalIndex,
                                                      isAMS: false, commonCheck: CommonValTypeEn.Data_0, skipAMS: AMS_validation.AMSName.Multi_Soft_Reset__VDM, skipMsg: MsgType.PD_12_CONTROL__Soft_Reset);
                                                    m_ObjPD2Helper.IgnoreList.Add(tempIgnMod3);

                                                    // Set to Pass before timing is measured; the timing
                                                    // check below may replace it with Fail.
                                                    objtestCase_Check4.UpdateTestResult(TestResult.Pass);
                                                    objtestCase_Check4.UpdateTestDesc($"UUT sent SoftReset message at procol index {softReset_msg.ActualGlobalIndex}");
                                                    objtestCase_Check4.MapPacketDetails(softReset_msg, objtestCase_Check4, null, false, "");

                                                    //Check the time difference between two events. Here it is between GoodCRC of EPR Enter and Soft Reset
                                                    ValidateMsgSeq obj_Req_GoodCRC = new ValidateMsgSeq(MsgType.None, !EPR_enter_msg.IsTesterMsg, expMsgType: MsgTypeSec.GoodCRC);
                                                    // The search for GoodCRC starts at the Enter
                                                    // message's global index; the Enter was already
                                                    // checked as not tester-sent, so the flag passed in
                                                    // the line above is true.
                                                    var gdCrc = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, obj_Req_GoodCRC, SOP_TYPE.SOP, null, EPR_enter_msg.ActualGlobalIndex);
                                                    if (gdCrc != null)
                                                    {
                                                        // Example: GoodCRC stop at 1.200 s and Soft_Reset
                                                        // start at 1.650 s give 0.450 s; the limits are
                                                        // inclusive at both ends, and Math.Abs makes the
                                                        // order of the two times irrelevant.
                                                        var diff = Math.Abs(softReset_msg.dStartTime - gdCrc.dStopTime);

                                                        if (diff >= PDSpecLimits.tEnterEPR_Min && diff <= PDSpecLimits.tEnterEPR_Max)
                                                        {
                                                            objtestCase_Check4.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                                        }
                                                        objtestCase_Check4.UpdateTestDesc($"Measured time difference is {diff}s, Expected is within {PDSpecLimits.tEnterEPR_Min} to {PDSpecLimits.tEnterEPR_Max}s");
                                                        objtestCase_Check4.UpdateTestDesc($"Time measured using {gdCrc.dStopTime} s  and {softReset_msg.dStartTime} s");

                                                        //Checking for voltage at the end of the process (Here it is SoftReset)
                                                        m_ObjPD2Helper.CheckVoltageValueForAMS(objAMS, objtestCase_Check4);
                                                    }
                                                    else
                                                    {
                                                        // Without the GoodCRC there is no reference point,
                                                        // so the Soft_Reset timing counts as failed.
                                                        objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                                        objtestCase_Check4.UpdateTestDesc($"Check the GoodCRC for the {EPR_enter_msg.msgType.DeclaredName()} at protocol index {EPR_enter_msg.ActualGlobalIndex}");
                                                    }
                                                }
                                                else  //No soft reset detected
                                                {
                                                    objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                                    objtestCase_Check4.UpdateTestDesc("UUT failed to send the SoftReset message");
                                                }
                                            }
                                            else  //No soft reset detected
                                            {
                                                objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                                                objtestCase_Check4.UpdateTestDesc("UUT failed to send the SoftReset message");
                                            }
                                        }
                                        else
                                        {
                                            // The tester did send Enter_Success, so the timeout
                                            // case this test needs never happened.
                                            var msgInd = DiscChildList.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            var msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd];

                                            // Inconclusive rather than Fail: the tester side sent
                                            // Enter_Success, which keeps the timeout from being
                                            // exercised at all.
                                            objtestCase_Check3.UpdateTestResult(TestResult.Inconclusive);
                                            objtestCase_Check3.UpdateTestDesc($"Tester sent {"EPR_Mode(Enter_Success)"} message at protocol index {msg.ActualGlobalIndex}");

                                            // Soft_Reset timing cannot be judged when EPR entry
                                            // succeeded.
                                            objtestCase_Check4.UpdateTestResult(TestResult.Blocked);

                                        }
                                    }
                                    else
                                    {
                                        // The second element exists but is not an EPR Ack, so the
                                        // tester's response, not the UUT, is in question.
                                        objtestCase_Check2.UpdateTestResult(TestResult.Inconclusive);
                                        objtestCase_Check2.UpdateTestDesc($"Tester initiated {EPR_Mode_Ack_msg.msgType.DeclaredName()} - {EPR_Mode_Ack_msg.msgTypeSec.DeclaredName()} at protocol index {EPR_Mode_Ack_msg.ActualGlobalIndex}");
                                        objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                                        objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                                    }


                                }
                                else
                                {
                                    objtestCase_Check2.UpdateTestResult(TestResult.Inconclusive);
                                    objtestCase_Check2.UpdateTestDesc($"Tester failed to initiate the {"EPR_Mode(Ack)"} for the UUT's {"EPR_Mode(Enter)"} at protocol index {EPR_enter_msg.ActualGlobalIndex}");
                                    objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                                    objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                                }
                            }
                            else
                            {
                                // The first message is the wrong type or came from the tester, so
                                // Check2 fails and the checks that depend on it are Blocked.
                                objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                                objtestCase_Check2.UpdateTestDesc($"DUT sent {EPR_enter_msg.msgType.DeclaredName()} at protocol index {EPR_enter_msg.ActualGlobalIndex} but expected is {"EPR_Mode(Enter)"}");
                                objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                                objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                            }
                        }
                        else
                        {
                            // Here all three checks fail, unlike the other early exits, which mark
                            // Check3 and Check4 Blocked.
                            objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                            objtestCase_Check2.UpdateTestDesc($"Couldn't capture Tester's {AMSName.EPR_Mode__Capable.DeclaredName()} sequence");
                            objtestCase_Check3.UpdateTestResult(TestResult.Fail);
                            objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // The helper sets Check2 from the incomplete AMS; the two later checks
                        // depend on a full exchange and are Blocked.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, objAMS);
                        objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                        objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                    }
                }
                else
                {
                    objtestCase_Check2.UpdateTestResult(TestResult.Fail);
                    objtestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR Enter message");
                    objtestCase_Check3.UpdateTestResult(TestResult.Blocked);
                    objtestCase_Check4.UpdateTestResult(TestResult.Blocked);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; each check keeps whatever result was set before the
                // throw.
                LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
