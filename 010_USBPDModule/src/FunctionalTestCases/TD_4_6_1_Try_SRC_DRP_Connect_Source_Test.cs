/*
 * Checks a dual-role port's Try.SRC behaviour in test 4.6.1 and runs only when the port is a DRP
 * and the VIF sets TYPE_C_IMPLEMENTS_TRY_SRC to YES. Validate first queues an ordered list of
 * CC-line state transitions with time windows, plus PD Controller and Discover Identity checks,
 * and hands the list to VerifyTestCase. After that call it reads the messages matched for
 * particular entries. It uses them to measure the current drawn before Source_Capabilities, or the
 * non-PD current when USB_PD_SUPPORT is not YES, and the VBUS level across the Try.SRC retry. The
 * extra results are appended to the same list before UpdateTestResult merges everything into the
 * test result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using System.Windows.Forms;
using AppFrameWork;
using System.Collections.Generic;
using DevComponents.DotNetBar;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// 4.6.1 Try.SRC - Change to Source Power Role
    /// </summary>
    class TD_4_6_1_Try_SRC_DRP_Connect_Source_Test : FunctionalTests
    {
        /// <summary>
        /// Enables data-line and data-cease validation, marks the host as the known-good device,
        /// and turns off automated enumeration. It also asks for a sampling ratio of 50, so the CC
        /// and VBUS streams are captured more densely than the 500 used by the 4.8.1 test.
        /// </summary>
        public TD_4_6_1_Try_SRC_DRP_Connect_Source_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) :
            base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            bEnDataLinesValidation = true;
            bEnDataLineCease_Validation = true;
            bIsKGDHost = true;
            bIsDataEnumerationAutomated = false;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50, false);
        }

        /// <summary>
        /// Returns true only after base.Configure runs, which needs a DRP state machine and a
        /// successful VIF read of TYPE_C_IMPLEMENTS_TRY_SRC equal to YES. In every other case it
        /// returns false. Any other Try.SRC value gives Error with the VIF error text when no VIF
        /// is loaded, and NA with a reason otherwise. A non-DRP port gives NA, and a failed VIF
        /// read returns false without changing the result here.
        /// </summary>
        public override bool Configure()
        {
            bool bRetFlag = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                {
                    // The nullable status holds the VIF value for Try.SRC. The following call
                    // reports whether that value could be read, and it is given the result object
                    // so it can record its own outcome.
                    SelvaDex.Status? objTrySRC_State = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);
                    bool bRetVal = ModuleHelper.TryGetVIFElementStatus_New(objTrySRC_State, ObjTestCaseDetails.TestResultObject, 
                        USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_TRY_SRC);

                    if (bRetVal)
                    {
                        if (objTrySRC_State == SelvaDex.Status.YES)
                        {
                            base.Configure();
                        }
                        else
                        {
                            bRetFlag = false;
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc, -1, false);
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Na);
                                if (objTrySRC_State != SelvaDex.Status.YES)
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_IMPLEMENTS_TRY_SRC is not set to YES", -1, false);
                            }
                        }
                    }
                    else
                        bRetFlag = false;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Na);
                    if(ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not DRP", -1, false);
                    bRetFlag = false;
                }
            }
            catch (Exception)
            {
                bRetFlag = false;
                throw;
            }
            return bRetFlag;
        }

        /// <summary>
        /// Any exception is logged and swallowed, so the caller always gets TestResultObject,
        /// possibly with only part of the steps merged.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            List<ValidationParameters> ObjValParam = new List<ValidationParameters>();
            try
            {
                //Step - 1
                ProtocolParameters ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_DISABLED, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_SRC);
                // Every protocol entry is added in test-step order, because later lookups depend
                // on positions in this list and on FindLast returning the latest matching
                // transition.
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 1", 1));

                //Step - 4
                double minThreshold = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;
                // The product of the two spec limits is the upper time bound and 0 is the lower
                // bound for leaving Unattached.SRC for the wait state.
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_SRC, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_WAIT_SRC, 0, minThreshold);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 4", 3));

                // Step - 5
                double dMinWaitTime = PDSpecLimits.tCCDebounce_Min;
                // The window runs from the minimum CC debounce to the maximum debounce plus the
                // maximum VBUS turn-on time.
                double dMaxWaitTime = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_WAIT_SRC, MsgTypeSec.FSM_SRC_SOURCE_ON,
                    dMinWaitTime, dMaxWaitTime);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 5", 4));

                // Step - 7
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_SOURCE_ON, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_SRC);
                // This is the transition out of source-on back to Unattached.SRC. Its index, taken
                // just below, is used after verification as the start point for the VBUS window.
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 7", 5));

                // Step - 8
                int nStateMachineValidationId = ObjValParam.Count - 1;
                // According to 4.6.1 testcase tTryTimeOut = Min 75ms Max 150ms.
                // These requirements are according to Tester. For DUTs it is Min 75 and Max 155
                double dMinTryTimeOut = PDSpecLimits.tTryTimeout_Min;
                // The Try timeout bounds time how long the port may stay in Unattached.SRC before
                // it moves to the wait state again. That is the second pass through the same
                // transition as Step 4.
                double dMaxTryTimeOut = PDSpecLimits.tTryTimeout_Max;
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_SRC, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_WAIT_SRC,
                  dMinTryTimeOut, dMaxTryTimeOut);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 8", 8));
                // This is the index of the Step 8 entry. Its pass result gates the VBUS check
                // after verification, and its matched message supplies the end of that check's
                // window.
                int nTryTimeOutId = ObjValParam.Count - 1;

                // Step - 9
                dMinWaitTime = PDSpecLimits.tCCDebounce_Max;
                // Unlike Step 5, the lower bound here is the maximum debounce, so the second
                // attach must not complete early.
                dMaxWaitTime = PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max;
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_DRP_UNATTACHED_WAIT_SRC, MsgTypeSec.FSM_SRC_SOURCE_ON,
                    dMinWaitTime, dMaxWaitTime);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 9", 10));

                // Step - 10B
                int nSourceRDID = 0;
                // The PD Controller check and the Discover Identity check produce finished
                // PDTestResult objects, so they are added as result-only entries rather than as
                // protocol transitions.
                TestCaseHelper.PDTestResult ObjPDResult_PDC = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.DFP, ref nSourceRDID);
                ObjValParam.Add(new ValidationParameters(ObjPDResult_PDC, "Step - 10B", 11));
                // Step - 11
                //Vendor ID
                TestCaseHelper.PDTestResult ObjPDResult = ObjFuncHelper.Validate_VDM_DiscoverID(0);
                ObjValParam.Add(new ValidationParameters(ObjPDResult, "Step - 11", 12));

                // Step - 13
                ObjPPCurValidation = new ProtocolParameters(MsgType.CLINE_STATUS, MsgTypeSec.FSM_SRC_SOURCE_ON, MsgTypeSec.FSM_DISABLED);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 13", 13));

                //Step - 14
                ObjPPCurValidation = new ProtocolParameters(MsgType.VBUS_STATUS, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED, 0, PDSpecLimits.tVBUSOFF_Max);
                // This is the only entry built on VBUS status rather than a CC-line transition.
                // Its upper bound is the maximum VBUS-off time, and it passes false where every
                // transition entry passes true.
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), false, "Step - 14", 14));

                // Everything below reads the validatedMsg and objTestResult fields of entries
                // already in the list, so this call must come first. Entries added afterwards are
                // only merged by UpdateTestResult at the end.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, ObjValParam, false, 0, 0);

                TestCaseHelper.PDTestResult ObjResult = new TestCaseHelper.PDTestResult("PUT sinks current according to CVS advertisement", "");
                // Both entries are found by FindLast on their transitions. The wait-to-source-on
                // match is therefore the Step 9 entry rather than Step 5, and the
                // source-on-to-disabled match is the Step 13 entry.
                ValidationParameters objStep8 = ObjValParam.FindLast(x => x.m_ProtocolParam != null && x.m_ProtocolParam.m_FSMPrevious==MsgTypeSec.FSM_SRC_DRP_UNATTACHED_WAIT_SRC && x.m_ProtocolParam.m_FSMPresent==MsgTypeSec.FSM_SRC_SOURCE_ON);
                ValidationParameters objStep12 = ObjValParam.FindLast(x => x.m_ProtocolParam != null && x.m_ProtocolParam.m_FSMPrevious == MsgTypeSec.FSM_SRC_SOURCE_ON && x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.FSM_DISABLED);

                // This stays false unless a current check actually completes. A false value at the
                // end turns the current result into Error with the incomplete-test description.
                bool bIncompleteTest = false;
                // Both transitions must have matched a message, because their times bound the
                // message window and the current measurement.
                if (objStep8.validatedMsg != null && objStep12.validatedMsg != null)
                {
                    SelvaDex.Status? objConTypeC_State = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_SUPPORT);
                    bool bRetVal = ModuleHelper.TryGetVIFElementStatus_New(objConTypeC_State, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.USB_PD_SUPPORT);

                    if (bRetVal)
                    {
                        if (objConTypeC_State == SelvaDex.Status.YES)
                        {
                            // Only port-A PD messages that start at or after the Step 9 transition
                            // and stop by the Step 13 transition are considered.
                            List<PDMessage> ObjMsgList = ObjCommonConfi.m_StrmSrv.TotalPDMessages_PortA.FindAll(x =>
                            x.dStartTime >= objStep8.validatedMsg.dStartTime && x.dStopTime <= objStep12.validatedMsg.dStopTime);
                            ValidateMsgSeq ObjValidateMsgSeq = new ValidateMsgSeq(MsgType.SOURCECAPABILITIES);
                            PDMessage msgSourcecap = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjMsgList, ObjValidateMsgSeq);
                            int currIndex = 0;

                            if (msgSourcecap != null)
                            {
                                // The response to Source_Capabilities is searched in the full
                                // port-A list starting one past the capabilities' global index.
                                // currIndex is returned as the place from which the Accept search
                                // continues.
                                PDMessage objRequest = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(ObjCommonConfi.m_StrmSrv.TotalPDMessages_PortA, msgSourcecap.ActualGlobalIndex + 1, ObjValidateMsgSeq, out currIndex);
                                if (objRequest != null)
                                {
                                    if (objRequest.msgType == MsgType.REQUEST)
                                    {
                                        PDOElement ObjPDOElement = null;
                                        // Continues only when the Request carries at least one
                                        // data object.
                                        if (!(objRequest.PdoList.Count < 1))
                                        {
                                            ObjPDOElement = objRequest.PdoList[0].GetPDOElement(PDOEnum.REQUEST_OBJECT_POS, "");

                                            // The requested object position must not exceed the
                                            // number of advertised PDOs. For example, position 2
                                            // against 3 PDOs continues and gives the zero-based
                                            // index 1, while position 4 stops without completing
                                            // the check.
                                            if (!(msgSourcecap.PdoList.Count < ObjPDOElement.ParamValue))
                                            {
                                                bIncompleteTest = true;
                                                int iPdoReqPosIndex = (int)ObjPDOElement.ParamValue - 1;
                                                double iCurrentRequest = msgSourcecap.PdoList[0].GetPDOElement(PDOEnum.MAXIMUM_CURRENT, "").ParamValue * 10;
                                                ValidateMsgSeq objValidateMsgSeqM = new ValidateMsgSeq(MsgType.ACCEPT);
                                                PDMessage msgAccept = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjMsgList, objValidateMsgSeqM, currIndex);
                                                double StartTimeActual = objStep8.validatedMsg.dStartTime;
                                                if (msgAccept != null)
                                                {
                                                    if (msgAccept.msgType == MsgType.ACCEPT)
                                                    {
                                                        StartTimeActual = msgAccept.dStartTime;
                                                    }
                                                }
                                                // The last GOTOMIN or Soft_Reset before
                                                // Source_Capabilities chooses the allowed current.
                                                // The default is 0.9 A, and it becomes 1.5 A or 3.0
                                                // A for the two fault-specific GOTOMIN kinds.
                                                PDMessage ObjMsgListTemp = ObjMsgList.FindLast(x => (x.msgType == MsgType.GOTOMIN || x.msgType == MsgType.SOFT_RESET) && x.ActualGlobalIndex < msgSourcecap.ActualGlobalIndex);
                                                double dExpCur = 0.9;
                                                if (ObjMsgListTemp != null)
                                                {
                                                    if (ObjMsgListTemp.msgTypeSec == MsgTypeSec.FAULT_4B_GOTOMIN)
                                                    {
                                                        dExpCur = 1.5; // Max_Power_PDO_A = 1.5A or 0.9A
                                                    }
                                                    else if (ObjMsgListTemp.msgTypeSec == MsgTypeSec.FAULT_4C_CABLE_GOTOMIN)
                                                    {
                                                        dExpCur = 3.00; // Max_Power_PDO_B = 3A or 1.5A
                                                    }
                                                }
                                                // Five percent of the expected current is passed as
                                                // the offset, for example 0.045 for 0.9 A.
                                                dExpCur = ModuleHelper.Get_Value_With_Offset(dExpCur, 0.05 * dExpCur);

                                                // The averaging window runs from the end of the Step
                                                // 9 transition to the start of Source_Capabilities.
                                                // For example, a stop at 2.10 s and a start at 2.35
                                                // s gives a 0.25 s window on LSADC_32.
                                                double dDurVBUSSafe0V_90_to_SrconOnMsg = msgSourcecap.dStartTime - objStep8.validatedMsg.dStopTime;
                                                double dCurrentTimeMeasuredVal = 0;

                                                double dVBusLastdMSReadVal = 0;
                                                double dVBUSValActual = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_32, objStep8.validatedMsg.dStopTime, dDurVBUSSafe0V_90_to_SrconOnMsg, out dCurrentTimeMeasuredVal, out dVBusLastdMSReadVal);
                                                // Only an average strictly above the limit fails, so
                                                // a value equal to the limit passes.
                                                if (dVBUSValActual > dExpCur)
                                                {
                                                    ObjResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                    ObjResult.UpdateTestDesc(String.Format("Expected current: Min = 0A and Max ={0}A .Obtained current = {1}A", dExpCur, dVBUSValActual.ToString("#0.###")), -1, false);
                                                }
                                                else
                                                {
                                                    ObjResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            TestCaseHelper.PDTestResult ObjPDTstResult = new TestCaseHelper.PDTestResult("", "");
                            // When the VIF says the port does not support USB PD, the non-PD
                            // current check runs over the whole port-A CC-line message list. Its
                            // return value decides whether its result and description are copied.
                            bIncompleteTest = ObjFuncHelper.Validate_Non_PD_UUT_VBUS_Cur(0,
                             ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count, ObjPDTstResult);

                            if (bIncompleteTest)
                            {
                                ObjResult.UpdateTestDesc(ObjPDTstResult.TestDesc);
                                ObjResult.UpdateTestResult(ObjPDTstResult.TestResult);
                            }
                        }
                    }
                }
                if (!bIncompleteTest)
                {
                    ObjResult.UpdateTestResult(AppFrameWork.TestResult.Error);
                    ObjResult.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                }
                // The current check is appended as Step-10A after verification, whatever its
                // outcome, including the Error set for an incomplete check.
                ObjValParam.Add(new ValidationParameters(ObjResult, "Step-10A", 10));

                // Update Test Result
                if (ObjValParam[nTryTimeOutId].objTestResult.TestResult == TestResult.Pass)
                {
                    if (ObjValParam[nStateMachineValidationId].validatedMsg != null)
                    {
                        TestCaseHelper.PDTestResult ObjVbusOffResult = new TestCaseHelper.PDTestResult("Vbus does not reach vsafe0V untill max tVbusOFF", "");
                        PDMessage ObjStep12Precond = ObjValParam[nStateMachineValidationId].validatedMsg;
                        double dPowerSnkToDefaultPrecondStartTime = ObjStep12Precond.dStartTime;
                        // The window starts at the Step 7 transition and ends at the Step 8
                        // transition. Anything over 0.65 s is cut to 0.64 s, so for example 0.70 s
                        // becomes 0.64 s while 0.60 s is kept.
                        double dPwrIsOffToVsafe0VStart = ObjValParam[nTryTimeOutId].validatedMsg.dStartTime - dPowerSnkToDefaultPrecondStartTime;
                        //Check for max tVbusOff - 650ms. Limit the window size to 640
                        if (dPwrIsOffToVsafe0VStart > 0.65)
                            dPwrIsOffToVsafe0VStart = 0.64;

                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug_Port,
                            String.Format("4.6.1 Time interval: {0}", dPwrIsOffToVsafe0VStart),
                            AppFrameWork.DebLogIdentifier.Module_Error);
                        double dCurrentTime;

                        double dVBusLastdMSReadValue;

                        double dRetVBUSVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.LSADC_Channel.LSADC_35,
                            dPowerSnkToDefaultPrecondStartTime, dPwrIsOffToVsafe0VStart, out dCurrentTime, out dVBusLastdMSReadValue);

                        // The dCurrentTime output of the averaging call is compared with
                        // vSafe0V_Max. A larger value gives Pass, and anything else gives Error
                        // whose text reports the averaged LSADC_35 value and the window start.
                        if (dCurrentTime > PDSpecLimits.vSafe0V_Max)
                        {
                            ObjVbusOffResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            ObjVbusOffResult.UpdateTestResult(AppFrameWork.TestResult.Error);
                            ObjVbusOffResult.UpdateTestDesc("Tester vbus voltage is not in expected range"
                                + "\nExpected range > 0.8V" + "\nObtained value " + dRetVBUSVal.ToString("#0.###") + "V");
                            ObjVbusOffResult.UpdateTestDesc("Start time : " + dPowerSnkToDefaultPrecondStartTime.ToString("#0.###")
                                + " and time interval is 650ms");
                        }
                        ObjValParam.Add(new ValidationParameters(ObjVbusOffResult, "Step-7", 6));
                    }
                }
                // Merges every entry into ObjTestResults, including the results added after
                // VerifyTestCase.
                ObjFuncHelper.UpdateTestResult(ObjTestResults, ObjValParam);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
