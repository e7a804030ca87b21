/*
 * Scans a captured USB PD stream for Get_Source_Cap message sequences started by the unit under
 * test and records failures against two assertions, using VIF data to decide applicability and
 * expected field values. The error elements and assertion results are shared fields created by
 * InitTestRes, so it has to run before Validate, UpdateCommonTestDesc and AddTesttoMain; if it has
 * not, their null fields throw and the exception is only logged. Validate and the step helpers add
 * packet indices and descriptions to those elements. UpdateCommonTestDesc then turns each element
 * group into an assertion verdict, and AddTesttoMain publishes the groups and verdicts.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// Common procedure for Get_Source_Cap sequences that the DUT initiates, checked per supported
    /// PD mode on port A.
    /// </summary>
    class COMMON_PROC_PD_2_UUT_Sent_Get_Source_Cap:CommonProcedure
    {
        #region Variable

        /// <summary>
        /// Per-assertion results, created in InitTestRes and given a verdict in
        /// UpdateCommonTestDesc.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;

        //Assert-COMMON.PROC.PD.2#1
        PD_Error_Element BefBU = null;
        /// <summary>
        /// Error elements that collect packet indices and descriptions; each one is placed in
        /// ErrAsrt1 or ErrAsrt2 by InitTestRes.
        /// </summary>
        PD_Error_Element InNonInterruptible = null;
        PD_Error_Element PDPortTypeValidation = null;
        PD_Error_Element TstrSRC = null;
        PD_Error_Element TstrSnkOnly = null;
        PD_Error_Element TstrSNKDRP = null;        

        //Assert-COMMON.PROC.PD.2#2
        PD_Error_Element DUTResp = null;

        /// <summary>
        /// Created once in the constructor rather than in InitTestRes, so each InitTestRes call
        /// appends another set of elements to the same lists.
        /// </summary>
        List<PD_Error_Element> ErrAsrt1 = null;
        List<PD_Error_Element> ErrAsrt2 = null;

        #endregion

        public COMMON_PROC_PD_2_UUT_Sent_Get_Source_Cap(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) :base(objConfigHelper, objValHelper)
        {
            ErrAsrt1 = new List<PD_Error_Element>();
            ErrAsrt2 = new List<PD_Error_Element>();
        }

        /// <summary>
        /// Both properties are reassigned with fresh objects by every InitTestRes call.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Reaches the per-mode scan only when the message search succeeds, the DUT is not a cable,
        /// and the VIF supplies a DUT type and sink PDOs; each failed precondition sets
        /// ValidationResult instead.
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                bool _updateRes = false;

                // The helper reports through the ref flag whether the stream holds the requested
                // message; nothing below runs when it comes back false.
                m_ObjValHelper.IsSpecificMsgFound(ref _updateRes,
                          MsgType.DataMsg,
                          false,
                          VDM_CMD.EnterMode,
                          VDM_CMD_Type.INIT,
                          MsgTypeSec.AttentionVDM);



                UpdateTestRes = _updateRes;
                if (_updateRes)
                {
                    // Null when the VIF does not provide a DUT type, which sends control to the
                    // VIF-missing failure below.
                    USBPDDeviceType? DUTType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_DutType);
                    // Checked before VIF presence, so a cable DUT gets NotApplicable even with no
                    // VIF loaded.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Cable)

                    {
                        ValidationResult.UpdateTestResult(TestResult.NotApplicable);
                        ValidationResult.UpdateTestDesc("DUT type is cable", -1, true);
                    }
                    else if (ModuleHelper.IsVIFLoaded == false || DUTType == null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Fail);
                        ValidationResult.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc, -1, false);
                    }
                    else
                    {
                        // Copied to a list so that ModeIndexList[loop].Value gives the mode
                        // details for the same position that GetAMSStSpInd is asked about.
                        List<KeyValuePair<int, PDModeDetails>> ModeIndexList = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                        List<AtomicMessageSequence> UUTStrmAMSList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                        // Sink PDOs keyed by integer position; Step2C2Validation looks them up as
                        // list position plus one.
                        Dictionary<int, VIFComplexType> VIFSnkPdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                        // Set to -1 so a range that GetAMSStSpInd does not fill in counts as
                        // missing.
                        int _stAMSInd = -1, _SpAMSInd = -1;

                        if (VIFSnkPdo == null)
                        {
                            ValidationResult.UpdateTestResult(TestResult.Fail);
                            ValidationResult.UpdateTestDesc("VIF field Sink PDO is missing", -1, true);
                        }
                        else
                        {

                            int loop = 0;
                            // One pass for each supported PD mode, indexed from 0.
                            while (loop < ModeIndexList.Count)
                            {
                                // The lookup does not depend on loop, so a matching skip-all entry
                                // skips every mode and its absence lets every mode through.
                                ComValIgnMod _objIgnElement = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == ComValType && x.ConditionID ==  SkipCondition.PdRev3AttachedToSrc && x.SkipAll == true);
                                if (_objIgnElement != null)
                                {

                                }
                                else
                                {
                                    // Negative start or stop means the mode has no message range,
                                    // which goes to the else branch below.
                                    m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(loop, out _stAMSInd, out _SpAMSInd, UUTStrmAMSList, false);
                                    if (_stAMSInd >= 0 && _SpAMSInd >= 0)
                                    {


                                        /*************Assertion Start************/
                                        for (int i = _stAMSInd; i <= _SpAMSInd; i++)
                                        {

                                        
                                             // Asks for the next Get_Source_Cap sequence from i up
                                             // to the mode's stop index.
                                             GetDesiredAMS_Param _param = new GetDesiredAMS_Param(i, _SpAMSInd, AMSName.GetSourceCap);

                                                // Null here means no further matching sequence
                                                // remains in this mode's range.
                                                AtomicMessageSequence _amsDUTSent_GSC = m_ObjValHelper.GetDesiredAMS(_param, false,ExpValueType.Any,AMSStatus.None,false,true, AMSStatus_Secondary.SearchPktInRepPD);


                                            if (_amsDUTSent_GSC == null)
                                            {
                                                // Ends the scan of this mode; the while loop moves
                                                // on to the next one.
                                                break;
                                            }
                                            else
                                            {
                                                // The returned index replaces i, so the for-loop
                                                // increment continues the search one past it; BefBU
                                                // and InNonInterruptible are handed to the helper
                                                // together with this sequence.
                                                i = m_ObjValHelper.BeforePDCandInterruptibleCheck(UUTStrmAMSList, loop, _amsDUTSent_GSC, BefBU, InNonInterruptible, _stAMSInd, ModeIndexList[loop].Value);

                                                #region DUT Type check

                                                if (DUTType == USBPDDeviceType.Provider_Only)
                                                {
                                                    // A provider-only DUT is flagged at the packet of
                                                    // the sequence's first element, matching the element
                                                    // text about a source-only DUT initiating.
                                                    PDPortTypeValidation.AddMessageInd(_amsDUTSent_GSC.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                                }

                                                #endregion DUT Type check

                                                //Tester responce
                                                int _testerRespPktIndex = _amsDUTSent_GSC.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                // Element 1 of the sequence is the tester's
                                                // response, fetched from port A's full message list
                                                // by its obtained index.
                                                PDMessage _testerRespMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(_testerRespPktIndex);

                                                // The mode's own tester role takes precedence; the
                                                // global role is used only when the mode says Any,
                                                // e.g. mode Any with global SNK gives SNK.
                                                TesterPowerRole _finalTstrPwrRole = m_ObjValHelper.TstrPowerRole;
                                                if (ModeIndexList[loop].Value.TstPwrRle != TesterPowerRole.Any)
                                                    _finalTstrPwrRole = ModeIndexList[loop].Value.TstPwrRle;

                                                // Only when the tester responds as a sink, with or
                                                // without dual-role power, is a DUT reply expected
                                                // as element 2.
                                                if (_testerRespMsg != null && (_finalTstrPwrRole == TesterPowerRole.SNK || _finalTstrPwrRole == TesterPowerRole.SNKwithDRPwr))
                                                {

                                                    int _dutRespPktIndex = _amsDUTSent_GSC.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                    PDMessage _dutRespMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(_dutRespPktIndex);
                                                    // With no DUT reply, the tester response's global
                                                    // index is recorded so the report points at the
                                                    // unanswered message.
                                                    if (_dutRespMsg == null)
                                                    {
                                                        DUTResp.AddMessageInd(_testerRespMsg.ActualGlobalIndex);
                                                    }

                                                }


                                            }



                                        }


                                    }
                                    else
                                    {
                                        // No message range exists for this mode, so index 0 is
                                        // recorded along with the description.
                                        BefBU.AddMessageInd(0);
                                        BefBU.AddErrorDescription("Message sequence is missing");
                                    }


                                    
                                }
                            
                                loop++;
                            }
                        }

                    }
                }
                
            }
            catch (Exception ex)
            {
                // Logged and not rethrown; whatever indices were recorded before the exception
                // remain in the elements.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


       /// <summary>
       /// Compares fields of the tester response against fixed values and VIF-derived values,
       /// recording each mismatch in TstrSNKDRP.
       /// </summary>
       private void Step2Ci1Validation(Dictionary<int,VIFComplexType> VIFSnkPdo, PDMessage TstrResp)
        {
            try
            {
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.PDOType, 0, TstrResp);
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.ExternalPower, 1, TstrResp);
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.UnchunkedExtendMsg, 0, TstrResp);
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.ExtendedPDO, 1, TstrResp);

                //< -Unconstrained - power: must be initialised to 0 and then, if State 1 of the [VIF] is Set, to 1.
                double _unconstPDO = 0;
                // The expected value is 1 only when VIF State1 reads Active; any other value
                // leaves it 0.
                if (((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_State1)).GetValueOrDefault()==Status.Active)
                    _unconstPDO = 1;
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.UnconstrianedPower, _unconstPDO, TstrResp);

                //< -Fast Role Swap current must be initialised to 0 and then, if State 5 of the[VIF] is Set, then set to 1.
                double _FRSwapPDO = 0;
                // Same pattern as above for the fast role swap field, driven by VIF State5.
                if (((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_State5)).GetValueOrDefault()==Status.Active)
                    _FRSwapPDO = 1;
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.FRSwapCurrent, _FRSwapPDO, TstrResp);

                //< -Shall be 0.
                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.Reserv, 0, TstrResp);

                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.VoltageinUnitsof50mv, 0, TstrResp);

                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.VoltageinUnitsof100mv, 5, TstrResp);

                // Reads VIF sink PDO key 1; a missing key throws and is only logged, while a
                // missing voltage element leaves the expected value at 0.
                VIFElementClass _PDValue = VIFSnkPdo[1].GetVifElement(USB_PD_Module_C2_Enums.VIF_PDVoltage);
                double _2volt100mVal = 0;//default
                if (_PDValue != null)
                    _2volt100mVal = _PDValue.DecodedVal;

                m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.VoltageinUnitsof200mv, _2volt100mVal, TstrResp);


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Turns each group into a verdict: NotApplicable when none of its elements holds an index,
        /// Pass otherwise; the mapping call then attaches the recorded packets and descriptions.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Finds the first element of each group that recorded at least one packet index.
                PD_Error_Element _checkErrA1 = ErrAsrt1.Find(x => x.MsgInd.Count > 0);
                PD_Error_Element _checkErrA2 = ErrAsrt2.Find(x => x.MsgInd.Count > 0);

                if (_checkErrA1 == null)
                    Assertion_1.UpdateTestResult(TestResult.NotApplicable);
                else
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                MapPDPacketandErrorDescToTestResult(Assertion_1, ErrAsrt1);

                if (_checkErrA2 == null)
                    Assertion_2.UpdateTestResult(TestResult.NotApplicable);
                else
                    Assertion_2.UpdateTestResult(TestResult.Pass);

                MapPDPacketandErrorDescToTestResult(Assertion_2, ErrAsrt2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void InitTestRes()
        {
            try
            {
                // Builds fresh result containers; the error lists themselves are not cleared here.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.UUT_Sent_Get_Source_Cap);
                ValidationResult = new PDTestResult(CommonValTypeEn.UUT_Sent_Get_Source_Cap.DeclaredName(), "");

                //Assert 1:COMMON.PROC.PD.2#1
                Assertion_1 = new PDTestResult("Validate Get source capabilities message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = @"COMMON.PROC.PD.2#1";

                // Elements created with an empty name get their text through the description ID.
                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BefBU_Validation_Failure);

                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.InNonInterruptibleAMSCheck_Failed);
               
                PDPortTypeValidation = new PD_Error_Element("Initiated by Source only DUT");
                PDPortTypeValidation.UpdateDescriptionID(CommonProcedure_PD_Error.PDPortTypeValidation);

                TstrSnkOnly = new PD_Error_Element("Tester Resp-SNK only");
                TstrSnkOnly.UpdateDescriptionID(CommonProcedure_PD_Error.Step2C1_TstrResp_SNKOnly);

                TstrSNKDRP = new PD_Error_Element("Tester Resp - SNK with Dual Role Power");
                TstrSNKDRP.UpdateDescriptionID(CommonProcedure_PD_Error.Step2C2_TstrResp_SNKDRDO);

                // Assertion 1 groups the bring-up, non-interruptible, port-type and both
                // sink-response elements.
                ErrAsrt1.Add(BefBU);
                ErrAsrt1.Add(InNonInterruptible);
                ErrAsrt1.Add(PDPortTypeValidation);

                ErrAsrt1.Add(TstrSnkOnly);
                ErrAsrt1.Add(TstrSNKDRP);


                //Assert 2: COMMON.PROC.PD.2#2
                Assertion_2 = new PDTestResult("DUT's Request message validation", "");
                Assertion_2.TestAssertionDesc = @"COMMON.PROC.PD.2#2";

                TstrSRC = new PD_Error_Element("Tester Resp-SRC");
                TstrSRC.UpdateDescriptionID(CommonProcedure_PD_Error.Step2C1_TstrResp_SRC);

                DUTResp = new PD_Error_Element("DUT should respond with Request");
                DUTResp.UpdateDescriptionID(CommonProcedure_PD_Error.AMS_NOT_FOUND);

                // Assertion 2 groups the source-response and missing DUT-reply elements.
                ErrAsrt2.Add(TstrSRC);
                ErrAsrt2.Add(DUTResp);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Hands both error groups to the common element list and adds the two assertions as
        /// sub-results of ValidationResult.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt1);
                ObjErrResults_EleLst.AddCommChkElement(ErrAsrt2);

                ValidationResult.AddTest(Assertion_1);
                ValidationResult.AddTest(Assertion_2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

       
        /// <summary>
        /// Compares each tester PDO from list position 1 onward with the VIF sink PDO at key
        /// position+1; with 3 PDOs, positions 1 and 2 are checked against VIF keys 2 and 3.
        /// </summary>
        private void Step2C2Validation(Dictionary<int,VIFComplexType> VIFSnkPdo, PDMessage TstrResp,PD_Spec_Revision SpecRev)
        {
            try
            {
                if (TstrResp != null && VIFSnkPdo!=null)
                {
                    
                    int _start = 1;
                    while (_start < TstrResp.PdoList.Count)
                    {
                        VIFComplexType _objVif = null;
                        if (VIFSnkPdo.ContainsKey(_start+1))
                        {
                            _objVif = VIFSnkPdo[_start + 1];
                            // The VIF supply type, cast to int, is the expected PDO type for this
                            // position.
                            PowerSupplyType _supType = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_SuplyType);
                            m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.PDOType, (int)_supType, TstrResp, _start + 1);

                            PDOElement _FixedAPDO_PDTYpe = TstrResp.PdoList[_start].GetPDOElement(PDOEnum.PDOType);

                            // Before Rev 3.x a PDO type value of 3 is reported as an unexpected
                            // APDO, and the remaining field checks for that PDO are skipped.
                            if (SpecRev != SelvaDex.PD_Spec_Revision.Rev_3_x && _FixedAPDO_PDTYpe.ParamValue == 3)
                            {
                                TstrSNKDRP.AddMessageInd(TstrResp.ActualGlobalIndex);
                                TstrSNKDRP.AddErrorDescription("Unexpected APDO");
                            }
                           else
                            {
                                // Battery, variable and programmable supplies have their dual-role
                                // power and USB suspend fields checked against the VIF.
                                if (_supType == PowerSupplyType.Battery ||
                                    _supType == PowerSupplyType.VariableSupply_NonBatt ||
                                    _supType == PowerSupplyType.ProgrammablePowerSupply)
                                {
                                     VIFElementClass _VIFElement = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_DRPwr);
                                    m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.DualRolePower, _VIFElement.DecodedVal, TstrResp,_start+1);

                                    VIFElementClass _VIFElement2 = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_USBSuspend);
                                    m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.USBSuspSupport, _VIFElement2.DecodedVal, TstrResp,_start+1);
                                }

                                // Fixed, variable and programmable supplies compare the 200
                                // mV-unit field with the VIF PD voltage.
                                if(_supType== PowerSupplyType.FixedSupply ||
                                    _supType == PowerSupplyType.VariableSupply_NonBatt ||
                                    _supType == PowerSupplyType.ProgrammablePowerSupply)
                                {
                                    VIFElementClass _VIFElement = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_PDVoltage);
                                    m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.VoltageinUnitsof200mv, _VIFElement.DecodedVal, TstrResp,_start+1);
                                }

                                // Fixed supplies compare the 100 mV-unit field with the VIF
                                // dual-role data value; batteries compare the highest data
                                // capability bit.
                                if (_supType == PowerSupplyType.FixedSupply)
                                {
                                    VIFElementClass _VIFElement = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_DRData);
                                    m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.VoltageinUnitsof100mv, _VIFElement.DecodedVal, TstrResp,_start+1);
                                }
                                else if (_supType == PowerSupplyType.Battery)
                                {
                                    VIFElementClass _VIFElement2 = _objVif.GetVifElement(USB_PD_Module_C2_Enums.VIF_HDataCap);
                                    m_ObjValHelper.CheckPDOElement(TstrSNKDRP, PDOEnum.HighestDataCapabilityBit, _VIFElement2.DecodedVal, TstrResp, _start + 1);
                                }
                                    
                            }

                        }
                        else
                        {
                            // No VIF entry for this position: the error is recorded at index 0 and
                            // the loop continues with the next PDO.
                            TstrSNKDRP.AddMessageInd(0);
                            TstrSNKDRP.AddErrorDescription("VIF value is missing");
                        }
                        


                        ++_start;
                    }





                }
                else
                {
                    // Without a tester response or VIF sink PDOs no PDO can be compared, so a
                    // single error is recorded.
                    TstrSNKDRP.AddMessageInd(0);
                    TstrSNKDRP.AddErrorDescription("Request message/VIF value is missing");
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, an exception here is also recorded as an error, for
                // example when a VIF element needed for DecodedVal is absent.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                TstrSNKDRP.AddMessageInd(0);
                TstrSNKDRP.AddErrorDescription("VIF value is missing");
            }
        }
    }
}
