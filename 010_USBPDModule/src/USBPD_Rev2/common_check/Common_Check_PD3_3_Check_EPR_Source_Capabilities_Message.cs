/*
 * Checks every EPR_Source_Capabilities message that the device under test sends on port A against
 * the loaded VIF data and the PD field rules, and records each failure in one of eleven error
 * buckets. InitTestRes must run first, because it creates ValidationResult, Assertion1 and the
 * Err_ buckets that every other method writes to. Validate walks the captured message list in
 * order and remembers the latest cable Discover Identity ACK. Each DUT EPR source cap that its AMS
 * names as the obtained message then goes through the first-PDO checks, the per-PDO comparison
 * with the VIF source PDOs, and the ordering, duplicate and power-rule checks.
 * UpdateCommonTestDesc turns the buckets into a pass or fail on Assertion1, and AddTesttoMain
 * hands the buckets and the assertion to the shared result objects.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// <Title> COMMON.CHECK.PD3.3: EPR_Source_Capabilities Message Check </Title>
    /// <Description>
    /// According to USB PD spec R3.1 Version 1.8, section 6.5.15.2, The EPR_Source_Capabilities Message shall be 
    /// sent by a Port in response to being asked by a Port Partner that is supporting EPR and that has entered 
    /// the USB PD EPR Mode. This check is to ensure that all EPR_Source_Capabilities Message from DUT is compliant with PD R3.0 Spec.
    /// </Description>
    internal class Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message : CommonCheck
    {
        /// <summary>
        /// Created in InitTestRes and filled with ErrLst by AddTesttoMain.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        /// <summary>
        /// Created in InitTestRes, so Validate and every step's catch block need InitTestRes to
        /// have run before they can record an Incomplete result or a description.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// The single assertion for this check. UpdateCommonTestDesc sets it to Pass or Fail
        /// depending on whether any error bucket recorded a message index.
        /// </summary>
        PDTestResult Assertion1 = null;

        /// <summary>
        /// Each bucket collects message indices and error descriptions, and InitTestRes gives each
        /// one its title. Err_2 covers the data object count, Err_3 the fields of the first PDO,
        /// Err_4 the flag bits of later fixed PDOs, Err_5 the PPS reserved bits, Err_6 PDP and
        /// power rules, Err_7 consistency with the VIF and max current, Err_8 ordering, and Err_9
        /// to Err_11 duplicate voltages.
        /// </summary>
        PD_Error_Element Err_1 = null;
        PD_Error_Element Err_2 = null;
        PD_Error_Element Err_3 = null;
        PD_Error_Element Err_4 = null;
        PD_Error_Element Err_5 = null;
        PD_Error_Element Err_6 = null;
        PD_Error_Element Err_7 = null;
        PD_Error_Element Err_8 = null;
        PD_Error_Element Err_9 = null;
        PD_Error_Element Err_10 = null;
        PD_Error_Element Err_11 = null;
        /// <summary>
        /// Holds Err_1 to Err_11 in that order once InitTestRes has run. UpdateCommonTestDesc
        /// searches it and AddTesttoMain passes it on.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;

        public Common_Check_PD3_3_Check_EPR_Source_Capabilities_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            // The list exists from construction so that UpdateCommonTestDesc and AddTesttoMain
            // have a list to use; InitTestRes only appends to it.
            ErrLst = new List<PD_Error_Element>();
        }

        /// <summary>
        /// The parameters IsTestCaseVal, StInd and SpInd are not read here, and the whole capture
        /// is always scanned. Validation runs only when the capture holds a DUT EPR source cap, the
        /// mode is not AVS, the VIF field EPR_Supported_as_Sink is Supported and the needed VIF
        /// port fields are present. Each qualifying message is then passed through the step methods
        /// in a fixed order.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // When no DUT EPR source cap exists in the capture, nothing is validated and
                // ValidationResult is left as InitTestRes created it.
                if (IsSequenceFound() == true)
                {
                    // A PdAvsMode capture marks the result Incomplete with the shared mode
                    // description and skips every check.
                    if (m_ObjValHelper.m_SupportedPDModes_Details.SuppMode == SupportedPDMode.PdAvsMode)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc(PDValidationHelper.PDModeErrorDescription);
                    }
                    else
                    {
                        // The VIF static port fields are read once for the whole run. srcPowTy and
                        // pdp_Source are used only for the presence test in CheckVIFRequirements,
                        // while the other fields also feed the step methods.
                        Port_SRC_Power_Type? srcPowTy = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PortSupplyType);
                        VIFElementClass numSrcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PortNumSourcePDOs);
                        Status? usbSusCleared = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBSuspendMayBeCleared);
                        Status? unconsPow = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UnconstrainedPower);
                        Status? usbCommCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBCommCapable);
                        Status? unchunkedExtSup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UnchunkedExtSupported);
                        VIFElementClass pdp_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PDPowerAsSource);

                        // When Step1Validation returns false, Validate ends without adding a
                        // result description.
                        bool bProceedValidation = Step1Validation();

                        if (bProceedValidation == true)
                        {
                            // Returns false, after setting Incomplete with its own description,
                            // when the VIF is not loaded or any of the seven fields read above is
                            // null.
                            bProceedValidation = CheckVIFRequirements(srcPowTy, numSrcPDOs, usbSusCleared, unconsPow, usbCommCap,
                                unchunkedExtSup, pdp_Source, bProceedValidation);

                            if (bProceedValidation)
                            {
                                List<KeyValuePair<int, PDModeDetails>> lstPDModeInd = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                                // This is the same list that the loop indexes below, so Count and
                                // the index i refer to a single sequence in capture order.
                                List<PDMessage> TotalMessages = m_ObjConfigHelper.StrmServ.m_objCClinestreamer_PortA.TotalmsgList;
                                // Holds the most recent cable Discover Identity ACK seen so far in
                                // the loop, so each EPR source cap is checked against the cable
                                // response captured before it. While it is null, CheckMaxCurrent
                                // skips its current comparisons.
                                PDMessage msgVDM_SOP1_DUT = null;
                                // Passed as true to Step3A_3H, where it selects the branch that
                                // checks the unchunked bit against the VIF.
                                bool bIsFirstSourceCap_DUT = true;

                                for (int i = 0; i < TotalMessages.Count; i++)
                                {
                                    PDMessage msgDUTSrcCap = m_ObjConfigHelper.StrmServ.m_objCClinestreamer_PortA.TotalmsgList[i];

                                    // A cable identity response is a VDM with the Discover
                                    // Identity command and Responder ACK type on any SOP type
                                    // other than SOP.
                                    if (msgDUTSrcCap.msgType == MsgType.Vendor_Defined_Message && msgDUTSrcCap.vdmCmd == VDM_CMD.Discover_Identity 
                                                                                               && msgDUTSrcCap.vdmCmdType == VDM_CMD_Type.Responder_ACK
                                                                                               && msgDUTSrcCap.sopType != SOP_TYPE.SOP)
                                    {
                                        msgVDM_SOP1_DUT = msgDUTSrcCap;
                                    }
                                    else if (msgDUTSrcCap.msgType == MsgType.EPR_Source_Capabilities && msgDUTSrcCap.IsTesterMsg == false)
                                    {
                                        // Counts every DUT EPR source cap reached here, including
                                        // those later skipped for a missing AMS or element. The
                                        // total is logged in the finally block.
                                        TotalPacketsValidated++;
                                        // Looks up the atomic message sequence that contains this
                                        // message by its global index.
                                        AMS_validation.AtomicMessageSequence AMSObt = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, msgDUTSrcCap.ActualGlobalIndex);
                                        if (AMSObt != null)
                                        {
                                            // GetObtIndex reports -1 when the expected AMS has no
                                            // obtained element of this message type.
                                            AMSObt.ExpAMS.GetObtIndex(msgDUTSrcCap.msgType, out int ObtIndex);

                                            if (ObtIndex != -1)
                                            {
                                                AMS_validation.AMSElement ams_Obt = AMSObt.ExpAMS.AmsElement[ObtIndex];
                                                // ObtainedPDMsgIndex indexes into the same
                                                // TotalmsgList as the loop.
                                                PDMessage msgResp = m_ObjConfigHelper.StrmServ.m_objCClinestreamer_PortA.TotalmsgList[ams_Obt.ObtainedPDMsgIndex];

                                                // msgResp is passed by ref, so the helper can
                                                // replace it with a message chosen from the
                                                // element's chunk details. The comparison below uses
                                                // whatever message it leaves.
                                                m_ObjValHelper.ConsiderTheLastChunkMessage(AMSObt.ExpAMS.AmsElement[ObtIndex].ChunkDetails, ref msgResp);

                                                // Only the message that the AMS records as its
                                                // obtained EPR source cap is validated. Any other
                                                // DUT EPR source cap inside the same AMS falls
                                                // through without an error.
                                                if (msgDUTSrcCap.ActualGlobalIndex == msgResp.ActualGlobalIndex)
                                                {
                                                    // PdoList[0] is the header entry and the steps read
                                                    // PdoList[1] onward. A list holding only the header
                                                    // passes this test, and then each step's own catch
                                                    // block marks the result Incomplete when the index
                                                    // is out of range.
                                                    if (msgDUTSrcCap.PdoList.Count > 0)
                                                    {
                                                        // The steps run in this order and are independent:
                                                        // first-PDO flag bits, first-PDO current and
                                                        // voltage, per-PDO comparison with the VIF, then
                                                        // ordering, duplicates and power rules. Each writes
                                                        // to its own buckets and catches its own exceptions.
                                                        Step3A_3H(usbSusCleared, unconsPow, usbCommCap, unchunkedExtSup, bIsFirstSourceCap_DUT, msgDUTSrcCap);
                                                        
                                                        Step3I_3K(numSrcPDOs, msgDUTSrcCap, msgVDM_SOP1_DUT);
                                                        // The VIF source PDO map is keyed by PDO position
                                                        // starting at 1. Step3I_3K reads key 1, and
                                                        // Step7Validation pairs packet position j with key
                                                        // j.
                                                        Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();


                                                        Step7Validation(SourcePDO, msgDUTSrcCap, msgVDM_SOP1_DUT);

                                                        Step9_11_Validation(msgDUTSrcCap);
                                                    }
                                                    else
                                                    {
                                                        // An empty PDO list is reported in the First PDO
                                                        // bucket together with the count it found.
                                                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                                        Err_3.AddErrorDescription($"Mismatch in EPR Sourcecap PDO list {msgDUTSrcCap.PdoList.Count}");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The AMS holds no EPR source cap element, so the
                                                // result is marked Incomplete for this message index
                                                // and the loop moves on to the next message.
                                                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                                ValidationResult.UpdateTestDesc($"{TestCase.DeclaredName()}: EPR source cap element is missing for #{msgDUTSrcCap.ActualGlobalIndex}");
                                            }
                                        }
                                        else
                                        {
                                            // No AMS contains this message, so the result is
                                            // marked Incomplete for its index and the loop
                                            // continues.
                                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                            ValidationResult.UpdateTestDesc($"{TestCase.DeclaredName()}: AMS is missing for #{msgDUTSrcCap.ActualGlobalIndex}");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached only when CheckVIFRequirements returned false; this
                                // description is written after the one that method already set.
                                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                ValidationResult.UpdateTestDesc("Few VIF fields is missing");
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception that no step catches, for example from a VIF access or the AMS
                // lookup, ends the loop at that point and marks the whole check Incomplete.
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            finally
            {
                // Runs on every exit path, including the early ones, and logs how many DUT EPR
                // source caps were reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RelAppDbg, $"Validated: {TotalPacketsValidated} packets");
            }
        }


        /// <summary>
        /// Step 1: Is this step EPR Mode shall be set to 1b.
        /// </summary>
        /// <returns></returns>
        private bool Step1Validation()
        {
            // Starts false, so a missing VIF field or an exception stops the validation.
            bool bProceedValidation = false;
            try
            {
                // A missing VIF EPR_Supported_as_Sink value is treated as NotSupported, so only an
                // explicit Supported lets Validate continue.
                Status EprMode = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_as_Sink) ?? Status.NotSupported;
                if (EprMode == Status.Supported)
                {
                    bProceedValidation = true;
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bProceedValidation;
        }

        /// <summary>
        /// Step 2: Is this step Validates the number of data objects sent in PD2/PD3 modes.
        /// </summary>
        /// <returns></returns>
        private void Step2Validation(VIFElementClass numSrcPDOs, PDMessage msgDUTSrcCap)
        {
            try
            {
                //PD Header's Spec was taken because if EPR cap comes, it will be already in PD3 mode.
                PD_Spec_Revision pdMode = PD_Spec_Revision.PD3_1;
                PDOElement pdoSpecRev = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, SOP_TYPE.SOP, MsgType.EPR_Source_Capabilities).GetPDOElement(PDOEnum.PD_Spec_Revision); //PDO enum used because of same # of bits
                pdMode = PD_Spec_Revision.PD2;
                if (pdoSpecRev.PdoType == PDOEnum.PD_Spec_Revision)
                {
                    if ((int)pdoSpecRev.DecValue == (int)PD_Spec_Revision.PD3)
                        pdMode = PD_Spec_Revision.PD3;
                }

                //Num of src PDOs
                //Start from 1 and then cal EPR_Source_Cap will be one more than SOURCE_Cap
                int iNumofDataObj_PD_Pkt = msgDUTSrcCap.PdoList.Count - 1;

                if (pdMode == PD_Spec_Revision.PD3)
                {
                    if (iNumofDataObj_PD_Pkt != numSrcPDOs.SpecVal)
                    {
                        Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_2.AddErrorDescription($"Data Object Field Obt:{iNumofDataObj_PD_Pkt} and Exp:{numSrcPDOs.SpecVal} in PD3 Mode");
                    }
                }
                else
                {
                    //This is one less than spec. Need to substract PPS supported.
                    //Doing this in common function.
                    SubtractPpsPdo(msgDUTSrcCap, iNumofDataObj_PD_Pkt);
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Step2 validation common function
        /// </summary>
        /// <param name="msgDUTSrcCap"></param>
        /// <param name="iNumofDataObj_PD_Pkt"></param>
        private void SubtractPpsPdo(PDMessage msgDUTSrcCap, int iNumofDataObj_PD_Pkt)
        {
            try
            {
                Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                int iPPS = 0;

                if (SourcePDO != null)
                {
                    foreach (VIFComplexType Dev in SourcePDO.Values)
                    {
                        PowerSupplyType? pwrType = Dev.GetVifElement(USB_PD_Module_C2_Enums.SrcPDOSupplyType);
                        if (pwrType.HasValue)
                        {
                            if (pwrType == PowerSupplyType.Programmable)
                            {
                                iPPS++;
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RelAppDbg, "Common_Check_PD_16_Check_EPR_Source_Capabilities_Message -->> Step2Validation");
                            Err_2.AddErrorDescription("Supply type field is missing");
                        }                        
                    }
                }

                int iNumOfSrcPDO_Exp = SourcePDO.Count - iPPS; //PD2 in this case
                if (iNumofDataObj_PD_Pkt != iNumOfSrcPDO_Exp)
                {
                    Err_2.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_2.AddErrorDescription($"Data Object Field Obt:{iNumofDataObj_PD_Pkt} and Exp:{iNumOfSrcPDO_Exp} in PD2 Mode");
                }

            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Step 3I: Number of source PDO's less then or equal to the VIF
        /// Step 3J: The Peak Current field shall be set to 0000b.
        /// Step 3K: The Max Current shall be set to the maximum current supported (in 10 mA units) of the 5.0 V fixed voltage supply.
        /// </summary>
        /// <param name="numSrcPDOs"></param>
        /// <param name="msgDUTSrcCap"></param>
        private void Step3I_3K(VIFElementClass numSrcPDOs, PDMessage msgDUTSrcCap, PDMessage msgVDM_SOP1_DUT)
        {
            try
            {
                // Starts false and is passed by value into CheckMaxCurrent, so its value here
                // never changes.
                bool Is3ACapOnly = false;

                // PdoList[1] is the first PDO after the header entry. The PdoType checks further
                // down confirm that the peak current and 5 V max current elements were decoded
                // from it.
                PDOElement peakcurr = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.PeakCurr); 
                double iUSBPackPeakCurr = peakcurr.DecValue;
                PDOElement maxcurrr = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.MaxCurrOper5V);
                double dvalue = maxcurrr.DecValue;
                // The VIF source PDO map, where key 1 is the first VIF source PDO.
                Dictionary<int, VIFComplexType> Port_Src_PDOD = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                // TryGetValue leaves vifsrcpdo_1 null when key 1 is absent, and that case is
                // reported as missing VIF data.
                Port_Src_PDOD.TryGetValue(1, out VIFComplexType vifsrcpdo_1); //PPS_Supported will not come here
                if (vifsrcpdo_1 != null)
                {
                    PeakCurrentCapability? vifPerkCurr = vifsrcpdo_1.GetVifElement(USB_PD_Module_C2_Enums.PeakCurrent);
                    VIFElementClass ptrPDOCurrent = vifsrcpdo_1.GetVifElement(USB_PD_Module_C2_Enums.MaximumCurrent);
                    // The peak current comparison and the current check run only when the VIF peak
                    // current is present and both packet elements decoded with the expected
                    // PdoType. Otherwise the whole group is reported once as missing VIF data.
                    if (vifPerkCurr.HasValue == true && ptrPDOCurrent != numSrcPDOs
                                                     && peakcurr.PdoType == PDOEnum.PeakCurr
                                                     && maxcurrr.PdoType == PDOEnum.MaxCurrOper5V)
                    {
                        // The packet's decimal peak current is cast to PeakCurrentCapability and
                        // compared with the VIF enum, so a packet value of 2 matches only the VIF
                        // member whose underlying value is 2.
                        if (vifPerkCurr.Value != (PeakCurrentCapability)iUSBPackPeakCurr)
                        {
                            Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_3.AddErrorDescription($"Mismatch in peak current");
                        }

                        //Exp:0  Current allowed by cable 3A, 1 Current allowed without cable, 2 15W supported by Current allowed with the use of a cable, 
                        //3 reserved
                        //PD3.0 Spec 6.4.1.2.2
                        CheckMaxCurrent(maxcurrr, msgDUTSrcCap, msgVDM_SOP1_DUT, 1 /*PPS's next*/, Is3ACapOnly, ptrPDOCurrent);
                    }
                    else
                    {
                        // Any failed condition in the test above lands here, including a packet
                        // element that was not decoded, and is reported under First PDO.
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription($"VIF value for Source PDO 1 Peak current is missing");
                    }
                }
                else
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"VIF value for Source PDO is missing");
                }

                // Checked even when the VIF data above was missing. The decoded value must be
                // exactly 5, so a first PDO that decodes to 5.0 passes and one that decodes to 9.0
                // fails.
                double dvoltge = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.Voltage50V).DecValue; //Assuming as 5V
                if (dvoltge != 5)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Voltage is not set to 5");
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }


        /// <summary>
        /// 3A. Check USB Suspend Supported bit field should be set to '1' if USBSuspendSupported should not be cleared.
        /// 3B. Check Port Power Role is complaint with VIF or not.
        /// 3C. Check Unconstrained Power bit field is compliant or not.
        /// 3D. Check USB Communication bit field is compliant or not.
        /// 3E. Check Data Role Swap field is compliant or not.
        /// 3F. Check Unchunked Extended Messages Supported bit field is compliant before Sending Response.
        /// 3G. Check Unchunked Extended Messages Supported bit field is compliant after Sending response.
        /// 3H. Check Reserved field value and EPR Mode Capable field with VIF EPRSuppAsSource.
        /// </summary>
        /// <param name="usbSusCleared"></param>
        /// <param name="unconsPow"></param>
        /// <param name="usbCommCap"></param>
        /// <param name="unchunkedExtSup"></param>
        /// <param name="bIsFirstSourceCap_DUT"></param>
        /// <param name="msgDUTSrcCap"></param>
        private void Step3A_3H(Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, Status? unchunkedExtSup, 
                                bool bIsFirstSourceCap_DUT, PDMessage msgDUTSrcCap)
        {
            try
            {
                // Only the presence of the supply type element is checked here; its value is
                // compared with the VIF later, in Step7Validation.
                PDOElement PortSupplyType = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.PortSupplyType);
                if (PortSupplyType.PdoType != PDOEnum.PortSupplyType)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Supply Type field is missing");
                }

                //Check DRSwap and PRSwap are properly set or not.
                int ifinalpowerval = 0;
                // Sets the expected Port Power Role bit. It is 1 for the DUT types PD_3_X_Source,
                // PD_2_0_Type_C_Dot_Source and PD_3_X_DRP when all four PR_Swap VIF fields are
                // present, and 0 for every other DUT type. Only the presence of the four fields is
                // tested, not their values; for example, a PD_3_X_DRP with all four present must
                // send the bit as 1.
                if (ModuleHelper.DUTType == USBPDDeviceType.PD_3_X_Source || ModuleHelper.DUTType == USBPDDeviceType.PD_2_0_Type_C_Dot_Source
                                                                           || ModuleHelper.DUTType == USBPDDeviceType.PD_3_X_DRP)
                {
                    Status? prswapasSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRSwapAsSrc);
                    Status? prswapasSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRSwapAsSnk);
                    Status? prswapascableplug = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRSwapAsCablePlug);
                    Status? prswapcablevpd = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRSwapCableVPD);

                    // If any of the four fields is null, the result is marked Incomplete and the
                    // expected bit stays 0, so a DUT sending 1 is also reported as a mismatch.
                    if (prswapasSrc == null || prswapasSnk == null || prswapascableplug == null || prswapcablevpd == null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF values for PR_Swap fields is missing");
                    }
                    else
                    {
                        ifinalpowerval = 1;
                    }
                }

                // An element that was not decoded counts as a mismatch, and the error text shows
                // both the expected and the received value.
                PDOElement expportpowerrole = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.PortPowerRole); //Power data shouldnt be used in another place
                if (expportpowerrole.PdoType != PDOEnum.PortPowerRole || expportpowerrole.ParamValue != (uint)ifinalpowerval)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Mismatch in Port Power Role. Exp:{ifinalpowerval} and obtained:{expportpowerrole.ParamValue}");
                }

                // A bit value of 1 is always accepted. An error is recorded only when the bit
                // reads 0 and either the VIF says USB_Suspend_May_Be_Cleared is No or the element
                // was not decoded.
                PDOElement usbsuspend = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.UsbSuspSupported);
                if (usbsuspend.ParamValue == 0)
                {
                    if (usbSusCleared == Status.No || usbsuspend.PdoType != PDOEnum.UsbSuspSupported)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription("USB Suspend Supported shall be set to 1b if VIF field USB_Suspend_May_Be_Cleared = NO ");
                    }
                }

                // VIF Supported requires the bit to be 1 and VIF No requires 0. Any other Status
                // value accepts either bit, and an element that was not decoded always fails.
                PDOElement unconspow = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.UnconstPower);
                if ((unconsPow == Status.Supported && unconspow.ParamValue == 0) || (unconsPow == Status.No && unconspow.ParamValue == 1)
                                                                                 || unconspow.PdoType != PDOEnum.UnconstPower)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Mismatch in Unconstrained Power Field");
                }

                // Follows the same rule as Unconstrained Power: Supported requires 1, No requires
                // 0, other Status values accept either bit, and an element that was not decoded
                // fails.
                PDOElement usbcomcap = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.USBCommCapb);
                if ((usbCommCap == Status.No && usbcomcap.ParamValue == 1) || usbcomcap.PdoType != PDOEnum.USBCommCapb || 
                                                                                (usbCommCap == Status.Supported && usbcomcap.ParamValue == 0))
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Mismatch in USB_Communications_Capable");
                }

                // A bit value of 0 is never compared with the VIF. A bit value of 1 is an error
                // only when both DataSwapAsDFP and DataSwapAsUFP are No, and if either of those
                // VIF fields is null the result is marked Incomplete.
                PDOElement datarole = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.DRSwap);
                if (datarole.PdoType != PDOEnum.DRSwap)
                {
                    Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                    Err_3.AddErrorDescription($"Mismatch in Data_Role_Swap");
                }
                else
                {                    
                    if (datarole.ParamValue == 1)
                    {
                        Status? DrSwapasDFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DataSwapAsDFP);
                        Status? DrSwapasUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DataSwapAsUFP);

                        if (DrSwapasDFP == null || DrSwapasUFP == null)
                        {
                            ValidationResult.UpdateTestResult(TestResult.Incomplete);
                            ValidationResult.UpdateTestDesc("VIF value for DR_Swap fields are not updated properly");
                        }
                        else
                        {
                            if (DrSwapasDFP == Status.No && DrSwapasUFP == Status.No)
                            {
                                Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_3.AddErrorDescription($"Mismatch in Data_Role_Swap");
                            }
                        }
                    }
                }

                // The expected unchunked bit is 0 only when the VIF says No. Supported, or any
                // other non-No value, expects 1.
                int iExpVal = 1;
                if (unchunkedExtSup == Status.No)
                    iExpVal = 0;

                PDOElement unchunkedExtMessages = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.UnchunkedExtMsgSupp);
                // The header revision is decoded with this message's own SOP type and message
                // type. The PD_Spec_Revision entry is used as the lookup key, and the unchunked
                // and EPR Mode Capable checks below apply only when the revision equals PD3.
                PDOElement pdoSpecRev = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.PD_Spec_Revision); //PDO enum used because of same # of bits
                string sMsg = "";
                // Both branches apply the same condition when the header is PD3; only the wording
                // of the recorded error differs.
                if (bIsFirstSourceCap_DUT == true)
                {
                    //Checking Unchunked bit earlier.
                    if (((unchunkedExtMessages.ParamValue != (uint)iExpVal) || (unchunkedExtMessages.PdoType != PDOEnum.UnchunkedExtMsgSupp)) && ((int)pdoSpecRev.DecValue == (int)PD_Spec_Revision.PD3))
                    {
                        sMsg = $"Unchunked Extended Messages Supported before first response. VIF: {iExpVal} and Msg: {unchunkedExtMessages.ParamValue}";
                        UpdateError(msgDUTSrcCap, sMsg);
                    }
                }
                else
                {
                    //Checking Unchunked bit further.
                    if ((int)pdoSpecRev.DecValue == (int)PD_Spec_Revision.PD3)
                    {
                        if ((unchunkedExtMessages.ParamValue != (uint)iExpVal) || (unchunkedExtMessages.PdoType != PDOEnum.UnchunkedExtMsgSupp))
                        {
                            sMsg = "Mismatch in Unchunked Extended Messages Supported";
                            UpdateError(msgDUTSrcCap, sMsg);
                        }
                    }
                }
                //3H
                PDOElement reservedval = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.Reserved);
                // Reading from the first PDO.
                PDOElement eprmodecapb = msgDUTSrcCap.PdoList[1].GetPDOElement(PDOEnum.EPRModeCapb); //This PDO enum used bcz of same sta index and len
                // The expected EPR Mode Capable bit is the VIF EPR_Supported_as_Sink value
                // converted to uint?. A null VIF value never equals the bit, so a missing field is
                // always recorded as a mismatch.
                Status? eprSupAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_as_Sink);

                // The reserved bits must be 0 in both branches; only a PD3 header adds the EPR
                // Mode Capable comparison.
                if ((int)pdoSpecRev.DecValue == (int)PD_Spec_Revision.PD3)
                {
                    if (reservedval.ParamValue != 0 || reservedval.PdoType != PDOEnum.Reserved)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription($"Reserved bits are not set to 0");
                    }

                    // Compares the raw underlying value of the VIF enum with the bit, and an
                    // element that was not decoded is also recorded as a mismatch.
                    if (eprmodecapb.ParamValue != (uint?)eprSupAsSrc || eprmodecapb.PdoType != PDOEnum.EPRModeCapb)
                    {
                        sMsg = $"[Bit:23] Mismatch in EPR Mode Capable and VIF field EPR_Supported_as_Src value in PD3 mode";
                        UpdateError(msgDUTSrcCap, sMsg);
                    }

                }
                else
                {
                    if (reservedval.ParamValue != 0 || reservedval.PdoType != PDOEnum.Reserved)
                    {
                        Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_3.AddErrorDescription($"Reserved bits are not set to 0");
                    }
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Step 7: Each of the VIF source
        ///         PDOs[1..7] shall be checked/validated for the following fields with respect to the respective packet source PDOs.
        /// </summary>
        /// <param name="VIFSRCPDO"></param>
        /// <param name="EPRSourceCap"></param>
        private void Step7Validation(Dictionary<int, VIFComplexType> VIFSRCPDO, PDMessage EPRSourceCap, PDMessage msgVDM_SOP1_DUT)
        {
            // Pairs each packet PDO at position j with VIF source PDO key j after filtering out
            // dummies on both sides. Field comparisons run only when the supply types of the pair
            // match.
            try
            {
                Dictionary<int, VIFComplexType> VIFSourcePowerDataObj = null;
                // The helper is called before the null check on VIFSRCPDO below, and the filtered
                // map is the one used for the counts and lookups.
                VIFSourcePowerDataObj = m_ObjValHelper.RemoveDummyPDOFromVIFData(VIFSRCPDO);

                // The packet PDOs are filtered to those whose FixedSrcVoltage and MaxCurrent
                // elements both decode to a nonzero value. The list still has to keep the header
                // entry at index 0 so that the count minus one lines up with the filtered VIF
                // count.
                if (VIFSRCPDO != null)
                {
                    //Code for sorting dummy PDO for source cap
                    List<PDOData> ActualSrcCapDataObj = EPRSourceCap.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.FixedSrcVoltage).DecValue != 0
                                                                                               && x.GetPDOElement(PDOEnum.MaxCurrent).DecValue != 0);

                    //Added Count - 1, because the count also contains global header
                    if ((ActualSrcCapDataObj.Count - 1) == VIFSourcePowerDataObj.Count)
                    {
                        // Starting at 1 skips the header entry. For example, a header plus three
                        // nonzero PDOs gives a count of 4, which requires VIF keys 1 to 3; any
                        // other count is reported as "Consistency Check fail".
                        for (int j = 1; j < ActualSrcCapDataObj.Count; j++)
                        {
                            // Reset for each PDO and passed by value, so CheckMaxCurrent always
                            // receives false here.
                            bool Is3ACapOnly = false;
                            // Casts the packet supply type field to PowerSupplyType.
                            PowerSupplyType? PktPowTypeR = (PowerSupplyType)ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.PortSupplyType).ParamValue;

                            // This entry is the VIF source PDO at key j. A missing key makes the
                            // dictionary indexer throw, and the catch block below then records
                            // Step7:Incomplete.
                            VIFComplexType objSinkPDO = VIFSourcePowerDataObj[j];

                            PowerSupplyType? VIFSrcPDOSupplyType = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.SrcPDOSupplyType);

                            // When the supply types differ, all further field checks for this PDO
                            // are skipped, because the field layouts differ by type.
                            if (VIFSrcPDOSupplyType != PktPowTypeR)
                            {
                                Err_7.AddErrorDescription($"Mismatch in Supply Type. " +
                                                          $"PD Message: {PktPowTypeR?.DeclaredName()} and VIF: {VIFSrcPDOSupplyType?.DeclaredName()}");
                                Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            }
                            else
                            {
                                #region Code for Fixed source supply 
                                // For a fixed PDO, the voltage is compared with the VIF
                                // SrcPDOVoltage and the peak current with the VIF PeakCurrent enum
                                // taken as an int. A null VIF peak current throws at .Value and
                                // ends up in the catch block.
                                if (PktPowTypeR == PowerSupplyType.Fixed)
                                {
                                    PDOElement fixssrcvol = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.FixedSrcVoltage);
                                    PDOElement peakcurr = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.PeakCurr);

                                    VIFComplexType VifFixedSrcPdo = objSinkPDO;
                                    VIFElementClass vifmaxvoltframesink = VifFixedSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.SrcPDOVoltage);

                                    // Voltage field validation
                                    if (vifmaxvoltframesink.DecodedVal != fixssrcvol.DecValue)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription($"Bit{fixssrcvol.BitIndexRange}{fixssrcvol.PdoType.DeclaredName()}: Expected val: {vifmaxvoltframesink.DecodedVal} , Obtained val:{fixssrcvol.DecValue}");
                                    }

                                    PeakCurrentCapability? VIFCurrentCapabilityVal = VifFixedSrcPdo.GetVifElement(USB_PD_Module_C2_Enums.PeakCurrent);
                                    if (peakcurr.DecValue != (int)VIFCurrentCapabilityVal.Value)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription($"Bit{peakcurr.BitIndexRange}{peakcurr.PdoType.DeclaredName()}: Expected val: {(int)VIFCurrentCapabilityVal.Value} , Obtained val:{peakcurr.DecValue}");
                                    }
                                }
                                #endregion

                                #region Code for Variable and Battery supply
                                else if (PktPowTypeR == PowerSupplyType.Variable || PktPowTypeR == PowerSupplyType.Battery)
                                {
                                    // Variable and battery PDOs compare their minimum and maximum
                                    // voltage with the VIF MinimumVoltage and MaximumVoltage.
                                    PDOElement PktMinVolt = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MinVoltage);
                                    PDOElement PktMaxVolt = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MaxVoltage);

                                    VIFElementClass VIFMinVoltage = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.MinimumVoltage);
                                    if (PktMinVolt.DecValue != VIFMinVoltage.DecodedVal)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription($"Bit{PktMinVolt.BitIndexRange}{PktMinVolt.PdoType.DeclaredName()}: Expected val: {VIFMinVoltage.DecodedVal} , Obtained val:{PktMinVolt.DecValue}");
                                    }

                                    VIFElementClass VIFMaxVoltage = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.MaximumVoltage);
                                    if (PktMaxVolt.DecValue != VIFMaxVoltage.DecodedVal)
                                    {
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription($"Bit{PktMaxVolt.BitIndexRange}{PktMaxVolt.PdoType.DeclaredName()}: Expected val: {VIFMaxVoltage.DecodedVal} , Obtained val:{PktMaxVolt.DecValue}");
                                    }
                                }
                                #endregion

                                #region Code for PPS Chk 
                                else if (PktPowTypeR == PowerSupplyType.Programmable)
                                {
                                    // Programmable PDOs need the VIF APDO type to be
                                    // SPR_PPSSupported or AVS_Supported. The packet APDO type is
                                    // compared with that enum's int value, then the minimum and
                                    // maximum voltages are compared.
                                    ProgrammablePowerSupplyType? VIFSrcPPSType = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.Src_PDO_APDO_Type);
                                    VIFElementClass VIFMaxVoltage = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.MaximumVoltage);
                                    VIFElementClass VIFMinVoltage = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.MinimumVoltage);
                                    VIFElementClass VIFProgrammSupplyMaxCurrent = objSinkPDO.GetVifElement(USB_PD_Module_C2_Enums.MaximumCurrent);

                                    PDOElement PktPPSMinVolt = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MinVoltage);
                                    PDOElement PktPPSMaxVolt = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MaxVoltage);
                                    PDOElement PktPPSMaxCurr = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MaxCurrent);
                                    PDOElement PktApdoType = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.ApdoType);

                                    if (VIFSrcPPSType == ProgrammablePowerSupplyType.SPR_PPSSupported || VIFSrcPPSType == ProgrammablePowerSupplyType.AVS_Supported)
                                    {
                                        if ((int)PktApdoType.DecValue != (int)VIFSrcPPSType.Value)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription($"Bit{PktApdoType.BitIndexRange}{PktApdoType.PdoType.DeclaredName()}: Expected val: {(int)VIFSrcPPSType.Value} , Obtained val:{PktApdoType.DecValue}");
                                        }

                                        if (PktPPSMinVolt.DecValue != VIFMinVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription($"Bit{PktPPSMinVolt.BitIndexRange}{PktPPSMinVolt.PdoType.DeclaredName()}: Expected val: {VIFMinVoltage.DecodedVal} , Obtained val:{PktPPSMinVolt.DecValue}");
                                        }

                                        if (PktPPSMaxVolt.DecValue != VIFMaxVoltage.DecodedVal)
                                        {
                                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                            Err_7.AddErrorDescription($"Bit{PktPPSMaxVolt.BitIndexRange}{PktPPSMaxVolt.PdoType.DeclaredName()}: Expected val: {VIFMaxVoltage.DecodedVal} , Obtained val:{PktPPSMaxVolt.DecValue}");
                                        }

                                        // SPR PPS checks the max current through CheckMaxCurrent.
                                        // AVS instead compares the packet's PDP field with the
                                        // port's PD_Power_As_Source.
                                        if (VIFSrcPPSType == ProgrammablePowerSupplyType.SPR_PPSSupported)
                                        {
                                            CheckMaxCurrent(PktPPSMaxCurr, EPRSourceCap, msgVDM_SOP1_DUT, j, Is3ACapOnly, VIFProgrammSupplyMaxCurrent);
                                        }
                                        else
                                        {
                                            VIFElementClass pdp_PortSRCAVS = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                                                    GetStaticPortElement(USB_PD_Module_C2_Enums.PDPowerAsSource);
                                            PDOElement PktAVSPdp = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.PDP);

                                            if (PktAVSPdp.DecValue != pdp_PortSRCAVS.DecodedVal)
                                            {
                                                Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                                Err_7.AddErrorDescription($"Bit{PktAVSPdp.BitIndexRange}{PktAVSPdp.PdoType.DeclaredName()}: Expected val: {pdp_PortSRCAVS.DecodedVal} , Obtained val:{PktAVSPdp.DecValue}");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other VIF APDO type, including null, is reported as
                                        // the VIF field missing.
                                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                                        Err_7.AddErrorDescription("Src_PDO_APDO_Type VIF Field is missing");
                                    }
                                }
                                #endregion

                                #region Code for Max current Chk 
                                // Only Fixed and Variable PDOs get this max current check; Battery
                                // PDOs carry power rather than current, and PPS is handled above.
                                if (PktPowTypeR == PowerSupplyType.Fixed || PktPowTypeR == PowerSupplyType.Variable)
                                {
                                    // Validation shall be done to check Max current given in data object is maximum 
                                    // current that dut can support.
                                    PDOElement Packet_MaxCurrOper = ActualSrcCapDataObj[j].GetPDOElement(PDOEnum.MaxCurrent);
                                    VIFComplexType objDevicePDO1 = VIFSourcePowerDataObj[j];
                                    VIFElementClass VIFDeviceSrcMaxCurrent = objDevicePDO1.GetVifElement(USB_PD_Module_C2_Enums.MaximumCurrent);
                                    CheckMaxCurrent(Packet_MaxCurrOper, EPRSourceCap, msgVDM_SOP1_DUT, j, Is3ACapOnly, VIFDeviceSrcMaxCurrent);
                                }
                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // The filtered packet count minus the header differs from the filtered VIF
                        // PDO count, so no per-PDO comparison runs.
                        Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                        Err_7.AddErrorDescription($"Consistency Check fail");
                    }
                }
                else
                {
                    // Incomplete when the VIF source PDO map is null.
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("VIF value for Source PDO is missing", -1, true);
                }
            }
            catch (Exception exp)
            {
                // Unlike the other steps, an exception here also records an Err_7 message index,
                // so it makes Assertion1 fail as well as leaving the result Incomplete.
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
                Err_7.AddErrorDescription("Step7:Incomplete");
                Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
            }
        }


        /// <summary>
        /// Step 3K Check max curr and argument method wraper
        /// </summary>
        /// <param name="pktMaxCurr"></param>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgVDM_SOP1_DUT"></param>
        /// <param name="j"></param>
        /// <param name="Is3ACapOnly"></param>
        /// <param name="MaxCurr"></param>
        /// <returns></returns>        
        private bool CheckMaxCurrent(PDOElement pktMaxCurr, PDMessage EPRSourceCap, PDMessage msgVDM_SOP1_DUT, int j, bool Is3ACapOnly, VIFElementClass MaxCurr)
        {
            try
            {
                // Without a captured cable Discover Identity ACK, only a debug line is written and
                // no current is compared.
                if (msgVDM_SOP1_DUT != null)
                {
                    // The cable is consulted only when the VIF max current is above 3.0.
                    // IsCableEmarked returns false only for a cable whose current handling code is
                    // 2.
                    if (MaxCurr.DecodedVal > 3.0)
                    {
                        Is3ACapOnly = IsCableEmarked(msgVDM_SOP1_DUT, Is3ACapOnly);
                    }


                    // The exact VIF value is required when the VIF current is at most 3.0 or the
                    // cable is not limited to 3 A. For example, a VIF value of 5.0 with a code-2
                    // cable needs 5.0, the same 5.0 with any other cable needs 3, and 2.0 always
                    // needs 2.0.
                    if ((MaxCurr.DecodedVal <= 3.0) || !Is3ACapOnly)
                    {
                        if (MaxCurr.DecodedVal != pktMaxCurr.DecValue)
                        {
                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            Err_7.AddErrorDescription($"Bit{pktMaxCurr.BitIndexRange}{pktMaxCurr.PdoType.DeclaredName()}: Expected Val: {MaxCurr.DecodedVal} , Obtained Val:{pktMaxCurr.DecValue}");
                        }
                    }
                    else
                    {
                        //PD3 spec -->dev is supplying up to 20V, But the cable is 3A capable. so ensure that, dut is not supplying
                        //more than 3A, For this, max current shall be updates in dut based on cbl.
                        if (pktMaxCurr.DecValue != 3)
                        {
                            // Every mismatch from this method goes to Err_7, including the
                            // first-PDO check that Step3I_3K requests.
                            Err_7.AddMessageInd(EPRSourceCap.ActualGlobalIndex);
                            Err_7.AddErrorDescription($"Bit{pktMaxCurr.BitIndexRange}{pktMaxCurr.PdoType.DeclaredName()}: Expected val:3 , Obtained val:{pktMaxCurr.DecValue}");
                        }
                    }
                }
                else
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Full, "DUT failed to initiate VDM SOP' message");
                }

            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            // Returns the cable decision, or the value passed in when no cable message exists or
            // an exception occurred.
            return Is3ACapOnly;
        }

        /// <summary>
        /// Step 8 validation 
        /// </summary>
        /// <param name="msgDUTSrcCap"></param>
        /// <param name="VltRange"></param>
        /// <param name="Temp"></param>
        /// <param name="ErrDesc"></param>
        /// <param name="IsMaxVlt"></param>
        /// <returns></returns>
        private PDOVoltageRange CheckStep8(PDMessage msgDUTSrcCap, PDOVoltageRange VltRange, List<PDOVoltageRange> Temp, string ErrDesc, bool IsMaxVlt)
        {
            // Compares the new range only with the last entry of Temp, the previous PDO of the
            // same type that was kept. It uses the minimum voltage, or the maximum when IsMaxVlt
            // is set, and equal values pass; for example, a previous minimum of 9 and a new
            // minimum of 5 records an Err_8 error.
            try
            {
                if (Temp.Count > 0)
                {
                    double dIncVolt = Temp.Last().MinVoltage, dPktVolt = VltRange.MinVoltage;
                    if (IsMaxVlt == true)
                    {
                        dIncVolt = Temp.Last().MaxVoltage;
                        dPktVolt = VltRange.MaxVoltage;
                    }
                    if (dIncVolt > dPktVolt)
                    {
                        Err_8.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_8.AddErrorDescription($"{ErrDesc} is not in Increasing order");
                    }
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            // Returns VltRange unchanged, so the caller's reassignment keeps the same range.
            return VltRange;
        }


        /// <summary>
        /// Step 9 : Fixed supply voltages increasing order and Not Duplicated
        /// Step 10: Variable minimums voltage for a given maximum voltage fixed PDO voltage for the same Port
        /// Step 11: Battery minimums voltage for a given maximum voltage fixed PDO voltage for the same Port
        /// </summary>
        /// <param name="msgDUTSrcCap"></param>
        private void Step9_11_Validation(PDMessage msgDUTSrcCap)
        {
            try
            {
                // Read once per message; when it is null, every PDO records the missing-field
                // error in Err_6.
                VIFElementClass objVIF_PD_Power_As_Source = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                                        GetStaticPortElement(USB_PD_Module_C2_Enums.PDPowerAsSource);

                // Separate lists per supply type mean that ordering and duplicate checks compare
                // only PDOs of the same type.
                List<double> lstFixedVoltage = new List<double>();
                List<PDOVoltageRange> lstVar = new List<PDOVoltageRange>();
                List<PDOVoltageRange> lstBatt = new List<PDOVoltageRange>();
                List<PDOVoltageRange> lstPrgPS = new List<PDOVoltageRange>();

                //This is to verify true PDP or max current exceeding the 3amps.
                double dpdp = -1;
                // A value of -1 marks that no PDP was computed. dpdp is reset after every PDO, so
                // a supply type the switch does not handle produces "Couldn't validate PDP power
                // as source"; dVoltageToUse is not reset between PDOs.
                double dVoltageToUse = -1;

                // Stays true until the first Fixed PDO has been processed. Every later Fixed PDO
                // must have its flag bits set to zero, recorded in Err_4.
                bool bFixedSrc = true;
                // Becomes true when any fixed PDO decodes to 0 V and stays true for the rest of
                // this message, so Validate_PDP is skipped for that PDO and every PDO after it.
                bool? bTrueIsPdp = false;
                // Starting at 1 skips the header entry.
                for (int iind = 1; iind < msgDUTSrcCap.PdoList.Count; iind++)
                {
                    // The supply type comes from the element's decimal value, cast through int.
                    PowerSupplyType PktPowType = (PowerSupplyType)(int)msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.PortSupplyType).DecValue;
                    // Minimum and maximum voltage are decoded for every PDO but used only by the
                    // Variable, Battery and Programmable cases.
                    double MinVoltage = msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.MinVoltage).DecValue;
                    double MaxVoltage = msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.MaxVoltage).DecValue;

                    PDOVoltageRange vltRange = new PDOVoltageRange(MinVoltage, MaxVoltage);

                    List<PDOVoltageRange> lstTemp = null;
                    string ErrDesc = "";
                    bool bIsMaxVoltage = false;

                    switch (PktPowType)
                    {
                        case PowerSupplyType.Fixed:
                            // The PDP of a fixed PDO is its voltage times its rounded max current,
                            // so 20 V and 3 A give 60.
                            double FixedSupplyVolt = msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.FixedSrcVoltage).DecValue;
                            double FixedSupplyCurr = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.MaxCurrent).DecValue);

                            dVoltageToUse = FixedSupplyVolt;
                            dpdp = FixedSupplyVolt * FixedSupplyCurr;
                            // A 0 V fixed PDO skips the ordering and duplicate checks.
                            if (FixedSupplyVolt != 0)
                            {
                                if (lstFixedVoltage.Count > 0)
                                {
                                    // Because duplicates are never added, Last() is the previous
                                    // distinct fixed voltage. Equal voltages are caught by the
                                    // duplicate check, not here.
                                    if (lstFixedVoltage.Last() > FixedSupplyVolt)
                                    {
                                        Err_8.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                        Err_8.AddErrorDescription("Fixed Supply voltage is not in Increasing order");
                                    }
                                }

                                // A repeated voltage is reported in Err_9 and is not added again
                                // to the list.
                                if (lstFixedVoltage.Contains(FixedSupplyVolt))
                                {
                                    Err_9.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                    Err_9.AddErrorDescription("Two Fixed PDO's has same voltage");
                                }
                                else
                                    lstFixedVoltage.Add(FixedSupplyVolt);
                            }
                            else
                            {
                                bTrueIsPdp = true;
                            }

                            //This step is only valid for Fixed Source 
                            if (bFixedSrc == false)
                            {
                                // Each flag of a later fixed PDO must be 0. The helper receives
                                // iind + 1 as its PDO index.
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.PortPowerRole, 0, msgDUTSrcCap, iind + 1);
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.UsbSuspSupported, 0, msgDUTSrcCap, iind + 1);
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.UnconstPower, 0, msgDUTSrcCap, iind + 1);
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.USBCommCapb, 0, msgDUTSrcCap, iind + 1);
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.DRSwap, 0, msgDUTSrcCap, iind + 1);


                                // The unchunked bit must be zero only when the header revision
                                // equals PD3.
                                PDOElement specRev = UsbPDHelper.GetHeaderDetails(msgDUTSrcCap.Header, msgDUTSrcCap.sopType, msgDUTSrcCap.msgType).GetPDOElement(PDOEnum.PD_Spec_Revision); //PDO enum used because of same # of bits
                                if ((int)specRev.DecValue == (int)PD_Spec_Revision.PD3)
                                {
                                    //Conditional check if only PD3
                                    m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.UnchunkedExtMsgSupp, 0, msgDUTSrcCap, iind + 1);
                                }
                                m_ObjValHelper.CheckPDOElement(Err_4, PDOEnum.Reserved, 0, msgDUTSrcCap, iind + 1);
                            }

                            // Cleared after the first fixed PDO, whether or not its voltage was
                            // zero.
                            bFixedSrc = false;

                            break;
                        case PowerSupplyType.Variable:
                            // For a Variable PDO, the PDP is the maximum voltage times the rounded
                            // max current. The minimum voltage must not decrease relative to the
                            // previous Variable PDO.
                            lstTemp = lstVar;
                            ErrDesc = "Variable Minimum voltage";

                            dVoltageToUse = MaxVoltage;
                            double MaxCurrOper = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.MaxCurrent).DecValue);
                            dpdp = MaxVoltage*MaxCurrOper;

                            vltRange = CheckStep8(msgDUTSrcCap, vltRange, lstTemp, ErrDesc, bIsMaxVoltage);

                            // Duplicates are detected with List.Contains, so the result depends on
                            // how PDOVoltageRange defines equality.
                            if (lstVar.Contains(vltRange))
                            {
                                Err_10.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_10.AddErrorDescription("Two Variable PDO's has same voltage");
                            }
                            else
                                lstVar.Add(vltRange);
                            break;
                        case PowerSupplyType.Battery:
                            // A Battery PDO takes its power directly from the OpPower field
                            // instead of multiplying voltage by current.
                            lstTemp = lstBatt;
                            ErrDesc = "Battery Minimum voltage";

                            vltRange = CheckStep8(msgDUTSrcCap, vltRange, lstTemp, ErrDesc, bIsMaxVoltage);
                            dVoltageToUse = MaxVoltage;
                            dpdp = msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.OpPower).DecValue;

                            if (lstBatt.Contains(vltRange))
                            {
                                Err_11.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                                Err_11.AddErrorDescription("Two Battery PDO's has same voltage");
                            }
                            else
                                lstBatt.Add(vltRange);
                            break;
                        case PowerSupplyType.Programmable:
                            // Programmable PDOs are ordered by maximum voltage and always added to
                            // their list, with no duplicate check. The voltage passes through
                            // SourceTestsRev3.GetPDO_prog before the multiplication.
                            lstTemp = lstPrgPS;
                            ErrDesc = "APDO Maximum voltage";
                            bIsMaxVoltage = true;

                            vltRange = CheckStep8(msgDUTSrcCap, vltRange, lstTemp, ErrDesc, bIsMaxVoltage);
                            lstPrgPS.Add(vltRange); //Different from other like function
                            dVoltageToUse = MaxVoltage;
                            dVoltageToUse = SourceTestsRev3.GetPDO_prog(dVoltageToUse);
                            var CurrentMax = ModuleHelper.RoundOff5digits(msgDUTSrcCap.PdoList[iind].GetPDOElement(PDOEnum.MaxCurrent).DecValue);
                            dpdp = dVoltageToUse*CurrentMax;

                            // Three Reserved-field checks are recorded into Err_5, each
                            // distinguished by the final argument passed to the helper.
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.Reserved, 0, msgDUTSrcCap, iind + 1, "", "26");
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.Reserved, 0, msgDUTSrcCap, iind + 1, "", "16");
                            m_ObjValHelper.CheckPDOElement(Err_5, PDOEnum.Reserved, 0, msgDUTSrcCap, iind + 1, "", "7");

                            break;
                    }
                    if (objVIF_PD_Power_As_Source == null)
                    {
                        Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err_6.AddErrorDescription("VIF field PD_Power_As_Source is missing");
                    }
                    else
                    {

                        // Validate_PDP receives the computed power, the voltage and the supply
                        // type, unless a 0 V fixed PDO has already set bTrueIsPdp.
                        if (dpdp != -1)
                        {
                            //Means this isnt true PDP
                            if (!(bTrueIsPdp.Value))
                                m_ObjValHelper.Validate_PDP(msgDUTSrcCap, Err_6, dpdp, dVoltageToUse, PktPowType);
                        }
                        else
                        {
                            Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                            Err_6.AddErrorDescription("Couldn't validate PDP power as source");
                        }
                    }
                    // Reset so that the next PDO must compute its own PDP.
                    dpdp = -1;
                }


                // The power rules run once over the whole message. Their description is always
                // appended, as an empty string when null, but a message index is added only on
                // Fail, so a description alone does not fail Assertion1.
                PDTestResult PortPowerRulesStatus = new PDTestResult(0);
                m_ObjValHelper.objHelper.Power_Rules(PortPowerRulesStatus, msgDUTSrcCap, true);
                Err_6.AddErrorDescription(PortPowerRulesStatus.TestDesc ?? "");

                if (PortPowerRulesStatus.TestResult == TestResult.Fail)
                    Err_6.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Finds the first non-tester EPR_Source_Capabilities message in the capture and, when one
        /// exists, also sets the base member UpdateTestRes.
        /// </summary>
        private bool IsSequenceFound()
        {
            bool bIsFound = false;
            PDMessage msgDUTEPRSrcCap;
            try
            {
                msgDUTEPRSrcCap = m_ObjConfigHelper.StrmServ.m_objCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.EPR_Source_Capabilities && x.IsTesterMsg == false);

                if (msgDUTEPRSrcCap != null)
                {
                    bIsFound = true;
                    UpdateTestRes = true;
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bIsFound;
        }

        /// <summary>
        /// Returns the incoming flag unchanged unless the VIF is not loaded or one of the seven
        /// fields is null. On an exception it marks the result Incomplete but still returns the
        /// flag it received.
        /// </summary>
        private bool CheckVIFRequirements(Port_SRC_Power_Type? srcPowTy, VIFElementClass numSrcPDOs, 
                                            Status? usbSusCleared, Status? unconsPow, Status? usbCommCap, 
                                            Status? unchunkedExtSup, VIFElementClass pdp_Source, bool bProceedValidation)
        {
            try
            {
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    ValidationResult.UpdateTestResult(TestResult.Incomplete);
                    ValidationResult.UpdateTestDesc("VIF file is not loaded");
                    bProceedValidation = false;
                }
                else
                {
                    if (srcPowTy == null || numSrcPDOs == null || usbSusCleared == null || unconsPow == null ||
                        usbCommCap == null || unchunkedExtSup == null || pdp_Source == null)
                    {
                        ValidationResult.UpdateTestResult(TestResult.Incomplete);
                        ValidationResult.UpdateTestDesc("VIF value for few fields is missing");
                        bProceedValidation = false;
                    }
                }
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bProceedValidation;
        }
        /// <summary>
        /// The incoming value is overwritten, so the cable defaults to 3 A only. Just a non-null
        /// Responder ACK whose data object at PdoList[4] has a current handling code of 2 returns
        /// false, and a shorter list throws to the caller's catch block.
        /// </summary>
        private bool IsCableEmarked(PDMessage msgVDM_SOP1_DUT, bool Is3ACapOnly)
        {
            Is3ACapOnly = true;
            if (msgVDM_SOP1_DUT != null)
            {
                if (msgVDM_SOP1_DUT.vdmCmdType == VDM_CMD_Type.Responder_ACK)
                {
                    PDOElement pdoElemDiscCableVDO = msgVDM_SOP1_DUT.PdoList[4].GetPDOElement(PDOEnum.CurrentHandling);
                    if (pdoElemDiscCableVDO.ParamValue == 2)
                    {
                        //5a cable found
                        Is3ACapOnly = false;
                    }
                }
            }
            return Is3ACapOnly;
        }

        /// <summary>
        /// Records the message index and description in the First PDO bucket.
        /// </summary>
        private void UpdateError(PDMessage msgDUTSrcCap, string ErrDesc)
        {
            try
            {
                Err_3.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                Err_3.AddErrorDescription(ErrDesc);
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Must run before Validate because it creates every result object and error bucket. Each
        /// call appends eleven more entries to ErrLst without clearing it.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Check_Source_Capabilities_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.Check_EPR_Source_Capabilities_Message.DeclaredName());
                Assertion1 = new PDTestResult("EPR_Source Capabilities messages fields check");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD3.3#1";

                // Each bucket is given its title and a description ID from CommonCheck_PD_Error.
                Err_1 = new PD_Error_Element("EPR_Support_as_Src");
                Err_1.UpdateDescriptionID(CommonCheck_PD_Error.EPR_Mismatch);
                Err_2 = new PD_Error_Element("Data Object Field");
                Err_2.UpdateDescriptionID(CommonCheck_PD_Error.Data_Object_Field);
                Err_3 = new PD_Error_Element("First PDO");
                Err_3.UpdateDescriptionID(CommonCheck_PD_Error.First_Pdo);
                Err_4 = new PD_Error_Element("Fixed PDO");
                Err_4.UpdateDescriptionID(CommonCheck_PD_Error.Fixed_Pdo);
                Err_5 = new PD_Error_Element("PPS Validation");
                Err_5.UpdateDescriptionID(CommonCheck_PD_Error.Pps_Validation);
                Err_6 = new PD_Error_Element("Power Rules");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.Power_Rules);
                Err_7 = new PD_Error_Element("PDO Consistency");
                Err_7.UpdateDescriptionID(CommonCheck_PD_Error.Pdo_Consistency);
                Err_8 = new PD_Error_Element("PDO Sequence");
                Err_8.UpdateDescriptionID(CommonCheck_PD_Error.Pdo_Sequence);
                Err_9 = new PD_Error_Element("Fixed PDO Voltage");
                Err_9.UpdateDescriptionID(CommonCheck_PD_Error.Fixed_Pdo_Voltage);
                Err_10 = new PD_Error_Element("Variable PDO Voltage");
                Err_10.UpdateDescriptionID(CommonCheck_PD_Error.Variable_Pdo_Votlage);
                Err_11 = new PD_Error_Element("Battery PDO Voltage");
                Err_11.UpdateDescriptionID(CommonCheck_PD_Error.Battery_Pdo_Voltage);


                // The order here sets the order of ErrLst, which UpdateCommonTestDesc and
                // AddTesttoMain rely on.
                ErrLst.Add(Err_1);
                ErrLst.Add(Err_2);
                ErrLst.Add(Err_3);
                ErrLst.Add(Err_4);
                ErrLst.Add(Err_5);
                ErrLst.Add(Err_6);
                ErrLst.Add(Err_7);
                ErrLst.Add(Err_8);
                ErrLst.Add(Err_9);
                ErrLst.Add(Err_10);
                ErrLst.Add(Err_11);
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            // A bucket fails the assertion only if it holds at least one message index; a bucket
            // with descriptions but no index does not.
            PD_Error_Element objPDElement = ErrLst.Find( x => x.MsgInd.Count > 0);
            if (objPDElement == null)
            {
                Assertion1.UpdateTestResult(TestResult.Pass);
            }
            else
            {
                Assertion1.UpdateTestResult(TestResult.Fail);
            }

            // Copies the packet indices and descriptions of the buckets into Assertion1 after its
            // result has been set.
            MapPDPacketandErrorDescToTestResult(Assertion1, ErrLst);
        }

        public override void AddTesttoMain()
        {
            try
            {
                // Hands the buckets to the shared element list and adds Assertion1 as a child of
                // ValidationResult.
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                ValidationResult.AddTest(Assertion1);
            }
            catch (Exception exp)
            {
                ValidationResult.UpdateTestResult(TestResult.Incomplete);
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }
    }
}
