/*
 * Checks captured USB PD traffic for extended power range (EPR) mode entry, the EPR source
 * capabilities that follow it, the cable Discover Identity exchange and keep-alive timing, and
 * checks an advertised source power against the VIF PD_Power_As_Source value. Most methods start
 * from an AtomicMessageSequence found by GetDesiredAMS or GetDesiredChildList. They read an
 * expected element's ObtainedPDMsgIndex and use it as a position in the port A TotalmsgList of
 * captured messages, then write pass, warning or fail results and descriptions into a
 * PDTestResult. EPREnterSuccessSeqCheck, DUTVDMValidation, GetEPRModeSuccessMsg and both source
 * capability checks search the children of an EPR_Mode sequence such as the one
 * CheckEPREnterSequence returns, and GetEPRModeSuccessMsg supplies the start message for the
 * source capability timing. Each method catches its own exceptions and logs them, so a failure
 * ends that check with whatever was recorded up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using Flir.Atlas.Image;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;
using USB_PDModule;
using VDMCommandType = SelvaDex.VDM_CMD_Type;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Compares the current implied by the advertised PDO power (dPDOpwr / dVal) with the
        /// current implied by the VIF PD_Power_As_Source value at the same voltage dVal. Each
        /// mismatch appends the message index and a description to errorEle, and the method records
        /// no pass result itself. dVal is the divisor for both currents.
        /// </summary>
        public void Validate_PDP(PDMessage msg, PD_Error_Element errorEle, double dPDOpwr, double dVal, PowerSupplyType supptype = PowerSupplyType.InVIF)
        {
            try
            {
                // The static port element comes from the CTS component model, and DecodedVal is
                // used only when its status lookup succeeds; otherwise a 'not updated' error is
                // recorded.
                VIFElementClass ele = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Source);
                bool bTemp = ModuleHelper.TryGetVIFElementStatus_New(ele, null, USB_PD_Module_C2_Enums.PD_Power_As_Source, true);
                if (bTemp)
                {
                    // Both powers are divided by the same voltage, so the comparisons below are in
                    // amperes: dbActual comes from the VIF and dbExpected from the advertised PDO.
                    double dbActual = ele.DecodedVal / dVal;
                    double dbExpected = dPDOpwr / dVal;

                    dbExpected = ModuleHelper.RoundOff3digits(dbExpected);
                    // The bounds come from the VIF current at 3 decimals. For 2.487 A, the 10 mA
                    // round up gives 2.49, the 10 mA round down gives 2.48, and the 50 mA value
                    // gives 2.45, because despite its Max name the 50 mA value is rounded down.
                    double iMaxExpectedValue_10mA = RoundUp_Custom(dbActual, 3, 10);
                    double iMinExpectedValue_10mA = RoundDown_Custom(dbActual, 3, 10);
                    double iMaxExpectedValue_50mA = RoundDown_Custom(dbActual, 3, 50); // Round off down to 50mA

                    // With an ATE profile, an advertised current below 3 A must equal the 50 mA
                    // rounded-down VIF current exactly, so only 2.45 passes in the 2.487 A
                    // example. From 3 A up it must lie between 3 A and that rounded-down value.
                    if (supptype == PowerSupplyType.ATEPROFILE)
                    {
                        if (dbExpected < 3)
                        {
                            if (dbExpected != iMaxExpectedValue_50mA)
                            {
                                errorEle.AddMessageInd(msg.ActualGlobalIndex);
                                errorEle.AddErrorDescription("CTS Step 6:Dut PD_Power as source mismatch, Advertised current is " + dbExpected + " A" + " and expected current is " + iMaxExpectedValue_50mA + " A (50mA RoundDown)");
                            }
                        }
                        else {
                            if (!(dbExpected >= 3 && dbExpected <= iMaxExpectedValue_50mA))
                            {
                                errorEle.AddMessageInd(msg.ActualGlobalIndex);
                                errorEle.AddErrorDescription("CTS Step 6:Dut PD_Power as source mismatch, Advertised current is " + dbExpected + " A " + "but limit is [3 ~ " + iMaxExpectedValue_50mA + "  (50mA RoundDown)]A");
                            }
                        }
                    }
                    else
                    {
                        // Without an ATE profile the 10 mA grid is used. Below 3 A either the
                        // rounded-down or the rounded-up VIF current is accepted (2.48 or 2.49 in
                        // the example), and from 3 A up anything from 3 A to the rounded-up value
                        // is accepted.
                        if (dbExpected < 3)
                        {
                            if (dbExpected == iMinExpectedValue_10mA || dbExpected == iMaxExpectedValue_10mA)
                            {
                            }
                            else
                            {
                                errorEle.AddMessageInd(msg.ActualGlobalIndex);
                                errorEle.AddErrorDescription("CTS Step 6:Dut advertised current is " + dbExpected + " A but RoundDown current is " + iMinExpectedValue_10mA + " A " +
                                    "and RoundUp current is " + iMaxExpectedValue_10mA + " A ");
                            }
                        }
                        else {
                            if (dbExpected >= 3 && dbExpected <= iMaxExpectedValue_10mA)
                            {
                            }
                            else
                            {
                                errorEle.AddMessageInd(msg.ActualGlobalIndex);
                                errorEle.AddErrorDescription("CTS Step 6:Dut PD_Power as source mismatch advertised current is " + dbExpected + " A but limit is [3 ~ " + iMaxExpectedValue_10mA + " (RoundUp10mA)]A");
                            }
                        }
                    }
                    // This second check runs only when the advertised power exceeds the VIF power;
                    // an equal or lower advertisement adds nothing here.
                    if (dPDOpwr > ele.DecodedVal)
                    {
                        double ampsDiff = dPDOpwr - ele.DecodedVal;
                        // The excess power is converted to amperes at dVal and compared with
                        // delta_Tolerance, which is 10 by default and 50 for an ATE profile.
                        double dvalDiff = ampsDiff / dVal;

                        double delta_Tolerance = 10;
                        bool range5v = false;
                        // For an ATE profile, a VIF power above 27 and up to 45 with dVal of 5, or
                        // above 45 and up to 100 with dVal of 9, flags a mismatch whatever the
                        // size of the excess. Other dVal values never set range5v.
                        if (supptype == PowerSupplyType.ATEPROFILE)
                        {
                            delta_Tolerance = 50;
                            if (dVal == 5)
                            {
                                if (ele.DecodedVal > 27 && ele.DecodedVal <= 45)
                                {
                                    range5v = true;
                                }
                            }
                            else if (dVal == 9)
                            {
                                if (ele.DecodedVal > 45 && ele.DecodedVal <= 100)
                                {
                                    range5v = true;
                                }
                            }
                        }
                        // Either condition records the same generic VIF mismatch error.
                        if (dvalDiff > delta_Tolerance || range5v)
                        {
                            errorEle.AddMessageInd(msg.ActualGlobalIndex);
                            errorEle.AddErrorDescription("Dut PD_Power as Source mismatch with VI file");
                        }
                    }
                    else
                    {

                    }
                }
                else
                {
                    errorEle.AddMessageInd(msg.ActualGlobalIndex);
                    errorEle.AddErrorDescription("VIF field PD_Power_As_Source is not updated.");
                }
            }
            catch (Exception e)
            {
                // An exception is only logged, and errors already added to errorEle stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, "SourceTestsRev3->Validate_PDP()" + e, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Method for rounding up each number to the next multiple of the given limit
        /// </summary>
        /// <param name="value">input value</param>
        /// <param name="noOfDigits">no of digits value</param>
        /// <param name="roundDownLimit">rounddown limit value</param>
        /// <returns></returns>
        public double RoundUp_Custom(double value, int noOfDigits, int roundDownLimit = 1)
        {
            double scale = 0;
            double max_value = 0;
            try
            {
                // The value is first truncated, not rounded, to noOfDigits decimals, then raised
                // to the next multiple of roundDownLimit in those units, then scaled back. For
                // example, 2.487 with 3 digits and limit 10 becomes 2487, then 2490, then 2.49,
                // and 2.4899 also gives 2.49. With the default limit of 1, the ceiling of the
                // already truncated integer changes nothing, so the method only truncates.
                scale = Math.Pow(10, noOfDigits);//10 ^ 3 =1000 
                max_value = Math.Truncate(value * scale);
                max_value = (Math.Ceiling(max_value / roundDownLimit) * roundDownLimit) / scale;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, "Extension=>RoundDown()" + e, DebLogIdentifier.Primary);
            }
            return max_value;
        }

        /// <summary>
        /// Method for rounding down each number to the next multiple of the given limit
        /// </summary>
        /// <param name="value">input value</param>
        /// <param name="noOfDigits">no of digits value</param>
        /// <param name="roundDownLimit">rounddown limit value</param>
        /// <returns></returns>
        public double RoundDown_Custom(double value, int noOfDigits, int roundDownLimit)
        {
            double scale = 0;
            double max_value = 0;
            try
            {
                // The value gets the same truncation to noOfDigits decimals, then is floored to a
                // multiple of roundDownLimit. For example, 2.487 with 3 digits and limit 50 gives
                // 2487, 49 whole steps, 2450 and 2.45; with limit 10 it gives 2.48.
                scale = Math.Pow(10, noOfDigits);//10 ^ 3 =1000 
                max_value = Math.Truncate(value * scale);
                double stepCount = Math.Floor(max_value / roundDownLimit);
                max_value = (stepCount * roundDownLimit) / scale;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, "Extension=>RoundDown()" + e, DebLogIdentifier.Primary);
            }
            return max_value;
        }

        /// <summary>
        /// Scans pdMsgCollec from list position startIndex and returns the ActualGlobalIndex, not
        /// the list position, of the first message of the type selected by
        /// ModuleHelper.PDMFWImpleConfig: GET_PPS_STATUS or STATUS when it is set, GET_BATT_CAP
        /// otherwise. Returns -1 for a null list, a startIndex at or past the end, or no match.
        /// </summary>
        public int GetNextIndexOfGrpCmdPacket(List<PDMessage> pdMsgCollec, int startIndex)
        {
            int retVal = -1;
            if (pdMsgCollec != null)
            {
                for (int i = startIndex; i < pdMsgCollec.Count; i++)
                {
                    PDMessage tempMsg = pdMsgCollec[i];
                    if (ModuleHelper.PDMFWImpleConfig)
                    {
                        if (tempMsg.msgTypeSec == MsgTypeSec.GET_PPS_STATUS || tempMsg.msgTypeSec == MsgTypeSec.STATUS)
                        {
                            retVal = tempMsg.ActualGlobalIndex;
                            break;
                        }
                    }
                    else
                    {
                        if (tempMsg.msgTypeSec == MsgTypeSec.GET_BATT_CAP)
                        {
                            retVal = tempMsg.ActualGlobalIndex;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Measures the gap from the end of the last ACK-category message before the DUT keep-alive
        /// request to the start of that request, and passes when the gap is at most
        /// tSinkEPRKeepAlive_max.
        /// </summary>
        public void TimeDiffCheck_EPR_KeepAlive(PDTestResult objtestCase_Check4, PDMessage keepAliveDUTReq, List<PDMessage> msgList)
        {
            try
            {
                // FindLast takes the ACK at the highest list position whose global index precedes
                // the request, so when msgList is in capture order this is the ACK closest before
                // the request.
                PDMessage eprKeepAliveAckMsg = msgList.FindLast(x => x.m_MsgCategory == MsgCatagory.ACK && x.ActualGlobalIndex < keepAliveDUTReq.ActualGlobalIndex);
                objtestCase_Check4.MapPacketDetails(keepAliveDUTReq, objtestCase_Check4);

                // Math.Abs keeps the gap positive whatever the timestamp order; an ACK ending at
                // 1.200 s and a request starting at 1.450 s give 0.25 s.
                double tDutEprKeepAlive = Math.Abs(keepAliveDUTReq.dStartTime - eprKeepAliveAckMsg.dStopTime);
                if (tDutEprKeepAlive <= PDSpecLimits.tSinkEPRKeepAlive_max)
                {
                    objtestCase_Check4.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    objtestCase_Check4.UpdateTestResult(TestResult.Fail);
                }
                // Both descriptions are added whatever the outcome, so the report always shows the
                // measured gap and the two timestamps behind it.
                objtestCase_Check4.UpdateTestDesc(string.Format("Measured time difference is {0}s, Expected is within {1}s",
                    Math.Round(tDutEprKeepAlive, 3), PDSpecLimits.tSinkEPRKeepAlive_max));

                objtestCase_Check4.UpdateTestDesc(string.Format("Time measured using {0} s  and {1} s  at protocol index {2}",
                   eprKeepAliveAckMsg.dStopTime, keepAliveDUTReq.dStartTime, keepAliveDUTReq.ActualGlobalIndex));

                
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Finds the EPR_Mode sequence on SOP between AMS indices iStAMS and iSpAMS. When that
        /// sequence completed, the method validates the Enter request and its response. Returns the
        /// sequence found, possibly incomplete, or null.
        /// </summary>
        public AtomicMessageSequence CheckEPREnterSequence(int iStAMS, int iSpAMS, PDTestResult asrt2Res, PDTestResult testCondRes, bool isTstrInit = true, bool checkDataField = true)
        {
            AtomicMessageSequence eprEnter = null;
            try
            {
                // Failures are graded by who initiated the entry: Warning when the tester
                // initiated it, Fail when the PUT did.
                TestResult tResult = TestResult.Fail;
                string lblInitBy = "PUT";
                if (isTstrInit)
                {
                    lblInitBy = "Tester";
                    tResult = TestResult.Warning;
                }
                GetDesiredAMS_Param objAmsEprEnter = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode, SOP_TYPE.SOP, false);
                eprEnter = GetDesiredAMS(objAmsEprEnter, isTstrInit);
                if (eprEnter != null)
                {
                    if (eprEnter.AMSCompletionStatus == AMSStatus.COMP_SUCCESS)
                    {
                        // The first element must have been matched to a captured message; a
                        // negative index means the sequence reports success without one.
                        int ind = eprEnter.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (ind < 0)
                        {
                            asrt2Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt2Res.UpdateTestResult(tResult);
                        }
                        else
                        {
                            // The response check gets !isTstrInit because the reply comes from the
                            // other side: a tester request is answered by the PUT, so that reply
                            // is graded Fail, and a PUT request is answered by the tester, so that
                            // reply is graded Warning.
                            PDMessage rcvdEnterMsg = EPREnterFieldsValidation(asrt2Res, eprEnter, checkDataField);
                            EPREnterRespValidation(asrt2Res, eprEnter, !isTstrInit);                            
                        }
                    }
                    else
                    {
                        // A sequence that was found but did not complete is reported through
                        // UpdateInComplete_Seq on the assertion result, and its messages are not
                        // checked.
                        UpdateInComplete_Seq(asrt2Res, eprEnter);
                    }
                }
                else 
                {
                    // When the first lookup finds nothing, a second lookup with other arguments is
                    // tried. A hit there is still reported as incomplete, and that sequence is
                    // what the method returns.
                    eprEnter = GetDesiredAMS(objAmsEprEnter, true, 0, AMSStatus.COMP_SUCCESS, false);
                    if (eprEnter != null)
                    {
                        UpdateInComplete_Seq(asrt2Res, eprEnter);
                    }
                    else 
                    {
                        // This description goes to the test-condition result, not the assertion
                        // result.
                        testCondRes.UpdateTestDesc("Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        // No entry sequence at all: the condition takes the failure result chosen
                        // above.
                        testCondRes.UpdateTestResult(tResult);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, and the method returns whatever sequence was found before
                // the failure.
                LogExceptionIntoDebugLogger(e);
            }
            return eprEnter;
        }

        /// <summary>
        /// Treats the first element's ObtainedPDMsgIndex as a position in the port A TotalmsgList
        /// and maps that message as the Enter request. It checks that the Action field equals Enter
        /// and, unless checkDataField is false, that the Data field equals 140. Returns the
        /// message, or null if an exception is logged.
        /// </summary>
        public PDMessage EPREnterFieldsValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent, bool checkDataField = true)
        {
            PDMessage rcvdEnterMsg = null;
            try
            {
                int ind = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                
                rcvdEnterMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[ind];
                asrt2Res.MapPacketDetails(rcvdEnterMsg, null, null, true, "Enter fields validation");                
                CheckPDOElement(asrt2Res, PDOEnum.Action, (double)eprModeActionCode.Enter, rcvdEnterMsg);

                if(checkDataField)
                    CheckPDOElement(asrt2Res, PDOEnum.Data, 140, rcvdEnterMsg);
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return rcvdEnterMsg;
        }

        /// <summary>
        /// Takes the message matched to the second sequence element as the reply to the Enter
        /// request. Failures are graded Warning when isTester is true and Fail otherwise. Returns
        /// the reply, which may be null.
        /// </summary>
        public PDMessage EPREnterRespValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent, bool isTester)
        {
            PDMessage rcvdEnterMsg = null;
            try
            {
                int ind = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                rcvdEnterMsg = DataStrmService.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);
                TestResult tResult = TestResult.Fail;
                string lblInitBy = "PUT";
                if (isTester)
                {
                    lblInitBy = "Tester";
                    tResult = TestResult.Warning;
                }
                if (rcvdEnterMsg != null)
                {
                    // An extended EPR_Mode reply must carry Action Enter_Ack and Data 0. A reply
                    // of any other type than EPR_Mode or EPR_Attention leaves asrt2Res unchanged.
                    if (rcvdEnterMsg.msgType == MsgType.EXT_ && rcvdEnterMsg.msgTypeSec == MsgTypeSec.EPR_Mode)
                    {
                        CheckPDOElement(asrt2Res, PDOEnum.Action, (double)eprModeActionCode.Enter_Ack, rcvdEnterMsg, 0, false);
                        CheckPDOElement(asrt2Res, PDOEnum.Data, 0, rcvdEnterMsg, 0, false);
                    }
                    else if (rcvdEnterMsg.msgType == MsgType.EXT_ && rcvdEnterMsg.msgTypeSec == MsgTypeSec.EPR_Attention)
                    {
                        // An EPR_Attention reply always records the non-pass grade. Data values 4
                        // and 0 only give a shorter description; any other value adds the value
                        // and its Desc.
                        PDOElement ackDataReceived = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(rcvdEnterMsg.PdoList, PDOEnum.Data, out ackDataReceived);
                        if (ackDataReceived.PdoType == PDOEnum.Data)
                        {
                            if (ackDataReceived.ParamValue == 4 || ackDataReceived.ParamValue == 0)
                            {
                                asrt2Res.UpdateTestResult(tResult);
                                asrt2Res.UpdateTestDesc(string.Format("{0} responds with {1}", lblInitBy, rcvdEnterMsg));
                            }
                            else
                            {
                                asrt2Res.UpdateTestResult(tResult);
                                asrt2Res.UpdateTestDesc(string.Format("{0} responds with {1}. Data field: {2} {3}", lblInitBy, rcvdEnterMsg,
                                  ackDataReceived.ParamValue, ackDataReceived.Desc));
                            }
                        }
                        else
                        {
                            // If the payload has no Data element, only the missing-field message
                            // is recorded.
                            asrt2Res.UpdateTestResult(tResult);
                            asrt2Res.UpdateTestDesc("Data field is missing");
                        }
                    }
                }
                else
                {
                    // A null result from GetMessageFromTotallist is reported as a missing reply.
                    asrt2Res.UpdateTestResult(tResult);
                    asrt2Res.UpdateTestDesc(lblInitBy + " response message not found.");
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return rcvdEnterMsg;
        }       

        /// <summary>
        /// Looks inside eprEnter for the EPR_Enter_Success child sequence. When that child's first
        /// message is an extended EPR_Mode_Success, the method checks Action Enter_Success and Data
        /// 0 and times the message against the Enter request. Returns that message, or null when
        /// eprEnter is null, the child is missing, or the message is of another type.
        /// </summary>
        public PDMessage EPREnterSuccessSeqCheck(PDTestResult asrt3Res, AtomicMessageSequence eprEnter, bool isTester = false)
        {
            PDMessage eprModeKeepAckMsg = null;
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param objAmsEprEnterSuccess = new GetDesiredAMS_Param(AMSName.EPR_Enter_Success, SOP_TYPE.SOP, false);
                    AtomicMessageSequence eprSuccess = eprEnter.GetDesiredChildList(objAmsEprEnterSuccess);
                    if (eprSuccess != null)
                    {
                        int ind = eprSuccess.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage eprAckMsg = null;
                        eprAckMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[ind];
                        // A message of any other type at that position leaves asrt3Res untouched.
                        if (eprAckMsg != null && eprAckMsg.msgType == MsgType.EXT_ && eprAckMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Success)
                        {
                            eprModeKeepAckMsg = eprAckMsg;
                            asrt3Res.MapPacketDetails(eprAckMsg, null, null, true, "EPR success");
                            CheckPDOElement(asrt3Res, PDOEnum.Action, (double)eprModeActionCode.Enter_Success, eprAckMsg, 0, isTester);
                            CheckPDOElement(asrt3Res, PDOEnum.Data, 0, eprAckMsg, 0, isTester);
                            // Timing starts from the GoodCRC of the Enter request, taken from
                            // GoodCRCInd of the parent's first element, not from the request
                            // itself. The tEnterEPR_Max limit is multiplied by 1000 before being
                            // passed to ValidateTimeDiff.
                            int eprReqInd = eprEnter.ExpAMS.AmsElement[0].GoodCRCInd;
                            PDMessage eprReqMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[eprReqInd];
                            ValidateTimeDiff(asrt3Res, eprReqMsg, eprAckMsg, 0, PDSpecLimits.tEnterEPR_Max* 1000, true, "", "", true);
                            asrt3Res.MapPacketDetails(eprAckMsg, null, null, true);
                        }
                    }
                    else
                    {
                        // A missing success child is a Fail whatever isTester is.
                        asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc(string.Format("Check the {0} and confirm the failure",
                        AMSName.EPR_Enter_Success.DeclaredName()));
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return eprModeKeepAckMsg;
        }

        /// <summary>
        /// Checks the Discover Identity exchange on SOP'. It looks first for a child of eprEnter,
        /// and if there is none, it searches the AMS range iStAMS to iSpAMS with GetDesiredAMS. A
        /// null eprEnter records nothing.
        /// </summary>
        public void DUTVDMValidation(PDTestResult asrt3Res, AtomicMessageSequence eprEnter, int iStAMS, int iSpAMS)
        {
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param objAMS = new GetDesiredAMS_Param(AMSName.Discover_Id_SOP, SOP_TYPE.SOP_PRIME, false);
                    AtomicMessageSequence dutVdm = eprEnter.GetDesiredChildList(objAMS);
                    if (dutVdm != null)
                    {
                        int iDiscoIdInd = dutVdm.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index means no captured message was matched to the request
                        // element, which is graded Warning.
                        if (iDiscoIdInd < 0)
                        {
                            asrt3Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt3Res.UpdateTestResult(TestResult.Warning);
                        }
                        else
                        {
                            PDMessage DutReqMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[iDiscoIdInd];
                            asrt3Res.MapPacketDetails(DutReqMsg, null, null, true, "DUT initiates Discover Id SOP'");

                            //VDM responses received from tester
                            if (dutVdm.ExpAMS.AmsElement.Count > 1)
                            {
                                // The tester reply is validated only when a second element exists
                                // and its index is positive. An index of 0 or below gives the
                                // 'couldn't capture' Warning, and a sequence with a single element
                                // adds nothing further.
                                int iDiscoIdRespInd = dutVdm.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                if (iDiscoIdRespInd > 0)
                                {
                                    PDMessage TstrRespMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[iDiscoIdRespInd];
                                    ValidateVDMRespPayload(asrt3Res, TstrRespMsg);
                                }
                                else
                                {
                                    asrt3Res.UpdateTestResult(TestResult.Warning);
                                    asrt3Res.UpdateTestDesc("Couldn't capture VDM discover Id response");
                                }
                            }
                        }
                    }
                    else
                    {
                        // The range search passes false and COMP_SUCCESS. A hit is reported as a
                        // tester-sent Discover_Id with Pass, and no hit is reported as a Fail.
                        GetDesiredAMS_Param objAmsDiscoverId = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Discover_Id_SOP, SOP_TYPE.SOP_PRIME, false);
                        AtomicMessageSequence objAMSCurrent = GetDesiredAMS(objAmsDiscoverId, false, 0, AMSStatus.COMP_SUCCESS, false);
                        if (objAMSCurrent != null)
                        {
                            asrt3Res.UpdateTestResult(TestResult.Pass);
                            asrt3Res.UpdateTestDesc(string.Format("{0} sent {1} message", OriginType.Tester.DeclaredName(), VDM_CMD.Discover_Id.DeclaredName()));
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.Fail);
                            asrt3Res.UpdateTestDesc("UUT did not initiate the Discover ID message / Check the Discover ID AMS");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// An ACK reply must carry VDM command type ACK and a first discovered SVID of PD3_0, both
        /// checked with the extra argument 4. Any other command type is recorded as a Warning that
        /// names the message.
        /// </summary>
        private void ValidateVDMRespPayload(PDTestResult testCondRes, PDMessage TstrRespMsg)
        {
            try
            {
                testCondRes.MapPacketDetails(TstrRespMsg, null, null, true, "Tester VDM response");
                if (TstrRespMsg.vdmCmdType == VDM_CMD_Type.ACK)
                {
                    CheckPDOElement(testCondRes, PDOEnum.Header_structured_VDM_command_type, (double)VDMCommandType.ACK, TstrRespMsg, 4);
                    CheckPDOElement(testCondRes, PDOEnum.Header_1st_discover_svid, (double)SvidValue.PD3_0, TstrRespMsg, 4);
                }
                else
                {
                    testCondRes.UpdateTestResult(TestResult.Warning);
                    testCondRes.UpdateTestDesc(string.Format("Tester responds with {0}", TstrRespMsg));
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Expects the EPR_Source_Capabilities child of eprEnter to hold, in order, the source
        /// capabilities, a DATA message as the request and a CTR message as the wait. Returns that
        /// child sequence or null.
        /// </summary>
        public AtomicMessageSequence EPRSourceCapValidation_WaitMsgForReq(PDTestResult asrt3Res, AtomicMessageSequence eprEnter, bool isTester, bool checkAMSCompletionstaus = false)
        {
            AtomicMessageSequence ObjAMS = null;
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param objAmsEprSrcCapDiff = new GetDesiredAMS_Param(AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP, false, isTester);
                    ObjAMS = eprEnter.GetDesiredChildList(objAmsEprSrcCapDiff);
                    if (ObjAMS != null)
                    {
                        // sz counts the expected elements. Zero means the capabilities packet is
                        // missing (Warning), while a completed sequence with fewer than two or
                        // three elements is a Fail.
                        int sz = ObjAMS.ExpAMS.AmsElement.Count;
                        if (sz > 0)
                        {
                            int indexSrcPdo = ObjAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage eprSrcCapPdoMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[indexSrcPdo];
                            asrt3Res.MapPacketDetails(eprSrcCapPdoMsg, null, null, true, "EPR Source capabilities");
                            PDMessage successMsg = GetEPRModeSuccessMsg(eprEnter, isTester);
                            // Pass is recorded before the request and wait are examined, and a
                            // later failure in this branch adds Fail to the same result.
                            if (ObjAMS.AMSCompletionStatus == AMSStatus.COMP_SUCCESS)
                            {
                                asrt3Res.UpdateTestResult(TestResult.Pass);
                                if (sz > 1)
                                {
                                    var indexSrcReq = ObjAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage eprSrcCapReqMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[indexSrcReq];
                                    if (eprSrcCapReqMsg != null)
                                    {
                                        // Only the broad type is checked, so any DATA message
                                        // counts as the request and, further in, any CTR message
                                        // counts as the wait.
                                        if (eprSrcCapReqMsg.msgType == MsgType.DATA)
                                        {
                                            if (sz > 2)
                                            {
                                                var indexSrcWait = ObjAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage eprSrcCapWaitMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[indexSrcWait];
                                                if (eprSrcCapWaitMsg != null)
                                                {
                                                    if (eprSrcCapWaitMsg.msgType == MsgType.CTR)
                                                    {
                                                        asrt3Res.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        asrt3Res.UpdateTestDesc(string.Format("Expected is {0} but received is {1} at the protocol index {2} ", MsgType.CTR.DeclaredName(), eprSrcCapWaitMsg.msgType.DeclaredName(), eprSrcCapWaitMsg.ActualGlobalIndex));
                                                        asrt3Res.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    asrt3Res.UpdateTestDesc("Wait message missing in the EPR_Source_Capabilities AMS");
                                                    asrt3Res.UpdateTestResult(TestResult.Warning);
                                                }
                                            }
                                            else
                                            {
                                                asrt3Res.UpdateTestDesc("Check the EPR_Source_Capabilities AMS and confirm the failure");
                                                asrt3Res.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            asrt3Res.UpdateTestDesc(string.Format("Expected is {0} but received is {1} at the protocol index {2} ", MsgType.DATA.DeclaredName(), eprSrcCapReqMsg.msgType.DeclaredName(), eprSrcCapReqMsg.ActualGlobalIndex));
                                            asrt3Res.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        asrt3Res.UpdateTestDesc("Request message missing in the EPR_Source_Capabilities AMS");
                                        asrt3Res.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    asrt3Res.UpdateTestDesc("Check the EPR_Source_Capabilities AMS and confirm the failure");
                                    asrt3Res.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                // An incomplete sequence is a Fail that names its AMS index, and
                                // its later elements are not examined.
                                asrt3Res.UpdateTestResult(TestResult.Fail);
                                asrt3Res.UpdateTestDesc(string.Format("Check the EPR_Source_Capabilities AMS with AMS index {0}", ObjAMS.AmsIndex));
                            }
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.Warning);
                            asrt3Res.UpdateTestDesc("EPR Source capabilities packet is missing");
                        }
                    }
                    else
                    {
                        // A missing child is a Warning when isTester is true and a Fail otherwise.
                        if(isTester)
                            asrt3Res.UpdateTestResult(TestResult.Warning);
                        else
                            asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc("EPR Source capabilities is missing");
                    }
                }
                else
                {
                    // A null eprEnter records Fail without a description.
                    asrt3Res.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return ObjAMS;
        }


        /// <summary>
        /// Finds the EPR_Source_Capabilities child of eprEnter, times its first message from the
        /// EPR_Mode success message and checks its voltages with CheckVoltageValueForAMS. The
        /// sequence's completion is graded only when checkAMSCompletionstaus is true. Returns the
        /// child sequence or null, and a null eprEnter records nothing.
        /// </summary>
        public AtomicMessageSequence EPRSourceCapValidation(PDTestResult asrt3Res, AtomicMessageSequence eprEnter, bool isTester = false, bool checkAMSCompletionstaus = false)
        {
            AtomicMessageSequence ObjAMS = null;
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param objAmsEprSrcCapDiff = new GetDesiredAMS_Param(AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP, false, isTester);
                    ObjAMS = eprEnter.GetDesiredChildList(objAmsEprSrcCapDiff);
                    if (ObjAMS != null)
                    {
                        int indexSrcPdo = ObjAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // An index of 0 or below is reported as a missing packet with a Warning,
                        // and no timing or voltage check runs.
                        if (indexSrcPdo > 0)
                        {
                            PDMessage eprSrcCapPdoMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[indexSrcPdo];
                            asrt3Res.MapPacketDetails(eprSrcCapPdoMsg, null, null, true, "EPR Source capabilities");
                            // The start message comes from GetEPRModeSuccessMsg with the same
                            // isTester, and the tFirstSourceCap_Max limit is multiplied by 1000
                            // before being passed to ValidateTimeDiff.
                            PDMessage successMsg = GetEPRModeSuccessMsg(eprEnter, isTester);
                            ValidateTimeDiff(asrt3Res, successMsg, eprSrcCapPdoMsg, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, true, "", "", false);
                            
                            CheckVoltageValueForAMS(ObjAMS, asrt3Res);
                            
                            if (checkAMSCompletionstaus)
                            {
                                if (ObjAMS.AMSCompletionStatus == AMSStatus.COMP_SUCCESS)
                                {
                                    asrt3Res.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    asrt3Res.UpdateTestResult(TestResult.Fail);
                                    asrt3Res.UpdateTestDesc(string.Format("Check the EPR_Source_Capabilities AMS with AMS index {0}", ObjAMS.AmsIndex));
                                }
                            }
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.Warning);
                            asrt3Res.UpdateTestDesc("EPR Source capabilities packet is missing");
                        }
                    }
                    else
                    {
                        // Same grading as the wait variant: a missing child is a Warning when
                        // isTester is true and a Fail otherwise.
                        if (isTester)
                            asrt3Res.UpdateTestResult(TestResult.Warning);
                        else
                            asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc("EPR Source capabilities is missing");
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return ObjAMS;
        }



        /// <summary>
        /// Returns the first captured message of eprEnter's EPR_Enter_Success child, looked up with
        /// the given isTester, without checking its type. Returns null when the child is missing or
        /// when an exception is logged, which includes the case of a null eprEnter.
        /// </summary>
        public PDMessage GetEPRModeSuccessMsg(AtomicMessageSequence eprEnter, bool isTester = false)
        {
            PDMessage eprModeKeepAckMsg = null;
            try
            {
                GetDesiredAMS_Param objAmsEprEnterSuccess = new GetDesiredAMS_Param(AMSName.EPR_Enter_Success, SOP_TYPE.SOP, false, isTester);
                AtomicMessageSequence eprSuccess = eprEnter.GetDesiredChildList(objAmsEprEnterSuccess);
                if (eprSuccess != null)
                {
                    int ind = eprSuccess.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage eprAckMsg = null;
                    eprAckMsg = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[ind];
                    eprModeKeepAckMsg = eprAckMsg;
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return eprModeKeepAckMsg;
        }
    }
}
