/*
 * Grades a captured USB PD trace in which the tester swaps VCONN and then sends Data_Reset to a
 * UFP unit that is sourcing VCONN, and it builds seven sub-results for each PD mode test
 * condition. Validate walks every condition in DictPDModeIndex and hands a fresh container to
 * ValidateFWConfig. That method bounds the port A AMS list and message list to the condition, then
 * finds AMS index 1 (the VCONN swap) and AMS index 2 (the Data Reset) under one check ID string.
 * It then follows the Data Reset sequence element by element. Most checks are chained: when a
 * stage cannot run, every later sub-result is marked Failed, or InvalidSeq when the tester's own
 * part of the sequence is missing. PreConfigure runs the base configuration only after the VIF
 * field check passes.
 */
#region USING DIRECTIVES
using AppFrameWork;

using SelvaDex;

using NorveVo;
using NorveVo.AMS_validation;

using System;
using System.Collections.Generic;
using System.Linq;

using TestCaseHelper;

#endregion
namespace USB_PDModule.USBPD_Rev2.USB4
{
    /// <summary>
    /// Test case for check IDs TEST.PD.USB4.DRST.3#1 to #7. The constructor limits it to PD3 and
    /// gives it a USB4 helper that shares the same configuration and validation helpers as the base
    /// class.
    /// </summary>
    class TEST_PD_USB4_DRST_3_Data_Reset_command_response_of_UFP_UUT_Sourcing_Vconn : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the VIF data read in PreConfigure and carries the USB4-specific message, voltage
        /// and CC termination checks used in ValidateFWConfig.
        /// </summary>
        USB4_Helper uSB4_Helper;
        
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_DRST_3_Data_Reset_command_response_of_UFP_UUT_Sourcing_Vconn(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Only PD3 is declared, so the base class is expected to set up PD3 test conditions
            // only.
            this.m_SupportedPDVersion = SupportedPDMode.PD3;
            // Copies the framework's flag for the test currently running, so this instance follows
            // the host's current setting.
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            // Built from the same tstrUtil and valHelper as the base, so helper checks and base
            // checks work on one configuration.
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        /// <summary>
        /// Nothing is built after the PDC message group: the try block is empty, so this returns
        /// false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetValue = false;

            try
            {                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// Function to configure the instruments for PreValidation
        /// </summary>
        /// <returns>True if configured successfully</returns>
        public override bool PreConfigure()
        {
            bool bRetValue = false;

            try
            {
                // VIF data must be read before VIFFieldCheck, because the field check works on
                // what this call loads.
                uSB4_Helper.ReadVIFData();
                // The field check writes its outcome into ObjTestResults; the true argument is
                // passed through unchanged.
                bRetValue = uSB4_Helper.VIFFieldCheck(ObjTestResults, true);
                
                // Base pre-configuration runs only when the VIF check passes, so a bad VIF leaves
                // the instruments in their earlier state and returns false.
                if(bRetValue)
                    bRetValue = base.PreConfigure();

                // The sub-sampling ratio is set whether or not the VIF check passed, but it is
                // skipped if an exception is thrown above it.
                this.m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetValue;
        }

        public override bool Configure()
        {
            bool bRetValue = false;

            try
            {
                // Configure adds nothing to the base step; an exception is logged and false is
                // returned.
                bRetValue = base.Configure();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetValue;
        }

        public override PDTestResult Validate()
        {
            // This top-level result collects one child container for each test condition.
            PDTestResult ObjtestResult = new PDTestResult("Data_Reset command response of UFP UUT Sourcing Vconn", "");
            PDTestResult valTestResult;
            Dictionary<int, PDModeDetails> dictPDModeIndex;
            try
            {
                // Called before the mode dictionary is read, so the per-condition details come
                // from the base class's own validation pass.
                base.Validate();
                dictPDModeIndex = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Keys are read as 0 to Count-1, so the dictionary must be keyed from zero with no
                // gaps. A missing key throws; the exception is logged below, and the conditions
                // already added are still returned.
                for (int _count = 0; _count < dictPDModeIndex.Count; _count++)
                {
                    // Each condition gets its own container. It starts with the name "PD3 Mode",
                    // and the next line renames it with the condition's name.
                    valTestResult = new PDTestResult("PD3 Mode", "");
                    valTestResult.TestName = dictPDModeIndex[_count].TestConditionName;
                    // The loop counter is passed as the test condition, so the same index picks
                    // both the dictionary entry and the AMS and message window.
                    ValidateFWConfig(valTestResult, _count);
                    ObjtestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjtestResult;
        }

        /// <summary>
        /// Function to validate the FW messages in PD mode
        /// </summary>
        /// <param name="valTestResult">Reference to the PDTestResult object which will hold the results of the validation</param>
        /// <param name="testCondition">Value specifying the negotiated PD mode</param>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {

                // Both lists come from port A, the port this test validates.
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int FirstAMSStIndex = -1;
                int FirstAMSSpIndex = -1;
                // Fills in the first and last AMS indices that belong to this condition; both
                // start at -1 in case nothing is found.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out FirstAMSStIndex, out FirstAMSSpIndex, AMSList);
                int FirstAssertionStIndex,FirstAssertionSpIndex;
                // Does the same for the raw message list, so message lookups are bounded the same
                // way as AMS lookups.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out FirstAssertionStIndex, out FirstAssertionSpIndex, TotalmsgList);
                // Bundles the message list, the AMS list and both index windows into one object,
                // which is passed to every later lookup in this method.
                CurrentIterationDetails objChkIdDetails = new CurrentIterationDetails
                (TotalmsgList, FirstAssertionStIndex, FirstAssertionSpIndex, AMSList, FirstAMSStIndex, FirstAMSSpIndex);

                int AMSIndex = 0;
                int startid = 0, endid = 0;
                
                // Seven sub-results follow, with check IDs #1 to #7. Each is filled in below and
                // added to the condition's container at the end, in numeric order.
                PDTestResult valTestResult1 = new PDTestResult(string.Format("{0} command response check", MsgType.VconnSwap.DeclaredName()), "TEST.PD.USB4.DRST.3#1");
                PDTestResult valTestResult2 = new PDTestResult(string.Format("{0} command response check", MsgType.DataReset.DeclaredName()), "TEST.PD.USB4.DRST.3#2");
                PDTestResult valTestResult3 = new PDTestResult(string.Format("{0} VCONN voltage check", MsgType.Accept.DeclaredName()), "TEST.PD.USB4.DRST.3#3");
                PDTestResult valTestResult4 = new PDTestResult(string.Format("{0} recieve time check", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName()), "TEST.PD.USB4.DRST.3#4");
                PDTestResult valTestResult5 = new PDTestResult("CC termination check", "TEST.PD.USB4.DRST.3#5");
                PDTestResult valTestResult6 = new PDTestResult("UFP VCONN voltage check", "TEST.PD.USB4.DRST.3#6");
                // The title starts with a space before the message name, so it shows with a
                // leading space.
                PDTestResult valTestResult7 = new PDTestResult(string.Format(" {0} VCONN voltage check", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName()), "TEST.PD.USB4.DRST.3#7");

                //Ignore check for the promgram used for discharging and enabling vconn by local power for 15ms
                ComValIgnMod _ignoreCheckForDataResetVconnSwap = new ComValIgnMod(
                                                                        -1,
                                                                        true,
                                                                        CommonValTypeEn.VDM_type_and_command_check,
                                                                        false,
                                                                        null,
                                                                        false,
                                                                        AMSName.VCONN_SWAP_Initiator,
                                                                        MsgType._NoMessage,
                                                                        VDM_CMD.EnterMode,
                                                                        VDM_CMD_Type.REQ);

                // The ignore entry lives on the shared helper and is added again on every call, so
                // the list grows by one entry per test condition.
                this.m_ObjPD2Helper.IgnoreList.Add(_ignoreCheckForDataResetVconnSwap);

                // Set by ValidateVconnSwapMessage through ref. Only when it comes back true are
                // the Data Reset checks attempted.
                bool isPassed = false;

                #region FINDING VCONNSWAP COMMAND RESPONSE

                // AMS index 1 under the Data Reset / VCONN swap check ID is the VCONN swap that
                // comes before the Data Reset.
                AMSIndex = 1;
                startid = 0;
                endid = 0;

                // startid and endid are filled in by the lookup; they are overwritten when the
                // Data Reset sequence is looked up.
                AtomicMessageSequence VCONNSWAPAMS = this.m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndex, objChkIdDetails, out startid, out endid, USB4_Helper.strDataReset_VConnSwap_USB);

                // Grades sub-result #1 from the VCONN swap sequence. A null sequence is passed
                // straight to the helper.
                uSB4_Helper.ValidateVconnSwapMessage(VCONNSWAPAMS, objChkIdDetails, valTestResult1, ref isPassed);

                // If the swap fails, sub-results #2 to #7 take on #1's outcome in the else branch
                // instead of being checked.
                if (isPassed)
                {
                    #region FINDING DATA_RESET COMMAD RESPONSE
                    // AMS index 2 under the same check ID is the Data Reset sequence itself.
                    AMSIndex = 2;
                    startid = 0;
                    endid = 0;

                    // The endid written here is later passed to the CC termination check, so this
                    // lookup must stay the last one that writes endid.
                    AtomicMessageSequence DataResetAMS = this.m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndex, objChkIdDetails, out startid, out endid, USB4_Helper.strDataReset_VConnSwap_USB);

                    // A null sequence means the tester never started a Data Reset. Every later
                    // check is then InvalidSeq rather than Failed, because the unit was never
                    // exercised.
                    if (DataResetAMS != null)
                    {
                        // With one element or none, nothing was matched after the tester's
                        // Data_Reset. This is graded as no response from the unit, and #2 to #7
                        // fail.
                        if (DataResetAMS.ExpAMS.AmsElement.Count <= 1)
                        {
                            valTestResult2.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.DataReset.DeclaredName()));
                            valTestResult2.UpdateTestResult(TestResult.Failed);
                            valTestResult3.UpdateTestResult(TestResult.Failed);
                            valTestResult4.UpdateTestResult(TestResult.Failed);
                            valTestResult5.UpdateTestResult(TestResult.Failed);

                            //For CVS
                            valTestResult6.UpdateTestResult(TestResult.Failed);
                            valTestResult7.UpdateTestResult(TestResult.Failed);
                        }
                        else
                        {
                            //First Iteration
                            int MsgIndexInTotallist = DataResetAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative ObtainedPDMsgIndex means the first expected element was
                            // never matched to a captured message, so the sequence is reported as
                            // InvalidSeq.
                            if (MsgIndexInTotallist >= 0)
                            {
                                PDMessage msgFirst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(MsgIndexInTotallist);
                                // A null message is also InvalidSeq. A message that is not a
                                // tester-sent Data_Reset is InvalidSeq too, because the tester's
                                // stimulus cannot be confirmed.
                                if (msgFirst != null)
                                {
                                    //if Acutal Message is DataReset
                                    if (msgFirst.msgType == MsgType.DataReset && msgFirst.IsTesterMsg)
                                    {
                                        // The response search starts one packet after the tester's
                                        // Data_Reset (ActualGlobalIndex + 1), so the Data_Reset
                                        // itself cannot be taken as its own response.
                                        ValidateMsgSeq _valMesFlag1 = new ValidateMsgSeq(MsgType.DataReset, true, 0, SOP_TYPE.NONE, msgFirst.ActualGlobalIndex + 1, MsgTypeSec._NONE);
                                        
                                        int _tempAMSIndex = -1;
                                        // Returns the unit's reply to the Data_Reset, or null. A
                                        // null reply fails #2 to #7 at the branch further down.
                                        var FRsmsg2 = m_ObjPD2Helper.GetPDMsgResponseFromList(objChkIdDetails.msgList, _valMesFlag1.iPktIndex, _valMesFlag1, out _tempAMSIndex, true, true, false);

                                        if (FRsmsg2 != null)
                                        {
                                            // Grades sub-result #2 from the reply. The return
                                            // value decides whether the Accept and VCONN checks
                                            // run at all.
                                            bool ret2 = uSB4_Helper.ValidateDataResetResponse(valTestResult2, FRsmsg2);

                                            if (ret2)
                                            {
                                                bool _isValidIndex = false, _IsFault = false;
                                                // Looks for an Accept from the reply's global index
                                                // onward. Its stop time is the start point for the
                                                // VCONN discharge timing in the checks that follow.
                                                PDMessage RaDetectmsg3 = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(objChkIdDetails.msgList, MsgType.Accept, FRsmsg2.ActualGlobalIndex, false, out _tempAMSIndex, out _isValidIndex, false);
                                                
                                                //msg:Accept
                                                if (RaDetectmsg3 != null)
                                                {                                                
                                                    double VConnDischarge_min = 0d;
                                                    double vconn_firstitrn = 0d;
                                                    // Measurement starts at the end of the Accept, not
                                                    // the start, so the Accept's own length is not
                                                    // counted against the VCONN limits.
                                                    double endTime = RaDetectmsg3.dStopTime;

                                                    // The helper writes the measured value into
                                                    // vconn_firstitrn through ref. The pass/fail call on
                                                    // the next line is made on that value, not on the
                                                    // returned flag.
                                                    _IsFault = uSB4_Helper.ValidateVCONNVoltage(endTime, valTestResult3, PDSpecLimits.tVconnzero_Max_InSec, PDSpecLimits.vRaReconnect_V, false, ref VConnDischarge_min, ref vconn_firstitrn);

                                                    // The comparison is inclusive: a reading exactly
                                                    // equal to vRaReconnect_V passes, and anything above
                                                    // it fails #3 to #7 in the else branch.
                                                    if (vconn_firstitrn <= PDSpecLimits.vRaReconnect_V)
                                                    {
                                                        // Once #3 passes, the third element of the Data
                                                        // Reset sequence (index 2) should be the
                                                        // DFP_VDO_VCONN_Discharge message. Element 1 is not
                                                        // inspected here.
                                                        valTestResult3.UpdateTestResult(TestResult.Passed);
                                                        //Third Iteration
                                                        int MsgIndexInTotallist1 = DataResetAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                        // A negative index means the discharge message was
                                                        // never matched, which fails #4 to #7.
                                                        if (MsgIndexInTotallist1 >= 0)
                                                        {
                                                            PDMessage msgThird = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(MsgIndexInTotallist1);
                                                            // A captured message of the wrong type is a failure
                                                            // and names the type received. A null message is
                                                            // treated as no response at all.
                                                            if (msgThird != null)
                                                            {
                                                                //if Acutal Message is DFP_VDO_VCONN_DISCHARGE
                                                                if (msgThird.msgType == MsgType.DFP_VDO_VCONN_Discharge)
                                                                {
                                                                    double VDoRecieve_min = 0d;
                                                                    double recieveTimeLimit = 0d;
                                                                    // The gap runs from the end of the Accept to the
                                                                    // start of the discharge message. For example, an
                                                                    // Accept stopping at 1.000 s and a discharge message
                                                                    // starting at 1.004 s give 0.004 s.
                                                                    VDoRecieve_min = msgThird.dStartTime - RaDetectmsg3.dStopTime;

                                                                    // A gap equal to or above
                                                                    // tVCONNSourceDischarge_Min_InSec fails #4. Only a
                                                                    // strictly smaller gap passes. #5 and #6 are checked
                                                                    // either way.
                                                                    if (VDoRecieve_min >= PDSpecLimits.tVCONNSourceDischarge_Min_InSec)
                                                                    {
                                                                        valTestResult4.UpdateTestDesc(string.Format("{0} message not received within {1} S", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName(), PDSpecLimits.tVCONNSourceDischarge_Min_InSec));
                                                                        valTestResult4.UpdateTestResult(TestResult.Failed);
                                                                    }
                                                                    else
                                                                    {
                                                                        valTestResult4.UpdateTestDesc(string.Format("{0} message received within{1} S", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName(), PDSpecLimits.tVCONNSourceDischarge_Min_InSec));
                                                                        valTestResult4.UpdateTestResult(TestResult.Passed);
                                                                    }


                                                                    //Fourth iteration DRST
                                                                    int MsgIndexInTotallist4 = DataResetAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                                                    // The fourth element (index 3) should be the
                                                                    // Data_Reset_Complete sent by the tester. If it is
                                                                    // missing or of another type, #5 and #6 are
                                                                    // InvalidSeq, because the unit's part cannot be
                                                                    // judged.
                                                                    if (MsgIndexInTotallist4 >= 0)
                                                                    {
                                                                        PDMessage msgFourth = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(MsgIndexInTotallist4);
                                                                        //if Acutal Message is Datareset complete or not
                                                                        if (msgFourth != null && msgFourth.msgType == MsgType.DataReset_Complete)
                                                                        {
                                                                            PDMessage RAdetectmsg5 = null;
                                                                            // Grades #5 from the Data_Reset_Complete and returns
                                                                            // the follow-up message used for the final timing.
                                                                            // Null means the unit did not respond, and #5 and #6
                                                                            // fail.
                                                                            uSB4_Helper.ValidateDataResetCompleteCommand(objChkIdDetails.msgList, msgFourth, valTestResult5, AMSIndex, out RAdetectmsg5);
                                                                            // This fixed 0.010 is passed in the time-limit
                                                                            // position where the earlier VCONN call passed
                                                                            // PDSpecLimits.tVconnzero_Max_InSec.
                                                                            double VConnDischarge_min1 = 0.010d;

                                                                            if (RAdetectmsg5 != null)
                                                                            {
                                                                                // endTime is reused. The second VCONN measurement
                                                                                // starts at the end of the message found after
                                                                                // Data_Reset_Complete, not at the Accept.
                                                                                endTime = RAdetectmsg5.dStopTime;
                                                                                // Uses the endid from the Data Reset AMS lookup as
                                                                                // the end of the window checked for CC termination,
                                                                                // and adds its findings to #5.
                                                                                bool retTermination = uSB4_Helper.ValidateCCLineTermination(objChkIdDetails.msgList, RAdetectmsg5, endid, valTestResult5);

                                                                                // VDoRecieve_min and recieveTimeLimit are reused as
                                                                                // the ref outputs here. The discharge gap is
                                                                                // overwritten only after #4 has been graded, and
                                                                                // recieveTimeLimit ends up holding the voltage that
                                                                                // is compared next.
                                                                                uSB4_Helper.ValidateVCONNVoltage(endTime, valTestResult6, VConnDischarge_min1, PDSpecLimits.vRaReconnect_V, false, ref VDoRecieve_min, ref recieveTimeLimit);

                                                                                // Inclusive like the earlier check: a value at
                                                                                // vRaReconnect_V passes #6.
                                                                                if (recieveTimeLimit <= PDSpecLimits.vRaReconnect_V)
                                                                                {
                                                                                    valTestResult6.UpdateTestResult(TestResult.Passed);
                                                                                }
                                                                                else
                                                                                {
                                                                                    valTestResult6.UpdateTestResult(TestResult.Failed);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                valTestResult5.UpdateTestDesc(string.Format("UUT failed to respond {0} command", msgFourth.msgType.DeclaredName()));
                                                                                valTestResult5.UpdateTestResult(TestResult.Failed);

                                                                                //For CVS
                                                                                valTestResult6.UpdateTestResult(TestResult.Failed);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Data_Reset_Complete is missing or of another type,
                                                                            // so the sequence is reported as invalid and the
                                                                            // unit's behaviour is not judged.
                                                                            valTestResult5.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                                                            valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                                                                           //For CVS
                                                                            valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        valTestResult5.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                                                        valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                                                                        //For CVS
                                                                        valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The third element was matched, but to a different
                                                                    // message type, which the description names; #4 to
                                                                    // #7 fail.
                                                                    valTestResult4.UpdateTestDesc(string.Format("UUT responded {0} message", msgThird.msgType.DeclaredName()));
                                                                    valTestResult4.UpdateTestResult(TestResult.Failed);
                                                                    valTestResult5.UpdateTestResult(TestResult.Failed);

                                                                    //For CVS
                                                                    valTestResult6.UpdateTestResult(TestResult.Failed);
                                                                   
                                                                    valTestResult7.UpdateTestResult(TestResult.Failed);
                                                                    
                                                                }
                                                            }
                                                            else
                                                            {
                                                                valTestResult4.UpdateTestDesc(string.Format("UUT failed to respond {0} message", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName()));
                                                                valTestResult4.UpdateTestResult(TestResult.Failed);
                                                                valTestResult5.UpdateTestResult(TestResult.Failed);

                                                                //For CVS
                                                                valTestResult6.UpdateTestResult(TestResult.Failed);
                                                               
                                                                valTestResult7.UpdateTestResult(TestResult.Failed);

                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The discharge element was never matched to a
                                                            // captured message. This is treated like a null
                                                            // message: #4 to #7 fail.
                                                            valTestResult4.UpdateTestDesc(string.Format("UUT failed to respond {0} message", MsgType.DFP_VDO_VCONN_Discharge.DeclaredName()));
                                                            valTestResult4.UpdateTestResult(TestResult.Failed);
                                                            valTestResult5.UpdateTestResult(TestResult.Failed);

                                                            //For CVS
                                                            valTestResult6.UpdateTestResult(TestResult.Failed);
                                                           
                                                                valTestResult7.UpdateTestResult(TestResult.Failed);
                                                            
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The VCONN reading after the Accept was above
                                                        // vRaReconnect_V, so #3 fails, and so do the
                                                        // discharge, termination and voltage checks that
                                                        // depend on it.
                                                        valTestResult3.UpdateTestResult(TestResult.Failed);
                                                        valTestResult4.UpdateTestResult(TestResult.Failed);
                                                        valTestResult5.UpdateTestResult(TestResult.Failed);

                                                        //For CVS
                                                        valTestResult6.UpdateTestResult(TestResult.Failed);
                                                        
                                                            valTestResult7.UpdateTestResult(TestResult.Failed);
                                                        
                                                    }
                                                }
                                                else
                                                {
                                                    // No Accept was found after the unit's reply, so no
                                                    // VCONN timing start point exists; #3 to #7 fail.
                                                    valTestResult3.UpdateTestDesc(string.Format("UUT failed to respond {0} message", MsgType.Accept.DeclaredName()));
                                                    valTestResult3.UpdateTestResult(TestResult.Failed);
                                                    valTestResult4.UpdateTestResult(TestResult.Failed);
                                                    valTestResult5.UpdateTestResult(TestResult.Failed);

                                                    //For CVS
                                                    valTestResult6.UpdateTestResult(TestResult.Failed);
                                                    valTestResult7.UpdateTestResult(TestResult.Failed);
                                                }
                                            }
                                            else
                                            {
                                                // ValidateDataResetResponse already wrote #2's
                                                // outcome and description; only the later
                                                // sub-results are set here.
                                                valTestResult3.UpdateTestResult(TestResult.Failed);
                                                valTestResult4.UpdateTestResult(TestResult.Failed);
                                                valTestResult5.UpdateTestResult(TestResult.Failed);

                                                //For CVS
                                                valTestResult6.UpdateTestResult(TestResult.Failed);
                                                
                                                    valTestResult7.UpdateTestResult(TestResult.Failed);
                                                
                                            }
                                        }
                                        else
                                        {
                                            // No reply was found after the tester's Data_Reset;
                                            // the description names msgFirst's type, which at this
                                            // point is DataReset.
                                            valTestResult2.UpdateTestDesc(string.Format("UUT failed to respond {0} command", msgFirst.msgType.DeclaredName()));
                                            valTestResult2.UpdateTestResult(TestResult.Failed);
                                            valTestResult3.UpdateTestResult(TestResult.Failed);
                                            valTestResult4.UpdateTestResult(TestResult.Failed);
                                            valTestResult5.UpdateTestResult(TestResult.Failed);

                                            //For CVS
                                            valTestResult6.UpdateTestResult(TestResult.Failed);
                                            
                                                valTestResult7.UpdateTestResult(TestResult.Failed);
                                            
                                        }
                                    }
                                    else
                                    {
                                        // The first element is not a tester-sent Data_Reset, so
                                        // the tester's stimulus is reported as an invalid sequence
                                        // instead of blaming the unit.
                                        valTestResult2.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                        valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                        valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                        valTestResult4.UpdateTestResult(TestResult.InvalidSeq);
                                        valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                                        //For CVS
                                        valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                                        
                                            valTestResult7.UpdateTestResult(TestResult.InvalidSeq);
                                        
                                    }
                                }
                                else
                                {
                                    valTestResult2.UpdateTestDesc(string.Format("Check the AMS index and check ID"));
                                    valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                    valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                    valTestResult4.UpdateTestResult(TestResult.InvalidSeq);
                                    valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                                    //For CVS
                                    valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                                    valTestResult7.UpdateTestResult(TestResult.InvalidSeq);
                                }
                            }
                            else
                            {
                                valTestResult2.UpdateTestDesc(string.Format("Check the AMS index and check ID"));
                                valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                valTestResult4.UpdateTestResult(TestResult.InvalidSeq);
                                valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                                //For CVS
                                valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                                valTestResult7.UpdateTestResult(TestResult.InvalidSeq);
                            }
                        }
                    }
                    else
                    {
                        // The tester never started a Data Reset, so the description puts it on the
                        // tester, and all dependent sub-results are InvalidSeq.
                        valTestResult2.UpdateTestDesc(string.Format("Tester failed to initiate {0}", MsgType.DataReset.DeclaredName()));
                        valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                        valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                        valTestResult4.UpdateTestResult(TestResult.InvalidSeq);

                        valTestResult5.UpdateTestResult(TestResult.InvalidSeq);

                        //For CVS
                        valTestResult6.UpdateTestResult(TestResult.InvalidSeq);
                        valTestResult7.UpdateTestResult(TestResult.InvalidSeq);
                    }
                    #endregion
                }
                else
                {
                    // When the VCONN swap check does not pass, its outcome is copied to #2 to #7,
                    // so the whole group reads the same.
                    valTestResult2.UpdateTestResult(valTestResult1.TestResult);
                    valTestResult3.UpdateTestResult(valTestResult1.TestResult);
                    valTestResult4.UpdateTestResult(valTestResult1.TestResult);
                    valTestResult5.UpdateTestResult(valTestResult1.TestResult);

                    //For CVS
                    valTestResult6.UpdateTestResult(valTestResult1.TestResult);
                    valTestResult7.UpdateTestResult(valTestResult1.TestResult);
                }
                #endregion
                
                // The results are added in order #1 to #7 under the condition's container. They
                // are added only if nothing above threw.
                m_ObjPD2Helper.AddTestResult(valTestResult,valTestResult1);
                m_ObjPD2Helper.AddTestResult(valTestResult,valTestResult2);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult3);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult4);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult5);

                //For CVS
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult6);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult7);

            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed. Any sub-results not yet added are lost,
                // and the caller still adds the container, which may be partly filled.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return;
        }


    }
}
