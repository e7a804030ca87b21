/*
 * Runs a USB PD fast role swap check in which the unit under test starts as sink, across the PD
 * modes the tester sets up. PreConfigure turns away any device that is not dual role or sink only.
 * Configure either runs the base setup alone, when the case is in the helper's firmware list, or
 * first builds a 5 W sink PDO and a two-message group for after the PD connection. Validate grades
 * only on the firmware path: for each Rev 3.0 mode it checks whether the test condition applies,
 * then grades eight numbered checks against the captured trace. The checks cover the FRS signal,
 * VBUS steps, PS_RDY timing and the first Source_Capabilities, and are attached to a result for
 * that mode. The FR swap capability field is shared: it is filled while configuring and read again
 * from the VIF for each mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using USB_PDModule;
using System.Reflection;
namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// Test case whose checks carry the IDs TEST.PD.FRS.SNK3.1#1 to #8. IsFWImple, set at
    /// construction, picks between the two Configure paths and decides whether Validate grades
    /// anything beyond the base validation.
    /// </summary>
    class TEST_PD_FRS_SNK3_1_Normal_Conditions : USBPD_2_TestCase
    {
        #region Constructor

        public TEST_PD_FRS_SNK3_1_Normal_Conditions(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            #region Set Test Details
            m_SupportedPDVersion = SupportedPDMode.NonEPRMode;
            // True when the helper lists this test case's enum among its firmware-implemented
            // cases; Configure and Validate both branch on this flag.
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
            #endregion
        }

        #endregion

        #region Test Case Property
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion

        #region Private Fields
        /// <summary>
        /// FR swap current capability as initial sink. ConstructAfterPDCMessageGroup fills it
        /// through a ref call, and each applicable mode in the validation reloads it from the VIF.
        /// A null value is reported as the VIF parameter not found, and NotSupported moves several
        /// checks to their not-supported branch.
        /// </summary>
        FRSwap? frSwapSinkCapabilities = null;
        /// <summary>
        /// Result of the VIF EPR-supported-as-sink lookup. Only the applicability check writes it,
        /// and a missing VIF value falls back to NA.
        /// </summary>
        Status? eprSupportedAsSink = Status.NA;
        #endregion

        #region Public methods

        /// <summary>
        /// On the firmware path this returns true whatever base.Configure reports. Otherwise the
        /// after-PDC message group and the tester BU validation fields are set up before
        /// base.Configure runs, and its result is returned. Any exception makes the result false.
        /// </summary>
        public override bool Configure()
        {
            bool _retValue = false;
            try
            {
                if (IsFWImple)
                {
                    _retValue = true;
                    base.Configure();
                }
                else
                {
                    ConstructAfterPDCMessageGroup();


                    TesterFields_Validation tstrUtilbuValidation = new TesterFields_Validation((int)Status.Disabled, (int)Status.Enabled, (int)Status.Disabled);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstrUtilbuValidation);
                    _retValue = base.Configure();
                }


            }
            catch (Exception Exp)
            {
                _retValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure() -->>" + Exp, DebLogIdentifier.None);
            }
            return _retValue;
        }

        /// <summary>
        /// Only a DRP port, a sink-only port or a sink-only captive cable can run this case. Any
        /// other DUT type is marked non-applicable and returns false without calling the base. An
        /// exception is logged and also yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool _retValue = false;
            try
            {
                if (!(ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP_C_PORT || ModuleHelper.DUTType_P1 == USBPDDeviceType.SNK_ONLY_C_PORT || ModuleHelper.DUTType_P1 == USBPDDeviceType.SNK_ONLY_CAPTIVE_CABLE))
                {
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject); return _retValue;
                }
                _retValue = base.PreConfigure();
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PreConfigure() -->>" + Exp, DebLogIdentifier.None);
            }
            return _retValue;
        }
       
        /// <summary>
        /// Builds the sink capability and the messages the tester sends after the PD connection.
        /// Tester communication is switched off while the controller's PDC buffer is reused, and
        /// switched back on at the end. The group is assigned outside the try, so if a step throws
        /// it is stored with fewer than two messages.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool _retVal = false;
            FwMsgGrp lstMsgGrp = new FwMsgGrp();
            lstMsgGrp.cfgType = FwMsgCfgType.Normal; m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            try
            {

                //get VIF params
                m_ObjPD2Helper.IsFRSwapSupportedAsInitialSink(ObjTestResults, ref frSwapSinkCapabilities);

                // From here on the method returns true; later exceptions are only logged by the
                // catch and do not change the result.
                _retVal = true;

                // The sink PDO is built for 5 W, with the current taken from the FR swap
                // capability. A null capability makes Value throw, which the catch logs before
                // Snk_PDO is assigned.
                double _iSnkReqPwrInW = 5;
                
                double _iSnkReqCurInA = m_ObjPD2Helper.GetCurrentFromFRSwap(frSwapSinkCapabilities.Value);
                List<PowerProfile> pprSnkCaps = new List<PowerProfile>();
                FwMsgCfg _FwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                PowerProfile _powerProfile = m_ObjPD2Helper.UpdateSinkPDOProfile(_iSnkReqPwrInW, _iSnkReqCurInA, true, PowerSupplyType.FixedSupply, true, false, false, false, frSwapSinkCapabilities.Value);
                // Only a non-null profile is added, so Snk_PDO can be set to an empty list.
                if (_powerProfile != null)
                {
                    pprSnkCaps.Add(_powerProfile);
                }
                m_ObjConfHelp.Snk_PDO = pprSnkCaps;

                _FwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The PDC buffer is copied right after each controller call, so the order of call
                // then AddRange decides what each message carries. The first message follows
                // InsertAssertionMessageListTimestamp(1, 1) and is sent on a 500 timer; the second
                // follows FRS_Signal_Init.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);//ass
                _FwMsgCfg.TxTimer = 500;
                _FwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                lstMsgGrp.msgList.Add(_FwMsgCfg);
                _FwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();//frs
                _FwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                lstMsgGrp.msgList.Add(_FwMsgCfg);

            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            m_ObjConfHelp.MessageGroup_AfterPDC = lstMsgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return _retVal;
        }

        /// <summary>
        /// Raises the packet wait timeout to 400 before the base validation runs. Only the firmware
        /// path grades the FRS checks. Any exception is logged, and KTestRes is returned as it
        /// stands.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult KTestRes = new PDTestResult("Validate FRSwap Initial Sink PD3 Mode", "");
            try
            {
                m_ObjConfHelp.MaxPktWaitTimeOut = 400;  //for frs signal illegal packets
                base.Validate();

                // When Check_PC_CP_Assertion returns true, validation ends here with whatever that
                // check wrote into KTestRes.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(KTestRes))
                {
                    return KTestRes;
                }
                if (IsFWImple)
                {
                    //Firmware Signal Implemented          
                    ValidationChanges_FirmwareConfig(KTestRes);
                }
                else
                {
                    //Non-Compliant        
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }

            return KTestRes;
        }

        #endregion
        #region private methods

        #region Validation
        //Validation Changes for FR Swap Initial Sink
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            // Grades each Rev 3.0 mode's slice of the captured trace and attaches one mapped
            // result per mode index to the base result. The loop reads the dictionary with indices
            // 0 to Count-1. A missing key throws, and the catch then ends the whole loop.
            try
            {
                PDTestResult strMappedTestResult = new PDTestResult("", "");
                List<NorveVo.AMS_validation.AtomicMessageSequence> TestCasesAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> pdModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iPDModeIndex = 0; iPDModeIndex < pdModeDetails.Count; iPDModeIndex++)
                {
                    // Only Rev 3.0 modes are graded. Each one builds a fresh mapped result named
                    // after its test condition.
                    if (pdModeDetails[iPDModeIndex].rev == PD_Spec_Revision.Rev_3_0)
                    {
                        strMappedTestResult = new PDTestResult("", "");
                        strMappedTestResult.TestName = pdModeDetails[iPDModeIndex].TestConditionName;
                        //Getting  particular Test Condition details.

                        PDM_TestConditions curTestCondition = pdModeDetails[iPDModeIndex].TestCondition;
                        List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int iStAMSList = -1;
                        int iSPAMSList = -1;

                        // The AMS indices bound the later searches for the Get_Sink_Cap, FR swap
                        // and negotiation AMS. The assertion packet indices bound the message
                        // slice taken below.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out iStAMSList, out iSPAMSList, TestCasesAMSList, false);

                        int iStartAssertionPacketIndex = 0; int iStopAssertionPacketIndex = 0;

                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out iStartAssertionPacketIndex, out iStopAssertionPacketIndex, msgList, false);

                        CurrentIterationDetails _CurIterationDetails = new CurrentIterationDetails(msgList
                             , iStartAssertionPacketIndex
                           , iStopAssertionPacketIndex, TestCasesAMSList, iStAMSList, iSPAMSList);

                        int iCurrentStAMSIndex = _CurIterationDetails.iStAmsList;
                        int iCurrentSpAMSIndex = _CurIterationDetails.iSPAmsList;
                        int iStMsgList = _CurIterationDetails.iStMsgList;
                        int iSpMsgList = _CurIterationDetails.iSpMsgList;
                        // Inclusive slice by ActualGlobalIndex. For example, a start of 120 and a
                        // stop of 180 keep the messages numbered 120 through 180.
                        List<PDMessage> currentTestConditionMsgList = _CurIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= iStartAssertionPacketIndex && x.ActualGlobalIndex <= iStopAssertionPacketIndex);

                        // One sub-result for each check ID, #1 to #8, in declaration order. The
                        // numbers in the variable names do not match the IDs: valSeven is #1 and
                        // valFourteen is #8.
                        PDTestResult valSevenTestResult = new PDTestResult("UUT Get_Sink_Cap check", "TEST.PD.FRS.SNK3.1#1");
                        PDTestResult valEightTestResult = new PDTestResult("VBUS Electrical check", "TEST.PD.FRS.SNK3.1#2");
                        PDTestResult valNineTestResult = new PDTestResult("PDMessage check", "TEST.PD.FRS.SNK3.1#3");
                        PDTestResult valTenTestResult = new PDTestResult("PDMessage check", "TEST.PD.FRS.SNK3.1#4");
                        PDTestResult valElevenTestResult = new PDTestResult("UUT Rd to Rp check", "TEST.PD.FRS.SNK3.1#5");
                        PDTestResult valTwelveTestResult = new PDTestResult("UUT PS_RDY check", "TEST.PD.FRS.SNK3.1#6");
                        PDTestResult valThirteenTestResult = new PDTestResult("UUT SourceCap check", "TEST.PD.FRS.SNK3.1#7");
                        PDTestResult valFourteenTestResult = new PDTestResult("UUT VBus Supply", "TEST.PD.FRS.SNK3.1#8");

                        // DUT_AS_UFP is always treated as applicable. Any other condition may be
                        // ruled out, with the reason written into the mapped result.
                        bool flag_md_rply = true;
                        if (curTestCondition != PDM_TestConditions.DUT_AS_UFP)
                            flag_md_rply = UpdateTestResult_Applicability(strMappedTestResult, baseTestResult, curTestCondition, iCurrentStAMSIndex, iCurrentSpAMSIndex, currentTestConditionMsgList);
                        if (flag_md_rply)
                        {
                            // Reloads the capability from the VIF for this mode, replacing the
                            // value read during configuration.
                            frSwapSinkCapabilities = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_FR_Swap_Type_C_Current_Capability_As_Initial_Sink);

                            m_ObjPD2Helper.ValidateUUTGetSinkCap(iCurrentStAMSIndex, iCurrentSpAMSIndex, valSevenTestResult, frSwapSinkCapabilities);

                            // A negative start or a non-positive stop AMS index skips every FR
                            // swap check, but all eight results are still offered to the mapped
                            // result.
                            if (iCurrentStAMSIndex >= 0 && iCurrentSpAMSIndex > 0)
                            {
                                int _amsArrIdx = 1;
                                int _stMsgIndx, _spMsgIndx;
                                // Looks for the FR_Swap_AMS at array index 1 within this
                                // iteration's ranges. If none exists, the else branch grades check
                                // #1 from the VIF capability alone.
                                AtomicMessageSequence _requestAMS = m_ObjPD2Helper.FindAMSForCheckID(strMappedTestResult, _amsArrIdx, _CurIterationDetails, out _stMsgIndx, out _spMsgIndx, AMSName.FR_Swap_AMS);
                                if (_requestAMS != null)
                                {
                                    PDMessage _frsAssertedMsg = null;
                                    // The remaining checks run only when the FRS asserted signal
                                    // validates. The call also returns the asserted message, which
                                    // the VBUS steps and message checks use as their reference.
                                    if (m_ObjPD2Helper.ValidateFRSwapAssertedSignal(currentTestConditionMsgList, baseTestResult, true, ref _frsAssertedMsg))
                                    {
                                        // Electrical step one is skipped when the tester power
                                        // role is External or ConnectorPortable, or when FR swap
                                        // is unsupported or unknown. Step two always runs, and
                                        // both steps write into check #1.
                                        if ((pdModeDetails[iPDModeIndex].TstPwrRle != TesterPowerRole.External && pdModeDetails[iPDModeIndex].TstPwrRle != TesterPowerRole.ConnectorPortable) && frSwapSinkCapabilities != null && frSwapSinkCapabilities.Value != FRSwap.NotSupported)
                                        {
                                            m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsOne(valSevenTestResult, _frsAssertedMsg);
                                        }
                                        m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsTwo(valSevenTestResult, _frsAssertedMsg);
                                        // A null capability compares unequal here, so it takes the
                                        // supported branch. NotSupported grades check #8 and
                                        // passes #2; any other value grades #2 and passes #8.
                                        if (frSwapSinkCapabilities == FRSwap.NotSupported)
                                        {
                                            valFourteenTestResult.UpdateTestDesc(string.Format("The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink is {0}", frSwapSinkCapabilities.Value.DeclaredName()), -1);
                                            m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsThree_One(valFourteenTestResult, _frsAssertedMsg);
                                            valEightTestResult.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsThree_Two(valEightTestResult, _frsAssertedMsg);
                                            valFourteenTestResult.UpdateTestResult(TestResult.Passed);
                                        }

                                        GetDesiredAMS_Param _getDesiredAMSparam = new GetDesiredAMS_Param(iCurrentStAMSIndex,
                                           iCurrentSpAMSIndex, AMSName.Get_Sink_Cap_AMS, SOP_TYPE.SOP, false, false, false);

                                        // Finds the first passed Get_Sink_Cap AMS on SOP within
                                        // the current AMS range. Its elements are read by position
                                        // further down.
                                        var _amsFirstPowerProfile = m_ObjPD2Helper.GetDesiredAMS(_getDesiredAMSparam, false, 0, AMSStatus.Passed, false, true, AMSStatus_Secondary.None);
                                        // When FR swap is NotSupported, only check #3 is graded.
                                        // Otherwise #3 passes, and #4 is graded from the FRS
                                        // message and this AMS.
                                        if (frSwapSinkCapabilities == FRSwap.NotSupported)
                                        {
                                            m_ObjPD2Helper.ValidateFRSwapPDMessageStepOne(_amsFirstPowerProfile, valNineTestResult, frSwapSinkCapabilities.Value);
                                        }
                                        else
                                        {
                                            valNineTestResult.UpdateTestResult(TestResult.Passed);
                                            if (m_ObjPD2Helper.ValidateFRSwapPDMessageStepTwo(_frsAssertedMsg, valTenTestResult, _amsFirstPowerProfile))
                                            {
                                                // At least four elements are needed, because element
                                                // 2 is read as the tester PS_RDY and element 3 as
                                                // the UUT PS_RDY. With fewer elements, check #5
                                                // becomes a warning and #6 and #7 are never updated.
                                                if (_amsFirstPowerProfile.ExpAMS.AmsElement.Count > 3)
                                                {
                                                    //Block-1
                                                    PDMessage _testerGoodCrcMsg = null;
                                                    PDMessage _testerPsRdyPdMsg = null;
                                                    // _testerGoodCrcMsg holds the element-2 message. The
                                                    // check below requires it to be a PS_RDY sent by the
                                                    // tester.
                                                    int testerPsrdyActGlbIndex = _amsFirstPowerProfile.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                    _testerGoodCrcMsg = (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(testerPsrdyActGlbIndex));

                                                    // Checks #5 and #7 are passed up front. The later
                                                    // steps overwrite them only when those steps fail,
                                                    // so a path that returns early leaves them passed.
                                                    valElevenTestResult.UpdateTestResult(TestResult.Passed);
                                                    valThirteenTestResult.UpdateTestResult(TestResult.Passed);

                                                    int _nextAmsIndex = _CurIterationDetails.GetNextAMSIndex(_requestAMS.AmsIndex);

                                                    int _amsSpMsgIndex = 0;
                                                    if (_nextAmsIndex == -1)
                                                        _amsSpMsgIndex = msgList.Count;
                                                    else
                                                    {
                                                        AtomicMessageSequence _nextAMS = _CurIterationDetails.amsList[_nextAmsIndex];
                                                        _amsSpMsgIndex = _nextAMS.GlobalStIndex;

                                                    }

                                                    // Otherwise checks #5 and #6 both fail, and
                                                    // _testerPsRdyPdMsg stays null, which then fails
                                                    // check #7.
                                                    if (_testerGoodCrcMsg != null && _testerGoodCrcMsg.msgType == MsgType.Ps_Rdy && _testerGoodCrcMsg.IsTesterMsg)
                                                    {
                                                        PDMessage _uutAssertion = null;
                                                        // _uutAssertion is always null at this call, so
                                                        // UUTPsrdyCheck grades check #5 as well as #6.
                                                        _testerPsRdyPdMsg = UUTPsrdyCheck(valElevenTestResult, valTwelveTestResult, _amsFirstPowerProfile, _testerGoodCrcMsg, _uutAssertion);
                                                    }
                                                    else
                                                    {
                                                        valElevenTestResult.UpdateTestResult(TestResult.Failed);
                                                        valTwelveTestResult.UpdateTestResult(TestResult.Failed);
                                                    }


                                                    // A UUT PS_RDY was found, so the first
                                                    // Source_Capabilities after the swap is looked for
                                                    // next.
                                                    if (_testerPsRdyPdMsg != null)
                                                    {

                                                        // First searches for an explicit contract
                                                        // negotiation from the Get_Sink_Cap AMS up to the
                                                        // mode's stop index. If none is found, it falls back
                                                        // to a power negotiation across the whole mode
                                                        // range.
                                                        _getDesiredAMSparam = new GetDesiredAMS_Param(_amsFirstPowerProfile.AmsIndex,
                                                  iSPAMSList, AMSName.Explicit_Contract_Negotiation_AMS, SOP_TYPE.SOP, false, false, false);
                                                        _amsFirstPowerProfile = m_ObjPD2Helper.GetDesiredAMS(_getDesiredAMSparam, false, 0, AMSStatus.Passed, false, true, AMSStatus_Secondary.None);

                                                        if (_amsFirstPowerProfile == null)
                                                        {
                                                            _getDesiredAMSparam = new GetDesiredAMS_Param(iStAMSList,
                          iSPAMSList, AMSName.Power_Negotiation_AMS, SOP_TYPE.SOP, false, false, false);
                                                            _amsFirstPowerProfile = m_ObjPD2Helper.GetDesiredAMS(_getDesiredAMSparam, true, 0, AMSStatus.Passed, false, true, AMSStatus_Secondary.None);
                                                        }
                                                        if (_amsFirstPowerProfile != null)
                                                        {
                                                            if (_amsFirstPowerProfile.ExpAMS.AmsElement.Count > 3)
                                                            {
                                                                //block2
                                                                PDMessage _uutPowerProfile = null;

                                                                int _uutPowerProfileRedundantIndex = 0, _uutPowerProfileGlobalIndex;
                                                                // GetObtIndex gives the global index of the
                                                                // Source_Capabilities element in the negotiation
                                                                // AMS. The redundant index it also returns is not
                                                                // used.
                                                                _uutPowerProfileGlobalIndex = _amsFirstPowerProfile.ExpAMS.GetObtIndex(MsgType.Source_Capabilities, out _uutPowerProfileRedundantIndex);
                                                                _uutPowerProfile = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(_uutPowerProfileGlobalIndex);
                                                                // The Source_Capabilities must come from the UUT,
                                                                // which now acts as source.
                                                                if (_uutPowerProfile != null && _uutPowerProfile.msgType == MsgType.Source_Capabilities && !_uutPowerProfile.IsTesterMsg)
                                                                {
                                                                    if (_testerPsRdyPdMsg != null)
                                                                    {
                                                                        PDMessage _uut_goodCrcMsg = null;
                                                                        int _uutElementIndex;
                                                                        bool _is_reject_msg;
                                                                        // Finds the GoodCRC that answers the UUT PS_RDY.
                                                                        // Only a GoodCRC sent by the tester lets check #7 be
                                                                        // timed. If no such GoodCRC is found, #7 keeps the
                                                                        // pass it was given earlier.
                                                                        _uut_goodCrcMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Ps_Rdy, _testerPsRdyPdMsg.ActualGlobalIndex, false, out _uutElementIndex, out _is_reject_msg);
                                                                        if (_uut_goodCrcMsg != null && _uut_goodCrcMsg.msgType == MsgType.GoodCRC && _uut_goodCrcMsg.IsTesterMsg)
                                                                        {
                                                                            // The window is exclusive at both ends: from 0.020 s
                                                                            // up to tFirstSourceCap_Max, measured from the end
                                                                            // of the GoodCRC to the start of the
                                                                            // Source_Capabilities. For example, a GoodCRC stop
                                                                            // at 3.000 s and a Source_Capabilities start at
                                                                            // 3.045 s give 0.045 s, reported as 45ms, which
                                                                            // passes when it is below the maximum.
                                                                            Double _minTframe = 20.0 / 1000, _maxTframe = PDSpecLimits.tFirstSourceCap_Max;

                                                                            double _poweroffTime = (_uutPowerProfile.dStartTime - _uut_goodCrcMsg.dStopTime);
                                                                            if ((_poweroffTime > _minTframe && _poweroffTime < _maxTframe))
                                                                            {
                                                                                valThirteenTestResult.UpdateTestResult(TestResult.Passed);
                                                                                valThirteenTestResult.UpdateTestDesc(string.Format("UUT sent SourceCap message after tSwapSourceStart(20ms) and before tFirstSourceCap max (250ms).Measured time {0:#0.######}ms", _poweroffTime * 1000));
                                                                            }
                                                                            else
                                                                            {
                                                                                valThirteenTestResult.UpdateTestResult(TestResult.Failed);
                                                                                valThirteenTestResult.UpdateTestDesc(string.Format("UUT failed to sent SourceCap message after tSwapSourceStart(20ms) and before tFirstSourceCap max (250ms).Measured time {0:#0.######}ms", _poweroffTime * 1000));
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // Reached when the negotiation AMS has three
                                                                // elements or fewer.
                                                                valThirteenTestResult.UpdateTestResult(TestResult.Failed);
                                                                valThirteenTestResult.UpdateTestDesc("Failed in Power_Negotiation");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached when neither the explicit contract AMS nor
                                                            // the power negotiation AMS was found.
                                                            valThirteenTestResult.UpdateTestResult(TestResult.Failed);
                                                            valThirteenTestResult.UpdateTestDesc("UUT failed to send SourceCap");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No UUT PS_RDY was found, so the first
                                                        // Source_Capabilities is not searched for.
                                                        valThirteenTestResult.UpdateTestResult(TestResult.Failed);
                                                    }

                                                }
                                                else
                                                {
                                                    valElevenTestResult.UpdateTestDesc("Tester failed to respond UUT message");
                                                    valElevenTestResult.UpdateTestResult(TestResult.Warning);
                                                }

                                            }
                                        }

                                    }
                                }
                                else
                                {

                                    // Without an FR swap AMS, check #1 passes only when the VIF
                                    // declares FR swap not supported. A supported value fails it,
                                    // and a missing parameter fails it with a request to load the
                                    // VIF.
                                    if (frSwapSinkCapabilities != null)
                                    {
                                        if (frSwapSinkCapabilities.Value != FRSwap.NotSupported)
                                        {
                                            valSevenTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                        else
                                        {
                                            valSevenTestResult.UpdateTestResult(TestResult.Passed);
                                        }
                                    }
                                    else
                                    {
                                        valSevenTestResult.UpdateTestResult(TestResult.Failed);
                                        valSevenTestResult.UpdateTestDesc("The VIF parameter FR_Swap_Type_C_Current_Capability_As_Initial_Sink not found.Please load the proper VIF file");
                                    }
                                }
                                // All eight results are offered in ID order; AddTestResult drops
                                // any that are still Non_Applicable.
                                AddTestResult(strMappedTestResult, valSevenTestResult);
                                AddTestResult(strMappedTestResult, valEightTestResult);
                                AddTestResult(strMappedTestResult, valNineTestResult);
                                AddTestResult(strMappedTestResult, valTenTestResult);
                                AddTestResult(strMappedTestResult, valElevenTestResult);
                                AddTestResult(strMappedTestResult, valTwelveTestResult);
                                AddTestResult(strMappedTestResult, valThirteenTestResult);
                                AddTestResult(strMappedTestResult, valFourteenTestResult);
                            }
                            else
                            {
                                // When the condition does not apply, only check #1 is offered,
                                // next to the reason the applicability check wrote into the mapped
                                // result.
                                AddTestResult(strMappedTestResult, valSevenTestResult);
                            }



                        }
                    }
                    // Added to the base result once for each mode index, after the Rev 3.0 branch.
                    baseTestResult.AddTest(strMappedTestResult);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Grades the UUT PS_RDY that should follow the tester PS_RDY. Element 3 of the AMS is
        /// taken as the UUT PS_RDY, and its start time minus the tester message's stop time must be
        /// below tFRSwapCompleteInS. Check #5 is touched only when uutAssertion is null. Returns
        /// the UUT message, which the caller then uses to find the GoodCRC reply, or null when
        /// element 3 has no message.
        /// </summary>
        private PDMessage UUTPsrdyCheck(PDTestResult valFiveTestResult, PDTestResult valSixTestResult, AtomicMessageSequence curAMS,
             PDMessage testerPsRdyPdMsg, PDMessage uutAssertion)
        {
            var uutPsrdyIndex = curAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
            PDMessage uutpsrdypkt = (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(uutPsrdyIndex));
            // With no message at element 3, check #6 fails, along with #5 when no assertion was
            // passed in. The null return stops the caller from searching for the
            // Source_Capabilities.
            if (uutpsrdypkt == null)
            {
                if (uutAssertion == null)
                {
                    valFiveTestResult.UpdateTestResult(TestResult.Failed);
                }
                valSixTestResult.UpdateTestResult(TestResult.Failed);

                return null;
            }
            if (uutAssertion == null)
            {
                valFiveTestResult.UpdateTestResult(TestResult.Passed);
            }

            // Measured in seconds. For example, a tester PS_RDY ending at 2.000 s and a UUT PS_RDY
            // starting at 2.012 s give 0.012 s, which passes against the 15 ms stated in the
            // message text.
            double time_diff = (uutpsrdypkt.dStartTime - testerPsRdyPdMsg.dStopTime);
            if (time_diff < PDSpecLimits.tFRSwapCompleteInS)
            {
                valSixTestResult.UpdateTestDesc(string.Format("{0} sent PS_RDY message within tFRSwapComplete (15ms). Measured time {1:#0.######}s", OriginType.UUT.DeclaredName(), time_diff));
                valSixTestResult.UpdateTestResult(TestResult.Passed);
            }
            else
            {
                valSixTestResult.UpdateTestDesc(string.Format("{0} failed to send PS_RDY message within tFRSwapComplete (15ms). Measured time {1:#0.######}s", OriginType.UUT.DeclaredName(), time_diff));
                valSixTestResult.UpdateTestResult(TestResult.Failed);
            }

            return uutpsrdypkt;
        }
        //AddTestResult- children is null not required to check
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            // Attaches a child result to a parent unless the parent is null, the child is null, or
            // the child is still Non_Applicable. Exceptions are only logged.
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.Non_Applicable)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }
        }
        /// <summary>
        /// Decides whether a test condition's checks run. It returns true unless one of the cases
        /// below writes a reason into the mapped result and returns false. Conditions not listed
        /// stay applicable, and an exception is logged while the value stands as set so far.
        /// </summary>
        private bool UpdateTestResult_Applicability(PDTestResult rev3ChkdSnkTestResult,
            PDTestResult baseTestResult, PDM_TestConditions CurrentTestCondition, int iStAMS, int iSpAMS, List<PDMessage> currentTestConditionMsgList)
        {
            bool ret_val = true;
            try
            {
                switch (CurrentTestCondition)
                {
                    case PDM_TestConditions.SinkAssrtFRS_FRSwapToInitRcvrTestProc:

                        // A null from the VIF becomes NA. NA is not Enabled, so the EPR entry
                        // search is skipped and the condition stays applicable.
                        eprSupportedAsSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Port_EPR_Supported_as_Sink) ?? Status.NA;
                        if (eprSupportedAsSink == Status.Enabled)
                        {
                            GetDesiredAMS_Param _getDesiredAMSparam = new GetDesiredAMS_Param(iStAMS,
                                            iSpAMS, AMSName.EPR_Mode_Entry_AMS, SOP_TYPE.SOP, false, false, false);

                            // Finds a passed EPR_Mode_Entry AMS in the mode's range. If the VIF
                            // claims EPR sink support but none was seen, the condition is marked
                            // Incomplete and is not graded.
                            var _amsForEprEnter = m_ObjPD2Helper.GetDesiredAMS(_getDesiredAMSparam, false, 0, AMSStatus.Passed, true, true, AMSStatus_Secondary.None);
                            //if there is no AMS, then EPR is not supported
                            if (_amsForEprEnter == null)
                            {
                                rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Incomplete);
                                rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0}: EPR Mode Enter AMS not found and VIF field {1} is set as {2}.", OriginType.UUT.DeclaredName(), USB_PD_Module_C2_Enums.VIF_Port_EPR_Supported_as_Sink.DeclaredName(), eprSupportedAsSink?.DeclaredName()), -1);
                                ret_val = false;
                            }
                        }
                        break;
                    case PDM_TestConditions.DUT_GetSinkCap_WithFRS_OptSnkPDO:
                        // This condition applies only when the UUT requested the second PDO, as
                        // decided by CheckRev3ChkdSnkHivApplicability.
                        ret_val = CheckRev3ChkdSnkHivApplicability(rev3ChkdSnkTestResult, currentTestConditionMsgList);
                        break;
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }
            return ret_val;
        }

        /// <summary>
        /// Appends the ObjectPosition value of each Request message to the given list, in list
        /// order. For example, requests for positions 1 and then 2 add 1.0 and 2.0. An exception is
        /// logged, and the positions appended before it stay in the list.
        /// </summary>
        public void UpdateRequestDataIntoList(List<PDMessage> requestMsgList, ref List<double> requestObjectPositionCount)
        {
            try
            {
                if (requestMsgList.Count > 0)
                {
                    for (int i = 0; i < requestMsgList.Count; i++)
                    {

                        PDOElement _element;
                        UsbPDHelper.TryGetPayloadMsgElement(requestMsgList[i].PdoList, PDOEnum.ObjectPosition, out _element);
                        requestObjectPositionCount.Add(_element.DecValue);
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Returns true only when all of these hold: the VIF lists more than one sink PDO and at
        /// least one source PDO, and one fixed sink PDO lies above 5 and up to 20 V. The tester's
        /// Source_Capabilities before the procedure start marker must have two PDOs, and a UUT
        /// Request up to that point must choose object position 2. Each failed condition writes NA,
        /// Warning or Incomplete with a reason, and an exception returns false.
        /// </summary>
        private bool CheckRev3ChkdSnkHivApplicability(PDTestResult rev3ChkdSnkTestResult, List<PDMessage> currentTestConditionMsgList)
        {
            bool result = false;
            try
            {
                //Blk18
                var snkPdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                var srcPdos = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                VIFElementClass vifElement = null;
                if (snkPdos.Count > 1 && srcPdos.Count >= 1)
                {
                    double tMinMinVoltageInV = 5;
                    double tMaxMaxVoltageInV = 20;

                    bool found = false;
                    // Stops at the first fixed-supply sink PDO whose voltage is above 5 and at
                    // most 20. PDOs of other supply types give no voltage element and are passed
                    // over. For example, a 5 V fixed PDO fails the strict lower bound, while a 9 V
                    // fixed PDO matches.
                    foreach (var pdo in snkPdos)
                    {
                        var vifPdo = pdo.Value;
                        PowerSupplyType? spr = pdo.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_Snk_PDO_Supply_Type);
                        vifElement = spr == PowerSupplyType.FixedSupply ? vifPdo.GetVifElement(USB_PD_Module_C2_Enums.VIF_Snk_PDO_Voltage) : null;
                        found = (vifElement != null && vifElement.DecodedVal > tMinMinVoltageInV && vifElement.DecodedVal <= tMaxMaxVoltageInV);
                        if (found)
                        {
                            break;
                        }
                    }
                    if (found)
                    {
                        int _hivPdoObjectPostion = 2;
                        List<double> requestObjectPosition = new List<double>();

                        // When no procedure start marker is found, the capability and Request
                        // searches are skipped. The PDO count then stays 0, which leads to the
                        // Warning branch.
                        var testProcStartMsg = currentTestConditionMsgList.Find(x => (int)x.msgTypeSec == 157); //128 + (29 (SinkAssrtFRS_FRSwapToInitRcvrTestProc))
                        // Find takes the first Source_Capabilities sent by the tester at or before
                        // the marker; the Request search collects every UUT Request in the same
                        // span.
                        var _testerSinkCapMsg = testProcStartMsg != null ? currentTestConditionMsgList.Find(x => x.msgType == MsgType.Source_Capabilities && x.IsTesterMsg && x.ActualGlobalIndex <= testProcStartMsg.ActualGlobalIndex) : null;
                        var _uutrequestMsg = testProcStartMsg != null ? currentTestConditionMsgList.FindAll(x => x.msgType == MsgType.Request && !x.IsTesterMsg && x.ActualGlobalIndex <= testProcStartMsg.ActualGlobalIndex) : null;
                        var testerSinkCapMsgPDOCount = _testerSinkCapMsg != null ? _testerSinkCapMsg.PdoList.Count : 0;
                        
                        // The PDO count is compared for equality with 2, so a count of 1 or 3 also
                        // takes the Warning branch.
                        if (testerSinkCapMsgPDOCount == _hivPdoObjectPostion)
                        {
                            // _uutrequestMsg is non-null here, because a PDO count of 2 requires
                            // the marker to exist. For example, requests for positions 1 and then
                            // 2 give [1, 2], which contains 2 and makes the condition applicable.
                            UpdateRequestDataIntoList(_uutrequestMsg, ref requestObjectPosition);
                            if (!requestObjectPosition.Contains(_hivPdoObjectPostion))
                            {
                                rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Incomplete);
                                rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0}: does not select the second PDO .", OriginType.UUT.DeclaredName()));
                            }
                            else
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            rev3ChkdSnkTestResult.UpdateTestResult(TestResult.Warning);
                            rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0} {1} message does not contains at least the two PDO.",
                           OriginType.TestSystem.DeclaredName(), MsgType.Source_Capabilities.DeclaredName()));
                        }
                    }
                    else
                    {
                        rev3ChkdSnkTestResult.UpdateTestDesc(string.Format("{0} VIF file does not have SPR range.", OriginType.UUT.DeclaredName()));
                        rev3ChkdSnkTestResult.UpdateTestResult(TestResult.NA);
                    }
                }
                else
                {
                    rev3ChkdSnkTestResult.UpdateTestDesc("This test condition is not applicable for only one Sink PDO.");
                    rev3ChkdSnkTestResult.UpdateTestResult(TestResult.NA);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp, DebLogIdentifier.None);
            }
            return result;
        }
        #endregion

       
        
        #endregion

    }
}
