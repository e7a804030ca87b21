/*
 * Helper members for Fast Role Swap (FRSwap) compliance tests. They derive per-condition mode
 * settings, decide applicability from the VIF power-interruption field, queue a tester assertion
 * message, build sink power profiles and grade captured results. Grading reads PD messages from
 * the port A stream and VBUS voltage and current samples from RTDataManager, then writes a
 * TestResult and a description into the given PDTestResult. ValidateFRSwapAssertedSignal hands
 * back the FRSwap signal message by ref, and the electrical and PD-message step methods take its
 * start or stop time as their reference, so it must run first. The DC condition method prompts the
 * operator and blocks while polling the assertion list; nearly every method catches and logs
 * exceptions, returning its default value.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using AppFrameWork;
using NorveVo;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using NorveVo.AMS_validation;
using static TestCaseHelper.TestCaseDetails;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Fills VconnLev, rev and TstPwrRle of ModeDet by searching the test condition's declared
        /// name for fixed substrings. Each group is checked independently, so one name can set all
        /// three; for example, a name holding Max, Rev3 and Src gives 5.5 V, PD3 and a tester Sink
        /// role. An exception is logged and leaves whatever fields were already set.
        /// </summary>
        public void UpdatePDModDetailsUsingTestConditionName(PDM_TestConditions items, PDModeDetails ModeDet)
        {
            try
            {
                // Min is tested before Mid and Max, so a name containing more than one of them
                // takes the first match. A name with none of them still gets 3.3 V, so VconnLev is
                // always overwritten.
                if (items.DeclaredName().Contains("Min"))
                {
                    ModeDet.VconnLev = VconnVoltage.V_3_3V;
                }
                else if (items.DeclaredName().Contains("Mid"))
                {
                    ModeDet.VconnLev = VconnVoltage.V_4_3V;
                }
                else if (items.DeclaredName().Contains("Max"))
                {
                    ModeDet.VconnLev = VconnVoltage.V_5_5V;
                }
                else
                    ModeDet.VconnLev = VconnVoltage.V_3_3V;
                // Rev3 wins over Rev2 when both appear. With neither, rev becomes PDRev_NA rather
                // than keeping its old value.
                if (items.DeclaredName().Contains("Rev3"))
                    ModeDet.rev = PD_Spec_Revision.PD3;
                else if (items.DeclaredName().Contains("Rev2"))
                    ModeDet.rev = PD_Spec_Revision.PD2;
                else
                {
                    ModeDet.rev = PD_Spec_Revision.PDRev_NA;
                }
                // The tester takes the opposite role to the one in the name. Both checks run, so a
                // name with both Src and Snk ends as Source; a name with neither keeps the
                // previous TstPwrRle.
                if (items.DeclaredName().Contains("Src"))
                    ModeDet.TstPwrRle = TesterPowerRole.Sink;
                if (items.DeclaredName().Contains("Snk"))
                    ModeDet.TstPwrRle = TesterPowerRole.Source;
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
        }
        /// <summary>
        /// Can only clear IsApplicable, never set it, and only for the five UFP FRSwap tests listed
        /// below. Every other test enum leaves modeDet unchanged.
        /// </summary>
        public void UpdateTestCondApplicability(PDModeDetails modeDet, ComplianceTestEnum testEnum)
        {
            switch (testEnum)
            {
                case ComplianceTestEnum.FRSwap_CC_Swap_Presence_Removal_AC_For_UFP:
                case ComplianceTestEnum.FRSwap_CC_Swap_Presence_Removal_DC_For_UFP:
                case ComplianceTestEnum.FRSwap_Extended_Vbus_Removal_AC_For_UFP:
                case ComplianceTestEnum.FRSwap_Extended_Vbus_Removal_DC_For_UFP:
                case ComplianceTestEnum.FRSwap_Vbus_Removal_For_UFP:
                    // A missing VIF value becomes NA, so the comparisons below never see null.
                    PowerInterruptionAvailable? powerInterruption = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.power_interruption_available) ?? PowerInterruptionAvailable.NA;
                    // Outcome by declared value: for Description_C or Description_A only _1UFP
                    // stays applicable; for None neither stays; for NA, Description_B or any other
                    // value only _0UFP stays.
                    if (modeDet.TestCondition == PDM_TestConditions._0UFP)
                    {
                        if (powerInterruption == PowerInterruptionAvailable.Description_C || powerInterruption == PowerInterruptionAvailable.Description_A || powerInterruption == PowerInterruptionAvailable.None)
                        {
                            modeDet.IsApplicable = false;
                        }
                    }
                    else if (modeDet.TestCondition == PDM_TestConditions._1UFP)
                    {
                        if (powerInterruption != PowerInterruptionAvailable.Description_C && powerInterruption != PowerInterruptionAvailable.Description_A)
                        {
                            modeDet.IsApplicable = false;
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Queues one SOP message for the tester, built from the assertion data held in
        /// m_databuffer_PDC after SendAsrtMsg runs. Test cases listed in FwImpTestCases get nothing
        /// queued.
        /// </summary>
        public void AddTestStAsrtMsg(bool isTstProcStart, byte TestCondInd, TestCaseHelper.TestCaseDetails ObjTestCaseDetails)
        {
            try
            {
                if (!FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum))
                {
                    FwMsgCfg fwMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // The buffer is copied only after this call, so the queued payload reflects
                    // the buffer as SendAsrtMsg leaves it.
                    m_ObjConfHelp.m_objPDCtrl.SendAsrtMsg(isTstProcStart, TestCondInd);
                    fwMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsg.RxExpTimer = 5;
                    fwMsg.TxTimer = 1000;
                    // The message is only appended to MessageGroup_Consolidated.msgList; nothing
                    // in this method transmits it.
                    m_ObjConfHelp.MessageGroup_Consolidated.msgList.Add(fwMsg);
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }

        }

       


        /// <summary>
        /// Builds a non-PPS PowerProfile of the given supply type and copies each bool flag and the
        /// FRSwap current field into it as passed. The PPS-related constructor arguments are fixed
        /// at 0 and NotPPS whatever powerSupplyType is. Returns null if the constructor throws; if
        /// a later setter throws, the partly set profile is returned.
        /// </summary>
        public PowerProfile UpdateSinkPDOProfile(double voltage, double current, bool isExtPwr = false, PowerSupplyType powerSupplyType = PowerSupplyType.Fixed, bool isDualRolePwr = false, bool isHigherCap = false, bool isUSBCommnCap = false, bool isDataRoleSwap = false, FRSwap frSwapCap = FRSwap.FR_Swap_Not_Supported)
        {
            PowerProfile appSinkPowerProfile = null;
            try
            {
                appSinkPowerProfile = new PowerProfile(voltage, current, isExtPwr, powerSupplyType
                , 0, ProgrammablePowerSupplyType.NotPPS, 0);
                appSinkPowerProfile.DualRolePowerbitSet = isDualRolePwr;
                appSinkPowerProfile.HigherCapbitCleared = isHigherCap;
                appSinkPowerProfile.USBCommCapbitCleared = isUSBCommnCap;
                appSinkPowerProfile.dataRoleSwapbitCleared = isDataRoleSwap;
                appSinkPowerProfile.Fast_Role_Swap_USB_Type_C_Current = frSwapCap;
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }


            return appSinkPowerProfile;
        }

        /// <summary>
        /// Maps the FRSwap current capability to a current value. Max_1_5_A gives 1.5 and Max_3_A
        /// gives 3, while any other value returns the 0.9 default.
        /// </summary>
        public double GetCurrentFromFRSwap(FRSwap frSwapCap)
        {
            double slewRate = 0.9;
            try
            {
                if (frSwapCap == FRSwap.Max_1_5_A)
                {
                    slewRate = 1.5;
                }
                else if (frSwapCap == FRSwap.Max_3_A)
                {
                    slewRate = 3;
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
            return slewRate;
        }


        /// <summary>
        /// Method to validate FRSwap signal asserted by Tester or UUT
        /// </summary>
        /// <param name="msgCollec">PD message collection</param>
        /// <param name="assertionTestResult">PDTestResult object with testcase details</param>
        /// <param name="isTesterAssertFRSwapSignal">Is FRSwap asserted by Tester</param>
        public bool ValidateFRSwapAssertedSignal(List<PDMessage> msgCollec, PDTestResult assertionTestResult, bool isTesterAssertFRSwapSignal, ref PDMessage frSwapAssertMsg)
        {
            // Returns true only when a message was found and it is either in the FRS category,
            // whatever its origin, or has secondary type FRS_ and comes from the side named by
            // isTesterAssertFRSwapSignal.
            bool isAssertFRSwap = false;
            try
            {
                // frSwapAssertMsg is set here even if the checks below reject it, so a caller can
                // get a message back together with a false return. In that case no test result is
                // written.
                frSwapAssertMsg = objHelper.GetFRswap_timingMessage(msgCollec, false, isTesterAssertFRSwapSignal);
                if (frSwapAssertMsg != null)
                {
                    if (frSwapAssertMsg.m_MsgCategory == MsgCatagory.FRS || (frSwapAssertMsg.msgTypeSec == MsgTypeSec.FRS_
                        && frSwapAssertMsg.IsTesterMsg == isTesterAssertFRSwapSignal)) 
                    {
                        isAssertFRSwap = true;
                    }
                }
                else
                {
                    // A missing tester signal is treated as an Incomplete setup problem, while a
                    // missing UUT signal fails the test.
                    if (isTesterAssertFRSwapSignal)
                    {
                        assertionTestResult.UpdateTestResult(TestResult.Incomplete);
                        assertionTestResult.UpdateTestDesc("Tester failed to send FRSwap signal");
                    }
                    else
                    {
                        assertionTestResult.UpdateTestResult(TestResult.Fail);
                        assertionTestResult.UpdateTestDesc("UUT failed to send FRSwap signal");
                    }
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
            return isAssertFRSwap;
        }

        /// <summary>
        /// Method to perform Electrical Test steps for FRSwap - ValidateFRSwapVBUSElectricalSteps
        /// </summary>
        /// <param name="valOneTestResult">ActualTestResult</param>
        public void ValidateFRSwapVBUSElectricalStepsOne(PDTestResult valOneTestResult, PDMessage frSwapSignalAssertMsg)
        {
            try
            {
                // Averages VBUS over the 10 ms after the signal assertion ends (dStopTime); the
                // average returned by GetAverageValue is the value graded below.
                double timeWindow = 0.01;
                double avgVoltage = 0;
                double Stddevition = 0;
                double avgVoltageForFR = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, frSwapSignalAssertMsg.dStopTime, timeWindow, out avgVoltage, out Stddevition, true);

                // Fails when the average is below vSafe0V max, and passes at or above it. The
                // 0#.#### format forces two integer digits, so 5.1234 prints as 05.1234, and the
                // window shown runs from dStopTime to dStopTime + 0.01.
                if (avgVoltageForFR < PDSpecLimits.vSafe0V_Max)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc(string.Format("UUT failed to provide the VBUS after sending Fast Role Swap Signal.Measured Voltage: {0} from {1} to {2}", avgVoltageForFR.ToString("0#.####"), frSwapSignalAssertMsg.dStopTime, frSwapSignalAssertMsg.dStopTime + timeWindow));
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Pass);
                    valOneTestResult.UpdateTestDesc(string.Format("UUT supplied the VBUS after sending Fast Role Swap Signal.Measured Voltage: {0} from {1} to {2}", avgVoltageForFR.ToString("0#.####"), frSwapSignalAssertMsg.dStopTime, frSwapSignalAssertMsg.dStopTime + timeWindow));
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
        }

        /// <summary>
        /// Grades the power on VBUS right after the voltage reaches vSafe5V min, writing Pass or
        /// Fail into valOneTestResult.
        /// </summary>
        public void ValidateFRSwapVBUSElectricalStepsTwo(PDTestResult valOneTestResult, PDMessage frSwapSignalAssertMsg)
        {
            try
            {
                // Searches up to 50 ms past dStopTime for the sample where VBUS crosses vSafe5V
                // min. GetClockTickForValue returns -1 when there is no such sample, and the
                // timing then falls back to dStopTime itself.
                double timeWindow = 0.05;
                long clkTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, frSwapSignalAssertMsg.dStopTime, timeWindow, PDSpecLimits.vSafe5V_Min, false);
                double time = 0;
                if (clkTick != -1)
                {
                    time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTick);
                }
                else
                {
                    time = frSwapSignalAssertMsg.dStopTime;
                }
                // Current and voltage are each averaged over 200 us from the chosen time and
                // multiplied to give power in watts.
                double DQ2val = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT, time, 0.0002, true);
                double VBUSvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, time, 0.0002, true);
                double PowerValue = VBUSvalue * DQ2val;
                // Passes below 2.5 W. For example, 5 V at 0.4 A is 2.0 W and passes, while 5 V at
                // 0.6 A is 3.0 W and fails; exactly 2.5 W also fails.
                if (PowerValue < 2.5)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Pass);
                    valOneTestResult.UpdateTestDesc(string.Format("Tester draws no current after dropped VBUS .Measured Voltage: {0} and Current {1} from {2} to {3}. Limit <{4}W", VBUSvalue.ToString("0#.####"), DQ2val.ToString("0#.####"), time, time + 0.0002, 2.5));
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc(string.Format("Tester draws current after dropped VBUS .Measured Voltage: {0} and Current {1} from {2} to {3}. Limit <{4}W", VBUSvalue.ToString("0#.####"), DQ2val.ToString("0#.####"), time, time + 0.0002, 2.5));
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
        }

        /// <summary>
        /// Averages VBUS over one second from dStopTime and passes when that average is below
        /// vSafe5V min, so this step expects VBUS not to be supplied. Only the message's stop time
        /// is used.
        /// </summary>
        public void ValidateFRSwapVBUSElectricalStepsThree_One(PDTestResult valOneTestResult, PDMessage frSwapSignalAssertMsg)
        {
            try
            {
                double avgVoltage;
                avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, frSwapSignalAssertMsg.dStopTime, 1, true);
                if (avgVoltage < PDSpecLimits.vSafe5V_Min)
                {
                    valOneTestResult.UpdateTestResult(TestResult.Pass);
                    valOneTestResult.UpdateTestDesc(string.Format("UUT does not supply VBUS"));
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc(string.Format("UUT supply VBUS"));
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
        }

        public void ValidateFRSwapVBUSElectricalStepsThree_Two(PDTestResult valTwoTestResult, PDMessage frSwapSignalAssertMsg)
        {
            try
            {
                double timeWindow = 0.05;
                // The first search matches ValidateFRSwapVBUSElectricalStepsTwo: the vSafe5V min
                // crossing within 50 ms of dStopTime, or dStopTime when none is found.
                long clkTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, frSwapSignalAssertMsg.dStopTime, timeWindow, PDSpecLimits.vSafe5V_Min, false);
                double time = 0;
                if (clkTick != -1)
                {
                    time = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTick);
                }
                else
                {
                    time = frSwapSignalAssertMsg.dStopTime;
                }

                // The second search starts at the first crossing and looks only 150 us ahead, for
                // the opposite crossing of vSafe5V min. If none is found, the time is set beyond
                // any window, which gives a Fail.
                long clkTickUpperVSafe5V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, time, 0.00015, PDSpecLimits.vSafe5V_Min, true);
                double timeupperVSafe5V = 0;
      
                if (clkTickUpperVSafe5V != -1)
                {
                    timeupperVSafe5V = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTickUpperVSafe5V);
                }
                else
                {
                    timeupperVSafe5V = double.MaxValue;
                }
                // Passes when the two crossings are under 150 us apart. For example, a first
                // crossing at 1.000000 s and a second at 1.000120 s gives 120 us and passes, while
                // 150 us or more fails. Math.Abs keeps the gap positive whichever time is larger.
                double abstime = Math.Abs(timeupperVSafe5V - time);
                if (abstime < 0.00015)
                {
                    valTwoTestResult.UpdateTestDesc(string.Format("UUT supplies VBUS within tSrcFRSwap(200us)"));
                    valTwoTestResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to supplies VBUS within tSrcFRSwap(200us)"));
                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
        }

        /// <summary>
        /// Validates Pd message part of FRSwap test case
        /// </summary>
        /// <param name="stAMSIndex">StartIndex of AMS</param>
        /// <param name="spAMSIndex">Stop Index for AMS</param>
        /// <param name="valOneTestResult">ActualTestResult</param>
        public void ValidateUUTGetSinkCap(int stAMSIndex, int spAMSIndex, PDTestResult valOneTestResult, FRSwap? frSwapSinkCapabilities)
        {
            try
            {
                #region Get Sink cap
                // First finds the Get_Sink_Cap AMS in the given range. When one is found, the stop
                // index is pulled back to its global start index, so the Sink_Cap search below
                // only covers stAMSIndex up to that Get_Sink_Cap; otherwise the original range is
                // kept.
                var desParams = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Get_Sink_Cap);

                AtomicMessageSequence curObtainedPwrAMS = GetDesiredAMS(desParams);

                if (curObtainedPwrAMS != null)
                {
                    spAMSIndex = curObtainedPwrAMS.GlobalStIndex;
                }
                desParams = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.Sink_Cap);
                var sink_capAMS = GetDesiredAMS(desParams);

                // With more than one element, the second element must be a tester-sent Sink_Cap
                // message, and its PDOs are checked. With one or zero elements, the tester is
                // failed for not responding. With no AMS at all, only the VIF value decides.
                if (sink_capAMS != null)
                {
                    if (sink_capAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        var indexMsg_10 = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(sink_capAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);

                        if (indexMsg_10 != null && indexMsg_10.msgType == MsgType.Sink_Cap)
                        {
                            if (indexMsg_10.IsTesterMsg)
                            {
                                // Only the first PDO carrying the
                                // Fast_Role_Swap_USB_Type_C_Current field is judged, because the
                                // break stops at it. If no PDO has the field, or the message is
                                // not a tester Sink_Cap, no result is written.
                                List<PDOData> sinkcap_PDOList = indexMsg_10.PdoList;
                                for (int pdoIndex = 0; pdoIndex < sinkcap_PDOList.Count; pdoIndex++)
                                {
                                    PDOElement tempPDElement = sinkcap_PDOList[pdoIndex].GetPDOElement(PDOEnum.Fast_Role_Swap_USB_Type_C_Current, "");

                                    if (tempPDElement != null)
                                    {
                                        // The decoded field value is cast directly to FRSwap, so
                                        // the enum's numeric values must equal the field
                                        // encodings. A mismatch is Incomplete, treated as a tester
                                        // setup error. A null frSwapSinkCapabilities makes .Value
                                        // throw InvalidOperationException, which the catch logs
                                        // without writing a result.
                                        if (frSwapSinkCapabilities.Value == (FRSwap)tempPDElement.DecValue)
                                        { 
                                            valOneTestResult.UpdateTestResult(TestResult.Pass);
                                            valOneTestResult.UpdateTestDesc(string.Format("The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink value matched with PDO"));
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valOneTestResult.UpdateTestDesc(string.Format("Tester failed to set FR_Swap_Type_C_Current_Capability_As_Initial_Sink value in Sink_Cap PDO"));
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                        valOneTestResult.UpdateTestDesc(string.Format("Tester failed to respond Get_Sink_Cap"));
                    }
                }
                else
                {
                    // Without a Sink_Cap exchange, Not_Supported passes. Any other capability only
                    // gets a description, and the result keeps its earlier value.
                    if (frSwapSinkCapabilities.Value == FRSwap.Not_Supported)
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Pass);
                        valOneTestResult.UpdateTestDesc(string.Format("The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink is {0}", frSwapSinkCapabilities.Value.DeclaredName()));
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc(string.Format("The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink is {0}", frSwapSinkCapabilities.Value.DeclaredName()));
                    }
                }
                #endregion
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }

        }

        /// <summary>
        /// Passes when curAMS is null and fails when it holds elements; a non-null AMS with no
        /// elements writes nothing. frSwapSinkCapabilities only feeds the description.
        /// </summary>
        public void ValidateFRSwapPDMessageStepOne(AtomicMessageSequence curAMS, PDTestResult valOneTestResult, FRSwap frSwapSinkCapabilities)
        {
            try
            {
                if (curAMS != null)
                {
                    if (curAMS.ExpAMS.AmsElement.Count > 0)
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                        valOneTestResult.UpdateTestDesc(string.Format("UUT sent FR_Swap message. The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink is {0}", frSwapSinkCapabilities.DeclaredName()));
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Pass);
                    valOneTestResult.UpdateTestDesc(string.Format("UUT not sending FR_Swap message. The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink is {0}", frSwapSinkCapabilities.DeclaredName()));
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }

        }

        /// <summary>
        /// Returns true whenever the AMS's first element is a UUT-sent FR_Swap message, whether or
        /// not its timing passed.
        /// </summary>
        public bool ValidateFRSwapPDMessageStepTwo(PDMessage frSwapSignalAssertMsg, PDTestResult valTwoTestResult, AtomicMessageSequence curAMS)
        {
            bool isFRSmsgDetected = false;
            try
            {
                if (curAMS != null)
                {
                    if (curAMS.ExpAMS.AmsElement.Count > 0)
                    {
                        var indexMsg = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                        // If the first element is missing, is not FR_Swap or was sent by the
                        // tester, nothing is written and false is returned.
                        if (indexMsg != null && indexMsg.msgType == MsgType.FR_Swap && !indexMsg.IsTesterMsg)  
                        {
                            isFRSmsgDetected = true;
                            var timeFRS = frSwapSignalAssertMsg.dStartTime;
                            var timeMsg = indexMsg.dStartTime;
                            // The gap runs from the signal's dStartTime (not dStopTime) to the
                            // message's start. The 0.01505 s limit is 50 us plus 15 ms: a signal
                            // at 1.000 s and a message at 1.012 s gives 0.012 s and passes, while
                            // exactly 0.01505 s fails.
                            var timeDiff = timeMsg - timeFRS;
                            var tSrcFRSwap_Max = 0.01505;
                            if (timeDiff < tSrcFRSwap_Max) //tSrcFRSwap_Max
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                valTwoTestResult.UpdateTestDesc(string.Format("UUT sent FRSwap message within tFRSwapRx max plus tFRSwapInit max (50us+15ms).Measured time " + timeDiff.ToString("0#.######") + "s"));
                            }
                            else
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send FRSwap message within tFRSwapRx max plus tFRSwapInit max (50us+15ms).Measured time " + timeDiff.ToString("0#.######") + "s"));
                            }
                        }
                    }
                    else
                    {
                        // An AMS with no elements is put on the tester as Incomplete, while no AMS
                        // at all fails the UUT.
                        valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                        valTwoTestResult.UpdateTestDesc(string.Format("Tester failed to respond FRSwap message"));
                    }
                }
                else
                {
                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                    valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send FRSwap message"));
                }
            }
            catch (Exception exc) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + exc, DebLogIdentifier.PDVerificationTests); }
            return isFRSmsgDetected;
        }

        /// <summary>
        /// With a VIF loaded, marks the test Not Applicable and reports the DUT type of port 1.
        /// Without a VIF, the test is failed.
        /// </summary>
        public void UpdateUUTNonApplicababilityTestResult(PDTestResult testResult)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    testResult.UpdateTestResult(TestResult.NotApplicable);
                    testResult.UpdateTestDesc(string.Format("PD_Port_Type is {0}", ModuleHelper.DUTType_P1.DeclaredName()));
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Fail);
                    testResult.UpdateTestDesc("This test case requires VIF file");
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
        }

        /// <summary>
        /// True only for Description_C; null and every other value give false.
        /// </summary>
        public bool IsDC_CheckApplicable(PowerInterruptionAvailable? powerInterruption)
        {
            bool isApplicable = false;
            try
            {
                if ((powerInterruption.HasValue) && powerInterruption == PowerInterruptionAvailable.Description_C)
                {
                    isApplicable = true;
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return isApplicable;
        }

        /// <summary>
        /// Runs the DC setup only for Description_C. It first waits for the switch assertion for up
        /// to about 24 s. If that assertion never arrives, no prompt is shown, no configuration is
        /// made and false is returned.
        /// </summary>
        public bool ExecuteFRSwap_DC_TestCondition(PowerInterruptionAvailable? powIntrAvail)
        {
            bool isDCMode = false;
            try
            {
                bool IsDC_CheckApplicable = this.IsDC_CheckApplicable(powIntrAvail);

                if (IsDC_CheckApplicable)
                {
                    bool isSwitchAssert = this.FindFRSwap_Switch_Assertion();
                    if (isSwitchAssert)
                    {
                        WebUIMessageReply result = FWAppObj.FWHost.ShowMessage("Please ensure USB-IF DC AUTO box is connected to C2 and UUT as per the setup diagram and click YES\nClick NO if USB-IF DC AUTO box is not available", "FRSdcSwitch.png", "USB Power Delivery - FRS.SRC");
                        if (result.ResponseButton == ResponseButton.Yes)
                        {
                            // After configuring DC mode, the method blocks for up to about two
                            // minutes in FindTestStop_Assertion. That result is ignored, and true
                            // is returned either way.
                            this.m_ObjConfHelp.FRSwap_DC_Configuraion(IsDC_CheckApplicable);
                            isDCMode = true;
                            FindTestStop_Assertion();
                        }
                        else
                        {
                            // Answering No still makes a configuration call, passing false, and
                            // the method returns false.
                            this.m_ObjConfHelp.FRSwap_DC_Configuraion(false);
                        }
                    }
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return isDCMode;
        }

        /// <summary>
        /// Returns true when the operator confirms the AC box for Description_C, or without any
        /// prompt for Description_A or Description_B. Unlike the DC path, no configuration call or
        /// assertion wait is made here.
        /// </summary>
        public bool ExecuteFRSwap_AC_TestCondition(PowerInterruptionAvailable? powIntrAvail)
        {
            bool prompted = false;
            try
            {
                // The shared Description_C check is reused, so the AC prompt also appears only for
                // Description_C.
                bool IsDC_CheckApplicable = this.IsDC_CheckApplicable(powIntrAvail);

                if (IsDC_CheckApplicable)
                {
                    WebUIMessageReply result = FWAppObj.FWHost.ShowMessage("Please ensure USB-IF AC AUTO box is connected to C2 and UUT as per the setup diagram and click YES\nClick NO if USB-IF AC AUTO box is not available", "FRSacSwitch.png", "USB Power Delivery - FRS.SRC");
                    if (result.ResponseButton == ResponseButton.Yes)
                    {
                        prompted = true;
                    }
                }
                if (powIntrAvail == PowerInterruptionAvailable.Description_A || powIntrAvail == PowerInterruptionAvailable.Description_B)
                {
                    prompted = true;
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return prompted;
        }


        /// <summary>
        /// Polls the assertion list for the FRSwap_5000_Switch_PRS_Check assertion up to 30 times,
        /// waiting 800 ms before each look. Even a message already present costs at least 800 ms,
        /// and a miss blocks for about 24 s plus lookup time. startIndex stays the same on every
        /// pass.
        /// </summary>
        public bool FindFRSwap_Switch_Assertion(int startIndex = 0)
        {
            bool isStopMsgRcvd = false;
            try
            {
                int retryCount = 30;
                for (int idx = 0; idx < retryCount; idx++)
                {
                    WaitFor(800);
                    PDMessage testSTopMsg = this.GetAssertionMessageFromAssertionList(startIndex,
                    MsgType.DPM_Assert_Received, MsgTypeSec.FRSwap_5000_Switch_PRS_Check, MsgTypeSec.Tech_Timer);

                    if (testSTopMsg != null)
                    {
                        isStopMsgRcvd = true;
                        break;
                    }
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return isStopMsgRcvd;
        }

        /// <summary>
        /// Picks a subsampling factor from the host application type. Type C gets 100, or 1000 when
        /// isDefault; any other type gets 10, or 100 when isDefault. The initial 1000 is
        /// overwritten on every path that does not throw.
        /// </summary>
        public int SetSubSampling(bool isDefault = false, int slewRateAccuracy = -1)
        {
            int subsampling = 1000;
            try
            {
                if (!isDefault)
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.C)
                        subsampling = 100;
                    else
                        subsampling = 10;
                }
                else
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.C)
                        subsampling = 1000;
                    else
                        subsampling = 100;
                }
                // Only -1 keeps the value chosen above, because for -1 both sides are false. Any
                // other value, including other negatives such as -5, makes the first test true and
                // is returned as is.
                if (slewRateAccuracy != -1 || !(slewRateAccuracy < 0))
                {
                    subsampling = slewRateAccuracy;
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return subsampling;
        }

        /// <summary>
        /// Uses the same polling pattern as FindFRSwap_Switch_Assertion, but waits for the
        /// FRSwap_5100_DRP_Stop assertion, with 1 s between looks.
        /// </summary>
        public bool FindTestStop_Assertion(int startIndex = 0)
        {
            bool istestStopMsgRcvd = false;
            try
            {
                int retryCount = 120; //max 2min wait here.
                for (int idx = 0; idx < retryCount; idx++)
                {
                    WaitFor(1000);
                    PDMessage testSTopMsg = this.GetAssertionMessageFromAssertionList(startIndex,
                    MsgType.DPM_Assert_Received, MsgTypeSec.FRSwap_5100_DRP_Stop, MsgTypeSec.Tech_Timer);

                    if (testSTopMsg != null)
                    {
                        istestStopMsgRcvd = true;
                        break;
                    }
                }
            }
            catch (Exception exc) { LogExceptionIntoDebugLogger(exc); }
            return istestStopMsgRcvd;
        }
    }
}
