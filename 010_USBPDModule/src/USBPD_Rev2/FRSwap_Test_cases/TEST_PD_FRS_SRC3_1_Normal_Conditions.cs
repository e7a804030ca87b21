using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class TEST_PD_FRS_SRC3_1_Normal_Conditions : USBPD_2_TestCase
    {

        #region Test Conditions iterate ++ avoid
        /// <summary>
        /// Set to Yes by the constructor, then replaced in PreConfigure by the VIF value, or No
        /// when the VIF has none. It is passed to the AC and DC test-condition helpers, and in the
        /// non-AMS validation path it picks how many Request assertions a condition 4 or 5 needs (2
        /// or 4).
        /// </summary>
        private PowerInterruptionAvailable? powIntrAvail;
        #endregion Test Conditions iterate avoid

        #region overriden Properties ++ avoid
        /// <summary>
        /// Pinned to PD3_2 by the constructor so the base class runs this test in that PD mode.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion overriden Properties avoid

        #region Variables ++ avoid
        /// <summary>
        /// Fast Role Swap current from the VIF. It is filled by reference through
        /// IsFRSwapSupportedAsInitialSource, or read directly in Configure.
        /// ConstructAfterPDCMessageGroup uses .Value, which throws when it has no value.
        /// ValidateVBUSElectricalSteps checks HasValue and fails assertion #5 when it is missing.
        /// </summary>
        private FRSwap? fRSReqdCurr = null;
        /// <summary>
        /// Overwritten with the revision of each PD mode as ValidationChanges_FirmwareConfig walks
        /// the modes. PD3_2 is only the starting value.
        /// </summary>
        PD_Spec_Revision specRev = PD_Spec_Revision.PD3_2;
        /// <summary>
        /// Read from the VIF each time ValidateEPRTestConditions_Applicability runs, and printed
        /// later by ValidateEPRenterSequence when the EPR enter AMS is missing. NotSupported is the
        /// fallback when the VIF field is absent.
        /// </summary>
        private Status? eprSupportedAsSrc = Status.NotSupported;
        /// <summary>
        /// Result of ExecuteFRSwap_DC_TestCondition, set only on the firmware-implemented path in
        /// Validate.
        /// </summary>
        bool isDCExecuted = false;
        /// <summary>
        /// Selects which test condition ConstructAfterPDCMessageGroup builds for. Odd values start
        /// with external power connected, and values 2 and 3 add a Request for the highest fixed
        /// PDO. Configure steps it through 0, 1, 2, 3.
        /// </summary>
        int testCondIter = 0;
        /// <summary>
        /// Cached 1-based position of the last fixed-supply source PDO in the VIF. Zero means not
        /// yet computed, so GetHighestFixedPdoIndex runs again while it stays zero.
        /// </summary>
        uint highestFixedPdo = 0;
        /// <summary>
        /// The UUT's Fast Role Swap signal found in the trace for the condition being validated.
        /// ValidateVBUSElectricalSteps and both ValidatePdSteps methods dereference it without a
        /// null check, so callers must set it first.
        /// </summary>
        PDMessage frSwapReceivedSignal = null;

        #region Result variables ++ avoid

        /// <summary>
        /// Assertion results shared between ValidationChanges_FirmwareConfig and the helper
        /// methods. Each test condition assigns new instances before the helpers write into them,
        /// so results never carry over between conditions.
        /// </summary>
        PDTestResult assert_6, assert3, assert4, assert5, assert_7, assert_8, assert_9, assert_10, assert_11, assert_12;
        #endregion Result variables --

        #endregion Variables --



        #region Constructor/Precondition/Configure ++ avoid

        public TEST_PD_FRS_SRC3_1_Normal_Conditions(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_2;
            // The firmware-implemented path is chosen when this test case's enum appears in the
            // helper's FwImpTestCases list. That choice changes how Configure, Validate and the
            // assertion flow behave.
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
            powIntrAvail = PowerInterruptionAvailable.Yes;
        }

        public override bool PreConfigure()
        {
            // Stays false unless base.PreConfigure runs and succeeds. A skipped, non-applicable or
            // failing run therefore reports false.
            bool status = false;
            try
            {
                // Only sink, source and DRP DUTs on port 1 can run this test. Any other type is
                // marked non-applicable in the else branch.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.SINK || ModuleHelper.DUTType_P1 == USBPDDeviceType.SOURCE || ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP)
                {
                    // Missing VIF values fall back to No, so powIntrAvail is never null after this
                    // line.
                    powIntrAvail = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PowerInterruptionAvail_Port1) ?? PowerInterruptionAvailable.No;
                    // Gates the rest of pre-configuration on whether the PowerInterruptionAvail
                    // field exists in the loaded VIF. When it does not, the test is marked Skipped
                    // with a description naming the field.
                    bool isVifFieldAvailable = ModuleHelper.TryGetVIFElementStatus_New(powIntrAvail, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.PowerInterruptionAvail_Port1, true);

                    if (isVifFieldAvailable)
                    {
                        if (powIntrAvail != PowerInterruptionAvailable.Yes || powIntrAvail != PowerInterruptionAvailable.No)
                        {
                            // The base pre-configuration result becomes this method's return
                            // value.
                            status = base.PreConfigure();
                            // The helper computes the stream sub-sampling ratio, which is cast to
                            // int and stored in the stream requisites before capture starts.
                            m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50, false, 100);
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Skipped);
                            ObjTestResults.UpdateTestDesc(String.Format("VIF fields {0} value is: {1}", USB_PD_Module_C2_Enums.PowerInterruptionAvail_Port1.DeclaredName(), powIntrAvail?.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Skipped);
                        ObjTestResults.UpdateTestDesc(String.Format("{0} field is not available in loaded VIF file.", USB_PD_Module_C2_Enums.PowerInterruptionAvail_Port1.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    // A DUT type outside sink, source and DRP records a non-applicable result, and
                    // status stays false.
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestResults);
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
            // On the non-firmware path this ends up holding only the result of the last of the
            // four base.Configure calls. On the firmware path it is true whenever the AC test
            // condition ran, whatever base.Configure returns.
            bool status = false;
            try
            {
                // Without the FR Swap board connected nothing is configured: the test is marked
                // Skipped, and the check at the end of the method then disables CC/CP validation.
                if (ModuleHelper.IsPDMFrSwapBoardConnected)//Check if the FR Swap board is connected
                {
                    if (IsFWImple)
                    {
                        // On the firmware path the AC test condition helper drives the power
                        // interruption using powIntrAvail. Only when it succeeds is the FRS
                        // capability read and the base configuration run. Otherwise the result
                        // becomes a Warning.
                        if (m_ObjPD2Helper.ExecuteFRSwap_AC_TestCondition(powIntrAvail))
                        {
                            //To get the FRS capability as initial source.
                            m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(ObjTestCaseDetails.TestResultObject, ref fRSReqdCurr);
                            status = true;
                            base.Configure();
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Warning);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");
                        }

                    }
                    else
                    {

                        // First message group, built with testCondIter still 0 (external power
                        // initially off, no Request). ConstructAfterPDCMessageGroup stores the
                        // group in MessageGroup_AfterPDC itself, so the base.Configure call below
                        // picks it up.
                        ConstructAfterPDCMessageGroup();

                        if (ModuleHelper.DUTType_P1 == USBPDDeviceType.SINK)
                        {
                            // A sink DUT forces the tester's dual-role-power field to 1. This
                            // value is then passed into the tester field validation object on the
                            // next line.
                            m_ObjConfHelp.m_iDualRolePower = 1;
                        }

                        TesterFields_Validation objTesterFld = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFld);
                        // Reads the FRS initial-source default current directly from the VIF.
                        // ConstructAfterPDCMessageGroup refreshes it by reference for each later
                        // group.
                        fRSReqdCurr = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FRSwapInitialSrcDefCurrent_Port1);

                        status = base.Configure();
                        // Each of the following three blocks advances the test condition, resets
                        // the after-PD-contract group, rebuilds it for the new condition and runs
                        // base.Configure again. The order must stay 0, 1, 2, 3, because the group
                        // contents depend on testCondIter.
                        testCondIter = 1;
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();
                        status = base.Configure();
                        testCondIter = 2;
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();
                        status = base.Configure();
                        testCondIter = 3;
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();
                        status = base.Configure();
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skipped);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
            }

            // Any path that ended in Skipped, including the missing-board branch, also turns off
            // CC/CP validation so that no electrical assertions run for a test that never
            // executed.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.Skipped)
            {
                m_ObjPD2Helper.SkipCc_CpValidation();
            }

            return status;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            // The group starts empty and is always assigned to MessageGroup_AfterPDC in the
            // finally block. If any step throws, the steps built up to that point are still used.
            FwMsgGrp msgGrp = new FwMsgGrp();
            msgGrp.cfgType = FwMsgCfgType.Default;
            // Tester communication is disabled while the PD controller's data buffer is reused to
            // encode each step, and re-enabled in the finally block. Each step copies
            // m_databuffer_PDC right after the call that fills it, because the next call
            // overwrites the buffer.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                // Refreshes fRSReqdCurr by reference. The Sink PDO conversion below needs it
                // through .Value.
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSource(ObjTestResults, ref fRSReqdCurr);
                List<PowerProfile> sinkProfiles = new List<PowerProfile>();
                // Each Sink PDO in the VIF is turned into a PowerProfile from its highest new
                // operating voltage and current, its supply type and the FRS current. Together
                // these profiles become the tester's source capabilities, so the tester offers
                // exactly what the UUT says it needs. Assertion #11 later checks this match
                // against the first fixed PDO.
                Dictionary<int, VIFComplexType> snkVifList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();
                foreach (KeyValuePair<int, VIFComplexType> snkVif in snkVifList)
                {
                    VIFComplexType objSnkVIF = snkVif.Value;
                    VIFElementClass dHVoltage = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpVoltage_H1_Port1_SNK);
                    VIFElementClass dHCur = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpCurrent_H1_Port1_SNK);
                    PowerSupplyType supplyType = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.SnkPDOSupplyType_Port1);
                    PowerProfile profile = m_ObjPD2Helper.UpdateSinkPDOProfile(dHVoltage.DecodedVal, dHCur.DecodedVal, true, supplyType, true, false, false, false, fRSReqdCurr.Value);
                    sinkProfiles.Add(profile);
                }
                m_ObjConfHelp.CapabilityResp_Src_PDO = sinkProfiles;

                // Only test conditions 2 and 3 start with a Request. The highest fixed PDO
                // position is looked up once and then reused from the cached field.
                if (CheckStep2Applicability(testCondIter))
                {
                    if (highestFixedPdo == 0)
                    {
                        GetHighestFixedPdoIndex();
                    }
                    FwMsgCfg requestCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // Encodes a Request for the cached highest fixed PDO position into the
                    // controller buffer. The message list then copies it with its own TxTimer of
                    // 500.
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Request, highestFixedPdo, 0.5, 0.5, false, false, true, false, Request_Cfg_Type.FixedPDO, true, false, false, false);
                    requestCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    requestCfg.TxTimer = 500;
                    msgGrp.msgList.Add(requestCfg);
                }

                // Odd test conditions (1 and 3) begin with external power connected, and even ones
                // (0 and 2) begin with it disconnected. The connector is set to this value first,
                // inverted after Get_Sink_Cap, and restored near the end of the group.
                bool isExtPowerConnected = testCondIter % 2 != 0;

                FwMsgCfg srcCapCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // Encodes the profile list built above as the tester's Source Capabilities into
                // the controller buffer.
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.CapabilityResp_Src_PDO, 5, 0.1, 5, 2, 5, 3);
                srcCapCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(srcCapCfg);

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(isExtPowerConnected);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Sets the CC line threshold that the tester uses to detect the FR Swap signal. It
                // must come before detection is switched on at the end of the group.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // FR Swap detection stays off while the capabilities are exchanged and the
                // external power is switched. It is turned back on only as the last step.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);

                // Unlike the control steps, this entry is a real PD message: the header is built
                // for Get_Sink_Cap instead of copying the controller buffer. Validation looks for
                // the UUT's Sink Capabilities reply to it in assertion #2.
                msgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgCfg.UpdateHeader(MsgType.GetSinkCap, 2, 0, false);
                msgGrp.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Inverts the starting external power state, which is the event that is expected
                // to make the UUT send the Fast Role Swap signal. TxTimer 2000 spaces this step
                // from the Get_Sink_Cap exchange.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!isExtPowerConnected);
                msgCfg.TxTimer = 2000;
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);

                // Adds two identical assertion timestamp markers, each with TxTimer 30000, after
                // the power switch.
                for (int i = 0; i < 2; i++)
                {
                    msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    msgCfg.TxTimer = 30000;
                    msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgGrp.msgList.Add(msgCfg);
                }

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Returns the external power connector to the state set at the start of the group,
                // so the next test condition starts from a known state.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(isExtPowerConnected);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);

                msgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(true);
                msgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after an exception, so the base configuration always gets a group
                // (possibly partial) and tester communication is always re-enabled.
                m_ObjConfHelp.MessageGroup_AfterPDC = msgGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            // Always reports success. Failures while building the group are only logged.
            return true;
        }

        /// <summary>
        /// Walks the VIF source PDOs in dictionary order and counts only entries that have a supply
        /// type. Each fixed entry stores its 1-based position, so the last fixed one wins. Example:
        /// Fixed, Fixed, Variable, Fixed gives positions 1, 2, 3 and 4, so highestFixedPdo = 4. An
        /// entry without a supply type is not counted. With no fixed entry the field stays 0.
        /// </summary>
        private void GetHighestFixedPdoIndex()
        {
            uint pdoIndex = 0;
            Dictionary<int, VIFComplexType> srcPdoList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSourcePDO();
            foreach (KeyValuePair<int, VIFComplexType> srcPdo in srcPdoList)
            {
                PowerSupplyType? supplyType = srcPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.PowerSupplyType_W175_Port1);
                if (supplyType.HasValue)
                {
                    if (supplyType == PowerSupplyType.Fixed)
                    {
                        highestFixedPdo = pdoIndex + 1;
                        pdoIndex = highestFixedPdo;
                    }
                    else
                    {
                        pdoIndex++;
                    }
                }
            }
        }

        #endregion Constructor/Precondition/Configure avoid

        #region Validation ++ avoid
        public override PDTestResult Validate()
        {

            // Parent result for the whole run. One child result is added per PD mode, or per test
            // condition, in ValidationChanges_FirmwareConfig.
            PDTestResult mainTestResult = new PDTestResult("Validate FR Swap Normal Conditions", "");
            try
            {
                // Raises the packet read wait and the maximum packet timeout to 400 before
                // base.Validate reads the capture. ValidationChanges_FirmwareConfig later raises
                // the timeout to 1000.
                m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                if (IsFWImple)
                {
                    // The DC test condition and the step-ID registration must run before
                    // base.Validate, so the base validation sees the executed condition and the
                    // registered steps.
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(powIntrAvail);
                    PreVal();
                }
                base.Validate();

                // When the PC/CP assertion check reports a problem, mainTestResult already carries
                // it and the FR Swap checks are not run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(mainTestResult))
                {
                    return mainTestResult;
                }

                // The per-condition FR Swap assertions are evaluated only on the
                // firmware-implemented path.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(mainTestResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return mainTestResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult mainTestResult)
        {
            try
            {
                m_ObjConfHelp.MaxPktWaitTimeOut = 1000;
                // The AMS list, the PD mode index list and the total CC-line message list are read
                // once. Every mode is then validated within its own start/stop index window of
                // these lists.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> ListPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> currentTestConditionMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int iStAMS = 0;
                int iSpAMS = 0;
                int iStMsgList = 0;
                int iSpMsgList = 0;
                for (int i = 0; i < ListPDModeIndex.Count; i++)
                {

                    specRev = ListPDModeIndex[i].Value.rev;
                    iStAMS = -1;
                    iSpAMS = -1;
                    // Fills the AMS window and the message window for mode i.
                    // CurrentIterationDetails bundles both windows with the lists, and the helpers
                    // work only inside that bundle.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, amsList);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgList, out iSpMsgList, currentTestConditionMsgList);

                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(currentTestConditionMsgList, iStMsgList, iSpMsgList, amsList, iStAMS, iSpAMS);
                    List<PDMessage> completeMsgList = objCurrentIterationDetail.msgList;

                    PDTestResult mainTestResultPerCondition = new PDTestResult(ListPDModeIndex[i].Value.TestConditionName, "");

                    // When both configured-assertion start indices are valid, the condition is
                    // validated through the AMS sequences. Otherwise the else branch searches
                    // individual PD messages and assertion markers in the message list.
                    if (ListPDModeIndex[i].Value.GlobalStInd_CfgAsserMsg > -1 && ListPDModeIndex[i].Value.After_PDC_GlobalStInd_CfgAsserMsg > -1)
                    {
                        #region Result Variables ++ avoid
                        // Assertion #1 is local, while #6 to #12 are fields that the helper
                        // methods fill. All of them are created fresh here for this condition.
                        PDTestResult assert_1 = new PDTestResult("Highest Fixed PDO number check", "TEST.PD.FRS.SRC3.1#1");

                        assert_6 = new PDTestResult("Tester checks UUT presents SinkTxOK check", "TEST.PD.FRS.SRC3.1#6");
                        assert_7 = new PDTestResult("Check to verify tester sends FR_Swap message at tFRSwapInit Max", "TEST.PD.FRS.SRC3.1#7");
                        assert_8 = new PDTestResult("Check that UUT sends a accept message within tRecieverResponse max", "TEST.PD.FRS.SRC3.1#8");
                        assert_9 = new PDTestResult("Check to verify UUT presents Rd", "TEST.PD.FRS.SRC3.1#9");
                        assert_10 = new PDTestResult("Check that UUT sends a PS_RDY message after presenting Rd", "TEST.PD.FRS.SRC3.1#10");
                        assert_11 = new PDTestResult("Test to verify Src Caps of Tester and Sink Caps of UUT matches", "TEST.PD.FRS.SRC3.1#11");
                        assert_12 = new PDTestResult("Check EPR Mode Capable", "TEST.PD.FRS.SRC3.1#12");

                        #endregion Result Variables --

                        // The highest fixed PDO check applies only to PD3 test conditions 4 and 5.
                        // Every other condition marks assertion #1 as Skipped.
                        if (ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition4 || ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition5)
                        {
                            AtomicMessageSequence src_capAMS = m_ObjPD2Helper.GetDesiredAMS(new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SourceCaps, SOP_TYPE.SOP, false, false), false, 0, AMSStatus.NotSpecified, true);
                            if (src_capAMS != null)
                            {
                                // In the Source Caps AMS, element 0 is taken as the Source
                                // Capabilities message and element 1 as the tester message whose
                                // first data object carries the requested position. An AMS with
                                // fewer than two elements throws here, and the method-wide catch
                                // then ends validation of the remaining conditions.
                                int obtIndex1 = src_capAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage source_capmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex1);
                                int obtIndexBIST_CM = src_capAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage bisMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndexBIST_CM);

                                int highest_fixed_pdo_index = 0;
                                if (source_capmsg != null && source_capmsg.PdoList.Count > 0)
                                {
                                    // Counts the leading PDOs whose supply type bits 31 to 30 are
                                    // 0 (fixed) and stops at the first non-fixed PDO. Example:
                                    // Fixed, Fixed, APDO, Fixed counts 2.
                                    for (int k = 0; k < source_capmsg.PdoList.Count; k++)
                                    {
                                        PDOElement pdotypepdo = source_capmsg.PdoList[k].GetPDOElement(PDOEnum.PowerSupplyTypeBit31To30, "");
                                        if (pdotypepdo.ParamValue == 0)
                                        {
                                            highest_fixed_pdo_index++;
                                        }
                                        else
                                        {
                                            break;
                                        }

                                    }
                                }

                                if (bisMsg != null)
                                {
                                    // Adds an ignore entry for the BIST data object rows and the
                                    // max current field to the helper's IgnoreList. The common
                                    // value validation then skips those fields on this exchange.
                                    List<PDOEnum> cmdRdoFields = new List<PDOEnum>();
                                    cmdRdoFields.Add(PDOEnum.BISTDataObj_Row1);
                                    cmdRdoFields.Add(PDOEnum.BISTDataObjMod_Row1);
                                    cmdRdoFields.Add(PDOEnum.MaxCurrentBit9To0);
                                    ComValIgnMod objComValignCfg = new ComValIgnMod(-1, false, CommonValTypeEn.PD_SPEC_REV, false, cmdRdoFields, true, AMSName.SinkCaps, MsgType.InformationResponse, VDM_CMD.Attention, VDM_CMD_Type.Reserved);
                                    m_ObjPD2Helper.IgnoreList.Add(objComValignCfg);

                                    // The value in the first data object of the tester message
                                    // must equal the count of leading fixed PDOs. Example: a count
                                    // of 2 with a field value of 2 passes. A mismatch is marked
                                    // Invalid, not Failed, because the tester sent the request.
                                    PDOElement highest_fixed_pdo_index_1 = bisMsg.PdoList[0].GetPDOElement(PDOEnum.BISTDataObj_Row1, "");
                                    if (highest_fixed_pdo_index_1.ParamValue == highest_fixed_pdo_index)
                                    {
                                        assert_1.UpdateTestDesc(String.Format("{0} requests for the highest fixed PDO {1}{2}.", OriginType.Tester.DeclaredName(), UsbPDHelper.PacketDesc, bisMsg.ActualGlobalIndex));
                                        assert_1.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        assert_1.UpdateTestDesc(String.Format("{0} failed to request for the highest fixed PDO", OriginType.Tester.DeclaredName()));
                                        assert_1.UpdateTestResult(TestResult.Invalid);
                                    }
                                }
                                else
                                {
                                    assert_1.UpdateTestDesc(String.Format("{0} Message not present in Power Negotiation AMS", MsgType.Request.DeclaredName()));
                                    assert_1.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_1.UpdateTestDesc("Power Negotiation AMS not found");
                                assert_1.UpdateTestResult(TestResult.Invalid);
                            }
                        }

                        else
                        {
                            assert_1.UpdateTestDesc("Not applicable for this test condition.");
                            assert_1.UpdateTestResult(TestResult.Skipped);
                        }



                        // Check ID 2 selects the Sink Capabilities AMS that follows the tester's
                        // Get_Sink_Cap. The out indices are not used afterwards.
                        int phyRevCheckID = 2;
                        int globalIndexrev = 0, msgListIndex = 0;

                        AtomicMessageSequence SnkCapAms = m_ObjPD2Helper.FindAMSForCheckID(mainTestResult, phyRevCheckID, objCurrentIterationDetail, out globalIndexrev, out msgListIndex, AMSName.SinkCaps);

                        #region Result Variables ++ avoid
                        PDTestResult assert_2 = new PDTestResult("Sink Capabilities message Check", "TEST.PD.FRS.SRC3.1#2");
                        #endregion Result Variables --

                        PDMessage objMsg = null;
                        bool checkCondOne = true;
                        if (SnkCapAms != null)
                        {
                            // Element 1 of the Sink Caps AMS must be a SinkCaps message from the
                            // UUT. Any other outcome fails assertion #2 and clears checkCondOne,
                            // which sends the flow to the branch that skips the FR Swap
                            // assertions.
                            int obtIndex1 = SnkCapAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            objMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex1);
                            if (objMsg != null && objMsg.msgType == MsgType.SinkCaps && objMsg.IsTesterMsg != true)
                            {
                                assert_2.UpdateTestDesc(String.Format("{0} message has been received from the {1}.", objMsg.msgType.DeclaredName(), OriginType.UUT.DeclaredName()));
                                assert_2.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                assert_2.UpdateTestDesc(String.Format("{0} fails to send {1} Message.", OriginType.UUT.DeclaredName(), MsgType.SinkCaps.DeclaredName()));
                                assert_2.UpdateTestResult(TestResult.Failed);
                                checkCondOne = false;
                            }

                        }
                        else
                        {
                            assert_2.UpdateTestDesc(String.Format("{0} AMS not found.", AMSName.GetSinkCaps.DeclaredName()));
                            assert_2.UpdateTestResult(TestResult.Failed);
                            checkCondOne = false;
                        }


                        //For the EPR test conditions, the DUT's EPR capability needs to be checked.
                        if (ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition12 || ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition13)
                        {
                            // For EPR conditions 12 and 13 the EPR capability result replaces
                            // checkCondOne, whatever the Sink Caps check decided. It also writes
                            // assertion #12.
                            checkCondOne = ValidateEPRTestConditions_Applicability(assert_12, iStAMS, iSpAMS, completeMsgList);
                        }

                        #region Result Variables ++ avoid
                        // Created after the Sink Caps and EPR checks so that both branches below
                        // write into fresh objects.
                        assert3 = new PDTestResult("FR Swap Signal Check", "TEST.PD.FRS.SRC3.1#3");
                        assert4 = new PDTestResult("Test to verify UUT does not draw more voltage", "TEST.PD.FRS.SRC3.1#4");
                        assert5 = new PDTestResult("Test to verify UUT does not draw more current", "TEST.PD.FRS.SRC3.1#5");
                        #endregion Result Variables --

                        if (checkCondOne)
                        {
                            // The field read through PDOEnum.Reserved from the first UUT Sink PDO
                            // decides the assertion #3 rule. At zero, both the presence and the
                            // absence of the UUT signal pass. Otherwise the signal must arrive
                            // within the 60-second window.
                            PDOElement fRSReqd2 = objMsg.PdoList[0].GetPDOElement(PDOEnum.Reserved, "");

                            PDMessage source_capmsg = null;
                            // Looks for a tester-sent PD3.2 data assertion marker between the end
                            // of the Sink Caps AMS and the end of the condition window. Without
                            // it, none of assertions #3 to #12 are touched in this branch.
                            if (SnkCapAms != null)
                                source_capmsg = completeMsgList.Find(x => x.msgType == MsgType.Assertion && x.msgTypeSec == MsgTypeSec.PD3_2DefinedMessage && x.m_MsgCategory == MsgCatagory.PD3_Data_DataMessage &&
                                    x.ActualGlobalIndex >= SnkCapAms.GlobalSpIndex && x.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList && x.IsTesterMsg);
                            if (source_capmsg != null)
                            {
                                // Searches the FR Swap signalling AMS from the Sink Caps AMS
                                // onwards. Its presence chooses between timing against the
                                // signalling messages and the fallback that scans the raw list.
                                AtomicMessageSequence EprCap_Exit_MsgList = m_ObjPD2Helper.GetDesiredAMS(new GetDesiredAMS_Param(SnkCapAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.FR_SwapSignalling, SOP_TYPE.SOP, false, false), true, 0);

                                if (EprCap_Exit_MsgList != null)
                                {
                                    // Two lookups after the Sink Caps message: the call with both
                                    // flags false gives the UUT signal stored in
                                    // frSwapReceivedSignal, and the call with the first flag true
                                    // gives the message used for the disconnection check and as
                                    // the timing reference.
                                    frSwapReceivedSignal = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurrentIterationDetail.msgList, false, false, objMsg.ActualGlobalIndex);
                                    PDMessage FRswap_receive_signalling = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurrentIterationDetail.msgList, true, false, objMsg.ActualGlobalIndex);

                                    if (FRswap_receive_signalling != null)
                                    {
                                        assert3.UpdateTestDesc(String.Format("{0} initiates appropriate power disconnection switch.", OriginType.Tester.DeclaredName()));
                                        assert3.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        assert3.UpdateTestDesc(String.Format("{0} does not initiate appropriate power disconnection switch.", OriginType.Tester.DeclaredName()));
                                        assert3.UpdateTestResult(TestResult.Failed);
                                    }


                                    // Overwrites the disconnection result just set. With a zero
                                    // field it passes in both cases. Otherwise the gap between the
                                    // UUT signal start and the reference message stop must be
                                    // under 60. Example: reference stop 12.30 and signal start
                                    // 12.35 give 0.05, which passes.
                                    if (fRSReqd2.ParamValue == 0)
                                    {
                                        if (frSwapReceivedSignal == null)
                                        {
                                            assert3.UpdateTestDesc(String.Format("{0} USB Type-C Current field is {1}b and no Fast Role Swap signal is received.", PDOEnum.Reserved.DeclaredName(), fRSReqd2.ParamValue));
                                            assert3.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            assert3.UpdateTestDesc(String.Format("{0} USB Type-C Current field is {1}b and Fast Role Swap signal is received.", PDOEnum.Reserved.DeclaredName(), fRSReqd2.ParamValue));
                                            assert3.UpdateTestResult(TestResult.Passed);
                                        }
                                    }
                                    else
                                    {
                                        double frSwapSignalTime_diff = Math.Abs(frSwapReceivedSignal.dStartTime - FRswap_receive_signalling.dStopTime);
                                        if (frSwapSignalTime_diff < 60)
                                        {
                                            assert3.UpdateTestDesc(String.Format("FR Swap signal received within 60seconds, obtained time :{0:#0.######}s .", frSwapSignalTime_diff));
                                            assert3.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            assert3.UpdateTestDesc(String.Format("FR Swap signal not received within 60seconds, obtained time :{0:#0.######}s ..", frSwapSignalTime_diff));
                                            assert3.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                }
                                else
                                {
                                    // Fallback without the signalling AMS: the last non-tester PD3
                                    // new control message before the condition stop stands in as
                                    // the signal. A gap under 60 from the assertion marker still
                                    // gives Invalid, because the AMS was missing, while a longer
                                    // gap fails.
                                    frSwapReceivedSignal = completeMsgList.FindLast(x => x.msgTypeSec == MsgTypeSec.PD3_newControlMessages && x.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList && x.IsTesterMsg != true);
                                    if (frSwapReceivedSignal != null)
                                    {
                                        double frSwapSignalTime_diff = Math.Abs(frSwapReceivedSignal.dStartTime - source_capmsg.dStartTime);
                                        if (frSwapSignalTime_diff < 60)
                                        {
                                            assert3.UpdateTestDesc(String.Format("{0} AMS not found", AMSName.FR_SwapSignalling.DeclaredName()));
                                            assert3.UpdateTestResult(TestResult.Invalid);
                                        }
                                        else
                                        {
                                            assert3.UpdateTestDesc(String.Format("{0} signal is not received within 60seconds.", MsgType.FR_Swap.DeclaredName()));
                                            assert3.UpdateTestResult(TestResult.Failed);
                                        }
                                    }

                                    else
                                    {
                                        // No signal at all passes only when the field read through
                                        // PDOEnum.Reserved is zero, and fails otherwise.
                                        assert3.UpdateTestDesc(String.Format("{0} USB Type-C Current field is {1}b and no Fast Role Swap signal is received.", PDOEnum.Reserved.DeclaredName(), fRSReqd2.ParamValue));
                                        if (fRSReqd2.ParamValue == 0)
                                        {
                                            assert3.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            assert3.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                }

                                // The VBUS checks and the PD step checks need both the UUT signal
                                // and the signalling AMS, since they time everything from
                                // frSwapReceivedSignal and read the AMS elements.
                                if (frSwapReceivedSignal != null)
                                {
                                    if (EprCap_Exit_MsgList != null)
                                    {
                                        ValidateVBUSElectricalSteps(assert4, assert5);
                                        ValidatePdStepsUsingAMS(objCurrentIterationDetail, EprCap_Exit_MsgList);
                                    }
                                    else
                                    {
                                        assert3.UpdateTestDesc(String.Format("{0} AMS not found.", AMSName.FR_SwapSignalling.DeclaredName()));
                                        assert3.UpdateTestResult(TestResult.Invalid);
                                    }
                                }
                                else
                                {
                                    // Without a UUT signal, assertions #4 to #12 are marked
                                    // Skipped, because every one of them is timed from that
                                    // signal.
                                    assert4.UpdateTestDesc("FR Swap signal not received from the UUT");
                                    assert4.UpdateTestResult(TestResult.Skipped);
                                    assert5.UpdateTestResult(TestResult.Skipped);
                                    assert5.UpdateTestResult(TestResult.Skipped);
                                    assert_6.UpdateTestResult(TestResult.Skipped);
                                    assert_7.UpdateTestResult(TestResult.Skipped);
                                    assert_8.UpdateTestResult(TestResult.Skipped);
                                    assert_9.UpdateTestResult(TestResult.Skipped);
                                    assert_10.UpdateTestResult(TestResult.Skipped);
                                    assert_11.UpdateTestResult(TestResult.Skipped);
                                    assert_12.UpdateTestResult(TestResult.Skipped);
                                }
                            }
                        }
                        else
                        {
                            // When the Sink Caps or EPR check failed, #4 to #11 are skipped.
                            // Assertion #12 keeps whatever ValidateEPRTestConditions_Applicability
                            // wrote, or its initial state.
                            assert4.UpdateTestDesc("FR Swap signal not received from the UUT");
                            assert4.UpdateTestResult(TestResult.Skipped);
                            assert5.UpdateTestResult(TestResult.Skipped);
                            assert5.UpdateTestResult(TestResult.Skipped);
                            assert_6.UpdateTestResult(TestResult.Skipped);
                            assert_7.UpdateTestResult(TestResult.Skipped);
                            assert_8.UpdateTestResult(TestResult.Skipped);
                            assert_9.UpdateTestResult(TestResult.Skipped);
                            assert_10.UpdateTestResult(TestResult.Skipped);
                            assert_11.UpdateTestResult(TestResult.Skipped);
                        }


                        // All twelve assertions are attached to this condition's result in
                        // numbered order, and that result is then attached to the overall result.
                        mainTestResultPerCondition.AddTest(assert_1);
                        mainTestResultPerCondition.AddTest(assert_2);
                        mainTestResultPerCondition.AddTest(assert3);
                        mainTestResultPerCondition.AddTest(assert4);
                        mainTestResultPerCondition.AddTest(assert5);
                        mainTestResultPerCondition.AddTest(assert_6);
                        mainTestResultPerCondition.AddTest(assert_7);
                        mainTestResultPerCondition.AddTest(assert_8);
                        mainTestResultPerCondition.AddTest(assert_9);
                        mainTestResultPerCondition.AddTest(assert_10);
                        mainTestResultPerCondition.AddTest(assert_11);
                        mainTestResultPerCondition.AddTest(assert_12);
                        mainTestResult.AddTest(mainTestResultPerCondition);
                    }
                    else
                    {
                        #region Result Variables ++ avoid
                        PDTestResult assert_1 = new PDTestResult("Highest Fixed PDO number check", "TEST.PD.FRS.SRC3.1#1");
                        PDTestResult assert_2 = new PDTestResult("Sink Capabilities message Check", "TEST.PD.FRS.SRC3.1#2");
                        assert_6 = new PDTestResult("Tester checks UUT presents SinkTxOK check", "TEST.PD.FRS.SRC3.1#6");
                        assert_7 = new PDTestResult("Check to verify tester sends FR_Swap message at tFRSwapInit Max", "TEST.PD.FRS.SRC3.1#7");
                        assert_8 = new PDTestResult("Check that UUT sends a accept message within tRecieverResponse max", "TEST.PD.FRS.SRC3.1#8");
                        assert_9 = new PDTestResult("Check to verify UUT presents Rd", "TEST.PD.FRS.SRC3.1#9");
                        assert_10 = new PDTestResult("Check that UUT sends a PS_RDY message after presenting Rd", "TEST.PD.FRS.SRC3.1#10");
                        assert_11 = new PDTestResult("Test to verify Src Caps of Tester and Sink Caps of UUT matches", "TEST.PD.FRS.SRC3.1#11");
                        assert_12 = new PDTestResult("Check EPR Mode Capable", "TEST.PD.FRS.SRC3.1#12");
                        #endregion Result Variables --

                        if (ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition4 || ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition5)
                        {
                            // Non-AMS path for conditions 4 and 5: the condition counts as
                            // executed only if the message list holds enough PD3 data-message
                            // assertion markers. Two are needed when power interruption can be
                            // available for more than 10 ms or 100 ms, and four otherwise.
                            // Example: a list with three such markers fails when four are needed.
                            int minExpNumberOfPdoReq = (powIntrAvail == PowerInterruptionAvailable.CanBeAvailableMoreThan100ms || powIntrAvail == PowerInterruptionAvailable.CanBeAvailableMoreThan10ms) ? 2 : 4;
                            int noOfReqMsgInMsgLst = objCurrentIterationDetail.msgList.Count(x => x.msgType == MsgType.Assertion && x.msgTypeSec == MsgTypeSec.PD3_DataMessage);
                            if (noOfReqMsgInMsgLst < minExpNumberOfPdoReq)
                            {
                                mainTestResultPerCondition.UpdateTestDesc(String.Format("{0} is not executed. Kindly check trace and confirm the failure", ListPDModeIndex[i].Value.TestCondition.DeclaredName()));
                                mainTestResultPerCondition.UpdateTestResult(TestResult.Failed);
                            }
                            // The condition result goes in without per-assertion children, and
                            // break ends the loop over PD modes, so no later mode is validated in
                            // this call.
                            mainTestResult.AddTest(mainTestResultPerCondition);
                            break;
                        }
                        else
                        {
                            assert_1.UpdateTestDesc("Not applicable for this test condition.");
                            assert_1.UpdateTestResult(TestResult.Skipped);
                        }

                        int checkID = 2;
                        bool checkCondOne = false;
                        PDMessage SourceCapMessage = null;
                        // Uses the Sink Caps data-message assertion marker with msgID 2 as the
                        // anchor. If it is missing, the whole run is marked Invalid and
                        // checkCondOne stays false, so every assertion is skipped.
                        PDMessage objMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Assertion && x.msgTypeSec == (MsgTypeSec)PDType_DataMessageType.PD3_DataMsg_SinkCaps && x.msgID == checkID);
                        if (objMsg != null)
                        {
                            ValidateMsgSeq sourceValidateMsgSeq = new ValidateMsgSeq(MsgType.GetSinkCap, true, 0, SOP_TYPE.SOP, objMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                            // First finds the tester's Get_Sink_Cap from the marker index, then
                            // looks for the response starting one packet later. Only a SinkCaps
                            // reply passes assertion #2 and enables the FR Swap checks.
                            PDMessage objMsgStart = m_ObjPD2Helper.GetPDMessage(objCurrentIterationDetail.msgList, sourceValidateMsgSeq, sourceValidateMsgSeq.soptype, null, sourceValidateMsgSeq.iPktIndex);
                            if (objMsgStart != null)
                            {
                                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.GetSinkCap, true, 0, SOP_TYPE.SOP, objMsgStart.ActualGlobalIndex + 1, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                                int objMsgGlobalIndex = -1;
                                SourceCapMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, validateMsgSeq.iPktIndex, validateMsgSeq, out objMsgGlobalIndex, true, true, false);
                                if (SourceCapMessage != null && SourceCapMessage.msgType == MsgType.SinkCaps)
                                {
                                    assert_2.UpdateTestDesc(String.Format("{0} respond {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.SinkCaps.DeclaredName()));
                                    assert_2.UpdateTestResult(TestResult.Passed);
                                    checkCondOne = true;
                                }
                                else
                                {
                                    assert_2.UpdateTestDesc(String.Format("{0} failed to send {1} PD Message", OriginType.UUT.DeclaredName(), MsgType.SinkCaps.DeclaredName()));
                                    assert_2.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_2.UpdateTestDesc(String.Format("{0} failed to initiate {1} PD Message", OriginType.Tester.DeclaredName(), MsgType.GetSinkCap.DeclaredName()));
                                assert_2.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            mainTestResult.UpdateTestResult(TestResult.Invalid);
                            mainTestResult.UpdateTestDesc(String.Format("Check the {0} {1} assertion in the protocol trace", ((MsgTypeSec)PDType_DataMessageType.PD3_DataMsg_SinkCaps).DeclaredName(), checkID));
                        }

                        //For the EPR test conditions, the DUT's EPR capability needs to be checked.
                        if (ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition12 || ListPDModeIndex[i].Value.TestCondition == PDM_TestConditions.PD3_TestCondition13)
                        {
                            // For EPR conditions 12 and 13 the EPR capability result replaces
                            // checkCondOne, as in the AMS branch.
                            checkCondOne = ValidateEPRTestConditions_Applicability(assert_12, iStAMS, iSpAMS, completeMsgList);
                        }

                        #region Result Variables ++ avoid
                        assert3 = new PDTestResult("FR Swap Signal Check", "TEST.PD.FRS.SRC3.1#3");
                        assert4 = new PDTestResult("Test to verify UUT does not draw more voltage", "TEST.PD.FRS.SRC3.1#4");
                        assert5 = new PDTestResult("Test to verify UUT does not draw more current", "TEST.PD.FRS.SRC3.1#5");
                        #endregion Result Variables --

                        if (checkCondOne)
                        {
                            // The field read through PDOEnum.Reserved comes from the first PDO of
                            // the UUT's Sink Caps reply found above.
                            PDOElement fRSReqd2 = SourceCapMessage.PdoList[0].GetPDOElement(PDOEnum.Reserved, "");
                            // The call with both flags true gives the tester-side message, and the
                            // call with both false gives the UUT signal. The assertion #3 timing
                            // is taken as the gap between the UUT signal start and that message's
                            // stop.
                            PDMessage frswapSignal = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurrentIterationDetail.msgList, true, true, objMsg.ActualGlobalIndex);
                            if (frswapSignal != null)
                            {
                                frSwapReceivedSignal = m_ObjPD2Helper.objHelper.GetFRswap_timingMessage(objCurrentIterationDetail.msgList, false, false, objMsg.ActualGlobalIndex);
                                if (frSwapReceivedSignal != null)
                                {
                                    // In this branch a non-zero field needs the UUT signal within
                                    // 60. A zero field with a signal present fails, and its
                                    // description reports the field value.
                                    if (fRSReqd2.ParamValue != 0)
                                    {
                                        double frSwapSignalTime_diff = Math.Abs(frSwapReceivedSignal.dStartTime - frswapSignal.dStopTime);
                                        if (frSwapSignalTime_diff < 60)
                                        {
                                            assert3.UpdateTestDesc(String.Format("FR Swap signal received within 60seconds, obtained time :{0:#0.######}s .", frSwapSignalTime_diff));
                                            assert3.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            assert3.UpdateTestDesc(String.Format("FR Swap signal not received within 60seconds, obtained time :{0:#0.######}s ..", frSwapSignalTime_diff));
                                            assert3.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                    else
                                    {
                                        assert3.UpdateTestResult(TestResult.Failed);
                                        assert3.UpdateTestDesc(String.Format("Fast Role Swap USB Type-C Current field VIF field is {0}", fRSReqd2.DecValue));
                                    }

                                    // The tester's FR_Swap message after the Sink Caps marker
                                    // starts the PD step checks. Without it assertion #3 becomes
                                    // Invalid, and #4 to #11 keep their initial results.
                                    ValidateMsgSeq frSwapValAmsSeq = new ValidateMsgSeq(MsgType.FR_Swap, true, 0, SOP_TYPE.SOP, objMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                                    PDMessage frSwapRespMsg = m_ObjPD2Helper.GetPDMessage(objCurrentIterationDetail.msgList, frSwapValAmsSeq, frSwapValAmsSeq.soptype, null, frSwapValAmsSeq.iPktIndex);
                                    if (frSwapRespMsg != null && frSwapRespMsg.msgType == MsgType.FR_Swap)
                                    {
                                        ValidateVBUSElectricalSteps(assert4, assert5);
                                        ValidatePdStepsUsingPDMsgs(objCurrentIterationDetail, frSwapRespMsg);
                                    }
                                    else
                                    {
                                        assert3.UpdateTestDesc(String.Format("{0} failed to initiate {1}", OriginType.Tester.DeclaredName(), MsgType.FR_Swap.DeclaredName()));
                                        assert3.UpdateTestResult(TestResult.Invalid);
                                    }
                                }
                                else
                                {
                                    // No UUT signal: assertion #3 passes only for a zero field,
                                    // and #4 to #11 are skipped because their timing depends on
                                    // the signal.
                                    if (fRSReqd2.ParamValue != 0)
                                    {
                                        assert3.UpdateTestDesc(String.Format("{0} failed to initiate FRSwap signal", OriginType.UUT.DeclaredName()));
                                        assert3.UpdateTestResult(TestResult.Failed);
                                    }
                                    else
                                    {
                                        assert3.UpdateTestDesc(String.Format("Fast Role Swap USB Type-C Current field VIF field is {0}", fRSReqd2.DecValue));
                                        assert3.UpdateTestResult(TestResult.Passed);
                                    }
                                    assert4.UpdateTestDesc("FR Swap signal not received from the UUT");
                                    assert4.UpdateTestResult(TestResult.Skipped);
                                    assert5.UpdateTestResult(TestResult.Skipped);
                                    assert5.UpdateTestResult(TestResult.Skipped);
                                    assert_6.UpdateTestResult(TestResult.Skipped);
                                    assert_7.UpdateTestResult(TestResult.Skipped);
                                    assert_8.UpdateTestResult(TestResult.Skipped);
                                    assert_9.UpdateTestResult(TestResult.Skipped);
                                    assert_10.UpdateTestResult(TestResult.Skipped);
                                    assert_11.UpdateTestResult(TestResult.Skipped);
                                }
                            }
                            else
                            {
                                // The tester-side message is missing, so the test setup is blamed
                                // and #3 is Invalid.
                                assert3.UpdateTestDesc(String.Format("{0} failed to disconnect the power.", OriginType.Tester.DeclaredName()));
                                assert3.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            // A failed Sink Caps or EPR check skips every assertion, including
                            // #12, which overwrites the EPR result written earlier.
                            assert_1.UpdateTestResult(TestResult.Skipped);
                            assert_2.UpdateTestResult(TestResult.Skipped);
                            assert3.UpdateTestResult(TestResult.Skipped);
                            assert4.UpdateTestResult(TestResult.Skipped);
                            assert5.UpdateTestResult(TestResult.Skipped);
                            assert_6.UpdateTestResult(TestResult.Skipped);
                            assert_7.UpdateTestResult(TestResult.Skipped);
                            assert_8.UpdateTestResult(TestResult.Skipped);
                            assert_9.UpdateTestResult(TestResult.Skipped);
                            assert_10.UpdateTestResult(TestResult.Skipped);
                            assert_11.UpdateTestResult(TestResult.Skipped);
                            assert_12.UpdateTestResult(TestResult.Skipped);
                        }

                        mainTestResultPerCondition.AddTest(assert_1);
                        mainTestResultPerCondition.AddTest(assert_2);
                        mainTestResultPerCondition.AddTest(assert3);
                        mainTestResultPerCondition.AddTest(assert4);
                        mainTestResultPerCondition.AddTest(assert5);
                        mainTestResultPerCondition.AddTest(assert_6);
                        mainTestResultPerCondition.AddTest(assert_7);
                        mainTestResultPerCondition.AddTest(assert_8);
                        mainTestResultPerCondition.AddTest(assert_9);
                        mainTestResultPerCondition.AddTest(assert_10);
                        mainTestResultPerCondition.AddTest(assert_11);
                        mainTestResultPerCondition.AddTest(assert_12);
                        mainTestResult.AddTest(mainTestResultPerCondition);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Registers step ID "2" for every PD mode key in the step metadata. Validate calls this on
        /// the firmware path before base.Validate.
        /// </summary>
        public void PreVal()
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> ListPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < ListPDModeIndex.Count; i++)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(ListPDModeIndex[i].Key, new PDMStepID("2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// AMS-based PD step checks for assertions #6 to #11. They expect the FR Swap AMS elements
        /// in this order: [0] tester FR_Swap, [1] UUT Accept, [2] UUT PS_RDY, [3] tester PS_RDY.
        /// Each later check needs the earlier element count. frSwapReceivedSignal must already be
        /// set.
        /// </summary>
        public void ValidatePdStepsUsingAMS(CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence FRSwapAms)
        {
            try
            {
                int CondStartInd = objCurentIterationDetail.iStMsgList; int CondStpInd = objCurentIterationDetail.iSpMsgList;
                int iStAMS = objCurentIterationDetail.iStAmsList; int iSPAMS = objCurentIterationDetail.iSPAmsList;

                //Validate sink TX ok
                PDMessage SinkTx_OkMsg = objCurentIterationDetail.msgList.Find(x => (x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkTxOK && x.msgType == MsgType.RpSinkTxOK || x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkStdby && x.msgType == MsgType.RpSinkStandby) &&
                                                                                 (x.ActualGlobalIndex > CondStartInd && x.ActualGlobalIndex < frSwapReceivedSignal.ActualGlobalIndex) && x.IsTesterMsg != true);
                if (SinkTx_OkMsg == null)
                {
                    SinkTx_OkMsg = objCurentIterationDetail.msgList.Find(x => (x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkTxOK && x.msgType == MsgType.RpSinkTxOK || x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkStdby && x.msgType == MsgType.RpSinkStandby) &&
                                                                                 (x.ActualGlobalIndex > frSwapReceivedSignal.ActualGlobalIndex && x.ActualGlobalIndex < CondStpInd) && x.IsTesterMsg != true);
                }
                if (SinkTx_OkMsg != null)
                {
                    // Passes when SinkTxOK starts within 1 ms of the signal stop, or when it came
                    // before the signal at all. Example: signal stop 5.0000 s and SinkTxOK start
                    // 5.0008 s give 0.0008, which passes.
                    if (Math.Abs(SinkTx_OkMsg.dStartTime - frSwapReceivedSignal.dStopTime) <= 0.001)
                    {
                        assert_6.UpdateTestDesc(String.Format("{0} presents SinkTxOK within 1ms.", OriginType.UUT.DeclaredName()));
                        assert_6.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        if (SinkTx_OkMsg.ActualGlobalIndex < frSwapReceivedSignal.ActualGlobalIndex)
                        {
                            assert_6.UpdateTestDesc(String.Format("{0} Rp level in SinkTxOK(3A)", OriginType.UUT.DeclaredName()));
                            assert_6.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            assert_6.UpdateTestDesc(String.Format("{0} does not presents SinkTxOK within 1ms.", OriginType.UUT.DeclaredName()));
                            assert_6.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
                else
                {
                    assert_6.UpdateTestDesc("RP Assertion message is not detected.");
                    assert_6.UpdateTestResult(TestResult.Failed);
                }



                //Validate Tester FR swap msg frm AMS
                int obtIndex1 = FRSwapAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage EPR_msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex1);

                if (EPR_msg != null)
                {
                    double diffBwFrSwpMsgStartTime = Math.Abs(EPR_msg.dStartTime - frSwapReceivedSignal.dStopTime);
                    if (diffBwFrSwpMsgStartTime <= .015)
                    {
                        assert_7.UpdateTestDesc(String.Format("FR Swap message from the tester is detected within 15ms , obtained time :{0:#0.######}ms.", diffBwFrSwpMsgStartTime * 1000));
                        assert_7.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        assert_7.UpdateTestDesc(String.Format("FR Swap message from the tester is not detected within 15ms , obtained time :{0:#0.######}ms.", diffBwFrSwpMsgStartTime * 1000));
                        assert_7.UpdateTestResult(TestResult.Invalid);
                    }
                }
                else
                {
                    assert_7.UpdateTestDesc("FR Swap message from the tester is not detected.");
                    assert_7.UpdateTestResult(TestResult.Invalid);
                }

                // Element 1 is taken as the UUT Accept. The gap is converted to milliseconds for
                // the tReceiverResponse_Max comparison, and the Accept header's port power role
                // must be 1 (source) after the swap. Fewer than two elements fail #8 to #11 in the
                // final else branch.
                if (FRSwapAms.ExpAMS.AmsElement.Count >= 2)
                {
                    int obtIndex2 = FRSwapAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage frsAcceptMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex2);
                    if (frsAcceptMsg != null)
                    {
                        double diffBwFrsAcceptAndFrSwpMsgStartTime = Math.Abs(frsAcceptMsg.dStartTime - EPR_msg.dStopTime);
                        if ((diffBwFrsAcceptAndFrSwpMsgStartTime * 1000) < PDSpecLimits.tReceiverResponse_Max)
                        {
                            PDOData headerDetails = UsbPDHelper.GetHeaderDetails(frsAcceptMsg.Header, frsAcceptMsg.sopType, frsAcceptMsg.msgType);
                            // first header value is power role .. 1 is src and 0 is sink
                            PDOElement dutRevision = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(headerDetails, PDOEnum.PortPowerRole, out dutRevision);
                            if (dutRevision != null)
                            {
                                if (dutRevision.DecValue == 1)
                                {
                                    assert_8.UpdateTestDesc(String.Format("{0} sends {1} message within 15ms and the Port power field in the Accept message is set to 1b(Source).", OriginType.UUT.DeclaredName(), MsgType.Accept.DeclaredName()));
                                    assert_8.UpdateTestResult(TestResult.Passed);

                                }
                                else
                                {
                                    assert_8.UpdateTestDesc("Port power field in the Accept message is not set to 1b(Source), obtained val :" + dutRevision.DecValue + ".");
                                    assert_8.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_8.UpdateTestDesc("Port power field is not detected in the accept message.");
                                assert_8.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            assert_8.UpdateTestDesc(String.Format("{0} does not send accept message within the expected time 15ms, obtained time :{1:#0.######}ms .", OriginType.UUT.DeclaredName(), diffBwFrsAcceptAndFrSwpMsgStartTime * 1000));
                            assert_8.UpdateTestResult(TestResult.Failed);
                        }

                        // With element 3 (tester PS_RDY) present, Rd is accepted as a UUT SNK_RDY
                        // marker between the Accept and that PS_RDY. Otherwise a Type Rp/Rd
                        // assertion after the Accept is searched.
                        if (FRSwapAms.ExpAMS.AmsElement.Count >= 4)
                        {
                            int obtIndex4 = FRSwapAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                            PDMessage testerPsRdymsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex4);
                            if (testerPsRdymsg != null)
                            {
                                PDMessage objMsgStart = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SNK_RDY && x.ActualGlobalIndex > frsAcceptMsg.ActualGlobalIndex && x.ActualGlobalIndex < testerPsRdymsg.ActualGlobalIndex && x.IsTesterMsg != true);
                                if (objMsgStart == null)
                                {
                                    objMsgStart = m_ObjPD2Helper.GetAssertionMessage(frsAcceptMsg.ActualGlobalIndex, MsgType.RpPresentRd, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages, MsgTypeSec.PD3_CtrlMsg_TypeRp, MsgTypeSec.PD3_CtrlMsg_TypeRd, -1, -1);
                                }

                                if (objMsgStart != null)
                                {
                                    assert_9.UpdateTestDesc(String.Format("{0} presents Rd {1} {2}.", OriginType.UUT.DeclaredName(), UsbPDHelper.PacketDesc, objMsgStart.ActualGlobalIndex));
                                    assert_9.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    assert_9.UpdateTestDesc(String.Format("{0} does not present Rd..", OriginType.UUT.DeclaredName()));
                                    assert_9.UpdateTestResult(TestResult.Failed);
                                }

                                //First validate the start time difference condition and then get the PDO value of the expected header PS_RDY msg
                                if (FRSwapAms.ExpAMS.AmsElement.Count >= 3)
                                {
                                    int obtIndex3 = FRSwapAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                    PDMessage cmdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex3);
                                    if (cmdMsg != null)
                                    {
                                        if (Math.Abs(cmdMsg.dStartTime - frsAcceptMsg.dStopTime) < .015)
                                        {
                                            PDOData src_headerDetails = UsbPDHelper.GetHeaderDetails(cmdMsg.Header, cmdMsg.sopType, cmdMsg.msgType);
                                            //first header value is power role .. 1 is src and 0 is sink as per the PD spec
                                            PDOElement cmdRDOobjPowerRole = new PDOElement();
                                            UsbPDHelper.TryGetHeaderMsgElement(src_headerDetails, PDOEnum.PortPowerRole, out cmdRDOobjPowerRole);
                                            if (cmdRDOobjPowerRole != null)
                                            {
                                                if (cmdRDOobjPowerRole.DecValue == 0)
                                                {
                                                    assert_10.UpdateTestDesc("Port power role of the PS_RDY message from the UUT is set to 0b(sink).");
                                                    assert_10.UpdateTestResult(TestResult.Passed);
                                                }
                                                else
                                                {
                                                    assert_10.UpdateTestDesc("Port power role of the PS_RDY message from the UUT not is set to 0b(sink), obtained value :" + cmdRDOobjPowerRole.DecValue + ".");
                                                    assert_10.UpdateTestResult(TestResult.Failed);
                                                }
                                            }
                                            else
                                            {
                                                assert_10.UpdateTestDesc(String.Format("{0} message from the {1} does not contain Port power role info.", MsgType.PS_RDY.DeclaredName(), OriginType.UUT.DeclaredName()));
                                                assert_10.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            assert_10.UpdateTestDesc(String.Format("{0} does not send {1} message within the expected time: {2}s at protocol index {3}.", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), 0.015, cmdMsg.ActualGlobalIndex));
                                            assert_10.UpdateTestResult(TestResult.Failed);
                                        }

                                        // Takes the tester's Source Caps in this condition's AMS
                                        // window and compares only its first PDO. When that PDO is
                                        // fixed, its voltage and max current must equal the first
                                        // VIF Sink PDO's highest new operating voltage and
                                        // current. Example: a 5 V, 3 A PDO against VIF 5 V, 3 A
                                        // passes. A non-fixed first PDO leaves #11 unchanged.
                                        AtomicMessageSequence src_capAMS = m_ObjPD2Helper.GetDesiredAMS(new GetDesiredAMS_Param(iStAMS, iSPAMS, AMSName.SourceCaps, SOP_TYPE.SOP, false, true), true, 0, AMSStatus.NotSpecified, true);
                                        if (src_capAMS != null)
                                        {
                                            int obtIndex5 = src_capAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            PDMessage source_capmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtIndex5);
                                            if (source_capmsg != null)
                                            {

                                                //validate PD capability of SRC against sink Cap of DUT.
                                                List<PDOData> PDOList = source_capmsg.PdoList;
                                                foreach (PDOData PDO in PDOList)
                                                {
                                                    PDOElement mpower_ss_power = PDO.GetPDOElement(PDOEnum.PowerSupplyTypeBit31To30, "");
                                                    if (mpower_ss_power.ParamValue == 0)//check for fixed src
                                                    {
                                                        PDOElement cmdRDOobj = PDO.GetPDOElement(PDOEnum.VoltageBIt19To10, "");
                                                        PDOElement cmdRDOIvoltageobj = null;
                                                        cmdRDOIvoltageobj = PDO.GetPDOElement(PDOEnum.MaxCurrentBit9To0, "");

                                                        Dictionary<int, VIFComplexType> snkVifList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();
                                                        foreach (KeyValuePair<int, VIFComplexType> snkVif in snkVifList)
                                                        {
                                                            VIFComplexType objSnkVIF = snkVif.Value;
                                                            VIFElementClass dHVoltage = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpVoltage_H1_Port1_SNK);
                                                            VIFElementClass dHCur = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpCurrent_H1_Port1_SNK);

                                                            if (dHVoltage.DecodedVal == cmdRDOobj.DecValue && dHCur.DecodedVal == cmdRDOIvoltageobj.DecValue)
                                                            {
                                                                assert_11.UpdateTestDesc(String.Format("{0} Source Capabilities matches the DUT's Sink Capabilities requirements.", OriginType.Tester.DeclaredName()));
                                                                assert_11.UpdateTestResult(TestResult.Passed);
                                                            }
                                                            else
                                                            {
                                                                assert_11.UpdateTestDesc(String.Format("{0} Source Capabilities does not match the DUT's Sink Capabilities requirements at protocol index {1}.", OriginType.Tester.DeclaredName(), source_capmsg.ActualGlobalIndex));
                                                                assert_11.UpdateTestResult(TestResult.Invalid);
                                                            }
                                                            break;
                                                        }
                                                    }
                                                    break;//only first one PDO need to check
                                                }
                                            }
                                            else
                                            {
                                                assert_11.UpdateTestResult(TestResult.Failed);
                                            }
                                        }
                                        else
                                        {
                                            assert_11.UpdateTestResult(TestResult.Failed);
                                        }

                                    }
                                    else
                                    {
                                        assert_11.UpdateTestDesc(String.Format("{0} failed to initiate {1} message", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                                        assert_11.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    assert_11.UpdateTestDesc(String.Format("{0} failed to initiate {1} message", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                                    assert_11.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_10.UpdateTestDesc(String.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                                assert_10.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            assert_10.UpdateTestDesc(String.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                            assert_10.UpdateTestResult(TestResult.Invalid);
                        }

                    }
                }
                else
                {
                    assert_8.UpdateTestDesc(String.Format("{0} failed to respond to Tester initiated {1}", OriginType.UUT.DeclaredName(), MsgType.FR_Swap.DeclaredName()));
                    assert_8.UpdateTestResult(TestResult.Failed);
                    assert_9.UpdateTestResult(TestResult.Failed);
                    assert_10.UpdateTestResult(TestResult.Failed);
                    assert_11.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Message-list version of the PD step checks, used when there are no configured AMS
        /// indices. Each message is found by searching forward from the tester FR_Swap instead of
        /// by AMS element position, and frSwapReceivedSignal must already be set.
        /// </summary>
        public void ValidatePdStepsUsingPDMsgs(CurrentIterationDetails objCurentIterationDetail, PDMessage frSwapPdMsg)
        {
            try
            {
                //Validate sink TX ok
                PDMessage SinkTx_OkMsg = objCurentIterationDetail.msgList.Find(x => (x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkTxOK && x.msgType == MsgType.RpSinkTxOK || x.msgTypeSec == MsgTypeSec.PD3_CtrlMsg_Rp_SinkStdby && x.msgType == MsgType.RpSinkStandby) &&
                                                                                 (x.ActualGlobalIndex > frSwapReceivedSignal.ActualGlobalIndex && x.ActualGlobalIndex < frSwapPdMsg.ActualGlobalIndex) && x.IsTesterMsg != true);
                if (SinkTx_OkMsg != null)
                {
                    if (Math.Abs(SinkTx_OkMsg.dStartTime - frSwapReceivedSignal.dStopTime) <= 0.001)
                    {
                        assert_6.UpdateTestDesc(String.Format("{0} presents SinkTxOK within 1ms.", OriginType.UUT.DeclaredName()));
                        assert_6.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        if (SinkTx_OkMsg.ActualGlobalIndex < frSwapReceivedSignal.ActualGlobalIndex)
                        {
                            assert_6.UpdateTestDesc(String.Format("{0} Rp level in SinkTxOK(3A)", OriginType.UUT.DeclaredName()));
                            assert_6.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            assert_6.UpdateTestDesc(String.Format("{0} does not presents SinkTxOK within 1ms.", OriginType.UUT.DeclaredName()));
                            assert_6.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
                else
                {
                    assert_6.UpdateTestDesc("RP Assertion message is not detected.");
                    assert_6.UpdateTestResult(TestResult.Failed);
                }

                if (frSwapPdMsg != null)
                {
                    // The tester FR_Swap must start within 15 ms of the UUT signal stop, and the
                    // gap is shown in ms.
                    double diffBwFrSwpMsgStartTime = Math.Abs(frSwapPdMsg.dStartTime - frSwapReceivedSignal.dStopTime);
                    if (diffBwFrSwpMsgStartTime <= .015)
                    {
                        assert_7.UpdateTestDesc(String.Format("FR Swap message from the tester is detected within 15ms , obtained time :{0:#0.######}ms.", diffBwFrSwpMsgStartTime * 1000));
                        assert_7.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        assert_7.UpdateTestDesc(String.Format("FR Swap message from the tester is not detected within 15ms , obtained time :{0:#0.######}ms.", diffBwFrSwpMsgStartTime * 1000));
                        assert_7.UpdateTestResult(TestResult.Invalid);
                    }
                }
                else
                {
                    assert_7.UpdateTestDesc("FR Swap message from the tester is not detected.");
                    assert_7.UpdateTestResult(TestResult.Invalid);
                }

                if (frSwapPdMsg != null)
                {
                    // The UUT Accept is the first response found after the tester FR_Swap. Its
                    // timing uses tReceiverResponse_Max in ms, and its power role must be 1
                    // (source).
                    ValidateMsgSeq validateMsgSeqSupported_1 = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, frSwapPdMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                    int assertionMsgsStopGlobalIndex = -1;
                    PDMessage frsAcceptMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, validateMsgSeqSupported_1.iPktIndex, validateMsgSeqSupported_1, out assertionMsgsStopGlobalIndex, true, true, false);

                    if (frsAcceptMsg != null)
                    {
                        double diffBwFrsAcceptAndFrSwpMsgStartTime = Math.Abs(frsAcceptMsg.dStartTime - frSwapPdMsg.dStopTime);
                        if ((diffBwFrsAcceptAndFrSwpMsgStartTime * 1000) < PDSpecLimits.tReceiverResponse_Max)
                        {
                            PDOData headerDetails = UsbPDHelper.GetHeaderDetails(frsAcceptMsg.Header, frsAcceptMsg.sopType, frsAcceptMsg.msgType);
                            // first header value is power role .. 1 is src and 0 is sink
                            PDOElement dutRevision = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(headerDetails, PDOEnum.PortPowerRole, out dutRevision);
                            if (dutRevision != null)
                            {
                                if (dutRevision.DecValue == 1)
                                {
                                    assert_8.UpdateTestDesc(String.Format("{0} sends {1} message within 15ms and the Port power field in the Accept message is set to 1b(Source).", OriginType.UUT.DeclaredName(), MsgType.Accept.DeclaredName()));
                                    assert_8.UpdateTestResult(TestResult.Passed);

                                }
                                else
                                {
                                    assert_8.UpdateTestDesc("Port power field in the Accept message is not set to 1b(Source), obtained val :" + dutRevision.DecValue + ".");
                                    assert_8.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_8.UpdateTestDesc("Port power field is not detected in the accept message.");
                                assert_8.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            assert_8.UpdateTestDesc(String.Format("{0} does not send accept message within the expected time 15ms, obtained time :{1:#0.######}ms .", OriginType.UUT.DeclaredName(), diffBwFrsAcceptAndFrSwpMsgStartTime * 1000));
                            assert_8.UpdateTestResult(TestResult.Failed);
                        }

                        ValidateMsgSeq validateMsgSeqSupported_2 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, frSwapPdMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                        int assertionMsgsStopGlobalIndexnew = -1;
                        // The UUT PS_RDY is also searched from the FR_Swap index and must start
                        // within 15 ms of the Accept stop with power role 0 (sink). Without it,
                        // #10 is Invalid and #9 and #11 keep their initial results.
                        PDMessage psReadyMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, validateMsgSeqSupported_2.iPktIndex, validateMsgSeqSupported_2, out assertionMsgsStopGlobalIndexnew, true, true, false);
                        if (psReadyMsg != null)
                        {
                            double diffTime = Math.Abs(psReadyMsg.dStartTime - frsAcceptMsg.dStopTime);
                            if (diffTime < .015)
                            {
                                PDOData src_headerDetails = UsbPDHelper.GetHeaderDetails(psReadyMsg.Header, psReadyMsg.sopType, psReadyMsg.msgType);
                                //first header value is power role .. 1 is src and 0 is sink as per the PD spec
                                PDOElement cmdRDOobjPowerRole = new PDOElement();
                                UsbPDHelper.TryGetHeaderMsgElement(src_headerDetails, PDOEnum.PortPowerRole, out cmdRDOobjPowerRole);
                                if (cmdRDOobjPowerRole != null)
                                {
                                    if (cmdRDOobjPowerRole.DecValue == 0)
                                    {
                                        assert_10.UpdateTestDesc("Port power role of the PS_RDY message from the UUT is set to 0b(sink).");
                                        assert_10.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        assert_10.UpdateTestDesc(String.Format("Port power role of the PS_RDY message from the UUT not is set to 0b(sink), obtained value :{0}.", cmdRDOobjPowerRole.DecValue));
                                        assert_10.UpdateTestResult(TestResult.Failed);
                                    }
                                }
                                else
                                {
                                    assert_10.UpdateTestDesc(String.Format("{0} message from the {1} does not contain Port power role info.", MsgType.PS_RDY.DeclaredName(), OriginType.UUT.DeclaredName()));
                                    assert_10.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                assert_10.UpdateTestDesc(String.Format("{0} does not send {1} message within the expected time: {2}s at protocol index {3}.", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), 0.015, psReadyMsg.ActualGlobalIndex));
                                assert_10.UpdateTestResult(TestResult.Failed);
                            }

                            ValidateMsgSeq validateMsgSeqUnSupported_1 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, frSwapPdMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                            int assertionMsgsStopGlobalIndexNew = -1;
                            // The tester PS_RDY bounds the search for the UUT's Rd. The Source
                            // Caps compared in #11 is the first tester SourceCaps found after that
                            // PS_RDY. If the tester PS_RDY is missing, #9 and #11 are left
                            // untouched.
                            PDMessage testerPsRdyMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, validateMsgSeqUnSupported_1.iPktIndex, validateMsgSeqUnSupported_1, out assertionMsgsStopGlobalIndexNew, true, true, false);

                            if (testerPsRdyMsg != null)
                            {
                                PDMessage objMsgStart = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SNK_RDY && x.ActualGlobalIndex > frsAcceptMsg.ActualGlobalIndex && x.ActualGlobalIndex < testerPsRdyMsg.ActualGlobalIndex && x.IsTesterMsg != true);
                                if (objMsgStart == null)
                                {
                                    objMsgStart = m_ObjPD2Helper.GetAssertionMessage(frsAcceptMsg.ActualGlobalIndex, MsgType.RpPresentRd, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages, MsgTypeSec.PD3_CtrlMsg_TypeRp, MsgTypeSec.PD3_CtrlMsg_TypeRd, -1, -1);
                                }

                                if (objMsgStart != null)
                                {
                                    assert_9.UpdateTestDesc(String.Format("{0} presents Rd {1} {2}.", OriginType.UUT.DeclaredName(), UsbPDHelper.PacketDesc, objMsgStart.ActualGlobalIndex));
                                    assert_9.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    assert_9.UpdateTestDesc(String.Format("{0} does not present Rd..", OriginType.UUT.DeclaredName()));
                                    assert_9.UpdateTestResult(TestResult.Failed);
                                }

                                ValidateMsgSeq validateMsgSeqUnSupported = new ValidateMsgSeq(MsgType.SourceCaps, true, 0, SOP_TYPE.SOP, testerPsRdyMsg.ActualGlobalIndex, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                                int assertionMsgsSTO = -1;
                                PDMessage psReady = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, validateMsgSeqUnSupported.iPktIndex, validateMsgSeqUnSupported, out assertionMsgsSTO, true, true, false);
                                if (psReady != null)
                                {
                                    List<PDOData> PDOList = psReady.PdoList;
                                    // Only the first PDO is checked, against the first VIF Sink
                                    // PDO. A fixed PDO with matching voltage and current passes, a
                                    // mismatch is Invalid, and a non-fixed first PDO writes
                                    // nothing.
                                    foreach (PDOData PDO in PDOList)
                                    {
                                        PDOElement cmdRDOobjvoltage = PDO.GetPDOElement(PDOEnum.PowerSupplyTypeBit31To30, "");
                                        if (cmdRDOobjvoltage.ParamValue == 0)//check for fixed src
                                        {
                                            PDOElement cmdRDOobj = PDO.GetPDOElement(PDOEnum.VoltageBIt19To10, "");
                                            PDOElement cmdRDOIvoltageobj = null;
                                            cmdRDOIvoltageobj = PDO.GetPDOElement(PDOEnum.MaxCurrentBit9To0, "");

                                            Dictionary<int, VIFComplexType> snkVifList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetSinkPDO();
                                            foreach (KeyValuePair<int, VIFComplexType> snkVif in snkVifList)
                                            {
                                                VIFComplexType objSnkVIF = snkVif.Value;
                                                VIFElementClass dHVoltage = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpVoltage_H1_Port1_SNK);
                                                VIFElementClass dHCur = objSnkVIF.GetVifElement(USB_PD_Module_C2_Enums.HighestNewOpCurrent_H1_Port1_SNK);

                                                if (dHVoltage.DecodedVal == cmdRDOobj.DecValue && dHCur.DecodedVal == cmdRDOIvoltageobj.DecValue)
                                                {
                                                    assert_11.UpdateTestDesc(String.Format("{0} Source Capabilities matches the DUT's Sink Capabilities requirements.", OriginType.Tester.DeclaredName()));
                                                    assert_11.UpdateTestResult(TestResult.Passed);
                                                }
                                                else
                                                {
                                                    assert_11.UpdateTestDesc(String.Format("{0} Source Capabilities does not match the DUT's Sink Capabilities requirements at protocol index {1}.", OriginType.Tester.DeclaredName(), psReady.ActualGlobalIndex));
                                                    assert_11.UpdateTestResult(TestResult.Invalid);
                                                }
                                                break;
                                            }
                                        }
                                        break;//only first one PDO need to check
                                    }
                                }
                                else
                                {
                                    assert_11.UpdateTestResult(TestResult.Failed);
                                }
                            }
                        }
                        else
                        {
                            assert_10.UpdateTestDesc(String.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                            assert_10.UpdateTestResult(TestResult.Invalid);
                        }
                    }
                }
                else
                {
                    assert_8.UpdateTestDesc(String.Format("{0} failed to respond to Tester initiated {1}", OriginType.UUT.DeclaredName(), MsgType.FR_Swap.DeclaredName()));
                    assert_8.UpdateTestResult(TestResult.Failed);
                    assert_9.UpdateTestResult(TestResult.Failed);
                    assert_10.UpdateTestResult(TestResult.Failed);
                    assert_11.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns true only for test conditions 2 and 3, the ones whose message group starts with
        /// a Request for the highest fixed PDO.
        /// </summary>
        private bool CheckStep2Applicability(int i)
        {
            bool result = false;
            try
            {
                if (i == 2 || i == 3)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Measures VBUS right after the UUT signal: the values averaged for arguments 3 and 0 over
        /// a 0.0002 window starting at the signal stop are used as voltage and current. It fails
        /// assertion #4 when the voltage is still above vSafe5V min or the product is above 2.5 (W
        /// in the description). Example: 4.5 V × 0.4 A = 1.8, which passes.
        /// </summary>
        public void ValidateVBUSElectricalSteps(PDTestResult asrt4, PDTestResult asrt5)
        {
            try
            {
                double vbusVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, frSwapReceivedSignal.dStopTime, 0.0002, true);
                if (vbusVoltage <= PDSpecLimits.vSafe5V_Min)
                {
                    double vbusCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, frSwapReceivedSignal.dStopTime, 0.0002, true);
                    double vbusPower = vbusVoltage * vbusCurrent;
                    if (vbusPower > 2.5)
                    {
                        asrt4.UpdateTestResult(TestResult.Failed);
                        asrt4.UpdateTestDesc(String.Format("{0} is drawing more power than psnkstdby (2.5w) measured from time {1}s to {2}s.", OriginType.UUT.DeclaredName(), frSwapReceivedSignal.dStopTime.ToString("0#.####"), (frSwapReceivedSignal.dStopTime + 0.0002).ToString("0#.####")));
                    }
                    else
                    {
                        asrt4.UpdateTestResult(TestResult.Passed);
                        asrt4.UpdateTestDesc(String.Format("{0} is drawing less power than psnkstdby (2.5w)) measured from time {1}s to {2}s.", OriginType.UUT.DeclaredName(), frSwapReceivedSignal.dStopTime.ToString("0#.####"), (frSwapReceivedSignal.dStopTime + 0.0002).ToString("0#.####")));
                    }

                    // Assertion #5 averages the second reading over the next 0.1 window, starting
                    // 0.0002 after the signal stop, and compares it with the current the helper
                    // derives from the VIF FRS current. A missing VIF value fails #5.
                    if (fRSReqdCurr.HasValue)
                    {
                        vbusCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, frSwapReceivedSignal.dStopTime + 0.0002, 0.1, true);
                        if (vbusCurrent > m_ObjPD2Helper.GetCurrentFromFRSwap(fRSReqdCurr.Value))
                        {
                            asrt5.UpdateTestResult(TestResult.Failed);
                            asrt5.UpdateTestDesc(String.Format("{0} is drawing current more than expected value at time :{1}s.", OriginType.UUT.DeclaredName(), frSwapReceivedSignal.dStopTime.ToString("0#.####")));
                        }
                        else
                        {
                            asrt5.UpdateTestResult(TestResult.Passed);
                            asrt5.UpdateTestDesc(String.Format("{0} is not drawing current more than expected value at time :{1}s.", OriginType.UUT.DeclaredName(), frSwapReceivedSignal.dStopTime.ToString("0#.####")));
                        }
                    }
                    else
                    {
                        asrt5.UpdateTestResult(TestResult.Failed);
                        asrt5.UpdateTestDesc(String.Format("{0} field is not available in loaded VIF file.", USB_PD_Module_C2_Enums.FRSwapInitialSrcDefCurrent_Port1.DeclaredName()));
                    }
                }
                else
                {
                    // If VBUS is still above vSafe5V min, both #4 and #5 fail without any current
                    // measurement.
                    asrt4.UpdateTestResult(TestResult.Failed);
                    asrt4.UpdateTestDesc(String.Format("{0} failed to set VBUS voltage below vSafe5V min operating point.", OriginType.UUT.DeclaredName()));
                    asrt5.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// The EPR checks run only when the VIF marks EPR as source Enabled. For any other VIF
        /// value the method returns true and leaves the result untouched. A missing capability AMS
        /// returns false and fails the result.
        /// </summary>
        private bool ValidateEPRTestConditions_Applicability(PDTestResult rev3ChkdSnkTestResult, int iStAMS, int iSpAMS, List<PDMessage> currentTestConditionMsgList)
        {
            bool status_epr_Modecapable = true;
            try
            {
                eprSupportedAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_AsSrc_Port1) ?? Status.NotSupported;

                if (eprSupportedAsSrc == Status.Enabled)
                {
                    AtomicMessageSequence currentAmsSequence = GetCurrentAMS(currentTestConditionMsgList, iStAMS, iSpAMS);
                    if (currentAmsSequence != null)
                    {
                        status_epr_Modecapable = ValidateEPRModeCapable(rev3ChkdSnkTestResult, currentAmsSequence, currentTestConditionMsgList);
                        if (status_epr_Modecapable)
                        {
                            ValidateEPRenterSequence(rev3ChkdSnkTestResult, currentAmsSequence, currentTestConditionMsgList, iStAMS, iSpAMS);
                        }
                    }
                    else
                    {
                        status_epr_Modecapable = false;
                        rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Failed);
                        rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0}: AMS not found.Please check the capture and confirm the failure.", OriginType.UUT.DeclaredName()));
                    }

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
            return status_epr_Modecapable;
        }

        /// <summary>
        /// For a source DUT the AMS is the Source Caps update that follows a Get_Source_Cap in the
        /// list, using that message's tester flag, and it is null when no Get_Source_Cap exists.
        /// For other DUT types it is the plain Source Caps AMS.
        /// </summary>
        private AtomicMessageSequence GetCurrentAMS(List<PDMessage> currentTestConditionMsgList, int iStAMS, int iSpAMS)
        {
            AtomicMessageSequence currentAmsSequence = null;
            GetDesiredAMS_Param desiredAMS_Params;
            try
            {
                desiredAMS_Params = null;
                if (ModuleHelper.DUTType == USBPDDeviceType.SOURCE)
                {
                    PDMessage msg = currentTestConditionMsgList.Find(x => x.msgType == MsgType.GetSrcCap);
                    if (msg != null)
                    {
                        desiredAMS_Params = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.UpdateSourceCaps, SOP_TYPE.SOP, false, false);
                        currentAmsSequence = m_ObjPD2Helper.GetDesiredAMS(desiredAMS_Params, msg.IsTesterMsg, 0, AMSStatus.NotSpecified, false, true, AMSStatus_Secondary.NotSpecified);
                    }
                }
                else
                {
                    desiredAMS_Params = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SourceCaps, SOP_TYPE.SOP, false, false);
                    currentAmsSequence = m_ObjPD2Helper.GetDesiredAMS(desiredAMS_Params, false, 0);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
            return currentAmsSequence;
        }

        /// <summary>
        /// Checks the EPR capable bit first in the UUT's Source Caps and, only if that is set, in
        /// the tester's Request. Only the Source Caps check decides the return value. A Source Caps
        /// element that is missing from the AMS leaves the result true.
        /// </summary>
        private bool ValidateEPRModeCapable(PDTestResult rev3ChkdSnkTestResult, AtomicMessageSequence currentAmsSequence, List<PDMessage> currentTestConditionMsgList)
        {
            bool status_epr_Modecapable = true;
            try
            {
                int ObtainedIndex;
                var sourceReceiveCaps = currentAmsSequence.ExpAMS.GetObtIndex(MsgType.SourceCaps, out ObtainedIndex);
                var sourceCap = new ValidateMsgSeq(MsgType.SourceCaps, false, 0, SOP_TYPE.SOP, 0, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                int index = ObtainedIndex;
                bool variableExists = m_ObjPD2Helper.IsAMSElementPresentCheck(currentAmsSequence, index, rev3ChkdSnkTestResult, sourceCap, out PDMessage objMsg, false);
                if (variableExists)
                {
                    if (objMsg != null && objMsg.msgType == MsgType.SourceCaps && objMsg.IsTesterMsg != true)
                    {
                        status_epr_Modecapable = EPR_Mode_Capable_check(rev3ChkdSnkTestResult, objMsg, TestResult.Warning);
                        if (status_epr_Modecapable)
                        {
                            sourceReceiveCaps = currentAmsSequence.ExpAMS.GetObtIndex(MsgType.Request, out ObtainedIndex);
                            sourceCap = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                            index = ObtainedIndex;
                            variableExists = m_ObjPD2Helper.IsAMSElementPresentCheck(currentAmsSequence, index, rev3ChkdSnkTestResult, sourceCap, out objMsg, false);
                            if (variableExists)
                            {
                                // The Request is re-read from the condition message list at the
                                // position GetObtIndex returned, and it must be a tester-sent
                                // Request.
                                objMsg = currentTestConditionMsgList[sourceReceiveCaps];
                                if (objMsg != null && objMsg.msgType == MsgType.Request && objMsg.IsTesterMsg == true)
                                {
                                    EPR_Mode_Capable_check(rev3ChkdSnkTestResult, objMsg, TestResult.Invalid);

                                }
                                else
                                {
                                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Invalid);
                                    rev3ChkdSnkTestResult.UpdateTestDesc(String.Format("{0} failed to sent {1} message.", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                                }
                            }
                        }
                    }
                    else
                    {
                        rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Warning);
                        rev3ChkdSnkTestResult.UpdateTestDesc(String.Format("{0} did not send {1} message.", OriginType.UUT.DeclaredName(), MsgType.SourceCaps.DeclaredName()));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
            return status_epr_Modecapable;
        }

        /// <summary>
        /// Reads BIT23 of the first data object. Zero writes the caller's result level (Warning for
        /// the UUT Source Caps, Invalid for the tester Request) and returns false, while any other
        /// value passes. The description always records the bit value, the sender and the protocol
        /// index.
        /// </summary>
        private bool EPR_Mode_Capable_check(PDTestResult rev3ChkdSnkTestResult, PDMessage objMsg, TestResult result)
        {
            bool status_epr_Modecapable = true;
            try
            {
                uint iEPRCapable = objMsg.PdoList[0].GetPDOElement(PDOEnum.BIT23, "").ParamValue;
                if (iEPRCapable == 0)
                {
                    status_epr_Modecapable = false;
                    rev3ChkdSnkTestResult.UpdateTestResult(result);
                }
                else
                {
                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Passed);
                }
                OriginType msgOrigin = OriginType.UUT;
                if (objMsg.IsTesterMsg)
                    msgOrigin = OriginType.Tester;
                rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0} set to {1} in {2} message sent by {3} at protocol index {4}", PDOEnum.BIT23.DeclaredName(), iEPRCapable, objMsg.msgType.DeclaredName(), msgOrigin.DeclaredName(), objMsg.ActualGlobalIndex));
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
            return status_epr_Modecapable;
        }

        /// <summary>
        /// Needs the EnterUSBSPDModeRequest AMS in the window: without it the result is Invalid and
        /// the method returns. Inside it, the BISTEPRModeData child's first element must be a
        /// tester INFO message. The voltage field of that message's second data object must equal
        /// GetMaxFixedVoltage. If the child AMS is absent, the result is left unchanged.
        /// </summary>
        private void ValidateEPRenterSequence(PDTestResult rev3ChkdSnkTestResult, AtomicMessageSequence currentAmsSequence, List<PDMessage> currentTestConditionMsgList, int iStAMS, int iSpAMS)
        {
            try
            {
                PDMessage eprModePDMsg = null;
                GetDesiredAMS_Param desiredAMS_Params = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EnterUSBSPDModeRequest, SOP_TYPE.SOP, false, false);
                AtomicMessageSequence EPR_Mode_Enter_AMS_Sequence = m_ObjPD2Helper.GetDesiredAMS(desiredAMS_Params, false, 0, AMSStatus.NotSpecified, true);
                if (EPR_Mode_Enter_AMS_Sequence == null)
                {
                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Invalid);
                    rev3ChkdSnkTestResult.UpdateTestDesc(String.Format("{0}: EPR Mode Enter AMS not found and VIF field {1} is set as {2}.", OriginType.Tester.DeclaredName(), USB_PD_Module_C2_Enums.EPR_AsSrc_Port1.DeclaredName(), eprSupportedAsSrc?.DeclaredName()));
                    return;
                }
                else
                {
                    currentAmsSequence = EPR_Mode_Enter_AMS_Sequence.GetDesiredChildList(AMSName.BISTEPRModeData, SOP_TYPE.SOP);
                    if (currentAmsSequence != null && currentAmsSequence.m_AMSName == AMSName.BISTEPRModeData)
                    {
                        ValidateMsgSeq eprModePDMsgSeq = new ValidateMsgSeq(MsgType.INFO, true, 0, SOP_TYPE.SOP, 0, (MsgTypeSec)PDType_AMS_Msg_Signal_CtrlMsg.NewControlMessages);
                        var eprIndex = 0;
                        bool variableExists = m_ObjPD2Helper.IsAMSElementPresentCheck(currentAmsSequence, eprIndex, rev3ChkdSnkTestResult, eprModePDMsgSeq, out eprModePDMsg, false);
                        if (variableExists)
                        {
                            if (eprModePDMsg != null && eprModePDMsg.msgType == MsgType.INFO && eprModePDMsg.IsTesterMsg == true)
                            {
                                double maxResponseTime = GetMaxFixedVoltage();
                                PDOElement objRDO = eprModePDMsg.PdoList[1].GetPDOElement(PDOEnum.VoltageBIt19To10, "");
                                if (objRDO != null && objRDO.DecValue == maxResponseTime)
                                {
                                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Invalid);
                                }
                                rev3ChkdSnkTestResult.UpdateTestDesc(String.Format("{0} has requested {1} with voltage {2}V and VIF maximum fixed voltage is {3}V at protocol index {4}.", OriginType.Tester.DeclaredName(), eprModePDMsg.msgType.DeclaredName(), objRDO.ParamValue, maxResponseTime, eprModePDMsg.ActualGlobalIndex));
                            }
                            else
                            {
                                rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Invalid);
                                rev3ChkdSnkTestResult.UpdateTestDesc(String.Format("{0} failed to sent the {1} message.", OriginType.Tester.DeclaredName(), MsgType.INFO.DeclaredName()));
                            }
                        }
                        else
                        {
                            rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Invalid);
                            rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0} failed to respond with {1}", OriginType.UUT.DeclaredName(), MsgType.Acknowledge.DeclaredName()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Returns the largest SpecVal among the VIF source PDOs whose supply type is Fixed and
        /// whose voltage element exists, and 0 when there are none. Example: fixed PDOs at 5, 9 and
        /// 15 return 15.
        /// </summary>
        private double GetMaxFixedVoltage()
        {
            double maxResponseTime = 0;
            try
            {
                Dictionary<int, VIFComplexType> objSourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
                List<double> listOfFixedVoltage = new List<double>();
                if (objSourcePDO != null && objSourcePDO.Count > 0)
                {
                    foreach (KeyValuePair<int, VIFComplexType> item in objSourcePDO)
                    {
                        VIFElementClass PDO1Volt = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SrcPDOVoltage_Port1);
                        PowerSupplyType? PDO1Power = item.Value.GetVifElement(USB_PD_Module_C2_Enums.PowerSupplyType_W175_Port1);

                        if (PDO1Power == PowerSupplyType.Fixed)
                        {
                            if (PDO1Volt != null)
                            {
                                listOfFixedVoltage.Add(PDO1Volt.SpecVal);
                            }
                        }
                    }
                    maxResponseTime = listOfFixedVoltage.Count > 0 ? listOfFixedVoltage.Max() : 0;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
            }
            return maxResponseTime;
        }
        #endregion Validation avoid
    }
}
