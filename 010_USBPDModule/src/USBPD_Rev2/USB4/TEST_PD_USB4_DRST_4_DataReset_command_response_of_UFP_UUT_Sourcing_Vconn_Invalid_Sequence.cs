/*
 * Runs the same VCONN swap and Data_Reset lead-in as DRST.3 against a UFP unit that is sourcing
 * VCONN, but grades the case where the sequence goes wrong and the unit must recover. It produces
 * three sub-results for each PD mode test condition. Validate loops over the conditions, and
 * ValidateFWConfig bounds the port A AMS and message lists to each one. It then grades the VCONN
 * swap in AMS index 1 and the Data Reset response in AMS index 2. If the response is acceptable,
 * it finds the next VCONN_SWAP_Initiator sequence, takes its first VCONN_Swap, and looks for
 * Source_Capabilities or else a Detach event after it. Those two messages go to the Type-C error
 * recovery check. Each failed stage passes Failed or InvalidSeq down to the sub-results after it.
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
    /// Test case for check IDs TEST.PD.USB4.DRST.4#1 to #3, declared for PD3 only, with its own
    /// USB4 helper.
    /// </summary>
    class TEST_PD_USB4_DRST_4_DataReset_command_response_of_UFP_UUT_Sourcing_Vconn_Invalid_Sequence : USBPD_2_TestCase
    {
        /// <summary>
        /// Keeps the VIF data read in PreConfigure and provides the VCONN swap and Data Reset
        /// response checks.
        /// </summary>
        USB4_Helper uSB4_Helper;
        
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_DRST_4_DataReset_command_response_of_UFP_UUT_Sourcing_Vconn_Invalid_Sequence(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD3;
            // Copies the framework's flag for the test currently running.
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        /// <summary>
        /// The try block is empty, so this returns false and builds nothing.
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
                // The VIF must be loaded before the field check that follows reads it.
                uSB4_Helper.ReadVIFData();
                bRetValue = uSB4_Helper.VIFFieldCheck(ObjTestResults, true);
                
                // The base configuration is skipped when the VIF check fails, and the method then
                // returns false.
                if(bRetValue)
                    bRetValue = base.PreConfigure();

                // Applied after the check whatever its outcome, unless an exception was thrown
                // above it.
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
                // Configure adds nothing to the base step; on an exception it logs and returns
                // false.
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
            PDTestResult ObjtestResult = new PDTestResult("DataReset command response of UFP UUT Sourcing Vconn-Invalid_Sequence", "");
            PDTestResult valTestResult;
            Dictionary<int, PDModeDetails> dictPDModeIndex;
            try
            {
                // base.Validate runs before the mode dictionary is read.
                base.Validate();
                dictPDModeIndex = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Reads keys 0 to Count-1, so a gap in the keys throws. The exception is logged,
                // and the containers already added are kept.
                for (int _count = 0; _count < dictPDModeIndex.Count; _count++)
                {
                    valTestResult = new PDTestResult("PD3 Mode", "");
                    valTestResult.TestName = dictPDModeIndex[_count].TestConditionName;
                    // The loop index is both the dictionary key and the test condition that
                    // selects the AMS and message window.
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

                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int FirstAMSStIndex = -1;
                int FirstAMSSpIndex = -1;
                // Sets the first and last AMS index of this condition, starting from -1.
                // FirstAMSSpIndex is used again later as the upper bound of the recovery search.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out FirstAMSStIndex, out FirstAMSSpIndex, AMSList);
                int FirstAssertionStIndex,FirstAssertionSpIndex;
                // Sets the matching window in the raw message list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out FirstAssertionStIndex, out FirstAssertionSpIndex, TotalmsgList);
                // Every later lookup gets this bundle, so all searches use the same condition
                // window.
                CurrentIterationDetails objChkIdDetails = new CurrentIterationDetails
                (TotalmsgList, FirstAssertionStIndex, FirstAssertionSpIndex, AMSList, FirstAMSStIndex, FirstAMSSpIndex);

                int AMSIndex = 0;
                int startid = 0, endid = 0;

                // Three sub-results: #1 for the VCONN swap, #2 for the Data Reset response, and #3
                // for error recovery.
                PDTestResult valTestResult1 = new PDTestResult(string.Format("{0} command response check", MsgType.VconnSwap.DeclaredName()), "TEST.PD.USB4.DRST.4#1");
                PDTestResult valTestResult2 = new PDTestResult(string.Format("{0} command response check", MsgType.DataReset.DeclaredName()), "TEST.PD.USB4.DRST.4#2");
                PDTestResult valTestResult3 = new PDTestResult("Error recovery check", "TEST.PD.USB4.DRST.4#3");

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

                // The entry is added to the shared list on every call, so the list gains this
                // entry once per condition.
                this.m_ObjPD2Helper.IgnoreList.Add(_ignoreCheckForDataResetVconnSwap);

                // A second entry names the SOPType check in the VCONN_SWAP_Responder sequence,
                // using the same Enter Mode request and -1 arguments as the first.
                ComValIgnMod _ignoreSopValue = new ComValIgnMod(
                                                                        -1,
                                                                        true,
                                                                        CommonValTypeEn.SOPType,
                                                                        false,
                                                                        null,
                                                                        false,
                                                                        AMSName.VCONN_SWAP_Responder,
                                                                        MsgType._NoMessage,
                                                                        VDM_CMD.EnterMode,
                                                                        VDM_CMD_Type.REQ);

                // Both entries are in place before any sequence lookup below.
                this.m_ObjPD2Helper.IgnoreList.Add(_ignoreSopValue);

                // ValidateVconnSwapMessage sets this through ref. Only when it comes back true
                // does the Data Reset part run.
                bool isPassed = false;

                #region FINDING VCONNSWAP COMMAND RESPONSE
                AMSIndex = 1;
                startid = 0;
                endid = 0;

                // AMS index 1 under the Data Reset / VCONN swap check ID is the tester's VCONN
                // swap.
                AtomicMessageSequence VCONNSWAPAMS = this.m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndex, objChkIdDetails, out startid, out endid, USB4_Helper.strDataReset_VConnSwap_USB);

                // Grades #1. If it does not pass, #2 and #3 copy its outcome in the else branch.
                uSB4_Helper.ValidateVconnSwapMessage(VCONNSWAPAMS, objChkIdDetails, valTestResult1, ref isPassed);

                if (isPassed)
                {
                    #region FINDING DATA_RESET COMMAD RESPONSE
                    AMSIndex = 2;
                    startid = 0;
                    endid = 0;

                    // AMS index 2 is the Data Reset sequence. Its AmsIndex later becomes the start
                    // point of the recovery search.
                    AtomicMessageSequence DataResetAMS = this.m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndex, objChkIdDetails, out startid, out endid, USB4_Helper.strDataReset_VConnSwap_USB);

                    // Null means the tester never started a Data Reset, so #2 and #3 are
                    // InvalidSeq.
                    if (DataResetAMS != null)
                    {
                        // With one element or none, no reply was matched after the Data_Reset, so
                        // #2 and #3 fail.
                        if (DataResetAMS.ExpAMS.AmsElement.Count <= 1)
                        {
                            valTestResult2.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.DataReset.DeclaredName()));
                            valTestResult2.UpdateTestResult(TestResult.Failed);
                            valTestResult3.UpdateTestResult(TestResult.Failed);
                        }
                        else
                        {
                            //First Iteration
                            int MsgIndexInTotallist = DataResetAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative index means the first element was never matched to a
                            // captured message, so the result is InvalidSeq.
                            if (MsgIndexInTotallist >= 0)
                            {
                                PDMessage msgFirst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(MsgIndexInTotallist);
                                // A null message is InvalidSeq. So is a first message that is not
                                // a tester-sent Data_Reset, because the stimulus cannot be
                                // confirmed.
                                if (msgFirst != null)
                                {
                                    //if Acutal Message is DataReset
                                    if (msgFirst.msgType == MsgType.DataReset && msgFirst.IsTesterMsg)
                                    {
                                        // The reply search starts one packet after the tester's
                                        // Data_Reset (ActualGlobalIndex + 1).
                                        ValidateMsgSeq _valMesFlag1 = new ValidateMsgSeq(MsgType.DataReset, true, 0, SOP_TYPE.NONE, msgFirst.ActualGlobalIndex + 1, MsgTypeSec._NONE);

                                        int _tempAMSIndex = -1;
                                        // Null means the unit did not answer the Data_Reset, so #2
                                        // and #3 fail.
                                        var FRsmsg2 = m_ObjPD2Helper.GetPDMsgResponseFromList(objChkIdDetails.msgList, _valMesFlag1.iPktIndex, _valMesFlag1, out _tempAMSIndex, true, true, false);

                                        if (FRsmsg2 != null)
                                        {
                                            // Grades #2. Only an acceptable reply leads on to the
                                            // error recovery search.
                                            bool ret2 = uSB4_Helper.ValidateDataResetResponse(valTestResult2, FRsmsg2);

                                            if (ret2)
                                            {
                                                #region ERROR RECOVERY ADDED

                                                // Query built from the Data Reset sequence's
                                                // AmsIndex and this condition's last AMS index,
                                                // naming VCONN_SWAP_Initiator with no SOP type. It
                                                // locates the swap that is expected after the Data
                                                // Reset.
                                                GetDesiredAMS_Param iAMSNamequery = new GetDesiredAMS_Param(DataResetAMS.AmsIndex, FirstAMSSpIndex, AMSName.VCONN_SWAP_Initiator, SOP_TYPE.NONE, false, false, false);
                                                // Null means no such sequence was found in the
                                                // window, so #3 is InvalidSeq.
                                                AtomicMessageSequence pdQueryAms = m_ObjPD2Helper.GetDesiredAMS(iAMSNamequery, true, 0, AMSStatus.NONE, false, true, AMSStatus_Secondary.SNK_CAPS_EXT);
                                                if (pdQueryAms != null)
                                                {
                                                    // The first element of that sequence should be the
                                                    // VCONN_Swap the recovery is measured from.
                                                    int MsgFirstIndexInTotallist2 = pdQueryAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                    if (MsgFirstIndexInTotallist2 >= 0)
                                                    {
                                                        PDMessage msgFirst2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(MsgFirstIndexInTotallist2);
                                                        // A missing message, or one of another type, means
                                                        // the tester's swap cannot be confirmed, so #3 is
                                                        // InvalidSeq.
                                                        if (msgFirst2 != null && msgFirst2.msgType == MsgType.VconnSwap)
                                                        {
                                                            // Looks for Source_Capabilities on any SOP, starting
                                                            // at the VCONN_Swap's own global index.
                                                            ValidateMsgSeq _valMesFlag = new ValidateMsgSeq(MsgType.Sourcecapabilities, false, 0, SOP_TYPE.ANY_SOP, msgFirst2.ActualGlobalIndex, MsgTypeSec._NONE);
                                                            var Obtrespmsg = m_ObjPD2Helper.GetPDMsgFromList(objChkIdDetails.msgList, _valMesFlag, _valMesFlag.iPktIndex, true, 0);
                                                            // If no Source_Capabilities is found, it falls back
                                                            // to a Detach event from the same index. This search
                                                            // does not filter on the tester flag.
                                                            if(Obtrespmsg == null)
                                                            {
                                                                _valMesFlag = new ValidateMsgSeq(MsgType.Detach, 0, SOP_TYPE.EVENT, msgFirst2.ActualGlobalIndex, MsgTypeSec._NONE);
                                                                Obtrespmsg = m_ObjPD2Helper.GetPDMsgFromListWithoutTesterFlag(objChkIdDetails.msgList, _valMesFlag, _valMesFlag.iPktIndex, true, 0);
                                                            }
                                                            // Whichever message was found first,
                                                            // Source_Capabilities or Detach, is the recovery
                                                            // point. If neither exists, #3 fails.
                                                            if (Obtrespmsg != null)
                                                            {
                                                                // Both minimum limits are 0.015 s, which is 15 ms.
                                                                // The maximum is passed as 0.
                                                                double _tResponse_Min = 0.015;//15ms
                                                                double _tResponse_Max = 0;
                                                                double _tRandResponseFail_Min = 0.015;//15ms

                                                                // Grades #3 from the VCONN_Swap and the recovery
                                                                // message, using the limits above.
                                                                m_ObjPD2Helper.ValidateType_C_Error_Recovery(msgFirst2, Obtrespmsg, _tResponse_Min, _tResponse_Max, _tRandResponseFail_Min, valTestResult3);
                                                            }
                                                            else
                                                            {
                                                                valTestResult3.UpdateTestDesc("UUT failed to do the error recovery");
                                                                valTestResult3.UpdateTestResult(TestResult.Failed);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The VCONN_Swap expected after the Data Reset is
                                                            // missing or of another type, so #3 is reported as
                                                            // InvalidSeq.
                                                            valTestResult3.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                                            valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valTestResult3.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                                        valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                                    }
                                                }
                                                else
                                                {
                                                    valTestResult3.UpdateTestDesc("Check the AMS index and check ID");
                                                    valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                // ValidateDataResetResponse already wrote #2. Here
                                                // #3 fails without a description of its own.
                                                valTestResult3.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            // The description names msgFirst's type, which at this
                                            // point is DataReset.
                                            valTestResult2.UpdateTestDesc(string.Format("UUT failed to respond {0} command", msgFirst.msgType.DeclaredName()));
                                            valTestResult2.UpdateTestResult(TestResult.Failed);
                                            valTestResult3.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                    else
                                    {
                                        valTestResult2.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                        valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                        valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                    }
                                }
                                else
                                {
                                    valTestResult2.UpdateTestDesc(string.Format("Check the AMS index and check ID"));
                                    valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                    valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                                }
                            }
                            else
                            {
                                valTestResult2.UpdateTestDesc(string.Format("Check the AMS index and check ID"));
                                valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                                valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                            }
                        }
                    }
                    else
                    {
                        // The tester never sent the Data_Reset, so the description puts it on the
                        // tester and both dependent results are InvalidSeq.
                        valTestResult2.UpdateTestDesc(string.Format("Tester failed to initiate {0}", MsgType.DataReset.DeclaredName()));
                        valTestResult2.UpdateTestResult(TestResult.InvalidSeq);
                        valTestResult3.UpdateTestResult(TestResult.InvalidSeq);
                    }
                    #endregion
                }
                else
                {
                    // The VCONN swap did not pass, so #2 and #3 copy #1's outcome.
                    valTestResult2.UpdateTestResult(valTestResult1.TestResult);
                    valTestResult3.UpdateTestResult(valTestResult1.TestResult);
                }
                #endregion

                // The three results are added in order under the condition's container, only if
                // nothing above threw.
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult1);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult2);
                m_ObjPD2Helper.AddTestResult(valTestResult, valTestResult3);

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Results not yet added are dropped, and
                // the caller still adds the container.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return;
        }


    }
}
