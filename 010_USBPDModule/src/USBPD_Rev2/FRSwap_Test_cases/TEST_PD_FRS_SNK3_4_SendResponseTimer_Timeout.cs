/*
 * Runs the PD3 fast role swap test in which the UUT starts as a sink, and checks its error
 * recovery after an FR_Swap. The constructor fixes the mode to PD3 and sets IsFWImple, which picks
 * the path taken in Configure and Validate. PreConfigure decides whether the test applies from the
 * port-1 DUT type and the VIF FR_Swap sink field. Configure, off the firmware path, builds the
 * after-power-cycle message group, and that step fills frSwapSinkCapabilities before
 * base.Configure runs. Validate checks the captured trace only on the firmware path, one slice per
 * supported PD mode, and gathers per-mode results under a single "PD3 Mode" result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
using BeltaRex;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class TEST_PD_FRS_SNK3_4_SendResponseTimer_Timeout : USBPD_2_TestCase
    {
        #region PROPERTIES
        /// <summary>
        /// Set to PD3 by the constructor and not changed elsewhere in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion PROPERTIES
        #region VARIABLES
        /// <summary>
        /// Filled through a ref argument in ConstructAfterPDCMessageGroup; if it is still null
        /// there, reading .Value throws InvalidOperationException, which that method's catch logs.
        /// </summary>
        FRSwap? frSwapSinkCapabilities = null;
        #endregion VARIABLES

        #region APIs


        /// <summary>
        /// Beyond the base setup, only fixes the PD mode and decides whether this test case runs on
        /// the firmware-implemented path.
        /// </summary>
        public TEST_PD_FRS_SNK3_4_SendResponseTimer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // True when this test's enum is in the helper's FwImpTestCases list; Configure and
            // Validate both branch on it.
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
        }
        /// <summary>
        /// This function is used for configuring devices
        /// </summary>
        /// <returns>
        ///true - SNK is configured for test execution
        ///false - SNK is not configured for test execution
        /// </returns>
        public override bool Configure()
        {
            Boolean IsConfigSuccess = false;
            try
            {
                // On the firmware path the result is true whatever base.Configure returns, and no
                // message group is built.
                if (IsFWImple)
                {
                    IsConfigSuccess = true;
                    base.Configure();
                }
                else
                {
                    // The after-power-cycle group is built and stored before base.Configure is
                    // called, so it is in place when the base configuration runs.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation valFields = new TesterFields_Validation(0, 1, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(valFields);
                    IsConfigSuccess = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Any exception makes configuration report false; the exception text is logged
                // with the method name as prefix.
                IsConfigSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Configure() -->>" + ex);
            }
            return IsConfigSuccess;
        }
        /// <summary>
        /// This function is used to prepare the test setup for execution
        /// </summary>
        /// <returns>
        /// true - successfully executed the preconfigure steps
        /// false - pre configuration steps are not executed properly
        /// </returns>
        public override bool PreConfigure()
        {
            Boolean IsPreConfigSuccess = false;
            try
            {
                // The test applies only to port-1 DUTs of type DRP, SNK or SNKLP; for other types
                // the helper records non-applicability and false is returned.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP || ModuleHelper.DUTType_P1 == USBPDDeviceType.SNK
                   || ModuleHelper.DUTType_P1 == USBPDDeviceType.SNKLP)
                {
                    FRSwap? vifFrSwapSinkCapability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Field_Names.P1_FR_SWAP_SINK);

                    // A null VIF value compares unequal to NOT_SUPPORTED, so the HasValue check is
                    // what catches a missing field; either case marks the test NotAppl and
                    // PreConfigure returns false.
                    if (vifFrSwapSinkCapability == FRSwap.NOT_SUPPORTED || !vifFrSwapSinkCapability.HasValue)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotAppl);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink set to 00b");
                    }
                    else
                    {
                        IsPreConfigSuccess = base.PreConfigure();
                    }
                }
                else
                {
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
                }
            }
            catch (Exception ex)
            {
                // The result stays false, so a failure while reading the VIF model stops the test
                // as not preconfigured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "PreConfigure() -->>" + ex);
            }
            return IsPreConfigSuccess;
        }
        /// <summary>
        /// To validate the FR_Swap sequence and the error recovery of the UUT
        /// </summary>
        /// <returns>
        /// The result of the validation
        /// </returns>
        public override PDTestResult Validate()
        {
            // Top-level result; each PD mode checked later is added to it as a child result.
            PDTestResult MainTestRes = new PDTestResult("PD3 Mode", "");
            try
            {
                // The base validation's return value is not used here.
                base.Validate();
                // When the assertion check returns true, the result is returned as it stands and
                // no trace checks are run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(MainTestRes))
                {
                    return MainTestRes;
                }
                else if (IsFWImple)
                {
                    // Only the firmware path adds checks; on the other path the result comes back
                    // with no child results from this method.
                    ValidationChanges_FirmwareConfig(MainTestRes);
                }
                else
                {
                    //DoNothing here
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return MainTestRes;
        }
        /// <summary>
        /// Walks each supported PD mode's slice of the captured trace. For each slice it finds the
        /// sampled FR_Swap signal sequence and the PR_Swap-as-initial-sink sequence, then validates
        /// the FRS signal, the VBUS steps and the FR_Swap message. Finally it times the UUT's
        /// error-recovery message that follows the tester's GoodCRC. Results for check #1 and check
        /// #2 are written into MainTestRes.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult MainTestRes)
        {
            // Holds one PD mode's results and is replaced after each mode is added to MainTestRes.
            PDTestResult indPDResult = new PDTestResult("", "");
            // Both stay null until the first loop pass creates them, and the finally block adds
            // whatever they hold at that point.
            PDTestResult FRSwapMsgSent = null, PSRdyRecieved = null;
            try
            {
                // The inner catch only logs, so the outer finally still adds the last mode's
                // results even when a pass throws midway.
                try
                {
                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    Dictionary<Int32, PDModeDetails> dictSupportedPDMode_Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAMS_indx = 0;
                    int iStMsg_indx = 0, iSpMsg_indx = 0;
                    int cnt;
                    PD_Spec_Revision revision;
                    int iSpInd = 0;
                    // Each supported PD mode is validated on its own slice of the capture. Each
                    // pass adds the previous mode's results; the last mode's reach the finally block.
                    for (cnt = 0; cnt < dictSupportedPDMode_Details.Count; cnt++)
                    {
                        if (FRSwapMsgSent != null)
                        {
                            indPDResult.AddTest(FRSwapMsgSent);
                            indPDResult.AddTest(PSRdyRecieved);
                            MainTestRes.AddTest(indPDResult);
                            indPDResult = new PDTestResult("", "");
                        }
                        // The dictionary is read by loop index, so its keys must run from 0 to
                        // Count-1; a missing key throws, and the catch below then ends the loop.
                        indPDResult.TestName = dictSupportedPDMode_Details[cnt].TestConditionName;
                        iStAMS_indx = -1;
                        revision = dictSupportedPDMode_Details[cnt].rev;
                        iStMsg_indx = -1;
                        iSpMsg_indx = -1;
                        iSpInd = -1;

                        // Gives the start positions of this mode in the AMS list and in the
                        // message list.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(cnt, out iStAMS_indx, out iStMsg_indx, amsList, true);
                        // Gives this mode's stop positions from the assertion packet; iSpInd is
                        // later used as an upper bound on ActualGlobalIndex.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(cnt, out iSpMsg_indx, out iSpInd, msgList, false);

                        // msgListIterated is this mode's narrowed message list and is used for the
                        // signal search, while later lookups by stored index go to the full
                        // msgList.
                        CurrentIterationDetails objCurrentIteration = new CurrentIterationDetails(msgList, iSpMsg_indx, iSpInd, amsList, iStAMS_indx, iStMsg_indx);
                        int iStAmsList = objCurrentIteration.iStAmsList;
                        int iSPAmsList = objCurrentIteration.iSPAmsList;
                        int iStMsgList = objCurrentIteration.iStMsgList;
                        int iSpMsgList = objCurrentIteration.iSpMsgList;
                        List<PDMessage> msgListIterated = objCurrentIteration.msgList;
                        // Fresh check objects are created each pass, so each mode gets its own
                        // check #1 and check #2 results.
                        FRSwapMsgSent = new PDTestResult("Check to verify DUT sends FR Swap message is sent by the UUT", "TEST.PD.FRS.SNK3.4#1");
                        PSRdyRecieved = new PDTestResult("Check to verify if PS_RDY message is recieved from the UUT", "TEST.PD.FRS.SNK3.4#2");
                        int domain = 1, amsIndex, amsSeq;
                        // Finds the sampled FR_Swap-signal sequence under check ID 1; the two out
                        // values amsIndex and amsSeq are not read afterwards.
                        AtomicMessageSequence amsForFrsTest = m_ObjPD2Helper.FindAMSForCheckID(indPDResult, checkID:  domain,
                            objCurrentIterationDetails: objCurrentIteration, grupCmdStepActualMsgInd: out amsIndex, nextCheckIDIndex: out amsSeq,
                            AMSName.MSG_SAMPLED_ASSERT_SIGNAL_FR_SWAP_SINK);
                        if (amsForFrsTest != null)
                        {
                            // Searches the AMS range of this mode for the PR_Swap-as-initial-sink
                            // sequence on SOP.
                            GetDesiredAMS_Param frsAmsCriteria = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.SEQ_EXP_PR_SWAP_AS_INIT_SNK_PASS, SOP_TYPE.SOP, false,
                                        false, false);
                            // Both a plain pass and a pass with a CRC error on GoodCRC are
                            // accepted as the sequence's status.
                            AtomicMessageSequence prAmsSequence = m_ObjPD2Helper.GetDesiredAMS(frsAmsCriteria, false, 0,amsStatus: AMSStatus.AMS_PASS, false, true, AMSStatus_Secondary.AMS_PASS_CRC_ERROR_ON_GOODCRC);
                            if (prAmsSequence != null)
                            {
                                // Set by reference when the sampled FRS signal is found, and
                                // passed on to the electrical and message checks.
                                PDMessage frsSampledMessage = null;
                                //check for sampled signal
                                if (m_ObjPD2Helper.ValidateFRSwapAssertedSignal(msgListIterated, FRSwapMsgSent, true, ref frsSampledMessage))
                                {
                                    // Both VBUS checks record into FRSwapMsgSent, and their
                                    // outcomes do not gate the steps that follow.
                                    m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsOne(FRSwapMsgSent, frsSampledMessage);
                                    m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsTwo(FRSwapMsgSent, frsSampledMessage);
                                    // When this message check fails, PSRdyRecieved gets no result
                                    // or description from this method.
                                    if (m_ObjPD2Helper.ValidateFRSwapPDMessageStepTwo(frsSampledMessage, FRSwapMsgSent, prAmsSequence))
                                    {
                                        // Only the out value ams_seq is used, as the element
                                        // position inside the expected AMS; actual_index is not
                                        // read.
                                        int actual_index = prAmsSequence.ExpAMS.GetObtIndex(MsgType.FR_SWAP, out int ams_seq, false, false);
                                        AMSElement ams_element = prAmsSequence.ExpAMS.AmsElement[ams_seq];
                                        // ElementAtOrDefault returns null for an index outside the
                                        // list, such as -1, so a missing FR_Swap falls through to
                                        // the failure branch below.
                                        PDMessage msgForFRSWAP = msgList.ElementAtOrDefault(ams_element.ObtainedPDMsgIndex);
                                        if (msgForFRSWAP != null)
                                        {
                                            // A GoodCRCInd of -1 means no tester GoodCRC was
                                            // recorded for the FR_Swap, and check #2 fails.
                                            if (ams_element.GoodCRCInd != -1)
                                            {
                                                // Reuses ams_seq; if the Accept index falls outside
                                                // msgList, the lookup gives null and check #2 is
                                                // marked NotAppl instead of Pass.
                                                int ind = prAmsSequence.ExpAMS.GetObtIndex(MsgType.ACCEPT, out ams_seq, true, true);
                                                PDMessage testerGoodCrcForPrSwapMsg = msgList.ElementAtOrDefault(ind);
                                                PDMessage testerGoodCrcForFrSwapMsg = msgList.ElementAtOrDefault(ams_element.GoodCRCInd);
                                                if (testerGoodCrcForPrSwapMsg == null)
                                                {
                                                    PSRdyRecieved.UpdateTestDesc("Tester intentionally does not reply with Accept message to the UUT.");
                                                    PSRdyRecieved.UpdateTestResult(TestResult.NotAppl);
                                                }
                                                else
                                                {
                                                    PSRdyRecieved.UpdateTestDesc($"Tester replies with Accept Msg to UUT {UsbPDHelper.PacketDesc} {testerGoodCrcForPrSwapMsg.ActualGlobalIndex}");
                                                    PSRdyRecieved.UpdateTestResult(TestResult.Pass);
                                                }
                                                // Takes the first PING or Get_Battery_Status in the
                                                // full message list whose global index lies between
                                                // the tester's GoodCRC for FR_Swap and iSpInd, both
                                                // ends included.
                                                PDMessage errorRecoveryMessage = msgList.Find(x => (x.msgType == MsgType.PING || x.msgType == MsgType.GET_BATTERY_STATUS) && x.ActualGlobalIndex >= testerGoodCrcForFrSwapMsg.ActualGlobalIndex && x.ActualGlobalIndex <= iSpInd);
                                                if (errorRecoveryMessage != null)
                                                {
                                                    // Time in seconds from the end of that GoodCRC to
                                                    // the start of the recovery message; for example, a
                                                    // GoodCRC ending at 1.000 s and a PING starting at
                                                    // 1.027 s gives 0.027 s, printed as 27ms.
                                                    Double obtActiveRespTime = errorRecoveryMessage.dStartTime - testerGoodCrcForFrSwapMsg.dStopTime;
                                                    // Both bounds are strict; the upper bound is the PD3
                                                    // maximum adjusted by OffsetValueInSec through
                                                    // Get_Value_With_Offset, but the description prints
                                                    // the limits without that offset.
                                                    if (obtActiveRespTime > PDSpecLimits.tSenderResponse_Min_Sec_PD3 && (obtActiveRespTime < ModuleHelper.Get_Value_With_Offset(PDSpecLimits.tSenderResponse_Max_Sec_PD3, PDSpecLimits.OffsetValueInSec)))
                                                    {
                                                        // Limits are multiplied by 1000 to print
                                                        // milliseconds, and the measured time keeps up to
                                                        // six decimals.
                                                        PSRdyRecieved.UpdateTestDesc(String.Format($"ErrorRecovery is detected within the expected time {PDSpecLimits.tSenderResponse_Min_Sec_PD3 * 1000}ms to {PDSpecLimits.tSenderResponse_Max_Sec_PD3 * 1000}ms .Obtained time duration: {obtActiveRespTime * 1000:#0.######}ms "));
                                                        // A recovery time inside the window sets check #2 to
                                                        // NotAppl, not Pass.
                                                        PSRdyRecieved.UpdateTestResult(TestResult.NotAppl);
                                                    }
                                                    else
                                                    {
                                                        PSRdyRecieved.UpdateTestDesc(String.Format($"ErrorRecovery is not detected within the expected time {PDSpecLimits.tSenderResponse_Min_Sec_PD3 * 1000}ms to {PDSpecLimits.tSenderResponse_Max_Sec_PD3 * 1000}ms  . obtained time duration: {obtActiveRespTime * 1000:#0.######}ms "));
                                                        PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    // With no PING or Get_Battery_Status in the range,
                                                    // check #2 fails.
                                                    PSRdyRecieved.UpdateTestDesc($"ErrorRecoveryMessage is not detected.");
                                                    PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                PSRdyRecieved.UpdateTestDesc("Tester does not reply with a GoodCRC message.");
                                                PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            PSRdyRecieved.UpdateTestDesc($"UUT fails to send FR_Swap Message.");
                                            PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                }
                            }
                            else //amssequnece object not found on ams_list
                            {
                                // A missing PR_Swap sequence fails both checks, and only check #1
                                // gets a description.
                                FRSwapMsgSent.UpdateTestDesc("FR Swap sequence is missing.");
                                FRSwapMsgSent.UpdateTestResult(TestResult.Fail);
                                PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            //ams object notfound fail and test fail
                            FRSwapMsgSent.UpdateTestDesc("FR Swap sequence is missing.");
                            // A missing sampled-signal sequence also fails both checks with the
                            // same description on check #1.
                            FRSwapMsgSent.UpdateTestResult(TestResult.Fail);
                            PSRdyRecieved.UpdateTestResult(TestResult.Fail);
                        }

                    }
                }
                catch (Exception ex)
                {
                    PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                }
            }
            finally
            {
                // Adds the last mode's results; results for earlier modes were added at the start
                // of the next loop pass.
                indPDResult.AddTest(FRSwapMsgSent);
                indPDResult.AddTest(PSRdyRecieved);

                MainTestRes.AddTest(indPDResult);
            }
        }

        /// <summary>
        /// To configure the messages used for after Power Cycle.
        /// </summary>
        /// <returns></returns>
        public override Boolean ConstructAfterPDCMessageGroup()
        {
            // Builds a list of four firmware message entries, each holding the PD controller's
            // data buffer as it stands right after one configuration call.
            FwMsgGrp FRSwap_PC_Group = new FwMsgGrp();
            FRSwap_PC_Group.cfgType = FwMsgCfgType.ListOfMessages;
            // Tester communication stays off while the buffers are built and is turned back on
            // after the try/catch.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg buff = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                // Fills frSwapSinkCapabilities, which sets the sink PDO's current and the
                // frSwapCap argument below.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSink(ObjTestResults, ref frSwapSinkCapabilities);
                // The sink PDO is a 5.0 V fixed supply, and its current comes from the FR_Swap
                // capability value.
                Double snkPDOVoltageVoltsInVolts = 5.0, snkPDOMinCurrentAmpSettingInAmps;
                snkPDOMinCurrentAmpSettingInAmps = m_ObjPD2Helper.GetCurrentFromFRSwap(frSwapSinkCapabilities.Value);
                List<PowerProfile> listSnkPDos = new List<PowerProfile>();
                var PDO = m_ObjPD2Helper.UpdateSinkPDOProfile(snkPDOVoltageVoltsInVolts, snkPDOMinCurrentAmpSettingInAmps, false, PowerSupplyType.FixedSupply, true, true, frSwapCap: frSwapSinkCapabilities.Value);
                // A null PDO is skipped, so Snk_PDO can be an empty list.
                if (PDO != null)
                    listSnkPDos.Add(PDO);

                m_ObjConfHelp.Snk_PDO = listSnkPDos;
                // First entry: the configuration that disables the tester's GoodCRC, Soft_Reset
                // and PR_Swap handling.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.DisableGoodCRC, TesterDisableMessages.DisableSoftReset, TesterDisableMessages.DisablePRSwap }, false);
                // The buffer is read right after each configuration call, so each call must come
                // before its AddRange and each entry needs a new FwMsgCfg.
                buff.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FRSwap_PC_Group.msgList.Add(buff);
                //--------------------------------------------------------------------------
                buff = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Second entry: the not-to-send count setting for Accept with DISCOVER_SVIDS, with
                // its arguments used as they stand.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.ACCEPT, VDM_CMD.DISCOVER_SVIDS);
                buff.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FRSwap_PC_Group.msgList.Add(buff);
                //--------------------------------------------------------------------------
                buff = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Third entry: FRS signal initialisation.
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                buff.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FRSwap_PC_Group.msgList.Add(buff);
                //--------------------------------------------------------------------------
                buff = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Last entry: the same disable-configuration call, this time with a null list and
                // the flag set to true.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(null, true);
                buff.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FRSwap_PC_Group.msgList.Add(buff);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Stored even when the try block failed partway, so the group then holds only the
            // entries added before the exception.
            m_ObjConfHelp.MessageGroup_AfterPDC = FRSwap_PC_Group;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            // Returns true in every case, so a failure here shows only in the debug log.
            return true; ;
        }
        #endregion
    }
}
