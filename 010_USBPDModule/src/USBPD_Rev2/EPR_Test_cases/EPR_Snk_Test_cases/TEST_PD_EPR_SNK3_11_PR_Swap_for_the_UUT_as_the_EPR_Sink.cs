/*
 * Checks a captured USB Power Delivery trace for an EPR sink test: the tester sends EPR
 * Get_Sink_Cap to the unit under test, watches it enter EPR mode, drives an EPR request contract
 * and then asks for a power role swap. Validate first loads three VIF port values into shared
 * Status fields. Then, for each supported PD mode, it cuts the capture down to that mode's window
 * and runs the assertion checks in a fixed order: sink capability reply, EPR mode entry and cable
 * identity, EPR request with GoodCRC, and PR_Swap reply. The swap check runs only when the unit's
 * EPR_Request was found. Each assertion keeps its verdict in its own PDTestResult, and these are
 * gathered per mode into baseTestResult.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using NorveVo.AMS_validation;
using USB_PDModule;
using TestCaseHelper;
using AppFrameWork;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// Builds on USBPD_2_TestCase, whose PreConfigure, Configure and Validate run through the base
    /// calls below. This class adds the checks for assertions 2, 4, 5, 6 and 7 of
    /// TEST.PD.EPR.SNK3.11.
    /// </summary>
    public class TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the test condition of the PD mode being evaluated. ValidateFWImplementation sets
        /// it at the top of each loop pass and IsChunkedRequest reads it, so it only means
        /// something while that loop runs.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// These VIF port values decide which unit replies are accepted. They start as
        /// NOTSPECIFIED, which matches none of the ENABLE or DISABLE tests below. If they are never
        /// read, the Not_Supported, Reject and unchunked sink cap checks fall to their failure
        /// branches, and the captive-cable check passes.
        /// </summary>
        public Status? eprSuppAsSnk = Status.NOTSPECIFIED, eprSuppAsSrc = Status.NOTSPECIFIED, isCaptive = Status.NOTSPECIFIED;

        /// <summary>
        /// Marks the test as PD 3.0 and copies the host's firmware-implementation setting for the
        /// current test into IsFWImple; the three helper objects are handed straight to the base
        /// class.
        /// </summary>
        public TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            // Starts false, so the method reports false when the VIF EPR support check is negative
            // or when the check or the base call throws.
            bool ret = false;
            try
            {
                // The base preconfiguration runs only when the VIF reports EPR support; its result
                // then becomes the return value.
                bool supports = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, false);
                if (supports)
                {
                    ret = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return ret;

        }
        
        public override bool Configure()
        {
            // The result is fixed at true. A throw from base.Configure is logged and does not
            // change it.
            bool ret = true;
            try
            {
                base.Configure();
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }

        public override PDTestResult Validate()
        {
            // Created before the try block, so it is returned even when a later step throws, in
            // which case it may hold no mode results at all.
            PDTestResult baseTestResult = new PDTestResult(typeof(TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink).Name, "");
            try
            {
                // Registers an ignore entry for the VIF_EPR_Supported common check in the helper's
                // IgnoreList. It is added before base.Validate runs so the entry is already in
                // place during base validation.
                ComValIgnMod modObj = new ComValIgnMod(-1, true, CommonValTypeEn.VIF_EPR_Supported, false, null, false, AMSName.INVALID, MsgType.TYPE_ERROR, VDM_CMD.RESERVED_HEADER, VDM_CMD_Type.RESERVED);
                m_ObjPD2Helper.IgnoreList.Add(modObj);
                base.Validate();
                // Must run before ValidateFWImplementation, because every evaluator reads
                // eprSuppAsSnk, eprSuppAsSrc and isCaptive; without this step all three would
                // still be NOTSPECIFIED.
                UpdateVIF_Field();
                ValidateFWImplementation(baseTestResult);
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }


        public void UpdateVIF_Field()
        {
            try
            {
                // Each value comes from the VIF model of port P1, is cast to a nullable Status,
                // and becomes NOTSPECIFIED when the element is null. The three reads are separate
                // statements. If one cast throws, the fields read before it keep their new values
                // and the later fields keep their old ones.
                eprSuppAsSnk = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.eprSuppAsSnk) ?? Status.NOTSPECIFIED;
                eprSuppAsSrc = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.eprSuppAsSrc) ?? Status.NOTSPECIFIED;
                isCaptive = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.isCaptive) ?? Status.NOTSPECIFIED;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        void ValidateFWImplementation( TestCaseHelper.PDTestResult baseTestResult)
        {
            // One result container and one object per assertion are created for each mode, so no
            // verdict carries over and each container is added to baseTestResult once.
            try
            {
                // The AMS list and the message list cover the whole port A capture. Only the
                // per-mode start and stop indices computed in the loop limit each pass to one
                // mode's part of them.
                List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var dictMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                var objList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                PD_Spec_Revision? spec_Revision = PD_Spec_Revision.Reserved_4;
                // These are output slots for the two index lookups and are overwritten on every
                // pass.
                int statamsId = -1, specamsId = 0, stPktId = -1, spPktId = -1;
                // Declared outside the loop and passed by reference. The Get_Sink_Cap reply found
                // in one mode stays here for later modes until another reply replaces it. It feeds
                // the EPR mode timing check of assertion 4.
                PDMessage eprGetSinkCapResponseMessage = null;
                //Iterate all supported PDModes
                for (int i = 0; i < dictMode.Count; i++)
                {
                    // Collects this mode's assertions; each one is appended after all of its
                    // checks have run.
                    PDTestResult objTestResult = new TestCaseHelper.PDTestResult("Rev3ChkdSnk", "");
                    PDTestResult objAssertion2 = new PDTestResult($"{MsgTypeSec.EPRGET_SINK_CAP.DeclaredName()} message response check", "TEST.PD.EPR.SNK3.11#2");
                    PDTestResult objAssertion4 = new PDTestResult($"{VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} VBUS capability check", "TEST.PD.EPR.SNK3.11#4");
                    PDTestResult objAssertion5 = new PDTestResult($"{MsgType.EPR_SOURCE_CAP.DeclaredName()} message response check ", "TEST.PD.EPR.SNK3.11#5");
                    PDTestResult objAssertion6 = new PDTestResult($"{OriginType.UUT.DeclaredName()} {MsgType.GOODCRC.DeclaredName()} message check", "TEST.PD.EPR.SNK3.11#6");
                    PDTestResult objAssertion7 = new PDTestResult($"{MsgType.PR_SWAP.DeclaredName()} message response check ", "TEST.PD.EPR.SNK3.11#7");
                    // Stored in the field so IsChunkedRequest can see the condition of the mode
                    // now being checked.
                    currentTestCondition = dictMode[i].TestCondition;
                    // The AMS indices bound mode i's atomic message sequences and the assertion
                    // indices bound its raw packets. Both pairs go into objCurrentDetails, which
                    // every check below uses as its search window.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stPktId, out spPktId, amsList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out statamsId, out specamsId, objList);

                    CurrentIterationDetails objCurrentDetails = new CurrentIterationDetails(objList, statamsId, specamsId, amsList, stPktId, spPktId);
                    spec_Revision = dictMode[i].rev;
                    // validate expped sink cap
                    Validate_EPRGetSinkCap_Response_As2(objCurrentDetails, objAssertion2, ref eprGetSinkCapResponseMessage);

                    // Assertion 4 times the unit's EPR_Mode message against the Get_Sink_Cap
                    // reply, so it must run after assertion 2 has filled
                    // eprGetSinkCapResponseMessage. Its boolean result is discarded here.
                    ValidateEprModeSequence(objAssertion4, objCurrentDetails, eprGetSinkCapResponseMessage);

                    // True as soon as the unit's EPR_Request is found, even if the tester's
                    // Accept, the PS_RDY or the GoodCRC check then fails; that flag alone gates
                    // assertion 7.
                    bool bEpr_As5_Completly_Ok = ValidateEpr_Request_As5_As6(objAssertion5, objAssertion6, objCurrentDetails);

                    if (bEpr_As5_Completly_Ok)
                    {
                        ValidatePr_SwapSequence_As7(objAssertion7, objCurrentDetails);
                    }
                    else
                    {
                        // When the unit's EPR_Request was not found, assertion 7 is failed without
                        // running the swap check and without a description.
                        objAssertion7.UpdateTestResult(TestResult.Fail);
                    }

                    // Assertions are attached in number order. Assertion 3 exists here only as an
                    // optional parameter of ValidateEprModeSequence and is not produced by this
                    // test.
                    m_ObjPD2Helper.AddTestResult(objTestResult, objAssertion2);
                    m_ObjPD2Helper.AddTestResult(objTestResult, objAssertion4);
                    m_ObjPD2Helper.AddTestResult(objTestResult, objAssertion5);
                    m_ObjPD2Helper.AddTestResult(objTestResult, objAssertion6);
                    m_ObjPD2Helper.AddTestResult(objTestResult, objAssertion7);

                    // Each supported mode adds one child result; a trace with three modes yields
                    // three Rev3ChkdSnk entries.
                    baseTestResult.AddTest(objTestResult);

                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks assertion 2. It finds the tester-initiated EPR_Get_Sink_Cap AMS on SOP, with
        /// amsOccurrence passed through to the search. It confirms that element 0 is the tester's
        /// Extended_Control EPR_Get_Sink_Cap and takes the first reply after it from the
        /// iteration's message list. That reply goes back through the ref parameter for the EPR
        /// mode timing check. With isFullValidation the reply may be Not_Supported, Reject or
        /// EPR_Sink_Cap; by default only a unit EPR_Sink_Cap is accepted.
        /// </summary>
        public void Validate_EPRGetSinkCap_Response_As2(CurrentIterationDetails objCurrentDetails, PDTestResult objAssertion2, ref PDMessage eprGetSinkCapResponseMessage,
            int amsOccurrence = 0, bool isFullValidation = false)
        {
            try
            {
                GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(objCurrentDetails.iStAmsList, objCurrentDetails.iSPAmsList, AMSName.EPR_Get_Sink_Cap, SOP_TYPE.SOP, false, false);
                AtomicMessageSequence eprGetSinkCapAMS = m_ObjPD2Helper.GetDesiredAMS(param1, true, amsOccurrence);
                // The sequence must carry the expected name and be tester-initiated. A missing or
                // unit-initiated sequence is a problem on the tester side, so the else branch
                // reports ErrorInTest rather than Fail.
                if (eprGetSinkCapAMS != null && eprGetSinkCapAMS.m_AMSName == AMSName.EPR_Get_Sink_Cap && eprGetSinkCapAMS.BIsTesterInit == true)
                {
                    // Describes element 0 as a tester-sent Extended_Control message with the
                    // EPR_Get_Sink_Cap secondary type on SOP; the same descriptor is reused for
                    // the reply search.
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.EXTENDED_CONTROL, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPRGET_SINK_CAP);
                    int amsElmentCountId = 0;
                    PDMessage eprGetSinkCapMessage;
                    bool ret;
                    ret = m_ObjPD2Helper.IsAMSElementPresentCheck(eprGetSinkCapAMS, amsElmentCountId, objAssertion2, validateMsgSeq, out eprGetSinkCapMessage);
                    // When the element check returns false, this method writes no verdict of its
                    // own.
                    if (ret)
                    {
                        if (eprGetSinkCapMessage != null && eprGetSinkCapMessage.msgType == MsgType.EXTENDED_CONTROL && eprGetSinkCapMessage.msgTypeSec == MsgTypeSec.EPRGET_SINK_CAP && eprGetSinkCapMessage.IsTesterMsg)
                        {
                            // The reply search starts one past the request's global index, so the
                            // request can never be taken as its own reply; responseCount is not
                            // used.
                            eprGetSinkCapResponseMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentDetails.msgList, eprGetSinkCapMessage.ActualGlobalIndex + 1, validateMsgSeq, out int responseCount);

                            if (isFullValidation)
                            {
                                ValidateResponseMsg(objAssertion2, eprGetSinkCapResponseMessage, eprGetSinkCapAMS, objCurrentDetails);
                            }
                            else
                            {
                                //Check for valid response message
                                if (eprGetSinkCapResponseMessage != null && !eprGetSinkCapResponseMessage.IsTesterMsg && eprGetSinkCapResponseMessage.msgType == MsgType.EPR_SINK_CAP)
                                {
                                    // Only reached with a unit-sent EPR_Sink_Cap, so the verdict
                                    // now depends on chunking, the VIF sink PDOs and the VIF EPR
                                    // sink field.
                                    EvaluateEPR_SinkCap(objAssertion2, objCurrentDetails, eprGetSinkCapResponseMessage, eprGetSinkCapAMS);
                                }
                                else
                                {
                                    objAssertion2.UpdateTestResult(TestResult.Fail);
                                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to responded to {MsgTypeSec.EPRGET_SINK_CAP.DeclaredName()}.", -1);
                                }
                            }
                        }
                        else
                        {
                            // A message that exists but is not the tester's EPR_Get_Sink_Cap
                            // counts against the tester, hence ErrorInTest and not Fail.
                            objAssertion2.UpdateTestResult(TestResult.ErrorInTest);
                            objAssertion2.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {MsgTypeSec.EPRGET_SINK_CAP.DeclaredName()} message .", -1);
                        }
                    }
                }
                else
                {
                    objAssertion2.UpdateTestResult(TestResult.ErrorInTest);
                    objAssertion2.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.EPR_Get_Sink_Cap.DeclaredName()} AMS.", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Sorts the Get_Sink_Cap reply on the full-validation path. A unit-sent Not_Supported or
        /// Reject is judged against the VIF EPR fields and the device type. EPR_Sink_Cap goes
        /// through the normal sink cap evaluation. Any other type, or a missing or tester-sent
        /// reply, fails assertion 2.
        /// </summary>
        public void ValidateResponseMsg(PDTestResult objAssertion2, PDMessage eprGetSinkCapResponseMessage, AtomicMessageSequence eprGetSinkCapAMS, CurrentIterationDetails objCurrentDetails)
        {
            try
            {
                // A null reply or one sent by the tester is treated the same way: the unit did not
                // answer.
                if (eprGetSinkCapResponseMessage != null && !eprGetSinkCapResponseMessage.IsTesterMsg)
                {
                    if (eprGetSinkCapResponseMessage.msgType == MsgType.NOT_SUPPORTED)
                    {
                        EvaluateNot_SupportedMsg(objAssertion2, eprGetSinkCapResponseMessage);
                    }
                    else if (eprGetSinkCapResponseMessage.msgType == MsgType.REJECT)
                    {
                        EvaluateRejectMsg(objAssertion2, eprGetSinkCapResponseMessage);
                    }
                    else if (eprGetSinkCapResponseMessage.msgType == MsgType.EPR_SINK_CAP)
                    {
                        EvaluateEPR_SinkCap(objAssertion2, objCurrentDetails, eprGetSinkCapResponseMessage, eprGetSinkCapAMS);
                    }
                    else
                    {
                        objAssertion2.UpdateTestResult(TestResult.Fail);
                        objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} at protocol index #{eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                    }
                }
                else
                {
                    objAssertion2.UpdateTestResult(TestResult.Fail);
                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to responded to {MsgTypeSec.EPRGET_SINK_CAP.DeclaredName()}.", -1);
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Not_Supported passes in three cases: a UFP with EPR sink disabled in the VIF; a DRP,
        /// charging adapter or charging cable with both EPR sink and EPR source disabled; or any
        /// non-UFP with EPR sink disabled and EPR source enabled. Any other case fails. For
        /// example, a DRP with eprSuppAsSnk DISABLE and eprSuppAsSrc NOTSPECIFIED matches none of
        /// the three rules and fails.
        /// </summary>
        public void EvaluateNot_SupportedMsg(PDTestResult objAssertion2, PDMessage eprGetSinkCapResponseMessage)
        {
            try
            {
                // The UFP rule does not look at eprSuppAsSrc, so a UFP with EPR sink disabled
                // passes whatever its source field holds.
                if ((eprSuppAsSnk == Status.DISABLE) && ModuleHelper.DUTType == USBPDDeviceType.UFP)
                {
                    objAssertion2.UpdateTestResult(TestResult.Pass);
                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} and {OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} is set to {eprSuppAsSnk?.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                }
                else if ((eprSuppAsSnk == Status.DISABLE && eprSuppAsSrc == Status.DISABLE) &&
                    (ModuleHelper.DUTType == USBPDDeviceType.DRP || ModuleHelper.DUTType == USBPDDeviceType.Charging_Adapter || ModuleHelper.DUTType == USBPDDeviceType.Charging_Cable))
                {
                    objAssertion2.UpdateTestResult(TestResult.Pass);
                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} and {OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} is set to {eprSuppAsSnk?.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSrc.DeclaredName()} is set to {eprSuppAsSrc?.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                }
                else if (eprSuppAsSnk == Status.DISABLE && eprSuppAsSrc == Status.ENABLE && ModuleHelper.DUTType != USBPDDeviceType.UFP)
                {
                    // The same field combination also passes in EvaluateRejectMsg, so a non-UFP
                    // that supports EPR only as a source passes with either Not_Supported or
                    // Reject.
                    objAssertion2.UpdateTestResult(TestResult.Pass);
                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} and {OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} is set to {eprSuppAsSnk?.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSrc.DeclaredName()} is set to {eprSuppAsSrc?.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                }
                else
                {
                    objAssertion2.UpdateTestResult(TestResult.Fail);
                    objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} and {OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reject passes only for a non-UFP whose VIF marks EPR sink disabled and EPR source
        /// enabled. For example, a UFP with eprSuppAsSnk DISABLE passes with Not_Supported but
        /// fails with Reject. The description is built once and used for both verdicts.
        /// </summary>
        public void EvaluateRejectMsg(PDTestResult objAssertion2, PDMessage eprGetSinkCapResponseMessage)
        {
            try
            {
                string testDesc = $"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()} and " +
                    $"{OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} is set to {eprSuppAsSnk?.DeclaredName()} and {USB_PD_Module_C2_Enums.eprSuppAsSrc.DeclaredName()} is set to {eprSuppAsSrc?.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.";
                if (ModuleHelper.DUTType != USBPDDeviceType.UFP && eprSuppAsSnk == Status.DISABLE && eprSuppAsSrc == Status.ENABLE)
                {
                    objAssertion2.UpdateTestResult(TestResult.Pass);
                    objAssertion2.UpdateTestDesc(testDesc, -1);
                }
                else
                {
                    objAssertion2.UpdateTestResult(TestResult.Fail);
                    objAssertion2.UpdateTestDesc(testDesc, -1);
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Judges a unit EPR_Sink_Cap reply. When the VIF lists an EPR-range sink PDO and the
        /// request counts as chunked, the chunk exchange recorded on element 1 of the expected AMS
        /// decides the verdict. Otherwise the verdict follows the VIF EPR sink field alone.
        /// </summary>
        public void EvaluateEPR_SinkCap(PDTestResult objAssertion2, CurrentIterationDetails objCurrentIterationData, PDMessage eprGetSinkCapResponseMessage, AtomicMessageSequence eprGetSinkCapAMS)
        {
            try
            {
                var capabilityDic = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SinkPDOs;
                // The sink counts as EPR capable when any VIF sink PDO decodes to a maximum
                // voltage above 21; an empty PDO set gives false. For example, maxima of 5, 9 and
                // 20 give false, and adding a PDO of 28 makes it true.
                bool epr_capable = capabilityDic.Values.Any(Val => Val.GetVifElement(USB_PD_Module_C2_Enums.maxVoltage).DecodedVal > 21);
                // Built before eprGetSinkCapResponseMessage is reassigned below, so the protocol
                // index in this text is that of the first reply, not of the last chunk.
                string testDesc = $"{OriginType.UUT.DeclaredName()} responded with {eprGetSinkCapResponseMessage.msgType.DeclaredName()}. " +
                    $"{OriginType.UUT.DeclaredName()} type: {ModuleHelper.DUTType.DeclaredName()}, " +
                    $"VIF field {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} set to " +
                    $"{eprSuppAsSnk?.DeclaredName()} at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.";
                bool isChunk = IsChunkedRequest(objCurrentIterationData, eprGetSinkCapResponseMessage);

                if (epr_capable && isChunk)
                {
                    // Counts the chunk entries recorded for AMS element 1, the reply following the
                    // element 0 request. More than one entry means a multi-chunk exchange whose
                    // last chunk is checked. Exactly one means no follow-up chunk was answered.
                    // Zero means the tester's chunk request is missing.
                    var ChunkReqCount = eprGetSinkCapAMS.ExpAMS.AmsElement[1].ChunkDetails.Count;
                    if (ChunkReqCount > 1)
                    {
                        var lastChunkObject = eprGetSinkCapAMS.ExpAMS.AmsElement[1].ChunkDetails.Last();
                        // ObtPDMsgIndex is used directly as a position in the iteration's msgList.
                        // An index outside that list throws, and the exception is logged with
                        // assertion 2 left unchanged.
                        eprGetSinkCapResponseMessage = objCurrentIterationData.msgList[lastChunkObject.ObtPDMsgIndex];

                        if (eprGetSinkCapResponseMessage != null && eprGetSinkCapResponseMessage.msgType == MsgType.EPR_SINK_CAP && !eprGetSinkCapResponseMessage.IsTesterMsg)
                        {
                            objAssertion2.UpdateTestResult(TestResult.Pass);
                            objAssertion2.UpdateTestDesc(testDesc, -1);
                        }
                        else
                        {
                            //valid resolution not achivied
                        }

                    }
                    else if (ChunkReqCount == 1)
                    {
                        // The failure text still cites the first reply's index, because the
                        // message variable was not replaced on this branch.
                        objAssertion2.UpdateTestResult(TestResult.Fail);
                        objAssertion2.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond with {MsgType.EPR_SINK_CAP.DeclaredName()} for {OriginType.TESTER.DeclaredName()} chunk request at protocol index {eprGetSinkCapResponseMessage.ActualGlobalIndex}.", -1);
                    }
                    else
                    {
                        // No chunk entry at all is blamed on the tester's missing chunk request,
                        // hence ErrorInTest.
                        objAssertion2.UpdateTestResult(TestResult.ErrorInTest);
                        objAssertion2.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} {MsgType.EPR_SINK_CAP.DeclaredName()} Chunk request is missing.", -1);
                    }
                }
                else
                {
                    // Here the message contents play no part in the verdict: it passes when the
                    // VIF sets eprSuppAsSnk to ENABLE and fails for DISABLE or NOTSPECIFIED. For
                    // example, a sink whose PDOs all stay at or below 21 lands here even if the
                    // request was chunked.
                    if (eprSuppAsSnk == Status.ENABLE)
                    {
                        objAssertion2.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        objAssertion2.UpdateTestResult(TestResult.Fail);
                    }

                    objAssertion2.UpdateTestDesc(testDesc, -1);
                }

            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Decides whether the Get_Sink_Cap exchange is treated as chunked. Test condition 7 always
        /// counts as chunked. Otherwise the method finds the last Assertion marker before the
        /// reply, then the first unit-sent Extended message between that marker and the reply. It
        /// returns true when the Chunk_Extended field of that message's first PDO is 0.
        /// </summary>
        private bool IsChunkedRequest(CurrentIterationDetails objCurrentIterationData, PDMessage eprGetSinkCapResponseMessage)
        {
            bool isChunk = false;
            try
            {
                if(currentTestCondition == PDM_TestConditions.TestCondition7)
                {
                    isChunk = true;
                }
                else
                {
                    // If no marker comes before the reply, MsgDetIteration is null and the next
                    // search throws inside its predicate. A missing Extended message likewise
                    // makes the PdoList access throw. In both cases the exception is logged and
                    // false is returned.
                    PDMessage MsgDetIteration = objCurrentIterationData.msgList.FindLast(x => x.msgTypeSec == MsgTypeSec.Assertion && x.ActualGlobalIndex < eprGetSinkCapResponseMessage.ActualGlobalIndex);
                    PDMessage eprGetSinkCaprequest = objCurrentIterationData.msgList.Find(x => !x.IsTesterMsg && x.msgType == MsgType.EXTENDED && x.ActualGlobalIndex < eprGetSinkCapResponseMessage.ActualGlobalIndex && x.ActualGlobalIndex > MsgDetIteration.ActualGlobalIndex);
                    PDOElement chunkObj = eprGetSinkCaprequest.PdoList[0].GetPDOElement(PDOEnum.Chunk_Extended);
                    // Any value other than 0 leaves isChunk false, which sends EvaluateEPR_SinkCap
                    // to its VIF-only branch.
                    if (chunkObj.ParamValue == 0)
                    {
                        isChunk = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isChunk;
        }


        /// <summary>
        /// Checks that the unit starts EPR mode entry. It finds the unit-initiated EPR_Mode_Enter
        /// AMS on SOP and confirms element 0 is the unit's EPR_Mode message. It checks that
        /// message's time against the Get_Sink_Cap reply, then runs the captive-cable identity
        /// check and the EPR_Mode success check. Returns true only on the full-validation path when
        /// the Action field equals 1.
        /// </summary>
        public bool ValidateEprModeSequence(PDTestResult objAssertion4, CurrentIterationDetails objCurrentIterationDetails, PDMessage eprGetSinkCapResponseMessage,
            PDTestResult objAssertion3 = null, int amsOccurrence = 0, bool isFullValidation = false, int isRepeat = 0)
        {
            bool sentEprMessageCorrectly = false;
            int amsElmentCountId = 0;
            try
            {
                // On the default path objAssertion3 is replaced by objAssertion4, so entry
                // verdicts and identity and success verdicts all land on assertion 4.
                objAssertion3 = isFullValidation ? objAssertion3 : objAssertion4;

                // get EPR Mode Enter AMS.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP, false, false);
                AtomicMessageSequence eprModeEnterAMS = m_ObjPD2Helper.GetDesiredAMS(param, false, amsOccurrence);
                // isRepeat only changes the wording: 0 adds no prefix, and any other value puts
                // "second" into the failure text.
                string repeatType = isRepeat == 0 ? "" : "second ";
                string assrTestDesc = $"{OriginType.UUT.DeclaredName()} did not sent the {repeatType} {AMSName.EPR_Mode_Enter.DeclaredName()} message and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} set to {eprSuppAsSnk?.DeclaredName()}.";

                // Check if AMS is found
                if (eprModeEnterAMS != null && eprModeEnterAMS.m_AMSName == AMSName.EPR_Mode_Enter && eprModeEnterAMS.BIsTesterInit == false)
                {
                    // The second argument is false here and for the unit's EPR_Request, and true
                    // for every tester-sent message described in this file.
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.EPR_MODE, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_MODE);
                    bool ret = ObjValHelp.IsAMSElementPresentCheck(eprModeEnterAMS, amsElmentCountId, objAssertion3, validateMsgSeq, out PDMessage eprModeMessage);
                    if (ret)
                    {
                        if (eprModeMessage != null && !eprModeMessage.IsTesterMsg && eprModeMessage.msgType == MsgType.EPR_MODE && eprModeMessage.msgTypeSec == MsgTypeSec.EPR_MODE)
                        {
                            /* Check If message has sent within tEnterEPR_Max but set to "5s" here */
                            bool isTMeasurementsuccessful = m_ObjPD2Helper.ValidateTimeDiff(objAssertion3, eprGetSinkCapResponseMessage, eprModeMessage, 0, 5000);
                            if (isTMeasurementsuccessful)
                            {
                                // On the default path the Action field is not inspected. The
                                // identity check runs first and the success check second, and both
                                // write to objAssertion4.
                                if (!isFullValidation)
                                {
                                    ValidateVDMCapability_Assertion4(objAssertion4, objCurrentIterationDetails, eprModeEnterAMS);
                                    EvaluateEPRSuccessMessage(objAssertion4, eprModeEnterAMS, eprModeMessage, objCurrentIterationDetails);
                                }
                                else if (eprSuppAsSnk == Status.ENABLE && isFullValidation)
                                {
                                    PDOElement actionObject = eprModeMessage.PdoList[0].GetPDOElement(PDOEnum.Action);

                                    // A missing Action element or any value other than 1 sets
                                    // Error on objAssertion3 and Fail on assertion 4.
                                    if (actionObject != null && actionObject.DecValue == 1)
                                    {
                                        sentEprMessageCorrectly = true;
                                        objAssertion3.UpdateTestResult(TestResult.Pass);
                                        objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent the {eprModeMessage.msgType.DeclaredName()} {eprModeMessage.msgTypeSec.DeclaredName()} message and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} set to {eprSuppAsSnk?.DeclaredName()} and {PDOEnum.Action.DeclaredName()} field set to 0x01 at protocol index #{eprModeMessage.ActualGlobalIndex}.", -1);
                                        amsElmentCountId = 1;
                                        // After the unit's request is accepted, element 1 must be
                                        // a tester EPR_Mode message with the VDM_C24 secondary
                                        // type before assertion 4's checks run.
                                        validateMsgSeq = new ValidateMsgSeq(MsgType.EPR_MODE, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.VDM_C24);
                                        ret = ObjValHelp.IsAMSElementPresentCheck(eprModeEnterAMS, amsElmentCountId, objAssertion3, validateMsgSeq, out PDMessage testermsg);
                                        if (ret)
                                        {
                                            if (testermsg != null && testermsg.msgType == MsgType.EPR_MODE && testermsg.IsTesterMsg && testermsg.msgTypeSec == MsgTypeSec.VDM_C24)
                                            {
                                                ValidateVDMCapability_Assertion4(objAssertion4, objCurrentIterationDetails, eprModeEnterAMS);
                                                EvaluateEPRSuccessMessage(objAssertion4, eprModeEnterAMS, eprModeMessage, objCurrentIterationDetails);
                                            }
                                            else
                                            {
                                                objAssertion3.UpdateTestResult(TestResult.ErrorInTest);
                                                objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {MsgTypeSec.VDM_C24.DeclaredName()} message.", -1);
                                                // When the tester's follow-up is missing, assertion
                                                // 4 is marked Skip because its checks depend on that
                                                // step.
                                                objAssertion4.UpdateTestResult(TestResult.Skip);
                                            }
                                        }
                                        else
                                        {
                                            objAssertion4.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        objAssertion3.UpdateTestResult(TestResult.Error);
                                        objAssertion4.UpdateTestResult(TestResult.Fail);
                                        objAssertion3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {AMSName.EPR_Mode_Enter.DeclaredName()} message with {PDOEnum.Action.DeclaredName()} field set to 0x01 and {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} set to {eprSuppAsSnk?.DeclaredName()}.", -1);
                                    }
                                }
                                else
                                {
                                    // On full validation with the VIF EPR sink field not set to
                                    // ENABLE, both assertions fail even though the unit sent
                                    // EPR_Mode in time.
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                                    objAssertion3.UpdateTestDesc($"VIF field {USB_PD_Module_C2_Enums.eprSuppAsSnk.DeclaredName()} set to {eprSuppAsSnk?.DeclaredName()}.", -1);
                                }
                            }
                            else
                            {
                                // A failed time check fails assertion 4 and skips both the
                                // identity check and the success check.
                                objAssertion4.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                            objAssertion3.UpdateTestDesc(assrTestDesc, -1);
                        }
                    }
                    else
                    {
                        //Dummy block, result logs are handled in the IsAMSElementPresent
                    }
                }
                else
                {
                    // A missing AMS and a wrong first message both get the same not-sent
                    // description.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objAssertion3, objAssertion4);
                    objAssertion3.UpdateTestDesc(assrTestDesc, -1);
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return sentEprMessageCorrectly;
        }

        /// <summary>
        /// Only a captive-cable unit, with isCaptive set to ENABLE, is probed. The tester's
        /// Discover Identity on SOP' inside EPR mode entry must draw a unit reply whose product
        /// type, connector type and modal-operation fields equal 2, 3 and 1. Any other isCaptive
        /// value, including NOTSPECIFIED, passes assertion 4 at once with a note of the setting.
        /// </summary>
        public void ValidateVDMCapability_Assertion4(PDTestResult objAssertion4, CurrentIterationDetails objCurrentIterationDetails, AtomicMessageSequence eprModeEnterAMS)
        {
            int amsElmentCountId = 0;
            try
            {
                if (isCaptive == Status.ENABLE)
                {
                    // The VDM sequence is searched as a child of the EPR_Mode_Enter sequence, so a
                    // Discover Identity outside that sequence is not found.
                    AtomicMessageSequence VDMAMS = eprModeEnterAMS.GetDesiredChildList(AMSName.VDMC_Enter_Mode, SOP_TYPE.SOP_prime);

                    if (VDMAMS != null && VDMAMS.m_AMSName == AMSName.VDMC_Enter_Mode && VDMAMS.BIsTesterInit == true)
                    {
                        amsElmentCountId = 0;
                        // Validate VDM-Discover IDentity command. 
                        ValidateMsgSeq validateMsgSeqVDM = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQUEST, true, 0, SOP_TYPE.SOP_prime, 0, MsgType.VENDOR_DEFINED);
                        // Element 0 must be the tester's Discover Identity request on SOP'; the
                        // same descriptor drives the reply search below.
                        bool isNextMsgPresent = ObjValHelp.IsAMSElementPresentCheck(VDMAMS, amsElmentCountId, objAssertion4, validateMsgSeqVDM, out PDMessage discoverIDmessage);
                        // If DiscoverID message found
                        if (isNextMsgPresent)
                        {
                            if (discoverIDmessage != null && discoverIDmessage.vdmCmd == VDM_CMD.DISCOVER_IDENTITY && discoverIDmessage.vdmCmdType == VDM_CMD_Type.REQUEST && discoverIDmessage.IsTesterMsg)
                            {
                                // The reply search starts after the request's global index. Any
                                // unit Discover Identity message is accepted whatever its command
                                // type, and the description reports that type.
                                PDMessage idHeaderMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetails.msgList, discoverIDmessage.ActualGlobalIndex + 1, validateMsgSeqVDM, out int idresponseCount);
                                if (idHeaderMessage != null && idHeaderMessage.vdmCmd == VDM_CMD.DISCOVER_IDENTITY && !idHeaderMessage.IsTesterMsg)
                                {
                                    objAssertion4.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with the {idHeaderMessage.vdmCmd.DeclaredName()} {idHeaderMessage.vdmCmdType.DeclaredName()} at protocol index #{idHeaderMessage.ActualGlobalIndex}.", -1);

                                    m_ObjPD2Helper.CheckPDOElement(objAssertion4, PDOEnum.VDM_ProductType, 2, idHeaderMessage, 4);
                                    m_ObjPD2Helper.CheckPDOElement(objAssertion4, PDOEnum.Connector_Type, 3, idHeaderMessage, 4);
                                    m_ObjPD2Helper.CheckPDOElement(objAssertion4, PDOEnum.Modal_Operation_Supported, 1, idHeaderMessage, 4);
                                }
                                else
                                {
                                    objAssertion4.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the response message to {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} command.", -1);
                                    objAssertion4.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                objAssertion4.UpdateTestResult(TestResult.ErrorInTest);
                                objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.VDMC_Enter_Mode.DeclaredName()} message at AMS index #{eprModeEnterAMS.AmsIndex}.", -1);
                            }
                        }
                        else
                        {
                            //Dummy block, result logs are handled in the IsAMSElementPresent
                        }
                    }
                    else
                    {
                        objAssertion4.UpdateTestResult(TestResult.ErrorInTest);
                        objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.VDMC_Enter_Mode.DeclaredName()} AMS at AMS index #{eprModeEnterAMS.AmsIndex}.", -1);
                    }
                }
                else
                {
                    // A non-captive unit has no cable to query, so this branch sets Pass directly;
                    // the success check called afterwards still writes to the same assertion.
                    objAssertion4.UpdateTestResult(TestResult.Pass);
                    objAssertion4.UpdateTestDesc($"{USB_PD_Module_C2_Enums.isCaptive.DeclaredName()} is set {isCaptive?.DeclaredName()}.", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the EPR_Mode_Success child sequence under EPR mode entry and confirms the tester
        /// sent EPR_Mode with the success secondary type. It then requires a unit GoodCRC for that
        /// message. The Action and Data fields are checked against 3 and 0. The time from the start
        /// of the unit's EPR_Mode message to the end of that GoodCRC must fall strictly between 0
        /// and tEnterEPR_Max.
        /// </summary>
        public void EvaluateEPRSuccessMessage(PDTestResult objAssertion4, AtomicMessageSequence eprModeEnterAMS, PDMessage eprModeEnterMessage, CurrentIterationDetails objCurrentIterationDetails)
        {
            try
            {
                int amsElmentCountId = 0;

                // Searched only inside the given EPR_Mode_Enter sequence, so a success message
                // outside it does not count.
                AtomicMessageSequence eprModeSuccessAMS = eprModeEnterAMS.GetDesiredChildList(AMSName.EPR_Mode_Success, SOP_TYPE.SOP);
                string assrTestDesc = $"{OriginType.TESTER.DeclaredName()} failed to sent the {MsgTypeSec.EPR_MODE_SUCCESS.DeclaredName()} message at AMS index #{eprModeEnterAMS.AmsIndex}.";
                // Check if AMS is found
                if (eprModeSuccessAMS != null && eprModeSuccessAMS.m_AMSName == AMSName.EPR_Mode_Success)
                {
                    // Validate EPR_Mode success message. 
                    ValidateMsgSeq validateMsgSeqSuccess = new ValidateMsgSeq(MsgType.EPR_MODE, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_MODE_SUCCESS);
                    bool isNextMsgPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(eprModeSuccessAMS, amsElmentCountId, objAssertion4, validateMsgSeqSuccess, out PDMessage successMessage);
                    if (isNextMsgPresent)
                    {
                        if (successMessage != null && successMessage.msgTypeSec == MsgTypeSec.EPR_MODE_SUCCESS && successMessage.IsTesterMsg)
                        {
                            // The pattern match fails on a null result as well as on a non-GoodCRC
                            // or tester-sent message. In that case no verdict is set here.
                            if (PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, successMessage.msgType, successMessage.ActualGlobalIndex, true, out int goodCrc_idx, out bool isLatestGoodCRC) is PDMessage VBUS_ON && VBUS_ON.msgType == MsgType.GOODCRC && !VBUS_ON.IsTesterMsg)
                            {
                                m_ObjPD2Helper.CheckPDOElement(objAssertion4, PDOEnum.Action, 3, successMessage, 0, true, $"Action field set to 3 at protocol index {successMessage.ActualGlobalIndex}");
                                m_ObjPD2Helper.CheckPDOElement(objAssertion4, PDOEnum.Data, 0, successMessage, 0, true, $"Data field set to 0 at protocol index {successMessage.ActualGlobalIndex}");

                                // Message times are scaled by Thousand to milliseconds, and
                                // Math.Abs makes the order of the two times irrelevant. For
                                // example, an EPR_Mode start at 2.100 and a GoodCRC end at 2.350
                                // give 250 ms, which passes if the scaled limit is larger.
                                double stoppedAt_VBUSON = Math.Abs(VBUS_ON.dStopTime - eprModeEnterMessage.dStartTime) * PDSpecLimits.Thousand;
                                // A result of exactly 0, as with two equal timestamps, fails, and
                                // so does one at or over the limit.
                                if (stoppedAt_VBUSON > 0 && stoppedAt_VBUSON < PDSpecLimits.tEnterEPR_Max * PDSpecLimits.Thousand)
                                {
                                    objAssertion4.UpdateTestResult(TestResult.Pass);
                                    objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} sent the {successMessage.msgType.DeclaredName()} {successMessage.msgTypeSec.DeclaredName()} message within the {PDSpecLimits.tEnterEPR_Max * PDSpecLimits.Thousand} ms. obtained time is {Math.Round(stoppedAt_VBUSON, 3)} ms.", -1);
                                }
                                else
                                {
                                    objAssertion4.UpdateTestResult(TestResult.Fail);
                                    objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} sent the {successMessage.msgType.DeclaredName()} {successMessage.msgTypeSec.DeclaredName()} message not within the {PDSpecLimits.tEnterEPR_Max * PDSpecLimits.Thousand} ms. obtained time is {Math.Round(stoppedAt_VBUSON, 3)} ms.", -1);
                                }
                            }
                        }
                        else
                        {
                            objAssertion4.UpdateTestResult(TestResult.ErrorInTest);
                            objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {AMSName.EPR_Mode_Success.DeclaredName()} message.", -1);
                        }
                    }
                    else
                    {
                        //Dummy block, result logs are handled in the IsAMSElementPresent
                    }
                }
                else
                {
                    objAssertion4.UpdateTestResult(TestResult.ErrorInTest);
                    objAssertion4.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {AMSName.EPR_Mode_Success.DeclaredName()} AMS .", -1);
                }

            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks the EPR_Request AMS element by element: 0 is the tester's EPR_Source_Cap, 1 the
        /// unit's EPR_Request, 2 the tester's Accept and 3 the tester's PS_RDY. After that, the
        /// unit's GoodCRC for the PS_RDY decides assertion 6. Each step runs only when the one
        /// before it matched. This method itself sets only ErrorInTest or Fail on objTestResult5,
        /// and sets Pass or Fail on objTestResult6.
        /// </summary>
        public bool ValidateEpr_Request_As5_As6(PDTestResult objTestResult5, PDTestResult objTestResult6, CurrentIterationDetails objCurrentIterationDetails)
        {
            bool ret1 = false;
            // Epr_Request is As-51
            int amsElmentCountId = 0;
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, AMSName.EPR_Request, SOP_TYPE.SOP, false, true);
                // The AMS is not required to be tester-initiated here, unlike the Get_Sink_Cap and
                // swap searches; only its name is checked.
                AtomicMessageSequence eprtRqsAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0);

                // Check if AMS is found
                if (eprtRqsAMS != null && eprtRqsAMS.m_AMSName == AMSName.EPR_Request)
                {
                    // Validate EPR_Source_Cap Message. 
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.EPR_SOURCE_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_REQ_AS);
                    // eprReqestCursor holds the EPR_Source_Cap. The later outputs are likewise
                    // named one step off: statusLeg is the EPR_Request, psRdy the Accept, goodCrc
                    // the PS_RDY, and PS_RDY the GoodCRC.
                    bool ret = m_ObjPD2Helper.IsAMSElementPresentCheck(eprtRqsAMS, amsElmentCountId, objTestResult5, validateMsgSeq, out PDMessage eprReqestCursor);
                    if (ret)
                    {
                        if (eprReqestCursor != null && eprReqestCursor.msgType == MsgType.EPR_SOURCE_CAP && eprReqestCursor.IsTesterMsg)
                        {
                            // Each element index is set just before its descriptor so the check
                            // reads the matching position in the sequence.
                            amsElmentCountId = 1;
                            // Next to verify EPR_Request Message
                            validateMsgSeq = new ValidateMsgSeq(MsgType.EPR_REQUEST, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_REQ_AS);
                            ret = m_ObjPD2Helper.IsAMSElementPresentCheck(eprtRqsAMS, amsElmentCountId, objTestResult5, validateMsgSeq, out PDMessage statusLeg);
                            if (ret)
                            {
                                if (statusLeg != null && statusLeg.msgType == MsgType.EPR_REQUEST && !statusLeg.IsTesterMsg)
                                {
                                    // Set as soon as the unit's EPR_Request is present, before the
                                    // Accept and PS_RDY are checked, so later failures do not
                                    // clear it.
                                    ret1 = true;
                                    amsElmentCountId = 2;
                                    // Next Msg is ACCEPT
                                    validateMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_REQ_AS);
                                    ret = m_ObjPD2Helper.IsAMSElementPresentCheck(eprtRqsAMS, amsElmentCountId, objTestResult5, validateMsgSeq, out PDMessage psRdy);
                                    if (ret)
                                    {
                                        if (psRdy != null && psRdy.msgType == MsgType.ACCEPT && psRdy.IsTesterMsg)
                                        {
                                            amsElmentCountId = 3;
                                            validateMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_REQ_AS);
                                            ret = m_ObjPD2Helper.IsAMSElementPresentCheck(eprtRqsAMS, amsElmentCountId, objTestResult5, validateMsgSeq, out PDMessage goodCrc);
                                            if (ret)
                                            {
                                                if (goodCrc != null && goodCrc.msgType == MsgType.PS_RDY && goodCrc.IsTesterMsg)
                                                {
                                                    // The GoodCRC must answer the PS_RDY at that
                                                    // PS_RDY's global index. On a match its own index is
                                                    // reported; otherwise the PS_RDY's index is
                                                    // reported.
                                                    if (PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, MsgType.PS_RDY, goodCrc.ActualGlobalIndex, true, out int goodCrc_idx, out bool isLatestGoodCRC) is PDMessage PS_RDY && PS_RDY.msgType == MsgType.GOODCRC)
                                                    {
                                                        objTestResult6.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent the {PS_RDY.msgType.DeclaredName()} message at protocol index #{PS_RDY.ActualGlobalIndex}.", -1);
                                                        objTestResult6.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        objTestResult6.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {MsgType.GOODCRC.DeclaredName()} message at protocol index #{goodCrc.ActualGlobalIndex}.", -1);
                                                        objTestResult6.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    // Both tester-side gaps cite the EPR_Request's
                                                    // index, the last message confirmed correct.
                                                    objTestResult6.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {MsgType.PS_RDY.DeclaredName()} message at protocol index #{statusLeg.ActualGlobalIndex}.", -1);
                                                    objTestResult6.UpdateTestResult(TestResult.ErrorInTest);
                                                }
                                            }
                                            else
                                            {
                                                //Dummy block, result logs are handled in the IsAMSElementPresent
                                            }
                                        }
                                        else
                                        {
                                            objTestResult6.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {MsgType.ACCEPT.DeclaredName()} message at protocol index #{statusLeg.ActualGlobalIndex}.", -1);
                                            objTestResult6.UpdateTestResult(TestResult.ErrorInTest);
                                        }
                                    }
                                    else
                                    {
                                        //Dummy block, result logs are handled in the IsAMSElementPresent
                                    }
                                }
                                else
                                {
                                    // A missing or tester-sent EPR_Request fails assertion 5,
                                    // leaves assertion 6 untouched and makes the method return
                                    // false, which later fails assertion 7.
                                    objTestResult5.UpdateTestResult(TestResult.Fail);
                                    objTestResult5.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent the {MsgType.EPR_REQUEST.DeclaredName()} message at AMS index #{eprtRqsAMS.AmsIndex}.", -1);
                                }
                            }
                            else
                            {
                                //Dummy block, result logs are handled in the IsAMSElementPresent
                            }
                        }
                        else
                        {
                            objTestResult5.UpdateTestResult(TestResult.ErrorInTest);
                            objTestResult5.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {MsgType.EPR_SOURCE_CAP.DeclaredName()} message.", -1);
                        }
                    }
                    else
                    {
                        //Dummy block, result logs are handled in the IsAMSElementPresent
                    }
                }
                else
                {
                    objTestResult5.UpdateTestResult(TestResult.ErrorInTest);
                    objTestResult5.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.EPR_Request.DeclaredName()} AMS.", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return ret1;

        }


        /// <summary>
        /// Finds the tester-initiated power role swap AMS for check 7, confirms element 0 is the
        /// tester's PR_Swap, and judges the unit's first reply after it. Not_Supported passes only
        /// for a UFP; Reject passes only for a DRP, charging adapter or charging cable; any other
        /// reply, such as Accept, fails. For example, a DRP answering Not_Supported fails, and a
        /// UFP answering Reject fails.
        /// </summary>
        public void ValidatePr_SwapSequence_As7(PDTestResult objAssertion7, CurrentIterationDetails objCurrentIterationDetail)
        {
            int checkId = 7;
            int statIndex = 0, SpIndex = 0, validateMsgSeqInd = 0;

            PDMessage objIncomingRspn = null;
            try
            {
                string assrTestDesc = $"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.SWAP_PWR_ROLE.DeclaredName()} AMS. Please check the capture and confirm the failure.";
                // This lookup is keyed by check ID 7 and the iteration details rather than by the
                // AMS start and stop indices that the other searches pass in.
                AtomicMessageSequence objTesterMsgs = m_ObjPD2Helper.FindAMSForCheckID(objAssertion7, checkId, objCurrentIterationDetail, out statIndex, out SpIndex, AMSName.SWAP_PWR_ROLE);
                if (objTesterMsgs != null && objTesterMsgs.m_AMSName == AMSName.SWAP_PWR_ROLE && objTesterMsgs.BIsTesterInit == true)
                {
                    ValidateMsgSeq validateMsgSeqPSWAP = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_REQ_AS);

                    bool isNextMsgPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(objTesterMsgs, validateMsgSeqInd, objAssertion7, validateMsgSeqPSWAP, out objIncomingRspn);
                    if (isNextMsgPresent)
                    {
                        if (objIncomingRspn != null && objIncomingRspn.msgType == MsgType.PR_SWAP && objIncomingRspn.IsTesterMsg)
                        {
                            // The reply search starts one past the PR_Swap's global index;
                            // responseCount is not used.
                            PDMessage responseMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, objIncomingRspn.ActualGlobalIndex + 1, validateMsgSeqPSWAP, out int responseCount);
                            if (responseMessage != null)
                            {
                                string testDesc = $"{OriginType.UUT.DeclaredName()} responded with {responseMessage.msgType.DeclaredName()} message and " +
                                    $"{OriginType.UUT.DeclaredName()} type is {ModuleHelper.DUTType.DeclaredName()} at protocol index #{responseMessage.ActualGlobalIndex}.";
                                // The verdict depends on the device type alone, not on the VIF EPR
                                // fields the earlier assertions use.
                                if (responseMessage.msgType == MsgType.NOT_SUPPORTED)
                                {
                                    if (ModuleHelper.DUTType == USBPDDeviceType.UFP)
                                        objAssertion7.UpdateTestResult(TestResult.Pass);
                                    else
                                        objAssertion7.UpdateTestResult(TestResult.Fail);
                                }
                                else if (responseMessage.msgType == MsgType.REJECT)
                                {
                                    if (ModuleHelper.DUTType == USBPDDeviceType.DRP ||
                                        ModuleHelper.DUTType == USBPDDeviceType.Charging_Adapter || ModuleHelper.DUTType == USBPDDeviceType.Charging_Cable)
                                        objAssertion7.UpdateTestResult(TestResult.Pass);
                                    else
                                        objAssertion7.UpdateTestResult(TestResult.Fail);
                                }
                                else
                                {
                                    objAssertion7.UpdateTestResult(TestResult.Fail);
                                }
                                // The same description is written for every reply type, so a pass
                                // and a fail differ only in the verdict.
                                objAssertion7.UpdateTestDesc(testDesc, -1);
                            }
                            else
                            {
                                // No reply after the tester's PR_Swap fails the unit, and the text
                                // cites the PR_Swap's index.
                                objAssertion7.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond for {MsgType.PR_SWAP.DeclaredName()} message at protocol index #{objIncomingRspn.ActualGlobalIndex}.", -1);
                                objAssertion7.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            objAssertion7.UpdateTestResult(TestResult.ErrorInTest);
                            objAssertion7.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to sent the {MsgType.PR_SWAP.DeclaredName()} message.", -1);
                        }
                    }
                    else
                    {
                        //Dummy block, result logs are handled in the IsAMSElementPresent
                    }
                }
                else
                {
                    // A missing or unit-initiated swap sequence is a tester-side problem, hence
                    // ErrorInTest with the shared description.
                    objAssertion7.UpdateTestResult(TestResult.ErrorInTest);
                    objAssertion7.UpdateTestDesc(assrTestDesc, -1);
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
