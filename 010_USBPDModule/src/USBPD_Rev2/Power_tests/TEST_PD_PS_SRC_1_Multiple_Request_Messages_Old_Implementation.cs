/*
 * Checks how a USB Power Delivery source handles a planned series of Request messages, once with
 * PD 2.0 profiles and once with PD 3.0 profiles. When IsFWImple is false, Configure has
 * GetPDOReqConfigure turn every VIF profile into a ladder of current steps and append eload,
 * initiate and Request commands to the shared after-PDC message group. The PD2 group is handed to
 * base.Configure, then cleared and rebuilt for PD3 before Configure calls base.Configure again.
 * When IsFWImple is true, Validate runs once per PD mode: ValidateMultipleRequestFwCfg finds the
 * iteration in the port A capture, confirms the source capabilities against the VIF, and matches
 * captured Requests to the planned list. It then passes them to
 * MultipleReqTransitionValidation_New for the current, VBUS and timing checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Test case for multiple Request messages that supports PD2 and PD3 together, switching
    /// m_SupportedPDVersion between the two while it builds the message groups.
    /// </summary>
    class TEST_PD_PS_SRC_1_Multiple_Request_Messages_Old_Implementation : USBPD_2_TestCase
    {
        /// <summary>
        /// Planned PD2 steps, one entry for each Request step that GetPDOReqConfigure appends;
        /// entries accumulate across calls and are not cleared in this class.
        /// </summary>
        List<PowerProfile> PDOTransList_PD2Mode = null;
        /// <summary>
        /// Planned PD3 steps, filled the same way during the PD3 build pass.
        /// </summary>
        List<PowerProfile> PDOTransList_PD3Mode = null;
        /// <summary>
        /// Built from the configuration helper and the PD2 helper; supplies the planned transition
        /// list per revision, the source capability check and the current-change and VBUS settle
        /// checks.
        /// </summary>
        PowerHelper objPowerHelper = null;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Runs after the base constructor, so it can use m_ObjConfHelp and m_ObjPD2Helper to build
        /// PowerHelper. IsFWImple is read once here from the host and picks the branch taken in
        /// Configure and Validate.
        /// </summary>
        public TEST_PD_PS_SRC_1_Multiple_Request_Messages_Old_Implementation(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
            base(objtstCaseDetails, tstrUtil, valHelper)
        {
            //Configure only for PD2 mode. Implementing same for PD3 also does not serve any meaning as the test cases are similar for PD 3. So to be in sync with Firmware testing all the test cases implemented for (PD 2 + PD3)
            m_SupportedPDVersion = SupportedPDMode.PD2_PD3;
            PDOTransList_PD2Mode = new List<PowerProfile>();
            PDOTransList_PD3Mode = new List<PowerProfile>();
            // Validate raises this read wait to 400 before it reads the capture.
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 200;
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Builds the after-PDC group twice. The PD2 group is handed to base.Configure, then the
        /// list is cleared and the PD3 group is built in its place, ready for the caller's own
        /// base.Configure. The return value is the PD2 base.Configure result, so an exception
        /// during the PD3 pass still returns true if that call succeeded. m_SupportedPDVersion is
        /// left at PD3.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool result = false;
            try
            {
                m_SupportedPDVersion = SupportedPDMode.PD2;
                // Appends the PD2 steps to MessageGroup_AfterPDC and fills PDOTransList_PD2Mode.
                GetPDOReqConfigure(SupportedPDMode.PD2);
                // A fresh tester-field validation object is applied before the PD2 group reaches
                // base.Configure.
                TesterFields_Validation objTesterInitiatedMsgs = new TesterFields_Validation();
                m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterInitiatedMsgs);
                result = base.Configure();
                // Clearing keeps the PD2 commands from being repeated when the PD3 steps are
                // appended to the same list.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                m_SupportedPDVersion = SupportedPDMode.PD3;
                GetPDOReqConfigure(SupportedPDMode.PD3);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// With a firmware implementation, the base configuration runs and true is returned
        /// whatever it reports. Otherwise the PD2 and PD3 groups are built and configured in
        /// sequence, with the helper timer set to 180 first.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                #region To Configure PD2 Firmware 
                if (IsFWImple)
                {
                    bRetVal = true;
                    base.Configure();
                }
                #endregion
                else
                {
                    m_ObjPD2Helper.iMaxTimer = 180;
                    // GetPDOReqConfigure sets tester communication back on when it finishes. The
                    // flag is therefore true again before base.Configure runs below.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                    // This result is replaced by the second base.Configure result.
                    bRetVal = ConstructAfterPDCMessageGroup();
                    // The tester-field validation object is reset again before the PD3 group is
                    // configured, as it was for PD2.
                    TesterFields_Validation objTesterInitiatedMsgs = new TesterFields_Validation();
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterInitiatedMsgs);
                    bRetVal = base.Configure();
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        public override bool PreConfigure()
        {
            bool result = false;
            result = base.PreConfigure();
            return result;
        }
        /// <summary>
        /// Returns the worker's request error flag, so true means at least one planned Request was
        /// not found; it does not mean the checks passed. startIndex is the packet index where the
        /// search begins, and its advanced value stays inside this method.
        /// </summary>
        public bool ValidatePDOTransition(PDTestResult objTestcase, PDTestResult objCheck1, PDTestResult objCheck2, PDTestResult objCheck3,
         PDTestResult objCheck4, PDTestResult objCheck5, PDTestResult objCheck6, PDTestResult objCheck7, PDTestResult objCheck8, PDTestResult objCheck9,
         PDTestResult objCheck10, PDTestResult objCheck11, List<PowerProfile> PDOTransList, int startIndex = 0)
        {
            bool bRetVal = false;
            try
            {
                MultipleReqTransitionValidation_New(objTestcase, objCheck1, objCheck2, objCheck3, objCheck4, objCheck5, objCheck6,
                    objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, PDOTransList, ref startIndex, ref bRetVal);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Walks the planned profiles in order, finds each Request exchange in port A's message
        /// list after the previous match, and compares each matched Request with the one matched
        /// before it. Checks 1 to 11 start at PASS and are lowered by individual findings.
        /// reqSeqError is set when a lookup fails and decides how the checks are reported after the
        /// loop.
        /// </summary>
        private void MultipleReqTransitionValidation_New(PDTestResult objTestcase, PDTestResult objCheck1, PDTestResult objCheck2,
                    PDTestResult objCheck3, PDTestResult objCheck4, PDTestResult objCheck5, PDTestResult objCheck6, PDTestResult objCheck7,
                    PDTestResult objCheck8, PDTestResult objCheck9, PDTestResult objCheck10, PDTestResult objCheck11,
                    List<PowerProfile> PDOTransList, ref int startIndex, ref bool reqSeqError)
        {
            try
            {
                // Every check starts at PASS, so a check that no transition exercises is reported
                // as passed unless the failure path after the loop forces FAIL.
                objCheck1.UpdateTestResult(TestResult.PASS);
                objCheck2.UpdateTestResult(TestResult.PASS);
                objCheck3.UpdateTestResult(TestResult.PASS);
                objCheck4.UpdateTestResult(TestResult.PASS);
                objCheck5.UpdateTestResult(TestResult.PASS);
                objCheck6.UpdateTestResult(TestResult.PASS);
                objCheck7.UpdateTestResult(TestResult.PASS);
                objCheck8.UpdateTestResult(TestResult.PASS);
                objCheck9.UpdateTestResult(TestResult.PASS);
                objCheck10.UpdateTestResult(TestResult.PASS);
                objCheck11.UpdateTestResult(TestResult.PASS);
                // Counts matched Requests; the first match has nothing to compare with.
                int k = 0;
                PDMessage AcceptMsg = null;
                PDMessage PSReqMsg = null;
                PDMessage objPSRDYMSg = null;
                // Messages of the last successful match. The first one holds the previous Request
                // that the next comparison reads.
                PDMessage objTestPreGoodCRCMsg = null;
                PDMessage objTestAcceptGoodCRCMsg = null;
                PDMessage objTestPSRDYGoodCRCMsg = null;
                // Set once any comparison between two matched Requests has run; decides the
                // reporting path after the loop.
                bool isReq_Seq = false;
                for (int rpdoInd = 0; rpdoInd < PDOTransList.Count; rpdoInd++)
                {
                    // Fixed, variable and battery steps are searched with voltage 0 and the
                    // current rounded to milliamps.
                    double current = Math.Round(PDOTransList[rpdoInd].Current, 3);
                    double voltage = 0;
                    // For APDO steps the current is cut to 50 mA steps held in seven bits. For
                    // example, 2.37 A gives 47.4 steps, which is floored to 47 and becomes 2.35 A.
                    // A zero current is first raised to 0.1 A, which is 2 steps. The 0x7F mask
                    // keeps only the low seven bits of the step count.
                    if (PDOTransList[rpdoInd].supplyType == PowerSupplyType.APDO)
                    {
                        voltage = PDOTransList[rpdoInd].Voltage;
                        current = PDOTransList[rpdoInd].Current;
                        if (current == 0)
                        {
                            current = 0.1;
                        }
                        double steps = ((current * 1000) / 50);
                        steps = Math.Floor(steps);
                        UInt32 OpCurrent = ((UInt32)steps) & 0x7F;
                        current = (OpCurrent * 50) / 1000.0;
                    }
                    // Searches from startIndex for a Request that names this object position with
                    // this current and voltage. Going by the log text below, AcceptMsg receives
                    // the Request, PSReqMsg the Accept and objPSRDYMSg the PS_RDY.
                    ReturnStatus objRetVal = m_ObjPD2Helper.GetRequestPacket(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, PDOTransList[rpdoInd].Index, current, voltage, out AcceptMsg, out PSReqMsg, out objPSRDYMSg, 0, startIndex);
                    // A failed lookup leaves startIndex, k and the stored previous messages
                    // unchanged, so the next matched profile is compared with the last profile
                    // that did match. Only check 11 carries the failure detail.
                    if (objRetVal.Status == false)
                    {
                        reqSeqError = true;
                        objCheck11.UpdateTestResult(objRetVal.PDCtestRes);
                        objCheck11.UpdateTestDesc(objRetVal.GetError());
                        objCheck11.UpdateTestDesc(string.Format("Check the Request message for Index # {0} with Current {1} and Voltage {2}", PDOTransList[rpdoInd].Index, current, voltage));
                        // A non-null AcceptMsg means the Request was seen, so its protocol index
                        // is appended; otherwise the Request is reported as not initiated.
                        if (AcceptMsg != null)
                        {
                            objCheck11.TestDesc += string.Format(" at protocol index {0}", AcceptMsg.ActualGlobalIndex);
                        }
                        else
                        {
                            objCheck11.TestDesc += string.Format(" {0} message is not initiated", MsgType.Request);
                        }
                    }
                    else
                    {
                        // The Accept and PS_RDY responses are judged into checks 1 and 2 for every
                        // match, including the first.
                        m_ObjPD2Helper.validationUUTResponse(objCheck1, objCheck2, PSReqMsg, objPSRDYMSg);
                        // Moves the search start to the index the helper reports for this match,
                        // so later steps search from there and not from the iteration start.
                        startIndex = objRetVal.iPrevmsgInd;

                        // No comparison on the first match, because there is no previous Request
                        // yet.
                        if (k == 0)
                        {

                        }
                        else
                        {
                            int tempPDOInd = PDOTransList[rpdoInd].Index;
                            isReq_Seq = true;
                            //get current offer
                            PDMessage AcceptMsg_pd0 = objTestPreGoodCRCMsg;
                            PDOElement objpdopayloads = null;
                            double operatingCurrent = 0.0;
                            PDOElement objpdo_pl = null;
                            double initVoltage = 0;

                            UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd0.PdoList, PDOEnum.CurrentInAMax, out objpdopayloads);
                            if (objpdopayloads != null)
                                operatingCurrent = objpdopayloads.DecValue;
                            if (operatingCurrent == -1)
                            {
                                UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd0.PdoList, PDOEnum.CurrentInPPSAdj, out objpdopayloads);
                                if (objpdopayloads != null)
                                    operatingCurrent = objpdopayloads.DecValue;
                            }

                            UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd0.PdoList, PDOEnum.ObjPos, out objpdo_pl);
                            if (objpdo_pl != null)
                                initVoltage = objpdo_pl.DecValue;



                            // Reads the same two fields from the present Request: currentPrePDO is
                            // its current and prePDOVoltage its object position.
                            PDMessage AcceptMsg_pd = AcceptMsg;
                            PDOElement objPrePDOElement = null;
                            double currentPrePDO = 0;
                            PDOElement operatingPDO = null;
                            double prePDOVoltage = 0;
                            UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd.PdoList, PDOEnum.CurrentInAMax, out objPrePDOElement);
                            if (objPrePDOElement != null)
                                currentPrePDO = objPrePDOElement.DecValue;
                            if (currentPrePDO == -1)
                            {
                                UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd.PdoList, PDOEnum.CurrentInPPSAdj, out objPrePDOElement);
                                if (objPrePDOElement != null)
                                    currentPrePDO = objPrePDOElement.DecValue;
                            }
                            UsbPDHelper.TryGetPayloadMsgElement(AcceptMsg_pd.PdoList, PDOEnum.ObjPos, out operatingPDO);
                            if (operatingPDO != null)
                                prePDOVoltage = operatingPDO.DecValue;
                            // The same object position means only the current changed. A previous
                            // 3 A and a present 2.25 A on the same fixed PDO go to check 1 with
                            // false; on an APDO they go to check 9. An equal or higher current
                            // goes to check 2 with true.
                            if (initVoltage == prePDOVoltage)
                            {
                                // The AMS that holds the present Request, passed to the
                                // current-change helpers.
                                AtomicMessageSequence offersset_complete = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(AcceptMsg.ActualGlobalIndex, false);
                                if (operatingCurrent > currentPrePDO)
                                {
                                    if (PDOTransList[rpdoInd].supplyType == PowerSupplyType.APDO)
                                        objPowerHelper.ValidateChangeInCurrent(objCheck9, false, offersset_complete, PDOTransList, rpdoInd, tempPDOInd);
                                    else
                                        objPowerHelper.ValidateChangeInCurrent(objCheck1, false, offersset_complete, PDOTransList, rpdoInd, tempPDOInd);
                                }
                                else
                                {
                                    objPowerHelper.ValidateChangeInCurrent(objCheck2, true, offersset_complete, PDOTransList, rpdoInd, tempPDOInd);
                                }
                            }
                            else
                            {
                                // PDO transition with change in voltage should have VBUS & tSrcSettle, tSrcTransition, tSrcReady checks!
                                #region Validating PSReqMsg Voltage
                                double stopTime = 0;
                                // VBUS is averaged from 10 ms before the Request starts and
                                // rounded to 10 mV before it is compared.
                                double gemAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(MeasurementType.VoltageIn, AcceptMsg.dStartTime - 0.01, 0.01, out stopTime, out gemAvgVal, true);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Voltage at request message :" + gemAvgVal.ToString() + " V");
                                string strprefix = "";
                                gemAvgVal = Math.Round(gemAvgVal, 2);
                                double MinVoltage = 0.0;
                                double MaxVoltage = 0.0;
                                // Up to the Accept, VBUS must still match the previous planned
                                // profile within ±10%; for 9 V that is 8.1 V to 9.9 V. rpdoInd - 1
                                // is the planned step just before, even when that step's lookup
                                // failed; k > 0 here guarantees rpdoInd is at least 1.
                                double checkVoltage = PDOTransList[rpdoInd - 1].Voltage;
                                MinVoltage = checkVoltage - (checkVoltage * 0.1);
                                MaxVoltage = checkVoltage + (checkVoltage * 0.1);
                                if (checkVoltage == 5)
                                    MaxVoltage = 5.5;
                                if (gemAvgVal < MinVoltage || gemAvgVal > MaxVoltage)
                                {
                                    objCheck3.UpdateTestResult(TestResult.FAIL);
                                    strprefix = string.Format("[FAIL] PDO #{0} : ", tempPDOInd);
                                }
                                else
                                {
                                    strprefix = string.Format("[PASS] PDO #{0} : ", tempPDOInd);
                                }
                                objCheck3.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at request message: {1}V at time {2}. Expected range[{3}V ~ {4}V].", strprefix, gemAvgVal.ToString(), AcceptMsg.dStartTime - 0.01, MinVoltage, MaxVoltage));
                                #endregion
                                #region Validating AcceptMessage Voltage
                                // The Accept is sampled at its start and judged against the same
                                // previous-profile range, adding a second entry to check 3.
                                gemAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(MeasurementType.VoltageIn, PSReqMsg.dStartTime, 0.001, out stopTime, out gemAvgVal, true);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Voltage at accept message :" + gemAvgVal.ToString() + " V");
                                strprefix = "";
                                gemAvgVal = Math.Round(gemAvgVal, 2);
                                if (gemAvgVal < MinVoltage || gemAvgVal > MaxVoltage)
                                {

                                    objCheck3.UpdateTestResult(TestResult.FAIL);
                                    strprefix = string.Format("[FAIL] PDO #{0} : ", tempPDOInd);
                                }
                                else
                                {
                                    strprefix = string.Format("[PASS] PDO #{0} : ", tempPDOInd);
                                }
                                objCheck3.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at Accept message: {1}V at time {2}. Expected range[{3}V ~ {4}V]", strprefix, gemAvgVal.ToString(), PSReqMsg.dStartTime, MinVoltage, MaxVoltage));
                                #endregion
                                //All the data corrosponding to VBUS transition part has been added in the test helper and the same has been called into the test case according to the validations.
                                objEPRPwrHelper.ValidateSlewRate(objCheck4, AcceptMsg, PSReqMsg, objPSRDYMSg);
                                // Target voltage of this step. Rising and falling transitions use
                                // different reference times for the settle checks.
                                double voltagePDO = PDOTransList[rpdoInd].Voltage;

                                // On a rising step, settle checks 5 and 6 count from the Accept
                                // start. On a falling step they count from the GoodCRC that
                                // follows the Accept, which VerifyGoodCRCresponse finds in the
                                // full message list.
                                if (voltagePDO > checkVoltage)
                                {
                                    objPowerHelper.ValidateVBUSWithIn_tSrcSettle(objCheck5, checkVoltage, voltagePDO, PSReqMsg.dStartTime, 0.275, true, PDOTransList[rpdoInd]);
                                    objPowerHelper.ValidateVBUSAfter_tSrcSettle(objCheck6, checkVoltage, voltagePDO, PSReqMsg.dStartTime, 0.375, true, PDOTransList[rpdoInd], false);
                                }
                                else
                                {
                                    PDMessage objGoodCRC = PDStateMachine.VerifyGoodCRCresponse(
                                        m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.GoodCRC, PSReqMsg.ActualGlobalIndex, false, out var index, out var checkSeqSucess, false);
                                    // Without a GoodCRC there is no start time for the settle
                                    // window, so checks 5 and 6 are marked incomplete for this
                                    // profile.
                                    if (objGoodCRC != null)
                                    {
                                        objPowerHelper.ValidateVBUSWithIn_tSrcSettle(objCheck5, checkVoltage, voltagePDO, objGoodCRC.dStartTime, 0.275, false, PDOTransList[rpdoInd]);
                                        objPowerHelper.ValidateVBUSAfter_tSrcSettle(objCheck6, checkVoltage, voltagePDO, objGoodCRC.dStartTime, 0.375, false, PDOTransList[rpdoInd], false);
                                    }
                                    else
                                    {
                                        objCheck5.UpdateTestResult(TestResult.INCOMPLETE);
                                        objCheck5.UpdateTestDesc(string.Format("PDO #{0} : {1} is not found after the Accept message at protocol index {2}", tempPDOInd, MsgType.GoodCRC, PSReqMsg.ActualGlobalIndex));
                                        objCheck6.UpdateTestResult(TestResult.INCOMPLETE);
                                        objCheck6.UpdateTestDesc(string.Format("PDO #{0} : {1} is not found after the Accept message at protocol index {2}", tempPDOInd, MsgType.GoodCRC, PSReqMsg.ActualGlobalIndex));
                                    }
                                }
                                double sourceSettlePSRDY = objPSRDYMSg.dStopTime + 0.050;

                                // VBUS 50 ms after the PS_RDY ends must be inside the new
                                // profile's ±10% range for check 7; 12 V gives 10.8 V to 13.2 V.
                                // Unlike check 3, check 7 is also set to PASS explicitly when the
                                // value is in range.
                                gemAvgVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(MeasurementType.VoltageIn, objPSRDYMSg.dStopTime + 0.050, 0.0015, out stopTime, out gemAvgVal, true);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Voltage at psRDY message :" + gemAvgVal.ToString() + " V");
                                strprefix = "";
                                MinVoltage = voltagePDO - (voltagePDO * 0.1);
                                MaxVoltage = voltagePDO + (voltagePDO * 0.1);
                                if (voltagePDO == 5)
                                    MaxVoltage = 5.5;
                                gemAvgVal = Math.Round(gemAvgVal, 2);
                                if (gemAvgVal < MinVoltage || gemAvgVal > MaxVoltage)
                                {
                                    objCheck7.UpdateTestResult(TestResult.FAIL);
                                    strprefix = string.Format("PDO #{0} FAIL: ", tempPDOInd);
                                }
                                else
                                {
                                    objCheck7.UpdateTestResult(TestResult.PASS);
                                    strprefix = string.Format("PDO #{0} PASS: ", tempPDOInd);
                                }
                                objCheck7.UpdateTestDesc(string.Format("{0}Measured VBUS voltage at PS_RDY {1} at time {2}. Expected range[{3}V ~ {4}V]", strprefix, gemAvgVal.ToString(), objPSRDYMSg.dStopTime, MinVoltage, MaxVoltage));
                                double timeOfVbusLow = 0;
                                double timeOfVbusHigh = 0;
                                // Check 8 first looks for a drop below the new minimum in the
                                // window that starts at the PS_RDY end, then for a rise above the
                                // new maximum. A time of 0 or less counts as no crossing, and
                                // check 8 passes only when both searches find none.
                                timeOfVbusLow = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(MeasurementType.VoltageIn, objPSRDYMSg.dStopTime, 0.1, MinVoltage);
                                if (timeOfVbusLow <= 0)
                                {
                                    timeOfVbusHigh = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(MeasurementType.VoltageIn, objPSRDYMSg.dStopTime, 0.1, MaxVoltage, true);
                                    if (timeOfVbusHigh <= 0)
                                    {
                                        objCheck8.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        objCheck8.UpdateTestResult(TestResult.FAIL);
                                        objCheck8.UpdateTestDesc("VBUS voltage not remains within vSrcNew or vPpsNew limits for 100ms after receiving PS_RDY");
                                        objCheck8.UpdateTestDesc((string.Format("Vbus voltage  rises above the vSrcNew or vPpsNew, Measured at {0}s ", timeOfVbusHigh)));
                                    }
                                }
                                else
                                {
                                    objCheck8.UpdateTestResult(TestResult.FAIL);
                                    objCheck8.UpdateTestDesc("VBUS voltage not remains within vSrcNew or vPpsNew limits for 100ms after receiving PS_RDY");
                                    objCheck8.UpdateTestDesc((string.Format("Vbus voltage dropped below  the vSrcNew or vPpsNew, Measured at {0}s ", timeOfVbusLow)));
                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("Assertion 8: PS_RDY Index:{0} ,  dTimeVbusVoltageDrop:{1} and dTimeVbusVoltageRise {2}", objPSRDYMSg.ActualGlobalIndex, timeOfVbusLow, timeOfVbusHigh));
                            }
                        }
                        // Only a matched profile advances k and becomes the previous match for the
                        // next comparison.
                        k = k + 1;
                        objTestPreGoodCRCMsg = AcceptMsg;
                        objTestAcceptGoodCRCMsg = PSReqMsg;
                        objTestPSRDYGoodCRCMsg = objPSRDYMSg;
                    }
                }

                // Without lookup errors, or with errors after at least one comparison, the checks
                // are added as they stand. When lookups failed and no comparison ever ran, every
                // check is forced to FAIL before it is added. With no error and fewer than two
                // matches, the checks carry only what validationUUTResponse wrote into checks 1
                // and 2.
                if (!reqSeqError)
                {
                    objTestcase.AddTest(objCheck1);
                    objTestcase.AddTest(objCheck2);
                    objTestcase.AddTest(objCheck3);
                    objTestcase.AddTest(objCheck4);
                    objTestcase.AddTest(objCheck5);
                    objTestcase.AddTest(objCheck6);
                    objTestcase.AddTest(objCheck7);
                    objTestcase.AddTest(objCheck8);
                    objTestcase.AddTest(objCheck9);
                    objTestcase.AddTest(objCheck10);
                    objTestcase.AddTest(objCheck11);
                }
                else
                {
                    if (isReq_Seq)
                    {
                        objTestcase.AddTest(objCheck1);
                        objTestcase.AddTest(objCheck2);
                        objTestcase.AddTest(objCheck3);
                        objTestcase.AddTest(objCheck4);
                        objTestcase.AddTest(objCheck5);
                        objTestcase.AddTest(objCheck6);
                        objTestcase.AddTest(objCheck7);
                        objTestcase.AddTest(objCheck8);
                        objTestcase.AddTest(objCheck9);
                        objTestcase.AddTest(objCheck10);
                        objTestcase.AddTest(objCheck11);
                    }
                    else
                    {
                        objCheck1.UpdateTestResult(TestResult.FAIL);
                        objCheck2.UpdateTestResult(TestResult.FAIL);
                        objCheck3.UpdateTestResult(TestResult.FAIL);
                        objCheck4.UpdateTestResult(TestResult.FAIL);
                        objCheck5.UpdateTestResult(TestResult.FAIL);
                        objCheck6.UpdateTestResult(TestResult.FAIL);
                        objCheck7.UpdateTestResult(TestResult.FAIL);
                        objCheck8.UpdateTestResult(TestResult.FAIL);
                        objCheck9.UpdateTestResult(TestResult.FAIL);
                        objCheck10.UpdateTestResult(TestResult.FAIL);
                        objCheck11.UpdateTestResult(TestResult.FAIL);
                        objTestcase.AddTest(objCheck1);
                        objTestcase.AddTest(objCheck2);
                        objTestcase.AddTest(objCheck3);
                        objTestcase.AddTest(objCheck4);
                        objTestcase.AddTest(objCheck5);
                        objTestcase.AddTest(objCheck6);
                        objTestcase.AddTest(objCheck7);
                        objTestcase.AddTest(objCheck8);
                        objTestcase.AddTest(objCheck9);
                        objTestcase.AddTest(objCheck10);
                        objTestcase.AddTest(objCheck11);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Checks the eload current during each PPS_Status period in the range and adds one
        /// sub-check per period to primarycheck. The objSubLoadCheck argument is used only when no
        /// PPS_Status exists; otherwise each period gets a new object and the last one is returned.
        /// An spIndex past the end of total_msgList throws into the catch.
        /// </summary>
        private PDTestResult CurrentCheck(int stIndex, int spIndex, List<PDMessage> total_msgList, PDTestResult primarycheck, PDTestResult objSubLoadCheck)
        {
            try
            {
                List<PDMessage> objList = new List<PDMessage>();
                // Copies packets from stIndex up to, but not including, spIndex.
                for (int i = stIndex; i < spIndex; i++)
                {
                    objList.Add(total_msgList[i]);
                }
                // Only PPS_Status messages mark load periods; other packets in the range serve
                // only the Get_Status search below.
                List<PDMessage> objLoadList = objList.FindAll(x => x.msgTypeSec == MsgTypeSec.PPS_Status);
                if (objLoadList.Count > 0)
                {
                    double dMeasuredCur = 0;
                    for (int j = 0; j < objLoadList.Count; j++)
                    {
                        objSubLoadCheck = new PDTestResult("Load Check", "");
                        double loadCurrent = objLoadList[j].EloadConfiguredLoad;
                        // Configured loads under 0.1 A are skipped and add no sub-check.
                        if (loadCurrent < 0.1)
                        {
                            continue;
                        }
                        double minLoadCurrent = 0, maxLoadCurrent = 0;
                        ModuleHelper.GetLoadCurrentMinMaxLimit(loadCurrent, 0.1, out minLoadCurrent, out maxLoadCurrent);
                        // Each period runs from this PPS_Status to the next one, or to the end of
                        // the full list for the last one.
                        int stIndx = objLoadList[j].ActualGlobalIndex;
                        int spIndx = total_msgList.Count;
                        if (j < (objLoadList.Count - 1))
                            spIndx = objLoadList[j + 1].ActualGlobalIndex;
                        // The input current is averaged starting 200 ms after the PPS_Status
                        // start.
                        dMeasuredCur = FWAppObj.FWHost.RTDataManager.GetAverageValue(MeasurementType.CurrentIn, objLoadList[j].dStartTime + 0.2, 0.1);
                        if (dMeasuredCur >= minLoadCurrent && dMeasuredCur <= maxLoadCurrent)
                        {
                            objSubLoadCheck.UpdateTestResult(TestResult.PASS);
                            objSubLoadCheck.UpdateTestDesc(string.Format("Configured Eload value is {0} A at packet index {1} and measured is {2} A at time {3}s", objLoadList[j].EloadConfiguredLoad, objLoadList[j].ActualGlobalIndex, Math.Round(dMeasuredCur, 4), objLoadList[j].dStartTime));
                        }
                        else
                        {
                            // For an out-of-range current, a Get_Status in the period fails the
                            // check as a DUT request. Failing that, a Not_Supported sent while the
                            // PPS periodic timer state was present or previous fails it and is
                            // reported as Hard_Reset. Anything else is INCOMPLETE.
                            ValidateMsgSeq objValMsgRcvMsg1 = new ValidateMsgSeq(MsgType.Get_Status, false, 0, SOP_TYPE.NA, stIndx);
                            PDMessage getStatusmsg = m_ObjPD2Helper.GetPDMsgFromList(objList, objValMsgRcvMsg1, objValMsgRcvMsg1.iPktIndex, false, spIndx);
                            if (getStatusmsg != null && getStatusmsg.msgType == MsgType.Get_Status)
                            {
                                objSubLoadCheck.UpdateTestResult(TestResult.FAIL);
                                objSubLoadCheck.UpdateTestDesc(string.Format("DUT initiated {0} message at protocol index {1}", getStatusmsg.msgType, getStatusmsg.ActualGlobalIndex));
                            }
                            else
                            {
                                PDMessage chunkedMsg = total_msgList.Find(x => x.msgType == MsgType.NotSupported && x.ActualGlobalIndex > stIndx && x.ActualGlobalIndex < spIndx && (x.fsmState_Present == MsgTypeSec.PPSPeriodicTimer || x.fsmState_Previous == MsgTypeSec.PPSPeriodicTimer));
                                if (chunkedMsg != null)
                                {
                                    objSubLoadCheck.UpdateTestResult(TestResult.FAIL);
                                    objSubLoadCheck.UpdateTestDesc(string.Format("DUT went to {0} at protocol index {1}", MsgType.Hard_Reset, chunkedMsg.ActualGlobalIndex));
                                }
                                else
                                {
                                    objSubLoadCheck.UpdateTestResult(TestResult.INCOMPLETE);
                                    objSubLoadCheck.UpdateTestDesc(string.Format("Configured Eload value is {0} A at packet index {1} but measured is {2} A at time {3}s", objLoadList[j].EloadConfiguredLoad, objLoadList[j].ActualGlobalIndex, Math.Round(dMeasuredCur, 4), objLoadList[j].dStartTime));

                                }
                            }
                        }
                        primarycheck.AddTest(objSubLoadCheck);
                    }
                }
                else
                {
                    // With no PPS_Status at all, the sub-check that was passed in is marked
                    // INCOMPLETE and added.
                    objSubLoadCheck.UpdateTestResult(TestResult.INCOMPLETE);
                    objSubLoadCheck.UpdateTestDesc(string.Format("Check the Tester initiated {0} and confirm the failure", MsgTypeSec.PPS_Status));
                    primarycheck.AddTest(objSubLoadCheck);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return objSubLoadCheck;
        }
        /// <summary>
        /// Per-mode results are added only in firmware mode. Otherwise the returned PDO transition
        /// result gets no sub-results here, and the base.Validate result is not kept.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult("PDO transition", "");
            try
            {
                if (IsFWImple)
                    PreVal();
                // Timeouts are raised before base.Validate reads the capture.
                m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                base.Validate();
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }
        /// <summary>
        /// Registers step ID "1" as the condition for every PD mode key before base.Validate runs.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        // Validate test cases in PD2(all the steps of one iteration) -> Validate test cases in PD3(all the steps of one iteration)
        void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The position i in this list, not the dictionary key, selects the iteration in
                // GetAMSStSpInd and GetAssertionPacketStSpInd. The order of DictPDModeIndex
                // therefore decides which capture segment each mode reads.
                List<KeyValuePair<int, PDModeDetails>> DictPDModeIndexList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < DictPDModeIndexList.Count; i++)
                {
                    PDTestResult tempResult = new PDTestResult("PD2 and PD3 Mode", "");
                    // The placeholder name is replaced at once with the mode's test condition.
                    tempResult.TestName = DictPDModeIndexList[i].Value.TestCondition.ToString();
                    ValidateMultipleRequestFwCfg(tempResult, i, DictPDModeIndexList[i].Value.rev);
                    testResult.AddTest(tempResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates one iteration. It locates the AMS and packet ranges, confirms the capability
        /// sequence and the VIF match, and matches captured Requests to the plan. It then runs the
        /// transition, capability and load checks. It returns the testResult that was passed in.
        /// </summary>
        PDTestResult ValidateMultipleRequestFwCfg(PDTestResult testResult, int i, PD_Spec_Revision rev = PD_Spec_Revision.Both)
        {
            try
            {
                //indexes of all messages in the total_msgList
                List<AtomicMessageSequence> total_AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> total_msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                //start index of assertion
                int stInd_Ams = -1;
                int spInd_Ams = -1;
                // The AMS range of iteration i, and below it the packet range; both feed
                // CurrentIterationDetails.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd_Ams, out spInd_Ams, total_AMSList);

                //start and stop index of each iteration
                int stInd, spInd;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stInd, out spInd, total_msgList);

                CurrentIterationDetails curIterDet = new CurrentIterationDetails(total_msgList, stInd, spInd, total_AMSList, stInd_Ams, spInd_Ams);
                PDTestResult checkPNum = new PDTestResult(TestValidationPriority.Primary);
                List<PowerProfile> PDOTransList = null;
                // Only PD2 and PD3 get a planned list. For Both, PDOTransList stays null and
                // checkPNum keeps its untitled primary form.
                if (rev == PD_Spec_Revision.PD2)
                {
                    checkPNum = new PDTestResult("Multiple Request in PD2.0 Mode", "");
                    // The planned list for the revision comes from PowerHelper, not from the PD2
                    // and PD3 lists this class fills while configuring.
                    PDOTransList = objPowerHelper.GetLoadReqTransition(rev);
                }
                else if (rev == PD_Spec_Revision.PD3)
                {
                    checkPNum = new PDTestResult("Multiple Request in PD3.0 Mode", "");
                    PDOTransList = objPowerHelper.GetLoadReqTransition(rev);
                }

                // Checks 1 to 11 go to the transition worker and checks 10 to 14 go to the source
                // capability helper; check 14 is only handed to that helper.
                PDTestResult objCheck1 = new PDTestResult("Transition involves a current decrease", "TEST.PD.PS.SRC.1#1");
                PDTestResult objCheck2 = new PDTestResult("Transition involves a current increase", "TEST.PD.PS.SRC.1#2");
                PDTestResult objCheck3 = new PDTestResult("Transition involves a change of PDO", "TEST.PD.PS.SRC.1#3");
                PDTestResult objCheck4 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.1#4");
                PDTestResult objCheck5 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.1#5");
                PDTestResult objCheck6 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.1#6");
                PDTestResult objCheck7 = new PDTestResult("UUT does not send PS_RDY before the VBUS is within vSrcNew or vPpsNew", "TEST.PD.PS.SRC.1#7");
                PDTestResult objCheck8 = new PDTestResult("Check 8", "TEST.PD.PS.SRC.1#8");
                PDTestResult objCheck9 = new PDTestResult("PPS Transition - Current Decrease", "TEST.PD.PS.SRC.1#9");
                PDTestResult objCheck10 = new PDTestResult("Check Accept", "TEST.PD.PS.SRC.1#10");
                PDTestResult objCheck11 = new PDTestResult("Check PS_RDY", "TEST.PD.PS.SRC.1#11");
                PDTestResult objCheck12 = new PDTestResult("Check Source Capability matches VIF", "TEST.PD.PS.SRC.1#12");
                PDTestResult objCheck13 = new PDTestResult("Check Accept", "TEST.PD.PS.SRC.1#13");
                PDTestResult objCheck14 = new PDTestResult("Check No Source Cap or Source Cap mismatches VIF", "TEST.PD.PS.SRC.1#14");
                PDTestResult objPrimaryCheck = new PDTestResult("Primary Check", "");
                PDTestResult objLoadCheck = new PDTestResult("Load Check", "");

                // Step number 10 is passed both to FindAMSForCheckID and to the capability helper.
                int stepCounter = 10;
                int stLine = 0;
                int spLine = 0;
                AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(testResult, stepCounter, curIterDet, out stLine, out spLine, AMSName.CheckCapabilitiesMisMatchV3);
                // Without the capability AMS nothing else runs, and only checkPNum is marked
                // INCOMPLETE.
                if (ams != null)
                {
                    bool matchVif = objPowerHelper.ValidateUUTSourceCap_HasInvariantPDO(objCheck10, objCheck11, objCheck12,
                            objCheck13, objCheck14, curIterDet, stepCounter, out var fixedPDO, rev);
                    if (matchVif)
                    {
                        // Captured Requests in capture order; this sequence must match the plan
                        // before the per-transition analysis runs.
                        List<PDMessage> list_Req_Seq = PDOTransitionValidationFwCfg(curIterDet, checkPNum);
                        bool req_validation = ValidateReqMsgSeq(checkPNum, list_Req_Seq, PDOTransList);
                        if (req_validation)
                        {
                            // The Request search starts at the iteration's first packet; the
                            // returned error flag is not read here.
                            ValidatePDOTransition(testResult, objCheck1, objCheck2, objCheck3, objCheck4, objCheck5, objCheck6,
                                objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, PDOTransList, stInd);
                            testResult.AddTest(objCheck12);
                            testResult.AddTest(objCheck13);
                            // Load current is checked only when the host runs as an automation
                            // application.
                            if (FWAppObj.FWHost.ApplicationType == AppType.Automation)
                            {
                                // Load periods are taken from the iteration's packet range, stInd
                                // up to spInd.
                                CurrentCheck(stInd, spInd, curIterDet.msgList, objPrimaryCheck, objLoadCheck);
                                testResult.AddTest(objPrimaryCheck);
                            }
                        }
                        else
                        {
                            // When the Request sequence does not match the plan, checks 1 to 13
                            // all take the result that ValidateReqMsgSeq set on checkPNum.
                            objCheck1.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck1);
                            objCheck2.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck2);
                            objCheck3.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck3);
                            objCheck4.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck4);
                            objCheck5.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck5);
                            objCheck6.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck6);
                            objCheck7.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck7);
                            objCheck8.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck8);
                            objCheck9.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck9);
                            objCheck10.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck10);
                            objCheck11.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck11);
                            objCheck12.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck12);
                            objCheck13.TestResult = checkPNum.TestResult;
                            testResult.AddTest(objCheck13);
                            testResult.AddTest(objPrimaryCheck);
                        }
                    }
                    else
                    {
                        // On a VIF mismatch the transitions are not analysed: the transition
                        // checks are forced to FAIL, and checks 10 to 13 keep what the capability
                        // helper gave them.
                        objCheck1.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck1);
                        objCheck2.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck2);
                        objCheck3.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck3);
                        objCheck4.UpdateTestResult(TestResult.FAIL);
                        objCheck5.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck4);
                        objCheck6.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck5);
                        objCheck7.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck6);
                        objCheck8.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck7);
                        objCheck9.UpdateTestResult(TestResult.FAIL);
                        testResult.AddTest(objCheck9);
                        testResult.AddTest(objCheck10);
                        testResult.AddTest(objCheck11);
                        testResult.AddTest(objCheck12);
                        testResult.AddTest(objCheck13);
                        testResult.AddTest(objPrimaryCheck);
                    }
                }
                else
                {
                    checkPNum.UpdateTestResult(TestResult.INCOMPLETE);
                    checkPNum.UpdateTestDesc("No request transition found, Check the protocol capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }
        #region Helper Methods
        /// <summary>
        /// Appends Request steps for each selected VIF profile to the shared after-PDC group and
        /// records each planned step in the PD2 or PD3 list. PD2 keeps fixed, variable and battery
        /// profiles, while PD3 takes the whole VIF list. The group ends with an EndPDC command.
        /// Tester communication is off while commands are built and is turned back on at the end,
        /// including after an exception.
        /// </summary>
        public void GetPDOReqConfigure(SupportedPDMode PDAppModeRev)
        {
            FwMsgGrp configMsgGrp = new FwMsgGrp();
            try
            {
                // The new FwMsgGrp is replaced by the shared group, so commands go straight into
                // m_ObjConfHelp.MessageGroup_AfterPDC.
                configMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                List<PowerProfile> PDOList = new List<PowerProfile>();
                m_ObjConfHelp.GetPDOFromVIF(ref PDOList, true);

                List<PowerProfile> PDOList_Local = new List<PowerProfile>();
                if (PDAppModeRev == SupportedPDMode.PD2)
                {
                    for (int i = 0; i < PDOList.Count; i++)
                    {
                        if (PDOList[i].supplyType == PowerSupplyType.FixedSupply || PDOList[i].supplyType == PowerSupplyType.VariableSupply || PDOList[i].supplyType == PowerSupplyType.Battery)
                            PDOList_Local.Add(PDOList[i]);
                    }
                }
                else
                    PDOList_Local = PDOList;


                // Only a null list fails the test; an empty list yields just the EndPDC command.
                if (PDOList_Local != null)
                {
                    for (int j = 0; j < PDOList_Local.Count; j++)
                    {
                        List<double> renegMactoMin = new List<double>();
                        // Ladder for non-APDO profiles: fractions of the profile current, rising
                        // to full and back down in nine steps. For a 3 A profile this gives 0,
                        // 0.75, 1.5, 2.25, 3, 2.25, 1.5, 0.75 and 0 A.
                        if (PDOList_Local[j].supplyType != PowerSupplyType.APDO)
                        {
                            renegMactoMin.Add(0);
                            renegMactoMin.Add(0.25);
                            renegMactoMin.Add(0.50);
                            renegMactoMin.Add(0.75);
                            renegMactoMin.Add(1);
                            renegMactoMin.Add(0.75);
                            renegMactoMin.Add(0.50);
                            renegMactoMin.Add(0.25);
                            renegMactoMin.Add(0);
                        }
                        else
                        {
                            // APDO ladder in amperes, seven steps: 0, 1, the midpoint, the
                            // maximum, the midpoint, 1, 0. For a 3 A APDO this gives 0, 1, 2, 3,
                            // 2, 1 and 0 A.
                            renegMactoMin.Add(0);
                            renegMactoMin.Add(1);
                            double temp = ((1) + PDOList_Local[j].Current) / 2;
                            renegMactoMin.Add(temp);
                            temp = (PDOList_Local[j].Current);
                            renegMactoMin.Add(temp);
                            temp = ((1) + PDOList_Local[j].Current) / 2;
                            renegMactoMin.Add(temp);
                            renegMactoMin.Add(1);
                            renegMactoMin.Add(0);
                        }
                        for (int k = 0; k < renegMactoMin.Count; k++)
                        {
                            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                            double operatingCurrent = 0;
                            double operatingCurrent2 = 0;
                            double eLoadCurrent = 0;
                            double eLoadCurrent2 = 0;
                            PD_Controller.CommPORT = CommunicationPORT.PORTA;
                            // Each non-APDO step appends four commands: the eload setting, the
                            // initiate-request command, the Request itself, then the eload setting
                            // again. At full current the eload is set to 98%, so a 3 A request
                            // runs with a 2.94 A load.
                            if (PDOList_Local[j].supplyType != PowerSupplyType.APDO)
                            {
                                operatingCurrent = PDOList_Local[j].Current * renegMactoMin[k];
                                operatingCurrent2 = operatingCurrent;
                                eLoadCurrent = operatingCurrent2;
                                if (renegMactoMin[k] == 1)
                                {
                                    eLoadCurrent = operatingCurrent2 * 0.98;
                                }
                                double voltage = PDOList_Local[j].Voltage;
                                PD_Controller.CommPORT = CommunicationPORT.PORTA;
                                FwMsgCfg A = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                                // Each command copies m_databuffer_PDC right after the controller
                                // call that filled it, before the next call fills it again.
                                m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, eLoadCurrent, true, 0, true, 100);
                                A.TxTimer = 250;
                                A.RxExpTimer = 300;
                                A.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(A);
                                FwMsgCfg p = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                                // Object position j + 1 counts within the filtered list. It equals
                                // the VIF position only when no earlier profile was filtered out.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Initiate_Message_Common_Address, Convert.ToUInt32(j + 1), operatingCurrent2, operatingCurrent, false, false, false, false, Request_Cfg_Type.Initiate_Request, true, false, false, true);
                                p.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(p);
                                A = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                                A.UpdateHeader(MsgType.Request, 1, 1, false);
                                A.TxTimer = 500;
                                A.RxExpTimer = 500;
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Request_Data_Object, Convert.ToUInt32(j + 1), operatingCurrent, operatingCurrent2, false, false, false, false, Request_Cfg_Type.Data_Object_Only, true, false, false, true);
                                byte[] data = m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC;
                                // The Request payload is the last four bytes of the controller
                                // buffer, read little-endian: bytes 11 22 33 44 give 0x44332211.
                                UInt32 UintData = (UInt32)(data[(data.Length) - 1] << 24 | data[(data.Length) - 2] << 16 | data[(data.Length) - 3] << 8 | data[(data.Length) - 4]);
                                A.UpdatePayload(new List<UInt32>() { UintData });
                                configMsgGrp.msgList.Add(A);
                                // Records the planned step with its requested current and the
                                // profile's minimum voltage in the list for the mode being built.
                                PowerProfile a = new PowerProfile(voltage, operatingCurrent2, true, PDOList_Local[j].supplyType, j + 1, ProgrammablePowerSupplyType.AVS, 0);
                                a.MinVoltage = PDOList_Local[j].MinVoltage;
                                if (PDAppModeRev == SupportedPDMode.PD2)
                                    PDOTransList_PD2Mode.Add(a);
                                else
                                    PDOTransList_PD3Mode.Add(a);
                                A = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                                m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, eLoadCurrent, true, 0, true, 100);
                                A.TxTimer = 250;
                                A.RxExpTimer = 300;
                                A.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(A);
                            }
                            else
                            {
                                // The APDO eload is 80% of the request. Steps under 1.25 A are
                                // raised to 1 A with a 0.8 A load, and step 0 becomes 1 A with no
                                // load. Traces: 0 goes to 0.1 A, then to 1 A with load 0; 1 gives
                                // 1 A and 0.8 A; 2 gives 2 A and 1.6 A; 3 gives 3 A and 2.4 A.
                                operatingCurrent = renegMactoMin[k];
                                eLoadCurrent2 = renegMactoMin[k] * 0.8;
                                PD_Controller.CommPORT = CommunicationPORT.PORTA;
                                double voltage = PDOList_Local[j].Voltage;
                                if (eLoadCurrent2 == 0)
                                {
                                    eLoadCurrent2 = 0.1;
                                    operatingCurrent = 0.1;
                                }
                                if (eLoadCurrent2 < 1)
                                {
                                    operatingCurrent = 1;
                                    eLoadCurrent2 = 0.8;
                                    if (renegMactoMin[k] == 0)
                                    {
                                        eLoadCurrent2 = 0;
                                    }
                                }
                                FwMsgCfg A = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                                m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, eLoadCurrent2, true, 0, true, 100);
                                A.TxTimer = 250;
                                A.RxExpTimer = 300;
                                A.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(A);
                                FwMsgCfg p = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                                // PPS commands carry the profile voltage and the adjusted current;
                                // the same object position rule as above applies.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.Initiate_Message_Common_Address, Convert.ToUInt32(j + 1), voltage, operatingCurrent, false, false, Request_Cfg_Type.Initiate_Request, true, 1, true, false);
                                p.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(p);
                                A = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                                A.UpdateHeader(MsgType.Request, 1, 1, false);
                                A.TxTimer = 500;
                                A.RxExpTimer = 500;
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object, Convert.ToUInt32(j + 1), voltage, operatingCurrent, false, false, Request_Cfg_Type.Data_Object_Only, true, 1, true, false);
                                byte[] payload = m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC;
                                UInt32 UintData_1 = (UInt32)(payload[(payload.Length) - 1] << 24 | payload[(payload.Length) - 2] << 16 | payload[(payload.Length) - 3] << 8 | payload[(payload.Length) - 4]);
                                A.UpdatePayload(new List<UInt32>() { UintData_1 });
                                configMsgGrp.msgList.Add(A);
                                PowerProfile a = new PowerProfile(voltage, operatingCurrent, true, PDOList_Local[j].supplyType, j + 1, ProgrammablePowerSupplyType.AVS, 0);
                                a.MinVoltage = PDOList_Local[j].MinVoltage;
                                if (PDAppModeRev == SupportedPDMode.PD2)
                                    PDOTransList_PD2Mode.Add(a);
                                else
                                    PDOTransList_PD3Mode.Add(a);
                                A = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                                m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, eLoadCurrent2, true, 0, true, 100);
                                A.TxTimer = 250;
                                A.RxExpTimer = 300;
                                A.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                configMsgGrp.msgList.Add(A);
                            }
                            PD_Controller.CommPORT = CommunicationPORT.PORTA;
                        }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the DUT source power profile and confirm the failure");
                }
                // The closing EndPDC command carries the longest timers in the group.
                FwMsgCfg fwMsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EndPDC);
                fwMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsg.TxTimer = 3000;
                fwMsg.RxExpTimer = 3000;
                configMsgGrp.msgList.Add(fwMsg);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception)
            {
                // Turns tester communication back on if building fails; commands appended so far
                // stay in the group.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }

        }
        /// <summary>
        /// Collects the iteration's Request messages in capture order by searching repeatedly for
        /// the RequestMessageV3 AMS, each search starting after the previous hit. The loop runs at
        /// most once per AMS in the range, and iterations after the last hit find nothing. A hit
        /// with no obtained packet index marks ObjPDOTransition INCOMPLETE and adds nothing.
        /// </summary>
        private List<PDMessage> PDOTransitionValidationFwCfg(CurrentIterationDetails objCurentIterationDetail, PDTestResult ObjPDOTransition)
        {
            List<PDMessage> tempLst = new List<PDMessage>();
            try
            {
                int reqCount = 0;
                int tempGlobalInd = objCurentIterationDetail.iStAmsList;
                for (int iTemp = objCurentIterationDetail.iStAmsList; iTemp < objCurentIterationDetail.iSPAmsList; iTemp++)
                {


                    GetDesiredAMS_Param objGetDesiredAMSParam = new GetDesiredAMS_Param(tempGlobalInd, objCurentIterationDetail.iSPAmsList, AMSName.RequestMessageV3);
                    AtomicMessageSequence ReqMessageAMS2 = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMSParam);

                    if (ReqMessageAMS2 != null)
                    {
                        // Starting the next search after this AMS keeps the same Request from
                        // being counted twice.
                        tempGlobalInd = ReqMessageAMS2.AmsIndex + 1;
                        reqCount++;
                        // The first expected element is taken as the Request packet; its index
                        // points into port A's full message list.
                        int ReqMessageObtindex = ReqMessageAMS2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (ReqMessageObtindex < 0)
                        {
                            ObjPDOTransition.UpdateTestDesc(string.Format("Unexpected error in the AMS sequence, Check the request transition : {0}", reqCount));
                            ObjPDOTransition.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        else
                        {
                            PDMessage objMessage = null;
                            objMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ReqMessageObtindex];
                            tempLst.Add(objMessage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return tempLst;
        }


        /// <summary>
        /// Compares captured Requests with the plan index by index and adds one sub-check per
        /// planned step to objPDOTransition. Fewer captures than planned fail at once. Returns
        /// false on any mismatch, a negative position or an exception.
        /// </summary>
        private bool ValidateReqMsgSeq(PDTestResult objPDOTransition, List<PDMessage> reqMsgArrived, List<PowerProfile> PDOTransList)
        {
            bool bRetVal = true;
            try
            {
                if (reqMsgArrived.Count < PDOTransList.Count)
                {
                    objPDOTransition.UpdateTestDesc(string.Format("[FAIL] Total count of the request message sequence expected is {0} & Successful is {1}", PDOTransList.Count,
                        reqMsgArrived.Count));
                    objPDOTransition.UpdateTestResult(TestResult.FAIL);
                    bRetVal = false;
                }
                else
                {

                    // The debug log pairs each planned object position with the captured one, for
                    // example "2 -- 2".
                    for (int i = 0; i < PDOTransList.Count; i++)
                    {
                        PDOElement objpdopayloads = null;
                        double operatingCapabilityinmA = 0;
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[i].PdoList, PDOEnum.ObjPos, out objpdopayloads);
                        if (objpdopayloads != null)
                            operatingCapabilityinmA = objpdopayloads.DecValue;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, PDOTransList[i].Index.ToString() + " -- " + operatingCapabilityinmA.ToString());
                    }


                    for (int reqSeqInd = 0; reqSeqInd < PDOTransList.Count; reqSeqInd++)
                    {
                        PDTestResult objCheck1 = new PDTestResult(TestValidationPriority.Primary);
                        PDOElement objpdopayloads = null;
                        double operatingCurrent = 0.0;
                        PDOElement objpdo_pl = null;
                        double operatingVoltage = 0;
                        PDOElement objpdo_pl1 = null;

                        // The current falls back to the PPS field when CurrentInAMax decodes to
                        // -1. ObjPos1 is read as a voltage and used only in the description.
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[reqSeqInd].PdoList, PDOEnum.CurrentInAMax, out objpdopayloads);
                        if (objpdopayloads != null)
                            operatingCurrent = objpdopayloads.DecValue;
                        if (operatingCurrent == -1)
                        {
                            UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[reqSeqInd].PdoList, PDOEnum.CurrentInPPSAdj, out objpdopayloads);
                            if (objpdopayloads != null)
                                operatingCurrent = objpdopayloads.DecValue;
                        }
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[reqSeqInd].PdoList, PDOEnum.ObjPos1, out objpdo_pl1);
                        if (objpdo_pl1 != null)
                            operatingVoltage = objpdo_pl1.DecValue;
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[reqSeqInd].PdoList, PDOEnum.ObjPos, out objpdo_pl);
                        double operatingCapabilityinmA = 0;
                        if (objpdo_pl != null)
                            operatingCapabilityinmA = objpdo_pl.DecValue;
                        // A negative object position cannot be compared. The parent is marked
                        // INCOMPLETE and this step's sub-check is added without a result of its
                        // own.
                        if (operatingCapabilityinmA < 0)
                        {
                            objPDOTransition.UpdateTestDesc(string.Format("Check the object postion of the request and confirm the failure"));
                            objPDOTransition.UpdateTestResult(TestResult.INCOMPLETE);
                            bRetVal = false;
                        }
                        else
                        {
                            List<PowerProfile> PDOList = new List<PowerProfile>();
                            m_ObjConfHelp.GetPDOFromVIF(ref PDOList, true);
                            // The object position is 1-based in the VIF list. A position of zero
                            // or one past the list end throws into the catch, which returns
                            // false.
                            PowerSupplyType powersupply = PDOList[(int)operatingCapabilityinmA - 1].supplyType;
                            // The VIF supply type only picks the description format, and fixed
                            // profiles omit the voltage. Both branches pass on the same index
                            // match.
                            if (powersupply == PowerSupplyType.FixedSupply)
                            {
                                // Each captured request must select the same object position as
                                // the planned transition at the same index. Extra captured
                                // requests beyond the plan are not compared.
                                if (PDOTransList[reqSeqInd].Index == operatingCapabilityinmA)
                                {
                                    objCheck1.UpdateTestDesc(string.Format("PDO : {0} transition with operating current {1}", operatingCapabilityinmA, operatingCurrent));
                                    objCheck1.UpdateTestResult(TestResult.PASS);

                                }
                                else
                                {
                                    objCheck1.UpdateTestDesc(string.Format("[FAIL] PDO : {0} transition with operating current {1}", operatingCapabilityinmA, operatingCurrent));
                                    objCheck1.UpdateTestResult(TestResult.FAIL);
                                    bRetVal = false;
                                }
                            }
                            else
                            {
                                if (PDOTransList[reqSeqInd].Index == operatingCapabilityinmA)
                                {
                                    objCheck1.UpdateTestDesc(string.Format("PDO : {0} transition with operating current {1} and Voltage {2}", operatingCapabilityinmA, operatingCurrent, operatingVoltage));
                                    objCheck1.UpdateTestResult(TestResult.PASS);

                                }
                                else
                                {
                                    objCheck1.UpdateTestDesc(string.Format("[FAIL] PDO : {0} transition with operating current {1} and Voltage {2}", operatingCapabilityinmA, operatingCurrent, operatingVoltage));
                                    objCheck1.UpdateTestResult(TestResult.FAIL);
                                    bRetVal = false;

                                }
                            }
                        }
                        objPDOTransition.AddTest(objCheck1);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                bRetVal = false;
            }
            return bRetVal;
        }
        #endregion
    }
}
