/*
 * Runs USB Power Delivery sink compliance checks over a captured list of PD messages, with each
 * public method judging one test case and writing its verdicts into the PDTestResult it is given.
 * Every check builds ValidateMsgSeq descriptors for a tester message and the DUT reply expected
 * after it, then passes them with the capture to the single Rev3Helper instance for lookup,
 * sequence, timing and header validation. Failures tied to one field are added as packet entries
 * with AddTest, while whole-test outcomes such as a missing message set the result and description
 * directly. Exceptions are caught inside each method and only written to the debug logger, so any
 * results recorded before the throw stay in place. The E15 to E18 checks also take an index that
 * is passed into their descriptors and lookups, and they return a bool.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

using SelvaDex;
using TestCaseHelper;
namespace USB_PDModule
{
   public class SinkTestsRev3
    {
        /// <summary>
        /// Shared by every check. It is created once in the constructor and never replaced, so all
        /// lookups and validations in this class go through the same helper instance.
        /// </summary>
        Rev3Helper objHelper = null;

        public SinkTestsRev3()
        {
            objHelper = new Rev3Helper();

        }

        #region Rev2.0 Not Present

         #region Rev2.0SNK- Discrete Explicit-Contract Negotiation(Request Message Checks)
        /// <summary>
        /// E. Sink Request Message
        /// </summary>
        public void SNK3_E1_Request_Fields_Checks(PDTestResult testObj, List<PDMessage> msglist)
        {
            // Finds the tester's Source_Capabilities and then the DUT's Request, and checks the
            // Request's header and payload. The object position must be nonzero, and position 1 is
            // followed by fixed-supply current checks against the advertised PDO. Any other
            // position is reported as an APDO request.
            try
            {
                ValidateMsgSeq validateCondSeqReq = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                // SrcCap is kept because its PDO list supplies Fixed_Operating_Curr, which is the
                // upper bound the requested currents are compared against further down.
                PDMessage SrcCap = objHelper.Get_PDMessage(msglist, validateCondSeqReq, SOP_TYPE.SOP, null, 0); // Check for SRC_CAP message.
                // Rp is validated before the Source_Capabilities check, so its result is recorded
                // even when the test later ends in Error for lack of that message.
                objHelper.Validate_Rp(testObj, msglist, MsgType.BIST, MsgTypeSec.UUT_MSG, ControllerConfigEnum.BERXCondition); // Check for Rp.
                if (SrcCap != null)
                {
                    ValidateMsgSeq validateMsgSeqRequest = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                    // Looked up with a null anchor, like the Source_Capabilities lookup, so the
                    // capture is searched without reference to the earlier message.
                    PDMessage requestMssg = objHelper.Get_PDMessage(msglist, validateMsgSeqRequest, SOP_TYPE.SOP, null, 0);// Check for Request from DUT.

                    if (requestMssg != null)
                    {
                        // Header validation records its own results on testObj. Its return value
                        // is not used, so the payload checks below run even when the header is
                        // wrong.
                        objHelper.Validate_MsgHeader(testObj, requestMssg, Port_Power_Role.Sink,
                            PD_PORT_Type.SRC, false, false);

                        PDOElement requestedObjectPos = null;
                        // Obj_Pos selects which advertised PDO the Request refers to. A value of 0
                        // is recorded as a failure, but checking continues. Because 0 is not 1,
                        // the request then also falls into the APDO branch, giving two Fail
                        // entries for one message.
                        UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                            PDOEnum.Obj_Pos, out requestedObjectPos);

                        if (requestedObjectPos.ParamValue == 0)
                        {
                            testObj.AddTest(testObj.MapPacketDetail_PD3(requestMssg, "Dut's Object position is invalid",TestResult.Fail));
                        }

                        PDOElement isFixedType = null;
                        UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                PDOEnum.INFO_UNIQUE_PDO_TYPE, out isFixedType);

                        // Only object position 1 is treated as a fixed-supply request. For
                        // example, Obj_Pos 3 skips every current check and adds a single "DUT
                        // requested with APDO" Fail.
                        if (requestedObjectPos.ParamValue == 1)
                        {
                            PDOElement maxOperatingCurrInReq = null;
                            PDOElement maxCurrInSrcCap = null;
                            // The Request's Fixed_Max_Operating_Curr is compared with the
                            // Source_Capabilities' Fixed_Operating_Curr as raw values. For
                            // example, 300 against an advertised 300 passes, while 301 fails.
                            UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                PDOEnum.Fixed_Max_Operating_Curr, out maxOperatingCurrInReq);
                            UsbPDHelper.TryGetPayloadMsgElement(SrcCap.PdoList,
                                    PDOEnum.Fixed_Operating_Curr, out maxCurrInSrcCap);

                            if (maxOperatingCurrInReq.ParamValue > maxCurrInSrcCap.ParamValue)
                            {
                                 testObj.AddTest(testObj.MapPacketDetail_PD3(
                                    requestMssg, "DUT requested higher current than tester advertise PDO's",TestResult.Fail));
                            }
                            

                            PDOElement capMisMatch = null;
                            UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                  PDOEnum.Fixed_Cap_MisMatch, out capMisMatch);
                            PDOElement minOperCurr = null;
                            // maxOperatingCurrInReq is fetched again with the same key.
                            // minOperCurr is first filled from the Request's Fixed_Operating_Curr,
                            // and the mismatch branch later refills it from a different field.
                            UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                PDOEnum.Fixed_Max_Operating_Curr, out maxOperatingCurrInReq);
                            UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                   PDOEnum.Fixed_Operating_Curr, out minOperCurr);

                            // With no capability mismatch, the operating current must not exceed
                            // the maximum operating current. With a mismatch set, the minimum
                            // operating current must not exceed the requested maximum.
                            if (capMisMatch.ParamValue == 0)
                            {
                                // For example, a Fixed_Operating_Curr of 200 with a
                                // Fixed_Max_Operating_Curr of 150 records this protocol-error
                                // Fail.
                                if (minOperCurr.ParamValue > maxOperatingCurrInReq.ParamValue)
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(
                                        requestMssg, "Protocol Error: Dut Requested higher Current than Max operating current",TestResult.Fail));
                                }

                                PDOElement UsbCommCapable = null;
                                UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                         PDOEnum.Fixed_USB_Comm_Cap, out UsbCommCapable);
                                UsbPDHelper.TryGetPayloadMsgElement(SrcCap.PdoList,
                                        PDOEnum.Fixed_Operating_Curr, out maxCurrInSrcCap);


                                // The Request's operating current is held to the source's
                                // advertised Fixed_Operating_Curr only when the USB communications
                                // flag is 0. With the flag set, this comparison is skipped.
                                if (UsbCommCapable.ParamValue == 0)
                                {
                                    if (minOperCurr.ParamValue > maxCurrInSrcCap.ParamValue)
                                    {
                                        // This failure entry is attached to the
                                        // Source_Capabilities packet rather than to the Request.
                                        testObj.AddTest(testObj.MapPacketDetail_PD3(
                                        SrcCap, "Protocol Error: Dut's Max operating current is greater than tester advertise PDO's",TestResult.Fail));

                                    }
                                }

                            }

                            else
                            {
                                // In the mismatch branch, minOperCurr is reloaded from
                                // Fixed_Min_Operating_Curr, replacing the operating-current value
                                // read before the branch.
                                UsbPDHelper.TryGetPayloadMsgElement(requestMssg.PdoList,
                                      PDOEnum.Fixed_Min_Operating_Curr, out minOperCurr);
                                if (minOperCurr.ParamValue > maxOperatingCurrInReq.ParamValue)
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(
                                        requestMssg, "Protocol Error: Min operating current is higher than then DUT operating current",TestResult.Fail));
                                }
                            }

                        }
                        else
                            testObj.AddTest(testObj.MapPacketDetail_PD3(requestMssg, "DUT requested with APDO.",TestResult.Fail));


                    }
                    else
                    {
                        // A missing Request is treated as a DUT failure (Fail). A missing
                        // Source_Capabilities below is an Error instead, and its text asks for the
                        // capture to be checked.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Protocol Error: Dut Failed to send Request Message", -1, false);
                    }
                }

                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Could not find expected messages , verify protocol capture and re-run if required.", -1, false);

                }
            }
            catch (Exception ex)
            {
                // Only logged. testObj keeps whatever entries and result were set before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E1_Request_Fields_Checks()" + ex);
            }
        }
        #endregion

        #region Rev2.0SNK- Discrete Explicit-Unrecognized_Message_Received_in_Ready_State
        /// <summary>
        /// E2. Unrecognized_Message_Received_in_Ready_State.Check
        /// </summary>
        public void SNK3_E2_Unrecognized_Message_Received_in_Ready_State(PDTestResult testObj, List<PDMessage> msglist)
        {
            // Expects the DUT to answer the tester's VDM Discover Identity with a Data_Obj_Other
            // message, then checks the reply's timing. When both pass, the reply is added with the
            // current overall result rather than a fixed verdict.
            try
            {
                ValidateMsgSeq validateMsgSeqVdm = new ValidateMsgSeq(MsgType.VDM_Dis_Id, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqGoodCRC = new ValidateMsgSeq(MsgType.Data_Obj_Other, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                PDMessage goodCrcMsgsVdm = null;

                // The helper receives testObj, so any verdict for a missing or out-of-order
                // sequence is left to it. When this returns false, the method adds nothing
                // further.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, validateMsgSeqVdm,
                        validateMsgSeqGoodCRC, false, false, false, false))
                {
                    goodCrcMsgsVdm = objHelper.GetPDMsgFromList(msglist, validateMsgSeqGoodCRC, 0, false);

                    // The response time between the VDM and the reply is checked with 15 and -1.
                    // The entry is added only when this returns true and the reply was found, and
                    // it uses testObj.TestResult so it mirrors what the helpers have recorded.
                    if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqVdm, validateMsgSeqGoodCRC, 15, -1, false, 0, false))
                    {
                        if (goodCrcMsgsVdm != null)
                            testObj.AddTest(testObj.MapPacketDetail_PD3(goodCrcMsgsVdm, "DUT responded with " + goodCrcMsgsVdm.msgType.DeclaredName() + " message", testObj.TestResult));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E2_Unrecognized_Message_Received_in_Ready_State()" + ex);
            }

        }

        #endregion

        #region RevX_2.0_Source_Rev3.0(Rev3.0 DUT) - Devices with a Sink Port.: Explicit_Contract - Negotiation_with_Capabilities_Advertised_by_an_EPR_Source

        #region SNK3_E3_Get_Source_Cap_Extended_Fields_Checks


        /// <summary>
        /// SNK3_Test_E3
        /// </summary>
        public void SNK3_E3_Get_Source_Cap_Extended_Fields_Checks(PDTestResult testObj, List<PDMessage> msglist)
        {
            // Waits for the DUT to send Get_Source_Cap_Ext after the tester's PS_RDY. If it is
            // absent, either branch clears testObj with Reset() and leaves a Warning, so a missing
            // request never ends as Fail here.
            try
            {
                //for get_src_extn and src_cap_ext
                ValidateMsgSeq validateMsgSeqGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqDefPwrMsg = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                
                // The response time from PS_RDY to Get_Source_Cap_Ext is checked with 500 and -1.
                // The lookup below then uses PS_RDY as its anchor descriptor.
                if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqDefPwrMsg, validateMsgSeqGetSrcCapExt, 500, -1, false, 0))
                {
                    PDMessage getSrcCapextRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqGetSrcCapExt, SOP_TYPE.SOP, validateMsgSeqDefPwrMsg, 0);
                    if (getSrcCapextRcvd != null)
                    {
                        objHelper.Validate_MsgHeader(testObj, getSrcCapextRcvd, Port_Power_Role.Sink,
                            PD_PORT_Type.SRC, false,true);
                        testObj.AddTest(testObj.MapPacketDetail_PD3(getSrcCapextRcvd, "DUT initiated Get_Source_Cap_Extended message", testObj.TestResult));
                    }
                    else
                    {
                        // Reset() is called before the Warning is set, so earlier entries from the
                        // timing helper are cleared first.
                        testObj.Reset();
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc(" Dut not initiated Get Source cap Extended message", -1, false);
                    }
                }
                else
                {
                    testObj.Reset();
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Dut not initiated Get Source cap Extended message", -1, false);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E3_Get_Source_Cap_Extended_Fields_Checks()" + Ex);

            }
        }
        #endregion

        #region SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended
        /// <summary>
        /// retry reciept of source cap ext msg prior to hard reset or soft reset                                                        
        /// </summary>
        public void SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended(PDTestResult testObj, List<PDMessage> msglist)
        {
            // Starts from the DUT's Get_Source_Cap_Ext, locates the tester's Source_Cap_Ext, and
            // searches after it first for a Hard Reset and then for a Soft Reset. The time between
            // a found reset and its reference message decides between Fail and Warning.
            try
            {                                                        //for get_src_extn and src_cap_ext
                ValidateMsgSeq validateMsgSeqGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext,false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqDefPwrMsg = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                // Same PS_RDY to Get_Source_Cap_Ext timing check as in E3, but with true as the
                // final argument.
                if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqDefPwrMsg,
                        validateMsgSeqGetSrcCapExt, 500, -1, false, 0, true))
                {
                    //for source cap extended message
                    ValidateMsgSeq validateMsgSeqSrcCapExt = new ValidateMsgSeq(MsgType.Source_Cap_Ext, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                    //for hard reset
                    ValidateMsgSeq hardResetMsgSeq = new ValidateMsgSeq(MsgType.Hardreset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                    // getSrcGdbye holds the tester's Source_Cap_Ext, found without an anchor. Both
                    // reset lookups use its descriptor as their anchor.
                    PDMessage getSrcGdbye = objHelper.Get_PDMessage(msglist, validateMsgSeqSrcCapExt, SOP_TYPE.SOP, null, 0);
                    PDMessage hardReset = objHelper.Get_PDMessage(msglist, hardResetMsgSeq, SOP_TYPE.SOP, validateMsgSeqSrcCapExt, 0);


                    if (hardReset != null)
                    {
                        // A Hard Reset that starts less than 0.015 after the Source_Cap_Ext stops
                        // is a Fail. For example, a stop of 1.000 and a start of 1.010 gives 0.010
                        // and a Fail, while a start of 1.020 gives 0.020 and only a Warning.
                        if (hardReset.dStartTime - getSrcGdbye.dStopTime < 0.015) /*15ms delay */
                        {
                            testObj.AddTest(testObj.MapPacketDetail_PD3(
                                hardReset, "Dut initiated Hardreset for Source-cap extended message", TestResult.Fail));
                        }
                        else
                            testObj.UpdateTestResult(TestResult.Warning);
                    }
                    else
                    {
                        //for soft reset
                        ValidateMsgSeq validateMsgSeqSoftReset = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                        // A Soft Reset is searched for only when no Hard Reset follows the
                        // Source_Cap_Ext, so a capture containing both is judged on the Hard
                        // Reset.
                        PDMessage softReset = objHelper.Get_PDMessage(msglist, validateMsgSeqSoftReset, SOP_TYPE.SOP, validateMsgSeqSrcCapExt, 0);

                        if (softReset != null)
                        {
                            ValidateMsgSeq validateMsgSeqGdBye = new ValidateMsgSeq(MsgType.Get_Sink_Cap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                            // Get_Sink_Cap, located after Source_Cap_Ext, is the timing reference
                            // for the Soft Reset rather than the Source_Cap_Ext itself.
                            PDMessage getSinkCap = objHelper.Get_PDMessage(msglist, validateMsgSeqGdBye, SOP_TYPE.SOP, validateMsgSeqSrcCapExt, 0);

                            // Here the absolute gap is used, and a gap larger than 0.015 is the
                            // Fail case. For example, a Get_Sink_Cap stop of 2.000 and a Soft
                            // Reset start of 2.030 gives 0.030 and a Fail, while a start of 2.010
                            // gives a Warning.
                            if ((Math.Abs(softReset.dStartTime - getSinkCap.dStopTime) > 0.015))
                            {
                                testObj.AddTest(testObj.MapPacketDetail_PD3(
                                    softReset, "Dut initiated Softreset for Source-cap extended message", TestResult.Fail));
                            }
                            else
                                testObj.UpdateTestResult(TestResult.Warning);
                        }
                        else
                            testObj.UpdateTestResult(TestResult.Warning);
                    }
                }
                else
                {
                    testObj.Reset();
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Dut not initiated Get Source cap Extended message", -1, false);
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended()" + Ex); }
        }
        #endregion

        #region SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended
        /// <summary>
        /// retry reciept of sourcecapabilities extended msg upon hard reset or soft reset.                                                        
        /// </summary>
        public void SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended(PDTestResult testObj, List<PDMessage> msglist)
        {
            // Checks what the DUT does after its Get_Source_Cap_Ext: a Hard Reset or Soft Reset
            // following it is located. The time from that reset to a later Get_Source_Cap_Ext is
            // then checked with 30 and 24.
            try
            {
                ValidateMsgSeq validateMsgSeqGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqDefPwrMsg = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqDefPwrMsg,
                        validateMsgSeqGetSrcCapExt, 500, -1, false, 0))
                {
                    validateMsgSeqGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                    //for hard reset
                    ValidateMsgSeq hardResetMsgSeq = new ValidateMsgSeq(MsgType.Hardreset, false, 0, SOP_TYPE.SOP_DBG, 0, MsgTypeSec.Prot_Eval_Cable);
                    PDMessage hardReset = objHelper.Get_PDMessage(msglist, hardResetMsgSeq, SOP_TYPE.SOP, validateMsgSeqGetSrcCapExt, 0);

                    // A Soft Reset is searched for only when no Hard Reset is found, with the same
                    // Get_Source_Cap_Ext descriptor as anchor.
                    if (hardReset == null)
                    {
                        //for soft reset
                        ValidateMsgSeq softResetMsgSeq = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                        PDMessage softReset = objHelper.Get_PDMessage(msglist, softResetMsgSeq, SOP_TYPE.SOP, validateMsgSeqGetSrcCapExt, 0);

                        if (softReset == null)
                        {
                           // Finding neither kind of reset gives a Warning, not a Fail.
                           testObj.UpdateTestResult(TestResult.Warning);
                            testObj.UpdateTestDesc("Dut not initiated Hardreset/softreset", -1, false);
                        }
                        else
                        {
                            ValidateMsgSeq validateMsgGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                             // Checks the time from the Soft Reset to a new Get_Source_Cap_Ext.
                             // The return value is not used, so the helper's own recording on
                             // testObj is the only outcome.
                             objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgGetSrcCapExt, softResetMsgSeq, 30, 24, true);
                        }
                    }
                    else
                    {
                        // A Hard Reset sets Warning first. The timing check that follows runs with
                        // false as its last argument, where the soft-reset branch uses true, and
                        // may add further results.
                        testObj.UpdateTestResult(TestResult.Warning);
                        ValidateMsgSeq validateMsgGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                        objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgGetSrcCapExt, hardResetMsgSeq, 30, 24, false);
                    }
                }
                else
                {
                    testObj.Reset();
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Dut not initiated Get Source cap Extended message", -1, false);
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E5_SenderResponseTimer_Timeout_Source_Capabilities_Extended()" + Ex); }
        }
        #endregion

        #region SNK3_E6_Get_Status_Fields_Checks
        /// <summary>
        /// SNK3_Test_E6
        /// </summary>
        public void SNK3_E6_Get_Status_Fields_Checks(PDTestResult testObj, List<PDMessage> msglist)
        {
            // The tester sends an Alert, and the DUT is expected to follow with Get_Status. Only
            // the Get_Status header is validated here, and no timing is checked.
            try
            {
                ValidateMsgSeq validateMsgSeqAlertReq = new ValidateMsgSeq(MsgType.Alert, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqReq = new ValidateMsgSeq(MsgType.Get_Status, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                PDMessage getStatusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq,
                                       SOP_TYPE.SOP, validateMsgSeqAlertReq, 0);
                // The Alert is looked up without an anchor so that DUT silence (Warning) can be
                // told apart from the Alert missing from the capture (Error).
                PDMessage AlertmsgRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqAlertReq,
                                        SOP_TYPE.SOP, null, 0);

                if (getStatusRcvd != null)
                {
                    PDMessage getstatusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq, SOP_TYPE.SOP, validateMsgSeqAlertReq, 0);

                    objHelper.Validate_MsgHeader(testObj, getstatusRcvd, Port_Power_Role.Sink,
                        PD_PORT_Type.SRC, false, true);
                }
                else
                {
                   
                    if(AlertmsgRcvd!=null)
                    testObj.AddTest(testObj.MapPacketDetail_PD3(AlertmsgRcvd, "DUT not responded for Alert message.", TestResult.Warning));
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to send alert message", -1, false);
                    }
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E6_Get_Status_Fields_Checks()" + Ex); }
        }
        #endregion


        #region SNK3_E7_Get_Battery_Status_Fields_Checks
        /// <summary>
        /// SNK3_Test_E7
        /// </summary>
        public void SNK3_E7_Get_Battery_Status_Fields_Checks(PDTestResult testObj, List<PDMessage> msglist, bool IsUnchunkedSupp, int startind)
        {
            try
            {
                // startind is placed in both descriptors, which are then used for the
                // Get_Battery_Status lookup and its timing check.
                ValidateMsgSeq validateMsgSeqAlertReq = new ValidateMsgSeq(MsgType.Alert, true, 0, SOP_TYPE.SOP, startind, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqReq = new ValidateMsgSeq(MsgType.Get_Battery_Status, false, 0, SOP_TYPE.SOP, startind, MsgTypeSec.Prot_Eval_Cable);

                PDMessage getStatusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq,
                                       SOP_TYPE.SOP, validateMsgSeqAlertReq, 0);
                PDMessage AlertmsgRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqAlertReq,
                                        SOP_TYPE.SOP, null, 0);

                if (getStatusRcvd != null)
                {
                    // Once Get_Battery_Status is found, the response time from the Alert is
                    // checked with 500 and -1. The header and payload checks run only when this
                    // returns true.
                    if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqAlertReq, validateMsgSeqReq, 500, -1, false, 0))
                    {
                        PDMessage getstatusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq, SOP_TYPE.SOP, validateMsgSeqAlertReq, startind);
                        objHelper.Validate_MsgHeader(testObj, getstatusRcvd, Port_Power_Role.Sink,
                        PD_PORT_Type.SRC, true, false);

                        // Uses the same size-to-count rule as E16: a data size of 1 gives (1 + 5)
                        // / 4 = 1 data object.
                        objHelper.Validate_ExtendedHeader(testObj, getstatusRcvd, 1, Request_chk.None, 0, 1, true, IsUnchunkedSupp);
                        // PdoList index 1 holds the payload element, and the count check keeps
                        // that index in range. Battery_Status_Ref must be 0, so any other value is
                        // a Fail.
                        if (getstatusRcvd.PdoList.Count > 1)
                        {
                            PDOElement pdoElement = getstatusRcvd.PdoList[1].GetPDOElement(PDOEnum.Battery_Status_Ref, "");
                            if (pdoElement.ParamValue != 0)
                            {
                                testObj.AddTest(testObj.MapPacketDetail_PD3(getstatusRcvd, "Invalid Battery Status Reference", TestResult.Fail));
                            }
                        }
                    }
                    else
                    {
                        // A Get_Battery_Status that is found but fails the timing check is only a
                        // Warning.
                        testObj.AddTest(testObj.MapPacketDetail_PD3(getStatusRcvd, "DUT unable to send Get Battery status message for Battery status change Event in Alert message", TestResult.Warning));
                    }

                }
                else
                {
                    // With no Get_Battery_Status, the descriptor is replaced by Get_Status to see
                    // whether the DUT sent that request after the Alert instead. Either way the
                    // outcome is a Warning, and if neither request nor Alert is found, nothing is
                    // recorded.
                    validateMsgSeqReq = new ValidateMsgSeq(MsgType.Get_Status, false, 0, SOP_TYPE.SOP, startind, MsgTypeSec.Prot_Eval_Cable);

                    PDMessage getstatusTypeC = objHelper.Get_PDMessage(msglist, validateMsgSeqReq,
                                          SOP_TYPE.SOP, validateMsgSeqAlertReq, 0);
                    if (getstatusTypeC != null)
                    {
                        testObj.AddTest(testObj.MapPacketDetail_PD3(getstatusTypeC, "DUT responded with Get status message.", TestResult.Warning));
                    }
                    else
                    {
                        if(AlertmsgRcvd !=null)
                        testObj.AddTest(testObj.MapPacketDetail_PD3(AlertmsgRcvd, "DUT not responded for Alert message.", TestResult.Warning));
                    }
                }
            }
            catch (Exception Ex) 
            { 
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E7_Get_Battery_Status_Fields_Checks()" + Ex); 
            }
        }
        #endregion

        #region SNK3_E8_Status_sent_timely
        /// <summary>
        /// SNK3_Test_E8
        /// </summary>
        public void SNK3_E8_Status_sent_timely(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                // validateMsgSeqAlertReq here describes the tester's Get_Status, not an Alert. The
                // expected DUT reply is Status.
                ValidateMsgSeq validateMsgSeqAlertReq = new ValidateMsgSeq(MsgType.Get_Status, true, 0, SOP_TYPE.SOP,0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqReq = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.SOP,0, MsgTypeSec.Prot_Eval_Cable);

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, validateMsgSeqAlertReq, validateMsgSeqReq,
                       false, false, true, false))
                {
                    PDMessage statusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq,
                                          SOP_TYPE.SOP, validateMsgSeqAlertReq,0);

                    // The Status timing is checked with 15 and -1 only after the sequence is
                    // confirmed. The packet is added with the current overall result only when
                    // both checks pass and the reply was found.
                    if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqAlertReq, validateMsgSeqReq,
                        15, -1, false, 0))
                    {
                        if (statusRcvd != null)
                            testObj.AddTest(testObj.MapPacketDetail_PD3(statusRcvd, "DUT responded with " + statusRcvd.msgType.DeclaredName(), testObj.TestResult));
                    }
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E8_Status_sent_timely()" + Ex); }
        }
        #endregion

        #region SNK3_E9_Manufacturer_Info_Sent_Timely
        /// <summary>
        /// SNK3_Test_E9
        /// </summary>
        public void SNK3_E9_Manufacturer_Info_Sent_Timely(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                // Follows the same pattern as E8, for Get_Manuf_Info from the tester followed by
                // Manufacturer_Info from the DUT.
                ValidateMsgSeq validateMsgSeqGetMfrInfo = new ValidateMsgSeq(MsgType.Get_Manuf_Info, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqMfrInfo = new ValidateMsgSeq(MsgType.Manufacturer_Info, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                // The reply is fetched before the sequence check, but it is used only inside the
                // branch where the sequence was confirmed.
                PDMessage mfrInfoRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqMfrInfo,
                                        SOP_TYPE.SOP, validateMsgSeqGetMfrInfo,0);

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, validateMsgSeqGetMfrInfo,
                       validateMsgSeqMfrInfo, false, false, true, false))
                {
                    // The timing result is kept in a local so that the entry is added only when
                    // both the lookup and the timing succeed.
                    Boolean validateCondition = objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqGetMfrInfo,
                        validateMsgSeqMfrInfo, 15, -1, false, 0);
                    if (mfrInfoRcvd != null && validateCondition)
                        testObj.AddTest(testObj.MapPacketDetail_PD3(mfrInfoRcvd, "DUT responded with"
                                                   +mfrInfoRcvd.msgType.DeclaredName() + " message", testObj.TestResult));
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E9_Manufacturer_Info_Sent_Timely()" + Ex); }
        }
        #endregion
        #endregion

        #region SNK3_E10_Source_Capabilities_Extended_sent_timely
        /// <summary>
        /// SNK3_Test_E10
        /// </summary>
        public void SNK3_E10_Source_Capabilities_Extended_sent_timely(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                //for get_src_extn message
                ValidateMsgSeq validateMsgSeqGetSrcCapExt = new ValidateMsgSeq(MsgType.Get_Source_Cap_Ext, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                //for source cap extended message
                ValidateMsgSeq validateMsgSeqSrcCapExt = new ValidateMsgSeq(MsgType.Source_Cap_Ext, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Prot_Eval_Cable);

                PDMessage SrcCapextRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqSrcCapExt,
                                       SOP_TYPE.SOP, validateMsgSeqGetSrcCapExt, 0);

                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, validateMsgSeqGetSrcCapExt,
                       validateMsgSeqSrcCapExt, false, false, true, false))
                {
                    if (objHelper.ValidateResponseTime_Msgpck(testObj, msglist, validateMsgSeqGetSrcCapExt,
                        validateMsgSeqSrcCapExt, 15, -1, false, 0))
                    {
                        if (SrcCapextRcvd != null)
                            testObj.AddTest(testObj.MapPacketDetail_PD3(SrcCapextRcvd,
                                               "DUT responded with " + SrcCapextRcvd.msgType.DeclaredName() + " message", testObj.TestResult));
                    }
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3-> SNK3_E10_Source_Capabilities_Extended_sent_timely()" + Ex); }
        }
        #endregion

        #region Devices with a Sink Port.: Explicit_Contract - Negotiation_with_Capabilities_Advertised_by_an_EPR_Source_Sink
        #region SNK3_E15_Status_Checks
        /// <summary>
        /// Validates a DUT Status sent in reply to the tester's Get_Status, searching from
        /// startind. It checks the header for the given PortType, an extended header of 3 data
        /// objects and 7 bytes, and then bit fields of the Status Data Block. Each failing field
        /// adds its own entry, so one message can produce several failures.
        /// </summary>
        public bool SNK3_E15_Status_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, PD_PORT_Type PortType, int startind)
        {
            bool status = false;
            try
            {
                ValidateMsgSeq validateMsgSeqAlertReq = new ValidateMsgSeq(MsgType.Get_Status, true, 0, SOP_TYPE.SOP,startind, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqReq = new ValidateMsgSeq(MsgType.Status, false, 0, SOP_TYPE.SOP,startind, MsgTypeSec.Prot_Eval_Cable);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validateMsgSeqAlertReq, validateMsgSeqReq,
                       false, false, true, false))
                {
                    PDMessage statusRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqReq,
                                          SOP_TYPE.SOP, validateMsgSeqAlertReq, startind); // Confirm that valid status message from DUT is obtained.
                    if (statusRcvd != null)// if valid status message from DUT is obtained
                    {
                        objHelper.Validate_MsgHeader(testobj, statusRcvd, Port_Power_Role.Sink,
                        PortType, true, false);

                        // The count and size follow the E16 rule: (7 + 5) / 4 = 3 data objects for
                        // 7 data bytes.
                        Boolean ischunkcond = objHelper.Validate_ExtendedHeader(testobj, statusRcvd, 3, Request_chk.None, 0, 7, true, IsUnchunkedSupp);
                        if (statusRcvd.PdoList.Count > 0) // Get PDO data elements from DUT status message.
                        {
                            // The data-size element of the first PDO must equal 7. For example, a
                            // value of 6 adds a Fail that names both the expected and the obtained
                            // values.
                            PDOElement elem5 = statusRcvd.PdoList[0].GetPDOElement(PDOEnum.Manuf_Data_Size, "");

                            if (elem5.ParamValue != 7)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, String.Format("Expected Data Size is 7 but obtained is {0}", elem5.ParamValue), TestResult.Fail));
                                status = false;
                            }
                        }

                        // The Status Data Block fields are read from PdoList[1]. With fewer than
                        // two PDOs, the test ends in Error instead.
                        if (statusRcvd.PdoList.Count > 1)
                        {
                            PDOElement elem1 = statusRcvd.PdoList[1].GetPDOElement(PDOEnum.SDB_Present_input, "");
                            // Bit 0 and bits 5 to 7 of the present-input field must be zero. For
                            // example, 0x22 gives (0x22 >> 5) & 7 = 1 and fails, while 0x1E passes
                            // both tests.
                            if ((elem1.ParamValue & 0x01) != 0)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, "Invalid present input field in Status Data Block(SDB) message", TestResult.Fail));
                                status = false;
                            }
                            if (((elem1.ParamValue >> 5) & 0x7) != 0)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, "Invalid present input field in Status Data Block(SDB) message", TestResult.Fail));
                                status = false;
                            }
                            PDOElement elem2 = statusRcvd.PdoList[1].GetPDOElement(PDOEnum.SDB_Present_Battery_Input, "");
                            // The returned element's PdoType is compared with the requested type
                            // before its sub-elements are read. The battery check depends on this
                            // element being present.
                            if (elem2.PdoType == PDOEnum.SDB_Present_Battery_Input)
                            {
                                // When bit 3 of the present-input field is clear, both
                                // battery-slot counts must be zero. For example, a present input
                                // of 0x00 with Fixed_Battery_Slots 1 fails.
                                if ((elem1.ParamValue & 0x08) == 0)
                                {
                                    PDOElement subelem2 = elem2.GetPDOSub_Element(PDOEnum.HotSwappable_Battery_Slots, "");
                                    PDOElement subelem3 = elem2.GetPDOSub_Element(PDOEnum.Fixed_Battery_Slots, "");

                                    if ((subelem2.ParamValue != 0) || (subelem3.ParamValue != 0))
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, "Present input filed is 0 but present battery input field is non zero.", TestResult.Fail));
                                        status = false;
                                    }
                                }
                            }
                            PDOElement elem3 = statusRcvd.PdoList[1].GetPDOElement(PDOEnum.SDB_Event_Flags, "");
                            if (elem3.PdoType == PDOEnum.SDB_Event_Flags)
                            {
                                // Event flags fail if bit 0 or any of bits 5 to 7 is set, and bit
                                // 3 is tested separately. For example, 0x21 fails the first test,
                                // while 0x08 fails only the second.
                                if ((((elem3.ParamValue & 0x1) != 0) || (((elem3.ParamValue >> 5) & 0x7) != 0)))
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, "Invalid Event flags field in Status Data Block(SDB) message", TestResult.Fail));
                                    status = false;
                                }
                                if (((elem3.ParamValue >> 3) & 0x1) != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(statusRcvd, "Invalid Event flags field in Status Data Block(SDB) message", TestResult.Fail));
                                    status = false;
                                }
                            }
                            PDOElement elem4 = statusRcvd.PdoList[1].GetPDOElement(PDOEnum.SDB_Temprature_Status, "");
                            if (elem4.PdoType == PDOEnum.SDB_Temprature_Status)
                            {
                                // Temperature status fails if bit 0 or any of bits 3 to 7 is set.
                                // For example, 0x06 passes, while 0x08 fails. This failure sets
                                // the result and description directly instead of adding a packet
                                // entry.
                                if ((((elem4.ParamValue & 0x1) != 0) || (((elem4.ParamValue >> 3) & 0x1F) != 0)))
                                {
                                    testobj.UpdateTestResult(TestResult.Fail);
                                    testobj.UpdateTestDesc("Invalid Temperature status field in Status Data Block(SDB) message", -1, false);
                                    status = false;
                                }
                            }
                            PDOElement elem5 = statusRcvd.PdoList[1].GetPDOElement(PDOEnum.SDB_Power_status, "");
                            if (elem5.PdoType == PDOEnum.SDB_Power_status)
                            {
                                // Power status fails if bit 0 or either of bits 3 and 4 is set.
                                // For example, 0x10 gives (0x10 >> 3) & 3 = 2 and fails, while
                                // 0x06 passes.
                                if ((((elem5.ParamValue & 0x1) != 0) || (((elem5.ParamValue >> 3) & 0x3) != 0)))
                                {
                                    testobj.UpdateTestResult(TestResult.Fail);
                                    testobj.UpdateTestDesc("Invalid Power status field in Status Data Block(SDB) message", -1, false);
                                    status = false;
                                }
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Could not able to Capture Status message, please re-run test again", -1, false);
                        }
                    }
                    else
                    {
                        // No Status found after a confirmed sequence is treated as a capture
                        // problem (Error), not a DUT Fail.
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Could not able to Capture Status message, please re-run test again", -1, false);
                        status = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3->SNK3_E15_Status_Checks()" + ex);
            }
            return status;
        }

        #endregion
        #region SNK3_E16_ManufacturerInfo_Checks
        /// <summary>
        /// Validates the DUT's Manufacturer_Info sent after the tester's Get_Manuf_Info, searching
        /// from startInd. It checks the header, then the extended header using the data size that
        /// the message itself declares.
        /// </summary>
        public bool SNK3_E16_ManufacturerInfo_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, int startInd)
        {
            bool status = false;
            try
            {
                ValidateMsgSeq validateMsgSeqGetMfrInfo = new ValidateMsgSeq(MsgType.Get_Manuf_Info, true, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqMfrInfo = new ValidateMsgSeq(MsgType.Manufacturer_Info, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.Prot_Eval_Cable);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validateMsgSeqGetMfrInfo, validateMsgSeqMfrInfo,
                       false, false, false, false))
                {
                    PDMessage MfrInfoRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqMfrInfo,
                                          SOP_TYPE.SOP, validateMsgSeqGetMfrInfo, startInd);
                    if (MfrInfoRcvd != null)
                    {
                        PDOElement pdo3 = null;
                        // Manuf_Data_Size is searched across the whole PDO list. If the lookup
                        // leaves pdo3 null, the test records a Fail below instead of checking the
                        // extended header.
                        UsbPDHelper.TryGetPayloadMsgElement(MfrInfoRcvd.PdoList, PDOEnum.Manuf_Data_Size, out pdo3);

                        objHelper.Validate_MsgHeader(testobj, MfrInfoRcvd, Port_Power_Role.Sink,
                        PD_PORT_Type.SRC, true, false);

                        // Expected data-object count is (size + 5) / 4 in integer division, the 5
                        // bytes presumably being header bytes ahead of the data. For example, a
                        // Manuf_Data_Size of 7 gives (7 + 5) / 4 = 3, and 18 gives 23 / 4 = 5,
                        // which matches the fixed 5 and 18 used in E17 and E18.
                        if (pdo3 != null)
                            objHelper.Validate_ExtendedHeader(testobj, MfrInfoRcvd, (int)(pdo3.ParamValue + 5) / 4, Request_chk.None, 0, (int)pdo3.ParamValue, true, IsUnchunkedSupp);
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("DUT sent Manufacturer Info message without payload length", -1, false);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message", -1, false);
                    }
                }

            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3->SNK3_E16_ManufacturerInfo_Checks()" + ex);
            }
            return status;
        }

        #endregion

        #region SNK3_E17_ManufacturerInfo_Target_InvalidRef_Checks
        public bool SNK3_E17_ManufacturerInfo_Target_InvalidRef_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, int startInd)
        {
            bool status = false;
            try
            {
                ValidateMsgSeq validateMsgSeqGetMfrInfo = new ValidateMsgSeq(MsgType.Get_Manuf_Info, true, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqMfrInfo = new ValidateMsgSeq(MsgType.Manufacturer_Info, false, 0, SOP_TYPE.SOP, startInd, MsgTypeSec.Prot_Eval_Cable);
                string strConstructed = "";
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validateMsgSeqGetMfrInfo, validateMsgSeqMfrInfo,
                       false, false, false, false))
                {
                    PDMessage MfrInfoRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqMfrInfo,
                                          SOP_TYPE.SOP, validateMsgSeqGetMfrInfo, startInd);
                    if (MfrInfoRcvd != null)
                    {
                        objHelper.Validate_MsgHeader(testobj, MfrInfoRcvd, Port_Power_Role.Sink,
                        PD_PORT_Type.SRC, true, false);

                        // 18 data bytes give (18 + 5) / 4 = 5 data objects, the same size-to-count
                        // rule used in E16.
                        Boolean ischunkcond = objHelper.Validate_ExtendedHeader(testobj, MfrInfoRcvd, 5, Request_chk.None, 0, 18, true, IsUnchunkedSupp);
                        // The byte list must have more than 18 entries before the string is
                        // compared. A list of 18 or fewer entries is a Fail.
                        if (MfrInfoRcvd.PdoByteList.Count > 18)
                        {
                            if (MfrInfoRcvd.PdoList.Count >= 2)
                            {
                                // The string is rebuilt by concatenating the Desc of each element
                                // of the second PDO from index 2 onward, so its first two elements
                                // are skipped. With fewer than two PDOs the string stays empty and
                                // cannot match.
                                for (int j = 2; j < MfrInfoRcvd.PdoList[1].ElementList.Count; j++)
                                {
                                    strConstructed = strConstructed + MfrInfoRcvd.PdoList[1].ElementList[j].Desc;
                                }
                            }

                            String strMfrString = "Not Supported\0";

                            // string.Equals compares ordinally and includes the trailing \0, so
                            // the rebuilt text must also end with a NUL element to match.
                            if (!strMfrString.Equals(strConstructed))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(MfrInfoRcvd,
                                    "Unexpected Manufacturer String. " +
                                    "Expected: " + strMfrString + " " +
                                    "Obtained: " + strConstructed, TestResult.Fail));
                            }
                        }
                        else
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(MfrInfoRcvd, "DUT sent Invalid Byte List", TestResult.Fail));
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message", -1, false);
                    }
                }


            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3->SNK3_E17_ManufacturerInfo_Target_InvalidRef_Checks()" + ex);
            }
            return status;
        }

        #endregion

        #region SNK3_E18_ManufacturerInfo_Ref_InvalidRef_Checks
        /// <summary>
        /// Performs the same Manufacturer_Info lookup, header check and 18-byte extended-header
        /// check as E17, searching from startind.
        /// </summary>
        public bool SNK3_E18_ManufacturerInfo_Ref_InvalidRef_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, int startind)
        {
            bool status = false;
            try
            {
                ValidateMsgSeq validateMsgSeqGetMfrInfo = new ValidateMsgSeq(MsgType.Get_Manuf_Info, true, 0, SOP_TYPE.SOP, startind, MsgTypeSec.Prot_Eval_Cable);
                ValidateMsgSeq validateMsgSeqMfrInfo = new ValidateMsgSeq(MsgType.Manufacturer_Info, false, 0, SOP_TYPE.SOP, startind, MsgTypeSec.Prot_Eval_Cable);
                string str = "";
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, validateMsgSeqGetMfrInfo, validateMsgSeqMfrInfo,
                       false, false, false, false))
                {
                    PDMessage MfrInfoRcvd = objHelper.Get_PDMessage(msglist, validateMsgSeqMfrInfo,
                                          SOP_TYPE.SOP, validateMsgSeqGetMfrInfo, startind);
                    if (MfrInfoRcvd != null)
                    {
                        objHelper.Validate_MsgHeader(testobj, MfrInfoRcvd, Port_Power_Role.Sink,
                        PD_PORT_Type.SRC, true, false);

                        Boolean ischunkcond = objHelper.Validate_ExtendedHeader(testobj, MfrInfoRcvd, 5, Request_chk.None, 0, 18, true, IsUnchunkedSupp);
                        // Requiring more than 18 entries keeps the loop's read of PdoByteList[18]
                        // within range. A shorter list is recorded as a Fail instead.
                        if (MfrInfoRcvd.PdoByteList.Count > 18)
                        {
                            for (int i = 4; i <= 18; i++)
                            {
                                str = Convert.ToChar(MfrInfoRcvd.PdoByteList[i]).ToString();
                            }
                        }
                        else
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(MfrInfoRcvd, "DUT sent Invalid Byte List", TestResult.Fail));
                        }
                    }
                    else
                    {
                        // A confirmed sequence with no Manufacturer_Info found is a Fail, the same
                        // outcome as in E16 and E17.
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT failed to send Manufacturer Info message", -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkTestsRev3->SNK3_E18_ManufacturerInfo_Ref_InvalidRef_Checks()" + ex);
            }
            return status;
        }

        #endregion
        #endregion

        #endregion
    }
}
