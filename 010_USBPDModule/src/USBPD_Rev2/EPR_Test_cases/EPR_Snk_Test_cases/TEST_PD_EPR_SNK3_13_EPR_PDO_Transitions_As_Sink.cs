/*
 * Checks a captured USB Power Delivery trace to see how a device acting as an EPR sink behaves as
 * it moves between PDO contracts, running once for each PD mode in the helper's mode dictionary.
 * Validate adds an ignore entry, runs the base validation and reads three VIF flags. It then
 * passes each mode's part of the message and AMS lists to a chain of assertion methods. Assertion
 * 2 gates everything after it: its success path runs assertions 3 to 7, which fill the shared
 * fields eprSourceCapAMS, nextEprReqMsg and acceptResponseMsg. Assertion 8 then classifies the
 * transition from averaged CC and VBUS samples and picks among assertions 9 to 14, while
 * assertions 15 and 16 follow the later source capability offers. All sixteen results are attached
 * to a per-mode result at the end of each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
using NorveVo;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// State is passed between the assertion methods through fields rather than parameters, so the
    /// methods must run in the order ValidateFWImplementation calls them, and that state is reset
    /// at the start of every mode iteration.
    /// </summary>
    public class TEST_PD_EPR_SNK3_13_EPR_PDO_Transitions_As_Sink : USBPD_2_TestCase
    {
        #region Class Level Variables
        /// <summary>
        /// Set by Validate_Assertion_4 from the EPR mode entry AMS and read back in
        /// ValidateFWImplementation to find the capability message for the transition checks.
        /// Because assertion 2 returns true only after calling Validate_Assertion_4, a true result
        /// means this field was reassigned in the same iteration.
        /// </summary>
        AtomicMessageSequence eprSourceCapAMS = null;
        /// <summary>
        /// The sink's EPR_Request that the transition checks compare against its predecessor.
        /// Assertion 6 sets it, assertion 7 replaces it when the offer is resent, and assertion 15
        /// overwrites it again before assertion 16 reads it. It is cleared to null at the start of
        /// each mode.
        /// </summary>
        PDMessage nextEprReqMsg = null;
        /// <summary>
        /// The message found by EvaluateAcceptMessage after the sink's request. Assertion 8 and
        /// GetEprVoltageTransitionCondition time their current and VBUS windows from it, so it has
        /// to be set before they run.
        /// </summary>
        PDMessage acceptResponseMsg = null;

        /// <summary>
        /// VIF flags filled by UpdateVIF_Field, which keeps NA when the VIF has no value. The EPR
        /// sink flag chooses between NA and Pass in assertion 2, Captive decides whether assertion
        /// 3 checks the SOP' discovery, and an explicit Not_Set AVS flag fails an AVS request in
        /// assertion 5.
        /// </summary>
        Status? eprSuppAsSnk = Status.NA;
        Status? isCaptive = Status.NA;
        Status? snkAvsSupported = Status.NA;
        #endregion

        #region Assertion Level Variables
        /// <summary>
        /// One result object per assertion. InitializeTestAssertions replaces all sixteen at the
        /// start of every mode, so no outcome carries over into the next mode, and
        /// ValidateFWImplementation attaches them in order 1 to 16 whether or not each one was
        /// reached.
        /// </summary>
        PDTestResult objAssertion_1 = null;
        PDTestResult objAssertion_2 = null;
        PDTestResult objAssertion_3 = null;
        PDTestResult objAssertion_4 = null;
        PDTestResult objAssertion_5 = null;
        PDTestResult objAssertion_6 = null;
        PDTestResult objAssertion_7 = null;
        PDTestResult objAssertion_8 = null;
        PDTestResult objAssertion_9 = null;
        PDTestResult objAssertion_10 = null;
        PDTestResult objAssertion_11 = null;
        PDTestResult objAssertion_12 = null;
        PDTestResult objAssertion_13 = null;
        PDTestResult objAssertion_14 = null;
        PDTestResult objAssertion_15 = null;
        PDTestResult objAssertion_16 = null;
        #endregion

        /// <summary>
        /// Sets the supported mode to PD3_EPR and copies IsFWImple from the firmware host's current
        /// implementation setting.
        /// </summary>
        public TEST_PD_EPR_SNK3_13_EPR_PDO_Transitions_As_Sink(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_EPR;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region Public Methods
        /// <summary>
        /// Returns true only when CheckEPRSupportField_VIF reports EPR support and the base
        /// pre-configuration also succeeds. A thrown exception is logged and the method returns
        /// false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool blstatus = false;
            try
            {
                bool mPrereqCondChk = m_ObjPD2Helper.CheckEPRSupportField_VIF(this.ObjTestResults, false);
                if (mPrereqCondChk)
                {
                    blstatus = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blstatus;
        }

        /// <summary>
        /// Always returns true, because a failure inside base.Configure is only logged, not
        /// reported back.
        /// </summary>
        public override bool Configure()
        {
            bool blstatus = true;
            try
            {
                base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blstatus;
        }

        /// <summary>
        /// Reads the three VIF port elements used by assertions 2, 3 and 5, falling back to
        /// Status.NA whenever a lookup returns null. If an exception is thrown partway through, the
        /// fields read before it keep their new values and the rest keep whatever they held before.
        /// </summary>
        public void UpdateVIF_Field()
        {
            try
            {
                eprSuppAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Capability_Supported_as_EPR_Sink) ?? Status.NA;
                isCaptive = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Captive) ?? Status.NA;
                snkAvsSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Sink_PPS_APDOs_PDO_BF_Implemented_P2) ?? Status.NA;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// The order matters. The ignore entry is added before base.Validate is called, and the VIF
        /// flags are refreshed before ValidateFWImplementation because the assertions read them.
        /// The returned result is named after the declaring type and gets one child per PD mode; if
        /// anything throws, the exception is logged and whatever was added so far is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objTestResults = new PDTestResult(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name, "");

            try
            {
                // Builds an ignore-list entry for the DE_Bist_Operation_Spr_Mode AMS and registers
                // it with the helper; the list is appended to on every call to Validate.
                ComValIgnMod OPCapId = new ComValIgnMod(-1, true, CommonValTypeEn.BREQUESTFROMUUT, false, null, false, AMSName.DE_Bist_Operation_Spr_Mode, MsgType.LAST, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                this.m_ObjPD2Helper.IgnoreList.Add(OPCapId);

                base.Validate();

                UpdateVIF_Field();

                ValidateFWImplementation(objTestResults);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return objTestResults;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Function to validate the FW Implementation
        /// </summary>
        private void ValidateFWImplementation(PDTestResult baseTestResult)
        {
            try
            {
                // The AMS list, the PD mode dictionary and the flat message list are read once.
                // For each mode, positions into these lists are computed and wrapped in
                // CurrentIterationDetails, which every assertion receives so that its searches
                // stay within that mode's part of the capture.
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dicPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int iSPAmsId = -1;
                int iSPOffset = 0;

                int iSTAmsListIndex = -1;
                int iOffset = -1;
                // The loop indexes dicPDModes with 0 to Count-1, so the keys must run contiguously
                // from zero. A missing key throws KeyNotFoundException, which the outer catch
                // logs; the loop then ends, leaving only the modes already added.
                for (int i = 0; i < dicPDModes.Count; i++)
                {
                    PDTestResult tstRst = new PDTestResult(objEPRSnkHelper.GetTestCond_Name(dicPDModes[i].TestCondition), "");

                    // The two helper calls fill iSTAmsListIndex/iOffset and iSPAmsId/iSPOffset
                    // from the AMS and message lists. CurrentIterationDetails carries these four
                    // values to every assertion in this pass.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iSTAmsListIndex, out iOffset, lstAMS);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iSPAmsId, out iSPOffset, msgList);

                    CurrentIterationDetails objCurrentDetails = new CurrentIterationDetails(msgList, iSPAmsId, iSPOffset, lstAMS, iSTAmsListIndex, iOffset);

                    // Creating fresh result objects and clearing the two message fields stops a
                    // previous mode's Accept or EPR_Request from being used in this mode's
                    // transition checks.
                    InitializeTestAssertions();
                    acceptResponseMsg = null;
                    nextEprReqMsg = null;

                    // Assertion 1 stands alone: its outcome gates nothing below.
                    Validate_Assertion_1(objCurrentDetails);

                    // Validate_Assertion_2 returns true only when the sink's EPR_Mode
                    // Enter_Success was found, and by then its callees have already run assertions
                    // 3 to 7. When it returns false, assertions 8 to 16 stay unevaluated but are
                    // still attached below.
                    bool blIsValid = Validate_Assertion_2(objCurrentDetails);
                    if (blIsValid)
                    {
                        // eprSourceCapAMS was set by Validate_Assertion_4 during the call above.
                        // GetChunkResponse returns null when that AMS is null or its index falls
                        // outside msgList, and assertion 8 then skips its transition
                        // classification.
                        PDMessage eprSourceCapPdMsg = GetChunkResponse(eprSourceCapAMS, objCurrentDetails);
                        Validate_Assertion_8(objCurrentDetails, eprSourceCapPdMsg);

                        // Assertion 16 runs only when assertion 15 returns true. That happens when
                        // its element checks passed and either the request's FixedVoltage in
                        // PdoList[1] changed or the object-position test took its failing path.
                        blIsValid = Validate_Assertion_15(objCurrentDetails);
                        if (blIsValid)
                        {
                            Validate_Assertion_16(objCurrentDetails);
                        }
                    }

                    // All sixteen results are attached in a fixed order on every pass, including
                    // ones this branch never updated, so every mode reports the same set of
                    // assertion ids.
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_1);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_2);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_3);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_4);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_5);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_6);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_7);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_8);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_9);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_10);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_11);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_12);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_13);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_14);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_15);
                    m_ObjPD2Helper.AddTestResult(tstRst, objAssertion_16);

                    // Adds the per-mode result, named from the mode's test condition, to the
                    // caller's result.
                    baseTestResult.AddTest(tstRst);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Initialize the Test Assertions
        /// </summary>
        private void InitializeTestAssertions()
        {
            try
            {
                // Each result gets a readable title built from the DeclaredName of message types,
                // plus the fixed id TEST.PD.EPR.SNK3.13#n, where n matches the field number.
                objAssertion_1 = new PDTestResult(string.Format("{0} {1} message check", OriginType.TesterTx.DeclaredName(), MsgType.SINK_CAP_EXT.DeclaredName()),"TEST.PD.EPR.SNK3.13#1");
                objAssertion_2 = new PDTestResult(string.Format("{0} {1} {2} message check", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Success.DeclaredName()), "TEST.PD.EPR.SNK3.13#2");
                objAssertion_3 = new PDTestResult(string.Format("{0} SOP' cable capability check", VDM_CMD.Discover_Identity.DeclaredName()), "TEST.PD.EPR.SNK3.13#3");
                objAssertion_4 = new PDTestResult(string.Format("{0} contract establishment check", MsgType.EPR_Source_Capabilities.DeclaredName()), "TEST.PD.EPR.SNK3.13#4");
                objAssertion_5 = new PDTestResult(string.Format("{0} {1} PDO/APDO within PDP check", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Request.DeclaredName()), "TEST.PD.EPR.SNK3.13#5");
                objAssertion_6 = new PDTestResult(string.Format("tSinkRequest min timing check after {0}", MsgType.Wait.DeclaredName()), "TEST.PD.EPR.SNK3.13#6");
                objAssertion_7 = new PDTestResult(string.Format("Resent {0} response {1} check", MsgType.EPR_Source_Capabilities.DeclaredName(), MsgType.EPR_Request.DeclaredName()), "TEST.PD.EPR.SNK3.13#7");
                objAssertion_8 = new PDTestResult("Increasing voltage transition tSnkStdby iSnkStdby_Max check", "TEST.PD.EPR.SNK3.13#8");
                objAssertion_9 = new PDTestResult(string.Format("After VBUS transition iSnkStdby_Max check until {0}", MsgType.EPR_SS_RDY.DeclaredName()),"TEST.PD.EPR.SNK3.13#9");
                objAssertion_10 = new PDTestResult("AVS small step decreased current check after tSnkNewPower", "TEST.PD.EPR.SNK3.13#10");
                objAssertion_11 = new PDTestResult(string.Format("AVS small step unchanged or increased current check until {0}", MsgType.EPR_SS_RDY.DeclaredName()), "TEST.PD.EPR.SNK3.13#11");
                objAssertion_12 = new PDTestResult("Unchanged/decreasing voltage unchanged or increased current check", "TEST.PD.EPR.SNK3.13#12");
                objAssertion_13 = new PDTestResult("Unchanged/decreasing voltage decreased current check after tSnkNewPower", "TEST.PD.EPR.SNK3.13#13");
                objAssertion_14 = new PDTestResult("Contracted PDO current level check", "TEST.PD.EPR.SNK3.13#14");
                objAssertion_15 = new PDTestResult(string.Format("SPR-only PDO {0} check after reduced {1}",MsgType.EPR_Request.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), "TEST.PD.EPR.SNK3.13#15");
                objAssertion_16 = new PDTestResult(string.Format("Re-offered 48V {0} {1} check", MsgType.EPR_Source_Capabilities.DeclaredName(), MsgType.EPR_Request.DeclaredName()), "TEST.PD.EPR.SNK3.13#16");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 1
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        private void Validate_Assertion_1(CurrentIterationDetails objCurrentDetails)
        {
            try
            {
                // Check id 2 and the PE_Snk_Get_Sink_Cap AMS name are passed to FindAMSForCheckID
                // to locate the sink capability exchange within this mode's range.
                int iBasechkId = 2;

                AtomicMessageSequence pdSinkCapExtAMS = m_ObjPD2Helper.FindAMSForCheckID(objAssertion_1, iBasechkId, objCurrentDetails, out _, out _, AMSName.PE_Snk_Get_Sink_Cap);
                if (pdSinkCapExtAMS != null)
                {
                    // Element 0 must be the tester's GET_SINK_CAP_EXT and element 1 the sink's
                    // SINK_CAP_EXT. A missing or mismatched request makes the result Incomplete,
                    // while a missing or mismatched reply makes it Fail.
                    ValidateMsgSeq tstObj = new ValidateMsgSeq(MsgType.GET_SINK_CAP_EXT, true);
                    bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(pdSinkCapExtAMS, 0, objAssertion_1, tstObj, out PDMessage PD1, false);
                    if (status && PD1 != null && PD1.msgType == MsgType.GET_SINK_CAP_EXT && PD1.IsTesterMsg)
                    {
                        tstObj = new ValidateMsgSeq(MsgType.SINK_CAP_EXT, false);
                        status = m_ObjPD2Helper.IsAMSElementPresentCheck(pdSinkCapExtAMS, 1, objAssertion_1, tstObj, out PDMessage PD2, false);
                        if (status && PD2 != null && PD2.msgType == MsgType.SINK_CAP_EXT && !PD2.IsTesterMsg)
                        {
                            objAssertion_1.UpdateTestResult(TestResult.Pass);
                            objAssertion_1.MapPacketDetails(PD2);
                        }
                        else
                        {
                            objAssertion_1.UpdateTestResult(TestResult.Fail);
                            objAssertion_1.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.TesterTx.DeclaredName(), MsgType.SINK_CAP_EXT.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        objAssertion_1.UpdateTestResult(TestResult.Incomplete);
                        objAssertion_1.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.GET_SINK_CAP_EXT.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    // With no AMS found, UpdateInComplete_Seq records the outcome for assertion 1
                    // from the null AMS.
                    m_ObjPD2Helper.UpdateInComplete_Seq(objAssertion_1, pdSinkCapExtAMS);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 2
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        private bool Validate_Assertion_2(CurrentIterationDetails objCurrentDetails)
        {
            bool status = false;

            try
            {
                // Searches for the top-level EPR mode entry AMS on SOP between this mode's
                // starting AMS position and its iSPAmsList bound.
                AtomicMessageSequence eprModeEntrAms = m_ObjPD2Helper.GetDesiredAMS(new GetDesiredAMS_Param(objCurrentDetails.iStAmsList, objCurrentDetails.iSPAmsList, AMSName.EPR_Mode_Entry_Top_Level, SOP_TYPE.SOP, false, false, false));

                if (eprModeEntrAms != null)
                {
                    ValidateMsgSeq objTest = new ValidateMsgSeq(MsgType.EPR_Mode, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Mode_Enter_Success);
                    bool blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(eprModeEntrAms, 0, objAssertion_2, objTest, out PDMessage eprEnter, false);
                    if (blresult)
                    {
                        // Only a UUT-sent EPR_Mode whose secondary type equals
                        // EPR_Mode_Enter_Success counts; the secondary type is compared as an int
                        // value.
                        if (eprEnter != null && eprEnter.msgType == MsgType.EPR_Mode && (int)eprEnter.msgTypeSec == (int)MsgTypeSec.EPR_Mode_Enter_Success && !eprEnter.IsTesterMsg)
                        {
                            // status becomes true before the nested checks run, so a later problem
                            // in assertions 3 to 7 still lets the caller go on to assertions 8, 15
                            // and 16. The nested calls all run before objAssertion_2 is marked
                            // Pass.
                            status = true;
                            ValidateVDMCapability_Assertion3(objCurrentDetails, eprModeEntrAms);
                            EvaluateEPRSuccessMessage(eprModeEntrAms, eprEnter, objCurrentDetails);
                            Validate_Assertion_4(objCurrentDetails, eprModeEntrAms);
                            objAssertion_2.UpdateTestResult(TestResult.Pass);
                            objAssertion_2.MapPacketDetails(eprEnter);
                        }
                        else
                        {
                            // When the element check passed but the message is not the expected
                            // UUT Enter_Success, a sink declared EPR-capable in the VIF gets NA.
                            // Any other VIF value, NA included, gets Pass with a note that the
                            // message is optional. If the element check itself returned false,
                            // nothing is recorded here.
                            if (eprSuppAsSnk == Status.Is_Set)
                            {
                                objAssertion_2.UpdateTestResult(TestResult.NA);
                                objAssertion_2.UpdateTestDesc(string.Format("{0} didn't sent the {1} {2} message and VIF field {3} is {4}.", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Success.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capability_Supported_as_EPR_Sink.DeclaredName(), eprSuppAsSnk?.DeclaredName()));
                            }
                            else
                            {
                                objAssertion_2.UpdateTestResult(TestResult.Pass);
                                objAssertion_2.UpdateTestDesc(string.Format("{0} didn't send {1} {2} message optional and VIF field {3} is {4}.", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Mode.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Success.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capability_Supported_as_EPR_Sink.DeclaredName(), eprSuppAsSnk?.DeclaredName()));
                            }
                        }
                    }       
                }
                else
                {
                    objAssertion_2.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_2.UpdateTestDesc(string.Format("{0} failed to sent the {1} AMS.", OriginType.TesterTx.DeclaredName(), AMSName.EPR_Mode_Entry_Top_Level.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }

        /// <summary>
        /// Function to Validate VDM_Capability - Assertion 3
        /// </summary>
        /// <param name="eprModeEnterAMS"></param>
        public void ValidateVDMCapability_Assertion3(CurrentIterationDetails objCurrentIterationDetails, AtomicMessageSequence eprModeEnterAMS)
        {
            // Only a captive sink gets the SOP' discovery check. For any other Captive value, NA
            // included, assertion 3 is set to Pass here, and EvaluateEPRSuccessMessage then
            // records its own outcome on the same result.
            int iRespIndex = 0;
            try
            {
                if (isCaptive == Status.Is_Set)
                {
                    //DE_DPM_Structured_VDM_Discover_SVIDs_as_SOP_P
                    AtomicMessageSequence pdAMS_VDM_Discover_Identity = eprModeEnterAMS.GetDesiredChildList(AMSName.DE_DPM_Structured_VDM_Discover_SVIDs_as_SOP_P, SOP_TYPE.SOP_P);
                    // The child AMS must be the SOP' Discover SVIDs sequence and must be
                    // tester-initiated. Its element 0 is expected to be the tester's
                    // Discover_SVIDs ACK.
                    if (pdAMS_VDM_Discover_Identity != null && pdAMS_VDM_Discover_Identity.m_AMSName == AMSName.DE_DPM_Structured_VDM_Discover_SVIDs_as_SOP_P && pdAMS_VDM_Discover_Identity.BIsTesterInit == true)
                    {
                        iRespIndex = 0;
                        ValidateMsgSeq Objvdm = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK, true, 0, SOP_TYPE.SOP_P, 0, MsgType.SRC_Capabilities);
                        bool BlStatus = ObjValHelp.IsAMSElementPresentCheck(pdAMS_VDM_Discover_Identity, iRespIndex,
                            objAssertion_3, Objvdm, out PDMessage pdTesterVDM, false);
                        if (BlStatus)
                        {
                            if (pdTesterVDM != null && pdTesterVDM.vdmCmd == VDM_CMD.Discover_SVIDs &&
                                            pdTesterVDM.vdmCmdType == VDM_CMD_Type.ACK && pdTesterVDM.IsTesterMsg)
                            {
                                // Searches msgList from the position right after the tester's ACK,
                                // using ActualGlobalIndex as the list position. The reply counts
                                // only if it is a UUT message carrying Discover_Identity.
                                PDMessage pdPartnerVDM = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetails.msgList,
                                                pdTesterVDM.ActualGlobalIndex + 1, Objvdm, out int iPktIndex, true, true, false);
                                if (pdPartnerVDM != null && pdPartnerVDM.vdmCmd == VDM_CMD.Discover_Identity && !pdPartnerVDM.IsTesterMsg)
                                {
                                    //Check for each SVIDs
                                    objAssertion_3.UpdateTestDesc(string.Format("{0} responded with the {1} {2} at protocol index #{3}.",
                                        OriginType.TesterTx.DeclaredName(), pdPartnerVDM.vdmCmd.DeclaredName(), pdPartnerVDM.vdmCmdType.DeclaredName(), pdPartnerVDM.ActualGlobalIndex), -1, false);
                                    // Each of the three SVID elements is checked with
                                    // CheckPDOElement against the values given here; no explicit
                                    // Pass is set on this path.
                                    m_ObjPD2Helper.CheckPDOElement(objAssertion_3, PDOEnum.VDM_SVID_0, 2, pdPartnerVDM, 4);
                                    m_ObjPD2Helper.CheckPDOElement(objAssertion_3, PDOEnum.VDM_SVID_1, 3, pdPartnerVDM, 4);
                                    m_ObjPD2Helper.CheckPDOElement(objAssertion_3, PDOEnum.VDM_SVID_2, 1, pdPartnerVDM, 4);
                                }
                                else
                                {
                                    objAssertion_3.UpdateTestDesc(string.Format("{0} failed to sent the response message to {1} command.",
                                        OriginType.TesterTx.DeclaredName(), VDM_CMD.Discover_Identity.DeclaredName()), -1, false);
                                    objAssertion_3.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                objAssertion_3.UpdateTestResult(TestResult.Incomplete);
                                objAssertion_3.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message at AMS index #{2}.",
                                    OriginType.TesterRx.DeclaredName(), AMSName.DE_DPM_Structured_VDM_Discover_SVIDs_as_SOP_P.DeclaredName(), eprModeEnterAMS.AmsIndex), -1, false);
                            }
                        }
                    }
                    else
                    {
                        objAssertion_3.UpdateTestResult(TestResult.Incomplete);
                        objAssertion_3.UpdateTestDesc(string.Format("{0} failed to initiate the {1} AMS at AMS index #{2}.",
                            OriginType.TesterRx.DeclaredName(), AMSName.DE_DPM_Structured_VDM_Discover_SVIDs_as_SOP_P.DeclaredName(), eprModeEnterAMS.AmsIndex), -1, false);
                    }
                }
                else
                {
                    objAssertion_3.UpdateTestResult(TestResult.Pass);
                    objAssertion_3.UpdateTestDesc(string.Format("{0} is set {1}.", USB_PD_Module_C2_Enums.Captive.DeclaredName(), isCaptive?.DeclaredName()), -1, false);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For Success conditions 
        /// </summary>
        /// <param name="eprModeEnterAMS"></param>
        /// <param name="eprModeEnterMessage"></param>
        public void EvaluateEPRSuccessMessage(AtomicMessageSequence eprModeEnterAMS, PDMessage eprModeEnterMessage,CurrentIterationDetails objCurrentIterationDetails)
        {
            try
            {
                int iRespIndex = 0;
                // Reads the explicit success child AMS of the EPR mode entry sequence, whose
                // element 0 must be the tester's EPR_Mode with secondary type Enter_Succeeded.
                AtomicMessageSequence eprSuccesExt = eprModeEnterAMS.GetDesiredChildList(AMSName.EPR_Mode_Success_Explicit, SOP_TYPE.SOP);
                string strAMSDetails = string.Format("{0} failed to sent the {1} message at AMS index #{2}.", OriginType.TesterRx.DeclaredName(), MsgTypeSec.EPR_Mode_Enter_Succeeded.DeclaredName(), eprModeEnterAMS.AmsIndex);
                if (eprSuccesExt != null && eprSuccesExt.m_AMSName == AMSName.EPR_Mode_Success_Explicit)
                {
                    ValidateMsgSeq objGoodCRC = new ValidateMsgSeq(MsgType.EPR_Mode,true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Mode_Enter_Succeeded);
                    bool blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSuccesExt, iRespIndex, objAssertion_3, objGoodCRC, out PDMessage eprMsg, false);
                    if (blresult)
                    {
                        if (eprMsg != null && (int)eprMsg.msgTypeSec == (int)MsgTypeSec.EPR_Mode_Enter_Succeeded && eprMsg.IsTesterMsg)
                        {
                            //Check for GoodCRC
                            int iRefMsgIndex;
                            bool isTimeout;
                            // VerifyGoodCRCresponse looks for the GoodCRC that follows the
                            // tester's message. It counts only when it is a UUT message of type
                            // None, which is how GoodCRC messages are matched throughout this
                            // class.
                            PDMessage GoodCrcResponse = PDStateMachine.VerifyGoodCRCresponse(
                                            objCurrentIterationDetails.msgList, eprMsg.msgType, eprMsg.ActualGlobalIndex, true, out iRefMsgIndex, out isTimeout, false);
                            if (GoodCrcResponse != null && GoodCrcResponse.msgType == MsgType.None && !GoodCrcResponse.IsTesterMsg)
                            {
                                // Both fields of the Enter_Succeeded data object are checked,
                                // Action against 3 and Data against 0, and the protocol index is
                                // recorded in the note.
                                m_ObjPD2Helper.CheckPDOElement(objAssertion_3, PDOEnum.ActionField, 3, eprMsg, 0, true, string.Format("Action field set to 3 at protocol index {0}", eprMsg.ActualGlobalIndex));
                                m_ObjPD2Helper.CheckPDOElement(objAssertion_3, PDOEnum.DataField, 0, eprMsg, 0, true, string.Format("Data field set to 0 at protocol index {0}", eprMsg.ActualGlobalIndex));
                                
                                // Elapsed time runs from the start of the sink's Enter_Success to
                                // the end of the GoodCRC for the tester's reply, scaled by
                                // Thousand and reported as milliseconds. For example, a start of
                                // 1.000 and a stop of 1.250 give 0.250 times Thousand. The result
                                // must be above 0 and below tEnterEPR_Max on the same scale; if no
                                // GoodCRC is found, nothing is recorded.
                                double tRisingMax = Math.Abs(GoodCrcResponse.dStopTime - eprModeEnterMessage.dStartTime) * PDSpecLimits.Thousand;
                                bool status = tRisingMax > 0 && tRisingMax < PDSpecLimits.tEnterEPR_Max * PDSpecLimits.Thousand;

                                objAssertion_3.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                                objAssertion_3.UpdateTestDesc(string.Format("{0} sent the {1} {2} message .Expected time {3} ms. obtained time is {4} ms.",
                                    OriginType.TesterRx.DeclaredName(), eprMsg.msgType.DeclaredName(), eprMsg.msgTypeSec.DeclaredName(), PDSpecLimits.tEnterEPR_Max*PDSpecLimits.Thousand, Math.Round(tRisingMax, 3)), -1, false);
                            }
                        }
                        else
                        {
                            objAssertion_3.UpdateTestResult(TestResult.Incomplete);
                            objAssertion_3.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.TesterRx.DeclaredName(), AMSName.EPR_Mode_Success_Explicit.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    objAssertion_3.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_3.UpdateTestDesc(string.Format("{0} failed to sent the {1} AMS .", OriginType.TesterRx.DeclaredName(), AMSName.EPR_Mode_Success_Explicit.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Assertion_4(CurrentIterationDetails objCurrentDetails, AtomicMessageSequence eprEnterMsg)
        {
            // Stores the EPR source capability child AMS in the eprSourceCapAMS field, which
            // ValidateFWImplementation reads after assertion 2 returns. A null AMS marks assertion
            // 4 Incomplete and prevents assertions 5 to 7 from running.
            PDMessage eprSourceCapChunkZero = null;
            try
            {
                eprSourceCapAMS = eprEnterMsg.GetDesiredChildList(AMSName.EPR_SRC_CAP_Explicit, SOP_TYPE.SOP);
                if (eprSourceCapAMS == null)
                {
                    objAssertion_4.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_4.UpdateTestDesc(string.Format("{0} failed to sent the {1} AMS.", OriginType.TesterRx.DeclaredName(), AMSName.EPR_SRC_CAP_Explicit.DeclaredName()), -1, false);
                }
                else
                {
                    int iRespIndex = 0;
                    ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true, 0, SOP_TYPE.SOP, 0);
                    bool blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, iRespIndex, objAssertion_4, objeprSourceCapChunkRequest, out eprSourceCapChunkZero, false);
                    if (blresult)
                    {
                        if (eprSourceCapChunkZero != null && eprSourceCapChunkZero.msgType == MsgType.EPR_Source_Capabilities && eprSourceCapChunkZero.IsTesterMsg)
                        {
                            // CP3_3 is given this mode's iSPAmsList bound, assertion 4 and the
                            // capability AMS. Assertion 5 then examines the sink's request in that
                            // same AMS.
                            objEPRSnkHelper.CP3_3(objCurrentDetails.iSPAmsList, objAssertion_4, eprSourceCapAMS);
                            Validate_Assertion_5(objCurrentDetails, eprSourceCapAMS);
                        }
                        else
                        {
                            objAssertion_4.UpdateTestResult(TestResult.Incomplete);
                            objAssertion_4.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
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
        /// Function to Validate Assertion 5
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        /// <param name="eprSourceCapAMS"></param>
        private void Validate_Assertion_5(CurrentIterationDetails objCurrentDetails, AtomicMessageSequence eprSourceCapAMS)
        {
            try
            {
                // Element 1 of the capability AMS must be the sink's EPR_Request. If the element
                // check fails, this method records nothing itself.
                int iRespIndex = 1;
                ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Request, false, 0, SOP_TYPE.SOP, 0);
                bool blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, iRespIndex, objAssertion_5, objeprSourceCapChunkRequest, out PDMessage eprReqMsg, false);
                if (blresult)
                {
                    // The sink's PDP comes from the VIF element EPR_Sink_Hub_UFP_PDP and falls
                    // back to 240 when that element is absent; every power figure below is
                    // compared with it.
                    VIFElementClass plugPowerElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Sink_Hub_UFP_PDP);
                    double mPeripheralPlugPower = plugPowerElement != null ? Convert.ToDouble(plugPowerElement.SpecVal) : 240;

                    if (eprReqMsg != null && eprReqMsg.PdoList != null && (eprReqMsg.PdoList.Count > 0))
                    {
                        objAssertion_5.MapPacketDetails(eprReqMsg);

                        // The request's ObjectPosition is used directly as an index into the
                        // capability message's PdoList, with 0 if the field is missing. An index
                        // at or beyond the list length gives a null PDO, which then takes the
                        // fixed-supply branch with a default voltage of 28.
                        PDOElement RDO = eprReqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
                        int prevEprReqMsgObjPos = RDO != null ? (int)RDO.DecValue : 0;

                        // GetChunkResponse returns the message at the last chunk's index when the
                        // AMS element holds more than one chunk, and otherwise the element's own
                        // message index.
                        PDMessage eprSourceCapChunkResponse = GetChunkResponse(eprSourceCapAMS, objCurrentDetails);

                        //Get PDO, if it null assign default value
                        PDOData requestPdo = eprSourceCapChunkResponse != null && eprSourceCapChunkResponse.PdoList != null && prevEprReqMsgObjPos < eprSourceCapChunkResponse.PdoList.Count ? eprSourceCapChunkResponse.PdoList[prevEprReqMsgObjPos] : null;


                        PDOElement supplyType = requestPdo?.GetPDOElement(PDOEnum.Supply);
                        // A Supply value of 3 in the selected PDO routes the request to the AVS
                        // branch; any other value, or a missing PDO, uses the fixed-supply
                        // calculation.
                        bool bIsAvsSelected = supplyType != null && supplyType.ParamValue == 3;
                        if (!bIsAvsSelected)
                        {
                            // Fixed supply: P = V * I.
                            PDOElement reqCurValProp = eprReqMsg.PdoList[0].GetPDOElement(PDOEnum.Current);
                            PDOElement maxOffervolValProp = requestPdo?.GetPDOElement(PDOEnum.FixedVoltage); 
                            // Missing fields default to 0 and 28, so a request with no Current
                            // field computes 0 W and passes. For example, 5 against a 28 V PDO
                            // gives 140 W, a pass against 240 W. 5 at 48 V gives exactly 240 W,
                            // which still passes because the comparison is inclusive.
                            double reqCurVal = reqCurValProp?.DecValue ?? 0;
                            double maxOffervolVal = maxOffervolValProp?.DecValue ?? 28;
                            double minReqPowerForFixedSup = reqCurVal * maxOffervolVal;//total power as per engineer request

                            objAssertion_5.UpdateTestResult(minReqPowerForFixedSup <= mPeripheralPlugPower ? TestResult.Pass : TestResult.Fail);
                            objAssertion_5.UpdateTestDesc(string.Format("EPR Fixed requested power [{0}W] and {1} [{2}W].", Math.Round(minReqPowerForFixedSup, 2), USB_PD_Module_C2_Enums.EPR_Sink_Hub_UFP_PDP.DeclaredName(), mPeripheralPlugPower), -1, false);
                        }
                        else
                        {
                            // AVS supply: P = V * I.
                            if (snkAvsSupported == Status.Not_Set)
                            {
                                //As AVS is not supported then return AVS should not seen
                                objAssertion_5.UpdateTestResult(TestResult.Fail);
                                // Only an explicit Not_Set fails an AVS request here; NA falls
                                // through to the range checks. The early return also skips
                                // Validate_Assertion_6, so the Wait, resend and Accept checks do
                                // not run for this request.
                                objAssertion_5.UpdateTestDesc(string.Format("{0} sent EPR_AVS {1} and VIF {2} is {3}.",
                                    OriginType.TesterTx.DeclaredName(), eprReqMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Sink_PPS_APDOs_PDO_BF_Implemented_P2.DeclaredName(), snkAvsSupported?.DeclaredName()), -1, false);
                                return;
                            }
                            else
                            {
                                // For AVS, voltage and current come from the request itself rather
                                // than the offered PDO. The voltage must lie between 15 and 48
                                // inclusive before power is compared: 36 V at 5 gives 180 W and
                                // passes against 240 W, while 12 V fails on range whatever the
                                // current.
                                PDOElement outputVoltage = eprReqMsg.PdoList[0].GetPDOElement(PDOEnum.OutpVoltage);
                                PDOElement reqCurValProp = eprReqMsg.PdoList[0].GetPDOElement(PDOEnum.Current);
                                double outputVoltageValue = outputVoltage?.DecValue ?? 0;
                                double reqCurVal = reqCurValProp?.DecValue ?? 0;
                                double minReqPowerForAVSSup = outputVoltageValue * reqCurVal;//total power as per engineer request

                                if (outputVoltageValue < 15 || outputVoltageValue > 48)
                                {
                                    objAssertion_5.UpdateTestResult(TestResult.Fail);
                                    objAssertion_5.UpdateTestDesc(string.Format("EPR AVS output voltage {0}V is outside valid range [15V, max offered EPR Fixed voltage].", outputVoltageValue), -1, false);
                                }
                                else if (minReqPowerForAVSSup > mPeripheralPlugPower)
                                {
                                    objAssertion_5.UpdateTestResult(TestResult.Fail);
                                    objAssertion_5.UpdateTestDesc(string.Format("EPR AVS requested power [{0}W] exceeds VIF {1} [{2}W].",
                                        Math.Round(minReqPowerForAVSSup, 3), USB_PD_Module_C2_Enums.EPR_Sink_Hub_UFP_PDP.DeclaredName(), mPeripheralPlugPower), -1, false);
                                }
                                else
                                {
                                    objAssertion_5.UpdateTestResult(TestResult.Pass);
                                    objAssertion_5.UpdateTestDesc(string.Format("EPR AVS requested voltage {0}V and power {1}W are within valid range and VIF limits.", 
                                       outputVoltageValue, Math.Round(minReqPowerForAVSSup, 2)), -1, false);
                                }
                            }
                        }
                        // Validate_Assertion_6
                        Validate_Assertion_6(objCurrentDetails, eprSourceCapAMS);
                    }
                    else
                    {
                        // A request found without a usable PDO list fails rather than being marked
                        // Incomplete, and the Wait and Accept chain is not followed.
                        objAssertion_5.UpdateTestResult(TestResult.Fail);
                        objAssertion_5.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Request.DeclaredName()), -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Assertion_6(CurrentIterationDetails objCurrentDetails, AtomicMessageSequence eprSourceCapAMS)
        {
            try
            {
                // Element 2 of the capability AMS is expected to be the tester's Wait reply to the
                // sink's request.
                int iRespIndex = 2;
                PDMessage waitMsg;
                ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.Wait, false, 0, SOP_TYPE.SOP, 0);
                bool blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, iRespIndex, objAssertion_6, objeprSourceCapChunkRequest, out waitMsg, false);
                if (blresult)
                {
                    if (waitMsg != null && waitMsg.msgType == MsgType.Wait && waitMsg.IsTesterMsg)
                    {
                        //Get the next UUT GoodCRCindex
                        PDMessage uutGoodCRC = objCurrentDetails.msgList.Find(x => !x.IsTesterMsg && x.msgType == MsgType.None && x.ActualGlobalIndex > waitMsg.ActualGlobalIndex);

                        // The reference point is the first UUT message of type None after the
                        // Wait. If there is none, the Wait's own stop time is used, so the
                        // interval below is then measured from the Wait.
                        double uutGoodCRCstopTime = uutGoodCRC?.dStopTime ?? waitMsg.dStopTime;
                        // The flow splits here. If the sink starts its own EPR_Request AMS after
                        // the Wait, that request's timing is checked. Otherwise the tester is
                        // expected to resend the offer, which Validate_Assertion_7 handles.
                        AtomicMessageSequence NextAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAvailableAms(AMSName.PE_Snk_Send_EPR_Request, waitMsg.ActualGlobalIndex);
                        if (NextAMS != null && NextAMS.m_AMSName == AMSName.PE_Snk_Send_EPR_Request && NextAMS.BIsTesterInit == false)
                        {
                            ValidateMsgSeq tstObj = new ValidateMsgSeq(MsgType.EPR_Request, false);
                            blresult = m_ObjPD2Helper.IsAMSElementPresentCheck(NextAMS, 0, objAssertion_6, tstObj, out nextEprReqMsg, false);
                            if (blresult)
                            {
                                if (nextEprReqMsg != null && nextEprReqMsg.msgType == MsgType.EPR_Request && !nextEprReqMsg.IsTesterMsg)
                                {
                                    // The gap from the reference point to the start of the new
                                    // request, scaled by Thousand and reported in ms, must be at
                                    // least tSinkRequest; a shorter gap fails. For example, a gap
                                    // of 0.0345 becomes 0.0345 times Thousand before the
                                    // comparison.
                                    double reqTime = (nextEprReqMsg.dStartTime - uutGoodCRCstopTime) * PDSpecLimits.Thousand;
                                    objAssertion_6.UpdateTestResult(reqTime < PDSpecLimits.tSinkRequest ? TestResult.Fail : TestResult.Pass);
                                    objAssertion_6.UpdateTestDesc(string.Format("{0} sent EPR_Request message after {1} ms and expected {2}ms.", OriginType.TesterTx.DeclaredName(), reqTime, PDSpecLimits.tSinkRequest), -1, false);

                                    // The Accept lookup records its own outcome on assertion 6 and
                                    // sets acceptResponseMsg for assertion 8.
                                    EvaluateAcceptMessage(objAssertion_6, objCurrentDetails, nextEprReqMsg);
                                    objAssertion_6.MapPacketDetails(nextEprReqMsg);
                                }
                            }
                        }
                        else
                        {
                            Validate_Assertion_7(objCurrentDetails, waitMsg);
                        }
                    }
                    else
                    {
                        objAssertion_6.UpdateTestResult(TestResult.Incomplete);
                        objAssertion_6.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.Wait.DeclaredName()), -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Assertion_7(CurrentIterationDetails objCurrentDetails, PDMessage waitMsg)
        {
            try
            {
                // Looks for the next tester-initiated EPR source capability AMS after the Wait.
                // Its element 0 must be the tester's offer and element 1 the sink's EPR_Request.
                AtomicMessageSequence NextAMS1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAvailableAms(AMSName.EPR_SRC_CAP_Explicit, waitMsg.ActualGlobalIndex);
                if (NextAMS1 != null && NextAMS1.m_AMSName == AMSName.EPR_SRC_CAP_Explicit && NextAMS1.BIsTesterInit == true)
                {
                    ValidateMsgSeq tstObj = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true);
                    bool blstatus = m_ObjPD2Helper.IsAMSElementPresentCheck(NextAMS1, 0, objAssertion_7, tstObj, out PDMessage curEprSourceCapMsg, false);
                    if (blstatus)
                    {
                        if (curEprSourceCapMsg != null && curEprSourceCapMsg.msgType == MsgType.EPR_Source_Capabilities && curEprSourceCapMsg.IsTesterMsg)
                        {
                            tstObj = new ValidateMsgSeq(MsgType.EPR_Request, false);
                            blstatus = m_ObjPD2Helper.IsAMSElementPresentCheck(NextAMS1, 1, objAssertion_7, tstObj, out PDMessage resentEprReqMsg, false);
                            if (blstatus)
                            {
                                if (resentEprReqMsg != null && resentEprReqMsg.msgType == MsgType.EPR_Request && !resentEprReqMsg.IsTesterMsg)
                                {
                                    objAssertion_7.UpdateTestResult(TestResult.Pass);
                                    // The resent request replaces nextEprReqMsg, so the transition
                                    // checks and assertion 15 compare against the latest request.
                                    // Its Accept is then looked up and recorded on assertion 7.
                                    nextEprReqMsg = resentEprReqMsg;
                                    EvaluateAcceptMessage(objAssertion_7, objCurrentDetails, resentEprReqMsg);
                                    objAssertion_7.MapPacketDetails(resentEprReqMsg);
                                }
                                else
                                {
                                    objAssertion_7.UpdateTestResult(TestResult.Fail);
                                    objAssertion_7.UpdateTestDesc(string.Format("{0} failed to respond with {1} to resent {2}.",
                                        OriginType.TesterTx.DeclaredName(), MsgType.EPR_Request.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
                                }
                            }
                        }
                        else
                        {
                            objAssertion_7.UpdateTestResult(TestResult.Incomplete);
                            objAssertion_7.UpdateTestDesc(string.Format("{0} failed to send {1} message.",
                                OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    objAssertion_7.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_7.UpdateTestDesc(string.Format("{0} failed to send {1} AMS.",
                        OriginType.TesterRx.DeclaredName(), AMSName.EPR_SRC_CAP_Explicit.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Evaluate Accept Message
        /// </summary>
        /// <param name="objTestResult"></param>
        /// <param name="objCurrentDetails"></param>
        /// <param name="eprRequestMsg"></param>
        private void EvaluateAcceptMessage(PDTestResult objTestResult, CurrentIterationDetails objCurrentDetails, PDMessage eprRequestMsg)
        {
            try
            {
                // The search in msgList starts at the request's ActualGlobalIndex plus one.
                // Whatever it returns is stored in the shared acceptResponseMsg field, but only a
                // tester-sent Accept passes; anything else, or nothing, makes the given result
                // Incomplete.
                ValidateMsgSeq objTest = new ValidateMsgSeq(MsgType.Accept, eprRequestMsg.IsTesterMsg, 0, SOP_TYPE.SOP, eprRequestMsg.ActualGlobalIndex);
                acceptResponseMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentDetails.msgList, eprRequestMsg.ActualGlobalIndex + 1, objTest, out _, true, true);
                if (acceptResponseMsg != null && acceptResponseMsg.msgType == MsgType.Accept && acceptResponseMsg.IsTesterMsg)
                {
                    objTestResult.UpdateTestResult(TestResult.Pass);
                    objTestResult.UpdateTestDesc(string.Format("{0} sent the {1} message at protocol index {2}.",
                        OriginType.TesterRx.DeclaredName(), MsgType.Accept.DeclaredName(), acceptResponseMsg.ActualGlobalIndex), -1, false);
                }
                else
                {
                    objTestResult.UpdateTestResult(TestResult.Incomplete);
                    objTestResult.UpdateTestDesc(string.Format("{0} didn't send the {1} message.",
                        OriginType.TesterRx.DeclaredName(), MsgType.Accept.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 8
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        /// <param name="eprSourceCapChunkResponse"></param>
        private void Validate_Assertion_8(CurrentIterationDetails objCurrentDetails, PDMessage eprSourceCapChunkResponse)
        {
            try
            {
                // Classifies the contract change and dispatches to assertions 9 to 14. All flags
                // start false and both object positions start at -1, and they stay that way when
                // no capability message was found.
                double dPreviousCurrentValue = 0;
                double dNewlyContractedCurrentValue = 0;
                bool blIsNewPDORequested = false;
                bool blIschangedInVoltage = false;
                bool blIsFixedSupplyTransition = false;
                bool blIsCurrentTransitionChekPassed = false;
                bool isFixedSupplyTransition = false;
                double prevReqMsgObjPos = -1;
                double currentReqMsgObjPos = -1;

                if (eprSourceCapChunkResponse != null)
                {
                    PDMessage prevEprReqMsg = null;
                    // Finds the previous sink EPR_Request answering the same offer and both object
                    // positions. When there is no earlier request, the method returns true without
                    // setting the positions.
                    blIsNewPDORequested = CheckIsNewPDORequested(nextEprReqMsg, objCurrentDetails, ref prevEprReqMsg, ref prevReqMsgObjPos, ref currentReqMsgObjPos);

                    double requestedVoltageValue = 0;//This variable is not used to check drawn current, hence added a dumy variable
                    // True only when the new PDO's FixedVoltage is strictly higher than the
                    // previous PDO's.
                    blIschangedInVoltage = CheckChangesInVoltage(eprSourceCapChunkResponse, objCurrentDetails, prevEprReqMsg, currentReqMsgObjPos, prevReqMsgObjPos, ref requestedVoltageValue);

                    // The return value reflects the VBUS level measured after the Accept, not the
                    // PDO type. The PDO type comes back through isFixedSupplyTransition, which
                    // later chooses the current field that CheckCurrentTransition reads.
                    blIsFixedSupplyTransition = GetEprVoltageTransitionCondition(eprSourceCapChunkResponse, currentReqMsgObjPos, prevReqMsgObjPos, ref isFixedSupplyTransition);
                }


                // acceptResponseMsg must already hold the message found by EvaluateAcceptMessage.
                // The search runs through msgList after the matcher's iPktIndex, and the message
                // it finds bounds the windows of assertions 9, 11 and 14.
                ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(acceptResponseMsg.msgType, true, 0, SOP_TYPE.SOP, acceptResponseMsg.ActualGlobalIndex);
                PDMessage psRdyMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentDetails.msgList,
                                                objeprSourceCapChunkRequest.iPktIndex + 1, objeprSourceCapChunkRequest, out _, false, true);
                int iRefMsgIndex;
                bool isTimeout;
                // The sink's GoodCRC for the Accept is the time origin for every current window
                // below.
                PDMessage uutGoodCRC = PDStateMachine.VerifyGoodCRCresponse(objCurrentDetails.msgList,
                                acceptResponseMsg.msgType, acceptResponseMsg.ActualGlobalIndex, acceptResponseMsg.IsTesterMsg, out iRefMsgIndex, out isTimeout, false);

                // A higher voltage with an unchanged object position takes the first branch. Every
                // other combination, including a new object position, goes to assertions 12 to 14.
                if (blIschangedInVoltage && !blIsNewPDORequested)
                {
                    // If the average VBUS 50 ms after the Accept is above vAvsSmallStep_Max, the
                    // sink must stay at standby current. Otherwise the new PDO's current decides
                    // between the reduced-current check and the no-increase check.
                    if (blIsFixedSupplyTransition)
                    {
                        //Check for drawn current to be less than ISnkStdby_Max within tSnkStdby for the Sink
                        if (uutGoodCRC != null)
                        {
                            // The window starts 15 divided by Thousand after the GoodCRC and lasts
                            // the same length, matching the 15 ms given in the note. The averaged
                            // CC-channel current must not exceed 0.5 A in magnitude.
                            double startTime = uutGoodCRC.dStopTime + 15 / PDSpecLimits.Thousand;
                            double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, startTime, 15 / PDSpecLimits.Thousand);
                            bool status = Math.Abs(value) <= 0.5;

                            objAssertion_8.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                            objAssertion_8.UpdateTestDesc(string.Format("{0} drawn current is {1}A (limit: {2}A) within {3}ms after {4} GoodCRC.",
                                OriginType.TesterTx.DeclaredName(), Math.Round(value, 4), 0.5, 15.0, MsgType.Accept.DeclaredName()), -1, false);

                            Validate_Assertion_9(uutGoodCRC, psRdyMsg);
                        }
                        else
                        {
                            objAssertion_8.UpdateTestResult(TestResult.Fail);
                            objAssertion_8.UpdateTestDesc(string.Format("{0} didn't sent the {1}message for {2} message at protocol index {3}.",
                                OriginType.TesterTx.DeclaredName(), MsgType.None.DeclaredName(), MsgType.Accept.DeclaredName(), acceptResponseMsg.ActualGlobalIndex), -1, false);
                        }
                    }
                    else
                    {
                        //Validate_Assertion_10 and Validate_Assertion_11
                        blIsCurrentTransitionChekPassed = CheckCurrentTransition(eprSourceCapChunkResponse, isFixedSupplyTransition, currentReqMsgObjPos, prevReqMsgObjPos, ref dPreviousCurrentValue, ref dNewlyContractedCurrentValue);
                        // A lower newly contracted current goes to assertion 10, which holds the
                        // sink to 0.5 A after tSnkNewPower. An equal or higher current goes to
                        // assertion 11, which caps the transition current at the previous
                        // contract's value.
                        if (blIsCurrentTransitionChekPassed)
                        {
                            Validate_Assertion_10(uutGoodCRC);
                        }
                        else
                        {
                            Validate_Assertion_11(uutGoodCRC, psRdyMsg, dPreviousCurrentValue);
                        }
                    }
                }
                else
                {
                    // On this path a lower new current selects assertion 13, capped at the new
                    // value after tSnkNewPower, and an equal or higher current selects assertion
                    // 12, capped at the previous value. Assertion 14 then checks steady-state
                    // current after the end message in either case.
                    blIsCurrentTransitionChekPassed = CheckCurrentTransition(eprSourceCapChunkResponse, isFixedSupplyTransition, currentReqMsgObjPos, prevReqMsgObjPos, ref dPreviousCurrentValue, ref dNewlyContractedCurrentValue);
                    if (!blIsCurrentTransitionChekPassed)
                    {
                        Validate_Assertion_12(uutGoodCRC, dPreviousCurrentValue);
                    }
                    else
                    {
                        Validate_Assertion_13(uutGoodCRC, dNewlyContractedCurrentValue);
                    }
                    Validate_Assertion_14(psRdyMsg, dNewlyContractedCurrentValue);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 9
        /// </summary>
        /// <param name="uutGoodCRC"></param>
        /// <param name="psRdyMsg"></param>
        private void Validate_Assertion_9(PDMessage uutGoodCRC, PDMessage psRdyMsg)
        {
            try
            {
                //Check for drawn current to be less than ISnkStdby_Max until the following PS_RDY message
                if (uutGoodCRC != null && psRdyMsg != null)
                {
                    // The window starts tSrcTransReqMax_EPR_ms after the GoodCRC, converted with
                    // Thousand, and ends at the start of the end message. If that leaves no
                    // positive span, the window starts at the GoodCRC and lasts at least 0.010.
                    // Example: a GoodCRC stop of 2.000, an end message at 2.300 and an offset of
                    // 0.025 give a window from 2.025 lasting 0.275.
                    double vBUS_Trans_ms = psRdyMsg.dStartTime - (uutGoodCRC.dStopTime + PDSpecLimits.tSrcTransReqMax_EPR_ms / PDSpecLimits.Thousand);
                    double startTime = vBUS_Trans_ms > 0 ? uutGoodCRC.dStopTime + PDSpecLimits.tSrcTransReqMax_EPR_ms / PDSpecLimits.Thousand : uutGoodCRC.dStopTime;
                    double duration = vBUS_Trans_ms > 0 ? vBUS_Trans_ms : Math.Max(0.010, psRdyMsg.dStartTime - uutGoodCRC.dStopTime);
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, startTime, duration);
                    // To pass, the averaged current magnitude must be at or below 0.5 A, the same
                    // limit assertion 8 uses.
                    bool status = Math.Abs(value) <= 0.5;

                    objAssertion_9.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_9.UpdateTestDesc(string.Format("{0} drawn current is {1}A (limit: {2}A) until {3} message.",
                        OriginType.TesterTx.DeclaredName(), Math.Round(value, 4), 0.5, MsgType.EPR_SS_RDY.DeclaredName()), -1, false);
                }
                else
                {
                    objAssertion_9.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_9.UpdateTestDesc(string.Format("{0} didn't sent the {1} message.",
                        OriginType.TesterRx.DeclaredName(), MsgType.EPR_SS_RDY.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 10
        /// </summary>
        /// <param name="uutGoodCRC"></param>
        private void Validate_Assertion_10(PDMessage uutGoodCRC)
        {
            try
            {
                if (uutGoodCRC != null)
                {
                    //Decreasing current should not exceed after tSnkNewPower
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, uutGoodCRC.dStopTime + PDSpecLimits.tSnkNewPower, PDSpecLimits.tSnkNewPower);
                    // Averages over one tSnkNewPower starting one tSnkNewPower after the GoodCRC,
                    // so the sink has that long to reduce its draw before the 0.5 A limit applies.
                    bool status = Math.Abs(value) <= 0.5;

                    objAssertion_10.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_10.UpdateTestDesc(string.Format("{0} drawn current after {1}ms is {2}A, within newly negotiated current limit.",
                        OriginType.TesterTx.DeclaredName(), PDSpecLimits.tSnkNewPower * 1000, Math.Round(Math.Abs(value), 4)), -1, false);
                }
                else
                {
                    objAssertion_10.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_10.UpdateTestDesc(string.Format("Could not find {0} GoodCRC message.", MsgType.Accept.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 11
        /// </summary>
        /// <param name="uutGoodCRC"></param>
        /// <param name="psRdyMsg"></param>
        /// <param name="dPreviousCurrentValue"></param>
        private void Validate_Assertion_11(PDMessage uutGoodCRC, PDMessage psRdyMsg, double dPreviousCurrentValue)
        {
            try
            {
                if (uutGoodCRC != null && psRdyMsg != null)
                {
                    // Averages from the GoodCRC to the end message over a span of at least 0.01
                    // and compares the magnitude with the previous contract's current. If
                    // CheckCurrentTransition found no current fields, that limit is 0.
                    double duration = Math.Max(0.01, psRdyMsg.dStartTime - uutGoodCRC.dStopTime);
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, uutGoodCRC.dStopTime, duration);
                    bool status = Math.Abs(value) <= dPreviousCurrentValue;

                    objAssertion_11.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_11.UpdateTestDesc(string.Format("{0} drawn current during transition is {1}A, not exceeding previously contracted current.",
                        OriginType.TesterTx.DeclaredName(), Math.Round(Math.Abs(value), 4)), -1, false);
                }
                else
                {
                    objAssertion_11.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_11.UpdateTestDesc(string.Format("Could not find {0} GoodCRC or {1} message.", MsgType.Accept.DeclaredName(), MsgType.EPR_SS_RDY.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate Assertion 12
        /// </summary>
        /// <param name="uutGoodCRC"></param>
        /// <param name="dPreviousCurrentValue"></param>
        private void Validate_Assertion_12(PDMessage uutGoodCRC, double dPreviousCurrentValue)
        {
            try
            {
                if (uutGoodCRC != null)
                {
                    // Samples a fixed 0.020 span starting tSrcTransReqMax_EPR_ms after the
                    // GoodCRC. Unlike assertions 9 to 11, a missing GoodCRC counts here as Fail.
                    double startTime = uutGoodCRC.dStopTime + PDSpecLimits.tSrcTransReqMax_EPR_ms / PDSpecLimits.Thousand;
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, startTime, 0.020);
                    bool status = Math.Abs(value) <= dPreviousCurrentValue;

                    objAssertion_12.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_12.UpdateTestDesc(string.Format("{0} drawn current is {1}A, not exceeding previously contracted current.",
                        OriginType.TesterTx.DeclaredName(), Math.Round(Math.Abs(value), 4)), -1, false);
                }
                else
                {
                    objAssertion_12.UpdateTestResult(TestResult.Fail);
                    objAssertion_12.UpdateTestDesc(string.Format("Could not find {0} GoodCRC message.", MsgType.Accept.DeclaredName()), -1, false);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Assertion_13(PDMessage uutGoodCRC, double dPresentCurrentValue)
        {
            try
            {
                if (uutGoodCRC != null)
                {
                    // Uses the same window as assertion 10, but the limit is the newly contracted
                    // current instead of 0.5 A; a missing GoodCRC is a Fail.
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, uutGoodCRC.dStopTime + PDSpecLimits.tSnkNewPower, PDSpecLimits.tSnkNewPower);
                    bool status = Math.Abs(value) <= dPresentCurrentValue;

                    objAssertion_13.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_13.UpdateTestDesc(string.Format("{0} drawn current after {1}ms is {2}A, within newly contracted current (INEW).",
                        OriginType.TesterTx.DeclaredName(), PDSpecLimits.tSnkNewPower * 1000, Math.Round(Math.Abs(value), 4)), -1, false);
                }
                else
                {
                    objAssertion_13.UpdateTestResult(TestResult.Fail);
                    objAssertion_13.UpdateTestDesc(string.Format("Could not find {0} GoodCRC message.", MsgType.Accept.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Assertion_14(PDMessage psRdyMsg, double dPresentCurrentValue)
        {
            try
            {
                if (psRdyMsg != null)
                {
                    // Averages from the end of the end message over tCtsInfinite and compares the
                    // magnitude with the new contract's current. A missing end message is marked
                    // Incomplete, and the note cites the Accept's index.
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.CCChannel, psRdyMsg.dStopTime, PDSpecLimits.tCtsInfinite);
                    bool status = Math.Abs(value) <= dPresentCurrentValue;

                    objAssertion_14.UpdateTestResult(status ? TestResult.Pass : TestResult.Fail);
                    objAssertion_14.UpdateTestDesc(string.Format("{0} steady state drawn current after {1} is {2}A, within contracted PDO specification.",
                        OriginType.TesterTx.DeclaredName(), psRdyMsg.msgType.DeclaredName(), Math.Round(Math.Abs(value), 4)), -1, false);
                }
                else
                {
                    objAssertion_14.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_14.UpdateTestDesc(string.Format("{0} failed to send {1} message at protocol index {2}.",
                        OriginType.TesterRx.DeclaredName(), MsgType.EPR_SS_RDY.DeclaredName(), acceptResponseMsg.ActualGlobalIndex), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to Validate Assertion 15
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        private bool Validate_Assertion_15(CurrentIterationDetails objCurrentDetails)
        {
            bool status = false;
            try
            {
                // Check id 15 locates the reduced capability offer. The local variable hides the
                // eprSourceCapAMS field, which keeps the value assertion 4 gave it.
                int iBasechkId = 15;
                AtomicMessageSequence eprSourceCapAMS = m_ObjPD2Helper.FindAMSForCheckID(objAssertion_15, iBasechkId, objCurrentDetails, out _, out _, AMSName.EPR_SRC_CAP_Explicit);
                if (eprSourceCapAMS != null)
                {
                    ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true, 0, SOP_TYPE.SOP, 0);
                    status = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, 0, objAssertion_15, objeprSourceCapChunkRequest, out PDMessage eprSourceCapChunk, false);
                    if (status)
                    {
                        if (eprSourceCapChunk != null && eprSourceCapChunk.msgType == MsgType.EPR_Source_Capabilities && eprSourceCapChunk.IsTesterMsg)
                        {
                            //To compare with new Req object position
                            PDMessage prevEprReqMsg = nextEprReqMsg;

                            // The earlier request was saved to prevEprReqMsg just above, before
                            // the out parameter below overwrites the shared nextEprReqMsg, which
                            // assertion 16 then compares against.
                            objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Request, false, 0, SOP_TYPE.SOP, 0);
                            status = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, 1, objAssertion_15, objeprSourceCapChunkRequest, out nextEprReqMsg, false);
                            if (status)
                            {
                                if (nextEprReqMsg != null && nextEprReqMsg.msgType == MsgType.EPR_Request && !nextEprReqMsg.IsTesterMsg)
                                {
                                    PDOElement eprReqMsgPos = nextEprReqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
                                    // A missing ObjectPosition counts as 1. Positions up to 7 pass
                                    // as SPR-only, and any higher position fails. In that failing
                                    // case status still holds true from the element check, so the
                                    // caller goes on to assertion 16.
                                    int obtEprReqMsgPos = eprReqMsgPos != null ? (int)eprReqMsgPos.DecValue : 1;

                                    if (obtEprReqMsgPos <= 7)
                                    {
                                        objAssertion_15.UpdateTestResult(TestResult.Pass);
                                        // Compares the FixedVoltage of PdoList[1] in the earlier
                                        // and the new request, using -1 for a missing field. Equal
                                        // values return false and skip assertion 16. Different
                                        // values rerun assertion 5 on this AMS, which rewrites
                                        // objAssertion_5 and can follow the Wait and Accept chain
                                        // again.
                                        PDOElement req2 = prevEprReqMsg.PdoList[1].GetPDOElement(PDOEnum.FixedVoltage);
                                        double preReq2 = req2 != null ? (int)req2.DecValue : -1;
                                        PDOElement sreq2 = nextEprReqMsg.PdoList[1].GetPDOElement(PDOEnum.FixedVoltage);
                                        double sreq2val = sreq2 != null ? (int)sreq2.DecValue : -1;
                                        if (sreq2val == preReq2)
                                        {
                                            status = false;
                                        }
                                        else
                                        {
                                            status = true;
                                            Validate_Assertion_5(objCurrentDetails, eprSourceCapAMS);
                                        }

                                        objAssertion_15.MapPacketDetails(nextEprReqMsg);
                                    }
                                    else
                                    {
                                        objAssertion_15.UpdateTestResult(TestResult.Fail);
                                        objAssertion_15.UpdateTestDesc(string.Format("{0} requested PDO object position {1} which is not an SPR-only PDO.",
                                           OriginType.TesterTx.DeclaredName(), obtEprReqMsgPos), -1, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            objAssertion_15.UpdateTestResult(TestResult.Incomplete);
                            objAssertion_15.UpdateTestDesc(string.Format("{0} failed to send reduced {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
                        }
                    }
                }
                else
                {
                    objAssertion_15.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_15.UpdateTestDesc(string.Format("{0} failed to send reduced {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // The value of status at this point decides whether ValidateFWImplementation runs
            // assertion 16.
            return status;
        }

        /// <summary>
        /// Function to validate assertion 16
        /// </summary>
        /// <param name="objCurrentDetails"></param>
        private void Validate_Assertion_16(CurrentIterationDetails objCurrentDetails)
        {
            try
            {
                int iBasechkId = 16;
                // Check id 16 locates the re-offered capability AMS. Its element 0 must be the
                // tester's offer and element 1 the sink's request.
                AtomicMessageSequence eprSourceCapAMS = m_ObjPD2Helper.FindAMSForCheckID(objAssertion_16, iBasechkId, objCurrentDetails, out _, out _, AMSName.EPR_SRC_CAP_Explicit);
                if (eprSourceCapAMS == null)
                {
                    objAssertion_16.UpdateTestResult(TestResult.Incomplete);
                    objAssertion_16.UpdateTestDesc(string.Format("{0} failed to send reduced {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
                }
                else
                {
                    ValidateMsgSeq objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Source_Capabilities, true, 0, SOP_TYPE.SOP, 0);
                    bool status = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, 0, objAssertion_16, objeprSourceCapChunkRequest, out PDMessage eprSourceCapChunk, false);
                    if (status)
                    {
                        if (eprSourceCapChunk != null && eprSourceCapChunk.msgType == MsgType.EPR_Source_Capabilities && eprSourceCapChunk.IsTesterMsg)
                        {
                            objeprSourceCapChunkRequest = new ValidateMsgSeq(MsgType.EPR_Request, false, 0, SOP_TYPE.SOP, 0);
                            status = m_ObjPD2Helper.IsAMSElementPresentCheck(eprSourceCapAMS, 1, objAssertion_16, objeprSourceCapChunkRequest, out PDMessage uutEprReqMsg, false);
                            if (status)
                            {
                                if (uutEprReqMsg != null && uutEprReqMsg.msgType == MsgType.EPR_Request && !uutEprReqMsg.IsTesterMsg)
                                {
                                    objAssertion_16.UpdateTestResult(TestResult.Pass);
                                    objAssertion_16.UpdateTestDesc(string.Format("{0} responded with {1} at protocol index {2}.",
                                        OriginType.TesterTx.DeclaredName(), uutEprReqMsg.msgType.DeclaredName(), uutEprReqMsg.ActualGlobalIndex), -1, false);
                                    objAssertion_16.MapPacketDetails(uutEprReqMsg);

                                    // The comparison is against the request stored by assertion
                                    // 15, not the one before it. As in assertion 15, a changed
                                    // FixedVoltage in PdoList[1] reruns assertion 5 on this AMS,
                                    // and the final status is not returned to the caller.
                                    PDOElement req2 = nextEprReqMsg.PdoList[1].GetPDOElement(PDOEnum.FixedVoltage);
                                    double preReq2 = req2 != null ? (int)req2.DecValue : -1;
                                    PDOElement sreq2 = uutEprReqMsg.PdoList[1].GetPDOElement(PDOEnum.FixedVoltage);
                                    double sreq2val = sreq2 != null ? (int)sreq2.DecValue : -1;
                                    if (sreq2val == preReq2)
                                    {
                                        status = false;
                                    }
                                    else
                                    {
                                        status = true;
                                        Validate_Assertion_5(objCurrentDetails, eprSourceCapAMS);
                                    }
                                }
                                else
                                {
                                    objAssertion_16.UpdateTestResult(TestResult.Fail);
                                    objAssertion_16.UpdateTestDesc(string.Format("{0} failed to respond with {1} message.", OriginType.TesterTx.DeclaredName(), MsgType.EPR_Request.DeclaredName()), -1, false);
                                }
                            }
                        }
                        else
                        {
                            objAssertion_16.UpdateTestResult(TestResult.Incomplete);
                            objAssertion_16.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.TesterRx.DeclaredName(), MsgType.EPR_Source_Capabilities.DeclaredName()), -1, false);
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
        /// To get chunk response from the eprSourceCapPdMsg
        /// </summary>
        /// <param name="eprSourCapAms"></param>
        /// <returns></returns>
        private PDMessage GetChunkResponse(AtomicMessageSequence eprSourCapAms, CurrentIterationDetails objCurrentIterationData)
        {
            try
            {
                // Only the first expected element of the AMS is used. With more than one chunk
                // recorded, the message at the last chunk's ObtPDMsgIndex is returned; otherwise
                // it is the message at the element's ObtainedPDMsgIndex. Any exception, such as a
                // null AMS or an index outside msgList, is logged and the method returns null.
                AMSElement amsElement = eprSourCapAms.ExpAMS.AmsElement[0];
                //Collection of chunk, so for response length is 2
                //At the end of the list, the response is already added, so you need not increment the index while collecting response
                int obtChunkResponseIndex = amsElement.ChunkDetails.Count > 1 ? amsElement.ChunkDetails.Last().ObtPDMsgIndex : amsElement.ObtainedPDMsgIndex;
                return objCurrentIterationData.msgList[obtChunkResponseIndex];
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return null;
            }
        }

        /// <summary>
        /// Function to check is new PDO requested
        /// </summary>
        /// <param name="eprReqMsg"></param>
        /// <param name="objCurrentDetails"></param>
        /// <param name="prevEprReqMsg"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="currentReqObjPos"></param>
        /// <returns></returns>
        public bool CheckIsNewPDORequested(PDMessage eprReqMsg, CurrentIterationDetails objCurrentDetails, ref PDMessage prevEprReqMsg, ref double prevReqObjPos, ref double currentReqObjPos)
        {
            // Starts as true, so a missing earlier request or an exception is treated as a request
            // for a new PDO.
            bool blIsNewPDORequested = true;
            try
            {
                //Get previouly received EPR Request
                prevEprReqMsg = null;
                // Walks msgList backwards from just before the request, using ActualGlobalIndex as
                // the list position. It stops at the first EPR_SRC_CAP_First message, so only
                // requests answering the same offer are considered, and takes the first request
                // from the same side as the previous one.
                for (int index = eprReqMsg.ActualGlobalIndex - 1; index >= 0; index--)
                {
                    PDMessage msg = objCurrentDetails.msgList[index];
                    if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_SRC_CAP_First)
                    {
                        break;
                    }
                    if (msg.msgType == MsgType.EPR_Request && msg.IsTesterMsg == eprReqMsg.IsTesterMsg)
                    {
                        prevEprReqMsg = msg;
                        break;
                    }
                }

                if (prevEprReqMsg == null)
                {
                    return true;
                }

                PDOElement preReq = prevEprReqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
                PDOElement curReq = eprReqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);

                // The two object positions are handed back through the ref parameters. For
                // example, positions 2 and 4 return true, while 3 and 3 return false.
                prevReqObjPos = preReq.DecValue;
                currentReqObjPos = curReq.DecValue;

                blIsNewPDORequested = prevReqObjPos != currentReqObjPos;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return blIsNewPDORequested;
        }

        /// <summary>
        /// Function to Check for changes in Voltage
        /// </summary>
        /// <param name="EprSrcCapPdMsg"></param>
        /// <param name="currentIterationDetails"></param>
        /// <param name="prevReqMsg"></param>
        /// <param name="currentReqObjPos"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="currentReqVoltage"></param>
        /// <returns></returns>
        public bool CheckChangesInVoltage(PDMessage EprSrcCapPdMsg, CurrentIterationDetails currentIterationDetails, PDMessage prevReqMsg, double currentReqObjPos, double prevReqObjPos, ref double currentReqVoltage)
        {
            bool blIschangedInVoltage = false;
            // currentReqVoltage is zeroed first and set only when both PDOs have a FixedVoltage,
            // so callers see 0 in every other case.
            currentReqVoltage = 0;
            try
            {
                //Get the previous Req voltage
                PDOElement prevReqVolt = null;
                PDOElement curReqVolt = null;

                // The object positions are cast to int and used as PdoList indexes. A negative or
                // too-large position throws, which the catch logs, and the result stays false.
                UsbPDHelper.TryGetHeaderMsgElement(EprSrcCapPdMsg.PdoList[(int)prevReqObjPos], PDOEnum.FixedVoltage, out prevReqVolt);
                UsbPDHelper.TryGetHeaderMsgElement(EprSrcCapPdMsg.PdoList[(int)currentReqObjPos], PDOEnum.FixedVoltage, out curReqVolt);


                if (prevReqVolt != null && curReqVolt != null)
                {
                    currentReqVoltage = curReqVolt.DecValue;
                    // Only a strict increase counts: 28 to 36 gives true, while 48 to 28 and 36 to
                    // 36 give false.
                    if (curReqVolt.DecValue > prevReqVolt.DecValue)
                    {
                        //Increase in Voltage
                        blIschangedInVoltage = true;
                    }
                    else
                    {
                        //Decrease (or) identical 
                        blIschangedInVoltage = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            return blIschangedInVoltage;
        }

        /// <summary>
        /// Function to Get EPR Voltage transition Condition
        /// </summary>
        /// <param name="eprSourceCapChunkResponse"></param>
        /// <param name="currentReqObjPos"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="isFixedSupplyTransition"></param>
        private bool GetEprVoltageTransitionCondition(PDMessage eprSourceCapChunkResponse, double currentReqObjPos, double prevReqObjPos, ref bool isFixedSupplyTransition)
        {
            bool status = false;
            try
            {
                // Reads the Supply field of both PDOs. isFixedSupplyTransition is set true for a
                // fixed current PDO and false for an APDO whose SPR_PPS_PDO field is 1, and is
                // left as passed in for any other case, including a missing previous Supply field.
                PDOElement curPDOsupplyType = eprSourceCapChunkResponse.PdoList[(int)currentReqObjPos].GetPDOElement(PDOEnum.Supply);
                PDOElement prevPDOsupplyType = eprSourceCapChunkResponse.PdoList[(int)prevReqObjPos].GetPDOElement(PDOEnum.Supply);

                if (curPDOsupplyType != null && prevPDOsupplyType != null)
                {
                    if (curPDOsupplyType.ParamValue == 0)//Fixed supply
                    {
                        isFixedSupplyTransition = true;
                    }

                    if (curPDOsupplyType.ParamValue == 3)//APDO
                    {
                        PDOElement curPDOsupplyCategory = eprSourceCapChunkResponse.PdoList[(int)currentReqObjPos].GetPDOElement(PDOEnum.SPR_PPS_PDO);

                        if (curPDOsupplyCategory != null && curPDOsupplyCategory.ParamValue == 1)
                        {
                            isFixedSupplyTransition = false;
                        }
                    }
                }

                // VBUS average 50ms after the Accept message
                double med = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelFlags.VBUSChannel, acceptResponseMsg.dStopTime + 0.050, 0.0015, out double max, out double min, true);

                // The return value depends only on VBUS: the average over 0.0015 starting 0.050
                // after the Accept ends must exceed vAvsSmallStep_Max to give true, and an equal
                // or lower value gives false. If an exception occurs before this point, false is
                // returned.
                if (med > PDSpecLimits.vAvsSmallStep_Max)
                {
                    // "AVS small step" as it has highest headroom than VNEW
                    status = true;
                }
                else if (med <= PDSpecLimits.vAvsSmallStep_Max)
                {
                    status = false;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Function to Check for Current transition
        /// </summary>
        /// <param name="eprSourceCapChunkResponse"></param>
        /// <param name="isFixedSupplyTransition"></param>
        /// <param name="currentReqObjPos"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="dPreviousCurrentValue"></param>
        /// <param name="dNewlyContractedCurrentValue"></param>
        /// <returns></returns>
        private bool CheckCurrentTransition(PDMessage eprSourceCapChunkResponse, bool isFixedSupplyTransition, double currentReqObjPos, double prevReqObjPos, ref double dPreviousCurrentValue, ref double dNewlyContractedCurrentValue)
        {
            bool blIsCurrentTransitionCheckCriteriaMet = false;
            try
            {
                PDOElement newCurrentVal = null;
                PDOElement preCurrentVal = null;


                // Fixed-supply transitions read MaxCurrent from both PDOs; every other case reads
                // MaxCurrent15.
                if (isFixedSupplyTransition)
                {
                    newCurrentVal = eprSourceCapChunkResponse.PdoList[(int)currentReqObjPos].GetPDOElement(PDOEnum.MaxCurrent);
                    preCurrentVal = eprSourceCapChunkResponse.PdoList[(int)prevReqObjPos].GetPDOElement(PDOEnum.MaxCurrent);
                }
                else
                {
                    newCurrentVal = eprSourceCapChunkResponse.PdoList[(int)currentReqObjPos].GetPDOElement(PDOEnum.MaxCurrent15);
                    preCurrentVal = eprSourceCapChunkResponse.PdoList[(int)prevReqObjPos].GetPDOElement(PDOEnum.MaxCurrent15);
                }

                if (newCurrentVal != null && preCurrentVal != null)
                {
                    // Both outputs are written only when both fields exist; otherwise they keep
                    // the caller's values, which are 0 when called from Validate_Assertion_8.
                    // Example: 3 A down to 2 A returns true, while 3 A to 3 A or 2 A to 3 A
                    // returns false.
                    dNewlyContractedCurrentValue = newCurrentVal.DecValue;
                    dPreviousCurrentValue = preCurrentVal.DecValue;

                    //prev_Current 3A (PDO_1) to 2A (PDO_2) in fixed supply 
                    //Condition 1
                    if (dNewlyContractedCurrentValue < dPreviousCurrentValue)
                    {
                        blIsCurrentTransitionCheckCriteriaMet = true;
                    }
                    //Condition 2
                    //prev_Current 3A (PDO_1) to 2A (PDO_2)/3A (PDO_2) in PPS
                    //prev_Current 3A (PDO_1) to 2A (PDO_2)/3A (PDO_2) in fixed supply
                    //current does not exceed the previously negotiated amount.
                    else if (dNewlyContractedCurrentValue == dPreviousCurrentValue || dNewlyContractedCurrentValue > dPreviousCurrentValue)
                    {
                        blIsCurrentTransitionCheckCriteriaMet = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            return blIsCurrentTransitionCheckCriteriaMet;
        }
        #endregion


    }
}
