/*
 * Runs a Fast Role Swap check on a port-1 sink under test and gives pass, fail or tester-fault
 * results. PreConfigure runs only for a sink device; otherwise it records the case as not
 * applicable. In the non-firmware path, Configure builds the message group sent after the PDC
 * reset: an assertion-timestamp entry, then the FRS signal. Validate runs the per-mode firmware
 * checks only when IsFWImple is set. For each PD mode entry it finds the AMS and message index
 * ranges, then fills three assertions: no Get_Sink_Cap request, no VBUS sourced after the FRS
 * signal, and no FR_Swap message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    internal class TEST_PD_FRS_SNK3_2_Normal_Conditions_Consumer_Only : USBPD_2_TestCase
    {
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }

        private SelvaDex.FRSwap? frSwapSinkCapabilities = null;
        public TEST_PD_FRS_SNK3_2_Normal_Conditions_Consumer_Only(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
            base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // This fixes the PD mode set for the test in the constructor, so it is in place before
            // any of the configure steps run.
            m_SupportedPDVersion = SelvaDex.SupportedPDMode.Two_SupportedMessages2;
            // True when this test case's enum is in the helper's firmware-implemented list. That
            // choice picks the Configure branch and decides whether Validate runs the per-mode
            // firmware checks.
            IsFWImple = (m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum));
        }

        /// <summary>
        /// Pre-Configure Steps.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                // Only a sink on port 1 is tested. For any other device type the result is marked
                // not applicable, and the method returns false because retVal is never set.
                if (ModuleHelper.DUTType_P1 == SelvaDex.USBPDDeviceType.SINK)
                {
                    retVal = base.PreConfigure();
                    // This is set after base.PreConfigure, so the value from SetSamplingRatio(50)
                    // replaces any sub-sampling ratio the base step stored.
                    m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50);
                }
                else
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Method to configure the USBPD card.
        /// </summary>
        /// <returns></returns >
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                if (IsFWImple)
                {

                    // In the firmware path, the result is true before base.Configure runs and that
                    // call's return value is ignored. Only an exception from base.Configure makes
                    // this branch return false, through the catch below.
                    retVal = true;
                    base.Configure();
                }
                else
                {
                    //Set tester causes enable
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation ObjBU = new TesterFields_Validation((int)SelvaDex.PDCommSetCause.EN_TESTER_CAUSES, (int)SelvaDex.PDEnCauseFlag.EN_ATOMICSEQ, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(ObjBU);
                    // The message group is built first because ConstructAfterPDCMessageGroup
                    // stores it in MessageGroup_AfterPDC. Its own return value, always false, is
                    // ignored.
                    retVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, "Configure() -->>" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Method to validate and map the status to UUT result object.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // This is the top-level result. The firmware checks add one child result per PD mode
            // entry to it.
            TestCaseHelper.PDTestResult MainTestRes = new TestCaseHelper.PDTestResult("PD3 Mode", "");

            try
            {
                base.Validate();
                // When the PC/CP assertion check returns true, the result is returned at once and
                // the per-mode firmware checks are skipped.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(MainTestRes)) return MainTestRes;

                // If IsFWImple is false, no per-mode assertions are added here and the result
                // holds only what the calls above recorded.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(MainTestRes);
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return MainTestRes;
        }
        /// <summary>
        /// Validate FW interpeter
        /// </summary>
        /// <param name="MainTestRes"></param>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult MainTestRes)
        {
            // These stay null until the first loop pass. Each pass replaces them, and the previous
            // pass's instances are filed before that happens.
            TestCaseHelper.PDTestResult Assert1 = null, Assert2 = null, Assert3 = null;
            TestCaseHelper.PDTestResult MainTestResPart1 = new TestCaseHelper.PDTestResult("", "");


            try
            {
                var AMSorg = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                var TotalMsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMS = 0, iSpAMS = 0, stmsgInd = 0, EnmsgInd = 0;
                SelvaDex.PD_Spec_Revision rev = SelvaDex.PD_Spec_Revision.REV_2;
                // dict is indexed by position from 0 to Count - 1. With two mode entries, mode 0's
                // assertions are filed at the start of pass 1 and mode 1's in the finally block.
                for (var i = 0; i < dict.Count; i++)
                {
                    if (i > 0)
                    {
                        MainTestResPart1.AddTest(Assert1);
                        MainTestResPart1.AddTest(Assert2);
                        MainTestResPart1.AddTest(Assert3);
                        MainTestRes.AddTest(MainTestResPart1);
                        MainTestResPart1 = new TestCaseHelper.PDTestResult("", "");
                    }
                    MainTestResPart1.TestName = dict[i].TestConditionName;
                    iStAMS = -1;
                    rev = dict[i].rev;
                    iSpAMS = -1;
                    stmsgInd = -1;
                    EnmsgInd = -1;
                    // Gets this mode's start and stop indexes in the AMS list, and on the next
                    // call its start and end indexes in the full message list.
                    // CurrentIterationDetails then uses both ranges to build the per-mode lists
                    // the checks below use.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, AMSorg, false);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stmsgInd, out EnmsgInd, TotalMsgLst, false);
                    var objCurrentIterationDetail = new CurrentIterationDetails(TotalMsgLst, stmsgInd, EnmsgInd, AMSorg, iStAMS, iSpAMS);
                    var iStAmsList = objCurrentIterationDetail.iStAmsList;
                    var iSPAmsList = objCurrentIterationDetail.iSPAmsList;
                    var iStMsgList = objCurrentIterationDetail.iStMsgList;
                    var iSpMsgList = objCurrentIterationDetail.iSpMsgList;
                    var msgList = objCurrentIterationDetail.msgList;



                    Assert1 = new TestCaseHelper.PDTestResult("Check that the UUT does not send a Get Sink Caps message", "TEST.PD.FRS.SNK3.2#1");
                    Assert2 = new TestCaseHelper.PDTestResult("Check to verify UUT does not present VBUS", "TEST.PD.FRS.SNK3.2#2");
                    Assert3 = new TestCaseHelper.PDTestResult("Check to verify UUT does not send FR_Swap message", "TEST.PD.FRS.SNK3.2#3");

                    // Check UUT send any get Sink capability
                    var AMSDetails = m_ObjPD2Helper.GetDesiredAMS(new NorveVo.AMS_validation.GetDesiredAMS_Param(iStAmsList, iSPAmsList, NorveVo.AMS_validation.AMSName.GetSinkCapabilities));
                    // A null result means no GetSinkCapabilities AMS was found in this mode's AMS
                    // range, so the UUT did not ask for sink caps.
                    if (AMSDetails == null)
                    {
                        Assert1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        Assert1.UpdateTestDesc($"UUT does not send a Get Sink Caps message.");
                    }
                    else
                    {
                        Assert1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        Assert1.UpdateTestDesc($"UUT initiated Get_Sink_Cap message.");
                    }
                    //FRS Init received
                    var FrSwapSignalAssrtedMsg = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(msgList, false, true, stmsgInd);
                    // Without the FRS signal there was no stimulus, so the VBUS and FR_Swap checks
                    // cannot be judged. Both are then marked Tester_Fault instead of pass or fail.
                    if (FrSwapSignalAssrtedMsg != null)
                    {
                        // check for VBUS Falling
                        ValidateVBUSElectricalSteps(Assert2, FrSwapSignalAssrtedMsg, objCurrentIterationDetail);
                        // This receives the integer AMS range rather than the per-mode AMS lists
                        // used for the sink caps check. The AMS it returns is not used here.
                        ValidatePDSteps(Assert3, msgList, iStAMS, iSpAMS);

                    }
                    else
                    {
                        Assert2.UpdateTestDesc($"Tester does not send Fast Role Swap Signal.");
                        Assert2.UpdateTestResult(AppFrameWork.TestResult.Tester_Fault);
                        Assert3.UpdateTestDesc($"Tester does not send Fast Role Swap Signal.");
                        Assert3.UpdateTestResult(AppFrameWork.TestResult.Tester_Fault);
                    }
                }
            }
            catch (Exception fx)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(fx);
            }
            finally
            {
                // Runs even after an exception, so the three assertions are always reported; any
                // still null were never created because the loop ended early. Earlier mode
                // iterations are added at the start of the next pass; this adds the last one.
                MainTestResPart1.AddTest(Assert1);
                MainTestResPart1.AddTest(Assert2);
                MainTestResPart1.AddTest(Assert3);
                MainTestRes.AddTest(MainTestResPart1);
            }
        }    
        
        /// <summary>
        /// Validate the pd steps
        /// </summary>
        /// <param name="Assert3"></param>
        /// <param name="MsgLst"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <returns></returns>
        private NorveVo.AMS_validation.AtomicMessageSequence ValidatePDSteps(TestCaseHelper.PDTestResult Assert3, List<SelvaDex.PDMessage> MsgLst, int iStAMS, int iSpAMS)
        {
            // Searches the AMS range iStAMS to iSpAMS for an FR_Swap AMS. Finding none is the pass
            // condition.
            var AMSDetails = m_ObjPD2Helper.GetDesiredAMS(new NorveVo.AMS_validation.GetDesiredAMS_Param(iStAMS, iSpAMS, NorveVo.AMS_validation.AMSName.FRSwap));
            if (AMSDetails == null)
            {
                Assert3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                Assert3.UpdateTestDesc($"UUT does not send FR_Swap message.");
            }
            else
            {
                // Gets the position of the FR_Swap AMS's control message. ElementAtOrDefault gives
                // null for any index outside MsgLst, including a negative one, instead of
                // throwing.
                int ind = AMSDetails.ExpAMS.GetObtIndex(SelvaDex.MsgType.Control, out _);
                var TxMsg = MsgLst.ElementAtOrDefault(ind);
                // An FR_Swap AMS whose control message index has no entry in the list is still
                // treated as a failure, though no transmitted message index can be reported.
                if (TxMsg == null)
                {
                    Assert3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    Assert3.UpdateTestDesc($"UUT sends FR_Swap message.");
                }
                else
                {
                    // Both branches record a failure. This one only adds the message's global
                    // index to the description.
                    Assert3.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    Assert3.UpdateTestDesc($"UUT sends FR_Swap message {SelvaDex.UsbPDHelper.PacketDesc} {TxMsg.ActualGlobalIndex}.");
                }
            }

            // Returns the FR_Swap AMS that was found, or null when the check passed.
            return AMSDetails;
        }
        
        /// <summary>
        /// Method to construct the message group after PDC reset
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            BeltaRex.FwMsgGrp MsgGrp = new BeltaRex.FwMsgGrp();
            MsgGrp.cfgType = BeltaRex.FwMsgCfgType.TransmitHeaderData;
            // Tester communication is off while the group is built and is turned back on at the
            // end. Because the catch does not rethrow, it is re-enabled even if building fails.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            try
            {

                BeltaRex.FwMsgCfg TestSrcMsg = new BeltaRex.FwMsgCfg(false);

                //A1.2 See note 1
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp((byte)SelvaDex.AssertionPacketType.FRSWAP_TYPEC_CURRENT, 1);
                TestSrcMsg.TxTimer = 500;
                // m_databuffer_PDC holds the bytes just prepared by
                // InsertAssertionMessageListTimestamp. AddRange copies them into this entry, so
                // the shared buffer can be refilled for the next entry.
                TestSrcMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MsgGrp.msgList.Add(TestSrcMsg);

                // Send FRS Signal
                TestSrcMsg = new BeltaRex.FwMsgCfg(false);
                // This refills the shared buffer with the FRS signal bytes for the second entry.
                // Unlike the first entry, no TxTimer is set here.
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                TestSrcMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MsgGrp.msgList.Add(TestSrcMsg);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // This is stored even after an exception, so the group may hold only the entries added
            // before the failure.
            m_ObjConfHelp.MessageGroup_AfterPDC = MsgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            // retVal is never set to true, so this always returns false.
            return retVal;
        }       

        /// <summary>
        /// Validate the electical signlas
        /// </summary>
        /// <param name="asrt2"></param>
        /// <param name="FrSwapSignalAssrtedMsg"></param>
        /// <param name="objCurrentIterationDetail"></param>
        public void ValidateVBUSElectricalSteps(TestCaseHelper.PDTestResult asrt2, SelvaDex.PDMessage FrSwapSignalAssrtedMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // The assertion starts as Pass and each branch below overwrites it. If a
                // measurement call throws, it keeps Pass with no description.
                asrt2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                //Check Tester does not draw any current
                double vout = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SelvaDex.MeasurementParameterType.TesterVCC, FrSwapSignalAssrtedMsg.dStartTime, 0.0002, true);
                double iout = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SelvaDex.MeasurementParameterType.TesterIOUT, FrSwapSignalAssrtedMsg.dStartTime, 0.0002, true);
                // The product is in volts times amps, which is watts. For example, 5.0 V at 0.6 A
                // gives 3.0 W, which is above 2.5 and counts as a tester fault, while 5.0 V at 0.4
                // A gives 2.0 W and continues to the VBUS check.
                double pout = vout * iout;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, $"FRS signal start time {FrSwapSignalAssrtedMsg.dStartTime}sec and current {iout}A and voltage {vout}V at protocol index {FrSwapSignalAssrtedMsg.ActualGlobalIndex}.");
                if (pout > 2.5)
                {
                    asrt2.UpdateTestResult(AppFrameWork.TestResult.Tester_Fault);
                    asrt2.UpdateTestDesc($"Tester is drawing current at time :{FrSwapSignalAssrtedMsg.dStartTime}s~{FrSwapSignalAssrtedMsg.dStartTime + 0.0002}s.");
                }
                else
                {

                    asrt2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    asrt2.UpdateTestDesc($"Tester is not drawing current at time :{FrSwapSignalAssrtedMsg.dStartTime}s~{FrSwapSignalAssrtedMsg.dStartTime + 0.0002}s.");
                    //After 1s of Tester asserting the FRS Sgnal, measure average Vbus voltage : cyan
                    double averageVBUSVol = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SelvaDex.MeasurementParameterType.TesterVCC, FrSwapSignalAssrtedMsg.dStopTime, 1.0d, true);
                    // As written, this string is the pass description used by both passing
                    // branches below.
                    string testFail = $"[PASS]UUT does not supply VBUS within 1s of the Tester VBUS falling below vSafe5V min at time :{FrSwapSignalAssrtedMsg.dStopTime}s~{FrSwapSignalAssrtedMsg.dStopTime + 1.0d}s.";

                    // When CheckUUTVbusSource returns true, the check passes without looking at
                    // the voltage. Only when it returns false is the 1 s average compared with
                    // vSafe0V_Max.
                    if (!CheckUUTVbusSource(objCurrentIterationDetail, FrSwapSignalAssrtedMsg))
                    {

                        if (averageVBUSVol <= PDSpecLimits.vSafe0V_Max)
                        {
                            asrt2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            asrt2.UpdateTestDesc(testFail);
                        }
                        else
                        {
                            asrt2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            asrt2.UpdateTestDesc($"[FAIL]UUT VBUS measurement within 1s of the Tester VBUS falling below vSafe5V min at time :{FrSwapSignalAssrtedMsg.dStopTime}s~{FrSwapSignalAssrtedMsg.dStopTime + 1.0d}s.");
                        }
                    }
                    else
                    {
                        asrt2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        asrt2.UpdateTestDesc(testFail);
                    }
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.INFO, $"FRS signal stop time {FrSwapSignalAssrtedMsg.dStopTime}sec and VBUS voltage Calculated interval time {(FrSwapSignalAssrtedMsg.dStopTime + 1.0d)}sec and VBUS voltage {averageVBUSVol}V.");

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// check the uut source vbus
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="FrSwapSignalAssrtedMsg"></param>
        /// <returns></returns>

        private bool CheckUUTVbusSource(CurrentIterationDetails objCurrentIterationDetail, SelvaDex.PDMessage FrSwapSignalAssrtedMsg)
        {
            bool retVal = false;

            try
            {
                // Gets the FR_Swap interval assertion message linked to the FRS signal's global
                // index, marked by the FrSwap_IA_Start and FrSwap_IA_End_Responder_UUT types.
                var fsmAttachedSrcMsg = m_ObjPD2Helper.GetAssertionMessage(FrSwapSignalAssrtedMsg.ActualGlobalIndex, SelvaDex.MsgType.IDConfigChange, SelvaDex.MsgTypeSec.FrSwap_IA_Start, SelvaDex.MsgTypeSec.FrSwap_IA_End_Responder_UUT);
                // Finds the first SOP_V1_0 message in this mode's list at or after the assertion
                // message's index. List.Find returns null when none matches.
                var Enmsg = fsmAttachedSrcMsg != null ? objCurrentIterationDetail.msgList.Find(x =>
                x.msgType == SelvaDex.MsgType.SOP_V1_0
                && x.ActualGlobalIndex >= fsmAttachedSrcMsg.ActualGlobalIndex) : null;
                // The result comes from that message's IsTesterMsg flag, falling back to the
                // assertion message's flag, and then to false. The caller treats false as needing
                // a measured VBUS check.
                retVal = Enmsg?.IsTesterMsg ?? fsmAttachedSrcMsg?.IsTesterMsg ?? false;
            }
            catch (Exception ex)
            {
                // After an exception the method returns false, so the caller falls back to
                // checking the measured VBUS voltage.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
    }
}
