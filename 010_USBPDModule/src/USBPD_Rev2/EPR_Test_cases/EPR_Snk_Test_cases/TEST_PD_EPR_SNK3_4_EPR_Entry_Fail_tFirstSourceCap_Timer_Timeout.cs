/*
 * Checks a USB PD sink (the UUT) against EPR Mode entry in which the UUT must send a Hard Reset
 * once its wait for the tester's source capabilities times out. PreConfigure first checks the VIF
 * for EPR support. Configure then asks the operator to confirm and queues the
 * after-product-detection message group that starts the physical test. Validate splits the
 * captured protocol stream and AMS list by PD mode and runs the EPR capability check, then
 * EPR_Mode_Enter on each slice. Each slice's three results are filed under test condition 1 for
 * the first mode and condition 2 for any later one.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// Runs as a USBPD_2_TestCase whose overrides the framework calls in the order PreConfigure,
    /// Configure and Validate. All of them share the helpers inherited from the base class and the
    /// PortA message stream they fill.
    /// </summary>
    class TEST_PD_EPR_SNK3_4_EPR_Entry_Fail_tFirstSourceCap_Timer_Timeout : USBPD_2_TestCase
    {
        /// <summary>
        /// The default implementation is to support all the PD mode. So therefore setting the appropriate value depending on the Test case.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_EPR_SNK3_4_EPR_Entry_Fail_tFirstSourceCap_Timer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Limits the case to PD3 instead of the base default of every PD mode.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // Copies the host's current firmware-implementation setting so that the base class
            // logic sees the same value as the rest of the run.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            // Remains false when the VIF check fails or an exception is thrown, and the framework
            // then treats the case as not run.
            bool bPropPreConfgSeqResult = false;
            try
            {
                // The false argument and ObjTestResults go to the helper, which decides from the
                // VIF whether the UUT declares EPR support.
                bool bEPRSupportField_VIF =  m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults,false);
                if (bEPRSupportField_VIF)
                {
                    // Base preconfiguration runs only for UUTs that pass the VIF check, so its
                    // result becomes the method's result.
                    bPropPreConfgSeqResult = base.PreConfigure();
                }
                else
                {
                    //bypassing this case because of DUT didn't satisfy the bypass condition
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a throw inside base.PreConfigure leaves
                // the result false.
                LogExceptionIntoDebugLogger(ex);
            }
            return bPropPreConfgSeqResult;
        }

        /// <summary>
        /// Configuration method to initiate the process interpreter's respective AMS for a given test case
        /// The default implementation enabled the comm between the tester and DUT and creating the respective message group for a defined AMS as expected
        /// This block of code will be modified respective the implementation.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Set to true as soon as the operator confirms. The later result of base.Configure
            // does not change it.
            bool iRetValu = false;
            try
            {                
                // Builds the operator prompt from the helper's list of possible voltage
                // transitions. Both flags are passed straight to the helper.
                string sMessageVal = objEPRSnkHelper.PossibleVoltageTransitions(true,true);
                // Blocks until the operator answers. Only a confirming answer lets configuration
                // continue.
                bool ret = objEPRSnkHelper.ShowMessgeBox(ObjTestCaseDetails, sMessageVal);
                if (ret)
                {
                    iRetValu = true;
                    //Setting Pre condition value for Bringup Process:
                    //Pre-condition : 1. AMSList
                    //PassCondition: 1. Comparing AMSList of AppFw and Process interpreter
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.CommCheck;

                    // Tells the configuration helper to reset its consolidated message list while
                    // this configuration runs. The finally block clears the flag on every path,
                    // including exceptions.
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // Matches the two test conditions, tc1 and tc2, that Validate builds.
                    m_ObjPD2Helper.TestConditionCount = 2;

                    // The after-PDC message group has to be queued before base.Configure, so that
                    // the base configuration works with the group already populated.
                    ConstructAfterPDCMessageGroup();
                    base.Configure();
                }
                else
                {
                    // The -1 passed with the description is the same value used for every other
                    // UpdateTestDesc call of this kind in the file.
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("User clicked No in the message box, Rerun by clicking Yes", -1);
                    // A declined prompt marks the whole test as failed, and Configure returns
                    // false.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs after success, decline and exception alike, so the reset flag never stays
                // set into later steps.
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return iRetValu;            
        }


        /// <summary>
        /// This functions builds the Message group which is to be executed after product Detection. 
        /// The Command msg will be building block for message group. 
        /// Message group details like: 
        /// 1. CommandByte for tx
        /// 2. Tx and Receive timer
        /// 3. Flag to indicate Is  it just command or command along with data.
        /// Captive Support: As per the changes in PD3.x, there should be no reset after PRS transition. So the product detection process interpreter kept after PDC.
        /// Depending upon support, this function will identify the process interpreter based on Captive flag.
        /// </summary>
        /// <returns>Indicating the sucesss of the function call with appropriate vkues updated in q queue</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {

            // Not assigned anywhere in the body, so the caller gets false back whether or not the
            // group was built.
            bool retVal = false;
            try
            {
                // Tester communication is switched off before the PD controller mode and buffer
                // are read for the message configuration.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Builds one SOP message configuration. The three boolean flags go to FwMsgCfg as
                // they are.
                FwMsgCfg msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // Asks the module helper whether this test case enum needs the EPR test flag, and
                // passes false as the second argument.
                bool bEprPropDt = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum,false );
               

                // Puts the controller into PDM mode with the EPR flag computed above. The PDC data
                // buffer is copied on the next line, after this call.
                m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, bEprPropDt);
                  
                // Appends the controller's PDC data buffer as the message header and payload.
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Sets the transmit timer and the receive-expected timer to the same value of 50.
                msgCfg.TxTimer = 50;
                msgCfg.RxExpTimer = 50;
                // Appends to the shared after-PDC group instead of replacing it, so this message
                // follows whatever the group already holds.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(msgCfg);

               
                // Combines the fixed value 26 with the test case enum through SetTestId. The
                // resulting id is what the physical-test init command carries.
                int EnumTest = m_ObjPD2Helper.SetTestId(26, ObjTestCaseDetails.TestCaseEnum);
                // Reads IscaptiveCable.Value, which throws if the nullable is empty. The catch
                // block then logs the exception and the test init command is not added.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(EnumTest, m_ObjPD2Helper.IscaptiveCable.Value, true);

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// The result returned through AMS Validation Helper in terms of AMS list and PDMessage list is utilized for validating the process Interpreter.
        /// The expectation detailing for the Binary Compare
        /// The PD implentation supports PD2.0,PD3.0 and PD3.1     
        /// 
        /// </summary>
        /// <returns>Object containing the test Case Results</returns>
        public override PDTestResult Validate()
        {
            string strTestCaseDesc = "TEST_PD_EPR_SNK3_4_EPR_Entry_Fail_tFirstSourceCap_Timer_Timeout";
            // Top-level result named after the test case. tc1 and tc2 are attached to it at the
            // end of the try block.
            PDTestResult objPropPDTestRes = new PDTestResult(strTestCaseDesc,string.Empty);
            try
            {
                // Chunk details are updated before base.Validate runs, so the base validation sees
                // them.
                m_ObjPD2Helper.Updatechunkdetails(true,true);
                base.Validate();
	            // Builds an IgnoreOtherMessageType entry with index -1 for the
	            // ENTERPDO_ENTERSPD_REQ_ACCEPT_PSRDY_RESP_LIST sequence of Extended messages.
	            ComValIgnMod objIgnore = new ComValIgnMod(-1, true, CommonValTypeEn.IgnoreOtherMessageType, false, null, false, AMSName.ENTERPDO_ENTERSPD_REQ_ACCEPT_PSRDY_RESP_LIST ,MsgType.Extended,VDM_CMD.INIT,VDM_CMD_Type.REQ);
	            // The entry is appended to the helper's IgnoreList after base.Validate has already
	            // run.
	            m_ObjPD2Helper.IgnoreList.Add(objIgnore);

                PDTestResult tc1 = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Cond1),string.Empty);
                PDTestResult tc2 = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(PDM_TestConditions.Cond2),string.Empty);


                // Each entry of the PD mode dictionary is one mode iteration in the capture. The
                // list's position i is the index used by both GetAMSStSpInd and
                // GetAssertionPacketStSpInd.
                List<KeyValuePair<int, PDModeDetails>> ListPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // The whole PortA capture. Every index in this method and in EPR_Mode_Enter points
                // into this list.
                List<PDMessage> TotalmsgList =    m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Taken once from the full capture and used in EPR_Mode_Enter as the exclusive
                // upper bound for the EPR_Mode(Enter) index.
                int lexpCount = TotalmsgList.Count;

                int StAMS = 0;
                int SpAMS = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev_Unknown;

                List<AtomicMessageSequence> ListExpAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                for (int i=0; i<ListPDModes.Count;i++)
                {
                    // Fresh result objects are created on every iteration, so each PD mode gets
                    // its own three checks under the tc1 or tc2 it is added to.
                    PDTestResult tstMsg1 = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SNK3.4#1");
                    PDTestResult tstMsg2 = new PDTestResult("EPR Mode Enter from UUT", "TEST.PD.EPR.SNK3.4#2");
                    PDTestResult tstMsg3 = new PDTestResult("HardReset from UUT", "TEST.PD.EPR.SNK3.4#3");

                    StAMS = -1;

                    pdRev = ListPDModes[i].Value.rev;
                    SpAMS = -1;

                    // StAMS and SpAMS are out parameters, so their -1 starting values are always
                    // replaced here with mode i's AMS range in ListExpAMS.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out StAMS, out SpAMS, ListExpAMS);
                    int StMsg = 0;
                    int SpMsg = 0;
                    // Gets mode i's start and stop positions inside TotalmsgList. These bound the
                    // iteration's packet checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out StMsg, out SpMsg, TotalmsgList);

                    CurrentIterationDetails currDetails = new CurrentIterationDetails(TotalmsgList, StMsg, SpMsg, ListExpAMS, StAMS, SpAMS);
                    // Checks that the UUT is EPR mode capable within this iteration's message and
                    // AMS range, and records the outcome in tstMsg1.
                    bool ret = objEPRSnkHelper.EPR_Mode_Request(tstMsg1, currDetails);
                    if(!ret)
                    {
                        // When the capability check fails, the enter and Hard Reset checks are
                        // marked WARN and EPR_Mode_Enter is skipped for this iteration.
                        tstMsg2.UpdateTestResult(TestResult.WARN);
                        tstMsg3.UpdateTestResult(TestResult.WARN);
                    }

                    if (ret)
                    {
                        // Receives the iteration's AMS range, so each mode's entry sequence is
                        // searched only within its own slice. The count passed is still that of
                        // the whole capture.
                        EPR_Mode_Enter(tstMsg2, tstMsg3, StAMS, SpAMS, lexpCount);
                    }
                    else
                    {
                    }

                    // Example: with three PD modes, i = 0 fills tc1, while i = 1 and i = 2 both
                    // add their three checks to tc2.
                    if(i==0)
                    {
                        // Maps the condition to the iteration's packet range before the three
                        // checks are attached to it.
                        m_ObjPD2Helper.TestConditionMapping(tc1, TotalmsgList, StMsg, SpMsg, i);
                        tc1.AddTest(tstMsg1);
                        tc1.AddTest  (tstMsg2);
                        tc1.AddTest(tstMsg3);
                    }
                    else
                    {
                        m_ObjPD2Helper.TestConditionMapping(tc2, TotalmsgList, StMsg, SpMsg, i);
                        tc2.AddTest(tstMsg1);
                        tc2.AddTest(tstMsg2);
                        tc2.AddTest(tstMsg3);
                    }                    
                }

                // tc1 and tc2 are attached even when the loop never ran. In that case they hold no
                // checks.
                objPropPDTestRes.AddTest(tc1);
                objPropPDTestRes.AddTest(tc2);
            }
            catch (Exception ex)
            {
                // An exception is logged, and the result built so far is still returned.
                LogExceptionIntoDebugLogger(ex);
            }
            return objPropPDTestRes;
        }

        /// <summary>
        /// Writes its verdicts straight into the two result objects passed in, objTestCase_Check2
        /// for EPR entry and objTestCase_Check3 for the Hard Reset timing. It finds the
        /// ENTER_EPR_MODE_REQ sequence within the given AMS range and walks its elements: UUT
        /// EPR_Mode(Enter), tester EPR_Mode(Enter_Ack), then tester EPR_Source_Capabilities. After
        /// that it decides which side sent a Hard Reset. Whenever the walk stops before the Hard
        /// Reset can be judged, Check3 is set to WARN.
        /// </summary>
        void EPR_Mode_Enter(PDTestResult objTestCase_Check2, PDTestResult objTestCase_Check3, int iStAMS, int iSpAMS,int totalMsgListCount)
        {
            try
            {
                //Level -2 test item  - Verifying Enter stage
                GetDesiredAMS_Param paramEnter = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.ENTER_EPR_MODE_REQ_DATA_FIELD_EPR_MODE_REQ, SOP_TYPE.SOP, false, false, false);
                // A null return means no matching sequence was found in the range, which is
                // handled in the final else as the UUT not initiating.
                AtomicMessageSequence objNestedEnterAMS = m_ObjPD2Helper.GetDesiredAMS(paramEnter);

                if (objNestedEnterAMS != null)
                {
                    // Any status other than Detected is reported through UpdateInComplete_Seq
                    // instead of the element-by-element walk.
                    if (objNestedEnterAMS.AMSCompletionStatus == AMSStatus.Detected)
                    {
                        // Validation for the ENTER EPR Mode data field
                        int enterEprModeMsgIndex = objNestedEnterAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Accepts only indexes from 0 to totalMsgListCount - 1. Example: with 120
                        // captured messages, index 120 or -1 fails Check2 and Check3, and 119 goes
                        // on.
                        if ((enterEprModeMsgIndex < 0) || !(enterEprModeMsgIndex < totalMsgListCount))
                        {
                            objTestCase_Check2.UpdateTestResult(TestResult.Fail);
                            objTestCase_Check2.UpdateTestDesc(string.Format("Couldn't capture {0}'s {1} sequence", OriginType.Tester.DeclaredName(), AMSName.ENTER_EPR_MODE_REQ_DATA_FIELD_EPR_MODE_REQ.DeclaredName()), -1);

                            // Marking all the sub test results of Timer 2 to FAIL
                            objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            // Checks that the first element is an ExtendedChunked EPR_Mode message
                            // that came from the UUT and not from the tester.
                            PDMessage checkEnterEPRModeMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[enterEprModeMsgIndex];
                            // UUT sends EPR Mode(Enter)
                            if ((checkEnterEPRModeMsg != null) && (checkEnterEPRModeMsg.msgType == MsgType.ExtendedChunked) &&
    (checkEnterEPRModeMsg.msgTypeSec == MsgTypeSec.EPR_Mode) &&
    (!checkEnterEPRModeMsg.IsTesterMsg))
                            {
                                // Check2 is set to Pass at each step it gets past. A later step
                                // can still lower it to Incomplete or Fail.
                                objTestCase_Check2.UpdateTestResult(TestResult.Pass);
                                objTestCase_Check2.UpdateTestDesc(string.Format("{0} sent the {1}({2}) at protocol index {3}.", OriginType.UUT.DeclaredName(), checkEnterEPRModeMsg.msgType.DeclaredName(), checkEnterEPRModeMsg.msgTypeSec.DeclaredName(), checkEnterEPRModeMsg.ActualGlobalIndex));
                                objTestCase_Check2.MapPacketDetails(checkEnterEPRModeMsg, objTestCase_Check2);

                                // EPR_mode (enter) message was from the UUT
                                // Hence checking the EPR mode (Enter_Ack) from the tester
                                // EPR mode (Enter_Ack)
                                if (objNestedEnterAMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    int enterEPRModeAckMsgIndex =
                                        objNestedEnterAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // Index 0 also goes to the missing-ack branch, because only
                                    // positive indexes are read from the capture.
                                    if(enterEPRModeAckMsgIndex>0)
                                    {
                                        PDMessage checkEnterAckEPRModeMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[enterEPRModeAckMsgIndex];
                                        // The ack must be ExtendedChunked EPR_Mode_Ack and must
                                        // come from the tester, the opposite origin to the Enter
                                        // message.
                                        if ((checkEnterAckEPRModeMsg != null) && (checkEnterAckEPRModeMsg.msgType == MsgType.ExtendedChunked) &&
                                            (checkEnterAckEPRModeMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Ack) &&
                                            (checkEnterAckEPRModeMsg.IsTesterMsg))
                                        {
                                            objTestCase_Check2.UpdateTestResult(TestResult.Pass);
                                            objTestCase_Check2.UpdateTestDesc(string.Format("{0} initiated {1}({2}) at protocol index {3}.", OriginType.Tester.DeclaredName(), checkEnterAckEPRModeMsg.msgType.DeclaredName(), checkEnterAckEPRModeMsg.msgTypeSec.DeclaredName(), checkEnterAckEPRModeMsg.ActualGlobalIndex));

                                            // Checks that the ack's enterMode data field equals 0
                                            // and adds the given text to Check2.
                                            m_ObjPD2Helper.CheckPDOElement(objTestCase_Check2, PDOEnum.enterMode, 0, checkEnterAckEPRModeMsg, 0, true, string.Format("Data field set to 0 at protocol index {0}.",checkEnterAckEPRModeMsg.ActualGlobalIndex));
                                            objTestCase_Check2.MapPacketDetails(checkEnterAckEPRModeMsg, objTestCase_Check2);

                                            // Enter EPR mode succeeded
                                            // Validating for the EPR_Source_Capabilities message

                                            AtomicMessageSequence objNestedEprSourceCaps = objNestedEnterAMS.GetDesiredChildList(AMSName.ENTER_EPR_MODE_ACK, SOP_TYPE.SOP);

                                            if (objNestedEprSourceCaps != null)
                                            {
                                                if (objNestedEprSourceCaps.AMSCompletionStatus == AMSStatus.Detected)
                                                {
                                                    //Getting the index from the child AMS list
                                                    int EPRSourceCapabilitiesMsgIndex =
                                                        objNestedEprSourceCaps.ExpAMS.AmsElement[0]
                                                            .ObtainedPDMsgIndex;
                                                    // As with the ack, only a positive element index is
                                                    // read from the capture.
                                                    if (EPRSourceCapabilitiesMsgIndex > 0)
                                                    {
                                                        PDMessage checkEprSrcCaps =
                                                            m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[
                                                                EPRSourceCapabilitiesMsgIndex];
                                                        // The source capabilities count only as an
                                                        // ExtendedChunked EPR_Source_Capabilities message
                                                        // sent by the tester.
                                                        if ((checkEprSrcCaps != null) &&
                                                            (checkEprSrcCaps.msgType == MsgType.ExtendedChunked) &&
                                                            (checkEprSrcCaps.msgTypeSec == MsgTypeSec.EPR_Source_Capabilities)
                                                            && (checkEprSrcCaps.IsTesterMsg))
                                                        {
                                                            objTestCase_Check2.UpdateTestDesc(string.Format("{0} sent {1}({2}) message at protocol index {3}.", OriginType.Tester.DeclaredName(), checkEprSrcCaps.msgType.DeclaredName(), checkEprSrcCaps.msgTypeSec.DeclaredName(), checkEprSrcCaps.ActualGlobalIndex));
                                                            objTestCase_Check2.UpdateTestResult(TestResult.Pass);
                                                            // Check the Source cap timer
                                                            AtomicMessageSequence objNestedEprSourceCapsAMS =
                                                                objNestedEnterAMS.GetDesiredChildList(
                                                                    AMSName.ENTER_EPR_MODE_FAILS_DUE_TO_TIMEOUT,SOP_TYPE.SOP);
                                                            // A missing ENTER_EPR_MODE_FAILS_DUE_TO_TIMEOUT
                                                            // child is read as the tester not sending a Hard
                                                            // Reset. The Hard Reset is then looked for from the
                                                            // UUT.
                                                            if (objNestedEprSourceCapsAMS == null)
                                                            {
                                                                //Level -2 test item  - Verifying HardReset
                                                                objTestCase_Check2.UpdateTestDesc(string.Format("{0} doesn't send an {1} message.", OriginType.Tester.DeclaredName(), MsgType.HardReset.DeclaredName()));
                                                                    objTestCase_Check2.UpdateTestResult(TestResult.Pass);
                                                                    // Searches the same AMS range for the Hard Reset
                                                                    // sequence on SOP_HardReset. The variable that held
                                                                    // the entry sequence is reused for the result from
                                                                    // here on.
                                                                    GetDesiredAMS_Param paramHardReset =
                                                                        new GetDesiredAMS_Param(iStAMS, iSpAMS,
                                                                            AMSName.PED_HR_PORTA_HR_HR_REC_PORTB_IDLE,
                                                                            SOP_TYPE.SOP_HardReset, false, false, false);
                                                                    objNestedEnterAMS =
                                                                        m_ObjPD2Helper.GetDesiredAMS(paramHardReset);
                                                                    // Shared text for every Check3 failure below in
                                                                    // which no usable UUT Hard Reset is found.
                                                                    string sMsg = string.Format(
                                                                        "{0} failed to send the {1} message.",
                                                                        OriginType.UUT.DeclaredName(), MsgType.ControlHardReset.DeclaredName());
                                                                    // The name comparison guards against the helper
                                                                    // returning a sequence other than the Hard Reset
                                                                    // one.
                                                                    if ((objNestedEnterAMS != null) &&
                                                                        (objNestedEnterAMS.m_AMSName ==
                                                                         AMSName.PED_HR_PORTA_HR_HR_REC_PORTB_IDLE))
                                                                    {
                                                                        //Getting the index from the AMS List
                                                                        int HardResetMsgIndex =
                                                                            objNestedEnterAMS.ExpAMS.AmsElement[0]
                                                                                .FirstObtainedPDMsgIndex;
                                                                        if (HardResetMsgIndex > 0)
                                                                        {
                                                                            // Builds an IgnoreMessage entry at the Hard Reset's
                                                                            // index for ControlHardReset, tagged with the
                                                                            // CBL_RESET_PORTA_RESET_NORMAL_CABLE_REC_IBDLE
                                                                            // sequence name. It is added to the helper's
                                                                            // IgnoreList before the message is examined.
                                                                            ComValIgnMod objIgnore = new ComValIgnMod(
                                                                    HardResetMsgIndex, false,
                                                                    CommonValTypeEn.IgnoreMessage, false, null, false, AMSName.CBL_RESET_PORTA_RESET_NORMAL_CABLE_REC_IBDLE, MsgType.ControlHardReset);

                                                                            m_ObjPD2Helper.IgnoreList.Add(objIgnore);
                                                                            PDMessage hrMsg =
                                                                                m_ObjConfHelp.StrmServ
                                                                                    .ObjCClinestreamer_PortA
                                                                                    .TotalmsgList[HardResetMsgIndex];
                                                                            if (hrMsg != null)
                                                                            {
                                                                                // Only a ControlHardReset that the tester did not
                                                                                // send is timed. Anything else fails Check3 with the
                                                                                // shared text.
                                                                                if ((hrMsg.msgType == MsgType.ControlHardReset) &&
                                                                                    (hrMsg.IsTesterMsg == false))
                                                                                {
                                                                                    //Level -2 test item  - Verifying the time difference between the GoodCRC of the EPR_Source_Capabilities and the HardReset
                                                                                    ValidateMsgSeq goodCrcSeq = new ValidateMsgSeq(MsgType.ControlGoodCRC, !checkEprSrcCaps.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                                                                                    PDMessage goodCrcMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, goodCrcSeq, SOP_TYPE.SOP, null, checkEprSrcCaps.ActualGlobalIndex);
                                                                                    if ((goodCrcMsg != null) && (goodCrcMsg.msgType == MsgType.ControlGoodCRC))
                                                                                    {
                                                                                        // Measures from the end of the UUT's GoodCRC to the
                                                                                        // end of the Hard Reset. Example: stop times 1.200 s
                                                                                        // and 1.650 s give 0.450 s, and the absolute value
                                                                                        // makes the order irrelevant.
                                                                                        double TimeDiff = Math.Abs((hrMsg.dStopTime) - (goodCrcMsg.dStopTime));

                                                                                        // Both limits are inclusive, so a gap exactly equal
                                                                                        // to tTypeCSinkWaitCap_Min or tTypeCSinkWaitCap_Max
                                                                                        // passes.
                                                                                        if (TimeDiff >= PDSpecLimits.tTypeCSinkWaitCap_Min && TimeDiff <= PDSpecLimits.tTypeCSinkWaitCap_Max)
                                                                                        {
                                                                                            objTestCase_Check3.UpdateTestResult(TestResult.Pass);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                                        }

                                                                                        objTestCase_Check3.UpdateTestDesc(string.Format("{0} sent {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(), hrMsg.msgType.DeclaredName(), hrMsg.ActualGlobalIndex));

                                                                                        // Rounded to three decimals for the report. The
                                                                                        // bounds printed here are literals, separate from
                                                                                        // the PDSpecLimits values the check used.
                                                                                        objTestCase_Check3.UpdateTestDesc(String.Format("Measured time difference is {0}s, Expected is tTypeCSinkWaitCap min {1}s to tTypeCSinkWaitCap max {2}s.", Math.Round(TimeDiff, 3), 0.31, 0.62));

                                                                                        objTestCase_Check3.UpdateTestDesc(String.Format("Time measured using {0} s  and {1} s", goodCrcMsg.dStopTime, hrMsg.dStopTime));
                                                                                        objTestCase_Check3.MapPacketDetails(hrMsg, objTestCase_Check3);

                                                                                        // Checks voltages against the Hard Reset sequence
                                                                                        // and records the result in Check3.
                                                                                        m_ObjPD2Helper.CheckVoltageValueForAMS(objNestedEnterAMS, objTestCase_Check3);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Without the GoodCRC that acknowledges the source
                                                                                        // capabilities there is no start point for the
                                                                                        // timing, so Check3 fails.
                                                                                        objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                                        objTestCase_Check3.UpdateTestDesc(string.Format("Check the GoodCRC for the {0} at protocol index {1}", checkEprSrcCaps.msgType.DeclaredName(), checkEprSrcCaps.ActualGlobalIndex));
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                                    objTestCase_Check3.UpdateTestDesc(sMsg);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                                objTestCase_Check3.UpdateTestDesc(sMsg);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                            objTestCase_Check3.UpdateTestDesc(sMsg);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                        objTestCase_Check3.UpdateTestDesc(sMsg);
                                                                    }
                                                            }
                                                            else
                                                            {
                                                                //UUT either initiates or not, but the tester is vaguely initiating
                                                                string sMsg =
                                                                    string.Format("{0} sent an {1} message.", OriginType.Tester.DeclaredName(), MsgType.HardReset.DeclaredName());

                                                                // Reached when the timeout-failure child sequence
                                                                // exists. Its first element is taken to be the
                                                                // tester's Hard Reset.
                                                                int hardResetMsgIndex =
                                                                    objNestedEprSourceCapsAMS.ExpAMS.AmsElement[0]
                                                                        .ObtainedPDMsgIndex;
                                                                // A negative index means the element was never
                                                                // matched to a captured message. The entry steps
                                                                // stand as Pass, but Check3 fails because no UUT
                                                                // Hard Reset was shown.
                                                                if (hardResetMsgIndex < 0)
                                                                {
                                                                    objTestCase_Check2.UpdateTestDesc(sMsg);
                                                                    objTestCase_Check2.UpdateTestResult(TestResult.Pass);
                                                                    objTestCase_Check3.UpdateTestResult(TestResult.Fail);
                                                                }
                                                                else
                                                                {
                                                                    // A captured tester Hard Reset leaves entry
                                                                    // Incomplete and the timing WARN, since the UUT's
                                                                    // own reaction can't be judged.
                                                                    PDMessage hardMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[hardResetMsgIndex];
                                                                    objTestCase_Check2.UpdateTestDesc(string.Format("{0} initiate the {1} message at the protocol index {2}", OriginType.Tester.DeclaredName(), MsgType.HardReset.DeclaredName(),
                                                                        hardMsg.ActualGlobalIndex));
                                                                    objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                                    objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                                                }
                                                            }
                                                        }
                                                        // EPR_Source_Capabilities from Tester missing
                                                        else
                                                        {
                                                            // Reached when the message at the child's first
                                                            // index is not the tester's ExtendedChunked
                                                            // EPR_Source_Capabilities.
                                                            objTestCase_Check2.UpdateTestDesc(string.Format("{0} failed to sent {1} - {2} at AMS index {3}.", OriginType.Tester.DeclaredName(), MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Source_Capabilities.DeclaredName(), objNestedEnterAMS.AmsIndex));
                                                            objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                            objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                                        }
                                                    }
                                                    // EPR_Source_Capabilities from Tester missing
                                                    else
                                                    {
                                                        // Reached when the child sequence was detected but
                                                        // its first element index is 0 or negative.
                                                        objTestCase_Check2.UpdateTestDesc(string.Format("{0} failed to sent {1} - {2} at AMS index {3}.", OriginType.Tester.DeclaredName(), MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Source_Capabilities.DeclaredName(), objNestedEnterAMS.AmsIndex));
                                                        objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                        objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                                    }
                                                }
                                                // EPR_Source_Capabilities sequence incomplete
                                                else
                                                {
                                                    // The helper writes the incomplete-sequence details
                                                    // into Check2.
                                                    m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check2, objNestedEprSourceCaps);
                                                    objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                                }
                                            }
                                            // EPR_Source_Capabilities
                                            else
                                            {
                                                // No ENTER_EPR_MODE_ACK child was found under the
                                                // entry sequence, so there is nothing from the
                                                // tester to time against.
                                                objTestCase_Check2.UpdateTestDesc(string.Format("{0} failed to send the {1}({2}) message for the {3} initiated {4} ({5}) at protocol index {6}", OriginType.Tester.DeclaredName(), MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Source_Capabilities.DeclaredName(), OriginType.UUT.DeclaredName(), MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Mode_Ack.DeclaredName(), checkEnterAckEPRModeMsg.ActualGlobalIndex));
                                                objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                                objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                            }
                                        }
                                        // Tester missing EPR mode ack
                                        else
                                        {
                                            // The second element exists but the message at its
                                            // index is not the tester's EPR_Mode_Ack.
                                            objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                            objTestCase_Check2.UpdateTestDesc(string.Format("Tester failed to initiated {0} - {1} at AMS Index {2}.", MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Mode_Ack.DeclaredName(), objNestedEnterAMS.AmsIndex));
                                            objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                        }
                                    }
                                    // Tester missing EPR mode ack
                                    else
                                    {
                                        // The second element exists but its index is 0 or
                                        // negative.
                                        objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                        objTestCase_Check2.UpdateTestDesc(string.Format("Tester failed to initiated {0} - {1} at AMS Index {2}.", MsgType.ExtendedChunked.DeclaredName(), MsgTypeSec.EPR_Mode_Ack.DeclaredName(), objNestedEnterAMS.AmsIndex));
                                        objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                    }
                                }
                                // Tester missing EPR mode ack
                                else
                                {
                                    // The entry sequence holds only the Enter element.
                                    objTestCase_Check2.UpdateTestResult(TestResult.Incomplete);
                                    objTestCase_Check2.UpdateTestDesc(string.Format("Tester failed to initiate the EPR_Mode(Ack) for the UUT's EPR_Mode(Enter) at protocol index {0}", checkEnterEPRModeMsg.ActualGlobalIndex));
                                    objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                                }
                            }
                            else
                            {
                                // Unlike the missing-ack cases, a wrong first message fails Check2
                                // outright instead of marking it Incomplete.
                                objTestCase_Check2.UpdateTestResult(TestResult.Fail);
                                objTestCase_Check2.UpdateTestDesc(string.Format("DUT sent {0} at protocol index {1} but expected is EPR_Mode(Enter)", checkEnterEPRModeMsg.msgType.DeclaredName(), checkEnterEPRModeMsg.ActualGlobalIndex));
                                objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                            }
                        }
                    }
                    // UUT failed to initiate
                    else
                    {
                        // The entry sequence was found but not Detected, and the helper reports
                        // which part is incomplete.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check2, objNestedEnterAMS);
                        objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                    }
                }
                // UUT failed to initiate
                else
                {
                    // No entry sequence at all in the range is a UUT failure, so Check2 fails and
                    // Check3 is WARN.
                    objTestCase_Check2.UpdateTestResult(TestResult.Fail);
                    objTestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR Enter message");
                    objTestCase_Check3.UpdateTestResult(TestResult.WARN);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged through the static helper. Any verdicts already written to
                // the two results stay as they were.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

    }
}
