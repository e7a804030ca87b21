/*
 * Runs a USB PD source-side VDM test. After the contract the tester sends a Discover Identity
 * request and a second VDM that the code labels Attention, and the device's replies are graded
 * once for each supported PD mode. Configure sets the tester fields. When IsFWImple is false it
 * also stores a request object and builds the message groups through
 * ConstructAfterPDCMessageGroup. Validate creates the assertion objects, and in firmware mode
 * ValidationChanges_FWconfig loops over the modes, refreshes the shared VIF status fields and
 * dispatches to the PD 2.0 or PD 3.0 Discover ID checker plus a shared Attention check.
 */
using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Results form a tree: Validate returns one optional-priority container holding one sub-test
    /// per supported PD mode, and each sub-test holds the Discover ID response, ACK and Attention
    /// assertions for that mode.
    /// </summary>
    class TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to EPR_PD3 in the constructor. The per-mode loop still branches on each mode's own
        /// revision, so PD 2.0 modes listed by the helper are graded by the PD 2.0 checker.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// The three VIF-derived statuses start as Unknown and are rewritten through ref by
        /// UpdateVifData at the start of every mode iteration. The PD 3.0 checker quotes all three
        /// in its descriptions and tests the DFP one against ACK and NAK replies.
        /// </summary>
        Status? is_Discover_ufp_val = Status.Unknown;
        Status? is_Discover_Dfp_Val = Status.Unknown;
        Status? is_Attempts_Discover_Val = Status.Unknown;
        /// <summary>
        /// Return value of UpdateVifData. Unknown makes both Discover ID checkers fail early and
        /// ask for the VIF to be checked. No makes silence (PD 2.0) or a Not_Supported reply (PD
        /// 3.0) a pass. Yes expects a real answer.
        /// </summary>
        Status? supportsStructured_VDMs = Status.Unknown;
        /// <summary>
        /// Initializes a new instance of the TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode class.
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixed here and not changed anywhere else in this class.
            m_SupportedPDVersion = SupportedPDMode.EPR_PD3;
            // The firmware-mode flag is read once, at construction. Configure picks its branch
            // from it, and Validate grades nothing when it is false.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Validate the Discover ID
        /// </summary>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="testResult"></param>
        /// <param name="objTestAssertion_1"></param>
        /// <param name="objTestAssertion_3"></param>
        /// <param name="specRev"></param>
        /// <returns></returns>
        private bool Validate_DiscovID_PD2(CurrentIterationDetails objCurrentIterationData, TestCaseHelper.PDTestResult testResult, TestCaseHelper.PDTestResult objTestAssertion_1,
                                      TestCaseHelper.PDTestResult objTestAssertion_3, PD_Spec_Revision specRev)
        {

            // Stays true on some paths that only record results, including the empty-sequence
            // Goodcrc_Fail path. ValidationChanges_FWconfig ignores this return value.
            bool retVal = true;
            try
            {
                // Runs the helper's generic request-field checks against the per-mode sub-test and
                // this iteration's AMS range before the Discover ID specific checks.
                m_ObjPD2Helper.ValidateReqMsgFields(testResult, objCurrentIterationData.iStAmsList, objCurrentIterationData.iSPAmsList, objCurrentIterationData.msgList);
                int st_Ams_Step = 1;
                int AmsIndex = 0;
                int iTesterRspStIndex = 0;
                // Looks up the Discover ID sequence from AMS step 1 within this iteration's range.
                // The out indices are not used afterwards. A null result means the tester request
                // was not found and is graded Goodcrc_Fail below.
                AtomicMessageSequence discoverID_AMS = m_ObjPD2Helper.FindAMSForCheckID(objTestAssertion_1, st_Ams_Step, objCurrentIterationData, out AmsIndex, out iTesterRspStIndex, AMSName.DiscoverID);
                if (discoverID_AMS != null)
                {
                    if (discoverID_AMS.AMSCompletionStatus == AMSStatus.Completed)
                    {
                        // Unknown structured-VDM support fails assertion 1 and skips assertion 3
                        // without looking at the traffic, so the VIF has to be fixed before any
                        // response verdict appears.
                        if (supportsStructured_VDMs == Status.Unknown)
                        {
                            objTestAssertion_1.UpdateTestResult(TestResult.Fail);
                            objTestAssertion_3.UpdateTestResult(TestResult.Skip);
                            objTestAssertion_1.UpdateTestDesc("Check the VIF field [Responds_To_Discov_SOP_DFP and Responds_To_Discov_SOP_UFP ] in VIF and re-run the test case, if required");
                            return false;
                        }
                        SelvaDex.PDMessage discoverIdResponseMsg = null;
                        // A sequence with no expected elements has no request index to read. Both
                        // assertions get Goodcrc_Fail and the method still returns true.
                        if (discoverID_AMS.ExpAMS.AmsElement.Count < 1)
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Goodcrc_Fail, new TestCaseHelper.PDTestResult[] { objTestAssertion_1, objTestAssertion_3 });
                            objTestAssertion_1.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent the {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} message");
                            return retVal;
                        }
                        // ObjectPDMsgIndex is an index into the full port A message list, not into
                        // this iteration's slice. An index of 0 is treated as no request and leads
                        // to the Goodcrc_Fail branch below.
                        int idIndex = discoverID_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        SelvaDex.PDMessage idReqMsg = idIndex > 0 ? (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList)[idIndex] : null;
                        // The message found must be a Discover Identity sent by the tester.
                        // Anything else is reported as the tester not initiating it.
                        if ((idReqMsg != null) && (idReqMsg.vdmCmd == VDM_CMD.DISCOVER_IDENTITY && idReqMsg.IsTesterMsg))
                        {
                            // Describes the request so the helper can search for the device's VDM
                            // reply on SOP, starting one packet after the request's index.
                            ValidateMsgSeq validateRspSeq = new ValidateMsgSeq(idReqMsg.msgType, idReqMsg.IsTesterMsg, 0, SOP_TYPE.SOP, idReqMsg.ActualGlobalIndex, MsgTypeSec.Include_Rsp_Vdm);
                            int Id_ReqRspIndex;
                            // Searches this iteration's message list for the reply. A null result
                            // means the device stayed silent.
                            discoverIdResponseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, (validateRspSeq.iPktIndex + 1), validateRspSeq, out Id_ReqRspIndex, true, true, false);
                            bool flagRetry = discoverIdResponseMsg != null;
                            if (!flagRetry)
                            {
                                // Silence passes only when structured-VDM support is No. For
                                // example, Yes gives Fail. Unknown cannot reach this point because
                                // of the early return above.
                                var TestResut = supportsStructured_VDMs != Status.No ? TestResult.Fail : TestResult.Pass;
                                objTestAssertion_1.UpdateTestResult(TestResut);
                                objTestAssertion_1.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} ignored the {OriginType.Tester.DeclaredName()} {idReqMsg.msgType.DeclaredName()} {idReqMsg.vdmCmdType.DeclaredName()} at protocol index {idReqMsg.ActualGlobalIndex} and Supports Structured VDM is {supportsStructured_VDMs?.DeclaredName()} ");
                            }
                            else
                            {
                                // With a reply present, assertion 1 is graded on whether both
                                // GoodCRCs exist and on the time between the request's GoodCRC and
                                // the reply's GoodCRC.
                                ValidatedVDMSenderResponseTime_As_1(objTestAssertion_1, supportsStructured_VDMs, discoverIdResponseMsg, idReqMsg, objCurrentIterationData);
                            }
                            //// This function is ResponderAck initiated by DUT
                            if (flagRetry && discoverIdResponseMsg.vdmCmdType == VDM_CMD_Type.VDM_ACK) m_ObjPD2Helper.validate_Responder_Ack(objTestAssertion_3, discoverIdResponseMsg, specRev);
                            else
                            {
                                // Assertion 3 grades ACK header fields only. Silence, NAK, BUSY or
                                // any other reply leaves it skipped; an ACK goes to
                                // validate_Responder_Ack with this mode's spec revision.
                                objTestAssertion_3.UpdateTestResult(TestResult.Skip);
                            }

                        }
                        else
                        {
                            // Reached when the index was 0 or the message is not a tester-sent
                            // Discover Identity. Both assertions are marked Goodcrc_Fail through
                            // the helper.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Goodcrc_Fail, new TestCaseHelper.PDTestResult[] { objTestAssertion_1, objTestAssertion_3 });
                            objTestAssertion_1.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} didn't initiating the {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} message");
                        }
                    }
                    else
                    {
                        // An incomplete sequence is reported by the helper on assertion 1 only.
                        // Assertion 3 keeps whatever it already held.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestAssertion_1, discoverID_AMS);
                        retVal = false;
                    }
                }
                else
                {
                    // Only assertion 1 is marked here; assertion 3 is left untouched.
                    objTestAssertion_1.UpdateTestResult(TestResult.Goodcrc_Fail);
                    objTestAssertion_1.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate Discover ID");
                    retVal = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed. The method then returns whatever retVal
                // held when the throw happened.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;

        }
        /// <summary>
        /// Validate Discover ID using PD3
        /// </summary>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="testResult"></param>
        /// <param name="st2PD3_DiscovID"></param>
        /// <param name="st3PD3_DiscoverIDHdr"></param>
        /// <param name="specRev"></param>
        /// <returns></returns>
        private bool Validate_DiscovID_PD3(CurrentIterationDetails objCurrentIterationData, TestCaseHelper.PDTestResult testResult, TestCaseHelper.PDTestResult st2PD3_DiscovID, TestCaseHelper.PDTestResult st3PD3_DiscoverIDHdr, PD_Spec_Revision specRev)
        {
            // Every failing branch sets this to false. The value is returned but not used by
            // ValidationChanges_FWconfig.
            bool retVal = true;
            try
            {
                int stAMS = objCurrentIterationData.iStAmsList, SpAMS = objCurrentIterationData.iSPAmsList;
                List<SelvaDex.PDMessage> msgList = objCurrentIterationData.msgList;
                // Both assertions start as Pass and the branches below downgrade them. Only the
                // ACK branch and the failure branches touch assertion 3 again, so it keeps this
                // Pass for NAK, BUSY and Not_Supported replies.
                st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                st3PD3_DiscoverIDHdr.UpdateTestResult(TestResult.Pass);
                // flag is true only for Yes; No and Unknown both make it false. Unknown returns
                // before flag is ever read.
                bool flag = (supportsStructured_VDMs == Status.Yes);
                // Unlike the PD 2.0 checker, this test runs before ValidateReqMsgFields. An
                // Unknown VIF therefore also skips the request-field checks for this mode.
                if (supportsStructured_VDMs == Status.Unknown)
                {
                    st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                    st2PD3_DiscovID.UpdateTestDesc($"Check the VIF field [{USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP.DeclaredName()} and {USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP.DeclaredName()} ] in VIF and re-run the test case, if required");
                    st3PD3_DiscoverIDHdr.UpdateTestResult(TestResult.Fail);
                    return false;
                }
                m_ObjPD2Helper.ValidateReqMsgFields(testResult, stAMS, SpAMS, msgList);
                int st_Ams_Step = 1;
                int AmsIndex = 0;
                int iTesterRspStIndex = 0;
                // Same step-1 Discover ID lookup as the PD 2.0 path. The out indices are not used,
                // and null is handled at the bottom as a tester Goodcrc_Fail.
                AtomicMessageSequence discoverID_AMS = m_ObjPD2Helper.FindAMSForCheckID(st2PD3_DiscovID, st_Ams_Step, objCurrentIterationData, out AmsIndex, out iTesterRspStIndex, AMSName.DiscoverID);
                if (discoverID_AMS != null)
                {
                    if (discoverID_AMS.AMSCompletionStatus == AMSStatus.Completed)
                    {
                        // More than one expected element is required here, whereas the PD 2.0
                        // checker accepts one. With zero or one element, the device is reported as
                        // ignoring the request.
                        if (discoverID_AMS.ExpAMS.AmsElement.Count > 1)
                        {
                            int idIndex = discoverID_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // Reads the request from the full port A message list by the
                            // sequence's obtained index, then attaches it to assertion 2's packet
                            // details.
                            var idReqMsg = (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList)[idIndex];
                            st2PD3_DiscovID.MapPacketDetails(idReqMsg, null, null, false, "");
                            ValidateMsgSeq validateRspSeq = new ValidateMsgSeq(idReqMsg.msgType, idReqMsg.IsTesterMsg, 0, SOP_TYPE.SOP, idReqMsg.ActualGlobalIndex, MsgTypeSec.Include_Rsp_Vdm);
                            int Id_ReqRspIndex;
                            var DiscoverIDRespMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, (validateRspSeq.iPktIndex + 1), validateRspSeq, out Id_ReqRspIndex, true, true, false);
                            // desc quotes all three VIF statuses, so each verdict written with it
                            // shows which settings led to it.
                            string desc = $"VIF field {USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP.DeclaredName()} = {is_Discover_Dfp_Val?.DeclaredName()}, {USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP.DeclaredName()} = {is_Discover_ufp_val?.DeclaredName()} and {USB_PD_Module_C2_Enums.Attempts_Discover.DeclaredName()} = {is_Attempts_Discover_Val?.DeclaredName()}";
                            // No reply fails both assertions, whatever the VIF values are.
                            if (DiscoverIDRespMsg == null)
                            {
                                st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} ignored the Discover ID response at the protocol index {idReqMsg.ActualGlobalIndex}");
                                st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                st3PD3_DiscoverIDHdr.UpdateTestResult(TestResult.Fail);
                                retVal = false;
                            }
                            else
                            {
                                // Compares the retry count of the first sequence element with the
                                // Discover Identity limit and writes the verdict to assertion 2.
                                // The reply-type branches that follow then update the same
                                // assertion.
                                ValidateDiscoverID_Count(discoverID_AMS, st2PD3_DiscovID, DiscoverIDRespMsg);
                                // Not_Supported is detected by message type; the other cases look
                                // at the VDM command type. It passes when support is No and fails
                                // when support is Yes.
                                if (DiscoverIDRespMsg.msgType == MsgType.NOT_SUPPORTED)
                                {
                                    if (!flag)
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);

                                    }
                                    else
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responds with a “{MsgType.NOT_SUPPORTED.DeclaredName()}” message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} but {desc}");
                                        retVal = false;

                                    }
                                }
                                else if (DiscoverIDRespMsg.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                                {
                                    // Equals on the boxed nullable is true only when the status
                                    // holds that exact value, so a null status matches neither No
                                    // nor Yes. An ACK fails when the DFP response field is No,
                                    // otherwise fails when support is not Yes, and otherwise
                                    // passes.
                                    if (Equals(is_Discover_Dfp_Val, Status.No))
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responds with a “{DiscoverIDRespMsg.vdmCmdType.DeclaredName()}” message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and VIF field {USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP.DeclaredName()} is set to {is_Discover_Dfp_Val?.DeclaredName()}.");
                                        retVal = false;
                                    }
                                    else if (!flag)
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responds with a “{DiscoverIDRespMsg.vdmCmdType.DeclaredName()}” message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and {desc}.");
                                        retVal = false;
                                    }
                                    else
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responds with a “{DiscoverIDRespMsg.vdmCmdType.DeclaredName()}” message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and {desc}.");
                                        retVal = true;
                                    }
                                    // Runs for every ACK, whatever verdict assertion 2 received.
                                    // It grades the ACK header against this mode's spec revision
                                    // on assertion 3.
                                    m_ObjPD2Helper.validate_Responder_Ack(st3PD3_DiscoverIDHdr, DiscoverIDRespMsg, specRev);
                                }
                                else if (DiscoverIDRespMsg.vdmCmdType == VDM_CMD_Type.VDM_NAK)
                                {
                                    // A NAK fails when the DFP response field is Yes, otherwise
                                    // fails when support is not Yes, and otherwise passes with
                                    // retVal left unchanged.
                                    if (Equals(is_Discover_Dfp_Val, Status.Yes))
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} sent Responder_NAK at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and {desc}.");
                                        retVal = false;
                                    }
                                    else if (!flag)
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} sent Responder_NAK at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and Supports Structured VDMs is set to No");
                                        retVal = false;
                                    }
                                    else
                                    {
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responds with a “{DiscoverIDRespMsg.vdmCmdType.DeclaredName()}” message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and {desc}.");
                                    }
                                }
                                else if (DiscoverIDRespMsg.vdmCmdType == VDM_CMD_Type.VDM_BUSY)
                                {
                                    // Filled through ref by BusySeqCheck and compared with
                                    // PDSpecLimits.nBusyCount below.
                                    int nBusyCount_Calc = 0;
                                    if (flag)
                                    {
                                        // Replaces the reply with what BusySeqCheck returns for
                                        // the sequence up to this iteration's AMS stop index. A
                                        // null result is graded as a pass.
                                        DiscoverIDRespMsg = m_ObjPD2Helper.BusySeqCheck(st2PD3_DiscovID, SpAMS, discoverID_AMS, ref nBusyCount_Calc);
                                        if (DiscoverIDRespMsg == null)
                                        {
                                            st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                                            st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responded to initiated Discover ID message at protocol index {idReqMsg.ActualGlobalIndex} and {desc}.");
                                        }
                                        else if (DiscoverIDRespMsg.vdmCmdType == VDM_CMD_Type.VDM_BUSY && nBusyCount_Calc < PDSpecLimits.nBusyCount)
                                        {
                                            st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                                            st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responded to initiated Discover ID message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and obtained nBusyCount count is {nBusyCount_Calc} and {desc}.");
                                        }
                                        else
                                        {
                                            // Reached when the final reply is BUSY and the count
                                            // has reached nBusyCount, or when it is any other
                                            // non-null reply. For example, a final BUSY with a
                                            // count of 3 passes only if the limit is above 3.
                                            st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                            st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responded with {DiscoverIDRespMsg.vdmCmdType.DeclaredName()} for the initiated Discover ID message at protocol index {DiscoverIDRespMsg.ActualGlobalIndex} and {desc}.");
                                            retVal = false;
                                        }

                                    }
                                    else
                                    {
                                        // Without Yes support, a BUSY reply is accepted as a pass
                                        // and BusySeqCheck is not run.
                                        st2PD3_DiscovID.UpdateTestResult(TestResult.Pass);
                                        st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responded to initiated Discover ID message at protocol index {idReqMsg.ActualGlobalIndex} and {desc}.");
                                    }
                                }
                                else
                                {
                                    // Any reply that is not Not_Supported, ACK, NAK or BUSY fails
                                    // both assertions.
                                    st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                                    st2PD3_DiscovID.UpdateTestDesc($"Check the response for the Discover ID message");
                                    st3PD3_DiscoverIDHdr.UpdateTestResult(TestResult.Fail);
                                    retVal = false;
                                }
                            }
                        }
                        else
                        {
                            st2PD3_DiscovID.UpdateTestResult(TestResult.Fail);
                            st2PD3_DiscovID.UpdateTestDesc($"PD3 Mode - {OriginType.Dut.DeclaredName()} Ignored the Tester initiated Discover ID message");
                            // Assertion 3 copies assertion 2's verdict here and in the
                            // incomplete-sequence branch below.
                            st3PD3_DiscoverIDHdr.UpdateTestResult(st2PD3_DiscovID.TestResult);
                            retVal = false;
                        }
                    }
                    else
                    {
                        // The helper records the incomplete sequence on assertion 2 before its
                        // result is copied to assertion 3.
                        m_ObjPD2Helper.UpdateInComplete_Seq(st2PD3_DiscovID, discoverID_AMS);
                        st3PD3_DiscoverIDHdr.UpdateTestResult(st2PD3_DiscovID.TestResult);
                        retVal = false;
                    }
                }
                else
                {
                    // The tester request was not found, so both assertions get Goodcrc_Fail.
                    st2PD3_DiscovID.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate Discover ID");
                    st2PD3_DiscovID.UpdateTestResult(TestResult.Goodcrc_Fail);
                    st3PD3_DiscoverIDHdr.UpdateTestResult(TestResult.Goodcrc_Fail);
                    retVal = false;
                }
            }
            catch (Exception e)
            {
                // Unlike the PD 2.0 checker, an exception here also forces a false return.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                retVal = false;
            }

            return retVal;



        }
        /// <summary>
        /// Configure the before USb-PD.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool isConfigured = true;
            try
            {
                // In firmware mode the tester fields are set and base.Configure runs, but its
                // result is not used. This branch reports true unless an exception is thrown.
                if (IsFWImple)
                {
                    isConfigured = true;
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(new TesterFields_Validation(1, m_ObjConfHelp.m_iDualRolePower, 0));
                    base.Configure();
                }
                else
                {
                    // Same tester-field update as the firmware branch. It is done before the
                    // request object and message groups are built.
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(new TesterFields_Validation(1, m_ObjConfHelp.m_iDualRolePower, 0));
                    RequestMessage reqMessage = new RequestMessage(false);
                    // The arguments are passed to the helper as given. The resulting request
                    // object is then stored in the shared config helper's ReqMsg.
                    reqMessage.AddFixedVariableRequestDataObj(10, 10, 1, false, true, true, false, false, false);
                    m_ObjConfHelp.ReqMsg = reqMessage;
                    // The message groups are appended before base.Configure runs. The boolean
                    // returned by ConstructAfterPDCMessageGroup is not checked.
                    ConstructAfterPDCMessageGroup();
                    isConfigured = base.Configure();
                }

            }
            catch (Exception e)
            {
                // Any exception, including one from base.Configure, reports the configuration as
                // failed.
                isConfigured = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return isConfigured;
        }
        /// <summary>
        /// Validate the test reults.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Optional-priority container. It stays empty if the PC/CP check returns early, if
            // IsFWImple is false, or if an exception is thrown before the loop adds sub-tests.
            TestCaseHelper.PDTestResult retVal = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Optional);
            try
            {
                // The base validation result is discarded; only this method's container is
                // returned.
                base.Validate();
                //// For the un-supported features, Added  Nothing for this test case
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retVal)) return retVal;

                //// Assertion for common.
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_01 = new TestCaseHelper.PDTestResult("Discover ID Response Check", "TEST.PD.VDM.SRC.1#1");
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_03 = new TestCaseHelper.PDTestResult("Discover ID ACK Response Check", "TEST.PD.VDM.SRC.1#3");
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_04 = new TestCaseHelper.PDTestResult("Attention Request message", "TEST.PD.VDM.SRC.1#4");

                //// Assertion related to PD 3.0.
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_02 = new TestCaseHelper.PDTestResult("Discover ID Response Check", "TEST.PD.VDM.SRC.1#2");
                // The PD 2.0 objects above are passed into the per-mode loop and reused as they
                // are. The PD 3.0 objects are passed too, but the loop replaces them with fresh
                // objects on each non-PD 2.0 iteration.
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_PD3_02 = new TestCaseHelper.PDTestResult("Discover ID ACK Check", "TEST.PD.VDM.SRC.1#3");
                TestCaseHelper.PDTestResult TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_PD3_04 = new TestCaseHelper.PDTestResult("Attention Request message", "TEST.PD.VDM.SRC.1#4");


                // Grading happens only in firmware mode. Otherwise the empty container is
                // returned.
                if (IsFWImple)
                {
                    ValidationChanges_FWconfig(retVal,
                        TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_01, TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_03, TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_04,
                        TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_02, TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_PD3_02, TEST_PD_VDM_SRC_1_Discovery_Process_and_Enter_Mode_PD3_04);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;
        }

        /// <summary>
        /// Validation changes bases on Commands - With FW config
        /// </summary>
        /// <param name="retVal"></param>
        /// <param name="st1PD2_DiscovID_RspCheck"></param>
        /// <param name="st3PD2_DiscovID_AckCheck"></param>
        /// <param name="st4PD2_Attention"></param>
        /// <param name="st2PD3_DiscovID_RspCheck"></param>
        /// <param name="st3PD3_DiscovID_AckCheck"></param>
        /// <param name="st4PD3_Attention"></param>
        private void ValidationChanges_FWconfig(TestCaseHelper.PDTestResult retVal,
                                            TestCaseHelper.PDTestResult st1PD2_DiscovID_RspCheck, TestCaseHelper.PDTestResult st3PD2_DiscovID_AckCheck, TestCaseHelper.PDTestResult st4PD2_Attention,
                                            TestCaseHelper.PDTestResult st2PD3_DiscovID_RspCheck, TestCaseHelper.PDTestResult st3PD3_DiscovID_AckCheck, TestCaseHelper.PDTestResult st4PD3_Attention)
        {
            //// Adding ignoring method based on test for VDM command check.
            ComValIgnMod ignoreComplCheck = new ComValIgnMod(-1, true, CommonValTypeEn.VDM_CMD_and_VDM_CMD_Type_Check, false, null, false, AMSName.NoAMS, MsgType.VDM, VDM_CMD.STATUS, VDM_CMD_Type.VDM_RESPONSE);
            // Appended to the helper's shared IgnoreList before the loop, matching VDM STATUS
            // response traffic. Each call of this method adds one more entry.
            m_ObjPD2Helper.IgnoreList.Add(ignoreComplCheck);

            //// Update the Seq Index and PD mode details to validation helper
            List<AtomicMessageSequence> stAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            // The dictionary is iterated by position, so its keys must be 0 to Count-1. A missing
            // key throws KeyNotFoundException, which Validate's catch logs, and retVal keeps only
            // the modes already processed.
            Dictionary<int, PDModeDetails> SupportedPD_modes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
            int iStAmsList = 0, iSPAmsList = 0;
            PD_Spec_Revision specRev = PD_Spec_Revision.PD_3_0;
            List<SelvaDex.PDMessage> MsgList = new List<SelvaDex.PDMessage>();
            //Loop for PD3.0, PD2.0 and EPR_PD3 for FW config
            for (int i = 0; i < SupportedPD_modes.Count; i++)
            {

                // Re-read at the start of every mode so that both checkers and the Attention check
                // see the current VIF statuses.
                supportsStructured_VDMs = m_ObjPD2Helper.UpdateVifData(ref is_Discover_ufp_val, ref is_Discover_Dfp_Val, ref is_Attempts_Discover_Val);

                TestCaseHelper.PDTestResult subTest_As_1 = new TestCaseHelper.PDTestResult(" ", "");
                //// Get the current mode AMS and AMS seq start and stop index
                (iStAmsList, iSPAmsList) = (-1, -1);
                // The mode's spec revision selects the checker below and is passed on to the ACK
                // header check.
                specRev = SupportedPD_modes[i].rev;
                // Fills the AMS start and stop indices for mode i from the port A AMS list. Both
                // are reset to -1 just before the call.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, stAmsList, false);
                // The whole port A message list is used. The per-mode limits come from the
                // assertion start and stop indices computed next.
                MsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //// Get the current mode Assertion start and stop index
                int iAssertionStInd = 0, iAssertionSpInd = 0;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iAssertionStInd, out iAssertionSpInd, MsgList, false);

                //// Gather required all details to validate the test case.
                CurrentIterationDetails objCurrentIterationData = new CurrentIterationDetails(MsgList, iAssertionStInd, iAssertionSpInd, stAmsList, iStAmsList, iSPAmsList);
                // Only PD_2_0 takes this branch. PD 3.0 and every other revision, EPR included, go
                // to the PD 3.0 checker.
                if (specRev == PD_Spec_Revision.PD_2_0)
                {
                    subTest_As_1.TestName = SupportedPD_modes[i].TestConditionName;
                    // The same st1, st3 and st4 objects are updated and added for every PD 2.0
                    // mode. If two modes were PD 2.0, both sub-tests would hold the same
                    // instances.
                    Validate_DiscovID_PD2(objCurrentIterationData, subTest_As_1, st1PD2_DiscovID_RspCheck, st3PD2_DiscovID_AckCheck, specRev);
                    subTest_As_1.AddTest(st1PD2_DiscovID_RspCheck);
                    subTest_As_1.AddTest(st3PD2_DiscovID_AckCheck);
                    // Validate Attention message via common function.
                    m_ObjPD2Helper.ValidateAttentionMsg(objCurrentIterationData, st4PD2_Attention, supportsStructured_VDMs, 4);
                    // The Attention check is called with assertion number 4 and the structured-VDM
                    // status read for this mode.
                    subTest_As_1.AddTest(st4PD2_Attention);
                    retVal.AddTest(subTest_As_1);

                }
                else
                {
                    subTest_As_1.TestName = SupportedPD_modes[i].TestConditionName;
                    // New result objects on each iteration keep each mode's verdicts separate
                    // inside retVal.
                    st2PD3_DiscovID_RspCheck = new TestCaseHelper.PDTestResult("Discover ID Response Check", "TEST.PD.VDM.SRC.1#2");
                    st3PD3_DiscovID_AckCheck = new TestCaseHelper.PDTestResult("Discover ID ACK Check", "TEST.PD.VDM.SRC.1#3");
                    st4PD3_Attention = new TestCaseHelper.PDTestResult("Attention Request message", "TEST.PD.VDM.SRC.1#4");
                    Validate_DiscovID_PD3(objCurrentIterationData, subTest_As_1, st2PD3_DiscovID_RspCheck, st3PD3_DiscovID_AckCheck, specRev);
                    subTest_As_1.AddTest(st2PD3_DiscovID_RspCheck);
                    subTest_As_1.AddTest(st3PD3_DiscovID_AckCheck);
                    //// Validate Attention message via common function.
                    m_ObjPD2Helper.ValidateAttentionMsg(objCurrentIterationData, st4PD3_Attention, supportsStructured_VDMs, 4);
                    subTest_As_1.AddTest(st4PD3_Attention);
                    retVal.AddTest(subTest_As_1);
                }
            }
        }

        /// <summary>
        /// Construct the Message group after USB-PD mode.   
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isConstructed = true;
            try
            {
                // The tester communication flag is cleared while the groups are built and set
                // again at the end. If an exception is thrown, it stays cleared and the method
                // returns false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // The groups are appended to, not cleared, so each call adds another copy of these
                // messages.
                FwMsgGrp afterPdcGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                // The DR swap message goes into the before-BU group, not into the after-contract
                // group.
                FwMsgGrp grp = m_ObjConfHelp.MessageGroup_Before_BU;


                //Adding DR_SWAP command
                FwMsgCfg fwMsgCfg_SwapCommand = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                fwMsgCfg_SwapCommand.TxTimer = 5;
                // SendDRSwap must run before the AddRange below, which copies the controller's
                // data buffer into this message's header and payload.
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.DRP);
                fwMsgCfg_SwapCommand.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grp.msgList.Add(fwMsgCfg_SwapCommand);

                //Aadding discover identity command to MessageGroup_AfterPDC for tester-initaited Discover Identity command
                FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true);
                // Both after-contract messages use the same header arguments; only the payload
                // word and the timers differ.
                fwMsgCfg.UpdateHeader(0x104F, 1, 1);
                //Vdm header: 0xFF008001 Discover_identity vdm command.
                fwMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                // The transmit and expected-receive timers are set equal for each message: 50 for
                // this one and 100 for the second.
                fwMsgCfg.TxTimer = 50;
                fwMsgCfg.RxExpTimer = 50;
                //add to the grp list
                afterPdcGrp.msgList.Add(fwMsgCfg);

                FwMsgCfg fwMsgCfg1 = new FwMsgCfg(true, false);
                fwMsgCfg1.UpdateHeader(0x104F, 1, 1);
                //Attention command
                fwMsgCfg1.TxTimer = 100;
                fwMsgCfg1.RxExpTimer = 100;
                fwMsgCfg1.UpdatePayload(new List<uint>() { 0xFF008106 });
                //add this command to grp list
                afterPdcGrp.msgList.Add(fwMsgCfg1);

                //Update PD_Grp of Helper Config.
                m_ObjConfHelp.MessageGroup_AfterPDC = afterPdcGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                isConstructed = false;
            }
            return isConstructed;
        }

        /// <summary>
        /// Compares the first sequence element's RetryCount with
        /// PDSpecLimits.nDiscoverIdentityCount: a count equal to the limit passes and one above it
        /// fails. The caller passes a sequence with more than one element, so index 0 exists. Any
        /// exception is logged and leaves the result unchanged.
        /// </summary>
        private void ValidateDiscoverID_Count(AtomicMessageSequence discoverID_AMS, TestCaseHelper.PDTestResult validateTesteResult, SelvaDex.PDMessage discoverIDResponseMsg)
        {
            try
            {
                int Discover_ID_Count = PDSpecLimits.nDiscoverIdentityCount;
                int DiscoverIDRspCount = discoverID_AMS.ExpAMS.AmsElement[0].RetryCount;
                if (DiscoverIDRspCount > Discover_ID_Count)
                {
                    validateTesteResult.UpdateTestResult(TestResult.Fail);
                    validateTesteResult.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} retry the {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} command more than {Discover_ID_Count}");
                }
                else validateTesteResult.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Validate Initiator and Respondor response tie as per TestCase #1 Section 3
        /// </summary>
        /// <param name="objTestAssertion_1"></param>
        /// <param name="supportsStructuredVDMs"></param>
        /// <param name="respMsg"></param>
        /// <param name="initiateMsg"></param>
        /// <param name="objCurrentIterationData"></param>
        private void ValidatedVDMSenderResponseTime_As_1(TestCaseHelper.PDTestResult objTestAssertion_1, Status? supportsStructuredVDMs,
                                                        SelvaDex.PDMessage respMsg, SelvaDex.PDMessage initiateMsg, CurrentIterationDetails objCurrentIterationData)
        {
            try
            {
                // Identify initiator
                SelvaDex.PDMessage respGoodCrc = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationData.msgList, initiateMsg.msgType, initiateMsg.ActualGlobalIndex, initiateMsg.IsTesterMsg, out int _, out bool _,false);
                //identify responder
                SelvaDex.PDMessage initGoodCrc = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationData.msgList, respMsg.msgType, respMsg.ActualGlobalIndex, respMsg.IsTesterMsg, out int _, out bool _,false);
                // Both GoodCRCs must exist before timing is measured. respGoodCrc is looked up for
                // initiateMsg and initGoodCrc for respMsg.
                bool retryFlag = (respGoodCrc == null || initGoodCrc == null);
                if (retryFlag)
                {
                    // A missing GoodCRC for the request gives Fail; otherwise a missing GoodCRC
                    // for the reply gives Goodcrc_Fail. The helper writes the result after the
                    // generic description is set.
                    TestResult fail_case = respGoodCrc == null ?
                        TestResult.Fail : (initGoodCrc == null ? TestResult.Goodcrc_Fail : TestResult.BothCRCFailed);
                    objTestAssertion_1.UpdateTestDesc("Please check the capture and confirm the failure.");
                    m_ObjPD2Helper.updatePDTestResult_usingParams(fail_case, new[] { objTestAssertion_1 });
                    return;
                }
                //Timing validation @TEST.PD.VDM.SRC.1#5.
                double PD3_Timing_Difference = Math.Abs(((initGoodCrc.dStopTime - respGoodCrc.dStopTime) * PDSpecLimits.Thousand));

                // Assertion update
                string desc = $"{OriginType.Dut.DeclaredName()} respond with {respMsg.vdmCmd.DeclaredName()} {respMsg.vdmCmdType.DeclaredName()} at protocol index {respMsg.ActualGlobalIndex} "
                            + $"Time limits are min {PDSpecLimits.tVDMSenderResponse_Min}ms and max {PDSpecLimits.tVDMSenderResponse_Max}ms. "
                            + $"Obtained time difference is {Math.Round(PD3_Timing_Difference, 6)} ms and Supports Structured VDM is {supportsStructuredVDMs?.DeclaredName()}.";
                // Only the maximum decides the verdict; the minimum appears in the description
                // only. The measured value is the absolute gap between the two GoodCRC stop times
                // scaled by PDSpecLimits.Thousand, so the order of the two messages does not
                // matter.
                var flag = PD3_Timing_Difference <= PDSpecLimits.tVDMSenderResponse_Max;
                // With support No, an answer within the maximum fails and a slower one passes.
                if (Equals(supportsStructuredVDMs, Status.No))
                {
                    objTestAssertion_1.UpdateTestResult(flag ? TestResult.Fail : TestResult.Pass);
                    objTestAssertion_1.UpdateTestDesc(desc);
                }
                else
                {
                    // With support Yes or Unknown, only a NAK sent in the Source power role is
                    // timed, and it passes when it is within the maximum.
                    if (respMsg.msgPwrRole == Port_Power_Role.Source && respMsg.vdmCmdType == VDM_CMD_Type.VDM_NAK)
                    {
                        objTestAssertion_1.UpdateTestResult(flag ? TestResult.Pass : TestResult.Fail);
                        objTestAssertion_1.UpdateTestDesc(desc);
                    }
                    else
                    {
                        // Any other reply, an ACK or a message sent as Sink included, fails
                        // assertion 1 here without a timing verdict.
                        objTestAssertion_1.UpdateTestDesc($"{OriginType.Dut.DeclaredName()} responded with {respMsg.msgType.DeclaredName()} {respMsg.vdmCmdType.DeclaredName()} at protocol index {respMsg.ActualGlobalIndex} for {initiateMsg.vdmCmd.DeclaredName()} at protocol index {initiateMsg.ActualGlobalIndex} and Supports Structured VDM is {supportsStructuredVDMs?.DeclaredName()}");
                        objTestAssertion_1.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged with the method name and swallowed, leaving
                // assertion 1 as it was.
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} Exception: {ex}");
            }
        }
    }
}
