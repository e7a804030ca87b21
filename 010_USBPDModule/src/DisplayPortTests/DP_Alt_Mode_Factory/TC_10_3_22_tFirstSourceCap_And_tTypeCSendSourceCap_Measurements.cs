/*
 * Measures two timings of the device's Source_Capabilities messages for each supported PD mode.
 * The first is tFirstSourceCap, from VBUS reaching vSafe5V to the first Source_Capabilities. The
 * second is tTypeCSendSourceCap, the gap to the next one. PreConfigure limits the case to UFP or
 * BOTH devices that can use DisplayPort on SOP and that declare a usable Type-C power source.
 * Validate slices each mode's messages, gates on the tVBUSOn/tFirstSourceCap check, and then finds
 * the UUT-initiated power negotiation. Source_Capabilities messages that follow the first within
 * 50 ms are treated as retries, and the measurement moves on to the next message beyond that
 * window.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_3_22_tFirstSourceCap_And_tTypeCSendSourceCap_Measurements : DPAltModeTestCases
    {
        #region Variables and constant declaration
        /// <summary>
        /// From the second Source_Cap message onwards, configure the EUT 
        /// to send Source_Cap messages again with 1x or 2x a tTypeCSendSourceCap interval.
        /// </summary>
        private const double SourceCapRetryWindow_Sec = 0.05;
        #endregion
        #region constructor

        public TC_10_3_22_tFirstSourceCap_And_tTypeCSendSourceCap_Measurements(
            TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }
        #endregion

        #region Class methods overriding

        /// <summary>
        /// Returns base.PreConfigure only for device type UFP or BOTH, SOP or both-SOP DisplayPort
        /// capability, and a power source that is declared and not Deprecated. Otherwise it records
        /// Na with the reason and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool status = false;
            try
            {
                VIFOptionalComponentModel DPOptionalContent = ModuleHelper.GetVIFNewModel_P1
                    .GetVIFComponentModel_CTS(false).GetDPOptionalContent();
                Dictionary<int, VIFComplexType> strDPFunctionConfig;
                strDPFunctionConfig = DPOptionalContent.DisplayPort_Product_Summary;
                
                // A null value means the VIF does not declare the Type-C power source, and the
                // description below reports that as "Not declared".
                Type_C_Power_SRC? PowerSourceType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Power_Source);
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type device_type,
                    out SOP_DP_Capability eSOPDPCapability, out DPAM_Version dPAlt_Ver);

                if (device_type == DP_Alt_Mode_Device_Type.UFP || device_type == DP_Alt_Mode_Device_Type.BOTH)
                {
                    if (eSOPDPCapability == SOP_DP_Capability.SOP_DP_Capable || eSOPDPCapability == SOP_DP_Capability.Both_DP_Capable)
                    {
                        if (PowerSourceType != null && PowerSourceType != Type_C_Power_SRC.Deprecated)
                        {
                            status = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Na);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Type_C_Power_Source.DeclaredName()} - {(PowerSourceType != null ? (PowerSourceType?.DeclaredName() ?? "") : "Not declared")} ");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Na);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {eSOPDPCapability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Na);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {device_type.DeclaredName()} ");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        public override bool Configure()
        {
            bool status = false;
            try
            {
                status = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Builds one "PD3 Mode" group per supported mode. The tVBUSOn/tFirstSourceCap result is
        /// added straight away, so it appears even when the Source_Capabilities checks are skipped.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> PDModes_Disc = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int pd3ModeIndx = 0; pd3ModeIndx < PDModes_Disc.Count; pd3ModeIndx++)
                {
                    PDTestResult valPDNonSOP_Disc = new PDTestResult("PD3 Mode", "");
                    List<AtomicMessageSequence> AMSLIst = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> completeMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDTestResult valParems = new PDTestResult($"tVBUSOn and tFirstSourceCap check", "");

                    int explPDCSt = -1;
                    int explPDCSp = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(pd3ModeIndx, out explPDCSt, out explPDCSp,
                        AMSLIst, false);

                    int iStMsgList, iSpMsgList;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pd3ModeIndx, out iStMsgList, out iSpMsgList,
                        completeMsgList, false);

                    bool status = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valParems, completeMsgList, iStMsgList, iSpMsgList);
                    ObjValHelp.AddTestResult(valPDNonSOP_Disc, valParems);
                    if (status)
                    {
                        CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(completeMsgList, 
                            iStMsgList, iSpMsgList, AMSLIst, explPDCSt, explPDCSp);
                        // The return value is not used. GetSourceCapMessage adds its own two
                        // results to the mode's group.
                        GetSourceCapMessage(valPDNonSOP_Disc, objCurrentIterationDetails, iOccurance);
                    }

                    valResult.AddTest(valPDNonSOP_Disc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valResult;
        }
        /// <summary>
        /// Returns true when a Source_Capabilities message is found as the first element of a
        /// successful, completed, UUT-initiated power negotiation in the AMS window. Both timing
        /// results are added to valTestResult however far the method got.
        /// </summary>
        private bool GetSourceCapMessage(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetails, int iOccurance)
        {
            bool status = false;
            try
            {
                PDTestResult valFirstSCap = new PDTestResult($"First {MsgType.Source_Capabilities.DeclaredName()} with tFirstSourceCap check.", "");
                PDTestResult valSecondSCap = new PDTestResult($"Second {MsgType.Source_Capabilities.DeclaredName()} With tTypeCSendSourceCap_Max check", "");

                // Limits the search to this mode's AMS window and to sequences named
                // UUT_initiated_Power_Negotiation.
                GetDesiredAMS_Param _params = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList,
                       objCurrentIterationDetails.iSPAmsList, AMSName.UUT_initiated_Power_Negotiation);
                AtomicMessageSequence foundPD3PowerNegotiationAMS = ObjValHelp.GetDesiredAMS(_params, iOccurance: iOccurance,
                    amsStatus: AMSStatus.Success, amsStatus_Sec: AMSStatus_Secondary.AMS_Completed);

                // Expected an UUT_initiated_Power_Negotiation is success.
                if (foundPD3PowerNegotiationAMS != null && foundPD3PowerNegotiationAMS.m_AMSName == AMSName.UUT_initiated_Power_Negotiation
                    && foundPD3PowerNegotiationAMS.BIsTesterInit == false)
                {
                    PDMessage firstSourceCap;
                    // Expects a device-sent Source_Capabilities on SOP. Index 0 asks for the first
                    // element of the found sequence.
                    ValidateMsgSeq capMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false,
                        iOccurance, SOP_TYPE.SOP, 0);
                    int index = 0;
                    status = ObjValHelp.IsAMSElementPresentCheck(foundPD3PowerNegotiationAMS, index, valFirstSCap,
                            capMsg, out firstSourceCap);
                    if (status)
                    {
                        // The tFirstSourceCap verdict is written into valFirstSCap and does not
                        // affect whether the second measurement runs.
                        Validate_tFirstSourceCap(valFirstSCap, firstSourceCap);

                        // Get The next 'Source_Cap' message that appears just after
                        // 'firstSourceCap.ActualGlobalIndex' - because 'foundPD3PowerNegotiationAMS'
                        // may return a multiple instances of 'Power_Negotiation', we can't validate
                        // if we use timing with 'tSrcAdvMaxInterval'
                        PDMessage secondSourceCap = objCurrentIterationDetails.msgList.Find(
                            x => x.msgType == MsgType.Source_Capabilities 
                            && x.ActualGlobalIndex > firstSourceCap.ActualGlobalIndex 
                            && !x.IsTesterMsg);
                        // Find searches the whole message list, so null means there is no later
                        // device Source_Capabilities at all. In that case the retry-aware search
                        // below ends in a fail.
                        if (secondSourceCap != null && secondSourceCap.msgType == MsgType.Source_Capabilities)
                        {
                            // Times are in seconds. For example, with stop times of 1.000 s and
                            // 1.030 s the gap is 0.030 s, which is within the 50 ms window, so it
                            // counts as a retry. A gap of 0.180 s is measured directly as 180 ms.
                            double tSrcAdvMaxInterval = secondSourceCap.dStopTime - firstSourceCap.dStopTime;
                            if (tSrcAdvMaxInterval > 0 && tSrcAdvMaxInterval <= SourceCapRetryWindow_Sec)
                            {
                                // The previous 'Source_Cap' message we received is an immediate retry,
                                // hence can't validate the tTypeCSendSourceCap. we can continue to
                                // wait to check whether the EUT sent any new 'Source_Capabilities' message
                                // after 'SourceCapRetryWindow_Sec' to validate this case.
                                Validate_tTypeCSendSourceCap_IgnoringRetries(valSecondSCap, 
                                    objCurrentIterationDetails, firstSourceCap);
                            }
                            else
                            {
                                // A gap of zero or less also lands here. The timer uses the
                                // absolute difference.
                                Validate_tTypeCSendSourceCapTimer(valSecondSCap, firstSourceCap, secondSourceCap);
                            }
                        }
                        else
                        {
                            Validate_tTypeCSendSourceCap_IgnoringRetries(valSecondSCap,
                                objCurrentIterationDetails, firstSourceCap);
                        }
                    }
                }
                else
                {
                    // Only the first result is failed here. The second result is added without any
                    // verdict set by this method.
                    valFirstSCap.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT_initiated.DeclaredName()} failed initiate {AMSName.UUT_initiated_Power_Negotiation.DeclaredName()} AMS");
                    valFirstSCap.UpdateTestResult(TestResult.Fail);
                }
                ObjValHelp.AddTestResult(valTestResult, valFirstSCap);
                ObjValHelp.AddTestResult(valTestResult, valSecondSCap);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        /// <summary>
        /// Converts the absolute stop-time gap from seconds to milliseconds and compares it with
        /// tTypeCSendSourceCap_Min and _Max in ms. For example, 1.000 s and 1.180 s give 180 ms. It
        /// returns true once a measurement is taken, whether it passed or failed.
        /// </summary>
        private bool Validate_tTypeCSendSourceCapTimer(PDTestResult valTestResult, PDMessage firstSrcCap, PDMessage secSrcCap)
        {
            bool status = false;
            try
            {
                double dTimeDiff = Math.Abs(secSrcCap.dStopTime - firstSrcCap.dStopTime);
                dTimeDiff *= PDSpecLimits.Thousand;
                bool spec = dTimeDiff >= PDSpecLimits.tTypeCSendSourceCap_Min && dTimeDiff <= PDSpecLimits.tTypeCSendSourceCap_Max;
                valTestResult.UpdateTestResult(spec ? TestResult.Pass : TestResult.Fail);
                status = true;// Sample captured valid for further test.
                valTestResult.UpdateTestDesc($"tTypeCSendSourceCap measuring the time Expected : {PDSpecLimits.tTypeCSendSourceCap_Min} ms to {PDSpecLimits.tTypeCSendSourceCap_Max} ms. " +
                    $"Obtained : {Math.Round(dTimeDiff, 6)} ms\n" +
                    $"measured from protocol index {firstSrcCap.ActualGlobalIndex} to protocol index {secSrcCap.ActualGlobalIndex}");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        /// <summary>
        /// Scans forward for the first device Source_Capabilities whose stop time is more than 50
        /// ms after the first one, and measures the gap to it. Messages at or below that offset are
        /// counted as retries and skipped. For example, with a first message at 2.000 s and later
        /// ones at 2.020 s and 2.160 s, the 2.020 s message is skipped and 160 ms is measured.
        /// </summary>
        private bool Validate_tTypeCSendSourceCap_IgnoringRetries(PDTestResult valTestResult,
            CurrentIterationDetails objCurrentIterationDetails, PDMessage firstSourceCap)
        {
            bool status = false;
            try
            {
                List<PDMessage> msgList = objCurrentIterationDetails.msgList;
                // iSpMsgList is the mode's end position, so no message beyond this mode's window
                // is considered.
                int iStMsgList = objCurrentIterationDetails.iStMsgList;
                int iSpMsgList = objCurrentIterationDetails.iSpMsgList;

                double firstSrcCapTime = firstSourceCap.dStopTime;
                PDMessage nextSourceCapAfterRetries = null;
                int retryCount = 0;
                // Look forward from firstSourceCap.ActualGlobalIndex + 1 until we reach iSpMsgList index.
                for (int idx = firstSourceCap.ActualGlobalIndex + 1; idx < iSpMsgList; idx++)
                {
                    // ActualGlobalIndex is used directly as a position in msgList, so the scan
                    // starts right after the first Source_Capabilities.
                    PDMessage msg = msgList[idx];
                    if (msg == null || msg.IsTesterMsg) continue;
                    if (msg.msgType != MsgType.Source_Capabilities) continue;
                    double deltaSec = msg.dStopTime - firstSrcCapTime;
                    if (deltaSec <= SourceCapRetryWindow_Sec)
                    {
                        // Hard reset of EUT may cause immediate Power_Negotiation and hence hard reset
                        // triggered again. This is not canonical valid so we consider this as retry and
                        // try to get next message above retry window.
                        // Seen states :
                        // Hard reset -> PN -> HR -> PN -> HR -> ...... Repeats
                        retryCount++;
                        continue;
                    }
                    else
                    {
                        nextSourceCapAfterRetries = msg;
                        break;
                    }
                }
                if (nextSourceCapAfterRetries != null)
                {
                    Validate_tTypeCSendSourceCapTimer(valTestResult, firstSourceCap, nextSourceCapAfterRetries);
                }
                else
                {
                    // Reached when no device Source_Capabilities falls after the 50 ms window and
                    // before the end of the mode's window.
                    valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT_initiated.DeclaredName()} failed initiate next {MsgType.Source_Capabilities.DeclaredName()} message after " +
                        $"{SourceCapRetryWindow_Sec * PDSpecLimits.Thousand} ms of the first {MsgType.Source_Capabilities.DeclaredName()} at protocol index {firstSourceCap.ActualGlobalIndex}");
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Look forward in msgList starting from fromIndex and return the nth UUT message's ActualGlobalIndex.
        /// Returns -1 when not found.
        /// </summary>
        private int GetNextUUTMessageIndex(List<PDMessage> msgList, int fromIndex, int nthMsg)
        {
            // Counts non-null device messages after fromIndex and returns the ActualGlobalIndex of
            // the nth one, with nthMsg 1 meaning the first. It returns -1 when the list runs out,
            // when nthMsg is zero or negative, or when an exception is logged.
            int foundGlobalIndex = -1;
            try
            {
                int cnt = 0;
                for (int idx = fromIndex + 1; idx < msgList.Count; idx++)
                {
                    PDMessage msg = msgList[idx];
                    if (msg == null) continue;
                    if (msg.IsTesterMsg) continue; // only count UUT messages
                    cnt++;
                    if (cnt == nthMsg)
                    {
                        foundGlobalIndex = msg.ActualGlobalIndex;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return foundGlobalIndex;
        }

        /// <summary>
        /// Same as above but returns the PDMessage object.
        /// </summary>
        private PDMessage GetNextUUTMessage(List<PDMessage> msgList, int fromIndex, int nthMsg)
        {
            // The ActualGlobalIndex that comes back is used as a list position. A -1 result, or
            // any value outside the list, gives null.
            int idx = GetNextUUTMessageIndex(msgList, fromIndex, nthMsg);
            if (idx >= 0 && idx < msgList.Count)
                return msgList[idx];
            return null;
        }

        /// <summary>
        /// Validate tFirstSourceCap timing.
        /// </summary>
        private void Validate_tFirstSourceCap(PDTestResult valInitPDC, PDMessage firstSourceCap)
        {
            // Finds when VBUS reached vSafe5V before the first Source_Capabilities and fails the
            // check if the voltage there is outside the vSafe5V limits or if the gap exceeds
            // tFirstSourceCap_Max. Exceptions are logged, and the result is left unchanged.
            try
            {
                // Find the time at which vSafe5V is reached to calculate tDelta between
                // vSafe5V start and first Source_Capabilities message start.
                // [Short Name : tFirstSourceCap]
                long vBusStTick = -1;
                // Searches the live VBUS channel backward from the message's start time over
                // tFirstSourceCap_Max plus 50 ms, looking for the tick where the channel reaches
                // vSafe5V_Min. A negative tick means nothing was found.
                vBusStTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(
                    (uint)RTDataChannel.RTDMVIFLiveVBus,
                    firstSourceCap.dStartTime, PDSpecLimits.tFirstSourceCap_Max + SourceCapRetryWindow_Sec,
                    PDSpecLimits.vSafe5V_Min);
                // If 'vSafe5V_Min' yielded no result, run again with 'vSafe5V_Max'.
                if (vBusStTick < 0)
                {
                    // The second search uses the same window but looks for vSafe5V_Max instead.
                    vBusStTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(
                        (uint)RTDataChannel.RTDMVIFLiveVBus,
                        firstSourceCap.dStartTime, PDSpecLimits.tFirstSourceCap_Max + SourceCapRetryWindow_Sec,
                        PDSpecLimits.vSafe5V_Max);
                }
                double vBusStTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(vBusStTick);
                // When the tick time is not positive, the voltage is taken as 0 V, which sends the
                // check to the fail branch below.
                double vSafe5V = vBusStTime > 0 ? AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(
                    (uint)RTDataChannel.RTDMVIFLiveVBus, vBusStTime) : 0d;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugModeDisable,
                        $"{System.Reflection.MethodBase.GetCurrentMethod().Name} : dVbusUpTime={vBusStTime}sec vSafe5V={vSafe5V}V.");
                // Confirms that the sampled VBUS value really lies within the vSafe5V range before
                // any timing is judged.
                if (vSafe5V >= PDSpecLimits.vSafe5V_Min && vSafe5V <= PDSpecLimits.vSafe5V_Max)
                {
                    // Measured in seconds from the VBUS time to the message's stop time, not its
                    // start time, and compared with tFirstSourceCap_Max in seconds. The
                    // description shows it in ms.
                    double delta = Math.Abs(firstSourceCap.dStopTime - vBusStTime);
                    bool spec = delta <= PDSpecLimits.tFirstSourceCap_Max;
                    valInitPDC.UpdateTestResult(spec ? TestResult.Pass : TestResult.Fail);
                    valInitPDC.UpdateTestDesc($"{OriginType.UUT_initiated.DeclaredName()} initiate first {firstSourceCap.msgType.DeclaredName()} message. " +
                        $"Obtained time difference is {Math.Round(delta * PDSpecLimits.Thousand, 6)} ms and Expected time is {PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand} ms.");
                }
                else
                {
                    valInitPDC.UpdateTestResult(TestResult.Fail);
                    valInitPDC.UpdateTestDesc($"{OriginType.UUT_initiated.DeclaredName()} failed to initiate first {firstSourceCap.msgType.DeclaredName()} message before " +
                        $"vSafe5V reached {PDSpecLimits.vSafe5V_Min} ~ {PDSpecLimits.vSafe5V_Max}V and obtained vSafe5V is {Math.Round(vSafe5V, 6)}V.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion
    }
}
