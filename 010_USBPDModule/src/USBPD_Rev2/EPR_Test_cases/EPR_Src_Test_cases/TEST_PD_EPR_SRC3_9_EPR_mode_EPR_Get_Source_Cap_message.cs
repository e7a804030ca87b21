/*
 * Validates a captured USB Power Delivery trace in which an EPR-capable source under test enters
 * EPR mode, is asked for its EPR source capabilities, and later leaves EPR mode. PreConfigure
 * gates the test on the VIF EPR support field. Configure declares two test conditions and queues a
 * reset/init command group. Validate loops over the supported PD modes and, for each, resolves
 * message and AMS index ranges and creates ten numbered assertion results. It hands them to
 * validate_Interrupt_by_EPR_Mode_Entry_Process, which fans out to the private helpers below and
 * then attaches the results to one of two condition results. The field currentTestCondition
 * carries the loop's condition into ValidateEPRSourceCap.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case for SRC3.9. Base-class helpers (m_ObjPD2Helper, m_ObjConfHelp, objEprSrcHelper)
    /// supply the parsed trace, the AMS list and the shared checks, so every method reads the same
    /// captured PortA streams.
    /// </summary>
    internal class TEST_PD_EPR_SRC3_9_EPR_mode_EPR_Get_Source_Cap_message : USBPD_2_TestCase
    {
        /// <summary>
        /// Set on each Validate loop pass from DictPDModeIndex[i].TestCondition.
        /// ValidateEPRSourceCap reads it to decide whether a multi-chunk EPR_Source_Capabilities is
        /// expected, so it is only meaningful while Validate is iterating.
        /// </summary>
        private PDM_TestConditions currentTestCondition;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Fixes the mode to EPR verification and copies the host's firmware-implementation flag so
        /// the base class can use both before PreConfigure runs.
        /// </summary>
        public TEST_PD_EPR_SRC3_9_EPR_mode_EPR_Get_Source_Cap_message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.EPR_Mode_Verification;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true only when the VIF reports EPR support and the base pre-configuration also
        /// succeeds. A non-EPR device yields false without calling the base.
        /// </summary>
        public override bool PreConfigure()
        {
            bool localPreConfigure = false;
            try
            {
                // The helper is given ObjTestResults, so a missing EPR capability can be recorded
                // there as well as returned.
                bool isEPRCapable = m_ObjPD2Helper.CheckEPRSupportField_VIF(this.ObjTestResults, true);
                if (isEPRCapable == true)
                {
                    localPreConfigure = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                // On any exception the method falls back to whatever localPreConfigure held, which
                // is false unless base.PreConfigure already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return localPreConfigure;
            }
            return localPreConfigure;
        }

        /// <summary>
        /// The count and the command group must be set before base.Configure, which builds the run
        /// from them.
        /// </summary>
        public override bool Configure()
        {
            bool localConfigure = false;
            try
            {
                // Two conditions, matching the two condition results (condition 1 and condition 8)
                // that Validate creates.
                m_ObjPD2Helper.TestConditionCount = 2;
                ConstructAfterPDCMessageGroup();
                localConfigure = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return localConfigure;
            }
            return localConfigure;
        }

        /// <summary>
        /// Adds the reset/initialisation step to the group command list, using the captive-cable
        /// status from the VIF.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool localConstructAfterPDCMessageGroup = false;
            try
            {
                // SetTestId receives the literal 19 and the test-case enum; the index it returns
                // is where the init command is inserted.
                int ResetIndex = m_ObjPD2Helper.SetTestId(19, this.ObjTestCaseDetails.TestCaseEnum);
                // IscaptiveCable.Value is read directly here, so this line throws if the helper
                // has not resolved that status; the catch then logs it.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(ResetIndex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return localConstructAfterPDCMessageGroup;
            }
            return localConstructAfterPDCMessageGroup;
        }

        /// <summary>
        /// Produces a result tree: a root named after the test, two condition children, and ten
        /// assertions under whichever condition each PD mode maps to. Exceptions are logged and
        /// whatever was built so far is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Chunk details are refreshed before base.Validate so the AMS elements read later hold
            // current ChunkDetails lists.
            m_ObjPD2Helper.Updatechunkdetails(true, true);
            base.Validate();

            PDTestResult localResult = new PDTestResult("TEST_PD_EPR_SRC3_9_EPR_mode_EPR_Get_Source_Cap_message", "");

            // Registers an ignore entry for EPR_Get_Source_Cap under the updated AMS set, so the
            // common validation does not flag it with the supported-sink-PPS-revision check type.
            ComValIgnMod ignoreItem = new ComValIgnMod(-1, true, CommonValTypeEn.SupportedSnkPPSRev, false, null, false, AMSName.UpdatedAMS, MsgType.EPR_Get_Source_Cap, VDM_CMD.Invalid, VDM_CMD_Type.Invalid);
            m_ObjPD2Helper.IgnoreList.Add(ignoreItem);

            try
            {

                // Each condition result is titled by the EPR source helper's text for that
                // condition.
                PDTestResult EPRModeCapableTestCondRes1 = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EPR_Src_PDO_Condition1), "");
                PDTestResult EPRModeCapableTestCondRes2 = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EPR_Src_PDO_Condition8), "");

                PDTestResult atomicMessage1Result = null;
                PDTestResult atomicMessage3Result = null;
                PDTestResult atomicMessage4Result = null;
                PDTestResult atomicMessage5Result = null;
                PDTestResult atomicMessage6Result = null;
                PDTestResult atomicMessage8Result = null;
                PDTestResult atomicMessage9Result = null;
                PDTestResult atomicMessage10Result = null;
                PDTestResult atomicMessage11Result = null;
                PDTestResult atomicMessage12Result = null;
                // Both the AMS list and the message list come from the PortA streamer; all AMS and
                // message indices used below refer to these lists.
                List<AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                Dictionary<int, PDModeDetails> DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Captured once here and passed by ref to the helpers, which use it as the upper
                // bound for message indices.
                int totalMsgListCount = totalMsgList.Count;
                int ComInitIndex = 0;
                int ResetIndex = 0;

                PD_Spec_Revision revision = PD_Spec_Revision.EPR;
                // Mode index 0 feeds condition 1. Every later index, whether there are two entries
                // or more, is added under condition 8's result.
                for (int i = 0; i < DictPDModeIndex.Count; i++)
                {
                    PDTestResult atomicMessageResult = null;
                    int CommunicationComInitIndex = 0; int CommunicationResetIndex = 0;
                    // Gets the message-list start and end for mode i, which TestConditionMapping
                    // uses to link the condition result to that slice of the trace.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out CommunicationComInitIndex, out CommunicationResetIndex, totalMsgList, false);
                    if (i == 0)
                    {
                        atomicMessageResult = EPRModeCapableTestCondRes1;
                        m_ObjPD2Helper.TestConditionMapping(atomicMessageResult, totalMsgList, CommunicationComInitIndex, CommunicationResetIndex, i);
                    }
                    else
                    {
                        atomicMessageResult = EPRModeCapableTestCondRes2;
                        m_ObjPD2Helper.TestConditionMapping(atomicMessageResult, totalMsgList, CommunicationComInitIndex, CommunicationResetIndex, i);
                    }

                    // New assertion objects are built on each pass, so one mode's outcomes are
                    // never reused by the next. The variable numbers skip 2 and 7, but the tags
                    // run #1 to #10 in order.
                    atomicMessage1Result = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.9#1");
                    atomicMessage3Result = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.9#2");
                    atomicMessage4Result = new PDTestResult("Vconn_Swap message check", "TEST.PD.EPR.SRC3.9#3");
                    atomicMessage5Result = new PDTestResult("SOP' Discover Identity message check", "TEST.PD.EPR.SRC3.9#4");
                    atomicMessage6Result = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.9#5");
                    atomicMessage8Result = new PDTestResult("tFirstSourceCap check", "TEST.PD.EPR.SRC3.9#6");
                    atomicMessage9Result = new PDTestResult("EPR Mode Source_Cap message", "TEST.PD.EPR.SRC3.9#7");
                    atomicMessage10Result = new PDTestResult("Accept message check", "TEST.PD.EPR.SRC3.9#8");
                    atomicMessage11Result = new PDTestResult("Ps_Rdy message check", "TEST.PD.EPR.SRC3.9#9");
                    atomicMessage12Result = new PDTestResult("Source_Cap message check", "TEST.PD.EPR.SRC3.9#10");

                    // Reset to -1 before GetAMSStSpInd fills them through out parameters with the
                    // AMS range for mode i.
                    ComInitIndex = -1;
                    revision = DictPDModeIndex[i].rev;
                    // Stored in the field so ValidateEPRSourceCap, called several levels down, can
                    // branch on this pass's condition.
                    currentTestCondition = DictPDModeIndex[i].TestCondition;
                    ResetIndex = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out ComInitIndex, out ResetIndex, GetAMSList_PortA, false);

                    // Arguments map in order: atomicMessage1Result to objTestCase1 (#1) and so on
                    // up to atomicMessage12Result to objTestCase10 (#10), followed by the current
                    // condition result.
                    validate_Interrupt_by_EPR_Mode_Entry_Process(ComInitIndex, ResetIndex, GetAMSList_PortA, atomicMessage1Result,
                                      atomicMessage3Result, atomicMessage4Result, atomicMessage5Result, atomicMessage6Result, atomicMessage8Result,
                                      atomicMessage9Result, atomicMessage10Result, atomicMessage11Result, atomicMessage12Result, atomicMessageResult, i, totalMsgList, totalMsgListCount);

                    // Attached after validation, so each assertion carries its final state when
                    // added under the condition.
                    atomicMessageResult.AddTest(atomicMessage1Result);
                    atomicMessageResult.AddTest(atomicMessage3Result);
                    atomicMessageResult.AddTest(atomicMessage4Result);
                    atomicMessageResult.AddTest(atomicMessage5Result);
                    atomicMessageResult.AddTest(atomicMessage6Result);
                    atomicMessageResult.AddTest(atomicMessage8Result);
                    atomicMessageResult.AddTest(atomicMessage9Result);
                    atomicMessageResult.AddTest(atomicMessage10Result);
                    atomicMessageResult.AddTest(atomicMessage11Result);
                    atomicMessageResult.AddTest(atomicMessage12Result);
                }

                // Both conditions are added even if no mode mapped to one of them.
                localResult.AddTest(EPRModeCapableTestCondRes1);
                localResult.AddTest(EPRModeCapableTestCondRes2);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return localResult;

        }

        /// <summary>
        /// Runs the ten SRC3.9 assertions for one AMS range. #1 gates everything. #2 finds the EPR
        /// enter sequence. #3 to #5 cover VCONN swap, SOP' discovery and entry success. #6 checks
        /// EPR source caps. #7 to #9 check the EPR capability request and Accept/PS_RDY. #10 covers
        /// the EPR exit and the following Source_Capabilities.
        /// </summary>
        public void validate_Interrupt_by_EPR_Mode_Entry_Process(int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA, PDTestResult objTestCase1,
             PDTestResult objTestCase2, PDTestResult objTestCase3, PDTestResult objTestCase4, PDTestResult objTestCase5,
         PDTestResult objTestCase6, PDTestResult objTestCase7, PDTestResult objTestCase8, PDTestResult objTestCase9, PDTestResult objTestCase10,
             PDTestResult testCondRes, int tstCondInd, List<PDMessage> totalMsgList, int totalMsgListCount)
        {
            bool EPR_modeCapabilitySink = false;

            try
            {
                // Decides from the whole message list whether the sink side is EPR-mode capable,
                // writing the verdict into #1.
                EPR_modeCapabilitySink = objEprSrcHelper.EPR_ModeCapable(objTestCase1, totalMsgList, tstCondInd, false, 0, -1);

                if (EPR_modeCapabilitySink == true)
                {
                    bool WithinLimit = true;

                    // Returns the EPR enter AMS found in the range, or null. It can also update #2
                    // and the condition result itself.
                    AtomicMessageSequence EPRModeEnterSequence = m_ObjPD2Helper.CheckEPREnterSequence(iStAMS, iSpAMS, objTestCase2, testCondRes, true, true);

                    // Without the enter sequence, nothing after it can be located. #2 becomes a
                    // warning with a prompt to inspect the tester's EPR Enter, and #3 to #10 fail
                    // outright.
                    if (EPRModeEnterSequence == null)
                    {
                        objTestCase2.UpdateTestDesc("Check the Tester initiated EPR Enter message and confirm the failure", -1, false);
                        objTestCase2.UpdateTestResult(TestResult.Warning);
                        objTestCase3.UpdateTestResult(TestResult.Fail);
                        objTestCase4.UpdateTestResult(TestResult.Fail);
                        objTestCase5.UpdateTestResult(TestResult.Fail);
                        objTestCase6.UpdateTestResult(TestResult.Fail);
                        objTestCase7.UpdateTestResult(TestResult.Fail);
                        objTestCase8.UpdateTestResult(TestResult.Fail);
                        objTestCase9.UpdateTestResult(TestResult.Fail);
                        objTestCase10.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        // Reads the VIF VDO1 VCONN power element as a nullable Status. Only an
                        // explicit Present takes the pass branch; a null or other value goes to
                        // the message checks.
                        if ((Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO1_VCONNPower) == Status.Present)
                        {
                            //If the cable is VCONN powered or PD capable.The device state doest change
                            objTestCase3.UpdateTestResult(TestResult.Pass);
                            objTestCase4.UpdateTestResult(TestResult.Pass);
                            objTestCase5.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            // Checks that the UUT holds off a VCONN_Swap inside the enter
                            // sequence. The helper may clear WithinLimit, and that flag later
                            // gates ValidateEPRSourceCap.
                            objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref objTestCase3, ref WithinLimit, EPRModeEnterSequence.AmsIndex);
                            // With Present captive status, none of these branches runs, so #4 and
                            // #5 keep whatever state they had.
                            if (m_ObjPD2Helper.IscaptiveCable.Value == Status.Non_Present)
                            {
                                m_ObjPD2Helper.DUTVDMValidation(objTestCase4, EPRModeEnterSequence, iStAMS, iSpAMS);
                                m_ObjPD2Helper.EPREnterSuccessSeqCheck(objTestCase5, EPRModeEnterSequence, false);
                            }
                            else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.NA)
                            {
                                objTestCase3.UpdateTestResult(TestResult.Warning);
                                objTestCase3.UpdateTestDesc("Value for VIF field Captive cable is missing");
                                objTestCase4.UpdateTestResult(TestResult.Warning);
                                objTestCase4.UpdateTestDesc("Value for VIF field Captive cable is missing");
                                objTestCase5.UpdateTestResult(TestResult.Warning);
                                objTestCase5.UpdateTestDesc("Value for VIF field Captive cable is missing");
                            }
                        }

                        // #6 is evaluated against the enter sequence no matter how the VCONN
                        // branch went.
                        m_ObjPD2Helper.EPRSourceCapValidation(objTestCase6, EPRModeEnterSequence, false, true);

                        //Check the CP13 also in this AMS , there is a CP12 is present in the AMS but SRC3.9 workflow skips that check
                        //  (this is purposefully done since extended message fragmentation and extended message interrupt is not expected here)
                        AtomicMessageSequence eprModeSuccessAMS = EPRModeEnterSequence.GetDesiredChildList(AMSName.EPRModeEnterSuccess, SOP_TYPE.SOP);
                        // CP13 writes to #7 first. ValidateEPRSourceCap below then receives #7 as
                        // its objTestCase4 parameter and can overwrite that result.
                        objEprSrcHelper.CP13(iSpAMS, objTestCase7, eprModeSuccessAMS);
                        // #8 and #9 pass through as the Accept and PS_RDY results.
                        // totalMsgListCount and WithinLimit go by ref.
                        ValidateEPRSourceCap(iStAMS, iSpAMS, objTestCase7, objTestCase8, objTestCase9, ref totalMsgListCount, ref WithinLimit, eprModeSuccessAMS);

                        // WithinLimit goes in by value and the bool result is discarded, so a
                        // failure here does not block the Source_Capabilities check below.
                        ValidateEPRModeExitMessage(iStAMS, iSpAMS, objTestCase10, testCondRes, totalMsgList, ref totalMsgListCount, WithinLimit, m_ObjPD2Helper);

                        // #10 is written by both the exit check above and this one. The later
                        // call's update is applied last.
                        ValidateSourceCapMessage(iStAMS, iSpAMS, objTestCase10, totalMsgList, ref totalMsgListCount, ref WithinLimit);
                    }
                }
                else
                {
                    // When the sink is not EPR-mode capable, #2 to #10 are marked Error rather
                    // than Fail, because the precondition of the test was not met.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Error, objTestCase2, objTestCase3, objTestCase4, objTestCase5, objTestCase6, objTestCase7, objTestCase8, objTestCase9, objTestCase10);
                }
            }
            catch (Exception ex)
            {
                // Any exception leaves the remaining assertions in whatever state they had
                // reached.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return;
            }
        }

        /// <summary>
        /// Finds the EPR source capabilities AMS and checks that the UUT sent
        /// EPR_Source_Capabilities, following chunked delivery to the last chunk when needed, then
        /// checks Accept/PS_RDY. Returns the AMS found, or null.
        /// </summary>
        private AtomicMessageSequence ValidateEPRSourceCap(int iStAMS, int iSpAMS, PDTestResult objTestCase4, PDTestResult objTestCase8, PDTestResult objTestCase9, ref int totalMsgListCount, ref bool WithinLimit, AtomicMessageSequence eprModeSuccessAMS)
        {
            // Looks within the same AMS range for the EPRSourceCap sequence on SOP.
            GetDesiredAMS_Param param2 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPRSourceCap, SOP_TYPE.SOP);
            AtomicMessageSequence atomicMessageSequence_EPRSourceCap = m_ObjPD2Helper.GetDesiredAMS(param2, true);

            // If an earlier step cleared WithinLimit, nothing is updated here and only the AMS
            // lookup result is returned.
            if (WithinLimit)
            {
                if (atomicMessageSequence_EPRSourceCap != null)
                {
                    // Element [1] of the expected AMS is taken as the UUT's capability message.
                    // Its obtained index must be positive to count as received.
                    int index_uutEPRsrcCapMsg = atomicMessageSequence_EPRSourceCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    if (!(index_uutEPRsrcCapMsg > 0))
                    {
                        objTestCase4.UpdateTestResult(TestResult.Fail);
                        objTestCase4.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                        // Without that message there is nothing to Accept, so #8 and #9 fail as
                        // well.
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objTestCase8, objTestCase9);
                    }
                    else
                    {
                        PDMessage uutEPRsrcCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index_uutEPRsrcCapMsg];
                        if (uutEPRsrcCapMsg != null && uutEPRsrcCapMsg.msgType == MsgType.EPR_Source_Capabilities)
                        {
                            // The VIF source PDO table is keyed by int. The check is whether any
                            // PDO has a decoded Discover_Max_VDOsSop value above 21.
                            Dictionary<int, VIFComplexType> vIFElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
                            bool checkEPRCapablePDO = vIFElement.Values.Any(Val => Val.GetVifElement(USB_PD_Module_C2_Enums.Discover_Max_VDOsSop).DecodedVal > 21);
                            bool checkMultipleEPRSrcCap = false;
                            // Condition 1 expects the multi-chunk path directly.
                            if (this.currentTestCondition == PDM_TestConditions.EPR_Src_PDO_Condition1)
                            {
                                checkMultipleEPRSrcCap = true;
                            }
                            else
                            {
                                // For other conditions, takes the last Get_Source_Cap_Extended
                                // before the EPR caps. It then looks for the first UUT
                                // Source_Capabilities after that message and before the EPR caps.
                                PDMessage MessageDetails = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.msgTypeSec == MsgTypeSec.Get_Source_Cap_Extended && x.ActualGlobalIndex < uutEPRsrcCapMsg.ActualGlobalIndex);
                                // The MessageDetails null test inside the predicate makes Find
                                // return null when no Get_Source_Cap_Extended precedes the EPR
                                // caps.
                                PDMessage SourceCapabilities = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => MessageDetails != null && !x.IsTesterMsg && x.msgType == MsgType.Source_Capabilities && x.ActualGlobalIndex < uutEPRsrcCapMsg.ActualGlobalIndex && x.ActualGlobalIndex > MessageDetails.ActualGlobalIndex);
                                if (SourceCapabilities != null)
                                {
                                    // The EPR-capable bit is read from the first PDO. A value of 0
                                    // there selects the chunk-following path.
                                    PDOElement LastPDO = SourceCapabilities.PdoList[0].GetPDOElement(PDOEnum.EPRCapable_SRC, "");
                                    if (LastPDO.ParamValue == 0)
                                    {
                                        checkMultipleEPRSrcCap = true;
                                    }
                                }
                            }
                            // Both conditions are needed before chunk counts are examined.
                            // Otherwise the first received message is judged as it is.
                            if (checkEPRCapablePDO && checkMultipleEPRSrcCap)
                            {
                                // Example: with three chunk entries, the message at the third
                                // entry's ObtPDMsgIndex replaces uutEPRsrcCapMsg and is the one
                                // checked and mapped.
                                int countChunkDetails = atomicMessageSequence_EPRSourceCap.ExpAMS.AmsElement[1].ChunkDetails.Count;
                                if (countChunkDetails > 1)
                                {
                                    //>=2 we can expect the object is updated
                                    ChunkDetails d = atomicMessageSequence_EPRSourceCap.ExpAMS.AmsElement[1].ChunkDetails.Last();
                                    uutEPRsrcCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[d.ObtPDMsgIndex];
                                }
                                else
                                {
                                    //=1 , there is Chunk Request but did not receive Last chunk
                                    //=0, the farst messgae of the message itself is missing it seems since atomicMessageSequence_EPRSourceCap is not null.
                                    if (countChunkDetails == 1)
                                    {
                                        // One entry means only the first chunk was seen, so the
                                        // UUT is held to have failed to finish the response.
                                        objTestCase4.UpdateTestResult(TestResult.Fail);
                                        objTestCase4.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond with {MsgType.EPR_Source_Capabilities.DeclaredName()}");
                                    }
                                    else
                                    {
                                        // Zero entries is reported as a warning about the tester's
                                        // missing chunk request, not as a UUT failure.
                                        objTestCase4.UpdateTestResult(TestResult.Warning);
                                        objTestCase4.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} {MsgType.EPR_Source_Capabilities.DeclaredName()} Chunk request is missing");
                                    }
                                    // Clearing the message keeps the Pass step below from
                                    // overwriting the failure or warning just written.
                                    uutEPRsrcCapMsg = null;
                                }
                            }
                            // The message type is checked again because the last-chunk message
                            // replaces the first one.
                            if (uutEPRsrcCapMsg != null && uutEPRsrcCapMsg.msgType == MsgType.EPR_Source_Capabilities)
                            {
                                objTestCase4.UpdateTestResult(TestResult.Pass);
                                objTestCase4.MapPacketDetails(uutEPRsrcCapMsg);
                            }
                        }
                        else
                        {
                            objTestCase4.UpdateTestResult(TestResult.Fail);
                            objTestCase4.UpdateTestDesc("UUT did not send EPR source capabilities message");
                        }

                        // CP13 also runs against #8, scoped to the EPR mode success child AMS.
                        objEprSrcHelper.CP13(iSpAMS, objTestCase8, eprModeSuccessAMS);

                        // Passes the index of the first received EPR caps message, not the
                        // last-chunk index selected above.
                        CheckAccept_PS_Rdy(objTestCase8, objTestCase9, index_uutEPRsrcCapMsg);
                    }
                }
                else
                {
                    // The tester never started the EPR source capabilities AMS, so #7 is left as a
                    // warning for manual review.
                    objTestCase4.UpdateTestResult(TestResult.Warning);
                    objTestCase4.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} not intiating the AMS .Please check AMS capture and conform");
                }
            }

            return atomicMessageSequence_EPRSourceCap;
        }

        /// <summary>
        /// Locates the EPR_Mode_Exit AMS and checks its first EPR_Mode message, from either side,
        /// for an acknowledgement and the expected Action and Data fields. Returns testStatus,
        /// which stays false if it was passed in false.
        /// </summary>
        private bool ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, PDTestResult asrt12Res, PDTestResult testCondRes, List<PDMessage> totalMsgList, ref int totalMsgListCount, bool testStatus, PDValidationHelper objValHelper)
        {
            if (testStatus == true)
            {
                GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit, SOP_TYPE.SOP);
                // The extra arguments (0, AMSStatus.NA, true) widen the search beyond the default
                // used by the plain lookups above.
                AtomicMessageSequence atomicMessageSequence_EPR_ModeExitMessage = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSParam, true, 0, AMSStatus.NA, true);
                if (atomicMessageSequence_EPR_ModeExitMessage != null)
                {
                    // Element [0] is the first message of the exit sequence. Indices of 0 or
                    // below, or at or past the count captured in Validate, are treated as missing.
                    int i = atomicMessageSequence_EPR_ModeExitMessage.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (i <= 0 || i >= totalMsgListCount)
                    {
                        testCondRes.UpdateTestResult(TestResult.Fail);
                        // This failure goes on the condition result, not on asrt12Res.
                        testCondRes.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                        testStatus = false;
                    }
                    else
                    {
                        PDMessage EPRMode = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                        // UUT-sent EPR_Mode with the EPR_Enter subtype. The branch below handles
                        // the same message sent by the tester.
                        if (EPRMode.msgType == MsgType.EPR_Mode && EPRMode.msgTypeSec == MsgTypeSec.EPR_Enter && !(EPRMode.IsTesterMsg))
                        {
                            // Searches for a GoodCRC on SOP starting from the EPR_Mode message's
                            // global index. The second constructor argument differs from the
                            // tester branch.
                            ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            PDMessage Ocurrence = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, objValMsgSeq, SOP_TYPE.SOP, null, EPRMode.ActualGlobalIndex);
                            double time1 = EPRMode.dStartTime;
                            double time2 = Ocurrence.dStopTime; time2 = EPRMode.dStopTime;
                            double delay_ms = time1 - time2;
                            if (delay_ms > 0)
                            {
                                asrt12Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 100ms at protocol index {EPRMode.ActualGlobalIndex}");
                                asrt12Res.UpdateTestResult(TestResult.Fail);
                                testStatus = false;
                            }
                            else
                            {
                                // Action is expected to be 5 and Data 0. CheckPDOElement records
                                // each comparison in asrt12Res with the given description.
                                objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_Mode_Action, 5, EPRMode, 0, true, $"Action field set to 5 at protocol index {EPRMode.ActualGlobalIndex}");
                                objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_Mode_Data, 0, EPRMode, 0, true, $"Data field set to 0 at protocol index {EPRMode.ActualGlobalIndex}");
                            }
                            asrt12Res.MapPacketDetails(EPRMode);
                        }
                        else if (EPRMode.msgType == MsgType.EPR_Mode && EPRMode.msgTypeSec == MsgTypeSec.EPR_Enter && EPRMode.IsTesterMsg)
                        {
                            // Same checks as the UUT branch, but the GoodCRC lookup passes true as
                            // the second argument.
                            ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.GoodCRC, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            PDMessage Ocurrence = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, objValMsgSeq, SOP_TYPE.SOP, null, EPRMode.ActualGlobalIndex);
                            var time1 = EPRMode.dStartTime;
                            var time2 = Ocurrence.dStopTime; time2 = EPRMode.dStopTime;
                            var delay_ms = time1 - time2;
                            if (delay_ms > 0)
                            {
                                asrt12Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 100ms at protocol index {EPRMode.ActualGlobalIndex}");
                                asrt12Res.UpdateTestResult(TestResult.Fail);
                                testStatus = false;
                            }
                            else
                            {
                                objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_Mode_Action, 5, EPRMode, 0, true, $"Action field set to 5 at protocol index {EPRMode.ActualGlobalIndex}");
                                objValHelper.CheckPDOElement(asrt12Res, PDOEnum.EPR_Mode_Data, 0, EPRMode, 0, true, $"Data field set to 0 at protocol index {EPRMode.ActualGlobalIndex}");
                            }
                            asrt12Res.MapPacketDetails(EPRMode);
                        }
                        else
                        {
                            // Any other message at that index fails #10 and clears testStatus.
                            asrt12Res.UpdateTestResult(TestResult.Fail);
                            asrt12Res.UpdateTestDesc($"Tester/UUT failed to send the EPR_Mode message");
                            testStatus = false;
                        }
                    }
                }
            }
            return testStatus;
        }

        /// <summary>
        /// Checks that, after a tester-sent EPR_Mode message at the start of the exit AMS,
        /// Source_Capabilities follows within tFirstSourceCap_Max of its GoodCRC, then runs CP11.
        /// Writes only to objtestCase and testStatus.
        /// </summary>
        private void ValidateSourceCapMessage(int iStAMS, int iSpAMS, PDTestResult objtestCase, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus)
        {
            GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit, SOP_TYPE.SOP);
            AtomicMessageSequence atomicMessageSequence_EPR_ModeExitMessage = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSParam, true, 0, AMSStatus.NA, true);
            if (atomicMessageSequence_EPR_ModeExitMessage != null)
            {
                int i = atomicMessageSequence_EPR_ModeExitMessage.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // Unlike ValidateEPRModeExitMessage, index 0 is accepted here. Only negative
                // indices or ones past the count give the warning.
                if (i < 0 || i >= totalMsgListCount)
                {
                    objtestCase.UpdateTestDesc($"Unexpected error in the AMS sequence");
                    objtestCase.UpdateTestResult(TestResult.Warning);
                    testStatus = false;
                }
                else
                {
                    PDMessage EPRMode = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                    // Only a tester-sent EPR_Mode with the EPR_Enter subtype continues. A UUT-sent
                    // one, or another type, is a failure.
                    if (EPRMode.msgType == MsgType.EPR_Mode && EPRMode.msgTypeSec == MsgTypeSec.EPR_Enter && EPRMode.IsTesterMsg)
                    {
                        ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                        PDMessage Ocurrence = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, objValMsgSeq, SOP_TYPE.SOP, null, EPRMode.ActualGlobalIndex);
                        // The message two places after the EPR_Mode is taken as the
                        // Source_Capabilities candidate, skipping the GoodCRC expected in between.
                        PDMessage SourceCapabilities = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i + 2];
                        double time1 = 0;
                        // time1 stays 0 when that candidate is not Source_Capabilities.
                        if (SourceCapabilities.msgType == MsgType.Source_Capabilities) time1 = SourceCapabilities.dStartTime;
                        var time2 = Ocurrence.dStopTime;
                        var timedifferenceBetweenRDOandGoodCRC = time1 - time2;
                        // Example: GoodCRC stopping at 10.0 and Source_Capabilities starting at
                        // 10.2 gives 0.2. That fails only if it exceeds
                        // PDSpecLimits.tFirstSourceCap_Max.
                        if (timedifferenceBetweenRDOandGoodCRC > PDSpecLimits.tFirstSourceCap_Max)
                        {
                            objtestCase.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode Exit message within 250ms at protocol index {EPRMode.ActualGlobalIndex}");
                            objtestCase.UpdateTestResult(TestResult.Fail);
                            testStatus = false;
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(TestResult.Pass);
                            objtestCase.UpdateTestDesc($"Tester sent the GoodCRC of the EPR_Mode Exit message within 250ms at protocol index {EPRMode.ActualGlobalIndex}");
                        }
                        objtestCase.MapPacketDetails(EPRMode);
                        // CP11 runs on the exit AMS after the timing verdict, so it can add to or
                        // override it.
                        objEprSrcHelper.CP11(iSpAMS, objtestCase, atomicMessageSequence_EPR_ModeExitMessage);
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.Fail);
                        objtestCase.UpdateTestDesc($"UUT did not initiate with Source_Capabilities  message");
                        testStatus = false;
                    }
                }
            }
            else
            {

                objtestCase.UpdateTestResult(TestResult.Fail);
                objtestCase.UpdateTestDesc($"UUT did not respond with Source_Capabilities message");
                testStatus = false;
            }
        }

        /// <summary>
        /// Starting from the EPR caps message, finds its acknowledgement, checks the tester's
        /// Request that follows, then looks for the UUT's Accept and PS_RDY and times them.
        /// objtestCase1 and objtestCase2 receive the Accept and PS_RDY verdicts.
        /// </summary>
        private void CheckAccept_PS_Rdy(PDTestResult objtestCase1, PDTestResult objtestCase2, int eprSrcCapMsgIndex)
        {
            try
            {
                // The index indexes TotalmsgList directly. ActualGlobalIndex is then used as a
                // list position too, both for the loop start and for +1 below.
                PDMessage msgSrcCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprSrcCapMsgIndex];
                List<PDMessage> pdMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                PDMessage msgGoodCRCforEprSrcCap = null;
                for (int iter = msgSrcCapMsg.ActualGlobalIndex; iter < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; iter++)
                {
                    // Takes the first message at or after the EPR caps with subtype
                    // EPR_RspOrGetsrcCap_ChAlert and msgID 8.
                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iter].msgTypeSec == MsgTypeSec.EPR_RspOrGetsrcCap_ChAlert)
                    {
                        if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iter].msgID == 8)
                        {
                            msgGoodCRCforEprSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iter];
                            break;
                        }
                    }
                }
                // No match leaves both results as warnings, pointing the reader to assertion 7 in
                // the trace.
                if (msgGoodCRCforEprSrcCap == null)
                {
                    objtestCase1.UpdateTestResult(TestResult.Warning);
                    objtestCase1.UpdateTestDesc($"Check the Test Check assertion 7 in the protcol trace");
                    objtestCase2.UpdateTestResult(TestResult.Warning);
                }
                else
                {
                    // Only a Request directly after the matched message starts the Accept/PS_RDY
                    // checks.
                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgGoodCRCforEprSrcCap.ActualGlobalIndex + 1].msgType == MsgType.Request)
                    {
                        PDMessage msgRequest = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgGoodCRCforEprSrcCap.ActualGlobalIndex + 1];
                        // The Request must come from the tester. A UUT-sent Request leaves both
                        // results unchanged.
                        if (msgRequest.msgType == MsgType.Request && msgRequest.IsTesterMsg == true)
                        {
                            // The tester's RDO must select object position 1 and ask for 0.1 as
                            // operating current, described as 100mA.
                            m_ObjPD2Helper.CheckPDOElement(objtestCase1, PDOEnum.Rdo_ObjPos, 1, msgRequest, 0, true, $"Object field set to 1 at protocol index {msgRequest.ActualGlobalIndex}");
                            m_ObjPD2Helper.CheckPDOElement(objtestCase1, PDOEnum.Rdo_OpI, 0.1, msgRequest, 0, true, $"Maximum Operating Current field set to 100mA at protocol index {msgRequest.ActualGlobalIndex}");

                            ValidateMsgSeq objValMsgSeq1 = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            // Searches for the UUT's Accept starting from the Request's global
                            // index. A null return or a different type fails objtestCase1.
                            PDMessage Ocurrence1 = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgList, objValMsgSeq1, SOP_TYPE.SOP, null, msgRequest.ActualGlobalIndex);
                            if (Ocurrence1 != null && Ocurrence1.msgType == MsgType.Accept)
                            {
                                objtestCase1.UpdateTestResult(TestResult.Pass);
                                objtestCase1.UpdateTestDesc("UUT responded with Accept message.");
                            }
                            else
                            {
                                objtestCase1.UpdateTestResult(TestResult.Fail);
                                objtestCase1.UpdateTestDesc("UUT did not respond with Accept message.");
                            }

                            ValidateMsgSeq objValMsgSeq2 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NA);
                            // PS_RDY is searched from the Request index, not from the Accept.
                            PDMessage Ocurrence2 = m_ObjPD2Helper.objHelper.Get_PDMessage(pdMsgList, objValMsgSeq2, SOP_TYPE.SOP, null, msgRequest.ActualGlobalIndex);
                            if (Ocurrence2 != null)
                            {
                                if (Ocurrence2.msgType == MsgType.PS_RDY)
                                {
                                    // Times Accept to PS_RDY. Ocurrence1 may be null here if no
                                    // Accept was found.
                                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(objtestCase2, pdMsgList, Ocurrence1, Ocurrence2, true);
                                }
                                else
                                {
                                    // This message is written to objtestCase1, the Accept result,
                                    // not to objtestCase2.
                                    objtestCase1.UpdateTestResult(TestResult.Fail);
                                    objtestCase1.UpdateTestDesc("UUT did not respond with Ps_Rdy message.");
                                }
                            }
                            else
                            {
                                objtestCase2.UpdateTestResult(TestResult.Fail);
                                objtestCase2.UpdateTestDesc("UUT did not respond with Ps_Rdy message.");
                            }
                        }
                    }
                    else
                    {
                        // If the next message is not a Request, both results are marked Pass
                        // without further checks.
                        objtestCase1.UpdateTestResult(TestResult.Pass);
                        objtestCase2.UpdateTestResult(TestResult.Pass);
                    }
                }
            }
            catch (Exception ex)
            {
                // An out-of-range index (for example ActualGlobalIndex + 1 past the list end)
                // lands here. The results keep their prior state.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return;
            }
        }
    }
}
