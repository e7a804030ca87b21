/*
 * Checks, for each supported PD mode iteration in the captured port A trace, that a battery charge
 * or discharge robustness run set up a PD contract, drew current at a VBUS voltage in range, and
 * ended by the exit criterion the user chose in ModuleHelper (time, current, state of charge or
 * temperature). Validate cuts the full message and AMS lists into per-iteration index ranges. It
 * checks the contract with ValidatePDContract, which calls the VBUS measurement, and only on
 * success sends control to one exit-criterion check. The checks write into the shared valAssertion
 * fields, which Validate then adds to one parent result per iteration. The time-based check blocks
 * on a wait before it reads the trace.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    public class TC_10_Battery_Charge_and_Discharge_Test_Exit_Criteria_Validation : RobustnessTestcase
    {

        /// <summary>
        /// Shared results, numbered after their TC_10 identifiers. Validate creates 1, 4–8 and 15
        /// at the start of every iteration, and 2 and 3 only in charging mode. 9–14 and 16–21 are
        /// created only inside the exit-criterion branch that uses them. Any field left unassigned
        /// is still null, or holds the object from an earlier iteration, when Validate adds all 21
        /// to the parent result.
        /// </summary>
        private PDTestResult valAssertion1 = null;
        private PDTestResult valAssertion2 = null;
        private PDTestResult valAssertion3 = null;
        private PDTestResult valAssertion4 = null;
        private PDTestResult valAssertion5 = null;
        private PDTestResult valAssertion6 = null;
        private PDTestResult valAssertion7 = null;
        private PDTestResult valAssertion8 = null;
        private PDTestResult valAssertion9 = null;
        private PDTestResult valAssertion10 = null;
        private PDTestResult valAssertion11 = null;
        private PDTestResult valAssertion12 = null;
        private PDTestResult valAssertion13 = null;
        private PDTestResult valAssertion14 = null;
        private PDTestResult valAssertion15 = null;
        private PDTestResult valAssertion16 = null;
        private PDTestResult valAssertion17 = null;
        private PDTestResult valAssertion18 = null;
        private PDTestResult valAssertion19 = null;
        private PDTestResult valAssertion20 = null;
        private PDTestResult valAssertion21 = null;

        /// <summary>
        /// Hands the test details, tester configuration helper and validation helper to
        /// RobustnessTestcase; ObjTstrUtil and ObjValHelp, used throughout this class, are
        /// inherited members.
        /// </summary>
        public TC_10_Battery_Charge_and_Discharge_Test_Exit_Criteria_Validation(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objTestCaseDetails, tstrUtil, valHelper) { }

        /// <summary>
        /// Runs only the base pre-configuration; a thrown exception is logged and reported as false
        /// instead of propagating to the caller.
        /// </summary>
        public override bool PreConfigure()
        {
            bool result = false;
            try
            {
                result = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as PreConfigure for the configuration step: any exception from the base
        /// call yields false after logging.
        /// </summary>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                result = base.Configure();
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds a new parent result on every iteration but returns only the last one, because
        /// Tc10_Res is reassigned each pass. It returns null when there are no supported modes or
        /// when an exception occurs before the first assignment.
        /// </summary>
        public override PDTestResult Validate()
        {
            // The base validation runs before any trace access, and its return value is ignored.
            base.Validate();
            PDTestResult Tc10_Res = null;

            try
            {
                // Keyed by mode index; the loop uses only its Count and passes the loop counter
                // itself as the iteration number to the index lookups below.
                Dictionary<int, PDModeDetails> ListOfPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iter = 0; iter < ListOfPDModes.Count; iter++)
                {
                    // These assertions are rebuilt on every iteration so each mode starts from
                    // fresh results; 4–6 are created a second time in the discharge branch.
                    valAssertion1 = new PDTestResult("PD Contract Establishment Verification", "TC_10#1");
                    valAssertion4 = new PDTestResult("Discharging Mode Highest PDO Request Verification", "TC_10#4");
                    valAssertion5 = new PDTestResult("Discharging Mode Expected Load Draw Verification", "TC_10#5");
                    valAssertion6 = new PDTestResult("Discharging Mode Stable Voltage and Current Verification", "TC_10#6");

                    valAssertion7 = new PDTestResult("Time-Based Charge Exit Verification", "TC_10#7");

                    valAssertion8 = new PDTestResult("Current-Based Charge Exit Verification", "TC_10#8");

                    valAssertion15 = new PDTestResult("Time-Based Discharge Exit Verification", "TC_10#15");

                    // Both lists cover the whole port A capture, not just this iteration.
                    List<AtomicMessageSequence> ourAmsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> ourMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int amsStartIndex = -1;
                    int amsStopIndex = -1;
                    PDMessage requestMsg = null;
                    // The out indices bound this iteration's part of the AMS list; false is passed
                    // to both index lookups.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iter, out amsStartIndex, out amsStopIndex, ourAmsList, false);
                    int msgStartIndex, msgStopIndex;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iter, out msgStartIndex, out msgStopIndex, ourMsgList, false);
                    // Bundles the full lists with this iteration's bounds; the checks below read
                    // the bounds through it as iStAmsList, iSPAmsList and iSpMsgList.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(ourMsgList, msgStartIndex, msgStopIndex, ourAmsList, amsStartIndex, amsStopIndex);
                    // The contract assertion starts as Pass. On the charge path ValidatePDContract
                    // regrades it. The discharge path writes its contract outcome into
                    // valAssertion4 instead, so this Pass is what valAssertion1 reports there.
                    valAssertion1.UpdateTestResult(TestResult.Pass);

                    // Log User Enter Data
                    LogUserEnteredData();
                    // Only ChargingType.Charging takes this branch, with contract and VBUS
                    // outcomes in assertions 1–3 and isTesterMsg true. Every other charging type
                    // value takes the discharge branch, which uses assertions 4–6 and passes
                    // false.
                    if (ModuleHelper.usbPDFun_ChargingType == ChargingType.Charging)
                    {
                        Tc10_Res = new PDTestResult("Battery Charge Test Exit Criteria test", "");
                        valAssertion2 = new PDTestResult("Charging Mode Current Draw Verification", "TC_10#2");
                        valAssertion3 = new PDTestResult("Charging Mode Stable Voltage and Current Verification", "TC_10#3");

                        // Vadiate PD Contract
                        AtomicMessageSequence chargingAMS;
                        // chargingAMS receives the InitialPowerUpSourceToSink AMS found for this
                        // iteration. The exit-criterion check runs only when the contract sequence
                        // completed and the VBUS voltage was in range, because both feed the
                        // returned flag.
                        bool isContractEstablished = ValidatePDContract(objCurrentIterationDetail, valAssertion1, valAssertion2, valAssertion3, true, ref requestMsg, out chargingAMS);
                        if (isContractEstablished)
                        {
                            Validate_ChargingMode(objCurrentIterationDetail, chargingAMS);
                        }
                    }
                    else
                    {
                        Tc10_Res = new PDTestResult("Battery Discharge Test Exit Criteria test", "");
                        valAssertion4 = new PDTestResult("Discharging Mode Highest PDO Request Verification", "TC_10#4");
                        valAssertion5 = new PDTestResult("Discharging Mode Expected Load Draw Verification", "TC_10#5");
                        valAssertion6 = new PDTestResult("Discharging Mode Stable Voltage and Current Verification", "TC_10#6");

                        // Vadiate PD Contract
                        AtomicMessageSequence dischargingAMS;
                        // Here the three contract outcomes land in assertions 4–6. With
                        // isTesterMsg false, a missing contract message is graded Fail and blamed
                        // on the DUT rather than Error on the tester.
                        bool isContractEstablished = ValidatePDContract(objCurrentIterationDetail, valAssertion4, valAssertion5, valAssertion6, false, ref requestMsg, out dischargingAMS);
                        if (isContractEstablished)
                        {
                            Validate_DischargingMode(objCurrentIterationDetail, dischargingAMS);
                        }
                    }
                    // All 21 fields are added, including any this iteration never assigned.
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion1);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion2);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion3);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion4);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion5);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion6);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion7);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion8);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion9);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion10);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion11);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion12);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion13);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion14);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion15);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion16);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion17);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion18);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion19);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion20);
                    ObjValHelp.AddTestResult(Tc10_Res, valAssertion21);
                }

            }
            catch (Exception ex)
            {

                // An exception ends all remaining iterations. If this iteration had already
                // created its parent result, that result is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Tc10_Res;
        }
        /// <summary>
        /// Chooses the charge exit criterion from usbPDFun_testChargerType. Discharge-only
        /// criterion values fall to the default and leave every exit assertion as it was.
        /// </summary>
        private void Validate_ChargingMode(CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsPDC)
        {
            try
            {
                switch (ModuleHelper.usbPDFun_testChargerType)
                {
                    case TestChargerType.TimeBasedExit:
                            ValidateTimeBasedCharging(objCurrentIterationDetail, amsPDC, valAssertion7);

                        break;
                    case TestChargerType.CurrentBasedExit:
                        // The threshold is passed in milliamps; ValidateCurrentBasedCharging fails
                        // a missing or negative value itself.
                        ValidateCurrentBasedCharging(objCurrentIterationDetail, amsPDC, valAssertion8, ModuleHelper.usbPDFun_CurntThreshold);
                        break;
                    case TestChargerType.SocBasedExit:
                        // The SoC and temperature assertions are created here rather than per
                        // iteration, so they exist only when this criterion is selected.
                        valAssertion9 = new PDTestResult("SoC-Based Charge Exit Battery Status Message Verification", "TC_10#9");
                        valAssertion10 = new PDTestResult("SoC-Based Charge Exit SoC Verification", "TC_10#10");
                        valAssertion11 = new PDTestResult("SoC-Based Charge Exit Threshold Completion Verification", "TC_10#11");
                        // true selects the rising comparison: any Battery_Status capacity at or
                        // above the limit counts as reaching it.
                        ValidateSoc(objCurrentIterationDetail, valAssertion9, valAssertion10, valAssertion11, ModuleHelper.usbPDFun_socLimit, true);
                        break;
                    case TestChargerType.TemperatureBasedExit:
                        valAssertion12 = new PDTestResult("Temperature-Based Charge Exit Status Message Verification", "TC_10#12");
                        valAssertion13 = new PDTestResult("Temperature-Based Charge Exit Temperature Verification", "TC_10#13");
                        valAssertion14 = new PDTestResult("Temperature-Based Charge Exit Threshold Completion Verification", "TC_10#14");
                        ValidateTempBasedChargeAndDischarge(objCurrentIterationDetail, valAssertion12, valAssertion13, valAssertion14);
                        break;

                    default:
                        break;
                }


            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        /// <summary>
        /// Discharge counterpart of Validate_ChargingMode. It reuses the time check with
        /// valAssertion15 and has no current-based case, so CurrentBasedExit and the charge-only
        /// values do nothing here.
        /// </summary>
        private void Validate_DischargingMode(CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsPDC)
        {
            try
            {
                switch (ModuleHelper.usbPDFun_testChargerType)
                {
                    case TestChargerType.TimeBasedDischargeExit:
                        ValidateTimeBasedCharging(objCurrentIterationDetail, amsPDC, valAssertion15);
                        break;
                    case TestChargerType.SocBasedDischargeExit:
                        valAssertion16 = new PDTestResult("SoC-Based Discharge Exit Battery Status Message Verification", "TC_10#16");
                        valAssertion17 = new PDTestResult("SoC-Based Discharge Exit SoC Verification", "TC_10#17");
                        valAssertion18 = new PDTestResult("SoC-Based Discharge Exit Threshold Completion Verification", "TC_10#18");
                        // false makes ValidateSoc look for a capacity at or below the limit
                        // instead.
                        ValidateSoc(objCurrentIterationDetail, valAssertion16, valAssertion17, valAssertion18, ModuleHelper.usbPDFun_socLimit, false);
                        break;
                    case TestChargerType.TemperatureBasedDischargeExit:
                        valAssertion19 = new PDTestResult("Temperature-Based Discharge Exit Status Message Verification", "TC_10#19");
                        valAssertion20 = new PDTestResult("Temperature-Based Discharge Exit Temperature Verification", "TC_10#20");
                        valAssertion21 = new PDTestResult("Temperature-Based Discharge Exit Threshold Completion Verification", "TC_10#21");
                        // Same temperature check as in charging; the direction of the temperature
                        // comparison does not change with mode.
                        ValidateTempBasedChargeAndDischarge(objCurrentIterationDetail, valAssertion19, valAssertion20, valAssertion21);
                        break;

                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Walks the InitialPowerUpSourceToSink AMS and expects Source_Capabilities, Request,
        /// Accept and PS_RDY at elements 0 to 3. It returns true only when all four are present and
        /// ValidateVbusVoltAndCurrentBehavior finds the voltage in range. The first missing message
        /// stops the walk, and the failure is mapped to the last message that was found. requestMsg
        /// is written only once the Accept is seen.
        /// </summary>
        private bool ValidatePDContract(CurrentIterationDetails objCurrentIterationDetail, PDTestResult valAssertion1, PDTestResult valAssertion2, PDTestResult valAssertion3, bool isTesterMsg, ref PDMessage requestMsg, out AtomicMessageSequence currentAMS)
        {
            bool result = false;
            currentAMS = null;
            // Defaults for the failure branches. Each branch sets both again from isTesterMsg
            // alone: false gives Fail blamed on the DUT and true gives Error blamed on the tester,
            // whichever message is missing.
            TestResult failResult = TestResult.Fail;
            OriginType failedOrigin = OriginType.DUT;
            int amsElementIndex = 0;
            try
            {
                // GetDesired AMS
                GetDesiredAMS_Param AMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.InitialPowerUpSourceToSink);
                // The same flag that picks the blame is also passed to the AMS lookup.
                currentAMS = ObjValHelp.GetDesiredAMS(AMSParam, isTesterMsg);
                if (currentAMS != null)
                {
                    // Get ToUpdate packetindex;
                    int indextoUpdate = currentAMS.ExpAMS.AmsElement.Count > amsElementIndex ? currentAMS.ExpAMS.AmsElement[amsElementIndex].FirstObtainedPDMsgIndex : 0;
                    PDMessage SrcCapMsg = indextoUpdate >= 0 ? objCurrentIterationDetail.msgList[indextoUpdate] : null;
                    if (SrcCapMsg != null && SrcCapMsg.msgType == MsgType.Source_Capabilities)
                    {
                        // Update Result
                        valAssertion1.UpdateTestResult(TestResult.Pass);

                        // Get ToUpdate packetindex;
                        amsElementIndex++;
                        indextoUpdate = currentAMS.ExpAMS.AmsElement.Count > amsElementIndex ? currentAMS.ExpAMS.AmsElement[amsElementIndex].FirstObtainedPDMsgIndex : 0;
                        PDMessage RequestMsg = indextoUpdate >= 0 ? objCurrentIterationDetail.msgList[indextoUpdate] : null;
                        if (RequestMsg != null && RequestMsg.msgType == MsgType.Request)
                        {
                            // Update Result
                            valAssertion1.UpdateTestResult(TestResult.Pass);

                            // Get ToUpdate packetindex;
                            amsElementIndex++;
                            indextoUpdate = currentAMS.ExpAMS.AmsElement.Count > amsElementIndex ? currentAMS.ExpAMS.AmsElement[amsElementIndex].FirstObtainedPDMsgIndex : 0;
                            PDMessage AcceptMsg = indextoUpdate >= 0 ? objCurrentIterationDetail.msgList[indextoUpdate] : null;
                            if (AcceptMsg != null && AcceptMsg.msgType == MsgType.Accept)
                            {
                                // Set only after the Accept is found, so the caller's requestMsg
                                // is left unchanged when the sequence stops earlier.
                                requestMsg = RequestMsg;

                                // Update Result
                                valAssertion1.UpdateTestResult(TestResult.Pass);

                                // Get ToUpdate packetindex;
                                amsElementIndex++;
                                indextoUpdate = currentAMS.ExpAMS.AmsElement.Count > amsElementIndex ? currentAMS.ExpAMS.AmsElement[amsElementIndex].FirstObtainedPDMsgIndex : 0;
                                PDMessage PS_ReadyMsg = indextoUpdate >= 0 ? objCurrentIterationDetail.msgList[indextoUpdate] : null;
                                if (PS_ReadyMsg != null && PS_ReadyMsg.msgType == MsgType.PS_RDY)
                                {

                                    valAssertion1.UpdateTestResult(TestResult.Pass);
                                    // The PDO check comes after the last Pass of the sequence,
                                    // so its Error is not overwritten.
                                    ValidateSourCapPDO(SrcCapMsg, isTesterMsg);

                                    // Final
                                    valAssertion1.UpdateTestDesc("PD contract is established and the sequence has been followed as per CTS requirements.");
                                    // The contract assertion points at the PS_RDY packet that
                                    // completed the sequence.
                                    valAssertion1.MapPacketDetails(PS_ReadyMsg);

                                    // When the tester sent the capabilities, the Request used for
                                    // the VBUS check is replaced by the message at the first
                                    // element of the SinkGetSourceCapabilities AMS. This happens
                                    // only if that AMS has more than one element. The lookup
                                    // always passes false as the flag.
                                    if (SrcCapMsg.IsTesterMsg)
                                    {
                                        // Get the ToUpdate packetindex from AMS;
                                        AMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SinkGetSourceCapabilities);
                                        AtomicMessageSequence amsSinkGetSrcCap = ObjValHelp.GetDesiredAMS(AMSParam, false);
                                        if (amsSinkGetSrcCap != null && amsSinkGetSrcCap.ExpAMS.AmsElement.Count > 1)
                                        {
                                            indextoUpdate = amsSinkGetSrcCap.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                            RequestMsg = objCurrentIterationDetail.msgList[indextoUpdate];
                                        }
                                    }

                                    // The value returned to Validate is the VBUS check's result,
                                    // so a complete sequence with an out-of-range voltage still
                                    // skips the exit-criterion check.
                                    result = ValidateVbusVoltAndCurrentBehavior(valAssertion2, valAssertion3, RequestMsg, SrcCapMsg, PS_ReadyMsg);
                                }
                                else
                                {
                                    // Failure Desc
                                    if (!isTesterMsg)
                                    {
                                        failResult = TestResult.Fail;
                                        failedOrigin = OriginType.DUT;
                                    }
                                    else
                                    {
                                        failResult = TestResult.Error;
                                        failedOrigin = OriginType.Tester;
                                    }
                                    valAssertion1.UpdateTestResult(failResult);
                                    // The Accept's index is reported because PS_RDY was expected
                                    // next after it.
                                    valAssertion1.UpdateTestDesc($"{failedOrigin.DeclaredName()} failed to send {MsgType.PS_RDY.DeclaredName()} message at packet index{AcceptMsg.ActualGlobalIndex}");
                                    valAssertion1.MapPacketDetails(AcceptMsg);
                                }
                            }
                            else
                            {
                                // Failure Desc
                                if (!isTesterMsg)
                                {
                                    failResult = TestResult.Fail;
                                    failedOrigin = OriginType.DUT;
                                }
                                else
                                {
                                    failResult = TestResult.Error;
                                    failedOrigin = OriginType.Tester;
                                }
                                valAssertion1.UpdateTestResult(failResult);
                                // The Request's index is reported because the missing Accept
                                // should have followed it.
                                valAssertion1.UpdateTestDesc($"{failedOrigin.DeclaredName()} failed to send {MsgType.Accept.DeclaredName()} message at packet index{RequestMsg.ActualGlobalIndex}");
                                valAssertion1.MapPacketDetails(RequestMsg);
                            }
                        }
                        else
                        {
                            // Failure Desc
                            if (!isTesterMsg)
                            {
                                failResult = TestResult.Fail;
                                failedOrigin = OriginType.DUT;
                            }
                            else
                            {
                                failResult = TestResult.Error;
                                failedOrigin = OriginType.Tester;
                            }
                            valAssertion1.UpdateTestResult(failResult);
                            // The Source_Capabilities index is reported because the Request should
                            // have followed it.
                            valAssertion1.UpdateTestDesc($"{failedOrigin.DeclaredName()} failed to send {MsgType.Request.DeclaredName()} message at packet index{SrcCapMsg.ActualGlobalIndex}");
                            valAssertion1.MapPacketDetails(SrcCapMsg);

                        }

                    }
                    else
                    {
                        // Failure Desc
                        if (!isTesterMsg)
                        {
                            failResult = TestResult.Fail;
                            failedOrigin = OriginType.DUT;
                        }
                        else
                        {
                            failResult = TestResult.Error;
                            failedOrigin = OriginType.Tester;
                        }
                        valAssertion1.UpdateTestResult(failResult);
                        // No index appears in the text because the capabilities packet itself is
                        // missing. The first AMS element's packet is mapped only when its index
                        // lies inside msgList.
                        valAssertion1.UpdateTestDesc($"{failedOrigin.DeclaredName()} failed to send {MsgType.Source_Capabilities.DeclaredName()} message.");
                        AMSElement firstElement = currentAMS.ExpAMS.AmsElement.Count > 0 ? currentAMS.ExpAMS.AmsElement[0] : null;
                        if (firstElement != null && firstElement.FirstObtainedPDMsgIndex >= 0 && firstElement.FirstObtainedPDMsgIndex < objCurrentIterationDetail.msgList.Count)
                        {
                            valAssertion1.MapPacketDetails(objCurrentIterationDetail.msgList[firstElement.FirstObtainedPDMsgIndex]);
                        }

                    }

                }
                else
                {
                    // No InitialPowerUpSourceToSink AMS was found in this iteration's range. The
                    // result is always Fail, whatever isTesterMsg is, and no packet is mapped.
                    valAssertion1.UpdateTestResult(TestResult.Fail);
                    valAssertion1.UpdateTestDesc($"PD contract is not successful");
                }
            }
            catch (Exception ex)
            {
                // An exception leaves result false, so Validate skips the exit-criterion check for
                // this iteration.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Grades two assertions from real-time data after PS_RDY. valAssertion2 checks that
        /// current is flowing at all. valAssertion3 checks that the voltage half a second after
        /// PS_RDY lies in a window derived from the selected source PDO. Returns true only when
        /// both hold.
        /// </summary>
        private bool ValidateVbusVoltAndCurrentBehavior(PDTestResult valAssertion2, PDTestResult valAssertion3, PDMessage RequestMsg, PDMessage srcCapPdMsg, PDMessage psRdy)
        {
            bool result = false;
            try
            {
                if (RequestMsg != null && psRdy != null)
                {
                    // The RDO object position is treated as 1-based, hence the -1 when indexing
                    // the Source_Capabilities PDO list; for example, position 2 selects
                    // PdoList[1].
                    int objectPosition = (int)RequestMsg.PdoList[0].GetPDOElement(PDOEnum.DO_2_ObjectPosition_Mask_Status_SRC_PDO).ParamValue;


                    double requestedCurrent = 0;
                    // Read from the APDO voltage field whatever the PDO type; only a programmable
                    // APDO replaces it below.
                    double supportedVoltage = srcCapPdMsg.PdoList[objectPosition - 1].GetPDOElement(PDOEnum.VoltageContent_SRC_APDO).DecValue;

                    ProgrammablePowerSupplyType aPDOType = ProgrammablePowerSupplyType.Reserved;
                    // The supply type of the selected source PDO decides which RDO field gives the
                    // requested current.
                    PowerSupplyType powerSupplyType = (PowerSupplyType)(int)srcCapPdMsg.PdoList[objectPosition - 1].GetPDOElement(PDOEnum.PowerSupply_Type_Src_SRC_PDO).ParamValue;
                    // Only fixed and augmented PDOs set requestedCurrent; for any other type it
                    // stays 0. It appears only in a failure description and never affects the
                    // verdict.
                    if (powerSupplyType == PowerSupplyType.FixedSupply)
                    {
                        requestedCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.MaxCurrent_Fixed_RDO).DecValue;
                    }
                    if (powerSupplyType == PowerSupplyType.AugmentedPowerDataObject)
                    {
                        aPDOType = (ProgrammablePowerSupplyType)(int)srcCapPdMsg.PdoList[objectPosition - 1].GetPDOElement(PDOEnum.ProgPwrSuply_Type_Src_DO_1_of_32).ParamValue;

                        // A programmable APDO takes its voltage from the output-voltage field and
                        // its current from the operating-current field. Other APDO kinds read
                        // MaxCurrent_ProgrmSRC_RDO and keep the voltage read above.
                        if (aPDOType == ProgrammablePowerSupplyType.ProgrammableAPDO)
                        {
                            supportedVoltage = srcCapPdMsg.PdoList[objectPosition - 1].GetPDOElement(PDOEnum.Output_Volt_Src_Cap_2_of_32).DecValue;
                            requestedCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.Opr_Curr_In_50mA_Units_DO_2_of_2).DecValue;
                        }
                        else
                        {
                            requestedCurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.MaxCurrent_ProgrmSRC_RDO).DecValue;
                        }
                    }
                    // The accepted window is 95% to 110% of the supported voltage; a supported
                    // value of 20 gives 19 to 22.
                    double maxVSafe0 = supportedVoltage * 1.1;
                    double minVSafe0 = supportedVoltage * 0.95;

                    // Channel 0 is read as current and channel 3 as voltage, as the debug log
                    // labels them. The voltage is sampled at PS_RDY's stop time plus 0.5.
                    double vBusCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, psRdy.dStopTime, 2, true);

                    // Validate Vbus Volt in 0.5sec
                    double vBusVolt = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(3, psRdy.dStopTime + .5);
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"VDPWR TC.10: Vbus Current {vBusCurrent}A, Vbus Voltage {vBusVolt}V");

                    // The log above shows the signed reading; the sign is dropped only for
                    // grading, so a reading of -1.5 counts as 1.5 A.
                    vBusCurrent = Math.Abs(vBusCurrent);

                   

                    // A reading under 0.1 A counts as no draw. For example, 0.05 fails both
                    // assertions and the voltage is never checked, so the method returns false.
                    double tolerance = 0.1;
                    valAssertion2.MapPacketDetails(psRdy);
                    // valAssertion3 is mapped to the Request packet and valAssertion2 to PS_RDY.
                    valAssertion3.MapPacketDetails(RequestMsg);
                    if (vBusCurrent < tolerance)

                    {
                        valAssertion2.UpdateTestResult(TestResult.Fail);
                        valAssertion2.UpdateTestDesc($"DUT not drawing the current.");

                        valAssertion3.UpdateTestResult(TestResult.Fail);
                        valAssertion3.UpdateTestDesc($"Drawing request Current {requestedCurrent}A for 500ms is not stable, observed current {vBusCurrent.ToString("0.##")}A");
                    }
                    else
                    {
                        // Current alone is enough to pass both assertions here. valAssertion3 is
                        // then graded again on voltage, so its final result comes from the window
                        // check.
                        valAssertion2.UpdateTestResult(TestResult.Pass);
                        valAssertion2.UpdateTestDesc($"DUT started drawing the current.");
                        valAssertion3.UpdateTestResult(TestResult.Pass);
                        valAssertion3.UpdateTestDesc("Drawing request Current " + vBusCurrent.ToString("0.##") + "A for 500ms is stable.");


                        // Inclusive at both ends: with a supported value of 20, readings of 19.0
                        // and 22.0 pass and 22.1 fails.
                        if (vBusVolt >= minVSafe0 && vBusVolt <= maxVSafe0)
                        {
                            result = true;
                            valAssertion3.UpdateTestResult(TestResult.Pass);
                            valAssertion3.UpdateTestDesc($"VBUS voltage {vBusVolt}V is within vSafe range [{minVSafe0}, {maxVSafe0}] for 500ms");
                        }
                        else
                        {
                            valAssertion3.UpdateTestResult(TestResult.Fail);
                            valAssertion3.UpdateTestDesc($"VBUS voltage {vBusVolt}V is NOT within vSafe range [{minVSafe0}, {maxVSafe0}] for 500ms");
                        }
                    }
                }
                else
                {
                    // Reached only when the Request or PS_RDY is null; both assertions fail with
                    // no description.
                    valAssertion2.UpdateTestResult(TestResult.Fail);
                    valAssertion3.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                // Only valAssertion3 is marked Error on an exception; valAssertion2 keeps whatever
                // it held, and the method returns false.
                valAssertion3.UpdateTestResult(TestResult.Error);
                valAssertion3.UpdateTestDesc("Exception during VBUS check: " + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Acts only when the tester sent Source_Capabilities. It passes the contract assertion
        /// when any PDO has both a voltage and a max-current element with raw values 20 and 5.
        /// Otherwise it forces the assertion to Error. It works on the field valAssertion1, not on
        /// the assertion given to ValidatePDContract.
        /// </summary>
        private void ValidateSourCapPDO(PDMessage srcCapPdMsg, bool isTesterMsg)
        {
            bool isValidPDO = false;

            try
            {
                if (isTesterMsg)
                {
                    for (int i = 0; i < srcCapPdMsg.PdoList.Count; i++)
                    {
                        PDOElement maxCurrent = srcCapPdMsg.PdoList[i].GetPDOElement(PDOEnum.MaxCurrent_SRC_APDO);
                        PDOElement voltage = srcCapPdMsg.PdoList[i].GetPDOElement(PDOEnum.VoltageContent_SRC_APDO);
                        // PDOs missing either element are skipped. The loop does not stop at the
                        // first match, so each matching PDO writes the description again.
                        if (maxCurrent != null && voltage != null)
                        {
                            if (voltage.ParamValue == 20 && maxCurrent.ParamValue == 5)
                            {
                                isValidPDO = true;
                                valAssertion1.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} sent {srcCapPdMsg.msgType.DeclaredName()} with SPR range PDO's at packet index {srcCapPdMsg.ActualGlobalIndex}");
                                valAssertion1.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    if (!isValidPDO)
                    {
                        // Set directly: the result already holds a Pass, which UpdateTestResult keeps
                        // against an Error.
                        valAssertion1.TestResult = TestResult.Error;
                        valAssertion1.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent PDO in SPR range.");
                    }
                    else
                    {
                        valAssertion1.UpdateTestResult(TestResult.Pass);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Blocks for the configured duration, then passes the assertion when the time from half a
        /// second after the contract's PS_RDY to the stop point is at least usbPDFun_TimeDuration
        /// minutes. Serves both time-based charge (assertion 7) and discharge (assertion 15).
        /// </summary>
        private void ValidateTimeBasedCharging(CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence currentAMS, PDTestResult assertion7)
        {
            try
            {
                // Minutes to milliseconds, so 30 becomes 1,800,000. A missing or non-positive
                // setting waits only 1000 ms.
                int timeDuration = (ModuleHelper.usbPDFun_TimeDuration ?? 0) > 0 ? ModuleHelper.usbPDFun_TimeDuration.Value * 60 * 1000 : 1000;
                AppFrameWork.FWAppObj.FWHost.WaitFor(timeDuration);
                // Element 3 is the fourth contract element, which ValidatePDContract expects to be
                // PS_RDY. If the AMS is shorter or that message is not PS_RDY, the assertion is
                // left as created.
                if (currentAMS != null && currentAMS.ExpAMS.AmsElement.Count > 3)
                {
                    int indextoUpdate = currentAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                    // Reads ObtainedPDMsgIndex here, whereas ValidatePDContract reads
                    // FirstObtainedPDMsgIndex for the same element.
                    PDMessage psRdyMsg = indextoUpdate >= 0 ? objCurrentIterationDetail.msgList[indextoUpdate] : null;
                    if (psRdyMsg != null && psRdyMsg.msgType == MsgType.PS_RDY)
                    {
                        double timeStamp = psRdyMsg.dStartTime + 0.5;

                        // Searches the stream's full assertion list, not only this iteration, and
                        // the first tester exit-criteria-completed assertion wins.
                        PDMessage stopAssertionMsg = ObjTstrUtil.StrmServ.GetAssertionMsgs.Find(x => x.IsTesterMsg && (int)x.msgTypeSec == (int)AssertionMessageType.Robustness_ExitCriteria_Completed);
                        if (stopAssertionMsg == null)
                        {
                            // With no such assertion, the last message of msgList becomes the stop
                            // point; an empty msgList throws here, and the exception is logged.
                            stopAssertionMsg = objCurrentIterationDetail.msgList[objCurrentIterationDetail.msgList.Count - 1];
                        }
                        if (stopAssertionMsg != null)
                        {
                            assertion7.MapPacketDetails(stopAssertionMsg);
                            double stopAssertionTime = stopAssertionMsg.dStartTime;
                            // The timestamps are treated as seconds, so dividing by 60 gives
                            // minutes. With PS_RDY starting at 10.0 and the stop at 1810.5,
                            // (1810.5 - 10.5) / 60 = 30.0, which passes a 30-minute setting.
                            double elapsedTimeInMinutes = (stopAssertionTime - timeStamp) / 60;
                            double actuaTimeDur = ObjValHelp.RoundUp_Custom(elapsedTimeInMinutes, 2);
                            // A comparison with a null int? is false in C#, so a missing duration
                            // setting passes here.
                            if (actuaTimeDur < ModuleHelper.usbPDFun_TimeDuration)
                            {
                                assertion7.UpdateTestResult(TestResult.Fail);
                                assertion7.UpdateTestDesc($"Test stopped before the user-defined time limit.Exp time duration:{ModuleHelper.usbPDFun_TimeDuration}mins observed time duration:{actuaTimeDur}mins");
                            }
                            else
                            {
                                assertion7.UpdateTestResult(TestResult.Pass);
                                assertion7.UpdateTestDesc($"Test stopped after the user-defined time limit.Exp time duration:{ModuleHelper.usbPDFun_TimeDuration}mins observed time duration:{actuaTimeDur}mins");

                            }
                        }
                        else
                        {
                            assertion7.MapPacketDetails(psRdyMsg);
                            assertion7.UpdateTestResult(TestResult.Fail);
                            assertion7.UpdateTestDesc("Test stop assertion is missing. Kindly verify trace and confirm the failure.");
                        }



                    }

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reads Internal_Temp from the DUT Status replies to the first and the last tester
        /// Get_Status before the iteration's stop index. A zero first reading fails initialTempRes
        /// as unsupported. Otherwise the last reading decides FinalTempRes: at or above
        /// usbPDFun_tempLimit it passes at once, and below it the stop assertion must come at least
        /// 120 minutes after the first Status. initialStatusRes is only set to Fail or Error here.
        /// </summary>
        private void ValidateTempBasedChargeAndDischarge(CurrentIterationDetails objCurrentIterationDetail, PDTestResult initialStatusRes, PDTestResult initialTempRes, PDTestResult FinalTempRes)
        {
            try
            {
                // Only an upper bound on the global index is applied, so the earliest tester
                // Get_Status anywhere in msgList below that bound is taken as the initial one.
                PDMessage intialGetStatusMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Get_Status && x.IsTesterMsg && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                if (intialGetStatusMsg != null && intialGetStatusMsg.msgType == MsgType.Get_Status)
                {
                    // Maps the request's global index back to the AMS containing it in the
                    // iteration's AMS list.
                    AtomicMessageSequence initialStatusAMS = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, intialGetStatusMsg.ActualGlobalIndex, false);
                    if (initialStatusAMS != null && initialStatusAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        // Element 1 of the Get_Status AMS is taken as the DUT's Status reply.
                        int statusIndex = initialStatusAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage initialStatusMsg = statusIndex >= 0 ? objCurrentIterationDetail.msgList[statusIndex] : null;
                        if (initialStatusMsg != null && initialStatusMsg.msgType == MsgType.Status)
                        {
                            initialTempRes.MapPacketDetails(initialStatusMsg);
                            PDOElement tempElement = initialStatusMsg.PdoList[1].GetPDOElement(PDOEnum.Internal_Temp);
                            // A zero reading counts as the feature being unsupported, and no
                            // final-temperature check is attempted.
                            if (tempElement.ParamValue == 0)
                            {
                                initialTempRes.UpdateTestResult(TestResult.Fail);
                                initialTempRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} sent first Status message with temperature {tempElement.ParamValue}.UUT feature is not supported at packet index{initialStatusMsg.ActualGlobalIndex}");
                            }
                            else
                            {
                                initialTempRes.UpdateTestResult(TestResult.Pass);
                                initialTempRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} sent first Status message with temperature {tempElement.ParamValue} at packet index{initialStatusMsg.ActualGlobalIndex}");

                                // The lower bound makes the final request strictly later than the
                                // initial one; when only one Get_Status exists in range,
                                // FinalTempRes gets Error below.
                                PDMessage finalGetStatusMsg = objCurrentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.Get_Status && x.IsTesterMsg && x.ActualGlobalIndex > intialGetStatusMsg.ActualGlobalIndex && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                                if (finalGetStatusMsg != null && finalGetStatusMsg.msgType == MsgType.Get_Status)
                                {
                                    AtomicMessageSequence finalStatusAMS = LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, finalGetStatusMsg.ActualGlobalIndex, false);
                                    if (finalStatusAMS != null && finalStatusAMS.ExpAMS.AmsElement.Count > 1)
                                    {
                                        statusIndex = finalStatusAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        PDMessage finalStatusMsg = statusIndex >= 0 ? objCurrentIterationDetail.msgList[statusIndex] : null;
                                        if (finalStatusMsg != null && finalStatusMsg.msgType == MsgType.Status)
                                        {
                                            tempElement = finalStatusMsg.PdoList[1].GetPDOElement(PDOEnum.Internal_Temp);
                                            // Below the limit, a Fail with the temperature text is
                                            // written first; the measured duration then grades the
                                            // result again.
                                            if (tempElement.ParamValue < ModuleHelper.usbPDFun_tempLimit)
                                            {
                                                double startTime = initialStatusMsg.dStartTime;
                                                PDMessage stopAssertionMsg = ObjTstrUtil.StrmServ.GetAssertionMsgs.Find(x => x.IsTesterMsg && (int)x.msgTypeSec == (int)AssertionMessageType.Robustness_ExitCriteria_Completed);
                                                // Same global search as the time check: the first
                                                // tester exit-criteria-completed assertion in the
                                                // stream.
                                                if (stopAssertionMsg != null)
                                                {
                                                    FinalTempRes.MapPacketDetails(finalStatusMsg);
                                                    FinalTempRes.UpdateTestResult(TestResult.Fail);
                                                    FinalTempRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} sent last Status message with temperature {tempElement.ParamValue}c , exp temperature {ModuleHelper.usbPDFun_tempLimit}c at packet index{finalStatusMsg.ActualGlobalIndex}");

                                                    double stopTime = stopAssertionMsg.dStartTime;
                                                    // Minutes from the first Status to the stop
                                                    // assertion, rounded to two places; from 100 to 7300
                                                    // gives 7200 / 60 = 120.0, which is not below 120
                                                    // and passes.
                                                    double elapsedTimeInMinutes = (stopTime - startTime) / 60;
                                                    double actualTimeDur = ObjValHelp.RoundUp_Custom(elapsedTimeInMinutes, 2);
                                                    // The bound is a fixed 120 minutes, while the
                                                    // description prints usbPDFun_TimeDuration as the
                                                    // expected duration.
                                                    if (actualTimeDur < 120)
                                                    {
                                                        FinalTempRes.MapPacketDetails(stopAssertionMsg);
                                                        FinalTempRes.UpdateTestResult(TestResult.Fail);
                                                        FinalTempRes.UpdateTestDesc($"Test stopped before the user-defined time limit.Exp time duration:{ModuleHelper.usbPDFun_TimeDuration}mins observed time duration:{actualTimeDur}mins");
                                                    }
                                                    else
                                                    {
                                                        FinalTempRes.MapPacketDetails(stopAssertionMsg);
                                                        FinalTempRes.UpdateTestResult(TestResult.Pass);
                                                    }
                                                }
                                                else
                                                {
                                                    FinalTempRes.MapPacketDetails(finalStatusMsg);
                                                    FinalTempRes.UpdateTestResult(TestResult.Fail);
                                                    FinalTempRes.UpdateTestDesc("Test stop assertion is missing. Kindly verify trace and confirm the failure.");
                                                }
                                            }
                                            else
                                            {
                                                // At or above the limit, the assertion passes
                                                // without any timing check.
                                                FinalTempRes.MapPacketDetails(finalStatusMsg);
                                                FinalTempRes.UpdateTestResult(TestResult.Pass);
                                                FinalTempRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} sent last Status message with temperature {tempElement.ParamValue}c , exp temperature {ModuleHelper.usbPDFun_tempLimit}c at packet index{finalStatusMsg.ActualGlobalIndex}");
                                            }
                                        }
                                        else
                                        {
                                            // The final request got no Status reply in its AMS, so
                                            // the DUT is failed on the final assertion.
                                            FinalTempRes.MapPacketDetails(finalGetStatusMsg);
                                            FinalTempRes.UpdateTestResult(TestResult.Fail);
                                            FinalTempRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond GetStatus message at packet index{finalGetStatusMsg.ActualGlobalIndex}");
                                        }
                                    }
                                    else
                                    {
                                        // No AMS, or too short a one, for the final request is put
                                        // down to the tester as Error.
                                        FinalTempRes.MapPacketDetails(finalGetStatusMsg);
                                        FinalTempRes.UpdateTestResult(TestResult.Error);
                                        FinalTempRes.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetStatus message.");
                                    }
                                }
                                else
                                {
                                    // No later Get_Status was found, so the tester is blamed and
                                    // the failure is mapped to the first Status reply.
                                    FinalTempRes.MapPacketDetails(initialStatusMsg);
                                    FinalTempRes.UpdateTestResult(TestResult.Error);
                                    FinalTempRes.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetStatus message.");
                                }
                            }
                        }
                        else
                        {
                            // The first request's AMS held no Status reply; this is a DUT Fail on
                            // the status assertion.
                            initialStatusRes.UpdateTestResult(TestResult.Fail);
                            initialStatusRes.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond GetStatus message at packet index{intialGetStatusMsg.ActualGlobalIndex}");
                        }
                    }
                    else
                    {
                        // No usable AMS around the first request is treated as a tester Error,
                        // like a missing request.
                        initialStatusRes.UpdateTestResult(TestResult.Error);
                        initialStatusRes.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetStatus message.");
                    }
                }
                else
                {
                    initialStatusRes.UpdateTestResult(TestResult.Error);
                    initialStatusRes.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send GetStatus message.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds a VBUS sample point between the contract's PS_RDY and the stop point. It passes
        /// when the absolute current there does not exceed the user limit. Validate_ChargingMode
        /// calls it only after ValidatePDContract returned true, so amsPDC is the contract AMS.
        /// </summary>
        public void ValidateCurrentBasedCharging(CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence amsPDC, PDTestResult objValAssertion8, int? userCurrentLimit_mA)
        {
            try
            {
                // A null or negative limit fails immediately. Zero is accepted, and then only a
                // reading of exactly 0 A can pass.
                if (!userCurrentLimit_mA.HasValue || userCurrentLimit_mA < 0)
                {
                    objValAssertion8.UpdateTestResult(TestResult.Fail);
                    objValAssertion8.UpdateTestDesc("Invalid user current limit.");
                    return;
                }

                GRLRTDataManager rtDataManager = AppFrameWork.FWAppObj.FWHost.RTDataManager;
                int obtainedCount;
                // Index of the obtained PS_RDY in the contract AMS. A negative value means none,
                // and the start falls back to the first message of msgList.
                int psRdyIndex = amsPDC.ExpAMS.GetObtIndex(MsgType.PS_RDY, out obtainedCount, false, false);
                PDMessage psRdyMsg = psRdyIndex >= 0 ? objCurrentIterationDetail.msgList[psRdyIndex] : null;
                // Converted from milliamps by dividing by PDSpecLimits.Thousand and negated; only
                // its absolute value is used below.
                double userCurrentLimit_A = -(userCurrentLimit_mA.Value / PDSpecLimits.Thousand);

                // Unlike the time check, this searches the iteration's msgList for an
                // Assertion-type message with no tester filter; without one, the last message is
                // the stop point.
                PDMessage stopAssertionMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Assertion && (int)x.msgTypeSec == (int)AssertionMessageType.Robustness_ExitCriteria_Completed);
                PDMessage stopMsg = stopAssertionMsg != null ? stopAssertionMsg : objCurrentIterationDetail.msgList[objCurrentIterationDetail.msgList.Count - 1];
                PDMessage startMsg = psRdyMsg != null ? psRdyMsg : objCurrentIterationDetail.msgList[0];

                // Window from the start message's start to the stop message's end; 5.0 and 65.0
                // give 60. Abs keeps it non-negative, so only a zero window is replaced by 0.05.
                double interval = Math.Abs(stopMsg.dStopTime - startMsg.dStartTime);
                interval = interval <= 0 ? 0.05 : interval;

                // Asks for a clock time on channel 3 (voltage) in the window that begins at the
                // start message's stop time, with vSafe5V_Min as the voltage value. Current and
                // voltage are then both read at that single time.
                double clockTime = rtDataManager.GetClockTimeForVOltageValue(3, startMsg.dStopTime, interval, PDSpecLimits.vSafe5V_Min, false);
                double vBusCurrent = rtDataManager.GetValueAtTime(0, clockTime);
                double vBusVolt = rtDataManager.GetValueAtTime(3, clockTime);

                objValAssertion8.MapPacketDetails(startMsg);
                // The sign is dropped before grading, so a reading of -2.4 counts as 2.4 A.
                vBusCurrent = Math.Abs(vBusCurrent);
                objValAssertion8.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} drawn current is {vBusCurrent:F3}A and user current limit is {Math.Abs(userCurrentLimit_A):F3}A.");

                // Equal values pass; a reading above the limit's magnitude fails.
                bool isWithinLimit = vBusCurrent <= Math.Abs(userCurrentLimit_A);
                objValAssertion8.UpdateTestResult(isWithinLimit ? TestResult.Pass : TestResult.Fail);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"TC.10 VBUS current measured is {vBusCurrent:F3}A " + $"and user current limit is {Math.Abs(userCurrentLimit_A):F3}A " + $"and interval is {interval:F3}s " + $"VBUS voltage is {vBusVolt:F3}V.");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares the DUT's Battery_Status present-capacity values with socLimit. When charging,
        /// any reply at or above the limit passes all three assertions; when discharging, any reply
        /// at or below it does. Requests and replies are matched only by count, and the search
        /// covers all of msgList with no index bounds.
        /// </summary>
        public void ValidateSoc(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objBatteryStatusTestResult, PDTestResult objSoCTestResult, PDTestResult objSOCCompletionTestResult, double? socLimit, bool isCharging = true)
        {
            try
            {
                bool isSocLimitReached = false;
                // Tester requests and DUT replies, each in trace order.
                List<PDMessage> getBatteryStatusMsgs = objCurrentIterationDetail.msgList.FindAll(x => x.msgType == MsgType.Get_Battery_Status && x.IsTesterMsg);
                List<PDMessage> batteryStatusMsgs = objCurrentIterationDetail.msgList.FindAll(x => x.msgType == MsgType.Battery_Status && !x.IsTesterMsg);

                // A missing limit gives Error on the SoC assertion only; the other two stay as
                // created.
                if (!socLimit.HasValue)
                {
                    objSoCTestResult.UpdateTestResult(TestResult.Error);
                    objSoCTestResult.UpdateTestDesc("Invalid SOC limit.");
                }
                else if (getBatteryStatusMsgs.Count > 0 && batteryStatusMsgs.Count > 0)
                {
                    // When either list is empty and a limit is set, none of the three assertions
                    // is updated.
                    int requestCount = getBatteryStatusMsgs.Count;
                    int responseCount = batteryStatusMsgs.Count;
                    // Equal counts are taken to mean every request got a reply. The i-th request
                    // is used only in a failure text.
                    if (requestCount == responseCount)
                    {
                        for (int i = 0; i < responseCount; i++)
                        {
                            PDMessage batteryStatusMsg = batteryStatusMsgs[i];
                            if (batteryStatusMsg == null)
                            {
                                objBatteryStatusTestResult.MapPacketDetails(batteryStatusMsg);
                                objBatteryStatusTestResult.UpdateTestResult(TestResult.Fail);
                                objBatteryStatusTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond to {MsgType.Get_Battery_Status.DeclaredName()} message at packet index {getBatteryStatusMsgs[i].ActualGlobalIndex}.");
                                break;
                            }

                            PDOElement socElement;
                            UsbPDHelper.TryGetPayloadMsgElement(batteryStatusMsg.PdoList, PDOEnum.Battery_Present_Capacity, out socElement);
                            // A reply without the capacity element fails the SoC assertion and
                            // ends the loop. The verdict after the loop still runs and grades the
                            // SoC assertion again using the flag as it stands.
                            if (socElement == null)
                            {
                                objSoCTestResult.MapPacketDetails(batteryStatusMsg);
                                objSoCTestResult.UpdateTestResult(TestResult.Fail);
                                objSoCTestResult.UpdateTestDesc($"{PDOEnum.Battery_Present_Capacity.DeclaredName()} not found at packet index {batteryStatusMsg.ActualGlobalIndex}.");
                                break;
                            }

                            // The flag only ever turns on, so one reply crossing the limit is
                            // enough. For example, a charging limit of 80 with readings 60, 75 and
                            // 82 is reached at 82.
                            if (isCharging)
                            {
                                if (socElement.DecValue >= socLimit)
                                {
                                    isSocLimitReached = true;
                                }
                            }
                            else
                            {
                                if (socElement.DecValue <= socLimit)
                                {
                                    isSocLimitReached = true;
                                }
                            }
                        }

                        if (isSocLimitReached)
                        {
                            // One helper call sets all three assertions to Pass.
                            ObjValHelp.updatePDTestResult_usingParams(TestResult.Pass, new PDTestResult[] { objBatteryStatusTestResult, objSoCTestResult, objSOCCompletionTestResult });
                        }
                        else
                        {
                            // Replies did arrive, so the status assertion passes while the SoC and
                            // completion assertions fail.
                            objBatteryStatusTestResult.UpdateTestResult(TestResult.Pass);
                            ObjValHelp.updatePDTestResult_usingParams(TestResult.Fail, new PDTestResult[] { objSoCTestResult, objSOCCompletionTestResult });
                            // responseCount is positive here, so the index is always the last
                            // reply's global index, and msgList is then indexed by that value.
                            int packetIndex = responseCount > 0 ? batteryStatusMsgs[responseCount - 1].ActualGlobalIndex : objCurrentIterationDetail.msgList[0].ActualGlobalIndex;
                            objSoCTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} SOC and user SOC limit mismatch at packet index {packetIndex}.");
                            objSoCTestResult.MapPacketDetails(objCurrentIterationDetail.msgList[packetIndex]);
                        }
                    }
                    else if (requestCount > responseCount)
                    {
                        // More requests than replies: the failure is mapped to the first request,
                        // not to the unanswered one.
                        objBatteryStatusTestResult.MapPacketDetails(getBatteryStatusMsgs[0]);
                        objBatteryStatusTestResult.UpdateTestResult(TestResult.Fail);
                        objBatteryStatusTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond to {MsgType.Get_Battery_Status.DeclaredName()} message at packet index {getBatteryStatusMsgs[0].ActualGlobalIndex}.");
                    }
                    else
                    {
                        // More replies than requests is put down to the tester as Error.
                        objBatteryStatusTestResult.UpdateTestResult(TestResult.Error);
                        objBatteryStatusTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.Get_Battery_Status.DeclaredName()}.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Writes the selected exit criterion and its user value to the verbose debug log, with a
        /// unit per criterion: C for temperature, Wh for SoC, mA for current and min for time; any
        /// other type logs N/A.
        /// </summary>
        private void LogUserEnteredData()
        {
            try
            {
                // Holds display text, not an outcome; inside this method the name hides the
                // TestResult enum.
                string TestResult = "";
                TestChargerType chargerType = ModuleHelper.usbPDFun_testChargerType;
                // Temperature, SoC and time each share one entry for charge and discharge; the
                // current criterion has only its charge value.
                switch (ModuleHelper.usbPDFun_testChargerType)
                {
                    case TestChargerType.TemperatureBasedExit:
                    case TestChargerType.TemperatureBasedDischargeExit:
                        TestResult = $"{ModuleHelper.usbPDFun_tempLimit} C";
                        break;
                    case TestChargerType.SocBasedExit:
                    case TestChargerType.SocBasedDischargeExit:
                        TestResult = $"{ModuleHelper.usbPDFun_socLimit} Wh";
                        break;
                    case TestChargerType.CurrentBasedExit:
                        TestResult = $"{ModuleHelper.usbPDFun_CurntThreshold} mA";
                        break;
                    case TestChargerType.TimeBasedExit:
                    case TestChargerType.TimeBasedDischargeExit:
                     TestResult = $"{ModuleHelper.usbPDFun_TimeDuration} min";
                        break;
                    default:
                        TestResult = "N/A";
                        break;
                }

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"VDPWR TC.10: {ModuleHelper.usbPDFun_ChargingType} mode exit criteria : {chargerType.DeclaredName()} User entered = {TestResult}.");

            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
