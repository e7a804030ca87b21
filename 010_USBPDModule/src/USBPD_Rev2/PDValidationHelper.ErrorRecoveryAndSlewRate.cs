/*
 * Maps the configured DUT type and load condition to tester port and HSADC settings, and checks
 * captured USB PD traffic for error-recovery timing, AMS ordering and spacing, and VBUS slew rate.
 * Timing checks subtract message timestamps in seconds, which come from the tester message list or
 * from ADC samples in FWAppObj.FWHost.RTDataManager. Results go to the caller through PDTestResult
 * objects, PD_Error_Element message-index lists, ref/out parameters and return values. Every
 * method except Get_EPR_SrcCap_Chunk_PDMessage catches its own exceptions and logs them, returning
 * whatever default was set before the failure. ValidateSlewRate hands the requested object
 * position back through prevObj_Pos, so consecutive calls can compare present and previous
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using System.Windows.Forms;
using SOP_Type = SelvaDex.SOP_TYPE;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    ///  This class contains all the pd1 and pd2 helper methods.
    /// </summary>
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Save the PD DUt type and testcondition into ADC
        /// </summary>
        /// <param name="testCondition">Testcondition</param>
        /// <param name="TesterMode">Tester mode </param>
        /// <param name="DUTTy">DUT type</param>
        /// <param name="VcLev">Voiltage levle</param>
        public void SetHSADCUUTType(PDM_TestConditions testCondition, ref PD_PORT_Type TesterMode, ref HSADCDUTType DUTTy, out HSADCVcVltLev VcLev)
        {
            // An out parameter must be assigned on every path, so it gets its NA value before the
            // try block; that way it is set even when the catch runs. TesterMode and DUTTy are ref
            // parameters, so they keep the caller's values on any path below that does not assign
            // them.
            VcLev = HSADCVcVltLev.LEV_VcSet_NA;
            try
            {
                // Sink and DRP DUTs are driven from PORT_C1. The DRP case starts as SNK_DRP and is
                // then narrowed to DRP_DUT.
                if (ModuleHelper.DUTType == USBPDDeviceType.Sink_Dut || ModuleHelper.DUTType == USBPDDeviceType.DRP_Dut)
                {
                    TesterMode = PD_PORT_Type.PORT_C1;
                    DUTTy = HSADCDUTType.SNK_DRP;
                    if (ModuleHelper.DUTType == USBPDDeviceType.DRP_Dut)
                        DUTTy = HSADCDUTType.DRP_DUT;
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.DFP_Dut || ModuleHelper.DUTType == USBPDDeviceType.Source_DRP_Dut || ModuleHelper.DUTType == USBPDDeviceType.Source_Dut)
                {
                    // Source-side DUTs use PORT_C2: DFP_Dut gives SRC_DFP, Source_DRP_Dut keeps
                    // SRC_DRP and Source_Dut is overwritten to SRC_NON_DRP.
                    TesterMode = PD_PORT_Type.PORT_C2;
                    if (ModuleHelper.DUTType == USBPDDeviceType.DFP_Dut)
                        DUTTy = HSADCDUTType.SRC_DFP;
                    else
                    {
                        DUTTy = HSADCDUTType.SRC_DRP;
                        if (ModuleHelper.DUTType == USBPDDeviceType.Source_Dut)
                            DUTTy = HSADCDUTType.SRC_NON_DRP;
                    }
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.USB_CCom_Dut)
                {
                    // Only the DUT type changes here; TesterMode keeps whatever the caller passed
                    // in.
                    DUTTy = HSADCDUTType.USBCCompl;
                }

                // Only the three full-load conditions select a level, and the 20 V condition maps
                // to LEV_VcSet_VCON. Every other condition leaves LEV_VcSet_NA.
                if (testCondition == PDM_TestConditions.ILOAD_100_Percent_At_5v)
                {
                    VcLev = HSADCVcVltLev.LEV_VcSet_5V;
                }
                else if (testCondition == PDM_TestConditions.ILOAD_100_Percent_At_15v)
                {
                    VcLev = HSADCVcVltLev.LEV_VcSet_15V;
                }
                else if (testCondition == PDM_TestConditions.ILOAD_100_Percent_At_20v)
                {
                    VcLev = HSADCVcVltLev.LEV_VcSet_VCON;
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// error recovery validation
        /// </summary>
        /// <param name="startPdMsg">messages on W_OP tester bus</param>
        /// <param name="spPdMsg">messages on R_OP tester bus</param>
        /// <param name="measurementDuration">measurement duration</param>
        /// <param name="minValidLimit">minimum spec timing parameters</param>
        /// <param name="maxValidLimit">maximum spec timing parameters</param>
        /// <param name="valTestResult">validation test results</param>
        /// <returns>Validation passed or not</returns>
        public bool ValidateType_C_Error_Recovery(PDMessage startPdMsg, PDMessage spPdMsg, double measurementDuration, double minValidLimit, double maxValidLimit, PDTestResult valTestResult)
        {
            // The gap is first measured from the stop of startPdMsg to the start of spPdMsg. If
            // that gap is outside [minValidLimit, maxValidLimit], the method measures again from
            // an ADC edge on the active CC line. For example, a stop at 1.000 s and a start at
            // 1.004 s give 0.004 s, which passes with limits 0 to 0.005.
            bool validationPassed = false;
            try
            {
                double stopTime = startPdMsg.dStopTime;
                double sRstTime = spPdMsg.dStartTime;
                double timeInterval = sRstTime - stopTime;

                if (timeInterval >= minValidLimit && timeInterval <= maxValidLimit)
                {
                    valTestResult.UpdateTestDesc(string.Format("UUT response time:({0} S),spec limit time interval is: [<= {1} S]", timeInterval.ToString("#0.######"), maxValidLimit));
                    valTestResult.UpdateTestResult(TestResult.Passed);
                    validationPassed = true;
                }
                else
                {
                    // CC_Tx_In is the default; only a GetCCLineActive result of 2 switches the
                    // search to CC_Rx_In.
                    LSADC_Channel adcChannel = LSADC_Channel.CC_Tx_In;
                    int reqActiveLine = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    if (reqActiveLine == 2)
                        adcChannel = LSADC_Channel.CC_Rx_In;

                    // The sample search begins 0.0015 s before startPdMsg stops, runs for
                    // measurementDuration seconds and looks for the value 0.25 on the chosen
                    // channel.
                    long ticks = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)adcChannel, startPdMsg.dStopTime - 0.0015, measurementDuration, 0.25);
                    // A tick count of zero or less means nothing matched. In that case
                    // valTestResult is not updated and the method returns false.
                    if (ticks > 0)
                    {
                        double tickTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                        double stopTimeT = startPdMsg.dStopTime;
                        double sRstTimeT = tickTime;
                        // For example, a stop time of 2.000 s and an edge at 2.0032 s give 0.0032
                        // s, which is checked against the same limits as the message-based gap.
                        double timeIntervalT = sRstTimeT - stopTimeT;

                        if (timeIntervalT >= minValidLimit && timeIntervalT <= maxValidLimit)
                        {
                            valTestResult.UpdateTestDesc(string.Format("UUT response time:({0} S),spec limit time interval is:[<= {1} S]", timeIntervalT.ToString("#0.######"), maxValidLimit));
                            valTestResult.UpdateTestResult(TestResult.Passed);
                            validationPassed = true;
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("UUT response time:({0} S),spec limit time interval is:[<= {1} S]", timeIntervalT.ToString("#0.######"), maxValidLimit));
                            valTestResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return validationPassed;
        }

        public bool ExecuteSnkCondition(PDM_TestConditions Testcondition)
        {
            // Returns true only for the three open-load conditions at 5 V, 15 V and 20 V.
            bool snkCond = false;
            try
            {
                if (Testcondition == PDM_TestConditions.ILOAD_Open_At_5V 
                    || Testcondition == PDM_TestConditions.ILOAD_Open_At_15V 
                    || Testcondition == PDM_TestConditions.ILOAD_Open_At_20V)
                {
                    snkCond = true;
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return snkCond;
        }
        /// <summary>                
        /// is AMS initiated before BU_detection?
        /// </summary>
        /// <param name="curAMS">current AMS</param>
        /// <param name="beforeBU">true or False for AMS and packet index</param>
        /// <param name="testConditionIndex">which PDC state</param>
        /// <returns>pass or not</returns>
        public bool IsAMSInitiatedBeforePDC(AtomicMessageSequence curAMS, PD_Error_Element beforeBU, int testConditionIndex)
        {
            // The outcome is recorded in beforeBU rather than in the returned flag. The first
            // element's message index is added when curAMS has a lower AmsIndex than the
            // negotiation AMS stored at testConditionIndex, is not EPRnACK, and has an SOP type
            // other than SOP.
            bool passed = false;
            try
            {
                // An index outside initial_PowerNegotiation throws, and the catch block logs it.
                AtomicMessageSequence pdcAMSDet = initial_PowerNegotiation[testConditionIndex];
                if (curAMS != null && curAMS.AmsIndex < pdcAMSDet.AmsIndex)
                {
                    if (curAMS.m_AMSName != AMSName.EPRnACK && curAMS.SopType != SOP_Type.SOP)
                        beforeBU.AddMessageInd(curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return passed;
        }

        /// <summary>
        /// error recovery check
        /// </summary>
        /// <param name="amsCollec">collection of AMS</param>
        /// <param name="curAms">current AMS</param>
        /// <param name="isAMSInterrptible">result</param>
        /// <returns>is AMS check present</returns>
        public bool IsAMSInterrupted(List<AtomicMessageSequence> amsCollec, AtomicMessageSequence curAms, PD_Error_Element isAMSInterrptible)
        {
            // The previous AMS is found from the current AMS's global start index. Only a previous
            // SOP-type AMS whose status is not Fail is checked. The gap runs from that AMS's last
            // message stop to the current AMS's first message start, in seconds. For example, a
            // stop at 1.010 s and a start at 1.012 s give 0.002 s.
            bool isInterrrupted = false;
            try
            {
                AtomicMessageSequence prvAms = amsCollec.GetPrevAMS(curAms.GlobalStIndex);
                if (prvAms != null && prvAms.AMSType == AMSType.SOP
                    && prvAms.AMSCompletionStatus != AMSStatus.Fail)
                {
                    PDMessage spPdMsg = null;
                    PDMessage startPdMsg = null;

                    // A stop index of 0, or any index at or beyond the message count, is treated
                    // as having no stop message.
                    if (prvAms.GlobalSpIndex > 0 && prvAms.GlobalSpIndex < m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    {
                        spPdMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[prvAms.GlobalSpIndex];
                    }
                    // An out-of-range start index throws; the catch logs it and the method returns
                    // false.
                    startPdMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[curAms.GlobalStIndex];
                    if (spPdMsg != null && startPdMsg != null)
                    {
                        double timeInterval = startPdMsg.dStartTime - spPdMsg.dStopTime;
                        // The limit is given in milliseconds, so dividing by 1000.0 puts it in
                        // seconds to match the timestamps. A gap at or under the limit only
                        // records the message index and leaves the return value false.
                        if (timeInterval <= PDSpecLimits.tSrcHoldsBus_ms / 1000.0)
                            isAMSInterrptible.AddMessageInd(curAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.REGULAR, "Time Diff between AMS sequences " + timeInterval.ToString("#0.###") + "S");
                    }
                    else
                    {
                        // This is the only path that returns true: the previous AMS has no usable
                        // stop message, so the current AMS is both flagged and recorded.
                        isInterrrupted = true;
                        isAMSInterrptible.AddMessageInd(curAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                    }
                }

            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return isInterrrupted;
        }

        /// <summary>
        /// Get all the EPR Source Cap chunk Messages exclude the last chunk message
        /// </summary>
        /// <param name="amsSeq">Current AMS</param>
        /// <param name="amsEleIndex">AMS Element</param>
        /// <param name="pdMsgCollec"> pd messages on tester rx</param>
        /// <returns>pd message</returns>
        public PDMessage Get_EPR_SrcCap_Chunk_PDMessage(AtomicMessageSequence amsSeq, int amsEleIndex, List<PDMessage> pdMsgCollec)
        {
            // When amsEleIndex is within the element list, the result is whatever chunk message
            // ConsiderTheLastChunkMessage supplies for that element's ChunkDetails. Otherwise the
            // result is null.
            PDMessage pdMsg = null;
            if (amsSeq.ExpAMS.AmsElement.Count > amsEleIndex)
            {
                PDMessage epr_SrcChunk = null;
                // The ref variable starts as null, so it stays null if the helper assigns nothing.
                ConsiderTheLastChunkMessage(amsSeq.ExpAMS.AmsElement[amsEleIndex].ChunkDetails, ref epr_SrcChunk);
                if (epr_SrcChunk != null)
                {
                    pdMsg = epr_SrcChunk;
                }
            }
            else if (amsEleIndex < amsSeq.ExpAMS.AmsElement.Count)
            {
                AMSElement ele = amsSeq.ExpAMS.AmsElement[amsEleIndex];
                pdMsg = pdMsgCollec[ele.ObtainedPDMsgIndex];
            }
            return pdMsg;
        }

        /// <summary>
        ///vailt for common validation ignore
        /// </summary>
        /// <param name="commonValId">validation id</param>
        /// <param name="pktIndex">protocl index</param>
        /// <param name="isAMS">is AMS</param>
        /// <param name="ignLst">collection of validation to ignore</param>
        /// <param name="skipAMSName">AMS name</param>
        /// <returns>true or  false</returns>
        public bool IgnoreValidation(CommonValTypeEn commonValId, int pktIndex, bool isAMS, List<ComValIgnMod> ignLst, AMSName skipAMSName)
        {
            // A null ignore list means nothing is ignored. Otherwise three lookups are made and
            // any match ignores the check. result matches the exact check, AMS flag and packet
            // index. result1 comes from GetMatchingElement with index -1 and skipAMSName. result2
            // is a SkipAll entry for the same check at any index. For example, an entry
            // {CommonCheck = X, IsAMS = false, Index = 5} ignores (X, 5, false) but not (X, 6,
            // false).
            bool isToBeIgnored = false;
            try
            {
                if (ignLst != null)
                {

                    ComValIgnMod result = ignLst.Find(x => ((x.CommonCheck == commonValId) && (x.IsAMS == isAMS) && (x.Index == pktIndex)));
                    ComValIgnMod result1 = ignLst.GetMatchingElement(-1, isAMS, CommonValTypeEn.InValid, false, PDOEnum.OBJECT_POS_0_NA, false, skipAMSName);
                    ComValIgnMod result2 = ignLst.Find(x => ((x.SkipAll) && (x.CommonCheck == commonValId)));
                    // Equivalent to "any of the three lookups found an entry".
                    if (!(result == null && result1 == null && result2 == null))
                    {
                        isToBeIgnored = true;
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return isToBeIgnored;
        }


        /// <summary>
        /// validation for current origination
        /// </summary>
        /// <param name="isTesterMsg">tester or UUT</param>
        /// <returns>changed test result</returns>
        public CurrentOriginDetails IdentifyOriginDetail(bool isTesterMsg = true)
        {
            // Tester-originated messages give NA and UUT-originated ones give Failed, each
            // labelled with the origin's declared name. The default of true treats the message as
            // the tester's.
            CurrentOriginDetails pass = null;
            try
            {

                if (isTesterMsg)
                {
                    pass = new CurrentOriginDetails(TestResult.NA, $"{OriginType.TESTER.DeclaredName()}");
                }
                else
                {
                    pass = new CurrentOriginDetails(TestResult.Failed, $"{OriginType.UUT.DeclaredName()}");
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return pass;
        }

        /// <summary>
        /// Slew Rate Validation
        /// </summary>
        /// <param name="valTestResult">Validation test result</param>
        /// <param name="requestPDMsg">request mesage</param>
        /// <param name="acceptPdMsg">accept message</param>
        /// <param name="psRdyPDMsg">PS_Ready message</param>
        /// <param name="prevObj_Pos">prev position</param>
        public void ValidateSlewRate(PDTestResult valTestResult, PDMessage requestPDMsg, PDMessage acceptPdMsg, PDMessage psRdyPDMsg, ref double prevObj_Pos)
        {
            try
            {
                // The requested object position defaults to 0 when OBJECT_POS_01 is absent. It is
                // written to prevObj_Pos at the end for the next call.
                double presObjPosition = 0;
                PDOElement reqObjPos;
                UsbPDHelper.TryGetPayloadMsgElement(requestPDMsg.PdoList, PDOEnum.OBJECT_POS_01, out reqObjPos);
                if (reqObjPos != null)
                    presObjPosition = reqObjPos.DecValue;

                if (acceptPdMsg != null && psRdyPDMsg != null)
                {
                    double slewRate = 0;
                    double point1 = 0;
                    double point2 = 0;


                    double samplingrate = 10;
                    if (FWAppObj.FWHost.ApplicationType == AppType.DCAPP)
                        samplingrate = 50;

                    double samplingInterval = 0;
                    double deltaV = 3.5;
                    double pointA = 0;
                    double pointB = 0;
                    int pointAindex = 0;
                    int pointBindex = 0;
                    // These fractions put the two measured points at 10% and 90% of the voltage
                    // swing, whichever of the two names carries the value.
                    double uperPercentage = 0.1;
                    double lowerPercentage = 0.9;
                    // The sample window runs from the end of the Request to the start of PS_RDY,
                    // so the whole VBUS transition lies inside it.
                    double timeInterval = psRdyPDMsg.dStartTime - requestPDMsg.dStopTime;
                    List<double> lstVbusSamples = FWAppObj.FWHost.RTDataManager.GetSamples((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, requestPDMsg.dStopTime, timeInterval);
                    // With fewer than two samples there is no first and last value to compare, so
                    // the result becomes NA.
                    if (lstVbusSamples.Count > 1)
                    {
                        point1 = lstVbusSamples[0];
                        point2 = lstVbusSamples[lstVbusSamples.Count - 1];
                        var deltaActual = Math.Abs(point2 - point1);

                        // A swing of 3.5 or less writes no result and only logs the two end
                        // voltages, so valTestResult keeps whatever state it had.
                        if (deltaActual > deltaV)
                        {
                            // The effective rate is the sample count divided by the window in
                            // seconds, and the interval is converted to microseconds. For example,
                            // 1000 samples over 0.1 s give 10000 samples per second and a 100 µs
                            // interval.
                            samplingrate = lstVbusSamples.Count / timeInterval;
                            samplingInterval = (1 / samplingrate) * 1000000;
                            // Rising edge: 5.0 V to 9.0 V gives a ΔV of 4.0, point A at 5.4 V and
                            // point B at 8.6 V, both located with the positive-transition helper.
                            if (point2 > point1)
                            {
                                pointA = point1 + uperPercentage * deltaActual;
                                pointB = point1 + lowerPercentage * deltaActual;
                                pointAindex = ModuleHelper.GetSampleIndexPosTrans(lstVbusSamples, pointA);
                                pointBindex = ModuleHelper.GetSampleIndexPosTrans(lstVbusSamples, pointB);

                            }
                            else
                            {
                                // Falling edge: both points are measured up from the final
                                // voltage. For example, 20 V to 5 V gives A at 18.5 V and B at 6.5
                                // V, located with the negative-transition helper.
                                pointA = point2 + lowerPercentage * deltaActual;
                                pointB = point2 + uperPercentage * deltaActual;
                                pointAindex = ModuleHelper.GetSampleIndexNgTrans(lstVbusSamples, pointA);
                                pointBindex = ModuleHelper.GetSampleIndexNgTrans(lstVbusSamples, pointB);
                            }
                            double voltageDiff = Math.Abs(pointB - pointA);
                            // For example, indices 200 and 520 at 100 µs give 32000 µs, so 3.2 V /
                            // 32000 µs = 0.0001 V per µs. Equal indices divide by zero, giving
                            // infinity, which fails the limit.
                            double sampleDiff = (pointBindex - pointAindex) * samplingInterval;
                            slewRate = voltageDiff / sampleDiff;
                            // Multiplying by 1000 turns V per µs into mV per µs, so the example
                            // above becomes 0.1. Taking the absolute value makes rising and
                            // falling edges compare the same way against the limit of 30.
                            var slewrateV = Math.Abs(slewRate * 1000);
                            if (slewrateV > 30)
                            {
                                valTestResult.UpdateTestResult(TestResult.Failed);
                                valTestResult.UpdateTestDesc($"Slew rate is not within the limit. Obtained value: {slewrateV}mV, measured at time :{requestPDMsg.dStopTime}s to {psRdyPDMsg.dStartTime}s ");
                            }
                            else
                            {
                                valTestResult.UpdateTestResult(TestResult.Passed);
                                valTestResult.UpdateTestDesc($"Slew rate measured: start time = {requestPDMsg.dStopTime}s stop time = {psRdyPDMsg.dStartTime}s, obtained ΔV: {deltaActual}, obtained slew rate: {slewrateV}mV");
                            }
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MEDIUM, $"V1: {point1}V, V2: {point2}V, Point A: {pointA}V, Point B: {pointB}V, Index A: {pointAindex}, Index B: {pointBindex}, Sampling rate: {samplingrate},slewrate:{slewrateV},sampling Interval:{samplingInterval}");
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MEDIUM, $"Obtained V1: {point1}V, V2: {point2}V");
                        }

                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.NA);
                        valTestResult.UpdateTestDesc("Kindly check the SlewRate calculation");
                        // The log shows the Accept stop time, although the window itself starts at
                        // the Request stop time.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MEDIUM, $"Obtained sample count: {lstVbusSamples.Count}, {MsgType.Accept.DeclaredName()} stop time: {acceptPdMsg.dStopTime}S, " +
                            $"{ MsgType.PS_Rdy.DeclaredName()} start time: {psRdyPDMsg.dStartTime}S and sample interval time {timeInterval}sec at protocol index {requestPDMsg.ActualGlobalIndex}.");
                    }
                }
                else
                {
                    // Without both an Accept and a PS_RDY message there is no transition window to
                    // sample, so the check fails.
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    valTestResult.UpdateTestDesc($"Kindly check the {MsgType.PS_Ready.DeclaredName()} AMS and confirm the failure");
                }
                // The position is saved on every path that reaches here, including the failure and
                // NA paths.
                prevObj_Pos = presObjPosition;
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// A position above 7 in either argument switches both lookups to the latest
        /// EPR_Source_Capabilities message before the request, matched directly on PsIndex.
        /// Otherwise the lookups use the latest Source_Capabilities message, matched on PsIndex +
        /// 1, so position 3 selects PsIndex 2. An out parameter stays null when no profile matches.
        /// </summary>
        private void GetPresandPrevPDOVoltage(PDMessage requestPDMsg, double prevObj_Pos, double presObjPosition, out PsTestSelection pres_PDO, out PsTestSelection prev_PDO)
        {
            pres_PDO = null;
            prev_PDO = null;
            try
            {
                List<PDMessage> tot_rxList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<PsTestSelection> elePDOList = new List<PsTestSelection>();
                if (presObjPosition > 7 || prevObj_Pos > 7)
                {
                    PDMessage lastpdMsg = tot_rxList.FindLast(x => x.ActualGlobalIndex < requestPDMsg.ActualGlobalIndex && x.msgType == MsgType.EPR_Source_Capabilities);

                    elePDOList = ModuleHelper.GetAllPowerProfile(lastpdMsg);
                    pres_PDO = elePDOList.Find(x => x.PsIndex == presObjPosition);
                    prev_PDO = elePDOList.Find(x => x.PsIndex == prevObj_Pos);
                }
                else
                {
                    PDMessage lastpdMsg = tot_rxList.FindLast(x => x.ActualGlobalIndex < requestPDMsg.ActualGlobalIndex && x.msgType == MsgType.Source_Capabilities);

                    elePDOList = ModuleHelper.GetAllPowerProfile(lastpdMsg);
                    pres_PDO = elePDOList.Find(x => (x.PsIndex + 1) == presObjPosition);
                    prev_PDO = elePDOList.Find(x => (x.PsIndex + 1) == prevObj_Pos);
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Builds a symmetric band around actValue. For example, 5.0 with 10 percent gives 4.5 to
        /// 5.5. Dividing by 100.0 keeps the fraction in floating point, whereas integer division
        /// would turn 10 / 100 into 0. A negative actValue makes minLimit larger than maxLimit.
        /// </summary>
        public void GetMinMaxLimitWithOffset(double actValue, int offsetPercentage, out double minLimit, out double maxLimit)
        {
            minLimit = 0;
            maxLimit = 0;
            try
            {
                minLimit = actValue - actValue * (offsetPercentage / 100.0);
                maxLimit = actValue + actValue * (offsetPercentage / 100.0);
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
