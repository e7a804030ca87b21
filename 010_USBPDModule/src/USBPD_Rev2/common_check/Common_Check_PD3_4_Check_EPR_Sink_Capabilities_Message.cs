/*
 * Checks each EPR sink capabilities message the device sent on port A, using the device's VIF
 * settings and the captured PD message stream. InitTestRes must run first: it creates six
 * assertion results and six error elements that start null, one pair per check. Validate then
 * walks the captured messages. For each one that passes the header, AMS and tester-request gates,
 * it records faults into the error elements through FirstPDOValidation, Step5Validation,
 * SPRAllPDOValidation and Assert_6_Validation. UpdateCommonTestDesc later marks each assertion
 * Pass or Fail from its error element, and AddTesttoMain attaches the assertions and errors to
 * ValidationResult and ObjErrResults_EleLst.
 */
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TestCaseHelper;
using USB_PDModule;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Plugs into the CommonCheck lifecycle: InitTestRes, Validate, UpdateCommonTestDesc and
    /// AddTesttoMain all share the assertion and error fields below.
    /// </summary>
    class Common_Check_PD3_4_Check_EPR_Sink_Capabilities_Message : CommonCheck
    {
        /// <summary>
        /// Both properties are replaced with new objects by InitTestRes, so anything kept from
        /// before that call is discarded.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Assertion N reports on Err N. UpdateCommonTestDesc passes an assertion only while its
        /// error element holds no message index.
        /// </summary>
        PDTestResult Assertion1 = null;
        PDTestResult Assertion2 = null;
        PDTestResult Assertion3 = null;
        PDTestResult Assertion4 = null;
        PDTestResult Assertion5 = null;
        PDTestResult Assertion6 = null;
        /// <summary>
        /// The error elements gather packet indices and descriptions during Validate. Err1 covers
        /// the missing tester request, Err3 the extended header size, Err4 the first PDO, Err5 the
        /// remaining PDOs against VIF and power, and Err6 the EPR PDO rules.
        /// </summary>
        PD_Error_Element Err1 = null;
        PD_Error_Element Err2 = null;
        PD_Error_Element Err3 = null;
        PD_Error_Element Err4 = null;
        PD_Error_Element Err5 = null;
        PD_Error_Element Err6 = null;

        /// <summary>
        /// Only forwards the helpers to CommonCheck. The m_ObjConfigHelper and m_ObjValHelper used
        /// throughout are not declared in this class.
        /// </summary>
        public Common_Check_PD3_4_Check_EPR_Sink_Capabilities_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
        }

        #region Common_Validate
        /// <summary>
        /// The parameters are not read here. Every exception is logged and swallowed, so a failure
        /// partway leaves whatever errors were already recorded.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // A cable DUT passes outright without any message being inspected.
                // CheckVIFRequirements repeats a cable test on DUTType_P1, which also covers
                // CABLE_VPD.
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                {
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    ValidationResult.UpdateTestDesc("DUT type is cable", -1, true);
                    return;
                }

                // A missing EPR-as-sink VIF value is read as NO, so later messages are checked
                // against it only when it equals Status.CTS.
                Status? VIFEprSnkSupAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPRModeCapableAsSnk) ?? Status.NO;
                VIFElementClass NumSrcPDOVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NumberOfSrcPDO);
                Status? HighCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HighCap_Set);
                Status? UnconsPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unconstrained_Pwr);
                Status? UsbCommCape = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Comm_Capable);
                Status? SwapToDFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dr_Swap_To_DFP);
                Status? SwapToUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Dr_Swap_To_UFP);
                FRSwap? FRSReqAsInitSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap);

                var DictPDModeDet = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // Sink PDOs from the VIF, keyed by PDO position starting at 1. The key matches the
                // PdoList index used for the message, and Count gives the expected number of PDOs.
                var DictVIFSnkPdo = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();

                // The VIF values must be present before any message is examined. A false result
                // has already set ValidationResult where a reason applies.
                if (!CheckVIFRequirements(VIFEprSnkSupAsSnk, NumSrcPDOVif, HighCap, UnconsPower, UsbCommCape, SwapToDFP, SwapToUFP, FRSReqAsInitSrc))
                    return;

                // Collects every device-sent (non-tester) Get_EPR_Sink_Caps message on port A,
                // kept in capture order.
                List<PDMessage> _MsgSnkCapList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList
                    .FindAll(x => x.msgType == MsgType.Get_EPR_Sink_Caps && !x.IsTesterMsg);

                for (int i = 0; i < _MsgSnkCapList.Count; i++)
                {
                    // UpdateTestRes is not declared in this class. It is set to true for every
                    // message found, before any checks run on it.
                    UpdateTestRes = true;
                    PDMessage eprSinkCap = _MsgSnkCapList[i];

                    // PD3_0 is the fallback when the header lacks a SpecRevision element. In that
                    // case the result is marked Aborted, but the message is still checked under
                    // PD3_0 rules, which skips the FR_Swap check in FirstPDOValidation.
                    PD_Spec_Revision SpecRev = PD_Spec_Revision.PD3_0;
                    var pdHdr = UsbPDHelper.GetHeaderDetails(eprSinkCap.Header, eprSinkCap.sopType, eprSinkCap.msgType).GetPDOElement(PDOEnum.SpecRevision);
                    if (pdHdr.PdoType == PDOEnum.SpecRevision)
                        SpecRev = (PD_Spec_Revision)pdHdr.DecValue;
                    else
                    {
                        ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        ValidationResult.UpdateTestDesc("Couldn't capture PD mode");
                    }

                    if (eprSinkCap.msgType == MsgType.Get_EPR_Sink_Caps)
                    {
                        var ext = UsbPDHelper.GetHeaderDetails(eprSinkCap.Header, eprSinkCap.sopType, eprSinkCap.msgType).GetPDOElement(PDOEnum.ExtendedMessageType);

                        // Only messages whose header Extended field decodes to 1 go further.
                        // Others are skipped without recording anything.
                        if (ext.DecValue == 1)
                        {
                            // Finds the atomic message sequence that contains this message by its
                            // global index. When none is found, the else branch fails Assertion2
                            // directly.
                            AtomicMessageSequence AMS = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, eprSinkCap.ActualGlobalIndex, false);

                            if (AMS != null)
                            {
                                int EPRGetSrcIndex;
                                // GetObtIndex sets the index to -1 when the sequence has no
                                // element of this message type, and the message is then skipped
                                // silently.
                                AMS.ExpAMS.GetObtIndex(eprSinkCap.msgType, out EPRGetSrcIndex, false);
                                if (EPRGetSrcIndex != -1)
                                {
                                    AMSElement ams = AMS.ExpAMS.AmsElement[EPRGetSrcIndex];
                                    PDMessage _tmpPdMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ams.ObtainedPDMsgIndex];
                                    // The message is passed by ref so the helper can swap it for
                                    // the chunk it selects. For a chunked message, only the chunk
                                    // whose global index matches the resolved one is validated;
                                    // the rest fall to the continue below.
                                    m_ObjValHelper.ConsiderTheLastChunkMessage(AMS.ExpAMS.AmsElement[EPRGetSrcIndex].ChunkDetails, ref _tmpPdMsg);
                                    if (eprSinkCap.ActualGlobalIndex != _tmpPdMsg.ActualGlobalIndex)
                                        continue;

                                    // The expected PDO count is the number of VIF sink PDOs, used
                                    // in the data-size formula below.
                                    var ExpNumSrcPDO = (uint)DictVIFSnkPdo.Count;

                                    // List.Find returns the first match, so this is the earliest
                                    // tester EPR_Get_Sink_Cap request captured before this
                                    // message. Any earlier request satisfies it, not only the one
                                    // just before.
                                    PDMessage _tmpTstMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(
                                        x => x.msgTypeSec == MsgTypeSec.EPR_Get_Sink_Cap && x.IsTesterMsg && x.ActualGlobalIndex < eprSinkCap.ActualGlobalIndex);

                                    // Every check below runs only when the VIF marks EPR as sink
                                    // with Status.CTS. Otherwise the message is accepted without
                                    // any record.
                                    if (VIFEprSnkSupAsSnk == Status.CTS)
                                    {
                                        if (_tmpTstMsg != null && _tmpTstMsg.msgTypeSec == MsgTypeSec.EPR_Get_Sink_Cap)
                                        {
                                            // Expected data size in bytes is (7 + VIF sink PDO
                                            // count − NumberOfSrcPDO spec value) × 4. For example,
                                            // 10 VIF sink PDOs and a spec value of 1 give (7 + 9)
                                            // × 4 = 64.
                                            var ExpDataSize = (7 + (ExpNumSrcPDO - NumSrcPDOVif.SpecVal)) * 4;
                                            // PdoList[0] carries the extended header fields, which
                                            // is why the PDO checks below start at index 1.
                                            var x = eprSinkCap.PdoList[0].GetPDOElement(PDOEnum.DataSize).DecValue;

                                            if (!(x == ExpDataSize))
                                            {
                                                Err3.AddMessageInd(eprSinkCap.ActualGlobalIndex);
                                                Err3.AddErrorDescription(string.Format("Data size in the extended header exp:{0} and obt:{1}", ExpDataSize, x));
                                            }

                                            // The four checks run in sequence on the same message.
                                            // Each catches its own exceptions, so a failure in one
                                            // does not stop the others.
                                            FirstPDOValidation(DictVIFSnkPdo, HighCap, UnconsPower, UsbCommCape, SwapToDFP, SwapToUFP, FRSReqAsInitSrc, eprSinkCap, SpecRev);
                                            Step5Validation(DictVIFSnkPdo, eprSinkCap);
                                            SPRAllPDOValidation(eprSinkCap);
                                            Assert_6_Validation(eprSinkCap);
                                        }
                                        else
                                        {
                                            // Without a prior tester request, none of the PDO
                                            // checks run for this message.
                                            Err1.AddMessageInd(eprSinkCap.ActualGlobalIndex);
                                            Err1.AddErrorDescription("Tester failed to send Get_EPR_Snk_Capabilities");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Assertion2.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                Assertion2.UpdateTestDesc(string.Format("Extended field in the Message Header is set to {0} at packet index {1}", ext.DecValue, eprSinkCap.ActualGlobalIndex), -1, true);
                            }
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
        /// EPR rules: PDOs from index 8 on may only be Fixed or Augmented, with at most one
        /// Augmented. Unused SPR slots must be padded, and both the SPR and EPR profiles must be in
        /// order. All findings go to Err6.
        /// </summary>
        private void Assert_6_Validation(PDMessage curPdMsg)
        {
            try
            {
                // Index 0 is the extended header and indices 1 to 7 are the seven SPR positions,
                // so EPR PDOs begin at index 8.
                int EPROfst = 8;
                int AVSCount = 0;
                if (curPdMsg.PdoList.Count > EPROfst)
                {
                    for (int objOfst = EPROfst; objOfst < curPdMsg.PdoList.Count; objOfst++)
                    {
                        // PDOs without a PowerSrcType element are ignored by both the type check
                        // and the Augmented count.
                        var pdo = curPdMsg.PdoList[objOfst].GetPDOElement(PDOEnum.PowerSrcType);
                        if (pdo.PdoType == PDOEnum.PowerSrcType)
                        {
                            // Types are compared by their declared-name strings. Any other supply
                            // type adds one error per offending PDO.
                            if (pdo.Desc != PowerSupplyType.Fixed.DeclaredName() && pdo.Desc != PowerSupplyType.Augmented.DeclaredName())
                            {
                                Err6.AddErrorDescription(string.Format("UUT supporting other {0}", PDOEnum.PowerSrcType.DeclaredName()));
                                Err6.AddMessageInd(curPdMsg.ActualGlobalIndex);
                            }

                            if (pdo.Desc == PowerSupplyType.Augmented.DeclaredName())
                                AVSCount++;
                        }
                    }
                    // Two or more Augmented EPR PDOs add a single error for the message, however
                    // many there are.
                    if (AVSCount > 1)
                    {
                        Err6.AddErrorDescription("Check EPR AVS PDO");
                        Err6.AddMessageInd(curPdMsg.ActualGlobalIndex);
                    }
                }

                // Both profiles come from ModuleHelper. The dummy profile is compared here with
                // the number of unused SPR positions.
                var sprPowerPfl = ModuleHelper.GetSPRPowerProfile(curPdMsg);
                var dummySprPowerPfl = ModuleHelper.GetDummySPRPowerProfile(curPdMsg);

                if (curPdMsg.PdoList.Count > 7)
                {
                    var SPR = 7;
                    // Fewer than seven real SPR PDOs means the gap must be filled exactly. For
                    // example, 4 SPR PDOs give a difference of 3, so exactly 3 dummy PDOs are
                    // expected, and 2 or 4 add an error.
                    if (sprPowerPfl.Count < SPR)
                    {
                        var diffPdoCount = SPR - sprPowerPfl.Count;
                        if (!(dummySprPowerPfl.Count == diffPdoCount))
                        {
                            Err6.AddErrorDescription(string.Format("Unused SPR PDOs. Expected : {0}, Obtained : {1}", diffPdoCount, dummySprPowerPfl.Count));
                            Err6.AddMessageInd(curPdMsg.ActualGlobalIndex);
                        }
                    }
                }

                // One error is added when either profile is out of order, even if both are.
                bool IsSPRPPOInOrder = ModuleHelper.IsPowerProfileInOrder(sprPowerPfl);
                var eprPowerPfl = ModuleHelper.GetEPRPowerProfile(curPdMsg);
                bool IsEPRPPOInOrder = ModuleHelper.IsPowerProfileInOrder(eprPowerPfl);

                if (!IsSPRPPOInOrder || !IsEPRPPOInOrder)
                {
                    Err6.AddErrorDescription("PDOs not in correct order");
                    Err6.AddMessageInd(curPdMsg.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                // An exception adds "Step-6: Incomplete" so that Assertion6 fails rather than
                // passing on a partial check.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err6.AddErrorDescription("Step-6: Incomplete");
                Err6.AddMessageInd(curPdMsg.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Returns false, stopping Validate, for cable DUTs, an unloaded VIF, or any null VIF
        /// value. Only the last two set a Fail result.
        /// </summary>
        private bool CheckVIFRequirements(Status? eprSuppAsSnk, VIFElementClass numSrcPDOs, Status? highCapSet, Status? unconsPow, Status? usbCommCap, Status? swapToDFP,
            Status? swapToUFP, FRSwap? fRSReqAsInitSrc)
        {
            bool status = true;
            try
            {
                // The cable case returns false without touching ValidationResult.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.CABLE || ModuleHelper.DUTType_P1 == USBPDDeviceType.CABLE_VPD)
                {
                    status = false;
                }
                else
                {
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        ValidationResult.UpdateTestDesc("VIF file is not loaded");
                        status = false;
                    }
                    else
                    {
                        // The names of all missing values are joined into one description, so the
                        // user sees every gap at once rather than only the first.
                        if (eprSuppAsSnk == null || numSrcPDOs == null || highCapSet == null || unconsPow == null || usbCommCap == null ||
                          swapToDFP == null || swapToUFP == null || fRSReqAsInitSrc == null)
                        {
                            StringBuilder sb = new StringBuilder();
                            if (eprSuppAsSnk == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.EPRModeCapableAsSnk.DeclaredName()));
                            if (numSrcPDOs == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.NumberOfSrcPDO.DeclaredName()));
                            if (highCapSet == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.HighCap_Set.DeclaredName()));
                            if (unconsPow == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Unconstrained_Pwr.DeclaredName()));
                            if (usbCommCap == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.USB_Comm_Capable.DeclaredName()));
                            if (swapToDFP == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.Dr_Swap_To_DFP.DeclaredName()));
                            if (swapToUFP == null)
                                sb.Append(string.Format("{0},", USB_PD_Module_C2_Enums.Dr_Swap_To_UFP.DeclaredName()));
                            if (fRSReqAsInitSrc == null)
                                sb.Append(string.Format("{0}, ", USB_PD_Module_C2_Enums.FR_Swap.DeclaredName()));

                            ValidationResult.UpdateTestDesc(string.Format("{0}:VIF value for few fields is missing,", TestCase.DeclaredName()));
                            ValidationResult.UpdateTestDesc(sb.ToString());
                            ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            status = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the result becomes Aborted, but status stays true, so Validate
                // still goes on to read the messages.
                ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Checks fixed fields of the first sink PDO against fixed values and VIF flags, recording
        /// into Err4. The position argument 2 matches PdoList[1] and VIF key 1, the same mapping
        /// Step5Validation uses with i + 1.
        /// </summary>
        private void FirstPDOValidation(Dictionary<int, VIFComplexType> VIFSnkPdo, Status? HighCapSet, Status? UnconsPoweVIF, Status? usbCommCapeVIF,
            Status? SwapToDFP, Status? SwapToUFP, FRSwap? FRSReqAsInitSrc, PDMessage eprSinkCap, PD_Spec_Revision SpecRev)
        {
            try
            {
                // An empty PdoList adds no error and skips every first-PDO check.
                if (eprSinkCap.PdoList.Count > 0)
                {
                    // Expected value 0 is passed for the supply type of the first PDO.
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.PowerSrcType, 0, eprSinkCap, 2);

                    int UnchkData = 0;
                    // Unchecked is expected to be 1 only for the NBSNK, NBSNK_VPD and SNK device
                    // types, and 0 for all others.
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.NBSNK || ModuleHelper.DUTType_P1 == USBPDDeviceType.NBSNK_VPD
                        || ModuleHelper.DUTType_P1 == USBPDDeviceType.SNK)
                        UnchkData = 1;

                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.UncheckedClass, UnchkData, eprSinkCap, 2);

                    // Each VIF flag maps to 1 when it equals Status.CTS and to 0 otherwise,
                    // including NO.
                    var HigherCap = (HighCapSet == Status.CTS)? 1 : 0;
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.HigherCapability, HigherCap, eprSinkCap, 2);

                    var UnconsPynPwr = (UnconsPoweVIF == Status.CTS) ? 1 : 0;
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.Unconstrained_Pwr, UnconsPynPwr, eprSinkCap, 2);

                    var UsbCommatble = (usbCommCapeVIF == Status.CTS) ? 1 : 0;
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.USB_Comm_Capable, UsbCommatble, eprSinkCap, 2);

                    // Dual-role data is expected to be 1 when either data-role swap direction is
                    // Status.CTS.
                    var SwapStatus = 0;
                    if (SwapToDFP == Status.CTS || SwapToUFP == Status.CTS)
                        SwapStatus = 1;

                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.DualRoleData, SwapStatus, eprSinkCap, 2);

                    // Unchunked extended message support is expected to be 1 no matter what the
                    // VIF says.
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.Unchunked_Extended_Msg_Supported, 1, eprSinkCap, 2);

                    // FR_Swap is compared only for PD3_1 headers. The cast of the nullable value
                    // would throw if it were null, which the catch turns into "Step-4:
                    // Incomplete"; CheckVIFRequirements rejects a null value before this runs.
                    if (SpecRev == PD_Spec_Revision.PD3_1)
                    {
                        m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.FR_Swap, (int)FRSReqAsInitSrc, eprSinkCap, 2);
                    }

                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.Reserved, 0, eprSinkCap, 2);
                    // The first PDO must state 5 as its voltage.
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.Voltage, 5, eprSinkCap, 2);

                    // A VIF without key 1 throws KeyNotFoundException here, which also ends as
                    // "Step-4: Incomplete".
                    VIFElementClass VIFOpCurrent = VIFSnkPdo[1].GetVifElement(USB_PD_Module_C2_Enums.OpCurrent);
                    m_ObjValHelper.CheckPDOElement(Err4, PDOEnum.Maximum_Current, VIFOpCurrent.DecodedVal, eprSinkCap, 2);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err4.AddErrorDescription("Step-4: Incomplete");
                Err4.AddMessageInd(eprSinkCap.ActualGlobalIndex);
            }
        }
        #endregion Common_Validate

        #region InitTestRes
        /// <summary>
        /// Must run before Validate, UpdateCommonTestDesc and AddTesttoMain, since all of them
        /// dereference these fields, which start null. Calling it again replaces everything
        /// gathered before.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // The error list and ValidationResult are both constructed with the PD3_4
                // sink-capabilities enum.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD3_4_Check_EPR_Sink_Capabilities_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD3_4_Check_EPR_Sink_Capabilities_Message.DeclaredName(), "");

                // The assertion names and IDs are fixed. Each one is later paired with the error
                // element of the same number.
                Assertion1 = new PDTestResult("Get_EPR_Sink_Capabilities message check", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD3.4#1";

                Assertion2 = new PDTestResult("Message Header check", "");
                Assertion2.TestAssertionDesc = "COMMON.CHECK.PD3.4#2";

                Assertion3 = new PDTestResult("Extended Header check", "");
                Assertion3.TestAssertionDesc = "COMMON.CHECK.PD3.4#3";

                Assertion4 = new PDTestResult("First PDO fields check", "");
                Assertion4.TestAssertionDesc = "COMMON.CHECK.PD3.4#4";

                Assertion5 = new PDTestResult("SPR PDOs power rules check", "");
                Assertion5.TestAssertionDesc = "COMMON.CHECK.PD3.4#5";

                Assertion6 = new PDTestResult("EPR PDOs power rules check", "");
                Assertion6.TestAssertionDesc = "COMMON.CHECK.PD3.4#6";

                Err1 = new PD_Error_Element("EPR_Supported_as_Snk");
                Err1.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_EPR_Snk_Supp);

                Err2 = new PD_Error_Element("Extended field");
                Err2.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_Ext_Field);

                Err3 = new PD_Error_Element("Data size extended header");
                Err3.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_Data_Ext_Hdr);

                Err4 = new PD_Error_Element("First EPR Sink PDO");
                Err4.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_First_EPR_Snk_PDO);

                Err5 = new PD_Error_Element("SPR PDO");
                Err5.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_SPR_PDO);

                Err6 = new PD_Error_Element("EPR PDO");
                Err6.UpdateDescriptionID(CommonCheck_PD_Error.Common_Check_PD3_4_Check_EPR_PDO);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion InitTestRes

        #region UpdateCommonTestDesc
        /// <summary>
        /// Sets each assertion from the count of message indices in its paired error element, then
        /// copies those packets and descriptions onto it. It must run after Validate and before
        /// results are reported.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                if (Err1.MsgInd.Count == 0)
                    Assertion1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion1.UpdateTestResult(AppFrameWork.TestResult.Fail);

                if (Err2.MsgInd.Count == 0)
                    Assertion2.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion2.UpdateTestResult(AppFrameWork.TestResult.Fail);

                if (Err3.MsgInd.Count == 0)
                    Assertion3.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion3.UpdateTestResult(AppFrameWork.TestResult.Fail);

                if (Err4.MsgInd.Count == 0)
                    Assertion4.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion4.UpdateTestResult(AppFrameWork.TestResult.Fail);

                if (Err5.MsgInd.Count == 0)
                    Assertion5.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion5.UpdateTestResult(AppFrameWork.TestResult.Fail);

                if (Err6.MsgInd.Count == 0)
                    Assertion6.UpdateTestResult(AppFrameWork.TestResult.Pass);
                else
                    Assertion6.UpdateTestResult(AppFrameWork.TestResult.Fail);

                // The mapping is one-to-one, Assertion N to Err N, matching the pass/fail
                // decisions above.
                MapPDPacketandErrorDescToTestResult(Assertion1, Err1);
                MapPDPacketandErrorDescToTestResult(Assertion2, Err2);
                MapPDPacketandErrorDescToTestResult(Assertion3, Err3);
                MapPDPacketandErrorDescToTestResult(Assertion4, Err4);
                MapPDPacketandErrorDescToTestResult(Assertion5, Err5);
                MapPDPacketandErrorDescToTestResult(Assertion6, Err6);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion UpdateCommonTestDesc

        #region AddTesttoMain
        /// <summary>
        /// Attaches all six assertions as child tests of ValidationResult and all six error
        /// elements to the error list, in numeric order.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(Assertion1);
                ValidationResult.AddTest(Assertion2);
                ValidationResult.AddTest(Assertion3);
                ValidationResult.AddTest(Assertion4);
                ValidationResult.AddTest(Assertion5);
                ValidationResult.AddTest(Assertion6);

                ObjErrResults_EleLst.AddCommChkElement(Err1);
                ObjErrResults_EleLst.AddCommChkElement(Err2);
                ObjErrResults_EleLst.AddCommChkElement(Err3);
                ObjErrResults_EleLst.AddCommChkElement(Err4);
                ObjErrResults_EleLst.AddCommChkElement(Err5);
                ObjErrResults_EleLst.AddCommChkElement(Err6);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion AddTesttoMain

        /// <summary>
        /// Compares every PDO from index 1 on with the VIF sink PDO at the same key and recorded
        /// supply type, recording into Err5. A null VIF dictionary marks the whole result Aborted.
        /// </summary>
        private void Step5Validation(Dictionary<int, VIFComplexType> VIFSnkPdo, PDMessage SinkCap)
        {
            try
            {
                if (VIFSnkPdo != null)
                {
                    for (int i = 1; i < SinkCap.PdoList.Count; i++)
                    {
                        // ParamValue is cast to int for the type, while the other checks read
                        // DecValue.
                        int PDOType = (int)SinkCap.PdoList[i].GetPDOElement(PDOEnum.PowerSrcType).ParamValue;
                        if (VIFSnkPdo.ContainsKey(i))
                        {
                            VIFComplexType VIFPDO = VIFSnkPdo[i];

                            PowerSupplyType? VIFPDOType = (PowerSupplyType?)VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.Expt_PDO_Type);
                            // A null VIF type never equals the PDO type, so it is reported as a
                            // mismatch with an empty VIF name.
                            if (VIFPDOType != (PowerSupplyType)PDOType)
                            {
                                Err5.AddErrorDescription(string.Format("Mismatch in Supply Type. PD Message: {0} and VIF: {1}", ((PowerSupplyType)PDOType).DeclaredName(), VIFPDOType?.DeclaredName()));
                                Err5.AddMessageInd(SinkCap.ActualGlobalIndex);
                            }
                            else if (PDOType == (int)PowerSupplyType.Fixed)
                            {
                                // Reserved bits are checked before the zero-voltage test, so even
                                // the PDO that ends the loop gets this check.
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Reserved, 0, SinkCap, i + 1);

                                VIFElementClass VIFMinVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.FixedMinVltage);
                                // A Fixed PDO with voltage 0 stops the loop. That PDO's voltage
                                // and current, and every later PDO, including EPR ones, are not
                                // compared with the VIF.
                                if (SinkCap.PdoList[i].GetPDOElement(PDOEnum.Voltage).DecValue == 0)
                                {
                                    break;
                                }
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Voltage, VIFMinVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFOpCurrent = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.OpCurrent);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Maximum_Current, VIFOpCurrent.DecodedVal, SinkCap, i + 1);
                            }
                            else if (PDOType == (int)PowerSupplyType.Variable)
                            {
                                VIFElementClass VIFMinVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MinVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Minimum_Voltage, VIFMinVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFMaxVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MaxVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Maximum_Voltage, VIFMaxVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFOpCurrtent = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.OpCurrent);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Maximum_Current, VIFOpCurrtent.DecodedVal, SinkCap, i + 1);
                            }
                            else if (PDOType == (int)PowerSupplyType.Battery)
                            {
                                VIFElementClass VIFMinVoltage = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MinVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Minimum_Voltage, VIFMinVoltage.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFMaxVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MaxVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Maximum_Voltage, VIFMaxVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFOperationalPower = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.OpPowerFixed);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Operational_Power, VIFOperationalPower.DecodedVal, SinkCap, i + 1);
                            }
                            else if (PDOType == (int)PowerSupplyType.Augmented)
                            {
                                // Augmented PDOs check PPSType plus three Reserved fields. The
                                // extra "27", "16" and "7" arguments tell CheckPDOElement which
                                // Reserved field each call is meant for.
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.PPSType, 0, SinkCap, i + 1);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Reserved, 0, SinkCap, i + 1, "", "27");
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Reserved, 0, SinkCap, i + 1, "", "16");
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Reserved, 0, SinkCap, i + 1, "", "7");

                                VIFElementClass VIFMinVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MinVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Minimum_Voltage, VIFMinVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFMaxVlt = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.MaxVoltage);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Maximum_Voltage, VIFMaxVlt.DecodedVal, SinkCap, i + 1);

                                VIFElementClass VIFOperationalCurrent = VIFPDO.GetVifElement(USB_PD_Module_C2_Enums.OpCurrent);
                                m_ObjValHelper.CheckPDOElement(Err5, PDOEnum.Operational_Current, VIFOperationalCurrent.DecodedVal, SinkCap, i + 1);
                            }
                            else
                            {
                                // Reached only when the VIF and the message agree on a type that
                                // is none of the four handled ones.
                                Err5.AddMessageInd(SinkCap.ActualGlobalIndex);
                                Err5.AddErrorDescription(string.Format("Incorrect Supply Type: {0}", ((PowerSupplyType)PDOType).DeclaredName()));
                            }
                        }
                        else
                        {
                            // A PDO position missing from the VIF adds one error and stops the
                            // loop, so later PDOs go unchecked.
                            Err5.AddErrorDescription("Mismatch between Tester and VIF Sink PDO's");
                            Err5.AddMessageInd(SinkCap.ActualGlobalIndex);
                            break;
                        }

                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                    ValidationResult.UpdateTestDesc("VIF value for Sink PDO is missing", -1, true);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err5.AddErrorDescription("Step5: Incomplete");
                Err5.AddMessageInd(SinkCap.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Checks SPR ordering, duplicate voltages and the power of each PDO against the VIF
        /// PD_Power_As_Sink value. Each finding is recorded in Err5 with the message index.
        /// </summary>
        private void SPRAllPDOValidation(PDMessage msgDUTSnkCap)
        {
            try
            {
                // The loop bound comes from the SPR profile count, but PdoList is read at the same
                // index. Starting at 1 skips index 0 of both.
                List<PsTestSelection> pdpwrProfile = ModuleHelper.GetSPRPowerProfile(msgDUTSnkCap);
                VIFElementClass tstRslt = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Sink);

                // Each supply type keeps its own list in message order, so ordering and duplicates
                // are judged only among PDOs of the same type.
                List<double> FixedVltList = new List<double>();
                List<PDOVoltageRange> VariableVltList = new List<PDOVoltageRange>();
                List<PDOVoltageRange> BatteryVltList = new List<PDOVoltageRange>();
                List<PDOVoltageRange> AugmentedVltList = new List<PDOVoltageRange>();

                double PwrProfile = -1;
                for (int i = 1; i < pdpwrProfile.Count; i++)
                {
                    PowerSupplyType val = (PowerSupplyType)(int)msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.PowerSrcType).DecValue;

                    // Minimum and maximum voltage are read for every PDO whatever its type. Only
                    // Variable, Battery and Augmented use them.
                    var minVoltage = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Minimum_Voltage).DecValue;
                    var maxVoltage = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Maximum_Voltage).DecValue;
                    PDOVoltageRange vltRange = new PDOVoltageRange(minVoltage, maxVoltage);

                    List<PDOVoltageRange> vltValidationList = null;
                    string VltValidationStr = "";
                    bool MaxVltTobeValidate = false;
                    if (val == PowerSupplyType.Fixed)
                    {
                        var fixedVlt = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Voltage).DecValue;
                        // Order is checked only against the previous Fixed voltage. For example,
                        // 5, 9, 5 adds an order error and a duplicate error at the third PDO.
                        if (FixedVltList.Count > 0)
                        {
                            if (FixedVltList.Last() > fixedVlt)
                            {
                                Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                                Err5.AddErrorDescription("Fixed Supply voltage is not in Increasing order");
                            }
                        }
                        // A repeated voltage is not appended, so with 5, 9, 9 the list stays [5,
                        // 9] and only the duplicate error is added.
                        if (FixedVltList.Contains(fixedVlt))
                        {
                            Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err5.AddErrorDescription("Two Fixed PDO's has same voltage");
                        }
                        else
                            FixedVltList.Add(fixedVlt);

                        // Fixed power is voltage times maximum current. For example, 20 × 3 = 60
                        // exceeds a PD_Power_As_Sink of 45 and adds an error.
                        PwrProfile = fixedVlt * msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Maximum_Current).DecValue;
                    }
                    else if (val == PowerSupplyType.Variable)
                    {
                        vltValidationList = VariableVltList;
                        VltValidationStr = "Variable Minimum voltage";
                        MaxVltTobeValidate = false;
                        // Variable order compares minimum voltages. CheckStep1E returns the same
                        // range it was given.
                        vltRange = CheckStep1E(msgDUTSnkCap, vltRange, vltValidationList, VltValidationStr, MaxVltTobeValidate);
                        // Contains relies on PDOVoltageRange's equality to detect a repeated
                        // range.
                        if (VariableVltList.Contains(vltRange))
                        {
                            Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err5.AddErrorDescription("Two Variable PDO's has same voltage");
                        }
                        else
                            VariableVltList.Add(vltRange);

                        // Variable power uses the maximum voltage times maximum current.
                        PwrProfile = maxVoltage * msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Maximum_Current).DecValue;
                    }
                    else if (val == PowerSupplyType.Battery)
                    {
                        vltValidationList = BatteryVltList;
                        VltValidationStr = "Battery Minimum voltage";
                        MaxVltTobeValidate = false;
                        vltRange = CheckStep1E(msgDUTSnkCap, vltRange, vltValidationList, VltValidationStr, MaxVltTobeValidate);
                        if (BatteryVltList.Contains(vltRange))
                        {
                            Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err5.AddErrorDescription("Two Battery PDO's has same voltage");
                        }
                        else
                            BatteryVltList.Add(vltRange);

                        // Battery power is taken directly from the Operational_Power field.
                        PwrProfile = msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Operational_Power).DecValue;
                    }
                    else if (val == PowerSupplyType.Augmented)
                    {
                        vltValidationList = AugmentedVltList;
                        VltValidationStr = "APDO Maximum voltage";
                        MaxVltTobeValidate = true;
                        // Augmented order compares maximum voltages instead of minimums.
                        vltRange = CheckStep1E(msgDUTSnkCap, vltRange, vltValidationList, VltValidationStr, MaxVltTobeValidate);
                        if (AugmentedVltList.Contains(vltRange))
                        {
                            Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err5.AddErrorDescription("Two Augmented PDO's has same voltage");
                        }

                        // Unlike the other types, the range is appended even when it repeats, so a
                        // later Augmented PDO is compared against it.
                        AugmentedVltList.Add(vltRange);

                        // The maximum voltage is converted by GetPPSFixedNominalVoltage before it
                        // is multiplied by the operational current.
                        maxVoltage = m_ObjValHelper.GetPPSFixedNominalVoltage(maxVoltage);
                        PwrProfile = maxVoltage * msgDUTSnkCap.PdoList[i].GetPDOElement(PDOEnum.Operational_Current).DecValue;
                    }

                    // PwrProfile stays -1 only when the supply type is none of the four handled,
                    // and that adds the "Couldn't validate" error.
                    if (PwrProfile != -1)
                    {
                        if (tstRslt != null)
                        {
                            // Equal power passes; only a value strictly above the VIF figure is an
                            // error.
                            if (PwrProfile > tstRslt.DecodedVal)
                            {
                                Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                                Err5.AddErrorDescription(string.Format("Obtained Power:{0}W and Exp Power:{1}W", PwrProfile, tstRslt.DecodedVal));
                            }
                        }
                        else
                        {
                            Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                            Err5.AddErrorDescription("VIF field PD_Power_As_Sink is missing");
                        }
                    }
                    else
                    {
                        Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
                        Err5.AddErrorDescription("Couldn't validate PDP power as sink");
                    }
                    // The reset keeps one PDO's power from carrying over into the next iteration.
                    PwrProfile = -1;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                Err5.AddErrorDescription("Step5: Incomplete");
                Err5.AddMessageInd(msgDUTSnkCap.ActualGlobalIndex);
            }
        }

        /// <summary>
        /// Checks that VltRange does not drop below the last range of its type, using maximum
        /// voltage when IsMaxVlt is true and minimum voltage otherwise. An empty list passes, and
        /// the range is returned unchanged for the caller to store.
        /// </summary>
        private PDOVoltageRange CheckStep1E(PDMessage msgDUTSrcCap, PDOVoltageRange VltRange, List<PDOVoltageRange> Temp, string ErrDesc, bool IsMaxVlt)
        {
            try
            {
                if (Temp.Count > 0)
                {
                    double curVolt = Temp.Last().MinVoltage;
                    double vltVal = VltRange.MinVoltage;

                    if (IsMaxVlt)
                    {
                        curVolt = Temp.Last().MaxVoltage;
                        vltVal = VltRange.MaxVoltage;
                    }

                    // Equal values pass, so only a strict decrease counts as out of order. For
                    // example, a minimum of 5 after 9 adds an error.
                    if (curVolt > vltVal)
                    {
                        Err5.AddMessageInd(msgDUTSrcCap.ActualGlobalIndex);
                        Err5.AddErrorDescription(ErrDesc + " is not in Increasing order");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged and the range is still returned, so the
                // caller's duplicate and power checks go on.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return VltRange;
        }
    }
}
