/*
 * Checks how a UFP unit under test answers a Data_Reset, working from the port A message and AMS
 * lists that the stream service has already captured. Validate goes through every test condition,
 * and ValidateFWConfig finds the Data_Reset AMS for each one and walks its elements. The VIF
 * support status read in PreConfigure picks the branch, so PreConfigure has to run before
 * Validate. When support is declared, the method expects Accept, its GoodCRC and
 * Data_Reset_Complete, then checks VCONN and CC termination, and finally checks the data role
 * against a later Get_Sink_Cap AMS. Each stage reports into one of three child results, and a
 * failed stage marks the later results Incomplete or NS instead of evaluating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.USB4
{ 
    /// <summary>
    ///  TEST_PD_USB4_DRST_1: Verify UFP/DRP UUT response for Data_Reset command
    /// </summary>
    class TEST_PD_USB4_DRST_1_Data_Reset_command_response_of_UFP_UUT_Back : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the VIF data loaded in PreConfigure and the USB4 checks; ValidateFWConfig reads
        /// its USB4_VIF_Status and calls its validators.
        /// </summary>
        private USB4_Helper uSB4_Helper;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_DRST_1_Data_Reset_command_response_of_UFP_UUT_Back(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                                                                     : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USB_4;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            // Receives the same tstrUtil and valHelper instances as the base constructor.
            uSB4_Helper = new USB4_Helper(tstrUtil,valHelper);
        }

        /// <summary>To be implemented in the child classes
        /// Creation of construction of checking steps for validation after USBPDC messages are sent.
        /// </summary>
        /// <returns>true /false</returns>        
        public override bool ConstructAfterPDCMessageGroup()
        {
            // This method adds no checking steps and always returns false, because its try block
            // is empty.
            bool bRet = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                // Called before the base preconfiguration, because the helper's USB4_VIF_Status
                // later decides which branch ValidateFWConfig takes.
                uSB4_Helper.ReadVIFData();
                // The sampling ratio below is set whether or not this returns true; only this
                // value decides the method's result.
                retVal = base.PreConfigure();
                //To update the Sampling Ratio to 50%   by saying getset=false and #sinkcapmessages=100
                m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50, false, 100);
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // If SetSamplingRatio throws after base.PreConfigure returned true, the method still
            // returns true.
            return retVal;
        }

        //configure
        public override bool Configure()
        {
            // This only delegates to the base; an exception is logged and reported as false.
            bool bRet = false;
            try
            {
                // initialize the tester side controller, till it is ready to take input commands. 
                bRet = base.Configure();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }


        /// <summary>To be implemented in the child classes
        /// this is the main callback function to validate the test cases.
        /// </summary>
        /// <returns>PDTestResult</returns>

        public override PDTestResult Validate()
        {
            // Parent result that collects one child result per test condition; it is returned even
            // if an exception ends the loop early.
            PDTestResult ValTestResult = new PDTestResult("Verify UFP UUT response for Data_Reset command", "");
            try
            {
                base.Validate();
                // The loop below indexes this dictionary by position from 0 to Count-1, so its
                // keys must be exactly those integers. A missing key throws KeyNotFoundException,
                // which the catch logs, and no further conditions are validated.
                Dictionary<int, PDModeDetails> dictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                //Iterate through all the test conditions added
                for (int TestCondition = 0; TestCondition < dictPDModeIndex.Count; TestCondition++)
                {
                    // Each condition gets its own child result named after the condition;
                    // ValidateFWConfig fills it before it is attached to the parent.
                    PDTestResult valTestResultPD3 = new PDTestResult("PD3 Mode", "");
                    valTestResultPD3.TestName = dictPDModeIndex[TestCondition].TestConditionName;
                    ValidateFWConfig(valTestResultPD3, TestCondition);
                    ValTestResult.AddTest(valTestResultPD3);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ValTestResult;
        }


        ///<summary>
        ///  TEST_PD_USB4_DRST_1: Verify UFP/DRP UUT response for Data_Reset command
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="testCondition"></param>
        public void ValidateFWConfig(PDTestResult valTestResult,int testCondition)
        {
            try
            {
                // Both lists hold the whole port A capture. The two calls below find this
                // condition's start and stop AMS indices and its assertion packet indices within
                // them, and all six values are bundled for the helper calls that follow.
                List<AtomicMessageSequence> iSPAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
               

                int stAMS = -1;
                int spAMS = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out stAMS, out spAMS, iSPAmsList);

                int assertionStPktInd, assertionSpPktInd;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out assertionStPktInd, out assertionSpPktInd, msgList);

                CurrentIterationDetails curentIterationDetail = new CurrentIterationDetails(
                 msgList,
                 assertionStPktInd,
                 assertionSpPktInd,
                 iSPAmsList,
                 stAMS,
                 spAMS);

                // One result per check ID of this test: #1 for the Data_Reset exchange, #4 for CC
                // termination and VCONN, #5 for the data role. All three are attached to
                // valTestResult at the end, whichever branch runs.
                PDTestResult DataResetresponseTestResult = new PDTestResult(string.Format("{0} command response check", MsgType.Data_Reset), "TEST.PD.USB4.DRST.1#1");
                PDTestResult CCLineTerminationTestResult = new PDTestResult("CC termination and VCONN present check", "TEST.PD.USB4.DRST.1#4");
                PDTestResult DataRoleTestResult = new PDTestResult("Data role check", "TEST.PD.USB4.DRST.1#5");

                NorveVo.AMS_validation.ComValIgnMod ignoreComVal;
                ignoreComVal = new NorveVo.AMS_validation.ComValIgnMod(
                    dataObjIndex: -1,
                    comValueAvailable: true,
                    comValuetype: CommonValTypeEn.PpsData_T_HwOcpFixedOp,
                    setIgnAllOnMsOut: false,
                    m_pdo_instance_to_Ignore: null,
                    ignoreMsgAttributesInSeg: false,
                    amsname: NorveVo.AMS_validation.AMSName.VDM_DiscoverID,
                    msgtype: MsgType.Vendor_Defined_Message,
                    vdmCmd: VDM_CMD.DiscoverIdentity,
                    vdmCmdTyp: VDM_CMD_Type.ACK
                    );
                // Registers an ignore entry for the PpsData_T_HwOcpFixedOp common check on
                // Discover Identity ACK VDMs of the VDM_DiscoverID AMS; each call adds another
                // entry to the shared IgnoreList.
                m_ObjPD2Helper.IgnoreList.Add(ignoreComVal);

                //The first Data_Reset command can be initiated by the UUT or TESTER. 
                //So AMS should be at index 1 and can be initiated either SOP TESTER or SOP UUT.
                int AMSIndexToValidate = 1;

                // Filled by FindAMSForCheckID below; the UUT value is later passed to the CC
                // termination check.
                int currentAMSIndexForSop_Tester = 0;
                int currentAMSIndexForSop_UUT = 0;

                //Find the AMS corresponding to AMSIndexToValidate
                AtomicMessageSequence iterationAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndexToValidate, curentIterationDetail, out currentAMSIndexForSop_Tester, out currentAMSIndexForSop_UUT, AMSName.Data_Reset);

                // Null means no Data_Reset AMS was found for check ID 1. In that case only the
                // condition result is marked Incomplete, and the three child results are attached
                // without any update.
                if (iterationAMS != null)
                {
                    // Expected message for element 0. IsAMSElementPresentCheck compares the AMS
                    // element at the given position with it, writes into
                    // DataResetresponseTestResult and outputs the matched message.
                    ValidateMsgSeq validatemsgSeq = new ValidateMsgSeq(MsgType.Data_Reset, true);

                    PDMessage _Data_Reset;
                    //Confirm Atomic message for Data_Reset command from the tester
                    bool _Data_Resetvalidation = m_ObjPD2Helper.IsAMSElementPresentCheck(iterationAMS, 0, DataResetresponseTestResult, validatemsgSeq, out _Data_Reset);

                    // If the Data_Reset element is not confirmed, no further check runs and the CC
                    // and data role results are attached as created.
                    if (_Data_Resetvalidation)
                    {
                        // The VIF declares support, so element 1 has to be Accept, followed by its
                        // GoodCRC, and element 2 has to be Data_Reset_Complete.
                        if (uSB4_Helper.USB4_VIF_Status == Status.Yes)
                        {
                            validatemsgSeq = new ValidateMsgSeq(MsgType.Accept, false);

                            PDMessage Accept;
                            //Confirm Accept response from UUT
                            bool Acceptvalidation = m_ObjPD2Helper.IsAMSElementPresentCheck(iterationAMS, 1, DataResetresponseTestResult, validatemsgSeq, out Accept);

                            if (Acceptvalidation)
                            {
                                //Verify the GoodCRC response to the Accept message
                                bool CurrentGoodCRC = false;
                                int goodCrcIndex = -1;
                                PDMessage ackMessage = null;
                                // Searches the message list from the Accept's global index for the
                                // acknowledgement. The sequence continues only if the returned
                                // message is of type GoodCRC; otherwise CC termination and data
                                // role are marked NS.
                                ackMessage = PDStateMachine.VerifyGoodCRCresponse(curentIterationDetail.msgList, Accept.msgType, Accept.ActualGlobalIndex, false, out goodCrcIndex, out CurrentGoodCRC, false);

                                if (ackMessage != null && ackMessage.msgType == MsgType.GoodCRC)
                                {

                                    // Element 2 is expected to be Data_Reset_Complete, checked
                                    // with the same true flag as the Data_Reset at element 0.
                                    validatemsgSeq = new ValidateMsgSeq(MsgType.Data_Reset_Complete, true);

                                    PDMessage DataResetComplete;
                                    //Confirm Data_Reset_Complete in the AMS
                                    bool DataResetCmp = m_ObjPD2Helper.IsAMSElementPresentCheck(iterationAMS, 2, DataResetresponseTestResult, validatemsgSeq, out DataResetComplete);

                                    if (DataResetCmp)
                                    {
                                        // Besides validating Data_Reset_Complete, this replaces
                                        // ackMessage with the message the helper returns. That
                                        // message is the time reference for both the CC
                                        // termination check and the VCONN measurement window
                                        // below.
                                        bool _Data_ResetCompletevalidation = uSB4_Helper.ValidateDataResetCompleteCommand(curentIterationDetail.msgList, DataResetComplete, CCLineTerminationTestResult, AMSIndexToValidate, out ackMessage);
                                        //USB-PD4 7.1.5 i)	Confirm the connector VCONN remains at least vRaReconnect after vConnRemoved
                                        if (_Data_ResetCompletevalidation)
                                        {
                                            bool CCTerminationIsInRange = false;
                                            double vVConnMesaVal = 0;
                                            bool CCLineTerminationStatus = uSB4_Helper.ValidateCCLineTermination(curentIterationDetail.msgList, ackMessage, currentAMSIndexForSop_UUT, CCLineTerminationTestResult);
                                            // In range means the averaged reading lies between 0 V
                                            // and vRaReconnect_V plus 0.2 V, as computed in
                                            // ValidateUFPVconnVoltage.
                                            CCTerminationIsInRange = ValidateUFPVconnVoltage(ackMessage, CCLineTerminationTestResult, ref vVConnMesaVal);

                                            //USB-PD4 7.1.5 k) Data role swap to the UFP with the relationship of the ports remaining the same(the UFP that sent the Data_Reset is still the UFP)
                                            if (CCTerminationIsInRange && !CCLineTerminationStatus)
                                            {
                                                // The data role step runs only when the voltage was
                                                // in range and ValidateCCLineTermination returned
                                                // false. It then looks up check ID 5, with both SOP
                                                // indices reset before FindAMSForCheckID fills them
                                                // again.
                                                AMSIndexToValidate = 5;
                                                currentAMSIndexForSop_Tester = 0;
                                                currentAMSIndexForSop_UUT = 0;
                                                //Find the AMS corresponding to AMSIndexToValidate
                                                iterationAMS = m_ObjPD2Helper.FindAMSForCheckID(DataRoleTestResult, AMSIndexToValidate, curentIterationDetail, out currentAMSIndexForSop_Tester, out currentAMSIndexForSop_UUT, AMSName.Data_Reset);
                                                if (iterationAMS != null)
                                                {
                                                    // ObtainedPDMsgIndex maps the first AMS element back
                                                    // into the total message list; a negative value is
                                                    // treated as no match and reported as Incomplete.
                                                    int expectedIndex = iterationAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                    if (expectedIndex >= 0)
                                                    {
                                                        var msgDataReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(expectedIndex);
                                                        // The Get_Sink_Cap is the anchor from which
                                                        // ValidateDataRole checks the role against
                                                        // PD_PORT_Type.DFP; any other message type at that
                                                        // index marks the data role Incomplete.
                                                        if (msgDataReset != null && msgDataReset.msgType == MsgType.Get_Sink_Cap)                                                   
                                                        {
                                                            //Confirm the data role after the Data_Reset
                                                            bool DataRole = uSB4_Helper.ValidateDataRole(curentIterationDetail.msgList, msgDataReset, DataRoleTestResult, PD_PORT_Type.DFP);
                                                        }
                                                        else
                                                        {
                                                            DataRoleTestResult.UpdateTestDesc($"Check the AMS index,check ID {AMSIndexToValidate} and confirm the failure", -1);
                                                            DataRoleTestResult.UpdateTestResult(TestResult.Incomplete);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        DataRoleTestResult.UpdateTestDesc($"Check the AMS index,check ID {AMSIndexToValidate} and confirm the failure", -1);
                                                        DataRoleTestResult.UpdateTestResult(TestResult.Incomplete);
                                                    }
                                                }                                            
                                                else
                                                {
                                                    DataRoleTestResult.UpdateTestDesc($"Check the AMS index,check ID {AMSIndexToValidate} and confirm the failure", -1);
                                                    DataRoleTestResult.UpdateTestResult(TestResult.Incomplete);
                                                }
                                            }
                                            else
                                            {
                                                // The voltage was out of range, or the CC
                                                // termination check returned true, so the data role
                                                // is not evaluated.
                                                DataRoleTestResult.UpdateTestResult(TestResult.NS);
                                            }
                                        }
                                        else
                                        {
                                            // Data_Reset_Complete failed the helper's validation,
                                            // so the data role is not evaluated.
                                            DataRoleTestResult.UpdateTestResult(TestResult.NS);
                                        }
                                    }
                                    else
                                    {
                                        // No Data_Reset_Complete at element 2. AMSIndexToValidate
                                        // is still 1 at this point, so the description names check
                                        // ID 1.
                                        CCLineTerminationTestResult.UpdateTestDesc($"Check the AMS index,check ID {AMSIndexToValidate} and confirm the failure", -1);
                                        CCLineTerminationTestResult.UpdateTestResult(TestResult.NS);
                                        DataRoleTestResult.UpdateTestResult(TestResult.NS);
                                    }
                                }
                                else
                                {
                                    // No GoodCRC followed the Accept, so neither of the later
                                    // checks is evaluated.
                                    CCLineTerminationTestResult.UpdateTestResult(TestResult.NS);
                                    DataRoleTestResult.UpdateTestResult(TestResult.NS);
                                }
                            }
                            else
                            {
                                // Accept is missing, so CC termination and data role take whatever
                                // result the Data_Reset check ended with.
                                CCLineTerminationTestResult.UpdateTestResult(DataResetresponseTestResult.TestResult);
                                DataRoleTestResult.UpdateTestResult(DataResetresponseTestResult.TestResult);
                            }
                        }
                        else if (uSB4_Helper.USB4_VIF_Status == Status.No)
                        {
                            //Data_Reset is not supported as per the VIF, the UUT response is checked but not required
                            validatemsgSeq = new ValidateMsgSeq(MsgType.Not_Supported, false);
                            PDMessage Alert;
                            // The Not_Supported check at element 1 only updates the Data_Reset
                            // result. CC termination and data role pass outright, without any
                            // measurement.
                            bool _Not_Supportedvalidation = m_ObjPD2Helper.IsAMSElementPresentCheck(iterationAMS, 1, DataResetresponseTestResult, validatemsgSeq, out Alert);

                            CCLineTerminationTestResult.UpdateTestResult(TestResult.Pass);
                            DataRoleTestResult.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            // Any VIF status other than Yes or No fails both dependent checks.
                            CCLineTerminationTestResult.UpdateTestResult(TestResult.Fail);
                            DataRoleTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
                else
                {
                    // Condition-level Incomplete; the child results are still attached below in
                    // the state they were created in.
                    valTestResult.UpdateTestResult(TestResult.Incomplete);
                    valTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0}", MsgType.Data_Reset));
                }

                // Attached in check ID order #1, #4, #5 regardless of which branch ran.
                m_ObjPD2Helper.AddTestResult(valTestResult, DataResetresponseTestResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, CCLineTerminationTestResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, DataRoleTestResult);
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
           
        }

        /// <summary>
        /// Reads the VCONN voltage on the active CC line after the given message and checks that it stays below vRaReconnect
        /// </summary>
        /// <param name="goodCRC"></param>
        /// <param name="valTestResult"></param>
        private bool ValidateUFPVconnVoltage(PDMessage goodCRC, PDTestResult valTestResult, ref double voltageValue)
        {
            bool retVal = false;
            try
            {
                // Converts the millisecond limit to seconds for the averaging window; a limit of 4
                // ms, for example, would give 0.004 s.
                double sMesvdrrVconISH = PDSpecLimits.tVconnReapplied_Max_ms / 1000.0;
                int CCLineActive = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                if (CCLineActive == 1)
                {
                    voltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(4, goodCRC.dStartTime, sMesvdrrVconISH, true);
                    valTestResult.UpdateTestDesc($"Vconn voltage at {LSADC_Channel.Channel_4} is {voltageValue}v. PD message index {goodCRC.ActualGlobalIndex} ", -1);
                }
                else if (CCLineActive == 2)
                {
                    voltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(5, goodCRC.dStartTime, sMesvdrrVconISH, true);
                    valTestResult.UpdateTestDesc($"Vconn voltage at {LSADC_Channel.Channel_5} is {voltageValue}v. PD message index {goodCRC.ActualGlobalIndex} ", -1);
                }
                else
                {
                    // Logs the method name followed by the unexpected CC line value.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + CCLineActive, DebLogIdentifier.PDHardware);
                }

               //For just checking the Vconn is terminated or not
               if (voltageValue >= 0 && voltageValue <= (PDSpecLimits.vRaReconnect_V+0.2))
               {
                    // The pass window is 0 V to vRaReconnect_V + 0.2 V inclusive. For example, if
                    // vRaReconnect_V were 0.8, a reading of 0.95 V would pass and 1.05 V would
                    // fail.
                    retVal = true;
                    valTestResult.UpdateTestResult(TestResult.Pass);
                }
               else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns false on an out-of-range reading or an exception; the caller combines it
            // with the CC termination result.
            return retVal;
        }
       
    }
}
