/*
 * Validates a USB PD Fast Role Swap test case in which the unit under test acts as the initial
 * sink and the tester sends PS_RDY at the deadline. The class is driven through PreConfigure,
 * Configure and Validate. PreConfigure decides applicability from the device type and the VIF
 * FR_Swap current field. Configure either relies on a firmware implementation or builds a tester
 * message group through ConstructAfterPDCMessageGroup. Validate then walks every supported PD mode
 * in the captured traffic and produces two check reports per mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class TEST_PD_FRS_SNK3_5_PSSourceOffTimer_Deadline : USBPD_2_TestCase
    {
        #region Constructor

        /// <summary>
        /// Left null until ConstructAfterPDCMessageGroup passes it by ref to
        /// IsFRSwapSupportedAsInitialSink; its Value is then read, so a null at that point throws
        /// into that method's catch.
        /// </summary>
        FRSwap? frSwapSinkCapabilities = null;

        /// <summary>
        /// IsFWImple is true only when this test case's enum appears in FwImpTestCases; that flag
        /// selects the firmware or manual path in Configure and Validate.
        /// </summary>
        public TEST_PD_FRS_SNK3_5_PSSourceOffTimer_Deadline(TestCaseDetails objtstCaseDetails,
            USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD_Mode_3X_PD2;
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
        }

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion

        #region Configure and Preconfigure

        //Configure
        public override bool Configure()
        {
            // The firmware branch returns true whatever base.Configure returns, while the manual
            // branch returns base.Configure's result; any exception yields false.
            bool retValue = false;
            try
            {
                //For FW Impl
                if (IsFWImple)
                {
                    retValue = true;
                    base.Configure();
                }
                //Manual impl
                else
                {
                    // The message group is built and stored in the config helper before
                    // base.Configure runs.
                    ConstructAfterPDCMessageGroup();
                    var TesterUpdate = new TesterFields_Validation(0, 1, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(TesterUpdate);

                    retValue = base.Configure();
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure() -->>" + ex);
            }

            return retValue;
        }

        public override bool PreConfigure()
        {
            // Stays false unless base.PreConfigure runs, so a non-applicable device or an
            // unsupported FR_Swap capability both return false after recording their result.
            bool retValue = false;
            try
            {
                // Only Sink, DRP and DRD types go on to the VIF check; every other type is
                // recorded as non-applicable.
                if (ModuleHelper.DUTType_P1 is USBPDDeviceType.Sink || ModuleHelper.DUTType_P1 is USBPDDeviceType.DRP || ModuleHelper.DUTType_P1 is USBPDDeviceType.DRD)
                {
                    FRSwap? frsCurrent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                        GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Type_C_Current_Capability_As_Initial_Sink);

                    // A missing field value and FRS_Not_Supported are treated alike: the result is
                    // set to Pass with a description and configuration stops there.
                    if (!frsCurrent.HasValue || frsCurrent == FRSwap.FRS_Not_Supported)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink set to 00b");
                    }
                    else
                    {
                        retValue = base.PreConfigure();
                    }
                }
                else
                {
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PreConfigure() -->>" + ex);
            }

            return retValue;
        }

        #endregion

        #region Validate

        /// <summary>
        /// The result is named "PD3 Mode". Sub-results are added only on the firmware path;
        /// otherwise the returned object carries whatever Check_PC_CP_Assertion placed in it.
        /// </summary>
        public override PDTestResult Validate()
        {
            var retRes = new PDTestResult("PD3 Mode", "");

            try
            {
                base.Validate();

                //Check if C-P CP test is OFF skip the test case
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retRes))
                {
                    return retRes;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(retRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retRes;
        }

        /// <summary>
        /// Firmware implementation
        /// </summary>
        /// <param name="retRes"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult retRes)
        {
            // dynRes collects one mode's two reports. report1 and report2 carry over between loop
            // iterations, so each mode's reports are attached at the start of the next iteration
            // or in the finally block.
            PDTestResult dynRes = new PDTestResult("", "");
            PDTestResult report1 = null, report2 = null;
            try
            {

                //  Get the Dictionary of All PDC configs
                var amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                var pktList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Initiating Variables to store indices
                int iStAmsList = -1, iSPAmsList = -1;
                int iStMsgList = -1, iSpMsgList = -1;
                PD_Spec_Revision testedRevStr = PD_Spec_Revision.NONE;

                // dict is read by the keys 0 to Count-1, one iteration per supported PD mode.
                for (int mod = 0; mod < dict.Count; mod++)
                {
                    // Skipped on the first iteration because report1 is still null. Later it
                    // commits the previous mode's reports, including those left by the continue
                    // after a missing GoodCRC.
                    if (report1 != null)
                    {
                        dynRes.AddTest(report1);
                        dynRes.AddTest(report2);
                        retRes.AddTest(dynRes);
                        dynRes = new PDTestResult("", "");
                    }
                    //Get Test Condition name in to PDTestResult Object
                    dynRes.TestName = dict[mod].TestConditionName;

                    iStAmsList = -1; testedRevStr = dict[mod].rev;
                    iSPAmsList = -1; iStMsgList = -1; iSpMsgList = -1;

                    // These two calls fill the start and stop indices of this mode's slice of the
                    // AMS list and the packet list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(mod, out iStAmsList, out iSPAmsList, amsList, true);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(mod, out iStMsgList, out iSpMsgList, pktList);

                    // The indices are read back from the constructed object because it may change
                    // them, and msgList comes from it as well.
                    CurrentIterationDetails objCurIterDet = new CurrentIterationDetails(pktList, iStMsgList, iSpMsgList, amsList, iStAmsList, iSPAmsList);
                    iStAmsList = objCurIterDet.iStAmsList; iSPAmsList = objCurIterDet.iSPAmsList; iStMsgList = objCurIterDet.iStMsgList;
                    iSpMsgList = objCurIterDet.iSpMsgList; var msgList = objCurIterDet.msgList;

                    //Validation Code
                    report1 = new PDTestResult("Check to verify DUT sends FR Swap message is sent by the UUT", "TEST.PD.FRS.SNK3.5#1");
                    report2 = new PDTestResult("Check to verify if PS_RDY message is recieved from the UUT", "TEST.PD.FRS.SNK3.5#2");

                    // checkID 1 ties any failure recorded by FindAMSForCheckID to the first check.
                    // The two search positions are out parameters and are not used afterwards.
                    int checkID = 1, SearchInStartPos = 0;
                    int currentSearchInStartIndex = 0;

                    AtomicMessageSequence amsElement_FrSwap = m_ObjPD2Helper.FindAMSForCheckID(dynRes, checkID, objCurIterDet,
                        out SearchInStartPos, out currentSearchInStartIndex, AMSName.AMS_PD_Initiated_FR_Swap_PD_Messages);
                    if (amsElement_FrSwap != null)
                    {

                        // Searches only between this mode's AMS start and stop indices for an
                        // FR_Swap AMS in the asserted state.
                        GetDesiredAMS_Param curIterParams = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.AMS_PD_Initiated_FR_Swap_PD_Messages);
                        AtomicMessageSequence amsElement_PdPrs = m_ObjPD2Helper.GetDesiredAMS(curIterParams, false, 0, AMSStatus.AMS_AssertedState);
                        if (amsElement_PdPrs != null)
                        {
                            PDMessage rxMsg = null;
                            // Returns the received message through rxMsg. The electrical and PD
                            // message steps below use it, and each adds its findings to report1.
                            if (m_ObjPD2Helper.ValidateFRSwapAssertedSignal(msgList, report1, true, ref rxMsg))
                            {
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsOne(report1, rxMsg);
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsTwo(report1, rxMsg);
                                if (m_ObjPD2Helper.ValidateFRSwapPDMessageStepTwo(rxMsg, report1, amsElement_PdPrs))
                                {
                                    // The return value is not used; storeAt gives the position of
                                    // the FR_Swap entry in AmsElement.
                                    int obtIndx = amsElement_PdPrs.ExpAMS.GetObtIndex(MsgType.FR_Swap, out int storeAt);

                                    // get ams pd msg index
                                    var amsTarget = amsElement_PdPrs.ExpAMS.AmsElement[storeAt];

                                    // check response is available or not
                                    PDMessage frSwapSent = pktList.ElementAtOrDefault(amsTarget.ObtainedPDMsgIndex);

                                    // ElementAtOrDefault returns null for an index outside
                                    // pktList, including a negative one, so an unmatched FR_Swap
                                    // entry ends up here.
                                    if (frSwapSent != null)
                                    {
                                        // A GoodCRCInd of -1 means no GoodCRC was matched to the
                                        // FR_Swap message.
                                        if (amsTarget.GoodCRCInd != -1)
                                        {
                                            // storeAt is reused for the Accept entry, so it now
                                            // points away from FR_Swap.
                                            int accpetIndex = amsElement_PdPrs.ExpAMS.GetObtIndex(MsgType.Accept, out storeAt,true,true);

                                            // get ams pd msg index
                                            var amsAccept = amsElement_PdPrs.ExpAMS.AmsElement[storeAt];

                                            // check response is available or not
                                            PDMessage acceptMsg = pktList.ElementAtOrDefault(amsAccept.ObtainedPDMsgIndex);

                                            // Looked up by index but not used by the checks below.
                                            PDMessage goodCRCMsg = pktList.ElementAtOrDefault(amsTarget.GoodCRCInd);

                                            // check response is available or not
                                            if (acceptMsg != null)
                                            {
                                                // Here the returned index, not the storeAt entry, is
                                                // used directly as the position of the tester's
                                                // PS_RDY in pktList.
                                                int psRdyIndex = amsElement_PdPrs.ExpAMS.GetObtIndex(MsgType.PS_RDY, out storeAt, true, true);

                                                // check response is available or not
                                                PDMessage testerPsRdyMsg = pktList.ElementAtOrDefault(psRdyIndex);

                                                // check response is available or not
                                                if (testerPsRdyMsg != null)
                                                {
                                                    PDMessage uutGoodCRC = pktList.ElementAtOrDefault(amsAccept.GoodCRCInd);
                                                    // A missing GoodCRC for Accept fails check 2. The
                                                    // continue skips to the next mode, where the top of
                                                    // the loop records these reports.
                                                    if (uutGoodCRC == null)
                                                    {
                                                        report2.UpdateTestDesc($"UUT does not reply with a GoodCRC message to the Accept message.");
                                                        report2.UpdateTestResult(TestResult.Fail);
                                                        continue;
                                                    }

                                                    //Calculate deltaTime between uutGoodCRC and TesterPSRDY
                                                    double deltaTime = Math.Abs(testerPsRdyMsg.dStopTime - uutGoodCRC.dStopTime);
                                                    // 0.75 × 0.05 = 0.0375, so the accepted window is
                                                    // 0.7125 to 0.7875 inclusive. For example, a delta
                                                    // of 0.74 passes and 0.80 falls outside.
                                                    double nToleranceLimit = 0.75 * 0.05;  //5% Tolerance

                                                    // Outside the window the result is NonApplicable,
                                                    // not Fail, because the timing under test was not
                                                    // produced.
                                                    if (deltaTime >= 0.75 - nToleranceLimit && deltaTime <= 0.75 + nToleranceLimit)
                                                    {
                                                        report2.UpdateTestDesc($"Tester send PS_RDY message at the deadline limit , obtained time :{deltaTime:#0.######}ms , expected time :{0.75:#0.######}ms ");
                                                        report2.UpdateTestResult(TestResult.Pass);

                                                        //Check for error recovery message sent after the deadline
                                                        PDMessage errRcvry = pktList.Find(x => (x.msgType is MsgType.Soft_Reset || x.msgType is MsgType.Hard_Reset) &&
                                                        x.ActualGlobalIndex >= acceptMsg.ActualGlobalIndex &&
                                                        x.ActualGlobalIndex <= testerPsRdyMsg.ActualGlobalIndex &&
                                                        x.IsTesterMsg == false);

                                                        // When a reset is found, the Pass just recorded is
                                                        // followed by a Fail update for the same check.
                                                        if (errRcvry == null)
                                                        {
                                                            report2.UpdateTestDesc($"Error Recovery message is not detected");
                                                            report2.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            report2.UpdateTestDesc($"Error Recovery message is sent before the PS_RDY message is sent {UsbPDHelper.PacketDesc} {errRcvry.ActualGlobalIndex}");
                                                            report2.UpdateTestResult(TestResult.Fail);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        report2.UpdateTestDesc($"Tester does not send PS_RDY message at the deadline limit , obtained time :{deltaTime:#0.###}ms , expected time :{0.75:#0.###}ms ");
                                                        report2.UpdateTestResult(TestResult.NonApplicable);
                                                    }
                                                }
                                                else
                                                {
                                                    report2.UpdateTestDesc($"Tester does not send PS_RDY message to UUT ");
                                                    report2.UpdateTestResult(TestResult.NonApplicable);
                                                }
                                            }
                                            else
                                            {
                                                report2.UpdateTestDesc($"Tester does not reply with Accept Msg to UUT ");
                                                report2.UpdateTestResult(TestResult.NonApplicable);
                                            }

                                        }
                                        else
                                        {
                                            report2.UpdateTestDesc($"Tester does not reply with a GoodCRC message.");
                                            report2.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        report2.UpdateTestDesc($"UUT fails to send FR_Swap Message.");
                                        report2.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An asserted FR_Swap AMS was not found in this mode's range, so both
                            // checks fail.
                            report1.UpdateTestDesc("FR Swap sequence is missing.");
                            report1.UpdateTestResult(TestResult.Fail);
                            report2.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // FindAMSForCheckID found no FR_Swap AMS; both reports fail, as in the
                        // branch above.
                        report1.UpdateTestDesc("FR Swap sequence is missing.");
                        report1.UpdateTestResult(TestResult.Fail);
                        report2.UpdateTestResult(TestResult.Fail);
                    }

                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after an exception, so report1 and report2 may be null. Earlier modes'
                // results are added in the loop; this adds the last mode's.
                dynRes.AddTest(report1);
                // AddTest may receive null here when an exception occurs before the first mode
                // assigns the reports.
                dynRes.AddTest(report2);
                retRes.AddTest(dynRes);
            }
        }

        /// <summary>
        /// Builds three tester message configurations in order: a PS_RDY configured with pkttime
        /// 739, the FRS signal, then a PS_RDY with pkttime 5. These are stored as the message group
        /// sent after the PD contract.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            fwMsgGrp.cfgType = FwMsgCfgType.SEND_MESSAGES;
            // Tester communication stays disabled while the buffers are built. It is re-enabled
            // after the catch, so it is restored even when an exception stops the build.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg fwMsgCfg = new FwMsgCfg();

            try
            {
                // Fills frSwapSinkCapabilities. The two Value reads below throw when it is left
                // null, and the catch then leaves the group partly or wholly empty.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSink(ObjTestResults, ref frSwapSinkCapabilities);

                double op_Power_profile = 5;
                double curr_profile = m_ObjPD2Helper.GetCurrentFromFRSwap(frSwapSinkCapabilities.Value);
                var v_enum_profiles = new List<PowerProfile>();


                // The sink PDO is built from the FR_Swap current and the value in
                // op_Power_profile. It is added only when not null, so Snk_PDO can be set to an
                // empty list.
                var pp = m_ObjPD2Helper.UpdateSinkPDOProfile(op_Power_profile, curr_profile, false, PowerSupplyType.FixedSupply, true, true, false, false, frSwapSinkCapabilities.Value);
                if (pp != null)
                {
                    v_enum_profiles.Add(pp);
                }
                m_ObjConfHelp.Snk_PDO = v_enum_profiles;

                // Each configuration call fills m_databuffer_PDC, and its contents are copied into
                // a fresh FwMsgCfg before the next call, so the order of calls sets the order of
                // messages.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PPS_Enabled, pkttime: 739);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg);

                fwMsgCfg = new FwMsgCfg();
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg);

                fwMsgCfg = new FwMsgCfg();
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PPS_Enabled, pkttime: 5);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(fwMsgCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Stored even after an exception, holding whatever messages were added before it.
            m_ObjConfHelp.MessageGroup_AfterPDC = fwMsgGrp;

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            // Always returns true, so callers cannot tell whether the group was built in full.
            return true;
        }
        #endregion
    }
}
