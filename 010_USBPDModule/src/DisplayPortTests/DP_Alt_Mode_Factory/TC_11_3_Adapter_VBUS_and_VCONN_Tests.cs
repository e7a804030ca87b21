/*
 * Checks that a DisplayPort adapter under test copes with changed VBUS and VCONN supplies by
 * measuring voltage and power around specific group command messages. PreConfigure lets the test
 * run only for adapter-type devices whose static ATTACH setting is SUCCESS, and marks it Untested
 * otherwise. Configure simply defers to the base class. Validate loops over the supported PD mode
 * iterations, finds each one's AMS and message index bounds, and runs an initial tester check.
 * When that check passes, it validates three group commands (check IDs 1 to 3), each against its
 * own expected VBUS and VCONN voltages and a power limit, and nests all results under one per-mode
 * result.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using static System.Net.Mime.MediaTypeNames;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_11_3_Adapter_VBUS_and_VCONN_Tests : DPAltModeTestCases
    {
        public TC_11_3_Adapter_VBUS_and_VCONN_Tests(TestCaseDetails objTestCaseDetails, USBPD_Rev2.USBPDConfigHelper objConfigHelper, USBPD_Rev2.PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// PreConfigure function handles initial setting before configuring AMSs.
        /// </summary>
        public override bool PreConfigure()
        {
            // Stays false unless both gates pass and base.PreConfigure runs; an exception is
            // logged and false is returned.
            bool result = false;
            try
            {
                // A null lookup of the ATTACH element is coalesced to FAILURE, so a missing VIF
                // value makes the test not applicable instead of throwing.
                Status m_usbPD_C2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ATTACH) ?? Status.FAILURE;
                // Only Adapter and DRPAdapter devices proceed; every other device type is reported
                // as Untested with its declared name.
                if (ModuleHelper.DUTType == USBPDDeviceType.Adapter || ModuleHelper.DUTType == USBPDDeviceType.DRPAdapter)
                {
                    if (m_usbPD_C2 == Status.SUCCESS)
                    {
                        result = base.PreConfigure();
                    }
                    else
                    {
                        // Untested rather than Failed, so a configuration that does not support
                        // the test is reported as not applicable.
                        ObjTestResults.UpdateTestResult(TestResult.Untested);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for when {USB_PD_Module_C2_Enums.ATTACH.DeclaredName()} set to {m_usbPD_C2.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Untested);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable when USB PD Device set to {ModuleHelper.DUTType.DeclaredName()}");
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return result;
        }

        /// <summary>
        /// This function handles the Configuration for Tests i.e. building AMS
        /// </summary>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                // Any exception from the base configuration is logged, and false is returned.
                result = base.Configure();
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return result;
        }

        /// <summary>
        /// This function handles validation of test case
        /// </summary>
        public override PDTestResult Validate()
        {
            // Top-level result named after this class; each mode iteration appends one child
            // result to it.
            PDTestResult valAdapterVoltage = new PDTestResult(this.GetType().Name, string.Empty);
            try
            {
                base.Validate();
                var dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop counter is passed as an iteration index to the index lookups below; the
                // dictionary's keys themselves are never read.
                for (int iterator = 0; iterator < dictPDModeIndex.Count; iterator++)
                {
                    // These five results are created fresh on every iteration, so outcomes from
                    // one mode never leak into the next.
                    PDTestResult PDMode_Valid = new PDTestResult("PD3 Mode", string.Empty);

                    PDTestResult psuGoodTestResult = new PDTestResult("Check Adapter properly functions with VBUS and VCONN set to 5V", string.Empty);

                    PDTestResult valAdapterTestResultVbus = new PDTestResult("Check Adapter adjusted VCONN to 2.7V and VBUS to 4.75V", string.Empty);

                    PDTestResult valAdapterTestResultVconn = new PDTestResult("Check Adapter adjusted VCONN to 5.5V and VBUS to 5.5V", string.Empty);

                    PDTestResult valAdapterTestResultPower = new PDTestResult("Check Adapter adjusted VCONN to 2.0V and VBUS to 5.0V", string.Empty);
                    // The AMS and message lists for port A are fetched on each pass and bounded
                    // per iteration by the index lookups that follow.
                    List<AtomicMessageSequence> ListAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> ListMsgs = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Start with -1 so the values are defined before GetAMSStSpInd assigns them
                    // through its out parameters.
                    int iStAMS_indx = -1; int iSpAMS_Indx = -1;
                    int AssertCount = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iterator, out iStAMS_indx, out iSpAMS_Indx, ListAMS);

                    // also get for the Assertions ..
                    int iAsStMsgIndx; int iAssertSpMsgIndx;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iterator, out iAsStMsgIndx, out iAssertSpMsgIndx, ListMsgs);
                    // Later steps read the message bounds (iStMsgList/iSpMsgList) and the AMS
                    // bounds (iStAmsList/iSPAmsList) from this object.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(ListMsgs, iAsStMsgIndx, iAssertSpMsgIndx, ListAMS, iStAMS_indx, iSpAMS_Indx);

                    AtomicMessageSequence objFailedAmsFromList;
                    // If this initial check fails, the three group-command checks are skipped. All
                    // four results are still added below, so the skipped ones keep their initial
                    // state.
                    bool valPSUGoodStatus = ObjValHelp.Initial_Tester_PDC_Check(psuGoodTestResult, AssertCount, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out objFailedAmsFromList);
                    if (valPSUGoodStatus)
                    {
                        // checkID is matched against the msgID of a group command. The voltages
                        // array is ordered {VBUS, VCONN}, and the last argument is a power limit
                        // in watts applied separately to VBUS and to VCONN. For check 1, VBUS is
                        // compared with 4.75 V, VCONN with 2.7 V, and each power reading must be
                        // at most 1.5 W.
                        int checkID = 1;
                        ProcessCheckIDValidation(objCurrentIterationDetail, valAdapterTestResultVbus, checkID, new double[] { 4.75, 2.7 }, 1.5);

                        checkID = 2;
                        ProcessCheckIDValidation(objCurrentIterationDetail, valAdapterTestResultVconn, checkID, new double[] { 5.5, 5.5 }, 1.5);

                        checkID = 3;
                        // Check 3 uses a much tighter limit: each of VBUS and VCONN power must be
                        // between 0 and 0.07 W inclusive.
                        ProcessCheckIDValidation(objCurrentIterationDetail, valAdapterTestResultPower, checkID, new double[] { 5.0, 2.0 }, 0.07);
                    }

                    // The results are added in a fixed order: initial check first, then checks 1,
                    // 2 and 3.
                    ObjValHelp.AddTestResult(PDMode_Valid, psuGoodTestResult);
                    ObjValHelp.AddTestResult(PDMode_Valid, valAdapterTestResultVbus);
                    ObjValHelp.AddTestResult(PDMode_Valid, valAdapterTestResultVconn);
                    ObjValHelp.AddTestResult(PDMode_Valid, valAdapterTestResultPower);
                    valAdapterVoltage.AddTest(PDMode_Valid);
                }
            }
            catch (Exception Ex)
            {
                // An exception stops the remaining mode iterations. Results already added to
                // valAdapterVoltage are still returned.
                LogExceptionIntoDebugLogger(Ex);
            }
            return valAdapterVoltage;
        }


        /// <summary>
        /// This function is to validate PDO VBUS/VCONN voltages for PD3.1 Adapter
        /// </summary>
        /// <param name="valTestResult">Result from validation</param>
        /// <param name="stPDMessage">Message object to validate</param>
        /// <param name="isVBUSVoltage">Validates VBUS or VCONN volatge</param>
        /// <param name="IntervalTime">Interval time</param>
        /// <param name="maxPDOVal">maximum pdo value</param>
        /// <returns>returns validation status</returns>
        public bool ValidatePDVBUSVCONNVoltage(PDTestResult valTestResult, PDMessage stPDMessage, bool isVBUSVoltage, double IntervalTime, double maxPDOVal = 5.0)
        {
            // Returns false if an exception occurs or the range check fails.
            bool result = false;
            try
            {
                double voltUsed = 0.0, volt = 0.0;
                double lowerLimit, upperLimit;
                // The window is always derived from maxPDOVal with the Vbus channel, and that same
                // window is used for the VCONN branch too.
                ObjValHelp.GetMinMaxLimitWithOffset(maxPDOVal, (int)LSADC_Channel.Vbus, out lowerLimit, out upperLimit);
                if (isVBUSVoltage)
                {
                    // Averages the VBUS channel over IntervalTime, starting at the group command's
                    // start time.
                    voltUsed = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus, stPDMessage.dStartTime, IntervalTime, true);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + $"VBUS voltage {voltUsed.ToString()} V");
                    // The absolute value is used, so a negative reading is judged by its
                    // magnitude.
                    volt = Math.Abs(voltUsed);
                    result = ObjValHelp.ValidateVoltageRange(valTestResult, volt, lowerLimit, upperLimit, LSADC_Channel.Vbus, stPDMessage);
                }
                else
                {
                    // A value of 1 selects CC1 and 2 selects CC2. Any other value leaves voltUsed
                    // at 0.0 and CCIndex at CC1, so the range check then tests 0 V.
                    int CCActiveLine = ObjValHelp.m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    LSADC_Channel CCIndex = LSADC_Channel.CC1;
                    if (CCActiveLine == 1)
                    {
                        voltUsed = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC1, stPDMessage.dStartTime, IntervalTime, true);
                    }
                    else if (CCActiveLine == 2)
                    {
                        voltUsed = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CC2, stPDMessage.dStartTime, IntervalTime, true);
                        CCIndex = LSADC_Channel.CC2;
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + CCActiveLine.ToString());
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + $"VCONN voltage {voltUsed.ToString()} V");
                    volt = Math.Abs(voltUsed);
                    result = ObjValHelp.ValidateVoltageRange(valTestResult, volt, lowerLimit, upperLimit, CCIndex, stPDMessage);
                }

            }
            catch (Exception CatchEx)
            {
                LogExceptionIntoDebugLogger(CatchEx);
            }
            return result;
        }



        /// <summary>
        /// This function handles getting the group command packets
        /// </summary>
        /// <param name="objCurrentIterationDetails">Current iteration messages and assertions group msgs list</param>
        /// <param name="checkID">Filter for command results</param>
        /// <returns>
        /// returns group command pdmessage
        /// </returns>
        private PDMessage GetGroupCmdPktForCheckID(CurrentIterationDetails objCurrentIterationDetails, int checkID)
        {
            // If an exception occurs, this empty message is returned rather than null, so the
            // caller's null check does not catch that case.
            PDMessage grpMsg = new PDMessage();
            List<PDMessage> objMsgs;
            try
            {
                // Keeps only the messages whose ActualGlobalIndex falls within the iteration's
                // bounds, both ends inclusive.
                objMsgs = objCurrentIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= objCurrentIterationDetails.iStMsgList &&
                            x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);
                // Find returns the first match, or null when none matches, which is how the caller
                // detects a missing command. A match must be a PD message whose secondary type is
                // the DisplayPort group command and whose msgID equals checkID.
                grpMsg = objMsgs.Find(x => x.msgType == MsgType.PD && (int)x.msgTypeSec == (int)PD_Rev3.DisplayPortSvdmMessageType.DisplayPort_GroupCmd
                                            && x.msgID == checkID);

            }
            catch (Exception CatchEx)
            {
                LogExceptionIntoDebugLogger(CatchEx);

            }
            return grpMsg;
        }


        /// <summary>
        /// This function handles validation of power consumpted by adapter
        /// </summary>
        /// <param name="powerConsTestResult">Result of validation</param>
        /// <param name="grpCmdCheckID">Group commanded pdmessage</param>
        /// <param name="isVbusPower">flags to validate VBUS Power</param>
        /// <param name="maxPwr">Max power to check against</param>
        /// <returns>
        /// returns validation status
        /// </returns>
        private bool ValidatePowerConsumedbyAdapter(PDTestResult powerConsTestResult, PDMessage grpCmdCheckID, bool isVbusPower, double maxPwr)
        {
            bool result = false;
            try
            {
                // Used only to label the description text.
                string txtCheckForPower = isVbusPower ? "VBUS" : "VCONN";
                double power = ObjValHelp.ValidatePDVBUSVCONNPowerPort1(grpCmdCheckID, isVbusPower, 1.0);
                // The pass range is 0 to maxPwr inclusive, so a negative reading fails. With
                // maxPwr 0.07, a reading of 0.05 W passes and 0.08 W fails.
                if (power >= 0 && power <= maxPwr)
                {
                    powerConsTestResult.UpdateTestResult(TestResult.Passed);
                    // Power is rounded to 5 decimal places for display only; the comparison above
                    // uses the unrounded value.
                    powerConsTestResult.UpdateTestDesc($"[{TestResult.Passed.DeclaredName()}] Power Consumed by Adapter {txtCheckForPower} Expected is <= {maxPwr}W."
                        + $" Obtained is {Math.Round(power, 5)} W at protocol index {grpCmdCheckID.ActualGlobalIndex}");
                    result = true;
                }
                else
                {
                    powerConsTestResult.UpdateTestResult(TestResult.Failed);
                    powerConsTestResult.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] Power Consumed by Adapter {txtCheckForPower} Expected is <= {maxPwr}W."
                        + $" Obtained is {Math.Round(power, 5)} W at protocol index {grpCmdCheckID.ActualGlobalIndex}");
                }
            }
            catch (Exception CatchEx)
            {
                LogExceptionIntoDebugLogger(CatchEx);

            }

            return result;
        }

        /// <summary>
        /// This function handles process of checkID validation
        /// </summary>
        /// <param name="objCurentIterationDetail">Details of current iteration</param>
        /// <param name="valAdapterVltg">Validates adapter voltage</param>
        /// <param name="checkID">Filter for command results</param>
        /// <param name="voltages">Voltages to check against</param>
        /// <param name="power">power to check against</param>
        private void ProcessCheckIDValidation(CurrentIterationDetails objCurentIterationDetail, PDTestResult valAdapterVltg, int checkID, double[] voltages, double power)
        {
            try
            {
                // Returns null when the DUT sent no matching group command within the iteration's
                // message range.
                PDMessage grpCmd = GetGroupCmdPktForCheckID(objCurentIterationDetail, checkID);
                if (!(grpCmd is null))
                {
                    // voltages[0] is the expected VBUS and voltages[1] the expected VCONN, so the
                    // array needs at least two entries. Both are averaged over 1.0.
                    ValidatePDVBUSVCONNVoltage(valAdapterVltg, grpCmd, true, 1.0, maxPDOVal: voltages[0]);
                    ValidatePDVBUSVCONNVoltage(valAdapterVltg, grpCmd, false, 1.0, maxPDOVal: voltages[1]);
                    // The boolean returns are ignored; outcomes reach the caller only through
                    // updates to valAdapterVltg, which all four checks share.
                    ValidatePowerConsumedbyAdapter(valAdapterVltg, grpCmd, true, power);
                    ValidatePowerConsumedbyAdapter(valAdapterVltg, grpCmd, false, power);
                }
                else
                {
                    // A missing group command is reported as a Warning, not a failure, and no
                    // voltage or power check runs for that check ID.
                    valAdapterVltg.UpdateTestResult(TestResult.Warning);
                    valAdapterVltg.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to initiate {checkID}");
                }
            }
            catch (Exception CatchEx)
            {
                LogExceptionIntoDebugLogger(CatchEx);
            }
        }
    }
}
