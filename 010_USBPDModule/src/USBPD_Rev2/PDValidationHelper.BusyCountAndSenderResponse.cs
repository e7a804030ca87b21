/*
 * Checks captured USB PD traffic against test expectations and writes the outcomes into
 * PDTestResult objects or return values. One method compares a sender's Source_Capabilities PDOs,
 * pairing them by position with the VIF-declared source PDOs. Another repeatedly looks up a VDM
 * response AMS and sets a ref flag that HandleBusyCountFailure later turns into a failure. Other
 * methods compare PPS request voltages, find the latest Source_Capabilities before a
 * procedure-start marker, and check a Request's voltage, current and spacing (through
 * CalculateTimeDiff) and a sender's response time. Every method catches exceptions and logs them,
 * so callers get the default false, null or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using AMSProgTypeSecondaryEnum = SelvaDex.MsgTypeSec;

namespace USB_PDModule.USBPD_Rev2

{
    public partial class PDValidationHelper
    {

        #region Public Method

        /// <summary>
        /// Checks the Source Caps message with TestPlan VIF data.
        /// </summary>
        /// <returns></returns>
        public bool CheckSourceCapwithVIF(PDMessage sourceCaps)
        {
            // Stays false when the message is not a non-tester Source_Capabilities, when the PDO
            // counts differ, or when every paired VIF entry is Battery or Variable, because no
            // branch assigns it then.
            bool bresult = false;
            try
            {
                //discards Source caps AMS & Rev-D check
                if (sourceCaps.msgType == MsgType.Source_Capabilities && sourceCaps.IsTesterMsg == false)
                {
                    // The VIF source PDOs are narrowed in order: dummy entries are removed, then
                    // EPR entries, then (in the Unchunked case below) the result passes through
                    // GetFixedPdoVIF. The count comparison further down is made against whatever
                    // remains.
                    Dictionary<int, VIFComplexType> dictVIFDatas = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;

                    #region remove "Dummy Pdo" & EPR PDOs from VIF Dictionary based on EPR mode cap

                    // remove "Dummy Pdo" from VIF Dictionary
                    dictVIFDatas = RemoveDummyPDOFromVIFData(dictVIFDatas);

                    // remove EPR PDOs from VIF Dictionary base on EPR mode cap
                    dictVIFDatas = RemoveEPRVIFData(dictVIFDatas);

                    #endregion

                    // Get all the PDOs from Source Caps
                    var header = SelvaDex.UsbPDHelper.GetHeaderDetails(sourceCaps.Header, sourceCaps.sopType, sourceCaps.msgType);
                    var xUnChunked = header.GetPDOElement(PDOEnum.Unchunked, "");
                    // When the header's Unchunked element decodes to exactly 2, the GetFixedPdoVIF
                    // step is skipped and the dictionary keeps all entries that survived the dummy
                    // and EPR removal.
                    if ((int)xUnChunked.DecValue != 2)// If special message then not necessary to remove fixed pdos from vif
                    {
                        dictVIFDatas = ModuleHelper.GetFixedPdoVIF(dictVIFDatas);
                    }
                    // Pairing is positional, so the counts must match exactly. For example, 3 PDOs
                    // in the message against 4 VIF entries returns false without any field
                    // comparison.
                    if (sourceCaps.PdoList.Count == dictVIFDatas.Count)
                    {
                        //Checking with Fixed PDOs from Source Cap with Fixed PDOs from VIF
                        int index = 0;
                        // VIF entries are visited in dictionary enumeration order, and index
                        // selects the message PDO at the same position. Each path must advance
                        // index exactly once per entry.
                        foreach (KeyValuePair<int, VIFComplexType> item in dictVIFDatas)
                        {
                            PowerSupplyType? xCompPowerType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompPowerSupplytype);

                            if (xCompPowerType != null)
                            {
                                bool bStopCheck = false;
                                switch (xCompPowerType)
                                {
                                    case PowerSupplyType.Battery:
                                    case PowerSupplyType.Variable:
                                        // no need to check for Battery and Variable cases
                                        index++;
                                        // continue skips the shared index++ at the bottom of the
                                        // loop, so index is advanced here instead. Without it, the
                                        // next VIF entry would be paired with the wrong message
                                        // PDO.
                                        continue;

                                    case PowerSupplyType.FixedSupply:
                                        {
                                            PDOElement xSupplyType = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.supply_type);
                                            PowerSupplyType SourceType = UsbPDHelper.GetSupplyType(xSupplyType.ParamValue);
                                            PDOElement xPDOVoltage = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Voltage);
                                            PDOElement xPDOMaxCurr = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Max_Current);
                                            PDOElement xPDOPeakCurr = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Peak_Current);

                                            PowerSupplyType? compPowerSupType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompPowerSupplytype);
                                            VIFElementClass vifVoltage = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompVoltage);
                                            VIFElementClass vifMaxCurr = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompMaxCurrent);
                                            PeakCurrentCapability vifPeakCurrent = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompPeakCurrentCapability);
                                            // Rounding writes back into the message's own
                                            // PDOElements, so values reading sourceCaps afterwards
                                            // see them at 3 decimals. Only the PDO side is rounded
                                            // before the exact == comparison with the VIF decoded
                                            // values.
                                            xPDOVoltage.DecValue = Math.Round(xPDOVoltage.DecValue, 3);
                                            xPDOMaxCurr.DecValue = Math.Round(xPDOMaxCurr.DecValue, 3);
                                            xPDOPeakCurr.DecValue = Math.Round(xPDOPeakCurr.DecValue, 3);

                                            if (vifVoltage != null && vifMaxCurr != null && compPowerSupType != null)
                                            {
                                                // All four fields must match. Peak current is
                                                // compared as integers, with the PDO's decoded value
                                                // truncated and the VIF PeakCurrentCapability enum
                                                // cast to int. A single mismatch sets false and
                                                // stops the loop, so later PDOs are never checked.
                                                if (SourceType == compPowerSupType.Value && xPDOVoltage.DecValue == vifVoltage.DecodedVal &&
                                                    xPDOMaxCurr.DecValue == vifMaxCurr.DecodedVal && (int)xPDOPeakCurr.DecValue == (int)vifPeakCurrent)
                                                {

                                                    bresult = true;
                                                }
                                                else
                                                {
                                                    bresult = false;
                                                    bStopCheck = true;
                                                }
                                            }
                                            else
                                            {
                                                // If any needed VIF element is absent, the check
                                                // counts as passed and the loop stops, leaving the
                                                // remaining PDOs unchecked.
                                                bresult = true;
                                                bStopCheck = true;
                                            }
                                        }
                                        break;
                                        case PowerSupplyType.Augumented:
                                        {
                                            PDOElement xSupplyType = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.supply_type);
                                            var sourceType = UsbPDHelper.GetSupplyType(xSupplyType.ParamValue);

                                            PDOElement xPPSType = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.ProgrammableType);
                                            var sourcePPSType = UsbPDHelper.GetPPSSupplyType(xPPSType.ParamValue);
                                            PDOElement xPDOMaxCurr, xPDOMaxVolt, xPDOMinVolt;
                                            // A PDO whose programmable type is AugumentedPower
                                            // leaves the switch without touching bresult or
                                            // bStopCheck. The result keeps the previous entry's
                                            // value, and index still advances at the bottom.
                                            if (sourcePPSType == ProgrammablePowerSupplyType.AugumentedPower)
                                            {
                                                // Skipping PPS Power data profile verification
                                                break;
                                            }

                                            xPDOMaxCurr = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Max_Current);
                                            xPDOMaxVolt = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Max_Voltage);
                                            xPDOMinVolt = sourceCaps.PdoList[index].GetPDOElement(PDOEnum.Min_Voltage);

                                            PowerSupplyType? compPowerSupType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompPowerSupplytype);
                                            ProgrammablePowerSupplyType? compProgramPowerSupType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompProgrammablePowerSupplytype);
                                            VIFElementClass vifMaxCurr = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompMaxCurrent);
                                            VIFElementClass vifMaxVoltage = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompMaxVoltage);
                                            VIFElementClass vifMinVoltage = item.Value.GetVifElement(USB_PD_Module_C2_Enums.CompMinVoltage);

                                            xPDOMaxCurr.DecValue = Math.Round(xPDOMaxCurr.DecValue, 3);
                                            xPDOMaxVolt.DecValue = Math.Round(xPDOMaxVolt.DecValue, 3);
                                            xPDOMinVolt.DecValue = Math.Round(xPDOMinVolt.DecValue, 3);

                                            if (compPowerSupType != null && compProgramPowerSupType != null && vifMaxCurr != null && vifMaxVoltage != null && vifMinVoltage != null)
                                            {
                                                // Supply type, programmable type, maximum current
                                                // and both voltage limits must all be equal. A
                                                // mismatch ends the loop with false, and missing VIF
                                                // elements end it with true.
                                                if (sourceType == compPowerSupType.Value && sourcePPSType == compProgramPowerSupType.Value && xPDOMaxCurr.DecValue == vifMaxCurr.DecodedVal &&
                                                    xPDOMaxVolt.DecValue == vifMaxVoltage.DecodedVal && xPDOMinVolt.DecValue == vifMinVoltage.DecodedVal)
                                                {

                                                    bresult = true;
                                                }
                                                else
                                                {
                                                    bresult = false;
                                                    bStopCheck = true;
                                                }
                                            }
                                            else
                                            {
                                                bresult = true;
                                                bStopCheck = true;
                                            }
                                        }
                                        break;
                                        default:
                                            break;
                                }

                                // This break leaves the foreach. The break inside the switch only
                                // leaves the switch.
                                if (bStopCheck)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // A VIF entry without a power supply type counts as a pass. Unlike
                                // the switch cases, it does not stop the loop.
                                bresult = true;
                            }
                            index++;
                        }
                    }
                    else
                    {
                        bresult = false;
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Error);
            }
            // The value returned is the one set by the last entry processed, or by the entry that
            // stopped the loop. For example, entries that pass, pass, then mismatch return false.
            return bresult;
        }
        /// <summary>
        /// Calculates the nearest PPS requested value is return.
        /// </summary>
        /// <param name="voltage"></param>
        /// <returns></returns>
        public double GetProgVltRange(double voltage)
        {
            try
            {
                // The voltage is bucketed by upper bounds checked in order. 10.5 gives 9, 12.5
                // gives 15, 20.8 gives 20, and anything at or below 11, including 0 or negative
                // values, gives 9.
                if (voltage <= 11)
                {
                    return 9;
                }

                if (voltage <= 16)
                {
                    return 15;
                }

                if (voltage <= 21)
                {
                    return 20;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}", DebLogIdentifier.Error);
            }

            // Voltages above 21 fall through and are returned unchanged. For example, 28 returns
            // 28.
            return voltage;

        }

        /// <summary>
        /// Validates the provided Discoverd ID with real time responces.
        /// </summary>
        /// <param name="pdMsgCollec"></param>
        /// <param name="currAMS"></param>
        /// <param name="sopType"></param>
        /// <returns></returns>
        public PDMessage ValidateDiscoverID_nBusyCount(List<PDMessage> pdMsgCollec, int stAMSIndex, int spAMSIndex, NorveVo.AMS_validation.AMSName currAMS, SOP_TYPE sopType, bool isTesterInitAMS, bool isAmsStatus, ref bool isVDMBusyResp)
        {
            // Holds the last response found by any iteration. An iteration whose AMS has one
            // element or fewer leaves the previous value in place.
            PDMessage vdmInitRespPdMsg = null;
            int nRespIndex = 0;
            int i = 0;
            try
            {
                // Runs at most nBusyCount + 1 times, passing the loop counter to GetDesiredAMS as
                // well. The loop only continues when the response is a non-tester message that is
                // neither a VDM ACK/NAK nor NOT_SUPPORTED.
                for (i = 0; i <= PDSpecLimits.nBusyCount; i++)
                {
                    NorveVo.AMS_validation.GetDesiredAMS_Param desParams = new NorveVo.AMS_validation.GetDesiredAMS_Param(stAMSIndex, spAMSIndex, currAMS, sopType);
                    NorveVo.AMS_validation.AtomicMessageSequence objResponseAMS = GetDesiredAMS(desParams, isTesterInitAMS, i, NorveVo.AMS_validation.AMSStatus.AMS_Success, isAmsStatus, true, AMSStatus_Secondary.AMS_Success);
                    if (objResponseAMS != null)
                    {
                        if (objResponseAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            nRespIndex = objResponseAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                            // The response is taken from the AMS's second element. An obtained
                            // index of 0 is treated the same as no response and yields null.
                            vdmInitRespPdMsg = (nRespIndex > 0) ? pdMsgCollec[nRespIndex] : null;
                        }


                        if (vdmInitRespPdMsg != null && vdmInitRespPdMsg.IsTesterMsg == false)
                        {
                            if (vdmInitRespPdMsg.msgType == MsgType.VDM)
                            {
                                if (vdmInitRespPdMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK ||
                                    vdmInitRespPdMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)
                                {
                                    // An ACK or NAK ends the search. A VDM with any other command
                                    // type keeps the loop going with the next counter value.
                                    break;
                                }
                            }
                            else if (vdmInitRespPdMsg.msgType == MsgType.NOT_SUPPORTED)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A missing response, or a message sent by the tester, ends the search
                            // with i at its current value.
                            break;
                        }
                    }
                    else
                    {
                        // No matching AMS ends the search immediately, and the response from any
                        // earlier iteration is kept.
                        break;
                    }
                }

                // i counts completed retries; exceeding nBusyCount means BUSY was answered too
                // often, so the flag reports a failure. For example, with nBusyCount 5, breaking
                // at i = 5 still passes.
                if (i > PDSpecLimits.nBusyCount)
                {
                    // false means the busy limit was exceeded; HandleBusyCountFailure fails the
                    // test on false.
                    isVDMBusyResp = false;
                }
                else
                {
                    // Set whenever the loop broke out early, whatever kind of response caused the
                    // break.
                    isVDMBusyResp = true;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            // Returned even when isVDMBusyResp is false; in that case it is the response seen on
            // the final iteration. HandleBusyCountFailure reads its type and index for the failure
            // text.
            return vdmInitRespPdMsg;
        }

        /// <summary>The call above with the tester-initiated flag named ValidateResult.</summary>
        public PDMessage ValidateDiscoverID_nBusyCount(List<PDMessage> pdMsgCollec, int stAMSIndex, int spAMSIndex, NorveVo.AMS_validation.AMSName currAMS, SOP_TYPE sopType, bool ValidateResult, bool? isAmsStatus, ref bool isVDMBusyResp)
        {
            // A null isAmsStatus is passed on as false.
            return ValidateDiscoverID_nBusyCount(pdMsgCollec, stAMSIndex, spAMSIndex, currAMS, sopType, ValidateResult, isAmsStatus ?? false, ref isVDMBusyResp);
        }







        /// <summary>
        /// Handle the busy count checks if the responce is not obtain till busyCount.
        /// </summary>
        public void HandleBusyCountFailure(bool isVDMBusyResp, PDTestResult vdmTestResult, PDMessage vdmInitRespPdMsg)
        {
            try
            {
                // Does nothing when the flag is true. When it is false, the result is set to Fail
                // before the description is built. If vdmInitRespPdMsg is null, building the
                // description throws and the exception is logged, but the Fail result stays.
                if (!isVDMBusyResp)
                {
                    vdmTestResult.UpdateTestResult(TestResult.Fail);
                    vdmTestResult.UpdateTestDesc($"{OriginType.Sender.DeclaredName()} responded with {vdmInitRespPdMsg.msgType.DeclaredName()} PD message more than {PDSpecLimits.nBusyCount} times at protocol index {vdmInitRespPdMsg.ActualGlobalIndex}.");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        /// <summary>
        /// Returns result agains the PPS Request message and Source cap message.
        /// </summary>
        /// <param name="srcCapPdMsg"></param>
        /// <param name="currentIterationDetails"></param>
        /// <param name="prevReqMsg"></param>
        /// <param name="currentReqObjPos"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="currentReqVoltage"></param>
        /// <returns></returns>
        public bool CheckChangesInVoltage(PDMessage srcCapPdMsg, CurrentIterationDetails currentIterationDetails, PDMessage prevReqMsg, double currentReqObjPos, double prevReqObjPos, ref double currentReqVoltage)
        {
            bool bResult = false;
            // Reset first, so the caller sees 0 whenever a lookup fails or an exception is logged.
            currentReqVoltage = 0;
            try
            {
                // Looks up the AMS containing the previous request and takes the obtained index of
                // its Source_Capabilities message. That message is then fetched from the port A
                // stream's full list when the index is above 0.
                int prevReqIndex = currentIterationDetails.amsList.GetAMSForMsg(prevReqMsg.ActualGlobalIndex, false).ExpAMS.GetObtIndex(MsgType.Source_Capabilities, out var _, false);

                PDMessage prevReqPDMsg = (prevReqIndex > 0) ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(prevReqIndex) : null;
                PDOElement prevMinPPSVltg = null;
                PDOElement reqVltg = null;
              
                // Object positions are 1-based, so position 1 reads PdoList[0]. The previous
                // voltage comes from the Source_Capabilities tied to the previous request if one
                // was found, and from srcCapPdMsg otherwise. A position of 0 throws, the exception
                // is logged and false is returned.
                if (prevReqPDMsg != null)
                    prevReqPDMsg.PdoList[(int)(prevReqObjPos - 1)].TryGetHeaderMsgElement(PDOEnum.Voltage, out prevMinPPSVltg);
                else
                    srcCapPdMsg.PdoList[(int)(prevReqObjPos - 1)].TryGetHeaderMsgElement(PDOEnum.Voltage, out prevMinPPSVltg);
                // The current request's voltage always comes from srcCapPdMsg, at
                // currentReqObjPos.
                srcCapPdMsg.PdoList[(int)(currentReqObjPos - 1)].TryGetHeaderMsgElement(PDOEnum.Voltage, out reqVltg);


                if (prevMinPPSVltg != null && reqVltg != null)
                {
                    // assign current request voltage
                    currentReqVoltage = reqVltg.DecValue;

                    // Only a strict increase returns true. For example, 5 V before and 9 V now
                    // returns true with currentReqVoltage 9, while 9 V before and 9 V now returns
                    // false with currentReqVoltage still 9.
                    if (reqVltg.DecValue > prevMinPPSVltg.DecValue)
                    {
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }

            return bResult;
        }

        /// <summary>
        /// Finds the lastest source cap message from sender acoording to current reqeust message index.
        /// This is used for point to point message validations
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="bIsTesterInit"></param>
        /// <returns></returns>        
        public PDMessage FindLatestSourceCap(CurrentIterationDetails objCurrentIterationDetail, bool bIsTesterInit = false,
            PDMessage stopPdMsg = null, int startIndex = 0, bool bIsSourceCapInteraction = false)
        {
            // Returns null when no anchor message is found. The anchor is either stopPdMsg itself,
            // when bIsSourceCapInteraction is true, or the first Proc_Started AMS_Prog_Msg at or
            // after startIndex.
            PDMessage vinLatestSourceCap = null;
            PDMessage testProcStMsg = null;
            // The result is the last Source_Capabilities in list order whose global index is at or
            // before the anchor and whose tester flag equals bIsTesterInit. With the default
            // false, that is the last one not sent by the tester.
            try
            {
                //Find the proceduder started mesage
                if (bIsSourceCapInteraction)
                    testProcStMsg = stopPdMsg;
                else
                    testProcStMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.AMS_Prog_Msg
                 && x.msgTypeSec == AMSProgTypeSecondaryEnum.Proc_Started && x.ActualGlobalIndex >= startIndex);

                //Find the source cap from testProcStMsg
                vinLatestSourceCap = (testProcStMsg != null) ? objCurrentIterationDetail.msgList.FindLast(msg =>
                                                       msg.msgType == MsgType.Source_Capabilities &&
                                                       msg.IsTesterMsg == bIsTesterInit &&
                                                       msg.ActualGlobalIndex <= testProcStMsg.ActualGlobalIndex) : null;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + " : " + ex);
            }
            // An anchor found with no earlier Source_Capabilities of the requested origin also
            // gives null.
            return vinLatestSourceCap;
        }

        /// <summary>
        /// Validates the voltage in the request msg and the time gap
        /// between request and previous msg
        /// </summary>
        /// <param name="validateTestResult"></param>
        /// <param name="requestMsg"></param>
        /// <param name="objCurrentIterationDetail"></param>
        public void ValidateRequestMsgVoltage(PDTestResult validateTestResult, PDMessage requestMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // A Request without PDOs fails at once, and no timing is computed.
                if (requestMsg.PdoList == null || requestMsg.PdoList.Count == 0)
                {
                    validateTestResult.UpdateTestResult(TestResult.Fail);
                    validateTestResult.UpdateTestDesc($"{requestMsg.msgType.DeclaredName()} message at Protocol Index {requestMsg.ActualGlobalIndex} has no PDOs.");

                    return;
                }
                PDMessage previousRequestMsg = null;
                // Also fills previousRequestMsg, which is used only for the description text
                // below.
                double timeDiff = CalculateTimeDiff(requestMsg, objCurrentIterationDetail, ref previousRequestMsg);

                PDOElement reqVoltage = requestMsg.PdoList[0].GetPDOElement(PDOEnum.Voltage);
                PDOElement reqCurrent = requestMsg.PdoList[0].GetPDOElement(PDOEnum.Current);
                // Voltage and current come from the first PDO. A missing element counts as 0,
                // which steers the message toward the failure branch below.
                double reqVolt = reqVoltage != null ? reqVoltage.DecValue : 0;
                double reqCurr = reqCurrent != null ? reqCurrent.DecValue : 0;

                //if voltage is less than 5V and current is less than 1A then result is fail.
                if (reqVolt < PDSpecLimits.vSafe5V_Max && reqCurr < 1)
                {
                    validateTestResult.UpdateTestResult(TestResult.Fail);
                    validateTestResult.UpdateTestDesc($"{OriginType.Receiver.DeclaredName()} Responded with {requestMsg.msgType.DeclaredName()} at Protocol Index {requestMsg.ActualGlobalIndex} with requested voltage is {reqVolt}V and current is {reqCurr}A.");

                }
                else
                {
                    // The bound is inclusive, in seconds, as the description text states. If no
                    // earlier Request exists, the difference is simply the current GoodCRC stop
                    // time, and that is what gets compared against tPPSRequest.
                    if (timeDiff >= 0 && timeDiff <= PDSpecLimits.tPPSRequest)
                    {
                        validateTestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        validateTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    // On the timing path, the description always gets two entries: the request
                    // values, then the time difference and its limit.
                    string message = previousRequestMsg != null ? $"previous {previousRequestMsg.msgType.DeclaredName()} at protocol index {previousRequestMsg.ActualGlobalIndex}" : "No previous message found";

                    validateTestResult.UpdateTestDesc($"{OriginType.Receiver.DeclaredName()} Responded with {requestMsg.msgType.DeclaredName()} at Protocol Index {requestMsg.ActualGlobalIndex}." +
                                       $"Requested voltage is {reqVolt}V and current is {reqCurr}A.");

                    validateTestResult.UpdateTestDesc("Time difference between " + message + " and " +
                        $"present {requestMsg.msgType.DeclaredName()} at protocol index {requestMsg.ActualGlobalIndex} is {Math.Round(timeDiff, 5)}sec and expected time is {PDSpecLimits.tPPSRequest}sec."
                        );


                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Calculates the time diff between current message and the previous request message
        /// </summary>
        /// <param name="requestMsg"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="previousRequestMsg"></param>
        /// <returns></returns>
        public double CalculateTimeDiff(PDMessage requestMsg, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage previousRequestMsg)
        {
            // Stays 0 if an exception is logged, and that 0 passes the caller's timing window.
            double timeDiff = 0;
            try
            {
                // find index of previous request message
                for (int index = requestMsg.ActualGlobalIndex; index > 0; index--)
                {
                    // Walks backward from list position ActualGlobalIndex - 1 down to 0, so it
                    // relies on ActualGlobalIndex matching the position in msgList. The first
                    // Request found is taken, whichever side sent it.
                    if (objCurrentIterationDetail.msgList[index - 1].msgType == MsgType.Request)
                    {
                        // The ref parameter is written only on a match. When nothing is found, the
                        // caller's own value is left as it was.
                        previousRequestMsg = objCurrentIterationDetail.msgList[index - 1];
                        break;
                    }
                }
                // find goodcrc response message of previous request message.
                var prevMsg = (previousRequestMsg != null) ? NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, previousRequestMsg.msgType, previousRequestMsg.ActualGlobalIndex, previousRequestMsg.IsTesterMsg, out _, out _) : null;

                // get stoptime
                double prevStopTime = prevMsg != null ? prevMsg.dStopTime : 0;

                // find goodcrc response message of present request message
                var currMsg = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, requestMsg.msgType, requestMsg.ActualGlobalIndex, requestMsg.IsTesterMsg, out _, out _);
                // get stoptime
                double currStopTime = currMsg != null ? currMsg.dStopTime : 0;

                // calculated difference between the present and previous reuqest markstoptime 
                timeDiff = Math.Abs(currStopTime - prevStopTime);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            // The result is the absolute difference between the stop times of the two Requests'
            // GoodCRC messages, with 0 used for any GoodCRC not found. For example, stop times
            // 1.200 and 1.450 give 0.25.
            return timeDiff;
        }

        /// <summary>
        /// Validates the Sender response time of Port sender
        /// </summary>
        /// <param name="st1Alert"></param>
        /// <param name="alertGoodCRCPDMsg"></param>
        /// <param name="respMsg"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="isAlertRespReq"></param>
        public void ValidateSenderResponseTime(PDTestResult st1Alert, PDMessage alertGoodCRCPDMsg, PDMessage respMsg, CurrentIterationDetails objCurrentIterationDetail, bool isAlertRespReq = true)
        {
            try
            {
                // calculate the sender response time
                double respTimeMs = CalculatedSenderResponseTime(objCurrentIterationDetail, respMsg, alertGoodCRCPDMsg);

                //Boolean variable for checking whether the response is between the Sender response time Minimum & Maximum limits.
                bool testResult = respTimeMs < PDSpecLimits.tSenderResponse_Min_Sec_PD3 * PDSpecLimits.Thousand;

                // The limit is tSenderResponse_Min_Sec_PD3 scaled by Thousand, so the measured
                // interval is compared in milliseconds and passes only when strictly below it.
                string desc = $"{OriginType.Sender.DeclaredName()} responded with {respMsg.msgType.DeclaredName()} message at protocol index {respMsg.ActualGlobalIndex}." +
                                $"The obtained interval is {Math.Round(respTimeMs, 5)}ms and limit is {PDSpecLimits.tSenderResponse_Min_Sec_PD3 * PDSpecLimits.Thousand}ms.";

                // alert response is required
                if (isAlertRespReq)
                {
                    // When a response is expected, a response time under the limit passes and
                    // anything else fails.
                    st1Alert.UpdateTestResult(testResult ? TestResult.Pass : TestResult.Fail);
                    st1Alert.UpdateTestDesc(desc);
                }
                else
                {
                    // When no response is expected, the logic is inverted: a response inside the
                    // limit fails with the timing description.
                    if (testResult == true)
                    {
                        st1Alert.UpdateTestResult(TestResult.Fail);
                        st1Alert.UpdateTestDesc(desc);

                    }
                    else
                    {
                        // Any response time at or above the limit, including one with no real
                        // response behind it, passes with the text saying the sender did not
                        // respond to the Alert.
                        st1Alert.UpdateTestResult(TestResult.Pass);
                        st1Alert.UpdateTestDesc($"{OriginType.Sender.DeclaredName()} not responded to {MsgType.Alert.DeclaredName()} message.");

                    }
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
        }
        #endregion

    }
}
