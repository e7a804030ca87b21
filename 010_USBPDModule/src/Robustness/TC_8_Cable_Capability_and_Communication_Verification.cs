/*
 * Checks a C2Cable device under test against captured port A traffic over SOP′, once for each
 * supported PD mode, using atomic message sequences (AMS) found in that mode's message window.
 * Validate builds the shared iteration details, which hold the message list and the AMS and
 * message start/stop indices. It checks Discover Identity first, then Discover SVIDs only if that
 * was acknowledged, then per-SVID Discover Modes, Enter Mode and Exit Mode plus the Attention
 * no-response rule only if SVIDs was acknowledged. The Discover SVIDs ACK, passed back through an
 * out parameter, supplies the SVIDs that the later checks match against.
 */
using AppFrameWork;
using System;
using System.Linq;
using System.Reflection;
using SelvaDex;
using TestCaseHelper;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Robustness test case whose checks run only for a C2Cable device under test; for any other
    /// type, PreConfigure marks it NotApplicable.
    /// </summary>
    public class TC_8_Cable_Capability_and_Communication_Verification : RobustnessTestcase
    {
        /// <summary>
        /// Adds no state of its own; the case details, configuration helper and validation helper
        /// all go to the base class, which exposes them as ObjTstrUtil and ObjValHelp.
        /// </summary>
        public TC_8_Cable_Capability_and_Communication_Verification(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objTestCaseDetails, tstrUtil, valHelper)
        {
        }

        /// <summary>
        /// Returns true only when the device under test is a C2Cable and the base pre-configuration
        /// succeeds; any exception is logged and false is returned.
        /// </summary>
        public override bool PreConfigure()
        {
            bool isPreConfigured = false;
            try
            {
                // The type gate sits here so that other device types skip base pre-configuration
                // and are reported instead of run.
                if (ModuleHelper.DUTType == USBPDDeviceType.C2Cable)
                {
                    isPreConfigured = base.PreConfigure();
                }
                else
                {
                    // Returns false in this branch too, with the result set to NotApplicable and a
                    // description naming the actual device type.
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isPreConfigured;
        }


        /// <summary>
        /// Pure pass-through to the base configuration; an exception is logged and turns into false
        /// instead of propagating.
        /// </summary>
        public override bool Configure()
        {
            bool isConfigured = false;
            try
            {
                isConfigured = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isConfigured;
        }

        // This method will validates the test case result.
        public override PDTestResult Validate()
        {
            // The base result is discarded; only the result built below is returned.
            base.Validate();
            // Parent result that collects all six assertions from every PD mode iteration.
            PDTestResult valTestCaseResult = new PDTestResult("Cable Capability and Communication test");
            try
            {
                // One loop pass per entry in this dictionary; an empty dictionary leaves the
                // parent result with no assertions.
                var supportPdModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // The try/catch wraps the whole loop, so an exception in one mode stops the
                // remaining modes, while results already added stay in the parent.
                for (int index = 0; index < supportPdModeIndex.Count(); index++)
                {
                    //Assertions
                    PDTestResult valAssertion4 = new PDTestResult("Cable Discover Identity Response Verification over SOP′", "TC_8#1");
                    // Fresh assertion objects are made on each pass, so every PD mode adds its own
                    // six results to the parent.
                    PDTestResult valAssertion5 = new PDTestResult("Cable Discover SVIDs Response Verification over SOP′", "TC_8#2");
                    PDTestResult valAssertion6 = new PDTestResult("Cable Discover Modes Response Verification over SOP′", "TC_8#3");
                    PDTestResult valAssertion7 = new PDTestResult("Cable Enter Mode Response Verification over SOP′", "TC_8#4");
                    PDTestResult valAssertion8 = new PDTestResult("Cable Exit Mode Response Verification over SOP′", "TC_8#5");
                    PDTestResult valAssertion9 = new PDTestResult("Cable Attention Command No-Response Verification over SOP′", "TC_8#6");

                    //Current iteration details                
                    var amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    // Both the AMS list and the total message list come from the port A streamer;
                    // the indices computed next are positions in these lists.
                    var totalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stPackIndex = -1, spPackIndex = -1;
                    // Narrows the AMS list to the start and stop indices belonging to the mode at
                    // this loop index.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(index, out stPackIndex, out spPackIndex, amsList);

                    int stMsgIndex, spMsgIndex;
                    // Same narrowing for raw messages; the iteration details need both windows so
                    // that AMS lookups and message indexing agree.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out stMsgIndex, out spMsgIndex, totalmsgList);

                    // This object is shared by every validation below; ValidateDiscModeAMS changes
                    // its iStAmsList, so the later lookups it makes start from the moved position.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalmsgList, stMsgIndex, spMsgIndex, amsList, stPackIndex, spPackIndex);

                    //Assertion 4, Assertion 5 and Assertion 6 validations
                    //Cable Discover ID Response Verification.
                    //Cable Discover SVID Response Verification.
                    //Cable Discover Modes Response Verification.
                    int occurance = 1;
                    int amsStIndex = 0, amsSpIndex = 0; ;
                    // Finds the first (occurrence 1) AMS matched as Testers_Rep_PDIden; it is used
                    // for the Discover Identity check and is passed again into the SVIDs step.
                    var pdModeAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestCaseResult, occurance, objCurrentIterationDetail, out amsStIndex, out amsSpIndex, AMSName.Testers_Rep_PDIden);
                    PDMessage svidRespPdMsg;
                    // Returns true only on a VDM ACK; the ACK message comes back through the out
                    // parameter.
                    var isSvidAMSProper = Validate_VDM_Sequence(valAssertion4, objCurrentIterationDetail, AMSName.Discover_ID, VDM_CMD.DISCOVER_IDENTITY, pdModeAMS, out svidRespPdMsg);
                    if (isSvidAMSProper)
                    {
                        PDMessage modesRespPdMsg;
                        // pdModeAMS is passed again here; for DISCOVER_SVID the method keeps it
                        // only to read the identity reply on a NAK and looks up its own
                        // Discover_SVIDs AMS.
                        isSvidAMSProper = Validate_VDM_Sequence(valAssertion5, objCurrentIterationDetail, AMSName.Discover_SVIDs, VDM_CMD.DISCOVER_SVID, pdModeAMS, out modesRespPdMsg);
                        if (isSvidAMSProper)
                        {
                            // Receives the Discover SVIDs ACK, whose second PDO holds the SVIDs to
                            // match, and fills the Discover Modes, Enter Mode and Exit Mode
                            // results.
                            ValidateDiscModeAMS(valAssertion6, valAssertion7, valAssertion8, modesRespPdMsg, objCurrentIterationDetail);

                            //Cable Attention Command No-Response Verification.
                            ValidateAttentionAMS(valAssertion9, objCurrentIterationDetail);
                        }

                    }

                    //This is to add results of validations        
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion4);
                    // All six results are added unconditionally, so assertions skipped because an
                    // earlier step failed are still reported in whatever state their constructor
                    // left them.
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion5);
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion6);
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion7);
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion8);
                    ObjValHelp.AddTestResult(valTestCaseResult, valAssertion9);
                }

            }
            catch (Exception ex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            // Returns the parent result even after an exception, holding whatever assertions were
            // added before it.
            return valTestCaseResult;
        }

        /// <summary>
        /// Checks one request/response VDM exchange inside an AMS and sets the assertion result;
        /// returns true and sets respMsg only when the reply is a Vendor_Defined ACK. Element 0 of
        /// the AMS must hold the expected vdmCmd, and element 1 is read as the reply.
        /// </summary>
        public bool Validate_VDM_Sequence(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail, AMSName amsName, VDM_CMD vdmCmd, AtomicMessageSequence vdmAMS, out PDMessage respMsg)
        {
            respMsg = null;
            bool ret = false;
            try
            {
                AtomicMessageSequence retCmdAMS = null;
                // Only for Discover SVIDs is the passed-in AMS swapped: it is kept in retCmdAMS
                // for the NAK case, and the first Discover_SVIDs AMS over SOP′ inside the
                // iteration's AMS window is used instead.
                if (vdmCmd == VDM_CMD.DISCOVER_SVID)
                {
                    retCmdAMS = vdmAMS;
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, SOP_TYPE.SOP_P, false);
                    vdmAMS = ObjValHelp.GetDesiredAMS(param, true, 0);
                }
                // A missing AMS, or one whose name differs from amsName, ends as NotDetected; with
                // the Discover Identity call this means the AMS found by FindAMSForCheckID must be
                // named Discover_ID.
                if (vdmAMS != null && vdmAMS.m_AMSName == amsName)
                {
                    // An AMS with no elements gives index -1, so the message fetched below is the
                    // request, or nothing when no element exists.
                    int msgILindex = vdmAMS.ExpAMS.AmsElement.Count > 0 ? vdmAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex : -1;
                    var cmdPdMsg = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgILindex);
                    // The request must exist and carry the same VDM command; otherwise the result
                    // is NotDetected, reported as the request never being sent.
                    if (cmdPdMsg != null && cmdPdMsg.vdmCmd == vdmCmd)
                    {
                        // Only an AMS with at least two elements has a reply slot; a
                        // single-element AMS fails as no response.
                        if (vdmAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            //Handling corrupt no response by DUT 
                            msgILindex = vdmAMS.ExpAMS.AmsElement.Count > 1 ? vdmAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                            // Element 1's obtained message is the reply; a null message falls to
                            // the "failed to respond" failure further down.
                            var pdMsg = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgILindex);
                            if (pdMsg != null)
                            {
                                // Only a Vendor_Defined ACK passes and returns true; a
                                // Vendor_Defined NAK is handled next, and any other reply type
                                // leaves the result unchanged and returns false.
                                if ((pdMsg.msgType == MsgType.Vendor_Defined) && (pdMsg.vdmCmdType == VDM_CMD_Type.ACK))
                                {
                                    respMsg = pdMsg;
                                    valTestResult.UpdateTestResult(TestResult.Pass);
                                    valTestResult.UpdateTestDesc(string.Format("{0} responded {1} {2} {3} PD Message.{4}{5}", OriginType.TESTER.DeclaredName(), pdMsg.msgType.DeclaredName(), pdMsg.vdmCmd.DeclaredName(), pdMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, pdMsg.ActualGlobalIndex));
                                    valTestResult.MapPacketDetails(pdMsg);
                                    ret = true;
                                }
                                else if ((pdMsg.msgType == MsgType.Vendor_Defined) && (pdMsg.vdmCmdType == VDM_CMD_Type.NAK))
                                {
                                    // A NAK to Discover SVIDs is judged from the earlier identity
                                    // reply, and a NAK to any other command fails. Either way true
                                    // is never returned, so Validate stops its chain here.
                                    if (cmdPdMsg.vdmCmd == VDM_CMD.DISCOVER_SVID)
                                    {
                                        // The identity reply is read only when the retained AMS is
                                        // Discover_ID; with any other retained AMS the result is
                                        // left unchanged.
                                        if (retCmdAMS.m_AMSName == AMSName.Discover_ID)
                                        {
                                            // Element 1 of the retained identity AMS indexes the
                                            // iteration's message list directly; an index outside
                                            // the list throws and is caught below.
                                            var pd = objCurrentIterationDetail.msgList[retCmdAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                                            // A null reply message defaults the flag to Disabled,
                                            // which leads to Fail; otherwise the attention_obj_cmd
                                            // field of the first PDO is cast to Status.
                                            var dateRole = (Status)(pd != null ? (int)pd.PdoList[0].GetPDOElement(PDOEnum.attention_obj_cmd, "").ParamValue : (int)Status.Disabled);
                                            // An Enabled flag turns the NAK into a Pass.
                                            if (dateRole == Status.Enabled)
                                            {
                                                valTestResult.UpdateTestResult(TestResult.Pass);
                                                valTestResult.UpdateTestDesc(string.Format("{0} responded {1} {2} {3} PD Message and {4} field is set to {5}.{6}{7}.", OriginType.TESTER.DeclaredName(), pdMsg.msgType.DeclaredName(), pdMsg.vdmCmd.DeclaredName(), pdMsg.vdmCmdType.DeclaredName(), PDOEnum.attention_obj_cmd.DeclaredName(), dateRole.DeclaredName(), UsbPDHelper.PacketDesc, pdMsg.ActualGlobalIndex));
                                                valTestResult.MapPacketDetails(pdMsg);
                                            }
                                            else
                                            {
                                                // Any flag value other than Enabled makes the NAK a
                                                // Fail, and the description carries that value.
                                                valTestResult.UpdateTestResult(TestResult.Fail);
                                                valTestResult.UpdateTestDesc(string.Format("[{0}]{1} responded {2} {3} {4} PD Message and {5} field is set to {6}.{7}{8}.", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), pdMsg.msgType.DeclaredName(), pdMsg.vdmCmd.DeclaredName(), pdMsg.vdmCmdType.DeclaredName(), PDOEnum.attention_obj_cmd.DeclaredName(), dateRole.DeclaredName(), UsbPDHelper.PacketDesc, pdMsg.ActualGlobalIndex));
                                                valTestResult.MapPacketDetails(pdMsg);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // NAK to any command other than Discover SVIDs.
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                        valTestResult.UpdateTestDesc(string.Format("{0} responded {1} {2} {3} PD Message.{4}{5}", OriginType.TESTER.DeclaredName(), pdMsg.msgType.DeclaredName(), pdMsg.vdmCmd.DeclaredName(), pdMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, pdMsg.ActualGlobalIndex));
                                        valTestResult.MapPacketDetails(pdMsg);
                                    }
                                }

                            }
                            else
                            {
                                // The reply slot existed but no message was obtained there, so the
                                // request message is mapped as the failure point.
                                valTestResult.UpdateTestResult(TestResult.Fail);
                                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond for {2} PD Message at packet index {3}", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), vdmCmd.DeclaredName(), cmdPdMsg.ActualGlobalIndex));
                                valTestResult.MapPacketDetails(cmdPdMsg);
                            }
                        }
                        else
                        {
                            // The AMS has only the request element, so there is no reply to
                            // inspect.
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond for {2} PD Message at packet index {3}", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), vdmCmd.DeclaredName(), cmdPdMsg.ActualGlobalIndex));
                            valTestResult.MapPacketDetails(cmdPdMsg);
                        }
                    }
                    else
                    {
                        // The request message is missing or carries a different VDM command.
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} PD Message", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), amsName.DeclaredName()));
                        valTestResult.UpdateTestResult(TestResult.NotDetected);
                    }
                }
                else
                {
                    // No AMS was found, or its name differs from amsName.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} PD Message", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), amsName.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.NotDetected);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // False in every path except the ACK pass, including a caught exception.
            return ret;
        }

        /// <summary>
        /// For each nonzero SVID in the Discover SVIDs reply, checks the matching Discover Modes
        /// exchange and then the Enter Mode and Exit Mode exchanges, writing into the three results
        /// passed in.
        /// </summary>
        public void ValidateDiscModeAMS(PDTestResult valAssertion4, PDTestResult valAssertion5, PDTestResult valAssertion6, PDMessage svidRespPdMsg, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // Counts Discover Modes AMS found with elements so far; the nth such SVID is
                // matched with the nth Discover Modes AMS and uses the same occurrence for Enter
                // and Exit Mode.
                int occurance = 0;
                //Cable Enter Mode Response Verification.
                //Cable Exit Mode Response Verification.
                for (int vdoSvidIndex = (int)PDOEnum.SVID_VDO1; vdoSvidIndex <= (int)PDOEnum.SVID_VDO12; vdoSvidIndex++)
                {
                    PDOElement dpSvidElement;
                    // Reads SVID_VDO1..SVID_VDO12 from the reply's second PDO; a slot is used only
                    // if it exists, its PdoType equals the enum value being looped, and its value
                    // is nonzero, so unused zero SVID slots are skipped.
                    if ((UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[1], (PDOEnum)vdoSvidIndex, out dpSvidElement))
                     && (dpSvidElement != null) && ((int)dpSvidElement.PdoType == vdoSvidIndex) && (dpSvidElement.DecValue != 0))
                    {
                        //Finding the Tester's Initiated Discover Modes request to the DUT for Nth DP SVID as value.
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Modes, SOP_TYPE.SOP_P, false);
                        // The occurrence picks which Discover_Modes AMS over SOP′ in the current
                        // window is used; when none is found the SVID updates no result and the
                        // count does not advance.
                        var discModesAMS = ObjValHelp.GetDesiredAMS(param, true, occurance);
                        if (discModesAMS != null && discModesAMS.ExpAMS.AmsElement.Count > 0)
                        {
                            var pdMsg = discModesAMS.ExpAMS.AmsElement.Count > 0 ? objCurrentIterationDetail.msgList[discModesAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex] : null;
                            if (pdMsg != null)
                            {
                                // The SVID in the Discover Modes request's first PDO must equal
                                // the SVID taken from the reply; for example, reply SVID 0xFF01
                                // matches only a request carrying 0xFF01.
                                var disDpSvidValue = pdMsg.PdoList[0].GetPDOElement(PDOEnum.vdm_svid, "").DecValue;
                                // A match first sets Pass, which a missing ACK then changes to
                                // Fail; a mismatch sets NotDetected.
                                if (disDpSvidValue == dpSvidElement.DecValue)
                                {
                                    valAssertion4.UpdateTestResult(TestResult.Pass);
                                    // The response sits in element 1; with no second element the
                                    // result becomes NotDetected.
                                    if (discModesAMS.ExpAMS.AmsElement.Count > 1)
                                    {
                                        var respPdMsg = objCurrentIterationDetail.msgList[discModesAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                                        // Only an ACK counts; a NAK, BUSY or any other type, or a
                                        // null message, gives Fail.
                                        if ((respPdMsg != null) && (respPdMsg.vdmCmdType == VDM_CMD_Type.ACK))
                                        {
                                            valAssertion4.UpdateTestResult(TestResult.Pass);
                                            valAssertion4.UpdateTestDesc(string.Format("[{0}] {1} sent {2} {3} {4} for Tester's {5} Message at packet index {6}", TestResult.Pass.DeclaredName(), OriginType.TESTER.DeclaredName(), respPdMsg.msgType.DeclaredName(), respPdMsg.vdmCmd.DeclaredName(), respPdMsg.vdmCmdType.DeclaredName(), AMSName.Discover_Modes.DeclaredName(), respPdMsg.ActualGlobalIndex));
                                            valAssertion4.MapPacketDetails(respPdMsg);
                                            // Moves the start of the AMS search window to this
                                            // acknowledged Discover Modes AMS, so the Enter/Exit
                                            // Mode lookups below and the next SVID's Discover
                                            // Modes lookup start from here.
                                            objCurrentIterationDetail.iStAmsList = discModesAMS.AmsIndex;////Re-initializing to iStAmsList, for next execution, so that next execution will be benefitted with this re-assignment
                                        }
                                        else
                                        {
                                            // The failure description points at the request's
                                            // packet index, since no usable reply exists.
                                            valAssertion4.UpdateTestResult(TestResult.Fail);
                                            valAssertion4.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} for Tester's {3} message at packet index {4}", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName(), AMSName.Discover_Modes.DeclaredName(), pdMsg.ActualGlobalIndex));
                                            valAssertion4.MapPacketDetails(pdMsg);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the request matched the SVID but the AMS
                                        // holds no response element.
                                        valAssertion4.UpdateTestResult(TestResult.NotDetected);
                                        valAssertion4.UpdateTestDesc(string.Format("[{0}] {1} send the {2} message with SVID value, Exp:{3} and Obt:{4} at packet index{5}", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), AMSName.Discover_Modes.DeclaredName(), dpSvidElement.DecValue, disDpSvidValue, pdMsg.ActualGlobalIndex));
                                    }
                                }
                                else
                                {
                                    // Reached when the request's SVID differs from the reply SVID
                                    // being checked.
                                    valAssertion4.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} message", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), AMSName.Discover_Modes.DeclaredName()));
                                    valAssertion4.UpdateTestResult(TestResult.NotDetected);
                                }

                                // Enter and Exit Mode run only when the Discover Modes request
                                // message exists, whatever its SVID check gave, and they reuse
                                // this SVID's occurrence.
                                ValidateEnterAndExitModeAMS(valAssertion5, objCurrentIterationDetail, dpSvidElement, AMSName.Enter_Mode, occurance);
                                ValidateEnterAndExitModeAMS(valAssertion6, objCurrentIterationDetail, dpSvidElement, AMSName.Exit_Mode, occurance);
                            }
                            else
                            {
                                valAssertion4.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} AMS", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), AMSName.Discover_Modes.DeclaredName()));
                                valAssertion4.UpdateTestResult(TestResult.NotDetected);

                            }
                            // Advances only after an AMS was found, so a missing Discover Modes
                            // AMS leaves the next SVID looking for the same occurrence.
                            occurance++;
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
        /// Checks one Enter Mode or Exit Mode exchange (chosen by amsName) for a given SVID and
        /// occurrence: the request in element 0 must carry that SVID, and element 1 must be an ACK.
        /// </summary>
        private void ValidateEnterAndExitModeAMS(PDTestResult valAssertion5, CurrentIterationDetails objCurrentIterationDetail, PDOElement dpSvidElement, AMSName amsName, int occurance)
        {
            try
            {
                //Finding the Tester's Initiated AMS request to the DUT for Nth DP SVID as value.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, amsName, SOP_TYPE.SOP_P, false);
                // Searches over SOP′ from the current iStAmsList, which may already have been
                // moved by the Discover Modes check just before.
                var amsValue = ObjValHelp.GetDesiredAMS(param, true, occurance);
                if ((amsValue != null) && amsValue.ExpAMS.AmsElement.Count > 0)
                {
                    // msgList is indexed directly with the obtained index; an index outside the
                    // list throws and is logged by the catch below.
                    var pdMsg = objCurrentIterationDetail.msgList[amsValue.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    if (pdMsg != null)
                    {
                        var dpSvidValue = pdMsg.PdoList[0].GetPDOElement(PDOEnum.vdm_svid, "").DecValue;
                        // SVID mismatch gives NotDetected; a match sets Pass, which the response
                        // check then confirms or changes to Fail.
                        if (dpSvidValue == dpSvidElement.DecValue)
                        {
                            valAssertion5.UpdateTestResult(TestResult.Pass);
                            // A missing second element counts the same as a null reply and leads
                            // to Fail.
                            var respPdMsg = amsValue.ExpAMS.AmsElement.Count > 1 ? objCurrentIterationDetail.msgList[amsValue.ExpAMS.AmsElement[1].ObtainedPDMsgIndex] : null;
                            // Only an ACK reply passes; the mapped packet is the reply.
                            if ((respPdMsg != null) && (respPdMsg.vdmCmdType == VDM_CMD_Type.ACK))
                            {
                                valAssertion5.UpdateTestResult(TestResult.Pass);
                                valAssertion5.UpdateTestDesc(string.Format("[{0}] {1} sent {2} {3} {4} for Tester's {5} message at packet index {6}.", TestResult.Pass.DeclaredName(), OriginType.TESTER.DeclaredName(), respPdMsg.msgType.DeclaredName(), respPdMsg.vdmCmd.DeclaredName(), respPdMsg.vdmCmdType.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName(), respPdMsg.ActualGlobalIndex));
                                valAssertion5.MapPacketDetails(respPdMsg);
                            }
                            else
                            {
                                // On Fail the request packet is mapped, since the reply is absent
                                // or not an ACK.
                                valAssertion5.UpdateTestResult(TestResult.Fail);
                                valAssertion5.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} for Tester's {3} Message at packet index {4}", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName(), pdMsg.ActualGlobalIndex));
                                valAssertion5.MapPacketDetails(pdMsg);
                            }
                        }
                        else
                        {
                            // A request for another SVID gives NotDetected with the expected and
                            // obtained values in the description.
                            valAssertion5.UpdateTestResult(TestResult.NotDetected);
                            valAssertion5.UpdateTestDesc(string.Format("[{0}] {1} send the {2} message with SVID value, Exp:{3} and Obt:{4} at packet index{5}", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName(), dpSvidElement.DecValue, dpSvidValue, pdMsg.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        valAssertion5.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} message", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName()));
                        valAssertion5.UpdateTestResult(TestResult.NotDetected);
                    }
                }
                else
                {
                    // No AMS at this occurrence, or one with no elements; the description names
                    // amsName.
                    valAssertion5.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} AMS", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), amsName.DeclaredName()));
                    valAssertion5.UpdateTestResult(TestResult.NotDetected);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one prefixes the logged exception with the
                // method name.
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}.", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Passes when the first Attention AMS over SOP′ has a request and no reply; an ACK, NAK or
        /// BUSY reply fails, and any other reply type passes.
        /// </summary>
        private void ValidateAttentionAMS(PDTestResult valAssertion7, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Attention, SOP_TYPE.SOP_P, false);
                // Occurrence 0 is looked up in a window that ValidateDiscModeAMS may already have
                // moved.
                var attAMS = ObjValHelp.GetDesiredAMS(param, true, 0);
                if (attAMS != null && attAMS.ExpAMS.AmsElement.Count > 0)
                {
                    var pdMsg = objCurrentIterationDetail.msgList[attAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    if (pdMsg != null)
                    {
                        // A reply exists only if the AMS has a second element; otherwise it is
                        // null.
                        var respPdMsg = attAMS.ExpAMS.AmsElement.Count > 1 ? objCurrentIterationDetail.msgList[attAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex] : null;
                        // No reply to Attention is the passing case.
                        if (respPdMsg == null)
                        {
                            valAssertion7.UpdateTestResult(TestResult.Pass);
                            valAssertion7.UpdateTestDesc(string.Format("[{0}] {1} ignored the Tester's {2} Message at packet index {3}", TestResult.Pass.DeclaredName(), OriginType.TESTER.DeclaredName(), VDM_CMD.ATTENTION.DeclaredName(), pdMsg.ActualGlobalIndex));
                            valAssertion7.MapPacketDetails(pdMsg);
                        }
                        else if (respPdMsg.vdmCmdType == VDM_CMD_Type.ACK || respPdMsg.vdmCmdType == VDM_CMD_Type.NAK || respPdMsg.vdmCmdType == VDM_CMD_Type.BUSY)
                        {
                            // Any VDM response type counts as a reply and fails; the description
                            // formats the message object itself.
                            valAssertion7.UpdateTestResult(TestResult.Fail);
                            valAssertion7.UpdateTestDesc(string.Format("[{0}] {1} responded with {2} for Tester's {3} Message at packet index {4}", TestResult.Fail.DeclaredName(), OriginType.TESTER.DeclaredName(), respPdMsg, VDM_CMD.ATTENTION.DeclaredName(), respPdMsg.ActualGlobalIndex));
                            valAssertion7.MapPacketDetails(respPdMsg);

                        }
                        else
                        {
                            // A reply that is not ACK, NAK or BUSY still passes, and the request
                            // packet is mapped rather than the reply.
                            valAssertion7.UpdateTestResult(TestResult.Pass);
                            valAssertion7.UpdateTestDesc(string.Format("[{0}] {1} responded with {2} for Tester's {3} Message at packet index {4}", TestResult.Pass.DeclaredName(), OriginType.TESTER.DeclaredName(), respPdMsg.msgType.DeclaredName(), VDM_CMD.ATTENTION.DeclaredName(), respPdMsg.ActualGlobalIndex));
                            valAssertion7.MapPacketDetails(pdMsg);
                        }
                    }
                    else
                    {
                        valAssertion7.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} message", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), VDM_CMD.ATTENTION.DeclaredName()));
                        valAssertion7.UpdateTestResult(TestResult.NotDetected);
                    }
                }
                else
                {
                    // Covers both a missing Attention AMS and one with no elements.
                    valAssertion7.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} AMS", TestResult.NotDetected.DeclaredName(), OriginType.DUT.DeclaredName(), AMSName.Attention.DeclaredName()));
                    valAssertion7.UpdateTestResult(TestResult.NotDetected);
                }
            }
            catch (Exception ex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
    }
}
